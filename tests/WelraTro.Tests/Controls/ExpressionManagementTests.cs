/*
 * Exercises the expression set manager and the expression list editor against an in-memory
 * service. The fake service keeps sets by id and gives and stores XML round-trip copies, so dialog
 * edits reach the store only through SaveExpressionSet. The first test exports a set to a temp
 * file, imports it back as a second set and edits one of them. The second test renames a newly
 * added node through the tree's label edit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class ExpressionManagementTests
    {
        private class FakeExpressionService : IExpressionManagementService
        {
            public readonly Dictionary<Guid, ExpressionSetInfo> Sets = new Dictionary<Guid, ExpressionSetInfo>();
            public ExpressionSetSetup GetExpressionSetSetup(string integrationName)
            {
                var setup = new ExpressionSetSetup { ExpressionSets = new ExpressionSetInfoCollection() };
                // Every stored set is returned, whatever integration name is asked for.
                setup.ExpressionSets.AddRange(Sets.Values.Select(Copy));
                return setup;
            }
            /// <summary>
            /// An unknown id throws KeyNotFoundException from the dictionary indexer.
            /// </summary>
            public ExpressionSetInfo GetExpressionSet(Guid setId) => Copy(Sets[setId]);
            public void SaveExpressionSet(ExpressionSetInfo expressionSet) => Sets[expressionSet.Id] = Copy(expressionSet);
            public void DeleteExpressionSet(Guid id) => Sets.Remove(id);
            /// <summary>
            /// Serializing and deserializing makes a new object, so later changes to a returned or
            /// saved instance do not reach the stored one.
            /// </summary>
            private static ExpressionSetInfo Copy(ExpressionSetInfo set) => XmlUtils.DeserializeFromString<ExpressionSetInfo>(XmlUtils.SerializeToString(set));
        }

        [Fact]
        public void ExpressionManagerExportsImportsAsNewSetAndEdits()
        {
            var service = new FakeExpressionService();
            var set = new ExpressionSetInfo { Name = "Regions", DisplayName = "Regions", IntegrationName = "Int" };
            set.Nodes.Add(new ExpressionNode { Name = "East", DisplayName = "East" });
            service.SaveExpressionSet(set);
            // A new GUID file name keeps runs from sharing the temp file, which is deleted after
            // the dialog closes.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var context = new ConfigurationContext { IntegrationName = "Int", ExpressionsService = service, MetaInfoService = new FakeMetaInfoService() };
            Ui.Run(() => new ExpressionsDialog(context, "Int").ShowDialog(), form =>
            {
                var list = Ui.Find<ListView>(form, "m_list");
                list.Items[0].Selected = true;
                var tools = Ui.Find<ToolStrip>(form, "toolBar").Items;
                tools["m_export"].PerformClick();
                tools["m_import"].PerformClick();
                // Importing the exported file is expected to add a second set beside the first
                // rather than replace it.
                Assert.Equal(2, list.Items.Count);
                list.Items[0].Selected = true;
                tools["m_edit"].PerformClick();
                form.Close();
            }, Ui.Answer("Save", file), Ui.Answer("Open", file), Ui.Answer("No"), editor =>
            {
                // The editor opened for the selected set must show its single node, East.
                Assert.Equal("East", Ui.Find<TreeView>(editor, "m_treeControl").Nodes[0].Text);
                Ui.Find<TextBox>(editor, "m_displayname").Text = "Regions edited";
                Ui.Shot(editor, "expressions-editor");
                Ui.Click(editor, "OK");
            });
            File.Delete(file);
            // One original and one imported set remain. Display names are sorted before comparing
            // because dictionary order is not relied on, and exactly one set must carry the edited
            // name.
            Assert.Equal(2, service.Sets.Count);
            Assert.Equal(new[] { "Regions", "Regions edited" }, service.Sets.Values.Select(s => s.DisplayName).OrderBy(n => n));
            // Both sets still hold the single node East, so neither the import nor the edit lost
            // nodes.
            Assert.All(service.Sets.Values, s => Assert.Equal("East", s.Nodes.Single().Name));
        }

        [Fact]
        public void RenamedExpressionStoresItsName()
        {
            var set = new ExpressionSetInfo { Name = "Regions", DisplayName = "Regions", IntegrationName = "Int" };
            Ui.Run(() =>
            {
                var list = new ExpressionListControl();
                var form = Ui.Host(list, 300, 300);
                list.SetupExpressionList(set);
                // Adds one node through the toolbar; that node is the one renamed below.
                Ui.Find<ToolStrip>(list, "treeToolBar").Items["m_nodeAdd"].PerformClick();
                var tree = Ui.Find<TreeView>(list, "m_treeControl");
                // The user types a new label for the added entry.
                typeof(TreeView).GetMethod("OnAfterLabelEdit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(tree, new object[] { new NodeLabelEditEventArgs(tree.Nodes[0], "Sales total") });
                var node = list.ExpressionSet.Nodes.Single();
                // The name is the label with its space removed ("Sales total" gives "Salestotal"),
                // while DisplayName keeps the text as typed.
                Assert.Equal(("Salestotal", "Sales total"), (node.Name, node.DisplayName));
                form.Close();
            });
        }
    }
}
