using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelraTro.Security
{
	/// <summary>
	/// Permission checks against a set of role ids.
	/// </summary>
	public interface IPermissionService
	{
		/// <summary>
		/// Checks whether any of the given roles holds the permission.
		/// </summary>
		bool HasPermission(Permission permission, IEnumerable<Guid> roleIds);
		Task<bool> HasPermissionAsync(Permission permission, IEnumerable<Guid> roleIds);
		IEnumerable<Permission> GetAllPermissions();

		/// <summary>
		/// Returns a diction in which the keys are a principal ID and the value is a collection of permissions found for that ID
		/// </summary>
		/// <param name="permission">Permission being queried</param>
		/// <param name="principalIds">Collection of principal IDs including roles and users</param>
		/// <returns>Dictionary containing principalIds with a list of permissions for that id</returns>
		ILookup<Guid, Permission> GetPermissionsForAllPrincipals(Permission permission, IEnumerable<Guid> principalIds = null);
        /// <summary>
        /// Principals can be roles or users.
        /// </summary>
        IEnumerable<Permission> GetPermissions(IEnumerable<Guid> principalIds);
        Task<IEnumerable<Permission>> GetPermissionsAsync(IEnumerable<Guid> principalIds);

		/// <summary>
		/// Adds only the keys that are missing, so repeat calls are harmless.
		/// </summary>
		Task AddPermissionIfNotExistsAsync(Guid principalId, IEnumerable<string> permissionKeys);
		void AddPermissions(Guid principalId, params Permission[] permissions);
		void RemoveAllPermissionsForPrincipal(Guid principalId);
		/// <summary>
		/// Keys that are missing are skipped, not treated as errors.
		/// </summary>
		Task RemovePermissionsIfExistsAsync(Guid principalId, IEnumerable<string> permissionKeys);
	}
}
