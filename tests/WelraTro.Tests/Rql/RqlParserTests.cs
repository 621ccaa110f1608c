/*
 * Runs RqlParser over RQL scripts and checks the resulting QueryTree. It covers tree type,
 * statement kinds and order, query numbering, attribute qualification, constant folding, KPI
 * formulas, parse errors and round trips through ToRql. Flat collapses whitespace so assertions
 * compare one-line text whatever the layout.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using WelraTro.CALSARIX.Rql;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using Xunit;

namespace WelraTro.Tests.Rql
{
    public class RqlParserTests
    {
        private static QueryTree Parse(string rql, string defaultDimension = null)
        {
            // Passes null as the second argument, plus an optional default dimension for
            // attributes written without one.
            return (QueryTree)new RqlParser().GetQueryTree(rql, null, defaultDimension);
        }

        private static string Flat(QueryNode node)
        {
            return Regex.Replace(node.ToRql(), @"\s+", " ").Trim();
        }

        [Fact]
        public void GetQueryTree_RetrieveStatement_BuildsQueryTree()
        {
            var tree = Parse("RETRIEVE TOP 100\r\n  [Revenue] : SUM([Sales].[Amount](YTD), DESC)\r\nCONDITION\r\n" +
                             "  ([Period].[Year] = 2020 AND [Company].[Code] IN ('A','B',NULL)) AND 2=2\r\nPARAMETERS\r\n  [Sales].[Currency] = 'EUR'");

            // A RETRIEVE script parses into a statement list whose single statement holds the
            // query.
            var query = ((QueryNodeStatementRetrieve)((QueryNodeStatementList)tree.Root.InnerExpression).Statements.Single()).RetrieveQuery;
            Assert.Equal(TreeType.StatementList, tree.TreeType);
            // The first query in a script is numbered 1.
            Assert.Equal(1, query.QueryId);
            Assert.Equal(100, query.Top);
            // The YTD modifier stays on the attribute, and DESC renders as Descending.
            Assert.Equal("[Revenue]: Sum([Sales].[Amount](YTD)) Descending", Flat(query.RetrieveList.Single()));
            // The always-true 2=2 is dropped, leaving only the parenthesized group, and NULL stays
            // in the IN list.
            Assert.Equal("( [Period].[Year] = 2020 AND [Company].[Code] IN('A', 'B', NULL) )", Flat(query.ConditionPart));
            // The parameter value reads back without its quotes.
            Assert.Equal("[Sales].[Currency] = EUR", query.Parameters.Single().ParameterName.ToRql().Trim() + " = " + query.Parameters.Single().ParameterValue.Value);
        }

        /// <summary>
        /// The rows show several rules. Multiplication binds tighter than subtraction, and a bare b
        /// takes dimension D from the attribute before it. A default dimension qualifies bare
        /// names, 2=2 drops out of an AND and 0=2 drops out of an OR, and RANGE parses as a
        /// statement list.
        /// </summary>
        [Theory]
        [InlineData("[Sales].[CustomerId] = [Customer].[Id]", null, TreeType.LogicalExpression, "[Sales].[CustomerId] = [Customer].[Id]")]
        [InlineData("[Sales].[Amount] * [Sales].[Rate] - 1", null, TreeType.ArithmeticExpression, "(([Sales].[Amount] * [Sales].[Rate]) - 1)")]
        [InlineData("[D].[A] = 1 AND b = 2", null, TreeType.LogicalExpression, "( [D].[A] = 1 AND [D].b = 2 )")]
        [InlineData("[Blocked] = 0 AND [Type] IN ('A','B')", "Customer", TreeType.LogicalExpression, "( [Customer].[Blocked] = 0 AND [Customer].[Type] IN('A', 'B') )")]
        [InlineData("2=2 AND [x].[y] = 1", null, TreeType.LogicalExpression, "[x].[y] = 1")]
        [InlineData("[x].[y] = 1 OR 0=2", null, TreeType.LogicalExpression, "[x].[y] = 1")]
        [InlineData("RANGE (1:10, 'A', *)", null, TreeType.StatementList, "1:10, 'A', *")]
        public void GetQueryTree_ScriptForms_ResolveAttributesAndFoldConstants(string rql, string defaultDimension, TreeType type, string expected)
        {
            var tree = Parse(rql, defaultDimension);

            Assert.Equal(type, tree.TreeType);
            Assert.Equal(expected, Flat(tree.Root));
        }

        [Fact]
        public void GetQueryTree_StatementList_NumbersQueriesAndReadsIndexLists()
        {
            // One script holding five statements of different kinds, separated only by line breaks
            // and keywords.
            var tree = Parse("DECLARE INT @x = 1, STRING @s = 'a'\r\nCREATE TABLE s.t INDEX a, b FROM DISTINCT [a].[b], GROUP([a].[c], ORDER)\r\n" +
                             "WITH CONSOLIDATION c d 'x' RETRIEVE PAGES(1,50) TREE([Acc]).Name, KPI([S].[K]) FILTER SUM.[a].[b] > 1\r\n" +
                             "DELETE s.t CONDITION [a].[b] NOT BETWEEN 1 AND 2 LOAD TABLE s.u INDEX a FROM [a].[b]");

            var statements = ((QueryNodeStatementList)tree.Root.InnerExpression).Statements;
            // Statement kinds are named by stripping the QueryNodeStatement prefix from each node
            // type, and they should follow script order.
            Assert.Equal("Declare Create Retrieve Delete Load", string.Join(" ", statements.Select(s => s.GetType().Name.Replace("QueryNodeStatement", ""))));
            var create = (QueryNodeStatementCreate)statements[1];
            // Index columns keep the order in which they were written.
            Assert.Equal(new[] { "a", "b" }, create.Index.IndexColumns.ObjectNames.Select(n => n.Value));
            Assert.True(create.RetrieveQuery.Distinct);
            // Query numbers follow script order across the create, retrieve and load statements.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { create.RetrieveQuery, ((QueryNodeStatementRetrieve)statements[2]).RetrieveQuery, ((QueryNodeStatementLoad)statements[4]).RetrieveQuery }.Select(q => q.QueryId));
        }

        /// <summary>
        /// A MEASURES formula has no separate measure, while an EXPRESSIONS formula takes its first
        /// attribute as the measure and the rest as the formula.
        /// </summary>
        [Theory]
        [InlineData("KPI MEASURES [Sales].[Amount] / [Sales].[Quantity]", KpiFormulaType.Measures, null)]
        [InlineData("KPI EXPRESSIONS [Finance].[Amount] [PL].[Revenue] - [PL].[Cost]", KpiFormulaType.Expressions, "[Finance].[Amount]")]
        public void GetQueryTree_KpiDefinition_KeepsFormulaTypeAndMeasure(string rql, KpiFormulaType type, string measure)
        {
            var kpi = (QueryNodeKpiDefinition)Parse(rql).Root.InnerExpression;

            Assert.Equal(type, kpi.KpiFormulaType);
            // The null-conditional lets the MEASURES case compare null with the expected null.
            Assert.Equal(measure, kpi.Measure?.ToRql().Trim());
            Assert.IsType<QueryNodeKpiBinaryExpression>(kpi.InnerExpression);
        }

        /// <summary>
        /// Two retrieve items without a comma fail at the second one, and a character the lexer
        /// does not know fails as an unknown token. Each exception reports the text where parsing
        /// stopped.
        /// </summary>
        [Theory]
        [InlineData("RETRIEVE [a] [b]", typeof(CalsarixSyntaxErrorException), "[b]")]
        [InlineData("RETRIEVE [a].[b]\r\nCONDITION [a].[c] = § 1", typeof(CalsarixUnknownTokenException), "§")]
        public void GetQueryTree_InvalidScript_ThrowsWithNearText(string rql, Type exception, string nearText)
        {
            // Assert.Throws checks the exact exception type, and the cast reads NearText from the
            // shared base type.
            var e = (CalsarixParserException)Assert.Throws(exception, () => Parse(rql));

            Assert.Equal(nearText, e.NearText);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void GetQueryTree_NoScript_ReturnsNull(string rql)
        {
            // Null and empty scripts give null rather than an empty tree.
            Assert.Null(new RqlParser().GetQueryTree(rql));
        }

        [Fact]
        public void ToRql_BetweenNotAndTop_ParsesBackToTheSameText()
        {
            // Parses a query and renders it flat, then parses that rendering again; the second
            // pass must give identical text.
            var rql = Flat(Parse("RETRIEVE TOP 10 DISTINCT [W].[Name] CONDITION [D].[Year] BETWEEN 2023 AND 2025 AND [D].[Month] NOT BETWEEN 1 AND 3 AND NOT [W].[Name] LIKE 'x%'").Root);

            Assert.Equal(rql, Flat(Parse(rql).Root));
            Assert.Contains("[D].[Year] BETWEEN 2023 AND 2025", rql);
            Assert.Contains("[D].[Month] NOT BETWEEN 1 AND 3", rql);
            Assert.Contains("NOT [W].[Name] LIKE 'x%'", rql);
            Assert.Contains("TOP 10", rql);
        }

        [Fact]
        public void FromRql_StoresParsedQuery()
        {
            var query = new MetaQuery();

            // The bare [Name] takes the Customer dimension from the column before it when rendered
            // back.
            query.FromRql("RETRIEVE [Customer].[Code], [Name]");

            Assert.Equal("RETRIEVE [Customer].[Code], [Customer].[Name]", Regex.Replace(query.ToRql(), @"\s+", " ").Trim());
        }
    }
}
