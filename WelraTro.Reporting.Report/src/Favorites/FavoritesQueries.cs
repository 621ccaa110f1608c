/*
 * Mediator request types: a query whose result carries an array of library item ids, and a command
 * that names one library item whose favorites are to be deleted.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Favorites
{ 
    public class GetUserFavoriteLibraryItemIdsQuery : IRequest<GetUserFavoriteLibraryItemIdsResult>
    {
        
    }

    public class GetUserFavoriteLibraryItemIdsResult
    {
        public Guid[] LibraryItemIds { get; set; }
    }

    public class DeleteLibraryItemFavoritesCommand: IRequest
    {
        public Guid LibraryItemId { get; set; }
    }
}
