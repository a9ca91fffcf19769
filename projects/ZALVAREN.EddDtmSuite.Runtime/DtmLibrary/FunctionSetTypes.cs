namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Owner ids of the DTM's own upload jobs that only refresh the live data (not the stored
    /// set); numbered above the FDT function ids (DtmFunctions.FunctionID) that other jobs carry.
    /// </summary>
    public static class FunctionSetTypes
    {
        public enum Types { getUploadStateOnShow = 100, readOfflineParameters = 101 }
    }
}
