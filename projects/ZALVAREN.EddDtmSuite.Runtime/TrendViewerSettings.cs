namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// View settings of a trend viewer that a trend manager keeps while its views are closed and
	/// reopened.
	/// </summary>
	public class TrendViewerSettings
	{
		/// <summary> Curves shown on the left and the right axis; -100 until the viewer chose them </summary>
		public int Curve1Nr = -100;
		public int Curve2Nr = -100;
	}
}
