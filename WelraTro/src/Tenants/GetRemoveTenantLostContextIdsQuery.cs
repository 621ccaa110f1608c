/*
 * Mediator query that takes one organization item id and is answered by a collection of context
 * ids.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetRemoveTenantLostContextIdsQuery : IRequest<GetRemoveTenantLostContextIdsResult>
    {
        public Guid OrgItemId { get; set; }
    }

    public class GetRemoveTenantLostContextIdsResult
    {
        public ICollection<Guid> LostContextIds { get; set; }
    }
}
