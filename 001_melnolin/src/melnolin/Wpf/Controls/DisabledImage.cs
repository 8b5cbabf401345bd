/*
 * Image that swaps its bitmap for a grayscale copy while IsEnabled is false and swaps back when
 * re-enabled, keeping the color bitmap inside the gray one instead of in a field.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace melnolin.Wpf.Controls{
	public class DisabledImage : Image{
		static DisabledImage(){

			IsEnabledProperty.OverrideMetadata( typeof( DisabledImage ), 
				new FrameworkPropertyMetadata( true, OnIsEnabledPropertyChanged ) );
		}

		private static void OnIsEnabledPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args ){
			var di = obj as DisabledImage;
			if( di == null || di.Source == null ) return;

			var newValue = Convert.ToBoolean( args.NewValue );
			if( newValue == false ){
				var clone = di.Source.Clone();
				// Gray32Float carries no alpha, so the color clone used as an opacity mask keeps
				// transparent pixels transparent.
				di.Source = new FormatConvertedBitmap( (BitmapSource)clone, PixelFormats.Gray32Float, null, 0 );
				di.OpacityMask = new ImageBrush( clone );
			} else if( di.Source is FormatConvertedBitmap ){
				di.Source = ((FormatConvertedBitmap)di.Source).Source;
				di.OpacityMask = null;
			}
		}
	}
}
