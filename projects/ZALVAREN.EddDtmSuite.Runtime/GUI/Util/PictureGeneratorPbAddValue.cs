/*
 * Renders the additional-value picture. The sub device id parsed from the device type id picks a
 * PS, FX or BR picture, which is drawn stretched on a bitmap of standard size. Label texts are
 * laid over it when loadPicInfo returns 2. updatePicInfo rewrites the text of the OUT label as a
 * dictionary text followed by the unit of the additional value in parentheses.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using System.Drawing;
	using System.IO;

	using ZALVAREN.EddDtmSuite.Runtime.Variables;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


	/// <summary>
	/// Generate the add value picture
	/// </summary>
	public class PictureGeneratorPbAddValue : PictureGenerator
	{
		#region overrides

		public PictureGeneratorPbAddValue()
		{

		}

		/// <summary>
		/// Get the picture to use 
		/// </summary>
		/// <param name="selectedItem">the selected item</param>
		/// <returns>the selected picture</returns>
		protected override Bitmap getPicture(string selectedItem)
		{
			Bitmap tempBitmap		= new Bitmap(standardPictureWidth, standardPictureHeight);
			Graphics g				= Graphics.FromImage(tempBitmap);
			string pictureName		= "Pages\\PgPS_ADDPA_x2xxx.png";

			ZalvarenSubDeviceId tmpSdi	= new ZalvarenSubDeviceId(context.DeviceTypeId);

			// Flex devices use the FX picture only when the device type number is 67; other flex
			// devices keep the PS default.
			switch (tmpSdi.MeasType)
			{
				case ZalvarenSubDeviceId.MeasuringTypes.flex:
					if (tmpSdi.DeviceTypeNo == "67")
						pictureName	= "Pages\\PgFX_ADDPA_32067.png";
					break;
				case ZalvarenSubDeviceId.MeasuringTypes.barRel:
				case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
				// All three bar measuring types share one picture. Measuring types not listed keep
				// the PS default.
				case ZalvarenSubDeviceId.MeasuringTypes.barDif:
					pictureName	= "Pages\\PgBR_ADDPA_x2xxx.png";
					break;
			}	// switch (tmpSdi.MeasType)

			pictureFilename = Path.GetFileName(pictureName);
			Image pic		= LoadPictureFile(pictPath, pictureName);
			g.DrawImage(pic, 0, 0, standardPictureWidth, standardPictureHeight);

			picInfoFound	= loadPicInfo(pictureName);
			if (picInfoFound == 2)
			{
				SolidBrush br	= new SolidBrush(Color.Black);
				foreach (PictureLabelInfo pLabel in picInfos.Items)
				{
					int x = 0;

					// 900 / 96 dpi = 9.375, truncated to 9 points.
					int iFontSize	= (int)(900f / tempBitmap.HorizontalResolution);

					Font drawFont	= new Font("Arial", iFontSize);
					SizeF minSize	= g.MeasureString(pLabel.Text, drawFont);

					switch (pLabel.TextAlign)
					{
						case PictureLabelInfo.LabelAlignment.TopCenter:
							x		= pLabel.Left - (int)minSize.Width / 2;
							break;
						case PictureLabelInfo.LabelAlignment.TopRight:
							x		= pLabel.Left - (int)minSize.Width;
							break;
						case PictureLabelInfo.LabelAlignment.TopLeft:
						default:
							x		= pLabel.Left;
							break;
					}	// switch - else (pLabel.TextAlign)

					// Only a non-empty selection that equals the label ID gets the yellow box.
					if (pLabel.ID == selectedItem && selectedItem != "")
						g.FillRectangle(new SolidBrush(Color.Yellow), x, pLabel.Top, minSize.Width, minSize.Height);
					g.DrawString(pLabel.Text, drawFont, br, x, pLabel.Top);

				}	// foreach (PictureLabelInfo pLabel in picInfos.Items)
			}	// if (picInfoFound == 2)

			return tempBitmap;
		}

		protected override void updatePicInfo()
		{
			string tmpStr				= "";
			// The methods object is looked up by the context's function namespace and cast with
			// as. Its PaAddValueUnit supplies the unit below.
			PlicsMethods tmpPlics		= DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as PlicsMethods;
			int tmpPvSelValue			= instData.GetVariable("PaAddValueSelect").ValueInt;

			DtmMethodArgument tmpArg	= new DtmMethodArgument(instData, context, dictionary);
			UnitList tmpUnitList		= new UnitList(2);
			// The unit number returned by PaAddValueUnit is turned into unit text by a UnitList
			// built with argument 2. This lookup runs even when picInfos is null.
			tmpStr						= tmpUnitList.Unit(tmpPlics.PaAddValueUnit(tmpArg));

			if (picInfos != null)
			{
				foreach (PictureLabelInfo pLabel in picInfos.Items)
				{
					// Every label with ID OUT gets the new text: a dictionary text X and unit bar
					// give X (bar). Other labels keep their loaded text.
					if (pLabel.ID == "OUT")
						pLabel.Text		= dictionary.Text("3800") + " (" + tmpStr + ")";
				}
			}
		}
		

		#endregion
	}
}
