using System.Collections.Generic;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Default values a block definition sets when BlockBuilder creates the block.
    /// </summary>
    public class BlockParameterCollection : List<BlockParameter>
    {
    }
}
