// Stand-in for the NEHTA vendor library (Nehta.VendorLibrary.PCEHR): the request header, the code lists, the registry query
// builder and helpers the service calls. The nine service clients are in Clients.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Nehta.VendorLibrary.PCEHR.DocumentRegistry;

namespace Nehta.VendorLibrary.PCEHR
{
    public class CommonPcehrHeader
    {
        public string IhiNumber { get; set; }
        public CommonPcehrHeaderUserIDType UserIdType { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string OrganisationName { get; set; }
        public string OrganisationId { get; set; }
        public CommonPcehrHeaderClientSystemType ClientSystemType { get; set; }
        public string ProductPlatform { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ProductVendor { get; set; }
    }

    public enum CommonPcehrHeaderUserIDType { LocalSystemIdentifier, HPII }

    public enum CommonPcehrHeaderClientSystemType { CIS }

    /// <summary>The code a member of a code list stands for.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CodedValueAttribute : Attribute
    {
        public string ConceptCode { get; set; }
        public string ConceptName { get; set; }
    }

    /// <summary>Document class and type codes (LOINC); the plugin sends the ordinals.</summary>
    public enum ClassCodes
    {
        [CodedValue(ConceptCode = "60591-5", ConceptName = "Shared Health Summary")] SharedHealthSummary,
        [CodedValue(ConceptCode = "34133-9", ConceptName = "Event Summary")] EventSummary,
        [CodedValue(ConceptCode = "57133-1", ConceptName = "e-Referral")] EReferral,
        [CodedValue(ConceptCode = "18842-5", ConceptName = "Discharge Summary")] DischargeSummary,
        [CodedValue(ConceptCode = "51852-2", ConceptName = "Specialist Letter")] SpecialistLetter,
        [CodedValue(ConceptCode = "57833-6", ConceptName = "Prescription Record")] PrescriptionRecord,
        [CodedValue(ConceptCode = "60593-1", ConceptName = "Dispense Record")] DispenseRecord,
        [CodedValue(ConceptCode = "11526-1", ConceptName = "Pathology Report")] PathologyReport,
        [CodedValue(ConceptCode = "18748-4", ConceptName = "Diagnostic Imaging Report")] DiagnosticImagingReport
    }

    /// <summary>Healthcare facility types (ANZSIC classes); PRACTICE.ORGANISATION_TYPE holds the concept code.</summary>
    public enum HealthcareFacilityTypeCodes
    {
        [CodedValue(ConceptCode = "8511", ConceptName = "General Practice")] GeneralPractice,
        [CodedValue(ConceptCode = "8512", ConceptName = "Specialist Medical Services")] SpecialistMedicalServices,
        [CodedValue(ConceptCode = "8401", ConceptName = "Hospitals")] Hospitals,
        [CodedValue(ConceptCode = "8520", ConceptName = "Pathology and Diagnostic Imaging Services")] PathologyAndDiagnosticImagingServices,
        [CodedValue(ConceptCode = "8531", ConceptName = "Dental Services")] DentalServices,
        [CodedValue(ConceptCode = "8539", ConceptName = "Other Allied Health Services")] OtherAlliedHealthServices,
        [CodedValue(ConceptCode = "4271", ConceptName = "Pharmacy")] Pharmacy
    }

    /// <summary>Practice settings (ANZSIC classes); PRACTICE.ORGANISATION_SERVICE holds the concept code.</summary>
    public enum PracticeSettingTypes
    {
        [CodedValue(ConceptCode = "8511", ConceptName = "General Practice Medical Clinic Service")] GeneralPracticeMedicalClinicService,
        [CodedValue(ConceptCode = "8512", ConceptName = "Specialist Medical Services")] SpecialistMedicalServices,
        [CodedValue(ConceptCode = "8401", ConceptName = "Hospital Service")] HospitalService,
        [CodedValue(ConceptCode = "8520", ConceptName = "Pathology and Diagnostic Imaging Service")] PathologyAndDiagnosticImagingService,
        [CodedValue(ConceptCode = "8531", ConceptName = "Dental Service")] DentalService,
        [CodedValue(ConceptCode = "8539", ConceptName = "Other Allied Health Service")] OtherAlliedHealthService,
        [CodedValue(ConceptCode = "4271", ConceptName = "Pharmacy Service")] PharmacyService
    }

    internal static class CodedValues
    {
        public static CodedValueAttribute Of(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : (CodedValueAttribute)Attribute.GetCustomAttribute(field, typeof(CodedValueAttribute));
        }

        public static string CodeOf(Enum value) { var a = Of(value); return a == null ? value.ToString() : a.ConceptCode; }
    }

    public static class XdsMetadataHelper
    {
        /// <summary>The OID form 2.25.&lt;the UUID as a decimal number&gt;.</summary>
        public static string UuidToOid(string uuid)
        {
            string hex = uuid.Trim().ToLowerInvariant().Replace("urn:uuid:", "").Replace("-", "").Trim('{', '}');
            var digits = new List<int> { 0 };   // decimal digits, least significant first
            foreach (char c in hex)
            {
                int carry = Convert.ToInt32(c.ToString(), 16);
                for (int i = 0; i < digits.Count; i++)
                {
                    int v = digits[i] * 16 + carry;
                    digits[i] = v % 10;
                    carry = v / 10;
                }
                for (; carry > 0; carry /= 10) digits.Add(carry % 10);
            }
            var sb = new StringBuilder("2.25.");
            for (int i = digits.Count - 1; i >= 0; i--) sb.Append(digits[i]);
            return sb.ToString();
        }
    }

    /// <summary>An author in a registry query.</summary>
    public class Author { }

    /// <summary>Builds a FindDocuments registry query for one patient.</summary>
    public class AdhocQueryBuilder
    {
        internal const string FindDocumentsQueryId = "urn:uuid:14d4debf-8f97-4251-9a74-a90016b0af0d";
        internal const string StatusPrefix = "urn:oasis:names:tc:ebxml-regrep:StatusType:";
        internal const string IhiSuffix = "^^^&1.2.36.1.2001.1003.0&ISO";

        /// <summary>A document format code in a registry query.</summary>
        public class PcehrFormatCode { }

        private readonly string ihiNumber;
        private readonly IList<DocumentStatus> documentStatus;

        public AdhocQueryBuilder(string ihiNumber, IList<DocumentStatus> documentStatus)
        {
            this.ihiNumber = ihiNumber;
            this.documentStatus = documentStatus;
        }

        public IList<ClassCodes> ClassCode { get; set; }
        public IList<ClassCodes> TypeCode { get; set; }
        public IList<PracticeSettingTypes> PracticeSettingCode { get; set; }
        public IList<HealthcareFacilityTypeCodes> HealthcareFacilityTypeCode { get; set; }
        public ISO8601DateTime CreationTimeFrom { get; set; }
        public ISO8601DateTime CreationTimeTo { get; set; }

        public AdhocQueryRequest BuildRequest()
        {
            var slots = new List<SlotType1>
            {
                Slot("$XDSDocumentEntryPatientId", "'" + ihiNumber + IhiSuffix + "'"),
                Slot("$XDSDocumentEntryStatus", List((documentStatus ?? new DocumentStatus[0]).Select(s => StatusPrefix + s)))
            };
            if (ClassCode != null) slots.Add(Slot("$XDSDocumentEntryClassCode", List(ClassCode.Select(c => CodedValues.CodeOf(c)))));
            if (TypeCode != null) slots.Add(Slot("$XDSDocumentEntryTypeCode", List(TypeCode.Select(c => CodedValues.CodeOf(c)))));
            if (PracticeSettingCode != null) slots.Add(Slot("$XDSDocumentEntryPracticeSettingCode", List(PracticeSettingCode.Select(c => CodedValues.CodeOf(c)))));
            if (HealthcareFacilityTypeCode != null) slots.Add(Slot("$XDSDocumentEntryHealthcareFacilityTypeCode", List(HealthcareFacilityTypeCode.Select(c => CodedValues.CodeOf(c)))));
            if (CreationTimeFrom != null) slots.Add(Slot("$XDSDocumentEntryCreationTimeFrom", CreationTimeFrom.ToString()));
            if (CreationTimeTo != null) slots.Add(Slot("$XDSDocumentEntryCreationTimeTo", CreationTimeTo.ToString()));
            return new AdhocQueryRequest { AdhocQuery = new AdhocQueryType { id = FindDocumentsQueryId, Slot = slots.ToArray() } };
        }

        private static string List(IEnumerable<string> values) { return "(" + string.Join(",", values.Select(v => "'" + v + "'")) + ")"; }

        private static SlotType1 Slot(string name, string value) { return new SlotType1 { name = name, ValueList = new ValueListType { Value = new[] { value } } }; }
    }

    /// <summary>SerializeToXml for files that import this namespace but not Nehta.VendorLibrary.Common.</summary>
    public static class ObjectXmlExtensions
    {
        public static XmlDocument SerializeToXml(this object obj) { return Common.Extensions.SerializeToXml(obj); }
    }
}
