/*
 * Hands "4" to the BlockDefEB base and builds the BlockDefEbHart list with two more entries,
 * EbRangeMax "1" and EbRangeMin "0", placed between EbUnitSel and EbSensorTypeSel.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefEbHartPMobile : BlockDefEB
    {
        
        public BlockDefEbHartPMobile() : base("4")
        {
            Items.Add(new BlockParameter("EbSensorAddress", "0"));
            Items.Add(new BlockParameter("EbSensorSerialnumber", "0"));
            Items.Add(new BlockParameter("EbSensorTag", ""));
            Items.Add(new BlockParameter("EbUnitSel", "0"));
            // Max is added before Min, in the same order as in BlockDefEbStrom, where the pair
            // defaults to "20" and "4".
            Items.Add(new BlockParameter("EbRangeMax", "1"));
            Items.Add(new BlockParameter("EbRangeMin", "0"));
            Items.Add(new BlockParameter("EbSensorTypeSel", "0"));
            Items.Add(new BlockParameter("EbSensorSerialnumberText", "---"));
            Items.Add(new BlockParameter("EbSensorTypeText", "---"));
            Items.Add(new BlockParameter("EbSensorTypeId", "0"));
        }
    }
}
