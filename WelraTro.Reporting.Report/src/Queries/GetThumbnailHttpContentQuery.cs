using System;
using System.Net.Http;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Queries
{
    /// <summary>
    /// Query for getting a stream of the thumbnail content.
    /// </summary>
    public class GetThumbnailHttpContentQuery : IRequest<HttpContent>
    {
        /// <summary>
        /// The ID of the thumbnail entity.
        /// </summary>
        public Guid ThumbnailId { get; set; }

        /// <summary>
        /// Whether this is a cross-context request or not.
        /// </summary>
        public bool IsCrossContext { get; set; }
    }
}
