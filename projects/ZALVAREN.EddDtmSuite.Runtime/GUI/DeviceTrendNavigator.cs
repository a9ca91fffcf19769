
/*
 * Drives the device-trend assistant, whose page sequence depends on two flags set once in the
 * constructor. One flag records whether the context platform is "P3", and the other whether the
 * sub-device id reports the proTrac measuring type. P3 and proTrac devices go step1, step2,
 * stepFinal, while other devices add step3 before stepFinal. getNextStep builds that chain, and
 * getPageControl maps each step name to the page class of the matching device family, checking P3
 * before proTrac. Both flags are internal, so other code in the assembly can read them.
 */
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    public class DeviceTrendNavigator : AssiNavigator
    {
        /// <summary>
        /// Set from the context platform. When this and isProTrac are both true, getPageControl
        /// uses the P3 pages.
        /// </summary>
        internal bool isP3 = false;
        internal bool isProTrac = false;

        public DeviceTrendNavigator(DtmMethodArgument assiData, string assistentType)
            : base(assiData, assistentType)
        {

            DtmMethodArgument arg = assiData;

            if (arg.Context.Plattform == "P3")
            {
                isP3 = true;
                labelId = "devA_sId_176"; // "Gerätetrend P3";
            }
            else 
            {
                isP3 = false;
                labelId = "2146"; // "Gerätetrend";
            }

            // The measuring type comes from the device type id, independently of the platform
            // check above.
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            
            if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                isProTrac = true;
            else
                isProTrac = false;
            
            
        }

        protected override AssiStep getFirstStep(object assiData)
        {
            DtmMethodArgument arg = assiData as DtmMethodArgument;
            AssiStep result = null;

            // Any other assistant type yields no first step, and the result stays null.
            if (assistentType == "StartDeviceTrendAssistent")
            {
                result = new AssiStep("step1", 1);
                
            }

            return result;
        }

        protected override AssiStep getNextStep(object assiData)
        {
            DtmMethodArgument arg = assiData as DtmMethodArgument;
            AssiStep result = null;

            switch (CurrentStep.Name)
            {
                case "step1":
                    result = new AssiStep("step2", CurrentStep.No + 1);
                    break;

                case "step2":
                    // Either flag skips step3. For example, a P3 device at step2 (No 2) moves to
                    // stepFinal with No 3, while a plain device goes to step3 (No 3) and then
                    // stepFinal (No 4).
                    if (isP3 || isProTrac)
                    {
                        result = new AssiStep("stepFinal", CurrentStep.No + 1);
                        result.LastStep = true;
                    }
                    else
                        result = new AssiStep("step3", CurrentStep.No + 1);
                    break;

                case "step3":
                    result = new AssiStep("stepFinal", CurrentStep.No + 1);
                    result.LastStep = true;
                    break;
            }


            return result;
        }

        protected override int MaxSteps
        {
            get 
            {
                return 3;
            }
        }

        /// <summary>
        /// Returns null when the step name has no page in the chosen family, such as step3 for a P3
        /// or proTrac device.
        /// </summary>
        public override IPageInterface getPageControl()
        {
            if (isP3)
            {
                switch (CurrentStep.Name)
                {
                    case "step1":
                        return new DeviceTrendP3Page1();

                    case "step2":
                        return new DeviceTrendP3Page2();

                    case "stepFinal":
                        return new DeviceTrendPageFinal();
                }
            }
            else if (isProTrac)
            {
                switch (CurrentStep.Name)
                {
                    case "step1":
                        return new DeviceTrendProTracPage1();

                    case "step2":
                        return new DeviceTrendProTracPage2();

                    case "stepFinal":
                        return new DeviceTrendPageFinal();
                }
            }
            else
            {
                switch (CurrentStep.Name)
                {
                    case "step1":
                        return new DeviceTrendPage1();

                    case "step2":
                        return new DeviceTrendPage2();

                    case "step3":
                        return new DeviceTrendPage3();

                    case "stepFinal":
                        return new DeviceTrendPageFinal();
                }
            }
            return null;

        }

        
    }
}
