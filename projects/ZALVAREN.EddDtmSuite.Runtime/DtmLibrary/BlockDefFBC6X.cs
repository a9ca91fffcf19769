/*
 * Builds a standalone parameter set whose first two entries come from the caller: type becomes
 * FbType and tag becomes FbTag. FbSourceBlock is fixed at "1" here, while BlockDefCB and
 * BlockDefPB copy a caller's source. GetBlockParameter returns the Items field the constructor
 * filled.
 */
using System;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefFBC6X
    {
        protected BlockParameterCollection Items;

        public BlockDefFBC6X(String type, String tag)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("FbType", type));
            Items.Add(new BlockParameter("FbTag", tag));
            Items.Add(new BlockParameter("FbSensorType", "0"));
            Items.Add(new BlockParameter("FbUnitSelC6x", "0"));
            Items.Add(new BlockParameter("FbSourceBlock", "1"));
            Items.Add(new BlockParameter("FbChangeCounter", "-1"));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
