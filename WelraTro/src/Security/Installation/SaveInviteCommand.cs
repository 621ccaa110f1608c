/*
 * Mediator command with no result that carries an invite key, install data and an expiration time.
 */
using System;
using WelraTro.Infrastructure.Mediator;
using WelraTro.Security.Installation;

namespace WelraTro.Security.Installation
{
    public class SaveInviteCommand : IRequest
    {
        public string Key { get; set; }
        public InstallData Data { get; set; }

        public DateTime Expiration { get; set; }
    }
}
