/*
 * Builds a minimal report definition holding a single data source bound to the given model and
 * integration.
 */
using System;
using WelraTro.Reporting.Rql;


namespace WelraTro.Reporting.Report.Definition
{
    public static class DefinitionHelper
    {
        public const string DummyDataSourceName = "Source1";

        public static ReportDefinition CreateDummyDefinition(Guid modelId, string integrationName, string dataSourceName = null, Guid? reportId = null)
        {
            // Without reportId, modelId is passed to the ReportDefinition constructor in its
            // place; a missing data source name becomes DummyDataSourceName.
            var definition = new ReportDefinition(reportId ?? modelId);
            var dataSource = new DataSource
            {
                Name = dataSourceName ?? DummyDataSourceName,
                ModelId = modelId,
                IntegrationName = integrationName
            };
            definition.Header.DataSources.Add(dataSource);
            return definition;
        }
    }
}
