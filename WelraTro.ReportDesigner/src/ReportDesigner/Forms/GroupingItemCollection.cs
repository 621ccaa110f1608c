/*
 * A list of GroupingItem tied to one grid. Add and Clear hide the List methods, so they run only
 * when called through this type: Add attaches the grid and positions the button, and Clear
 * disposes every item and then rebuilds the grid panel.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.ReportDesigner.Forms
{
    public class GroupingItemCollection : List<GroupingItem>
    {
        private GroupingGrid m_grid;

        internal GroupingItemCollection(GroupingGrid grid)
            : base()
        {
            this.m_grid = grid;
        }

        public void Add(GroupingItem item)
        {
            item.Grid = m_grid;
            item.UpdateButton();
            base.Add(item);
        }

        public void Clear()
        {
            foreach (GroupingItem i in this)
            {
                ((IDisposable)i).Dispose();
            }
            base.Clear();
            m_grid.UpdateGrid();
        }

        public GroupingItem Find (Guid id)
        {
            // Returns the first item with the given id, or null.
            return Find(item => item.Id == id);
        }
    }
}
