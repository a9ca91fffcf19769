namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Trend block (TB) with the memory it may use; it starts switched off.
    /// </summary>
    public class BlockDefTB
    {
        protected BlockParameterCollection Items;

        public BlockDefTB(string trendMaxMemory)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("TrendMaxMemory", trendMaxMemory));
            Items.Add(new BlockParameter("TrendActive", "0"));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
