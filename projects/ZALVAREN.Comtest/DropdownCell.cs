/*
 * Lets a grid cell be edited with a DropdownComboEditingControl: each time editing starts, the
 * control is refilled from the cell's string list and shows the cell's current text, and every
 * text change marks the cell dirty so the grid treats it as edited.
 */
using System;
using System.Windows.Forms;

namespace ZALVAREN.Comtest
{
	public class DropdownCell : DataGridViewTextBoxCell
	{
		private string[] list;
		private bool isBitEnum;


		public string[] ListItems
		{
			get { return list; }
			set { list = value; }
		}


		public DropdownCell(string[] list, bool isBitEnum)
		{
			this.list = list;
			this.isBitEnum = isBitEnum;
		}


		public override void InitializeEditingControl(int rowIndex, object 
                            initialFormattedValue, DataGridViewCellStyle 
                            dataGridViewCellStyle) 
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, 
                                          dataGridViewCellStyle);
			DropdownComboEditingControl ctl = this.DataGridView.EditingControl as 
                                          DropdownComboEditingControl;
			// A null list returns before the items are cleared or the text is set, so no
			// text-change handler is attached either.
			if (list == null) return;
			ctl.Items.Clear();
			for (int i = 0; i < list.Length; i++)
			{
				ctl.Items.Add(list[i]);
			}		
			ctl.Text = (string)initialFormattedValue;
			ctl.TextChanged += new EventHandler(ctl_TextChanged);
		}


		private void ctl_TextChanged(object sender, EventArgs e)
		{
			if (this.DataGridView == null) return;
			DropdownComboEditingControl ctl = 
                 this.DataGridView.EditingControl as DropdownComboEditingControl;
			if (ctl == null) return;
			// Flagging the control and notifying the grid makes the grid see the current cell as
			// holding an uncommitted change.
			ctl.EditingControlValueChanged = true;
			this.DataGridView.NotifyCurrentCellDirty(true);
		}


		public override Type EditType
		{
			get
			{
				return typeof(DropdownComboEditingControl);
			}
		}


		public override Type ValueType {
			get
			{
				return typeof(string);
			}
			
		}
	}

}
