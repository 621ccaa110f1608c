/*
 * Lets a repository of organization items be read across customers by handing the call to its
 * cross-context reader.
 */
using WelraTro.DataAccess;
using System;
using System.Linq;
using WelraTro.Toolkit;

namespace WelraTro.Tenants
{
    public static class RepositoryExtensions
    {
        public static IQueryable<T> CrossCustomerRead<T>(this IRepository<T> repository, bool noTracking = true) where T: OrganizationItem
        {
            // Only repositories that also implement ICrossContextRead are supported; any other
            // repository throws.
            if (repository is ICrossContextRead<T> mtr)
            {
                return mtr.Read(noTracking, true);
            }
            throw new Exception("CrossOrgItemRead is only implemented for Repository.");
        }
    }
}
