/*
 * Immutable record of a removed library item: its id, source id and title are set once by the
 * constructor and exposed only through get-only properties.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Notifications
{
    /// <summary>
    /// Notification of library item removal.
    /// </summary>
    public class LibraryItemRemovedNotification
    {
        public Guid LibraryItemId { get; }

        public Guid LibraryItemSourceId { get; }

        public string LibraryItemTitle { get; }

        public LibraryItemRemovedNotification(Guid libraryItemId, Guid libraryItemSourceId, string libraryItemTitle)
        {
            LibraryItemId = libraryItemId;
            LibraryItemSourceId = libraryItemSourceId;
            LibraryItemTitle = libraryItemTitle;
        }
    }
}
