// Budget write-back: locked without the server's "Budget" licence; the storage classes behind that check store edited cells.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelraTro.ReportDesigner;
using WelraTro.ReportPlayer;
using WelraTro.ReportPlayer.Forms;
using WelraTro.Reporting.Report.Instance;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Res = WelraTro.Framework.Resources;

namespace WelraTro.Tests.ReportDesigner
{
    /// <summary>
    /// Shares the AddInHost and its Excel instance with the other AddIn collection classes, so
    /// these tests run one after another.
    /// </summary>
    [Collection("AddIn")]
    public class BudgetTests
    {
        readonly AddInHost m_host;

        public BudgetTests(AddInHost host)
        {
            m_host = host;
        }

        // Opens its own copy of the sample report for company C02, goes to the run page and presses Run (period 2024-01: accounts from row 5, budget in column D).
        DesignEnvironment RunReport(string name)
        {
            var app = m_host.OpenReport(name, "C02");
            var env = m_host.Run(() => app.CurrentEnvironment);
            // ChangeMode(true) returns a task, which must finish within a minute before the run
            // page is used.
            Assert.True(m_host.Run(() => env.ReportPane.ChangeMode(true)).Wait(60000));
            // No dialog steps are given, so any modal dialog during the run fails the test as
            // unexpected.
            AddInDialogs.Run(m_host, async () =>
            {
                // The Run button's click (its split part opens a menu instead, so the handler is called as a click on the button part would).
                typeof(WelraTro.ReportDesigner.Forms.RunPane).GetMethod("Run_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(env.RunPane, new object[] { null, EventArgs.Empty });
                // Awaiting on the UI thread lets the run proceed between checks; the body's task
                // completes only once IsExecuting is false.
                while (env.RunPane.IsExecuting)
                    await Task.Delay(200);
            });
            // A6 holding 4100 shows that the run has filled the account rows.
            Assert.Equal("4100", m_host.Run(() => Convert.ToString(Cell(6, 1).Value2)));
            return env;
        }

        Excel.Range Cell(int row, int column) => (Excel.Range)((Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"]).Cells[row, column];

        // Stands behind the licence check: gives the environment the budget info a licensed run would have taken, for a run
        // holding one budget cell (account 4100's budget for 2024-01 in D6).
        static void TakeBudgetInfo(DesignEnvironment env)
        {
            // Row 6, column 4 is D6. Its two key properties name the account and the period, and
            // its value property Ledger.Budget starts with no value.
            var entry = new StorageEntry { Row = 6, Column = 4 };
            entry.Properties.Add(StorageProperty.CreateKeyProperty("Account", "Code", "4100"));
            entry.Properties.Add(StorageProperty.CreateKeyProperty("Period", "Code", "2024-01"));
            entry.Properties.Add(StorageProperty.CreateValueProperty("Ledger", "Budget", null));
            var info = new StorageInfo { Sheet = "Report" };
            info.StorageEntries.Add(entry);
            var result = new ExecuteResult { Storages = new StorageInfoCollection(new[] { info }) };
            // _budgetInfo is a private field, so it is set by reflection to a BudgetInfo built
            // from this result and the environment's Excel context.
            typeof(DesignEnvironment).GetField("_budgetInfo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(env, new BudgetInfo(result, (IBudgetContext)env.ExcelContext, false));
        }

        [Fact]
        public void WithoutTheBudgetLicenceARunOffersNoStorageAndTracksNoEdits()
        {
            var env = RunReport("Budget locked.xlsx");
            // This edits the budget cell D6; without the licence, it must leave HasBudgetChanges
            // false.
            m_host.Run(() => Cell(6, 4).Value2 = 3300.0);

            m_host.Run(() =>
            {
                Assert.False(env.HasLicense("Budget"));
                Assert.False(env.BudgetWriteBackEnabled);
                Assert.False(env.HasBudgetChanges);
            });
        }

        [Fact]
        public void EditedBudgetCellIsStoredOnTheServerAndTheResultShown()
        {
            var env = RunReport("Budget store.xlsx");
            m_host.Run(() => TakeBudgetInfo(env));
            // Nothing counts as changed until the cell is edited; after the edit, HasBudgetChanges
            // turns true.
            Assert.False(m_host.Run(() => env.HasBudgetChanges));
            m_host.Run(() => Cell(6, 4).Value2 = 3300.0);
            Assert.True(m_host.Run(() => env.HasBudgetChanges));

            // StoreEntries returns a task, created on the UI thread and awaited here for up to a
            // minute.
            var stored = m_host.Run(() => env.StoreEntries());
            Assert.True(stored.Wait(60000));
            string shown = null;
            AddInDialogs.Run(m_host, () =>
            {
                // ShowStorageResult is private and opens a modal result dialog. The step gathers
                // that dialog's label texts and closes it with OK.
                typeof(WelraTro.ReportDesigner.Forms.RunPane).GetMethod("ShowStorageResult", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(env.RunPane, new object[] { stored.Result });
                return Task.CompletedTask;
            }, result =>
            {
                shown = string.Join("\n", AddInDialogs.All(result).OfType<Label>().Select(l => l.Text));
                AddInDialogs.Find<Button>(result, b => b.Text == "OK").PerformClick();
            });

            var slim = stored.Result.StoreDataResult;
            Assert.True(slim.Success, slim.Message);
            // One entry was sent, updating one row and inserting none. The server's existing fact
            // for company C02, that period and account 4100 must now hold a budget of 3300, and no
            // changes may remain pending.
            Assert.Equal((1, 1, 0), (stored.Result.TotalEntriesCount, slim.UpdateCount, slim.InsertCount));
            Assert.Contains(Res.StoreResultUpdated + ": 1", shown);
            Assert.Equal(3300m, m_host.Server.Store.Facts.Single(f => (string)f["Company"] == "C02" && (string)f["Period"] == "2024-01" && (string)f["Account"] == "4100")["Budget"]);
            Assert.False(m_host.Run(() => env.HasBudgetChanges));
        }

        [Theory]
        [InlineData("&Save", ConfirmBudgetChangesResult.Save)]
        [InlineData("&Discard", ConfirmBudgetChangesResult.Discard)]
        [InlineData("Cancel", ConfirmBudgetChangesResult.Cancel)]
        public void TheBudgetQuestionAnswersWithTheButtonPressed(string button, ConfirmBudgetChangesResult expected)
        {
            var app = m_host.OpenReport("Budget question " + expected + ".xlsx");
            var env = m_host.Run(() => app.CurrentEnvironment);
            // Holds -1 cast to the enum until the dialog body stores the real answer.
            var answer = (ConfirmBudgetChangesResult)(-1);

            // The button is matched on its exact text, so Save and Discard include their &
            // mnemonic marker while Cancel has none.
            AddInDialogs.Run(m_host, () =>
            {
                answer = env.RunPane.ConfirmBudgetChanges();
                return Task.CompletedTask;
            }, ask => AddInDialogs.Find<Button>(ask, b => b.Text == button).PerformClick());

            Assert.Equal(expected, answer);
        }
    }
}
