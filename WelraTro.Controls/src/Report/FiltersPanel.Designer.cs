namespace WelraTro.Controls.Report
{
    partial class FiltersPanel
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

        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FiltersPanel));
            this.m_ultraGroup = new Infragistics.Win.Misc.UltraGroupBox();
            this.m_contentPanel = new TableLayoutPanelEx();
            ((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).BeginInit();
            this.m_ultraGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ultraGroup
            // 
            this.m_ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.RectangularSolid;
            this.m_ultraGroup.CaptionAlignment = Infragistics.Win.Misc.GroupBoxCaptionAlignment.Near;
            this.m_ultraGroup.Controls.Add(this.m_contentPanel);
            resources.ApplyResources(this.m_ultraGroup, "m_ultraGroup");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.m_ultraGroup.HeaderAppearance = appearance1;
            this.m_ultraGroup.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.m_ultraGroup.HeaderPosition = Infragistics.Win.Misc.GroupBoxHeaderPosition.TopInsideBorder;
            this.m_ultraGroup.Name = "m_ultraGroup";
            // 
            // m_contentPanel
            // 
            this.m_contentPanel.AllowDrop = true;
            resources.ApplyResources(this.m_contentPanel, "m_contentPanel");
            this.m_contentPanel.Name = "m_contentPanel";
            this.m_contentPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_contentPanel_DragDrop);
            this.m_contentPanel.DragOver += new System.Windows.Forms.DragEventHandler(this.m_contentPanel_DragOver);
            // 
            // FiltersPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ultraGroup);
            this.DoubleBuffered = true;
            this.Name = "FiltersPanel";
            ((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).EndInit();
            this.m_ultraGroup.ResumeLayout(false);
            this.m_ultraGroup.PerformLayout();
            this.ResumeLayout(false);
        }

        private TableLayoutPanelEx m_contentPanel;
        private Infragistics.Win.Misc.UltraGroupBox m_ultraGroup;
    }
}
