namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>EchoShot items of the P3 echo data table (EchoShot.EchoShotItems).</summary>
	public enum EDTConstsP3
	{
		EdtIDecho = EchoShot.EchoShotItems.EchosP3,
		ifalseSignals = EchoShot.EchoShotItems.FalseSignalsP3
	}
}
