using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// generates the linearization table picture displayed in the dtm virtual instrument
	/// </summary>
	public class PictureGeneratorLinFlex80TablePage: PictureGeneratorLinFlex80 
	{
		/// <summary>
		/// creates a new picturegenerator
		/// </summary>
		public PictureGeneratorLinFlex80TablePage()
		{
			// The table page shows the whole tank picture uncropped and moves the graph left to
			// make room.
			graphPosX = 100;
			tankPicWidth = 450;
			tankPicXOffset = 0;
		}

		/// <summary>
		/// The same table picture is used for every selection.
		/// </summary>
		protected override string Picname(string sel)
		{
			return pictPath + @"pages\PgFX_LIN_Tabelle_1.png";
		}
	}
}
