using Renmera.Common;

namespace RenleRio {

    public class Config
    {
        /// <summary>
        /// Read lazily on first access and cached for the life of the process.
        /// </summary>
        private static string officeAppServerIniLocation = null;
        /// <summary>
        /// Location of officeapp_srv.ini file.
        /// </summary>
        public static string OfficeAppServerIniLocation
        {
            get
            {
                if(officeAppServerIniLocation == null)
                    officeAppServerIniLocation = Utils.GetOfficeAppServerIni();
                return officeAppServerIniLocation;
            }
        }

        private static string cdaPackageDumpPath = null;
        /// <summary>
        /// Path to dump the generated CDA packages, as specified in the ini file.
        /// NOTE: This is a testing only feature not to be used in a production environment
        /// </summary>
        public static string CDAPackageDumpPath
        {
            get
            {
                // An empty setting is also cached, so a missing key is looked up only once.
                if (cdaPackageDumpPath == null)
                {
                    cdaPackageDumpPath = IniFileUtils.GetIniSetting(OfficeAppServerIniLocation, "Testing Only (do not use on client sites)", "CDAFileDumpPath", "");
                    // Appending a trailing backslash lets callers join a file name directly, e.g.
                    // "C:\dump" becomes "C:\dump\".
                    if (!string.IsNullOrEmpty(cdaPackageDumpPath) && !cdaPackageDumpPath.EndsWith("\\"))
                    {
                        cdaPackageDumpPath += "\\";
                    }
                }

                return cdaPackageDumpPath;
            }
        }
    }
}
