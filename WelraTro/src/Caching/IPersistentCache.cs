/*
 * Extends ICache with bulk removal by expiry date, returning an int.
 */
using System;

namespace WelraTro.Caching
{
	public interface IPersistentCache : ICache
	{
		int Remove(DateTime expireDate);
	}
}
