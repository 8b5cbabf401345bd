// Stand-in for the AvalonEdit editor library (see README.md), written from this project's callers:
// the editor control shows its TextArea, a WPF TextBox that does the editing; nothing else is drawn.
using System.Collections;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(TextDocument), typeof(TextEditor),
                new FrameworkPropertyMetadata(null, (d, e) => ((TextEditor)d).TextArea.Document = (TextDocument)e.NewValue));

        /// <summary>
        /// Only stored here; AvalonEdit installs a colourizer for the definition.
        /// </summary>
        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));

        public static readonly DependencyProperty WordWrapProperty =
            DependencyProperty.Register("WordWrap", typeof(bool), typeof(TextEditor),
                new FrameworkPropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.TextWrapping = (bool)e.NewValue ? TextWrapping.Wrap : TextWrapping.NoWrap));

        public TextEditor()
        {
            TextArea = new TextArea();
            AddVisualChild(TextArea);
            AddLogicalChild(TextArea);
            // The box shows what is set on the editor.
            foreach (DependencyProperty property in new[] { BackgroundProperty, ForegroundProperty, FontFamilyProperty, FontSizeProperty, BorderBrushProperty, BorderThicknessProperty })
                TextArea.SetBinding(property, new Binding(property.Name) { Source = this });
            Document = new TextDocument();
        }

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        public bool WordWrap
        {
            get { return (bool)GetValue(WordWrapProperty); }
            set { SetValue(WordWrapProperty, value); }
        }

        public string Text
        {
            get { return Document.Text; }
            // AvalonEdit also moves the caret to offset 0 and clears the undo stack when Text is
            // set.
            set { Document.Text = value; }
        }

        public TextEditorOptions Options { get { return TextArea.Options; } }

        public Encoding Encoding { get; set; }

        /// <summary>
        /// A plain property here, and no margin is shown; in AvalonEdit it is a dependency property
        /// that adds the line-number margin.
        /// </summary>
        public bool ShowLineNumbers { get; set; }

        public Brush LineNumbersForeground { get; set; }

        public bool IsReadOnly
        {
            get { return TextArea.IsReadOnly; }
            set { TextArea.IsReadOnly = value; }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return TextArea.HorizontalScrollBarVisibility; }
            set { TextArea.HorizontalScrollBarVisibility = value; }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return TextArea.VerticalScrollBarVisibility; }
            set { TextArea.VerticalScrollBarVisibility = value; }
        }

        public int SelectionStart { get { return TextArea.SelectionStart; } }

        public int SelectionLength { get { return TextArea.SelectionLength; } }

        /// <summary>Reads the file in the encoding of its byte-order mark, else in UTF-8.</summary>
        public void Load(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, new UTF8Encoding(false), true))
            {
                Text = reader.ReadToEnd();
                Encoding = reader.CurrentEncoding;
            }
        }

        public void Save(string fileName)
        {
            // Encoding stays null until Load sets it; AvalonEdit then writes UTF-8, while
            // File.WriteAllText throws on a null encoding.
            File.WriteAllText(fileName, Text, Encoding);
        }

        public void SelectAll()
        {
            TextArea.SelectAll();
        }

        public void BeginChange()
        {
            TextArea.BeginChange();
        }

        public void EndChange()
        {
            TextArea.EndChange();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                TextArea.Focus();
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index)
        {
            return TextArea;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { TextArea }.GetEnumerator(); }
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
    }

    /// <summary>The options are kept; the stand-in draws no marks, so only IndentationSize and ConvertTabsToSpaces act.</summary>
    public class TextEditorOptions
    {
        public bool ConvertTabsToSpaces { get; set; }
        /// <summary>
        /// Here this and CutCopyWholeLine default to false; in AvalonEdit both default to true.
        /// </summary>
        public bool InheritWordWrapIndentation { get; set; }
        public bool CutCopyWholeLine { get; set; }
        public bool ShowEndOfLine { get; set; }
        public bool ShowSpaces { get; set; }
        public bool ShowTabs { get; set; }
        public int IndentationSize { get; set; } = 4;
        /// <summary>The mark shown at a line end.</summary>
        public string NewLine { get; set; }
        public Brush SearchMarkerBrush { get; set; }
        public double MarkerCornerRadius { get; set; }
    }

    /// <summary>Handled by the TextArea, on the lines the selection touches, or on the caret's line.</summary>
    public static class AvalonEditCommands
    {
        public static readonly RoutedCommand ConvertLeadingSpacesToTabs = new RoutedCommand("ConvertLeadingSpacesToTabs", typeof(TextArea));
        public static readonly RoutedCommand ConvertLeadingTabsToSpaces = new RoutedCommand("ConvertLeadingTabsToSpaces", typeof(TextArea));
        public static readonly RoutedCommand ConvertSpacesToTabs = new RoutedCommand("ConvertSpacesToTabs", typeof(TextArea));
        public static readonly RoutedCommand ConvertTabsToSpaces = new RoutedCommand("ConvertTabsToSpaces", typeof(TextArea));
        public static readonly RoutedCommand ConvertToLowercase = new RoutedCommand("ConvertToLowercase", typeof(TextArea));
        public static readonly RoutedCommand ConvertToUppercase = new RoutedCommand("ConvertToUppercase", typeof(TextArea));
        public static readonly RoutedCommand ConvertToTitleCase = new RoutedCommand("ConvertToTitleCase", typeof(TextArea));
        public static readonly RoutedCommand InvertCase = new RoutedCommand("InvertCase", typeof(TextArea));
        public static readonly RoutedCommand DeleteLine = new RoutedCommand("DeleteLine", typeof(TextArea));
        public static readonly RoutedCommand IndentSelection = new RoutedCommand("IndentSelection", typeof(TextArea));
        public static readonly RoutedCommand RemoveLeadingWhitespace = new RoutedCommand("RemoveLeadingWhitespace", typeof(TextArea));
        public static readonly RoutedCommand RemoveTrailingWhitespace = new RoutedCommand("RemoveTrailingWhitespace", typeof(TextArea));
    }
}
