/*
 * Hands "3" and the source to the BlockDefAB base and appends five constant entries. Unlike
 * BlockDefAbStromPulse it adds AbCurrentLimitSel and has no pulse or probe-time entries.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefAbStromStd : BlockDefAB
    {
        
        public BlockDefAbStromStd(string source) : base("3", source)
        {
            Items.Add(new BlockParameter("AbCurrentModeSel", "33"));
            Items.Add(new BlockParameter("AbFalseSignalFunctionSel", "0"));
            Items.Add(new BlockParameter("AbValueSel", "1"));
            Items.Add(new BlockParameter("AbCurrentLimitSel", "0"));
            Items.Add(new BlockParameter("AbApprovalWhg", "0"));
        }
    }
}
