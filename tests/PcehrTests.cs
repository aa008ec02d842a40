/*
 * Integration tests that drive the clinical web service's PCEHR operations over SOAP against a
 * folder on disk that the service uses as its record store, with one subfolder per IHI. Before
 * each test the constructor points the active repository row at that folder and points the site
 * options at a certificate in the machine store. Helpers make record folders, optionally with a
 * serialized LocalRecord. They upload CDA packages through the vendor upload client and read
 * record.xml back to see what the service changed. Job-queue tests seed a patient, doctor and
 * clinic, store a zipped CDA document, queue it over SOAP, run one pass of the job thread and then
 * poll the upload status. Ids and IHIs come from ServiceFixture.NewId, so each test works on its
 * own rows and folders.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Serialization;
using Nehta.VendorLibrary.CDAPackage;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.PCEHR.LocalStore;
using RenleRio.DB;
using RenleRio.Pcehr.Common;
using RenleRio.WebService;
using Xunit;
using MX = Mono.Security.X509;
using Profile = Nehta.VendorLibrary.PCEHR.PCEHRProfile;

namespace RenleRio.Tests
{
    /// <summary>
    /// The My Health Record (PCEHR) operations over SOAP, against the local record store of the NEHTA stand-in
    /// (a folder that the active PCEHR_REPOSITORY row names) with a signing certificate in the machine store.
    /// </summary>
    [Collection("Service")]
    public class PcehrTests
    {
        /// <summary>
        /// The organisation id in every request header and PcehrVO, the HPIO of an inserted
        /// repository row and the clinic's EHEALTHID; assertions compare access grants and document
        /// authors against it.
        /// </summary>
        private const string Hpio = "8003621566684455";
        /// <summary>
        /// Passed as the repository id to every GetDocument call.
        /// </summary>
        private const string PcehrStoreRepositoryId = "2.25.1";   // the repositoryUniqueId of the stand-in's store
        /// <summary>
        /// Shared by all tests and runs; record folders from earlier runs stay behind, and new ones
        /// get fresh names through NewIhi.
        /// </summary>
        private static readonly string Store = Path.Combine(Path.GetTempPath(), "renlerio-pcehr");
        /// <summary>
        /// Lazy, so the machine store is searched, and a certificate made if needed, at most once
        /// per process; the constructor forces it on the first test.
        /// </summary>
        internal static readonly Lazy<X509Certificate2> Certificate = new Lazy<X509Certificate2>(MachineCertificate);
        private readonly ServiceFixture _f;
        private IClinicalWebService Client { get { return _f.Client; } }

        public PcehrTests(ServiceFixture fixture)
        {
            // xUnit builds a new instance for each test, so this setup runs before every test.
            _f = fixture;
            Directory.CreateDirectory(Store);
            // Clinical returns the affected row count; a repository row is inserted only when no
            // active one exists, otherwise the existing active rows are repointed at the store.
            if (_f.Clinical("UPDATE PCEHR_REPOSITORY SET SERVICE_URI = '" + StoreUri + "' WHERE IS_ACTIVE = 'Y'") == 0)
                _f.Clinical("INSERT INTO PCEHR_REPOSITORY (PCEHR_REPOSITORY_ID, DESCRIPTION, IS_ACTIVE, HPIO, SERVICE_URI) VALUES ("
                            + ServiceFixture.NewId() + ", 'My Health Record', 'Y', '" + Hpio + "', '" + StoreUri + "')");
            // The service looks up the site certificate by this serial; rewriting it before each
            // test restores it after the error test sets it to 'ABSENT'.
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET SITE_CERTIFICATE_ID = '" + Certificate.Value.SerialNumber + "'");
        }

        private static string StoreUri { get { return new Uri(Store).AbsoluteUri; } }

        /// <summary>The organisation's certificate with its private key in LocalMachine\My (made once; Mono keeps the key beside the store).</summary>
        private static X509Certificate2 MachineCertificate()
        {
            const string subject = "CN=RenleRio Test Organisation";
            // Runs at most twice: the first pass looks and creates a certificate if none fits, the
            // second looks again and returns whatever it finds, null included, so a failed import
            // cannot loop forever.
            for (int made = 0; ; made++)
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);
                // Only a certificate with its private key and more than seven days left qualifies,
                // so one near expiry leads to a new one being made beside it.
                var found = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, subject, false).Cast<X509Certificate2>()
                    .FirstOrDefault(c => c.HasPrivateKey && c.NotAfter > DateTime.Now.AddDays(7));
                store.Close();
                if (found != null || made > 0) return found;
                // The same 2048-bit key signs the certificate (issuer equals subject, so it is
                // self-signed) and is attached to it as its private key.
                var rsa = new RSACryptoServiceProvider(2048);
                var builder = new MX.X509CertificateBuilder(3)
                {
                    SerialNumber = Guid.NewGuid().ToByteArray().Take(8).ToArray(), IssuerName = subject, SubjectName = subject,
                    NotBefore = DateTime.UtcNow.AddDays(-1), NotAfter = DateTime.UtcNow.AddYears(2), SubjectPublicKey = rsa, Hash = "SHA256"
                };
                // Imported through Mono's own store manager so the X509Store opened on the next
                // pass sees it with its key.
                MX.X509StoreManager.LocalMachine.Personal.Import(new MX.X509Certificate(builder.Sign(rsa)) { RSA = rsa });
            }
        }

        private static PcehrVO Vo(string ihi)
        {
            // HpiiNumber is empty, so UserId alone identifies the user; the error test clears
            // UserId as well to trigger the "undefined" message.
            return new PcehrVO { IhiNumber = ihi, HpiiNumber = "", UserId = "pcehrtest", OrganisationId = Hpio, OrganisationName = "Test Practice" };
        }

        /// <summary>
        /// Always 16 digits while NewId fits in ten: NewId 1234567890 gives 8003601234567890.
        /// </summary>
        private static string NewIhi() { return "800360" + ServiceFixture.NewId().ToString("D10"); }

        private static string NewRecord(LocalRecord record = null)
        {
            // The folder named by the IHI is what the service treats as that person's record; an
            // empty folder is enough for DoesPcehrExist.
            string ihi = NewIhi(), folder = Path.Combine(Store, ihi);
            Directory.CreateDirectory(folder);
            // record.xml is written only when the caller supplies a LocalRecord, e.g. one with an
            // access code.
            if (record != null)
                using (var stream = File.Create(Path.Combine(folder, "record.xml"))) new XmlSerializer(typeof(LocalRecord)).Serialize(stream, record);
            return ihi;
        }

        private static LocalRecord Record(string ihi)
        {
            // Reads back the record.xml the service maintains; throws if the service has not
            // written one.
            using (var stream = File.OpenRead(Path.Combine(Store, ihi, "record.xml"))) return (LocalRecord)new XmlSerializer(typeof(LocalRecord)).Deserialize(stream);
        }

        /// <summary>Uploads a signed CDA package to the record as a clinical system would; returns its document id.</summary>
        private static string Upload(string ihi, string code, string title, string replaces = null, bool signed = true)
        {
            // Used as the CDA id root and returned, so tests can look the upload up in lists,
            // histories and views.
            string id = Guid.NewGuid().ToString();
            // Every upload to one record shares setId "set-" + ihi; versionNumber is 2 when
            // replacing and 1 otherwise, which the GetDocument test checks.
            string cda = "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><id root=\"" + id + "\"/><code code=\"" + code + "\" displayName=\"" + title + "\"/>"
                + "<title>" + title + "</title><effectiveTime value=\"" + DateTime.Now.ToString("yyyyMMddHHmmss") + "\"/><setId root=\"set-" + ihi + "\"/>"
                + "<versionNumber value=\"" + (replaces == null ? 1 : 2) + "\"/><component><structuredBody><component><section><title>Items</title>"
                + "<text>" + title + " item</text></section></component></structuredBody></component></ClinicalDocument>";
            var package = new CDAPackage(new Approver { PersonFamilyName = "Tester" });
            package.CreateRootDocument(Encoding.UTF8.GetBytes(cda));
            var client = new UploadDocumentClient(new Uri(StoreUri + "/uploadDocument"), Certificate.Value, Certificate.Value);
            // A null replaces makes it a plain upload, and an entry UUID makes it a replacement;
            // signed false packages with a null certificate, giving the unsigned package the
            // refusal test needs.
            var request = client.CreateRequestForReplacement(CDAPackageUtility.Create(package, signed ? Certificate.Value : null), "fmt", "Format",
                HealthcareFacilityTypeCodes.GeneralPractice, PracticeSettingTypes.GeneralPracticeMedicalClinicService, replaces);
            var header = new CommonPcehrHeader { IhiNumber = ihi, OrganisationId = Hpio };
            // A null error list means the store accepted the document; any error fails the calling
            // test here.
            Assert.Null(client.UploadDocument(header, request).RegistryErrorList);
            return id;
        }

        private int Patients(string sql)
        {
            // Runs against the patients database, unlike _f.Clinical, and returns the affected row
            // count.
            using (var db = new DatabaseAccess(_f.Port))
            using (var command = db.getPatientsCommand(sql)) return command.ExecuteNonQuery();
        }

        [Fact]
        public void DoesPcehrExistFindsTheRecord()
        {
            var found = Client.DoesPcehrExist(_f.Port, Vo(NewRecord()));
            Assert.Null(found.errorMessage);
            Assert.True(found.response.PCEHRExists);

            // A fresh IHI has no folder, so no record exists.
            Assert.False(Client.DoesPcehrExist(_f.Port, Vo(NewIhi())).response.PCEHRExists);
        }

        [Fact]
        public void GainPcehrAccessWithTheAccessCodeOpensARestrictedRecord()
        {
            string ihi = NewRecord(new LocalRecord { AccessCode = "RAC123" });
            var vo = Vo(ihi);
            vo.AccessType = Profile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType.accessCodeProvided;
            vo.AccessCode = "RAC123";
            var gained = Client.GainPcehrAccess(_f.Port, vo);
            Assert.Null(gained.errorMessage);
            Assert.Equal("PCEHR_SUCCESS", gained.response.code);
            // Gaining access records the organisation's HPIO in the record's AccessGrantedTo.
            Assert.Contains(Hpio, Record(ihi).AccessGrantedTo);
        }

        [Fact]
        public void GetDocumentListListsTheRecordsDocumentsAndFiltersByClass()
        {
            string ihi = NewRecord();
            string summary = Upload(ihi, "60591-5", "Shared Health Summary"), referral = Upload(ihi, "57133-1", "e-Referral");

            var all = Client.GetDocumentList(_f.Port, Vo(ihi));
            Assert.Null(all.errorMessage);
            Assert.Contains(summary, all.response);
            Assert.Contains(referral, all.response);

            // With these criteria the summary is kept and the referral filtered out, as the
            // assertions require.
            var search = Client.GetDocumentListSearch(_f.Port, Vo(ihi), new PcehrSearchCriteria { DocStatus = "0", ClassCode = "0" });
            Assert.Null(search.errorMessage);
            Assert.Contains(summary, search.response);
            Assert.DoesNotContain(referral, search.response);
        }

        [Fact]
        public void GetDocumentReturnsTheVerifiedPackageAsHtml()
        {
            string ihi = NewRecord();
            string id = Upload(ihi, "60591-5", "Shared Health Summary");

            var document = Client.GetDocument(_f.Port, Vo(ihi), id, PcehrStoreRepositoryId);
            Assert.Null(document.errorMessage);
            // The section text Upload writes is "<title> item", so its presence shows the CDA body
            // was rendered to HTML.
            Assert.Contains("Shared Health Summary item", document.response.documentHtml);
            Assert.Equal("set-" + ihi, document.response.documentSetId);
            Assert.Equal("1", document.response.versionNumber);
            Assert.NotEmpty(document.response.documentData);
        }

        [Fact]
        public void GetDocumentRefusesAnUnsignedPackage()
        {
            string ihi = NewRecord();
            string id = Upload(ihi, "60591-5", "Shared Health Summary", signed: false);

            var document = Client.GetDocument(_f.Port, Vo(ihi), id, PcehrStoreRepositoryId);
            // An unsigned package comes back as an error code with empty HTML, not as a SOAP
            // fault.
            Assert.Equal("ZMD_PCHER_0001", document.errorCode);
            Assert.Equal("", document.response.documentHtml);
        }

        [Fact]
        public void AnErrorBeforeTheCallReachesTheCallerAsErrorMessage()
        {
            var vo = Vo(NewRecord());
            // Together with Vo's empty HpiiNumber, this leaves no user identity.
            vo.UserId = "";
            const string undefined = "HPII and User Id undefined";
            Assert.Contains(undefined, Client.GetDocumentHistory(_f.Port, vo, "1.2.3").errorMessage);
            Assert.Contains(undefined, Client.GetPcehrView(_f.Port, vo, new PcehrViewCriteria { FromDate = DateTime.Today, ToDate = DateTime.Today }).errorMessage);

            // Without the organisation's certificate in the machine store the record cannot be asked.
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET SITE_CERTIFICATE_ID = 'ABSENT'");
            // No certificate has serial 'ABSENT'; the next test's constructor restores the real
            // serial.
            var found = Client.DoesPcehrExist(_f.Port, Vo(NewRecord()));
            Assert.Contains("certificate is not provided", found.errorMessage);
            Assert.Null(found.response);
        }

        [Fact]
        public void GetDocumentHistoryListsEveryVersion()
        {
            string ihi = NewRecord();
            string first = Upload(ihi, "60591-5", "Shared Health Summary");
            // The second upload replaces the first by the entry UUID the store recorded for it.
            string second = Upload(ihi, "60591-5", "Shared Health Summary", Record(ihi).Documents[0].EntryUuid);

            // Asking with the newer id must still list both versions.
            var history = Client.GetDocumentHistory(_f.Port, Vo(ihi), second);
            Assert.Null(history.errorMessage);
            Assert.Contains(first, history.response);
            Assert.Contains(second, history.response);
        }

        [Fact]
        public void RemoveDocumentRemovesItAndMarksTheLocalDocumentDeleted()
        {
            string ihi = NewRecord();
            string id = Upload(ihi, "60591-5", "Shared Health Summary");
            int patient = ServiceFixture.NewId();
            // Links a local document to the uploaded one through PCEHR_DOCUMENT_ID with upload
            // status 1.
            _f.Clinical("INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, DOCUMENT_TYPE, PCEHR_UPLOAD_STATUS, PCEHR_DOCUMENT_ID) VALUES ("
                        + patient + ", 1, 'S', 1, '" + id + "')");

            var removed = Client.RemoveDocument(_f.Port, Vo(ihi), id, 1, DocumentEntity.deDocument);
            Assert.Null(removed.errorMessage);
            Assert.Equal("PCEHR_SUCCESS", removed.response.code);
            Assert.Equal("Removed", Record(ihi).Documents.Single().Status);
            // After removal the service sets the local document's upload status to 3.
            Assert.Equal("3", _f.ClinicalValue("SELECT PCEHR_UPLOAD_STATUS AS V FROM CRS_PATIENT_DOCUMENT WHERE PATIENT_ID = " + patient));
        }

        /// <summary>An assisted registration of a new patient with that IHI; returns its id.</summary>
        private int Registration(string ihi)
        {
            int id = ServiceFixture.NewId();
            // The new id serves as both the registration id and the patient id;
            // REGISTRATION_STATUS is left for RegisterPCEHR to set.
            Patients("INSERT INTO PCEHR_ASSISTED_REGISTRATION (ASSISTED_REGISTRATION_ID, PAT_PATIENT_ID, PAT_FAMILY_NAME, PAT_GIVEN_NAME, PAT_INITIAL, PAT_DOB, "
                     + "PAT_GENDER, PAT_MEDICARE, PAT_VETERAN, PAT_IHI, ATSI, REP_PATIENT_ID, REP_FAMILY_NAME, REP_GIVEN_NAME, REP_INITIAL, REP_GENDER, REP_MEDICARE, "
                     + "REP_IHI, REP_PARENTAL_RESPONS_DECLARED, CONSENT_FUTURE_MBS, CONSENT_PAST_MBS, CONSENT_FUTURE_PBS, CONSENT_PAST_PBS, CONSENT_ORGAN_DONOR, "
                     + "CONSENT_CHILD_IMMUNISATION, IDENTITY_VERIFIC_METHOD, IDENTITY_VERIFIC_CODE, IDENTITY_SMS, IDENTITY_EMAIL, REGISTRATION_STAFF_ID, REGISTRATION_DATE) "
                     + "VALUES (" + id + ", " + id + ", 'Citizen', 'Jane', 'J', '1980-05-17', 'F', '', '', '" + ihi + "', 0, 0, '', '', '', '', '', '', 'N', "
                     + "'Y', 'Y', 'Y', 'Y', 'N', 'N', 0, 0, '', '', 'REG1', CURRENT_TIMESTAMP)");
            return id;
        }

        private string RegistrationStatus(int id)
        {
            using (var db = new DatabaseAccess(_f.Port))
                return db.GetStringFromPatient("V", "SELECT REGISTRATION_STATUS AS V FROM PCEHR_ASSISTED_REGISTRATION WHERE ASSISTED_REGISTRATION_ID = " + id);
        }

        [Fact]
        public void RegisterPcehrCreatesTheRecordAndStoresTheStatus()
        {
            string ihi = NewIhi();
            int id = Registration(ihi);
            // The consent form travels base64-encoded; the failure test sends text that is not
            // base64.
            var registered = Client.RegisterPCEHR(_f.Port, id, Convert.ToBase64String(Encoding.UTF8.GetBytes("consent form")));
            Assert.Null(registered.errorMessage);
            Assert.Equal(ihi, registered.response.ihiNumber);
            Assert.True(File.Exists(Path.Combine(Store, ihi, "registration.xml")));
            // "0" after a successful registration; the failure test expects "1".
            Assert.Equal("0", RegistrationStatus(id));
        }

        private static int CertificateCallbacks()
        {
            var callbacks = System.Net.ServicePointManager.ServerCertificateValidationCallback;
            // Counts only handlers whose method is named ValidateServiceCertificate, so other
            // code's callbacks do not count; no callback at all counts as 0.
            return callbacks == null ? 0 : callbacks.GetInvocationList().Count(c => c.Method.Name == "ValidateServiceCertificate");
        }

        /// <summary>The service's own workers may hold the callback for a moment; a leaked one stays.</summary>
        private static int CertificateCallbacksSettled(int expected)
        {
            // Polls up to 20 times at 250 ms (about 5 s), then returns the actual count so the
            // caller's assertion shows a callback that stayed.
            for (int i = 0; i < 20 && CertificateCallbacks() != expected; i++) System.Threading.Thread.Sleep(250);
            return CertificateCallbacks();
        }

        [Fact]
        public void ARequestThatCannotBeBuiltLeavesNoCertificateCallbackAndFailsTheRegistration()
        {
            int before = CertificateCallbacks();
            // ClassCode "x" stops the request from being built, which reaches the client as a
            // FaultException; the callback count must return to its earlier value.
            Assert.Throws<System.ServiceModel.FaultException>(() => Client.GetDocumentListSearch(_f.Port, Vo(NewRecord()), new PcehrSearchCriteria { DocStatus = "0", ClassCode = "x" }));
            Assert.Equal(before, CertificateCallbacksSettled(before));

            int id = Registration(NewIhi());
            // "not base64!" cannot be decoded, so registration fails with a message and status
            // "1".
            Assert.NotNull(Client.RegisterPCEHR(_f.Port, id, "not base64!").errorMessage);
            Assert.Equal("1", RegistrationStatus(id));
            Assert.Equal(before, CertificateCallbacksSettled(before));
        }

        [Fact]
        public void GetPcehrViewShowsThePrescriptionAndDispenseRecordsAsHtml()
        {
            string ihi = NewRecord();
            Upload(ihi, "57833-6", "Prescription Record");
            Upload(ihi, "60591-5", "Shared Health Summary");

            // The window from yesterday to tomorrow covers today's uploads; only the prescription
            // record may appear in the view.
            var view = Client.GetPcehrView(_f.Port, Vo(ihi), new PcehrViewCriteria { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), ViewType = 0 });
            Assert.Null(view.errorMessage);
            Assert.Contains("Prescription Record item", view.response);
            Assert.DoesNotContain("Shared Health Summary", view.response);
        }

        private sealed class Jobs : JobThread
        {
            /// <summary>
            /// Exposes one synchronous pass of the job loop so the test can run the queue itself.
            /// </summary>
            public void Pass() { EventWork(); }
        }

        [Fact]
        public void JobQueueUploadsAQueuedDocumentToTheRecordAndMarksItUploaded()
        {
            int id = ServiceFixture.NewId();
            // One id names the patient, the doctor "D" + id and the clinic "C" + id.
            string ihi = JobPatient(id);
            // Set id 0 and version 0 mark a standalone document with no earlier version.
            string uploaded = QueueAndRunUpload(id, 1, 0, 0);

            var entry = Record(ihi).Documents.Single();
            Assert.Equal(uploaded, entry.DocumentId);
            Assert.StartsWith("2.25.", entry.DocumentId);
            Assert.Equal(Hpio, entry.AuthorOrganisation);
            Assert.Equal("Shared Health Summary of Zoë", entry.Title);
        }

        [Fact]
        public void JobQueueUploadsANewVersionAsTheReplacementOfTheLastUploadedOne()
        {
            int id = ServiceFixture.NewId();
            string ihi = JobPatient(id);
            // Both documents are in set id with versions 1 and 2, so the second upload replaces
            // the first.
            string first = QueueAndRunUpload(id, 1, id, 1), second = QueueAndRunUpload(id, 2, id, 2);

            var documents = Record(ihi).Documents;
            Assert.Equal("Deprecated", documents.Single(d => d.DocumentId == first).Status);
            Assert.Equal("Approved", documents.Single(d => d.DocumentId == second).Status);
            // A replacement stays in the same lineage as the document it replaced.
            Assert.Equal(documents[0].Lineage, documents[1].Lineage);
        }

        /// <summary>A patient with a record (returns its IHI), the doctor and a clinic with its own HPI-O; the practice's organisation codes.</summary>
        private string JobPatient(int id)
        {
            string ihi = NewRecord();
            // EHEALTHID holds the IHI, tying the patient row to its record folder.
            Patients("INSERT INTO PATIENTS (PATIENT_ID, GIVEN_NAME, FAMILY_NAME, GENDER, EHEALTHID) VALUES (" + id + ", 'Ann', 'Pat" + id + "', 'F', '" + ihi + "')");
            Patients("INSERT INTO TREATING_DOCTORS (DOCTOR_CODE, TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID) VALUES ('D" + id + "', 'Dr', 'Tom', 'Doc', '8003619900015717')");
            Patients("INSERT INTO CLINICS (CLINIC_CODE, CLINIC_NAME, EHEALTHID, CLINIC_CERTIFICATE_ID) VALUES ('C" + id + "', 'Test Clinic', '" + Hpio + "', '')");
            Patients("UPDATE PRACTICE SET ORGANISATION_TYPE = '8511', ORGANISATION_SERVICE = '8511'");
            // UPDATE OR INSERT keeps a single 'S' row however many tests run.
            _f.Clinical("UPDATE OR INSERT INTO CRS_DOCUMENT_TYPE (DOCUMENT_TYPE, DOCUMENT_NAME, DOCUMENT_CODE) VALUES ('S', 'Shared Health Summary', '60591-5')");
            return ihi;
        }

        /// <summary>
        /// Saves a document (its CDA zip as the builders leave it), queues it for the PCEHR over SOAP, runs the job queue once with the
        /// CRS stand-in serving the blob, checks the document is marked uploaded and returns the PCEHR document id stored with it.
        /// </summary>
        private string QueueAndRunUpload(int id, int documentId, int setId, int version)
        {
            // The title's ë checks that non-ASCII text reaches the record unchanged.
            string cda = "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><id root=\"" + Guid.NewGuid() + "\" /><code code=\"60591-5\" displayName=\"Shared Health Summary\"/>"
                         + "<title>Shared Health Summary of Zoë</title><effectiveTime value=\"" + DateTime.Now.ToString("yyyyMMddHHmmss") + "\"/></ClinicalDocument>";
            var zip = new MemoryStream();
            // leaveOpen keeps the MemoryStream usable after the archive is disposed, which writes
            // the zip's central directory before ToArray.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("cda.xml").Open())) writer.Write(cda);
            using (var db = new DatabaseAccess(_f.Port))
            using (var command = db.getClinicalCommand("INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, DOCUMENT_TYPE, DOCUMENT_SET_ID, VERSION_NUMBER, DOCUMENT_BLOB) VALUES ("
                                                       + id + ", " + documentId + ", 'S', " + setId + ", " + version + ", @b)"))
            {
                var blob = command.CreateParameter();
                blob.ParameterName = "@b";
                // The zip bytes go in as a parameter, not as text in the SQL.
                blob.Value = zip.ToArray();
                command.Parameters.Add(blob);
                command.ExecuteNonQuery();
            }
            // The active repository's id as text, passed as RepositoryIds when queuing.
            string repository = _f.ClinicalValue("SELECT FIRST 1 CAST(PCEHR_REPOSITORY_ID AS VARCHAR(12)) AS V FROM PCEHR_REPOSITORY WHERE IS_ACTIVE = 'Y'");
            string where = " FROM CRS_PATIENT_DOCUMENT WHERE PATIENT_ID = " + id + " AND DOCUMENT_ID = " + documentId;

            // Disposed only after the polling, so the blob is served for the whole upload,
            // whichever worker runs it.
            using (new CrsAppServerStandIn(_f.Port))
            {
                var queued = Client.QueueCDADocument(new CommonCdaParams { ServerPort = _f.Port, PatientId = id, DocumentId = documentId, RepositoryIds = repository }, "D" + id, "S" + id, "C" + id);
                // An empty ErrorMessage means the document was queued.
                Assert.Equal("", queued.ErrorMessage);
                var jobs = new Jobs();
                // Close runs even if the pass throws.
                try { jobs.Pass(); } finally { jobs.Close(); }
                // The service's own job worker may have claimed the job first; it ends the same way.
                for (int i = 0; i < 60 && _f.ClinicalValue("SELECT CAST(PCEHR_UPLOAD_STATUS AS VARCHAR(4)) AS V" + where) != "1"; i++) System.Threading.Thread.Sleep(500);
                Assert.Equal("1", _f.ClinicalValue("SELECT CAST(PCEHR_UPLOAD_STATUS AS VARCHAR(4)) AS V" + where));
            }
            // The store's document id that the service saved with the local document once it was
            // uploaded.
            return _f.ClinicalValue("SELECT PCEHR_DOCUMENT_ID AS V" + where);
        }
    }
}
