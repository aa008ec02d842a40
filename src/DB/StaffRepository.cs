/*
 * Looks up the trimmed USER_NAME of a STAFF row in the patients database. A doctor code is used
 * unless it is empty or "???"; otherwise the staff id is used. With neither, an empty string
 * returns before any query. No matching row also yields an empty string, and only the first row
 * read is used.
 */
namespace RenleRio.DB
{
    using System;
    using System.Text;
    using System.Data.Common;
    using System.Data;

    public class StaffRepository
    {
        public static string getUsername(string doctorCode, string staffCode)
        {
            string username = "";
           
            string strHealthSQL = "";
            using (DatabaseAccess dbA = new DatabaseAccess(Common.SessionContext.DatabaseSession))
            {
                // "???" counts as no doctor code, so the staff id is tried instead.
                if (!String.IsNullOrEmpty(doctorCode) && !doctorCode.Equals("???"))
                {
                    strHealthSQL = String.Format("SELECT USER_NAME FROM STAFF WHERE DOCTOR_CODE='{0}'", SqlLiteral.Escape(doctorCode));    
                }
                else if(!String.IsNullOrEmpty(staffCode))
                {
                    strHealthSQL = String.Format("SELECT USER_NAME FROM STAFF WHERE STAFF_ID='{0}'", SqlLiteral.Escape(staffCode));    
                }
                else{
                    return "";
                }
                using (DbCommand dbc = dbA.getPatientsCommand(strHealthSQL))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            username = dbr.GetString(dbr.GetOrdinal("USER_NAME")).Trim();
                        }
                    }
                }  
            }
            return username;
        }
    }

}
