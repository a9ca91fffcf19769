/*
 * Draws one horizontal bar inside a grey rounded box over a scale in user units from MinVal to
 * MaxVal; in difference view the scale is centred on zero and sized by MaxVal. Setting MinVal or
 * MaxVal reassigns DifferenceView, whose setter recomputes the clamp limits with a 10% margin,
 * runs reCalculate and calcBar, and repaints. CurrentValue clamps to those limits and invalidates
 * only the strips the bar edges moved across since the last paint. The Paint handler places the
 * values from getTicks using the bar's percent mapping and stores the painted bar in recOld.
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
	/// Summary description for BargraphUserValueH.
	/// </summary>
	public partial class BargraphUserValueH : System.Windows.Forms.UserControl
	{
		private double currentValue=0;

		private int xPos0;
		private int dx100;

		private int marginLeft;
		private int marginTop;
		private int barHeight;
		private int boxHeight;

		private System.Drawing.Rectangle recBar;
		/// <summary>
		/// Bar as last painted, compared in CurrentValue to limit invalidation.
		/// </summary>
		private System.Drawing.Rectangle recOld;

		/// <summary>
		/// Lower clamp limit, derived in the DifferenceView setter from the shown range.
		/// </summary>
		private double minVal;
		
		private bool diffView = false;
		/// <summary>
		/// Set when the last value was clamped; the bar is then painted dark red instead of green.
		/// </summary>
		private bool outOfRange = false;

		private string unitStr = "";

		/// <summary>
		/// User range given through MinVal and MaxVal; maxVal is the derived upper clamp limit.
		/// </summary>
		private double minValShowed;
		private double maxValShowed;
		private double maxVal;

		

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


		public bool DifferenceView
		{
			get
			{
				return diffView;
			}
			set
			{
				diffView = value;
				
				// Example: MinVal 0 and MaxVal 50 give limits -5..55 in plain view and -55..55 in
				// difference view. The upper limit always uses MaxVal-MinVal, so MinVal 10 and
				// MaxVal 50 give 54.
				this.minVal = (diffView) ? (-(maxValShowed*1.1)) : (minValShowed-(maxValShowed-minValShowed)*0.1);
				this.maxVal = maxValShowed+(maxValShowed-minValShowed)*0.1;
				// reCalculate runs before calcBar because the bar is placed with the scale it
				// sets.
				this.reCalculate();
				this.calcBar();
				this.Invalidate();
			}
		}


		/// <summary>
		/// Uses the same pixel scale as the percent bar: 120 units across the width minus two
		/// margins of Width/40, where 100 units correspond to the shown range.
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
				// colour and needs a full repaint.
				bool outOfRangeOld = this.outOfRange;
				this.outOfRange = false;

				if (value>maxVal)
				{
					value = maxVal;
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
					// Invalidates only the strips between the old and new left and right edges,
					// over the old bar's height.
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


			Brush brushBar = new SolidBrush(Color.Green);
			if (this.outOfRange)
				brushBar = new SolidBrush(Color.DarkRed);

			Brush brushBlack = new SolidBrush(Color.Black);

			g.FillRectangle(brushBar,recBar);
			// Stores the painted bar for the next comparison in CurrentValue.
			recOld = recBar;

			int[] value = getTicks();

			float x = 0;
			// The user-unit range that maps to 100 percent: MaxVal in difference view, otherwise
			// MaxVal-MinVal.
			double span = (this.diffView) ? this.maxValShowed : (this.maxValShowed-this.minValShowed);
			for (int i=0;i<value.Length;i++)
			{
				// Ticks are in user units and are placed like the bar (calcBar): as percent of the
				// shown range (of MaxVal in difference view).
				double percent = 0;
				// A zero span (MinVal equal to MaxVal, or MaxVal 0 in difference view) puts every
				// tick at percent 0 instead of dividing by zero. Example in plain view with MinVal
				// 0 and MaxVal 50: tick 25 becomes 50 percent.
				if (span != 0)
					percent = (this.diffView) ? value[i]*100.0/span : (value[i]-this.minValShowed)*100/span;
				if (this.diffView)
					x =   this.xPos0 + (float)percent*(float)dx100/100;
				else
					x =  this.marginLeft + (float)(10+percent)*(float)dx100/100;
				
				// Only every other tick gets a label, but every tick gets a line.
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
			// x is left at the last tick, so the unit text sits 15 pixels to the right of it.
			g.DrawString(unitStr, this.Font, brushBlack, x+15, (float)labelTop);

		}

		private void BargraphH_Resize(object sender, System.EventArgs e)
		{
			this.reCalculate();
			this.calcBar();
			this.Invalidate();
		}

		public double MinVal
		{
			set
			{
				minValShowed = value;
				// Assigning the current view back to DifferenceView reruns its setter, which
				// recomputes the limits, the scale and the bar, and then repaints.
				DifferenceView = diffView;
			}
			get
			{
				return minValShowed;
			}
		}
		public double MaxVal
		{
			set
			{
				maxValShowed = value;
				// Same as MinVal: the limits are recomputed from the new maximum right away.
				DifferenceView = diffView;
			}
			get
			{
				return maxValShowed;
			}
		}

		/// <summary>
		/// Returns 3, 5 or 11 ticks from MinVal to MaxVal, depending on whether dx100 exceeds 100
		/// and then 200, each truncated toward zero. Example: MinVal 0 and MaxVal 7 with 5 ticks
		/// use a step of 1.75 and give 0, 1, 3, 5, 7.
		/// </summary>
		private int[] getTicks()
		{
			int[] result = new int[3];
			result[0] = (int)minValShowed;
			// The midpoint comes from two truncations. Example: MinVal 0.5 and MaxVal 10 give 0 +
			// (int)4.75 = 4.
			result[1] = (int)minValShowed+(int)((maxValShowed-minValShowed)/2);
			result[2] = (int)maxValShowed;

			if (dx100>100)
			{	
				double tickd = (maxValShowed-minValShowed)/4;
				result = new int[5];

				for (int i=0;i<5;i++)
				{
					result[i] = (int)(minValShowed+tickd*i);
				}
			}
			// Checked after the 5-tick case, so a wide scale replaces those ticks with 11.
			if (dx100>200)
			{	
				double tickd = (maxValShowed-minValShowed)/10;
				result = new int[11];

				for (int i=0;i<11;i++)
				{
					result[i] = (int)(minValShowed+tickd*i);
				}
			}

			return result;
		}
	}
}
