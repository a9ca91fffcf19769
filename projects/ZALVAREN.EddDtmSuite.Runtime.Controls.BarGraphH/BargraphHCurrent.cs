/*
 * Draws one horizontal bar inside a grey rounded box over a fixed scale from 4 to 20, with every
 * mark labelled and the unit text after the last mark. CurrentValue clamps its input to
 * minVal..maxVal, lets calcBar update recBar, and invalidates only the strips the bar edges
 * crossed since the last paint. The Paint handler draws the box, the bar and the scale, and stores
 * the painted bar in recOld for that comparison. Resize runs reCalculate before calcBar because
 * the bar depends on the pixel scale that reCalculate sets.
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
	/// Summary description for BargraphHCurrent.
	/// </summary>
	public partial class BargraphHCurrent : System.Windows.Forms.UserControl
	{
		private double currentValue=0;

		private int xPos0;
		/// <summary>
		/// Pixel width of the 16 units from 4 to 20. Example: Width 324 gives marginLeft 40 and
		/// dx100 244.
		/// </summary>
		private int dx100;

		private int marginLeft;
		private int marginTop;
		private int barHeight;
		private int boxHeight;

		private System.Drawing.Rectangle recBar;
		/// <summary>
		/// Bar as last painted, used by CurrentValue to invalidate only what changed.
		/// </summary>
		private System.Drawing.Rectangle recOld;

		/// <summary>
		/// Clamp limits for CurrentValue; a value outside them is stored at the limit.
		/// </summary>
		private double minVal;
		private double maxVal;		
		
		private bool diffView = false;
		/// <summary>
		/// Set when the last value was clamped; the bar is then painted dark red.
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
			this.components = new System.ComponentModel.Container();
			// 
			// BargraphHCurrent
			// 
			this.Name = "BargraphHCurrent";
			this.Size = new System.Drawing.Size(324, 36);
			this.Resize+=new EventHandler(BargraphH_Resize);
			this.Paint+=new PaintEventHandler(BargraphH_Paint);
		}
		#endregion


		/// <summary>
		/// Uses margins of Width/8 on both sides and the whole remaining width for the scale. The 4
		/// mark sits at the left margin, which is xPos0.
		/// </summary>
		private void reCalculate()
		{
			// recalculate control dimensions, sizes
			// bar graph scale 4 .. 20
			
			this.marginLeft = this.Width/8;
			this.dx100 = (int)((Width-2*marginLeft)/1);
			this.xPos0 = marginLeft;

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
					// Invalidates only the strips between the old and new edges. Example: a right
					// edge moving from 150 to 130 invalidates x 130..150 over the old bar's
					// height.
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
			// The two fills form a cross that leaves the four 8x8 corner squares for the bitmaps
			// from the assembly's manifest resources.
			int cornerSize = 8;

			Graphics g = e.Graphics;
			SizeF size = g.MeasureString("20",this.Font);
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
			// Each corner bitmap is loaded from its resource stream and disposed again on every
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
			int[] value80 = new int[] { 0, 25, 50, 75, 100 };
			int[] value160 = new int[] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
			value = value20;

			if (dx100>100)
				value = value80;
			if (dx100>200)
				value = value160;

			// The scale marks are 4, 8, 12, 16 and 20.
			value = new int[] { 4, 8, 12, 16, 20 };

			float x = 0;
			for (int i=0;i<value.Length;i++)
			{
				// Example with Width 324: 4 maps to 40, 12 maps to 40 + 8*244/16 = 162, and 20
				// maps to 284.
				x =  this.marginLeft + (float)(-4+value[i])*(float)dx100/16;
				
				
				string s = value[i].ToString();
				size = g.MeasureString(s,this.Font);
				g.DrawString(s, this.Font, brushBlack, x-size.Width/2, (float)labelTop);
				g.DrawLine(pp, x, (float)(this.boxHeight-1), x, 1);
			}

			// Unit
			size = g.MeasureString(unitStr,this.Font);
			// x is left at the 20 mark, so the unit text starts 10 pixels to the right of it.
			g.DrawString(unitStr, this.Font, brushBlack, x+10, (float)labelTop);

		}

		private void BargraphH_Resize(object sender, System.EventArgs e)
		{
			// The scale is recomputed before calcBar, which places the bar with it.
			this.reCalculate();
			this.calcBar();
			this.Invalidate();
		}
}
}
