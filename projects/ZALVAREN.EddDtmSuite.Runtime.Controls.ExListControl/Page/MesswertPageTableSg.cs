using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	/// <summary>
	/// A page for the ExListControl showing a table-like list with each row having an independent label, value and unit.
	/// </summary>
	public class MesswertPageTableSg : ExListPageBase
	{
		private sgTextBox[] rows;
		private System.Windows.Forms.PictureBox[] picStates;

		private System.ComponentModel.Container components = null;

		/// <summary>Constructor</summary>
		public MesswertPageTableSg()
		{
			InitializeComponent();

			// Starts empty so RowCount and the SetValue bounds checks work before InitTable is
			// called; picStates stays null until then.
			rows = new sgTextBox[0];
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Initialisation
		
		private void InitializeComponent()
		{
			// 
			// MesswertPageTableSg
			// 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "MesswertPageTableSg";
		}

		/// <summary>Initializes the table with a predefined number of static values</summary>
		/// <param name="rowCount">The count of rows shown up in the list</param>
		public void InitTable(int rowCount)
		{
			// initialize arrays
			rows = new sgTextBox[rowCount];
			picStates = new PictureBox[rowCount];

			// initial position
			int t = 8;
			int l = 4;

			// Rows are stacked top to bottom with a 3 pixel gap; t is the running top edge of the
			// next row.
			for (int i = 0; i<rows.Length; i++)
			{
				sgTextBox txtBx = new sgTextBox(Format.None, 1000);
				this.Controls.Add(txtBx);

				txtBx.Format = Format.Exp;
				txtBx.Left = l;
				txtBx.Top = t;
				// Row width leaves a 4 pixel margin on each side plus 20 pixels on the right; with
				// a page 300 wide a row is 272 wide. The width comes from the current page width,
				// so call this after the page has its final size; the right anchor keeps later
				// resizes in step.
				txtBx.Width = this.Width - 2*l - 20;
				txtBx.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;

				txtBx.Readonly = true;
				txtBx.Label = "Test";
				txtBx.CurrentValue = "---";
				txtBx.BackColor = Color.FromArgb(230, 230, 230);
				txtBx.Indent = Indent.Left;
				txtBx.EditSize = EditSize.Small;
				txtBx.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
				// RecalcLayout comes after all layout-relevant properties are set so Height is
				// final before it is used to place the next row.
				txtBx.RecalcLayout();

				rows[i] = txtBx;
                
				t += txtBx.Height + 3;
			}

			// minimalHeight ends as the bottom of the last row plus the gap; with no rows it stays
			// at the starting offset of 8.
			minimalHeight = t;
		}

		#endregion

		#region public interface

		/// <summary>Sets the value for one of the rows</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="data">The value</param>
		public void SetValue(int row, string data)
		{
			// Out-of-range indexes, including any call before InitTable, are ignored silently.
			if (row >= 0 && row < rows.Length)
			{
				rows[row].CurrentValue = data;
				// Setting a value without a status clears any status icon and hover text left from
				// an earlier call.
				rows[row].MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
				rows[row].MeasValueStatusSymbolInfo = "";
			}
		}

		/// <summary>Sets a value in one of the rows</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="label">The label </param>
		/// <param name="data">The value</param>
		public void SetValue(int row, string label, string data)
		{
			if (row >= 0 && row < rows.Length)
			{
				rows[row].Label = label;
				rows[row].CurrentValue = data;
				rows[row].MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
				rows[row].MeasValueStatusSymbolInfo = "";
			}
		}

		/// <summary>Sets a value in one of the rows</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="label">The label </param>
		/// <param name="data">The value</param>
		/// <param name="unit">The unit</param>
		/// <param name="status">The status</param>
		/// <param name="statusInfo">Additional Status-Info for mouse hover</param>
		public void SetValue(int row, string label, string data, string unit, MeasValueStatusSymbol status, string statusInfo)
		{
			// only show wenn index is in bounds
			if (row >= 0 && row < rows.Length)
			{

                rows[row].Label = label;
				rows[row].CurrentValue = data;
				rows[row].CurrentUnit = unit;
				rows[row].MeasValueStatus = status;
				rows[row].MeasValueStatusSymbolInfo = statusInfo;
			}
		}

		/// <summary>Sets the tool tip for a row</summary>
		/// <param name="row">The row index [0..RowCount]</param>
		/// <param name="text">The tool tip text</param>
		public void SetToolTip(int row, string text)
		{
			// only show wenn index is in bounds
			if (row >= 0 && row < rows.Length) rows[row].ToolTip = text;
		}

		/// <summary>
		/// Sets the color of the label text. 
		/// Be aware this method is broken and it sets the color of the value text.
		/// To work correct the underlying sgTextBox must implement LabelForeColor.
		/// </summary>
		/// <param name="row">Row index</param>
		/// <param name="color">Text color to set.</param>
		public void SetForeColor(int row, Color color)
		{
			// only show wenn index is in bounds
			if (row >= 0 && row < rows.Length)
             {
                // Only the value colour is changed here, as the summary above warns.
                rows[row].ValueForeColor = color;
            }
		}

		/// <summary>Gets the count of rows</summary>
		public int RowCount
		{
			get { return rows.Length; }
		}

		#endregion
	}
}
