// Expression sets, KPI sets and drill-to definitions managed from the design pane's meta tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using Xunit;
using Res = WelraTro.Framework.Resources;
using Excel = Microsoft.Office.Interop.Excel;

namespace WelraTro.Tests.ReportDesigner
{
    // Starts an action on the add-in's UI thread and answers the modal dialogs it opens (also after an await), in turn, from a timer there.
    internal static class AddInDialogs
    {
        /// <summary>
        /// Creates the timer and starts body on the UI thread, then waits on the test thread for up
        /// to 90 seconds. The wait ends when an error occurs, or when body's task has completed and
        /// every step has been used. A step that throws, a dialog with no step left or a faulted
        /// task is rethrown wrapped as "ui failed". Too few dialogs fail the final assertion, which
        /// reports how many were answered.
        /// </summary>
        public static void Run(AddInHost host, Func<Task> body, params Action<Form>[] steps)
        {
            // These are shared between the UI thread callbacks and the waiting test thread: the
            // first error kept, the task returned by body, and the index of the next step.
            Exception error = null;
            Task task = null;
            int next = 0;
            var timer = host.Run(() =>
            {
                var seen = new Dictionary<Form, DateTime>();
                var t = new System.Windows.Forms.Timer { Interval = 200 };
                t.Tick += (s, e) =>
                {
                    // The last open form that is modal and visible is the topmost dialog. When a
                    // step's click opens another dialog, that nested dialog is answered while the
                    // outer step is still running.
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (form == null) return;
                    // A dialog is first only noted, with a time 500 ms ahead, and is answered at
                    // the first tick after that time. Setting MaxValue then keeps it from being
                    // answered twice while its step runs.
                    if (!seen.ContainsKey(form)) seen[form] = DateTime.Now.AddMilliseconds(500);
                    if (seen[form] > DateTime.Now) return;
                    seen[form] = DateTime.MaxValue;
                    // Dialogs beyond the steps given get no step, but they still advance next.
                    var step = next < steps.Length ? steps[next] : null;
                    next++;
                    // BeginInvoke queues the step to run after the tick handler has returned.
                    form.BeginInvoke((Action)(() =>
                    {
                        // A missing step throws with the texts of all the dialog's controls. Any
                        // failure is kept as the first error, and the dialog is closed so its
                        // modal loop ends.
                        try { (step ?? (f => throw new InvalidOperationException("unexpected dialog: " + string.Join("|", All(f).Select(c => c.Text)))))(form); }
                        catch (Exception ex) { error = error ?? ex; form.Close(); }
                    }));
                };
                t.Start();
                var starter = new Control();
                starter.CreateControl();
                // Starting body through BeginInvoke on a fresh control lets this Invoke return the
                // timer at once. Called directly, the Invoke would not return while body waits in
                // a modal dialog.
                starter.BeginInvoke((Action)(() =>
                {
                    // A synchronous throw is recorded and the task is set as completed, so the
                    // wait below can end.
                    try { task = body(); }
                    catch (Exception ex) { error = error ?? ex; task = Task.CompletedTask; }
                }));
                return t;
            });
            // With no steps, the wait ends as soon as the task completes.
            var done = host.WaitFor(() => error != null || task != null && task.IsCompleted && next >= steps.Length, 90);
            host.Run(timer.Dispose);
            if (error != null || task?.Exception != null)
                throw new Exception("ui failed", error ?? task.Exception);
            Assert.True(done, "dialogs not all answered: " + next + " of " + steps.Length);
        }

        /// <summary>
        /// Depth-first: each control comes before its children, at any depth.
        /// </summary>
        public static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// First throws if no control of type T matches.
        /// </summary>
        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control => All(parent).OfType<T>().First(match);

        /// <summary>
        /// OnClick is protected, so it is invoked by reflection; this raises Click on controls that
        /// are not buttons.
        /// </summary>
        public static void Click(Control control) => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        // Clicks the enabled button of that name, as the user would once the form allows it.
        public static void Press(Form form, string name)
        {
            var button = Find<Button>(form, b => b.Name == name);
            // PerformClick raises no Click on a disabled button, so the button is enabled first.
            button.Enabled = true;
            button.PerformClick();
        }

        // Adds an entry with the editor's own Add button, names it as typed in its label and returns the entry.
        public static ItemNode AddItem(Form editor, string label)
        {
            var tree = Find<WelraTro.Controls.TreeControl>(editor, t => t.Name == "m_treeControl");
            ((ToolStripButton)Find<ToolStrip>(editor, t => t.Name == "treeToolBar").Items["m_nodeAdd"]).PerformClick();
            // The new entry is taken to be the last root node of the editor's tree.
            var node = tree.Nodes.Cast<TreeNode>().Last();
            // EndEdit(true) cancels an open label edit so it can't replace the label set next.
            if (node.IsEditing)
                node.EndEdit(true);
            node.Text = label;
            var item = tree.GetItem(node);
            item.DisplayName = label;
            return item;
        }

        /// <summary>
        /// Returns the texts of every node, at any depth, of every tree view under parent.
        /// </summary>
        public static IEnumerable<string> TreeTexts(Control parent) => All(parent).OfType<TreeView>().SelectMany(t => Nodes(t.Nodes)).Select(n => n.Text);

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        /// <summary>
        /// Returns the first node with exactly that text, or null when no node has it.
        /// </summary>
        public static TreeNode TreeNode(Control parent, string text) => All(parent).OfType<TreeView>().SelectMany(t => Nodes(t.Nodes)).FirstOrDefault(n => n.Text == text);
    }

    [Collection("AddIn")]
    public class DesignSetsTests
    {
        readonly AddInHost m_host;

        public DesignSetsTests(AddInHost host)
        {
            m_host = host;
        }

        /// <summary>
        /// Clicks the link control with that text in the pane; returning a completed task lets it
        /// serve as the body of AddInDialogs.Run.
        /// </summary>
        static Task Link(Control pane, string text)
        {
            AddInDialogs.Click(AddInDialogs.Find<Control>(pane, c => c is WelraTro.Controls.LinkControl && c.Text == text));
            return Task.CompletedTask;
        }

        [Fact]
        public void ExpressionAndKpiSetsMadeInTheDesignPaneAreStoredOnTheServerAndShownInTheMetaTree()
        {
            var app = m_host.OpenReport("Design sets.xlsx");
            var env = m_host.Run(() => app.CurrentEnvironment);

            // Two dialogs are answered in turn: the set manager, whose new button opens the editor
            // as the second step. Once the editor has been answered, the manager must list the new
            // set under its display name before it is closed.
            AddInDialogs.Run(m_host, () => Link(env.DesignPane, Res.ManageExpressions), sets =>
            {
                ((ToolStripButton)AddInDialogs.Find<ToolStrip>(sets, t => t.Name == "toolBar").Items["m_new"]).PerformClick();
                Assert.Equal("Top accounts", AddInDialogs.Find<ListView>(sets, l => l.Name == "m_list").Items.Cast<ListViewItem>().Single().Text);
                sets.Close();
            }, editor =>
            {
                var expression = (ExpressionNode)AddInDialogs.AddItem(editor, "Revenue");
                var group = new ExpressionInfoGroup("Revenue");
                // The Revenue entry gets one filter group holding Account.Type = Revenue, which is
                // checked in the server's stored set at the end.
                group.Filters.Add(new ExpressionInfo(new AttributeInfo("Account", "Type")) { Operator = RqlOperator.Equal, Condition = "Revenue" });
                expression.FilterGroups.Add(group);
                AddInDialogs.Find<TextBox>(editor, t => t.Name == "m_displayname").Text = "Top accounts";
                AddInDialogs.Press(editor, "m_ok");
            });
            AddInDialogs.Run(m_host, () => Link(env.DesignPane, Res.ManageKPIs), sets =>
            {
                ((ToolStripButton)AddInDialogs.Find<ToolStrip>(sets, t => t.Name == "toolBar").Items["m_new"]).PerformClick();
                sets.Close();
            }, editor =>
            {
                var kpi = (KpiNode)AddInDialogs.AddItem(editor, "Budget variance");
                (kpi.Measure, kpi.Formula) = ("Ledger.Budget", "[Ledger.Amount] - [Ledger.Budget]");
                // The KPI editor's text box names differ in capitals from the expression editor's,
                // and names are matched exactly.
                AddInDialogs.Find<TextBox>(editor, t => t.Name == "m_DisplayName").Text = "Budget variance";
                // The chained assignment gives the set's DisplayName and its text box the same
                // value, Margins.
                AddInDialogs.Find<TextBox>(editor, t => t.Name == "m_SetDisplayName").Text = ((KpiSetEditor)editor).KpiSet.DisplayName = "Margins";
                AddInDialogs.Press(editor, "m_ok");
            });

            // The design pane's tree is polled for up to a minute until both set names and both
            // entry names appear. On failure, the message lists every text the tree holds.
            Assert.True(m_host.WaitFor(() => new[] { "Top accounts", "Revenue", "Margins", "Budget variance" }.All(AddInDialogs.TreeTexts(env.DesignPane).Contains)),
                string.Join("|", m_host.Run(() => AddInDialogs.TreeTexts(env.DesignPane).ToArray())));
            var expressions = m_host.Server.Store.ExpressionSets.Values.Single(s => s.DisplayName == "Top accounts");
            Assert.Equal("Revenue", ((ExpressionNode)expressions.Nodes.Single()).FilterGroups.Single().Filters.Single().Condition);
            // The KPI set is looked up by Name, not DisplayName, as Margins.
            Assert.Equal("Ledger.Budget", ((KpiNode)m_host.Server.Store.KpiSets.Values.Single(s => s.Name == "Margins").Kpis.Single()).Measure);
        }

        // The expression manager reads a set again before editing it; its expressions must come back with their type and filters.
        [Fact]
        public void AStoredExpressionSetOpensForEditingWithItsExpressionsAndFilters()
        {
            var app = m_host.OpenReport("Design sets edit.xlsx");
            var env = m_host.Run(() => app.CurrentEnvironment);
            var group = new ExpressionInfoGroup("North");
            group.Filters.Add(new ExpressionInfo(new AttributeInfo("Account", "Type")) { Operator = RqlOperator.Equal, Condition = "Expense" });
            // The set goes straight into the server's store under its own Id, with the store's
            // integration name and one expression holding one filter group.
            var stored = new ExpressionSetInfo { Name = "Regions", DisplayName = "Regions", IntegrationName = m_host.Server.Store.IntegrationName };
            stored.Nodes.Add(new ExpressionNode("North", null) { DisplayName = "North", FilterGroups = new ExpressionInfoGroupCollection { group } });
            m_host.Server.Store.ExpressionSets[stored.Id] = stored;

            AddInDialogs.Run(m_host, () => Link(env.DesignPane, Res.ManageExpressions), sets =>
            {
                // Selects the stored set in the list and presses Edit, which opens the editor as
                // the second step.
                AddInDialogs.Find<ListView>(sets, l => l.Name == "m_list").Items.Cast<ListViewItem>().Single(i => i.Text == "Regions").Selected = true;
                ((ToolStripButton)AddInDialogs.Find<ToolStrip>(sets, t => t.Name == "toolBar").Items["m_edit"]).PerformClick();
                sets.Close();
            }, editor =>
            {
                var expression = Assert.IsType<ExpressionNode>(((ExpressionsEditor)editor).ExpressionSet.Nodes.Single());
                Assert.Equal(("Account", "Type", "Expense"), expression.FilterGroups.Single().Filters.Select(f => (f.DimensionName, f.Name, f.Condition)).Single());
                // The editor is closed without pressing OK once its contents are checked.
                editor.Close();
            });
        }

        [Fact]
        public void ADrillToEditedAndDeletedInTheDesignPaneChangesTheDefinitionAndTheTree()
        {
            var app = m_host.OpenReport("Design drill-tos.xlsx");
            var env = m_host.Run(() => app.CurrentEnvironment);
            m_host.Run(() =>
            {
                // ModifyDrillTo is passed null and a new definition, which puts Ledger rows into
                // the report. RefreshDrillTos then lists it in the design pane's tree, where
                // Select below needs to find it.
                env.ModifyDrillTo(null, new DrillToDefinition("Ledger rows", new AttributeInfoCollection { new AttributeInfo("Account", "Code") }, new ExpressionInfoGroupCollection()));
                env.RefreshDrillTos();
            });
            // Selects the named tree node so that the Edit or Delete link acts on it.
            Task Select(string name, string link)
            {
                var node = AddInDialogs.TreeNode(env.DesignPane, name);
                node.TreeView.SelectedNode = node;
                return Link(env.DesignPane, link);
            }

            AddInDialogs.Run(m_host, () => Select("Ledger rows", Res.Edit), builder =>
            {
                // The builder's name box is found by its current text and renamed. OK must then
                // update both the definition and the tree node.
                AddInDialogs.Find<TextBox>(builder, t => t.Text == "Ledger rows").Text = "Account ledger";
                AddInDialogs.Press(builder, "m_ok");
            });
            Assert.Equal("Account ledger", m_host.Run(() => env.Definition.Header.DrillToDefinitions.Cast<DrillToDefinition>().Single().Name));
            Assert.NotNull(m_host.Run(() => AddInDialogs.TreeNode(env.DesignPane, "Account ledger")));

            // The delete question is answered Yes, comparing the text without the & mnemonic.
            // Afterwards the definition must hold no drill-to and the tree no such node.
            AddInDialogs.Run(m_host, () => Select("Account ledger", Res.Delete), question => AddInDialogs.Find<Button>(question, b => b.Text.Replace("&", "") == "Yes").PerformClick());
            Assert.Empty(m_host.Run(() => env.Definition.Header.DrillToDefinitions));
            Assert.Null(m_host.Run(() => AddInDialogs.TreeNode(env.DesignPane, "Account ledger")));
        }

        // Create on the Drill-to tab of the layout editor, for the selected cell.
        [Fact]
        public void ADrillToCreatedInTheLayoutEditorsDrillToPaneIsStoredForTheCellAndListed()
        {
            var app = m_host.OpenReport("Design drill-to pane.xlsx");
            var env = m_host.Run(() => app.CurrentEnvironment);
            // The formula is put into E8 on the activated Report sheet. The layout editor's
            // drill-to pane is then looked up by name, searching all child controls, and must be
            // unique.
            var pane = m_host.Run(() =>
            {
                var sheet = (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"];
                sheet.Activate();
                ((Excel.Range)sheet.Cells[8, 5]).Formula = "=SOLRODORGet(\"Ledger\",\"Amount\")";
                return app.LayoutPane.Controls.Find("_drillToPane", true).Single();
            });

            AddInDialogs.Run(m_host, () =>
            {
                AddInDialogs.Click(AddInDialogs.Find<Control>(pane, c => c.Name == "_create"));
                return Task.CompletedTask;
            }, builder =>
            {
                // The name box is the text box inside a SplitterPanel, and Account.Code goes into
                // the builder's first list box.
                AddInDialogs.Find<TextBox>(builder, t => t.Parent is SplitterPanel).Text = "Account detail";
                AddInDialogs.Find<ListBox>(builder, l => true).Items.Add(new AttributeInfo("Account", "Code"));
                AddInDialogs.Press(builder, "m_ok");
            });
            Assert.Equal("Account.Code", m_host.Run(() => env.Definition.Header.DrillToDefinitions["Account detail"].Columns.Single().UniqueName));
            // BuildDefinition must succeed first, since the && skips the cell lookup otherwise.
            // The cell at row 8, column 5 must then list the new drill-to.
            Assert.True(m_host.Run(() => env.BuildDefinition() && env.Definition.Excel.Single().Mappings.Single().LayoutDefinition.Items.FindCell(8, 5).DrillTos.Contains("Account detail")));
            Assert.NotNull(m_host.Run(() => AddInDialogs.TreeNode(env.DesignPane, "Account detail")));
        }
    }
}
