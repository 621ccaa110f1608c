/*
 * Source of environment settings; Order exposes a ranking, and TryGetValue reports whether the key
 * was found.
 */
namespace WelraTro.Configuration
{
    public interface IEnvironmentSettingsProvider
    {
        int Order { get; }
        bool TryGetValue<T>(string key, out T value);
    }
}
