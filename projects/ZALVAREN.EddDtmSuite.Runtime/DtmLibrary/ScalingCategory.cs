namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Quantity groups of the DIS scaling (variable ScalingPreselection), valued as the items of
    /// DisFunctions.ScalingPreselectionList; Current and Energy are not offered there.
    /// </summary>
    public enum ScalingCategory
    {
        Distance = 1,
        VolumeFlow = 2,
        Pressure = 3,
        Level = 4,
        Velocity = 5,
        Current = 7,
        Energy = 8,
        MassFlow = 10,
        Temperature = 11
    }
}
