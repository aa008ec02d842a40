using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RenleRio.DB;
using RenleRio.Messaging;
using RenleRio.Messaging.Argus;
using RenleRio.WebService;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// The Argus stand-in (stubs/Argus) as a process on a port of its own, with an address book of four
    /// services: this practice (the user's own entry), a second practice login's own entry, a recipient
    /// that takes eReferrals and GP messages, and one that takes eReferrals and acknowledges them negatively.
    /// The site options of the practice point at it.
    /// </summary>
    public sealed class ArgusStubFixture : IDisposable
    {
        /// <summary>
        /// The practice logs in as User and its own entry AB-OWN carries OwnHpio. RecipientHpio
        /// belongs to AB-REC, the entry that lists interactions.
        /// </summary>
        public const string User = "renlerio", Password = "secret", OwnHpio = "8003620000000029", RecipientHpio = "8003620000000011";
        /// <summary>A second practice login whose own entry no other test publishes to.</summary>
        public const string Publisher = "publisher", PublisherHpio = "8003620000000037";
        private readonly Process _process;

        public ArgusStubFixture()
        {
            string book = Path.GetTempFileName();
            File.WriteAllText(book, "<argus><user name='" + User + "' password='" + Password + "' addressbookid='AB-OWN'/><user name='" + Publisher +
                "' password='" + Password + "' addressbookid='AB-PUB'/><services>" + Service("AB-OWN", OwnHpio) + Service("AB-PUB", PublisherHpio) +
                Service("AB-REC", RecipientHpio, MessagingServiceCategory.Hl7MdmCdaEreferral, "GP General Practice") +
                Service("AB-NAK", "8003620000000045", MessagingServiceCategory.Hl7MdmCdaEreferral).Replace("<service>", "<service nack='true'>") + "</services></argus>");
            // The port comes from FreePort, so parallel fixtures and the service under test do not
            // clash.
            Root = "http://localhost:" + ServiceFixture.FreePort();
            Url = Root + "/ArgusWebServiceAPI/ArgusWebServiceAPI";
            _process = Start("mono", "\"" + Path.Combine(ServiceFixture.RepoRoot(), "stubs", "Argus", "bin", "Debug", "net48", "ArgusStub.exe") +
                "\" " + Url + " --data " + book, null, "listening");
        }

        /// <summary>ARGUS_SMD_URI: the address without the service path.</summary>
        public string Root { get; private set; }

        public string Url { get; private set; }

        /// <summary>
        /// Builds one service element with a single HPI-O identifier and one interaction per
        /// category. For example, Service("AB-OWN", OwnHpio) has no categories, so the interactions
        /// element is left out entirely rather than written empty.
        /// </summary>
        private static string Service(string key, string hpio, params string[] categories)
        {
            return "<service><service_foreign_key>" + key + "</service_foreign_key><service_servicename>Clinic " + key + "</service_servicename>" +
                   "<serviceidentifiers><serviceidentifier><svc_identifier_type>HPI-O</svc_identifier_type><svc_identifier_value>" + hpio +
                   "</svc_identifier_value>" + (categories.Length == 0 ? "" : "<interactions>" + string.Concat(Array.ConvertAll(categories, c =>
                   "<interaction><interaction_service_category>" + c + "</interaction_service_category></interaction>")) + "</interactions>") +
                   "</serviceidentifier></serviceidentifiers></service>";
        }


        /// <summary>Starts a server process, collects its output in <paramref name="output"/> and waits for the line that says it is ready.</summary>
        public static Process Start(string file, string args, StringBuilder output, string ready)
        {
            // Set by whichever reader thread first sees the ready text, on stdout or stderr.
            var started = new ManualResetEvent(false);
            var p = new Process { StartInfo = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            p.Start();
            // Read on threads of their own: Mono's asynchronous output events deliver only the first line.
            foreach (var reader in new[] { p.StandardOutput, p.StandardError })
                new Thread(() =>
                {
                    // The loop ends when the process closes the stream. The threads are background
                    // threads, so they never keep the test run alive.
                    for (string line; (line = reader.ReadLine()) != null; )
                    {
                        // Both reader threads append, and the test reads the same builder (see
                        // mailText), so every access locks it.
                        if (output != null) lock (output) output.AppendLine(line);
                        if (ready != null && line.Contains(ready)) started.Set();
                    }
                }) { IsBackground = true }.Start();
            // With ready null, as for the SMTP server, this returns at once and the caller must
            // wait some other way. Otherwise the test fails if the ready line has not appeared
            // within 60 seconds.
            Assert.True(ready == null || started.WaitOne(60000), file + " " + args + " did not start");
            return p;
        }

        public void Dispose()
        {
            _process.Kill();
            _process.Dispose();
        }
    }

    /// <summary>
    /// The Argus secure-messaging jobs through the running service and its workers, against the Argus stand-in.
    /// </summary>
    [Collection("Service")]
    public class ArgusJobTests : IClassFixture<ArgusStubFixture>
    {
        private readonly ServiceFixture _f;
        private readonly ArgusStubFixture _a;
        /// <summary>
        /// A minimal HL7 v2.3.1 REF^I12 message with MSH and PID segments, used as the payload of
        /// every message these tests queue.
        /// </summary>
        private const string Hl7 = "MSH|^~\\&|RENLERIO|PRACTICE|||20260101||REF^I12|1|P|2.3.1\nPID|1||123||Citizen^Jane\n";

        public ArgusJobTests(ServiceFixture fixture, ArgusStubFixture argus)
        {
            _f = fixture;
            _a = argus;
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET ARGUS_SMD_ACTIVE = 'Y', ARGUS_SMD_URI = '" + _a.Root + "', ARGUS_SMD_USERNAME = '" +
                        ArgusStubFixture.User + "', ARGUS_SMD_PASSWORD = '" + ArgusStubFixture.Password + "', HEALTHLINK_SMD_ACTIVE = 'N'");
        }

        private IClinicalWebService Client { get { return _f.Client; } }

        private ArgusWrapper Argus() { return new ArgusWrapper(ArgusStubFixture.User, ArgusStubFixture.Password, _a.Url); }

        /// <summary>
        /// AB-REC is the only entry with RecipientHpio. "Radiology" is not one of its interaction
        /// categories, so no id comes back, and the error message names the category.
        /// </summary>
        [Fact]
        public void AddressBookIdIsFoundByHpiOAndByHpiOWithServiceCategory()
        {
            Assert.Equal("AB-REC", Client.GetArgusAddressBookIdByHpiO(_f.Port, ArgusStubFixture.RecipientHpio).AddressBookId);
            var found = Client.GetArgusAddressBookIdByHpiOAndServiceCategory(_f.Port, ArgusStubFixture.RecipientHpio, "hl7Mdm");
            Assert.Equal("AB-REC", found.AddressBookId);
            Assert.Null(found.ErrorMessage);
            var missing = Client.GetArgusAddressBookIdByHpiOAndServiceCategory(_f.Port, ArgusStubFixture.RecipientHpio, "Radiology");
            Assert.Null(missing.AddressBookId);
            Assert.Contains("does not support ServiceCategory 'Radiology'", missing.ErrorMessage);
        }

        /// <summary>
        /// AB-REC's interactions list only the eReferral category and "GP General Practice".
        /// </summary>
        [Fact]
        public void HpiOSupportsOnlyTheServiceCategoriesOfItsInteractions()
        {
            Assert.True(Client.HpiOSupportsServiceCategory(_f.Port, ArgusStubFixture.RecipientHpio, MessagingServiceCategory.Hl7MdmCdaEreferral));
            Assert.False(Client.HpiOSupportsServiceCategory(_f.Port, ArgusStubFixture.RecipientHpio, "Radiology"));
        }

        /// <summary>
        /// Argus answers no for "Radiology" (see the test above), yet the result is true with
        /// HealthLink active, both with Argus active and with it off. The finally block restores
        /// both flags, because the constructor's settings and the other tests expect HealthLink
        /// off.
        /// </summary>
        [Fact]
        public void HpiOSupportsServiceCategoryFallsBackToHealthlinkWhenArgusCannotAnswer()
        {
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET HEALTHLINK_SMD_ACTIVE = 'Y'");
            try
            {
                Assert.True(Client.HpiOSupportsServiceCategory(_f.Port, ArgusStubFixture.RecipientHpio, "Radiology"));
                _f.Clinical("UPDATE CRS_SITE_OPTIONS SET ARGUS_SMD_ACTIVE = 'N'");
                Assert.True(Client.HpiOSupportsServiceCategory(_f.Port, ArgusStubFixture.RecipientHpio, "Radiology"));
            }
            finally { _f.Clinical("UPDATE CRS_SITE_OPTIONS SET HEALTHLINK_SMD_ACTIVE = 'N', ARGUS_SMD_ACTIVE = 'Y'"); }
        }

        /// <summary>
        /// The recipient is given in ISO form: the OID root 1.2.36.1.2001.1003.0, a dot, the HPI-O,
        /// then "^^^^^ISO". The service must take the HPI-O out of this to reach AB-REC. With no
        /// send/receive run, the message stays UNDELIVERED.
        /// </summary>
        [Fact]
        public void Hl7DocumentQueuedByIsoHpiOReachesArgus()
        {
            var sent = Client.QueueHL7DocumentByHpiO(_f.Port, "1.2.36.1.2001.1003.0." + ArgusStubFixture.RecipientHpio + "^^^^^ISO",
                ArgusStubFixture.OwnHpio, MessagingServiceCategory.Hl7MdmCdaEreferral, Hl7);
            Assert.Null(sent.ErrorMessage);
            Assert.NotEmpty(sent.TrackingId);
            using (var argus = Argus())
                Assert.Equal(ArgusStatus.UNDELIVERED, argus.GetMessageStatus(sent.MessageId)[0].MessageStatus);
        }

        /// <summary>
        /// "GP %" matches AB-REC's "GP General Practice" category. InvokeSendReceive returns an
        /// empty string when it succeeds, after which the message is DELIVERED.
        /// </summary>
        [Fact]
        public void ServiceCategoryWithAWildcardFindsTheRecipientAndIsDelivered()
        {
            var sent = Client.QueueHL7DocumentByHpiO(_f.Port, ArgusStubFixture.RecipientHpio, ArgusStubFixture.OwnHpio, "GP %", Hl7);
            Assert.Null(sent.ErrorMessage);
            using (var argus = Argus())
            {
                Assert.Equal("", argus.InvokeSendReceive());
                Assert.Equal(ArgusStatus.DELIVERED, argus.GetMessageStatus(sent.MessageId)[0].MessageStatus);
            }
        }

        [Fact]
        public void InvokeSendReceiveDeliversQueuedMessages()
        {
            string id;
            using (var argus = Argus()) id = argus.QueueHL7DocumentByAddressBookId("AB-REC", "AB-OWN", MessagingServiceCategory.Hl7MdmCdaEreferral, Hl7).MessageId;

            Assert.Equal("", Client.InvokeSendReceive(ArgusStubFixture.User, ArgusStubFixture.Password, _a.Url));
            using (var argus = Argus())
                Assert.Equal(ArgusStatus.DELIVERED, argus.GetMessageStatus(id)[0].MessageStatus);
        }

        /// <summary>
        /// AB-PUB starts with no interactions, and no other test publishes to it, so the first
        /// check holds whatever order the tests run in. Switching ARGUS_SMD_USERNAME to the
        /// publisher login makes PublishAllDatabases register the categories under that login's own
        /// entry.
        /// </summary>
        [Fact]
        public void CapabilityPublishingRegistersTheProductsServiceCategoriesAtArgus()
        {
            string ack = MessagingServiceCategory.Hl7SecureMessageAcknowledgement;
            Assert.False(Client.HpiOSupportsServiceCategory(_f.Port, ArgusStubFixture.PublisherHpio, ack));
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET ARGUS_SMD_USERNAME = '" + ArgusStubFixture.Publisher + "'");
            new MessagingCapabilities().PublishAllDatabases();
            Assert.True(Client.HpiOSupportsServiceCategory(_f.Port, ArgusStubFixture.PublisherHpio, ack));
            Assert.True(Client.HpiOSupportsServiceCategory(_f.Port, ArgusStubFixture.PublisherHpio, MessagingServiceCategory.Hl7MdmCdaDischargeSummary));
        }

        /// <summary>
        /// Exposes one EventWork pass of the job worker. The test calls Close in a finally block
        /// after the pass.
        /// </summary>
        private sealed class Jobs : JobThread
        {
            public void Pass() { EventWork(); }
        }

        [Fact]
        public void QueuedCdaReferralGoesToASecureMessagingRecipientThroughArgus()
        {
            // The fresh id keys the patient, the doctor codes (D + id), the clinic (C + id) and
            // the referral doctor, so the rows cannot collide with other tests or earlier runs.
            int id = ServiceFixture.NewId();
            using (var db = new DatabaseAccess(_f.Port))
            {
                db.PatientsExecSql("INSERT INTO PATIENTS (PATIENT_ID, GIVEN_NAME, FAMILY_NAME, GENDER, EHEALTHID, HOME_ADDRESS_LINE_1, HOME_ADDRESS_LINE_2, HOME_SUBURB_TOWN, HOME_POSTCODE, " +
                    "HOME_PHONE, WORK_PHONE, MOBILE_PHONE, EMAIL_ADDRESS, MEDICARE_NUMBER) VALUES (" + id + ", 'Ann', 'Pat" + id + "', 'F', '', '1 Main St', '', 'Melbourne', '3000', '', '', '', '', '')");
                db.PatientsExecSql("INSERT INTO TREATING_DOCTORS (DOCTOR_CODE, TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID) VALUES ('D" + id + "', 'Dr', 'Tom', 'Doc', '8003619900015717')");
                db.PatientsExecSql("INSERT INTO TREATING_DOCTOR_LOCATIONS (DOCTOR_CODE, CLINIC_CODE, PROVIDER_NUMBER) VALUES ('D" + id + "', 'C" + id + "', '2426621B')");
                db.PatientsExecSql("INSERT INTO REFERRAL_DOCTORS (REFERRAL_DOCTOR_ID, TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID) VALUES (" + id + ", 'Dr', 'Rita', 'Ref', '')");
                // Location 1 of the referral doctor carries RecipientHpio as its EHEALTHID and
                // 'Argus' as its ESEND_TYPE. These are the values the Argus route to AB-REC is set
                // up with.
                db.PatientsExecSql("INSERT INTO REFERRAL_DOCTOR_LOCATIONS (REFERRAL_DOCTOR_ID, LOCATION_ID, ORGANISATION_NAME, EHEALTHID, MAIN_LOCATION, TRANSPORT_TYPE, ESEND_TYPE, " +
                    "ESEND_TRANSPORT, DELIVERY_METHOD, NAME_VALUE_PAIRS) VALUES (" + id + ", 1, 'Specialist Rooms', '" + ArgusStubFixture.RecipientHpio + "', 'Y', 1, 'Argus', 1, 'E', '')");
                // Firebird's UPDATE OR INSERT upserts document type R with 57133-1, the code the
                // e-Referral class uses, so repeated runs do not fail on a duplicate key.
                _f.Clinical("UPDATE OR INSERT INTO CRS_DOCUMENT_TYPE (DOCUMENT_TYPE, DOCUMENT_NAME, DOCUMENT_CODE) VALUES ('R', 'Referral', '57133-1')");
                // The document blob is a zip holding cda.xml with a fresh id root. leaveOpen is
                // true so the MemoryStream can still be read after the archive is disposed. The
                // archive must be disposed before ToArray, or the zip is incomplete.
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(archive.CreateEntry("cda.xml").Open()))
                    writer.Write("<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><id root=\"" + Guid.NewGuid() + "\" /></ClinicalDocument>");
                // The blob goes in as the parameter @b; only the ids are built into the SQL text.
                using (var cmd = db.getClinicalCommand("INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, DOCUMENT_TYPE, DOCUMENT_BLOB) VALUES (" + id + ", 1, 'R', @b)"))
                {
                    var blob = cmd.CreateParameter();
                    blob.ParameterName = "@b";
                    blob.Value = zip.ToArray();
                    cmd.Parameters.Add(blob);
                    cmd.ExecuteNonQuery();
                }
            }
            // The job reads every send path (none is used on this route) and the signing certificate (none: unsigned).
            string paths = "ARGUS_ESEND_FROM, ARGUS_SEND_PATH, ESEND_FROM, ESEND_PATH, HEALTHLINK_ESEND_FROM, HEALTHLINK_SEND_PATH, OTHER_E_PROV3_ESEND_PATH, OTHER_E_PROV3_FROM, " +
                           "OTHER_E_PROV4_ESEND_PATH, OTHER_E_PROV4_FROM, OTHER_E_PROV5_ESEND_PATH, OTHER_E_PROV5_FROM";
            // Each column is set to COALESCE(itself, ''), which turns nulls into empty strings and
            // keeps existing values. For example: ARGUS_SEND_PATH = COALESCE(ARGUS_SEND_PATH, '').
            // Trim removes the space that Split leaves after each comma.
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET SITE_CERTIFICATE_ID = '', " + string.Join(", ", Array.ConvertAll(paths.Split(','), c => c.Trim() + " = COALESCE(" + c.Trim() + ", '')")));

            using (new CrsAppServerStandIn(_f.Port))
            {
                // An empty ErrorMessage means the referral was queued for recipient id and
                // location 1.
                Assert.Equal("", Client.QueueCDADocument(new CommonCdaParams { ServerPort = _f.Port, PatientId = id, DocumentId = 1, RecipientIds = id.ToString(), RecipientLocations = "1" },
                    "D" + id, "S" + id, "C" + id).ErrorMessage);
                // This test's own pass of the job worker.
                var jobs = new Jobs();
                try { jobs.Pass(); } finally { jobs.Close(); }

                // Links the job to this patient through JOB_OUTBOX_CONTENT and OUTBOX_CONTENT.
                string status = "SELECT J.JOB_STATUS_ID AS V FROM JOB J JOIN JOB_OUTBOX_CONTENT JO ON J.JOB_ID = JO.JOB_ID JOIN OUTBOX_CONTENT O ON O.OUTBOX_CONTENT_ID = JO.OUTBOX_CONTENT_ID WHERE O.PATIENT_ID = " + id;
                // The service's own job worker may have claimed the job first; it ends the same way.
                for (int i = 0; i < 60 && _f.ClinicalValue(status) != "2"; i++) Thread.Sleep(500);
                // Checked again after the wait, so a job still in another state after 60
                // half-second waits (30 seconds) fails here.
                Assert.Equal("2", _f.ClinicalValue(status));
            }
            string messageId = _f.ClinicalValue("SELECT T.ARGUS_MESSAGE_ID AS V FROM OUTBOX_TRACKING T JOIN OUTBOX_CONTENT O ON O.OUTBOX_CONTENT_ID = T.OUTBOX_CONTENT_ID " +
                                                "WHERE O.PATIENT_ID = " + id + " AND T.SENT IS NOT NULL AND T.ARGUS_TRACKING_ID <> ''");
            using (var argus = Argus())
                Assert.Equal(ArgusStatus.UNDELIVERED, argus.GetMessageStatus(messageId)[0].MessageStatus);
        }

        /// <summary>
        /// Exposes one EventWork pass of the status-tracking worker.
        /// </summary>
        private sealed class Tracker : ArgusSMDStatusTracking
        {
            public Tracker() : base(3) { }
            public void Pass() { EventWork(); }
        }

        [Fact]
        public void StatusTrackingUpdatesEachTrackedDocumentAndMailsTheAcknowledgedAndTheFailedOnes()
        {
            int id = ServiceFixture.NewId();
            // The SMTP server's output collects here. -u makes Python unbuffered so lines arrive
            // as they are printed. The ready argument is null, so the test waits for the port
            // instead.
            var smtp = new StringBuilder();
            int smtpPort = ServiceFixture.FreePort();
            var server = ArgusStubFixture.Start("python3", "-u -m smtpd -n -c DebuggingServer localhost:" + smtpPort, smtp, null);
            try
            {
                ServiceFixture.WaitForPort(smtpPort);
                // Mail slot 1 gets only successes and slot 2 only errors, and slots 3 to 5 are
                // blanked so settings left by other tests receive nothing. USERNAME_EMAIL_1 and
                // USERNAME_EMAIL_2 (U + id and F + id) are the intramail receivers checked at the
                // end.
                _f.Clinical("UPDATE CRS_SITE_OPTIONS SET SA_PMC_SENDER_EMAIL = 'renlerio@localhost', SMTP_SERVER_NAME = 'localhost', SMTP_PORT_NUMBER = '" + smtpPort +
                            "', IMPORT_EMAIL_1 = 'staff" + id + "@localhost', IMPORT_EMAIL_1_SUCCESS = 'Y', IMPORT_EMAIL_1_ERRORS = 'N', USERNAME_EMAIL_1 = 'U" + id + "'" +
                            ", IMPORT_EMAIL_2 = 'fail" + id + "@localhost', IMPORT_EMAIL_2_SUCCESS = 'N', IMPORT_EMAIL_2_ERRORS = 'Y', USERNAME_EMAIL_2 = 'F" + id + "'" +
                            ", IMPORT_EMAIL_3 = '', IMPORT_EMAIL_4 = '', IMPORT_EMAIL_5 = '', USERNAME_EMAIL_3 = '', USERNAME_EMAIL_4 = '', USERNAME_EMAIL_5 = ''");
                // Three tracked documents: the first is acknowledged by the time the worker asks, the second only delivered,
                // the third acknowledged negatively.
                ArgusMessageIdentifier first, second, failed;
                // first and failed go out in the first send/receive. second is queued only after
                // it, so the second send/receive delivers it, while first and failed move on to
                // their acknowledgements.
                using (var argus = Argus())
                {
                    first = argus.QueueHL7DocumentByAddressBookId("AB-REC", "AB-OWN", MessagingServiceCategory.Hl7MdmCdaEreferral, Hl7);
                    failed = argus.QueueHL7DocumentByAddressBookId("AB-NAK", "AB-OWN", MessagingServiceCategory.Hl7MdmCdaEreferral, Hl7);
                    Assert.Equal("", argus.InvokeSendReceive());
                    second = argus.QueueHL7DocumentByAddressBookId("AB-REC", "AB-OWN", MessagingServiceCategory.Hl7MdmCdaEreferral, Hl7);
                    Assert.Equal("", argus.InvokeSendReceive());
                }
                // Each row uses the message id as OUTBOX_TRACKING_ID and the patient id as
                // OUTBOX_CONTENT_ID, so it looks like a sent document for the tracker to poll.
                foreach (var m in new[] { first, second, failed })
                    _f.Clinical("INSERT INTO OUTBOX_TRACKING (OUTBOX_TRACKING_ID, OUTBOX_CONTENT_ID, ARGUS_MESSAGE_ID, ARGUS_TRACKING_ID, SENT) VALUES ('" +
                                m.MessageId + "', '" + id + "', '" + m.MessageId + "', '" + m.TrackingId + "', CURRENT_TIMESTAMP)");

                // This test's own pass of the status-tracking worker.
                var tracker = new Tracker();
                try { tracker.Pass(); } finally { tracker.Close(); }

                // The service's own tracking worker may have taken the pass first; it ends the same way.
                string status = "SELECT CAST(TRANSPORT_STATUS AS VARCHAR(10)) AS V FROM OUTBOX_TRACKING WHERE ARGUS_MESSAGE_ID = '";
                Func<string> mailText = () => { lock (smtp) return smtp.ToString(); };
                // Two "END MESSAGE" markers split the output into three parts, which means both
                // mails have been printed. The wait gives up after 30 seconds and leaves the
                // asserts to fail.
                for (int i = 0; i < 60 && mailText().Split(new[] { "END MESSAGE" }, StringSplitOptions.None).Length < 3; i++) Thread.Sleep(500);
                Assert.Equal("3", _f.ClinicalValue(status + first.MessageId + "'"));
                Assert.Equal("1", _f.ClinicalValue(status + second.MessageId + "'"));
                Assert.Equal("4", _f.ClinicalValue(status + failed.MessageId + "'"));
                string[] mails = mailText().Split(new[] { "END MESSAGE" }, StringSplitOptions.None);
                // Array.Find gives null when no mail has that subject, and the Contains asserts
                // below then fail.
                string succeeded = Array.Find(mails, m => m.Contains("Subject: Succeeded messages")), failure = Array.Find(mails, m => m.Contains("Subject: Failed messages"));
                Assert.Contains("To: staff" + id + "@localhost", succeeded);
                Assert.Contains("message id: " + first.MessageId + " with status: ACKNOWLEDGED;", succeeded);
                Assert.Contains("To: fail" + id + "@localhost", failure);
                Assert.Contains("message id: " + failed.MessageId + " with status: ACKNOWLEDGED_ERROR;", failure);
                // second was only delivered, not acknowledged, so its id appears in neither mail.
                Assert.DoesNotContain(second.MessageId, mailText());
                // The mails are also stored as intramail; the query joins subject and sender with
                // '|' and selects by receiver name.
                string intramail = "SELECT i.SUBJECT || '|' || i.SENDER_NAME AS SUBJECT FROM INTRAMAIL i JOIN MAIL_TO t ON t.MAIL_ID = i.MAIL_ID WHERE t.RECEIVER_NAME = '";
                using (var db = new DatabaseAccess(_f.Port))
                {
                    Assert.Equal("Succeeded messages|renlerio@localhost", db.GetStringFromPatient("SUBJECT", intramail + "U" + id + "'"));
                    Assert.Equal("Failed messages|renlerio@localhost", db.GetStringFromPatient("SUBJECT", intramail + "F" + id + "'"));
                }
            }
            finally { server.Kill(); server.Dispose(); }
        }
    }
}
