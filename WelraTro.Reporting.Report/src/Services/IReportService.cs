using System;
using System.Collections.Generic;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.Reporting.Report.Services
{
    /// <summary>
    /// Defines the service for Reports
    /// </summary>
    public interface IReportService
    {
        /// <summary>
        /// Gets the report ID for a specified source ID.
        /// </summary>
        /// <param name="sourceId">The source Id.</param>
        /// <returns>Returns Report Id for given Source Id</returns>
        Guid GetReportId(Guid sourceId);

        /// <summary>
        /// Gets the report ID for a specified source Title stored in ReportTitle property.
        /// </summary>
        /// <param name="reportTitle">Title of the report</param>
        /// <returns>Report for given Title</returns>
        Guid GetReportIdByTitle(string reportTitle);

        /// <summary>
        /// Gets the report ID for a specified definition ID.
        /// </summary>
        /// <param name="definitionId">Definition Id</param>
        /// <returns>Returns ReportId for given Defination Id</returns>
        Guid GetReportIdByDefinition(Guid definitionId);

        /// <summary>
        /// Gets Report ids for given library item ids
        /// </summary>
        /// <param name="libraryItemIds">Collection of Library Item Id</param>
        /// <returns>Report Id for given Library Item Ids</returns>
        Guid[] GetReportIdsForLibraryItemIds(IEnumerable<Guid> libraryItemIds);

        /// <summary>
        /// Gets the originating report ID for a specified source ID.
        /// </summary>
        /// <param name="sourceId">The source Id.</param>
        /// <returns>Returns Originating Report Id for given Source Id</returns>
        Guid GetOriginatingId(Guid sourceId);

        /// <summary>
        /// Gets the report title for a specified report ID.
        /// </summary>
        /// <param name="reportId">Report Id.</param>
        /// <returns>Returns Report Title For Report</returns>
        string GetReportTitle(Guid reportId);

        /// <summary>
        /// Retrieves List of Reports for the Current Model ie. All available reports in the model
        /// </summary>
        /// <param name="ignoreDraft">If set to true the report returned will be with the latest definition and no Draft. </param>
        /// <returns>Retrieves List of Reports for the Current Model ie. All available reports in the model</returns>
        IEnumerable<Report> GetForms(bool ignoreDraft = false);

        /// <summary>
        /// Retrieves Report Definition For Provided Report Id and User. If no user is provided, current user is used. 
        /// </summary>
        /// <param name="id">Report id.</param>
        /// <param name="ignoreDraft">If this flag is true the report returned will be with the latest definition and no Draft. This is used when updating the report. While updating the report definition the current draft in the defitnion will be overwritten with the latest, but without any draft</param>
        Report GetReport(Guid id, bool ignoreDraft = true);

        /// <summary>
        /// Creates a Report
        /// </summary>
        /// <param name="reportDefinition">A report definition will contain all information about the report, that you may obtain while checking out a report in the Application Framework program. </param>
        /// <param name="type">Built-in values include Report and Budget, but it could be any product specifiers</param>
        /// <returns>Returns Report save event (Report object)</returns>
        Report CreateReport(ReportDefinition reportDefinition, string type);

        /// <summary>
        /// Updates an existing report
        /// </summary>
        /// <param name="reportId">A report guid which you wish to update.</param>
        /// <param name="reportDefinition">A report definition will contain all information about the report, that you may obtain while checking out a report in the Application Framework program. </param>
        /// <param name="type">This is the type of the library group, and is only  used to filter results on searches.</param>
        Report UpdateReport(Guid reportId, ReportDefinition reportDefinition, string type);

        /// <summary>
        /// Returns Report Drafts containing report drafts for all the reports for which current user or caller has access to
        /// </summary>
        /// <returns>Returns Report Drafts containing report drafts for all the reports for which current user or caller has access to</returns>
        Dictionary<Guid, ReportDraft> GetReportDrafts();

        /// <summary>
        /// Returns Report ids, names and their LibraryItemIds. Omits the content and parameter definition from the returned reports.
        /// </summary>
        /// <param name="type">Specification to the Type of the report the function should return.</param>
        /// <param name="modelId">Represents the model for which the report need to be fetched.</param>
        /// <returns>returns IEnumberable of  DefinitionHeaders list of Report Items</returns>
        IEnumerable<DefinitionHeader> GetReports(string type, Guid? modelId = null);

        /// <summary>
        /// Returns a collection of report headers for the given reportIds.
        /// </summary>
        /// <param name="reportIds">Present a set of Report Ids.</param>
        /// <returns>Return a set of report headers for the given Report Ids.</returns>
        IEnumerable<Report> GetReports(IEnumerable<Guid> reportIds);

        /// <summary>
        /// Deletes report by report id including report drafts for it.
        /// Call for plugins will be not executed.
        /// </summary>
        /// <param name="reportId">Report id.</param>
        void DeleteById(Guid reportId);

        /// <summary>
        /// Get Parameters for the Library Item ids 
        /// </summary>
        /// <param name="libraryItemIds">Library item ids to get report parameters for.</param>
        /// <returns>Returns Library Item Ids path parameters list.</returns>
        Dictionary<Guid, ParameterCollection> GetReportParametersByLibraryItemIds(IEnumerable<Guid> libraryItemIds);
        
        /// <summary>
        /// Retrieves a public report id and string with a report content type value using a provided source id.
        /// </summary>
        /// <param name="sourceId">The unique identifier of a report</param>
        /// <returns>Tuple with a report id and string with a report content type value</returns>
        (Guid ReportId, string ReportContentType) GetReportInfo(Guid sourceId);

        /// <summary>
        /// This handles a user saving reports from the admin report management UI
        /// </summary>
        /// <param name="reports">Collection of Reports</param>
        void SaveReports(IEnumerable<Report> reports);

        /// <summary>
        /// This handles a user updating reports from the admin report management UI
        /// </summary>
        /// <param name="reports">Collection of Reports</param>
        void UpdateReports(IEnumerable<Report> reports);
    }
}
