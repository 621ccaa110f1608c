/*
 * Acquires a lease on a key for a duration, given a retry duration and cancellation; the service
 * exposes its own Guid Id.
 */
using System;
using System.Threading;

namespace WelraTro.Lease
{
	public interface ILeaseService
	{
		ILease Acquire(string key, TimeSpan duration, TimeSpan retryDuration, CancellationToken cancellationToken);
		Guid Id { get; }
	}
}
