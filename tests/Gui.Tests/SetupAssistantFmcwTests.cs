/*
 * Builds SetupAssiNavigatorFmcw on a data set holding only DeviceName and Serialnumber, and checks
 * its first two steps.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class SetupAssistantFmcwTests
    {
        // The FMCW setup assistant starts on the device data page and moves on to the application page.
        [Fact]
        public void FmcwSetupStepsFromDeviceDataToApplication()
        {
            InstanceVariables data = new InstanceVariables();
            data.Variables.Add(new InstanceVariable("DeviceName", InstanceVariables.InstanceDataTypes.Int));
            data.Variables.Add(new InstanceVariable("Serialnumber", InstanceVariables.InstanceDataTypes.Int));
            DtmMethodArgument arg = new DtmMethodArgument(data, new DtmContext { DeviceTypeId = "20063" }, null);
            SetupAssiNavigatorFmcw nav = new SetupAssiNavigatorFmcw(arg, "SetupAssistent");
            nav.Initialize(arg);

            // The cast reaches the base class's CurrentStep, which has a Name. The derived type's
            // CurrentStep, compared with 2 below, is a step number instead.
            Assert.Equal("deviceData", ((AssiNavigator)nav).CurrentStep.Name);
            nav.NextStep(arg);
            Assert.Equal("application", ((AssiNavigator)nav).CurrentStep.Name);
            Assert.Equal(2, nav.CurrentStep);
        }
    }
}
