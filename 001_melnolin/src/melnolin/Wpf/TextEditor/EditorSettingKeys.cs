/*
 * Names the options file together with the section and key names under which the editor stores its
 * settings.
 */
using System.Windows;
using System.Windows.Media;

namespace melnolin.Wpf.TextEditor
{
    public class EditorSettingKeys
    {
        public const string INI_FILE = "AvalonEditTest.xmlini";
        
		/// <summary>
		/// Section names group the stored values, and the search, replace and simple-search
		/// sections hold the strings entered in those fields.
		/// </summary>
		public const string GENERAL_SEC = "General";
		public const string SEARCH_SEC = "SearchString";
        public const string REPLACE_SEC = "ReplaceString";
        public const string SIMPLE_SEARCH_SEC = "SimpleSearchString";
        public const string BRUSH_SEC = "Brush";

        public const string MAIN_FORM_POS_KEY = "MainFormPosition";

        /// <summary>
        /// Keys for the brush colours, each paired with the editor element it paints.
        /// </summary>
        public const string BACKGROUND_KEY = "Background";
        public const string FOREGROUND_KEY = "Foreground";
        public const string CARET_KEY = "Caret";
        public const string HYPERLINK_KEY = "HyperLink";
        public const string NONPRINTABLE_KEY = "NonPrintable";
        public const string LINENUMBER_KEY = "LineNumber";
        public const string SEARCH_KEY = "Search";

		/// <summary>
		/// Keys for layout and text-format options.
		/// </summary>
		public const string FUNCTION_BAR_KEY = "FunctionBar";
		public const string FONTFAMILY_KEY = "FontFamily";
		public const string FONTSIZE_KEY = "FontSize";
		public const string TABSIZE_KEY = "TabSize";
		public const string NEWLINE_KEY = "NewLine";
    }
}
