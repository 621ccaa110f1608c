/*
 * Hosts the report designer inside Excel. One DesignerAddIn is kept per Excel window handle,
 * created on first use, and workbook, sheet and right-click events are routed to the instance for
 * the window they came from. Opening a workbook with a ReportID property starts a report context;
 * activation switches the active report; BeforeClose sets IsClosing so that the deactivate which
 * follows closes the report, shuts down the per-window add-in once it holds no contexts, and shuts
 * the app once no add-ins remain. The async workbook handlers run their bodies under
 * AddInSemaphore. Context menus live under one tagged popup per Excel command bar, cached in
 * arrays that ResetPopupMenus clears.
 */
namespace WelraTro.ReportDesigner
{
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using Framework;
    using ReportPlayer;
    using ReportPlayer.Forms;
    using Toolkit;
    using Toolkit.Forms;
    using Logger = WelraTro.ReportPlayer.Logger;

    [StartupObject(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn
    { 
        #region Designer Add-In Creation

        /// <summary>
        /// Per-window designer instances keyed by Excel's window handle. Entries are added only by
        /// GetDesignerAddIn and removed only by ShutdownAddIn, so the count reaching zero is what
        /// the deactivate handler uses to shut down the whole app.
        /// </summary>
        readonly Dictionary<int, DesignerAddIn> _designerAddInsByWindowHandle = new Dictionary<int, DesignerAddIn>();

        /// <summary>
        /// Returns the cached instance for the window, or creates and registers one on first
        /// request, so at most one instance exists per handle. Any event for a window therefore
        /// lazily creates its instance, even when the workbook holds no report.
        /// </summary>
        internal DesignerAddIn GetDesignerAddIn(Int32 hwnd)
        {
            DesignerAddIn designerAddIn;
            if (_designerAddInsByWindowHandle.TryGetValue(hwnd, out designerAddIn))
                return designerAddIn;
            designerAddIn = new DesignerAddIn(hwnd);
            _designerAddInsByWindowHandle.Add(hwnd, designerAddIn);
            return designerAddIn;
        }

        #endregion

        #region CommandBar Headers

        /// <summary>
        /// Names of Excel's built-in cell context-menu bars that receive the add-in's popup.
        /// FindExcelCellPopupMenus matches bars against these names.
        /// </summary>
        static readonly string[] ExcelCellMenuNames = { "Cell", "List Range Popup", "List Range Layout Popup" };

        /// <summary>
        /// Number of matching bars to collect before the search stops. The limit counts bars, not
        /// names, so one name can match several bars and fill more than one of these slots.
        /// </summary>
        const int ExcelCellMenuCount = 4;

        /// <summary>
        /// Lazily scans Application.CommandBars once and caches the result until ResetPopupMenus
        /// sets the field back to null.
        /// </summary>
        CommandBar[] ExcelCellPopupMenus
        {
            get { return _excelCellPopupMenus ?? (_excelCellPopupMenus = FindExcelCellPopupMenus()); }
        }

        CommandBar ExcelSheetPopupMenu
        {
            // Looks up Excel's "Ply" bar (the sheet-tab context menu) on every access; nothing is
            // cached.
            get { return Application.CommandBars["Ply"]; }
        }

        internal CommandBarPopup SheetPopupMenu
        {
            // Searches the sheet-tab bar for the existing tagged popup on every access and falls
            // back to CreateSheetPopupMenus only when none is found, so repeated reads reuse the
            // same popup.
            get { return FindPopupMenu(ExcelSheetPopupMenu) ?? CreateSheetPopupMenus(); }
        }

        CommandBar[] _excelCellPopupMenus;

        /// <summary>
        /// Built on first access by CreateCellPopupMenus, which also empties any popups left from
        /// earlier, and rebuilt after ResetPopupMenus clears the cache.
        /// </summary>
        internal CommandBarPopup[] CellPopupMenus
        {
            get { return _cellPopupMenus ?? (_cellPopupMenus = CreateCellPopupMenus()); }
        }

        #endregion

        #region Event Handlers

        #region ThisAddIn Events

        /// <summary>
        /// Called when Excel exits.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            Logger.ReportingApp.LogInfo(AssemblyUtils.AssemblyTitle + " add-in beginning shutdown...");
            // ShutdownApp runs only when the app was started, so closing Excel without ever
            // opening a report only logs the two messages.
            if (IsStarted)
                ShutdownApp();
            Logger.ReportingApp.LogInfo(AssemblyUtils.AssemblyTitle + " add-in shutdown complete.");
        }

        /// <summary>
        /// Called when the thread crashes from unhandled exceptions.
        /// </summary>
        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Shows the error with the Excel main window as owner, so the message appears over
            // Excel instead of behind it.
            InfoBox.Show(
                ExcelWindow,
                Resources.UnhandledError,
                e.Exception
            );
        }

        #endregion

        #region Application Events

        private void Application_SheetBeforeRightClick(object sheet, Range target, ref bool cancel)
        {
            // Uses the lambda overload, so the address is formatted only when verbose logging is
            // on.
            Logger.ReportingApp.LogVerbose(() => "Sheet BeforeRightClick Event for " + ExcelHelper.Address(target));

            try
            {
                // Chart sheets and other non-worksheet sheets fail this cast; they get no add-in
                // menu, but the enable step below still runs for them.
                var ws = sheet as Worksheet;
                if (ws != null)
                {
                    // Only workbooks that map to a report context yield a manager; for plain
                    // workbooks the cached menus are left as they are.
                    var manager = GetActiveManager();
                    if (manager != null)
                    {
                        // clean up any context menus that were added
                        ResetPopupMenus();

                        // create the context menu(s)
                        GetDesignerAddIn(ws.Application.Hwnd).CreatePopupMenu(manager, target);
                    }
                }

                // disable any popup menus that we know are empty
                foreach (var menu in CellPopupMenus)
                    menu.Enabled = menu.Controls.Count > 0;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown but not rethrown, so Excel still shows its normal
                // context menu.
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ExcelWindow, ex.Message, ex);
            }
        }

        private async void Application_WorkbookOpen(Workbook wb)
        {
            Logger.ReportingApp.LogVerbose($"Entering Workbook Open Event for '{wb.Name}' ({wb.FullName}). Current Thread {Thread.CurrentThread.ManagedThreadId}");

            // Every workbook handler below takes this semaphore before doing work, so their async
            // bodies do not interleave when Excel raises open and activate events back to back.
            await AddInSemaphore.WaitAsync();
            try
            {
                // When Excel is driven without user interaction, the workbook is left alone and no
                // report is started.
                if (!Application.Interactive)
                    return;

                int hwnd;
                // A workbook without a window cannot be mapped to a designer instance, so the
                // event is ignored.
                if (!wb.TryGetWindowHandle(out hwnd))
                {
                    Logger.ReportingApp.LogVerbose("Workbook Open Event: No window handle found for workbook '" + wb.Name + "'. Exiting event handler...");
                    return;
                }

                Logger.ReportingApp.LogInfo(string.Format("Workbook Open Event for '{0}'. Hwnd: {1}", wb.Name, hwnd));

                // Failures inside the report startup are reported through the wrapper with the
                // workbook's own window as owner, using Resources.StartReportError as the message.
                await ReportingAddInExtensions.FailSafeEventAsync(new WindowWrapper(new IntPtr(hwnd)), Resources.StartReportError, async () =>
                {
                    // Only workbooks carrying a non-empty ReportID custom property are treated as
                    // reports; all other workbooks leave the handler here.
                    string reportId = ExcelHelper.GetPropertyString(wb, "ReportID");
                    if (string.IsNullOrEmpty(reportId))
                        return;

                    Logger.ReportingApp.LogInfo(string.Format("Starting Report with ID: {0}. Hwnd: {1}", reportId, hwnd));

                    // Opening a report workbook connects the add-in on demand; false stops Connect
                    // from re-raising open and activate for the active workbook.
                    if (!IsConnected)
                        Connect(false);

                    // StartReportContext returns null when the app could not start or when a
                    // context already exists for this workbook. Opening the same workbook twice
                    // therefore activates and starts it only the first time.
                    var ctx = StartReportContext(wb, hwnd);
                    if (ctx != null)
                    {
                        var addIn = GetDesignerAddIn(hwnd);
                        // Activation comes before starting, so the report is the current one for
                        // its window when StartReport runs.
                        await addIn.DesignerApp.ActivateReport(ctx); 
                        await addIn.DesignerApp.StartReport(ctx);
                    }
                });
            }
            finally
            {
                // Released in finally, so an early return or an exception cannot leave the other
                // handlers waiting.
                AddInSemaphore.Release();
            }
        }

        private async void Application_WorkbookActivate(Workbook wb)
        {
            Logger.ReportingApp.LogVerbose($"Entering Workbook Activate Event for '{wb.Name}' ({wb.FullName}). Current Thread {Thread.CurrentThread.ManagedThreadId}");

            await AddInSemaphore.WaitAsync();
            try
            {
                int hwnd;
                if (!wb.TryGetWindowHandle(out hwnd))
                {
                    Logger.ReportingApp.LogVerbose("Workbook Activate Event: No window handle found for workbook '" + wb.Name + "'. Exiting event handler...");
                    return;
                }

                Logger.ReportingApp.LogVerbose($"Workbook Activate Event for '{wb.Name}' ({wb.FullName}). Hwnd: {hwnd}. Current Thread {Thread.CurrentThread.ManagedThreadId}");

                var addIn = GetDesignerAddIn(hwnd);
                // The body runs inside the per-window add-in's failure wrapper, so an exception is
                // handled there instead of escaping this async void handler.
                await addIn.FailSafeEventAsync(async () =>
                {
                    if (!IsStarted)
                        return;

                    // Clears a close flag left behind when a workbook close was cancelled, so
                    // switching to another workbook does not later tear it down.
                    IsClosing = false;

                    var ctx = GetContext(wb, hwnd);
                    // A workbook with no registered context is not a report, so the window's
                    // designer is deactivated instead of keeping the previous report active.
                    if (ctx == null)
                    {
                        await addIn.DesignerApp.Deactivate(hwnd);
                    }
                    else
                    {
                        // Excel shows the wait pointer only while activation is in progress.
                        SetCursor(System.Windows.Forms.Cursors.WaitCursor);
                        await addIn.DesignerApp.ActivateReport(ctx);
                        SetCursor(System.Windows.Forms.Cursors.Default);
                    }
                    Logger.ReportingApp.LogVerbose($"Workbook Activate Event Done for '{wb.Name}' ({wb.FullName}). Hwnd: {hwnd}. Current Thread {Thread.CurrentThread.ManagedThreadId}");
                });
            }
            finally
            {
                AddInSemaphore.Release();
            }
        }

        private async void Application_WorkbookDeactivate(Workbook wb)
        {
            Logger.ReportingApp.LogVerbose($"Entering WorkbookDeaActivate Event for '{wb.Name}' ({wb.FullName}). Current Thread {Thread.CurrentThread.ManagedThreadId}");

            await AddInSemaphore.WaitAsync();
            try
            {
                int hwnd;
                if (!wb.TryGetWindowHandle(out hwnd))
                {
                    Logger.ReportingApp.LogVerbose("Workbook Deactivate Event: No window handle found for workbook '" + wb.Name + "'. Exiting event handler...");
                    return;
                }

                Logger.ReportingApp.LogVerbose($"Workbook Deactivate Event for '{wb.Name}'. Hwnd: {hwnd}. Current Thread {Thread.CurrentThread.ManagedThreadId}");

                var addIn = GetDesignerAddIn(hwnd);
                await addIn.FailSafeEventAsync(async () =>
                {
                    if (!IsStarted)
                        return;

                    // Deactivation tears down a report only when BeforeClose has just set
                    // IsClosing; an ordinary switch between workbooks leaves the context in place.
                    if (IsClosing)
                    {
                        var ctx = GetContext(wb, hwnd);
                        if (ctx != null)
                        {
                            await addIn.DesignerApp.CloseReport(ctx);
                            // The context is removed after CloseReport so the report can still
                            // reach its workbook while closing.
                            addIn.DesignerApp.RemoveContext(ctx);
                        }
                        // The per-window add-in is shut down once its last context is gone, which
                        // also removes it from the dictionary checked on the next line.
                        if (addIn.DesignerApp.ExcelContexts.Count == 0)
                            ShutdownAddIn(addIn);
                        // With no per-window instances left, the whole app is shut down. For
                        // example, closing the only report in the only window empties both
                        // collections and ends in ShutdownApp.
                        if (_designerAddInsByWindowHandle.Count == 0)
                            ShutdownApp();
                        // Turns Excel alerts back on after a close.
                        SetApplicationDisplayAlerts(true);
                    }

                    Logger.ReportingApp.LogVerbose($"Workbook Deactivate Event Done for '{wb.Name}'. Hwnd: {hwnd}. Current Thread {Thread.CurrentThread.ManagedThreadId}");
                });

                // Reset outside the wrapper, so the flag is cleared even when the wrapped body
                // threw or the app was not started.
                IsClosing = false;
            }
            finally
            {
                AddInSemaphore.Release();
            }
        }

        private void Application_WorkbookBeforeSave(Workbook wb, Boolean saveAsUI, ref Boolean cancel)
        {
            int hwnd;
            if (!wb.TryGetWindowHandle(out hwnd))
            {
                Logger.ReportingApp.LogVerbose("Workbook BeforeSave Event: No window handle found for workbook '" + wb.Name + "'. Exiting event handler...");
                return;
            }

            Logger.ReportingApp.LogInfo(string.Format("Workbook BeforeSave Event {0}, SaveAsUI={1}. Hwnd: {2}", wb.Name, saveAsUI, hwnd));

            // Workbooks that are not connected reports get no special handling, and Excel saves
            // them normally.
            var manager = GetManager(wb, hwnd);
            if (manager != null && manager.IsConnected)
            {
                // Save As is blocked for report workbooks: the user sees a message and Excel's own
                // dialog is cancelled.
                if (saveAsUI)
                {
                    MessageBox.Show(Resources.SaveAsMessage, Resources.SaveAsCaption);
                    cancel = true;
                    return;
                }

                var addIn = GetDesignerAddIn(hwnd);
                if (addIn.CanSave(manager))
                    try
                    {
                        // The add-in performs its own save and upload, after which cancel is
                        // forced to true so Excel does not save the file a second time.
                        addIn.SaveAndUploadReport(manager, saveAsUI, ref cancel);
                        cancel = true;
                    }
                    catch (Exception ex)
                    {
                        EventLogger.LogError(ex.Message, 1001, ex);
                        InfoBox.Show(ex.Message, ex);
                    }
                else
                    cancel = true;
            }
        }

        private void Application_WorkbookBeforeClose(Workbook wb, ref Boolean cancel)
        {
            int hwnd;
            if (!wb.TryGetWindowHandle(out hwnd))
            {
                Logger.ReportingApp.LogVerbose("Workbook BeforeClose Event: No window handle found for workbook '" + wb.Name + "'. Exiting event handler...");
                return;
            }

            Logger.ReportingApp.LogInfo(string.Format("Workbook BeforeClose Event {0} Saved={1}. Hwnd: {2}", wb.Name, wb.Saved, hwnd));

            // Set before any check so the deactivate event that follows a successful close knows
            // to tear down the report. If the close is cancelled, the next activate or deactivate
            // clears it.
            IsClosing = true;
            try
            {
                var manager = GetManager(wb, hwnd);
                var addIn = GetDesignerAddIn(hwnd);

                // Only design environments are handled; other managers and plain workbooks close
                // without any add-in prompts.
                var env = manager as DesignEnvironment;
                if (env != null && env.IsConnected)
                {
                    if (env.IsInRunMode)
                    {
                        // Pending budget entries are offered for saving only in run mode, and only
                        // when write-back is enabled for the manager.
                        if (manager.BudgetWriteBackEnabled && env.HasBudgetChanges)
                        {
                            switch (env.RunPane.ConfirmBudgetChanges())
                            {
                                case ConfirmBudgetChangesResult.Save:
                                    // NB: launch this task but don't await the completion...
                                    Task.Run(env.RunPane.StoreEntries);
                                    cancel = true; // cancel so that save operation in background has time to complete.
                                    return;
                                case ConfirmBudgetChangesResult.Cancel:
                                    cancel = true;
                                    return;
                                // Discarding drops the pending entries and falls through to the
                                // unsaved-workbook loop below.
                                case ConfirmBudgetChangesResult.Discard:
                                    env.DiscardBudgetChanges();
                                    break;
                                default:
                                    // Reached only if the confirmation returns a value none of the
                                    // cases handles.
                                    throw new ArgumentOutOfRangeException("confirmResult");
                            }
                        }
                    }

                    // Repeats the prompt until the workbook is marked saved or a cancel ends the
                    // handler. A Yes whose save does not clear the Saved flag shows the dialog
                    // again.
                    while (!wb.Saved)
                    {
                        // Outside design mode the workbook is marked saved with no prompt, so a
                        // run-mode close never asks to save report output.
                        if (!env.IsInDesignMode)
                        {
                            wb.Saved = true;
                            continue;
                        }

                        var dialog = new SaveReportDialog(wb.Name);
                        switch (dialog.ShowDialog(ExcelWindow))
                        {
                            case DialogResult.Cancel:
                                cancel = true;
                                return;
                            case DialogResult.No:
                                // Choosing No marks the workbook saved so the loop ends and Excel
                                // closes it without its own save prompt.
                                wb.Saved = true;
                                cancel = false;
                                break;
                            case DialogResult.Yes:
                                if (addIn.CanSave(manager))
                                {
                                    // A workbook that has never been written to disk has an empty
                                    // Path, so its first save is treated as Save As.
                                    bool saveAs = string.IsNullOrEmpty(wb.Path);
                                    try
                                    {
                                        // The save's own result decides: a save that went
                                        // through lets the close go on, a cancelled one stops it.
                                        addIn.SaveAndUploadReport(manager, saveAs, ref cancel);
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogger.LogError(ex.Message, 1001, ex);
                                        InfoBox.Show(ex.Message, ex);
                                    }
                                }
                                else
                                    cancel = true;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected failure cancels the close, so the workbook stays open rather than
                // closing in an unknown state.
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ExcelWindow, ex);
                cancel = true;
            }
        }

        private void Application_SheetActivate(object sheet)
        {
            Logger.ReportingApp.LogEnter();
            var sw = ExcelSheetWrapper.Create(sheet);
            Logger.ReportingApp.LogInfo(string.Format("Sheet Activate Event: {0}. Current Thread {1}", sw.Name, Thread.CurrentThread.ManagedThreadId));

            var ws = sheet as Worksheet;
            // Worksheets are routed by their own application window; other sheet kinds, such as
            // charts, fall back to the add-in's Application window.
            var addIn = ws != null
                ? GetDesignerAddIn(ws.Application.Hwnd)
                : GetDesignerAddIn(Application.Hwnd);

            addIn.FailSafeEvent(() =>
            {
                // Only wrappers of sheet type are forwarded; other sheet kinds are logged and
                // otherwise ignored.
                if (sw.Type == Reporting.Report.Render.WrapperType.Sheet)
                    addIn.SheetActivate(sheet);
            });

            Logger.ReportingApp.LogInfo(string.Format("Sheet Activate Event Done: {0}. Current Thread {1}", sw.Name, Thread.CurrentThread.ManagedThreadId));
        }

        private void Application_SheetBeforeDelete(object sheet)
        {
            Logger.ReportingApp.LogEnter();
            var sw = ExcelSheetWrapper.Create(sheet);
            Logger.ReportingApp.LogInfo(string.Format("Sheet Before Delete Event: {0}. Current Thread {1}", sw.Name, Thread.CurrentThread.ManagedThreadId));

            var ws = sheet as Worksheet;
            // Only worksheets are passed on before deletion; deleting other sheet kinds is not
            // forwarded.
            if (ws != null)
            {
                var addIn = GetDesignerAddIn(ws.Application.Hwnd);
                addIn.FailSafeEvent(() => addIn.OnBeforeSheetDelete(ws));
            }

            Logger.ReportingApp.LogInfo(string.Format("Sheet Before Delete Event Done: {0}. Current Thread {1}", sw.Name, Thread.CurrentThread.ManagedThreadId));
        }

        private void Application_SheetSelectionChange(object sheet, Range target)
        {
            // The event's target argument is replaced with the application's current selection, so
            // the designer always sees what is currently selected.
            target = (Range)Application.Selection;
            Logger.ReportingApp.LogVerbose(() => "Sheet SelectionChange Event: " + ExcelHelper.Address(target));

            var addIn = GetDesignerAddIn(target.Application.Hwnd);
            addIn.FailSafeEvent(() => addIn.SheetSelectionChange(target));
        }

        private void Application_SheetChange(object sheet, Range target)
        {
            Logger.ReportingApp.LogVerbose(() => "Sheet Change Event: " + ExcelHelper.Address(target));

            // Each edit is routed to the designer instance of the window that owns the changed
            // range.
            var addIn = GetDesignerAddIn(target.Application.Hwnd);
            addIn.FailSafeEvent(() => addIn.SheetChange(target));
        }

        #endregion

        #endregion

        #region Implementation

        #region Report HELPERS

        public async Task NewReport(bool createBlank, int hwnd)
        {
            var designerApp = GetDesignerAddIn(hwnd).DesignerApp;

            // A new workbook is added when asked for a blank one, when no workbook is open, or
            // when the window already shows a report, so a new report never reuses a workbook that
            // holds one.
            if (createBlank || ExcelHelper.Default.ActiveWorkbook == null || designerApp.CurrentManager != null)
                Globals.ThisAddIn.Application.Workbooks.Add(Type.Missing);

            SetCursor(Cursors.WaitCursor);
            try
            {
                // Excel makes a newly added workbook active, so this is either that new workbook
                // or the existing one left in place above.
                var wb = ExcelHelper.Default.ActiveWorkbook;
                int hwndNew;
                // The new workbook's window handle can differ from the caller's hwnd, so the
                // report is started on the instance for the new handle.
                if (!wb.TryGetWindowHandle(out hwndNew))
                    throw new Exception("NewReport: No window handle found for workbook " + wb.Name + ".");
                // A null context (app not started, or context already present) skips report
                // creation; the cursor is still restored in finally.
                var ctx = StartReportContext(wb, hwndNew);
                if (ctx != null)
                {
                    await GetDesignerAddIn(hwndNew).DesignerApp.NewReport(ctx);
                }
            }
            finally
            {
                SetCursor(Cursors.Default);
            }
        }
        #endregion Report helpers

        #region Lifecycle

        // Called from the ribbon add-in to connect
        public void Connect(bool startCurrentWorkbook)
        {
            try
            {
                // The stopwatch is logged to the performance log after the connection steps,
                // whatever their outcome.
                var sw = Stopwatch.StartNew();
                Logger.ReportingApp.LogInfo(AssemblyUtils.AssemblyTitle + " add-in connecting...");

                // Pre-cache serializer sets
                Task.Factory.StartNew(() => Parallel.ForEach(PreCachedSerializableTypes, t => XmlUtils.GetSerializer(t)));

                Logger.ReportingApp.LogInfo("Checking deployment");
                // Deployment setup registers the companion Excel add-in; if that fails the ribbon
                // is shown in its failed state and no events are hooked.
                if (InitDeployment())               // Do a few initializations for this particular deployment
                {
                    Logger.ReportingApp.LogInfo("Connecting to service");
                    if (ConnectToService())
                    {
                        Logger.ReportingApp.LogInfo("Initializing Excel");
                        InitExcel();                // Setup Excel event handling...

                        Logger.ReportingApp.LogInfo("Initializing Ribbon");
                        Globals.MainRibbon.InitAsDesigner();
                        // Set only after events are wired and the ribbon is in designer mode, so
                        // the auto-start check below and the open handler's connect check both see
                        // a connected add-in.
                        IsConnected = true;         // This indicates (to the passive add-ins) that its OK for them to Start.
                    }
                    else
                        Globals.MainRibbon.InitAsPassive();
                }
                else
                    Globals.MainRibbon.InitAsFailed();

                Logger.ReportingApp.LogInfo(AssemblyUtils.AssemblyTitle + " add-in connection complete.");
                Toolkit.Logger.Performance.LogInfo(sw);

                // Immediately paint the currently open workbook if requested...
                // ... avoids the user reopening the workbook after the add-in is connected.
                if (IsConnected && startCurrentWorkbook && Application.ActiveWorkbook != null)
                {
                    Logger.ReportingApp.LogInfo("Auto-starting");
                    // Replays open and then activate for the workbook that was already open.
                    // Neither call is awaited; each handler runs synchronously up to its first
                    // await, so the open handler asks for the semaphore before the activate
                    // handler does.
                    Application_WorkbookOpen(Application.ActiveWorkbook);
                    Application_WorkbookActivate(Application.ActiveWorkbook);
                }
            }
            catch (Exception ex)
            {
                // Any connection failure is logged and shown, and the ribbon keeps whatever state
                // it reached.
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(
                    ExcelWindow, 
                    Resources.UnhandledError, 
                    ex
                );
            }
        }

        internal void ShutdownAddIn(DesignerAddIn designerAddIn)
        {
            // An instance that was never started is still removed, and menus are reset so the next
            // right-click rebuilds them.
            if (designerAddIn.IsStarted)
                designerAddIn.ShutdownAddIn();
            _designerAddInsByWindowHandle.Remove(designerAddIn.Hwnd);
            ResetPopupMenus();
        }

        /// <summary>
        /// Shows or hides the real-time Report output in the TraceView control.
        /// </summary>
        /// <param name="show">Value indicating whether to show the TraceView control.</param>
        /// <param name="showRql">Value indicating whether to show RQL report definitions.</param>
        /// <param name="showSql">Value indicating whether to show SQL statements that are sent to the database server.</param>
        public void ShowTraceOutput(bool show, bool showRql, bool showSql)
        {
            // Does nothing when no trace window exists.
            if (_traceWindow == null)
                return;
            if (show)
            {
                // The RQL and SQL flags are stored before the window is shown and are left
                // unchanged when hiding.
                Settings.TraceShowRql = showRql;
                Settings.TraceShowSql = showSql;
                _traceWindow.ShowWindow();
            }
            else
                _traceWindow.HideWindow();
        }

        /// <summary>
        /// Clears the real-time output from the TraceView control.
        /// </summary>
        public void ClearTraceOutput()
        {
            if (_traceWindow != null)
                _traceWindow.Clear();
        }

        #endregion

        #region Connectors

        protected override object RequestComAddInAutomationService()
        {           
            // The object returned here is what other code obtains through this COM add-in's
            // automation Object.
            return Connector;
        }

        protected override Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            // The UI culture is set before the ribbon is constructed, so the ribbon is built under
            // the configured culture.
            UIHelper.SetUICulture(Settings.UICulture);
            return new Microsoft.Office.Tools.Ribbon.IRibbonExtension[] { new MainRibbon() };
        }

        #endregion

        ReportManager GetActiveManager()
        {
            // Resolves the manager through the active workbook and Excel's main window handle.
            return GetManager(Application.ActiveWorkbook, Application.Hwnd);
        }

        IExcelContext GetContext(Workbook wb, int hwnd)
        {
            // A null workbook yields null. Otherwise the workbook is looked up in that window's
            // context map, which creates the window's designer instance if it does not exist yet.
            if (wb != null)
            {
                IExcelContext ctx;
                if (GetDesignerAddIn(hwnd).DesignerApp.ExcelContexts.TryGetValue(wb, out ctx))
                    return ctx;
            }
            return null;
        }

        ReportManager GetManager(Workbook wb, int hwnd)
        {
            var ctx = GetContext(wb, hwnd);
            // Null when the workbook has no context, so callers can treat a null manager as "not a
            // report".
            return ctx == null ? null : GetDesignerAddIn(hwnd).DesignerApp.GetManager(ctx);
        }

        ExcelContext StartReportContext(Workbook wb, int hwnd)
        {
            var addIn = GetDesignerAddIn(hwnd);
            // The app is started at most once; the second IsStarted check covers a startup that
            // did not succeed.
            if (!IsStarted)
                StartupApp(addIn);
            if (IsStarted)
            {
                if (!addIn.IsStarted)
                    addIn.StartupAddIn();
                // A new context is created and registered only when none exists, so callers get
                // null for a workbook that is already a report.
                if (GetContext(wb, hwnd) == null)
                {
                    var ctx = new ExcelContext(wb, addIn);
                    Logger.ReportingApp.LogInfo(string.Format("Adding ExcelContext for '{0}' Hwnd: {1}", wb.Name, hwnd));
                    addIn.DesignerApp.AddContext(ctx);
                    return ctx;
                }
            }
            return null;
        }
 
        #endregion

        #region CommandBars/PopupMenus

        internal void CreateDrillDownMenu(string target, IList<Reporting.Report.Instance.DrillDownQuery> queries, Reporting.Report.Instance.DrillDownEntry entry)
        {
            // A null entry means there is nothing to drill into, so no items are added.
            if (entry == null)
                return;

            // Items are built once for normal drill-downs and once for pivot-table drill-downs
            // from the same queries and entry.
            CreateDrillDownItems(ReportPlayer.DrillDownType.Normal, target, queries, entry);
            CreateDrillDownItems(ReportPlayer.DrillDownType.PivotTable, target, queries, entry);
        }

        internal String GetDrillDownId()
        {
            // Reads the active sheet's DrilldownID property; a missing or non-string value comes
            // back as null.
            return ExcelHelper.GetProperty(ExcelHelper.GetActiveSheet(), "DrilldownID") as string;
        }

        private void DrillDown_Click(CommandBarButton ctrl, ref bool cancelDefault)
        {
            Logger.ReportingApp.LogInfo("Drill down " + ctrl.Tag);
            SetCursor(Cursors.WaitCursor);
            int hwnd = Application.Hwnd;
            var addIn = GetDesignerAddIn(hwnd);
            addIn.FailSafeEvent(() =>
            {
                // The tag holds three parts split on '|': a range address, a drill-down type name
                // and an integer result. A tag like "A|PivotTable|2" gives type PivotTable and
                // result 2, and a type text that does not parse falls back through the
                // DrillDownType.Normal argument.
                string[] param = ctrl.Tag.Split('|');
                var target = new Reporting.Report.Excel.ExcelRange(param[0]);
                var type = TypeUtils.EnumParse(param[1], DrillDownType.Normal);
                int result = Convert.ToInt32(param[2]);
                // NB: drilldown id can be null for normal drilldowns...
                //     or...
                //     drilldown id can be a pivottable name for pivottable drilldowns...
                GetActiveManager()?.DrillDown(type, GetDrillDownId(), target.Row, target.Column, result);
            });
        }

        internal CommandBarControl FindControl(CommandBar commandBar)
        {
            // Finds the add-in's popup by its tag only among the bar's top-level controls
            // (non-recursive) and includes hidden ones.
            return commandBar.FindControl(MsoControlType.msoControlPopup, missing, "SOLRODORMenu", false, false);
        }

        internal CommandBarControl CreateControl(CommandBarPopup parentMenu, MsoControlType type, string tag)
        {
            // The final argument creates the control as temporary, so Excel does not keep it in
            // its saved command bar settings.
            var control = parentMenu.Controls.Add(type, missing, missing, missing, true);
            control.Tag = tag;

            string controlTag = tag;
            int count = 1;
            // Each control gets a unique dictionary key made from its tag, so several controls can
            // share one tag. For example, with "X" and "X_1" already present, the new key is
            // "X_2".
            while (_controlRefs.ContainsKey(controlTag))
            {
                controlTag = tag + "_" + count;
                count++;
            }
            // Holding the control in the dictionary keeps the COM reference, and so its click
            // handler, from being released.
            _controlRefs.Add(controlTag, control);// keep a reference to the control alive
            return control;
        }

        internal void RemoveControl(CommandBarControl ctl)
        {
            string controlTag = ctl.Tag;
            int count = 1;
            // Removes the tag's key and its numbered variants in order, stopping at the first
            // missing one. With keys "X", "X_1" and "X_2", all three go, including entries for
            // other controls that share the tag.
            while (_controlRefs.ContainsKey(controlTag))
            {
                _controlRefs.Remove(controlTag);
                controlTag = ctl.Tag + "_" + count;
                count++;
            }
            // The tag is cleared before deletion so the deleted control no longer matches tag
            // searches.
            ctl.Tag = null;
            ctl.Delete(false);
        }

        internal CommandBarPopup FindPopupMenu(CommandBar commandBar)
        {
            // The cast assumes the tagged control is a popup, which holds because FindControl
            // searches only popup controls; the result is null when none is found.
            return (CommandBarPopup)FindControl(commandBar);
        }

        CommandBarPopup CreatePopupMenu(CommandBar commandBar)
        {
            var control = (CommandBarPopup)commandBar.Controls.Add(MsoControlType.msoControlPopup, missing, missing, missing, true);
            // This tag is what FindControl searches for, so later lookups and removals find this
            // popup.
            control.Tag = "SOLRODORMenu";
            control.Caption = Settings.OEMReplace("WelraTro Reporting");
            // Starts a new group, so the popup is separated from Excel's own entries.
            control.BeginGroup = true;
            return control;
        }

        CommandBarPopup[] CreateCellPopupMenus()
        {
            var sw = Stopwatch.StartNew();
            var menus = new List<CommandBarPopup>();
            foreach (var bar in ExcelCellPopupMenus)
            {
                // An existing popup on the bar is emptied and reused instead of adding a second
                // one.
                var menu = FindPopupMenu(bar);
                if (menu != null)
                    CleanPopupMenu(menu);
                else
                    menu = CreatePopupMenu(bar);
                menus.Add(menu);
            }
            Toolkit.Logger.Performance.LogInfo(sw);
            return menus.ToArray();
        }

        CommandBar[] FindExcelCellPopupMenus()
        {
            var sw = Stopwatch.StartNew();
            var menus = new List<CommandBar>();
            var bars = Application.CommandBars;
            int max = bars.Count;
            // CommandBars is a 1-based COM collection, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= max; i++)
            {
                var bar = bars[i];
                string name = bar.Name;
                if (ExcelCellMenuNames.Any(n => n == name))
                    menus.Add(bar);
                // Stops scanning as soon as enough bars are found, so the rest of the collection
                // is not touched.
                if (menus.Count == ExcelCellMenuCount)
                    break;
            }
            // A shortfall is only logged; the menus that were found are still used.
            if (menus.Count != ExcelCellMenuCount)
                Logger.ReportingApp.LogWarning("Missing Excel cell popup menus. Expected " + ExcelCellMenuCount + ", got " + menus.Count);
            Toolkit.Logger.Performance.LogInfo(sw);
            return menus.ToArray();
        }

        void RemovePopupMenus()
        {
            // Empties the cached popups and releases control references before deleting the popups
            // themselves, then clears the caches so nothing points at deleted controls.
            CleanPopupMenus();
            RemovePopupMenu(ExcelCellPopupMenus);
            RemovePopupMenu(ExcelSheetPopupMenu);

            ResetPopupMenus();
        }

        void RemovePopupMenu(IEnumerable<CommandBar> menus)
        {
            foreach (var menu in menus)
                RemovePopupMenu(menu);
        }

        void RemovePopupMenu(CommandBar menu)
        {
            CommandBarControl ctl;
            // Deletes every tagged popup on the bar, including duplicates, by searching again
            // after each deletion until none is left.
            while ((ctl = FindControl(menu)) != null)
                ctl.Delete(false);
        }

        void ResetPopupMenus()
        {
            // NB: clear collections so they are repopulated when/if needed.
            _cellPopupMenus = null;
            _excelCellPopupMenus = null;
        }

        void CleanPopupMenus()
        {
            CleanPopupMenu(CellPopupMenus);
            CleanPopupMenu(SheetPopupMenu);
            // Dropping the dictionary releases any remaining control references after the menus
            // are emptied.
            _controlRefs.Clear();
        }

        void CleanPopupMenu(IEnumerable<CommandBarPopup> menus)
        {
            foreach (var menu in menus)
                CleanPopupMenu(menu);
        }

        void CleanPopupMenu(CommandBarPopup menu)
        {
            // Null is accepted so a missing popup is skipped.
            if (menu == null)
                return;
            var controls = menu.Controls;
            // Runs from Count down to 1 because the collection is 1-based and deleting a control
            // shifts the ones after it; going backwards keeps the remaining indexes valid.
            for (int i = controls.Count; i > 0; i--)
            {
                var ctl = controls[i];
                var popup = ctl as CommandBarPopup;
                // Nested popups are emptied first, so their child controls also leave the
                // reference dictionary before the parent is deleted.
                if (popup != null)
                    CleanPopupMenu(popup);
                RemoveControl(ctl);
            }
        }

        private void CopyDefinition_Click(CommandBarButton ctrl, ref bool cancelDefault)
        {
            // Acts on the active sheet, not on the sheet where the menu was opened.
            var ws = ExcelHelper.GetActiveSheet();
            Logger.ReportingApp.LogInfo("Copy Definition: " + ws.Name);
            SetCursor(Cursors.WaitCursor);
            int hwnd = ws.Application.Hwnd;
            var addIn = GetDesignerAddIn(hwnd);
            addIn.FailSafeEvent(() => addIn.CopyDefinition(ws));
        }

        private void PasteDefinition_Click(CommandBarButton ctrl, ref bool cancelDefault)
        {
            // Like copy, this uses the active sheet and the instance for its window.
            var ws = ExcelHelper.GetActiveSheet();
            Logger.ReportingApp.LogInfo("Paste Definition: " + ws.Name);
            SetCursor(Cursors.WaitCursor);
            int hwnd = ws.Application.Hwnd;
            var addIn = GetDesignerAddIn(hwnd);
            addIn.FailSafeEvent(() => addIn.PasteDefinition(ws));
        }
        #endregion

        #region Connection

        bool CheckGalsaTro()
        {
            // Register the WelraTro.ReportPlayer.GalsaTro add-in and make sure it is installed...
            Workbook dummyWorkbook = null;
            // When no workbook is open, a temporary one is added first; the finally block closes
            // it without saving, whether registration worked or not.
            if (Application.ActiveWorkbook == null)
                dummyWorkbook = Application.Workbooks.Add(missing);
            try
            {
                AddIn ai = null;
                try
                {
                    // A lookup failure is swallowed and treated like an add-in that is not
                    // registered, which leads to adding it next.
                    ai = Application.AddIns["WelraTro.ReportPlayer.GalsaTro"];
                }
                catch
                {
                    // ignored
                }
                if (ai == null)
                    ai = Application.AddIns.Add("WelraTro.ReportPlayer.GalsaTro", missing);
                // Setting Installed off and then on leaves the add-in installed whatever its
                // previous state was.
                ai.Installed = false;
                ai.Installed = true;
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(ExcelWindow, Resources.FunctionsConnectFailed, ex);
                // Failure shows the functions-connect error and returns false, which puts the
                // ribbon into its failed state.
                return false;
            }
            finally
            {
                if (dummyWorkbook != null)
                    dummyWorkbook.Close(false, missing, missing);
            }
            return true;
        }

        bool ConnectToService()
        {
            return true;
        }

        bool InitDeployment()
        {
            return CheckGalsaTro();
        }
        #endregion

        #region Excel Utils

        public IWin32Window ExcelWindow
        {
            // A new wrapper around Excel's main window handle is built on each access and used as
            // the owner for dialogs.
            get { return new WindowWrapper(new IntPtr(Application.Hwnd)); }
        }

        public void SetApplicationInteractive(bool value)
        {
            // Excel can reject COM calls while it is busy, so each property setter goes through
            // RetryOnComException with 5 and 200 as retry settings.
            RetryPolicy.RetryOnComException(() => Application.Interactive = value, 5, 200);
        }

        public void SetApplicationEnableEvents(bool value)
        {
            RetryPolicy.RetryOnComException(() => Application.EnableEvents = value, 5, 200);
        }

        public void SetApplicationScreenUpdating(bool value)
        {
            RetryPolicy.RetryOnComException(() => Application.ScreenUpdating = value, 5, 200);
        }

        public void SetApplicationDisplayAlerts(bool value)
        {
            RetryPolicy.RetryOnComException(() => Application.DisplayAlerts = value, 5, 200);
        }

        public void SetApplicationCursor(XlMousePointer cursor)
        {
            RetryPolicy.RetryOnComException(() => Application.Cursor = cursor, 5, 200);
        }

        public void SetCursor(Cursor cursor)
        {
            try
            {
                // Only WaitCursor maps to Excel's wait pointer; any other cursor resets to the
                // default pointer.
                RetryPolicy.RetryOnComException(() => Application.Cursor = (cursor == Cursors.WaitCursor ? XlMousePointer.xlWait : XlMousePointer.xlDefault), 5, 200);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A COM failure that gets past the retry is logged as a warning, so a cursor
                // change never stops the caller's work.
                Logger.ReportingApp.LogWarning(ex);
            }
        }

        #endregion

        #region Private Methods

        private void InternalStartup()
        {
            // Called from FinishInitialization before OnStartup, so both handlers are attached
            // before the Startup event is raised.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        
        #endregion
    }
}
