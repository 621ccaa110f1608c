namespace WelraTro.ReportDesigner
{
    using Microsoft.Office.Interop.Excel;
    using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
    using Reporting.Report.Excel;
    using ReportPlayer;
    using System;

    internal static class ExcelDesignerExtensions
    {
        /// <summary>
        /// Returns true as soon as any formula cell in the range has a match of the parameter
        /// pattern, and false for a null range.
        /// </summary>
        public static bool ContainsSolrodorFormula(this Range range)
        {
            var found = range;

            if (found != null)
            {
                // Ranges larger than 100 cells are clipped to the used range, so selecting whole
                // columns does not walk every empty cell.
                if (found.Count > 100)
                {
                    found = ExcelHelper.Default.Intersect(range, range.Worksheet.UsedRange);
                }

                // The intersection is null when the range lies entirely outside the used range.
                if (found != null)
                {
                    foreach (Microsoft.Office.Interop.Excel.Range cell in found)
                    {
                        if (ExcelHelper.HasFormula(cell))
                        {
                            string formula = cell.Formula;
                            var matches = ExcelFunctions.RegexParams.Matches(formula);
                            if (matches.Count > 0)
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a mapping entry for every formula cell that MappingCell.Create accepts; cells for
        /// which it returns null are dropped.
        /// </summary>
        public static MappingCells FindCells(this Range range, MetaInfo meta)
        {
            var mappingCells = new MappingCells();

            Range cells = GetFormulaRange(range);
            if (cells != null)
            {
                foreach (Range cell in cells)
                {
                    MappingCell mappingCell = MappingCell.Create(meta, cell);
                    if (mappingCell != null)
                        mappingCells.Add(mappingCell);
                }
            }
            return mappingCells;
        }

        /// <summary>
        /// Returns the formula cells of the worksheet that fall inside the range, or null when
        /// there are none.
        /// </summary>
        private static Range GetFormulaRange(Range range)
        {
            Range cells = null;

            var currentEnableEvents = Globals.ThisAddIn.Application.EnableEvents;

            try
            {
                // need to disable the events, as this will trigger the Excel change event
                // which we already have running in this thread.  This may cause a never
                // ending loop, so need to disable both the resulting event that triggers SOLRODOR
                // as well as the change event that might be triggered by this call.
                Globals.ThisAddIn.SetApplicationEnableEvents(false);

                // SpecialCells throws a COMException when no cell of the requested type exists,
                // which is caught below and turned into null.
                cells = range.Worksheet.UsedRange.SpecialCells(XlCellType.xlCellTypeFormulas, Type.Missing);

                // now extract the cells that are only part of our range, as this will
                // use cells of the whole Excel worksheet.
                cells = ExcelHelper.Default.Intersect(cells, range);

                Logger.ReportingApp.LogVerbose(() => $"SpecialCells for range: {ExcelHelper.Address(range)} = {(cells != null ? ExcelHelper.Address(cells) : "null")}");
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                cells = null;
            }
            finally
            {
                // restore the events to original value once done with the special cells call
                Globals.ThisAddIn.SetApplicationEnableEvents(currentEnableEvents);
            }

            // Events are restored to their prior value rather than forced on, so a caller that had
            // already disabled them keeps them off.
            return cells;
        }
    }
}
