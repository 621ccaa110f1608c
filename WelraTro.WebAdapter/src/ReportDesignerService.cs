/*
 * Wraps a remote report-designer server, sending REST calls through one WebServiceClient rooted at
 * "api/reportdesigner/" and receiving pushed job status over a SignalR hub.
 * AuthenticateByTokenAsync is the entry point: it clears the old cookie, posts the token, and then
 * (re)builds the hub connection and restarts the keep-alive service according to the result. The
 * hub connection reuses the web client's cookie container, so it only works after a successful
 * login. Report execution and data storage register a hub handler first and then post the job, so
 * status pushes that arrive later reach the current callback. A closed or failed hub connection is
 * retried through a one-shot timer until CleanUp releases the connection, the timer and the
 * keep-alive service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting;
using WelraTro.Reporting.Execute;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Report.Instance;
using WelraTro.ReportDesigner.Shared.Mappers;
using WelraTro.ReportDesigner.Shared.Services;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using RestSharp;
using ConnectionState = Microsoft.AspNet.SignalR.Client.ConnectionState;
using ParameterValue = WelraTro.Reporting.ParameterValue;
using ParameterValueCollection = WelraTro.Reporting.ParameterValueCollection;

namespace WelraTro.WebAdapter
{
	/// <summary>
	/// Services provided by a remote server.
	/// Only a single instance is needed, but it has to be disposed as it contains a KeepAlive Service.
	/// </summary>
	internal class ReportDesignerService : IReportDesignerClientService, IExpressionManagementService, IKpiManagementService
	{
		#region Fields

		/// <summary>
		/// Relative prefix handed to the web client; every resource name below, such as
		/// "getlookup", is resolved under it.
		/// </summary>
		private const string BaseResourcePath = "api/reportdesigner/";

		/// <summary>
		/// Holds the server URL and the authentication cookie container that both the REST calls
		/// and the SignalR connection depend on.
		/// </summary>
		private WebServiceClient WebClient { get; }
		/// <summary>
		/// Created in the constructor with this instance and restarted after each authentication;
		/// CleanUp disposes it.
		/// </summary>
		private readonly KeepAliveService _keepAliveService;

		#region SignalR Connection

		/// <summary>
		/// Subscription returned by the hub proxy's On call; disposing it removes the previous
		/// execution-status handler so only the latest callback is invoked.
		/// </summary>
		private IDisposable _reportExecutionStatusHandler;
		/// <summary>
		/// Same role as the execution handler, but for "ReportDesignerStorageUpdate" messages from
		/// StoreDataAsync.
		/// </summary>
		private IDisposable _storageStatusHandler;

		/// <summary>
		/// Null until the first successful authentication, so listeners registered before then are
		/// silently not attached.
		/// </summary>
		private IHubProxy _hubProxy;
		private HubConnection _signalrConnection;
		/// <summary>
		/// Created lazily by RestartSignalrProxyOnTimer and reused for every later retry.
		/// </summary>
		private Timer _signalrRetryConnectTimer;
		/// <summary>
		/// Delay before a reconnect attempt; passed to the timer as 5 * 1000 = 5000 ms.
		/// </summary>
		private const int SignalrReconnectTimeInSeconds = 5;

		#endregion SignalR Connection

		#endregion Fields

		#region Properties

		/// <summary>
		/// Chosen by the caller; only the value 1 selects the older lookup protocol, and anything
		/// else, including the default 0, uses version 2.
		/// </summary>
		public int ApiVersion { get; set; }

		#endregion Properties

		#region Constructor

		/// <summary>
		/// No network activity happens here; the first server contact is an explicit service call
		/// or AuthenticateByTokenAsync.
		/// </summary>
		public ReportDesignerService(string serviceUrl, string excelVersion, string clientVersion)
		{
			WebClient = new WebServiceClient(serviceUrl, BaseResourcePath, excelVersion, clientVersion);
			_keepAliveService = new KeepAliveService(this);
		}

		#endregion Constructor

		#region Service Calls

		#region ServiceInfo

		/// <summary>
		/// Sends the client's name and versions as query parameters so the server can describe
		/// itself and its compatibility.
		/// </summary>
		public Task<GetServiceInfoResult> GetServiceInfoAsync(GetServiceInfoRequest args)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "clientName", args.ClientName },
				{ "clientVersion", args.ClientVersion },
				{ "compatibilityVersion", args.CompatibilityVersion },
			};

			return WebClient.ExecuteGetAsync<GetServiceInfoResult>("serviceinfo", parameters, skipLogin: true);
		}

		/// <summary>
		/// Blocking counterpart of GetServiceInfoAsync with the same query parameters.
		/// </summary>
		public GetServiceInfoResult GetServiceInfo(GetServiceInfoRequest args)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "clientName", args.ClientName },
				{ "clientVersion", args.ClientVersion },
				{ "compatibilityVersion", args.CompatibilityVersion },
			};

			return WebClient.ExecuteGet<GetServiceInfoResult>("serviceinfo", parameters, skipLogin: false);
		}

		#endregion ServiceInfo

		#region Authenticate

		/// <summary>
		/// The old cookie is cleared first so the token login starts a fresh session rather than
		/// extending a previous one.
		/// </summary>
		public async Task<AuthenticateResult> AuthenticateByTokenAsync(string authenticationToken)
		{
			WebClient.ResetAuthenticationCookie();

			var result = await WebClient.ExecutePostAsync<AuthenticateResult>("authenticateByToken",
				new[]{
					new KeyValuePair<string, string>("authenticationToken", authenticationToken)
				}
			);

			// Runs after the post completes, so the hub connection picks up the cookie the login
			// just set; an unauthenticated result tears the connection down.
			RestartSignalrProxy(result.IsAuthenticated);

			// The server's recommended ping interval drives the keep-alive restart.
			_keepAliveService.Restart(result.IsAuthenticated, result.RecommendedPingInterval);

			return result;
		}

		#endregion Authenticate

		#region Licensing

		/// <summary>
		/// Passes the three identifiers as query parameters and returns the server's license
		/// response unchanged.
		/// </summary>
		public LicenseResponse GetLicenses(string tenantId, string userId, string customerId)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{"tenantId", tenantId},
				{"userId", userId},
				{"customerId", customerId}
			};
			return WebClient.ExecuteGet<LicenseResponse>("licenses", parameters, skipLogin: false);
		}

		#endregion Licensing

		#region IntegrationModels

		/// <summary>
		/// Built as an explicit request so it can be sent with skipExceptionPopup set, unlike the
		/// synchronous version.
		/// </summary>
		public async Task<GetIntegrationModelsResult> GetIntegrationModelsAsync()
		{
			IRestRequest request = WebClient.CreateRequest("integrationmodels");

			return await WebClient.ExecuteGetAsync<GetIntegrationModelsResult>(request, skipLogin: false, skipExceptionPopup: true);
		}

		public GetIntegrationModelsResult GetIntegrationModels()
		{
			return WebClient.ExecuteGet<GetIntegrationModelsResult>("integrationmodels");
		}

		#endregion IntegrationModels

		#region SystemConnections

		/// <summary>
		/// The integration name narrows the connection list to one integration model.
		/// </summary>
		public async Task<GetSystemConnectionResult> GetSystemConnectionsAsync(string integrationName)
		{
			return await WebClient.ExecuteGetAsync<GetSystemConnectionResult>("systemconnections", new[] { new KeyValuePair<string, string>("integrationName", integrationName) }, skipLogin: true);
		}

		public GetSystemConnectionResult GetSystemConnections(string integrationName)
		{
			return WebClient.ExecuteGet<GetSystemConnectionResult>("systemconnections", new[] { new KeyValuePair<string, string>("integrationName", integrationName) }, skipLogin: false);
		}

		/// <summary>
		/// The Guid is sent in its default string form as the connectionId query parameter.
		/// </summary>
		public async Task<GetCompaniesResult> GetCompaniesAsync(Guid connectionId)
		{
			return await WebClient.ExecuteGetAsync<GetCompaniesResult>("companies", new[] { new KeyValuePair<string, string>("connectionId", connectionId.ToString()) }, skipLogin: true);
		}

		public GetCompaniesResult GetCompanies(Guid connectionId)
		{
			return WebClient.ExecuteGet<GetCompaniesResult>("companies", new[] { new KeyValuePair<string, string>("connectionId", connectionId.ToString()) }, skipLogin: false);
		}

		#endregion SystemConnections

		#region Configuration

		/// <summary>
		/// Reads the stored connection and company assigned to a report; CopyConfiguration depends
		/// on this result.
		/// </summary>
		public GetConfigurationInfoResult GetConfigurationInfo(string reportId)
		{
			return WebClient.ExecuteGet<GetConfigurationInfoResult>("getconfiguration", new[] { new KeyValuePair<string, string>("reportId", reportId) }, skipLogin: false);
		}

		/// <summary>
		/// Assigns a connection and company to a report as form parameters.
		/// </summary>
		public void SetConfiguration(string reportId, Guid connectionId, string companyId)
		{
			var parameters = new Dictionary<string, string>
			{
				{"reportId", reportId},
				{"connectionId", connectionId.ToString()},
				{"companyId", companyId},
			};

			WebClient.ExecutePost("setconfiguration", parameters);
		}

		/// <summary>
		/// Posts only the report id; the server removes that report's stored configuration.
		/// </summary>
		public void ResetConfiguration(string reportId)
		{
			WebClient.ExecutePost("deleteconfiguration",
				new[]
				{
					new KeyValuePair<string, string>("reportId", reportId)
				}
			);
		}

		/// <summary>
		/// Two round trips: the source is read first and its connection and company are written to
		/// the destination, so if the read throws nothing is written.
		/// </summary>
		public void CopyConfiguration(string sourceId, string destId)
		{
			GetConfigurationInfoResult config = GetConfigurationInfo(sourceId);
			SetConfiguration(destId, config.ConnectionId, config.CompanyId);
		}
		#endregion Configuration

		#region MetaInfo

		/// <summary>
		/// The types enum is sent as its integer value, and the response is parsed as XML.
		/// </summary>
		public Task<MetaInfo> GetMetaInfoAsync(string reportId, Guid modelId, string modelLanguage, MetaInfoTypes types)
		{
			var p = new Dictionary<string, string>()
			{
				{ "reportId", reportId},
				{ "modelId", modelId.ToString()},
				{ "modelLanguage", modelLanguage },
				{ "types", ((int)types).ToString() },
			};

			return WebClient.ExecuteGetXmlAsync<MetaInfo>("getmetainfo", p);
		}

		/// <summary>
		/// Blocking counterpart of GetMetaInfoAsync with the same four query parameters.
		/// </summary>
		public MetaInfo GetMetaInfo(string reportId, Guid modelId, string modelLanguage, MetaInfoTypes types)
		{
			var p = new Dictionary<string, string>()
			{
				{ "reportId", reportId},
				{ "modelId", modelId.ToString()},
				{ "modelLanguage", modelLanguage },
				{ "types", ((int)types).ToString() },
			};

			return WebClient.ExecuteGet<MetaInfo>("getmetainfo", p, skipLogin: true);
		}

		#endregion MetaInfo

		#region ImportReport

		/// <summary>
		/// Same logic as in <see cref="WelraTro.WebAdapter.ReportDesignDb.SaveReportDraft"/>
		/// </summary>
		public ImportReportResult SaveReportDraft(SaveReportDraftArguments arguments)
		{
			// Posts the whole argument object as the body and returns the server's import result.
			return WebClient.ExecutePost<SaveReportDraftArguments, ImportReportResult>("savereportdraft", arguments);
		}

		/// <summary>
		/// Same logic as in <see cref="WelraTro.WebAdapter.ReportDesignDb.ImportReport"/>
		/// </summary>
		public ImportReportResult ImportReport(ImportReportArguments arguments)
		{
			return WebClient.ExecutePost<ImportReportArguments, ImportReportResult>("importreport", arguments);
		}

		#endregion ImportReport

		#region Lookup

		/// <summary>
		/// Branches on ApiVersion; under version 1, parameterValues is dropped because the GET form
		/// has no field for it.
		/// </summary>
		public LookupResult GetLookup(string reportId, Guid modelId, string dimensionAttribute, string lookupFilter = null, ParameterValueCollection parameterValues = null)
		{
			if (ApiVersion == 1)
			{
				return GetLookup_V1(reportId, modelId, dimensionAttribute, lookupFilter);
			}

			return GetLookup_V2(reportId, modelId, dimensionAttribute, lookupFilter, parameterValues);
		}

		/// <summary>
		/// Version 1 protocol: everything travels as query parameters on a GET.
		/// </summary>
		private LookupResult GetLookup_V1(string reportId, Guid modelId, string dimensionAttribute, string lookupFilter)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "reportId", reportId},
				{ "modelId", modelId.ToString()},
				{ "dimensionAttribute", dimensionAttribute },
				{ "lookupFilter", lookupFilter },
			};

			return WebClient.ExecuteGet<LookupResult>("getlookup", parameters, skipLogin: false);
		}

		/// <summary>
		/// Version 2 protocol: arguments go in a POST body, which lets parameter values travel with
		/// the request.
		/// </summary>
		private LookupResult GetLookup_V2(string reportId, Guid modelId, string dimensionAttribute, string lookupFilter, ParameterValueCollection parameterValues)
		{
			var lookupArguments = new LookupArguments
			{
				ReportId = reportId,
				ModelId = modelId,
				DimensionAttribute = dimensionAttribute,
				LookupFilter = lookupFilter,
				ParameterValues = parameterValues
			};

			return WebClient.ExecutePost<LookupArguments, LookupResult>("getlookup", lookupArguments);
		}

		/// <summary>
		/// Same version switch as GetLookup, returning a task instead of blocking.
		/// </summary>
		public Task<LookupResult> GetLookupAsync(string reportId, Guid modelId, string dimensionAttribute, string lookupFilter = null, ParameterValueCollection parameterValues = null)
		{
			if (ApiVersion == 1)
			{
				return GetLookupAsync_V1(reportId, modelId, dimensionAttribute, lookupFilter);
			}

			return GetLookupAsync_V2(reportId, modelId, dimensionAttribute, lookupFilter, parameterValues);
		}

		private Task<LookupResult> GetLookupAsync_V1(string reportId, Guid modelId, string dimensionAttribute, string lookupFilter)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "reportId", reportId},
				{ "modelId", modelId.ToString()},
				{ "dimensionAttribute", dimensionAttribute },
				{ "lookupFilter", lookupFilter },
			};

			return WebClient.ExecuteGetAsync<LookupResult>("getlookup", parameters, skipLogin: true);
		}

		/// <summary>
		/// Async version 2 path; the arguments are posted as a single-element array.
		/// </summary>
		private Task<LookupResult> GetLookupAsync_V2(string reportId, Guid modelId, string dimensionAttribute, string lookupFilter, ParameterValueCollection parameterValues)
		{
			var lookupArguments = new LookupArguments
			{
				ReportId = reportId,
				ModelId = modelId,
				DimensionAttribute = dimensionAttribute,
				LookupFilter = lookupFilter,
				ParameterValues = parameterValues
			};

			return WebClient.ExecutePostAsync<LookupArguments, LookupResult>("getlookup", new[] { lookupArguments });
		}

		#endregion Lookup

		#region DrillDown

		/// <summary>
		/// Asks the server whether drill-down is available for the current session.
		/// </summary>
		public bool CanDrilldown()
		{
			return WebClient.ExecuteGet<bool>("candrilldown");
		}

		public DrillDownData GetDrillDown(DrillDownRequest drillDownRequest)
		{
			// The drill-down result arrives as XML and is converted into a DataTable before it is
			// returned.
			DataTable dataSource = DrillDownDataResultToDataTable.Map(WebClient.ExecutePostXml<DrillDownRequest, DrillDownDataResult>("drilldown", drillDownRequest));

			// The display name comes from the request's query, not from the server's reply.
			return new DrillDownData
			{
				Data = dataSource,
				DisplayName = drillDownRequest.Query.DisplayName
			};
		}

		#endregion DrillDown

		#region ReportInformation

		public Task<GetReportInfoResult> GetReportInfoAsync(string reportId)
		{
			return WebClient.ExecuteGetAsync<GetReportInfoResult>("reportinfo", new[] { new KeyValuePair<string, string>("reportId", reportId) }, skipLogin: true);
		}

		public GetReportInfoResult GetReportInfo(string reportId)
		{
			return WebClient.ExecuteGet<GetReportInfoResult>("reportinfo", new[] { new KeyValuePair<string, string>("reportId", reportId) }, skipLogin: false);
		}

		#endregion ReportInformation

		#region ExecuteReport

		/// <summary>
		/// The status handler is registered before the job is posted, so status updates pushed
		/// while the post is in flight are not missed.
		/// </summary>
		public Task<Guid> ExecuteReportAsync(ExecuteReportRequest request,
			Action<AsyncResult<ExecuteResult>> callback,
			Action<ExecuteReportStatusResult, Action<AsyncResult<ExecuteResult>>, CancellationToken> showExecuteResult,
			CancellationToken cancelToken)
		{
			StartListeningExecute(callback, showExecuteResult, cancelToken);

			// Resolves to the job id; the finished result is later fetched with
			// GetExecuteReportResultAsync using that id.
			return WebClient.ExecutePostXmlAsync<ExecuteReportRequest, Guid>("executereport", new[] { request }, cancelToken);
		}

		/// <summary>
		/// Fetches the finished execution result for a job id as XML, honoring the cancellation
		/// token.
		/// </summary>
		public Task<ExecuteResult> GetExecuteReportResultAsync(Guid jobId, CancellationToken cancelToken)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "jobId", jobId.ToString()}
			};

			return WebClient.ExecuteGetXmlAsync<ExecuteResult>("reportexecutionresult", parameters, cancelToken);
		}

		/// <summary>
		/// Blocking post that asks the server to stop the given job.
		/// </summary>
		public void CancelReportExecution(Guid jobId)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "jobId", jobId.ToString()}
			};
			WebClient.ExecutePost("cancelreportexecution", parameters);
		}

		private void StartListeningExecute(Action<AsyncResult<ExecuteResult>> callback, Action<ExecuteReportStatusResult, Action<AsyncResult<ExecuteResult>>, CancellationToken> showExecuteResult, CancellationToken cancelToken)
		{
			_reportExecutionStatusHandler?.Dispose();
			// Each status message is forwarded with the callback and token captured at
			// registration; if no hub proxy exists yet, the field becomes null and no updates are
			// delivered.
			_reportExecutionStatusHandler = _hubProxy?.On<ExecuteReportStatusResult>("ReportDesignerStatusUpdate", x => showExecuteResult?.Invoke(x, callback, cancelToken));
		}

		#endregion ExecuteReport

		#region StoreData

		/// <summary>
		/// Mirrors ExecuteReportAsync: the storage listener is attached before the job is posted.
		/// </summary>
		public Task<Guid> StoreDataAsync(StoreDataRequest request, Action<AsyncResult<StoreDataResultSlim>> callback, Action<StorageStatusResult, Action<AsyncResult<StoreDataResultSlim>>> showStorageResult, CancellationToken cancellationToken)
		{
			StartListeningStorage(callback, showStorageResult);

			return WebClient.ExecutePostXmlAsync<StoreDataRequest, Guid>("storedata", new[] { request }, cancellationToken);
		}

		/// <summary>
		/// Fetches the final storage result for a job id, parsed from XML.
		/// </summary>
		public Task<StoreDataResultSlim> GetStoreDataResultAsync(Guid jobId)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "jobId", jobId.ToString()}
			};

			return WebClient.ExecuteGetXmlAsync<StoreDataResultSlim>("storedataresult", parameters);
		}

		/// <summary>
		/// The optional length limit is sent as "maxResponseLength", while the log-rows call uses
		/// "maxLength".
		/// </summary>
		public Task<StoreDataSqlResponse> GetStoreDataSqlResultAsync(Guid jobId, int? maxLength)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "jobId", jobId.ToString()},
				{ "maxResponseLength", maxLength.ToString()}
			};

			return WebClient.ExecuteGetAsync<StoreDataSqlResponse>("storedataresultsql", parameters, skipLogin: true);
		}

		public Task<StoreDataLogRowsResponse> GetStoreDataLogRowsAsync(Guid jobId, int? maxLength)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "jobId", jobId.ToString()},
				{ "maxLength", maxLength.ToString()}
			};

			return WebClient.ExecuteGetAsync<StoreDataLogRowsResponse>("storedataresultlogrows", parameters, skipLogin: true);
		}

		/// <summary>
		/// Blocking check that a caller can poll with a job id until the server reports completion.
		/// </summary>
		public bool IsJobFinished(Guid jobId)
		{
			var parameters = new Dictionary<string, string>()
			{
				{ "jobId", jobId.ToString() }
			};

			return WebClient.ExecuteGet<bool>("isjobfinished", parameters, skipLogin: false);
		}

		/// <summary>
		/// Replaces any earlier storage handler so only the most recent callback receives updates.
		/// </summary>
		private void StartListeningStorage(Action<AsyncResult<StoreDataResultSlim>> callback, Action<StorageStatusResult, Action<AsyncResult<StoreDataResultSlim>>> showStorageResult)
		{
			_storageStatusHandler?.Dispose();
			_storageStatusHandler = _hubProxy?.On<StorageStatusResult>("ReportDesignerStorageUpdate", x => showStorageResult?.Invoke(x, callback));
		}

		#endregion StoreData

		#endregion Service Calls

		#region SignalR / Keep Alive

		/// <summary>
		/// Without a cookie container there has never been a login, so false is returned without a
		/// request.
		/// </summary>
		public bool IsLoggedIn()
		{
			if (WebClient._cookieContainer == null)
			{
				return false;
			}

			try
			{
				// A successful keep-alive post is treated as proof that the session is still
				// valid.
				KeepAliveInternal();
				return true;
			}
			catch (WebResponseException ex)
			{
				// Only a 401 means logged out; other HTTP failures are rethrown, and
				// non-WebResponseException errors propagate unchanged.
				if (ex.StatusCode == HttpStatusCode.Unauthorized)
				{
					return false;
				}

				throw;
			}
		}

		/// <summary>
		/// Silently does nothing before the first login instead of posting without a session.
		/// </summary>
		public void KeepAlive()
		{
			if (WebClient._cookieContainer != null)
			{
				KeepAliveInternal();
			}
		}

		private void KeepAliveInternal()
		{
			WebClient.ExecutePost<KeepAliveResponse>("keepalive");
		}

		/// <summary>
		/// Called after authentication and from the retry timer with true; false tears the
		/// connection down.
		/// </summary>
		private void RestartSignalrProxy(bool isAuthenticated)
		{
			if (!isAuthenticated)
			{
				if (_signalrConnection != null)
				{
					// Unsubscribing first keeps the deliberate shutdown from firing
					// SignalrConnectionClosed and scheduling a reconnect.
					_signalrConnection.Closed -= SignalrConnectionClosed;
				}
				DisposeSignalrConnection();
				_signalrConnection = null;
				return;
			}

			string baseUrl = WebClient.Url;

			// Only a connection that has received a connection id is torn down here, matching the
			// check inside DisposeSignalrConnection.
			if (!string.IsNullOrEmpty(_signalrConnection?.ConnectionId))
			{
				//Stop and setup reconnection event.
				_signalrConnection.Closed -= SignalrConnectionClosed;
				DisposeSignalrConnection();
			}

			// Sharing the web client's cookie container lets the hub connection authenticate with
			// the same session as the REST calls.
			_signalrConnection = new HubConnection(baseUrl) { CookieContainer = WebClient._cookieContainer };
			_hubProxy = _signalrConnection.CreateHubProxy("ReportExecutionHub");
			// The continuation runs whether Start succeeded or failed, so both outcomes reach the
			// reconnect setup.
			_signalrConnection.Start().ContinueWith(t => SetupConnectionClosedReconnectEvent());
		}

		/// <summary>
		/// Returns early for a missing connection or one without a connection id.
		/// </summary>
		private void DisposeSignalrConnection()
		{
			if (string.IsNullOrEmpty(_signalrConnection?.ConnectionId))
			{
				return;
			}

			// The connection is captured in a local so that later reassignment of the field cannot
			// change which object the background task disposes.
			var toBeDisposed = _signalrConnection; //Do cleanup in a new non blocking thread so the UI don't hang for 5 minutes if couldn't dispose with a new timeout.
			// Disposal runs on a thread-pool task and its exceptions are swallowed, so callers
			// continue immediately.
			Task.Run(() =>
			{
				try
				{
					toBeDisposed.Dispose();
				}
				catch
				{
					//END all connections that cant be stopped, when execution timeouts
				}
			});
		}

		private void SetupConnectionClosedReconnectEvent()
		{
			if (_signalrConnection != null)
			{
				// Subscribed only after Start finishes, so a close during start-up does not
				// trigger this handler.
				_signalrConnection.Closed += SignalrConnectionClosed; //Try and reconnect SignalrHub if closed
			}

			// A Disconnected state here means Start failed, and since no Closed event will follow,
			// a retry is scheduled directly.
			if (_signalrConnection != null && _signalrConnection.State == ConnectionState.Disconnected) //If connection is lost, usually we lose the connection ID as well. SignalR will not realise it
			{
				RestartSignalrProxyOnTimer();
			}
		}

		/// <summary>
		/// Raised by SignalR whenever the connection closes; a null field means CleanUp or a failed
		/// login already ended the connection, so no retry is made.
		/// </summary>
		private void SignalrConnectionClosed()
		{
			if (_signalrConnection != null)
			{
				RestartSignalrProxyOnTimer(); //Restart SignalR if the connection is closed for any reason. 
			}
		}

		/// <summary>
		/// Does nothing once the connection field is null, so no retries are scheduled after
		/// shutdown.
		/// </summary>
		private void RestartSignalrProxyOnTimer()
		{
			if (_signalrConnection == null)
			{
				return;
			}

			//Setup the timer if not active
			if (_signalrRetryConnectTimer == null)
			{
				// Created without a due time, so it does not fire until Change is called; its
				// callback rebuilds the connection as authenticated.
				_signalrRetryConnectTimer = new Timer(obj => RestartSignalrProxy(true));
			}

			//Start (or Restart) the timer. We must be logged in to get a connection, so we know the assumption is true.
			_signalrRetryConnectTimer.Change(SignalrReconnectTimeInSeconds * 1000, Timeout.Infinite);
		}

		public void CleanUp()
		{
			// The hub connection, the retry timer and the keep-alive service must all be released.
			if (_signalrConnection != null)
			{
				// Unsubscribing before disposal stops the close from queuing another reconnect.
				_signalrConnection.Closed -= SignalrConnectionClosed;
			}
			DisposeSignalrConnection();
			_signalrConnection = null;
			// The timer is disposed and cleared after the connection field is nulled, so any retry
			// that still fires finds no connection and returns.
			_signalrRetryConnectTimer?.Dispose();
			_signalrRetryConnectTimer = null;
			// The keep-alive service is disposed but not recreated, so this instance should not be
			// used for further sessions after CleanUp.
			_keepAliveService.Dispose();
		}

		#endregion SignalR / Keep Alive

		#region Expressions

		/// <summary>
		/// Fetches the expression-set setup for one integration as a blocking GET.
		/// </summary>
		public ExpressionSetSetup GetExpressionSetSetup(string integrationName)
		{
			var parameters = new[] {
					new KeyValuePair<string, string>("integrationName", integrationName)
				};

			return WebClient.ExecuteGet<ExpressionSetSetup>("expressionset/setup", parameters, skipLogin: false);
		}

		/// <summary>
		/// Requests an XML response, which is then deserialized into the set.
		/// </summary>
		public ExpressionSetInfo GetExpressionSet(Guid setId)
		{
			var parameters = new[] {
					new KeyValuePair<string, string>("setId", setId.ToString())
				};

			return WebClient.ExecuteGet<ExpressionSetInfo>("expressionset", parameters, wantXmlResponse: true, skipLogin: true);
		}

		/// <summary>
		/// The set is posted as XML to the same resource that GetExpressionSet reads.
		/// </summary>
		public void SaveExpressionSet(ExpressionSetInfo expressionSet)
		{
			WebClient.ExecutePostXml("expressionset", expressionSet);
		}

		/// <summary>
		/// Deletion uses its own "delete" sub-resource with the id as a form parameter.
		/// </summary>
		public void DeleteExpressionSet(Guid id)
		{
			WebClient.ExecutePost("expressionset/delete",
			  new[] { new KeyValuePair<string, string>("id", id.ToString()) }
			);
		}

		#endregion Expressions

		#region Kpi

		/// <summary>
		/// Fetches the KPI-set setup for one integration, mirroring GetExpressionSetSetup.
		/// </summary>
		public KpiSetSetup GetKpiSetSetup(string integrationName)
		{
			var parameters = new[] {
					new KeyValuePair<string, string>("integrationName", integrationName)
				};

			return WebClient.ExecuteGet<KpiSetSetup>("kpiset/setup", parameters, skipLogin: false);
		}

		/// <summary>
		/// Like GetExpressionSet, requests XML and deserializes it into the KPI set.
		/// </summary>
		public KpiSetInfo GetKpiSet(Guid setId)
		{
			var parameters = new[] {
					new KeyValuePair<string, string>("setId", setId.ToString())
				};

			return WebClient.ExecuteGet<KpiSetInfo>("kpiset", parameters, wantXmlResponse: true, skipLogin: true);
		}

		/// <summary>
		/// Posted as XML to the same resource that GetKpiSet reads.
		/// </summary>
		public void SaveKpiSet(KpiSetInfo kpiSet)
		{
			WebClient.ExecutePostXml("kpiset", kpiSet);
		}

		/// <summary>
		/// Posts the id to the "kpiset/delete" sub-resource as a form parameter.
		/// </summary>
		public void DeleteKpiSet(Guid id)
		{
			WebClient.ExecutePost("kpiset/delete",
			  new[] { new KeyValuePair<string, string>("id", id.ToString()) }
			);
		}

		#endregion Kpi
	}
}
