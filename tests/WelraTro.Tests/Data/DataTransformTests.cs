/*
 * Checks the toolkit's table transforms on a small sales table: grouping, pivot, join and filter,
 * sorted reading, lite and CSV round trips, and the table, tree and row-lookup builders. Dump
 * flattens a table into "a,b|c,d" so that each expectation is one string. Null and DBNull cells
 * print as empty text, which is how missing values show in the expected strings.
 */
using System.Data;
using System.Linq;
using WelraTro.Toolkit.Data;
using Xunit;

namespace WelraTro.Tests.Data
{
    public class DataTransformTests
    {
        /// <summary>
        /// Holds North 2023 10, South 2023 5 and North 2024 7; North repeats so grouping and pivot
        /// have rows to merge.
        /// </summary>
        static DataTable Sales()
        {
            var t = new DataTable("Sales");
            t.Columns.Add("Region", typeof(string));
            t.Columns.Add("Year", typeof(int));
            t.Columns.Add("Amount", typeof(decimal));
            t.Rows.Add("North", 2023, 10m);
            t.Rows.Add("South", 2023, 5m);
            t.Rows.Add("North", 2024, 7m);
            return t;
        }

        static string Dump(DataTable t)
        {
            return string.Join("|", t.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
        }

        [Fact]
        public void GroupSumsPerKey()
        {
            // North sums 10 + 7 = 17 and South keeps 5. The groups come out in order of first
            // appearance.
            Assert.Equal("North,17|South,5", Dump(new DataTransformer(Sales()).Group(new[] { "Region" }, CollectorType.Sum, "Amount")));
        }

        [Fact]
        public void PivotMakesOneColumnPerGroupValue()
        {
            // Each Year value becomes a column named by its text. South has no 2024 row, so its
            // last cell prints empty.
            var pivot = new DataTransformer(Sales()).Pivot(new[] { "Region" }, "Amount", "Year", null, true);
            Assert.Equal(new[] { "Region", "2023", "2024" }, pivot.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("North,10,7|South,5,", Dump(pivot));
        }

        [Fact]
        public void PivotTakesOnlyRowsOfTheSourceFilter()
        {
            // Only North 2024 7 passes the source filter, so only a 2024 column and one row
            // remain.
            var pivot = new DataTransformer(Sales(), "Year = 2024").Pivot(new[] { "Region" }, "Amount", "Year", null, true);
            Assert.Equal("North,7", Dump(pivot));
        }

        [Fact]
        public void GetTableOrdersByColumnWithNulls()
        {
            var t = Sales();
            t.Rows.Add("East", System.DBNull.Value, 1m);
            // East has a DBNull Year and sorts first. The two 2023 rows keep their table order,
            // North before South.
            Assert.Equal("East,,1|North,2023,10|South,2023,5|North,2024,7", Dump(t.CreateDataReader().GetTable("Year")));
        }

        [Fact]
        public void HyperLinkColumnSurvivesLiteRoundTrip()
        {
            var t = new DataTable("Links");
            // The AttributeType extended property marks the column as a hyperlink.
            // GetHyperLinkCols returning index 0 shows that the mark survives the round trip.
            t.Columns.Add("Link", typeof(string)).ExtendedProperties["AttributeType"] = "HyperLink";
            t.Rows.Add("http://x/a");
            var back = t.ToLiteDataTable().FromLiteDataTable();
            Assert.Equal("http://x/a", Dump(back));
            Assert.Equal(new[] { 0 }, WelraTro.Toolkit.Data.DataTableExtensions.GetHyperLinkCols(back));
        }

        [Fact]
        public void LeftJoinKeepsUnmatchedRowsAndFilterSelects()
        {
            var regions = new DataTable();
            regions.Columns.Add("Region", typeof(string));
            regions.Columns.Add("Manager", typeof(string));
            regions.Rows.Add("North", "Ann");
            // South has no match but stays, with an empty Manager cell. The Manager column is
            // appended after the Sales columns.
            var joined = new DataTransformer(Sales()).Join(regions, JoinType.LeftOuter, "J", new[] { "Region" });
            Assert.Equal("North,2023,10,Ann|South,2023,5,|North,2024,7,Ann", Dump(joined));
            Assert.Equal("North,2024,7,Ann", Dump(new DataTransformer(joined).Filter("Year = 2024", null)));
        }

        public class Item
        {
            public string Code { get; set; }
            public int Qty { get; set; }
        }

        [Fact]
        public void TableBuilderTakesPropertiesAsColumns()
        {
            var builder = new TableBuilder("Items");
            builder.AddObject(new[] { new Item { Code = "a", Qty = 1 }, new Item { Code = "b", Qty = 2 } });
            Assert.Equal("a,1|b,2", Dump(builder.Data));
        }

        [Fact]
        public void TreeBuilderFlattensDepthFirst()
        {
            var t = new DataTable();
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("Parent", typeof(int));
            t.Columns.Add("Name", typeof(string));
            t.Rows.Add(1, null, "root");
            t.Rows.Add(2, 1, "a");
            t.Rows.Add(3, 2, "a1");
            t.Rows.Add(4, 1, "b");
            var tree = new TreeBuilder(t, "Id", "Parent", new[] { "Name" });
            // Starting at level 0 from the root, each output row is level, Id and Name. a1 follows
            // its parent a before b, which makes the order depth first.
            tree.AddNode(0, t.Rows[0]);
            Assert.Equal("0,1,root|1,2,a|2,3,a1|1,4,b", Dump(tree.Tree));
        }

        [Fact]
        public void RowFinderLooksUpByKeyWithinFilter()
        {
            // The finder sees only 2024 rows, so South, which exists only for 2023, is not found.
            var finder = new RowFinder(Sales(), new[] { "Region" }, "Year = 2024");
            Assert.Equal(7m, finder.FindRows("North").Single()["Amount"]);
            Assert.False(finder.HasRow("South"));
        }

        [Fact]
        public void CsvRoundTrip()
        {
            var copy = new DataTable();
            // The header row of the CSV restores the column names, and the values print the same
            // as the source.
            copy.FromCSV(Sales().ToCSV());
            Assert.Equal(new[] { "Region", "Year", "Amount" }, copy.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("North,2023,10|South,2023,5|North,2024,7", Dump(copy));
        }
    }
}
