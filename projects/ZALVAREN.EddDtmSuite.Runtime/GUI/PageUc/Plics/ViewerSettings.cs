using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Settings of an echo curve view that EchoManager keeps while the page is closed, so the view
	/// opens again as it was left (ranges, selected curves, hold curve, options, note).
	/// </summary>
	public class ViewerSettings
	{
		// ranges in curve units: shown part, background picture and whole picture
		public RectangleF Show;
		public RectangleF Back;
		public RectangleF Pic;

		public int SelectedEchoInfoId;
		public int SelectedEchoInfoPosition;
		public EchoShot HoldShot;
		public int SelectedHoldCurves;
		public int SelectedCurves;

		public bool ServiceMode;
		public bool HiResolution;
		public bool Extended;
		public bool Legende;
		public bool EchoData;
		public bool PlayTimerRuns;
		public bool OpenWithStoersignalausblendung;

		public int RadioButtonViewIndexChecked;
		public int RadioButtonViewIndexLastChecked;
		public string Note = "";
	}
}
