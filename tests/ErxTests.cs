/*
 * Integration tests of the eRx web-service calls and the notification worker against a separate
 * eRx adapter process started per test, plus the interaction-list lookup. Scripts go out through
 * the web-service client or directly through Erx, and the adapter's answer is stored in the
 * background, so Wait polls the database and ErxStandIn.Until polls the adapter until a result
 * appears. Drug rows are inserted under a fresh id and the SCID the adapter issued, so answers and
 * notifications can be matched to them. The tests share ServiceFixture through the Service
 * collection, which keeps them from running in parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using RenleRio.DB;
using RenleRio.WebService;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// The eRx jobs (send, cancel, notifications) against the eRx adapter stand-in, and the ELS interaction look-up.
    /// </summary>
    [Collection("Service")]
    public class ErxTests
    {
        /// <summary>
        /// Creation time sent with every script and cancellation.
        /// </summary>
        private const string Created = "2026-12-14T09:30:00";
        /// <summary>
        /// Two prescribed items, sequence 1 with two repeats and sequence 2 with none; DrugRows
        /// writes matching REPEATS values so the stored rows agree with the sent script.
        /// </summary>
        private const string Items = "<Items><Item><Sequence>1</Sequence><Content><PrescribedItem><NumberOfRepeatsAuthorised>2</NumberOfRepeatsAuthorised></PrescribedItem></Content></Item>"
                                   + "<Item><Sequence>2</Sequence><Content><PrescribedItem><NumberOfRepeatsAuthorised>0</NumberOfRepeatsAuthorised></PrescribedItem></Content></Item></Items>";

        private readonly ServiceFixture _f;
        private IClinicalWebService Client { get { return _f.Client; } }

        public ErxTests(ServiceFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>The prescribed drug rows the desktop stores with the SCID: items 1 and 2 of one encounter.</summary>
        private void DrugRows(int id, string scid)
        {
            // Encounter and patient both take the test id, so later queries can find rows by
            // PATIENT_ID = id.
            _f.Clinical("INSERT INTO CRS_ENCOUNTER (ENCOUNTER_ID, PATIENT_ID, START_DATETIME) VALUES (" + id + ", " + id + ", CURRENT_TIMESTAMP)");
            // One drug row per item, with ERX_SEQUENCE_NO equal to the item's Sequence and script
            // numbers S1 and S2; the notification test expects S1 back for a dispensing of item 1.
            for (int sequence = 1; sequence <= 2; sequence++)
                _f.Clinical("INSERT INTO CRS_ENC_SEGMENT_DRUG (ENCOUNTER_ID, SEGMENT_ID, DRUG_ID, DRUG_COUNT, SCRIPT_DATE, DOSAGE_FULL_TEXT, SCRIPT_NUMBER, SHORT_DESC, QUANTITY, REPEATS, ERX_SCID, ERX_SEQUENCE_NO) VALUES ("
                    + id + ", 1, " + sequence + ", 1, CURRENT_TIMESTAMP, 'One capsule three times a day', 'S" + sequence + "', 'Amoxycillin 500 mg', '20', " + (sequence == 1 ? 2 : 0) + ", '" + scid + "', " + sequence + ")");
        }

        /// <summary>The value once the background send has stored the adapter's answer.</summary>
        private string Wait(string sql)
        {
            // Queries COALESCE a null column to "pending"; any other value, the empty string
            // included, ends the wait.
            string value = _f.ClinicalValue(sql);
            // At most 40 retries 250 ms apart, about 10 s, after which the last value is returned
            // for the assert to judge.
            for (int i = 0; i < 40 && value == "pending"; i++)
            {
                Thread.Sleep(250);
                value = _f.ClinicalValue(sql);
            }
            return value;
        }

        private string Send(string entity, ErxStandIn erx)
        {
            // A reply not starting with "Success:" fails the test; the text after that prefix is
            // the SCID.
            string answer = Client.DoctorSendScriptToErx(_f.Port, entity, Items, Created, "localhost", erx.Port, "Y", "Y");
            Assert.StartsWith("Success:", answer);
            return answer.Substring("Success:".Length);
        }

        [Fact]
        public void SendScriptToErxReturnsTheScidTheAdapterHoldsTheScriptUnder()
        {
            using (var erx = new ErxStandIn())
            {
                string entity = "ENT" + ServiceFixture.NewId(), scid = Send(entity, erx);
                // Until retries because the send completes in the background; the adapter then
                // lists both items as Prescribed under the returned SCID and entity.
                Assert.Equal("script " + scid + " " + entity + " 1:Prescribed 2:Prescribed", erx.Until("show|" + scid));
            }
        }

        [Fact]
        public void TheAdaptersAnswerToASentScriptIsKeptOnItsDrugRows()
        {
            using (var erx = new ErxStandIn())
            {
                int id = ServiceFixture.NewId();
                // The SCID is obtained first and the drug rows written before sending, so there
                // are rows for the adapter's answer to be stored on.
                string entity = "ENT" + id, scid = new Erx().DoctorGetScidFromErx(entity, "localhost", erx.Port);
                DrugRows(id, scid);
                string errors = "SELECT COALESCE(ERX_ERRORS, 'pending') AS V FROM CRS_ENC_SEGMENT_DRUG WHERE ERX_SCID = '" + scid + "' AND ERX_SEQUENCE_NO = 2";
                // Sends directly through Erx with the pre-issued SCID and the fixture's database
                // port; the call returns before the adapter's answer is stored.
                Func<string> sent = () => new Erx().DoctorSendScriptToErx(new ErxScript(entity, Items, Created, "localhost", erx.Port, "", "", scid) { DbPort = _f.Port });

                Assert.Equal("Success:" + scid, sent());
                // The first send is accepted, so ERX_ERRORS becomes empty, which Wait returns once
                // the null is replaced.
                Assert.Equal("", Wait(errors));
                // The adapter refuses a second script under the same SCID; its answer is what the rows keep.
                _f.Clinical("UPDATE CRS_ENC_SEGMENT_DRUG SET ERX_ERRORS = NULL WHERE ERX_SCID = '" + scid + "'");
                // Resending under the same SCID still reports success to the caller; only the
                // stored answer shows the refusal.
                Assert.Equal("Success:" + scid, sent());
                Assert.Contains("<Status>Error</Status><Message>SCID " + scid + " has already been used", Wait(errors));
            }
        }

        [Fact]
        public void CancelScriptDrugToErxAndToNpdrCancelTheItemsAtTheAdapter()
        {
            using (var erx = new ErxStandIn())
            {
                string entity = "ENT" + ServiceFixture.NewId(), scid = Send(entity, erx);
                // Waits until the adapter holds the script before cancelling anything.
                erx.Until("show|" + scid);

                // Item 1 is cancelled by sequence number; item 2 through the NPDR call, which also
                // takes an Items list naming the item's new state.
                Assert.Contains("<OperationResult><Status>Success</Status>", Client.DoctorCancelScriptDrugToErx(entity, Created, scid, 1, "localhost", erx.Port, "", ""));
                Assert.Contains("<OperationResult><Status>Success</Status>", Client.DoctorCancelScriptDrugToNPDR(entity, Created, scid, 2, "localhost", erx.Port, "", "",
                    "<Items><Item><Sequence>2</Sequence><State>Cancelled</State></Item></Items>"));
                // Send rather than Until: both cancels have already answered, so the state is read
                // once.
                Assert.Equal("script " + scid + " " + entity + " 1:Cancelled 2:Cancelled", erx.Send("show|" + scid));
            }
        }

        [Fact]
        public void NotificationListAndAcknowledgementOverTheWebServiceAreNotSupported()
        {
            // Both calls must fault over the web service.
            Assert.Throws<FaultException>(() => Client.DoctorRequestNotificationListFromErx("ENT1", "localhost", "1"));
            Assert.Throws<FaultException>(() => Client.DoctorSendNotificationAcknowledgementToErx("ENT1", "localhost", "1", "token", "Success"));
        }

        private sealed class Notifications : ErxNotification
        {
            /// <summary>
            /// Exposes the protected EventWork so the test runs one notification pass on its own
            /// thread.
            /// </summary>
            public void Pass() { EventWork(); }
        }

        [Fact]
        public void NotificationWorkerStoresADispensingAgainstThePrescribedDrug()
        {
            using (var erx = new ErxStandIn())
            using (var db = new DatabaseAccess(_f.Port))
            {
                int id = ServiceFixture.NewId();
                string entity = "ENT" + id;
                // An active doctor whose location carries the entity id, which the worker polls;
                // the finally block deactivates the doctor again.
                db.PatientsExecSql("INSERT INTO TREATING_DOCTORS (DOCTOR_CODE, FAMILY_NAME, IS_ACTIVE) VALUES ('E" + id + "', 'Prescriber', 'Y')");
                db.PatientsExecSql("INSERT INTO TREATING_DOCTOR_LOCATIONS (DOCTOR_CODE, CLINIC_CODE, ERX_ENTITY_ID) VALUES ('E" + id + "', 'C1', '" + entity + "')");
                try
                {
                    string scid = Send(entity, erx);
                    DrugRows(id, scid);
                    // The pharmacy side records a dispensing of item 1 with quantity 20, and the
                    // adapter's reply confirms it before the worker runs.
                    Assert.Equal("dispensed " + scid + " 1 supply 0", erx.Until("dispense|" + scid + "|1|20|Corner Pharmacy|Amoxil 500 mg capsules|With food"));
                    // Turns eRx on for the site and points it at this test's adapter port, which
                    // the worker reads from the site options.
                    _f.Clinical("UPDATE CRS_SITE_OPTIONS SET USE_ERX = 'Y', ERX_SERVER = 'localhost', ERX_PORT = '" + erx.Port + "'");

                    var worker = new Notifications();
                    // One pass, then Close in finally so the worker's thread is ended even if the
                    // pass throws.
                    try { worker.Pass(); } finally { worker.Close(); }

                    // The stored notification carries the adapter's pharmacy, quantity, product
                    // and comment, a remaining repeat count of 2 as authorised for item 1, and S1,
                    // the script number of the sequence-1 drug row.
                    Assert.Equal("Dispensed|Corner Pharmacy|20|Amoxil 500 mg capsules|2|With food|S1", _f.ClinicalValue(
                        "SELECT FIRST 1 NOTIFICATION_TYPE || '|' || DISPENSED_PHARMACY || '|' || DISPENSED_QUANTITY || '|' || DISPENSED_PRODUCT || '|' || REMAINING_REPEAT || '|' || PHARMACY_COMMENTS || '|' || SCRIPT_NUMBER AS V FROM CRS_DRUG_NOTIFICATION WHERE PATIENT_ID = " + id));
                }
                finally
                {
                    // The worker polls every active doctor with an entity id; this one is done.
                    db.PatientsExecSql("UPDATE TREATING_DOCTORS SET IS_ACTIVE = 'N' WHERE DOCTOR_CODE = 'E" + id + "'");
                }
            }
        }

        [Fact]
        public void DoesInteractionExistsFindsTheHpioInTheElsList()
        {
            // A fixed six-digit prefix plus the test id padded to ten digits gives a 16-digit HPIO
            // that is new on each run.
            string list = Path.Combine(Path.GetTempPath(), "els-" + Guid.NewGuid().ToString("N") + ".xml"), hpio = "800362" + ServiceFixture.NewId().ToString("D10");
            // A one-entry list file naming a service category, an interface and the HPIO as
            // target.
            File.WriteAllText(list, "<interactions><interaction serviceCategory=\"http://ns.electronichealth.net.au/smd/sc/ReferralDelivery/2010\" serviceInterface=\"http://ns.electronichealth.net.au/smd/intf/SealedMessageDelivery/TLS/2010\" target=\"http://ns.electronichealth.net.au/id/hi/hpio/1.0/" + hpio + "\" /></interactions>");

            // The look-up is made with the site's certificate.
            _f.Clinical("UPDATE CRS_SITE_OPTIONS SET SITE_CERTIFICATE_ID = '" + PcehrTests.Certificate.Value.SerialNumber + "'");
            // The list is passed as a file URI; category, interface and HPIO all match the entry,
            // so it is found.
            var found = Client.DoesInteractionExists(_f.Port, new Uri(list).AbsoluteUri, "http://ns.electronichealth.net.au/smd/sc/ReferralDelivery/2010", "http://ns.electronichealth.net.au/smd/intf/SealedMessageDelivery/TLS/2010", hpio);
            // The error message is shown if the lookup fails.
            Assert.True(found.response, found.errorMessage);
            // A different service category with the same interface and HPIO is not found, so the
            // category takes part in the match.
            Assert.False(Client.DoesInteractionExists(_f.Port, new Uri(list).AbsoluteUri, "http://ns.electronichealth.net.au/smd/sc/EventSummary/2010", "http://ns.electronichealth.net.au/smd/intf/SealedMessageDelivery/TLS/2010", hpio).response);
        }
    }

    /// <summary>
    /// The eRx adapter stand-in (stubs/Erx) as a process of its own on a free port; its pharmacy side through standard input.
    /// </summary>
    internal sealed class ErxStandIn : IDisposable
    {
        /// <summary>
        /// The adapter process; its standard input and output carry line commands and replies.
        /// </summary>
        private readonly Process _process;

        public ErxStandIn()
        {
            // A free port per instance lets each test run its own adapter.
            Port = ServiceFixture.FreePort().ToString();
            _process = ServiceFixture.Mono(Path.Combine(ServiceFixture.RepoRoot(), "stubs", "Erx", "bin", "Debug", "net48", "ErxStub.exe"), Port);
            // The first output line must announce listening, so no command is sent before the
            // adapter is ready.
            Assert.StartsWith("eRx stand-in listening", _process.StandardOutput.ReadLine());
        }

        public string Port { get; private set; }

        public string Send(string command)
        {
            // One command line yields one reply line; replies are paired with commands only by
            // order, so calls must not overlap.
            _process.StandardInput.WriteLine(command);
            return _process.StandardOutput.ReadLine();
        }

        /// <summary>Repeats the command while it fails: the service sends scripts in the background.</summary>
        public string Until(string command)
        {
            string answer = Send(command);
            // Replies starting with "error" are retried up to 40 times at 250 ms; the last reply
            // is returned either way.
            for (int i = 0; i < 40 && answer.StartsWith("error"); i++)
            {
                Thread.Sleep(250);
                answer = Send(command);
            }
            return answer;
        }

        public void Dispose()
        {
            _process.Kill();
            _process.Dispose();
        }
    }
}
