using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "DeviceTrendStatusP3": the device trend settings of a P3 device, with the button that
	/// starts the trend assistant.
	/// </summary>
	public class DeviceTrendStatusP3 : DeviceTrendStatus
	{
		public DeviceTrendStatusP3()
		{
			Name = "DeviceTrendStatusP3";
		}

		protected override void showSettings(DtmMethodArgument arg)
		{
			DeviceTrendPageFinal.showTrendSettingsPlicsP3(rtBox1, arg, false);
		}
	}
}
