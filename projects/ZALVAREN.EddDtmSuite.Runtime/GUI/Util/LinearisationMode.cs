namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Values of LinearisationTypeSel that pick the low-flow suppression picture of
    /// differential pressure devices.
    /// </summary>
    public enum LinearisationMode
    {
        Box = 3,
        BiDirectional = 10
    }
}
