/*
 * Runs xUnit tests against a live service process that the shared ServiceFixture gives every test
 * in the "Service" collection, calling it through the same SOAP client interface the plug-ins use.
 * Most tests follow one pattern. They seed rows straight into the clinical or patients database,
 * call one web method, then read results back as single string values through ClinicalValue, with
 * numbers cast to VARCHAR. Fresh ids from ServiceFixture.NewId key every seeded row, and every
 * query filters on them. The install and console tests start the program itself through
 * ServiceFixture.Mono. The job-queue test runs one pass of JobThread's work loop through a small
 * subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RenleRio.DB;
using RenleRio.WebService;
using Renmera.Common;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// The jobs of the running service, called over SOAP as the plug-ins call them.
    /// </summary>
    [Collection("Service")]
    public class ServiceTests
    {
        /// <summary>
        /// Comes from xUnit's constructor injection. It is the same fixture instance for every test
        /// in the collection, so all tests share one service and database.
        /// </summary>
        private readonly ServiceFixture _f;
        /// <summary>
        /// Every call goes to the service the fixture started.
        /// </summary>
        private IClinicalWebService Client { get { return _f.Client; } }

        public ServiceTests(ServiceFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// The path of the assembly holding ClinicalService serves two purposes: it is the program
        /// that gets launched, and it is the path expected in the written service entry.
        /// </summary>
        private static string Exe { get { return typeof(ClinicalService).Assembly.Location; } }

        [Fact]
        public void InstallAndUninstallGoThroughTheServiceControlCommand()
        {
            // GetTempFileName creates an empty file, which the program is given as the services
            // file to edit.
            string services = Path.GetTempFileName();
            using (var p = ServiceFixture.Mono(Exe, "-i", services)) p.WaitForExit();
            // The entry is one tab-separated line: name, executable path, name again, the start
            // mode auto, and RenleRio. Trim drops the trailing newline.
            Assert.Equal("RenmeraClinical\t" + Exe + "\tRenmeraClinical\tauto\tRenleRio", File.ReadAllText(services).Trim());

            // The option is given in upper case, and the entry written above must be gone
            // afterwards.
            using (var p = ServiceFixture.Mono(Exe, "--UNINSTALL", services)) p.WaitForExit();
            Assert.Equal("", File.ReadAllText(services).Trim());
        }

        [Fact]
        public void ConsoleModeServesUntilEnterThenStops()
        {
            // A copy of the program with its own listen URL and log, beside the service of the fixture.
            string dir = Path.Combine(Path.GetTempPath(), "renlerio-console-" + Guid.NewGuid().ToString("N"));
            // The whole folder is copied so the copy starts with the same assemblies and ini as
            // the installed program.
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(Exe)))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            string ini = Path.Combine(dir, "officeapp_srv.ini"), log = Path.Combine(dir, "console.log");
            // Moves the copy from port 8733 to 8734 and puts the log path, followed by a space, in
            // front of whatever LogFile held before.
            File.WriteAllText(ini, File.ReadAllText(ini).Replace("localhost:8733", "localhost:8734").Replace("LogFile=", "LogFile=" + log + " "));
            // The URL is read back from the rewritten ini, so the client targets what the copy
            // listens on.
            string url = IniFileUtils.GetIniSetting(ini, "Web Service", "ListenUrl", "");

            using (var p = ServiceFixture.Mono(Path.Combine(dir, Path.GetFileName(Exe)), "-c"))
            using (var factory = ServiceFixture.Factory(url))
            {
                string answer = null;
                // Polls up to 120 times with a 500 ms sleep after each failure, about a minute,
                // while the copy starts up.
                for (int i = 0; i < 120 && answer == null; i++)
                {
                    // A fresh channel is made on each try, so an attempt that failed while the
                    // copy was starting is not reused.
                    try { answer = factory.CreateChannel().AreYouThere(); }
                    catch (Exception) { Thread.Sleep(500); }
                }
                Assert.Equal("Y", answer);

                // An empty line on standard input is the Enter that console mode waits for.
                p.StandardInput.WriteLine();
                // Allows up to 150 s for the process to exit after Enter.
                Assert.True(p.WaitForExit(150000));
            }
            // The log written to the rewritten path must record the stop.
            Assert.Contains("Stopped RenleRio", File.ReadAllText(log));
        }

        [Fact]
        public void AreYouThereAndEchoAnswer()
        {
            Assert.Equal("Y", Client.AreYouThere());
            Assert.Equal("Echo: hello", Client.Echo("hello"));
        }

        [Fact]
        public void ExecSqlReadsEitherDatabaseChangesNothingAndReportsABadStatement()
        {
            // One id keys both seeded rows: a laboratory in the clinical database and a postcode
            // in the patients database.
            int id = ServiceFixture.NewId();
            _f.Clinical("INSERT INTO CRS_LABORATORY (LAB_ID, LAB_NAME) VALUES (" + id + ", 'Lab " + id + "')");
            using (var db = new DatabaseAccess(_f.Port))
                db.PatientsExecSql("INSERT INTO POSTCODES (POSTCODE, STATE) VALUES ('" + id + "', 'VIC')");

            // The last argument picks the database: true reads CRS_LABORATORY in clinical, false
            // reads POSTCODES in patients.
            Assert.Equal("Lab " + id, Client.ExecSql(_f.Port, "LAB_NAME", "SELECT LAB_NAME FROM CRS_LABORATORY WHERE LAB_ID = " + id, true));
            Assert.Equal("VIC", Client.ExecSql(_f.Port, "STATE", "SELECT STATE FROM POSTCODES WHERE POSTCODE = '" + id + "'", false));
            // A failing statement comes back as a string starting "Exception!", not as a SOAP
            // fault.
            string bad = Client.ExecSql(_f.Port, "X", "SELECT X FROM NO_SUCH_TABLE", true);
            Assert.StartsWith("Exception!", bad);
            Assert.DoesNotContain("FirebirdSql.Data", bad);   // the message only, not the exception's type and stack

            // The caller's text can read but not write.
            Assert.StartsWith("Exception!", Client.ExecSql(_f.Port, "X", "UPDATE CRS_LABORATORY SET LAB_NAME = 'Changed' WHERE LAB_ID = " + id, true));
            // An UPDATE on clinical and a DELETE on patients both come back as exceptions.
            Assert.StartsWith("Exception!", Client.ExecSql(_f.Port, "X", "DELETE FROM POSTCODES WHERE POSTCODE = '" + id + "'", false));
            // Re-reading both rows proves the rejected statements changed nothing.
            Assert.Equal("Lab " + id, Client.ExecSql(_f.Port, "LAB_NAME", "SELECT LAB_NAME FROM CRS_LABORATORY WHERE LAB_ID = " + id, true));
            Assert.Equal("VIC", Client.ExecSql(_f.Port, "STATE", "SELECT STATE FROM POSTCODES WHERE POSTCODE = '" + id + "'", false));
        }

        [Fact]
        public void ParameterTestsEchoWhatArrived()
        {
            // Each parameter test returns text describing what arrived. For an int array that is
            // its length, so three items give "3".
            Assert.Equal("3", Client.ParameterTestArray(new[] { 1, 2, 3 }));
            Assert.Equal("param is null", Client.ParameterTestArray(null));
            // Shows both cases in one call: the first array's count, then a note that the second
            // is null, then the string.
            Assert.Equal("2 ints2 is null text", Client.ParameterTestArrays(new[] { 1, 2 }, null, "text"));
            Assert.Equal("first", Client.ParameterTestStringArray(new[] { "first", "second" }));
            Assert.Contains("42", Client.ParameterTestArrayList(new ArrayList { 42 }));
            Assert.Equal("intList is empty (but not null)", Client.ParameterTestGenericList(new List<int>()));
            // The expected text ends with a space after the last property.
            Assert.Equal("MyInt=7, MyStr='seven' ", Client.ParameterTestObjectProperties(new HasProperties { MyInt = 7, MyStr = "seven" }));
            // A new ArrayParameter leaves IntArray unset, and the service reports it as null.
            Assert.Equal("IntArray is null", Client.ParameterTestObjectWithArray(new ArrayParameter()));
            // Counts the array inside the nested object: { 5, 6 } gives "2".
            Assert.Equal("2", Client.ParameterTestNestedObject(new NestedObjectParameter { NestedArrayParameter = new ArrayParameter { IntArray = new[] { 5, 6 } } }));
        }

        /// <summary>
        /// Uses the patient id as the document id too. Recipients, locations and repositories are
        /// comma-separated id lists.
        /// </summary>
        private CommonCdaParams Params(int patientId, bool referral, string recipients, string locations, string repositories)
        {
            return new CommonCdaParams
            {
                ServerPort = _f.Port, PatientId = patientId, DocumentId = patientId, isReferral = referral,
                RecipientIds = recipients, RecipientLocations = locations, RepositoryIds = repositories
            };
        }

        /// <summary>
        /// contentIds is SQL text, not a list of ids, so it becomes an IN subquery. The count is
        /// cast to VARCHAR because ClinicalValue returns strings.
        /// </summary>
        private string Count(string table, string contentIds)
        {
            return _f.ClinicalValue("SELECT CAST(COUNT(*) AS VARCHAR(10)) AS V FROM " + table + " WHERE OUTBOX_CONTENT_ID IN (" + contentIds + ")");
        }

        /// <summary>
        /// Selects every outbox content row of the patient, which covers the original and any
        /// duplicate.
        /// </summary>
        private string ContentIds(int patientId)
        {
            return "SELECT OUTBOX_CONTENT_ID FROM OUTBOX_CONTENT WHERE PATIENT_ID = " + patientId;
        }

        [Fact]
        public void QueueCdaDocumentWritesOutboxRecipientsTrackingAndOneJob()
        {
            int patient = ServiceFixture.NewId();
            // An empty ErrorMessage means success. Two recipients, two locations and one
            // repository are queued.
            Assert.Equal("", Client.QueueCDADocument(Params(patient, false, "11,12", "21,22", "3"), "DOC", "STAFF", "CLINIC").ErrorMessage);

            string ids = ContentIds(patient);
            // Glues the primary recipient to the doctor code, then checks the first two
            // characters, so the first recipient, 11, is primary.
            Assert.Equal("11", _f.ClinicalValue("SELECT CAST(PRIMARY_RECIPIENT AS VARCHAR(10)) || FROM_DOCTOR_CODE AS V FROM OUTBOX_CONTENT WHERE PATIENT_ID = " + patient).Substring(0, 2));
            Assert.Equal("3", Count("OUTBOX_CONTENT_RECIPIENT", ids));
            Assert.Equal("3", Count("OUTBOX_TRACKING", ids));
            Assert.Equal("1", Count("JOB_OUTBOX_CONTENT", ids));
            // QueueCDADocument leaves PCEHR_USERNAME null, and COALESCE turns that into "none".
            Assert.Equal("none", _f.ClinicalValue("SELECT COALESCE(PCEHR_USERNAME, 'none') AS V FROM OUTBOX_CONTENT WHERE PATIENT_ID = " + patient));
            // Exactly one job of type 1 exists for the content, and it has no lock owner.
            Assert.Equal("1", _f.ClinicalValue("SELECT CAST(COUNT(*) AS VARCHAR(10)) AS V FROM JOB j JOIN JOB_OUTBOX_CONTENT c ON c.JOB_ID = j.JOB_ID WHERE j.JOB_TYPE_ID = 1 AND j.LOCK_OWNER IS NULL AND c.OUTBOX_CONTENT_ID IN (" + ids + ")"));

            int user = ServiceFixture.NewId();
            // Only a repository is given here, and the second argument is taken as the PCEHR user
            // name.
            Assert.Equal("", Client.QueueCDADocumentForUser(Params(user, false, null, null, "3"), "pcehr.user", "STAFF", "CLINIC").ErrorMessage);
            // Expects a doctor code of "???" followed by the user name.
            Assert.Equal("???pcehr.user", _f.ClinicalValue("SELECT FROM_DOCTOR_CODE || PCEHR_USERNAME AS V FROM OUTBOX_CONTENT WHERE PATIENT_ID = " + user));

            // Empty lists for recipients, locations and repositories are refused with this
            // message.
            Assert.Equal("No recipients selected to send the document to", Client.QueueCDADocument(Params(user, false, "", "", ""), "DOC", "STAFF", "CLINIC").ErrorMessage);
        }

        [Fact]
        public void DuplicateJobCopiesOnlyTheChosenCategoryAndResetsTheUploadStatus()
        {
            int referral = ServiceFixture.NewId();
            // Starts the referral with upload status 1, so a reset to 0 can be seen.
            _f.Clinical("INSERT INTO CRS_REFERRAL (REFERRAL_ID, PCEHR_UPLOAD_STATUS) VALUES (" + referral + ", 1)");
            // Before anything is queued, duplication reports that there is nothing to copy.
            Assert.Equal("No previous jobs found", Client.DuplicateJobForDocument(_f.Port, referral, referral, DocumentEntity.deReferral, RecipientCategory.dePCEHR));
            Assert.Equal("", Client.QueueCDADocument(Params(referral, true, "11", "21", "3"), "DOC", "STAFF", "CLINIC").ErrorMessage);

            // Success is an empty string.
            Assert.Equal("", Client.DuplicateJobForDocument(_f.Port, referral, referral, DocumentEntity.deReferral, RecipientCategory.dePCEHR));

            string ids = ContentIds(referral);
            // The original and the copy make two content rows for the patient.
            Assert.Equal("2", _f.ClinicalValue("SELECT CAST(COUNT(*) AS VARCHAR(10)) AS V FROM OUTBOX_CONTENT WHERE PATIENT_ID = " + referral));
            // Counts cover both contents together.
            Assert.Equal("3", Count("OUTBOX_CONTENT_RECIPIENT", ids));
            Assert.Equal("3", Count("OUTBOX_TRACKING", ids));
            Assert.Equal("2", Count("JOB_OUTBOX_CONTENT", ids));
            // Duplicating sets the referral's upload status back to 0.
            Assert.Equal("0", _f.ClinicalValue("SELECT CAST(PCEHR_UPLOAD_STATUS AS VARCHAR(10)) AS V FROM CRS_REFERRAL WHERE REFERRAL_ID = " + referral));
        }

        [Fact]
        public void DoesDocumentExistMatchesTheLinkedDocumentWithoutItsVersion()
        {
            int patient = ServiceFixture.NewId();
            // Document 5 is live, while document 6 has DEL_DATETIME set and so counts as deleted.
            _f.Clinical("INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, PCEHR_DOCUMENT_ID, PCEHR_REPOSITORY_ID) VALUES (" + patient + ", 5, '1.2.36.99." + patient + "', 'REPO')");
            _f.Clinical("INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, PCEHR_DOCUMENT_ID, PCEHR_REPOSITORY_ID, DEL_DATETIME) VALUES (" + patient + ", 6, '1.2.36.98." + patient + "', 'REPO', CURRENT_TIMESTAMP)");

            // The ".2" suffix on the queried id still matches the stored id, which has no suffix.
            Assert.True(Client.doesDocumentExist(_f.Port, patient, "1.2.36.99." + patient + ".2", "REPO", DocumentEntity.deDocument));
            // The same id in another repository does not match.
            Assert.False(Client.doesDocumentExist(_f.Port, patient, "1.2.36.99." + patient, "OTHER", DocumentEntity.deDocument));
            // A deleted row is not found.
            Assert.False(Client.doesDocumentExist(_f.Port, patient, "1.2.36.98." + patient, "REPO", DocumentEntity.deDocument));

            // An id that only starts like a stored one is not that document.
            _f.Clinical("INSERT INTO CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID, PCEHR_DOCUMENT_ID, PCEHR_REPOSITORY_ID) VALUES (" + patient + ", 7, '1.2.36.97." + patient + "0', 'REPO')");
            // The stored id is the queried id plus a trailing "0". The shorter id must not match,
            // but the full one must.
            Assert.False(Client.doesDocumentExist(_f.Port, patient, "1.2.36.97." + patient, "REPO", DocumentEntity.deDocument));
            Assert.True(Client.doesDocumentExist(_f.Port, patient, "1.2.36.97." + patient + "0", "REPO", DocumentEntity.deDocument));
        }

        [Fact]
        public void SqlDatesAreReadByFirebirdWhateverTheCulture()
        {
            // The thread culture is saved and restored in finally because later tests may run on
            // this thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // dots between day, month and year
            try
            {
                // Firebird must cast the service's date literal to TIMESTAMP. Reading it back as
                // VARCHAR gives the fixed form with four fractional digits. RDB$DATABASE is
                // Firebird's one-row system table.
                using (var db = new DatabaseAccess(_f.Port))
                    Assert.Equal("2024-01-31 14:05:00.0000", db.GetStringFromClinical("V", "SELECT CAST(CAST(" + db.SqlInsertUpdateDateTime(new DateTime(2024, 1, 31, 14, 5, 0)) + " AS TIMESTAMP) AS VARCHAR(30)) AS V FROM RDB$DATABASE"));
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        /// <summary>
        /// Lets the test call EventWork directly for a single pass of the job loop.
        /// </summary>
        private sealed class Jobs : JobThread
        {
            public void Pass() { EventWork(); }
        }

        [Fact]
        public void JobQueueEndsAFailedSendJobInErrorAndLeavesOtherJobTypes()
        {
            // Three consecutive ids get job types 1, 0 and 2.
            int send = ServiceFixture.NewId(), unknown = send + 1, delete = send + 2;
            foreach (var job in new[] { new[] { send, 1 }, new[] { unknown, 0 }, new[] { delete, 2 } })
            {
                _f.Clinical("INSERT INTO JOB (JOB_ID, JOB_TYPE_ID) VALUES (" + job[0] + ", " + job[1] + ")");
                // Every job points at an outbox content id of NONE, which is not a number.
                _f.Clinical("INSERT INTO JOB_BLOB (JOB_ID, DATA) VALUES (" + job[0] + ", '<ID name=\"OUTBOX_CONTENT_ID\" value=\"NONE\" />')");
            }

            var jobs = new Jobs();
            // Close runs even if the pass throws.
            try { jobs.Pass(); } finally { jobs.Close(); }

            // Reads a job as "status/retries left".
            string status = "SELECT CAST(JOB_STATUS_ID AS VARCHAR(10)) || '/' || CAST(RETRIES_LEFT AS VARCHAR(10)) AS V FROM JOB WHERE JOB_ID = ";
            // The service's own job worker may have claimed the job first; it ends the same way.
            for (int i = 0; i < 60 && _f.ClinicalValue(status + send) != "3/2"; i++) Thread.Sleep(500);
            // The type 1 job ends in status 3 with two retries left.
            Assert.Equal("3/2", _f.ClinicalValue(status + send));
            // The type 0 and type 2 jobs keep their values: status 0 with three retries.
            Assert.Equal("0/3", _f.ClinicalValue(status + unknown));
            Assert.Equal("0/3", _f.ClinicalValue(status + delete));
        }
    }
}
