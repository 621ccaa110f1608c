/*
 * Supplies permissions through two parameterless calls, one of them named for all permissions.
 */
using System.Collections.Generic;

namespace WelraTro.Security
{
	public interface IPermissionProvider
	{
		IEnumerable<Permission> GetAllPermissions();
		IEnumerable<Permission> GetPermissions();
	}
}
