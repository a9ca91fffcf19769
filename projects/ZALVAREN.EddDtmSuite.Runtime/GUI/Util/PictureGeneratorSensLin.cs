/*
 * Draws the SensLinTabX/SensLinTabY table as a 260×200 bitmap through the static SensLintabGraph,
 * after setting its range to -10000..10000 and its axis texts, optionally marking a selected
 * entry. Points are passed in table order, not sorted. If instData is null or no graph is
 * produced, a bitmap file from the pages folder is loaded instead, with a logged 10×10 bitmap on
 * failure.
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
   /// Zusammenfassung für PictureGeneratorSensLin.
   /// </summary>
   public class PictureGeneratorSensLin : PictureGenerator
   {
      public PictureGeneratorSensLin()
         : base()
      {
      }

      protected override Bitmap getPicture(string selectedItem)
      {
         Bitmap work = null;
         String path = pictPath + @"pages\lin_0.bmp";

         if (instData != null)
         {

            SensLintabGraph.MinMax(-10000, 10000);
            SensLintabGraph.XAxiesText(dictionary.Text("axel_sId_12", "bar"));
            SensLintabGraph.YAxiesText(dictionary.Text("axel_sId_13", "bar"));

            path = pictPath + @"pages\lin_128.bmp";
            InstanceVariableArray ivaX = (InstanceVariableArray)instData.GetVariable(@"SensLinTabX");
            InstanceVariableArray ivaY = (InstanceVariableArray)instData.GetVariable(@"SensLinTabY");

            if (ivaY.GetType().ToString().EndsWith("InstanceVariableArray") && ivaX.GetType().ToString().EndsWith("InstanceVariableArray"))
            {
               double[] arrayX = new double[ivaX.Variables.Count];
               double[] arrayY = new double[ivaY.Variables.Count];

               // The loop length comes from the X table, and entries are looked up by name; e.g.
               // index 2 reads SensLinTabX2 and SensLinTabY2.
               for (int i = 0; i < ivaX.Variables.Count; i++)
               {
                  arrayX[i] = (double)ivaX.Variables[@"SensLinTabX" + i.ToString()].ValueDbl;
                  arrayY[i] = (double)ivaY.Variables[@"SensLinTabY" + i.ToString()].ValueDbl;
               }
               if (selectedItem != "")
               {

                  int selectedIndex = 0;
                  try
                  {
                     // Used directly as the array position; an unparsable selectedItem leaves
                     // index 0.
                     selectedIndex = int.Parse(selectedItem);
                  }
                  catch
                  { }

                  work = SensLintabGraph.GetBitmap(arrayX, arrayY, 260, 200, selectedIndex);
               }
               else
                  work = SensLintabGraph.GetBitmap(arrayX, arrayY, 260, 200);
            }
         }
         // This is lin_128.bmp whenever instData is set and lin_0.bmp otherwise; the file is read
         // only if no graph was drawn.
         this.pictureFilename = System.IO.Path.GetFileName(path);
         try
         {
            if (work == null)
               work = new Bitmap(path);
         }
         catch (Exception e)
         {
            System.Diagnostics.Debugger.Log(0, "err", path + " error" + e.Message + e.StackTrace);
            return new Bitmap(10, 10);
         }
         return work;
      }


      public override string PictureFile
      {
         get
         {
            return @"pages\Pg*_LIN_*";
         }
      }
   }
}
