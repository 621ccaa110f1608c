// Stand-in for ICSharpCode.AvalonEdit.CodeCompletion (not available here): a pop-up list that filters by the typed text and completes on Enter.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>
    /// Unlike AvalonEdit's ICompletionData, this interface has no Priority, so nothing here can
    /// rank items beyond their order in CompletionData.
    /// </summary>
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : ContentControl
    {
        string m_filter = "";

        public CompletionList()
        {
            ListBox = new ListBox();
            Content = ListBox;
            CompletionData.CollectionChanged += (s, e) => SelectItem(m_filter);
            ListBox.MouseDoubleClick += (s, e) => InsertionRequested?.Invoke(this, e);
        }

        public event EventHandler InsertionRequested;

        public ObservableCollection<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();
        public ListBox ListBox { get; }

        public ICompletionData SelectedItem { get { return (ListBox.SelectedItem as ListBoxItem)?.Tag as ICompletionData; } }

        /// <summary>Shows only the items whose text contains the given text (ignoring case) and selects the first.</summary>
        public void SelectItem(string text)
        {
            m_filter = text ?? "";
            ListBox.Items.Clear();
            foreach (var data in CompletionData)
            {
                // This is a plain case-insensitive substring test that keeps list order and
                // selects the first hit, whereas AvalonEdit's list scores matches (exact, prefix,
                // camel-case, substring) and selects the best-scoring item.
                if (data.Text.IndexOf(m_filter, StringComparison.OrdinalIgnoreCase) < 0) continue;
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                if (data.Image != null) panel.Children.Add(new Image { Source = data.Image, Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
                panel.Children.Add(new ContentPresenter { Content = data.Content ?? data.Text });
                ListBox.Items.Add(new ListBoxItem { Content = panel, Tag = data, ToolTip = data.Description });
            }
            if (ListBox.HasItems) ListBox.SelectedIndex = 0;
        }

        internal void Move(int step)
        {
            if (!ListBox.HasItems) return;
            ListBox.SelectedIndex = Math.Max(0, Math.Min(ListBox.Items.Count - 1, ListBox.SelectedIndex + step));
            ListBox.ScrollIntoView(ListBox.SelectedItem);
        }
    }

    /// <summary>
    /// Completes the text from StartOffset to the caret: the list follows the typing, Enter or Tab (or a double click)
    /// hands the chosen item that segment, Escape or moving the caret before StartOffset closes the window.
    /// </summary>
    public class CompletionWindow : Window
    {
        readonly TextArea m_textArea;
        int m_startOffset;

        public CompletionWindow(TextArea textArea)
        {
            m_textArea = textArea ?? throw new ArgumentNullException(nameof(textArea));
            CompletionList = new CompletionList();
            Content = CompletionList;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.Height;
            MaxHeight = 300;
            m_startOffset = EndOffset = textArea.Caret.Offset;
            CompletionList.InsertionRequested += (s, e) => Complete(e);
            textArea.Caret.PositionChanged += OnCaretMoved;
            textArea.PreviewKeyDown += OnPreviewKeyDown;
            Closed += (s, e) =>
            {
                textArea.Caret.PositionChanged -= OnCaretMoved;
                textArea.PreviewKeyDown -= OnPreviewKeyDown;
            };
            if (PresentationSource.FromVisual(textArea) != null)
            {
                var position = textArea.Caret.Position;
                var line = textArea.TextView.GetVisualLine(position.Line);
                var point = textArea.TextView.PointToScreen(new Point(line.GetVisualPosition(position.VisualColumn), line.VisualTop + textArea.TextView.DefaultLineHeight - textArea.TextView.ScrollOffset.Y));
                Left = point.X;
                Top = point.Y;
            }
        }

        public CompletionList CompletionList { get; }
        public int EndOffset { get; set; }

        public int StartOffset
        {
            get { return m_startOffset; }
            set
            {
                m_startOffset = value;
                UpdateFilter();
            }
        }

        void UpdateFilter()
        {
            int caret = m_textArea.Caret.Offset;
            if (m_startOffset < 0 || caret < m_startOffset)
            {
                Close();
                return;
            }
            EndOffset = caret;
            CompletionList.SelectItem(m_textArea.Document.Text.Substring(m_startOffset, caret - m_startOffset));
        }

        void OnCaretMoved(object sender, EventArgs e)
        {
            UpdateFilter();
        }

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up: CompletionList.Move(-1); break;
                case Key.Down: CompletionList.Move(1); break;
                case Key.PageUp: CompletionList.Move(-10); break;
                case Key.PageDown: CompletionList.Move(10); break;
                case Key.Enter:
                case Key.Tab:
                    if (CompletionList.SelectedItem == null) return;
                    Complete(e);
                    break;
                case Key.Escape: Close(); break;
                default: return;
            }
            e.Handled = true;
        }

        void Complete(EventArgs e)
        {
            var item = CompletionList.SelectedItem;
            if (item == null) return;
            m_textArea.Caret.PositionChanged -= OnCaretMoved;
            item.Complete(m_textArea, new SimpleSegment(m_startOffset, EndOffset - m_startOffset), e);
            Close();
        }
    }
}
