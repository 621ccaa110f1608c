/*
 * A bordered pane that stacks one MetaParameterGroup control per item group in a table panel.
 * Populate disposes the previous group controls, then creates a control for each group. It wires
 * each control's events, gives it the configuration context and populates it from the supplied
 * MetaInfo. Parameter changes from any group are re-raised from this pane.
 */
namespace WelraTro.ReportDesigner.Forms
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win;
    using Infragistics.Win.Misc;
    using WelraTro.Controls;
    using WelraTro.Controls.Report;
    using WelraTro.Reporting.Report.Definition;
    using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
    using WelraTro.Toolkit.Forms;
    using WelraTro.Controls.Configuration;

    public class MetaParameterPane : UserControl
    {
        private MetaParameterItemGroupCollection _groups;
        private IContainer components;
        private TableLayoutPanelEx m_contentPanel;
        private UltraGroupBox ultraGroupBox1;

        public MetaParameterPane()
        {
            LookupStyle = LookupDialogStyles.Standard;
            InitializeComponent();

            // remove any existing rows
            m_contentPanel.RowCount = 0;
            m_contentPanel.RowStyles.Clear();

            // Fixed space to deal with vertical scrollbar
            m_contentPanel.Padding = new System.Windows.Forms.Padding(0, 0, SystemInformation.VerticalScrollBarWidth, 0);
        }

        [DefaultValue(LookupDialogStyles.Standard)]
        public LookupDialogStyles LookupStyle { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GetLookup LookupInvoker { get; set; }

        public MetaParameterItemGroupCollection MetaParameterGroup
        {
            // The first read creates an empty collection, so iteration in Populate never meets
            // null.
            get => _groups ?? (_groups = new MetaParameterItemGroupCollection());
            set => _groups = value;
        }

        public event ParametersChangedEventHandler ParametersChanged;
        public event MetaParameterChangedEventHandler MetaParameterChanged;

        public void Populate(MetaInfo metaInfo, ConfigurationContext context)
        {
            m_contentPanel.SuspendLayout();

            RemoveControls();

            foreach (var group in MetaParameterGroup)
            {
                var ctl = AddControl(group);
                // The context is not used by the group's Populate, but the group's lookups read it
                // later through GetLookup.
                ctl.Context = context;
                ctl.Populate(metaInfo);
                // No cell is given, so the table panel places each group after the previous one.
                m_contentPanel.Controls.Add(ctl);
            }
            m_contentPanel.ResumeLayout();
        }

        private void RemoveControls()
        {
            // Disposing a control also removes it from its parent's collection. Walking from the
            // end keeps the indexes still to be visited valid.
            for (int i = m_contentPanel.Controls.Count - 1; i >= 0; i--)
            {
                m_contentPanel.Controls[i].Dispose();
            }
            m_contentPanel.Controls.Clear();
        }

        private MetaParameterGroup AddControl(MetaParameterItemGroup group)
        {
            // DefaultStyle is not passed on, so each group keeps the value set in its own
            // constructor.
            var groupCtl = new MetaParameterGroup
            {
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right,
                MetaParameterItemGroup = group,
                LookupStyle = LookupStyle,
                LookupInvoker = LookupInvoker
            };
            // The pane's current ParametersChanged handlers are copied in here. Handlers added
            // after Populate will not reach these groups until the next Populate.
            groupCtl.ParametersChanged += ParametersChanged;
            // Unlike ParametersChanged, this routes through a method that reads the pane's event
            // when raised, so later subscribers are still notified.
            groupCtl.MetaParameterChanged += OnMetaParameterChange;
            return groupCtl;
        }

        private void OnMetaParameterChange(object sender, MetaParameterChangedEventArgs args)
        {
            MetaParameterChanged?.Invoke(sender, args);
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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MetaParameterPane));
            ultraGroupBox1 = new UltraGroupBox();
            m_contentPanel = new TableLayoutPanelEx();
            ((ISupportInitialize)ultraGroupBox1).BeginInit();
            ultraGroupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // ultraGroupBox1
            // 
            ultraGroupBox1.BorderStyle = GroupBoxBorderStyle.RectangularSolid;
            ultraGroupBox1.CaptionAlignment = GroupBoxCaptionAlignment.Near;
            ultraGroupBox1.Controls.Add(m_contentPanel);
            resources.ApplyResources(ultraGroupBox1, "ultraGroupBox1");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForeColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            ultraGroupBox1.HeaderAppearance = appearance1;
            ultraGroupBox1.HeaderBorderStyle = UIElementBorderStyle.None;
            ultraGroupBox1.HeaderPosition = GroupBoxHeaderPosition.TopOnBorder;
            ultraGroupBox1.Name = "ultraGroupBox1";
            // 
            // m_contentPanel
            // 
            m_contentPanel.AllowDrop = true;
            resources.ApplyResources(m_contentPanel, "m_contentPanel");
            m_contentPanel.Name = "m_contentPanel";
            // 
            // MetaParameterPane
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ultraGroupBox1);
            DoubleBuffered = true;
            Name = "MetaParameterPane";
            ((ISupportInitialize)ultraGroupBox1).EndInit();
            ultraGroupBox1.ResumeLayout(false);
            ultraGroupBox1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
