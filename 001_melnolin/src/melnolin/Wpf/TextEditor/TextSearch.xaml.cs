/*
 * Modal search dialog for an AvalonEdit editor. On load it places itself at the owner's top right,
 * creates the SearchManager and fills the search combo box with history read from
 * AvalonEditTest.xmlini; closing writes that history back. The Search button stores the combo text
 * and closes with DialogResult true, after which the caller reads SearchString, IgnoreCase,
 * IsWholeWord and SearchMode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using melnolin.Wpf.Utility;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Search;

namespace melnolin.Wpf.TextEditor {
	/// <summary>
	/// TextSearch.xaml の相互作用ロジック
	/// </summary>
	public partial class TextSearch : Window {
		private string FSearchString = string.Empty;
		public string SearchString {
			get{ return FSearchString;}
			set{ FSearchString = value;}
		}

		/// <summary>
		/// IgnoreCase defaults to true and is the negation of chkCase, which asks for
		/// case-sensitive matching.
		/// </summary>
		private bool FIgnoreCase = true;
		public bool IgnoreCase {
			get{ return FIgnoreCase;}
			set{ FIgnoreCase = value;}
		}

		private bool FIsReplaceAll = false;
		public bool IsReplaceAll {
			get{ return FIsReplaceAll;}
			set{ FIsReplaceAll = value;}
		}

		private bool FIsWholeWord = false;
		public bool IsWholeWord {
			get{ return FIsWholeWord;}
			set{ FIsWholeWord = value;}
		}

		private SearchMode FSearchMode = SearchMode.Normal;
		public SearchMode SearchMode {
			get{ return FSearchMode;}
			set{ FSearchMode = value;}
		}

		private HistoryList FHistoryList;

		private SearchManager FSearchManager;
		public SearchManager SearchManager {
			get{ return FSearchManager;}
		}

		private SearchResultBackgroundRenderer FSearchRenderer;
		public SearchResultBackgroundRenderer SearchRenderer {
			get{ return FSearchRenderer;}
		}
		private ICSharpCode.AvalonEdit.TextEditor FTextEditor;
		private Window FOwnerWindow;

		public Window OwnerWindow {
			set{ FOwnerWindow = value;}
		}
		public TextSearch( Window ownerWindow, ICSharpCode.AvalonEdit.TextEditor textEditor ) {
			InitializeComponent();

			FOwnerWindow = ownerWindow;
			FTextEditor = textEditor;
		}

		private void Window_Loaded( object sender, RoutedEventArgs e ) {
			if( FOwnerWindow != null ){
				// Right-aligns with the owner: owner Left 100 and ActualWidth 800 with a Width of
				// 300 give Left 600; Top sits 50 below the owner's top.
				Left = FOwnerWindow.Left + FOwnerWindow.ActualWidth - this.Width;
				Top = FOwnerWindow.Top + 50;
			} else{
				this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}

			FSearchManager = new SearchManager( FTextEditor, FSearchRenderer );

			//SearchComboBox初期設定
			cmbSearch.Text = FSearchString;
			// The history list must exist before SetupSearchComboBox, which adds the saved entries
			// to it.
			FHistoryList = new HistoryList( cmbSearch, 10 );
			SetupSearchComboBox();

			Keyboard.Focus( cmbSearch );
		}

		/// <summary>
		/// Runs on every close, including Cancel and Escape, so the history is saved each time.
		/// </summary>
		private void Window_Closing( object sender, CancelEventArgs e ) {
			if( FSearchRenderer != null ){
				FSearchManager.Close( this.FTextEditor, this.FSearchRenderer );
			}
			WriteSearchComboBox();
		}

		private void Window_PreviewKeyDown( object sender, KeyEventArgs e ) {
			// Setting DialogResult closes the dialog, which works only when it was shown with
			// ShowDialog.
			if( e.Key == Key.Escape){ this.DialogResult = false;}
		}

		private void button_Click( object sender, RoutedEventArgs e ) {
			var btn = sender as Button;
			if( btn == null ) return;

			switch( btn.Name ){
				case "btnSearch":
					this.FSearchString = this.cmbSearch.Text;
					// History is updated before DialogResult is set, because setting it closes the
					// window and runs Window_Closing, which saves the history.
					FHistoryList.AddNew( this.FSearchString );
					this.DialogResult = true;
					break;

				case "btnCancel":
					this.DialogResult = false;
					break;

				case "btnHelp":
					break;
			}
		}
		/// <summary>
		/// One handler serves all checkboxes, chosen by control name; each case recomputes its flag
		/// from the checkbox's current IsChecked.
		/// </summary>
		private void checkBox_Checked( object sender, RoutedEventArgs e ) {
			var chk = sender as CheckBox;
			if( chk == null ) return;

			switch( chk.Name ){
				case "chkCase":
					this.FIgnoreCase = this.chkCase.IsChecked.Value ? false : true;		//大文字小文字を区別するか
					break;
				case "chkWholeWord":
					this.FIsWholeWord = this.chkWholeWord.IsChecked.Value ? true : false;	//単語単位で検索をするか
					break;
				case "chkRegex":
					this.FSearchMode = (this.chkRegex.IsChecked.Value ? SearchMode.RegEx : SearchMode.Normal);	//正規表現か
					break;
			}
		}

		#region SearchComboBox 検索文字群のヒストリー
		private void SetupSearchComboBox() {
			var xmlIniFile = new XmlIni( "AvalonEditTest.xmlini" );
			var keys = xmlIniFile.ReadKeys( "SearchString" );
			for( var i = 0; i < keys.Count; i++ ) {
				var key = keys[ i ];
				var value = xmlIniFile.ReadValue( "SearchString", key, "" );
				FHistoryList.Add( value );
			}
			// ItemsSource is bound only when at least one saved entry exists.
			if( FHistoryList.Count > 0 ) {
				cmbSearch.ItemsSource = FHistoryList;
			}
		}

		private void WriteSearchComboBox() {
			var xmlIniFile = new XmlIni( "AvalonEditTest.xmlini" );
			for( var i = 0; i < FHistoryList.Count; i++ ) {
				// Entries are written as Item-0, Item-1 and so on in list order; keys left from an
				// earlier, longer list are not removed here.
				var key = string.Format( "Item-{0}", i );
				xmlIniFile.WriteValue( "SearchString", key, FHistoryList[ i ] );
			}
		}
		#endregion
	}
}
