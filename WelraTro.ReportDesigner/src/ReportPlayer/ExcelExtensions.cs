/*
 * Extension methods on Excel interop workbooks and ranges that select, insert and delete whole
 * rows and columns relative to a starting range. GetRows and GetColumns first shift the range by
 * an offset. They then resize it to a count and widen it to entire rows or columns. InsertRows
 * builds on GetRows and can copy a template row, given by address, over the inserted block.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace WelraTro.ReportPlayer
{
    public static class ExcelExtensions
    {
        /// <summary>
        /// True only when nothing is unsaved and the workbook has a file path, so a new workbook
        /// that was never written to disk gives false.
        /// </summary>
        public static bool HasBeenSaved(this Workbook wb)
        {
            return wb.Saved && !String.IsNullOrEmpty(wb.Path);
        }

        /// <summary>
        /// Example: for a range at A5 with rowCount 3 and offset 2, the range moves down to A7 and
        /// the result is rows 7 to 9. A negative offset moves it up instead.
        /// </summary>
        public static Range GetRows(this Range range, int rowCount, int offset = 0)
        {
            if (offset != 0) range = range.Offset[offset];
            return range.Resize[rowCount].EntireRow;
        }

        public static Range GetColumns(this Range range, int columnCount, int offset = 0)
        {
            if (offset != 0) range = range.Offset[System.Reflection.Missing.Value, offset];
            return range.Resize[System.Reflection.Missing.Value, columnCount].EntireColumn;
        }

        public static void InsertRows(this Range range, Worksheet reportSheet, string address, int start, int count, bool formatRows)
        {
            Range row = GetRows(range, count, start);

            row.Insert();

            if (!formatRows)
            {
                // copy last inserted row format
                row = row.Offset[-count];
                range = reportSheet.Range[address];
                range.EntireRow.Copy(row);
            }
        }

        public static void DeleteRows(this Range range, int start, int count = 0)
        {
            Range row;
            if (count == 0)
                row = range.EntireRow;
            else
                row = GetRows(range, start - count, count);
            row.Delete();
        }

        public static void DeleteColumns(this Range range, int start, int count = 0)
        {
            Range row;
            if (count == 0)
                row = range.EntireColumn;
            else
                row = GetColumns(range, start - count, count);
            row.Delete();
        }
    }
}
