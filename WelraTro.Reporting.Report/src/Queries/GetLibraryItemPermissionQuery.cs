using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Queries
{
    /// <summary>
    /// Query for getting library item permissions.
    /// </summary>
    public class GetLibraryItemPermissionQuery : IRequest<GetLibraryItemPermissionResponse>
    {
        /// <summary>
        /// List of library items to check permissions for.
        /// </summary>
        public List<LibraryItem> LibraryItems { get; set; }

        /// <summary>
        /// In the V3 parity scenario, the ReportDesigner (V3) needs to get the permissions of a library item in a Standard Rows category.
        /// </summary>
        public string CategoryType { get; set; }
    }
}
