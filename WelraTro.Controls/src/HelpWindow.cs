/*
 * A single shared help window that wraps a WebBrowser with back, forward, stop, refresh, home and
 * print buttons. ShowTopic builds a URL by formatting the static HelpUrl pattern with the current
 * UI culture name, topic and section. ShowTopic and ShowUrl pass the URL to the shared Default
 * instance, which remembers it as the home page, shows itself if hidden and navigates. When the
 * user closes the window, it is hidden instead of closed, so the same instance can be shown again.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace WelraTro.Controls
{
	public partial class HelpWindow : Form
	{
        /// <summary>
        /// This is the last URL given to Navigate, and the Home button goes back to it.
        /// </summary>
        private string m_url;

        public static string Title { get; set; }
        public static string HelpUrl { get; set; }

        #region instance

        /// <summary>
        /// Created by a static field initializer, so the constructor reads Title during type
        /// initialization.
        /// </summary>
        private static readonly HelpWindow s_default = new HelpWindow();

        public static HelpWindow Default
        {
            get { return s_default; }
        }

        #endregion

        #region ShowTopic

        public static void ShowTopic(string topic)
        {
            ShowTopic(topic, null);
        }

        public static void ShowTopic(string topic, string section)
        {
            Default.Navigate(GetHelpUrl(topic, section));
        }

        public static string GetHelpUrl(string topic, string section)
        {
            // The pattern gets the culture name (such as "en-US") as {0}, the topic as {1} and the
            // section as {2}; a null section formats as empty text. A null HelpUrl makes
            // string.Format throw ArgumentNullException.
            return string.Format(HelpUrl, CultureInfo.CurrentUICulture.Name, topic, section);
        }

        #endregion

        #region ShowUrl

        public static void ShowUrl(string url)
        {
            Default.Navigate(url);
        }

        #endregion

        #region Navigation

        public void Navigate(string url)
        {
            m_url = url;

            // Show is called only when the window is hidden, so a window that is already open is
            // reused.
            if (!Visible)
                Show();

            webBrowser.Navigate(m_url);
        }

        #endregion

        #region form

        public HelpWindow()
        {
            InitializeComponent();

            Icon = Framework.Resources.Icon_help;

            // set dispslay style to image
            navBack.DisplayStyle = 
            navForward.DisplayStyle =
            navStop.DisplayStyle =
            navRefresh.DisplayStyle =
            navHome.DisplayStyle =
            navPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;

            // set images
            navBack.Image = Framework.Resources.nav_left_blue;
            navForward.Image = Framework.Resources.nav_right_blue;
            navStop.Image = Framework.Resources.Img_cross_16;
            navRefresh.Image = Framework.Resources.refresh;
            navHome.Image = Framework.Resources.home;
            navPrint.Image = Framework.Resources.printer;

            // title
            Text = Title;
        }

        void UpdateUI()
        {
			// The button states follow the browser history; UpdateUI is called on load and
			// whenever either flag changes.
			navBack.Enabled = webBrowser.CanGoBack;
			navForward.Enabled = webBrowser.CanGoForward;
        }

        #endregion

        #region form events

        private void HelpWindow_Load(object sender, EventArgs e)
        {
			// The history handlers are attached on Load rather than in the constructor.
			webBrowser.CanGoBackChanged += (a, c) => UpdateUI();
			webBrowser.CanGoForwardChanged += (a, c) => UpdateUI();
			// Control.Scale doubles the browser control's size and location.
			webBrowser.Scale(new System.Drawing.SizeF(2, 2));
            UpdateUI();
        }

        private void HelpWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is cancelled and turned into Hide; closes for other
            // reasons, such as application exit, go through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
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
			webBrowser.Navigate(m_url);
		}

		private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			progressBar.Visible = true;
			// DoEvents lets the progress bar paint before the navigation continues.
			Application.DoEvents();
		}

		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			Application.DoEvents();
			// Every completed document hides the bar, including each frame of a page with frames.
			progressBar.Visible = false;
		}

		private void navPrint_Click(object sender, EventArgs e)
		{
			webBrowser.ShowPrintDialog();
		}

		#endregion
    }
}
