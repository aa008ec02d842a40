/*
 * Opens a pair of connections, clinical and patient, to either MS SQL Server or Firebird, as the
 * session decides, and offers helpers that build commands of the matching provider type, run SQL,
 * read one string from the first row and format dates and nullable values as SQL literals. The
 * runtime type of the connection doubles as the dialect flag: the date helpers and command
 * factories test whether the connection is a SqlConnection or an FbConnection. Both connections
 * are opened in the constructor and disposed together in Dispose, which is why callers such as
 * PcehrCommon.PopulatePcehrVO wrap an instance in a using block.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using JetBrains.Annotations;
using Nehta.VendorLibrary.Common;
using Renmera.Common;

namespace RenleRio.DB
{
    public class DatabaseAccess : IDisposable
    {

        public DbConnection ClinicalConnection { get; private set; }
        public DbConnection PatientConnection { get; private set; }

        [NotNull]
        public string SqlDateTime(DateTime dateTime) {
            //MS SQL
            if (ClinicalConnection is SqlConnection)
            {
                 // MS SQL gets a compact date, a literal T, then the time. The invariant culture
                 // keeps the separators fixed whatever the server locale is. No quotes are added
                 // here, unlike in SqlInsertUpdateDateTime.
                 return dateTime.ToString("yyyyMMdd\\THH:mm:ss", CultureInfo.InvariantCulture);
            }
            //FB
            else
            {
                // Firebird gets a month-first date with slashes. Both branches test only
                // ClinicalConnection, so the format chosen is also the one used for
                // patient-database SQL.
                return dateTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

      /// <summary>
      /// Returns either a quoted literal in the same dialect format as SqlDateTime or the bare
      /// keyword NULL, so the result can be spliced straight into INSERT or UPDATE text. A null
      /// argument gives NULL without quotes.
      /// </summary>
      public string SqlInsertUpdateDateTime(DateTime? dateTime)
      {
        if (dateTime.HasValue)
        {
          //MS SQL
          if (ClinicalConnection is SqlConnection)
          {
            return "'" + dateTime.Value.ToString("yyyyMMdd\\THH:mm:ss", CultureInfo.InvariantCulture) + "'";
          }
          //FB
          return "'" + dateTime.Value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "'";

        }
        else
        {
          return "NULL";
        }
      }

      /// <summary>
      /// Static because an integer literal is the same in both dialects. For example, 42 gives 42
      /// and null gives NULL.
      /// </summary>
      public static string SqlInsertUpdateInt(int? number)
      {
        if (number.HasValue)
          return number.Value.ToString();

        return "NULL";
      }

      #region Constructor

      /// <summary>
      /// Finds the session whose ServerPort matches. Find returns null when none matches, and the
      /// ?? throw then fails the constructor chain before any connection is opened.
      /// </summary>
      public DatabaseAccess(int port)
          : this(DatabaseSessionHandler.GetSessions().Find(s => s.ServerPort == port) ?? throw new ApplicationException("Database Server Port " + port + " not found"))
      {
      }

      /// <summary>
      /// The session decides the dialect. For MS SQL, one server and the patients database name
      /// serve both connections; for Firebird, separate clinical and patients paths are used.
      /// </summary>
      public DatabaseAccess(DatabaseSession session)
        {
            if (session == null)
                throw new Exception("session cannot be null");

            if (session.isMsSql())
            {
                InitMsSql(session.OfficeServerName, session.PatientsDBName);
            }
            else
            {
                InitFb(session.ClinicalDBName, session.PatientsDBName);
            }


        }




        /// <summary>
        /// Both connections get the same connection string, so they reach the same database on the
        /// office server, but they remain two separate connection objects.
        /// </summary>
        private void InitMsSql(string serverName, string dbName)
        {
            string conString = string.Format("Server={0};Database={1};User Id={2}; Password={3};", serverName, dbName,
                                             SqlHelperLocal.SqlUserId, SqlHelperLocal.SqlPassword);

            ClinicalConnection = new SqlConnection(conString);
            ClinicalConnection.Open();

            PatientConnection = new SqlConnection(conString);
            PatientConnection.Open();

        }


        private void InitFb(string clinicalPath, string patientsPath)
        {
            ClinicalConnection = new FbConnection(GetFbConnectionString(clinicalPath));
            ClinicalConnection.Open();

            PatientConnection = new FbConnection(GetFbConnectionString(patientsPath));
            PatientConnection.Open();
        }

        /// <summary>
        /// The database string is split at its first colon into server and path. For example,
        /// "dbhost:C:\data\clin.fdb" gives server "dbhost" and path "C:\data\clin.fdb", because the
        /// drive-letter colon stays in the path. A string with no colon makes IndexOf return -1,
        /// and Substring(0, -1) throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetFbConnectionString(string database)
        {
            string serverName = database.Substring(0, database.IndexOf(':'));
            string path = database.Substring(database.IndexOf(':') + 1);

            // Pooling keeps between 1 and 10 connections per distinct string. A connect attempt
            // waits up to 10 seconds, and the port is fixed at 3050.
            FbConnectionStringBuilder dbConnectionStringBuilder = new FbConnectionStringBuilder
            {
                ConnectionTimeout = 10,
                MinPoolSize = 1,
                MaxPoolSize = 10,
                Pooling = true,
                UserID = Renmera.Common.DBAccess.User,
                Password = Renmera.Common.DBAccess.GetPassword(),
                Database = path,
                DataSource = serverName,
                Port = 3050,

               
            };

            string connString =
              Renmera.Common.DBAccess.removeEnclosureFromPasswordInDbConnString(dbConnectionStringBuilder);
            return connString;
        }

        #endregion constructor

        #region Dispose
        /// <summary>
        /// Disposes both connections. Commands created by the factories below are bound to these
        /// connections, so they must not be used after this call.
        /// </summary>
        public void Dispose()
        {
            ClinicalConnection.Dispose();

            PatientConnection.Dispose();
        }
        #endregion Dispose


        /// <summary>
        /// Any connection that is not an FbConnection is cast to SqlConnection. The patient-side
        /// factory below follows the same rule for PatientConnection.
        /// </summary>
        public DbCommand getClinicalCommand(string sql)
        {
            //FB
            if (ClinicalConnection is FbConnection)
            {
                return new FbCommand(sql, (FbConnection)ClinicalConnection);
            }
            //MS SQL
            return new SqlCommand(sql, (SqlConnection)ClinicalConnection);
        }

        public DbCommand getPatientsCommand(string sql)
        {
            //FB
            if (PatientConnection is FbConnection)
            {
                return new FbCommand(sql, (FbConnection)PatientConnection);
            }
            //MS SQL
            return new SqlCommand(sql, (SqlConnection)PatientConnection);
        }
        


        /// <summary>
        /// Returns the named column from the first row, or "" when there are no rows. A NULL value
        /// throws from GetString. The command runs in the given transaction, if any.
        /// </summary>
        public string GetStringFromClinical(string fieldName, string sql, DbTransaction transaction = null)
        {
            string value = "";
            using (DbCommand cmd = getClinicalCommand(sql))
            {
                // A null transaction runs the command outside any transaction.
                cmd.Transaction = transaction;
                ZedLog.Log(LogCategory.Information, "GetScalarDBValue cmd = " + sql);
                using (DbDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        value = rdr.GetString(rdr.GetOrdinal(fieldName))??"";
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Same contract as GetStringFromClinical, run on the patient connection: "" when there are
        /// no rows, and otherwise the named column of the first row.
        /// </summary>
        public string GetStringFromPatient(string fieldName, string sql, DbTransaction transaction = null)
        {
            string value = "";
            using (DbCommand cmd = getPatientsCommand(sql))
            {
                cmd.Transaction = transaction;
                ZedLog.Log(LogCategory.Information, "GetScalarDBValue cmd = " + sql);
                using (DbDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        value = rdr.GetString(rdr.GetOrdinal(fieldName)) ?? "";
                    }
                }
            }
            return value;
        }

      /// <summary>
      /// Returns the affected row count. A provider error is rethrown as RenmeraException with the
      /// SQL text in the message and the original exception kept as the inner exception.
      /// </summary>
      public int ClinicalExecSql(string sql)
        {
            using (DbCommand cmd = getClinicalCommand(sql))
            {
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (DbException sqlex)
                {
                    throw new RenmeraException("Error " + sqlex.Message + " executing sql [" + sql + "]", sqlex);
                }
            }
        }

        public int PatientsExecSql(string sql)
        {
            using (DbCommand cmd = getPatientsCommand(sql))
            {
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (DbException sqlex)
                {
                    throw new RenmeraException("Error " + sqlex.Message + " executing sql [" + sql + "]", sqlex);
                }
            }
        }

      /// <summary>
      /// Maps a database NULL to null instead of letting GetDateTime throw. The column is looked up
      /// by name on each call.
      /// </summary>
      public static DateTime? GetDateTime(DbDataReader reader, string columnName)
      {
        int ordinal = reader.GetOrdinal(columnName);
        if (!reader.IsDBNull(ordinal))
          return reader.GetDateTime(ordinal);
        return null;
      }
  }
}
