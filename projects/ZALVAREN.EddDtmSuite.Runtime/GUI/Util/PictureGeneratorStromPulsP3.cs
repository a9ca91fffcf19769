/*
 * Draws a current-output diagram: a grid background image is scaled onto a bitmap of the standard
 * picture size, and a red four-point polyline is drawn over it, with its shape chosen from
 * instance variables. LoopCurrentMode chooses between a flat line and a sloped one. CurrentModeSel
 * chooses a rising (0) or falling (1) slope. CurrentMinSel and CurrentMaxSel each move the low or
 * high end between two nearby pixel positions.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Bildgenerierung für die Ausgangssignale im JALDETO-Projekt
    /// </summary>
    public class PictureGeneratorStromPulsP3 : PictureGenerator
    {
        public PictureGeneratorStromPulsP3()
        {
        }

        /// <summary>
        /// selectedItem is not used; the picture depends only on instData, and the caller receives
        /// the composed bitmap rather than the raw background file.
        /// </summary>
        protected override System.Drawing.Bitmap getPicture(string selectedItem)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(standardPictureWidth, standardPictureHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
            string backgroundFilename;
            // Starts as four default points at (0,0) and stays that way when instData is null or
            // CurrentModeSel is neither 0 nor 1, so the line then collapses onto the top-left
            // corner.
            Point[] points = new Point[4];

            backgroundFilename = "PgXX_Current_Grid.png";

            int pointAX = 90;
            int pointBX = 103;
            int pointCX = 102;
            int pointDX = 106;
            int pointEX = 288;
            int pointFX = 292;
            int pointGX = 291;
            int pointHX = 306;

            // A smaller y lies higher in the image, so 148 and 146 form the low end and 50 and 47
            // the high end; each pair sits a few pixels apart so that a nonzero selection visibly
            // shifts that end.
            int pointAY = 148;
            int pointBY = 146;
            int pointCY = 50;
            int pointDY = 47;

            if (instData != null)
            {
                // With LoopCurrentMode 0, the else branch draws a flat line at y 146 from x 90 to
                // 306 and ignores the other three variables.
                if (instData.GetVariable("LoopCurrentMode").ValueInt != 0)
                {
                    int currentMinSel = instData.GetVariable("CurrentMinSel").ValueInt;
                    int currentMaxSel = instData.GetVariable("CurrentMaxSel").ValueInt;

                    switch (instData.GetVariable("CurrentModeSel").ValueInt)
                    {
                        // Rising line: it stays low, climbs between the two knee points and stays
                        // high to x 306. With both selections 0 this gives (90,148), (103,148),
                        // (288,50), (306,50).
                        case 0:
                            if (currentMinSel == 0)
                            {
                                if (currentMaxSel == 0)
                                    points = new Point[] { new Point(pointAX, pointAY), new Point(pointBX, pointAY), new Point(pointEX, pointCY), new Point(pointHX, pointCY) };
                                else
                                    points = new Point[] { new Point(pointAX, pointAY), new Point(pointBX, pointAY), new Point(pointFX, pointDY), new Point(pointHX, pointDY) };
                            }
                            else
                            {
                                if (currentMaxSel == 0)
                                    points = new Point[] { new Point(pointAX, pointBY), new Point(pointDX, pointBY), new Point(pointEX, pointCY), new Point(pointHX, pointCY) };
                                else
                                    points = new Point[] { new Point(pointAX, pointBY), new Point(pointDX, pointBY), new Point(pointFX, pointDY), new Point(pointHX, pointDY) };
                            }
                            break;

                        // Falling line, the mirror of case 0. With CurrentMaxSel nonzero and
                        // CurrentMinSel 0 the points are (90,47), (102,47), (291,148), (306,148).
                        case 1:
                            if (currentMaxSel == 0)
                            {
                                if (currentMinSel == 0)
                                    points = new Point[] { new Point(pointAX, pointCY), new Point(pointDX, pointCY), new Point(pointGX, pointAY), new Point(pointHX, pointAY) };
                                else
                                    points = new Point[] { new Point(pointAX, pointCY), new Point(pointDX, pointCY), new Point(pointEX, pointBY), new Point(pointHX, pointBY) };
                            }
                            else
                            {
                                if (currentMinSel == 0)
                                    points = new Point[] { new Point(pointAX, pointDY), new Point(pointCX, pointDY), new Point(pointGX, pointAY), new Point(pointHX, pointAY) };
                                else
                                    points = new Point[] { new Point(pointAX, pointDY), new Point(pointCX, pointDY), new Point(pointEX, pointBY), new Point(pointHX, pointBY) };
                            }
                            break;
                    }
                }
                else
                    points = new Point[] { new Point(pointAX, pointBY), new Point(pointDX, pointBY), new Point(pointFX, pointBY), new Point(pointHX, pointBY) };
            }
            pictureFilename = backgroundFilename;
            System.Drawing.Image backgroundImage = LoadPictureFile(pictPath, "pages\\" + backgroundFilename);
            g.DrawImage(backgroundImage, 0, 0, standardPictureWidth, standardPictureHeight);
            System.Drawing.Pen RedPen = new Pen(Color.Red, 2);
            // Drawn after the background so the 2-pixel red line lies on top; the points are
            // joined in array order.
            g.DrawLines(RedPen, points);
            return bmp;
        }

        /// <summary>
        /// Name des zugehörigen Bildes
        /// </summary>
        public override string PictureFile
        {
            get
            {
                // A wildcard pattern, unlike the concrete name that getPicture stores in
                // pictureFilename.
                return "PgXX_Current_*";
            }
        }
    }
}
