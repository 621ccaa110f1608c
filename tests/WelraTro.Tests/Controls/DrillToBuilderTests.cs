/*
 * Checks that the drill-to builder dialog refuses OK until it has a name and fields. Once they are
 * given, it returns the name, the field and a filter group. The Customer Name attribute from
 * FakeMetaInfoService is packed as drag data and dropped with FiltersPanelTests.Drop, once on the
 * field list and once on the filter panel.
 */
using System.Linq;
using System.Windows.Forms;
using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class DrillToBuilderTests
    {
        [Fact]
        public void DrillToBuilderNeedsANameAndFieldsAndReturnsThemWithItsFilters()
        {
            var meta = new FakeMetaInfoService();
            var data = new ItemNodeDataObjectResolver().GetDataObject(meta.Meta.Modules[0].Nodes[0].Nodes[0]);
            var context = new DrillToContext { ConfigurationContext = new ConfigurationContext { MetaInfoService = meta } };
            var result = DialogResult.None;
            Ui.Run(() => result = new DrillToBuilderDialog(context).ShowDialog(), form =>
            {
                // The first OK, with no name and no fields, must leave the form open.
                Ui.Click(form, "OK");
                Assert.True(form.Visible);
                // The exact type match skips TextBox subclasses, so this picks the plain text box.
                Ui.All(form).OfType<TextBox>().First(t => t.GetType() == typeof(TextBox)).Text = "Detail";
                FiltersPanelTests.Drop(Ui.All(form).OfType<ListBox>().Single(), data);
                FiltersPanelTests.Drop(Ui.Find<Control>(form, "m_contentPanel"), data);
                Application.DoEvents();
                Assert.NotEmpty(Ui.All(form).OfType<TreeControl>().Single().Nodes);
                Ui.Shot(form, "drillto-builder");
                Ui.Click(form, "OK");
            }, Ui.Answer("OK"));
            Assert.Equal(DialogResult.OK, result);
            // The field keeps its unique name Customer.Name, and the filter group takes the name
            // of the attribute's dimension, Customer.
            Assert.Equal(("Detail", "Customer.Name", "Customer"), (context.Name, context.Fields.Single().UniqueName, context.FilterGroups.Single().Name));
        }
    }
}
