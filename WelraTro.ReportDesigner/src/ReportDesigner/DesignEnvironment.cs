/*
 * Keeps a report definition and an Excel workbook in step while the report is being designed.
 * LoadReport reads the definition embedded in the workbook, or creates a new one.
 * RestoreDefinition spreads its items over per-sheet mappings, and BuildDefinition collects them
 * back into Definition.Excel before SaveDefinition embeds the serialized XML again. Parameters,
 * drill-tos and meta parameters are edited on the definition and on the active sheet's layout;
 * then a change event is raised, and most such changes mark the workbook unsaved. Metadata is
 * cached per data source and merged on refresh. Budget write-back state lives in one field that is
 * set after rendering and dropped on restore, on a successful store or on discard.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using WelraTro.Framework;
using WelraTro.ReportDesigner.Forms;
using WelraTro.ReportDesigner.Mapping;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Reporting.Report.Render;
using WelraTro.ReportPlayer;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using Microsoft.Office.Interop.Excel;
using Action = System.Action;
using DataTable = System.Data.DataTable;
using Logger = WelraTro.ReportPlayer.Logger;
using Parameter = WelraTro.Reporting.Report.Definition.Parameter;

namespace WelraTro.ReportDesigner
{
    /// <summary>
    /// Adds designer-only state to the base report manager. It also answers IMetaInfoService calls
    /// for configuration controls from the same per-data-source metadata cache that the designer
    /// code uses.
    /// </summary>
    internal class DesignEnvironment : ReportManager, IMetaInfoService
    {
        /// <summary>
        /// Budget input state built after a render when base write-back is on. It is null before
        /// that and is reset to null by a restore, a successful store or a discard. Every budget
        /// property below falls back to false while it is null.
        /// </summary>
        private BudgetInfo _budgetInfo;

        #region Events

        /// <summary>
        /// Notifications for the panes. ShutDown sets every one of these to null so the subscribers
        /// are released.
        /// </summary>
        public event EventHandler ActiveSheetChanged;
        public event SheetChangeEventHandler SheetChange;
        public event SheetSelectionChangeEventHandler SheetSelectionChange;
        public event EventHandler DefinitionChanged;
        public event EventHandler ParametersChanged;
        public event EventHandler DrillTosChanged;
        public event EventHandler ExpressionsChanged;
        public event EventHandler KpisChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Layout state for each worksheet, looked up by Worksheet. It is created once in the
        /// constructor, cleared and refilled by RestoreDefinition, and read back by BuildDefinition
        /// and the parameter and drill-to code.
        /// </summary>
        internal SheetMappingCollection SheetMappings { get; }

        /// <summary>
        /// Created in the constructor and set to null in ShutDown. IsConnected, the mode checks and
        /// the pane shortcuts all dereference it, so they cannot be used after shutdown.
        /// </summary>
        internal ReportPane ReportPane { get; private set; }

        #endregion

        #region Shortcut Properties

        /// <summary>
        /// Casts the base application. It throws InvalidCastException unless the environment was
        /// built with a ReportDesignerApplication.
        /// </summary>
        internal ReportDesignerApplication DesignerApp => (ReportDesignerApplication)ReportingApp;

        internal DesignerSettings DesignerSettings => DesignerApp.DesignerSettings;

        internal MainPane MainPane => DesignerApp.MainPane;

        internal DesignPane DesignPane => ReportPane.DesignPane;

        /// <summary>
        /// The as cast gives null when the active sheet is not a Worksheet, for example a chart
        /// sheet.
        /// </summary>
        internal Worksheet ActiveSheet => Workbook.ActiveSheet as Worksheet;

        internal RunPane RunPane => ReportPane.RunPane;

        internal Workbook Workbook => (Workbook)ExcelContext.Workbook;

        /// <summary>
        /// Parameter, meta-parameter and selection code act through this, so they always work on
        /// whichever sheet is currently active.
        /// </summary>
        internal SheetMapping ActiveSheetMapping => SheetMappings[ActiveSheet];

        /// <summary>
        /// Uses the first data source in the header. It assumes at least one exists, from
        /// InitDefinition or from a loaded definition, before any metadata call.
        /// </summary>
        internal string ActiveDataSource => Definition.Header.DataSources[0].Name;

        #endregion

        #region ReportManager overrides

        /// <summary>
        /// The connection state comes from the report pane. Setting it through the manager throws
        /// NotSupportedException.
        /// </summary>
        public override bool IsConnected
        {
            get { return ReportPane.IsConnected; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// True only when budget info exists and reports storage.
        /// </summary>
        private bool IsBudget => _budgetInfo?.HasStorage ?? false;

        public override bool HasStoreAlways => _budgetInfo?.HasStoreAlways ?? false;

        /// <summary>
        /// Write-back needs both the base setting and storage in the last rendered result; either
        /// one being off disables it.
        /// </summary>
        public override bool BudgetWriteBackEnabled => base.BudgetWriteBackEnabled && IsBudget;

        public override bool HasBudgetChanges => _budgetInfo?.HasChanges ?? false;

        /// <summary>
        /// After each render with base write-back on, the old budget info is replaced by one built
        /// from the new result. The as cast passes null when the Excel context is not an
        /// IBudgetContext.
        /// </summary>
        protected override void OnFinishedRendering(ExecuteResult result)
        {
            if (base.BudgetWriteBackEnabled)
            {
                _budgetInfo = new BudgetInfo(result, ExcelContext as IBudgetContext, Definition.Header.ProtectInput);
            }
        }

        /// <summary>
        /// Restoring the report template drops any pending budget entries, so later
        /// HasBudgetChanges checks read false.
        /// </summary>
        protected override void OnReportRestored()
        {
            ClearBudgetInfo();
        }

        /// <summary>
        /// Sends storage entries only when there is at least one. Budget info is dropped only after
        /// a result with Success true, so entries from a failed store stay pending. With zero
        /// entries nothing is sent, and the result carries a null StoreDataResult and a count of 0.
        /// _budgetInfo is dereferenced without a null check, so this must only run after a render
        /// has created it.
        /// </summary>
        public override async Task<StoreEntriesResult> StoreEntries()
        {
            StoreDataResultSlim storeData = null;
            CancellationTokenSource source = new CancellationTokenSource();
            StorageEntries budgetInfo = new StorageEntries(_budgetInfo.GetStorageEntries(false));
            int totalCount = budgetInfo.TotalCount;

            if (totalCount > 0)
            {
                storeData = await StoreData(budgetInfo, source.Token);
                // The ?. comparison with true treats a null result the same as a failed store.
                if (storeData?.Success == true)
                {
                    ClearBudgetInfo();
                }
            }

            return new StoreEntriesResult { StoreDataResult = storeData, TotalEntriesCount = totalCount };
        }

        public override void DiscardBudgetChanges()
        {
            ClearBudgetInfo();
        }

        private void ClearBudgetInfo()
        {
            _budgetInfo = null;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Both modes need a connection; the pane's IsRunMode flag decides between them, so at most
        /// one is true at a time.
        /// </summary>
        internal bool IsInDesignMode => IsConnected && !ReportPane.IsRunMode;

        internal bool IsInRunMode => IsConnected && ReportPane.IsRunMode;

        /// <summary>
        /// Stored as a workbook document property, so it survives a save; a missing property reads
        /// as false. When it is true, RestoreDefinition writes the definition's formulas into the
        /// cells instead of reading them from the sheet, and then resets it.
        /// </summary>
        internal bool RestoreReportFormulas
        {
            get => (bool)(ExcelContext.WorkbookProperties.GetProperty("RestoreReportFormulas") ?? false);
            set => ExcelContext.WorkbookProperties.SetProperty("RestoreReportFormulas", DocumentPropertyType.YesNo, value);
        }

        /// <summary>
        /// Returns the unscrambled password of this report.
        /// </summary>
        internal string Password => Crypto.Unscramble(Definition.Header.Password);

        #endregion

        #region Member variables

        /// <summary>
        /// Metadata cache keyed by data source name. GetMeta reads it, and RefreshMeta creates an
        /// entry on first use and merges later fetches into that same MetaInfo instance.
        /// </summary>
        readonly MetaInfoDictionary _metaInfoByDataSource = new MetaInfoDictionary();

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// The mapping collection and the report pane both receive this instance and live until
        /// ShutDown.
        /// </summary>
        internal DesignEnvironment(ReportingApplication app, IExcelContext context)
            : base(app, context)
        {
            SheetMappings = new SheetMappingCollection(this);
            ReportPane = new ReportPane(this);
        }

        /// <summary>
        /// Clears all subscribers and disposes the pane before the base shutdown. For a workbook
        /// without a saved path, while the designer app is connected, the server-side configuration
        /// for this report id is reset. A COMException from Excel is swallowed, which also skips
        /// the rest of the try block, base.ShutDown included.
        /// </summary>
        public override void ShutDown()
        {
            Logger.ReportingApp.LogEnter();

            ActiveSheetChanged = null;
            SheetChange = null;
            SheetSelectionChange = null;
            DefinitionChanged = null;
            ParametersChanged = null;
            DrillTosChanged = null;
            ExpressionsChanged = null;
            KpisChanged = null;
            
            ReportPane.Dispose();
            ReportPane = null;

            try
            {
                // delete configuration on close, if report is not saved
                // saved reports always have a path set for the workbook
                if (string.IsNullOrEmpty(ExcelContext.WorkbookPath))
                {
                    if (DesignerApp.IsConnected)
                    {
                        Logger.ReportingApp.LogInfo($"Report was not saved, removing configuration for report '{ExcelContext.WorkbookName}' ({ReportId})");
                        DesignerApp.DesignerService.ResetConfiguration(ReportId.ToString());
                    }
                }

                // Runs inside the try, so a COMException raised by the base shutdown is ignored as
                // well.
                base.ShutDown();
            }
            // excel is set to null here
            catch (System.Runtime.InteropServices.COMException)
            {
            }
        }

        #endregion

        #region Parsing from Xml

        /// <summary>
        /// Rebuilds the sheet mappings from Definition.Excel. When a report was generated, or a
        /// template restore is requested, the workbook is first restored using the report password.
        /// Excel interaction, events and screen updating are off for the whole pass and turned back
        /// on in finally. The result is true on success; any exception is logged, shown to the
        /// user, and gives false.
        /// </summary>
        internal bool RestoreDefinition(bool restoreTemplate)
        {
            Logger.ReportingApp.LogEnter();

            if (ReportGenerated || restoreTemplate)
            {
                RestoreReport(Password);
            }

            // benchmark
            Stopwatch sw = Stopwatch.StartNew();
            // Events are off so that the sheet activations and formula writes below do not raise
            // Excel events back into the add-in.
            Globals.ThisAddIn.SetApplicationInteractive(false);
            Globals.ThisAddIn.SetApplicationEnableEvents(false);
            Globals.ThisAddIn.SetApplicationScreenUpdating(false);

            try
            {
                SheetMappings.Clear();
                // Read once so that the whole pass uses one mode; the property is reset to false
                // only after every sheet has been handled.
                bool restoreFormula = RestoreReportFormulas;

                Workbook wb = Workbook;
                var sheets = wb.Worksheets;

                // put in place to allow restore from template to work over a generated report
                Worksheet enableSheet = ExcelHelper.GetActiveSheet();
                // Unprotect reports whether the workbook was protected, and protection is put back
                // below only in that case.
                bool wasProtected = ExcelHelper.Unprotect(wb, Password);

                // Need to add back empty sheets that may have been removed during generation
                if (sheets.Count < Definition.Excel.Count)
                {
                    // Adds the missing sheets in one call; for example, 2 sheets and 4 mappings
                    // add 2 sheets. The interop arguments are Before, After, Count and Type, so
                    // only Count is given.
                    sheets.Add(Type.Missing, Type.Missing, Definition.Excel.Count - sheets.Count, Type.Missing);
                }

                // n indexes the mappings and also serves as the 0-based sheet position when no
                // sheet matches the mapping's key.
                for (int n = 0; n < Definition.Excel.Count; n++)
                {
                    ExcelMapping excelMap = Definition.Excel[n];

                    foreach (WelraTro.Reporting.Report.Definition.Mapping curMap in excelMap.Mappings)
                    {
                        LayoutDefinition curDef = curMap.LayoutDefinition;
                        // Mappings without a layout are skipped, and so are their sheets.
                        if (curDef == null)
                        {
                            continue;
                        }

                        // Items are validated before they are spread over the sheet mapping.
                        curDef.Items.Validate();
                        Worksheet ws = ExcelSheetWriter.FindWorksheetByKey(wb, excelMap.Sheet, true);
                        // sheet doesn't exist based on key... use the index as a last resort
                        if (ws == null)
                        {
                            // Excel interop collections are 1-based, hence n + 1.
                            ws = (Worksheet)sheets[n + 1];
                        }

                        Worksheet curSheet = ws;
                        // backup the current sheet and make it not hidden just in case it is hidden as that can cause
                        // issues with toolbar
                        var currentVisibility = curSheet.Visible; 
                        curSheet.Visible = XlSheetVisibility.xlSheetVisible;
                        curSheet.Activate();

                        // The mapping for this sheet; every item that passes the checks below is
                        // added to it.
                        SheetMapping curSheetMap = SheetMappings[curSheet];
                        // Groups Cell items by a "row;column" key, for example "5;3". Only the
                        // first item at a position is added to the mapping; later items at the
                        // same cell go into that group but not into the mapping.
                        var items = new Dictionary<string, DefinitionItemCollection>();
                        int countDifferentFormulas = 0;
                        var itemsDeleteList = new List<DefinitionItem>();
                        foreach (DefinitionItem item in curDef.Items)
                        {
                            bool addCell = true;
                            switch (item.Type)
                            {
                                // Element items lose their column lists before they are mapped.
                                case DefinitionItemType.Elements:
                                    foreach (SelectionElement element in item.SelectionElements)
                                    {
                                        element.Columns.Clear();
                                    }
                                    break;
                                case DefinitionItemType.Cell:

                                    // In read mode the sheet's formula wins. The item adopts the
                                    // cell formula and the change is counted, so an item holding
                                    // "=A1" in a cell now showing "=A2" counts 1 and becomes
                                    // "=A2". An empty cell whose item has no storage is scheduled
                                    // for deletion and is not mapped.
                                    if (restoreFormula == false)
                                    {
                                        var formula = ExcelHelper.GetCell(curSheet, item.Row, item.Column).Formula as string;

                                        if (!string.IsNullOrEmpty(formula) || item.HasStorage)
                                        {
                                            if (item.Formula != formula)
                                            {
                                                countDifferentFormulas += 1;
                                            }
                                            item.Formula = formula;
                                        }
                                        else
                                        {
                                            // Deletion waits until after the loop, because
                                            // curDef.Items is being enumerated here.
                                            itemsDeleteList.Add(item);
                                            addCell = false;
                                        }
                                    }

                                    var cellKey = $"{item.Row};{item.Column}";
                                    if (!items.ContainsKey(cellKey))
                                    {
                                        var cellItems = new DefinitionItemCollection();
                                        cellItems.Add(item);

                                        items.Add(cellKey, cellItems);
                                    }
                                    else
                                    {
                                        var cellItems = items[cellKey];
                                        cellItems.Add(item);
                                        addCell = false;
                                    }

                                    // In restore mode only the first item for a cell writes its
                                    // formula, so duplicates never overwrite it.
                                    if (restoreFormula && addCell)
                                    {
                                        RestoreCell(curSheet, item);
                                    }
                                    break;
                            }

                            if (addCell)
                            {
                                curSheetMap.AddItem(item);
                            }
                        }

                        // Removing the empty-formula items also shrinks the definition, not just
                        // the mapping.
                        if (itemsDeleteList.Count > 0)
                        {
                            foreach(var item in itemsDeleteList)
                            {
                                curDef.Items.Remove(item);
                            }

                            Logger.ReportingApp.LogWarning("{0} items with empty formulas removed from sheet: {1}", itemsDeleteList.Count, curSheet.Name);
                        }

                        if (countDifferentFormulas > 0)
                        {
                            Logger.ReportingApp.LogWarning("{0} formulas updated for sheet: {1}", countDifferentFormulas, curSheet.Name);
                        }

                        // restore the original visibility
                        curSheet.Visible = currentVisibility;
                    } // foreach( Mapping curMap in excelMap.Mappings )
                }

                // Clearing the flag makes later restores read the formulas from the sheets again.
                RestoreReportFormulas = false;                
                // Returns to the sheet that was active before the loop, because each mapped sheet
                // was activated in turn.
                enableSheet.Activate(); 
                // Runs silently, so any missing meta parameters are created with blank values and
                // no dialog is shown.
                ConfigureMetaParameter(true);

                // Protection is put back here on the success path only.
                if (wasProtected)
                {
                    ExcelHelper.Protect(wb, Password);
                }
                return true;
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ExcelContext.ExcelWindow, ex);
            }
            finally
            {
                Globals.ThisAddIn.SetApplicationScreenUpdating(true);
                Globals.ThisAddIn.SetApplicationEnableEvents(true);
                Globals.ThisAddIn.SetApplicationInteractive(true);
                WelraTro.Toolkit.Logger.Performance.LogInfo(sw);
            }
            // Reached only after the catch block has shown the error.
            return false;
        }

        /// <summary>
        /// Writes the item's formula into its cell. When the formula is empty, one is built from
        /// the first element: a selection element gives a Get function on its first column's
        /// dimension and name; a reference element gives a Reference function with its range plus,
        /// unless the type is Auto, the type as a number; a parameter element gives a Parameter
        /// function. Any other element leaves the formula null.
        /// </summary>
        private static void RestoreCell(Worksheet ws, DefinitionItem item)
        {
            if (string.IsNullOrEmpty(item.Formula))
            {
                DefinitionElement element = item.Elements[0];
                string function = null;
                if (element is SelectionElement)
                {
                    function = ExcelFunctions.Invariant.GetFormula(ExcelFunctionType.Get,
                        ((SelectionElement)element).Columns[0].DimensionName,
                        ((SelectionElement)element).Columns[0].Name);
                }
                else if (element is ReferenceElement)
                {
                    function = ExcelFunctions.Invariant.GetFormula(ExcelFunctionType.Reference,
                        ((ReferenceElement)element).Range,
                        ((ReferenceElement)element).Type == ReferenceType.Auto ? null : ((int)((ReferenceElement)element).Type).ToString());
                }
                else if (element is ParameterElement)
                {
                    function = ExcelFunctions.Invariant.GetFormula(ExcelFunctionType.Parameter,
                        ((ParameterElement)element).Parameter);
                }
                item.Formula = function;
            }
            Range range = ExcelHelper.GetCell(ws, item.Row, item.Column);
            // The cell is emptied before the stored formula is assigned.
            range.Formula = string.Empty;
            range.Formula = item.Formula;
        }

        #endregion

        #region Initialize Report Definition and Template

        /// <summary>
        /// Adds a data source with the fixed name "Source1" for the given model and integration.
        /// When it is the first source, that name becomes ActiveDataSource.
        /// </summary>
        internal void InitDefinition(Guid modelId, string integrationName)
        {
            DataSource ds = new DataSource
            {
                Name = "Source1",
                ModelId = modelId,
                IntegrationName = integrationName
            };

            Definition.Header.DataSources.Add(ds);
        }

        #endregion

        #region Storing Report Definition
        
        /// <summary>
        /// Rebuilds Definition.Excel from the sheet mappings. The result is false when an item
        /// cannot be fixed or when an exception is thrown. Exceptions are shown to the user.
        /// </summary>
        internal bool BuildDefinition()
        {
            // The wait cursor and the non-interactive Excel state cover the whole rebuild, and
            // both are restored in finally on every outcome.
            ExcelContext.SetCursor(Cursors.WaitCursor);
            Globals.ThisAddIn.SetApplicationInteractive(false);
            try
            {

                // The active data source's model versions are refreshed from metadata, and table
                // sources are cleared before the sheets are walked.
                MetaInfo meta = GetMeta();
                var dataSource = Definition.Header.DataSources.FirstOrDefault(ActiveDataSource);
                dataSource.ModelVersion = meta.ModelVersion;
                dataSource.ModelCompatibilityVersion = meta.CompatibilityVersion;
                Definition.TableSources.Clear();

                Workbook wb = Workbook;
                List<ExcelMapping> mapList = new List<ExcelMapping>();
                foreach (Worksheet curSheet in wb.Worksheets)
                {
                    // Template sheets and sheets without a mapping are left out of the definition.
                    if (!SheetWrapper<Workbook>.IsSheetTemplate(curSheet.Name) && SheetMappings.Contains(curSheet))
                    {
                        SheetMapping curSheetMap = SheetMappings[curSheet];
                        curSheetMap.SheetName = curSheet.Name;

                        // fix items if neccessary
                        SheetMapping.FixItemsResult result;
                        // On failure the error type picks the message, which shows the cell
                        // address of the bad item, plus its formula for invalid refs or both cells
                        // for duplicate storage. Any other error type shows no message but still
                        // returns false.
                        if (!curSheetMap.FixItems(false, out result))
                        {
                            // item could not be fixed and is invalid
                            switch (result.ErrorType)
                            {
                                case SheetMapping.FixItemsErrorType.InvalidRefs:
                                    MsgBox.ErrorBox(ExcelContext.ExcelWindow, Resources.InvalidRefs + Environment.NewLine + Environment.NewLine + "(" + ExcelAddress.ToRangeString(result.ErrorItem1.Row, result.ErrorItem1.Column) + result.ErrorItem1.Formula + ")");
                                    break;
                                case SheetMapping.FixItemsErrorType.InvalidStorage:
                                    MsgBox.ErrorBox(ExcelContext.ExcelWindow, Resources.InvalidStorage + Environment.NewLine + Environment.NewLine + "(" + ExcelAddress.ToRangeString(result.ErrorItem1.Row, result.ErrorItem1.Column) + ")");
                                    break;
                                case SheetMapping.FixItemsErrorType.DuplicateStorage:
                                    MsgBox.ErrorBox(ExcelContext.ExcelWindow, Resources.DuplicateStorage + Environment.NewLine + Environment.NewLine + "(" + ExcelAddress.ToRangeString(result.ErrorItem1.Row, result.ErrorItem1.Column) + " <-> " + ExcelAddress.ToRangeString(result.ErrorItem2.Row, result.ErrorItem2.Column) + ")");
                                    break;
                            }
                            // Stops at the first sheet that fails. Definition.Excel keeps its
                            // previous value, because it is assigned only after the loop.
                            return false;
                        }

                        // only include the mapping if there was an item somewhere on the sheet
                        if (!curSheetMap.LayoutDefinition.IsEmpty)
                        {
                            Logger.ReportingApp.LogInfo("Found mapping for sheet " + curSheetMap.SheetName);
                            ExcelMapping excelMap = BuildExcelMapping(curSheetMap);
                            mapList.Add(excelMap);
                        }
                    }
                }
                // Replaces the whole list, so sheets that were deleted or emptied since the last
                // build drop out of the definition.
                Definition.Excel = mapList;
                Logger.ReportingApp.LogVerbose(() => XmlUtils.SerializeToString(Definition));
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ExcelContext.ExcelWindow, ex.Message, ex);
                return false;
            }
            finally
            {
                ExcelContext.SetCursor(Cursors.Default);
                Globals.ThisAddIn.SetApplicationInteractive(true);
            }
            return true;
        }

        /// <summary>
        /// Builds one ExcelMapping per sheet, named after the sheet, holding exactly one Mapping of
        /// the layout's persistable form.
        /// </summary>
        internal ExcelMapping BuildExcelMapping(SheetMapping sheetMap)
        {
            ExcelMapping excelMap = new ExcelMapping(sheetMap.SheetName);
            WelraTro.Reporting.Report.Definition.Mapping mapping = new WelraTro.Reporting.Report.Definition.Mapping(sheetMap.LayoutDefinition.GetPersistableLayout());
            excelMap.Mappings.Add(mapping);
            return excelMap;
        }

        #endregion

        #region Preparation

        /// <summary>
        /// Clears the definition, then deserializes the embedded XML when the workbook has one.
        /// Otherwise it creates a new definition that keeps the current ReportId, or a new Guid
        /// when the id is empty. ReportId is then copied from the definition, and the author is
        /// overwritten with Excel's user name on every load.
        /// </summary>
        internal void LoadReport()
        {
            Definition = null;

            string def = GetEmbeddedReport();
            if (def != null)
            {
                Definition = ReportDefinition.Deserialize(new StringReader(def), Workbook.Name, null);
            }
            else
            {
                Guid reportId = (ReportId == Guid.Empty) ? Guid.NewGuid() : ReportId;
                Definition = new ReportDefinition(reportId);
            }

            ReportId = Definition.Id;
            Definition.Header.Author = Globals.ThisAddIn.Application.UserName;
        }

        /// <summary>
        /// Initializes the Report Info for this instance.
        /// </summary>
        internal void InitReportInfo()
        {
            // Reads Definition, so it must run after LoadReport has set one.
            ReportInfo = new GetReportInfoResult
            {
                Name = Definition.Name,
                ModelId = Definition.PrimaryModelId
            };
        }

        #endregion

        #region Upgrade Report

        /// <summary>
        /// Upgrades the current definition in place, giving the upgrader the metadata as
        /// filter-group resolver and its period dimension. Loading metadata through GetMeta may
        /// block on a service call.
        /// </summary>
        internal void UpgradeReport()
        {
            Logger.ReportingApp.LogInfo("Upgrading definition");
            var context = new ReportUpgraderContext();           
            var meta = GetMeta();
            context.FilterGroupResolver = meta;
            context.PeriodDimension = meta.PeriodDimension;
            var upgrader = new ReportUpgrader(context);
            upgrader.Upgrade(Definition);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validates using callbacks into cached metadata. A node is deprecated when its metadata
        /// says so; its display name comes from its ModuleInfo; an expression counts as missing
        /// when no node exists at its path. Each message is translated through resources and shown
        /// in its own warning box, so three messages give three dialogs. Any message makes the
        /// result false.
        /// </summary>
        internal bool ValidateReport()
        {
            Logger.ReportingApp.LogInfo("Validating definition");

            var meta = GetMeta();
            var validator = new ReportValidator(new ReportValidatorContext
            {
                IsDeprecated = uniqueName => meta.GetModuleNode(uniqueName)?.Deprecated ?? false,
                GetDisplayName = uniqueName => (meta.GetModuleNode(uniqueName)?.Value as ModuleInfo)?.DisplayName,
                IsExpressionMissing = nodeReference => meta.GetExpressionNode(nodeReference.Path) == null
            });
            validator.Validate(Definition);

            bool valid = true;
            foreach(var message in validator.ValidationMessages)
            {
                valid = false;
                var key = Resources.ResourceManager.GetString(message.TranslationKey);
                InfoBox.Show(ExcelContext.ExcelWindow, Resources.ReportValidationFailed, string.Format(key, message.TranslationData), MessageBoxIcon.Warning);
            }
            return valid;
        }

        #endregion

        #region Storing Report Definition

        /// <summary>
        /// In design mode the definition is first rebuilt from the sheets, and nothing is written
        /// if that fails. Otherwise the old embedded XML part is deleted and the serialized
        /// definition is embedded again. Workbook protection is lifted around the change and put
        /// back if it had been on.
        /// </summary>
        internal bool SaveDefinition(string newFileName)
        {
            Logger.ReportingApp.LogInfo("Saving definition: " + newFileName);
            bool saved = true;
            if (IsInDesignMode)
            {
                saved = BuildDefinition();
            }

            if (saved)
            {
                bool wasProtected = ExcelHelper.Unprotect(Workbook, Password);

                // clear out existing xml, the id is not cleared, relies on the assumption
                // that the id of an embed definition never changes
                if (!string.IsNullOrEmpty(ReportXmlId))
                {
                    // The null-conditional covers the case where no part with the stored id is
                    // found.
                    Workbook.CustomXMLParts.SelectByID(ReportXmlId)?.Delete();
                }

                // Serialized after BuildDefinition, so in design mode the XML reflects the current
                // sheet layout.
                string xml = XmlUtils.SerializeToString(Definition);

                SetEmbeddedReport(xml, newFileName, DesignerApp.DesignerSettings.Excel2003Compatibility);

                if (wasProtected)
                {
                    ExcelHelper.Protect(Workbook, Password);
                }
            }
            return saved;
        }

        /// <summary>
        /// Clearing Workbook.Saved marks the workbook as changed; passing false marks it as saved.
        /// </summary>
        internal void SetModified(bool value = true)
        {
            Workbook.Saved = !value;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Returns an existing or new report parameter for a non-measure attribute. It returns null
        /// when the setting is off, when info is null or a measure, when the attribute's flag
        /// resolves to false, when a match exists and returnExisting is false, or when the wizard
        /// is cancelled.
        /// </summary>
        internal Parameter AutoCreateParameter(ModuleInfo info, bool createFilter, bool returnExisting)
        {
            Parameter param = null;

            // No parameter is auto-created while the AutoParameters setting is off.
            if (!DesignerSettings.AutoParameters)
            {
                return null;
            }

            if (info == null || info.IsMeasure)
            {
                return null;
            }

            MetaInfo meta = GetMeta();
            DefaultableBoolean autoCreateParameter = info.AutoCreateParameter;
            // A Default flag becomes true only for Month or User attribute types outside the
            // account dimension; in every other case it is false.
            if (autoCreateParameter == DefaultableBoolean.Default)
            {
                autoCreateParameter = DefaultableBoolean.False;
                // if not account 'dimension' we prefer actual parameters...
                if (!meta.IsAccountDimension(info))
                {
                    if (info.AttributeType == ModuleAttributeType.Month || info.AttributeType == ModuleAttributeType.User)
                    {
                        autoCreateParameter = DefaultableBoolean.True;
                    }
                }
            }
            if (autoCreateParameter == DefaultableBoolean.True)
            {
                // With findTree, a parameter on the attribute's tree dimension also counts as a
                // match.
                param = FindParameter(info, true);

                // parameter already exists, return
                if (param != null)
                {
                    if (!returnExisting)
                    {
                        return null;
                    }
                    return param;
                }

                // user is running the dimension... spit up a wizard
                if (meta.MapTreeDimension(info) != null)
                {
                    Logger.ReportingApp.LogInfo("Showing Parameter wizard on " + info.UniqueName);
                    var paramWizardContext = ParametersPane.GetParameterContext(info, ExcelContext.ExcelWindow.Handle.ToInt32());

                    var paramWizard = new WelraTro.Controls.Report.ParameterWizard(paramWizardContext);

                    if (paramWizard.ShowDialog() == DialogResult.OK)
                    {
                        var newParam = paramWizardContext.CurrentParameter;
                        AddParameter(newParam, true, createFilter);
                        param = Definition.Parameters[newParam.Name];
                    }
                }
                else // maps directly to the attribute, just make up a default parameter
                {
                    // Otherwise a lookup parameter is made from the display name. Period
                    // attributes allow neither blanks nor multiple selection; all others allow
                    // both.
                    Logger.ReportingApp.LogInfo("Auto creating Parameter on " + info.UniqueName);
                    var paramTitle = info.GetDisplayName();
                    var newParam = new Parameter(Parameter.GetValidName(paramTitle), string.Format(Resources.ParameterDefaultPrompt, paramTitle), info.GetDataType(), ParameterType.LookupEdit);
                    var isPeriod = meta.IsPeriodDimension(info);
                    newParam.AllowBlank = !isPeriod;
                    newParam.MultiSelection = !isPeriod;
                    newParam.Source.Attribute = info.UniqueName;
                    newParam.IsPeriod = isPeriod;

                    // AddParameter returns false when an existing parameter for the attribute was
                    // reused. It has already renamed newParam to that parameter's name, so the
                    // lookup by name finds the existing one.
                    if (AddParameter(newParam, false, createFilter))
                    {
                        param = Definition.Parameters[newParam.Name];
                    }
                    else if (returnExisting)  // in this case defintion already contains a parameter with the same name so we should find it and return it 
                    {
                        param = Definition.Parameters[newParam.Name];
                    }
                }
            }
            return param;
        }

        /// <summary>
        /// Add a parameter to the report
        /// </summary>
        /// <param name="alwaysCreate">always create a new parameter.</param>
        internal bool AddParameter(Parameter parameter, bool alwaysCreate, bool createFilter)
        {
            // Filters go on the active sheet's sheet-level item.
            return AddParameter(parameter, ActiveSheetMapping.LayoutDefinition.Items.SheetItem, alwaysCreate, createFilter);
        }

        /// <summary>
        /// Looks for a parameter with exactly this attribute. A new Parameter is built from the
        /// given one and added under a unique name when none is found or when alwaysCreate is set.
        /// With createFilter, a filter bound to the parameter token is added, or an existing filter
        /// for the attribute is rebound to that token. The caller's object always receives the
        /// final name, and the result tells whether a parameter was added.
        /// </summary>
        private bool AddParameter(Parameter parameter, DefinitionItem item, bool alwaysCreate, bool createFilter)
        {
            AttributeInfo attr = AttributeInfo.Parse(parameter.Source.Attribute, false);
            Parameter searchParameter = FindParameter(attr, false);

            bool newParameter = false;
            if (searchParameter == null || alwaysCreate)
            {
                searchParameter = new Parameter(parameter);
                searchParameter.Name = Definition.Parameters.GetUniqueName(searchParameter.Name);
                Definition.Parameters.Add(searchParameter);
                newParameter = true;
            }

            if (createFilter)
            {
                ExpressionInfoGroupCollection fgc = item.SelectionElement.FilterGroups;
                ExpressionInfo filter = fgc.Find(attr);
                // When the filter is missing but the parameter was reused rather than created, no
                // filter is added.
                if (filter == null || alwaysCreate)
                {
                    if (newParameter)
                    {
	                    var grpName = GetMeta().GetGroupName(attr);
                        // The token uses the name stored in the definition, which can differ
                        // from the caller's name.
                        fgc.Add(grpName, attr, ExpressionTokens.GetParameterToken(searchParameter.Name));
                    }
                }
                else
                {
                    filter.Condition = ExpressionTokens.GetParameterToken(searchParameter.Name);
                }
            }
            parameter.Name = searchParameter.Name;
            return newParameter;
        }

        /// <summary>
        /// Matches parameters by parsed source attribute. With findTree it also matches any
        /// parameter on the tree dimension that the attribute maps to. It returns the first match
        /// in header order, or null.
        /// </summary>
        internal Parameter FindParameter(AttributeInfo att, bool findTree = false)
        {
            TreeDimensionInfo treeInfo = findTree ? GetMeta().MapTreeDimension(att) : null;
            return Definition.Header.Parameters.FirstOrDefault(p =>
            {
                var pAtt = AttributeInfo.Parse(p.Source.Attribute, false);
                return pAtt.Equals(att) || (treeInfo != null && pAtt.DimensionName == treeInfo.TreeDimensionAttribute.DimensionName);
            });
        }

        /// <summary>
        /// A match needs the same name, plus either the same dimension or the mapped tree
        /// dimension; the attribute itself may differ.
        /// </summary>
        private Parameter FindReportParameterByName(Parameter parameter, bool findTree = false)
        {
            var pAttr = AttributeInfo.Parse(parameter.Source.Attribute, false);
            TreeDimensionInfo treeInfo = findTree ? GetMeta().MapTreeDimension(pAttr) : null;
            return Definition.Header.Parameters.FirstOrDefault(p =>
            {
                var pAtt = AttributeInfo.Parse(p.Source.Attribute, false);
                return (pAtt.DimensionName == pAttr.DimensionName && p.Name == parameter.Name) ||
                (treeInfo != null && pAtt.DimensionName == treeInfo.TreeDimensionAttribute.DimensionName && p.Name == parameter.Name);
            });
        }

        /// <summary>
        /// Collects every use of a parameter name across all sheet mappings: filters, drill-to
        /// filters, get-parameter entries, storage actions and meta parameters.
        /// </summary>
        internal ParameterUseInfo FindParameterUse(string name)
        {
            var info = new ParameterUseInfo();
            var filters = new ExpressionInfoCollection();
            var mappings = new List<Action>();
            var metaParameters = new List<MetaParameterItem>();
            foreach (var map in SheetMappings)
            {
                filters.AddRange(map.LayoutDefinition.Items.FindParameterUse(name));
                filters.AddRange(Definition.Header.DrillToDefinitions.FindParameterUse(name));
                // The entry counts from each sheet are summed into one total.
                info.SolrodorGetParameterEntries += map.LayoutDefinition.Items.FindGetParameterUse(name);
                mappings.AddRange(map.LayoutDefinition.GetStorageParameterUse(name));

                metaParameters.AddRange(map.LayoutDefinition.Items.FindParameterUseInMetaParameters(name));
            }
            info.Filters = filters;
            info.Mappings = mappings;
            info.MetaParameters = metaParameters;

            return info;
        }

        internal void UpdateParameters(ParameterCollection parameters)
        {
            foreach (var param in parameters)
            {
                Definition.Parameters.Replace(new Parameter(param));
            }
        }

        /// <summary>
        /// Rebuilds the parameter nodes in cached metadata from the header, then raises
        /// ParametersChanged, which also marks the workbook unsaved.
        /// </summary>
        internal void RefreshParameters()
        {
            ExcelContext.SetCursor(Cursors.WaitCursor);

            // refresh MetaInfo parameters
            var meta = GetMeta();
            meta.Parameters = BuildMetaInfoParameters();

            OnParametersChanged();

            ExcelContext.SetCursor(Cursors.Default);
        }

        /// <summary>
        /// Lists only parameters that have a source attribute, sorted by name; each node gets the
        /// name as both of its first two values plus the attribute. A null parameter list gives an
        /// empty collection.
        /// </summary>
        private ItemNodeCollection BuildMetaInfoParameters()
        {
            var def = Definition.Header;

            var list = new ItemNodeCollection();
            if (def.Parameters != null)
            {
                list.AddRange(def.Parameters
                    .Where(p => p.Source != null && !string.IsNullOrEmpty(p.Source.Attribute))
                    .OrderBy(p => p.Name)
                    .Select(p => new ParameterNode(p.Name, p.Name, p.Source.Attribute)));
            }
            return list;
        }

        #endregion

        #region DrillTo

        /// <summary>
        /// Replaces or adds a drill-to. The old one, when a name is given, is removed first, so
        /// GetUniqueName does not see its name as taken and an edit that keeps the name can keep
        /// it. The new definition is then added, and items that pointed at the old name are pointed
        /// at the final name.
        /// </summary>
        internal void ModifyDrillTo(string name, DrillToDefinition newDef)
        {
            var drillDefinitions = Definition.Header.DrillToDefinitions;

            // remove the old drilldown
            if (name != null)
            {
                drillDefinitions.Remove(name);
            }

            // name the new drilldown and add it
            newDef.Name = drillDefinitions.GetUniqueName(newDef.Name);
            drillDefinitions.Add(newDef);

            // update items that have a reference to the drilldown
            foreach (SheetMapping map in SheetMappings)
            {
                foreach (DefinitionItem item in map.LayoutDefinition.Items)
                {
                    if (item.DrillTos.Contains(name))
                    {
                        item.DrillTos.Replace(name, new DrillToItem(newDef.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Item references are removed before the definition itself, across every sheet mapping.
        /// </summary>
        internal void RemoveDrillTo(string name)
        {
            // remove refences 
            foreach (SheetMapping map in SheetMappings)
            {
                foreach (DefinitionItem item in map.LayoutDefinition.Items)
                {
                    item.DrillTos.Remove(name);
                }
            }

            // remove the drilldown
            Definition.Header.DrillToDefinitions.Remove(name);
        }

        /// <summary>
        /// Rebuilds the drill-to nodes in cached metadata, then raises DrillTosChanged, which also
        /// marks the workbook unsaved.
        /// </summary>
        internal void RefreshDrillTos()
        {
            ExcelContext.SetCursor(Cursors.WaitCursor);

            var meta = GetMeta();
            meta.DrillToDefinitions = BuildMetaInfoDrillTos();

            OnDrillTosChanged();

            ExcelContext.SetCursor(Cursors.Default);
        }

        /// <summary>
        /// One node per drill-to, named after it, in definition order.
        /// </summary>
        private ItemNodeCollection BuildMetaInfoDrillTos()
        {
            var def = Definition.Header;

            var list = new ItemNodeCollection();
            foreach (DrillToDefinition drillDef in def.DrillToDefinitions)
            {
                var drillDefNode = new DrillToDefinitionNode(drillDef.Name);
                list.Add(drillDefNode);
            }
            return list;
        }

        #endregion

        #region Expressions

        /// <summary>
        /// Fetches expression metadata asynchronously; the wait cursor is reset and
        /// ExpressionsChanged is raised only after the fetch completes. The workbook is not marked
        /// modified.
        /// </summary>
        internal async void RefreshExpressions()
        {
            ExcelContext.SetCursor(Cursors.WaitCursor);

            await RefreshMeta(MetaInfoTypes.Expressions);

            OnExpressionsChanged();

            ExcelContext.SetCursor(Cursors.Default);
        }

        #endregion

        #region Kpis

        /// <summary>
        /// Same flow for KPI metadata, ending in KpisChanged without marking the workbook modified.
        /// </summary>
        internal async void RefreshKpi()
        {
            ExcelContext.SetCursor(Cursors.WaitCursor);

            await RefreshMeta(MetaInfoTypes.Kpis);

            OnKpiChanged();

            ExcelContext.SetCursor(Cursors.Default);
        }

        #endregion

        #region MetaInfo

        /// <summary>
        /// Interface calls use the same cache and refresh logic as the internal callers.
        /// </summary>
        MetaInfo IMetaInfoService.GetMetaInfo(string dataSource) => GetMeta(dataSource);

        MetaInfo IMetaInfoService.GetMetaInfo(string dataSource, MetaInfoTypes types) => GetMeta(dataSource, types);

        internal MetaInfo GetMeta() => GetMeta(ActiveDataSource);

        /// <summary>
        /// Without explicit types, the designer's module tree filter decides which types are
        /// fetched.
        /// </summary>
        internal MetaInfo GetMeta(string dataSource) => GetMeta(dataSource, DesignerApp.ModuleTreeFilter);

        /// <summary>
        /// Narrows the cached result to just the requested types.
        /// </summary>
        internal MetaInfo GetMeta(MetaInfoTypes types) => GetMeta(ActiveDataSource, types).GetSubset(types);

        /// <summary>
        /// Returns the cached entry when it already holds every requested flag, since HasFlag needs
        /// all bits. For example, an entry holding only Expressions cannot answer Expressions|Kpis
        /// and triggers a refresh. A refresh is waited for synchronously through Result.
        /// </summary>
        internal MetaInfo GetMeta(string dataSource, MetaInfoTypes types)
        {
            if (_metaInfoByDataSource.ContainsKey(dataSource))
            {
                var meta = _metaInfoByDataSource[dataSource];
                if (meta.TypesContained.HasFlag(types))
                {
                    return meta;
                }
            }
            return RefreshMeta(dataSource, types).Result;
        }

        internal async Task<MetaInfo> RefreshMetaAsync() => await RefreshMeta(ActiveDataSource, DesignerApp.ModuleTreeFilter);

        internal async Task RefreshMeta(MetaInfoTypes types) => await RefreshMeta(ActiveDataSource, types);


        /// <summary>
        /// Creates an empty cache entry on first use, so all fetches merge into one instance. The
        /// language comes from the designer settings for the model and falls back to the current UI
        /// culture name. After the merge, the parameter and drill-to flags are set and their nodes
        /// are rebuilt from the report definition rather than taken from the fetch.
        /// ModelDictionaries is replaced by the latest fetch.
        /// </summary>
        internal async Task<MetaInfo> RefreshMeta(string dataSource, MetaInfoTypes types)
        {
            MetaInfo oldInfo;
            if (_metaInfoByDataSource.ContainsKey(dataSource))
            {
                oldInfo = _metaInfoByDataSource[dataSource];
            }
            else
            {
                oldInfo = new MetaInfo();
                _metaInfoByDataSource[dataSource] = oldInfo;
            }

            string curLanguage = DesignerSettings.GetDictionary(ReportModelId);
            if (string.IsNullOrEmpty(curLanguage))
            {
                curLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;
            }

            Logger.ReportingApp.LogInfo("Refreshing MetaInfo for types: " + types.ToString());
            var metaInfo = await ReportingApp.DesignerService.GetMetaInfoAsync(ReportId.ToString(), ReportModelId, curLanguage, types);

            oldInfo.Merge(metaInfo);
            // The flags are OR'd in, so types merged by earlier refreshes stay marked as
            // contained.
            oldInfo.TypesContained |= MetaInfoTypes.Parameters | MetaInfoTypes.DrillToDefinitions;

            oldInfo.Parameters = BuildMetaInfoParameters();
            oldInfo.DrillToDefinitions = BuildMetaInfoDrillTos();

            ModelDictionaries = metaInfo.Dictionaries;

            return oldInfo;
        }

        async Task IMetaInfoService.RefreshMetaInfo(string dataSource, MetaInfoTypes types) => await RefreshMeta(dataSource, types);

        #endregion

        #region DrillTo Configuration

        /// <summary>
        /// Bundles the report id, active data source, connection details and services for
        /// configuration controls, with this instance as the metadata service.
        /// </summary>
        public override Controls.Configuration.ConfigurationContext CreateConfigurationContext()
        {
            return new Controls.Configuration.ConfigurationContext
            {
                ReportId = ReportId,
                DataSource = ActiveDataSource,
                IntegrationName = ConfigurationInfo.IntegrationName,
                ConnectionId = ConfigurationInfo.ConnectionId,
                CompanyCode = ConfigurationInfo.CompanyId,
                ExpressionsService = ReportingApp.ReportExpressionService,
                KpiService = ReportingApp.ReportKpiService,
                MetaInfoService = this
            };
        }

        /// <summary>
        /// An existing drill-to supplies clones of its columns and filters. For a name that is
        /// unknown or empty, an empty definition is used: its filters are replaced by filters
        /// derived from the cell's containing items when a cell is given, and kept otherwise. The
        /// module hint and fields come from whichever definition was chosen.
        /// </summary>
        internal DrillToContext CreateDrillToContext(string drillToName, DefinitionItem cellItem = null)
        {
            DrillToDefinition def;
            ExpressionInfoGroupCollection filterGroups = null;
            if (!string.IsNullOrEmpty(drillToName) && Definition.Header.DrillToDefinitions.Contains(drillToName))
            {
                def = Definition.Header.DrillToDefinitions[drillToName];
            }
            else
            {
                def = new();
                if (cellItem != null)
                {
                    filterGroups = GetFilters(cellItem, GetMeta());
                }
            }
            
            return new DrillToContext
            {
                Name = drillToName,
                ModuleHint = def.ModuleHint,
                ConfigurationContext = CreateConfigurationContext(),
                LookupInvoker = DesignerApp.LayoutPane.GetLookup,
                Fields = def.Columns.Clone(),
                FilterGroups = filterGroups ?? def.Filters.Clone()
            };
        }

        /// <summary>
        /// Walks every item on the active sheet that contains the cell. Each selection element's
        /// filter groups are merged into one FilterSet, together with its group attributes named
        /// through the resolver.
        /// </summary>
        private ExpressionInfoGroupCollection GetFilters(DefinitionItem cellItem, IFilterGroupResolver fgr)
        {
            FilterSet filterSet = new();

            var parents = ActiveSheetMapping.LayoutDefinition.Items.FindContaining(cellItem);
            foreach (var pdi in parents.SelectMany(di => di.SelectionElements))
            {
                foreach (var fg in pdi.FilterGroups)
                {
                    filterSet.Add(fg);
                }

                foreach (var att in pdi.FindGroupAttributes())
                {
                    filterSet.Add(fgr.GetGroupName(att), att);
                }
            }

            return filterSet.Groups;
        }

        public DataTable GetDimensionAttributes(string dimensionName)
        {
            return ReportingApp.DesignerService.GetLookup(ReportId.ToString(), ReportModelId, dimensionName + ".!").ToDataTable();
        }

        public override DataTable GetLookup(string dimAtt)
        {
            return GetLookup(GetMeta().GetModuleInfo(dimAtt));
        }

        internal DataTable GetLookup(ModuleInfo info)
        {
            return GetLookup(info, false);
        }

        /// <summary>
        /// rawLookup picks the plain lookup attribute over the context one. The key joins the
        /// lookup dimension and the attribute with a dot and leaves out empty parts, so dimension D
        /// and attribute A give "D.A".
        /// </summary>
        internal DataTable GetLookup(ModuleInfo info, bool rawLookup)
        {
            string lookupAtt = rawLookup ? info.GetLookupAttribute() : info.GetLookupAttributeContext();
            string lookup = StringUtils.JoinNonEmpty(".", info.GetLookupDimension(), lookupAtt);
            return ReportingApp.DesignerService.GetLookup(ReportId.ToString(), ReportModelId, lookup).ToDataTable();
        }

        #endregion

        #region Event Invokers

        /// <summary>
        /// Parameter, drill-to and definition changes raise their event and then mark the workbook
        /// unsaved.
        /// </summary>
        internal void OnDrillTosChanged()
        {
            Logger.ReportingApp.LogEnter();
            DrillTosChanged?.Invoke(this, EventArgs.Empty);
            SetModified();
        }

        internal void OnParametersChanged()
        {
            Logger.ReportingApp.LogEnter();
            ParametersChanged?.Invoke(this, EventArgs.Empty);
            SetModified();
        }

        /// <summary>
        /// Expression and KPI changes only notify; they do not change the workbook's saved state.
        /// </summary>
        internal void OnExpressionsChanged()
        {
            Logger.ReportingApp.LogEnter();
            ExpressionsChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnKpiChanged()
        {
            Logger.ReportingApp.LogEnter();
            KpisChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnDefinitionChanged()
        {
            Logger.ReportingApp.LogEnter();
            DefinitionChanged?.Invoke(this, EventArgs.Empty);
            SetModified();
        }

        internal void OnActiveSheetChanged()
        {
            ActiveSheetChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dropping the mapping keeps the deleted sheet out of the next BuildDefinition.
        /// </summary>
        internal void OnBeforeSheetDelete(Worksheet sheet)
        {
            SheetMappings.Remove(sheet);
        }

        internal void OnSheetChange(Range target)
        {
            // Passes the mapping of the changed range's sheet, which need not be the active one.
            SheetChange?.Invoke(this, new SheetChangeEventArgs(SheetMappings[target.Worksheet], target));
        }

        /// <summary>
        /// Skipped when nobody listens. The item is chosen by the shape of the selection: the whole
        /// sheet gives the sheet item, whole rows or columns give the item of the first row or
        /// column, and anything else gives the top-left cell's item. A failed lookup is logged, the
        /// items are fixed, and the event still fires with a null item.
        /// </summary>
        internal void OnSheetSelectionChange(Range target)
        {
            if (SheetSelectionChange != null)
            {
                var selectedRange = new ExcelRange(ExcelHelper.Address(target));
                DefinitionItemCollection itemCol = ActiveSheetMapping.LayoutDefinition.Items;
                DefinitionItem item = null;
                try
                {
                    if (selectedRange.IsEntireSheet)
                    {
                        item = itemCol.SheetItem;
                    }
                    else if (selectedRange.IsEntireRows)
                    {
                        item = itemCol.FindRow(selectedRange.Row);
                    }
                    else if (selectedRange.IsEntireColumns)
                    {
                        item = itemCol.FindColumn(selectedRange.Column);
                    }
                    else
                    {
                        item = itemCol.FindCell(selectedRange.Row, selectedRange.Column);
                    }
                }
                catch (Exception ex)
                {
                    Logger.ReportingApp.LogWarning(ex);
                    ActiveSheetMapping.FixItems(false);
                }
                SheetSelectionChange(this, new SheetSelectionChangeEventArgs(SheetMappings[target.Worksheet], target, item));
            }
        }

        #endregion

        #region Meta Parameters

        /// <summary>
        /// Keeps the active sheet's meta parameters in line with metadata. Parameters for
        /// dimensions the layout uses are created when absent, and present ones that match no used
        /// dimension are removed. For example, a layout using dimension X, whose meta parameter is
        /// P, on a sheet that holds Q gets P added and Q removed. Without a metadata list, nothing
        /// changes.
        /// </summary>
        internal void ConfigureMetaParameter(bool silent = false)
        {
            MetaInfo meta = GetMeta();
            HashSet<string> usedDimensionNames = ActiveSheetMapping.LayoutDefinition.GetUsedDimensionNames().ToHashSet();
            MetaParameterInfo[] usedParameterDimensions = meta.MetaParameterInfoList?
                .Where(p => usedDimensionNames.Contains(p.DimensionName)).ToArray();

            HashSet<MetaParameterItem> reportMetaParameters = ActiveSheetMapping.LayoutDefinition.Items.SheetItem.MetaParameters
                .SelectMany(x => x.Parameters).ToHashSet();

            // Add missing Meta Parameter
            List<MetaParameterInfo> metaParametersToAdd = usedParameterDimensions?
                .Where(p => reportMetaParameters.All(x => x.Name != p.ParameterName)).ToList();
            // The ?. comparison treats a null list as nothing to add.
            if (metaParametersToAdd?.Count > 0)
            {
                CreateMetaParameters(metaParametersToAdd, silent);
            }

            // Remove unnecessary Meta Parameter
            List<MetaParameterItem> metaParameterstoRemove = reportMetaParameters
                .Where(p => usedParameterDimensions != null && usedParameterDimensions.All(x => x.ParameterName != p.Name)).ToList();
            if (metaParameterstoRemove.Count > 0)
            {
                RemoveMetaParameters(metaParameterstoRemove);
            }
        }

        /// <summary>
        /// One dialog, built from the first entry, decides for the whole batch. Yes binds each
        /// parameter to a report parameter expression, No uses the metadata defaults, and Cancel
        /// leaves them blank. When silent, Cancel is used and the dialog is never shown. Any other
        /// result throws.
        /// </summary>
        private void CreateMetaParameters(List<MetaParameterInfo> metaParameters, bool silent)
        {
            if (metaParameters?.Count > 0)
            {
                CreateMetaParameterDialog dialog = new CreateMetaParameterDialog(metaParameters[0]);
                switch (silent ? DialogResult.Cancel : dialog.ShowDialog())
                {
                    case DialogResult.Yes:
                        metaParameters.ForEach(param => CreateMetaParameter(MetaParameterValueType.Expression, param));
                        break;
                    case DialogResult.No:
                        metaParameters.ForEach(param => CreateMetaParameter(MetaParameterValueType.Default, param));
                        break;
                    case DialogResult.Cancel:
                        metaParameters.ForEach(param => CreateMetaParameter(MetaParameterValueType.Blank, param));
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Each item's group is looked up to find its dimension; when no group holds the item, a
        /// null dimension is passed on.
        /// </summary>
        private void RemoveMetaParameters(List<MetaParameterItem> metaParameters)
        {
            if (metaParameters.Count > 0)
            {
                foreach (MetaParameterItem unusedMetaParameter in metaParameters)
                {
                    MetaParameterItemGroup metaParameterGroup = ActiveSheetMapping.LayoutDefinition.Items.SheetItem.MetaParameters
                        .Find(m => m.Parameters.Contains(unusedMetaParameter));
                    RemoveMetaParameterFromSheet(metaParameterGroup?.DimensionName, unusedMetaParameter.Name);
                }
            }
        }

        /// <summary>
        /// The report parameter is created before the sheet entry whose value may refer to it.
        /// </summary>
        private void CreateMetaParameter(MetaParameterValueType valueType, MetaParameterInfo metaParameter)
        {
            Logger.ReportingApp.LogInfo("Creating Meta Parameter on " + metaParameter.ParameterName);

            AddReportParameter(metaParameter, valueType);
            AddMetaParameter(metaParameter, valueType);
        }

        /// <summary>
        /// Each case sets the value and jumps to the shared add, so only the value differs: a token
        /// built from the display text, the metadata default, or an empty string.
        /// </summary>
        private void AddMetaParameter(MetaParameterInfo metaParameter, MetaParameterValueType valueType)
        {
            string value = string.Empty;
            switch (valueType)
            {
                case MetaParameterValueType.Expression:
                    value = ExpressionTokens.GetParameterToken(metaParameter.DisplayText);
                    goto case MetaParameterValueType.Blank;

                case MetaParameterValueType.Default:
                    value = metaParameter.Default;
                    goto case MetaParameterValueType.Blank;

                case MetaParameterValueType.Blank:
                    AddMetaParameterToSheet(metaParameter.DimensionName, metaParameter.ParameterName, metaParameter.DisplayText, value);
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        private void AddReportParameter(MetaParameterInfo metaParameter, MetaParameterValueType valueType)
        {
            // Only expression-bound meta parameters need a report parameter. It is named after the
            // display text, single-select and not blank. It is added under a unique name only when
            // no parameter with that name exists on the same dimension, and then the metadata
            // parameters are refreshed.
            if (valueType == MetaParameterValueType.Expression)
            {
                Parameter newParameter = new(metaParameter.DisplayText,
                    string.Format(Resources.ParameterDefaultPrompt, metaParameter.DisplayText),
                    Type.GetType(metaParameter.DataType), metaParameter.ParameterType)
                {
                    AllowBlank = false,
                    MultiSelection = false,
                    Source = { Attribute = metaParameter.Attribute },
                    IsPeriod = false
                };

                Parameter existingParameter = FindReportParameterByName(newParameter);
                if (existingParameter == null)
                {
                    existingParameter = new Parameter(newParameter);
                    existingParameter.Name = Definition.Parameters.GetUniqueName(existingParameter.Name);
                    Definition.Parameters.Add(existingParameter);
                    RefreshParameters();
                }
            }
        }

        private void AddMetaParameterToSheet(string dimensionName, string parameterName, string displayName, string value)
        {
            MetaParameterItemGroupCollection metaParameters = ActiveSheetMapping.LayoutDefinition.Items.SheetItem.MetaParameters;
            // Skips the add when any group already holds a parameter with that name, whatever its
            // dimension.
            if (!metaParameters.SelectMany(x => x.Parameters).Any(y => y.Name == parameterName))
            {
                metaParameters.Add(dimensionName, parameterName, displayName, value);
            }
        }

        private void RemoveMetaParameterFromSheet(string dimensionName, string parameterName)
        {
            // Works only when a group for the dimension exists. After the parameter is removed, if
            // any group is left without parameters, the group for this dimension is removed.
            MetaParameterItemGroupCollection metaParameters = ActiveSheetMapping.LayoutDefinition.Items.SheetItem.MetaParameters;
            if (metaParameters.Exists(g => g.DimensionName == dimensionName))
            {
                metaParameters.Remove(dimensionName, parameterName);

                if (metaParameters.Exists(x => x.Parameters.Count == 0))
                {
                    metaParameters.Remove(metaParameters.Find(g => g.DimensionName == dimensionName));
                }
            }
        }

        #endregion
    }
}
