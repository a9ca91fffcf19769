namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Standard measuring point reading one source block over 0..100 percent.
    /// </summary>
    public class BlockDefFbStandard : BlockDefFB
    {
        /// <summary>Measuring point of type 1 on the given source block.</summary>
        public BlockDefFbStandard(string source, string tag) : this(1, int.Parse(source), tag)
        {
        }

        public BlockDefFbStandard(int fbType, int source, string tag) : base(fbType.ToString(), tag)
        {
            Items.Add(new BlockParameter("FbSourceBlock", source.ToString()));
            Items.Add(new BlockParameter("FbSourceType", "1"));
            Items.Add(new BlockParameter("FbValueSel", "0"));
            Items.Add(new BlockParameter("FbAdjustMinPercent", "0"));
            Items.Add(new BlockParameter("FbAdjustMaxPercent", "100"));
            // A change counter of -1 differs from any counter a block has reached.
            Items.Add(new BlockParameter("FbChangeCounter", "-1"));
        }
    }
}
