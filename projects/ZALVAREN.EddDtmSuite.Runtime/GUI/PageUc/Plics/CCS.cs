namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Canvas bits of CurveView for EchoCurveViewer.GetBitmap (the non-curve bits of eGraphParts).</summary>
	public enum CCS
	{
		ORIGINS = 0x02,
		AXIS = 0x0C,
		LEVELS = 0x10,
		GRID = 0x20,
		ECHOLOG = 0x40,
		ALL = 0x7F
	}
}
