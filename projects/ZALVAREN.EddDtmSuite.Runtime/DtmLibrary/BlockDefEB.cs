namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Input block (EB). Types: 0 master, 1 digital, 2 current, 4 HART.
    /// </summary>
    public class BlockDefEB
    {
        /// <summary>Value an input block takes from its sensor (EbValueSel).</summary>
        public enum SensorValues { Primary = 0, Secondary = 1, Third = 2, Forth = 3, Temp = 4, Phys = 5, DistLevelFlex67 = 6 }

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
