namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>HART unit codes of the echo curve distance axis; DistanceInZeroValue shows the axis unconverted.</summary>
	public enum Units
	{
		FT = 44,
		M = 45,
		DistanceInZeroValue = 250
	}
}
