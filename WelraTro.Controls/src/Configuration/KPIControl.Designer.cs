namespace WelraTro.Controls.Configuration
{
    partial class KPIControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KPIControl));
            this.contentPanel = new System.Windows.Forms.Panel();
            this.m_list = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.toolBar = new System.Windows.Forms.ToolStrip();
            this.m_new = new System.Windows.Forms.ToolStripButton();
            this.m_edit = new System.Windows.Forms.ToolStripButton();
            this.m_delete = new System.Windows.Forms.ToolStripButton();
            this.m_duplicate = new System.Windows.Forms.ToolStripButton();
            this.m_import = new System.Windows.Forms.ToolStripButton();
            this.m_export = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_refresh = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.contentPanel.SuspendLayout();
            this.toolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // contentPanel
            // 
            resources.ApplyResources(this.contentPanel, "contentPanel");
            this.contentPanel.Controls.Add(this.m_list);
            this.contentPanel.Controls.Add(this.toolBar);
            this.contentPanel.Name = "contentPanel";
            // 
            // m_list
            // 
            resources.ApplyResources(this.m_list, "m_list");
            this.m_list.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.m_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.m_list.FullRowSelect = true;
            this.m_list.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_list.HideSelection = false;
            this.m_list.MultiSelect = false;
            this.m_list.Name = "m_list";
            this.m_list.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.m_list.UseCompatibleStateImageBehavior = false;
            this.m_list.View = System.Windows.Forms.View.Details;
            this.m_list.SelectedIndexChanged += new System.EventHandler(this.m_list_SelectedIndexChanged);
            this.m_list.DoubleClick += new System.EventHandler(this.m_list_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // toolBar
            // 
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_new,
            this.m_edit,
            this.m_delete,
            this.m_duplicate,
            toolStripSeparator1,
            this.m_import,
            this.m_export,
            this.toolStripSeparator2,
            this.m_refresh});
            this.toolBar.Name = "toolBar";
            // 
            // m_new
            // 
            resources.ApplyResources(this.m_new, "m_new");
            this.m_new.Name = "m_new";
            this.m_new.Click += new System.EventHandler(this.m_new_Click);
            // 
            // m_edit
            // 
            resources.ApplyResources(this.m_edit, "m_edit");
            this.m_edit.Name = "m_edit";
            this.m_edit.Click += new System.EventHandler(this.m_edit_Click);
            // 
            // m_delete
            // 
            resources.ApplyResources(this.m_delete, "m_delete");
            this.m_delete.Name = "m_delete";
            this.m_delete.Click += new System.EventHandler(this.m_delete_Click);
            // 
            // m_duplicate
            // 
            resources.ApplyResources(this.m_duplicate, "m_duplicate");
            this.m_duplicate.Name = "m_duplicate";
            this.m_duplicate.Click += new System.EventHandler(this.m_duplicate_Click);
            // 
            // m_import
            // 
            resources.ApplyResources(this.m_import, "m_import");
            this.m_import.Name = "m_import";
            this.m_import.Click += new System.EventHandler(this.m_import_Click);
            // 
            // m_export
            // 
            resources.ApplyResources(this.m_export, "m_export");
            this.m_export.Name = "m_export";
            this.m_export.Click += new System.EventHandler(this.m_export_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // m_refresh
            // 
            resources.ApplyResources(this.m_refresh, "m_refresh");
            this.m_refresh.Name = "m_refresh";
            this.m_refresh.Click += new System.EventHandler(this.m_refresh_Click);
            // 
            // KPIControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.contentPanel);
            this.Name = "KPIControl";
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.toolBar.ResumeLayout(false);
            this.toolBar.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.ListView m_list;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ToolStrip toolBar;
        private System.Windows.Forms.ToolStripButton m_new;
        private System.Windows.Forms.ToolStripButton m_edit;
        private System.Windows.Forms.ToolStripButton m_delete;
        private System.Windows.Forms.ToolStripButton m_duplicate;
        private System.Windows.Forms.ToolStripButton m_import;
        private System.Windows.Forms.ToolStripButton m_export;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_refresh;
    }
}
