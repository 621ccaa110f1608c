/*
 * Mediator query for a single customer id, answered with a sequence of strings.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Security.Installation
{
    public class GetInviteKeysForCustomerQuery : IRequest<IEnumerable<string>>
    {
        public Guid CustomerId { get; set; }
    }
}
