namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Quick-setup page of the FMCW navigator: the setup page with the FMCW navigator's progress.
    /// </summary>
    public class SetupAssiPageFmcw : SetupSelectionPage
    {
        protected SetupAssiPageFmcw(string[] textParameters, string[] listParameters) : base(textParameters, listParameters)
        {
        }

        protected override void initProgress()
        {
            SetupAssiNavigatorFmcw nav = this.navigator as SetupAssiNavigatorFmcw;
            base.InitProgressInfo(nav.MaxStep, nav.CurrentStep, nav.CurrentPageInfo);
        }
    }

    /// <summary>FMCW device data: name, serial number (read only per the device) and TAG.</summary>
    public class DeviceDataPageFmcw : SetupAssiPageFmcw
    {
        public DeviceDataPageFmcw() : base(new[] { "DeviceName", "Serialnumber", "DeviceTag" }, new string[0]) { }
    }

    /// <summary>FMCW application: medium type, application and medium.</summary>
    public class ApplicationPageFmcw : SetupAssiPageFmcw
    {
        public ApplicationPageFmcw() : base(new string[0], new[] { "MediumType", "ApplicationTypeLiquids", "ApplicationTypeSolids", "MediumLiquids", "MediumSolids" }) { }
    }

    /// <summary>FMCW adjustment: max and min adjustment in percent and distance.</summary>
    public class AdjustmentPageFmcw : SetupAssiPageFmcw
    {
        public AdjustmentPageFmcw() : base(new[] { "Level_AdjustmentData_MaxPercentValue", "Level_AdjustmentData_MaxPhysicalValue", "Level_AdjustmentData_MinPercentValue", "Level_AdjustmentData_MinPhysicalValue" }, new string[0]) { }
    }

    /// <summary>FMCW Profibus PA output: the channel of analog input block 1.</summary>
    public class OutputPAPageFmcw : SetupAssiPageFmcw
    {
        public OutputPAPageFmcw() : base(new string[0], new[] { "PA_FB1_Channel_Data" }) { }
    }
}
