namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    /// <summary>
    /// Application ids (FDT function ids) of the DTM user interfaces that edit the data set and so can
    /// hold unsaved changes: the main application (offline parameterisation) and the modal one opened
    /// for online parameterisation. uiClient.AppId holds these numbers as text.
    /// </summary>
    public static class FdtCAMtypes
    {
        public enum FdtCAMtype
        {
            main = 1,   // DtmFunctions.FunctionID.fdtOfflineParameterize
            modal = 12  // DtmFunctions.FunctionID.fdtOnlineParameterize
        }
    }
}
