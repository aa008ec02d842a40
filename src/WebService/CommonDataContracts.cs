/*
 * Defines request parameter contracts for document requests, plus a few small contracts showing
 * inheritance, arrays and nesting. They are WCF data contracts with no explicit names or order.
 * Each member's wire name is therefore its C# name, and members are serialized alphabetically
 * within a class, with base-class members first. Renaming a member or class changes the contract
 * that clients see. Nothing is marked required, so an omitted member arrives as null, zero or
 * false. EventSummaryParams and ReferralParams both expose the IDiagnosticInvestigationsPrams
 * accessors, so code holding that interface can read either one the same way.
 */
namespace RenleRio.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Common settings for a document request. Each set of record ids is passed as a single string
    /// rather than an array, so its layout is fixed only by the code that reads it, not by this
    /// contract.
    /// </summary>
    [DataContract]
    public class CommonCdaParams
    {
        [DataMember]
        public int ServerPort { get; set; }

        [DataMember]
        public int PatientId { get; set; }

        [DataMember]
        public int DocumentId { get; set; }

        /// <summary>
        /// Lower-case names such as isReferral and mandatorySectionsOnly are also the wire names,
        /// so callers must send them exactly as spelled.
        /// </summary>
        [DataMember]
        public bool isReferral { get; set; }

        [DataMember]
        public string DocumentSetId { get; set; }

        [DataMember]
        public string RecipientIds { get; set; }
        [DataMember]
        public string RecipientLocations { get; set; }

        [DataMember]
        public string RepositoryIds { get; set; }

        [DataMember]
        public string AllergyIds { get; set; }

        [DataMember]
        public string HistoryProblemIds { get; set; }
        [DataMember]
        public string HistoryProcedureIds { get; set; }
        [DataMember]
        public string HistoryOtherIds { get; set; }

        [DataMember]
        public string MedicineIds { get; set; }

        [DataMember]
        public string ReasonForNoAllergyIds { get; set; }

        [DataMember]
        public string ReasonForNoHistoryProblemIds { get; set; }
        [DataMember]
        public string ReasonForNoHistoryProcedureIds { get; set; }

        [DataMember]
        public string ReasonForNoMedicineIds { get; set; }

        /// <summary>
        /// Each flags string is a member separate from the id string it is named after; this
        /// contract does not tie the two together or check that they agree.
        /// </summary>
        [DataMember]
        public string HistoryProblemCommentIntegerFlags { get; set; }

        [DataMember]
        public string HistoryOtherIdsCommentIntegerFlags { get; set; }

        [DataMember]
        public string HistoryProcedureCommentIntegerFlags { get; set; }

        [DataMember]
        public string MedicineCommentIntegerFlags { get; set; }

        [DataMember]
        public string MedicineClinicalIndicationIntegerFlags { get; set; }
        /// <summary>
        /// VersionNumber is an int here but a string in GetPCEHRDocumentResponse, so moving a value
        /// from one to the other needs a conversion.
        /// </summary>
        [DataMember]
        public int VersionNumber { get; set; }
        [DataMember]
        public bool mandatorySectionsOnly { get; set; }
    }

    /// <summary>
    /// Extra settings for the shared health summary request. Immunisation data is spread over
    /// several plain strings with no structure enforced by the contract.
    /// </summary>
    [DataContract]
    public class SharedHealthSummaryParams
    {
        [DataMember]
        public string ClinicCode { get; set; }

        [DataMember]
        public string DoctorCode { get; set; }

        [DataMember]
        public string PCEHR_UserName { get; set; }

        [DataMember]
        public string DoctorOccupation { get; set; }

		[DataMember]
		public string ImmunisationIdsEncounterIDs { get; set; }
		[DataMember]
		public string ImmunisationIdsImmunisationCounts { get; set; }
		[DataMember]
		public string ImmunisationIdsImmunisationTypeIds { get; set; }
		[DataMember]
		public string ImmunisationIdsSegmentIDs { get; set; }

		[DataMember]
		public string ReasonForNoImmunisationIds { get; set; }
	}

    /// <summary>
    /// Uses public fields instead of properties; DataContractSerializer handles DataMember fields
    /// the same way, so the wire names are drugId, changeType and so on. The int members accept any
    /// value, since nothing here limits them.
    /// </summary>
    [DataContract]
    public class EsMedicationParams
    {
        [DataMember]
        public int drugId;

        [DataMember]
        public int changeType;

        [DataMember]
        public int recommOrChange;

        [DataMember]
        public string changeDescription;

        [DataMember]
        public string changeReason;
    }

    /// <summary>
    /// Event summary parameters. Implementing the interface accessors lets code holding an
    /// IDiagnosticInvestigationsPrams read the requested service ids and diagnostic list without
    /// knowing this concrete type.
    /// </summary>
    [DataContract]
    public class EventSummaryParams : IDiagnosticInvestigationsPrams
    {
        [DataMember]
        public int EncounterId { get; set; }

        [DataMember]
        public string ClinicCode { get; set; }

        [DataMember]
        public string DoctorCode { get; set; }
        [DataMember]
        public string DoctorOccupation { get; set; }

		[DataMember]
		public string ImmunisationIdsEncounterIDs { get; set; }
		[DataMember]
		public string ImmunisationIdsImmunisationCounts { get; set; }
		[DataMember]
		public string ImmunisationIdsImmunisationTypeIds { get; set; }
		[DataMember]
		public string ImmunisationIdsSegmentIDs { get; set; }

		/// <summary>
		/// A public field rather than a property, but still a data member; it stays null unless the
		/// caller sends it.
		/// </summary>
		[DataMember]
        public List<EsMedicationParams> medicationParams;

        [DataMember]
        public string EventDetails { get; set; }

        [DataMember]
        public string DiagnosticRequestedServiceIds { get; set; }

        [DataMember]
        public string DiagnosticResultServiceIds { get; set; }

        /// <summary>
        /// Returns only the requested service ids; DiagnosticResultServiceIds has no matching
        /// accessor in this class.
        /// </summary>
        public string GetRequestedServiceIds()
        {
            return DiagnosticRequestedServiceIds;
        }

        [DataMember]
        public List<DiagnosticInvestigationParams> DiagnosticParams { get; set; }

        /// <summary>
        /// Returns the same list instance, not a copy, so changes made through it show up on this
        /// object. It returns null when the caller omitted the list.
        /// </summary>
        public List<DiagnosticInvestigationParams> GetDiagnosticParams()
        {
            return DiagnosticParams;
        }
    }

    /// <summary>
    /// Referral parameters covering a referring doctor and a usual doctor (code, occupation,
    /// clinic), plus referral validity. It shares the diagnostic accessors with EventSummaryParams.
    /// </summary>
    [DataContract]
    public class ReferralParams : IDiagnosticInvestigationsPrams
    {
        [DataMember]
        public string ReferringDoctorCode { get; set; }
        [DataMember]
        public string ReferringDoctorOccupation { get; set; }
        [DataMember]
        public string ReferringDoctorClinicCode { get; set; }

        [DataMember]
        public string UsualDoctorCode { get; set; }
        [DataMember]
        public string UsualDoctorOccupation { get; set; }
        [DataMember]
        public string UsualDoctorClinicCode { get; set; }
        [DataMember]
        public int UsualDoctorReferralDoctorID { get; set; }
        [DataMember]
        public int UsualDoctorReferralDoctorLocationID { get; set; }

        [DataMember]
        public string ReferralReason { get; set; }
        /// <summary>
        /// Validity is a month count plus a start date kept as text. A missing count arrives as 0,
        /// and this type applies no date format.
        /// </summary>
        [DataMember]
        public int ValidDurationMonths { get; set; }
        [DataMember]
        public string ValidDurationStartDate { get; set; }

        [DataMember]
        public string Other { get; set; }
        [DataMember]
        public string DiagnosticRequestedServiceIds { get; set; }
        [DataMember]
        public string DiagnosticResultServiceIds { get; set; }

        public string GetRequestedServiceIds()
        {
            return DiagnosticRequestedServiceIds;
        }

        /// <summary>
        /// A plain bool, so an omitted value arrives as false.
        /// </summary>
        [DataMember]
        public bool SendPatientIhi { get; set; }

        [DataMember]
        public List<DiagnosticInvestigationParams> DiagnosticParams { get; set; }

        public List<DiagnosticInvestigationParams> GetDiagnosticParams()
        {
            return DiagnosticParams;
        }
    }

    /// <summary>
    /// One diagnostic report or attachment. AttachmentType, DiagnosticType and ReportStatus are
    /// ints whose allowed values are not limited here, and ReportDate is unparsed text.
    /// </summary>
    [DataContract]
    public class DiagnosticInvestigationParams
    {
        [DataMember]
        public string Attachment { get; set; }

        [DataMember]
        public string ReportFileName { get; set; }

        [DataMember]
        public int AttachmentType { get; set; }

        [DataMember]
        public int DiagnosticType { get; set; }

        [DataMember]
        public string ReportName { get; set; }

        [DataMember]
        public int ReportStatus { get; set; }

        [DataMember]
        public string ReportDate { get; set; }

        [DataMember]
        public string NarativeCDA { get; set; }

        [DataMember]
        public string SectionCode { get; set; }

        [DataMember]
        public string SectionTitle { get; set; }

        [DataMember]
        public string SectionText { get; set; }
    }

    [DataContract]
    public class HasProperties
    {
        [DataMember]
        public int MyInt { get; set; }

        [DataMember]
        public string MyStr { get; set; }
    }

    /// <summary>
    /// By the ordering rule, the wire order is MyInt and MyStr from the base class, then AnotherInt
    /// and AnotherStr from this class.
    /// </summary>
    [DataContract]
    public class ChildHasMoreProperties : HasProperties
    {
        [DataMember]
        public int AnotherInt { get; set; }

        [DataMember]
        public string AnotherStr { get; set; }
    }

    [DataContract]
    public class ArrayParameter
    {
        [DataMember]
        public int[] IntArray { get; set; }
    }

    /// <summary>
    /// Nests ArrayParameter, so the serialized form is an element holding an element that holds the
    /// int array; either level can be null.
    /// </summary>
    [DataContract]
    public class NestedObjectParameter
    {
        [DataMember]
        public ArrayParameter NestedArrayParameter { get; set; }
    }

    
}
