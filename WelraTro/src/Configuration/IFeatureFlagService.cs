/*
 * Reports whether a feature flag is on, either globally or for one customer.
 */
using System;

namespace WelraTro.Configuration
{
	public interface IFeatureFlagService
	{
		bool IsFeatureFlagEnabled(FeatureFlag featureflag);
		bool IsFeatureFlagEnabled(FeatureFlag featureflag, Guid customerId);
	}
}
