namespace WelraTro.Controls.General
{
	partial class AvalonEditor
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

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_avalonElementHost = new System.Windows.Forms.Integration.ElementHost();
			this.SuspendLayout();
			// 
			// m_avalonElementHost
			// 
			this.m_avalonElementHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_avalonElementHost.Location = new System.Drawing.Point(0, 0);
			this.m_avalonElementHost.Name = "m_avalonElementHost";
			this.m_avalonElementHost.Size = new System.Drawing.Size(363, 167);
			this.m_avalonElementHost.TabIndex = 0;
			this.m_avalonElementHost.Text = "elementHost1";
			this.m_avalonElementHost.Child = null;
			// 
			// AvalonKPIEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_avalonElementHost);
			this.Name = "AvalonKPIEditor";
			this.Size = new System.Drawing.Size(363, 167);
			this.Load += new System.EventHandler(this.AvalonKPIEditor_Load);
			this.ResumeLayout(false);

		}


		#endregion

		private System.Windows.Forms.Integration.ElementHost m_avalonElementHost;
	}
}
