/*
 * Feature flags that IFeatureFlagService checks, either globally or per customer.
 */
namespace WelraTro.Configuration
{
    public enum FeatureFlag
	{
        DataChat
    }
}
