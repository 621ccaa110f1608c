/*
 * Declares token-based authentication that returns an AuthenticateResult for one token.
 */
using WelraTro.ReportDesigner.Shared.ViewModels.Api;

namespace WelraTro.ReportDesigner.Shared.Services
{
    public interface IAuthenticateRequestHandler
    {
        AuthenticateResult AuthenticateByToken(string authenticationToken);
    }
}
