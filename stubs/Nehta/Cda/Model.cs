// Stand-in for the NEHTA CDA vendor library (which no registry serves): the CDA model types the service fills,
// written from how the code calls them. Interfaces and named classes sit in the namespaces the code imports;
// the types the code reaches only through factories and properties sit in Nehta.VendorLibrary.CDA.Model.
using System.Collections.Generic;
using Nehta.HL7.CDA;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.Generator.Enums;
using Nehta.VendorLibrary.CDA.Model;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;

namespace Nehta.VendorLibrary.CDA
{
    public interface IPersonName
    {
        string FamilyName { get; set; }
        List<string> GivenNames { get; set; }
        List<string> Titles { get; set; }
        List<NameUsage> NameUsages { get; set; }
    }

    public interface IAddress
    {
        AddressPurpose? AddressPurpose { get; set; }
        AustralianAddress AustralianAddress { get; set; }
        AddressAbsentIndicator? AddressAbsentIndicator { get; set; }
    }

    public interface IOrganisation
    {
        string Name { get; set; }
        List<Identifier> Identifiers { get; set; }
        OrganisationNameUsage? NameUsage { get; set; }
    }

    /// <summary>A coded value: code and code system, or only original text, or a null flavour.</summary>
    public interface ICodableText
    {
        string Code { get; set; }
        string CodeSystem { get; set; }
        string CodeSystemName { get; set; }
        string CodeSystemVersion { get; set; }
        string DisplayName { get; set; }
        string OriginalText { get; set; }
        List<ICodableTranslation> Translations { get; set; }
        NullFlavour? NullFlavour { get; set; }
    }
}

namespace Nehta.VendorLibrary.CDA.CDAModel
{
    public interface ICDAContextSharedHealthSummary
    {
        Identifier DocumentId { get; set; }
        Identifier SetId { get; set; }
        string Version { get; set; }
        IParticipationCustodian Custodian { get; set; }
        IParticipationLegalAuthenticator LegalAuthenticator { get; set; }
    }

    public interface ICDAContextEventSummary : ICDAContextSharedHealthSummary { }

    public interface ICDAContextEReferral : ICDAContextSharedHealthSummary
    {
        List<IParticipationInformationRecipient> InformationRecipients { get; set; }
    }
}

namespace Nehta.VendorLibrary.CDA.SCSModel
{
    /// <summary>Named only by a using alias.</summary>
    public class ClinicalDocument { }
    /// <summary>Named only by a using alias.</summary>
    public class HealthcareFacility { }

    public interface ICodableTranslation
    {
        string Code { get; set; }
        string CodeSystem { get; set; }
        string CodeSystemName { get; set; }
        string CodeSystemVersion { get; set; }
        string DisplayName { get; set; }
    }

    public interface IParticipationCustodian { Participant Participant { get; set; } }
    public interface IParticipationInformationRecipient { Participant Participant { get; set; } }
    public interface IParticipationLegalAuthenticator { ILegalAuthenticator Participant { get; set; } }

    public interface IParticipationDocumentAuthor
    {
        ISO8601DateTime AuthorParticipationPeriodOrDateTimeAuthored { get; set; }
        IAuthor Participant { get; set; }
        ICodableText Role { get; set; }
    }

    public interface IParticipationReferee
    {
        IReferee Participant { get; set; }
        ICodableText Role { get; set; }
    }

    public interface IParticipationUsualGP
    {
        Participant Participant { get; set; }
        ICodableText Role { get; set; }
    }

    public interface IPersonWithOrganisation
    {
        Organisation Organisation { get; set; }
        List<Identifier> Identifiers { get; set; }
        List<IPersonName> PersonNames { get; set; }
    }

    public interface IAuthor
    {
        IPersonWithOrganisation Person { get; set; }
        List<IAddress> Addresses { get; set; }
        List<ElectronicCommunicationDetail> ElectronicCommunicationDetails { get; set; }
    }

    public interface IReferee : IAuthor { }

    public interface ILegalAuthenticator : IAuthor
    {
        ISO8601DateTime DateTimeAuthenticated { get; set; }
        Organisation Organisation { get; set; }
    }

    public interface ISubjectOfCare
    {
        Person Person { get; set; }
        List<IAddress> Addresses { get; set; }
        List<ElectronicCommunicationDetail> ElectronicCommunicationDetails { get; set; }
        List<Entitlement> Entitlements { get; set; }
    }

    public interface IMedications
    {
        List<IMedication> Medications { get; set; }
        Statement ExclusionStatement { get; set; }
    }

    public interface IMedicationsEReferral
    {
        List<IMedicationInstruction> MedicationsList { get; set; }
        Statement ExclusionStatement { get; set; }
    }

    public interface IMedicationInstruction
    {
        StructuredText Directions { get; set; }
        ICodableText Medicine { get; set; }
    }

    public interface IMedication : IMedicationInstruction
    {
        string ClinicalIndication { get; set; }
        string Comment { get; set; }
    }

    public interface IMedicationItem : IMedication
    {
        ICodableText ChangeType { get; set; }
        ICodableText ChangeStatus { get; set; }
        string ChangeDescription { get; set; }
        StructuredText ChangeReason { get; set; }
    }

    public interface IMedicalHistory
    {
        List<IProblemDiagnosis> ProblemDiagnosis { get; set; }
        Statement ProblemDiagnosisExclusionStatement { get; set; }
        List<Procedure> Procedures { get; set; }
        Statement ProceduresExclusionStatement { get; set; }
        List<IMedicalHistoryItem> MedicalHistoryItems { get; set; }
    }

    public interface IProblemDiagnosisEventSummary
    {
        string Comment { get; set; }
        ICodableText ProblemDiagnosisIdentification { get; set; }
        ISO8601DateTime DateOfOnset { get; set; }
    }

    public interface IProblemDiagnosis : IProblemDiagnosisEventSummary
    {
        ISO8601DateTime DateOfResolutionRemission { get; set; }
    }

    public interface IMedicalHistoryItem
    {
        string ItemDescription { get; set; }
        CdaInterval DateTimeInterval { get; set; }
        string ItemComment { get; set; }
    }

    public interface IAdverseReactionsWithoutExclusions
    {
        List<Reaction> AdverseSubstanceReaction { get; set; }
    }

    public interface IAdverseReactions : IAdverseReactionsWithoutExclusions
    {
        Statement ExclusionStatement { get; set; }
    }

    public class Immunisations
    {
        public Statement ExclusionStatement { get; set; }
        public List<IImmunisation> AdministeredImmunisation { get; set; }
    }

    public interface IImmunisation
    {
        ISO8601DateTime DateTime { get; set; }
        ICodableText Medicine { get; set; }
        int SequenceNumber { get; set; }
    }

    public interface IDiagnosticInvestigations
    {
        List<PathologyTestResult> PathologyTestResult { get; set; }
        List<IImagingExaminationResult> ImagingExaminationResult { get; set; }
        List<OtherTestResult> OtherTestResult { get; set; }
        List<RequestedService> RequestedService { get; set; }
    }

    public interface IImagingExaminationResult
    {
        string ExaminationResultRepresentation { get; set; }
        ISO8601DateTime ResultDateTime { get; set; }
        ICodableText ExaminationResultStatus { get; set; }
        ICodableText ExaminationResultName { get; set; }
    }
}

namespace Nehta.VendorLibrary.CDA.SCSModel.Common
{
    public class DateAccuracyIndicator
    {
        public DateAccuracyIndicator(bool day, bool month, bool year) { Day = day; Month = month; Year = year; }
        public bool Day { get; set; }
        public bool Month { get; set; }
        public bool Year { get; set; }
    }

    public class Identifier
    {
        public string Root { get; set; }
        public string Extension { get; set; }
        public string AssigningAuthorityName { get; set; }
    }

    public class ElectronicCommunicationDetail
    {
        public string Address { get; set; }
        public List<ElectronicCommunicationUsage> Usage { get; set; }
        public ElectronicCommunicationMedium Medium { get; set; }
    }

    public class Entitlement
    {
        public CdaInterval ValidityDuration { get; set; }
        public Identifier Id { get; set; }
        public EntitlementType Type { get; set; }
    }

    public class Procedure
    {
        public string Comment { get; set; }
        public ICodableText ProcedureName { get; set; }
        public CdaInterval ProcedureDateTime { get; set; }
    }

    public class DiagnosesIntervention
    {
        public List<IProblemDiagnosisEventSummary> ProblemDiagnosis { get; set; }
        public List<Procedure> Procedures { get; set; }
        public List<IMedicalHistoryItem> UncategorisedMedicalHistoryItem { get; set; }
    }

    public class Reaction
    {
        public ICodableText SubstanceOrAgent { get; set; }
        public ReactionEvent ReactionEvent { get; set; }
    }

    public class RequestedService
    {
        public ICodableText RequestedServiceDescription { get; set; }
        public ISO8601DateTime RequestedServiceDateTime { get; set; }
        public EventTypes ServiceBookingStatus { get; set; }
        public ISO8601DateTime ServiceScheduled { get; set; }
    }

    public class ExternalData
    {
        public MediaType ExternalDataMediaType { get; set; }
        public string Path { get; set; }
        public string Caption { get; set; }
    }

    public class PathologyTestResult
    {
        public StrucDocText CustomNarrativePathologyTestResult { get; set; }
        public ISO8601DateTime ObservationDateTime { get; set; }
        public ICodableText OverallTestResultStatus { get; set; }
        public ICodableText TestResultName { get; set; }
        public EncapsulatedData TestResultRepresentation { get; set; }
        public List<SpecimenDetail> TestSpecimenDetail { get; set; }
    }

    public class SpecimenDetail
    {
        public ISO8601DateTime CollectionDateTime { get; set; }
    }

    public class OtherTestResult
    {
        public StrucDocText CustomNarrative { get; set; }
        public ISO8601DateTime ReportDate { get; set; }
        public ICodableText ReportStatus { get; set; }
        public ICodableText ReportName { get; set; }
        public EncapsulatedData ReportContent { get; set; }
    }

    public class ResultValueReferenceRangeDetail
    {
        public QuantityRange Range { get; set; }
        public ICodableText ResultValueReferenceRangeMeaning { get; set; }
    }

    public class PhysicalDetails
    {
        public Quantity WeightVolume { get; set; }
    }

    public class AnatomicalSite
    {
        public string Description { get; set; }
        public AnatomicalLocation SpecificLocation { get; set; }
        public List<ExternalData> Images { get; set; }
    }
}

namespace Nehta.VendorLibrary.CDA.SCSModel.Common.Identities
{
    /// <summary>Named only by a using alias.</summary>
    public class OrganisationIdentity { }
}

namespace Nehta.VendorLibrary.CDA.Model
{
    public class PersonName : IPersonName
    {
        public string FamilyName { get; set; }
        public List<string> GivenNames { get; set; }
        public List<string> Titles { get; set; }
        public List<NameUsage> NameUsages { get; set; }
    }

    public class Address : IAddress
    {
        public AddressPurpose? AddressPurpose { get; set; }
        public AustralianAddress AustralianAddress { get; set; }
        public AddressAbsentIndicator? AddressAbsentIndicator { get; set; }
    }

    public class AustralianAddress
    {
        public List<string> UnstructuredAddressLines { get; set; }
        public string SuburbTownLocality { get; set; }
        public string PostCode { get; set; }
        public AustralianState? State { get; set; }
    }

    /// <summary>An organisation, an organisation name, or a person's employing organisation.</summary>
    public class Organisation : IOrganisation
    {
        public string Name { get; set; }
        public List<Identifier> Identifiers { get; set; }
        public OrganisationNameUsage? NameUsage { get; set; }
        public List<IAddress> Addresses { get; set; }
        public List<ElectronicCommunicationDetail> ElectronicCommunicationDetails { get; set; }
    }

    public class CodableText : ICodableText, ICodableTranslation
    {
        public string Code { get; set; }
        public string CodeSystem { get; set; }
        public string CodeSystemName { get; set; }
        public string CodeSystemVersion { get; set; }
        public string DisplayName { get; set; }
        public string OriginalText { get; set; }
        public List<ICodableTranslation> Translations { get; set; }
        public NullFlavour? NullFlavour { get; set; }
    }

    public class StructuredText
    {
        public string Text { get; set; }
        public NullFlavour? NullFlavour { get; set; }
    }

    public class Statement
    {
        public NCTISGlobalStatementValues? Value { get; set; }
    }

    /// <summary>A person; the subject of care also has the demographic members.</summary>
    public class Person : IPersonWithOrganisation
    {
        public Organisation Organisation { get; set; }
        public List<Identifier> Identifiers { get; set; }
        public List<IPersonName> PersonNames { get; set; }
        public Gender? Gender { get; set; }
        public ISO8601DateTime DateOfBirth { get; set; }
        public DateAccuracyIndicator DateOfBirthAccuracyIndicator { get; set; }
        public bool DateOfBirthCalculatedFromAge { get; set; }
        public IndigenousStatus? IndigenousStatus { get; set; }
    }

    /// <summary>A participant other than the subject of care: author, legal authenticator, referee, usual GP,
    /// information recipient or custodian (each uses some of the members).</summary>
    public class Participant : ILegalAuthenticator, IReferee
    {
        public IPersonWithOrganisation Person { get; set; }
        public Organisation Organisation { get; set; }
        public List<IAddress> Addresses { get; set; }
        public List<ElectronicCommunicationDetail> ElectronicCommunicationDetails { get; set; }
        public ElectronicCommunicationDetail ElectronicCommunicationDetail { get; set; }
        public RecipientType? RecipientType { get; set; }
        public ISO8601DateTime DateTimeAuthenticated { get; set; }
    }

    public class SubjectOfCare : ISubjectOfCare
    {
        public Person Person { get; set; }
        public List<IAddress> Addresses { get; set; }
        public List<ElectronicCommunicationDetail> ElectronicCommunicationDetails { get; set; }
        public List<Entitlement> Entitlements { get; set; }
    }

    public class Participation : IParticipationCustodian, IParticipationInformationRecipient, IParticipationUsualGP
    {
        public Participant Participant { get; set; }
        public ICodableText Role { get; set; }
    }

    public class AuthorParticipation : IParticipationDocumentAuthor
    {
        public ISO8601DateTime AuthorParticipationPeriodOrDateTimeAuthored { get; set; }
        public IAuthor Participant { get; set; }
        public ICodableText Role { get; set; }
    }

    public class LegalAuthenticatorParticipation : IParticipationLegalAuthenticator
    {
        public ILegalAuthenticator Participant { get; set; }
    }

    public class RefereeParticipation : IParticipationReferee
    {
        public IReferee Participant { get; set; }
        public ICodableText Role { get; set; }
    }

    public class SubjectOfCareParticipation
    {
        public ISubjectOfCare Participant { get; set; }
    }

    public class MedicationList : IMedications, IMedicationsEReferral
    {
        public List<IMedication> Medications { get; set; }
        public List<IMedicationInstruction> MedicationsList { get; set; }
        public Statement ExclusionStatement { get; set; }
    }

    /// <summary>A medication of any of the three documents (the callers cast it to the interface they need).</summary>
    public class Medication : IMedicationItem
    {
        public string ClinicalIndication { get; set; }
        public string Comment { get; set; }
        public StructuredText Directions { get; set; }
        public ICodableText Medicine { get; set; }
        public ICodableText ChangeType { get; set; }
        public ICodableText ChangeStatus { get; set; }
        public string ChangeDescription { get; set; }
        public StructuredText ChangeReason { get; set; }
    }

    public class DispenseRequest
    {
        public IMedicationItem MedicationItem { get; } = new Medication();
    }

    public class MedicalHistory : IMedicalHistory
    {
        public List<IProblemDiagnosis> ProblemDiagnosis { get; set; }
        public Statement ProblemDiagnosisExclusionStatement { get; set; }
        public List<Procedure> Procedures { get; set; }
        public Statement ProceduresExclusionStatement { get; set; }
        public List<IMedicalHistoryItem> MedicalHistoryItems { get; set; }
    }

    public class ProblemDiagnosis : IProblemDiagnosis
    {
        public string Comment { get; set; }
        public ICodableText ProblemDiagnosisIdentification { get; set; }
        public ISO8601DateTime DateOfOnset { get; set; }
        public ISO8601DateTime DateOfResolutionRemission { get; set; }
    }

    public class MedicalHistoryItem : IMedicalHistoryItem
    {
        public string ItemDescription { get; set; }
        public CdaInterval DateTimeInterval { get; set; }
        public string ItemComment { get; set; }
    }

    public class AdverseReactions : IAdverseReactions
    {
        public List<Reaction> AdverseSubstanceReaction { get; set; }
        public Statement ExclusionStatement { get; set; }
    }

    public class ReactionEvent
    {
        public List<ICodableText> Manifestations { get; set; }
        public ICodableText ReactionType { get; set; }
    }

    public class Immunisation : IImmunisation
    {
        public ISO8601DateTime DateTime { get; set; }
        public ICodableText Medicine { get; set; }
        public int SequenceNumber { get; set; }
    }

    public class DiagnosticInvestigations : IDiagnosticInvestigations
    {
        public List<PathologyTestResult> PathologyTestResult { get; set; }
        public List<IImagingExaminationResult> ImagingExaminationResult { get; set; }
        public List<OtherTestResult> OtherTestResult { get; set; }
        public List<RequestedService> RequestedService { get; set; }
    }

    public class ImagingExaminationResult : IImagingExaminationResult
    {
        public string ExaminationResultRepresentation { get; set; }
        public ISO8601DateTime ResultDateTime { get; set; }
        public ICodableText ExaminationResultStatus { get; set; }
        public ICodableText ExaminationResultName { get; set; }
    }

    public class EncapsulatedData
    {
        public ExternalData ExternalData { get; set; }
        public string Text { get; set; }
    }

    public class QuantityRange
    {
        public double? High { get; set; }
        public double? Low { get; set; }
        public string Units { get; set; }
    }

    public class Quantity
    {
        public string Value { get; set; }
        public string Units { get; set; }
    }

    public class AnatomicalLocation
    {
        public ICodableText NameOfLocation { get; set; }
        public ICodableText Side { get; set; }
    }

    public class EventDetails
    {
        public string ClinicalSynopsisDescription { get; set; }
        public StrucDocText CustomNarrativeEventDetails { get; set; }
    }

    /// <summary>The CDA context (document header) of the three documents.</summary>
    public class CDAContext : CDAModel.ICDAContextEventSummary, CDAModel.ICDAContextEReferral
    {
        public Identifier DocumentId { get; set; }
        public Identifier SetId { get; set; }
        public string Version { get; set; }
        public IParticipationCustodian Custodian { get; set; }
        public IParticipationLegalAuthenticator LegalAuthenticator { get; set; }
        public List<IParticipationInformationRecipient> InformationRecipients { get; set; }
    }

    /// <summary>The SCS context (author, subject of care, and for the Event Summary the encounter period).</summary>
    public class SCSContext
    {
        public IParticipationDocumentAuthor Author { get; set; }
        public SubjectOfCareParticipation SubjectOfCare { get; set; }
        public CdaInterval EncounterPeriod { get; set; }
    }

    public class SharedHealthSummaryContent
    {
        public IMedications Medications { get; set; }
        public IMedicalHistory MedicalHistory { get; set; }
        public Immunisations Immunisations { get; set; }
        public IAdverseReactions AdverseReactions { get; set; }
    }

    public class EventSummaryContent
    {
        public EventDetails EventDetails { get; set; }
        public IAdverseReactionsWithoutExclusions AdverseReactions { get; set; }
        public List<IMedicationItem> Medications { get; set; }
        public DiagnosesIntervention DiagnosesIntervention { get; set; }
        public List<IImmunisation> Immunisations { get; set; }
        public IDiagnosticInvestigations DiagnosticInvestigations { get; set; }
    }

    public class EReferralContent
    {
        public string ReferralReason { get; set; }
        public ISO8601DateTime ReferralDateTime { get; set; }
        public CdaInterval ValidityDuration { get; set; }
        public IParticipationReferee Referee { get; set; }
        public IMedicationsEReferral Medications { get; set; }
        public IMedicalHistory MedicalHistory { get; set; }
        public IAdverseReactions AdverseReactions { get; set; }
        public IParticipationUsualGP UsualGP { get; set; }
        public IDiagnosticInvestigations DiagnosticInvestigations { get; set; }
    }
}
