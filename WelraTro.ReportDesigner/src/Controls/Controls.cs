// The controls of namespace WelraTro.Controls that only the add-in uses: authentication mode, about dialog, split button.
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Toolkit;

namespace WelraTro.Controls
{
    public enum AuthenticationMode
    {
        Windows,
        Token
    }

    /// <summary>
    /// Title, UseCustomVersionFormat, LicensedTo and Company are read only in OnLoad, so they must
    /// be set before the dialog is shown.
    /// </summary>
    public class AboutDialog : Form
    {
        public string Title { get; set; }

        public bool UseCustomVersionFormat { get; set; }

        public string LicensedTo { get; set; }

        public string Company { get; set; }

        private readonly Label _info = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };

        public AboutDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 170);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_info);
            Controls.Add(ok);
            // One button serves as both accept and cancel, so Enter and Escape both close the
            // dialog.
            AcceptButton = CancelButton = ok;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            Text = Title;
            var version = UseCustomVersionFormat ? AssemblyUtils.AssemblyVersion.ToString(3) : AssemblyUtils.AssemblyVersion.ToString();
            _info.Text = string.Join("\n", Title, AssemblyUtils.AssemblyProduct + " " + version, AssemblyUtils.AssemblyCopyright, string.Empty, LicensedTo, Company);
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// The rightmost 18 px act as a drop-down part that opens SplitMenuStrip; the rest behaves as a
    /// normal button. Without a menu, the whole button is normal.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitWidth = 18;

        public ContextMenuStrip SplitMenuStrip { get; set; }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // A release over the split part opens the menu just below the button, and the base
            // mouse-up handling is skipped.
            if (SplitMenuStrip != null && mevent.X >= Width - SplitWidth)
                SplitMenuStrip.Show(this, 0, Height);
            else
                base.OnMouseUp(mevent);
        }

        protected override void OnClick(System.EventArgs e)
        {
            var position = PointToClient(Cursor.Position);
            // Click carries no position, so the cursor is mapped to client coordinates. Clicks in
            // the split part are swallowed so only the menu opens.
            if (SplitMenuStrip == null || position.X < Width - SplitWidth)
                base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (SplitMenuStrip == null)
                return;
            // Centres a downward triangle in the split part. For a 100 x 24 button, x = 91 and y =
            // 12, giving the points (87,10), (95,10) and (91,14).
            int x = Width - SplitWidth / 2, y = Height / 2;
            // The divider sits at the left edge of the split part, 4 px in from the top and
            // bottom.
            pevent.Graphics.DrawLine(SystemPens.ButtonShadow, Width - SplitWidth, 4, Width - SplitWidth, Height - 4);
            pevent.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
        }
    }
}
