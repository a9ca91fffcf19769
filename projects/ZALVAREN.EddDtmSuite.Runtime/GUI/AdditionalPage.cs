namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Quick-setup wizard page for the additional settings: the display language.
    /// </summary>
    public class AdditionalPage : SetupSelectionPage
    {
        public AdditionalPage() : base("Language")
        {
        }
    }
}
