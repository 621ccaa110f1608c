/*
 * Editable text range for AvalonEdit; Length is derived, so offsets 4 to 10 give 6.
 */
using ICSharpCode.AvalonEdit.Document;

namespace WelraTro.Controls.General.AvalonEdit
{
    public class Segment : ISegment
    {
        public int EndOffset { get; set; }
        public int Offset { get; set; }
        public int Length
        {
            get
            {
                return EndOffset - Offset;
            }
        }
    }
}
