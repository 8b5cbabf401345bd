/*
 * テキストエディタ (AvalonEdit) の補助メソッド群。キャレットの移動と位置、キャレット位置の単語、
 * HTML と FlowDocument への変換、[編集] メニュの行単位の変換を受け持つ。
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace melnolin.Wpf.TextEditor
{
    public static class TextEditorUtility
    {
        /// <summary>
        /// {0} is the title, {1} the font family, {2} the size in px, {3} and {4} the text and
        /// background colours, and {5} the encoded text.
        /// </summary>
        private const string HTML_FORMAT =
            "<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\" />\r\n<title>{0}</title>\r\n</head>\r\n<body>\r\n" +
            "<pre style=\"font-family: '{1}'; font-size: {2}px; color: {3}; background-color: {4};\">{5}</pre>\r\n</body>\r\n</html>";

        #region ファイル名

        // 実行中のプログラムのフォルダ
        public static string GetExecutableFolder()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        // 幅 (width - margin) に収まるまで、ルートとファイル名を残してパスの中ほどのフォルダを "..." に縮める
        public static string GetEllipsisFileName(double width, string fileName, double fontSize, Typeface typeface, double margin)
        {
            string separator = Path.DirectorySeparatorChar.ToString();
            // parts[0] is the root (for example "C:") and the last part is the file name; both are
            // always kept.
            List<string> parts = new List<string>(fileName.Split(Path.DirectorySeparatorChar));
            string result = fileName;
            // With "C:\a\b\c.txt" the first pass removes "a", giving "C:\...\b\c.txt", and the
            // next removes "b", giving "C:\...\c.txt". The loop stops at two parts even if the
            // result is still too wide, and a path that already fits comes back unchanged.
            while (parts.Count > 2 && GetTextWidth(result, fontSize, typeface) > width - margin)
            {
                parts.RemoveAt(1);
                result = parts[0] + separator + "..." + separator + string.Join(separator, parts.Skip(1));
            }
            return result;
        }

        private static double GetTextWidth(string text, double fontSize, Typeface typeface)
        {
            // Only the width is used, so the brush does not matter. The pixels-per-dip value of
            // 1.0 gives the width in device-independent units.
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black, 1.0).Width;
        }

        #endregion

        #region キャレット

        // 先頭に移動して表示
        public static void MoveToDocumentStart(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            textEditor.TextArea.Caret.Offset = 0;
            textEditor.TextArea.Caret.BringCaretToView();
        }

        // キャレットを論理行 (折り返し前の行) の先頭に移動
        public static void MoveCaretToStartOfLine(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            Caret caret = textEditor.TextArea.Caret;
            // The logical line's Offset ignores word wrap, so the caret goes to the start of the
            // whole line.
            caret.Offset = textEditor.Document.GetLineByOffset(caret.Offset).Offset;
            caret.BringCaretToView();
        }

        // キャレットを論理行 (折り返し前の行) の末尾に移動
        public static void MoveCaretToEndOfLine(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            Caret caret = textEditor.TextArea.Caret;
            // EndOffset lies before the line break, so the caret stays on the same line.
            caret.Offset = textEditor.Document.GetLineByOffset(caret.Offset).EndOffset;
            caret.BringCaretToView();
        }

        // キャレットの行と列
        public static TextLocation GetCaretLocation(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            // Line and Column are counted from 1.
            return textEditor.Document.GetLocation(textEditor.TextArea.Caret.Offset);
        }

        // キャレット位置の単語 (同じ文字種の連続)。キャレット位置が単語の文字でなければ、直前で終わる単語
        public static string GetWordFromCaretPosition(string text, int offset)
        {
            int position = offset;
            // offset is a caret position between characters, so text[offset] is the character
            // after the caret. If that is not a word character, or the caret is at the end, the
            // character before the caret is used. For "abc def" at offset 3, text[3] is ' ', so
            // 'c' is taken and the result is "abc".
            if (position >= text.Length || !IsWordChar(text[position]))
                position--;
            // A caret at offset 0 before a non-word character, or empty text, gives position -1
            // and an empty result.
            if (position < 0 || !IsWordChar(text[position]))
                return string.Empty;
            CharType type = GetCharType(text[position]);
            int start = position;
            // The word grows in both directions while the character type stays the same. In "漢字かな"
            // with the caret on 字 it stops at か and gives "漢字"; in "abc123" with the caret on b it
            // gives "abc".
            while (start > 0 && GetCharType(text[start - 1]) == type)
                start--;
            int end = position + 1;
            while (end < text.Length && GetCharType(text[end]) == type)
                end++;
            return text.Substring(start, end - start);
        }

        // 文字種類
        public static CharType GetCharType(char c)
        {
            // The tab check comes before IsControl because a tab is itself a control character.
            if (c == '\t')
                return CharType.Tab;
            if (char.IsControl(c))          // 改行などの制御文字
                return CharType.Invalid;
            if (c == ' ')
                return CharType.HanSpace;
            if (c == '\u3000')
                return CharType.ZenSpace;
            // Everything below U+0250 (ASCII, Latin-1 and Latin Extended) is half-width. For
            // example 'é' is HanAlpha and '×' is HanSymbol.
            if (c < '\u0250')               // ASCII とラテン文字
                return char.IsDigit(c) ? CharType.HanNumeric : char.IsLetter(c) ? CharType.HanAlpha : CharType.HanSymbol;
            if (c >= '\uFF66' && c <= '\uFF9F')
                return CharType.HanKatakana;
            if (c >= '\uFF61' && c <= '\uFF65') // 半角の句読点と中黒
                return CharType.HanSymbol;
            if (c >= '\u3040' && c <= '\u309F')
                return CharType.ZenHiragana;
            // The range includes ー, so "コーヒー" is one word. '・' falls through to ZenSymbol.
            if (c >= '\u30A0' && c <= '\u30FF' && c != '・')
                return CharType.ZenKatakana;
            // The ranges are CJK Unified Ideographs, Extension A and the Compatibility block; 々
            // and 〆 count as kanji as well.
            if ((c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF') || (c >= '\uF900' && c <= '\uFAFF') || c == '々' || c == '〆')
                return CharType.ZenKanji;
            // This catches the digits left over, such as full-width '１', and likewise letters
            // below, such as full-width Latin, Greek or Cyrillic.
            if (char.IsDigit(c))
                return CharType.ZenNumeric;
            if (char.IsLetter(c))
                return CharType.ZenAlpha;
            return CharType.ZenSymbol;
        }

        private static bool IsWordChar(char c)
        {
            switch (GetCharType(c))
            {
                // Spaces, tabs, symbols and line breaks are never word characters, so they never
                // start a word lookup.
                case CharType.ZenKanji: case CharType.ZenHiragana: case CharType.ZenKatakana:
                case CharType.ZenNumeric: case CharType.ZenAlpha:
                case CharType.HanKatakana: case CharType.HanNumeric: case CharType.HanAlpha:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region シンタックス定義と変換

        public static IHighlightingDefinition GetHighlightingByName(string name)
        {
            // An unknown name gives null.
            return HighlightingManager.Instance.GetDefinition(name);
        }

        // エディタのフォントと色で、テキストを pre 要素に入れた HTML (ハイライトの色分けはしない)
        public static string GetHtmlDocument(ICSharpCode.AvalonEdit.TextEditor textEditor, IHighlightingDefinition definition)
        {
            // The invariant culture writes the font size with '.', for example 13.5 becomes
            // "13.5px". The title and text are HTML-encoded so that '<' and '&' in the source show
            // literally. definition must not be null.
            return string.Format(CultureInfo.InvariantCulture, HTML_FORMAT, WebUtility.HtmlEncode(definition.Name), textEditor.FontFamily.Source,
                textEditor.FontSize, GetHtmlColor(textEditor.Foreground), GetHtmlColor(textEditor.Background), WebUtility.HtmlEncode(textEditor.Text));
        }

        private static string GetHtmlColor(Brush brush)
        {
            // The cast needs a SolidColorBrush; any other brush throws InvalidCastException. Alpha
            // is dropped, so (255, 128, 0) becomes "#FF8000".
            Color color = ((SolidColorBrush)brush).Color;
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        // エディタのフォントで、1 行ごとに改行を入れた 1 つの段落の FlowDocument
        public static FlowDocument GetFlowDocument(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            Paragraph paragraph = new Paragraph();
            string[] lines = SplitLines(textEditor.Text);
            for (int i = 0; i < lines.Length; i++)
            {
                // A LineBreak goes only between lines, so there is no trailing break. Empty text
                // gives a single empty Run.
                if (i > 0)
                    paragraph.Inlines.Add(new LineBreak());
                paragraph.Inlines.Add(new Run(lines[i]));
            }
            FlowDocument document = new FlowDocument(paragraph);
            document.FontFamily = textEditor.FontFamily;
            document.FontSize = textEditor.FontSize;
            return document;
        }

        #endregion

        #region 編集 (選択範囲がなければ文書全体)

        public static void DeleteLeadingWhitespace(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            // TrimStart and TrimEnd remove every char.IsWhiteSpace character, the full-width space
            // U+3000 included.
            ConvertLines(textEditor, true, lines => lines.Select(line => line.TrimStart()));
        }

        public static void DeleteTrailingWhitespace(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            ConvertLines(textEditor, true, lines => lines.Select(line => line.TrimEnd()));
        }

        // 空白だけの行も空行とする
        public static void DeleteEmptyLine(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            ConvertLines(textEditor, true, lines => lines.Where(line => line.Trim().Length > 0));
        }

        // 2 回目以降に現れた同じ行を削除
        public static void UniqueLine(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            HashSet<string> found = new HashSet<string>();
            // HashSet.Add returns false for a line already seen, so Where keeps only the first
            // occurrence. The comparison is ordinal and case-sensitive. The set is new on each
            // call and is filled while ConvertLines enumerates the result once.
            ConvertLines(textEditor, true, lines => lines.Where(found.Add));
        }

        public static void InsertWordSpace(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            ConvertLines(textEditor, true, lines => lines.Select(InsertWordSpace));
        }

        #endregion

        #region 編集 (選択範囲がなければキャレットのある行)

        public static void SortSelectedSection(ICSharpCode.AvalonEdit.TextEditor textEditor, bool ascending = true)
        {
            // With no selection only the caret's line is taken, so sorting changes nothing.
            ConvertLines(textEditor, false, lines => ascending ? lines.OrderBy(line => line, StringComparer.CurrentCulture)
                                                               : lines.OrderByDescending(line => line, StringComparer.CurrentCulture));
        }

        // 1 段は IndentationSize 個のスペース、ConvertTabsToSpaces がオフならタブ
        public static void IndentSelectedSection(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            // For example, IndentationSize 4 with ConvertTabsToSpaces on gives four spaces per
            // line.
            string indent = textEditor.Options.ConvertTabsToSpaces ? new string(' ', textEditor.Options.IndentationSize) : "\t";
            ConvertLines(textEditor, false, lines => lines.Select(line => indent + line));
        }

        // 行頭のタブ 1 つ、または IndentationSize 個までのスペースを削除
        public static void UnindentSelectedSection(ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            int size = textEditor.Options.IndentationSize;
            // A tab is removed only when it is the first character. Otherwise only leading spaces
            // are counted: "      x" with size 4 becomes "  x", and "  x" loses both of its
            // spaces.
            ConvertLines(textEditor, false, lines => lines.Select(line => line.StartsWith("\t")
                ? line.Substring(1)
                : line.Substring(Math.Min(size, line.Length - line.TrimStart(' ').Length))));
        }

        #endregion

        #region ヘルパメソッド

        // 選択範囲に掛かる行 (選択がなければ、wholeDocument なら文書全体、でなければキャレットのある行) を変換して、1 回で置き換える
        private static void ConvertLines(ICSharpCode.AvalonEdit.TextEditor textEditor, bool wholeDocument, Func<List<string>, IEnumerable<string>> convert)
        {
            TextDocument document = textEditor.Document;
            int start = 0;
            int end = document.TextLength;
            // A non-empty selection, or a caret-line command, widens the range to whole lines:
            // from the start of the line holding SelectionStart to the end (before the break) of
            // the line holding the selection end. A selection ending just after a line break
            // therefore takes in the next line too.
            if (textEditor.SelectionLength > 0 || !wholeDocument)
            {
                start = document.GetLineByOffset(textEditor.SelectionStart).Offset;
                end = document.GetLineByOffset(textEditor.SelectionStart + textEditor.SelectionLength).EndOffset;
            }
            // The line-break style comes from the first break anywhere in the document, so mixed
            // breaks in the range are all rewritten to that kind. A document with no breaks uses
            // Environment.NewLine.
            Match newLine = Regex.Match(document.Text, "\r\n|\n|\r");
            // When the whole document ends with a break, the last element is an empty string, so
            // DeleteEmptyLine drops the final break as well.
            List<string> lines = SplitLines(document.GetText(start, end - start)).ToList();
            // All converted lines go back in one Replace call, so the change is a single edit.
            document.Replace(start, end - start, string.Join(newLine.Success ? newLine.Value : Environment.NewLine, convert(lines)));
        }

        private static string[] SplitLines(string text)
        {
            // "\r\n" is tried first so that a CRLF counts as one break, not two. Empty text gives
            // one empty line.
            return Regex.Split(text, "\r\n|\n|\r");
        }

        // インデントは残して、単語の間の半角スペースの連続を 1 つにし、漢字・かなと半角英数字の境目に半角スペースを入れる
        private static string InsertWordSpace(string line)
        {
            // The indent counts every kind of leading whitespace, tabs and full-width spaces
            // included, and is copied unchanged.
            int indent = line.Length - line.TrimStart().Length;
            // Runs of two or more half-width spaces between non-space characters shrink to one, so
            // "a   b" becomes "a b". Spaces at the end of the line, or next to a tab, stay as they
            // are.
            string body = Regex.Replace(line.Substring(indent), @"(?<=\S) {2,}(?=\S)", " ");
            StringBuilder result = new StringBuilder(line.Substring(0, indent));
            for (int i = 0; i < body.Length; i++)
            {
                // A space goes in where kanji or full-width kana meets a half-width letter or
                // digit, in either order: "Windows用" becomes "Windows 用" and "版2" becomes "版 2".
                // An existing space belongs to neither group, so no second space is added.
                // Full-width letters and half-width katakana do not count.
                if (i > 0 && ((IsKanjiOrKana(body[i - 1]) && IsHanAlphaNumeric(body[i])) || (IsHanAlphaNumeric(body[i - 1]) && IsKanjiOrKana(body[i]))))
                    result.Append(' ');
                result.Append(body[i]);
            }
            return result.ToString();
        }

        private static bool IsKanjiOrKana(char c)
        {
            CharType type = GetCharType(c);
            return type == CharType.ZenKanji || type == CharType.ZenHiragana || type == CharType.ZenKatakana;
        }

        private static bool IsHanAlphaNumeric(char c)
        {
            CharType type = GetCharType(c);
            return type == CharType.HanAlpha || type == CharType.HanNumeric;
        }

        #endregion
    }
}
