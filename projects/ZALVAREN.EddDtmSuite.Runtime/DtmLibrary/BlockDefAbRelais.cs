namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Relay output block of the given relay type.
    /// </summary>
    public class BlockDefAbRelais : BlockDefAB
    {
        public BlockDefAbRelais(string abType, string source) : base(abType, source)
        {
        }
    }
}
