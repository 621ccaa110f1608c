/*
 * Tests the filters panel, which turns dropped metadata nodes into filter rows grouped by
 * dimension. The file also provides the Drop helper that the drill-to test uses. Drop calls the
 * protected OnDragDrop directly, so the control's drop handling runs without a real mouse drag.
 * The tests check grouping, parameter tokens used as conditions, row edits reaching the filter
 * objects, group removal and the In operator for a parameter filter.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class FiltersPanelTests
    {
        /// <summary>
        /// OnDragDrop is protected, so it is reached by reflection. The DragEventArgs has zero key
        /// state and coordinates, and Copy as both the allowed and the chosen effect.
        /// </summary>
        internal static void Drop(Control target, IDataObject data)
        {
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
        }

        [Fact]
        public void DroppedAttributeAndParameterBecomeFilterRowsThatEditTheirConditions()
        {
            var meta = new FakeMetaInfoService();
            var name = (ModuleNode)meta.Meta.Modules[0].Nodes[0].Nodes[0];
            Ui.Run(() =>
            {
                var panel = new FiltersPanel { Context = new ConfigurationContext { MetaInfoService = meta } };
                int changes = 0;
                // Counts FiltersChanged raises for the check that each edit below signals a
                // change.
                panel.FiltersChanged += (s, e) => changes++;
                var form = Ui.Host(panel, 520, 300);
                var content = Ui.Find<Control>(panel, "m_contentPanel");
                Drop(content, new ItemNodeDataObjectResolver().GetDataObject(name));
                Drop(content, new ItemNodeDataObjectResolver().GetDataObject(meta.Meta.Parameters[0]));
                Application.DoEvents();
                // One group per dimension: Customer for the Name attribute, and Date for the Year
                // parameter, whose source is Date.Year.
                Assert.Equal(new[] { "Customer", "Date" }, panel.FilterGroups.Select(g => g.Name));
                // A dropped parameter becomes a filter whose condition is the Year parameter
                // token.
                Assert.Equal(ExpressionTokens.GetParameterToken("Year", false), panel.FilterGroups[1].Filters.Single().Condition);

                var row = Ui.All(content).OfType<FilterExpressionControl>().First();
                row.Filter.Text = "'East'";
                Ui.Find<ComboBox>(row, "OperatorDropDown").SelectedIndex = 1;
                // The button is found only as a Control, so PerformClick is looked up by
                // reflection on its runtime type.
                Ui.Find<Control>(row, "StartParenthesisButton").GetType().GetMethod("PerformClick").Invoke(Ui.Find<Control>(row, "StartParenthesisButton"), null);
                var filter = panel.FilterGroups[0].Filters.Single();
                Assert.Equal(("'East'", RqlOperator.NotEqual, RqlParenthesis.Left), (filter.Condition, filter.Operator, filter.Parenthesis));
                // The three row edits (text, operator, parenthesis) must each signal a change, and
                // the drops may add more, hence at least three.
                Assert.True(changes >= 3);
                Ui.Shot(form, "filters");
                // The last row is the Year parameter's; deleting it must also remove the now empty
                // Date group.
                Ui.All(content).OfType<FilterExpressionControl>().Last().DeleteButton.PerformClick();
                Assert.Equal(new[] { "Customer" }, panel.FilterGroups.Select(g => g.Name));
                form.Close();
            });
        }

        [Fact]
        public void ParameterFilterMadeForAParameterShowsItsInOperator()
        {
            Ui.Run(() =>
            {
                var panel = new FiltersPanel { Context = new ConfigurationContext { MetaInfoService = new FakeMetaInfoService() } };
                // The filter the add-in makes when a parameter is dropped on the parameters editor.
                panel.FilterGroups.Add("Date", new AttributeInfo("Date", "Year"), ExpressionTokens.GetParameterToken("Year", false));
                var form = Ui.Host(panel, 520, 300);
                // Populate builds the rows from FilterGroups, which was filled directly rather
                // than by a drop.
                panel.Populate();
                Application.DoEvents();
                var row = Ui.All(panel).OfType<FilterExpressionControl>().Single();
                // A filter whose condition is a parameter token is expected to show In as its
                // operator.
                Assert.Equal(RqlOperator.In, Ui.Find<ComboBox>(row, "OperatorDropDown").SelectedValue);
                form.Close();
            });
        }
    }
}
