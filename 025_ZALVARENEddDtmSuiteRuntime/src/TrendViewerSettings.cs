namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// View settings of a trend viewer that a trend manager keeps while its views are closed and
	/// reopened.
	/// </summary>
	public class TrendViewerSettings
	{
	}
}
