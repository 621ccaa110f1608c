/*
 * Key-value cache contract with per-entry sliding and absolute expiration and a removable flag;
 * CacheExtensions builds its typed helpers on it.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Caching
{
	public interface ICache
	{
		object Get(string key);

		object Remove(string key);

		bool Contains(string key);

		bool Set(string key, object obj, TimeSpan slidingExpiration, DateTime absoluteExpiration, bool removable);

		IEnumerable<string> GetKeys();

		IEnumerable<string> GetKeys(string filter);

		void Clear();
    }
}
