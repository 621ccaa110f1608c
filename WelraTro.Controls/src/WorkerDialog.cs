/*
 * Shows a progress window bound to an ExtendedBackgroundWorker. The worker's ProgressChanged
 * events drive the bar and description, a 250 ms timer updates the elapsed-time label, and the
 * abort button stops the worker and closes the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using WelraTro.Toolkit.Threading;
using WelraTro.Toolkit;

namespace WelraTro.Controls
{
    public class WorkerDialog : Form
    {
        ExtendedBackgroundWorker m_worker;
        Stopwatch m_stopw;

        private IContainer components;
        private Button btnAbort;
        private PictureBox pictureBox1;
        private Label lblDescription;
        private Label lblTime;
        private ProgressBar progressBar;
        private Label lblStopw;
        private System.Windows.Forms.Timer timer;
        private Label lblElapsed;

        /// <summary>
        /// ProgressBar.Value throws if the value falls outside the bar's Minimum..Maximum range.
        /// </summary>
        public int Percentage
        {
            set { progressBar.Value = value; }
        }

		public string Description
		{
			get { return lblDescription.Text; }
			set
			{
				lblDescription.Text = value;
			}
		}

		public bool ShowWaitingMessage
		{
			get { return lblTime.Visible; }
			set { lblTime.Visible = value;
			}
		}

		public void EnableAbort(bool enable)
		{
			btnAbort.Enabled = enable;
			btnAbort.Visible = enable;
		}

		public ExtendedBackgroundWorker Worker
		{
			get { return m_worker; }
		}

        public WorkerDialog(ExtendedBackgroundWorker worker, bool autoClose = false)
        {
            InitializeComponent();

            m_worker = worker;

            // The bar stays in marquee style unless the worker reports progress, in which case it
            // switches to continuous and follows ProgressChanged.
            if (worker.WorkerReportsProgress)
            {
                progressBar.Style = ProgressBarStyle.Continuous;
                worker.ProgressChanged += worker_ProgressChanged;
            }

            lblDescription.Text = "";
            lblStopw.Text = "";

			// Abort is visible only when the worker supports cancellation; EnableAbort can later
			// override this.
			btnAbort.Visible = worker.WorkerSupportsCancellation;

            // With autoClose, the dialog closes itself when the worker completes; otherwise the
            // caller must close it.
            if (autoClose)
				m_worker.RunWorkerCompleted += (s, e)=>Close();

			m_stopw = new Stopwatch();
			m_stopw.Start();
			timer.Start();
        }

        private void btnAbort_Click(object sender, EventArgs e)
        {
            m_worker.Abort();
            this.Close();
        }

		private void timer_Tick(object sender, EventArgs e)
		{
			// Integer division truncates to whole seconds, so 2750 ms shows as 2 s.
			lblStopw.Text = StringUtils.ToString(TimeSpan.FromSeconds(m_stopw.ElapsedMilliseconds / 1000));
		}

		void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// A non-blank string in UserState replaces the description, while other states keep
			// the current text.
			progressBar.Value = e.ProgressPercentage;

			var s = e.UserState as string;
			if (!string.IsNullOrWhiteSpace(s))
				Description = s;

			this.progressBar.Refresh();
		}

		private void WorkerDialog_Load(object sender, EventArgs e)
		{
			// Restarting on Load makes the elapsed time count from when the dialog appears rather
			// than from construction.
			m_stopw.Restart();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			var resources = new ComponentResourceManager(typeof(WorkerDialog));
			this.btnAbort = new Button();
			this.pictureBox1 = new PictureBox();
			this.lblDescription = new Label();
			this.lblTime = new Label();
			this.progressBar = new ProgressBar();
			this.lblStopw = new Label();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.lblElapsed = new Label();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			this.SuspendLayout();
			// 
			// btnAbort
			// 
			resources.ApplyResources(this.btnAbort, "btnAbort");
			this.btnAbort.DialogResult = DialogResult.Abort;
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.UseVisualStyleBackColor = true;
			this.btnAbort.Click += new EventHandler(this.btnAbort_Click);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Name = "lblDescription";
			// 
			// lblTime
			// 
			resources.ApplyResources(this.lblTime, "lblTime");
			this.lblTime.Name = "lblTime";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.MarqueeAnimationSpeed = 35;
			this.progressBar.Name = "progressBar";
			this.progressBar.Style = ProgressBarStyle.Marquee;
			// 
			// lblStopw
			// 
			resources.ApplyResources(this.lblStopw, "lblStopw");
			this.lblStopw.Name = "lblStopw";
			// 
			// timer
			// 
			this.timer.Interval = 250;
			this.timer.Tick += new EventHandler(this.timer_Tick);
			// 
			// lblElapsed
			// 
			resources.ApplyResources(this.lblElapsed, "lblElapsed");
			this.lblElapsed.Name = "lblElapsed";
			// 
			// WorkerDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.ControlBox = false;
			this.Controls.Add(this.lblElapsed);
			this.Controls.Add(this.lblStopw);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.lblTime);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnAbort);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WorkerDialog";
			this.ShowInTaskbar = false;
			this.Load += new EventHandler(this.WorkerDialog_Load);
			((ISupportInitialize)this.pictureBox1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    }
}
