/*
 * Uploads a device's parameters into the in-memory instance data as a step-by-step state machine,
 * where each doJob call runs one state. The steps are: load the change counters, request the
 * upload items in one communication packet, optionally read additional electronics data, and
 * optionally read the linearization table. Page parameters from the request data, plus a fixed set
 * of common names, decide whether the electronics and linearization steps are needed. The final
 * state writes the device change counters into their variables, clears modification flags and sets
 * jobDone; any failure or a cancel request ends in doneError with lastError filled.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using static ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobUploadBarP3swl : CommJobUploadP3swl
    {
        public CommJobUploadBarP3swl(JobRequestData initData, NetCommWrapper commServer, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData,
            Parameters parList, Transactions transactionsList, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
            : base(initData, commServer, devData, parList, transactionsList, context, dictionary)
        {
            jobType = ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.uploadGuiNonSync;
            state = States.notStarted;
            deviceName = "";

            changeCounters = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ChangeCounterArrayList();
            items = new ArrayList();
            postReadActions = new ArrayList();
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            lintab = null;
            addElectronics = null;

            pageParameterList = new ArrayList();
            // SpecificData is split on commas, and the fixed common names are then appended; for
            // "TempUnit,Density" the list holds those two names followed by the eleven names
            // below, thirteen in all, and duplicates are not removed.
            string pageParameter = initData.SpecificData;
            string[] pageParameterlist2 = pageParameter.Split(new char[] {','});
            for (int i = 0; i < pageParameterlist2.Length; i++)
                if (pageParameterlist2[i] != null) pageParameterList.Add(pageParameterlist2[i]);
            // commonly used variables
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
        //------------------------------------------------------------------------------------

        private enum States { notStarted, waitingBaseData, referencedParameters,
            standardParameter, waitingStandardParameter,
            addElectronics, waitaddElectronics, linTable, waitingLinTable, loadEventList,
            waitingLoadEventList, 
            doneOK, doneError};
        private States state;

        protected override void doJob()
        {
            // Checked before the switch, so a release request ends the job on the next call from
            // any state, including while a packet or a special function is still pending.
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
                    Success = true;
                    postReadActions = new ArrayList();
                    // copy data from ident info
                    progressData.StartPerc = 10;
                    progressData.AddStep(1, 10, dictionary.Text("103") + ".");  // reading...
                    progressData.AddStep(4, 80, dictionary.Text("103") + "...");  // reading...
                    progressData.AddStep(8, 10, dictionary.Text("103") + " " + dictionary.Text("4204"));
                    // Prepares the instance data for a possible serial number change before the
                    // ident info is copied and the counters are loaded; serialNumberOld is then
                    // taken once, before any device read in this job, and compared again in
                    // doneOK.
                    DtmMethodsBase.PrepareForChangedSerialnumber(devData, context.OnlineInfo.SerialNumber, context);
                    CommJobUploadBarP3.CopyDataFromIdentInfo(devData, context);
                    changeCounterLoader = new SpecialCommFunctionChangeCounterP3(commServer, context,
                       ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);
                    serialNumberOld = devData.GetVariable("Serialnumber").ValueStr;
                    state = States.waitingBaseData;
                    break;

                case States.waitingBaseData:
                    // The change counter loader is driven one DoJob per call until it reports
                    // done, and only then is its Success examined.
                    progress = progressData.GetProgressInfo((int)state, changeCounterLoader.Progress, jobType);
                    changeCounterLoader.DoJob();
                    if (changeCounterLoader.CommFunctionState == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobStates.done)
                    {
                        if (changeCounterLoader.Success)
                        {
                            // The loaded counter list replaces the empty one from the constructor
                            // and is reused by the linearization check and by doneOK.
                            changeCounters = changeCounterLoader.ChangeCounterList;
                            SetStateForUnknownParameter(devData, parList, changeCounters);
                            changeCounterLoader.SetModificationDate(devData);
                            state = States.referencedParameters;
                        }
                        else
                        {
                            // The message is "E" plus the numeric comm status, a newline and the
                            // loader's text, so status 3 gives "E3" on the first line.
                            lastError = "E"+changeCounterLoader.CommStatus.ToString()+"\n"+changeCounterLoader.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.referencedParameters:
                    // Both branches lead to standardParameter; the only difference is that when
                    // any of these six unit variables is not fully loaded, every counter's
                    // instance value is set to -1 first.
                    if (devData.GetVariable("DeviceUnits_PhysicalValueUnit").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                        && devData.GetVariable("DeviceUnits_FlowUnit").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                        && devData.GetVariable("DeviceUnits_DensityUnit").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                        && devData.GetVariable("ConfigTotalizer1_Unit").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                        && devData.GetVariable("ConfigTotalizer2_Unit").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                        && devData.GetVariable("DeviceUnits_TemperatureUnit").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                        )
                        state = States.standardParameter;
                    else
                    {
                    //force read values

                    int i;
                    ChangeCounter change;
                    for (i = 0; i < changeCounters.Count; i++)
                    {
                        change = (ChangeCounter)changeCounters[i];
                        change.CounterInstance = -1L;
                    }

                    state = States.standardParameter;
                    }
                    break;

                case States.standardParameter:
                    // One packet carries every item; items with SubIndex 0 are added without a
                    // subindex argument, all others with it.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    items = getUploadItemList();
                    for (int i = 0; i < items.Count; i++)
                    {
                        // The as cast yields null for an entry of another type, and the following
                        // member access would then throw, so getUploadItemList is expected to
                        // return only upDownloadItemP3 entries.
                        upDownloadItemP3 item = items[i] as upDownloadItemP3;
                        VvoG3Transaction trans = item.LinkedTransaction;
                        if (item.SubIndex == 0)
                            comm.AddParameterG3(item.CommIndex, trans.Index);
                        else
                            comm.AddParameterG3(item.CommIndex, trans.Index, item.SubIndex);
                    }
                    state = States.waitingStandardParameter;
                    break;

                case States.waitingStandardParameter:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    // PollAsync returning false means the packet is still running; the state stays
                    // unchanged and progress keeps being updated on later calls.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Status 0 and 1 both count as success, so every item copies its received
                        // values into devData; any other status stops the job with "E" plus the
                        // status and the packet's error text.
                        if ((commStatus == 0) || (commStatus == 1))
                        {
                            for (int i = 0; i < items.Count; i++)
                            {
                                upDownloadItemP3 item = items[i] as upDownloadItemP3;
                                item.SetVariables(comm, devData, context, dictionary, parList);
                            }
                            state = States.addElectronics;

                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            state = States.doneError;
                        }
                    } // if poll
                    break;

                case States.addElectronics:
                    // Created fresh on each pass through this state; whether it runs depends only
                    // on the page parameter list.
                    addElectronics = new SpecialCommFunctionAddElectronicsP3(commServer, context,
                        ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, devData);
                    if (addElectronics.UploadRequired(pageParameterList))
                        state = States.waitaddElectronics;
                    else
                        state = States.linTable;
                    break;

                case States.waitaddElectronics:
                    // The flow moves on to linTable as soon as the function reports done; its
                    // Success is not examined here.
                    addElectronics.DoJob();
                    if (addElectronics.CommFunctionState == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobStates.done)
                        state = States.linTable;
                    break;

                case States.linTable:
                    // The X and Y tables are taken from devData as InstanceVariableArray, and the
                    // cast throws if either variable has another type.
                    lintab = new SpecialCommFunctionLintableP3(commServer, context,
                       ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, 128,
                       (ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray)devData.Variables["LinTabX"],
                       (ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray)devData.Variables["LinTabY"], dictionary);
                    // Unlike the electronics check, this one also receives the change counters, so
                    // the table is read only when the counters and the page list call for it;
                    // otherwise the job goes straight to doneOK.
                    if (lintab.UploadRequired(changeCounters, pageParameterList))
                        state = States.waitingLinTable;
                    else
                        state = States.doneOK;
                    break;

                case States.waitingLinTable:
                    progress = progressData.GetProgressInfo((int)state, lintab.Progress, jobType);
                    lintab.DoJob();
                    if (lintab.CommFunctionState == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobStates.done)
                    {
                        if (lintab.Success)
                        {
                            // On success the device tables replace the LinTabX and LinTabY entries
                            // in devData rather than being copied into the existing arrays.
                            devData.Variables["LinTabX"] = lintab.GetTableX();
                            devData.Variables["LinTabY"] = lintab.GetTableY();
                            state = States.doneOK;
                        }
                        else
                        {
                            lastError = (lintab.ErrorMessage);
                            state = States.doneError;
                        }
                    }
                    break;

                case States.doneOK:
                    // Each name in postReadActions is invoked through the functions of the
                    // context's namespace before the serial number check, which compares the value
                    // saved at the start with the freshly read one.
                    DtmMethodsBase dtmMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    for (int i = 0; i < postReadActions.Count; i++)
                        dtmMethods.InvokeFunction((string)postReadActions[i], new DtmMethodArgument(devData, context, dictionary, 0), null);
                    dtmMethods.PostReadCheckSerialNumber(serialNumberOld, new DtmMethodArgument(devData, context, dictionary));
                    // Each variable named by a counter receives the device's counter value and is
                    // marked allDataLoaded, so later uploads can compare against the counters just
                    // read.
                    for (int i = 0; i < changeCounters.Count; i++)
                    {
                        ChangeCounter change = (ChangeCounter)changeCounters[i];
                        devData.GetVariable(change.Name).ValueLong = change.CounterDevice;
                        devData.GetVariable(change.Name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                    }
                    // Reset after all values and counters are written, so nothing set during the
                    // upload remains flagged as modified.
                    devData.ResetModified();
                    Success = true;
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;
                case States.doneError:
                    Success = false;
                    // Progress is reported as 100 in the error case as well, so callers see
                    // completion; Success tells the two outcomes apart.
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;
            }


        }
    }
}
