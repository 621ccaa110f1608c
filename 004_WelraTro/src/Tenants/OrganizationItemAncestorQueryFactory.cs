using System;
using System.Linq.Expressions;
using WelraTro.DataAccess;
using WelraTro.DataAccess.Query;
using WelraTro.Promotion;
using Toolkit.Constants;
using Toolkit.Exceptions;

namespace WelraTro.Tenants
{
    /// <summary>
    /// The exception type is passed to the factory so that the query it builds knows which
    /// exception to raise when an ancestor lookup fails.
    /// </summary>
    public delegate GetOrganizationItemAncestorQuery OrgItemAncestorQueryFactory(System.Type exceptionType);
}
