/*
 * Mediator query taking only a random key, answered with a sequence of strings.
 */
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Security.Installation
{
    public class GetInviteKeysFromRandomKeyQuery : IRequest<IEnumerable<string>>
    {
        public string RandomKey { get; set; }
    }
}
