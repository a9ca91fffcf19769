/*
 * Hands "5" and the source to the BlockDefAB base, then appends two constant entries,
 * AbFalseSignalFunctionSel and AbValueSel, to the inherited Items.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefAbDis : BlockDefAB
    {
        
        public BlockDefAbDis(string source) : base("5",source)
        {
            Items.Add(new BlockParameter("AbFalseSignalFunctionSel", "0"));
            Items.Add(new BlockParameter("AbValueSel", "1"));
        }
    }
}
