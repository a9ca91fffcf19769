using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Generates the linearization table picture displayed in the dtm virtual instrument
	/// </summary>
	public class PictureGeneratorLinBar80TablePage : PictureGeneratorLinBar80
	{
		/// <summary>
		/// creates a new picturegenerator
		/// </summary>
		public PictureGeneratorLinBar80TablePage()
		{
			// The table page places a narrower graph further left and shows the whole tank picture
			// uncropped.
			graphPosX = 115;
			graphWidth = 220;
			graphHeight = 180;
			tankPicWidth = 450;
			tankPicXOffset = 0;
		}
		/// <summary>
		/// The table picture depends only on whether the device is differential, not on the
		/// selection.
		/// </summary>
		protected override string Picname(string sel)
		{
			DtmMethodArgument args = new DtmMethodArgument(instData, context, dictionary);
			P3BarFunctions functions = new P3BarFunctions();
			if (functions.IsDif(args))
			{
				return pictPath + @"pages\PgBR_LIN_Tabelle_1_DIF.png";

			}
			else
			{
				return pictPath + @"pages\PgBR_LIN_Tabelle_1.png";
			}
		}
	}
}
