/*
 * Modal find-and-replace dialog. The caller sets the starting strings, shows the dialog, and if
 * DialogResult is true reads SearchString, ReplaceString, IgnoreCase, IsWholeWord, SearchMode and
 * IsReplaceAll. On load it places itself beside the owner, creates the search manager for the
 * editor, fills both combo boxes with history read from the settings file, and focuses the search
 * box. Search and Replace All move the typed strings to the front of their history lists before
 * closing. Every close writes both histories back to the same file under the "SearchString" and
 * "ReplaceString" sections.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using System.Windows.Ink;


using melnolin.Wpf.Utility;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Utils;
using ICSharpCode.AvalonEdit.Search;


namespace melnolin.Wpf.TextEditor
{
    public partial class TextReplace : Window
    {
		#region Variables Declaration
		/// <summary>
		/// Recent search strings, most recent first. Both history lists exist only after
		/// Window_Loaded has run.
		/// </summary>
		private HistoryList FSearchList;
		private HistoryList FReplaceList;
		private SearchManager FSearchManager;
		
		private SearchResultBackgroundRenderer FSearchRenderer;
		private ICSharpCode.AvalonEdit.TextEditor FTextEditor;
		/// <summary>
		/// Used only to place the dialog; when null the dialog centers on its owner instead.
		/// </summary>
		private Window FOwnerWindow;
		
		#endregion
        
		#region Constructor and Destructor
		/// <summary>
		/// textEditor is the editor handed to the search manager on load; ownerWindow may be null.
		/// </summary>
		public TextReplace(Window ownerWindow, ICSharpCode.AvalonEdit.TextEditor textEditor)
        {
            InitializeComponent();
            
            FOwnerWindow = ownerWindow;
            FTextEditor = textEditor;
        }
        #endregion
		#region Properties		
		/// <summary>
		/// Write-only, and read only in Window_Loaded, so setting it after the dialog has loaded
		/// does not move it.
		/// </summary>
		public Window OwnerWindow {
			set { FOwnerWindow = value; }
		}
		
		private string FSearchString = string.Empty;
		public string SearchString
		{
			get { return FSearchString; }
			set { FSearchString = value; }
		}
		
		private string FReplaceString = string.Empty;
		public string ReplaceString
		{
			get { return FReplaceString; }
			set { FReplaceString = value; }
		}
		
		/// <summary>
		/// Defaults to true, so searches ignore case unless Match case gets checked.
		/// </summary>
		private bool FIgnoreCase = true;
		public bool IgnoreCase
		{
			get { return FIgnoreCase; }
			set { FIgnoreCase = value; }
		}
		
		/// <summary>
		/// Set only by Replace All and never cleared here, which lets the caller tell Replace All
		/// apart from Search.
		/// </summary>
		private bool FIsReplaceAll = false;
        public bool IsReplaceAll
		{
            get { return FIsReplaceAll; }
            set { FIsReplaceAll = value; }
		}
		
		private bool FIsWholeWord = false;
		public bool IsWholeWord
		{
			get { return FIsWholeWord; }
			set { FIsWholeWord = value; }
		}
		
		private SearchMode FSearchMode = SearchMode.Normal;
		public SearchMode SearchMode
		{
			get { return FSearchMode; }
			set { FSearchMode = value; }
		}
		
		public SearchManager SearchManager
		{
			get { return FSearchManager; }
		}
		
		public SearchResultBackgroundRenderer SearchRenderer
		{
			get { return FSearchRenderer; }
		}
            
		#endregion

		#region Event Handlers
		private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        	if (FOwnerWindow != null)
        	{
				// Aligns the dialog's right edge with the owner's right edge, 50 pixels below its
				// top; e.g. owner Left 100, ActualWidth 800 and dialog Width 420 gives Left 480.
				Left = FOwnerWindow.Left + FOwnerWindow.ActualWidth - this.Width;
				Top = FOwnerWindow.Top + 50;
			}
			else
			{
				WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			
			FSearchManager = new SearchManager(FTextEditor, FSearchRenderer);

			// Shows any strings the caller set through SearchString and ReplaceString before the
			// dialog opened.
			cmbSearch.Text = FSearchString;
			cmbReplace.Text = FReplaceString;

			// AddNew keeps each list at 10 entries, but entries loaded from the file through Add
			// are not trimmed.
			FSearchList = new HistoryList(cmbSearch, 10);
			FReplaceList = new HistoryList(cmbReplace, 10);

			// Must follow the HistoryList creation because it fills those lists.
			SetupSearchComboBox();

			Keyboard.Focus(cmbSearch);
        }
        
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (FSearchRenderer != null)
			{
				FSearchManager.Close(FTextEditor, FSearchRenderer);
			}
			
			// Runs on every close path, including Escape and Cancel, so history added earlier in
			// the session is always saved.
			WriteSearchComboBox();
			
			
		}
		
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog; false marks it as
            // cancelled.
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
            }
        }
		
        private void button_Click(object sender, RoutedEventArgs e)
        {
			Button _button = sender as Button;
			
			if (_button == null) return;
			
			// Dispatches on the XAML element name, so a button renamed in XAML must be renamed
			// here too.
			switch (_button.Name)
            {
			case "btnSearch":
				FSearchString = cmbSearch.Text;
				// AddNew ignores empty text, so a blank field never enters the history.
				FSearchList.AddNew(FSearchString);
				FReplaceString = cmbReplace.Text;
				FReplaceList.AddNew(FReplaceString);
                DialogResult = true;
				break;
				
			case "btnReplaceAll":
				FSearchString = cmbSearch.Text;
				FSearchList.AddNew(FSearchString);
				FReplaceString = cmbReplace.Text;
				FReplaceList.AddNew(FReplaceString);
                FIsReplaceAll = true;
				DialogResult = true;
				break;
				
				case "btnCancel":
					DialogResult = false;
					break;
					
				// Help does nothing and leaves the dialog open.
				case "btnHelp":
					break;
            }
        }
        
        private void checkbox_Checked(object sender, RoutedEventArgs e)
        {
        	CheckBox _checkBox = sender as CheckBox;
        	
        	if (_checkBox == null) return;
        	
        	// Both Checked and Unchecked are wired, so each field follows its box.
        	switch (_checkBox.Name)
        	{
        		case "chkCase":
					// A checked Match case box turns IgnoreCase off.
					FIgnoreCase = (chkCase.IsChecked.Value == true) ? false : true;
        			break;
        			
        		case "chkWholeWord":
					FIsWholeWord = (chkWholeWord.IsChecked.Value == true) ? true : false;
        			break;
        			
        		case "chkRegex":
					FSearchMode = (chkRegex.IsChecked.Value == true) ? SearchMode.RegEx : SearchMode.Normal;
        			break;
        	}
        }
        #endregion
        
        #region Methods
        /// <summary>
		/// Open file, and shift cmbSearch's items
		/// </summary>
		private void SetupSearchComboBox()
		{
			// Each key in the "SearchString" section becomes one history entry, in the order
			// ReadKeys returns the keys.
			XmlIni ini = new XmlIni("AvalonEditTest.xmlini");
			// File Open
			List<string> keys = ini.ReadKeys("SearchString");
			
			for (int i = 0; i < keys.Count; i++)
			{
				string key = keys[i];
				string value = ini.ReadValue("SearchString", key, "");
				
				FSearchList.Add(value);
			}

			if (FSearchList.Count > 0)
			{
				// ItemsSource is assigned only when there is history, so an empty section leaves
				// the drop-down list unset.
				cmbSearch.ItemsSource = FSearchList;
			}
			
			keys.Clear();
			
			keys = ini.ReadKeys("ReplaceString");
			
			for (int i = 0; i < keys.Count; i++)
			{
				string key = keys[i];
				string value = ini.ReadValue("ReplaceString", key, "");
				
				FReplaceList.Add(value);
			}

			if (FReplaceList.Count > 0)
			{
				cmbReplace.ItemsSource = FReplaceList;
			}
		}
		
		/// <summary>
		/// Save SearchString and ReplaceString into xmlini file
		/// </summary>
		private void WriteSearchComboBox()
		{
			// File Save
			XmlIni ini = new XmlIni("AvalonEditTest.xmlini");

			// Keys run "Item-0", "Item-1" and so on in list order, so the most recent string is
			// written as Item-0.
			for (int i = 0; i < FSearchList.Count; i++)
			{
				string key = string.Format("Item-{0}", i);
				ini.WriteValue("SearchString", key, FSearchList[i]);
			}

			for (int i = 0; i < FReplaceList.Count; i++)
			{
				string key = string.Format("Item-{0}", i);
				ini.WriteValue("ReplaceString", key, FReplaceList[i]);
			}
		}
		#endregion
    }
}
