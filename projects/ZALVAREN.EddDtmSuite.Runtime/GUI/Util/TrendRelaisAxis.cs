/*
 * Vertical axis for on/off curves. Initialize ignores the requested range and always uses -0.1 to
 * 1.1, with two ticks labelled from TrendAxis.sOffText and sOnText. PixelPos first snaps every
 * value to 0 or 1, so every plotted point sits on one of the two levels.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    using System.Drawing;

    public class TrendRelaisAxis : TrendYAxis
    {
        public TrendRelaisAxis()
        {
            this.orientation = 1;
        }

        public override void Initialize(double min, double max, Rectangle graphArea, double zoomfactor)
        {
            this.Min = min = -0.1;
            this.Max = max = 1.1;
            this.graphArea = graphArea;
            this.pixelPerUnit = ((double)graphArea.Height) / (max - min);
            this.steps.Clear();
            TrendAxisStep step = new TrendAxisStep();
            this.steps.Add(step);
            step.val = 0.0;
            step.text = TrendAxis.sOffText;
            step.pos = this.PixelPos(0.0);
            step = new TrendAxisStep();
            this.steps.Add(step);
            step.val = 1.0;
            step.text = TrendAxis.sOnText;
            step.pos = this.PixelPos(1.0);
        }

        public override int PixelPos(double val)
        {
            // Values above 0.01 count as on; for example, 0.5 and 3 both map to the position of 1,
            // and 0.005 maps to the position of 0.
            if (val > 0.01)
            {
                val = 1.0;
            }
            else
            {
                val = 0.0;
            }
            return base.PixelPos(val);
        }
    }
}
