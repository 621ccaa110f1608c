using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using static WelraTro.Framework.Resources;
using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportDesigner.Shared.Services;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.Toolkit;

namespace WelraTro.ReportPlayer
{
    /// <summary> Contextual operations for <see ref="WelraTroReportingAddIn" />. </summary>
    /// <remarks>
    /// All methods accept an IExcelContext argument so inheriting classes can maintain state
    /// for individual Excel workbooks.
    /// </remarks>
    public abstract class ReportingApplication : IReportingApplication, IExcelRendererProvider
    {
        /// <summary>
        /// Reading this can trigger LoadSettings through ReportingSettings, so the first access
        /// does file I/O.
        /// </summary>
        public HistorySettings HistorySettings { get { return this.ReportingSettings.HistorySettings; } }
        private IServiceAdapter _serviceAdapter;
        private ReportManager _currentManager;
        private ReportingSettings _settings;

        /// <summary>
        /// This method is called by LoadSettings and returns the concrete ReportingSettings object.
        /// </summary>
        protected abstract ReportingSettings CreateSettings();
        
        /// <summary>
        /// Returned by IExcelRendererProvider
        /// </summary>
        public abstract IExcelRenderer CreateRenderer();
        
        /// <summary>
        /// Called to startup the application.
        /// </summary>
        /// <param name="hwnd"></param>
        public abstract void StartupApplication(int hwnd);

        /// <summary>
        /// Event fired when the current ReportingApi.ReportManager changes.
        /// </summary>
        public event EventHandler ReportManagerChanged;

        /// <summary>
        /// When inherited by a consumer, called to create a new report.
        /// </summary>
        /// <param name="context">Excel environment context.</param>
        public abstract Task NewReport(IExcelContext context);

        /// <summary> When inherited by a consumer, called to do startup work after service infromation has been obtained. </summary>
        /// <param name="context">Excel environment context.</param>
        /// <remarks>
        /// StartReport is called when an open event is intercepted
        /// (for example, opening an .calsarix or .solrodor file).
        /// </remarks>
        public abstract Task StartReport(IExcelContext context);

        /// <summary> When inherited by a consumer, called to do work after the application is activated. </summary>
        /// <param name="context">Excel environment context.</param>
        /// <remarks>
        /// ActivateReport is called when the Excel application receives a windows activate
        /// event, during switching between Excel instances. Update the Report Options
        /// window to the state of the selected document.
        /// </remarks>
        public abstract Task ActivateReport(IExcelContext context);

        /// <summary> When inherited by a consumer, called to do work when a report is closed. </summary>
        /// <param name="context">Excel environment context.</param>
        public abstract Task CloseReport(IExcelContext context);
        
        /// <summary>
        /// Called to configure a report before execution.
        /// </summary>
        public abstract Task ConfigureReport();

        /// <summary>
        /// Called by IXlCloseListener.OnDeactivate.
        /// </summary>
        /// <param name="hwnd"></param>
        public abstract Task Deactivate(int hwnd);

        /// <summary>
        /// Gets a boolean value indicating whether this object has been started up.
        /// </summary>
        public bool IsStarted { get; protected set; }

        /// <summary>
        /// Gets a boolean value indicating whether this object has connected to a service.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Provides access to the ReportDesigner service.
        /// </summary>
        public IReportDesignerClientService DesignerService => _serviceAdapter.GetService<IReportDesignerClientService>();

        /// <summary>
        /// Provides access to the ReportExpression service.
        /// </summary>
        public IExpressionManagementService ReportExpressionService => _serviceAdapter.GetService<IExpressionManagementService>();

        /// <summary>
        /// Provides access to the ReportKpi data service.
        /// </summary>
        public IKpiManagementService ReportKpiService => _serviceAdapter.GetService<IKpiManagementService>();
        
        /// <summary>
        /// Returns the current active ReportManager object.
        /// </summary>
        public ReportManager CurrentManager
        {
            get { return _currentManager; }
            protected internal set
            {
                // The event is raised on every set, even when the same manager is assigned again
                // or the value is null.
                _currentManager = value;
                OnReportManagerChanged();
            }
        }
        
        /// <summary>
        /// Returns the current mode of authentication
        /// </summary>
        public AuthenticationMode AuthenticationMode { get; set; }

        /// <summary>
        /// Returns the current user name. Same as HistorySettings.CurrentUser.
        /// </summary>
        public string User { get { return HistorySettings.CurrentUser; } }

        /// <summary>
        /// Returns the current user password. Same as HistorySettings.CurrentPassword.
        /// </summary>
        public string Password { get { return HistorySettings.CurrentPassword; } }

        /// <summary>
        /// Returns the current user tenant. Same as HistorySettings.CurrentTenant.
        /// </summary>
        public string Tenant { get { return HistorySettings.CurrentTenant; } }

        /// <summary>
        /// Returns the current authentication mode. Same as HistorySettings.CurrentAuthenticationMode.
        /// </summary>
        public AuthenticationMode CurrentAuthenticationMode => HistorySettings.CurrentAuthenticationMode;

        /// <summary>
        /// Gets the current ReportingSettings object.
        /// </summary>
        public ReportingSettings ReportingSettings
        {
            get
            {
                // Lazy load: settings are created on first access, so CreateSettings must not read
                // ReportingSettings or it would recurse.
                if(_settings == null) LoadSettings();
                return _settings;
            }
        }

        /// <summary>
        /// Gets the path where the settings files are stored.
        /// </summary>
        public string SettingsPath => Path.Combine(MiscUtils.AppDataPath, "Settings");
        
        /// <summary>
        /// Creates a new ReportingSettings object and loads the settings files.
        /// </summary>
        protected virtual void LoadSettings()
        {
            Logger.ReportingApp.LogInfo("Creating ReportingSettings");
            // Assigned before the history and mappings are attached, so those two properties stay
            // null until this method finishes.
            _settings = CreateSettings();

            Logger.ReportingApp.LogInfo("Loading HistorySettings");
            HistorySettings history = WelraTro.ReportPlayer.HistorySettings.LoadSettings(Path.Combine(SettingsPath,"HistorySettings.xml"));
            history.DefaultService = WelraTro.ReportPlayer.ReportingSettings.PortalAddress;
            if (WelraTro.ReportPlayer.ReportingSettings.IsPortalAddressValid)
            {
                history.CurrentService = WelraTro.ReportPlayer.ReportingSettings.PortalAddress;
            }
            // In standalone mode the log shows "Standalone" instead of the service address.
            Logger.ReportingApp.LogInfo("CurrentService=" + (Settings.Standalone ? "Standalone" : history.CurrentService));

            FileMappings fileMappings = FileMappings.LoadSettings(Path.Combine(SettingsPath,"FileMappings.xml"));

            _settings.FileMappings = fileMappings;
            _settings.HistorySettings = history;

            // apply some settings
            Settings.RqlTimeout = _settings.ExecuteTimeout;
        }
        
        /// <summary>
        /// Initializes the part of the server services that have to do with Excel.
        /// </summary>
        /// <param name="hwnd">Handle to the Excel application.</param>
        /// <remarks>Any exceptions need to be thrown to the customer's call stack so his message can
        /// be displayed properly.</remarks>
        public virtual void Startup(int hwnd)
        {
            Logger.ReportingApp.LogInfo("Starting ReportingApplication...");

            // IsStarted stays false if the concrete startup throws; the exception goes to the
            // caller unchanged.
            StartupApplication(hwnd);

            IsStarted = true;
            Logger.ReportingApp.LogInfo(string.Format("ReportingApplication started. Hwnd: {0}", hwnd));
        }
        
        /// <summary>
        /// Shuts down the server services and cleans up before the hosting Excel application is closed.
        /// </summary>
        /// <param name="hwnd">Handle to the Excel application.</param>
        /// <remarks>Any exceptions need to be trapped so Excel shutdown can proceed gracefully.</remarks>
        public virtual void Shutdown(int hwnd)
        {
            Logger.ReportingApp.LogInfo("Shutting down ReportingApplication...");

            try
            {
                // save the history settings that have presumably changed
                Logger.ReportingApp.LogInfo("Writing HistorySettings");
                // Saved first so user and service choices persist even if clearing or
                // disconnecting fails afterwards.
                HistorySettings.Save();

                // kill the manager(s) the proper way
                Managers.Clear();
                ExcelContexts.Clear();

                Logger.ReportingApp.LogInfo("Disconnecting");
                Disconnect();
            }
            catch (Exception ex)
            {
                // Any failure skips the remaining steps but is only logged, so Excel can still
                // close.
                Logger.ReportingApp.LogError(ex);
                // swallow exceptions on the way out
            }

            Logger.ReportingApp.LogInfo("ReportingApplication ended.");
        }
        
        /// <summary>
        /// Creates and adds a new ReportManager object to the ReportingApplication.Managers collection
        /// </summary>
        /// <remarks>
        /// Called by ReportGenerator.Startup.
        /// </remarks>
        public ReportManager AddContext(IExcelContext context)
        {
            // One manager per context: a second add for the same workbook is rejected before any
            // manager is created.
            if (ExcelContexts.Contains(context))
            {
                throw new ReportPlayerException("Internal Error! Manager already exists for context " + context.WorkbookName);
            }
            // Managers is keyed by the manager's ExcelContext, so both collections stay in step
            // only if CreateManager returns a manager for this same context.
            ReportManager manager = CreateManager(context);

            Managers.Add(manager);
            ExcelContexts.Add(context);   

            return manager;
        }

        /// <summary>
        /// Removes and shuts down a ReportManager object.
        /// </summary>
        /// <param name="context"></param>
        public void RemoveContext(IExcelContext context)
        {
            // The indexer is used instead of GetManager, so removing a context with no manager
            // does not return null here.
            ReportManager manager = Managers[context];

            // Shut down before removal so the manager is still reachable while it cleans up.
            manager.ShutDown();
            Managers.Remove(manager);
            ExcelContexts.Remove(context);
        }

        /// <summary>
        /// Gets the ReportManager object of an Excel context, or null if there is none.
        /// </summary>
        public ReportManager GetManager(IExcelContext context)
        {
            ReportManager result;
            // Unknown contexts give null here instead of an error, unlike RemoveContext.
            return Managers.TryGetValue(context, out result) ? result : null;
        }

        /// <summary>
        /// Disconnects from the service.
        /// </summary>
        public void Disconnect()
        {
            DisconnectFromService();
        }
        
        /// <summary>
        /// Connects to the designated service.
        /// </summary>
        /// <param name="url">Url of the service.</param>
        /// <returns></returns>
        public GetServiceInfoResult ConnectToService(string url)
        {
            string assemblyVersion = AssemblyUtils.AssemblyVersion.ToString();

            // The adapter is replaced before the handshake; if GetServiceInfo throws, the new
            // adapter stays but IsConnected remains false.
            _serviceAdapter = ServiceAdapterFactory.CreateAdapter( url, assemblyVersion );

            // Reset so a failed or rejected handshake never leaves an earlier connection state
            // showing as connected.
            IsConnected = false;
            
            var compatibilityVersion = Settings.CompatibilityVersion;
            GetServiceInfoResult serviceInfo;
            GetServiceInfoRequest request = new GetServiceInfoRequest()
            {
                ClientName = Environment.MachineName,
                ClientVersion = assemblyVersion,
                CompatibilityVersion = compatibilityVersion.ToString()
            };

            serviceInfo = DesignerService.GetServiceInfo(request);

            // Only Enterprise and StandAlone statuses count as connected; any other status returns
            // the info with IsConnected false.
            IsConnected = serviceInfo.Status == ServiceStatus.Enterprise || serviceInfo.Status == ServiceStatus.StandAlone;

            ReportDesignerApiVersion = serviceInfo.ReportDesignerApiVersion;
            // The service's API version is passed to the client so later calls match what the
            // server reports.
            DesignerService.ApiVersion = serviceInfo.ReportDesignerApiVersion;

            if (!String.IsNullOrEmpty(serviceInfo.ReportDesignerHelpUrl))
            {
                // A configured UI culture wins; otherwise the two-letter OS language is used, e.g.
                // "de" for German. The help URL is a format string whose {0} receives this code.
                string uiCulture = string.Empty != Settings.UICulture ? Settings.UICulture : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                this.HelpUrl = string.Format(serviceInfo.ReportDesignerHelpUrl, uiCulture);
            }

            return serviceInfo;
        }
        
        /// <summary>
        /// Disconnects from the currently connected service.
        /// </summary>
        private void DisconnectFromService()
        {
            try
            {
                // Cleanup errors are logged and swallowed so IsConnected is always cleared.
                DesignerService.CleanUp();
            }
            catch (Exception ex)
            {
                Logger.ReportingApp.LogError("Suppressed exception: " + ex);
            }

            IsConnected = false;
        }

        protected void OnReportManagerChanged()
        {
            ReportManagerChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This operation is overriden by the PlayerApplication class to return a PlayerManager
        /// object instead.
        /// </summary>
        protected virtual ReportManager CreateManager(IExcelContext context)
        {
            // Override point; see the note at line 385 about the returned manager's context.
            return new ReportManager(this, context);
        }
        
        /// <summary> Gets the address of the online help from the service. </summary>
        public string HelpUrl { get; private set; } = "https://help.vendor.example/help/report-designer/";
        
        /// <summary> Gets a collection of all open Excel home windows. </summary>
        public ExcelContextCollection ExcelContexts { get; } = new ExcelContextCollection();

        /// <summary> Gets a collection of ReportManager objects, one for each Excel window. </summary>
        public ReportManagerCollection Managers { get; } = new ReportManagerCollection();
        public int ReportDesignerApiVersion { get; private set; }
    }

    /// <summary> Collection of <see cref="IExcelContext">excel contexts</see>. </summary>
    public class ExcelContextCollection : WelraTro.Toolkit.KeyedObjectCollectionBase<object, IExcelContext>
    {
        internal ExcelContextCollection() { }
        /// <summary>
        /// Contexts are keyed by their own Key object, which decides what counts as a duplicate
        /// workbook.
        /// </summary>
        protected override object GetKey(IExcelContext obj)
        {
            return obj.Key;
        }
    }
    
    /// <summary> Collection of <see cref="ReportManager">report managers</see>. </summary>
    public class ReportManagerCollection : WelraTro.Toolkit.KeyedObjectCollectionBase<IExcelContext, ReportManager>
    {
        internal ReportManagerCollection() { }
        /// <summary>
        /// Managers are keyed by context, which is why Managers[context] and TryGetValue take a
        /// context.
        /// </summary>
        protected override IExcelContext GetKey(ReportManager obj)
        {
            return obj.ExcelContext;
        }
    }
}
