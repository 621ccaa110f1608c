/*
 * Mediator request that carries role ids and returns a sequence of user ids.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Roles
{
    public class GetUserIdsForRolesInCurrentTenantQuery : IRequest<IEnumerable<Guid>>
    {
        public IEnumerable<Guid> RoleIds { get; set; }
    }
}
