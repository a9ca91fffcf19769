/*
 * Drives the current calibration and offset correction navigators directly, without any form. Each
 * test initializes a navigator, calls NextStep and PrevStep, and checks the current step's name,
 * the page control it yields and the flags on the last step. The offset correction path depends on
 * the platform in the DtmContext, which the navigator reads as each step is chosen.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class CurrentOffsetAssistantTests
    {
        // Intro, both calibration points on one input page, then the final page ends the assistant without a download.
        [Fact]
        public void StepsThroughIntroTwoPointsAndFinal()
        {
            DtmMethodArgument arg = new DtmMethodArgument(new InstanceVariables(), new DtmContext(), null);
            CurrentCalibrationNavigator nav = new CurrentCalibrationNavigator(arg, "StartCurrentCalibrationAssistent");
            nav.Initialize(arg);

            Assert.IsType<CurrentCalibrationIntro>(nav.getPageControl());
            nav.NextStep(arg);
            Assert.Equal("stepPt1", nav.CurrentStep.Name);
            Assert.IsType<CurrentCalibrationUserInput>(nav.getPageControl());
            nav.NextStep(arg);
            Assert.Equal("stepPt2", nav.CurrentStep.Name);
            nav.NextStep(arg);
            Assert.True(nav.CurrentStep.LastStep);
            Assert.IsType<CurrentCalibrationFinal>(nav.getPageControl());
            // On the last step NextStep returns 0, and the assistant asks for no download.
            Assert.Equal(0, nav.NextStep(arg));
            Assert.Equal(AssiNavigator.DownloadRequestMode.no, nav.DownloadRequest);
        }

        // Offset correction: P2 devices pass step3 and Back from step4 skips it; P3 devices go straight to step4.
        [Fact]
        public void OffsetCorrectionStep3OnlyForP2AndSkippedOnBack()
        {
            // A DtmContext with no platform set takes the same path as P2 and passes through
            // step3.
            DtmContext context = new DtmContext();
            DtmMethodArgument arg = new DtmMethodArgument(new InstanceVariables(), context, null);
            OffsetCorrection nav = new OffsetCorrection(arg, "StartOffsetCorrectionAssistent");
            nav.Initialize(arg);
            nav.NextStep(arg);
            nav.NextStep(arg);
            Assert.Equal("step3", nav.CurrentStep.Name);
            nav.NextStep(arg);
            Assert.Equal("step4", nav.CurrentStep.Name);
            nav.PrevStep();
            Assert.Equal("step2", nav.CurrentStep.Name);

            // The platform is changed on the same context object after Initialize, and the next
            // NextStep from step2 already skips step3. So the platform is read when the step is
            // chosen, not kept from the start.
            context.Plattform = "P3";
            nav.NextStep(arg);
            Assert.Equal("step4", nav.CurrentStep.Name);
            nav.NextStep(arg);
            Assert.True(nav.CurrentStep.LastStep);
            // Stepping back is blocked once the last step is reached.
            Assert.True(nav.BlockStepBack);
        }

        // Back from step4 skips step3 once; a second Back goes on from step2 to step1.
        [Fact]
        public void OffsetCorrectionBackTwiceFromStep4ReachesStep1()
        {
            DtmMethodArgument arg = new DtmMethodArgument(new InstanceVariables(), new DtmContext(), null);
            OffsetCorrection nav = new OffsetCorrection(arg, "StartOffsetCorrectionAssistent");
            nav.Initialize(arg);
            nav.NextStep(arg);
            nav.NextStep(arg);
            nav.NextStep(arg);
            Assert.Equal("step4", nav.CurrentStep.Name);
            nav.PrevStep();
            Assert.Equal("step2", nav.CurrentStep.Name);
            // PrevStep returns 1 here, with step1 now current.
            Assert.Equal(1, nav.PrevStep());
            Assert.Equal("step1", nav.CurrentStep.Name);
        }
    }
}
