/*
 * Renders the point-adjustment picture for the current device setup as a standard-size bitmap,
 * with text labels drawn on top. getPicture reads ApplicationTypeSel and an adjust-mode variable
 * from instData to choose a page name. It appends an extension derived from the sub-device type
 * and loads that background from pictPath. It then draws each label from the label info loaded for
 * that file. The loadPicInfo result is stored in picInfoFound, which IsLanguageDependant reads, so
 * that property depends on getPicture having run first.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// PictureGenerator class to create a generated picture for module 'ProTracAdjPoint'
    /// </summary>
    public class PictureGeneratorProTracAdjPoint : PictureGenerator
    {
        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Constructor

        /// <summary>
        /// The constructor
        /// </summary>
        public PictureGeneratorProTracAdjPoint()
            : base()
        {
        }

        #endregion

        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Public methods

        /// <summary>
        /// the main method whiches generates the picture
        /// <seealso cref="ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator.getPicture(System.String selectedItem)"/>
        /// </summary>
        /// <param name="selectedItem">The selected Item</param>
        /// <returns>Bitmap</returns>
        protected override Bitmap getPicture(string selectedItem)
        {
            // The canvas always has the standard size, and the background file is scaled into it
            // below whatever its own size.
            Bitmap bitmap = new Bitmap(standardPictureWidth, standardPictureHeight);
            Graphics completeGraphic = Graphics.FromImage(bitmap);

            string picName = "";
            string page = "";
            // Only application types 8, 3 and 7 get a page part. For any other value page stays
            // empty and the name becomes Pages\\PgPRO_ADJ_Point plus the extension.
            switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 8:
                    page = "StdSlave_";
                    // An adjust mode of 1 selects variant 2, and any other value selects variant
                    // 1.
                    if (instData.GetVariable("PointLevelAdjustMode").ValueInt == 1)
                        page += "2";
                    else
                        page += "1";
                    break;
                case 3:
                    page = "PointLevel_";
                    if (instData.GetVariable("PointLevelAdjustMode").ValueInt == 1)
                        page += "2";
                    else
                        page += "1";
                    break;
                case 7:
                    // X-ray pages follow XRayAdjustMode instead of PointLevelAdjustMode.
                    page = "XRAY_";
                    if (instData.GetVariable("XRayAdjustMode").ValueInt == 1)
                        page += "2";
                    else
                        page += "1";
                    break;
            }

            // Get DeviceType
            string requiredExtension = "";
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId subDevice = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions functions = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions();

            // The extension depends only on the device type number parsed from the SubDeviceType
            // string.
            requiredExtension = functions.GetStandardPicExtFromDevType(subDevice.DeviceTypeNo);

            // Example: type 3 with mode 1 and an empty extension gives
            // Pages\\PgPRO_ADJ_PointLevel_2Point.png.
            picName = "Pages\\PgPRO_ADJ_" + page + "Point" + requiredExtension + ".png";

            // Only the bare file name is stored, without the Pages folder.
            pictureFilename = System.IO.Path.GetFileName(picName);
            Image picture = LoadPictureFile(pictPath, picName);
            completeGraphic.DrawImage(picture, 0, 0, standardPictureWidth, standardPictureHeight);

            // Labels are drawn only when loadPicInfo returns 2; any other result leaves the plain
            // background.
            picInfoFound = loadPicInfo(picName);
            if (picInfoFound == 2)
            {
                SolidBrush textBrush = new SolidBrush(Color.Black);
                //draw the label text
                foreach (PictureLabelInfo labelInfo in picInfos.Items)
                {
                    int posX;
                    int fontSize = 0;
                    Font drawFont;
                    SizeF textSize;

                    posX = 0;
                    // The font size in points shrinks as the bitmap's horizontal resolution grows:
                    // at 96 dpi, 900 / 96 = 9.375 is truncated to 9.
                    fontSize = (int)(900 / bitmap.HorizontalResolution);
                    drawFont = new Font("Arial", fontSize, FontStyle.Regular);
                    textSize = completeGraphic.MeasureString(labelInfo.Text, drawFont);
                    // Left is an anchor. TopCenter centres the text on it, TopRight ends the text
                    // at it, and any other alignment starts the text there. The int cast binds
                    // before the division, so a width of 81.6 becomes 81 and then 40, giving posX
                    // = Left - 40.
                    switch (labelInfo.TextAlign)
                    {
                        case PictureLabelInfo.LabelAlignment.TopCenter:
                            posX = labelInfo.Left - (int)textSize.Width / 2;
                            break;
                        case PictureLabelInfo.LabelAlignment.TopRight:
                            posX = labelInfo.Left - (int)textSize.Width;
                            break;
                        default:
                            posX = labelInfo.Left;
                            break;
                    }

                    // Highlighting the selected row
                    if (labelInfo.ID == selectedItem && selectedItem != "")
                        completeGraphic.FillRectangle(new SolidBrush(Color.Yellow), posX, labelInfo.Top, textSize.Width, textSize.Height);

                    // The yellow highlight is filled before the text so the text is drawn over it.
                    // No highlight is drawn when selectedItem is empty.
                    completeGraphic.DrawString(labelInfo.Text, drawFont, textBrush, posX, labelInfo.Top);
                }

            }

            return bitmap;
        }

        #endregion
        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Public properties
        public override bool IsLanguageDependant
        {
            // True only when the last getPicture call found label info and drew the labels.
            get { return (picInfoFound == 2); }
        }

        public override string PictureFile
        {
            // Wildcard pattern that matches ADJ pictures with any page part and extension.
            get { return "PgPRO*_ADJ_*"; }
        }
        #endregion
    }
}
