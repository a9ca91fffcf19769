/*
 * Builds the current-output diagram by reading three selectors from the instance data:
 * error-current type, loop-current mode and gradient type. The currentOutput field decides whether
 * these come from the main output or from channel 2. Gradient and error-current type pick a grid
 * image. Loop-current mode, gradient type and the zero or nonzero state of the min and max
 * settings pick a polyline of two, four or five points. The grid is loaded from the pages folder,
 * stretched onto a standard-size bitmap, and the polyline is drawn over it in red. As a side
 * effect pictureFilename is set. The channel-2 subclass only overrides the selector in its
 * constructor.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Same logic as the bar variant. The grid comes from the gradient and error-current types, and
    /// the trace is a ramp, a V or a flat line depending on the loop-current mode.
    /// </summary>
    public class PictureGeneratorStromFmcw : PictureGenerator
    {
        /// <summary>
        /// "2" selects the AnalogChannel2 variables. Any other value reads the main output.
        /// </summary>
        protected string currentOutput;

        /// <summary>
        /// A derived constructor body runs after this one, so the channel-2 subclass's assignment
        /// replaces this default.
        /// </summary>
        public PictureGeneratorStromFmcw()
        {
            currentOutput = "1";
        }

        /// <summary>
        /// selectedItem is not used. All inputs come from instance variables.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            // Every hard-coded pixel coordinate below assumes this standard canvas size. The
            // bitmap is handed back to the caller.
            Bitmap bitmap = new(standardPictureWidth, standardPictureHeight);
            Graphics graphics = Graphics.FromImage(bitmap);

            // Kept when the gradient type is outside 0..3 or the error-current type is outside
            // 0..4.
            string filename = "PgXX_Current_Grid.png";
            // Point is a struct, so all four elements start at (0,0). If no branch replaces this
            // array, the trace collapses to the canvas origin. That happens when instData is null,
            // or when the gradient type lies outside 0..3.
            Point[] pointArray = new Point[4];

            // The null-conditional chain makes the whole expression null when instData is null, so
            // the ?? default applies. A currentType of -1 matches no case below.
            int currentType = instData?.GetVariable("MainCurrentOutput_Configuration_ErrorCurrentType").ValueInt ?? -1;
            // The 0 default never reaches the drawing logic, because the whole trace block below
            // also requires instData.
            int loopCurrentMode = instData?.GetVariable("LoopCurrentMode").ValueInt ?? 0;
            int gradientType = instData?.GetVariable("MainCurrentOutput_Configuration_GradientType").ValueInt ?? -1;
            // All three selectors are re-read together so the two channels are never mixed.
            if (instData != null && currentOutput == "2")
            {
                currentType = instData.GetVariable("AnalogChannel2_CurrentOutputData_ErrorCurrentType").ValueInt;
                // Channel 2 has its own loop-current mode variable. One channel can therefore show
                // a characteristic while the other shows a flat line.
                loopCurrentMode = instData.GetVariable("AnalogChannel2_LoopCurrentMode").ValueInt;
                gradientType = instData.GetVariable("AnalogChannel2_CurrentOutputData_GradientType").ValueInt;
            }
            // Gradient types 0 and 1 take the standard grids. Types 2 and 3 take the wider "Grid2"
            // images that fit the V traces.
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
                        // Shares the image of type 2.
                        case 4:
                            filename = "PgXX_Current_22.png";
                            break;
                    }
                    break;
                case 2:
                case 3:
                    // An error-current type outside 0..4 leaves the fallback, which is a standard
                    // grid and not a Grid2 image. In that case a V or full-width trace is drawn
                    // over the narrower layout. Example: gradient 3 with error type 1 yields
                    // PgXX_Current_Grid2_205.png.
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

            // Pixel positions, with y growing downward: yHigh (148) is below yLow (50). yHigh2 is
            // 2 px above yHigh and yLow2 is 3 px above yLow, marking a nonzero min or max.
            int x1a = 90;
            int x1b = 103;
            int x1c = 102;
            // Knee x positions for the left end of the ramps. x1b (103) follows a rising start at
            // yHigh. x1d (106) follows a rising start at yHigh2 or a falling start at yLow. x1c
            // (102) follows a falling start at yLow2.
            int x1d = 106;
            // Right-end knees. x2a (288) is used for rising ramps ending at yLow and falling ramps
            // ending at yHigh2. x2b (292) is used for rising ramps ending at yLow2 and for the
            // flat line. x2c (291) is used for falling ramps ending at yHigh. x2d (306) is the
            // last point of every ramp trace.
            int x2a = 288;
            int x2b = 292;
            int x2c = 291;
            int x2d = 306;
            int yHigh = 148;
            int yHigh2 = 146;
            int yLow = 50;
            int yLow2 = 47;
            // x0 (28) and x5 (422) are the outer ends of every V trace and of the two-point flat
            // line.
            int x0 = 28;
            int x1e = 41;
            // Assigned only in the loop-current branch, which is the only place it is read.
            int x1f;
            // V knees come in pairs, either 44/405 or 41/408. In case 2 the max setting picks the
            // pair: zero gives 44/405. In case 3 the min setting picks it: zero gives 41/408.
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
                // Any nonzero mode, not only 1, selects the shaped characteristic. Zero falls
                // through to the constant line.
                if (loopCurrentMode != 0)
                {
                    // The main-output limits are read first and replaced for channel 2, so the
                    // main variables are fetched on both channels. Only zero versus nonzero
                    // matters later.
                    int fixCurrent = instData.GetVariable("MainCurrentOutput_Configuration_MinCurrent").ValueInt;
                    int fixCurrent2 = instData.GetVariable("MainCurrentOutput_Configuration_MaxCurrent").ValueInt;
                    // x1f must be definitely assigned before the case 2 branches read it. Those
                    // reads all sit inside this block, and the value equals x1e.
                    x1f = 41;
                    if (currentOutput == "2")
                    {
                        fixCurrent = instData.GetVariable("AnalogChannel2_CurrentOutputData_MinCurrent").ValueInt;
                        fixCurrent2 = instData.GetVariable("AnalogChannel2_CurrentOutputData_MaxCurrent").ValueInt;
                        // This is the same variable read for channel 2 at the top, so the trace
                        // shape and the grid image always follow one gradient type.
                        gradientTypeMain = instData.GetVariable("AnalogChannel2_CurrentOutputData_GradientType").ValueInt;
                    }
                    // 0 is a rising ramp, 1 a falling ramp, and 2 and 3 are V shapes with the apex
                    // at x3 = 224. Each branch's break leaves the whole switch.
                    switch (gradientTypeMain)
                    {
                        // Rising ramp. The min setting picks the start row: yHigh with knee 103,
                        // or yHigh2 with knee 106. The max setting picks the end row: yLow with
                        // knee 288, or yLow2 with knee 292.
                        case 0:
                            if (fixCurrent == 0)
                            {
                                if (fixCurrent2 == 0)
                                {
                                    // Example with min 0 and max 0: (90,148) (103,148) (288,50)
                                    // (306,50). That is flat along the bottom row, a climb to the
                                    // top row, then flat again.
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
                                // Example with min nonzero and max 0: (90,146) (106,146) (288,50)
                                // (306,50). The lead-in sits 2 px higher and the knee moves 3 px
                                // right.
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
                                // Both limits nonzero: both end levels use the offset rows 146 and
                                // 47, with knees at 106 and 292.
                                Point[] pointArray5 = new Point[4];
                                pointArray5[0] = new Point(x1a, yHigh2);
                                pointArray5[1] = new Point(x1d, yHigh2);
                                pointArray5[2] = new Point(x2b, yLow2);
                                pointArray5[3] = new Point(x2d, yLow2);
                                pointArray = pointArray5;
                                break;
                            }
                        // Falling ramp, mirrored. The max setting picks the start row: yLow with
                        // knee 106, or yLow2 with knee 102. The min setting picks the end row:
                        // yHigh from 291, or yHigh2 from 288.
                        case 1:
                            if (fixCurrent2 == 0)
                            {
                                if (fixCurrent == 0)
                                {
                                    // Example with both limits zero: (90,50) (106,50) (291,148)
                                    // (306,148). This runs from the top row down to the bottom
                                    // row.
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
                                // Example with max nonzero and min 0: (90,47) (102,47) (291,148)
                                // (306,148).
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
                        // V dipping to the high row. A nonzero max lifts the ends to yLow2 and
                        // moves the knees to 41 and 408.
                        case 2:
                            if (fixCurrent2 == 0)
                            {
                                if (fixCurrent == 0)
                                {
                                    // Example with both zero: (28,50) (44,50) (224,148) (405,50)
                                    // (422,50). The ends run along the top row and the dip reaches
                                    // the bottom row at the centre.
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
                                    // A nonzero min only raises the apex to row 146. The ends and
                                    // knees keep the max-zero layout.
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
                                // Here x1f (41) and x4b (408) replace the 44/405 knees, because
                                // the max setting is nonzero.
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
                        // Inverted V. A nonzero min moves the ends to yHigh2, and a nonzero max
                        // moves the apex to yLow2.
                        case 3:
                            if (fixCurrent2 == 0)
                            {
                                if (fixCurrent == 0)
                                {
                                    // Example with both zero: (28,148) (41,148) (224,50) (408,148)
                                    // (422,148). ax4 gives the same x as x4b.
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
                                    // A nonzero min moves the ends to row 146 and switches the
                                    // knees to 44/405. The apex stays at row 50 while max is zero.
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
                                // A nonzero max with min 0 lifts only the apex, to row 47. The
                                // ends and the 41/408 knees match the all-zero layout.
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
                                // Both nonzero: the ends are at row 146 with knees 44/405, and the
                                // apex is at row 47.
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
                    // No loop current: a constant line at yHigh2, either across the ramp range or
                    // across the full V width.
                    switch (gradientTypeMain)
                    {
                        // Example for types 0 and 1: (90,146) (106,146) (292,146) (306,146), a
                        // horizontal line across the ramp range. A gradient type outside 0..3
                        // matches neither case and keeps the default array.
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
                            // The V layouts draw a single segment from (28,146) to (422,146)
                            // across the wider Grid2 width.
                            Point[] pointArray19 = new Point[2];
                            pointArray19[0] = new Point(x0, yHigh2);
                            pointArray19[1] = new Point(x5, yHigh2);
                            pointArray = pointArray19;
                            break;
                    }
                }
            }
            // Recorded before loading so the base class knows which image is shown.
            pictureFilename = filename;
            // The relative path is built with a backslash separator under pictPath.
            Image image = LoadPictureFile(pictPath, "pages\\" + filename);
            // Stretched to the standard size so the fixed coordinates align with the grid.
            graphics.DrawImage(image, 0, 0, standardPictureWidth, standardPictureHeight);
            // The 2 px red pen keeps the trace visible over every grid variant.
            Pen pen = new(Color.Red, 2f);
            // GDI+ DrawLines needs at least two points. Every array assigned here holds two, four
            // or five.
            graphics.DrawLines(pen, pointArray);
            // The caller receives the composed bitmap: the stretched grid with the trace drawn on
            // top.
            return bitmap;
        }
    }

    /// <summary>
    /// Channel-2 variant. Only the selector differs.
    /// </summary>
    public class PictureGeneratorStromAusgang2Fmcw : PictureGeneratorStromFmcw
    {
        public PictureGeneratorStromAusgang2Fmcw() : base()
        {
            // The base constructor has already run and set "1", so this assignment wins. Every
            // later getPicture call on this instance reads the AnalogChannel2 variables.
            this.currentOutput = "2";
        }
    }
}
