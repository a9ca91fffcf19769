/*
 * Declares only a constructor, so all picture behaviour comes from PictureGenerator as inherited.
 */
using System.Drawing.Imaging;

using ZALVAREN.EddDtmSuite.Runtime.Variables;




namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
   /// <summary>
   /// Zusammenfassung für PictureGeneratorStandard.
   /// </summary>
   public class PictureGeneratorStandard : PictureGenerator
   {
      public PictureGeneratorStandard()
         : base()
      {
      }
   }
}
