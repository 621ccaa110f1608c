/*
 * A Windows Forms dialog in which the user builds a lookup expression on one of up to three tabs:
 * a value list, a parameter reference or a drill source. Its result is the text of whichever tab
 * is selected. The constructor gives one data manager to all three child controls and keeps the
 * initial expression. On Load, tabs missing from DialogStyle are removed, a first tab is chosen
 * from the form of the expression, and that page is filled. Later tab switches fill each page on
 * its first visit through the Selecting event, and the _populatedTab flags record which pages are
 * done.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// Form with list, parameter and drill-to tabs. Each tab's content is loaded only the first
    /// time that tab is shown.
    /// </summary>
    public class LookupDialog : Form
    {
        /// <summary>
        /// Flags of the tabs already loaded. Each flag is set only after its refresh returns, so a
        /// refresh that throws is tried again on the next visit.
        /// </summary>
        private LookupDialogStyles _populatedTab;
        /// <summary>
        /// Holds the expression the dialog opens with. GetInitialType reads it to choose the first
        /// tab, SelectInitialTab passes it to that tab's control, and the Expression setter
        /// replaces it.
        /// </summary>
        private string _initialExpression;

        private IContainer components;
        private LookupControl m_lookup;
        private Panel m_commandPanel;
        private Button m_cancel;
        private Button m_ok;
        private TabControl m_tabControl;
        private TabPage m_tabPageList;
        private Panel panel1;
        private ComboBox m_treeList;
        private Panel panel2;
        private TabPage m_tabPageParameter;
        private LookupParameterControl m_parameter;
        private TabPage m_tabPageDrillTo;
        private LookupDrillToControl m_drillTo;

        /// <summary>
        /// Chains to the two-argument constructor with a null initial expression.
        /// </summary>
        public LookupDialog(ILookupDataManager dataManager)
            : this(dataManager, null)
        {
        }

        /// <summary>
        /// Read only in Load, so changing it after the form is shown removes no tab. The default
        /// keeps only the list tab.
        /// </summary>
        public LookupDialogStyles DialogStyle { get; set; } = LookupDialogStyles.List;

        /// <summary>
        /// Passed to the list control's RefreshList when the list page is first filled.
        /// </summary>
        public bool EnableCaching { get; set; } = true;

        /// <summary>
        /// Subscriptions go straight to the parameter control's event, so the dialog keeps no
        /// handler list of its own.
        /// </summary>
        public event ParametersChangedEventHandler ParametersChanged
        {
            add { m_parameter.ParametersChanged += value; }
            remove { m_parameter.ParametersChanged -= value; }
        }

        public LookupDialog(ILookupDataManager dataManager, string expression)
        {
            InitializeComponent();

            // Accepting a value inside the list control closes the dialog with OK, just as the OK
            // button does.
            m_lookup.AcceptLookup += (a, c) =>
            {
                DialogResult = DialogResult.OK;
            };

            // The same data manager instance serves all three tabs.
            m_lookup.DataManager = dataManager;
            m_parameter.DataManager = dataManager;
            m_drillTo.DataManager = dataManager;

            _initialExpression = expression;
            // This is only the fallback tab. Setting DefaultStyle after construction but before
            // Load still changes which tab opens.
            DefaultStyle = LookupDialogStyles.List;
        }

        public LookupDialogStyles DefaultStyle { get; set; }

        /// <summary>
        /// Copied to the list control in Load.
        /// </summary>
        public bool IsPeriod { get; set; }

        /// <summary>
        /// Kept on the list control. The parameter and drill-to pages read it back from here, cast
        /// to string, when they are first filled.
        /// </summary>
        public object LookupContext
        {
            get { return m_lookup.LookupContext; }
            set { m_lookup.LookupContext = value; }
        }

        public string Expression
        {
            get
            {
                // The result comes from whichever tab is selected. If the selected tab matches
                // none of the three, the result is null.
                if (m_tabControl.SelectedTab == m_tabPageList)
                    return m_lookup.Expression;
                if (m_tabControl.SelectedTab == m_tabPageParameter)
                    return m_parameter.Expression;
                if (m_tabControl.SelectedTab == m_tabPageDrillTo)
                    return m_drillTo.Expression;
                return null;
            }
            set
            {
                // Replacing the initial expression as well means a value set before Load still
                // takes part in choosing the first tab.
                _initialExpression = value;
                m_lookup.Expression = value;
                m_parameter.Expression = value;
            }
        }

        /// <summary>
        /// An alias of Expression, so it too depends on the selected tab.
        /// </summary>
        public string Selection
        {
            get { return Expression; }
        }

        public string ValueColumn
        {
            get { return m_lookup.ValueColumn; }
            set { m_lookup.ValueColumn = value; }
        }

        public bool MultiSelection
        {
            get { return m_lookup.MultiSelection; }
            set { m_lookup.MultiSelection = value; }
        }

        private bool ShowList
        {
            get { return DialogStyle.HasFlag(LookupDialogStyles.List); }
        }

        private bool ShowParameters
        {
            get { return DialogStyle.HasFlag(LookupDialogStyles.Parameters); }
        }

        private bool ShowDrillTo
        {
            get { return DialogStyle.HasFlag(LookupDialogStyles.DrillTo); }
        }

        private void LookupDialog_Load(object sender, EventArgs e)
        {
            // Tabs are removed before SelectInitialTab runs, so the initial choice works on the
            // tabs that remain.
            if (!ShowList)
                m_tabControl.TabPages.Remove(m_tabPageList);

            if (!ShowParameters)
                m_tabControl.TabPages.Remove(m_tabPageParameter);

            if (!ShowDrillTo)
                m_tabControl.TabPages.Remove(m_tabPageDrillTo);

            SelectInitialTab();
            m_lookup.IsPeriod = IsPeriod;
        }

        private void LookupDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both buttons are disabled and any pending list load is cancelled, so no second close
            // can start while the dialog shuts.
            Cursor = Cursors.WaitCursor;

            m_cancel.Enabled = false;
            m_ok.Enabled = false;
            m_lookup.Cancel();

            Cursor = Cursors.Default;
        }

        private void m_tabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Selecting fires before the page is shown, so the page is filled before the user sees
            // it.
            PopulatePage(e.TabPage);
        }

        private void m_treeList_SelectedValueChanged(object sender, EventArgs e)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A parameter reference takes priority over a drill source, each only when its tab is
        /// shown. Without either, DefaultStyle is masked by DialogStyle.
        /// </summary>
        private LookupDialogStyles GetInitialType()
        {
            // Example: with DialogStyle List|Parameters and an expression that names a parameter,
            // this returns Parameters. With DialogStyle List alone, both tests are skipped and the
            // result is List & List, which is List.
            if (ShowParameters && ExpressionTokens.GetParameterName(_initialExpression, false) != null)
            {
                return LookupDialogStyles.Parameters;
            }

            if (ShowDrillTo && ExpressionInfoExtensions.IsDrillSource(_initialExpression))
            {
                return LookupDialogStyles.DrillTo;
            }

            // Example: DefaultStyle List with DialogStyle Parameters|DrillTo gives 0. The switch
            // treats 0, and any value with several flags, as the list tab.
            return DefaultStyle & DialogStyle;
        }

        private void SelectInitialTab()
        {
            switch (GetInitialType())
            {
                case LookupDialogStyles.Parameters:
                    // Calling SelectTab raises Selecting, which loads this page.
                    m_parameter.Expression = _initialExpression;
                    m_tabControl.SelectTab(m_tabPageParameter);
                    break;
                case LookupDialogStyles.DrillTo:
                    m_drillTo.Expression = _initialExpression;
                    m_tabControl.SelectTab(m_tabPageDrillTo);
                    break;
                // This branch also handles List, 0 and combined flags. SelectTab is not called, so
                // the tab at index 0 stays selected, and that is the first tab left after Load
                // removed the others.
                default:
                    m_lookup.Expression = _initialExpression;
                    break;
            }
            // The first remaining tab is already selected at index 0, so Selecting does not fire
            // for it and the page has to be loaded here.
            PopulatePage(m_tabControl.SelectedTab);
        }

        /// <summary>
        /// Only the branch whose page matches runs, and a page already flagged is skipped. The
        /// second call that follows SelectTab therefore does nothing. A null page matches no
        /// branch.
        /// </summary>
        private void PopulatePage(TabPage page)
        {
            if (page == m_tabPageList && !_populatedTab.HasFlag(LookupDialogStyles.List))
            {
                RefreshList();
                _populatedTab |= LookupDialogStyles.List;
            }

            if (page == m_tabPageParameter && !_populatedTab.HasFlag(LookupDialogStyles.Parameters))
            {
                RefreshParameters();
                _populatedTab |= LookupDialogStyles.Parameters;
            }

            if (page == m_tabPageDrillTo && !_populatedTab.HasFlag(LookupDialogStyles.DrillTo))
            {
                RefreshDrillTo();
                _populatedTab |= LookupDialogStyles.DrillTo;
            }
        }

        private void RefreshList()
        {
            m_lookup.RefreshList(EnableCaching);
        }

        private void RefreshParameters()
        {
            // The cast requires LookupContext to be a string or null, otherwise it throws.
            m_parameter.Populate((string)LookupContext);
        }

        /// <summary>
        /// LookupContext serves as the unique name for the drill-source lookup, as it does for the
        /// parameter lookup.
        /// </summary>
        private void RefreshDrillTo()
        {
            m_drillTo.Populate((string)LookupContext);
        }

        /// <summary>
        /// Only the components container is disposed here. The base call disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, sizes and layout come from the resource file through ApplyResources. The Load,
        /// FormClosing and Selecting handlers are wired here. AcceptButton and CancelButton map
        /// Enter and Esc to OK and Cancel, whose DialogResult values close a modal dialog.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(LookupDialog));
            m_commandPanel = new Panel();
            m_cancel = new Button();
            m_ok = new Button();
            m_tabControl = new TabControl();
            m_tabPageList = new TabPage();
            m_lookup = new LookupControl();
            panel2 = new Panel();
            panel1 = new Panel();
            m_treeList = new ComboBox();
            m_tabPageParameter = new TabPage();
            m_parameter = new LookupParameterControl();
            m_tabPageDrillTo = new TabPage();
            m_drillTo = new LookupDrillToControl();
            var label2 = new Label();
            var toolTip = new ToolTip(components);
            m_commandPanel.SuspendLayout();
            m_tabControl.SuspendLayout();
            m_tabPageList.SuspendLayout();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            m_tabPageParameter.SuspendLayout();
            m_tabPageDrillTo.SuspendLayout();
            SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // toolTip
            // 
            toolTip.IsBalloon = true;
            // 
            // m_commandPanel
            // 
            m_commandPanel.Controls.Add(m_cancel);
            m_commandPanel.Controls.Add(m_ok);
            resources.ApplyResources(m_commandPanel, "m_commandPanel");
            m_commandPanel.Name = "m_commandPanel";
            // 
            // m_cancel
            // 
            resources.ApplyResources(m_cancel, "m_cancel");
            m_cancel.DialogResult = DialogResult.Cancel;
            m_cancel.Name = "m_cancel";
            m_cancel.UseVisualStyleBackColor = true;
            // 
            // m_ok
            // 
            resources.ApplyResources(m_ok, "m_ok");
            m_ok.DialogResult = DialogResult.OK;
            m_ok.Name = "m_ok";
            m_ok.UseVisualStyleBackColor = true;
            // 
            // m_tabControl
            // 
            resources.ApplyResources(m_tabControl, "m_tabControl");
            m_tabControl.Controls.Add(m_tabPageList);
            m_tabControl.Controls.Add(m_tabPageParameter);
            m_tabControl.Controls.Add(m_tabPageDrillTo);
            m_tabControl.Name = "m_tabControl";
            m_tabControl.SelectedIndex = 0;
            m_tabControl.Selecting += m_tabControl_Selecting;
            // 
            // m_tabPageList
            // 
            m_tabPageList.Controls.Add(m_lookup);
            resources.ApplyResources(m_tabPageList, "m_tabPageList");
            m_tabPageList.Name = "m_tabPageList";
            m_tabPageList.UseVisualStyleBackColor = true;
            // 
            // m_lookup
            // 
            m_lookup.DataManager = null;
            resources.ApplyResources(m_lookup, "m_lookup");
            m_lookup.Expression = "";
            m_lookup.FirstDisplayedRowIndex = -1;
            m_lookup.IsPeriod = false;
            m_lookup.LookupContext = null;
            m_lookup.MultiSelection = true;
            m_lookup.Name = "m_lookup";
            m_lookup.UseRanges = true;
            m_lookup.ValueColumn = null;
            // 
            // panel2
            // 
            panel2.BackColor = SystemColors.ControlDark;
            panel2.Controls.Add(panel1);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // panel1
            // 
            panel1.BackColor = SystemColors.GradientInactiveCaption;
            panel1.Controls.Add(label2);
            panel1.Controls.Add(m_treeList);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // m_treeList
            // 
            resources.ApplyResources(m_treeList, "m_treeList");
            m_treeList.DropDownStyle = ComboBoxStyle.DropDownList;
            m_treeList.FormattingEnabled = true;
            m_treeList.Name = "m_treeList";
            m_treeList.SelectedValueChanged += m_treeList_SelectedValueChanged;
            // 
            // m_tabPageParameter
            // 
            m_tabPageParameter.Controls.Add(m_parameter);
            resources.ApplyResources(m_tabPageParameter, "m_tabPageParameter");
            m_tabPageParameter.Name = "m_tabPageParameter";
            m_tabPageParameter.UseVisualStyleBackColor = true;
            // 
            // m_parameter
            // 
            m_parameter.DataManager = null;
            resources.ApplyResources(m_parameter, "m_parameter");
            m_parameter.Expression = "";
            m_parameter.Name = "m_parameter";
            // 
            // m_tabPageDrillTo
            // 
            m_tabPageDrillTo.Controls.Add(m_drillTo);
            resources.ApplyResources(m_tabPageDrillTo, "m_tabPageDrillTo");
            m_tabPageDrillTo.Name = "m_tabPageDrillTo";
            m_tabPageDrillTo.UseVisualStyleBackColor = true;
            // 
            // m_drillTo
            // 
            m_drillTo.DataManager = null;
            resources.ApplyResources(m_drillTo, "m_drillTo");
            m_drillTo.Expression = "";
            m_drillTo.Name = "m_drillTo";
            // 
            // LookupDialog
            // 
            AcceptButton = m_ok;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = m_cancel;
            Controls.Add(m_tabControl);
            Controls.Add(m_commandPanel);
            MinimizeBox = false;
            Name = "LookupDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            FormClosing += LookupDialog_FormClosing;
            Load += LookupDialog_Load;
            m_commandPanel.ResumeLayout(false);
            m_tabControl.ResumeLayout(false);
            m_tabPageList.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            m_tabPageParameter.ResumeLayout(false);
            m_tabPageDrillTo.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
