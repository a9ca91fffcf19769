/*
 * Unlike the other Hart-named classes, takes its address and valueSel from the caller. valueSel
 * goes with "4" to the BlockDefEB base, and addr becomes EbSensorAddress. The list leaves out
 * EbUnitSel and EbSensorTypeId.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefEbHartPRad : BlockDefEB
    {
        
        public BlockDefEbHartPRad(string addr, string valueSel) : base("4", valueSel)
        {
            Items.Add(new BlockParameter("EbSensorAddress", addr));
            Items.Add(new BlockParameter("EbSensorSerialnumber", "0"));
            Items.Add(new BlockParameter("EbSensorTag", ""));
            Items.Add(new BlockParameter("EbSensorTypeSel", "0"));
            Items.Add(new BlockParameter("EbSensorSerialnumberText", "---"));
            Items.Add(new BlockParameter("EbSensorTypeText", "---"));
        }
    }
}
