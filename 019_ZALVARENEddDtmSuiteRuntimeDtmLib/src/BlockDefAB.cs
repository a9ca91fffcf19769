namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Output block (AB) of the given type fed by the given source block. Types: 1 relay,
    /// 3 current, 5 discrete, 6 failure signal, 8 relay pulse, 10 current pulse, 13 relay tendency.
    /// </summary>
    public class BlockDefAB
    {
        protected BlockParameterCollection Items;

        public BlockDefAB(string abType, string source)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("AbType", abType));
            Items.Add(new BlockParameter("AbSourceBlock", source));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
