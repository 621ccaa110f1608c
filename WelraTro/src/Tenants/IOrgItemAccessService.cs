/*
 * Answers membership questions about users, tenants and organization items. It returns tenant ids
 * for one user or a user list, and user ids in a tenant, optionally given a user id list. It also
 * checks tenant membership, tenant admin status and org-item membership.
 */
using System;
using System.Collections.Generic;
namespace WelraTro.Tenants
{
	public interface IOrgItemAccessService
	{
		IEnumerable<Guid> GetTenantIdsForUser(Guid userId);
		List<Guid> GetUserIdsInTenant(Guid tenantId, IEnumerable<Guid> userIds = null);
		Dictionary<Guid, List<Guid>> GetTenantIdsForUsers(List<Guid> userIds);
		bool IsUserInTenant(Guid userId, Guid tenantId);
		bool IsUserAdminInTenant(Guid userId, Guid tenantId);

		bool IsPartOfOrgItem(Guid orgItemId, Guid userId);
    }
}
