/*
 * Renders an XY line chart of two parallel double arrays into a new Bitmap. It draws a shaded plot
 * area inside fixed margins, a grid labelled at both ends and at zero, arrowed axes through the
 * origin, axis captions, the data as a red polyline clipped to the plot area, and optional dashed
 * guides to one selected sample. Axis limits and captions come from static fields set through
 * MinMax, XAxiesText and YAxiesText, so those calls must come before GetBitmap, and their values
 * are shared by every caller. The shorter overloads pass a scale factor of 1 and no selection
 * (-1). The scale factor multiplies pixel size, margins, pens, font and the bitmap's DPI.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	public class SensLintabGraph
	{
		/// <summary>
		/// Default limits for both axes. They also seed the curve's start point.
		/// </summary>
		static int iMin;
		/// <summary>
		/// Samples whose magnitude is at or above this are left out of auto-scaling, and the curve
		/// stops once X reaches it.
		/// </summary>
		static int iMax;
		static string sXText;
		static string sYText;
		public static void XAxiesText(string sText)
		{
			sXText = sText;
		}
		public static void YAxiesText(string sText)
		{
			sYText = sText;
		}

		public static void MinMax(int iMin, int iMax)
		{
			SensLintabGraph.iMin = iMin;
			SensLintabGraph.iMax = iMax;
		}

		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height)
		{
			return GetBitmap(Xp, Yp, width, height, -1);
		}

		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, int iSelectedIndex)
		{
			return GetBitmap(Xp, Yp, width, height, 1, iSelectedIndex);
		}

		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator)
		{
			return GetBitmap(Xp, Yp, width, height, resolutionMultipicator, -1);
		}

		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator, int iSelectedIndex)
		{
			// Margins in unscaled pixels around the plot rectangle. The wider right margin holds
			// the X caption.
			int iTop = 30;
			int iLeft = 50;
			int iRight = 60;
			int iBottom = 25;

			// Wide images get a left margin of a third of the width, judged before scaling: width
			// 600 gives 200.
			if (width >= 500)
				iLeft = width / 3;

			width = (int)(width * resolutionMultipicator);
			height = (int)(height * resolutionMultipicator);
			iTop = (int)(iTop * resolutionMultipicator);
			iLeft = (int)(iLeft * resolutionMultipicator);
			iRight = (int)(iRight * resolutionMultipicator);
			iBottom = (int)(iBottom * resolutionMultipicator);

			Size imageSize = new Size(width, height);
			// Plot area inside the margins: for 400x300 at scale 1, Left 50, Top 30, Width 290,
			// Height 245.
			Rectangle rect = new Rectangle(iLeft, iTop, imageSize.Width - iRight - iLeft, imageSize.Height - iBottom - iTop);

			// Without auto-scaling, both axes span iMin..iMax.
			double minX = iMin, maxX = iMax;
			double minY = iMin, maxY = iMax;

			//
			// Equalize max and min, if the comparing values are on the X and Y Axies.
			//
			if (Xp.Length >= 4 && Xp[2] != iMax)	// We don't have a stroke to copare, so skip this
			{
				// Largest absolute X or Y below iMax, shared by both axes so they get the same
				// symmetric range.
				double dMaxXOfAxies = 0.0;
				//
				// Calculate maxValue of X and maxValue of Y for rescaling Y Axies
				//
				for (int i = 0; i < Xp.Length; i++)
				{
					double xAbs = System.Math.Abs(Xp[i]);
					if (xAbs < iMax && xAbs > dMaxXOfAxies)
						dMaxXOfAxies = xAbs;

					double yAbs = System.Math.Abs(Yp[i]);
					if (yAbs < iMax && yAbs > dMaxXOfAxies)
						dMaxXOfAxies = yAbs;
				}

				//
				// round up dMaxXOfAxies
				//
				if (dMaxXOfAxies > 0.0)
				{
					// Rounds the peak up to 1, 2, 5 or 10 times a power of ten: 37 gives log
					// 1.568, im1 1, x2 3.7, so the limit is 50 and both axes span -50..50.
					double dMaxPlus = System.Math.Log10(dMaxXOfAxies);

					//
					// round up floating point value (round up 10^398.36353263 to 10^399)
					//
					double x1 = System.Math.Floor(dMaxPlus);
					int im1 = (int)x1;
					// x2 is the leading factor in [1,10), rounded to six places so an exact power
					// of ten stays at step 1.
					double x2 = System.Math.Round(System.Math.Pow(10, dMaxPlus - im1), 6);

					// Peaks below 0.001 are raised to a limit of 0.001.
					if (im1 <= -4)
					{
						im1 = -3;
						x2 = 1;
					}

					if (x2 <= 1)
						dMaxXOfAxies = System.Math.Pow(10, im1);
					else if (x2 <= 2)
						dMaxXOfAxies = System.Math.Pow(10, im1) * 2;
					else if (x2 <= 5)
						dMaxXOfAxies = System.Math.Pow(10, im1) * 5;
					else
						dMaxXOfAxies = System.Math.Pow(10, im1) * 10;

					// 
					// calculate min and max axies
					//
					minX = -dMaxXOfAxies;
					maxX = +dMaxXOfAxies;

					minY = -dMaxXOfAxies;
					maxY = +dMaxXOfAxies;
				}
			}

			// Pixel of value 0 on each axis; Y counts up from rect.Bottom. With -50..50 over a
			// 290-wide rect at Left 50, X0Pixel is 50 + 145 = 195.
			int X0Pixel = rect.Left + (int)((rect.Right - rect.Left) / (maxX - minX) * (0 - minX));
			int Y0Pixel = rect.Bottom - (int)((rect.Bottom - rect.Top) / (maxY - minY) * (0 - minY));

			Bitmap bmp = new Bitmap(imageSize.Width, imageSize.Height);
			Graphics g = Graphics.FromImage(bmp);
			g.Clear(Color.White);

			Pen pen = new Pen(Color.Black, resolutionMultipicator);
			Pen gridPen = new Pen(Color.FromArgb(170, 170, 170), resolutionMultipicator);

			Font font = new Font("Arial", 8*resolutionMultipicator);
			Brush brush = new SolidBrush(Color.Black);
			Brush brushRed = new SolidBrush(Color.Red);
			Brush brushBlue = new SolidBrush(Color.Blue);

			string str = "X";
			SizeF sizeF = g.MeasureString(str, font);

			int halfHeight = (int)(sizeF.Height / 2);

			Brush brushDecay = new SolidBrush(Color.FromArgb(255, 250, 210));
			g.FillRectangle(brushDecay, new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height));

			// Eleven horizontal grid lines at tenths of the Y span, offset from the zero line.
			// Only those at -5, 0 and 5 get labels, left of the plot.
			double axieDivIncrement = (maxY - minY) / 10d;
			double pixelMultipicator = (double)rect.Height / (maxY - minY);

			for (int i = -5; i <= 5; i++)
			{
				Point point1 = new Point(rect.Left, Y0Pixel);
				Point point2 = new Point(rect.Right, Y0Pixel);
				point1.Offset(0, -(int)(i * axieDivIncrement * pixelMultipicator));
				point2.Offset(0, -(int)(i * axieDivIncrement * pixelMultipicator));
				g.DrawLine(gridPen, point1, point2);
				str = (axieDivIncrement * i).ToString("0.###");
				sizeF = g.MeasureString(str, font);
				if (i%5==0)
					g.DrawString(str, font, brush, point1.X - sizeF.Width - 3 * resolutionMultipicator, point1.Y - halfHeight);
			}

			double xAxieDivIncrement = (maxX - minX) / 10d;
			double xPixelMultipicator = (double)rect.Height / (maxX - minX);

			// Vertical grid lines around X0Pixel, labelled at -5, 0 and 5 below the plot.
			for (int i = -5; i <= 5; i++)
			{
				Point point1 = new Point(X0Pixel, rect.Bottom);
				Point point2 = new Point(X0Pixel, rect.Top);
				point1.Offset((int)(i * xAxieDivIncrement * xPixelMultipicator), 0);
				point2.Offset((int)(i * xAxieDivIncrement * xPixelMultipicator), 0);
				g.DrawLine(gridPen, point1, point2);
				str = (xAxieDivIncrement * i).ToString("0.###");
				sizeF = g.MeasureString(str, font);
				if (i % 5 == 0)
					g.DrawString(str, font, brush, point1.X - (sizeF.Width / 2), point1.Y + 10);
			}

			// Axis lines run 25 scaled pixels past the plot's right and top edges, so their
			// arrowheads sit outside the grid.
			int XAxieTopY = rect.Top - (int)(25 * resolutionMultipicator);
			int XAxieBottomY = rect.Bottom;
			int YAxieLeftX = rect.Left;
			int YAxieRightX = rect.Right + (int)(25 * resolutionMultipicator);
			Pen axiesPen = new Pen(Color.FromArgb(0, 0, 0), 2 * resolutionMultipicator);
			Point pointStart = new Point(YAxieLeftX, Y0Pixel);
			Point pointEnd = new Point(YAxieRightX, Y0Pixel);
			axiesPen.EndCap = LineCap.Custom;
			AdjustableArrowCap lineCap = new AdjustableArrowCap(5 * 1.0F, 10 * 1.0F);
			axiesPen.CustomEndCap = lineCap;

			g.DrawLine(axiesPen, pointStart, pointEnd);
			pointStart = new Point(X0Pixel, XAxieBottomY);
			pointEnd = new Point(X0Pixel, XAxieTopY);

			g.DrawLine(axiesPen, pointStart, pointEnd);

			//
			// Draw Strings
			//
			str = sYText;
			sizeF = g.MeasureString(str, font);

			// The Y caption sits above the plot, starting right of its horizontal centre; negative
			// positions are clamped to 0.
			float yText = rect.Left + (rect.Width/2) + (rect.Height/25);
			if (yText < 0)
				yText = 0;

			g.DrawString(str, font, brush, yText, rect.Top - 20 * resolutionMultipicator);

			str = sXText;
			// The X caption is wrapped and centred in the strip right of the plot, starting just
			// below its vertical middle, with its measured height grown by a third.
			SizeF rectLayoutSize = new SizeF(imageSize.Width - rect.Right - 5, 30 * resolutionMultipicator);
			StringFormat xAxieStringFormat = new StringFormat();
			xAxieStringFormat.Alignment = StringAlignment.Center;
			xAxieStringFormat.LineAlignment = StringAlignment.Near;
			sizeF = g.MeasureString(str, font, rectLayoutSize, xAxieStringFormat);
			float xText = rect.Top + rect.Height / 2 + (rect.Height/15);
			if (xText < 0)
				xText = 0;
			
			sizeF.Height += sizeF.Height/3;
			g.DrawString(str, font, brush, new RectangleF(new PointF(rect.Right+5, xText), sizeF), xAxieStringFormat);
			

			//
			// Draw Points
			//

			Pen diagramPen = new Pen(Color.FromArgb(228, 33, 33), 2 * resolutionMultipicator);

			double y = Yp[0];
			double x = Xp[0];
			Point point2d;
			// The first segment starts from a point derived from iMin times 100 on both axes, not
			// from the first sample.
			Point pointPrev = new Point(X0Pixel, Y0Pixel);
			pointPrev.Offset((int)(iMin * 100 * xPixelMultipicator), -(int)(iMin * 100 * pixelMultipicator)); // Start at iMin

			//
			// Draw diagram
			//
			for (int i = 0; i <= Xp.Length; i++)
			{
				if (i == Xp.Length)
				{
					x = int.MaxValue;
					y = int.MaxValue;
				}
				else
				{
					x = Xp[i];
					y = Yp[i];
				}

				if (y > iMax)
					Trace.WriteLine("Y is out of range");

				point2d = new Point(X0Pixel, Y0Pixel);
				point2d.Offset((int)(x * xPixelMultipicator), -(int)(y * pixelMultipicator));


				//
				// add points to the prior point
				//
				if (pointPrev.X < rect.Left)
				{
					// Calculate: y = x0 + (x-x1)/(y1-y0) * (y-y0)
					double m1 = (double)(point2d.Y - pointPrev.Y) / (double)(pointPrev.X - point2d.X);
					// Example: previous (40,100), next (60,80), left edge 50: m1 = -20 / -20 = 1,
					// so the start becomes (50,90).
					pointPrev.Y += (int)((pointPrev.X - rect.Left) * m1);
					pointPrev.X = rect.Left;
				}
				if (pointPrev.Y > rect.Bottom)
				{
					// Calculate: x = x0 + (y-y1)/(y1-y0) * (x-x0) 
					double m2 = (double)(point2d.X - pointPrev.X) / (double)(pointPrev.Y - point2d.Y);
					pointPrev.X += (int)((pointPrev.Y - rect.Bottom) * m2);
					pointPrev.Y = rect.Bottom;
				}
				if (point2d.X > rect.Right)
				{
					//Calculate: y = x0 + (x-x1)/(y1-y0) * (y-y0)
					double m3 = (double)(point2d.Y - pointPrev.Y) / (double)(pointPrev.X - point2d.X);
					point2d.Y += (int)((point2d.X - rect.Right) * m3);
					point2d.X = rect.Right;
				}
				if (point2d.Y < rect.Top)
				{
					// Calculate: x = x0 + (y-y1)/(y1-y0) * (x-x0) 
					double m4 = (double)(point2d.X - pointPrev.X) / (double)(pointPrev.Y - point2d.Y);
					point2d.X += (int)((point2d.Y - rect.Top) * m4);
					point2d.Y = rect.Top;
				}

				// Only rightward segments are drawn; a backward step is skipped but still becomes
				// the next start.
				if (pointPrev.X < point2d.X)
					g.DrawLine(diagramPen, pointPrev, point2d);

				//
				// Do prepration for next point
				//
				pointPrev = point2d;

				// Drawing stops after the first sample whose X, rounded to four places, reaches
				// iMax.
				if (System.Math.Round(x, 4) >= iMax)
				{
					break;
				}
			}

			// Dashed guides run from each axis to the selected sample; the index must be valid in
			// both arrays.
			if (iSelectedIndex >= 0)
			{
				Pen selectedIndexPen = new Pen(Color.Black);
				selectedIndexPen.DashStyle = DashStyle.Dash;
				Point point1 = new Point(X0Pixel, Y0Pixel);
				point1.Offset((int)(Xp[iSelectedIndex] * xPixelMultipicator), -(int)(Yp[iSelectedIndex] * pixelMultipicator));

				Point point2 = new Point(X0Pixel, Y0Pixel);
				point2.Offset(0, -(int)(Yp[iSelectedIndex] * pixelMultipicator));
				Point point3 = new Point(X0Pixel, Y0Pixel);
				point3.Offset((int)(Xp[iSelectedIndex] * xPixelMultipicator), 0);

				g.DrawLine(selectedIndexPen, point2, point1);
				g.DrawLine(selectedIndexPen, point3, point1);
			}

			//
			// Set new High Resoultion
			//
			// A new bitmap reports 0 dpi under Mono; 96 is the Windows default.
			float xRes = (bmp.HorizontalResolution > 0 ? bmp.HorizontalResolution : 96f) * resolutionMultipicator;
			float yRes = (bmp.VerticalResolution > 0 ? bmp.VerticalResolution : 96f) * resolutionMultipicator;
			// DPI grows with the pixel size, so the image's physical size at its reported DPI
			// matches scale 1.
			bmp.SetResolution(xRes, yRes);
			return bmp;
		}
	}
}
