namespace WelraTro.ReportDesigner.Forms {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinTabControl;

    public partial class DefinitionPane : System.Windows.Forms.UserControl {
        private System.Windows.Forms.SplitContainer vSplitContainer;

        private System.Windows.Forms.SplitContainer hSplitContainer;
        private GroupingGrid _columns;
        private GroupingGrid _rows;
        private CheckBox _expand;

        private System.Windows.Forms.ToolTip toolTip;
        private UltraTabControl _tabControl;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private UltraTabPageControl _fieldsPage;
        private Label _groupLabel;
        private FieldsPane _fieldsPane;
        private RadioButton _sheet;
        private Panel buttonPanel;
        private UltraTabPageControl _specialsPage;
        private SpecialsPane _specialsPane;
        private WelraTro.Controls.CommandLink _createGroup;
        private CheckBox _showBlank;
        private NumericUpDown _limit;
        private Label _limitLabel;
        private Panel _properties;
        private ColumnsPane _columnsPane;
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _functionsPanel;
        private UltraTabPageControl _drillToPage;
        private DrillToPane _drillToPane;
        private UltraTabPageControl _filtersPage;
        private WelraTro.Controls.Report.FiltersPanel _filtersPanel;
        private UltraTabPageControl _storagePage;
        private StoragePane _storagePane;
        private WelraTro.Controls.CommandLink _createStorage;
        private UltraTabPageControl ultraTabPageControl1;
        private MetaParameterPane _metaParameterPanel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Panel spacingPanel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefinitionPane));
            Infragistics.Win.Misc.UltraPanel headingPanel;
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            System.Windows.Forms.Label infoLabel1;
            System.Windows.Forms.Panel panel1;
            UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            UltraTab ultraTab4 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            UltraTab ultraTab5 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            UltraTab ultraTab6 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this._groupLabel = new System.Windows.Forms.Label();
            this._properties = new System.Windows.Forms.Panel();
            this._limitLabel = new System.Windows.Forms.Label();
            this._limit = new System.Windows.Forms.NumericUpDown();
            this._showBlank = new System.Windows.Forms.CheckBox();
            this._expand = new System.Windows.Forms.CheckBox();
            this._createStorage = new WelraTro.Controls.CommandLink();
            this._createGroup = new WelraTro.Controls.CommandLink();
            this._filtersPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._filtersPanel = new WelraTro.Controls.Report.FiltersPanel();
            this._fieldsPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._fieldsPane = new WelraTro.ReportDesigner.Forms.FieldsPane();
            this._specialsPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._functionsPanel = new System.Windows.Forms.TableLayoutPanel();
            this._columnsPane = new WelraTro.ReportDesigner.Forms.ColumnsPane();
            this._specialsPane = new WelraTro.ReportDesigner.Forms.SpecialsPane();
            this._drillToPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._drillToPane = new WelraTro.ReportDesigner.Forms.DrillToPane();
            this._storagePage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._storagePane = new WelraTro.ReportDesigner.Forms.StoragePane();
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._metaParameterPanel = new WelraTro.ReportDesigner.Forms.MetaParameterPane();
            this.vSplitContainer = new System.Windows.Forms.SplitContainer();
            this._rows = new WelraTro.ReportDesigner.Forms.GroupingGrid();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this._sheet = new System.Windows.Forms.RadioButton();
            this.hSplitContainer = new System.Windows.Forms.SplitContainer();
            this._columns = new WelraTro.ReportDesigner.Forms.GroupingGrid();
            this._tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            spacingPanel = new System.Windows.Forms.Panel();
            headingPanel = new Infragistics.Win.Misc.UltraPanel();
            infoLabel1 = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            headingPanel.ClientArea.SuspendLayout();
            headingPanel.SuspendLayout();
            this._properties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._limit)).BeginInit();
            panel1.SuspendLayout();
            this._filtersPage.SuspendLayout();
            this._fieldsPage.SuspendLayout();
            this._specialsPage.SuspendLayout();
            this._functionsPanel.SuspendLayout();
            this._drillToPage.SuspendLayout();
            this._storagePage.SuspendLayout();
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vSplitContainer)).BeginInit();
            this.vSplitContainer.Panel1.SuspendLayout();
            this.vSplitContainer.Panel2.SuspendLayout();
            this.vSplitContainer.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hSplitContainer)).BeginInit();
            this.hSplitContainer.Panel1.SuspendLayout();
            this.hSplitContainer.Panel2.SuspendLayout();
            this.hSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tabControl)).BeginInit();
            this._tabControl.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(spacingPanel, "spacingPanel");
            spacingPanel.Name = "spacingPanel";
            appearance5.BackColor = System.Drawing.Color.FromArgb(33, 115, 70);
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            resources.ApplyResources(appearance5, "appearance5");
            appearance5.ForceApplyResources = "FontData|";
            headingPanel.Appearance = appearance5;
            headingPanel.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            headingPanel.ClientArea.Controls.Add(this._groupLabel);
            headingPanel.ClientArea.Controls.Add(this._properties);
            resources.ApplyResources(headingPanel, "headingPanel");
            headingPanel.Name = "headingPanel";
            this._groupLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._groupLabel, "_groupLabel");
            this._groupLabel.ForeColor = System.Drawing.SystemColors.Window;
            this._groupLabel.Name = "_groupLabel";
            this._properties.BackColor = System.Drawing.Color.Transparent;
            this._properties.Controls.Add(this._limitLabel);
            this._properties.Controls.Add(this._limit);
            this._properties.Controls.Add(this._showBlank);
            this._properties.Controls.Add(this._expand);
            resources.ApplyResources(this._properties, "_properties");
            this._properties.Name = "_properties";
            resources.ApplyResources(this._limitLabel, "_limitLabel");
            this._limitLabel.ForeColor = System.Drawing.SystemColors.Window;
            this._limitLabel.Name = "_limitLabel";
            resources.ApplyResources(this._limit, "_limit");
            this._limit.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._limit.ForeColor = System.Drawing.Color.FromArgb(0, 21, 110);
            this._limit.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._limit.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this._limit.Name = "_limit";
            this.toolTip.SetToolTip(this._limit, resources.GetString("_limit.ToolTip"));
            this._limit.ValueChanged += new System.EventHandler(this._limit_ValueChanged);
            this._limit.Click += new System.EventHandler(this._limit_Click);
            resources.ApplyResources(this._showBlank, "_showBlank");
            this._showBlank.ForeColor = System.Drawing.SystemColors.Window;
            this._showBlank.Name = "_showBlank";
            this.toolTip.SetToolTip(this._showBlank, resources.GetString("_showBlank.ToolTip"));
            this._showBlank.UseVisualStyleBackColor = false;
            this._showBlank.Click += new System.EventHandler(this._showBlank_Click);
            resources.ApplyResources(this._expand, "_expand");
            this._expand.ForeColor = System.Drawing.SystemColors.Window;
            this._expand.Name = "_expand";
            this.toolTip.SetToolTip(this._expand, resources.GetString("_expand.ToolTip"));
            this._expand.UseVisualStyleBackColor = false;
            this._expand.CheckedChanged += new System.EventHandler(this._expand_CheckedChanged);
            this._expand.Click += new System.EventHandler(this._expand_Click);
            resources.ApplyResources(infoLabel1, "infoLabel1");
            infoLabel1.ForeColor = System.Drawing.Color.FromArgb(33, 115, 70);
            infoLabel1.Name = "infoLabel1";
            panel1.Controls.Add(infoLabel1);
            panel1.Controls.Add(this._createStorage);
            panel1.Controls.Add(this._createGroup);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            resources.ApplyResources(this._createStorage, "_createStorage");
            this._createStorage.Name = "_createStorage";
            this._createStorage.UseVisualStyleBackColor = true;
            this._createStorage.Click += new System.EventHandler(this._createStorage_Click);
            resources.ApplyResources(this._createGroup, "_createGroup");
            this._createGroup.Name = "_createGroup";
            this._createGroup.UseVisualStyleBackColor = true;
            this._createGroup.Click += new System.EventHandler(this._createGroup_Click);
            this._filtersPage.Controls.Add(this._filtersPanel);
            resources.ApplyResources(this._filtersPage, "_filtersPage");
            this._filtersPage.Name = "_filtersPage";
            resources.ApplyResources(this._filtersPanel, "_filtersPanel");
            this._filtersPanel.Name = "_filtersPanel";
            this._filtersPanel.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Default;
            this._filtersPanel.FiltersChanged += new WelraTro.Controls.Report.FiltersChangedEventHandler(this._filtersPanel_FiltersChanged);
            this._fieldsPage.Controls.Add(this._fieldsPane);
            resources.ApplyResources(this._fieldsPage, "_fieldsPage");
            this._fieldsPage.Name = "_fieldsPage";
            this._fieldsPane.AllowDelete = false;
            this._fieldsPane.AllowOrdering = true;
            resources.ApplyResources(this._fieldsPane, "_fieldsPane");
            this._fieldsPane.Name = "_fieldsPane";
            this._specialsPage.Controls.Add(this._functionsPanel);
            resources.ApplyResources(this._specialsPage, "_specialsPage");
            this._specialsPage.Name = "_specialsPage";
            resources.ApplyResources(this._functionsPanel, "_functionsPanel");
            this._functionsPanel.Controls.Add(this._columnsPane, 0, 1);
            this._functionsPanel.Controls.Add(this._specialsPane, 0, 0);
            this._functionsPanel.Name = "_functionsPanel";
            this._columnsPane.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._columnsPane, "_columnsPane");
            this._columnsPane.Name = "_columnsPane";
            this.toolTip.SetToolTip(this._columnsPane, resources.GetString("_columnsPane.ToolTip"));
            this._specialsPane.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._specialsPane, "_specialsPane");
            this._specialsPane.Name = "_specialsPane";
            this._drillToPage.Controls.Add(this._drillToPane);
            resources.ApplyResources(this._drillToPage, "_drillToPage");
            this._drillToPage.Name = "_drillToPage";
            resources.ApplyResources(this._drillToPane, "_drillToPane");
            this._drillToPane.Name = "_drillToPane";
            this._storagePage.Controls.Add(this._storagePane);
            resources.ApplyResources(this._storagePage, "_storagePage");
            this._storagePage.Name = "_storagePage";
            resources.ApplyResources(this._storagePane, "_storagePane");
            this._storagePane.Name = "_storagePane";
            this.ultraTabPageControl1.Controls.Add(this._metaParameterPanel);
            resources.ApplyResources(this.ultraTabPageControl1, "ultraTabPageControl1");
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            resources.ApplyResources(this._metaParameterPanel, "_metaParameterPanel");
            this._metaParameterPanel.Name = "_metaParameterPanel";
            resources.ApplyResources(this.vSplitContainer, "vSplitContainer");
            this.vSplitContainer.Name = "vSplitContainer";
            this.vSplitContainer.Panel1.Controls.Add(this._rows);
            this.vSplitContainer.Panel1.Controls.Add(this.buttonPanel);
            this.vSplitContainer.Panel2.Controls.Add(this.hSplitContainer);
            resources.ApplyResources(this._rows, "_rows");
            this._rows.GridColor = System.Drawing.SystemColors.ActiveBorder;
            this._rows.GridSize = new System.Drawing.Size(18, 18);
            this._rows.HeaderGradientBottom = System.Drawing.SystemColors.Control;
            this._rows.HeaderGradientTop = System.Drawing.SystemColors.Control;
            this._rows.Name = "_rows";
            this._rows.Orientation = System.Windows.Forms.Orientation.Vertical;
            this._rows.GroupSelected += new WelraTro.ReportDesigner.Forms.GroupSelectedEventHandler(this.GroupSelected);
            this._rows.GroupChanged += new WelraTro.ReportDesigner.Forms.GroupChangedEventHandler(this.GroupChanged);
            this.buttonPanel.Controls.Add(this._sheet);
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Name = "buttonPanel";
            resources.ApplyResources(this._sheet, "_sheet");
            this._sheet.Name = "_sheet";
            this.toolTip.SetToolTip(this._sheet, resources.GetString("_sheet.ToolTip"));
            this._sheet.UseVisualStyleBackColor = true;
            this._sheet.Click += new System.EventHandler(this._sheet_Click);
            resources.ApplyResources(this.hSplitContainer, "hSplitContainer");
            this.hSplitContainer.Name = "hSplitContainer";
            this.hSplitContainer.Panel1.Controls.Add(this._columns);
            this.hSplitContainer.Panel2.Controls.Add(this._tabControl);
            this.hSplitContainer.Panel2.Controls.Add(panel1);
            this.hSplitContainer.Panel2.Controls.Add(spacingPanel);
            this.hSplitContainer.Panel2.Controls.Add(headingPanel);
            this.hSplitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.hSplitContainer_SplitterMoved);
            this.hSplitContainer.SizeChanged += new System.EventHandler(this.hSplitContainer_SizeChanged);
            resources.ApplyResources(this._columns, "_columns");
            this._columns.GridColor = System.Drawing.SystemColors.ActiveBorder;
            this._columns.GridSize = new System.Drawing.Size(18, 18);
            this._columns.HeaderGradientBottom = System.Drawing.SystemColors.Control;
            this._columns.HeaderGradientTop = System.Drawing.SystemColors.Control;
            this._columns.Name = "_columns";
            this._columns.GroupSelected += new WelraTro.ReportDesigner.Forms.GroupSelectedEventHandler(this.GroupSelected);
            this._columns.GroupChanged += new WelraTro.ReportDesigner.Forms.GroupChangedEventHandler(this.GroupChanged);
            this._tabControl.Controls.Add(this.ultraTabSharedControlsPage1);
            this._tabControl.Controls.Add(this._filtersPage);
            this._tabControl.Controls.Add(this._fieldsPage);
            this._tabControl.Controls.Add(this._specialsPage);
            this._tabControl.Controls.Add(this._drillToPage);
            this._tabControl.Controls.Add(this._storagePage);
            this._tabControl.Controls.Add(this.ultraTabPageControl1);
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Name = "_tabControl";
            this._tabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this._tabControl.ShowTabListButton = Infragistics.Win.DefaultableBoolean.False;
            this._tabControl.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.BottomLeft;
            ultraTab1.Key = "Filters";
            ultraTab1.TabPage = this._filtersPage;
            resources.ApplyResources(ultraTab1, "ultraTab1");
            ultraTab1.ForceApplyResources = "";
            ultraTab2.Key = "Fields";
            ultraTab2.TabPage = this._fieldsPage;
            resources.ApplyResources(ultraTab2, "ultraTab2");
            ultraTab2.ForceApplyResources = "";
            ultraTab4.Key = "Specials";
            ultraTab4.TabPage = this._specialsPage;
            resources.ApplyResources(ultraTab4, "ultraTab4");
            ultraTab4.ForceApplyResources = "";
            ultraTab3.Key = "DrillTo";
            ultraTab3.TabPage = this._drillToPage;
            resources.ApplyResources(ultraTab3, "ultraTab3");
            ultraTab3.ForceApplyResources = "";
            ultraTab5.Key = "Storage";
            ultraTab5.TabPage = this._storagePage;
            resources.ApplyResources(ultraTab5, "ultraTab5");
            ultraTab5.ForceApplyResources = "";
            ultraTab6.Key = "MetaParameter";
            ultraTab6.TabPage = this.ultraTabPageControl1;
            resources.ApplyResources(ultraTab6, "ultraTab6");
            ultraTab6.ForceApplyResources = "";
            this._tabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2,
            ultraTab4,
            ultraTab3,
            ultraTab5,
            ultraTab6});
            resources.ApplyResources(this.ultraTabSharedControlsPage1, "ultraTabSharedControlsPage1");
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vSplitContainer);
            this.DoubleBuffered = true;
            this.Name = "DefinitionPane";
            this.Load += new System.EventHandler(this.DefinitionPane_Load);
            this.EnabledChanged += new System.EventHandler(this.DefinitionPane_EnabledChanged);
            headingPanel.ClientArea.ResumeLayout(false);
            headingPanel.ResumeLayout(false);
            this._properties.ResumeLayout(false);
            this._properties.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._limit)).EndInit();
            panel1.ResumeLayout(false);
            this._filtersPage.ResumeLayout(false);
            this._filtersPage.PerformLayout();
            this._fieldsPage.ResumeLayout(false);
            this._specialsPage.ResumeLayout(false);
            this._functionsPanel.ResumeLayout(false);
            this._drillToPage.ResumeLayout(false);
            this._storagePage.ResumeLayout(false);
            this.ultraTabPageControl1.ResumeLayout(false);
            this.vSplitContainer.Panel1.ResumeLayout(false);
            this.vSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vSplitContainer)).EndInit();
            this.vSplitContainer.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.hSplitContainer.Panel1.ResumeLayout(false);
            this.hSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.hSplitContainer)).EndInit();
            this.hSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._tabControl)).EndInit();
            this._tabControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code

    }
}
