/*
 * Shows a report parameter as a tri-state checkbox tree with All, None and Invert links, so
 * several items can be picked. Setting Data clears the tree, rebuilds it from a lookup's values,
 * and then checks the nodes named by the value. Reading Value walks the whole tree and collects
 * the tags of checked nodes. Each link keeps its check action in its Tag, and one shared click
 * handler applies that action to each root node before it raises the parameter postback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WelraTro.Reporting.Report.Definition;
using System.Drawing;
using WelraTro.Reporting;

namespace WelraTro.Controls.Report
{
    public class ParameterMultiTree : ParameterTreeBase
    {
        internal ParameterMultiTree(Parameter info) : base(info, new TriStateTreeView())
        {
            // The panel has three columns in one row. The first column takes the spare width, so
            // the right-anchored links line up along the right edge.
            var tlp = new TableLayoutPanel() { ColumnCount = 3, RowCount = 1, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90f));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            var ll = CreateLink("All", node => TreeView.SetChecked(node, TriStateTreeView.CheckState.Checked));
            tlp.Controls.Add(ll);

            ll = CreateLink("None", node => TreeView.SetChecked(node, TriStateTreeView.CheckState.Unchecked));
            tlp.Controls.Add(ll);

            // Only a fully checked node becomes unchecked; unchecked and indeterminate nodes both
            // become checked.
            ll = CreateLink("Invert", node => TreeView.SetChecked(node, 
                (TreeView.GetChecked(node) == TriStateTreeView.CheckState.Checked ? 
                    TriStateTreeView.CheckState.Unchecked : TriStateTreeView.CheckState.Checked)));
            tlp.Controls.Add(ll);

            AddControl(tlp);
        }

        private TriStateTreeView TreeView { get { return (TriStateTreeView)m_treeView; } }

        override public ParameterValue Data
        {
            set
            {
                // Layout is suspended while the node list is cleared and refilled, so the tree
                // lays out once at the end.
                m_treeView.SuspendLayout();
                m_treeView.Nodes.Clear();

                var lookup = value as ParameterValueLookup;
                if (lookup != null)
                {
                    AddNodes(lookup.LookupValues);
                }

                if (value.HasValue)
                {
                    TreeView.CheckNodes((IEnumerable<object>)value.Value);
                }

                m_treeView.ResumeLayout();
            }
        }

        override public object Value
        {
            get
            {
                var values = new List<object>();
                AddLevel(values, m_treeView.Nodes);
                return values.ToArray();
            }
        }

        private void AddLevel(List<object> list, TreeNodeCollection tnColl)
        {
            foreach (TreeNode tn in tnColl)
            {
                // The check state is read from the node's image index. In leaves-only mode a
                // checked node that has children is skipped. Children are visited whatever state
                // their parent is in. For a checked parent P with checked leaves L1 and L2, the
                // result is [L1, L2] in leaves-only mode and [P, L1, L2] otherwise.
                if (tn.ImageIndex == (int)TriStateTreeView.CheckState.Checked)
                {
                    if (m_leavesOnly)
                    {
                        if (tn.Nodes.Count == 0)
                        {
                            list.Add(tn.Tag);
                        }
                    }
                    else 
                    {
                        list.Add(tn.Tag);
                    }
                }

                if (tn.Nodes != null)
                {
                    AddLevel(list, tn.Nodes);
                }
            }
        }

        private LinkLabel CreateLink(string text, Action<TreeNode> checkAction)
        {
            var link = new LinkLabel()
            {
                AutoSize = true,

                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                LinkColor = SystemColors.Highlight,
                VisitedLinkColor = SystemColors.Highlight,
                Text = text,
                TextAlign = ContentAlignment.TopRight
            };

            link.LinkClicked += ll_LinkClicked;
            link.Tag = checkAction;
            return link;
        }

        private void ll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var action = (Action<TreeNode>)((LinkLabel)sender).Tag;

            foreach (TreeNode tn in TreeView.Nodes)
            {
                action(tn);
            }
            DoParameterPostback(this, e);
        }
    }
}
