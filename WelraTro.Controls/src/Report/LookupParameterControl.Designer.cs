namespace WelraTro.Controls.Report
{
    partial class LookupParameterControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox m_value;
        private CommandLink m_create;
        private System.Windows.Forms.ListBox m_names;
        private System.Windows.Forms.PictureBox m_image;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LookupParameterControl));
            this.m_value = new System.Windows.Forms.TextBox();
            this.m_names = new System.Windows.Forms.ListBox();
            this.m_create = new CommandLink();
            this.m_image = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Panel panel2 = new System.Windows.Forms.Panel();
            System.Windows.Forms.GroupBox groupBox2 = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            panel2.SuspendLayout();
            groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_image)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            resources.ApplyResources(panel2, "panel2");
            panel2.Controls.Add(this.m_value);
            panel2.Name = "panel2";
            // 
            // m_value
            // 
            resources.ApplyResources(this.m_value, "m_value");
            this.m_value.Name = "m_value";
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(this.m_names);
            groupBox2.Controls.Add(label1);
            groupBox2.Controls.Add(this.m_create);
            groupBox2.Controls.Add(this.m_image);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // m_names
            // 
            resources.ApplyResources(this.m_names, "m_names");
            this.m_names.FormattingEnabled = true;
            this.m_names.Name = "m_names";
            this.m_names.SelectedValueChanged += new System.EventHandler(this.m_names_SelectedValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = System.Drawing.Color.FromArgb(0, 42, 144);
            label1.Name = "label1";
            // 
            // m_create
            // 
            resources.ApplyResources(this.m_create, "m_create");
            this.m_create.Name = "m_create";
            this.m_create.UseVisualStyleBackColor = true;
            this.m_create.Click += new System.EventHandler(this.m_create_Click);
            // 
            // m_image
            // 
            resources.ApplyResources(this.m_image, "m_image");
            this.m_image.Name = "m_image";
            this.m_image.TabStop = false;
            // 
            // LookupParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox2);
            this.Controls.Add(panel2);
            this.Name = "LookupParameterControl";
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_image)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
