/*
 * Configuration shape that maps each integration name to the country codes it applies to. Both
 * lists start empty, so callers can add entries without null checks.
 */
using System.Collections.Generic;
using WelraTro.Configuration;

namespace WelraTro.Reporting;

public class AvailableCountryIntegrations : IComplexSetting
{
	public AvailableCountryIntegrations()
	{
		CountryIntegrations = [];
	}

	public List<CountryIntegrations> CountryIntegrations { get; set; }
}

public class CountryIntegrations
{
	public CountryIntegrations()
	{
		CountryCodes = [];
	}

	public string Integration { get; set; }
	public List<string> CountryCodes { get; set; }
}
