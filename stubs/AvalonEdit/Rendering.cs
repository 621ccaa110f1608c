// Stand-in for ICSharpCode.AvalonEdit.Rendering (not available here): draws the document line by line with its highlighting and the caret.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit.Rendering
{
    /// <summary>
    /// Draws each line as one WPF FormattedText at one fixed height, with the caret as a one-pixel
    /// bar; unlike AvalonEdit, it has no visual line elements, line transformers, folding or word
    /// wrap, and it builds a new VisualLine each time one is asked for.
    /// </summary>
    public interface ITextRunConstructionContext
    {
        TextDocument Document { get; }
        TextView TextView { get; }
        VisualLine VisualLine { get; }
    }

    /// <summary>One document line as drawn: one visual column per character, plus virtual space past its end.</summary>
    public class VisualLine : ITextRunConstructionContext
    {
        readonly TextView m_textView;
        readonly string m_text;

        internal VisualLine(TextView textView, DocumentLine line, double visualTop)
        {
            m_textView = textView;
            FirstDocumentLine = line;
            VisualTop = visualTop;
            m_text = textView.Document.Text.Substring(line.Offset, line.Length);
        }

        public DocumentLine FirstDocumentLine { get; }
        public double VisualTop { get; }
        public int VisualLength { get { return m_text.Length; } }

        TextDocument ITextRunConstructionContext.Document { get { return m_textView.Document; } }
        TextView ITextRunConstructionContext.TextView { get { return m_textView; } }
        VisualLine ITextRunConstructionContext.VisualLine { get { return this; } }

        internal FormattedText Format(string text)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, m_textView.Typeface, m_textView.FontSize,
                TextElement.GetForeground(m_textView) ?? Brushes.Black, VisualTreeHelper.GetDpi(m_textView).PixelsPerDip);
        }

        double SpaceWidth { get { return Format(" ").WidthIncludingTrailingWhitespace; } }

        /// <summary>
        /// Returns only an X distance, where AvalonEdit's GetVisualPosition also takes a
        /// VisualYPosition and returns a Point.
        /// </summary>
        public double GetVisualPosition(int visualColumn)
        {
            return Format(m_text.Substring(0, Math.Min(visualColumn, m_text.Length))).WidthIncludingTrailingWhitespace + Math.Max(0, visualColumn - m_text.Length) * SpaceWidth;
        }

        public int GetVisualColumn(Point point, bool allowVirtualSpace)
        {
            for (int column = 0; column < m_text.Length; column++)
                if (point.X < (GetVisualPosition(column) + GetVisualPosition(column + 1)) / 2) return column;
            if (!allowVirtualSpace) return m_text.Length;
            return m_text.Length + Math.Max(0, (int)Math.Round((point.X - GetVisualPosition(m_text.Length)) / SpaceWidth));
        }

        public int GetRelativeOffset(int visualColumn)
        {
            return Math.Max(0, Math.Min(visualColumn, m_text.Length));
        }

        internal void Draw(DrawingContext drawingContext, Point origin, IHighlightingDefinition highlighting)
        {
            var text = Format(m_text);
            foreach (var match in Highlighter.Matches(highlighting, m_text))
            {
                var color = match.Item1;
                if (color.Background != null)
                {
                    var geometry = text.BuildHighlightGeometry(origin, match.Item2, match.Item3);
                    if (geometry != null) drawingContext.DrawGeometry(color.Background.GetBrush(this), null, geometry);
                }
                if (color.Foreground != null) text.SetForegroundBrush(color.Foreground.GetBrush(this), match.Item2, match.Item3);
                if (color.FontWeight != null) text.SetFontWeight(color.FontWeight.Value, match.Item2, match.Item3);
                if (color.FontStyle != null) text.SetFontStyle(color.FontStyle.Value, match.Item2, match.Item3);
            }
            drawingContext.DrawText(text, origin);
        }
    }

    public class TextView : FrameworkElement
    {
        readonly TextArea m_textArea;

        internal TextView(TextArea textArea)
        {
            m_textArea = textArea;
        }

        internal IHighlightingDefinition Highlighting { get; set; }

        public TextDocument Document { get { return m_textArea.Document; } }
        public Vector ScrollOffset { get; private set; }

        internal Typeface Typeface
        {
            get { return new Typeface(TextElement.GetFontFamily(this), TextElement.GetFontStyle(this), TextElement.GetFontWeight(this), TextElement.GetFontStretch(this)); }
        }

        internal double FontSize { get { return TextElement.GetFontSize(this); } }

        public double DefaultLineHeight { get { return Math.Ceiling(FontSize * TextElement.GetFontFamily(this).LineSpacing); } }
        /// <summary>
        /// Every line counts as exactly DefaultLineHeight, where AvalonEdit adds up real heights
        /// that differ under word wrap or folding.
        /// </summary>
        public double DocumentHeight { get { return Document.LineCount * DefaultLineHeight; } }

        internal VisualLine GetVisualLine(int lineNumber)
        {
            return new VisualLine(this, Document.GetLineByNumber(lineNumber), (lineNumber - 1) * DefaultLineHeight);
        }

        /// <summary>
        /// Builds a line for any row of the document, where AvalonEdit returns null for a line
        /// outside the visible ones.
        /// </summary>
        public VisualLine GetVisualLineFromVisualTop(double visualTop)
        {
            int number = (int)Math.Floor(visualTop / DefaultLineHeight) + 1;
            return number < 1 || number > Document.LineCount ? null : GetVisualLine(number);
        }

        /// <summary>The document offset under a point of this view, or -1 when no line is there.</summary>
        internal int GetOffset(Point point)
        {
            point += ScrollOffset;
            var line = GetVisualLineFromVisualTop(Math.Max(0, Math.Min(point.Y, DocumentHeight - 0.01)));
            return line == null ? -1 : line.FirstDocumentLine.Offset + line.GetRelativeOffset(line.GetVisualColumn(point, false));
        }

        internal void ScrollTo(double y)
        {
            ScrollOffset = new Vector(0, Math.Max(0, Math.Min(y, DocumentHeight - ActualHeight)));
            InvalidateVisual();
        }

        internal void ScrollToLine(int lineNumber)
        {
            double top = (lineNumber - 1) * DefaultLineHeight;
            if (top < ScrollOffset.Y) ScrollTo(top);
            else if (ActualHeight > 0 && top + DefaultLineHeight > ScrollOffset.Y + ActualHeight) ScrollTo(top + DefaultLineHeight - ActualHeight);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(0, 0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            double height = DefaultLineHeight;
            for (int number = Math.Max(1, (int)(ScrollOffset.Y / height) + 1); number <= Document.LineCount && (number - 1) * height < ScrollOffset.Y + ActualHeight; number++)
                GetVisualLine(number).Draw(drawingContext, new Point(2, (number - 1) * height - ScrollOffset.Y), Highlighting);
            if (m_textArea.Caret.IsVisible)
            {
                var position = m_textArea.Caret.Position;
                double x = 2 + GetVisualLine(position.Line).GetVisualPosition(position.VisualColumn);
                drawingContext.DrawRectangle(TextElement.GetForeground(this) ?? Brushes.Black, null, new Rect(x, (position.Line - 1) * height - ScrollOffset.Y, 1, height));
            }
        }
    }
}
