/*
 * Shows WPF's predefined brushes as two lists of labelled colour swatches: one sorted by alpha,
 * then hue, saturation and lightness, and one left unsorted. Both lists are rebuilt on Loaded, and
 * each item keeps its Color in Tag. Picking an item in either list writes that colour to the
 * SelectedColor dependency property. Its change callback wraps the old and new values into a
 * bubbling SelectedColorChanged routed event. Setting SelectedColor from code raises the same
 * event but does not select any list item.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace melnolin.Wpf.Controls
{
	/// <summary>
	/// ColorListBoxControl.xaml の相互作用ロジック
	/// </summary>
	public partial class ColorListBox : UserControl
	{
		#region Dependency Properties

		/// <summary>SelectedColor 依存関係プロパティ。</summary>
		public static readonly DependencyProperty SelectedColorProperty =
			DependencyProperty.Register("SelectedColor",
										typeof(Color),
										typeof(ColorListBox),
										new FrameworkPropertyMetadata(Colors.White, OnSelectedColorChanged));

		/// <summary>SelectedColor プロパティ。</summary>
		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		#endregion Dependency Properties

		#region Routed Events

		/// <summary>SelectedColorChanged ルーティング済みイベント識別子。</summary>
		public static readonly RoutedEvent SelectedColorChangedEvent =
			EventManager.RegisterRoutedEvent("SelectedColorChanged",
											 RoutingStrategy.Bubble,
											 typeof(RoutedPropertyChangedEventHandler<Color>),
											 typeof(ColorListBox));

		/// <summary>SelectedColorChanged ルーティング済みイベント。</summary>
		public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
		{
			add { AddHandler(SelectedColorChangedEvent, value); }
			remove { RemoveHandler(SelectedColorChangedEvent, value); }
		}

		#endregion Routed Events

		public ColorListBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Swatch widths come from tabControl.ActualWidth, which stays 0 until layout has run, so
		/// the setup is deferred to Loaded instead of the constructor. Loaded can fire again when
		/// the control is re-added to a tree, and each setup clears its list first so items are not
		/// duplicated.
		/// </summary>
		private void userControl_Loaded(object sender, RoutedEventArgs e)
		{
			SetupWebColorListBox();
			SetupNameColorListBox();
		}

		private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var listBox = sender as ListBox;

			// SelectedIndex is -1 when a selection is cleared, for example by Items.Clear during
			// setup. Those events are ignored, so SelectedColor keeps its last value.
			if (listBox != null && listBox.SelectedIndex >= 0)
			{
				var index = listBox.SelectedIndex;
				ListBoxItem selectedItem = null;

				// Both lists share this handler, and the sender's Name picks which Items to read.
				// Any sender not named lstWebColor is read as lstNameColor.
				if (listBox.Name == "lstWebColor")
				{
					selectedItem = lstWebColor.Items[index] as ListBoxItem;
				}
				else
				{
					selectedItem = lstNameColor.Items[index] as ListBoxItem;
				}

				// WPF calls the change callback only when the value really differs, so picking the
				// same colour in the other list raises no event.
				SelectedColor = (Color)selectedItem.Tag;
			}
		}

		private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var colorListBox = (ColorListBox)obj;

			// The static metadata callback forwards to the virtual overload below, so derived
			// classes can intercept the change.
			var evnt = new RoutedPropertyChangedEventArgs<Color>((Color)args.OldValue, (Color)args.NewValue, SelectedColorChangedEvent);
			colorListBox.OnSelectedColorChanged(evnt);
		}

		protected virtual void OnSelectedColorChanged(RoutedPropertyChangedEventArgs<Color> args)
		{
			RaiseEvent(args);
		}

		private void SetupWebColorListBox()
		{
			var type = typeof(Brushes);
			var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;
			var properties = type.GetProperties(flags);

			// 色の並び替え
			Array.Sort(properties, SortComparison);

			lstWebColor.Items.Clear();
			foreach (var info in properties)
			{
				var brush = info.GetValue(null, null) as SolidColorBrush;
				if (brush == Brushes.Transparent)
				{
					continue;
				}

				var item = new ListBoxItem();
				var border = new Border();
				border.Background = brush;
				border.CornerRadius = new CornerRadius(2);
				border.Margin = new Thickness(10, 2, 10, 2);
				// Example: ActualWidth 300, ScrollWidth 17 and BorderWidth 1 give 300 - 17 - 2 -
				// 30 = 251.
				border.Width = tabControl.ActualWidth - SystemParameters.ScrollWidth - (SystemParameters.BorderWidth * 2) - 30;
				border.BorderBrush = Brushes.Black;
				border.BorderThickness = new Thickness(1);
				var text = new TextBlock();
				text.Text = info.Name;
				text.Margin = new Thickness(2);
				text.HorizontalAlignment = HorizontalAlignment.Center;
				text.Foreground = GetTextColor(brush);

				border.Child = text;

				item.Content = border;
				// listBox_SelectionChanged reads this Tag back as the selected colour.
				item.Tag = brush.Color;
				lstWebColor.Items.Add(item);
			}
		}

		private void SetupNameColorListBox()
		{
			var type = typeof(Brushes);
			var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;
			// Same construction as SetupWebColorListBox, but without Array.Sort, so items keep the
			// order GetProperties returns.
			var properties = type.GetProperties(flags);

			lstNameColor.Items.Clear();
			foreach (var info in properties)
			{
				var brush = info.GetValue(null, null) as SolidColorBrush;
				if (brush == Brushes.Transparent)
				{
					continue;
				}

				var item = new ListBoxItem();
				var border = new Border();
				border.Background = brush;
				border.CornerRadius = new CornerRadius(2);
				border.Margin = new Thickness(10, 2, 10, 2);
				border.Width = tabControl.ActualWidth - SystemParameters.ScrollWidth - (SystemParameters.BorderWidth * 2) - 30;
				border.BorderBrush = Brushes.Black;
				border.BorderThickness = new Thickness(1);
				var text = new TextBlock();
				text.Text = info.Name;
				text.Margin = new Thickness(2);
				text.HorizontalAlignment = HorizontalAlignment.Center;
				text.Foreground = GetTextColor(brush);

				border.Child = text;

				item.Content = border;
				item.Tag = brush.Color;
				lstNameColor.Items.Add(item);
			}
		}

		/// <summary>
		/// Property 色比較
		/// </summary>
		private int SortComparison(System.Reflection.PropertyInfo info1, System.Reflection.PropertyInfo info2)
		{
			var brush1 = info1.GetValue(null, null) as SolidColorBrush;
			var brush2 = info2.GetValue(null, null) as SolidColorBrush;
			var color1 = brush1.Color;
			var color2 = brush2.Color;

			double hue1 = 0, saturation1 = 0, lightness1 = 0;
			double hue2 = 0, saturation2 = 0, lightness2 = 0;
			RgbToHsl(color1, ref hue1, ref saturation1, ref lightness1);
			RgbToHsl(color2, ref hue2, ref saturation2, ref lightness2);

			// Ascending by alpha, then hue in degrees, saturation and lightness. Gray
			// (128,128,128) has hue 0 and saturation 0, while Red has hue 0 and saturation 1, so
			// Gray sorts first.
			if (color1.A < color2.A)
			{
				return -1;
			}
			else if (color1.A > color2.A)
			{
				return 1;
			}
			else
			{
				if (hue1 < hue2)
				{
					return -1;
				}
				else if (hue1 > hue2)
				{
					return 1;
				}
				else
				{
					if (saturation1 < saturation2)
					{
						return -1;
					}
					else if (saturation1 > saturation2)
					{
						return 1;
					}
					else
					{
						if (lightness1 < lightness2)
						{
							return -1;
						}
						else if (lightness1 > lightness2)
						{
							return 1;
						}
						else
						{
							return 0;
						}
					}
				}
			}

		}

		/// <summary>
		/// RGB → HSL に変換する
		/// </summary>
		private void RgbToHsl(System.Windows.Media.Color color, ref double hue, ref double saturation, ref double lightness)
		{
			double r = color.R / 255.0;
			double g = color.G / 255.0;
			double b = color.B / 255.0;

			double h, s, l;

			var max = Math.Max(r, Math.Max(g, b));
			var min = Math.Min(r, Math.Min(g, b));

			// Equal channels mean a gray, which has no hue or saturation, and its lightness is the
			// channel value.
			if ((r == g) && (r == b))
			{
				h = 0;
				s = 0;
				l = r;
			}
			else
			{
				l = (min + max) / 2.0;
				if (l < 0.5)
				{
					s = (max - min) / (max + min);
				}
				else
				{
					s = (max - min) / (2.0 - max - min);
				}

				// The hue sector follows the largest channel. For pure green (0,1,0): h = 2 + 0 =
				// 2, then 2 / 6 × 360 = 120°.
				if (r == max)
				{
					h = (g - b) / (max - min);
				}
				else
				{
					if (g == max)
					{
						h = 2.0 + (b - r) / (max - min);
					}
					else
					{
						h = 4.0 + (r - g) / (max - min);
					}
				}

				h /= 6.0;

				// A red-dominant colour with blue above green goes negative. For (1,0,0.5): h =
				// -0.5, then /6 ≈ -0.083, +1 ≈ 0.917, which is 330°.
				if (h < 0.0)
				{
					h += 1.0;
				}
			}

			// Clamps each value into 0–1 before hue is scaled to degrees.
			if (h < 0) h = 0;
			if (h > 1) h = 1;
			if (s < 0) s = 0;
			if (s > 1) s = 1;
			if (l < 0) l = 0;
			if (l > 1) l = 1;

			hue = h * 360;
			saturation = s;
			lightness = l;
		}

		/// <summary>
		/// 背景色に合わせた文字色で返す
		/// </summary>
		private Brush GetTextColor(SolidColorBrush brush)
		{
			var rgb = brush.Color;
			var textBrush = Brushes.White;

			// Weighted luma on 0–255 channels picks black text on light backgrounds. Yellow
			// (255,255,0) gives about 226, so the text is black. Navy (0,0,128) gives about 15, so
			// the text stays white.
			double L = 0.299 * rgb.R + 0.587 * rgb.G + 0.114 * rgb.B;
			if (L > 128)
			{
				textBrush = Brushes.Black;
			}

			return textBrush;
		}
	}
}
