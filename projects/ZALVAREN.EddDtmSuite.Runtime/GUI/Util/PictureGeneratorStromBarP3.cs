/*
 * Renders a picture of a current-output characteristic. It first picks a background grid image
 * from the configured error-current type and gradient type. It then draws a red polyline over that
 * image; the line's shape follows the gradient type and whether the min and max current values are
 * zero. All settings come from instData variables, and the base class supplies the picture size,
 * the image folder and LoadPictureFile. The currentOutput field selects whether the
 * MainCurrentOutput or the AnalogChannel2 variables are read, and the derived class only changes
 * it to "2", so one drawing routine serves both outputs.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Base for both outputs: the subclass changes only currentOutput in its constructor, and
    /// getPicture reads that field on every call to choose which variable names to query.
    /// </summary>
    public class PictureGeneratorStromBarP3 : PictureGenerator
    {
        /// <summary>
        /// Compared by string equality with "2" in getPicture; any other value, including the
        /// default "1", selects the MainCurrentOutput variables.
        /// </summary>
        protected string currentOutput;

        public PictureGeneratorStromBarP3()
        {
            currentOutput = "1";
        }

        /// <summary>
        /// Builds a fresh bitmap of the standard size on each call; selectedItem is not read. The
        /// grid image and the line points are chosen first, then the image is drawn scaled to the
        /// whole bitmap and the line after it, so the line lies on top of the grid.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            Bitmap bitmap = new(standardPictureWidth, standardPictureHeight);
            Graphics graphics = Graphics.FromImage(bitmap);

            string filename = "PgXX_Current_Grid.png";
            // Fallback of four points all at (0,0). It stays when instData is null, or when the
            // gradient type is outside 0 to 3, because no branch below then assigns points.
            Point[] pointArray = new Point[4];

            // The null-conditional chain yields null when instData is null, so the ?? defaults
            // apply: -1 for both type values, which matches no case below and keeps the plain grid
            // image, and 0 for loopCurrentMode.
            int currentType = instData?.GetVariable("MainCurrentOutput_Configuration_ErrorCurrentType").ValueInt ?? -1;
            int loopCurrentMode = instData?.GetVariable("LoopCurrentMode").ValueInt ?? 0;
            int gradientType = instData?.GetVariable("MainCurrentOutput_Configuration_GradientType").ValueInt ?? -1;
            // For output 2 all three values are read again from the AnalogChannel2 variables and
            // overwrite the main-output values; no defaults are needed because instData is known
            // to be non-null here.
            if (instData != null && this.currentOutput == "2")
            {
                currentType = instData.GetVariable("AnalogChannel2_CurrentOutputData_ErrorCurrentType").ValueInt;
                loopCurrentMode = instData.GetVariable("AnalogChannel2_LoopCurrentMode").ValueInt;
                gradientType = instData.GetVariable("AnalogChannel2_CurrentOutputData_GradientType").ValueInt;
            }
            // Gradient types 0 and 1 share one image family and types 2 and 3 share the Grid2
            // family; inside each family the error-current type picks the variant. Example:
            // gradientType 2 with currentType 1 gives PgXX_Current_Grid2_205.png. Error-current
            // types 2 and 4 map to the same image, and any unmatched value keeps
            // PgXX_Current_Grid.png.
            switch (gradientType)
            {
                case 0:
                case 1:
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
                    break;
                case 2:
                case 3:
                    switch (currentType)
                    {
                        case 0:
                            filename = "PgXX_Current_Grid2_355.png";
                            break;
                        case 1:
                            filename = "PgXX_Current_Grid2_205.png";
                            break;
                        case 2:
                            filename = "PgXX_Current_Grid2_22.png";
                            break;
                        case 3:
                            filename = "PgXX_Current_Grid2_Grau.png";
                            break;
                        case 4:
                            filename = "PgXX_Current_Grid2_22.png";
                            break;
                    }
                    break;
            }

            // Fixed pixel coordinates in the standard picture. x1a to x2d place the single ramp of
            // gradient types 0 and 1. x0, x1e, x1f, x2e, x3, x4a, x4b, ax4 and x5 place the
            // five-point shapes of types 2 and 3, with x3 = 224 as the turning point. The y values
            // come in pairs, 148/146 and 50/47, and each branch picks one value of each pair by
            // whether the min or max current is zero.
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
            int x0 = 28;
            int x1e = 41;
            // Assigned only inside the loop-current branch, which is also the only place it is
            // read, so definite assignment holds.
            int x1f;
            int x2e = 44;
            int x3 = 224;
            int x4a = 405;
            int x4b = 408;
            int ax4 = 408;
            int x5 = 422;
            if (instData != null)
            {
                // Starts from the gradient type of the selected output, so the flat-line branch
                // below follows the same output as the grid.
                int gradientTypeMain = gradientType;
                // A nonzero loopCurrentMode draws a shaped characteristic; zero leads to the flat
                // line in the else branch.
                if (loopCurrentMode != 0)
                {
                    // Min and max are only tested against zero, and the rule is the same in all
                    // four gradient cases: a nonzero min moves the y = 148 level to 146, and a
                    // nonzero max moves the y = 50 level to 47. A nearby x coordinate shifts with
                    // them by a few pixels.
                    int fixCurrent = instData.GetVariable("MainCurrentOutput_Configuration_MinCurrent").ValueInt;
                    int fixCurrent2 = instData.GetVariable("MainCurrentOutput_Configuration_MaxCurrent").ValueInt;
                    x1f = 41;
                    if (currentOutput == "2")
                    {
                        fixCurrent = instData.GetVariable("AnalogChannel2_CurrentOutputData_MinCurrent").ValueInt;
                        fixCurrent2 = instData.GetVariable("AnalogChannel2_CurrentOutputData_MaxCurrent").ValueInt;
                        // gradientType already holds this output-2 value from the earlier read, so
                        // the grid image and the line follow the same output.
                        gradientTypeMain = instData.GetVariable("AnalogChannel2_CurrentOutputData_GradientType").ValueInt;
                    }
                    switch (gradientTypeMain)
                    {
                        // Type 0 is a four-point ramp from the left at y 148 or 146 to the right
                        // at y 50 or 47. Example with min 0 and a nonzero max: (90,148),
                        // (103,148), (292,47), (306,47).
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
                                    break;
                                }
                                else
                                {
                                    Point[] pointArray3 = new Point[4];
                                    pointArray3[0] = new Point(x1a, yHigh);
                                    pointArray3[1] = new Point(x1b, yHigh);
                                    pointArray3[2] = new Point(x2b, yLow2);
                                    pointArray3[3] = new Point(x2d, yLow2);
                                    pointArray = pointArray3;
                                    break;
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
                                break;
                            }
                            else
                            {
                                Point[] pointArray5 = new Point[4];
                                pointArray5[0] = new Point(x1a, yHigh2);
                                pointArray5[1] = new Point(x1d, yHigh2);
                                pointArray5[2] = new Point(x2b, yLow2);
                                pointArray5[3] = new Point(x2d, yLow2);
                                pointArray = pointArray5;
                                break;
                            }
                        // Type 1 mirrors type 0: the line starts at y 50 or 47 and ends at y 148
                        // or 146. Here the max current decides the left level and the min current
                        // decides the right level.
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
                                    break;
                                }
                                else
                                {
                                    Point[] pointArray7 = new Point[4];
                                    pointArray7[0] = new Point(x1a, yLow);
                                    pointArray7[1] = new Point(x1d, yLow);
                                    pointArray7[2] = new Point(x2a, yHigh2);
                                    pointArray7[3] = new Point(x2d, yHigh2);
                                    pointArray = pointArray7;
                                    break;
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
                                break;
                            }
                            else
                            {
                                Point[] pointArray9 = new Point[4];
                                pointArray9[0] = new Point(x1a, yLow2);
                                pointArray9[1] = new Point(x1c, yLow2);
                                pointArray9[2] = new Point(x2a, yHigh2);
                                pointArray9[3] = new Point(x2d, yHigh2);
                                pointArray = pointArray9;
                                break;
                            }
                        // Type 2 has five points: flat at y 50 or 47 from x 28, a turn at (224,
                        // 148 or 146), then back to the same flat level up to x 422.
                        case 2:
                            if (fixCurrent2 == 0)
                            {
                                if (fixCurrent == 0)
                                {
                                    Point[] pointArray10 = new Point[5];
                                    pointArray10[0] = new Point(x0, yLow);
                                    pointArray10[1] = new Point(x2e, yLow);
                                    pointArray10[2] = new Point(x3, yHigh);
                                    pointArray10[3] = new Point(x4a, yLow);
                                    pointArray10[4] = new Point(x5, yLow);
                                    pointArray = pointArray10;
                                    break;
                                }
                                else
                                {
                                    Point[] pointArray11 = new Point[5];
                                    pointArray11[0] = new Point(x0, yLow);
                                    pointArray11[1] = new Point(x2e, yLow);
                                    pointArray11[2] = new Point(x3, yHigh2);
                                    pointArray11[3] = new Point(x4a, yLow);
                                    pointArray11[4] = new Point(x5, yLow);
                                    pointArray = pointArray11;
                                    break;
                                }
                            }
                            else if (fixCurrent == 0)
                            {
                                Point[] pointArray12 = new Point[5];
                                pointArray12[0] = new Point(x0, yLow2);
                                pointArray12[1] = new Point(x1f, yLow2);
                                pointArray12[2] = new Point(x3, yHigh);
                                pointArray12[3] = new Point(x4b, yLow2);
                                pointArray12[4] = new Point(x5, yLow2);
                                pointArray = pointArray12;
                                break;
                            }
                            else
                            {
                                Point[] pointArray13 = new Point[5];
                                pointArray13[0] = new Point(x0, yLow2);
                                pointArray13[1] = new Point(x1f, yLow2);
                                pointArray13[2] = new Point(x3, yHigh2);
                                pointArray13[3] = new Point(x4b, yLow2);
                                pointArray13[4] = new Point(x5, yLow2);
                                pointArray = pointArray13;
                                break;
                            }
                        // Type 3 inverts type 2: it is flat at y 148 or 146 and turns at (224, 50
                        // or 47). Example with min and max both zero: (28,148), (41,148),
                        // (224,50), (408,148), (422,148).
                        case 3:
                            if (fixCurrent2 == 0)
                            {
                                if (fixCurrent == 0)
                                {
                                    Point[] pointArray14 = new Point[5];
                                    pointArray14[0] = new Point(x0, yHigh);
                                    pointArray14[1] = new Point(x1e, yHigh);
                                    pointArray14[2] = new Point(x3, yLow);
                                    pointArray14[3] = new Point(ax4, yHigh);
                                    pointArray14[4] = new Point(x5, yHigh);
                                    pointArray = pointArray14;
                                    break;
                                }
                                else
                                {
                                    Point[] pointArray15 = new Point[5];
                                    pointArray15[0] = new Point(x0, yHigh2);
                                    pointArray15[1] = new Point(x2e, yHigh2);
                                    pointArray15[2] = new Point(x3, yLow);
                                    pointArray15[3] = new Point(x4a, yHigh2);
                                    pointArray15[4] = new Point(x5, yHigh2);
                                    pointArray = pointArray15;
                                    break;
                                }
                            }
                            else if (fixCurrent == 0)
                            {
                                Point[] pointArray16 = new Point[5];
                                pointArray16[0] = new Point(x0, yHigh);
                                pointArray16[1] = new Point(x1e, yHigh);
                                pointArray16[2] = new Point(x3, yLow2);
                                pointArray16[3] = new Point(x4b, yHigh);
                                pointArray16[4] = new Point(x5, yHigh);
                                pointArray = pointArray16;
                                break;
                            }
                            else
                            {
                                Point[] pointArray17 = new Point[5];
                                pointArray17[0] = new Point(x0, yHigh2);
                                pointArray17[1] = new Point(x2e, yHigh2);
                                pointArray17[2] = new Point(x3, yLow2);
                                pointArray17[3] = new Point(x4a, yHigh2);
                                pointArray17[4] = new Point(x5, yHigh2);
                                pointArray = pointArray17;
                                break;
                            }
                    }
                }
                else
                {
                    // Without loop-current mode, min and max are not read and the line is level at
                    // y 146. Types 0 and 1 draw it through four points from x 90 to 306, and types
                    // 2 and 3 through two points from x 28 to 422.
                    switch (gradientTypeMain)
                    {
                        case 0:
                        case 1:
                            Point[] pointArray18 = new Point[4];
                            pointArray18[0] = new Point(x1a, yHigh2);
                            pointArray18[1] = new Point(x1d, yHigh2);
                            pointArray18[2] = new Point(x2b, yHigh2);
                            pointArray18[3] = new Point(x2d, yHigh2);
                            pointArray = pointArray18;
                            break;
                        case 2:
                        case 3:
                            Point[] pointArray19 = new Point[2];
                            pointArray19[0] = new Point(x0, yHigh2);
                            pointArray19[1] = new Point(x5, yHigh2);
                            pointArray = pointArray19;
                            break;
                    }
                }
            }
            // Records the chosen image name on the base before loading; the file is looked up in
            // the pages subfolder under pictPath.
            pictureFilename = filename;
            Image image = LoadPictureFile(pictPath, "pages\\" + filename);
            graphics.DrawImage(image, 0, 0, standardPictureWidth, standardPictureHeight);
            Pen pen = new(Color.Red, 2f);
            // DrawLines joins the points in array order, so the order in which each branch fills
            // its array defines the drawn shape.
            graphics.DrawLines(pen, pointArray);
            return bitmap;
        }
    }

    /// <summary>
    /// Second-output variant: the constructor sets currentOutput after base() has set "1", so every
    /// later getPicture call reads the AnalogChannel2 variables.
    /// </summary>
    public class PictureGeneratorStromAusgang2BarP3 : PictureGeneratorStromBarP3
    {
        public PictureGeneratorStromAusgang2BarP3() : base()
        {
            this.currentOutput = "2";
        }
    }
}
