using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "EchoCurveStorageStatusP3": the echo curve storage settings of a P3 device as the
	/// storage assistant's final page lists them, with the button that starts the assistant.
	/// </summary>
	public class EchoCurveStorageStatusP3 : DeviceTrendStatus
	{
		public EchoCurveStorageStatusP3()
		{
			Name = "EchoCurveStorageStatusP3";
			assistant = "StartEchoCurveStorageAssistent";
		}

		protected override void showSettings(DtmMethodArgument arg)
		{
			DeviceTrendPageFinal.showTrendSettingsPlicsP3(rtBox1, arg, true);
		}
	}
}
