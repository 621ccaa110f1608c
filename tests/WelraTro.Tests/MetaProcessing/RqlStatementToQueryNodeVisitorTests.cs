/*
 * Compares RqlStatementToQueryNodeVisitor with the RQL parser. A statement is converted straight
 * to a query tree and also printed and parsed, and both retrieve queries must reduce to the same
 * shape. The converted query must keep the statement's limit as Top, and in the second test it
 * must carry a KPI column as a KPI identifier.
 */
using System.Linq;
using System.Text.RegularExpressions;
using WelraTro.CALSARIX.MetaProcessing;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Rql.RqlGenerator;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Rql;
using Xunit;

namespace WelraTro.Tests.MetaProcessing
{
    public class RqlStatementToQueryNodeVisitorTests
    {
        private static QueryNodeRetrieveQuery Query(IQueryTree tree)
        {
            return new RetrieveQueryVisitor().FindRetrieveQueries(tree.Root).Single();
        }

        private static string Shape(QueryNodeRetrieveQuery q)
        {
            // Each item becomes aggregation:attribute, using Group for items that aren't
            // aggregations; the Sales column, for example, gives Sum:Amount.
            var items = q.RetrieveList.Select(i => (i.InnerExpression is QueryNodeAggregation a ? a.Aggregation : AggregationType.Group) + ":" + new NodeAttributeVisitor().GetUniqueNodeAttributes(i).Single().AttributeName);
            var condition = new ReplacerVisitor(new DefaultReplacer()).ReplaceCondition(q.ConditionPart);
            // Brackets and whitespace are stripped, the text is upper-cased and != is written as
            // <>. The comparison therefore ignores bracketing, spacing, case and which not-equal
            // spelling was used.
            return string.Join(",", items) + " " + Regex.Replace(new RqlVisitor().GetRql(condition), @"[\[\]\s]", "").ToUpperInvariant().Replace("!=", "<>");
        }

        [Theory]
        [InlineData(RqlOperator.Equal, "2020")]
        [InlineData(RqlOperator.GreaterThanOrEqual, "2020")]
        [InlineData(RqlOperator.In, "2019, 2020")]
        [InlineData(RqlOperator.BeginsWith, "'20'")]
        public void VisitRqlStatement_BuildsTheTreeTheParserBuildsFromItsText(RqlOperator op, string value)
        {
            var statement = new RqlStatement { Limit = 10 };
            statement.Columns.Add(new RqlColumn("Customer", "Name", RqlAggregation.Group));
            statement.Columns.Add(new RqlColumn("Sales", "Amount", RqlAggregation.Sum));
            statement.Conditions.Add(new RqlCondition("Customer", "Name", RqlOperator.NotEqual, "'x'"));
            statement.Conditions.Add(new RqlCondition("Period", "Year", op, value) { LogicalOperator = RqlLogicalOperator.And });

            // For each operator, including IN with a value list, the converted tree must match the
            // tree parsed from the statement's own text as printed by ToString(true).
            var converted = Query((IQueryTree)statement.Accept(new RqlStatementToQueryNodeVisitor(true)));
            var parsed = Query(new RqlParser().GetQueryTree(statement.ToString(true)));

            Assert.Equal(Shape(parsed), Shape(converted));
            Assert.Equal(10, converted.Top);
        }

        [Fact]
        public void VisitRqlStatement_TakesAKpiColumnAsARetrieveItem()
        {
            var statement = new RqlStatement();
            statement.Columns.Add(new RqlColumn("Customer", "Name", RqlAggregation.Group));
            statement.Columns.Add(new KpiColumn("Sales.Margin", "Margin"));

            var converted = Query((IQueryTree)statement.Accept(new RqlStatementToQueryNodeVisitor(true)));

            Assert.IsType<QueryNodeKpiIdentifier>(converted.RetrieveList[1].InnerExpression);
        }
    }
}
