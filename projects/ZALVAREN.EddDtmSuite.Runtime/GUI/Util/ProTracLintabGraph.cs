/*
 * Renders an X/Y chart into a Bitmap from two parallel double arrays, using settings kept in
 * static fields that the setter methods fill before GetBitmap is called; each setting stays in
 * effect for later calls until it is changed. GetBitmap derives rounded axis ranges from the data
 * through CalcMaxVal, sizes a nearly square plot area, and draws the grid, axes and captions. It
 * then plots the points as markers joined by straight or step lines, depending on the regression
 * type. For the exponential family it fits converted Y against ln X, draws the fitted curve back
 * in display units through one of the nested formula classes, and stores the correlation
 * coefficient for GetCorrelationCoeff. The weight-tracking type fits its own logarithmic curve,
 * which can be anchored at a null rate.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util {

	public class ProTracLintabGraph
	{

		/// <summary>
		/// Fallback axis range, used only when GetBitmap receives empty arrays and only if both the
		/// X pair and the Y pair hold a nonzero bound; iMaxY is also compared against each plotted
		/// Y to trace out-of-range values.
		/// </summary>
		private static int iMinX = 0;
		private static int iMaxX = 0;
		private static int iMinY = 0;
		private static int iMaxY = 0;
		/// <summary>
		/// Axis captions: the Y caption goes beside the top of the Y axis, the X caption right of
		/// the plot just below its bottom edge.
		/// </summary>
		private static string sXText;
		private static string sYText;
		/// <summary>
		/// Set by the last exponential-family GetBitmap call: absolute Pearson coefficient of
		/// converted Y against ln X, rounded to 6 places, or 1 when it cannot be computed.
		/// </summary>
		private static double CorrelationCoeff;
		/// <summary>
		/// With Thickness, gives the curve constant when exactly one point is plotted in the
		/// exponential family: b = -(AbsorbtionCoeff * Thickness * 100).
		/// </summary>
		private static double AbsorbtionCoeff;
		private static double Thickness;
		/// <summary>
		/// X value where the weight-tracking fit is forced through Y = 0; zero means no anchor.
		/// When set it must be positive, since its logarithm is taken.
		/// </summary>
		private static double WeighCountNullRate = 0;
		/// <summary>
		/// Messages shown right of the plot when the correlation of three or more rows falls below
		/// 0.8 (error) or below 0.9 (warning).
		/// </summary>
		private static string sErrorText;
		private static string sWarningText;

		/// <summary>
		/// Copied into the formula object as p1 and p2; only the solution and PPA/KgA formulas read
		/// them.
		/// </summary>
		private static double DensityMedium1 = 1.0;
		private static double DensityMedium2 = 2.0;

		// regression types
		[FlagsAttribute]
		public enum RegressionType
		{
			/// <summary>
			/// Bit 1 marks the fitted-curve family, and each unit type adds its own higher bit to
			/// it, so (type &amp; exponentiell) selects the fit and the higher bit selects the unit
			/// conversion. step, weightrac and step_degAPI are separate bits, and linear is zero,
			/// so linear is matched by equality only.
			/// </summary>
			linear			= 0,
			exponentiell	= 1,
			step			= 2,
			weightrac		= 4,
			step_degAPI		= 8,
			API				= exponentiell + 16,
			degBrix			= exponentiell + 32,
			degBaumeLt		= exponentiell + 64,
			degBaumeHt		= exponentiell + 128,
			percentSolWt	= exponentiell + 256,
			percentSolVol	= exponentiell + 512,
			PPA				= exponentiell + 1024,
			KgA				= exponentiell + 2048
		}

		/// <summary>
		/// Chooses how points are joined and which fit is drawn; step_degAPI also lowers the
		/// small-value floor in CalcMaxVal and adds label digits.
		/// </summary>
		private static RegressionType eRegressionType = RegressionType.linear;
		
		public ProTracLintabGraph() {
			
		}

		public static void XAxiesText(string sText)
		{
			// defines the text of the  X-Axies
			sXText = sText;

		}

		public static void YAxiesText(string sText)
		{
			// defines the text of the  Y-Axies
			sYText = sText;
		}

		/// <summary>
		/// Applies the same range to both axes.
		/// </summary>
		public static void MinMax(int iMin, int iMax)
		{
			iMinX = iMin;
			iMaxX = iMax;
			iMinY = iMin;
			iMaxY = iMax;
		}

		public static void MinMax(int iMinX, int iMaxX, int iMinY, int iMaxY)
		{
			ProTracLintabGraph.iMinX = iMinX;
			ProTracLintabGraph.iMaxX = iMaxX;
			ProTracLintabGraph.iMinY = iMinY;
			ProTracLintabGraph.iMaxY = iMaxY;
		}

		public static void Regression(RegressionType regressionType)
		{
			eRegressionType = regressionType;
		}

		/// <summary>
		/// The shorter overloads fill in a resolution factor of 1.0 and no selected point (-1).
		/// </summary>
		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height)
		{
			return GetBitmap(Xp, Yp, width, height, -1);
		}

		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, int iSelectedIndex)
		{
			return GetBitmap(Xp, Yp, width, height, 1.0f, iSelectedIndex);
		}

		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator)
		{
			return GetBitmap(Xp, Yp, width, height, resolutionMultipicator, -1);
		}

		/// <summary>
		/// Xp and Yp are read pairwise, and Yp must have at least Xp.Length entries.
		/// resolutionMultipicator scales pixels, margins, pens and fonts so the same layout gains
		/// detail. A nonnegative iSelectedIndex must be a valid index into both arrays.
		/// </summary>
		public static Bitmap GetBitmap(double[] Xp, double[] Yp, int width, int height, float resolutionMultipicator, int iSelectedIndex)
		{
			// the space beneath and aside the graph for the axies text
			int iMarginTop = 30;
			int iMarginLeft = 50;
			int iMarginRight = 50;
			int iMarginBottom = 25;

			// revert graph rectangle
			int iMaxSize = height - iMarginTop - iMarginBottom;
			// Side margins are recomputed so the plot is square in unscaled pixels: for 400×300,
			// iMaxSize = 300-30-25 = 245 and each side margin = (400-245)/2 = 77, giving a plot
			// 246 wide and 245 high. Scaling follows, so the shape holds at any multiplier up to
			// rounding.
			iMarginLeft = iMarginRight = (width - iMaxSize) / 2;

			width  = (int) (width  * resolutionMultipicator);
			height = (int) (height * resolutionMultipicator);
			iMarginTop     = (int) (iMarginTop    * resolutionMultipicator);
			iMarginLeft    = (int) (iMarginLeft   * resolutionMultipicator);
			iMarginRight   = (int) (iMarginRight  * resolutionMultipicator);
			iMarginBottom  = (int) (iMarginBottom * resolutionMultipicator);

			Size  sz = new Size(width, height);

			// the graph itself
			Rectangle rc = new Rectangle(iMarginLeft, iMarginTop, sz.Width - iMarginRight - iMarginLeft, sz.Height - iMarginBottom - iMarginTop);

			// standard min max values
			double dMinX = 0;
			// These defaults apply when there is no data and no complete configured range.
			double dMaxX = 1000;
			double dMinY = 0;
			double dMaxY = 2;
			
			// With empty input, the configured range replaces the defaults only when both axes
			// have a nonzero bound.
			if( Xp.Length == 0 )
			{
				// no data available -> use predefined min max values
				if( iMinX != 0 || iMaxX != 0 )
				{
					if( iMinY != 0 || iMaxY != 0 )
					{
						dMinX = iMinX;
						dMaxX = iMaxX;
						dMinY = iMinY;
						dMaxY = iMaxY;
					}
				}
			}
			else
			{	
				// create nice min max values
				double dValX = 0;
				double dValY = 0;

				// Minima and maxima all start at 0, so the computed range always contains zero and
				// the origin stays on the plot.
				double dMinXl = 0;
				double dMinYl = 0;

				// check for min max values
				for( int i = 0; i < Xp.Length; i++) 
				{
					double dX = Xp[i];
					if( dX > dValX )
						dValX = dX;
					if( dX < dMinXl )
						dMinXl = dX;
					// Yp is read at Xp's index, so a shorter Yp throws here, before the drawing's
					// try block.
					double dY = Yp[i];
					if( dY > dValY )
						dValY = dY;
					if( dY < dMinYl )
						dMinYl = dY;
				}

				// Weight tracking widens the X range so the null-rate anchor marker is visible.
				if( eRegressionType == RegressionType.weightrac && WeighCountNullRate != 0.0 ) 
				{
					if( WeighCountNullRate > dValX )
						dValX = WeighCountNullRate;
				}

				// Negative extents are rounded outward by mirroring: a data minimum of -37 becomes
				// -CalcMaxVal(37) = -50. A zero minimum stays 0 because CalcMaxVal returns
				// nonpositive input unchanged.
				dMinX = - CalcMaxVal( -dMinXl );
				dMaxX = CalcMaxVal(dValX);
				dMinY = - CalcMaxVal( -dMinYl );
				dMaxY = CalcMaxVal(dValY);
				
			}

			// All-zero data gives an empty span; widening it by 10 keeps the scale factors below
			// from dividing by zero.
			if( dMaxX == dMinX )
				dMaxX = dMinX + 10;
			if( dMaxY == dMinY )
				dMaxY = dMinY + 10;
		

			// give 1/2 + 1/2 of the back space 
			if( dMinX < 0 && dMaxX > 0 )
				if( -dMinX < dMaxX )
					dMinX = -dMaxX;
				else
					dMaxX = -dMinX;
			if( dMinY < 0 && dMaxY > 0 )
				if( -dMinY < dMaxY )
					dMinY = -dMaxY;
				else
					dMaxY = -dMinY;
			
			// calc X and Y axies zero position
			int iXZeroPos = rc.Left + (int) (((double) (rc.Right - rc.Left) / (dMaxX - dMinX)) * (-dMinX));
			int iYZeroPos = rc.Bottom - (int) (((double) (rc.Bottom - rc.Top) / (dMaxY - dMinY)) * (-dMinY));

			Bitmap bmap = new Bitmap(sz.Width, sz.Height);
			// Drawing errors are traced and swallowed; the bitmap is still returned with whatever
			// was drawn before the failure.
			try
			{
			Graphics gr = Graphics.FromImage(bmap);
			gr.Clear(Color.White);

			// create frequently used brush, pens and fonts 
			Pen pDefault = new Pen(Color.Black, 1 * resolutionMultipicator);
			Pen pAxies = new Pen(Color.FromArgb(170,170,170) , 1 * resolutionMultipicator);
			Font gFont = new Font("Arial", 8.0f * resolutionMultipicator);
			SolidBrush defBrush = new SolidBrush(Color.Black);
			SolidBrush redBrush = new SolidBrush(Color.Red);
			SolidBrush blueBrush = new SolidBrush(Color.Blue);

			// this is the center of the text "X" used for centering the axies-text
			string sTxt = "X";
			// Half the height of one glyph, used to center gridline labels on their line.
			SizeF txtSz = gr.MeasureString(sTxt, gFont);
			int iTxtCY = (int) (txtSz.Height / 2);

			// draw a rectangle for the graph itself in light orange
			SolidBrush br = new SolidBrush(Color.FromArgb(255, 250, 210));
			gr.FillRectangle(br, new Rectangle(rc.Left, rc.Top, rc.Width, rc.Height));

			// draw the Y-Axies "helper" lines
			String sFormat = "0.###";
			// step_degAPI ranges can shrink to millionths through CalcMaxVal, so its labels keep
			// more decimals.
			if( eRegressionType == RegressionType.step_degAPI )
				sFormat = "0.#######";

			// One tenth of the Y span per gridline, and dKY converts Y units to pixels. Lines run
			// 0..10 for a nonnegative range, or -5..5 when the symmetric range dips below zero.
			// Only every fifth line is labelled: the two ends and the middle line.
			double dQY = (dMaxY - dMinY) / 10;
			double dKY = rc.Height / (dMaxY - dMinY);
			int iY = 0;
			if( dMinY < 0 )
				iY = -5;
			for ( int i = iY; i <= iY + 10; i++)
			{
				// calc start and end of vertical line
				Point p1 = new Point(rc.Left, iYZeroPos);
				Point p2 = new Point(rc.Right, iYZeroPos);
				p1.Offset(0, -(int) (i * dQY * dKY));
				p2.Offset(0, -(int) (i * dQY * dKY));
				gr.DrawLine(pAxies, p1, p2);

				// draw the desciption of the vertcial line 
				sTxt = (dQY * i).ToString(sFormat);
				txtSz = gr.MeasureString(sTxt, gFont);
				if( i % 5 == 0)
					gr.DrawString(sTxt, gFont, defBrush, p1.X - txtSz.Width - 3 * resolutionMultipicator, p1.Y - iTxtCY);

			}
			
			// draw the X-Axies helper lines
			double dQX = (dMaxX - dMinX) / 10;
			// The X scale also divides the plot height, which nearly equals the width because of
			// the square sizing above.
			double dKX = rc.Height / (dMaxX - dMinX);
			int iX = 0;
			if( dMinX < 0 )
				iX = -5;
			for ( int i = iX; i <= iX + 10; i++)
			{
				// calc start and end of vertical line
				Point p1 = new Point(iXZeroPos, rc.Bottom);
				Point p2 = new Point(iXZeroPos, rc.Top);
				p1.Offset( (int) (i * dQX * dKX), 0);
				p2.Offset( (int) (i * dQX * dKX), 0);
				gr.DrawLine(pAxies, p1, p2);

				// draw the desciption of the vertcial line 
				sTxt = (dQX * i).ToString("0.###");
				txtSz = gr.MeasureString(sTxt, gFont);
				if( i % 5 == 0)
					gr.DrawString(sTxt, gFont, defBrush, p1.X - txtSz.Width / 2 , p1.Y + 10 * resolutionMultipicator);
			}

			// define axess
			int axisTop = rc.Top - (int) (25 * resolutionMultipicator);
			int axisBottom = rc.Bottom;
			int axisLeft = rc.Left;
			int axisRight = rc.Right + (int) (25 * resolutionMultipicator);

			// 2-pixel pen with an arrowhead end cap, shared by both axes; drawing toward the right
			// and toward the top puts the heads there.
			Pen pen = new Pen(Color.FromArgb(0 , 0 , 0) , 2 * resolutionMultipicator);
			Point axisStart = new Point(axisLeft, iYZeroPos);
			Point axisEnd = new Point(axisRight, iYZeroPos);

			// define a arrow like endcap
			pen.EndCap = LineCap.Custom;
			AdjustableArrowCap custom = new AdjustableArrowCap(5, 10);
			pen.CustomEndCap = custom;

			// draw horzontal axies
			gr.DrawLine(pen, axisStart, axisEnd);

			// draw vertical axies
			axisStart = new Point(iXZeroPos, axisBottom);
			axisEnd = new Point(iXZeroPos, axisTop);
			gr.DrawLine(pen, axisStart, axisEnd);

			// draw X / Y description
			sTxt = sYText;
			txtSz = gr.MeasureString(sTxt, gFont);
			// Left edge of the Y caption, right-aligned against the plot and clamped to the
			// bitmap's left border.
			float  fY = rc.Left - txtSz.Width - 3 * resolutionMultipicator;
			if( fY < 0 )
				fY = 0;
			gr.DrawString(sTxt, gFont, defBrush, fY, rc.Top - 20 * resolutionMultipicator);
			
			sTxt = sXText;
			txtSz = gr.MeasureString(sTxt, gFont);
			// Top of the X caption, just below the plot; it is drawn right of the plot, under the
			// X arrow tip.
			float fX = rc.Bottom + 10 * resolutionMultipicator;
			if( fX < 0 )
				fX = 0;
			gr.DrawString(sTxt, gFont, defBrush, new RectangleF(new PointF(rc.Right + 15 * resolutionMultipicator , fX), txtSz));

			// connecting line pen
			Pen penL = new Pen(Color.FromArgb(228 , 33 , 33) , 1 * resolutionMultipicator);

			// initial zero point
			double x = 0;
			double y = 0;
			// p holds the previous point in pixels. It starts at the origin, so the first step
			// segment begins on the Y axis.
			Point p = new Point(iXZeroPos, iYZeroPos);

			for (int i = 0; i < Xp.Length; i++) 
			{
				// show red point only is in graph range
				bool bShowRedPoint = true;

				x = Xp[i];
				y = Yp[i];

				// check for Y out of range
				if( y > iMaxY)
					Trace.WriteLine("Y is out of range");

				// create new point
				Point pt = new Point( iXZeroPos , iYZeroPos);
				// Data to pixels; Y is negated because bitmap Y grows downward.
				pt.Offset( (int) (x * dKX) , - (int) (y * dKY) );

				// Clips the segment p→pt to the plot: the previous point slides along the segment
				// onto the left or bottom edge, the new point onto the right or top edge. For
				// example, p=(10,100), pt=(30,80) and left=20 give m=(80-100)/(10-30)=1 and
				// p.Y=100+(10-20)*1=90, the midpoint. A point clipped at the right or top gets no
				// marker.
				if( p.X < rc.Left )
				{
					double m = ((double) (pt.Y - p.Y)) / (p.X - pt.X);
					p.Y = p.Y + (int) ((p.X - rc.Left) * m);
					p.X = rc.Left;
				}

				if( p.Y > rc.Bottom )
				{
					double m = ((double) (pt.X - p.X)) / (p.Y - pt.Y);
					p.X = p.X + (int) ((p.Y - rc.Bottom) * m);
					p.Y = rc.Bottom;
				}
				
				if( pt.X > rc.Right )
				{
					double m = ((double) (pt.Y - p.Y)) / (p.X - pt.X);
					pt.Y = pt.Y + (int) ((pt.X - rc.Right) * m);
					pt.X = rc.Right;
					bShowRedPoint = false;
				}

				if( pt.Y < rc.Top )
				{
					double m = ((double) (pt.X - p.X)) / (p.Y - pt.Y);
					pt.X = pt.X + (int) ((pt.Y - rc.Top) * m);
					pt.Y = rc.Top;
					bShowRedPoint = false;
				}


			
				// Linear mode joins only points whose X increases. A later point at or left of the
				// previous one stays unjoined, and a raw (0,0) there ends the loop, so trailing
				// zero rows act as an end marker and get no marker either.
				if( eRegressionType == RegressionType.linear )
				{
					if( i > 0 )
					{
						if( p.X < pt.X )
						{
							// draw connecting lines
							gr.DrawLine(penL, p, pt);
						}
						else
						{
							if( x == 0 && y == 0 )
								break;
						}

							
					}
				}
				else if( eRegressionType == RegressionType.step || eRegressionType == RegressionType.step_degAPI )
				{
					// For the first step the origin start is lifted to the first point's height,
					// which gives a horizontal tread from the Y axis.
					if( p.X == iXZeroPos && p.Y == iYZeroPos )
						p.Y = pt.Y;
					// Each step is a horizontal run at the previous level followed by a vertical
					// rise to the new point; points whose X does not increase are not joined.
					if( p.X < pt.X )
					{			
						// draw connecting lines
						gr.DrawLine(penL, p.X, p.Y, pt.X, p.Y);
						gr.DrawLine(penL, pt.X, p.Y, pt.X, pt.Y);
					}
				}

				// draw points
				if( bShowRedPoint )
					gr.FillRectangle(new SolidBrush(penL.Color), pt.X - 2 * resolutionMultipicator, pt.Y - 2 * resolutionMultipicator, 5 * resolutionMultipicator, 5 * resolutionMultipicator);
				// The clipped position becomes the start of the next segment.
				p = pt;
			}
			// create & draw lines
			if( eRegressionType == RegressionType.step || eRegressionType == RegressionType.step_degAPI )
			{
				// Carries the last step level on to the right edge of the plot.
				if( p.X < rc.Right  )
					gr.DrawLine(penL, p.X, p.Y, rc.Right, p.Y);
			}
			else if( (eRegressionType & RegressionType.exponentiell) == RegressionType.exponentiell )
			{
				// create regression formular
				RegressionFormularBase rfb = new RegressionFormularBase();
				// Each unit type is bit 1 plus one unique bit, so a single enum value matches
				// exactly one test. PPA and KgA share one formula, and plain exponentiell keeps
				// the identity base formula.
				if( (eRegressionType & RegressionType.API) == RegressionType.API )
					rfb = new RegressionFormularApi();
				if( (eRegressionType & RegressionType.degBaumeLt) == RegressionType.degBaumeLt )
					rfb = new RegressionFormulardegBaumeLt();
				if( (eRegressionType & RegressionType.degBaumeHt) == RegressionType.degBaumeHt )
					rfb = new RegressionFormulardegBaumeHt();
				if( (eRegressionType & RegressionType.percentSolWt) == RegressionType.percentSolWt )
					rfb = new RegressionFormularpercentSolWt();
				if( (eRegressionType & RegressionType.percentSolVol) == RegressionType.percentSolVol )
					rfb = new RegressionFormularpercentSolVol();
				if( (eRegressionType & RegressionType.PPA) == RegressionType.PPA )
					rfb = new RegressionFormularPPAKgA();
				if( (eRegressionType & RegressionType.KgA) == RegressionType.KgA )
					rfb = new RegressionFormularPPAKgA();
				if( (eRegressionType & RegressionType.degBrix) == RegressionType.degBrix )
					rfb = new RegressionFormulardegBrix();

				rfb.p1 = DensityMedium1;
				rfb.p2 = DensityMedium2;

				// initial default correlation coeff.
				double dbl_r = 1;

				// sum of X values
				double dbl_LnX1_Sum = 0;
				// sum of Y values
				double dbl_Y2_Sum = 0;
				// sum of vallid X * vallid Y
				double dbl_LnX1_Y2_Sum = 0;
				// sum of vallid X^2
				double dbl_LnX1_Power2_Sum = 0;
				// sum of valid Y^2
				double dbl_Y2_Power2_Sum = 0;

				// count of values
				int iCount = Xp.Length;
				// count of all values - count of values with value zero( 0 )
				double dbl_N = iCount;
				// Least-squares sums for Y' = a + b·ln X, where Y' is the converted value. Rows
				// with X = 0 are skipped and removed from N because their logarithm is undefined.
				for (int i = 0; i < iCount; i++) 
				{
					if(Xp[i] == 0)
					{
						// decrement valid count
						dbl_N--;
						continue;
					}

					// fetch values from given data
					double dbl_LnX1 = Math.Log(Xp[i]);
					double dbl_Y2 = rfb.GetValueInDensity((double) Yp[i]);
					// calc sums
					dbl_LnX1_Sum += dbl_LnX1;
					dbl_Y2_Sum += dbl_Y2;
					dbl_LnX1_Y2_Sum += dbl_LnX1 * dbl_Y2;
					dbl_LnX1_Power2_Sum += dbl_LnX1 * dbl_LnX1;
					dbl_Y2_Power2_Sum += dbl_Y2 * dbl_Y2;
				}

				// set default correlation cooeff.
				CorrelationCoeff = 1;
				// check for at least 1 vallid data sets
				if( dbl_N > 0 )
				{
					// calc nominator
					double dbl_Dat = dbl_LnX1_Y2_Sum - 1.0 / dbl_N * dbl_LnX1_Sum * dbl_Y2_Sum;
					// calc denominator
					double dbl_Div = Math.Sqrt( (dbl_LnX1_Power2_Sum - 1.0 / dbl_N * dbl_LnX1_Sum * dbl_LnX1_Sum) * (dbl_Y2_Power2_Sum - 1.0 / dbl_N * dbl_Y2_Sum * dbl_Y2_Sum) );
					// check for division by zero
					if( dbl_Div != 0 )
					{
						// calc and fix correlation coeff.
						dbl_r = Math.Abs( dbl_Dat / dbl_Div );
						// r = |Sxy| / sqrt(Sxx·Syy) from centered sums. With no valid row, or no
						// spread in either variable, both the stored value and dbl_r stay 1, which
						// also suppresses the quality message below.
						CorrelationCoeff = Math.Round(dbl_r, 6);
					}
				}

				// With three or more rows: slope b = Sxy/Sxx and intercept a = mean(Y') -
				// b·mean(ln X). For rows (1,0), (e,1), (e²,2), ln X is 0,1,2, so b = (5-3)/(5-3) =
				// 1 and a = 1-1 = 0.
				if( Xp.Length > 2 )
				{
					// more than 2 values -> regression
					double dbl_b = (dbl_LnX1_Y2_Sum - 1.0 / dbl_N * dbl_LnX1_Sum * dbl_Y2_Sum) / (dbl_LnX1_Power2_Sum - 1.0 / dbl_N * dbl_LnX1_Sum * dbl_LnX1_Sum);
					double dbl_a = 1.0 / dbl_N * dbl_Y2_Sum - dbl_b * (1.0 / dbl_N * dbl_LnX1_Sum);

					Point p1 = new Point( iXZeroPos, iYZeroPos);
					// The curve is evaluated per pixel column from column 1, since ln(0) is
					// undefined. Column i stands for X = i/dKX; the fitted Y' is converted back to
					// display units and rounded to the nearest pixel by adding 0.5 before
					// truncation.
					double dbl_p1Y = dbl_b * Math.Log( 1.0 / dKX ) + dbl_a;
					p1.Offset( 1, - (int) ( rfb.GetValueInUnit(dbl_p1Y) * dKY + 0.5 ) );
				
					Point p2 = p1;

					for( int i = 2; i < rc.Width ; i++)
					{
						// create point
						p2 = new Point( iXZeroPos, iYZeroPos );
						dbl_p1Y = dbl_b * Math.Log( i / dKX ) + dbl_a;
						p2.Offset( i , - (int) ( rfb.GetValueInUnit(dbl_p1Y) * dKY + 0.5 ));
						// A segment is drawn only when both ends lie strictly inside the plot
						// vertically, so the curve simply vanishes where it leaves the plot.
						if( p1.Y > rc.Top && p1.Y < rc.Bottom && p2.Y > rc.Top && p2.Y < rc.Bottom )
							gr.DrawLine(penL, p1, p2);
				
						p1 = p2;
					}
				}
				else
					if( Xp.Length == 2 || Xp.Length == 1  )
				{
					// X = 2 - calc parameters manualy
					double dbl_b;
					// One or two rows use the inverse model X = h·exp(b·Y'). Two rows give b =
					// ln(X1/X0)/(Y1'-Y0'); a single row takes b from the absorption coefficient
					// and thickness instead. h then makes the curve pass through the first row.
					if( Xp.Length == 1 )
						dbl_b = - ( AbsorbtionCoeff * Thickness * 100);
					else
					{
						double dbl_section_X =  Math.Log( Xp[1] / Xp[0]) ;
						double dbl_section_Y = (rfb.GetValueInDensity( (double) Yp[1] ) - rfb.GetValueInDensity( (double) Yp[0] ) );
						dbl_b = dbl_section_X / dbl_section_Y ;
					}
					double xx = (double) Xp[ 0];
					double yy = (double) rfb.GetValueInDensity( (double) Yp[ 0] );
					// calc correction value
					double dbl_h = xx / Math.Exp( dbl_b * yy );
					// When exp(b·Y') underflows to zero, h is infinite and a horizontal line at
					// the first Y replaces the curve.
					if( double.IsInfinity(dbl_h) )
					{
						// draw horizontal line representing value of Y in graphics modulo screen
						gr.DrawLine(penL, new PointF( (float) (iXZeroPos + 1), (float) (iYZeroPos - Yp[0] * dKY ) ), new PointF( (float) (iXZeroPos + rc.Width - 1), (float) (iYZeroPos - Yp[0] * dKY )));
					}
					else
					{
						// normal number -> draw curve
						ArrayList alPoints = new ArrayList();
						// Records the previous column's state: -2 none yet, -1 inside, 1 above the
						// top, 0 below. Leaving or re-entering the plot adds edge points at the
						// same column, so while the curve is out of range the polyline runs along
						// the iYZeroPos row or the row rc.Height above it instead of breaking. A
						// jump from below to above adds both rows at one column.
						int iLastPointVerticalPos = -2;

						for( int i = 1; i < rc.Width ; i++)
						{
							// calc X / Y in units of axies divided by pixel count
							double dbl_Xu = i / dKX;
							double dbl_Yy = Math.Log( dbl_Xu / dbl_h ) / dbl_b;
							double dbl_Yu = rfb.GetValueInUnit(dbl_Yy) * dKY;

							// create point
							PointF p1 = new PointF( iXZeroPos + i , iYZeroPos - (float) dbl_Yu);
							if( p1.Y > rc.Top && p1.Y < rc.Bottom )
							{
								// point is within the graphic
								if( iLastPointVerticalPos >= 0 )
									alPoints.Add( new PointF( iXZeroPos + i , iYZeroPos - (int) iLastPointVerticalPos * rc.Height ) );
								alPoints.Add( p1 );
								iLastPointVerticalPos = -1;

							}
							else if( p1.Y <= rc.Top )
							{
								#region point is above the graphic - upper limit exeded
								if( iLastPointVerticalPos == 0 )
								{
									// add pseudo point for closing the section to the last point
									alPoints.Add( new PointF( iXZeroPos + i , iYZeroPos ) );
									// reset the marker flag
									iLastPointVerticalPos = -1;
								}
								
								if( iLastPointVerticalPos == -1 )
									// add pseudo point one line above this one in order to get a line for clipping
									alPoints.Add( new PointF( iXZeroPos + i , iYZeroPos - rc.Height ) );
							
								
								// set flag
								iLastPointVerticalPos = 1;
								#endregion
							}
							else
							{
								#region point is below the graphic - lower limit exeded
								// point is below the graphic 
								if( iLastPointVerticalPos == 1 )
								{
									// add pseudo point for closing the section to the last point
									alPoints.Add( new PointF( iXZeroPos + i , iYZeroPos - rc.Height ) );
									// reset the marker flag
									iLastPointVerticalPos = -1;
								}
								
								if( iLastPointVerticalPos == -1 )
									// add pseudo point one line above this one in order to get a line for clipping
									alPoints.Add( new PointF( iXZeroPos + i , iYZeroPos ) );
							
								// set flag
								iLastPointVerticalPos = 0;
								#endregion
							}
						}
						// DrawLines needs at least two points, so a curve that touches the plot in
						// only one column draws nothing.
						if( alPoints.Count >= 2 )
							gr.DrawLines(penL, (PointF[]) alPoints.ToArray( typeof(PointF) ) );
					}
				}
				// Quality message only for three or more rows: r = 0.85 shows the warning text in
				// gray, r = 0.75 shows the error text in red, centered in the strip right of the
				// plot.
				if( dbl_r < 0.9 && Xp.Length > 2 )
				{
					// correlation coeff small

					String sOutput = sWarningText;
					Brush brsh = Brushes.Gray;
					if( dbl_r < 0.8 )
					{
						sOutput = sErrorText;
						brsh = Brushes.Red;
					}
											
					Font f = new Font(gFont.FontFamily, 10 * resolutionMultipicator, FontStyle.Bold);
					StringFormat strFormat = StringFormat.GenericDefault;
					strFormat.Alignment = StringAlignment.Center;
					strFormat.LineAlignment = StringAlignment.Center;
					strFormat.Trimming = StringTrimming.EllipsisWord;

					// width is already scaled here, so the strip spans from the plot's right edge
					// to the bitmap edge.
					Rectangle rc2 = new Rectangle(rc.Right, rc.Top, width - rc.Right, rc.Height);

					gr.DrawString(sOutput, f, brsh, rc2, strFormat);
					
					gr.Flush();
				}
			}

			// Weight tracking fits Y = a + b·ln X on raw Y values, without the formula classes.
			if( eRegressionType == RegressionType.weightrac )
			{
				// sample point
				if( WeighCountNullRate != 0 )
				{
					Point ptNull = new Point( iXZeroPos, iYZeroPos );
					// The anchor marker sits on the X axis at the null rate; its Y offset is zero.
					ptNull.Offset( (int) ( WeighCountNullRate * dKX ) , - (int) ( y * 0) );
					gr.DrawEllipse(new Pen( penL.Color), ptNull.X - 3 * resolutionMultipicator , ptNull.Y - 3 * resolutionMultipicator, 6 * resolutionMultipicator, 6 * resolutionMultipicator);
				}
		
				int iCount = Xp.Length;
				double dbl_N = iCount;

				// first calc X and Y
				x = 0;
				y = 0;
				// The anchor enters the sums as an extra row (ln NullRate, 0), and N counts it.
				if( WeighCountNullRate != 0 )
				{
					x = Math.Log( WeighCountNullRate );
					y = 0;
					dbl_N++;
				}

				// sum of X values
				double dbl_LnX1_Sum = x;
				double dbl_Y2_Sum = y;
				double dbl_LnX1_Y2_Sum = x * y;
				double dbl_LnX1_Power2_Sum = x * x;
				double dbl_Y2_Power2_Sum = y * y;

				for (int i = 0; i < iCount; i++) 
				{
					if(Xp[i] == 0)
					{
						// decrement valid count
						dbl_N--;
						continue;
					}

					// fetch values from given data
					x = Math.Log( Xp[i] );
					y = Yp[i];

					// calc sums
					dbl_LnX1_Sum += x;
					dbl_Y2_Sum += y;
					dbl_LnX1_Y2_Sum += x * y;
					dbl_LnX1_Power2_Sum += x * x;
					dbl_Y2_Power2_Sum += y * y;
				}
				
				// Requires two rows, or one row plus the anchor. With an anchor, the intercept
				// puts Y = 0 at the null rate: null rate 100 and row (1000, 5) give b = 5/ln 10 ≈
				// 2.171 and a = -2.171·ln 100 ≈ -10.0, so Y(1000) ≈ 5.
				if( Xp.Length >= 2 || Xp.Length >= 1 && WeighCountNullRate != 0 )
				{
					double Dat = dbl_LnX1_Y2_Sum - 1.0/dbl_N * dbl_LnX1_Sum * dbl_Y2_Sum;
					double Div = dbl_LnX1_Power2_Sum - 1.0/dbl_N * dbl_LnX1_Sum * dbl_LnX1_Sum;

					double dbl_b = Dat / Div;
					double dbl_a = 0;

					if( WeighCountNullRate != 0 )
						dbl_a = - dbl_b * Math.Log( WeighCountNullRate );
					else
						dbl_a = 1.0/dbl_N * dbl_Y2_Sum - dbl_b * ( 1.0/dbl_N * dbl_LnX1_Sum);

					// Drawn column by column from the origin, with the same rounding and vertical
					// clipping as the exponential curve.
					Point p1 = new Point( iXZeroPos, iYZeroPos );
					p1.Offset( 1, - (int) ( ( dbl_b * Math.Log( 1.0/dKX ) + dbl_a ) * dKY + 0.5 ) );
				
					Point p2 = p1;

					for( int i = 2; i < rc.Width ; i++)
					{
						p2 = new Point( iXZeroPos, iYZeroPos );
						p2.Offset( i , -(int) ( ( dbl_b * Math.Log( i / dKX ) + dbl_a) * dKY + 0.5 )  );
						if( p1.Y > rc.Top && p1.Y < rc.Bottom && p2.Y > rc.Top && p2.Y < rc.Bottom )
							gr.DrawLine(penL, p1, p2);
				
						p1 = p2;
					}
				}
			}

			// Dotted guides run from each axis to the selected row's unclipped position.
			if( iSelectedIndex >= 0 )
			{
				Pen pSel = new Pen(Color.Black);
				pSel.DashStyle = DashStyle.Dot;
				Point pPt = new Point( iXZeroPos, iYZeroPos );
				pPt.Offset((int) (Xp[iSelectedIndex] * dKX), - (int) ( Yp[iSelectedIndex] * dKY ));
				Point ptx = new Point( iXZeroPos, iYZeroPos );
				ptx.Offset(0, - (int) ( Yp[iSelectedIndex] * dKY));
				Point pty = new Point( iXZeroPos, iYZeroPos );
				pty.Offset((int) (Xp[iSelectedIndex] * dKX), 0);

				gr.DrawLine( pSel, ptx, pPt);	
				gr.DrawLine( pSel, pty, pPt);	
			}

			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("GetBitmap Error: " + ex.Message, "ProTracLintabGraph");	
			}
			// Raising the DPI by the same factor keeps the printed size unchanged while adding
			// pixels.
			// A new bitmap reports 0 dpi under Mono; 96 is the Windows default.
			float f1 = (bmap.HorizontalResolution > 0 ? bmap.HorizontalResolution : 96f) * resolutionMultipicator;
			float f2 = (bmap.VerticalResolution > 0 ? bmap.VerticalResolution : 96f) * resolutionMultipicator;
			bmap.SetResolution(f1, f2);
			return bmap;
		}

		/// <summary>
		/// calculate the max graph value
		/// </summary>
		/// <param name="dVal">value</param>
		/// <returns>max graph value</returns>
		private static double CalcMaxVal(double dVal)
		{
			// Rounds a positive value up to a 1-2-5 step of its decade; zero and negatives come
			// back unchanged.
			double dVal1 = dVal;
			if( dVal > 0 )
			{
				double dw1 = Math.Log10( dVal);
				double dl = Math.Floor( dw1 );
				int j = (int) dl;
				// mult is the leading factor in [1, 10); rounding it to 6 places keeps values such
				// as 2.0000000001 at 2. Up to 1.9 gives 2, up to 4.75 gives 5, else 10, times
				// 10^j: 370 (j=2, mult 3.7) becomes 500, 96 becomes 100, and an exact 100 (mult 1)
				// becomes 200.
				double mult = Math.Round(Math.Pow(10.0, dw1 - j), 6);

				// in dependency of regression type limit min graph values
				if( eRegressionType == RegressionType.step_degAPI )
				{
					if( j <= -7 )
					{
						j = -6;
						mult = 1;
					}
				}
				else
				{
					if( j <= -4 )
					{
						j = -3;
						mult = 1;
					}
				}

				// continue graph max value calc
				if( mult <= 0.95 )
					dVal1 = Math.Pow(10.0, j);
				else
					if( mult <= 1.9 )
					dVal1 = Math.Pow(10.0, j) * 2;
				else
					if( mult <= 4.75 )
					dVal1 = Math.Pow(10.0, j) * 5;
				else
					dVal1 = Math.Pow(10.0, j) * 10;
			}

			return dVal1;
		}

		public static double GetCorrelationCoeff()
		{
			// Holds the value from the last exponential-family GetBitmap call; other regression
			// types leave it unchanged.
			return CorrelationCoeff;
		}

		public static void SetAbsorbtionCoeff(double dCoeff)
		{
			AbsorbtionCoeff = dCoeff;
		}

		public static void SetThicknessM(double dThickness)
		{
			Thickness = dThickness;
		}

		public static void ErrorText(string sText)
		{
			sErrorText = sText;
		}

		public static void WarningText(string sText)
		{
			sWarningText = sText;
		}

		public static void SetWeighCountNullRate(double dCount)
		{
			WeighCountNullRate = dCount;
		}

		public static void SetDensityMedium1(double dDensity)
		{
			DensityMedium1 = dDensity;
		}

		public static void SetDensityMedium2(double dDensity)
		{
			DensityMedium2 = dDensity;
		}
		
		/// <summary>
		/// Converts between the plotted unit (GetValueInUnit) and the quantity the regression is
		/// linear in (GetValueInDensity); the base is the identity. p1 and p2 are set from the two
		/// medium densities before use.
		/// </summary>
		private class RegressionFormularBase
		{
			public virtual double GetValueInUnit(double dValue)
			{
				return dValue;
			}

			public virtual double GetValueInDensity(double dValue)
			{
				return dValue;
			}

			public double p1 = 1.0;
			public double p2 = 1.0;
		}

		/// <summary>
		/// density = 141.5/(API + 131.5), so API 10 maps to 1.0 and back. Each direction returns 0
		/// at its pole instead of dividing by zero.
		/// </summary>
		private class RegressionFormularApi : RegressionFormularBase
		{
			public override double GetValueInUnit(double dValue)
			{
				if( dValue == 0 )
					return 0;

				return 141.5 / dValue - 131.5;
			}

			public override double GetValueInDensity(double dValue)
			{
				if( dValue == -131.5 )
					return 0;

				return 141.5 / (dValue + 131.5);
			}
		}

		/// <summary>
		/// Same shape as the API formula with 140 and 130, so 10 maps to density 1.0.
		/// </summary>
		private class RegressionFormulardegBaumeLt : RegressionFormularBase
		{
			public override double GetValueInUnit(double dValue)
			{
				if( dValue == 0 )
					return 0;

				return 140.0 / dValue - 130.0;
			}

			public override double GetValueInDensity(double dValue)
			{
				if( dValue == - 130.0 )
					return 0;

				return 140.0 / (dValue + 130.0);
			}
		}

		/// <summary>
		/// density = 145/(145 - v): 0 maps to 1.0, and the pole at 145 returns 0.
		/// </summary>
		private class RegressionFormulardegBaumeHt : RegressionFormularBase
		{
			public override double GetValueInUnit(double dValue)
			{
				if( dValue == 0 )
					return 0;

				return 145.0 - 145.0 / dValue;
			}

			public override double GetValueInDensity(double dValue)
			{
				if( dValue == 145.0 )
					return 0;

				return -145 / (dValue - 145);
			}
		}

		/// <summary>
		/// Gives 1 at density p1 and 0 at p2. With the defaults 1 and 2, density 1.5 gives 2/1.5 -
		/// 1 ≈ 0.333. Equal densities return 0.
		/// </summary>
		private class RegressionFormularpercentSolWt : RegressionFormularBase
		{
			public override double GetValueInUnit(double dValue)
			{
				if( dValue == 0 || p1 == p2)
					return 0;

				return p1 * p2 / (p2 - p1) / dValue - p1 / (p2 - p1);
			}

			public override double GetValueInDensity(double dValue)
			{
				if( dValue == - p1 / (p2 - p1) || p1 == p2)
					return 0;

				return p1 * p2 / (p2 - p1) / (dValue + p1 / (p2 - p1));
			}
		}

		/// <summary>
		/// Linear: unit = (d - p2)/(p1 - p2), so density 1.5 between the defaults 1 and 2 gives
		/// 0.5. Equal densities return 0.
		/// </summary>
		private class RegressionFormularpercentSolVol : RegressionFormularBase
		{
			public override double GetValueInUnit(double dValue)
			{
				if( p1 == p2 )
					return 0;

				return 1.0 / (p1 - p2) * dValue - p2 / (p1 - p2);
			}

			public override double GetValueInDensity(double dValue)
			{
				if( p1 == p2 )
					return 0;

				return (dValue + p2 / (p1 - p2)) * (p1 - p2);
			}
				
		}

		/// <summary>
		/// unit = (d - p1)/(1 - d/p2), which is zero at density p1. GetValueInDensity is its
		/// algebraic inverse, d = p2(u + p1)/(u + p2).
		/// </summary>
		private class RegressionFormularPPAKgA : RegressionFormularBase
		{
			public override double GetValueInUnit(double dValue)
			{
				if( dValue == - p2 )
					return 0;

				return (dValue - p1) / (1 - dValue / p2);
			}

			public override double GetValueInDensity(double dValue)
			{
				if( dValue == - p2 )
					return 0;

				return (dValue * p2 + p1 * p2) / (dValue + p2);
			}	
		}

		/// <summary>
		/// A cubic in density that gives about 0 at density 1.0. Its inverse has no closed form
		/// here, so GetValueInDensity searches numerically.
		/// </summary>
		private class RegressionFormulardegBrix : RegressionFormularBase
		{
			public override double GetValueInUnit(double dValue)
			{
				return ((182.4601 * dValue - 775.6821) * dValue + 1262.7794) * dValue - 669.5622;
			}

			public override double GetValueInDensity(double dValue)
			{
				return ApproximateValue(dValue);
			}

			private double ApproximateValue(double dValue)
			{
				return ApproximateValue(dValue, 1.5, 0);
			}

			private double ApproximateValue(double dValue, double dDensityToCheck, int iTurns)
			{
				// recursion death
				if( iTurns == 20)
					return dDensityToCheck;

				// old density ( to check ) and approach value itself
				double dBackDensity = dDensityToCheck;
				// The search starts at density 1.5 with a step of 1 and halves the step each turn
				// for up to 20 turns, so it stays within about 2 of 1.5. A step is kept only if it
				// does not move the cubic farther from the target. It stops early once within 1%
				// of the target; a target of 0 has zero tolerance and runs all 20 turns.
				double dApproachVal = GetValueInUnit(dBackDensity);
				if( Math.Abs(dApproachVal - dValue) < Math.Abs(dValue / 100) )
					// soft abortation tin dependency of the current value
					return dBackDensity;
				if( dApproachVal < dValue )
					// approach value forward
					dDensityToCheck += Math.Pow(2, -iTurns);
				else
					// approach value backward
					dDensityToCheck -= Math.Pow(2, -iTurns);

				// calc refreshed approach value
				double dRefreshedApproachVal = GetValueInUnit(dDensityToCheck); 
				
				// check wether newly approached density was
				// chould be chosen or not
				if( Math.Abs( dApproachVal - dValue) < Math.Abs( dRefreshedApproachVal - dValue ) )
					// retake old density
					dDensityToCheck = dBackDensity;

				// recursions
				return ApproximateValue(dValue, dDensityToCheck, iTurns + 1);

			}
		}
	}
}
