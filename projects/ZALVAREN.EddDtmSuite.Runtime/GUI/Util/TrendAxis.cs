namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System.Collections;
    using System.Drawing;

    /// <summary>
    /// Base for the time, value and on/off axes: maps values to pixel offsets within graphArea and
    /// draws ticks, grid lines and labels from the precomputed steps list.
    /// </summary>
    public abstract class TrendAxis
    {
        protected bool b2ndTrendAxie = false;
        protected Color axieColor = Color.Black;
        public static string sOffText = "OFF";
        public static string sOnText = "ON";
        protected Rectangle graphArea;
        protected Font fnt = new Font(FontFamily.GenericSansSerif, 8f);
        protected double max;
        protected double min;
        protected int orientation;
        protected double pixelPerUnit;
        protected int startPos = 0;
        protected ArrayList steps = new ArrayList();

        /// <summary>
        /// Fills min, max, graphArea and the steps list; must run before Draw or PixelPos give
        /// useful results.
        /// </summary>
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

        public virtual void Initialize(double min, double max, Rectangle graphArea)
        {
            this.Initialize(min, max, graphArea, 1.0);
        }

        public void Draw(Graphics gr)
        {
            this.Draw(gr, true, true);
        }

        /// <summary>
        /// Orientation 1 is vertical, anything else horizontal. A second vertical axis draws on the
        /// right edge of the graph area, otherwise on the left.
        /// </summary>
        public void Draw(Graphics gr, bool bDrawGrid, bool bDrawTrendAxiesText)
        {
            Pen pen = new Pen(Color.LightGray);
            Pen pen2 = new Pen(this.axieColor);
            Brush brush = new SolidBrush(this.axieColor);
            string s = "X";
            SizeF ef = gr.MeasureString(s, this.fnt);
            // Half the text height, used to centre vertical-axis labels on their tick.
            int num = (int)(ef.Height / 2f);
            float num2 = -1111f;
            if (bDrawGrid)
            {
                // Bottom is exclusive in a Rectangle, so Bottom - 1 and Right - 1 are the last
                // drawable pixels.
                Point point = new Point(this.graphArea.Left, this.graphArea.Bottom - 1);
                Point point2 = new Point(this.graphArea.Right - 1, this.graphArea.Top);
                if (this.orientation == 1)
                {
                    if (this.b2ndTrendAxie)
                    {
                        gr.DrawLine(pen2, point2.X, point2.Y, point2.X, point.Y);
                    }
                    else
                    {
                        gr.DrawLine(pen2, point.X, point2.Y, point.X, point.Y);
                    }
                }
                else
                {
                    gr.DrawLine(pen2, point.X, point.Y, point2.X, point.Y);
                }
            }
            for (int i = 0; i < this.steps.Count; i++)
            {
                if (this.orientation == 1)
                {
                    Point location = new Point(this.graphArea.Left, this.graphArea.Bottom - 1);
                    Point point4 = new Point(this.graphArea.Right - 1, this.graphArea.Bottom - 1);
                    // Step positions count upwards from the bottom, so they are subtracted from
                    // the screen Y.
                    location.Offset(0, -((TrendAxisStep)this.steps[i]).pos);
                    point4.Offset(0, -((TrendAxisStep)this.steps[i]).pos);
                    if (bDrawGrid)
                    {
                        if (this.b2ndTrendAxie)
                        {
                            gr.DrawLine(pen2, point4.X - 2, point4.Y, point4.X + 2, point4.Y);
                        }
                        else
                        {
                            gr.DrawLine(pen2, location.X - 2, location.Y, location.X + 2, location.Y);
                        }
                    }
                    s = ((TrendAxisStep)this.steps[i]).text;
                    ef = gr.MeasureString(s, this.fnt);
                    if (bDrawTrendAxiesText)
                    {
                        if (this.b2ndTrendAxie)
                        {
                            gr.DrawString(s, this.fnt, brush, (float)(point4.X + 5), (float)((location.Y - num) - 1));
                        }
                        else
                        {
                            gr.DrawString(s, this.fnt, brush, ((location.X - ef.Width) - 5f), (float)((location.Y - num) - 1));
                        }
                    }
                }
                else
                {
                    Point point5 = new Point(this.graphArea.Left, this.graphArea.Bottom - 1);
                    Point point6 = new Point(this.graphArea.Left, this.graphArea.Top);
                    point5.Offset(((TrendAxisStep)this.steps[i]).pos, 0);
                    point6.Offset(((TrendAxisStep)this.steps[i]).pos, 0);
                    s = ((TrendAxisStep)this.steps[i]).text;
                    if (bDrawGrid)
                    {
                        gr.DrawLine(pen, point5, point6);
                        // Labelled steps get a longer tick (8 px) than unlabelled ones (4 px), so
                        // thinned-out labels still show their ticks.
                        if (s != "")
                        {
                            gr.DrawLine(pen2, point5.X, point5.Y - 4, point5.X, point5.Y + 4);
                        }
                        else
                        {
                            gr.DrawLine(pen2, point5.X, point5.Y - 2, point5.X, point5.Y + 2);
                        }
                    }
                    ef = gr.MeasureString(s, this.fnt);
                    if (bDrawTrendAxiesText && (s != ""))
                    {
                        gr.DrawString(s, this.fnt, brush, (float)(point5.X - (ef.Width / 2f)), (float)(point5.Y + 4));
                        num2 = point5.X + (ef.Width / 2f);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the offset from the axis origin, not a screen coordinate. Returns 0 when min
        /// equals max or the area is one pixel or less, so a flat range never divides by zero.
        /// Example: min 0, max 10, height 101 gives 50 for value 5.
        /// </summary>
        public virtual int PixelPos(double val)
        {
            int num = 0;
            if ((this.Max - this.Min) != 0.0)
            {
                if (this.orientation == 1)
                {
                    if (this.graphArea.Height > 1)
                    {
                        num = (int)(((val - this.Min) / (this.Max - this.Min)) * (this.graphArea.Height - 1));
                    }
                }
                else if (this.graphArea.Width > 1)
                {
                    num = (int)(((val - this.Min) / (this.Max - this.Min)) * (this.graphArea.Width - 1));
                }
            }
            return num;
        }

        /// <summary>
        /// Inverse of PixelPos; returns 0 for an empty range. Unlike PixelPos it does not guard a
        /// height or width of 1, which makes the divisor zero.
        /// </summary>
        public virtual double PixelValue(int pos)
        {
            double num = 0.0;
            if ((this.Max - this.Min) != 0.0)
            {
                if (this.orientation == 1)
                {
                    num = ((pos * (this.Max - this.Min)) / ((double)(this.graphArea.Height - 1))) + this.Min;
                }
                else
                {
                    num = ((pos * (this.Max - this.Min)) / ((double)(this.graphArea.Width - 1))) + this.Min;
                }
            }
            return num;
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
        /// Value units per pixel, always computed from Height even on the horizontal axis.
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
