namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>Values of the noise detection parameters (NoiseDetectionInfo_*).</summary>
	public static class NoiseDetection
	{
		public static class NoiseDetectionInfo
		{
			/// <summary>NoiseDetectionInfo_Active.</summary>
			public enum ActiveModes
			{
				inactive = 0,
				active = 1
			}
		}
	}
}
