/*
 * Passes 4 and 0 to the BlockDefMB base and appends twelve constant entries. They are the
 * BlockDefMBTimeTime list with MbMinTimeIntervall "120" and MbCbAssignment "00000000" inserted
 * after MbFileType, so the trigger time again starts at 0, 0, 0.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefMBValueTimeTime : BlockDefMB
    {
      
        public BlockDefMBValueTimeTime() : base(4, 0)
        {
            Items.Add(new BlockParameter("MbFileType", "0"));
            Items.Add(new BlockParameter("MbMinTimeIntervall", "120"));
            Items.Add(new BlockParameter("MbCbAssignment", "00000000"));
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
