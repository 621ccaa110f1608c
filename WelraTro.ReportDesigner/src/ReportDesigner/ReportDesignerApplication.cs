/*
 * Runs the designer inside Excel. It supplies the design-specific environment and settings objects
 * to the base reporting application, creates the three task panes at startup, and tracks which
 * DesignEnvironment is current. Report lifecycle calls look up the environment for an Excel
 * context, may make it current (which raises EnvironmentChanged), pass it to MainPane and refresh
 * the ribbon. Sheet events are forwarded to the current environment only in design mode. Settings
 * changes refresh tracing, the module tree and the layout pane, and then the history settings are
 * saved.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using WelraTro.Reporting.Report.Excel;
using WelraTro.ReportDesigner.Forms;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using Logger = WelraTro.ReportPlayer.Logger;
using WelraTro.Toolkit;

namespace WelraTro.ReportDesigner
{
    class ReportDesignerApplication : ReportingApplication
    {
        public MainPane MainPane { get; private set; }

        public DefinitionPane LayoutPane { get; private set; }

        public ParametersPane ParametersPane { get; private set; }

        public event EnvironmentChangedEventHandler EnvironmentChanged;
        /// <summary>
        /// Backed by the base CurrentManager; every assignment, including null, raises
        /// EnvironmentChanged with the new value.
        /// </summary>
        public DesignEnvironment CurrentEnvironment
        {
            get { return (DesignEnvironment)CurrentManager; }
            set
            {
                CurrentManager = value;
                OnEnvironmentChanged();
            }
        }

        public MetaInfoTypes ModuleTreeFilter { get; private set; }

        public DesignerSettings DesignerSettings => (DesignerSettings)ReportingSettings;

        protected override ReportManager CreateManager(IExcelContext context) => new DesignEnvironment(this, context);

        protected override ReportingSettings CreateSettings()
        {
            var result = new DesignerSettings(this);
            // Subscribing here ties every settings change to UI refresh and history saving for the
            // life of this settings object.
            result.SettingsChanged += ReportSettings_SettingsChanged;
            return result;
        }

        public override IExcelRenderer CreateRenderer()
        {
            return new ExcelSheetWriter(Globals.ThisAddIn.Application, Logger.ReportingApp) { Workbook = CurrentEnvironment.Workbook };
        }

        public override void StartupApplication(int hwnd)
        {
            var timer = PerfMon.StartNew();
            // Combines four MetaInfoTypes flags; the property has a private setter, so this is
            // where it gets its value.
            ModuleTreeFilter = (MetaInfoTypes.Dimensions | MetaInfoTypes.Patterns | MetaInfoTypes.Blocks | MetaInfoTypes.Rules);
            // Each checkpoint marks the end of a step, so the logged timing separates filter setup
            // from the creation of each pane.
            timer.CheckPoint();
            MainPane = new MainPane(hwnd);
            timer.CheckPoint();
            LayoutPane = new DefinitionPane(hwnd);
            timer.CheckPoint();
            ParametersPane = new ParametersPane(hwnd);
            timer.LogInfo();
        }

        public override async Task NewReport(IExcelContext context)
        {
            var env = GetEnvironment(context);
            // Set before MainPane.NewReport, so EnvironmentChanged listeners already see the new
            // environment.
            CurrentEnvironment = env;
            await MainPane.NewReport(env);
        }

        public override async Task StartReport(IExcelContext context)
        {
            var env = GetEnvironment(context);
            // Unlike NewReport and ActivateReport, this leaves CurrentEnvironment unchanged.
            await MainPane.StartReport(env);
        }

        public override async Task ActivateReport(IExcelContext context)
        {
            var env = GetEnvironment(context);
            CurrentEnvironment = env;
            await MainPane.ActivateReport(env);
            int hwnd = context.ExcelWindow.Handle.ToInt32();
            // The designer pane is shown only when the context has an environment.
            Globals.MainRibbon.ShowDesignerPane(env != null, hwnd);
            Globals.MainRibbon.UpdateDesignerUI(hwnd);
        }

        public override async Task CloseReport(IExcelContext context)
        {
            var env = GetEnvironment(context);
            // Module visibility is stored in the model's history before disconnecting, replacing
            // the previously saved list.
            if (env.ReportPane.DesignPane != null)
            {
                var modulesSettings = HistorySettings.ModelsHistory[env.ReportModelId].ModulesSettings;
                modulesSettings.Clear();
                modulesSettings.AddRange(env.ReportPane.DesignPane.GetModulesVisibility());
            }
            env.ReportPane.Disconnect();
            await MainPane.DeactivateReport();
            CurrentEnvironment = null;
        }

        public override async Task Deactivate(int hwnd)
        {
            if (IsStarted)
            {
                await MainPane.DeactivateReport();
                CurrentEnvironment = null;
                Globals.MainRibbon.ShowDesignerPane(false, hwnd);
                Globals.MainRibbon.UpdateDesignerUI(hwnd);
            }
            else
            {
                Globals.MainRibbon.UpdateDesignerUI(hwnd);
            }
        }

        public override void Shutdown(int hwnd)
        {
            // Drops all EnvironmentChanged subscribers; the panes and the current manager are then
            // set directly, so no change event is raised here.
            EnvironmentChanged = null;
            ParametersPane = null;
            LayoutPane = null;
            MainPane = null;
            CurrentManager = null;

            base.Shutdown(hwnd);
            Globals.MainRibbon.UpdateDesignerUI(hwnd);
        }

        public override async Task ConfigureReport()
        {
            // Reconnects only when ConfigureReport(false) returns true.
            if (IsConnected && CurrentEnvironment != null && CurrentEnvironment.ReportPane.ConfigureReport(false))
            {
                await CurrentEnvironment.ReportPane.Connect(true);
            }
        }

        internal void SheetSelectionChange(Range target)
        {
            if (CurrentEnvironment == null || !CurrentEnvironment.IsInDesignMode) return;
            CurrentEnvironment.OnSheetSelectionChange(target);
        }

        internal void SheetChange(Range target)
        {
            if (CurrentEnvironment == null) return;
            // In run mode a sheet edit only flags the run pane as modified; in design mode the
            // changed range is forwarded.
            if (CurrentEnvironment.IsInRunMode)
            {
                CurrentEnvironment.RunPane.IsModified = true;
            }
            else if (CurrentEnvironment.IsInDesignMode)
            {
                CurrentEnvironment.OnSheetChange(target);
            }
        }

        internal void SheetActivate(object sheet)
        {
            if (CurrentEnvironment == null || !CurrentEnvironment.IsInDesignMode) return;
            CurrentEnvironment.OnActiveSheetChanged();
        }

        internal void OnBeforeSheetDelete(Worksheet sheet)
        {
            if (CurrentEnvironment == null || !CurrentEnvironment.IsInDesignMode) return;
            CurrentEnvironment.OnBeforeSheetDelete(sheet);
        }

        void OnEnvironmentChanged()
        {
            EnvironmentChanged?.Invoke(this, new EnvironmentChangedEventArgs() { Environment = CurrentEnvironment });
        }

        internal DesignEnvironment GetEnvironment(IExcelContext context)
        {
            return (DesignEnvironment)Managers[context];
        }

        /// <summary>
        /// Runs on each settings change; the history settings are saved whether or not a connection
        /// exists.
        /// </summary>
        private async void ReportSettings_SettingsChanged(object sender, EventArgs e)
        {
            if (IsConnected)
            {
                Globals.ThisAddIn.ShowTraceOutput(ReportingSettings.ShowTrace, ReportingSettings.ShowRQL, ReportingSettings.ShowSQL);
                var env = CurrentEnvironment;
                if (env != null && env.IsConnected)
                {
                    // The module tree is reloaded only when the environment's meta dictionary
                    // differs from the one the settings now give for its model.
                    if (env.GetMeta().Dictionary != ReportingSettings.GetDictionary(env.ReportModelId))
                    {
                        await env.ReportPane.RefreshModuleTree();
                    }
                    LayoutPane.UpdateUI();
                }
            }
            HistorySettings.Save();
        }
    }
}
