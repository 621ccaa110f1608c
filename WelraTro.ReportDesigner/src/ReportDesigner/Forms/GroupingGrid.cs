/*
 * A ruler control that draws spreadsheet row numbers or column labels on an inner DrawingPanel and
 * hosts one push-style RadioButton per GroupingItem as a draggable group band. Orientation sets
 * the DrawingHelper's axis masks, so the same code serves rows (vertical) and columns
 * (horizontal). UpdateGrid rebuilds the panel's children from the items that fit, then calls
 * OnSizeChanged, which sizes the panel as GridSize times the cell counts from GetGridSize. Items
 * report clicks, edits and deletions back through OnGroupSelected, OnGroupChanged and DeleteItem,
 * which raise GroupSelected and GroupChanged. Adding items does not put their buttons on the
 * panel; that happens only in UpdateGrid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Toolkit;

namespace WelraTro.ReportDesigner.Forms
{
    public class GroupingGrid : UserControl
    {
        /// <summary>
        /// Padding that is added to the end of the size of the workspace so you can move a button that is outside of the 
        /// main workspace into view.
        /// </summary>
        private const int WorkspacePadding = 5;

        /// <summary>
        /// Starts at the enum default Horizontal, which matches both the DefaultValue below and the
        /// initial masks in DrawingHelper.
        /// </summary>
        private Orientation m_orientation;
        /// <summary>
        /// Pixel size of one header cell. The width is the step along a horizontal axis and the
        /// height the step along a vertical one.
        /// </summary>
        private Size m_gridSize = new Size(64, 21);
        private Color m_gridColor = SystemColors.ActiveBorder;
        private Color m_color1 = SystemColors.Control;
        private Color m_color2 = SystemColors.Control;

        private DrawingHelper m_drawing;
        private GroupingItemCollection m_items;

        private IContainer components = null;
        private DrawingPanel m_gridPanel;

        public GroupingGrid()
        {
            // DrawingHelper only reads m_gridPanel when it is used, so it can be created before
            // InitializeComponent creates the panel.
            this.m_drawing = new DrawingHelper(this);
            this.m_items = new GroupingItemCollection(this);
            this.InitializeComponent();
        }

        [DefaultValue(Orientation.Horizontal)]
        public Orientation Orientation
        {
            get
            {
                return this.m_orientation;
            }
            set
            {
                this.m_orientation = value;
                // The helper's getter reads Orientation back from the grid, and its setter only
                // swaps the axis masks, so m_orientation must be stored first. Existing item
                // buttons keep their bounds until their UpdateButton runs.
                this.m_drawing.IsVertical = value == Orientation.Vertical;
                this.Invalidate();
            }
        }

        [DefaultValue(typeof(Size), "64,21")]
        public Size GridSize
        {
            get
            {
                return this.m_gridSize;
            }
            set
            {
                this.m_gridSize = value;
                this.Invalidate();
            }
        }

        [DefaultValue(typeof(SystemColors), "ActiveBorder"), Description("Grid color"), Category("Appearance")]
        public Color GridColor
        {
            get
            {
                return this.m_gridColor;
            }
            set
            {
                this.m_gridColor = value;
                this.Invalidate();
            }
        }

        [DefaultValue(typeof(SystemColors), "Control"), Description("The first gradient color."), Category("Appearance")]
        public Color HeaderGradientTop
        {
            get
            {
                return this.m_color1;
            }
            set
            {
                this.m_color1 = value;
                this.Invalidate();
            }
        }

        [DefaultValue(typeof(SystemColors), "Control"), Description("The second gradient color."), Category("Appearance")]
        public Color HeaderGradientBottom
        {
            get
            {
                return this.m_color2;
            }
            set
            {
                this.m_color2 = value;
                this.Invalidate();
            }
        }

        public DrawingPanel Panel
        {
            get
            {
                return this.m_gridPanel;
            }
        }

        public GroupingItemCollection Items
        {
            get
            {
                return this.m_items;
            }
        }

        /// <summary>
        /// The getter returns the first item whose button is checked. The buttons are AutoCheck
        /// radio buttons on one panel, so checking one clears its siblings. Setting null unchecks
        /// the current selection; setting an item checks its button.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GroupingItem SelectedGroup
        {
            get
            {
                foreach (GroupingItem i in this.m_items)
                {
                    if (i.Selected)
                    {
                        return i;
                    }
                }

                return null;
            }
            set
            {
                if (value == null)
                {
                    var old = this.SelectedGroup;
                    if (old != null)
                    {
                        old.Selected = false;
                        return;
                    }
                }
                else
                {
                    value.Selected = true;
                }
            }
        }

        /// <summary>
        /// Reads Guid.Empty when nothing is selected. Setting an id that no item has changes
        /// nothing, and in particular does not clear the selection.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid SelectedId
        {
            get
            {
                if (this.SelectedGroup != null)
                {
                    return this.SelectedGroup.Id;
                }
                else
                {
                    return Guid.Empty;
                }
            }
            set
            {
                var item = this.m_items.Find(value);
                if (item != null)
                {
                    item.Selected = true;
                }
            }
        }

        [Browsable(false)]
        internal DrawingHelper Drawing
        {
            get
            {
                return this.m_drawing;
            }
        }

        /// <summary>
        /// Rebuilds the panel from scratch. Controls.Clear detaches the buttons without disposing
        /// them, since the items own them. Only MaxItems are added back, so groups beyond the size
        /// limit get no button. The elapsed time is then logged.
        /// </summary>
        public void UpdateGrid()
        {
            var pm = Stopwatch.StartNew();

            this.m_gridPanel.SuspendLayout();
            this.m_gridPanel.Controls.Clear();
            foreach (var i in this.MaxItems)
            {
                this.m_gridPanel.Controls.Add(i.Button);
            }

            // Recomputes the panel size for the new item set, even though the control's own size
            // has not changed.
            this.OnSizeChanged(EventArgs.Empty);
            this.m_gridPanel.ResumeLayout();
            Logger.Performance.LogVerbose(pm);
        }

        /// <summary>
        /// Scrolls to the first group whose From..To range includes the given 1-based index.
        /// Nothing happens if no group covers it.
        /// </summary>
        public void ScrollGroupIntoView(int rowOrColumn)
        {
            var item = this.Items.Find(i => i.Contains(rowOrColumn));
            if (item != null)
            {
                this.ScrollControlIntoView(item.Button);
            }
        }

        #region Private Methods

        /// <summary>
        /// The Where is lazy, so the limit is recomputed on each enumeration. With the default
        /// 64x21 cells, horizontal gives 31692/64 = 495, so items with To &lt; 495 are kept;
        /// vertical gives 31692/21 = 1509.
        /// </summary>
        private IEnumerable<GroupingItem> MaxItems
        {
            get
            {
                // Get the maximum size possible for panel.
                // System.Drawing.Size values are of type Int32. A single control cannot exceed 32,767 pixels in height or width.
                // http://msdn.microsoft.com/en-us/library/system.drawing.size.aspx
                int maxSize = 31692 / (m_drawing.IsVertical ? GridSize.Height : GridSize.Width);

                // Calculate items out of bounds
                return m_items.Where(i => i.To < maxSize);
            }
        }

        /// <summary>
        /// Returns the workspace size in cells, not pixels. Along the axis it is the largest To
        /// plus WorkspacePadding; across it is the largest Level plus one. Example: horizontal
        /// items To 10 at Level 0 and To 20 at Level 2 give (25, 3). With no items the result is
        /// (5, 1).
        /// </summary>
        private Size GetGridSize()
        {
            int level = 0;
            int size = 0;

            foreach (var item in this.MaxItems)
            {
                if (item.Level > level)
                {
                    level = item.Level;
                }

                if (item.To > size)
                {
                    size = item.To;
                }
            }

            if (this.m_drawing.IsVertical)
            {
                return new Size(level += 1, size + WorkspacePadding);
            }
            else
            {
                return new Size(size + WorkspacePadding, level += 1);
            }
        }

        /// <summary>
        /// Removes the item from the list and raises GroupChanged with Deleted true. The button
        /// stays on the panel until the next UpdateGrid.
        /// </summary>
        internal void DeleteItem (GroupingItem item)
        {
            this.m_items.Remove(item);
            this.OnGroupChanged(item, true);
        }

        internal void OnGroupSelected(GroupingItem item)
        {
            if (GroupSelected != null)
            {
                GroupSelected(this, new GroupSelectedEventArgs(item));
            }
        }

        internal void OnGroupChanged(GroupingItem item, bool deleted)
        {
            if (GroupChanged != null)
            {
                GroupChanged(this, new GroupChangedEventArgs(item, deleted));
            }
        }

        #endregion

        #region Events

        public event GroupSelectedEventHandler GroupSelected;
        public event GroupChangedEventHandler GroupChanged;

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Panel size is cells × GridSize plus a 2-pixel border, then raised to at least ClientSize
        /// minus one pixel in each dimension, because Max keeps the larger value. Example: cells
        /// (25, 3) at 64x21 give (1600, 63) + 2 = (1602, 65); with an 800x100 client the panel
        /// becomes (1602, 99).
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            Size s = m_drawing.Multiply(GridSize, GetGridSize());

            // Add a border to grid
            s += new Size(2, 2);

            // Remove offset
            Size offset = ClientSize - new Size(1, 1);

            // Limit size to window
            s = m_drawing.Max(s, offset);

            m_gridPanel.Size = s;

            base.OnSizeChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        
        #endregion

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupingGrid));
            m_gridPanel = new DrawingPanel();
            SuspendLayout();
            // 
            // m_gridPanel
            // 
            resources.ApplyResources(m_gridPanel, "m_gridPanel");
            m_gridPanel.Name = "m_gridPanel";
            m_gridPanel.Paint += new PaintEventHandler(m_gridPanel_Paint);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(m_gridPanel);
            DoubleBuffered = true;
            Name = "GroupingGrid";
            ResumeLayout(false);
        }

        #region Drawing

        /// <summary>
        /// The paint handler draws the header strip and grid lines. When the clip is the whole
        /// panel, it is cut down to the part visible through this control, offset by the panel's
        /// position (negative once scrolled), so that only visible cells are drawn.
        /// </summary>
        private void m_gridPanel_Paint(object sender, PaintEventArgs e)
        {
            var paintArea = e.ClipRectangle;
            if (e.ClipRectangle == m_gridPanel.ClientRectangle)
            {
                Rectangle visible = ClientRectangle;
                visible.Offset(-m_gridPanel.Left, -m_gridPanel.Top);
                paintArea.Intersect(visible);
            }
            var pm = PerfMon.StartNew();
            var g = e.Graphics;
            g.Clear(BackColor);

            // Transform keeps only the along-axis extent of the panel. Horizontally this gives (W,
            // 0) + (64, 21): a strip one cell thick that runs one cell past the panel.
            Rectangle panelBorder = new Rectangle(Point.Empty, m_drawing.Transform(m_gridPanel.ClientSize) + GridSize);
            using (SolidBrush brush1 = new SolidBrush(m_color1))
            {
                g.FillRectangle(brush1, panelBorder);
            }

            using (Pen pen1 = new Pen(m_gridColor))
            {
                g.DrawRectangle(pen1, panelBorder);

                // pointMax holds the number of whole cells across the paint area, along the axis
                // only; the cross component is zeroed. start is the first cell index at the area's
                // left or top edge. Example: X = 130 with 64-pixel cells gives start 2.
                Point pointMax = m_drawing.Transform(new Point(paintArea.Size.Width / GridSize.Width, paintArea.Size.Height / GridSize.Height));
                int start = (m_drawing.IsVertical ? paintArea.Y : paintArea.X) / (m_drawing.IsVertical ? GridSize.Height : GridSize.Width);
                // Two extra cells cover the partly visible cells at both ends of the area. The
                // loop draws the indexes start through start + end − 1.
                int end = Math.Max(pointMax.X, pointMax.Y) + 2;

                // An inverted transform keeps only the cross-axis extent of the panel, for example
                // (0, H) when horizontal. Each grid line therefore spans the full thickness of the
                // panel.
                Point panelRange = new Point(m_drawing.Transform(m_gridPanel.ClientSize, true));

                Font font = Font;

                for (int i = start; i < start + end; i++)
                {
                    // Horizontal cell i starts at (i × width, 0); vertical cell i starts at (0, i
                    // × height).
                    Point gridMargin = m_drawing.Transform(new Point(GridSize.Width * i, GridSize.Height * i));

                    // The label is for the 1-based row or column i + 1, with the other coordinate
                    // passed as 0 to ExcelAddress.
                    string cellName = m_drawing.IsVertical
                        ? ExcelAddress.ToRangeString(i + 1, 0)
                        : ExcelAddress.ToRangeString(0, i + 1);

                    TextRenderer.DrawText(g, cellName, font, new Rectangle(gridMargin, GridSize), SystemColors.WindowText, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

                    g.DrawLine(pen1, gridMargin.X, gridMargin.Y, gridMargin.X + panelRange.X, gridMargin.Y + panelRange.Y);
                }
                Logger.Performance.LogVerbose((m_drawing.IsVertical ? "Vertical" : "Horizontal") + string.Format(" Paint from {0} to {1} took: ", start, start + end) + pm, new object[0]);
            }
        }

        /// <summary>
        /// The panel's Paint handler clears the whole surface itself, so background erasing is
        /// suppressed. Together with double buffering this avoids drawing the surface twice.
        /// </summary>
        public class DrawingPanel : Panel
        {
            public DrawingPanel()
            {
                DoubleBuffered = true;
            }            

            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }         
        }

        /// <summary>
        /// Axis abstraction shared by the grid and its items. m_transform is the unit mask for the
        /// axis along which groups extend, and m_invert is the mask for the cross axis.
        /// Transform(p, preserve) takes the along-axis part from p and the cross part from
        /// preserve. Example: horizontal, Transform((100, 50), (0, 21)) gives (100, 21). This is
        /// how drags are held to one axis.
        /// </summary>
        internal class DrawingHelper
        {
            private GroupingGrid m_grid;

            private Point m_transform = new Point(1, 0);
            private Point m_invert = new Point(0, 1);

            internal DrawingHelper(GroupingGrid grid)
            {
                this.m_grid = grid;
            }

            private DrawingPanel Panel
            {
                get
                {
                    return this.m_grid.m_gridPanel;
                }
            }

            public Point MousePosition
            {
                get
                {
                    // Gives the cursor position in panel client coordinates, which is the space
                    // that button bounds and the grid math use.
                    return this.Panel.PointToClient(Control.MousePosition);
                }
            }

            public bool IsVertical
            {
                get
                {
                    return this.m_grid.Orientation == Orientation.Vertical;
                }
                // Only GroupingGrid.Orientation calls this setter. It swaps the masks but not the
                // value the getter reads.
                internal set
                {
                    if (value)
                    {
                        this.m_transform = new Point(0, 1);
                        this.m_invert = new Point(1, 0);
                    }
                    else
                    {
                        this.m_transform = new Point(1, 0);
                        this.m_invert = new Point(0, 1);
                    }
                }
            }

            public Size GridSize
            {
                get
                {
                    return this.m_grid.GridSize;
                }
            }

            public Size Transform(Size s)
            {
                return this.Transform(s, false);
            }

            public Size Transform(Size p, Size preserve)
            {
                return new Size(this.Transform((Point)p, (Point)preserve));
            }

            /// <summary>
            /// With invert set, the masks swap roles: the along-axis part now comes from preserve
            /// and the cross part from p.
            /// </summary>
            public Size Transform(Size p, Size preserve, bool invert)
            {
                return new Size(this.Transform((Point)p, (Point)preserve, invert ? this.m_invert : this.m_transform, invert ? this.m_transform : this.m_invert));
            }

            public Size Transform(Size s, bool invert)
            {
                return this.Transform(s, Size.Empty, invert);
            }

            public Point Transform(Point p)
            {
                return this.Transform(p, Point.Empty);
            }

            public Point Transform(Point p, Point preserve)
            {
                return this.Transform(p, preserve, this.m_transform, this.m_invert);
            }

            public Point Transform(Point p, Point preserve, Point transform, Point invert)
            {
                var x = (p.X * transform.X) + (preserve.X * invert.X);
                var y = (p.Y * transform.Y) + (preserve.Y * invert.Y);
                return new Point(x, y);
            }

            public Point Limit (Point p)
            {
                return this.Limit(p, Size.Empty);
            }

            /// <summary>
            /// Clamps each coordinate to between 0 and (last whole cell edge − s). Example: client
            /// width 650 with 64-pixel cells gives 640; with s.Width 128 the limit is 512. If s is
            /// larger than the panel, Max brings the result to 0.
            /// </summary>
            public Point Limit(Point p, Size s)
            {
                var x = Math.Max(Math.Min(p.X, (this.Panel.ClientSize.Width / this.GridSize.Width) * this.GridSize.Width - s.Width), 0);
                var y = Math.Max(Math.Min(p.Y, (this.Panel.ClientSize.Height / this.GridSize.Height) * this.GridSize.Height - s.Height), 0);
                return new Point(x, y);
            }

            public Point Max(Point p1, Point p2)
            {
                return (Point)this.Max((Size)p1, (Size)p2);
            }

            /// <summary>
            /// Takes the larger value of each component separately, so the result may mix
            /// components from both inputs.
            /// </summary>
            public Size Max(Size s1, Size s2)
            {
                return new Size(Math.Max(s1.Width, s2.Width), Math.Max(s1.Height, s2.Height));
            }

            public Point Min(Point p1, Point p2)
            {
                return (Point)this.Min((Size)p1, (Size)p2);
            }

            public Size Min(Size s1, Size s2)
            {
                return new Size(Math.Min(s1.Width, s2.Width), Math.Min(s1.Height, s2.Height));
            }

            public Size SnapToGrid(Size s)
            {
                return new Size(this.SnapToGrid(new Point(s)));
            }

            public Point SnapToGrid (Point p)
            {
                return this.GridToPoint(this.PointToGrid(p));
            }

            /// <summary>
            /// Rounds to the nearest cell boundary and makes the index 1-based. Example: x = 100,
            /// width 64 gives round(1.5625) = 2, plus 1 = 3. Math.Round sends exact midpoints to
            /// the even neighbour.
            /// </summary>
            internal Point PointToGrid(Point p)
            {
                var x = (int)Math.Round((double)p.X / (double)this.GridSize.Width) + 1;
                var y = (int)Math.Round((double)p.Y / (double)this.GridSize.Height) + 1;
                return new Point(x, y);
            }

            /// <summary>
            /// Inverse of PointToGrid: cell 3 with width 64 gives (3 − 1) × 64 = 128.
            /// SnapToGrid(100) therefore returns 128.
            /// </summary>
            internal Point GridToPoint(Point p)
            {
                var x = (p.X - 1) * this.GridSize.Width;
                var y = (p.Y - 1) * this.GridSize.Height;
                return new Point(x, y);
            }

            public Size Multiply(Size s, int n)
            {
                return new Size(s.Width * n, s.Height * n);
            }

            public Size Multiply(Size s1, Size s2)
            {
                return new Size(s1.Width * s2.Width, s1.Height * s2.Height);
            }

            /// <summary>
            /// Picks the coordinate along the axis: X when horizontal, Y when vertical.
            /// </summary>
            public int GetValue(Point p)
            {
                return (p.X * this.m_transform.X) + (p.Y * this.m_transform.Y);
            }
        }

        #endregion
    }

    public delegate void GroupSelectedEventHandler(object sender, GroupSelectedEventArgs e);
    public delegate void GroupChangedEventHandler(object sender, GroupChangedEventArgs e);

    public class GroupSelectedEventArgs : EventArgs
    {
        public GroupingItem Item
        {
            get;
            private set;
        }

        public GroupSelectedEventArgs(GroupingItem item)
        {
            this.Item = item;
        }
    }

    /// <summary>
    /// Deleted is true only when the event is raised from GroupingGrid.DeleteItem.
    /// </summary>
    public class GroupChangedEventArgs : EventArgs
    {
        public GroupingItem Item
        {
            get;
            private set;
        }

        public bool Deleted
        {
            get;
            private set;
        }

        public GroupChangedEventArgs(GroupingItem item)
            : this(item, false)
        {
        }

        public GroupChangedEventArgs(GroupingItem item, bool deleted)
        {
            this.Item = item;
            this.Deleted = deleted;
        }
    }
}
