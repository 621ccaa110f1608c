using System.Drawing;
using System.Windows.Forms;

namespace WelraTro.Toolkit.Forms
{
    /// <summary>
    /// <see cref="PictureBox"/> which allows icons to be drawn with smoothing.
    /// </summary>
    public class SmoothPictureBox : PictureBox
    {
        /// <summary>
        /// Gets/sets the icon to be displayed in the picture box.
        /// </summary>
        public Icon Icon { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The icon is drawn after the base painting, at the top-left corner and at its own
            // size, on top of any Image.
            if (Icon != null) {
                e.Graphics.DrawIcon(Icon, 0, 0);
            }
        }
    }
}
