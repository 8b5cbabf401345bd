// Stand-in for the AvalonEdit editor library (see README.md), written from this project's callers:
// a string-backed document with lines, segments and a sorted segment collection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public class TextSegment : ISegment
    {
        public int StartOffset { get; set; }
        public int Length { get; set; }
        public int EndOffset { get { return StartOffset + Length; } }
        int ISegment.Offset { get { return StartOffset; } }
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

    public class DocumentLine
    {
        internal DocumentLine(int offset, int endOffset, int lineNumber)
        {
            Offset = offset;
            EndOffset = endOffset;
            LineNumber = lineNumber;
        }
        public int Offset { get; }
        /// <summary>The end of the line's text, before its line break.</summary>
        public int EndOffset { get; }
        public int LineNumber { get; }
    }

    public class TextDocument
    {
        private string FText;

        /// <summary>Raised after every change, so the text areas showing the document follow it.</summary>
        internal event EventHandler TextChanged;

        public TextDocument() : this(string.Empty) { }

        public TextDocument(string text)
        {
            FText = text ?? string.Empty;
        }

        public string Text
        {
            get { return FText; }
            set
            {
                FText = value ?? string.Empty;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength { get { return FText.Length; } }

        public string GetText(int offset, int length)
        {
            return FText.Substring(offset, length);
        }

        public void Replace(int offset, int length, string text)
        {
            // The whole string is rebuilt and only TextChanged is raised; AvalonEdit's Replace
            // also records the change on the document's undo stack.
            Text = FText.Remove(offset, length).Insert(offset, text);
        }

        public void Replace(ISegment segment, string text)
        {
            Replace(segment.Offset, segment.Length, text);
        }

        /// <summary>
        /// An offset past the end of the text gives the last line in this stub, whereas AvalonEdit
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public DocumentLine GetLineByOffset(int offset)
        {
            List<int> starts = GetLineStarts();
            int index = starts.FindLastIndex(start => start <= offset);
            int end = starts[index];
            while (end < FText.Length && FText[end] != '\r' && FText[end] != '\n')
                end++;
            return new DocumentLine(starts[index], end, index + 1);
        }

        public TextLocation GetLocation(int offset)
        {
            DocumentLine line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public int GetOffset(int line, int column)
        {
            // A column past the line's end runs on into the next line here; AvalonEdit clamps it
            // to the line's end, and a column below 1 to the line's start.
            return GetLineStarts()[line - 1] + column - 1;
        }

        // Lines end at "\r\n", "\n" or "\r".
        private List<int> GetLineStarts()
        {
            List<int> starts = new List<int> { 0 };
            for (int i = 0; i < FText.Length; i++)
            {
                if (FText[i] == '\n' || (FText[i] == '\r' && (i + 1 == FText.Length || FText[i + 1] != '\n')))
                    starts.Add(i + 1);
            }
            return starts;
        }
    }

    /// <summary>Segments kept in the order of their start offsets.</summary>
    public class TextSegmentCollection<T> : IEnumerable<T> where T : TextSegment
    {
        private readonly List<T> FSegments = new List<T>();

        public int Count { get { return FSegments.Count; } }

        public T FirstSegment { get { return Count > 0 ? FSegments[0] : null; } }

        public T LastSegment { get { return Count > 0 ? FSegments[Count - 1] : null; } }

        public void Add(T item)
        {
            FSegments.Insert(FSegments.FindLastIndex(segment => segment.StartOffset <= item.StartOffset) + 1, item);
        }

        public void Clear()
        {
            FSegments.Clear();
        }

        public T FindFirstSegmentWithStartAfter(int startOffset)
        {
            return FSegments.Find(segment => segment.StartOffset >= startOffset);
        }

        public T GetPreviousSegment(T segment)
        {
            int index = FSegments.IndexOf(segment);
            return index > 0 ? FSegments[index - 1] : null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return FSegments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
