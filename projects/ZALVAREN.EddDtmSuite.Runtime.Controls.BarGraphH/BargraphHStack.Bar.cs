using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH
{
	public partial class BargraphHStack
	{
		public BargraphHStack()
		{
			// Empty stack until Init names the bars; the Resize raised by InitializeComponent
			// already needs the arrays.
			this.Init(new string[0]);
			InitializeComponent();
			this.DifferenceView = false;
		}

		/// <summary>
		/// One bar per label, all values 0. The label column (marginLeft) fits the widest label.
		/// </summary>
		public void Init(string[] labels)
		{
			this.labels = labels;
			this.currentValue = new double[labels.Length];
			this.outOfRange = new bool[labels.Length];
			this.recBar = new Rectangle[labels.Length];

			int width = 0;
			foreach (string label in labels)
				width = Math.Max(width, TextRenderer.MeasureText(label, this.Font).Width);
			// labels are drawn 4 pixels left of the column edge
			this.marginLeft = width + 8;

			this.reCalculate();
			for (int varNum = 0; varNum<this.currentValue.Length; varNum++)
				calcBar(varNum);
			this.Invalidate();
		}

		/// <summary>
		/// Row varNum starts at TopOffset plus the rows above it; the bar runs from value 0 (xPos0)
		/// to the value.
		/// </summary>
		private void calcBar(int varNum)
		{
			int x = this.xPos0 + (int)(this.currentValue[varNum]*this.dx100/100);
			int top = this.topOffset + varNum*(this.barHeight+this.spaceHeight);
			this.recBar[varNum] = new Rectangle(Math.Min(this.xPos0, x), top, Math.Abs(x-this.xPos0), this.barHeight);
		}
	}
}
