/*
 * Single async query that takes lists of user and tenant ids and returns a
 * UserTenantsWithContentResponse.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Users
{
    public interface IUsersContentChecker
    {
        Task<UserTenantsWithContentResponse> GetUsersTenantsWithContent(List<System.Guid> userIds, List<System.Guid> tenantIds, CancellationToken cancellationToken = default);
    }
}
