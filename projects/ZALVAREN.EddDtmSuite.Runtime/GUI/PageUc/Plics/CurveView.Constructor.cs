using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// The members of CurveView that no other piece declares: constructor, the panel-fitting
	/// helper and the mouse handlers InitializeComponent wires to panelBitmap.
	/// </summary>
	public partial class CurveView : UserControl, ICurveViewBase, IMessageFilter
	{
		public CurveView()
		{
			InitializeComponent();
			AddInit();
			// Dispose removes the filter again.
			Application.AddMessageFilter(this);
		}

		/// <summary>
		/// Shows the whole panel inside the control: its bounds are kept for ResetFrameSize, and
		/// it is moved and shrunk into the client area, scrolling when it no longer fits.
		/// </summary>
		private void ShowFullFrame(Panel p)
		{
			ResetFrameSize();
			pFrame = p;
			rectFrame = new Rectangle(p.Location, p.Size);
			p.Size = new Size(Math.Min(p.Width, ClientSize.Width), Math.Min(p.Height, ClientSize.Height));
			p.Location = new Point(Math.Max(0, Math.Min(p.Left, ClientSize.Width - p.Width)), Math.Max(0, Math.Min(p.Top, ClientSize.Height - p.Height)));
			p.AutoScroll = true;
		}

		/// <summary>
		/// Starts a click, a zoom frame (left button in zoom mode) or a shift (left button in
		/// shift mode, right button in zoom mode); panelBitmap_MouseUp finishes it.
		/// </summary>
		private void panelBitmap_MouseDown(object sender, MouseEventArgs e)
		{
			pStart = pShifted = new Point(e.X, e.Y);
			clickedButton = holdButton = e.Button;
			bMouseMoved = false;
			dblClk = false;
		}

		private void panelBitmap_MouseMove(object sender, MouseEventArgs e)
		{
			if (holdButton == MouseButtons.None || es == null) return;
			// A few pixels of jitter still count as a click.
			if (!bMouseMoved && Math.Abs(e.X - pStart.X) < 3 && Math.Abs(e.Y - pStart.Y) < 3) return;
			bMouseMoved = true;

			if ((holdButton == MouseButtons.Left && bShiftModus) || (holdButton == MouseButtons.Right && !bShiftModus))
			{
				// Shift the shown range with the mouse, inside the range the cached image covers.
				float fDX = (e.X - pShifted.X) * (fEndXShow - fStartXShow) / panelBitmap.ClientSize.Width;
				float fDY = (e.Y - pShifted.Y) * (fEndYShow - fStartYShow) / panelBitmap.ClientSize.Height;
				fDX = Math.Max(fEndXShow - fEndXBack, Math.Min(fStartXShow - fStartXBack, fDX));
				fDY = Math.Max(fStartYBack - fStartYShow, Math.Min(fEndYBack - fEndYShow, fDY));
				fStartXShow -= fDX;
				fEndXShow -= fDX;
				fStartYShow += fDY;
				fEndYShow += fDY;
				pShifted = new Point(e.X, e.Y);
				bShiftCurveActive = true;
				panelBitmap.Cursor = handMove;
				panelBitmapPaint();
			}
			else if (holdButton == MouseButtons.Left && imgBitmap != null)
			{
				// Zoom frame over the current picture.
				gr.DrawImage(imgBitmap, 0, 0);
				gr.DrawRectangle(Pens.Black, Math.Min(pStart.X, e.X), Math.Min(pStart.Y, e.Y), Math.Abs(pStart.X - e.X), Math.Abs(pStart.Y - e.Y));
			}
		}
	}
}
