namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Input block (EB). Types: 0 master, 1 digital, 2 current, 4 HART.
    /// </summary>
    public class BlockDefEB
    {
        protected BlockParameterCollection Items;

        public BlockDefEB(string ebType)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("EbType", ebType));
        }

        /// <summary>Input block that reads the given sensor value.</summary>
        public BlockDefEB(string ebType, string valueSel) : this(ebType)
        {
            Items.Add(new BlockParameter("EbValueSel", valueSel));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
