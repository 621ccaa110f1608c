/*
 * Manages one report workbook against a designer service: report id, data sheet name and generated
 * flag come from workbook properties, and an optional manifest file comes from beside the
 * workbook. With these it runs reports, stores data, fetches parameter lookups, restores and
 * renders sheets and serves drill-downs. Execution and storage run as server jobs whose id is kept
 * in _currentJobId, a field both paths share; status updates carrying any other id are ignored.
 * ExecuteReport resets a restore event that RestoreReport sets and RenderReport waits on for up to
 * 15 seconds. Stopwatches time each call and log the durations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using WelraTro.Framework;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportDesigner.Shared.ViewModels;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Reporting;
using WelraTro.Reporting.Execute;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Toolkit;

namespace WelraTro.ReportPlayer
{
	/// <summary>
	/// Virtual members here are plain defaults for subclasses: StoreEntries yields an empty result,
	/// DiscardBudgetChanges and ShutDown do nothing, and HasBudgetChanges is false.
	/// </summary>
	public class ReportManager
	{    
        /// <summary>
        /// Name of the data sheet, read from the "ReportSheet" workbook property in Init and copied
        /// into every result passed to RenderReport.
        /// </summary>
        private string _reportSheet;
        /// <summary>
        /// Backing field of ReportGenerated; Init loads it directly so that loading does not write
        /// the property back to the workbook.
        /// </summary>
        private bool _reportGenerated;
        private Guid _reportId = Guid.Empty;
        /// <summary>
        /// Drill-down metadata from the last finished execution; ExecuteReport clears it and
        /// ShowExecuteResult fills it, so drill-downs stay unavailable until a run completes.
        /// </summary>
        private DrillDownInfoCollection _lastRunDrillDown;
        /// <summary>
        /// Reset by ExecuteReport and set by RestoreReport; RenderReport blocks on it so the sheet
        /// is restored before new data is drawn.
        /// </summary>
        private readonly ManualResetEvent _restoreComplete = new ManualResetEvent(false);
        /// <summary>
        /// Runs from the start of ExecuteReport until the result callback fires.
        /// </summary>
        private readonly Stopwatch _executeSw = new Stopwatch();
        private readonly Stopwatch _storeSw = new Stopwatch();
        /// <summary>
        /// Shared by every server call here; each call resets it, so overlapping calls overwrite
        /// each other's timings.
        /// </summary>
        private readonly Stopwatch _transportSw = new Stopwatch();
        /// <summary>
        /// Set from the server result version after each finished execution and sent with every
        /// drill-down request.
        /// </summary>
        private bool _translateAttributes;        
        /// <summary>
        /// Job id of the running execution or storage; status callbacks whose job id differs from
        /// it return without effect.
        /// </summary>
        private Guid? _currentJobId;
        /// <summary>
        /// Filled only by AuthenticateAsync from the server response.
        /// </summary>
        private bool _budgetWriteBackEnabled;

        /// <summary>
        /// Init needs ExcelContext, so the assignments above must come first.
        /// </summary>
        protected internal ReportManager(ReportingApplication reportingApp, IExcelContext context)
		{
			ReportingApp = reportingApp;
			ExcelContext = context;
			Init();
		}

        public ReportDefinition Definition { get; protected set; }

        public virtual bool IsConnected { get; set; }

        public virtual bool HasStoreAlways { get; set; }

        public virtual Task<StoreEntriesResult> StoreEntries()
        {
            return Task.FromResult(new StoreEntriesResult());
        }
        
        public virtual void DiscardBudgetChanges()
        {
        }
        
        public ReportingApplication ReportingApp { get; }

		public IExcelContext ExcelContext { get; }

	    /// <summary>
	    /// Setting the id also writes it to the "ReportID" workbook property, which Init reads back
	    /// when the workbook is next opened.
	    /// </summary>
	    public Guid ReportId
	    {
	        get { return _reportId; }
	        set
	        {
	            _reportId = value;
	            ExcelContext.WorkbookProperties.SetProperty("ReportID", DocumentPropertyType.Text, value.ToString());
	        }
	    }

	    /// <summary>
        /// Sets the indicator that the report has been generated.
        /// </summary>
		public bool ReportGenerated
		{
			get { return _reportGenerated; }
			set
			{
				_reportGenerated = value;
				ExcelContext.WorkbookProperties.SetProperty("ReportGenerated", DocumentPropertyType.YesNo, value);
			}
		}

        public string ReportXmlId
        {
            get { return (string)ExcelContext.WorkbookProperties.GetProperty("ReportXmlID"); }
            set { ExcelContext.WorkbookProperties.SetProperty("ReportXmlID", DocumentPropertyType.Text, value); }
        }

        public IEnumerable<string> Licenses { get; protected set; }

        public virtual bool BudgetWriteBackEnabled
        {
            get { return _budgetWriteBackEnabled; }
        }
        
        public virtual bool HasBudgetChanges
        {
            get { return false; }
        }
        
        public GetConfigurationInfoResult ConfigurationInfo { get; set; }

        public GetReportInfoResult ReportInfo { get; protected set; }

        public Guid ReportModelId
        {
            get
            {
                // Guid.Empty when no definition is loaded.
                return Definition?.Header.PrimaryModelId ?? Guid.Empty;
            }
        }


        public ReportManifest Manifest { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicates the dictionaries of all the models bound to this sheet. The key is GUID of the model, the value is the list of 
        /// display names of the dictionaries to be shown in combo box for each attribute in the download dictionary action pane.
        /// </summary>
        public List<TermDictionaryView> ModelDictionaries { get; set; }

        /// <summary>
        /// Returns the parameters used while last executing the report. 
        /// </summary>
        public ParameterValueCollection LastRunParameters { get; private set; }

        /// <summary>
        /// Returns true if the report is a financial web report.
        /// </summary>
        public bool IsPortalReport => Manifest != null;

	    public bool HasLicense(string key)
        {
            var list = Licenses;
            // A null license list, as before AuthenticateAsync has run, yields false for every
            // key.
            return list != null && list.Any(i => i.EqualsInvariant(key));
        }

        public virtual ConfigurationContext CreateConfigurationContext()
	    {
	        // ConfigurationInfo must be set before this call, because three of its values are
	        // copied in here.
	        return new ConfigurationContext
	                {
	                        ReportId = ReportId,
	                        IntegrationName = ConfigurationInfo.IntegrationName,
	                        ConnectionId = ConfigurationInfo.ConnectionId,
	                        CompanyCode = ConfigurationInfo.CompanyId,
	                        MetaInfoService = new MetaInfoService(this)
	                };
	    }

	    /// <summary>
	    /// Serves metadata to configuration code with only the period dimension from ReportInfo;
	    /// RefreshMetaInfo does nothing, and both GetMetaInfo overloads return the same data
	    /// whatever types are asked for.
	    /// </summary>
	    private class MetaInfoService : IMetaInfoService
	    {
	        private readonly ReportManager _manager;

	        public MetaInfoService(ReportManager manager)
	        {
	            _manager = manager;
	        }

	        public MetaInfo GetMetaInfo(string dataSource)
	        {
	            return GetMetaInfo(dataSource, MetaInfoTypes.Lookup);
	        }

	        public MetaInfo GetMetaInfo(string dataSource, MetaInfoTypes types)
	        {
	            return new MetaInfo {PeriodDimension = _manager.ReportInfo.PeriodDimension};
	        }

	        public Task RefreshMetaInfo(string dataSource, MetaInfoTypes types)
	        {
	            return Task.CompletedTask;
	        }

	        public DataTable GetLookup(string dimAtt)
	        {
	            // Only the period dimension's unique name is accepted; any other attribute throws.
	            string dimension = _manager.ReportInfo.PeriodDimension.UniqueName;
	            if (dimAtt != dimension)
	            {
	                throw new NotSupportedException("Lookup on attribute '" + dimAtt + "' not supported.");
	            }

	            // ReportManager.GetLookup cuts this name at the first '.' before querying the
	            // service.
	            return _manager.GetLookup(_manager.ReportInfo.PeriodDimension.UniqueName);
	        }
	    }

        public ReportManifest GetReportManifest()
        {
            // The manifest path is the workbook's full name with ".manifest" appended, so
            // "Book.xlsx" is paired with "Book.xlsx.manifest".
            var file = ExcelContext.WorkbookFullName + ".manifest";

            if (!File.Exists(file)) return null;

            // A missing file yields null, which leaves IsPortalReport false.
            return XmlUtils.Deserialize<ReportManifest>(file);
        }

	    public void SaveReportManifest(string excelFileName)
	    {
	        // Non-portal reports have no manifest, so nothing is written.
	        if (Manifest == null) return;

            // File.CreateText overwrites an existing manifest; the name passed in must match the
            // workbook name for GetReportManifest to find it again.
            using (var writer = File.CreateText(excelFileName + ".manifest")) {
                new XmlSerializer(typeof(ReportManifest)).Serialize(writer, Manifest);
            }
	    }

        public string GetEmbeddedReport()
        {
            // Holding Shift forces a read of the separate ".solrodor" file even when the workbook holds
            // an embedded definition.
            var consider2003 = ((Control.ModifierKeys) == Keys.Shift);

            string xml = null;
            // With no recorded ReportXmlID property, no embedded part is looked up and only the
            // side file is tried.
            if (ReportXmlId != null) xml = ExcelContext.GetEmbeddedXml(ReportXmlId);

            // Falls back to the ".solrodor" file beside the workbook; null is returned when neither
            // source has a definition.
            if (xml == null || consider2003)
            {
                // Look for .solrodor in 2003 format
                var file2003 = Path.ChangeExtension(ExcelContext.WorkbookFullName, ".solrodor");
                Logger.ReportingApp.LogInfo("Trying to read definition from file: " + file2003);

                if (File.Exists(file2003))
                {
                    xml = File.ReadAllText(file2003);
                }
                else
                {
                    Logger.ReportingApp.LogInfo("Definition file not found.");
                }
            }

            return xml;
        }

        public void SetEmbeddedReport(string xml, string fileName, bool excel2003)
        {
            // Save in workbook
            ReportXmlId = ExcelContext.SetEmbeddedXml(xml);
                        
            // Save in 2003 file format?
            if (!excel2003) return;

            // Only the extension is replaced, so "Book.xlsx" becomes "Book.solrodor" in the same
            // folder, the name GetEmbeddedReport tries.
            fileName = Path.ChangeExtension(fileName, ".solrodor");
            Logger.ReportingApp.LogInfo("Writing definition to file: " + fileName);
            File.Delete(fileName);
            File.WriteAllText(fileName, xml);
        }

        public virtual void ShutDown()
        {            
        }
        
        /// <summary>
        /// Returns at once with the token source that cancels the job; the server call and the
        /// callback run on a thread-pool thread, and the callback receives the result, a
        /// cancellation or an error.
        /// </summary>
        public CancellationTokenSource ExecuteReport(ParameterValueCollection values, Action<AsyncResult<ExecuteResult>> callback)
        {
            _executeSw.Reset();
            _transportSw.Reset();

            _executeSw.Start();

            // The parameter values are saved to history for the current user, report id and
            // workbook name without extension before the run; GetReportInfoAsync can merge them
            // back later.
            ReportingApp.HistorySettings.ParametersHistory.SetHistory(ReportingApp.HistorySettings.CurrentUser, _reportId, Path.GetFileNameWithoutExtension(ExcelContext.WorkbookName), values);
            LastRunParameters = values;
            _lastRunDrillDown = null;
            var modelHistory = ReportingApp.HistorySettings.ModelsHistory[ReportInfo.ModelId];

            // The sheet counts as not restored until RestoreReport runs again, so a RenderReport
            // for this run waits for it.
            _restoreComplete.Reset();

            _transportSw.Start();

            var cancellationTokenSource = new CancellationTokenSource();

            Task.Run(async () =>
            {
                try
                {
                    var executeReportRequest = new ExecuteReportRequest
                    {
                        ReportDefinition = Definition,                                                  
                        ParameterValueCollection = values                                                                      
                    };

                    // While the id is null, status updates for this job are ignored by
                    // ShowExecuteResult, apart from the cancellation check.
                    _currentJobId = null;
                    _currentJobId = await ReportingApp.DesignerService.ExecuteReportAsync(executeReportRequest, callback,
                        ShowExecuteResult, cancellationTokenSource.Token);
                }
                catch (Exception ex)
                {
                    // Failures before or during the service call go to the callback as an error,
                    // flagged as cancelled when the token was cancelled.
                    CallExecuteCallback(callback, default, cancellationTokenSource.IsCancellationRequested, ex);
                }
                finally
                {
                    _transportSw.Stop();
                    Logger.Performance.LogInfo("ExecuteReport server call + data transfer took: " + StringUtils.ToString(_transportSw));
                }
            });

            return cancellationTokenSource;            
        }

        /// <summary>
        /// Handles status updates from the service for an execution job. A finished job starts a
        /// background fetch of its result, a cancelled job is reported as cancelled, a failed job
        /// is reported with the server details as the inner exception, and any other status does
        /// nothing.
        /// </summary>
        private void ShowExecuteResult(ExecuteReportStatusResult viewModel, Action<AsyncResult<ExecuteResult>> callback, CancellationToken tokenSource)
        {
            // Once cancellation is requested but the job id is not yet recorded,
            // CancelCurrentReportExecution cannot reach the job, so it is cancelled here from the
            // status's own id.
            if (tokenSource.IsCancellationRequested && !_currentJobId.HasValue && viewModel.Status != "cancelled" && viewModel.Status != "failed")
            {
                ReportingApp.DesignerService.CancelReportExecution(viewModel.JobId);
            }

            if (_currentJobId != viewModel.JobId)
            {
                return;
            }

            if (viewModel.Status == "finished")
            {
                Task.Run(async () =>
                {
                    try
                    {
                        var executeResult = await ReportingApp.DesignerService.GetExecuteReportResultAsync(viewModel.JobId, tokenSource);

                        Logger.Performance.LogInfo("ExecuteReport server time: " + StringUtils.ToString(executeResult.Info.ServerTime));
                        Logger.Performance.LogInfo("ExecuteReport query time: " + StringUtils.ToString(executeResult.Info.QueryTime));

                        _lastRunDrillDown = executeResult.DrillDowns;

                        var version = executeResult.Version;
                        // Version 1.0 gives false, while 1.1 or 2.0 gives true.
                        _translateAttributes = (version.Major > 1 || version.Minor >= 1);

                        CallExecuteCallback(callback, executeResult);
                    }
                    catch (Exception ex)
                    {
                        CallExecuteCallback(callback, default, tokenSource.IsCancellationRequested, ex);
                    }
                });
            }
            else if (viewModel.Status == "cancelled")
            {
                CallExecuteCallback(callback, default, true);
            }
            else if (viewModel.Status == "failed")
            {
                var exception = new Exception(Resources.ExecuteError, new Exception(viewModel.Details));                
                CallExecuteCallback(callback, default, false, exception);
            }
        }

        /// <summary>
        /// The finally block stops the execution stopwatch and logs the total even when the
        /// callback throws, so every end of a run is timed once.
        /// </summary>
        private void CallExecuteCallback(Action<AsyncResult<ExecuteResult>> callback, ExecuteResult result, bool isCancelled = false, Exception error = null)
        {
            try
            {
                callback?.Invoke(new AsyncResult<ExecuteResult>(result, error, isCancelled));
            }
            finally
            {
                _executeSw.Stop();
                Logger.Performance.LogInfo("ExecuteReport total time: " + StringUtils.ToString(_executeSw));
            }
        }

        public void CancelCurrentReportExecution()
        {
            // Does nothing before the service has returned a job id.
            if (_currentJobId != null)
            {
                ReportingApp.DesignerService.CancelReportExecution(_currentJobId.Value);
            }
        }

        /// <summary>
        /// Will store data in database and return the result
        /// </summary>        
        public async Task<StoreDataResultSlim> StoreData(StorageEntries storageEntries, CancellationToken cancellationToken)
        {
            // Storage waits on a semaphore that the completion callback releases, and polls the
            // job every 5 seconds in case that callback never comes. The call returns the server's
            // result, or the empty result built after a failed request.
            _storeSw.Reset();
            _transportSw.Reset();

            _storeSw.Start();

            StoreDataResultSlim result = null;

            // Starts at zero with a maximum of one, so the first wait blocks until the completion
            // callback releases it.
            var storageSemaphore = new SemaphoreSlim(0, 1);

            try
            {
                try
                {
                    var storeDataRequest = new StoreDataRequest
                    {
                        ConnectionId = ConfigurationInfo.ConnectionId,
                        Company = ConfigurationInfo.CompanyId,
                        StorageEntries = storageEntries                        
                    };

                    // Clearing the id first makes status updates for a prior execution or storage
                    // job be ignored.
                    _currentJobId = null;
                    _currentJobId = await ReportingApp.DesignerService.StoreDataAsync(storeDataRequest, (i) => {
                        result = i.Result;
                        storageSemaphore.Release();
                    },
                        GetStoreDataResult, cancellationToken);
                }
                catch (Exception ex)
                {
                    // On a failed request, result becomes an empty StoreDataResultSlim and
                    // _currentJobId stays null, so the loop below exits after its first 5-second
                    // wait.
                    CallStoreDataCallback((i) => result = i.Result, new StoreDataResultSlim(), false, ex);
                }

                // Each wait lasts up to 5000 ms; a false result means no callback yet, so the job
                // is checked on the service directly.
                while (!await storageSemaphore.WaitAsync(5000))
                {
                    if (_currentJobId == null) break;

                    // Fetching the result here covers jobs that finished without the status
                    // callback releasing the semaphore.
                    if (ReportingApp.DesignerService.IsJobFinished(_currentJobId.Value))
                    {
                        result = await ReportingApp.DesignerService.GetStoreDataResultAsync(_currentJobId.Value);
                        break;
                    }
                }
            }
            finally
            {
                _transportSw.Stop();
                Logger.Performance.LogInfo("StoreData server call + data transfer took: " + StringUtils.ToString(_transportSw));
            }

            return result;
        }

        /// <summary>
        /// Handles storage status updates for the current job; Finished and Error both fetch the
        /// stored result in the background, and any other status throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void GetStoreDataResult(StorageStatusResult viewModel, Action<AsyncResult<StoreDataResultSlim>> callback)
        {
            if (_currentJobId != viewModel.JobId)
            {
                return;
            }

            switch (viewModel.Status)
            {
                case StorageStatus.Finished:
                case StorageStatus.Error:
                    Task.Run(async () =>
                    {
                        try
                        {
                            var result = await ReportingApp.DesignerService.GetStoreDataResultAsync(viewModel.JobId);

                            CallStoreDataCallback(callback, result);
                            
                        }
                        catch (Exception ex)
                        {
                            // A failed result fetch is reported as an unsuccessful result carrying
                            // the exception message, as well as the exception itself.
                            CallStoreDataCallback(callback, new StoreDataResultSlim { Success = false, Message = ex.Message}, false, ex);
                        }
                    });
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Like CallExecuteCallback, the storage stopwatch is stopped and logged even when the
        /// callback throws.
        /// </summary>
        private void CallStoreDataCallback(Action<AsyncResult<StoreDataResultSlim>> callback, StoreDataResultSlim result, bool isCancelled = false, Exception error = null)
        {
            try
            {
                callback?.Invoke(new AsyncResult<StoreDataResultSlim>(result, error, isCancelled));
            }
            finally
            {
                _storeSw.Stop();
                Logger.Performance.LogInfo("StoreData total time: " + StringUtils.ToString(_storeSw));
            }
        }

        /// <summary>
        /// Builds ReportInfo from the loaded definition and the user's history, with no server
        /// request for the report data; the callback gets the result, or any exception in place of
        /// it.
        /// </summary>
        public virtual async Task GetReportInfoAsync(Action<AsyncResult<GetReportInfoResult>> callback, bool mergeHistory)
        {
            _transportSw.Reset();

            // Cleared first so that ReportInfo stays null if building the new info fails.
            ReportInfo = null;
            _transportSw.Start();                        

            _transportSw.Stop();
            Logger.Performance.LogInfo("GetReportInfo server call + data transfer took: " + StringUtils.ToString(_transportSw));

            try
            {
                ParameterValueCollection parameterValues = null;

                ReportInfo = new GetReportInfoResult
                {
                    ModelId = Definition.PrimaryModelId,
                    Password = Crypto.Unscramble(Definition.Header.Password)
                };

                var modelHistory = ReportingApp.HistorySettings.ModelsHistory[ReportInfo.ModelId];
                // A model with no saved dictionary gets the current UI culture name, such as
                // "en-US", and that choice is kept in the model history.
                if (String.IsNullOrEmpty(modelHistory.Dictionary))
                {
                    modelHistory.Dictionary = System.Globalization.CultureInfo.CurrentUICulture.Name;
                }
                ReportInfo.Dictionary = modelHistory.Dictionary;
                ReportInfo.Parameters = new ParameterCollection(Definition.Header.Parameters.Select(p => new Parameter(p)));
                // Saved values for this user, report and workbook name become the starting values;
                // with no history, null is passed and lookup defaults apply.
                if (mergeHistory)
                {
                    var values = ReportingApp.HistorySettings.ParametersHistory.GetHistory(ReportingApp.User, _reportId, Path.GetFileNameWithoutExtension(ExcelContext.WorkbookName), ReportInfo.Parameters);
                    if (values != null)
                    {
                        parameterValues = values.Values;
                    }
                }

                ReportInfo.ParameterValues = await GetParameterValues(parameterValues);               
                callback?.Invoke(new AsyncResult<GetReportInfoResult>(ReportInfo, null, false));
            }
            catch (Exception ex)
            {
                callback?.Invoke(new AsyncResult<GetReportInfoResult>(null, ex, false));
            }
        }
        
        /// <summary>
        /// Only token login from a portal manifest is supported: with no manifest token, or with
        /// useTokenIfAvailable false, the method throws.
        /// </summary>
        public async Task<AuthenticateResult> AuthenticateAsync(bool useTokenIfAvailable)
        {
            _executeSw.Reset();
            _storeSw.Reset();
            _transportSw.Reset();
            _transportSw.Start();

            AuthenticateResult authenticateResult;

            var manifestAuthenticationToken = Manifest?.AuthenticationToken;
            if (useTokenIfAvailable && manifestAuthenticationToken != null)
            {
                // requst authentication by token (used by portal reports only)
                authenticateResult = await ReportingApp.DesignerService.AuthenticateByTokenAsync(manifestAuthenticationToken).ConfigureAwait(false);
            }
            else
            {
                throw new NotImplementedException("This authentication method is no longer supported.");
            }

            // Licenses feed HasLicense and the flag feeds BudgetWriteBackEnabled; both keep their
            // old values if authentication throws.
            Licenses = authenticateResult.Licenses;
            _budgetWriteBackEnabled = authenticateResult.BudgetWriteBackEnabled;

            _transportSw.Stop();
            Logger.Performance.LogInfo("Authenticate server call + data transfer took: " + StringUtils.ToString(_transportSw));

            return authenticateResult;
        }

        /// <summary>
        /// Resolves parameter values through LookupHelper, which calls back into the service's
        /// async lookup for each attribute it needs, filtered by the given lookup filter.
        /// </summary>
        public Task<ParameterValueCollection> GetParameterValues(ParameterValueCollection values)
        {
            return LookupHelper.GetParameterValues(
                (attributeName, lookupFilter) => ReportingApp.DesignerService.GetLookupAsync(ReportId.ToString(), Definition.PrimaryModelId, attributeName, lookupFilter, null),
                Definition.Parameters, values);
        }

        /// <summary>
        /// Looks up the named parameter in the definition header and queries its source attribute
        /// synchronously, filtered by the parameter's lookup filter and the current values, then
        /// wraps the rows as a table.
        /// </summary>
        public virtual ParameterValueLookup GetParameterLookup(string parameterName, ParameterValueCollection values)
        {
            _transportSw.Reset();
            _transportSw.Start();

            var param = Definition.Header.Parameters[parameterName];

            var dimAtt = param.Source.Attribute;

            var result = ReportingApp.DesignerService.GetLookup(ReportId.ToString(), Definition.PrimaryModelId, dimAtt, param.LookupFilter, values);
            
            _transportSw.Stop();
            Logger.Performance.LogInfo("GetParameterLookup server call + data transfer took: " + StringUtils.ToString(_transportSw));

            var table = result.ToDataTable();

            return new ParameterValueLookup(param.Name, null, table);
        }

        public virtual DataTable GetLookup(string dimAtt)
        {            
            // Only the text before the first '.' is used, so "Period.Month" is queried as
            // "Period"; a name with no dot is used whole.
            var attrName = dimAtt.Split('.')[0];

            var response = ReportingApp.DesignerService.GetLookup(_reportId.ToString(), ReportInfo.ModelId, attrName, null, null);

            var dataTable = response.ToDataTable();

            return dataTable;
        }

        public class StoreEntriesResult
        {
            public StoreDataResultSlim StoreDataResult { get; set; }

            public int TotalEntriesCount { get; set; }

            public StoreEntriesResult()
            {
            }
        }        
        
        public void RestoreReport()
        {
            RestoreReport(ReportInfo?.Password);
        }

        /// <summary>
        /// Restores the sheet with the given password and clears ReportGenerated, then runs the
        /// subclass hook before setting the restore event. Threads waiting in RenderReport are
        /// released only after both have finished.
        /// </summary>
        public void RestoreReport(string password)
        {
            Logger.ReportingApp.LogVerbose("Restoring report on thread: " + Thread.CurrentThread.ManagedThreadId);
            ExcelContext.CreateRenderer().RestoreReport(password);
            ReportGenerated = false;

            OnReportRestored();

            _restoreComplete.Set();
            Logger.ReportingApp.LogVerbose("Restoring report Done");
        }

        public void WaitRestoreReportCompleted()
        {
            // Waits up to 15 seconds and then only logs a warning, so rendering goes on even if
            // the restore never finished.
            if (!_restoreComplete.WaitOne(15000, true))
            {
                Logger.ReportingApp.LogWarning("Timeout while waiting on RestoreReport to complete.");
            }
        }

        public async Task<object> RenderReport(ExecuteResult result)
        {
            return await RenderReport(result, PublishType.None, null);
        }

        /// <summary>
        /// Stamps the data sheet name onto the result, waits for any pending restore, then renders.
        /// When Excel refuses interaction, the renderer is recreated and tried again after a 300 ms
        /// pause, up to 5 attempts in all.
        /// </summary>
        public async Task<object> RenderReport(ExecuteResult result, PublishType publishType, ProgressChangedEventHandler callback)
        {
            Logger.ReportingApp.LogVerbose("Rendering report on thread: " + Thread.CurrentThread.ManagedThreadId);

            result.DataSheet = _reportSheet;

            WaitRestoreReportCompleted();

            object wr = null;

            var success = false;

            for (int i = 0; i < 5; i++)
            {
                try
                {
                    var renderer = ExcelContext.CreateRenderer();
                    wr = renderer.RenderReport(result, publishType, ReportInfo.Password, callback);
                    
                    // The subclass hook runs inside the retry block, so a
                    // SetExcelInteractiveException thrown from it also leads to another attempt.
                    OnFinishedRendering(result);

                    success = true;

                    break;
                }
                catch (SetExcelInteractiveException)
                {
                    await Task.Delay(300);
                }
            }

            // Reached only when all 5 attempts threw SetExcelInteractiveException; other
            // exceptions propagate at once and leave ReportGenerated unchanged.
            if (!success)
            {
                throw new ReportRenderingException("Failed to render the report please try again.");
            }
            
            ReportGenerated = true;
            Logger.ReportingApp.LogVerbose("Rendering report Done");

            return wr;
        }

        protected virtual void OnFinishedRendering(ExecuteResult result)
        {
        }

        protected virtual void OnReportRestored()
        {
        }

        private DrillDownInfo GetDrillDownInfo(string drillDownId)
        {
            // Null when no run has finished since the last ExecuteReport, or when the id is
            // unknown.
            return _lastRunDrillDown?[drillDownId];
		}

        public IList<DrillDownQuery> DrillDownQueries(string drillDownId)
        {
            var drillDownInfo = GetDrillDownInfo(drillDownId);
            return drillDownInfo?.Queries;
        }

        public DrillDownEntry DrillDownEntry(string drillDownId, int row, int column)
        {
            var drillDownInfo = GetDrillDownInfo(drillDownId);
            return drillDownInfo?.DrillDowns.Find(row, column);
        }

        /// <summary>
        /// Runs the drill-down query chosen by index for one cell of the last run's output and
        /// renders its data. It does nothing when no run has finished, when the cell has no entry,
        /// or when the entry lacks that index.
        /// </summary>
        public void DrillDown(DrillDownType type, string drillDownId, int row, int column, int index)
		{
            if (_lastRunDrillDown != null)
            {
                var drillDownInfo = _lastRunDrillDown[drillDownId];
                var entry = drillDownInfo?.DrillDowns.Find(row, column);
                if (entry == null || !entry.HasIndex(index)) return;
                        
                        var query = drillDownInfo.Queries[index];

                var drillDownRequest = new DrillDownRequest
                    {
                        Filters = drillDownInfo.GetFilters(entry),
                        ParameterValues = LastRunParameters,                    
                        Query = query,
                        TranslateAttributes = _translateAttributes,
                        ReportDefinition = Definition
                    };

                        var data = ReportingApp.DesignerService.GetDrillDown(drillDownRequest);

                        // Any note flag adds a note to the message: a server message "X" becomes
                        // "Message: X", a newline, then "Note: ", and the filters-ignored text
                        // follows only when that flag is set.
                        if (query.Notes != DrillDownNotes.None)
                        {
                            string message = null;
                            if (!String.IsNullOrEmpty(data.Message))
                            {
                                message = "Message: " + data.Message + Environment.NewLine;
                            }
                            message += "Note: ";
                            if (query.Notes.HasFlag(DrillDownNotes.FiltersIgnored))
                            {
                                message += Resources.DrilldownNoteFilters;
                            }
                            data.Message = message;
                        }

                        ExcelContext.CreateRenderer().RenderDrillDown(data, type, LastRunParameters, ReportInfo.Password);
                    }
                }

        public override string ToString()
        {
            return ExcelContext.WorkbookFullName;
        }

		private string GetPropertyString(string propertyName)
		{
			// A missing property reads as an empty string, so Init treats it like an unset report
			// id.
			return (string)ExcelContext.WorkbookProperties.GetProperty(propertyName) ?? string.Empty;
		}

        private bool GetPropertyBool(string propertyName)
        {
            // A missing property reads as false; a stored value that is not a bool throws
            // InvalidCastException.
            return (bool)(ExcelContext.WorkbookProperties.GetProperty(propertyName) ?? false);
        }

		/// <summary>
		/// Loads the state saved in the workbook. Fields are assigned directly so the property
		/// setters don't write the values back.
		/// </summary>
		private void Init()
		{
			var s = GetPropertyString("ReportID");
			if (!string.IsNullOrEmpty(s))
			{
				// A non-empty value that is not a valid GUID throws FormatException from the
				// constructor.
				_reportId = new Guid(s);
			}
			_reportSheet = GetPropertyString("ReportSheet");
			_reportGenerated = GetPropertyBool("ReportGenerated");
            Manifest = GetReportManifest();
        }
    }
}
