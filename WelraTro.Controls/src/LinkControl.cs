/*
 * Provides a hyperlink-style label that paints its own text, an optional leading image and a focus
 * rectangle, and raises Click from the mouse and the Enter key instead of the standard click
 * handling. RefreshSize is the one place that computes the text rectangle and, when AutoSize is
 * on, pins the control's size by setting MinimumSize and MaximumSize to the measured size. Every
 * property that affects layout (AutoSize, Image, ImageSpacing, Text, TextAlign), plus font and
 * size changes, calls RefreshSize before repainting. Hover state, kept up to date by the mouse
 * handlers, picks the text colour and the underlined font in OnPaint. Transparency is imitated by
 * painting the parent's background and content under the control first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace WelraTro.Controls
{
    /// <summary>
    /// Because standard click handling is turned off in the constructor, Click is raised only from
    /// OnMouseUp and OnKeyDown.
    /// </summary>
    public class LinkControl : Control
    {
        public static readonly Color DefaultLinkColor = Color.FromArgb(0, 102, 204);  // a nice blue
        public static readonly Color DefaultHoverColor = Color.FromArgb(39, 153, 255); // a nice light blue
        
        #region Private Fields
        /// <summary>
        /// Area where the text is drawn, set only by RefreshSize; it is shifted right past the
        /// image when there is one.
        /// </summary>
        private Rectangle m_textRect;
        private Image m_image;
        private Font m_underlineFont;
        private int m_imageSpacing;
        /// <summary>
        /// m_isHovering is true while the pointer is over the control and drives colour, underline
        /// and whether a mouse-up counts as a click; m_keyProcessed stops a held Enter key from
        /// raising Click again on each auto-repeat key-down.
        /// </summary>
        private bool m_isHovering, m_keyProcessed;
        private HorizontalAlignment m_textAlign;
        #endregion

        #region Public Properties
        /// <summary>
        /// Shown again in the designer and property grid; the setter calls RefreshSize because
        /// AutoSize decides whether the size is pinned to the measured content or left free.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.EditorBrowsable(
            System.ComponentModel.EditorBrowsableState.Always)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public override bool AutoSize
		{
			get { return base.AutoSize; }
			set
			{
				base.AutoSize = value;
                this.RefreshSize();
                this.Invalidate();
            }
		}

        [System.ComponentModel.DefaultValue(true)]
        public bool HoverUnderline { get; set; }
        [System.ComponentModel.DefaultValue(typeof(Color), "0x0066CC")]
        public Color LinkColor { get; set; }
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.SystemColors), "InactiveCaptionText")]
        public Color DisabledLinkColor { get; set; }
        [System.ComponentModel.DefaultValue(typeof(Color), "0x3399FF")]
        public Color HoverColor { get; set; }
        [System.ComponentModel.DefaultValue((string)null)]
        public Image Image
        {
            get { return m_image; }
            set
            {
                m_image = value;
                this.RefreshSize();
                this.Invalidate();
            }
        }
        [System.ComponentModel.DefaultValue(0)]
        public int ImageSpacing
        {
            get { return m_imageSpacing; }
            set
            {
                m_imageSpacing = value;
                this.RefreshSize();
                this.Invalidate();
            }
        }
        public override String Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                this.RefreshSize();
                this.Invalidate();
            }
        }
        [System.ComponentModel.DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment TextAlign
        {
            get { return m_textAlign; }
            set
            {
                m_textAlign = value;
                this.RefreshSize();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Hidden from the designer and from serialization; the constructor always sets the hand
        /// cursor.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(
            System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public override Cursor Cursor { get { return base.Cursor; } set { base.Cursor = value; } }
        #endregion
        
        public LinkControl()
        {
            // FixedWidth and FixedHeight stop the control from growing on its own, leaving sizing
            // to the Minimum/MaximumSize values that RefreshSize sets.
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.FixedWidth |
                ControlStyles.FixedHeight |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);

            // Standard click handling is off, so the handlers below decide when Click fires.
            SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);

            // Underlined copy of the current font used while hovering; OnFontChanged rebuilds it
            // so it keeps the same face and size.
            this.m_underlineFont = new Font(this.Font, this.Font.Style | FontStyle.Underline);

            this.Cursor = Toolkit.Forms.UIHelper.HandCursor;

            // Sets the base property directly, which skips the overriding setter's RefreshSize and
            // Invalidate calls; measuring waits until a later text, image, font or size change.
            base.AutoSize = true;
            this.HoverUnderline = true;
            this.LinkColor = DefaultLinkColor;
            this.HoverColor = DefaultHoverColor;
            this.DisabledLinkColor = SystemColors.InactiveCaptionText;
        }

        #region Event Overrides
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // When AutoSize is off the text rectangle follows the client area, so it has to be
            // worked out again after every resize.
            this.RefreshSize();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            this.m_underlineFont = new Font(this.Font, this.Font.Style | FontStyle.Underline);
            this.RefreshSize();
            base.OnFontChanged(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus on a left press makes the focus rectangle appear and lets Enter raise
            // Click later.
            if (e.Button == MouseButtons.Left)
                this.Focus();

            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A release counts as a click only while the pointer is still over the control;
            // releasing outside has already cleared m_isHovering in OnMouseMove, which cancels the
            // click. The left and middle buttons both count.
            if (this.m_isHovering && e.Clicks == 1)
            {
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle)
                    this.OnClick(e);
            }
            base.OnMouseUp(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            this.m_isHovering = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            this.m_isHovering = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // With no button down, MouseEnter and MouseLeave keep the flag correct, so only drags
            // are checked here.
            if (e.Button != MouseButtons.None)
            {
                // while a mouse button is pressed and the mouse leaves
                // the control, OnMouseLeave doesn't get triggered.  so we'll check
                // here to see if the mouse has left the control and update the flag.
                if (!this.ClientRectangle.Contains(e.Location))
                {
                    if (this.m_isHovering)
                    {
                        this.m_isHovering = false;
                        this.Invalidate();
                    }
                }
                else if (!this.m_isHovering)
                {
                    this.m_isHovering = true;
                    this.Invalidate();
                }
            }
        }
        protected override void OnGotFocus(EventArgs e)
        {
            this.Invalidate();
            base.OnGotFocus(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            // Clears the Enter latch so a key-up missed while focus was elsewhere cannot block the
            // next press.
            this.m_keyProcessed = false;
            this.Invalidate();
            base.OnLostFocus(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Fires once per physical press: auto-repeat key-downs find the latch set until
            // OnKeyUp or focus loss clears it.
            if (!this.m_keyProcessed && e.KeyCode == Keys.Return)
            {
                this.m_keyProcessed = true;
                this.OnClick(e);
            }
            base.OnKeyDown(e);
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            this.m_keyProcessed = false;
            base.OnKeyUp(e);
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Favours speed over quality for the image drawn below.
            e.Graphics.InterpolationMode = InterpolationMode.Low;
            e.Graphics.CompositingQuality = CompositingQuality.HighSpeed;

            // Drawn first so the image and text land on top of the parent's pixels, which gives
            // the look of a transparent background.
            this.PaintParentBackground(e);
            
            if (m_image != null)
            {
                GraphicsUnit units = GraphicsUnit.Pixel;
                var bounds = m_image.GetBounds(ref units);
                // Source and destination are the same pixel bounds, so the image is drawn unscaled
                // at its own origin, the top-left of the control.
                e.Graphics.DrawImage(m_image, bounds, bounds, units);
            }

            // Colour choice: a disabled control always uses DisabledLinkColor; an enabled one uses
            // HoverColor while hovered and LinkColor otherwise. The flags match those used to
            // measure in RefreshSize, so the drawn text fits the measured rectangle.
            TextRenderer.DrawText(e.Graphics, this.Text, this.GetHoverFont(), m_textRect,
                this.Enabled ? this.m_isHovering ? this.HoverColor : this.LinkColor : this.DisabledLinkColor,
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding |
                (this.TextAlign == HorizontalAlignment.Right ? TextFormatFlags.Right : this.TextAlign == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left));

            // ShowFocusCues keeps the rectangle off for mouse-only users, following the system
            // setting.
            if (this.ShowFocusCues && this.Focused)
                ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangle);
        }
        #endregion

        #region Control Painting
        /// <summary>
        /// Imitates transparency by asking the parent to paint its own background and foreground
        /// into this control's Graphics. The transform is shifted by the control's location, so for
        /// a control at (30, 10) the parent's pixel (30, 10) lands on the control's (0, 0). The
        /// clip uses the parent-relative bounds so the parent paints only the covered area. The
        /// finally block restores the transform even if the parent's painting throws. With no
        /// parent, a plain Control-coloured fill is used instead.
        /// </summary>
        private void PaintParentBackground(System.Windows.Forms.PaintEventArgs e)
        {
            if (Parent != null)
            {
                Rectangle bounds = new Rectangle(Left, Top, Width, Height);
                e.Graphics.TranslateTransform(-bounds.X, -bounds.Y);
                try {
                    using (var pe = new PaintEventArgs(e.Graphics, bounds))
                    {
                        pe.Graphics.SetClip(bounds);
                        InvokePaintBackground(Parent, pe);
                        InvokePaint(Parent, pe);
                    }
                } finally
                {
                    e.Graphics.TranslateTransform(bounds.X, bounds.Y);
                }
            }
            else
            {
                e.Graphics.FillRectangle(SystemBrushes.Control, this.ClientRectangle);
            }
        }
        #endregion

        /// <summary>
        /// Example with AutoSize on: text measures 80x15, giving 81x16 after the one-pixel
        /// allowance. A 24x24 image with spacing 4 adds an offset of 28, so the width becomes 109
        /// and the text starts at X = 28. The image is taller than the text, so the height becomes
        /// 25 and the text is moved down to Y = (24 - 15) / 2 = 4. MinimumSize and MaximumSize are
        /// then both set to 109x25. With AutoSize off, the text fills the client area less the
        /// image offset and both size limits are cleared to Size.Empty.
        /// </summary>
        private void RefreshSize()
        {
            if (this.AutoSize)
            {
                // Measured against the current Size using the same format flags as OnPaint.
                using (Graphics g = this.CreateGraphics())
                    this.m_textRect = new Rectangle(Point.Empty, TextRenderer.MeasureText(g, this.Text, this.Font, this.Size,
                        TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding));
            }
            else
            {
                this.m_textRect = this.ClientRectangle;
            }

            int width = m_textRect.Width + 1;
            int height = m_textRect.Height + 1;

            if (m_image != null)
            {
                int offset = m_image.Width + m_imageSpacing;
                width += offset;
                this.m_textRect.X += offset;
                // With a fixed size the text cannot push the control wider, so its rectangle is
                // narrowed instead.
                if (!this.AutoSize)
                    this.m_textRect.Width -= offset;
                if (m_image.Height > m_textRect.Height)
                {
                    height = m_image.Height + 1;
                    this.m_textRect.Y = (m_image.Height - m_textRect.Height) / 2 + this.m_textRect.Y;
                }
            }
            Size newSize = new Size(width, height);
            // Setting MinimumSize equal to MaximumSize locks an AutoSize control to its content;
            // Size.Empty removes both limits.
            if (this.AutoSize) this.MinimumSize = this.MaximumSize = newSize; else this.MinimumSize = this.MaximumSize = Size.Empty;
        }
        /// <summary>
        /// The underlined font is used only while hovering and only when HoverUnderline is set;
        /// otherwise the control's own font is returned.
        /// </summary>
        private Font GetHoverFont()
        {
            if (this.HoverUnderline && this.m_isHovering)
                return this.m_underlineFont;
            else
                return this.Font;
        }
    }
}
