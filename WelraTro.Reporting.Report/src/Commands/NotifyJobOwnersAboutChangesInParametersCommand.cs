/*
 * Request message implementing IRequest that only carries a library item's id, source id and title
 * as settable properties.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Commands
{
    public class NotifyJobOwnersAboutChangesInParametersCommand : IRequest
    {
        public Guid LibraryItemId { get; set; }
        public Guid LibraryItemSourceId { get; set; }
        public string LibraryItemTitle { get; set; }
    }
}
