/*
 * Two operations, each taking an integration named by a string.
 */
namespace WelraTro.Tenants
{
    public interface ITenantInstallationService
    {
        void InstallIntegration(string integration);

        void UpgradeIntegration(string integration);
    } 
}
