using System;
using System.Collections.Generic;
using System.Globalization;

namespace Renmera.Common
{
    /// <summary>
    /// One practice: the localhost port of its office app server and its databases. Firebird
    /// databases are "server:path"; for MS SQL OfficeServerName is the server and PatientsDBName
    /// the database.
    /// </summary>
    public class DatabaseSession
    {
        private readonly bool _msSql;

        public DatabaseSession(int serverPort, string clinicalDBName, string patientsDBName, string officeServerName, bool msSql)
        {
            ServerPort = serverPort;
            ClinicalDBName = clinicalDBName ?? "";
            PatientsDBName = patientsDBName ?? "";
            OfficeServerName = officeServerName ?? "";
            _msSql = msSql;
        }

        public int ServerPort { get; private set; }
        public string ClinicalDBName { get; private set; }
        public string PatientsDBName { get; private set; }
        public string OfficeServerName { get; private set; }

        public bool isMsSql()
        {
            return _msSql;
        }
    }

    /// <summary>
    /// Reads the sessions from officeapp_srv.ini: [Session 1], [Session 2], ... until a section has
    /// no ServerPort. Keys: ServerPort, ClinicalDB, PatientsDB, OfficeServer, MsSql (Y/N).
    /// </summary>
    public static class DatabaseSessionHandler
    {
        public static List<DatabaseSession> GetSessions()
        {
            List<DatabaseSession> sessions = new List<DatabaseSession>();
            string ini = Utils.GetOfficeAppServerIni();
            for (int i = 1; ; i++)
            {
                string section = "Session " + i.ToString(CultureInfo.InvariantCulture);
                string port = IniFileUtils.GetIniSetting(ini, section, "ServerPort", "");
                if (port.Length == 0)
                    break;
                int serverPort;
                if (!int.TryParse(port, NumberStyles.Integer, CultureInfo.InvariantCulture, out serverPort))
                {
                    ZedLog.Log(LogCategory.Error, "officeapp_srv.ini [" + section + "] ServerPort is not a number: " + port);
                    continue;
                }
                sessions.Add(new DatabaseSession(serverPort,
                    IniFileUtils.GetIniSetting(ini, section, "ClinicalDB", ""),
                    IniFileUtils.GetIniSetting(ini, section, "PatientsDB", ""),
                    IniFileUtils.GetIniSetting(ini, section, "OfficeServer", ""),
                    Utils.YNToBoolean(IniFileUtils.GetIniSetting(ini, section, "MsSql", "N"))));
            }
            return sessions;
        }
    }
}
