// Designing a report in the add-in: tree drops into cells, the definition built from them, and copying a sheet's definition.
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using WelraTro.Controls;
using WelraTro.Controls.Report;
using WelraTro.ReportDesigner;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace WelraTro.Tests.ReportDesigner
{
    /// <summary>
    /// Tests in the "AddIn" collection run one at a time rather than in parallel with each other,
    /// and each receives the shared AddInHost through its constructor.
    /// </summary>
    [Collection("AddIn")]
    public class DesignTests
    {
        /// <summary>
        /// Host shared by the whole collection; each test opens its own workbook through it, so
        /// tests don't see each other's sheets.
        /// </summary>
        readonly AddInHost m_host;

        public DesignTests(AddInHost host)
        {
            m_host = host;
        }

        // Clicks the named button of every open dialog of type T while the UI thread waits in that dialog's modal loop.
        internal static Timer ClickWhileOpen<T>(string button) where T : Form
        {
            // A Windows Forms timer raises Tick through the message loop, so its ticks keep firing
            // while a modal dialog's loop pumps messages, every 300 ms.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot first, because a click can close the form and change
                // OpenForms during the loop. A form without a Button of that name is skipped by
                // the null-conditional call.
                foreach (var form in Application.OpenForms.OfType<T>().ToList())
                    (form.Controls.Find(button, true).FirstOrDefault() as Button)?.PerformClick();
            };
            // The timer ticks until it is disposed, so callers wrap it in using around the one
            // statement that opens the dialog. If no dialog opens, the ticks find nothing and do
            // nothing.
            timer.Start();
            return timer;
        }

        [Fact]
        public void AttributeDroppedFromTheMetaTreeIsMappedAndBuiltIntoTheDefinition()
        {
            var app = m_host.OpenReport("Design drop.xlsx", "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            // Stays null until the SheetSelectionChange handler below records the item that the
            // selection moved to.
            DefinitionItem selected = null;
            m_host.Run(() =>
            {
                var sheet = (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"];
                sheet.Activate();
                // The text the meta tree hands to Excel when its Account type node is dragged; Excel writes it into the cell it is dropped on.
                var node = env.GetMeta().Modules.FindNode(new AttributeInfo("Account", "Type").UniqueName);
                var text = (string)new ItemNodeDataObjectResolver().GetDataObject(node).GetData(DataFormats.Text);
                // Subscribed before the drop so that the selection the drop causes is caught.
                env.SheetSelectionChange += (s, e) => selected = e.Item;
                // Account has a tree, so the drop asks for the new parameter in the wizard: take its proposals.
                using (ClickWhileOpen<ParameterWizard>("m_next"))
                    ((Excel.Range)sheet.Cells[5, 5]).Formula = text;

                // Formula keeps the function call that was written, while Value2 holds the text
                // the add-in shows for it.
                Assert.Equal("=SOLRODORGet(\"Account\",\"Type\")", ((Excel.Range)sheet.Cells[5, 5]).Formula);
                Assert.Equal("[Account type]", ((Excel.Range)sheet.Cells[5, 5]).Value2);
                Assert.Equal(5, selected?.Row);
                // The layout editor follows the selection onto the new cell.
                Assert.Equal("Cell E5", app.LayoutPane.Controls.Find("_groupLabel", true).Single().Text);
                // BuildDefinition turns the sheet's mapped cells into env.Definition. Single then
                // fails unless there is exactly one Excel mapping with exactly one mapping.
                Assert.True(env.BuildDefinition());
                var items = env.Definition.Excel.Single().Mappings.Single().LayoutDefinition.Items;
                var cell = items.FindCell(5, 5);
                // The dropped attribute is both the cell's only column and one of the columns of
                // the row item at row 5.
                Assert.Equal("Account.Type", cell.SelectionElement.Columns.Single().UniqueName);
                Assert.Contains(items.FindRow(5).SelectionElement.Columns, c => c.UniqueName == "Account.Type");
                // The parameter the wizard proposed takes its values from the same attribute.
                Assert.Equal("Account.Type", env.Definition.Parameters["Account type"].Source.Attribute);
            });
        }

        [Fact]
        public void DefinitionCopiedFromTheSheetTabMenuIsPastedAsANewSheet()
        {
            var app = m_host.OpenReport("Design copy.xlsx", "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            m_host.Run(() =>
            {
                var wb = m_host.App.ActiveWorkbook;
                ((Excel.Worksheet)wb.Worksheets["Report"]).Activate();
                // The sheet tab menu's buttons are read once and picked by Tag. Single fails if a
                // tag is missing or repeated.
                var menu = Globals.ThisAddIn.SheetPopupMenu.Controls.Cast<CommandBarButton>().ToList();
                menu.Single(c => c.Tag == "CopyDefinition").Execute();
                // Worksheets.Add makes the new sheet the active one, so the paste that follows
                // acts while it is active.
                var target = (Excel.Worksheet)wb.Worksheets.Add();
                menu.Single(c => c.Tag == "PasteDefinition").Execute();

                var pasted = (Excel.Worksheet)wb.ActiveSheet;
                Assert.NotEqual("Report", pasted.Name);
                Assert.Equal("=SOLRODORGet(\"Account\",\"Code\")", ((Excel.Range)pasted.Cells[5, 1]).Formula);
                var items = env.SheetMappings[pasted].LayoutDefinition.Items;
                // The pasted row item keeps the source's four columns in the same order.
                Assert.Equal(new[] { "Account.Code", "Account.Name", "Ledger.Amount", "Ledger.Budget" }, items.FindRow(5).SelectionElement.Columns.Select(c => c.UniqueName));
                Assert.Equal("{@Period}", items.SheetItem.SelectionElement.FilterGroups["Period"].Filters.Single().Condition);
                Assert.True(env.BuildDefinition());
                // OrderBy(n => n != "Report") sorts false before true, which puts "Report" first
                // whatever order the mappings are stored in. For example, the stored order
                // [Sheet2, Report] becomes [Report, Sheet2].
                Assert.Equal(new[] { "Report", pasted.Name }, env.Definition.Excel.Select(m => m.Sheet).OrderBy(n => n != "Report"));
            });
        }

        [Fact]
        public void RestoreDropsACellItemWhoseFormulaWasCleared()
        {
            var app = m_host.OpenReport("Design restore.xlsx", "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            m_host.Run(() =>
            {
                var sheet = (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"];
                sheet.Activate();
                ((Excel.Range)sheet.Cells[7, 5]).Formula = "=SOLRODORGet(\"Ledger\",\"Quantity\")";
                ((Excel.Range)sheet.Cells[8, 5]).Formula = "=SOLRODORGet(\"Ledger\",\"Amount\")";
                // Both cells are mapped into the definition before one of them is cleared.
                Assert.True(env.BuildDefinition());
                // Cleared while the add-in hears no events, as when the workbook is edited elsewhere.
                m_host.App.EnableEvents = false;
                ((Excel.Range)sheet.Cells[7, 5]).Formula = string.Empty;
                // Events are switched back on so that the rest of the test goes through the add-in
                // as usual.
                m_host.App.EnableEvents = true;

                // Restoring rereads the sheet: the item for the cleared cell E7 is gone, while E8
                // and the row item at row 5 are kept.
                Assert.True(env.RestoreDefinition(false));
                var items = env.SheetMappings[sheet].LayoutDefinition.Items;
                Assert.Null(items.FindCell(7, 5));
                Assert.Equal("Ledger.Amount", items.FindCell(8, 5).SelectionElement.Columns.Single().UniqueName);
                Assert.NotNull(items.FindRow(5));
            });
        }
    }
}
