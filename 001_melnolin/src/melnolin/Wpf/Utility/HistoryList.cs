/*
 * Most-recent-first list of strings for combo box history. AddNew moves or inserts a string at the
 * front and trims the list to Capacity, while the inherited Add appends without trimming. Refresh
 * copies the entries into the combo box's Items, and the two string helpers join entries with
 * newlines and split them back apart.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace melnolin.Wpf.Utility
{
	public class HistoryList : Collection<string>
    {
        #region Variables Declaration
		private ComboBox FComboBox;
		private int FCapacity;
		#endregion
		#region Properties
		public int Capacity {
			get { return FCapacity; }
			set { FCapacity = value; }
		}
		#endregion
        #region Constructor and Destructor
        public HistoryList(ComboBox comboBox, int capacity)
        {
			FComboBox = comboBox;
			FCapacity = capacity;
        }
        #endregion

		#region Methods
		/// <summary>
		/// Add the string to the Collection
		/// </summary>
		public void AddNew(string item)
		{
			// Null and empty strings are ignored and duplicates move to the front. With capacity 3
			// and [a,b,c], AddNew("d") gives [d,a,b], then AddNew("b") gives [b,d,a].
			if (string.IsNullOrEmpty(item)) return;
			
			int idx = IndexOf(item);
			
			if (idx >= 0)
			{
				RemoveAt(idx);
			}
			
			Insert(0, item);
			
			// Removes just one item, so a list already over capacity from Add stays over it.
			if (Count > FCapacity)
			{
				RemoveAt(Count-1);
			}
		}

		/// <summary>
		/// Refresh assigned combo box control
		/// </summary>
		public void Refresh()
		{
			// Rebuilds the combo box's Items from scratch in list order.
			FComboBox.Items.Clear();
			for(int i=0;i<Count;i++)
			{
				FComboBox.Items.Add(this[i]);
			}
		}
		
		/// <summary>
		/// 문자열 들을 \n 으로 구분하여 줌......
		/// </summary>
		public string GetNewLineSeparatedString()
		{
			// Joins with "\n" and no trailing separator, e.g. [a,b] gives "a\nb"; GetSplitString
			// splits it back.
			string items = string.Empty;
			
			for(int i=0;i<Count-1;i++)
			{
				items += this[i] + "\n";
			}
			if (Count > 0)
				items += this[Count-1];
			
			return items;
		}
		public string[] GetSplitString(string s)
		{
			string[] items = s.Split('\n');
			
			return items;
		}
		#endregion
    }
}
