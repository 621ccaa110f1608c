namespace WelraTro.Controls.Configuration
{
    partial class KpiEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KpiEditor));
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_ok = new System.Windows.Forms.Button();
            this.m_listHeader = new ListHeader();
            this.m_kpiEditorControl = new KpiEditorControl();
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
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.m_ok);
            this.panel2.Controls.Add(m_cancel);
            this.panel2.Name = "panel2";
            // 
            // m_ok
            // 
            resources.ApplyResources(this.m_ok, "m_ok");
            this.m_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ok.Name = "m_ok";
            this.m_ok.UseVisualStyleBackColor = true;
            this.m_ok.Click += new System.EventHandler(this.m_ok_Click);
            // 
            // m_listHeader
            // 
            resources.ApplyResources(this.m_listHeader, "m_listHeader");
            this.m_listHeader.Image = null;
            this.m_listHeader.Name = "m_listHeader";
            this.m_listHeader.TabStop = false;
            // 
            // m_kpiEditorControl
            // 
            resources.ApplyResources(this.m_kpiEditorControl, "m_kpiEditorControl");
            this.m_kpiEditorControl.Context = null;
            this.m_kpiEditorControl.KpiNode = null;
            this.m_kpiEditorControl.Name = "m_kpiEditorControl";
            this.m_kpiEditorControl.ValidationResult = null;
            this.m_kpiEditorControl.ContainsErrorsChanged += new KpiEditorControl.FormulaErrorChangedEventHandler(this.m_kpiEditorControl_ContainsErrorsChanged);
            // 
            // KpiEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_kpiEditorControl);
            this.Controls.Add(this.m_listHeader);
            this.Controls.Add(this.panel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "KpiEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.KpiEditor_FormClosing);
            this.Load += new System.EventHandler(this.KpiSetDialog_Load);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button m_ok;
        private ListHeader m_listHeader;
        private KpiEditorControl m_kpiEditorControl;
    }
}
