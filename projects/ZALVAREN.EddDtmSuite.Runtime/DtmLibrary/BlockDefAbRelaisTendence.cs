/*
 * Hands "13" and the source to the BlockDefAbRelais base, then appends six constant entries. As in
 * BlockDefAbRelaisPulse, AbRelaisModeSel and AbRelaisModeLocalSel share one default, here "5", and
 * both trend thresholds start at "1".
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefAbRelaisTendence : BlockDefAbRelais
    {
        
        public BlockDefAbRelaisTendence(string source) : base("13", source) 
        {
            Items.Add(new BlockParameter("AbRelaisModeSel", "5"));
            Items.Add(new BlockParameter("AbRelaisModeLocalSel", "5"));
            Items.Add(new BlockParameter("AbTrendLowerThreshold", "1"));
            Items.Add(new BlockParameter("AbTrendUpperThreshold", "1"));
            Items.Add(new BlockParameter("AbTrendTime", "60"));
            Items.Add(new BlockParameter("AbApprovalWhg", "0"));
        }
    }
}
