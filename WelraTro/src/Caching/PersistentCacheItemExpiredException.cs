/*
 * Raised for an expired persistent cache entry; the entry's key is kept in Data under "Key".
 */
using System;

namespace WelraTro.Caching
{
	[Serializable]
	public sealed class PersistentCacheItemExpiredException : Exception
	{
		public PersistentCacheItemExpiredException(string key) : base("The persistent cache item has expired")
		{
			Data["Key"] = key;
		}
	}
}
