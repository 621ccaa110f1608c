/*
 * A PropertyGrid with extra keyboard handling and a Reset context menu. ProcessKeyPreview handles
 * Control-only key-downs on the selected item: one key code resets the property when
 * ResetOnCtrlDelete is set, and C and V call Copy and Paste on descriptors that implement
 * ICopyableValueDescriptor. ProcessCmdKey makes Tab and Shift+Tab move through the visible
 * property rows and wrap at the ends. The context menu opens only when the selected property can
 * be reset.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace WelraTro.Controls
{
    public class PropertyGridEx : PropertyGrid
    {
        private const int WM_KEYDOWN = 0x100;

        [DefaultValue(true)]
        [Description("Gets or sets whether to reset a value when Control + Delete/Backspace is pressed")]
        public bool ResetOnCtrlDelete { get { return this.m_resetOnDelete; } set { this.m_resetOnDelete = value; } }
        bool m_resetOnDelete = true;

        public PropertyGridEx()
        {
            this.InitializeComponent();
            this.ContextMenuStrip = this.m_contextMenu;
        }
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // An exact match, so Ctrl combined with Shift or Alt is left to the base class.
            if (m.Msg == WM_KEYDOWN && ModifierKeys == Keys.Control)
            {
                GridItem item = this.SelectedGridItem;
                if (item != null)
                {
                    int vkCode = m.WParam.ToInt32();
                    if (vkCode == 46 && this.m_resetOnDelete)
                    {
                        this.ResetSelectedProperty();
                    }
                    else
                    {
                        // Only descriptors that implement this interface support copy and paste;
                        // any other key, or any other descriptor, falls through to the base class.
                        ICopyableValueDescriptor descriptor = item.PropertyDescriptor as ICopyableValueDescriptor;
                        if (descriptor != null)
                        {
                            Cursor = Cursors.WaitCursor;
                            bool result = false;
                            try
                            {
                                if (vkCode == 67) // Ctrl+C (copy)
                                {
                                    result = descriptor.Copy(this.SelectedObject);
                                }
                                else if (vkCode == 86 && (result = descriptor.Paste(this.SelectedObject))) // Ctrl+V (paste)
                                {
                                    item.Select();
                                }
                            }
                            finally
                            {
                                Cursor = Cursors.Default;
                            }
                            // The key is consumed only when Copy or Paste reports success;
                            // otherwise the grid handles it as usual.
                            if (result)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return base.ProcessKeyPreview(ref m);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Keys.LButton (1) OR Keys.Back (8) gives 9, the same code as Keys.Tab, so the second
            // test matches Shift+Tab.
            if (keyData == Keys.Tab || keyData == (Keys.LButton | Keys.Back | Keys.Shift))
            {
                GridItem current = this.SelectedGridItem;
                if (current != null)
                {
                    GridItem root = current;
                    while (root.Parent != null) root = root.Parent;

                    var items = new List<GridItem>();
                    this.AddExpandedItems(root, items); // finds all expanded items
                    if (items.Count > 0)
                    {
                        // IndexOf gives -1 when the current row is not in the list, for example a
                        // category row. Tab then moves to 0, and Shift+Tab moves to -2, which
                        // wraps to the last row.
                        int index = items.IndexOf(current);
                        bool isShift = (keyData & Keys.Shift) == Keys.Shift;
                        index += (isShift ? -1 : 1);

                        // Wraps around in both directions, so Tab on the last row goes to the
                        // first and Shift+Tab on the first goes to the last.
                        if (index < 0) index = items.Count - 1;
                        if (index >= items.Count) index = 0;
                        items[index].Select();
                        return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Walks the tree depth-first in display order. Only rows with a PropertyDescriptor are
        /// collected, which leaves out the root and category rows, and the walk goes into a row's
        /// children only when that row is expanded.
        /// </summary>
        private void AddExpandedItems(GridItem parent, IList<GridItem> items)
        {
            if (parent.PropertyDescriptor != null)
                items.Add(parent);

            if (parent.Expanded)
            {
                foreach (GridItem item in parent.GridItems)
                    this.AddExpandedItems(item, items);
            }
        }

        #region Designer
        private ContextMenuStrip m_contextMenu;
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem ResetMenuItem;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ResetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_contextMenu
            // 
            this.m_contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ResetMenuItem});
            this.m_contextMenu.Name = "ContextMenu";
            this.m_contextMenu.Size = new System.Drawing.Size(103, 26);
            this.m_contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenu_Opening);
            // 
            // ResetMenuItem
            // 
            this.ResetMenuItem.Name = "ResetMenuItem";
            this.ResetMenuItem.Size = new System.Drawing.Size(102, 22);
            this.ResetMenuItem.Text = "Reset";
            this.ResetMenuItem.Click += new System.EventHandler(this.ResetMenuItem_Click);
            this.m_contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void ResetMenuItem_Click(object sender, EventArgs e)
        {
            this.ResetSelectedProperty();
        }

        /// <summary>
        /// The menu opens only when a property row is selected and its descriptor reports that the
        /// value can be reset; otherwise opening is cancelled.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            GridItem item = this.SelectedGridItem;
            if (item != null && item.PropertyDescriptor != null && item.PropertyDescriptor.CanResetValue(this.SelectedObject))
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        } 
        #endregion
    }
}
