// Stand-in for ICSharpCode.AvalonEdit TextEditor and .Editing (not available here): a WPF text editor with caret, typing and read-only sections.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditorOptions
    {
        public bool EnableTextDragDrop { get; set; } = true;
    }

    public struct TextViewPosition
    {
        public TextViewPosition(TextLocation location, int visualColumn)
        {
            Location = location;
            VisualColumn = visualColumn;
        }

        public TextLocation Location { get; }
        public int VisualColumn { get; }
        public int Line { get { return Location.Line; } }
        public int Column { get { return Location.Column; } }
    }

    public class TextEditor : Control
    {
        public TextEditor()
        {
            TextArea = new TextArea();
            // The TextArea is the only child, with no ScrollViewer around it, whereas AvalonEdit's
            // TextEditor hosts its TextArea in a ScrollViewer with scroll bars.
            AddVisualChild(TextArea);
            TextArea.Document.TextChanged += (s, e) => OnTextChanged(EventArgs.Empty);
            Background = Brushes.White;
        }

        public event EventHandler TextChanged;

        public TextArea TextArea { get; }
        public TextDocument Document { get { return TextArea.Document; } }

        public string Text
        {
            get { return Document.Text; }
            set { Document.Text = value; }
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return TextArea.TextView.Highlighting; }
            set
            {
                TextArea.TextView.Highlighting = value;
                TextArea.TextView.InvalidateVisual();
            }
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index)
        {
            return TextArea;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            TextArea.Measure(constraint);
            return TextArea.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TextArea.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this) TextArea.Focus();
        }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// This stub's interface lacks GetDeletableSegments, which AvalonEdit consults before Backspace
    /// and Delete remove text, so here those keys ignore read-only sections.
    /// </summary>
    public interface IReadOnlySectionProvider
    {
        bool CanInsert(int offset);
    }

    internal sealed class NoReadOnlySections : IReadOnlySectionProvider
    {
        public bool CanInsert(int offset)
        {
            return true;
        }
    }

    public class Selection
    {
        public bool EnableVirtualSpace { get; set; }
    }

    public sealed class Caret
    {
        readonly TextArea m_textArea;
        int m_offset, m_visualColumn;

        internal Caret(TextArea textArea)
        {
            m_textArea = textArea;
        }

        public event EventHandler PositionChanged;

        internal bool IsVisible { get; private set; }

        /// <summary>The x position kept while moving up and down; NaN when it is to be taken from the caret.</summary>
        public double DesiredXPos { get; set; } = double.NaN;

        public int Offset
        {
            get { return m_offset; }
            set
            {
                m_offset = Math.Max(0, Math.Min(value, m_textArea.Document.TextLength));
                var location = m_textArea.Document.GetLocation(m_offset);
                m_visualColumn = location.Column - 1;
                m_textArea.TextView.ScrollToLine(location.Line);
                m_textArea.TextView.InvalidateVisual();
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TextViewPosition Position
        {
            get { return new TextViewPosition(m_textArea.Document.GetLocation(m_offset), m_visualColumn); }
            set
            {
                Offset = m_textArea.Document.GetOffset(value.Location);
                m_visualColumn = value.VisualColumn;
            }
        }

        public void Show()
        {
            IsVisible = true;
            m_textArea.TextView.InvalidateVisual();
        }

        public void Hide()
        {
            IsVisible = false;
            m_textArea.TextView.InvalidateVisual();
        }
    }

    public class TextArea : Control
    {
        public TextArea()
        {
            Document = new TextDocument();
            Caret = new Caret(this);
            TextView = new TextView(this);
            AddVisualChild(TextView);
            Focusable = true;
            FocusVisualStyle = null;
            Cursor = Cursors.IBeam;
            Document.Changed += OnDocumentChanged;
        }

        public event TextCompositionEventHandler TextEntered;

        public TextDocument Document { get; }
        public TextView TextView { get; }
        public Caret Caret { get; }
        public Selection Selection { get; } = new Selection();
        public TextEditorOptions Options { get; set; } = new TextEditorOptions();
        public IReadOnlySectionProvider ReadOnlySectionProvider { get; set; } = new NoReadOnlySections();

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index)
        {
            return TextView;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            TextView.Measure(constraint);
            return TextView.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TextView.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>The caret keeps its place in the text: a change before it moves it along, a removal around it pulls it to the start.</summary>
        void OnDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            int caret = Caret.Offset;
            if (caret > e.Offset && caret >= e.Offset + e.RemovalLength) caret += e.InsertionLength - e.RemovalLength;
            else if (caret > e.Offset) caret = e.Offset;
            Caret.Offset = caret;
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Enter arrives as "\r" and is stored as "\n", whereas AvalonEdit inserts a line break
            // matching the newline the document already uses, which can be "\r\n".
            string text = e.Text == "\r" ? "\n" : e.Text;
            if (e.Handled || string.IsNullOrEmpty(text) || (text != "\n" && text.Any(char.IsControl))) return;
            int offset = Caret.Offset;
            if (!ReadOnlySectionProvider.CanInsert(offset)) return;
            Document.Insert(offset, text);
            Caret.Offset = offset + text.Length;
            Caret.DesiredXPos = double.NaN;
            e.Handled = true;
            // Only TextEntered is raised here. AvalonEdit raises TextEntering before inserting,
            // which lets handlers stop the input.
            TextEntered?.Invoke(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            int offset = Caret.Offset;
            var line = Document.GetLineByOffset(offset);
            // Modifiers are not checked, so Shift or Ctrl with these keys acts as the plain key
            // and no selection is made. AvalonEdit selects with Shift and moves or deletes by word
            // with Ctrl.
            switch (e.Key)
            {
                case Key.Back:
                    if (offset == 0) break;
                    int back = offset >= 2 && Document.Text[offset - 1] == '\n' && Document.Text[offset - 2] == '\r' ? 2 : 1;
                    Document.Remove(offset - back, back);
                    break;
                case Key.Delete:
                    if (offset < Document.TextLength) Document.Remove(offset, offset == line.EndOffset && Document.Text[offset] == '\r' && offset + 1 < Document.TextLength ? 2 : 1);
                    break;
                case Key.Left: Caret.Offset = offset == line.Offset && line.LineNumber > 1 ? Document.GetLineByNumber(line.LineNumber - 1).EndOffset : offset - 1; break;
                case Key.Right: Caret.Offset = offset == line.EndOffset && line.LineNumber < Document.LineCount ? Document.GetLineByNumber(line.LineNumber + 1).Offset : offset + 1; break;
                case Key.Home: Caret.Offset = line.Offset; break;
                case Key.End: Caret.Offset = line.EndOffset; break;
                case Key.Up:
                case Key.Down:
                    int target = line.LineNumber + (e.Key == Key.Up ? -1 : 1);
                    if (target < 1 || target > Document.LineCount) break;
                    double x = double.IsNaN(Caret.DesiredXPos) ? TextView.GetVisualLine(line.LineNumber).GetVisualPosition(offset - line.Offset) : Caret.DesiredXPos;
                    var visualLine = TextView.GetVisualLine(target);
                    Caret.Offset = visualLine.FirstDocumentLine.Offset + visualLine.GetRelativeOffset(visualLine.GetVisualColumn(new Point(x, 0), false));
                    Caret.DesiredXPos = x;
                    e.Handled = true;
                    return;
                default:
                    return;
            }
            Caret.DesiredXPos = double.NaN;
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            int offset = TextView.GetOffset(e.GetPosition(TextView));
            if (offset >= 0) Caret.Offset = offset;
            Caret.DesiredXPos = double.NaN;
            e.Handled = true;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            TextView.ScrollTo(TextView.ScrollOffset.Y - e.Delta / 120.0 * 3 * TextView.DefaultLineHeight);
            e.Handled = true;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            Caret.Show();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            Caret.Hide();
        }
    }
}
