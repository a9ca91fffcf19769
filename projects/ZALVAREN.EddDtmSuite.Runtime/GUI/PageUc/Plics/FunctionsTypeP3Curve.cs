namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>EchoShot items of the P3 echo and false signal lists (EchoShot.EchoShotItems).</summary>
	public enum FunctionsTypeP3Curve
	{
		Echo = EchoShot.EchoShotItems.EchosP3,
		FalseSignals = EchoShot.EchoShotItems.FalseSignalsP3
	}
}
