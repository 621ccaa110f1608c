/*
 * Parameterless mediator query whose result is an OrganizationAdminTreeLookup.
 */
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetOrganizationAdminTreeLookup : IRequest<OrganizationAdminTreeLookup>
    {

    }
}
