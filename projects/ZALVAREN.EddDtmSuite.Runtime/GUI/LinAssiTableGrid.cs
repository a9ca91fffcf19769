using System.Data;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// The data table of the linearisation table pages, in the column order the pages index
	/// (colVsX 0, colVsY 1, colDist 2, colFh 3, colAbglPc 4, colLinPc 5, colScaled 6, "Id"), and
	/// the scaling lists of the assistant's pages.
	/// </summary>
	internal static class LinAssiTableGrid
	{
		/// <summary>
		/// Binds a new table "LinTank" with its column styles and captions to the grid and hands
		/// the row events to the page; the units and formats are the device's length unit and
		/// ltm's scaling. Returns the table style.
		/// </summary>
		internal static DataGridTableStyle Bind(DataGridWithVertScrollBar grid, ViewSettings viewSettings, DtmMethodArgument arg,
			LinTabManagerBase ltm, out string lengthUnit, out string volumeUnit, out string lengthFmt, out string volumeFmt,
			DataRowChangeEventHandler rowChanged, DataRowChangeEventHandler rowDeleting)
		{
			P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			LinTabManagerBase.GetUnits(arg, arg.Variables.GetVariable(f.GetParNameScalingUnit(arg)).ValueInt, out lengthUnit, out volumeUnit, out lengthFmt);
			volumeFmt = "0." + "".PadRight(ltm.ScalingFormat, '0');
			DataTable tt = new DataTable("LinTank");
			foreach (string name in new string[] { "X", "Y", "Distance", "FillHeight", "AdjPercent", "AdjLinPercent", "Scaled" })
				tt.Columns.Add(name, typeof(double));
			tt.Columns.Add("Id", typeof(int));
			tt.Columns["X"].Caption = arg.Dictionary.Text("2003") + " [" + lengthUnit + "]";
			tt.Columns["Y"].Caption = arg.Dictionary.Text("2610") + " [" + volumeUnit + "]";
			tt.Columns["Scaled"].Caption = arg.Dictionary.Text("10") + " [" + volumeUnit + "]";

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

		/// <summary>Fills the scaling unit (volume units) and format lists and selects ltm's.</summary>
		internal static void FillScaling(P3Functions func, DtmMethodArgument arg, LinTabManagerBase ltm, sgDropdownList unit, sgDropdownList format)
		{
			foreach (SelctionListItem l in func.ScalingUnitsList(arg, 2).Items)
				unit.Add(l.NumValue, l.Label);
			unit.CurrentValueId = ltm.ScalingUnit;
			foreach (SelctionListItem l in func.SkalierungFormat().Items)
				format.Add(l.NumValue, l.Label);
			format.CurrentValueId = ltm.ScalingFormat;
		}
	}
}
