using System;
using System.Collections.Generic;
using System.Threading;
using Renmera.Common;

namespace RenleRio.Common
{
    /// <summary>
    /// Stores the database session and proxy node for each logged in client on the server in Thread safe way
    /// </summary>
    public static class SessionContext
    {
        /// <summary>
        /// ThreadStatic fields start at their default on every thread, so each request thread must
        /// call SetDatabaseSessionAndServerPort before reading them.
        /// </summary>
        [ThreadStatic]
        private static DatabaseSession _databaseSession = null;

        [ThreadStatic]
        private static int _serverPort = 0;

        // Lists must be thread safe lock allows only one thread as a time in - 
        // this is a lock for the whole list
        private static object lockvar = new object();

        /// <summary>
        /// Shared by all threads and loaded once on first use; later changes to the sessions are
        /// not picked up while this process runs.
        /// </summary>
        private static List<Renmera.Common.DatabaseSession> _databaseSessionList = null;


        /// <summary>
        /// Gets or sets the store the database session for this thread
        /// </summary>
        public static DatabaseSession DatabaseSession
        {
            get
            {
                return _databaseSession;
            }
            set 
            { 
                _databaseSession = value;
            }
        }

        /// <summary>
        /// Gets or sets the server port for this thread
        /// </summary>
        public static int ServerPort
        {
            get
            {
                return _serverPort;
            }
            set
            {
                _serverPort = value;
            }
        }

        /// <summary>
        /// Double-checked locking, so only the first caller pays for the lock and GetSessions runs
        /// at most once.
        /// </summary>
        private static void PopulateDatabaseSessionList()
        {
            if (_databaseSessionList == null)
            {
                // Lock until the session list is fully loaded
                lock (lockvar)
                {
                    if (_databaseSessionList == null)
                    {
                        _databaseSessionList = DatabaseSessionHandler.GetSessions();
                    }
                }
            }
        }
        /// <summary>
        /// Set the database session for the current logged in client
        /// </summary>
        /// <param name="serverPort"></param>
        public static void SetDatabaseSessionAndServerPort(int serverPort)
        {
            PopulateDatabaseSessionList();

            bool found = false;
            // The first session with a matching port wins, so duplicate ports in the list resolve
            // to the earliest entry.
            for (int i = 0; i < _databaseSessionList.Count; i++)
            {
                if (_databaseSessionList[i].ServerPort == serverPort)
                {
                    SessionContext.DatabaseSession = _databaseSessionList[i];
                    SessionContext.ServerPort = serverPort;
                    found = true;
                    break;
                }
            }
            // An unknown port leaves the thread's previous session and port unchanged and throws.
            if (!found)
            {
                throw new ApplicationException("Database Server Port " + serverPort.ToString() + " not found");
            }
        }
    }
}
