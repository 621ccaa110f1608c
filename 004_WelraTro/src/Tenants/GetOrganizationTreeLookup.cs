using WelraTro.Infrastructure.Mediator;
using WelraTro.Infrastructure.Security;

namespace WelraTro.Tenants
{
    /// <summary>
    /// Takes no parameters; the handler builds the lookup.
    /// </summary>
    public class GetOrganizationTreeLookup : IRequest<OrganizationTreeLookup>
    {

    }
}
