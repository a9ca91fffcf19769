namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Digital input block (type 1).
    /// </summary>
    public class BlockDefEbDigital : BlockDefEB
    {
        public BlockDefEbDigital() : base("1")
        {
        }
    }
}
