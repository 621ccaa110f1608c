using System;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
    public static class ReplacerExtensions
    {
        /// <summary>
        /// Replaces the parameter markers with the values and removes any quotes in the range
        /// </summary>
        public static string RemoveQuotes(this IStringReplacer replacer, string s)
        {
            // Parameter markers are replaced first, so quotes that come from the substituted
            // values are stripped too.
            var s3 = replacer.Replace(s);
            var ranges = RangeBuilder.ToRange(s3, '\'');
            return RangeBuilder.ToString(ranges, true);
        }
    }
}
