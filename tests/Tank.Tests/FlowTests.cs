/*
 * Checks the flow linearisation table that FlowCalculator builds from a power law, and the range
 * checks on its inputs. CalcLinTable returns a status and, on Ok, 32 heights with their flows, all
 * in percent. Because both flows scale by k, the percent values depend only on the exponent and
 * the suppression.
 */
using System;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Tank;

namespace Tank.Tests
{
    public class FlowTests
    {
        // Flow = k * h^exp; the table gives flow in percent of the flow at the 100 % height.
        [Fact]
        public void FlowTableFollowsThePowerLawUpToFullHeight()
        {
            // k is 2.0 and the exponent 1.5; k cancels out of the percent table.
            FlowCalculator calc = new FlowCalculator(2.0, 1.5);
            double[] h, q;
            Assert.Equal(FlowCalculator.CalculationResult.Ok, calc.CalcLinTable(0.8, 0, out h, out q));
            Assert.Equal(32, h.Length);
            Assert.Equal(100.0, h[31]);
            Assert.Equal(100.0, q[31]);
            // Row 0 is skipped; for example, at 25 % height the expected flow is 0.25^1.5 × 100 =
            // 12.5 %.
            for (int i = 1; i < 32; i++)
                Assert.Equal(Math.Round(Math.Pow(h[i] / 100, 1.5) * 100, 2), q[i], 2);
        }

        // Below the suppression height the flow stays 0; the curve starts at the suppression level.
        [Fact]
        public void SuppressionHeightKeepsFlowAtZeroBelowIt()
        {
            FlowCalculator calc = new FlowCalculator(1.0, 2.5);
            double[] h, q;
            Assert.Equal(FlowCalculator.CalculationResult.Ok, calc.CalcLinTable(1.0, 0.2, out h, out q));
            // A suppression of 0.2 on a height of 1.0 is 20 %: row 1 sits just below it at 19.99
            // with flow 0, and row 2 at 20 has 0.2^2.5 × 100 ≈ 1.79 %.
            Assert.Equal(19.99, h[1], 6);
            Assert.Equal(0.0, q[1]);
            Assert.Equal(20.0, h[2], 6);
            Assert.Equal(Math.Round(Math.Pow(0.2, 2.5) * 100, 2), q[2], 6);
            Assert.Equal(100.0, h[31], 6);
        }

        [Fact]
        public void InvalidFlowInputsAreRefused()
        {
            double[] h, q;
            // A suppression of 0.9995 on 1.0 is refused as too high, while 0.9985 passes that
            // check but leaves too small a span; a negative suppression and a k of 0 are refused
            // too.
            Assert.Equal(FlowCalculator.CalculationResult.SupresionHeightTooHigh, new FlowCalculator(1, 1.5).CalcLinTable(1.0, 0.9995, out h, out q));
            Assert.Equal(FlowCalculator.CalculationResult.SupresionHeightTooLow, new FlowCalculator(1, 1.5).CalcLinTable(1.0, -0.1, out h, out q));
            Assert.Equal(FlowCalculator.CalculationResult.KTooSmall, new FlowCalculator(0, 1.5).CalcLinTable(1.0, 0, out h, out q));
            Assert.Equal(FlowCalculator.CalculationResult.SpanTooSmall, new FlowCalculator(1, 1.5).CalcLinTable(1.0, 0.9985, out h, out q));
        }
    }
}
