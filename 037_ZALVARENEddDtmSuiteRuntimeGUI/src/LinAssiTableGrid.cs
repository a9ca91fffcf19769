using System.Data;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// The data table of the linearisation table pages, in the column order the pages index
	/// (colVsX 0, colVsY 1, colDist 2, colFh 3, colAbglPc 4, colLinPc 5, colScaled 6, "Id").
	/// </summary>
	internal static class LinAssiTableGrid
	{
		/// <summary>
		/// Binds a new table "LinTank" with its column styles to the grid and hands the row
		/// events to the page; returns the table style.
		/// </summary>
		internal static DataGridTableStyle Bind(DataGridWithVertScrollBar grid, ViewSettings viewSettings, string lengthFmt,
			string volumeFmt, DataRowChangeEventHandler rowChanged, DataRowChangeEventHandler rowDeleting)
		{
			DataTable tt = new DataTable("LinTank");
			foreach (string name in new string[] { "X", "Y", "Distance", "FillHeight", "AdjPercent", "AdjLinPercent", "Scaled" })
				tt.Columns.Add(name, typeof(double));
			tt.Columns.Add("Id", typeof(int));

			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = "LinTank";
			if (viewSettings != null)
				grid.SelectionBackColor = viewSettings.TableSelectionBackColor;
			delegateGetColorRowCol del = new delegateGetColorRowCol(grid.MyGetColorRowCol);
			for (int i = 0; i < tt.Columns.Count; i++)
			{
				DataGridColoredTextBoxColumn c = new DataGridColoredTextBoxColumn(del, i);
				c.MappingName = tt.Columns[i].ColumnName;
				c.NullText = "";
				c.Width = 100;
				c.Alignment = HorizontalAlignment.Right;
				c.Format = i == 1 || i == 6 ? volumeFmt : i == 4 || i == 5 ? "0.00" : lengthFmt;
				style.GridColumnStyles.Add(c);
			}
			grid.DataSource = tt;
			grid.TableStyles.Add(style);
			tt.RowChanged += rowChanged;
			tt.RowDeleting += rowDeleting;
			return style;
		}
	}
}
