/*
 * Draws the sealing-surface picture for a flex probe, choosing rod, rope or coax by the range the
 * ProbeFlex_Type value falls in. Label texts are overlaid when loadPicInfo returns 2. The
 * Assistant subclass reuses all of this and differs only in the pictureType value it sets.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using ZALVAREN.EddDtmSuite.Runtime.Variables;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

	using System.Drawing;
	using System.IO;

	public class PictureGeneratorProbeLenFlexP3 : PictureGenerator
	{
		protected string pictureType;

		public PictureGeneratorProbeLenFlexP3()
		{
			pictureType						= "";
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
			// The default rod picture stays when instData is null or the probe type lies outside 0
			// to 299, including negative values.
			string pictureName		= "Pages\\PgFX_Dichtflaeche_3x08x_Stab.png";
			int probeType;

			if (instData != null)
			{
				probeType			= instData.GetVariable("ProbeFlex_Type").ValueInt;
				// The three ranges do not overlap, so at most one assignment applies; 150, for
				// example, selects the rope picture.
				if (probeType >= 0 && probeType <= 99)
					pictureName		= "Pages\\PgFx_Dichtflaeche_3x08x_Stab.png";
				if (probeType >= 100 && probeType <= 199)
					pictureName		= "Pages\\PgFx_Dichtflaeche_3x08x_Seil.png";
				if (probeType >= 200 && probeType <= 299)
					pictureName		= "Pages\\PgFx_Dichtflaeche_3x08x_Koax.png";
			}
			pictureFilename = Path.GetFileName(pictureName);
			Image pic				= LoadPictureFile(pictPath, pictureName);
			g.DrawImage(pic, 0, 0, standardPictureWidth, standardPictureHeight);

			picInfoFound			= loadPicInfo(pictureName);
			if (picInfoFound == 2)
			{
				SolidBrush br		= new SolidBrush(Color.Black);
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

					// A selection highlights only the label whose ID equals it, and an empty
					// selection highlights none.
					if (pLabel.ID == selectedItem && selectedItem != "")
						g.FillRectangle(new SolidBrush(Color.Yellow), x, pLabel.Top, minSize.Width, minSize.Height);
					g.DrawString(pLabel.Text, drawFont, br, x, pLabel.Top);

				}	// foreach (PictureLabelInfo pLabel in picInfos.Items)
			}	// if (picInfoFound == 2)

			return tempBitmap;
		}

		public override string PictureFile
		{
			get
			{
				return "PgFX_Dichtflaeche_*";
			}
		}
	}
	/// <summary>
	/// The base constructor runs first, so pictureType ends as Assistant rather than the empty
	/// string set by the parent constructor.
	/// </summary>
	public class PictureGeneratorProbeLenFlexP3Assistant : PictureGeneratorProbeLenFlexP3
	{
		public PictureGeneratorProbeLenFlexP3Assistant()
		{
			pictureType	= "Assistant";
		}
	}
}
