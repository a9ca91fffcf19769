using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Setup assistant of the Bar80 pressure devices, built like SetupAssiNavigator:
    /// device data, then the mounting position correction as last step.
    /// </summary>
    public class SetupAssiNavigatorBar80 : AssiNavigator
    {
        private int maxStep = 2;
        private string currentPageInfo = "";
        TextProvider dictionary;

        public SetupAssiNavigatorBar80(DtmMethodArgument assiData, string assistentType)
            : base(assiData, assistentType)
        {
            dictionary = assiData.Dictionary;
            this.downloadRequest = DownloadRequestMode.no;
        }

        protected override AssiStep getFirstStep(object assiData)
        {
            this.labelId = "";
            return new AssiStep("deviceData", 1, "");		// first step must be 1
        }

        protected override AssiStep getNextStep(object assiData)
        {
            AssiStep nextStep = null;
            switch (base.CurrentStep.Name)
            {
                case "deviceData":
                    nextStep = new AssiStep("sensorMountingCorrection", base.CurrentStep.No + 1, "");
                    nextStep.LastStep = true;
                    break;

                case "sensorMountingCorrection":
                    // The final step follows, but getPageControl returns no page for it.
                    nextStep = new AssiStep("final", base.CurrentStep.No + 1, "");
                    break;
            }
            return nextStep;
        }

        protected override int MaxSteps
        {
            get { return maxStep; }
        }

        public override IPageInterface getPageControl()
        {
            currentPageInfo = dictionary.Text("jdoe_sId_120104_144753", base.CurrentStep.No.ToString(), maxStep.ToString());

            switch (base.CurrentStep.Name)
            {
                case "deviceData": return new DeviceDataPageBar80();
                case "sensorMountingCorrection": return new SensorMountingCorrectionBar80();
            }
            return null;
        }

        /// <summary> Get the current step </summary>
        public int CurrentStep
        {
            get { return (base.CurrentStep.No); }
        }

        /// <summary> Get the current max. step </summary>
        public int MaxStep
        {
            get { return (maxStep); }
            set { maxStep = value; }
        }

        /// <summary> Get the current page info </summary>
        public string CurrentPageInfo
        {
            get { return currentPageInfo; }
            set { currentPageInfo = value; }
        }
    }
}
