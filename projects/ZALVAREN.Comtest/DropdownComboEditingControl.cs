/*
 * Combo box used as a grid cell editor. The grid reads and writes the value as the box's text,
 * copies the cell style onto it and asks it which keys to keep. The row index and the changed flag
 * are only stored here; the control never sets them itself, so the grid sets them through the
 * properties and reads them back.
 */
using System;
using System.Windows.Forms;

namespace ZALVAREN.Comtest
{
	/// <summary>
	/// Combo box that DropdownCell hosts in the grid for editing enum values.
	/// </summary>
	public class DropdownComboEditingControl : ComboBox, IDataGridViewEditingControl
	{
		private DataGridView dataGridView;
		private bool valueChanged = false;
		private int rowIndex;

		public object EditingControlFormattedValue
		{
			get { return this.Text; }
			// A value that is not a string is set as null text.
			set { this.Text = value as string; }
		}

		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			// The error context is ignored, so parsing and display get the same text.
			return EditingControlFormattedValue;
		}

		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			this.Font = dataGridViewCellStyle.Font;
			this.ForeColor = dataGridViewCellStyle.ForeColor;
			this.BackColor = dataGridViewCellStyle.BackColor;
		}

		public int EditingControlRowIndex
		{
			get { return rowIndex; }
			set { rowIndex = value; }
		}

		public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
		{
			// The combo box keeps the keys it needs to move in its list and its text.
			switch (key & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
				default:
					// For any other key the grid's choice decides: the control takes the key only
					// if the grid does not want it.
					return !dataGridViewWantsInputKey;
			}
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
			// With selectAll false, the caret and selection stay as they are.
			if (selectAll) this.SelectAll();
		}

		public bool RepositionEditingControlOnValueChange
		{
			// The box keeps its position and size when the value changes.
			get { return false; }
		}

		public DataGridView EditingControlDataGridView
		{
			get { return dataGridView; }
			set { dataGridView = value; }
		}

		public bool EditingControlValueChanged
		{
			get { return valueChanged; }
			set { valueChanged = value; }
		}

		public Cursor EditingPanelCursor
		{
			get { return base.Cursor; }
		}
	}
}
