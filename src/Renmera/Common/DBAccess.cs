using System.Text.RegularExpressions;
using FirebirdSql.Data.FirebirdClient;

namespace Renmera.Common
{
    /// <summary>
    /// The Firebird login, from officeapp_srv.ini [Database Login] User and Password.
    /// </summary>
    public static class DBAccess
    {
        public static string User
        {
            get { return IniFileUtils.GetIniSetting(Utils.GetOfficeAppServerIni(), "Database Login", "User", ""); }
        }

        public static string GetPassword()
        {
            return IniFileUtils.GetIniSetting(Utils.GetOfficeAppServerIni(), "Database Login", "Password", "");
        }

        /// <summary>
        /// The builder's connection string without the quotes the builder may put around the
        /// password; they stay when the password needs them (a ';', a quote, or spaces at either end).
        /// </summary>
        public static string removeEnclosureFromPasswordInDbConnString(FbConnectionStringBuilder builder)
        {
            return Regex.Replace(builder.ConnectionString, "(?i)(password=)(\"|')(.*?)\\2(?=;|$)",
                m => m.Groups[3].Value.IndexOfAny(new[] { ';', '"', '\'' }) >= 0 || m.Groups[3].Value.Trim() != m.Groups[3].Value ? m.Value : m.Groups[1].Value + m.Groups[3].Value);
        }
    }

    /// <summary>
    /// The MS SQL login, from officeapp_srv.ini [MS SQL Login] UserId and Password.
    /// </summary>
    public static class SqlHelperLocal
    {
        public static string SqlUserId
        {
            get { return IniFileUtils.GetIniSetting(Utils.GetOfficeAppServerIni(), "MS SQL Login", "UserId", ""); }
        }

        public static string SqlPassword
        {
            get { return IniFileUtils.GetIniSetting(Utils.GetOfficeAppServerIni(), "MS SQL Login", "Password", ""); }
        }
    }
}
