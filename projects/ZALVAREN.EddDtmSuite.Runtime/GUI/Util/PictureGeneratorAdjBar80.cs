/*
 * Chooses an adjustment page picture from the active application value and the sensor
 * configuration read through P3BarFunctions. It draws that picture scaled onto the standard
 * canvas, then draws the labels from the picture's XML. The same method serves the Assistant
 * subclass, which sets pictureType so labels are hidden unless GetPictureEx asks for them. Without
 * instance variables, a default picture is used.
 */
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class PictureGeneratorAdjBar80 : PictureGenerator
    {
        /// <summary>
        /// "Assistant" hides the labels in getPicture; any other value, including null, shows them.
        /// </summary>
        protected string pictureType;
        public PictureGeneratorAdjBar80()
        {
        }

        /// <summary>
        /// Plain GetPicture calls therefore draw labels except for the Assistant variant.
        /// </summary>
        protected override System.Drawing.Bitmap getPicture(string selectedItem)
        {
            return GetPictureEx(selectedItem, false);
        }

        public Bitmap GetPictureEx(string selectedItem, bool withLabels)
        {
            Bitmap backPic;
            Graphics backGround;
            backPic = new Bitmap(standardPictureWidth, standardPictureHeight);
            backGround = Graphics.FromImage(backPic);
            string strFileName;
            SizeF sizeF;

            DtmMethodArgument arg = new DtmMethodArgument(instData, context, dictionary);
            P3BarFunctions fBar = new P3BarFunctions();
            // The electronic-differential check runs only when variables exist; otherwise it is
            // false.
            bool isElDif = (instData != null) && fBar.IsElDif(arg);
            bool isDif = fBar.IsDif(arg);
            // Sensor picture types for master and slave; they are 0 when no variables are set.
            int iMaster = (instData != null) ? fBar.PictureSensorType(arg, instData.GetVariable("SensorSystemInfoMaster_Type").ValueInt) : 0;
            int iSlave = (instData != null) ? fBar.PictureSensorType(arg, instData.GetVariable("SensorSystemInfoSlave_Type").ValueInt) : 0;

            // Default used without variables and for application values no case lists, e.g. 0 or 6
            // on a differential device.
            strFileName = "PgBr_ADJ_5xx8x_Onlinehelp-1.png";

            if (instData != null)
            {
                if (isDif)
                {
                    // On differential devices, values 1 to 5 each map to one picture regardless of
                    // sensor types.
                    switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 1: strFileName = "PgBr_ADJ_DIFF_8xx8x.png"; break;//o.k.  
                        case 2: strFileName = "PgBr_ADJ_Level_4_5xx8x.png"; break;//o.k.       
                        case 3: strFileName = "PgBR_ADJ_Density_4_5xx8x.png"; break;//o.k.   
                        case 4: strFileName = "PgBR_ADJ_Interface_4_5xx8x.png"; break;//o.k. 
                        case 5: strFileName = "PgBr_ADJ_FLOW_5xx8x.png"; break;//o.k.  
                    }
                }
                else
                {
                    switch (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 0: strFileName = "PgBr_ADJ_ZS_5xx8x.png"; break;//o.k.  
                        case 1: strFileName = "PgBr_ADJ_DIFF_8xx8x.png"; break;//o.k.  
                        // Electronic differential: both types 0 gives Level_6, exactly one 0 gives
                        // Level_2, and neither gives Level_7. Otherwise a master type of 0 gives
                        // MM and any other master type gives Level_5.
                        case 2:  if (isElDif)
                                     if ((iMaster == 0) && (iSlave == 0)) strFileName = "PgBr_ADJ_Level_6_5xx8x.png";//o.k.
                                     else if (iMaster == 0) strFileName = "PgBR_ADJ_Level_2_5xx8x.png";//o.k.
                                     else if (iSlave == 0) strFileName = "PgBR_ADJ_Level_2_5xx8x.png";//o.k.
                                     else strFileName = "PgBR_ADJ_Level_7_5xx8x.png";//o.k.
                                 else if (iMaster == 0) strFileName = "PgBr_ADJ_MM_5xx8x.png";//o.k.
                                 else strFileName = "PgBR_ADJ_Level_5_5xx8x.png";//o.k.
                            break;
                        // Each else binds to the nearest open if: both 0 gives Density_1, exactly
                        // one 0 gives Density_2, and neither 0 gives Density_3. Interface below
                        // follows the same pattern with 1, 3 and 2.
                        case 3:  if (iMaster == 0) if (iSlave == 0) strFileName = "PgBR_ADJ_Density_1_5xx8x.png"; else strFileName = "PgBR_ADJ_Density_2_5xx8x.png";//o.k.
                                 else if (iSlave == 0) strFileName = "PgBR_ADJ_Density_2_5xx8x.png";//o.k.
                                 else strFileName = "PgBR_ADJ_Density_3_5xx8x.png";//o.k.
                            break;
                        case 4:  if (iMaster == 0) if (iSlave == 0) strFileName = "PgBR_ADJ_Interface_1_5xx8x.png"; else strFileName = "PgBR_ADJ_Interface_3_5xx8x.png";//o.k.
                                 else if (iSlave == 0) strFileName = "PgBR_ADJ_Interface_3_5xx8x.png";//o.k.
                                 else strFileName = "PgBR_ADJ_Interface_2_5xx8x.png";//o.k.
                            break;
                        case 5: if (isElDif) strFileName = "PgBr_ADJ_FLOWEL_5xx8x.png";//o.k.
                                else strFileName = "PgBr_Adj_5xx8x_Durchfluss.png";//o.k.
                            break;
                        case 6:  strFileName = "PgBR_ADJ_Level_DensityCompensated_5xx8x.png"; break;//o.k.
                    }
                }
            }
            // Stored without the pages folder.
            pictureFilename = strFileName;
            Image imgOne;
            imgOne = LoadPictureFile(pictPath, "pages\\" + strFileName);
            backGround.DrawImage(imgOne, 0, 0, standardPictureWidth, standardPictureHeight);

            // Set directly rather than through PictureName, so pictureName keeps its previous
            // value; the labels come from the XML beside the chosen picture.
            picInfoFound = loadPicInfo("pages\\" + strFileName);

            if (picInfoFound == 2)
            {
                // Unlike drawPicInfo, this does not call updatePicInfo, and it skips labels for
                // the Assistant variant unless withLabels is true.
                if ((pictureType!="Assistant")||(withLabels))
                {
                SolidBrush brush = new SolidBrush(Color.Black);
                Font font;
                int x,fontsize;
                foreach (PictureLabelInfo item in picInfos.Items)
                {
                    x = 0;
                    // Same DPI-based size as drawPicInfo, e.g. 9 points at 96 dpi.
                    fontsize = (int)(900 / backPic.HorizontalResolution);
                    font = new Font("Arial", fontsize, FontStyle.Regular);
                    sizeF = backGround.MeasureString(item.Text, font);
                    switch (item.TextAlign)
                    {
                        case PictureLabelInfo.LabelAlignment.TopCenter: x = item.Left - (int)sizeF.Width / 2; break;
                        case PictureLabelInfo.LabelAlignment.TopRight: x = item.Left - (int)sizeF.Width; break;
                        default: x = item.Left; break;
                    }

                    if ((item.ID == selectedItem) && (selectedItem != ""))
                        backGround.FillRectangle(new SolidBrush(colSelect), x, item.Top, sizeF.Width, sizeF.Height);

                    backGround.DrawString(item.Text, font, brush, x, item.Top);
                }
            }
            }
            return backPic;

        }

        /// <summary>
        /// True only when label XML for the last chosen picture was parsed.
        /// </summary>
        public override bool IsLanguageDependant
        {
            get { return picInfoFound == 2; }
        }

    }//PictureGeneratorAdjBar80
}
//endoffile
