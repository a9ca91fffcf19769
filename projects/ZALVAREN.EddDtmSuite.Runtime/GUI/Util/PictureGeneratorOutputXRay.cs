/*
 * Loads the output settings picture for the alarm indication mode straight from the pages folder
 * under pictPath and returns it at its own size, without scaling or labels.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using System;
	using System.Drawing;
	using System.IO;

	using ZALVAREN.EddDtmSuite.Runtime.Variables;

	/// <summary>
	/// Generate the picture for the output settings
	/// </summary>
	public class PictureGeneratorOutputXRay : PictureGenerator
	{
		public PictureGeneratorOutputXRay()
		{
		}


		protected override Bitmap getPicture(string selectedItem)
		{
			string pictureName = "";
			// variables to choose the right bitmap
			switch (instData.GetVariable("XRayAlarmIndication").ValueInt)
			{
				// Value 0 selects the dithering picture and 1 the safe-state picture. Any other
				// value leaves the name empty, so the combined path names the pages folder itself.
				case 0:
					pictureName = "PgPRO_OutputXRay_7xxxx_Dithering.png";
					break;
				case 1:
					pictureName = "PgPRO_OutputXRay_7xxxx_SafeState.png";
					break;
			}
			pictureFilename = pictureName;
			Bitmap picSettings;
			try
			{
				picSettings = new Bitmap(Path.Combine(pictPath, "pages", pictureName));
			}
			catch(Exception e)
			{
				// Any load failure is written to the debugger log and replaced by a blank 10 by 10
				// bitmap, so no exception reaches the caller.
				System.Diagnostics.Debugger.Log(0, "err", pictureName + " error" + e.Message + e.StackTrace);
				return new Bitmap(10,10);
			}
			return picSettings;
		}

		public override string PictureFile
		{
			get
			{
				return "PgPro*_OutputXRay_*";
			}
		}
	}
}
