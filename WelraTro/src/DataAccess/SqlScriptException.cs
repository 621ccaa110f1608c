/*
 * Exception that keeps the SQL text involved next to the message and inner exception, exposed
 * read-only through Sql.
 */
using System;

namespace WelraTro.DataAccess
{
    public class SqlScriptException : Exception
    {
        public string Sql { get; }

        public SqlScriptException(string message, string sql, Exception innerException)
            : base(message, innerException)
        {
            this.Sql = sql;
        }
    }
}
