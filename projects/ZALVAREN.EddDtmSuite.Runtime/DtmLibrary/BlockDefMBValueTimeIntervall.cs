/*
 * Passes 4 and 2 to the BlockDefMB base and appends sixteen constant entries. They are the
 * BlockDefMBTimeIntervall list in the same order, with MbMinTimeIntervall "120" and MbCbAssignment
 * "00000000" inserted after MbFileType. Across the BlockDefMB classes, the second base argument is
 * 2 for both interval variants and 0 for both trigger-time ones.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefMBValueTimeIntervall : BlockDefMB
    {
        
        public BlockDefMBValueTimeIntervall() : base(4, 2)
        {
            Items.Add(new BlockParameter("MbFileType", "0"));
            Items.Add(new BlockParameter("MbMinTimeIntervall", "120"));
            // MbCbAssignment uses the same eight-character default as MbPbAssignment two entries
            // below.
            Items.Add(new BlockParameter("MbCbAssignment", "00000000"));
            Items.Add(new BlockParameter("MbInterval", "3600"));
            Items.Add(new BlockParameter("MbPbAssignment", "00000000"));
            Items.Add(new BlockParameter("MbSeparatorDp", "."));
            Items.Add(new BlockParameter("MbSeparatorField", ";"));
            Items.Add(new BlockParameter("MbStartTimeH", "8"));
            Items.Add(new BlockParameter("MbStartTimeM", "0"));
            Items.Add(new BlockParameter("MbStartTimeS", "0"));
            Items.Add(new BlockParameter("MbStopTimeH", "18"));
            Items.Add(new BlockParameter("MbStopTimeM", "0"));
            Items.Add(new BlockParameter("MbStopTimeS", "0"));
            Items.Add(new BlockParameter("MbWeekday", "62"));
            Items.Add(new BlockParameter("MbSubject", "0"));
            Items.Add(new BlockParameter("MbAddress", "0"));
        }
    }
}
