/*
 * One axis tick: its value, its pixel offset from the axis origin and its label text, which may be
 * empty.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    public class TrendAxisStep
    {
        public string text;
        public double val;
        public int pos;

        public TrendAxisStep()
        {
        }
    }
}
