/*
 * Shows a tree of KPI nodes with a toolbar to add, delete and reorder them, and edits a
 * KpiSetInfo's Kpis list alongside the tree. Init stores the set, fills the tree and selects the
 * first root node. The KpiSet getter and the add and delete handlers all use that stored set, so
 * Init must run first. Toolbar clicks, shortcuts, label edits and drag-and-drop change the tree
 * (and, for add and delete, the Kpis list) and then raise KpiUpdated. Tree selection changes are
 * forwarded through SelectedKpiChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WelraTro.Reporting;


using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Framework;

namespace WelraTro.Controls.Configuration
{
    public class KpiListControl : UserControl
    {
        const string DEFAULT_NAME = "New KPI";

        private KpiSetInfo m_kpiSet;

        [Browsable(false)]
        public KpiSetInfo KpiSet
        {
            // Before returning the set, the getter passes its Kpis list to the tree's GetNodes, so
            // the result depends on the tree's current state. Before Init, m_kpiSet is null and
            // this throws.
            get
            {
                m_treeControl.GetNodes(m_kpiSet.Kpis);

                return m_kpiSet;
            }
        }

        public event SelectedNodeChangedEventHandler SelectedKpiChanged;
        public event KpiSetChangedEventHandler KpiUpdated;

        public KpiListControl()
        {
            InitializeComponent();

            m_nodeAdd.Image = Resources.element_add;
            m_nodeDelete.Image = Resources.element_delete;
            m_nodeUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_nodeUp.Image = Resources.element_up;
            m_nodeDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_nodeDown.Image = Resources.element_down;
        }

        public void Init(KpiSetInfo kpiSet)
        {
            m_kpiSet = kpiSet;
            // The image list is assigned before Populate so that nodes are created with images
            // available.
            m_treeControl.ImageList = KpiImageList;
            m_treeControl.Populate(kpiSet.Kpis, new KpiTreeUIHelper(), false);
            m_treeControl.SetVistaTheme();
            UpdateUI();

            if (m_treeControl.Nodes.Count > 0)
                m_treeControl.SelectedNode = m_treeControl.Nodes[0];
        }

        public void SetSelectedNode(ItemNode node)
        {
            // First throws InvalidOperationException when no tree node's Tag matches the given
            // item with ==.
            var kpiNode = m_treeControl.AllNodes.First(tn => (ItemNode)tn.Tag == node);
            m_treeControl.SelectedNode = kpiNode;
        }

        public void UpdateNodeNames()
        {
            m_treeControl.UpdateNodeNames();
        }

        ImageList _KpiImageList;

        /// <summary>
        /// Built on first use and then reused; image indices follow the array order (folder 0,
        /// closed folder 1, gauge 2, warning 3).
        /// </summary>
        ImageList KpiImageList
        {
            get
            {
                if (_KpiImageList == null)
                {
                    _KpiImageList = new ImageList();

                    _KpiImageList.Images.AddRange(new System.Drawing.Image[] {
                        Resources.Img_folder_16,
                        Resources.Img_folder_closed_16,
                        Resources.Img_gauge_16,
                        Resources.Img_warning_16
                    });
                }
                return _KpiImageList;
            }
        }

        private void m_treeControl_SelectedNodeChanged(object sender, SelectedNodeChangedEventArgs e)
        {
            if (SelectedKpiChanged != null)
            {
                // Listeners get fresh arguments built from the tree's node rather than the tree's
                // own event object.
                SelectedKpiChanged(this, new SelectedNodeChangedEventArgs(e.Node));
            }
            UpdateUI();
        }

        /// <summary>
        /// Delete needs a selection, while up and down ask the tree whether the selected node can
        /// move; called after selection, label edits, adds and drops.
        /// </summary>
        void UpdateUI()
        {
            var node = m_treeControl.SelectedNode;

            m_nodeDelete.Enabled = node != null;
            m_nodeUp.Enabled = m_treeControl.CanMoveUp(node);
            m_nodeDown.Enabled = m_treeControl.CanMoveDown(node);

            ResetNodeImages();
        }

        public void ResetNodeImages()
        {
            m_treeControl.ResetNodeImages();
        }

        /// <summary>
        /// Insert and Delete act directly, but Up and Down move a node only with Ctrl held, so
        /// plain arrows keep their normal navigation.
        /// </summary>
        private void m_treeControl_KeyDown(object sender, KeyEventArgs e)
        {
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
                        m_nodeUp_Click(this, EventArgs.Empty);
                    break;
                case Keys.Down:
                    if (e.Control)
                        m_nodeDown_Click(this, EventArgs.Empty);
                    break;
            }
        }

        private void m_treeControl_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A null label means the edit was cancelled, so the model keeps its old name; the cast
            // assumes every tree item is a KpiNode.
            if (e.Label != null)
            {
                ((KpiNode)m_treeControl.GetItem(e.Node)).DisplayName = e.Label;
                UpdateUI();
                SetKpisUpdated();
            }
        }

        private void m_nodeAdd_Click(object sender, EventArgs e)
        {
            // Every text field starts empty, and the default name gives the user a label to rename
            // in place.
            KpiNode newKpi = new KpiNode(string.Empty, DEFAULT_NAME)
            {
                Description = string.Empty,
                Formula = string.Empty,
                Measure = string.Empty,
                DefaultExpressionSet = new WelraTro.Reporting.ExpressionSetReference()
            };

            // The KPI goes into the model list before the tree, and the event below passes the
            // KpiNode itself rather than a tree node.
            m_kpiSet.Kpis.Add(newKpi);

            var newNode = m_treeControl.AddItem(newKpi, null);

            m_treeControl.SelectedNode = newNode;
            UpdateUI();
            SetKpisUpdated();

            if (SelectedKpiChanged != null)
            {
                SelectedKpiChanged(this, new SelectedNodeChangedEventArgs(newKpi));
            }

        }

        private void m_nodeDelete_Click(object sender, EventArgs e)
        {
            var node = m_treeControl.SelectedNode;

            // The prompt shows the node's name. Nothing changes unless the user answers Yes.
            if (node != null && DialogResult.Yes == MsgBox.QuestionBox(this, string.Format(Resources.DeleteExpressionNode, node.Name)))
            {
                m_treeControl.RemoveItem(node);
                // The model item is found through the tree node's Tag, which must be the ItemNode
                // added with it.
                m_kpiSet.Kpis.Remove(node.Tag as ItemNode);
                SetKpisUpdated();
            }
        }

        private void m_nodeUp_Click(object sender, EventArgs e)
        {
            // No CanMoveUp check is made here; only the button's Enabled state from UpdateUI
            // guards the click.
            m_treeControl.MoveUp(m_treeControl.SelectedNode);
            SetKpisUpdated();
        }

        private void m_nodeDown_Click(object sender, EventArgs e)
        {
            m_treeControl.MoveDown(m_treeControl.SelectedNode);
            SetKpisUpdated();
        }

        private void m_treeControl_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The dragged TreeNode itself is the drag payload, which DragEnter, DragOver and
            // DragDrop read back by type.
            m_treeControl.DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void m_treeControl_DragEnter(object sender, DragEventArgs e)
        {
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
            var node = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var pt = m_treeControl.PointToClient(new System.Drawing.Point(e.X, e.Y));
            var curNode = m_treeControl.GetNodeAt(pt);

            if (node == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Hovering over empty space allows the drop, which DragDrop turns into appending at
            // root level.
            if (curNode == null)
            {
                e.Effect = DragDropEffects.Move;
                return;
            }
            // Bringing the neighbours into view scrolls the tree while the pointer nears an edge.
            if (curNode.PrevVisibleNode != null)
                curNode.PrevVisibleNode.EnsureVisible();
            if (curNode.NextVisibleNode != null)
                curNode.NextVisibleNode.EnsureVisible();

            var parentNode = curNode;

            // Walking up from the target refuses a drop onto any descendant of the dragged node,
            // which would make the node its own ancestor.
            while ((parentNode = parentNode.Parent) != null)
            {
                if (parentNode == node)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }
            curNode.Expand();
            curNode.EnsureVisible();
            // Selecting the hover target marks the node the drop will land after.
            m_treeControl.SelectedNode = curNode;

            e.Effect = DragDropEffects.Move;
        }

        private void m_treeControl_DragDrop(object sender, DragEventArgs e)
        {
            var node = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var pt = m_treeControl.PointToClient(new System.Drawing.Point(e.X, e.Y));
            var curNode = m_treeControl.GetNodeAt(pt);

            if (node != null && node != curNode)
            {
                // The node is removed before Index is read, so the index already reflects the
                // removal. Example: root nodes A, B, C with A dropped on C leaves B at 0 and C at
                // 1, and A is inserted at 2, giving B, C, A.
                node.Remove();

                // Insertion always goes into the root collection, even when the target is nested.
                if (curNode != null)
                    m_treeControl.Nodes.Insert((curNode.Index + 1), node);
                else
                    m_treeControl.Nodes.Add(node);
                node.EnsureVisible();
                UpdateUI();
                SetKpisUpdated();
            }
        }

        void SetKpisUpdated()
        {
            // Handlers get no details of the change, only notice that the set was updated.
            if (KpiUpdated != null)
            {
                KpiUpdated(this, new KpiSetChangedEventArgs());
            }
        }

        private IContainer components;
        private ImageList itemImages;
        private TreeControl m_treeControl;
        private ToolStrip treeToolBar;
        private ToolStripButton m_nodeAdd;
        private ToolStripButton m_nodeDelete;
        private ToolStripButton m_nodeUp;
        private ToolStripButton m_nodeDown;

        /// <summary>
        /// The components container owns itemImages, so disposing it also releases that list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tree's drag handlers and AfterLabelEdit depend on AllowDrop and LabelEdit being set
        /// here. The constructor replaces the button images after this runs, and Init replaces the
        /// tree's image list with KpiImageList.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KpiListControl));
            TreeControl.DefaultUIHelper defaultUIHelper = new TreeControl.DefaultUIHelper();
            this.itemImages = new ImageList(this.components);
            this.treeToolBar = new ToolStrip();
            this.m_nodeAdd = new ToolStripButton();
            this.m_nodeDelete = new ToolStripButton();
            this.m_nodeUp = new ToolStripButton();
            this.m_nodeDown = new ToolStripButton();
            this.m_treeControl = new TreeControl();
            this.treeToolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // itemImages
            // 
            this.itemImages.ImageStream = (ImageListStreamer)resources.GetObject("itemImages.ImageStream");
            this.itemImages.TransparentColor = System.Drawing.Color.Transparent;
            this.itemImages.Images.SetKeyName(0, "folder.png");
            this.itemImages.Images.SetKeyName(1, "folder_closed.png");
            this.itemImages.Images.SetKeyName(2, "column.png");
            this.itemImages.Images.SetKeyName(3, "column_add_before.png");
            this.itemImages.Images.SetKeyName(4, "currency_dollar.png");
            this.itemImages.Images.SetKeyName(5, "gauge.png");
            this.itemImages.Images.SetKeyName(6, "branch.png");
            this.itemImages.Images.SetKeyName(7, "element.png");
            this.itemImages.Images.SetKeyName(8, "gear_view.png");
            this.itemImages.Images.SetKeyName(9, "clock.png");
            this.itemImages.Images.SetKeyName(10, "power-drill.png");
            // 
            // treeToolBar
            // 
            resources.ApplyResources(this.treeToolBar, "treeToolBar");
            this.treeToolBar.GripStyle = ToolStripGripStyle.Hidden;
            this.treeToolBar.Items.AddRange(new ToolStripItem[] {
                this.m_nodeAdd,
                this.m_nodeDelete,
                this.m_nodeUp,
                this.m_nodeDown});
            this.treeToolBar.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.treeToolBar.Name = "treeToolBar";
            // 
            // m_nodeAdd
            // 
            resources.ApplyResources(this.m_nodeAdd, "m_nodeAdd");
            this.m_nodeAdd.Name = "m_nodeAdd";
            this.m_nodeAdd.Click += new EventHandler(this.m_nodeAdd_Click);
            // 
            // m_nodeDelete
            // 
            resources.ApplyResources(this.m_nodeDelete, "m_nodeDelete");
            this.m_nodeDelete.Name = "m_nodeDelete";
            this.m_nodeDelete.Click += new EventHandler(this.m_nodeDelete_Click);
            // 
            // m_nodeUp
            // 
            resources.ApplyResources(this.m_nodeUp, "m_nodeUp");
            this.m_nodeUp.Name = "m_nodeUp";
            this.m_nodeUp.Click += new EventHandler(this.m_nodeUp_Click);
            // 
            // m_nodeDown
            // 
            resources.ApplyResources(this.m_nodeDown, "m_nodeDown");
            this.m_nodeDown.Name = "m_nodeDown";
            this.m_nodeDown.Click += new EventHandler(this.m_nodeDown_Click);
            // 
            // m_treeControl
            // 
            resources.ApplyResources(this.m_treeControl, "m_treeControl");
            this.m_treeControl.AllowDrop = true;
            this.m_treeControl.FullRowSelect = true;
            this.m_treeControl.Helper = defaultUIHelper;
            this.m_treeControl.HideSelection = false;
            this.m_treeControl.HotTracking = true;
            this.m_treeControl.LabelEdit = true;
            this.m_treeControl.Name = "m_treeControl";
            this.m_treeControl.SelectedItem = null;
            this.m_treeControl.ShowLines = false;
            this.m_treeControl.SelectedNodeChanged += new SelectedNodeChangedEventHandler(this.m_treeControl_SelectedNodeChanged);
            this.m_treeControl.AfterLabelEdit += new NodeLabelEditEventHandler(this.m_treeControl_AfterLabelEdit);
            this.m_treeControl.ItemDrag += new ItemDragEventHandler(this.m_treeControl_ItemDrag);
            this.m_treeControl.DragDrop += new DragEventHandler(this.m_treeControl_DragDrop);
            this.m_treeControl.DragEnter += new DragEventHandler(this.m_treeControl_DragEnter);
            this.m_treeControl.DragOver += new DragEventHandler(this.m_treeControl_DragOver);
            this.m_treeControl.KeyDown += new KeyEventHandler(this.m_treeControl_KeyDown);
            // 
            // KpiListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_treeControl);
            this.Controls.Add(this.treeToolBar);
            this.Name = "KpiListControl";
            this.treeToolBar.ResumeLayout(false);
            this.treeToolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
