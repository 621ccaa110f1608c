using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelraTro.Roles
{
	/// <summary>
	/// Role lookup and assignment.
	/// </summary>
	public interface IRoleService
	{
		Task<bool> Exists(Guid roleId);
		Role GetRoleById(Guid roleId);
		Task<Role> GetRoleByIdAsync(Guid roleId);
		Task<List<Role>> GetAllRoles();
		Task<List<Role>> GetRolesByIds(IEnumerable<Guid> roleIds);

		// Return a dictionary of Role IDs
		// This will include all role assignments for the context for the
		// assigned user even if that user is not directly assigned to the
		// context (but is assigned to the parent)
		ILookup<Guid, Guid> GetRoleIdsForUsers(IEnumerable<Guid> userIds);
		/// <summary>
		/// This includes roles inherited from parent contexts, as with GetRoleIdsForUsers.
		/// </summary>
		List<Guid> GetRoleIdsForUser(Guid userId);
		Task<List<Guid>> GetRoleIdsForUserAsync(Guid userId);

        Task AddUserToRoleAsync(Guid userId, Role role);
        Task AddUserToRoleAsync(Guid userId, Guid roleId);
		void AddUserToRole(Guid userId, Guid roleId);

		/// <summary>
		/// Clears every assignment of this role.
		/// </summary>
		void RemoveAllUsersFromRole(Guid roleId);
	}
}
