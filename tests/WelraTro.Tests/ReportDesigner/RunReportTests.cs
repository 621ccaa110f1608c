/*
 * Drives the report add-in end to end against the test server. A sample workbook is opened, a
 * callback edits its design sheet, and the report pane is switched to run mode. The run pane's Run
 * handler is then invoked once per chosen period, and the rendered cells are compared with sums
 * computed straight from the server's fact store. Private controls and the click handler are
 * reached by reflection. Asynchronous steps are awaited with WaitFor. Drill-downs are started by
 * raising the sheet's right-click event and executing buttons from the cell menus the add-in
 * fills.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;
using WelraTro.Controls.Report;
using WelraTro.ReportDesigner.Forms;
using WelraTro.ReportDesigner;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportPlayer;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace WelraTro.Tests.ReportDesigner
{
    [Collection("AddIn")]
    public class RunReportTests
    {
        readonly AddInHost m_host;

        public RunReportTests(AddInHost host)
        {
            m_host = host;
        }

        /// <summary>
        /// Reads a private instance field by reflection. A wrong name makes GetField return null,
        /// so the call fails with a NullReferenceException instead of yielding a default.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        // Opens its own copy of the sample report, lets design edit its sheet and runs it once per period given.
        DesignEnvironment RunSampleReport(string name, Action<DesignEnvironment, Excel.Worksheet> design, params string[] periods)
        {
            var app = m_host.OpenReport(name, "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            // A null design callback runs the workbook exactly as it was opened.
            if (design != null)
                m_host.Run(() => design(env, (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"]));
            RunPeriods(m_host, env, periods);
            return env;
        }

        // Switches the report pane to run mode and runs it from the run pane once per period given, picked from the list the Period
        // drop-down got from the server's lookup.
        internal static void RunPeriods(AddInHost host, DesignEnvironment env, params string[] periods)
        {
            // ChangeMode returns a task. The wait lasts until the switch has finished and the Run
            // button is enabled, and Result must be true for the switch to count.
            var switched = host.Run(() => env.ReportPane.ChangeMode(true));
            Assert.True(host.WaitFor(() => switched.IsCompleted && Field<Button>(env.RunPane, "_runSplitButton").Enabled));
            Assert.True(switched.Result);
            foreach (var period in periods)
            {
                host.Run(() =>
                {
                    // The single ComboBox under the control named Period is its drop-down. The
                    // period is chosen by item Name, so Single fails if the lookup did not offer
                    // it.
                    var list = WelraTro.Tests.Controls.Ui.All(env.RunPane.Controls.Find("Period", true).First()).OfType<ComboBox>().Single();
                    list.SelectedItem = list.Items.Cast<NameValueItem>().Single(i => i.Name == period);
                    // The handler is called as a button click would call it, with a null sender
                    // and empty event args.
                    typeof(RunPane).GetMethod("Run_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(env.RunPane, new object[] { null, EventArgs.Empty });
                });
                // Checking IsExecuting straight after the click proves the run started. Waiting
                // for it to clear keeps one period's run from overlapping the next.
                Assert.True(host.Run(() => env.RunPane.IsExecuting));
                Assert.True(host.WaitFor(() => !env.RunPane.IsExecuting));
            }
        }

        /// <summary>
        /// Value2 gives the raw cell value, and an empty cell gives null.
        /// </summary>
        static object Cell(Excel.Worksheet sheet, int row, int column) => ((Excel.Range)sheet.Cells[row, column]).Value2;

        [Fact]
        public void RunWritesTheServersSumsIntoTheSheet()
        {
            // The second run restores the first one's sheets before it renders again. Dropped beside the Account row group: Account type
            // and Quantity; below it: Actual amount. A filter takes the Account type parameter, its default the literal a lookup gives.
            var env = RunSampleReport("Run report.xlsx", (design, sheet) =>
            {
                using (DesignTests.ClickWhileOpen<ParameterWizard>("m_next"))
                    ((Excel.Range)sheet.Cells[5, 5]).Formula = "=SOLRODORGet(\"Account\",\"Type\")";
                ((Excel.Range)sheet.Cells[5, 6]).Formula = "=SOLRODORGet(\"Ledger\",\"Quantity\")";
                ((Excel.Range)sheet.Cells[9, 3]).Formula = "=SOLRODORGet(\"Ledger\",\"Amount\")";
                // The parameter created by the wizard gets a default built from the literal
                // "Revenue".
                design.Definition.Parameters["Account type"].Default = RqlHelper.MakeCondition("Revenue");
                // The filter is added to the "Period" group of the sheet item and compares
                // Account.Type with the Account type parameter.
                design.ActiveSheetMapping.LayoutDefinition.Items.SheetItem.SelectionElement.FilterGroups["Period"].Filters
                    .Add(new ExpressionInfo { DimensionName = "Account", Name = "Type", Operator = RqlOperator.Equal, Condition = "{@Account type}" });
            }, "2024-01", "2024-02");

            var accounts = m_host.Server.Store.FindDim("Account").ByKey;
            // The expected rows come from the last period run, 2024-02: C01 facts whose account
            // type is Revenue, grouped per account and ordered by account key, one group per
            // rendered row.
            var expected = m_host.Server.Store.Facts.Where(f => (string)f["Company"] == "C01" && (string)f["Period"] == "2024-02" && (string)accounts[(string)f["Account"]]["Type"] == "Revenue")
                .GroupBy(f => (string)f["Account"]).OrderBy(g => g.Key).ToList();
            m_host.Run(() =>
            {
                var sheet = (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"];
                // The report title is in A1 and the period that was run is in B2.
                Assert.Equal(("Sample Report", "2024-02"), ((string)Cell(sheet, 1, 1), (string)Cell(sheet, 2, 2)));
                for (int i = 0; i < expected.Count; i++)
                {
                    // Account i is rendered at row 5+i: key in column 1, amount in column 3,
                    // budget in column 4, type in column 5 and quantity in column 6.
                    Assert.Equal(expected[i].Key, Convert.ToString(Cell(sheet, 5 + i, 1)));
                    Assert.Equal(expected[i].Sum(f => (decimal)f["Amount"]), Convert.ToDecimal(Cell(sheet, 5 + i, 3)));
                    Assert.Equal(expected[i].Sum(f => (decimal)f["Budget"]), Convert.ToDecimal(Cell(sheet, 5 + i, 4)));
                    Assert.Equal(accounts[expected[i].Key]["Type"], Cell(sheet, 5 + i, 5));
                    Assert.Equal(expected[i].Sum(f => (decimal)f["Quantity"]), Convert.ToDecimal(Cell(sheet, 5 + i, 6)));
                }
                // The row right after the last account must be empty, so no extra rows were
                // rendered.
                Assert.Null(Cell(sheet, 5 + expected.Count, 1));
                // The total written at C9 in the template moves down by one row for each account
                // beyond the first. For example, 3 accounts put it at row 9 + 3 - 1 = 11.
                Assert.Equal(expected.Sum(g => g.Sum(f => (decimal)f["Amount"])), Convert.ToDecimal(Cell(sheet, 9 + expected.Count - 1, 3)));
            });

            // Clicking the design page switches back and brings the template back.
            var tabs = m_host.Run(() => Field<TabControl>(env.ReportPane, "_mainTab"));
            // Index 0 is the design page, and selecting it leaves run mode.
            m_host.Run(() => tabs.SelectedIndex = 0);
            Assert.True(m_host.WaitFor(() => !env.ReportPane.IsRunMode && tabs.SelectedIndex == 0));
            var template = m_host.Run(() => (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"]);
            // After leaving run mode the template's placeholder texts are back in B2 and A5.
            Assert.Equal(("[@Period]", "[Account code]"), m_host.Run(() => ((string)Cell(template, 2, 2), (string)Cell(template, 5, 1))));
        }

        [Fact]
        public void DrillDownOnAResultCellListsItsLedgerRows()
        {
            // A Quantity cell beside the account row group drills to a drill-to of its own.
            RunSampleReport("Drill report.xlsx", (design, sheet) =>
            {
                ((Excel.Range)sheet.Cells[5, 6]).Formula = "=SOLRODORGet(\"Ledger\",\"Quantity\")";
                // Registers a drill-to named "Account detail" that lists Account.Name and
                // Ledger.Amount, with an empty filter group collection.
                design.ModifyDrillTo(null, new DrillToDefinition("Account detail", new AttributeInfoCollection { new AttributeInfo("Account", "Name"), new AttributeInfo("Ledger", "Amount") }, new ExpressionInfoGroupCollection()));
                // The Quantity cell F5 refers to that drill-to by name.
                design.ActiveSheetMapping.LayoutDefinition.Items.FindCell(5, 6).DrillTos.Add(new DrillToItem("Account detail"));
            }, "2024-02");

            // Right-click on the actual amount of account 4000 and pick the drill-down item the add-in puts in the cell menu.
            var sheet = m_host.Run(() =>
            {
                var wb = m_host.App.ActiveWorkbook;
                var report = (Excel.Worksheet)wb.Worksheets["Report"];
                // Raising the right-click event on C5 makes the add-in fill its cell menus for
                // that cell. The first button whose Tag ends in "|Normal|0" is then executed.
                m_host.App.OnSheetBeforeRightClick(report, (Excel.Range)report.Cells[5, 3]);
                var item = Globals.ThisAddIn.CellPopupMenus.SelectMany(m => m.Controls.OfType<CommandBarButton>()).First(b => b.Tag.EndsWith("|Normal|0"));
                item.Execute();
                // The drill-down opens a new sheet and makes it active, and that sheet is
                // returned.
                return (Excel.Worksheet)wb.ActiveSheet;
            });

            // The ledger rows of account 4000 for C01 in 2024-02, kept in store order. The drill
            // sheet must list them in that same order.
            var rows = m_host.Server.Store.Facts.Where(f => (string)f["Company"] == "C01" && (string)f["Period"] == "2024-02" && (string)f["Account"] == "4000").ToList();
            m_host.Run(() =>
            {
                Assert.StartsWith("#", sheet.Name);
                // A1 of the drill sheet names the source row range, header texts are on row 4, and
                // data starts at row 5.
                Assert.Equal("Report!A5:D5", Cell(sheet, 1, 1));
                Assert.Equal("Actual amount", Cell(sheet, 4, 4));
                for (int i = 0; i < rows.Count; i++)
                {
                    Assert.Equal("4000", Convert.ToString(Cell(sheet, 5 + i, 1)));
                    Assert.Equal(rows[i]["Amount"], Convert.ToDecimal(Cell(sheet, 5 + i, 4)));
                }
                Assert.Null(Cell(sheet, 5 + rows.Count, 1));
            });

            var drillTo = m_host.Run(() =>
            {
                var report = (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"];
                // The drill sheet is active at this point, so Report is activated again before the
                // second right-click.
                report.Activate();
                m_host.App.OnSheetBeforeRightClick(report, (Excel.Range)report.Cells[5, 6]);
                // This time the button is picked by the drill-to's caption together with a Tag
                // containing "|Normal|".
                Globals.ThisAddIn.CellPopupMenus.SelectMany(m => m.Controls.OfType<CommandBarButton>()).First(b => b.Caption == "Account detail" && b.Tag.Contains("|Normal|")).Execute();
                return (Excel.Worksheet)m_host.App.ActiveWorkbook.ActiveSheet;
            });
            m_host.Run(() =>
            {
                // The drill-to groups account 4000's ledger rows into one line: its name, and an
                // amount equal to their sum. Nothing follows on row 6.
                Assert.Equal("Product sales", Cell(drillTo, 5, 1));
                Assert.Equal(rows.Sum(r => (decimal)r["Amount"]), Convert.ToDecimal(Cell(drillTo, 5, 2)));
                Assert.Null(Cell(drillTo, 6, 1));
            });
        }
    }
}
