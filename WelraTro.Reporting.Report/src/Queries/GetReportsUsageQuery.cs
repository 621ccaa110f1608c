using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Queries
{
    /// <summary>
    /// Query for getting publishers / packages usage details.
    /// </summary>
    public class GetReportsUsageQuery : IRequest<GetReportsUsageResponse>
    {
        #region Public Properties

        /// <summary>
        /// The Ids of the library items to retrieve information about.
        /// </summary>
        public IEnumerable<Guid> LibraryItemIds { get; set; }

        #endregion
    }
}
