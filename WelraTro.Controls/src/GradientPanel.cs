/*
 * A Panel that draws a rounded-rectangle frame for a Normal/Hover/Pushed/Disabled state and keeps
 * a Selected flag. Mouse and enabled-state events set m_state and call Refresh, and
 * OnPaintBackground draws the look for the current state, adding the hover look whenever Selected
 * is true. Child controls added to the panel forward mouse-enter, down, up and click to the panel,
 * so pointing at a child counts as pointing at the panel. A 200 ms timer polls the cursor and
 * drops Hover once the cursor is outside the client area, which covers leave events that
 * OnMouseLeave skips while the cursor is over a child.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;


namespace WelraTro.Controls
{
    public class GradientPanel : Panel
    {
        protected enum PanelState : int
        {
            Normal = 0,
            Hover,
            Pushed,
            /// <summary>
            /// The paint switch has no case for Disabled, so a disabled panel gets only the base
            /// background, plus the hover look if it is Selected.
            /// </summary>
            Disabled
        }

        bool m_selectOnClick = true;
        bool m_border = true;
        PanelState m_state;
        /// <summary>
        /// Provides Color3 for the hover fill and BorderColor for the hover and pushed outline.
        /// </summary>
        GradientSet m_bgGradient = Styles.HoverGradient;

        protected PanelState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        #region Click State

        /// <summary>
        /// determines if the button toggles "Selected" state when clicked
        /// </summary>
        [DefaultValue(true)]
        public bool SelectOnClick
        {
            get { return m_selectOnClick; }
            // The panel itself only ever sets Selected to true on a click; it never clears it.
            set { m_selectOnClick = value; }
        }

        private bool m_selected;

        [DefaultValue(false)]
        public bool Selected
        {
            get { return m_selected; }
            set
            {
                // Only a real change raises SelectedChanged and repaints.
                if (value != m_selected)
                {
                    m_selected = value;
                    OnSelectedChanged();
                }
            }
        }

        #endregion

        [DefaultValue(true)]
        public bool Border
        {
            get { return m_border; }
            // The setter does not invalidate, so a change shows on the next repaint.
            set { m_border = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new BorderStyle BorderStyle
        {
            // The property is hidden from the designer but still passes values to the base class;
            // the rounded outline from DrawHighlight takes the place of a border.
            get { return base.BorderStyle; }
            set { base.BorderStyle = value; }
        }

        [Browsable(false)]
        public GradientSet BackgroundGradient
        {
            get { return m_bgGradient; }
            set { m_bgGradient = value; }
        }

        System.Windows.Forms.Timer focusCheckTimer;
        private System.ComponentModel.IContainer components;

        #region Events
        public event EventHandler SelectedChanged;
        #endregion

        public GradientPanel()
        {
            InitializeComponent();
            // Every state change calls Refresh, and double buffering keeps those repeated repaints
            // from flickering.
            DoubleBuffered = true;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            focusCheckTimer = new System.Windows.Forms.Timer(this.components);

            this.SuspendLayout();

            // 
            // focusCheckTimer
            // 
            this.focusCheckTimer.Enabled = true;
            this.focusCheckTimer.Interval = 200;
            this.focusCheckTimer.Tick += new System.EventHandler(this.focusCheckTimer_Tick);
            this.ResumeLayout(false);
        }

        private void focusCheckTimer_Tick(object sender, EventArgs e)
        {
            // The timer is enabled from construction on, so the DesignMode check keeps it from
            // changing state inside the designer.
            if (!this.DesignMode)
            {
                if (m_state == PanelState.Hover)
                {
                    // Only Hover is polled; Pushed stays until OnMouseUp runs.
                    if (!ClientRectangle.Contains(this.PointToClient(Control.MousePosition)))
                    {
                        m_state = PanelState.Normal;
                        // Because the cursor is outside the panel, GetChildAtPoint in OnMouseLeave
                        // finds no child, so the state stays Normal and the base MouseLeave event
                        // is raised.
                        OnMouseLeave(EventArgs.Empty);
                    }
                }
            }
        }

        private void OnSelectedChanged()
        {
            if (SelectedChanged != null)
                SelectedChanged(this, System.EventArgs.Empty);

            // Refresh repaints at once, so the selected look appears before control returns to the
            // caller.
            Refresh();
        }

        #region Events

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Child events are redirected to the panel's own handlers with the child's event args.
            // OnMouseUp reads Control.MousePosition instead of the args, so child-relative
            // coordinates do not affect it.
            e.Control.MouseEnter += (s, a) => OnMouseEnter(a);
            e.Control.MouseDown += (s, a) => OnMouseDown(a);
            e.Control.MouseUp += (s, a) => OnMouseUp(a);
            e.Control.Click += (s, a) => OnClick(a);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            switch (m_state)
            {
                case PanelState.Normal:
                    // With Border off, the outline is drawn in BackColor, so it blends into the
                    // background.
                    DrawHighlight(e.Graphics, Border ? SystemColors.ControlDark : BackColor);
                    break;

                case PanelState.Hover:
                    DrawHoverState(e.Graphics);
                    break;

                case PanelState.Pushed:
                    DrawPushedState(e.Graphics);
                    break;
            }

            // Selected is drawn after the state switch, so a selected panel shows the hover look
            // even in Normal or Disabled state.
            if (m_selected)
                DrawHoverState(e.Graphics);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Refresh();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Refresh();
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // When the panel is disabled, the state stays as it is, but the panel still repaints
            // and raises the event.
            if (Enabled) m_state = PanelState.Hover;
            Refresh();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (Enabled)
            {
                // Moving onto a child raises MouseLeave on the panel. If a direct child is under
                // the cursor, the method returns early, so Hover is kept and subscribers never see
                // this leave.
                Control ctrl = GetChildAtPoint(PointToClient(Control.MousePosition));
                if (ctrl == null || !Controls.Contains(ctrl)) m_state = PanelState.Normal;
                else return;
            }
            Refresh();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The pushed state is set only while the panel is enabled, as in OnMouseEnter.
            if (Enabled) m_state = PanelState.Pushed;
            Refresh();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled)
            {
                // The current cursor position is tested instead of the event location. A release
                // over a child still counts as inside; a release outside gives Normal and does not
                // select.
                if (ClientRectangle.Contains(PointToClient(Control.MousePosition)))
                {
                    m_state = PanelState.Hover;
                    if (m_selectOnClick && !Selected) Selected = true;
                }
                else
                {
                    m_state = PanelState.Normal;
                }
            }

            Refresh();
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Disabled is set here only; enabling resets the state to Normal rather than to Hover,
            // even if the cursor is over the panel.
            if (Enabled) m_state = PanelState.Normal;
            else m_state = PanelState.Disabled;
            Refresh();
            base.OnEnabledChanged(e);
        }

        #endregion

        #region Drawing

        private void DrawHighlight(Graphics g, Color color)
        {
            // The path is built at (0,0) and then shifted by 1. For Width 100 and Height 40, the
            // outline spans x 1..98 and y 1..38, one pixel inside the client edge.
            using (GraphicsPath rc = RoundedRect(Width - 3, Height - 3, 3))
            {
                Transform(rc, 1, 1);
                Pen p = new Pen(color);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawPath(p, rc);
                p.Dispose();
            }
        }

        private void DrawHoverState(Graphics g)
        {
            DrawHoverState(g, 255);
        }

        private void DrawHoverState(Graphics g, int alpha)
        {
            // The inner outline is built 2 pixels smaller and shifted by 2. For Width 100 it spans
            // x 2..97, just inside the DrawHighlight outline.
            using (GraphicsPath rc = RoundedRect(Width - 5, Height - 5, 3))
            {
                Transform(rc, 2, 2);

                Rectangle rcHalf = ClientRectangle;
                // Despite its name, this is the whole client area shrunk by 2 on each side. For
                // 100x40 it is (2,2,96,36).
                rcHalf.Inflate(-2, -2);

                Pen p = new Pen(Color.FromArgb(245, Color.White)); // 245
                // The fill runs vertically from white at the top to Color3 at the bottom, with the
                // given alpha on the Color3 end.
                LinearGradientBrush br = new LinearGradientBrush(rcHalf, Color.White, Color.FromArgb(alpha, BackgroundGradient.Color3), LinearGradientMode.Vertical);
                br.WrapMode = WrapMode.TileFlipX;

                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillRectangle(br, rcHalf);
                g.DrawPath(p, rc);
                // The hover look ends with the outer outline in BorderColor, drawn over the fill's
                // edge.
                DrawHighlight(g, BackgroundGradient.BorderColor);

                p.Dispose();
                br.Dispose();
            }
        }

        private void DrawPushedState(Graphics g)
        {
            // The pushed state reuses the hover drawing and then draws the BorderColor outline
            // over it again.
            DrawHoverState(g);
            DrawHighlight(g, BackgroundGradient.BorderColor);
        }

        #endregion

        #region Helper Methods

        private void Transform(GraphicsPath path, int offsetX, int offsetY)
        {
            // Translates the path in place, so the caller's path is moved and no copy is returned.
            Matrix m = new Matrix();
            m.Translate(offsetX, offsetY);
            path.Transform(m);
            m.Dispose();
        }

        /// <summary>
        /// Creates a round-corner rectangle for (0, 0, w - 1, h - 1).
        /// </summary>
        /// <param name="width">Width of the rect</param>
        /// <param name="height">Height of the rect</param>
        /// <param name="radius">Radius of the curves</param>
        /// <returns>A round-corner rectangle</returns>
        private GraphicsPath RoundedRect(int width, int height, int radius)
        {
            // Builds one closed figure from four arcs of diameter 2*radius, one in each corner.
            // AddArc joins consecutive arcs with straight lines, and CloseFigure adds the last
            // edge. For width 97, height 37 and radius 3, the arc boxes sit at x 0 and 91 and at y
            // 0 and 31.
            RectangleF baseRect = new RectangleF(0, 0, width, height);
            float diameter = radius * 2.0F;
            SizeF sizeF = new SizeF(diameter, diameter);
            RectangleF arc = new RectangleF(baseRect.Location, sizeF);
            GraphicsPath path = new GraphicsPath();

            // top left arc
            path.AddArc(arc, 180, 90);

            // top right arc
            arc.X = baseRect.Right - diameter;
            path.AddArc(arc, 270, 90);

            // bottom right arc
            arc.Y = baseRect.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc
            arc.X = baseRect.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }

        #endregion
    }
}
