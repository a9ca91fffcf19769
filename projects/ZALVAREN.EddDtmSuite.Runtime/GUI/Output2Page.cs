namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Quick-setup wizard page for the second current output (HART), which carries the secondary value.
    /// </summary>
    public class Output2Page : SetupSelectionPage
    {
        public Output2Page() : base("DeviceVariableCodeForSV")
        {
        }
    }
}
