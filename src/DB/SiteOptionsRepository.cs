/*
 * Reads site-wide settings, mostly from CRS_SITE_OPTIONS in the clinical database, plus a
 * per-clinic certificate id from CLINICS through the patients database. Each method opens its own
 * DatabaseAccess from the session and reads at most one row, so when a query returns several rows
 * only the first row read counts. Flags are stored as text and count as set only when exactly "Y",
 * compared case-sensitively and without trimming.
 */
namespace RenleRio.DB
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Data.Common;
    using System.Data;
    using RenleRio.Common;
    using RenleRio.Messaging.Argus;

    public static class SiteOptionsRepository
    {
        public static string GetSiteCertificateID()
        {
            string ret = "";
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                ret = dbA.GetStringFromClinical("SITE_CERTIFICATE_ID", "Select SITE_CERTIFICATE_ID From CRS_Site_Options");
            }
            return ret;
        }

        public static string GetClinicCertificateID(string ClinicCode)
        {
            string ret = "";
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string sSql = "SELECT CLINIC_CERTIFICATE_ID FROM CLINICS WHERE CLINIC_CODE='{0}'";
                // The clinic code is escaped and quoted, and the lookup goes to the patients
                // database, not the clinical one.
                ret = dbA.GetStringFromPatient("CLINIC_CERTIFICATE_ID", string.Format(sSql, SqlLiteral.Escape(ClinicCode)));
            }
            return ret;
        }

        /// <summary>
        /// Returns the first row read among those marked active and never returns null. When no row
        /// is active, ArgusSendException is thrown instead.
        /// </summary>
        public static ArgusConnectionDetail GetArgusConnectionDetail()
        {
            ArgusConnectionDetail ret = null;

            using (DatabaseAccess dba = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string strSql = "SELECT ARGUS_SMD_URI, ARGUS_SMD_USERNAME, ARGUS_SMD_PASSWORD FROM CRS_SITE_OPTIONS WHERE (ARGUS_SMD_ACTIVE = 'Y')";
                using (DbCommand dbc = dba.getClinicalCommand(strSql))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            ret = new ArgusConnectionDetail();
                            // Whitespace and then any slashes are trimmed from both ends before
                            // the fixed service path is appended. The stored base address
                            // therefore joins the path with exactly one slash, whether or not it
                            // ended in one.
                            ret.Uri = dbr.GetString(dbr.GetOrdinal("ARGUS_SMD_URI")).Trim().Trim('/') + "/ArgusWebServiceAPI/ArgusWebServiceAPI";
                            ret.Username = dbr.GetString(dbr.GetOrdinal("ARGUS_SMD_USERNAME")).Trim();
                            ret.Password = dbr.GetString(dbr.GetOrdinal("ARGUS_SMD_PASSWORD")).Trim();  
                        }
                        else
                        {
                            throw new ArgusSendException("Argus SMD is not active");
                        }
                    }
                }     
            }
            return ret;
        }

        /// <summary>
        /// Returns false when the options table has no row.
        /// </summary>
        public static bool HealthlinkSMDSupport()
        {
            var ret = false;
            using (DatabaseAccess dba = new DatabaseAccess(SessionContext.DatabaseSession))
            {
               var msql = "SELECT HEALTHLINK_SMD_ACTIVE FROM CRS_SITE_OPTIONS";

                using (DbCommand dbc = dba.getClinicalCommand(msql))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            ret = dbr.GetString(dbr.GetOrdinal("HEALTHLINK_SMD_ACTIVE")).Equals("Y");  
                        }
                    }
                }     
            }
            return ret;
        }

        /// <summary>
        /// Joins the site options with CRS_MESSAGE_PROVIDER on the configured provider id. Without
        /// a joined row it returns false and an empty path. The upload path is output as stored,
        /// even when the provider is inactive.
        /// </summary>
        public static bool SMDSupport(out string uploadPath)
        {
            bool ret = false;
            uploadPath = "";
            using (DatabaseAccess dba = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                var msql = "SELECT CSO.SMD_MESSAGE_PROVIDER_ID, MP.IS_ACTIVE, MP.UPLOAD_PATH FROM CRS_SITE_OPTIONS CSO, CRS_MESSAGE_PROVIDER MP WHERE CSO.SMD_MESSAGE_PROVIDER_ID=MP.MESSAGE_PROVIDER_ID";

                using (DbCommand dbc = dba.getClinicalCommand(msql))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            ret = dbr.GetString(dbr.GetOrdinal("IS_ACTIVE")).Equals("Y");
                            uploadPath = dbr.GetString(dbr.GetOrdinal("UPLOAD_PATH"));
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the USE_ERX flag. Server and port are output with whitespace and slashes trimmed
        /// from both ends whether or not the flag is set, and they stay empty when the table has no
        /// row.
        /// </summary>
        public static bool ErxConnectionDetails(out string erxServer, out string erxPort )
        {
            erxServer = "";
            erxPort = "";
            var use_erx = false;

            using (DatabaseAccess dba = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string strSql = "Select USE_ERX, ERX_SERVER, ERX_PORT from crs_site_options";
                using (DbCommand dbc = dba.getClinicalCommand(strSql))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            use_erx = dbr.GetString(dbr.GetOrdinal("USE_ERX")).Equals("Y");
                            erxServer = dbr.GetString(dbr.GetOrdinal("ERX_SERVER")).Trim().Trim('/');
                            erxPort = dbr.GetString(dbr.GetOrdinal("ERX_PORT")).Trim().Trim('/');
                        }
                    }
                }
            }
            return use_erx;
        }
    }

}
