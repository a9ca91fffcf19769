namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Vertical value axis with ticks stepped 1, 2 or 5 times a power of ten.
    /// </summary>
    public class TrendYAxis : TrendAxis
    {
        public TrendYAxis()
        {
            this.orientation = 1;
        }

        public override void Initialize(double min, double max, Rectangle graphArea, double zoomfactor)
        {
            this.Min = min;
            this.Max = max;
            this.graphArea = graphArea;
            string zeroFormatString = "0";
            // A flat or reversed range is widened to 0.001 so the log and division below have a
            // positive span. Only the local min changes; this.Min keeps the value passed in.
            if ((zoomfactor == 1.0) && ((max - 0.001) < min))
            {
                min = max - 0.001;
            }
            // Aims for about ten ticks. Example: range 0..37 gives 3.7, which rounds up to a step
            // of 5.
            double c = Math.Round(((double)((max - min) / 10.0)) / zoomfactor, 6);
            double num7 = Math.Log10(c);
            double num2 = Math.Floor(num7);
            int num3 = (int)num2;
            double num4 = Math.Pow(10.0, num7 - num3);
            // Steps below 0.001 are clamped to 0.001, which also limits the label format to three
            // decimals.
            if (num3 <= -4)
            {
                num3 = -3;
                num4 = 1.0;
            }
            if (num4 <= 1.0)
            {
                c = Math.Pow(10.0, num3);
            }
            else if (num4 <= 2.0)
            {
                c = Math.Pow(10.0, num3) * 2.0;
            }
            else if (num4 <= 5.0)
            {
                c = Math.Pow(10.0, num3) * 5.0;
            }
            else
            {
                c = Math.Pow(10.0, num3) * 10.0;
            }
            // Label decimals follow the step's exponent; steps of a million or more use exponent
            // notation.
            if (num3 <= 0)
            {
                zeroFormatString = "0." + new string('0', -num3);
            }
            else if (num3 >= 6)
            {
                zeroFormatString = "0e0";
            }
            else
            {
                zeroFormatString = "0";
            }
            // num is the distance from min up to the first multiple of the step, so ticks land on
            // round values.
            double num5 = min / c;
            double num6 = (num5 - ((int)num5)) * c;
            double num = 0.0;
            if (num5 > 0.0)
            {
                num = c - num6;
            }
            else
            {
                num = -num6;
            }
            if (num == c)
            {
                num = 0.0;
            }
            this.pixelPerUnit = ((double)graphArea.Height) / (max - min);
            this.steps.Clear();
            int num8 = 0;
            // Doubles the step, at most about eleven times, until ticks are at least 10 px apart.
            while ((this.PixelPos(c) - this.PixelPos(0.0)) < 10)
            {
                c *= 2.0;
                if (num8++ >= 10)
                {
                    break;
                }
            }
            for (double i = min + num; i <= max; i += c)
            {
                TrendAxisStep step = new TrendAxisStep();
                this.steps.Add(step);
                step.val = i;
                step.text = i.ToString(zeroFormatString);
                step.pos = this.PixelPos(i);
            }
        }
    }
}
