/*
 * Covers the RQL side of reporting. It builds an RqlStatement and renders it directly or through
 * RqlStatementVisitor, and it parses rendered text back. It also checks how RqlHelper.Validate
 * repairs condition lists, how RangeBuilder compresses key runs, how expression tokens are built
 * and read, and how inherited filter groups merge. Most tests compare rendered text, so they
 * depend on exact spacing and keyword order.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WelraTro.CALSARIX.Rql;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using Xunit;

namespace WelraTro.Tests.Reporting
{
    public class RqlTests
    {
        /// <summary>
        /// Shared statement with a limit, an ordered grouping, a measure, a KPI, an IN condition
        /// with an embedded quote, a parameter-token condition and a link.
        /// </summary>
        private static RqlStatement BuildStatement()
        {
            var statement = new RqlStatement { Limit = 10 };
            statement.AddGrouping("Account", "Code", RqlSorting.Ascending);
            statement.AddMeasures(new[] { new AttributeInfo("Trans", "Amount") });
            statement.AddKpIs(new[] { new AttributeInfo("KPI", "Set.Margin") });
            statement.AddCondition("Account", "Code", new[] { "10", "2'0" });
            statement.AddCondition("Period", "Id", "{@Year}", RqlOperator.Equal);
            statement.AddLinkAll("Period");
            return statement;
        }

        private const string Body = "RETRIEVE TOP 10 GROUP([Account].[Code], ORDER), [Trans_Amount] : SUM([Trans].[Amount]), " +
            "[SOLRODORTransCount] : COUNT([Trans].[Amount]), [KPI_Set.Margin] : KPI([Set].[Margin]) " +
            "CONDITION [Account].[Code] IN ('10','2''0') AND [Period].[Id] = {@Year}";

        [Fact]
        public void StatementRendersColumnsConditionsAndLink()
        {
            // With both flags set, the whole statement renders on one line and ends with the LINK
            // ALL clause.
            Assert.Equal(Body + " LINK ALL [Period]", BuildStatement().ToString(true, true));
        }

        [Fact]
        public void VisitorRendersSameTextWithoutLink()
        {
            var statement = BuildStatement();
            var visited = new RqlStatementVisitor(true).DoVisit(statement);
            // The default rendering spans several lines, and the visitor does not write the LINK
            // block. The block is therefore removed for both CRLF and LF line endings before the
            // two texts are compared.
            Assert.Equal(statement.ToString().Replace("LINK\r\n  ALL [Period]\r\n", "").Replace("LINK\n  ALL [Period]\n", ""), visited);
        }

        [Fact]
        public void NegatedStringFiltersParseBackWithTheirNegation()
        {
            var statement = new RqlStatement();
            statement.AddGrouping("Account", "Code", RqlSorting.None);
            statement.AddCondition("Account", "Name", "'X'", RqlOperator.NotContains);
            statement.AddCondition("Account", "Code", "'4'", RqlOperator.NotBeginsWith);
            var text = new RqlStatementVisitor(true).DoVisit(statement);
            Assert.Equal(statement.ToString(), text);
            // Whitespace is collapsed so the checks do not depend on how ToRql splits lines.
            var rql = Regex.Replace(new RqlParser().GetQueryTree(text).Root.ToRql(), @"\s+", " ");
            Assert.Contains("NOT [Account].[Name] CONTAINS 'X'", rql);
            Assert.Contains("NOT [Account].[Code] BEGINS WITH '4'", rql);
        }

        [Fact]
        public void ValidateRepairsOperatorsAndUnbalancedParentheses()
        {
            // The first condition has nothing before it to OR with, and its right parenthesis
            // closes nothing.
            var first = new RqlCondition("A", "x", RqlOperator.Equal, "1") { LogicalOperator = RqlLogicalOperator.OrNot, Parenthesis = RqlParenthesis.Right };
            var second = new RqlCondition("A", "y", RqlOperator.Equal, "2") { LogicalOperator = RqlLogicalOperator.None, Parenthesis = RqlParenthesis.Left };
            // Validate is expected to change OrNot on the first condition to Not and give the
            // second condition the And it lacks. Both parentheses are cleared because a right one
            // before a left one cannot balance.
            RqlHelper.Validate(new IRqlCondition[] { first, second });
            Assert.Equal(RqlLogicalOperator.Not, first.LogicalOperator);
            Assert.Equal(RqlLogicalOperator.And, second.LogicalOperator);
            Assert.Equal(RqlParenthesis.None, first.Parenthesis);
            Assert.Equal(RqlParenthesis.None, second.Parenthesis);
        }

        [Fact]
        public void EmptyValueOnComparisonThrowsButEmptyInSelectsAll()
        {
            var statement = new RqlStatement();
            // An empty value with IN is expected to select everything, written as IN (*,NULL).
            statement.AddCondition("A", "x", "", RqlOperator.In);
            Assert.Contains("IN (*,NULL)", statement.ToString(true, true));
            statement.AddCondition("A", "y", "", RqlOperator.Equal);
            // The same empty value with Equal makes rendering throw.
            Assert.Throws<RqlStatementException>(() => statement.ToString());
        }

        [Fact]
        public void RangeBuilderJoinsRunsAndRendersSql()
        {
            // Keys 0, 1 and 2 are consecutive, so their values collapse to a:c, while key 4 stands
            // alone as e.
            var builder = new RangeBuilder(new Dictionary<int, object> { { 0, "a" }, { 1, "b" }, { 2, "c" }, { 4, "e" } });
            Assert.Equal("a:c,e", builder.ToString(true));
            // Colon ranges become BETWEEN clauses, single values are gathered into one IN list,
            // and the parts are joined by OR.
            Assert.Equal("((C BETWEEN 1 AND 3) OR C IN (5,7))", RangeBuilder.ToSQLString("1:3,5,7", "C"));
        }

        [Fact]
        public void ExpressionTokensBuildAndParse()
        {
            // The flag adds #Tree inside the braces, and GetParameterName strips both the braces
            // and the @ sign.
            Assert.Equal("{@P#Tree}", ExpressionTokens.GetParameterToken("P", true));
            Assert.Equal("P", ExpressionTokens.GetParameterName("{@P}"));
            var token = ExpressionTokens.GetPeriodFunctionToken("YTD", "Year");
            // A period function token is expected to parse back into the same function and
            // parameter it was built from.
            Assert.True(ExpressionTokens.GetPeriodFunction(token, out var function, out var parameter));
            Assert.Equal(("YTD", "Year"), (function, parameter));
        }

        [Theory]
        [InlineData(ExpressionInheritance.Overwrite, "[D].[a] = '2'", 1)]
        [InlineData(ExpressionInheritance.Add, "[D].[a] = '1' AND [D].[a] = '2'", 2)]
        [InlineData(ExpressionInheritance.Extend, "[D].[a] = '1' OR [D].[a] = '2'", 2)]
        [InlineData(ExpressionInheritance.KeepExisting, "[D].[a] = '1'", 1)]
        public void GroupInheritanceMergesFilters(ExpressionInheritance inheritance, string expected, int count)
        {
            var ours = new ExpressionInfoGroupCollection();
            ours.Add("G", new ExpressionInfo(new AttributeInfo("D", "a")) { Operator = RqlOperator.Equal, Condition = "'1'" });
            var theirs = new ExpressionInfoCollection { new ExpressionInfo(new AttributeInfo("D", "a")) { Operator = RqlOperator.Equal, Condition = "'2'" } };
            // As the data rows show, Overwrite replaces the existing filter, Add combines both
            // with AND, Extend combines them with OR, and KeepExisting ignores the inherited one.
            ours.Inherit("G", theirs, inheritance);
            Assert.Equal(count, ours["G"].Filters.Count);
            var statement = new RqlStatement();
            statement.AddConditions(ours);
            // Group filters render inside parentheses after CONDITION.
            Assert.Equal("CONDITION ( " + expected + " )", statement.ToString(true, true));
        }
    }
}
