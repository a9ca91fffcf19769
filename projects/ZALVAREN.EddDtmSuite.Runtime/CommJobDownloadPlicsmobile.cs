/*
 * Downloads parameters to a device as a state machine that advances one step per doJob call,
 * either doing one state's work or polling one pending operation. It first reads the device's
 * change counters, then sends the items built from changedParameterList in one packet. Next come
 * the MB block parameters, wrapped in deactivate and activate calls, and then the CB block
 * parameters, each only when such blocks exist. Files 1 to 3 are downloaded only when their
 * parameters or change counters differ, and then the modification date is written. Finally a GUI
 * upload job re-reads the device, and on success its variables replace devData.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime {
    public class CommJobDownloadPlicsmobile : CommJobDownloadMet6xx {
        /// <summary>
        /// Upload job created in the reload state and polled in waitReload; it supplies the final
        /// Success value and, on success, the variables returned by GetVariables.
        /// </summary>
        private CommJobUploadPlicsmobile reloadJob;
        /// <summary>
        /// Passes everything to the base job and adds no setup of its own, so all shared state
        /// (comm, items, progressData, changeCounters) comes from the base class.
        /// </summary>
        public CommJobDownloadPlicsmobile(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
           : base(initData, commServer, devData, parList, transactionsList, context, dictionary) {
        }
        /// <summary>
        /// Runs at most one state per call, so the caller must keep calling until jobDone is set;
        /// most wait states stay put until their operation reports done.
        /// </summary>
        protected override void doJob() {
           // Checked before every state, so a release request ends the job at once with
           // "Canceled", without passing through doneError's progress update.
           if (releaseRequest) {
              state = States.doneError;
              lastError = "Canceled";
              Success = false;
              jobDone = true;
              return;
           }
           switch (state) {
              case States.notStarted:
                 // Progress steps are keyed by the integer value of a state, which is why later
                 // calls pass (int)state to GetProgressInfo.
                 progressData.StartPerc = 10;
                 progressData.AddStep(0, 5, dictionary.Text("editor_sId_69"));
                 progressData.AddStep(1, 5, dictionary.Text("editor_sId_69"));
                 progressData.AddStep(5, 30, dictionary.Text("editor_sId_69"));
                 progressData.AddStep(29, 10, dictionary.Text("4359"));
                 progressData.AddStep(30, 10, dictionary.Text("4359"));
                 progressData.AddStep(31, 10, dictionary.Text("4359"));
                 progressData.AddStep(43, 10, dictionary.Text("103"));
                 progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                 // The change-counter function runs as an upload: it reads the device's counters
                 // that later decide whether files 1 to 3 must be sent.
                 changeCounterLoader = new SpecialCommFunctionChangeCounterMet(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);
                 state = States.waitBaseData;
                 break;

              case States.waitBaseData:
                 progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                 changeCounterLoader.DoJob();
                 if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done) {
                    if (changeCounterLoader.Success) {
                       changeCounters = changeCounterLoader.ChangeCounterList;
                       state = States.standardParameter;
                    }
                    else {
                       // Error text is "E", the numeric status, a newline, then the message; for
                       // example, status 5 gives "E5" on the first line.
                       lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                       state = States.doneError;
                    }
                 }
                 break;

              case States.standardParameter:
                 comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                 items.Clear();
                 // Items are built from changedParameterList only, and items is cleared first
                 // because the list is reused by every block stage below.
                 getDownloadItemList(items, changedParameterList);
                 for (int i = 0; i < items.Count; i++) {
                    upDownloadItem item = items[i] as upDownloadItem;
                    VvoTransaction tr = item.LinkedTransaction as VvoTransaction;
                    // The packet slot index is stored on the item so that
                    // GetParameterStatus(item.CommIndex) can later map each per-parameter result
                    // back to its item.
                    item.CommIndex = i;
                    // The transaction's Escape field is passed as a flag that is true only when it
                    // equals 1.
                    comm.AddParameter(item.CommIndex, tr.Number, tr.Escape == 1, item.VvoIndex);
                    item.SetDownloadData(comm, devData, parList);
                 }
                 state = States.waitStandardParameter;
                 break;

              case States.waitStandardParameter:
                 progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                 if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    // Status 0 and 1 both count as success. With 1, each item whose parameter
                    // status is nonzero is looked up and its error text is logged, and the job
                    // still continues.
                    if (commStatus == 0 || commStatus == 1) {
                       if (commStatus == 1) {
                          for (int j = 0; j < items.Count; j++) {
                             upDownloadItem item = items[j] as upDownloadItem;
                             if (comm.GetParameterStatus(item.CommIndex) != 0) {
                                string info = item.GetErrorInfo(comm, parList, context, devData, dictionary, transactionsList);
                                // An empty error text is not logged.
                                if (info != "")
                                   errorLogger.Add(info);
                             }
                          }
                       }
                       state = States.initBlockParameterMB;
                       Success = true;
                    }
                    else {
                       lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                       state = States.doneError;
                    }
                 }
                 break;

              case States.initBlockParameterMB:
                 string blockNameMB = "MB";
                 items.Clear();
                 // Blocks are numbered from 1 up to MaxMbCount inclusive, and a slot counts only
                 // if its MbType variable exists; with a count of 0 no items are gathered and the
                 // MB stages are skipped.
                 for (Int32 count = 1; count <= devData.GetVariable("MaxMbCount").ValueInt; count++)
                    if (devData.GetVariable("MbType", blockNameMB, count) != null)
                       getDownloadItemList(blockNameMB, count, items);

                 if (items.Count > 0)
                    state = States.initDnDeactivateMB;
                 else
                    state = States.initBlockParameterCB;
                 break;

              case States.initDnDeactivateMB:
                 // The MB blocks are deactivated before their parameters are written and
                 // reactivated afterwards in initDnActivateMB; each helper is repeated until it
                 // returns true.
                 if (DownloadDeactivateMbBlock()) {
                    state = States.waitBlockParameterMB;
                 }
                 break;

              case States.waitBlockParameterMB:
                 if (DownloadBlockParameter()) {
                    // The state is rechecked so that a state set during DownloadBlockParameter is
                    // kept rather than overwritten by the normal next step.
                    if (state == States.waitBlockParameterMB)
                       state = States.initDnActivateMB;
                 }
                 break;

              case States.initDnActivateMB:
                 if (DownloadActivateMbBlock()) {
                    state = States.initBlockParameterCB;
                 }
                 break;

              case States.initBlockParameterCB:
                 string blockNameCB = "CB";
                 DtmMethodArgument mArgs = new DtmMethodArgument(devData, context, dictionary);
                 items.Clear();
                 // Same scan as for MB, using MaxCbCount and the CbSourceBlock variable. CB blocks
                 // get no deactivate or activate step.
                 for (Int32 count = 1; count <= devData.GetVariable("MaxCbCount").ValueInt; count++)
                    if (devData.GetVariable("CbSourceBlock", blockNameCB, count) != null)
                       getDownloadItemList(blockNameCB, count, items);

                 if (items.Count > 0)
                    state = States.waitBlockParameterCB;
                 else
                    state = States.initFile1;
                 break;

              case States.waitBlockParameterCB:
                 if (DownloadBlockParameter()) {
                    if (state == States.waitBlockParameterCB)
                       state = States.initFile1;
                 }
                 break;

              case States.initFile1:
                 Int32 fileNr1 = 1;
                 comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                 var changeCounter1 = changeCounters.GetItem("ChangeCounterFile1");
                 fileLoader = new SpecialCommFunctionFileLoader(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList, fileNr1);
                 // The file is sent if its parameters changed or if the device's counter differs;
                 // only when neither holds is file 1 skipped. Files 2 and 3 follow the same rule.
                 if (fileLoader.ParamChanged() || !changeCounter1.IsEqual())
                    state = States.waitFile1;
                 else
                    state = States.initFile2;
                 break;

              case States.waitFile1:
                 progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                 fileLoader.DoJob();
                 // On failure the state goes to doneError without setting lastError here.
                 if (fileLoader.CommFunctionState == CommJob.JobStates.done) {
                    if (fileLoader.Success) {
                       state = States.initFile2;
                    }
                    else {
                       state = States.doneError;
                    }
                 }
                 break;

              case States.initFile2:
                 Int32 fileNr2 = 2;
                 comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                 var changeCounter2 = changeCounters.GetItem("ChangeCounterFile2");
                 fileLoader = new SpecialCommFunctionFileLoader(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList, fileNr2);
                 if (fileLoader.ParamChanged() || !changeCounter2.IsEqual())
                    state = States.waitFile2;
                 else
                    state = States.initFile3;
                 break;

              case States.waitFile2:
                 progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                 fileLoader.DoJob();
                 if (fileLoader.CommFunctionState == CommJob.JobStates.done) {
                    if (fileLoader.Success) {
                       state = States.initFile3;
                    }
                    else {
                       state = States.doneError;
                    }
                 }
                 break;

              case States.initFile3:
                 Int32 fileNr3 = 3;
                 comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                 var changeCounter3 = changeCounters.GetItem("ChangeCounterFile3");
                 fileLoader = new SpecialCommFunctionFileLoader(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList, fileNr3);
                 if (fileLoader.ParamChanged() || !changeCounter3.IsEqual())
                    state = States.waitFile3;
                 else
                    state = States.postDownloadActions;
                 break;
              case States.waitFile3:
                 progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                 fileLoader.DoJob();
                 if (fileLoader.CommFunctionState == CommJob.JobStates.done) {
                    if (fileLoader.Success) {
                       state = States.postDownloadActions;
                    }
                    else {
                       state = States.doneError;
                    }
                 }
                 break;
              // Goes straight to the modification date; no post-download packet is polled on this
              // path.
              case States.postDownloadActions:
                 state = States.modificationDate;
                 break;
              case States.waitPostDownloadActions:
                 if (comm.PollAsync()) {
                    state = States.modificationDate;
                 }
                 break;
              case States.modificationDate:
                 // The modification-date function is created once and polled in the next state
                 // until it reports done.
                 var mod = new SpecialCommFunctionModificationDate(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList);
                 modificationDate = mod;
                 state = States.waitModificationDate;
                 break;
              case States.waitModificationDate:
                 modificationDate.DoJob();
                 if (modificationDate.CommFunctionState == CommJob.JobStates.done) {
                    if (modificationDate.Success) {
                       state = States.reload;
                    }
                    else {
                       lastError = "E" + modificationDate.CommStatus.ToString() + "\n" + modificationDate.ErrorMessage;
                       state = States.doneError;
                    }
                 }
                 break;
              case States.reload:
                 // The reload is a GUI upload that is given changedParameterList. It runs inside
                 // this job, which polls it on each call.
                 JobRequestData reloadjobData = new JobRequestData();
                 reloadjobData.JobType = CommJob.JobTypes.uploadGui;
                 reloadJob = new CommJobUploadPlicsmobile(reloadjobData, commServer, devData, parList, transactionsList, context, dictionary, changedParameterList);
                 state = States.waitReload;
                 break;
              case States.waitReload:
                 reloadJob.DoJob();
                 if (reloadJob.JobState == CommJob.JobStates.done) {
                    // The reload result decides the outcome: a failed reload fails the whole
                    // download even though all writes succeeded.
                    this.Success = reloadJob.Success;
                    if (this.Success == false) {
                       lastError = reloadJob.GetLastError();
                       state = States.doneError;
                       break;
                    }
                    else {
                       state = States.doneOk;
                       // The re-read variables replace devData, so GetVariables returns the
                       // device's values as read back after the download.
                       devData = reloadJob.GetVariables();
                    }
                 }
                 break;
              case States.doneOk:
                 // Both end states report 100 percent and set jobDone; only Success differs.
                 progress = new ProgressInfo(jobType, "", 100, false);
                 this.Success = true;
                 jobDone = true;
                 break;
              case States.doneError:
                 progress = new ProgressInfo(jobType, "", 100, false);
                 this.Success = false;
                 jobDone = true;
                 break;
           }
        }
        public override void GetSpecificData(ref CommServiceResult res) {
            // Device data is returned only for status 0. A run that ended with status 1 reports
            // error info even when Success is true.
            if (commStatus == 0 && this.Success) {
                CsrUpDownload specData = new CsrUpDownload();
                specData.DeviceName = deviceName;
                res.SpecificData = specData;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        public override void Release() {
            // Releases only the packet currently held in comm; the loaders and the reload job are
            // not released here.
            if (comm != null)
                comm.Release();
        }

        public override InstanceVariables GetVariables() {
           return devData;
        }

        /// <summary>
        /// Always reports a change, so callers take the variables from GetVariables after every
        /// run, even a failed one.
        /// </summary>
        public override Boolean VariablesChanged {
           get {
              return true;
           }
        }
    }
}
