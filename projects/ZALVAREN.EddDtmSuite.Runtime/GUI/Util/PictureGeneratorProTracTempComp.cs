/*
 * Draws the TempComp curve as a bitmap. Depending on DensityAdjustUnit, it reads either the API
 * density/coefficient arrays (at most 4 points, step_degAPI regression) or the temperature/density
 * arrays (at most 8 points, linear regression). It labels the axes of the static
 * ProTracLintabGraph and sorts the points by x while remembering each point's original index. It
 * then asks for a 360×200 bitmap, optionally marking a selected point. Axis texts, range and
 * regression type are set on the static graph before GetBitmap, so that order matters. When no
 * graph is produced, a bitmap file is loaded instead.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{

   public class PictureGeneratorProTracTempComp : PictureGenerator
   {
      public PictureGeneratorProTracTempComp()
         : base()
      {
      }

      protected override Bitmap getPicture(string selectedItem)
      {
         Bitmap work = null;
         // Fallback used when instData is null: no graph is drawn and lin_0.bmp is loaded.
         String path = pictPath + @"pages\lin_0.bmp";

         if (instData != null)
         {
            InstanceVariableArray iva;
            InstanceVariableArray ivaX;

            UnitList uList = new UnitList((int)ZalvarenDeviceFamilies.PROTRAC);
            ProTracFunctions tracFunctions = new ProTracFunctions();
            DtmMethodArgument args = new DtmMethodArgument(this.instData, this.context, this.dictionary);
            string unit_x = uList.Unit((int)(args.Variables.GetVariable(@"TempCompUnit").ValueInt));
            string unit_y = uList.Unit((int)(tracFunctions.GetAdjustmentUnit(args)));

            ProTracLintabGraph.RegressionType rType = ProTracLintabGraph.RegressionType.linear;
            int maxPoints = 0;
            int valueInt = 0;

            if( args.Variables.GetVariable(@"DensityAdjustUnit").ValueInt == (int)ConversionUnit.DensityApi )   
            {
               ProTracLintabGraph.XAxiesText(unit_y);
               ProTracLintabGraph.YAxiesText(this.dictionary.Text("7871") + " /°F");//"Density coefficient");
               iva = instData.GetVariable(@"TempCompApiDensity") as InstanceVariableArray;
               ivaX = instData.GetVariable(@"TempCompApiCoeff") as InstanceVariableArray;
               valueInt = args.Variables.GetVariable(@"TempCompApiPoints").ValueInt;
               rType = ProTracLintabGraph.RegressionType.step_degAPI;
               maxPoints = 4;
            }
            else
            {
               ProTracLintabGraph.XAxiesText(this.dictionary.Text("19") + @" (" + unit_x + @")");//"Temperature"
               ProTracLintabGraph.YAxiesText(this.dictionary.Text("2914") + @" (" + unit_y + @")");//Adjustment
               iva = instData.GetVariable(@"TempCompTemp") as InstanceVariableArray;
               ivaX = instData.GetVariable(@"TempCompDensity") as InstanceVariableArray;
               valueInt = args.Variables.GetVariable(@"TempCompPoints").ValueInt;
               maxPoints = 8;
            }
            ProTracLintabGraph.MinMax(0, 100, 0, 10);

            ProTracLintabGraph.Regression(rType);
            // Caps the point count read from the device; e.g. TempCompPoints 10 in the linear
            // branch draws only the first 8 entries.
            if (valueInt > maxPoints) valueInt = maxPoints;
            path = pictPath + @"pages\lin_128.bmp";

            if (ivaX.GetType().ToString().EndsWith("InstanceVariableArray") && iva.GetType().ToString().EndsWith("InstanceVariableArray"))
            {
               ArrayList xArr = new ArrayList();
               ArrayList yArr = new ArrayList();
               ArrayList zArr = new ArrayList();

               // Insertion sort by x that keeps xArr, yArr and zArr parallel, with zArr holding
               // each point's original index. Example x values 5, 3, 7: 5 is appended. 3 is not
               // above 5 and no earlier entry is smaller, so it goes to index 0, giving 3, 5 with
               // zArr 1, 0. 7 exceeds the last value and is appended, giving zArr 1, 0, 2.
               for (int i = 0; i < valueInt; i++)//for each point
               {
                  if (i == 0 || iva.Variables[i].ValueDbl > (double)xArr[i - 1]) //append at the end
                  {
                     xArr.Add(iva.Variables[i].ValueDbl);
                     yArr.Add(ivaX.Variables[i].ValueDbl);
                     zArr.Add(i);
                     continue;
                  }

                  int index = 0;
                  // Starts at i-2 because xArr[i-1], the last entry, is already known not to be
                  // smaller. An x equal to an existing value lands right after the last strictly
                  // smaller one.
                  for (int k = i - 2; k >= 0; k--)
                  {
                     if (iva.Variables[i].ValueDbl > (double)xArr[k]) //insert after smaller value
                     {
                        index = k + 1;
                        break;
                     }
                  }
                  xArr.Insert(index, iva.Variables[i].ValueDbl);
                  yArr.Insert(index, ivaX.Variables[i].ValueDbl);
                  zArr.Insert(index, i);
               }

               double[] xArray = (double[])xArr.ToArray(typeof(double));
               double[] yArray = (double[])yArr.ToArray(typeof(double));

               if (selectedItem != "")
               {
                  int selectedIndex = 0;
                  try
                  {
                     selectedIndex = int.Parse(selectedItem);
                     // Turns the selected original point number into its position in the sorted
                     // arrays. A number not among the drawn points yields -1, and an unparsable
                     // selectedItem leaves 0.
                     selectedIndex = zArr.IndexOf(selectedIndex);
                  }
                  catch
                  { }

                  work = ProTracLintabGraph.GetBitmap(xArray, yArray, 360, 200, selectedIndex);
               }
               else
               {
                  work = ProTracLintabGraph.GetBitmap(xArray, yArray, 360, 200);
               }
            }

         }
         // When instData is set, this is lin_128.bmp even if a graph was drawn; the file is loaded
         // below only while work is still null.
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
