/*
 * A user control that shows one MetaParameterItemGroup inside a collapsible group box, with two
 * table rows for each parameter: a description label, then an editor. Populate fills each item's
 * display name, lookup attribute and description from the MetaInfo entry that matches its
 * dimension and name, then builds the rows. Clicking an editor's formula button opens a
 * LookupDialog. The dialog's data comes through LookupDataManager, which calls GetLookup. That
 * method reads Context when LookupInvoker returns nothing, so Context must be set before a lookup
 * opens. An accepted dialog writes its expression back and raises MetaParameterChanged.
 */
namespace WelraTro.ReportDesigner.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinEditors;
    using WelraTro.Controls;
    using WelraTro.Controls.Configuration;
    using WelraTro.Controls.Report;
    using WelraTro.Reporting;
    using WelraTro.Reporting.Report.Definition;
    using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
    using WelraTro.Toolkit.Forms;

    public class MetaParameterGroup : UserControl
    {
        private MetaParameterItemGroup _group;
        private readonly LookupDataManager _dataManager;
        private IContainer components;
        private TableLayoutPanelEx m_contentPanel;
        private UltraExpandableGroupBox m_ultraGroup;

        public MetaParameterGroup()
        {
            LookupStyle = LookupDialogStyles.Hierarchy;
            DefaultStyle = LookupDialogStyles.Multi;
            InitializeComponent();
            // The manager receives GetLookup as its callback, so each lookup passes through the
            // invoker and fallback logic below.
            _dataManager = new LookupDataManager(GetLookup);

            // remove any existing rows
            m_contentPanel.RowCount = 0;
            // Designer rows are dropped, so AddControl's row indexes start from zero.
            m_contentPanel.RowStyles.Clear();
        }

        public MetaParameterItemGroup MetaParameterItemGroup
        {
            // The first read creates an empty group, so the getter never returns null.
            get => _group ?? (_group = new MetaParameterItemGroup());
            set => _group = value;
        }

        [DefaultValue(LookupDialogStyles.Hierarchy)]
        public LookupDialogStyles LookupStyle { get; set; }

        [DefaultValue(LookupDialogStyles.Hierarchy)]
        public LookupDialogStyles DefaultStyle { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConfigurationContext Context { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GetLookup LookupInvoker { get; set; }

        /// <summary>
        /// This is fetched anew on each access from Context, so it reflects Context's current
        /// DataSource.
        /// </summary>
        private MetaInfo MetaInfo => Context.MetaInfoService.GetMetaInfo(Context.DataSource);

        public event ParametersChangedEventHandler ParametersChanged;
        public event MetaParameterChangedEventHandler MetaParameterChanged;

        public void Populate(MetaInfo metaInfo)
        {
            m_contentPanel.SuspendLayout();

            // set heading
            var moduleInfo = metaInfo.GetModuleInfo(_group.DimensionName);
            // Populate reads _group directly, so MetaParameterItemGroup must have been assigned
            // first. With no module info, the raw dimension name becomes the heading.
            m_ultraGroup.Text = moduleInfo?.DisplayName ?? _group.DimensionName;

            // clear out control contentPanel
            RemoveAllControls();

            var row = 0;
            foreach (var parameter in MetaParameterItemGroup.Parameters)
            {
                // The match needs both the group's dimension and the parameter name. With no
                // match, metaParameter is null and each fallback below applies.
                var metaParameter = metaInfo.MetaParameterInfoList.FirstOrDefault(MatchByName(parameter.Name));

                // A display name already set survives repopulation. Otherwise DisplayText is used,
                // then the bare Name.
                if (parameter.DisplayName == null)
                    parameter.DisplayName = metaParameter?.DisplayText ?? parameter.Name;

                // This is overwritten on every call, becoming null when no entry matches.
                parameter.LookupAttribute = metaParameter?.Attribute;

                // The existing description is kept only when the matched entry has no Prompt.
                parameter.Description = metaParameter?.Prompt ?? parameter.Description;

                AddControl(parameter, row);

                // Each parameter uses two rows, so the third parameter gets rows 4 (label) and 5
                // (editor).
                row = row + 2;
            }

            Size = m_ultraGroup.PreferredSize;

            m_contentPanel.ResumeLayout();
        }

        private Func<MetaParameterInfo, bool> MatchByName(string parameterName)
        {
            return p => p.DimensionName == _group.DimensionName && p.ParameterName == parameterName;
        }

        private void m_ultraGroup_ExpandedStateChanged(object sender, EventArgs e)
        {
            // When expanded, the control grows to the group's preferred size. When collapsed, it
            // shrinks to the box's current size.
            Size = m_ultraGroup.Expanded ? m_ultraGroup.PreferredSize : m_ultraGroup.Size;
        }

        private void AddControl(MetaParameterItem parameter, int row)
        {
            // show parameter description as a label
            Label label = new Label { Dock = DockStyle.Fill, Size = new Size(313, 40), TextAlign = ContentAlignment.MiddleLeft };
            label.Text = parameter.Description;

            // show parameter textbox
            MetaParameterControl textbox = new MetaParameterControl(_group.DimensionName, parameter) { Dock = DockStyle.Fill };
            // The handler finds the parameter control through the sender's Parent. This relies on
            // l_formula being a direct child of MetaParameterControl.
            textbox.l_formula.EditorButtonClick += Formula_EditorButtonClick;

            // add to table row
            m_contentPanel.Controls.Add(label, 1, row);
            m_contentPanel.Controls.Add(textbox, 1, row + 1);

            Size = m_ultraGroup.PreferredSize;
        }

        private void Formula_EditorButtonClick(object sender, EditorButtonEventArgs e)
        {
            UIHelper.FailSafeMethod(() =>
            {
                var textbox = (MetaParameterControl)((Control)sender).Parent;

                ShowLookup(textbox);
            });
        }

        private void ShowLookup(MetaParameterControl ctl)
        {
            var dialog = new LookupDialog(_dataManager, ctl.l_formula.Text) { DialogStyle = LookupStyle, DefaultStyle = DefaultStyle, LookupContext = ctl.LookupAttribute };
            // This attaches the handlers subscribed at this moment. Subscribers added to this
            // control later will not receive this dialog's changes.
            dialog.ParametersChanged += ParametersChanged;

            // The key is set before ShowDialog, so it holds this parameter's attribute for the
            // whole modal session.
            _dataManager.CacheKey = ctl.LookupAttribute;
            // The text is written back and the event raised only on OK. Any other result leaves
            // the formula untouched.
            if (DialogResult.OK == dialog.ShowDialog(this))
            {
                ctl.l_formula.Text = dialog.Expression;
                // The sender is the individual parameter control, not this group.
                MetaParameterChanged?.Invoke(ctl, new MetaParameterChangedEventArgs());
            }
        }

        private void RemoveAllControls()
        {
            m_contentPanel.Controls.Clear();
        }

        /// <summary>
        /// LookupInvoker is tried first. When it yields null and the context is a string, that
        /// attribute's module info decides the result. With no module info, the service lookup is
        /// used. A DateTime attribute returns the current time. A non-measure uses the service
        /// lookup, and a measure returns null. A non-string context with no invoker result also
        /// returns null.
        /// </summary>
        internal object GetLookup(object context)
        {
            object obj = null;
            if (LookupInvoker != null) obj = LookupInvoker(context);

            if (obj == null)
            {
                if (context is string attribute)
                {
                    var attr = MetaInfo.GetModuleInfo(attribute);
                    if (attr == null)
                        return Context.MetaInfoService.GetLookup(attribute);
                    if (attr.DataType == ModuleAttributeDataType.DateTime)
                        return DateTime.Now;
                    if (!attr.IsMeasure)
                        return Context.MetaInfoService.GetLookup(attribute);
                    return null;
                }
            }

            return obj;
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MetaParameterGroup));
            m_contentPanel = new TableLayoutPanelEx();
            m_ultraGroup = new UltraExpandableGroupBox();
            UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1 = new UltraExpandableGroupBoxPanel();
            ultraExpandableGroupBoxPanel1.SuspendLayout();
            ((ISupportInitialize)m_ultraGroup).BeginInit();
            m_ultraGroup.SuspendLayout();
            SuspendLayout();
            // 
            // ultraExpandableGroupBoxPanel1
            // 
            ultraExpandableGroupBoxPanel1.Controls.Add(m_contentPanel);
            resources.ApplyResources(ultraExpandableGroupBoxPanel1, "ultraExpandableGroupBoxPanel1");
            ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
            // 
            // m_contentPanel
            // 
            resources.ApplyResources(m_contentPanel, "m_contentPanel");
            m_contentPanel.Name = "m_contentPanel";
            // 
            // m_ultraGroup
            // 
            m_ultraGroup.BorderStyle = GroupBoxBorderStyle.None;
            m_ultraGroup.Controls.Add(ultraExpandableGroupBoxPanel1);
            resources.ApplyResources(m_ultraGroup, "m_ultraGroup");
            m_ultraGroup.ExpandedSize = new Size(261, 59);
            m_ultraGroup.HeaderClickAction = GroupBoxHeaderClickAction.ToggleExpansion;
            m_ultraGroup.Name = "m_ultraGroup";
            m_ultraGroup.UseAppStyling = false;
            m_ultraGroup.ExpandedStateChanged += new EventHandler(m_ultraGroup_ExpandedStateChanged);
            // 
            // MetaParameterGroup
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_ultraGroup);
            DoubleBuffered = true;
            Name = "MetaParameterGroup";
            ultraExpandableGroupBoxPanel1.ResumeLayout(false);
            ultraExpandableGroupBoxPanel1.PerformLayout();
            ((ISupportInitialize)m_ultraGroup).EndInit();
            m_ultraGroup.ResumeLayout(false);
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// These arguments carry no data; handlers read the changed value from the sender.
    /// </summary>
    public class MetaParameterChangedEventArgs : EventArgs
    {
    }
}
