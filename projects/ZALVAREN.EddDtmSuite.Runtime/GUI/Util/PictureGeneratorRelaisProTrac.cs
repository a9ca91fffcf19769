/*
 * Maps RelayValueSel to one of three ProTrac page pictures and loads it from the pages folder. A
 * failure is logged and answered with a 10×10 bitmap.
 */
using System;
using System.IO;
using System.Drawing;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables.types.ProTrac;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
   /// <summary>
   /// Zusammenfassung für PictureGeneratorRelaisProTrac.
   /// </summary>
   public class PictureGeneratorRelaisProTrac : PictureGenerator
   {
      public PictureGeneratorRelaisProTrac()
         : base()
      {
      }
      protected override Bitmap getPicture(string selectedItem)
      {

         String picName = "";

         // Any other RelayValueSel value leaves picName empty, so the load fails and the 10×10
         // bitmap is returned.
         switch (this.instData.GetVariable("RelayValueSel").ValueInt)
         {
            case (int)RelayValueSelEnum.device_failure:
               picName = "PgPRO_StoermeldeRelais_Device.png";
               break;

            case (int)RelayValueSelEnum.Temp_alarm:
               picName = "PgPRO_StoermeldeRelais_Temp.png";
               break;

            // All three alarm kinds share one picture.
            case (int)RelayValueSelEnum.ct_alarm:
            case (int)RelayValueSelEnum.cts_alarm:
            case (int)RelayValueSelEnum.ctt_alarm:
               picName = "PgPRO_StoermeldeRelais_cts.png";
               break;

         }
         // Set before the load, so it names the intended file even when loading fails.
         this.pictureFilename = picName;

         Bitmap imgClone;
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
            return @"PgPRO*_REL_*";
         }
      }
   }
}
