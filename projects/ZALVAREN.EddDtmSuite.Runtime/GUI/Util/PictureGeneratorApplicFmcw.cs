/*
 * Picks the solids application image for the FMCW page from Application_ApplicationTypeSolids and
 * loads it from pictPath. Without instance data it loads leer.bmp instead. If ApplicationLocked is
 * non-zero, it overlays a boxed dictionary text. A file that fails to load yields an empty 10x10
 * bitmap after a debugger log entry, and the overlay is skipped. The assistant subclass sets
 * pictureType to pick the assistant demonstration image and to suppress the overlay.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Generates the picture for the fmcw applic topologie
    /// </summary>
    public class PictureGeneratorApplicFmcw:PictureGenerator
    {
        /// <summary>
        /// Empty by default; the assistant subclass constructor sets it to "Assistant".
        /// </summary>
        protected string pictureType = "";

        public PictureGeneratorApplicFmcw()
        {
        } //PictureGeneratorApplicFmcw

        protected override Bitmap getPicture(String selectedItem)
        {
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(context.DeviceTypeId);
            Bitmap bm = null;

            string fn = pictPath + "pages\\leer.bmp";
            string o;
            Graphics g;

            

            if (instData != null)
            {
                o = "";

                P3FmcwFunctions ptr1;
                
                ptr1 = new P3FmcwFunctions();
                switch (
                    instData.GetVariable("Application_ApplicationTypeSolids").ValueInt)
                {
                    case 0:
                        o = "Silo.png";
                        break;
                    case 1:
                        o = "Bunker.png";
                        break;
                    case 2:
                        o = "BunkerSchnelleBefuellung.png";
                        break;
                    case 3:
                        o = "ProfilerfassungSchuettguthalden.png";
                        break;
                    case 4:
                        o = "Brecher.png";
                        break;
                    case 5:
                        if (this.pictureType == "Assistant") o = "DemonstrationTest_Assi.png";
                        else o = "DemonstrationTest.png";
                        break;
                    default:
                        o = "NichtBekannt_sol.png";
                        break;
                } // switch

                // Values 0 to 5 map to named images and any other value maps to
                // NichtBekannt_sol.png. For example, 2 gives
                // pages\PgPs_APP_1x169_BunkerSchnelleBefuellung.png under pictPath.
                fn = pictPath + "pages\\PgPs_APP_1x169_" + o;
                
            } //if


            // Set before loading, so it names the file even if loading fails.
            pictureFilename = Path.GetFileName(fn);
            try
            {
                if (bm == null)
                    bm = new Bitmap(fn);
            }
            catch ( Exception ex)
            {

                // Logs the failing path, message and stack trace to an attached debugger, then
                // returns a 10x10 bitmap so the caller still receives an image.
                System.Diagnostics.Debugger.Log(0, "err", fn + " error" + ex.Message + ex.StackTrace);

                // Error, missing file.
                return new Bitmap(10, 10);
                
            }


            bool isLocked = false;

            if (instData != null && instData.GetVariable("ApplicationLocked").ValueInt != 0) isLocked = true;

            // show info if all or only service tab commands locked.
            if ((isLocked) && (this.pictureType != "Assistant"))
            {
                g = Graphics.FromImage(bm);
                SolidBrush black = new SolidBrush(Color.Black);

                // The size scales inversely with resolution and, as a float, is not truncated:
                // 800/96 gives about 8.33 points at 96 dpi.
                float baseFontSize = 800.0f / bm.HorizontalResolution;
                Font f = new Font("Arial", baseFontSize);

                // The box is 50 pixels high, inset 30 pixels from each side and 10 from the top;
                // with a standard width of 400 it would be 340 wide.
                RectangleF r = new RectangleF((float)30, 10, (float)(standardPictureWidth - 60), 50);

                g.FillRectangle(new SolidBrush(Color.White), r);
                // The border is drawn one pixel outside the filled area on every side.
                g.DrawRectangle(new Pen(Color.Black), r.Left - 1, r.Top - 1, r.Width + 2, r.Height + 2);

                // The notice text comes from the dictionary, with a different key on the "P3"
                // platform.
                if (context.Plattform == "P3")
                    g.DrawString(dictionary.Text("editor_sId_428"), f, black, r);
                else
                    g.DrawString(dictionary.Text("4508"), f, black, r);


            }// if isLocked

            return bm;
        } //getPicture()

        /// <summary>
        /// Picture Filename
        /// </summary>
        public override string PictureFile
        {
            get
            {
                return "pages\\PgPs_APP_1x169*";
            }
        }

    } //class PictureGeneratorApplicFmcw
}
