/*
 * Immutable message carrying the id, source id and title of a library item whose parameter
 * settings changed; all three are fixed by the constructor and exposed through get-only
 * properties.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Notifications
{
    /// <summary>
    /// Notification of parameters settings changes.
    /// </summary>
    public class LibraryItemParametersChangedNotification
    {
        public Guid LibraryItemId { get; }

        public Guid LibraryItemSourceId { get; }

        public string LibraryItemTitle { get; }

        public LibraryItemParametersChangedNotification(Guid libraryItemId, Guid libraryItemSourceId, string libraryItemTitle)
        {
            LibraryItemId = libraryItemId;
            LibraryItemSourceId = libraryItemSourceId;
            LibraryItemTitle = libraryItemTitle;
        }
    }
}
