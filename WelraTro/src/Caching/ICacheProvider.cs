/*
 * Cache storage contract like ICache, except that every operation takes a partition name alongside
 * the key.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Caching
{
	public interface ICacheProvider
	{
		object Get(string key, string partition);

		object Remove(string key, string partition);

		bool Contains(string key, string partition);

		bool Set(string key, string partition, object obj, TimeSpan slidingExpiration, DateTime absoluteExpiration, bool removable);

		/// <summary>
		/// Lists the keys in one partition; the overload adds a filter string.
		/// </summary>
		IEnumerable<string> GetKeys(string partition);

		IEnumerable<string> GetKeys(string partition, string filter);
	}
}
