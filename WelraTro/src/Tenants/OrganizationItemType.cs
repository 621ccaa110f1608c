/*
 * Organization item kinds appear twice, as an enum and as string constants with matching names.
 */
namespace WelraTro.Tenants
{
    public enum OrgItemType
    {
        /// <summary>
        /// With no explicit values, System is 0 and Tenant is 3.
        /// </summary>
        System,
        Customer,
        Group,
        Tenant
    }

    public static class OrganizationItemType
    {
        public const string System = "System";
        public const string Customer = "Customer";
        public const string Group = "Group";
        public const string Tenant = "Tenant";
    }
}
