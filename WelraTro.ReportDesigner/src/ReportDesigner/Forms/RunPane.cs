/*
 * Lets a user load a report's parameters, run or publish the report, and save budget entries, with
 * the pane's controls showing each phase. RefreshParameters asks the ReportManager for report
 * info, and GetReportInfoCompleted fills the parameter pane from the result. Run_Click may first
 * resolve unsaved budget changes, then calls DoExecute, which starts execution with
 * ExecuteReportComplete as its callback; that callback renders the result and calls
 * FinishExecuteReport. The IsExecuting flag is shared state: while it is true, the same run button
 * cancels instead of starting. A WinForms timer and a stopwatch show the elapsed time of runs and
 * saves.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Instance;
using WelraTro.ReportPlayer;
using static WelraTro.ReportPlayer.Logger;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using Infragistics.Win;
using WelraTro.Controls;
using WelraTro.Controls.Report;
using WelraTro.ReportPlayer.Forms;

namespace WelraTro.ReportDesigner.Forms
{
    public partial class RunPane : UserControl
    {
        /// <summary>
        /// Every server call, every render and every Excel cursor change goes through this manager,
        /// which the constructor receives.
        /// </summary>
        readonly ReportManager _manager;
        /// <summary>
        /// Set only by GetReportInfoCompleted. DoExecute reads its Parameters to turn invalid
        /// parameter names into prompts.
        /// </summary>
        private WelraTro.ReportDesigner.Shared.ViewModels.Api.GetReportInfoResult _reportInfoResult;
        /// <summary>
        /// Returned by ExecuteReport. DoExecute cancels it on user cancel or failure, and
        /// FinishExecuteReport clears it.
        /// </summary>
        private CancellationTokenSource _asyncToken;
        /// <summary>
        /// Timer_Tick reads this stopwatch. StartTimer starts it, and StopTimer resets it, which
        /// both stops and zeroes it.
        /// </summary>
        private readonly Stopwatch _runTime;

        public event ServerErrorEventHandler ServerError;
        public event EventHandler ExecutingChange;
        public event ReportLoadingCompleteEventHandler ReportLoadingComplete;

        public WelraTro.Controls.Configuration.ConfigurationContext ConfigurationContext { get; set; }
    
        /// <summary>
        /// Publish can only be chosen while the split menu is attached. Setting this to false
        /// detaches _runStrip, so the button acts as a plain run button.
        /// </summary>
        public bool SupportPublish
        {
            get { return _runSplitButton.SplitMenuStrip != null; }
            set { _runSplitButton.SplitMenuStrip = value ? _runStrip : null; }
        }

        [Browsable(false)]
        public IStringReplacer ExcelReplacer { get; set; }

        bool _isExecuting;
        /// <summary>
        /// The private setter raises OnExecutingChanged only on a real change. RefreshParameters
        /// and GetReportInfoCompleted write _isExecuting directly, so parameter loading raises no
        /// ExecutingChange.
        /// </summary>
        public bool IsExecuting
        {
            get { return _isExecuting; }
            private set
            {
                if (_isExecuting != value)
                {
                    _isExecuting = value;
                    OnExecutingChanged();
                }
            }
        }
        /// <summary>
        /// On a real change the setter ties the save button's Enabled to the flag.
        /// OnExecutingChanged and OnReportLoadingComplete clear the field directly and leave the
        /// button as it is.
        /// </summary>
        private bool _isModified;
        public bool IsModified
        {
            get { return _isModified; }
            set 
            {
                if (_isModified != value)
                {
                    _isModified = value;
                    btnSaveData.Enabled = _isModified;
                }
            }
        }

        /// <summary>
        /// Reads the current values from the parameter pane, resolving them through ExcelReplacer.
        /// Execution, lookups and dependent-value requests all use it.
        /// </summary>
        public ParameterValueCollection GetParameters()
        {
            return _paramsPane.GetValues(ExcelReplacer);
        }

        public RunPane(ReportManager env)
        {
            // Must come first, because it creates every control that the following lines
            // configure.
            InitializeComponent();
            btnSaveData.Image = Resources.Img_disk_blue_16;
            // The leading space separates the caption from the image set just above.
            btnSaveData.Text = " " + btnSaveData.Text;
            _runSplitButton.Image = Resources.Img_media_play_green_16;
            _manager = env;
            _paramsPane.Dock = DockStyle.Fill;
            // RunStripItem_Click is called so that the check marks and the button text both switch
            // to publish mode.
            if (ReportPlayer.Settings.GetSetting("PublishMode", defaultValue: false))
            {
                _publishItem.Checked = true;
                RunStripItem_Click(_publishItem, EventArgs.Empty);
            }
            _runTime = new Stopwatch();
            // Must follow the _manager assignment, because UI_Loading sets the Excel cursor
            // through it. The pane starts with run disabled until parameters arrive.
            UI_Loading();
        }

        /// <summary>
        /// Clears the parameters and shows the loading state, then lets GetReportInfoCompleted
        /// handle the server answer. That callback clears _isExecuting and reports success or
        /// failure.
        /// </summary>
        public async System.Threading.Tasks.Task RefreshParameters(bool mergeHistory)
        {
            try
            {
                Reset();
                _isExecuting = true;
                await _manager.GetReportInfoAsync(GetReportInfoCompleted, mergeHistory);
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, Resources.ServerError, ex);
                UI_ParametersError();
            }
        }

        public void Reset()
        {
            _paramsPane.ClearParameters();
            UI_Loading();
        }

        /// <summary>
        /// Hides and disables the save button, disables run, hides the parameters and shows a
        /// loading status until the report info answer arrives.
        /// </summary>
        private void UI_Loading()
        {
            Cursor = Cursors.WaitCursor;
            _manager.ExcelContext.SetCursor(Cursors.WaitCursor);
            btnSaveData.Visible = false;
            btnSaveData.Enabled = false;
            _runTimeLabel.Text = string.Empty;
            _runSplitButton.Enabled = false;
            _paramsPane.Hide();
            _statusPanel.Show(Resources.Loading, true);
        }

        /// <summary>
        /// The error status offers a link, and StatusPanel_Link2Clicked reloads the parameters when
        /// it is clicked.
        /// </summary>
        private void UI_ParametersError()
        {
            Cursor = Cursors.Default;
            _manager.ExcelContext.SetCursor(Cursors.Default);
            _paramsPane.Hide();
            _statusPanel.Show(Resources.ReportError, false, true);
        }

        private void UI_ParametersSuccess()
        {
            Cursor = Cursors.Default;
            _manager.ExcelContext.SetCursor(Cursors.Default);
            _statusPanel.Hide();
            _paramsPane.Show();
            _runSplitButton.Enabled = true;
        }

        /// <summary>
        /// Locks the command panel during rendering, so neither run nor save can be clicked.
        /// UI_ExecuteSuccess re-enables it.
        /// </summary>
        private void UI_Rendering()
        {
            _commandPanel.Enabled = false;
            _progressBar.Style = ProgressBarStyle.Marquee;
        }

        /// <summary>
        /// Turns the run button into a cancel button and leaves it enabled. Because IsExecuting
        /// becomes true right after this, the next click reaches the cancel branch of DoExecute.
        /// </summary>
        private void UI_ExecuteReport()
        {
            ShowProgress();
            _paramsPane.Enabled = false;
            _runSplitButton.Image = Resources.Img_media_stop_red_16;
            _runSplitButton.Text = Resources.Cancel;
            _runSplitButton.Cursor = Cursors.AppStarting;
            _runStrip.Enabled = false;
            StartTimer();
        }

        private void UI_ExecuteCancelling()
        {
            _commandPanel.Enabled = false;
        }

        /// <summary>
        /// Cancellation restores the same idle UI as success.
        /// </summary>
        private void UI_ExecuteCancelled()
        {
            UI_ExecuteSuccess();
        }

        /// <summary>
        /// Errors also return to the idle UI, so the user can edit parameters and run again.
        /// </summary>
        private void UI_ExecuteError()
        {
            UI_ExecuteSuccess();
        }

        private void UI_ExecuteSuccess()
        {
            HideProgress();
            _runSplitButton.Enabled = true;
            // The caption comes back from whichever menu item is checked, so a publish choice
            // survives the run.
            _runSplitButton.Text = _runItem.Checked ? Resources.Run : Resources.Publish;
            _runSplitButton.Image = Resources.Img_media_play_green_16;
            _runSplitButton.Cursor = Cursors.Default;
            _paramsPane.Enabled = true;
            _commandPanel.Enabled = true;
            _runStrip.Enabled = true;
            StopTimer();
        }

        /// <summary>
        /// May be called off the UI thread, so all of its work is marshalled through SyncInvoke.
        /// success becomes true only after the parameters are built, and that value goes to
        /// ReportLoadingComplete.
        /// </summary>
        private void GetReportInfoCompleted(ReportDesigner.Shared.ViewModels.Api.AsyncResult<ReportDesigner.Shared.ViewModels.Api.GetReportInfoResult> e)
        {
            UIHelper.SyncInvoke(this, delegate
            {
                var success = false;
                if (e.Error != null)
                {
                    OnServerError(e.Error, Resources.ServerError);
                    UI_ParametersError();
                }
                else
                {
                    var result = e.Result;
                    try
                    {
                        _reportInfoResult = result;
                        _paramsPane.CreateParameters(result.Parameters, result.ParameterValues);
                        UI_ParametersSuccess();
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        InfoBox.Show(this, Resources.ReportError, ex);
                        UI_ParametersError();
                    }
                }
                this._isExecuting = false;
                OnReportLoadingComplete(success);
            });
        }

        /// <summary>
        /// A cancelled result returns at once, because the cancel branch of DoExecute has already
        /// restored the UI and finished. WaitRestoreReportCompleted waits for the RestoreReport
        /// call that DoExecute starts.
        /// </summary>
        private void ExecuteReportComplete(ReportDesigner.Shared.ViewModels.Api.AsyncResult<ExecuteResult> e)
        {
            if (e.Cancelled)
                return;
            _manager.WaitRestoreReportCompleted();
            UIHelper.SyncInvoke(this, async delegate
            {
                if (e.Error != null)
                {
                    OnServerError(e.Error, null);
                    UI_ExecuteError();
                }
                else
                {
                    UI_Rendering();
                    try
                    {
                        // generate excel reports/components
                        await _manager.RenderReport(e.Result, _publishItem.Checked ? PublishType.Publish : PublishType.Run, null);
                        _manager.ExcelContext.SetModified(false);
                        // Processes pending window messages before the controls are re-enabled.
                        Application.DoEvents();
                        UI_ExecuteSuccess();
                    }
                    catch (ReportProtectedException ex)
                    {
                        InfoBox.Show(this, Resources.ReportProtected, ex);
                        UI_ExecuteError();
                    }
                    catch (ReportRenderingException ex)
                    {
                        InfoBox.Show(this, Resources.RenderError + "\n" + ex.Message, ex);
                        UI_ExecuteError();
                    }
                    catch (Exception ex)
                    {
                        InfoBox.Show(this, Resources.RenderError, ex);
						UI_ExecuteError();
                    }
                }
                // Runs after every branch, including the rendering error branches, so the
                // executing state is always cleared once a completed result is handled.
                FinishExecuteReport();
            });
        }

        /// <summary>
        /// Setting IsExecuting to false raises ExecutingChange and refreshes the save button's
        /// state and visibility.
        /// </summary>
        private void FinishExecuteReport()
        {
            IsExecuting = false;
            _asyncToken = null;
            _manager.ExcelContext.SetCursor(Cursors.Default);
        }

        /// <summary>
        /// Sends the current values to the server and writes back the values it returns, for
        /// example dependent parameter lists. The finally block restores the cursor whether the
        /// call succeeds or fails.
        /// </summary>
        private async void ParamsPane_ValuesChanged(object sender, ParameterChangedEventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                _manager.ExcelContext.SetCursor(Cursors.WaitCursor);
                var values = await _manager.GetParameterValues(GetParameters());
                UIHelper.SyncInvoke(this, delegate
                {
                    _paramsPane.SetValues(values);
                });
            }
            catch (Exception ex)
            {
                UIHelper.SyncInvoke(this, delegate
                {
                    InfoBox.Show(this, Resources.ServerError, ex);
                    UI_ParametersError();
                });
            }
            finally
            {
                UIHelper.SyncInvoke(this, delegate
                {
                    _manager.ExcelContext.SetCursor(Cursors.Default);
                    Cursor = Cursors.Default;
                });
            }
        }

        /// <summary>
        /// Runs synchronously so that e.Result is set before the pane reads it. On failure e.Result
        /// is left unset and the error status is shown.
        /// </summary>
        private void ParamsPane_Lookup(object sender, ParameterLookupEventArgs e)
        {
            UIHelper.SyncInvoke(this, delegate
            {
                try
                {
                    var parameters = this.GetParameters();
                    e.Result = _manager.GetParameterLookup(e.ParameterName, parameters);
                }
                catch (Exception ex)
                {
                    InfoBox.Show(this, Resources.ServerError, ex);
                    UI_ParametersError();
                }
            });
        }

        /// <summary>
        /// Save returns after storing, because a successful StoreEntries already calls DoExecute
        /// and running here would execute twice. Discard falls through to execution, and Cancel
        /// does nothing. The prompt also appears when the click is meant to cancel a running
        /// execution.
        /// </summary>
        private async void Run_Click(object sender, EventArgs e)
        {
            if (_manager.HasBudgetChanges)
            {
                var result = ConfirmBudgetChanges(); 
                switch (result)
                {
                    case ConfirmBudgetChangesResult.Save:
                        try
                        {
                            await StoreEntries();
                        }
                        catch (Exception ex)
                        {
                            InfoBox.Show(this, Resources.ServerError, ex);
                        }
                        return;
                    case ConfirmBudgetChangesResult.Discard:
                        _manager.DiscardBudgetChanges();
                        break;
                    case ConfirmBudgetChangesResult.Cancel:
                        return;
                }
            }
            // start execution
            DoExecute();
        }

        /// <summary>
        /// The dialog is owned by the Excel window. Nothing is shown when there were no changes to
        /// store.
        /// </summary>
        private void ShowStorageResult(ReportManager.StoreEntriesResult result)
        {
            if (result.StoreDataResult == null)
                return; // no message box whenn there are no changes
            new StorageResultDialog(result.StoreDataResult, result.TotalEntriesCount)
            {
                StartPosition = FormStartPosition.CenterParent
            }.ShowDialog(_manager.ExcelContext.ExcelWindow);
        }

        /// <summary>
        /// Toggles between starting and cancelling based on IsExecuting. For example, if validation
        /// returns {"From"}, the warning lists the prompt of the parameter named From, not the name
        /// itself.
        /// </summary>
        private void DoExecute()
        {
            UIHelper.SyncInvoke(this, delegate
            {
                try
                {
                    if (!IsExecuting)
                    {
                        string[] invalidParams;
                        if (!_paramsPane.ValidateParameters(ExcelReplacer, out invalidParams))
                        {
                            var invalidParamPrompt = from p in _reportInfoResult.Parameters
                                                     where invalidParams.Contains(p.Name)
                                                     select p.Prompt;
                            MsgBox.WarningBox(this, Resources.ParametersAreNotValid + "\n\n" +
                                string.Join("\n", invalidParamPrompt));
                            return;
                        }
                        UI_ExecuteReport();
                        IsExecuting = true;
                        this._asyncToken = _manager.ExecuteReport(GetParameters(), ExecuteReportComplete);
                        // Called after execution starts; ExecuteReportComplete later waits for it
                        // through WaitRestoreReportCompleted.
                        _manager.RestoreReport();
                    }
                    else
                    {
                        ReportingApp.LogInfo("Report execution cancelled.");
                        UI_ExecuteCancelling();
                        // Cancelled results return early in ExecuteReportComplete, so this branch
                        // restores the UI and finishes on its own.
                        _asyncToken.Cancel();
                        _manager.CancelCurrentReportExecution();
                        UI_ExecuteCancelled();
                        FinishExecuteReport();
                    }
                }
                catch (Exception ex)
                {
                    // The token may still be null if the failure came before ExecuteReport
                    // returned.
                    _asyncToken?.Cancel();
                    InfoBox.Show(this, Resources.ServerError, ex);
                    UI_ExecuteError();
                    FinishExecuteReport();
                }
            });
        }

        /// <summary>
        /// Makes the two items behave like radio buttons. Any sender other than _runItem is treated
        /// as publish.
        /// </summary>
        private void RunStripItem_Click(object sender, EventArgs e)
        {
            if (sender == _runItem)
            {
                _runItem.Checked = true;
                _publishItem.Checked = false;
                _runSplitButton.Text = Resources.Run;
            }
            else
            {
                _runItem.Checked = false;
                _publishItem.Checked = true;
                _runSplitButton.Text = Resources.Publish;
            }
        }

        private async void StatusPanel_Link2Clicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            await RefreshParameters(mergeHistory: true);
        }

        /// <summary>
        /// Ticks every 250 ms. For example, 450 ms shows "450ms", 12.3 s shows "12s", and 125 s
        /// shows "2m 5s", since Elapsed.Seconds is only the 0 to 59 part.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_runTime.ElapsedMilliseconds < 1000)
                _runTimeLabel.Text = string.Format("{0}ms", _runTime.ElapsedMilliseconds);
            else if (_runTime.ElapsedMilliseconds < 60000)
                _runTimeLabel.Text = string.Format("{0:0}s", _runTime.Elapsed.Seconds);
            else
                _runTimeLabel.Text = string.Format("{0:0}m {1:0}s", (int)_runTime.Elapsed.TotalMinutes, _runTime.Elapsed.Seconds);
        }

        #region Event sends

        /// <summary>
        /// Clears _isModified without going through the property, then enables saving according to
        /// HasStoreAlways and shows the button only when budget write-back is enabled. The handler
        /// is copied into a local first, so a handler removed after the null check cannot cause a
        /// null call.
        /// </summary>
        void OnExecutingChanged()
        {
            _isModified = false;
            var btnEnabled = _manager.HasStoreAlways;
            btnSaveData.Enabled = btnEnabled;
            btnSaveData.Visible = _manager.BudgetWriteBackEnabled;
            var e = ExecutingChange;
            if (e != null)
                e(this, System.EventArgs.Empty);
        }

        void OnServerError(Exception ex, string msg)
        {
            var e = ServerError;
            if (e != null)
                e(this, new ServerErrorEventArgs(ex, msg));
        }

        /// <summary>
        /// Also clears _isModified directly, so newly loaded parameters start unmodified.
        /// </summary>
        void OnReportLoadingComplete(bool success)
        {
            _isModified = false;
            var e = ReportLoadingComplete;
            if (e != null)
                e(this, new ReportLoadingCompleteEventArgs(success));
        }
        #endregion

        /// <summary>
        /// Returns the user's choice of Save, Discard or Cancel, which Run_Click acts on.
        /// </summary>
        public ConfirmBudgetChangesResult ConfirmBudgetChanges()
        {
            var confirmBudgetChangesDialog = new ConfirmBudgetChangesDialog();
            return confirmBudgetChangesDialog.ShowDialog(this);
        }

        /// <summary>
        /// A save with zero total entries gets its own message, because ShowStorageResult shows
        /// nothing when there is no store result.
        /// </summary>
        private async void btnSaveData_Click(object sender, EventArgs e)
        {
            try
            {
                var result = await StoreEntries();
                if (result.TotalEntriesCount == 0)
                {
                    MessageBox.Show(this, Resources.StoreEntriesNoChanges, Resources.StoreEntriesDialogCaption);
                }
            }
            catch (Exception ex)
            {
                InfoBox.Show(this, Resources.ServerError, ex);
            }
        }

        /// <summary>
        /// UI_SaveDataComplete sits in a finally block, so the progress bar and timer stop even
        /// when storing fails. A successful store clears IsModified and re-runs the report. Any
        /// other outcome re-enables the buttons. Exceptions also re-enable them and are rethrown
        /// for the caller to display.
        /// </summary>
        public async System.Threading.Tasks.Task<ReportManager.StoreEntriesResult> StoreEntries()
        {
            try
            {
                ReportManager.StoreEntriesResult result;
                try
                {
                    UI_SaveDataStarted();
                    result = await _manager.StoreEntries();
                }
                finally
                {
                    UI_SaveDataComplete();
                }
                ShowStorageResult(result);
                if (result.StoreDataResult?.Success == true)
                {
                    this.IsModified = false;
                    DoExecute();
                }
                else
                {
                    UI_ResetSaveButtons();
                }
                return result;
            }
            catch
            {
                UI_ResetSaveButtons();
                throw;
            }
        }

        private void UI_SaveDataStarted()
        {
            // The chained assignment disables save, parameters and run together while storing.
            btnSaveData.Enabled = _paramsPane.Enabled = _runSplitButton.Enabled = false;
            ShowProgress();
            StartTimer();
        }

        /// <summary>
        /// Clears the label and starts both the UI timer and the stopwatch. Timer_Tick needs both
        /// to show elapsed time.
        /// </summary>
        private void StartTimer()
        {
            UIHelper.SyncInvoke(this, delegate
            {
                _runTimeLabel.Text = string.Empty;
                _timer.Start();
                _runTime.Start();
            });
        }

        private void UI_SaveDataComplete()
        {
            StopTimer();
            UIHelper.SyncInvoke(this, delegate
            {
                HideProgress();
            });
        }

        /// <summary>
        /// Re-enables the three controls that UI_SaveDataStarted disabled.
        /// </summary>
        private void UI_ResetSaveButtons()
        {
            _runSplitButton.Enabled = true;
            _paramsPane.Enabled = true;
            btnSaveData.Enabled = true;
        }
        /// <summary>
        /// Refresh repaints the bar at once, so the marquee appears before long synchronous work
        /// starts.
        /// </summary>
        private void ShowProgress()
        {
            var cursor = Cursors.WaitCursor;
            this.Cursor = cursor;
            _manager.ExcelContext.SetCursor(cursor);
            _progressBar.Style = ProgressBarStyle.Marquee;
            _progressBar.Visible = true;
            _progressBar.ProgressBar.Refresh();
        }
        private void HideProgress()
        {
            var cursor = Cursors.Default;
            this.Cursor = cursor;
            _manager.ExcelContext.SetCursor(cursor);
            _progressBar.Visible = false;
        }
        /// <summary>
        /// Reset zeroes the stopwatch, so the next StartTimer counts from zero. The label keeps its
        /// last text.
        /// </summary>
        private void StopTimer()
        {
            UIHelper.SyncInvoke(this, delegate 
            {
                _timer.Stop();
                _runTime.Reset();
            });
        }
    }

    /// <summary>
    /// Carries whether the report parameters loaded successfully. Its constructor is internal, so
    /// only this assembly can create it.
    /// </summary>
    public class ReportLoadingCompleteEventArgs
    {
        public bool Success { get; }

        internal ReportLoadingCompleteEventArgs(bool success)
        {
            Success = success;
        }
    }
}
