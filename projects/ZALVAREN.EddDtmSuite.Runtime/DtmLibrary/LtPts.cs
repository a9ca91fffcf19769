namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>One point of a linearisation table, both values in hundredths of a percent (height x, content y).</summary>
    public class LtPts
    {
        public int x;
        public int y;

        public LtPts(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
