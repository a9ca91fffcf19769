using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// generates the linearization table picture displayed in the dtm virtual instrument
	/// </summary>
	public class PictureGeneratorLinFmcwTablePage: PictureGeneratorLinFmcw
	{
		/// <summary>
		/// creates a new picturegenerator
		/// </summary>
		public PictureGeneratorLinFmcwTablePage()
		{
			// The whole tank picture is shown uncropped, with the graph moved left.
			graphPosX = 100;
			tankPicWidth = 450;
			tankPicXOffset = 0;
		}

		/// <summary>
		/// The same table picture is used for every selection.
		/// </summary>
		protected override string Picname(string sel)
		{
			return pictPath + @"pages\PgPS_LIN_1x169_Tabelle_1.png";
		}
	}
}
