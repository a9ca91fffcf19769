/*
 * Renders the application picture for MET devices. The device type id picks a file-name prefix,
 * and the function block's application type and sensor variables pick a suffix. The combined file
 * is drawn, stretched, onto a bitmap of standard size. When loadPicInfo returns 2 for that file,
 * each entry in picInfos is drawn on top as text, and the entry whose ID matches the selected item
 * gets a yellow background. picInfoFound is overwritten by every getPicture call, so
 * IsLanguageDependant describes the last rendered picture and is false before the first one.
 */
using System.Drawing;
using System.IO;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Overrides getPicture, IsLanguageDependant and PictureFile. context, instData, blockNo,
	/// pictPath, picInfos, picInfoFound and the standard picture size are not declared here and are
	/// inherited from PictureGenerator.
	/// </summary>
	public class PictureGeneratorMetApplication : PictureGenerator
	{
        public PictureGeneratorMetApplication()
		{
			// Starts at 0, so IsLanguageDependant returns false until a render has set it from
			// loadPicInfo.
			picInfoFound		= 0;
			// Gives picInfos a non-null collection from construction on.
			picInfos			= new PictureLabelInfos();
		}


        #region protected methods

        /// <summary>
        /// Get the picture to use 
        /// </summary>
        /// <param name="selectedItem">the selected item</param>
        /// <returns>the selected picture</returns>
        protected override Bitmap getPicture(string selectedItem)
        {
            // Every return path hands back this canvas, so the result is always
            // standardPictureWidth by standardPictureHeight, whatever the size of the file drawn
            // into it.
            Bitmap tempBitmap = new Bitmap(standardPictureWidth, standardPictureHeight);
            Graphics g = Graphics.FromImage(tempBitmap);
            // Fallback for unknown device types; it is a complete file name and is restored after
            // the suffix switches below.
            string pictureName = "Pages\\Fuellstand_Universell.png";
            string DevTypeId;
           
            // picture for selected application
            DevTypeId = context.DeviceTypeId;
            // The device type id is compared as an exact string. Four ids share the 6xx prefix and
            // two share the 391 prefix. Both prefixes end in an underscore so that a suffix
            // completes them, for example Pages\PgMET6xx_App_ plus Universell_HART.png.
            switch (DevTypeId)
            {
                case "160624":
                case "160625":
                case "160693":
                case "160662":
                   pictureName = "Pages\\PgMET6xx_App_";
                    break;
                case "160391":
                case "161391":
                    pictureName = "Pages\\PgMET391_App_";
                    break;
            }
            
            // variables to choose the right bitmap
            InstanceVariable ApplType, fbSenType, fbSenTypeId;

            // The block's application type, read from the FB section at blockNo, is the outer key.
            // Each branch appends exactly one suffix, except the flow branch, whose inner switch
            // has no default.
            ApplType = instData.GetVariable("FbType", "FB", blockNo);

            switch (ApplType.ValueInt)
            {
                //	Metering place
                //  Value in EB for Grafik selection not relevant
                case 7:     //-- FBTypes.MeteringPlace = 7;
                    // A difference order of 1 selects the 1-2 picture. Any other value, including
                    // 0, selects the 2-1 picture.
                    int orderNo = instData.GetVariable("FbDifferenceOrder", "FB", blockNo).ValueInt;
                    if (orderNo == 1)
                        pictureName += "Differenzmessstelle_1-2.png";
                    else
                        pictureName += "Differenzmessstelle_2-1.png";
                    break;
                //	Flusmessung
                case 8:     //-- FBTypes.Flow = 8;
                    fbSenType = instData.GetVariable("FbSensorType", "FB", blockNo);
                    // For flow, the FB sensor type chooses the picture. Only pressure and
                    // ultrasonic sensors also read the EB sensor type id.
                    switch (fbSenType.ValueInt)
                    {	// valueInt == "EB" SensorTypeId
                        case 1:     //-- FBSensorTypes.Pressure                            
                            // A null EB variable falls back to the 5xxxx flow picture, the same as
                            // an unlisted id. Ids 221 and 235 both map to 5x15x, and 225 maps to
                            // the 8xxxx picture that the tuning-fork case also uses.
                            fbSenTypeId = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                            if (fbSenTypeId != null)
                            {
                                if (fbSenTypeId.ValueInt == 225)   // -- MET_6xxxx_Application
                                    pictureName += "Durchfluss_8xxxx.png";
                                else
                                    if (fbSenTypeId.ValueInt == 221)   // -- MET_5x15x_Application
                                    pictureName += "Durchfluss_5x15x.png";
                                else
                                    if (fbSenTypeId.ValueInt == 235)   // -- MET_3x15x_Application
                                    pictureName += "Durchfluss_5x15x.png";
                                else 
                                    pictureName += "Durchfluss_5xxxx.png";
                            }
                            else pictureName += "Durchfluss_5xxxx.png";
                            break;
                        // Radar displacer, tuning fork, displacer and Topol sensors each map to
                        // one fixed flow picture without reading the EB section.
                        case 6:     //-- FBSensorTypes.RadarDisplacer
                            pictureName += "Durchfluss_6x06x.png";
                            break;
                        case 2:     //-- FBSensorTypes.TuneFork
                            pictureName += "Durchfluss_8xxxx.png";
                            break;
                        case 5:     //-- FBSensorTypes.Displacer
                            pictureName += "Durchfluss_3x06x.png";
                            break;
                        case 4:     //-- FBSensorTypes.Ultrasonic
                            // Only id 25287 switches to the 1x17x picture. A missing variable or
                            // any other id gives 1x06x.
                            fbSenTypeId = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                            if (fbSenTypeId != null)
                            {
                                if (fbSenTypeId.ValueInt == 25287)   // -- OUPUT_Multiparameter
                                    pictureName += "Durchfluss_1x17x.png";
                                else
                                    pictureName += "Durchfluss_1x06x.png";
                            }
                            else pictureName += "Durchfluss_1x06x.png";
                            break;
                        case 3:     //-- FBSensorTypes.Topol
                            pictureName += "Durchfluss_2x06x.png";
                            break;
                        case 10:     //-- FBSensorTypes.Universal
                            pictureName += "Durchfluss_Universell.png";
                            break;
                        // Digital sensors use the shared Universell_HART picture in the flow,
                        // universal, level and pressure branches rather than a picture specific to
                        // the application.
                        case 13:    //-- FBSensorTypes.Digital
                            pictureName += "Universell_HART.png";
                            break;
                    }
                    // Flow sensor types not listed above append nothing. This leaves the bare
                    // prefix for a known device, or the untouched fallback for an unknown one.
                    break;
                //	Universell
                case 1: //-- FBTypes.Universal = 1;
                    fbSenType = instData.GetVariable("FbSensorType", "FB", blockNo);
                    // Types 10 and 13 get their own pictures, types 1 to 6 and 14 all share the
                    // HART picture, and any other value uses Universell.png.
                    switch (fbSenType.ValueInt)
                    {
                        case 10: //-- FBSensorTypes.Universal = 10
                            pictureName += "Universell_4_20.png";
                            break;
                        case 13: //-- FBSensorTypes.Digital = 13
                            pictureName += "Universell_HART.png";
                            break;
                        // everething but a ZALVAREN Sensor
                        case 1: //-- FBSensorTypes.Pressure = 1;
                        case 2: //-- FBSensorTypes.TuneFork = 2;
                        case 3: //-- FBSensorTypes.Topol = 3;
                        case 4: //-- FBSensorTypes.Ultrasonic = 4;
                        case 5: //-- FBSensorTypes.Displacer = 5;
                        case 6: //-- FBSensorTypes.RadarDisplacer = 6;
                        case 14:    //-- FBSensorTypes.Tanklink = 14;
                            pictureName += "Universell_HART.png";
                            break;
                        default:    //-- the default picture 
                            pictureName += "Universell.png";
                            break;
                    }
                    break;
                //	Grenzstandspuelung
                case 5: //-- FBTypes.Boundary = 5;
                    // Boundary blocks ignore the sensor variables and always append the 3x06x
                    // interface picture.
                    pictureName += "Trennschicht_3x06x.png";
                    break;
                //	Fuellstand
                case 2: //-- FBTypes.Level = 2;
                    fbSenType = instData.GetVariable("FbSensorType", "FB", blockNo);
                    switch (fbSenType.ValueInt)
                    {	// valueInt == "EB" SensorTypeId
                        case 1:     //-- FBSensorTypes.Pressure                            
                            // This is the same EB lookup as in the flow branch. Here, however, 221
                            // selects Universell_5x15x while 235 selects Fuellstand_5x15x, so the
                            // two ids give different level pictures.
                            fbSenTypeId = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                            if (fbSenTypeId != null)
                            {
                                if (fbSenTypeId.ValueInt == 225)   // -- MET_6xxxx_Application
                                    pictureName += "Fuellstand_8xxxx.png";
                                else
                                    if (fbSenTypeId.ValueInt == 221)   // -- MET_5x15x_Application
                                        pictureName += "Universell_5x15x.png";
                                else
                                    if (fbSenTypeId.ValueInt == 235)   // -- MET_3x15x_Application
                                        pictureName += "Fuellstand_5x15x.png";
                                else
                                    pictureName += "Fuellstand_5xxxx.png";
                            }
                            else pictureName += "Fuellstand_5xxxx.png";
                            break;
                        case 6:     //-- FBSensorTypes.RadarDisplacer
                            pictureName += "Fuellstand_6x06x.png";
                            break;
                        case 2:     //-- FBSensorTypes.TuneFork
                            pictureName += "Fuellstand_8xxxx.png";
                            break;
                        case 5:     //-- FBSensorTypes.Displacer
                            pictureName += "Fuellstand_3x06x.png";
                            break;
                        // Tanklink sensors in a level block reuse the interface picture of the
                        // boundary application.
                        case 14:    //--  FBSensorTypes.Tanklink
                            pictureName += "Trennschicht_3x06x.png";
                            break;
                        case 4:     //-- FBSensorTypes.Ultrasonic
                            fbSenTypeId = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                            if (fbSenTypeId != null)
                            {
                                if (fbSenTypeId.ValueInt == 25287)   // -- OUPUT_Multiparameter
                                    pictureName += "Fuellstand_1x17x.png";
                                else
                                    pictureName += "Fuellstand_1x06x.png";
                            }
                            else pictureName += "Fuellstand_1x06x.png";
                            break;
                        case 3:     //-- FBSensorTypes.Topol
                            pictureName += "Fuellstand_2x06x.png";
                            break;
                        case 10:    //-- FBSensorTypes.Universal
                            pictureName += "Fuellstand_Universell.png";
                            break;
                        case 13:    //-- FBSensorTypes.Digital
                            pictureName += "Universell_HART.png";
                            break;
                        // Unlisted sensor types fall back to the same universal level picture used
                        // for unknown application types.
                        default:    //-- the default picture
                            pictureName += "Fuellstand_Universell.png";
                            break;
                    }
                    break;
                //	Prozessdruck
                case 3: //-- FBTypes.Pressure
                    fbSenType = instData.GetVariable("FbSensorType", "FB", blockNo);
                    // Pressure blocks tell apart only pressure, universal and digital sensors.
                    // Every other sensor type gets the universal pressure picture.
                    switch (fbSenType.ValueInt)
                    {	// valueInt == "EB" SensorTypeId
                        case 1:     //-- FBSensorTypes.Pressure                            
                            fbSenTypeId = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                            if (fbSenTypeId != null)
                            {
                                if (fbSenTypeId.ValueInt == 225)   // -- MET_6xxxx_Application
                                    pictureName += "Prozessdruck_8xxxx.png";
                                else
                                    if (fbSenTypeId.ValueInt == 221)   // -- MET_5x15x_Application
                                    pictureName += "Prozessdruck_5x15x.png";
                                else
                                    if (fbSenTypeId.ValueInt == 235)   // -- MET_3x15x_Application
                                    pictureName += "Prozessdruck_5x15x.png";
                                else 
                                    pictureName += "Prozessdruck_5xxxx.png";
                            }
                            else pictureName += "Prozessdruck_5xxxx.png";
                            break;
                        case 10:    //-- FBSensorTypes.Universal
                            pictureName += "Prozessdruck_Universell.png";
                            break;
                        case 13:    //-- FBSensorTypes.Digital
                            pictureName += "Universell_HART.png";
                            break;
                        default:    //-- the default picture
                            pictureName += "Prozessdruck_Universell.png";
                            break;
                    }
                    break;
                //	Universell2
                case 6: //-- FBTypes.Universal2 = 6;
                    // Universal2 blocks read the EB id only for pressure sensors. Every other
                    // sensor type, and a null EB variable, ends in Universell_5xxxx.
                    fbSenType = instData.GetVariable("FbSensorType", "FB", blockNo);
                    switch (fbSenType.ValueInt)
                    {
                        case 1:     //-- FBSensorTypes.Pressure
                            fbSenTypeId = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                            if (fbSenTypeId != null)
                            {
                                if (fbSenTypeId.ValueInt == 225)   // -- MET_6xxxx_Application
                                    pictureName += "Universell_8xxxx.png";
                                else
                                    if (fbSenTypeId.ValueInt == 221)   // -- MET_5x15x_Application
                                    pictureName += "Universell_5x15x.png";
                                else
                                    if (fbSenTypeId.ValueInt == 235)   // -- MET_3x15x_Application
                                    pictureName += "Universell_5x15x.png";
                                else
                                    pictureName += "Universell_5xxxx.png";
                            }
                            else
                            pictureName += "Universell_5xxxx.png";
                            break;
                        default:
                            pictureName += "Universell_5xxxx.png";
                            break;
                    }
                    break;                    
                // Example for an unknown device: a level block with a pressure sensor and EB id
                // 225 first builds Pages\Fuellstand_Universell.pngFuellstand_8xxxx.png. The
                // StartsWith check after the switch then cuts this back to the plain fallback.
                default:    //-- a default for unknown FBTypId     
                    pictureName += "Fuellstand_Universell.png";
                    break;
            }
            // Without a device prefix the default picture name stays complete.
            if (pictureName.StartsWith("Pages\\Fuellstand_Universell.png"))
                pictureName = "Pages\\Fuellstand_Universell.png";
            // Path.GetFileName drops the Pages folder, so
            // Pages\PgMET391_App_Prozessdruck_5x15x.png is stored as
            // PgMET391_App_Prozessdruck_5x15x.png.
            pictureFilename = Path.GetFileName(pictureName);
            Image pic = LoadPictureFile(pictPath, pictureName);
            // The picture is stretched to the standard size regardless of its own dimensions.
            g.DrawImage(pic, 0, 0, standardPictureWidth, standardPictureHeight);

            // loadPicInfo receives the full name including the Pages folder, not the bare name in
            // pictureFilename. Labels are drawn only when it returns 2; otherwise the bitmap holds
            // just the picture.
            picInfoFound = loadPicInfo(pictureName);
            if (picInfoFound == 2)
            {
                SolidBrush Br = new SolidBrush(Color.Black);
                foreach (PictureLabelInfo pLabel in picInfos.Items)
                {
                    int x = 0;

                    // The size comes from the bitmap's horizontal resolution: 900 / 96 dpi =
                    // 9.375, truncated to 9 points. The size is recomputed, and a new Font
                    // created, for every label.
                    int iFontSize = (int)(900f / tempBitmap.HorizontalResolution);

                    Font drawFont = new Font("Arial", iFontSize);
                    SizeF minSize = g.MeasureString(pLabel.Text, drawFont);

                    // Left is the anchor point. The cast binds before the division, so with Left
                    // 100 and a measured width of 57.8, TopCenter gives 100 - 57 / 2 = 72 and
                    // TopRight gives 100 - 57 = 43.
                    switch (pLabel.TextAlign)
                    {
                        case PictureLabelInfo.LabelAlignment.TopCenter:
                            x = pLabel.Left - (int)minSize.Width / 2;
                            break;
                        case PictureLabelInfo.LabelAlignment.TopRight:
                            x = pLabel.Left - (int)minSize.Width;
                            break;
                        case PictureLabelInfo.LabelAlignment.TopLeft:
                        default:
                            x = pLabel.Left;
                            break;
                    }

                    // The empty-string test stops labels with an empty ID from lighting up when
                    // nothing is selected. The box is filled before DrawString so the text stays
                    // on top of it.
                    if (pLabel.ID == selectedItem && selectedItem != "")
                        g.FillRectangle(new SolidBrush(Color.Yellow), x, pLabel.Top, minSize.Width, minSize.Height);
                    g.DrawString(pLabel.Text, drawFont, Br, x, pLabel.Top);
                }
            }
            return tempBitmap;
        }
        #endregion
        #region overrides
        public override bool IsLanguageDependant
        {
            get
            {
                // Holds only for the last getPicture call, since picInfoFound is reassigned on
                // every render.
                return (picInfoFound == 2);
            }
        }

        public override string PictureFile
        {
            get
            {
                // Returns a wildcard pattern for names starting with PgMET and containing _App_,
                // not the single file chosen by getPicture.
                return "Pages\\PgMET*_App_*";
            }
        }
        #endregion
    }
}
