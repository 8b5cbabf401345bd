// Stand-in for the AvalonEdit editor library (see README.md), written from this project's callers:
// the text area is a WPF TextBox kept in step with its TextDocument both ways.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Utils;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// This TextArea is a WPF TextBox, so caret, selection and scrolling come from TextBox.
    /// AvalonEdit's TextArea is its own Control that draws through a TextView.
    /// </summary>
    public class TextArea : TextBox, IServiceProvider
    {
        private TextDocument FDocument;
        private bool FUpdating;

        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Caret = new Caret(this);
            TextView = new TextView(this);

            AddLineCommand(AvalonEditCommands.ConvertLeadingSpacesToTabs, line => ConvertIndentation(line, Spaces, "\t"));
            AddLineCommand(AvalonEditCommands.ConvertLeadingTabsToSpaces, line => ConvertIndentation(line, "\t", Spaces));
            AddLineCommand(AvalonEditCommands.ConvertSpacesToTabs, line => line.Replace(Spaces, "\t"));
            AddLineCommand(AvalonEditCommands.ConvertTabsToSpaces, line => line.Replace("\t", Spaces));
            AddLineCommand(AvalonEditCommands.ConvertToLowercase, line => line.ToLower());
            AddLineCommand(AvalonEditCommands.ConvertToUppercase, line => line.ToUpper());
            AddLineCommand(AvalonEditCommands.ConvertToTitleCase, line => CultureInfo.CurrentCulture.TextInfo.ToTitleCase(line));
            AddLineCommand(AvalonEditCommands.InvertCase, line => new string(line.Select(c => char.IsUpper(c) ? char.ToLower(c) : char.ToUpper(c)).ToArray()));
            AddLineCommand(AvalonEditCommands.IndentSelection, line => (Options.ConvertTabsToSpaces ? Spaces : "\t") + line);
            AddLineCommand(AvalonEditCommands.RemoveLeadingWhitespace, line => line.TrimStart());
            AddLineCommand(AvalonEditCommands.RemoveTrailingWhitespace, line => line.TrimEnd());
            CommandBindings.Add(new CommandBinding(AvalonEditCommands.DeleteLine, (sender, e) =>
            {
                int start = FDocument.GetLineByOffset(SelectionStart).Offset;
                int end = TextLines.SkipLineBreak(FDocument, FDocument.GetLineByOffset(SelectionStart + SelectionLength).EndOffset);
                FDocument.Replace(start, end - start, string.Empty);
            }));
        }

        public TextDocument Document
        {
            get { return FDocument; }
            set
            {
                if (FDocument != null)
                    FDocument.TextChanged -= Document_TextChanged;
                FDocument = value;
                if (FDocument != null)
                {
                    FDocument.TextChanged += Document_TextChanged;
                    Document_TextChanged(FDocument, EventArgs.Empty);
                }
            }
        }

        public Caret Caret { get; }

        public TextView TextView { get; }

        public Selection Selection
        {
            get { return Selection.Create(this, SelectionStart, SelectionStart + SelectionLength); }
            set { Select(value.StartOffset, value.EndOffset - value.StartOffset); }
        }

        /// <summary>
        /// The value is only stored here; AvalonEdit rounds the corners of the drawn selection with
        /// it.
        /// </summary>
        public double SelectionCornerRadius { get; set; }

        /// <summary>Kept; the stand-in indents no new line.</summary>
        public IIndentationStrategy IndentationStrategy { get; set; }

        internal TextEditorOptions Options { get; } = new TextEditorOptions();

        internal FoldingManager FoldingManager { get; set; }

        public object GetService(Type serviceType)
        {
            // Every other service type gives null here, while AvalonEdit's text area looks the
            // type up among its registered services.
            return serviceType == typeof(FoldingManager) ? FoldingManager : null;
        }

        private string Spaces { get { return new string(' ', Options.IndentationSize); } }

        private void Document_TextChanged(object sender, EventArgs e)
        {
            if (FUpdating)
                return;
            FUpdating = true;
            int caret = CaretIndex;
            Text = FDocument.Text;
            CaretIndex = Math.Min(caret, Text.Length);
            FUpdating = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (FUpdating || FDocument == null)
                return;
            FUpdating = true;
            FDocument.Text = Text;
            FUpdating = false;
        }

        // Dropped files are left to the editor's own Drop handlers.
        protected override void OnDragEnter(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                base.OnDragOver(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                base.OnDrop(e);
        }

        private void AddLineCommand(RoutedCommand command, Func<string, string> convert)
        {
            CommandBindings.Add(new CommandBinding(command, (sender, e) =>
                TextLines.ConvertLines(FDocument, SelectionStart, SelectionStart + SelectionLength, convert)));
        }

        private static string ConvertIndentation(string line, string oldValue, string newValue)
        {
            int indent = line.Length - line.TrimStart(' ', '\t').Length;
            return line.Substring(0, indent).Replace(oldValue, newValue) + line.Substring(indent);
        }
    }

    public class Caret
    {
        private readonly TextArea FTextArea;

        internal Caret(TextArea textArea)
        {
            FTextArea = textArea;
            textArea.SelectionChanged += (sender, e) => PositionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler PositionChanged;

        public int Offset
        {
            get { return FTextArea.CaretIndex; }
            set { FTextArea.CaretIndex = value; }
        }

        public Brush CaretBrush
        {
            get { return FTextArea.CaretBrush; }
            set { FTextArea.CaretBrush = value; }
        }

        public void BringCaretToView()
        {
            int line = FTextArea.GetLineIndexFromCharacterIndex(Offset);
            if (line >= 0)
                FTextArea.ScrollToLine(line);
        }

        /// <summary>A TextBox shows its caret while it has the focus.</summary>
        public void Show()
        {
            // AvalonEdit's Caret.Show makes the caret visible without moving the keyboard focus;
            // this stub focuses the text box instead.
            FTextArea.Focus();
        }
    }

    public class Selection
    {
        private Selection(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        internal int StartOffset { get; }
        internal int EndOffset { get; }

        public static Selection Create(TextArea textArea, int startOffset, int endOffset)
        {
            // The textArea argument is ignored, and an empty range still gives a new Selection;
            // AvalonEdit returns the text area's empty selection when the start equals the end.
            return new Selection(startOffset, endOffset);
        }
    }
}
