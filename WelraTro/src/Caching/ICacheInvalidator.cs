/*
 * Invalidates a cache key asynchronously at customer, tenant or user level, each level taking the
 * ids of the levels above it.
 */
using System;
using System.Threading.Tasks;

namespace WelraTro.Caching
{
	public interface ICacheInvalidator
	{
		Task InvalidateCustomerCacheAsync(Guid customerId, string cacheKey);
		
		Task InvalidateTenantCacheAsync(Guid customerId, Guid tenantId, string cacheKey);
		
		Task InvalidateUserCacheAsync(Guid customerId, Guid tenantId, Guid userId, string cacheKey);
	}
}
