// Picks a measure (or, with OnlyShowFactsets, a fact set) from the model's fact sets.
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting;

namespace WelraTro.Controls.Configuration
{
    /// <summary>
    /// Modal picker that returns its choice through SelectedMeasureName. The tree is filled on
    /// Load, so OnlyShowFactsets must be set before the form is shown. A measure named in the
    /// constructor is preselected only if it turns up as a child of a fact set.
    /// </summary>
    public class MeasureSelector : Form
    {
        private readonly ConfigurationContext m_context;
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        /// <summary>
        /// OK starts disabled, and only the AfterSelect handler turns it on. This means the dialog
        /// can only close with OK while a selectable node is selected.
        /// </summary>
        private readonly Button m_ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };

        public MeasureSelector(ConfigurationContext context, string measure)
        {
            m_context = context;
            // Holds the initial measure until Populate looks for a matching child. OnFormClosing
            // replaces it only when the dialog closes with OK, so Cancel returns the original
            // value.
            SelectedMeasureName = measure;
            Text = "Select measure";
            ClientSize = new System.Drawing.Size(360, 420);
            StartPosition = FormStartPosition.CenterParent;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, m_ok });
            Controls.Add(m_tree);
            Controls.Add(buttons);
            AcceptButton = m_ok;
            CancelButton = cancel;
            // Nodes whose Tag is not a ModuleNode arrive here as null, and IsSelectable rejects
            // null, so selecting them keeps OK disabled.
            m_tree.AfterSelect += (s, e) => m_ok.Enabled = IsSelectable(e.Node.Tag as ModuleNode);
            // Double-click acts as OK only when OK is enabled. Double-clicking a fact-set row in
            // measure mode therefore does nothing.
            m_tree.NodeMouseDoubleClick += (s, e) => { if (m_ok.Enabled) DialogResult = DialogResult.OK; };
            // Populating is deferred to Load so that OnlyShowFactsets, set after construction,
            // decides the tree's shape.
            Load += (s, e) => Populate();
        }

        public bool OnlyShowFactsets { get; set; }

        public string SelectedMeasureName { get; private set; }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The cast relies on OK being enabled only for a selected node tagged with a
            // ModuleNode, which the AfterSelect handler guarantees.
            if (DialogResult == DialogResult.OK)
                SelectedMeasureName = ((ModuleNode)m_tree.SelectedNode.Tag).UniqueName;
            base.OnFormClosing(e);
        }

        private bool IsSelectable(ModuleNode node)
        {
            // In fact-set mode only FactSet nodes qualify. Otherwise only nodes whose Info marks a
            // measure qualify, so fact-set rows can never be picked.
            return node != null && (OnlyShowFactsets ? node.Type == ModuleInfoType.FactSet : node.Info.IsMeasure);
        }

        private static System.Collections.Generic.IEnumerable<ModuleNode> All(ItemNodeCollection nodes)
        {
            // Flattens the module tree depth-first, listing each ModuleNode before its
            // descendants. Items that are not ModuleNodes are skipped along with their whole
            // subtrees.
            return nodes.OfType<ModuleNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
        }

        private void Populate()
        {
            var modules = m_context.MetaInfoService.GetMetaInfo(m_context.DataSource).Modules;
            // Fact sets found at any depth of the module tree all become top-level rows here.
            foreach (var factSet in All(modules).Where(n => n.Type == ModuleInfoType.FactSet))
            {
                var node = m_tree.Nodes.Add(factSet.GetDisplayName());
                node.Tag = factSet;
                if (OnlyShowFactsets)
                    continue;
                // Only direct measure children of a fact set are listed; deeper measures are not
                // shown.
                foreach (var measure in factSet.Nodes.OfType<ModuleNode>().Where(n => n.Info.IsMeasure))
                {
                    var child = node.Nodes.Add(measure.GetDisplayName());
                    child.Tag = measure;
                    // Preselects the incoming measure, which in turn fires AfterSelect and enables
                    // OK.
                    if (measure.UniqueName == SelectedMeasureName)
                        m_tree.SelectedNode = child;
                }
            }
            m_tree.ExpandAll();
        }
    }
}
