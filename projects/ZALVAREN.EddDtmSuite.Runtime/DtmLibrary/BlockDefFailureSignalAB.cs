namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Failure signal output (type 6); it has no source block.
    /// </summary>
    public class BlockDefFailureSignalAB : BlockDefAB
    {
        public BlockDefFailureSignalAB() : base("6", "0")
        {
        }
    }
}
