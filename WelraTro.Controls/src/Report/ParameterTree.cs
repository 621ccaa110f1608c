/*
 * Shows a report parameter as a single-selection tree whose selection stays highlighted when the
 * tree loses focus. Data rebuilds the nodes from a lookup's values and selects the first node,
 * searching depth first, whose tag equals the first item of the value. Value returns the selected
 * node's item followed by every item beneath it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;
using WelraTro.Reporting;

namespace WelraTro.Controls.Report
{
    public class ParameterTree : ParameterTreeBase
    {
        public ParameterTree(Parameter info) : base(info, new TreeView())
        {
            m_treeView.HideSelection = false;
        }

        override public ParameterValue Data
        {
            set
            {
                m_treeView.SuspendLayout();
                m_treeView.Nodes.Clear();

                var lookup = value as ParameterValueLookup;
                if (lookup != null)
                {
                    AddNodes(lookup.LookupValues);
                    if (lookup.HasValue)
                    {
                        try
                        {
                            // Only the first item of the value is used. Any exception here is
                            // logged as a warning, and the rebuilt tree stays in place; a value
                            // that is not a sequence is one example.
                            var item = ((IEnumerable<object>)lookup.Value).FirstOrDefault();
                            m_treeView.SelectedNode = Descendants(m_treeView.Nodes).FirstOrDefault(n => Object.Equals(n.Tag, item));

                            if (m_treeView.SelectedNode != null)
                            {
                                m_treeView.SelectedNode.EnsureVisible();
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Global.LogWarning("Can't set default value for ParameterTree", e);
                        }
                    }
                }

                m_treeView.ResumeLayout();
            }
        }
        
        /// <summary>
        /// Nodes are yielded lazily in pre-order, each node before its children, so a match higher
        /// in the tree is found first.
        /// </summary>
        private IEnumerable<TreeNode> Descendants(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (var child in Descendants(node.Nodes))
                {
                    yield return child;
                }
            }
        }

        override public object Value
        {
            get 
            {
                if (m_treeView.SelectedNode == null)
                {
                    return null;
                }

                List<NameValueItem> items = new List<NameValueItem>();
                GetNodes(items, m_treeView.SelectedNode);
                return items.ToArray();
            }
        }

        /// <summary>
        /// Every tag must be a NameValueItem, or the cast throws. If A is selected, with children B
        /// (which holds C) and D, the list becomes [A, B, C, D].
        /// </summary>
        private void GetNodes(List<NameValueItem> list, TreeNode node)
        {
            list.Add((NameValueItem)node.Tag);
            foreach(TreeNode child in node.Nodes)
            {
                GetNodes(list, child);
            }
        }

    }
}
