namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Quick-setup wizard page for the linearisation type.
    /// </summary>
    public class LinearisationPage : SetupSelectionPage
    {
        public LinearisationPage() : base("LinearisationType")
        {
        }
    }
}
