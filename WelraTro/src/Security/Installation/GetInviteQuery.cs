/*
 * Mediator query that resolves a Key to an InstallData record.
 */
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Security.Installation
{
    public class GetInviteQuery : IRequest<InstallData>
    {
        public string Key { get; set; }
    }
}
