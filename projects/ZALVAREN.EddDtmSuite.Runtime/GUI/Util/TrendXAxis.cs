/*
 * Horizontal time axis whose Min and Max are OLE Automation dates. Initialize widens ranges
 * shorter than ten seconds, scaled by the zoom factor. It chooses a tick spacing and a label
 * format from the zoomed span, and aligns the first tick to a whole multiple of the spacing within
 * the day. It then labels only every labelEvery-th tick, so labels of the measured width fit
 * between their ticks.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System;
    using System.Drawing;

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
            DateTime start = DateTime.FromOADate(min);
            DateTime end = DateTime.FromOADate(max);
            TimeSpan range = end - start;
            // One second is added, so an empty range still counts as one second. If the range is
            // then below 10 seconds times zoomfactor, the start moves back so the span has exactly
            // that length. For example, at zoom 1 a 3-second view becomes the 10 seconds ending at
            // max.
            range = range.Add(new TimeSpan(0, 0, 1));
            if (range < new TimeSpan(0, 0, (int)(10.0 * zoomfactor)))
            {
                start = end.AddSeconds(-10.0 * zoomfactor);
                this.Min = start.ToOADate();
                range = end - start;
            }
            // The zoomed span only chooses the spacing and the format; Min, Max and pixelPerUnit
            // still use the unzoomed dates.
            if (zoomfactor != 1.0)
            {
                double totalSeconds = range.TotalSeconds / zoomfactor;
                range = TimeSpan.FromSeconds(totalSeconds);
            }
            // Each test below overrides the one before it, so the last test that passes decides.
            // For example, a 90-minute span passes every test down to TotalMinutes < 100, and so
            // gets 5-minute ticks with the format "t".
            string format = "d";
            TimeSpan tickSpacing = new TimeSpan(1, 0, 0, 0);
            if (range.TotalDays < 10.0)
            {
                tickSpacing = new TimeSpan(0, 12, 0, 0);
                format = "g";
            }
            if (range.TotalDays < 5.0)
            {
                tickSpacing = new TimeSpan(0, 6, 0, 0);
            }
            if (range.TotalDays < 2.0)
            {
                tickSpacing = new TimeSpan(0, 3, 0, 0);
            }
            if (range.TotalHours < 20.0)
            {
                tickSpacing = new TimeSpan(0, 1, 0, 0);
            }
            if (range.TotalHours < 10.0)
            {
                tickSpacing = new TimeSpan(0, 0, 30, 0);
                format = "t";
            }
            if (range.TotalHours < 5.0)
            {
                tickSpacing = new TimeSpan(0, 0, 15, 0);
            }
            if (range.TotalMinutes < 200.0)
            {
                tickSpacing = new TimeSpan(0, 0, 10, 0);
            }
            if (range.TotalMinutes < 100.0)
            {
                tickSpacing = new TimeSpan(0, 0, 5, 0);
            }
            if (range.TotalMinutes < 20.0)
            {
                tickSpacing = new TimeSpan(0, 0, 1, 0);
            }
            if (range.TotalMinutes < 10.0)
            {
                tickSpacing = new TimeSpan(0, 0, 0, 30);
                format = "T";
            }
            if (range.TotalMinutes < 5.0)
            {
                tickSpacing = new TimeSpan(0, 0, 0, 15);
            }
            if (range.TotalSeconds < 200.0)
            {
                tickSpacing = new TimeSpan(0, 0, 0, 10);
            }
            if (range.TotalSeconds < 100.0)
            {
                tickSpacing = new TimeSpan(0, 0, 0, 5);
            }
            if (range.TotalSeconds < 20.0)
            {
                tickSpacing = new TimeSpan(0, 0, 0, 1);
            }
            // Walks back from the start time of day in whole tick spacings until it reaches zero
            // or below, so remainder ends as zero or a negative remainder. Subtracting it gives the
            // first tick at or after the start.
            TimeSpan previousRemainder = start.TimeOfDay;
            TimeSpan remainder = start.TimeOfDay;
            while (remainder > new TimeSpan(0L))
            {
                previousRemainder = remainder;
                remainder = remainder.Subtract(tickSpacing);
            }
            // For example, a start at 10:07 with 15-minute spacing ends with a remainder of -8
            // minutes, which puts the first tick at 10:15. A start that already falls on a
            // multiple ends with 0 and keeps the start.
            DateTime firstTick = start.Subtract(remainder);
            // Pixels per second over the unzoomed span plus one second.
            this.pixelPerUnit = this.graphArea.Width / (((end - start).TotalSeconds) + 1.0);
            this.steps.Clear();
            // A scratch 1x1 bitmap provides a Graphics for measuring a sample date in the chosen
            // format, which gives the label width.
            Graphics graphics = Graphics.FromImage(new Bitmap(1, 1));
            DateTime sampleDate = new DateTime(0x22b8, 8, 8, 8, 8, 8);
            string s = sampleDate.ToString(format);
            SizeF ef = graphics.MeasureString(s, this.fnt);
            float width = ef.Width + 1f;
            int labelEvery = 1;
            // labelEvery doubles until that many tick spacings are wider than one label, stopping
            // at 1024. For example, a label 60 pixels wide with 25 pixels per tick gives 4.
            while (width >= (tickSpacing.TotalSeconds * this.pixelPerUnit) * labelEvery)
            {
                labelEvery *= 2;
                if (labelEvery >= 0x400)
                {
                    break;
                }
            }
            // The tick index counts spacings from midnight, so within a day the labelled ticks
            // fall on the same times of day whatever the start. At 10:15 with 15-minute spacing
            // the index is 41, so that tick gets no label when labelEvery is 2.
            int tickIndex = (int)((firstTick.TimeOfDay.TotalSeconds / tickSpacing.TotalSeconds) + 0.5);
            // Ticks run up to and including end. Unlabelled ticks keep an empty text, which Draw
            // shows as a short tick with no label.
            for (DateTime tick = firstTick; tick <= end; tick = tick + tickSpacing)
            {
                TrendAxisStep step = new TrendAxisStep();
                this.steps.Add(step);
                step.val = tick.ToOADate();
                if ((tickIndex % labelEvery) == 0)
                {
                    step.text = tick.ToString(format);
                }
                else
                {
                    step.text = "";
                }
                step.pos = this.PixelPos(tick.ToOADate());
                tickIndex++;
            }
        }
    }
}
