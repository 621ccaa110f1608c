namespace WelraTro.ReportDesigner.Forms
{
	partial class StoragePane
	{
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
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel2;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoragePane));
			Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1;
			Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel3;
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this.panelOptional = new WelraTro.Controls.TableLayoutPanelEx();
			this.panelKeys = new WelraTro.Controls.TableLayoutPanelEx();
			this.chkDeleteOnEmptyCells = new System.Windows.Forms.CheckBox();
			this.chkIgnoreDefault = new System.Windows.Forms.CheckBox();
			this.cmbFilterOptions = new System.Windows.Forms.ComboBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.chkForceStore = new System.Windows.Forms.CheckBox();
			this.ultraGroup = new Infragistics.Win.Misc.UltraGroupBox();
			this.panelContent = new WelraTro.Controls.TableLayoutPanelEx();
			this.ultraExpandableGroupSettings = new Infragistics.Win.Misc.UltraExpandableGroupBox();
			this.ultraExpandableGroupOptional = new Infragistics.Win.Misc.UltraExpandableGroupBox();
			this.ultraExpandableGroupKeys = new Infragistics.Win.Misc.UltraExpandableGroupBox();
			this.panelTitle = new System.Windows.Forms.Panel();
			this.lblTarget = new System.Windows.Forms.Label();
			this.cmbAttributes = new System.Windows.Forms.ComboBox();
			this.cmbDimensions = new System.Windows.Forms.ComboBox();
			this.picStatus = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panelNavigation = new System.Windows.Forms.FlowLayoutPanel();
			this.btnRight = new Infragistics.Win.Misc.UltraButton();
			this.lblCurrentPage = new System.Windows.Forms.Label();
			this.btnLeft = new Infragistics.Win.Misc.UltraButton();
			this.historyPane = new ReferenceDataPane();
			ultraExpandableGroupBoxPanel2 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
			ultraExpandableGroupBoxPanel1 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
			ultraExpandableGroupBoxPanel3 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
			ultraExpandableGroupBoxPanel2.SuspendLayout();
			ultraExpandableGroupBoxPanel1.SuspendLayout();
			ultraExpandableGroupBoxPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraGroup)).BeginInit();
			this.ultraGroup.SuspendLayout();
			this.panelContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupSettings)).BeginInit();
			this.ultraExpandableGroupSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupOptional)).BeginInit();
			this.ultraExpandableGroupOptional.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupKeys)).BeginInit();
			this.ultraExpandableGroupKeys.SuspendLayout();
			this.panelTitle.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picStatus)).BeginInit();
			this.panel1.SuspendLayout();
			this.panelNavigation.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraExpandableGroupBoxPanel2
			// 
			ultraExpandableGroupBoxPanel2.Controls.Add(this.panelOptional);
			resources.ApplyResources(ultraExpandableGroupBoxPanel2, "ultraExpandableGroupBoxPanel2");
			ultraExpandableGroupBoxPanel2.Name = "ultraExpandableGroupBoxPanel2";
			// 
			// panelOptional
			// 
			this.panelOptional.AllowDrop = true;
			resources.ApplyResources(this.panelOptional, "panelOptional");
			this.panelOptional.Name = "panelOptional";
			this.panelOptional.DragDrop += new System.Windows.Forms.DragEventHandler(this.mappingPanel_DragDrop);
			this.panelOptional.DragOver += new System.Windows.Forms.DragEventHandler(this.mappingPanel_DragOver);
			// 
			// ultraExpandableGroupBoxPanel1
			// 
			ultraExpandableGroupBoxPanel1.Controls.Add(this.panelKeys);
			resources.ApplyResources(ultraExpandableGroupBoxPanel1, "ultraExpandableGroupBoxPanel1");
			ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
			// 
			// panelKeys
			// 
			this.panelKeys.AllowDrop = true;
			resources.ApplyResources(this.panelKeys, "panelKeys");
			this.panelKeys.Name = "panelKeys";
			this.panelKeys.DragDrop += new System.Windows.Forms.DragEventHandler(this.mappingPanel_DragDrop);
			this.panelKeys.DragOver += new System.Windows.Forms.DragEventHandler(this.mappingPanel_DragOver);
			// 
			// ultraExpandableGroupBoxPanel3
			// 
			ultraExpandableGroupBoxPanel3.Controls.Add(this.chkDeleteOnEmptyCells);
			ultraExpandableGroupBoxPanel3.Controls.Add(this.chkIgnoreDefault);
			ultraExpandableGroupBoxPanel3.Controls.Add(this.chkForceStore);
			ultraExpandableGroupBoxPanel3.Controls.Add(this.cmbFilterOptions);
			resources.ApplyResources(ultraExpandableGroupBoxPanel3, "ultraExpandableGroupBoxPanel3");
			ultraExpandableGroupBoxPanel3.Name = "ultraExpandableGroupBoxPanel3";
			// 
			// chkDeleteOnEmptyCells
			// 
			resources.ApplyResources(this.chkDeleteOnEmptyCells, "chkDeleteOnEmptyCells");
			this.chkDeleteOnEmptyCells.Name = "chkDeleteOnEmptyCells";
			this.chkDeleteOnEmptyCells.UseVisualStyleBackColor = true;
			this.chkDeleteOnEmptyCells.CheckedChanged += new System.EventHandler(this.chkSuppressDelete_CheckedChanged);
			// 
			// chkIgnoreDefault
			// 
			resources.ApplyResources(this.chkIgnoreDefault, "chkIgnoreDefault");
			this.chkIgnoreDefault.Name = "chkIgnoreDefault";
			this.chkIgnoreDefault.UseVisualStyleBackColor = true;
			this.chkIgnoreDefault.CheckedChanged += new System.EventHandler(this.chkIgnoreDefault_CheckedChanged);
			// 
			// cmbFilterOptions
			// 
			this.cmbFilterOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFilterOptions.FormattingEnabled = true;
			this.cmbFilterOptions.Items.AddRange(new object[] {
			resources.GetString("cmbFilterOptions.Items"),
			resources.GetString("cmbFilterOptions.Items1"),
			resources.GetString("cmbFilterOptions.Items2"),
			resources.GetString("cmbFilterOptions.Items3")});
			resources.ApplyResources(this.cmbFilterOptions, "cmbFilterOptions");
			this.cmbFilterOptions.Name = "cmbFilterOptions";
			this.cmbFilterOptions.SelectedIndexChanged += new System.EventHandler(this.cmbFilterOptions_SelectedIndexChanged);
			// 
			// chkForceStore
			// 
			resources.ApplyResources(this.chkForceStore, "chkForceStore");
			this.chkForceStore.Name = "chkForceStore";
			this.toolTip.SetToolTip(this.chkForceStore, resources.GetString("chkForceStore.ToolTip"));
			this.chkForceStore.UseVisualStyleBackColor = true;
			this.chkForceStore.CheckedChanged += new System.EventHandler(this.chkForceStore_CheckedChanged);
			// 
			// ultraGroup
			// 
			this.ultraGroup.AlphaBlendMode = Infragistics.Win.AlphaBlendMode.Disabled;
			this.ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.RectangularSolid;
			this.ultraGroup.CaptionAlignment = Infragistics.Win.Misc.GroupBoxCaptionAlignment.Near;
			this.ultraGroup.Controls.Add(this.panelContent);
			this.ultraGroup.Controls.Add(this.panelTitle);
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			appearance1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(appearance1, "appearance1");
			appearance1.ForceApplyResources = "FontData|";
			this.ultraGroup.HeaderAppearance = appearance1;
			this.ultraGroup.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			resources.ApplyResources(this.ultraGroup, "ultraGroup");
			this.ultraGroup.Name = "ultraGroup";
			this.ultraGroup.UseAppStyling = false;
			// 
			// panelContent
			// 
			resources.ApplyResources(this.panelContent, "panelContent");
			this.panelContent.BackColor = System.Drawing.Color.Transparent;
			this.panelContent.Controls.Add(this.ultraExpandableGroupSettings, 0, 2);
			this.panelContent.Controls.Add(this.ultraExpandableGroupOptional, 0, 1);
			this.panelContent.Controls.Add(this.ultraExpandableGroupKeys, 0, 0);
			this.panelContent.Name = "panelContent";
			// 
			// ultraExpandableGroupSettings
			// 
			resources.ApplyResources(this.ultraExpandableGroupSettings, "ultraExpandableGroupSettings");
			this.ultraExpandableGroupSettings.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.None;
			this.ultraExpandableGroupSettings.Controls.Add(ultraExpandableGroupBoxPanel3);
			this.ultraExpandableGroupSettings.Expanded = false;
			this.ultraExpandableGroupSettings.ExpandedSize = new System.Drawing.Size(434, 121);
			this.ultraExpandableGroupSettings.HeaderClickAction = Infragistics.Win.Misc.GroupBoxHeaderClickAction.ToggleExpansion;
			this.ultraExpandableGroupSettings.Name = "ultraExpandableGroupSettings";
			this.ultraExpandableGroupSettings.UseAppStyling = false;
			this.ultraExpandableGroupSettings.ExpandedStateChanged += new System.EventHandler(this.ultraExpandableGroup_ExpandedStateChanged);
			this.ultraExpandableGroupSettings.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.ultraExpandableGroupKeys_ExpandedStateChanging);
			// 
			// ultraExpandableGroupOptional
			// 
			resources.ApplyResources(this.ultraExpandableGroupOptional, "ultraExpandableGroupOptional");
			this.ultraExpandableGroupOptional.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.None;
			this.ultraExpandableGroupOptional.Controls.Add(ultraExpandableGroupBoxPanel2);
			this.ultraExpandableGroupOptional.Expanded = false;
			this.ultraExpandableGroupOptional.ExpandedSize = new System.Drawing.Size(434, 60);
			this.ultraExpandableGroupOptional.HeaderClickAction = Infragistics.Win.Misc.GroupBoxHeaderClickAction.ToggleExpansion;
			this.ultraExpandableGroupOptional.Name = "ultraExpandableGroupOptional";
			this.ultraExpandableGroupOptional.UseAppStyling = false;
			this.ultraExpandableGroupOptional.ExpandedStateChanged += new System.EventHandler(this.ultraExpandableGroup_ExpandedStateChanged);
			this.ultraExpandableGroupOptional.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.ultraExpandableGroupKeys_ExpandedStateChanging);
			// 
			// ultraExpandableGroupKeys
			// 
			resources.ApplyResources(this.ultraExpandableGroupKeys, "ultraExpandableGroupKeys");
			this.ultraExpandableGroupKeys.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.None;
			this.ultraExpandableGroupKeys.Controls.Add(ultraExpandableGroupBoxPanel1);
			this.ultraExpandableGroupKeys.ExpandedSize = new System.Drawing.Size(434, 60);
			this.ultraExpandableGroupKeys.HeaderClickAction = Infragistics.Win.Misc.GroupBoxHeaderClickAction.ToggleExpansion;
			this.ultraExpandableGroupKeys.Name = "ultraExpandableGroupKeys";
			this.ultraExpandableGroupKeys.UseAppStyling = false;
			this.ultraExpandableGroupKeys.ExpandedStateChanged += new System.EventHandler(this.ultraExpandableGroup_ExpandedStateChanged);
			this.ultraExpandableGroupKeys.ExpandedStateChanging += new System.ComponentModel.CancelEventHandler(this.ultraExpandableGroupKeys_ExpandedStateChanging);
			// 
			// panelTitle
			// 
			this.panelTitle.BackColor = System.Drawing.Color.Transparent;
			this.panelTitle.Controls.Add(this.lblTarget);
			this.panelTitle.Controls.Add(this.cmbAttributes);
			this.panelTitle.Controls.Add(this.cmbDimensions);
			resources.ApplyResources(this.panelTitle, "panelTitle");
			this.panelTitle.Name = "panelTitle";
			// 
			// lblTarget
			// 
			resources.ApplyResources(this.lblTarget, "lblTarget");
			this.lblTarget.Name = "lblTarget";
			// 
			// cmbAttributes
			// 
			this.cmbAttributes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAttributes.FormattingEnabled = true;
			resources.ApplyResources(this.cmbAttributes, "cmbAttributes");
			this.cmbAttributes.Name = "cmbAttributes";
			this.cmbAttributes.Sorted = true;
			this.cmbAttributes.SelectedIndexChanged += new System.EventHandler(this.cmbAttributes_SelectedIndexChanged);
			// 
			// cmbDimensions
			// 
			this.cmbDimensions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDimensions.FormattingEnabled = true;
			resources.ApplyResources(this.cmbDimensions, "cmbDimensions");
			this.cmbDimensions.Name = "cmbDimensions";
			this.cmbDimensions.Sorted = true;
			this.cmbDimensions.SelectedIndexChanged += new System.EventHandler(this.cmbDimensions_SelectedIndexChanged);
			// 
			// picStatus
			// 
			resources.ApplyResources(this.picStatus, "picStatus");
			this.picStatus.Name = "picStatus";
			this.picStatus.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panelNavigation);
			this.panel1.Controls.Add(this.picStatus);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// panelNavigation
			// 
			resources.ApplyResources(this.panelNavigation, "panelNavigation");
			this.panelNavigation.Controls.Add(this.btnRight);
			this.panelNavigation.Controls.Add(this.lblCurrentPage);
			this.panelNavigation.Controls.Add(this.btnLeft);
			this.panelNavigation.Name = "panelNavigation";
			// 
			// btnRight
			// 
			this.btnRight.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaToolbarButton;
			resources.ApplyResources(this.btnRight, "btnRight");
			this.btnRight.Name = "btnRight";
			this.btnRight.ShowFocusRect = false;
			this.btnRight.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btnRight.Click += new System.EventHandler(this.btnPageNavigation_Click);
			// 
			// lblCurrentPage
			// 
			resources.ApplyResources(this.lblCurrentPage, "lblCurrentPage");
			this.lblCurrentPage.Name = "lblCurrentPage";
			// 
			// btnLeft
			// 
			this.btnLeft.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaToolbarButton;
			resources.ApplyResources(this.btnLeft, "btnLeft");
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.ShowFocusRect = false;
			this.btnLeft.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btnLeft.Click += new System.EventHandler(this.btnPageNavigation_Click);
			// 
			// historyPane
			// 
			resources.ApplyResources(this.historyPane, "historyPane");
			this.historyPane.Name = "historyPane";
			// 
			// StoragePane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.historyPane);
			this.Controls.Add(this.ultraGroup);
			this.Controls.Add(this.panel1);
			this.DoubleBuffered = true;
			this.Name = "StoragePane";
			ultraExpandableGroupBoxPanel2.ResumeLayout(false);
			ultraExpandableGroupBoxPanel2.PerformLayout();
			ultraExpandableGroupBoxPanel1.ResumeLayout(false);
			ultraExpandableGroupBoxPanel1.PerformLayout();
			ultraExpandableGroupBoxPanel3.ResumeLayout(false);
			ultraExpandableGroupBoxPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraGroup)).EndInit();
			this.ultraGroup.ResumeLayout(false);
			this.panelContent.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupSettings)).EndInit();
			this.ultraExpandableGroupSettings.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupOptional)).EndInit();
			this.ultraExpandableGroupOptional.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupKeys)).EndInit();
			this.ultraExpandableGroupKeys.ResumeLayout(false);
			this.panelTitle.ResumeLayout(false);
			this.panelTitle.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picStatus)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panelNavigation.ResumeLayout(false);
			this.panelNavigation.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ToolTip toolTip;
		private Infragistics.Win.Misc.UltraGroupBox ultraGroup;
		private Infragistics.Win.Misc.UltraExpandableGroupBox ultraExpandableGroupOptional;
		private WelraTro.Controls.TableLayoutPanelEx panelOptional;
		private Infragistics.Win.Misc.UltraExpandableGroupBox ultraExpandableGroupKeys;
		private WelraTro.Controls.TableLayoutPanelEx panelKeys;
		private WelraTro.Controls.TableLayoutPanelEx panelContent;
		private System.Windows.Forms.Panel panelTitle;
		private System.Windows.Forms.PictureBox picStatus;
		private System.Windows.Forms.CheckBox chkForceStore;
		private System.Windows.Forms.Label lblTarget;
		private System.Windows.Forms.ComboBox cmbAttributes;
		private System.Windows.Forms.ComboBox cmbDimensions;
		private ReferenceDataPane historyPane;
		private System.Windows.Forms.FlowLayoutPanel panelNavigation;
		private Infragistics.Win.Misc.UltraButton btnRight;
		private System.Windows.Forms.Label lblCurrentPage;
		private Infragistics.Win.Misc.UltraButton btnLeft;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ComboBox cmbFilterOptions;
		private System.Windows.Forms.CheckBox chkDeleteOnEmptyCells;
		private System.Windows.Forms.CheckBox chkIgnoreDefault;
		private Infragistics.Win.Misc.UltraExpandableGroupBox ultraExpandableGroupSettings;
	}
}
