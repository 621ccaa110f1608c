/*
 * Mediator command that carries one library item id and the favorite flag to set for it.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Favorites
{
    public class UpdateLibraryItemFavoriteCommand: IRequest
    {
        public Guid LibraryItemId { get; set; }
        public bool IsFavorite { get; set; }
    }
}
