/*
 * Shows a borderless, wait-cursor modal form that runs a BackgroundWorker while it is open and
 * closes itself a second after the work ends. The constructor hooks the worker's events, Load
 * starts the worker, ProgressChanged moves the bar and may replace the caption, and
 * RunWorkerCompleted fills the bar and arms a timer whose tick closes the form. The static Show
 * overloads wrap a DoWork handler in a new worker, size and title the dialog, and block in
 * ShowDialog until it closes. The bar stays in marquee style unless the worker reports progress.
 */
using DesktopLauncher.Resources;
using WelraTro.Toolkit.Forms;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DesktopLauncher.Forms
{
    public class BackgroundWorkerDialog : Form
    {
        private readonly BackgroundWorker m_worker;
        private IContainer components;
        private Label m_caption;
        private System.Windows.Forms.Timer m_closeTimer;
        private ProgressBar m_progressBar;

        #region Public Methods

        /// <summary>
        /// Set WorkerReportsProgress on the worker before this call, because the flag is read only
        /// here to pick the bar style and hook ProgressChanged.
        /// </summary>
        public BackgroundWorkerDialog(string caption, BackgroundWorker worker)
        {
            InitializeComponent();

            m_caption.Text = caption;

            if (worker.WorkerReportsProgress)
            {
                // start off with a non-marquee style progress bar
                m_progressBar.Style = ProgressBarStyle.Continuous;
                worker.ProgressChanged += m_worker_ProgressChanged;
            }

            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            m_worker = worker;
        }

        public string Caption
        {
            get
            {
                string txt = null;

                UIHelper.SyncInvoke(this, new MethodInvoker(() => txt = m_caption.Text));
                return txt;
            }
            set => UIHelper.SyncInvoke(this, new MethodInvoker(() => m_caption.Text = value));
        }

        #region Show Methods

        public static void Show(IWin32Window owner, string caption, string title, DoWorkEventHandler fct)
        {
            Show(owner, caption, title, fct, false, 0);
        }

        public static void Show(IWin32Window owner, string caption, string title, bool reportProgress, int width,
                                DoWorkEventHandler fct)
        {
            Show(owner, caption, title, fct, reportProgress, width);
        }

        public static void Show(IWin32Window owner, string caption, string title, DoWorkEventHandler fct,
                                bool reportProgress, int width)
        {
            var worker = new BackgroundWorker {
                WorkerReportsProgress = reportProgress
            };
            worker.DoWork += fct;

            var dlg = new BackgroundWorkerDialog(caption, worker);
            // Widths of 100 or less, such as the default 0, keep the designer size; a larger
            // width, say 400, gives a 400 by 100 dialog.
            if (width > 100)
            {
                dlg.Width = width;
                dlg.Height = 100;
            }
            if (!string.IsNullOrWhiteSpace(title))
            {
                dlg.Text = title;
            }
            // With no owner the dialog centres on the screen instead.
            if (owner == null)
            {
                dlg.StartPosition = FormStartPosition.CenterScreen;
            }
            dlg.ShowDialog(owner);
        }

        #endregion // Show Methods

        #endregion // Public Methods

        #region Event Handlers

        /// <summary>
        /// The dialog itself is passed as the DoWork argument, so the handler can reach it, for
        /// example to set Caption; TopMost is switched on and off around the start to raise the
        /// dialog without keeping it pinned above other windows.
        /// </summary>
        private void BackgroundWorkerDialog_Load(object sender, EventArgs e)
        {
            TopMost = true;
            m_worker.RunWorkerAsync(this);
            TopMost = false;
        }

        private void m_worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            m_progressBar.Value = e.ProgressPercentage;

            // The task may use this as a means of providing new status messages prior to reporting
            // the progress, therefore we would need to update the caption here.
            if (e.UserState is string msg && !string.IsNullOrWhiteSpace(msg))
            {
                Caption = msg;
            }

            m_progressBar.Refresh();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Just in case, if ProgressChanged was never reported:
            m_progressBar.Value = 100;
            m_progressBar.Refresh();

            // Closing waits for the timer's 1000 ms interval, so the full bar stays visible
            // briefly before the form goes.
            m_closeTimer.Enabled = true;
        }

        private void m_closeTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so the tick closes the form only once.
            m_closeTimer.Enabled = false;
            Close();
        }

        #endregion // Event Handlers

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(BackgroundWorkerDialog));
            m_caption = new Label();
            m_closeTimer = new System.Windows.Forms.Timer(components);
            m_progressBar = new ProgressBar();
            SuspendLayout();
            // 
            // m_caption
            // 
            resources.ApplyResources(m_caption, "m_caption");
            m_caption.AutoEllipsis = true;
            m_caption.ForeColor = System.Drawing.SystemColors.Window;
            m_caption.Name = "m_caption";
            m_caption.UseWaitCursor = true;
            // 
            // m_closeTimer
            // 
            m_closeTimer.Interval = 1000;
            m_closeTimer.Tick += m_closeTimer_Tick;
            // 
            // m_progressBar
            // 
            resources.ApplyResources(m_progressBar, "m_progressBar");
            m_progressBar.BackColor = System.Drawing.SystemColors.Window;
            m_progressBar.Name = "m_progressBar";
            m_progressBar.Style = ProgressBarStyle.Marquee;
            m_progressBar.UseWaitCursor = true;
            // 
            // BackgroundWorkerDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(46, 55, 69);
            ControlBox = false;
            Controls.Add(m_progressBar);
            Controls.Add(m_caption);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BackgroundWorkerDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            UseWaitCursor = true;
            Load += BackgroundWorkerDialog_Load;
            ResumeLayout(false);
        }
    }
}
