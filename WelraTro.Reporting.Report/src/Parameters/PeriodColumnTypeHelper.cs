using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Parameters
{
    /// <summary>
    /// Helper class that identifies the parameter type based on the attribute name pattern
    /// </summary>
    public static class PeriodColumnTypeHelper
    {
        /// <summary>
        /// Identifies the parameter type for a specific column name
        /// </summary>
        /// <param name="attribute">The column name</param>
        /// <returns>The parameter type</returns>
        public static PeriodColumnType GetColumnType(string attribute)
        {
            // Order matters: id suffixes are checked first, so a name like "Year.Id" is an Id, not
            // a Year.
            if (attribute.EndsWithInvariant(".PeriodId", true) ||
                attribute.EndsWithInvariant(".Id", true) ||
                attribute.EndsWithInvariant(".PERIOD", true))
            {
                return PeriodColumnType.Id;
            }
            else if (attribute.ContainsInvariant("PeriodIn", true) ||
                attribute.ContainsInvariant("FiscPer", true) ||
                attribute.ContainsInvariant("Index", true))
            {
                // "Index" is matched anywhere, so any name containing it counts as a period
                // column.
                return PeriodColumnType.Period;
            }
            else if (attribute.ContainsInvariant("Year", true))
            {
                return PeriodColumnType.Year;
            }

            // Names matching none of the patterns fall back to Other; a null attribute is not
            // handled here.
            return PeriodColumnType.Other;
        }
    }
}
