
/*
 * Walks the user through a current-output calibration in a fixed order: an intro page, two input
 * pages and a final page. The first step is created whatever the assistant type is. The assistant
 * type is stored here because the one-argument base constructor is used. The entered distance is
 * kept in UserInputDistance, so it stays available across steps, and it starts as "0".
 */
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    public class CurrentCalibrationNavigator : AssiNavigator
    {
        private DtmMethodArgument arg;
        private string userInputDistance;

        public CurrentCalibrationNavigator(DtmMethodArgument assiData, string assistentType)
            : base(assiData)
        {
            arg = assiData;

            this.assistentType = assistentType;

            picturePanelHeight = 200;
            labelId = "devB_sId_349"; // "Stromausgang abgleichen ";
            userInputDistance = "0";

            downloadRequest = DownloadRequestMode.no;
        }

        protected override AssiStep getFirstStep(object assiData)
        {
            DtmMethodArgument arg = assiData as DtmMethodArgument;
            AssiStep result = null;

            result = new AssiStep("stepIntro", 1);
            

            return result;
        }

        /// <summary>
        /// Step numbers grow by one from the current step, so the chain runs stepIntro(1),
        /// stepPt1(2), stepPt2(3), final(4), and final is flagged as the last step. A name outside
        /// this chain returns null.
        /// </summary>
        protected override AssiStep getNextStep(object assiData)
        {
            DtmMethodArgument arg = assiData as DtmMethodArgument;
            AssiStep result = null;

            switch (CurrentStep.Name)
            {
                case "stepIntro":
                    result = new AssiStep("stepPt1", CurrentStep.No + 1);
                    break;

                case "stepPt1":
                    result = new AssiStep("stepPt2", CurrentStep.No + 1);
                    break;

                case "stepPt2":
                    result = new AssiStep("final", CurrentStep.No + 1);
                    result.LastStep = true;
                    break;
            }


            return result;
        }



        protected override int MaxSteps
        {
            get { return 1; }
        }

        public override IPageInterface getPageControl()
        {
            switch (CurrentStep.Name)
            {
                case "stepIntro":
                    return new CurrentCalibrationIntro();

                // Both measuring points get a new instance of the same input page class.
                case "stepPt1":
                    return new CurrentCalibrationUserInput();

                case "stepPt2":
                    return new CurrentCalibrationUserInput();

                case "final":
                    return new CurrentCalibrationFinal();
            }
            // An unknown step name falls back to a generic page instead of null.
            return new genericPage();

        }

        /// <summary>
        /// Held as a string, so the pages that share it read and write text.
        /// </summary>
        public string UserInputDistance
        {
            get { return userInputDistance; }
            set { userInputDistance = value; }
        }

        
    }
}
