/*
 * Performs a device reset as a state machine that the job queue moves forward one step on each
 * doJob call. The constructor reads the reset kind and the block selectors from the request XML,
 * and notStarted uses that kind to pick a path. The waiting states poll the current CommPacket or
 * HART communication and replace it whenever they build the next request; waits compare stored
 * timestamps with DateTime.Now rather than blocking. Most paths end with a full parameter reload
 * by a child upload job, while the totalizer and HART-flag paths finish right after their write.
 * Success, lastError, commStatus and a possibly replaced devData are read afterwards through
 * GetSpecificData and GetVariables.
 */
using System;
using System.Data.Common;
using System.Xml;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobResetPlics : CommJob
    {
        /// <summary>
        /// Member order matters because doJob passes (int)state to GetProgressInfo, and notStarted
        /// registers progress steps under keys 1, 8 and 11, which are the ordinals of waitingStep1,
        /// waitingReload and waitingTotalizer; inserting or reordering members would detach those
        /// steps from their states.
        /// </summary>
        private enum States
        {
            notStarted,
            waitingStep1,
            waitingStep2,
            waitingTime,
            initSilReset,
            waitingSilReset,
            waitingSilResetUpload,
            reload,
            waitingReload,
            waitAfterReboot,
            checkAfterReboot,
            waitingTotalizer,
            waitingVaporComp,
            waitingT6xAutoKonfigCheck1,
            waitingT6xAutoKonfigCheck2,
            waitingT6xAutoKonfigCheck3,
            waitingResetHartFlag,
            NewResetValues,
            waitingNewResetValues,
            doneOK,
            doneError
        }//State

        /// <summary>
        /// Current position in the state machine; only doJob changes it, and doneOK or doneError
        /// make the next call set jobDone.
        /// </summary>
        private States state;
        /// <summary>
        /// Status of the most recently finished packet poll, not of the whole job; GetSpecificData
        /// needs it to equal OK, together with Success, to report "ok".
        /// </summary>
        int commStatus = 0;

        /// <summary>
        /// Variable set handed to the reload job and replaced by that job's variables after a
        /// successful reload.
        /// </summary>
        private InstanceVariables devData;
        private Parameters parList;
        private Transactions transactionsList;
        private DtmContext context;

        /// <summary>
        /// The single packet in flight; each state that builds a new request overwrites it, so only
        /// the latest packet is polled and released.
        /// </summary>
        private CommPacket comm;
        private HartCommunication commHart;

        /// <summary>
        /// Decimal text of a JobActionIds value taken from the "id" attribute; it is compared as a
        /// string against each id's ToString and parsed only to choose the first progress step.
        /// </summary>
        private string resetType;
        private string blockNo;
        private string blockSel;
        /// <summary>
        /// Child upload job created in the reload state and driven synchronously from
        /// waitingReload.
        /// </summary>
        private CommJob reloadJob;
        /// <summary>
        /// Moment a pending delay ends; a state proceeds once this lies in the past.
        /// </summary>
        private DateTime waitTime;
        /// <summary>
        /// Deadline, 120 seconds after the reset acknowledgement, checked only by waitAfterReboot
        /// and the first auto-configuration check.
        /// </summary>
        private DateTime timeoutTime;

        public CommJobResetPlics(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData,
            Parameters parList, Transactions transactionsList, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = CommJob.JobTypes.reset;

            state = States.notStarted;

            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            // SpecificData must be XML with a root element carrying the id, blockNr and blockSel
            // attributes; malformed XML makes LoadXml throw and the job is never constructed.
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(initData.SpecificData);
            resetType = xmldoc.DocumentElement.GetAttribute("id");
            blockNo = xmldoc.DocumentElement.GetAttribute("blockNr");
            blockSel = xmldoc.DocumentElement.GetAttribute("blockSel");
        }//new

        /**
         *  The JobQueue calls this method repeatedly until jobDone is true.
         * Use member progress to write progress to the JobQueue.
         * Use member success to write the result
         */
        protected override void doJob()
        {
            // A cancel request overrides every state, including pending reloads, and ends the job
            // at once instead of waiting for the next doneError pass.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            switch (state)
            {
                case States.notStarted:
                    // Success starts true and is cleared by whichever later step fails, so
                    // GetSpecificData reflects only the final outcome.
                    Success = true;
                    progressData.StartPerc = 0;
                    progressData.EndPerc = 100;
                    // Only the first progress step depends on the reset kind; ResetTotalizer
                    // registers it under key 11 because its packet is polled in waitingTotalizer,
                    // not waitingStep1.
                    switch (DtmMethodsBase.IntParse(resetType))
                    {
                        case (int)ZalvarenSubDeviceId.JobActionIds.ResetT6x:
                            progressData.AddStep(1, 20, dictionary.Text("7153")); //Initializing... (waiting for Device Reset)
                            break;
                        case (int)ZalvarenSubDeviceId.JobActionIds.ResetTotalizer:
                            progressData.AddStep(11, 20, dictionary.Text("7153")); //Initializing... (waiting for Device Reset)
                            break;
                        default:
                            progressData.AddStep(1, 20, dictionary.Text("3361")); //Delivering order...
                            break;
                    }
                    progressData.AddStep(8, 80, dictionary.Text("6103")); //Uploading data from sensor
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // Reset kinds are matched in order: totalizer, offset-adjust-all, single
                    // totalizer, vapour compensation, PTB hardware, and otherwise the generic
                    // action item, which also covers ResetT6x.
                    if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetTotalizer).ToString())
                    {
                        // The all-totalizer reset writes fixed index values 1,1,2, while the
                        // single reset below puts 0 before the request's block number and
                        // selector, so only the single variant depends on blockNr and blockSel.
                        comm.AddParameter(1, 175, true, IndexBytes(string.Format("{0},{1},{2}", 1, 1, 2)));
                        comm.SetData(1, "0");
                        state = States.waitingTotalizer;
                    }
                    else if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetOffetAdjAll).ToString())
                    {
                        // Writing 1 to index 0 of the multidrop reset action starts the sequence
                        // that waitingT6xAutoKonfigCheck1 later waits on until the same index
                        // reads back 0.
                        comm.AddParameter(1, (int)ParListAddresses.ResetActionMultidrop, true, IndexBytes("0"));
                        comm.SetData(1, "1");
                        state = States.waitingStep1;
                    }
                    else if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetTotalizerSingle).ToString())
                    {
                        comm.AddParameter(1, 175, true, IndexBytes(string.Format("{0},{1},{2}", 0, blockNo, blockSel)));
                        comm.SetData(1, "0");
                        state = States.waitingTotalizer;
                    }
                    else if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetVaporCompFactor).ToString())
                    {
                        comm.AddParameter(1, (int)ParListAddresses.PropSelection, true, IndexBytes(string.Format("{0},{1}",53,32))); // FluidProperties, VaporisationConst 
                        comm.SetData(1, "1"); // 0 = factor, 1 = function
                        state = States.waitingVaporComp;
                    }
                    else if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetPtbHardware).ToString())
                    {
                        comm = null; // Delete this "Download" comm, because the Upload must be done. The Reset HART Flag do not need an Upload
                        // Only a parent bus reported as the exact string "HART" can take this
                        // path; any other bus ends the job with an error after the user closes the
                        // message.
                        if (commServer.GetBusTypeParent() == "HART")
                        {
                            commHart = commServer.NewHartCommunication(38);
                            state = States.waitingResetHartFlag;
                        }
                        else
                        {
                            context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("3428"), MessageBoxButtons.OK); // Not possible!\n\nPlease restart by switching OFF and ON again.
                            Success = false;
                            jobDone = true; //and exit
                            state = States.doneError;
                        }
                    }
                    else
                    {
                        // Generic path: the requested action id, block number and selector form
                        // the index, and writing 1 triggers the action, which waitingStep2 then
                        // confirms by reading the same item back.
                        comm.AddParameter(1, (int)ParListAddresses.ActionItem, true, IndexBytes(string.Format("{0},{1},{2}", resetType, blockNo, blockSel)));
                        comm.SetData(1, "1");
                        state = States.waitingStep1;
                    }
                    break;

                case States.waitingStep1:
                    // Progress is reported on each call, including calls where the packet is still
                    // running, so the bar advances during the transfer.
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);

                    // PollAsync returning false means the transfer is still running; the case
                    // simply exits and the queue calls doJob again later.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // After the acknowledgement, ResetT6x waits 30 seconds for a reboot,
                            // offset-adjust-all starts its auto-configuration checks, proTrac
                            // devices wait 3 seconds before reading back, and others read the
                            // action item back immediately; all branches set the 120-second
                            // deadline.
                            if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetT6x).ToString())
                            {
                                waitTime = DateTime.Now.AddSeconds(30.0);
                                state = States.waitAfterReboot;
                            }
                            else if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetOffetAdjAll).ToString())
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, (int)ParListAddresses.ResetActionMultidrop, true, IndexBytes("0"));
                                state = States.waitingT6xAutoKonfigCheck1;
                            }
                            else if (new ZalvarenSubDeviceId(context.DeviceTypeId).MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                            {
                                waitTime = DateTime.Now.AddSeconds(3.0);
                                state = States.waitingTime;
                            }
                            else
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, (int)ParListAddresses.ActionItem, true, IndexBytes(string.Format("{0},{1},{2}", resetType, blockNo, blockSel)));
                                state = States.waitingStep2;
                            }
                            //init timeout
                            timeoutTime = DateTime.Now.AddSeconds(120.0);
                        }
                        else
                        {
                            // A failed trigger ends the job directly, setting jobDone here instead
                            // of passing through doneError.
                            lastError = comm.GetErrorText();
                            Success = false;
                            jobDone = true;
                            state = States.doneError;
                        }
                    }

                    break;

                case States.waitingStep2:
                    if (comm.PollAsync())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1.0, jobType);
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // A read-back of "0" means the device has finished the action; any
                            // other value issues the same upload again, so this state repeats
                            // until the device clears the item or a communication error occurs.
                            if (comm.GetDataString(1) == "0") // Action Item:
                            {
                                DtmMethodArgument argv = new DtmMethodArgument(devData, context, dictionary);
                                // Once the device confirms the reset, the local change counters
                                // and parameter states are reset to match.
                                DtmMethodsBase.ResetChangeCountersAndParameterStates(argv);

                                ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(context.DeviceTypeId);

                                // The nested condition applies only to SIL devices doing an offset
                                // reset on Met6xx; the break leaves the switch early, skipping the
                                // fmcw and reload choice below.
                                if (context.OnlineInfo.SilDevice == 1)
                                    if (resetType == ((int)ZalvarenSubDeviceId.JobActionIds.ResetOffset).ToString() && subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
                                    {
                                        state = States.initSilReset;
                                        break;
                                    }

                                // fmcw devices get an extra write of new reset values before the
                                // reload; all other types reload directly.
                                if (subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
                                    state = States.NewResetValues;
                                else
                                    state = States.reload;
                            }
                            else
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, (int)ParListAddresses.ActionItem, true, IndexBytes(string.Format("{0},{1},{2}", resetType, blockNo, blockSel)));
                                state = States.waitingStep2;
                            }
                        }
                        else
                        {
                            // The error text combines the numeric status and the packet's message;
                            // for example, status 5 with message "timeout" gives "E5", a line
                            // break, then "timeout".
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            Success = false;
                            jobDone = true;
                            state = States.doneError;
                        }
                    }

                    break;

                case States.waitingTime:
                    // CompareTo returns -1 when waitTime is earlier than now, meaning the 3-second
                    // delay has passed.
                    if (waitTime.CompareTo(DateTime.Now) == -1)
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, (int)ParListAddresses.ActionItem, true, IndexBytes(string.Format("{0},{1},{2}", resetType, blockNo, blockSel)));
                        state = States.waitingStep2;
                    }
                    break;

                // Builds the SIL variant of the action-item trigger without polling; polling
                // starts in waitingSilReset on the next call.
                case States.initSilReset:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameter(1, (int)ParListAddresses.ActionItemExAT, true, IndexBytes(string.Format("{0},{1},{2}", resetType, blockNo, blockSel)));
                    comm.SetData(1, "1");
                    state = States.waitingSilReset;
                    break;

                case States.waitingSilReset:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // The SIL trigger was accepted; reading back ActionItemExAT confirms
                            // completion the same way waitingStep2 does for the normal action
                            // item.
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                            comm.AddParameter(1, (int)ParListAddresses.ActionItemExAT, true, IndexBytes(string.Format("{0},{1},{2}", resetType, blockNo, blockSel)));
                            state = States.waitingSilResetUpload;
                            //init timeout
                            timeoutTime = DateTime.Now.AddSeconds(120.0);
                        }
                        else
                        {
                            lastError = comm.GetErrorText();
                            Success = false;
                            jobDone = true;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.waitingSilResetUpload:
                    if (comm.PollAsync())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1.0, jobType);
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // Same completion rule as waitingStep2: "0" ends the SIL step, and any
                            // other value repeats the upload.
                            if (comm.GetDataString(1) == "0") // Action Item:
                            {
                                ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                                if (subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
                                    state = States.NewResetValues;
                                else
                                    state = States.reload;
                            }
                            else
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, (int)ParListAddresses.ActionItemExAT, true, IndexBytes(string.Format("{0},{1},{2}", resetType, blockNo, blockSel)));
                                state = States.waitingSilResetUpload;
                            }
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            Success = false;
                            jobDone = true;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.NewResetValues:
                    // One download packet carries two parameters: slot 1 gets a string value and
                    // slot 2 an integer value, and both are sent together before the reload.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameter(1, 91, true, IndexBytes(string.Format("1,0")));
                    comm.SetData(1, "1.1");
                    comm.AddParameter(2, 118, true, IndexBytes(string.Format("6,0,0")));
                    comm.SetData(2, 153);
                    state = States.waitingNewResetValues;
                    break;

                case States.waitingNewResetValues:
                    // Only the overall status is checked; on success the reload follows without
                    // any read-back.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            state = States.reload;
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            Success = false;
                            jobDone = true;
                            state = States.doneError;
                        }
                    }

                    break;

                case States.waitingVaporComp:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // The property selection must read back as 0 before reloading;
                            // otherwise it is uploaded again, so this state loops until it does or
                            // communication fails.
                            if (comm.GetDataInt(1) == 0)
                                state = States.reload;
                            else
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, (int)ParListAddresses.PropSelection, true, IndexBytes(string.Format("{0},{1}", 53, 32)));
                                state = States.waitingVaporComp;
                            }
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            Success = false;
                            jobDone = true;
                            state = States.doneError;
                        }
                    }

                    break;

                // The reload is a GUI-upload child job; its class is chosen first by measuring
                // type and, for Met6xx and Prad6x, by the exact device type id.
                case States.reload:
                    JobRequestData reload = new JobRequestData();
                    reload.JobType = CommJob.JobTypes.uploadGui;

                    switch (new ZalvarenSubDeviceId(context.DeviceTypeId).MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
                        case ZalvarenSubDeviceId.MeasuringTypes.Prad6x:
                            // Device type ids not listed here fall back to the general Met6xx
                            // upload job.
                            switch (context.DeviceTypeId)
                            {
                                // Modbus 160761&160762
                                case "160761":
                                case "160762":
                                    reloadJob = new CommJobUploadPlicsmobile(reload, commServer, devData, parList, transactionsList, context, dictionary, null);
                                    break;
                                case "160770":
                                    reloadJob = new CommJobUploadModbus(reload, commServer, devData, parList, transactionsList, context, dictionary, null);
                                    break;
                                case "160820":
                                    reloadJob = new CommJobUploadJobDis82(reload, commServer, devData, parList, transactionsList, context, dictionary, null);
                                    break;
                                default:
                                    reloadJob = new CommJobUploadMet6xx(reload, commServer, devData, parList, transactionsList, context, dictionary, null);
                                    break;
                            }
                            state = States.waitingReload;
                            break;

                        // p2w end
                        case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
                            reloadJob = new CommJobUploadProTrac(reload, commServer, devData, parList, transactionsList, context, dictionary, null);
                            state = States.waitingReload;
                            break;

                        // Any measuring type other than Met6xx, Prad6x and proTrac uses the P2
                        // upload job.
                        default:
                            reloadJob = new CommJobUploadP2(reload, commServer, devData, parList, transactionsList, context, dictionary, null);
                            state = States.waitingReload;
                            break;
                    }

                    break;

                case States.waitingReload:
                    // The child job runs one step per call of this job; its 0 to 100 percent
                    // progress is scaled to 0.0 to 1.0 for the reload progress step.
                    reloadJob.DoJob();
                    progress = progressData.GetProgressInfo((int)state, reloadJob.Progress.Percent / 100.0, jobType);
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
                            // On success the reloaded variable set replaces devData, which
                            // GetVariables then returns.
                            devData = reloadJob.GetVariables();
                        }
                    }
                    break;

                case States.waitAfterReboot:
                    // The 120-second deadline is checked before the delay, so a device that keeps
                    // failing the probe ends with the connection-problem text once the deadline
                    // passes, whatever retry delay is pending.
                    if (timeoutTime.CompareTo(DateTime.Now) == -1)
                    {
                        lastError = dictionary.Text("104"); // connection problem
                        state = States.doneError;
                    }
                    else if (waitTime.CompareTo(DateTime.Now) == -1)
                    {
                        state = States.checkAfterReboot;
                        // Reading the device tag serves as a probe to see whether the rebooted
                        // device answers again.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, (int)ParListAddresses.DeviceTag, true, IndexBytes(""));
                    }
                    break;

                case States.checkAfterReboot:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            state = States.reload;
                        else
                        {
                            // A failed probe is retried after 5 seconds; for example, probes at
                            // 30, 35 and 40 seconds continue until one succeeds or the 120-second
                            // deadline passes.
                            waitTime = DateTime.Now.AddSeconds(5.0);
                            state = States.waitAfterReboot;
                        }
                    }
                    break;

                case States.waitingTotalizer:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);

                    // A totalizer reset ends as soon as its write is acknowledged; no read-back or
                    // reload follows.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            state = States.doneOK;
                        else
                            state = States.doneError;
                    }

                    break;

                case States.waitingT6xAutoKonfigCheck1:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // A read-back of 0 means the multidrop reset has finished; only then
                            // is index 9 written to continue the auto-configuration.
                            if (comm.GetDataInt(1) == 0)
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                comm.AddParameter(1, (int)ParListAddresses.ResetActionMultidrop, true, IndexBytes("9")); 
                                comm.SetData(1, "1");
                                state = States.waitingT6xAutoKonfigCheck2;
                            }
                            else
                            {
                                // While the value is not yet 0, the read is repeated until the
                                // 120-second deadline; after that the job fails without setting
                                // lastError.
                                if (timeoutTime.CompareTo(DateTime.Now) == -1)
                                    state = States.doneError;
                                else
                                {
                                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                    comm.AddParameter(1, (int)ParListAddresses.ResetActionMultidrop, true, IndexBytes("0"));
                                    state = States.waitingT6xAutoKonfigCheck1;
                                }
                            }
                        }
                        else
                            state = States.doneError;
                    }
                    break;

                case States.waitingT6xAutoKonfigCheck2:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // After the second write is acknowledged, the job waits a fixed 60
                            // seconds before reloading.
                            waitTime = DateTime.Now.AddSeconds(60.0);
                            state = States.waitingT6xAutoKonfigCheck3;
                        }
                        else
                            state = States.doneError;
                    }
                    break;

                case States.waitingT6xAutoKonfigCheck3:
                    if (waitTime.CompareTo(DateTime.Now) == -1)
                        state = States.reload;
                    break;

                case States.waitingResetHartFlag:
                    // The HART path polls its own communication object rather than comm, which
                    // notStarted set to null for this reset kind.
                    if (commHart.PollAsync())
                    {
                        commStatus = commHart.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK) // Success
                            state = States.doneOK;
                        else
                            state = States.doneError;
                        // Dropped once finished so the object is not reused; Release only handles
                        // comm.
                        commHart = null;
                    }
                    break;

                // Both terminal states finish on the call after they are entered, setting the
                // final progress to 100 percent and jobDone.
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
        }//doJob

        /**
         *  Call this if user wants to cancel. Has to cleanup, when all work is done, the queue will
         * automatically remove this job.
         */
        public override void Release()
        {
            // Only the current packet is released; an active HART communication or child reload
            // job is not touched here.
            if (comm != null) comm.Release();
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Success alone is not enough for "ok": the last polled status must also be OK, and
            // otherwise both status and lastError go into the error info.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK && Success)
                res.SpecificData = "ok";
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        public override InstanceVariables GetVariables()
        {
            // Returns the reloaded variables after a successful reload, otherwise the set passed
            // to the constructor.
            return devData;
        }

        public override bool VariablesChanged
        {
            get
            {
                // Always true, so callers treat the variables as changed even when the job failed.
                return true;
            }
        }
    }//CommJobResetPlics
}
