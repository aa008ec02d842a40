/*
 * Runs the job queue for the database sessions: for each session with queued jobs it loads the
 * output paths, then works through the jobs. SendDocument jobs go through Hl7MessageSender, and
 * Unknown and DeleteDocument jobs are only marked done. CanProcess is checked before the loop,
 * before each queue run and after each session, so clearing it stops work between sessions.
 * EventWork must assign _paths before calling ProcessQueue, which hands it to the sender.
 */
using System;
using System.Globalization;
using Renmera.Common;
using RenleRio.Common;
using RenleRio.DB;
using RenleRio.Messaging.Common;
using RenleRio.Messaging.HL7;

namespace RenleRio
{
    public class JobThread : EventWorkThreadBase
    {
        /// <summary>
        /// Holds the output paths of the session now being processed. It is overwritten for each
        /// session, so it is only valid during that session's ProcessQueue.
        /// </summary>
        private ESendPaths _paths;

        public JobThread() : base("Job", 15000, 120000)
        {
        }

        protected override void EventWork()
        {
            try
            {
                var sessions = DatabaseSessionHandler.GetSessions();

                if (CanProcess)
                {
                    foreach (var session in sessions)
                    {
                        SessionContext.DatabaseSession = session;
                        try
                        {
                            using (var db = new JobDatabaseAccess(session))
                            {
                                if (CanProcess && db.IsAnythingInQueue())
                                {
                                    _paths = db.GetOutputPaths();
                                    ProcessQueue(session, db);
                                    ZedLog.Log("ProcessQueue processing");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure in one session is logged with its database names, and the
                            // loop goes on to the next session.
                            ZedLog.Log(LogCategory.Error, "Exception " + ex.Message + " in Job System Clinical \"" + session.ClinicalDBName +
                                "\", patients \"" + session.PatientsDBName + "\"");
                        }
                        if (!CanProcess)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ZedLog.Log(LogCategory.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Each job is caught on its own, so one failed job does not stop the later ones. An
        /// exception thrown by a database call inside a catch block leaves this method and reaches
        /// EventWork's per-session handler.
        /// </summary>
        private void ProcessQueue(DatabaseSession session, JobDatabaseAccess db)
        {
            ZedLog.Log("ProcessQueue entry");
            var jobs = db.GetJobs();
            var hl7 = new Hl7MessageSender(session, db, _paths);
            foreach (var job in jobs)
            {
                try
                {
                    db.SetJobStatus(job.JobId, (int)JobStatus.InProgress);
                    db.DecrementRetriesLeft(job.JobId);
                    // The in-memory count is lowered as well, so the catch block sees the same
                    // value as the database. For example, RetriesLeft 1 becomes 0, and a
                    // RetryableException then closes the job as failed with no retry flag.
                    job.RetriesLeft--;
                    switch (job.JobType)
                    {
                        case JobType.SendDocument:
                            hl7.SendHL7Message(job);
                            db.SetJobCompleted(job.JobId, true);
                            ZedLog.Log("ProcessQueueEntry done (" + job.JobId.ToString(CultureInfo.InvariantCulture) + ")");
                            break;
                        case JobType.Unknown:
                        case JobType.DeleteDocument:
                            db.SetJobCompleted(job.JobId, true);
                            ZedLog.Log("ProcessQueueEntry done (" + job.JobId.ToString(CultureInfo.InvariantCulture) + ")");
                            break;
                        default:
                            // An unrecognised type lands in the general catch block below, and the
                            // job is marked failed.
                            throw new ArgumentException("Unknow job type: " + job.JobType);
                    }
                }
                catch (RetryableException ex)
                {
                    ZedLog.Log(LogCategory.Error, ex.ToString().Replace(Environment.NewLine, " $$ "));
                    if (job.RetriesLeft > 0)
                    {
                        // The extra true argument is passed only while retries remain.
                        db.SetJobCompleted(job.JobId, false, true);
                    }
                    else
                    {
                        db.SetJobCompleted(job.JobId, false);
                    }
                }
                catch (Exception ex)
                {
                    ZedLog.Log(LogCategory.Error, ex.ToString());
                    db.SetJobCompleted(job.JobId, false);
                }
            }
            ZedLog.Log("ProcessQueue done");
        }
    }
}
