/*
 * Finds or removes cache entries whose keys match a regular expression, compared
 * case-insensitively and anywhere within the key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WelraTro.Caching
{
	public static class CachePatternExtensions
	{
		public static void RemoveAll(this ICache cache, string keyPattern)
		{
			var keys = cache.FindAllKeys(keyPattern);
			foreach (var key in keys)
			{
				cache.Remove(key);
			}
		}
        public static IEnumerable<string> FindAllKeys(this ICache cache, string keyPattern)
        {
	        var regularExpression = new Regex(keyPattern, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // ToList takes a snapshot of the matches, so RemoveAll is not enumerating the keys
            // while it removes them.
            return cache.GetKeys().Where(x => regularExpression.IsMatch(x)).ToList();
        }
	}
}
