using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;

namespace WelraTro.Controls
{
	public class SplashScreen : Form
	{
		/// <summary>
		/// Set by the private Show overloads and cleared in SplashScreen_FormClosing, so a later
		/// Show creates a fresh form.
		/// </summary>
		static SplashScreen s_instance;

		public static SplashScreen Instance
		{
			get { return s_instance; }
		}

		public string Title { get; set; }
		public string SplashscreenFile { get; set; }

		public bool UseCustomVersionFormat { get; set; }

		private IContainer components;
		private Label lblDateTime;
		private Label lblVersion;
		private Label lblCopyright;
		private Label lblTitle;
		private Panel panel1;
		public Label lblStatus;
		private readonly Assembly m_ass;
		private readonly ApplicationContext m_context;
		private readonly Func<Form> m_createMainForm;

		public string Status
		{
			get { return lblStatus.Text; }
			set
			{
				// Refresh repaints the label at once, so the new text appears even while the UI
				// thread is busy loading and not processing paint messages.
				lblStatus.Text = value;
				lblStatus.Refresh();
			}
		}

		private SplashScreen(Assembly ass, bool useCustomVersionFormat)
		{
			InitializeComponent();
			UseCustomVersionFormat = useCustomVersionFormat;
			m_ass = ass;
		}

		private SplashScreen(Assembly ass, ApplicationContext context, Func<Form> createMainForm, bool useCustomVersionFormat)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (createMainForm == null)
				throw new ArgumentNullException("createMainForm");

			InitializeComponent();
			m_ass = ass;
			m_context = context;
			m_createMainForm = createMainForm;
			UseCustomVersionFormat = useCustomVersionFormat;
			Application.Idle += Application_Idle;
		}

		/// <summary>
		/// GetCallingAssembly is taken in each public overload, so the version details come from
		/// the caller's assembly and not from this library.
		/// </summary>
		public static SplashScreen Show()
		{
			return Show(Assembly.GetCallingAssembly(), (string)null, null, false);
		}

		public static SplashScreen Show(string title, string splashFile, bool useCustomVersionFormat)
		{
			return Show(Assembly.GetCallingAssembly(), title, splashFile, useCustomVersionFormat);
		}

		public static SplashScreen Show(ApplicationContext context, Func<Form> createMainForm)
		{
			return Show(Assembly.GetCallingAssembly(), context, createMainForm, false);
		}

		public static SplashScreen Show(ApplicationContext context, Func<Form> createMainForm, bool useCustomVersionFormat)
		{
			return Show(Assembly.GetCallingAssembly(), context, createMainForm, useCustomVersionFormat);
		}

		/// <summary>
		/// The static Show and Close members hide the inherited instance methods with the same
		/// signature. The casts to Control and Form are therefore needed to reach the real window
		/// calls.
		/// </summary>
		static SplashScreen Show(Assembly ass, string title, string splashFile, bool useCustomVersionFormat)
		{
			if (s_instance == null)
			{
				s_instance = new SplashScreen(ass, useCustomVersionFormat)
				{
					Title = title,
					SplashscreenFile = splashFile
				};
				((Control)s_instance).Show();
			}

			return s_instance;
		}

		static SplashScreen Show(Assembly ass, ApplicationContext context, Func<Form> createMainForm, bool useCustomVersionFormat)
		{
			if (s_instance == null)
			{
				s_instance = new SplashScreen(ass, context, createMainForm, useCustomVersionFormat);
				((Control)s_instance).Show();
			}

			return s_instance;
		}

		public static void Close()
		{
			if (s_instance != null)
				((Form)s_instance).Close();
		}

		/// <summary>
		/// Prefers the image file when it exists and loads. A failed load is swallowed and leaves
		/// BackgroundImage null, which falls back to the embedded resource, and only a loaded file
		/// resizes the form. Any other failure is logged rather than thrown, so the splash still
		/// appears.
		/// </summary>
		private void SplashScreen_Load(object sender, EventArgs e)
		{
			try
			{
				var splashFile = SplashscreenFile;
				if (!string.IsNullOrEmpty(splashFile) && File.Exists(splashFile))
				{
					try
					{
						BackgroundImage = Image.FromFile(splashFile);
						this.Size = BackgroundImage.Size;
					}
					catch
					{
					}
				}

				if (BackgroundImage == null)
					BackgroundImage = Resources.SOLRODORSplash;

				// base.Show is used because an unqualified Show inside this class binds to the
				// static overloads. DoEvents then paints the form before the version lookup runs.
				base.Show();
				Application.DoEvents();

				var ai = AssemblyUtils.GetAssemblyInfo(m_ass);
				var dateTime = ai.Version.GetBuildDateTime(UseCustomVersionFormat ? Helpers.GetVersionEpoch(ai) : 2023);

				lblVersion.Text = String.Format(Resources.Version, ai.Version.ToString()).Trim();
				var title = Title ?? ai.Title;
				if (!String.IsNullOrEmpty(title))
					lblTitle.Text = title;

				if (!String.IsNullOrEmpty(ai.InformationalVersion))
					lblTitle.Text += " " + ai.InformationalVersion;

				lblCopyright.Text = string.Format(Resources.Copyright, dateTime.Year, Environment.NewLine);
				lblStatus.Text = Resources.Loading;
				if (SystemInformation.TerminalServerSession)
					this.Opacity = 100;
				else
					UIHelper.FadeIn(this);
			}
			catch (Exception exc)
			{
				Logger.Global.LogError(exc);
			}
		}

		private void SplashScreen_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!SystemInformation.TerminalServerSession)
				UIHelper.FadeOut(this);

			s_instance = null;
		}

		// As winforms processing is busy loading the main form,
		// it may not respond to user input until it finishes processing,
		// we therefore need to process the input and then Close() as soon
		// as the form is idle
		void Application_Idle(object sender, EventArgs e)
		{
			// Unsubscribing first makes this handler run once, and the main form is created only
			// if the context has none. Close here binds to the static Close, which closes the
			// splash through s_instance whether creation succeeded or failed.
			Application.Idle -= Application_Idle;

			if (m_context.MainForm == null)
			{
				try
				{
					var mainForm = m_createMainForm();
					// Owning the splash keeps it above the main form until it closes. If creation
					// fails, the error is logged and shown, and the application exits.
					this.Owner = mainForm;
					m_context.MainForm = mainForm;
					mainForm.Show();
				}
				catch (Exception ex)
				{
					EventLogger.LogError(ex.Message, 1001, ex);
					InfoBox.Show(this, ex);
					Application.Exit();
				}
				finally
				{
					Close();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(SplashScreen));
			this.lblDateTime = new Label();
			this.lblVersion = new Label();
			this.lblCopyright = new Label();
			this.lblTitle = new Label();
			this.panel1 = new Panel();
			this.lblStatus = new Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblDateTime
			// 
			resources.ApplyResources(this.lblDateTime, "lblDateTime");
			this.lblDateTime.BackColor = Color.Transparent;
			this.lblDateTime.ForeColor = Color.FromArgb(104, 105, 107);
			this.lblDateTime.Name = "lblDateTime";
			this.lblDateTime.UseWaitCursor = true;
			// 
			// lblVersion
			// 
			resources.ApplyResources(this.lblVersion, "lblVersion");
			this.lblVersion.BackColor = Color.Transparent;
			this.lblVersion.ForeColor = Color.FromArgb(104, 105, 107);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.UseWaitCursor = true;
			// 
			// lblCopyright
			// 
			resources.ApplyResources(this.lblCopyright, "lblCopyright");
			this.lblCopyright.BackColor = Color.Transparent;
			this.lblCopyright.ForeColor = Color.FromArgb(104, 105, 107);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.UseWaitCursor = true;
			// 
			// lblTitle
			// 
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.BackColor = Color.Transparent;
			this.lblTitle.ForeColor = Color.FromArgb(104, 105, 107);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.UseWaitCursor = true;
			// 
			// panel1
			// 
			this.panel1.BackColor = Color.Transparent;
			this.panel1.Controls.Add(this.lblStatus);
			this.panel1.Controls.Add(this.lblDateTime);
			this.panel1.Controls.Add(this.lblVersion);
			this.panel1.Controls.Add(this.lblCopyright);
			this.panel1.Controls.Add(this.lblTitle);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			this.panel1.UseWaitCursor = true;
			// 
			// lblStatus
			// 
			this.lblStatus.BackColor = Color.Transparent;
			this.lblStatus.ForeColor = Color.FromArgb(249, 236, 0);
			resources.ApplyResources(this.lblStatus, "lblStatus");
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.UseWaitCursor = true;
			// 
			// SplashScreen
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = SystemColors.Window;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashScreen";
			this.Opacity = 0;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.UseWaitCursor = true;
			this.FormClosing += new FormClosingEventHandler(this.SplashScreen_FormClosing);
			this.Load += new EventHandler(this.SplashScreen_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
