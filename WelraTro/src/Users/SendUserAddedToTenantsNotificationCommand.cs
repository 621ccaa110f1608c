/*
 * Mediator request without a typed result that carries a user id and a list of tenant ids.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Users
{
    public class SendUserAddedToTenantsNotificationCommand : IRequest
    {
        public Guid UserId { get; set; }

        public List<Guid> TenantIds { get; set; }
    }
}
