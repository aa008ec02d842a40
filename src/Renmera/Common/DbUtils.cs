using System;
using System.Data.Common;

namespace Renmera.Common
{
    public static class DbUtils
    {
        /// <summary>
        /// Adds a parameter named "@" + name (the "@" is added when missing); null is sent as
        /// DBNull.
        /// </summary>
        public static void AddParameter(DbCommand cmd, string name, object value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = name.StartsWith("@") ? name : "@" + name;
            parameter.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
        }
    }
}
