/*
 * Passes 1 and 1 to the BlockDefMB base, where BlockDefMBTimeIntervall passes 1 and 2. It builds a
 * shorter list: MbInterval starts at "0", and there are no start, stop or weekday entries.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefMBTimeIntervallOldVersion : BlockDefMB
    {

        public BlockDefMBTimeIntervallOldVersion() : base(1, 1)
        {
            Items.Add(new BlockParameter("MbFileType", "0"));
            Items.Add(new BlockParameter("MbInterval", "0"));
            Items.Add(new BlockParameter("MbPbAssignment", "00000000"));
            Items.Add(new BlockParameter("MbSeparatorDp", "."));
            Items.Add(new BlockParameter("MbSeparatorField", ";"));
            Items.Add(new BlockParameter("MbSubject", "0"));
            Items.Add(new BlockParameter("MbAddress", "0"));
        }
    }
}
