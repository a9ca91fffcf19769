/*
 * Chooses the position-correction or offset picture for a pressure device and returns the loaded
 * file directly, with no label text. Difference-pressure devices get an offset picture that
 * depends on the active application. Everything else, including a null instData, gets the
 * position-correction picture.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

	/// <summary>
	/// Generate location correction picture
	/// </summary>
	public class PictureGeneratorOffsetBar80 : PictureGenerator
	{
		protected string pictureType;

		public PictureGeneratorOffsetBar80()
		{
		}

		/// <summary>
		/// Get the picture to use 
		/// </summary>
		/// <param name="selectedItem">the selected item</param>
		/// <returns>the selected picture</returns>
		protected override Bitmap getPicture(string selectedItem)
		{
			string tmpPicName;
			DtmMethodArgument dtmMethodArg = new DtmMethodArgument(instData, context, dictionary);
			P3BarFunctions p3BarFunctions = new P3BarFunctions();

			bool isElDif = (instData != null) && p3BarFunctions.IsElDif(dtmMethodArg);
			bool isDif = p3BarFunctions.IsDif(dtmMethodArg);
						
			tmpPicName = "PgBr_Lagekorrektur_5xxxx.png";

			if (instData != null)
			{
				if (isDif)
				{				
				// Level, density and interface share one offset picture, and flow and differential
				// pressure share the Flow variant. Any other application value keeps the
				// position-correction picture set above.
				switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
				{
				case (int)P3BarFunctions.Application.Level:
				case (int)P3BarFunctions.Application.Density:
				case (int)P3BarFunctions.Application.Interface:
					tmpPicName = "PgBr_Offset_8xxxx.png";
					break;
					case (int)P3BarFunctions.Application.Flow:
					case (int)P3BarFunctions.Application.DiffPressure:
					tmpPicName = "PgBr_Offset_8xxxx_Flow.png";
					break;
				}
				}
				else
				{
					tmpPicName = "PgBr_Lagekorrektur_5xxxx.png";
				}


			}
			// pictureFilename holds the bare file name, while the load path puts the pages folder
			// in front of it.
			pictureFilename = tmpPicName;
			return LoadPictureFile(this.pictPath, "pages\\" + tmpPicName);
		}

		public override bool IsLanguageDependant
		{
			get
			{
				return (picInfoFound == 2);
			}
		}
	}
}
