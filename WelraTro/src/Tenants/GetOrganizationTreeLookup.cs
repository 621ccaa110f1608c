/*
 * Parameterless mediator query whose result is an OrganizationTreeLookup.
 */
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetOrganizationTreeLookup : IRequest<OrganizationTreeLookup>
    {

    }
}
