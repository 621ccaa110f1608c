// Dialog header strip: an image beside a bold caption on a white band with a bottom rule.
using System.Drawing;
using System.Windows.Forms;

namespace WelraTro.Controls
{
    public class ListHeader : Control
    {
        private Image m_image;

        public ListHeader()
        {
            // With UserPaint and ResizeRedraw, OnPaint draws everything and the whole strip is
            // repainted on every resize. Double buffering prevents flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Window;
            Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 11f, FontStyle.Bold);
        }

        public Image Image
        {
            get { return m_image; }
            // Invalidate is needed because nothing else repaints when only the image changes.
            set { m_image = value; Invalidate(); }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // With UserPaint the base class does not draw Text, so a text change has to trigger a
            // repaint here.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Layout leaves a 12 px left margin, then the image if there is one, then a 10 px gap.
            // For example, a 32 px image puts the text at x = 54.
            int x = 12;
            if (m_image != null)
            {
                e.Graphics.DrawImage(m_image, x, (Height - m_image.Height) / 2, m_image.Width, m_image.Height);
                x += m_image.Width + 10;
            }
            // The text box stops 8 px short of the right edge and 1 px above the bottom, so it
            // never covers the rule. Text that is too long ends in an ellipsis.
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(x, 0, Width - x - 8, Height - 1), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            // The rule sits on the last pixel row, which the text rectangle left free.
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
