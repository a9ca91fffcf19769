 /*
  * Builds the adjustment picture for one device page by choosing an image file from instance
  * variables (MediumType, ApplicationTypeLiquids, OverlappedGasPhase,
  * CommonAdjustment_CommonAdjustment) and the probe type, then drawing it scaled onto a bitmap of
  * the standard size. The pictureType field, fixed by the constructor of each of the three
  * subclasses, decides which set of branches applies. After the image is drawn, caption data for
  * the same file is loaded and each caption is drawn at its stored position, with the selected one
  * highlighted. picInfoFound, set during each call, also drives IsLanguageDependant, so that
  * property reflects the most recent picture.
  */
 using System;
using System.Drawing;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Adjustment picture for guided radar probes; pictureType chooses the Level, Interface or
    /// Assistant set of pictures.
    /// </summary>
    public class PictureGeneratorAdjFlexP3 : PictureGenerator
    {
        /// <summary>
        /// Compared against "Level", "Interface" and "Assistant"; any other value matches no case,
        /// so the fallback stays unless MediumType is 1.
        /// </summary>
        protected string pictureType;
        public PictureGeneratorAdjFlexP3()
        {
            pictureType="Level";
        }

        /// <summary>
        /// selectedItem is the ID of the caption to highlight; an empty string highlights nothing.
        /// </summary>
        protected override System.Drawing.Bitmap getPicture(string selectedItem)
        {
            Bitmap backPic;
            Graphics backGround;
            backPic = new Bitmap(standardPictureWidth,standardPictureHeight);
            backGround = Graphics.FromImage(backPic);
            string strFileName;
            Point[] points = new Point[4];
            // This fallback is used only if no branch below matches.
            strFileName = "Pages\\PgFX_ADJ_3x08x_Lagertank.png";
			// Built even when instData is null, but it is only used by the probe type checks
			// inside the null-checked block.
			DtmMethodArgument arg = new DtmMethodArgument(instData, context, dictionary);
			P3PulsFlexFunctions fFlex = new P3PulsFlexFunctions();
            // With no instance data no variable is read and the storage tank fallback is drawn
            // without captions chosen by device state.
            if (instData != null)
            {
                // A MediumType of 1 overrides the application type and the page type; the
                // Interface page also gets the Silo picture.
                if (instData.GetVariable("MediumType").ValueInt==1)
                {
                    // Only the Assistant page gets its own Silo variant; Level and Interface pages
                    // share the plain Silo picture.
                    if (pictureType=="Assistant")
                    {
                        strFileName = "Pages\\PgFX_ADJ_3x08x_Silo_Assi.png";
                    }
                    else
                    {
                        strFileName = "Pages\\PgFX_ADJ_3x08x_Silo.png";
                    }
                }
                else switch (pictureType)
                {
                // Values 0 and 4 pick the storage tank explicitly; unlisted values keep the
                // fallback, which is the same picture. Example: value 3, a non-coax probe and
                // OverlappedGasPhase 1 give Trennschicht_Bypass_Gas.
                case "Level":switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                                 {
                                     case 0:
                                     case 4:
                                         strFileName = "Pages\\PgFX_ADJ_3x08x_Lagertank.png";
                                         break;
                                     case 1:
                                         // Coax probes use the storage tank picture for this
                                         // application type; other probes get the bypass picture.
                                         if (fFlex.ProbeTypeCoax(arg) || fFlex.ProbeTypeCoaxRef(arg))
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Lagertank.png";
                                         else
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Bypass.png";
                                         break;
                                     // Unlike case 3, this case ignores the probe type and picks
                                     // only by OverlappedGasPhase.
                                     case 2:
                                         if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht.png";
                                         else
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Gas.png";
                                         break;
                                     case 3:
                                         if (fFlex.ProbeTypeCoax(arg) || fFlex.ProbeTypeCoaxRef(arg))
                                         {
                                             if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                                 strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht.png";
                                             else
                                                 strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Gas.png";
                                         }
                                         else
                                         {
                                             if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                                 strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht_Bypass.png";
                                             else
                                                 strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Bypass_Gas.png";
                                         }
                                         break;
                                 }
                                 break;
                // The Interface page picks a picture only for application types 2 and 3 and
                // otherwise keeps the fallback.
                case "Interface":switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                                 {
                                     // With a gas phase this page picks the
                                     // AbgleichTrennschicht_Gas picture, where the Level page
                                     // picks Trennschicht_Gas for the same values.
                                     case 2:
                                         if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht.png";
                                         else
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht_Gas.png";
                                         break;
                                     case 3:
                                         if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht_Bypass.png";
                                         else
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht_Bypass_Gas.png";
                                         break;
                                 }
                                 break;
                // Case 1 here does not test the probe type, so coax probes also get the bypass
                // Assistant picture. In cases 2 and 3, CommonAdjustment_CommonAdjustment is read
                // only when OverlappedGasPhase is not zero.
                case "Assistant":switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                                 {
                                     case 0:
                                     case 4:
                                         strFileName = "Pages\\PgFX_ADJ_3x08x_Lagertank_Assi.png";
                                         break;
                                     case 1: strFileName = "Pages\\PgFX_ADJ_3x08x_Bypass_Assi.png"; break;
                                     case 2:
                                         if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_AbgleichTrennschicht_Assi.png";
                                         else if (instData.GetVariable("CommonAdjustment_CommonAdjustment").ValueInt == 0)
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Gas_Assi_NichtIdentisch.png";
                                         else
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Gas_Assi.png";
                                         break;
                                     case 3:
                                         if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Bypass_Assi.png";
                                         else if (instData.GetVariable("CommonAdjustment_CommonAdjustment").ValueInt == 0)
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Bypass_Gas_Assi_NichtIdentisch.png";
                                         else
                                             strFileName = "Pages\\PgFX_ADJ_3x08x_Trennschicht_Bypass_Gas_Assi.png";
                                         break;
                                 }
                                 break;
                }
            }
            // Only the bare file name is stored, without its folder.
            pictureFilename=Path.GetFileName(strFileName);
            Image imgOne;
            // The folder stays in the path passed here, while pictureFilename above keeps only the
            // name.
            imgOne = LoadPictureFile(pictPath,strFileName);
            backGround.DrawImage(imgOne,0,0,standardPictureWidth,standardPictureHeight);
            // Caption data follows the chosen picture and is loaded again on every call.
            picInfoFound = loadPicInfo(strFileName);

            // Captions are drawn only when loadPicInfo returns 2; any other result leaves the bare
            // image.
            if (picInfoFound==2)
            {
            SolidBrush brush = new SolidBrush(Color.Black);
            Font font;
            int x, fontsize;
            foreach (PictureLabelInfo item in picInfos.Items)
            {
                x=0;
                // The font size depends on the bitmap's resolution and is truncated: at 96 dpi,
                // 900 / 96 = 9.375 gives 9; at 120 dpi, 7.5 gives 7.
                fontsize=(int)(900/backPic.HorizontalResolution);
                font = new Font("Arial",fontsize,FontStyle.Regular);
                SizeF sizeF = backGround.MeasureString(item.Text,font);
                switch (item.TextAlign)
                {
                    // Width is cast to int before halving. Example: Left 200 and width 61.8 give
                    // 61 / 2 = 30, so x = 170. TopRight subtracts the whole width, and every other
                    // alignment starts at Left.
                    case PictureLabelInfo.LabelAlignment.TopCenter: x = item.Left-(int)sizeF.Width/2;break;
                    case PictureLabelInfo.LabelAlignment.TopRight: x = item.Left-(int)sizeF.Width;break;
                    default: x = item.Left;break;
                }
                    
                // The highlight is filled before the text is drawn so the text stays visible on
                // top; the empty-string check keeps items with an empty ID from being highlighted
                // when nothing is selected.
                if ((item.ID==selectedItem)&&(selectedItem!=""))
                    backGround.FillRectangle(new SolidBrush(colSelect),x,item.Top,sizeF.Width,sizeF.Height);
					
                backGround.DrawString(item.Text, font, brush, x,item.Top);
            }
            }
            return backPic;

        }
        

        /// <summary>
        /// True only if the last getPicture call drew captions, since only those depend on
        /// language.
        /// </summary>
        public override bool IsLanguageDependant
        {
            get { return picInfoFound==2; }
        }
        /// <summary>
        /// Unlike pictureFilename, which holds the one file chosen by the last call, this returns a
        /// fixed pattern regardless of device state.
        /// </summary>
        public override String PictureFile
        {
            // Wildcard covering every picture this class can choose.
            get { return "PgFX_ADJ_3x08x_*"; }
        }
    }//PictureGeneratorAdjFlexP3
    /// <summary>
    /// Sets the same page type as the base constructor, so it behaves like the base class.
    /// </summary>
    public class PictureGeneratorAdjFlexP3Level : PictureGeneratorAdjFlexP3
    {
        public PictureGeneratorAdjFlexP3Level()
        {
            pictureType="Level";
        }
    }//PictureGeneratorAdjFlexP3Level
    /// <summary>
    /// Selects the Assistant pictures, including the CommonAdjustment_CommonAdjustment test when a
    /// gas phase overlaps.
    /// </summary>
    public class PictureGeneratorAdjFlexP3Assistant : PictureGeneratorAdjFlexP3
    {
        public PictureGeneratorAdjFlexP3Assistant()
        {
            pictureType="Assistant";
        }
    }//PictureGeneratorAdjFlexP3Assistant
    /// <summary>
    /// Selects the Interface pictures, which change only for application types 2 and 3.
    /// </summary>
    public class PictureGeneratorAdjFlexP3Interface : PictureGeneratorAdjFlexP3
    {
        public PictureGeneratorAdjFlexP3Interface()
        {
            pictureType="Interface";
        }
    }//PictureGeneratorAdjFlexP3Interface
}
