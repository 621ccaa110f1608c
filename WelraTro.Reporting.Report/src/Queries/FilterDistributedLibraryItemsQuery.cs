using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Queries
{
    /// <summary>
    /// Query for identifying which library items should be visible in the library.
    /// </summary>
    public class FilterDistributedLibraryItemsQuery : IRequest<IEnumerable<LibraryItem>>
    {
        /// <summary>
        /// Filtering defaults to all distribution types when the caller gives none.
        /// </summary>
        public FilterDistributedLibraryItemsQuery(IEnumerable<LibraryItem> libraryItems, DistributionFilter filters = DistributionFilter.All)
        {
            LibraryItems = libraryItems;
            Filters = filters;
        }

        /// <summary>
        /// The library items to filter.
        /// </summary>
        public IEnumerable<LibraryItem> LibraryItems { get; }

        /// <summary>
        /// The type of item to filter by.
        /// </summary>
        public DistributionFilter Filters { get; }
    }
}
