/*
 * Builds one sample report definition in memory and checks it through a serialize and deserialize
 * round trip, content encryption, an upgrade from an older engine version, and validation. It also
 * checks the XML round trip of a library Report. The sample has parameters Year and Prev, where
 * Prev's default refers to Year, and a query Q1. A row item carries a Period selection with a YTD
 * function, an expression tree element and a storage mapping. A column item carries an Account
 * selection and a reference to the expression "{Set.Gone}".
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using WelraTro.Reporting;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Reporting
{
    public class DefinitionTests
    {
        private static ReportDefinition CreateDefinition(string engineVersion = null)
        {
            var def = DefinitionHelper.CreateDummyDefinition(Guid.NewGuid(), "Demo");
            def.Header.Title = "Sales";
            // A null engineVersion keeps whatever version the dummy definition was created with.
            if (engineVersion != null)
                def.Header.EngineVersion = engineVersion;
            def.Header.Parameters.Add(new Parameter("Year", "2021", "Year?", typeof(string), ParameterType.Edit));
            // "{Year}-1" uses the token form without "@", which the upgrader rewrites to
            // "{@Year}-1".
            def.Header.Parameters.Add(new Parameter("Prev", "{Year}-1", "Prev?", typeof(string), ParameterType.Edit));
            def.Content.TableSources.Add(new RqlQuery("Q1", "Source1", "RETRIEVE x"));

            var row = new DefinitionItem(new ItemBounds(DefinitionItemType.Row, 3, 0, 2));
            // The YTD function sits beside the condition. The upgrader folds it into the condition
            // and clears Function.
            var period = new SelectionElement("Period", "Id", RqlOperator.Equal, "{@Year}") { Function = new FunctionItem("YTD") };
            period.Columns.Add(new ResultAttribute("Period", "Id", RqlAggregation.Group));
            row.Elements.Add(period);
            row.Elements.Add(new ExpressionTreeElement("T1", "a/b"));
            row.Storage.Dimension = "Budget";
            row.Storage.Mappings.Add(new CellAttributeMapping(new ItemBounds(DefinitionItemType.Cell, 3, 2, 0)) { Name = "Amount" });

            var column = new DefinitionItem(new ItemBounds(DefinitionItemType.Column, 0, 2, 1));
            var account = new SelectionElement("Account", "Code", RqlOperator.Equal, "{Prev}");
            // This is the node reference that the validator test reports as a deleted expression.
            account.FilterGroups.NodeReferences.Add(new NodeReference("{Set.Gone}", NodeReferenceType.Expressions));
            column.Elements.Add(account);

            var layout = new LayoutDefinition();
            layout.Add(row);
            layout.Add(column);
            // One sheet, "Sheet1", with one mapping holding both items. The tests reach them
            // through Excel[0].Mappings[0].
            def.Excel.Add(new ExcelMapping("Sheet1", new Mapping(layout)));
            return def;
        }

        private static ReportDefinition RoundTrip(ReportDefinition def, string password = null)
        {
            var stream = new MemoryStream();
            def.Serialize(stream);
            // A null password is used for definitions whose content is not encrypted.
            return ReportDefinition.Deserialize(stream, password);
        }

        [Fact]
        public void DefinitionSurvivesSaveAndLoad()
        {
            var def = CreateDefinition();
            var back = RoundTrip(def);

            Assert.Equal(def.Id, back.Id);
            Assert.Equal("2021", back.Parameters["Year"].Default);
            Assert.Equal("RETRIEVE x", ((RqlQuery)back.TableSources["Q1"]).Statement);
            var items = back.Excel[0].Mappings[0].LayoutDefinition.Items;
            var row = items.First(i => i.Type == DefinitionItemType.Row);
            Assert.Equal("{@Year}", row.SelectionElement.FilterGroups["Period"].Filters[0].Condition);
            Assert.Equal("a/b", row.Elements.OfType<ExpressionTreeElement>().Single().NodePath);
            Assert.Equal("Amount", row.Storage.Mappings.Single().Name);

            var stream = new MemoryStream();
            def.Serialize(stream);
            // ReportHeader.Deserialize reads the header from the same serialized form, so the
            // title can be read without loading the whole definition.
            Assert.Equal("Sales", ReportHeader.Deserialize(stream).Title);
        }

        [Fact]
        public void EncryptedContentNeedsThePassword()
        {
            var def = CreateDefinition();
            def.EncryptContent("secret");
            Assert.True(def.IsEncrypted);
            Assert.Equal("RETRIEVE x", ((RqlQuery)RoundTrip(def, "secret").TableSources["Q1"]).Statement);
            // Any exception type is accepted, as long as loading with the wrong password fails.
            Assert.ThrowsAny<Exception>(() => RoundTrip(def, "wrong"));
        }

        [Fact]
        public void UpgraderRewritesPeriodFunctionsAndParameterTokens()
        {
            // The definition is stamped with the older version "5.0.0" so that Upgrade has work to
            // do and returns true.
            var def = CreateDefinition("5.0.0");
            var upgrader = new ReportUpgrader(new ReportUpgraderContext { PeriodDimension = new AttributeInfo("Period", "Id") });

            Assert.True(upgrader.Upgrade(def));

            var items = def.Excel[0].Mappings[0].LayoutDefinition.Items;
            var row = items.First(i => i.Type == DefinitionItemType.Row).SelectionElement;
            // The Period condition "{@Year}" with function YTD becomes
            // "{PeriodCalc.GetFunction(YTD, @Year)}", and Function is cleared. "{Prev}" becomes
            // "{@Prev}", and the default "{Year}-1" becomes "{@Year}-1".
            Assert.Equal("{PeriodCalc.GetFunction(YTD, @Year)}", row.FilterGroups["Period"].Filters[0].Condition);
            Assert.Null(row.Function);
            Assert.Equal("{@Prev}", items.First(i => i.Type == DefinitionItemType.Column).SelectionElement.FilterGroups["Account"].Filters[0].Condition);
            Assert.Equal("{@Year}-1", def.Parameters["Prev"].Default);
            // After the upgrade the definition carries the current engine version.
            Assert.Equal(ReportDefinition.CurrentVersion, def.EngineVersion);
        }

        [Fact]
        public void ValidatorReportsDeprecatedAttributesAndDeletedExpressions()
        {
            // The context's delegates mark Period.Id as deprecated, upper-case display names, and
            // treat "{Set.Gone}" as a deleted expression.
            var validator = new ReportValidator(new ReportValidatorContext
            {
                IsDeprecated = name => name == "Period.Id",
                GetDisplayName = name => name.ToUpper(),
                IsExpressionMissing = reference => reference.Path == "{Set.Gone}"
            });
            validator.Validate(CreateDefinition());

            // Exactly two messages, in this order: the deprecated Period.Id, then the deleted
            // expression.
            Assert.Equal(new[] { "ReportValidationDeprecatedAttribute", "ReportValidationDeletedExpression" }, validator.ValidationMessages.Select(m => m.TranslationKey));
            // The first message's data joins the display name with the unique name in parentheses.
            Assert.Equal("PERIOD.ID (Period.Id)", validator.ValidationMessages.First().TranslationData[0]);
        }

        [Fact]
        public void LibraryReportSerializesWithItsHeader()
        {
            // A library Report goes through XmlUtils as a string, and its title and CSV of used
            // dimensions come back.
            var xml = XmlUtils.SerializeToString(new Report { Title = "R", UsedDimensionsCsv = "A,B" });
            var back = XmlUtils.DeserializeFromString<Report>(xml);
            Assert.Equal(("R", "A,B"), (back.Title, back.UsedDimensionsCsv));
        }
    }
}
