// Autocomplete entry and keyword brush for the formula editor.
using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Rendering;

namespace WelraTro.Controls.General
{
    /// <summary>
    /// AvalonEdit completion entry. Content starts equal to Text but can be changed, so the list
    /// can show one thing while Complete inserts Text.
    /// </summary>
    public class CompletionData : ICompletionData
    {
        public CompletionData(string text)
        {
            Text = text;
            Content = text;
        }

        public string Text { get; private set; }

        public object Content { get; set; }

        public object Description { get; set; }

        public ImageSource Image { get; set; }

        public string SimpleFormText { get; set; }

        /// <summary>
        /// Replaces the whole completion segment, typically the prefix already typed, with Text.
        /// The insertion event args are not used.
        /// </summary>
        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, Text);
        }
    }

    /// <summary>
    /// Highlighting brush that returns the same brush for every text run, whatever the context.
    /// </summary>
    public class CustomizedBrush : HighlightingBrush
    {
        private readonly SolidColorBrush m_brush;

        public CustomizedBrush(System.Drawing.Color color)
        {
            // Converts the GDI+ colour to a WPF colour channel by channel, keeping alpha.
            m_brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            // Freezing makes the brush immutable, so the one instance can be shared by every call
            // to GetBrush, including from other threads.
            m_brush.Freeze();
        }

        public override Brush GetBrush(ITextRunConstructionContext context)
        {
            return m_brush;
        }
    }
}
