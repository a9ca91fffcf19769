/*
 * Draws one horizontal bar inside a grey rounded box, with a percent scale beneath it that runs
 * 0..100, or -100..100 with zero in the middle in difference view. Setting CurrentValue clamps the
 * value, lets calcBar update recBar, and invalidates only the strips the bar edges moved across.
 * The Paint handler draws the box, the bar and the scale, and stores the painted bar in recOld.
 * Resize and DifferenceView both run reCalculate before calcBar, because the bar is placed with
 * the pixel scale that reCalculate sets.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging ;
using System.ComponentModel;
using System.Reflection ;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH
{
	/// <summary>
	/// Summary description for BargraphH.
	/// </summary>
	public partial class BargraphH : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Last value accepted by CurrentValue, already clamped to minVal..110.
		/// </summary>
		private double currentValue=0;

		/// <summary>
		/// Pixel x of the scale's 0 mark; in difference view this is the horizontal centre of the
		/// control.
		/// </summary>
		private int xPos0;
		/// <summary>
		/// Pixel width of 100 percent units. Example: Width 324 gives marginLeft 8 and dx100 =
		/// (int)(308/1.2) = 256, or 128 in difference view.
		/// </summary>
		private int dx100;

		private int marginLeft;
		private int marginTop;
		private int barHeight;
		/// <summary>
		/// Height of the grey box: it is drawn from y 0 to boxHeight-1, and the scale labels start
		/// 4 pixels below it.
		/// </summary>
		private int boxHeight;

		private System.Drawing.Rectangle recBar;
		/// <summary>
		/// Bar as last painted; CurrentValue compares against it, so several value changes between
		/// two paints are invalidated against what is actually on screen.
		/// </summary>
		private System.Drawing.Rectangle recOld;

		/// <summary>
		/// Lower clamp limit for CurrentValue, set by DifferenceView to -10 or -110; the upper
		/// limit is fixed at 110.
		/// </summary>
		private double minVal;
		
		private bool diffView = false;
		/// <summary>
		/// True when the last CurrentValue had to be clamped; the bar is then painted dark red.
		/// </summary>
		private bool outOfRange = false;

		private string unitStr = "";

		private System.Drawing.Color barGraphColor = Color.Red;


		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// BargraphH
			// 
			this.Name = "BargraphH";
			this.Size = new System.Drawing.Size(324, 36);
			this.Resize+=new EventHandler(BargraphH_Resize);
			this.Paint+=new PaintEventHandler(BargraphH_Paint);
		}
		#endregion


		// if DifferenceView is false the BargraphH is displayed like:
		// 0 1 2 3 4 5 6 7 8 9 10
		//                       90 ...  value range 0..100 %
		// 
		// if DifferenceView is true
		// -100...-90...-80...-70...-60...-50..-40..-30..-20..-10..0....10..20..30..40..50..60..70..80..90...100
		//                                                                                       90             ... value range -100%..100%
		
		public bool DifferenceView
		{
			get
			{
				return diffView;
			}
			set
			{
				diffView = value;
				// The lower limit leaves 10 units below 0 (or below -100), which matches the
				// 120-unit span that reCalculate fits into the width.
				minVal = (diffView) ? (-110) : (-10);
				this.reCalculate();
				this.calcBar();
				this.Invalidate();
			}
		}


		/// <summary>
		/// Fits 120 percent units into the width minus two margins of Width/40. Example in plain
		/// view with Width 324: marginLeft 8, dx100 256, xPos0 = 8 + 25 = 33, so 110 lands at 8 +
		/// 120*2.56 = 315.2, next to the right margin.
		/// </summary>
		private void reCalculate()
		{
			// recalculate control dimensions, sizes
			// new bar graph range -110..110
			
			this.marginLeft = this.Width/40;
			if (diffView)
			{
				this.dx100 = (int)((Width-2*marginLeft)/1.2/2);
				this.xPos0 = this.Width/2;
			}
			else
			{
				this.dx100 = (int)((Width-2*marginLeft)/1.2);
				this.xPos0 = marginLeft+dx100/10;
			}
			this.marginTop = 4;
			// The bar is inset 4 pixels from the top and from the bottom of the box.
			this.barHeight = boxHeight-2*marginTop; 
		}

		public string UnitStr
		{
			set
			{
				unitStr = value;
			}
			get
			{
				return unitStr;
			}
		}

		public Color BarGraphColor
		{
			set
			{
				barGraphColor = value;
			}
			get
			{
				return barGraphColor;
			}
		}


		[DefaultValue(0.0)]
		public double CurrentValue
		{
			get
			{
				return currentValue;
			}
			set
			{
				// The previous flag is kept because a change in clamped state changes the bar
				// colour, so the whole control must be repainted.
				bool outOfRangeOld = this.outOfRange;
				this.outOfRange = false;

				// The upper limit is checked before the lower one; for example, 150 is stored as
				// 110 and marks the bar as out of range.
				if (value>110)
				{
					value = 110;
					this.outOfRange = true;
				}
				if (value<minVal)
				{
					value = minVal;
					this.outOfRange = true;
				}
				
				currentValue = value;

				// Copied before calcBar runs, so the last painted bar can be compared with the new
				// recBar.
				System.Drawing.Rectangle recOldTmp = recOld;
				this.calcBar();
				if (outOfRangeOld != outOfRange)
					this.Invalidate();
				else if (recOldTmp != recBar)
				{
					// Only the strips between the old and new edges are invalidated. Example: an
					// old right edge at 100 and a new one at 120 invalidate x 100..120 over the
					// old bar's height. A bar that shrinks invalidates the uncovered strip so that
					// the background is repainted there.
					if (recOldTmp.Right>recBar.Right)
						this.Invalidate(new System.Drawing.Rectangle(recBar.Right, recOldTmp.Top,
							recOldTmp.Right-recBar.Right, recOldTmp.Height));
					if (recOldTmp.Right<recBar.Right)
						this.Invalidate(new System.Drawing.Rectangle(recOldTmp.Right, recOldTmp.Top,
							recBar.Right-recOldTmp.Right, recOldTmp.Height));
					if (recOldTmp.Left<recBar.Left)
						this.Invalidate(new System.Drawing.Rectangle(recOldTmp.Left, recOldTmp.Top,
							recBar.Left-recOldTmp.Left, recOldTmp.Height));
					if (recOldTmp.Left>recBar.Left)
						this.Invalidate(new System.Drawing.Rectangle(recBar.Left, recOldTmp.Top, recOldTmp.Left-recBar.Left,
							recOldTmp.Height));
				}
					
			}
		}

	
		private void BargraphH_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The two fills form a cross that leaves the four 8x8 corner squares free for the
			// corner bitmaps from the assembly's manifest resources.
			int cornerSize = 8;

			Graphics g = e.Graphics;
			SizeF size = g.MeasureString("100",this.Font);
			int xMin = 0;
			int xMax;
			int yMin = 0;

			 xMax = ClientSize.Width-1;
			
			int yMax = this.boxHeight-1;
			int labelTop = yMax + 4;

			int greyWert = 192;
			
			Pen pp = new Pen(Color.FromArgb(greyWert,greyWert,greyWert));
			Brush brush = new SolidBrush(Color.FromArgb(230,230,230));
			g.FillRectangle(brush,xMin+cornerSize,yMin,xMax-xMin-2*cornerSize+1,yMax-yMin);
			g.FillRectangle(brush,xMin,yMin+cornerSize,xMax-xMin,yMax-yMin-2*cornerSize+1);
			// Each corner bitmap is read from its resource stream and disposed again on every
			// paint.
			using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BarGraphH.corner-l-t-1.bmp"))
			using (Bitmap bitmap = new Bitmap(stream))
				g.DrawImage(bitmap,xMin,yMin,cornerSize,cornerSize);
			using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BarGraphH.corner-r-t-1.bmp"))
			using (Bitmap bitmap = new Bitmap(stream))
				g.DrawImage(bitmap,xMax-cornerSize+1,yMin,cornerSize,cornerSize);
			using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BarGraphH.corner-l-b-1.bmp"))
			using (Bitmap bitmap = new Bitmap(stream))
				g.DrawImage(bitmap,xMin,yMax-cornerSize+1,cornerSize,cornerSize);
			using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BarGraphH.corner-r-b-1.bmp"))
			using (Bitmap bitmap = new Bitmap(stream))
				g.DrawImage(bitmap,xMax-cornerSize+1,yMax-cornerSize+1,cornerSize,cornerSize);

			g.DrawLine(pp,xMin+cornerSize,yMin,xMax-cornerSize,yMin);
			g.DrawLine(pp,xMax,yMin+cornerSize,xMax,yMax-cornerSize);
			g.DrawLine(pp,xMax-cornerSize,yMax,xMin+cornerSize,yMax);
			g.DrawLine(pp,xMin,yMax-cornerSize,xMin,yMin+cornerSize);


			Brush brushBar = new SolidBrush(barGraphColor);
			// A clamped value is drawn in dark red instead of BarGraphColor.
			if (this.outOfRange)
				brushBar = new SolidBrush(Color.DarkRed);

			Brush brushBlack = new SolidBrush(Color.Black);

			g.FillRectangle(brushBar,recBar);
			// Stores the painted bar for the next comparison in CurrentValue.
			recOld = recBar;

			int[] value;

			int[] value20 = new int[] { 0, 50, 100 };
			int[] value40 = new int[] { -100, -50, 0, 50, 100 };
			int[] value80 = new int[] { 0, 25, 50, 75, 100 };
			int[] value160 = new int[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
			// The number of ticks grows with the scale width: 3, 5 or 11 ticks in plain view, and
			// 5, 9 or 21 in difference view, switching when dx100 exceeds 100 and then 200. With
			// dx100 256 the plain scale gets 0, 10, ..., 100.
			value = value20;

			if (this.diffView)
			{
				value = value40;
				if (dx100>100)
					value = new int[] { -100, -75, -50, -25, 0, 25, 50, 75, 100 };
				if (dx100>200)
					value = new int[] { -100, -90, -80, -70, -60, -50, -40, -30, -20, -10, 0, 10, 
										  20, 30, 40, 50, 60, 70, 80, 90, 100 };
			}
			else
			{
				if (dx100>100)
					value = value80;
				if (dx100>200)
					value = value160;
			}

			float x = 0;
			// Uses the bar's mapping: difference view offsets from xPos0, otherwise x is
			// marginLeft plus (10+value) units. Example with dx100 256: 50 maps to 8 + 60*2.56 =
			// 161.6.
			for (int i=0;i<value.Length;i++)
			{
				if (this.diffView)
					x =   this.xPos0 + (float)value[i]*(float)dx100/100;
				else
					x =  this.marginLeft + (float)(10+value[i])*(float)dx100/100;
				
				// Every other tick is labelled so the labels stay apart, but every tick gets a
				// line.
				if (i%2==0)
				{
					string s = value[i].ToString();
					size = g.MeasureString(s,this.Font);
					g.DrawString(s, this.Font, brushBlack, x-size.Width/2, (float)labelTop);
				}
				g.DrawLine(pp, x, (float)(this.boxHeight-1), x, 1);
			}

			// Unit
			size = g.MeasureString(unitStr,this.Font);
			// x still holds the last tick (100), so the unit text sits 15 pixels to the right of
			// it.
			g.DrawString(unitStr, this.Font, brushBlack, x+15, (float)labelTop);

		}

		private void BargraphH_Resize(object sender, System.EventArgs e)
		{
			// Same order as DifferenceView: scale first, then the bar, then the repaint.
			this.reCalculate();
			this.calcBar();
			this.Invalidate();
		}
}
}
