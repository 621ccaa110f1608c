/*
 * Hosts a report designer inside one Excel window. It adds three task panes bound to that window,
 * passes sheet events on to a lazily created ReportDesignerApplication, and builds cell
 * context-menu entries for sums and auto-fill. It also moves a design worksheet and its mapping
 * between workbooks through a custom clipboard format, and saves the workbook before uploading it
 * to the designer service. StartupAddIn must run before ShutdownAddIn, because shutdown
 * dereferences the panes that startup creates. The _createSumEventProcessed flag is cleared each
 * time the design-mode menu is rebuilt and set after a click is handled, so later click events for
 * the same menu do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Win32;
using WelraTro.Controls;
using WelraTro.Framework;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using WelraTro.ReportPlayer.Forms;
using static WelraTro.ReportPlayer.Logger;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Toolkit.IO;
using WelraTro.ReportDesigner.Mapping;
using System.Xml.Serialization;
using System.Threading;
using System.IO;
using CustomTaskPane = Microsoft.Office.Tools.CustomTaskPane;

namespace WelraTro.ReportDesigner
{
    public partial class DesignerAddIn : IReportingAddIn
    {
        /// <summary>
        /// Backing field for DesignerApp, filled on first access; UploadReport reads this field
        /// directly instead of the property.
        /// </summary>
        private ReportDesignerApplication _designerApp;
        /// <summary>
        /// Cleared when CreatePopupMenu builds the design-mode entries and set at the end of
        /// CreateSumClick; while it is true, CreateSumClick returns without acting.
        /// </summary>
        private bool _createSumEventProcessed;

        #region Constructors and destructor

        /// <summary>
        /// Wraps the native handle as an IWin32Window so it can own message boxes, and so Hwnd can
        /// find the matching Excel Window in CreateMainWindow.
        /// </summary>
        public DesignerAddIn(int hwnd)
        {
            WelraTro.ReportPlayer.Logger.ReportingApp.LogInfo("Creating DesignerAddIn. Hwnd: " + hwnd);
            ExcelWindow = new WindowWrapper(new IntPtr(hwnd));
        }

        /// <summary>
        /// Resolved through the global add-in on every access rather than cached.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application Application
        {
            get { return Globals.ThisAddIn.Application; }
        }

        private CustomTaskPaneCollection CustomTaskPanes
        {
            get { return Globals.ThisAddIn.CustomTaskPanes; }
        }

        #endregion

        #region Properties / Events

        public IWin32Window ExcelWindow { get; }

        /// <summary>
        /// Converts the wrapped handle back to an int; this value picks the Excel window and is
        /// passed to the ribbon and DesignerApp as the window key.
        /// </summary>
        public int Hwnd
        {
            get { return ExcelWindow.Handle.ToInt32(); }
        }

        public CustomTaskPane DesignerTaskPane { get; private set; }

        public CustomTaskPane LayoutTaskPane { get; private set; }

        public CustomTaskPane ParametersTaskPane { get; private set; }

        /// <summary>
        /// Created on first use and reused afterwards; ReportingApp returns this same instance.
        /// </summary>
        internal ReportDesignerApplication DesignerApp
        {
            get { return _designerApp ?? (_designerApp = new ReportDesignerApplication()); }
        }


        #endregion

        #region Add-in startup/shutdown

        public IReportingApplication ReportingApp
        {
            get { return DesignerApp; }
        }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// DesignerApp.Startup runs first because CreateMainWindow reads its MainPane, LayoutPane,
        /// ParametersPane and HistorySettings. IsStarted becomes true only if both calls return
        /// without throwing.
        /// </summary>
        public void StartupAddIn()
        {
            DesignerApp.Startup(Hwnd);
            CreateMainWindow();
            IsStarted = true;
        }

        /// <summary>
        /// Removes the panes before DesignerApp.Shutdown, which is the reverse of startup order; it
        /// needs the panes CreateMainWindow made, since ShutdownMainWindow dereferences all three.
        /// </summary>
        public void ShutdownAddIn()
        {
            ShutdownMainWindow();
            DesignerApp.Shutdown(Hwnd);
            IsStarted = false;
        }

        #endregion

        #region Create / Shutdown MainWindow

        /// <summary>
        /// Picks a control style from the Office theme, finds the Excel window with this Hwnd, and
        /// adds three task panes bound to it. It then sizes the panes, subscribes their events and
        /// shows only the designer pane. PerfMon checkpoints record the time taken by each stage.
        /// </summary>
        private void CreateMainWindow()
        {
            var perf = PerfMon.StartNew();
            var appVersion = new Version(Application.Version);
            // The default theme depends only on the major version: 14 or above gives 2, anything
            // lower gives 1. A Theme value in the Common registry key for that major version
            // replaces the default when the key exists.
            var officeTheme = appVersion.Major >= 14 ? 2 : 1;
            using (RegistryKey commonKey = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Microsoft\Office\{0}.0\Common", appVersion.Major)))
            {
                if (commonKey != null)
                {
                    // GetValue returns the default when the value is absent; the int cast expects
                    // a DWORD value.
                    officeTheme = (int)commonKey.GetValue("Theme", officeTheme);
                }
            }
            // Theme 3 maps to Silver, 2 to Black, and any other number to Office2007.
            UltraHelper.LoadStyle(officeTheme == 3 ? UltraStyle.Silver : officeTheme == 2 ? UltraStyle.Black : UltraStyle.Office2007);
            perf.CheckPoint("Loaded Ultra Style");

            // Single throws unless exactly one open Excel window has this handle; ToArray reads
            // the COM collection before filtering.
            var workbook = Application.Windows.Cast<Window>().ToArray().Single(w => w.Hwnd == Hwnd);
            DesignerTaskPane = CustomTaskPanes.Add(DesignerApp.MainPane, DesignerSettings.DesignerTitle, workbook);
            DesignerTaskPane.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoHorizontal;
            // Restores the persisted dock side: Left and Right map to the same side and any other
            // style floats. The restriction blocks top and bottom docking.
            DesignerTaskPane.DockPosition = DesignerApp.HistorySettings.DockStyle == DockingStyle.Left ? MsoCTPDockPosition.msoCTPDockPositionLeft
                : DesignerApp.HistorySettings.DockStyle == DockingStyle.Right ? MsoCTPDockPosition.msoCTPDockPositionRight : MsoCTPDockPosition.msoCTPDockPositionFloating;

            // 250 logical pixels plus two sizing borders and a 10-pixel margin, scaled from 96
            // DPI. For example, with a 4-pixel border the width is 268, which becomes 402 at 144
            // DPI.
            var width = 250 + SystemInformation.SizingBorderWidth * 2 + 10;
            using (var graphics = DesignerTaskPane.Control.CreateGraphics())
            {
                width = (int)Math.Round(width * graphics.DpiX / 96);
            }

            DesignerTaskPane.Width = width;
            // Only the designer pane tracks dock moves, because only its position is saved in
            // HistorySettings; VisibleChanged on all three keeps the ribbon toggles in step.
            DesignerTaskPane.DockPositionChanged += CustomTaskPaneDockPositionChanged;
            DesignerTaskPane.VisibleChanged += CustomTaskPaneVisibleChanged;
            perf.CheckPoint("Created DesignerPane");

            LayoutTaskPane = CustomTaskPanes.Add(DesignerApp.LayoutPane, Framework.Resources.LayoutEditor, workbook);
            LayoutTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionFloating;
            LayoutTaskPane.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoHorizontal;
            // The layout pane is sized from its control's minimum size plus borders and padding;
            // its height also adds 130 pixels and the tool-window caption height.
            LayoutTaskPane.Width = DesignerApp.LayoutPane.MinimumSize.Width + SystemInformation.SizingBorderWidth * 2 + 10;
            LayoutTaskPane.Height = DesignerApp.LayoutPane.MinimumSize.Height + 130 + SystemInformation.ToolWindowCaptionHeight + SystemInformation.SizingBorderWidth * 2 + 15;
            LayoutTaskPane.VisibleChanged += CustomTaskPaneVisibleChanged;
            perf.CheckPoint("Created LayoutPane");

            ParametersTaskPane = CustomTaskPanes.Add(DesignerApp.ParametersPane, Framework.Resources.ParametersEditor, workbook);
            ParametersTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionFloating;
            // NoChange keeps the parameters pane at the floating position set just above.
            ParametersTaskPane.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
            ParametersTaskPane.Width = DesignerApp.ParametersPane.MinimumSize.Width + SystemInformation.SizingBorderWidth * 2 + 10;
            ParametersTaskPane.Height = DesignerApp.ParametersPane.MinimumSize.Height + SystemInformation.ToolWindowCaptionHeight + SystemInformation.SizingBorderWidth * 2 + 10;
            ParametersTaskPane.VisibleChanged += CustomTaskPaneVisibleChanged;
            perf.CheckPoint("Created ParametersPane");

            // Only the designer pane is shown here; the layout and parameters panes stay hidden
            // until made visible elsewhere.
            DesignerTaskPane.Visible = true;
            perf.LogInfo();
        }

        private void ShutdownMainWindow()
        {
            // Handlers are detached first, so removing and disposing the panes does not call back
            // into the ribbon while the pane properties are being cleared.
            DesignerTaskPane.DockPositionChanged -= CustomTaskPaneDockPositionChanged;
            DesignerTaskPane.VisibleChanged -= CustomTaskPaneVisibleChanged;
            LayoutTaskPane.VisibleChanged -= CustomTaskPaneVisibleChanged;
            ParametersTaskPane.VisibleChanged -= CustomTaskPaneVisibleChanged;
            try
            {
                // Removal is skipped when the collection is already empty; a failure during
                // removal is only logged, and disposal below still runs.
                if (CustomTaskPanes.Count > 0)
                {
                    CustomTaskPanes.Remove(ParametersTaskPane);
                    CustomTaskPanes.Remove(LayoutTaskPane);
                    CustomTaskPanes.Remove(DesignerTaskPane);
                }
            }
            catch (Exception err)
            {
                WelraTro.ReportPlayer.Logger.ReportingApp.LogWarning(err);
            }

            // Disposal and nulling happen whether or not removal succeeded, so the pane properties
            // are null after shutdown.
            ParametersTaskPane.Dispose();
            LayoutTaskPane.Dispose();
            DesignerTaskPane.Dispose();
            ParametersTaskPane = null;
            LayoutTaskPane = null;
            DesignerTaskPane = null;
        }

        #endregion

        #region Popup Menu

        /// <summary>
        /// Run mode builds a drill-down menu for the clicked cell, and design mode builds sum and
        /// auto-fill entries for a single cell. A manager in neither mode adds nothing.
        /// </summary>
        public void CreatePopupMenu(ReportManager manager, Range targetRange)
        {
            // Don't use active cell - this event precedes activation of new range
            var activeCell = new ExcelRange(ExcelHelper.Address(targetRange));
            var designEnvironment = (DesignEnvironment)manager;
            if (designEnvironment.IsInRunMode)
            {
                // The drill-down id is fetched only when the service allows drilldown; otherwise
                // null is passed to the query and entry lookups.
                var isDrillDown = designEnvironment.DesignerApp.DesignerService.CanDrilldown();
                var drilldownId = isDrillDown ? Globals.ThisAddIn.GetDrillDownId() : null;
                var queries = designEnvironment.DrillDownQueries(drilldownId);
                var entry = designEnvironment.DrillDownEntry(drilldownId, activeCell.Row, activeCell.Column);
                Globals.ThisAddIn.CreateDrillDownMenu(activeCell.ToString(), queries, entry);
            }
            else if (designEnvironment.IsInDesignMode)
            {
                // A multi-cell target gets no sum entries at all.
                if (!activeCell.IsSingleCell)
                {
                    return;
                }

                // In design mode, search the mapping structure for ones with a sum
                // First take the nearest neighbours if they exist, then all other ones.
                var mapping = designEnvironment.ActiveSheetMapping;
                MetaInfo metaInfo = designEnvironment.GetMeta();

                // refList collects every sum candidate other than the target cell; left, right,
                // over and under keep the nearest candidate in each direction.
                var refList = new List<SOLRODORRefItem>();

                SOLRODORRefItem left = null;
                SOLRODORRefItem right = null;
                SOLRODORRefItem over = null;
                SOLRODORRefItem under = null;

                // Caps the scan at 100 candidates that are not the target cell; matches on the
                // target cell itself do not count toward the cap.
                int count = 100;
                var menuList = new List<SOLRODORMenuItem>();

                foreach (var item in mapping.LayoutDefinition.Items.AllCells)
                {
                    var refItem = ExtractSum(metaInfo, item);
                    if (refItem != null)
                    {
                        if (item.Row == activeCell.Row && item.Column == activeCell.Column)
                        {
                            // Fill entries for the target cell appear only when its first
                            // selection column resolves to a measure, so a reference-only cell
                            // offers no fill.
                            if (!string.IsNullOrEmpty(refItem.Measure))
                            {
                                // Specific cell with a value exists
                                menuList.Add(new SOLRODORMenuItem(refItem, false, 1));
                                menuList.Add(new SOLRODORMenuItem(refItem, false, 2));
                            }
                        }
                        else
                        {
                            if (item.Row == activeCell.Row)
                            {
                                // On the same row, left keeps the largest column below the target
                                // and right keeps the smallest column above it. Example: with the
                                // target in column 3 and candidates in columns 1, 2 and 5, left
                                // ends at 2 and right at 5.
                                if (item.Column < activeCell.Column && (left == null || item.Column > left.Column))
                                {
                                    left = refItem;
                                }
                                if (item.Column > activeCell.Column && (right == null || item.Column < right.Column))
                                {
                                    right = refItem;
                                }
                            }
                            if (item.Column == activeCell.Column)
                            {
                                // In the same column, over keeps the largest row above the target
                                // and under keeps the smallest row below it.
                                if (item.Row < activeCell.Row && (over == null || item.Row > over.Row))
                                {
                                    over = refItem;
                                }
                                if (item.Row > activeCell.Row && (under == null || item.Row < under.Row))
                                {
                                    under = refItem;
                                }
                            }
                            // Neighbours are also added here; they are filtered out of the general
                            // list before it is appended.
                            refList.Add(refItem);
                            count--;
                            if (count == 0)
                            {
                                break;
                            }
                        }
                    }
                }

                // Direct neighbours go first, in the order over, left, right, under, at the top
                // level with AutoFill 0.
                if (over != null)
                {
                    menuList.Add(new SOLRODORMenuItem(over, false, 0));
                }
                if (left != null)
                {
                    menuList.Add(new SOLRODORMenuItem(left, false, 0));
                }
                if (right != null)
                {
                    menuList.Add(new SOLRODORMenuItem(right, false, 0));
                }
                if (under != null)
                {
                    menuList.Add(new SOLRODORMenuItem(under, false, 0));
                }

                // Sorts in row-major order by the linear index row * MaxColumns + column. If
                // MaxColumns were 100, row 1 column 5 gives 105 and sorts before row 2 column 1,
                // which gives 201.
                refList.Sort((item1, item2) => item1.Row * ExcelHelper.Default.MaxColumns + item1.Column - (item2.Row * ExcelHelper.Default.MaxColumns + item2.Column));
                // When fill or neighbour entries already exist, the remaining candidates are
                // marked for a child popup; otherwise they go at the top level.
                var moreSumPopup = menuList.Count > 0;
                menuList.AddRange(refList.Where(refItem => refItem != left && refItem != right && refItem != over && refItem != under).Select(refItem => new SOLRODORMenuItem(refItem, moreSumPopup, 0)));
                BuildSumMenu(menuList);
                // Re-arms CreateSumClick so the first click on the freshly built entries is
                // handled.
                _createSumEventProcessed = false;
            }
        }

        /// <summary>
        /// These sheet and workbook event methods pass straight to DesignerApp and keep no state of
        /// their own.
        /// </summary>
        public void SheetSelectionChange(Microsoft.Office.Interop.Excel.Range target)
        {
            DesignerApp.SheetSelectionChange(target);
        }

        public void SheetChange(Microsoft.Office.Interop.Excel.Range target)
        {
            DesignerApp.SheetChange(target);
        }

        public void SheetActivate(object sheet)
        {
            DesignerApp.SheetActivate(sheet);
        }

        public void OnBeforeSheetDelete(Microsoft.Office.Interop.Excel.Worksheet sheet)
        {
            DesignerApp.OnBeforeSheetDelete(sheet);
        }

        /// <summary>
        /// Scans every element of a layout cell, and a later match overwrites an earlier one, so
        /// the last matching element wins. A selection whose first column resolves to a measure
        /// yields an item carrying the measure's display name. A reference element yields an item
        /// without a measure, and a cell with neither yields null.
        /// </summary>
        private SOLRODORRefItem ExtractSum(MetaInfo metaInfo, DefinitionItem item)
        {
            SOLRODORRefItem refItem = null;

            foreach (var element in item.Elements)
            {
                string address = ExcelAddress.ToRangeString(item.Row, item.Column);
                var selection = element as SelectionElement;
                if (selection != null)
                {
                    if (selection.Columns.Count > 0)
                    {
                        // Fetch the first column, to identify a measure
                        var mi = metaInfo.GetModuleInfo(selection.Columns[0].UniqueName);

                        if (mi != null && mi.IsMeasure)
                        {
                            refItem = new SOLRODORRefItem() { Measure = mi.GetDisplayName(), Range = address, Row = item.Row, Column = item.Column };
                        }
                    }
                }
                else if (element is ReferenceElement)
                {
                    refItem = new SOLRODORRefItem() { Range = address, Row = item.Row, Column = item.Column };
                }
            }

            return refItem;
        }

        private void BuildSumMenu(List<SOLRODORMenuItem> list)
        {
            // Adds the same entries to every cell popup menu. The first entry flagged UseChildMenu
            // creates one "MoreSum" child popup that starts a new group. That entry and every
            // entry after it go into the child, because p no longer equals popup after the switch.
            foreach (CommandBarPopup popup in Globals.ThisAddIn.CellPopupMenus)
            {
                var p = popup;
                foreach (var item in list)
                {
                    if (item.UseChildMenu && p == popup)
                    {
                        // Only create one child menu
                        p = (CommandBarPopup)Globals.ThisAddIn.CreateControl(popup, MsoControlType.msoControlPopup, "MoreSum");
                        p.BeginGroup = true;
                        p.Caption = Framework.Resources.CreateSumMore;
                    }

                    CreateSumMenu(p, item.RefItem, item.AutoFill);
                }
            }
        }

        /// <summary>
        /// A tag starting with "!" means auto-fill from the active cell; any other tag is taken as
        /// the target for a sum formula. Clearing CutCopyMode ends any pending copy before the
        /// cells are written.
        /// </summary>
        private void CreateSumClick(Microsoft.Office.Core.CommandBarButton ctrl, ref bool cancelDefault)
        {
            if (_createSumEventProcessed)
            {
                return;
            }

            WelraTro.ReportPlayer.Logger.ReportingApp.LogInfo("Popup click: " + ctrl.Tag);

            this.FailSafeEvent(() =>
            {
                var tag = (string)ctrl.Tag;
                Application.CutCopyMode = 0;
                if (tag.StartsWith("!"))
                {
                    // Automatic fill above, below, left or right
                    var mapping = DesignerApp.CurrentEnvironment.ActiveSheetMapping;
                    var sheet = (Worksheet)Application.ActiveSheet;
                    var target = Application.ActiveCell;
                    Range extra = null;

                    // With "!1", the formula is copied to mapped rows after the target row,
                    // staying in the target's column. Otherwise it is copied to mapped columns
                    // after the target column, staying in the target's row.
                    var above = tag == "!1";
                    var formula = target.Formula;
                    var row = target.Row;
                    var column = target.Column;

                    // Find other items, which exidt below-right of the one being copied
                    var items = above ? mapping.LayoutDefinition.Items.FindRows(target.Row + 1, 1000, true).ToArray() : mapping.LayoutDefinition.Items.FindColumns(target.Column + 1, 1000, true).ToArray();

                    if (items.Length > 0)
                    {
                        // Find off-set cells of the present one that are empty
                        foreach (var item in items)
                        {
                            // Example: target at row 5, column 3 with "!1", and mapped rows 7 and
                            // 9; the cells at (7,3) and (9,3) receive the formula only if they are
                            // empty.
                            var dest = ExcelHelper.GetCell(sheet, above ? item.Row : row, above ? column : item.Column);
                            if (ExcelHelper.IsEmpty(dest))
                            {
                                // Empty destinations are joined into one range, so a single
                                // Formula assignment and a single SheetChange cover them all;
                                // cells that already hold content are left untouched.
                                extra = extra == null ? dest : ExcelHelper.Default.Union(extra, dest);
                            }
                        }

                        if (extra != null)
                        {
                            extra.Formula = formula;
                            // Tells DesignerApp about the written cells in the same way a sheet
                            // edit would.
                            DesignerApp.SheetChange(extra);
                        }
                    }
                }
                else
                {
                    // Sum
                    var dest = Application.ActiveCell;
                    // The sum formula is built from the tag and written to the active cell, and
                    // SheetChange is then raised for it.
                    dest.Formula = ExcelFunctions.Invariant.GetSumFormula(tag);
                    DesignerApp.SheetChange(dest);
                }
            });
            // Set after the handler body runs, so repeat click events for this menu are ignored
            // until CreatePopupMenu rebuilds it.
            _createSumEventProcessed = true;
        }

        /// <summary>
        /// Copy the whole design worksheet along with all info into the clipboard
        /// </summary>
        public void CopyDefinition(Worksheet ws)
        {
            // Selection comments are switched off before the definition is read.
            Globals.MainRibbon.ShowSelectionComments(false, Hwnd);

            var environment = DesignerApp.CurrentEnvironment;
            // A sheet without a mapping is ignored, and the clipboard is left unchanged.
            if (environment.SheetMappings.Contains(ws))
            {
                // The Excel list is replaced on the clone, not on environment.Definition, and
                // holds a single mapping for this sheet only.
                var definition = environment.Definition.Clone();

                var mapList = new List<ExcelMapping>();
                var mapping = environment.SheetMappings[ws];
                var excelMapping = environment.BuildExcelMapping(mapping);
                mapList.Add(excelMapping);

                definition.Excel = mapList;

                var dataObject = new ReportingDataObject();
                // The payload also names the source workbook and worksheet; PasteDefinition uses
                // these names to find and copy the sheet, so pasting only works while that
                // workbook is open.
                var text = XmlUtils.SerializeToString(new ReportingData()
                {
                    WorkbookName = ExcelHelper.GetActiveWorkbook().Name,
                    WorksheetName = ws.Name,
                    Definition = definition
                });
                // This literal matches ReportingDataObject.Format, so the payload is stored in
                // _data and not in the snapshot.
                dataObject.SetData("SOLRODORReport", text);
                dataObject.SetClipboard();
            }
        }

        /// <summary>
        /// XML payload of the custom clipboard format; the definition is serialized under the
        /// element name ReportDefinition.
        /// </summary>
        public class ReportingData
        {
            public string WorkbookName { get; set; }
            public string WorksheetName { get; set; }
            [XmlElement("ReportDefinition")]
            public ReportDefinition Definition { get; set; }
        }

        /// <summary>
        /// An IDataObject implementation that wraps the current clipboard data and adds the copied report definition.
        /// </summary>
        private class ReportingDataObject : IDataObject
        {
            /// <summary>
            /// The one format this wrapper answers itself; every other format is forwarded to the
            /// clipboard snapshot.
            /// </summary>
            public const string Format = "SOLRODORReport";

            /// <summary>
            /// Snapshot of the clipboard taken at construction; it is never null.
            /// </summary>
            private readonly IDataObject _inner;
            /// <summary>
            /// Payload for Format only; it stays null until SetData is called with Format.
            /// </summary>
            private object _data;

            /// <summary>
            /// Takes a snapshot of the current clipboard. All formats other than "SOLRODORReport" are
            /// delegated to it.
            /// </summary>
            public ReportingDataObject()
            {
                #region Create a copy of the clipboard, which allows us to overwrite attributes

                IDataObject originalInnerData = null;
                
                // The explorer sometimes holds an lock on the clipboard, so
                // we repeat this operation until it succeeds (or throws an user friendly ApplicationException)
                DoClipboardOperation(() =>
                {
                    originalInnerData = Clipboard.GetDataObject();
                });

                // Mono gives null for an empty clipboard where Windows gives an empty data object.
                _inner = originalInnerData ?? new DataObject();
                #endregion
            }

            /// <summary>
            /// Makes up to 10 attempts, calling DoEvents and sleeping 100 ms after each failure. A
            /// success clears the stored exception and stops the loop. If all 10 attempts fail, the
            /// last error is wrapped in an ApplicationException. Example: two failures and then a
            /// success return after about 200 ms.
            /// </summary>
            private void DoClipboardOperation(System.Action action)
            {
                Exception storedException = null;
                int repTimes = 10;
                for (int i = 0; i < repTimes; i++)
                {
                    try
                    {
                        action();
                        storedException = null;
                        break;
                    }
                    catch (Exception e)
                    {
                        storedException = e;
                    }
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
                if (storedException != null)
                {
                    throw new ApplicationException("Unable to access Clipboard.", storedException);
                }
            }

            /// <summary>
            /// Sets this instance on the clipboard - must be called even when used with drag and drop.
            /// </summary>
            public void SetClipboard()
            {
                DoClipboardOperation(() => Clipboard.SetDataObject(this));
            }

            #region IDataObject Members

            /// <summary>
            /// Type-based lookups go straight to the snapshot, so the custom format is visible only
            /// through the string overloads.
            /// </summary>
            public object GetData(Type format)
            {
                return _inner.GetData(format);
            }

            public object GetData(string format)
            {
                return GetData(format, false);
            }

            /// <summary>
            /// For Format, this returns _data, which may be null. For any other format, it reads
            /// the snapshot and turns any exception into null.
            /// </summary>
            public object GetData(string format, bool autoConvert)
            {
                if (format == Format)
                {
                    return _data;
                }

                try
                {
                    return _inner.GetData(format, autoConvert);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            public bool GetDataPresent(Type format)
            {
                return _inner.GetDataPresent(format);
            }

            public bool GetDataPresent(string format)
            {
                return GetDataPresent(format, false);
            }

            /// <summary>
            /// Format is reported present when _data is set; otherwise the question falls through
            /// to the snapshot, and any exception there counts as not present.
            /// </summary>
            public bool GetDataPresent(string format, bool autoConvert)
            {
                if (format == Format && _data != null)
                {
                    return true;
                }

                try
                {
                    return _inner.GetDataPresent(format, autoConvert);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public string[] GetFormats()
            {
                return GetFormats(false);
            }

            /// <summary>
            /// The snapshot's formats are read through its parameterless GetFormats, and Format is
            /// appended only when a payload is set.
            /// </summary>
            public string[] GetFormats(bool autoConvert)
            {
                List<string> additional = new List<string>(_inner.GetFormats());

                if (_data != null)
                {
                    additional.Add(Format);
                }

                return additional.ToArray();
            }

            public void SetData(object data)
            {
                _inner.SetData(data);
            }

            public void SetData(Type format, object data)
            {
                _inner.SetData(format, data);
            }

            public void SetData(string format, object data)
            {
                SetData(format, false, data);
            }

            /// <summary>
            /// Format is stored locally and never written into the snapshot; every other format
            /// goes to the snapshot.
            /// </summary>
            public void SetData(string format, bool autoConvert, object data)
            {
                if (format == Format)
                {
                    _data = data;
                }
                else
                {
                    _inner.SetData(format, autoConvert, data);
                }
            }

            #endregion
        }

        /// <summary>
        /// Paste the previously copied definition worksheet and its content from the clipboard 
        /// into the current design environment.
        /// </summary>
        public void PasteDefinition(Worksheet ws)
        {
            // Only clipboard data that has the custom format is handled; anything else is ignored.
            var doData = Clipboard.GetDataObject();
            if (doData.GetDataPresent("SOLRODORReport"))
            {
                var data = XmlUtils.DeserializeFromString<ReportingData>((string)doData.GetData("SOLRODORReport"));

                // If the source workbook is not open, or the named sheet is missing from it,
                // nothing is pasted.
                var wb = ExcelHelper.FindWorkbook(data.WorkbookName);
                if (wb == null)
                {
                    return;
                }
                var sheet = ExcelHelper.FindWorksheet(wb, data.WorksheetName);

                if (sheet != null)
                {
                    ((_Worksheet)sheet).Copy(Type.Missing, ws);
                    var insertedSheet = (Worksheet)((Workbook)ws.Parent).ActiveSheet;

                    var definition = data.Definition;

                    // Transfer parameters which are in use
                    var environment = DesignerApp.CurrentEnvironment;
                    // Looks up the mapping the environment holds for the inserted sheet, into
                    // which the copied layout items are added below.
                    var mapping = environment.SheetMappings[insertedSheet];
                    // Only the first Excel mapping is read, which is the single sheet mapping
                    // CopyDefinition stores.
                    if (definition.Excel.Count > 0)
                    {
                        foreach (var item in definition.Excel[0].Mappings)
                        {
                            var layout = item.LayoutDefinition;
                            if (layout != null)
                            {
                                // Validate runs before FindParametersInUse, on the deserialized
                                // layout.
                                layout.Items.Validate();
                                var inUse = layout.Items.FindParametersInUse();
                                foreach (var p in inUse)
                                {
                                    var parameter = definition.Parameters[p];
                                    if (parameter != null)
                                    {
                                        // A parameter is added when the target lacks it, or when
                                        // the target has it but IsSubstituteEqual is false; an
                                        // equal parameter is left as it is. A parameter missing
                                        // from the copied definition is only logged.
                                        if (environment.Definition.Parameters.Contains(p))
                                        {
                                            if (!environment.Definition.Parameters[p].IsSubstituteEqual(parameter))
                                            {
                                                // categories do not match, so transfer the parameter
                                                environment.AddParameter(parameter, true, false);
                                            }
                                        }
                                        else
                                        {
                                            environment.AddParameter(parameter, true, false);
                                        }
                                    }
                                    else
                                    {
                                        WelraTro.ReportPlayer.Logger.ReportingApp.LogWarning("Could not transfer parameter: " + p);
                                    }
                                }

                                // Copy the layout definition
                                foreach (var child in layout.Items)
                                {
                                    // Each item of the copied layout is added to the inserted
                                    // sheet's mapping.
                                    mapping.AddItem(child);
                                }
                            }
                        }
                    }

                    try
                    {
                        // Selects the first cell of the new sheet; a failure here is ignored so
                        // that the paste still completes.
                        insertedSheet.Cells[1].Select();
                    }
                    catch
                    {
                    }
                    // Clearing the clipboard removes the payload, so the same definition cannot be
                    // pasted a second time.
                    Clipboard.Clear();

                    // Raised directly so DesignerApp handles the inserted sheet as an activated
                    // sheet.
                    DesignerApp.SheetActivate(insertedSheet);
                }
            }
        }

        #endregion

        #region Save UI / Workbooks

        /// <summary>
        /// Saving is allowed only in design mode; in any other mode an info box is shown and false
        /// is returned.
        /// </summary>
        public bool CanSave(ReportManager manager)
        {
            if (!((DesignEnvironment)manager).IsInDesignMode)
            {
                MsgBox.InfoBox(ExcelWindow, string.Format(Framework.Resources.SaveInDesignMode, Environment.NewLine));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The upload follows only if the save was not cancelled, the workbook has been saved, and
        /// the current manager has a manifest.
        /// </summary>
        public void SaveAndUploadReport(ReportManager manager, bool saveAsUi, ref bool cancel)
        {
            SaveReport(manager, saveAsUi, ref cancel);
            if (cancel) return;
            if (((Workbook)manager.ExcelContext.Workbook).HasBeenSaved() && DesignerApp.CurrentManager.Manifest != null)
            {
                UploadReport();
            }
        }

        /// <summary>
        /// Application events stay off for the whole save and are turned back on in the finally
        /// block, even when the save fails or is cancelled.
        /// </summary>
        private void SaveReport(ReportManager manager, bool saveAsUi, ref bool cancel)
        {
            Globals.ThisAddIn.SetApplicationEnableEvents(false);
            try
            {
                Globals.MainRibbon.ShowSelectionComments(false, Hwnd);

                var environment = (DesignEnvironment)manager;
                environment.Definition.DateModified = DateTime.UtcNow;

                var workbook = (Workbook)manager.ExcelContext.Workbook;

                string text;

                // A non-empty Path means the workbook already exists on disk.
                var hasName = !string.IsNullOrEmpty(workbook.Path);
                if (saveAsUi)
                {
                    // prompt user for save file as _________.xlsx with .xlsx filter
                    text = environment.Definition.Header.Title;
                    // The report title is suggested as the file name, unless the workbook already
                    // has a path or the title is empty; in those cases FullName is suggested.
                    if (hasName || string.IsNullOrEmpty(text)) text = workbook.FullName;
                    var x = Application.GetSaveAsFilename(text, "Excel Workbook,*.xlsx,Excel Macro-Enabled Workbook,*.xlsm");
                    // When the dialog is cancelled, GetSaveAsFilename returns the Boolean False,
                    // which is detected through its string form.
                    if (x.ToString() == bool.FalseString)
                    {
                        cancel = true;
                        return;
                    }
                    text = x.ToString();

                    // Check if File exists, then alert
                    if (File.Exists(text) && DialogResult.Yes != MsgBox.QuestionBox(this.ExcelWindow, string.Format(Framework.Resources.FileExists, text)))
                    {
                        cancel = true;
                        return;
                    }
                }
                else
                {
                    // save as workbook name
                    text = workbook.FullName;

                    
                }

                var fileName = Path.GetFileNameWithoutExtension(text);
                // Example: saving as Sales.xlsx with no title set gives the title "Sales".
                if (string.IsNullOrEmpty(environment.Definition.Header.Title))
                {
                    // Assume it's the same name as the path, if a title isn't explicitly set
                    environment.Definition.Header.Title = fileName;
                }

                bool isSaved;
                // Only a save-as of a workbook that already has a path can move the manifest. When
                // the new path differs, ignoring case, and a manifest exists, the manifest is
                // written for the new path and the file mapping is updated.
                if (saveAsUi & hasName)
                {
                    var wName = Path.GetFileNameWithoutExtension(workbook.Name);
                    var existingPath = Path.Combine(workbook.Path, workbook.Name);

                    isSaved = environment.SaveDefinition(text); // We must save the definition first, so that the "reportId" is retained in the DocProperties (we use it when we upload the manifest). 
                    if (string.Compare(existingPath, text, StringComparison.OrdinalIgnoreCase) != 0 && DesignerApp.CurrentManager.Manifest != null)
                    {
                        manager.SaveReportManifest(text);
                        UpdateFileMapping(text, Guid.Parse(DesignerApp.CurrentManager.Manifest.ReportId));
                    }
                }
                else
                {
                    isSaved = environment.SaveDefinition(text);
                }
                // A failed definition save cancels the operation before the workbook file is
                // written.
                if (!isSaved)
                {
                    cancel = true;
                    return;
                }

                WelraTro.ReportPlayer.Logger.ReportingApp.LogVerbose("Saving as " + text);
                Globals.ThisAddIn.SetApplicationEnableEvents(false);

                if (saveAsUi)
                {
                    // ** note: DISPLAY ALERTS must be OFF, so that the Overwrite dialog doesn't appear.

                    Globals.ThisAddIn.SetApplicationDisplayAlerts(false);
                    
                    // The file format follows the chosen extension: .xlsm, in any case, saves as
                    // macro-enabled and anything else as a plain workbook; display alerts are
                    // turned back on afterwards.
                    workbook.SaveAs(text, (Path.GetExtension(text).ToLower() == ".xlsm" ? XlFileFormat.xlOpenXMLWorkbookMacroEnabled : XlFileFormat.xlOpenXMLWorkbook),Type.Missing, Type.Missing, Type.Missing,Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing);
                    Globals.ThisAddIn.SetApplicationDisplayAlerts(true);
                }
                else
                {
                    workbook.Save();
                }

                // Runs only after a successful save: the formula restore is switched off and Excel
                // is told the workbook has no pending changes.
                environment.RestoreReportFormulas = false;
                workbook.Saved = true;

                // While the add-in is closing, alerts are left off after the save.
                if (Globals.ThisAddIn.IsClosing)
                {
                    // Turn off alerts while closing
                    Globals.ThisAddIn.SetApplicationDisplayAlerts(false);
                }
            }
            catch (Exception err)
            {
                // Any failure is logged with event id 1001, shown to the user, and reported back
                // as a cancel.
                EventLogger.LogError(err.Message, 1001, err);
                InfoBox.Show(ExcelWindow, err);
                cancel = true;
            }
            finally
            {
                Globals.ThisAddIn.SetApplicationEnableEvents(true);
                WelraTro.ReportPlayer.Logger.ReportingApp.LogVerbose("Completed with Cancel=" + cancel);
            }
        }

        /// <summary>
        /// Paths under the temp folder are never recorded. Otherwise, the mapping for the report id
        /// is updated and the settings are saved only when the path differs.
        /// </summary>
        private void UpdateFileMapping(string filePath, Guid reportId)
        {
            if (filePath.StartsWith(Path.GetTempPath()))
            {
                return;
            }

            var currentMapping = DesignerApp.ReportingSettings.FileMappings.ReportFileMappings[reportId];

            if (PathHasChanged(filePath, currentMapping.FilePath))
            { 
                currentMapping.FilePath = filePath;
                FileMappings.SaveSettings(DesignerApp.ReportingSettings.FileMappings);
            }
        }

        private static bool PathHasChanged(string filePath, string mappedPath)
        {
            // True when no path is mapped yet, or when the paths differ by an ordinal,
            // case-sensitive comparison; for example, "A.xlsx" and "a.xlsx" count as different.
            return string.IsNullOrWhiteSpace(mappedPath) || mappedPath != filePath;
        }

        #endregion

        #region Upload

        /// <summary>
        /// Requires design mode and a valid report. An unsaved workbook is first confirmed through
        /// a dialog and saved, with save-as only when it has no path; the upload then depends on a
        /// manifest. A saved workbook is sent as a draft under the manifest's report id, or is
        /// imported by name when there is no manifest.
        /// </summary>
        internal void UploadReport()
        {
            ReportManager manager = DesignerApp.CurrentManager;
            var workbook = Application.ActiveWorkbook;
            if (!CanSave(manager)) return;
            if (!_designerApp.CurrentEnvironment.ValidateReport()) return;

            if (!workbook.HasBeenSaved())
            {
                // new report - prompt for name before save
                var dlg = new SaveReportDialog(workbook.Name);
                if (DialogResult.Yes != dlg.ShowDialog(ExcelWindow)) return;
                var cancel = false;
                var saveAs = string.IsNullOrEmpty(workbook.Path);
                SaveAndUploadReport(DesignerApp.CurrentManager, saveAs, ref cancel);
            }
            else
            {
                var name = Path.GetFileNameWithoutExtension(workbook.FullName);
                // The bytes come from the file on disk, so edits made since the last save are not
                // included.
                var data = File.ReadAllBytes(workbook.FullName);
                var result = manager.Manifest != null ? SaveReportDraft(Guid.Parse(manager.Manifest.ReportId), data) :  UploadReportCore(name, data);
                // The file mapping is recorded only for a real id, with no name clash and no
                // validation errors.
                if (result.ReportId != Guid.Empty && !result.ItemAlreadyExist && result.ValidationResult == null)
                {
                    UpdateFileMapping(workbook.FullName, result.ReportId);
                }
            }
        }

        /// <summary>
        /// Macros are flagged when the name ends in ".xlsm". On success, a message is shown only
        /// when showMessage is true; validation errors are always shown, one line each. The result
        /// is returned in both cases.
        /// </summary>
        private ImportReportResult SaveReportDraft(Guid reportId, byte[] data, bool showMessage = true, string type = null)
        {
            var workbook = Application.ActiveWorkbook;
            var args = new SaveReportDraftArguments
            {
                ReportId = reportId,
                ReportData = data,
                HasMacros = workbook.Name.EndsWith(".xlsm"),
                SupportedEngineVersion = "5.0.3"
            };

            ImportReportResult result = null;


            result = DesignerApp.DesignerService.SaveReportDraft(args);

            if (result.ValidationResult == null)
            {
                if (showMessage)
                {
                    MsgBox.InfoBox(ExcelWindow, "Report-draft successfully uploaded.");
                }
            }
            else
            {
                var message = string.Join(Environment.NewLine, result.ValidationResult.Errors.Select(e => e.ErrorMessage));
                InfoBox.Show(ExcelWindow, "Report-draft upload failed.", message, MessageBoxIcon.Hand);
            }
            return result;
        }

        /// <summary>
        /// The first attempt never overwrites. On a name clash without validation errors, the user
        /// is asked; a Yes repeats the call with overwrite set and returns that result, while a No
        /// returns the clash result. Validation errors are shown as one message.
        /// </summary>
        private ImportReportResult UploadReportCore(string name, byte[] data, bool overwrite = false)
        {
            var workbook = Application.ActiveWorkbook;
            var args = new ImportReportArguments
            {
                Name = name,
                ImportData = data,
                OverwriteExisting = overwrite,
                HasMacros = workbook.Name.EndsWith(".xlsm")
            };
            ImportReportResult result = null;

            result = DesignerApp.DesignerService.ImportReport(args);

            if (!result.ItemAlreadyExist && result.ValidationResult == null)
            {
                MsgBox.InfoBox(ExcelWindow, "Report successfully uploaded.");
            }
            else if (result.ItemAlreadyExist && result.ValidationResult == null)
            {
                if (DialogResult.Yes == MsgBox.QuestionBox(ExcelWindow, "Report already exists. Do you want to overwrite?"))
                {
                    result = UploadReportCore(name, data, true);
                }
            }
            else
            {
                var message = string.Join(Environment.NewLine, result.ValidationResult.Errors.Select(e => e.ErrorMessage));
                InfoBox.Show(ExcelWindow, "Report upload failed.", message, MessageBoxIcon.Hand);
            }
            return result;
        }

        #endregion

        #region MainWindow event handlers

        /// <summary>
        /// The sender is matched to a ribbon toggle by reference; any pane other than the designer
        /// and parameters panes is treated as the layout pane.
        /// </summary>
        private void CustomTaskPaneVisibleChanged(object sender, EventArgs e)
        {
            WelraTro.ReportPlayer.Logger.ReportingApp.LogVerbose(string.Format("Entered. Hwnd: {0}", Hwnd));
            var paneWindow = (CustomTaskPane)sender;
            if (paneWindow == DesignerTaskPane)
            {
                Globals.MainRibbon.ShowDesignerPane(paneWindow.Visible, Hwnd);
            }
            else if (paneWindow == ParametersTaskPane)
            {
                Globals.MainRibbon.ShowParametersPane(paneWindow.Visible, Hwnd);
            }
            else
            {
                Globals.MainRibbon.ShowLayoutPane(paneWindow.Visible, Hwnd);
            }
        }

        private void CustomTaskPaneDockPositionChanged(object sender, EventArgs e)
        {
            WelraTro.ReportPlayer.Logger.ReportingApp.LogEnter();
            var window = (CustomTaskPane)sender;
            // Only the designer pane's position is saved.
            if (window != DesignerTaskPane)
            { return; }

            // Left and Right are saved as they are; floating and any other position become None,
            // which CreateMainWindow maps back to floating.
            switch (DesignerTaskPane.DockPosition)
            {
                case MsoCTPDockPosition.msoCTPDockPositionLeft:
                    DesignerApp.HistorySettings.DockStyle = DockingStyle.Left;
                    break;
                case MsoCTPDockPosition.msoCTPDockPositionRight:
                    DesignerApp.HistorySettings.DockStyle = DockingStyle.Right;
                    break;
                default:
                    DesignerApp.HistorySettings.DockStyle = DockingStyle.None;
                    break;
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// A sum candidate cell. Row and Column give its position, Range is its address from
        /// ExcelAddress.ToRangeString, and Measure is a display name that stays null for reference
        /// cells.
        /// </summary>
        private class SOLRODORRefItem
        {
            public int Row { get; set; }
            public int Column { get; set; }
            public string Range { get; set; }
            public string Measure { get; set; }
        }

        /// <summary>
        /// One context-menu entry. UseChildMenu routes the entry into the "MoreSum" popup; AutoFill
        /// is 0 for sum entries and 1 or 2 for the two fill entries of the target cell.
        /// </summary>
        private struct SOLRODORMenuItem
        {
            public readonly SOLRODORRefItem RefItem;
            public readonly bool UseChildMenu;
            public readonly int AutoFill;

            public SOLRODORMenuItem(SOLRODORRefItem refItem, bool useChildMenu, int autoFill)
            {
                RefItem = refItem;
                UseChildMenu = useChildMenu;
                AutoFill = autoFill;
            }
        }

        #endregion
    }
}
