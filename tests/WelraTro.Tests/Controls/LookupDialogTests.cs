/*
 * Drives the lookup dialog through a live WinForms loop and checks which values, parameter names
 * and drill sources it offers, and what Expression text it returns for each choice. A fake
 * meta-info service and a parameter collection feed a LookupDataManager whose callback answers
 * three kinds of context. Each test builds its dialogs on that manager, runs ShowDialog inside
 * Ui.Run, and works the open form from a step on the UI thread.
 */
using System.Linq;
using System.Windows.Forms;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class LookupDialogTests
    {
        /// <summary>
        /// Builds the manager the dialog asks for data. A string context returns the fake lookup
        /// for that name, and a LookupParameterContext gets a wizard context for that parameter's
        /// module with the given parameters. Any other context gets a drill-to context whose single
        /// filter group carries the condition {DrillSource:Customer.Name}, which the drill-to check
        /// expects back.
        /// </summary>
        internal static LookupDataManager DataManager(FakeMetaInfoService meta, ParameterCollection parameters)
        {
            var groups = new ExpressionInfoGroupCollection();
            var group = new ExpressionInfoGroup("Customer");
            group.Filters.Add(new ExpressionInfo(meta.Meta.GetModuleInfo("Customer.Name")) { Condition = "{DrillSource:Customer.Name}" });
            groups.Add(group);
            return new LookupDataManager(context =>
                context is string name ? meta.GetLookup(name)
                : context is LookupParameterContext p ? new ParameterWizardContext { ModuleInfoProvider = meta.Meta, ModuleInfo = meta.Meta.GetModuleInfo(p.UniqueName), Parameters = parameters }
                : (object)new DrillToContext { ConfigurationContext = new ConfigurationContext { MetaInfoService = meta }, FilterGroups = groups });
        }

        [Fact]
        public void LookupDialogPicksValuesAParameterTokenOrADrillSource()
        {
            // Only Cust has Customer.Name as its source, matching the dialog's lookup context, and
            // the parameters tab lists just Cust; Year, sourced from Date.Year, is left out.
            var parameters = new ParameterCollection { new Parameter("Cust", "Customer") { Source = new ParameterSource("Customer.Name") }, new Parameter("Year", "Year") { Source = new ParameterSource("Date.Year") } };
            // The dialog starts on 'W', so with multi-selection the W row opens checked. In the
            // Standard style the list, parameters and drill-to tabs sit at indexes 0, 1 and 2.
            var dialog = new LookupDialog(DataManager(new FakeMetaInfoService(), parameters), "'W'") { LookupContext = "Customer.Name", MultiSelection = true, DialogStyle = LookupDialogStyles.Standard };
            string list = null, parameter = null;
            Ui.Run(() => dialog.ShowDialog(), form =>
            {
                var rows = Ui.All(form).OfType<ListView>().Single().Items.Cast<ListViewItem>().ToList();
                Assert.Equal(new[] { "E", "W" }, rows.Select(r => r.Text));
                Assert.Equal(new[] { false, true }, rows.Select(r => r.Checked));
                // Checking E as well makes the list expression both quoted values joined by a
                // comma, 'E','W'.
                rows[0].Checked = true;
                list = dialog.Expression;
                Ui.Shot(form, "lookup-list");
                var tabs = Ui.Find<TabControl>(form, "m_tabControl");
                // Expression follows the active tab: picking Cust on the parameters tab turns it
                // into the token {@Cust}.
                tabs.SelectedIndex = 1;
                var names = Ui.Find<ListBox>(tabs.SelectedTab, "m_names");
                Assert.Equal(new[] { "Cust" }, names.Items.Cast<string>());
                names.SelectedIndex = 0;
                parameter = dialog.Expression;
                Ui.Shot(form, "lookup-parameters");
                tabs.SelectedIndex = 2;
                names = Ui.Find<ListBox>(tabs.SelectedTab, "m_names");
                // Index 1 on the drill-to tab is the entry whose expression is the DrillSource
                // condition set in DataManager, and clicking OK keeps it as the final Expression.
                names.SelectedIndex = 1;
                Ui.Shot(form, "lookup-drillto");
                Ui.Click(form, "OK");
            });
            // list and parameter were read while their tabs were active; after OK only the
            // drill-to pick remains in Expression.
            Assert.Equal(("'E','W'", "{@Cust}", "{DrillSource:Customer.Name}"), (list, parameter, dialog.Expression));
        }

        [Fact]
        public void LookupDialogOpensOnAndFillsATabItShows()
        {
            // Cust is the only parameter here, and its source matches the lookup context, so it is
            // the name the parameters-only dialog should list.
            var parameters = new ParameterCollection { new Parameter("Cust", "Customer") { Source = new ParameterSource("Customer.Name") } };
            // A parameter token with only the list tab shown, and only the parameter tab shown.
            var listOnly = new LookupDialog(DataManager(new FakeMetaInfoService(), parameters), "{@Cust}") { LookupContext = "Customer.Name" };
            var parametersOnly = new LookupDialog(DataManager(new FakeMetaInfoService(), parameters), "'W'") { LookupContext = "Customer.Name", DialogStyle = LookupDialogStyles.Parameters };
            // An expression set after the one-argument constructor is the one the dialog opens on.
            var setLater = new LookupDialog(DataManager(new FakeMetaInfoService(), parameters)) { LookupContext = "Customer.Name", MultiSelection = true, Expression = "'W'" };
            // These arrays are filled inside the steps on the UI thread and asserted only after
            // each Ui.Run has returned.
            string[] rows = null, names = null, setLaterChecked = null;
            Ui.Run(() => setLater.ShowDialog(), form =>
            {
                setLaterChecked = Ui.All(form).OfType<ListView>().Single().CheckedItems.Cast<ListViewItem>().Select(r => r.Text).ToArray();
                Ui.Click(form, "OK");
            });
            // Even when opened on a parameter token, the list-only dialog still fills its rows
            // with E and W.
            Ui.Run(() => listOnly.ShowDialog(), form =>
            {
                rows = Ui.All(form).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(r => r.Text).ToArray();
                Ui.Click(form, "OK");
            });
            Ui.Run(() => parametersOnly.ShowDialog(), form =>
            {
                names = Ui.Find<ListBox>(Ui.Find<TabControl>(form, "m_tabControl").SelectedTab, "m_names").Items.Cast<string>().ToArray();
                Ui.Click(form, "OK");
            });
            Assert.Equal(new[] { "E", "W" }, rows);
            Assert.Equal(new[] { "Cust" }, names);
            // The checked W row and the unchanged Expression show that the 'W' set after
            // construction is carried through the dialog and OK.
            Assert.Equal(new[] { "W" }, setLaterChecked);
            Assert.Equal("'W'", setLater.Expression);
        }
    }
}
