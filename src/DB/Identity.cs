/*
 * Fetches the next number from a named identity source and picks the SQL by the connection's
 * runtime type. A Firebird connection reads a generator through GEN_ID. Any other connection is
 * cast to SqlConnection and runs a stored procedure, with the name bound as a parameter. Because
 * the Firebird generator name is written into the query text, it is checked against a character
 * whitelist first.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using RenleRio.Common;

namespace RenleRio.DB
{
    public static class Identity
    {
        public static int GetNextGeneratorID(string generatorName, DbConnection dbConnection)
        {
            // Stays -1 when the reader returns no row.
            int result = -1;

            string queryString = "";
            if (dbConnection is FbConnection)
            {
                // A generator name is an identifier rather than a value, so it cannot be bound as
                // a parameter; only letters, digits, '_' and '$' are let through before
                // formatting.
                if (!IsValidGeneratorName(generatorName))
                    throw new ArgumentException("Invalid generator name: " + generatorName, "generatorName");
                // GEN_ID(name,1) advances the generator by one and returns the new value, and
                // RDB$DATABASE has exactly one row, so a single value comes back.
                queryString = String.Format("SELECT GEN_ID({0},1) As NextId FROM RDB$DATABASE;", generatorName);
            }
            else
                queryString = "EXEC stpGetNextId @IdName=@IdName";

            // Any connection that is not an FbConnection is cast to SqlConnection, so any other
            // provider's connection fails here with InvalidCastException.
            using (DbCommand cmd = dbConnection is FbConnection ? 
                                        (DbCommand)new FbCommand(queryString, (FbConnection)dbConnection) 
                                        : new SqlCommand(queryString, (SqlConnection)dbConnection))
            {
                SqlCommand sqlCommand = cmd as SqlCommand;
                if (sqlCommand != null)
                    sqlCommand.Parameters.AddWithValue("@IdName", generatorName ?? "");

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first column of the first row is read, as an Int32.
                    if (reader.Read())
                        result = reader.GetInt32(0);
                }
            }

            return result;
        }

        private static bool IsValidGeneratorName(string generatorName)
        {
            // Null or empty names are rejected. Char.IsLetterOrDigit also accepts non-ASCII
            // Unicode letters and digits.
            if (String.IsNullOrEmpty(generatorName))
                return false;
            foreach (char c in generatorName)
            {
                if (!Char.IsLetterOrDigit(c) && c != '_' && c != '$')
                    return false;
            }
            return true;
        }
    }
}
