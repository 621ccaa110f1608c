namespace WelraTro.Controls {
  partial class CommandPanel {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandPanel));
      this.m_panel = new GradientPanel();
      this.m_help = new System.Windows.Forms.PictureBox();
      this.m_note = new System.Windows.Forms.Label();
      this.m_image = new System.Windows.Forms.PictureBox();
      this.m_link = new WelraTro.Controls.LinkControl();
      this.m_panel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_help)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_image)).BeginInit();
      this.SuspendLayout();
      // 
      // m_panel
      // 
      resources.ApplyResources(this.m_panel, "m_panel");
      this.m_panel.Border = false;
      this.m_panel.Controls.Add(this.m_help);
      this.m_panel.Controls.Add(this.m_note);
      this.m_panel.Controls.Add(this.m_image);
      this.m_panel.Controls.Add(this.m_link);
      this.m_panel.Name = "m_panel";
      this.m_panel.SelectOnClick = false;
      this.m_panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.m_panel_MouseUp);
      // 
      // m_help
      // 
      resources.ApplyResources(this.m_help, "m_help");
      this.m_help.BackColor = System.Drawing.Color.Transparent;
      this.m_help.Name = "m_help";
      this.m_help.TabStop = false;
      this.m_help.Click += new System.EventHandler(this.m_help_Click);
      // 
      // m_note
      // 
      resources.ApplyResources(this.m_note, "m_note");
      this.m_note.BackColor = System.Drawing.Color.Transparent;
      this.m_note.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(28)))), ((int)(((byte)(85)))));
      this.m_note.Name = "m_note";
      // 
      // m_image
      // 
      resources.ApplyResources(this.m_image, "m_image");
      this.m_image.BackColor = System.Drawing.Color.Transparent;
      this.m_image.Name = "m_image";
      this.m_image.TabStop = false;
      // 
      // m_link
      // 
      resources.ApplyResources(this.m_link, "m_link");
      this.m_link.DisabledLinkColor = System.Drawing.Color.DarkSeaGreen;
      this.m_link.HoverColor = System.Drawing.Color.LimeGreen;
      this.m_link.LinkColor = System.Drawing.Color.Green;
      this.m_link.MaximumSize = new System.Drawing.Size(82, 22);
      this.m_link.MinimumSize = new System.Drawing.Size(82, 22);
      this.m_link.Name = "m_link";
      // 
      // CommandPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_panel);
      this.DoubleBuffered = true;
      this.Name = "CommandPanel";
      this.m_panel.ResumeLayout(false);
      this.m_panel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_help)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_image)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    private System.Windows.Forms.Label m_note;
    private GradientPanel m_panel;
    private System.Windows.Forms.PictureBox m_image;
    private System.Windows.Forms.PictureBox m_help;
    private LinkControl m_link;
  }
}
