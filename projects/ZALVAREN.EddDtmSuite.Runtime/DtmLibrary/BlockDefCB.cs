/*
 * Builds a parameter set that derives from no other BlockDef class. The constructor fills a fresh
 * BlockParameterCollection, and GetBlockParameter hands that same Items field back to callers.
 */
using System;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefCB
    {
        protected BlockParameterCollection Items;

        public BlockDefCB(String source)
        {
            Items = new BlockParameterCollection();
            // Only CbSourceBlock depends on the caller; the five entries after it are fixed
            // defaults.
            Items.Add(new BlockParameter("CbSourceBlock", source));
            Items.Add(new BlockParameter("CbChangeCounter", "-1"));
            Items.Add(new BlockParameter("CbThreshold", "1"));
            Items.Add(new BlockParameter("CbType", "1"));
            Items.Add(new BlockParameter("CbValueSel", "1"));
            Items.Add(new BlockParameter("CbValueUnit", "57"));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }

    }
}
