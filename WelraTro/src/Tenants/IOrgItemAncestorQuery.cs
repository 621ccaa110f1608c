/*
 * Provides a GetOrganizationItemAncestorQuery instance.
 */
namespace WelraTro.Tenants
{
	public interface IOrgItemAncestorQuery
	{
		GetOrganizationItemAncestorQuery GetOrgItemAncestorQuery();
    }
}
