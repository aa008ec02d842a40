/*
 * Builds CDA model objects for shared health summaries, event summaries and e-referrals from rows
 * in a patients database and a clinical database, both reached through one DatabaseAccess. The
 * public Populate… methods fill objects the caller passes in. The public Create… methods build and
 * return whole sections, looping over caller-chosen id arrays and running one query per id through
 * private Get… helpers, most of which throw when a row is missing. Empty id arrays usually lead to
 * exclusion statements instead of items. The instance owns its DatabaseAccess and must be
 * disposed, caches Argus messaging settings read on first use, and records sent Argus messages in
 * an outbox tracking table.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Entities;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.Generator.Enums;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using Nehta.VendorLibrary.CDA.SCSModel.Common.Entities;
using RenleRio.Common;
using RenleRio.DB;
using RenleRio.Messaging.Argus;
using Renmera.Common;
using DateAccuracyIndicator = Nehta.VendorLibrary.CDA.SCSModel.Common.DateAccuracyIndicator;
using ISO8601DateTime = Nehta.VendorLibrary.CDA.Common.ISO8601DateTime;
using IPersonName = Nehta.VendorLibrary.CDA.IPersonName;
using Procedure = Nehta.VendorLibrary.CDA.SCSModel.Common.Procedure;



namespace RenleRio.WebService.DB
{
    /// <summary>
    /// Every query goes through the single _db built in the constructor, and each command and
    /// reader is disposed by a using block before the method that opened it returns.
    /// </summary>
    public class ClinicalWebServiceDatebaseAccess : IDisposable
    {
        /// <summary>
        /// Number of onset precisions understood. Stored ONSET_PRECISION values 0, 1 and 2 index
        /// NehtaPrecision, and the onset readers drop the onset date when the stored value is 3 or
        /// more. It also sets the length of NehtaPrecision.
        /// </summary>
        private const int CLINICAL_MAX_PRECISION = 3;

        /// <summary>
        /// Referral query template whose {0} is replaced by a comma-separated list of REFERRAL_ID
        /// values. It joins encounter, segment and referral rows and skips referrals whose
        /// DEL_DATETIME is set. Scalar subqueries fetch the lab name and the pathology or radiology
        /// test text. Rows are ordered newest encounter first, and an id with no matching live row
        /// simply yields no row.
        /// </summary>
        private const string RequestedServiceSQL =
      @"SELECT  REFERRAL_ID, 
            CRS_ENCOUNTER.PATIENT_ID, CRS_ENCOUNTER.ENCOUNTER_ID,
            CRS_ENCOUNTER.START_DATETIME, CRS_ENCOUNTER.ACTUAL_DURATION, 
            CRS_ENC_SEGMENT.SEGMENT_ID, DOCTOR_CODE, ADDRESSBOOK_NAME, 
            ADDRESSEE_PATIENT_FLAG, REF_TYPE, REF_STATUS, CLINICAL_NOTES,
            (SELECT LAB_NAME FROM CRS_LABORATORY WHERE CRS_LABORATORY.LAB_ID = CRS_REFERRAL.LAB_ID) AS LAB_NAME,
            (SELECT TEST_TEXT FROM CRS_REF_PATHOLOGY WHERE CRS_REF_PATHOLOGY.REFERRAL_ID = CRS_REFERRAL.REFERRAL_ID) AS TEST_TEXT_PATHOLOGY,
            (SELECT TEST_TEXT FROM CRS_REF_RADIOLOGY WHERE CRS_REF_RADIOLOGY.REFERRAL_ID = CRS_REFERRAL.REFERRAL_ID) AS TEST_TEXT_RADIOLOGY,
            PLACER_ORDER_NUMBER, SUBJECT,  DATE_REFERRED_FOR,  DEL_USERNAME,  DEL_DATETIME FROM  CRS_ENCOUNTER,  CRS_ENC_SEGMENT,
            CRS_REFERRAL WHERE  CRS_ENCOUNTER.ENCOUNTER_ID = CRS_ENC_SEGMENT.ENCOUNTER_ID
            AND  CRS_ENC_SEGMENT.ENCOUNTER_ID = CRS_REFERRAL.ENCOUNTER_ID
            AND  CRS_ENC_SEGMENT.SEGMENT_ID = CRS_REFERRAL.SEGMENT_ID
            AND  CRS_REFERRAL.DEL_DATETIME is Null  
            AND REFERRAL_ID in ({0})
            order by CRS_ENCOUNTER.START_DATETIME desc
            ";

        /// <summary>
        /// Data access owned by this instance and created for the constructor's port. It supplies
        /// both getPatientsCommand and getClinicalCommand and is released in Dispose.
        /// </summary>
        private readonly DatabaseAccess _db;
        private readonly int _port;
        /// <summary>
        /// Cached Argus connection values. GetArgusConnectDetails sets all three together from one
        /// CRS_SITE_OPTIONS row.
        /// </summary>
        private  string _argusUri;
        private  string _argusUsername;
        private  string _argusPassword;

        /// <summary>
        /// Opens the data access object for the given port. Nothing is queried until a method is
        /// called.
        /// </summary>
        public ClinicalWebServiceDatebaseAccess(int port)
        {
            _port = port;
            _db = new DatabaseAccess(_port);
        }

        /// <summary>
        /// Releases the owned DatabaseAccess. No query method should be called on this instance
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Loads all three Argus values the first time, while the cached URI is null or empty.
        /// Later reads return the cached string without querying.
        /// </summary>
        public string ArgusUri
        {
            get
            {
                if (string.IsNullOrEmpty(_argusUri))
                {
                    GetArgusConnectDetails();
                }
                return _argusUri;
            }
        }

        /// <summary>
        /// The reload test looks at _argusUri, not _argusUsername. The username is therefore
        /// fetched together with the URI and then served from the cache.
        /// </summary>
        public string ArgusUsername
        {
            get
            {
                if (string.IsNullOrEmpty(_argusUri))
                {
                    GetArgusConnectDetails();
                }
                return _argusUsername;
            }
        }

        /// <summary>
        /// Follows the same rule as ArgusUsername: the password is loaded with the URI and cached
        /// with it.
        /// </summary>
        public string ArgusPassword
        {
            get
            {
                if (string.IsNullOrEmpty(_argusUri))
                {
                    GetArgusConnectDetails();
                }
                return _argusPassword;
            }
        }

        /// <summary>
        /// Reads ARGUS_SMD_ACTIVE from site options on every call, with no caching. Returns true
        /// only for Y or y, compared without regard to case; any other value gives false.
        /// </summary>
        public bool ArgusSmdEnabled()
        {
            return string.Compare(_db.GetStringFromClinical("ARGUS_SMD_ACTIVE", "SELECT ARGUS_SMD_ACTIVE FROM CRS_SITE_OPTIONS"), "Y", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Reads the first CRS_SITE_OPTIONS row. With no row it throws, and the cached fields keep
        /// whatever they held before.
        /// </summary>
        void GetArgusConnectDetails()
        {
            using (var mappingCmd = _db.getClinicalCommand("SELECT ARGUS_SMD_URI, ARGUS_SMD_USERNAME, ARGUS_SMD_PASSWORD FROM CRS_SITE_OPTIONS"))
            {
                using (var reader = mappingCmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception("Argus connection details not found in database");
                    }
                    // Whitespace is trimmed first, then NUL characters, and the web service path
                    // is appended. For example, a stored value of host becomes
                    // host/ArgusWebServiceAPI/ArgusWebServiceAPI.
                    _argusUri = reader.GetString(reader.GetOrdinal("ARGUS_SMD_URI")).Trim().Trim('\0') + "/ArgusWebServiceAPI/ArgusWebServiceAPI";
                    _argusUsername = reader.GetString(reader.GetOrdinal("ARGUS_SMD_USERNAME")).Trim().Trim('\0');
                    _argusPassword = reader.GetString(reader.GetOrdinal("ARGUS_SMD_PASSWORD")).Trim().Trim('\0');
                }
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, and turns
        /// null into an empty string. For example, O'Neil becomes O''Neil.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Fills details in place from the CLINICS row whose CLINIC_CODE matches. When no row is
        /// found the method returns at once, so no field is set and the practice HPI-O fallback
        /// below never runs.
        /// </summary>
        public void PopulateClinicDetails(string clinicCode, ClinicDetails details, bool mandatorySectionsOnly)
        {
            // COALESCE returns the first non-null of the three phone columns, so a clinic with
            // only PHONE_NUMBER_3 still gets a phone number.
            using (var cmPatIndex = _db.getPatientsCommand(string.Format("SELECT CLINIC_NAME, COALESCE(PHONE_NUMBER_1,PHONE_NUMBER_2,PHONE_NUMBER_3) as PHONE_NUMBER, " +
                                                                       "EHEALTHID,ADDRESS_LINE_1, ADDRESS_LINE_2, SUBURB_TOWN, POSTCODE FROM CLINICS WHERE CLINIC_CODE='{0}'", SqlEscape(clinicCode))))
            {
                using (var reader = cmPatIndex.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        // Not Found
                        return;
                    }

                    details.ClinicPhone = reader.GetString(reader.GetOrdinal("PHONE_NUMBER")).Trim().Trim('\0');
                    details.ClinicName = reader.GetString(reader.GetOrdinal("CLINIC_NAME")).Trim().Trim('\0');
                    details.ClinicHpiO = reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim().Trim('\0');

                    // The address lines and postcode are read in every mode, but the address
                    // object is built only when full sections are wanted.
                    string line1 = reader.GetString(reader.GetOrdinal("ADDRESS_LINE_1")).Trim().Trim('\0');
                    string line2 = reader.GetString(reader.GetOrdinal("ADDRESS_LINE_2")).Trim().Trim('\0');
                    string postcode = reader.GetString(reader.GetOrdinal("POSTCODE")).Trim().Trim('\0');

                    if (!mandatorySectionsOnly)
                    {
                        // The state comes from a POSTCODES lookup; an empty or unknown postcode
                        // gives AustralianState.Other. Both unit-number arguments are passed as
                        // empty strings.
                        details.ClinicAddress = CdaUtils.CreateAustraliaAddress(AddressPurpose.Work, line1, line2, "", "", reader.GetString(reader.GetOrdinal("SUBURB_TOWN")).Trim().Trim('\0'), postcode, GetStateFromPostcode(postcode), mandatorySectionsOnly);
                    }

                    // Setup OrganisationName
                    details.ClinicOrganisation.Name = details.ClinicName;
                    // The organisation name copies the clinic name just read and is tagged as the
                    // common name.
                    details.ClinicOrganisation.NameUsage = OrganisationNameUsage.OrganisationCommonName;
                }
            }

            // Try load the hpi-O from the pracice table - but don't overwrite the one found in the clinics table
            if (string.IsNullOrEmpty(details.ClinicHpiO))
            {
                // The fallback value can itself be null when GetPracticeHpio catches a failed
                // lookup.
                details.ClinicHpiO = GetPracticeHpio();
            }
        }

        /// <summary>
        /// Follows the same pattern for the PRACTICE table. The query has no filter, so only the
        /// first row read is used, and a missing row returns before the HPI-O fallback runs.
        /// </summary>
        public void PopulatePracticeDetails(PracticeDetails details)
        {
            using (var cmPatIndex = _db.getPatientsCommand(string.Format("SELECT PRACTICE_NAME, EHEALTHID FROM PRACTICE")))
            {
                using (var reader = cmPatIndex.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        // Not Found
                        return;
                    }

                    details.PracticeName = reader.GetString(reader.GetOrdinal("PRACTICE_NAME")).Trim().Trim('\0');
                    details.PracticeHpiO = reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim().Trim('\0');

                    // Setup OrganisationName
                    details.PracticeOrganisation.Name = details.PracticeName;
                    details.PracticeOrganisation.NameUsage = OrganisationNameUsage.OrganisationCommonName;
                }
            }

            // The fallback runs a second EHEALTHID lookup when the value from the row trimmed down
            // to empty.
            if (string.IsNullOrEmpty(details.PracticeHpiO))
            {
                details.PracticeHpiO = GetPracticeHpio();
            }
        }

        /// <summary>
        /// Returns the practice EHEALTHID through the data access helper. An
        /// IndexOutOfRangeException from that call becomes null, so callers test for null rather
        /// than catch.
        /// </summary>
        public string GetPracticeHpio()
        {
            try
            {
                return _db.GetStringFromPatient("EHEALTHID", "Select EHealthID From Practice");
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }

        }

        /// <summary>
        /// Looks up one TREATING_DOCTORS row by code. The given name and title are appended to
        /// whatever lists doctorName already holds, so reusing one name object adds a second given
        /// name, while NameUsages is replaced. With no row it throws NotSupportedException, so hpii
        /// is returned only together with a filled name.
        /// </summary>
        public void PopulateTreatingDoctorDetails(string doctorCode, IPersonName doctorName, out string hpii)
        {
            using (var cmPatIndex = _db.getPatientsCommand(string.Format("SELECT TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID FROM TREATING_DOCTORS WHERE DOCTOR_CODE='{0}'", SqlEscape(doctorCode))))
            {
                using (var reader = cmPatIndex.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // The lists are created only when absent, which keeps any entries the
                        // caller already put in them.
                        if (doctorName.GivenNames == null)
                        {
                            doctorName.GivenNames = new List<string>();
                        }
                        if (doctorName.Titles == null)
                        {
                            doctorName.Titles = new List<string>();
                        }

                        doctorName.GivenNames.Add(reader.GetString(reader.GetOrdinal("GIVEN_NAME")).Trim().Trim('\0'));
                        doctorName.FamilyName = reader.GetString(reader.GetOrdinal("FAMILY_NAME")).Trim().Trim('\0');
                        string title = reader.GetString(reader.GetOrdinal("TITLE")).Trim().Trim('\0');
                        // An empty title is skipped, so no blank entry is added to Titles.
                        if (!String.IsNullOrEmpty(title))
                        {
                            doctorName.Titles.Add(title);
                        }
                        doctorName.NameUsages = new List<NameUsage> { NameUsage.NameOfPractising };
                        // The HPI-I is returned exactly as stored, without the trimming applied to
                        // the name fields.
                        hpii = reader.GetString(reader.GetOrdinal("EHEALTHID"));

                    }
                    else
                    {
                        throw new NotSupportedException("Doctor HPI-I must be supplied");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the subject's person, name, home address, contact details, identifier and
        /// Medicare entitlement from one PATIENTS row. If no row matches patientId, nothing is
        /// assigned and no error is raised. mandatorySectionsOnly drops the date-of-birth accuracy
        /// details and is passed on to the address builder.
        /// </summary>
        public void PopulateSubjectOfCareDetails(int patientId, ISubjectOfCare participant, bool mandatorySectionsOnly)
        {
            using (var cmPatIndex = _db.getPatientsCommand(string.Format("SELECT TITLE, GIVEN_NAME, FAMILY_NAME, GENDER, DATE_OF_BIRTH, EHEALTHID, ATSI, ATSI_DEPRECATED," +
                                                                       "HOME_ADDRESS_LINE_1, HOME_ADDRESS_LINE_2, HOME_SUBURB_TOWN, HOME_POSTCODE, HOME_PHONE," +
                                                                       "MOBILE_PHONE,WORK_PHONE, EMAIL_ADDRESS, MAILING_ADDRESS_LINE_1, MAILING_ADDRESS_LINE_2, " +
                                                                       "MAILING_SUBURB_TOWN, MAILING_POSTCODE, MEDICARE_NUMBER,MEDICARE_NUMBER_EXPIRY " +
                                                                       "FROM PATIENTS " +
                                                                       "WHERE Patient_ID={0}", patientId)))
            {
                using (var reader = cmPatIndex.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        var person = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreatePersonForSubjectOfCare();
                        person.PersonNames = new List<IPersonName>();
                        var name = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreatePersonName();

                        // The person is attached before its fields are read, so an exception from
                        // a later read leaves a partly filled person on the participant.
                        participant.Person = person;
                        person.PersonNames.Add(name);
                        // The family and given names are taken untrimmed; only the title is
                        // trimmed.
                        name.FamilyName = reader.GetString(reader.GetOrdinal("FAMILY_NAME"));
                        name.GivenNames = new List<string> { reader.GetString(reader.GetOrdinal("GIVEN_NAME")) };
                        name.NameUsages = new List<NameUsage> { NameUsage.LegalName };

                        string title = reader.GetString(reader.GetOrdinal("TITLE")).Trim().Trim('\0');
                        if (!String.IsNullOrEmpty(title))
                        {
                            name.Titles = new List<string> { title };
                        }

                        string gender = reader.GetString(reader.GetOrdinal("GENDER")).Trim().Trim('\0');
                        // Only M or F, in either case, map to a gender; any other value, including
                        // an empty one, becomes Unknown.
                        switch (gender.ToUpper())
                        {
                            case "M":
                                person.Gender = Nehta.VendorLibrary.CDA.Common.Enums.Gender.Male;
                                break;
                            case "F":
                                person.Gender = Nehta.VendorLibrary.CDA.Common.Enums.Gender.Female;
                                break;
                            default:
                                person.Gender = Nehta.VendorLibrary.CDA.Common.Enums.Gender.Unknown;
                                break;
                        }

                        // The date of birth is written at day precision, using the local UTC
                        // offset for that date. A database null sets DateOfBirth to null
                        // explicitly.
                        Int32 iDob = reader.GetOrdinal("DATE_OF_BIRTH");
                        if (!reader.IsDBNull(iDob))
                        {
                            person.DateOfBirth = new ISO8601DateTime(reader.GetDateTime(iDob), Nehta.VendorLibrary.CDA.Common.ISO8601DateTime.Precision.Day, TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(iDob)));
                            if (!mandatorySectionsOnly)
                            {
                                // In full mode the birth date is marked accurate in day, month and
                                // year, and as not calculated from age.
                                person.DateOfBirthAccuracyIndicator = new DateAccuracyIndicator(true, true, true);
                                person.DateOfBirthCalculatedFromAge = false;
                            }
                        }
                        else
                        {
                            person.DateOfBirth = null;
                        }

                        // GetAtsiStatus turns the numeric ATSI column into an indigenous status
                        // and falls back to NotStated.
                        person.IndigenousStatus = GetAtsiStatus(reader);
                        // The patient's EHEALTHID is attached as an IHI-type identifier.
                        person.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.Ihi, reader.GetString(reader.GetOrdinal("EHEALTHID")) ?? "");

                        // Only the home address is built, with its state looked up from the home
                        // postcode. An empty home postcode skips that lookup and gives
                        // AustralianState.Other.
                        string homePostcode = reader.GetString(reader.GetOrdinal("HOME_POSTCODE")).Trim().Trim('\0');
                        string mailingPostcode = reader.GetString(reader.GetOrdinal("MAILING_POSTCODE")).Trim().Trim('\0');

                        var addressPurpose = AddressPurpose.Home;
                        var line1 = reader.GetString(reader.GetOrdinal("HOME_ADDRESS_LINE_1")).Trim().Trim('\0');
                        var line2 = reader.GetString(reader.GetOrdinal("HOME_ADDRESS_LINE_2")).Trim().Trim('\0');
                        var suburb = reader.GetString(reader.GetOrdinal("HOME_SUBURB_TOWN")).Trim().Trim('\0');
                        var address = CdaUtils.CreateAustraliaAddress(addressPurpose, line1, line2, null, null, suburb, homePostcode, GetStateFromPostcode(homePostcode), mandatorySectionsOnly);
                        participant.Addresses = new List<IAddress> { address };

                        // With this query, home usage collects HOME_PHONE and MOBILE_PHONE,
                        // business usage collects WORK_PHONE, and EMAIL_ADDRESS is added with home
                        // usage. The list is assigned only when at least one entry was found;
                        // otherwise the property keeps its prior value.
                        var comms = new List<ElectronicCommunicationDetail>();
                        AddPhoneNumbersIfFound(comms, reader, ElectronicCommunicationUsage.HomeAddress);
                        AddPhoneNumbersIfFound(comms, reader, ElectronicCommunicationUsage.BusinessAddress);
                        AddEmailAddressIfFound(comms, reader, ElectronicCommunicationUsage.HomeAddress);
                        if (comms.Count > 0)
                        {
                            participant.ElectronicCommunicationDetails = comms;
                        }

                        // An entitlement is added only when a Medicare number is present. A
                        // non-null expiry becomes the high end of the validity interval, at second
                        // precision.
                        string medicareNumber = reader.GetString(reader.GetOrdinal("MEDICARE_NUMBER")).Trim().Trim('\0');
                        if (!String.IsNullOrEmpty(medicareNumber))
                        {
                            var list = new List<Entitlement>();
                            var ent = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateEntitlement();
                            if (!reader.IsDBNull(reader.GetOrdinal("MEDICARE_NUMBER_EXPIRY")))
                            {
                                DateTime dtMC = reader.GetDateTime(reader.GetOrdinal("MEDICARE_NUMBER_EXPIRY"));
                                ent.ValidityDuration = CdaInterval.CreateHigh(new ISO8601DateTime(dtMC, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(dtMC)));
                            }

                            // The length picks the number type: 11 characters is a Medicare number
                            // and 10 an IRN. Any other length leaves ent.Id unset, but the
                            // entitlement is still added.
                            if (medicareNumber.Length == 11) //MedicareNumber
                            {
                                ent.Id = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicareNumber(MedicareNumberType.MedicareNumber, medicareNumber);
                            }
                            else if (medicareNumber.Length == 10) //IRN
                            {
                                ent.Id = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicareNumber(MedicareNumberType.Irn, medicareNumber);
                            }

                            ent.Type = EntitlementType.Medicare;
                            list.Add(ent);
                            // participant.Entitlements is replaced rather than appended to.
                            participant.Entitlements = list;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the encounter's period: start and end when ACTUAL_DURATION is set, otherwise the
        /// start only. With no CRS_ENCOUNTER row it throws.
        /// </summary>
        public CdaInterval CreateEncounterPeriod(int encounterId)
        {
            using (var mappingCmd = _db.getClinicalCommand(string.Format(@"SELECT ENC.START_DATETIME, ENC.ACTUAL_DURATION 
                           FROM CRS_ENCOUNTER ENC 
                           WHERE ENC.ENCOUNTER_ID = {0}", encounterId)))
            {
                using (var reader = mappingCmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Return the High and Low
                        if (!reader.IsDBNull(reader.GetOrdinal("ACTUAL_DURATION")))
                        {
                            // ACTUAL_DURATION holds a date-time whose distance from 1899-12-30 is
                            // the encounter's length. A stored 1899-12-30 01:30 gives a 1 h 30 min
                            // span, so a 09:00 start yields a 10:30 end. Both ends use second
                            // precision and the local UTC offset at their own instant.
                            TimeSpan span = reader.GetDateTime(reader.GetOrdinal("ACTUAL_DURATION")) - new DateTime(1899, 12, 30);
                            return CdaInterval.CreateLowHigh(new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("START_DATETIME")), ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("START_DATETIME")))), new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("START_DATETIME")).Add(span), ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("START_DATETIME")).Add(span))));
                        }

                        // Only Return Low because we don't have a finish date
                        return CdaInterval.CreateLow(new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("START_DATETIME")), ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("START_DATETIME")))));
                    }
                }
            }
            throw new Exception(String.Format("CreateEncounterPeriod could not find entry in CRS_ENCOUNTER for encounter {0}", encounterId));

        }

        /// <summary>
        /// Builds the SHS medications section, passing the two flag arrays to the creator
        /// unchanged. Null or empty medicineIds give a NotApplicable exclusion statement. Otherwise
        /// each id is loaded; if the creator returns an empty list, Medications stays unset and no
        /// exclusion statement is added either.
        /// </summary>
        public IMedications CreateShsMedications(int patientId, int[] medicineIds, int[] medicineClinicalIndicationFlags, int[] medicineIncludeCommentsFlags)
        {
            var medications = SharedHealthSummary.CreateMedications();
            AbstractMedicationListCreator medicationListCreator = new ShsMedicationListCreator(_db);
            medicationListCreator.MedicineClinicalIndicationFlags = medicineClinicalIndicationFlags;
            medicationListCreator.MedicineIncludeCommentsFlags = medicineIncludeCommentsFlags;
            if (medicineIds != null && medicineIds.Length > 0)    // null or empty = no current medications
            {
                List<IMedication> medicationList = medicationListCreator.createMedications<IMedication>(patientId, medicineIds);
                if (medicationList.Count > 0)
                {
                    medications.Medications = medicationList;
                }
            }
            else
            {
                medications.ExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
                medications.ExclusionStatement.Value = NCTISGlobalStatementValues.NotApplicable;
            }
            return medications;
		}

        /// <summary>
        /// Works like the SHS version but produces e-referral medication instructions. When there
        /// are no ids, the exclusion value is parsed from reasonForNone instead of being fixed to
        /// NotApplicable.
        /// </summary>
        public IMedicationsEReferral CreateReferralMedications(int patientId, int[] medicineIds, int[] medicineClinicalIndicationFlags, int[] medicineIncludeCommentsFlags, string reasonForNone)
        {
            var medicationsEReferral = EReferral.CreateMedications();
            AbstractMedicationListCreator medicationListCreator = new ERefMedicationListCreator(_db);
            medicationListCreator.MedicineClinicalIndicationFlags = medicineClinicalIndicationFlags;
            medicationListCreator.MedicineIncludeCommentsFlags = medicineIncludeCommentsFlags;
            if (medicineIds != null && medicineIds.Length > 0)    // null or empty = no current medications
            {
                List<IMedicationInstruction> medicationList = medicationListCreator.createMedications<IMedicationInstruction>(patientId, medicineIds);
                if (medicationList.Count > 0)
                {
                    medicationsEReferral.MedicationsList = medicationList;
                }
            }
            else
            {
                medicationsEReferral.ExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
                medicationsEReferral.ExclusionStatement.Value = CdaUtils.ParseExclustionStatement(reasonForNone);
            }
            return medicationsEReferral;
        }

        /// <summary>
        /// Returns the event-summary medication items, or an empty list, never null, when no ids
        /// are given. medicationParams reaches the creator only when ids are present.
        /// </summary>
        public List<IMedicationItem> CreateEventMedications(int patientId, int[] medicineIds, int[] medicineClinicalIndicationFlags, int[] medicineIncludeCommentsFlags, List<EsMedicationParams> medicationParams)
        {
            List<IMedicationItem> medicationList;
            EsMedicationListCreator medicationListCreator = new EsMedicationListCreator(_db);
            medicationListCreator.MedicineClinicalIndicationFlags = medicineClinicalIndicationFlags;
            medicationListCreator.MedicineIncludeCommentsFlags = medicineIncludeCommentsFlags;
            if (medicineIds != null && medicineIds.Length > 0)    // null or empty = no current medications
            {
                medicationListCreator.medicationParams = medicationParams;
				medicationList = medicationListCreator.createMedications<IMedicationItem>(patientId, medicineIds);
            }
            else
            {
                medicationList = new List<IMedicationItem>();
            }
            return medicationList;
        }

        /// <summary>
        /// The container is created only when at least one of the three id arrays is non-empty, so
        /// the method returns null when all three are null or empty. Each filled part loads one row
        /// per id and throws if any id has no matching problem row.
        /// </summary>
        public DiagnosesIntervention CreateDiagnosesIntervention(int patientId, int[] historyProblemIds, int[] historyProcedureIds, int[] historyOtherIds, int[] historyIncludeCommentsFlags, int[] otherHistoryIncludeCommentsFlags, int[] proceduresIncludeCommentsFlags)
		{
			DiagnosesIntervention diagnosesIntervention = null;
			if (historyProblemIds != null && historyProblemIds.Length > 0)
			{
                if (diagnosesIntervention == null)
                {
					diagnosesIntervention = EventSummary.CreateDiagnosesInterventions();
				}
				diagnosesIntervention.ProblemDiagnosis = this.getProblemDiagnosisEventSummary(patientId, historyProblemIds, historyIncludeCommentsFlags);
			}

			if (historyProcedureIds != null && historyProcedureIds.Length > 0)
			{
                if (diagnosesIntervention == null)
                {
					diagnosesIntervention = EventSummary.CreateDiagnosesInterventions();
				}
				diagnosesIntervention.Procedures = this.getProcedures(patientId, historyProcedureIds, proceduresIncludeCommentsFlags);
			}

			if (historyOtherIds != null && historyOtherIds.Length > 0)
			{
                if (diagnosesIntervention == null)
                {
					diagnosesIntervention = EventSummary.CreateDiagnosesInterventions();
				}
				diagnosesIntervention.UncategorisedMedicalHistoryItem = this.getOtherHistory(patientId, historyOtherIds, otherHistoryIncludeCommentsFlags);
			}
			return diagnosesIntervention;
		}

		/// <summary>
		/// Fills an SHS medical history. Problems and procedures each get either their items or,
		/// when none were chosen and a reason string is given, an exclusion statement parsed from
		/// that reason; with neither, the part stays unset. Other history items have no exclusion
		/// path.
		/// </summary>
		public IMedicalHistory CreateMedicalHistory(int patientId, int[] historyProblemIds, int[] historyProcedureIds, int[] historyOtherIds, int[] historyIncludeCommentsFlags, int[] otherHistoryIncludeCommentsFlags, int[] proceduresIncludeCommentsFlags, string reasonForNoProblems, string reasonForNoProcedures)
        {
            IMedicalHistory medicalHistory = SharedHealthSummary.CreateMedicalHistory();
            if (historyProblemIds != null && historyProblemIds.Length > 0)
            {
                medicalHistory.ProblemDiagnosis = this.getProblemDiagnosis(patientId, historyProblemIds, historyIncludeCommentsFlags);
            }
            else
            {
                if (!string.IsNullOrEmpty(reasonForNoProblems)){
                    medicalHistory.ProblemDiagnosisExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
                    medicalHistory.ProblemDiagnosisExclusionStatement.Value = CdaUtils.ParseExclustionStatement(reasonForNoProblems);
                }
            }
            if (historyProcedureIds != null && historyProcedureIds.Length > 0)
            {
                medicalHistory.Procedures = this.getProcedures(patientId, historyProcedureIds, proceduresIncludeCommentsFlags);
            }
            else
            {
                if (!string.IsNullOrEmpty(reasonForNoProcedures))
                {
                    medicalHistory.ProceduresExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
                    medicalHistory.ProceduresExclusionStatement.Value = CdaUtils.ParseExclustionStatement(reasonForNoProcedures);
                }
            }
            if (historyOtherIds != null && historyOtherIds.Length > 0)
            {
                medicalHistory.MedicalHistoryItems = this.getOtherHistory(patientId, historyOtherIds, otherHistoryIncludeCommentsFlags);
            }
            return medicalHistory;
        }

		/// <summary>
		/// Variant that uses fixed NotApplicable exclusions, added only when no other history items
		/// were chosen. In that case an empty problems or procedures part gets NotApplicable:
		/// problems alone gives a procedures exclusion, and nothing chosen gives both. When other
		/// items exist, an empty problems or procedures part stays unset.
		/// </summary>
		public IMedicalHistory CreateMedicalHistorySharedHealth(int patientId, int[] historyProblemIds, int[] historyProcedureIds, int[] historyOtherIds, int[] historyIncludeCommentsFlags, int[] otherHistoryIncludeCommentsFlags, int[] proceduresIncludeCommentsFlags)
		{
			IMedicalHistory medicalHistory = SharedHealthSummary.CreateMedicalHistory();

			bool hasProblemDiagnosis = false;
			bool hasProcedures = false;
			bool hasOtherMedicalHistory = false;

            if (historyProcedureIds != null && historyProcedureIds.Length > 0)
            {
                medicalHistory.Procedures = this.getProcedures(patientId, historyProcedureIds, proceduresIncludeCommentsFlags);
				hasProcedures = true;
            }

			if (historyOtherIds != null && historyOtherIds.Length > 0)
			{
				medicalHistory.MedicalHistoryItems = this.getOtherHistory(patientId, historyOtherIds, otherHistoryIncludeCommentsFlags);
				hasOtherMedicalHistory = true;
			}

			if (historyProblemIds != null && historyProblemIds.Length > 0)
			{
				medicalHistory.ProblemDiagnosis = this.getProblemDiagnosis(patientId, historyProblemIds, historyIncludeCommentsFlags);
				hasProblemDiagnosis = true;
			}

			if (hasOtherMedicalHistory == false)
			{
				if (hasProblemDiagnosis == true && hasProcedures == false)
				{
					medicalHistory.ProceduresExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
					medicalHistory.ProceduresExclusionStatement.Value = NCTISGlobalStatementValues.NotApplicable;
				}
				else if (hasProblemDiagnosis == false && hasProcedures == true)
				{
					medicalHistory.ProblemDiagnosisExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
					medicalHistory.ProblemDiagnosisExclusionStatement.Value = NCTISGlobalStatementValues.NotApplicable;
				}
				else if (hasProblemDiagnosis == false && hasProcedures == false)
				{
					medicalHistory.ProceduresExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
					medicalHistory.ProceduresExclusionStatement.Value = NCTISGlobalStatementValues.NotApplicable;

					medicalHistory.ProblemDiagnosisExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
					medicalHistory.ProblemDiagnosisExclusionStatement.Value = NCTISGlobalStatementValues.NotApplicable;
				}
			}
			return medicalHistory;
		}

		/// <summary>
		/// Loads one problem diagnosis per id, keeping the order of historyProblemIds. The flags
		/// array holds the problem ids that should carry comments, not positional booleans. For
		/// example, ids {10, 12} with flags {12} load only problem 12 with comments.
		/// </summary>
		private List<IProblemDiagnosis> getProblemDiagnosis(int patientId, int[] historyProblemIds, int[] historyIncludeCommentsFlags)
        {
			List<IProblemDiagnosis> problemDiagnosisList = new List<IProblemDiagnosis>();
			for (int i = 0; i < historyProblemIds.Count(); ++i)
			{
				bool includeComments = ((historyIncludeCommentsFlags != null) && (historyIncludeCommentsFlags.Length > 0) && (historyIncludeCommentsFlags.Contains(historyProblemIds[i])));
				problemDiagnosisList.Add(this.GetDiagnosisForProblem(patientId, historyProblemIds[i], includeComments));
			}
			return problemDiagnosisList;
		}

		/// <summary>
		/// Event-summary counterpart of getProblemDiagnosis, using the same id-membership rule for
		/// comments.
		/// </summary>
		private List<IProblemDiagnosisEventSummary> getProblemDiagnosisEventSummary(int patientId, int[] historyProblemIds, int[] historyIncludeCommentsFlags)
		{
			List<IProblemDiagnosisEventSummary> problemDiagnosisList = new List<IProblemDiagnosisEventSummary>();
			for (int i = 0; i < historyProblemIds.Count(); ++i)
			{
				bool includeComments = ((historyIncludeCommentsFlags != null) && (historyIncludeCommentsFlags.Length > 0) && (historyIncludeCommentsFlags.Contains(historyProblemIds[i])));
				problemDiagnosisList.Add(this.GetDiagnosisForProblemEventSummary(patientId, historyProblemIds[i], includeComments));
			}
			return problemDiagnosisList;
		}

		/// <summary>
		/// Loads one procedure per id in the given order; an id carries comments when it appears in
		/// proceduresIncludeCommentsFlags.
		/// </summary>
		private List<Procedure> getProcedures(int patientId, int[] historyProcedureIds, int[] proceduresIncludeCommentsFlags)
        {
			List<Procedure> procedureList = new List<Procedure>();
			for (int i = 0; i < historyProcedureIds.Count(); ++i)
			{
				bool includeComments = ((proceduresIncludeCommentsFlags != null) && (proceduresIncludeCommentsFlags.Length > 0) && (proceduresIncludeCommentsFlags.Contains(historyProcedureIds[i])));
				procedureList.Add(this.GetProcedureForProblem(patientId, historyProcedureIds[i], includeComments));
			}
			return procedureList;
		}

		/// <summary>
		/// Loads one uncategorised history item per id in the given order; an id carries comments
		/// when it appears in otherHistoryIncludeCommentsFlags.
		/// </summary>
		private List<IMedicalHistoryItem> getOtherHistory(int patientId, int[] historyOtherIds, int[] otherHistoryIncludeCommentsFlags)
        {
			List<IMedicalHistoryItem> otherHistoryList = new List<IMedicalHistoryItem>();
			for (int i = 0; i < historyOtherIds.Count(); ++i)
			{
				bool includeComments = ((otherHistoryIncludeCommentsFlags != null) && (otherHistoryIncludeCommentsFlags.Length > 0) && (otherHistoryIncludeCommentsFlags.Contains(historyOtherIds[i])));
				otherHistoryList.Add(this.GetMedicalHistoryItemForProblem(patientId, historyOtherIds[i], includeComments));
			}
			return otherHistoryList;
		}

		/// <summary>
		/// Builds the per-problem query. The left joins keep a problem with no linked encounter as
		/// a single row with null encounter columns. The grouping includes E1.START_DATETIME and
		/// E1.DOCTOR_CODE, so a problem seen in several encounters yields one row per distinct
		/// start and doctor, newest first. The callers read only the first row.
		/// </summary>
		private DbCommand CreateSqlCommandProblem(int patientId, int problemId)
        {
            String sql = String.Format(@"
                SELECT 
                    CRS_PATIENT_PROBLEM.ONSET_PRECISION, CRS_PATIENT_PROBLEM.ONSET_DATE,
                    CRS_PATIENT_PROBLEM.PROBLEM_ID, CRS_PATIENT_PROBLEM.PATIENT_ID,
                    CRS_PATIENT_PROBLEM.CODE_TABLE_ID, CRS_PATIENT_PROBLEM.PROBLEM_CODE,
                    CRS_PATIENT_PROBLEM.CURRENT_FLAG, CRS_PATIENT_PROBLEM.COMMENTS,
                    CRS_PATIENT_PROBLEM.PROBLEM_TEXT, CRS_PATIENT_PROBLEM.ONSET_STRING,
                    CRS_PATIENT_PROBLEM.PROBLEM_EXTRA_TEXT, 
                    MAX(E1.START_DATETIME) as DATE_LAST_ENCOUNTERED, MIN(E1.START_DATETIME) as DATE_FIRST_ENCOUNTERED,
                    E1.DOCTOR_CODE 
                FROM 
                    CRS_PATIENT_PROBLEM 
                LEFT JOIN CRS_ENC_SEGMENT ES 
                    ON CRS_PATIENT_PROBLEM.PROBLEM_ID = ES.PROBLEM_ID AND ES.PATIENT_ID = CRS_PATIENT_PROBLEM.PATIENT_ID 
                LEFT JOIN CRS_ENCOUNTER E1 
                    ON ES.ENCOUNTER_ID = E1.ENCOUNTER_ID  AND E1.PATIENT_ID = CRS_PATIENT_PROBLEM.PATIENT_ID 
                WHERE  
                    (CRS_PATIENT_PROBLEM.PATIENT_ID = {0}) AND (CRS_PATIENT_PROBLEM.PROBLEM_ID = {1}) 
                GROUP BY 
                    CRS_PATIENT_PROBLEM.ONSET_PRECISION, CRS_PATIENT_PROBLEM.ONSET_DATE,
                    CRS_PATIENT_PROBLEM.PROBLEM_ID, CRS_PATIENT_PROBLEM.PATIENT_ID,
                    CRS_PATIENT_PROBLEM.CODE_TABLE_ID, CRS_PATIENT_PROBLEM.PROBLEM_CODE,
                    CRS_PATIENT_PROBLEM.CURRENT_FLAG, CRS_PATIENT_PROBLEM.COMMENTS,
                    CRS_PATIENT_PROBLEM.PROBLEM_TEXT, CRS_PATIENT_PROBLEM.ONSET_STRING,
                    CRS_PATIENT_PROBLEM.PROBLEM_EXTRA_TEXT,
                    E1.START_DATETIME,
                    E1.DOCTOR_CODE 
                    Order by  MAX(E1.START_DATETIME) desc
                ", patientId, problemId);
            return _db.getClinicalCommand(sql);
        }

        /// <summary>
        /// Maps a problem row to an uncategorised medical history item. The description joins
        /// PROBLEM_TEXT and PROBLEM_EXTRA_TEXT with a space and trims the result, so an empty extra
        /// text leaves no trailing space. Comments are copied only when the flag is set.
        /// </summary>
        private IMedicalHistoryItem GetMedicalHistoryItemForProblem(int patientId, int problemId, bool otherHistoryIncludeCommentFlag)
        {
            using (var cmd = CreateSqlCommandProblem(patientId, problemId))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        var foundItem = SharedHealthSummary.CreateMedicalHistoryItem();
						foundItem.ItemDescription = string.Format("{0} {1}", reader.GetString(reader.GetOrdinal("PROBLEM_TEXT")), reader.GetString(reader.GetOrdinal("PROBLEM_EXTRA_TEXT"))).Trim().Trim('\0');
                        // The onset is used only when ONSET_DATE is not null and ONSET_PRECISION
                        // is below 3, which makes it a valid NehtaPrecision index. A date that
                        // falls on 1899-12-30 is treated as no onset. For example, a stored
                        // precision of 1 selects Precision.Month for the low bound.
                        if (!reader.IsDBNull(reader.GetOrdinal("ONSET_DATE")) && reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")) < CLINICAL_MAX_PRECISION)
                        {
                            DateTime onsetDate = reader.GetDateTime(reader.GetOrdinal("ONSET_DATE"));
                            if (onsetDate.Date != new DateTime(1899, 12, 30).Date)
                            {
                                foundItem.DateTimeInterval = CdaInterval.CreateLow(new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date,
														(ISO8601DateTime.Precision)NehtaPrecision.GetValue((reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")))),
														TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date)));
                            }
                        }

                        if (otherHistoryIncludeCommentFlag)
                        {
                            foundItem.ItemComment = reader.GetString(reader.GetOrdinal("COMMENTS"));
                        }

                        return foundItem;
                    }
                }
            }
            // A missing row means no problem with this id exists for this patient. The exception
            // stops the whole list being built by the caller.
            throw new Exception(String.Format("GetOtherHistoryForProblem could not find entry in CRS_PATIENT_PROBLEM for patient {0} and problem {1}", patientId, problemId));
        }

        /// <summary>
        /// Maps a problem row to a procedure named by PROBLEM_TEXT alone. Here PROBLEM_EXTRA_TEXT
        /// goes into the comment instead, which is COMMENTS, a space, then the extra text, and is
        /// set only when includeComments is true.
        /// </summary>
        private Procedure GetProcedureForProblem(int patientId, int problemId, bool includeComments)
        {
            using (var cmd = CreateSqlCommandProblem(patientId, problemId))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        var foundItem = SharedHealthSummary.CreateProcedure();
                        if (includeComments)
                        {
                            foundItem.Comment = reader.GetString(reader.GetOrdinal("COMMENTS")) + " " + reader.GetString(reader.GetOrdinal("PROBLEM_EXTRA_TEXT"));
                        }
                        foundItem.ProcedureName = BaseCDAModel.CreateProcedureName(null, null, null, reader.GetString(reader.GetOrdinal("PROBLEM_TEXT")).Trim().Trim('\0'));
                        // Onset handling matches GetMedicalHistoryItemForProblem, but the low
                        // bound is stored in ProcedureDateTime.
                        if (!reader.IsDBNull(reader.GetOrdinal("ONSET_DATE")) && reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")) < CLINICAL_MAX_PRECISION)
                        {
                            DateTime onsetDate = reader.GetDateTime(reader.GetOrdinal("ONSET_DATE"));
                            if (onsetDate.Date != new DateTime(1899, 12, 30).Date)
                            {
                                foundItem.ProcedureDateTime = CdaInterval.CreateLow(new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date,
                                                                                                        (ISO8601DateTime.Precision)NehtaPrecision.GetValue((reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")))),
                                                                                                        TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date)));
                            }
                        }
                        return foundItem;
                    }
                }
            }
            throw new Exception(String.Format("GetProcedureForProblem could not find entry in CRS_PATIENT_PROBLEM for patient {0} and problem {1}", patientId, problemId));
        }

        /// <summary>
        /// Maps a problem row to an SHS problem diagnosis. Comments follow the same rule as
        /// procedures: COMMENTS, a space, then the extra text, and only when includeComments is
        /// true.
        /// </summary>
        private IProblemDiagnosis GetDiagnosisForProblem(int patientId, int problemId, bool includeComments)
        {
            using (var cmd = CreateSqlCommandProblem(patientId, problemId))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        var foundItem = SharedHealthSummary.CreateProblemDiagnosis();
                        if (includeComments)
                        {
                            foundItem.Comment = reader.GetString(reader.GetOrdinal("COMMENTS")) + " " + reader.GetString(reader.GetOrdinal("PROBLEM_EXTRA_TEXT"));
                        }

                        // An empty comment string is replaced by null.
                        if (foundItem.Comment == string.Empty)
                            foundItem.Comment = null;

                        foundItem.ProblemDiagnosisIdentification = SharedHealthSummary.CreateProblemDiagnosisIdentification(null, null, null, reader.GetString(reader.GetOrdinal("PROBLEM_TEXT")).Trim().Trim('\0'));
                        if (!reader.IsDBNull(reader.GetOrdinal("ONSET_DATE")) && reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")) < CLINICAL_MAX_PRECISION)
                        {
                            DateTime onsetDate = reader.GetDateTime(reader.GetOrdinal("ONSET_DATE"));
                            if (onsetDate.Date != new DateTime(1899, 12, 30).Date)
                            {
                                // The onset keeps the precision it was recorded with (day, month or
                                // year), as in the event-summary variant.
                                foundItem.DateOfOnset = new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date,
                                                                            (ISO8601DateTime.Precision)NehtaPrecision.GetValue((reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")))),
                                                                            TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date));
                            }
                        }

                        // A CURRENT_FLAG of N, in any case, sets the resolution date to null on
                        // the new item; other values leave it as the factory created it.
                        if (reader.GetString(reader.GetOrdinal("CURRENT_FLAG")).ToUpper().Equals("N"))
                        {
                            foundItem.DateOfResolutionRemission = null;
                        }
                        return foundItem;
                    }
                }
            }
            throw new Exception(String.Format("GetDiagnosisForProblem could not find entry in CRS_PATIENT_PROBLEM for patient {0} and problem {1}", patientId, problemId));
        }

		/// <summary>
		/// Event-summary variant of GetDiagnosisForProblem without the CURRENT_FLAG step. The
		/// identification is still built with the SharedHealthSummary factory.
		/// </summary>
		private IProblemDiagnosisEventSummary GetDiagnosisForProblemEventSummary(int patientId, int problemId, bool includeComments)
		{
			using (var cmd = CreateSqlCommandProblem(patientId, problemId))
			{
				using (var reader = cmd.ExecuteReader())
				{
					if (reader.Read())
					{
						var foundItem = EventSummary.CreateProblemDiagnosis();
						if (includeComments)
						{
							foundItem.Comment = reader.GetString(reader.GetOrdinal("COMMENTS")) + " " + reader.GetString(reader.GetOrdinal("PROBLEM_EXTRA_TEXT"));
						}

						if (foundItem.Comment == string.Empty)
							foundItem.Comment = null;

						foundItem.ProblemDiagnosisIdentification = SharedHealthSummary.CreateProblemDiagnosisIdentification(null, null, null, reader.GetString(reader.GetOrdinal("PROBLEM_TEXT")).Trim().Trim('\0'));
						if (!reader.IsDBNull(reader.GetOrdinal("ONSET_DATE")) && reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")) < CLINICAL_MAX_PRECISION)
						{
							DateTime onsetDate = reader.GetDateTime(reader.GetOrdinal("ONSET_DATE"));
							if (onsetDate.Date != new DateTime(1899, 12, 30).Date)
							{
								foundItem.DateOfOnset = new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date,
																			(ISO8601DateTime.Precision)NehtaPrecision.GetValue((reader.GetInt16(reader.GetOrdinal("ONSET_PRECISION")))),
																			TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("ONSET_DATE")).Date));
							}
						}
						return foundItem;
					}
				}
			}
			throw new Exception(String.Format("GetDiagnosisForProblem could not find entry in CRS_PATIENT_PROBLEM for patient {0} and problem {1}", patientId, problemId));
		}

		/// <summary>
		/// Lookup from a stored ONSET_PRECISION value to the library's precision, with
		/// CLINICAL_MAX_PRECISION elements. The static field initialiser runs before the static
		/// constructor body, so the array already exists when that body fills it.
		/// </summary>
		private static readonly Array NehtaPrecision = Array.CreateInstance(typeof(ISO8601DateTime.Precision), CLINICAL_MAX_PRECISION);

		/// <summary>
		/// Fills index 0 with Day, 1 with Month and 2 with Year. The onset readers cast the fetched
		/// element back to ISO8601DateTime.Precision.
		/// </summary>
		static ClinicalWebServiceDatebaseAccess()
        {
            NehtaPrecision.SetValue(ISO8601DateTime.Precision.Day, 0);
            NehtaPrecision.SetValue(ISO8601DateTime.Precision.Month, 1);
            NehtaPrecision.SetValue(ISO8601DateTime.Precision.Year, 2);
        }

		/// <summary>
		/// Builds the reviewed adverse reactions section, dropping rows for which GetAllergyDetails
		/// returns null. Null or empty ids give a NotApplicable exclusion. If ids were given but
		/// every row was dropped, neither the list nor an exclusion statement is set.
		/// </summary>
		public IAdverseReactions CreateAdverseReactions(int patientId, int[] allergyIds)
        {
			var adverseReactions = SharedHealthSummary.CreateReviewedAdverseSubstanceReactions();
			var list = new List<Reaction>();
			if (allergyIds != null && allergyIds.Length > 0)
			{
				list.AddRange(allergyIds.Select(allergyId => GetAllergyDetails(patientId, allergyId)).Where(reaction => null != reaction));
			}
			else
			{
				adverseReactions.ExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
				adverseReactions.ExclusionStatement.Value = NCTISGlobalStatementValues.NotApplicable;
			}
			if (list.Count > 0)
			{
				adverseReactions.AdverseSubstanceReaction = list;
			}

			return adverseReactions;
		}

		/// <summary>
		/// Returns an event-summary adverse reactions object only when at least one reaction
		/// remains; otherwise returns null, with no exclusion statement.
		/// </summary>
		public IAdverseReactionsWithoutExclusions CreateAdverseReactionsWithoutExclusions(int patientId, int[] allergyIds)
		{
			var list = new List<Reaction>();
			if (allergyIds != null && allergyIds.Length > 0)
			{
				list.AddRange(allergyIds.Select(allergyId => GetAllergyDetails(patientId, allergyId)).Where(reaction => null != reaction));
			}

			if (list.Count > 0)
            {
				var adverseReactions = EventSummary.CreateAdverseReactions();
				adverseReactions.AdverseSubstanceReaction = list;
				return adverseReactions;
            }

			return null;
        }

		/// <summary>
		/// Loads one CRS_PATIENT_ALLERGY row and maps it to a reaction. A row whose ALLERGY_TYPE_ID
		/// is 7 yields null, which both callers filter out, and a missing row throws.
		/// </summary>
		private Reaction GetAllergyDetails(int patientId, int allergyId)
        {
			using (var mappingCmd = _db.getClinicalCommand(String.Format("SELECT * FROM CRS_PATIENT_ALLERGY WHERE PATIENT_ID={0} AND ALLERGY_ID = {1}", patientId, allergyId)))
			{
				using (var reader = mappingCmd.ExecuteReader())
				{
					if (reader.Read())
					{
						if (reader.GetInt32(reader.GetOrdinal("ALLERGY_TYPE_ID")) != 7)
						{
							var reaction = SharedHealthSummary.CreateReaction();

							// With an ARA concept id the substance is SNOMED-coded and carries the
							// row's code system version; without one it is text only. The allergy
							// description supplies both the display text and the original text.
							var aracode = (reader.GetString(reader.GetOrdinal("ARA_CONCEPT_ID")) ?? "").Trim();
							if (!string.IsNullOrEmpty(aracode))
							{
								reaction.SubstanceOrAgent = BaseCDAModel.CreateSubstanceOrAgent(aracode, CodingSystem.Snomed, reader.GetString(reader.GetOrdinal("ALLERGY_DESCRIPTION")), reader.GetString(reader.GetOrdinal("ALLERGY_DESCRIPTION")));
								reaction.SubstanceOrAgent.CodeSystemVersion = reader.GetString(reader.GetOrdinal("CODE_SYSTEM_VERSION")).Trim().Trim('\0');
							}
							else
							{
								reaction.SubstanceOrAgent = BaseCDAModel.CreateSubstanceOrAgent(null, null, reader.GetString(reader.GetOrdinal("ALLERGY_DESCRIPTION")), reader.GetString(reader.GetOrdinal("ALLERGY_DESCRIPTION")));
							}

							// SEVERITY is stored as an index: 1 gives Mild, 2 Moderate, 3 Severe,
							// and 0 or an empty value give an empty string. A non-numeric value
							// makes int.Parse throw, and a number outside 0 to 3 makes the array
							// index throw.
							var severityarray = new[] { "", "Mild", "Moderate", "Severe" };
							var reactionText = (reader.GetString(reader.GetOrdinal("REACTION")) ?? "").Trim();
							var reactionSubText = (reader.GetString(reader.GetOrdinal("SUB_REACTION")) ?? "").Trim();
							var severity = (reader.GetString(reader.GetOrdinal("SEVERITY")) ?? "").Trim();
							severity = severity.Equals("") ? "" : severityarray[int.Parse(severity)];
							var comments = (reader.GetString(reader.GetOrdinal("ALLERGY_NOTES")) ?? "").Trim();
							var snomedManifestation = (reader.GetString(reader.GetOrdinal("CM_CONCEPT_ID")) ?? "").Trim();
							var reactionTypeCode = (reader.GetString(reader.GetOrdinal("ART_CONCEPT_ID")) ?? "").Trim();

							// With neither a SNOMED manifestation code nor reaction text, the text
							// becomes Unspecified. After this step at least one of reactionText
							// and snomedManifestation is non-empty, so every returned reaction
							// gets a ReactionEvent with exactly one manifestation.
							if (string.IsNullOrEmpty(snomedManifestation) && reactionText.Equals(""))
							{
								reactionText = "Unspecified";
							}

							if (!string.IsNullOrEmpty(reactionText) || !string.IsNullOrEmpty(snomedManifestation) || !string.IsNullOrEmpty(reactionTypeCode))
							{
								reaction.ReactionEvent = BaseCDAModel.CreateReactionEvent();
								reaction.ReactionEvent.Manifestations = new List<ICodableText>();
								ICodableText manifestation;
								// The manifestation is text only when there is no SNOMED code or
								// the text was set to Unspecified. Otherwise it is coded and
								// carries the code system version, and its text can be empty if
								// REACTION was empty.
								if (string.IsNullOrEmpty(snomedManifestation) || reactionText.Equals("Unspecified"))
								{
									manifestation = BaseCDAModel.CreateManifestation("", null, "", reactionText);
								}
								else
								{
									manifestation = BaseCDAModel.CreateManifestation(snomedManifestation, CodingSystem.Snomed, reactionText, reactionText);
									manifestation.CodeSystemVersion = reader.GetString(reader.GetOrdinal("CODE_SYSTEM_VERSION")).Trim().Trim('\0');
								}
								reaction.ReactionEvent.Manifestations.Add(manifestation);
								// A reaction type is added only when an ART concept id exists,
								// using SUB_REACTION as both its display text and its original
								// text.
								if (!string.IsNullOrEmpty(reactionTypeCode))
								{
									reaction.ReactionEvent.ReactionType = BaseCDAModel.CreateCodableText(reactionTypeCode, CodingSystem.Snomed, reactionSubText, reactionSubText);
									reaction.ReactionEvent.ReactionType.CodeSystemVersion = reader.GetString(reader.GetOrdinal("CODE_SYSTEM_VERSION")).Trim().Trim('\0');
								}
							}
							return reaction;
						}
						return null;
					}
				}
			}
			throw new Exception(String.Format("GetAllergyDetails could not find entry in CRS_PATIENT_PROBLEM for patient {0} and allergy {1}", patientId, allergyId));
        }

		/// <summary>
		/// Builds reviewed immunisations with one administration per id; a missing one throws
		/// rather than being skipped. Null or empty ids give a NotApplicable exclusion statement.
		/// </summary>
		public Immunisations CreateReviewedImmunisations(int patientId, List<ImmunisationId> immunisationIds)
		{
			var immunisations = SharedHealthSummary.CreateReviewedImmunisations();
			var list = new List<IImmunisation>();
			if (immunisationIds != null && immunisationIds.Count > 0)
			{
				list.AddRange(immunisationIds.Select(immunisationId => GetImmunisationDetails(patientId, immunisationId)));
			}
			else
			{
				immunisations.ExclusionStatement = SharedHealthSummary.CreateExclusionStatement();
				immunisations.ExclusionStatement.Value = NCTISGlobalStatementValues.NotApplicable;
			}
			if (list.Count > 0)
			{
				immunisations.AdministeredImmunisation = list;
			}
			return immunisations;
		}

		/// <summary>
		/// Returns one immunisation per id with no exclusion handling. An empty list gives an empty
		/// result, while a null list makes Select throw ArgumentNullException.
		/// </summary>
		public List<IImmunisation> CreateEventSummaryImmunisations(int patientId, List<ImmunisationId> immunisationIds)
		{
			var list = new List<IImmunisation>();
            list.AddRange(immunisationIds.Select(immunisationId => GetImmunisationDetails(patientId, immunisationId)));
			return list;
		}

		/// <summary>
		/// An administration is matched by the patient id plus the four ImmunisationId fields:
		/// encounter, immunisation count, segment and type. The date is written at day precision
		/// with the local offset, IMM_DESC becomes the medicine's original text, and SEQ becomes
		/// the sequence number only when it is not null.
		/// </summary>
		private IImmunisation GetImmunisationDetails(int patientId, ImmunisationId immunisationId)
		{
			string sql =

                String.Format(
					@"SELECT ESI.IMM_DATETIME, ESI.SEQ, IT.IMM_DESC, IT.CODE, IT.DESCRIPTION 
                           FROM CRS_ENC_SEGMENT_IMM ESI, CRS_IMM_TYPE IT, CRS_ENCOUNTER ENC 
                           WHERE ESI.IMM_TYPE_ID = IT.IMM_TYPE_ID AND ENC.ENCOUNTER_ID = ESI.ENCOUNTER_ID 
                           AND ENC.PATIENT_ID = {0}
                           AND ENC.ENCOUNTER_ID = {1}
                           AND ESI.IMM_COUNT = {2}
                           AND ESI.SEGMENT_ID = {3}
                           AND ESI.IMM_TYPE_ID = {4}", 
                    patientId,
                    immunisationId.EncounterId,
                    immunisationId.ImmunisationCount,
                    immunisationId.SegmentId,
                    immunisationId.ImmunisationTypeId );
			using (var mappingCmd = _db.getClinicalCommand(sql))
			{
				using (var reader = mappingCmd.ExecuteReader())
				{
					if (reader.Read())
					{
						var immResponse = SharedHealthSummary.CreateImmunisation();
						// date and time
                        immResponse.DateTime = new ISO8601DateTime(reader.GetDateTime(reader.GetOrdinal("IMM_DATETIME")), ISO8601DateTime.Precision.Day, TimeZoneInfo.Local.GetUtcOffset(reader.GetDateTime(reader.GetOrdinal("IMM_DATETIME"))));
						immResponse.Medicine = BaseCDAModel.CreateMedicine();
						immResponse.Medicine.OriginalText = (reader.GetString(reader.GetOrdinal("IMM_DESC")) ?? "").Trim();
						if (!reader.IsDBNull(reader.GetOrdinal("SEQ")))
						{
							immResponse.SequenceNumber = reader.GetInt32(reader.GetOrdinal("SEQ"));
						}
						return immResponse;
					}
				}
			}
            throw new Exception(String.Format("GetImmunisationDetails could not find entry in CRS_ENC_SEGMENT_IMM for patient {0}, ecnounter {1} and immunisation count {2} segment {3} type {4}", 
                patientId,
                immunisationId.EncounterId,
                immunisationId.ImmunisationCount,
                immunisationId.SegmentId,
                immunisationId.ImmunisationTypeId));
		}

		/// <summary>
		/// Builds requested services for the given referral ids. An empty array returns null rather
		/// than an empty list, and ids without a live referral row are skipped. Results come newest
		/// encounter first, following the query's ordering.
		/// </summary>
		public List<RequestedService> CreateDiagnosticInvestigationsRequests(int[] DiagnosticRequestedServiceIds, ModelType Model)
		{
			if (DiagnosticRequestedServiceIds.Length.Equals(0)) return null;
			var requestedServices = new List<RequestedService>();
			// The ids are joined into the IN list of the template. Each continuation line of the
			// template starts with spaces, so removing the CRLF pairs below still keeps the SQL
			// keywords apart.
			String requestedServiceSql = String.Format(
			   RequestedServiceSQL, Renmera.Common.Utils.CsvStringFromIntArray(DiagnosticRequestedServiceIds));

			// Strip the line breaks from the query
			requestedServiceSql = requestedServiceSql.Replace("\r\n", "");

			using (DbCommand command = _db.getClinicalCommand(requestedServiceSql))
			{
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						string refType = reader.GetString(reader.GetOrdinal("REF_TYPE")).Trim().Trim('\0');
						string refText = "";
						// A REF_TYPE of P, in any case, takes the pathology test text; every other
						// type, including an empty one, takes the radiology text.
						if (refType.ToUpper().Equals("P"))
						{
							refText = reader.GetString(reader.GetOrdinal("TEST_TEXT_PATHOLOGY")).Trim().Trim('\0');
						}
						else
						{
							refText = reader.GetString(reader.GetOrdinal("TEST_TEXT_RADIOLOGY")).Trim().Trim('\0');
						}
						RequestedService requestedService;

						// Only the e-referral and event-summary models are handled. Any other
						// model throws, but only once a row has been read, so an unmatched id list
						// returns an empty list instead.
						switch (Model)
						{
							case ModelType.EReferral:
								requestedService = EReferral.CreateRequestedService();
								requestedService.RequestedServiceDescription = BaseCDAModel.CreateRequestedServiceDescription(null, null, refText, refText);
								break;
							case ModelType.EventSummary:
								requestedService = EventSummary.CreateRequestedService();
								requestedService.RequestedServiceDescription = BaseCDAModel.CreateRequestedServiceDescription(null, null, refText, refText);
								break;
							default:
								throw new Exception("Unkown model type for Diagnostic Investigations");
						}

						// The encounter start serves as the request time at second precision and
						// as the scheduled time at day precision. Every service is marked
						// Requested.
						DateTime startDate = reader.GetDateTime(reader.GetOrdinal("START_DATETIME"));
						requestedService.RequestedServiceDateTime = new ISO8601DateTime(startDate,
							ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(startDate));
						requestedService.ServiceBookingStatus = EventTypes.Requested;
	                    requestedService.ServiceScheduled = new ISO8601DateTime(startDate,
	                        ISO8601DateTime.Precision.Day, TimeZoneInfo.Local.GetUtcOffset(startDate));
						requestedServices.Add(requestedService);
					}
				}
			}
			return requestedServices;
		}

		/// <summary>
		/// Maps a file extension, taken without its dot and compared in lower case, to a media
		/// type. Any extension other than jpg, jpeg, gif, giff or png, including none, falls back
		/// to tiff.
		/// </summary>
		private static MediaType GuessMediaTypeFromFileExtension(string filename)
		{
			String fileType = Path.GetExtension(filename).TrimStart('.');
			switch (fileType.ToLower())
			{
				case "jpg":
				case "jpeg":
					return Nehta.VendorLibrary.CDA.Generator.Enums.MediaType.jpeg;
				case "gif":
				case "giff":
					return Nehta.VendorLibrary.CDA.Generator.Enums.MediaType.gif;
				case "png":
					return Nehta.VendorLibrary.CDA.Generator.Enums.MediaType.png;
				default:
					return Nehta.VendorLibrary.CDA.Generator.Enums.MediaType.tiff;
			}
		}

        /// <summary>
        /// Looks up the HPI-O stored for a repository id, returning the value untrimmed. Throws
        /// KeyNotFoundException when no row exists.
        /// </summary>
        internal string FindHpioFromRepositoryId(int recipientId)
        {
			using (var cmConnDetails = _db.getClinicalCommand("SELECT HPIO FROM PCEHR_REPOSITORY WHERE PCEHR_REPOSITORY_ID=" + recipientId))
			{
				using (var reader = cmConnDetails.ExecuteReader())
				{
					if (!reader.Read())
					{
						throw new KeyNotFoundException(String.Format("Repository {0} not found", recipientId));
					}
					return reader.GetString(reader.GetOrdinal("HPIO"));
				}
			}
        }

		#region String functions

		/// <summary>
		/// Joins CurrentDirectory with a fixed relative file name. When CurrentDirectory is empty,
		/// the result is just the relative path.
		/// </summary>
		public static string OutputFileNameAndPath
		{
			[DebuggerStepThrough]
			get
			{
				const string fileNameAndPath = @"Output\EReferral.xml";
				string path = string.Concat(CurrentDirectory, fileNameAndPath);
				return path;
			}
		}

		/// <summary>
		/// Uses the same joining rule as OutputFileNameAndPath, for a fixed image file under
		/// Output.
		/// </summary>
		public static string ImageFileNameAndPath
		{
			[DebuggerStepThrough]
			get
			{
				const string fileNameAndPath = @"Output\x-ray.jpg";
				string path = string.Concat(CurrentDirectory, fileNameAndPath);
				return path;
			}
		}

		/// <summary>
		/// Uses the same joining rule, for a fixed text file under Output; CreateAnatomicalSite
		/// points its external data at this path.
		/// </summary>
		public static string ResultFileNameAndPath
		{
			[DebuggerStepThrough]
			get
			{
				const string fileNameAndPath = @"Output\PATH1234.TXT";
				string path = string.Concat(CurrentDirectory, fileNameAndPath);
				return path;
			}
		}

		/// <summary>
		/// Derives a base folder from the working directory with case-sensitive matching. A path
		/// containing CDA.Sample.v3\ is cut just after its last occurrence, so
		/// C:\a\CDA.Sample.v3\bin\ gives C:\a\CDA.Sample.v3\. Otherwise a path containing CDA\ is
		/// cut after its last CDA\ and CDA.Sample.v3\ is appended, so C:\a\CDA\bin gives
		/// C:\a\CDA\CDA.Sample.v3\. With neither, the result is empty.
		/// </summary>
		public static string CurrentDirectory
		{
			[DebuggerStepThrough]
			get
			{
				String currentDirectory = string.Empty;
				if (Directory.GetCurrentDirectory().LastIndexOf(@"CDA.Sample.v3\", StringComparison.Ordinal) != -1)
				{
					currentDirectory = Directory.GetCurrentDirectory().Substring(0,
						Directory.GetCurrentDirectory().LastIndexOf(@"CDA.Sample.v3\", StringComparison.Ordinal) +
						(@"CDA.Sample.v3\").Length);
				}
				if (String.IsNullOrEmpty(currentDirectory) &&
						Directory.GetCurrentDirectory().LastIndexOf(@"CDA\", StringComparison.Ordinal) != -1)
				{
					currentDirectory = Directory.GetCurrentDirectory().Substring(0,
						Directory.GetCurrentDirectory().LastIndexOf(@"CDA\", StringComparison.Ordinal) +
						(@"CDA\").Length) + @"CDA.Sample.v3\";
				}
				return currentDirectory;
			}
		}

        #endregion

        /// <summary>
        /// Returns true as soon as any value of the second array occurs in the first; an empty
        /// search array gives false.
        /// </summary>
        private bool IntArrayContainsAnyOf(int[] aArrayOfInteger, int[] aArrayOfIntegerToSearchFor)
        {
            foreach (var l in aArrayOfIntegerToSearchFor)
            {
                if (aArrayOfInteger.Contains(l) == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up a postcode's state in POSTCODES, using TOP 1 on a SQL Server connection and
        /// FIRST 1 on any other connection. The text found is parsed into AustralianState without
        /// regard to case. Any exception, including an unknown state name, is logged with the text
        /// read, and Other is returned.
        /// </summary>
        private AustralianState GetStateFromPostcode(string postcode)
        {
            var foundState = AustralianState.Other;
		    var strState = "";
            // An empty postcode skips the query and leaves the result as Other.
            if (postcode != string.Empty)
            {
                try
                {
                    strState = _db.GetStringFromPatient("STATE", String.Format(
                        "SELECT " + ((_db.PatientConnection is System.Data.SqlClient.SqlConnection) ? "TOP" : "FIRST") + " 1 STATE FROM POSTCODES WHERE POSTCODE='{0}'",
                        SqlEscape(postcode))).Trim().Trim('\0');
                    if (!String.IsNullOrEmpty(strState))
                    {
                        foundState = (AustralianState)(Enum.Parse(typeof(AustralianState), strState, true));
                    }
                }
                catch (Exception Ex)
                {
                    
                    ZedLog.Log(LogCategory.ERROR," State='"+strState+"'");
                    ZedLog.Log(LogCategory.ERROR, Ex.ToString());
                }
            }
            return foundState;
        }

        /// <summary>
        /// Adds a phone entry for each reader column whose name exactly matches a candidate name
        /// for the usage, so candidates absent from the query never match. Entries follow the
        /// reader's column order, and null or blank values are skipped. Mobile columns always get
        /// the Mobile medium and usage, whatever usage was passed. Any usage other than business or
        /// home throws ArgumentException.
        /// </summary>
        private static void AddPhoneNumbersIfFound(ICollection<ElectronicCommunicationDetail> comms, DbDataReader reader, ElectronicCommunicationUsage usage)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            var columnNames = new List<string>();
            switch (usage)
            {
                case ElectronicCommunicationUsage.BusinessAddress:
                    {
                        columnNames.Add("WORK_PHONE");
                        columnNames.Add("WORK_PHONE_NUMBER");
                    }
                    break;
                case ElectronicCommunicationUsage.HomeAddress:
                    {
                        columnNames.Add("HOME_PHONE");
                        columnNames.Add("HOME_PHONE_NUMBER");
                        columnNames.Add("MOBILE_PHONE");
                        columnNames.Add("MOBILE_PHONE_NUMBER");
                        columnNames.Add("AH_PHONE_NUMBER");
                    }
                    break;
                default:
                    {
                        throw new ArgumentException("ElectronicCommunicationUsage");
                    }
            }

            for (int columnNumber = 0; columnNumber < reader.FieldCount; columnNumber++)
            {
                foreach (var columnName in columnNames)
                {
                    ElectronicCommunicationDetail comm;
                    if (reader.GetName(columnNumber).Equals(columnName))
                    {
                        int pos = reader.GetOrdinal(columnName);
                        if (!reader.IsDBNull(pos))
                        {
                            if (reader.GetString(pos).Trim().Trim('\0') != string.Empty)
                            {
                                // we need to fix the mobile message
                                if (columnName.Trim().Equals("MOBILE_PHONE") || columnName.Trim().Equals("MOBILE_PHONE_NUMBER"))
                                {
                                    comm = BaseCDAModel.CreateElectronicCommunicationDetail(reader.GetString(pos).Trim().Trim('\0'),
                                                    ElectronicCommunicationMedium.MobilePhone, ElectronicCommunicationUsage.Mobile);
                                }
                                else //(Regular phone case)
                                {
                                    comm = BaseCDAModel.CreateElectronicCommunicationDetail(reader.GetString(pos).Trim().Trim('\0'),
                                                    ElectronicCommunicationMedium.TelephoneNumber, usage);
                                }
                                // Entries whose resulting Address is empty are dropped as well.
                                if (comm.Address != string.Empty)
                                {
                                    comms.Add(comm);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an email entry when the reader has an EMAIL_ADDRESS column holding non-blank text.
        /// A missing column, detected by the IndexOutOfRangeException from GetOrdinal, a null value
        /// or a blank value adds nothing.
        /// </summary>
        private static void AddEmailAddressIfFound(ICollection<ElectronicCommunicationDetail> comms, DbDataReader reader, ElectronicCommunicationUsage usage)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            var columnNames = new List<string> { "EMAIL_ADDRESS" };

            foreach (var columnName in columnNames)
            {
                int pos;
                try
                {
                    pos = reader.GetOrdinal(columnName);
                }
                catch (IndexOutOfRangeException)
                {
                    continue;
                }

                if (reader.IsDBNull(pos))
                {
                    continue;
                }

                string emailAddress = reader.GetString(pos).Trim().Trim('\0');
                if (string.IsNullOrEmpty(emailAddress))
                    continue;

                var comm = BaseCDAModel.CreateElectronicCommunicationDetail(emailAddress, ElectronicCommunicationMedium.EmailAddress, usage);
                if (comm.Address != string.Empty)
                {
                    comms.Add(comm);
                }    
            }

        }

        /// <summary>
        /// Maps the numeric ATSI column: 1 to 4 give the four stated origins in that order. A null,
        /// 5, 6, any other number or a FormatException from GetInt32 all give NotStated, and the
        /// exception is logged.
        /// </summary>
        static IndigenousStatus GetAtsiStatus(DbDataReader reader)
        {
            if (reader.IsDBNull(reader.GetOrdinal("ATSI")))
            {
                return IndigenousStatus.NotStated;
            }
            int value;
            try
            {
                value = reader.GetInt32(reader.GetOrdinal("ATSI"));
            }
            catch (FormatException Ex)
            {
                ZedLog.Log(LogCategory.ERROR, Ex.ToString());
                return IndigenousStatus.NotStated;
            }

            switch (value)
            {
                case 1:
                    return IndigenousStatus.AboriginalNotTS;
                case 2:
                    return IndigenousStatus.TorresStraitIslanderNotAboriginal;
                case 3:
                    return IndigenousStatus.PersonOfBothOrigins;
                case 4:
                    return IndigenousStatus.NeitherAboriginalNorTsi;
                case 5:
                    return IndigenousStatus.NotStated;
                case 6:
                    return IndigenousStatus.NotStated;
                default:
                    return IndigenousStatus.NotStated;
            }
        }

        /// <summary>
        /// Records a sent Argus message in OUTBOX_TRACKING. The message XML must contain
        /// message/messageid and message/trackingid, because a missing node makes InnerText throw
        /// before anything is written. REQUESTED and SENT both get the same current local time.
        /// </summary>
        internal void SaveArgusMessageDetails(ArgusCdaSendParameters param, string contentId, int repositoryId, string message)
        {
            XmlDocument msgDoc = new XmlDocument();
            // With XmlResolver set to null, loading the message does not fetch external resources
            // that the XML refers to.
            msgDoc.XmlResolver = null;
            msgDoc.LoadXml(message);
            var msgId = msgDoc.SelectSingleNode("message/messageid").InnerText;
            var trackingId = msgDoc.SelectSingleNode("message/trackingid").InnerText;
            var guid = Guid.NewGuid();
            // The tracking id is a new GUID written as 32 upper-case hexadecimal digits with no
            // hyphens.
            var requestedGuid = guid.ToString().Replace("-", "").ToUpper();

            var sql = String.Format("INSERT INTO "
                                    + "OUTBOX_TRACKING (OUTBOX_CONTENT_ID, OUTBOX_TRACKING_ID, ARGUS_MESSAGE_ID, ARGUS_TRACKING_ID, REQUESTED, SENT, PCEHR_REPOSITORY_ID, SEND_METHOD)"
                                    + "VALUES ('{0}','{1}','{2}', '{3}', '{4}', '{4}', {5}, 1)",
                                    SqlEscape(contentId), requestedGuid, SqlEscape(msgId), SqlEscape(trackingId), _db.SqlDateTime(DateTime.Now), repositoryId );
          
            // Any result other than exactly one inserted row throws. That exception, like any
            // other from the execute call, is wrapped in a new exception naming the message and
            // tracking numbers.
            try
            {
                if(_db.ClinicalExecSql(sql) != 1)
                    throw new Exception(string.Format("Error inserting tracking details into database (Message {0}, Tracking Number {1})", msgId, trackingId));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Exception inserting tracking details into database (Message {0}, Tracking Number {1})", msgId, trackingId), ex);
            }
        }

        #region Construction methods

        /// <summary>
        /// Creates a reference range with the given bounds and units and a SNOMED-coded meaning; a
        /// null bound stays null.
        /// </summary>
        static ResultValueReferenceRangeDetail CreateReferenceRange(string code, string name, string units, double? high, double? low)
        {
            var rvrrd = BaseCDAModel.CreateResultValueReferenceRangeDetail();
            rvrrd.Range = BaseCDAModel.CreateQuantityRange();
            rvrrd.Range.High = high;
            rvrrd.Range.Low = low;
            rvrrd.Range.Units = units;
            rvrrd.ResultValueReferenceRangeMeaning = BaseCDAModel.CreateResultValueReferenceRangeMeaning(code, CodingSystem.Snomed, name);
            return rvrrd;
        }

        /// <summary>
        /// Returns null unless both value and units are non-empty; otherwise the quantity holds
        /// them exactly as given.
        /// </summary>
        static PhysicalDetails CreatePhysicalDetails(string value, string units)
        {
            PhysicalDetails details = null;
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(units))
            {
                details = BaseCDAModel.CreatePhysicalDetails();
                details.WeightVolume = BaseCDAModel.CreateQuantity();
                details.WeightVolume.Value = value;
                details.WeightVolume.Units = units;
            }
            return details;
        }

        /// <summary>
        /// Builds a text external-data item that points at ResultFileNameAndPath and carries the
        /// given caption. The item is wrapped in an anatomical site whose description, code,
        /// location name and side are all fixed.
        /// </summary>
        static AnatomicalSite CreateAnatomicalSite(string caption)
        {
            var media = BaseCDAModel.CreateExternalData();
            media.ExternalDataMediaType = MediaType.txt;
            media.Path = ResultFileNameAndPath;
            media.Caption = caption;

            var site = CreateAnatomicalSite("Femur Length", "50496004", CodingSystem.Snomed,
                "left Femur", "left", new List<ExternalData> { media });

            return site;
        }

        /// <summary>
        /// Assembles an anatomical site: the location name is coded with the given code and coding
        /// system, the side is text only, and the images list is attached as passed.
        /// </summary>
        static AnatomicalSite CreateAnatomicalSite(string description, string code, CodingSystem codingSystem,
                                                   string name, string side, List<ExternalData> images)
        {
            var anatomicalSite = BaseCDAModel.CreateAnatomicalSite();
            anatomicalSite.Description = description;
            anatomicalSite.SpecificLocation = BaseCDAModel.CreateAnatomicalLocation();
            anatomicalSite.SpecificLocation.NameOfLocation = BaseCDAModel.CreateAnatomicLocationName(code, codingSystem, name);
            anatomicalSite.SpecificLocation.Side = BaseCDAModel.CreateAnatomicLocationSide(null, null, null, side);

            anatomicalSite.Images = images;
            return anatomicalSite;
        }

        #endregion

    }
}
