// Stand-in for the AvalonEdit editor library (see README.md): line helpers of the stand-in's text area.
using System;
using System.Text.RegularExpressions;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Utils
{
    internal static class TextLines
    {
        /// <summary>Converts each whole line that the range from startOffset to endOffset touches, in one change.</summary>
        public static void ConvertLines(TextDocument document, int startOffset, int endOffset, Func<string, string> convert)
        {
            int start = document.GetLineByOffset(startOffset).Offset;
            int end = document.GetLineByOffset(endOffset).EndOffset;
            string lines = Regex.Replace(document.GetText(start, end - start), "(?m)^[^\r\n]*", match => convert(match.Value));
            document.Replace(start, end - start, lines);
        }

        /// <summary>The offset after the line break that starts at offset, if there is one.</summary>
        public static int SkipLineBreak(TextDocument document, int offset)
        {
            string text = document.Text;
            if (offset < text.Length && text[offset] == '\r')
                offset++;
            if (offset < text.Length && text[offset] == '\n')
                offset++;
            return offset;
        }
    }
}
