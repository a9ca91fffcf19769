/*
 * Draws several horizontal bars stacked as rows, one per entry of currentValue, each with an
 * optional label on the left and a shared percent scale (0..100, or -100..100 in difference view).
 * SetValues feeds the values: it clamps them, flags rows that are out of range and, if any value
 * changed, runs reCalculate and then calcBar for every row before repainting. reCalculate derives
 * the height of the row block and the pixel scale from barHeight, spaceHeight and the row count.
 * For that reason currentValue, labels, outOfRange and recBar must all exist with matching lengths
 * before any property setter, Resize or Paint runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging ;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH
{
	/// <summary>
	/// Summary description for BargraphHStack.
	/// </summary>
	public partial class BargraphHStack : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Parallel per-row arrays, all indexed by row number.
		/// </summary>
		private double[] currentValue = null;
		private string[] labels = null;
		private bool[] outOfRange = null;

		private int xPos0;
		private int dx100;

		private int marginLeft;
		private int marginRight;
		private int barHeight;
		private int boxHeight;

		/// <summary>
		/// One rectangle per row. Paint fills it as the row background and draws the bar in its
		/// middle half.
		/// </summary>
		private System.Drawing.Rectangle[] recBar;

		/// <summary>
		/// Lower clamp limit, -10 or -110 depending on DifferenceView; the upper limit is fixed at
		/// 110.
		/// </summary>
		private double minVal;
		
		private bool diffView = false;

		/// <summary>
		/// Vertical gap in pixels between rows; 0 draws all the rows inside one outlined box.
		/// </summary>
		private int spaceHeight = 4;
		private bool showLabel = true;
		/// <summary>
		/// Pixels above the first row. When this is tall enough for a line of text, the scale
		/// labels are drawn there.
		/// </summary>
		private int topOffset = 0;

		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if (disposing)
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
			// BargraphHStack
			// 
			this.Name = "BargraphHStack";
			this.Size = new System.Drawing.Size(420, 186);
			this.Resize += new System.EventHandler(this.BargraphH_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.BargraphH_Paint);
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
				// Leaves 10 units below 0, or below -100, to match the 120-unit scale.
				this.minVal = (this.diffView) ? (-110) : (-10);
				this.reCalculate();
				this.Invalidate();
			}
		}

		public int BarHeight
		{
			get
			{
				return barHeight;
			}
			set
			{
				barHeight = value;
				this.reCalculate();
				this.Invalidate();
			}
		}

		public int SpaceHeight
		{
			get
			{
				return spaceHeight;
			}
			set
			{
				spaceHeight = value;
				this.reCalculate();
				this.Invalidate();
			}
		}

		public int TopOffset
		{
			get
			{
				return topOffset;
			}
			set
			{
				topOffset = value;
				this.reCalculate();
				this.Invalidate();
			}
		}

		public bool ShowLabel
		{
			get
			{
				return showLabel;
			}
			set
			{
				showLabel = value;
				this.reCalculate();
				this.Invalidate();
			}
		}
		/// <summary>
		/// Example for the block height: barHeight 20, spaceHeight 4 and 5 rows give 24*5 - 4 = 116
		/// pixels, since there is no gap after the last row.
		/// </summary>
		private void reCalculate()
		{
			// recalculate control dimensions, sizes
			// new bar graph range -110..110
			
			this.boxHeight = (this.barHeight + this.spaceHeight)*this.currentValue.Length-this.spaceHeight; 
			this.marginRight = 0;

			// With labels the scale fits into Width minus marginLeft; without labels it uses the
			// whole width. Example in plain view, no labels, Width 420: dx100 = (int)(420/1.2) =
			// 350 and xPos0 = 35, so 0..100 spans x 35..385.
			if (this.diffView)
				if(this.showLabel)
				{
					this.dx100 = (int)((Width-this.marginLeft-this.marginRight)/ 1.2/ 2);
					this.xPos0 = this.marginLeft + (this.Width-this.marginLeft)/2;
				}
				else
				{
					this.dx100 = (int)((Width-this.marginRight)/ 1.2/ 2);
					this.xPos0 = this.marginLeft + this.Width/2;
				}
			else
				if(this.showLabel)
				{
					this.dx100 = (int)((Width-this.marginLeft-this.marginRight)/1.2);
					this.xPos0 = marginLeft+dx100/10;
				}
				else
				{
					this.dx100 = (int)((Width-this.marginRight)/1.2);
					this.xPos0 = dx100/10;
				}
		}

	
		private void BargraphH_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			
			Graphics g = e.Graphics;
			SizeF size = g.MeasureString("100",this.Font);
			int xMin = 0;
			int xMax;
			int yMin = 0;

			 xMax = ClientSize.Width-1;
			
			yMin = topOffset; 
			// The drawn block is shifted down by topOffset, and labels below it start 4 pixels
			// under its bottom edge.
			int yMax = this.boxHeight-1+this.topOffset;
			
			int labelTop = yMax + 4;

			int greyWert = 192;
			
			Pen pp = new Pen(Color.FromArgb(greyWert,greyWert,greyWert));
			Brush brush = new SolidBrush(Color.FromArgb(255,255,255));
			// With no gaps, one white rectangle and a single grey outline cover all the rows.
			if (this.spaceHeight==0)
			{
				g.FillRectangle(brush,marginLeft,yMin,xMax-marginLeft,yMax-yMin);
				g.DrawLine(pp,xMin,yMin,xMax,yMin);
				g.DrawLine(pp,xMax,yMin,xMax,yMax);
				g.DrawLine(pp,xMax,yMax,xMin,yMax);
				g.DrawLine(pp,xMin,yMax,xMin,yMin);
			}

			Brush brushBar = new SolidBrush(Color.FromArgb(255,255,237,0));

			Brush brushBlack = new SolidBrush(Color.Black);

			for (int varNum = 0; varNum<this.currentValue.Length; varNum++)
			{
				// A new brush is chosen for each row, so an out-of-range row turns dark red
				// without affecting the others.
				if (this.outOfRange[varNum])
					brushBar = new SolidBrush(Color.DarkRed);
				else
					brushBar = new SolidBrush(Color.FromArgb(255,255,237,0));

				// With gaps, each row gets its own background and side lines, so the gaps keep the
				// control's own background.
				if (this.spaceHeight>0)
				{
					if(this.showLabel)
						g.FillRectangle(brush, this.marginLeft, this.recBar[varNum].Top,
							xMax-marginLeft, this.recBar[varNum].Height-1);
					else
						g.FillRectangle(brush, xMin, this.recBar[varNum].Top,
							xMax, this.recBar[varNum].Height-1);
					g.DrawLine(pp,xMin,this.recBar[varNum].Top,xMin,this.recBar[varNum].Bottom-1);
					g.DrawLine(pp,xMax,this.recBar[varNum].Top,xMax, this.recBar[varNum].Bottom-1);
				}
				
				// The bar fills the middle half of its row. Example: barHeight 20 gives a 10-pixel
				// bar starting 6 pixels below the row top.
				Rectangle barSmall = this.recBar[varNum];
				barSmall.Height = this.barHeight/2;
				barSmall.Y += this.barHeight/4+1;
				g.FillRectangle(brushBar,barSmall);
				size = g.MeasureString(labels[varNum],this.Font);
				// Row labels are right-aligned 4 pixels to the left of marginLeft.
				if(this.showLabel)
					g.DrawString(this.labels[varNum], this.Font, brushBlack, this.marginLeft-4-size.Width,
						(float)this.recBar[varNum].Top+1);
				g.DrawLine(pp, xMin, this.recBar[varNum].Top, xMax, this.recBar[varNum].Top);
				if (this.spaceHeight>0)
					g.DrawLine(pp, xMin, this.recBar[varNum].Bottom-1, xMax, this.recBar[varNum].Bottom-1);
			}
			if(this.showLabel)
				g.DrawLine(pp, marginLeft, yMin, marginLeft, yMax);

			int[] value;

			int[] value20 = new int[] { 0, 50, 100 };
			int[] value40 = new int[] { -100, -50, 0, 50, 100 };
			int[] value80 = new int[] { 0, 25, 50, 75, 100 };
			int[] value160 = new int[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
			// Tick sets grow with dx100 (above 100, then above 200): 3, 5 or 11 ticks in plain
			// view, and 5, 9 or 21 in difference view.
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
			for (int i=0;i<value.Length;i++)
			{
				// Same mapping as the bar: difference view offsets from xPos0, and plain view adds
				// 10 units so that 0 sits inside the left margin.
				if (this.diffView)
					x =   this.xPos0 + (float)value[i]*(float)dx100/100;
				else
					if(this.showLabel)
						x =  this.marginLeft + (float)(10+value[i])*(float)dx100/100;
					else
						x =  (float)(10+value[i])*(float)dx100/100;
				
				if (i%2==0)
				{
					// Scale labels carry a percent sign, and only every other tick is labelled.
					string s = value[i].ToString()+"%";
					size = g.MeasureString(s,this.Font);
					// If topOffset leaves room for a line of text plus 2 pixels, the labels go
					// above the rows. They are repeated below when there are more than 4 rows.
					if (this.topOffset >= size.Height+2)
					{
						g.DrawString(s, this.Font, brushBlack, x-size.Width/2, this.topOffset - size.Height - 2);
						if (this.currentValue.Length>4)
							g.DrawString(s, this.Font, brushBlack, x-size.Width/2, (float)labelTop);
					}
					else
						g.DrawString(s, this.Font, brushBlack, x-size.Width/2, (float)labelTop);
				}
				
				if (this.spaceHeight==0)
					g.DrawLine(pp, x, (float)(this.boxHeight-1), x, 1);
				// With gaps, each tick line is drawn row by row so that it does not cross the
				// gaps.
				if (this.spaceHeight>0)
				{
					for (int varNum=0;varNum<this.currentValue.Length;varNum++)
						g.DrawLine(pp, x, this.recBar[varNum].Top, x, this.recBar[varNum].Bottom-1);
				}
			}
		}

		private void BargraphH_Resize(object sender, System.EventArgs e)
		{
			// Every row is rebuilt after the scale changes, because each row's bar depends on
			// dx100 and xPos0.
			this.reCalculate();
			for (int varNum = 0;varNum<this.currentValue.Length;varNum++)
				calcBar(varNum);
			this.Invalidate();
		}

		/// <summary>
		/// Clamps values to minVal..110 both in the caller's array and in currentValue. An array
		/// longer than currentValue is ignored entirely, and a shorter one updates only the leading
		/// rows. The out-of-range flags are always updated, but the recalculation and repaint
		/// happen only when some input differs from its stored value.
		/// </summary>
		public void SetValues(double[] values)
		{
			bool calcNecessary = false;
			if (this.currentValue.Length>=values.Length)
			{
				for (int varNum=0;varNum<values.Length;varNum++)
				{
					if (this.currentValue[varNum]!=values[varNum])
					{
						calcNecessary = true;
					}
					this.outOfRange[varNum] = false;
					if (values[varNum]>110)
					{
						values[varNum] = 110;
						this.outOfRange[varNum] = true;
					}
					if (values[varNum]<minVal)
					{
						values[varNum] = minVal;
						this.outOfRange[varNum] = true;
					}
					this.currentValue[varNum] = values[varNum];
				}
			}
			if (calcNecessary)
			{
				this.reCalculate();
				for (int varNum = 0;varNum<this.currentValue.Length;varNum++)
					calcBar(varNum);
				this.Invalidate();
			}
					
		}

	}
}
