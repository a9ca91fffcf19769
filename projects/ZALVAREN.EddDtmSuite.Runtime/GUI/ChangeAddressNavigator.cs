
/*
 * Defines a one-page assistant that shows the change-address action page for a device. The header
 * label depends on the device platform, and no download is requested. The single step exists only
 * for the "StartChangeAddressAssistent" type and is marked as the last step, so asking for a next
 * step afterwards yields null.
 */
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    public class ChangeAddressNavigator : AssiNavigator
    {
        public ChangeAddressNavigator(DtmMethodArgument assiData, string assistentType)
            : base(assiData, assistentType)
        {
            DtmMethodArgument arg = assiData;

            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

            // The platform is read from a sub-device id built from the context's device type id.
            if (id.Plattform == "P3")
                labelId = "devA_sId_120223_083119"; // "Geräteadresse ändern";
            else
                labelId = "devA_sId_239";

            downloadRequest = DownloadRequestMode.no;
        }

        protected override AssiStep getFirstStep(object assiData)
        {
            DtmMethodArgument arg = assiData as DtmMethodArgument;
            AssiStep result = null;

            // Any other assistant type leaves the result null, so no first step is produced.
            if (assistentType == "StartChangeAddressAssistent")
            {
                result = new AssiStep("step1", 1);
                result.LastStep = true;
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
                    result = null;
                    break;


            }
            return result;

        }

        protected override int MaxSteps
        {
            get { return 1; }
        }

        /// <summary>
        /// Pages are chosen by the current step's name, and an unknown name returns null.
        /// </summary>
        public override IPageInterface getPageControl()
        {
            switch (CurrentStep.Name)
            {
                case "step1":
                    return new ChangeAddressAction();
                    
            }
            return null;

        }

    }
}
