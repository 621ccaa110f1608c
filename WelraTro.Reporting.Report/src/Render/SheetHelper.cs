/*
 * Prepares worksheet names and named ranges for Excel output. GetValidSheetName replaces invalid
 * characters, cuts long names down to the maximum with a trailing ellipsis and, when given an
 * existence check, appends (1), (2) and so on until the name is free. BuildNamedRanges turns each
 * collected range into text and registers it through the callback. Any range that is too long or
 * has too many areas is split into _L and _R parts.
 */
namespace WelraTro.Reporting.Report.Render
{
    using System;
    using System.Globalization;
    using System.Text;
    using WelraTro.Reporting.Report.Excel;
    using WelraTro.Reporting.Report.Instance;
    using WelraTro.Toolkit.Text;

    public static class SheetHelper
    {
        public static string GetValidSheetName(string name, Func<string, bool> checkExisting = null)
        {
            var safeName = new StringBuilder(name);
            var nameLength = safeName.Length;
            if (nameLength == 0)
                safeName.Append(" "); // whatever, blank not allowed
            else
            {
                foreach (var invalidChar in ExcelConstants.INVALID_SHEET_CHARACTERS)
                    safeName.Replace(invalidChar, '_');

                var maxLength = ExcelConstants.MAX_SHEETNAME_LENGTH;
                var ellipses = "...";
                // Here name and safeName have the same length, because each replacement swaps one
                // character for one. With maximum M, a name of M+5 characters keeps its first M-3
                // characters and gains the ellipsis, ending at exactly M.
                if (name.Length > maxLength)
                {
                    // Remove an extra ... as an indicator that the sheet name doesn't include whole description
                    safeName.Remove(maxLength - ellipses.Length, safeName.Length - maxLength + ellipses.Length).Append(ellipses);
                }
            }

            if (checkExisting != null)
            {
                var extension = 0;
                var appending = 0;
                var maxLength = ExcelConstants.MAX_SHEETNAME_LENGTH;
                var ellipses = "...";

                // Loops until checkExisting returns false; each pass first strips the previous
                // suffix, whose length is held in appending. Example: if Sales is taken the result
                // is Sales(1), and if that is taken too, Sales(2).
                while (checkExisting(safeName.ToString()))
                {
                    safeName.Remove(safeName.Length - appending, appending);
                    var suffix = "(" + (++extension) + ")";
                    appending = suffix.Length;

                    // When the suffix would push the name past the maximum, the name is cut so
                    // that the text, the ellipsis and the suffix add up to exactly the maximum; a
                    // longer suffix such as (10) triggers a fresh cut.
                    if (safeName.Length + suffix.Length > maxLength)
                        safeName.Remove(maxLength - suffix.Length - ellipses.Length, safeName.Length - maxLength + suffix.Length + ellipses.Length).Append(ellipses); // Remove an extra ... as an indicator that the sheet name doesn't include whole description

                    safeName.Append(suffix);
                }
            }
            return safeName.ToString();
        }

        /// <summary>
        /// listSeparator must hold at least one character, because its first character is passed on
        /// for splitting.
        /// </summary>
        public static void BuildNamedRanges(Action<string, string> addNamedRange, RangeBuilderCollection ranges, string listSeparator = ",")
        {
            foreach (var item in ranges)
            {
                var r = item.Value.ToString(true, listSeparator);
                SplitNamedRange(addNamedRange, item.Value.Sheet, item.Key, r, listSeparator[0]);
            }
        }

        static void SplitNamedRange(Action<string, string> addNamedRange, string sheetName, string key, string rangeStr, char listSeparator)
        {
            // Each half is checked again, so a range can split further into key_L_L, key_L_R and
            // so on. The halves are registered before key, which then refers to the two halves
            // joined by the separator.
            if (rangeStr.Length > ExcelConstants.MAX_FORMULA_LENGTH || rangeStr.CountChar(listSeparator) > ExcelConstants.MAX_NAMED_RANGE_AREAS)
            {
                string left, right;
                if (rangeStr.Divide(listSeparator, out left, out right))
                {
                    var leftName = key + "_L";
                    var rightName = key + "_R";

                    SplitNamedRange(addNamedRange, sheetName, leftName, left, listSeparator);
                    SplitNamedRange(addNamedRange, sheetName, rightName, right, listSeparator);

                    addNamedRange(ExcelAddress.ToRangeString(sheetName, key), ExcelAddress.ToRangeString(sheetName, leftName) + listSeparator.ToString(CultureInfo.InvariantCulture) +
                        ExcelAddress.ToRangeString(sheetName, rightName));
                }
                else if (!string.IsNullOrEmpty(left))
                    throw new ArgumentException("Range string exceeds boundaries, but could not be divided.", "rangeStr");
            }
            else
                addNamedRange(ExcelAddress.ToRangeString(sheetName, key), rangeStr);
        }
    }
}
