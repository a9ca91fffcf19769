/*
 * Vertical value axis. Initialize takes about a tenth of the zoomed range as the tick step and
 * snaps it to 1, 2, 5 or 10 times a power of ten. It then chooses a label format with matching
 * decimals and places ticks on multiples of the step between min and max.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System;
    using System.Drawing;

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
            // At zoom 1, a range smaller than 0.001 is widened downward to 0.001 for the tick and
            // pixel maths, while the Min property keeps the original value.
            if ((zoomfactor == 1.0) && ((max - 0.001) < min))
            {
                min = max - 0.001;
            }
            // Example: min 0 and max 37 at zoom 1 give a raw step of 3.7, exponent 0 and mantissa
            // 3.7, so the step becomes 5, and the ticks fall at 0, 5, …, 35.
            double tickStep = Math.Round(((max - min) / 10.0) / zoomfactor, 6);
            double logStep = Math.Log10(tickStep);
            double exponentFloor = Math.Floor(logStep);
            int exponent = (int)exponentFloor;
            double mantissa = Math.Pow(10.0, logStep - exponent);
            // Steps of 0.0001 or less are forced to 0.001, which limits labels to three decimals.
            if (exponent <= -4)
            {
                exponent = -3;
                mantissa = 1.0;
            }
            if (mantissa <= 1.0)
            {
                tickStep = Math.Pow(10.0, exponent);
            }
            else if (mantissa <= 2.0)
            {
                tickStep = Math.Pow(10.0, exponent) * 2.0;
            }
            else if (mantissa <= 5.0)
            {
                tickStep = Math.Pow(10.0, exponent) * 5.0;
            }
            else
            {
                tickStep = Math.Pow(10.0, exponent) * 10.0;
            }
            // An exponent of 0 or below gives that many decimals, an exponent of 6 or above gives
            // exponent notation, and values in between give plain integers.
            if (exponent <= 0)
            {
                zeroFormatString = "0." + new string('0', -exponent);
            }
            else if (exponent >= 6)
            {
                zeroFormatString = "0e0";
            }
            else
            {
                zeroFormatString = "0";
            }
            // firstOffset is the distance from min up to the first multiple of the step, so ticks land on
            // round values.
            double stepsToMin = min / tickStep;
            double remainder = (stepsToMin - ((int)stepsToMin)) * tickStep;
            double firstOffset = 0.0;
            // For min 12 and step 5, stepsToMin is 2.4 and the remainder is 2, so the ticks start
            // 3 higher, at 15. For min -12 the offset is +2, which gives -10.
            if (stepsToMin > 0.0)
            {
                firstOffset = tickStep - remainder;
            }
            else
            {
                firstOffset = -remainder;
            }
            if (firstOffset == tickStep)
            {
                firstOffset = 0.0;
            }
            this.pixelPerUnit = ((double)graphArea.Height) / (max - min);
            this.steps.Clear();
            int doublings = 0;
            // The step doubles, at most eleven times, until ticks are at least 10 pixels apart.
            while ((this.PixelPos(tickStep) - this.PixelPos(0.0)) < 10)
            {
                tickStep *= 2.0;
                if (doublings++ >= 10)
                {
                    break;
                }
            }
            for (double i = min + firstOffset; i <= max; i += tickStep)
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
