// Stand-in for the NEHTA CDA vendor library (which no registry serves): the CDA narrative block types
// (<text>, <paragraph>, <content>) the service builds, written from how the code calls them.
namespace Nehta.HL7.CDA
{
    public class StrucDocText
    {
        public StrucDocParagraph[] paragraph { get; set; }
        public StrucDocContent[] content { get; set; }
    }

    public class StrucDocParagraph
    {
        public StrucDocContent[] content { get; set; }
    }

    public class StrucDocContent
    {
        public string[] Text { get; set; }
        public string styleCode { get; set; }
        public string[] br { get; set; }
    }
}

// Namespaces the service imports but takes nothing from; each needs one type to exist.
namespace Nehta.HL7.CDA.CDA.Entries { public class NamespacePlaceholder { } }
namespace Nehta.HL7.CDA.CDA.Organizer { public class NamespacePlaceholder { } }
namespace Nehta.VendorLibrary.CDA.Common.Entities { public class NamespacePlaceholder { } }
namespace Nehta.VendorLibrary.CDA.Common.Exceptions { public class NamespacePlaceholder { } }
namespace Nehta.VendorLibrary.CDA.Generator.Validation { public class NamespacePlaceholder { } }
namespace Nehta.VendorLibrary.CDA.SCSModel.Common.Entities { public class NamespacePlaceholder { } }
namespace Nehta.VendorLibrary.CDA.SCSModel.Common.ValidationErrors { public class NamespacePlaceholder { } }
namespace Nehta.VendorLibrary.CDA.SCSModel.DischargeSummary.Interfaces { public class NamespacePlaceholder { } }
