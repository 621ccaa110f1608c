/*
 * A TreeView that mirrors an ItemNode hierarchy, where each TreeNode stores its ItemNode in Tag.
 * Populate builds the tree from an ItemNodeCollection, and a UI helper decides which items appear
 * and which image index each node shows. AddItem and RemoveItem copy tree children back into the
 * items through FillItems and FixBranch, and GetNodes rebuilds a whole collection from the tree.
 * Selection changes surface as SelectedNodeChanged with the selected item or null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Data;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls
{
	public class TreeControl : TreeView
	{
		private ITreeControlUIHelper m_helper;
		/// <summary>
		/// Counts nodes created through AddNode since the last Populate, which resets it and writes
		/// it to the performance log.
		/// </summary>
		private int m_nodeCount;

		public class DefaultUIHelper : ITreeControlUIHelper
		{
			public int GetCollapsedImageIndex(ItemNode item, TreeNode node)
			{
				return 0;
			}

			public int GetExpandedImageIndex(ItemNode item, TreeNode node)
			{
				return 0;
			}

			public bool IncludeItem(ItemNode item)
			{
				return true;
			}
		}

		public event SelectedNodeChangedEventHandler SelectedNodeChanged;

		public TreeControl()
			: this(true)
		{
		}

		public TreeControl(bool setVistaTheme)
		{
			if (setVistaTheme)
			{
				SetVistaTheme();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITreeControlUIHelper Helper
		{
			// Created lazily, so a null helper passed to Populate or set here falls back to
			// DefaultUIHelper on the next access.
			get { return m_helper ?? (m_helper = new DefaultUIHelper()); }
			set { m_helper = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ItemNode SelectedItem
		{
			get { return GetItem(SelectedNode); }
			set
			{
				if (value != null)
				{
					// Path segments are compared with node Text, descending one level per segment;
					// an unmatched path leaves the selection unchanged.
					TreeNode node = Find(Nodes, value.GetPath().Split('.'), 0);
					if (node != null)
					{
						SelectedNode = node;
					}
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<TreeNode> AllNodes
		{
			get { return EnumNodes(Nodes); }
		}
		/// <summary>
		/// Yields nodes depth first, each node before its children, whether collapsed or not.
		/// </summary>
		private IEnumerable<TreeNode> EnumNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				yield return node;
				foreach (TreeNode node2 in EnumNodes(node.Nodes))
				{
					yield return node2;
				}
			}
		}

		public Size GetExpandedSize()
		{
			int nodeCount = GetNodeCount(true);
			// Width is the rightmost node edge, and height is one ItemHeight per node plus two
			// borders: 5 nodes at 16 pixels with a 1-pixel border give 82. Both values are then
			// raised to MinimumSize.
			int width = nodeCount == 0 ? Width : AllNodes.Max(i => i.Bounds.Right);
			Size sz = new Size(width, nodeCount * ItemHeight + SystemInformation.BorderSize.Height * 2);

			sz = new Size(Math.Max(MinimumSize.Width, sz.Width), Math.Max(MinimumSize.Height, sz.Height));
			return sz;
		}

		public void SetVistaTheme()
		{
			UIHelper.Vista.SetVistaTheme(this);
		}

		public void ClearVistaTheme()
		{
			UIHelper.Vista.ClearVistaTheme(this);
		}

		public void Populate(ItemNodeCollection items)
		{
			Populate(items, (ITreeControlUIHelper)null);
		}

		public void Populate(ItemNodeCollection items, ITreeControlUIHelper helper, bool expand = false)
		{
			var sw = Stopwatch.StartNew();
			m_nodeCount = 0;
			Nodes.Clear();

			BeginUpdate();
			// The helper is swapped before AddNodes so its IncludeItem and image indexes apply to
			// every new node.
			m_helper = helper;
			AddNodes(items, Nodes, expand);
			EndUpdate();
			Logger.Performance.LogInfo(StringUtils.ToString(sw) + " - " + m_nodeCount.ToString() + " nodes.");
		}

		public void GetNodes(ItemNodeCollection items)
		{
			FillItems(items, Nodes);
		}

		public ItemNode GetItemAt(int x, int y)
		{
			TreeNode node = GetNodeAt(x, y);
			return GetItem(node);
		}

		public ItemNode GetItem(TreeNode node)
		{
			return node != null ? (ItemNode)node.Tag : null;
		}

		public TreeNode AddItem(ItemNode item, TreeNode parent)
		{
			TreeNode node;
			if (parent != null)
			{
				node = AddNode(parent.Nodes, item);
				// The parent's image is recomputed now that it has a child, and FixBranch copies
				// the parent's tree children back into its ItemNode's Nodes.
				SetNodeImage(parent);
				FixBranch(parent);
			}
			else
			{
				node = AddNode(Nodes, item);
			}
			node.EnsureVisible();
			return node;
		}

		public ItemNode RemoveItem(TreeNode node)
		{
			ItemNode item = GetItem(node);
			if (node != null)
			{
				TreeNode parent = node.Parent;
				node.Remove();
				if (parent != null)
				{
					SetNodeImage(parent);
					FixBranch(parent);
				}
				else if (Nodes.Count == 0)
				{
					// With the last root gone nothing can be selected, so listeners are told the
					// selection is now null.
					OnSelectedNodeChanged(null);
				}
			}
			return item;
		}

		public bool CanMoveUp(TreeNode node)
		{
			return node != null && node.PrevVisibleNode != null;
		}

		public void MoveUp(TreeNode node)
		{
			if (!CanMoveUp(node))
			{
				return;
			}

			TreeNode pvn = node.PrevVisibleNode;

			TreeNode parent = pvn.Parent;
			TreeNodeCollection nodes = parent != null ? parent.Nodes : Nodes;

			int newIndex = pvn.Index;
			// If the previous visible node is a sibling, the two swap. If it is the node's parent,
			// the node moves out one level, just before it. Otherwise it is the last visible
			// descendant of the previous sibling, and the node is inserted after it.
			if (pvn != node.Parent && parent != node.Parent)
			{
				newIndex++;
			}

			TreeNode oldParent = node.Parent;

			node.Remove();
			nodes.Insert(newIndex, node);

			// The old parent may have lost its only child, so its image is recomputed; selecting
			// the node then raises SelectedNodeChanged through OnAfterSelect.
			SetNodeImage(oldParent);

			SelectedNode = node;
		}

		public bool CanMoveDown(TreeNode node)
		{
			// A child node can always move down: with nothing below, it leaves its parent for the
			// end of the root list.
			return node != null && (node.Parent != null || GetNextNonChildNode(node) != null);
		}

		public void MoveDown(TreeNode node)
		{
			if (!CanMoveDown(node))
			{
				return;
			}

			TreeNode ncn = GetNextNonChildNode(node);

			TreeNodeCollection nodes = null;
			int newIndex = 0;

			if (ncn == null)
			{
				// last non-child node (ie. last root node in tree)
				nodes = Nodes;
				newIndex = Nodes.Count;
			}
			else
			{
				if (ncn.Level == node.Level && ncn.Nodes.Count > 0)
				{
					// next non-child node is also a root node with children
					nodes = ncn.Nodes;
				}
				else
				{
					// next non-child node not at same level, but has parent
					TreeNode parent = ncn.Parent;
					if (parent == null)
					{
						// next non-child node not at same level, but has no parent
						nodes = Nodes;
					}
					else
					{
						nodes = parent.Nodes;
					}
					// The index is read before removal: for siblings A at 0 and B at 1, moving A
					// down reads 1, B shifts to 0 and A lands after B. If ncn sits in another
					// collection, the node lands just before it.
					newIndex = ncn.Index;
				}
			}

			TreeNode oldParent = node.Parent;

			node.Remove();
			nodes.Insert(newIndex, node);

			SetNodeImage(oldParent);

			SelectedNode = node;
		}

		/// <summary>
		/// Descends through LastNode to the deepest last descendant and returns the node visible
		/// after it, so the node's own subtree is skipped; null means nothing follows.
		/// </summary>
		public TreeNode GetNextNonChildNode(TreeNode node)
		{
			TreeNode ncn = null;

			if (node.LastNode != null)
			{
				ncn = GetNextNonChildNode(node.LastNode);
			}
			else
			{
				ncn = node.NextVisibleNode;
			}

			return ncn;
		}

		public void SetNodeImage(TreeNode node)
		{
			if (node != null)
			{
				SetNodeImage(GetItem(node), node);
			}
		}

		public void Clear()
		{
			Nodes.Clear();
		}

		public TreeNode Find(string path, char pathSeparator)
		{
			string[] segments = path.Split(pathSeparator);
			return Find(Nodes, segments, 0);
		}

		public void UpdateNodeNames()
		{
			if (Nodes.Count > 0)
			{
				UpdateNodeNames(Nodes);
			}
		}

		private void UpdateNodeNames(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				var item = (ItemNode)node.Tag;
				node.Text = item.GetDisplayName();

				if (node.Nodes != null && node.Nodes.Count > 0)
				{
					UpdateNodeNames(node.Nodes);
				}
			}
		}

		private void OnSelectedNodeChanged(ItemNode node)
		{
			if (SelectedNodeChanged != null)
			{
				SelectedNodeChanged(this, new SelectedNodeChangedEventArgs(node));
			}
		}

		/// <summary>
		/// Only the first sibling whose Text matches a segment is searched further; there is no
		/// backtracking to other siblings with the same text.
		/// </summary>
		private TreeNode Find(TreeNodeCollection nodes, string[] segments, int index)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == segments[index])
				{
					if (++index == segments.Length)
					{
						return node;
					}
					return Find(node.Nodes, segments, index);
				}
			}
			return null;
		}

		private TreeNode AddNode(TreeNodeCollection nodes, ItemNode item)
		{
			TreeNode node = new TreeNode(item.GetDisplayName()) { Tag = item };

			nodes.Add(node);
			SetNodeImage(item, node);
			m_nodeCount++;
			return node;
		}

		private void AddNodes(ItemNodeCollection items, TreeNodeCollection nodes, bool expand = false)
		{
			foreach (ItemNode inode in items)
			{
				// An excluded item drops its whole subtree, since its children are never visited.
				if (Helper.IncludeItem(inode))
				{
					TreeNode node = AddNode(nodes, inode);
					if (inode.HasChildren)
					{
						AddNodes(inode.Nodes, node.Nodes, expand);
					}
					if (expand) node.ExpandAll();
				}
			}
		}

		/// <summary>
		/// Clears the item collection and refills it from the tree nodes' Tags in tree order,
		/// recursing into items that already report children.
		/// </summary>
		private void FillItems(ItemNodeCollection items, TreeNodeCollection nodes)
		{
			items.Clear();
			foreach (TreeNode node in nodes)
			{
				ItemNode item = GetItem(node);
				items.Add(item);
				if (item.HasChildren)
				{
					FillItems(item.Nodes, node.Nodes);
				}
			}
		}

		private ItemNode FixBranch(TreeNode node)
		{
			ItemNode item = GetItem(node);
			FillItems(item.Nodes, node.Nodes);
			return item;
		}

		private void SetNodeImage(ItemNode item, TreeNode node)
		{
			if (node.IsExpanded)
			{
				node.ImageIndex = node.SelectedImageIndex = Helper.GetExpandedImageIndex(item, node);
			}
			else
			{
				node.ImageIndex = node.SelectedImageIndex = Helper.GetCollapsedImageIndex(item, node);
			}
		}

		public void ResetNodeImages()
		{
			foreach (TreeNode rootNode in Nodes)
			{
				ResetNodeImages(rootNode);
			}
		}

		private void ResetNodeImages(TreeNode node)
		{
			SetNodeImage((ItemNode)node.Tag, node);
			foreach (TreeNode childNode in node.Nodes)
			{
				ResetNodeImages(childNode);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (GetNodeAt(e.Location) == null)
			{
				SelectedNode = null;
				OnSelectedNodeChanged(null);
			}
		}

		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
		{
			base.OnNodeMouseClick(e);
			// Right-clicking selects the node, so the selection matches the node under the
			// pointer.
			if (e.Button == MouseButtons.Right)
			{
				SelectedNode = e.Node;
			}
		}

		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			base.OnAfterExpand(e);
			SetNodeImage(e.Node);
		}

		protected override void OnAfterCollapse(TreeViewEventArgs e)
		{
			base.OnAfterCollapse(e);
			SetNodeImage(e.Node);
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			// Each selection first copies the node's tree children into its item, so listeners
			// receive an item that matches the tree.
			var item = FixBranch(e.Node);
			OnSelectedNodeChanged(item);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.F2 && LabelEdit && SelectedNode != null)
			{
				SelectedNode.BeginEdit();
			}
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnAfterLabelEdit(e);
		}
	}
}
