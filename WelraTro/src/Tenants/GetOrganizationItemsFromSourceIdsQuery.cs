/*
 * Mediator query for the organization items that match a set of source ids, each projected through
 * a LINQ expression into the result type. The non-generic form passes an identity selector, so its
 * result is a collection of OrganizationItem. Source ids arrive as params, so a call with none
 * stores an empty array, not null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetOrganizationItemsFromSourceIdsQuery : GetOrganizationItemsFromSourceIdsQuery<OrganizationItem>
    {
        public GetOrganizationItemsFromSourceIdsQuery(params Guid[] sourceIds) : 
            base(orgItem => orgItem, sourceIds)
        {
        }
    }

    public class GetOrganizationItemsFromSourceIdsQuery<T> : IRequest<ICollection<T>>
    {
        public IEnumerable<Guid> SourceIds { get; set; }
        public Expression<Func<OrganizationItem, T>> Selector { get; }

        public GetOrganizationItemsFromSourceIdsQuery(Expression<Func<OrganizationItem, T>> selector, params Guid[] sourceIds)
        {
            Selector = selector;
            SourceIds = sourceIds;
        }
    }
}
