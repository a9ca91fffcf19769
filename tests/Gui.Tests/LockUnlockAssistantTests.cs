/*
 * Walks LockUnlockNavigator through the SIL lock assistant for a context whose lock state is
 * SILLocked. The state is set before Initialize, and after Initialize SilAction is unlock. Each
 * NextStep then advances CurrentStep, and getPageControl returns the page control for the current
 * step.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class LockUnlockAssistantTests
    {
        // A SIL locked device is unlocked through PIN, verify string, verify and final page.
        [Fact]
        public void SilLockedDeviceStepsThroughVerifyPages()
        {
            DtmContext context = new DtmContext();
            context.OnlineInfo.LockState = DtmContext.DeviceLockStates.SILLocked;
            DtmMethodArgument arg = new DtmMethodArgument(new InstanceVariables(), context, null);
            LockUnlockNavigator nav = new LockUnlockNavigator(arg, "StartSilLockAssistent");
            nav.Initialize(arg);

            // A SIL locked device gets the unlock action, and that action starts on the PIN page.
            Assert.Equal(SilFunctions.Actions.unlock, nav.SilAction);
            Assert.IsType<LockUnlockPin>(nav.getPageControl());
            nav.NextStep(arg);
            Assert.IsType<LockUnlockVerifyString>(nav.getPageControl());
            nav.NextStep(arg);
            Assert.IsType<LockUnlockVerify>(nav.getPageControl());
            nav.NextStep(arg);
            Assert.True(nav.CurrentStep.LastStep);
            Assert.IsType<LockUnlockFinal>(nav.getPageControl());
        }

        // Refusing the verify string leads to its error page as the last step.
        [Fact]
        public void RefusedVerifyStringEndsOnErrorPage()
        {
            DtmContext context = new DtmContext();
            context.OnlineInfo.LockState = DtmContext.DeviceLockStates.SILLocked;
            DtmMethodArgument arg = new DtmMethodArgument(new InstanceVariables(), context, null);
            LockUnlockNavigator nav = new LockUnlockNavigator(arg, "StartSilLockAssistent");
            nav.Initialize(arg);
            nav.NextStep(arg);
            // SilAction is set between two steps to act as a refused verify string. The following
            // NextStep then leads to the error step instead of the verify page.
            nav.SilAction = SilFunctions.Actions.verificationFailed;
            nav.NextStep(arg);
            Assert.Equal("stepVerifyStringError", nav.CurrentStep.Name);
            Assert.True(nav.CurrentStep.LastStep);
            Assert.IsType<LockUnlockInfo>(nav.getPageControl());
        }
    }
}
