/*
 * Hands "8" and the source to the BlockDefAbRelais base, then appends eight constant entries to
 * the inherited Items. AbRelaisModeSel and AbRelaisModeLocalSel start equal at "12". The six
 * entries from AbZeroSuppression to AbApprovalWhg match BlockDefAbStromPulse value for value.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefAbRelaisPulse : BlockDefAbRelais
    {
        
        public BlockDefAbRelaisPulse(string source) : base("8", source)
        {
            Items.Add(new BlockParameter("AbRelaisModeSel", "12"));
            Items.Add(new BlockParameter("AbRelaisModeLocalSel", "12"));
            Items.Add(new BlockParameter("AbZeroSuppression", "0"));
            Items.Add(new BlockParameter("AbPulseFactor", "0"));
            Items.Add(new BlockParameter("AbUnitSel", "43"));
            Items.Add(new BlockParameter("AbProbeTime", "3600"));
            Items.Add(new BlockParameter("AbProbeTimeEnabled", "1"));
            Items.Add(new BlockParameter("AbApprovalWhg", "0"));
        }
    }
}
