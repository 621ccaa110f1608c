/*
 * Builds a ParameterSettings holding one parameter and its lookup value, from either a system
 * connection list or a company list. Each entry becomes a name/value item. The server's current
 * choice is kept as the selected value only when it matches one of those items, and null is passed
 * otherwise.
 */
using System.Linq;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;

namespace WelraTro.ReportDesigner.Shared.Mappers
{
    public static class ParameterSettingsMapper
    {
        public static ParameterSettings Map(
            GetSystemConnectionResult systemConnectionResult)
        {
            ParameterSettings settings = new ParameterSettings();

            // The parameter and its lookup value both carry the integration name, so each
            // integration gets its own parameter name.
            var parameterIntegrationName = new Parameter(systemConnectionResult.IntegrationName,
                "",
                typeof(string),
                ParameterType.Company);
            var generalParameterValues = systemConnectionResult.Connections
                .Select(
                    i => new NameValueItem(i.DisplayName, i.Id))
                .ToArray();
            string currentConnection = null;
            // The current connection is matched against each item's Name, while the company
            // overload matches on Value; for example, "Main" is kept only if some item's Name is
            // exactly "Main".
            if (!string.IsNullOrEmpty(systemConnectionResult.CurrentConnection)
                && generalParameterValues.Any(x => x.Name == systemConnectionResult.CurrentConnection))
                currentConnection = systemConnectionResult.CurrentConnection;
            var parameterValueIntegrationName =
                new ParameterValueLookup(systemConnectionResult.IntegrationName,
                    currentConnection,
                    generalParameterValues);

            settings.Parameters.Add(parameterIntegrationName);
            settings.ParameterValues.Add(parameterValueIntegrationName);

            return settings;
        }

        public static ParameterSettings Map(GetCompaniesResult companyResult)
        {
            ParameterSettings settings = new ParameterSettings();

            // Unlike the connection overload, the name here is the fixed text "Company", and the
            // lookup value below uses the same text.
            var parameterCompany = new Parameter("Company", "", typeof(string), ParameterType.Company);
            var generalParameterValues = companyResult.Companies
                .Select(
                    i => new NameValueItem(i.DisplayName, i.Id))
                .ToArray();
            string currentCompany = null;
            // The match uses the item Value as text with case-sensitive equality, so the current
            // company must equal one item's Value string exactly.
            if (!string.IsNullOrEmpty(companyResult.CurrentCompany)
                && generalParameterValues.Any(x => x.Value.ToString() == companyResult.CurrentCompany))
                currentCompany = companyResult.CurrentCompany;

            var parameterValueCompany = new ParameterValueLookup("Company",
                currentCompany,
                generalParameterValues);

            settings.Parameters.Add(parameterCompany);
            settings.ParameterValues.Add(parameterValueCompany);

            return settings;
        }
    }
}
