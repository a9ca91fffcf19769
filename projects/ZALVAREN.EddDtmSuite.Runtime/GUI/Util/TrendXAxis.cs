namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Horizontal time axis; min and max are OLE Automation dates in days.
    /// </summary>
    public class TrendXAxis : TrendAxis
    {
        public TrendXAxis()
        {
            this.orientation = 0;
        }

        public override void Initialize(double min, double max, Rectangle graphArea, double zoomfactor)
        {
            this.Min = min;
            this.Max = max;
            this.graphArea = graphArea;
            DateTime time = DateTime.FromOADate(min);
            DateTime time2 = DateTime.FromOADate(max);
            TimeSpan span = time2 - time;
            // One second is added so a single-sample range is never zero length.
            span = span.Add(new TimeSpan(0, 0, 1));
            // Ranges shorter than ten seconds times the zoom are widened by moving Min back, so
            // there is always something to divide into ticks.
            if (span < new TimeSpan(0, 0, (int)(10.0 * zoomfactor)))
            {
                time = (DateTime)time2.AddSeconds(-10.0 * zoomfactor);
                this.Min = time.ToOADate();
                span = (TimeSpan)(time2 - time);
            }
            if (zoomfactor != 1.0)
            {
                // Zoom shrinks the span used to choose the tick spacing, giving finer ticks when
                // zoomed in.
                double totalSeconds = span.TotalSeconds / zoomfactor;
                span = TimeSpan.FromSeconds(totalSeconds);
            }
            // The checks run from coarsest to finest and each one overrides the last, so the final
            // match is the smallest span that applies. Example: 90 minutes ends at 5-minute ticks
            // with a short time format.
            string format = "d";
            TimeSpan span2 = new TimeSpan(1, 0, 0, 0);
            if (span.TotalDays < 10.0)
            {
                span2 = new TimeSpan(0, 12, 0, 0);
                format = "g";
            }
            if (span.TotalDays < 5.0)
            {
                span2 = new TimeSpan(0, 6, 0, 0);
            }
            if (span.TotalDays < 2.0)
            {
                span2 = new TimeSpan(0, 3, 0, 0);
            }
            if (span.TotalHours < 20.0)
            {
                span2 = new TimeSpan(0, 1, 0, 0);
            }
            if (span.TotalHours < 10.0)
            {
                span2 = new TimeSpan(0, 0, 30, 0);
                format = "t";
            }
            if (span.TotalHours < 5.0)
            {
                span2 = new TimeSpan(0, 0, 15, 0);
            }
            if (span.TotalMinutes < 200.0)
            {
                span2 = new TimeSpan(0, 0, 10, 0);
            }
            if (span.TotalMinutes < 100.0)
            {
                span2 = new TimeSpan(0, 0, 5, 0);
            }
            if (span.TotalMinutes < 20.0)
            {
                span2 = new TimeSpan(0, 0, 1, 0);
            }
            if (span.TotalMinutes < 10.0)
            {
                span2 = new TimeSpan(0, 0, 0, 30);
                format = "T";
            }
            if (span.TotalMinutes < 5.0)
            {
                span2 = new TimeSpan(0, 0, 0, 15);
            }
            if (span.TotalSeconds < 200.0)
            {
                span2 = new TimeSpan(0, 0, 0, 10);
            }
            if (span.TotalSeconds < 100.0)
            {
                span2 = new TimeSpan(0, 0, 0, 5);
            }
            if (span.TotalSeconds < 20.0)
            {
                span2 = new TimeSpan(0, 0, 0, 1);
            }
            // Walks back from the start time of day in whole tick spacings until it reaches zero
            // or below, so span4 ends as zero or a negative remainder. Subtracting it gives the
            // first tick at or after the start.
            TimeSpan span3 = time.TimeOfDay;
            TimeSpan span4 = time.TimeOfDay;
            while (span4 > new TimeSpan(0L))
            {
                span3 = span4;
                span4 = span4.Subtract(span2);
            }
            DateTime time3 = time.Subtract(span4);
            this.pixelPerUnit = this.graphArea.Width / (((time2 - time).TotalSeconds) + 1.0);
            this.steps.Clear();
            Graphics graphics = Graphics.FromImage(new Bitmap(1, 1));
            // A fixed sample date measures the widest label for this format; labels are then
            // spaced by doubling until one fits, capped at 1024.
            DateTime time4 = new DateTime(0x22b8, 8, 8, 8, 8, 8);
            string s = time4.ToString(format);
            SizeF ef = graphics.MeasureString(s, this.fnt);
            float width = ef.Width + 1f;
            int num = 1;
            while (width >= (span2.TotalSeconds * this.pixelPerUnit) * num)
            {
                num *= 2;
                if (num >= 0x400)
                {
                    break;
                }
            }
            // Counts ticks since midnight so labelled ticks fall on the same times however the
            // view is scrolled.
            int num2 = (int)((time3.TimeOfDay.TotalSeconds / span2.TotalSeconds) + 0.5);
            for (DateTime time5 = time3; time5 <= time2; time5 = (DateTime)(time5 + span2))
            {
                TrendAxisStep step = new TrendAxisStep();
                this.steps.Add(step);
                step.val = time5.ToOADate();
                if ((num2 % num) == 0)
                {
                    step.text = time5.ToString(format);
                }
                else
                {
                    step.text = "";
                }
                step.pos = this.PixelPos(time5.ToOADate());
                num2++;
            }
        }
    }
}
