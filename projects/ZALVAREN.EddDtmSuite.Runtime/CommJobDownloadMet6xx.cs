/*
 * Writes edited device parameters to a device of this family as a polled state machine, in which
 * every doJob call runs exactly one switch case and then returns. The path first reads the device
 * change counters, then writes the general parameters, reads trend-block actions and writes the
 * EB, FB, AB, MB, CB, PB and TB block groups. After that it saves the linearisation tables and
 * three files, writes the PIN through a plain or a SIL path, runs a radio follow-up write, stamps
 * a modification date and finally reloads the values through an upload job. The steps share the
 * fields items, comm, changeCounters and StateInitialized, so a step may only start after the step
 * before it has finished with them. Any failure moves to doneError, and the next call then marks
 * the job finished.
 */
using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Job driven by repeated doJob calls; it finishes only when a terminal state sets jobDone,
    /// either on the call after doneOk or doneError is reached or at once on a release request.
    /// </summary>
    public class CommJobDownloadMet6xx : CommJob
    {
        #region private enum States
        /// <summary>
        /// Most members come in pairs: one state that builds a packet or creates a helper object,
        /// and one wait state that polls it. The states are also cast to int as progress step keys,
        /// so AddStep and GetProgressInfo must name the same member.
        /// </summary>
        protected enum States
        {
            /// <summary>
            /// Entry state; the first doJob call registers the progress steps and creates the
            /// change counter loader here.
            /// </summary>
            notStarted,
            waitBaseData,

            preDownloadActions,
            waitPreDownloadActions,

            standardParameter,
            waitStandardParameter,

            actionTB,
            waitActionTB,

            /// <summary>
            /// The block groups run in the order EB, FB, AB, MB, CB, PB, TB, as the wait-state
            /// dispatch in doJob defines; this declaration order only gives the int values.
            /// </summary>
            initBlockParameterEB,
            initBlockParameterFB,
            initBlockParameterAB,
            initBlockParameterMB,
            initBlockParameterCB,
            initBlockParameterPB,
            initBlockParameterTB,

            waitBlockParameterEB,
            waitBlockParameterFB,
            waitBlockParameterAB,
            waitBlockParameterMB,
            waitBlockParameterCB,
            waitBlockParameterPB,
            waitBlockParameterTB,

            /// <summary>
            /// The MB deactivation and activation steps wrap the MB parameter write; they have no
            /// wait partner because each helper polls within its own state.
            /// </summary>
            initDnDeactivateMB,
            initDnActivateMB,

            initLinTable,
            waitLinTable,

            /// <summary>
            /// The three init and wait file states each handle one file number, which is passed to
            /// the file loader as itemNr.
            /// </summary>
            initFile1,
            initFile2,
            initFile3,
            waitFile1,
            waitFile2,
            waitFile3,

            initPin,
            waitPin,

            /// <summary>
            /// The SIL states replace initPin on SIL devices: the first packet reads relay and PIN
            /// values, and the second writes only the ones that differ.
            /// </summary>
            initLoadSilParameter,
            waitLoadSilParameter,
            initSilParameter,
            waitSilParameter,

            postDownloadActions,
            waitPostDownloadActions,

            modificationDate,
            waitModificationDate,

            reload,
            waitReload,

            /// <summary>
            /// Terminal states; each one sets the progress to 100 and jobDone on the call after it
            /// was entered.
            /// </summary>
            doneOk,
            doneError,

            uploadHartMasterMode,
            waitUploadHartMasterMode,
            
            waitDownloadHartMasterMode,
            downloadDisplayedValueSel,
            waitDownloadDisplayedValueSel
        }
        #endregion

        /// <summary>
        /// Current step; doJob reads it at every call, and the block helpers also set it to
        /// doneError on a failed packet.
        /// </summary>
        protected CommJobDownloadMet6xx.States state;
        /// <summary>
        /// Status of the packet that this job polled most recently; GetSpecificData reads it to
        /// choose between the success result and the error info.
        /// </summary>
        protected int commStatus;
        /// <summary>
        /// Name placed in the success result by GetSpecificData.
        /// </summary>
        protected string deviceName;
        /// <summary>
        /// Item list reused by every parameter step; each step clears it first, because
        /// getDownloadItemList only appends to the list it is given.
        /// </summary>
        protected ArrayList items;
        /// <summary>
        /// Per trend block, the value read in waitActionTB; a slot stays 0 when its read failed.
        /// </summary>
        int[] tbList;
        /// <summary>
        /// Number of the linearisation table currently handled; the table states count it up from
        /// its start value.
        /// </summary>
        int lintabNr;
        /// <summary>
        /// Counters read from the device in waitBaseData; every later decision about whether
        /// something changed depends on them.
        /// </summary>
        protected ChangeCounterArrayList changeCounters;
        /// <summary>
        /// Packet currently in use; each step that sends something replaces it, and Release
        /// releases whichever packet is stored last.
        /// </summary>
        protected CommPacket comm;
        /// <summary>
        /// Values to write; after a successful reload the field points to the reload job's
        /// variables instead.
        /// </summary>
        protected InstanceVariables devData;
        protected InstanceVariables devDataOld;
        /// <summary>
        /// Parameter descriptions; getDownloadItemList finds each variable's entry here by its ID
        /// and evaluates ReadOnly, version and order properties from it.
        /// </summary>
        protected ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList;
        /// <summary>
        /// Transaction descriptions, looked up by the parameter's TransactionName; only
        /// VvoTransaction entries produce download items.
        /// </summary>
        protected ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList;

        /// <summary>
        /// Device context that supplies the device type, the function namespace for
        /// MetScanPrMethods, and the online info with the SIL flag and firmware version.
        /// </summary>
        protected DtmContext context;
        /// <summary>
        /// Loader for one linearisation table; it is created anew for each table number, and
        /// Release cancels the one stored last.
        /// </summary>
        SpecialCommFunctionLintable lintab;

        /// <summary>
        /// Created in upload mode, because it reads the counters from the device rather than
        /// writing them.
        /// </summary>
        protected SpecialCommFunctionChangeCounterMet changeCounterLoader;
        /// <summary>
        /// Loader for the file that is currently being checked; each init file state overwrites it.
        /// </summary>
        protected SpecialCommFunctionFileLoader fileLoader;

        protected ArrayList postReadActions;
        /// <summary>
        /// Upload job run inside waitReload; this job calls its DoJob once per own step.
        /// </summary>
        private CommJobUploadMet6xx reloadJob;

        /// <summary>
        /// Helper that writes the modification date; it is polled in waitModificationDate.
        /// </summary>
        protected SpecialCommFunctionModificationDate modificationDate;

        /// <summary>
        /// Phase flag shared by the three two-phase helpers: false means the next call builds a
        /// packet, true means it polls it. Only one of these helpers may be in progress at a time.
        /// </summary>
        protected bool StateInitialized = false;
        /// <summary>
        /// Names recorded as changed by the general-parameter pass, in the form built by
        /// getDownloadItemList; the reload job receives this list.
        /// </summary>
        protected ArrayList changedParameterList;

        /// <summary>
        /// Set in notStarted from OnlineInfo.SilDevice equal to 1; any other value leaves it false.
        /// </summary>
        private bool isSil;
        /// <summary>
        /// Filled in waitLoadSilParameter and read in initSilParameter to pick which relay 3 values
        /// to write.
        /// </summary>
        private bool[] relais3ChangedSil;
        /// <summary>
        /// Same layout as the relay 3 array, for AB block 11.
        /// </summary>
        private bool[] relais4ChangedSil;
        /// <summary>
        /// Marks that the device PIN differs from devData; when set, the SIL packet also carries a
        /// PIN write.
        /// </summary>
        private bool pinChangedSil;

        /// <summary>
        /// The job stores devData by reference, so every step reads the caller's current values;
        /// only devDataOld is a separate copy.
        /// </summary>
        public CommJobDownloadMet6xx(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            // The job type is passed to every progress report and, through JobType, decides how
            // parameters without their own counter group are treated.
            jobType = initData.JobType;
            state = CommJobDownloadMet6xx.States.notStarted;
            deviceName = "";
            this.devData = devData;
            // A deep copy taken by serialising and deserialising, so later edits to devData do not
            // alter this snapshot of the values at job start.
            devDataOld = InstanceVariables.DeSerialize(devData.Serialize());
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            // No table loader exists until initLinTable runs, so Release checks for null.
            lintab = null;
            // Linearisation tables are numbered from 128 upward; the loop in initLinTable visits
            // 128 to LtCount + 127, so with LtCount 3 it checks tables 128, 129 and 130.
            lintabNr = 128;
            items = new ArrayList();
            changedParameterList = new ArrayList();

            // Stays false until notStarted reads the device's SIL flag.
            isSil = false;
        }

        /// <summary>
        /// Each call runs one case and returns, so a wait state that is not finished simply stays
        /// selected and polls again on the next call. Error paths only set doneError, and the job
        /// is flagged done one call later.
        /// </summary>
        protected override void doJob()
        {
            // Holds the letters of the block group for the current case; the item builders use it
            // as the group key in devData and as the block type on each item.
            string blockTypeId;

            // A release request is checked before every step, so cancellation takes effect at the
            // next poll whatever state the job is in; lastError is set to "Canceled" and the job
            // ends unsuccessful.
            if (releaseRequest)
            {
                state = CommJobDownloadMet6xx.States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            switch (state)
            {
                #region downVariables
                // Progress steps are registered once here; only the wait states that have a step
                // added contribute to the percentage, and the file and table steps depend on the
                // measurement type.
                case CommJobDownloadMet6xx.States.notStarted:
                    // Aktuellen Progressstatus ablegen.
                    progressData.StartPerc = 10;
                    // The weights sum to 5 + 5 + 30 + 40 + 10 = 90 for most devices; for
                    // ZalvarenFlow45, where only one file step is registered, they sum to 5 + 5 +
                    // 30 + 10 + 10 = 60.
                    progressData.AddStep((int)CommJobDownloadMet6xx.States.notStarted, 5, dictionary.Text("ProgressText69"));
                    progressData.AddStep((int)CommJobDownloadMet6xx.States.waitBaseData, 5, dictionary.Text("ProgressText69"));
                    progressData.AddStep((int)CommJobDownloadMet6xx.States.waitStandardParameter, 30, dictionary.Text("ProgressText69"));
                    // The sub-device id is derived from the context's device type id; only its
                    // measuring type is used here, to choose the progress steps.
                    ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                    // For this measurement type only the third file step is counted for progress;
                    // the state flow itself still passes through the table and the first two
                    // files.
                    if (zalvarenSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.ZalvarenFlow45)
                    {
                        progressData.AddStep((int)CommJobDownloadMet6xx.States.waitFile3, 10, dictionary.Text("7326"));
                    }
                    else
                    {
                        progressData.AddStep((int)CommJobDownloadMet6xx.States.waitLinTable, 10, dictionary.Text("4204"));
                        progressData.AddStep((int)CommJobDownloadMet6xx.States.waitFile1, 10, dictionary.Text("4359"));
                        progressData.AddStep((int)CommJobDownloadMet6xx.States.waitFile2, 10, dictionary.Text("4359"));
                        progressData.AddStep((int)CommJobDownloadMet6xx.States.waitFile3, 10, dictionary.Text("4359"));
                    }
                    progressData.AddStep((int)CommJobDownloadMet6xx.States.waitReload, 10, dictionary.Text("103"));

                    // A fixed 0.5 is passed in the second position here, whereas
                    // waitStandardParameter passes comm.GetProgress() in the same place.
                    progress = progressData.GetProgressInfo((int)this.state, 0.5, this.jobType);
                    // The loader reads counters for the general variables and the instance data;
                    // its results become changeCounters in waitBaseData.
                    changeCounterLoader = new SpecialCommFunctionChangeCounterMet(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, this.parList, transactionsList);
                    // SIL mode is fixed at job start; it decides whether the PIN goes through the
                    // SIL path and whether SIL CPU parameters of the AB blocks are skipped.
                    if(context.OnlineInfo.SilDevice == 1)
                        isSil = true;
                    state = CommJobDownloadMet6xx.States.waitBaseData;
                    break;

                case CommJobDownloadMet6xx.States.waitBaseData:
                    // The loader is polled once per call; until its state reaches done, the job
                    // stays in waitBaseData.
                    progress = progressData.GetProgressInfo((int)this.state, 0.5, this.jobType);
                    // The change counters must be loaded before any item list is built, because
                    // getDownloadItemList uses them to decide which parameters count as changed.
                    changeCounterLoader.DoJob();
                    if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
                    {
                        if (changeCounterLoader.Success)
                        {
                            // These counters drive getDownloadItemList, the table check in
                            // initLinTable and the file checks in the three init file states.
                            changeCounters = changeCounterLoader.ChangeCounterList;
                            state = CommJobDownloadMet6xx.States.standardParameter;
                        }
                        else
                        {
                            // The error text is the communication status prefixed with "E", then a
                            // newline and the loader message; this format is reused for every
                            // sub-function failure.
                            lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.standardParameter:
                    // A fresh download packet is created for the general parameters, separate from
                    // the one used by the block groups.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // items still holds nothing or an earlier list, so it is emptied before the
                    // general pass appends to it.
                    items.Clear();
                    // Only this general-parameter pass records names into changedParameterList,
                    // which the reload job later receives.
                    getDownloadItemList(items, changedParameterList);
                    for (int i = 0; i < items.Count; i++)
                    {
                        upDownloadItem item = items[i] as upDownloadItem;
                        // The cast holds because getDownloadItemList only adds items whose
                        // transaction is a VvoTransaction.
                        VvoTransaction vvoTransaction = item.LinkedTransaction as VvoTransaction;

                        // CommIndex is the slot in the packet, used again to read back
                        // per-parameter status after polling.
                        item.CommIndex = i;

                        // The arguments are the packet slot, the transaction number, the escape
                        // flag (true when Escape is 1) and the index values computed when the item
                        // was built.
                        comm.AddParameter(item.CommIndex, vvoTransaction.Number, vvoTransaction.Escape == 1, item.VvoIndex);

                        // The item writes its current value from devData into its slot, using the
                        // parameter description for the format.
                        item.SetDownloadData(comm, devData, parList);
                    }
                    state = CommJobDownloadMet6xx.States.waitStandardParameter;
                    break;

                case CommJobDownloadMet6xx.States.waitStandardParameter:
                    // Unlike the other wait states, the progress here follows the packet's own
                    // progress value.
                    progress = progressData.GetProgressInfo((int)this.state, comm.GetProgress(), this.jobType);
                    // PollAsync returns false while the packet is still running, which leaves the
                    // state unchanged for the next call.
                    if (comm.PollAsync())
                    {
                        // Stored in the field so that GetSpecificData can report it if the job
                        // ends here or later without another packet.
                        commStatus = comm.GetCommStatus();
                        // Status 1 is treated as partial success: the packet completed but some
                        // parameters were rejected, so their errors are logged and the download
                        // continues.
                        if (commStatus == 0 || commStatus == 1)
                        {
                            if (commStatus == 1)
                            {
                                for (int i = 0; i < items.Count; i++)
                                {
                                    upDownloadItem item = items[i] as upDownloadItem;
                                    // A non-zero status for a slot marks that parameter as
                                    // rejected; GetErrorInfo turns it into a message for the error
                                    // logger.
                                    if (comm.GetParameterStatus(item.CommIndex) != 0)
                                    {
                                        string errStr = item.GetErrorInfo(comm, parList, context, devData, dictionary, transactionsList);
                                        // An empty error string means no message was produced for
                                        // that item, so nothing is logged.
                                        if (errStr != "")
                                            errorLogger.Add(errStr);
                                    }
                                }
                            }
                            // Success is set here as an intermediate result; the final value comes
                            // from the reload or from a terminal state.
                            state = CommJobDownloadMet6xx.States.actionTB;
                            Success = true;
                        }
                        else
                        {
                            // The text combines the packet status and the packet's own error text
                            // in the same "E" format as the loaders.
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.actionTB:
                    // The trend-block action is read only when the device has trend blocks and
                    // supports version "F" with communication; every other path goes straight to
                    // the EB blocks.
                    if (devData.GetVariable("MaxTbCount").ValueInt > 0)
                    {
                        // tbList gets one entry per trend block; entries whose read failed keep 0.
                        tbList = new int[devData.GetVariable("MaxTbCount").ValueInt];
                        // The device's method set is found through the context's function
                        // namespace and used for the version and communication checks.
                        MetScanPrMethods methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                        DtmMethodArgument methodArgument = new DtmMethodArgument(devData, context, dictionary);

                        // The check compares the devData against version "F" and asks whether
                        // communication is present; both must hold before trend blocks are read.
                        if (methods.IsCompatibleVersion("F", devData) && methods.IsCommunication(methodArgument))
                        {
                            if (devData.GetVariable("MaxTbCount").ValueInt > 0)
                            {
                                // An upload packet is used because this step reads the current
                                // action value of each trend block.
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                for (int i = 0; i < devData.GetVariable("MaxTbCount").ValueInt; i++)
                                    comm.AddParameter(i, 135, true, IndexBytes(i.ToString() + ",1"));
                                state = CommJobDownloadMet6xx.States.waitActionTB;
                            }
                            else
                                state = CommJobDownloadMet6xx.States.initBlockParameterEB;
                        }
                        else
                            state = CommJobDownloadMet6xx.States.initBlockParameterEB;
                    }
                    else
                        state = CommJobDownloadMet6xx.States.initBlockParameterEB;

                    break;

                case CommJobDownloadMet6xx.States.waitActionTB:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0 || commStatus == 1)
                        {
                            // Each slot is read only when its own status is 0, so a partly failed
                            // packet still fills the blocks that succeeded.
                            for (int i = 0; i < devData.GetVariable("MaxTbCount").ValueInt; i++)
                                if (comm.GetParameterStatus(i) == 0)
                                    tbList[i] = comm.GetDataInt(i);
                            // After the trend-block read the job always continues with the EB
                            // group.
                            state = CommJobDownloadMet6xx.States.initBlockParameterEB;
                        }
                        else
                        {
                            // No lastError is set on this path, so the result carries only the
                            // communication status.
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.initBlockParameterEB:
                    blockTypeId = "EB";
                    // All block groups look up the same method set; a group that only checks for
                    // existing variables needs it only for the lookup.
                    var methodEB = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    items.Clear();
                    // Block numbers run from 1 to MaxEbCount inclusive.
                    for (int BlockNumber = 1; BlockNumber <= devData.GetVariable("MaxEbCount").ValueInt; BlockNumber++)
                    {
                        // The argument is built from the FB item number of the same block number,
                        // so an EB is downloaded only when the matching FB is active.
                        DtmMethodArgument methodArgument = new DtmMethodArgument(devData, context, dictionary, methodEB.ItemNoFromBlockNo(BlockNumber, "FB", context.DeviceTypeId), parList);
                        // Block 16 is always downloaded when present, whether or not its matching
                        // FB is active.
                        if (BlockNumber == 16 || methodEB.IsMstActive(methodArgument))
                        {
                            //EB Parameter laden
                            if (devData.GetVariable("EbType", blockTypeId, BlockNumber) != null)
                            {
                                // Items of all matching blocks are added to one list, so the whole
                                // EB group goes out in a single packet.
                                getDownloadItemList(blockTypeId, BlockNumber, items);
                            }
                        }
                    }

                    // An empty item list skips the wait state, so no empty packet is ever sent for
                    // a block group.
                    if (items.Count > 0)
                        state = States.waitBlockParameterEB;
                    else
                        state = States.initBlockParameterFB;
                    break;

                case CommJobDownloadMet6xx.States.initBlockParameterFB:
                    // FB items are collected only for blocks that IsMstActive reports as active,
                    // with no check for a type variable.
                    blockTypeId = "FB";
                    items.Clear();

                    var methodFB = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    for (int BlockNumber = 1; BlockNumber <= devData.GetVariable("MaxFbCount").ValueInt; BlockNumber++)
                    {
                        DtmMethodArgument methodArgument = new DtmMethodArgument(devData, context, dictionary, methodFB.ItemNoFromBlockNo(BlockNumber, "FB", context.DeviceTypeId), parList);
                        if (methodFB.IsMstActive(methodArgument))
                        {
                            // getDownloadItemList sorts the whole accumulated list after every
                            // block, so the final list of the group is sorted across all its
                            // blocks.
                            getDownloadItemList(blockTypeId, BlockNumber, items);
                        }
                    }
                    if (items.Count > 0)
                        state = States.waitBlockParameterFB;
                    else
                        state = States.initBlockParameterAB;
                    break;

                case CommJobDownloadMet6xx.States.initBlockParameterAB:
                    // AB blocks have no activity check; only the presence of AbType and the SIL
                    // CPU filter decide.
                    blockTypeId = "AB";

                    var methodAB = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

                    items.Clear();
                    for (int BlockNumber = 1; BlockNumber <= devData.GetVariable("MaxAbCount").ValueInt; BlockNumber++)
                    {
                        //not download in sil mode
                        if (methodAB.IsSilCpuParameter(blockTypeId, BlockNumber, isSil))
                            continue;

                        // As with the EB group, a missing type variable means the block is
                        // skipped.
                        if (devData.GetVariable("AbType", blockTypeId, BlockNumber) != null)
                        {
                            getDownloadItemList(blockTypeId, BlockNumber, items);
                        }
                    }

                    if (items.Count > 0)
                        state = States.waitBlockParameterAB;
                    else
                        state = States.initBlockParameterMB;
                    break;

                case CommJobDownloadMet6xx.States.initBlockParameterMB:
                    // MB blocks are written only when the device is compatible with version "B"
                    // and communication is present.
                    blockTypeId = "MB";
                    var methodMB = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    // This argument carries no item number, unlike the per-block arguments in the
                    // EB and FB groups.
                    DtmMethodArgument methodMBArgument = new DtmMethodArgument(devData, context, dictionary);

                    items.Clear();
                    if (methodMB.IsCompatibleVersion("B", devData) && methodMB.IsCommunication(methodMBArgument))
                    {
                        for (int BlockNumber = 1; BlockNumber <= devData.GetVariable("MaxMbCount").ValueInt; BlockNumber++)
                        {
                            // Only blocks with an MbType variable contribute items, and their
                            // block numbers decide which MbList bits are cleared.
                            if (devData.GetVariable("MbType", blockTypeId, BlockNumber) != null)
                            {
                                //MB Parameter laden
                                getDownloadItemList(blockTypeId, BlockNumber, items);
                            }
                        }
                        // When there are MB items, the affected MB blocks are deactivated first,
                        // then their parameters are written, then the list is written back to
                        // reactivate them.
                        if (items.Count > 0)
                            state = States.initDnDeactivateMB;
                        else
                            state = States.initBlockParameterCB;
                    }
                    else
                        state = States.initBlockParameterCB;

                    break;

                case CommJobDownloadMet6xx.States.initDnDeactivateMB:
                    // These helpers return true only after their packet completed; on failure they
                    // set doneError themselves, so a false return just means "poll again".
                    if (DownloadDeactivateMbBlock())
                    {
                        // StateInitialized is false again after the deactivation packet, so
                        // DownloadBlockParameter builds the MB parameter packet on its first call
                        // in the wait state.
                        state = States.waitBlockParameterMB;
                    }
                    break;
                case CommJobDownloadMet6xx.States.initDnActivateMB:
                    // The MB blocks are reactivated only after their parameter packet has
                    // completed successfully.
                    if (DownloadActivateMbBlock())
                    {
                        // Reactivation is followed by the CB group, which ends the MB detour.
                        state = States.initBlockParameterCB;
                    }
                    break;

                case CommJobDownloadMet6xx.States.initBlockParameterCB:
                    // CB blocks are handled only for devices compatible with version "R" and with
                    // communication present.
                    blockTypeId = "CB";
                    var methodCB = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    DtmMethodArgument methodCBArgument = new DtmMethodArgument(devData, context, dictionary);

                    items.Clear();
                    if (methodCB.IsCompatibleVersion("R", devData) && methodCB.IsCommunication(methodCBArgument))
                    {
                        for (int BlockNumber = 1; BlockNumber <= devData.GetVariable("MaxCbCount").ValueInt; BlockNumber++)
                        {
                            // A CB block is present when it has a CbSourceBlock variable; its
                            // changes are detected only through per-parameter counters or edits,
                            // because getDownloadItemList has no block counter for CB.
                            if (devData.GetVariable("CbSourceBlock", blockTypeId, BlockNumber) != null)
                            {
                                //CB Parameter laden
                                getDownloadItemList(blockTypeId, BlockNumber, items);
                            }
                        }
                        if (items.Count > 0)
                            state = States.waitBlockParameterCB;
                        else
                            state = States.initBlockParameterPB;
                    }
                    else
                        state = States.initBlockParameterPB;

                    break;

                case CommJobDownloadMet6xx.States.initBlockParameterPB:
                    // PB blocks have no version or communication gate; only the presence of
                    // PbSourceBlock decides.
                    blockTypeId = "PB";
                    var methodPB = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

                    items.Clear();
                    for (int BlockNumber = 1; BlockNumber <= devData.GetVariable("MaxPbCount").ValueInt; BlockNumber++)
                    {
                        // Blocks without a PbSourceBlock variable add no items.
                        if (devData.GetVariable("PbSourceBlock", blockTypeId, BlockNumber) != null)
                        {
                            //PB Parameter laden
                            getDownloadItemList(blockTypeId, BlockNumber, items);
                        }
                    }
                    if (items.Count > 0)
                        state = States.waitBlockParameterPB;
                    else
                        state = States.initBlockParameterTB;
                    break;

                case CommJobDownloadMet6xx.States.initBlockParameterTB:
                    // TB blocks use the same version "F" gate as the trend-block action read.
                    blockTypeId = "TB";
                    var methodTB = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    DtmMethodArgument methodTBArgument = new DtmMethodArgument(devData, context, dictionary);

                    items.Clear();
                    if (methodTB.IsCompatibleVersion("F", devData) && methodTB.IsCommunication(methodTBArgument))
                    {
                        // Trend blocks are indexed from 0 to MaxTbCount - 1, unlike the other
                        // block types which start at 1.
                        for (int BlockNumber = 0; BlockNumber < devData.GetVariable("MaxTbCount").ValueInt; BlockNumber++)
                        {
                            // The TrendActive variable only needs to exist; its value is not
                            // checked here.
                            if (devData.GetVariable("TrendActive", blockTypeId, BlockNumber) != null)
                            {
                                //TB Parameter laden
                                getDownloadItemList(blockTypeId, BlockNumber, items);
                            }
                        }
                        if (items.Count > 0)
                            state = States.waitBlockParameterTB;
                        else
                            state = States.initLinTable;
                    }
                    else
                        state = States.initLinTable;
                    break;

                // The first call of DownloadBlockParameter only builds the packet and returns
                // false, so each group takes at least two doJob calls.
                case CommJobDownloadMet6xx.States.waitBlockParameterEB:
                case CommJobDownloadMet6xx.States.waitBlockParameterFB:
                case CommJobDownloadMet6xx.States.waitBlockParameterAB:
                case CommJobDownloadMet6xx.States.waitBlockParameterMB:
                case CommJobDownloadMet6xx.States.waitBlockParameterCB:
                case CommJobDownloadMet6xx.States.waitBlockParameterPB:
                case CommJobDownloadMet6xx.States.waitBlockParameterTB:
                    // All block wait states share one sender; the inner switch only picks the next
                    // init state. MB moves on to reactivation rather than straight to CB.
                    if (DownloadBlockParameter())
                    {
                        // The state is still the wait state that was entered, which tells the
                        // shared handler which group has just finished.
                        switch (state)
                        {
                            case States.waitBlockParameterEB:
                                state = States.initBlockParameterFB;
                                break;
                            case States.waitBlockParameterFB:
                                state = States.initBlockParameterAB;
                                break;
                            case States.waitBlockParameterAB:
                                state = States.initBlockParameterMB;
                                break;
                            // For MB the written parameters are followed by reactivation of the
                            // blocks cleared before the write.
                            case States.waitBlockParameterMB:
                                state = States.initDnActivateMB;
                                break;
                            case States.waitBlockParameterCB:
                                state = States.initBlockParameterPB;
                                break;
                            case States.waitBlockParameterPB:
                                state = States.initBlockParameterTB;
                                break;
                            case States.waitBlockParameterTB:
                                state = States.initLinTable;
                                break;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.initLinTable:
                    // The table count comes from the method set and is asked for again in each
                    // pass, so it must not change during the job.
                    var methodLT = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    // Each pass handles one table number; unchanged tables are skipped by
                    // incrementing lintabNr and re-entering this state.
                    if(methodLT.LtCount(devData) > 0)
                    {
                        // The block key is the table number as text, e.g. "128", and the X and Y
                        // arrays of that block are passed to the loader.
                        lintab = new SpecialCommFunctionLintable(
                            commServer,
                            context,
                            SpecialCommFunctions.CommFunctionOperations.download,
                            lintabNr,
                            devData.Groups["LT"].Blocks[lintabNr.ToString()].Variables["LinTabX"] as InstanceVariableArray,
                            devData.Groups["LT"].Blocks[lintabNr.ToString()].Variables["LinTabY"] as InstanceVariableArray);
                        // A table is written only when its change counter shows a difference from
                        // the device.
                        if (lintab.UpDnloadRequired(changeCounters))
                        {
                            state = CommJobDownloadMet6xx.States.waitLinTable;
                        }
                        else if (lintabNr < methodLT.LtCount(devData) + 127)
                        {
                            lintabNr++;
                            state = CommJobDownloadMet6xx.States.initLinTable;
                        }
                        else
                            state = CommJobDownloadMet6xx.States.initFile1;
                    }
                    else
                        state = CommJobDownloadMet6xx.States.initFile1;
                    break;

                case CommJobDownloadMet6xx.States.waitLinTable:
                    progress = progressData.GetProgressInfo((int)this.state, 0.5, this.jobType);
                    // The loader is polled once per call; the state stays waitLinTable until it
                    // reports done.
                    lintab.DoJob();
                    if (lintab.CommFunctionState == CommJob.JobStates.done)
                    {
                        if (lintab.Success)
                        {
                            // The tables returned by the save are stored back into devData so the
                            // following reload compares against what was written.
                            devData.Variables["LinTabX"] = lintab.GetTableX();
                            devData.Variables["LinTabY"] = lintab.GetTableY();

                            var methodLT2 = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                            // Uses the same last-number bound as initLinTable, so a written table
                            // and a skipped table both continue with the next number.
                            if (lintabNr < methodLT2.LtCount(devData) + 127)
                            {
                                lintabNr++;
                                state = CommJobDownloadMet6xx.States.initLinTable;
                            }
                            else
                                state = CommJobDownloadMet6xx.States.initFile1;
                        }
                        else
                        {
                            // Loader failures use the same "E" status prefix and message format as
                            // the other sub-functions.
                            lastError = "E" + lintab.CommStatus.ToString() + "\n" + lintab.ErrorMessage;
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.initFile1:
                    blockTypeId = "file1";
                    // itemNr selects the file number for the loader; it is declared in this switch
                    // section and reused by the file2 and file3 sections, since C# switch sections
                    // share one scope.
                    int itemNr = 1;
                    // This packet is not sent in the file states; it is replaced by the PIN packet
                    // when the path reaches initPin.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // A missing counter means the device has no such file, so the file step is
                    // skipped rather than treated as an error.
                    ChangeCounter changeCounter1 = changeCounters.GetItem("ChangeCounterFile1");
                    if (changeCounter1 != null)
                    {
                        // The loader is given the description lists and devData so it can check
                        // the file's parameters and build the file data.
                        fileLoader = new SpecialCommFunctionFileLoader(
                            commServer,
                            context,
                            SpecialCommFunctions.CommFunctionOperations.download,
                            devData,
                            parList,
                            transactionsList,
                            itemNr);
                        // A file is saved when one of its parameters was edited or its change
                        // counter no longer matches the device.
                        if (fileLoader.ParamChanged() || !changeCounter1.IsEqual())
                        {
                            state = States.waitFile1;
                        }
                        else
                            state = States.initFile2;
                    }
                    else
                        state = States.initFile2;
                    break;

                case CommJobDownloadMet6xx.States.waitFile1:
                    progress = progressData.GetProgressInfo((int)this.state, 0.5, this.jobType);
                    // The file loader is polled once per call until its state is done.
                    fileLoader.DoJob();
                    if (fileLoader.CommFunctionState == CommJob.JobStates.done)
                    {
                        if (fileLoader.Success)
                        {
                            // Each file step leads to the next file whether the file was written
                            // or skipped.
                            state = States.initFile2;
                        }
                        else
                        {
                            // A failed file save ends the job without setting lastError.
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;
                case CommJobDownloadMet6xx.States.initFile2:
                    blockTypeId = "file2";
                    // This assignment reuses the itemNr declared in the initFile1 section.
                    itemNr = 2;
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // A missing second-file counter skips straight to the third file.
                    ChangeCounter changeCounter2 = changeCounters.GetItem("ChangeCounterFile2");
                    if (changeCounter2 != null)
                    {
                        fileLoader = new SpecialCommFunctionFileLoader(
                            commServer,
                            context,
                            SpecialCommFunctions.CommFunctionOperations.download,
                            devData,
                            parList,
                            transactionsList,
                            itemNr);
                        // Same rule as for the first file: an edited parameter or a differing
                        // counter causes a save.
                        if (fileLoader.ParamChanged() || !changeCounter2.IsEqual())
                        {
                            state = States.waitFile2;
                        }
                        else
                            state = States.initFile3;
                    }
                    else
                        state = States.initFile3;
                    break;

                case CommJobDownloadMet6xx.States.waitFile2:
                    progress = progressData.GetProgressInfo((int)this.state, 0.5, this.jobType);
                    // Polling works as for the first file.
                    fileLoader.DoJob();
                    if (fileLoader.CommFunctionState == CommJob.JobStates.done)
                    {
                        if (fileLoader.Success)
                        {
                            state = States.initFile3;
                        }
                        else
                        {
                            // As for the first file, a failure ends the job without an error text.
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.initFile3:
                    blockTypeId = "file3";
                    itemNr = 3;
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // A missing third-file counter skips the file and chooses the PIN path from
                    // isSil.
                    ChangeCounter changeCounter3 = changeCounters.GetItem("ChangeCounterFile3");
                    if (changeCounter3 != null)
                    {
                        fileLoader = new SpecialCommFunctionFileLoader(
                            commServer,
                            context,
                            SpecialCommFunctions.CommFunctionOperations.download,
                            devData,
                            parList,
                            transactionsList,
                            itemNr);
                        if (fileLoader.ParamChanged() || !changeCounter3.IsEqual())
                        {
                            // After the third file, SIL devices go through the SIL check instead
                            // of the plain PIN write.
                            state = States.waitFile3;
                        }
                        else 
                            if(isSil)
                                state = CommJobDownloadMet6xx.States.initLoadSilParameter;
                            else
                                state = CommJobDownloadMet6xx.States.initPin;
                    }
                    else
                        if (isSil)
                            state = CommJobDownloadMet6xx.States.initLoadSilParameter;
                        else
                            state = CommJobDownloadMet6xx.States.initPin;
                    break;

                case CommJobDownloadMet6xx.States.waitFile3:
                    progress = progressData.GetProgressInfo((int)this.state, 0.5, this.jobType);
                    fileLoader.DoJob();
                    if (fileLoader.CommFunctionState == CommJob.JobStates.done)
                    {
                        if (fileLoader.Success)
                        {
                            // After a saved third file the PIN path again depends on isSil, the
                            // same as in the skip branches of initFile3.
                            if (isSil)
                                state = CommJobDownloadMet6xx.States.initLoadSilParameter;
                            else
                                state = CommJobDownloadMet6xx.States.initPin;
                        }
                        else
                        {
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.initPin:
                    // Any PIN status other than allDataLoaded causes a write; allDataLoaded goes
                    // straight to the post-download step.
                    if (devData.GetVariable("Pin").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    {
                        // The PIN is added to the packet created in initFile3, at index 1 with
                        // transaction 138.
                        comm.AddParameter(1, 138, true, new int[2]);
                        // The PIN is sent as its string value.
                        comm.SetData(1, devData.GetVariable("Pin").ValueStr);
                        state = States.waitPin;
                    }
                    else
                        state = States.postDownloadActions;
                    break;

                case States.waitPin:
                    if (comm.PollAsync())
                    {
                        // The status is kept in commStatus so the result reports it.
                        commStatus = comm.GetCommStatus();
                        // Only status 0 counts as success for the PIN; unlike the parameter
                        // packets, a partial status 1 ends the job with an error.
                        if (commStatus == 0)
                            state = States.postDownloadActions;
                        else
                            state = States.doneError;
                    }
                    break;

                case CommJobDownloadMet6xx.States.initLoadSilParameter:
                    blockTypeId = "AB";
                    var methodSil = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

                    items.Clear();
                    
                    // j numbers the packet entries from 1 in a fixed order: relay 3 mode, lower,
                    // upper threshold, then the same for relay 4, then the PIN. The read-back
                    // below must use the same order.
                    int j = 0;
                    // Blocks 10 and 11 are the AB blocks holding relays 3 and 4.
                    int BlockNumber10 = 10;
                    // An upload packet is used because this step reads the device's current relay
                    // and PIN values before deciding what to write.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // The two 4145 entries of a block differ only in the first index value, 0 for
                    // the value compared with AbLowerThreshold and 1 for the value compared with
                    // AbUpperThreshold.
                    comm.AddParameter(++j, 4134, true, new int[] { BlockNumber10 });
                    comm.AddParameter(++j, 4145, true, new int[] { 0, 39, BlockNumber10, 3 });
                    comm.AddParameter(++j, 4145, true, new int[] { 1, 39, BlockNumber10, 3 });
                    
                    // BlockNumber10 is reused for block 11; the second triple has the same layout
                    // as the first.
                    BlockNumber10 = 11;
                    comm.AddParameter(++j, 4134, true, new int[] { BlockNumber10 });
                    comm.AddParameter(++j, 4145, true, new int[] { 0, 39, BlockNumber10, 3 });
                    comm.AddParameter(++j, 4145, true, new int[] { 1, 39, BlockNumber10, 3 });
                    // The last slot reads the value that waitLoadSilParameter compares with the
                    // PIN in devData.
                    comm.AddParameter(++j, 4234, true, new int[] { 2, 0 });

                    state = States.waitLoadSilParameter;
                    break;

                case CommJobDownloadMet6xx.States.waitLoadSilParameter:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Only status 0 is accepted for this read, because every slot is needed
                        // for the comparison.
                        if (commStatus == 0)
                        {
                            // Each array holds mode, lower threshold and upper threshold in that
                            // order; only entries differing from the device are written later.
                            relais3ChangedSil = new bool[3];
                            // BlockNumber10 and j are declared in the initLoadSilParameter section
                            // and reused here, since switch sections share one scope; both are
                            // reset because their earlier values came from another call.
                            BlockNumber10 = 10;
                            j = 0;
                            // Slot 1 is compared as an integer with the relay mode selection of
                            // block 10.
                            if (comm.GetDataInt(++j) != devData.GetVariable("AbRelaisModeSel", "AB", BlockNumber10).ValueInt)
                                relais3ChangedSil[0] = true;
                            if (comm.GetDataFloat(++j) != devData.GetVariable("AbLowerThreshold", "AB", BlockNumber10).ValueDbl)
                                relais3ChangedSil[1] = true;
                            if (comm.GetDataFloat(++j) != devData.GetVariable("AbUpperThreshold", "AB", BlockNumber10).ValueDbl)
                                relais3ChangedSil[2] = true;


                            relais4ChangedSil = new bool[3];
                            BlockNumber10 = 11;
                            // j continues at 4, so slots 4 to 6 are compared with block 11 in the
                            // same order as slots 1 to 3 with block 10.
                            if (comm.GetDataInt(++j) != devData.GetVariable("AbRelaisModeSel", "AB", BlockNumber10).ValueInt)
                                relais4ChangedSil[0] = true;
                            if (comm.GetDataFloat(++j) != devData.GetVariable("AbLowerThreshold", "AB", BlockNumber10).ValueDbl)
                                relais4ChangedSil[1] = true;
                            if (comm.GetDataFloat(++j) != devData.GetVariable("AbUpperThreshold", "AB", BlockNumber10).ValueDbl)
                                relais4ChangedSil[2] = true;

                            // pinChangedSil is never reset here; it is only set to true.
                            if (comm.GetDataString(++j) != devData.GetVariable("Pin").ValueStr)
                                pinChangedSil = true;

                            // The loop looks at each of the three value kinds for both relays and
                            // the PIN; a single true flag is enough to start the SIL write.
                            bool changed = false;
                            for (int k = 0; k <= 2; k++)
                            {
                                if (relais3ChangedSil[k] || relais4ChangedSil[k] || pinChangedSil)
                                    changed = true;
                            }

                            // When the device already holds all these values the SIL write is
                            // skipped.
                            if(changed)
                                state = States.initSilParameter;
                            else
                                state = CommJobDownloadMet6xx.States.postDownloadActions;
                        }
                        else
                        {
                            state = States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.initSilParameter:
                    blockTypeId = "AB";
                    // The entries follow the same transactions and index values as the read in
                    // initLoadSilParameter, but are created as a download packet.
                    var methodSil2 = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;

                    items.Clear();
                    
                    // Reset for block 10, because the read-back left BlockNumber10 at 11.
                    BlockNumber10 = 10;
                    j = 0;

                    // Only the values found to differ are added, so j numbers only the entries
                    // actually sent.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    if (relais3ChangedSil[0])
                    {
                        comm.AddParameter(++j, 4134, true, new int[] { BlockNumber10 });
                        // Values are written as strings with SetData, whatever their numeric type.
                        comm.SetData(j, devData.GetVariable("AbRelaisModeSel", blockTypeId, BlockNumber10).ValueStr);
                    }
                    if (relais3ChangedSil[1])
                    {
                        comm.AddParameter(++j, 4145, true, new int[] { 0, 39, BlockNumber10, 3 });
                        comm.SetData(j, devData.GetVariable("AbLowerThreshold", blockTypeId, BlockNumber10).ValueStr);
                    }
                    if (relais3ChangedSil[2])
                    {
                        comm.AddParameter(++j, 4145, true, new int[] { 1, 39, BlockNumber10, 3 });
                        comm.SetData(j, devData.GetVariable("AbUpperThreshold", blockTypeId, BlockNumber10).ValueStr);
                    }

                    // Block 11 entries continue j where block 10 stopped; if only the upper
                    // threshold of relay 4 differs, it is sent in slot 1.
                    BlockNumber10 = 11;
                    if (relais4ChangedSil[0])
                    {
                        comm.AddParameter(++j, 4134, true, new int[] { BlockNumber10 });
                        comm.SetData(j, devData.GetVariable("AbRelaisModeSel", blockTypeId, BlockNumber10).ValueStr);
                    }
                    if (relais4ChangedSil[1])
                    {
                        comm.AddParameter(++j, 4145, true, new int[] { 0, 39, BlockNumber10, 3 });
                        comm.SetData(j, devData.GetVariable("AbLowerThreshold", blockTypeId, BlockNumber10).ValueStr);
                    }
                    if (relais4ChangedSil[2])
                    {
                        comm.AddParameter(++j, 4145, true, new int[] { 1, 39, BlockNumber10, 3 });
                        comm.SetData(j, devData.GetVariable("AbUpperThreshold", blockTypeId, BlockNumber10).ValueStr);
                    }
                    // The PIN goes into the last slot of this packet, using the same transaction
                    // and index as the read.
                    if (pinChangedSil)
                    {
                        comm.AddParameter(++j, 4234, true, new int[] { 2, 0 });
                        comm.SetData(j, devData.GetVariable("Pin").ValueStr);
                    }
                    // The packet is sent when waitSilParameter polls it; the state does not check
                    // whether any entry was added.
                    state = States.waitSilParameter;
                    break;

                case CommJobDownloadMet6xx.States.waitSilParameter:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Status 1 is accepted as partial success, as for the other parameter
                        // packets.
                        if (commStatus == 0 || commStatus == 1)
                            state = CommJobDownloadMet6xx.States.postDownloadActions;
                        else
                            state = States.doneError;
                    }
                    break;

                case CommJobDownloadMet6xx.States.postDownloadActions:
                    // The next state is set first so the radio step is skipped unless a radio
                    // value was modified.
                    state = CommJobDownloadMet6xx.States.modificationDate;

                    var methodUD = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
                    DtmMethodArgument methodUDArgument = new DtmMethodArgument(devData, context, dictionary);

                    // The radio follow-up applies only to devices that IsPradRT reports as true.
                    if (methodUD.IsPradRT(methodUDArgument))
                    {
                        // A status of validModified on either radio variable triggers the extra
                        // write.
                        if (methodUDArgument.Variables.GetVariable("RadioChannel").Status == InstanceVariables.InstanceDataStatusTypes.validModified
                            || methodUDArgument.Variables.GetVariable("RadioPin").Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                        {
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            // Radio channel or radio PIN changes are followed by one extra write
                            // of "1" with transaction 20, index 10.
                            comm.AddParameter(1, 20, true, new int[] { 10 });
                            comm.SetData(1, "1");
                            state = States.waitPostDownloadActions;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.waitPostDownloadActions:
                    // The result status of this write is not checked; the job continues once the
                    // packet completes.
                    if (comm.PollAsync())
                    {
                        // Any completed result continues to the modification date.
                        state = CommJobDownloadMet6xx.States.modificationDate;
                    }
                    break;

                case CommJobDownloadMet6xx.States.modificationDate:
                    // The modification date is stamped after all writes and before the reload, so
                    // the reloaded data includes it.
                    modificationDate = new SpecialCommFunctionModificationDate(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList);
                    // The helper is created in this state and polled in the next one.
                    state = States.waitModificationDate;
                    break;

                case CommJobDownloadMet6xx.States.waitModificationDate:
                    // The date helper is polled once per call until it is done.
                    modificationDate.DoJob();
                    if (modificationDate.CommFunctionState == CommJob.JobStates.done)
                    {
                        if (modificationDate.Success)
                        {
                            // The reload only starts after the date has been written successfully.
                            state = CommJobDownloadMet6xx.States.reload;
                        }
                        else
                        {
                            // Date failures use the same "E" format as the other sub-functions.
                            lastError = "E" + modificationDate.CommStatus.ToString() + "\n" + modificationDate.ErrorMessage;
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                    }
                    break;

                case CommJobDownloadMet6xx.States.reload:
                    // The reload runs as a job of type uploadGui.
                    JobRequestData jobInitData = new JobRequestData();
                    jobInitData.JobType = CommJob.JobTypes.uploadGui;
                    // The reload receives changedParameterList so it reads back the parameters
                    // recorded as changed in this download.
                    reloadJob = new CommJobUploadMet6xx(jobInitData, commServer, devData, parList, transactionsList, context, dictionary, changedParameterList);
                    state = States.waitReload;
                    break;

                case CommJobDownloadMet6xx.States.waitReload:
                    // The reload job runs one of its own steps per call of this job, with no
                    // thread of its own.
                    reloadJob.DoJob();
                    if (reloadJob.JobState == CommJob.JobStates.done)
                    {
                        // The reload result becomes the result of the whole download.
                        Success = reloadJob.Success;
                        if (!Success)
                        {
                            // The reload job's error text is passed on unchanged.
                            lastError = reloadJob.GetLastError();
                            state = CommJobDownloadMet6xx.States.doneError;
                        }
                        else
                        {
                            state = States.doneOk;
                            // After a successful reload, devData is replaced by the reloaded
                            // values, and GetVariables returns these.
                            devData = reloadJob.GetVariables();
                        }
                    }
                    break;
                #endregion

                case CommJobDownloadMet6xx.States.doneOk:
                    // A terminal progress value of 100 percent with an empty text.
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = true;
                    // jobDone is set only in the terminal states and on a release request.
                    jobDone = true;
                    break;

                case CommJobDownloadMet6xx.States.doneError:
                    // Reached one call after any failing step set doneError, so progress ends at
                    // 100 percent even on failure.
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = false;
                    jobDone = true;
                    break;
            }
        }

        /// <summary>
        /// commStatus holds only the status of packets this job polled itself; loaders and the
        /// reload job report their status only through lastError.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Status 0 reports the device name; any other status returns the status and lastError
            // as error info.
            if (commStatus == 0 && Success)
            {
                CsrUpDownload sd = new CsrUpDownload();
                sd.DeviceName = deviceName;
                res.SpecificData = sd;
            }
            else
            {
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
            }
        }

        /// <summary>
        /// Stops the resources that can be in flight: the table loader and the current packet. The
        /// null checks cover a release before either was created.
        /// </summary>
        public override void Release()
        {
            if (lintab != null)
                lintab.Cancel();
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// General pass: an empty block type selects devData.Variables, with no name filters and no
        /// SIL flag, and records changed names.
        /// </summary>
        protected ArrayList getDownloadItemList(ArrayList items, ArrayList changedParameterList)
        {
            return getDownloadItemList("", 0, items, "", "", changedParameterList, false);
        }

        /// <summary>
        /// Block pass: the given block's variables, with no name filters, no changed-name list and
        /// no SIL flag.
        /// </summary>
        protected ArrayList getDownloadItemList(string blType, int blNo, ArrayList items)
        {
            return getDownloadItemList(blType, blNo, items, "", "", null, false);
        }

        /// <summary>
        /// An empty blType selects the general variables; otherwise the variables of the named
        /// block are used, and a changed block counter marks every parameter without its own
        /// counter group as changed.
        /// </summary>
        protected ArrayList getDownloadItemList(string blType, int blNo, ArrayList items, string onlyParName, string withoutParName, ArrayList changedParameterList, bool met391SilParameter)   //blType = "" => no blocktype
        {
            InstanceVariableCollection iv;
            // Set only when the block group's counter exists and differs; it then marks parameters
            // without their own counter group as changed.
            bool blockChanged = false;
            if (blType == "")
                iv = devData.Variables;
            else
            {
                int changeCounterIndex = -1;
                // The block is looked up by its number as text, e.g. block 3 under "3" in the
                // group's blocks.
                iv = devData.Groups[blType].Blocks[blNo.ToString()].Variables;
                
                // CB has no case here, so its index stays -1 and blockChanged stays false; its
                // parameters count as changed only through their own counters or edits.
                switch(blType)
                {
                    case "EB":
                        changeCounterIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounterEb"));
                        break;
                    case "FB":
                        changeCounterIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounterFb"));
                        break;
                    case "AB":
                        changeCounterIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounterAb"));
                        break;
                    case "PB":
                        changeCounterIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounterPb"));
                        break;
                    case "MB":
                        changeCounterIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounterMb"));
                        break;
                    case "TB":
                        changeCounterIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounterTb"));
                        break;
                }

                // A counter missing from the list leaves blockChanged false.
                if (changeCounterIndex >= 0 && !((ChangeCounter)changeCounters[changeCounterIndex]).IsEqual())
                    blockChanged = true;
            }

            // i counts only the items actually added and is passed as the item's first constructor
            // argument.
            int i = 0;
            foreach (InstanceVariable iVar in iv)
            {
                // Variables without a parameter description are ignored.
                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter p = parList.Items.GetItemByName(iVar.ID);
                // A parameter is considered only when it is described, matches onlyParName when
                // given, is not withoutParName, is writable and has a VVO transaction.
                if (p != null)
                    if (iVar.ID == onlyParName || onlyParName == "")
                        if (withoutParName != iVar.ID)
                            if (!((bool)p.GetPropertyValue("ReadOnly", context, devData, dictionary, "", 0, false)))
                            {
                                // Parameters whose transaction name does not resolve, or resolves
                                // to a non-VVO transaction, produce no item.
                                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transaction ptTrans = transactionsList.Items.GetItemByName(p.TransactionName);
                                if (ptTrans != null)
                                    if (ptTrans is ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction)
                                    {
                                        bool variableChanged = false;
                                        // An empty group name means the parameter has no counter
                                        // of its own.
                                        string changeCounterName = (string)p.GetPropertyValue("ChangeCounterGroup", "");
                                        if (changeCounterName != "")
                                        {
                                            // A group name that is missing from changeCounters
                                            // leaves variableChanged false on this path.
                                            int changeCounterIndex = changeCounters.IndexOf(new ChangeCounter(changeCounterName));

                                            if (changeCounterIndex >= 0 && !(changeCounters[changeCounterIndex] as ChangeCounter).IsEqual())
                                                variableChanged = true;
                                        }
                                        else
                                        {
                                            // Without its own counter group, a parameter counts as
                                            // changed on an import download or when its block
                                            // counter changed.
                                            if (JobType == CommJob.JobTypes.downloadFdt || blockChanged)
                                                variableChanged = true;
                                            else
                                                variableChanged = false;
                                        }

                                        // A local edit always marks the parameter as changed,
                                        // unless one of the exclusions below applies.
                                        if (iVar.Modified == 1 || iVar.Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                                            variableChanged = true;

                                        // The DownloadException property is checked as a constant;
                                        // only the text "1" excludes the parameter.
                                        ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.ElementPropertyConst ppConst = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.ElementPropertyConst)p.PropertyList.GetItemByName("DownloadException");
                                        // These exclusions override every earlier reason: a
                                        // download exception, a firmware version outside the
                                        // parameter's range, or a block parameter met in the
                                        // general pass.
                                        if (ppConst != null)
                                            if (ppConst.ConstValue == "1")
                                                variableChanged = false;


                                        // The firmware version comes from the online info, so the
                                        // same devData can give different item lists on different
                                        // devices.
                                        if (!p.CheckVersion(context.OnlineInfo.FirmwareVersion))
                                            variableChanged = false;

                                        // A parameter that declares a BlockType is written only by
                                        // its block pass, never by the general pass.
                                        if (blType == "" && (string)p.GetPropertyValue("BlockType", "") != "")
                                            variableChanged = false;

                                        if (variableChanged)
                                        {
                                            // Entries are the parameter name for the general pass,
                                            // or the name and block number joined by ";" for a
                                            // block, e.g. a parameter P in block 3 gives "P;3".
                                            if(changedParameterList != null)
                                                if(blType == "")
                                                    changedParameterList.Add(p.Name);
                                                else
                                                    changedParameterList.Add(p.Name + ";" + blNo);

                                            VvoTransaction tr = ptTrans as VvoTransaction;
                                            // One index value is computed for each index of the
                                            // transaction, in the same order.
                                            int[] indexList = new int[tr.IndexList.Length];
                                            for (int n = 0; n < indexList.Length; n++)
                                            {
                                                VvoIndex ind = tr.IndexList[n];
                                                // Reference indices come from other variables, enum
                                                // indices take the block number, all others use
                                                // their constant value.
                                                if (ind is VvoIndexRef)
                                                    indexList[n] = (ind as VvoIndexRef).GetData(iVar, devData);
                                                else
                                                    if (ind is VvoIndexEnum)
                                                        indexList[n] = blNo;
                                                    else
                                                        indexList[n] = (ind as VvoIndexConst).IndexValue;
                                            }

                                            // The OR sets bit 12 of the transaction number, e.g.
                                            // 0x0123 becomes 0x1123; a number that already has the
                                            // bit stays the same. Both shorter overloads pass
                                            // false.
                                            if(met391SilParameter)
                                                tr.Number = tr.Number | 0x1000;

                                            // The item keeps the transaction and the computed
                                            // index values, which the send steps pass to
                                            // AddParameter.
                                            upDownloadItem udItem = new upDownloadItem(i, ptTrans, indexList);

                                            string postReadActionString = (string)p.GetPropertyValue("PostReadAction", "");

                                            // Block type and number stay on the item;
                                            // DownloadDeactivateMbBlock reads BlockNo to clear the
                                            // matching MbList bit.
                                            udItem.BlockType = blType;
                                            udItem.BlockNo = blNo;

                                            // DownloadOrder defaults to 0 when the parameter does
                                            // not define it.
                                            udItem.Order = (int)p.GetPropertyValue("DownloadOrder", 0);

                                            items.Add(udItem);

                                            i++;
                                        }
                                    }
                            }
            }

            // Items are sorted, ordered by their DownloadOrder value, so dependent parameters are
            // written in the required order.
            items.Sort();

            // The returned list is the same object that was passed in, so callers can ignore the
            // return value.
            return items;
        }

        /// <summary>
        /// Two-phase helper: the first call builds the packet and returns false; later calls poll
        /// it. StateInitialized must be reset on completion or the next block group would skip
        /// building its packet.
        /// </summary>
        protected bool DownloadBlockParameter()
        {
            if (!StateInitialized)
            {
                // A fresh download packet is built from whatever items the init state collected.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                for (int i = 0; i < items.Count; i++)
                {
                    upDownloadItem item = items[i] as upDownloadItem;
                    // CommIndex is reset to the list position, so slots run from 0 in sorted
                    // order.
                    item.CommIndex = i;
                    VvoTransaction vvoTransaction = item.LinkedTransaction as VvoTransaction;
                    comm.AddParameter(item.CommIndex, vvoTransaction.Number, vvoTransaction.Escape == 1, item.VvoIndex);
                    item.SetDownloadData(comm, devData, parList);
                }
                StateInitialized = true;

                // The building call never polls, so the packet is first checked on the following
                // call.
                return false;
            }
            else
                if (comm.PollAsync())
                {
                    // The flag is reset before the status check, so success and failure both leave
                    // the helper ready to build the next packet.
                    StateInitialized = false;

                    commStatus = comm.GetCommStatus();
                    // Status 0 and 1 both count as success; on higher values doneError is set and
                    // false returned, so the caller does not advance.
                    if (commStatus <= 1)
                        return true;
                    else
                    {
                        state = CommJobDownloadMet6xx.States.doneError;
                        return false;
                    }

                }
                else
                    return false;
        }

        /// <summary>
        /// Same two-phase pattern as DownloadBlockParameter and shares StateInitialized with it; it
        /// must complete first, or the parameter helper would poll a stale packet instead of
        /// building one.
        /// </summary>
        protected bool DownloadDeactivateMbBlock()
        {
            if (!StateInitialized)
            {
                // MbList is read from devData as text; the ByteArray gives bit access to it, and
                // its StringValue is later turned into bytes with HexToBytes.
                ByteArray ba = new ByteArray(devData.GetVariable("MbList").ValueStr);
                int BlockNumber;
                for (int i = 0; i < items.Count; i++)
                {
                    upDownloadItem item = items[i] as upDownloadItem;
                    // Several items of the same block clear the same bit again, which changes
                    // nothing.
                    BlockNumber = item.BlockNo;
                    // Block numbers start at 1 while bits start at 0, so block 3 clears bit 2.
                    ba.SetBit(BlockNumber - 1, false);
                }
                // The packet carries only the edited list; no parameters of the blocks are sent in
                // this step.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                // Transaction 156 with index 6,1,0 carries the MB list as a bit array; clearing a
                // bit deactivates that block while its parameters are written.
                comm.AddParameter(1, 156, true, IndexBytes("6,1,0"));
                // The bit changes are sent as the bytes of the edited list.
                byte[] bytes = ByteArray.HexToBytes(ba.StringValue);
                comm.SetDataArray(1, bytes);
                StateInitialized = true;

                return false;
            }
            else
                if (comm.PollAsync())
                {
                    // Reset for the same reason as in DownloadBlockParameter, so that the
                    // parameter write that follows builds its own packet.
                    StateInitialized = false;

                    commStatus = comm.GetCommStatus();
                    if (commStatus <= 1)
                        return true;
                    else
                    {
                        state = CommJobDownloadMet6xx.States.doneError;
                        return false;
                    }

                }
                else
                    return false;
        }

        /// <summary>
        /// Writes MbList back in the same two-phase way and shares StateInitialized with the other
        /// two helpers.
        /// </summary>
        protected bool DownloadActivateMbBlock()
        {
            if (!StateInitialized)
            {
                // The unmodified MbList from devData is written back, restoring the blocks cleared
                // in DownloadDeactivateMbBlock.
                ByteArray ba = new ByteArray(devData.GetVariable("MbList").ValueStr);
                // Uses the same transaction and index as the deactivation, so the device receives
                // the full list again.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, 156, true, IndexBytes("6,1,0"));
                byte[] bytes = ByteArray.HexToBytes(ba.StringValue);
                comm.SetDataArray(1, bytes);
                StateInitialized = true;

                return false;
            }
            else
                if (comm.PollAsync())
                {
                    // The flag is reset for the same reason as in the other helpers.
                    StateInitialized = false;

                    commStatus = comm.GetCommStatus();
                    if (commStatus <= 1)
                        return true;
                    else
                    {
                        state = CommJobDownloadMet6xx.States.doneError;
                        return false;
                    }

                }
                else
                    return false;
        }

        /// <summary>
        /// Tells the caller that the variables must be taken again after this job.
        /// </summary>
        public override bool VariablesChanged
        {
            get
            {
                // Always true, since the reload after a download replaces the variables.
                return true;
            }
        }

        public override InstanceVariables GetVariables()
        {
            // After a successful reload this is the reload job's variable set; otherwise it is the
            // object passed to the constructor.
            return devData;
        }
    }
}
