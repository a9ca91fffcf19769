/*
 * Builds a standalone two-entry set in which LinTabX and LinTabY both default to "0".
 * GetBlockParameter returns the Items field the constructor filled.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefLT
    {
        protected BlockParameterCollection Items;
        
        public BlockDefLT()
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("LinTabX", "0"));
            Items.Add(new BlockParameter("LinTabY", "0"));
        }


        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
