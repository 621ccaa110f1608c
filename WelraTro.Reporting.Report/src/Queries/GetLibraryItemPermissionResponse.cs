using System;
using System.Collections.Generic;

namespace WelraTro.Reporting.Report.Queries
{
    /// <summary>
    /// Response for library item permission query.
    /// </summary>
    public class GetLibraryItemPermissionResponse
    {
        /// <summary>
        /// Collection of library items with assigned permissions.
        /// </summary>
        public IEnumerable<LibraryItemPermission> LibraryItemPermissions { get; set; }

        /// <summary>
        /// Library permission for single item.
        /// </summary>
        public class LibraryItemPermission
        {
            /// <summary>
            /// Library item id.
            /// </summary>
            public Guid LibraryItemId { get; set; }

            /// <summary>
            /// Type of permission.
            /// </summary>
            public LibraryItemPermissionType Permission { get; set; }
        }

        /// <summary>
        /// Type of report permission available to the requesting user.
        /// </summary>
        public enum LibraryItemPermissionType
        {
            /// <summary>
            /// No access to the report and should be removed from the collection.
            /// </summary>
            None,

            /// <summary>
            /// Permission for viewing the report, and should disable edit/update/delete options.
            /// </summary>
            View,

            /// <summary>
            /// Permission for modifying the report, and should enable edit/update/delete options.
            /// </summary>
            Manage
        }
    }
}
