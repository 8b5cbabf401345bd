/*
 * Edits the colors and font settings of the Color elements in an XSHD syntax-highlighting file.
 * Opening a file parses it twice: once as an XmlDocument kept in FDocument, and once through
 * AvalonEdit into a highlighting definition that every row shares. Each Color element that has
 * attributes becomes an XshdData row in FDataCollection, which is bound to the data grid. The
 * color buttons open one of two shared popups and record the row index in FButtonTag; the popup's
 * Closed handler uses that index to replace the row with an edited clone. Saving walks the Color
 * elements again and writes each row's values back into the matching attributes before saving
 * FDocument. Window placement and the editor colors are kept in an XML settings file between runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Reflection;
using System.Xml;

using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using melnolin.Wpf.Controls;
using melnolin.Wpf.Utility;

namespace melnolin.Wpf.TextEditor
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Settings file name handed to XmlIni; the section and key names below address values
        /// inside it.
        /// </summary>
        const string INI_FILE = "XshdEditor.xmlini";
        const string GENERAL_SEC = "General";
        const string FORM_POS_KEY = "FormPosition";
        const string BACKGROUND_KEY = "Background";
        const string FOREGROUND_KEY = "Foreground";
        private string FInitialDIR = string.Empty;
        private string FXshdFileName = string.Empty;
        /// <summary>
        /// Holds one row per Color element that has attributes, in document order. It is rebuilt as
        /// a new collection on every load, and rows are swapped for edited clones rather than
        /// changed in place.
        /// </summary>
        private ObservableCollection<XshdData> FDataCollection;
        private ColorPopup FForegroundPopup;
        private ColorPopup FBackgroundPopup;
        /// <summary>
        /// Index of the row whose color button was clicked last. It is read when the matching popup
        /// closes, so a popup must be opened through its button handler first.
        /// </summary>
        private int FButtonTag = 0;
        /// <summary>
        /// Parsed XSHD document; it stays null until a file loads, and the Save menu does nothing
        /// while it is null.
        /// </summary>
        private XmlDocument FDocument = null;
        /// <summary>
        /// Editor colors applied to every row. They are loaded from the settings file and replaced
        /// from the two color menus.
        /// </summary>
        private SolidColorBrush FEditorBackground;
        private SolidColorBrush FEditorForeground;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>  
        /// Window が読み込まれたときの処理
        /// </summary>  
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the window placement with 100, 100, 700, 400 as the fallback, then reads
            // the saved editor colors with system brushes as defaults.
            XmlIni ini = new XmlIni(INI_FILE);
            ini.SetFormPositionAndSize(this, GENERAL_SEC, FORM_POS_KEY, 100, 100, 700, 400);
            FEditorBackground = ini.ReadValue(GENERAL_SEC, BACKGROUND_KEY, SystemColors.WindowBrush);            
            FEditorForeground = ini.ReadValue(GENERAL_SEC, FOREGROUND_KEY, SystemColors.ControlTextBrush);
            // A stored value can still come back null, so the system brushes are applied again
            // here.
            if(FEditorBackground == null) FEditorBackground = SystemColors.WindowBrush;
            if(FEditorForeground == null) FEditorForeground = SystemColors.ControlTextBrush;
            // Both popups are created once and reused for every row; their Closed events carry the
            // selection back.
            FForegroundPopup = new ColorPopup();
            FForegroundPopup.Closed += new EventHandler(foregroundPopup_Closed);
            FBackgroundPopup = new ColorPopup();
            FBackgroundPopup.Closed += new EventHandler(backgroundPopup_Closed);
        }

        /// <summary>  
        /// Window が閉じるときの処理
        /// </summary>  
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removal works with a new delegate because delegates to the same method on the same
            // instance compare equal.
            FForegroundPopup.Closed -= new EventHandler(foregroundPopup_Closed);
            FBackgroundPopup.Closed -= new EventHandler(backgroundPopup_Closed);

            // Only the placement is written here; the editor colors are saved as soon as they are
            // picked.
            XmlIni ini = new XmlIni(INI_FILE);
            ini.WriteFormPositionAndSize(this, GENERAL_SEC, FORM_POS_KEY);
        }

        /// <summary>  
        /// Openメニュー 　XSHD ファイルを開く
        /// </summary>  
        private void mnuFileOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "XSHD ファイル|*.xshd|XML ファイル|*.xml|すべてのファイル|*.*";
            dlg.FileName = "*.xshd";
            // Starts browsing in the folder that holds the running executable.
            string s = Assembly.GetEntryAssembly().Location;
            dlg.InitialDirectory = System.IO.Path.GetDirectoryName(s);
            if (dlg.ShowDialog() == true)
            {
                // The path is stored before loading because SetupDataList reads the document from
                // this field.
                FXshdFileName = dlg.FileName;
                SetupDataList(FXshdFileName);
                statusItem1.Content = FXshdFileName;
            }
        }

        /// <summary>  
        /// Saveメニュー 　上書き保存する
        /// </summary>  
        private void mnuFileSave_Click(object sender, RoutedEventArgs e)
        {
            // There is nothing to write until a file has been opened.
            if (FDocument == null) return;
            SaveDocumentToFile(FXshdFileName);
        }

        /// <summary>  
        /// Save Asメニュー 　名前を付けて保存する
        /// </summary>  
        private void mnuFileSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // A loaded file is required: its name seeds the dialog, and FDocument supplies the
            // content.
            if (string.IsNullOrEmpty(FXshdFileName))
            {
                MessageBox.Show("先に XSHD ファイルを読み込んでください。");
                return;
            }
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "XSHD ファイル|*.xshd|XML ファイル|*.xml|すべてのファイル|*.*";
            dlg.FileName = System.IO.Path.GetFileName(FXshdFileName);
            dlg.AddExtension = true;
            dlg.DefaultExt = "xshd";
            if (dlg.ShowDialog() == true)
            {
                // The new path becomes current, so later plain saves go to it.
                FXshdFileName = dlg.FileName;
                statusItem1.Content = FXshdFileName;
                SaveDocumentToFile(FXshdFileName);
            }
        }

        /// <summary>  
        /// Exitメニュー 　プログラムを閉じる
        /// </summary>  
        private void mnuFileExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>  
        /// 背景色メニュー　エディタの背景色を変更する
        /// </summary>  
        private void mnuShowBackground_Click(object sender, RoutedEventArgs e)
        {
            // Rows exist only after a file is loaded.
            if (string.IsNullOrEmpty(FXshdFileName))
            {
                MessageBox.Show("先に XSHD ファイルを読み込んでください。");
                return;
            }
            ColorPicker cp = new ColorPicker();
            cp.OwnerWindow = this;
            if (cp.ShowDialog() == true)
            {
                // Each row is replaced by a clone carrying the new color. Replacing an item raises
                // the collection's change notification so the grid redraws. Setting a property on
                // the existing row would not, since XshdData's properties send no notification.
                FEditorBackground = new SolidColorBrush(cp.SelectedColor);
                for (int i = 0; i < FDataCollection.Count; i++)
                {
                    XshdData data = FDataCollection[i].Clone();
                    data.EditorBackground = FEditorBackground;
                    FDataCollection[i] = data;
                }
                // The choice goes to the settings file at once, so files opened in later runs get
                // the same editor background.
                XmlIni ini = new XmlIni(INI_FILE);
                ini.WriteValue(GENERAL_SEC, BACKGROUND_KEY, FEditorBackground);
            }
        }

        /// <summary>  
        /// 文字色メニュー　エディタの既定色を変更する
        /// </summary>  
        private void mnuShowForeground_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(FXshdFileName))
            {
                MessageBox.Show("先に XSHD ファイルを読み込んでください。");
                return;
            }
            ColorPicker cp = new ColorPicker();
            cp.OwnerWindow = this;
            if (cp.ShowDialog() == true)
            {
                // Uses the same row-by-row clone replacement as the background menu, applied to
                // the default text color.
                FEditorForeground = new SolidColorBrush(cp.SelectedColor);
                for (int i = 0; i < FDataCollection.Count; i++)
                {
                    XshdData data = FDataCollection[i].Clone();
                    data.EditorForeground = FEditorForeground;
                    FDataCollection[i] = data;
                }
                XmlIni ini = new XmlIni(INI_FILE);
                ini.WriteValue(GENERAL_SEC, FOREGROUND_KEY, FEditorForeground);
            }
        }

        /// <summary>  
        /// 文字色ボタン
        /// </summary>  
        private void btnForeground_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // The Tag must hold a boxed int row index; any other value makes this cast throw.
                FButtonTag = (int)btn.Tag;
                // Binding the popup's PlacementTarget to the clicked button anchors the popup next
                // to that button.
                Binding binding = new Binding();
                binding.Source = btn;
                FForegroundPopup.SetBinding(Popup.PlacementTargetProperty, binding);
                FForegroundPopup.IsOpen = true;
            }
        }

        /// <summary>  
        /// 文字色ポップアップの選択値変更
        /// </summary>  
        private void foregroundPopup_Closed(object sender, EventArgs e)
        {
            // A selection with zero alpha counts as no choice and leaves the row as it was.
            if (FForegroundPopup.SelectedColor.A == 0) return;
            XshdData data = FDataCollection[FButtonTag].Clone();
            data.Foreground = new SolidColorBrush(FForegroundPopup.SelectedColor);
            FDataCollection[FButtonTag] = data;
            // The foreground change is written to disk at once and the file is reloaded, so the
            // grid is rebuilt from the saved XML. This also resets the grid selection to the first
            // row.
            SaveDocumentToFile(FXshdFileName);
            SetupDataList(FXshdFileName);
        }

        /// <summary>  
        /// 背景色ボタン
        /// </summary>  
        private void btnBackground_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                FButtonTag = (int)btn.Tag;
                Binding binding = new Binding();
                binding.Source = btn;
                FBackgroundPopup.SetBinding(Popup.PlacementTargetProperty, binding);
                FBackgroundPopup.IsOpen = true;
            }
        }

        /// <summary>  
        /// 背景色ポップアップの選択値変更
        /// </summary>  
        private void backgroundPopup_Closed(object sender, EventArgs e)
        {
            // This handler only replaces the row in memory; the change reaches the file on the
            // next save.
            if (FBackgroundPopup.SelectedColor.A == 0) return;
            XshdData data = FDataCollection[FButtonTag].Clone();
            data.Background = new SolidColorBrush(FBackgroundPopup.SelectedColor);
            FDataCollection[FButtonTag] = data;
        }

        /// <summary>  
        /// 変更内容をファイルに書き込む
        /// </summary>  
        private void SaveDocumentToFile(string fileName)
        {
            // Color element i is paired with row i, so the rows must still be in document order.
            XmlNodeList colorNodes = FDocument.GetElementsByTagName("Color");
            if (colorNodes == null || colorNodes.Count < 1) return;
            for (int i = 0; i < colorNodes.Count; i++)
            {
                XmlAttributeCollection attrs = colorNodes[i].Attributes;
                XmlAttribute fgAttr = attrs["foreground"];
                if (fgAttr != null)
                {
                    // Foreground is always written, and the attribute is added when absent. The
                    // value comes from XshdData, either a known color name such as Red or a
                    // #AARRGGBB string.
                    fgAttr.InnerXml = FDataCollection[i].ForegroundName;
                }                
                else
                {
                    XmlAttribute newAtt = FDocument.CreateAttribute("foreground");
                    newAtt.InnerXml = FDataCollection[i].ForegroundName;
                    attrs.Append(newAtt);
                }
                XmlAttribute bgAttr = attrs["background"];
                if (bgAttr != null)
                {
                    bgAttr.InnerXml = FDataCollection[i].BackgroundName;
                }
                else
                {
                    // A missing background stays missing while the row's background is
                    // transparent, the default given at load, so untouched rows gain no attribute.
                    if (string.Compare(FDataCollection[i].BackgroundName, "transparent", true) != 0)
                    {
                        XmlAttribute newAtt = FDocument.CreateAttribute("background");
                        newAtt.InnerXml = FDataCollection[i].BackgroundName;
                        attrs.Append(newAtt);
                    }
                }
                XmlAttribute fsAttr = attrs["fontStyle"];
                if (fsAttr != null)
                {
                    // Style is written in lowercase, so FontStyles.Italic becomes italic; a Normal
                    // value removes the attribute instead of writing normal.
                    if (FDataCollection[i].FontStyle != FontStyles.Normal)
                        fsAttr.InnerXml = FDataCollection[i].FontStyle.ToString().ToLower();
                    else
                        attrs.Remove(fsAttr);
                }
                else
                {
                    if (FDataCollection[i].FontStyle != FontStyles.Normal)
                    {
                        XmlAttribute newAtt = FDocument.CreateAttribute("fontStyle");
                        newAtt.InnerXml = FDataCollection[i].FontStyle.ToString().ToLower();
                        attrs.Append(newAtt);
                    }
                    else
                        attrs.Remove(fsAttr);
                }
                XmlAttribute fwAttr = attrs["fontWeight"];
                if (fwAttr != null)
                {
                    // FontWeights.Bold.ToString() gives Bold, stored as bold, which is the only
                    // value SetupDataList reads back as bold.
                    if (FDataCollection[i].FontWeight != FontWeights.Normal)
                        fwAttr.InnerXml = FDataCollection[i].FontWeight.ToString().ToLower();
                    else
                        attrs.Remove(fwAttr);
                }
                else
                {
                    if (FDataCollection[i].FontWeight != FontWeights.Normal)
                    {
                        XmlAttribute newAtt = FDocument.CreateAttribute("fontWeight");
                        newAtt.InnerXml = FDataCollection[i].FontWeight.ToString().ToLower();
                        attrs.Append(newAtt);
                    }
                    else
                        attrs.Remove(fwAttr);
                }
            }

            try
            {
                // Save failures, such as a locked or read-only file, are shown in a message box
                // instead of propagating.
                FDocument.Save(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>  
        /// 構文強調定義オブジェクトを取得する
        /// </summary>  
        /// <param name="fileName">XSHD ファイルのパス</param>  
        private IHighlightingDefinition GetHighlightDefinition(string fileName)
        {
            using XmlTextReader reader = new XmlTextReader(fileName);
            // With no resolver, external DTDs or entities named in the file are not fetched.
            reader.XmlResolver = null;
            // Passing the global manager lets the loader resolve references to other registered
            // highlighting definitions.
            IHighlightingDefinition d = HighlightingLoader.Load(reader, HighlightingManager.Instance);
            reader.Close();
            return d;
        }

        /// <summary>  
        /// 一覧表の内容をセットアップする
        /// </summary>  
        /// <param name="fileName">XSHD ファイルのパス</param>  
        private void SetupDataList(string fileName)
        {
            // An empty name is a caller error and throws; a missing file is a user error and keeps
            // the current rows.
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("XSHD ファイル名");
            if (!System.IO.File.Exists(fileName))
            {
                MessageBox.Show("指定の XSHD ファイルは存在しません。");
                return;
            }
            // A fresh collection is made on each load, so the previous rows are discarded.
            FDataCollection = new ObservableCollection<XshdData>();
            try
            {
                FDocument = new XmlDocument();
                FDocument.XmlResolver = null;
                // Loads from FXshdFileName rather than the parameter; the callers here pass that
                // same field.
                FDocument.Load(FXshdFileName);
                XmlNodeList colorNodes = FDocument.GetElementsByTagName("Color");
                int cnt = 0;
                // If AvalonEdit rejects the file as a definition, the exception lands in the catch
                // below.
                IHighlightingDefinition d = GetHighlightDefinition(fileName);   // 定義オブジェクトを作成して使いまわす                    
                foreach (System.Xml.XmlElement e in colorNodes)
                {
                    // Color elements without attributes produce no row and use up no Tag number.
                    if (e.HasAttributes)
                    {
                        XshdData data = new XshdData();
                        // Defaults for attributes the element lacks: a transparent background, the
                        // editor text color and no example text.
                        data.EditorBackground = FEditorBackground;
                        data.EditorForeground = FEditorForeground;
                        data.Background = Brushes.Transparent;
                        data.Foreground = FEditorForeground;
                        data.ExampleText = string.Empty;
                        data.HighlightingDefinition = d;
                        foreach (System.Xml.XmlAttribute attrb in e.Attributes)
                        {
                            if (string.Compare(attrb.LocalName, "name") == 0) 
                                data.Name = attrb.Value;
                            if (string.Compare(attrb.LocalName, "foreground") == 0)
                            {
                                // ColorConverter accepts names such as Red and hex forms such as
                                // #FF0000. An unknown value throws; the catch below shows the
                                // message and leaves the rows read so far in the grid.
                                Color cl = (Color)ColorConverter.ConvertFromString(attrb.Value);
                                data.Foreground = new SolidColorBrush(cl);
                            }
                            if (string.Compare(attrb.LocalName, "background") == 0)
                            {
                                Color cl = (Color)ColorConverter.ConvertFromString(attrb.Value);
                                data.Background = new SolidColorBrush(cl);
                            }
                            if (string.Compare(attrb.LocalName, "fontStyle") == 0)
                            {
                                string s = attrb.Value;
                                s = s.ToLower();
                                // Matching ignores case after lowering; any value other than
                                // italic or oblique reads as Normal.
                                if (s == "italic")
                                    data.FontStyle = FontStyles.Italic;
                                else if (s == "oblique")
                                    data.FontStyle = FontStyles.Oblique;
                                else
                                    data.FontStyle = FontStyles.Normal;
                            }
                            if (string.Compare(attrb.LocalName, "fontWeight") == 0)
                            {
                                string s = attrb.Value;
                                s = s.ToLower();
                                if (s == "bold")
                                    data.FontWeight = FontWeights.Bold;
                                else
                                    data.FontWeight = FontWeights.Normal;
                            }
                            if (string.Compare(attrb.LocalName, "exampleText") == 0) 
                                data.ExampleText = attrb.Value;
                        }
                        // Tag is the row's position in FDataCollection, 0 for the first row that
                        // has attributes.
                        data.Tag = cnt;
                        FDataCollection.Add(data);
                        cnt++;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // The grid is bound even after an error and shows whatever rows were built.
            dataGrid.ItemsSource = FDataCollection;
            dataGrid.SelectedIndex = 0;
        }
    }
}
