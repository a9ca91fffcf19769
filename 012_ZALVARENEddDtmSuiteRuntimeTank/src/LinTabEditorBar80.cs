using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Linearisation table of the Bar80 page. USE_DEVICE_SF: height percent, linearised percent
	/// (editable) and the filling height; USE_SCALED_SF: filling height, scaled value and
	/// linearised percent.
	/// </summary>
	public class LinTabEditorBar80 : LinTabEditorGrid
	{
		public enum UseTableAs
		{
			USE_DEVICE_SF,
			USE_SCALED_SF
		}

		private LinTabManagerBar ltm;

		public UseTableAs ColumnSelection;

		/// <summary>Shows the table of ltm.</summary>
		public void Initialize(LinTabManagerBar ltm)
		{
			this.ltm = ltm;
			RebuildData();
		}

		protected override int RowCount
		{
			get { return ltm == null ? 0 : ltm.PercentTable.Pts.Count; }
		}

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

		protected override void SetRow(int row, double col1, double col2)
		{
			if (row < RowCount)
				ltm.PercentTable.Pts.RemoveAt(row);
			ltm.InitPercentTablePoint((float)col1, (float)col2, row);
			ltm.CalculateToScaledTank();
		}

		protected override void DeleteRow(int row)
		{
			ltm.PercentTable.Pts.RemoveAt(row);
			ltm.CalculateToScaledTank();
		}
	}
}
