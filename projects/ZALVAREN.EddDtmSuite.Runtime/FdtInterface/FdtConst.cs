namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    /// <summary>
    /// FDT bus category ids (protocol ids) the DTM knows, upper case and without braces as the
    /// frame and the TypeInfo files give them, and their display names.
    /// </summary>
    public static class FdtConst
    {
        public const string CatId_VVO = "41AC4930-B617-11D4-9393-004033A0F806";
        /// <summary>ProTrac protocol on RS485.</summary>
        public const string CatId_Rs485 = "41378B71-3397-464E-8F7F-212F26E186A7";
        public const string CatId_USB = "411889E3-0E58-4CDE-8125-DDD9D6F948A9";
        public const string CatId_Wireless = "41188A3E-FFBD-4400-BCDA-5DC075C16A97";
        public const string CatId_HART = "036D1498-387B-11D4-86E1-00E0987270B9";
        public const string CatId_PB_Dpv0 = "036D1497-387B-11D4-86E1-00E0987270B9";
        public const string CatId_PB_DPV1 = "036D1499-387B-11D4-86E1-00E0987270B9";
        public const string CatId_FF_H1 = "036D1691-387B-11D4-86E1-00E0987270B9";
        public const string CatId_ModbusSerial = "59629A40-285F-11DB-A98B-0800200C9A66";

        /// <summary>Display name of a bus category id; empty for an unknown id.</summary>
        public static string ProtocolName(string catId)
        {
            switch ((catId ?? "").Trim('{', '}').ToUpperInvariant())
            {
                case CatId_VVO: return "VVO Protocol";
                case CatId_Rs485: return "ProTrac Protocol";
                case CatId_USB: return "VVO USB Protocol";
                case CatId_Wireless: return "wireless communication";
                case CatId_HART: return "HART";
                case CatId_PB_Dpv0: return "PROFIBUS DP/V0";
                case CatId_PB_DPV1: return "PROFIBUS DP/V1";
                case CatId_FF_H1: return "FF H1";
                case CatId_ModbusSerial: return "Modbus over Serial Line";
                default: return "";
            }
        }
    }
}
