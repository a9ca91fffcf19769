/*
 * Picks a page picture from the AB block's AbType and AbRelaisModeLocalSel. It appends a suffix
 * that reflects whether AbSwitchOnDelay and AbSwitchOffDelay are non-zero, then loads the picture
 * from the pages folder. A load failure is logged and answered with a 10×10 bitmap.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using ZALVAREN.EddDtmSuite.Runtime.Variables;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
   /// <summary>
   /// Zusammenfassung für PictureGeneratorRelaisOptions.
   /// </summary>
   public class PictureGeneratorRelaisOptions : PictureGenerator
   {
      public PictureGeneratorRelaisOptions()
         : base()
      {
      }

      protected override Bitmap getPicture(string selectedItem)
      {
         String picName = "";
         Bitmap imgClone;

         if (this.instData.GetVariable("AbType", "AB", this.blockNo).ValueInt == 6)//abType:FailsafeRelay
         {
            picName = "PgMET6xx_StoermeldeRelais.png";
         }
         else
         {
            bool isSWD = this.instData.GetVariable("AbSwitchOnDelay", "AB", this.blockNo).ValueInt != 0;
            bool isSFD = this.instData.GetVariable("AbSwitchOffDelay", "AB", this.blockNo).ValueInt != 0;

            String delayString = "";

            // Later checks overwrite earlier ones: on-delay alone gives _SND, off-delay alone
            // gives _SFD, both give _SND_SFD, and neither leaves the suffix empty.
            if (isSWD) delayString = "_SND";
            if (isSFD) delayString = "_SFD";
            if (isSWD && isSFD) delayString = "_SND_SFD";

            // Modes absent here, such as 5, 6, 12 and 13, leave picName empty and end in the catch
            // below.
            switch (this.instData.GetVariable("AbRelaisModeLocalSel", "AB", this.blockNo).ValueInt)
            {
               case 0:  //AbRelaisModeSel_Off:
                  // The empty picture takes no delay suffix.
                  picName = "leer.bmp";
                  break;
               case 2:
                  picName = "PgMET6xx_REL_Drp" + delayString + ".png";
                  break;
               case 1:  // Overfill
                  picName = "PgMET6xx_REL_Ovp" + delayString + ".png";
                  break;
               case 4:  // Window off
                  picName = "PgMET6xx_REL_WinOff" + delayString + ".png";
                  break;
               case 3:  // Window on
                  picName = "PgMET6xx_REL_WinOn" + delayString + ".png";
                  break;
               // Pump modes reuse the window pictures: 14 and 16 show WinOn, 15 and 17 show
               // WinOff, each with the delay suffix.
               case 14:// Pump 1a on max
               case 16:// Pump 1a on level
                  picName = "PgMET6xx_REL_WinOn" + delayString + ".png";
                  break;
               case 15:// Pump 2a on max
               case 17:// Pump 2a on level
                  picName = "PgMET6xx_REL_WinOff" + delayString + ".png";
                  break;
            }
         }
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
