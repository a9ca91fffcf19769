/*
 * Passes 3 and 0 to the BlockDefMB base and appends six constant entries. It is the only
 * BlockDefMB class here with first base argument 3, and it has no time or value entries.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefMBStatus : BlockDefMB
    {
        
        public BlockDefMBStatus() : base(3, 0)
        {
            Items.Add(new BlockParameter("MbFileType", "0"));
            Items.Add(new BlockParameter("MbPbAssignment", "00000000"));
            Items.Add(new BlockParameter("MbSeparatorDp", "."));
            Items.Add(new BlockParameter("MbSeparatorField", ";"));
            Items.Add(new BlockParameter("MbSubject", "0"));
            Items.Add(new BlockParameter("MbAddress", "0"));
        }
    }
}
