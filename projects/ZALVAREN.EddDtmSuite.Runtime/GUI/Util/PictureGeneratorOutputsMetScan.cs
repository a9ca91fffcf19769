/*
 * Picks the outputs picture by device type id, using the SIL variant for the two 391 ids when
 * ApprovalSil is non-zero. It then records the name and leaves rendering to the base class
 * getPicture.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using System.Drawing;

	using ZALVAREN.EddDtmSuite.Runtime.Variables;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

	/// <summary>
	/// Generate the picture for the outputs
	/// </summary>
	public class PictureGeneratorOutputsMetScan : PictureGenerator
	{
		#region construction, destruction
		public PictureGeneratorOutputsMetScan()
		{
			
		}

		#endregion
		#region overrides
		protected override Bitmap getPicture(string selectedItem)
		{
			string pictureName = "PgMET62x_Ausgaenge.png";

			// Without instance data the device id is not consulted and the 62x default is kept;
			// unlisted ids keep it too.
			if (instData != null)
			{
				switch (context.DeviceTypeId)
				{
					case "160624":
						pictureName = "PgMET62x_Ausgaenge.png";
						break;
					case "160625":
						pictureName = "PgMET625_Ausgaenge.png";
						break;
					case "160693":
						pictureName = "PgMET69x_Ausgaenge.png";
						break;
					case "160662":
						pictureName = "PgMET662_Ausgaenge.png";
						break;
					case "160391":
					case "161391":    //-- Meterar-All
						// Any non-zero value counts as SIL here.
						if (instData.GetVariable("ApprovalSil").ValueInt != 0)
							pictureName = "PgMET391_SIL_Ausgaenge.png";
						else
							pictureName = "PgMET391_Ausgaenge.png";
						break;
				}
			}
			pictureFilename = pictureName;
			// PictureName gets the pages folder prefix while pictureFilename keeps only the file
			// name. Both are set before base.getPicture runs.
			PictureName		= "pages\\" + pictureName ;

			return base.getPicture(selectedItem);
		}

		public override string PictureFile
		{
			get
			{
				return "PgMET6*";
			}
		}

		#endregion	// overrides
	}
}
