/*
 * Runs a download to the device as a state machine that moves forward each time doJob is called.
 * It first uploads the change counters as a baseline. It then sends the selected standard
 * parameters in one packet. Next come the optional linearisation table, false-signal,
 * false-echo-curve, post-download, specific-reload and device-address sub-operations, and finally
 * an upload job that reads the device back. Each set-up stage builds its sub-operation and uses
 * the change counters or the device data to decide whether it is needed; a matching wait state
 * then polls it until it is done. getDownloadItemList picks the parameters and collects post-write
 * actions, which the reload stage invokes after writing the predicted counter values into the
 * device data.
 */
using System;
using System.Collections;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;


namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Down- or Upload the selected object. The download order id 
    /// stored in the transaction and is defined in the designer.
    /// </summary>
    public class CommJobDownloadP3 : CommJob
    {
        /// <summary>
        /// States of the download job
        /// </summary>
        private enum States
        {
            /// <summary>
            /// Most values come in pairs: a set-up state creates a sub-operation and picks the next
            /// state, and the matching wait state drives it on each call. The run order differs
            /// from the declaration order, since reloadSpecificParameters runs before
            /// changeDeviceAddress. The integer values of the wait states are the keys of the
            /// progress steps registered in notStarted.
            /// </summary>
            notStarted,
            waitingBaseData,
            preDownloadActions,
            waitingPreDownloadActions,
            standardParameter,
            waitingStandardParameter,
            linTable,
            waitingLinTable,
            falseSignalSuppression,
            waitFalseSignalSuppression,
            falseEchoBlob,
            waitFalseEchoBlob,
            reloadFalseSignal,
            waitingReloadFalseSignal,
            postDownloadSpecialParameters,
            waitPostDownloadSpecialParameters,
            changeDeviceAddress,
            waitChangeDeviceAddress,
            reloadSpecificParameters,
            waitReloadSpecificParameters,
            reload,
            waitingReloadChangeCounter,
            waitingReload,
            modificationDate,
            waitingModificationDate,
            doneOk,
            doneError
        };
        /// <summary>
        /// internal steps the job has to be processed
        /// </summary>
        private States state;
        /// <summary>
        /// OCX Download Error value
        /// </summary>
        protected int commStatus;
        /// <summary>Name of the upDownloaded device</summary>
        protected string deviceName;


        /// <summary>
        /// Download packet for the standard parameters. It is created in standardParameter and
        /// polled in waitingStandardParameter. It stays null until then, which is why Release
        /// checks it.
        /// </summary>
        protected CommPacket comm;
        /// <summary>Used to identify number of upDownloads</summary>
        protected int[] changeCounter;
        /// <summary>Items for process</summary>
        protected ArrayList items;
        /// <summary>Reference to the called device data</summary>
        protected InstanceVariables devData;
        /// <summary>Docuent with the data declarations</summary>
        protected Parameters parList;
        /// <summary>Inhalt der Transactions</summary>
        protected Transactions transactionsList;
        /// <summary>Description of the communication context</summary>
        protected DtmContext context;
        /// <summary>
        /// Download of the linearisation table
        /// </summary>
        protected SpecialCommFunctionLintableP3 lintab;
        /// <summary>
        /// Change possibly the device address after the download
        /// </summary>
        protected CommJobChangeDeviceAddressP3 changeAddressP3;
        /// <summary>
        /// Reload of the device data after the download
        /// </summary>
        protected CommJob reloadJob;
        /// <summary>
        /// Imports the change counter
        /// </summary>
        protected ChangeCounterArrayList changeCounters;
        /// <summary>
        /// Upload of the change counter
        /// </summary>
        protected SpecialCommFunctionChangeCounterP3 changeCounterLoader;
        /// <summary>
        /// Update some parameter after the download
        /// </summary>
        private SpecialCommFunctionPostDownloadP3 specialPostDownloads;
        /// <summary>
        /// Upload of some parameter, if they differ from the parameter mentioned in the parameter list
        /// </summary>
        private SpecialCommFunctionReloadP3 specialReload;
        /// <summary>
        /// Job object managing the Suppress false echoes download
        /// </summary>
        private CommJobEchoP3 downloadFalseSignalP3;
        /// <summary>Opject that load the suppression curve form the device</summary>
        private CommJobEchoP3 loadFalseSignalP3;
        /// <summary>Opject that loads the storage blobs of the false signal mamory</summary>
        private RequestEchoCurvesP3 requestfSCurve;
        /// <summary>Object that downloads the false echo curve blobs to the device</summary>
        private CommJobFalseEchoBlobP3 falseEchoBlob;



        /// <summary>Information about which Parameters have to be written after write</summary>
        protected ArrayList postWriteActions;
        /// <summary>
        /// Data in the online device
        /// </summary>
        protected InstanceVariables onlineData;
        /// <summary>
        /// True: Download all parameters
        /// False: Download only changed parameters
        /// </summary>
        protected bool downloadOnlyChangedParameter;
        /// <summary>
        /// Name of the current parameter pager
        /// </summary>
        protected string pageParameterList;
        /// <summary>
        /// Wheter the setpoint value or the setpoint change has to downloaded
        /// </summary>
        protected bool synchronizedMode;
        

        /// <summary>
        /// Initialize the download job
        /// Download is a two step operation with a second job to re-upload
        /// </summary>
        /// <param name="initData">The initialisation data for this job</param>
        /// <param name="commServer">Referenz to the osca object</param>
        /// <param name="devData">Reference to the commuicated device</param>
        /// <param name="parList">Reference to the description of all parameters</param>
        /// <param name="transactionsList">Reference to the description all tranactions</param>
        /// <param name="context">Additional communication context informations</param>
        /// <param name="dictionary">Reference to the abbreviation table</param>
        /// <param name="onlineData">Access to the online values of the device</param>
        /// <param name="downloadOnlyChangedParameter">Wheter variable state modified is supposed to be the downlaod criterion</param>
        public CommJobDownloadP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList,
                                 Transactions transactionsList, DtmContext context, TextProvider dictionary, InstanceVariables onlineData, 
                                 bool downloadOnlyChangedParameter)
            : base(initData, commServer, dictionary)
        {
            // jobType also tags every ProgressInfo this job builds, including the final 100
            // percent one.
            jobType = JobTypes.downloadGui;
            state = States.notStarted;
            deviceName = "";
            changeCounter = new int[5];
            items = new ArrayList();
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            this.onlineData = onlineData;
            this.downloadOnlyChangedParameter = downloadOnlyChangedParameter;
            // lintab stays null until the linTable stage runs, so Release only cancels it once it
            // exists.
            lintab = null;
            // The request's specific data carries the page parameter list and the mode flag. Both
            // are read only in the reload stage, where they select which upload job follows the
            // download and what it covers.
            DownloadRequestInfo requestInfo = DownloadRequestInfo.DeSerialize(initData.SpecificData);
            pageParameterList = requestInfo.PageParameterList;
            synchronizedMode = requestInfo.SynchronizedMode;
            // Filled by getDownloadItemList with unique action names in the order they are first
            // seen, and consumed in the reload stage.
            postWriteActions = new ArrayList();
        }

        /// <summary>
        /// True: Setpoint and setpoint changes are downloaded together (VVO Official Mode)
        /// </summary>
        public bool SynchronizedMode
        {
            // Fixed at construction from the request data. When true, the reload stage starts a
            // full Upload; otherwise it starts UploadSwl restricted to pageParameterList.
            get { return synchronizedMode; }
        }

        /// <summary>overloadable job-doing-function</summary>
        protected override void doJob()
        {
            // A cancel request is honoured at the start of every call, whatever the stage. Running
            // sub-operations are no longer driven, and the job finishes in this same call with
            // "Canceled" instead of waiting for the doneError case on a later call.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else
            {
                // Declared outside the switch so that several case sections can assign them. Each
                // one is used only within the section that sets it.
                P3Functions functions;
                DtmMethodArgument dtmArg;
                P3Functions functions1;

                switch (state)
                {
                    case States.notStarted:
                        // The step weights add up to 100 (5+10+10+10+10+10+5+5+35), and reporting
                        // starts at 10 percent. Each weight is keyed by a wait state's integer
                        // value, so GetProgressInfo can place the current state's fraction inside
                        // the overall bar.
                        progressData.StartPerc = 10;
                        progressData.AddStep((int)States.waitingPreDownloadActions, 5, dictionary.Text("dev_sId_69"));
                        progressData.AddStep((int)States.waitingStandardParameter, 10, dictionary.Text("dev_sId_69"));
                        progressData.AddStep((int)States.waitingLinTable, 10, dictionary.Text("dev_sId_70"));
                        progressData.AddStep((int)States.waitFalseSignalSuppression, 10, dictionary.Text("dev_sId_69"));
                        progressData.AddStep((int)States.waitFalseEchoBlob, 10, dictionary.Text("dev_sId_69"));
                        progressData.AddStep((int)States.waitingReloadFalseSignal, 10, dictionary.Text("103"));
                        progressData.AddStep((int)States.waitPostDownloadSpecialParameters, 5, dictionary.Text("dev_sId_69"));
                        progressData.AddStep((int)States.waitChangeDeviceAddress, 5, dictionary.Text("dev_sId_69"));
                        progressData.AddStep((int)States.waitingReload, 35, dictionary.Text("103"));
                        // The uploaded counters become the baseline for the download prediction.
                        // They are also passed to each later DownloadRequired decision and to
                        // getDownloadItemList.
                        changeCounterLoader = new SpecialCommFunctionChangeCounterP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);
                        state = States.waitingBaseData;
                        break;
                    case States.waitingBaseData:
                        // Driven once per call; the state stays here until the loader reports
                        // done.
                        changeCounterLoader.DoJob();
                        if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
                        {

                            functions1 = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                            if (changeCounterLoader.Success)
                            {
                                // Baseline: each counter first expects its current device value.
                                // standardParameter then adds one for each item that changes an
                                // online value. For example, a group reading 12 with two such
                                // items ends up expecting 14.
                                changeCounters = changeCounterLoader.ChangeCounterList;
                                for (int i = 0; i < changeCounters.Count; i++)
                                {
                                    ChangeCounter counter = (ChangeCounter)changeCounters[i];
                                    counter.ExpectedAfterDownload = counter.CounterInstance;
                                }
                                // If CheckSilDownload fails and the user then confirms, every
                                // download stage is skipped and the job goes straight to reload.
                                // Only the counter write-back (equal to the uploaded values, since
                                // nothing was added) and the upload run, and postWriteActions is
                                // still empty. A refusal ends in doneError without lastError being
                                // set here.
                                if (functions1.CheckSilDownload(new DtmMethodArgument(devData, context, dictionary)))
                                    state = States.standardParameter;
                                else
                                    if (SilFunctions.SilDownloadQuestion(new DtmMethodArgument(devData, context, dictionary)))
                                        state = States.reload;
                                    else
                                        state = States.doneError;
                            }
                            else
                            {
                                // The error text is "E" plus the status, then a newline and the
                                // loader's message. For example, status 5 gives "E5" on the first
                                // line.
                                lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                                state = States.doneError;
                            }

                        }
                        break;
                    case States.standardParameter:
                        // Created once per download and kept in comm so that the wait state can
                        // poll it and Release can free it.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        // Replaces the empty list from the constructor with the sorted selection.
                        // The selection needs changeCounters, which is set only when the loader
                        // succeeded, and this stage is reached only on that path.
                        items = getDownloadItemList();
                        for (int i = 0; i < items.Count; i++)
                        {
                            upDownloadItemP3 item = items[i] as upDownloadItemP3;
                            VvoG3Transaction tr = item.LinkedTransaction;
                            // CommIndex is the item's position after sorting, so packet entries
                            // and items share indices. The wait state relies on this to read each
                            // entry's status.
                            item.CommIndex = i;
                            // A zero SubIndex is sent without a sub-index argument; any other
                            // value is passed on for that transaction index.
                            if (item.SubIndex == 0)
                                comm.AddParameterG3(item.CommIndex, tr.Index);
                            else
                                comm.AddParameterG3(item.CommIndex, tr.Index, item.SubIndex);
                            // Copies the values to write from devData into the packet entry of
                            // this item.
                            item.SetDownloadData(comm, devData);
                            // Each value being written is compared with the online copy. The first
                            // parameter whose change counter group exists and whose online value
                            // differs raises that group's expected count by one, and the break
                            // ends the check for this item. An item therefore adds at most one to
                            // at most one counter. Parameters with no online variable count as
                            // unchanged.
                            foreach (upDownloadItemP3.ContentInfo contentInfo in item.ParameterContentInfo)
                            {
                                Parameter par = parList.Items.GetItemByName(contentInfo.ParameterName);
                                string changeCounterGroup = (string)par.GetPropertyValue("ChangeCounterGroup", "");
                                if (changeCounterGroup != "")
                                {
                                    ChangeCounter counter = changeCounters.GetItem(changeCounterGroup);
                                    if (counter != null)
                                    {
                                        InstanceVariable variable = onlineData.GetVariable(contentInfo.ParameterName);
                                        if (variable != null && contentInfo.Value != variable.ValueStr)
                                        {
                                            counter.ExpectedAfterDownload++;
                                            break;
                                        }
                                    }
                                    else
                                        Debug.WriteLine("Unknown ChangeCounter " + changeCounterGroup);
                                }
                            }
                        }
                        // The packet is only filled here; it is started and polled from the next
                        // state onward.
                        state = States.waitingStandardParameter;
                        break;
                    case States.waitingStandardParameter:
                        // The progress fraction comes from the packet itself and is scaled into
                        // the 10 percent step of this state.
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        // Polls once per call. While the packet is not finished, the state stays
                        // and the next call polls again.
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            // Statuses 0 and 1 both continue with the table stage, and any other
                            // status ends the job. With status 1, the per-parameter statuses are
                            // inspected and only the failures are logged.
                            if (commStatus == 0 || commStatus == 1)
                            {
                                if (commStatus == 1)
                                {
                                    for (int i = 0; i < items.Count; i++)
                                    {
                                        upDownloadItemP3 item = items[i] as upDownloadItemP3;
                                        // Items whose DownloadException is "2" fail without an
                                        // error being logged. Their parameters are still not reset
                                        // below, because that reset only happens when the status
                                        // is 0.
                                        if (comm.GetParameterStatus(item.CommIndex) != 0 && item.DownloadException != "2")
                                        {
                                            // Only non-empty texts are added, so an item can fail
                                            // without leaving an entry in errorLogger.
                                            string err = item.GetErrorInfo(comm, parList, context, devData, dictionary, transactionsList);
                                            if (err != "") errorLogger.Add(err);
                                        }
                                    }
                                }
                                else
                                {
                                    // all written ok => reset all variable status to written
                                    for (int i = 0; i < items.Count; i++)
                                    {
                                        upDownloadItemP3 item = items[i] as upDownloadItemP3;
                                        for (int j = 0; j < item.ParameterContentInfo.Length; j++)
                                        {
                                            // Only a fully successful packet resets the statuses.
                                            // After status 1, every written variable keeps its
                                            // previous status, including the ones that were
                                            // accepted.
                                            InstanceVariable var = devData.GetVariable(item.ParameterContentInfo[j].ParameterName);
                                            if (var != null)
                                                var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                        }
                                    }
                                }
                                state = States.linTable;
                                // With status 1 the job goes on as successful here. The commStatus
                                // stored above is still 1, however, and that decides how
                                // GetSpecificData reports the result at the end.
                                Success = true;
                            }
                            else
                            {
                                // Reads the status again from the packet rather than using
                                // commStatus; the format matches the change counter error, "E"
                                // plus the status, then the text.
                                lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                state = States.doneError;
                            }
                        }
                        break;
                    case States.linTable:
                        // Built in download mode from the two table arrays in devData. The object
                        // is created even when nothing is sent, so Release can always cancel it
                        // after this stage.
                        lintab = new SpecialCommFunctionLintableP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, 0x80,
                                                                (InstanceVariableArray)devData.Variables["LinTabX"],
                                                                (InstanceVariableArray)devData.Variables["LinTabY"], dictionary);
                        // The change counters decide whether the table has to be written; if not,
                        // the table step is skipped entirely.
                        if (lintab.DownloadRequired(changeCounters))
                            state = States.waitingLinTable;
                        else
                            state = States.falseSignalSuppression;
                        break;
                    case States.waitingLinTable:
                        // Progress is read before DoJob, so each report shows the state from the
                        // previous call.
                        progress = progressData.GetProgressInfo((int)state, lintab.Progress, jobType);
                        lintab.DoJob();
                        // The else belongs to the inner Success test. While the function is not
                        // done, neither branch runs and the state is kept.
                        if (lintab.CommFunctionState == CommJob.JobStates.done)
                            if (lintab.Success)
                                state = States.falseSignalSuppression;
                            else
                            {
                                lastError = lintab.ErrorMessage;
                                state = States.doneError;
                            }
                        break;
                    case States.falseSignalSuppression:
                        // Devices recognised by IsFlex skip the separate false-signal download and
                        // go straight to the false-echo blob stage.
                        if (P3Functions.IsFlex(context.DeviceTypeId))
                        {
                            state = States.falseEchoBlob;
                        }
                        // check, wether or not the False Echo suppression must be handled
                        else if (devData.Variables["FalseSignal"].Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                        {
                            // The reload after download is switched off in this request. A
                            // separate false-signal upload runs only in reloadFalseSignal, which
                            // is reached only after a false-echo blob download.
                            requestfSCurve = new RequestEchoCurvesP3();
                            requestfSCurve.FalseEchosDownload = true;
                            requestfSCurve.FalseSignal = true;
                            requestfSCurve.ReloadFalseSignalAfterDownload = false;
                            JobRequestData requestFalseEchoDownload = new JobRequestData();
                            requestFalseEchoDownload.JobType = JobTypes.falseSignal;
                            // Like every sub-job here, the echo job receives its options as XML in
                            // SpecificData together with the matching JobType.
                            requestFalseEchoDownload.SpecificData = requestfSCurve.SerializeXml();
                            downloadFalseSignalP3 = new CommJobEchoP3(requestFalseEchoDownload, commServer, devData, context, parList, transactionsList, dictionary);
                            state = States.waitFalseSignalSuppression;
                        }
                        else
                            state = States.falseEchoBlob;
                        break;
                    case States.waitFalseSignalSuppression:
                        // The echo job is a full CommJob, so its completion is read from JobState
                        // rather than CommFunctionState.
                        downloadFalseSignalP3.DoJob();
                        if (downloadFalseSignalP3.JobState == CommJob.JobStates.done)
                        {
                            // Success takes the sub-job's result. On failure its last error is
                            // carried into lastError and the job ends.
                            Success = downloadFalseSignalP3.Success;
                            if (!Success)
                            {
                                lastError = downloadFalseSignalP3.GetLastError();
                                state = States.doneError;
                            }
                            else
                                state = States.falseEchoBlob;
                        }
                        break;

                    case States.falseEchoBlob:
                        functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        dtmArg = new DtmMethodArgument(devData, context, dictionary);
                        // Without false-echo curve storage, the blob download and the false-signal
                        // reload that follows it are both skipped.
                        if (functions.FalseEchoCurveStorageAvailable(dtmArg))
                        {
                            requestfSCurve = new RequestEchoCurvesP3();
                            requestfSCurve.FalseSignalDownload = true;
                            JobRequestData requestFalseEchoDownload = new JobRequestData();
                            requestFalseEchoDownload.JobType = JobTypes.falseSignalCurveBlob;
                            requestFalseEchoDownload.SpecificData = requestfSCurve.SerializeXml();
                            falseEchoBlob = new CommJobFalseEchoBlobP3(requestFalseEchoDownload, commServer, devData, parList, transactionsList, context, dictionary);
                            // The blob job is created before it is known whether it is needed. The
                            // change counters then decide whether it runs or whether the job moves
                            // on to the post-download parameters.
                            if (falseEchoBlob.DownloadRequired(changeCounters))
                                state = States.waitFalseEchoBlob;
                            else
                                state = States.postDownloadSpecialParameters;
                        }
                        else
                            state = States.postDownloadSpecialParameters;

                        break;
                    case States.waitFalseEchoBlob:
                        // The sub-job's progress is not read; this step shows half of its 10
                        // percent weight until the blob download is done.
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        falseEchoBlob.DoJob();
                        // The blob result never stops the job and leaves Success unchanged. A
                        // non-empty error is only logged, and the false-signal reload follows in
                        // every case.
                        if (falseEchoBlob.JobState == CommJob.JobStates.done)
                        {
                            state = States.reloadFalseSignal;
                            string err = falseEchoBlob.GetLastError();
                            if (err != "") errorLogger.Add(err);
                        }
                        break;
                    case States.reloadFalseSignal:
                        // After a blob download, the false-signal curve is uploaded again by a new
                        // echo job in upload mode.
                        requestfSCurve = new RequestEchoCurvesP3();
                        requestfSCurve.FalseSignalUpload = true;
                        JobRequestData requestFalseEcho = new JobRequestData();
                        requestFalseEcho.JobType = JobTypes.falseSignal;
                        requestFalseEcho.SpecificData = requestfSCurve.SerializeXml();
                        loadFalseSignalP3 = new CommJobEchoP3(requestFalseEcho, commServer, devData, context, parList, transactionsList, dictionary);
                        state = States.waitingReloadFalseSignal;
                        break;
                    case States.waitingReloadFalseSignal:
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        loadFalseSignalP3.DoJob();
                        // The reload result is not checked; done is enough to move on to the
                        // post-download parameters.
                        if (loadFalseSignalP3.JobState == CommJob.JobStates.done)
                            state = States.postDownloadSpecialParameters;
                        break;
                    case States.postDownloadSpecialParameters:
                        // Created in download mode with only the device data; it decides from the
                        // change counters whether it has anything to send.
                        specialPostDownloads = new SpecialCommFunctionPostDownloadP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData);
                        if (specialPostDownloads.DownloadRequired(changeCounters))
                            state = States.waitPostDownloadSpecialParameters;
                        else
                            state = States.reloadSpecificParameters;
                        break;
                    case States.waitPostDownloadSpecialParameters:
                        specialPostDownloads.DoJob();
                        if (specialPostDownloads.CommFunctionState == CommJob.JobStates.done)
                        {
                            // Unlike the blob and address stages, a failure here is fatal: it
                            // copies the error message and ends in doneError.
                            Success = specialPostDownloads.Success;
                            if (!Success)
                            {
                                lastError = specialPostDownloads.ErrorMessage;
                                state = States.doneError;
                            }
                            else
                                state = States.reloadSpecificParameters;
                        }
                        break;
                    case States.reloadSpecificParameters:
                        // UploadRequired takes no counters; when it returns false, the job goes
                        // directly to the address stage.
                        specialReload = new SpecialCommFunctionReloadP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData);
                        if (specialReload.UploadRequired())
                            state = States.waitReloadSpecificParameters;
                        else
                            state = States.changeDeviceAddress;
                        break;
                    case States.waitReloadSpecificParameters:
                        specialReload.DoJob();
                        if (specialReload.CommFunctionState == CommJob.JobStates.done)
                        {
                            // A failure ends the job with the function's error message; success
                            // moves on to the address stage.
                            Success = specialReload.Success;
                            if (!Success)
                            {
                                lastError = specialReload.ErrorMessage;
                                state = States.doneError;
                            }
                            else
                                state = States.changeDeviceAddress;
                        }
                        break;
                    case States.changeDeviceAddress:
                        // The bus type is derived from the device type id. Only the bus type that
                        // the code compares against pb gets an address change; every other bus
                        // goes straight to reload.
                        ZalvarenSubDeviceId zalvarenDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                        if (zalvarenDeviceId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                        {
                            functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                            // download the small change Address job
                            JobRequestData request = new JobRequestData();
                            // The address sub-job blocks the GUI and sends no progress of its own;
                            // its progress is reported through this job's step instead.
                            request.BlockingGui = true;
                            request.SendFdtOnProgress = false;
                            request.JobType = JobTypes.changeDeviceAddress;
                            request.GuiId = "unknown";
                            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                            // With an address value of "5", the XML sent is <ChangeDeviceAddress
                            // subJob="changeAddress" bustype="PB_DPV1" address="5" />.
                            doc.LoadXml("<ChangeDeviceAddress subJob=\"changeAddress\" />");
                            doc.DocumentElement.SetAttribute("bustype", "PB_DPV1");
                            doc.DocumentElement.SetAttribute("address", devData.GetVariable("PA_PB_DeviceAddress_Data").ValueStr);
                            request.SpecificData = doc.OuterXml;
                            changeAddressP3 = new CommJobChangeDeviceAddressP3(request, commServer, devData, parList, transactionsList, context, dictionary);
                            // If the sub-job reports that no change is needed, the job goes
                            // straight to reload without polling it.
                            if (changeAddressP3.UpDnloadRequired())
                                state = States.waitChangeDeviceAddress;
                            else
                                state = States.reload;
                        }
                        else
                            state = States.reload;
                        break;
                    case States.waitChangeDeviceAddress:
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        changeAddressP3.DoJob();
                        // An address-change failure is not fatal: a non-empty error is logged,
                        // Success is left unchanged, and the reload runs as after a success.
                        if (changeAddressP3.JobState == CommJob.JobStates.done)
                            if (changeAddressP3.Success)
                                state = States.reload;
                            else
                            {
                                string err = changeAddressP3.GetLastError();
                                if (err != "") errorLogger.Add(err);
                                state = States.reload;
                            }
                        break;
                    case States.reload:

                        // Counters whose prediction applies are written into devData as
                        // validModified before the upload starts. For example, a counter uploaded
                        // as 12 with two changed items is set to 14.
                        for (int i = 0; i < changeCounters.Count; i++)
                        {
                            ChangeCounter counter = (ChangeCounter)changeCounters[i];
                            if (counter.PredictionForDownloadApplicable)
                            {
                                devData.GetVariable(counter.Name).ValueLong = counter.ExpectedAfterDownload;
                                devData.GetVariable(counter.Name).Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                            }
                        }
                        // Each collected post-write action is invoked by name from the device's
                        // function namespace, in the order getDownloadItemList first met it. A
                        // refused SIL download reaches this point with the list still empty.
                        DtmMethodsBase methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        for (int i = 0; i < postWriteActions.Count; i++)
                            methods.InvokeFunction((string)postWriteActions[i], new DtmMethodArgument(devData, context, dictionary, 0), null);


                        // The upload job is created here but first driven in waitingReload. Both
                        // branches move there, and only the job type and factory differ.
                        if (synchronizedMode)
                        {
                            JobRequestData request = new JobRequestData();
                            request.JobType = JobTypes.uploadGui;
                            reloadJob = CommJobFactoryP3.Upload(request, commServer, devData, parList, transactionsList, context, dictionary);
                            state = States.waitingReload;
                        }
                        else
                        {
                            JobRequestData request = new JobRequestData();
                            request.JobType = JobTypes.uploadGuiNonSync;
                            request.SpecificData = pageParameterList;
                            reloadJob = CommJobFactoryP3.UploadSwl(request, commServer, devData, parList, transactionsList, context, dictionary);
                            state = States.waitingReload;
                        }
                        break;
                    case States.waitingReloadChangeCounter:
                        // Uploads the change counters again with the existing loader. On success
                        // it sets the modification date and the state of unknown parameters, then
                        // finishes with doneOk whether or not the loader succeeded.
                        changeCounterLoader.DoJob();
                        if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
                        {
                            P3Functions functions2 = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                            if (changeCounterLoader.Success)
                            {
                                changeCounterLoader.SetModificationDate(devData);
                                CommJobUploadP3swl.SetStateForUnknownParameter(devData, parList, changeCounterLoader.ChangeCounterList);
                            }
                            state = States.doneOk;
                        }
                        break;
                    case States.waitingReload:
                        // The reload job's percent is turned into a fraction, for example 40
                        // percent becomes 0.4, and placed into the 35 percent reload step.
                        progress = progressData.GetProgressInfo((int)state, reloadJob.Progress.Percent / 100.0, jobType);
                        reloadJob.DoJob();
                        if (reloadJob.JobState == JobStates.done)
                        {
                            // On success, devData is replaced by the reloaded set, so GetVariables
                            // from then on returns the data just read from the device.
                            Success = reloadJob.Success;
                            if (!Success)
                            {
                                lastError = reloadJob.GetLastError();
                                state = States.doneError;
                            }
                            else
                            {
                                state = States.doneOk;
                                devData = reloadJob.GetVariables();
                            }
                        }
                        break;
                    case States.doneOk:
                        // Both end states report 100 percent and set jobDone. The job stays in the
                        // end state, so further calls repeat this step.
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

        /// <summary>overloadable function get specific job data</summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // A nonzero commStatus is reported as an error. commStatus is only set in
            // waitingStandardParameter, so a job that ended without success is reported as an error too.
            if (commStatus == 0 && Success)
            {
                // good result => return the result data
                CsrUpDownload data = new CsrUpDownload();
                // The result carries only the device name. deviceName is only ever set to ""
                // inside this class, in the constructor.
                data.DeviceName = deviceName;
                res.SpecificData = data;
            }
            else
            {
                // communication problem
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
            }
        }

        /// <summary>overlaod able release function</summary>
        public override void Release()
        {
            // Only the table function and the download packet are handled here. Both are null
            // until their stages have run.
            if (lintab != null) lintab.Cancel();
            if(comm != null) comm.Release();
        }

        /// <summary>
        /// Find the parameter items for upDownload
        /// Creates the instance of the upDownloadItem
        /// </summary>
        /// <returns>List of upDownload items</returns>
        protected ArrayList getDownloadItemList()
        {
            // index counts items in creation order and is passed to each new item; the order used
            // for communication is the one left after sorting.
            ArrayList returnList = new ArrayList();
            int index = 0;
            // Every device variable is checked; variables without a matching parameter or marked
            // ReadOnly are skipped. ReadOnly defaults to false, so a parameter without that
            // property counts as writable.
            foreach (InstanceVariable devItem in devData.Variables)
            {
                Parameter par = parList.Items.GetItemByName(devItem.ID);
                if (par != null && !(bool)par.GetPropertyValue("ReadOnly", context, devData, dictionary, "", 0,false))
                {
                    Transaction tr = transactionsList.Items.GetItemByName(par.TransactionName);
                    ElementPropertyConst downloadException = par.PropertyList.GetItemByName("DownloadException") as ElementPropertyConst;
                    // With DownloadException "3", the parameter is written through the transaction
                    // named by WriteTransactionName. If that property is missing, the normal
                    // transaction is kept. If the name is not found, tr becomes null and the
                    // parameter is skipped.
                    if (downloadException != null && downloadException.ConstValue == "3")
                    {
                        // Download an separate transaction
                        ElementPropertyConst writeTransactionName = par.PropertyList.GetItemByName("WriteTransactionName") as ElementPropertyConst;
                        if (writeTransactionName != null)
                            tr = transactionsList.Items.GetItemByName(writeTransactionName.ConstValue);
                    }
                    // Only VvoG3Transaction objects marked UsedByDtm can be downloaded, which also
                    // guarantees that the cast further below is not null.
                    if (tr != null && tr is VvoG3Transaction && tr.UsedByDtm)
                    {
                        bool download = false;
                        // Download is requested when the status is statusLocChanged
                        string parameterClass = (string)par.GetPropertyValue("ParameterClass", "");

                        string changeCounterGroup = (string)par.GetPropertyValue("ChangeCounterGroup", "");
                        // When all parameters are to be sent, a parameter is also selected if its
                        // group's counter is not equal. IndexOf finds the counter through
                        // ChangeCounter equality with a new instance built from the group name.
                        if (changeCounterGroup != "" && !downloadOnlyChangedParameter)
                        {
                            int index1 = changeCounters.IndexOf(new ChangeCounter(changeCounterGroup));
                            if (index1 >= 0 && !(changeCounters[index1] as ChangeCounter).IsEqual())
                                download = true;
                        }

                        // A modified flag of 1 or a validModified status selects the parameter
                        // whatever the counter result above.
                        if (devItem.Modified == 1 || devItem.Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                            download = true;


                        //Not critical if not supported in device
                        if (downloadException != null && downloadException.ConstValue == "1")
                            download = false;

                        // From here on, each check can only clear download, so any veto wins over
                        // both reasons above. The vetoes are the not-critical exception "1",
                        // Dynamic "1", a failed firmware version check, default data, and a
                        // transaction index of 999.
                        ElementPropertyConst isDynamic = par.PropertyList.GetItemByName("Dynamic") as ElementPropertyConst;
                        if (isDynamic != null && isDynamic.ConstValue == "1")
                            download = false;

                        // The parameter's version range is checked against the firmware version of
                        // the connected device from the online info.
                        if (!par.CheckVersion(context.OnlineInfo.FirmwareVersion))
                            download = false;

                        // Default data is never downloaded for classes other than "K". The
                        // NoDownloadOfDefaultData check below can therefore only change the
                        // outcome for class "K".
                        if ((string)par.GetPropertyValue("ParameterClass", "") != "K")
                            if (devItem.Status == InstanceVariables.InstanceDataStatusTypes.defaultData)
                                download = false;

                        if ((bool)par.GetPropertyValue("NoDownloadOfDefaultData", false))
                        {
                            // Traced only in debug builds, for every parameter with this property,
                            // whether or not the download is then cleared.
                            Debug.WriteLine("NoDownloadOfDefaultData=TRUE " + devItem.Status.ToString());
                            if (devItem.Status == InstanceVariables.InstanceDataStatusTypes.defaultData)
                                download = false;
                        }

                        VvoG3Transaction vvoTr = tr as VvoG3Transaction;

                        if (vvoTr.Index == 999)
                            download = false;

                        if (download)
                        {
                            Debug.Assert(vvoTr != null, "Wrong Transaction for:" + par.Name);
                            // If an item for this transaction already exists and the transaction
                            // is not communicated separately, no new item is added. The parameter
                            // then only contributes its post-write action below.
                            upDownloadItemP3 upDnld = upDownloadItemP3.FindUiItem(vvoTr, returnList);
                            if (upDnld == null || vvoTr.CommunicateSeparately)
                            {
                                // Add the object to the list
                                upDnld = new upDownloadItemP3(index, vvoTr, null, context.OnlineInfo.Vvo3ParameterVersion, par.Name,vvoTr.CommunicateSeparately);
                                // The order is taken from the parameter's DownloadOrder, or 0 if
                                // it is not set.
                                upDnld.Order = (int)par.GetPropertyValue("DownloadOrder", 0);
                                returnList.Add(upDnld);
                                index++;
                                // Store the error handling mode
                                if (downloadException != null)
                                    upDnld.DownloadException = downloadException.ConstValue;
                            }
                            // The action is collected for every selected parameter, including
                            // those that join an existing item. Duplicates are dropped, so each
                            // action runs once in the reload stage.
                            string postWriteAction = (string)par.GetPropertyValue("PostWriteAction", "");
                            if (postWriteAction != "" && !postWriteActions.Contains(postWriteAction))
                                postWriteActions.Add(postWriteAction);
                        }
                    }
                }
            }
            // ArrayList.Sort uses the items' own comparison. CommIndex is assigned later in this
            // sorted order.
            returnList.Sort();
            return returnList;
        }

        /// <summary>overload able get variable function</summary>
        public override InstanceVariables GetVariables()
        {
            // Before a successful reload, this is the device data passed to the constructor;
            // afterwards it is the reload job's variables.
            return devData;
        }

        /// <summary>
        /// Did the operation changed device data
        /// </summary>
        public override bool VariablesChanged
        {
            // Reports a change in every case, including cancellation and failed downloads.
            get { return true; }
        }

    }
}
