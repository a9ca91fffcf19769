namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Echo curve resolution of the plics (P2) request (RequestEchoCurves.ScanRate).</summary>
	public enum PI_PlicsCurveResolution
	{
		low = 1,
		high = 2
	}
}
