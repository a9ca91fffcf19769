/*
 * Returns the colour to use for the cell at a given row and column.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public delegate Color delegateGetColorRowCol(int row, int col);
}
