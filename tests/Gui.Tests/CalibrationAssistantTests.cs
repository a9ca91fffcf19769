/*
 * Walks the calibration navigator step by step without any form, checking the page control each
 * step yields, with the calibration mode read from the instance data.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class CalibrationAssistantTests
    {
        // The calibration mode picks the static weight page; the final page ends the assistant.
        [Fact]
        public void StaticModeRunsThroughStaticWeightPage()
        {
            InstanceVariables data = new InstanceVariables();
            // Mode 1 is the value this test expects to choose the static weight page.
            data.Variables.Add(new InstanceVariable("WeighCalibrationMode", InstanceVariables.InstanceDataTypes.Int) { ValueInt = 1 });
            DtmMethodArgument arg = new DtmMethodArgument(data, new DtmContext(), null);
            CalibrationNavigator nav = new CalibrationNavigator(arg, "StartCalibrationAssistent");
            nav.Initialize(arg);

            Assert.IsType<CalibrationInfo>(nav.getPageControl());
            nav.NextStep(arg);
            Assert.Equal("stepGetCounts", nav.CurrentStep.Name);
            nav.NextStep(arg);
            Assert.IsType<CalibrationWeightStatic>(nav.getPageControl());
            nav.NextStep(arg);
            Assert.True(nav.CurrentStep.LastStep);
            Assert.IsType<CalibrationFinal>(nav.getPageControl());
            // NextStep on the last step returns 0 and does not move on.
            Assert.Equal(0, nav.NextStep(arg));
        }
    }
}
