// TreeView whose nodes show a check state as their image; checking a node checks its branch and marks its parents.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace WelraTro.Controls
{
    /// <summary>
    /// A node's check state is stored as its image index. Setting a state pushes it down the whole
    /// branch, then recomputes every ancestor from its children.
    /// </summary>
    public class TriStateTreeView : TreeView
    {
        public enum CheckState { Unchecked, Checked, Indeterminate }

        public TriStateTreeView()
        {
            ImageList = new ImageList { ImageSize = new Size(16, 16) };
            // Images are added in CheckState order, so image index and (int)state always match.
            foreach (var state in new[] { CheckBoxState.UncheckedNormal, CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal })
            {
                var bmp = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(bmp))
                {
                    CheckBoxRenderer.DrawCheckBox(g, new Point(1, 1), state);
                }
                ImageList.Images.Add(bmp);
            }
        }

        public CheckState GetChecked(TreeNode node)
        {
            // A node with no image (index -1) counts as Unchecked.
            return node.ImageIndex < 0 ? CheckState.Unchecked : (CheckState)node.ImageIndex;
        }

        public void SetChecked(TreeNode node, CheckState state)
        {
            // The branch is set first, because each parent's state is computed from its children's
            // new images.
            SetBranch(node, state);
            for (var parent = node.Parent; parent != null; parent = parent.Parent)
            {
                // If all children share one state, the parent takes it; mixed children make it
                // Indeterminate. For example, one Checked and one Unchecked child give
                // Indeterminate.
                var states = parent.Nodes.Cast<TreeNode>().Select(GetChecked).Distinct().ToList();
                SetState(parent, states.Count == 1 ? states[0] : CheckState.Indeterminate);
            }
        }

        public void CheckNodes(IEnumerable<object> values)
        {
            var set = new HashSet<object>(values);
            // Matches tags by their default equality. Nodes without a tag are never checked.
            foreach (var node in All(Nodes).Where(n => n.Tag != null && set.Contains(n.Tag)).ToList())
            {
                SetChecked(node, CheckState.Checked);
            }
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            // Only left clicks in the 20 px just left of the node's bounds, where the state image
            // is drawn, toggle the state.
            if (e.Button == MouseButtons.Left && e.X < e.Node.Bounds.Left && e.X >= e.Node.Bounds.Left - 20)
            {
                // Indeterminate toggles to Checked, just as Unchecked does.
                SetChecked(e.Node, GetChecked(e.Node) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
            }
        }

        private void SetBranch(TreeNode node, CheckState state)
        {
            SetState(node, state);
            foreach (TreeNode child in node.Nodes)
            {
                SetBranch(child, state);
            }
        }

        private static void SetState(TreeNode node, CheckState state)
        {
            // Setting SelectedImageIndex too keeps the state image from changing when the node is
            // selected.
            node.ImageIndex = node.SelectedImageIndex = (int)state;
        }

        /// <summary>
        /// Yields each node before its descendants, going through the whole tree.
        /// </summary>
        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (var child in All(node.Nodes))
                {
                    yield return child;
                }
            }
        }
    }
}
