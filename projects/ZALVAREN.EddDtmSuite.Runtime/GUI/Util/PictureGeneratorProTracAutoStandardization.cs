/*
 * Renders the automatic-standardization picture as a standard-size bitmap with text labels.
 * getPicture maps the device type number to a device-family suffix and combines it with a base
 * name chosen by ApplicationTypeSel. It loads that background from pictPath and, when label info
 * is found for the file, draws each label, highlighting the selected one. A load failure ends
 * early with a tiny placeholder bitmap and no labels.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// PictureGenerator class to create a generated picture for module 'ProTracAutoStandardization'
    /// </summary>
    public class PictureGeneratorProTracAutoStandardization : PictureGenerator
    {
        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Constructor

        /// <summary>
        /// The constructor
        /// </summary>
        public PictureGeneratorProTracAutoStandardization()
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
            // Initial name, used unchanged when ApplicationTypeSel is not 1, 2, 4 or 6.
            string picName = "Pages\\PgPRO_Hintergrundstrahlung_Level_ST31.png";
            string page = "";
            Bitmap bitmap = new Bitmap(standardPictureWidth, standardPictureHeight);
            Graphics completeGraphic = Graphics.FromImage(bitmap);
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId subDevice = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions functions = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions();

            // the picture extension depends on the device type
            string subSelectedItem = subDevice.DeviceTypeNo;

            // Several device type numbers share one suffix; any number not listed falls back to
            // _MT31.
            switch (subSelectedItem)
            {
                case "202":
                case "211"://ST31
                    page = "_ST31";
                    break;
                case "203":
                case "210"://MT31
                    page = "_MT31";
                    break;
                case "197":
                case "196"://MT32
                case "204":
                case "209":
                case "206":
                case "207":
                    page = "_MT32";
                    break;
                case "200":
                case "223":
                case "201":
                case "222"://FT31
                    page = "_FT31";
                    break;
                default://MT31
                    page = "_MT31";
                    break;
            }

            // Types 2 and 6 both use the density picture. Example: type 4 on device type 222 gives
            // Pages\\PgPRO_Istwertkorrektur_MassFlow_automatisch_FT31.png.
            switch (instData.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case 1:
                    picName = "Pages\\PgPRO_Istwertkorrektur_automatisch" + page + ".png";
                    break;
                case 2:
                    picName = "Pages\\PgPRO_Istwertkorrektur_Density_automatisch" + page + ".png";
                    break;
                case 4:
                    picName = "Pages\\PgPRO_Istwertkorrektur_MassFlow_automatisch" + page + ".png";
                    break;
                case 6:
                    picName = "Pages\\PgPRO_Istwertkorrektur_Density_automatisch" + page + ".png";
                    break;
            }

            pictureFilename = System.IO.Path.GetFileName(picName);
            // Loading is guarded here. On failure the method logs to an attached debugger and
            // returns a 10 by 10 bitmap before loadPicInfo runs, so picInfoFound keeps its
            // previous value.
            try
            {
                Image picture = LoadPictureFile(pictPath, picName);
                completeGraphic.DrawImage(picture, 0, 0, standardPictureWidth, standardPictureHeight);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debugger.Log(0, "err", picName + " error" + e.Message + e.StackTrace);
                return new Bitmap(10, 10);
            }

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
                    // Same sizing rule as the point-adjustment generator: at 96 dpi the font is
                    // (int)9.375 = 9 points.
                    fontSize = (int)(900 / bitmap.HorizontalResolution);
                    drawFont = new Font("Arial", fontSize, FontStyle.Regular);
                    textSize = completeGraphic.MeasureString(labelInfo.Text, drawFont);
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

                    // HighlightText
                    int height = (int)textSize.Height;
                    // The box is one pixel wider than the measured text and is used both for the
                    // highlight and as the text layout area.
                    int width = (int)textSize.Width + 1;

                    // A centred or right-aligned label near the left edge would start off the
                    // canvas, so the box is moved to x = 0. It is narrowed by the overflow and
                    // made two lines high so the text can wrap. Example: Left 20, TopCenter, width
                    // 81.6 gives posX -20, then a width of 82 - 20 = 62 at x = 0.
                    if (posX < 0)
                    {
                        height = (int)textSize.Height * 2;
                        width = width + posX;
                        posX = 0;
                    }

                    // Highlighting the selected row
                    if (labelInfo.ID == selectedItem && selectedItem != "")
                        completeGraphic.FillRectangle(new SolidBrush(Color.Yellow), posX, labelInfo.Top, width, height);

                    System.Drawing.Rectangle rectangle = new Rectangle(posX, labelInfo.Top, width, height);
                    // Drawing into a rectangle makes GDI+ wrap the text to the box width and clip
                    // anything beyond its height.
                    completeGraphic.DrawString(labelInfo.Text, drawFont, textBrush, rectangle);
                }

            }
            return bitmap;
        }
        #endregion

        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Public properties
        public override string PictureFile
        {
            // Wildcard pattern returned as is; getPicture does not use it.
            get { return "pages\\PgPRO_Istwertkorrektur_Density_Manuell_*"; }
        }
        #endregion
    }
}
