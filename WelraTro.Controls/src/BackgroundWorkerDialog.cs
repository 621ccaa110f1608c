/*
 * Runs a BackgroundWorker behind a modal, borderless-style wait dialog that shows an animated
 * image, a caption and either a marquee or a percentage progress bar. The static Show overloads
 * build the worker from a DoWork handler, create the dialog and block in ShowDialog. The dialog's
 * Load handler starts the worker, passing the dialog itself as the argument so the work can update
 * Caption. When the worker finishes, its error is stored, the bar is filled and a one-second timer
 * closes the form, after which Show rethrows any stored error.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls
{
    /// <summary>
    /// This form shows the progress of a background worker and closes when the work is done.
    /// </summary>
    public class BackgroundWorkerDialog : Form
    {
        /// <summary>
        /// Set once in the constructor; the worker is started only from the Load handler, so all
        /// its handlers are attached before it runs.
        /// </summary>
        private readonly BackgroundWorker m_worker;
        /// <summary>
        /// Written by the completion handler and read by Show after ShowDialog returns; null means
        /// the work finished without an exception.
        /// </summary>
        private Exception m_error;
        private System.ComponentModel.IContainer components;
        private PictureBox m_statusLoading;
        private Label m_caption;
        private Timer m_closeTimer;
        private ProgressBar m_progressBar;


        /// <summary>
        /// Attaches the progress and completion handlers but does not start the worker, which
        /// happens on Load.
        /// </summary>
        public BackgroundWorkerDialog(string caption, BackgroundWorker worker)
        {
            InitializeComponent();
            m_statusLoading.Image = Resources.loader;
            m_caption.Text = caption;
            // The designer sets a marquee style; it is switched to continuous only when the worker
            // reports percentages, otherwise the bar is hidden and only the animation shows
            // progress.
            if (worker.WorkerReportsProgress)
            {
                m_progressBar.Style = ProgressBarStyle.Continuous;
                worker.ProgressChanged += m_worker_ProgressChanged;
            }
            else
            {
                m_progressBar.Visible = false;
            }

            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            m_worker = worker;
        }


        /// <summary>
        /// Both accessors go through UIHelper.SyncInvoke so the DoWork handler, which receives this
        /// dialog as its argument, can use Caption from the worker thread; the getter returns the
        /// text captured by the delegate, so it depends on that delegate having run before
        /// SyncInvoke returns.
        /// </summary>
        public string Caption
        {
            get
            {
                string txt = null;
                UIHelper.SyncInvoke(this,
                    () => { txt = m_caption.Text; });
                return txt;
            }
            set { UIHelper.SyncInvoke(this, () => { m_caption.Text = value; }); }
        }


        /// <summary>
        /// Shows a marquee bar at the resource-defined size.
        /// </summary>
        public static void Show(IWin32Window owner, string caption, string title, DoWorkEventHandler fct)
        {
            Show(owner, caption, title, fct, false, 0);
        }


        /// <summary>
        /// Same as the main overload with the flag and width placed before the handler.
        /// </summary>
        public static void Show(IWin32Window owner, string caption, string title, bool reportProgress, int width,
            DoWorkEventHandler fct)
        {
            Show(owner, caption, title, fct, reportProgress, width);
        }


        /// <summary>
        /// A width of 100 or less keeps the resource-defined size; a larger one also fixes the
        /// height, for example width 400 gives a 400 by 100 dialog.
        /// </summary>
        public static void Show(IWin32Window owner, string caption, string title, DoWorkEventHandler fct,
            bool reportProgress, int width)
        {
            var worker = new BackgroundWorker {WorkerReportsProgress = reportProgress};
            worker.DoWork += fct;

            var dlg = new BackgroundWorkerDialog(caption, worker);
            if (width > 100)
            {
                dlg.Width = width;
                dlg.Height = 100;
            }

            if (!string.IsNullOrWhiteSpace(title))
            {
                dlg.Text = title;
            }

            // With no owner the dialog is centered on the screen; otherwise the start position
            // from the resources applies.
            if (owner == null)
            {
                dlg.StartPosition = FormStartPosition.CenterScreen;
            }

            dlg.ShowDialog(owner);
            if (dlg.m_error != null)
            {
                // The worker's exception is wrapped so the caller sees it as the inner exception,
                // thrown on the thread that called Show.
                throw new TargetInvocationException(dlg.m_error);
            }
        }


        #region Event Handlers

        private void BackgroundWorkerDialog_Load(object sender, EventArgs e)
        {
            // Passing the dialog as the argument lets the DoWork handler reach Caption through
            // DoWorkEventArgs.Argument.
            m_worker.RunWorkerAsync(this);
        }


        private void m_worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The reported percentage is assigned without clamping, so it must lie within the
            // bar's range.
            m_progressBar.Value = e.ProgressPercentage;

            // A string user state replaces the caption; null, non-string or whitespace-only states
            // leave it unchanged.
            string caption = e.UserState as string;
            if (!string.IsNullOrWhiteSpace(caption))
            {
                Caption = caption;
            }

            m_progressBar.Refresh();
        }


        /// <summary>
        /// Keeps the error for Show, fills the bar and starts the close timer instead of closing at
        /// once, so the finished state stays visible for the timer's 1000 ms interval.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_error = e.Error;
            m_progressBar.Value = 100;
            m_progressBar.Refresh();
            m_closeTimer.Enabled = true;
        }


        private void m_closeTimer_Tick(object sender, EventArgs e)
        {
            // Disabling first stops the timer from ticking again while the form is closing.
            m_closeTimer.Enabled = false;
            Close();
        }

        #endregion


        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The close timer was created inside components, so disposing the container also
            // disposes the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BackgroundWorkerDialog));
            this.m_statusLoading = new System.Windows.Forms.PictureBox();
            this.m_caption = new System.Windows.Forms.Label();
            this.m_closeTimer = new System.Windows.Forms.Timer(this.components);
            this.m_progressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.m_statusLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // m_statusLoading
            // 
            resources.ApplyResources(this.m_statusLoading, "m_statusLoading");
            this.m_statusLoading.Name = "m_statusLoading";
            this.m_statusLoading.TabStop = false;
            this.m_statusLoading.UseWaitCursor = true;
            // 
            // m_caption
            // 
            resources.ApplyResources(this.m_caption, "m_caption");
            this.m_caption.AutoEllipsis = true;
            this.m_caption.Name = "m_caption";
            this.m_caption.UseWaitCursor = true;
            // 
            // m_closeTimer
            // 
            this.m_closeTimer.Interval = 1000;
            this.m_closeTimer.Tick += new System.EventHandler(this.m_closeTimer_Tick);
            // 
            // m_progressBar
            // 
            resources.ApplyResources(this.m_progressBar, "m_progressBar");
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.m_progressBar.UseWaitCursor = true;
            // 
            // BackgroundWorkerDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ControlBox = false;
            this.Controls.Add(this.m_caption);
            this.Controls.Add(this.m_progressBar);
            this.Controls.Add(this.m_statusLoading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackgroundWorkerDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseWaitCursor = true;
            this.Load += new System.EventHandler(this.BackgroundWorkerDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_statusLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
