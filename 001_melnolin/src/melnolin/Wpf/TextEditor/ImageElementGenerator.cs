/*
 * [編集]-[画像の描画]: 行の中の画像タグ <img src="name.png" /> を、basePath のフォルダにあるその画像で
 * 置き換えて描くための要素ジェネレータ。
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace melnolin.Wpf.TextEditor
{
    public class ImageElementGenerator : VisualLineElementGenerator
    {
        /// <summary>
        /// Group 1 captures the src value. Only the exact form &lt;img src="..."/&gt; matches: src
        /// must be the first attribute and the tag must end with "/&gt;". The match ignores case.
        /// </summary>
        private static readonly Regex FImageRegex = new Regex("<img src=\"([^\"]+)\"\\s*/>", RegexOptions.IgnoreCase);
        private string FBasePath;

        public ImageElementGenerator(string basePath)
        {
            FBasePath = basePath;
        }

        public override int GetFirstInterestedOffset(int startOffset)
        {
            Match match = FindMatch(startOffset);
            // match.Index is relative to the text cut at startOffset, so it is shifted back to a
            // document offset. For example, startOffset 10 with the tag at index 3 gives 13. -1
            // means no tag in the rest of the line.
            return match.Success ? startOffset + match.Index : -1;
        }

        public override VisualLineElement ConstructElement(int offset)
        {
            Match match = FindMatch(offset);
            // An element is built only when a tag starts exactly at offset; otherwise null leaves
            // the text as it is.
            if (!match.Success || match.Index != 0)
                return null;
            Image image = new Image();
            // Uri needs an absolute path, so basePath must be rooted. A rooted src replaces
            // basePath in Path.Combine.
            image.Source = new BitmapImage(new Uri(Path.Combine(FBasePath, match.Groups[1].Value)));
            // The element takes the whole tag's length, so the tag text is hidden and the image is
            // drawn in its place.
            return new InlineObjectElement(match.Length, image);
        }

        // startOffset から行末までで最初の画像タグ
        private Match FindMatch(int startOffset)
        {
            TextDocument document = CurrentContext.Document;
            // The search stops at the line end, so a tag split over two lines never matches.
            int endOffset = document.GetLineByOffset(startOffset).EndOffset;
            return FImageRegex.Match(document.GetText(startOffset, endOffset - startOffset));
        }
    }
}
