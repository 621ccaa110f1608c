/*
 * Mediator request without a response value, scoped to one customer id.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Security.Installation
{
    public class DeleteInvitesForCustomerCommand : IRequest
    {
        public Guid CustomerId { get; set; }
    }
}
