/*
 * Picks the DIF page picture from LinearisationTypeSel, using the Box picture by default and the
 * _BI picture for BiDirectional. It loads the picture from the pages folder through
 * LoadPictureFile.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
   public class PictureGeneratorSchleichmengeDIF : PictureGenerator
   {
      public PictureGeneratorSchleichmengeDIF()
         : base()
      {
      }
      protected override Bitmap getPicture(String selectedItem)
      {
         // Stays in force when instData is null or the mode is neither Box nor BiDirectional.
         String picName = "PgDF_Schleichmenge.png";
         if (instData != null)
         {
            switch (this.instData.GetVariable("LinearisationTypeSel").ValueInt)
            {
               case (int)LinearisationMode.Box:
                  picName = "PgDF_Schleichmenge.png";
                  break;

               case (int)LinearisationMode.BiDirectional:
                  picName = "PgDF_Schleichmenge_BI.png";
                  break;
            }
         }
         this.pictureFilename = picName;

         // There is no catch here, so any exception LoadPictureFile throws reaches the caller.
         Bitmap imgClone = PictureGeneratorSchleichmengeDIF.LoadPictureFile(pictPath, @"pages\" + picName);

         return imgClone;
      }

      public override string PictureFile
      {
         get
         {
            return @"PgXX_LowFlow_*";
         }
      }
   }
}
