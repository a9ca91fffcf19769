using System;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH
{
	public partial class BargraphHCurrent
	{
		public BargraphHCurrent()
		{
			// Fixed box height; the scale labels are drawn below it (fits the default height 36).
			this.boxHeight = 20;
			// Clamp at the NAMUR failure currents (3.6 mA / 21 mA).
			this.minVal = 3.6;
			this.maxVal = 21.0;
			this.currentValue = 4.0;
			InitializeComponent();
			this.reCalculate();
			this.calcBar();
		}

		/// <summary>
		/// The bar runs from 4 mA (xPos0) to the current value, 16 mA are dx100 pixels.
		/// </summary>
		private void calcBar()
		{
			int x = this.xPos0 + (int)((this.currentValue-4)*this.dx100/16);
			this.recBar = new Rectangle(Math.Min(this.xPos0, x), this.marginTop, Math.Abs(x-this.xPos0), this.barHeight);
		}
	}
}
