/*
 * Picks a page picture from the AB block's AbType and AbRelaisModeLocalSel values and loads it
 * from the pages folder. For the two device type ids checked below, when MetScanPrMethods reports
 * SIL, it stamps a SilLabel picture onto that image. AbType 6 gets one fixed picture whatever the
 * mode. A load failure is logged and answered with a 10×10 bitmap before any label work.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;




namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
   /// <summary>
   /// Zusammenfassung für PictureGeneratorRelais.
   /// </summary>
   public class PictureGeneratorRelais : PictureGenerator
   {
      public PictureGeneratorRelais()
         : base()
      {
      }

      protected override Bitmap getPicture(string selectedItem)
      {
         Bitmap imgClone;
         bool showSilLabel = false;
         String picName = "";

         if (this.instData.GetVariable("AbType", "AB", this.blockNo).ValueInt == 6)
         {
            picName = "PgMET6xx_StoermeldeRelais.png";
         }
         else
         {
            // Modes not listed, such as 7 to 11, leave picName empty, so the path names the pages
            // folder itself and the load ends in the catch.
            switch (this.instData.GetVariable("AbRelaisModeLocalSel", "AB", this.blockNo).ValueInt)
            {
               case 0:  //AbRelaisModeSel_Off:
                  picName = "leer.bmp";
                  break;
               case 2:
                  picName = "PgMET6xx_REL_Drp.png";
                  break;
               case 12:
                  picName = "PgMET6xx_REL_FlowPulse.png";
                  break;
               case 1:  // Overfill
                  picName = "PgMET6xx_REL_Ovp.png";
                  break;
               case 13:
                  picName = "PgMET6xx_REL_ProbePulse.png";
                  break;
               case 14:
                  picName = "PgMET6xx_REL_Pump1a.png";
                  break;
               case 15:
                  picName = "PgMET6xx_REL_Pump2a.png";
                  break;
               // Modes 16 and 17 reuse the pictures of modes 14 and 15.
               case 16:
                  picName = "PgMET6xx_REL_Pump1a.png";
                  break;
               case 17:
                  picName = "PgMET6xx_REL_Pump2a.png";
                  break;
               case 6:  //Tendency alarm for falling level values
                  picName = "PgMET6xx_REL_TendF.png";
                  break;
               case 5:  //Tendency alarm for rising level values
                  picName = "PgMET6xx_REL_TendR.png";
                  break;
               case 4:  // Window off
                  picName = "PgMET6xx_REL_WinOff.png";
                  break;
               case 3:  // Window on
                  picName = "PgMET6xx_REL_WinOn.png";
                  break;
            }				
         }
         // Stored before loading, so it names the intended file even when loading fails; it is
         // empty for unlisted modes.
         this.pictureFilename = picName;
         try
         {
            imgClone = new Bitmap(Path.Combine(this.pictPath, "pages", picName));
         }
         catch (Exception e)
         {
            System.Diagnostics.Debugger.Log(0, "err", picName + " error" + e.Message + e.StackTrace);
            return new Bitmap(10, 10);
         }

         if ((context.DeviceTypeId == "160391") || (context.DeviceTypeId == "161391"))
         {
            MetScanPrMethods msPrMethods = new MetScanPrMethods();

            if( msPrMethods.IsSIL(new DtmMethodArgument(instData,context,dictionary)))
            {
               // The label is shown only when the block maps to item 3 or 4 for this device type.
               int itemNo = msPrMethods.ItemNoFromBlockNo(blockNo, "AB", context.DeviceTypeId);
               showSilLabel = (itemNo == 3 || itemNo ==4);
            }
         }

         if(showSilLabel)
         {
            Graphics imgCloneGraph = Graphics.FromImage(imgClone);
            Image silLabel = PictureGeneratorRelais.LoadPictureFile(this.pictPath, "misc\\SilLabel.png");
            // Drawn straight onto the loaded bitmap, 4 pixels in from the right edge and
            // vertically centred, using the standard picture size rather than the loaded image's
            // size. E.g. a standard width of 360 and a 40-pixel label give x = 316.
            imgCloneGraph.DrawImage(silLabel,(this.standardPictureWidth - silLabel.Width)-4,this.standardPictureHeight/2 - silLabel.Height/2, silLabel.Width, silLabel.Height);
         }

         return imgClone;

      }
      public override string PictureFile
      {
         get
         {
            return @"PgMET*_REL_*";
         }
      }
   }
}
