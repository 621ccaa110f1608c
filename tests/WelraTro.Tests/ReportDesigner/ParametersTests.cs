// Parameters pane: a dropped attribute becomes a report parameter through the parameter wizard, and the run pane offers its lookup values (drop-down and lookup dialog).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WelraTro.Controls;
using WelraTro.Controls.Report;
using WelraTro.ReportDesigner;
using WelraTro.ReportDesigner.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Reporting.Report.Definition;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace WelraTro.Tests.ReportDesigner
{
    /// <summary>
    /// Shares the AddInHost fixture with the other classes in the AddIn collection. xUnit does not
    /// run these in parallel.
    /// </summary>
    [Collection("AddIn")]
    public class ParametersTests
    {
        /// <summary>
        /// The host runs delegates on the add-in's UI thread and opens reports. It is shared by all
        /// tests, so each test opens its own workbook.
        /// </summary>
        readonly AddInHost m_host;

        public ParametersTests(AddInHost host)
        {
            m_host = host;
        }

        /// <summary>
        /// Searches all descendants and takes the first match. It throws if none is found.
        /// </summary>
        static Control Find(Control parent, string name) => parent.Controls.Find(name, true).First();

        static void Click(Form form, string text) => WelraTro.Tests.Controls.Ui.Click(form, text);

        /// <summary>
        /// The server's distinct account codes in sorted order. This is the list the run pane and
        /// the lookup dialog are expected to show.
        /// </summary>
        List<string> Accounts => m_host.Server.Store.Facts.Select(f => (string)f["Account"]).Distinct().OrderBy(a => a).ToList();

        // Drops Account code on the parameters pane and walks the wizard (choosing the given type panel, or keeping the wizard's own), then switches to run mode.
        (Parameter, Control) AddAccountParameterAndSwitchToRun(ReportDesignerApplication app, string typePanel)
        {
            // Taken before the switch so the same environment is used to wait for the run pane.
            var env = m_host.Run(() => app.CurrentEnvironment);
            var parameter = AddAccountParameter(app, typePanel);
            var switched = m_host.Run(() => env.ReportPane.ChangeMode(true));
            // The mode change is complete only once its result reports completion and the run pane
            // holds a control named after the parameter.
            Assert.True(m_host.WaitFor(() => switched.IsCompleted && env.RunPane.Controls.Find(parameter.Name, true).Any()));
            return (parameter, m_host.Run(() => Find(env.RunPane, parameter.Name)));
        }

        Parameter AddAccountParameter(ReportDesignerApplication app, string typePanel)
        {
            var env = m_host.Run(() => app.CurrentEnvironment);
            // The drag payload is the module info of the Account.Code attribute.
            var info = m_host.Run(() => env.GetMeta().GetModuleInfo(new AttributeInfo("Account", "Code").UniqueName));
            m_host.Run(() =>
            {
                // A Windows Forms timer ticks on the UI thread, so it can answer the wizard while
                // the drop handler is still running. It polls every 300 ms until the wizard is
                // open.
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    var wizard = Application.OpenForms.OfType<ParameterWizard>().FirstOrDefault();
                    if (wizard == null)
                        return;
                    // Disposed before the clicks so no later tick can drive another wizard.
                    timer.Dispose();
                    // The first Next leaves the opening page. A given type panel is selected on
                    // the next page, and a null keeps the wizard's own type choice.
                    Click(wizard, "Next >");
                    if (typePanel != null)
                        ((GradientPanel)Find(wizard, typePanel)).Selected = true;
                    Click(wizard, "Next >");
                    Click(wizard, "Finish");
                };
                timer.Start();
                var data = new DataObject("ModuleInfo", info);
                // Calls the pane's private drop handler by reflection, with a null sender and a
                // copy drop carrying the payload under "ModuleInfo". The timer is already polling
                // when the wizard appears.
                typeof(DropPane).GetMethod("DropPanel_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(app.ParametersPane, new object[] { null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            });

            // The wizard's parameter is taken as the last one in the definition.
            return m_host.Run(() => env.Definition.Parameters.Last());
        }

        [Fact]
        public void DroppedAccountBecomesADropDownParameterListingTheAccountsInTheRunPane()
        {
            var app = m_host.OpenReport("Parameters report.xlsx", "C01");
            var (parameter, control) = AddAccountParameterAndSwitchToRun(app, "_typeDropDown");

            // The wizard must create a drop-down parameter whose source attribute belongs to the
            // Account dimension.
            Assert.Equal((ParameterType.DropDown, "Account"), (parameter.ParameterType, AttributeInfo.Parse(parameter.Source.Attribute, false).DimensionName));
            Assert.Equal(2, m_host.Run(() => app.CurrentEnvironment.Definition.Parameters.Count));
            // In run mode the new parameter lists the server's accounts.
            Assert.Equal(Accounts, m_host.Run(() => WelraTro.Tests.Controls.Ui.All(control).OfType<ComboBox>().Single().Items.Cast<NameValueItem>().Select(i => (string)i.Value).OrderBy(a => a).ToList()));
        }

        [Fact]
        public void ARunAfterAUsedParameterIsDeletedFromAllListsEveryAccount()
        {
            // Deleting the dropped parameter with Yes empties its sheet filter's IN list, which selects every account again.
            var app = m_host.OpenReport("Parameter delete.xlsx", "C01");
            // A null panel keeps the wizard's default type.
            var parameter = AddAccountParameter(app, null);
            // The Delete button's confirmation dialog is answered Yes.
            AddInDialogs.Run(m_host, () =>
            {
                AddInDialogs.Click(((FilterControl)Find(app.ParametersPane, parameter.Name)).DeleteButton);
                return System.Threading.Tasks.Task.CompletedTask;
            }, dialog => Click(dialog, "Yes"));
            var env = m_host.Run(() => app.CurrentEnvironment);
            // The parameter is gone from the definition.
            Assert.False(m_host.Run(() => env.Definition.Parameters.Contains(parameter.Name)));

            RunReportTests.RunPeriods(m_host, env, "2024-03");
            var sheet = m_host.Run(() => (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"]);
            // Reads column A from row 5 for one row more than there are accounts. With three
            // accounts, rows 5 to 8 are read: 5 to 7 must hold the accounts in order and row 8
            // must be empty, matching the appended null.
            Assert.Equal(Accounts.Concat(new string[] { null }), m_host.Run(() => Enumerable.Range(5, Accounts.Count + 1).Select(r => ((Excel.Range)sheet.Cells[r, 1]).Value2?.ToString()).ToList()));
        }

        [Fact]
        public void AParameterAddedAgainUnderTheSameNameFiltersOnItsStoredName()
        {
            var app = m_host.OpenReport("Parameter twice.xlsx", "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            // Adds a LookupEdit parameter for Account.Code twice under the same requested name,
            // collecting the name each one ends up with.
            var names = m_host.Run(() => Enumerable.Range(0, 2).Select(i =>
            {
                var parameter = new Parameter("AccountCode", "Account", typeof(string), ParameterType.LookupEdit);
                parameter.Source.Attribute = new AttributeInfo("Account", "Code").UniqueName;
                env.AddParameter(parameter, true, true);
                return parameter.Name;
            }).ToList());

            // The second parameter is stored under a different name from the first.
            Assert.NotEqual(names[0], names[1]);
            var filters = m_host.Run(() => env.ActiveSheetMapping.LayoutDefinition.Items.SheetItem.SelectionElement.FilterGroups);
            // Each stored name is used by exactly one filter of the active sheet's selection.
            Assert.All(names, name => Assert.Single(m_host.Run(() => filters.FindParameterUse(name))));
        }

        [Fact]
        public void ReportInfoLeavesOutTheSavedValueOfAParameterThatKeepsNoHistory()
        {
            var app = m_host.OpenReport("Parameter history.xlsx", "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            var name = m_host.Run(() =>
            {
                // KeepHistory is false, so a saved value must not be offered back.
                var parameter = new Parameter("AccountCode", "Account", typeof(string), ParameterType.LookupEdit) { KeepHistory = false };
                parameter.Source.Attribute = new AttributeInfo("Account", "Code").UniqueName;
                env.AddParameter(parameter, true, true);
                var values = new ParameterValueCollection();
                values.Add(parameter.Name, "4100");
                // Saves 4100 as the history value for this user and report, keyed by the workbook
                // name without extension.
                env.ReportingApp.HistorySettings.ParametersHistory.SetHistory(env.ReportingApp.User, env.ReportId, System.IO.Path.GetFileNameWithoutExtension(env.ExcelContext.WorkbookName), values);
                return parameter.Name;
            });

            string value = null;
            // The callback records the parameter's value, or "error" plus the error text. Wait
            // gives up after 60 seconds and then returns false.
            Assert.True(m_host.Run(() => env.GetReportInfoAsync(r => value = r.Success ? Convert.ToString(r.Result.ParameterValues[name]) : "error " + r.Error, true)).Wait(60000));
            // The value must be set, must not be the saved 4100, and must not be an error. It
            // doubles as the failure message.
            Assert.True(value != null && value != "4100" && !value.StartsWith("error"), value);
        }

        [Fact]
        public void RunPageLookupListsTheServersAccountsAndFillsThePickedOne()
        {
            var app = m_host.OpenReport("Parameter lookup.xlsx", "C01");
            // With the wizard's own type choice the parameter becomes a LookupEdit.
            var (parameter, control) = AddAccountParameterAndSwitchToRun(app, null);
            Assert.Equal(ParameterType.LookupEdit, parameter.ParameterType);

            List<string> listed = null;
            AddInDialogs.Run(m_host, () =>
            {
                // The control's only button opens the lookup dialog.
                AddInDialogs.All(control).OfType<Button>().Single().PerformClick();
                return System.Threading.Tasks.Task.CompletedTask;
            }, dialog =>
            {
                var rows = AddInDialogs.All(dialog).OfType<ListView>().Single().Items.Cast<ListViewItem>().ToList();
                listed = rows.Select(r => r.Text).ToList();
                // Only the last row is left checked before OK.
                rows.ForEach(r => r.Checked = r.Index == rows.Count - 1);
                Click(dialog, "OK");
            });

            // The dialog lists the accounts in the same sorted order as the server list.
            Assert.Equal(Accounts, listed);
            // The text box receives the picked account in single quotes.
            Assert.Equal("'" + Accounts.Last() + "'", m_host.Run(() => WelraTro.Tests.Controls.Ui.All(control).OfType<TextBox>().Single().Text));
        }
    }
}
