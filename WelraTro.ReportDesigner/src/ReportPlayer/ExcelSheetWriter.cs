/*
 * Renders report execution results into an Excel workbook through Excel interop, and can later
 * undo that rendering. RenderReport clones each template sheet into a report sheet and tags the
 * clone's key with the '#' prefix. Each template is then hidden and renamed to a backup name, with
 * its original name and visibility stored as sheet properties. The data blocks are written into
 * the clones, and the report can optionally be published. RestoreReport reverses this by deleting
 * the '#' sheets and restoring the templates from those stored properties. ScreenUpdate brackets
 * the work, and ExpandBlock and BuildNamedRanges report progress through the callback that
 * RenderReport stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Reporting.Report.Render;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Exceptions;
using WelraTro.Toolkit.Types.HyperLink;
using Range = Microsoft.Office.Interop.Excel.Range;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace WelraTro.ReportPlayer
{
    /// <summary>
    /// Writes into Workbook, which is an explicitly assigned workbook or else the application's
    /// active workbook, and keeps the progress counters shared by ExpandBlock, BuildNamedRanges and
    /// ProgressStep.
    /// </summary>
    class ExcelSheetWriter : IExcelRenderer, IDisposable
    {
        /// <summary>
        /// Sheet property name under which RenderReport stores the id of the drill-down that
        /// matches a report sheet.
        /// </summary>
        public const string DrillDownId = "DrilldownID";
        /// <summary>
        /// Prefixed to the keys of rendered sheets and to the names of drill-down sheets, so
        /// IsTemporarySheet can find them and RestoreReport deletes them.
        /// </summary>
        private const string TemporarySheetPrefix = "#";

        private Application _xlApp;

        public ExcelSheetWriter(Application app, ILogger logger = null)
        {
            _xlApp = app;
            // Captured once at construction; ScreenUpdate toggles Interactive, DisplayAlerts and
            // EnableEvents only when this is true, and RenderDrillDown restores ScreenUpdating and
            // DisplayAlerts to this value.
            _interactive = app.Interactive;
            ExcelHelper = new ExcelHelper(app);
            Logger = logger ?? WelraTro.Toolkit.Logger.Global;
        }

        public ILogger Logger { get; set; }

        public ExcelHelper ExcelHelper { get; }

        public Workbook Workbook
        {
            // With no workbook assigned, ActiveWorkbook is read again on every access, so the
            // result follows whichever workbook is active at that moment.
            get => _workbook ?? _xlApp.ActiveWorkbook;
            set => _workbook = value;
        }

        /// <summary>
        /// Reverts a rendered report to its templates: it deletes backups that have no stored
        /// visibility and every temporary sheet, then renames the remaining templates back.
        /// Throughout, it keeps track of which sheet should be selected afterwards.
        /// </summary>
        public void RestoreReport(string password)
        {
            var perf = PerfMon.StartNew();
            ScreenUpdate(false);
            try
            {
                var wb = Workbook;
                // The returned flag records whether the workbook was protected, and the workbook
                // is protected again at the end only in that case.
                var preserveProtection = ExcelHelper.Unprotect(wb, password);
                ISheetWrapper selected = GetActiveSheetWrapper();
                var selectedName = selected.Name;
                // A span clone's key is its template's key with '#' prepended, so trimming every
                // leading '#' and searching by key finds the template; the result is null if none
                // matches.
                if (selected.GetProperty("IsSpanInstance") != null)
                {
                    var key = selected.Key.TrimStart(TemporarySheetPrefix.ToCharArray());
                    selectedName = FindWorksheetByKey(wb, key, false)?.Name;
                }
                // The sheets are wrapped into a list first because sheets are deleted while these
                // loops run.
                var sheets = wb.Worksheets.Cast<Worksheet>().Select(CreateWrapper).ToList();
                var templateSheets = sheets.Where(s => s.IsTemplate).ToList();
                // Iterates backwards so that removing the current entry does not shift the entries
                // still to be visited.
                for (int i = templateSheets.Count - 1; i >= 0; i--)
                {
                    var sheet = templateSheets[i];
                    var visibility = sheet.GetProperty("OriginalVisibility") as string;
                    // Only templates that BackUpTemplateSheet stored a visibility for are
                    // restored; a template without one is deleted.
                    if (visibility == null)
                    {
                        DeleteSheet(sheet);
                        templateSheets.Remove(sheet);
                        sheets.Remove(sheet);
                    }
                    else
                    {
                        sheet.Visible = (SheetVisibility)Enum.Parse(typeof(SheetVisibility), visibility);
                        sheet.SetProperty("OriginalVisibility", null);
                    }
                }
                // Temporary sheets are deleted before the templates are renamed, so that the
                // original names held by the rendered clones are free again; ToArray takes a
                // snapshot because deleting changes the workbook.
                foreach (var sheet in sheets.Where(IsTemporarySheet).ToArray())
                {
                    DeleteSheet(sheet);
                }
                for (int i = templateSheets.Count - 1; i >= 0; i--)
                {
                    // Each sheet is handled in its own try block, so a failure is logged and the
                    // remaining templates are still restored.
                    try
                    {
                        var sheet = templateSheets[i];
                        var name = sheet.GetProperty("OriginalName") as string;
                        if (name == null)
                        {
                            DeleteSheet(sheet);
                            templateSheets.Remove(sheet);
                            sheets.Remove(sheet);
                            continue;
                        }
                        var tempName = sheet.Name;
                        sheet.Name = name;
                        // If the user had the backup sheet selected, the selection follows the
                        // rename.
                        if (selectedName == tempName)
                        {
                            selectedName = sheet.Name;
                        }
                        sheet.SetProperty("OriginalName", null);
                    }
                    catch (Exception exc)
                    {
                        Logger.LogError($"Problems accessing sheet {i}{Environment.NewLine}{exc.Message}");
                    }
                }
                if (preserveProtection)
                {
                    ExcelHelper.Protect(wb, password);
                }
                // The span template was not found by its key, so the nearest visible sheet to the
                // left of the active sheet is used instead.
                if (selectedName == null)
                {
                    selectedName = FindPreviousWorksheet(wb).Name;
                }
                // ActivateSheet ignores failures, for example a name that no longer exists.
                ActivateSheet(selectedName);
            }
            finally
            {
                // Screen updating is restored even when the restore throws; the timing is logged
                // only on success.
                ScreenUpdate(true);
            }
            perf.LogInfo();
        }

        private static bool IsTemporarySheet(ISheetWrapper sheet)
        {
            // A sheet counts as temporary when either its name or its key starts with the prefix,
            // which covers both drill-down sheets and rendered clones.
            return sheet.Name.StartsWith(TemporarySheetPrefix) || sheet.Key.StartsWith(TemporarySheetPrefix);
        }

        /// <summary>
        /// Returns the newly published workbook, or the report workbook when nothing was published
        /// or PublishReport produced no workbook.
        /// </summary>
        public object RenderReport(ExecuteResult result, PublishType publishType, string password, ProgressChangedEventHandler progressChanged)
        {
            var perf = PerfMon.StartNew();
            // Leaves any cell edit mode first, because Excel refuses to change Interactive while
            // editing.
            ExitEditMode();
            // Stored for ProgressStep, which ExpandBlock and BuildNamedRanges call during Write.
            _progressChanged = progressChanged;
            ScreenUpdate(false);
            var wb = Workbook;
            Workbook newWb = null;
            string activeSheet = null;
            try
            {
                // Remembered so it can be activated again at the end, and also by the finally
                // block if an exception occurs before activeSheet is cleared.
                activeSheet = GetActiveSheetName();
                var preserveProtection = ExcelHelper.Unprotect(wb, password);
                
                // RunMacro logs and swallows failures, so a workbook without this macro still
                // renders.
                RunStartMacro(wb.Name);
                perf.CheckPoint("SOLRODOR_ReportStart macro completed");
                if (result.Instances != null)
                {
                    foreach (var it in result.Instances)
                    {
                        // An instance with no sheet name uses the currently active sheet as its
                        // template.
                        var templateSheet = string.IsNullOrEmpty(it.Sheet) ? GetActiveSheetWrapper() : CreateWrapper(it.Sheet);
                        ISheetWrapper reportSheet;
                        if (!string.IsNullOrEmpty(it.CopyToSheet))
                        {
                            // The clone is named after the instance title, shortened in the middle
                            // with "..." to the maximum sheet name length.
                            var sheetName = StringUtils.MidEllipsify(it.Title, ExcelConstants.MAX_SHEETNAME_LENGTH, "...");
                            reportSheet = templateSheet.Clone(sheetName, password, templateSheet.Visible == SheetVisibility.Visible, templateSheet);
                            // When CopyToSheet is exactly "---", the clone's contents are cleared
                            // right after cloning.
                            if (it.CopyToSheet == "---")
                            {
                                reportSheet.Clear();
                            }
                            reportSheet.SetProperty("IsSpanInstance", true);
                            // The template stays untouched while other instances may still clone
                            // it; it is backed up only once, after the loop, through this
                            // property.
                            templateSheet.SetProperty("IsSpanSource", true);
                            // If the user was on the template, focus moves to its clone.
                            if (activeSheet == templateSheet.Name)
                            {
                                activeSheet = reportSheet.Name;
                            }
                        }
                        else
                        {
                            var name = templateSheet.Name;
                            // The clone first receives a temporary valid name, then the template
                            // is renamed away, and only then does the clone take the template's
                            // name; renaming the clone first would collide with the name the
                            // template still holds.
                            reportSheet = templateSheet.Clone(ExcelHelper.GetValidSheetName($"SOLRODOR_TMP_{name}"), password, templateSheet.Visible == SheetVisibility.Visible, templateSheet);
                            // hide the template sheet immediately, so we can delete it later safely.
                            BackUpTemplateSheet(templateSheet);
                            reportSheet.Name = name;
                        }
                        // Every report sheet gets the prefix on its key, so RestoreReport later
                        // deletes it and can trace span clones back to their template.
                        MarkAsTemporary(reportSheet);
                        // Only the report sheet's protection state decides whether both sheets are
                        // protected again after writing.
                        var preserveReportProtection = reportSheet.Unprotect(password);
                        templateSheet.Unprotect(password);

                        // The drill-down is looked up by the instance title first and by the
                        // template sheet name second; its id is stored only when the instance has
                        // data blocks.
                        var drillDown = result.DrillDowns.FindBySheet(it.Title) ?? result.DrillDowns.FindBySheet(it.Sheet);
                        if (!ArrayUtils.IsNullOrEmpty(it.DataBlocks) && drillDown != null)
                        {
                            reportSheet.SetProperty(DrillDownId, drillDown.Id.ToString());
                        }

                        // The template sheet is passed as well, because Write copies rows and
                        // columns from it at the same addresses.
                        Write(it.DataBlocks, (Worksheet) reportSheet.SheetObject, (Worksheet) templateSheet.SheetObject);
                        if (preserveReportProtection)
                        {
                            reportSheet.Protect(password);
                            templateSheet.Protect(password);
                        }

                        perf.CheckPoint($"Sheet '{reportSheet.Name}' completed");
                    }

                    // Each span source is backed up once all instances are done. Clearing
                    // IsSpanSource means a later render does not back it up again through this
                    // property.
                    foreach (var sheet in wb.Worksheets.Cast<Worksheet>().Select(CreateWrapper).Where(s => s.GetProperty("IsSpanSource") != null).ToArray())
                    {
                        BackUpTemplateSheet(sheet);
                        sheet.SetProperty("IsSpanSource", null);
                    }
                }
                // The remembered sheet is activated before the completion macro runs.
                ActivateSheet(activeSheet);
                RunEndMacro(wb.Name);
                perf.CheckPoint("SOLRODOR_ReportComplete macro completed");
                if (publishType != PublishType.NoPublish)
                {
                    newWb = PublishReport(publishType, wb, activeSheet, password);
                    if (preserveProtection && newWb != null)
                    {
                        ExcelHelper.Protect(newWb, password);
                    }
                    // Reactivating the report workbook makes the ActiveWorkbook fallback of
                    // Workbook point at it again after publishing.
                    wb.Activate();
                    perf.CheckPoint("Report published");
                }
                // Clearing this marks success; the finally block reactivates the remembered sheet
                // only when something threw before this point.
                activeSheet = null;

                // The report workbook is protected again only after publishing, because
                // PublishReport works on it while it is unprotected.
                if (preserveProtection)
                {
                    ExcelHelper.Protect(wb, password);
                }
            }
            finally
            {
                if (activeSheet != null)
                {
                    ActivateSheet(activeSheet);
                }
                ScreenUpdate(true);
            }
            // The published workbook is activated only after screen updating is back on, so the
            // user ends up looking at it.
            newWb?.Activate();
            perf.CheckPoint("Rendering completed");
            perf.LogInfo("Rendering total time:");
            return newWb ?? (object)wb;
        }

        private static void MarkAsTemporary(ISheetWrapper sheet)
        {
            // For example, key "Sales" becomes "#Sales"; repeated calls add further prefixes, and
            // RestoreReport's TrimStart removes all of them.
            sheet.Key = TemporarySheetPrefix + sheet.Key;
        }

        /// <summary>
        /// Sorts the sheets into templates and report sheets, then either copies the report sheets
        /// into a new workbook or detaches the report workbook in place. The result is null for
        /// Detach and for any other publish type.
        /// </summary>
        private Workbook PublishReport(PublishType publishType, Workbook reportWb, string activeSheet, string password)
        {
            Workbook newWb = null;
            List<string> sheetNames = new List<string>();
            List<string> templateSheetNames = new List<string>();
            List<string> protectedSheetNames = new List<string>();
            List<string> hiddenSheetNames = new List<string>();
            foreach (object s in reportWb.Sheets)
            {
                var sheet = CreateWrapper(s);
                var name = sheet.Name;
                if (sheet.IsTemplate)
                    templateSheetNames.Add(name);
                else
                {
                    sheetNames.Add(name);
                    if (sheet.IsProtected)
                        protectedSheetNames.Add(name);
                    if (sheet.Visible == SheetVisibility.Hidden)
                        hiddenSheetNames.Add(name);

                }
            }
            if (publishType == PublishType.NewWorkbook)
            {
                // Indexing Sheets with an array of names selects several sheets at once, and Copy
                // with no arguments puts them into a new workbook that becomes the active one,
                // which is why ActiveWorkbook is read next.
                var sheets = reportWb.Sheets[sheetNames.ToArray()];
                sheets.Copy();
                newWb = _xlApp.ActiveWorkbook;
                // The protection and hidden state recorded from the source sheets are applied
                // again by name on the copies.
                foreach (string name in protectedSheetNames)
                {
                    CreateWrapper(newWb.Worksheets[name]).Protect(password);
                }
                foreach (string name in hiddenSheetNames)
                {
                    CreateWrapper(newWb.Worksheets[name]).Visible = SheetVisibility.Hidden;
                }
                string reportID = ExcelHelper.GetProperty(reportWb, "ReportID") as string;
                // The source's ReportID is carried into the copy as OriginatingReportID.
                ExcelHelper.SetProperty(newWb, "OriginatingReportID", MsoDocProperties.msoPropertyTypeString, reportID);
                ((Worksheet)newWb.Sheets[activeSheet]).Activate();
            }
            else if (publishType == PublishType.Detach)
            {
                // Removes the custom XML part with this id, if it exists, as part of detaching the
                // workbook from its report.
                var xmlId = reportWb.CustomXMLParts.SelectByID("ReportXmlID");
                if (xmlId != null)
                {
                    xmlId.Delete();
                }
                // save the report id (mostly for debugging or down case RestoreReport doesn't work)
                string reportID = ExcelHelper.GetProperty(reportWb, "ReportID") as string;
                ExcelHelper.SetProperty(reportWb, "OriginatingReportID", MsoDocProperties.msoPropertyTypeString, reportID);
                // remove the report id properties so the report will no longer be restored
                ExcelHelper.DeleteProperty(reportWb, "ReportID");
                ExcelHelper.DeleteProperty(reportWb, "ReportXmlID");
                // remove the template sheets
                foreach (string name in templateSheetNames)
                {
                    // The templates are deleted by the names collected earlier, so only sheets
                    // that were templates before publishing are removed.
                    CreateWrapper(reportWb.Worksheets[name]).Delete();
                }
            }
           

            return newWb;
        }
        private void RunStartMacro(string wbName)
        {
            RunMacro(wbName, "SOLRODOR_ReportStart");
        }

        private void RunEndMacro(string wbName)
        {
            RunMacro(wbName, "SOLRODOR_ReportComplete");
        }

        private void RunMacro(string wbName, string macroName)
        {
            try
            {
                // The macro is addressed as 'workbook'!ThisWorkbook.Name with any single quotes in
                // the workbook name doubled; for example, Q3's.xlsm becomes
                // 'Q3''s.xlsm'!ThisWorkbook.SOLRODOR_ReportStart.
                _xlApp.Run($@"'{wbName?.Replace("'", "''")}'!ThisWorkbook.{macroName}");
            }
            catch (Exception ex)
            {
                Logger.LogError("Running macro returned: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes a drill-down table into a fresh '#' sheet. The title goes in A1, an optional
        /// message in A2, and the header plus data start at A4 as a list object; the pivot type
        /// adds a pivot table beside it. ScreenUpdate is not used here, so only ScreenUpdating and
        /// DisplayAlerts are switched.
        /// </summary>
        public void RenderDrillDown(DrillDownData drillDown, DrillDownType type, ParameterValueCollection parameterValues, string password)
        {
            _xlApp.ScreenUpdating = false;
            _xlApp.DisplayAlerts = false;
            try
            {
                Workbook wb = Workbook;
                var preserveProtection = ExcelHelper.Unprotect(wb, password);
                Worksheet sheet = GetDrillDownSheet(drillDown.DisplayName);
                sheet.Activate();
                DataTable table = drillDown.Data;
                Range range = ExcelHelper.GetRange(sheet, "A1");
                range.Font.Size = 14;
                range.Font.Bold = true;
                range.Value = drillDown.DisplayName;
                if (!String.IsNullOrEmpty(drillDown.Message))
                {
                    range = ExcelHelper.GetRange(sheet, "A2");
                    range.Value = drillDown.Message;
                    range.Font.Italic = true;
                    range.Font.ThemeColor = XlThemeColor.xlThemeColorAccent2;
                }
                // Column formats are set before the values are written, so string columns stay
                // text (for example "007" keeps its zeros) and dates show as yyyy-mm-dd; hyperlink
                // string columns get no text format.
                foreach (DataColumn col in table.Columns)
                {
                    if (col.DataType == typeof(String))
                    {
                        if(!IsHyperLink(col))
                            ExcelHelper.GetColumns(sheet, col.Ordinal + 1, 1).NumberFormat = "@";
                    }
                    else if (col.DataType == typeof(DateTime))
                    {
                        ExcelHelper.GetColumns(sheet, col.Ordinal + 1, 1).NumberFormat = "yyyy-mm-dd";
                    }
                }
                var data = TableToArray(table, true);
                // One extra row holds the header; for example, 10 rows and 3 columns give A4:C14.
                range = ExcelHelper.GetRange(sheet, "A4").Resize[table.Rows.Count + 1, table.Columns.Count];
                range.Value2 = data;
                // xlYes makes Excel treat the first row of the range as column headers.
                var listObject = sheet.ListObjects.Add(XlListObjectSourceType.xlSrcRange, range, Type.Missing, XlYesNoGuess.xlYes, Type.Missing);
                listObject.Name = "DrillDownTable";
                sheet.Columns.AutoFit();
                if (type == DrillDownType.PivotTable)
                {
                    // The pivot cache is sourced from the list object by name, and the pivot is
                    // placed in the first column to the right of the table, for example D4 for a
                    // 3-column table. The table's columns are then hidden so that only the pivot
                    // shows.
                    PivotCache cache = Workbook.PivotCaches().Create(XlPivotTableSourceType.xlDatabase, listObject.Name, XlPivotTableVersionList.xlPivotTableVersion12);
                    cache.CreatePivotTable(range.Cells[1, table.Columns.Count + 1], "DrillDownPivotTable", Type.Missing, XlPivotTableVersionList.xlPivotTableVersion12);
                    range.Columns.Hidden = true;
                    ((Range)range.Cells[1, table.Columns.Count + 1]).Select();
                }
                else
                {
                    ((Range)range.Cells[1, 1]).Select();
                }
                if (preserveProtection)
                {
                    ExcelHelper.Protect(wb, password);
                }
                
            }
            finally
            {
                // Both settings are restored to the interactive state captured at construction,
                // not to the values they had before this call.
                _xlApp.ScreenUpdating = _interactive;
                _xlApp.DisplayAlerts = _interactive;
            }
        }

        private Worksheet GetDrillDownSheet(string name)
        {
            // The name is "#" plus the display name, or "Drill down" when there is none, so
            // RestoreReport treats the sheet as temporary.
            name = ExcelHelper.GetValidSheetName(Workbook, TemporarySheetPrefix + (name ?? "Drill down"), false);
            
            // delete previous rendering of the drill down
            ExcelHelper.FindWorksheet(Workbook, name)?.Delete();
            // Any earlier sheet with this name has already been deleted; the new sheet is inserted
            // directly after the active sheet.
            Worksheet sheet = Workbook.Worksheets.Add(Type.Missing, Workbook.ActiveSheet, 1, XlSheetType.xlWorksheet);
            sheet.Name = name;
            return sheet;
        }

        /// <summary>
        /// Builds a 0-based rectangular array for Value2. With headers, row 0 holds captions and
        /// the data starts at row 1, so an empty table still yields its header row; without
        /// headers, an empty table returns a zero-row array at once.
        /// </summary>
        private static object[,] TableToArray(DataTable table, bool includeColumnNames)
        {
            object[,] fields;
            var rowIndex = 0;
            if (includeColumnNames)
            {
                fields = new object[table.Rows.Count + 1, table.Columns.Count];
                // headers
                foreach (DataColumn col in table.Columns)
                {
                    // DataColumn.Caption falls back to the column name when no caption is set.
                    fields[0, col.Ordinal] = col.Caption ?? col.ColumnName;
                }
                rowIndex++;
            }
            else
            {
                fields = new object[table.Rows.Count, table.Columns.Count];
                if (table.Rows.Count == 0)
                {
                    return fields;
                }
            }
            // data
            var hyperLinkCols = GetHyperLinkCols(table);
            foreach (DataRow row in table.Rows)
            {
                var fieldsArray = row.ItemArray;
                for (var j = 0; j < table.Columns.Count; j++)
                {
                    var value = fieldsArray[j];
                    // Hyperlink columns are converted to the HyperLink's Excel cell output, Guid
                    // values become strings, and all other values pass through unchanged.
                    fields[rowIndex, j] = hyperLinkCols.Contains(j) ? new HyperLink(value.ToString()).ExcelCellValueOutput : value is Guid ? value.ToString() : value;
                }
                rowIndex++;
            }
            return fields;
        }

        private static int[] GetHyperLinkCols(DataTable table)
        {
            // Collects the ordinals of hyperlink columns, which TableToArray checks for each cell.
            return table.Columns.OfType<DataColumn>().Where(IsHyperLink).Select(c => c.Ordinal).ToArray();
        }

        private static bool IsHyperLink(DataColumn col)
        {
            // An AttributeType extended property, when present, decides the result; only without
            // it does the column's data type count.
            var attType = col.ExtendedProperties["AttributeType"];
            if (attType == null)
            {
                return col.DataType == typeof(HyperLink);
            }
            return Convert.ToString(attType).EqualsInvariant("HyperLink");
        }

        /// <summary>
        /// Walks left from the active sheet to the first visible worksheet. If none is visible, the
        /// first sheet is returned even when hidden, and if the active sheet is already first, it
        /// is returned itself.
        /// </summary>
        private static Worksheet FindPreviousWorksheet(Workbook wb)
        {
            Worksheet ws = wb.ActiveSheet;
            int index = ws.Index;
            while (index > 1)
            {
                ws = wb.Worksheets[--index];
                if (ws.Visible == XlSheetVisibility.xlSheetVisible) break;
            }
            return ws;
        }

        /// <summary>
        /// An exact key match is returned at once; a match on the sheet name is used only when
        /// fallbackToName is set and no sheet matches by key, with the last such sheet winning. The
        /// result is null otherwise.
        /// </summary>
        public static Worksheet FindWorksheetByKey(Workbook wb, string key, bool fallbackToName)
        {
            Worksheet fallback = null;

            foreach (Worksheet sheet in wb.Worksheets)
            {
                var wrapper = CreateWrapper(sheet);
                if (wrapper.Key == key)
                    return (Worksheet)wrapper.SheetObject;
                if (fallbackToName && wrapper.Name == key)
                    fallback = sheet;
            }

            return fallback;
        }


        private string GetActiveSheetName()
        {
            return GetActiveSheetWrapper().Name;
        }

        private void ActivateSheet(string sheetName)
        {
            // An empty or null name does nothing, and any failure to find or activate the sheet is
            // ignored.
            if (string.IsNullOrEmpty(sheetName))
                return;
            try
            {
                CreateWrapper(sheetName).Activate();
            }
            catch (Exception)
            {
            }
        }

        private ISheetWrapper GetActiveSheetWrapper()
        {
            return CreateWrapper(Workbook.ActiveSheet);
        }

        private ISheetWrapper CreateWrapper(string sheetName)
        {
            try
            {
                return CreateWrapper(Workbook.Sheets[sheetName]);
            }
            catch (COMException e)
            {
                // The COM error for an unknown sheet name is turned into a rendering error that
                // names the sheet and the workbook.
                throw new ReportRenderingException($"Could not find sheet '{sheetName}' in workbook {Workbook.Name}", e);
            }
        }

        private static ISheetWrapper CreateWrapper(object sheet)
        {
            return ExcelSheetWrapper.Create(sheet);
        }

        /// <summary>
        /// Builds the backup name as TemplatePrefix, the key shortened in the middle, "_" and a
        /// base-36 hash of the key. For example, with a 31-character limit, a 1-character prefix
        /// and a 6-character hash, the key is cut to 23 characters; the same key always yields the
        /// same name.
        /// </summary>
        static string GetTemplateSheetBackupName(ISheetWrapper sheet)
        {
            var name = sheet.Key;
            // Append a hash to reduce the risk of name conflicts.
            var hashString = Crypto.Base36Encode((uint)Hash.GetCode(name));
            // Restrict name length to 31
            var maxLength = ExcelConstants.MAX_SHEETNAME_LENGTH - SheetWrapper<Workbook>.TemplatePrefix.Length - hashString.Length - 1;
            return SheetWrapper<Workbook>.TemplatePrefix + StringUtils.MidEllipsify(name, maxLength, "...") + "_" + hashString;
        }

        /// <summary>
        /// The original name and visibility are stored before the sheet is renamed and hidden,
        /// otherwise the stored values would be the backup ones; RestoreReport reads both back.
        /// </summary>
        private static void BackUpTemplateSheet(ISheetWrapper templateSheet)
        {
            var name = GetTemplateSheetBackupName(templateSheet);
            templateSheet.SetProperty("OriginalName", templateSheet.Name);
            templateSheet.SetProperty("OriginalVisibility", templateSheet.Visible);
            templateSheet.Name = name;
            templateSheet.Visible = SheetVisibility.Hidden;
        }

        private static bool HasSOLRODORFormulas(ISheetWrapper sheet)
        {
            // True when any formula on the sheet matches the RegexParams pattern.
            return sheet.Formulas.Any(formula => ExcelFunctions.RegexParams.IsMatch(formula));
        }

        private void DeleteSheet(ISheetWrapper sheet)
        {
            // Alerts are switched off so that deleting the sheet raises no confirmation prompt,
            // and they are set back only if their value was changed.
            var displayAlerts = _xlApp.DisplayAlerts;
            if (displayAlerts)
                _xlApp.DisplayAlerts = false;
            sheet.Delete();
            sheet.Dispose();
            if (_xlApp.DisplayAlerts != displayAlerts)
                _xlApp.DisplayAlerts = displayAlerts;
        }

        /// <summary>
        /// Pairs a block's values with its HasLayout flag, which decides how SetValues writes them.
        /// </summary>
        private class DataBlockValues
        {
            public object[,] Values;
            public bool HasLayout;
        }

        /// <summary>
        /// Gathers target ranges and values while Write lays out the blocks, so that all values for
        /// a sheet are written together afterwards.
        /// </summary>
        private class DataBlockValuesList<TRange> : List<KeyValuePair<TRange, DataBlockValues>>
        {
            public void Add(TRange range, DataBlock block)
            {
                Add(new KeyValuePair<TRange, DataBlockValues>(
                        range,
                        new DataBlockValues
                        {
                            Values = new DataBlockTransformer(block).Values,
                            HasLayout = block.HasLayout
                        }));
            }
        }

        private class DataBlockTransformer
        {
            private readonly DataBlock _block;

            public DataBlockTransformer(DataBlock block)
            {
                _block = block;
                // The array is sized from the block's RowCount and ColumnCount; a source row
                // shorter than ColumnCount leaves nulls at its end.
                Values = new object[block.RowCount, block.ColumnCount];
                Transform();
            }

            public object[,] Values { get; }

            private void Transform()
            {
                var pm = PerfMon.StartNew();
                var rowIndex = 0;
                // The block's values are an array of row arrays, and each row is copied element by
                // element into the rectangular array.
                foreach (object[] rowValues in (object[])_block.Values)
                {
                    var index = 0;
                    foreach (var value in rowValues)
                        Values[rowIndex, index++] = value;
                    rowIndex++;
                }
                pm.LogVerbose();
            }
        }

        /// <summary>
        /// For each non-empty block it shapes the report sheet: stepped blocks are expanded by
        /// ExpandBlock, and other blocks are resized by deleting or inserting columns and rows. It
        /// then renders the block rows and queues the values, which are all written after the loop.
        /// </summary>
        private void Write(IEnumerable<DataBlock> dataBlocks, Worksheet reportSheet, Worksheet templateSheet)
        {
            var perf = PerfMon.StartNew();
            var dbValues = new DataBlockValuesList<Range>();
            Range toBeDeleted = null;
            try
            {
                // These are the sheet's total column and row counts, used to keep insertions and
                // writes within the grid.
                var colCount = reportSheet.Columns.Count;
                var rowCount = reportSheet.Rows.Count;
                var reportSheetName = reportSheet.Name;

                foreach (var it in dataBlocks)
                {
                    if (it.IsEmpty)
                    {
                        Logger.LogWarning("Empty Block: " + it);
                        continue;
                    }
                    // Kept as an address string, so the range is looked up again by this address
                    // after columns or rows have been inserted or deleted.
                    var startRange = it.GetRange().ToString();
                    Range range;
                    var hasRows = false;
                    if (it.HasSteps)
                    {
                        // Columns are expanded before rows.
                        if (it.ColumnSteps != null)
                        {
                            ExpandBlock(reportSheet, it, false);
                        }
                        if (it.RowSteps != null)
                        {
                            ExpandBlock(reportSheet, it, true);
                        }
                        // Named ranges of stepped blocks are given as range strings on the report
                        // sheet, separated by commas.
                        if (it.NamedRanges != null)
                        {
                            var namesBuilder = new RangeBuilderCollection();
                            foreach (NamedRange n in it.NamedRanges)
                            {
                                namesBuilder.Add(n.Name, new ExcelRange(reportSheetName, n.Range, ","));
                            }
                            BuildNamedRanges(reportSheet, namesBuilder);
                        }
                    }
                    else
                    {
                        range = GetRange(reportSheet, startRange);
                        hasRows = it.HasRows;
                        var colCount1 = range.Columns.Count;
                        var rowCount1 = range.Rows.Count;
                        // * Write the data in the range * 
                        if (it.ExpandCols)
                        {
                            if (it.ColumnCount < colCount1)
                            {
                                range.DeleteColumns(colCount1, it.ColumnCount);
                            }
                            else
                            {
                                var delta = it.ColumnCount - colCount1;
                                if (delta > 0)
                                {
                                    // The insert is capped by the space left on the sheet: total
                                    // columns minus the larger of the range width and the used
                                    // width. For example, a 10-column block in a 4-column range
                                    // gives 6, unless fewer columns remain.
                                    delta = Math.Min(colCount - Math.Max(colCount1, reportSheet.UsedRange.Columns.Count), delta);
                                    var refColumns = range.GetColumns(delta, colCount1);
                                    // The same columns are inserted on the template sheet, so it
                                    // keeps the report's column layout for later copies from it;
                                    // those template columns are collected in toBeDeleted and
                                    // removed in the finally block.
                                    var newColumns = ((Worksheet)templateSheet)[ExcelHelper.Address(refColumns), Type.Missing];
                                    newColumns.Insert();
                                    toBeDeleted = ExcelHelper.Union(toBeDeleted, newColumns.Offset[0, -delta]);
                                    refColumns.Insert();
                                    // relocate to the copies
                                    refColumns = refColumns.Offset[0, -delta];
                                    newColumns = newColumns.Offset[0, -delta];
                                   
                                    range = ((Worksheet)reportSheet)[startRange, Type.Missing];
                                    // The report's block columns fill the new report columns, and
                                    // the template's block columns fill the new template columns.
                                    range.EntireColumn.Copy(refColumns);
                                    ExcelHelper.GetRange(templateSheet, range).EntireColumn.Copy(newColumns);
                                }
                            }
                        }

                        if (it.ExpandRows)
                        {
                            range = ((Worksheet)reportSheet)[startRange, Type.Missing];
                            if (it.RowCount < rowCount1)
                            {
                                range.DeleteRows(rowCount1, it.RowCount);
                            }
                            else
                            {
                                var delta = it.RowCount - rowCount1;
                                if (delta > 0)
                                {

                                    // The same cap as for columns: total rows minus the larger of
                                    // the range height and the used height.
                                    delta = Math.Min(rowCount - Math.Max(rowCount1, reportSheet.UsedRange.Rows.Count), delta);
                                    range.InsertRows(reportSheet, startRange, rowCount1, delta, hasRows);
                                }
                            }
                        }
                    }
                    range = ((Worksheet)reportSheet)[startRange, Type.Missing];

                    var startRow = (Range)range.Rows[1, Type.Missing];
                    // hasRows is set only for blocks without steps, so stepped blocks never render
                    // block rows.
                    if (hasRows)
                    {
                        var transformer = new NamedRangeTransformer();
                        // * Render block rows *
                        RenderRows(it, templateSheet, startRow, transformer);
                        // Named ranges recorded while the rows were copied are created only after
                        // all rows are in place.
                        BuildNamedRanges(reportSheet, transformer.Result);
                    }
                    // set the range values
                    if (it.RowCount > 0 && it.ColumnCount > 0)
                    {
                        // The target is clipped to the sheet; for example, a 10-row block starting
                        // at row 5 keeps all 10 rows unless the sheet ends first.
                        var rangeToSet = range.Resize[Math.Min(rowCount - range.Row, it.RowCount), Math.Min(colCount - range.Column, it.ColumnCount)];
                        dbValues.Add(rangeToSet, it);
                    }
                }

                perf.LogVerbose("DataBlocks rendering took: ");
                SetValues(reportSheetName, dbValues);
            }
            finally
            {
                // The template columns are removed even if writing fails, which returns the
                // template to its original width.
                toBeDeleted?.Delete();
            }
        }

        /// <summary>
        /// Walks each expand step. An item with a negative group is deleted. Otherwise blank rows
        /// or columns are inserted at the item and the group's reference range is copied into them.
        /// The group ranges are resolved once, before the loop.
        /// </summary>
        private void ExpandBlock(Worksheet reportSheet, DataBlock block, bool isRow)
        {
            ExpandSteps expandSteps = isRow ? block.RowSteps : block.ColumnSteps;
            StartProgress(expandSteps.Steps.Count);
            Range[] groupRanges = GetGroupRanges(reportSheet, expandSteps.Groups, isRow);

            foreach (var step in expandSteps.Steps)
            {
                Range range = GetItemRange(reportSheet, step, isRow);
                if (step.Group < 0)
                {
                    // delete items without a group (didn't match any records or raw cells)
                    range.Delete();
                }
                else
                {
                    // expand range by inserting new items to copy range into
                    range.Insert();
                    var refRange = groupRanges[step.Group];
                    // The item range is fetched again after Insert, so it refers to the newly
                    // inserted blank cells.
                    range = GetItemRange(reportSheet, step, isRow);
                    refRange.Copy(range);
                }
                ProgressStep();
            }
        }

        private Range GetRange(Worksheet reportSheet, string range)
        {
            try
            {
                return ExcelHelper.GetRange(reportSheet, range);
            }
            catch (Exception exc)
            {
                throw new ReportRenderingException("Could not get Excel Range: " + reportSheet.Name + ", " + range, exc);
            }
        }

        private Range GetItemRange(Worksheet reportSheet, IItemRange itemRange, bool isRow)
        {
            try
            {
                return isRow ? ExcelHelper.GetRows(reportSheet, itemRange.From, itemRange.Size) : ExcelHelper.GetColumns(reportSheet, itemRange.From, itemRange.Size);
            }
            catch (Exception exc)
            {
                throw new ReportRenderingException($"Could not get Excel ItemRange: {reportSheet.Name}, {(isRow ? "Rows" : "Columns")} {itemRange}", exc);
            }
        }

        private Range[] GetGroupRanges(Worksheet reportSheet, IList<ExpandGroup> groups, bool isRow)
        {
            // One range per expand group, indexed the way step.Group refers to them.
            var result = new Range[groups.Count];
            for (var i = 0; i < groups.Count; i++)
            {
                result[i] = GetItemRange(reportSheet, groups[i], isRow);
            }
            return result;
        }

        /// <summary>
        /// Copies whole template rows into consecutive report rows. Report row i receives the
        /// template row at offset blockRow.Index from the block's first row; for example, indices
        /// [0,0,1] copy template row r to r and r+1, and row r+1 to r+2.
        /// </summary>
        private static void RenderRows(DataBlock block, Worksheet templateSheet, Range startRow, NamedRangeTransformer namesTransformer)
        {
            var perf = PerfMon.StartNew();
            var row = startRow.Row;
            var column = startRow.Column;
            // we always get Row 1, so the block row increment in Excel can work logically
            var srcRows = ((Worksheet)templateSheet)[ExcelHelper.Address(startRow), Type.Missing].EntireRow;
            startRow = startRow.EntireRow;
            for (int i = 0; i < block.Rows.Length; i++)
            {
                BlockRow blockRow = block.Rows[i];
                Range src = srcRows.Offset[blockRow.Index, Type.Missing];
                Range dst = startRow.Offset[i, Type.Missing];
                src.Copy(dst);
                if (!ArrayUtils.IsNullOrEmpty(blockRow.NamedRanges))
                {
                    // Named ranges are recorded with the absolute report row and the block's first
                    // column, for NamedRangeTransformer to build later.
                    namesTransformer.Add(new RangeTransformItem(row + i, column, blockRow.NamedRanges));
                }
            }
            perf.LogVerbose("BlockRows rendering took: ");
        }

        private void BuildNamedRanges(Worksheet reportSheet, RangeBuilderCollection ranges)
        {
            var perf = PerfMon.StartNew();
            Names namesHolder = reportSheet.Names;
            StartProgress(ranges.Count);
            // Each name is added to the sheet's own Names collection, and each one counts as one
            // progress step.
            SheetHelper.BuildNamedRanges((key, rangeStr) =>
            {
                ExcelHelper.AddNamedRange(namesHolder, key, ExcelHelper.GetRange(reportSheet, rangeStr));
                ProgressStep();
            }, ranges, ExcelHelper.ListSeparator);
            EndProgress();
            perf.LogVerbose();
        }

        private static void SetValues(string reportSheetName, DataBlockValuesList<Range> values)
        {
            var pm = PerfMon.StartNew();

            foreach (var kp in values)
            {
                SetValues(reportSheetName, kp.Key, kp.Value.Values, kp.Value.HasLayout);
            }
            pm.LogVerbose();
        }

        /// <summary>
        /// For multi-cell blocks with layout, the current formulas are read, only the cells whose
        /// formula matches RegexParams are replaced with computed values, and the whole array is
        /// written back; other formulas and constants stay as they are. Otherwise the values are
        /// assigned directly.
        /// </summary>
        private static void SetValues(string reportSheetName, Range range, object[,] values, bool hasLayout)
        {
            // restore the SOLRODOR formulas before setting the values - there is no way to tell which cells are SOLRODOR formulas
            if (range.Cells.Count > 1 && hasLayout)
            {
                object[,] formulas = range.Formula;
                for (int col = 0; col < values.GetLength(1); col++)
                {
                    for (int row = 0; row < values.GetLength(0); row++)
                    {
                        // Excel returns formula arrays 1-based while the values array is 0-based,
                        // hence the +1 offsets.
                        var formula = (string)formulas[row + 1, col + 1];
                        if (ExcelFunctions.RegexParams.IsMatch(formula))
                            formulas[row + 1, col + 1] = values[row, col];
                    }
                }

                try
                {
                    range.Formula = formulas;
                }
                catch
                {
                    // A rejected bulk write is retried cell by cell to report which formula Excel
                    // refuses.
                    FindInvalidFormula(reportSheetName, range.Cells[1, 1], formulas);
                }
            }
            else
            {
                try
                {
                    range.Formula = values;
                }
                catch (Exception exc)
                {
                    ExcelRange excelRange = new ExcelRange(range.Row, range.Column);
                    throw new ReportRenderingException($"{reportSheetName}, Cell {excelRange}, invalid formula: {values[0, 0]}", exc);
                }
            }
        }

        /// <summary>
        /// Assigns each formula in turn to the single cell passed in and reports the first one
        /// Excel rejects, located by offset from that cell. For example, a failure at index row 2,
        /// column 1 with a cell at row 5, column 3 reports row 7, column 4.
        /// </summary>
        private static void FindInvalidFormula(string reportSheetName, Range range, object[,] formulas)
        {
            for (int col = 0; col < formulas.GetLength(1); col++)
            {
                for (int row = 0; row < formulas.GetLength(0); row++)
                {
                    object formula = formulas[row + 1, col + 1];
                    try
                    {
                        range.Formula = formula;
                    }
                    catch (Exception exc)
                    {
                        ExcelRange excelRange = new ExcelRange(range.Row + row, range.Column + col);
                        throw new ReportRenderingException($"{reportSheetName}, Cell {excelRange}, invalid formula: {formula}", exc);
                    }
                }
            }
        }

        private void ExitEditMode()
        {
            // Esc key to exit possible edit mode, so we can get to the Application.Interactive
            // Some of the prerequisits for editing are Saved Workbook and, shockingly, Interactive property set to true.
            if (!IsExcelInteractive())
            {
                // Runs only when the Interactive probe fails: Esc is sent and waited for, DoEvents
                // lets Excel process it, and then the remembered cell is selected again; any
                // failure is ignored.
                try
                {
                    var activeCell = _xlApp.ActiveCell;
                    _xlApp.SendKeys("{ESC}", true);
                    System.Windows.Forms.Application.DoEvents();
                    activeCell.Select();
                }
                catch
                {
                    // ignored
                }
            }
        }

        private bool IsExcelInteractive()
        {
            try
            {
                // Writing the current value back changes nothing, but the write fails when Excel
                // is busy, for example in cell edit mode.
                _xlApp.Interactive = _xlApp.Interactive;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turning off disables screen updating and switches to manual calculation, plus
        /// Interactive, alerts and events when the application was interactive. Turning on reverses
        /// this and forces a full recalculation. A failed Interactive switch is logged and raised
        /// as SetExcelInteractiveException.
        /// </summary>
        private void ScreenUpdate(bool turnOn)
        {
            if (_interactive)
            {
                try
                {
                    ExitEditMode();
                    _xlApp.Interactive = turnOn;
                }
                catch (COMException exc)
                {
                    Logger.LogError($"Exception when trying to set Interactive to {turnOn}: " + exc.Message);
                    throw new SetExcelInteractiveException();
                }
            }

            _xlApp.ScreenUpdating = turnOn;
            if (turnOn)
            {
                // This ensures that all formulas are calculated, when switching from paused back to active
                _xlApp.CalculateFull();
            }
            if (_interactive)
            {
                _xlApp.DisplayAlerts = turnOn;
                _xlApp.EnableEvents = turnOn;
            }
            // Turning back on always sets automatic calculation, whatever mode was active before.
            _xlApp.Calculation = turnOn ? XlCalculation.xlCalculationAutomatic : XlCalculation.xlCalculationManual;
        }

        #region Progress

        private int _progressTotal;
        private int _progressCurrent;
        private int _progressPrevious;
        private readonly bool _interactive;
        private Workbook _workbook;
        private ProgressChangedEventHandler _progressChanged;

        /// <summary>
        /// Resets the counters for a new phase; each phase calls ProgressStep once per item, so a
        /// total of zero means no steps are reported.
        /// </summary>
        private void StartProgress(int total)
        {
            _progressCurrent = _progressPrevious = 0;
            _progressTotal = total;
        }

        private void EndProgress()
        {
        }

        private void ProgressStep()
        {
            if (_progressChanged == null) return;

            // Percent complete, rounded up; an event is raised only when the value changes. For
            // example, with a total of 300, steps 1 to 3 all give 1% and raise one event, and step
            // 4 gives 2%.
            var progress = (int)Math.Ceiling(++_progressCurrent * 100.0 / _progressTotal);
            if (progress == _progressPrevious) return;
            _progressChanged(this, new ProgressChangedEventArgs(progress, null));
            _progressPrevious = progress;
        }

        #endregion

        public void Dispose()
        {
            // Disposes the helper and drops the application reference; the Excel application
            // itself is not closed here.
            ExcelHelper.Dispose();
            _xlApp = null;
        }
    }
}
