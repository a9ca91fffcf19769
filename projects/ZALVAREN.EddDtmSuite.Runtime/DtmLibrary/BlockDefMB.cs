namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Message block (MB). Types: 0 master, 1 time, 2 value, 3 status, 4 value and time; the mode
    /// tells time point (0) from time interval (1, 2).
    /// </summary>
    public class BlockDefMB
    {
        protected BlockParameterCollection Items;

        public BlockDefMB(int mbType, int mode)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("MbType", mbType.ToString()));
            Items.Add(new BlockParameter("MbModeSel", mode.ToString()));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
