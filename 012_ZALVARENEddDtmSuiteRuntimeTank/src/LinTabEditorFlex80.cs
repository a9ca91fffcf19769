using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Linearisation table of the Flex80/FMCW pages. Percent: height percent, linearised percent
	/// (editable) and the scaled value; Echo: distance, filling height and linearised percent.
	/// </summary>
	public class LinTabEditorFlex80 : LinTabEditorGrid
	{
		public enum UseTableAs
		{
			Percent,
			Echo
		}

		private LinTabManager ltm;

		public UseTableAs ColumnSelection;

		/// <summary>Shows the table of ltm.</summary>
		public void Initialize(LinTabManager ltm)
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
			get { return ColumnSelection == UseTableAs.Percent; }
		}

		protected override double[] GetRow(int row)
		{
			LinTable.LinPoint p = ltm.PercentTable.Pts[row];
			if (ColumnSelection == UseTableAs.Echo)
				return new double[] { ltm.GetDisplayedDistance(p.X), ltm.GetDisplayedHeight(p.X), p.Y };
			return new double[] { p.X, p.Y, ltm.GetDisplayedScaled(p.X) };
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
