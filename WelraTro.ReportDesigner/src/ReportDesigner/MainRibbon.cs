/*
 * Drives the designer's Excel ribbon tab. MainRibbon_Load sets the tab label and tips when the
 * ribbon loads, and one of the InitAs methods then puts the ribbon into a failed, automation,
 * passive or designer state. UpdateDesignerUI recomputes every enabled and checked flag from the
 * designer add-in tied to a window handle. The Show methods keep a task pane, its pane's Enabled
 * flag and the matching toggle in step. Click handlers find the add-in from the active Excel
 * window's Hwnd, and most run their work through FailSafeMethod or FailSafeMethodAsync.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using WelraTro.Framework;
using WelraTro.ReportPlayer;
using static WelraTro.ReportPlayer.Logger;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace WelraTro.ReportDesigner
{
    public partial class MainRibbon
    {
        /// <summary>
        /// The tab label comes from the "RibbonTitle" setting. Its default is upper case only when
        /// Application.Version has major 15, so "16.0" gives "WelraTro Reporting". Tips pass
        /// through Settings.OEMReplace, and Loading shows the loader image until an InitAs method
        /// changes it.
        /// </summary>
        private void MainRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            Version appVersion = new Version(Globals.ThisAddIn.Application.Version);
            SOLRODORTab.Label = Settings.GetSetting("RibbonTitle", appVersion.Major == 15 ? "WELRATRO REPORTING" : "WelraTro Reporting");
            Connect.ScreenTip = Settings.OEMReplace(Connect.ScreenTip);
            Options.ScreenTip = Settings.OEMReplace(Options.ScreenTip);
            Options.SuperTip = Settings.OEMReplace(Options.SuperTip);
            Loading.Image = Resources.loader_small;
        }

        /// <summary>
        /// Clears the spinner and disables the Loading button, so it stays on the ribbon as a
        /// status text that cannot be clicked.
        /// </summary>
        public void InitAsFailed()
        {
            Loading.Image = null;
            Loading.Label = Settings.OEMReplace(Resources.AddInInitFailed);
            Loading.ScreenTip = Settings.OEMReplace(Resources.AddInVerifyInstallation);
            Loading.Enabled = false;
        }

        /// <summary>
        /// Has the same shape as InitAsFailed, but only the tip, not the label, goes through
        /// OEMReplace.
        /// </summary>
        public void InitAsAutomation()
        {
            Loading.Image = null;
            Loading.Label = Resources.AddInAutomation;
            Loading.ScreenTip = Settings.OEMReplace(Resources.AddInAutomationMode);
            Loading.Enabled = false;
        }

        /// <summary>
        /// Hides the loading indicator and shows Connect, so the user can start the connection by
        /// hand.
        /// </summary>
        public void InitAsPassive()
        {
            Loading.Visible = false;
            Connect.Visible = true;
        }

        /// <summary>
        /// Hides the whole init group and shows the working groups. HelpGroup is not changed here.
        /// </summary>
        public void InitAsDesigner()
        {
            InitGroup.Visible = false;
            ReportGroup.Visible = true;
            ConfigGroup.Visible = true;
            DesignGroup.Visible = true;
            ViewGroup.Visible = true;
        }

        /// <summary>
        /// Shows the wait cursor while Connect(true) runs. Connect then stays visible only if the
        /// add-in is still not connected, so the user can try again.
        /// </summary>
        private void Connect_Click(object sender, RibbonControlEventArgs e)
        {
            Globals.ThisAddIn.SetApplicationCursor(XlMousePointer.xlWait);
            Globals.ThisAddIn.Connect(true);

            Connect.Visible = !Globals.ThisAddIn.IsConnected;

            Globals.ThisAddIn.SetApplicationCursor(XlMousePointer.xlDefault);
        }

        /// <summary>
        /// Every flag follows from three states: connected, loaded (an environment exists) and
        /// inDesignMode (both, plus IsInDesignMode). For example, a connected add-in with no
        /// environment leaves only OpenHelpButton enabled, though the pane toggles can still show
        /// as checked when their panes are visible.
        /// </summary>
        public void UpdateDesignerUI(int hwnd)
        {
            Logger.ReportingApp.LogVerbose($"Entered. Hwnd: {hwnd}");
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(hwnd);
            DesignEnvironment environment = designerAddIn.DesignerApp.CurrentEnvironment;

            bool connected = designerAddIn.DesignerApp.IsConnected;
            bool loaded = environment != null;
            // The && order matters: environment is read only after loaded has shown it is not
            // null.
            bool inDesignMode = connected && loaded && environment.IsInDesignMode;

            Configuration.Enabled = inDesignMode;
            Properties.Enabled = loaded && inDesignMode;
            Properties.Enabled = loaded;

            UploadReport.Enabled = inDesignMode;

            ToggleLayout.Checked = connected && designerAddIn.LayoutTaskPane.Visible;
            ToggleParameters.Checked = connected && designerAddIn.ParametersTaskPane.Visible;
            ToggleDesigner.Checked = connected && designerAddIn.DesignerTaskPane.Visible;

            ToggleDesigner.Enabled = loaded;
            ToggleLayout.Enabled = inDesignMode;
            ToggleParameters.Enabled = inDesignMode;

            ToggleAutoParameter.Enabled = inDesignMode;
            ToggleAutoParameter.Checked = inDesignMode && designerAddIn.DesignerApp.DesignerSettings.AutoParameters;

            ToggleSelections.Enabled = inDesignMode;
            // inDesignMode is false whenever environment is null, so the short-circuit keeps
            // ActiveSheetMapping from being read on a missing environment.
            ToggleSelections.Checked = inDesignMode && environment.ActiveSheetMapping.SelectionCommentsVisible;

            OpenHelpButton.Enabled = connected;
        }

        /// <summary>
        /// Visible is set only when it differs, while the pane's Enabled and the toggle's Checked
        /// are always set. A call from code therefore still syncs the ribbon button.
        /// </summary>
        public void ShowParametersPane(bool show, int hwnd)
        {
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(hwnd);

            if (designerAddIn.ParametersTaskPane.Visible != show)
            {
                designerAddIn.ParametersTaskPane.Visible = show;
            }

            designerAddIn.DesignerApp.ParametersPane.Enabled = show;
            ToggleParameters.Checked = show;
        }

        public void ShowLayoutPane(bool show, int hwnd)
        {
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(hwnd);

            if (designerAddIn.LayoutTaskPane.Visible != show)
            {
                designerAddIn.LayoutTaskPane.Visible = show;
            }

            designerAddIn.DesignerApp.LayoutPane.Enabled = show;
            ToggleLayout.Checked = show;
        }

        public void ShowDesignerPane(bool show, int hwnd)
        {
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(hwnd);

            if (designerAddIn.DesignerTaskPane.Visible != show)
            {
                designerAddIn.DesignerTaskPane.Visible = show;
            }

            designerAddIn.DesignerApp.MainPane.Enabled = show;
            ToggleDesigner.Checked = show;
        }

        /// <summary>
        /// Screen updating is turned off while the loop runs and is restored in finally, even if a
        /// sheet throws. Only the mappings whose state differs from show are changed.
        /// </summary>
        public void ShowSelectionComments(bool show, int hwnd)
        {
            DesignEnvironment environment = Globals.GetDesignerApp(hwnd).CurrentEnvironment;
            Globals.ThisAddIn.SetApplicationScreenUpdating(false);
            try
            {
                foreach (Mapping.SheetMapping sheetMapping in environment.SheetMappings)
                {
                    if (sheetMapping.SelectionCommentsVisible != show)
                    {
                        sheetMapping.ShowSelectionComments(show);
                    }
                }

                ToggleSelections.Checked = show;
            }
            finally
            {
                Globals.ThisAddIn.SetApplicationScreenUpdating(true);
            }
        }

        /// <summary>
        /// Each handler uses Application.Hwnd to pick the add-in for the Excel window that is
        /// currently active.
        /// </summary>
        private void UploadReport_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(Globals.ThisAddIn.Application.Hwnd);
            designerAddIn.FailSafeMethod(() => designerAddIn.UploadReport());
        }

        /// <summary>
        /// Is async void because it is an event handler. The awaited FailSafeMethodAsync runs
        /// ConfigureReport.
        /// </summary>
        private async void Configuration_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(Globals.ThisAddIn.Application.Hwnd);
            await designerAddIn.FailSafeMethodAsync(async () => await designerAddIn.DesignerApp.ConfigureReport());
        }

        private void Properties_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(Globals.ThisAddIn.Application.Hwnd);
            designerAddIn.FailSafeMethod(() =>
            {
                // The dialog gets the current definition's Header. On OK the workbook is marked
                // unsaved, so Excel asks to save on close.
                Forms.ReportPropertiesDialog dialog = new Forms.ReportPropertiesDialog(designerAddIn.DesignerApp.CurrentEnvironment.Definition.Header);
                if (dialog.ShowDialog(designerAddIn.ExcelWindow) == DialogResult.OK)
                {
                    ((Workbook)designerAddIn.DesignerApp.CurrentManager.ExcelContext.Workbook).Saved = false;
                }
            });
        }

        private void OtherOptions_Click(object sender, RibbonControlEventArgs e)
        {

            Logger.ReportingApp.LogEnter();
            int hwnd = Globals.ThisAddIn.Application.Hwnd;
            DesignerAddIn designerAddIn = Globals.GetDesignerAddIn(hwnd);
            designerAddIn.FailSafeMethod(() =>
            {
                // After OK, settings listeners are notified first, and then the ribbon state is
                // recomputed for the same window.
                Forms.DesignerOptionsDialog dialog = new Forms.DesignerOptionsDialog(hwnd);
                if (dialog.ShowDialog(designerAddIn.ExcelWindow) == DialogResult.OK)
                {
                    designerAddIn.DesignerApp.ReportingSettings.NotifyChange();
                    UpdateDesignerUI(hwnd);
                }
            });
        }

        /// <summary>
        /// By the time Click fires, the toggle's Checked already holds the new state, so it is
        /// passed on as the wanted visibility.
        /// </summary>
        private void ToggleDesigner_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            int hwnd = Globals.ThisAddIn.Application.Hwnd;
            Globals.GetDesignerAddIn(hwnd).FailSafeMethod(() => ShowDesignerPane(ToggleDesigner.Checked, hwnd));
        }

        private void ToggleLayout_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            int hwnd = Globals.ThisAddIn.Application.Hwnd;
            Globals.GetDesignerAddIn(hwnd).FailSafeMethod(() => ShowLayoutPane(ToggleLayout.Checked, hwnd));
        }

        private void ToggleParameters_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            int hwnd = Globals.ThisAddIn.Application.Hwnd;
            Globals.GetDesignerAddIn(hwnd).FailSafeMethod(() => ShowParametersPane(ToggleParameters.Checked, hwnd));
        }

        /// <summary>
        /// Writes the setting directly, without a FailSafeMethod wrapper.
        /// </summary>
        private void ToggleAutoParameter_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            ReportDesignerApplication designerApp = Globals.GetDesignerApp(Globals.ThisAddIn.Application.Hwnd);
            designerApp.DesignerSettings.AutoParameters = ToggleAutoParameter.Checked;
        }

        private void ViewSelections_Click(object sender, RibbonControlEventArgs e)
        {
            Logger.ReportingApp.LogEnter();
            int hwnd = Globals.ThisAddIn.Application.Hwnd;
            Globals.GetDesignerAddIn(hwnd).FailSafeMethod(() => ShowSelectionComments(ToggleSelections.Checked, hwnd));
        }

        /// <summary>
        /// Hands HelpUrl to the shell through Process.Start, which opens it with the default
        /// handler.
        /// </summary>
        private void OpenHelpButton_Click(object sender, RibbonControlEventArgs e)
        {
            Process.Start(Globals.GetDesignerApp(Globals.ThisAddIn.Application.Hwnd).HelpUrl);
        }
    }
}
