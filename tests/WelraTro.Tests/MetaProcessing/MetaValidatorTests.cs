/*
 * Checks MetaValidator on the model from QueryTreeBuilderTests.Model. RQL attribute formulas and
 * auto conditions must parse, and link formulas must resolve both sides. KPI formulas must parse
 * and, in expression mode, name expressions the resolver knows. GetReferences must report what a
 * formula refers to, and the whole-model run must flag a second period dimension as critical.
 */
using System.Linq;
using WelraTro.CALSARIX.MetaProcessing;
using WelraTro.Framework.Meta;
using WelraTro.Framework.Meta.Validator;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using Xunit;

namespace WelraTro.Tests.MetaProcessing
{
    public class MetaValidatorTests
    {
        [Theory]
        [InlineData("[Sales].[Amount] * 2", true)]
        [InlineData("[Sales].[Amount] *", false)]
        [InlineData("", false)]
        public void CheckAttribute_RqlFormulaMustParse(string formula, bool valid)
        {
            var attr = QueryTreeBuilderTests.Model().FindAttribute("Sales", "Amount");
            attr.FormulaType = FormulaType.Rql;
            attr.Formula = formula;

            Assert.Equal(valid, new MetaValidator().CheckAttribute(attr, new DefaultReplacer()));
            // A failed check also leaves ErrorInRqlFormula on the attribute; an empty formula
            // counts as a failure.
            Assert.Equal(valid ? ErrorType.None : ErrorType.ErrorInRqlFormula, attr.ErrorType);
        }

        [Theory]
        [InlineData("[Name] <> 'x' AND [RegionId] IN (1, 2)", true)]
        [InlineData("[Name] +", false)]
        public void CheckAutoCondition_MustParseToPredicate(string condition, bool valid)
        {
            var dim = QueryTreeBuilderTests.Model().FindDimension("Customer");
            dim.AutoCondition = condition;

            Assert.Equal(valid, new MetaValidator().CheckAutoCondition(dim, new DefaultReplacer()));
        }

        [Theory]
        [InlineData("[Customer].[RegionId] = [Country].[Id]", true, "Country")]
        [InlineData("[Customer].[RegionId] = [Country].[Nope]", false, "Country")]
        [InlineData("[Customer].[RegionId] = 1", false, "Region")]
        public void CheckLink_ResolvesBothSides(string formula, bool valid, string to)
        {
            var link = QueryTreeBuilderTests.Model().FindLinkByName("Customer", "Region");
            link.Formula = formula;

            Assert.Equal(valid, new MetaValidator().CheckLink(link));
            // Whether or not the check succeeds, the link's target follows a dimension named on
            // the right side: Country even with the unknown attribute Nope. A constant right side
            // leaves it at Region.
            Assert.Equal(to, link.ToDimension?.Name);
        }

        [Theory]
        [InlineData(KpiFormulaMode.Measures, "[Sales].[Amount] / [Sales].[Quantity]", true)]
        [InlineData(KpiFormulaMode.Measures, "[Sales].[Amount] /", false)]
        [InlineData(KpiFormulaMode.Expressions, "[PL].[Revenue] - [PL].[Revenue]", true)]
        [InlineData(KpiFormulaMode.Expressions, "[PL].[Cost]", false)]
        public void CheckKpi_ParsesFormulaAndResolvesExpressions(KpiFormulaMode mode, string formula, bool valid)
        {
            var filters = new ExpressionInfoGroupCollection();
            filters.Add("G", new ExpressionInfo { DimensionName = "Customer", Name = "Name", Operator = RqlOperator.Equal, Condition = "'A'" });
            // Only Revenue resolves, to an expression with one filter group; any other name gives
            // null. So [PL].[Cost] fails with the parse message, while valid formulas leave the
            // message empty.
            ExpressionResolver expressions = (set, name) => name == "Revenue" ? new Expression { FilterGroups = filters } : null;

            var result = new MetaValidator().CheckKpi(new Kpi { KpiFormulaMode = mode, Measure = "[Sales].[Amount]", Formula = formula }, expressions);

            Assert.Equal(valid, result.IsValid);
            Assert.Equal(valid ? "" : "The KPI formula '" + formula + "' could not be parsed.", result.Message);
        }

        [Theory]
        [InlineData("[Sales].[Amount] * [Customer].[RegionId]", true, "Amount,RegionId", "Sales,Customer")]
        [InlineData("[Sales].[Amount] * [Customer].[Nope]", false, "Amount", "Sales")]
        public void GetReferences_ListsAttributesAndDimensions(string rql, bool valid, string attrs, string dims)
        {
            var model = QueryTreeBuilderTests.Model();
            var attributes = new DimensionAttributeList();
            var dimensions = new MetaDimensionList();

            // References are listed in order of appearance. An unknown attribute makes the call
            // return false but keeps what was found before it, so the second case still lists
            // Amount and Sales.
            Assert.Equal(valid, new MetaValidator().GetReferences(rql, model, attributes, dimensions));
            Assert.Equal(attrs, string.Join(",", attributes.Select(a => a.Name)));
            Assert.Equal(dims, string.Join(",", dimensions.Select(d => d.Name)));
        }

        [Fact]
        public void RunAllTests_FlagsSecondPeriodDimension()
        {
            // Turning the Country dimension into a PeriodDimension gives the sample model two
            // period dimensions.
            var model = Meta.MetaModelTests.Load(Meta.MetaModelTests.SampleXml.Replace(@"dimtype=""BaseDimension"" basedOn=""dbo.Country""", @"dimtype=""PeriodDimension"" basedOn=""dbo.Country"""));

            var results = CheckModelTests.RunAllTests(model, model, new MetaValidator());

            // Exactly one result carries that message and it is critical; the unchanged model,
            // checked next, has none.
            var result = Assert.Single(results, r => r.Message.StartsWith("There is more than one PeriodDimension"));
            Assert.Equal(Severity.Critical, result.Severity);
            Assert.DoesNotContain(CheckModelTests.RunAllTests(QueryTreeBuilderTests.Model(), QueryTreeBuilderTests.Model(), new MetaValidator()), r => r.Message.StartsWith("There is more than one PeriodDimension"));
        }
    }
}
