/*
 * Supplies the three WPF font styles, Normal, Italic and Oblique, as a bindable observable list
 * for choosing a style.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace melnolin.Wpf.TextEditor
{
    class FontStyleData : ObservableCollection<FontStyle>
    {
        public FontStyleData()
        {
            this.Add(FontStyles.Normal);
            this.Add(FontStyles.Italic);
            this.Add(FontStyles.Oblique);
        }
    }
}
