/*
 * Setting scopes as an enum and as string names. The enum values 0 to 2 index the matching names
 * in SettingsServiceExtensions.
 */
namespace WelraTro.Configuration
{
	public enum SettingScope
	{
		Master = 0,

		Customer = 1,

		Tenant = 2,
	}

	public struct SettingScopes
	{
		public const string Master = "Master";

		public const string Customer = "Customer";

		public const string Tenant = "Tenant";
	}
}
