/*
 * A user control that shows the expressions of an ExpressionSetInfo as a tree and lets the user
 * add, rename, delete and reorder them with toolbar buttons, keys, the context menu or drag and
 * drop. SetupExpressionList stores the set and fills the tree from its Nodes, and the
 * ExpressionSet property reads the tree back into that set on every access. Each change made
 * through the control raises ExpressionsUpdated, and selection changes are passed on through
 * SelectedNodeChanged. SetupExpressionList must run before ExpressionSet is read or a label is
 * edited, because both use m_expressionSet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;

namespace WelraTro.Controls.Configuration
{
    /// <summary>
    /// Manages the list of expressions in an expression set.
    /// </summary>
    public partial class ExpressionListControl : UserControl
    {
        /// <summary>
        /// Display name given to each new expression; with its spaces removed it is also the name
        /// that makes a duplicate-name error reopen the label editor.
        /// </summary>
        private const string DEFAULT_NAME = "New expression";
        /// <summary>
        /// Assigned only in SetupExpressionList and dereferenced by the ExpressionSet getter, so
        /// that getter throws until setup has run.
        /// </summary>
        private ExpressionSetInfo m_expressionSet;
        private ImageList _ExpressionImageList;

        public event SelectedNodeChangedEventHandler SelectedNodeChanged;
        public event ExpressionSetChangedEventHandler ExpressionsUpdated;

        /// <summary>
        /// Gets the expression set.
        /// </summary>
        [Browsable(false)]
        public ExpressionSetInfo ExpressionSet
        {
            get
            {
                // Each read first calls GetNodes on the tree with the set's Nodes collection.
                // AfterLabelEdit reads this property, so this call also runs during every rename
                // check.
                m_treeControl.GetNodes(m_expressionSet.Nodes);
                return m_expressionSet;
            }
        }

        /// <summary>
        /// Constructs the control.
        /// </summary>
        public ExpressionListControl()
        {
            InitializeComponent();

            // Toolbar and menu images are set here in code, on top of the resources applied in
            // InitializeComponent.
            m_deleteContextMenuItem.Image = Framework.Resources.element_delete;
            m_nodeAdd.Image = Framework.Resources.element_add;
            m_nodeDelete.Image = Framework.Resources.element_delete;

            m_nodeUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_nodeUp.Image = Framework.Resources.element_up;
            m_nodeDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_nodeDown.Image = Framework.Resources.element_down;
        }

        /// <summary>
        /// Setups the expression list from the specified expression set.
        /// </summary>
        /// <param name="expressionSet">The expression set.</param>
        public void SetupExpressionList(ExpressionSetInfo expressionSet)
        {
            m_expressionSet = expressionSet;
            // The helper's image indexes below point into ExpressionImageList, not into the
            // designer's itemImages list.
            m_treeControl.ImageList = ExpressionImageList;
           
            // ExpressionSetNode items use index 0 when expanded and 1 when collapsed (the two
            // folder images). Every other item uses index 2 (the funnel image) in both states.
            var helper = new GenericTreeUIHelper
            {
                ExpandedIndex = (item, node) => item is ExpressionSetNode ? 0 : 2,
                CollapsedIndex = (item, node) => item is ExpressionSetNode ? 1 : 2
            };

            m_treeControl.Populate(expressionSet.Nodes, helper, false);
            m_treeControl.SetVistaTheme();
            UpdateUI();

            // On an empty set nothing is selected, so UpdateUI leaves Delete disabled.
            if (m_treeControl.Nodes.Count > 0)
            {
                m_treeControl.SelectedNode = m_treeControl.Nodes[0];
            }
        }

        protected ImageList ExpressionImageList
        {
            get
            {
                // Built on first use. The order of AddRange fixes the indexes 0, 1 and 2 that the
                // helper in SetupExpressionList relies on.
                if (_ExpressionImageList == null)
                {
                    _ExpressionImageList = new ImageList();
                    _ExpressionImageList.Images.AddRange(new Image[]
                    {
                        Framework.Resources.Img_folder_16,
                        Framework.Resources.Img_folder_closed_16,
                        Framework.Resources.funnel_16
                    });
                }
                return _ExpressionImageList;
            }
        }

        private void m_treeControl_SelectedNodeChanged(object sender, SelectedNodeChangedEventArgs e)
        {
            if (SelectedNodeChanged != null)
            {
                // Raises the event again with this control as the sender, then refreshes the
                // enabled state of the buttons for the new selection.
                SelectedNodeChanged(this, new SelectedNodeChangedEventArgs(e.Node));
            }

            UpdateUI();
        }

        private void UpdateUI()
        {
            // The selected node can be null. Delete is then disabled, and CanMoveUp and
            // CanMoveDown decide the state of the move buttons.
            var node = m_treeControl.SelectedNode;
            m_nodeDelete.Enabled = node != null;
            m_nodeUp.Enabled = m_treeControl.CanMoveUp(node);
            m_nodeDown.Enabled = m_treeControl.CanMoveDown(node);
        }

        private void m_treeControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Insert adds an expression and Delete removes one. Up and Down move the selected node
            // only while Ctrl is held, so plain arrow keys still move the selection.
            switch (e.KeyCode)
            {
                case Keys.Insert:
                    m_nodeAdd_Click(this, EventArgs.Empty);
                    break;
                case Keys.Delete:
                    m_nodeDelete_Click(this, EventArgs.Empty);
                    break;
                case Keys.Up:
                    if (e.Control)
                    {
                        m_nodeUp_Click(this, EventArgs.Empty);
                    }
                    break;
                case Keys.Down:
                    if (e.Control)
                    {
                        m_nodeDown_Click(this, EventArgs.Empty);
                    }
                    break;
            }
        }

        private void m_treeControl_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            string label = e.Label;

            // A null label comes back when the edit ends without a change, so the current node
            // text is checked instead.
            if (e.Label == null)
            {
                label = e.Node.Text;
            }

            var expr = (ExpressionNode)m_treeControl.GetItem(e.Node);
            // The stored name is GetValidName's result with every space removed. For example, if
            // GetValidName returns "New expression" unchanged, the name becomes "Newexpression"
            // while the label keeps its space.
            var nodeName = ExpressionNode.GetValidName(label).Replace(" ", "");

            // The checks run in order: an empty name, a name rejected by KpiNode.IsValidName, and
            // then a name already used by another expression (the node's own expression is
            // excluded).
            if (string.IsNullOrEmpty(nodeName))
            {
                MsgBox.ErrorBox(this, Framework.Resources.NoExpressionName);
                e.CancelEdit = true;
            }
            else if (!KpiNode.IsValidName(nodeName))
            {
                MsgBox.ErrorBox(this, Framework.Resources.InvalidTreeName);
                e.CancelEdit = true;
            }
            else if (ExpressionSet.Nodes.Any(ex => ex != expr && ex.Name == nodeName))
            {
                MsgBox.ErrorBox(this, Framework.Resources.NoUniqueExpressionName);
                e.CancelEdit = true;

                if (nodeName == DEFAULT_NAME.Replace(" ", ""))
                {
                    // A new item that keeps the default name while another expression already has
                    // it gets its editor reopened. BeginInvoke delays this until the current
                    // label-edit event has finished.
                    m_treeControl.BeginInvoke(new MethodInvoker(() => e.Node.BeginEdit()));
                }
            }
            else
            {
                // Name keeps the space-free form and DisplayName keeps the label as typed.
                expr.Name = nodeName;
                expr.DisplayName = label;

                UpdateUI();
                SetExpressionsUpdated();
            }
        }

        private void m_nodeAdd_Click(object sender, EventArgs e)
        {
            // Added at the root with an empty Name. The name is set only when the label edit that
            // opens right away is accepted in AfterLabelEdit.
            var newExpression = new ExpressionNode { Name = string.Empty, DisplayName = DEFAULT_NAME };
            var node = m_treeControl.AddItem(newExpression, null);
            UpdateUI();
            node.BeginEdit();
            SetExpressionsUpdated();

            if (SelectedNodeChanged != null)
            {
                SelectedNodeChanged(this, new SelectedNodeChangedEventArgs(newExpression));
            }
        }

        private void m_nodeDelete_Click(object sender, EventArgs e)
        {
            var node = m_treeControl.SelectedNode;
            // Nothing happens when no node is selected or the user does not answer Yes.
            if (node != null && DialogResult.Yes ==
                MsgBox.QuestionBox(this, string.Format(Framework.Resources.DeleteExpressionNode, node.Text)))
            {
                m_treeControl.RemoveItem(node);
                SetExpressionsUpdated();
            }
        }

        private void m_nodeRename_Click(object sender, EventArgs e)
        {
            var node = m_treeControl.SelectedNode;
            if (node != null)
            {
                node.BeginEdit();
            }
        }

        private void m_nodeUp_Click(object sender, EventArgs e)
        {
            // Also reached from Ctrl+Up, which does not check whether the button is enabled.
            // ExpressionsUpdated is raised after each call, whether or not the node moved.
            m_treeControl.MoveUp(m_treeControl.SelectedNode);
            SetExpressionsUpdated();
        }

        private void m_nodeDown_Click(object sender, EventArgs e)
        {
            m_treeControl.MoveDown(m_treeControl.SelectedNode);
            SetExpressionsUpdated();
        }

        private void m_treeControl_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The TreeNode itself is the drag payload, and only a move is offered.
            m_treeControl.DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void m_treeControl_DragEnter(object sender, DragEventArgs e)
        {
            // Only TreeNode payloads are accepted. Drags from anywhere else show the no-drop
            // cursor.
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void m_treeControl_DragOver(object sender, DragEventArgs e)
        {
            var nodeToMove = (TreeNode)e.Data.GetData(typeof(TreeNode));
            // Drag coordinates are in screen space and must be converted before the hit test.
            var targetPoint = m_treeControl.PointToClient(new Point(e.X, e.Y));
            var targetNode = m_treeControl.GetNodeAt(targetPoint);

            if (nodeToMove == null)
            {
                e.Effect = DragDropEffects.None;
            }
            else if (targetNode == null)
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                // Bringing the nodes around the target into view scrolls the tree when the pointer
                // nears its top or bottom edge.
                if (targetNode.PrevVisibleNode != null)
                {
                    targetNode.PrevVisibleNode.EnsureVisible();
                }
                if (targetNode.NextVisibleNode != null)
                {
                    targetNode.NextVisibleNode.EnsureVisible();
                }
                // Walks up the target's ancestors. If the dragged node is one of them, the drop
                // would put the node inside its own subtree, so it is refused.
                for (var node = targetNode.Parent; node != null; node = node.Parent)
                {
                    if (node == nodeToMove)
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                }
                targetNode.Expand();
                targetNode.EnsureVisible();
                // Selecting the target marks where the dragged node will land.
                m_treeControl.SelectedNode = targetNode;

                e.Effect = DragDropEffects.Move;
            }
        }

        private void m_treeControl_DragDrop(object sender, DragEventArgs e)
        {
            var nodeToMove = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var targetPoint = m_treeControl.PointToClient(new Point(e.X, e.Y));
            var targetNode = m_treeControl.GetNodeAt(targetPoint);

            // A drop onto the dragged node itself is ignored.
            if (nodeToMove != null && nodeToMove != targetNode)
            {
                nodeToMove.Remove();
                // The index is read after Remove, so it counts the shortened list. With root nodes
                // A, B, C, dropping A on C gives index 2 and the order B, C, A. Dropping C on A
                // gives index 1 and the order A, C, B. Dropping on empty space appends the node at
                // the end.
                var index = targetNode != null ? targetNode.Index + 1 : m_treeControl.Nodes.Count;
                m_treeControl.Nodes.Insert(index, nodeToMove);

                nodeToMove.EnsureVisible();
                UpdateUI();
                SetExpressionsUpdated();
            }
        }

        private void treeContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // The menu is cancelled while nothing is selected, and Opened closes it as a second
            // check.
            if (m_treeControl.SelectedNode == null)
            {
                e.Cancel = true;
            }
        }

        private void treeContextMenu_Opened(object sender, EventArgs e)
        {
            if (m_treeControl.SelectedNode == null)
            {
                treeContextMenu.Close();
            }
        }

        #region Private methods

        /// <summary>
        /// Raised after adds, confirmed deletes, move commands, completed drops and accepted
        /// renames. The event arguments carry no details of the change.
        /// </summary>
        private void SetExpressionsUpdated()
        {
            if (ExpressionsUpdated != null)
            {
                ExpressionsUpdated(this, new ExpressionSetChangedEventArgs());
            }
        }

        #endregion
    }
}
