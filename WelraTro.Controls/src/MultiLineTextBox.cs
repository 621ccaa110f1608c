/*
 * A multiline TextBox with word wrap off that shows scroll bars only when the measured text is
 * larger than the client area. The check runs again on resize, text change and font change; these
 * handlers are hooked in OnCreateControl and the check runs once right away. The Text setter
 * splits incoming text into Lines so that both CRLF and LF line breaks work.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WelraTro.Controls
{
    public sealed class MultiLineTextBox : TextBox
    {

        #region Constructors
        public MultiLineTextBox()
            : base()
        {
            this.Multiline = true;
            this.WordWrap = false;
        }
        #endregion
        #region Overriden methods
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.Resize += new EventHandler(this.UpdateScrollBars);
            this.TextChanged += new EventHandler(this.UpdateScrollBars);
            this.FontChanged += new EventHandler(this.UpdateScrollBars);
            this.UpdateScrollBars(this, EventArgs.Empty);
        }
        #endregion

        #region Private stuff
        /// <summary>
        /// Guards against re-entry, since changing ScrollBars can resize the client area and raise
        /// Resize again.
        /// </summary>
        bool _busy;
        void UpdateScrollBars(object sender, EventArgs e)
        {
            if (_busy) return;
            _busy = true;
            var s = TextRenderer.MeasureText(Text, Font);
            // Adds the font size as slack before a vertical bar is needed; Convert.ToInt32 rounds,
            // so 8.25 points adds 8 pixels.
            bool vert = ClientSize.Height < (s.Height + Convert.ToInt32(this.Font.Size));
            bool horiz = ClientSize.Width < s.Width;
            ScrollBars = vert ? (horiz ? ScrollBars.Both : ScrollBars.Vertical) :
                                (horiz ? ScrollBars.Horizontal :
                                         ScrollBars.None);
            _busy = false;
        }
        #endregion

        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // A null value clears the box. "\r\n" is first reduced to "\n" and the text is
                // split there, so "a\r\nb\nc" becomes three lines. A lone "\r" is not treated as a
                // line break.
                this.Lines = value == null ?
                    new string[] { } :
                    value.Replace("\r\n", "\n").Split('\n');
            }
        }
    }
}
