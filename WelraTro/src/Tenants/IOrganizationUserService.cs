/*
 * Declares operations on OrganizationItemUser records, keyed by user, organization item, tenant
 * and customer Guids. Boolean checks, single and bulk lookups, creation, update and removal are
 * all grouped behind one interface so callers depend only on these signatures. Some operations
 * come in both synchronous and Task-returning forms; the async bulk methods take an optional
 * CancellationToken that defaults to default.
 */
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Tenants
{
    public interface IOrganizationUserService
    {
        bool IsCustomerAdminForSpecificCustomer(System.Guid userId, System.Guid customerId);
        bool IsOrganizationAdmin(System.Guid userId);
        bool HasInheritedAdministratorRightToTenant(System.Guid tenantId, System.Guid userId);
        /// <summary>
        /// The filter is an Expression tree rather than a plain Func, so an implementation can
        /// inspect or translate it instead of only invoking it; when omitted, includeRoot is true
        /// and includeSelf is false.
        /// </summary>
        bool IsInheritedOrganizationItemUser(System.Guid userId, System.Guid leafOrganizationItemId, Expression<System.Func<OrganizationItemUser, bool>> organizationItemUserPredicate, bool includeRoot = true, bool includeSelf = false);
        bool OrgItemUserExistsInCustomer(System.Guid userId);
        OrganizationItemUser GetOrganizationItemUserById(System.Guid organizationItemUserId);
        System.Collections.Generic.List<OrganizationItemUser> GetOrganizationItemUsersByItemId(System.Guid organizationItemId);
        OrganizationItemUser GetOrganizationItemUser(System.Guid organizationItemId, System.Guid userId);
        /// <summary>
        /// orgItemIds defaults to null when not passed; the result groups lists of
        /// OrganizationItemUser under Guid keys.
        /// </summary>
        Task<System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<OrganizationItemUser>>> GetOrganizationItemUsersForUserIds(System.Collections.Generic.IEnumerable<System.Guid> userIds, System.Collections.Generic.IEnumerable<System.Guid> orgItemIds = null);
        System.Collections.Generic.IEnumerable<OrganizationItemUser> GetOrganizationItemUsersByUserId(System.Guid userId);
        System.Collections.Generic.IEnumerable<OrganizationItemUser> GetOrganizationAdminsByItemId(System.Guid orgItemId);
        OrganizationItemUser AddOrganizationAdminRights(System.Guid orgItemId, System.Guid userId);
        OrganizationItemUser CreateOrUpdateOrganizationItemUser(OrganizationItemUser admin);
        /// <summary>
        /// Accepts any sequence of records and completes as a Task, so callers must await it before
        /// relying on the created records.
        /// </summary>
        Task CreateOrganizationItemUsersAsync(System.Collections.Generic.IEnumerable<OrganizationItemUser> organizationItemUsers, CancellationToken cancellationToken = default);
        Task UpdateOrganizationItemUsersAsync(System.Collections.Generic.IEnumerable<OrganizationItemUser> organizationItemUsers, CancellationToken cancellationToken = default);
        /// <summary>
        /// One user is applied to many organization item ids and nothing is returned, whereas
        /// CreateOrgItemUsers below applies many users to one item and returns the created list.
        /// </summary>
        void CreateOrganizationItemUser(System.Guid userId, bool isAdmin, System.Collections.Generic.IEnumerable<System.Guid> organizationItemIds);
        Task<System.Collections.Generic.List<OrganizationItemUser>> CreateOrgItemUsers(System.Collections.Generic.IEnumerable<System.Guid> userIds, bool isAdmin, System.Guid organizationItemId, CancellationToken cancellationToken = default);
        void RemoveOrganizationItemUserIfExists(System.Guid userId, System.Guid orgItemId);
        void RemoveAllOrganizationUsersFromOrganizationItem(System.Guid id);
        void RemoveUserFromTenant(System.Guid userId, System.Guid tenantId, System.Guid organizationItemId);
        /// <summary>
        /// removeAdmins is true unless the caller passes false.
        /// </summary>
        Task RemoveOrganizationUsers(System.Collections.Generic.IEnumerable<System.Guid> userIds, System.Collections.Generic.IEnumerable<System.Guid> orgItemIds, bool removeAdmins = true, CancellationToken cancellationToken = default);
    }
}
