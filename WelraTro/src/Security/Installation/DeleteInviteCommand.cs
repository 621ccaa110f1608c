/*
 * Mediator request without a response value, naming an invite by customer, email and key.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Security.Installation
{
    public class DeleteInviteCommand : IRequest
    {
        public Guid CustomerId { get; set; }
        public string Email { get; set; }
        public string Key { get; set; }
    }
}
