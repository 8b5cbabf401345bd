/*
 * User control with two tabs. Each tab lists every public static brush of Brushes except
 * Transparent as a swatch labelled with its name. One tab is sorted by alpha, hue, saturation and
 * lightness; the other keeps the order GetProperties returns. Both lists are built on Loaded
 * because the swatch width depends on the measured width of tabControl. Selecting an item copies
 * the Color stored in its Tag into SelectedColor. The property's change callback then wraps the
 * old and new values in routed event args and raises SelectedColorChanged, which bubbles to hosts
 * such as ColorPicker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;

namespace melnolin.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for ColorListBox.xaml
	/// </summary>
	public partial class ColorListBox : UserControl
	{
		#region Members
		// These are Property(Event) Object
		public static readonly DependencyProperty SelectedColorProperty;
		/// <summary>
		/// Bubbling routed event raised each time SelectedColor changes value.
		/// </summary>
		public static readonly RoutedEvent SelectedColorChangedEvent;
		#endregion
		
		#region Properties
		/// <summary>
		/// Defaults to White. The property system calls the change callback only when the value
		/// actually changes, so assigning the same color raises no event.
		/// </summary>
		public Color SelectedColor {
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}
		
		#region Event Wrapper
		public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
		{
			add { AddHandler(SelectedColorChangedEvent, value); }
			remove { RemoveHandler(SelectedColorChangedEvent, value); }
		}
		#endregion
		#endregion
		
		#region Constructor & Destructor
        public ColorListBox()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Registers the property and the event once per type. The metadata ties the property to
        /// the static change callback below.
        /// </summary>
        static ColorListBox()
        {
			SelectedColorProperty = DependencyProperty.Register("SelectedColor",
				typeof(Color),
				typeof(ColorListBox),
				new FrameworkPropertyMetadata(Colors.White, OnSelectedColorChanged));

			SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged",
				RoutingStrategy.Bubble,
				typeof(RoutedPropertyChangedEventHandler<Color>),
				typeof(ColorListBox));
		}
		#endregion
		
		#region Methods
        private void userControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Called at Loaded, when tabControl.ActualWidth is known; the width is zero before
			// layout.
			SetupWebColorListBox();
			
			SetupNameColorListBox();
        }
        
	    private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	    {
	    	ListBox _listBox = sender as ListBox;
	    	if (_listBox != null && _listBox.SelectedIndex >= 0)
	    	{
	    		// Items in both lists are the ListBoxItems built by the setup methods, and each
	    		// Tag holds a Color.
	    		int idx = _listBox.SelectedIndex;
	    		
	    		ListBoxItem item = null;
	    		if (_listBox.Name == "lstWebColor")
	    		{
					item = lstWebColor.Items[idx] as ListBoxItem;
	    		}
	    		else
	    		{
					item = lstNameColor.Items[idx] as ListBoxItem;
	    		}
	    		
	    		// Assigning SelectedColor triggers OnSelectedColorChanged, which raises the routed
	    		// event.
	    		SelectedColor = (Color)item.Tag;
	    	}
	    }
	    
		private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			ColorListBox _object = (ColorListBox)obj;
			// Turns the property-system change into a typed routed event that carries the old and
			// new colors.
			RoutedPropertyChangedEventArgs<Color> _args = new RoutedPropertyChangedEventArgs<Color>((Color)args.OldValue, (Color)args.NewValue, SelectedColorChangedEvent);
			_object.OnSelectedColorChanged(_args);
		}
		
		// Use for RoutedEvent
		protected virtual void OnSelectedColorChanged(RoutedPropertyChangedEventArgs<Color> args)
		{
			// Derived classes can override this to act before, or instead of, raising the event.
			RaiseEvent(args);
		}
		
		private void SetupWebColorListBox()
		{
			Type type = typeof(Brushes);
			
			BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public;
			// Every public static property of Brushes returns a SolidColorBrush.
			PropertyInfo[] propertyInfos = type.GetProperties(bindingFlags);
			
			// SortComparison reads both brushes and converts them to HSL on every comparison.
			Array.Sort(propertyInfos, SortComparison);
			
			// 기본색상 리스트를 만든다.
			lstWebColor.Items.Clear();
			foreach (PropertyInfo info in propertyInfos)
			{
				SolidColorBrush brush = info.GetValue(null, null) as SolidColorBrush;
				// Compares by reference against Brushes.Transparent to leave that entry out.
				if (brush != Brushes.Transparent)
				{
					ListBoxItem item = new ListBoxItem();
					
					Border border = new Border();
					border.Background = brush;
					border.CornerRadius = new CornerRadius(2);
					// Leaves 10 pixels on the left and right. With a tabControl width of 260,
					// ScrollWidth 17 and BorderWidth 1, the width below is 260 - 17 - 2 - 30 =
					// 211.
					border.Margin = new Thickness(10, 2, 10, 2);
		
					// ListBox 의 Width 에서 ScrollBar 의 Width 만큼과 Border의 Width X 2
					// 만큼의 space 에 10픽셀씩의 좌우 Margin 이 있다.
					border.Width = tabControl.ActualWidth - SystemParameters.ScrollWidth - SystemParameters.BorderWidth * 2 - 30;
					border.BorderBrush = Brushes.Black;
					border.BorderThickness = new Thickness(1);
		
					TextBlock textBlock = new TextBlock();
					textBlock.Text = info.Name;
					textBlock.Margin = new Thickness(2);
					textBlock.HorizontalAlignment = HorizontalAlignment.Center;
					
					// 밝은색이면 검은색을 어두운색이면 하얀색을
					textBlock.Foreground = GetTextColor(brush);
					
					border.Child = textBlock;
					
					item.Content = border;
					// Tag keeps the Color so a selection can read it without inspecting the
					// swatch.
					item.Tag = brush.Color;
				
					lstWebColor.Items.Add(item);
				}
			}
		}
		/// <summary>
		/// Builds the same swatches as SetupWebColorListBox but skips sorting, so items follow
		/// GetProperties order.
		/// </summary>
		private void SetupNameColorListBox()
		{
			Type type = typeof(Brushes);
			
			BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public;
			PropertyInfo[] propertyInfos = type.GetProperties(bindingFlags);
			
			// 기본색상 리스트를 만든다.
			lstNameColor.Items.Clear();
			foreach (PropertyInfo info in propertyInfos)
			{
				SolidColorBrush brush = info.GetValue(null, null) as SolidColorBrush;
				if (brush != Brushes.Transparent)
				{
					ListBoxItem item = new ListBoxItem();

					Border border = new Border();
					border.Background = brush;
					border.CornerRadius = new CornerRadius(2);
					border.Margin = new Thickness(10, 2, 10, 2);
		
					// ListBox 의 Width 에서 ScrollBar 의 Width 만큼과 Border의 Width X 2
					// 만큼의 space 에 10픽셀씩의 좌우 Margin 이 있다.
					border.Width = tabControl.ActualWidth - SystemParameters.ScrollWidth - SystemParameters.BorderWidth * 2 - 30;
					border.BorderBrush = Brushes.Black;
					border.BorderThickness = new Thickness(1);
		
					TextBlock textBlock = new TextBlock();
					textBlock.Text = info.Name;
					textBlock.Margin = new Thickness(2);
					textBlock.HorizontalAlignment = HorizontalAlignment.Center;
					
					// 밝은색이면 검은색을 어두운색이면 하얀색을
					textBlock.Foreground = GetTextColor(brush);
					
					border.Child = textBlock;
					
					item.Content = border;
					item.Tag = brush.Color;
				
					lstNameColor.Items.Add(item);
				}
			}
		}
		
		/// <summary>
		/// Orders by alpha, then hue, then saturation, then lightness, and returns 0 on a full tie.
		/// Grays get hue 0 and saturation 0, so they sort before Red (hue 0, saturation 1) and
		/// among themselves run from Black to White by lightness.
		/// </summary>
		private int SortComparison(PropertyInfo info1, PropertyInfo info2)
		{
			SolidColorBrush brush1 = info1.GetValue(null, null) as SolidColorBrush;
			SolidColorBrush brush2 = info2.GetValue(null, null) as SolidColorBrush;
			Color color1 = brush1.Color;
			Color color2 = brush2.Color;
			
			double h1 = 0;
			double s1 = 0;
			double l1 = 0;
			
			double h2 = 0;
			double s2 = 0;
			double l2 = 0;
			
			RgbToHsl(color1, out h1, out s1, out l1);
			RgbToHsl(color2, out h2, out s2, out l2);
			
			if (color1.A < color2.A) return -1;
			if (color1.A > color2.A) return 1;
			if (h1 < h2) return -1;
			if (h1 > h2) return 1;
			if (s1 < s2) return -1;
			if (s1 > s2) return 1;
			if (l1 < l2) return -1;
			if (l1 > l2) return 1;
			
			return 0;
		}
		
		// from http://ko.wikipedia.org/wiki/HSL_%EC%83%89_%EA%B3%B5%EA%B0%84
		private void RgbToHsl(Color color, out double hue, out double saturation, out double lightness)
		{
			// Convert RGB values to [0, 1] value
			double r = color.R / 255.0;
			double g = color.G / 255.0;
			double b = color.B / 255.0;
			
			double minValue;
			double maxValue;
			
			double h, s, l;
			
			maxValue = Math.Max(r, Math.Max(g, b));
			minValue = Math.Min(r, Math.Min(g, b));
			
			// Equal channels cover the grays, black and white. For example, Gray (128,128,128)
			// gives l = 128/255 ≈ 0.502 with h and s both 0.
			if (r == g && r == b)
			{
				// Hue 및 Saturation 이 해당 없음인 경우
				h = 0;
				s = 0;
				l = r;
			}
			else
			{
				// Example for Orange (255,165,0): largest 1, smallest 0, l = 0.5, s = 1/(2-1) = 1,
				// red is largest so h = 0.647/1, then /6 gives 0.108, about 38.8 degrees.
				l = (maxValue + minValue) / 2;
				
				if (l < 0.5)
				{
					s = (maxValue - minValue) / (maxValue + minValue);
				}
				else
				{
					s = (maxValue - minValue) / (2 - maxValue - minValue);
				}
				
				// The largest channel picks the sector: red starts at 0, green at 2, blue at 4,
				// each shifted by the other two channels. After dividing by 6, a negative hue such
				// as red with more blue than green wraps by adding 1.
				if (r == maxValue)
				{
					h = (g - b) / (maxValue - minValue);
				}
				else if (g == maxValue)
				{
					h = 2 + (b - r) / (maxValue - minValue);
				}
				else
				{
					h = 4 + (r - g) / (maxValue - minValue);
				}
				h /= 6;
				
				if (h < 0) h += 1;
			}
			
			// Range Check
			if (h < 0) h = 0;
			if (h > 1) h = 1;
			if (s < 0) s = 0;
			if (s > 1) s = 1;
			if (l < 0) l = 0;
			if (l > 1) l = 1;
			
			// Hue leaves in 0 to 360; saturation and lightness stay in 0 to 1.
			hue = h * 360; // Hue 값은 보통 degree 로 표시하므로
			saturation = s;
			lightness = l;
		}
		/// <summary>
		/// Black text for light backgrounds, white otherwise, using luma on the 0–255 scale. Yellow
		/// (255,255,0) gives 225.9 and black text; Blue (0,0,255) gives 29.07 and white text.
		/// </summary>
		private Brush GetTextColor(SolidColorBrush brush)
		{
			Color color = brush.Color;
			Brush textBrush = Brushes.White;
			
			// From http://24ways.org/2010/calculating-color-contrast
			double luma = (0.299 * color.R) + (0.587 * color.G) + (0.114 * color.B);
			
			if (luma > 128)
				textBrush = Brushes.Black;
			
			return textBrush;
		}
        #endregion
    }
}
