/*
 * Passes 1 and 2 to the BlockDefMB base and appends fourteen constant entries. MbInterval starts
 * at "3600". The start and stop times are split into separate hour, minute and second entries, set
 * to 8, 0, 0 and 18, 0, 0. BlockDefMBValueTimeIntervall repeats this list with two more entries
 * and passes 4 and 2.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefMBTimeIntervall : BlockDefMB
    {
        
        public BlockDefMBTimeIntervall() : base(1, 2)
        {
            Items.Add(new BlockParameter("MbFileType", "0"));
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
