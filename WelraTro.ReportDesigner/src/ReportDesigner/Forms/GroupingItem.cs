/*
 * One group band covering the 1-based cells From..To at nesting Level, shown as a push-style
 * RadioButton on the grid's panel. UpdateButton places the button from From, To and Level through
 * the grid's DrawingHelper. The mouse handlers let a checked button be dragged along the axis or
 * resized from either end, then snap it to cells and write From and To back in UpdateBounds,
 * raising GroupChanged when the range differs. Grid must be set before UpdateButton or any mouse
 * event runs, because Drawing reads through it; GroupingItemCollection.Add sets it. A static
 * context menu shared by all items offers deletion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Framework;

namespace WelraTro.ReportDesigner.Forms
{
    public class GroupingItem : IDisposable
    {
        private bool m_expand = false;
        private object m_tag;

        /// <summary>
        /// Holds the negated press offset inside the button. Point.Empty means no drag is armed.
        /// </summary>
        private Point m_clickPos;
        /// <summary>
        /// The From/To range captured at mouse-down, used for comparison in UpdateBounds.
        /// </summary>
        private Point m_oldRange;
        /// <summary>
        /// Resize mode: 0 means none, 1 means the start edge is being dragged, 2 means the end
        /// edge.
        /// </summary>
        private int m_sizing;
        /// <summary>
        /// Width in pixels of the bands at each end of the button that start a resize.
        /// </summary>
        private static readonly int s_sizingOffset = 4;

        /// <summary>
        /// DeleteGroup_Click finds the clicked item through SourceControl.Tag, which the
        /// constructor sets to the item.
        /// </summary>
        private static readonly ContextMenuStrip s_contextMenu;

        static GroupingItem ()
        {
            var delete = new ToolStripMenuItem(Resources.DeleteGroup, null, DeleteGroup_Click);
            s_contextMenu = new ContextMenuStrip();
            s_contextMenu.Items.Add(delete);
        }

        public GroupingItem() : this(Guid.Empty, 0, 0, 0, false)
        {
        }

        public GroupingItem (Guid id, int from, int to, int level, bool expanding)
        {
            this.Id = id;
            this.From = from;
            this.To = to;
            this.Level = level;
            this.m_expand = expanding;

            this.Button = new RadioButton();
            this.Button.UseVisualStyleBackColor = true;
            this.Button.Appearance = Appearance.Button;
            this.Button.AutoCheck = true;
            this.Button.MouseDown += this.m_button_MouseDown;
            this.Button.MouseMove += this.m_button_MouseMove;
            this.Button.MouseUp += this.m_button_MouseUp;
            this.Button.Tag = this;
            this.Button.ContextMenuStrip = s_contextMenu;
        }

        internal GroupingGrid Grid
        {
            get;
            set;
        }

        internal GroupingGrid.DrawingHelper Drawing
        {
            get
            {
                return Grid.Drawing;
            }
        }

        internal RadioButton Button
        {
            get;
            private set;
        }

        public Guid Id
        {
            get;
            set;
        }

        public int From
        {
            get;
            set;
        }

        public int To
        {
            get;
            set;
        }

        /// <summary>
        /// Inclusive count of cells: From 3, To 5 gives 3.
        /// </summary>
        public int Size
        {
            get
            {
                return this.To - this.From + 1;
            }
        }

        public int Level
        {
            get;
            set;
        }

        public bool Expand
        {
            get
            {
                return this.m_expand;
            }
            set
            {
                this.m_expand = value;
                this.UpdateButton();
            }
        }

        public bool Selected
        {
            get
            {
                return this.Button.Checked;
            }
            set
            {
                this.Button.Checked = value;
            }
        }

        public object Tag
        {
            get
            {
                return this.m_tag;
            }
            set
            {
                this.m_tag = value;
            }
        }

        public bool Contains(int position)
        {
            return position >= this.From && position <= this.To;
        }

        public override string ToString()
        {
            return string.Format("{0}:{1} L{2}", this.From, this.To, this.Level);
        }

        #region Button

        /// <summary>
        /// GridToPoint subtracts 1, so the button sits at cell From − 1 along the axis and at cell
        /// Level across it. Example: horizontal, From 3, Level 1, 64x21 cells gives (128, 21).
        /// </summary>
        private Point GetButtonLocation()
        {
            var p = Drawing.IsVertical
                ? new Point(this.Level + 1, this.From)
                : new Point(this.From, this.Level + 1);
            return Drawing.GridToPoint(p);
        }

        /// <summary>
        /// After GridToPoint subtracts 1, the size is Size cells along the axis and one cell
        /// across. Example: Size 3 gives (192, 21).
        /// </summary>
        private Size GetButtonSize()
        {
            var s = Drawing.IsVertical
                ? new Size(2, this.Size + 1)
                : new Size(this.Size + 1, 2);
            return (Size)Drawing.GridToPoint((Point)s);
        }

        private bool IsSizing
        {
            get
            {
                return m_sizing != 0;
            }
        }

        /// <summary>
        /// The reverse of the placement above. From is the 1-based cell of the button's start edge,
        /// and To is the cell of its end edge minus 1. Example: Left 128 gives 3; Right 320 gives
        /// round(5) + 1 − 1 = 5.
        /// </summary>
        private void UpdateBounds()
        {
            Rectangle r = this.Button.Bounds;
            Point p = Drawing.PointToGrid(r.Location);
            Point p2 = Drawing.PointToGrid(new Point(r.Right, r.Bottom));

            this.From = Drawing.GetValue(p);
            this.To = Drawing.GetValue(p2) - 1;

            if (new Point(this.From, this.To) != this.m_oldRange)
            {
                Grid.OnGroupChanged(this, false);
            }
        }

        internal void UpdateButton()
        {
            Point l = this.GetButtonLocation();
            Size s = this.GetButtonSize();
            this.Button.Bounds = new Rectangle(l, s);
            this.Button.ImageAlign = (Drawing.IsVertical ? ContentAlignment.BottomCenter : ContentAlignment.MiddleRight);
            this.Button.Image = (this.m_expand ? Resources.Img_plus_8 : null);
        }

        /// <summary>
        /// For the start edge, the end corner stays fixed and the start is held at least one cell
        /// before it. For the end edge, the size is measured from the button origin to the pointer,
        /// with at least one cell. In both cases Transform keeps the cross-axis position and size
        /// unchanged.
        /// </summary>
        private void SizeButton(Point newPoint)
        {
            newPoint = Drawing.Limit(newPoint);
            if (this.m_sizing == 1)
            {
                Point bottomRight = new Point(this.Button.Right, this.Button.Bottom);
                newPoint = Drawing.Min(newPoint, bottomRight - Drawing.GridSize);
                Size buttonSize = (Size)bottomRight - (Size)newPoint;
                Rectangle bounds = new Rectangle(Drawing.Transform(newPoint, Button.Location), Drawing.Transform(buttonSize, Button.Size));
                Button.Bounds = bounds;
            }
            else if (m_sizing == 2)
            {
                Size buttonSize = new Size(newPoint.X - Button.Left, newPoint.Y - Button.Top);
                buttonSize = Drawing.Max(buttonSize, Drawing.GridSize);
                Button.Size = Drawing.Transform(buttonSize, Button.Size);
            }
        }

        private static void DeleteGroup_Click(object sender, EventArgs e)
        {
            var item = s_contextMenu.SourceControl.Tag as GroupingItem;
            if (item != null)
            {
                item.Grid.DeleteItem(item);
            }
        }

        /// <summary>
        /// On a press over an already checked button, a drag is armed and the current range saved.
        /// On an unchecked button, the press only brings it to the front and clears m_clickPos, so
        /// the press selects the button instead of dragging it.
        /// </summary>
        private void m_button_MouseDown(object sender, MouseEventArgs e)
        {
            if (Button.Checked)
            {
                m_clickPos.X = -e.Location.X;
                m_clickPos.Y = -e.Location.Y;
                m_oldRange = new Point(From, To);
            }
            else
            {
                Button.BringToFront();
                m_clickPos = Point.Empty;
            }
        }

        /// <summary>
        /// With the left button held and a drag armed, the button moves or resizes. Otherwise the
        /// hover position over a checked button sets m_sizing and the cursor for the next press.
        /// </summary>
        private void m_button_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (m_clickPos != Point.Empty)
                {
                    Point newPoint = Drawing.MousePosition;
                    if (IsSizing)
                    {
                        SizeButton(newPoint);
                    }
                    else
                    {
                        // Adding the negated press offset turns the pointer position into the
                        // button's new top-left. Transform then keeps the current cross-axis
                        // coordinate, and Limit keeps the button within whole cells.
                        newPoint.Offset(m_clickPos);
                        newPoint = Drawing.Transform(newPoint, Button.Location);
                        Button.Location = Drawing.Limit(newPoint, Button.Size);
                    }
                }
            }
            else
            {
                if (Button.Checked)
                {
                    Rectangle innerRect = new Rectangle(Point.Empty, Button.Size);
                    // Transform zeroes the cross component, for example (−4, 0) when horizontal,
                    // so only the two end bands lie outside innerRect.
                    innerRect.Inflate(Drawing.Transform(new Size(-s_sizingOffset, -s_sizingOffset)));
                    if (!innerRect.Contains(e.Location))
                    {
                        // The first 4 pixels along the axis, across the full thickness, mark the
                        // start edge; any other point outside innerRect is the end edge.
                        Rectangle outerRect = new Rectangle(Point.Empty, Drawing.Transform(new Size(s_sizingOffset, s_sizingOffset), Button.Size));
                        if (outerRect.Contains(e.Location))
                        {
                            m_sizing = 1;
                        }
                        else
                        {
                            m_sizing = 2;
                        }
                        Button.Cursor = Drawing.IsVertical ? System.Windows.Forms.Cursors.SizeNS : System.Windows.Forms.Cursors.SizeWE;
                    }
                    else
                    {
                        m_sizing = 0;
                        Button.Cursor = System.Windows.Forms.Cursors.Hand;
                    }
                }
                else
                {
                    Button.Cursor = System.Windows.Forms.Cursors.Default;
                    m_sizing = 0;
                }
            }
        }

        /// <summary>
        /// A resize or drag is snapped to cells and committed through UpdateBounds. A press that
        /// did neither, including the one that just checked the button, raises GroupSelected. The
        /// drag state is cleared in every case.
        /// </summary>
        private void m_button_MouseUp(object sender, MouseEventArgs e)
        {
            Point p = Drawing.MousePosition;
            if (IsSizing)
            {
                p = Drawing.SnapToGrid(p);
                SizeButton(p);
                UpdateBounds();
            }
            else if (m_clickPos != Point.Empty)
            {
                p.Offset(m_clickPos);
                p = Drawing.Limit(p, Button.Size);
                // The position is limited before it is snapped, and Transform keeps the original
                // cross-axis location.
                p = Drawing.Transform(Drawing.SnapToGrid(p), Button.Location);
                Button.Location = p;
                UpdateBounds();
            }
            else
            {
                Grid.OnGroupSelected(this);
            }
            m_oldRange = Point.Empty;
            m_clickPos = Point.Empty;
            m_sizing = 0;
        }
        #endregion

        /// <summary>
        /// Detaches the handlers, the Tag and the menu, and drops the Button reference. The
        /// RadioButton itself is not disposed here.
        /// </summary>
        public void Dispose ()
        {
            if (Button != null)
            {
                Button.MouseDown -= this.m_button_MouseDown;
                Button.MouseMove -= this.m_button_MouseMove;
                Button.MouseUp -= this.m_button_MouseUp;
                Button.Tag = null;
                Button.ContextMenuStrip = null;
                Button = null;
            }
        }
    }
}
