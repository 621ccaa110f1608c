// Drill-to builder: the drill-to name, its result fields (picked from the module tree) and its filters.
using System;
using System.Linq;
using System.Windows.Forms;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// Call Init first, then Accept when the user confirms. Accept writes the name, fields and
    /// filter groups back into the DrillToContext given to Init, and changes nothing if validation
    /// fails.
    /// </summary>
    public class DrillToBuilderControl : UserControl
    {
        private readonly ModuleTreeControl m_moduleTree = new ModuleTreeControl { Dock = DockStyle.Fill };
        private readonly TextBox m_name = new TextBox { Dock = DockStyle.Top };
        private readonly ListBox m_fields = new ListBox { Dock = DockStyle.Top, Height = 120, AllowDrop = true };
        private readonly FiltersPanel m_filtersPanel = new FiltersPanel { Dock = DockStyle.Fill };
        private readonly SplitContainer m_split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
        private DrillToContext m_context;

        public DrillToBuilderControl()
        {
            m_split.Panel1.Controls.Add(m_moduleTree);
            // WinForms docks the last-added control first, so the top-docked controls are added in
            // reverse. Top to bottom the result is the Name label, name box, fields label and
            // field list, with the filters panel filling the rest.
            m_split.Panel2.Controls.Add(m_filtersPanel);
            m_split.Panel2.Controls.Add(m_fields);
            m_split.Panel2.Controls.Add(new Label { Text = "Fields (double-click a field in the tree to add it, Del removes):", Dock = DockStyle.Top, Height = 20 });
            m_split.Panel2.Controls.Add(m_name);
            m_split.Panel2.Controls.Add(new Label { Text = "Name:", Dock = DockStyle.Top, Height = 20 });
            Controls.Add(m_split);
            // A tree node that is not a ModuleNode arrives as null, which AddField ignores.
            m_moduleTree.NodeDoubleClicked += (s, e) => AddField(e.Node as ModuleNode);
            // Delete removes only the selected row; with nothing selected, SelectedIndex is -1 and
            // the key is ignored.
            m_fields.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete && m_fields.SelectedIndex >= 0) m_fields.Items.RemoveAt(m_fields.SelectedIndex); };
            // Only ModuleNode drag data is accepted, and only as a copy. DragDrop then adds it
            // through the same path as a double-click.
            m_fields.DragOver += (s, e) => e.Effect = e.Data.GetDataPresent(ModuleNode.DataFormat) ? DragDropEffects.Copy : DragDropEffects.None;
            m_fields.DragDrop += (s, e) => AddField(e.Data.GetData(ModuleNode.DataFormat) as ModuleNode);
        }

        /// <summary>
        /// Subscriptions are handed straight to the filters panel, which raises the event; this
        /// control never raises it itself.
        /// </summary>
        public event ParametersChangedEventHandler ParametersChanged
        {
            add { m_filtersPanel.ParametersChanged += value; }
            remove { m_filtersPanel.ParametersChanged -= value; }
        }

        public void Init(DrillToContext context)
        {
            m_context = context;
            // The tree pane is at most 260 px wide, or a third of the width if that is smaller. A
            // 600 px control gets 200.
            m_split.SplitterDistance = Math.Min(260, Width / 3);
            m_name.Text = context.Name;
            m_fields.Items.Clear();
            // Null Fields leaves the list empty, and Accept will then refuse until a field is
            // added.
            if (context.Fields != null)
                m_fields.Items.AddRange(context.Fields.Cast<object>().ToArray());
            m_filtersPanel.Context = context.ConfigurationContext;
            m_filtersPanel.LookupInvoker = context.LookupInvoker;
            m_filtersPanel.LookupStyle = LookupDialogStyles.Standard;
            // Null filter groups are replaced by an empty collection that the panel can edit.
            // Accept writes that collection back, so the context ends up with non-null groups.
            m_filtersPanel.FilterGroups = context.FilterGroups ?? new ExpressionInfoGroupCollection();
            // Populate runs after the context, lookup invoker, style and groups are set, so it
            // sees all of them.
            m_filtersPanel.Populate();
            // The tree gets only the modules subset of the data source's meta info.
            m_moduleTree.SetMeta(context.MetaInfoService.GetMetaInfo(context.DataSource).GetSubset(MetaInfoTypes.Modules));
        }

        public bool Accept()
        {
            string name = m_name.Text.Trim();
            // The name is checked first, so with both missing only the name warning appears. The
            // context is left untouched.
            if (name.Length == 0 || m_fields.Items.Count == 0)
            {
                MsgBox.WarningBox(this, name.Length == 0 ? "Enter a name for the drill-to." : "Add at least one field.");
                return false;
            }
            var fields = new AttributeInfoCollection();
            // Builds a new collection rather than reusing the one from Init, so changes the user
            // cancelled never reach the context.
            fields.AddRange(m_fields.Items.Cast<AttributeInfo>());
            m_context.Name = name;
            m_context.Fields = fields;
            m_context.FilterGroups = m_filtersPanel.FilterGroups;
            return true;
        }

        private void AddField(ModuleNode node)
        {
            // Ignores nodes with no Info, and rejects duplicates by exact, case-sensitive
            // UniqueName, whether added by double-click or by drop.
            if (node == null || node.Info == null || m_fields.Items.Cast<AttributeInfo>().Any(a => a.UniqueName == node.Info.UniqueName))
                return;
            // Stores a new AttributeInfo built from the node's Info, not the node itself, which is
            // what Accept casts back.
            m_fields.Items.Add(new AttributeInfo(node.Info));
        }
    }
}
