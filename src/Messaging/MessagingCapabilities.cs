/*
 * Pushes service-category updates for every configured database session. PublishAllDatabases
 * fetches the sessions and calls Publish on each one. Publish opens database access on the
 * session's server port. When ArgusSmdEnabled reports true, it uses the stored username, password
 * and URI to run UpdateArgusServiceCategories, and logs an error if that returns false. Failures
 * are logged rather than passed to the caller.
 */
using System;
using System.ServiceProcess;  // add reference
using System.Configuration.Install;  // add reference
using System.Timers;
using System.Xml.XPath;
using System.Xml.Serialization;
using Renmera.Common;
using RenleRio.WebService.DB;
using RenleRio.Messaging.Argus;

namespace RenleRio.Messaging
{
    public class MessagingCapabilities
    {
        private static void Publish(DatabaseSession session)
        {
            using (ClinicalWebServiceDatebaseAccess dba = new ClinicalWebServiceDatebaseAccess(session.ServerPort))
            {
                // publish ARGUS Service Categories
                if (dba.ArgusSmdEnabled())
                {
                    using (ArgusWrapper aw = new ArgusWrapper(dba.ArgusUsername, dba.ArgusPassword, dba.ArgusUri))
                    {
                        if (!aw.UpdateArgusServiceCategories())
                            ZedLog.Log(LogCategory.Error, "ERROR UpdateArgusServiceCategories");
                    }
                }
            }
        }

        public void PublishAllDatabases( )
        {
            try
            {
                DateTime startTime = DateTime.Now;
                ZedLog.Log("PublishAllDatabases starting");

                // Open series of connections to all sites
                // run each query
                System.Collections.Generic.List<DatabaseSession> sessions = DatabaseSessionHandler.GetSessions();
                foreach (DatabaseSession session in sessions)
                {
                    // A failure in one session is caught here so the remaining sessions still run;
                    // the log names only the clinical and patient database names, not the
                    // exception.
                    try
                    {
                        // Put additional publishes here!
                        Publish(session);
                    }
                    catch (Exception)
                    {
                        ZedLog.Log("Exception in session Clinical \"" + session.ClinicalDBName + "\", patients \"" + session.PatientsDBName + "\"");
                    }
                }
                ZedLog.Log("PublishAllDatabases exiting after " + (int)(DateTime.Now - startTime).TotalMilliseconds + "ms");
            }
            catch (Exception exc)
            {
                // Reached for errors outside the per-session loop, such as GetSessions failing;
                // the exception is logged and not rethrown.
                ZedLog.Log("PublishAllDatabases " + exc.ToString());
            }
        }
    }
}
