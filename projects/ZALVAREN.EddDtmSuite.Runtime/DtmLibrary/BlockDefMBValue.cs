/*
 * The only BlockDefMB class here whose second base argument comes from the caller: mode goes to
 * the base along with 2. All ten entries are constants, so MbSourceBlock stays "0". BlockDefCB and
 * BlockDefPB, by contrast, copy their source argument into their source-block entry.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefMBValue : BlockDefMB
    {
        
        public BlockDefMBValue(int mode) : base(2, mode)
        {
            Items.Add(new BlockParameter("MbFileType", "0"));
            Items.Add(new BlockParameter("MbHysteresis", "0"));
            Items.Add(new BlockParameter("MbValueSel", "1"));
            Items.Add(new BlockParameter("MbPbAssignment", "00000000"));
            Items.Add(new BlockParameter("MbSourceBlock", "0"));
            Items.Add(new BlockParameter("MbThreshold", "0"));
            Items.Add(new BlockParameter("MbSeparatorDp", "."));
            Items.Add(new BlockParameter("MbSeparatorField", ";"));
            Items.Add(new BlockParameter("MbSubject", "0"));
            Items.Add(new BlockParameter("MbAddress", "0"));
        }
    }
}
