/*
 * Hands only "4" to the BlockDefEB base, with no source argument, and appends eight constant
 * entries. BlockDefEbHartPMobile builds the same list plus EbRangeMax and EbRangeMin.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefEbHart : BlockDefEB
    {
        
        public BlockDefEbHart() : base("4")
        {
            Items.Add(new BlockParameter("EbSensorAddress", "0"));
            Items.Add(new BlockParameter("EbSensorSerialnumber", "0"));
            Items.Add(new BlockParameter("EbSensorTag", ""));
            Items.Add(new BlockParameter("EbUnitSel", "0"));
            Items.Add(new BlockParameter("EbSensorTypeSel", "0"));
            Items.Add(new BlockParameter("EbSensorSerialnumberText", "---"));
            Items.Add(new BlockParameter("EbSensorTypeText", "---"));
            Items.Add(new BlockParameter("EbSensorTypeId", "0"));
        }
    }
}
