/*
 * Holds one XSHD Color entry as a grid row: its name, text and background brushes, the editor
 * colors, font style and weight, example text and the shared highlighting definition. Setting
 * Background or Foreground also stores a name for the color, taken from the matching Colors
 * property or else from the color's hex text. These names are what gets written back to the file.
 * Setting ExampleText builds a fresh AvalonEdit TextDocument, the only value kept as a dependency
 * property. Edits are made on a Clone, and the clone is put back into the collection because the
 * plain properties raise no change notification.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;

namespace melnolin.Wpf.TextEditor
{
    class XshdData : DependencyObject
    {
        string FName;
        SolidColorBrush FEditorBackground;
        SolidColorBrush FEditorForeground;
        SolidColorBrush FBackground;
        SolidColorBrush FForeground;
        string FForegroundName;
        string FBackgroundName;
        /// <summary>
        /// Style and weight start at Normal, which is what a Color element without those attributes
        /// means.
        /// </summary>
        FontStyle FStyle = FontStyles.Normal;
        FontWeight FWeight = FontWeights.Normal;
        int FTag;
        string FExampleText;
        IHighlightingDefinition FHighlightingDefinition;

        public string Name
        {
            set { FName = value; }
            get { return FName; }
        }

        public SolidColorBrush EditorBackground
        {
            set { FEditorBackground = value; }
            get { return FEditorBackground; }
        }

        public SolidColorBrush EditorForeground
        {
            set { FEditorForeground = value; }
            get { return FEditorForeground; }
        }

        public SolidColorBrush Background
        {
            // Keeps BackgroundName in step with the brush; a null brush stores the name Window.
            set { FBackground = value; SetBackgroundName(value); }
            get { return FBackground; }
        }

        public SolidColorBrush Foreground
        {
            // Keeps ForegroundName in step with the brush; a null brush stores ControlTextColor.
            set { FForeground = value; SetForegroundName(value); }
            get { return FForeground; }
        }

        public string ForegroundName
        {
            set { FForegroundName = value; }
            get { return FForegroundName; }
        }

        public string BackgroundName
        {
            set { FBackgroundName = value; }
            get { return FBackgroundName; }
        }

        public System.Windows.FontStyle FontStyle
        {
            set { FStyle = value; }
            get { return FStyle; }
        }

        public System.Windows.FontWeight FontWeight
        {
            set { FWeight = value; }
            get { return FWeight; }
        }

        public int Tag
        {
            set { FTag = value; }
            get { return FTag; }
        }

        public string ExampleText
        {
            set { FExampleText = value; SetTextDocumentProperty(value); }
            get { return FExampleText; }
        }

        public IHighlightingDefinition HighlightingDefinition
        {
            set { FHighlightingDefinition = value; }
            get { return FHighlightingDefinition; }
        }

        /// <summary>
        /// Registered with no change callback. As a dependency property it lets bindings observe
        /// TextDocument changes, unlike the other properties.
        /// </summary>
        public static readonly DependencyProperty TextDocumentProperty
            = DependencyProperty.Register("TextDocument", typeof(TextDocument), typeof(XshdData),
                                            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public TextDocument TextDocument
        {
            get { return (TextDocument)GetValue(TextDocumentProperty); }
            set { this.SetValue(TextDocumentProperty, value); }
        }

        public XshdData() { }

        /// <summary>  
        /// データオブジェクトの複製を作成する
        /// </summary>  
        public XshdData Clone()
        {
            XshdData data = new XshdData();   
            data.Name = FName;                                  
            data.EditorBackground = FEditorBackground;
            data.EditorForeground = FEditorForeground;
            // Setting the brushes recomputes their names, and the next two lines then copy the
            // stored names over them. The clone therefore keeps the source's names even if they
            // were set directly.
            data.Background = FBackground;            
            data.Foreground = FForeground;
            data.ForegroundName = FForegroundName;
            data.BackgroundName = FBackgroundName;
            // ExampleText creates a new TextDocument, which the next line replaces with the
            // source's document, so both objects share one document instance.
            data.ExampleText = ExampleText;
            data.TextDocument = TextDocument;
            data.FontStyle = FStyle;
            data.FontWeight = FWeight;
            data.Tag = FTag;
            data.HighlightingDefinition = FHighlightingDefinition;
            return data;
        }

        /// <summary>  
        /// 文字列に変換して返す
        /// </summary>  
        public override string ToString()
        {
            // Returns the foreground's color name, for example Red or a hex string.
            return FForegroundName;
        }

        /// <summary>  
        /// TextDocumentプロパティに値を設定する
        /// </summary>  
        /// <param name="text">設定する文字列</param>  
        private void SetTextDocumentProperty(string text)
        {
            TextDocument = new TextDocument(text);
        }

        /// <summary>  
        /// 文字色プロパティに値を設定する
        /// </summary>  
        /// <param name="brush">設定値となるオブジェクト</param>  
        private void SetForegroundName(SolidColorBrush brush)
        {
            if (brush != null)
            {                
                FForegroundName = GetKnownColorName(brush.Color);                
            }
            else
            {
                FForegroundName = "ControlTextColor";
            }
        }

        /// <summary>  
        /// 背景色プロパティに値を設定する
        /// </summary>  
        /// <param name="brush">設定値となるオブジェクト</param>  
        private void SetBackgroundName(SolidColorBrush brush)
        {
            if (brush != null)
            {
                FBackgroundName = GetKnownColorName(brush.Color);
            }
            else
            {
                FBackgroundName = "Window";
            }
        }

        /// <summary>  
        /// 色の名称を取得する
        /// </summary>  
        /// <param name="color">色情報</param>
        private string GetKnownColorName(Color color)
        {
            Type colorType = typeof(Colors);
            BindingFlags flags = (BindingFlags.Static | BindingFlags.Public);
            // Every public static property of Colors is a predefined color, and they are compared
            // one by one.
            System.Reflection.PropertyInfo[] colors = colorType.GetProperties(flags);
            int knownColor = -1;
            // Fallback when no predefined color matches: Color.ToString gives #AARRGGBB, for
            // example #FF123456.
            string name = color.ToString();

            for (int i = 0; i < colors.Length; i++)
            {
                Color cl = (Color)colors[i].GetValue(null, null);
                // The first property with an equal color wins. Aqua and Cyan share a value, so
                // that color comes back under whichever name reflection lists first. Transparent
                // matches Colors.Transparent, the name SaveDocumentToFile compares against.
                if (cl == color)
                {
                    knownColor = i;
                    break;
                }
            }

            if (knownColor != -1)
            {
                name = colors[knownColor].Name;
            }

            return name;
        }
    }
}
