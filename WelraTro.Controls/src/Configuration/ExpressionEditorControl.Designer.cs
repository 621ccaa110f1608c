namespace WelraTro.Controls.Configuration
{
	partial class ExpressionEditorControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpressionEditorControl));
			WelraTro.Controls.ItemNodeDataObjectResolver itemNodeDataObjectResolver3 = new WelraTro.Controls.ItemNodeDataObjectResolver();
			this.m_baseSplitContainer = new System.Windows.Forms.SplitContainer();
			this.m_ExpressionGroupBox = new System.Windows.Forms.GroupBox();
			this.m_FilterPanel = new System.Windows.Forms.Panel();
			this.m_filterSplitContainer = new System.Windows.Forms.SplitContainer();
			this.m_PropertiesPanel = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_description = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.m_displayname = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_Name = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.m_expressionListControl = new WelraTro.Controls.Configuration.ExpressionListControl();
			this.m_moduleTree = new WelraTro.Controls.ModuleTreeControl();
			this.m_filtersPanel = new WelraTro.Controls.Report.FiltersPanel();
			((System.ComponentModel.ISupportInitialize)(this.m_baseSplitContainer)).BeginInit();
			this.m_baseSplitContainer.Panel1.SuspendLayout();
			this.m_baseSplitContainer.Panel2.SuspendLayout();
			this.m_baseSplitContainer.SuspendLayout();
			this.m_ExpressionGroupBox.SuspendLayout();
			this.m_FilterPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_filterSplitContainer)).BeginInit();
			this.m_filterSplitContainer.Panel1.SuspendLayout();
			this.m_filterSplitContainer.Panel2.SuspendLayout();
			this.m_filterSplitContainer.SuspendLayout();
			this.m_PropertiesPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_baseSplitContainer
			// 
			resources.ApplyResources(this.m_baseSplitContainer, "m_baseSplitContainer");
			this.m_baseSplitContainer.Name = "m_baseSplitContainer";
			// 
			// m_baseSplitContainer.Panel1
			// 
			this.m_baseSplitContainer.Panel1.Controls.Add(this.m_expressionListControl);
			// 
			// m_baseSplitContainer.Panel2
			// 
			this.m_baseSplitContainer.Panel2.Controls.Add(this.m_ExpressionGroupBox);
			// 
			// m_ExpressionGroupBox
			// 
			this.m_ExpressionGroupBox.Controls.Add(this.m_FilterPanel);
			this.m_ExpressionGroupBox.Controls.Add(this.m_PropertiesPanel);
			resources.ApplyResources(this.m_ExpressionGroupBox, "m_ExpressionGroupBox");
			this.m_ExpressionGroupBox.Name = "m_ExpressionGroupBox";
			this.m_ExpressionGroupBox.TabStop = false;
			// 
			// m_FilterPanel
			// 
			this.m_FilterPanel.Controls.Add(this.m_filterSplitContainer);
			resources.ApplyResources(this.m_FilterPanel, "m_FilterPanel");
			this.m_FilterPanel.Name = "m_FilterPanel";
			// 
			// m_filterSplitContainer
			// 
			resources.ApplyResources(this.m_filterSplitContainer, "m_filterSplitContainer");
			this.m_filterSplitContainer.Name = "m_filterSplitContainer";
			// 
			// m_filterSplitContainer.Panel1
			// 
			this.m_filterSplitContainer.Panel1.Controls.Add(this.m_moduleTree);
			// 
			// m_filterSplitContainer.Panel2
			// 
			this.m_filterSplitContainer.Panel2.Controls.Add(this.m_filtersPanel);
			// 
			// m_PropertiesPanel
			// 
			this.m_PropertiesPanel.Controls.Add(this.m_Name);
			this.m_PropertiesPanel.Controls.Add(this.label3);
			resources.ApplyResources(this.m_PropertiesPanel, "m_PropertiesPanel");
			this.m_PropertiesPanel.Name = "m_PropertiesPanel";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_description);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.m_displayname);
			this.panel1.Controls.Add(this.label1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// m_description
			// 
			resources.ApplyResources(this.m_description, "m_description");
			this.m_description.Name = "m_description";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// m_displayname
			// 
			resources.ApplyResources(this.m_displayname, "m_displayname");
			this.m_displayname.Name = "m_displayname";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// m_Name
			// 
			resources.ApplyResources(this.m_Name, "m_Name");
			this.m_Name.BackColor = System.Drawing.Color.Transparent;
			this.m_Name.Name = "m_Name";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Name = "label3";
			// 
			// m_expressionListControl
			// 
			this.m_expressionListControl.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			resources.ApplyResources(this.m_expressionListControl, "m_expressionListControl");
			this.m_expressionListControl.Name = "m_expressionListControl";
			this.m_expressionListControl.SelectedNodeChanged += new WelraTro.Controls.SelectedNodeChangedEventHandler(this.m_expressionListControl_SelectedNodeChanged);
			// 
			// m_moduleTree
			// 
			resources.ApplyResources(this.m_moduleTree, "m_moduleTree");
			this.m_moduleTree.ItemNodeDataObjectResolver = itemNodeDataObjectResolver3;
			this.m_moduleTree.Name = "m_moduleTree";
			// 
			// m_filtersPanel
			// 
			resources.ApplyResources(this.m_filtersPanel, "m_filtersPanel");
			this.m_filtersPanel.Name = "m_filtersPanel";
			this.m_filtersPanel.FiltersChanged += new WelraTro.Controls.Report.FiltersChangedEventHandler(this.m_filtersPanel_FiltersChanged);
			this.m_filtersPanel.ParametersChanged += new WelraTro.Controls.Report.ParametersChangedEventHandler(this.m_filtersPanel_FiltersChanged);
			// 
			// ExpressionEditorControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_baseSplitContainer);
			this.Controls.Add(this.panel1);
			this.Name = "ExpressionEditorControl";
			this.m_baseSplitContainer.Panel1.ResumeLayout(false);
			this.m_baseSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_baseSplitContainer)).EndInit();
			this.m_baseSplitContainer.ResumeLayout(false);
			this.m_ExpressionGroupBox.ResumeLayout(false);
			this.m_FilterPanel.ResumeLayout(false);
			this.m_filterSplitContainer.Panel1.ResumeLayout(false);
			this.m_filterSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_filterSplitContainer)).EndInit();
			this.m_filterSplitContainer.ResumeLayout(false);
			this.m_PropertiesPanel.ResumeLayout(false);
			this.m_PropertiesPanel.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer m_baseSplitContainer;
		private ExpressionListControl m_expressionListControl;
		private System.Windows.Forms.SplitContainer m_filterSplitContainer;
		private WelraTro.Controls.ModuleTreeControl m_moduleTree;
		private WelraTro.Controls.Report.FiltersPanel m_filtersPanel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox m_description;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox m_displayname;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox m_ExpressionGroupBox;
		private System.Windows.Forms.Panel m_FilterPanel;
		private System.Windows.Forms.Panel m_PropertiesPanel;
		private System.Windows.Forms.Label m_Name;
		private System.Windows.Forms.Label label3;
	}
}
