namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Function block (FB, measuring point) of the given type with its tag. Types: 0 master,
    /// 1, 2, 3, 5, 6, 8 standard, 7 difference.
    /// </summary>
    public class BlockDefFB
    {
        protected BlockParameterCollection Items;

        public BlockDefFB(string fbType, string tag)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("FbType", fbType));
            Items.Add(new BlockParameter("FbTag", tag));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
