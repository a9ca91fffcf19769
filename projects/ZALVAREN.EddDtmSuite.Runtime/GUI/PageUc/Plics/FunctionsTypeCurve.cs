namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>EchoShot items of the P2 echo lists (EchoShot.EchoShotItems).</summary>
	public enum FunctionsTypeCurve
	{
		Echo = EchoShot.EchoShotItems.Echos,
		Detection = EchoShot.EchoShotItems.Stoerechos
	}
}
