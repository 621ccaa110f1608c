/*
 * Mediator query answered by a list of ids; its type filter starts empty and caching starts
 * switched on.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetOrganizationItemAncestorQuery : IRequest<List<Guid>>
    {
        public List<string> OrgItemTypeFilter { get; set; } = new List<string>();

        public bool UseCache { get; set; } = true;
    }
}
