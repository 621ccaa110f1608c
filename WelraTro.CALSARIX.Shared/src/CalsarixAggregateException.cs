/*
 * Bundles several user-friendly errors into one aggregate exception and renders them as text, one
 * error per line. Both string renderings walk the inner exceptions that are UserFriendlyException
 * instances and append each one's text plus a newline. With no inner exceptions the result is an
 * empty string.
 */
using WelraTro.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelraTro.CALSARIX.Shared
{
#pragma warning disable S3925, S1165

    public class CalsarixAggregateException : AggregateException
    {
        public CalsarixAggregateException(IEnumerable<UserFriendlyException> exceptions) : base("Multiple RQL Errors", exceptions)
        {
        }

        /// <summary>
        /// Each error is rendered through its own Format(format); the joined lines keep their order
        /// in InnerExceptions.
        /// </summary>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            var sb = new StringBuilder();
            foreach (var ex in InnerExceptions.OfType<UserFriendlyException>())
            {
                sb.AppendLine(ex.Format(format));
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var ex in InnerExceptions.OfType<UserFriendlyException>())
            {
                sb.AppendLine(ex.ToString());
            }
            return sb.ToString();
        }
    }

#pragma warning restore S3925, S1165
}
