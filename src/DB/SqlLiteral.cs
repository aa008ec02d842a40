/*
 * Doubles each single quote for quoted SQL literals; null stays null.
 */
namespace RenleRio.DB
{
    internal static class SqlLiteral
    {
        public static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
