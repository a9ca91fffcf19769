/*
 * Renders a simpler current-output picture: the grid image depends only on the error-current type.
 * The red line is a rising or falling ramp for gradient types 0 and 1 in loop-current mode, and a
 * flat line otherwise. Values come from instData, and currentOutput selects the MainCurrentOutput
 * or AnalogChannel2 variables; the derived class sets it to "2". The ramp coordinates and the zero
 * tests on min and max are the same as in the Bar variant's types 0 and 1.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class PictureGeneratorStromFlexP3 : PictureGenerator
    {
        protected string currentOutput;

        public PictureGeneratorStromFlexP3()
        {
            currentOutput = "1";
        }

        /// <summary>
        /// Builds a new bitmap per call and ignores selectedItem. It draws the grid scaled to full
        /// size first and the line on top of it.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            Bitmap bitmap = new(standardPictureWidth, standardPictureHeight);
            Graphics graphics = Graphics.FromImage(bitmap);

            string filename = "PgXX_Current_Grid.png";
            // Stays four (0,0) points only when loop mode is on and the gradient type is neither 0
            // nor 1, since only those two cases assign points.
            Point[] pointArray = new Point[4];

            // With instData null the chain yields null, so currentType becomes -1, which keeps
            // PgXX_Current_Grid.png, and loopCurrentMode becomes 0, which leads to the flat-line
            // branch.
            int currentType = instData?.GetVariable("MainCurrentOutput_Configuration_ErrorCurrentType").ValueInt ?? -1;
            int loopCurrentMode = instData?.GetVariable("LoopCurrentMode").ValueInt ?? 0;
            if (instData != null && currentOutput == "2")
            {
                currentType = instData.GetVariable("AnalogChannel2_CurrentOutputData_ErrorCurrentType").ValueInt;
                loopCurrentMode = instData.GetVariable("AnalogChannel2_LoopCurrentMode").ValueInt;
            }
            // Unlike the Bar variant, the gradient type does not affect the image here;
            // error-current types 2 and 4 share the 22 image, and unmatched values keep the plain
            // grid.
            switch (currentType)
            {
                case 0:
                    filename = "PgXX_Current_355.png";
                    break;
                case 1:
                    filename = "PgXX_Current_205.png";
                    break;
                case 2:
                    filename = "PgXX_Current_22.png";
                    break;
                case 3:
                    filename = "PgXX_Current_Grid_Grau.png";
                    break;
                case 4:
                    filename = "PgXX_Current_22.png";
                    break;
            }

            int x1a = 90;
            int x1b = 103;
            int x1c = 102;
            int x1d = 106;
            int x2a = 288;
            int x2b = 292;
            int x2c = 291;
            int x2d = 306;
            int yHigh = 148;
            int yHigh2 = 146;
            int yLow = 50;
            int yLow2 = 47;
            // Both a null instData and loop mode 0 lead to the flat line below, so the variables
            // read inside this branch are only queried when instData exists.
            if (instData != null && loopCurrentMode != 0)
            {
                // Min and max are only compared with zero: a nonzero min moves the 148 level to
                // 146, and a nonzero max moves the 50 level to 47.
                int fixCurrent = instData.GetVariable("MainCurrentOutput_Configuration_MinCurrent").ValueInt;
                int fixCurrent2 = instData.GetVariable("MainCurrentOutput_Configuration_MaxCurrent").ValueInt;
                int gradientType = instData.GetVariable("MainCurrentOutput_Configuration_GradientType").ValueInt;
                if (currentOutput == "2")
                {
                    fixCurrent = instData.GetVariable("AnalogChannel2_CurrentOutputData_MinCurrent").ValueInt;
                    fixCurrent2 = instData.GetVariable("AnalogChannel2_CurrentOutputData_MaxCurrent").ValueInt;
                    gradientType = instData.GetVariable("AnalogChannel2_CurrentOutputData_GradientType").ValueInt;
                }
                switch (gradientType)
                {
                    // Ramp from y 148 or 146 on the left to y 50 or 47 on the right. Example with
                    // both values zero: (90,148), (103,148), (288,50), (306,50).
                    case 0:
                        if (fixCurrent == 0)
                        {
                            if (fixCurrent2 == 0)
                            {
                                Point[] pointArray2 = new Point[4];
                                pointArray2[0] = new Point(x1a, yHigh);
                                pointArray2[1] = new Point(x1b, yHigh);
                                pointArray2[2] = new Point(x2a, yLow);
                                pointArray2[3] = new Point(x2d, yLow);
                                pointArray = pointArray2;
                            }
                            else
                            {
                                Point[] pointArray3 = new Point[4];
                                pointArray3[0] = new Point(x1a, yHigh);
                                pointArray3[1] = new Point(x1b, yHigh);
                                pointArray3[2] = new Point(x2b, yLow2);
                                pointArray3[3] = new Point(x2d, yLow2);
                                pointArray = pointArray3;
                            }
                        }
                        else if (fixCurrent2 == 0)
                        {
                            Point[] pointArray4 = new Point[4];
                            pointArray4[0] = new Point(x1a, yHigh2);
                            pointArray4[1] = new Point(x1d, yHigh2);
                            pointArray4[2] = new Point(x2a, yLow);
                            pointArray4[3] = new Point(x2d, yLow);
                            pointArray = pointArray4;
                        }
                        else
                        {
                            Point[] pointArray5 = new Point[4];
                            pointArray5[0] = new Point(x1a, yHigh2);
                            pointArray5[1] = new Point(x1d, yHigh2);
                            pointArray5[2] = new Point(x2b, yLow2);
                            pointArray5[3] = new Point(x2d, yLow2);
                            pointArray = pointArray5;
                        }
                        break;
                    // Mirrored ramp starting at y 50 or 47 and ending at y 148 or 146. Example
                    // with a nonzero max and min 0: (90,47), (102,47), (291,148), (306,148).
                    case 1:
                        if (fixCurrent2 == 0)
                        {
                            if (fixCurrent == 0)
                            {
                                Point[] pointArray6 = new Point[4];
                                pointArray6[0] = new Point(x1a, yLow);
                                pointArray6[1] = new Point(x1d, yLow);
                                pointArray6[2] = new Point(x2c, yHigh);
                                pointArray6[3] = new Point(x2d, yHigh);
                                pointArray = pointArray6;
                            }
                            else
                            {
                                Point[] pointArray7 = new Point[4];
                                pointArray7[0] = new Point(x1a, yLow);
                                pointArray7[1] = new Point(x1d, yLow);
                                pointArray7[2] = new Point(x2a, yHigh2);
                                pointArray7[3] = new Point(x2d, yHigh2);
                                pointArray = pointArray7;
                            }
                        }
                        else if (fixCurrent == 0)
                        {
                            Point[] pointArray8 = new Point[4];
                            pointArray8[0] = new Point(x1a, yLow2);
                            pointArray8[1] = new Point(x1c, yLow2);
                            pointArray8[2] = new Point(x2c, yHigh);
                            pointArray8[3] = new Point(x2d, yHigh);
                            pointArray = pointArray8;
                        }
                        else
                        {
                            Point[] pointArray9 = new Point[4];
                            pointArray9[0] = new Point(x1a, yLow2);
                            pointArray9[1] = new Point(x1c, yLow2);
                            pointArray9[2] = new Point(x2a, yHigh2);
                            pointArray9[3] = new Point(x2d, yHigh2);
                            pointArray = pointArray9;
                        }
                        break;
                }
            }
            else
            {
                // Level line at y 146 through four points from x 90 to x 306, independent of min,
                // max and gradient type.
                Point[] pointArray10 = new Point[4];
                pointArray10[0] = new Point(x1a, yHigh2);
                pointArray10[1] = new Point(x1d, yHigh2);
                pointArray10[2] = new Point(x2b, yHigh2);
                pointArray10[3] = new Point(x2d, yHigh2);
                pointArray = pointArray10;
            }
            // Records the chosen name on the base, then loads it from the pages subfolder under
            // pictPath.
            pictureFilename = filename;
            Image image = LoadPictureFile(pictPath, "pages\\" + filename);
            graphics.DrawImage(image, 0, 0, standardPictureWidth, standardPictureHeight);
            Pen pen = new(Color.Red, 2f);
            // Points are joined in array order, so each branch's fill order defines the drawn
            // shape.
            graphics.DrawLines(pen, pointArray);
            return bitmap;
        }

        /// <summary>
        /// Returns a wildcard pattern that every filename chosen in getPicture matches, since all
        /// of them begin with PgXX_Current_.
        /// </summary>
        public override string PictureFile =>
            "PgXX_Current_*";
    }

    /// <summary>
    /// Second-output variant: it only sets currentOutput to "2" after the base constructor has set
    /// "1".
    /// </summary>
    public class PictureGeneratorStromAusgang2FlexP3 : PictureGeneratorStromFlexP3
    {
        public PictureGeneratorStromAusgang2FlexP3() : base()
        {
            this.currentOutput = "2";
        }
    }
}
