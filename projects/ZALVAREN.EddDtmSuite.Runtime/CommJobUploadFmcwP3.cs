/*
 * Uploads a device's full data set through a state machine that advances one step per doJob call.
 * It first copies identity data and loads the change counters, then optionally re-reads the unit
 * settings. Next it reads, in one packet, every parameter whose change counter or load status
 * calls for it. After that it runs the electronics, linearisation table, false signal,
 * false-signal blob and comparison curve sub-tasks in fixed order. The change counters loaded at
 * the start drive every later upload-required decision and are written back to the instance
 * variables when the job succeeds, followed by the post-read actions collected while the item list
 * was built.
 */
using System;
using System.Diagnostics;
using System.Collections;

using static ZALVAREN.EddDtmSuite.Runtime.CommPacket;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;


namespace ZALVAREN.EddDtmSuite.Runtime
{     
    /// <summary>
    ///  Job to load all data of an FMCW P3 device.
    /// </summary>
    public class CommJobUploadFmcwP3 : CommJobUploadP3
    {
        /// <summary>
        /// Most steps come as a pair: a setup state that builds a packet or sub-job and picks the
        /// next state, and a waiting state that polls it on each later call. The notStarted step
        /// registers progress entries keyed by the integer value of the waiting states.
        /// </summary>
        private enum States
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
        /// Current step; it persists between doJob calls, so each call does one slice of work and
        /// returns.
        /// </summary>
        private States state;
        
        /// <summary>
        /// Sub-jobs are created in their setup state and only polled in the matching waiting state,
        /// so they are valid only once that setup state has run.
        /// </summary>
        private CommJob loadFalseSignalP3;
        private RequestEchoCurvesP3 requestfSCurve;
        CommJobEchoCurveStorage loadEchoCurveStorage;
        CommJobFalseEchoBlobP3 loadFalseEchoBlob;
             
        /// <summary>
        /// Opt-in flags set from the request's SpecificData; the false-signal blob and the
        /// comparison curve are fetched only when requested, even if their change counters differ.
        /// </summary>
        protected bool loadComparisonCurve = false;
        protected bool loadFalseSignalCurveBlob = false;


        /// <summary>
        /// Resets all shared job state so a fresh instance always starts at notStarted with empty
        /// change counter, item and post-read lists.
        /// </summary>
        public CommJobUploadFmcwP3(JobRequestData initData, 
                               NetCommWrapper commServer,
                               InstanceVariables devData,
                               Parameters parList,
                               Transactions transactionsList,
                               DtmContext context, TextProvider dictionary)
                                   : base(initData, 
                                          commServer, devData,
                                          parList, transactionsList,
                                          context, dictionary)
        {
            this.jobType       = JobTypes.uploadGui;
            state              = States.notStarted;
            deviceName         = "";
            changeCounters     = new ChangeCounterArrayList();
            items              = new ArrayList();
            postReadActions    = new ArrayList();

            this.devData          = devData;
            this.parList          = parList;
            this.transactionsList = transactionsList;
            this.context          = context;

            lintab = null;
            addElectronics = null;

            // Plain substring search, so any SpecificData text containing the keyword sets the
            // flag; for example "LoadComparisonCurve" alone sets only loadComparisonCurve. A null
            // SpecificData leaves both flags false.
            if ( initData.SpecificData != null )
            {
                if ( initData.SpecificData.IndexOf( "LoadComparisonCurve" ) >= 0 ) loadComparisonCurve = true;
                if ( initData.SpecificData.IndexOf( "LoadFalseSignalCurveBlob" ) >= 0 ) loadFalseSignalCurveBlob = true;
            }
        }

        /// <summary>
        ///  Job siwtch to do the job in parts
        /// </summary>
        protected override void doJob()
        {
            // Cancellation is checked before any state runs and ends the job at once as a failure,
            // so change counters are not written back and modification flags stay as they are.
            if ( releaseRequest )
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                
                return;
            }
            switch ( state )
            {
                case States.notStarted:
                    Success = true;
                    postReadActions = new ArrayList();
                    // Progress starts at 10 percent, and each waiting state that has a registered
                    // step gets a weight and a label. States without a registered step, such as
                    // waitingFalseSignal's siblings for the blob and comparison curve, pass a
                    // fixed fraction instead.
                    progressData.StartPerc = 10;  
                    progressData.AddStep((int)States.waitingBaseData, 5.0,             dictionary.Text("103") + ".");
                    progressData.AddStep((int)States.waitingReferencedParameters, 1.0, dictionary.Text("103") + "..");
                    progressData.AddStep((int)States.waitingStandardParameter, 60.0,   dictionary.Text("103") + "...");
                    progressData.AddStep((int)States.waitingLinTable, 10.0,            dictionary.Text("103") + " " + dictionary.Text("4204"));
                    progressData.AddStep((int)States.waitingFalseSignal, 10.0,         dictionary.Text("103") + " " + dictionary.Text("178"));

                    // Serial-number preparation runs before the identity copy, which overwrites
                    // the Serialnumber variable, so serialNumberOld holds the value just copied
                    // from the online info for the check in doneOK.
                    DtmMethodsBase.PrepareForChangedSerialnumber(devData, context.OnlineInfo.SerialNumber, context);
                    CopyDataFromIdentInfo(devData, context);

                    changeCounterLoader = new SpecialCommFunctionChangeCounterP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload,
                                                                               devData, parList, transactionsList);

                    serialNumberOld = devData.GetVariable("Serialnumber").ValueStr;
                    state = States.waitingBaseData;
                    break;

                // Polls the change counter loader until it is done; on success its counter list
                // becomes the shared list that every later upload-required check reads.
                case States.waitingBaseData:
                    progress = progressData.GetProgressInfo((int) state, changeCounterLoader.Progress, jobType);
                    changeCounterLoader.DoJob();
                    if ( changeCounterLoader.CommFunctionState == JobStates.done )
                    {
                        if ( changeCounterLoader.Success )
                        {
                            changeCounters = changeCounterLoader.ChangeCounterList;
                            checkChangeCounterAfterDownload();
                            changeCounterLoader.SetModificationDate(devData);
                            state = States.referencedParameters;
                        }
                        else
                        {
                            lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.referencedParameters:
                    // The unit read is skipped only when the customer parameter counter matches
                    // and both unit variables are already fully loaded; any other combination
                    // re-reads them.
                    ChangeCounter changeCounter = changeCounters.GetItem("ChangeCounterCustomerParameter");
                    if ( changeCounter.IsEqual() && // nothing to do && PV and TU exists
                           devData.GetVariable("DeviceUnits_PhysicalValueUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded &&
                           devData.GetVariable("DeviceUnits_TemperatureUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    {
                        state = States.standardParameter;
                    }
                    else
                    {
                        // Requests the device's units structure into packet slot 1, the slot read
                        // back in the waiting state.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.UnitsDevice, context.DeviceTypeId));
                        state = States.waitingReferencedParameters;
                    }
                    break;

                case States.waitingReferencedParameters:
                    progress = progressData.GetProgressInfo((int) state, comm.GetProgress(), jobType);
                    if ( comm.PollAsync() )
                    {
                        commStatus = comm.GetCommStatus();
                        if ( commStatus == (int)NetCommWrapper.VVOCommState.OK )
                        {
                            // The element order must match the device structure: physical value
                            // unit first, temperature unit second, each read as a 16-bit unsigned
                            // word.
                            VvoStructElement[] list = {new VvoStructElement("unitPhys", "UWORD"),
                                                       new VvoStructElement("unitTemp", "UWORD")};
                            comm.GetDataStructG3(1, ref list);

                            bool invalidate = false;
                            // Flags a mismatch if either unit stored on the device differs from
                            // the instance value; for example, a changed temperature unit alone is
                            // enough.
                            invalidate  = !(devData.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt == list[0].GetDataUInt16);
                            invalidate |= !(devData.GetVariable("DeviceUnits_TemperatureUnit").ValueInt == list[1].GetDataUInt16);

                            // Units affect the meaning of many values, so a unit change sets
                            // CounterInstance to -1 on every counter, not just the customer one.
                            // This makes the instance side differ from the device side, so
                            // counter-guarded groups are read again.
                            if ( invalidate == true) // change counter of customerParameters
                            {
                                for ( int i = 0; i < changeCounters.Count; i++)
                                {
                                    ChangeCounter tmp = (ChangeCounter)changeCounters[i];
                                    tmp.CounterInstance = -1;
                                }
                            }
                            state = States.standardParameter;
                        }
                        else
                        {
                            lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;

                // Builds one packet from the current item list. Each item supplies its own packet
                // slot, and a SubIndex of 0 addresses the whole transaction instead of one element
                // of it.
                case States.standardParameter:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    items = getUploadItemList();
                    for ( int i = 0; i < items.Count; i++ )
                    {
                        upDownloadItemP3 item = items[i] as upDownloadItemP3;
                        VvoG3Transaction vvoTA = item.LinkedTransaction;

                        if ( item.SubIndex == 0 )
                            comm.AddParameterG3(item.CommIndex, vvoTA.Index);
                        else
                            comm.AddParameterG3(item.CommIndex, vvoTA.Index, item.SubIndex);
                    }
                    state = States.waitingStandardParameter;
                    break;

                case States.waitingStandardParameter:
                    progress = progressData.GetProgressInfo((int) state, comm.GetProgress(), jobType);
                    if ( comm.PollAsync() )
                    {
                        commStatus = comm.GetCommStatus();
                        // A device error code on individual parameters is accepted like OK; each
                        // item then stores whatever it received, so one rejected parameter does
                        // not abort the upload.
                        if ( commStatus == (int)NetCommWrapper.VVOCommState.OK ||
                             commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode )
                        {
                            for ( int i = 0; i < items.Count; i++ )
                            {
                                upDownloadItemP3 item = items[i] as upDownloadItemP3;
                                item.SetVariables(comm, devData, context, dictionary, parList);
                            }
                            state = States.addElectronics;
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            // A retry goes back to standardParameter, which rebuilds the item list
                            // from the current variable statuses before sending again.
                            if ( retryManager.RetryCheck(comm) )
                                state = States.standardParameter;
                            else
                                state = States.doneError;
                        }
                    }
                    break;

                // The electronics function decides for itself whether an upload is needed. Its
                // Success is not checked when it finishes, so the job continues to the table
                // either way.
                case States.addElectronics:
                    addElectronics = new SpecialCommFunctionAddElectronicsP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData);
                    if ( addElectronics.UploadRequired(null) )
                        state = States.waitaddElectronics;
                    else
                        state = States.linTable;
                    break;

                case States.waitaddElectronics:
                    addElectronics.DoJob();
                    if ( addElectronics.CommFunctionState == JobStates.done )
                    {
                        state = States.linTable;
                    }
                    break;

                case States.linTable:
                    // The table function is given the current LinTabX and LinTabY arrays and
                    // checks the change counters itself to decide whether a read is needed.
                    lintab = new SpecialCommFunctionLintableP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload,
                                                             128, 
                                                             ((InstanceVariableArray)devData.Variables["LinTabX"]),
                                                             ((InstanceVariableArray)devData.Variables["LinTabY"]), dictionary);
                    // the linTable is a blob but we difference providing a uploadRequired
                    if ( lintab.UploadRequired(changeCounters, null)) // Upload if neccessary
                        state = States.waitingLinTable;
                    else
                        state = States.falseSignal;
                    break;

                case States.waitingLinTable:
                    progress = progressData.GetProgressInfo((int) state, lintab.Progress, jobType);
                    lintab.DoJob();
                    if ( lintab.CommFunctionState == JobStates.done )
                    {
                        if ( lintab.Success )
                        {
                            // The instance arrays are replaced by the loaded tables only on
                            // success; a failed table read ends the whole job with the function's
                            // error text.
                            devData.Variables["LinTabX"] = lintab.GetTableX();
                            devData.Variables["LinTabY"] = lintab.GetTableY();
                            state = States.falseSignal;
                        }
                        else
                        {
                            lastError = lintab.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;


                // The false signal is loaded only if the device data defines a FalseSignal
                // variable. It is loaded when its counter says so or when the variable was
                // modified locally, which brings the device copy back.
                case States.falseSignal:
                    requestfSCurve = new RequestEchoCurvesP3();
                    requestfSCurve.FalseSignalUpload = true;
                    JobRequestData FSRequest = new JobRequestData();
                    FSRequest.JobType = JobTypes.falseSignal;
                    FSRequest.SpecificData = requestfSCurve.SerializeXml();
                    if ( devData.GetVariable( "FalseSignal" ) != null )
                    {
                        loadFalseSignalP3 = new CommJobEchoP3(FSRequest, commServer, devData, context, parList, transactionsList, dictionary);
                        if ( loadFalseSignalP3.UploadRequired(changeCounters) || devData.GetVariable( "FalseSignal" ).Status == InstanceVariables.InstanceDataStatusTypes.invalidModified )
                            state = States.waitingFalseSignal;
                        else
                            state = States.falseSignalCurveBlob;
                    }
                    else
                        state = States.falseSignalCurveBlob;
                    break;

                // Progress for this sub-job is a fixed half step. Its outcome is not checked, so a
                // failed false-signal load does not fail the upload.
                case States.waitingFalseSignal:
                    progress = progressData.GetProgressInfo( (int) state, 0.5, jobType );
                    loadFalseSignalP3.DoJob();
                    if ( loadFalseSignalP3.JobState == JobStates.done )
                    {
                        state = States.falseSignalCurveBlob;
                    }
                    break;

                case States.falseSignalCurveBlob:
                    // The blob path runs only if the device functions report false echo curve
                    // storage, the blob's change counter requires an upload, and the request asked
                    // for it.
                    P3Functions f3func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    DtmMethodArgument f3arg = new DtmMethodArgument(devData, context, dictionary);
                    if ( f3func.FalseEchoCurveStorageAvailable(f3arg) )
                    {
                        RequestEchoCurvesP3 blobCurveRequest = new RequestEchoCurvesP3();
                        blobCurveRequest.FalseSignalUpload = true;
                        JobRequestData blobRequest = new JobRequestData();
                        blobRequest.JobType = JobTypes.falseSignalCurveBlob;
                        blobRequest.SpecificData = blobCurveRequest.SerializeXml();
                        loadFalseEchoBlob = new CommJobFalseEchoBlobP3(blobRequest, commServer, devData, parList, transactionsList, context, dictionary);
                        if ( loadFalseEchoBlob.UploadRequired(changeCounters) && loadFalseSignalCurveBlob )
                            state = States.waitingFalseSignalCurveBlob;
                        else
                            state = States.comparisonCurve;
                    }
                    else
                        state = States.comparisonCurve;
                    break;

                case States.waitingFalseSignalCurveBlob:
                    progress = progressData.GetProgressInfo( (int) state, 0.5, jobType );
                    loadFalseEchoBlob.DoJob();
                    // Blob errors are added to the error log but do not change Success or stop the
                    // job.
                    if ( loadFalseEchoBlob.JobState == JobStates.done )
                    {
                        state = States.comparisonCurve;
                        String falseEchoBlobError = loadFalseEchoBlob.GetLastError();
                        if ( falseEchoBlobError != "" )
                            errorLogger.Add( falseEchoBlobError );
                    }
                    break;

                case States.comparisonCurve:
                    // Same gating as the blob: storage must be available, its counter must require
                    // an upload, and LoadComparisonCurve must have been requested. The request XML
                    // selects the comparison curve from the stored curves.
                    f3func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    f3arg = new DtmMethodArgument(devData, context, dictionary);
                    if ( f3func.EchoCurveStorageAvailable(f3arg) )
                    {
                        JobRequestData ECRequest = new JobRequestData();
                        ECRequest.JobType = JobTypes.echoCurveStorage;
                        ECRequest.SpecificData = "<EchoCurveStorage selection=\"LoadComparisonCurve\"/>";
                        loadEchoCurveStorage = new CommJobEchoCurveStorage(ECRequest, commServer, devData, parList, transactionsList, context, dictionary);
                        if ( loadEchoCurveStorage.UploadRequired(changeCounters) && loadComparisonCurve )
                            state = States.waitComparisonCurve;
                        else
                            state = States.doneOK;
                    }
                    else
                        state = States.doneOK;
                    break;

                case States.waitComparisonCurve:
                    progress = progressData.GetProgressInfo( (int) state, 0.5, jobType );
                    loadEchoCurveStorage.DoJob();
                    // Success briefly takes the curve job's result, but both branches go on to
                    // doneOK, which sets Success back to true.
                    if ( loadEchoCurveStorage.JobState == JobStates.done )
                    {
                        Success = loadEchoCurveStorage.Success;
                        if ( Success == false )
                        {
                            state = States.doneOK;   // Echo Curvestorage is not so mandetory
                        }
                        else
                            state = States.doneOK;
                    }
                    break;

                case States.doneOK:
                    // Post-read actions run in the order they were collected, each at most once,
                    // before the serial-number check. This way the check sees variables already
                    // adjusted by those actions.
                    DtmMethodsBase scriptMethod = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    for ( int i = 0; i < postReadActions.Count; i++ )
                        scriptMethod.InvokeFunction((string)postReadActions[i], new DtmMethodArgument(devData, context, dictionary, 0), null);
                    scriptMethod.PostReadCheckSerialNumber(serialNumberOld, new DtmMethodArgument(devData, context, dictionary));

                    // Each counter's device value is written into its instance variable and marked
                    // loaded, so the next upload finds matching counters and skips unchanged
                    // groups. ResetModified then clears local edit markers on the freshly read
                    // data.
                    for ( int i = 0; i < changeCounters.Count; i++ )
                    {
                        ChangeCounter currrentCC = (ChangeCounter)changeCounters[i];
                        devData.GetVariable(currrentCC.Name).ValueLong = currrentCC.CounterDevice;
                        devData.GetVariable(currrentCC.Name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                    }
                    devData.ResetModified();
                    Success = true;
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;

                // Any path that fails ends here; progress still reports 100 so callers see
                // completion, with Success false and lastError set by the failing step.
                case States.doneError:
                    Success = false;
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;
            }
        }

        /// <summary>
        ///  Overrides release from CommJob
        /// </summary>
        public override void Release()
        {
            // Cancels only the table function and the current packet; the other sub-jobs are not
            // touched here, and the state is not changed.
            if ( lintab != null )
                lintab.Cancel();
            if ( comm != null )
                comm.Release();
        }

        /// <summary>
        ///  Sets the specific data 
        /// </summary>
        /// <param name="res"></param>
        public override void GetSpecificData(ref CommServiceResult res)
        {
                // The job's outcome decides, not the last packet status: a failed or canceled
                // job reports its error, a finished one its data.
                if (Success)
                {
                CsrUpDownload csrData = new CsrUpDownload();
                csrData.DeviceName = deviceName;
                res.SpecificData = csrData;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        /// <summary>
        ///  Return current variables of the job.
        /// </summary>
        /// <returns></returns>
        public override InstanceVariables GetVariables()
        {
            return devData;
        }

        /// <summary>
        /// Always reports changed variables, whether the upload succeeded or not.
        /// </summary>
        public override bool VariablesChanged { get { return true; } }

        /// <summary>
        ///  Build an arraylist with upDownlad items i.t. parameter/transaction pairs
        ///  which needs updating (the variable changed or has status invalid
        /// </summary>
        /// <returns></returns>
        protected ArrayList getUploadItemList()
        {
            // n numbers new items in creation order and is used as each item's identity; items are
            // created per transaction, not per parameter, so three parameters on two transactions
            // give items 0 and 1.
            int n = 0;
            ArrayList items = new ArrayList();
            ArrayList changedVariables = new ArrayList();
            // Only variables that have a parameter whose transaction is a G3 transaction used by
            // the DTM can be uploaded; all others are ignored.
            foreach ( InstanceVariable variable in devData.Variables )
            {
                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter parameter = parList.Items.GetItemByName(variable.ID);
                String varStr = "";
                // Added to deal with Parameters
                if ( parameter != null )
                {
                    Transaction transaction = transactionsList.Items.GetItemByName(parameter.TransactionName);
                    if ( transaction != null &&
                         transaction is VvoG3Transaction && transaction.UsedByDtm == true )
                    {
                        // Upload required check...
                        // ChangeCounter or FW-Variable or Instance-variabele changed
                        bool uploadRequired = false;

                        // With a change counter group, a mismatched counter in that group requires
                        // an upload. Without a group, the variable's own load status decides. A
                        // group name not in the counter list adds nothing on this path.
                        String groupId = (String)parameter.GetPropertyValue( "ChangeCounterGroup", "" );
                        if ( groupId != "" )
                        {
                            int idx = changeCounters.IndexOf( new ChangeCounter( groupId ) );
                            if ( idx >= 0 && (changeCounters[idx] as ChangeCounter).IsEqual() == false )
                            {
                                varStr = "Upload required for parameter " + parameter.Name + " -->CC";
                                uploadRequired = true;
                            }
                        }
                        else if ( variable.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded )
                        {
                            varStr = "Upload required for parameter " + parameter.Name + " -->CC==null";
                            uploadRequired = true;
                        }

                        // Load status requires an upload regardless of counters; for example, a
                        // parameter whose group counter matches but whose variable is not fully
                        // loaded is still read.
                        if ( variable.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded )
                        {
                            varStr = varStr + "Upload required for parameter " + parameter.Name + " -->state";
                            uploadRequired = true;
                        }

                        // The firmware check and the UploadException property come last and
                        // override every earlier reason, so such parameters are never read here.
                        if ( parameter.CheckVersion( context.OnlineInfo.FirmwareVersion ) == false )
                            uploadRequired = false;

                        if ( uploadRequired == true )
                        {
                            ElementPropertyConst exUpload = (ElementPropertyConst)parameter.PropertyList.GetItemByName( "UploadException" );
                            if ( exUpload != null && exUpload.ConstValue != "0" )
                                uploadRequired = false;
                        }

                        VvoG3Transaction ta = transaction as VvoG3Transaction;

                        if ( ta.Index == 999 ) // Load Tab type needs special handling keep this check
                            uploadRequired = false;

                        if ( uploadRequired == true )
                        {
                            System.Diagnostics.Debug.Assert(ta != null, "Wrong Transaction for:" + parameter.Name);
                            // Several parameters can share one transaction, so an existing item
                            // for it is reused and the transaction is requested only once.
                            upDownloadItemP3 item = upDownloadItemP3.FindUiItem(ta, items);
                            if ( item == null ) // transaction not in items
                            {
                                item = new upDownloadItemP3(n, ta, null, context.OnlineInfo.Vvo3ParameterVersion);
                                items.Add(item);
                                n++;
                            }
                            // Post-read actions go into the shared job list without duplicates.
                            // This matters because a retry rebuilds the item list and would
                            // otherwise add the same action again.
                            String pra = (String)parameter.GetPropertyValue("PostReadAction", "");
                            if (pra != ""  && postReadActions.Contains(pra) == false)
                                postReadActions.Add(pra);
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        ///  Debug function to check the change counter after upload.
        ///  This is not valid if jobs has run before, i.t. a Read value job.
        /// </summary>
        protected void checkChangeCounterAfterDownload()
        {
            // Runs right after the counters are loaded and writes one debug line listing every
            // counter whose instance and device values differ while its variable is marked
            // invalidModified. It has no effect on the job.
            bool passed = true;
            if ( passed == true )
            {
                String outMsg = "ChangeCounter Check after download";
                for ( int i = 0; i < changeCounters.Count; i++ )
                {
                    ChangeCounter currrentCC = (ChangeCounter)changeCounters[i];
                    if (currrentCC.CounterInstance != currrentCC.CounterDevice && devData.GetVariable(currrentCC.Name).Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
                    {
                        outMsg += "\n CC: " + currrentCC.Name + " expected: " + currrentCC.CounterInstance.ToString() +
                                                          " actual: " + currrentCC.CounterDevice.ToString();
                        passed = false;
                    }
                }
                if ( passed == false )
                    Debug.WriteLine(outMsg, context.OnlineInfo.DeviceName);
            }
        }

        /// <summary>
        /// Copies the online identification into the instance variables and marks each one as fully
        /// loaded so later steps do not request it again. ApprovalSil and ApprovalWhg are written
        /// only if the variables exist; the others are accessed without a null check.
        /// </summary>
        internal static void CopyDataFromIdentInfo(InstanceVariables variables, DtmContext context)
        {
            variables.GetVariable("FirmwareVersion").ValueStr = context.OnlineInfo.FirmwareVersion.ToString();
            variables.GetVariable("FirmwareVersion").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            
            // Only the status of SubDeviceType is set; its value is left as it is, while the
            // online SubDeviceType is stored in DTM_ID below.
            variables.GetVariable("SubDeviceType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
           
            if ( variables.GetVariable("ApprovalSil") != null )
            {
                variables.GetVariable("ApprovalSil").ValueInt = context.OnlineInfo.SilDevice;
                variables.GetVariable("ApprovalSil").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
            
            if ( variables.GetVariable("ApprovalWhg") != null )
            {
                variables.GetVariable("ApprovalWhg").ValueInt = context.OnlineInfo.WhgDevice;
                variables.GetVariable("ApprovalWhg").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }

            variables.GetVariable("DeviceName").ValueStr = context.OnlineInfo.DeviceName;
            variables.GetVariable("DeviceName").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            
            variables.GetVariable("Serialnumber").ValueStr = context.OnlineInfo.SerialNumber;
            variables.GetVariable("Serialnumber").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

            variables.GetVariable("DeviceTypeId").ValueStr = context.OnlineInfo.FieldbusDeviceId;
            variables.GetVariable("DeviceTypeId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            
            variables.GetVariable("ManufacturerId").ValueStr = context.OnlineInfo.FieldbusMfrId;
            variables.GetVariable("ManufacturerId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            
            variables.GetVariable("BusTypeId").ValueInt = context.OnlineInfo.P3BusTypeId;
            variables.GetVariable("BusTypeId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            
            variables.GetVariable("MeasurementPrinciple").ValueInt = context.OnlineInfo.P3MeasurementPrinciple;
            variables.GetVariable("MeasurementPrinciple").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            
            variables.GetVariable("DTM_ID").ValueStr = context.OnlineInfo.SubDeviceType;
            variables.GetVariable("DTM_ID").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            
            variables.GetVariable("DeviceRev").ValueInt = context.OnlineInfo.P3DeviceRev;
            variables.GetVariable("DeviceRev").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

            // The boolean spare-electronics flag is stored as an integer: 1 for true, 0 for false.
            variables.GetVariable( "DeviceIdentification2_IsSpareElectronics" ).ValueInt = context.OnlineInfo.IsSpareElectronics ? 1 : 0;
            variables.GetVariable( "DeviceIdentification2_IsSpareElectronics" ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
        }
    }
}
