namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// What a TrendView shows: the trend the DTM records while online, or the trend memory read
	/// from the device.
	/// </summary>
	public enum TrendViewMode
	{
		DtmTrend,
		DeviceTrend
	}
}
