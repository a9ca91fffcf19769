/*
 * Base class for the trend chart axes. A subclass's Initialize sets the value range and graph
 * rectangle and fills steps with tick positions and labels. Draw then paints the axis line, the
 * ticks, the grid lines and the labels from those steps. PixelPos and PixelValue convert linearly
 * between a value and a pixel offset, measured from the bottom edge on a vertical axis or from the
 * left edge on a horizontal one. Initialize must run before Draw or PixelPos can give useful
 * results, because graphArea starts empty and steps starts with no entries.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System.Collections;
    using System.Drawing;

    public abstract class TrendAxis
    {
        /// <summary>
        /// When set, a vertical axis is drawn on the right edge with its labels to the right,
        /// instead of on the left edge.
        /// </summary>
        protected bool b2ndTrendAxie = false;
        protected Color axieColor = Color.Black;
        /// <summary>
        /// Label texts for the relay axis; TrendRelaisAxis copies them into its steps, so a change
        /// takes effect at its next Initialize.
        /// </summary>
        public static string sOffText = "OFF";
        public static string sOnText = "ON";
        protected Rectangle graphArea;
        protected Font fnt = new Font(FontFamily.GenericSansSerif, 8f);
        protected double max;
        protected double min;
        /// <summary>
        /// 1 selects the vertical code paths in Draw, PixelPos and PixelValue; any other value is
        /// treated as horizontal.
        /// </summary>
        protected int orientation;
        /// <summary>
        /// Pixels per axis unit, computed by each subclass's Initialize; TrendXAxis counts its unit
        /// in seconds and TrendYAxis in value units.
        /// </summary>
        protected double pixelPerUnit;
        protected int startPos = 0;
        /// <summary>
        /// TrendAxisStep entries built by Initialize in ascending value order, each with its pixel
        /// offset and label text.
        /// </summary>
        protected ArrayList steps = new ArrayList();

        public abstract void Initialize(double min, double max, Rectangle graphArea, double zoomfactor);

        public double Min
        {
            get
            {
                return this.min;
            }
            set
            {
                this.min = value;
            }
        }

        public double Max
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = value;
            }
        }

        /// <summary>
        /// Initializes with a zoom factor of 1.
        /// </summary>
        public virtual void Initialize(double min, double max, Rectangle graphArea)
        {
            this.Initialize(min, max, graphArea, 1.0);
        }

        public void Draw(Graphics gr)
        {
            this.Draw(gr, true, true);
        }

        /// <summary>
        /// Draws in two phases. First, when bDrawGrid is set, it draws the main axis line along the
        /// left, right or bottom edge. Then, for each step, it draws a tick and its label, and on a
        /// horizontal axis also a full-height light grid line. The pens and the brush are rebuilt
        /// from axieColor on every call.
        /// </summary>
        public void Draw(Graphics gr, bool bDrawGrid, bool bDrawTrendAxiesText)
        {
            Pen gridPen = new Pen(Color.LightGray);
            Pen axisPen = new Pen(this.axieColor);
            Brush brush = new SolidBrush(this.axieColor);
            string s = "X";
            SizeF textSize = gr.MeasureString(s, this.fnt);
            // Half the height of one measured character, used to centre vertical-axis labels on
            // their tick.
            int halfTextHeight = (int)(textSize.Height / 2f);
            float lastLabelRight = -1111f;
            if (bDrawGrid)
            {
                // Bottom - 1 and Right - 1 are used because a Rectangle's Bottom and Right lie one
                // pixel outside the area.
                Point bottomLeft = new Point(this.graphArea.Left, this.graphArea.Bottom - 1);
                Point topRight = new Point(this.graphArea.Right - 1, this.graphArea.Top);
                if (this.orientation == 1)
                {
                    if (this.b2ndTrendAxie)
                    {
                        gr.DrawLine(axisPen, topRight.X, topRight.Y, topRight.X, bottomLeft.Y);
                    }
                    else
                    {
                        gr.DrawLine(axisPen, bottomLeft.X, topRight.Y, bottomLeft.X, bottomLeft.Y);
                    }
                }
                else
                {
                    gr.DrawLine(axisPen, bottomLeft.X, bottomLeft.Y, topRight.X, bottomLeft.Y);
                }
            }
            for (int i = 0; i < this.steps.Count; i++)
            {
                if (this.orientation == 1)
                {
                    // Ticks move up from the bottom edge by pos, because PixelPos measures from
                    // the bottom. For example, pos 50 on an area whose Bottom is 300 puts the tick
                    // at y = 249.
                    Point location = new Point(this.graphArea.Left, this.graphArea.Bottom - 1);
                    Point rightEnd = new Point(this.graphArea.Right - 1, this.graphArea.Bottom - 1);
                    location.Offset(0, -((TrendAxisStep)this.steps[i]).pos);
                    rightEnd.Offset(0, -((TrendAxisStep)this.steps[i]).pos);
                    if (bDrawGrid)
                    {
                        if (this.b2ndTrendAxie)
                        {
                            gr.DrawLine(axisPen, rightEnd.X - 2, rightEnd.Y, rightEnd.X + 2, rightEnd.Y);
                        }
                        else
                        {
                            gr.DrawLine(axisPen, location.X - 2, location.Y, location.X + 2, location.Y);
                        }
                    }
                    s = ((TrendAxisStep)this.steps[i]).text;
                    textSize = gr.MeasureString(s, this.fnt);
                    if (bDrawTrendAxiesText)
                    {
                        if (this.b2ndTrendAxie)
                        {
                            gr.DrawString(s, this.fnt, brush, (float)(rightEnd.X + 5), (float)((location.Y - halfTextHeight) - 1));
                        }
                        else
                        {
                            // Left-axis labels are right-aligned 5 pixels to the left of the tick
                            // by subtracting the measured text width.
                            gr.DrawString(s, this.fnt, brush, ((location.X - textSize.Width) - 5f), (float)((location.Y - halfTextHeight) - 1));
                        }
                    }
                }
                else
                {
                    // On a horizontal axis, pos moves the tick right from the left edge.
                    Point tickBottom = new Point(this.graphArea.Left, this.graphArea.Bottom - 1);
                    Point tickTop = new Point(this.graphArea.Left, this.graphArea.Top);
                    tickBottom.Offset(((TrendAxisStep)this.steps[i]).pos, 0);
                    tickTop.Offset(((TrendAxisStep)this.steps[i]).pos, 0);
                    s = ((TrendAxisStep)this.steps[i]).text;
                    if (bDrawGrid)
                    {
                        gr.DrawLine(gridPen, tickBottom, tickTop);
                        // Labelled steps get a longer tick, 4 pixels either side, than unlabelled
                        // steps, which get 2 pixels. TrendXAxis produces the unlabelled steps when
                        // it thins out its labels.
                        if (s != "")
                        {
                            gr.DrawLine(axisPen, tickBottom.X, tickBottom.Y - 4, tickBottom.X, tickBottom.Y + 4);
                        }
                        else
                        {
                            gr.DrawLine(axisPen, tickBottom.X, tickBottom.Y - 2, tickBottom.X, tickBottom.Y + 2);
                        }
                    }
                    textSize = gr.MeasureString(s, this.fnt);
                    if (bDrawTrendAxiesText && (s != ""))
                    {
                        // The label is centred under its tick and placed 4 pixels below the bottom
                        // edge.
                        gr.DrawString(s, this.fnt, brush, tickBottom.X - (textSize.Width / 2f), (float)(tickBottom.Y + 4));
                        lastLabelRight = tickBottom.X + (textSize.Width / 2f);
                    }
                }
            }
        }

        /// <summary>
        /// Maps val linearly so that Min gives 0 and Max gives the area size minus one. For Min 0,
        /// Max 100 and a height of 201, val 25 gives (25/100)*200 = 50. It returns 0 when Min
        /// equals Max or the area is 1 pixel or less. Values outside the range are not clamped, and
        /// the cast truncates toward zero.
        /// </summary>
        public virtual int PixelPos(double val)
        {
            int pos = 0;
            if ((this.Max - this.Min) != 0.0)
            {
                if (this.orientation == 1)
                {
                    if (this.graphArea.Height > 1)
                    {
                        pos = (int)(((val - this.Min) / (this.Max - this.Min)) * (this.graphArea.Height - 1));
                    }
                }
                else if (this.graphArea.Width > 1)
                {
                    pos = (int)(((val - this.Min) / (this.Max - this.Min)) * (this.graphArea.Width - 1));
                }
            }
            return pos;
        }

        /// <summary>
        /// Inverse of PixelPos, without truncation. For the same 0 to 100 range and a height of
        /// 201, pos 50 gives 50*100/200 + 0 = 25. It returns 0 when Min equals Max.
        /// </summary>
        public virtual double PixelValue(int pos)
        {
            double value = 0.0;
            if ((this.Max - this.Min) != 0.0)
            {
                if (this.orientation == 1)
                {
                    value = ((pos * (this.Max - this.Min)) / ((double)(this.graphArea.Height - 1))) + this.Min;
                }
                else
                {
                    value = ((pos * (this.Max - this.Min)) / ((double)(this.graphArea.Width - 1))) + this.Min;
                }
            }
            return value;
        }

        public bool Is2ndTrendAxie
        {
            get
            {
                return this.b2ndTrendAxie;
            }
            set
            {
                this.b2ndTrendAxie = value;
            }
        }

        public Color AxieColor
        {
            get
            {
                return this.axieColor;
            }
            set
            {
                this.axieColor = value;
            }
        }

        /// <summary>
        /// The axis range divided by the graph area's height, whatever the orientation. TrendCurve
        /// reads this from the x axis to size its sample-gap thresholds.
        /// </summary>
        public double PixelStep
        {
            get
            {
                return ((this.Max - this.Min) / ((double)this.graphArea.Height));
            }
        }
    }
}
