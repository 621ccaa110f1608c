/*
 * A Label that paints its own background as a linear gradient of two colors, or of three colors
 * split into a top and a bottom band, and that can act as a clickable expand/collapse header. Each
 * appearance setter stores its value and calls Invalidate, so the next OnPaintBackground uses it.
 * Turning Collapsible on sets a hand cursor and an arrow image and attaches click, double-click
 * and mouse-enter/leave handlers. A click flips Collapsed, which swaps the arrow image and raises
 * CollapsedChanged. BackColor is hidden, always reads as Color.Empty and ignores assignments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;

namespace WelraTro.Controls
{
    public class GradientLabel : Label
    {
        #region fields

        private Color m_color1 = Color.White;
        private Color m_color2 = Color.Blue;
        private Color m_color3 = Color.Red;
        private bool m_collapsible;
        private bool m_collapsed;
        private LinearGradientMode m_gradientMode = LinearGradientMode.ForwardDiagonal;
        private Border3DStyle m_borderStyle = Border3DStyle.Flat;
        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value; OnPaintBackground compares it
        /// only with TwoColor, so any other value takes the three-color path.
        /// </summary>
        private GradientLabelStyle m_gradientStyle;

        #endregion

        [DefaultValue(false)]
        [Description("Set expand state")]
        [Category("Appearance")]
        public bool Collapsed
        {
            get { return m_collapsed; }
            set
            {
                // There is no equality check, so assigning the current value still resets the
                // arrow image and raises CollapsedChanged. This runs even when Collapsible is
                // false, because SetExpand does not look at m_collapsible and will assign an arrow
                // image anyway.
                m_collapsed = value;
                SetExpand();
            }
        }

        [DefaultValue(false)]
        [Description("Display expand/collapse icon")]
        [Category("Appearance")]
        public bool Collapsible
        {
            get { return m_collapsible; }
            set
            {
                // The equality check stops the handlers from being attached twice. Setting true
                // twice would otherwise subscribe GradientLabel_Click twice, and one click would
                // then toggle Collapsed twice and leave it unchanged.
                if (value != m_collapsible)
                {
                    m_collapsible = value;
                    SetExpandable();
                }
            }
        }

        [DefaultValue(typeof(Color), "White")]
        [Description("The first gradient color.")]
        [Category("Appearance")]
        public Color GradientColor1
        {
            get { return m_color1; }
            set
            {
                m_color1 = value;
                Invalidate();
            }
        }

        [DefaultValue(typeof(Color), "Blue")]
        [Description("The second gradient color.")]
        [Category("Appearance")]
        public Color GradientColor2
        {
            get { return m_color2; }
            set
            {
                m_color2 = value;
                Invalidate();
            }
        }

        [DefaultValue(typeof(Color), "Red")]
        [Description("The third gradient color.")]
        [Category("Appearance")]
        public Color GradientColor3
        {
            get { return m_color3; }
            set
            {
                m_color3 = value;
                Invalidate();
            }
        }

        [DefaultValue(typeof(GradientLabelStyle), "TwoColor")]
        [Description("Gradient  Style")]
        [Category("Appearance")]
        public GradientLabelStyle GradientStyle
        {
            get { return m_gradientStyle; }
            set
            {
                m_gradientStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the direction of the gradient.
        /// </summary>
        /// <value>One of the <see cref="LinearGradientMode"/> values. The default value is GradientMode.ForwardDiagonal.</value>
        [DefaultValue(typeof(LinearGradientMode), "ForwardDiagonal")]
        [Description("Gradient Mode")]
        [Category("Appearance")]
        public LinearGradientMode GradientMode
        {
            get { return m_gradientMode; }
            set
            {
                m_gradientMode = value;
                Invalidate();
            }
        }

        [DefaultValue(typeof(Border3DStyle), "Flat")]
        [Description("BorderStyle")]
        [Category("Appearance")]
        public Border3DStyle BorderStyle
        {
            get { return m_borderStyle; }
            set
            {
                m_borderStyle = value;
                Invalidate();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Color BackColor
        {
            // The getter always returns Color.Empty and the setter drops every value, so no solid
            // background can be set; OnPaintBackground fills the whole area itself.
            get { return Color.Empty; }
            set { }
        }

        #region events

        public event EventHandler CollapsedChanged;

        #endregion

        #region ctr

        public GradientLabel()
            : base()
        {
        }

        #endregion

        #region misc

        /// <summary>
        /// Switches the header behaviour on or off as a unit. When on, it starts with the inactive
        /// up arrow aligned to the right; when off, it restores the default cursor and removes the
        /// image.
        /// </summary>
        private void SetExpandable()
        {
            if (m_collapsible)
            {
                Cursor = UIHelper.HandCursor;
                Image = WelraTro.Framework.Resources.Img_ArrowUpInactive_32;
                ImageAlign = ContentAlignment.MiddleRight;
                Click += new EventHandler(this.GradientLabel_Click);
                DoubleClick += new EventHandler(this.GradientLabel_Click);
                MouseEnter += new EventHandler(GradientLabel_MouseEnter);
                MouseLeave += new EventHandler(GradientLabel_MouseLeave);
            }
            else
            {
                Cursor = Cursors.Default;
                Image = null;
                // Removing with a new delegate works because delegate removal matches on target
                // and method, not on the delegate instance.
                Click -= new EventHandler(this.GradientLabel_Click);
                DoubleClick -= new EventHandler(this.GradientLabel_Click);
                MouseEnter -= new EventHandler(GradientLabel_MouseEnter);
                MouseLeave -= new EventHandler(GradientLabel_MouseLeave);
            }
        }

        private void SetExpand()
        {
            // The image is always reset to the inactive variant here, even if the pointer is still
            // over the label, until the next MouseEnter lights it again.
            SetExpandImage(false);
            OnCollapsedChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Picks one of four images: expanded gives an up arrow and collapsed gives a down arrow,
        /// and active picks the highlighted variant that is used while the pointer is over the
        /// label.
        /// </summary>
        private void SetExpandImage(bool active)
        {
            if (!m_collapsed)
                Image = active ? WelraTro.Framework.Resources.Img_ArrowUp_32 : WelraTro.Framework.Resources.Img_ArrowUpInactive_32;
            else
                Image = active ? WelraTro.Framework.Resources.Img_ArrowDown_32 : WelraTro.Framework.Resources.Img_ArrowDownInactive_32;
        }

        private void GradientLabel_MouseLeave(object sender, System.EventArgs e)
        {
            SetExpandImage(false);
        }

        private void GradientLabel_MouseEnter(object sender, System.EventArgs e)
        {
            SetExpandImage(true);
        }

        protected void OnCollapsedChanged(EventArgs e)
        {
            // With no subscribers the event is null, and raising it does nothing.
            if (CollapsedChanged != null)
                CollapsedChanged(this, e);
        }

        private void GradientLabel_Click(object sender, System.EventArgs e)
        {
            // Goes through the property rather than the field, so the image update and
            // CollapsedChanged both happen.
            Collapsed = !Collapsed;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Math.Max keeps both sides at least 1, because LinearGradientBrush throws
            // ArgumentException for a rectangle with zero width or height, for example while the
            // control is minimized or sized to nothing.
            Rectangle r = new Rectangle(0, 0, Math.Max(Width, 1), Math.Max(Height, 1));
            if (m_gradientStyle == GradientLabelStyle.TwoColor)
            {
                using (LinearGradientBrush brush =
                    new LinearGradientBrush(r, m_color1, m_color2, m_gradientMode))
                {
                    g.FillRectangle(brush, r);
                }
            }
            else
            {
                //gradient label has 3 color, so paint it twice
                int halfHeight = (int)Math.Round(((double)r.Height) / 2);

                // Math.Round rounds halves to even. For Height 21, halfHeight = Round(10.5) = 10:
                // the top band is 10 high, and the bottom band starts at y 10 and is 11 high. For
                // Height 1, halfHeight = 0, so the Max gives the top band height 1 and the bottom
                // band also gets height 1.
                Rectangle topR = new Rectangle(0, 0, r.Width, Math.Max(halfHeight, 1));
                Rectangle bottomR = new Rectangle(0, halfHeight, r.Width, r.Height - halfHeight);

                //paint top half.
                using (LinearGradientBrush brush =
                    new LinearGradientBrush(topR, m_color1, m_color2, m_gradientMode))
                {
                    g.FillRectangle(brush, topR);
                }

                //paint bottom half
                using (LinearGradientBrush brush =
                    new LinearGradientBrush(bottomR, m_color2, m_color3, m_gradientMode))
                {
                    // The bottom band starts from m_color2, where the top band ends, so with
                    // Vertical mode the two bands meet without a visible step.
                    g.FillRectangle(brush, bottomR);
                }
            }
        }

        #endregion
    }
}
