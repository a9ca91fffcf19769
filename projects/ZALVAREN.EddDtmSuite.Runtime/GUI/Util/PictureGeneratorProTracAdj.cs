/*
 * Draws the ProTrac adjustment or application picture chosen by the application type. A file-name
 * suffix is derived from the sub device type number, and label texts are overlaid when loadPicInfo
 * returns 2. A label that would start left of the picture is pulled to x 0 and given a two-line
 * box, so its text wraps instead of running off the edge. picInfoFound from the last render drives
 * IsLanguageDependant.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using System.Drawing;
	using System.IO;

	using ZALVAREN.EddDtmSuite.Runtime.Variables;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


	/// <summary>
	/// EMA GUI: Generate the ProTrac set up picture
	/// </summary>
    public class PictureGeneratorProTracAdj : PictureGenerator
    {
        public PictureGeneratorProTracAdj()
        {
        }

        /// <summary>
        /// Get the picture to use 
        /// </summary>
        /// <param name="selectedItem">the selected item</param>
        /// <returns>the selected picture</returns>
        protected override Bitmap getPicture(string selectedItem)
        {
			string picName							= "Pages\\PgPRO_ADJ_Level.png";
			string _fiber							= "";
			string _standard						= "";
			Bitmap tempBitmap						= new Bitmap(standardPictureWidth, standardPictureHeight);
			Graphics g								= Graphics.FromImage(tempBitmap);
			// The device number comes from the SubDeviceType string variable, not from the
			// context's device type id.
			ZalvarenSubDeviceId tmpDeviceTypeClass		= new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
			ProTracFunctions tmpProTrac				= new ProTracFunctions();
			// _standard is the suffix for most pictures. _fiber copies it only when it is exactly
			// _Fiber, so the weigh scale pictures get either _Fiber or no suffix.
			_standard								= tmpProTrac.GetStandardPicExtFromDevType(tmpDeviceTypeClass.DeviceTypeNo);
			if (_standard == "_Fiber")
				_fiber								= _standard;

            // Application values not listed keep the plain level picture set at the start.
            switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
			{
				case (int)ProTracFunctions.Applications.level:
                    // Device numbers 202, 211, 206 and 207 always use the plain level picture and
                    // ignore the suffix.
                    switch (tmpDeviceTypeClass.DeviceTypeNo)
					{
						case "202":
						case "211":
						case "206":
						case "207":
                        picName		= "Pages\\PgPRO_ADJ_Level.png";
						break;
					
						default:
						picName		= "Pages\\PgPRO_ADJ_Level" + _standard + ".png";
						break;
					}
					break;
				
				case (int)ProTracFunctions.Applications.density:
					picName = "Pages\\PgPRO_APP_Density" + _standard + ".png";
					break;
				
				case (int)ProTracFunctions.Applications.massFlow:
					picName = "Pages\\PgPRO_APP_MassFlow" + _standard + ".png";
					break;

				case (int)ProTracFunctions.Applications.weighScale:
					// A suffix of _Fiber gives Pages\PgPRO_ADJ_WeighScale_Fiber.png; any other
					// suffix gives Pages\PgPRO_ADJ_WeighScale.png.
					picName = "Pages\\PgPRO_ADJ_WeighScale" + _fiber + ".png";
					break;

				case (int)ProTracFunctions.Applications.stdSlave:
					picName = "Pages\\PgPRO_APP_StdSlave" + _standard + ".png";
					break;

				case (int)ProTracFunctions.Applications.pointLevel:
					picName = "Pages\\PgPRO_ADJ_PointLevel" + _standard + ".png";
					break;

				case (int)ProTracFunctions.Applications.summationSlave:
                // The same four device numbers as in the level case use the plain summation slave
                // picture.
                switch (tmpDeviceTypeClass.DeviceTypeNo)
					{
						case "202":
						case "211":
						case "206":
						case "207":
                        picName		= "Pages\\PgPRO_APP_SummSlave.png";
						break;
					
						default:
						picName		= "Pages\\PgPRO_APP_SummSlave" + _standard + ".png";
						break;
					}
					break;

				case (int)ProTracFunctions.Applications.vaporCompensation:
					picName = "Pages\\PgPRO_APP_VaporComp" + _standard + ".png";
					break;
			
				case (int)ProTracFunctions.Applications.weighScaleSumSlave:
					picName = "Pages\\PgPRO_APP_WeighScale_SummSlave" + _fiber + ".png";
					break;

				case (int)ProTracFunctions.Applications.xRayAlarm:
					picName = "Pages\\PgPRO_APP_XRay" + _standard + ".png";
					break;

			}
 
			pictureFilename = Path.GetFileName(picName);
			try
			{
				// Only the load and the draw are guarded. On failure the error goes to the
				// debugger log and a 10 by 10 bitmap is returned, which skips the label overlay
				// and leaves picInfoFound unchanged.
				Image pic				= LoadPictureFile(this.pictPath, picName);
				g.DrawImage(pic, 0, 0, standardPictureWidth, standardPictureHeight);
			}
			catch(Exception e)
			{
				System.Diagnostics.Debugger.Log(0, "err", picName + " error" + e.Message + e.StackTrace);
				return new Bitmap(10,10);
			}

			picInfoFound			= loadPicInfo(picName);
			if (picInfoFound == 2)
			{
				SolidBrush br = new SolidBrush(Color.Black);
				foreach (PictureLabelInfo pLabel in picInfos.Items)
				{
					int x		= 0;
					int height	= 0;
					int width	= 0;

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

					height			= (int)minSize.Height;
					// One pixel is added to make up for the fraction dropped by the cast.
					width			= (int)minSize.Width + 1;
					//if we have a negativ x-position, make the rectangle twice as hight
					//therefor we get a 2-lines-rectangle, shifted completely to the left side of the picture
					if (x < 0)
					{
						// Example: Left 20 with TopRight and a measured width of 57.8 gives x = 20
						// - 57 = -37 and width 58. The overflow is cut off, leaving width 21 at x
						// 0, and the height is doubled.
						height	= (int)minSize.Height * 2;
						width	+= x;
						x		= 0;
					}

					if (pLabel.ID == selectedItem && selectedItem != "")
						g.FillRectangle(new SolidBrush(Color.Yellow), x, pLabel.Top, width, height);

					// Drawing into a rectangle rather than at a point lets DrawString wrap the
					// text within the width and clip it to the height. The highlight box and the
					// text therefore share the same bounds.
					Rectangle layoutRectangle = new Rectangle(x, pLabel.Top, width, height);
					g.DrawString(pLabel.Text, drawFont, br, layoutRectangle);

				}	// foreach (PictureLabelInfo pLabel in picInfos.Items)
			}	// if (picInfoFound == 2)

			return tempBitmap;	
        }

        public override bool IsLanguageDependant
        {
            get
            {
                // True only if the last render loaded label info with result 2; a failed load
                // keeps the previous value.
                return (picInfoFound == 2);
            }
        }

        public override string PictureFile
        {
            get
            {
				// Wildcard pattern matching PgPRO names that contain _ADJ_.
				return "PgPRO*_ADJ_*";
            }
        }
}
}
