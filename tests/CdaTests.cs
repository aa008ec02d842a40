/*
 * Runs the service's CDA calls over its SOAP client and checks the XML and HTML they return. Each
 * test takes a fresh id from ServiceFixture.NewId and writes a patient record keyed by that id
 * into the patients and clinical databases. It then passes the same id as the patient, document
 * and item lists, so each test reads back its own rows. Document checks that the build succeeded
 * and loads the XML, and Text reads single values from it by XPath.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using RenleRio.DB;
using RenleRio.WebService;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// The CDA jobs of the running service (J4-J8): each document is built from rows the test makes, over SOAP.
    /// </summary>
    [Collection("Service")]
    public class CdaTests
    {
        /// <summary>
        /// Fixture shared by the Service collection; xUnit runs tests in one collection one after
        /// another against the same service and port.
        /// </summary>
        private readonly ServiceFixture _f;
        private IClinicalWebService Client { get { return _f.Client; } }

        public CdaTests(ServiceFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// Runs SQL on the patients database through a connection opened for the fixture's port and
        /// disposed at once; clinical rows go through _f.Clinical instead.
        /// </summary>
        private void Patients(string sql)
        {
            using (var db = new DatabaseAccess(_f.Port)) db.PatientsExecSql(sql);
        }

        /// <summary>
        /// A patient, treating doctor D{id} at clinic C{id}, and on encounter {id}: problem, medicine, allergy and
        /// immunisation {id}. The medicine is linked to the problem (its clinical indication).
        /// </summary>
        private int Record()
        {
            // Every key and code derives from id: doctor D{id}, clinic C{id} and family name
            // Cda{id} let the assertions find this record's values.
            int id = ServiceFixture.NewId();
            Patients("INSERT INTO PATIENTS (PATIENT_ID, TITLE, GIVEN_NAME, FAMILY_NAME, GENDER, DATE_OF_BIRTH, EHEALTHID, HOME_ADDRESS_LINE_1, HOME_SUBURB_TOWN, HOME_POSTCODE, MOBILE_PHONE, MEDICARE_NUMBER) " +
                     "VALUES (" + id + ", 'Ms', 'Ann', 'Cda" + id + "', 'F', '1970-01-02', '8003608166690503', '1 Main St', 'Melbourne', '3000', '0400000000', '29505114971')");
            Patients("INSERT INTO TREATING_DOCTORS (DOCTOR_CODE, TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID) VALUES ('D" + id + "', 'Dr', 'Tom', 'Doc" + id + "', '8003619900015717')");
            Patients("INSERT INTO CLINICS (CLINIC_CODE, CLINIC_NAME, ADDRESS_LINE_1, SUBURB_TOWN, POSTCODE, PHONE_NUMBER_1, EHEALTHID) VALUES ('C" + id + "', 'Clinic " + id + "', '2 High St', 'Melbourne', '3000', '0390000000', '8003620000045562')");
            // ACTUAL_DURATION holds a time on the 1899-12-30 base date, here 15 minutes. The event
            // summary test expects the encounter to end at 10:15.
            _f.Clinical("INSERT INTO CRS_ENCOUNTER (ENCOUNTER_ID, PATIENT_ID, START_DATETIME, ACTUAL_DURATION, DOCTOR_CODE) VALUES (" + id + ", " + id + ", '2024-03-01 10:00:00', '1899-12-30 00:15:00', 'D" + id + "')");
            // Segment 1 carries the problem, and the drug row on the same segment ties the
            // medicine to it.
            _f.Clinical("INSERT INTO CRS_ENC_SEGMENT (ENCOUNTER_ID, SEGMENT_ID, PATIENT_ID, PROBLEM_ID) VALUES (" + id + ", 1, " + id + ", " + id + ")");
            _f.Clinical("INSERT INTO CRS_PATIENT_PROBLEM (PATIENT_ID, PROBLEM_ID, ONSET_DATE, PROBLEM_TEXT, CURRENT_FLAG) VALUES (" + id + ", " + id + ", '2020-05-01', 'Asthma', 'Y')");
            _f.Clinical("INSERT INTO CRS_PATIENT_DRUG (PATIENT_ID, DRUG_ID, SHORT_DESC, DIRECTIONS_FULL_TEXT, CURRENT_FLAG) VALUES (" + id + ", " + id + ", 'Salbutamol 100mcg inhaler', 'Two puffs when needed', 'Y')");
            _f.Clinical("INSERT INTO CRS_ENC_SEGMENT_DRUG (ENCOUNTER_ID, SEGMENT_ID, DRUG_ID, DRUG_COUNT, EXPIRY_DATETIME) VALUES (" + id + ", 1, " + id + ", 1, '2025-03-01')");
            _f.Clinical("INSERT INTO CRS_PATIENT_ALLERGY (PATIENT_ID, ALLERGY_ID, ALLERGY_TYPE_ID, ALLERGY_DESCRIPTION, REACTION, SEVERITY) VALUES (" + id + ", " + id + ", 1, 'Penicillin', 'Rash', '2')");
            _f.Clinical("INSERT INTO CRS_IMM_TYPE (IMM_TYPE_ID, IMM_DESC) VALUES (" + id + ", 'Influenza vaccine')");
            _f.Clinical("INSERT INTO CRS_ENC_SEGMENT_IMM (ENCOUNTER_ID, SEGMENT_ID, IMM_COUNT, IMM_TYPE_ID, IMM_DATETIME, SEQ) VALUES (" + id + ", 1, 1, " + id + ", '2024-03-01 10:05:00', 1)");
            return id;
        }

        private CommonCdaParams Params(int id)
        {
            string ids = id.ToString();
            // Each id list holds the single id. MedicineClinicalIndicationIntegerFlags gets the
            // same list as MedicineIds, and appending id keeps the document set id distinct per
            // record.
            return new CommonCdaParams
            {
                ServerPort = _f.Port, PatientId = id, DocumentId = id, DocumentSetId = "1.2.36.99." + id,
                MedicineIds = ids, MedicineClinicalIndicationIntegerFlags = ids, AllergyIds = ids, HistoryProblemIds = ids
            };
        }

        /// <summary>The response carries no error, a CDA document naming the patient and its HTML view.</summary>
        private static XmlDocument Document(GenericCdaResponse response, int id)
        {
            // Success is an empty ErrorMessage, not null; a failed build fills it and leaves both
            // documents empty.
            Assert.Equal("", response.ErrorMessage);
            var cda = new XmlDocument();
            cda.LoadXml(response.CdaAsXml);
            // The HTML names the patient by title, given and family name.
            Assert.Contains("Ms Ann Cda" + id, response.CdaAsHtml);
            return cda;
        }

        private static string Text(XmlDocument cda, string xpath)
        {
            // The CDA elements sit in the HL7 v3 default namespace, which XPath only matches
            // through a bound prefix; hence the c: prefix in every query.
            var ns = new XmlNamespaceManager(cda.NameTable);
            ns.AddNamespace("c", "urn:hl7-org:v3");
            var node = cda.SelectSingleNode(xpath, ns);
            // Returns null when nothing matches, which the tests use to show that a section is
            // absent.
            return node == null ? null : node.InnerText;
        }

        [Fact]
        public void TransformCdaToHtmlShowsTitlePatientAndSections()
        {
            // The input starts with a byte order mark character, so the transform must accept text
            // that has a leading BOM.
            string cda = "\uFEFF<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><title>Shared Health Summary</title><recordTarget><patientRole><patient><name><given>Ann</given><family>Smith</family></name></patient></patientRole></recordTarget>" +
                         "<component><structuredBody><component><section><title>Medications</title><text><list><item>Salbutamol</item></list></text></section></component></structuredBody></component></ClinicalDocument>";

            string html = Client.TransformCdaToHtml(cda);

            Assert.Contains("<h1>Shared Health Summary</h1>", html);
            Assert.Contains("Ann Smith", html);
            Assert.Contains("<li>Salbutamol</li>", html);
        }

        [Fact]
        public void SharedHealthSummaryCarriesPatientMedicineProblemAllergyAndImmunisation()
        {
            int id = Record();
            // ONSET_PRECISION 1 makes the 2020-05-01 onset show as month and year, "05/2020", in
            // the medical history section.
            _f.Clinical("UPDATE CRS_PATIENT_PROBLEM SET ONSET_PRECISION = 1 WHERE PROBLEM_ID = " + id);   // onset known to the month
            // The four immunisation lists are parallel, one entry each. Together they name the
            // CRS_ENC_SEGMENT_IMM row Record made by encounter, count, type and segment.
            var shs = new SharedHealthSummaryParams
            {
                ClinicCode = "C" + id, DoctorCode = "D" + id, DoctorOccupation = "GeneralMedicalPractitioner",
                ImmunisationIdsEncounterIDs = id.ToString(), ImmunisationIdsImmunisationCounts = "1", ImmunisationIdsImmunisationTypeIds = id.ToString(), ImmunisationIdsSegmentIDs = "1"
            };

            var cda = Document(Client.BuildCdaSharedHealthSummary(Params(id), shs), id);

            // The patient id is labelled IHI and the custodian id HPI-O; the author and custodian
            // come from the doctor and clinic codes.
            Assert.Equal("IHI", Text(cda, "//c:recordTarget/c:patientRole/c:id/@assigningAuthorityName"));
            Assert.Equal("Doc" + id, Text(cda, "//c:author//c:family"));
            Assert.Equal("Clinic " + id, Text(cda, "//c:custodian//c:name"));
            Assert.Equal("HPI-O", Text(cda, "//c:custodian//c:id/@assigningAuthorityName"));
            // Items read as "text; label: value". The immunisation time 2024-03-01 10:05 shows as
            // day/month/year, 01/03/2024.
            Assert.Contains("Salbutamol 100mcg inhaler; directions: Two puffs when needed; clinical indication: Asthma", cda.OuterXml);
            Assert.Contains("Penicillin; manifestations: Rash", cda.OuterXml);
            Assert.Contains("Influenza vaccine; date: 01/03/2024", cda.OuterXml);
            Assert.Contains("Asthma; onset: 05/2020", Text(cda, "//c:section[c:title='Medical History']"));
        }

        [Fact]
        public void ReferralCarriesRecipientRefereeUsualGpAndRequestedService()
        {
            // The referral doctor is keyed id + 1 so it stays apart from the record's own id.
            int id = Record(), doctor = id + 1;
            Patients("INSERT INTO REFERRAL_DOCTORS (REFERRAL_DOCTOR_ID, TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID, E_MAIL) VALUES (" + doctor + ", 'Dr', 'Sue', 'Spec" + id + "', '8003619900015725', 'sue@example.org')");
            Patients("INSERT INTO REFERRAL_DOCTOR_LOCATIONS (REFERRAL_DOCTOR_ID, LOCATION_ID, ORGANISATION_NAME, WORK_ADDRESS_LINE_1, WORK_SUBURB_TOWN, POSTCODE, WORK_PHONE_NUMBER, EHEALTHID) " +
                     "VALUES (" + doctor + ", 1, 'Chest Clinic', '3 Low St', 'Melbourne', '3000', '0391111111', '8003620000045570')");
            // A referral with a pathology request; its test text is expected as the requested
            // service among the diagnostic investigations.
            _f.Clinical("INSERT INTO CRS_REFERRAL (REFERRAL_ID, ENCOUNTER_ID, SEGMENT_ID, REF_TYPE) VALUES (" + id + ", " + id + ", 1, 'P')");
            _f.Clinical("INSERT INTO CRS_REF_PATHOLOGY (REFERRAL_ID, TEST_TEXT) VALUES (" + id + ", 'Full blood count')");
            var common = Params(id);
            common.isReferral = true;
            // RecipientIds and RecipientLocations are parallel: doctor id + 1 at its location 1.
            // That location supplies the organisation named on the REFT participant.
            common.RecipientIds = doctor.ToString();
            common.RecipientLocations = "1";
            // Validity starts 2024-03-01 and runs 12 months, so the detail reads "from 03/2024 to
            // 03/2025". The usual GP is the record's own doctor, expected as the PART participant.
            var referral = new ReferralParams
            {
                ReferringDoctorCode = "D" + id, ReferringDoctorClinicCode = "C" + id, ReferringDoctorOccupation = "GeneralMedicalPractitioner",
                UsualDoctorCode = "D" + id, UsualDoctorClinicCode = "C" + id, ReferralReason = "Review of asthma",
                ValidDurationStartDate = "20240301", ValidDurationMonths = 12, SendPatientIhi = true,
                DiagnosticRequestedServiceIds = id.ToString(), DiagnosticParams = new List<DiagnosticInvestigationParams>()
            };

            var cda = Document(Client.BuildCdaReferral(common, referral), id);

            Assert.Equal("Spec" + id, Text(cda, "//c:intendedRecipient//c:family"));
            Assert.Equal("Chest Clinic", Text(cda, "//c:participant[@typeCode='REFT']//c:scopingOrganization/c:name"));
            Assert.Equal("Doc" + id, Text(cda, "//c:participant[@typeCode='PART']//c:family"));
            string detail = Text(cda, "//c:section[c:title='Referral Detail']");
            Assert.Contains("Referral reason: Review of asthma", detail);
            Assert.Contains("Validity duration: from 03/2024 to 03/2025", detail);
            Assert.Contains("Salbutamol 100mcg inhaler", Text(cda, "//c:section[c:title='Medications']"));
            Assert.Contains("Requested service: Full blood count", Text(cda, "//c:section[c:title='Diagnostic Investigations']"));
        }

        [Fact]
        public void EventSummaryCarriesEncounterDetailsChangedMedicineAndPdfResult()
        {
            int id = Record();
            var es = new EventSummaryParams
            {
                EncounterId = id, ClinicCode = "C" + id, DoctorCode = "D" + id, DoctorOccupation = "GeneralMedicalPractitioner",
                EventDetails = "<div>Seen for <b>wheeze</b></div>",
                ImmunisationIdsEncounterIDs = id.ToString(), ImmunisationIdsImmunisationCounts = "1", ImmunisationIdsImmunisationTypeIds = id.ToString(), ImmunisationIdsSegmentIDs = "1",
                medicationParams = new List<EsMedicationParams> { new EsMedicationParams { drugId = id, changeType = 1, recommOrChange = 0, changeDescription = "Dose increased", changeReason = "Poor control" } },
                DiagnosticRequestedServiceIds = "",
                DiagnosticParams = new List<DiagnosticInvestigationParams>
                {
                    new DiagnosticInvestigationParams
                    {
                        // AttachmentType 1 with a base64 PDF turns the report into a link whose
                        // href is ReportFileName. ReportDate 20240301 is shown as observed
                        // 01/03/2024, DiagnosticType 1 as Pathology and ReportStatus 2 as Final.
                        DiagnosticType = 1, AttachmentType = 1, ReportFileName = "fbc" + id + ".pdf", ReportName = "Full blood count", ReportStatus = 2,
                        ReportDate = "20240301", NarativeCDA = "", Attachment = System.Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4 test"))
                    },
                    // An undated imaging result, and another result that is only its PDF.
                    new DiagnosticInvestigationParams { DiagnosticType = 2, AttachmentType = 0, ReportFileName = "", ReportName = "Chest X-ray", ReportStatus = 2, ReportDate = "", NarativeCDA = "Clear", Attachment = "" },
                    new DiagnosticInvestigationParams
                    {
                        DiagnosticType = 0, AttachmentType = 1, ReportFileName = "ecg" + id + ".pdf", ReportName = "ECG", ReportStatus = 2,
                        ReportDate = "202403", NarativeCDA = "", Attachment = System.Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4 ecg"))
                    }
                }
            };

            // The second result has no attachment, so the two links come from the first and third
            // results, in list order.
            var cda = Document(Client.BuildCdaEventSummary(Params(id), es), id);

            // The encounter end is start plus duration: 10:00 plus Record's 15 minutes gives
            // 20240301101500.
            Assert.StartsWith("20240301101500", Text(cda, "//c:componentOf/c:encompassingEncounter/c:effectiveTime/c:high/@value"));
            // The HTML in EventDetails becomes CDA narrative, with <b> turned into content styled
            // Bold.
            Assert.Equal("wheeze", Text(cda, "//c:section[c:title='Event Details']//c:content[@styleCode='Bold']"));
            // changeType 1 reads as "Changed" and recommOrChange 0 as "Change"; the change
            // description and reason follow the usual medicine text.
            Assert.Contains("Salbutamol 100mcg inhaler; directions: Two puffs when needed; clinical indication: Asthma; change type: Changed; change status: Change; change description: Dose increased; change reason: Poor control",
                Text(cda, "//c:section[c:title='Medications']"));
            Assert.Contains("Problem/diagnosis: Asthma", Text(cda, "//c:section[c:title='Diagnoses/Interventions']"));
            Assert.Contains("Pathology: Full blood count; observed: 01/03/2024; status: Final", Text(cda, "//c:section[c:title='Diagnostic Investigations']"));
            Assert.Equal("fbc" + id + ".pdf", Text(cda, "//c:linkHtml/@href"));
            Assert.Contains("Chest X-ray", Text(cda, "//c:section[c:title='Diagnostic Investigations']"));
            Assert.Equal("ecg" + id + ".pdf", Text(cda, "(//c:linkHtml)[2]/@href"));
        }

        [Fact]
        public void EventSummaryMedicineCodesCarryTheSnomedVersionUrlAndUncodedChangesNone()
        {
            int id = Record();
            // LINK_AMT_NODE gives this medicine a code with codeSystemVersion 20140531; the second
            // drug, inserted next, has no code.
            _f.Clinical("UPDATE CRS_PATIENT_DRUG SET LINK_AMT_NODE = '<code code=\"1234\" codeSystemVersion=\"20140531\" displayName=\"Salbutamol\"/>' WHERE DRUG_ID = " + id);
            _f.Clinical("INSERT INTO CRS_PATIENT_DRUG (PATIENT_ID, DRUG_ID, SHORT_DESC, CURRENT_FLAG) VALUES (" + id + ", " + (id + 1) + ", 'Cetirizine 10mg', 'Y')");
            var changes = new List<EsMedicationParams>
            {
                new EsMedicationParams { drugId = id, changeType = 1, recommOrChange = 0, changeReason = "" },
                new EsMedicationParams { drugId = id + 1, changeType = 1, recommOrChange = 0, changeReason = "" }
            };

            // Calls EsMedicationListCreator directly on a database connection so the returned item
            // objects, and their code versions, can be read.
            List<Nehta.VendorLibrary.CDA.SCSModel.IMedicationItem> items;
            using (var db = new DatabaseAccess(_f.Port))
                items = new RenleRio.WebService.DB.EsMedicationListCreator(db) { medicationParams = changes }
                    .createMedications<Nehta.VendorLibrary.CDA.SCSModel.IMedicationItem>(id, new[] { id, id + 1 });

            // The version is a fixed URL prefix plus the node's codeSystemVersion. A coded
            // medicine's change type carries the same version, while an uncoded medicine leaves
            // its change type and status versions null.
            const string version = "http://snomed.info/sct/32506021000036107/version/20140531";
            Assert.Equal(version, items[0].Medicine.CodeSystemVersion);
            Assert.Equal(version, items[0].ChangeType.CodeSystemVersion);
            Assert.Null(items[1].ChangeType.CodeSystemVersion);
            Assert.Null(items[1].ChangeStatus.CodeSystemVersion);
        }

        [Fact]
        public void UndatedProcedureOrUnknownPatientFailsTheDocumentWithItsValidationMessage()
        {
            int id = Record();
            // The procedure row has no ONSET_DATE, so the procedure has no date and validation of
            // the document fails.
            _f.Clinical("INSERT INTO CRS_PATIENT_PROBLEM (PATIENT_ID, PROBLEM_ID, PROBLEM_TEXT, CURRENT_FLAG) VALUES (" + id + ", " + (id + 1) + ", 'Appendicectomy', 'N')");
            var common = Params(id);
            common.HistoryProcedureIds = (id + 1).ToString();

            var response = Client.BuildCdaEventSummary(common, new EventSummaryParams { EncounterId = id, ClinicCode = "C" + id, DoctorCode = "D" + id, EventDetails = "" });

            // The message names the failing property path; on failure both CdaAsXml and CdaAsHtml
            // are empty strings.
            Assert.Contains("Procedures[0].ProcedureDateTime - Argument is required", response.ErrorMessage);
            Assert.Equal("", response.CdaAsXml);
            Assert.Equal("", response.CdaAsHtml);

            // A patient that is not in the patients database leaves the subject of care without a person.
            var unknown = Client.BuildCdaSharedHealthSummary(new CommonCdaParams { ServerPort = _f.Port, PatientId = ServiceFixture.NewId(), DocumentSetId = "1.2.36.99" }, new SharedHealthSummaryParams { ClinicCode = "C" + id, DoctorCode = "D" + id });
            // No PATIENTS row was written for this fresh id.
            Assert.Contains("SubjectOfCare.Participant.Person - Argument is required", unknown.ErrorMessage);
            Assert.Equal("", unknown.CdaAsXml);
        }

        [Fact]
        public void MedicineOnNoEncounterKeepsAnEmptyClinicalIndication()
        {
            int id = Record();
            // A second medicine that no encounter segment references; its DOSAGE_FULL_TEXT appears
            // as its directions.
            _f.Clinical("INSERT INTO CRS_PATIENT_DRUG (PATIENT_ID, DRUG_ID, SHORT_DESC, DOSAGE_FULL_TEXT, CURRENT_FLAG) VALUES (" + id + ", " + (id + 1) + ", 'Cetirizine 10mg', 'One daily', 'Y')");
            var common = Params(id);
            // Only the new medicine is listed and its clinical indication is asked for; with no
            // linked problem, the item ends after its directions.
            common.MedicineIds = common.MedicineClinicalIndicationIntegerFlags = (id + 1).ToString();

            var cda = Document(Client.BuildCdaSharedHealthSummary(common, new SharedHealthSummaryParams { ClinicCode = "C" + id, DoctorCode = "D" + id }), id);

            Assert.Equal("Cetirizine 10mg; directions: One daily", Text(cda, "//c:section[c:title='Medications']//c:item"));
        }

        [Fact]
        public void EventSummaryFromACallerThatOmitsDiagnosticsAndMedicationChanges()
        {
            int id = Record();

            // medicationParams and DiagnosticParams are left unset. The medicine still appears,
            // without change text, and no Diagnostic Investigations section is built, so Text
            // returns null.
            var cda = Document(Client.BuildCdaEventSummary(Params(id), new EventSummaryParams { EncounterId = id, ClinicCode = "C" + id, DoctorCode = "D" + id, EventDetails = "" }), id);

            Assert.Equal("Salbutamol 100mcg inhaler; directions: Two puffs when needed; clinical indication: Asthma", Text(cda, "//c:section[c:title='Medications']//c:item"));
            Assert.Null(Text(cda, "//c:section[c:title='Diagnostic Investigations']"));
        }

        [Fact]
        public void ImportShsDumpFileReturnsTheDocumentOfAPackage()
        {
            string cda = "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><title>Shared Health Summary</title></ClinicalDocument>";
            string dump = Path.GetTempFileName();
            // The dump is a zip holding a signature entry and a root document; the service must
            // return the root's content unchanged, not the signature.
            using (var zip = new ZipArchive(File.Create(dump), ZipArchiveMode.Create))
            {
                foreach (var part in new[] { "IHE_XDM/SUBSET01/CDA_SIGN.XML", "IHE_XDM/SUBSET01/CDA_ROOT.XML" })
                    using (var writer = new StreamWriter(zip.CreateEntry(part).Open()))
                        writer.Write(part.EndsWith("ROOT.XML") ? cda : "<signature/>");
            }

            // The zip was disposed above, so the file is complete. The service gets only the path,
            // so it must be able to open this same file.
            Assert.Equal(cda, Client.ImportShsDumpFile(dump));
            File.Delete(dump);
        }
    }
}
