/*
 * Lease settings: the acquire retry interval and the minimum and maximum lease durations.
 */
using System;

namespace WelraTro.Lease
{
	public interface ILeaseServiceSettings
	{
		TimeSpan AcquireRetryInterval { get; }
		TimeSpan MinimumLeaseDuration { get; }
		TimeSpan MaximumLeaseDuration { get; }
	}
}
