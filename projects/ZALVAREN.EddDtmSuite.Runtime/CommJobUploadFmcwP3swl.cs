/*
 * Reads a page of parameters from a connected device as a state machine that moves ahead by at
 * most one state on each doJob call. The constructor builds the list of parameter names the page
 * asks for. The job then loads change counters, checks the unit settings, and reads the changed
 * standard parameters in one packet. Where counters, load status and the page list call for it,
 * sub-jobs then load additional electronics, the linearization table, the false signal, the false
 * echo blob and the comparison curve. The fields comm, items, changeCounters and postReadActions
 * carry data from one state to the next, and doneOK applies post-read actions, stores the device
 * counters and clears the modified flags.
 */
using System;
using System.Collections;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobUploadFmcwP3swl : CommJobUploadP3swl {
        /// <summary>
        /// Most steps come as a pair: one state builds a request or sub-job, and a waiting state
        /// polls it until it reports done. The integer values of the waiting states serve as
        /// progress step keys, both in AddStep and in GetProgressInfo.
        /// </summary>
        enum States { notStarted, waitingBaseData, referencedParameters, waitingReferencedParameters, standardParameter, waitingStandardParameter, 
            addElectronics, waitaddElectronics, linTable, waitingLinTable, falseSignal, waitingFalseSignal,
            falseSignalCurveBlob,waitingFalseSignalCurveBlob,comparisonCurve,waitComparisonCurve,
            loadEventList,waitingLoadEventList, doneOK, doneError };

        /// <summary>
        /// Starts at notStarted; doneOK and doneError are the only states that set jobDone.
        /// </summary>
        States       state;

        /// <summary>
        /// Each sub-job below is created in its preparing state and driven with DoJob only in the
        /// matching waiting state.
        /// </summary>
        CommJobEchoP3                       loadFalseSignalP3;
        CommJobEchoCurveStorage             loadEchoCurveStorage;
        CommJobFalseEchoBlobP3              loadFalseEchoBlob;
        /// <summary>
        /// Its serialized XML becomes the false-signal sub-job's SpecificData, with
        /// FalseSignalUpload set.
        /// </summary>
        RequestEchoCurvesP3                 requestfSCurve;
        protected CommJobEventListP3        loadEventListP3;


        /// <summary>
        /// Besides resetting the shared fields, the constructor fills pageParameterList, which
        /// later decides which parameters and sub-uploads the job may touch.
        /// </summary>
        public CommJobUploadFmcwP3swl(JobRequestData initData, NetCommWrapper commServer,
            InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, Text.TextProvider dictionary)
            : base(initData, commServer, devData, parList, transactionsList, context, dictionary) {
            jobType = JobTypes.uploadGuiNonSync;

            state = States.notStarted;
            deviceName = "";
            changeCounters = new ChangeCounterArrayList();
            items = new ArrayList();
            postReadActions = new ArrayList();
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            lintab = null;
            addElectronics = null;
            pageParameterList = new ArrayList();
            // SpecificData is split on commas with no trimming, so "LinTabX,FalseSignal" adds two
            // names and "A,,B" also adds an empty name; the list is only searched with Contains,
            // so duplicates do no harm.
            String[] arr = initData.SpecificData.Split(new char[] { ',' });
            for (int i = 0; i < arr.Length; i++)
                if (arr[i] != null)
                    pageParameterList.Add(arr[i]);
            // These eight names are appended for every page, so getUploadItemList can always
            // select them, whatever the caller requested.
            pageParameterList.Add("DeviceUnits_PhysicalValueUnit");
            pageParameterList.Add("DeviceTag");
            pageParameterList.Add("ApprovalWhg");
            pageParameterList.Add("DeviceName");
            pageParameterList.Add("Serialnumber");
            pageParameterList.Add("DeviceTypeId");
            pageParameterList.Add("BusTypeId");
            pageParameterList.Add("ManufacturerId");
        }

        /// <summary>
        /// Each call does the work of one state and returns; waiting states poll a non-blocking
        /// operation and keep their state until it finishes. releaseRequest is checked before any
        /// state work, so a cancel ends the job as failed on the next call, from any state.
        /// </summary>
        protected override void doJob() {
            if (releaseRequest) {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else
                switch (state) {
                    // Registers the progress steps with weights 5, 1, 60, 10 and 10, starting at
                    // 10 percent, and prepares identification data before anything is read.
                    case States.notStarted:
                        Success = true;
                        postReadActions = new ArrayList();
                        progressData.StartPerc = 10;
                        progressData.AddStep((int)States.waitingBaseData, 5, dictionary.Text("103") + ".");
                        progressData.AddStep((int)States.waitingReferencedParameters, 1, dictionary.Text("103") + "..");
                        progressData.AddStep((int)States.waitingStandardParameter, 60, dictionary.Text("103") + "...");
                        progressData.AddStep((int)States.waitingLinTable, 10, dictionary.Text("103") + " " + dictionary.Text("4204"));
                        progressData.AddStep((int)States.waitingFalseSignal, 10, dictionary.Text("103") + " " + dictionary.Text("178"));

                        // The serial-number preparation runs before the identification data is
                        // copied in, and both come before serialNumberOld is read.
                        DtmMethodsBase.PrepareForChangedSerialnumber(devData, context.OnlineInfo.SerialNumber, context);

                        CommJobUploadFmcwP3.CopyDataFromIdentInfo(devData, context);

                        changeCounterLoader = new SpecialCommFunctionChangeCounterP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload,
                             devData, parList, transactionsList);


                        // Kept until doneOK, where PostReadCheckSerialNumber compares it with the
                        // value present after the upload.
                        serialNumberOld = devData.GetVariable("Serialnumber").ValueStr;

                        state = States.waitingBaseData;

                        break;

                    // The change-counter loader is advanced by one DoJob per call and reports its
                    // own progress fraction.
                    case States.waitingBaseData:
                        progress = progressData.GetProgressInfo((int)state, changeCounterLoader.Progress, this.jobType);

                        changeCounterLoader.DoJob();

                        if (changeCounterLoader.CommFunctionState == JobStates.done) {
                            if (changeCounterLoader.Success) {
                                changeCounters = changeCounterLoader.ChangeCounterList;
                                // Downgrades loaded variables whose counter group changed on the
                                // device, so getUploadItemList treats them as not fully loaded and
                                // reads them again.
                                SetStateForUnknownParameter(devData, parList, changeCounters);
                                changeCounterLoader.SetModificationDate(devData);

                                state = States.referencedParameters;
                            }
                            else {
                                // Error text is "E", the numeric comm status, a newline and the
                                // loader's message.
                                lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                                state = States.doneError;
                            }
                        }
                        break;
                    case States.referencedParameters:
                        // The unit structure is read only when the physical-value unit is not
                        // fully loaded; otherwise the job goes straight to the standard
                        // parameters.
                        if (devData.GetVariable("DeviceUnits_PhysicalValueUnit").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) {
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                            comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.SupplementaryUnits, context.DeviceTypeId));
                            state = States.waitingReferencedParameters;
                        }
                        else
                            state = States.standardParameter;
                        break;

                    case States.waitingReferencedParameters:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK) {
                                // The reply is decoded as two unsigned 16-bit words, physical unit
                                // first and temperature unit second, matching the packet item
                                // number 1 used in the request.
                                CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[2] {
                      new CommPacket.VvoStructElement("unitPhys", "UWORD"),
                      new CommPacket.VvoStructElement("unitTemp", "UWORD")
                  };
                                comm.GetDataStructG3(1, ref elements);

                                bool unitsChanged = false;
                                unitsChanged = (devData.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt != elements[0].GetDataUInt16);
                                unitsChanged |= (devData.GetVariable("DeviceUnits_TemperatureUnit").ValueInt != elements[1].GetDataUInt16);

                                // If either unit differs from the stored value, every change
                                // counter's CounterInstance is set to -1 before standard
                                // parameters are chosen, and getUploadItemList selects parameters
                                // through IsEqual on these counters.
                                if (unitsChanged)
                                    for (int i = 0; i < changeCounters.Count; i++) {
                                        ChangeCounter cc = (ChangeCounter)changeCounters[i];
                                        cc.CounterInstance = -1;
                                    }

                                state = States.standardParameter;
                            }
                            else {
                                lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                state = States.doneError;
                            }
                        }
                        break;

                    // All selected items go into a single packet; each item's CommIndex was
                    // assigned in getUploadItemList and identifies its part of the reply.
                    case States.standardParameter:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                        items = getUploadItemList();
                        for (int i = 0; i < items.Count; i++) {
                            upDownloadItemP3 item = items[i] as upDownloadItemP3;
                            VvoG3Transaction vvoT = item.LinkedTransaction;

                            // Items with SubIndex 0 use the overload without a subindex; any other
                            // value asks for that subindex of the transaction.
                            if (item.SubIndex == 0)
                                comm.AddParameterG3(item.CommIndex, vvoT.Index);
                            else
                                comm.AddParameterG3(item.CommIndex, vvoT.Index, item.SubIndex);
                        }
                        state = States.waitingStandardParameter;
                        break;

                    case States.waitingStandardParameter:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();
                            // VVOErrorCode (partial reply) is accepted as success, the same as OK.
                            // GetSpecificData applies the same limit.
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK || commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode) {
                                // Each item copies its share of the reply into devData;
                                // SetVariables works on the same items list built in
                                // standardParameter, so the two states must run in this order.
                                for (int i = 0; i < items.Count; i++) {
                                    upDownloadItemP3 item = items[i] as upDownloadItemP3;

                                    item.SetVariables(comm, devData, context, dictionary, parList);

                                }
                                state = States.addElectronics;

                            }
                            else {
                                lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                state = States.doneError;
                            }
                        }
                        break;

                    // Whether additional electronics are loaded depends only on the page list
                    // passed to UploadRequired.
                    case States.addElectronics:
                        addElectronics = new SpecialCommFunctionAddElectronicsP3(this.commServer, this.context, SpecialCommFunctions.CommFunctionOperations.upload, devData);
                        if (addElectronics.UploadRequired(pageParameterList))
                            state = States.waitaddElectronics;
                        else
                            state = States.linTable;
                        break;

                    // Only completion is checked here, so the job continues to the linearization
                    // table whatever the result of this sub-function.
                    case States.waitaddElectronics:
                        addElectronics.DoJob();
                        if (addElectronics.CommFunctionState == JobStates.done)
                            state = States.linTable;
                        break;

                    // The table function is built over the current LinTabX and LinTabY arrays and
                    // runs only when the change counters or the page list require it.
                    case States.linTable:
                        lintab = new SpecialCommFunctionLintableP3(this.commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, 128,
                             (InstanceVariableArray)this.devData.Variables["LinTabX"],
                             (InstanceVariableArray)this.devData.Variables["LinTabY"], dictionary);

                        if (lintab.UploadRequired(changeCounters, pageParameterList))
                            state = States.waitingLinTable;
                        else
                            state = States.falseSignal;
                        break;

                    case States.waitingLinTable:
                        progress = progressData.GetProgressInfo((int)state, lintab.Progress, this.jobType);

                        lintab.DoJob();

                        if (lintab.CommFunctionState == JobStates.done) {
                            if (lintab.Success) {
                                // On success the stored table arrays are replaced by the tables
                                // just read.
                                devData.Variables["LinTabX"] = lintab.GetTableX();
                                devData.Variables["LinTabY"] = lintab.GetTableY();

                                state = States.falseSignal;
                            }
                            else {
                                lastError = "E" + lintab.CommStatus.ToString() + "\n" + lintab.ErrorMessage;
                                state = States.doneError;
                            }
                        }
                        break;

                    // The false signal is loaded only when the variable exists, the page asks for
                    // FalseSignal, and either the counters call for it or the variable's status is
                    // invalidModified.
                    case States.falseSignal:
                        requestfSCurve = new RequestEchoCurvesP3();
                        requestfSCurve.FalseSignalUpload = true;

                        JobRequestData specData = new JobRequestData();
                        specData.JobType = JobTypes.falseSignal;
                        specData.SpecificData = requestfSCurve.SerializeXml();

                        if (devData.GetVariable("FalseSignal") != null) {
                            loadFalseSignalP3 = new CommJobEchoP3(specData, commServer, devData, context, parList, transactionsList, dictionary);

                            if (loadFalseSignalP3.UploadRequired(changeCounters) ||
                                devData.GetVariable("FalseSignal").Status == InstanceVariables.InstanceDataStatusTypes.invalidModified) {
                                if (pageParameterList.Contains("FalseSignal"))
                                    state = States.waitingFalseSignal;
                                else
                                    state = States.falseSignalCurveBlob;
                            }
                            else
                                state = States.falseSignalCurveBlob;
                        }
                        else
                            state = States.falseSignalCurveBlob;

                        break;

                    // The sub-job's own progress is not read, so this step always reports a fixed
                    // fraction of 0.5; its result is not checked before moving on.
                    case States.waitingFalseSignal:
                        progress = progressData.GetProgressInfo((int)state, 0.5, this.jobType);

                        loadFalseSignalP3.DoJob();
                        if (loadFalseSignalP3.JobState == CommJob.JobStates.done) {
                            state = States.falseSignalCurveBlob;
                        }
                        break;

                    // The blob step runs only when the device functions for this namespace report
                    // false echo curve storage, and it needs both a counter change and
                    // "FalseEchoCurveBlob" in the page list.
                    case States.falseSignalCurveBlob:
                        P3Functions func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary);
                        if (func.FalseEchoCurveStorageAvailable(arg)) {
                            RequestEchoCurvesP3 requestBlob = new RequestEchoCurvesP3();
                            requestBlob.FalseSignalUpload = true;

                            JobRequestData specDataBlob = new JobRequestData();
                            specDataBlob.JobType = JobTypes.falseSignalCurveBlob;
                            specDataBlob.SpecificData = requestBlob.SerializeXml();

                            loadFalseEchoBlob = new CommJobFalseEchoBlobP3(specDataBlob, commServer, devData, parList, transactionsList, context, dictionary);

                            if (loadFalseEchoBlob.UploadRequired(changeCounters) && pageParameterList.Contains("FalseEchoCurveBlob")) {
                                state = States.waitingFalseSignalCurveBlob;
                            }
                            else
                                state = States.comparisonCurve;
                        }
                        else
                            state = States.comparisonCurve;
                        break;

                    case States.waitingFalseSignalCurveBlob:
                        progress = progressData.GetProgressInfo((int)state, 0.5, this.jobType);
                        loadFalseEchoBlob.DoJob();
                        if (loadFalseEchoBlob.JobState == CommJob.JobStates.done) {
                            state = States.comparisonCurve;
                            // A blob error is only logged; the job still goes on to the comparison
                            // curve.
                            string err = loadFalseEchoBlob.GetLastError();
                            if (err != "")
                                errorLogger.Add(err);
                        }
                        break;

                    // The comparison curve is loaded when the counters call for it or the curve is
                    // not fully loaded, and only if the page asks for "ComparisonEchoCurve".
                    case States.comparisonCurve:
                        func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        arg = new DtmMethodArgument(devData, context, dictionary);
                        if (func.EchoCurveStorageAvailable(arg)) {
                            JobRequestData specData3 = new JobRequestData();
                            specData3.JobType = JobTypes.echoCurveStorage;
                            specData3.SpecificData = "<EchoCurveStorage selection=\"LoadComparisonCurve\"/>";

                            loadEchoCurveStorage = new CommJobEchoCurveStorage(specData3, commServer, devData, parList, transactionsList, context, dictionary);


                            if (loadEchoCurveStorage.UploadRequired(changeCounters) ||
                                devData.GetVariable("ComparisonEchoCurve").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) {
                                if (pageParameterList.Contains("ComparisonEchoCurve"))
                                    state = States.waitComparisonCurve;
                                else
                                    state = States.doneOK;
                            }
                            else
                                state = States.doneOK;
                        }
                        else
                            state = States.doneOK;
                        break;

                    case States.waitComparisonCurve:
                        // As with the other curve steps, progress is a fixed 0.5 while the sub-job
                        // runs.
                        progress = progressData.GetProgressInfo((int)state, 0.5, this.jobType);

                        loadEchoCurveStorage.DoJob();
                        if (loadEchoCurveStorage.JobState == CommJob.JobStates.done) {
                            Success = loadEchoCurveStorage.Success;

                            if (!Success)
                                state = States.doneOK;
                            else
                                state = States.doneOK;
                        }
                        break;
                    // Post-read actions run in the order their names were first collected, each
                    // once, before the serial-number check.
                    case States.doneOK:
                        DtmMethodsBase dtmMethod = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        for (int i = 0; i < postReadActions.Count; i++)
                            dtmMethod.InvokeFunction((string)postReadActions[i], new DtmMethodArgument(devData, context, dictionary, 0), null);

                        dtmMethod.PostReadCheckSerialNumber(serialNumberOld, new DtmMethodArgument(devData, context, dictionary));
                        // Each change counter's device value is written to its variable and marked
                        // loaded, so the next upload compares against these values.
                        for (int i = 0; i < changeCounters.Count; i++) {
                            ChangeCounter cc = changeCounters[i] as ChangeCounter;
                            devData.GetVariable(cc.Name).ValueLong = cc.CounterDevice;
                            devData.GetVariable(cc.Name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        }

                        // Modified flags are cleared only after all writes above, so none of this
                        // job's own changes stay marked as modified.
                        devData.ResetModified();

                        Success = true;
                        progress = new ProgressInfo(jobType, "", 100, false);
                        jobDone = true;
                        break;

                    // Reached from any failing step; lastError was set there, or in doJob when the
                    // job was cancelled.
                    case States.doneError:
                        Success = false;
                        progress = new ProgressInfo(jobType, "", 100, false);
                        jobDone = true;
                        break;

                }
        }

        /// <summary>
        /// Cancels the table function and releases the last packet created; either may still be
        /// null if the job stopped before reaching it.
        /// </summary>
        public override void Release()
        {
            if (lintab != null)
                lintab.Cancel();
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// On success the whole devData is serialized, not only the items read in this job;
        /// commStatus is the status of the last packet polled.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // This depends on the VVOCommState ordering: values up to VVOErrorCode count as
            // success and return the serialized data, and any larger value returns error info.
            if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
            {
                CsrPageUpload data = new CsrPageUpload();
                data.ParameterXml = devData.Serialize();
                res.SpecificData = data;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        /// <summary>
        /// Returns the same InstanceVariables object the job wrote into.
        /// </summary>
        public override InstanceVariables GetVariables() {
            return devData;
        }
        /// <summary>
        /// Always reports changed variables, whichever steps actually ran.
        /// </summary>
        public override bool VariablesChanged {
            get { return true; }
        }
        /// <summary>
        /// Selects parameters that have a definition, are on the page, and use a VvoG3Transaction
        /// marked UsedByDtm. A parameter is chosen if it has no counter group, its group counter is
        /// found and differs, or its variable is not fully loaded. A firmware version mismatch,
        /// UploadException "1" or "2", or transaction index 999 then removes it. A group that is
        /// not found in the counter list adds nothing by itself.
        /// </summary>
        protected ArrayList getUploadItemList() {
            int commIndex = 0;
            ArrayList items = new ArrayList();

            foreach (InstanceVariable iVar in devData.Variables) {
                Parameter par = parList.Items.GetItemByName(iVar.ID);
                if (par != null && pageParameterList.Contains(iVar.ID)) {
                    Transaction trans = transactionsList.Items.GetItemByName(par.TransactionName);
                    if (trans != null && trans is VvoG3Transaction && trans.UsedByDtm) {
                        bool upload = false;
                        // An empty string means the parameter belongs to no counter group and is
                        // always a candidate.
                        string chgrp = (string)par.GetPropertyValue("ChangeCounterGroup", "");

                        if (chgrp != "") {
                            int index = changeCounters.IndexOf(new ChangeCounter(chgrp));
                            if (index >= 0 && !((ChangeCounter)changeCounters[index]).IsEqual())
                                upload = true;
                        }
                        else
                            upload = true;

                        if (iVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                            upload = true;

                        if (!par.CheckVersion(context.OnlineInfo.FirmwareVersion))
                            upload = false;

                        if (upload) {
                            ElementPropertyConst propCons = (ElementPropertyConst)par.PropertyList.GetItemByName("UploadException");
                            if (propCons != null)
                                if (propCons.ConstValue == "1" || propCons.ConstValue == "2")
                                    upload = false;
                        }

                        VvoG3Transaction vvoT = trans as VvoG3Transaction;

                        if (vvoT.Index == 999)
                            upload = false;

                        if (upload) {
                            Debug.Assert(vvoT != null, "Wrong Transaction for:" + par.Name);

                            // Parameters that share a transaction share one item, and commIndex
                            // counts distinct transactions: two parameters on transaction A and
                            // one on B give A at 0 and B at 1.
                            upDownloadItemP3 item = upDownloadItemP3.FindUiItem(vvoT, items);
                            if (item == null) {
                                item = new upDownloadItemP3(commIndex, vvoT, null, context.OnlineInfo.Vvo3ParameterVersion);
                                items.Add(item);
                                commIndex++;
                            }

                            // PostReadAction names are collected without duplicates into the list
                            // that was reset in notStarted and is run in doneOK.
                            string postReadActionFunction = (string)par.GetPropertyValue("PostReadAction", "");
                            if (postReadActionFunction != "" && !postReadActions.Contains(postReadActionFunction))
                                postReadActions.Add(postReadActionFunction);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// For every fully loaded variable whose counter group is found and differs from the
        /// device, status becomes defaultData; variables without a group, or whose group is missing
        /// from the list, keep their status.
        /// </summary>
        public static void SetStateForUnknownParameter(InstanceVariables devData, Parameters parList, ChangeCounterArrayList changeCounters) {
            foreach (InstanceVariable iVar in devData.Variables) {
                Parameter par = parList.Items.GetItemByName(iVar.ID);
                if (par != null && iVar.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded) {
                    string chgrp = (string)par.GetPropertyValue("ChangeCounterGroup", "");
                    if (chgrp != "") {
                        int index = changeCounters.IndexOf(new ChangeCounter(chgrp));
                        if (index >= 0 && !((ChangeCounter)changeCounters[index]).IsEqual())
                            iVar.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                    }
                }
            }
        }
    }
}
