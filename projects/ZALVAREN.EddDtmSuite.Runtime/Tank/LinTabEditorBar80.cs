using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Linearisation table of the Bar80 page. USE_DEVICE_SF: height percent, linearised percent
	/// (editable) and the filling height; USE_SCALED_SF: filling height, scaled value and
	/// linearised percent.
	/// </summary>
	public class LinTabEditorBar80 : LinTabEditorGrid<LinTabManagerBar>
	{
		public enum UseTableAs
		{
			USE_DEVICE_SF,
			USE_SCALED_SF
		}

		public UseTableAs ColumnSelection;

		protected override bool Editable
		{
			get { return ColumnSelection == UseTableAs.USE_DEVICE_SF; }
		}

		protected override double[] GetRow(int row)
		{
			LinTable.LinPoint p = ltm.PercentTable.Pts[row];
			if (ColumnSelection == UseTableAs.USE_SCALED_SF)
				return new double[] { ltm.GetDisplayedHeight(p.X), ltm.GetDisplayedScaled(p.X), p.Y };
			return new double[] { p.X, p.Y, ltm.GetDisplayedHeight(p.X) };
		}
	}
}
