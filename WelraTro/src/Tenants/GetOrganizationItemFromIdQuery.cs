/*
 * Mediator query for one organization item by id, projected through a LINQ expression into the
 * result type. The non-generic form passes an identity selector, so its result is the
 * OrganizationItem itself.
 */
using System;
using System.Linq.Expressions;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Tenants
{
    public class GetOrganizationItemFromIdQuery : GetOrganizationItemFromIdQuery<OrganizationItem>
    {
        public GetOrganizationItemFromIdQuery() : base(x => x)
        {
        }
    }

    public class GetOrganizationItemFromIdQuery<T> : IRequest<T>
    {
        public Guid OrganizationId { get; set; }
        public Expression<Func<OrganizationItem, T>> Selector { get; }

        public GetOrganizationItemFromIdQuery(Expression<Func<OrganizationItem, T>> selector)
        {
            Selector = selector;
        }
    }
}
