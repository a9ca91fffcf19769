/*
 * Renders the MET sensor selection picture. The suffix depends only on the block's FB sensor type
 * and, for pressure and ultrasonic sensors, on the EB sensor type id. The device type id selects
 * the prefix, and the stretched picture is drawn on a bitmap of standard size. When loadPicInfo
 * returns 2, the label texts are drawn over it and the selected one is highlighted in yellow.
 * picInfoFound from the last render drives IsLanguageDependant.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using ZALVAREN.EddDtmSuite.Runtime.Variables;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

    using System.Drawing;
    using System.IO;

    /// <summary>
    /// Generate the MET sensor/output selection picture
    /// </summary>
    public class PictureGeneratorMetSensorSel : PictureGenerator
    {
        public PictureGeneratorMetSensorSel()
		{
			// Zero until the first render, so IsLanguageDependant starts out false.
			picInfoFound		= 0;
			picInfos			= new PictureLabelInfos();
		}

        protected override Bitmap getPicture(string selectedItem)
        {
            Bitmap tempBitmap = new Bitmap(standardPictureWidth, standardPictureHeight);
            Graphics g = Graphics.FromImage(tempBitmap);

            // Fallback for device ids not listed. Any suffix appended to it is discarded by the
            // StartsWith check after the sensor switch.
            string pictureName = "Pages\\Fuellstand_Universell.png";
            string DevTypeId;
           
            // picture for selected application
            DevTypeId = context.DeviceTypeId;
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

            switch (instData.GetVariable("FbSensorType", "FB", blockNo).ValueInt)
            {	// valueInt == "EB" SensorTypeId
                // Pressure sensors read the EB id: 225 selects 8xxxx, 221 and 235 both select
                // 5x15x, and a null variable or any other id selects 5xxxx.
                case 1:     //-- FBSensorTypes.Pressure
                    InstanceVariable EbsenTypeId	= instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                    if (EbsenTypeId != null)
                    {
                        if (EbsenTypeId.ValueInt == 225)   // -- MET_6xxxx_Application
                            pictureName += "Universell_8xxxx.png";
                        else
                            if (EbsenTypeId.ValueInt == 221)   // -- MET_5x15x_Application
                            pictureName += "Universell_5x15x.png";
                        else
                            if (EbsenTypeId.ValueInt == 235)   // -- MET_3x15x_Application
                            pictureName += "Universell_5x15x.png";
                        else
                            pictureName += "Universell_5xxxx.png";
                    }
                    else pictureName += "Universell_5xxxx.png";
                    break;
                case 6:     //-- FBSensorTypes.RadarDisplacer
                    pictureName += "Universell_6x06x.png";
                    break;
                case 2:     //-- FBSensorTypes.TuneFork
                    pictureName += "Universell_8xxxx.png";
                    break;
                case 5:     //-- FBSensorTypes.Displacer
                // Displacer and tanklink sensors share the 3x06x picture.
                case 14:    //--  FBSensorTypes.Tanklink
                    pictureName += "Universell_3x06x.png";
                    break;
                case 4:     //-- FBSensorTypes.Ultrasonic
                    InstanceVariable EbsenType = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                    if (EbsenType != null)
                    {
                        // Only id 25287 selects the 1x17x picture; a null variable or any other id
                        // gives 1x06x.
                        if (EbsenType.ValueInt == 25287)   // -- OUPUT_Multiparameter
                            pictureName += "Universell_1x17x.png";
                        else
                            pictureName += "Universell_1x06x.png";
                    }
                    else pictureName += "Universell_1x06x.png";
                    break;
                case 3:     //-- FBSensorTypes.Topol
                    pictureName += "Universell_2x06x.png";
                    break;
                case 10:    //-- FBSensorTypes.Universal
                    pictureName += "Universell_4_20.png";
                    break;
                // Sensor types not listed append nothing, so a known device keeps the bare prefix
                // ending in an underscore.
                case 13:    //-- FBSensorTypes.Digital
                    pictureName += "Universell_HART.png";
                    break;
            }
            // Without a device prefix the default picture name stays complete.
            if (pictureName.StartsWith("Pages\\Fuellstand_Universell.png"))
                pictureName = "Pages\\Fuellstand_Universell.png";
            // Example for an unknown device with a pressure sensor and EB id 221: the name is
            // first Pages\Fuellstand_Universell.pngUniversell_5x15x.png. It is cut back to
            // Pages\Fuellstand_Universell.png before the folder is stripped here.
            pictureFilename = Path.GetFileName(pictureName);
            Image pic = LoadPictureFile(pictPath, pictureName);
            g.DrawImage(pic, 0, 0, standardPictureWidth, standardPictureHeight);

            picInfoFound = loadPicInfo(pictureName);
            if (picInfoFound == 2)
            {
                SolidBrush Br = new SolidBrush(Color.Black);
                foreach (PictureLabelInfo pLabel in picInfos.Items)
                {
                    int x = 0;

                    // 900 divided by a 96 dpi resolution gives 9.375, truncated to 9 points.
                    int iFontSize = (int)(900f / tempBitmap.HorizontalResolution);

                    Font drawFont = new Font("Arial", iFontSize);
                    SizeF minSize = g.MeasureString(pLabel.Text, drawFont);

                    switch (pLabel.TextAlign)
                    {
                        case PictureLabelInfo.LabelAlignment.TopCenter:
                            // Integer division of the truncated width: a width of 41.6 places the
                            // text 41 / 2 = 20 pixels left of the anchor.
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

                    // An empty selection highlights nothing, even for labels whose ID is empty.
                    if (pLabel.ID == selectedItem && selectedItem != "")
                        g.FillRectangle(new SolidBrush(Color.Yellow), x, pLabel.Top, minSize.Width, minSize.Height);
                    g.DrawString(pLabel.Text, drawFont, Br, x, pLabel.Top);
                }
            }
            return tempBitmap;
        }

        public override bool IsLanguageDependant
        {
            get
            {
                return (picInfoFound == 2);
            }
        }

        public override string PictureFile
        {
            get
            {
                // Returns the same wildcard pattern as the application picture generator.
                return "Pages\\PgMET*_App_*";
            }
        }

    }
}
