namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Status parameters of the P3 diagnosis page.</summary>
	public static class StatusParameters
	{
		/// <summary>Reset ids for P3Functions.ResetInformationXml: in the 4000/5000 band id - 1 is the min/max object, above 8000 the HART configuration flag.</summary>
		public enum ID
		{
			MeasurementValue = 4001,
			InterfaceDistance = 4002,
			ElectronicTemperature = 5001,
			LevelReliability = 5003,
			InterfaceReliability = 5004,
			SensorTemperature = 5006,
			Dielectricity = 5007,
			StaticPressure = 5008,
			HartDeviceState = 8001
		}
	}
}
