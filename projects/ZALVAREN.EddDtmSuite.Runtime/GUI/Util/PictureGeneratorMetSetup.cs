/*
 * Draws the MET commissioning picture chosen by device type id, then adds approval badges read
 * from instance variables. A WHG label goes at the top right when ApprovalWhg is 1. For the two
 * 391 device ids, a SIL label is added when ApprovalSil is 1. No label file is loaded and no text
 * is drawn.
 */
using System.Drawing;
using System.IO;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	public class PictureGeneratorMetSetup : PictureGenerator
	{
		public PictureGeneratorMetSetup()
		{
		}


        #region protected methods

        /// <summary>
        /// Get the picture to use 
        /// </summary>
        /// <param name="selectedItem">the selected item</param>
        /// <returns>the selected picture</returns>
        protected override Bitmap getPicture(string selectedItem)
        {
            Bitmap tempBitmap = new Bitmap(standardPictureWidth, standardPictureHeight);
            Graphics g = Graphics.FromImage(tempBitmap);
            // Device ids other than 160624 end with the 391 picture, because the default and the
            // 391 cases use the same name.
            string pictureName = "Pages\\PgMET391_Inbetriebnahme.png";

            switch (context.DeviceTypeId)
            {
                case "160391":
                case "161391":
                    pictureName = "Pages\\PgMET391_Inbetriebnahme.png";
                    break;
                case "160624":
                    pictureName = "Pages\\PgMET6xx_Inbetriebnahme.png";
                    break;
            }
            pictureFilename = Path.GetFileName(pictureName);
            Image pic = LoadPictureFile(pictPath, pictureName);
            g.DrawImage(pic, 0, 0, standardPictureWidth, standardPictureHeight);
            
                // The WHG badge is loaded on every call but drawn only for ApprovalWhg 1. Its x
                // keeps a 4 pixel margin from the right edge (width 400 with a 50 pixel badge
                // gives x 346), and y is fixed at 60.
                Image pic1 = LoadPictureFile(pictPath, "misc\\WhgLabel.png");
                if (instData.GetVariable("ApprovalWhg").ValueInt == 1)
                    g.DrawImage(pic1, standardPictureWidth - pic1.Width - 4, 60, pic1.Width, pic1.Height);

            if (context.DeviceTypeId == "160391"     //-- Metera-Sil & Meterra-S_SIL
                || context.DeviceTypeId == "161391") //-- Meterar-All
            {
                // The SIL badge sits at x 260 and is centred vertically: a picture height of 300
                // with a 40 pixel badge gives y = 150 - 20 = 130.
                Image pic2 = LoadPictureFile(pictPath, "misc\\SilLabel.png");
                if (instData.GetVariable("ApprovalSil").ValueInt == 1)
                    g.DrawImage(pic2, 260, standardPictureHeight / 2 - pic2.Height / 2, pic2.Width, pic2.Height);
            }
            return tempBitmap;
        }

        public override string PictureFile
        {
            get
            {
                return "Pages\\PgMET391_Inbetriebnahme.png";
            }
        }

        #endregion
    }
}
