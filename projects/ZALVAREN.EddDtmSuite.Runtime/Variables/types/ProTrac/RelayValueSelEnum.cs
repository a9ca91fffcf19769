namespace ZALVAREN.EddDtmSuite.Runtime.Variables.types.ProTrac
{
    /// <summary>
    /// Values of the PROTRAC variable RelayValueSel: what the relay output signals. From 2 on the
    /// relay follows the process value (see ProTracFunctions.RelayProcessValueVisible).
    /// </summary>
    public enum RelayValueSelEnum
    {
        device_failure = 0,
        Temp_alarm = 1,
        ct_alarm = 2,
        cts_alarm = 3,
        ctt_alarm = 4
    }
}
