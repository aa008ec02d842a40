/*
 * Unit tests for recipient matching, the observation-result format flag read from name-value
 * pairs, comma-separated id lists, ini lookups, the session list and the background worker base
 * class. The ini test writes a throwaway file to the temp folder and deletes it in a finally
 * block. The sessions test passes no path, so it depends on the configured ini holding exactly one
 * session with the values it asserts. The worker tests drive a private subclass that timestamps
 * each pass, and poll with bounded spin-waits, so a stalled worker fails by timeout instead of
 * hanging the run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Renmera.Common;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// Recipient matching and result format (HL7 job), id lists (document builders), settings and sessions.
    /// </summary>
    public class CommonTests
    {
        /// <summary>
        /// A matching set repository id alone is enough (row one, where address book and location
        /// are null); otherwise address book and location must both be set and equal, as row two
        /// shows with different repositories. The last row shows that two all-null recipients do
        /// not match, so null never counts as equal.
        /// </summary>
        [Theory]
        [InlineData(1, null, null, 1, null, null, true)]   // same repository
        [InlineData(1, 5, 7, 2, 5, 7, true)]               // other repository, same address book entry and location
        [InlineData(null, 5, 7, null, 5, 8, false)]        // other location
        [InlineData(null, 5, null, null, 5, null, false)]  // location unset
        [InlineData(null, null, null, null, null, null, false)]
        public void IsSameRecipient_matches_on_set_repository_or_address_book_and_location(
            int? repoA, int? bookA, int? locA, int? repoB, int? bookB, int? locB, bool expected)
        {
            var a = new MessageRecipient { RepositoryId = repoA, AddressBookId = bookA, AddressBookLocationId = locA };
            var b = new MessageRecipient { RepositoryId = repoB, AddressBookId = bookB, AddressBookLocationId = locB };
            // Only a.IsSameRecipient(b) is called, so these rows do not check that the match is
            // symmetric.
            Assert.Equal(expected, a.IsSameRecipient(b));
        }

        /// <summary>
        /// The pairs are CRLF-separated NAME=VALUE lines; the result is 1 only when the format key
        /// is present with value 1, and both an explicit 0 and an absent key give 0, with other
        /// keys around it ignored.
        /// </summary>
        [Theory]
        [InlineData("BOBVERSION=2\r\nHL7_OBSERVATION_RESULT_FORMAT=1\r\nURL_SUFFIX=NET", 1)]
        [InlineData("HL7_OBSERVATION_RESULT_FORMAT=0", 0)]
        [InlineData("BOBVERSION=2", 0)]
        public void HL7ObservationResultsFormat_is_pdf_only_when_set_to_1(string pairs, int expected)
        {
            Assert.Equal(expected, new MessageRecipient { NameValuePairs = pairs }.HL7ObservationResultsFormat());
        }

        [Fact]
        public void Id_lists_parse_blank_and_spaced_items_and_join_back()
        {
            // Spaces around items are trimmed and the empty item between the doubled commas is
            // dropped, so " 1, 2,,3 " gives three ids rather than a zero or an error.
            Assert.Equal(new[] { 1, 2, 3 }, Utils.IntArrayFromString(" 1, 2,,3 "));
            // Null and empty input both give an empty array, not null.
            Assert.Empty(Utils.IntArrayFromString(null));
            Assert.Empty(Utils.IntArrayFromString(""));
            // Joining uses a bare comma with no spaces, the form the parser above reads back.
            Assert.Equal("1,2,3", Utils.CsvStringFromIntArray(new[] { 1, 2, 3 }));
            // A null array gives an empty string rather than throwing.
            Assert.Equal("", Utils.CsvStringFromIntArray(null));
        }

        [Fact]
        public void GetIniSetting_follows_GetPrivateProfileString()
        {
            // The file holds a duplicate section and key differing only in case, a padded value
            // with a trailing comment, a quoted value, a value containing a semicolon, a
            // commented-out key and an empty value, each checked by one assertion below.
            string ini = WriteIni(
                "; comment",
                "[Web Service]",
                "ListenUrl=http://localhost:1/first",
                "[web service]",
                "listenurl=http://localhost:2/second",
                "[Session 1]",
                "  ServerPort = 8080      ; the port",
                "Quoted=\"  spaced  \"",
                "Semicolon=a;b",
                ";OfficeServer=hidden",
                "Empty=",
                "[Testing Only (do not use on client sites)]",
                "CDAFileDumpPath=/tmp/dump");
            // The finally block deletes the temp file even when an assertion fails.
            try
            {
                // Section and key names compare case-insensitively, and the first matching section
                // wins: the lower-case duplicate later in the file is never read.
                Assert.Equal("http://localhost:1/first", IniFileUtils.GetIniSetting(ini, "WEB SERVICE", "listenURL", "d"));
                // Spaces around key and value are trimmed and the trailing comment after the
                // spaces is dropped, leaving "8080".
                Assert.Equal("8080", IniFileUtils.GetIniSetting(ini, "Session 1", "ServerPort", "d"));
                // Surrounding double quotes are removed and the spaces inside them kept.
                Assert.Equal("  spaced  ", IniFileUtils.GetIniSetting(ini, "Session 1", "Quoted", "d"));
                // A semicolon inside a value, with no space before it, stays part of the value.
                Assert.Equal("a;b", IniFileUtils.GetIniSetting(ini, "Session 1", "Semicolon", "d"));
                // A key with nothing after "=" returns an empty string, not the default.
                Assert.Equal("", IniFileUtils.GetIniSetting(ini, "Session 1", "Empty", "d"));
                // Section names may contain spaces and parentheses.
                Assert.Equal("/tmp/dump", IniFileUtils.GetIniSetting(ini, "Testing Only (do not use on client sites)", "CDAFileDumpPath", "d"));

                // A key that appears only on a line starting with ";" is treated as absent and
                // returns the default "d".
                Assert.Equal("d", IniFileUtils.GetIniSetting(ini, "Session 1", "OfficeServer", "d"));
                // A missing section falls back to the default.
                Assert.Equal("d", IniFileUtils.GetIniSetting(ini, "Session 2", "ServerPort", "d"));
                // A file that does not exist also falls back to the default rather than throwing.
                Assert.Equal("d", IniFileUtils.GetIniSetting(ini + ".missing", "Session 1", "ServerPort", "d"));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void GetSessions_reads_the_sessions_of_the_ini_beside_the_exe()
        {
            // Assert.Single fails unless exactly one session is configured; the checks below then
            // pin its port, both database file names, the server name and that it is not an MS SQL
            // session.
            DatabaseSession session = Assert.Single(DatabaseSessionHandler.GetSessions());
            Assert.Equal(8080, session.ServerPort);
            Assert.EndsWith("renlerio_clinical.fdb", session.ClinicalDBName);
            Assert.EndsWith("renlerio_patients.fdb", session.PatientsDBName);
            Assert.Equal("localhost", session.OfficeServerName);
            Assert.False(session.isMsSql());
        }

        [Fact]
        public void Worker_waits_the_first_delay_then_runs_every_pass_until_closed()
        {
            // First delay 300 ms and pass wait 20 ms; the work does nothing, so only the timing of
            // the passes is measured.
            var worker = new Worker(300, 20, (w, pass) => { });
            Assert.True(worker.WaitForPasses(3));
            // Pass times count from construction, so the first one must reflect the 300 ms first
            // delay; the 250 ms floor leaves slack for timer granularity.
            Assert.True(worker.Passes[0] >= 250, "first pass after " + worker.Passes[0] + " ms");
            // Running passes alone does not close the worker; here only Close does.
            Assert.False(worker.IsClosed);
            worker.Close();
            Assert.True(worker.WaitClosed());
        }

        [Fact]
        public void Worker_goes_on_after_an_exception_in_EventWork()
        {
            // Every pass throws, yet three passes must still happen, so an exception from
            // EventWork does not end the loop.
            var worker = new Worker(0, 10, (w, pass) => { throw new InvalidOperationException("pass " + pass); });
            Assert.True(worker.WaitForPasses(3));
            worker.Close();
            Assert.True(worker.WaitClosed());
        }

        [Fact]
        public void Worker_closed_from_inside_EventWork_stops_after_that_pass()
        {
            // Close is called from inside the first pass; the sleep after WaitClosed gives any
            // further pass time to appear, and Single proves none did.
            var worker = new Worker(0, 10, (w, pass) => w.Close());
            Assert.True(worker.WaitClosed());
            Thread.Sleep(100);
            Assert.Single(worker.Passes);
        }

        [Fact]
        public void Worker_Close_ends_the_first_delay_and_the_pass_wait_at_once()
        {
            // Both waits are a minute, far beyond WaitClosed's 2 s limit, so closing within that
            // limit proves Close cuts the waits short.
            var inFirstDelay = new Worker(60000, 60000, (w, pass) => { });
            var inPassWait = new Worker(0, 60000, (w, pass) => { });
            // The second worker must finish its immediate first pass so that it is inside the pass
            // wait when closed.
            Assert.True(inPassWait.WaitForPasses(1));
            inFirstDelay.Close();
            inPassWait.Close();
            Assert.True(inFirstDelay.WaitClosed());
            Assert.True(inPassWait.WaitClosed());
            // The first worker was closed during its first delay and so never ran a pass.
            Assert.Empty(inFirstDelay.Passes);
            Assert.Single(inPassWait.Passes);
        }

        private static string WriteIni(params string[] lines)
        {
            // A new GUID in the name keeps concurrent runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "renlerio_test_" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Records the time of each pass in ms since construction; the base constructor starts the thread, so passes wait
        /// until this constructor has finished.
        /// </summary>
        private sealed class Worker : EventWorkThreadBase
        {
            /// <summary>
            /// Set only at the end of the constructor; without it a pass with zero first delay
            /// could run before _work is assigned.
            /// </summary>
            private readonly ManualResetEvent _ready = new ManualResetEvent(false);
            /// <summary>
            /// Started with the object, so pass times include the first delay.
            /// </summary>
            private readonly Stopwatch _clock = Stopwatch.StartNew();
            private readonly Action<Worker, int> _work;
            /// <summary>
            /// Guarded by locking the list itself, because the worker thread adds entries while the
            /// test thread reads the count.
            /// </summary>
            public readonly List<long> Passes = new List<long>();

            public Worker(int firstDelay, int passWait, Action<Worker, int> work) : base("TestWorker", firstDelay, passWait)
            {
                _work = work;
                _ready.Set();
            }

            protected override void EventWork()
            {
                _ready.WaitOne();
                int pass;
                // The pass number is the count after adding, so passes are numbered from 1.
                lock (Passes) { Passes.Add(_clock.ElapsedMilliseconds); pass = Passes.Count; }
                _work(this, pass);
            }

            public bool WaitForPasses(int count)
            {
                // Polls for up to 5 s and returns false on timeout rather than throwing, so the
                // caller's Assert.True reports the failure.
                return SpinWait.SpinUntil(() => { lock (Passes) return Passes.Count >= count; }, 5000);
            }

            public bool WaitClosed()
            {
                // Polls IsClosed for up to 2 s, returning false if the worker has not closed by
                // then.
                return SpinWait.SpinUntil(() => IsClosed, 2000);
            }
        }
    }
}
