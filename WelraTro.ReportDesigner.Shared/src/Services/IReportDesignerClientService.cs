/*
 * Declares the client-side contract for the report designer's server calls: service info,
 * authentication, licenses, integration models, connections, companies, per-report configuration,
 * lookups, drill-down, metadata, report execution and data storage. Many reads come in both
 * blocking and Task-returning forms. Execution and storage are job based: the start call returns a
 * Guid job id, and the result, status, SQL, log-row, finished and cancel calls take that id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using WelraTro.ReportDesigner.Shared.Mappers;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Reporting;
using WelraTro.Reporting.Execute;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Toolkit;

namespace WelraTro.ReportDesigner.Shared.Services
{
    public interface IReportDesignerClientService
    {
        int ApiVersion { get; set; }

        Task<GetServiceInfoResult> GetServiceInfoAsync(GetServiceInfoRequest request);
        GetServiceInfoResult GetServiceInfo(GetServiceInfoRequest args);
        Task<AuthenticateResult> AuthenticateByTokenAsync(string authenticationToken);
        LicenseResponse GetLicenses(string tenantId, string userId, string customerId);
        Task<GetIntegrationModelsResult> GetIntegrationModelsAsync();
        Task<GetSystemConnectionResult> GetSystemConnectionsAsync(string integrationName);
        /// <summary>
        /// Companies are requested per connection, by its Guid id, so a connection id must be known
        /// first.
        /// </summary>
        Task<GetCompaniesResult> GetCompaniesAsync(Guid connectionId);
        GetIntegrationModelsResult GetIntegrationModels();
        GetSystemConnectionResult GetSystemConnections(string integrationName);
        GetCompaniesResult GetCompanies(Guid connectionId);
        GetConfigurationInfoResult GetConfigurationInfo(string reportId);
        /// <summary>
        /// Stores a connection and company choice against a report id.
        /// </summary>
        void SetConfiguration(
            string reportId,
            Guid connectionId,
            string companyId);
        ImportReportResult ImportReport(ImportReportArguments arguments);
        ImportReportResult SaveReportDraft(SaveReportDraftArguments arguments);
        /// <summary>
        /// The lookup filter and parameter values are optional and default to null; the async form
        /// takes the same arguments.
        /// </summary>
        LookupResult GetLookup(
            string reportId,
            Guid modelId,
            string dimensionAttribute,
            string lookupFilter = null,
            ParameterValueCollection parameterValues = null);
        Task<LookupResult> GetLookupAsync(
            string reportId,
            Guid modelId,
            string dimensionAttribute,
            string lookupFilter = null,
            ParameterValueCollection parameterValues = null);
        bool CanDrilldown();
        DrillDownData GetDrillDown(DrillDownRequest drillDownRequest);
        Task<MetaInfo> GetMetaInfoAsync(string reportId, Guid modelId, string modelLanguage, MetaInfoTypes types);
        MetaInfo GetMetaInfo(string reportId, Guid modelId, string modelLanguage, MetaInfoTypes types);
        Task<GetReportInfoResult> GetReportInfoAsync(string reportId);
        void ResetConfiguration(string reportId);
        void CopyConfiguration(string sourceId, string destId);
        /// <summary>
        /// Starts a report run and returns its job id; callback takes the AsyncResult of the run,
        /// and showExecuteResult takes a status result together with that same callback type and a
        /// cancellation token.
        /// </summary>
        Task<Guid> ExecuteReportAsync(
            ExecuteReportRequest request,
            Action<AsyncResult<ExecuteResult>> callback,
            Action<ExecuteReportStatusResult, Action<AsyncResult<ExecuteResult>>, CancellationToken> showExecuteResult,
            CancellationToken cancelToken);
        Task<ExecuteResult> GetExecuteReportResultAsync(Guid jobId, CancellationToken cancelToken);
        void CancelReportExecution(Guid jobId);
        /// <summary>
        /// Storage follows the same shape as execution, except that its status handler takes no
        /// cancellation token.
        /// </summary>
        Task<Guid> StoreDataAsync(
            StoreDataRequest request,
            Action<AsyncResult<StoreDataResultSlim>> callback,
            Action<StorageStatusResult, Action<AsyncResult<StoreDataResultSlim>>> showStorageResult,
            CancellationToken cancellationToken);
        Task<StoreDataResultSlim> GetStoreDataResultAsync(Guid jobId);
        /// <summary>
        /// maxLength is nullable here and in the log-row call; the SQL response pairs the text with
        /// an IsTruncated flag.
        /// </summary>
        Task<StoreDataSqlResponse> GetStoreDataSqlResultAsync(Guid jobId, int? maxLength);
        Task<StoreDataLogRowsResponse> GetStoreDataLogRowsAsync(Guid jobId, int? maxLength);
        bool IsJobFinished(Guid jobId);
        void CleanUp();
        bool IsLoggedIn();
    }
}
