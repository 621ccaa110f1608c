namespace WelraTro.Controls.Configuration
{
    partial class ExpressionsDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpressionsDialog));
            this.listHeader1 = new ListHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_expressionsControl = new ExpressionsControl();
            System.Windows.Forms.Button m_cancel = new System.Windows.Forms.Button();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cancel
            // 
            resources.ApplyResources(m_cancel, "m_cancel");
            m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            m_cancel.Name = "m_cancel";
            m_cancel.UseVisualStyleBackColor = true;
            // 
            // listHeader1
            // 
            resources.ApplyResources(this.listHeader1, "listHeader1");
            this.listHeader1.Image = null;
            this.listHeader1.Name = "listHeader1";
            this.listHeader1.TabStop = false;
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(m_cancel);
            this.panel2.Name = "panel2";
            // 
            // m_expressionsControl
            // 
            resources.ApplyResources(this.m_expressionsControl, "m_expressionsControl");
            this.m_expressionsControl.BackColor = System.Drawing.SystemColors.Window;
            this.m_expressionsControl.Context = null;
            this.m_expressionsControl.Name = "m_expressionsControl";
            // 
            // ExpressionsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = m_cancel;
            this.Controls.Add(this.m_expressionsControl);
            this.Controls.Add(this.listHeader1);
            this.Controls.Add(this.panel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExpressionsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.ExpressionsDialog_Load);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private ExpressionsControl m_expressionsControl;
        private ListHeader listHeader1;
    }
}
