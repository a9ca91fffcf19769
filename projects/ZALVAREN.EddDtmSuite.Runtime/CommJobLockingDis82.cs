/*
 * Locks or unlocks a device after checking a PIN, as a state machine that advances one step per
 * doJob call. The constructor parses the action, pin and verifyResult attributes from the request
 * XML and records the current lock state. The steps write the PIN in a download packet whose index
 * bytes depend on the current lock state, and cache the PIN in the instance variables once it is
 * accepted. They then repeat an upload read until the device confirms the new state or 60 seconds
 * pass. GetSpecificData turns the final commStatus, success flag and lock state into a CsrLocking
 * result.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Job to execute the locking/unlocking function of the device (myid 0x82)
    /// </summary>
    public class CommJobLockingDis82 : CommJob
    {

        /// <summary>
        /// The success order is notStarted, checkPin, waitLockUnlock, initAction, checkAction,
        /// doneOK; a rejected PIN on an unlocked device also ends in doneOK.
        /// </summary>
        private enum States
        {
            notStarted,					//just started
            checkPin,					//check the user password
            waitLockUnlock,
            initAction,					//init the actual (writing to device)
            checkAction,				//poll the device: finished?
            doneOK,
            doneError
        };

        private States state;

        /// <summary>
        /// Parsed from the request and echoed in the result and in VariablesChanged; the lock or
        /// unlock direction sent to the device is chosen from the current lock state instead.
        /// </summary>
        private SilFunctions.Actions action;
        /// <summary>
        /// Parsed with DtmMethodsBase.IntParse and written to the device in checkPin.
        /// </summary>
        private int pin;
        private bool verifyResult;
        //Result if action was successful
        private bool actionSuccessful;

        private DtmContext context;

        /// <summary>
        /// This is the lock state reported in the result. It starts as the state at construction
        /// and flips only when checkAction gets the expected answer.
        /// </summary>
        private DtmContext.DeviceLockStates silState;
        private InstanceVariables devData;
        private Parameters parList;

        //Variable with all transactions (transports)
        private Transactions transactionsList;
        private int commStatus;				//result code
        private CommPacket comm;

        /// <summary>
        /// Created here but replaced in initAction, so the 60 seconds count from the start of
        /// polling, not from job creation.
        /// </summary>
        TimeoutCheck timeout;


        public CommJobLockingDis82(JobRequestData initData, NetCommWrapper commServer, DtmContext context, InstanceVariables devData, Parameters parList, Transactions transactionsList, TextProvider dictionary) : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.lockingDis82;

            state = States.notStarted;

            this.context = context;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;

            XmlDocument parser = new XmlDocument();
            parser.LoadXml(initData.SpecificData);
            // int.Parse throws on a missing or non-numeric action attribute, so construction fails
            // in that case.
            action = (SilFunctions.Actions)int.Parse(parser.DocumentElement.GetAttribute("action"));
            pin = DtmMethodsBase.IntParse(parser.DocumentElement.GetAttribute("pin"));
            // Only the exact value "1" sets verifyResult.
            verifyResult = parser.DocumentElement.GetAttribute("verifyResult") == "1";

            silState = context.OnlineInfo.LockState;

            timeout = new TimeoutCheck(60);
        }

        protected override void doJob()
        {
            // Cancel skips the done states, so progress is not set to 100 and commStatus is
            // unchanged. A cancel before any packet finishes leaves it at 0, and GetSpecificData
            // then takes its success branch with actionSuccessful false.
            if (releaseRequest) //user has requested to release the job --> stop in any state
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else
                switch (state)
                {
                    //---------------
                    //Start
                    //---------------
                    case States.notStarted:
                        // Registers the progress step before any packet is created.
                        progressData.AddStep(2, 50, dictionary.Text("dev_sId_585"));
                        state = States.checkPin;
                        break;
                    //---------------
                    //Check PIN
                    //---------------
                    case States.checkPin:
                        //Write transand check pin...
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        // The index bytes depend on the lock state: "0,3" when unlocked and "0,1"
                        // when locked. In any other state the packet gets no parameter and is
                        // still polled in waitLockUnlock.
                        switch (context.OnlineInfo.LockState)
                        {
                            case DtmContext.DeviceLockStates.Unlocked:
                                comm.AddParameter(1, 138, true, IndexBytes("0,3"));
                                comm.SetData(1, pin);
                                break;
                            case DtmContext.DeviceLockStates.Locked:
                                comm.AddParameter(1, 138, true, IndexBytes("0,1"));
                                comm.SetData(1, pin);
                                break;
                        }
                        state = States.waitLockUnlock;
                        break;

                    case States.waitLockUnlock:
                        // The state number is the progress step, filled in by the packet's own
                        // progress.
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        // Until the packet completes, the state stays here and the next doJob call
                        // polls again.
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == 0)//Pin is OK, continue...
                            {
                                //Cache Pin "daily use"
                                devData.GetVariable("Pin").ValueInt = pin;
                                state = States.initAction;
                            }
                            else if (context.OnlineInfo.LockState == DtmContext.DeviceLockStates.Unlocked)
                            {
                                commStatus = 0; //prevent CFR show result!
                                lastError = dictionary.Text("dev_sId_270");
                                // GetSpecificData therefore sets res.Success to 1 and data.Success
                                // to false for this case. lastError is set but not reported,
                                // because the success branch ignores it.
                                actionSuccessful = false;
                                state = States.doneOK;
                            }
                            else
                            {
                                lastError = dictionary.Text("dev_sId_270");
                                // On a locked device the nonzero commStatus is kept, so it becomes
                                // the reported error code with this text.
                                state = States.doneError;
                            }
                        }
                        break;

                    //---------------
                    //Start
                    //---------------
                    case States.initAction:
                        // The new upload packet replaces the PIN packet; comm always refers to the
                        // latest packet, which Release frees.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, 137, true, IndexBytes("0,0"));//select right here...
                        // The 60 second window starts here and covers every poll of the action.
                        timeout = new TimeoutCheck(60);
                        state = States.checkAction;
                        break;

                    //---------------
                    //Check Action
                    //---------------
                    case States.checkAction:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == 0)//Action done
                            {
                                // The device answers with the command mask index; the expected
                                // value is 0 when locking an unlocked device and 1 when unlocking
                                // a locked one. Any other lock state ends the job with an error.
                                switch (context.OnlineInfo.LockState)
                                {
                                    case DtmContext.DeviceLockStates.Unlocked:
                                        if (comm.GetDataInt(1) == 0)
                                        {
                                            // Only silState is set to the opposite state;
                                            // context.OnlineInfo.LockState is not changed here.
                                            silState = DtmContext.DeviceLockStates.Locked;
                                            actionSuccessful = true;
                                            state = States.doneOK;
                                        }
                                        else
                                        {
                                            lastError = dictionary.Text("dev_sId_270");
                                            state = States.doneError;
                                        }
                                        break;

                                    case DtmContext.DeviceLockStates.Locked:
                                        if (comm.GetDataInt(1) == 1) //LockUnlock Cmd Mask Index
                                        {
                                            silState = DtmContext.DeviceLockStates.Unlocked;
                                            actionSuccessful = true;
                                            state = States.doneOK;
                                        }
                                        else
                                        {
                                            lastError = dictionary.Text("dev_sId_270");
                                            state = States.doneError;
                                        }
                                        break;

                                    default:
                                        lastError = dictionary.Text("dev_sId_270");
                                        state = States.doneError;
                                        break;
                                }
                            }
                            else//Error?
                            {
                                //while in process device says NotOkay...
                                if (timeout.TimeOver == true)
                                {
                                    // commStatus keeps the last nonzero status, which becomes the
                                    // reported code with this text.
                                    lastError = dictionary.Text("7808");
                                    state = States.doneError;
                                }
                                else
                                {
                                    // Before the timeout, a nonzero status means retry rather than
                                    // fail: a fresh packet with the same read is built and polled
                                    // from the next doJob call.
                                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                    comm.AddParameter(1, 137, true, IndexBytes("0,0"));
                                }
                            }
                        }
                        break;

                    //---------------
                    //Done with error
                    //---------------
                    case States.doneError:
                        // Both end states set progress to 100 and jobDone; only Success differs.
                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = false;
                        jobDone = true;
                        break;

                    //---------------
                    //Done
                    //---------------
                    case States.doneOK:
                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = true;
                        jobDone = true;
                        break;
                }  //end switch case
        }

        public override void Release()
        {
            // Only the current packet is released; packets replaced during retries are not
            // referenced anymore.
            if (comm != null) comm.Release();
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            CsrLocking data = new CsrLocking();

            data.Action = action;

            // commStatus 0 covers more than a confirmed action. A mismatch in checkAction, or an
            // unsupported lock state, ends in doneError with commStatus 0 and is reported here
            // with res.Success 1 and data.Success false.
            if (commStatus == 0)
            {
                data.Success = actionSuccessful;
                data.State = silState; //update the lock state
                res.SpecificData = data;
                res.Success = 1;
            }
            else
            {
                data.Success = false;
                res.SpecificData = data;
                // The code is the raw status, for example "4" for status 4, with lastError as the
                // message.
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
                res.Success = 0;
            }
        }

        public override InstanceVariables GetVariables()
        {
            // Returns devData, which holds the PIN cached after a successful PIN check.
            return devData;
        }

        public override bool VariablesChanged
        {
            get
            {
                // This depends only on the requested action, not on the outcome, so a failed lock
                // or unlock still reports changed variables.
                return action == SilFunctions.Actions.unlock || action == SilFunctions.Actions.@lock;
            }
        }
    }

}
