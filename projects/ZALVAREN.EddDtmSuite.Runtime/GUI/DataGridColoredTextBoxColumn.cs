using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Text column whose cells take their back colour from the grid (delegateGetColorRowCol),
	/// optionally with a context menu on its edit box.
	/// </summary>
	public class DataGridColoredTextBoxColumn : DataGridTextBoxColumn
	{
		private delegateGetColorRowCol getColorRowCol;
		private int column;

		public DataGridColoredTextBoxColumn(delegateGetColorRowCol getColorRowCol, int column)
		{
			this.getColorRowCol = getColorRowCol;
			this.column = column;
		}

		public DataGridColoredTextBoxColumn(delegateGetColorRowCol getColorRowCol, int column, ContextMenu contextMenu)
			: this(getColorRowCol, column)
		{
			TextBox.ContextMenu = contextMenu;
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			using (Brush brush = new SolidBrush(getColorRowCol(rowNum, column)))
				base.Paint(g, bounds, source, rowNum, brush, foreBrush, alignToRight);
		}
	}
}
