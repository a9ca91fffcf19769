/*
 * Block definition for function block type "7". On top of the base FB entries, it adds two source
 * blocks, 1 and 2, two value selections of 0 and an adjustment range of 0 to 100 percent.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Difference measuring point (type 7): measuring point 1 minus measuring point 2.
    /// </summary>
    public class BlockDefFbDifference : BlockDefFB
    {
        public BlockDefFbDifference(string tag) : base("7", tag)
        {
            Items.Add(new BlockParameter("FbSourceBlock", "1"));
            Items.Add(new BlockParameter("FbSourceBlock2", "2"));
            Items.Add(new BlockParameter("FbValueSel", "0"));
            Items.Add(new BlockParameter("FbValue2Sel", "0"));
            Items.Add(new BlockParameter("FbAdjustMinPercent", "0"));
            Items.Add(new BlockParameter("FbAdjustMaxPercent", "100"));
        }
    }
}
