/*
 * Runs the query tree builder's meta processing on RQL text against a sample meta model. The model
 * gains a DescendantLevel attribute and a default Sales-to-CustomerTree link. Process parses the
 * query and builds it with fixed placeholder values, one KPI formula for every name and optional
 * access groups. It then returns the single retrieve query produced. The tests read its
 * partitions, conditions and links back as RQL text with whitespace collapsed. The remaining tests
 * check the validation errors for bad attributes, dimensions and aggregations, and the handling of
 * dimension parameters and auto conditions.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using WelraTro.CALSARIX.MetaProcessing;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Rql.RqlGenerator;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Framework.Meta;
using WelraTro.Meta;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Tests.Meta;
using Xunit;

namespace WelraTro.Tests.MetaProcessing
{
    public class QueryTreeBuilderTests
    {
        /// <summary>
        /// The first replacement inserts the DescendantLevel attribute, formula Lvl, after the
        /// LevelNo tree attribute. The second puts a default CustomerTree link from Sales ahead of
        /// the Period link. Replace changes nothing if its fragment is not found in the sample
        /// text.
        /// </summary>
        internal static MetaModel Model()
        {
            return MetaModelTests.Load(MetaModelTests.SampleXml
                .Replace(@"treetype=""LevelNo"" />", @"treetype=""LevelNo"" /><DimensionAttribute name=""DescendantLevel"" formula=""Lvl"" />")
                .Replace(@"<Link name=""Period"" from=""Sales""", @"<Link name=""CustomerTree"" from=""Sales"" to=""CustomerTree"" isDefault=""true"" formula=""[Sales].[CustomerId] = [CustomerTree].[Id]"" /><Link name=""Period"" from=""Sales"""));
        }

        /// <summary>
        /// Renders the node back to RQL and collapses each run of whitespace to one space, so
        /// expected strings do not depend on the generator's line breaks or indentation.
        /// </summary>
        internal static string Flat(QueryNode node)
        {
            return Regex.Replace(new RqlVisitor().GetRql(node), @"\s+", " ").Trim();
        }

        /// <summary>
        /// Uses a freshly loaded model unless the test passes one it has already changed.
        /// </summary>
        private static QueryNodeRetrieveQuery Process(string rql, MetaModel model = null, params ExpressionInfoGroupCollection[] access)
        {
            // In the first test {Year} becomes 2020, and {Names} becomes the IN list 'X', 'Y'.
            var replacer = new NameValueItemReplacer(new[] { new NameValueItem("Year", 2020), new NameValueItem("Names", "'X','Y'") });
            // Every KPI name resolves to the same measures-mode formula, so any KPI reference
            // expands to Amount divided by Quantity.
            KpiResolver kpis = (set, name) => new Kpi { KpiFormulaMode = KpiFormulaMode.Measures, Formula = "[Sales].[Amount] / [Sales].[Quantity]" };
            var builder = new QueryTreeBuilder(model ?? Model(), () => new[] { "A" }, access, replacer, null, kpis, new RqlParser().GetQueryTree(rql));
            builder.DoMetaProcessing();
            // Single throws unless exactly one retrieve query was built, so every test also checks
            // that count.
            return builder.RetrieveQueries.Single();
        }

        [Fact]
        public void DoMetaProcessing_ExpandsQueryAndBuildsPartitionWithLinks()
        {
            var access = new ExpressionInfoGroupCollection();
            // Access rule: customer names are limited to the {Names} placeholder, which is
            // substituted like any other.
            access.Add("G", new ExpressionInfo { DimensionName = "Customer", Name = "Name", Operator = RqlOperator.In, Condition = "{Names}" });

            var query = Process("RETRIEVE [Customer].[Name], [M]: KPI([PL].[Margin]) CONDITION [Period].[Year] = {Year} AND TREE(CustomerTree, [CustomerTree].[Level] = 'Top', 2, )", null, access);

            var partition = Assert.Single(query.Partitions);
            // The KPI is replaced by its formula, with each measure wrapped in Sum.
            Assert.Contains("[M]: +( Sum([Sales].[Amount]) / Sum([Sales].[Quantity]))", Flat(partition.RetrieveList));
            // The year placeholder becomes 2020. TREE(CustomerTree, level, 2, ) becomes the level
            // test ANDed with DescendantLevel BETWEEN 2 AND 99, with 99 in the place of the empty
            // last argument. The access restriction is ANDed last.
            Assert.Equal("( ( [Period].[Year] = 2020 AND ( [CustomerTree].[Level] = 'Top' AND CustomerTree.DescendantLevel BETWEEN 2 AND 99 ) ) AND [Customer].[Name] IN('X', 'Y') )",
                Flat(partition.ConditionPart));
            var group = Assert.Single(partition.FactsetGroups);
            // The CustomerTree link added in Model() is joined third, after the Customer and
            // Period links.
            Assert.Equal(new[] { "Sales>Customer", "Sales>Period", "Sales>CustomerTree" }, group.Links.Select(l => l.FromDimensionName + ">" + l.ToDimensionName));
            Assert.Equal("[Sales].[CustomerId] = [Customer].[Id]", Flat(group.Links.First().LinkConditionTree));
        }

        [Theory]
        [InlineData("RETRIEVE [Period].[Year], [S]: SUM([Sales].[Amount]), [B]: SUM([Budget].[Amount])", "0,1,2")]
        [InlineData("RETRIEVE [Customer].[Name], [S]: SUM([Sales].[Amount]), [B]: SUM([Budget].[Amount])", "0,1|2")]
        public void DoMetaProcessing_SplitsRetrieveItemsOverPartitions(string rql, string expected)
        {
            var query = Process(rql);

            // Column orders are joined by commas within a partition and by bars between
            // partitions. In "0,1|2" the Budget column 2 sits alone in a second partition. With
            // the Period attribute, all three columns share one partition.
            Assert.Equal(expected, string.Join("|", query.Partitions.Select(p => string.Join(",", p.RetrieveList.Select(i => i.ColumnOrder)))));
        }

        [Theory]
        [InlineData("RETRIEVE [Customer].[Nope]", "Dimension attribute [Customer].[Nope] was not found")]
        [InlineData("RETRIEVE [Nowhere].[Name]", "Dimension [Nowhere] was not found")]
        [InlineData("RETRIEVE [Customer].[Name] CONDITION SUM([Sales].[Amount]) > 1", "used in a aggregation within a CONDITION")]
        public void DoMetaProcessing_RejectsInvalidQuery(string rql, string message)
        {
            var ex = Assert.Throws<CalsarixValidationException>(() => Process(rql));
            // Only a fragment of the message is expected, and it is searched in TechnicalText.
            Assert.Contains(message, ex.TechnicalText);
        }

        [Fact]
        public void DoMetaProcessing_RequiresDeclaredDimensionParameter()
        {
            var model = Model();
            // Sales now declares a Currency parameter, so a query on Sales must supply it.
            model.FindDimension("Sales").Parameters.Add(new MetaParameter { Name = "Currency" });

            // Without a PARAMETERS clause processing throws. With [Sales].[Currency] given it
            // yields one partition.
            Assert.Throws<MetaParametersNotFoundException>(() => Process("RETRIEVE [Customer].[Name], SUM([Sales].[Amount])", model));
            Assert.Single(Process("RETRIEVE [Customer].[Name], SUM([Sales].[Amount]) PARAMETERS [Sales].[Currency] = 'EUR'", model).Partitions);
        }

        [Fact]
        public void DoMetaProcessing_KeepsALinkedDimensionsAutoConditionAfterAnEarlierOneFails()
        {
            var model = Model();
            // Customer's auto condition is not a complete expression, while Period's is valid.
            model.FindDimension("Customer").AutoCondition = "[Name] +";
            model.FindDimension("Period").AutoCondition = "[Year] > 2000";

            var group = Assert.Single(Assert.Single(Process("RETRIEVE [Customer].[Name], [Period].[Year], SUM([Sales].[Amount])", model).Partitions).FactsetGroups);

            // Period's auto condition must still appear in Period's link condition.
            Assert.Contains("[Period].[Year] > 2000", Flat(group.Links.Single(l => l.ToDimensionName == "Period").LinkConditionTree));
        }
    }
}
