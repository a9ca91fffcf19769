/*
 * Passes 1 and 0 to the BlockDefMB base and appends ten constant entries. A single trigger time is
 * split into hour, minute and second entries, all "0", and MbWeekday starts at "62" as in the
 * interval variants. BlockDefMBValueTimeTime adds two entries and passes 4 and 0.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefMBTimeTime : BlockDefMB
    {
       
        public BlockDefMBTimeTime() : base(1, 0)
        {
            Items.Add(new BlockParameter("MbFileType", "0"));
            Items.Add(new BlockParameter("MbPbAssignment", "00000000"));
            Items.Add(new BlockParameter("MbSeparatorDp", "."));
            Items.Add(new BlockParameter("MbSeparatorField", ";"));
            Items.Add(new BlockParameter("MbTriggerTimeH", "0"));
            Items.Add(new BlockParameter("MbTriggerTimeM", "0"));
            Items.Add(new BlockParameter("MbTriggerTimeS", "0"));
            Items.Add(new BlockParameter("MbWeekday", "62"));
            Items.Add(new BlockParameter("MbSubject", "0"));
            Items.Add(new BlockParameter("MbAddress", "0"));
        }
    }
}
