// Stand-in support for the NEHTA vendor library: the service names the PCEHR service namespaces by their last part
// (PCEHRProfile.X, GetView.X, ...), which plain `using Nehta.VendorLibrary.PCEHR;` does not bring in. These aliases do.
global using PCEHRProfile = Nehta.VendorLibrary.PCEHR.PCEHRProfile;
global using RemoveDocument = Nehta.VendorLibrary.PCEHR.RemoveDocument;
global using RegisterPCEHR = Nehta.VendorLibrary.PCEHR.RegisterPCEHR;
global using GetView = Nehta.VendorLibrary.PCEHR.GetView;
global using GetChangeHistoryView = Nehta.VendorLibrary.PCEHR.GetChangeHistoryView;
global using PrescriptionAndDispenseView = Nehta.VendorLibrary.PCEHR.PrescriptionAndDispenseView;
global using PathologyReportView = Nehta.VendorLibrary.PCEHR.PathologyReportView;
global using DiagnosticImagingReportView = Nehta.VendorLibrary.PCEHR.DiagnosticImagingReportView;
