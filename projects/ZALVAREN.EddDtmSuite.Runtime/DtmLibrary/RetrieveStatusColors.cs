namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Values of the "status" attribute of a dynamic value beside 0 (read) and 1 (not readable,
    /// shown as "?"): Warning shows the value in the warning colour.
    /// </summary>
    public enum RetrieveStatusColors
    {
        Warning = 2
    }
}
