namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Holds the trend data a TrendView shows, with the time span and the value span of each
	/// curve, and draws the selected curves and their axes into the view's bitmaps. Times are
	/// OLE automation dates (days).
	/// </summary>
	public class TrendCurveViewer
	{
		private TrendData trendData;
		private TrendXAxis xAxis = new TrendXAxis();

		/// <summary> Smallest and largest value of each curve </summary>
		public double[] daMinValue = new double[0];
		public double[] daMaxValue = new double[0];

		/// <summary> Time of the first and of the last point </summary>
		public double dMinDate;
		public double dMaxDate;

		/// <summary> The curves shown on the left and on the right axis (-1: none) </summary>
		public int Curve1Nr = -1;
		public int Curve2Nr = -1;

		public void SetData(TrendData trendData)
		{
			this.trendData = trendData;
			int count = trendData.GetCurveCount();
			daMinValue = new double[count];
			daMaxValue = new double[count];
			for (int c = 0; c < count; c++)
			{
				// Without points the column's own range is taken.
				double min = double.MaxValue, max = double.MinValue;
				for (int i = 0; i < trendData.GetLength(); i++)
				{
					double v = trendData.GetCurveVal(c, i);
					if (double.IsNaN(v) || double.IsInfinity(v))
						continue;
					min = Math.Min(min, v);
					max = Math.Max(max, v);
				}
				if (min > max)
				{
					min = trendData.GetMin(c);
					max = trendData.GetMax(c);
				}
				if (max <= min)
				{
					min -= 0.5;
					max += 0.5;
				}
				daMinValue[c] = min;
				daMaxValue[c] = max;
			}
			if (trendData.GetLength() > 0)
			{
				dMinDate = trendData.GetXVal(0).ToOADate();
				dMaxDate = trendData.GetXVal(trendData.GetLength() - 1).ToOADate();
			}
			else
				dMinDate = dMaxDate = DateTime.Now.ToOADate();
		}

		/// <summary>
		/// True when the curve exists and the user may see it; before any data every number from 0 up counts.
		/// </summary>
		public bool CurveVisible(int curveNr)
		{
			if (curveNr < 0)
				return false;
			if (trendData == null)
				return true;
			return curveNr < trendData.GetCurveCount() && trendData.GetUserVisibility(curveNr);
		}

		/// <summary> True when the right axis shows a relay (on/off) curve </summary>
		public bool IsRelaisCurve2()
		{
			if (trendData == null || Curve2Nr < 0 || Curve2Nr >= trendData.GetCurveCount())
				return false;
			string name = trendData.GetName(Curve2Nr);
			return name == "6075" || name == "relais";
		}

		/// <summary> Pixel column of a time in the bitmap drawn last </summary>
		public int PositionOfTime(double date)
		{
			return xAxis.PixelPos(date);
		}

		/// <summary>
		/// Draws the time grid and the two selected curves for the given spans into a bitmap of the given size.
		/// </summary>
		public Bitmap DrawCurves(Size size, double startX, double endX, double startY, double endY, double startY2, double endY2)
		{
			Bitmap bmp = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));
			Rectangle area = new Rectangle(0, 0, bmp.Width, bmp.Height);
			xAxis.Initialize(startX, endX, area);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				xAxis.Draw(g, true, false);
				DrawCurve(g, area, Curve1Nr, startY, endY);
				DrawCurve(g, area, Curve2Nr, startY2, endY2);
			}
			return bmp;
		}

		/// <summary> Draws the time axis labels (orientation 0) or a value axis of curve 1 or 2 </summary>
		public Bitmap DrawAxis(Size size, int axis, double start, double end)
		{
			Bitmap bmp = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(SystemColors.Control);
				if (axis == 0)
				{
					TrendXAxis x = new TrendXAxis();
					x.Initialize(start, end, new Rectangle(0, -bmp.Height + 1, bmp.Width, bmp.Height));
					x.Draw(g, false, true);
				}
				else
				{
					int curveNr = axis == 1 ? Curve1Nr : Curve2Nr;
					if (curveNr < 0 || trendData == null || curveNr >= trendData.GetCurveCount())
						return bmp;
					TrendYAxis y = axis == 2 && IsRelaisCurve2() ? new TrendRelaisAxis() : new TrendYAxis();
					y.Is2ndTrendAxie = axis == 2;
					y.AxieColor = trendData.GetCurveColor(curveNr);
					y.Initialize(start, end, axis == 2 ? new Rectangle(0, 0, 1, bmp.Height) : new Rectangle(bmp.Width - 1, 0, 1, bmp.Height));
					y.Draw(g, true, true);
				}
			}
			return bmp;
		}

		private void DrawCurve(Graphics g, Rectangle area, int curveNr, double startY, double endY)
		{
			if (trendData == null || curveNr < 0 || curveNr >= trendData.GetCurveCount() || trendData.GetLength() == 0)
				return;
			TrendYAxis y = curveNr == Curve2Nr && IsRelaisCurve2() ? new TrendRelaisAxis() : new TrendYAxis();
			y.Initialize(startY, endY, area);
			Point[] points = new Point[trendData.GetLength()];
			for (int i = 0; i < points.Length; i++)
				points[i] = new Point(area.Left + xAxis.PixelPos(trendData.GetXVal(i).ToOADate()),
					area.Bottom - 1 - y.PixelPos(trendData.GetCurveVal(curveNr, i)));
			using (Pen pen = new Pen(trendData.GetCurveColor(curveNr)))
			{
				if (points.Length == 1)
					g.DrawRectangle(pen, points[0].X - 1, points[0].Y - 1, 2, 2);
				else
					g.DrawLines(pen, points);
			}
		}
	}
}
