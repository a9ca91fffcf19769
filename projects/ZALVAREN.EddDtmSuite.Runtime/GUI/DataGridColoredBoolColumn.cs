using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Check box column whose cells take their back colour from the grid (delegateGetColorRowCol).
	/// </summary>
	public class DataGridColoredBoolColumn : DataGridBoolColumn
	{
		private delegateGetColorRowCol getColorRowCol;
		private int column;

		public DataGridColoredBoolColumn(delegateGetColorRowCol getColorRowCol, int column)
		{
			this.getColorRowCol = getColorRowCol;
			this.column = column;
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			using (Brush brush = new SolidBrush(getColorRowCol(rowNum, column)))
				base.Paint(g, bounds, source, rowNum, brush, foreBrush, alignToRight);
		}
	}
}
