/*
 * Hands "10" and the source to the BlockDefAB base and appends nine constant entries. Its last
 * six, from AbZeroSuppression to AbApprovalWhg, match BlockDefAbRelaisPulse. Ahead of them it sets
 * AbCurrentModeSel "12", AbFalseSignalFunctionSel "0" and AbValueSel "2", where BlockDefAbStromStd
 * uses "33", "0" and "1".
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefAbStromPulse : BlockDefAB
    {
        
        public BlockDefAbStromPulse(string source) : base("10", source)
        {
            Items.Add(new BlockParameter("AbCurrentModeSel", "12"));
            Items.Add(new BlockParameter("AbFalseSignalFunctionSel", "0"));
            Items.Add(new BlockParameter("AbValueSel", "2"));
            Items.Add(new BlockParameter("AbZeroSuppression", "0"));
            Items.Add(new BlockParameter("AbPulseFactor", "0"));
            Items.Add(new BlockParameter("AbUnitSel", "43"));
            Items.Add(new BlockParameter("AbProbeTime", "3600"));
            Items.Add(new BlockParameter("AbProbeTimeEnabled", "1"));
            Items.Add(new BlockParameter("AbApprovalWhg", "0"));
        }
    }
}
