/*
 * Hosts, for one Excel window, either a status message or the report pane of the active design
 * environment. NewReport and StartReport first detach any current report. If the designer is not
 * connected yet, they connect first and run the load step as a callback; otherwise they load
 * directly. Loading then goes through ActivateReport, which puts the environment's ReportPane into
 * _mainPanel and subscribes to its state changes. Those changes go through SetReportState, which
 * toggles the layout pane, the parameters pane and the sheet popup menu. _currentEnvironment
 * records which environment's pane is currently hosted.
 */
using System;
using System.Windows.Forms;
using WelraTro.Reporting.Shared;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportPlayer;
using WelraTro.ReportDesigner.Shared.ViewModels;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;

namespace WelraTro.ReportDesigner.Forms
{
	public class MainPane : UserControl
	{
		/// <summary>
		/// The handle is wrapped once so it can serve as the owner of every dialog here. Through
		/// Hwnd it is also the key used to look up the designer application and to address the
		/// ribbon.
		/// </summary>
		internal MainPane(int hwnd)
		{
			InitializeComponent();

			_poweredBy.Image = Resources.Img_solrodor_16;
			// The Loading status stays visible until a report is activated or a later status
			// replaces it.
			_status.Show(Resources.Loading, true);
            _poweredBy.Text = string.Format(Resources.PoweredBy, AssemblyUtils.AssemblyProduct,
                AssemblyUtils.AssemblyVersion.ToString(3));
            ExcelWindow = new WindowWrapper(new IntPtr(hwnd));
		}
		/// <summary>
		/// Null when no report pane is hosted. ActivateReport compares it by reference to decide
		/// whether to swap panes.
		/// </summary>
		private DesignEnvironment _currentEnvironment;
		private bool IsConnected => DesignerApp.IsConnected;
		/// <summary>
		/// This is resolved again on every access from Hwnd, so no application reference is cached
		/// in this control.
		/// </summary>
		private ReportDesignerApplication DesignerApp => Globals.GetDesignerApp(Hwnd);
		private IWin32Window ExcelWindow { get; }
		public int Hwnd => ExcelWindow.Handle.ToInt32();

	    /// <summary>
	    /// Activating null detaches the current pane and shows the NotAReport status.
	    /// </summary>
	    internal async Task DeactivateReport()
	    {
	        await ActivateReport(null);
	    }

        /// <summary>
        /// Does nothing, not even the ribbon update, while the designer is disconnected. Passing
        /// the environment that is already hosted skips the swap and only refreshes the ribbon.
        /// </summary>
        internal async Task ActivateReport(DesignEnvironment env)
		{
			if (IsConnected)
			{
				Application.DoEvents();

				if (_currentEnvironment != env)
				{
					if (_currentEnvironment != null)
					{
						// With active set to false, this hides the layout and parameters panes
						// without recalculating, and shows the popup menu again.
						SetReportState(false, false);
						// Unsubscribing means the detached pane can no longer drive this control's
						// state.
						_currentEnvironment.ReportPane.ReportStateChanged -= ReportPane_ReportStateChanged;
						_mainPanel.SuspendLayout();
						_mainPanel.Controls.Remove(_currentEnvironment.ReportPane);
						_mainPanel.ResumeLayout();
					}

					// The field is assigned before the await below, so a call made during the
					// reconnect with the same environment sees no change.
					_currentEnvironment = env;

					if (env != null)
					{
						_status.Hide();

						env.ReportPane.Dock = DockStyle.Fill;
						// The handler is subscribed before any reconnect, so state changes raised
						// while connecting still reach SetReportState.
						env.ReportPane.ReportStateChanged += ReportPane_ReportStateChanged;
						_mainPanel.Controls.Add(env.ReportPane);

						if (env.ReportPane.IsConnected)
						{
							SetReportState(true, env.ReportPane.IsRunMode);
						}
						else
						{
							// reconnect
							await env.ReportPane.Connect();
						}
					}
					else
					{
						_status.Show(Resources.NotAReport, false);
					}
				}

				Globals.MainRibbon.UpdateDesignerUI(Hwnd);
			}
		}

		private void ReportPane_ReportStateChanged(object sender, ReportStateChangedEventArgs e)
		{
			SetReportState(e.IsActive, e.IsRunMode);
			Globals.MainRibbon.UpdateDesignerUI(Hwnd);
		}

	    internal async Task NewReport(DesignEnvironment env)
        {
            await DeactivateReport();

            if (DesignerApp.IsConnected)
			{
				await LoadNewReport(env);
			}
            else
			{
				// Loading is deferred until Connect has verified the server; if verification
				// fails, the callback never runs.
				await Connect(env, () => LoadNewReport(env));
			}
        }

        internal async Task StartReport(DesignEnvironment env)
        {
            await DeactivateReport();

            if (DesignerApp.IsConnected)
			{
				// Loaded and activated directly when already connected, as it is through
				// Connect.
				await LoadExistingReport(env);
			}
            else
			{
				await Connect(env, () => LoadExistingReport(env));
			}
        }

		/// <summary>
		/// Both callers rely on the default, so the report is always activated here.
		/// </summary>
		private async Task LoadExistingReport(DesignEnvironment env, bool activate = true)
		{
			try
			{
				_status.Show(Resources.Loading, true);

				env.LoadReport();
				env.InitReportInfo();

                // A run-only manifest forces run mode. For example, RunOnlyMode true with the
                // setting OpenInRunMode false still opens in run mode; a missing manifest counts
                // as false.
                env.ReportPane.OpenInRunMode = (env.Manifest?.RunOnlyMode ?? false) || env.DesignerSettings.OpenInRunMode;
                env.ReportPane.RunOnlyMode = env.Manifest?.RunOnlyMode ?? false;

                if (activate)
				{
					await ActivateReport(env);
				}

				// ReSharper disable once PossibleNullReferenceException
				env.Workbook.Saved = true;
			}
			catch (Exception ex)
			{
				// Failures in loading or activation leave the error status in place, and the
				// ribbon is still updated below.
				InfoBox.Show(ExcelWindow, Resources.ServerError, ex);
				_status.Show(Resources.ReportError, false, true);
			}

			Globals.MainRibbon.UpdateDesignerUI(Hwnd);
		}

		private async Task LoadNewReport(DesignEnvironment env)
		{

			// Stays false unless both loading and activation finish. On failure, CancelNewReport
			// removes the half-created context.
			bool ok = false;
			try
			{
                Globals.MainRibbon.ShowDesignerPane(true, Hwnd);
                _status.Show(Resources.Loading, true);

				env.LoadReport();
				await ActivateReport(env);

				ok = true;
			}
			catch (Exception ex)
			{
				InfoBox.Show(ExcelWindow, Resources.ServerError, ex);
				_status.Show(Resources.ReportError, false, true);
			}

			if (!ok)
			{
				CancelNewReport(env);
			}

			// Runs on both paths, restoring the cursor that Connect set to the wait cursor.
			env.ExcelContext.SetCursor(Cursors.Default);
			Globals.MainRibbon.UpdateDesignerUI(Hwnd);
		}

		private void CancelNewReport(DesignEnvironment env)
		{
			// Clears the application's current environment and this control's own, so neither side
			// keeps referring to the failed report.
			DesignerApp.RemoveContext(env.ExcelContext);
			DesignerApp.CurrentEnvironment = null;
			_status.Show(Resources.NotAReport, false);
			_currentEnvironment = null;
		}

		/// <summary>
		/// When active is true, _currentEnvironment must be non-null, because its workbook is read
		/// here.
		/// </summary>
		private void SetReportState(bool active, bool runMode)
		{
			if (active)
			{
				// if server refreshed report, save state to make sure we do not have to save changes when exiting.
				bool saved = _currentEnvironment.Workbook.Saved;
				Globals.ThisAddIn.Application.CalculateFull(); // refresh pivots
				_currentEnvironment.Workbook.Saved = saved;
			}

			// The layout pane shows only for an active report in design mode: active with runMode
			// false shows it, while active with runMode true hides it.
			bool showLayout = active && !runMode;

			Globals.MainRibbon.ShowLayoutPane(showLayout, Hwnd);
			// The parameters pane is hidden on every state change.
			Globals.MainRibbon.ShowParametersPane(false, Hwnd);

			// The menu follows run mode only, so it is also visible while no report is active.
			Globals.ThisAddIn.SheetPopupMenu.Visible = !runMode;
		}

		/// <summary>
		/// postConnect runs only when AlertHelper.VerifyServer accepts the service info. A
		/// rejection disconnects and returns to the no-report state.
		/// </summary>
		private async Task Connect(DesignEnvironment env, Func<Task> postConnect)
		{
			var cred = DesignerApp.HistorySettings;
			var url = ReportingSettings.PortalAddress;
			env.ExcelContext.SetCursor(Cursors.WaitCursor);
			Application.DoEvents();

			// A manifest URL takes precedence and bypasses both the validity check and the prompt.
			if (env.Manifest != null)
			{
				url = env.Manifest.Url;
			}
			else
			{
				if (!ReportingSettings.IsPortalAddressValid)
				{
					// The entered value is stored in the settings before it is checked again
					// below.
					url = InputDialog.Show(ExcelWindow, Resources.EnterPortalURL, "URL", ReportingSettings.PortalAddress, false, false);

					ReportingSettings.PortalAddress = url;
				}

				// If the address is still invalid after the prompt, no connection is attempted.
				if (!ReportingSettings.IsPortalAddressValid)
				{
					await DeactivateReport();
					return;
				}
			}

			try
			{
				WelraTro.ReportDesigner.Shared.ViewModels.Api.GetServiceInfoResult r = DesignerApp.ConnectToService(url);

				if (AlertHelper.VerifyServer(ExcelWindow, r))
				{
					await postConnect();
				}
				else
				{
					DesignerApp.Disconnect();
					await DeactivateReport();
					_status.Show(Resources.NotConnected, false);
				}
			}
			catch (Exception ex)
			{
				// Standalone mode reports an internal error; otherwise the message includes the
				// configured portal address.
				if (ReportingSettings.IsStandalone)
				{
					InfoBox.Show(ExcelWindow, Resources.InternalError, ex);
				}
				else
				{
					InfoBox.Show(ExcelWindow, string.Format(Resources.ServerError2, ReportingSettings.PortalAddress,
						Environment.NewLine), ex);
				}

				_status.Show(Resources.NotConnected, false);
			}
		}

		#region Events

		private void _poweredBy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var info = new WelraTro.Controls.AboutDialog
			{
				Title = WelraTro.ReportPlayer.Settings.OEMReplace(AssemblyUtils.AssemblyTitle),
				UseCustomVersionFormat = true,
				LicensedTo = DesignerApp.HistorySettings.CurrentUserDisplayName,
				Company = DesignerApp.HistorySettings.CurrentTenant
			};

			info.ShowDialog(ExcelWindow);
		}

		#endregion

		#region Designer generated code

		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainPane));
			this._poweredBy = new LinkLabel();
			this._mainPanel = new Panel();
			this._status = new Controls.StatusControl();
			this._mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _poweredBy
			// 
			this._poweredBy.ActiveLinkColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(11)))));
			resources.ApplyResources(this._poweredBy, "_poweredBy");
			this._poweredBy.LinkBehavior = LinkBehavior.HoverUnderline;
			this._poweredBy.LinkColor = Color.FromArgb(((int)(((byte)(108)))), ((int)(((byte)(109)))), ((int)(((byte)(113)))));
			this._poweredBy.Name = "_poweredBy";
			this._poweredBy.TabStop = true;
			this._poweredBy.VisitedLinkColor = Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(175)))), ((int)(((byte)(239)))));
			this._poweredBy.LinkClicked += new LinkLabelLinkClickedEventHandler(this._poweredBy_LinkClicked);
			// 
			// _mainPanel
			// 
			this._mainPanel.Controls.Add(this._status);
			resources.ApplyResources(this._mainPanel, "_mainPanel");
			this._mainPanel.Name = "_mainPanel";
			// 
			// _status
			// 
			this._status.BackColor = SystemColors.Window;
			resources.ApplyResources(this._status, "_status");
			this._status.Name = "_status";
			// 
			// MainPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this._mainPanel);
			this.Controls.Add(this._poweredBy);
			this.Name = "MainPane";
			this._mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private LinkLabel _poweredBy;
		private WelraTro.Controls.StatusControl _status;
		private Panel _mainPanel;
		#endregion

	}
}
