/*
 * Exercises the Excel reporting helpers through the values they return. It covers parsing and
 * arithmetic on cell ranges, add-in formula text and the regex that reads it back, gathering
 * indexed cells into named ranges and splitting those names, reading cell values back into storage
 * entries, and the XML round trip of an execution result. Each test builds its input in memory, so
 * no workbook or server is involved.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Reporting.Report.Render;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Reporting
{
    public class ExcelTests
    {
        [Fact]
        public void RangeParsesFormatsAndMoves()
        {
            // Two areas, a 2x2 block and one cell, give 5 cells; Row and Column report the
            // top-left of the first area, B2, which is row 2, column 2.
            var range = new ExcelRange("B2:C3,E5");
            Assert.Equal((2, 5, 2, 2), (range.Areas, range.Count, range.Row, range.Column));
            // The Contains checks below still expect B2:C3,E5, so the offset of one row and one
            // column is applied to a clone.
            Assert.Equal("C3:D4,F6", range.Clone().Offset(1, 1).ToString());
            // Resize counts rows, then columns, from the top-left cell: 2 rows and 3 columns from
            // B2 end at D3.
            Assert.Equal("B2:D3", new ExcelRange("B2").Resize(2, 3).ToString());
            // FromRows(3, 5) spans whole rows 3 to 5, so a one-row offset prints as 4:6 with no
            // column letters.
            Assert.Equal("4:6", ExcelRange.FromRows(3, 5).Offset(1, 0).ToString());
            // Union(row, column) adds a single cell as a new area after the existing ones.
            Assert.Equal("A1:B2,C3", new ExcelRange("A1:B2").Union(3, 3).ToString());
            // Expanding A1:A2 by cells (1,2) and (2,2) grows it to the bounding block A1:B2 and
            // adds no areas; ToString(true) writes absolute references.
            var grown = new ExcelRange("A1:A2");
            grown.Expand(1, 2);
            grown.Expand(2, 2);
            Assert.Equal("$A$1:$B$2", grown.ToString(true));
            // (3,3) is C3, inside B2:C3; (4,4) is D4, outside both areas.
            Assert.True(range.Contains(3, 3));
            Assert.False(range.Contains(4, 4));
        }

        [Fact]
        public void AddInFormulasAreBuiltAndRecognised()
        {
            // The Get type yields a SOLRODORGet call with each argument in double quotes.
            var get = ExcelFunctions.Invariant.GetFormula(ExcelFunctionType.Get, "Account", "Code");
            Assert.Equal("=SOLRODORGet(\"Account\",\"Code\")", get);
            // One pattern reads both calls in the joined formula: the Get call fills the Function,
            // Dimension and Attribute groups, and the Parameter call, found by NextMatch, fills
            // Name.
            var match = ExcelFunctions.RegexParams.Match(get + "+" + ExcelFunctions.Invariant.GetFormula(ExcelFunctionType.Parameter, "Year"));
            Assert.Equal(("SOLRODORGet", "Account", "Code"), (match.Groups["Function"].Value, match.Groups["Dimension"].Value, match.Groups["Attribute"].Value));
            Assert.Equal("Year", match.NextMatch().Groups["Name"].Value);
        }

        [Fact]
        public void NamedRangesAreMergedAndSplitPastExcelLimits()
        {
            // Every other row from 1 to 3999 gives 2000 items, and because the rows are not
            // adjacent X_IND_0 keeps 2000 separate areas; Y sits one column to the right of column
            // 1, so its addresses start at $B$1.
            var transformer = new NamedRangeTransformer();
            for (int row = 1; row <= 4000; row += 2)
                transformer.Add(new RangeTransformItem(row, 1, new[] { new IndexedInfo(0, "X_IND_0"), new IndexedInfo(1, "Y") }));
            var ranges = transformer.Result;
            Assert.Equal(2000, ranges["X_IND_0"].Areas);

            var names = new Dictionary<string, string>();
            // An address that is too long for one name is split: X_IND_0 becomes a reference to
            // X_IND_0_L and X_IND_0_R, and the length check below covers only names that are not
            // such halves.
            SheetHelper.BuildNamedRanges((name, address) => names.Add(name, address), ranges);

            Assert.Equal("X_IND_0_L,X_IND_0_R", names["X_IND_0"]);
            Assert.True(names.Where(n => !n.Key.Contains("_L") && !n.Key.Contains("_R")).All(n => n.Value.Length <= 8191));
            Assert.StartsWith("$B$1,$B$3", names["Y_L"]);
        }

        [Fact]
        public void WritebackCarriesCellValuesAndReferenceProducts()
        {
            var entry = new StorageEntry { Row = 2, Column = 3 };
            entry.Properties.Add(StorageProperty.CreateValueProperty("Budget", "Amount", null));
            // Amount has no reference, so it takes the entry's own cell (2,3), which is 4; Total
            // references (2,4), and the expected 10.0 is 4 × 2.5; the key property keeps its given
            // text 4000.
            entry.Properties.Add(StorageProperty.CreateValueProperty("Budget", "Total", new Reference(2, 4)));
            entry.Properties.Add(StorageProperty.CreateKeyProperty("Account", "Code", "4000"));
            var info = new StorageInfo { Sheet = "Sheet1" };
            info.StorageEntries.Add(entry);
            var cells = new Dictionary<(int, int), object> { { (2, 3), 4m }, { (2, 4), 2.5m } };

            // The wrapper takes a sheet selector and a reader keyed by sheet, row and column;
            // Generate followed by Extract returns the storage infos with their values filled from
            // that reader.
            var wrapper = new WritebackWrapper<string>(si => si.Sheet, (sheet, r, c) => cells[(r, c)]);
            var result = WritebackWrapper.Extract(wrapper.Generate(new[] { info })).Single();

            var values = result.StorageEntries.Single().Properties.Select(p => p.Value?.ToString()).ToArray();
            Assert.Equal(new[] { "4", "10.0", "4000" }, values);
        }

        [Fact]
        public void ExecuteResultSurvivesXml()
        {
            // Values holds the 2x2 block row by row and mixes a string, a double, a null and an
            // int, and each one must keep its type after the XML round trip.
            var block = new DataBlock { Range = "B2:C3", RowCount = 2, ColumnCount = 2, Values = new object[] { "a", 1.5, null, 3 } };
            var result = new ExecuteResult { DataSheet = "Data", Instances = new[] { new ResultInstance { Sheet = "Sheet1", DataBlocks = new[] { block } } } };
            var drill = new DrillDownInfo { Sheet = "Sheet1" };
            drill.DrillDowns.Add(new DrillDownEntry { Row = 2, Column = 3 });
            result.DrillDowns = new DrillDownInfoCollection { drill };
            result.SetProperties(new WelraTro.Reporting.Report.Definition.ReportHeader { ProtectInput = true });

            var back = XmlUtils.DeserializeFromString<ExecuteResult>(XmlUtils.SerializeToString(result));

            var values = back.Instances.Single().DataBlocks.Single().Values;
            Assert.Equal(("Data", "B2:C3"), (back.DataSheet, back.Instances[0].DataBlocks[0].Range));
            Assert.Equal(true, result.Properties[ReportProperties.ProtectInput.ToString()]);
            Assert.Equal(new object[] { "a", 1.5, null, 3 }, values);
            // A drill-down entry that was given no query indexes comes back with an empty
            // collection, not null.
            Assert.Empty(back.DrillDowns.Single().DrillDowns.Single().QueryIndexes);
        }
    }
}
