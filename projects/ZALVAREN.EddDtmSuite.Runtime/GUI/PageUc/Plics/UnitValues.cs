namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>HART unit codes of the lengths in the echo data (P2 in cm, P3 in m).</summary>
	public enum UnitValues
	{
		enDevDescr_in = 47,
		enDevDescr_m = 45,
		enDevDescr_cm = 48,
		enDevDescr_mm = 49
	}
}
