namespace WelraTro.DataAccess
{
    public static class DateFormatHelpers
    {
        /// <summary>
        /// Helper method in case a client is using a Sql 2000 query which is heavy dependent of the sql date format,
        /// will ensure that the the dates are interpreted correctly according to the databases preferences
        /// </summary>
        public static string GetSqlQueryWithDateFormat(string sql)
        {
            return "SET DATEFORMAT ymd; SET DATEFIRST 7;" + sql;
        }
    }
}
