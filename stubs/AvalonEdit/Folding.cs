// Stand-in for the AvalonEdit editor library (see README.md), written from this project's callers:
// foldings are worked out and kept; no folding margin is drawn.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class NewFolding
    {
        public NewFolding(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }
        public int StartOffset { get; }
        public int EndOffset { get; }
    }

    public class FoldingSection
    {
        internal FoldingSection(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }
        public int StartOffset { get; }
        public int EndOffset { get; }
        public bool IsFolded { get; set; }
    }

    public class FoldingManager
    {
        private readonly TextArea FTextArea;
        private List<FoldingSection> FFoldings = new List<FoldingSection>();

        private FoldingManager(TextArea textArea)
        {
            FTextArea = textArea;
        }

        /// <summary>Registers a new manager as the text area's service.</summary>
        public static FoldingManager Install(TextArea textArea)
        {
            textArea.FoldingManager = new FoldingManager(textArea);
            return textArea.FoldingManager;
        }

        public static void Uninstall(FoldingManager manager)
        {
            manager.FTextArea.FoldingManager = null;
        }

        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            // firstErrorOffset is ignored and every section is rebuilt, so IsFolded resets on each
            // update. AvalonEdit keeps existing sections with matching offsets, folded state
            // included, and keeps the ones starting after firstErrorOffset.
            FFoldings = newFoldings.Select(folding => new FoldingSection(folding.StartOffset, folding.EndOffset)).ToList();
        }

        public IEnumerable<FoldingSection> GetFoldingsContaining(int offset)
        {
            return FFoldings.Where(folding => folding.StartOffset <= offset && offset < folding.EndOffset);
        }
    }

    public abstract class AbstractFoldingStrategy
    {
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            int firstErrorOffset;
            IEnumerable<NewFolding> foldings = CreateNewFoldings(document, out firstErrorOffset);
            manager.UpdateFoldings(foldings, firstErrorOffset);
        }

        public abstract IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset);
    }

    /// <summary>One folding for each element that spans more than one line.</summary>
    public class XmlFoldingStrategy : AbstractFoldingStrategy
    {
        public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            List<NewFolding> foldings = new List<NewFolding>();
            Stack<int> starts = new Stack<int>();
            firstErrorOffset = -1;
            XmlReader reader = XmlReader.Create(new StringReader(document.Text));
            IXmlLineInfo lineInfo = (IXmlLineInfo)reader;
            try
            {
                while (reader.Read())
                {
                    // The line position points at the name, after "<" or "</".
                    if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                        starts.Push(document.GetOffset(lineInfo.LineNumber, lineInfo.LinePosition) - 1);
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        int start = starts.Pop();
                        int end = document.GetOffset(lineInfo.LineNumber, lineInfo.LinePosition) + reader.Name.Length + 1;
                        if (document.GetLineByOffset(start).LineNumber != lineInfo.LineNumber)
                            foldings.Add(new NewFolding(start, end));
                    }
                }
            }
            catch (XmlException ex)
            {
                firstErrorOffset = document.GetOffset(ex.LineNumber, ex.LinePosition);
            }
            return foldings.OrderBy(folding => folding.StartOffset).ToList();
        }
    }
}
