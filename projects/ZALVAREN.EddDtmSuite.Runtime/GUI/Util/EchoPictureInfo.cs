namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	public class EchoPictureInfo
	{
		public EchoPictureInfo()
		{
		}
	}

	/// <summary>
	/// Plain holder for the visible x and y window; no check keeps start below end, so callers must
	/// order the values themselves.
	/// </summary>
	public class ViewRange

	{

		public double Xstart;

		public double Xend;

		public double Ystart;

		public double Yend;

		/// <summary>

		/// Initialisierung eines ViewRange mit Start- und Endwert von x und y

		/// </summary>

		public ViewRange(double Xstart, double Xend, double Ystart, double Yend)

		{

			this.Xstart = Xstart;

			this.Xend = Xend;

			this.Ystart = Ystart;

			this.Yend = Yend;

		}

	}
}
