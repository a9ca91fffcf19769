namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Device families by the unit table (UnitList.Table) their units are numbered in.
    /// </summary>
    public enum ZalvarenDeviceFamilies
    {
        PROTRAC = 0 // HART table, as in ProTracFunctions
    }
}
