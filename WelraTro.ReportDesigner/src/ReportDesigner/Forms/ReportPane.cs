/*
 * A WinForms control, hosted in an Excel window, that links one report to a server and hosts a
 * DesignPane and a RunPane on two tabs. Connect authenticates if needed, then CheckConfiguration
 * loads the report's configuration, and InitializeUI builds the panes, loads the meta model and
 * restores the report definition; Disconnect tears all of this down. IsConnected and IsRunMode are
 * the shared state, and ReportStateChanged is raised when they change. Server and run-pane
 * failures go through HandleError, which turns known failures into specific messages. The status
 * control shows progress or error text, and its links reopen configuration or reconnect.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WelraTro.Controls;
using WelraTro.ReportDesigner.Services;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using WelraTro.ReportPlayer.Forms;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.WebAdapter;
using static WelraTro.ReportPlayer.Logger;

namespace WelraTro.ReportDesigner.Forms
{
	public class ReportPane : UserControl
	{
		/// <summary>
		/// Per-report context giving the Excel window, report id, configuration, definition and
		/// server services; set once in the constructor.
		/// </summary>
		private readonly DesignEnvironment _environment;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl _mainTab;
		private System.Windows.Forms.TabPage _designPage;
		private System.Windows.Forms.TabPage _runPage;
		private WelraTro.Controls.StatusControl _status;
		private System.Windows.Forms.LinkLabel _company;
		private System.Windows.Forms.TableLayoutPanel _companyPanel;
		private System.Windows.Forms.LinkLabel _user;
		private System.Windows.Forms.ToolTip _toolTip;
		private System.Windows.Forms.PictureBox _imgCompany;
		private System.Windows.Forms.PictureBox _imgUser;

		public event EventHandler WantServerDisconnect;
		public event ReportStateChangedEventHandler ReportStateChanged;

		internal ReportPane(DesignEnvironment env)
		{
			InitializeComponent();

			// Assigned after InitializeComponent, so these images replace whatever the designer
			// resources put in the picture boxes.
			_imgCompany.Image = (Image)WelraTro.Framework.Resources.Img_factory_16;
			_imgUser.Image = (Image)WelraTro.Framework.Resources.Img_user1_16;

			_environment = env;
		}

		/// <summary>
		/// Both panes are null until InitializeUI creates them, and Disconnect sets them back to
		/// null.
		/// </summary>
		public DesignPane DesignPane { get; private set; }
		public RunPane RunPane { get; private set; }
		public bool IsRunMode { get; private set; }
		public bool IsConnected { get; private set; }

		/// <summary>
		/// One-shot request: InitializeUI switches to run mode once and then clears this flag.
		/// </summary>
		public bool OpenInRunMode { get; set; }
		/// <summary>
		/// Only true has an effect: InitializeUI then disables the design tab; null and false leave
		/// it usable.
		/// </summary>
		public bool? RunOnlyMode { get; set; }

		public IWin32Window ExcelWindow => _environment.ExcelContext.ExcelWindow;

		/// <summary>
		/// Excel window handle as an int, used as the key to find this window's designer add-in.
		/// </summary>
		public int Hwnd => ExcelWindow.Handle.ToInt32();

		private DesignerAddIn DesignerAddIn => Globals.GetDesignerAddIn(Hwnd);

		private ReportDesignerApplication DesignerApp => DesignerAddIn.DesignerApp;

		#region BUTTON_HOOKS

		/// <summary>
		/// Chooses the path by whether the application already has a connected, logged-in session;
		/// a null autoLogin lets ConnectWithLogin work it out from settings.
		/// </summary>
		public async Task Connect(bool? autoLogin = null)
		{
			if (IsConnectedAndLoggedIn())
			{
				// Already logged in and connected, simply check configuration.
				await ConnectWithoutLogin();
			}
			else
			{
				// Not logged in, normal login and configuration procedure.
				await ConnectWithLogin(autoLogin);
			}

		}

		private bool IsConnectedAndLoggedIn()
		{
			return (
							 DesignerApp.IsConnected && DesignerApp.DesignerService.IsLoggedIn()
			);
		}

		/// <summary>
		/// Disconnect runs first so CheckConfiguration builds fresh panes; failures are logged and
		/// shown, not rethrown.
		/// </summary>
		private async Task ConnectWithoutLogin()
		{
			try
			{
				Disconnect();
				await CheckConfiguration();
			}
			catch (Exception ex)
			{
				EventLogger.LogError(ex.Message, 1001, ex);
				InfoBox.Show(ExcelWindow, WelraTro.Framework.Resources.ServerError, ex);
			}
		}

		/// <summary>
		/// Disconnects, shows the authenticating status, decides on automatic login, and on success
		/// continues into CheckConfiguration; any exception ends in the authentication-error
		/// status.
		/// </summary>
		public async Task ConnectWithLogin(bool? autoLogin = null)
		{
			try
			{
				_environment.ExcelContext.SetCursor(Cursors.WaitCursor);

				// Clear the status panel, to avoid any misinterpretation of old errors;
				Disconnect();
				UI_Authenticating();

				ReportPlayer.ReportingSettings reportingSettings = DesignerApp.ReportingSettings;

				// Determine automatic login
				if (!autoLogin.HasValue)
				{
					// A portal report always logs in automatically; otherwise both settings must
					// be true, e.g. AutoConnect true and CanConnect false gives false and the
					// status shows the login-failed text.
					autoLogin = (_environment.IsPortalReport ||
											 (reportingSettings.AutoConnect && reportingSettings.CanConnect));
				}

				if (autoLogin.Value)
				{
					// AuthenticateAsync handles its own exceptions and returns a default
					// AuthenticateResult, so server failures reach the branch below rather than
					// the catch here.
					var result = await AuthenticateAsync(_environment.IsPortalReport);
					if (result.IsAuthenticated)
					{
						await CheckConfiguration();
					}
					else
					{
						UI_AuthenticationError();

						// If we failed, but we tried with the token - retry with login dialog displayed.
						if (_environment.IsPortalReport)
						{
							await ConnectWithLogin(false);
						}
						else
						{
							UI_AuthenticationError();
						}
					}
				}
				else
				{
					// No auto-connect, wait for user action.
					UI_LoginFailed();
				}
			}
			catch (Exception ex)
			{
				InfoBox.Show(ExcelWindow, WelraTro.Framework.Resources.ServerError, ex);
				UI_AuthenticationError();
			}
		}

		/// <summary>
		/// Needs an existing DesignPane, i.e. a completed InitializeUI; it reloads metadata,
		/// reconnects the design pane and forces a full Excel recalculation.
		/// </summary>
		public async Task RefreshModuleTree()
		{
			Globals.ThisAddIn.SetCursor(Cursors.WaitCursor);

			DesignPane.Hide();
			UI_Loading();

			// A failed load throws here, so the design pane, status and cursor are left as they
			// are.
			await LoadMetaModel();
			DesignPane.Connect();

			Globals.ThisAddIn.Application.CalculateFull();
			HideStatus();

			Globals.ThisAddIn.SetCursor(Cursors.Default);
		}

		/// <summary>
		/// Does nothing when not connected, so the "not connected" status is only shown when a live
		/// connection is dropped.
		/// </summary>
		public void Disconnect()
		{
			if (!IsConnected)
			{
				return;
			}

			if (RunPane != null)
			{
				// Handlers are detached before removal so a discarded run pane no longer routes
				// errors or visibility changes into this control.
				RunPane.ServerError -= RunPaneOnServerError;
				RunPane.VisibleChanged -= RunPaneOnVisibleChanged;
				_runPage.Controls.Remove(RunPane);
			}

			if (DesignPane != null)
			{
				DesignPane.Disconnect();
				_designPage.Controls.Remove(DesignPane);
			}

			ShowStatus(WelraTro.Framework.Resources.NotConnected, false);
			RunPane = null;
			DesignPane = null;
			IsConnected = false;
			IsRunMode = false;
			// Listeners receive connected false and run mode false.
			OnReportStateChanged();
		}

		/// <summary>
		/// Runs inside FailSafeMethod so exceptions become an internal-error message instead of
		/// reaching COM; connected then stays false, as it does when the dialog is cancelled.
		/// </summary>
		public bool ConfigureReport(bool useWizard)
		{
			bool connected = false;
			// Don't allow unhandled exceptions in COM layer!
			DesignerAddIn.FailSafeMethod(
					WelraTro.Framework.Resources.InternalError,
					delegate
					{
						ReportPlayer.Logger.ReportingApp.LogInfo("Configuring report");

						Guid modelGuid = _environment.ReportModelId;

						var vm = new ConfigurationViewModel(_environment.ReportId, DesignerApp.DesignerService)
						{
							SelectedModel = modelGuid,
							SelectedConnection = _environment.ConfigurationInfo?.ConnectionId ?? Guid.Empty,
							SelectedCompany = _environment.ConfigurationInfo?.CompanyId
						};
						// The model can only be chosen when the report has none yet; in that case
						// InitDefinition creates the definition for the chosen model.
						var dialog = new SimpleConfigurationDialog(vm) { AllowModelChange = modelGuid == Guid.Empty };
						if (dialog.ShowDialog(ExcelWindow) == DialogResult.OK)
						{
							if (modelGuid == Guid.Empty)
							{
								_environment.InitDefinition(vm.SelectedModel, vm.IntegrationName);
							}
							// The return value is whether the server now reports the report as
							// configured.
							connected = LoadReportConfiguration();
						}
					});
			return connected;
		}

		#endregion

		#region ERROR_HANDLING

		/// <summary>
		/// Checks run in order and the first match shows its message and returns; a web exception
		/// that matches no credential or OTP text falls through to the later checks.
		/// </summary>
		internal void HandleError(Exception ex, string errorMsg)
		{
			if (ex is WebResponseException webEx)
			{
				bool isBadPasswordError = false;
				try
				{
					JToken jsonObj = JObject.Parse(webEx.ErrorInfoMessage);
					// Splitting on '.' gives "modelState", "", "errors", so three keys are walked;
					// any missing step throws and is swallowed, leaving isBadPasswordError false.
					var key = "modelState..errors";
					foreach (var token in key.Split('.'))
					{
						jsonObj = jsonObj[token];
					}

					foreach (var innerterm in jsonObj.Children())
					{
						if (innerterm.SelectToken("errorMessage").ToString().ToLower()
								.Contains("wrong credentials"))
						{
							isBadPasswordError = true;
						}
					}
				}
				catch
				{
					// Do nothing with malformed JSON list
				}

				// A credential failure is recognised either by text in the exception's string form
				// or by the parsed error list.
				if (webEx.ToString().Contains("BadUsernameOrPassword") | isBadPasswordError)
				{
					MsgBox.ErrorBox(ExcelWindow, WelraTro.Framework.Resources.InvalidUserOrPassword);
					return;
				}
				if (webEx.ToString().Contains("OTPRequiredButNotSupported"))
				{
					MsgBox.ErrorBox(ExcelWindow, WelraTro.Framework.Resources.OTPRequiredButNotSupported);
					return;
				}
			}

			if (ex is ReportProtectedException)
			{
				InfoBox.Show(ExcelWindow, WelraTro.Framework.Resources.ReportProtected, ex);
				return;
			}

			if (ex is ReportPlayerException)
			{
				InfoBox.Show(ExcelWindow, ex.Message, ex);
				return;
			}

			// Integration model errors are matched by type or by message text and passed to the
			// model version check.
			if (ex is IntegrationModelException ||
					ex.Message?.Contains("IntegrationModelException") == true)
			{
				Helpers.CheckModelVersion(ExcelWindow, ex);
				return;
			}

			// After the message, WantServerDisconnect asks the owner to drop the expired
			// connection.
			if (ex.Message?.Contains("SessionTimeoutException") == true)
			{
				MsgBox.ErrorBox(ExcelWindow, WelraTro.Framework.Resources.TimeoutError);
				OnWantServerDisconnect();
				return;
			}

			// An aggregate with a single inner exception shows that inner exception directly;
			// several inner exceptions fall through to the generic message.
			if (ex is AggregateException aex && aex.InnerExceptions.Count == 1)
			{
				InfoBox.Show(ExcelWindow, aex.InnerException);
				return;
			}

			if (errorMsg != null)
			{
				InfoBox.Show(ExcelWindow, errorMsg, ex);
			}
			else
			{
				InfoBox.Show(ExcelWindow, ex);
			}
		}

		#endregion

		#region UI_MANAGEMENT

		private void UI_Authenticating()
		{
			ShowStatus(WelraTro.Framework.Resources.Authenticating, true);
		}

		private void UI_Loading()
		{
			ShowStatus(WelraTro.Framework.Resources.Loading, true);
		}

		private void UI_ReportError()
		{
			ShowStatus(WelraTro.Framework.Resources.ReportError, true, true);
		}

		private void UI_LoginFailed()
		{
			ShowStatus(WelraTro.Framework.Resources.AuthenticationError, false, true);
		}

		private void UI_AuthenticationError()
		{
			ShowStatus(WelraTro.Framework.Resources.AuthenticationError, false, true);
		}

		private void UI_NeedsConfiguration()
		{
			ShowStatus(WelraTro.Framework.Resources.NeedConfig, true, true);
		}

		/// <summary>
		/// Resets both this control's cursor and Excel's.
		/// </summary>
		private void HideStatus()
		{
			_status.Hide();
			Cursor = Cursors.Default;
			_environment.ExcelContext.SetCursor(Cursors.Default);
		}

		/// <summary>
		/// With showProgress the wait cursor is set here and mirrored to Excel.
		/// </summary>
		private void ShowStatus(string text, bool showProgress)
		{
			_status.Show(text, showProgress);
			Cursor = (showProgress ? Cursors.WaitCursor : Cursors.Default);
			_environment.ExcelContext.SetCursor(Cursor);
		}

		/// <summary>
		/// Used for states that wait for a click: link 1 opens the configuration dialog and link 2
		/// reconnects, so the cursor stays default.
		/// </summary>
		private void ShowStatus(string text, bool showConfigure, bool showRefresh)
		{
			_status.Show(text, showConfigure, showRefresh);
			Cursor = Cursors.Default;
			_environment.ExcelContext.SetCursor(Cursors.Default);
		}

		private void OnWantServerDisconnect()
		{
			WantServerDisconnect?.Invoke(this, EventArgs.Empty);
		}

		private void OnReportStateChanged()
		{
			ReportStateChanged?.Invoke(this, new ReportStateChangedEventArgs(IsConnected, IsRunMode));
		}

		#endregion

		#region SERVER_CALLS

		/// <summary>
		/// On success the user, display name and tenant are stored in the history settings, and the
		/// user link shows the display name with the user name as tooltip and is disabled.
		/// </summary>
		private async Task<AuthenticateResult> AuthenticateAsync(bool useTokenIfAvailable)
		{
			ReportingApp.LogEnter();
			try
			{
				// Show login dialog
				var login = await _environment.AuthenticateAsync(useTokenIfAvailable);
				if (login.IsAuthenticated)
				{
					HistorySettings historySettings = DesignerApp.HistorySettings;
					historySettings.CurrentUser = login.Username;
					historySettings.CurrentUserDisplayName = login.UserDisplayName;
					historySettings.CurrentTenant = login.TenantName;
					_user.Text = historySettings.CurrentUserDisplayName;
					_toolTip.SetToolTip(_user, string.Format(WelraTro.Framework.Resources.CurrentLoginTooltip, historySettings.CurrentUser));
					_user.Enabled = false;
				}
				return login;
			}
			catch (Exception exStatus)
			{
				HandleError(exStatus, WelraTro.Framework.Resources.AuthenticationError + Environment.NewLine + exStatus.Message);
				return new AuthenticateResult();
			}
		}

		/// <summary>
		/// Synchronous server call; the result is stored on the environment even when the report is
		/// not configured, but the company label changes only when it is.
		/// </summary>
		private bool LoadReportConfiguration()
		{
			GetConfigurationInfoResult config = _environment.ReportingApp.DesignerService.GetConfigurationInfo(_environment.ReportId.ToString());
			_environment.ConfigurationInfo = config;

			if (config.IsConfigured)
			{
				_company.Text = config.CompanyName;
				_toolTip.SetToolTip(_company, string.Format(WelraTro.Framework.Resources.CurrentCompanyTooltip, config.CompanyName, config.ConnectionName));
			}
			return config.IsConfigured;
		}

		/// <summary>
		/// A configured report goes straight to InitializeUI; otherwise the configuration dialog
		/// opens, and cancelling it leaves the needs-configuration status in place.
		/// </summary>
		private async Task CheckConfiguration()
		{
			try
			{
				if (LoadReportConfiguration())
				{
					var connection = _environment.ConfigurationInfo;
					_company.Text = connection.CompanyName;
					_toolTip.SetToolTip(_company, string.Format(WelraTro.Framework.Resources.CurrentCompanyTooltip, connection.CompanyName, connection.ConnectionName));
					await InitializeUI();
				}
				else
				{
					UI_NeedsConfiguration();
					if (ConfigureReport(false))
					{
						await InitializeUI();
					}
				}
			}
			catch (Exception ex)
			{
				InfoBox.Show(ExcelWindow, WelraTro.Framework.Resources.ConfigurationError, ex);
				UI_NeedsConfiguration();
			}
		}

		/// <summary>
		/// Panes are created first but attached to their tabs only after the meta model loads; if
		/// loading fails before IsConnected is set, Disconnect returns early and only the
		/// report-error status is shown.
		/// </summary>
		private async Task InitializeUI()
		{
			UI_Loading();

			DesignPane = new DesignPane(_environment);
			RunPane = new RunPane(_environment) { SupportPublish = true };
			RunPane.ServerError += RunPaneOnServerError;

			DesignPane.Dock = DockStyle.Fill;
			RunPane.Dock = DockStyle.Fill;

			try
			{
				await LoadMetaModel();
				HideStatus();

				_designPage.Controls.Add(DesignPane);
				_runPage.Controls.Add(RunPane);
				RunPane.VisibleChanged += RunPaneOnVisibleChanged;
				IsConnected = true;

				DesignPane.Connect();

				if (RunOnlyMode.HasValue)
				{
					if (RunOnlyMode.Value)
					{
						_designPage.Enabled = false;
						_designPage.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
						_designPage.Cursor = Cursors.No;
					}
				}
				_companyPanel.Enabled = true;

				// The upgrade runs on a worker inside a modal dialog; its exception is captured in
				// the closure and rethrown here on the UI thread so the catch below reports it.
				if (_environment.Definition.UpgradeRequired)
				{
					var worker = new BackgroundWorker();
					Exception error = null;
					worker.DoWork += (wSender, wArgs) =>
					{
						try
						{
							_environment.UpgradeReport();
						}
						catch (Exception ex)
						{
							error = ex;
						}
					};

					new BackgroundWorkerDialog(WelraTro.Framework.Resources.UpgradingReport, worker).ShowDialog(ExcelWindow);

					if (error != null)
					{
						throw error;
					}

					_environment.RestoreDefinition(false);
				}
				else
				{
					_environment.RestoreDefinition(false);
					// Marks the workbook as unchanged after restoring the definition.
					_environment.Workbook.Saved = true;
				}

				_environment.ValidateReport();
				// The restored mappings are new to the layout pane, as after a switch to design mode.
				_environment.OnDefinitionChanged();

				// ChangeMode selects the run tab itself, then the one-shot flag is cleared.
				if (OpenInRunMode)
				{
					await ChangeMode(true);
					OpenInRunMode = false;
				}
			}
			catch (Exception exStatus)
			{
				EventLogger.LogError(exStatus.Message, 1001, exStatus);
				InfoBox.Show(ExcelWindow, WelraTro.Framework.Resources.ReportError, exStatus);
				Disconnect();
				UI_ReportError();
			}
			// Raised on both success and failure so listeners see the final connected state.
			OnReportStateChanged();
		}

		private void RunPaneOnServerError(object sender, ReportPlayer.ServerErrorEventArgs e)
		{
			HandleError(e.Error, e.Message);
		}

		/// <summary>
		/// Showing the run pane means run mode and hiding it means design mode; if the switch fails
		/// the design tab is selected again.
		/// </summary>
		private async void RunPaneOnVisibleChanged(object sender, EventArgs args)
		{

			if (!await ChangeMode(RunPane.Visible))
			{
				// Failed to change mode, switch back to design mode
				_mainTab.SelectTab(_designPage);
			}
		}

		/// <summary>
		/// Not async, so this catch only sees exceptions thrown while starting RefreshMetaAsync;
		/// faults inside the returned task reach the awaiting caller instead.
		/// </summary>
		private Task<MetaInfo> LoadMetaModel()
		{
			ReportingApp.LogEnter();

			try
			{
				return _environment.RefreshMetaAsync();
			}
			catch (Exception exLoad)
			{
				HandleError(exLoad, WelraTro.Framework.Resources.ModelError);
				Disconnect();
				UI_ReportError();
				return Task.FromException<MetaInfo>(exLoad);
			}
		}

		#endregion

		#region USER_ACTIONS

		private async void _company_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (ConfigureReport(false))
			{
				await Connect(true);
			}
		}

		private async void _status_Link1Clicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (ConfigureReport(false))
			{
				await Connect(true);
			}
		}

		/// <summary>
		/// Passing false makes ConnectWithLogin skip automatic authentication.
		/// </summary>
		private async void _status_Link2Clicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			await Connect(false);
		}

		#endregion

		#region MODE_SWITCHING

		/// <summary>
		/// Before connecting, any tab may be selected; disabled tabs and tab changes while the run
		/// pane is executing are refused.
		/// </summary>
		private async void m_mainTab_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (!IsConnected)
			{
				return;
			}

			if (!e.TabPage.Enabled)
			{
				e.Cancel = true;
				return;
			}

			if (RunPane != null && RunPane.IsExecuting)
			{
				e.Cancel = true;
				return;
			}
			if (ReferenceEquals(e.TabPage, _designPage))
			{
				// Cancel is set before the await because the TabControl reads it as soon as this
				// async handler yields; on success ChangeToDesignMode selects the design tab
				// itself, which re-enters here with IsRunMode already false, so ChangeMode returns
				// true at once and that selection goes through.
				e.Cancel = true;
				bool success = await ChangeMode(false);
				e.Cancel = !success;
			}
		}

		/// <summary>
		/// Returns true without work when already in the requested mode; after a successful switch,
		/// cell A1 of the active sheet is selected.
		/// </summary>
		public async Task<bool> ChangeMode(bool runMode)
		{
			if (runMode == IsRunMode)
			{
				return true;
			}

			_environment.ExcelContext.SetCursor(Cursors.WaitCursor);

			bool result = (runMode ? await ChangeToRunMode() : await ChangeToDesignMode());

			ReportingApp.LogInfo("Switch complete.");

			_environment.ExcelContext.SetCursor(Cursors.Default);

			if (result) Globals.ThisAddIn.Application.ActiveSheet.Range("A1").Select();

			return result;
		}

		private async Task<bool> ChangeToRunMode()
		{
			//turn-off comments on switch to run mode
			Globals.MainRibbon.ShowSelectionComments(false, ExcelWindow.Handle.ToInt32());

			Globals.ThisAddIn.ClearTraceOutput();

			ReportPlayer.Logger.ReportingApp.LogInfo("Preparing Run-mode...");

			// A definition that fails to build aborts before any state changes, so the design view
			// stays as it was.
			if (!_environment.BuildDefinition())
			{
				return false;
			}

			ReportPlayer.Logger.ReportingApp.LogInfo("Switching to Run-mode...");

			_environment.SheetMappings.Clear();
			// IsRunMode is set before selecting the run tab, so the resulting VisibleChanged call
			// to ChangeMode(true) returns immediately.
			IsRunMode = true;
			_companyPanel.Enabled = false;
			_mainTab.SelectTab(_runPage);
			OnReportStateChanged();

			ReportPlayer.Logger.ReportingApp.LogInfo("Loading Run parameters...");

			RunPane.ConfigurationContext = _environment.CreateConfigurationContext();
			await RunPane.RefreshParameters(true);
			return true;
		}

		private async Task<bool> ChangeToDesignMode()
		{
			if (_environment.HasBudgetChanges)
			{
				// Save stores the entries and still returns false, so the user stays in run mode
				// and must switch again; Discard drops the changes and continues; Cancel stays in
				// run mode.
				switch (RunPane.ConfirmBudgetChanges())
				{
					case ConfirmBudgetChangesResult.Save:
						try
						{
							await RunPane.StoreEntries();
						}
						catch (Exception ex)
						{
							InfoBox.Show(ExcelWindow, WelraTro.Framework.Resources.ServerError, ex);
						}
						return false;
					case ConfirmBudgetChangesResult.Discard:
						_environment.DiscardBudgetChanges();
						break;
					case ConfirmBudgetChangesResult.Cancel:
						return false;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			ReportPlayer.Logger.ReportingApp.LogInfo("Switching to Design-mode...");

			_environment.RestoreDefinition(true);
			_environment.OnDefinitionChanged();

			// Set before SelectTab so the re-entered Selecting handler finds the mode already
			// changed.
			IsRunMode = false;
			_mainTab.SelectTab(_designPage);

			_companyPanel.Enabled = true;
			OnReportStateChanged();
			return true;
		}

		#endregion

		#region DISPOSE

		/// <summary>
		/// The panes are disposed with the control only when components exists, which
		/// InitializeComponent always creates.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				if (DesignPane != null)
				{
					DesignPane.Dispose();
				}
				if (RunPane != null)
				{
					RunPane.Dispose();
				}
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region COMPONENT_CODE

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportPane));
			this._imgCompany = new System.Windows.Forms.PictureBox();
			this._imgUser = new System.Windows.Forms.PictureBox();
			this._mainTab = new System.Windows.Forms.TabControl();
			this._designPage = new System.Windows.Forms.TabPage();
			this._status = new WelraTro.Controls.StatusControl();
			this._runPage = new System.Windows.Forms.TabPage();
			this._company = new System.Windows.Forms.LinkLabel();
			this._companyPanel = new System.Windows.Forms.TableLayoutPanel();
			this._user = new System.Windows.Forms.LinkLabel();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			System.Windows.Forms.ImageList tabImageList;
			tabImageList = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this._imgCompany)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._imgUser)).BeginInit();
			this._mainTab.SuspendLayout();
			this._designPage.SuspendLayout();
			this._companyPanel.SuspendLayout();
			this.SuspendLayout();

			tabImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("tabImageList.ImageStream")));
			tabImageList.TransparentColor = System.Drawing.Color.Transparent;
			tabImageList.Images.SetKeyName(0, "document_edit.png");
			tabImageList.Images.SetKeyName(1, "media_play_green.png");
			// 
			// _imgCompany
			// 
			resources.ApplyResources(this._imgCompany, "_imgCompany");
			this._imgCompany.Name = "_imgCompany";
			this._imgCompany.TabStop = false;
			// 
			// _imgUser
			// 
			resources.ApplyResources(this._imgUser, "_imgUser");
			this._imgUser.Name = "_imgUser";
			this._imgUser.TabStop = false;
			// 
			// _mainTab
			// 
			this._mainTab.Controls.Add(this._designPage);
			this._mainTab.Controls.Add(this._runPage);
			resources.ApplyResources(this._mainTab, "_mainTab");
			this._mainTab.ImageList = tabImageList;
			this._mainTab.Name = "_mainTab";
			this._mainTab.SelectedIndex = 0;
			this._mainTab.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.m_mainTab_Selecting);
			// 
			// _designPage
			// 
			this._designPage.Controls.Add(this._status);
			resources.ApplyResources(this._designPage, "_designPage");
			this._designPage.Name = "_designPage";
			this._designPage.UseVisualStyleBackColor = true;
			// 
			// _status
			// 
			resources.ApplyResources(this._status, "_status");
			this._status.Name = "_status";
			this._status.Link1Clicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._status_Link1Clicked);
			this._status.Link2Clicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._status_Link2Clicked);
			// 
			// _runPage
			// 
			resources.ApplyResources(this._runPage, "_runPage");
			this._runPage.Name = "_runPage";
			this._runPage.UseVisualStyleBackColor = true;
			// 
			// _company
			// 
			resources.ApplyResources(this._company, "_company");
			this._company.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this._company.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			this._company.Name = "_company";
			this._company.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			this._company.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._company_LinkClicked);
			// 
			// _companyPanel
			// 
			resources.ApplyResources(this._companyPanel, "_companyPanel");
			this._companyPanel.Controls.Add(this._user, 0, 0);
			this._companyPanel.Controls.Add(this._imgUser, 0, 0);
			this._companyPanel.Controls.Add(this._company, 3, 0);
			this._companyPanel.Controls.Add(this._imgCompany, 2, 0);
			this._companyPanel.Name = "_companyPanel";
			// 
			// _user
			// 
			resources.ApplyResources(this._user, "_user");
			this._user.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this._user.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			this._user.Name = "_user";
			this._user.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			// 
			// ReportPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._mainTab);
			this.Controls.Add(this._companyPanel);
			this.Name = "ReportPane";
			((System.ComponentModel.ISupportInitialize)(this._imgCompany)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._imgUser)).EndInit();
			this._mainTab.ResumeLayout(false);
			this._designPage.ResumeLayout(false);
			this._companyPanel.ResumeLayout(false);
			this._companyPanel.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
