/*
 * Builds the picture for a ProTrac page. It reads SubDeviceType and ApplicationTypeSel from the
 * instance data. For the density application, it builds the file name from an extension that
 * ProTracFunctions derives from the device type number; otherwise it uses a fixed 7xxxx picture.
 * The chosen file is loaded and scaled onto a blank bitmap of the standard picture size. A load or
 * draw failure is logged to the debugger and answered with a 10×10 bitmap.
 */
using System;
using System.IO;
using System.Drawing;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;



namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{

   public class PictureGeneratorProTracStandardization : PictureGenerator
   {
      public PictureGeneratorProTracStandardization()
         : base()
      {
      }

      protected override Bitmap getPicture(string selectedItem)
      {
         String path = "Pages\\PgPRO_Istwertkorrektur_Manuell_7xxxx.png";
         String ext = "";

         // The canvas is always the standard size, and the loaded picture is stretched to fill it
         // from 0,0.
         Bitmap work = new Bitmap(standardPictureWidth, standardPictureHeight);
         Graphics gObj = Graphics.FromImage(work);

         ZalvarenSubDeviceId SubId = new ZalvarenSubDeviceId(this.instData.GetVariable("SubDeviceType").ValueStr);

         ProTracFunctions tracFunctions = new ProTracFunctions();

         switch (this.instData.GetVariable("ApplicationTypeSel").ValueInt)
         {
            case (int)ProTracFunctions.Applications.density:
               ext = tracFunctions.GetStandardPicExtFromDevType(SubId.DeviceTypeNo);
               path = "Pages\\PgPRO_Istwertkorrektur_Density_Manuell" + ext + ".png";
               break;
  
            default:
               path = "Pages\\PgPRO_Istwertkorrektur_Manuell_7xxxx.png";
               break;
         }

         Image quickAssistPicture;
         // Set before loading, so pictureFilename names the chosen file even when the load below
         // fails.
         this.pictureFilename = System.IO.Path.GetFileName(path);

         try
         {
            quickAssistPicture = PictureGeneratorProTracStandardization.LoadPictureFile(this.pictPath, path);

            gObj.DrawImage(quickAssistPicture, 0, 0, standardPictureWidth, standardPictureHeight);

         }
         catch (Exception e)
         {
            System.Diagnostics.Debugger.Log(0, "err", path + " error" + e.Message + e.StackTrace);
            return new Bitmap(10, 10);
         }
         return (work);
      }

      public override string PictureFile
      {
         get
         {
            return @"pages\PgPRO_Istwertkorrektur_Density_Manuell_*";
         }
      }
   }
}
