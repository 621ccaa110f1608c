/*
 * Defines a mediator query whose constructor sets lists of tenant and user ids. Its result holds
 * tenant and user id pairs in a set of tuples, so each pair appears at most once.
 */
using System;
using System.Collections.Generic;
using WelraTro.DataAccess;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Security {
    public class GetFullDataAccessUsersQuery : IRequest<GetUserAccessQueryResult>
    {
        public GetFullDataAccessUsersQuery(List<Guid> tenantIds, List<Guid> userIds)
        {
            TenantIds = tenantIds;
            UserIds = userIds;
        }

            public List<Guid> TenantIds { get; set; }

            public List<Guid> UserIds { get; set; }
    }
    
    public class GetUserAccessQueryResult {
        public HashSet<(Guid TenantId, Guid UserId)> UserAccess { get; set; }
    }
}
