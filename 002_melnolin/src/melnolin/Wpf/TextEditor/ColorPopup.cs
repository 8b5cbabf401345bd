/*
 * Shows a popup grid of twenty fixed named color swatches and records which one the user clicks.
 * The constructor fills FList through SetupList before it builds one button per entry, and each
 * button keeps its ColorData in Tag so that button_Click can copy the color and name into
 * SelectedColor and ColorName before closing. Escape, or a click outside because StaysOpen is
 * false, closes the popup without changing those values, so callers read them after it closes.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace melnolin.Wpf.TextEditor
{
	public class ColorPopup : Popup
	{
		#region Private Data Members
		
		/// <summary>
		/// Swatch entries in display order; null until SetupList runs at the start of the
		/// constructor.
		/// </summary>
		List<ColorData> FList;
		Color FSelectedColor;
		string FColorName;
		
		#endregion Private Data Members
		
		#region Public Properties

		public Color SelectedColor
		{
			get { return FSelectedColor; }
			set { FSelectedColor = value; }
		}
		public string ColorName
		{
			get { return FColorName; }
			set { FColorName = value; }
		}
		
		#endregion Public Properties
		
		#region Constructor
		public ColorPopup() : base()
		{
			// Must run first, because the button loop below reads FList.Count and would throw on a
			// null list.
			SetupList();
			
			this.AllowsTransparency = true;
			this.Placement = PlacementMode.Right;
			this.PopupAnimation = PopupAnimation.Scroll;

			WrapPanel panel = new WrapPanel();
			panel.Orientation = Orientation.Horizontal;
			panel.VerticalAlignment = VerticalAlignment.Top;
			panel.HorizontalAlignment = HorizontalAlignment.Left;
			// A 140-unit-wide panel with 26-unit cells fits five swatches per row (140 / 26 is
			// about 5.4), so the twenty colors form four rows.
			panel.ItemWidth = 26;
			panel.ItemHeight = 26;
			panel.Width = 140;
			panel.Background = Brushes.Wheat;

			for (int i=0; i<FList.Count; i++)
			{
				Button btn = new Button();
				btn.Width = 20;
				btn.Height = 20;
				string name = FList[i].Name;
				btn.ToolTip = name;
				// Tag carries the whole ColorData, so the click handler needs no lookup by index.
				btn.Tag = FList[i];
                // FindResource throws if no resource with this key can be reached from the
                // application, so the constructor depends on it being defined.
                btn.Style = Application.Current.FindResource("STYLE_ImageButton") as Style;
                btn.Click += new RoutedEventHandler(button_Click);

				Border border = new Border();
				border.Width = 16;
				border.Height = 16;
				border.Background = new SolidColorBrush(FList[i].Color);
				border.BorderBrush = Brushes.Gray;
				border.BorderThickness = new Thickness(1);
				border.HorizontalAlignment = HorizontalAlignment.Center;
				border.VerticalAlignment = VerticalAlignment.Center;
				btn.Content = border;

				panel.Children.Add(btn);
			}
			
			Border pnl  = new Border();
			pnl.BorderBrush = Brushes.Orange;
			pnl.BorderThickness = new Thickness(2);
			pnl.Child = panel;
			
			this.Child = pnl;
            this.StaysOpen = false;
		}
		#endregion Constructor
		
		#region Event Handlers
		
		 /// <summary>
        /// Called when a user has clicked a color button.
        /// </summary>		
		protected void button_Click(object sender, RoutedEventArgs e)
		{
			Button b = sender as Button;
			if (b != null)
			{
				// The cast holds because every button built in the constructor has a ColorData
				// Tag.
				ColorData data = (ColorData)b.Tag;
				this.FSelectedColor = data.Color;
				this.FColorName = data.Name;
				// The fields are set before closing, so code that reacts to the close already sees
				// the new color and name.
				this.IsOpen = false;
			}
		}

		/// <summary>
		/// Closes the popup when the Escape key is pressed.
		/// </summary>		
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			
			if (e.Key == Key.Escape)
			{
				// Escape leaves SelectedColor and ColorName at their previous values.
				this.IsOpen = false;
			}
		}
		
		#endregion Event Handlers

		#region Private Methods

		void SetupList()
        {
        	// The order here sets the grid order row by row: grays first, then Maroon through
        	// Fuchsia, then the greens, then the blues and Purple.
        	FList = new List<ColorData>();
        	FList.Add(new ColorData(Colors.Black, "Black"));
        	FList.Add(new ColorData(Colors.DimGray, "DimGray"));
        	FList.Add(new ColorData(Colors.Gray, "Gray"));
        	FList.Add(new ColorData(Colors.Silver, "Silver"));
        	FList.Add(new ColorData(Colors.White, "White"));
        	FList.Add(new ColorData(Colors.Maroon, "Maroon"));
        	FList.Add(new ColorData(Colors.Red, "Red"));
        	FList.Add(new ColorData(Colors.Orange, "Orange"));
        	FList.Add(new ColorData(Colors.Yellow, "Yellow"));
        	FList.Add(new ColorData(Colors.Fuchsia, "Fuchsia"));
        	FList.Add(new ColorData(Colors.DarkGreen, "DarkGreen"));
        	FList.Add(new ColorData(Colors.Green, "Green"));
        	FList.Add(new ColorData(Colors.Teal, "Teal"));
        	FList.Add(new ColorData(Colors.Lime, "Lime"));
        	FList.Add(new ColorData(Colors.Olive, "Olive"));
        	FList.Add(new ColorData(Colors.Navy, "Navy"));
        	FList.Add(new ColorData(Colors.Blue, "Blue"));
        	FList.Add(new ColorData(Colors.DodgerBlue, "DodgerBlue"));
        	FList.Add(new ColorData(Colors.Cyan, "Cyan"));
        	FList.Add(new ColorData(Colors.Purple, "Purple"));
        }
		
		#endregion Private Methods
	}
	
	/// <summary>
	/// Pairs a color with the name that is shown as its tooltip and stored as ColorName.
	/// </summary>
	class ColorData
	{
		public Color Color {get; set;}
		public string Name {get; set;}
		
		public ColorData(Color color, string name)
		{
			Color = color;
			Name = name;
		}
	}
}
