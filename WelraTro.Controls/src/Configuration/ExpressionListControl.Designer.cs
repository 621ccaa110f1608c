namespace WelraTro.Controls.Configuration
{
    partial class ExpressionListControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList itemImages;
        private TreeControl m_treeControl;
        private System.Windows.Forms.ToolStrip treeToolBar;
        private System.Windows.Forms.ToolStripButton m_nodeAdd;
        private System.Windows.Forms.ToolStripButton m_nodeDelete;
        private System.Windows.Forms.ToolStripButton m_nodeUp;
        private System.Windows.Forms.ToolStripButton m_nodeDown;
        private System.Windows.Forms.ContextMenuStrip treeContextMenu;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem m_deleteContextMenuItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ToolStripMenuItem renameContextMenuItem;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpressionListControl));
            TreeControl.DefaultUIHelper defaultUIHelper = new TreeControl.DefaultUIHelper();
            this.itemImages = new System.Windows.Forms.ImageList(this.components);
            this.treeToolBar = new System.Windows.Forms.ToolStrip();
            this.m_nodeAdd = new System.Windows.Forms.ToolStripButton();
            this.m_nodeDelete = new System.Windows.Forms.ToolStripButton();
            this.m_nodeUp = new System.Windows.Forms.ToolStripButton();
            this.m_nodeDown = new System.Windows.Forms.ToolStripButton();
            this.m_treeControl = new TreeControl();
            this.treeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_deleteContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            renameContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeToolBar.SuspendLayout();
            this.treeContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // renameContextMenuItem
            // 
            resources.ApplyResources(renameContextMenuItem, "renameContextMenuItem");
            renameContextMenuItem.Name = "renameContextMenuItem";
            renameContextMenuItem.Click += new System.EventHandler(this.m_nodeRename_Click);
            // 
            // itemImages
            // 
            this.itemImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("itemImages.ImageStream")));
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
            this.treeToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.treeToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_nodeAdd,
            this.m_nodeDelete,
            this.m_nodeUp,
            this.m_nodeDown});
            this.treeToolBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.treeToolBar.Name = "treeToolBar";
            // 
            // m_nodeAdd
            // 
            resources.ApplyResources(this.m_nodeAdd, "m_nodeAdd");
            this.m_nodeAdd.Name = "m_nodeAdd";
            this.m_nodeAdd.Click += new System.EventHandler(this.m_nodeAdd_Click);
            // 
            // m_nodeDelete
            // 
            resources.ApplyResources(this.m_nodeDelete, "m_nodeDelete");
            this.m_nodeDelete.Name = "m_nodeDelete";
            this.m_nodeDelete.Click += new System.EventHandler(this.m_nodeDelete_Click);
            // 
            // m_nodeUp
            // 
            resources.ApplyResources(this.m_nodeUp, "m_nodeUp");
            this.m_nodeUp.Name = "m_nodeUp";
            this.m_nodeUp.Click += new System.EventHandler(this.m_nodeUp_Click);
            // 
            // m_nodeDown
            // 
            resources.ApplyResources(this.m_nodeDown, "m_nodeDown");
            this.m_nodeDown.Name = "m_nodeDown";
            this.m_nodeDown.Click += new System.EventHandler(this.m_nodeDown_Click);
            // 
            // m_treeControl
            // 
            resources.ApplyResources(this.m_treeControl, "m_treeControl");
            this.m_treeControl.AllowDrop = true;
            this.m_treeControl.ContextMenuStrip = this.treeContextMenu;
            this.m_treeControl.FullRowSelect = true;
            this.m_treeControl.Helper = defaultUIHelper;
            this.m_treeControl.HideSelection = false;
            this.m_treeControl.HotTracking = true;
            this.m_treeControl.LabelEdit = true;
            this.m_treeControl.Name = "m_treeControl";
            this.m_treeControl.SelectedItem = null;
            this.m_treeControl.ShowLines = false;
            this.m_treeControl.SelectedNodeChanged += new SelectedNodeChangedEventHandler(this.m_treeControl_SelectedNodeChanged);
            this.m_treeControl.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_treeControl_AfterLabelEdit);
            this.m_treeControl.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.m_treeControl_ItemDrag);
            this.m_treeControl.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_treeControl_DragDrop);
            this.m_treeControl.DragEnter += new System.Windows.Forms.DragEventHandler(this.m_treeControl_DragEnter);
            this.m_treeControl.DragOver += new System.Windows.Forms.DragEventHandler(this.m_treeControl_DragOver);
            this.m_treeControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_treeControl_KeyDown);
            // 
            // treeContextMenu
            // 
            resources.ApplyResources(this.treeContextMenu, "treeContextMenu");
            this.treeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            renameContextMenuItem,
            this.toolStripSeparator2,
            this.m_deleteContextMenuItem});
            this.treeContextMenu.Name = "treeContextMenu";
            this.treeContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.treeContextMenu_Opening);
            this.treeContextMenu.Opened += new System.EventHandler(this.treeContextMenu_Opened);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // m_deleteContextMenuItem
            // 
            resources.ApplyResources(this.m_deleteContextMenuItem, "m_deleteContextMenuItem");
            this.m_deleteContextMenuItem.Name = "m_deleteContextMenuItem";
            this.m_deleteContextMenuItem.Click += new System.EventHandler(this.m_nodeDelete_Click);
            // 
            // ExpressionListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_treeControl);
            this.Controls.Add(this.treeToolBar);
            this.Name = "ExpressionListControl";
            this.treeToolBar.ResumeLayout(false);
            this.treeToolBar.PerformLayout();
            this.treeContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
