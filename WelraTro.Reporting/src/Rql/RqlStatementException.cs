/*
 * Exception carrying only a message; the visitor below throws it when a condition has no value.
 */
using System;

namespace WelraTro.Reporting.Rql
{
    public class RqlStatementException : Exception
    {
        public RqlStatementException(string msg) : base(msg)
        {
        }
    }
}
