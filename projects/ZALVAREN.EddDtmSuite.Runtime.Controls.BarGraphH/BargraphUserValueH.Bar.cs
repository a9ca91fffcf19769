using System;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH
{
	public partial class BargraphUserValueH
	{
		public BargraphUserValueH()
		{
			// Fixed box height; the scale labels are drawn below it (fits the default height 36).
			this.boxHeight = 20;
			this.minValShowed = 0;
			this.maxValShowed = 100;
			InitializeComponent();
			this.DifferenceView = false;
		}

		/// <summary>
		/// The value is scaled to percent of the shown range (of MaxVal in difference view) and
		/// drawn from 0 % (xPos0) like the percent bar graph.
		/// </summary>
		private void calcBar()
		{
			double span = (this.diffView) ? this.maxValShowed : (this.maxValShowed-this.minValShowed);
			double percent = 0;
			if (span != 0)
				percent = (this.diffView) ? this.currentValue*100/span : (this.currentValue-this.minValShowed)*100/span;
			int x = this.xPos0 + (int)(percent*this.dx100/100);
			this.recBar = new Rectangle(Math.Min(this.xPos0, x), this.marginTop, Math.Abs(x-this.xPos0), this.barHeight);
		}
	}
}
