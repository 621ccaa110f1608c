/*
 * Tests the KPI set manager and the KPI set editor with an in-memory service. FakeKpiService keeps
 * sets by id, filters the setup list by integration name, and stores and returns clones, so dialog
 * edits reach it only through SaveKpiSet. Set builds a Finance set in integration Int from name,
 * display and formula triples, all in Measures mode. The first test exports a set, edits the file
 * and imports it to check merging; the theory checks how the editor's OK treats names.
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
    public class KpiManagementTests
    {
        internal class FakeKpiService : IKpiManagementService
        {
            public readonly Dictionary<Guid, KpiSetInfo> Sets = new Dictionary<Guid, KpiSetInfo>();
            public KpiSetSetup GetKpiSetSetup(string integrationName)
            {
                var setup = new KpiSetSetup { KpiSets = new KpiSetInfoCollection() };
                setup.KpiSets.AddRange(Sets.Values.Where(s => s.IntegrationName == integrationName).Select(Copy));
                return setup;
            }
            public KpiSetInfo GetKpiSet(Guid setId) => Copy(Sets[setId]);
            public void SaveKpiSet(KpiSetInfo kpiSet) => Sets[kpiSet.Id] = Copy(kpiSet);
            public void DeleteKpiSet(Guid id) => Sets.Remove(id);
            /// <summary>
            /// The Id is copied back after Clone so that the stored copy stays under the same key
            /// in Sets.
            /// </summary>
            private static KpiSetInfo Copy(KpiSetInfo set)
            {
                var copy = set.Clone();
                copy.Id = set.Id;
                return copy;
            }
        }

        internal static KpiSetInfo Set(params (string name, string display, string formula)[] kpis)
        {
            var set = new KpiSetInfo { Name = "Finance", DisplayName = "Finance", IntegrationName = "Int" };
            set.Kpis.AddRange(kpis.Select(k => new KpiNode(k.name, k.display) { DisplayName = k.display, Formula = k.formula, KpiFormulaMode = KpiFormulaMode.Measures }));
            return set;
        }

        private static void ClickTool(Form form, string name) => Ui.Find<ToolStrip>(form, "toolBar").Items[name].PerformClick();

        [Fact]
        public void KpiManagerListsExportsAndMergesAnImportedSet()
        {
            var service = new FakeKpiService();
            var set = Set(("Finance.Margin", "Margin", "a-b"), ("Finance.Revenue", "Revenue", "a"));
            service.SaveKpiSet(set);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var context = new ConfigurationContext { IntegrationName = "Int", KpiService = service };
            Ui.Run(() => new KPIDialog(context, "Int").ShowDialog(), form =>
            {
                var list = Ui.Find<ListView>(form, "m_list");
                // The one stored set is the only entry listed for integration Int.
                Assert.Equal("Finance", list.Items.Cast<ListViewItem>().Single().Text);
                list.Items[0].Selected = true;
                Ui.Shot(form, "kpi-manager");
                ClickTool(form, "m_export");
                // The export has already written the file when the click returns, so the file can
                // be read here.
                var exported = XmlUtils.DeserializeFromString<KpiSetInfo>(File.ReadAllText(file));
                Assert.Equal(new[] { "Finance.Margin", "Finance.Revenue" }, exported.Kpis.Select(k => k.Name));
                ((KpiNode)exported.Kpis[0]).Formula = "a/b";
                exported.Kpis.Add(new KpiNode("Finance.Cost", "Cost") { Formula = "c" });
                using (var stream = File.Create(file)) XmlUtils.Serialize(exported, stream);
                ClickTool(form, "m_import");
                form.Close();
            }, Ui.Answer("Save", file), Ui.Answer("Open", file), Ui.Answer("Yes"));
            File.Delete(file);
            var merged = service.Sets[set.Id].Kpis.Cast<KpiNode>();
            // The existing two KPIs stay, Cost is appended, and the changed Margin is added under
            // the suffixed name Finance.Margin_2 rather than overwriting the original.
            Assert.Equal(new[] { "Finance.Margin", "Finance.Revenue", "Finance.Cost", "Finance.Margin_2" }, merged.Select(k => k.Name));
            // The suffixed copy carries the imported formula, a/b.
            Assert.Equal("a/b", merged.Last().Formula);
        }
        /// <summary>
        /// Row one expects the set prefix to replace each name's own prefix, with a bare prefix
        /// taking the display name without spaces ("Net Sales" gives Finance.NetSales). Row two
        /// maps both names to Finance.Margin, a duplicate, and row three has a blank display name;
        /// OK must refuse both.
        /// </summary>
        [Theory]
        [InlineData("Old.Revenue|Revenue,Finance.|Net Sales", "Finance.Revenue,Finance.NetSales")]
        [InlineData("Finance.Margin|Margin,Other.Margin|Gross", null)]
        [InlineData("Finance.Margin|", null)]
        public void KpiSetEditorOkPrefixesNamesWithTheSetAndRejectsDuplicatesAndBlankDisplayNames(string kpis, string expected)
        {
            // Each KPI is written as name|display, separated by commas, and every formula is "a".
            var set = Set(kpis.Split(',').Select(k => (k.Split('|')[0], k.Split('|')[1], "a")).ToArray());
            var context = new ConfigurationContext { IntegrationName = "Int", KpiService = new FakeKpiService(), MetaInfoService = new FakeMetaInfoService() };
            var result = DialogResult.None;
            Ui.Run(() => result = new KpiSetEditor(context, set, "Int").ShowDialog(), form =>
            {
                Ui.Shot(form, "kpiset-editor");
                Ui.Click(form, "OK");
                // If validation kept the form open, closing it gives Cancel, which the assert
                // below expects for rejected rows.
                if (form.Visible) form.Close();
            }, Ui.Answer("OK"));
            Assert.Equal(expected == null ? DialogResult.Cancel : DialogResult.OK, result);
            // The editor renames the KPIs in the passed set itself, so the new names are read from
            // set.
            if (expected != null) Assert.Equal(expected, string.Join(",", set.Kpis.Select(k => k.Name)));
        }
    }
}
