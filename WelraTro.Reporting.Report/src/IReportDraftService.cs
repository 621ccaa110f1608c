using System;
using System.Collections.Generic;

namespace WelraTro.Reporting.Report
{
    /// <summary>
    /// Defines the service storing and accessing the drafts
    /// </summary>
    public interface IReportDraftService
    {
        /// <summary>
        /// Returns the draft of the given report for a user.
        /// </summary>
        /// <param name="reportId">Report Id</param>
        /// <param name="userId">User Id</param>
        /// <returns>Returns draft report for the givenreport for the user</returns>
        ReportDraft GetReportDraft(Guid reportId, Guid userId);

        /// <summary>
        /// Returns the draft version for the originating of the given report.
        /// </summary>
        /// <param name="originatingReportId">Report Id</param>
        /// <param name="userId">User Id</param>
        /// <returns>Returns draft report for the given report for the user</returns>
        ReportDraft GetReportDraftForReport(Guid originatingReportId, Guid userId);

        /// <summary>
        /// Returns the draft version for the library item id passed.
        /// </summary>
        /// <param name="originatingReportId">Report id for originating report.</param>
        /// <param name="userId">Current user id.</param>
        /// <param name="libraryItemId">Library item id.</param>
        ReportDraft GetReportDraftForLibraryItem(Guid originatingReportId, Guid userId, Guid libraryItemId);

        /// <summary>
        /// Returns the report drafts
        /// </summary>
        /// <param name="libraryItemIds">Drafts for library items</param>
        /// <returns>Returns collection of report drafts for the given library items</returns>
        ICollection<ReportDraft> GetReportDraftsForLibraryItems(IEnumerable<Guid> libraryItemIds);

        /// <summary>
        /// Returns the library item id for the passed draft
        /// </summary>
        /// <param name="draftId">Draft id</param>
        /// <param name="userId">Current user id</param>
        Guid? GetLibraryItemId(Guid draftId, Guid userId);

        /// <summary>
        /// Gets the report drafts.
        /// </summary>
        /// <param name="userId">The User Id</param>
        /// <returns>Returns IEnumerable report drafts by user</returns>
        IEnumerable<ReportDraft> GetReportDrafts(Guid userId);

        /// <summary>
        /// Checks, whether passed reportId has a draft or not for current user.
        /// </summary>
        /// <param name="reportId">Selected report Id</param>
        /// <param name="userId">Current user Id</param>
        /// <returns>Returns true if passed reportId has draft else false if reportId doesn't has draft</returns>
        bool HasDraft(Guid reportId, Guid userId);

        /// <summary>
        /// Creates the specified draft report.
        /// </summary>
        /// <param name="newDraft">Draft object</param>
        void Create(ReportDraft newDraft);

        /// <summary>
        /// Updates the specified report drafts.
        /// </summary>
        /// <param name="reportDrafts">Report drafts to be updated</param>
        void Update(IEnumerable<ReportDraft> reportDrafts);

        /// <summary>
        /// Deletes the draft with the specified identifier.
        /// </summary>
        /// <param name="draftId">The Draft Id</param>
        void Delete(Guid draftId);

        /// <summary>
        /// Deletes the all draft of the given report with the specified reportId.
        /// </summary>
        /// <param name="reportId">The Report Id</param>
        void DeleteAllReportDraftsForReport(Guid reportId);
    }
}
