using System;
using System.IO;
using System.Drawing;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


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
      /// <summary>
      /// Picks the fault relay picture for the selected relay value.
      /// </summary>
      protected override Bitmap getPicture(string selectedItem)
      {

         String picName = "";

         switch (this.instData.GetVariable("RelayValueSel").ValueInt)
         {
            case (int)ProTracRelayFunction.Device:
               picName = "PgPRO_StoermeldeRelais_Device.png";
               break;

            case (int)ProTracRelayFunction.Temperature:
               picName = "PgPRO_StoermeldeRelais_Temp.png";
               break;

            // These cases compare against a different enum than the ones above, so their integer
            // values must not clash with them.
            case (int)ctsRelayType.BlockingDrift:
            case (int)ctsRelayType.Accuracy:
            case (int)ctsRelayType.FailSafe:
               picName = "PgPRO_StoermeldeRelais_cts.png";
               break;

         }
         this.pictureFilename = picName;

         Bitmap imgClone;
         try
         {
            imgClone = new Bitmap(Path.Combine(this.pictPath ,@"pages\" + picName));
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
