/*
 * Provides the shared fake metadata for these tests and checks the module tree control built from
 * it. Meta builds one Sales module with Customer and Date dimensions, plus a Year parameter, a
 * function, an expression set, a Finance KPI set and a drill-to definition. FakeMetaInfoService
 * indexes that once and returns it for any data source and type filter, along with a fixed two-row
 * lookup. The test checks groups, node texts, image indexes, search, drag data and clearing the
 * search.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Infragistics.Win.UltraWinExplorerBar;
using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using Xunit;

namespace WelraTro.Tests.Controls
{
    /// <summary>
    /// Every GetMetaInfo call returns the same Meta instance, so changes made through it are seen
    /// by later calls on this service.
    /// </summary>
    internal class FakeMetaInfoService : IMetaInfoService
    {
        public MetaInfo Meta = ModuleTreeControlTests.Meta();
        public FakeMetaInfoService() { Meta.BuildIndex(); }
        public MetaInfo GetMetaInfo(string dataSource) => Meta;
        public MetaInfo GetMetaInfo(string dataSource, MetaInfoTypes types) => Meta;
        public Task RefreshMetaInfo(string dataSource, MetaInfoTypes types) => Task.CompletedTask;
        /// <summary>
        /// The attribute name is ignored; every lookup gives the same Code/Name rows.
        /// </summary>
        public DataTable GetLookup(string dimAtt)
        {
            var table = new DataTable();
            table.Columns.Add("Code");
            table.Columns.Add("Name");
            table.Rows.Add("E", "East");
            table.Rows.Add("W", "West");
            return table;
        }
    }

    public class ModuleTreeControlTests
    {
        internal static MetaInfo Meta()
        {
            // Order matters: other tests reach Customer Name as Modules[0].Nodes[0].Nodes[0] and
            // the Year parameter as Parameters[0].
            var customer = new ModuleNode("Customer", "Customer", ModuleInfoType.Dimension);
            customer.Nodes.Add(new ModuleNode("Name", "Customer name", "Customer", ModuleAttributeType.None, ModuleAttributeDataType.Text, ModuleStorageType.None));
            customer.Nodes.Add(new ModuleNode("Region", "Region", "Customer", ModuleStorageType.None));
            var date = new ModuleNode("Date", "Date", ModuleInfoType.Dimension);
            date.Nodes.Add(new ModuleNode("Year", "Year", "Date", ModuleAttributeType.None, ModuleAttributeDataType.DateTime, ModuleStorageType.None));
            var sales = new ModuleNode("Sales", "Sales", ModuleInfoType.Module);
            sales.Nodes.Add(customer);
            sales.Nodes.Add(date);
            var kpis = new KpiSetNodeCollection();
            var set = new KpiSetNode("Finance", "Finance");
            set.Nodes.Add(new KpiNode("Finance.Margin", "Margin"));
            kpis.Add(set);
            return new MetaInfo
            {
                Modules = new ModuleNodeCollection { sales },
                Parameters = new ItemNodeCollection { new ParameterNode("Year", "Year", "Date.Year") },
                Functions = new ItemNodeCollection { new FunctionNode("YTD", "Year to date", "", "YTD()") },
                Expressions = new ExpressionSetNodeCollection { new ExpressionSetNode("Filters", "Filters") },
                Kpis = kpis,
                DrillToDefinitions = new ItemNodeCollection { new DrillToDefinitionNode("Detail") },
            };
        }

        [Fact]
        public void SetMetaBuildsGroupsIconsSearchAndDragData()
        {
            Ui.Run(() =>
            {
                var control = new ModuleTreeControl();
                var form = Ui.Host(control, 300, 600);
                control.SetMeta(Meta());
                var bar = Ui.Find<UltraExplorerBar>(control, "ultraExplorerBar");
                // The module group, keyed by its name, comes first, followed by the fixed groups
                // in this order.
                Assert.Equal(new[] { "Sales", "_FUNCTIONS_", "_EXPRESSIONS_", "_KPI_", "_DRILLTO_", "_PARAMETERS_" }, bar.Groups.Cast<UltraExplorerBarGroup>().Select(g => g.Key));
                var tree = (TreeControl)bar.Groups["Sales"].Container.Controls[0];
                var customer = tree.Nodes[0];
                Assert.Equal(new[] { "Customer name", "Region" }, customer.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The expected image indexes are 1 for the dimension, 2 for Customer name and 4
                // for Region.
                Assert.Equal((1, 2, 4), (customer.ImageIndex, customer.Nodes[0].ImageIndex, customer.Nodes[1].ImageIndex));
                customer.Expand();
                // Expanding the dimension changes its image index from 1 to 0.
                Assert.Equal(0, customer.ImageIndex);
                var kpi = ((TreeControl)bar.Groups["_KPI_"].Container.Controls[0]).Nodes[0];
                Assert.Equal((1, 3), (kpi.ImageIndex, kpi.Nodes[0].ImageIndex));
                Assert.Equal(8, ((TreeControl)bar.Groups["_PARAMETERS_"].Container.Controls[0]).Nodes[0].ImageIndex);
                Ui.Shot(form, "moduletree");

                // The search is expected to ignore case: YEAR matches Year, and the Sales tree,
                // fetched again after the search, shows only the path Date then Year.
                Ui.Find<TextBox>(control, "searchText").Text = "YEAR";
                tree = (TreeControl)bar.Groups["Sales"].Container.Controls[0];
                Assert.Equal(new[] { "Date", "Year" }, tree.AllNodes.Select(n => n.Text));
                Ui.Shot(form, "moduletree-search");

                // An attribute node must give drag data with both ModuleNode and ModuleInfo
                // formats, while a dimension node gives null and so cannot be dragged.
                var data = control.ItemNodeDataObjectResolver.GetDataObject(tree.GetItem(tree.Nodes[0].Nodes[0]));
                Assert.True(data.GetDataPresent("ModuleNode") && data.GetDataPresent("ModuleInfo"));
                Assert.Null(control.ItemNodeDataObjectResolver.GetDataObject(tree.GetItem(tree.Nodes[0])));
                Ui.Find<Button>(control, "btnClear").PerformClick();
                // Clearing the search brings back both dimensions.
                Assert.Equal(2, ((TreeControl)bar.Groups["Sales"].Container.Controls[0]).Nodes.Count);
                form.Close();
            });
        }
    }
}
