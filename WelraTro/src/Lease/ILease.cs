/*
 * A held lease that can be renewed or released, with its renewal interval.
 */
using System;
using System.Threading;

namespace WelraTro.Lease
{
	public interface ILease
	{
		void Release(CancellationToken cancellationToken);
		void Renew(CancellationToken cancellationToken);
		TimeSpan RenewalInterval { get; }
	}
}
