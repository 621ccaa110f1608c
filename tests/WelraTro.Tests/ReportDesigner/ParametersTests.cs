// Parameters pane: a dropped attribute becomes a report parameter through the parameter wizard, and the run pane offers its lookup values.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WelraTro.Controls;
using WelraTro.Controls.Report;
using WelraTro.ReportDesigner.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Reporting.Report.Definition;
using Xunit;

namespace WelraTro.Tests.ReportDesigner
{
    [Collection("AddIn")]
    public class ParametersTests
    {
        readonly AddInHost m_host;

        public ParametersTests(AddInHost host)
        {
            m_host = host;
        }

        static Control Find(Control parent, string name) => parent.Controls.Find(name, true).First();

        static void Click(Form form, string text) => WelraTro.Tests.Controls.Ui.Click(form, text);

        [Fact]
        public void DroppedAccountBecomesADropDownParameterListingTheAccountsInTheRunPane()
        {
            var app = m_host.OpenReport("Parameters report.xlsx", "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            var info = m_host.Run(() => env.GetMeta().GetModuleInfo(new AttributeInfo("Account", "Code").UniqueName));

            // Drop Account code on the parameters pane and walk the wizard: drop-down list, then finish.
            m_host.Run(() =>
            {
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    var wizard = Application.OpenForms.OfType<ParameterWizard>().FirstOrDefault();
                    if (wizard == null)
                        return;
                    timer.Dispose();
                    Click(wizard, "Next >");
                    ((GradientPanel)Find(wizard, "_typeDropDown")).Selected = true;
                    Click(wizard, "Next >");
                    Click(wizard, "Finish");
                };
                timer.Start();
                var data = new DataObject("ModuleInfo", info);
                typeof(DropPane).GetMethod("DropPanel_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(app.ParametersPane, new object[] { null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
            });

            var parameter = m_host.Run(() => env.Definition.Parameters.Last());
            Assert.Equal((ParameterType.DropDown, "Account"), (parameter.ParameterType, AttributeInfo.Parse(parameter.Source.Attribute, false).DimensionName));
            Assert.Equal(2, m_host.Run(() => env.Definition.Parameters.Count));

            // In run mode the new parameter lists the server's accounts.
            var switched = m_host.Run(() => env.ReportPane.ChangeMode(true));
            Assert.True(m_host.WaitFor(() => switched.IsCompleted && env.RunPane.Controls.Find(parameter.Name, true).Any()));
            var accounts = m_host.Server.Store.Facts.Select(f => (string)f["Account"]).Distinct().OrderBy(a => a).ToList();
            Assert.Equal(accounts, m_host.Run(() => WelraTro.Tests.Controls.Ui.All(Find(env.RunPane, parameter.Name)).OfType<ComboBox>().Single().Items.Cast<NameValueItem>().Select(i => (string)i.Value).OrderBy(a => a).ToList()));
        }
    }
}
