/*
 * Builds type-prefixed cache keys and adds typed get, get-or-add, set and remove helpers on top of
 * ICache. The overloads fill in expiration defaults and funnel into one synchronous and one
 * asynchronous core. Each core checks Contains, runs the factory on a miss and stores a non-empty
 * result. CleanUp pairs with GetCacheKey: both use the context's type name plus a colon as the
 * prefix.
 */
using System;
using System.Threading.Tasks;

namespace WelraTro.Caching
{
	public static class CacheExtensions
	{
		/// <summary>
		/// Overloads with no expiration argument get an absolute expiry 60 seconds from now and a
		/// zero sliding expiration.
		/// </summary>
		private const int DefaultCacheTimeoutSeconds = 60; 

		public static void CleanUp(this ICache cache, object context)
		{
			// Escaping stops characters in the name from acting as regex syntax. For a context of
			// type Foo the pattern is Foo:.*, which FindAllKeys matches case-insensitively
			// anywhere in a key.
			var escaped = System.Text.RegularExpressions.Regex.Escape(context.GetType().Name + ":");
			var regularExpressionKeyPattern = escaped + ".*";
			cache.RemoveAll(regularExpressionKeyPattern);
		}

		public static string GetCacheKey(this ICache cache, object context, params string[] parts)
		{
			// For a context of type Foo and parts a and b the key is Foo:a+b. Only the short type
			// name is used, without the namespace, so types with the same name produce the same
			// keys.
			return context.GetType().Name + ":" + string.Join("+", parts);
		}

		public static T Get<T>(this ICache cache, string key)
		{
			var result = cache.Get(key);
			// A missing key gives default(T), while a stored value of an incompatible type throws
			// InvalidCastException.
			if (result == null)
			{
				return default(T);
			}

			return (T)result;
		}

		public static T Get<T>(this ICache cache, string key, Func<T> factory, bool removable = true)
		{
			return Get(cache, key, factory, TimeSpan.Zero, DateTime.Now.AddSeconds(DefaultCacheTimeoutSeconds), removable);
		}

		public static T Get<T>(this ICache cache, string key, Func<T> factory, TimeSpan slidingExpiration, bool removable = true)
		{
			// Sliding-only overloads pass DateTime.MaxValue as the absolute expiration.
			return Get(cache, key, factory, slidingExpiration, DateTime.MaxValue, removable);
		}

		public static T Get<T>(this ICache cache, string key, Func<T> factory, DateTime absoluteExpiration, bool removable = true)
		{
			return Get(cache, key, factory, TimeSpan.Zero, absoluteExpiration, removable);
		}

		public static T Get<T>(this ICache cache, string key, Func<T> factory, TimeSpan slidingExpiration, DateTime absoluteExpiration, bool removable)
		{
			if (cache.Contains(key))
			{
				return cache.Get<T>(key);
			}

			var result = factory();
			// Null results are not cached, so the factory runs again on the next call for the same
			// key.
			if (result != null)
			{
				cache.Set(key, result, slidingExpiration, absoluteExpiration, removable);
			}

			return result;
		}

		public static async Task<T> GetAsync<T>(this ICache cache, string key, Func<Task<T>> factory, bool removable = true)
		{
			return await cache.GetAsync(key, factory, TimeSpan.Zero, DateTime.Now.AddSeconds(DefaultCacheTimeoutSeconds), removable);
		}

		public static async Task<T> GetAsync<T>(this ICache cache, string key, Func<Task<T>> factory, TimeSpan slidingExpiration, bool removable = true)
		{
			return await cache.GetAsync(key, factory, slidingExpiration, DateTime.MaxValue, removable);
		}

		public static async Task<T> GetAsync<T>(this ICache cache, string key, Func<Task<T>> factory, DateTime absoluteExpiration, bool removable = true)
		{
			return await cache.GetAsync(key, factory, TimeSpan.Zero, absoluteExpiration, removable);
		}

		public static async Task<T> GetAsync<T>(this ICache cache, string key, Func<Task<T>> factory, TimeSpan slidingExpiration, DateTime absoluteExpiration, bool removable)
		{
			if (cache.Contains(key))
			{
				return cache.Get<T>(key);
			}

			var result = await factory();
			// Any default value is skipped here, not only null, so results such as 0 or false are
			// never cached and the factory runs again each time.
			if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(result, default(T)))
			{
				cache.Set(key, result, slidingExpiration, absoluteExpiration, removable);
			}

			return result;
		}

		public static bool Set<T>(this ICache cache, string key, T obj, bool removable = true)
		{
			return cache.Set(key, obj, TimeSpan.Zero, DateTime.Now.AddSeconds(DefaultCacheTimeoutSeconds), removable);
		}

		public static bool Set<T>(this ICache cache, string key, T obj, TimeSpan slidingExpiration, bool removable = true)
		{
			return cache.Set(key, obj, slidingExpiration, DateTime.MaxValue, removable);
		}

		public static bool Set<T>(this ICache cache, string key, T obj, DateTime absoluteExpiration, bool removable = true)
		{
			return cache.Set(key, obj, TimeSpan.Zero, absoluteExpiration, removable);
		}

		public static T Remove<T>(this ICache cache, string key)
		{
			var result = cache.Remove(key);
			// A null from ICache.Remove becomes default(T); any other value is cast and can throw
			// InvalidCastException.
			if (result == null)
			{
				return default(T);
			}

			return (T)result;
		}
    }
}
