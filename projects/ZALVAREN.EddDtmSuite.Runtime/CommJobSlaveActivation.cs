/*
 * Drives a slave activation through a state machine that advances one step per doJob call. With
 * the PacmI2C connection state it downloads the requested activation value to SensorSystemConfig
 * element 1. It then uploads that element repeatedly until the first struct byte reads 0, and
 * takes the second byte as the resulting activation state. With any other connection state it
 * finishes successfully without communicating. If the reload flag is 1 it then resets change
 * counters and drives an embedded CommJobUploadBarP3 to completion, adopting its success, error
 * and variables. Entering doneOK or doneError only sets the state; the following call sets
 * progress to 100 and jobDone.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// CommJob class for (SensorSystemConfig) slave activation
    /// </summary>
    public class CommJobSlaveActivation : CommJob
    {
        /// <summary>
        /// The numeric values are used as progress step ids through (int)state, so waitingStep1
        /// matches the step added with id 1; reordering the members changes which progress step is
        /// reported.
        /// </summary>
        private enum States
        {
            notStarted,
            waitingStep1,
            waitingStep2,
            reload,
            waitingReload,
            doneOK,
            doneError
        }

        private States state;
        private int commStatus;
        /// <summary>
        /// Value to download, from the optional activation attribute (default 0). After a
        /// successful read-back it holds the second struct byte, and GetSpecificData returns it.
        /// </summary>
        private int activationState = 0;
        /// <summary>
        /// The reload runs only when the reload attribute is exactly 1; any other value, or none,
        /// skips it.
        /// </summary>
        private int reloadState = 0;
        /// <summary>
        /// Replaced by the reload job's variables after a successful reload; ActivationRequired and
        /// GetVariables read whatever it holds.
        /// </summary>
        private InstanceVariables devData;
        private Parameters parList;
        private Transactions transactionsList;
        private DtmContext context;
        private CommPacket comm;
        /// <summary>
        /// Created in the reload state and advanced by this job's own doJob calls rather than run
        /// separately.
        /// </summary>
        private CommJobUploadBarP3 reloadJob;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="initData">initialization data</param>
        /// <param name="commServer">NetCommWrapper object</param>
        /// <param name="devData">InstanceVariables object</param>
        /// <param name="parList">Parameters object</param>
        /// <param name="transactionsList">Transactions object</param>
        /// <param name="context">DtmContext object</param>
        /// <param name="dictionary">TextProvider object</param>
        public CommJobSlaveActivation(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.slaveActivation;
            state = States.notStarted;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(initData.SpecificData);


            // Both attributes are optional: a missing one leaves the field at 0, and a non-numeric
            // one makes Int32.Parse throw. Example: activation="1" reload="1" downloads 1 and
            // reloads afterwards.
            if (xDoc.DocumentElement.GetAttribute("activation") != "")
                activationState = Int32.Parse(xDoc.DocumentElement.GetAttribute("activation"));

            if (xDoc.DocumentElement.GetAttribute("reload") != "")
                reloadState = Int32.Parse(xDoc.DocumentElement.GetAttribute("reload"));
        }


        /// <summary>
        /// Do one step in the CommJob
        /// </summary>
        protected override void doJob()
        {
            // Cancellation sets jobDone in this same call, unlike the normal doneError path, which
            // needs one more call.
            if (releaseRequest)
            {
                //The Job was deleted 
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else
            {
                switch (state)
                {
                    case States.notStarted:
                        // Only the PacmI2C connection state performs the activation; otherwise the
                        // job moves to doneOK and commStatus keeps its initial value.
                        if (context.ConnectionState == DtmContext.ConnectionStates.PacmI2C)
                        {
                            Success = true;
                            progressData.StartPerc = 0;
                            progressData.EndPerc = 100;
                            // The progress text depends on whether the requested value is 0.
                            if (activationState == 0)
                                progressData.AddStep(1, 100, dictionary.Text("usr1_sId_130830_075540"));
                            else
                                progressData.AddStep(1, 100, dictionary.Text("usr1_sId_130830_075438"));


                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameterG3(1, "SensorSystemConfig", transactionsList, 1, 1, activationState);

                            state = States.waitingStep1;
                        }
                        else
                            state = States.doneOK;
                        break;
                    case States.waitingStep1:
                        // The state's ordinal is passed as the step id, together with the packet's
                        // own progress.
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                // Once the download succeeds, the same element is read back to
                                // learn when activation has finished.
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameterG3(1, "SensorSystemConfig", transactionsList, 1);
                                state = States.waitingStep2;
                            }
                            else if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            {
                                // For a VVO error code the message ends with the parameter status,
                                // for example ": E5" for status 5; other failures use a generic
                                // dictionary text.
                                lastError = dictionary.Text("usr1_sId_130725_101346") + ": E" + comm.GetParameterStatus(1).ToString();
                                state = States.doneError;
                            }
                            else
                            {
                                lastError = dictionary.Text("27023");
                                state = States.doneError;
                            }
                        }
                        break;

                    case States.waitingStep2:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                CommPacket.VvoStructElement[] data;
                                // Elements 0 and 1 are indexed without a length check, so the
                                // read-back struct must have at least two elements.
                                data = comm.ReadDataStructG3(1);
                                if (data[0].GetDataByte == 0) // activation done
                                {
                                    activationState = data[1].GetDataByte;
                                    if (reloadState == 1)
                                        state = States.reload;
                                    else
                                        state = States.doneOK;
                                }
                                else
                                {
                                    // still activating, try again
                                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                    // A fresh upload packet replaces the finished one and the
                                    // state stays waitingStep2, so reading repeats on the
                                    // following calls as long as the first byte is nonzero.
                                    comm.AddParameterG3(1, "SensorSystemConfig", transactionsList, 1);
                                    state = States.waitingStep2;

                                }
                            }
                            else if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            {
                                lastError = dictionary.Text("usr1_sId_130725_101346") + ": E" + comm.GetParameterStatus(1).ToString();
                                state = States.doneError;
                            }
                            else
                            {
                                lastError = dictionary.Text("27023");
                                state = States.doneError;
                            }

                        }
                        break;
                    case States.reload:
                        JobRequestData newInitData;
                        newInitData = new JobRequestData();
                        newInitData.JobType = CommJob.JobTypes.uploadGui;

                        // Change counters are reset through DtmMethodsBase, using the current
                        // devData and parList, before the reload job is built.
                        DtmMethodsBase.ResetChangeCounters(new DtmMethodArgument(devData, context, dictionary, 0, parList));

                        // The reload is an uploadGui job without SpecificData that shares this
                        // job's communication server, variables, parameter list and context.
                        reloadJob = new CommJobUploadBarP3(newInitData, commServer, devData, parList, transactionsList, context, dictionary);
                        state = States.waitingReload;
                        break;
                    case States.waitingReload:
                        // Each call advances the reload job by one step; this job stays in
                        // waitingReload until the inner job reports JobStates.done.
                        reloadJob.DoJob();
                        if (reloadJob.JobState == CommJob.JobStates.done)
                        {
                            Success = reloadJob.Success;
                            if (!Success)
                            {
                                lastError = reloadJob.GetLastError();
                                state = States.doneError;
                            }
                            else
                            {
                                state = States.doneOK;
                                devData = reloadJob.GetVariables();
                            }
                        }
                        break;

                    // The terminal states set progress to 100 and jobDone. Success is set to true
                    // here even on the non-PacmI2C path, where no transfer took place.
                    case States.doneOK:
                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = true;
                        jobDone = true;
                        break;
                    case States.doneError:
                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = false;
                        jobDone = true;
                        break;
                }
            }
        }


        /// <summary>
        /// Release all communication interfaces.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }


        /// <summary>
        /// Gets the CommServiceResult.
        /// </summary>
        /// <param name="res">CommServiceResult object</param>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // On OK the activation state is returned as text, and any other status becomes an
            // error carrying commStatus and lastError. A reload failure leaves commStatus at OK
            // from the read-back, so it still reports activationState.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                res.SpecificData = activationState.ToString();
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }


        /// <summary>
        /// Returns true if the slave activation variable was read from the device
        /// </summary>
        /// <returns>True if the slave activation variable has the status OnDevice</returns>
        public bool ActivationRequired()
        {
            bool requireActivation = false;
            InstanceVariable activation = devData.GetVariable("SensorSystemConfig_IsSlaveActive");
            // Activation counts as required only when the variable exists and its status is
            // validModified; a missing variable or any other status gives false.
            if (activation != null && activation.Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                requireActivation = true;
            return requireActivation;
        }


        /// <summary>
        /// Gets the dataset instance variables
        /// </summary>
        public override InstanceVariables GetVariables()
        {
            return devData;
        }


        /// <summary>
        /// Checks if the variables have changed
        /// </summary>
        public override bool VariablesChanged
        {
            get
            {
                 // Returns true regardless of the outcome, including on error or cancellation.
                 return true; 
            }
        }
    }
}
