// Stand-in for ICSharpCode.AvalonEdit.Document (not available here): a plain text document with lines, locations and segments.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    internal sealed class SimpleSegment : ISegment
    {
        public SimpleSegment(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }
        public int Length { get; }
        public int EndOffset { get { return Offset + Length; } }
    }

    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }

    public sealed class DocumentLine : ISegment
    {
        internal DocumentLine(int lineNumber, int offset, int length)
        {
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
        }

        public int LineNumber { get; }
        public int Offset { get; }
        public int Length { get; }
        public int EndOffset { get { return Offset + Length; } }
    }

    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, int removalLength, int insertionLength)
        {
            Offset = offset;
            RemovalLength = removalLength;
            InsertionLength = insertionLength;
        }

        public int Offset { get; }
        public int RemovalLength { get; }
        public int InsertionLength { get; }
    }

    /// <summary>Text with 1-based lines and columns; lines end at '\n' (a '\r' before it belongs to no line).</summary>
    public sealed class TextDocument
    {
        string m_text = "";

        public event EventHandler<DocumentChangeEventArgs> Changed;
        public event EventHandler TextChanged;

        public string Text
        {
            get { return m_text; }
            set { Replace(0, m_text.Length, value ?? ""); }
        }

        public int TextLength { get { return m_text.Length; } }
        public int LineCount { get { return Lines.Count; } }

        public IList<DocumentLine> Lines
        {
            get
            {
                var lines = new List<DocumentLine>();
                int start = 0;
                for (int i = 0; i <= m_text.Length; i++)
                {
                    // Only '\n' ends a line here, and each read builds new DocumentLine objects.
                    // AvalonEdit also ends lines at a lone '\r' and keeps the same line objects,
                    // updating their offsets as the text changes.
                    if (i < m_text.Length && m_text[i] != '\n') continue;
                    int end = i > start && m_text[i - 1] == '\r' ? i - 1 : i;
                    lines.Add(new DocumentLine(lines.Count + 1, start, end - start));
                    start = i + 1;
                }
                return lines;
            }
        }

        public DocumentLine GetLineByNumber(int number)
        {
            return Lines[number - 1];
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            CheckOffset(offset);
            var lines = Lines;
            foreach (var line in lines)
                if (offset <= line.EndOffset) return line;
            return lines[lines.Count - 1];
        }

        public TextLocation GetLocation(int offset)
        {
            var line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public int GetOffset(TextLocation location)
        {
            var lines = Lines;
            // An out-of-range line is clamped here, while AvalonEdit throws
            // ArgumentOutOfRangeException for it.
            var line = lines[Math.Max(0, Math.Min(location.Line, lines.Count) - 1)];
            return line.Offset + Math.Max(0, Math.Min(location.Column - 1, line.Length));
        }

        public void Insert(int offset, string text)
        {
            Replace(offset, 0, text);
        }

        public void Remove(ISegment segment)
        {
            Replace(segment.Offset, segment.Length, "");
        }

        public void Remove(int offset, int length)
        {
            Replace(offset, length, "");
        }

        public void Replace(ISegment segment, string text)
        {
            Replace(segment.Offset, segment.Length, text);
        }

        public void Replace(int offset, int length, string text)
        {
            CheckOffset(offset);
            if (length < 0 || offset + length > m_text.Length) throw new ArgumentOutOfRangeException(nameof(length));
            // Null is taken as empty text here, while AvalonEdit throws ArgumentNullException.
            // AvalonEdit also raises Changing and records undo, which this stub does not.
            text = text ?? "";
            m_text = m_text.Remove(offset, length).Insert(offset, text);
            Changed?.Invoke(this, new DocumentChangeEventArgs(offset, length, text.Length));
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        void CheckOffset(int offset)
        {
            if (offset < 0 || offset > m_text.Length) throw new ArgumentOutOfRangeException(nameof(offset), offset, "0 <= offset <= " + m_text.Length);
        }
    }
}
