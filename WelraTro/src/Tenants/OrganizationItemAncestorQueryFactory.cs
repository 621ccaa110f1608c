/*
 * Delegate that produces a GetOrganizationItemAncestorQuery from a System.Type argument.
 */
using System;
using System.Linq.Expressions;
using WelraTro.DataAccess;

namespace WelraTro.Tenants
{
    public delegate GetOrganizationItemAncestorQuery OrgItemAncestorQueryFactory(System.Type exceptionType);
}
