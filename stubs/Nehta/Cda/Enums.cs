// Stand-in for the NEHTA CDA vendor library (which no registry serves): the enumerations the service's CDA code uses,
// written from how the code calls them. Several members have two spellings because the callers use both.
namespace Nehta.VendorLibrary.CDA.Common.Enums
{
    public enum ElectronicCommunicationMedium { Telephone, TelephoneNumber = Telephone, Fax, ElectronicMail, EmailAddress = ElectronicMail, MobilePhone }
    public enum ElectronicCommunicationUsage { Business, WorkPlace, Workplace = WorkPlace, BusinessAddress, HomeAddress, Mobile }
    public enum NameUsage { OfficialRecord, LegalName, NameOfPractising }
    public enum Gender { Male, Female, Unknown }
    /// <summary>The plugin sends ordinals (Utils.NumToEnum).</summary>
    public enum ChangeTypeSnomed { Unchanged, Changed, Cancelled, Prescribed, Ceased, Suspended }
    /// <summary>The plugin sends ordinals (Utils.NumToEnum).</summary>
    public enum ChangeStatus { Change, Recommendation }
    /// <summary>Parsed by name from the occupation text the plugin sends (ANZSCO occupation titles).</summary>
    public enum Occupation
    {
        GeneralMedicalPractitioner, SpecialistPhysician, Surgeon, Anaesthetist, Psychiatrist, Radiologist, Pathologist,
        MedicalPractitioner, ResidentMedicalOfficer, RegisteredNurse, EnrolledNurse, NursePractitioner, Midwife, Pharmacist,
        Physiotherapist, Psychologist, Dentist, Optometrist, Podiatrist, Dietitian, MedicalAdministrator, ReceptionistMedical
    }
    public enum NCTISGlobalStatementValues { NotAsked, NoneKnown, NoneSupplied, NotApplicable }
    public enum AddressPurpose { H, B, Work = B, Home = H }
    public enum AustralianState { NSW, VIC, QLD, SA, WA, TAS, NT, ACT, Other }
    /// <summary>The default, HPIO, is the organisation's identifier (the clinic's and the practice's HPI-O are made with default(HealthIdentifierType)).</summary>
    public enum HealthIdentifierType { HPIO, HPII, Hpii = HPII, IHI, Ihi = IHI }
    public enum OrganisationNameUsage { NameOfOrganisation, OrganisationCommonName }
    public enum AddressAbsentIndicator { NI }
    public enum RecipientType { Primary, Secondary }
    public enum MedicareNumberType { MedicareNumber, Irn }
    public enum EntitlementType { Medicare }
    public enum IndigenousStatus { NotStated, AboriginalNotTS, TorresStraitIslanderNotAboriginal, PersonOfBothOrigins, NeitherAboriginalNorTsi }
    public enum EventTypes { Requested }
    public enum NullFlavour { NotApplicable, Unknown }
    /// <summary>Ordinal 4 is "Superceded" (DiagnosticInvestigationsBuilder casts (ResultStatus)4).</summary>
    public enum ResultStatus { Unknown, Cancelled, Amended, Final, Superceded, Preliminary }
}

namespace Nehta.VendorLibrary.CDA.Generator.Enums
{
    public enum CodingSystem { Snomed, SnomedCT = Snomed, NationalClinicalTerminologyServiceAustraliaAP }
    public enum MediaType { jpeg, gif, png, tiff, txt, Pdf }
    public enum DocumentStatus { Final }
}
