namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Standard relay output (type 1) switching on the thresholds of its source block.
    /// </summary>
    public class BlockDefAbStandardRelais : BlockDefAbRelais
    {
        public BlockDefAbStandardRelais(string source) : base("1", source)
        {
            Items.Add(new BlockParameter("AbValueSel", "1"));
            Items.Add(new BlockParameter("AbFalseSignalFunctionSel", "0"));
            Items.Add(new BlockParameter("AbApprovalWhg", "0"));
        }
    }
}
