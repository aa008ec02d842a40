// Stand-in for the NEHTA CDA vendor library (which no registry serves): the model factories, the three documents
// (Shared Health Summary, Event Summary, eReferral) and the date types, written from how the service calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Nehta.VendorLibrary.CDA.CDAModel;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.Generator.Enums;
using Nehta.VendorLibrary.CDA.Model;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;

namespace Nehta.VendorLibrary.CDA.Common
{
    /// <summary>A point in time with the precision it is known to (HL7 TS form).</summary>
    public class ISO8601DateTime
    {
        /// <summary>Both spellings of Day and Month are used by the callers.</summary>
        public enum Precision { Year, Month, month = Month, Day, day = Day, Second }

        public ISO8601DateTime(DateTime value, Precision precision) { DateTime = value; PrecisionIndicator = precision; }
        public ISO8601DateTime(DateTime value, Precision precision, TimeSpan utcOffset) : this(value, precision) { UtcOffset = utcOffset; }

        public DateTime DateTime { get; }
        public Precision PrecisionIndicator { get; }
        public TimeSpan? UtcOffset { get; }

        /// <summary>e.g. 2024, 202403, 20240315, 20240315103000+1000.</summary>
        public override string ToString()
        {
            string[] formats = { "yyyy", "yyyyMM", "yyyyMMdd", "yyyyMMddHHmmss" };
            string text = DateTime.ToString(formats[(int)PrecisionIndicator], CultureInfo.InvariantCulture);
            if (UtcOffset.HasValue && PrecisionIndicator == Precision.Second)
            {
                TimeSpan o = UtcOffset.Value;
                text += (o < TimeSpan.Zero ? "-" : "+") + o.Duration().ToString("hhmm", CultureInfo.InvariantCulture);
            }
            return text;
        }
    }

    /// <summary>An interval with a low and/or a high end.</summary>
    public class CdaInterval
    {
        public ISO8601DateTime Low { get; set; }
        public ISO8601DateTime High { get; set; }

        public static CdaInterval CreateLow(ISO8601DateTime low) { return new CdaInterval { Low = low }; }
        public static CdaInterval CreateHigh(ISO8601DateTime high) { return new CdaInterval { High = high }; }
        public static CdaInterval CreateLowHigh(ISO8601DateTime low, ISO8601DateTime high) { return new CdaInterval { Low = low, High = high }; }
    }

    /// <summary>Factories of the model parts common to all documents.</summary>
    public static class BaseCDAModel
    {
        /// <summary>Root of the Australian national healthcare identifiers (IHI, HPI-I, HPI-O).</summary>
        private const string HealthIdentifierRoot = "1.2.36.1.2001.1003.0.";

        public static string CreateGuid() { return Guid.NewGuid().ToString(); }
        public static Identifier CreateIdentifier(string root, string extension) { return new Identifier { Root = root, Extension = extension }; }

        public static Identifier CreateHealthIdentifier(HealthIdentifierType type, string value)
        {
            return new Identifier { Root = HealthIdentifierRoot + value, AssigningAuthorityName = type == HealthIdentifierType.HPIO ? "HPI-O" : type == HealthIdentifierType.IHI ? "IHI" : "HPI-I" };
        }

        public static Identifier CreateMedicareNumber(MedicareNumberType type, string number)
        {
            return new Identifier { Extension = number, AssigningAuthorityName = type == MedicareNumberType.Irn ? "Medicare IRN" : "Medicare Card Number" };
        }

        public static IAddress CreateAddress() { return new Address(); }
        public static AustralianAddress CreateAustralianAddress() { return new AustralianAddress(); }
        public static IParticipationCustodian CreateCustodian() { return new Participation(); }
        public static Participant CreateParticipantCustodian() { return new Participant(); }
        public static Organisation CreateOrganisationName() { return new Organisation(); }
        public static Organisation CreateEmploymentOrganisation() { return new Organisation(); }
        public static IOrganisation CreateOrganisation() { return new Organisation(); }
        public static ElectronicCommunicationDetail CreateElectronicCommunicationDetail() { return new ElectronicCommunicationDetail(); }

        public static ElectronicCommunicationDetail CreateElectronicCommunicationDetail(string address, ElectronicCommunicationMedium medium, ElectronicCommunicationUsage usage)
        {
            return new ElectronicCommunicationDetail { Address = address, Medium = medium, Usage = new List<ElectronicCommunicationUsage> { usage } };
        }

        public static IPersonWithOrganisation CreatePersonWithOrganisation() { return new Person(); }
        public static Person CreatePerson() { return new Person(); }
        public static Person CreatePersonForSubjectOfCare() { return new Person(); }
        public static IPersonName CreatePersonName() { return new PersonName(); }
        public static IParticipationDocumentAuthor CreateAuthor() { return new AuthorParticipation(); }
        public static ISO8601DateTime CreateParticipationPeriod(ISO8601DateTime dateTime) { return dateTime; }
        public static IAuthor CreateParticipantForAuthor() { return new Participant(); }
        public static ICodableText CreateRole(Occupation occupation) { return new CodableText { DisplayName = occupation.ToString(), OriginalText = occupation.ToString() }; }
        public static IParticipationLegalAuthenticator CreateLegalAuthenticator() { return new LegalAuthenticatorParticipation(); }
        public static ILegalAuthenticator CreateParticipantForLegalAuthenticator() { return new Participant(); }
        public static IParticipationInformationRecipient CreateInformationRecipient() { return new Participation(); }
        public static Participant CreateParticipantForInformationRecipient() { return new Participant(); }
        public static SubjectOfCareParticipation CreateSubjectOfCare() { return new SubjectOfCareParticipation(); }
        public static ISubjectOfCare CreateParticipantForSubjectOfCare() { return new SubjectOfCare(); }
        public static Entitlement CreateEntitlement() { return new Entitlement(); }

        public static StructuredText CreateStructuredText(string text) { return new StructuredText { Text = text }; }
        public static StructuredText CreateStructuredText(NullFlavour nullFlavour) { return new StructuredText { NullFlavour = nullFlavour }; }

        /// <summary>The OID of a coding system: both systems the callers name carry SNOMED CT(-AU) concept ids.</summary>
        internal static string Oid(CodingSystem codingSystem) { return "2.16.840.1.113883.6.96"; }

        /// <summary>
        /// CodeSystem comes from Oid, which ignores which coding system is passed and gives the
        /// SNOMED CT OID for every one of them. The vendor library instead gives each coding system
        /// its own OID, so codes from any other system would carry the SNOMED CT OID here.
        /// </summary>
        private static ICodableText Coded(string code, CodingSystem? codingSystem, string codeSystemVersion, string displayName, string originalText, List<ICodableTranslation> translations = null)
        {
            return new CodableText
            {
                Code = code, CodeSystem = codingSystem.HasValue ? Oid(codingSystem.Value) : null, CodeSystemName = codingSystem?.ToString(),
                CodeSystemVersion = codeSystemVersion, DisplayName = displayName, OriginalText = originalText, Translations = translations
            };
        }

        public static ICodableText CreateCodableText(string originalText) { return Coded(null, null, null, null, originalText); }
        public static ICodableText CreateCodableText(string code, CodingSystem codingSystem, string displayName, string originalText) { return Coded(code, codingSystem, null, displayName, originalText); }
        /// <summary>A value of one of the library's enums, coded as its ordinal with its name as display name.</summary>
        public static ICodableText CreateCodableText<T>(T value) where T : struct
        {
            return new CodableText { Code = Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture), CodeSystemName = typeof(T).Name, DisplayName = value.ToString() };
        }

        public static ICodableTranslation CreateCodableTranslation(string code, string codeSystem, string codeSystemName, string codeSystemVersion, string displayName)
        {
            return new CodableText { Code = code, CodeSystem = codeSystem, CodeSystemName = codeSystemName, CodeSystemVersion = codeSystemVersion, DisplayName = displayName };
        }

        public static ICodableText CreateMedicine() { return new CodableText(); }
        public static ICodableText CreateMedicine(string code, CodingSystem? codingSystem, string displayName, string originalText) { return Coded(code, codingSystem, null, displayName, originalText); }
        public static ICodableText CreateMedicine(string code, CodingSystem? codingSystem, string displayName, string originalText, List<ICodableTranslation> translations) { return Coded(code, codingSystem, null, displayName, originalText, translations); }
        public static ICodableText CreateMedicine(string code, CodingSystem codingSystem, string codeSystemVersion, string displayName, string originalText, List<ICodableTranslation> translations) { return Coded(code, codingSystem, codeSystemVersion, displayName, originalText, translations); }
        public static ICodableText CreateSubstanceOrAgent(string code, CodingSystem? codingSystem, string displayName, string originalText) { return Coded(code, codingSystem, null, displayName, originalText); }
        public static ICodableText CreateManifestation(string code, CodingSystem? codingSystem, string displayName, string originalText) { return Coded(code, codingSystem, null, displayName, originalText); }
        public static ICodableText CreateProcedureName(string code, CodingSystem? codingSystem, string displayName, string originalText) { return Coded(code, codingSystem, null, displayName, originalText); }
        public static ICodableText CreateRequestedServiceDescription(string code, CodingSystem? codingSystem, string displayName, string originalText) { return Coded(code, codingSystem, null, displayName, originalText); }
        public static ICodableText CreateResultValueReferenceRangeMeaning(string code, CodingSystem codingSystem, string name) { return Coded(code, codingSystem, null, name, null); }
        public static ICodableText CreateAnatomicLocationName(string code, CodingSystem codingSystem, string name) { return Coded(code, codingSystem, null, name, null); }
        public static ICodableText CreateAnatomicLocationSide(string code, CodingSystem? codingSystem, string displayName, string originalText) { return Coded(code, codingSystem, null, displayName, originalText); }

        public static ReactionEvent CreateReactionEvent() { return new ReactionEvent(); }
        public static IDiagnosticInvestigations CreateDiagnosticInvestigations() { return new DiagnosticInvestigations(); }
        public static IImagingExaminationResult CreateImagingExaminationResult() { return new ImagingExaminationResult(); }
        public static PathologyTestResult CreatePathologyTestResult() { return new PathologyTestResult(); }
        public static OtherTestResult CreateOtherTestResult() { return new OtherTestResult(); }
        public static SpecimenDetail CreateSpecimenDetail() { return new SpecimenDetail(); }
        public static ExternalData CreateExternalData() { return new ExternalData(); }
        public static EncapsulatedData CreateEncapsulatedData() { return new EncapsulatedData(); }
        public static DispenseRequest CreateDispenseRequest() { return new DispenseRequest(); }
        public static ResultValueReferenceRangeDetail CreateResultValueReferenceRangeDetail() { return new ResultValueReferenceRangeDetail(); }
        public static QuantityRange CreateQuantityRange() { return new QuantityRange(); }
        public static PhysicalDetails CreatePhysicalDetails() { return new PhysicalDetails(); }
        public static Quantity CreateQuantity() { return new Quantity(); }
        public static AnatomicalSite CreateAnatomicalSite() { return new AnatomicalSite(); }
        public static AnatomicalLocation CreateAnatomicalLocation() { return new AnatomicalLocation(); }
    }

    /// <summary>What the three documents share: the creation time, the CDA context and the SCS context.</summary>
    public abstract class CdaDocument
    {
        public bool ShowAdministrativeObservationsNarrativeAndTitle { get; set; }
        public ISO8601DateTime DocumentCreationTime { get; set; }
        public DocumentStatus DocumentStatus { get; set; }
        public SCSContext SCSContext { get; set; }
        public static SCSContext CreateSCSContext() { return new SCSContext(); }
        internal abstract ICDAContextSharedHealthSummary Context { get; }
    }

    public class SharedHealthSummary : CdaDocument
    {
        public ICDAContextSharedHealthSummary CDAContext { get; set; }
        public SharedHealthSummaryContent SCSContent { get; set; }
        internal override ICDAContextSharedHealthSummary Context { get { return CDAContext; } }

        public static SharedHealthSummary CreateSharedHealthSummary(DocumentStatus status) { return new SharedHealthSummary { DocumentStatus = status }; }
        public static ICDAContextSharedHealthSummary CreateCDAContext() { return new CDAContext(); }
        public static SharedHealthSummaryContent CreateSCSContent() { return new SharedHealthSummaryContent(); }
        public static IMedications CreateMedications() { return new MedicationList(); }
        public static IMedication CreateMedication() { return new Medication(); }
        public static IMedicalHistory CreateMedicalHistory() { return new MedicalHistory(); }
        public static IMedicalHistoryItem CreateMedicalHistoryItem() { return new MedicalHistoryItem(); }
        public static Procedure CreateProcedure() { return new Procedure(); }
        public static IProblemDiagnosis CreateProblemDiagnosis() { return new ProblemDiagnosis(); }
        public static ICodableText CreateProblemDiagnosisIdentification(string code, CodingSystem? codingSystem, string displayName, string originalText) { return BaseCDAModel.CreateProcedureName(code, codingSystem, displayName, originalText); }
        public static Statement CreateExclusionStatement() { return new Statement(); }
        public static IAdverseReactions CreateReviewedAdverseSubstanceReactions() { return new AdverseReactions(); }
        public static Reaction CreateReaction() { return new Reaction(); }
        public static Immunisations CreateReviewedImmunisations() { return new Immunisations(); }
        public static IImmunisation CreateImmunisation() { return new Immunisation(); }
    }

    public class EventSummary : CdaDocument
    {
        public ICDAContextEventSummary CDAContext { get; set; }
        public EventSummaryContent SCSContent { get; set; }
        internal override ICDAContextSharedHealthSummary Context { get { return CDAContext; } }

        public static EventSummary CreateEventSummary() { return new EventSummary { DocumentStatus = DocumentStatus.Final }; }
        public static ICDAContextEventSummary CreateCDAContext() { return new CDAContext(); }
        public static EventSummaryContent CreateSCSContent() { return new EventSummaryContent(); }
        public static EventDetails CreateEventDetails() { return new EventDetails(); }
        public static IAdverseReactionsWithoutExclusions CreateAdverseReactions() { return new AdverseReactions(); }
        public static IMedicationItem CreateMedication() { return new Medication(); }
        public static DiagnosesIntervention CreateDiagnosesInterventions() { return new DiagnosesIntervention(); }
        public static IProblemDiagnosisEventSummary CreateProblemDiagnosis() { return new ProblemDiagnosis(); }
        public static RequestedService CreateRequestedService() { return new RequestedService(); }
    }

    public class EReferral : CdaDocument
    {
        public ICDAContextEReferral CDAContext { get; set; }
        public EReferralContent SCSContent { get; set; }
        internal override ICDAContextSharedHealthSummary Context { get { return CDAContext; } }

        public static EReferral CreateEReferral() { return new EReferral { DocumentStatus = DocumentStatus.Final }; }
        public static ICDAContextEReferral CreateCDAContext() { return new CDAContext(); }
        public static EReferralContent CreateSCSContent() { return new EReferralContent(); }
        public static IMedicationsEReferral CreateMedications() { return new MedicationList(); }
        public static IMedicationInstruction CreateMedication() { return new Medication(); }
        public static IParticipationReferee CreateReferee() { return new RefereeParticipation(); }
        public static IReferee CreateParticipantForReferee() { return new Participant(); }
        public static IParticipationUsualGP CreateUsualGP() { return new Participation(); }
        public static Participant CreateParticipantForUsualGP() { return new Participant(); }
        public static RequestedService CreateRequestedService() { return new RequestedService(); }
    }
}
