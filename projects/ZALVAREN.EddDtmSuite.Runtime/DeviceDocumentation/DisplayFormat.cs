namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    /// <summary>
    /// Format property values that change how the documentation prints a value; they follow the
    /// input formats of sgControls.Format (0..5).
    /// </summary>
    public enum DisplayFormat
    {
        decimalFormat = 0,
        passwordFormat = 6,
        gatewayFormat = 7
    }
}
