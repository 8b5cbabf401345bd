/*
 * Drives a settings dialog that lets the user choose the editor's font family, font size, tab
 * width, line-end marker and seven colours, with a live preview in an embedded AvalonEdit text
 * editor. Window_Loaded reads each value from the XmlIni file, fills the controls and applies the
 * values to the preview. The event handlers change the preview through the BeginUpdate/EndUpdate
 * pair, which clears the sample text and then restores it and re-runs the highlighting of the word
 * 強調. btnOK_Click writes the current choices back to the same file, and CustomColor holds one
 * colour row whose position in FColorList matches its Tag and the switch in UpdateControlColor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Search;

using melnolin.Wpf.Utility;
using melnolin.Wpf.Controls;

namespace AvalonEditTest
{
    /// <summary>
    /// Customize.xaml の相互作用ロジック
    /// </summary>
    public partial class Customize : Window
    {
        #region メンバ変数
        /// <summary>
        /// Sample text shown in the preview, set in Window_Loaded; EndUpdate puts it back after
        /// every preview change.
        /// </summary>
        string FText = String.Empty;
        /// <summary>
        /// Seven entries in fixed order 0 to 6 (background, foreground, caret, link, line number,
        /// non-printable, search marker); the index is shared with the button Tag, the ini keys and
        /// the switch in UpdateControlColor.
        /// </summary>
        List<CustomColor> FColorList;
        /// <summary>
        /// When set, the dialog opens 50 pixels right of and below this window instead of being
        /// centred on its owner.
        /// </summary>
        public Window OwnerWindow;

        melnolin.Wpf.TextEditor.SearchManager FSearchManager;
        /// <summary>
        /// Assigned from the SearchAll return value in Window_Loaded and cleared in Window_Closing;
        /// EndUpdate re-highlights only while it is non-null.
        /// </summary>
        SearchResultBackgroundRenderer FSearchRenderer;
        #endregion

        #region コンストラクタ
        public Customize()
        {
            InitializeComponent();
        }
        #endregion

        #region イベント処理

        #region Window_Loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region ウインドウ表示位置調整
            if (OwnerWindow != null)
            {
                this.Left = this.OwnerWindow.Left + 50;
                this.Top = this.OwnerWindow.Top + 50;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            #endregion

            #region 各種設定の取得
            XmlIni ini = new XmlIni("AvalonEditTest.xmlini");

            string family = ini.ReadValue("General", "FontFamily", "MS Gothic");
            FontFamily ff = new FontFamily(family);
            foreach (FontFamily font in Fonts.SystemFontFamilies)
            {
                cmbFontFamily.Items.Add(font.Source);
            }
            // A SortDescription with a null property name sorts the strings themselves, so the
            // indexes in the loop below refer to the sorted order.
            cmbFontFamily.Items.SortDescriptions.Add(new SortDescription(null, ListSortDirection.Ascending));
            // Matches by FontFamily equality rather than by string; if no installed font matches,
            // nothing is selected.
            for (int i = 0; i < cmbFontFamily.Items.Count; i++)
            {
                FontFamily ff2 = new FontFamily((string)cmbFontFamily.Items[i]);

                if (ff2.Equals(ff))
                {
                    cmbFontFamily.SelectedIndex = i;
                    break;
                }
            }

            for (int i = 10; i <= 20; i++)
            {
                cmbFontSize.Items.Add(i);
            }
            int fontSize = ini.ReadValue("General", "FontSize", 13);
            // Sizes 10 to 20 sit at indexes 0 to 10, so a stored size of 13 selects index 3.
            cmbFontSize.SelectedIndex = fontSize - 10;

            int TabSize = ini.ReadValue("General", "TabSize", 2);
            // Only 2 and 4 are matched; 8 and any other stored value check rdTab8.
            if (TabSize == 2) { rdTab2.IsChecked = true; }
            else if (TabSize == 4) { rdTab4.IsChecked = true; }
            else { rdTab8.IsChecked = true; }

            string newLine = ini.ReadValue("General", "NewLine", "↵");
            // The stored marker is compared case-insensitively with each radio button's Tag, and
            // anything unmatched checks rdNewLine3.
            if (String.Compare((string)rdNewLine1.Tag, newLine, true) == 0) { rdNewLine1.IsChecked = true; }
            else if (String.Compare((string)rdNewLine2.Tag, newLine, true) == 0) { rdNewLine2.IsChecked = true; }
            else { rdNewLine3.IsChecked = true; }

            SolidColorBrush brush = null;

            // Entries are added in the order that gives each one an index equal to its Tag
            // argument.
            FColorList = new List<CustomColor>();

            brush = ini.ReadValue("Brush", "Background", SystemColors.WindowBrush);
            FColorList.Add(new CustomColor("背景色", brush, 0));

            brush = ini.ReadValue("Brush", "Foreground", SystemColors.WindowTextBrush);
            FColorList.Add(new CustomColor("文字色", brush, 1));

            brush = ini.ReadValue("Brush", "Caret", SystemColors.WindowTextBrush);
            FColorList.Add(new CustomColor("キャレット", brush, 2));

            brush = ini.ReadValue("Brush", "HyperLink", Brushes.Blue);
            FColorList.Add(new CustomColor("メールアドレスおよび URI", brush, 3));

            brush = ini.ReadValue("Brush", "LineNumber", Brushes.Gray);
            FColorList.Add(new CustomColor("行番号", brush, 4));

            brush = ini.ReadValue("Brush", "NewLine", Brushes.DimGray);
            FColorList.Add(new CustomColor("改行文字、スペース、タブ", brush, 5));

            brush = ini.ReadValue("Brush", "Search", Brushes.Orange);
            FColorList.Add(new CustomColor("検索位置の強調表示", brush, 6));

            lstColor.ItemsSource = FColorList;

            // Applies the loaded colours to the preview using the same index-to-property mapping
            // as UpdateControlColor.
            textEditor.Background = FColorList[0].Brush;
            textEditor.Foreground = FColorList[1].Brush;
            textEditor.TextArea.Caret.CaretBrush = FColorList[2].Brush;
            textEditor.TextArea.TextView.LinkTextForegroundBrush = FColorList[3].Brush;
            textEditor.LineNumbersForeground = FColorList[4].Brush;
            textEditor.TextArea.TextView.NonPrintableCharacterBrush = FColorList[5].Brush;
            textEditor.Options.SearchMarkerBrush = FColorList[6].Brush;
            #endregion

            #region 色見本用テキストエディター初期化
            textEditor.Options.ShowEndOfLine = true;
            textEditor.Options.ShowSpaces = true;
            textEditor.Options.ShowTabs = true;
            textEditor.WordWrap = true;
            textEditor.ShowLineNumbers = true;
            textEditor.Encoding = Encoding.UTF8;
            textEditor.TextArea.TextView.Margin = new Thickness(4, 2, 0, 0); //左、上、右、下

            textEditor.Options.ConvertTabsToSpaces = true;
            // Reads TabSize from the ini again instead of reusing TabSize above; both calls use
            // the same key and default.
            textEditor.Options.IndentationSize = ini.ReadValue("General", "TabSize", 2);
            textEditor.Options.InheritWordWrapIndentation = false;
            textEditor.Options.CutCopyWholeLine = false;
            textEditor.Options.NewLine = newLine;

            // The text contains one example of each coloured part: an address for the link colour,
            // four leading spaces, two leading tabs, the word 強調 for the search marker, and
            // several line ends.
            FText = "これは色見本用テキストです。\r\n"
                  + "\r\n"
                  + "メールアドレス：sample.user@mail.example\r\n"
                  + "    スペースをあらわす文字の例で、左側に 4 つのスペースがあります。\r\n"
                  + "\t\tタブをあらわす文字の例で、左側に 2 つのタブがあります。タブのサイズもチェックしてください。\r\n"
                  + "検索位置を強調表示する例で、「強調」を強調しています。\r\n"
                  + "改行文字やその文字色および行番号の色も確認してください。";
            textEditor.Text = FText;
            
            //検索結果強調表示初期化
            FSearchManager = new melnolin.Wpf.TextEditor.SearchManager(textEditor, FSearchRenderer);

            //検索結果強調表示実行
            FSearchRenderer = FSearchManager.SearchAll(textEditor, "強調", true, false, SearchMode.Normal);
            #endregion
        }
        #endregion

        #region Window_Closing
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Hands the renderer back to the search manager, then nulls the field so a late
            // EndUpdate skips the search.
            FSearchManager.Close(textEditor, FSearchRenderer);
            FSearchRenderer = null;
        }
        #endregion

        #region btnOK_Click
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            XmlIni ini = new XmlIni("AvalonEditTest.xmlini");

            // Font family and size are stored as the combo boxes' text, and the size is read back
            // as an int in Window_Loaded.
            ini.WriteValue("General", "FontFamily", cmbFontFamily.Text);
            ini.WriteValue("General", "FontSize", cmbFontSize.Text);

            // Starts with rdNewLine2's Tag, which stays when neither button 1 nor button 3 is
            // checked.
            string newLine = (string)rdNewLine2.Tag;
            if (rdNewLine1.IsChecked == true) { newLine = (string)rdNewLine1.Tag; }
            else if (rdNewLine3.IsChecked == true) { newLine = (string)rdNewLine3.Tag; }
            ini.WriteValue("General", "NewLine", newLine);

            // Tab width 2 stays unless the 4 or 8 button is checked.
            int tabSize = 2;
            if (rdTab4.IsChecked == true) { tabSize = 4; }
            else if (rdTab8.IsChecked == true) { tabSize = 8; }
            ini.WriteValue("General", "TabSize", tabSize);

            ini.WriteValue("Brush", "Background", FColorList[0].Brush);
            ini.WriteValue("Brush", "Foreground", FColorList[1].Brush);
            ini.WriteValue("Brush", "Caret", FColorList[2].Brush);
            ini.WriteValue("Brush", "HyperLink", FColorList[3].Brush);
            ini.WriteValue("Brush", "LineNumber", FColorList[4].Brush);
            ini.WriteValue("Brush", "NewLine", FColorList[5].Brush);
            ini.WriteValue("Brush", "Search", FColorList[6].Brush);

            // Setting DialogResult closes a window shown with ShowDialog, and the caller gets
            // true.
            this.DialogResult = true;
        }
        #endregion

        #region btnCancel_Click
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion

        #region btnColor_Click
        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            if (bt != null)
            {
                // The button's Tag must hold a boxed int from 0 to 6, which is used as the index
                // into FColorList.
                int tag = (int)bt.Tag;

                ColorPicker dlg = new ColorPicker();
                dlg.OwnerWindow = this;
                if (dlg.ShowDialog() == true)
                {
                    SolidColorBrush brush = new SolidColorBrush(dlg.SelectedColor);
                    // Replaces the entry with a new CustomColor that keeps the old label and
                    // index.
                    FColorList[tag] = new CustomColor(FColorList[tag].Part, brush, tag);
                    // A List<T> sends no change notifications, so the source is cleared and set
                    // again to make lstColor rebuild its rows.
                    lstColor.ItemsSource = null;
                    lstColor.ItemsSource = FColorList;

                    UpdateControlColor(tag);
                }
            }
        }
        #endregion

        #region cmbFontFamily_SelectionChanged
        private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early while the combo box has no text, which can happen during selection
            // changes.
            if (String.IsNullOrEmpty(cmbFontFamily.Text)) { return; }

            BeginUpdate();

            textEditor.FontFamily = new FontFamily(cmbFontFamily.Text);

            EndUpdate();
        }
        #endregion

        #region cmbFontSize_SelectionChanged
        private void cmbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(cmbFontSize.Text)) { return; }

            BeginUpdate();

            // Converts the item text with the current culture; the items are whole numbers from 10
            // to 20.
            textEditor.FontSize = Convert.ToDouble(cmbFontSize.Text);

            EndUpdate();
        }
        #endregion

        #region rdNewLine_Checked
        private void rdNewLine_Checked(object sender, RoutedEventArgs e)
        {
            BeginUpdate();

            // Each radio button maps to a fixed marker string: button 1 to ¶, button 2 to ↵, and
            // any other to ↓.
            if (rdNewLine1.IsChecked == true)
            {
                textEditor.Options.NewLine = "¶";
            }
            else if (rdNewLine2.IsChecked == true)
            {
                textEditor.Options.NewLine = "↵";
            }
            else
            {
                textEditor.Options.NewLine = "↓";
            }

            EndUpdate();
        }
        #endregion

        #region rdTabSize_Checked
        private void rdTabSize_Checked(object sender, RoutedEventArgs e)
        {
            BeginUpdate();

            // Button 2 gives 2, button 4 gives 4, and any other button gives 8, the same widths
            // btnOK_Click saves.
            if (rdTab2.IsChecked == true)
            {
                textEditor.Options.IndentationSize = 2;
            }
            else if (rdTab4.IsChecked == true)
            {
                textEditor.Options.IndentationSize = 4;
            }
            else
            {
                textEditor.Options.IndentationSize = 8;
            }

            EndUpdate();
        }
        #endregion

        #endregion

        #region ユーザメソッド

        #region BeginUpdate
        /// <summary>
        /// Clears the preview text before a display setting changes; every caller pairs it with
        /// EndUpdate.
        /// </summary>
        void BeginUpdate()
        {
            if (textEditor.Document == null) { return; }

            // Emptying the document before the change and refilling it in EndUpdate makes the
            // preview build its text again with the new setting.
            textEditor.Document.Text = String.Empty;
        }
        #endregion

        #region EndUpdate
        void EndUpdate()
        {
            if (textEditor.Document == null) { return; }

            // Restores the sample text, which is still empty if this runs before Window_Loaded
            // sets FText.
            textEditor.Document.Text = FText;

            // Searches again only after Window_Loaded has stored a renderer and before
            // Window_Closing clears it.
            if (FSearchRenderer != null)
            {
                FSearchManager.SearchAll(textEditor, "強調");
            }
        }
        #endregion

        #region UpdateControlColor
        /// <summary>
        /// Tags 0 to 6 each set one preview property; any other value changes nothing, but the text
        /// is still cleared and restored.
        /// </summary>
        void UpdateControlColor(int tag)
        {
            BeginUpdate();

            SolidColorBrush brush = FColorList[tag].Brush;
            switch (tag)
            {
                case 0:
                    textEditor.Background = brush;
                    break;
                case 1:
                    textEditor.Foreground = brush;
                    break;
                case 2:
                    textEditor.TextArea.Caret.CaretBrush = brush;
                    break;
                case 3:
                    textEditor.TextArea.TextView.LinkTextForegroundBrush = brush;
                    break;
                case 4:
                    textEditor.LineNumbersForeground = brush;
                    break;
                case 5:
                    textEditor.TextArea.TextView.NonPrintableCharacterBrush = brush;
                    break;
                case 6:
                    textEditor.Options.SearchMarkerBrush = brush;
                    break;
            }

            EndUpdate();
        }
        #endregion

        #endregion
    }

    #region internal class CustomColor
    /// <summary>
    /// One row of the colour list, holding the display label, the chosen brush and its index, which
    /// is the same number as its position in FColorList.
    /// </summary>
    internal class CustomColor
    {
        public string Part { get; set; }
        public SolidColorBrush Brush { get; set; }
        public int Tag { get; set; }

        public CustomColor(string part, SolidColorBrush brush, int tag)
        {
            this.Part = part;
            this.Brush = brush;
            this.Tag = tag;
        }
    }
    #endregion
}
