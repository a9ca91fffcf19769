/*
 * Hands "1" to the BlockDefEB base and adds just two entries, with EbSensorTypeSel fixed at "7".
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefEbSchaltPRad : BlockDefEB
    {
      
        public BlockDefEbSchaltPRad() : base("1")
        {
            Items.Add(new BlockParameter("EbSensorTypeSel", "7"));
            Items.Add(new BlockParameter("EbSensorTypeText", "---"));
        }
    }
}
