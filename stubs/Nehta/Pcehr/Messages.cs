// Stand-in for the NEHTA vendor library: the request and response types of the PCEHR B2B services, only the members the service uses
// (plus the plain data the plugin reads from the responses returned to it). Public classes with public properties: they serialize
// with XmlSerializer (logs) and as WCF data (DataContractSerializer's POCO rules).
using System;
using System.Xml.Serialization;

namespace Nehta.VendorLibrary.PCEHR.PCEHRProfile
{
    public class doesPCEHRExistResponse
    {
        public bool PCEHRExists { get; set; }
        public doesPCEHRExistResponseAccessCodeRequired accessCodeRequired { get; set; }
    }

    public enum doesPCEHRExistResponseAccessCodeRequired { AccessGranted, WithCode, WithoutCode }

    public class gainPCEHRAccessPCEHRRecord
    {
        public gainPCEHRAccessPCEHRRecordAuthorisationDetails authorisationDetails { get; set; }
    }

    public class gainPCEHRAccessPCEHRRecordAuthorisationDetails
    {
        public gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType accessType { get; set; }
        public string accessCode { get; set; }
    }

    public enum gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType { accessCodeProvided, emergencyAccessNoAccessCode }

    public class gainPCEHRAccessResponseIndividual { }

    public class responseStatusType
    {
        public string code { get; set; }
        public string description { get; set; }
        public override string ToString() { return code + " " + description; }
    }

    public class StandardErrorType
    {
        public string errorCode { get; set; }
        public string message { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.RemoveDocument
{
    public class removeDocument
    {
        public string documentID { get; set; }
        public removeDocumentReasonForRemoval reasonForRemoval { get; set; }
    }

    public enum removeDocumentReasonForRemoval { IncorrectIdentity, Withdrawn }

    public class removeDocumentResponse
    {
        public responseStatusType responseStatus { get; set; }
    }

    public class responseStatusType
    {
        public string code { get; set; }
        public string description { get; set; }
    }

    public class StandardErrorType
    {
        public string errorCode { get; set; }
        public string message { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.RegisterPCEHR
{
    public class registerPCEHR
    {
        public registerPCEHRAssertions assertions { get; set; }
        public registerPCEHRIndividual individual { get; set; }
        public registerPCEHRRepresentative representative { get; set; }
    }

    public class registerPCEHRAssertions
    {
        public bool acceptedTermsAndConditions { get; set; }
        public registerPCEHRAssertionsDocument[] documentConsent { get; set; }
        public registerPCEHRAssertionsIdentity identity { get; set; }
        public registerPCEHRAssertionsIvcCorrespondence ivcCorrespondence { get; set; }
        public bool representativeDeclaration { get; set; }
        [XmlIgnore] public bool representativeDeclarationSpecified { get; set; }
    }

    public class registerPCEHRAssertionsDocument
    {
        public registerPCEHRAssertionsDocumentType type { get; set; }
        public registerPCEHRAssertionsDocumentStatus status { get; set; }
    }

    public enum registerPCEHRAssertionsDocumentType { ACIR, AODR, MBS, MBSPastAssimilation, PBS, PBSPastAssimilation }

    public enum registerPCEHRAssertionsDocumentStatus { allowed, notAllowed }

    public class registerPCEHRAssertionsIdentity
    {
        public registerPCEHRAssertionsIdentityEvidenceOfIdentity evidenceOfIdentity { get; set; }
        public registerPCEHRAssertionsIdentityIndigenousStatus indigenousStatus { get; set; }
        public byte[] signedConsentForm { get; set; }
    }

    public class registerPCEHRAssertionsIdentityEvidenceOfIdentity
    {
        public registerPCEHRAssertionsIdentityEvidenceOfIdentityType type { get; set; }
    }

    public enum registerPCEHRAssertionsIdentityEvidenceOfIdentityType { DAS, DCS, DOI, DOF, DP, DSO, DV, other }

    public enum registerPCEHRAssertionsIdentityIndigenousStatus { non_indigenous, aboriginal, torres_strait_islander, both, undefined }

    public class registerPCEHRAssertionsIvcCorrespondence
    {
        public registerPCEHRAssertionsIvcCorrespondenceChannel channel { get; set; }
        public contactDetailsType contactDetails { get; set; }
    }

    public enum registerPCEHRAssertionsIvcCorrespondenceChannel { NPD, email, mail, mobile, none, sms }

    public class contactDetailsType
    {
        public string emailAddress { get; set; }
        public string mobilePhoneNumber { get; set; }
    }

    public class registerPCEHRIndividual
    {
        public registerPCEHRIndividualDemographics demographics { get; set; }
    }

    public class registerPCEHRIndividualDemographics
    {
        public nameTypeSupp name { get; set; }
        public sex sex { get; set; }
        public DateTime dateOfBirth { get; set; }
        public string medicareCardNumber { get; set; }
        public string medicareIRN { get; set; }
        public string dvaFileNumber { get; set; }
    }

    public class registerPCEHRRepresentative
    {
        public registerPCEHRRepresentativeDemographics demographics { get; set; }
        public string ihiNumber { get; set; }
    }

    public class registerPCEHRRepresentativeDemographics
    {
        public nameTypeSupp name { get; set; }
        public sex sex { get; set; }
        public DateTime dateOfBirth { get; set; }
        public string medicareCardNumber { get; set; }
        public string medicareIRN { get; set; }
    }

    public class nameTypeSupp
    {
        public string[] givenName { get; set; }
        public string familyName { get; set; }
    }

    public enum sex { F, M, I }

    public class registerPCEHRResponse
    {
        public responseStatusType responseStatus { get; set; }
        /// <summary>The IHI of the registered record.</summary>
        public string ihiNumber { get; set; }
    }

    public class responseStatusType
    {
        public string code { get; set; }
        public string description { get; set; }
    }

    public class StandardErrorType
    {
        public string errorCode { get; set; }
        public string message { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.GetChangeHistoryView
{
    using Nehta.VendorLibrary.PCEHR.DocumentRegistry;

    public class getChangeHistoryView
    {
        public string documentID { get; set; }
    }

    public class getChangeHistoryViewResponse
    {
        public AdhocQueryResponse AdhocQueryResponse { get; set; }
    }

    public class AdhocQueryResponse
    {
        public RegistryErrorList RegistryErrorList { get; set; }
        public RegistryObjectListType RegistryObjectList { get; set; }
    }

    public class RegistryErrorList
    {
        [XmlElement("RegistryError")] public RegistryError[] RegistryError { get; set; }
    }

    public class RegistryError
    {
        [XmlAttribute] public string errorCode { get; set; }
        [XmlAttribute] public string codeContext { get; set; }
    }

    public class StandardErrorType
    {
        public string errorCode { get; set; }
        public string message { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.GetView
{
    public class getView
    {
        [XmlElement(typeof(PrescriptionAndDispenseView.prescriptionAndDispenseView)), XmlElement(typeof(PathologyReportView.pathologyReportView)),
         XmlElement(typeof(DiagnosticImagingReportView.diagnosticImagingReportView))]
        public object view { get; set; }
    }

    public class getViewResponse
    {
        public getViewResponseView view { get; set; }
    }

    public class getViewResponseView
    {
        public byte[] data { get; set; }
    }

    public class StandardErrorType
    {
        public string errorCode { get; set; }
        public string message { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.PrescriptionAndDispenseView
{
    public class prescriptionAndDispenseView
    {
        public DateTime fromDate { get; set; }
        public DateTime toDate { get; set; }
        public string versionNumber { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.PathologyReportView
{
    public class pathologyReportView
    {
        public DateTime fromDate { get; set; }
        public DateTime toDate { get; set; }
        public string versionNumber { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.DiagnosticImagingReportView
{
    public class diagnosticImagingReportView
    {
        public DateTime fromDate { get; set; }
        public DateTime toDate { get; set; }
        public string versionNumber { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.DocumentRepository
{
    public class RetrieveDocumentSetRequestTypeDocumentRequest
    {
        public string DocumentUniqueId { get; set; }
        public string RepositoryUniqueId { get; set; }
    }

    public class RetrieveDocumentSetResponseType
    {
        public RegistryResponseType RegistryResponse { get; set; }
        [XmlElement("DocumentResponse")] public RetrieveDocumentSetResponseTypeDocumentResponse[] DocumentResponse { get; set; }
    }

    public class RetrieveDocumentSetResponseTypeDocumentResponse
    {
        public string RepositoryUniqueId { get; set; }
        public string DocumentUniqueId { get; set; }
        public string mimeType { get; set; }
        public byte[] Document { get; set; }
    }

    public class RegistryResponseType
    {
        public RegistryErrorList RegistryErrorList { get; set; }
        [XmlAttribute] public string status { get; set; }
    }

    public class RegistryErrorList
    {
        [XmlElement("RegistryError")] public RegistryError[] RegistryError { get; set; }
    }

    public class RegistryError
    {
        [XmlAttribute] public string errorCode { get; set; }
        [XmlAttribute] public string codeContext { get; set; }
    }

    /// <summary>An upload: the package and the metadata the client was given.</summary>
    public class ProvideAndRegisterDocumentSetRequestType
    {
        public byte[] Package { get; set; }
        public string FormatCode { get; set; }
        public string FormatCodeName { get; set; }
        public HealthcareFacilityTypeCodes HealthcareFacilityType { get; set; }
        public PracticeSettingTypes PracticeSetting { get; set; }
        public string ReplacedEntryUuid { get; set; }
    }
}

namespace Nehta.VendorLibrary.PCEHR.DocumentRegistry
{
    /// <summary>XDS registry statuses; the plugin sends their ordinals.</summary>
    public enum DocumentStatus { Approved, Deprecated }

    /// <summary>A date and time at a precision, as the registry query writes it.</summary>
    public class ISO8601DateTime
    {
        public enum Precision { Second }

        public DateTime DateTime { get; private set; }

        /// <summary>
        /// The precision argument is ignored in this stub, and ToString always writes the DateTime
        /// unconverted as yyyyMMddHHmmss, year to second, which is also the only Precision value
        /// defined; the library class writes the value to whatever precision it is given.
        /// </summary>
        public ISO8601DateTime(DateTime dateTime, Precision precision) { DateTime = dateTime; }

        public override string ToString() { return DateTime.ToString("yyyyMMddHHmmss"); }
    }

    public static class Rim
    {
        public const string Namespace = "urn:oasis:names:tc:ebxml-regrep:xsd:rim:3.0";
    }

    [XmlRoot("AdhocQueryRequest", Namespace = "urn:oasis:names:tc:ebxml-regrep:xsd:query:3.0")]
    public class AdhocQueryRequest
    {
        [XmlElement(Namespace = Rim.Namespace)] public AdhocQueryType AdhocQuery { get; set; }
    }

    public class AdhocQueryType
    {
        [XmlAttribute] public string id { get; set; }
        [XmlElement("Slot")] public SlotType1[] Slot { get; set; }
    }

    [XmlRoot("AdhocQueryResponse", Namespace = "urn:oasis:names:tc:ebxml-regrep:xsd:query:3.0")]
    public class AdhocQueryResponse
    {
        [XmlAttribute] public string status { get; set; }
        [XmlElement(Namespace = Rim.Namespace)] public RegistryObjectListType RegistryObjectList { get; set; }
    }

    [XmlRoot("RegistryObjectList", Namespace = Rim.Namespace)]
    [XmlType(Namespace = Rim.Namespace)]
    public class RegistryObjectListType
    {
        [XmlElement("ExtrinsicObject")] public ExtrinsicObjectType[] ExtrinsicObject { get; set; }
    }

    [XmlType(Namespace = Rim.Namespace)]
    public class ExtrinsicObjectType
    {
        [XmlAttribute] public string id { get; set; }
        [XmlAttribute] public string status { get; set; }
        [XmlAttribute] public string mimeType { get; set; }
        [XmlAttribute] public string objectType { get; set; }
        [XmlElement("Slot")] public SlotType1[] Slot { get; set; }
        public InternationalStringType Name { get; set; }
        [XmlElement("Classification")] public ClassificationType[] Classification { get; set; }
        [XmlElement("ExternalIdentifier")] public ExternalIdentifierType[] ExternalIdentifier { get; set; }
    }

    [XmlType(Namespace = Rim.Namespace)]
    public class SlotType1
    {
        [XmlAttribute] public string name { get; set; }
        public ValueListType ValueList { get; set; }
    }

    [XmlType(Namespace = Rim.Namespace)]
    public class ValueListType
    {
        [XmlElement("Value")] public string[] Value { get; set; }
    }

    [XmlType(Namespace = Rim.Namespace)]
    public class InternationalStringType
    {
        [XmlElement("LocalizedString")] public LocalizedStringType[] LocalizedString { get; set; }
    }

    [XmlType(Namespace = Rim.Namespace)]
    public class LocalizedStringType
    {
        [XmlAttribute] public string value { get; set; }
    }

    [XmlType(Namespace = Rim.Namespace)]
    public class ClassificationType
    {
        [XmlAttribute] public string classificationScheme { get; set; }
        [XmlAttribute] public string classifiedObject { get; set; }
        [XmlAttribute] public string nodeRepresentation { get; set; }
        [XmlAttribute] public string id { get; set; }
        [XmlElement("Slot")] public SlotType1[] Slot { get; set; }
        public InternationalStringType Name { get; set; }
    }

    [XmlType(Namespace = Rim.Namespace)]
    public class ExternalIdentifierType
    {
        [XmlAttribute] public string identificationScheme { get; set; }
        [XmlAttribute] public string registryObject { get; set; }
        [XmlAttribute] public string value { get; set; }
        [XmlAttribute] public string id { get; set; }
        public InternationalStringType Name { get; set; }
    }
}
