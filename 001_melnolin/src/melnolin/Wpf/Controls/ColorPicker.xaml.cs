/*
 * Dialog window that hosts a ColorListBox and mirrors its selection into its own SelectedColor. It
 * shows the chosen color as a swatch whose text is the color's hex value. Like the list box, its
 * SelectedColor change callback raises a bubbling SelectedColorChanged routed event. OK and Cancel
 * only set DialogResult, so the caller reads SelectedColor after ShowDialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace melnolin.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for ColorPicker.xaml
	/// </summary>
	public partial class ColorPicker : Window
	{
		#region Members
        // These are Property(Event) Object
		public static readonly DependencyProperty SelectedColorProperty;
		public static readonly RoutedEvent SelectedColorChangedEvent;
		
		/// <summary>
		/// Public field read only on Loaded for placement, so it must be set before the window is
		/// shown.
		/// </summary>
		public Window OwnerWindow;
		#endregion
		#region Properties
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
		#region Constructor and Destructor
		public ColorPicker()
        {
            InitializeComponent();
        }
        static ColorPicker()
        {
			SelectedColorProperty = DependencyProperty.Register("SelectedColor",
				typeof(Color),
				typeof(ColorPicker),
				new FrameworkPropertyMetadata(Colors.White, OnSelectedColorChanged));

			SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged",
				RoutingStrategy.Bubble,
				typeof(RoutedPropertyChangedEventHandler<Color>),
				typeof(ColorPicker));
		}
		#endregion
		#region Methods
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
			if (OwnerWindow != null)
			{
				// Puts the window 200 pixels right of and 50 pixels below the owner's top-left
				// corner.
				Left = OwnerWindow.Left + 200;
				Top = OwnerWindow.Top + 50;
			}
			else
			{
		    	WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
        }
		
		private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			ColorPicker _object = (ColorPicker)obj;
			RoutedPropertyChangedEventArgs<Color> _args = new RoutedPropertyChangedEventArgs<Color>((Color)args.OldValue, (Color)args.NewValue, SelectedColorChangedEvent);
			_object.OnSelectedColorChanged(_args);
		}
		
		// Use for RoutedEvent
		protected virtual void OnSelectedColorChanged(RoutedPropertyChangedEventArgs<Color> args)
		{
			RaiseEvent(args);
		}
		
		private void ColorListBox_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
		{
			// Copies the list box's current value, which equals e.NewValue when its event fires;
			// this also raises this window's own SelectedColorChanged.
			SelectedColor = colorListBox.SelectedColor;
			txtColor.Background = new SolidColorBrush(SelectedColor);
			txtColor.Foreground = GetTextColor(txtColor.Background as SolidColorBrush);
			// Color.ToString gives the #AARRGGBB form, e.g. "#FFFF0000" for red.
			txtColor.Text = SelectedColor.ToString();
		}
		
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
		
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
		/// <summary>
		/// Same luma rule as in ColorListBox. The threshold is strict, so Gray (128,128,128) has
		/// luma 128 and gets white text.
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
