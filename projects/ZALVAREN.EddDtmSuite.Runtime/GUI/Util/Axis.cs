/*
 * Computes and draws the tick marks, grid lines and labels of a chart axis. A caller first runs an
 * Initialize overload. It picks a tick spacing from the data range divided by the zoom factor,
 * halves the tick count until each tick has enough pixels, and fills steps with a value, a label
 * and a pixel offset for each tick. Draw then reads steps, orientation and graphArea to paint the
 * lines and text, so it needs Initialize to have run first. XAxis converts its spacing and labels
 * into a chosen display unit, while YAxis and YVoltAxis step directly in their own values.
 */
using System.Drawing;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Shared state and drawing for the axes; subclasses set orientation and implement the
    /// five-argument Initialize that fills steps.
    /// </summary>
    public abstract class Axis
    {
        protected double min;
        protected double max;
        protected int startPos;
        /// <summary>
        /// Ticks built by Initialize in ascending value order; Draw walks every entry.
        /// </summary>
        protected AxisStep[] steps;
        /// <summary>
        /// 1 means a vertical axis drawing horizontal grid lines; any other value takes the
        /// horizontal-axis branch in Draw.
        /// </summary>
        protected int orientation;
        protected Rectangle graphArea;
        /// <summary>
        /// Pixels per data unit, from the graphArea size divided by max - min; each tick's pos is
        /// derived from it.
        /// </summary>
        protected double pixelPerUnit;
        /// <summary>
        /// When set, a vertical axis skips its grid lines and puts its labels to the right of
        /// graphArea instead of the left.
        /// </summary>
        protected bool b2ndAxie = false;
        /// <summary>
        /// Extra label shift in pixels: added to X on vertical axes and to Y on the horizontal
        /// axis.
        /// </summary>
        protected int textOffset = 0;

        public double Min { get => min; set => min = value; }
        public double Max { get => max; set => max = value; }
        public int TextOffset { get => textOffset; set => textOffset = value; }

        /// <summary>
        /// Stores min, max and graphArea and rebuilds steps; zoomfactor divides the span before the
        /// spacing is chosen, and showUnit is the label unit, which only XAxis converts to.
        /// </summary>
        public abstract void Initialize(double min, double max, System.Drawing.Rectangle graphArea, double zoomfactor, int showUnit);

        public virtual void Initialize(double min, double max, Rectangle graphArea)
        {
            // A zoom factor of 1 chooses the spacing from the full span.
            Initialize(min, max, graphArea, 1.0);
        }

        public virtual void Initialize(double min, double max, Rectangle graphArea, double zoomfactor)
        {
            // Passes HART_Meter as the display unit.
            Initialize(min, max, graphArea, zoomfactor, HARTUnits.HART_Meter);

        }


        public void Draw(Graphics gr)
        {
            Draw(gr, true, true);
        }

        public void Draw(Graphics gr, bool bDrawGrid, bool bDrawAxiesText)
        {
            // The pens, font and brush are created on each call and disposed at the end; half the
            // height of a measured "X" centres each label vertically on its tick.
            Pen pen = new Pen(Color.LightGray);
            Font font = new Font("Arial", 8);
            Brush brush = new SolidBrush(Color.Black);
            string value = "X";
            SizeF size = gr.MeasureString(value, font);
            int halfheight = (int)(size.Height / 2);

            for (int i = 0; i < steps.Length; i++)
            {
                if (orientation == 1)
                {
                    // Vertical axis: pos counts upward from graphArea.Bottom, so it is subtracted
                    // from Y.
                    Point pt1 = new Point(graphArea.Left, graphArea.Bottom);
                    Point pt2 = new Point(graphArea.Right, graphArea.Bottom);
                    pt1.Offset(0, -steps[i].pos);
                    pt2.Offset(0, -steps[i].pos);

                    // A second axis draws labels only, never grid lines.
                    if (bDrawGrid && (!b2ndAxie))
                        gr.DrawLine(pen, pt1, pt2);

                    value = steps[i].text;
                    size = gr.MeasureString(value, font);

                    if (bDrawAxiesText)
                    {
                        if (b2ndAxie)
                        {
                            // Second-axis labels start 5 px right of the right edge.
                            gr.DrawString(value, font, brush, pt2.X + 5 + textOffset, pt1.Y - halfheight - 1);
                        }
                        else
                        {
                            // Primary labels end 5 px left of the left edge, right-aligned by
                            // subtracting the measured width.
                            gr.DrawString(value, font, brush, pt1.X - size.Width - 5 + textOffset, pt1.Y - halfheight - 1);
                        }
                    }
                }
                else
                {
                    // Horizontal axis: pos counts rightward from graphArea.Left, and each grid
                    // line spans the full height.
                    Point pt1 = new Point(graphArea.Left, graphArea.Bottom);
                    Point pt2 = new Point(graphArea.Left, graphArea.Top);
                    pt1.Offset(steps[i].pos, 0);
                    pt2.Offset(steps[i].pos, 0);

                    if (bDrawGrid)
                        gr.DrawLine(pen, pt1, pt2);

                    value = steps[i].text;
                    size = gr.MeasureString(value, font);

                    if (bDrawAxiesText)
                        gr.DrawString(value, font, brush, pt1.X - size.Width / 2, pt1.Y + 4 + textOffset);
                }
            }

            pen.Dispose();
            font.Dispose();
            brush.Dispose();
        }

        public int PixelPos(double val)
        {
            // Linear map to an X pixel across graphArea width, whatever the orientation, and not
            // clamped; e.g. min 0, max 10, Left 50, Width 200 maps 2.5 to 0.25 * 200 + 50 = 100.
            return (int)(((val - min) / (max - min)) * graphArea.Width) + graphArea.Left;
        }

        public bool Is2ndAxie
        {
            get => b2ndAxie;
            set => b2ndAxie = value;
        }
    }

    public class XAxis : Axis
    {
        public XAxis()
        {
            orientation = 0;
        }



        public override void Initialize(double min, double max, Rectangle graphArea, double zoomfactor, int showUnit)
        {

            this.graphArea = graphArea;
            this.min = min;
            this.max = max;

            if (zoomfactor <= 0.0001)
                zoomfactor = 1.0;

            // The spacing is chosen from (max - min) / zoomfactor converted from meters to
            // showUnit, so a zoom factor of 2 halves the span and gives finer ticks.
            double range = UnitConversionTable.ConvertUnit((max - min) / zoomfactor, HARTUnits.HART_Meter, showUnit);

            // Keeps the spacing range at least 0.1. Only an empty range raises the local max, so
            // the pixel scale stays finite; this.max keeps the value passed in.
            if (range <= 0.1)
            {
                if (max <= min)
                    max = min + 0.1;
                range = 0.1;
            }

            // Each test overrides the one before, so the last threshold the range meets wins; e.g.
            // range 30 passes the tests down to <= 50 and fails <= 25, giving ticks every 5 units
            // with "0" labels.
            double disp = 1000.0;
            string formatstr = "0";

            if (range <= 5000)
                disp = 500.0;
            if (range <= 2500)
                disp = 200.0;

            if (range <= 1000)
                disp = 100.0;
            if (range <= 500)
                disp = 50.0;
            if (range <= 250)
                disp = 20.0;
            if (range <= 100)
                disp = 10.0;
            if (range <= 50)
                disp = 5.0;
            if (range <= 25)
                disp = 2.0;
            if (range <= 10)
                disp = 1.0;
            if (range <= 5)
            {
                disp = 0.5;
                formatstr = "0.0";
            }
            if (range <= 2.5)
            {
                disp = 0.2;
                formatstr = "0.0";
            }
            if (range <= 1.0)
            {
                disp = 0.1;
                formatstr = "0.0";
            }
            if (range <= 0.25)
            {
                disp = 0.02;
                formatstr = "0.00";
            }
            if (range <= 0.1)
            {
                disp = 0.01;
                formatstr = "0.00";
            }

            

            // The first tick index is min, in display units, divided by disp and rounded up, so no
            // tick lies below min.
            double dminIndex = UnitConversionTable.ConvertUnit(min / disp, HARTUnits.HART_Meter, showUnit);

            int minIndex = (int)dminIndex;
            if (minIndex < dminIndex)
                minIndex++;

            
            double dmaxIndex = UnitConversionTable.ConvertUnit(max / disp, HARTUnits.HART_Meter, showUnit);

            // The last index is truncated and then raised by one, so the count reaches every
            // multiple up to max; e.g. min 0, max 23, disp 5 gives indexes 0 to 5 and ticks at 0,
            // 5, 10, 15 and 20.
            int maxIndex = (int)dmaxIndex + 1;

            int nrTicks = maxIndex - minIndex;


            int show = 1;

            // While ticks would get less than 25 px each, the count is halved and show doubled, so
            // only every second, fourth and so on multiple is kept; e.g. width 300 with 20 ticks
            // gives 15 px, and then 10 ticks with show 2 give 30 px.
            if ((graphArea.Width > 0) && (nrTicks > 1))
            {
                while ((graphArea.Width / nrTicks) < 25)
                {
                    nrTicks /= 2;
                    show *= 2;

                    if (nrTicks == 1)
                        break;
                }
            }

            steps = new AxisStep[nrTicks];

            range = max - min;
            // The scale uses the real span in meters, not the zoomed or converted range, so pos is
            // a pixel offset from this.min.
            pixelPerUnit = graphArea.Width / range;
            

            for (int i = 0; i < nrTicks; i++)
            {
                AxisStep a = new AxisStep();
                steps[i] = a;
                // The tick value goes back from the display unit to meters for positioning, while
                // the label keeps the display-unit number.
                a.val = UnitConversionTable.ConvertUnit(((i * show) + (minIndex)) * disp, showUnit, HARTUnits.HART_Meter);
                a.text = (((i * show) + (minIndex)) * disp).ToString(formatstr);
                
                a.pos = (int)(pixelPerUnit * (a.val - this.min));
            }
        }
    }

    public class YAxis : Axis
    {
        public YAxis()
        {
            orientation = 1;
        }

        public override void Initialize(double min, double max, Rectangle graphArea, double zoomfactor, int showUnit)
        {
            this.graphArea = graphArea;
            this.min = min;
            this.max = max;


            if (zoomfactor <= 0.0001)
                zoomfactor = 1.0;

            // No unit conversion here; the spacing comes from the raw span divided by the zoom.
            double range = (max - min) / zoomfactor;

            // A tiny range is spaced as 0.1, and only an empty range raises the local max, so
            // pixelPerUnit stays finite.
            if (range <= 0.1)
            {
                if (max <= min)
                    max = min + 0.1;
                range = 0.1;
            }

            // e.g. range 40 passes <= 150 and <= 70 but fails <= 30, so the ticks are 5 apart.
            double disp = 20.0;
            string formatstr = "0";

            if (range <= 150)
                disp = 10.0;
            if (range <= 70)
                disp = 5.0;
            if (range <= 30)
                disp = 2.0;
            if (range <= 10)
                disp = 1.0;
            if (range <= 5)
            {
                disp = 0.5;
                formatstr = "0.0";
            }
            if (range <= 2)
            {
                disp = 0.2;
                formatstr = "0.0";
            }
            if (range <= 1.0)
            {
                disp = 0.1;
                formatstr = "0.0";
            }

            // Rounds min / disp up by checking the product against min; e.g. min -3.2 with disp 2
            // truncates to -1, and -2 is not below -3.2, so the first tick is -2.
            int minIndex = (int)(min / disp);
            if (minIndex * disp < min)
                minIndex++;
            int maxIndex = (int)(max / disp) + 1;

            int nrTicks = maxIndex - minIndex;


            int show = 1;

            // Same halving as XAxis, but with at least 15 px of height per tick.
            if ((graphArea.Height > 0) && (nrTicks > 1))
            {
                while ((graphArea.Height / nrTicks) < 15)
                {
                    nrTicks /= 2;
                    show *= 2;

                    if (nrTicks == 1)
                        break;
                }
            }

            steps = new AxisStep[nrTicks];

            range = max - min;
            pixelPerUnit = graphArea.Height / range;

            for (int i = 0; i < nrTicks; i++)
            {
                AxisStep a = new AxisStep();
                steps[i] = a;
                // Values are in the axis unit directly; pos counts up from the bottom because Draw
                // subtracts it.
                a.val = ((i * show) + (minIndex)) * disp;
                a.text = a.val.ToString(formatstr);
                a.pos = (int)(pixelPerUnit * (a.val - this.min));
            }
        }
    }

    public class YVoltAxis : Axis
    {
        public YVoltAxis()
        {
            orientation = 1;
        }


        public override void Initialize(double min, double max, Rectangle graphArea, double zoomfactor, int showUnit)
        {
            this.graphArea = graphArea;
            this.min = min;
            this.max = max;

            double range = (max - min) / zoomfactor;

            if (zoomfactor <= 0.0001)
                zoomfactor = 1.0;

            // A tiny range is floored at 0.01 divided by the zoom factor, which selects the 0.001
            // spacing for any zoom of at least 1.
            if (range <= 0.01)
            {
                if (max <= min)
                    max = min + 0.01;
                range = 0.01 / zoomfactor;
            }
                

            // A finer ladder than YAxis, down to 0.001 with three decimals; e.g. range 0.3 passes
            // <= 0.5 and fails <= 0.2, giving 0.05 and "0.00".
            double disp = 20.0;
            string formatstr = "0";

            if (range <= 100)
                disp = 10.0;
            if (range <= 50)
                disp = 5.0;
            if (range <= 20)
                disp = 2.0;
            if (range <= 10)
                disp = 1.0;
            if (range <= 5)
            {
                disp = 0.5;
                formatstr = "0.0";
            }
            if (range <= 2)
            {
                disp = 0.2;
                formatstr = "0.0";
            }
            if (range <= 1.0)
            {
                disp = 0.1;
                formatstr = "0.0";
            }
            if (range <= 0.5)
            {
                disp = 0.05;
                formatstr = "0.00";
            }
            if (range <= 0.2)
            {
                disp = 0.02;
                formatstr = "0.00";
            }
            if (range <= 0.1)
            {
                disp = 0.01;
                formatstr = "0.00";
            }
            if (range <= 0.05)
            {
                disp = 0.005;
                formatstr = "0.000";
            }
            if (range <= 0.02)
            {
                disp = 0.002;
                formatstr = "0.000";
            }
            if (range <= 0.01)
            {
                disp = 0.001;
                formatstr = "0.000";
            }

            // Same round-up and round-down index logic as YAxis.
            int minIndex = (int)(min / disp);
            if (minIndex * disp < min)
                minIndex++;
            int maxIndex = (int)(max / disp) + 1;

            int nrTicks = maxIndex - minIndex;


            int show = 1;

            // Same 15 px halving as YAxis.
            if ((graphArea.Height > 0) && (nrTicks > 1))
            {
                while ((graphArea.Height / nrTicks) < 15)
                {
                    nrTicks /= 2;
                    show *= 2;

                    if (nrTicks == 1)
                        break;
                }
            }

            steps = new AxisStep[nrTicks];

            range = max - min;
            pixelPerUnit = graphArea.Height / range;

            for (int i = 0; i < nrTicks; i++)
            {
                AxisStep a = new AxisStep();
                steps[i] = a;
                a.val = ((i * show) + (minIndex)) * disp;
                a.text = a.val.ToString(formatstr);
                a.pos = (int)(pixelPerUnit * (a.val - this.min));
            }
        }
    }

    /// <summary>
    /// One tick: its label, its value in the unit of Min and Max, and its pixel offset from
    /// graphArea's left or bottom edge.
    /// </summary>
    public class AxisStep
    {
        public string text;
        public double val;
        public int pos;
    }

}
