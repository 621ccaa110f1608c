/*
 * A docked pane lists the current design environment's report parameters, one filter control each,
 * and lets the user add one by dropping a module attribute, and edit, delete or reorder them. It
 * follows the designer app: on each environment change it moves its ParametersChanged subscription
 * to the new environment and rebuilds the list. Drop and Edit both build a ParameterWizardContext
 * through GetParameterContext, show a ParameterWizard and write the result back into the
 * environment's definition. Reordering moves the parameter inside the definition's collection and
 * then rebuilds the list, so control order follows collection order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Controls;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Shared;
using WelraTro.ReportPlayer;
using static WelraTro.ReportPlayer.Logger;
using Infragistics.Win.UltraWinToolTip;

namespace WelraTro.ReportDesigner.Forms
{
    public class ParametersPane : DropPane
    {
        #region Fields
        /// <summary>
        /// Environment whose ParametersChanged this pane is subscribed to; null until the first
        /// EnvironmentChanged, and Populate, AddControl and the button handlers expect it to be
        /// set.
        /// </summary>
        DesignEnvironment _environment;
        /// <summary>
        /// While true, EnvironmentParametersChanged skips RefreshList; only Drop sets it, around
        /// its own update.
        /// </summary>
        bool _lockEvents;
        #endregion

        #region Public methods
        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersPane"/> class.
        /// </summary>
        public ParametersPane(int hwnd)
            : base(hwnd)
        {
            InitializeComponent();

            // Listen for environment changes
            Globals.GetDesignerApp(this.Hwnd).EnvironmentChanged += new EnvironmentChangedEventHandler(DesignerApp_EnvironmentChanged);
        }

        /// <summary>
        /// Builds the wizard context for one module attribute from the current environment of the
        /// designer window hwnd; Parameters is a separate collection filled from the definition's
        /// parameters.
        /// </summary>
        public static ParameterWizardContext GetParameterContext(ModuleInfo info, int hwnd)
        {
            var env = Globals.GetDesignerApp(hwnd).CurrentEnvironment;

            var wizardContext = new ParameterWizardContext();

            var parameters = new ParameterCollection();
            parameters.AddRange(env.Definition.Parameters);
            wizardContext.Parameters = parameters;
            wizardContext.ModuleInfo = info;
            wizardContext.DefaultName = Parameter.GetValidName(info.GetDisplayName());
            // The invoker chooses its result by context, checked in this order: the string "!"
            // yields the dimension's attributes; otherwise a DateTime attribute yields the current
            // time, a measure yields null, and anything else a lookup keyed by the context string
            // or, when context is null, by the attribute itself.
            wizardContext.DataManager = new LookupDataManager
                {
                    CacheKey = info.UniqueName,
                    Invoker = (context) =>
                        {
                            if ((context as string) == "!") // $dimension!
                                return env.GetDimensionAttributes(info.DimensionName);
                            else if (info.DataType == ModuleAttributeDataType.DateTime)
                                return DateTime.Now;
                            else if (info.IsMeasure) 
                                return null;
                            else
                                return context != null ? env.GetLookup((string)context) : env.GetLookup(info);
                        }
                };
            wizardContext.ModuleInfoProvider = env.GetMeta();

            // Period dimensions allow neither multi-selection nor an empty value; every other
            // attribute allows both.
            var isPeriodDimension = env.GetMeta().IsPeriodDimension(info);
            wizardContext.MultiSelection = !isPeriodDimension;
            wizardContext.AllowEmpty = !isPeriodDimension;

            return wizardContext;
        }
        #endregion

        #region Event handlers

        private void ParametersPane_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Populate adds nothing while the pane is disabled, so each Enabled change rebuilds the
        /// list to match the new state.
        /// </summary>
        private void ParametersPane_EnabledChanged(object sender, EventArgs e)
        {
            ReportingApp.LogEnter();

            RefreshList();
        }

        /// <summary>
        /// Detaches from the old environment before attaching to the new one, so only one
        /// environment's ParametersChanged reaches this pane; a null environment leaves the pane
        /// unsubscribed and the list not refreshed.
        /// </summary>
        void DesignerApp_EnvironmentChanged(object sender, EnvironmentChangedEventArgs e)
        {
            ReportingApp.LogEnter();

            if (_environment != null)
                _environment.ParametersChanged -= new EventHandler(EnvironmentParametersChanged);

            _environment = e.Environment;

            if (_environment != null)
            {
                _environment.ParametersChanged += new EventHandler(EnvironmentParametersChanged);
                RefreshList();
            }
        }

        void EnvironmentParametersChanged(object sender, EventArgs e)
        {
            if (_lockEvents)
                return;

            RefreshList();
        }

        /// <summary>
        /// Adds one control per definition parameter in collection order, then sets the arrow
        /// buttons; does nothing while disabled.
        /// </summary>
        protected override void Populate()
        {
            if (!this.Enabled)
                return;

            foreach (var pInfo in _environment.Definition.Parameters)
            {
                AddControl(pInfo);
            }

            RefreshArrows();
        }

        /// <summary>
        /// Up is disabled on the first control and down on the last; with three controls, index 0
        /// gets down only, 1 gets both, 2 gets up only. Every control in the content panel is cast
        /// to ParameterFilterControl.
        /// </summary>
        private void RefreshArrows()
        {
            var controlCount = _contentPanel.Controls.Count;
            for (var seq = 0; seq < controlCount; seq++)
            {
                var pfc = (ParameterFilterControl)_contentPanel.Controls[seq];
                pfc.UpButton.Enabled = (seq > 0);
                pfc.DownButton.Enabled = (seq < controlCount - 1);
            }
        }

        /// <summary>
        /// Tag holds the module info of the parameter's source attribute, or null when metadata
        /// does not find it, in which case the tooltip shows "&lt;invalid&gt;".
        /// </summary>
        void AddControl(Parameter pInfo)
        {
            var info = _environment.GetMeta().GetModuleInfo(pInfo.Source.Attribute);

            var ctl = new ParameterFilterControl(pInfo.Name)
            {
                Label = pInfo.Name,
                ToolTip = info != null ? info.GetDisplayName() : "<invalid>",
                Tag = info
            };
            // These handlers are detached again in Unload.
            ctl.UpButton.Click += new EventHandler(UpButton_Click);
            ctl.DownButton.Click += new EventHandler(DownButton_Click);

            base.AddControl(ctl);
        }

        /// <summary>
        /// The clicked button's parent is the control, whose Name is looked up in the definition's
        /// parameters to get the index to move; the whole list is then rebuilt.
        /// </summary>
        void UpButton_Click(object sender, EventArgs e)
        {
            var ctl = (ParameterFilterControl)((Infragistics.Win.Misc.UltraButton)sender).Parent;
            var index = _environment.Definition.Parameters.IndexOf(ctl.Name);
            ArrayUtils.MoveUp(_environment.Definition.Parameters, index);
            RefreshList();
        }

        /// <summary>
        /// Same lookup as UpButton_Click, moving the parameter one place down before rebuilding.
        /// </summary>
        void DownButton_Click(object sender, EventArgs e)
        {
            var ctl = (ParameterFilterControl)((Infragistics.Win.Misc.UltraButton)sender).Parent;
            var index = _environment.Definition.Parameters.IndexOf(ctl.Name);
            ArrayUtils.MoveDown(_environment.Definition.Parameters, index);
            RefreshList();
        }

        /// <summary>
        /// Removes the two click handlers added in AddControl so a discarded control keeps no
        /// reference to this pane.
        /// </summary>
        protected override void Unload(FilterControl ctl)
        {
            var pfc = (ParameterFilterControl)ctl;
            pfc.UpButton.Click -= new EventHandler(UpButton_Click);
            pfc.DownButton.Click -= new EventHandler(DownButton_Click);
        }

        /// <summary>
        /// On OK, _lockEvents is raised so parameter-change notifications during adding and
        /// refreshing do not rebuild the list while the new control is appended directly; Cancel
        /// changes nothing.
        /// </summary>
        protected override void Drop(ModuleInfo info)
        {
            var wizardContext = GetParameterContext(info, this.Hwnd);

            var wizard = new ParameterWizard(wizardContext);

            if (wizard.ShowDialog() == DialogResult.OK)
            {
                _lockEvents = true;
                var parameter = wizardContext.CurrentParameter;
                _environment.AddParameter(parameter, true, true);

                AddControl(parameter);

                RefreshArrows();
                _environment.RefreshParameters();

                _lockEvents = false;
            }
        }

        /// <summary>
        /// Returns true only when the wizard is confirmed; a null info shows an error and returns
        /// false.
        /// </summary>
        protected override bool Edit(ModuleInfo info, FilterControl ctl)
        {
            var edited = false;


            if (info == null)
                MsgBox.ErrorBox(_environment.ExcelContext.ExcelWindow, "This parameter is invalid.");
            else
            {
                var wizardContext = GetParameterContext(info, this.Hwnd);
                var wizard = new ParameterWizard(wizardContext);
                // The wizard edits a clone, so Cancel leaves the stored parameter untouched; on OK
                // a new Parameter built from the clone replaces the stored one.
                wizardContext.CurrentParameter = wizardContext.Parameters[ctl.Name].Clone();
                wizardContext.EditExisting = true;               

                // A parameter with a Loop attribute also gets that attribute's module info into
                // the context.
                if (!string.IsNullOrEmpty(wizardContext.CurrentParameter.Loop))
                    wizardContext.LoopModuleInfo = Env.GetMeta().GetModuleInfo(wizardContext.CurrentParameter.Loop);

                if (wizard.ShowDialog(_environment.ExcelContext.ExcelWindow) == DialogResult.OK)
                {
                    _environment.Definition.Parameters.Replace(new Parameter(wizardContext.CurrentParameter));

                    _environment.RefreshParameters();
                    edited = true;
                }
            }

            return edited;
        }

        /// <summary>
        /// A used parameter needs confirmation: Yes clears every use (filter conditions, mappings
        /// through their callbacks, meta-parameter formulas) and zeroes useCount so removal
        /// proceeds; No returns false and changes nothing. An unused parameter is removed without
        /// asking.
        /// </summary>
        protected override bool Delete(FilterControl ctl)
        {
            var info   = _environment.FindParameterUse(ctl.Name);
            var useCount = info.UseCount;
            if (useCount > 0)
            {
                if (MsgBox.QuestionBox(string.Format(WelraTro.Framework.Resources.DeleteParameterFromAll,
                                                     useCount,Environment.NewLine), 
                                      MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    foreach (var filterInfo in info.Filters)
                        RemoveParameterFromCondition(filterInfo);
                    foreach (var mapping in info.Mappings)
                        mapping();

                    foreach (var metaParameterItem in info.MetaParameters)
                        RemoveParameterFromMetaParameterCondition(metaParameterItem);

                    useCount = 0;
                }
            }

            // After removal the environment refreshes its parameters, raises definition changed
            // and re-runs selection change with the current sheet selection.
            if (useCount == 0)
            {
                _environment.Definition.Parameters.Remove(ctl.Name);

                _environment.RefreshParameters();
                _environment.OnDefinitionChanged();
                _environment.OnSheetSelectionChange(ExcelHelper.Default.Selection);
                RefreshArrows();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A period-function condition keeps its function, rebuilt from the first out value with
        /// null in place of the parameter; any other condition is cleared to null.
        /// </summary>
        void RemoveParameterFromCondition(ExpressionInfo info)
        {
            string a,b;
            info.Condition = ExpressionTokens.GetPeriodFunction(info.Condition, out a, out b) 
                            ? ExpressionTokens.GetPeriodFunctionToken(a, null) 
                            : null;
        }

        void RemoveParameterFromMetaParameterCondition(MetaParameterItem metaParameterItem)
        {
            metaParameterItem.Formula = null;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersPane));
            ((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // _ultraGroup
            //
            this._ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.Dotted;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            appearance2.ForeColor = global::System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this._ultraGroup.HeaderAppearance = appearance2;
            resources.ApplyResources(this._ultraGroup, "_ultraGroup");
            this._ultraGroup.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            // 
            // ParametersPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ParametersPane";
            this.Load += new System.EventHandler(this.ParametersPane_Load);
            this.EnabledChanged += new System.EventHandler(this.ParametersPane_EnabledChanged);
            ((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        #endregion Component Designer generated code
    }
}
