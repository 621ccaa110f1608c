namespace WelraTro.Controls
{
  partial class BrowserWindow
  {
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserWindow));
      this.webBrowser = new System.Windows.Forms.WebBrowser();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.navBack = new System.Windows.Forms.ToolStripButton();
      this.navForward = new System.Windows.Forms.ToolStripButton();
      this.navStop = new System.Windows.Forms.ToolStripButton();
      this.navRefresh = new System.Windows.Forms.ToolStripButton();
      this.navHome = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.navPrint = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.navTitle = new System.Windows.Forms.ToolStripLabel();
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
      this.toolStrip.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // webBrowser
      // 
      resources.ApplyResources(this.webBrowser, "webBrowser");
      this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
      this.webBrowser.Name = "webBrowser";
      this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
      this.webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
      // 
      // toolStrip
      // 
      resources.ApplyResources(this.toolStrip, "toolStrip");
      this.toolStrip.BackColor = System.Drawing.SystemColors.Window;
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.navBack,
            this.navForward,
            this.navStop,
            this.navRefresh,
            this.navHome,
            this.toolStripSeparator1,
            this.navPrint,
            this.toolStripSeparator2,
            this.navTitle});
      this.toolStrip.Name = "toolStrip";
      // 
      // navBack
      // 
      resources.ApplyResources(this.navBack, "navBack");
      this.navBack.Name = "navBack";
      this.navBack.Click += new System.EventHandler(this.navBack_Click);
      // 
      // navForward
      // 
      resources.ApplyResources(this.navForward, "navForward");
      this.navForward.Name = "navForward";
      this.navForward.Click += new System.EventHandler(this.navForward_Click);
      // 
      // navStop
      // 
      resources.ApplyResources(this.navStop, "navStop");
      this.navStop.Name = "navStop";
      this.navStop.Click += new System.EventHandler(this.navStop_Click);
      // 
      // navRefresh
      // 
      resources.ApplyResources(this.navRefresh, "navRefresh");
      this.navRefresh.Name = "navRefresh";
      this.navRefresh.Click += new System.EventHandler(this.navRefresh_Click);
      // 
      // navHome
      // 
      resources.ApplyResources(this.navHome, "navHome");
      this.navHome.Name = "navHome";
      this.navHome.Click += new System.EventHandler(this.navHome_Click);
      // 
      // toolStripSeparator1
      // 
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      // 
      // navPrint
      // 
      resources.ApplyResources(this.navPrint, "navPrint");
      this.navPrint.Name = "navPrint";
      this.navPrint.Click += new System.EventHandler(this.navPrint_Click);
      // 
      // toolStripSeparator2
      // 
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      // 
      // navTitle
      // 
      resources.ApplyResources(this.navTitle, "navTitle");
      this.navTitle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.navTitle.Name = "navTitle";
      // 
      // statusStrip
      // 
      resources.ApplyResources(this.statusStrip, "statusStrip");
      this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.progressBar});
      this.statusStrip.Name = "statusStrip";
      // 
      // progressBar
      // 
      resources.ApplyResources(this.progressBar, "progressBar");
      this.progressBar.Name = "progressBar";
      this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      // 
      // BrowserWindow
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.webBrowser);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.toolStrip);
      this.Name = "BrowserWindow";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrowserWindow_FormClosing);
      this.Load += new System.EventHandler(this.BrowserWindow_Load);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.WebBrowser webBrowser;
    private System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripButton navBack;
    private System.Windows.Forms.ToolStripButton navForward;
    private System.Windows.Forms.ToolStripButton navStop;
    private System.Windows.Forms.ToolStripButton navRefresh;
    private System.Windows.Forms.ToolStripButton navHome;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton navPrint;
    private System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.ToolStripProgressBar progressBar;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripLabel navTitle;
  }
}
