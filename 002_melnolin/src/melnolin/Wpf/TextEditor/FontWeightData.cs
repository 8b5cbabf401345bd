/*
 * Supplies the Normal and Bold font weights as a bindable observable list; these are the only
 * weights the editor reads back from a file.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace melnolin.Wpf.TextEditor
{
    class FontWeightData : ObservableCollection<FontWeight>
    {
        public FontWeightData()
        {
            this.Add(FontWeights.Normal);
            this.Add(FontWeights.Bold);
        }
    }
}
