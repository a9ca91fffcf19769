/*
 * Builds a standalone parameter set whose only caller-supplied value, source, is stored as
 * PbSourceBlock. Source type, format, value selection, error code, decimal point word and unit all
 * take fixed defaults. GetBlockParameter returns the Items field the constructor filled.
 */
using System;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockDefPB
    {
        protected BlockParameterCollection Items;

        public BlockDefPB(String source)
        {
            Items = new BlockParameterCollection();

            Items.Add(new BlockParameter("PbSourceType", "2"));
            Items.Add(new BlockParameter("PbSourceBlock", source));
            Items.Add(new BlockParameter("PbFormatSel", "2"));
            Items.Add(new BlockParameter("PbValueSel", "2"));
            Items.Add(new BlockParameter("PbOptErrorCode", "0"));
            Items.Add(new BlockParameter("PbDecimalPointWord", "2"));
            // The "57" unit default is the same value BlockDefCB gives CbValueUnit.
            Items.Add(new BlockParameter("PbUnitSel", "57"));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }

    }
}
