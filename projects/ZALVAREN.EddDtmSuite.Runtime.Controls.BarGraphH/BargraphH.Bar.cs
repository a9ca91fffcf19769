using System;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH
{
	public partial class BargraphH
	{
		public BargraphH()
		{
			// Fixed box height; the scale labels are drawn below it (fits the default height 36).
			this.boxHeight = 20;
			InitializeComponent();
			this.DifferenceView = false;
		}

		/// <summary>
		/// The bar runs from value 0 (xPos0) to the current value; negative values grow to the left.
		/// </summary>
		private void calcBar()
		{
			int x = this.xPos0 + (int)(this.currentValue*this.dx100/100);
			this.recBar = new Rectangle(Math.Min(this.xPos0, x), this.marginTop, Math.Abs(x-this.xPos0), this.barHeight);
		}
	}
}
