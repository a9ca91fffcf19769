/*
 * Defines a two-step assistant: "step1" first, then "stepFinal", which is flagged as the last
 * step. Each override branches on CurrentStep.Name to pick either the following step or the page
 * control to show.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

    public class EchoCurveStorageNavigator : AssiNavigator
    {
        public EchoCurveStorageNavigator(DtmMethodArgument assiData, string assistentType)
            : base(assiData, assistentType)
        {            
            DtmMethodArgument assiParam = assiData;
            this.labelId = "chris_sId_447";            
        }
        protected override AssiStep getFirstStep(object assiData)
        {
            AssiStep retStep = null;
#region DevicePresetting
            retStep = new AssiStep("step1", 1, "");
#endregion

            return retStep;
        }

        protected override AssiStep getNextStep(object assiData)
        {
			DtmMethodArgument assiParam = assiData as DtmMethodArgument;
			AssiStep retStep = null;

			switch (this.CurrentStep.Name) 
			{
                case "step1":
					// The final step's number is CurrentStep.No + 1, so from step 1 it becomes 2,
					// matching MaxSteps; any step name other than "step1" yields a null next step.
					retStep = new AssiStep("stepFinal", this.CurrentStep.No + 1, "");
					retStep.LastStep = true;
					break;
			}

			return retStep;
        }

        protected override int MaxSteps
        {
            get
            {
                return 2;
            }
        }

        public override IPageInterface getPageControl()
		{
			switch (this.CurrentStep.Name) 
			{
				case "step1":
					return new DeviceTrendP3Page2();
                case "stepFinal":
					return new DeviceTrendPageFinal();
			}
			// A step name with no page mapping yields null.
			return null;
		}
    }
}
