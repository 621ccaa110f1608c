/*
 * Edits the designer settings of one Excel window: Load copies the settings into the controls and
 * OnOK copies them back, so the settings change only in OnOK. The settings object is found through
 * Globals by the window handle passed to the base dialog. The create-group slider updates its
 * title and description text as it moves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Toolkit;

namespace WelraTro.ReportDesigner.Forms
{
    public class DesignerOptionsDialog : OptionsDialog
    {
        public DesignerOptionsDialog(int hwnd) : base(hwnd)
        {
            InitializeComponent();
        }

        private ReportDesignerApplication DesignerApp
        {
            get { return Globals.GetDesignerApp(Hwnd); }
        }

        private DesignerSettings DesignerSettings
        {
            get { return DesignerApp.DesignerSettings; }
        }

        private WelraTro.ReportPlayer.HistorySettings HistorySettings
        {
            get { return DesignerApp.HistorySettings; }
        }

        private void DesignerOptionsDialog_Load(object sender, EventArgs e)
        {
            // Returning early in the forms designer keeps the designer from reaching the Globals
            // lookup behind DesignerSettings.
            if (WelraTro.Toolkit.Forms.UIHelper.IsDesignMode(this)) return;

            // remove confusing "Misc" tab
            _tabControl.TabPages.Remove(_tabMisc);

            _runMode.Checked = DesignerSettings.OpenInRunMode;
            _showTooltips.Checked = DesignerSettings.ShowModulesTooltips;
            _insertHeaders.Checked = DesignerSettings.AutoHeaders;
            // The slider holds the option negated: option 2 is shown at -2, and OnOK and
            // UpdateCreateGroupOption use Math.Abs to get 2 back.
            _createGroupOption.Value = -(int) DesignerSettings.CreateGroupOption;
            _excel2003.Checked = DesignerSettings.Excel2003Compatibility;
            _autoParameters.Checked = DesignerSettings.AutoParameters;
            UpdateCreateGroupOption();

            _licensedTo.Text = HistorySettings.CurrentUserDisplayName;
            _licensedCompany.Text = HistorySettings.CurrentTenant;
        }

        /// <summary>
        /// Returns true unconditionally; no control value is validated before it is written.
        /// </summary>
        protected override bool OnOK()
        {
            DesignerSettings.OpenInRunMode = _runMode.Checked;
            DesignerSettings.ShowModulesTooltips = _showTooltips.Checked;
            DesignerSettings.AutoHeaders = _insertHeaders.Checked;
            DesignerSettings.CreateGroupOption = (CreateGroupOption) Math.Abs(_createGroupOption.Value);
            DesignerSettings.AutoParameters = _autoParameters.Checked;
            DesignerSettings.Excel2003Compatibility = _excel2003.Checked;

            return true;
        }

        #region Create Group Option

        private void CreateGroupOption_Scroll(object sender, EventArgs e)
        {
            UpdateCreateGroupOption();
        }

        /// <summary>
        /// The title comes from the value used as an index into the pipe-separated
        /// CreateGroupOptions text, falling back to "&lt;text missing&gt;" when the list is too
        /// short. The details come from the resource named CreateGroup plus the enum name; a value
        /// with no enum name gives its digits, for example CreateGroup7.
        /// </summary>
        private void UpdateCreateGroupOption()
        {
            var value = Math.Abs(_createGroupOption.Value);
            var option = (CreateGroupOption) value;
            var texts = WelraTro.Framework.Resources.CreateGroupOptions.Split('|');
            _createGroupTitle.Text = (value < texts.Length) ? texts[value] : "<text missing>";
            _createGroupDetails.Text = WelraTro.Framework.Resources.ResourceManager.GetString("CreateGroup" + option.ToString(), WelraTro.Framework.Resources.Culture);
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignerOptionsDialog));
            ((System.ComponentModel.ISupportInitialize) (_createGroupOption)).BeginInit();
            _tabApp.SuspendLayout();
            _tabMisc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (_timeout)).BeginInit();
            _tabDesigner.SuspendLayout();
            _tabControl.SuspendLayout();
            groupBox6.SuspendLayout();
            groupBox8.SuspendLayout();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // _createGroupOption
            // 
            _createGroupOption.Scroll += CreateGroupOption_Scroll;
            // 
            // DesignerOptionsDialog
            // 
            resources.ApplyResources(this, "$this");
            Name = "DesignerOptionsDialog";
            Load += DesignerOptionsDialog_Load;
            ((System.ComponentModel.ISupportInitialize) (_createGroupOption)).EndInit();
            _tabApp.ResumeLayout(false);
            _tabMisc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (_timeout)).EndInit();
            _tabDesigner.ResumeLayout(false);
            _tabDesigner.PerformLayout();
            _tabControl.ResumeLayout(false);
            groupBox6.ResumeLayout(false);
            groupBox6.PerformLayout();
            groupBox8.ResumeLayout(false);
            groupBox8.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
