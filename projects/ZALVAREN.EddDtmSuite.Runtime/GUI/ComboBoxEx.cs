using System.Collections.Generic;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Combo box whose items carry a numeric value beside their text.
	/// </summary>
	public class ComboBoxEx : ComboBox
	{
		private readonly List<int> values = new List<int>();

		public ComboBoxEx()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		/// <summary>Adds an item shown as text that stands for value.</summary>
		public void AddItemEx(string text, int value)
		{
			Items.Add(text);
			values.Add(value);
		}

		/// <summary>Selects the item that stands for value (none if there is no such item).</summary>
		public void SetListEx(int value)
		{
			SelectedIndex = values.IndexOf(value);
		}

		/// <summary>Value of the selected item, -1 if none is selected.</summary>
		public int ListEx()
		{
			return SelectedIndex < 0 ? -1 : values[SelectedIndex];
		}
	}
}
