using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Linearisation table of the Flex80/FMCW pages. Percent: height percent, linearised percent
	/// (editable) and the scaled value; Echo: distance, filling height and linearised percent.
	/// </summary>
	public class LinTabEditorFlex80 : LinTabEditorGrid<LinTabManager>
	{
		public enum UseTableAs
		{
			Percent,
			Echo
		}

		public UseTableAs ColumnSelection;

		protected override bool Editable
		{
			get { return ColumnSelection == UseTableAs.Percent; }
		}

		protected override double[] GetRow(int row)
		{
			LinTable.LinPoint p = ltm.PercentTable.Pts[row];
			if (ColumnSelection == UseTableAs.Echo)
				return new double[] { ltm.GetDisplayedDistance(p.X), ltm.GetDisplayedHeight(p.X), p.Y };
			return new double[] { p.X, p.Y, ltm.GetDisplayedScaled(p.X) };
		}
	}
}
