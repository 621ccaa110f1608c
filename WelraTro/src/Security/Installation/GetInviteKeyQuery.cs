/*
 * Mediator query answered with one string, given a customer id, an email and a random key.
 */
using System;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Security.Installation
{
    public class GetInviteKeyQuery : IRequest<string>
    {
        public Guid CustomerId { get; set; }
        public string Email { get; set; }
        public string RandomKey { get; set; }
    }
}
