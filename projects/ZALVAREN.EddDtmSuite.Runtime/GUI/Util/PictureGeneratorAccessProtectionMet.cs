/*
 * Picks one of four page pictures by the context's device type id and draws it scaled onto the
 * standard canvas; any id not listed gets the default page.
 */
using System.Drawing;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class PictureGeneratorAccessProtectionMet : PictureGenerator
    {

        public PictureGeneratorAccessProtectionMet()
        {
        }

        /// <summary>
        /// Needs context from the full Initialize overload. The selection is ignored and no labels
        /// are drawn; a missing file gives a blank image through LoadPictureFile.
        /// </summary>
        protected override System.Drawing.Bitmap getPicture(string selectedItem)
        {
            Bitmap backPic;
            Graphics backGround;
            string strFileName;

            backPic = new Bitmap(standardPictureWidth, standardPictureHeight);
            backGround = Graphics.FromImage(backPic);

            strFileName = "Pages\\PgMET391_Inbetriebnahme.png";

            switch (context.DeviceTypeId)
            {
                case "160391":
                case "161391": strFileName = "Pages\\PgMET391_Pin.png"; break;
                case "160624":
                case "160625": strFileName = "Pages\\PgMET6xx_Pin.png"; break;
                case "160693": strFileName = "Pages\\PgMET69x_Pin.png"; break;
            }

            // Only the file name, without the Pages folder, is reported by GetPictureFilename.
            pictureFilename = Path.GetFileName(strFileName);
            Image imgOne = LoadPictureFile(pictPath, strFileName);
            backGround.DrawImage(imgOne, 0, 0, standardPictureWidth, standardPictureHeight);


            return backPic;
        }

    }//PictureGeneratorAccessProtectionMet


}//ZALVAREN.EddDtmSuite.Runtime.GUI.Util

//ENDOFFILE
