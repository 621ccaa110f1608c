/*
 * Mediator query that takes an organization item id and a new parent item id and is answered by a
 * collection of context ids.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetMoveTenantLostContextIdsQuery : IRequest<GetMoveTenantLostContextIdsResult>
    {
        public Guid NewParentOrgItemId { get; set; }
        public Guid OrgItemId { get; set; }
    }

    public class GetMoveTenantLostContextIdsResult
    {
        public ICollection<Guid> LostContextIds { get; set; }
    }
}
