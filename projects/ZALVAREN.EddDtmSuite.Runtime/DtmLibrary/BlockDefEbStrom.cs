/*
 * Hands "2" to the BlockDefEB base and appends four constants. EbRangeMin "4" and EbRangeMax "20"
 * bound the range, and EbUnitSel is "39".
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefEbStrom : BlockDefEB
    {
      
        public BlockDefEbStrom() : base("2")
        {
            Items.Add(new BlockParameter("EbUnitSel", "39"));
            Items.Add(new BlockParameter("EbRangeMax", "20"));
            Items.Add(new BlockParameter("EbRangeMin", "4"));
            Items.Add(new BlockParameter("EbSensorTypeSel", "10"));
        }
    }
}
