using System.Windows;

namespace XshdCustomizer {
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application {
	}
}
