namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Quick-setup wizard page for the Profibus PA output: the channel of analog input block 1.
    /// </summary>
    public class OutputPAPage : SetupSelectionPage
    {
        public OutputPAPage() : base("PA_FB1_Channel_Data")
        {
        }
    }
}
