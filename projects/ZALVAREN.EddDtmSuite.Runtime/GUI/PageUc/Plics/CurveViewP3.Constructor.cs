using System;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// The members of CurveViewP3 that no other piece declares: constructor, the panel-fitting
	/// helper, the mouse handlers InitializeComponent wires to panelBitmap and the print picture.
	/// </summary>
	public partial class CurveViewP3
	{
		// Multi-sensor hooks (slave count, primary sensor) that the view asks for when they are set.
		private Func<int> m_pEventCountOfSlaveConnectedToP3;
		private Func<int> m_pEventValueOfCurrentPrimarySensor;

		public CurveViewP3()
		{
			helper = new VisibleControlsHelper();
			InitializeComponent();
			// the hold button acts as the hold check box
			cbHold = new CurveHold(btCurveHold);
			cbHold.CheckedChanged += new EventHandler(cbHold_CheckedChanged);
			// AddInit follows once the host has set Context and Dictionary (its layout needs the
			// device type). Dispose removes the filter again.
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

		/// <summary>Starts a click, a zoom frame or a shift; panelBitmap_MouseUp finishes it.</summary>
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

		/// <summary>
		/// Picture of the shown range for the printout: grid, axes and the active curves on white.
		/// </summary>
		private Bitmap BuildCurvesForPrinting()
		{
			Bitmap rc = new Bitmap(600, 470);
			using (Graphics g = Graphics.FromImage(rc))
			{
				g.TextRenderingHint = textRenderingHint;
				g.Clear(Color.White);
				if (ecv == null)
					return rc;
				int curves = 0;
				if (bRawCurveActive) curves |= (int)VWCFlags.CurveModelRawCurveP05;
				if (bEchoCurveActive) curves |= (int)VWCFlags.CurveModelEchoCurveP05;
				if (bDetectionCurveActive) curves |= (int)VWCFlags.CurveModelDetectionCurveP05;
				if (bErrorCurveActive) curves |= (int)VWCFlags.CurveModelErrorCurveP05;
				if (bEchoCurveComparisonActive) curves |= (int)VWCFlags.CurveModelEchoCurveComparison;
				if (bOverfillActive) curves |= (int)VWCFlags.CurveModelOverfillDetection;
				if (bRawCurveVoltActive) curves |= (int)VWCFlags.CurveModelRawCurveV;
				if (bBaselineCurveActive) curves |= (int)VWCFlags.CurveModelBaselineCurve;
				if (bDifferenceBaselineCurveActive) curves |= (int)VWCFlags.CurveModelDiffBaselineCurveV;
				if (bDetectionCurveVoltPosActive) curves |= (int)VWCFlags.CurveModelDetectionCurveVPos;
				if (bDetectionCurveVoltNegActive) curves |= (int)VWCFlags.CurveModelDetectionCurveVNeg;
				ecv.Zoom(fStartXShow, fEndXShow, fStartYShow, fEndYShow);
				EchoPictureInfo info = new EchoPictureInfo();
				// background, graph, axes, distance and grid below the curves
				using (Bitmap pic = ecv.GetBitmap(rc.Size, ref info, 0x7F | curves))
					g.DrawImage(pic, 0, 0);
			}
			return rc;
		}
	}
}
