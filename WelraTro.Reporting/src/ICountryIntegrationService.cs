/*
 * Contract for which country codes are available, both overall and grouped per integration, and
 * for the full set of available country integrations.
 */
using System.Collections.Generic;

namespace WelraTro.Reporting
{
	public interface ICountryIntegrationService
	{
		AvailableCountryIntegrations GetAvailableIntegrationCountries();

		ICollection<string> GetAvailableCountryCodes();

		IDictionary<string, List<string>> GetAvailableCountryCodesPerIntegration();
	}
}
