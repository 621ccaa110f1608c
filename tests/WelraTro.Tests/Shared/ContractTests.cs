/*
 * Tests shared report designer contracts: file mappings saved to XML in a folder that does not
 * exist yet, the drill-down result mapper, and the company parameter mapper. It also covers
 * MetaInfo merging, subsetting and XML round trip. BuildMeta supplies a small model, an Account
 * dimension and a Sales fact set each holding one node, for the three MetaInfo tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelraTro.ReportDesigner.Shared;
using WelraTro.ReportDesigner.Shared.Mappers;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using Xunit;

namespace WelraTro.Tests.Shared
{
    public class ContractTests
    {
        [Fact]
        public void FileMappingsSaveAndLoadIntoNewFolder()
        {
            // A unique temp folder per run. The finally block deletes it even when an assertion
            // fails.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string file = Path.Combine(dir, "Settings", "FileMappings.xml");
            var id = Guid.NewGuid();
            try
            {
                // Loading from a file that does not exist gives empty mappings. SaveSettings later
                // receives only the mappings object, yet the reload from file finds the entry, so
                // the mappings keep the path they were loaded from.
                var mappings = FileMappings.LoadSettings(file);
                Assert.Empty(mappings.ReportFileMappings);
                // The indexer yields an entry for an id that was never added. The later Single
                // check shows that exactly one entry was saved.
                mappings.ReportFileMappings[id].FilePath = "/tmp/report.xlsx";
                // The Settings subfolder does not exist yet, so saving must create it.
                FileMappings.SaveSettings(mappings);

                var loaded = FileMappings.LoadSettings(file);
                Assert.Equal("/tmp/report.xlsx", loaded.ReportFileMappings[id].FilePath);
                Assert.Single(loaded.ReportFileMappings);
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DrillDownResultMapsToPositionalColumnsWithTextForBytes()
        {
            var result = new DrillDownDataResult
            {
                Columns = new[]
                {
                    new DrillDownColumn { Name = "Account", DataType = typeof(string), ExtendedProperties = new Hashtable { { "Unique", "Account.Code" } } },
                    new DrillDownColumn { Name = "Note", DataType = typeof(byte[]), ExtendedProperties = new Hashtable() },
                    new DrillDownColumn { Name = "Amount", DataType = typeof(decimal), ExtendedProperties = new Hashtable() },
                },
                Rows = new List<object[]> { new object[] { "4000", "long text", 12.5m } }
            };

            // Columns are named by position (Col0, Col1, Col2), with the original name kept as the
            // caption and the extended properties copied over.
            var table = DrillDownDataResultToDataTable.Map(result);

            Assert.Equal(new[] { "Col0", "Col1", "Col2" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("Account", table.Columns[0].Caption);
            // The byte[] column becomes a string column, so the text value "long text" fits it.
            Assert.Equal(typeof(string), table.Columns[1].DataType);
            Assert.Equal("Account.Code", table.Columns[0].ExtendedProperties["Unique"]);
            Assert.Equal(12.5m, table.Rows[0][2]);
            // A null result maps to a table with no columns.
            Assert.Empty(DrillDownDataResultToDataTable.Map(null).Columns);
        }

        [Theory]
        [InlineData("C2", true)]
        [InlineData("Beta", false)]
        public void CompanyDefaultIsKeptOnlyWhenItMatchesAnId(string current, bool complete)
        {
            var settings = ParameterSettingsMapper.Map(new GetCompaniesResult
            {
                Companies = new[] { new CompanyViewModel { Id = "C1", DisplayName = "Alpha" }, new CompanyViewModel { Id = "C2", DisplayName = "Beta" } },
                CurrentCompany = current
            });

            Assert.Equal("Company", settings.Parameters.Single().Name);
            Assert.Equal(complete, settings.IsComplete);
        }

        private static MetaInfo BuildMeta()
        {
            var account = new ModuleNode("Account", "Account", ModuleInfoType.Dimension);
            account.Nodes.Add(new ModuleNode("Code", "Code", "Account", ModuleStorageType.None));
            var sales = new ModuleNode("Sales", "Sales", ModuleInfoType.FactSet);
            sales.Nodes.Add(new ModuleNode("Amount", "Amount", "Sales", ModuleStorageType.None));
            var meta = new MetaInfo { Modules = new ModuleNodeCollection { account, sales }, Kpis = new KpiSetNodeCollection(), TypesContained = MetaInfoTypes.Modules | MetaInfoTypes.KPIs };
            return meta;
        }

        [Fact]
        public void MergeIndexesModulesAndResolvesGroups()
        {
            var cache = new MetaInfo();
            // Merging into an empty cache indexes modules by "Module.Node" path, for example
            // "Account.Code".
            cache.Merge(BuildMeta());

            Assert.Equal("Code", cache.GetModuleNode("Account.Code").Name);
            Assert.Equal("Sales", cache.GetGroupName(new AttributeInfo("Sales", "Amount")));
            // A known fact set attribute gets the module name "Sales" as its group. An unknown
            // module gets "Module.Attribute", here "Other.X".
            Assert.Equal("Other.X", cache.GetGroupName(new AttributeInfo("Other", "X")));
            Assert.Equal(MetaInfoTypes.Modules | MetaInfoTypes.KPIs, cache.TypesContained);
        }

        [Fact]
        public void SubsetAndMergeCarryOnlyFlaggedSections()
        {
            var meta = BuildMeta();
            // A KPIs-only subset leaves Modules null and reuses the same Kpis instance rather than
            // a copy.
            var subset = meta.GetSubset(MetaInfoTypes.KPIs);
            Assert.Null(subset.Modules);
            Assert.Same(meta.Kpis, subset.Kpis);

            var cache = new MetaInfo();
            cache.Merge(meta);
            // Merging a subset without Modules leaves the cache holding the Modules instance from
            // the first merge.
            cache.Merge(subset);
            Assert.Same(meta.Modules, cache.Modules);
        }

        [Fact]
        public void MetaInfoTravelsAsXmlAndMergesOnTheClient()
        {
            var sent = BuildMeta();
            sent.TypesContained = MetaInfoTypes.WithExpressions;
            var received = global::WelraTro.Toolkit.XmlUtils.DeserializeFromString<MetaInfo>(global::WelraTro.Toolkit.XmlUtils.SerializeToString(sent));

            var cache = new MetaInfo();
            cache.Merge(received);
            // After the XML round trip, merging WithExpressions metadata records Modules and
            // Expressions as contained.
            Assert.Equal(MetaInfoTypes.Modules | MetaInfoTypes.Expressions, cache.TypesContained);
            Assert.Equal("Account", cache.GetModuleNode("Account.Code").Info.DimensionName);
        }
    }
}
