// Stand-in for the AvalonEdit editor library (see README.md), written from this project's callers:
// nothing is drawn beyond the TextBox, so renderers and element generators are only kept in their lists.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public enum KnownLayer
    {
        Selection
    }

    public interface IBackgroundRenderer
    {
    }

    public interface ITextRunConstructionContext
    {
        TextDocument Document { get; }
    }

    public abstract class VisualLineElement
    {
    }

    public class InlineObjectElement : VisualLineElement
    {
        internal readonly int FDocumentLength;
        internal readonly UIElement FElement;

        public InlineObjectElement(int documentLength, UIElement element)
        {
            FDocumentLength = documentLength;
            FElement = element;
        }
    }

    public abstract class VisualLineElementGenerator
    {
        /// <summary>Set by a text view while it builds a line; the stand-in's view builds none.</summary>
        protected ITextRunConstructionContext CurrentContext { get; private set; }

        public abstract int GetFirstInterestedOffset(int startOffset);

        public abstract VisualLineElement ConstructElement(int offset);
    }

    public class TextView
    {
        private readonly TextArea FTextArea;

        internal TextView(TextArea textArea)
        {
            FTextArea = textArea;
        }

        /// <summary>The space around the text, the TextBox's padding.</summary>
        public Thickness Margin
        {
            get { return FTextArea.Padding; }
            set { FTextArea.Padding = value; }
        }

        public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new List<IBackgroundRenderer>();

        public IList<VisualLineElementGenerator> ElementGenerators { get; } = new List<VisualLineElementGenerator>();

        public Brush LinkTextForegroundBrush { get; set; }

        public Brush NonPrintableCharacterBrush { get; set; }

        /// <summary>Nothing is drawn, so there is nothing to redraw.</summary>
        public void InvalidateLayer(KnownLayer knownLayer)
        {
        }
    }
}
