/*
 * Runs a text editor window built on an AvalonEdit control, handling settings, file commands,
 * search and display options. It restores and saves window placement, function-bar visibility,
 * search history and editor appearance through XmlIni objects opened on one settings file. Menu
 * items, toolbar buttons and function keys all end in handlers that dispatch on the sender's Name.
 * Window_Loaded must run first because it creates FTxtDefinition, FSearchList and FSearchManager,
 * which many handlers then use without null checks. Search highlighting is held in
 * FSearchRenderer, which several paths close through FSearchManager.Close and reset to null. The
 * Open and Show menu paths switch the syntax definition, indentation strategy and folding, and
 * share FCurrentDefinition and FFoldingManager.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using melnolin.Wpf;
using melnolin.Wpf.Utility;
using melnolin.Wpf.TextEditor;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Search;
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TextSearch = melnolin.Wpf.TextEditor.TextSearch;

namespace AvalonEditTest
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Used as the document name after startup and after New, so a plain save before any Open,
        /// drop or Save As writes to this relative name, which resolves against the process's
        /// current directory.
        /// </summary>
        private const string DEFAULT_FILENAME = "無題.txt";
        /// <summary>
        /// Every settings read and write in this window goes through an XmlIni created on this one
        /// name, covering the General, Brush and SimpleSearchString sections.
        /// </summary>
        private const string DEFAULT_INI_FILE = "AvalonEditTest.xmlini";

        #region フィールド

        /// <summary>
        /// Holds the full path after Open, Save As or a drop; the status bar may show a shortened
        /// form, but both save paths use this value.
        /// </summary>
        private string FCurrentFileName = DEFAULT_FILENAME;         // 編集しているファイル名
        /// <summary>
        /// Created lazily by the folding block at the end of mnuShow_Click and set to null each
        /// time it is uninstalled, so within this file null means no folding margin is installed.
        /// </summary>
        private FoldingManager FFoldingManager = null;
        /// <summary>
        /// Set by the Show menu's folding items; null means no folding, and opening a .txt file
        /// clears it together with the manager.
        /// </summary>
        private AbstractFoldingStrategy FFoldingStrategy = null;
        /// <summary>
        /// Non-null only after a definition is picked by extension on Open or by name from the Show
        /// menu; HTML export is refused while it is null, even though FTxtDefinition may be
        /// highlighting the text.
        /// </summary>
        private IHighlightingDefinition FCurrentDefinition = null;  // 現在使用しているシンタックス定義
        /// <summary>
        /// Looked up once in Window_Loaded and reused by New, by Open of a .txt file and by the
        /// Show &gt; Text item.
        /// </summary>
        private IHighlightingDefinition FTxtDefinition = null;      // テキストファイル用のシンタックス定義
        private HistoryList FSearchList = null;                     // 検索文字列の履歴リスト
        private SearchManager FSearchManager = null;                // 検索オブジェクト
        /// <summary>
        /// Holds the renderer returned by the most recent SearchAll call; Escape, the combo box and
        /// the replace paths close it and reset it to null.
        /// </summary>
        private SearchResultBackgroundRenderer FSearchRenderer = null;  // 検索の結果表示オブジェクト

        #endregion

        #region プロパティ

        /// <summary>
        /// Reads and writes the same field the handlers use, so it is null until Window_Loaded
        /// runs, and assigning it replaces the instance every search handler here calls.
        /// </summary>
        public SearchManager SearchManager
        {
            get { return FSearchManager; }
            set { FSearchManager = value; }
        }

        /// <summary>
        /// Exposes FSearchRenderer directly; because handlers reassign the field after each search
        /// or Escape, a value read earlier can stop being the one in use.
        /// </summary>
        public SearchResultBackgroundRenderer SearchRenderer
        {
            get { return FSearchRenderer; }
            set { FSearchRenderer = value; }
        }

        #endregion

        /// <summary>
        /// Only the XAML elements exist after construction; all other setup waits for
        /// Window_Loaded, so fields such as FSearchManager are still null here.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        #region メインウィンドウのイベント

        // ロード完了時に発生
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            XmlIni ini = new XmlIni(DEFAULT_INI_FILE);
            // Restores the placement stored under General/MainFormPosition, the same section and
            // key Window_Closing writes on exit.
            ini.SetFormPositionAndSize(this, "General", "MainFormPosition", 100, 100, 600, 400);
            // ファンクションバーの表示制御
            mnuShowFunctionBar.IsChecked = ini.ReadValue("General", "FunctionBar", true);
            // The check state read from settings decides the bar's visibility; the Show menu
            // toggle later sets both together and Window_Closing saves IsChecked, so the two must
            // stay in agreement.
            if (mnuShowFunctionBar.IsChecked)
                borderFunction.Visibility = Visibility.Visible;
            else
                borderFunction.Visibility = Visibility.Collapsed;
            // 検索文字のコンボボックスの初期化
            SetupSearchComboBox();
            // コントロールの初期化
            InitializeControl();
            // エディタの初期設定
            textEditor.WordWrap = true;
            textEditor.ShowLineNumbers = false;
            textEditor.Encoding = Encoding.UTF8;
            // Subscribed in code, so every caret move refreshes statusLabel2 through
            // Caret_PositionChanged.
            textEditor.TextArea.Caret.PositionChanged += Caret_PositionChanged;
            textEditor.TextArea.SelectionCornerRadius = 0;
            textEditor.TextArea.TextView.Margin = new Thickness(4, 2, 0, 0);
            // With ConvertTabsToSpaces on, the Tab key inserts spaces, their count coming from the
            // IndentationSize that InitializeControl reads from the TabSize setting.
            textEditor.Options.ConvertTabsToSpaces = true;
            textEditor.Options.InheritWordWrapIndentation = false;
            textEditor.Options.CutCopyWholeLine = false;
            textEditor.Options.ShowEndOfLine = true;
            textEditor.Options.MarkerCornerRadius = 0;
            // シンタックス定義を登録
            FTxtDefinition = HighlightingManager.Instance.GetDefinitionByExtension(".txt");
            // The .txt definition becomes the starting highlighting while FCurrentDefinition stays
            // null, so HTML export is refused until another definition is chosen; the search
            // manager built next receives FSearchRenderer while it is still null.
            textEditor.SyntaxHighlighting = FTxtDefinition;
            // 検索オブジェクトを作成
            FSearchManager = new SearchManager(textEditor, FSearchRenderer);
            // ステータスバーを初期化
            statusLabel1.Text = FCurrentFileName;
            // Shows the encoding's WebName, which for UTF-8 is "utf-8".
            statusLabel3.Text = textEditor.Encoding.WebName;
            // IME 状態の監視
            InputMethod.Current.StateChanged += new InputMethodStateChangedEventHandler(inputMethod_StateChanged);
            // サンプルテキスト
            textEditor.Text = "メニュの [ファイル]-[開く] を使って、サンプルテキストの Sample.txt を選択してください。";
        }

        /// <summary>
        /// Mirrors the current IME state name into statusLabel4 on each reported change; attached
        /// in Window_Loaded and detached in Window_Closing.
        /// </summary>
        private void inputMethod_StateChanged(object sender, InputMethodStateChangedEventArgs e)
        {
            statusLabel4.Text = InputMethod.Current.ImeState.ToString();
        }

        // ウィンドウが閉じる時に実行
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            XmlIni ini = new XmlIni(DEFAULT_INI_FILE);
            ini.WriteFormPositionAndSize(this, "General", "MainFormPosition");
            // Stores the check state that Window_Loaded reads back from General/FunctionBar on the
            // next start.
            ini.WriteValue("General", "FunctionBar", mnuShowFunctionBar.IsChecked);
            // 検索のハイライト表示のキャンセル
            if (FSearchRenderer != null)
                FSearchManager.Close(textEditor, FSearchRenderer);
            // 検索文字履歴を保存
            WriteSearchComboBox();
            // IME 状態の監視終了
            InputMethod.Current.StateChanged -= new InputMethodStateChangedEventHandler(inputMethod_StateChanged);
        }

        // プレビューキーダウンイベント：ショートカットキーのキー処理
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels before the editor sees the key, so setting e.Handled stops
            // the editor's own handling of that key; cases that leave it false let the key
            // continue to the editor.
            switch (e.Key)
            {
                // ESC キー：
                case Key.Escape:
                    // Highlighting is cleared only while a renderer exists, and the field is then
                    // nulled so a second Escape does nothing.
                    if (FSearchRenderer != null)
                    {
                        FSearchManager.Close(textEditor, FSearchRenderer);
                        FSearchRenderer = null;
                    }
                    break;

                // Home キー：
                case Key.Home:
                    // Only plain Home with word wrap on is taken over and sent to
                    // TextEditorUtility; Shift+Home, Ctrl+Home and any Home with wrapping off keep
                    // AvalonEdit's default behaviour.
                    if (Keyboard.Modifiers == ModifierKeys.None && textEditor.WordWrap)
                    {
                        TextEditorUtility.MoveCaretToStartOfLine(textEditor);
                        e.Handled = true;
                    }
                    break;

                // End キー：
                case Key.End:
                    // Same rule as Home: only unmodified End under word wrap is redirected and
                    // marked handled.
                    if (Keyboard.Modifiers == ModifierKeys.None && textEditor.WordWrap)
                    {
                        TextEditorUtility.MoveCaretToEndOfLine(textEditor);
                        e.Handled = true;
                    }
                    break;

                // システムキー：メニュの [F10] キー
                case Key.System:
                    // WPF reports F10 as Key.System with the real key in SystemKey, so a Key.F10
                    // case would never match; marking it handled keeps the key from going further
                    // after the cut is run.
                    if (e.SystemKey == Key.F10)
                    {
                        funcButton_Click(btnF10, null);
                        e.Handled = true;
                    }
                    break;

                // F1 キー：先頭に移動
                case Key.F1:
                    // Function keys forward to the matching button handler with the button as
                    // sender, so keyboard and mouse share one switch; these cases leave e.Handled
                    // false.
                    funcButton_Click(btnF1, null);
                    break;

                // F2 キー：末尾に移動
                case Key.F2:
                    funcButton_Click(btnF2, null);
                    break;

                // F3 キー：次を検索
                case Key.F3:
                    funcButton_Click(btnF3, null);
                    break;

                case Key.F4:
                    // btnF4 through btnF8 have no case in funcButton_Click, so forwarding them
                    // only returns focus to the editor.
                    funcButton_Click(btnF4, null);
                    break;

                case Key.F5:
                    funcButton_Click(btnF5, null);
                    break;

                case Key.F6:
                    funcButton_Click(btnF6, null);
                    break;

                case Key.F7:
                    funcButton_Click(btnF7, null);
                    break;

                case Key.F8:
                    funcButton_Click(btnF8, null);
                    break;

                // F9 キー：コピー
                case Key.F9:
                    funcButton_Click(btnF9, null);
                    break;

                // F11 キー：貼り付け
                case Key.F11:
                    funcButton_Click(btnF11, null);
                    break;

                // F12 キー：全て選択
                case Key.F12:
                    funcButton_Click(btnF12, null);
                    break;

                // A キー：全て選択
                case Key.A:
                    // Only Control alone matches, so Ctrl+Shift+A does not; the event is not
                    // marked handled and still reaches the editor after the select-all.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                        funcButton_Click(btnF12, null);
                    break;
            }
        }
        #endregion
        #region ドロップダウンメニュイベント

        // ファイルメニュをクリック
        private void mnuFile_Click(object sender, RoutedEventArgs e)
        {
            // Menu items and toolbar buttons share this handler, so cases are keyed by element
            // Name; any other sender yields an empty string and matches no case.
            string itemName = GetSelectedItemName(sender);
            switch (itemName)
            {
                // 新規作成
                case "mnuFileNew":
                    // New puts name, text, highlighting, encoding and word wrap back to their
                    // load-time values, and FCurrentDefinition returns to null so HTML export is
                    // refused again.
                    FCurrentFileName = DEFAULT_FILENAME;
                    statusLabel1.Text = FCurrentFileName;
                    textEditor.Text = string.Empty;
                    textEditor.SyntaxHighlighting = FTxtDefinition;
                    FCurrentDefinition = null;
                    textEditor.Encoding = Encoding.UTF8;
                    textEditor.WordWrap = true;
                    statusLabel3.Text = textEditor.Encoding.WebName;
                    break;

                // 開く
                case "mnuFileOpen":
                case "btnFileOpen":
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "テキスト (*.txt)|*.txt|C# コード(*.cs)|*.cs|HTML ファイル(*.htm)|*.htm|XML ファイル(*.xml)|*.xml|すべてのファイル(*.*)|*.*";
                    // The dialog itself rejects names of files that do not exist, so Load receives
                    // a path that existed when the dialog closed.
                    dlg.CheckFileExists = true;
                    dlg.InitialDirectory = TextEditorUtility.GetExecutableFolder();
                    if (dlg.ShowDialog() == true)
                    {
                        FCurrentFileName = dlg.FileName;
                        // Load replaces the whole document and sets textEditor.Encoding from the
                        // file, which is why statusLabel3 is refreshed at the end of this branch.
                        textEditor.Load(FCurrentFileName);
                        // The displayed name is derived from the full path using the status bar
                        // item's current width and the window's font, while FCurrentFileName keeps
                        // the full path for saving.
                        string filename = TextEditorUtility.GetEllipsisFileName(statusBarItem1.ActualWidth, FCurrentFileName, this.FontSize, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 0);
                        statusLabel1.Text = filename;
                        // 拡張子によって編集エリアのシンタックス定義を変更
                        if (Path.GetExtension(FCurrentFileName) != ".txt")
                        {
                            // The != test is case-sensitive, so a path ending in ".TXT" takes this
                            // branch and looks a definition up by extension instead of using
                            // FTxtDefinition; if the lookup gives null, SyntaxHighlighting becomes
                            // null and the switch below picks the default strategy.
                            FCurrentDefinition = HighlightingManager.Instance.GetDefinitionByExtension(Path.GetExtension(FCurrentFileName));
                            textEditor.SyntaxHighlighting = FCurrentDefinition;
                        }
                        else    // 拡張子が txt なら TextFile を選択
                        {
                            textEditor.SyntaxHighlighting = FTxtDefinition;
                            FCurrentDefinition = null;
                            // 左マージンの折り畳み機能をキャンセル
                            if (FFoldingStrategy != null && FFoldingManager != null)
                            {
                                // Folding is removed only on this .txt path; opening another type
                                // keeps any installed manager and strategy, and their foldings are
                                // not recomputed here.
                                FoldingManager.Uninstall(FFoldingManager);
                                FFoldingManager = null;
                                FFoldingStrategy = null;
                            }
                        }
                        // Enter キーを押した時のインデントの動作をシンタックス定義名によって変える
                        switch (textEditor.SyntaxHighlighting != null ? textEditor.SyntaxHighlighting.Name : null)
                        {
                            // A null definition is turned into a null name before the switch and
                            // falls to default; only the C-style names listed get
                            // CSharpIndentationStrategy, which is built from the editor's options.
                            case "XML":
                                textEditor.TextArea.IndentationStrategy = new ICSharpCode.AvalonEdit.Indentation.DefaultIndentationStrategy();
                                break;

                            case "C#":  case "C++":  case "PHP":  case "Java":
                                textEditor.TextArea.IndentationStrategy = new ICSharpCode.AvalonEdit.Indentation.CSharp.CSharpIndentationStrategy(textEditor.Options);
                                break;

                            default:
                                textEditor.TextArea.IndentationStrategy = new ICSharpCode.AvalonEdit.Indentation.DefaultIndentationStrategy();
                                break;
                        }
                        // 先頭行を表示
                        TextEditorUtility.MoveToDocumentStart(textEditor);
                        statusLabel3.Text = textEditor.Encoding.WebName;
                    }
                    break;

                // 上書き保存
                case "mnuFileSave":
                case "btnFileSave":
                    // Overwrites FCurrentFileName without a dialog, in the editor's current
                    // Encoding; after New this is DEFAULT_FILENAME in the current directory.
                    textEditor.Save(FCurrentFileName);
                    break;

                // 名前を付けて保存
                case "mnuFileSaveAs":
                    SaveFileDialog saveDlg = new SaveFileDialog();
                    saveDlg.Filter = "テキスト (*.txt)|*.txt|C# コード(*.cs)|*.cs|HTML ファイル(*.htm)|*.htm|すべてのファイル(*.*)|*.*";
                    saveDlg.DefaultExt = ".txt";
                    // The dialog is seeded with the current file name only, and InitialDirectory
                    // comes from GetExecutableFolder rather than from the folder of
                    // FCurrentFileName.
                    saveDlg.FileName = Path.GetFileName(FCurrentFileName);
                    saveDlg.InitialDirectory = TextEditorUtility.GetExecutableFolder();
                    // Cancelling leaves FCurrentFileName unchanged and skips the save; on OK the
                    // new name also becomes the target of later plain saves.
                    if (saveDlg.ShowDialog() == true)
                        FCurrentFileName = saveDlg.FileName;
                    else
                        break;
                    textEditor.Save(FCurrentFileName);
                    break;

                // HTML に変換して保存
                case "mnuFileSaveHtml":
                    // FCurrentDefinition, not the editor's SyntaxHighlighting, decides whether
                    // export runs: after New, a .txt Open or Show > Text it is null and only the
                    // message is shown.
                    if (FCurrentDefinition == null)
                    {
                        MessageBox.Show("ハイライト表示が無効です。");
                        break;
                    }
                    SaveFileDialog dlgSaveHtml = new SaveFileDialog();
                    dlgSaveHtml.FileName = Path.GetFileNameWithoutExtension(FCurrentFileName) + ".htm";
                    dlgSaveHtml.DefaultExt = ".htm";
                    if (dlgSaveHtml.ShowDialog() == true)
                    {
                        string fileName = dlgSaveHtml.FileName;
                        // The HTML comes from TextEditorUtility using FCurrentDefinition and is
                        // written with one WriteLine, so the file ends with an extra line
                        // terminator; this StreamWriter constructor writes UTF-8.
                        string html = TextEditorUtility.GetHtmlDocument(textEditor, FCurrentDefinition);
                        StreamWriter w = new StreamWriter(fileName);
                        w.WriteLine(html);
                        w.Close();
                    }
                    break;

                // FlowDocument を保存
                case "mnuFileSaveFlow":
                    // The FlowDocument and its full content range are built before the dialog
                    // opens, so the work happens even when the user cancels.
                    FlowDocument document = TextEditorUtility.GetFlowDocument(textEditor);
                    TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
                    SaveFileDialog dlgSave = new SaveFileDialog();
                    dlgSave.FileName = Path.GetFileNameWithoutExtension(FCurrentFileName) + ".flowpackage";
                    dlgSave.DefaultExt = ".flowpackage";
                    if (dlgSave.ShowDialog() == true)
                    {
                        string fileName = dlgSave.FileName;
                        Stream fs = null;
                        try
                        {
                            fs = File.Create(fileName);
                            // XamlPackage writes a package container, unlike the plain XAML text
                            // of the next case; errors from creating or writing the file are shown
                            // in a message box, and the finally block closes the stream either
                            // way.
                            range.Save(fs, DataFormats.XamlPackage);   // 拡張子 .flowpackage
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        finally
                        {
                            if (fs != null)
                                fs.Close();
                        }
                    }
                    break;

                // FlowDocument を保存 XAML
                case "mnuFileSaveFlowXaml":
                    FlowDocument documentXaml = TextEditorUtility.GetFlowDocument(textEditor);
                    TextRange rangeXaml = new TextRange(documentXaml.ContentStart, documentXaml.ContentEnd);
                    SaveFileDialog dlgSaveXaml = new SaveFileDialog();
                    dlgSaveXaml.FileName = Path.GetFileNameWithoutExtension(FCurrentFileName) + ".xaml";
                    dlgSaveXaml.DefaultExt = ".xaml";
                    if (dlgSaveXaml.ShowDialog() == true)
                    {
                        string fileName = dlgSaveXaml.FileName;
                        Stream fs = null;
                        try
                        {
                            fs = File.Create(fileName);
                            // DataFormats.Xaml saves the same whole-document range as XAML markup,
                            // with the same error and close handling as the package case.
                            rangeXaml.Save(fs, DataFormats.Xaml);       // 拡張子 .xaml
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        finally
                        {
                            if (fs != null)
                                fs.Close();
                        }
                    }
                    break;

                // 印刷
                case "mnuFilePrint":
                    MessageBox.Show("実装はありません。");
                    break;

                // 終了
                case "mnuFileQuit":
                    // Close raises Window_Closing, which saves placement, the function-bar state
                    // and the search history.
                    this.Close();
                    break;
            }
        }

        // 編集メニュをクリック
        private void mnuEdit_Click(object sender, RoutedEventArgs e)
        {
            // Each edit item hands the editor to a TextEditorUtility method; ascending sort uses
            // the one-argument call and descending passes false.
            string itemName = GetSelectedItemName(sender);
            switch (itemName)
            {
                // 行頭の空白を削除
                case "mnuEditDeleteLeadingWhitespace":
                    TextEditorUtility.DeleteLeadingWhitespace(textEditor);
                    break;

                // 行末の空白を削除
                case "mnuEditDeleteTrailingWhitespace":
                    TextEditorUtility.DeleteTrailingWhitespace(textEditor);
                    break;

                // 選択テキストを昇順に並べ替え
                case "mnuEditSortAscend":
                    TextEditorUtility.SortSelectedSection(textEditor);
                    break;

                // 選択テキストを降順に並べ替え
                case "mnuEditSortDescend":
                    TextEditorUtility.SortSelectedSection(textEditor, false);
                    break;

                // 空行を削除
                case "mnuEditDeleteEmptyLine":
                    TextEditorUtility.DeleteEmptyLine(textEditor);
                    break;

                // 行の重複を削除
                case "mnuEditUniqueLine":
                    TextEditorUtility.UniqueLine(textEditor);
                    break;

                // 単語の間の空白を整える
                case "mnuEditWordSpace":
                    TextEditorUtility.InsertWordSpace(textEditor);
                    break;

                // インデント (カーソルのある行、もしくは選択範囲の複数の行に対してインデント処理)
                case "mnuEditIndent":
                    TextEditorUtility.IndentSelectedSection(textEditor);
                    break;

                // インデント解除 (カーソルのある行、もしくは選択範囲の複数の行に対してインデント処理)
                case "mnuEditRemoveIndent":
                    TextEditorUtility.UnindentSelectedSection(textEditor);
                    break;

                // 画像の描画
                case "mnuEditInsertImage":
                    // Each click adds another ImageElementGenerator built from the process's
                    // current directory at that moment; nothing in this file removes them.
                    textEditor.TextArea.TextView.ElementGenerators.Add(new ImageElementGenerator(Directory.GetCurrentDirectory()));
                    break;
            }
        }

        // [編集]-[AvalonEdit のコマンド] メニュをクリック
        private void mnuEditCommand_Click(object sender, RoutedEventArgs e)
        {
            // These items execute AvalonEdit's built-in routed commands with the TextArea as the
            // command target, so each acts on the selection or caret line as that command defines.
            string itemName = GetSelectedItemName(sender);
            switch (itemName)
            {
                // 行頭のスペースをタブに変換
                case "mnuEditLeadingSpacesToTabs":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.ConvertLeadingSpacesToTabs.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditLeadingTabsToSpaces":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.ConvertLeadingTabsToSpaces.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditSpacesToTabs":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.ConvertSpacesToTabs.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditTabsToSpaces":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.ConvertTabsToSpaces.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditToLowercase":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.ConvertToLowercase.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditToTitlecase":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.ConvertToTitleCase.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditToUppercase":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.ConvertToUppercase.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditDeleteLine":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.DeleteLine.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditIndentSelection":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.IndentSelection.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditInvertCase":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.InvertCase.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditRemoveLeadingSpaces":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.RemoveLeadingWhitespace.Execute(null, textEditor.TextArea);
                    break;

                case "mnuEditRemoveTrailingSpaces":
                    ICSharpCode.AvalonEdit.AvalonEditCommands.RemoveTrailingWhitespace.Execute(null, textEditor.TextArea);
                    break;
            }
        }

        // 検索メニュをクリック
        private void mnuSearch_Click(object sender, RoutedEventArgs e)
        {
            // Search menu items and toolbar buttons share this switch; F3 and Shift+F3 reach the
            // Next and Previous cases through funcButton_Click.
            string itemName = GetSelectedItemName(sender);
            switch (itemName)
            {
                //検索ダイアログの表示
                case "mnuSearch":
                case "btnSearch":
                    // Existing highlighting is closed before the dialog opens, so a new search
                    // never draws over old results.
                    if (FSearchRenderer != null)
                        FSearchManager.Close(textEditor, FSearchRenderer);
                    TextSearch dlg = new TextSearch(this, textEditor);
                    // The dialog starts with the word around the caret, taken from the full
                    // document text and the caret's character offset.
                    dlg.SearchString = TextEditorUtility.GetWordFromCaretPosition(textEditor.Document.Text, textEditor.TextArea.Caret.Offset);
                    // Only a confirmed dialog searches; its case, whole-word and mode options go
                    // to SearchAll, and the returned renderer is kept for Escape and the replace
                    // paths.
                    if (dlg.ShowDialog() == true)
                        FSearchRenderer = FSearchManager.SearchAll(textEditor, dlg.SearchString, dlg.IgnoreCase, dlg.IsWholeWord, dlg.SearchMode);
                    break;

                // 次を検索
                case "mnuSearchNext":
                    // Next and Previous step through whatever search the manager last ran.
                    FSearchManager.SearchNext();
                    break;

                // 前を検索
                case "mnuSearchPrevious":
                    FSearchManager.SearchPrevious();
                    break;

                // フォームのコンボボックスの文字を検索
                case "btnSearchAll":
                    // btnSearchAll works as a toggle: the caret goes to offset 0 and the combo
                    // text enters the history, then existing highlighting is cleared or, when none
                    // is held, every match of the combo text is highlighted; a first click shows
                    // matches and a second click removes them.
                    textEditor.TextArea.Caret.Offset = 0; // 先頭に移動
                    FSearchList.AddNew(cmbSearch.Text);
                    cmbSearch.ItemsSource = FSearchList;
                    if (FSearchRenderer != null)
                    {
                        FSearchManager.Close(textEditor, FSearchRenderer);
                        FSearchRenderer = null;
                    }
                    else
                        FSearchRenderer = FSearchManager.SearchAll(textEditor, cmbSearch.Text);
                    break;

                // 置換ダイアログの表示
                case "mnuReplace":
                case "btnReplace":
                    // On OK the matches are highlighted and the search and replace strings are
                    // stored on the manager, so btnDoReplace can use them later.
                    TextReplace dlgReplace = new TextReplace(this, textEditor);
                    dlgReplace.SearchString = TextEditorUtility.GetWordFromCaretPosition(textEditor.Document.Text, textEditor.TextArea.Caret.Offset);
                    if (dlgReplace.ShowDialog() == true)
                    {
                        FSearchRenderer = FSearchManager.SearchAll(textEditor, dlgReplace.SearchString, dlgReplace.IgnoreCase, dlgReplace.IsWholeWord, dlgReplace.SearchMode);
                        FSearchManager.SearchString = dlgReplace.SearchString;
                        FSearchManager.ReplaceString = dlgReplace.ReplaceString;
                        // With Replace All the manager replaces at once and the highlighting is
                        // closed and nulled; otherwise the highlights stay for btnDoReplace.
                        if (dlgReplace.IsReplaceAll)
                        {
                            FSearchManager.ReplaceAll();
                            FSearchManager.Close(textEditor, FSearchRenderer);
                            FSearchRenderer = null;
                        }
                    }
                    break;

                // 置き換え実行 (ツールボタンのみで、ドロップダウンメニュは非表示)
                case "btnDoReplace":
                    // Runs only while a renderer with at least one result exists; after Replace
                    // the old highlights are cancelled and SearchAll is rerun on the changed text
                    // with the stored SearchString alone, without the dialog's case, whole-word or
                    // mode options.
                    if (FSearchRenderer != null && FSearchRenderer.CurrentResults.Count > 0)
                    {
                        FSearchManager.Replace();
                        FSearchManager.CancelSearchAll(textEditor, FSearchRenderer);
                        FSearchRenderer = FSearchManager.SearchAll(textEditor, FSearchManager.SearchString);
                    }
                    break;
            }
        }

        // ドロップダウンメニュ [表示] をクリック
        private void mnuShow_Click(object sender, RoutedEventArgs e)
        {
            string itemName = GetSelectedItemName(sender);
            switch (itemName)
            {
                // ワードラップのオン・オフ
                case "mnuShowTextWrap":
                    // The horizontal scroll bar is hidden while wrapping and shown when lines may
                    // run past the width.
                    textEditor.WordWrap = !textEditor.WordWrap;
                    if (textEditor.WordWrap)
                        textEditor.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    else
                        textEditor.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    break;

                // 行番号の表示のオン・オフ
                case "mnuShowLineNumber":
                    textEditor.ShowLineNumbers = !textEditor.ShowLineNumbers;
                    break;

                // 行末記号の表示
                case "mnuShowMark":
                    textEditor.Options.ShowEndOfLine = !textEditor.Options.ShowEndOfLine;
                    break;

                // スペース記号とタブ記号
                case "mnuShowSpace":
                    textEditor.Options.ShowSpaces = !textEditor.Options.ShowSpaces;
                    break;

                case "mnuShowTab":
                    textEditor.Options.ShowTabs = !textEditor.Options.ShowTabs;
                    break;

                // テキストファイル用シンタックスモードの選択
                case "mnuShowText":
                    // Show > Text mirrors New: FTxtDefinition highlights and FCurrentDefinition
                    // becomes null, so HTML export is refused.
                    textEditor.SyntaxHighlighting = FTxtDefinition;
                    FCurrentDefinition = null;
                    break;

                // C# シンタックスモードの選択
                case "mnuShowCSharp":
                    // If the named lookup returns null, the current highlighting stays but
                    // FCurrentDefinition is still set to null, which blocks HTML export; unlike
                    // Open, these items leave the indentation strategy unchanged.
                    FCurrentDefinition = TextEditorUtility.GetHighlightingByName("C#");
                    if (FCurrentDefinition != null)
                        textEditor.SyntaxHighlighting = FCurrentDefinition;
                    break;

                // VB シンタックスモードの選択
                case "mnuShowVB":
                    FCurrentDefinition = TextEditorUtility.GetHighlightingByName("VBNET");
                    if (FCurrentDefinition != null)
                        textEditor.SyntaxHighlighting = FCurrentDefinition;
                    break;

                // HTML シンタックスモードの選択
                case "mnuShowHtml":
                    FCurrentDefinition = TextEditorUtility.GetHighlightingByName("HTML");
                    if (FCurrentDefinition != null)
                        textEditor.SyntaxHighlighting = FCurrentDefinition;
                    break;

                // xml シンタックスモードの選択
                case "mnuShowXml":
                    FCurrentDefinition = TextEditorUtility.GetHighlightingByName("XML");
                    if (FCurrentDefinition != null)
                        textEditor.SyntaxHighlighting = FCurrentDefinition;
                    break;

                // [左マージン] - [折りたたみなし]
                case "mnuShowNoFolding":
                    // Folding items only choose the strategy; the block after the switch installs,
                    // updates or removes the manager.
                    FFoldingStrategy = null;
                    break;

                // [左マージン] - [折りたたみ] - [C#
                case "mnuShowCSharpFolding":
                    FFoldingStrategy = new BraceFoldingStrategy();
                    break;

                // [左マージン] - [折りたたみ] - [XML
                case "mnuShowXmlFolding":
                    FFoldingStrategy = new XmlFoldingStrategy();
                    break;

                // ファンクションバーの表示
                case "mnuShowFunctionBar":
                    // The visibility is tested and both it and the check state are set together,
                    // so the state saved on close matches what is shown.
                    if (borderFunction.Visibility == Visibility.Visible)
                    {
                        borderFunction.Visibility = Visibility.Collapsed;
                        mnuShowFunctionBar.IsChecked = false;
                    }
                    else
                    {
                        borderFunction.Visibility = Visibility.Visible;
                        mnuShowFunctionBar.IsChecked = true;
                    }
                    break;
            }

            // 左マージン：折り畳みマージンの表示
            if (FFoldingStrategy != null)
            {
                // This block runs after every Show item, not only the folding ones, so toggling
                // wrap or line numbers also recomputes foldings; the manager is installed once and
                // then reused.
                if (FFoldingManager == null)
                    FFoldingManager = FoldingManager.Install(textEditor.TextArea);
                // Foldings are computed from the document as it is now, and in this file only
                // here, so later edits show in the margin after the next Show menu click.
                FFoldingStrategy.UpdateFoldings(FFoldingManager, textEditor.Document);
            }
            else if (FFoldingManager != null)
            {
                // With no strategy, an installed manager is removed and nulled so a later folding
                // choice installs a fresh one.
                FoldingManager.Uninstall(FFoldingManager);
                FFoldingManager = null;
            }
        }
        #endregion
        #region ドロップダウンメニュ [ヘルプ] イベント

        // [ヘルプ] をクリック
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other menu handlers this accepts only MenuItem senders; anything else
            // returns at once.
            MenuItem item = sender as MenuItem;
            if (item == null)
                return;
            switch (item.Name)
            {
                // [ヘルプ] をクリック
                case "mnuHelpHelp":
                    MessageBox.Show("実装はありません。");
                    break;

                // [バージョンの確認] をクリック
                case "mnuHelpVersion":
                    MessageBox.Show("実装はありません。");
                    break;

                // [設定] をクリック
                case "mnuHelpCustomize":
                    Customize dlg = new Customize();
                    dlg.OwnerWindow = this;
                    // Controls are re-read from settings only when the Customize dialog returns
                    // true.
                    if (dlg.ShowDialog() == true)
                        InitializeControl();
                    break;
            }
        }

        #endregion

        #region テキストエディタのイベント

        // カーソル位置が変更された場合は発生する
        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            ICSharpCode.AvalonEdit.Document.TextLocation loc = TextEditorUtility.GetCaretLocation(textEditor);
            statusLabel2.Text = String.Format("{0}  行  {1} 列", loc.Line, loc.Column);
        }

        private void textEditor_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops show the copy effect; other data shows none and textEditor_Drop
            // ignores it.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Copy;
            else
                e.Effects = DragDropEffects.None;
        }

        private void textEditor_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped path is opened and the rest are ignored.
                string[] files = e.Data.GetData(DataFormats.FileDrop, false) as string[];
                if (files != null)
                {
                    FCurrentFileName = files[0];
                    // Unlike Open, this path leaves highlighting, indentation strategy, folding
                    // and the encoding label as they were and refreshes only the name label.
                    textEditor.Load(FCurrentFileName);
                    statusLabel1.Text = TextEditorUtility.GetEllipsisFileName(statusBarItem1.ActualWidth, FCurrentFileName, this.FontSize, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 0);
                }
            }
        }
        #endregion

        #region コントロールイベント

        // 検索フィールドで RETURN キーを押した
        private void cmbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Return adds the typed text to the history and clears any highlighting; it starts no
            // search itself.
            if (e.Key == Key.Return)
            {
                FSearchList.AddNew(cmbSearch.Text);
                // Clearing ItemsSource before assigning the same HistoryList instance makes the
                // ComboBox rebuild its items; assigning the identical instance alone would leave
                // the property value unchanged.
                cmbSearch.ItemsSource = null;
                cmbSearch.ItemsSource = FSearchList;
                if (FSearchRenderer != null)
                {
                    FSearchManager.Close(textEditor, FSearchRenderer);
                    FSearchRenderer = null;
                }
            }
        }

        // ファンクションボタンを押した
        private void funcButton_Click(object sender, RoutedEventArgs e)
        {
            // Called both by clicks and by Window_PreviewKeyDown with a null RoutedEventArgs, so e
            // is never read here.
            Button item = sender as Button;
            if (item == null)
                return;
            switch (item.Name)
            {
                // 先頭に移動
                case "btnF1":
                    EditingCommands.MoveToDocumentStart.Execute(null, textEditor.TextArea);
                    break;

                // 末尾に移動
                case "btnF2":
                    EditingCommands.MoveToDocumentEnd.Execute(null, textEditor.TextArea);
                    break;

                // 検索   // Shift + F3 で前を検索
                case "btnF3":
                    // Modifiers are read at call time, so holding Shift with F3 or while clicking
                    // btnF3 searches backwards.
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                        mnuSearch_Click(mnuSearchPrevious, null);
                    else
                        mnuSearch_Click(mnuSearchNext, null);
                    break;

                // コピー
                case "btnF9":
                    ApplicationCommands.Copy.Execute(null, textEditor.TextArea);
                    break;

                // 切り取り
                case "btnF10":
                    ApplicationCommands.Cut.Execute(null, textEditor.TextArea);
                    break;

                // 貼り付け
                case "btnF11":
                    ApplicationCommands.Paste.Execute(null, textEditor.TextArea);
                    break;

                // 全て選択
                case "btnF12":
                    textEditor.SelectAll();
                    break;
            }
            // Focus returns to the editor after any Button sender, including names with no case,
            // so typing can continue after a click.
            textEditor.Focus();
        }
        #endregion

        #region ヘルパメソッド

        // メニューまたはボタンの名前を取得
        private string GetSelectedItemName(object sender)
        {
            // Returns the Name of a MenuItem or Button sender, or an empty string for any other
            // sender.
            string itemName = string.Empty;
            MenuItem item = sender as MenuItem;
            if (item == null) {
                Button btn = sender as Button;
                if (btn != null)
                    itemName = btn.Name;
            }
            else
                itemName = item.Name;
            return itemName;
        }

        // 検索文字のコンボボックスの初期化
        private void SetupSearchComboBox()
        {
            // The history list is bound to cmbSearch and filled from the SimpleSearchString
            // section in the order ReadKeys returns its keys, with an empty string used when a
            // value cannot be read.
            FSearchList = new HistoryList(cmbSearch, 10);
            XmlIni ini = new XmlIni(DEFAULT_INI_FILE);
            List<string> keys = ini.ReadKeys("SimpleSearchString");
            for (int i = 0; i < keys.Count; i++) {
                string key = keys[i];
                string value = ini.ReadValue("SimpleSearchString", key, "");
                FSearchList.Add(value);
            }
            // With no history entries ItemsSource stays unset until the first Return or Search All
            // adds one; otherwise the first entry is selected.
            if (FSearchList.Count > 0) {
                cmbSearch.ItemsSource = FSearchList;
                cmbSearch.SelectedIndex = 0;
            }
        }

        // 検索文字履歴を保存（アプリがクローズされるときに呼ばれる）
        private void WriteSearchComboBox()
        {
            XmlIni ini = new XmlIni(DEFAULT_INI_FILE);
            for (int i = 0; i < FSearchList.Count; i++) {
                // Entries are stored in list order as Item-0, Item-1 and so on, three entries
                // giving Item-0 to Item-2; SetupSearchComboBox reads back every key of the
                // section, whatever its name.
                string itemId = string.Format("Item-{0}", i);
                ini.WriteValue("SimpleSearchString", itemId, FSearchList[i]);
            }
        }

        // コントロールの初期設定
        private void InitializeControl()
        {
            // Called from Window_Loaded and after the Customize dialog, so it must keep the
            // current text while it re-reads fonts, indentation and brushes.
            XmlIni ini = new XmlIni(DEFAULT_INI_FILE);
            // テキストを退避
            string backupText = textEditor.Document.Text;
            // BeginChange and EndChange group the clear and the restore into one document change.
            textEditor.BeginChange();
            // テキストを削除しないと、文字色などの変更が有効にならない (AvalonEdit のバグ?)
            textEditor.Document.Text = string.Empty;
            textEditor.FontFamily = ini.ReadValue("General", "FontFamily", new FontFamily("Meiryo UI"));
            textEditor.FontSize = ini.ReadValue("General", "FontSize", 13.0);
            textEditor.Options.NewLine = ini.ReadValue("General", "NewLine", "↵");
            // The TabSize setting feeds IndentationSize, which, with ConvertTabsToSpaces set in
            // Window_Loaded, sets how many spaces a Tab inserts.
            textEditor.Options.IndentationSize = ini.ReadValue("General", "TabSize", 2);
            textEditor.Background = ini.ReadValue("Brush", "Background", SystemColors.WindowBrush);
            textEditor.Foreground = ini.ReadValue("Brush", "Foreground", SystemColors.WindowTextBrush);
            textEditor.TextArea.Caret.CaretBrush = ini.ReadValue("Brush", "Caret", SystemColors.WindowTextBrush);
            textEditor.TextArea.TextView.LinkTextForegroundBrush = ini.ReadValue("Brush", "HyperLink", Brushes.Blue);
            textEditor.TextArea.TextView.NonPrintableCharacterBrush = ini.ReadValue("Brush", "NewLine", Brushes.DimGray);
            textEditor.LineNumbersForeground = ini.ReadValue("Brush", "LineNumber", Brushes.DimGray);
            textEditor.Options.SearchMarkerBrush = ini.ReadValue("Brush", "Search", Brushes.Orange);
            // テキストを復帰
            textEditor.Document.Text = backupText;
            textEditor.EndChange();
        }
        #endregion
    }
}
