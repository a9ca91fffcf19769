/*
 * Draws a ring of eight dots and, while its timer runs, moves the highlighted dot one place every
 * 100 ms. Start and Stop only switch the timer. Each change calls Invalidate, so OnPaint redraws
 * from position and from whether the timer is enabled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ProgressIndictor
{
	/// <summary>
	/// Spinner shown while a communication job runs: a ring of dots, one of them
	/// highlighted in CircleColor, turning while started.
	/// </summary>
	public class ProgressIndicator : Control
	{
		private const int DotCount = 8;
		private Color circleColor = Color.DarkGreen;
		private int position;
		private Timer timer;

		public ProgressIndicator()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			timer = new Timer();
			timer.Interval = 100;
			timer.Tick += new EventHandler(timer_Tick);
		}

		/// <summary>Colour of the highlighted dot.</summary>
		public Color CircleColor
		{
			get { return circleColor; }
			set { circleColor = value; Invalidate(); }
		}

		public void Start()
		{
			timer.Start();
		}

		public void Stop()
		{
			timer.Stop();
			Invalidate();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Wraps over the eight dots, so position 7 steps to 0.
			position = (position + 1) % DotCount;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			float size = Math.Min(Width, Height);
			float dot = size / 5f;
			// Leaves half a dot of margin: a 100 px square gives dot 20 and radius 40, so the dots
			// reach exactly to the edges.
			float radius = (size - dot) / 2f;
			PointF center = new PointF(Width / 2f, Height / 2f);
			for (int i = 0; i < DotCount; i++)
			{
				double angle = 2 * Math.PI * i / DotCount;
				float x = center.X + radius * (float)Math.Sin(angle) - dot / 2f;
				float y = center.Y - radius * (float)Math.Cos(angle) - dot / 2f;
				// When stopped, every dot is grey, which is why Stop invalidates.
				Color color = (timer.Enabled && i == position) ? circleColor : Color.LightGray;
				using (Brush brush = new SolidBrush(color))
					e.Graphics.FillEllipse(brush, x, y, dot, dot);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The timer is created here, so the control disposes it.
			if (disposing)
				timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
