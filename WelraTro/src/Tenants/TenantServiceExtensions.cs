/*
 * Treats the service as multi-tenant when the tenant count, read with both flags false, is greater
 * than one.
 */
namespace WelraTro.Tenants
{
    public static class TenantServiceExtensions
    {
        public static bool IsMultiTenant(this ITenantService service)
        {
            return service.GetTenantCount(false, false) > 1;
        }
    }
}
