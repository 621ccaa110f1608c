using System;
using System.Collections.Generic;

namespace WelraTro.Reporting.Report.Queries
{
    /// <summary>
    /// Response for get report usage query.
    /// </summary>
    public class GetReportsUsageResponse
    {
        #region Public Properties

        /// <summary>
        /// The collection of report usages.
        /// </summary>
        public IEnumerable<ReportUsage> ReportUsages { get; set; }

        #endregion

        /// <summary>
        /// Usage details of a single report.
        /// </summary>
        public class ReportUsage
        {

            /// <summary>
            /// Report ID.
            /// </summary>
            public Guid LibraryItemId { get; set; }

            /// <summary>
            /// Jobs count.
            /// </summary>
            public int PublisherJobsCount { get; set; }

            /// <summary>
            /// Dependent packages count.
            /// </summary>
            public int ReportPackagesCount { get; set; }
        }
    }
}
