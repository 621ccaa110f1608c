/*
 * Parameterless mediator query answered by a response that holds a collection of tenants.
 */
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetActiveTenantsQuery : IRequest<GetActiveTenantsResponse>
    {
    }

    public class GetActiveTenantsResponse
    {
        public ICollection<Tenant> Tenants { get; set; }
    }
}
