/*
 * Integration tests that queue documents through the web service, run one pass of the job queue
 * and read back the HL7 file it writes. Recipient seeds a patient, doctor and address-book
 * recipient under a fresh id and points every send folder of the site options at a temp folder.
 * Deliver starts the CRS application server process, queues the document, runs a pass, waits for
 * job status 2 and finds the file by the message id in the tracking row. Blobs go in through Blob
 * as a parameter so binary content is stored unaltered. One test instead calls GetOutboxContent
 * directly to check a referral job's document type.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RenleRio.DB;
using RenleRio.WebService;
using Renmera.Common;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// The job queue's file jobs: a queued document is fetched from the CRS application server
    /// (the stand-in) and written as an HL7 file to the provider folder of CRS_SITE_OPTIONS.
    /// </summary>
    [Collection("Service")]
    public class JobQueueFileTests
    {
        private readonly ServiceFixture _f;

        public JobQueueFileTests(ServiceFixture fixture)
        {
            _f = fixture;
        }

        private sealed class Jobs : JobThread
        {
            /// <summary>
            /// Exposes the protected EventWork so one queue pass runs on the test's thread.
            /// </summary>
            public void Pass() { EventWork(); }
        }

        [Fact]
        public void QueuedCdaDocumentGoesToALegacyRecipientAsAnMdmFile()
        {
            int id = ServiceFixture.NewId();
            // Transport 0 gives a legacy recipient, which the checks below expect to receive an
            // MDM T02 message.
            string folder = Recipient(id, 0);
            // UPDATE OR INSERT lets tests sharing the database write the same type row without a
            // key clash.
            _f.Clinical("UPDATE OR INSERT INTO CRS_DOCUMENT_TYPE (DOCUMENT_TYPE, DOCUMENT_NAME, DOCUMENT_CODE) VALUES ('S', 'Shared Health Summary', '60591-5')");
            // The blob is a zip holding one CDA document with a new GUID as its id.
            Blob("INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, DOCUMENT_TYPE, DOCUMENT_BLOB) VALUES (" + id + ", 1, 'S', @b)",
                Zip("cda.xml", "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><id root=\"" + Guid.NewGuid() + "\" /></ClinicalDocument>"));

            // Patient documents use document id 1; the referral tests pass the referral id
            // instead.
            string hl7 = Deliver(id, false, 1, folder);
            Assert.Contains("MDM^T02", hl7);
            Assert.Contains("Pat" + id, hl7);
            // The zip travels under the fixed name written in TXA.
            Assert.Contains("PACKAGE.ZIP", hl7);
        }

        [Fact]
        public void QueuedReferralGoesToAnElectronicRecipientAsAnHl7RefFile()
        {
            int id = ServiceFixture.NewId();
            // Transport 1 gives an electronic recipient, which the checks below expect to receive
            // a REF I12 message.
            string folder = Recipient(id, 1);
            _f.Clinical("UPDATE OR INSERT INTO CRS_DOCUMENT_TYPE (DOCUMENT_TYPE, DOCUMENT_NAME, DOCUMENT_CODE) VALUES ('R', 'Referral', '57133-1')");
            _f.Clinical("INSERT INTO CRS_REFERRAL (REFERRAL_ID, SUBJECT) VALUES (" + id + ", 'Knee pain')");
            Blob("INSERT INTO CRS_REF_DOCUMENT (REFERRAL_ID, DOCUMENT_BLOB_TYPE, DOCUMENT_BLOB) VALUES (" + id + ", 'RTF', @b)",
                Encoding.UTF8.GetBytes("{\\rtf1 Please see Pat" + id + ".}"));

            string hl7 = Deliver(id, true, id, folder);
            Assert.Contains("REF^I12", hl7);
            // The referral subject appears prefixed with "Letter - ", and the text of the RTF body
            // appears in the message.
            Assert.Contains("Letter - Knee pain", hl7);
            Assert.Contains("Please see Pat" + id, hl7);
        }

        [Fact]
        public void PdfReferralAndLetterReachAPdfRecipientWithTheirBytesUnchanged()
        {
            // A PDF's second line holds bytes above 0x7F, as PDFs do.
            byte[] pdf = Encoding.GetEncoding("ISO-8859-1").GetBytes("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n%%EOF\n");
            // A referral and a patient letter are each delivered with the same PDF bytes.
            foreach (bool isReferral in new[] { true, false })
            {
                int id = ServiceFixture.NewId();
                // The result-format pair set to 1 makes this a PDF recipient, the flag
                // HL7ObservationResultsFormat reads.
                string folder = Recipient(id, 1, "HL7_OBSERVATION_RESULT_FORMAT=1");
                if (isReferral) _f.Clinical("INSERT INTO CRS_REFERRAL (REFERRAL_ID, SUBJECT) VALUES (" + id + ", 'Knee pain')");
                Blob(isReferral ? "INSERT INTO CRS_REF_DOCUMENT (REFERRAL_ID, DOCUMENT_BLOB_TYPE, DOCUMENT_PDF_BLOB) VALUES (" + id + ", 'PDF', @b)"
                    : "INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, DOCUMENT_TYPE, DOCUMENT_DESCRIPTION, DOCUMENT_PDF_BLOB) VALUES (" + id + ", 1, 'L', 'Results', @b)", pdf);

                // Splitting on both CR and LF finds the OBX line whichever line break the file
                // uses.
                string obx = Array.Find(Deliver(id, isReferral, isReferral ? id : 1, folder).Split('\r', '\n'), l => l.StartsWith("OBX|"));
                // The fifth component of OBX-5 is the base64 data; decoding it must give back the
                // exact bytes, so any text re-encoding of the PDF would fail here.
                Assert.Equal(pdf, Convert.FromBase64String(obx.Split('|')[5].Split('^')[4]));
            }
        }

        [Fact]
        public void ReferralJobTakesItsDocumentTypeFromTheReferralTypeRow()
        {
            // The referral type ('R' in CRS_DOCUMENT_TYPE) names a referral's document when it is
            // uploaded; the join once tested the patient document's alias, so referrals had none.
            int id = ServiceFixture.NewId();
            _f.Clinical("UPDATE OR INSERT INTO CRS_DOCUMENT_TYPE (DOCUMENT_TYPE, DOCUMENT_NAME, DOCUMENT_CODE) VALUES ('R', 'Referral', '57133-1')");
            _f.Clinical("INSERT INTO CRS_REF_DOCUMENT (REFERRAL_ID, DOCUMENT_BLOB_TYPE) VALUES (" + id + ", 'ZCDA')");
            // The outbox row's id is "R" plus the test id and links the patient and the referral.
            _f.Clinical("INSERT INTO OUTBOX_CONTENT (OUTBOX_CONTENT_ID, PATIENT_ID, REFERRAL_ID, FROM_DOCTOR_CODE, FROM_STAFF_CODE, FROM_CLINIC_CODE, PCEHR_USERNAME) " +
                        "VALUES ('R" + id + "', " + id + ", " + id + ", 'D', 'S', 'C', '')");

            var job = new JobDetails(id, 3, JobType.SendDocument) { OutboxContentId = "R" + id };
            // Reads through the first configured session directly, not through the web service.
            using (var db = new JobDatabaseAccess(DatabaseSessionHandler.GetSessions()[0]))
                db.GetOutboxContent(job.OutboxContentId, ref job);
            // A ZCDA referral blob resolves to a CDA e-referral, and the type name and code come
            // from the 'R' row inserted above.
            Assert.Equal(MessageType.CDAeReferral, job.MessageType);
            Assert.Equal("Referral", job.DocumentFormat.DocumentTypeName);
            Assert.Equal("57133-1", job.DocumentFormat.DocumentTypeCode);
        }

        /// <summary>
        /// A patient, its doctor and an address-book recipient (legacy transport, electronic, Argus
        /// provider); the site's send folders point at a fresh temp folder, which is returned.
        /// </summary>
        private string Recipient(int id, int esendTransport, string nameValuePairs = "")
        {
            // The id in the folder name gives each test its own folder.
            string folder = Path.Combine(Path.GetTempPath(), "renlerio-hl7-" + id);
            using (var db = new DatabaseAccess(_f.Port))
            {
                // The id serves as key and as postcode in every row, so each call's rows are
                // distinct from other tests'.
                db.PatientsExecSql("INSERT INTO POSTCODES (POSTCODE, STATE) VALUES ('" + id + "', 'VIC')");
                db.PatientsExecSql("INSERT INTO PATIENTS (PATIENT_ID, GIVEN_NAME, FAMILY_NAME, GENDER, EHEALTHID, HOME_ADDRESS_LINE_1, HOME_ADDRESS_LINE_2, HOME_SUBURB_TOWN, HOME_POSTCODE, " +
                    "HOME_PHONE, WORK_PHONE, MOBILE_PHONE, EMAIL_ADDRESS, MEDICARE_NUMBER) VALUES (" + id + ", 'Ann', 'Pat" + id + "', 'F', '', '1 Main St', '', 'Melbourne', '" + id + "', '', '', '', '', '')");
                db.PatientsExecSql("INSERT INTO TREATING_DOCTORS (DOCTOR_CODE, TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID, HOME_ADDRESS_LINE_1, HOME_ADDRESS_LINE_2, HOME_SUBURB_TOWN, HOME_POSTCODE) " +
                    "VALUES ('D" + id + "', 'Dr', 'Tom', 'Doc', '8003619900015717', '2 High St', '', 'Melbourne', '" + id + "')");
                db.PatientsExecSql("INSERT INTO TREATING_DOCTOR_LOCATIONS (DOCTOR_CODE, CLINIC_CODE, PROVIDER_NUMBER) VALUES ('D" + id + "', 'C" + id + "', '2426621B')");
                db.PatientsExecSql("INSERT INTO REFERRAL_DOCTORS (REFERRAL_DOCTOR_ID, TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID, POSTCODE) VALUES (" + id + ", 'Dr', 'Rita', 'Ref', '', '" + id + "')");
                // A main location delivered electronically, with the given transport and
                // name-value pairs, which decide the message type and result format checked later.
                db.PatientsExecSql("INSERT INTO REFERRAL_DOCTOR_LOCATIONS (REFERRAL_DOCTOR_ID, LOCATION_ID, ORGANISATION_NAME, WORK_ADDRESS_LINE_1, WORK_ADDRESS_LINE_2, WORK_SUBURB_TOWN, POSTCODE, " +
                    "EHEALTHID, PROVIDER_NUMBER, MAIN_LOCATION, TRANSPORT_TYPE, ESEND_TYPE, ESEND_TRANSPORT, DELIVERY_METHOD, NAME_VALUE_PAIRS) " +
                    "VALUES (" + id + ", 1, 'Specialist Rooms', '3 Low St', '', 'Melbourne', '" + id + "', '', '2426622C', 'Y', 0, 'Argus', " + esendTransport + ", 'E', '" + nameValuePairs + "')");
            }
            // Every send-path column gets the temp folder and every FROM column a sender name, so
            // the file lands in that folder whichever provider path the job uses.
            string paths = "ARGUS_ESEND_FROM, ARGUS_SEND_PATH, ESEND_FROM, ESEND_PATH, HEALTHLINK_ESEND_FROM, HEALTHLINK_SEND_PATH, OTHER_E_PROV3_ESEND_PATH, OTHER_E_PROV3_FROM, " +
                           "OTHER_E_PROV4_ESEND_PATH, OTHER_E_PROV4_FROM, OTHER_E_PROV5_ESEND_PATH, OTHER_E_PROV5_FROM";
            // Also clears the site certificate id; each trimmed column name is paired with its
            // value and the pairs are joined into one SET list.
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET SITE_CERTIFICATE_ID = '', " + string.Join(", ", Array.ConvertAll(paths.Split(','),
                c => c.Trim() + " = '" + (c.Contains("FROM") ? "renlerio" : folder) + "'")));
            return folder;
        }

        /// <summary>
        /// Queues the document over SOAP as the program does, runs the job queue once with the CRS
        /// stand-in serving the blob, and returns the HL7 file named by the tracking row's message id.
        /// </summary>
        private string Deliver(int id, bool isReferral, int documentId, string folder)
        {
            // The CRS application server process serves the document blob only while this using
            // block lasts.
            using (new CrsAppServerStandIn(_f.Port))
            {
                var queued = _f.Client.QueueCDADocument(new CommonCdaParams
                {
                    ServerPort = _f.Port, PatientId = id, DocumentId = documentId, isReferral = isReferral,
                    RecipientIds = id.ToString(), RecipientLocations = "1"
                }, "D" + id, "S" + id, "C" + id);
                // An empty ErrorMessage means queueing succeeded.
                Assert.Equal("", queued.ErrorMessage);

                var jobs = new Jobs();
                // Close in finally so the pass's thread is ended even if the pass throws.
                try { jobs.Pass(); } finally { jobs.Close(); }

                string status = "SELECT J.JOB_STATUS_ID AS V FROM JOB J JOIN JOB_OUTBOX_CONTENT JO ON J.JOB_ID = JO.JOB_ID " +
                                "JOIN OUTBOX_CONTENT O ON O.OUTBOX_CONTENT_ID = JO.OUTBOX_CONTENT_ID WHERE O.PATIENT_ID = " + id;
                // The service's own job worker may have claimed the job first; it ends the same way.
                for (int i = 0; i < 60 && _f.ClinicalValue(status) != "2"; i++) Thread.Sleep(500);
                // Fails unless the job reached status 2 within the 30 s of polling above.
                Assert.Equal("2", _f.ClinicalValue(status));
            }
            // The tracking row for this recipient with SENT set gives the message id that names
            // the file.
            string messageId = _f.ClinicalValue("SELECT T.OUTBOX_MESSAGE_ID AS V FROM OUTBOX_TRACKING T JOIN OUTBOX_CONTENT O ON O.OUTBOX_CONTENT_ID = T.OUTBOX_CONTENT_ID " +
                                                "WHERE O.PATIENT_ID = " + id + " AND T.SENT IS NOT NULL AND T.ADDRESSBOOK_ID = " + id);
            Assert.NotEqual("", messageId);
            // The file is read as messageId.hl7 in the provider folder.
            return File.ReadAllText(Path.Combine(folder, messageId + ".hl7"));
        }

        private void Blob(string sql, byte[] data)
        {
            using (var db = new DatabaseAccess(_f.Port))
            using (var cmd = db.getClinicalCommand(sql))
            {
                // Passing the bytes as a parameter rather than as SQL text keeps binary content,
                // such as the PDF's high bytes, intact.
                var p = cmd.CreateParameter();
                p.ParameterName = "@b";
                p.Value = data;
                cmd.Parameters.Add(p);
                cmd.ExecuteNonQuery();
            }
        }

        private static byte[] Zip(string name, string text)
        {
            var stream = new MemoryStream();
            // leaveOpen true keeps the MemoryStream usable after the archive is disposed, which is
            // when its central directory is written, so ToArray must follow the using.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                writer.Write(text);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Runs the CRS application server stand-in (stubs/CrsAppServer) on a practice's ServerPort,
    /// reading the sessions from the tests' own officeapp_srv.ini, until disposed.
    /// </summary>
    public sealed class CrsAppServerStandIn : IDisposable
    {
        private readonly Process _process;

        public CrsAppServerStandIn(int port)
        {
            string exe = Path.Combine(ServiceFixture.RepoRoot(), "stubs", "CrsAppServer", "bin", "Debug", "net48", "CrsAppServer.exe");
            // Arguments are the port and the quoted ini path, so a path with spaces stays one
            // argument.
            _process = ServiceFixture.Mono(exe, port + " \"" + Utils.GetOfficeAppServerIni() + "\"");
            // The constructor returns only after WaitForPort, so callers queue work no earlier
            // than that.
            ServiceFixture.WaitForPort(port);
        }

        public void Dispose()
        {
            // Kills only if still running, then waits for exit so the process is gone before the
            // next test starts another.
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
