/*
 * Mediator request without a response value, carrying only an invite Key.
 */
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Security.Installation
{
    public class DeleteInviteByKeyCommand : IRequest
    {
        public string Key { get; set; }
    }
}
