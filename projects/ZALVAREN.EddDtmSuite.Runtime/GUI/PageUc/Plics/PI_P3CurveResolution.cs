namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Echo curve resolution of the P3 request as the views pass it (0: every point, 1: medium).</summary>
	public enum PI_P3CurveResolution
	{
		P3HighRes = 0,
		P3MedRes = 1
	}
}
