/*
 * Uploads one page of device parameters as a state machine that the base job advances one step per
 * doJob call. It first loads the device's change counters and checks the device and temperature
 * units. It then reads, in one packet, every listed parameter whose group counter changed or whose
 * value is not fully loaded. After that it runs sub-functions and sub-jobs for extra electronics,
 * the linearisation table, the false signal, the false echo curve blob and the comparison curve,
 * each gated by its own UploadRequired or availability check, and the last three also by whether
 * the page list names the matching variable. The change counter list from the first step drives
 * the upload decisions of all later steps, and a cancel request or a failed read ends the job
 * through doneError.
 */
using System;
using System.Xml.XPath;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobUploadP3swl : CommJob
    {
        /// <summary>
        /// Each state that starts a request or sub-job is followed by its waiting state, and the
        /// int values of several waiting states double as progress step ids registered in
        /// notStarted.
        /// </summary>
        enum States
        {
            notStarted,
            waitingBaseData,
            referencedParameters,
            waitingReferencedParameters,
            standardParameter,
            waitingStandardParameter,
            addElectronics,
            waitaddElectronics,
            linTable,
            waitingLinTable,
            falseSignal,
            waitingFalseSignal,
            falseSignalCurveBlob,
            waitingFalseSignalCurveBlob,
            comparisonCurve,
            waitComparisonCurve,
            loadEventList,
            waitingLoadEventList,
            doneOK,
            doneError
        }

        /// <summary>
        /// Changed only inside doJob and only moved forward, so once doneOK or doneError has set
        /// jobDone nothing in this class returns it to notStarted.
        /// </summary>
        States state = States.notStarted;

        /// <summary>
        /// Status of the last polled packet. Failures of the change counter loader or the
        /// linearisation function put their status only into lastError, so GetSpecificData may then
        /// report the value left by an earlier packet, or 0 if none was polled yet.
        /// </summary>
        protected int commStatus;

        protected string deviceName = "";
        /// <summary>
        /// Holds whichever packet was created last, first the DeviceConfig read and then the
        /// parameter read, so Release acts on that one only.
        /// </summary>
        protected CommPacket comm;
        /// <summary>
        /// Replaced by the loader's list in waitingBaseData. ChangeCounter is a class, so the unit
        /// check's reset of CounterInstance changes the same objects that getUploadItemList and
        /// every sub-job's UploadRequired later inspect.
        /// </summary>
        protected ChangeCounterArrayList changeCounters = new ChangeCounterArrayList();
        protected ArrayList items = new ArrayList();                      // of type upDownloadItemP3;
        protected ArrayList postReadActions = new ArrayList();            // of type string;


        protected InstanceVariables devData;
        protected Parameters parList;
        protected Transactions transactionsList;
        protected DtmContext context;

      
        protected SpecialCommFunctionLintableP3 lintab;
        protected SpecialCommFunctionChangeCounterP3 changeCounterLoader;
        protected SpecialCommFunctionAddElectronicsP3 addElectronics;
        CommJobEchoP3 loadFalseSignalP3;
        CommJobEchoCurveStorage loadEchoCurveStorage;
        CommJobFalseEchoBlobP3 loadFalseEchoBlob;
        RequestEchoCurvesP3 requestfSCurve;
       protected CommJobEventListP3 aj;
       /// <summary>
       /// Serial number taken in notStarted after the ident data was copied, handed to
       /// PostReadCheckSerialNumber after the upload may have replaced it; Serialnumber is always
       /// on the page list.
       /// </summary>
       protected string serialNumberOld;

        /// <summary>
        /// Variable IDs this page asks for; only membership is ever tested, so duplicates between
        /// SpecificData and the fixed names change nothing.
        /// </summary>
        protected ArrayList pageParameterList;

        /// <summary>
        /// Upload specified page.
        /// </summary>
        public CommJobUploadP3swl(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            // jobType is passed to every progress report of this job.
            jobType = JobTypes.uploadGuiNonSync;

            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            lintab = null;
            addElectronics = null;
            pageParameterList = new ArrayList();
            string[] pageParameterArray;
            // SpecificData is split on commas into variable IDs; for example "LinTabX,FalseSignal"
            // gives two entries and the fixed names below bring the list to 13. An empty string
            // still yields one empty entry.
            pageParameterArray = initData.SpecificData.Split(",".ToCharArray());
            for (int i = 0; i < pageParameterArray.Length; i++)
            {
                if (pageParameterArray[i] != null)
                    pageParameterList.Add(pageParameterArray[i]);
            }
            // These identification and unit variables are added to every page, so their parameters
            // always take part in the standard read like any listed variable.
            pageParameterList.Add("DeviceUnit");
            pageParameterList.Add("DeviceTag");
            pageParameterList.Add("ApprovalWhg");
            pageParameterList.Add("ApprovalSil");
            pageParameterList.Add("DeviceName");
            pageParameterList.Add("Serialnumber");
            pageParameterList.Add("DeviceTypeId");
            pageParameterList.Add("ApprovalSilLock");
            pageParameterList.Add("BusTypeId");
            pageParameterList.Add("ManufacturerId");
            pageParameterList.Add("FirmwareVersionAscii");
        }

        protected override void doJob()
        {
            // Checked before the state switch on every call, so a cancel at any point ends the job
            // at once with "Canceled" and Success false, without passing through doneError or
            // setting final progress.
            if (this.releaseRequest)
            {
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
                        // Success starts true here, and postReadActions is recreated so the
                        // actions are gathered fresh when getUploadItemList runs.
                        Success = true;
                        postReadActions = new ArrayList();
                        progressData.StartPerc = 10;
                        // Registers progress steps keyed by the int value of the waiting states;
                        // the waiting cases later pass their own state back to GetProgressInfo to
                        // locate their step.
                        progressData.AddStep((int)States.waitingBaseData, 5, dictionary.Text("103") + ".");
                        progressData.AddStep((int)States.waitingReferencedParameters, 1, dictionary.Text("103") + "..");
                        progressData.AddStep((int)States.waitingStandardParameter, 60, dictionary.Text("103") + "...");
                        progressData.AddStep((int)States.waitingLinTable, 10, dictionary.Text("103") + " " + dictionary.Text("4204"));
                        progressData.AddStep((int)States.waitingFalseSignal, 10, dictionary.Text("103") + " " + dictionary.Text("178"));

                        // Both run before the change counters are read, and serialNumberOld is
                        // taken only after them, so it holds the serial as these two calls leave
                        // it.
                        DtmMethodsBase.PrepareForChangedSerialnumber(devData, context.OnlineInfo.SerialNumber, context);
                        CommJobUploadP3.CopyDataFromIdentInfo(devData, context);

                        // The loader is only created here; it is advanced by DoJob in
                        // waitingBaseData.
                        changeCounterLoader = new SpecialCommFunctionChangeCounterP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);
                        serialNumberOld = devData.GetVariable("Serialnumber").ValueStr;
                        state = States.waitingBaseData;
                        break;

                    case States.waitingBaseData:
                        // Progress is read before DoJob, so each report reflects the loader's
                        // state as of the previous call.
                        progress = progressData.GetProgressInfo((int)state, changeCounterLoader.Progress, jobType);
                        changeCounterLoader.DoJob();

                        // The else binds to the inner if: while the loader is not done the state
                        // stays put and the next call polls again, and only a finished but failed
                        // load ends the job.
                        if (changeCounterLoader.CommFunctionState == JobStates.done)
                            if (changeCounterLoader.Success)
                            {
                                changeCounters = changeCounterLoader.ChangeCounterList;
                                // Must run before the unit check and the item list, because it
                                // demotes loaded variables of changed groups to defaultData, which
                                // both later steps read as not fully loaded.
                                SetStateForUnknownParameter(devData, parList, changeCounters);
                                changeCounterLoader.SetModificationDate(devData);
                                state = States.referencedParameters;
                            }
                            else
                            {
                                lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                                state = States.doneError;
                            }
                        break;

                    // check DeviceUnit
                    case States.referencedParameters:
                        // The unit check costs one extra request, so it runs only while DeviceUnit
                        // is not fully known: never read, or marked by SetStateForUnknownParameter
                        // because its change counter group changed, still holding the old unit.
                        if (devData.GetVariable("DeviceUnit").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                        {
                            // Requests the DeviceConfig structure for this device type into packet
                            // slot 1, where the waiting case decodes it.
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                            comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.DeviceConfig, this.context.DeviceTypeId));
                            state = States.waitingReferencedParameters;
                        }
                        else
                            state = States.standardParameter;
                        break;

                    case States.waitingReferencedParameters:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        // Nothing but progress happens until PollAsync returns true; the case then
                        // runs once and moves the state on.
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                // The two UWORD fields are decoded in declaration order, unitPhys
                                // then unitTemp, and compared with the stored DeviceUnit and
                                // TemperatureUnit.
                                CommPacket.VvoStructElement[] temp = new CommPacket.VvoStructElement[2];
                                temp[0] = new CommPacket.VvoStructElement("unitPhys", "UWORD");
                                temp[1] = new CommPacket.VvoStructElement("unitTemp", "UWORD");
                                comm.GetDataStructG3(1, ref temp);
                                bool invalidate = false;

                                // Check devdata.GetVariable("DeviceUnit")
                                invalidate = !(devData.GetVariable("DeviceUnit").ValueInt == temp[0].GetDataUInt16);
                                invalidate |= !(devData.GetVariable("TemperatureUnit").ValueInt == temp[1].GetDataUInt16);

                                // If either unit differs, for example a stored DeviceUnit of 3
                                // against a device value of 5, every change counter gets
                                // CounterInstance -1; getUploadItemList and the sub-jobs decide
                                // uploads through these same counter objects, and doneOK writes
                                // back only CounterDevice.
                                if (invalidate)
                                {
                                    for (int i = 0; i < changeCounters.Count; i++)
                                    {
                                        ChangeCounter changeCounter = (ChangeCounter)changeCounters[i];
                                        changeCounter.CounterInstance = -1;
                                    }
                                }
                                state = States.standardParameter;
                            }
                            else
                            {
                                lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                state = States.doneError;
                            }
                        }
                        break;

                    // standard parameters (Standard V3 pages)
                    case States.standardParameter:
                       comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                       
                        // Building the item list also fills postReadActions as a side effect,
                        // which doneOK later runs.
                        items = getUploadItemList();
                        for (int i = 0; i < items.Count; i++)
                        {
                            upDownloadItemP3 ui = (upDownloadItemP3)items[i];
                            VvoG3Transaction lt = ui.LinkedTransaction;

                            // SubIndex 0 requests the whole transaction; any other value requests
                            // that single sub-index of it.
                            if (ui.SubIndex == 0)
                                comm.AddParameterG3(ui.CommIndex, lt.Index);
                            else
                                comm.AddParameterG3(ui.CommIndex, lt.Index, ui.SubIndex);
                        }

                        state = States.waitingStandardParameter;
                        break;

                    case States.waitingStandardParameter:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            // RetCodeProperty is accepted along with OK, so a partial property
                            // error still stores the values that were read, and the job can still
                            // end with success.
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK || commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            {
                                // Each item stores its part of the response into devData through
                                // SetVariables.
                                for (int i = 0; i < items.Count; i++)
                                {
                                    upDownloadItemP3 ui = (upDownloadItemP3)items[i];
                                    ui.SetVariables(comm, devData, context, dictionary, parList);
                                }
                                state = States.addElectronics;
                            }
                            else
                            {
                                lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                state = States.doneError;
                            }
                        }
                        break;

                    case States.addElectronics:                        
                        // A fresh function object is built here, and whether it runs is decided
                        // from the page list it is given, without the change counters.
                        addElectronics = new SpecialCommFunctionAddElectronicsP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload,devData);
                        if (addElectronics.UploadRequired(pageParameterList))
                            state = States.waitaddElectronics;
                        else
                            state = States.linTable;
                        break;

                    case States.waitaddElectronics:
                        // Advanced on each call until it reports done; this step sends no progress
                        // report.
                        addElectronics.DoJob();
                        if (addElectronics.CommFunctionState == JobStates.done)
                        {
                            state = States.linTable;
                        }
                        break;
                        
                    // linearisation table
                    case States.linTable:
                        // The current LinTabX and LinTabY arrays are handed over, and
                        // UploadRequired weighs both the change counters and the page list.
                        lintab = new SpecialCommFunctionLintableP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload,
                           128, (InstanceVariableArray)devData.Variables["LinTabX"], (InstanceVariableArray)devData.Variables["LinTabY"], dictionary);
                        if (lintab.UploadRequired(changeCounters, pageParameterList))
                            state = States.waitingLinTable;
                        else
                            state = States.falseSignal;
                        break;

                    case States.waitingLinTable:
                        progress = progressData.GetProgressInfo((int)state, lintab.Progress, jobType);
                        lintab.DoJob();
                        // Same nesting as the base data case: the else belongs to the inner if, so
                        // only a finished but failed read ends the job. On success the table
                        // objects in devData are replaced by the ones the function returns.
                        if (lintab.CommFunctionState == JobStates.done)
                            if (lintab.Success)
                            {
                                devData.Variables["LinTabX"] = lintab.GetTableX();
                                devData.Variables["LinTabY"] = lintab.GetTableY();
                                state = States.falseSignal;
                            }
                            else
                            {
                                lastError = "E" + lintab.CommStatus.ToString() + "\n" + lintab.ErrorMessage;
                                state = States.doneError;
                            }
                        break;

                    // false echo signal 
                    case States.falseSignal:
                        // The request is built in every case, but the sub-job is created only when
                        // a FalseSignal variable exists.
                        requestfSCurve = new RequestEchoCurvesP3();
                        requestfSCurve.FalseSignalUpload = true;
                        JobRequestData fjr = new JobRequestData();
                        fjr.JobType = JobTypes.falseSignal;
                        fjr.SpecificData = requestfSCurve.SerializeXml();
                        if (devData.GetVariable("FalseSignal") != null)
                        {
                            loadFalseSignalP3 = new CommJobEchoP3(fjr, commServer, devData, context, parList, transactionsList, dictionary);
                            // An upload is due when the counters say so or the stored curve is
                            // invalidModified, yet it runs only if the page lists FalseSignal; the
                            // inner break leaves the switch so the fallback to
                            // falseSignalCurveBlob is skipped.
                            if (loadFalseSignalP3.UploadRequired(changeCounters) || devData.GetVariable("FalseSignal").Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
                            {
                                if (pageParameterList.Contains("FalseSignal"))
                                {
                                    state = States.waitingFalseSignal;
                                    break;
                                }
                            }
                            state = States.falseSignalCurveBlob;
                        }
                        else
                            state = States.falseSignalCurveBlob;
                        break;

                    case States.waitingFalseSignal:
                        // The sub-job's own progress is not read here, so a fixed 0.5 is passed as
                        // the step's fraction.
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        loadFalseSignalP3.DoJob();
                        if (loadFalseSignalP3.JobState == JobStates.done)
                            state = States.falseSignalCurveBlob;
                        break;
                    case States.falseSignalCurveBlob:
                        // Availability of false echo curve storage is asked of the function set
                        // for the context's namespace; the cast expects that set to be
                        // P3Functions.
                        P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        DtmMethodArgument ma = new DtmMethodArgument(devData, context, dictionary);
                        if (f.FalseEchoCurveStorageAvailable(ma))
                        {
                            RequestEchoCurvesP3 requestCurve = new RequestEchoCurvesP3();
                            requestCurve.FalseSignalUpload = true;
                            JobRequestData blobRequest = new JobRequestData();
                            blobRequest.JobType = JobTypes.falseSignalCurveBlob;
                            blobRequest.SpecificData = requestCurve.SerializeXml();
                            loadFalseEchoBlob = new CommJobFalseEchoBlobP3(blobRequest, commServer, devData, parList, transactionsList, context, dictionary);
                            // Each else pairs with the nearest if, so both a needed upload that
                            // the page does not list and an upload that is not needed lead on to
                            // comparisonCurve.
                            if (loadFalseEchoBlob.UploadRequired(changeCounters))
                                if (pageParameterList.Contains("FalseEchoCurveBlob"))
                                    state = States.waitingFalseSignalCurveBlob;
                                else
                                    state = States.comparisonCurve;
                            else
                                state = States.comparisonCurve;
                        }
                        else
                        {
                            state = States.comparisonCurve;
                        }

                        break;
                    case States.waitingFalseSignalCurveBlob:
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        loadFalseEchoBlob.DoJob();
                        if (loadFalseEchoBlob.JobState == JobStates.done)
                        {
                            state = States.comparisonCurve;
                            // Errors of the blob job are only added to errorLogger; the upload
                            // carries on and can still end with success.
                            String lError = loadFalseEchoBlob.GetLastError();
                            if (lError != "")
                                errorLogger.Add(lError);
                        }
                        break;

                    // Comparison curve in DTMs
                    case States.comparisonCurve:
                        P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        DtmMethodArgument methodArgument = new DtmMethodArgument(devData, context, dictionary);
                        if (p3Functions.EchoCurveStorageAvailable(methodArgument))
                        {
                            JobRequestData jr = new JobRequestData();
                            jr.JobType = JobTypes.echoCurveStorage;
                            // The fixed selection asks the storage job for the comparison curve
                            // only.
                            jr.SpecificData = "<EchoCurveStorage selection=\"LoadComparisonCurve\"/>";
                            loadEchoCurveStorage = new CommJobEchoCurveStorage(jr, commServer, devData, parList, transactionsList, context, dictionary);
                            // An upload is due when the counters changed or the stored comparison
                            // curve is not fully loaded, and it runs only if the page lists
                            // ComparisonEchoCurve; otherwise the job goes straight to its finish
                            // step.
                            if (loadEchoCurveStorage.UploadRequired(changeCounters) || devData.GetVariable("ComparisonEchoCurve").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                                if (pageParameterList.Contains("ComparisonEchoCurve"))
                                {
                                    state = States.waitComparisonCurve;
                                }
                                else
                                    state = States.doneOK;
                            else
                                state = States.doneOK;
                        }
                        else
                        {
                            state = States.doneOK;
                        }
                        break;

                    case States.waitComparisonCurve:
                        // Uses the same fixed half progress as the other echo sub-jobs.
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        loadEchoCurveStorage.DoJob();
                        if (loadEchoCurveStorage.JobState == JobStates.done)
                        {
                            Success = loadEchoCurveStorage.Success;
                            if (!Success)
                                state = States.doneOK;
                            else
                                state = States.doneOK;
                        }
                        break;

                    // finish
                    case States.doneOK:
                        DtmMethodsBase fx = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        // Actions run in the order getUploadItemList first met them, each once,
                        // with a fresh method argument per call, and before the serial number
                        // check.
                        for (int i = 0; i < postReadActions.Count; i++)
                            fx.InvokeFunction((string)postReadActions[i], new DtmMethodArgument(devData, context, dictionary, 0), null);

                        // Passes the serial taken in notStarted together with the data as it
                        // stands after the upload.
                        fx.PostReadCheckSerialNumber(serialNumberOld, new DtmMethodArgument(devData, context, dictionary));

                        // Each counter's device value is written into the instance variable named
                        // after the counter, which is then marked allDataLoaded.
                        for (int i = 0; i < changeCounters.Count; i++)
                        {
                            ChangeCounter changeCounter = (ChangeCounter)changeCounters[i];
                            devData.GetVariable(changeCounter.Name).ValueLong = changeCounter.CounterDevice;
                            devData.GetVariable(changeCounter.Name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        }

                        // ResetModified runs after every write of the job, including the counter
                        // values just set.
                        devData.ResetModified();
                        Success = true;
                        // Both finish paths report 100 percent.
                        progress = new ProgressInfo(jobType, "", 100, false);
                        jobDone = true;
                        break;
                    case States.doneError:
                        Success = false;
                        progress = new ProgressInfo(jobType, "", 100, false);
                        jobDone = true;
                        break;
                }
            }
        }

        public override void Release()
        {
            // Cancels the linearisation function if one was created and releases the packet
            // currently held in comm.
            if (lintab != null)
                (lintab as SpecialCommFunctions).Cancel();
            if (comm != null)
                comm.Release();
        }


        public override void GetSpecificData(ref CommServiceResult res)
        {
            // A finished job returns the serialized instance data; a failed or canceled one
            // returns the code and the last error instead.
            if (Success)
            {
                CsrPageUpload param = new CsrPageUpload();
                param.ParameterXml = devData.Serialize();
                res.SpecificData = param;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }


        /// <summary>
        /// Returns the same devData object the job wrote into.
        /// </summary>
        public override InstanceVariables GetVariables()
        {
            return (devData);
        }

        /// <summary>
        /// Reports a change on every call, whether or not any value was read.
        /// </summary>
        public override bool VariablesChanged
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Collects one upload item per transaction for the page variables that need reading; items
        /// get consecutive CommIndex values from 0 in the order their first variable is met, and
        /// the PostReadAction names of the chosen parameters go into postReadActions.
        /// </summary>
        protected ArrayList getUploadItemList()
        {
            int counter = 0;
            ArrayList list = new ArrayList();            // of type upDownloadItemP3

            foreach (InstanceVariable var in devData.Variables)
            {
                Parameter par = parList.Items.GetItemByName(var.ID);
                if (par != null)
                {
                    if (pageParameterList.Contains(var.ID))
                    {
                        Transaction trans = transactionsList.Items.GetItemByName(par.TransactionName);
                        // Only VvoG3 transactions marked UsedByDtm are read; other page variables
                        // are left as they are.
                        if (trans != null && trans is VvoG3Transaction && trans.UsedByDtm)
                        {
                            bool upload = false;
                            // A parameter without a change counter group is read; one with a group
                            // is read when its counter is not equal. A group name not found in the
                            // list gives no counter-based reason, leaving the decision to the
                            // status check below.
                            string cc = (string)par.GetPropertyValue("ChangeCounterGroup", "");
                            if (cc != "")
                            {
                                int chIndex = changeCounters.IndexOf(new ChangeCounter(cc));
                                if (chIndex >= 0 && !(changeCounters[chIndex] as ChangeCounter).IsEqual())
                                    upload = true;
                            }
                            else
                                upload = true;
                            // A variable that is not fully loaded is read whatever its counter
                            // says, which is how the defaultData status set by
                            // SetStateForUnknownParameter forces a read.
                            if (var.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                                upload = true;
                            // The following checks can only veto a read: a firmware version the
                            // parameter does not accept, an UploadException value of 1 or 2, or a
                            // transaction index of 999.
                            if (!par.CheckVersion(context.OnlineInfo.FirmwareVersion))
                                upload = false;
                            if (upload)
                            {
                                ElementPropertyConst epc = (ElementPropertyConst)par.PropertyList.GetItemByName("UploadException");
                                if (epc != null)
                                    if (epc.ConstValue == "1" || epc.ConstValue == "2")
                                        upload = false;
                            }
                            VvoG3Transaction vtrans = trans as VvoG3Transaction;
                            if (vtrans.Index == 999)
                                upload = false;
                            if (upload)
                            {
                                System.Diagnostics.Debug.Assert(vtrans != null, "Wrong Transaction for:" + par.Name);
                                // Variables sharing a transaction reuse the item FindUiItem
                                // returns for it, so the transaction is requested once; with A and
                                // B in T1 and C in T2, T1 gets CommIndex 0 and T2 gets 1.
                                upDownloadItemP3 ui = upDownloadItemP3.FindUiItem(vtrans, list);
                                if (ui == null)
                                {
                                    ui = new upDownloadItemP3(counter, vtrans, null, context.OnlineInfo.Vvo3ParameterVersion);
                                    list.Add(ui);
                                    counter++;
                                }

                                // Each action name is kept once, however many chosen parameters
                                // carry it.
                                string pra = (string)par.GetPropertyValue("PostReadAction", "");
                                if (pra != "")
                                    if (!postReadActions.Contains(pra))
                                        postReadActions.Add(pra);
                            }
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Demotes every fully loaded variable whose change counter group is not equal to
        /// defaultData, so later status checks treat it as not loaded. Variables without a group,
        /// not yet fully loaded, or whose group is missing from the list keep their status; the
        /// method uses only its arguments.
        /// </summary>
        public static void SetStateForUnknownParameter(InstanceVariables devData, Parameters parList, ChangeCounterArrayList changeCounters)
        {
            foreach (InstanceVariable var in devData.Variables)
            {
                Parameter par = parList.Items.GetItemByName(var.ID);
                if (par != null)
                {
                    if (var.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    {
                        string cc = (string)par.GetPropertyValue("ChangeCounterGroup", "");
                        if (cc != "")
                        {
                            int chIndex = changeCounters.IndexOf(new ChangeCounter(cc));
                            if (chIndex >= 0 && !(changeCounters[chIndex] as ChangeCounter).IsEqual())
                                var.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                        }
                    }
                }
            }
        }


    }
}
