/*
 * Runs a color dialog that copies the ColorListBox selection into its own SelectedColor property,
 * paints a swatch with the color's text in black or white for contrast, and closes through
 * DialogResult. Every change to SelectedColor passes through the static callback, which wraps the
 * old and new values into a bubbling SelectedColorChanged routed event. OwnerWindow is read only
 * when the window loads, so it must be set before the dialog is shown.
 */
using System.Windows;
using System.Windows.Media;


namespace melnolin.Wpf.Controls
{
    public partial class ColorPicker : Window
    {
		/// <summary>
		/// Read once in Window_Loaded to place the dialog, so later changes have no effect.
		/// </summary>
		public Window OwnerWindow;
		
        #region Public Dependency Properties

        /// <summary>
        /// Defaults to White; WPF calls OnSelectedColorChanged only when a set actually changes the
        /// value, so assigning White first raises no event.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker), new FrameworkPropertyMetadata(Colors.White, OnSelectedColorChanged));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        #endregion Public Dependency Properties

        #region Public Routed Events

        public static readonly RoutedEvent SelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));
        #endregion Public Routed Events

        #region Routed Events

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        #endregion Routed Events

        #region Constructor
        /// <summary>
        /// Initializes a new instance of a ColorPicker Window
        /// </summary>
        public ColorPicker()
        {
            InitializeComponent();
        }
		#endregion Constructor

		#region Event Handlers
        /// <summary>
        /// Called after the window is loaded
        /// Positions the window relative to its owner
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        	if (OwnerWindow != null)
        	{
	        	// Places the dialog 100 units right and 50 units down from the owner's top-left
	        	// corner; an owner at (200, 100) puts it at (300, 150).
	        	this.Left = OwnerWindow.Left + 100;
    	    	this.Top = OwnerWindow.Top + 50;
    	    }
    	    else
    	    {
    	    	WindowStartupLocation = WindowStartupLocation.CenterOwner;
    	    }
        }
        
        private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ColorPicker colorPicker = (ColorPicker)obj;

            // Both values unbox to Color because the property is registered with that type, and
            // the args carry SelectedColorChangedEvent so that RaiseEvent knows which event to
            // route.
            RoutedPropertyChangedEventArgs<Color> eventArgs = new RoutedPropertyChangedEventArgs<Color>((Color)args.OldValue, (Color)args.NewValue, ColorPicker.SelectedColorChangedEvent);

            colorPicker.OnSelectedColorChanged(eventArgs);
        }

        protected virtual void OnSelectedColorChanged(RoutedPropertyChangedEventArgs<Color> args)
        {
            RaiseEvent(args);
        }
        
        /// <summary>
        /// Catches the SelectedColorChanged event of the ColorListBox.
        /// This method sets the values of the controls according to the new selected color
        /// </summary>
        private void ColorListBox_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // Copying the list's color into SelectedColor raises the routed event above whenever
            // the color differs.
            SelectedColor = colorListBox.SelectedColor;

            borderColor.Background = new SolidColorBrush(SelectedColor);
            // The cast holds because Background was set to a SolidColorBrush on the line above.
            txtColor.Foreground = GetTextColor((SolidColorBrush)borderColor.Background);
            // Color.ToString gives the hex form with alpha first, such as #FFFF0000 for red.
            txtColor.Text = SelectedColor.ToString();
        }

        /// <summary>
        /// Called when the OK button is clicked
        /// </summary>        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
        	// Setting DialogResult closes the window and becomes the return value of ShowDialog;
        	// it throws if the window was not shown with ShowDialog.
        	DialogResult = true;
        }

        /// <summary>
        /// Called when the Cancel button is clicked
        /// </summary>        
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        	DialogResult = false;
        }
        #endregion Event Handlers

		#region Private Methods
        /// <summary>
        /// Returns the proper color for text drawing based on the input brush
        /// </summary>
        private Brush GetTextColor(SolidColorBrush brush)
        {
            Color color = brush.Color;
            Brush result = Brushes.White;

            // Weighs the channels by perceived brightness and ignores alpha; the weights sum to 1,
            // so lum runs from 0 to 255. Red (255,0,0) gives 76.2 and keeps white text, yellow
            // (255,255,0) gives 225.9 and switches to black, and mid gray (128,128,128) gives
            // exactly 128, which is not above the limit, so its text stays white.
            double lum = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
            if (lum > 128)
            {
                result = Brushes.Black;
            }

            return result;
        }
		#endregion Private Methods
    }

}
