using System;

namespace ZALVAREN.Comtest
{
	/// <summary>
	/// Communication settings of the Comtest tool, edited by FormSettings.
	/// </summary>
	[Serializable]
	public class ComtestSettingsCommunication
	{
		/// <summary>"USB" (CONNECT 4) or "SIO" (CONNECT 2/3 on a COM port).</summary>
		public string ConnectType = "USB";

		/// <summary>COM port number, 1..32.</summary>
		public int ComPort = 1;

		/// <summary>CONNECT serial number; 0 means any attached CONNECT.</summary>
		public int SerialNumber = 0;

		/// <summary>HART master address: 1 primary, 0 secondary master.</summary>
		public int HartMasterAddress = 1;

		/// <summary>"I2C" (normal) or "async".</summary>
		public string I2CMode = "I2C";

		public bool ForceVVOTunnel = false;

		/// <summary>Response poll interval in milliseconds.</summary>
		public int RespPollInterval = 100;
	}
}
