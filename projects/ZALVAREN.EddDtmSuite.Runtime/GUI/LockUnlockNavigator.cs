/*
 * Steers the lock/unlock assistant through its steps. The constructor picks a starting SIL action
 * from the device's lock state; getFirstStep and getNextStep then build each next step from the
 * current step, the lock state, the assistant type and that action; and getPageControl creates the
 * page for each step. Pages share state through SilAction, InputPin, verifyData and
 * LockedForVerify, so the path taken depends on what earlier pages stored. For example, a verify
 * page that sets the action to verificationFailed sends the next step to the matching error page,
 * which ends the assistant.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.sgControls;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LockUnlockNavigator : AssiNavigator
	{
		private SilFunctions.Actions action;
		private string inputPin;
		private bool lockedForVerify;
		
		/// <summary>
		/// Holds the locking result kept for the serial-number step, where it decides whether a
		/// function check follows; it starts as null.
		/// </summary>
		internal CsrLocking verifyData;
		
		public LockUnlockNavigator(DtmMethodArgument assiData, string assistentType) : base(assiData,assistentType)
		{

			verifyData = null;
			inputPin = "";
            downloadRequest = DownloadRequestMode.no;
			// A lock state not listed here leaves action at the enum's default value and leaves
			// lockedForVerify false.
			switch (assiData.Context.OnlineInfo.LockState)
			{
				case DtmContext.DeviceLockStates.Unlocked :
					action = SilFunctions.Actions.maskShow;
				break;

				case DtmContext.DeviceLockStates.Locked :
					action = SilFunctions.Actions.onlyCheck;
				break;

				case DtmContext.DeviceLockStates.SILLocked :
					action = SilFunctions.Actions.unlock;
				break;

				case DtmContext.DeviceLockStates.silUnlocked :
					action = SilFunctions.Actions.maskShow;
				break;

				// In the verify state, the unlock assistant starts from the mask and the other
				// assistants unlock. The flag later makes the function-check step end on its
				// "later" page.
				case DtmContext.DeviceLockStates.lockedForVerify :
					if (this.assistentType == AssiTypes.StartUnlockAssistent)
						action = SilFunctions.Actions.maskShow;
					else
						action = SilFunctions.Actions.unlock;

					lockedForVerify = true;
				break;
			}
		}

		protected override AssiStep getFirstStep(object assiData)
		{
			DtmMethodArgument arg = assiData as DtmMethodArgument;
			DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			AssiStep step = null;

			// The header text is chosen by the namespace's functions from the action picked in the
			// constructor.
			labelId = functions.LockHeaderTextIdAction(arg,action);

            // Any other assistant type gets a null first step.
            if (this.assistentType == AssiTypes.StartLockAssistent
                || this.assistentType == AssiTypes.StartSilLockAssistent
                || this.assistentType == AssiTypes.StartUnlockAssistent
                || this.assistentType == AssiTypes.StartLockedForVerifyAssistent)             
			{
				if (this.assistentType == AssiTypes.StartLockedForVerifyAssistent)
					step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyString, 1);
				else
				{
					step = new AssiStep(Parameter.Steps.General.stepPin,1);
					
					switch (arg.Context.OnlineInfo.LockState) 
					{
						// For a device that is already Locked or Unlocked, the PIN page is the
						// only step.
						case DtmContext.DeviceLockStates.Locked :
						case DtmContext.DeviceLockStates.Unlocked :
							step.LastStep = true;
						break;
					}
				}
			}
			return step;
		}

		protected override AssiStep getNextStep(object assiData)
		{
			DtmMethodArgument arg = assiData as DtmMethodArgument;
			AssiStep step = null;
			// Each new step is numbered CurrentStep.No + 1, and error, final or unlisted steps
			// return null to end the assistant. For example, if stepPin is No 1 and the device is
			// SILLocked, the default branch gives stepVerifyString as No 2.
			switch (CurrentStep.Name) 
			{
				case Parameter.Steps.General.stepPin :
					switch (arg.Context.OnlineInfo.LockState)
					{
						case DtmContext.DeviceLockStates.Unlocked :
						case DtmContext.DeviceLockStates.silUnlocked :
							step = new AssiStep(Parameter.Steps.General.stepUnlockInfo,CurrentStep.No + 1);
							step.LastStep = true;
						break;
						case DtmContext.DeviceLockStates.lockedForVerify :
							if (this.assistentType == AssiTypes.StartUnlockAssistent)
							{
								step = new AssiStep(Parameter.Steps.General.stepUnlockInfo,CurrentStep.No + 1);
								// Unlocking from the verify state skips verification; verificationFailed
								// makes the final page send the cancel-style command.
								action = SilFunctions.Actions.verificationFailed;
								step.LastStep = true;
							}
							else
								step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyString,CurrentStep.No + 1);
						break;
						// This covers SILLocked and any other state that still needs the
						// verification chain.
						default :
							step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyString,CurrentStep.No + 1);
						break;
					}

					break;
				case Parameter.Steps.LockUnlock.stepVerifyString :
					// action is set to verificationFailed while a verify page is cancelled or fails, so each
					// verify step then branches to its matching error page as the last step.
					if (action == SilFunctions.Actions.verificationFailed) 
					{
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyStringError,CurrentStep.No + 1);
						step.LastStep = true;
					}
					else
						if (arg.Context.Plattform == "P3")
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifySnr,CurrentStep.No + 1);
					else
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerify,CurrentStep.No + 1);
					break;
				case Parameter.Steps.LockUnlock.stepVerifyStringError :
					break;
				case Parameter.Steps.LockUnlock.stepVerifySnr :
					if (action == SilFunctions.Actions.verificationFailed) 
					{
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifySnrError,CurrentStep.No + 1);
						step.LastStep = true;
					}
					else
					{
						CsrLocking csrLocking = verifyData;
						// With no stored verify data, or no function check required, the path goes
						// straight to stepVerify.
						if (csrLocking != null)
						    if (csrLocking.FunctionCheckRequired == 1)
							    step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyFunction,CurrentStep.No + 1);
						    else
							    step = new AssiStep(Parameter.Steps.LockUnlock.stepVerify,CurrentStep.No + 1);
						else 
							step = new AssiStep(Parameter.Steps.LockUnlock.stepVerify,CurrentStep.No + 1);
					}
					break;

				case Parameter.Steps.LockUnlock.stepVerifyFunction :
					// The verify state wins over a failure: the function check then ends on the
					// "later" page, even if the action is verificationFailed.
					if (LockedForVerify) 
					{
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyFunctionLater,CurrentStep.No + 1);
						step.LastStep = true;
					}
					else
						if (action == SilFunctions.Actions.verificationFailed) 
					{
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyFunctionError,CurrentStep.No + 1);
						step.LastStep = true;
					}
					else
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerify,CurrentStep.No + 1);
					break;
				
				case Parameter.Steps.LockUnlock.stepVerify :
					if (action == SilFunctions.Actions.verificationFailed)
					{
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyError,CurrentStep.No + 1);
						step.LastStep = true;
					}
					else
					{
						step = new AssiStep(Parameter.Steps.LockUnlock.stepVerifyFinal,CurrentStep.No + 1);
						step.LastStep = true;
					}
					break;
				 
				// Error and final steps have no successor, so null ends the assistant.
				case Parameter.Steps.LockUnlock.stepVerifyError :
					break;
				
				case Parameter.Steps.LockUnlock.stepVerifyFinal :
					break ;
					
				}

			return step;

		}

		protected override int MaxSteps
		{
			get 
			{
				// The maximum is fixed at three, whatever lock state or assistant type applies.
				return 3;
			}
		}


		public override IPageInterface getPageControl()
		{
            switch (CurrentStep.Name)
            {
                case Parameter.Steps.General.stepPin:
                    return new LockUnlockPin();

                // Both the unlock-info step and the verify-final step use LockUnlockFinal, which
                // checks the step name to choose between sending this navigator's action and
                // confirming a verification.
                case Parameter.Steps.General.stepUnlockInfo:
                    return new LockUnlockFinal();

                case Parameter.Steps.LockUnlock.stepVerifyString:
                    return new LockUnlockVerifyString();

                case Parameter.Steps.LockUnlock.stepVerifySnr:
                    return new LockUnlockVerifySnr();

                case Parameter.Steps.LockUnlock.stepVerifyFunction:
                    return new LockUnlockVerifyFunction();

                case Parameter.Steps.LockUnlock.stepVerify:
                    return new LockUnlockVerify();

                // Every error page and the "later" page share the LockUnlockInfo page.
                case Parameter.Steps.LockUnlock.stepVerifyStringError:
                case Parameter.Steps.LockUnlock.stepVerifySnrError:
                    return new LockUnlockInfo();

                case Parameter.Steps.LockUnlock.stepVerifyFunctionError:
                case Parameter.Steps.LockUnlock.stepVerifyFunctionLater:
                    return new LockUnlockInfo();

                case Parameter.Steps.LockUnlock.stepVerifyError:
                    return new LockUnlockInfo();

                case Parameter.Steps.LockUnlock.stepVerifyFinal:
                    return new LockUnlockFinal();
            }
            // An unknown step name gives no page.
            return null;
		}


		/// <summary>
		/// LockUnlockFinal reads this value, and verify steps branch on it once it is
		/// verificationFailed.
		/// </summary>
		public SilFunctions.Actions SilAction
		{
			get 
			{
				return action;
			}
			set 
			{
				action = value;
			}
		}

		/// <summary>
		/// LockUnlockFinal sends this together with SilAction on the unlock-info step; it starts
		/// empty.
		/// </summary>
		public string InputPin
		{
			get 
			{
				return inputPin;
			}
			set
			{
				inputPin = value;
			}
		}

		/// <summary>
		/// Set true by the constructor for the verify lock state; the function-check step reads it
		/// to choose the "later" page.
		/// </summary>
		public bool LockedForVerify
		{
			set 
			{
				lockedForVerify = value;
			}
			get 
			{
				return lockedForVerify;
			}

		}


	}

}
