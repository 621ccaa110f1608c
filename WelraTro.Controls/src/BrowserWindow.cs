/*
 * Hosts a WebBrowser in a reusable window with back, forward, stop, refresh, home and print
 * buttons. Navigate loads a URL and Show(owner, html) loads literal HTML. Each one remembers its
 * source for the home button and marks the next navigation as the first page, so that load is
 * never diverted. When ExternalLinks is set, later link clicks are cancelled and web or mail links
 * are handed to the shell. A user close only hides the form, so the same instance can be shown
 * again.
 */
using System;
using System.Windows.Forms;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls
{
  public partial class BrowserWindow : Form
  {
    /// <summary>
    /// Last URL passed to Navigate; the home button reloads it whenever it is not empty.
    /// </summary>
    protected string Url { get; set; }

    /// <summary>
    /// HTML passed to Show(owner, html); the home button falls back to it when Url is empty.
    /// </summary>
    protected string Content { get; set; }

    public bool ExternalLinks { get; set; }
    /// <summary>
    /// True from a programmatic load until the next Navigating event, so that load is neither
    /// cancelled nor sent to the shell.
    /// </summary>
    private bool m_firstPage = false;

    public BrowserWindow()
    {
      InitializeComponent();

      this.Icon = WelraTro.Framework.Resources.Icon_solrodor;
      navBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
      navForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
      navForward.Image = WelraTro.Framework.Resources.nav_right_blue;
      navStop.DisplayStyle = ToolStripItemDisplayStyle.Image;
      navRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
      navHome.DisplayStyle = ToolStripItemDisplayStyle.Image;
      navPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;

      navStop.Image = WelraTro.Framework.Resources.Img_cross_16;
      navRefresh.Image = WelraTro.Framework.Resources.refresh;
      navHome.Image = WelraTro.Framework.Resources.home;
      navPrint.Image = WelraTro.Framework.Resources.printer;

      webBrowser.DocumentTitleChanged += webBrowser_DocumentTitleChanged;
    }

    public void Navigate(string url)
    {
      Url = url;
      if (!Visible)
        Show();
      m_firstPage = true;
      webBrowser.Navigate(Url);
    }

    public void Show(IWin32Window owner, string html)
    {
      Content = html;
      if (!Visible)
        Show(owner);
      m_firstPage = true;
      webBrowser.DocumentText = html;
    }

    protected void UpdateUI()
    {
      navBack.Enabled = webBrowser.CanGoBack;
      navForward.Enabled = webBrowser.CanGoForward;
    }

    private void BrowserWindow_Load(object sender, EventArgs e)
    {
      webBrowser.ScriptErrorsSuppressed = true;
      // Keeps the back and forward buttons in step with the browser history as it changes.
      webBrowser.CanGoBackChanged += (a, c) => {
        UpdateUI();
      };
      webBrowser.CanGoForwardChanged += (a, c) => {
        UpdateUI();
      };
      webBrowser.Scale(new System.Drawing.SizeF(2f, 2f));
      UpdateUI();
    }

    private void BrowserWindow_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Only a user close is turned into a hide; any other close reason, such as shutdown, lets
      // the form close.
      if(e.CloseReason == CloseReason.UserClosing) {
        this.Hide();
        e.Cancel = true;
      }
    }

    private void navBack_Click(object sender, EventArgs e)
    {
      webBrowser.GoBack();
    }

    private void navForward_Click(object sender, EventArgs e)
    {
      webBrowser.GoForward();
    }

    private void navStop_Click(object sender, EventArgs e)
    {
      webBrowser.Stop();
    }

    private void navRefresh_Click(object sender, EventArgs e)
    {
      webBrowser.Refresh(WebBrowserRefreshOption.Completely);
    }

    private void navHome_Click(object sender, EventArgs e)
    {
      if(!string.IsNullOrEmpty(Url))
        webBrowser.Navigate(Url);
      else
        webBrowser.DocumentText = Content;
    }

    private void navPrint_Click(object sender, EventArgs e)
    {
      webBrowser.ShowPrintDialog();
    }

    private void webBrowser_DocumentTitleChanged(object sender, EventArgs e)
    {
      navTitle.Text = webBrowser.DocumentTitle;
    }

    private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      // With ExternalLinks set, every navigation after the first page is cancelled. Only absolute
      // http, https and mailto links are opened by the shell, and any failure to start them is
      // ignored.
      if(ExternalLinks && !m_firstPage) {
        if(IsWebLink(e.Url)) {
          try {
            System.Diagnostics.Process.Start(e.Url.ToString());
          }
          catch {
          }
        }
        m_firstPage = false;
        e.Cancel = true;
      }
      else if(e.Url.ToString().StartsWith("welratro:")) {
        Close();
      }
      else {
        m_firstPage = false;
        progressBar.Visible = true;
        // Lets the progress bar paint before loading continues; DocumentCompleted hides it again.
        Application.DoEvents();
      }
    }

    private static bool IsWebLink(Uri url)
    {
      return url != null && url.IsAbsoluteUri &&
        (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps || url.Scheme == Uri.UriSchemeMailto);
    }

    private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      Application.DoEvents();
      progressBar.Visible = false;
    }
  }
}
