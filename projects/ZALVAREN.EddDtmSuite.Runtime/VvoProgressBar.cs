using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN
{
	/// <summary>
	/// Step bar of an assistant: Steps segments, the ones before StepValue in the done colour,
	/// the current one in the active colour, with Text written over it.
	/// </summary>
	public class VvoProgressBar : Control
	{
		private int steps = 1;
		private int stepValue;
		private Color activeColor = Color.SteelBlue;
		private Color doneColor = Color.LightSteelBlue;

		public VvoProgressBar()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public int Steps
		{
			get { return steps; }
			set { steps = Math.Max(1, value); Invalidate(); }
		}

		public int StepValue
		{
			get { return stepValue; }
			set { stepValue = value; Invalidate(); }
		}

		/// <summary>Colours of the vendor (OEM) for the current and the finished steps.</summary>
		public void SetOemColor(Color active, Color done)
		{
			activeColor = active;
			doneColor = done;
			Invalidate();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			float width = (float)Width / steps;
			for (int i = 0; i < steps; i++)
			{
				Color color = i < stepValue ? doneColor : (i == stepValue ? activeColor : Color.Gainsboro);
				using (Brush brush = new SolidBrush(color))
					e.Graphics.FillRectangle(brush, i * width + 1, 1, width - 2, Height / 3f);
			}
			TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(0, Height / 3 + 2, Width, Height - Height / 3 - 2), ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}
	}
}
