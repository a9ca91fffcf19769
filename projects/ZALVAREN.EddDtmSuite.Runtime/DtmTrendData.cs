/*
 * Extends TrendData with a column table, a menu table and a name list, each created empty, and
 * gives the base class a fixed palette of sixteen curve colours.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    using System.Collections;
    using System.Drawing;

    public class DtmTrendData : TrendData
    {
        public DtmTrendColumn ColEntry;
        public DtmTrendMenu MenuEntry;
        public ArrayList alName;

        public DtmTrendData()
        {
            base.curveColor = new Color[] { Color.Red, Color.Blue, Color.Green, Color.Purple, Color.DarkOliveGreen, Color.DarkCyan, Color.SaddleBrown, Color.Firebrick, Color.Olive, Color.SlateGray, Color.DarkOrange, Color.DarkGreen, Color.BlueViolet, Color.Brown, Color.Chocolate, Color.DarkGoldenrod };
            this.ColEntry = new DtmTrendColumn();
            this.MenuEntry = new DtmTrendMenu();
            this.alName = new ArrayList();
        }
    }
}
