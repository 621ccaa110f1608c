namespace WelraTro.Controls.Report
{
    partial class FiltersBuilderDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FiltersBuilderDialog));
            this.m_moduleTree = new ModuleTreeControl();
            this.m_filtersPanel = new FiltersPanel();
            this.m_commandPanel = new System.Windows.Forms.Panel();
            this.m_cancel = new System.Windows.Forms.Button();
            this.m_ok = new System.Windows.Forms.Button();
            System.Windows.Forms.SplitContainer splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            this.m_commandPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(splitContainer1.Panel1, "splitContainer1.Panel1");
            splitContainer1.Panel1.Controls.Add(this.m_moduleTree);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(splitContainer1.Panel2, "splitContainer1.Panel2");
            splitContainer1.Panel2.Controls.Add(this.m_filtersPanel);
            // 
            // m_moduleTree
            // 
            resources.ApplyResources(this.m_moduleTree, "m_moduleTree");
            this.m_moduleTree.IconMode = ModuleTreeControl.TreeIconMode.Simple;
            this.m_moduleTree.Name = "m_moduleTree";
            // 
            // m_filtersPanel
            // 
            resources.ApplyResources(this.m_filtersPanel, "m_filtersPanel");
            this.m_filtersPanel.Name = "m_filtersPanel";
            this.m_filtersPanel.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.VisualStudio2005;
            // 
            // m_commandPanel
            // 
            resources.ApplyResources(this.m_commandPanel, "m_commandPanel");
            this.m_commandPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_commandPanel.Controls.Add(this.m_cancel);
            this.m_commandPanel.Controls.Add(this.m_ok);
            this.m_commandPanel.Name = "m_commandPanel";
            // 
            // m_cancel
            // 
            resources.ApplyResources(this.m_cancel, "m_cancel");
            this.m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel.Name = "m_cancel";
            this.m_cancel.UseVisualStyleBackColor = true;
            // 
            // m_ok
            // 
            resources.ApplyResources(this.m_ok, "m_ok");
            this.m_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ok.Name = "m_ok";
            this.m_ok.UseVisualStyleBackColor = true;
            // 
            // FiltersBuilderDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancel;
            this.Controls.Add(splitContainer1);
            this.Controls.Add(this.m_commandPanel);
            this.MinimizeBox = false;
            this.Name = "FiltersBuilderDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.FiltersBuilderDialog_Load);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
            splitContainer1.ResumeLayout(false);
            this.m_commandPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private ModuleTreeControl m_moduleTree;
        private System.Windows.Forms.Panel m_commandPanel;
        private System.Windows.Forms.Button m_cancel;
        private System.Windows.Forms.Button m_ok;
        private FiltersPanel m_filtersPanel;
    }
}
