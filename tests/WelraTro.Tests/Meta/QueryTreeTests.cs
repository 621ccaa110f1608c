/*
 * Exercises the query node tree. A fixed retrieve query is fed to the attribute, aggregation and
 * RQL visitors, rewritten by a DefaultQueryVisitor subclass that drops comparisons on one
 * dimension, and cloned. Separate tests check how string and real constants read their source text
 * and how QueryTree derives its type from its root.
 */
using System.Linq;
using System.Text.RegularExpressions;
using WelraTro.CALSARIX.Rql.RqlGenerator;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using Xunit;

namespace WelraTro.Tests.Meta
{
    public class QueryTreeTests
    {
        private static QueryNodeRetrieveQuery Query()
        {
            // Customer.Name comes first, then Sum(Sales.Amount) named Total. The condition below
            // is Period.Year = 2020 AND Customer.Name = 'A', so Customer appears in both parts.
            var items = new QueryNodeRetrieveList()
                .AddItem(new QueryNodeRetrieveItem(new QueryNodeAttribute("Customer", "Name")))
                .AddItem(new QueryNodeRetrieveItem(new QueryNodeAggregation(AggregationType.Sum, new QueryNodeAttribute("Sales", "Amount")), "Total"));
            var year = new QueryNodeCompareExpression(new QueryNodeAttribute("Period", "Year"), new QueryNodeIntegerConstant(2020), "=");
            var name = new QueryNodeCompareExpression(new QueryNodeAttribute("Customer", "Name"), new QueryNodeStringConstant("'A'"), "=");
            return new QueryNodeRetrieveQuery(items, new QueryNodeAndOrExpression(year, name, "AND"));
        }

        /// <summary>
        /// Runs of whitespace collapse to one space and the ends are trimmed, so the assertions
        /// don't depend on the generator's line breaks or indentation.
        /// </summary>
        private static string Rql(QueryNode node) => Regex.Replace(new RqlVisitor().GetRql(node), @"\s+", " ").Trim();

        private class DropDimension : DefaultQueryVisitor
        {
            private readonly string _dimension;
            public DropDimension(string dimension) : base(true, true) { _dimension = dimension; }

            public override QueryNode VisitCompareExpression(QueryNodeCompareExpression item)
            {
                // Returning null removes a comparison whose left side is an attribute of the
                // dropped dimension; every other comparison goes through the base class as usual.
                return (item.Left as QueryNodeAttribute)?.DimensionName == _dimension ? null : base.VisitCompareExpression(item);
            }
        }

        [Fact]
        public void VisitorsCollectAttributesAggregationsAndText()
        {
            var query = Query();
            // Names come in order of first use: Customer and Sales from the retrieve list, then
            // Period from the condition. The second Customer.Name adds nothing, so the next line
            // counts three unique attributes.
            Assert.Equal(new[] { "Customer", "Sales", "Period" }, new NodeAttributeVisitor().GetUniqueDimensionNames(query));
            Assert.Equal(3, new NodeAttributeVisitor().GetUniqueNodeAttributes(query).Count());
            Assert.Equal(AggregationType.Sum, new NodeAggregationVisitor().GetUniqueNodeAttributes(query).Single().Aggregation);
            var rql = Rql(query);
            Assert.Contains("Total: Sum(Sales.Amount)", rql);
            Assert.Contains("Period.Year = 2020 AND Customer.Name = 'A'", rql);
        }

        [Fact]
        public void RewriterDropsOneSideOfAnd()
        {
            // With the Customer comparison gone, the AND keeps only its Period side. The next
            // assertion shows that a NOT whose only operand is dropped becomes null itself.
            var condition = Query().ConditionPart.Accept(new DropDimension("Customer"));
            Assert.Equal("Period.Year = 2020", Rql(condition));
            Assert.Null(new QueryNodeNotExpression(new QueryNodeCompareExpression(new QueryNodeAttribute("Customer", "Name"), new QueryNodeNull(), "="), false).Accept(new DropDimension("Customer")));
        }

        [Fact]
        public void CloneCopiesNodesButSharesAttributes()
        {
            var query = Query();
            var clone = (QueryNodeRetrieveQuery)query.Clone();
            Assert.NotSame(query.RetrieveList, clone.RetrieveList);
            Assert.NotSame(query.ConditionPart, clone.ConditionPart);
            // The clone's list and condition are new objects, yet the first item's expression is
            // the same instance as in the original.
            Assert.Same(query.RetrieveList[0].InnerExpression, clone.RetrieveList[0].InnerExpression);
            Assert.Equal(Rql(query), Rql(clone));
        }

        [Theory]
        [InlineData("'it''s'", "it's")]
        [InlineData("N'a''b'", "a'b")]
        [InlineData("\"x\"", "x")]
        [InlineData("'", "'")]
        public void StringConstantsAreUnquoted(string source, string value)
        {
            // Outer quotes are removed, a doubled single quote becomes one and an N prefix is
            // dropped. A lone quote has nothing to strip and stays as it is.
            Assert.Equal(value, new QueryNodeStringConstant(source).Value);
        }

        [Fact]
        public void RealConstantsReadTheirDotDecimalUnderACommaCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE reads a comma as the decimal separator, so this shows that "1.5" is still read
            // as one and a half. The finally block restores the thread's culture for later tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, new QueryNodeRealConstant("1.5").RealValue);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TreeTypeFollowsTheRootExpression()
        {
            Assert.Equal(TreeType.Empty, new QueryTree().TreeType);
            Assert.Equal(TreeType.LogicalExpression, new QueryTree { Root = new QueryNodeScript(QueryNode.GetConstant(true)) }.TreeType);
            Assert.Equal(TreeType.ArithmeticExpression, new QueryTree { Root = new QueryNodeScript(new QueryNodeAttribute("Sales", "Amount")) }.TreeType);
            Assert.Equal("2 = 2", Rql(QueryNode.GetConstant(true)));
        }
    }
}
