/*
 * Mediator query about one user's content within a given customer and tenant, answered by a list
 * of MoveContentInfo.
 */
using System;
using System.Collections.Generic;
using WelraTro.DataAccess;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Users
{
    public class GetMoveUserContentSummaryQuery : IRequest<List<MoveContentInfo>>
    {
        public Guid FromUserId { get; set; }

        public Guid CustomerId { get; set; }

        public Guid TenantId { get; set; }
    }
}
