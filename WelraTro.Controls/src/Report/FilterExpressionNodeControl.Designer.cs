namespace WelraTro.Controls.Report
{
    partial class FilterExpressionNodeControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterExpressionNodeControl));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.DeleteButton = new Infragistics.Win.Misc.UltraButton();
            this.m_nodePath = new Infragistics.Win.Misc.UltraLabel();
            this.EditButton = new Infragistics.Win.Misc.UltraButton();
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_headerRow = new System.Windows.Forms.Panel();
            this.m_contentPanel = new TableLayoutPanelEx();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.m_headerRow.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // DeleteButton
            // 
            resources.ApplyResources(this.DeleteButton, "DeleteButton");
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.DeleteButton.Appearance = appearance1;
            this.DeleteButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005Button;
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.ShowFocusRect = false;
            this.DeleteButton.ShowOutline = false;
            this.ToolTip.SetToolTip(this.DeleteButton, resources.GetString("DeleteButton.ToolTip"));
            this.DeleteButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // m_nodePath
            // 
            resources.ApplyResources(this.m_nodePath, "m_nodePath");
            appearance3.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            resources.ApplyResources(appearance3, "appearance3");
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            appearance3.ForceApplyResources = "FontData|";
            this.m_nodePath.Appearance = appearance3;
            this.m_nodePath.Name = "m_nodePath";
            this.m_nodePath.WrapText = false;
            // 
            // EditButton
            // 
            resources.ApplyResources(this.EditButton, "EditButton");
            appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.EditButton.Appearance = appearance2;
            this.EditButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005Button;
            this.EditButton.Name = "EditButton";
            this.EditButton.ShowFocusRect = false;
            this.EditButton.ShowOutline = false;
            this.EditButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // m_headerRow
            // 
            this.m_headerRow.Controls.Add(this.m_nodePath);
            this.m_headerRow.Controls.Add(this.EditButton);
            this.m_headerRow.Controls.Add(this.DeleteButton);
            this.m_headerRow.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.m_headerRow, "m_headerRow");
            this.m_headerRow.Name = "m_headerRow";
            // 
            // m_contentPanel
            // 
            resources.ApplyResources(this.m_contentPanel, "m_contentPanel");
            this.m_contentPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_contentPanel.Name = "m_contentPanel";
            this.m_contentPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.m_contentPanel_ControlChanged);
            this.m_contentPanel.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.m_contentPanel_ControlChanged);
            // 
            // FilterExpressionNodeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.m_contentPanel);
            this.Controls.Add(this.m_headerRow);
            this.Name = "FilterExpressionTreeControl";
            this.Load += new System.EventHandler(this.FilterExpressionTreeControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.m_headerRow.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public Infragistics.Win.Misc.UltraButton DeleteButton;
        private Infragistics.Win.Misc.UltraLabel m_nodePath;
        public Infragistics.Win.Misc.UltraButton EditButton;
        private System.Windows.Forms.ToolTip ToolTip;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel m_headerRow;
        private TableLayoutPanelEx m_contentPanel;
    }
}
