/*
 * Toggle counterpart of the flat tool button. The constructor builds, in code, a Grid template
 * with a Border named PART_Border beneath a ContentPresenter, plus triggers that recolor that
 * border on hover, press and checked state. It applies the template through a per-instance 22x22
 * style. Changing ImageSource, ImageWidth or ImageHeight rebuilds a DisabledImage as the Content,
 * so the icon grays when the button is disabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace melnolin.Wpf.Controls {
	public class ToolToggleButtonEx : ToggleButton {

		/// <summary>
		/// Current icon; replaced, not modified, on every image property change.
		/// </summary>
		private DisabledImage FImage;

		public static readonly DependencyProperty ImageSourceProperty;
		public static readonly DependencyProperty ImageWidthProperty;
		public static readonly DependencyProperty ImageHeightProperty;

		public ImageSource ImageSource {
			get{ return (ImageSource)GetValue( ImageSourceProperty );}
			set{ SetValue( ImageSourceProperty, value );}
		}
		public double ImageWidth {
			get{ return (double)GetValue( ImageWidthProperty );}
			set{ SetValue( ImageWidthProperty, value );}
		}
		public double ImageHeight {
			get{ return (double)GetValue( ImageHeightProperty );}
			set{ SetValue( ImageHeightProperty, value );}
		}

		static ToolToggleButtonEx() {

			ImageSourceProperty = DependencyProperty.Register( "ImageSource", typeof( ImageSource ), typeof( ToolToggleButtonEx ), new FrameworkPropertyMetadata( null ) );
			// 16.0 is a double literal because a default must match the registered double type, or
			// Register throws.
			ImageWidthProperty = DependencyProperty.Register( "ImageWidth", typeof( double ), typeof( ToolToggleButtonEx ),
				new FrameworkPropertyMetadata( 16.0 ) );
			ImageHeightProperty = DependencyProperty.Register( "ImageHeight", typeof( double ), typeof( ToolToggleButtonEx ),
				new FrameworkPropertyMetadata( 16.0 ) );
		}

		private SolidColorBrush FNormalBorderBrush = System.Windows.Media.Brushes.Transparent;
		private SolidColorBrush FNormalBackgroundBrush = System.Windows.Media.Brushes.Transparent;

		private SolidColorBrush FMouseOverBorderBrush = System.Windows.Media.Brushes.DodgerBlue;
		private SolidColorBrush FMouseOverBackgroundBrush = System.Windows.Media.Brushes.PaleTurquoise;

		private SolidColorBrush FPressedBorderBrush = System.Windows.Media.Brushes.DodgerBlue;
		private SolidColorBrush FPressedBackgroundBrush = System.Windows.Media.Brushes.SkyBlue;

		/// <summary>
		/// Colors for the checked state; like the other brushes they are read once by the
		/// constructor, so reassigning a field later leaves an existing template unchanged.
		/// </summary>
		private SolidColorBrush FCheckedBorderBrush = System.Windows.Media.Brushes.Orange;
		private SolidColorBrush FCheckedBackgroundBrush = System.Windows.Media.Brushes.Wheat;


		public ToolToggleButtonEx() {
			var borderFactory = new FrameworkElementFactory( typeof( Border ) );
			// Setters find this Border by the name PART_Border; the TargetName strings in all
			// three triggers must match it.
			borderFactory.Name = "PART_Border";
			borderFactory.SetValue( Control.BorderThicknessProperty, new Thickness( 1 ) );
			borderFactory.SetValue( Control.BackgroundProperty, FNormalBackgroundBrush );
			borderFactory.SetValue( Control.BorderBrushProperty, FNormalBorderBrush );

			var presenterFactory = new FrameworkElementFactory( typeof( ContentPresenter ) );

			var panelFactory = new FrameworkElementFactory( typeof( Grid ) );
			// The presenter is appended after the border so the icon draws above its background in
			// the shared Grid cell.
			panelFactory.AppendChild( borderFactory );
			panelFactory.AppendChild( presenterFactory );

			var template = new ControlTemplate( typeof( ToolToggleButtonEx ) );
			template.VisualTree = panelFactory;

			var mouseOverTrigger = new Trigger();
			mouseOverTrigger.Property = UIElement.IsMouseOverProperty;
			mouseOverTrigger.Value = true;
			mouseOverTrigger.Setters.Add( new Setter( Control.BorderBrushProperty, FMouseOverBorderBrush, "PART_Border" ) );
			mouseOverTrigger.Setters.Add( new Setter( Control.BackgroundProperty, FMouseOverBackgroundBrush, "PART_Border" ) );

			var pressedTrigger = new Trigger();
			// Button.IsPressedProperty is the ButtonBase property reached through Button, so it
			// also tracks this ToggleButton.
			pressedTrigger.Property = Button.IsPressedProperty;
			pressedTrigger.Value = true;
			pressedTrigger.Setters.Add( new Setter( Control.BorderBrushProperty, FPressedBorderBrush, "PART_Border" ) );
			pressedTrigger.Setters.Add( new Setter( Control.BackgroundProperty, FPressedBackgroundBrush, "PART_Border" ) );

			var checkedTrigger = new Trigger();
			checkedTrigger.Property = ToggleButton.IsCheckedProperty;
			// IsChecked is a nullable bool and only true matches, so an indeterminate (null) state
			// gets no checked colors.
			checkedTrigger.Value = true;
			checkedTrigger.Setters.Add( new Setter( Control.BorderBrushProperty, FCheckedBorderBrush, "PART_Border" ) );
			checkedTrigger.Setters.Add( new Setter( Control.BackgroundProperty, FCheckedBackgroundBrush, "PART_Border" ) );

			template.Triggers.Add( mouseOverTrigger );
			template.Triggers.Add( pressedTrigger );
			// Later triggers win, so checked beats hover and press: a checked button under the
			// mouse shows Orange on Wheat instead of DodgerBlue on PaleTurquoise, while an
			// unchecked one being pressed shows SkyBlue.
			template.Triggers.Add( checkedTrigger );

			var style = new Style( typeof( ToolToggleButtonEx ) );
			style.Setters.Add( new Setter( FrameworkElement.WidthProperty, 22.0 ) );
			style.Setters.Add( new Setter( FrameworkElement.HeightProperty, 22.0 ) );
			style.Setters.Add( new Setter( UIElement.SnapsToDevicePixelsProperty, true ) );
			// OverridesDefaultStyle stops the theme style from adding its own chrome.
			style.Setters.Add( new Setter( FrameworkElement.OverridesDefaultStyleProperty, true ) );
			style.Setters.Add( new Setter( Control.TemplateProperty, template ) );
			Style = style;

			ToolTipService.SetShowOnDisabled( this, true );
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			base.OnPropertyChanged( e );

			if( e.Property == ImageSourceProperty || e.Property == ImageWidthProperty ||
				e.Property == ImageHeightProperty ) {
				UpdateImage();
			}
		}

		/// <summary>
		/// Creates a fresh DisabledImage on each call, even for a null ImageSource, and sets it as
		/// Content; Stretch.Uniform fits the icon into ImageWidth by ImageHeight without
		/// distortion.
		/// </summary>
		private void UpdateImage() {
			FImage = new DisabledImage();
			FImage.Width = ImageWidth;
			FImage.Height = ImageHeight;
			FImage.Stretch = Stretch.Uniform;
			FImage.Source = ImageSource;
			FImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			FImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

			Content = FImage;
		}

	}
}
