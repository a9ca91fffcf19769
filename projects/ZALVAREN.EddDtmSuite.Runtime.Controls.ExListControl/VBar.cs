/*
 * A control that draws a vertical bar for a percentage. Its height is split into 120 units
 * covering -10 to 110 percent. Percent clamps to that range and repaints only when the value
 * changes. The paint handler fills green from the zero line upward for positive values or downward
 * for negative ones, then draws a border and tick lines every 10 percent.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl
{
	/// <summary>Vertical percent bar</summary>
	public class VBar : System.Windows.Forms.Control
	{
		/// <summary>Percent</summary>
		private double percent;

		/// <summary>Container</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>constructor</summary>
		public VBar()
		{
			InitializeComponent();

			percent = 0;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Code generated
		private void InitializeComponent()
		{
			this.Size = new System.Drawing.Size(24, 150);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.vBar_Paint);
		}
		#endregion

		#region Property

		/// <summary>Gets or sets the percent</summary>
		public double Percent
		{
			get	{ return percent; }

			set
			{
				// range test
				if (value!=percent) 
				{
					// For example, 150 is stored as 110 and -30 as -10.
					if (value > 110) value = 110; 
					if (value < -10) value = -10;

					percent = value; 

					// Invalidate schedules a repaint so the bar follows the new value.
					Invalidate();
				}
			}
		}

		#endregion

		#region On Paint
		private void vBar_Paint(object sender, PaintEventArgs e)
		{
			// clear
			e.Graphics.Clear(this.BackColor);

			Pen borderPen = new Pen(Color.Black);
			Pen linePen = new Pen(Color.Gray);
			Brush brush = new SolidBrush(Color.Green);
		
			// For example, with a height of 150: unity is 1.25, the zero line sits at 150 - 12 =
			// 138, and 50 percent gives y = 62.5, so the fill starts at 138 - 62 = 76 and is 62
			// high.
			double unity = this.Height / 120.0;
			double y = unity * percent;
			
			int negLength =  this.Height - (int)(unity * 10);

			if (y > 0) e.Graphics.FillRectangle(brush, 0, negLength - (int)y, Width, (int)y);
			else e.Graphics.FillRectangle(brush, 0, negLength, Width, (int)(-y));
			
			// area
			e.Graphics.DrawRectangle(borderPen, 0, 0, Width -1, Height -1);

			// lines 
			for (int p = 0; p<=100; p+=10)
			{
				int n = negLength - (int)(unity*p);
				int w = Width/4;
					
				// The ticks at 0 and 100 span the full width, 50 spans half, and the rest span a
				// quarter.
				if (p == 0 || p == 100) w = Width-1;
				if (p == 50) w = Width/2;

				e.Graphics.DrawLine(linePen, 0, n, w, n);
			}
		}
		#endregion
	}
}
