/*
 * Delegate resolving an access policy by its name.
 */
namespace WelraTro.Security
{
	public delegate IAccessPolicy AccessPolicyFactory(string policyName);
}
