namespace WelraTro.Controls
{
	partial class WizardDialog
	{
		// <summary>
		// Required designer variable.
		// </summary>
        private System.ComponentModel.IContainer components;

		// <summary>
		// Clean up any resources being used.
		// </summary>
		// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		// <summary>
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardDialog));
            this.m_commandPanel = new System.Windows.Forms.Panel();
            this.m_help = new System.Windows.Forms.Button();
            this.m_previous = new System.Windows.Forms.Button();
            this.m_next = new System.Windows.Forms.Button();
            this.m_cancel = new System.Windows.Forms.Button();
            this.ContentPanel = new System.Windows.Forms.Panel();
            this.m_commandPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_commandPanel
            // 
            this.m_commandPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_commandPanel.Controls.Add(this.m_help);
            this.m_commandPanel.Controls.Add(this.m_previous);
            this.m_commandPanel.Controls.Add(this.m_next);
            this.m_commandPanel.Controls.Add(this.m_cancel);
            resources.ApplyResources(this.m_commandPanel, "m_commandPanel");
            this.m_commandPanel.Name = "m_commandPanel";
            // 
            // m_help
            // 
            this.m_help.FlatAppearance.BorderSize = 0;
            this.m_help.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.m_help.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this.m_help, "m_help");
            this.m_help.Name = "m_help";
            this.m_help.UseVisualStyleBackColor = true;
            this.m_help.Click += new System.EventHandler(this.m_help_Click);
            // 
            // m_previous
            // 
            resources.ApplyResources(this.m_previous, "m_previous");
            this.m_previous.Name = "m_previous";
            this.m_previous.UseVisualStyleBackColor = true;
            this.m_previous.Click += new System.EventHandler(this.m_previous_Click);
            // 
            // m_next
            // 
            resources.ApplyResources(this.m_next, "m_next");
            this.m_next.Name = "m_next";
            this.m_next.UseVisualStyleBackColor = true;
            this.m_next.Click += new System.EventHandler(this.m_next_Click);
            // 
            // m_cancel
            // 
            resources.ApplyResources(this.m_cancel, "m_cancel");
            this.m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel.Name = "m_cancel";
            this.m_cancel.UseVisualStyleBackColor = true;
            this.m_cancel.Click += new System.EventHandler(this.m_cancel_Click);
            // 
            // ContentPanel
            // 
            this.ContentPanel.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            this.ContentPanel.Name = "ContentPanel";
            // 
            // WizardDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ContentPanel);
            this.Controls.Add(this.m_commandPanel);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.WizardDialog_Load);
            this.m_commandPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

        private System.Windows.Forms.Panel m_commandPanel;
		private System.Windows.Forms.Button m_previous;
		private System.Windows.Forms.Button m_next;
		private System.Windows.Forms.Button m_cancel;
		protected System.Windows.Forms.Panel ContentPanel;
        protected System.Windows.Forms.Button m_help;
	}
}
