/*
 * Typed lookup of environment settings by key, plus an overload that takes a fallback value.
 */
namespace WelraTro.Configuration
{ 
	public interface IEnvironmentSettingsService
	{
		T Get<T>(string key);
		T Get<T>(string key, T defaultValue);
	}
}
