// The start-up, Excel event wiring and shutdown members of ThisAddIn.
namespace WelraTro.ReportDesigner
{
    using Microsoft.Office.Core;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Framework;
    using ReportPlayer;
    using Reporting.Report.Definition;
    using Reporting.Report.Instance;
    using Shared;
    using Toolkit;
    using Toolkit.Forms;
    using Forms;
    using Logger = WelraTro.ReportPlayer.Logger;

    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// Brings the add-in up and down inside Excel. Startup picks a mode. Without an interactive
        /// Excel, the ribbon goes to automation mode and nothing else is hooked. With the AutoStart
        /// setting (true when absent), it connects at once. Otherwise the ribbon stays passive and
        /// only WorkbookOpen is watched. StartupApp and ShutdownApp create and tear down the trace
        /// window and popup menus and set IsStarted. InitExcel and UnhookExcel attach and detach
        /// the full set of Excel event handlers. The menu builders add command bar items whose
        /// clicks go to the copy, paste and drill-down handlers.
        /// </summary>
        readonly object missing = Type.Missing;
        /// <summary>
        /// One slot, so at most one holder passes its Wait at a time.
        /// </summary>
        readonly SemaphoreSlim AddInSemaphore = new SemaphoreSlim(1, 1);
        readonly Dictionary<string, CommandBarControl> _controlRefs = new Dictionary<string, CommandBarControl>();
        static readonly Type[] PreCachedSerializableTypes = { typeof(ReportDefinition), typeof(HistorySettings), typeof(ReportManifest), typeof(FileMappings) };
        CommandBarPopup[] _cellPopupMenus;
        TraceWindow _traceWindow;

        internal ReportingConnector Connector { get; } = new ReportingConnector();

        public bool IsStarted { get; private set; }

        public bool IsConnected { get; private set; }

        public bool IsClosing { get; set; }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Logger.ReportingApp.LogInfo(AssemblyUtils.AssemblyTitle + " add-in starting...");
            ExcelHelper.CreateDefaultInstance(Application);
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;
            // On shutdown every Excel handler is detached, including the single WorkbookOpen hook
            // of the passive path.
            Shutdown += (s, a) => UnhookExcel();
            if (!Application.Interactive)
            {
                Globals.MainRibbon.InitAsAutomation();
                return;
            }
            if (Settings.GetSetting("AutoStart", true))
            {
                Connect(true);
                return;
            }
            Globals.MainRibbon.InitAsPassive();
            Application.WorkbookOpen += Application_WorkbookOpen;
        }

        void StartupApp(DesignerAddIn addIn)
        {
            Logger.ReportingApp.LogInfo(string.Format("Starting application. Hwnd: {0}", addIn.Hwnd));
            try
            {
                _traceWindow = new TraceWindow();
                ResetPopupMenus();
                // Set last, so a failure while creating the window or resetting menus leaves
                // IsStarted false. The error is logged with event id 1001 and shown over the Excel
                // window instead of being thrown.
                IsStarted = true;
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(addIn.ExcelWindow, Resources.StartReportError, ex);
            }
        }

        void ShutdownApp()
        {
            Logger.ReportingApp.LogInfo("Shutting down application...");
            try
            {
                // Menu removal errors are only logged, so the trace window is still disposed and
                // IsStarted still cleared.
                RemovePopupMenus();
            }
            catch (Exception ex)
            {
                Logger.ReportingApp.LogError(ex);
            }
            // Disposing the window also removes its trace listener. The field is cleared so a
            // later StartupApp creates a fresh window.
            if (_traceWindow != null)
                _traceWindow.Dispose();
            _traceWindow = null;
            IsStarted = false;
        }

        void InitExcel()
        {
            // Unhooking first means that a second call, or the WorkbookOpen hook left by the
            // passive start, does not end up subscribed twice.
            UnhookExcel();
            Application.WorkbookOpen += Application_WorkbookOpen;
            Application.WorkbookActivate += Application_WorkbookActivate;
            Application.WorkbookDeactivate += Application_WorkbookDeactivate;
            Application.WorkbookBeforeSave += Application_WorkbookBeforeSave;
            Application.WorkbookBeforeClose += Application_WorkbookBeforeClose;
            Application.SheetActivate += Application_SheetActivate;
            Application.SheetBeforeDelete += Application_SheetBeforeDelete;
            Application.SheetSelectionChange += Application_SheetSelectionChange;
            Application.SheetChange += Application_SheetChange;
            Application.SheetBeforeRightClick += Application_SheetBeforeRightClick;
        }

        void UnhookExcel()
        {
            Application.WorkbookOpen -= Application_WorkbookOpen;
            Application.WorkbookActivate -= Application_WorkbookActivate;
            Application.WorkbookDeactivate -= Application_WorkbookDeactivate;
            Application.WorkbookBeforeSave -= Application_WorkbookBeforeSave;
            Application.WorkbookBeforeClose -= Application_WorkbookBeforeClose;
            Application.SheetActivate -= Application_SheetActivate;
            Application.SheetBeforeDelete -= Application_SheetBeforeDelete;
            Application.SheetSelectionChange -= Application_SheetSelectionChange;
            Application.SheetChange -= Application_SheetChange;
            Application.SheetBeforeRightClick -= Application_SheetBeforeRightClick;
        }

        CommandBarPopup CreateSheetPopupMenus()
        {
            var menu = CreatePopupMenu(ExcelSheetPopupMenu);
            var copy = (CommandBarButton)CreateControl(menu, MsoControlType.msoControlButton, "CopyDefinition");
            copy.Caption = Resources.Copy;
            copy.Click += CopyDefinition_Click;
            var paste = (CommandBarButton)CreateControl(menu, MsoControlType.msoControlButton, "PasteDefinition");
            paste.Caption = Resources.PasteAsNew;
            paste.Click += PasteDefinition_Click;
            return menu;
        }

        void CreateDrillDownItems(DrillDownType type, string target, IList<DrillDownQuery> queries, DrillDownEntry entry)
        {
            // Items go onto every cell popup menu, so each menu offers the same drill-downs.
            foreach (var menu in CellPopupMenus)
            {
                var parent = menu;
                // Pivot-table items go into a "PivotTable" submenu that starts a new group. Normal
                // items sit directly on the cell menu.
                if (type == DrillDownType.PivotTable)
                {
                    parent = (CommandBarPopup)CreateControl(menu, MsoControlType.msoControlPopup, "PivotTable");
                    parent.Caption = Resources.PivotTable;
                    parent.BeginGroup = true;
                }
                foreach (int index in entry.QueryIndexes)
                {
                    // The tag joins target, type and query index. For example, target T, type
                    // Normal and index 2 give "T|Normal|2". Each index must be a valid position in
                    // queries.
                    var button = (CommandBarButton)CreateControl(parent, MsoControlType.msoControlButton, target + "|" + type + "|" + index);
                    // A query without a DisplayName falls back to the generic drill-down caption.
                    button.Caption = queries[index].DisplayName ?? Resources.Drilldown;
                    button.Click += DrillDown_Click;
                }
            }
        }
    }
}
