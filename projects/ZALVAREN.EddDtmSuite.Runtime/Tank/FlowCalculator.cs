/*
 * Computes flow from a power law, flow = k × h^exp, and builds a 32-point linearization table that
 * maps percent of height to percent of the flow at full height. The table comes back through two
 * out arrays, and a result code says whether the inputs could be used.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
    public class FlowCalculator
    {
        public enum CalculationResult
        {
            Ok,
            SupresionHeightTooLow,
            SupresionHeightTooHigh,
            SpanTooSmall,
            H100TooSmall,
            KTooSmall,
            ExpTooSmall
        }

        double k;
        double exp;

        public FlowCalculator(double k, double exp)
        {
            this.k = k;
            this.exp = exp;
        }

        public double FlowValue(double h)
        {
            double flow = 0;
            flow = k * Math.Pow(h, exp);
            return flow;
        }

        public CalculationResult CalcLinTable(double height100, double supresionHeight, out double[] heightPercent, out double[] linPercent) 
        {
            // Both arrays are allocated before any check, so callers get zero-filled arrays of
            // length 32 even when an error code is returned.
            heightPercent = new double[32];
            linPercent = new double[32];

            if (supresionHeight < 0)
                return CalculationResult.SupresionHeightTooLow;
            if (height100 <= 0)
                return CalculationResult.H100TooSmall;
            if (k <= 0)
                return CalculationResult.KTooSmall;
            if (exp <= 0)
                return CalculationResult.ExpTooSmall;
            // A ratio at or above 0.999 leaves almost no span above the suppression height;
            // smaller ratios can still round the span away, which the duplicate check below
            // catches.
            if (supresionHeight / height100 >= 0.999)
                return CalculationResult.SupresionHeightTooHigh;

            heightPercent[0] = 0;
            linPercent[0] = 0;
            // Example: height100 = 1 and supresionHeight = 0.1 give startLevel 10 and span 90 / 29
            // ≈ 3.103, so points 2..31 run from 10 to 100 and point 1 sits at 9.99 with 0 flow.
            double startLevel = supresionHeight / height100 * 100;
            double span = (100 - startLevel) / (linPercent.Length - 3);
            double max = FlowValue(height100);

            int start = 2;
            // A start that rounds to 0.01 or less is treated as zero, so there is no extra
            // zero-flow point and all 32 points are spread evenly from 0.
            if (Math.Round(startLevel, 2) <= 0.01)
            {
                startLevel = 0;
                // Points 0..31 cover 0..100 in 31 steps.
                span = 100.0 / (linPercent.Length - 1);
                start = 0;
            }
            else
            {
                heightPercent[1] = Math.Round(startLevel, 2) - 0.01;
                linPercent[1] = 0;
            }

            for (int i = start; i < linPercent.Length; i++)
            {
                heightPercent[i] = Math.Round(startLevel + (i-start) * span, 2);
                double heightValue = heightPercent[i] / 100 * height100;
                double flow = FlowValue(heightValue);
                // Flow is taken relative to the flow at height100, so k cancels and only exp
                // shapes the curve.
                double flowPercent = flow / max * 100;
                linPercent[i] = Math.Round(flowPercent, 2);
            }

            // Heights are rounded to two decimals, so a narrow span collapses: a start of 99.8
            // with steps of about 0.0069 gives 99.8, 99.81, 99.81, and the table is rejected.
            for (int i = 0; i < heightPercent.Length - 1; i++)
                if (heightPercent[i] == heightPercent[i + 1])
                    return CalculationResult.SpanTooSmall;

            return CalculationResult.Ok;
        }
    }
}
