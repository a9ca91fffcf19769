/*
 * Applies the result of one finished communication job. The job is taken from the job list by
 * index, and a switch on its job type decides how the result changes the DTM's state. Depending on
 * the type and on Success, FdtAbortRequest and Canceled, a branch may set the context's connection
 * state, merge job variables into the online data and the instance data, or report a final
 * progress of 100. It may also raise FDT events or completion calls, or clear the upload and
 * download lock bits. The context is serialized before the switch and again after it, so one
 * context-changed notification covers a change made by any branch. Finally, each UI client gets
 * the job's synchronize data and its service-callback XML, when these exist.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Net.NetworkInformation;

using System.Windows.Forms;

using System.Xml;
using System.Diagnostics;

using Jigfdt.Fdt100;

using FDTFUNCTIONSLib;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public partial class DtmBo : Jigfdt.Fdt100.IDtm,
                            Jigfdt.Fdt100.IDtmInformation,
                            Jigfdt.Fdt100.IFdtEvents,
                            Jigfdt.Fdt100.IDtmParameter,
                            Jigfdt.Fdt100.IDtmActiveXInformation,
                            Jigfdt.Fdt100.IDtmOnlineParameter,
                            Jigfdt.Fdt100.IDtmChannel,
                            Jigfdt.COMInterop.UCOMIPersistPropertyBag,
                            Jigfdt.COMInterop.UCOMIPersistStreamInit,
                            Jigfdt.COMInterop.UCOMIPersist,
                            VVO.EddDtmSuite.Runtime.IDtmBo,
                            Jigfdt.Fdt100.IDtmOnlineDiagnosis,
                            Jigfdt.Fdt100.IDtmDocumentation,
                            Jigfdt.Fdt100.IDtmSingleDeviceDataAccess,
                            Jigfdt.Fdt100.IDtmSingleInstanceDataAccess,
                            Jigfdt.Fdt100.IDtm2,
                            Jigfdt.Fdt100.IDtmInformation2,
                            Jigfdt.Fdt100.IDtmDiagnosis,
                            Jigfdt.Fdt100.IDtmHardwareIdentification
    {
        /// <summary>
        /// Called with the index of a job in jobs.Items whose result is to be applied. The index is
        /// used twice: once to fetch the job, and once at the end to fetch its service-callback
        /// XML. Most branches write the shared fields devData, onlineData, context and progress,
        /// and several send notifications whose order matters to listeners, so reordering steps
        /// inside a case changes what listeners observe.
        /// </summary>
        private void commJobResultCheck(int jobIndex)
        {
            // Stays empty unless the job list returns callback XML at the end; an empty string
            // means no ServiceCallback message is sent to any UI client.
            string processServiceCallback = "";

            // Snapshot of the whole context before any branch runs. It is compared with a fresh
            // serialization after the switch, so any branch that changes a serialized context
            // field triggers sendContextChanged without calling it itself.
            string contextSerialize = context.Serialize();

            CommJob commJob = jobs.Items[jobIndex];

            // Each case handles one job type. Types without a case, and those listed with only a
            // break, leave state untouched but still pass through the context comparison and the
            // UI notifications after the switch.
            switch (commJob.JobType)
            {
                // The identification job sets the request and response frame lengths, records
                // which fieldbus is in use, stores the device's online info, and finally decides
                // whether the connected device matches the configured type.
                case CommJob.JobTypes.ident:
                    // For a configured device whose measuring type is puls, both lengths are first
                    // capped at 128, whatever the connection turns out to be.
                    if (new ZalvarenSubDeviceId(this.context.DeviceTypeId).MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                    {
                        if (commServer.MaxDataLenReq > 128) commServer.MaxDataLenReq = 128;
                        if (commServer.MaxDataLenResp > 128) commServer.MaxDataLenResp = 128;
                    }
                    // The HART limits below run in a fixed order. A P3 platform raises each length
                    // to at least 128, then a parent DTM matching both attributes caps them at 64,
                    // then a puls device caps them at 60. Example: a request length of 32 on P3
                    // with a puls device goes 32, then 128, then 60.
                    if (commServer.ConnectedViaHart())
                    {
                        context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.Hart;
                        // The parent DTM's info XML is fetched only on the HART path, and only its
                        // root element's attributes are read below.
                        parentDtmInfoXml = FdtInterface.ParentDtm.GetInfoXml(context);
                        XmlDocument parentInfo = new XmlDocument();
                        if (parentDtmInfoXml != "") parentInfo.LoadXml(parentDtmInfoXml);   // no parent DTM: no parent info
                        // An XmlDocument that was never loaded has a null DocumentElement, so an
                        // empty info string skips every limit in this block, the P3 raise
                        // included.
                        if (parentInfo.DocumentElement != null)
                        {
                            if (context.Plattform == "P3")
                            {
                                if (commServer.MaxDataLenReq < 128) commServer.MaxDataLenReq = 128;
                                if (commServer.MaxDataLenResp < 128) commServer.MaxDataLenResp = 128;
                            }
                            // Both attributes are compared as exact strings; a parent that matches
                            // only one of them gets no 64 cap.
                            if (parentInfo.DocumentElement.GetAttribute("manufacturerId") == "98" && parentInfo.DocumentElement.GetAttribute("deviceTypeId") == "160391")
                            {
                                if (commServer.MaxDataLenReq > 64) commServer.MaxDataLenReq = 64;
                                if (commServer.MaxDataLenResp > 64) commServer.MaxDataLenResp = 64;
                            }
                            if (new ZalvarenSubDeviceId(context.DeviceTypeId).MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                            {
                                if (commServer.MaxDataLenReq > 60) commServer.MaxDataLenReq = 60;
                                if (commServer.MaxDataLenResp > 60) commServer.MaxDataLenResp = 60;
                            }
                        }
                    }
                    // Unlike the HART and Profibus checks, this one also affects the job list
                    // itself by disallowing pause requests.
                    if (commServer.ConnectedViaFF())
                    {
                        context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.FoundationFieldbus;
                        jobs.PauseRequestAllowed = false;
                    }
                    // The three connection checks are separate ifs, so if more than one were true
                    // the later assignment would win; with none true ConnectedViaFieldbus keeps
                    // its previous value.
                    if (commServer.ConnectedViaPB())
                        context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.Profibus;
                    // Device type 51150 gets fixed lengths of 36 in both directions, overriding
                    // every earlier cap or raise; only the start-option limit below can still
                    // lower them.
                    if (context.DeviceTypeId == "51150")
                    {
                        commServer.MaxDataLenReq = 36;
                        commServer.MaxDataLenResp = 36;
                    }
                    // The start-option limit is applied last, so it bounds every value set above,
                    // including the P3 raise to 128. Example: with MaxCommunicationDataLen 100 and
                    // lengths of 128, both become 100; a limit of 200 changes nothing.
                    if (context.SpecificFunctionContext.StartOptions.MaxCommunicationDataLen < commServer.MaxDataLenReq)
                        commServer.MaxDataLenReq = (short)context.SpecificFunctionContext.StartOptions.MaxCommunicationDataLen;
                    if (context.SpecificFunctionContext.StartOptions.MaxCommunicationDataLen < commServer.MaxDataLenResp)
                        commServer.MaxDataLenResp = (short)context.SpecificFunctionContext.StartOptions.MaxCommunicationDataLen;

                    // The online info from the identification job replaces the context's previous
                    // online info before any check below reads it.
                    context.OnlineInfo = (commJob as CommJobDeviceIdent).GetOnlineInfoResult();
                    // The function set is looked up by the context's function namespace; its
                    // CheckDeviceType gives the final verdict further down.
                    DtmMethodsBase deviceFunctions = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                    DtmMethodArgument methodArgument = new DtmMethodArgument(this.devData, this.context, this.dictionary, 0);
                    // When the device reports sub-device type 161391 and the stored SubDeviceType
                    // variable differs, a message is sent through CallbackMessageString. The
                    // method argument is then built again from the same fields, after that
                    // callback.
                    if (context.OnlineInfo.SubDeviceType == "161391" && context.OnlineInfo.SubDeviceType != devData.Variables["SubDeviceType"].ValueStr)
                    {
                        CallbackMessageString("ChangeMet391Sil", "1");
                        methodArgument = new DtmMethodArgument(this.devData, this.context, this.dictionary, 0);
                    }
                    // A device-type change is considered only when the device reported both a
                    // platform and a sub-device type.
                    if (context.OnlineInfo.Plattform != "" && context.OnlineInfo.SubDeviceType != "")
                    {
                        ZalvarenSubDeviceId configuredDevice = new ZalvarenSubDeviceId(context.DeviceTypeId);
                        // All three conditions must hold: a configured measuring type of barDif,
                        // an online platform that differs from the context's, and a DeviceName
                        // whose status is not validModified.
                        if (configuredDevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif
                            && context.OnlineInfo.Plattform != context.Plattform
                            && devData.GetVariable("DeviceName").Status != InstanceVariables.InstanceDataStatusTypes.validModified)
                        {
                            // Scans the whole job list, this job included. Any queued upload or
                            // download job suppresses the ChangeDeviceType message, so the type is
                            // not switched while such a transfer is in the list.
                            bool transferPending = false;
                            for (int i = 0; i < jobs.Items.Count; i++)
                                if (jobs.Items[i].JobType == CommJob.JobTypes.uploadFdt || jobs.Items[i].JobType == CommJob.JobTypes.downloadFdt)
                                    transferPending = true;
                            if (!transferPending)
                            {
                                CallbackMessageString("ChangeDeviceType", context.OnlineInfo.Plattform);
                                methodArgument = new DtmMethodArgument(this.devData, this.context, this.dictionary, 0);
                            }
                        }
                    }
                    // The job's last error is fetched only when the device did not answer. A null
                    // error is turned into an empty string, so CheckDeviceType always receives a
                    // string.
                    string lastError = "";
                    if (!context.OnlineInfo.IsDeviceConnected)
                    {
                        lastError = commJob.GetLastError();
                        if (lastError == null)
                            lastError = "";
                    }
                    // A device that answers but runs its boot part is counted as the wrong type
                    // without calling CheckDeviceType. A final progress is reported, the state
                    // becomes Disconnected and a dictionary text is raised through OnError.
                    if (context.OnlineInfo.IsDeviceConnected && context.OnlineInfo.IsRunningBootPart)
                    {
                        context.OnlineInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                        context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        string bootMessage = dictionary.Text("paul_sId_120326_143311");
                        context.OnError(bootMessage);
                    }
                    else
                    {
                        // CheckDeviceType returns an empty string when the device matches, and the
                        // DTM then goes Online. Any other string is the message passed to OnError
                        // below.
                        string checkResult = deviceFunctions.CheckDeviceType(methodArgument, thisDeviceInfo, lastError);
                        if (checkResult == "")
                        {
                            context.OnlineInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedOk;
                            context.ConnectionState = DtmContext.ConnectionStates.Online;
                        }
                        else
                        {
                            context.OnlineInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong;
                            progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                            // A cancelled identification ends in Cancelled with no error raised;
                            // only a real mismatch reports checkResult.
                            if (commJob.Canceled == true)
                                context.ConnectionState = DtmContext.ConnectionStates.Cancelled;
                            else
                            {
                                context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                                context.OnError(checkResult);
                            }
                        }
                    }
                    break;

                // The specific data is cast before Success is checked. NamurStatus is read only on
                // success; a failed job reports -1.
                case CommJob.JobTypes.getDeviceStatus:
                    //Async-Response
                    CommServiceResult commServiceResult0 = new CommServiceResult();
                    (commJob as CommJobGetDeviceStatus).GetSpecificData(ref commServiceResult0);
                    CsrDeviceStatus csrDeviceStatus = (CsrDeviceStatus)commServiceResult0.SpecificData;
                    // GetDeviceStatusEnd is matched to the caller by FdtInvokeId and receives the
                    // status converted to an int, or -1 when the job failed.
                    if(commJob.Success)
                        this.GetDeviceStatusEnd(commJob.FdtInvokeId, Convert.ToInt32(csrDeviceStatus.NamurStatus));
                    else
                        this.GetDeviceStatusEnd(commJob.FdtInvokeId, -1);
                    break;

                // The compare job reads the device's parameters and compares them with the
                // instance data. CompareEnd then receives 1 when they are equal, 0 when they
                // differ and -1 when the job failed.
                case CommJob.JobTypes.equalCheck:
                    SortedList st = new SortedList();
                    bool result = false;

                    // On abort only the final progress is reported; the connection state and lock
                    // bit are left as they were, yet CompareEnd below still runs based on Success.
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else
                    {
                        if (commJob.Success == true)
                        {
                            result = true;
                            context.ConnectionState = DtmContext.ConnectionStates.Online;
                            InstanceVariables myDevData = commJob.GetVariables();

                            DtmMethodsBase ScriptFunctions = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                            // The earlier true is overwritten: result ends up true only when
                            // CompareInstanceData returns exactly 1, and any other return value
                            // counts as different.
                            result = ScriptFunctions.CompareInstanceData(this.devData, myDevData, this.parList, true, this.context) == 1;
                        }
                        else
                            context.ConnectionState = DtmContext.ConnectionStates.Disconnected;

                        // Clears only the upload bit of LockedBy and keeps the other lock sources.
                        // Example: with the upload and download bits both set, only the download
                        // bit remains. This is the same bit the uploadFdt branch clears.
                        this.fdtLock.LockedBy &= ~(int)FdtLock.LockSrc.lockedByUpload;
                    }
                    // Convert.ToInt32 maps true to 1 and false to 0, so a successful compare
                    // reports 1 or 0, and a failed one reports -1.
                    if (commJob.Success == true) this.CompareEnd(commJob.FdtInvokeId, Convert.ToInt32(result));
                    else this.CompareEnd(commJob.FdtInvokeId, -1);
                    break;

                case CommJob.JobTypes.hwScan:
                    // The pending scan action is given the result once and then dropped, so a
                    // later hwScan result is ignored unless a new action has been set.
                    if (this.hwScanAction != null)
                    {
                        this.hwScanAction.CheckResult(commJob.Success, (commJob as CommJobHwScan).GetScanResult(), (commJob as CommJobHwScan).ScannedBusType);
                        this.hwScanAction = null;
                    }
                    break;

                // A successful reset merges the device's variables into online data. Whether the
                // instance data follows depends on synchronized mode.
                case CommJob.JobTypes.reset:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Online;

                        this.onlineData.Merge(commJob.GetVariables());
                        // In synchronized mode the instance data takes the reset values and gets
                        // the same flag values the upload and download branches set after a
                        // successful transfer. A save is then requested and instance-data
                        // listeners are notified.
                        if (this.context.SynchronizedModeActive == true)
                        {
                            this.devData.Merge(commJob.GetVariables());

                            this.devData.DataSetState = 3;
                            this.devData.Persistent = 0;
                            this.devData.ModifiedInDevice = 0;
                            this.devData.UploadState = 2;
                            this.FdtSaveRequest();
                            this.sendInstanceDataChanged();
                        }
                        else
                        {
                            // Without synchronized mode the instance data keeps its values but is
                            // flagged as modified in the device, with no upload state and
                            // Persistent 0.
                            this.devData.ModifiedInDevice = 1;
                            this.devData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
                            this.devData.Persistent = 0;
                        }
                        // These calls run in both modes after the instance-data step, so listeners
                        // see online data that already holds the reset values.
                        this.sendOnlineDataChanged();
                        this.updateDynValJobData(onlineData);
                        auditTrailManager.AuditTrailFunctionEvent(AuditTrail.AuditTrailFunctions.reset);
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                        // On failure the user gets an exclamation box with a dictionary text, in
                        // addition to the Disconnected state and the final progress report.
                        context.SpecificFunctionContext.FdtExclamationBox((dictionary.Text("27007")));
                    }
                    break;

                // Device details are written into the instance data only in synchronized mode; a
                // successful job outside that mode changes nothing here.
                case CommJob.JobTypes.deviceDetails:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        if (this.context.SynchronizedModeActive == true)
                        {
                            CommServiceResult commServiceResult1 = new CommServiceResult();
                            commJob.GetSpecificData(ref commServiceResult1);
                            // The specific data is turned into a string with ToString and handed
                            // to SetDeviceDetails for devData; Persistent is then reset to 0, as
                            // in the other branches that change instance data.
                            DtmMethodsBase.SetDeviceDetails(devData, commServiceResult1.SpecificData.ToString());

                            this.devData.Persistent = 0;
                        }
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;

                // The event list arrives as one string that replaces the EventHistory variable,
                // whose status is then set to validModified.
                case CommJob.JobTypes.eventList:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        if (this.context.SynchronizedModeActive == true)
                        {
                            CommServiceResult commServiceResult = new CommServiceResult();
                            commJob.GetSpecificData(ref commServiceResult);
                            this.devData.GetVariable("EventHistory").ValueStr = (string)commServiceResult.SpecificData;
                            this.devData.GetVariable("EventHistory").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                            this.devData.Persistent = 0;
                        }
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;

                // The error list is written to the same EventHistory variable as the event list,
                // so whichever of the two jobs finished last decides its content.
                case CommJob.JobTypes.errorList:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        if (this.context.SynchronizedModeActive == true)
                        {
                            CommServiceResult commServiceResult = new CommServiceResult();
                            commJob.GetSpecificData(ref commServiceResult);
                            this.devData.GetVariable("EventHistory").ValueStr = (string)commServiceResult.SpecificData;
                            this.devData.GetVariable("EventHistory").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                            this.devData.Persistent = 0;
                        }
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;

                // Event tests and proof tests are handled here only on abort or failure; a
                // successful run changes no state in this method.
                case CommJob.JobTypes.eventTestMet:
                case CommJob.JobTypes.silProofTest:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == false)
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;

                // Upload from the device: the job variables go into the instance data first, and
                // the instance data is then merged into online data, so both hold the uploaded set
                // before setMetPassword runs.
                case CommJob.JobTypes.uploadFdt:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else
                    {
                        if (commJob.Success == true)
                        {
                            this.context.ConnectionState = DtmContext.ConnectionStates.Online;

                            this.devData.Merge(commJob.GetVariables());
                            this.devData.DataSetState = 3;
                            this.devData.Persistent = 0;
                            this.devData.ModifiedInDevice = 0;

                            this.devData.UploadState = 2;
                            this.onlineData.Merge(this.devData);
                            this.setMetPassword();
                        }
                        else
                            this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;

                        // The finished event is sent only when an invoke id is present. An
                        // exception from the event sink is written to debug output and swallowed,
                        // so the lock bit below is still cleared.
                        if (commJob.FdtInvokeId != "")
                        {
                            try
                            {
                                context.SpecificFunctionContext.DtmEvents.OnUploadFinished(commJob.FdtInvokeId, commJob.Success);
                            }
                            catch (System.Exception Exc)
                            {
                                System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnUploadFinished Error:" + Exc.Message);
                            }
                        }
                        if (commJob.Success == true)
                        {
                            // After an upload a save is requested only when the context holds the
                            // FDT lock and the user is not an Observer; the download branch
                            // requests a save unconditionally.
                            if (this.context.FdtLock == true && context.FdtUser != FdtInterface.FdtTypes.FdtUsers.Observer)
                                this.FdtSaveRequest();

                            this.sendInstanceDataChanged();
                            this.sendOnlineDataChanged();
                            this.updateDynValJobData(onlineData);
                            auditTrailManager.AuditTrailFunctionEvent(AuditTrail.AuditTrailFunctions.upload);
                        }

                        // Cleared on both success and failure, but not on abort, which leaves the
                        // switch right after the progress report.
                        this.fdtLock.LockedBy &= ~(int)FdtLock.LockSrc.lockedByUpload;
                    }
                    break;

                // Download to the device follows the upload branch, apart from the unconditional
                // save request and the error-log report below.
                case CommJob.JobTypes.downloadFdt:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else
                    {
                        if (commJob.Success == true)
                        {
                            this.context.ConnectionState = DtmContext.ConnectionStates.Online;

                            this.devData.Merge(commJob.GetVariables());
                            this.devData.DataSetState = 3;
                            this.devData.Persistent = 0;
                            this.devData.ModifiedInDevice = 0;

                            this.devData.UploadState = 2;
                            this.onlineData.Merge(this.devData);
                            this.setMetPassword();
                        }
                        else
                            this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;

                        if (commJob.FdtInvokeId != "")
                        {
                            try
                            {
                                context.SpecificFunctionContext.DtmEvents.OnDownloadFinished(commJob.FdtInvokeId, commJob.Success);
                            }
                            catch (System.Exception Exc)
                            {
                                System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnDownloadFinished Error:" + Exc.Message);
                            }
                        }

                        if (commJob.Success == true)
                        {
                            this.FdtSaveRequest();

                            this.sendInstanceDataChanged();
                            this.sendOnlineDataChanged();
                            this.updateDynValJobData(onlineData);
                            auditTrailManager.AuditTrailFunctionEvent(AuditTrail.AuditTrailFunctions.download);
                        }
                        // The error log is reported whether the download succeeded or not. A
                        // heading text comes first, then each entry followed by a blank line, then
                        // a closing text, all sent as one message under the DTM's system tag.
                        if (commJob.GetErrorLog().Count > 0)
                        {
                            string errorLog = this.dictionary.Text("mark_sId_503") + "\n";
                            foreach (string str in commJob.GetErrorLog())
                                errorLog += str + "\n\n";
                            errorLog += dictionary.Text("paul_sId_130416_140241");
                            try
                            {
                                context.SpecificFunctionContext.DtmEvents.OnErrorMessage(context.DtmSystemTag, errorLog);
                            }
                            catch (System.Exception Exc)
                            {
                                System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnErrorMessage Error:" + Exc.Message);
                            }
                        }

                        // Clears the download bit, not the upload bit, so a running upload's lock
                        // stays set.
                        this.fdtLock.LockedBy &= ~(int)FdtLock.LockSrc.lockedByDownload;
                    }
                    break;

                // Upload for the GUI without synchronizing: only online data is updated, and the
                // instance data is never touched in this branch.
                case CommJob.JobTypes.uploadGuiNonSync:
                    if (commJob.FdtAbortRequest)
                    {
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                        // The early break leaves the switch, so every step below is skipped on
                        // abort.
                        break;
                    }

                    if (commJob.Success == true)
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Online;

                        onlineData.Merge(commJob.GetVariables());
                        // An upload state of -1 or noUpload is raised to 1; any other state, such
                        // as 2 from an earlier full upload, is kept.
                        if (onlineData.UploadState == -1 || onlineData.UploadState == (int)InstanceVariables.UploadStateInfo.noUpload)
                            onlineData.UploadState = 1;

                        this.updateDynValJobData(onlineData);

                        if (commJob.GetErrorLog().Count > 0)
                        {
                            string errorLog = this.dictionary.Text("Mark_sId_120604_134045") + "\n";
                            // Empty log entries are skipped, and entries are separated by a single
                            // newline with no closing text.
                            foreach (string str in commJob.GetErrorLog())
                                if (str != "")
                                    errorLog += str + "\n";

                            try
                            {
                                context.SpecificFunctionContext.DtmEvents.OnErrorMessage(context.DtmSystemTag, errorLog);
                            }
                            catch (System.Exception Exc)
                            {
                                System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnErrorMessage Error:" + Exc.Message);
                            }
                        }
                    }
                    else
                    {
                        if (commJob.Canceled == true)
                            context.ConnectionState = DtmContext.ConnectionStates.Cancelled;
                        else
                            context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                    }
                    break;

                // GUI upload: online data is always refreshed. The instance data is replaced as
                // well, unless the job was started for showing the upload state or for reading
                // offline parameters.
                case CommJob.JobTypes.uploadGui:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Online;

                        onlineData.Merge(commJob.GetVariables());
                        onlineData.DataSetState = 3;

                        // OwnerId holds the requesting function as the decimal integer value of a
                        // FunctionSetTypes member, so each owner check compares it with that enum
                        // value converted to a string.
                        if (commJob.JobType == CommJob.JobTypes.uploadGui
                                && commJob.OwnerId != ((int)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.FunctionSetTypes.Types.getUploadStateOnShow).ToString()
                                && commJob.OwnerId != ((int)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.FunctionSetTypes.Types.readOfflineParameters).ToString()
                                )
                        {
                            // For other owners the online data gets upload state 2 and is merged
                            // into the instance data. The instance data then gets the same flags
                            // as after an FDT upload, followed by a changed notification and a
                            // save request.
                            onlineData.UploadState = 2;
                            devData.Merge(onlineData);
                            this.setMetPassword();
                            devData.DataSetState = 3;
                            devData.Persistent = 0;
                            devData.ModifiedInDevice = 0;
                            this.sendInstanceDataChanged();


                            this.FdtSaveRequest();
                        }

                        this.sendOnlineDataChanged();

                        this.updateDynValJobData(onlineData);

                        // Unlike the non-synchronized upload, empty log entries are kept here, and
                        // a single newline follows each entry.
                        if (commJob.GetErrorLog().Count > 0)
                        {
                            string errorLog = this.dictionary.Text("Mark_sId_120604_134045") + "\n";
                            foreach (string str in commJob.GetErrorLog())
                                errorLog += str + "\n";

                            try
                            {
                                context.SpecificFunctionContext.DtmEvents.OnErrorMessage(context.DtmSystemTag, errorLog);
                            }
                            catch (System.Exception Exc)
                            {
                                System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnErrorMessage Error:" + Exc.Message);
                            }
                        }
                    }
                    else
                    {
                        if (commJob.Canceled == true)
                            context.ConnectionState = DtmContext.ConnectionStates.Cancelled;
                        else
                            context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                    }
                    break;

                // Cyclic read of dynamic values. A result that arrives while PauseRequest is set
                // is dropped and the flag cleared, so the next result is applied again.
                case CommJob.JobTypes.dynamicValues:
                    if (commJob.Success == true)
                    {
                        if (!commJob.PauseRequest)
                        {
                            context.ConnectionState = DtmContext.ConnectionStates.Online;

                            // Values are used when synchronized mode is active or communication is
                            // possible. They are stored in the field xeDynamicValues and then
                            // copied into the instance data.
                            if (this.context.SynchronizedModeActive == true || this.context.CommunicationPossible == true)
                            {
                                CommServiceResult commServiceResult = new CommServiceResult();
                                commJob.GetSpecificData(ref commServiceResult);

                                xeDynamicValues = (commServiceResult.SpecificData as CsrDynValues).GetDynValues();

                                // The copy targets devData, not onlineData, and the argument also
                                // carries parList.
                                DtmMethodsBase ScriptFunctions = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                                ScriptFunctions.CopyDynamicValuesToInstanceData(new DtmMethodArgument(this.devData, this.context, this.dictionary, 0, parList), xeDynamicValues);
                            }
                        }
                        else
                            commJob.PauseRequest = false;
                    }
                    else
                    {
                        if (commJob.Canceled == true)
                            context.ConnectionState = DtmContext.ConnectionStates.Cancelled;
                        else
                            context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                    }
                    break;

                // Trend results are merged only when the job reports changed variables. Failures
                // are ignored here and do not change the connection state.
                case CommJob.JobTypes.deviceTrend:
                    if (commJob.Success == true && commJob.VariablesChanged)
                    {
                        this.onlineData.Merge(commJob.GetVariables());
                        if (this.context.SynchronizedModeActive == true)
                        {
                            this.devData.Merge(this.onlineData);
                            this.devData.Persistent = 0;
                        }
                    }
                    break;

                case CommJob.JobTypes.echoCurveStorage:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        // Echo curve data reaches online data and instance data only in
                        // synchronized mode, and only when the job reports changed variables.
                        if (this.context.SynchronizedModeActive == true && commJob.VariablesChanged)
                        {
                            this.onlineData.Merge(commJob.GetVariables());
                            this.devData.Merge(this.onlineData);
                            this.devData.Persistent = 0;
                            this.sendOnlineDataChanged();
                            this.updateDynValJobData(onlineData);
                        }
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;

                // Single-parameter access requested through the FDT container: the container is
                // cast to its event interface and receives the response XML under the job's invoke
                // id.
                case CommJob.JobTypes.singleDeviceDataFdt:
                    IDtmSingleDeviceDataAccessEvents DtmBoSingleDeviceDataAccessEvents = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
                    CommJobSingleParameter csp = commJob as CommJobSingleParameter;
                    // A cancelled job sends no read or write response at all.
                    if (!commJob.Canceled)
                    {
                        if (csp.RequestType == DeviceDescription.FdtSingleDeviceParameter.RequestType.read)
                        {
                            // The response XML is built from the job's result data, the request
                            // type and the current DeviceTag value of the instance data.
                            string responseXml = singleDeviceParameterHandler.GetResponseXml(csp.GetResultData(), csp.RequestType, this.devData.GetVariable("DeviceTag").ValueStr);
                            
                            System.Diagnostics.Debug.WriteLine("+DtmBo ->IDtmSingleDeviceDataAccessEvents.OnReadResponse [" + csp.FdtInvokeId + "] " + responseXml);
                            DtmBoSingleDeviceDataAccessEvents.OnReadResponse(commJob.FdtInvokeId, responseXml);
                            System.Diagnostics.Debug.WriteLine("-DtmBo ->IDtmSingleDeviceDataAccessEvents.OnReadResponse");
                        }
                        else
                        {
                            // After a write, both data sets are set to noUpload, and the instance
                            // data is flagged as modified in the device with Persistent 0.
                            DtmBoSingleDeviceDataAccessEvents.OnWriteResponse(commJob.FdtInvokeId,
                                                singleDeviceParameterHandler.GetResponseXml(csp.GetResultData(), csp.RequestType, this.devData.GetVariable("DeviceTag").ValueStr));
                            this.devData.ModifiedInDevice = 1;
                            this.devData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
                            this.onlineData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
                            this.devData.Persistent = 0;
                        }
                    }
                    break;
                // Same handling as the previous case, for the P3 single-parameter job type.
                case CommJob.JobTypes.singleDeviceDataFdtP3:
                    IDtmSingleDeviceDataAccessEvents DtmBoSingleDeviceDataAccessEvents2 = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
                    CommJobSingleParameterP3 csp2 = commJob as CommJobSingleParameterP3;
                    if (!commJob.Canceled)
                    {
                        if (csp2.RequestType == DeviceDescription.FdtSingleDeviceParameter.RequestType.read)
                        {
                            System.Diagnostics.Debug.WriteLine("DtmBo ->IDtmSingleDeviceDataAccessEvents.OnReadResponse");
                            DtmBoSingleDeviceDataAccessEvents2.OnReadResponse(commJob.FdtInvokeId,
                                             singleDeviceParameterHandler.GetResponseXml(csp2.GetResultData(), csp2.RequestType, this.devData.GetVariable("DeviceTag").ValueStr));
                        }
                        else
                        {
                            DtmBoSingleDeviceDataAccessEvents2.OnWriteResponse(commJob.FdtInvokeId,
                                           singleDeviceParameterHandler.GetResponseXml(csp2.GetResultData(), csp2.RequestType, this.devData.GetVariable("DeviceTag").ValueStr));
                            this.devData.ModifiedInDevice = 1;
                            this.devData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
                            this.onlineData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
                            this.devData.Persistent = 0;
                        }
                    }
                    break;
                // GUI download and transaction check share this branch. The instance data is first
                // flagged as modified in the device, and only a hard reset below clears that flag
                // again.
                case CommJob.JobTypes.downloadGui:
                case CommJob.JobTypes.checkTransaction:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else
                    {
                        this.devData.ModifiedInDevice = 1;
                        if (commJob.Success == true)
                        {
                            this.context.ConnectionState = DtmContext.ConnectionStates.Online;

                            onlineData.Merge(commJob.GetVariables());
                            this.setMetPassword();
                            onlineData.DataSetState = 3;
                            // hardReset defaults to true. For the two P3 download job types it
                            // takes the job's SynchronizedMode, so a non-synchronized P3 download
                            // leaves the instance data unmerged.
                            bool hardReset = true;
                            if (commJob is CommJobDownloadP3)
                                hardReset = (commJob as CommJobDownloadP3).SynchronizedMode;
                            if (commJob is CommJobDownloadBarP3)
                                hardReset = (commJob as CommJobDownloadBarP3).SynchronizedMode;

                            // On a hard reset the downloaded values flow from online data into the
                            // instance data, which gets the same flags as after an FDT transfer
                            // and is saved.
                            if (hardReset)
                            {
                                onlineData.UploadState = 2;
                                devData.Merge(onlineData);
                                devData.DataSetState = 3;
                                devData.Persistent = 0;
                                devData.ModifiedInDevice = 0;
                                devData.UploadState = 2;
                                this.FdtSaveRequest();
                            }
                            else
                            {
                                this.devData.ModifiedInDevice = 1;
                                this.devData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
                                onlineData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
                                this.devData.Persistent = 0;
                            }
                            this.sendOnlineDataChanged();
                            this.sendInstanceDataChanged();
                            this.updateDynValJobData(onlineData);
                        }
                        else
                        {
                            if (commJob.Canceled == true)
                                context.ConnectionState = DtmContext.ConnectionStates.Cancelled;
                            else
                            {
                                context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                                string DeviceParameters = dictionary.Text("mark_sId_503") + "\n" + commJob.GetLastError();
                                // The immediate error message is skipped for transaction checks;
                                // the error-log report below still runs for both job types.
                                if (commJob.JobType != CommJob.JobTypes.checkTransaction)
                                    context.SpecificFunctionContext.DtmEvents.OnErrorMessage(context.DtmSystemTag, DeviceParameters);
                            }
                        }
                        // Runs after success or failure, so a failed download can produce two
                        // messages: the last error above and this log. Each entry is followed by a
                        // blank line and the whole ends with a closing text.
                        if (commJob.GetErrorLog().Count > 0)
                        {
                            string DeviceParameters = dictionary.Text("mark_sId_503") + "\n";
                            foreach (string str in commJob.GetErrorLog())
                                DeviceParameters += str + "\n\n";
                            DeviceParameters += dictionary.Text("paul_sId_130416_140241");
                            try
                            {
                                context.SpecificFunctionContext.DtmEvents.OnErrorMessage(context.DtmSystemTag, DeviceParameters);
                            }
                            catch (System.Exception Exc)
                            {
                                System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnErrorMessage Error:" + Exc.Message);
                            }
                        }
                    }
                    break;
                // Locking results are judged by the service result's integer Success, where 1
                // means success, not by commJob.Success.
                case CommJob.JobTypes.lockingP3:
                    CommServiceResult commServiceResult5 = new CommServiceResult();
                    commJob.GetSpecificData(ref commServiceResult5);
                    if (commServiceResult5.Success == 1)
                    {
                        CsrLocking csrLocking = (CsrLocking)commServiceResult5.SpecificData;
                        // The lock state and the SIL flag go into the online info, and the context
                        // change is announced at once rather than only by the comparison after the
                        // switch.
                        this.context.OnlineInfo.LockState = csrLocking.State;
                        this.context.OnlineInfo.SilDevice = csrLocking.SilDevice;
                        sendContextChanged();


                        // Only these actions bring device variables back into online data; other
                        // actions update just the lock state.
                        if (csrLocking.Action == SilFunctions.Actions.GetLockState
                            || csrLocking.Action == SilFunctions.Actions.GetOperatingState
                            || csrLocking.Action == SilFunctions.Actions.activateSdSingleParameterAccess
                            || csrLocking.Action == SilFunctions.Actions.SilUiShow
                            )
                        {
                            this.onlineData.Merge(commJob.GetVariables());
                            this.sendOnlineDataChanged();
                        }
                    }
                    break;

                // The other locking job types update only the lock state, not the SIL flag, and do
                // not merge variables for SilUiShow.
                case CommJob.JobTypes.lockingProTrac:
                case CommJob.JobTypes.lockingMET:
                case CommJob.JobTypes.lockingDis82:
                    CommServiceResult commServiceResult2 = new CommServiceResult();
                    commJob.GetSpecificData(ref commServiceResult2);
                    if (commServiceResult2.Success == 1)
                    {
                        CsrLocking csrLocking = (CsrLocking)commServiceResult2.SpecificData;
                        this.context.OnlineInfo.LockState = csrLocking.State;
                        sendContextChanged();

                        if (csrLocking.Action == SilFunctions.Actions.GetLockState
                            || csrLocking.Action == SilFunctions.Actions.GetOperatingState
                            || csrLocking.Action == SilFunctions.Actions.activateSdSingleParameterAccess)
                        {
                            this.onlineData.Merge(commJob.GetVariables());
                            this.sendOnlineDataChanged();
                        }
                    }
                    break;

                case CommJob.JobTypes.hardwareVerifyP3Sil:
                    break;

                case CommJob.JobTypes.singleVvoParameterUpload:
                case CommJob.JobTypes.singleVvoParameterDownload:
                case CommJob.JobTypes.singleVvo3Parameter:
                    // Parameter jobs owned by "comtest" hand their raw service result to comtest.
                    // The return skips the context comparison and both UI notifications that
                    // follow the switch.
                    if (commJob.OwnerId == "comtest")
                    {
                        CommServiceResult commServiceResult3 = new CommServiceResult();
                        commJob.GetSpecificData(ref commServiceResult3);
                        comtest.SendTransactionResult(commServiceResult3);
                        return;
                    }
                    break;

                case CommJob.JobTypes.hardwareExchangeP3Sil:
                case CommJob.JobTypes.hardwareExchangeP2:
                case CommJob.JobTypes.hardwareExchangeP3:
                    CommServiceResult commServiceResult4 = new CommServiceResult();
                    commJob.GetSpecificData(ref commServiceResult4);
                    // The as cast yields null for any other kind of specific data, and the
                    // exchange is then ignored, as it is when the job failed.
                    CsrHwExchange csrHwExchange = commServiceResult4.SpecificData as CsrHwExchange;
                    if (csrHwExchange != null && commJob.Success)
                        if (csrHwExchange.Download == true)
                        {
                            ZalvarenSubDeviceId actDevice = new ZalvarenSubDeviceId(this.context.DeviceTypeId);
                            ZalvarenSubDeviceId newDevice = new ZalvarenSubDeviceId(csrHwExchange.TypeInfo.SubDeviceType);
                            bool Confirmed = false;
                            if (newDevice.MeasType == actDevice.MeasType || (actDevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.undefined && Confirmed == true))
                            {
                                // The device type changes only when the new device has the same
                                // bus type and a different sub id. The sub id is parsed as an int,
                                // so a non-numeric SubId throws here.
                                if (newDevice.BusType == actDevice.BusType && newDevice.SubId != actDevice.SubId)
                                {
                                    this.changeDeviceType(Int32.Parse(newDevice.SubId));

                                    this.FdtSaveRequest(); //auto-save if devtype changed
                                    this.sendInstanceDataChanged();
                                }
                            }
                        }
                        else if (this.context.DeviceTypeId == "91000" || this.context.DeviceTypeId == "92000" || this.context.DeviceTypeId == "94000")
                        {//flexT
                            // For device types 91000, 92000 and 94000, an exchange that is not a
                            // download only sends a context change, and only for P3 type info on
                            // the hardwareExchangeP3 job type.
                            if (csrHwExchange.TypeInfo != null && csrHwExchange.TypeInfo.Plattform == "P3")
                                if (commJob.JobType == CommJob.JobTypes.hardwareExchangeP3)
                                    this.sendContextChanged();
                        }
                    break;

                case CommJob.JobTypes.changeSlaveAddress:
                    break;

                case CommJob.JobTypes.fileUpload:
                    break;

                case CommJob.JobTypes.linearizationAssiDownload:
                    // Runs regardless of commJob.Success. With synchronize data the instance data
                    // is merged with the four flags given; without it, the instance data is
                    // flagged as modified in the device and set to transient.
                    if (this.context.SynchronizedModeActive == true)
                    {
                        if (commJob.GetSynchronizeData() != null)
                            this.devData.Merge(commJob.GetSynchronizeData(), true, false, false, false);
                        else
                        {
                            this.devData.ModifiedInDevice = 1;
                            this.devData.Persistent = (int)InstanceVariables.StorageState.transient;
                        }
                    }
                    break;
                case CommJob.JobTypes.changeDeviceAddress:
                    // An address change updates the instance data only when the job succeeded,
                    // synchronized mode is active and synchronize data exists.
                    if (commJob.Success && this.context.SynchronizedModeActive && commJob.GetSynchronizeData() != null)
                    {
                        this.devData.Merge(commJob.GetSynchronizeData(), true, false, false, false);
                        this.devData.Persistent = (int)InstanceVariables.StorageState.transient;
                    }
                    break;
                case CommJob.JobTypes.slaveActivation:
                    if (commJob.Success && this.context.SynchronizedModeActive)
                    {
                        // Slave activation copies the current online data, not the job's
                        // variables, into the instance data.
                        this.devData.Merge(this.onlineData);
                        this.devData.Persistent = (int)InstanceVariables.StorageState.transient;
                    }
                    break;

                case CommJob.JobTypes.modbusRegister:
                    if (commJob.Success == true)
                    {
                        // A successful register job only refreshes the dynamic-value job's data
                        // from online data.
                        this.updateDynValJobData(onlineData);
                    }
                    break;
                case CommJob.JobTypes.offsetCorrectionBarP3:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        if (this.context.SynchronizedModeActive == true)
                        {
                            CommServiceResult commServiceResult6 = new CommServiceResult();
                            commJob.GetSpecificData(ref commServiceResult6);
                            string results = ((string)commServiceResult6.SpecificData);
                            // Example: "1.5;0.2" writes 1.5 to the customer offset and 0.2 to the
                            // static pressure offset. "1.5" sets only the customer offset, and any
                            // fields after the second are ignored.
                            string[] resultsParam = results.Split(';');
                            this.devData.GetVariable("OffsetCustomer_Value").ValueStr = resultsParam[0];
                            this.devData.GetVariable("OffsetCustomer_Value").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                            if (resultsParam.Length > 1)
                            {
                                this.devData.GetVariable("OffsetStaticPressure_Value").ValueStr = resultsParam[1];
                                this.devData.GetVariable("OffsetStaticPressure_Value").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                            }
                        }
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;
                case CommJob.JobTypes.erCalculate:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        if (this.context.SynchronizedModeActive == true)
                        {
                            CommServiceResult commServiceResult7 = new CommServiceResult();
                            commJob.GetSpecificData(ref commServiceResult7);

                            // Only the P3 platform processes the calculation result, by passing
                            // the result string to ServiceCallbackERCalculate with a new argument
                            // over the instance data.
                            if (this.context.Plattform == "P3")
                            {
                                P3PulsFlexFunctions p3 = new P3PulsFlexFunctions();
                                p3.ServiceCallbackERCalculate(new DtmMethodArgument(this.devData, this.context, this.dictionary), (string)commServiceResult7.SpecificData);
                            }
                        }
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;

                case CommJob.JobTypes.currentOutputCalibration:
                    if (commJob.FdtAbortRequest)
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    else if (commJob.Success == true)
                    {
                        if (this.context.SynchronizedModeActive == true)
                        {
                            // Failure and abort take the same path as in the other service jobs
                            // above; on success nothing from the result is stored.
                            CommServiceResult commServiceResult8 = new CommServiceResult();
                            commJob.GetSpecificData(ref commServiceResult8);
                        }
                    }
                    else
                    {
                        this.context.ConnectionState = DtmContext.ConnectionStates.Disconnected;
                        progress.NewProgress(new ProgressInfo(commJob.JobType, "", 100, false), commJob.SendFdtOnProgress);
                    }
                    break;

                default:
                    break;

            }
            // Compares against the snapshot from the start, so context changes made by any branch
            // without their own notification are still announced here.
            if (contextSerialize != context.Serialize())
                sendContextChanged();

            FdtInterface.UiClients ClientCopie;

            // Both notification loops below walk the value returned by Clone, not uiClientList
            // directly.
            ClientCopie = uiClientList.Clone();
            // Each client gets a SynchronizeData message with the serialized synchronize data,
            // which GetSynchronizeData supplies again for every client.
            if (commJob.GetSynchronizeData() != null)
            {
                foreach (FdtInterface.uiClient client in ClientCopie)
                    client.Ui.CallbackMessageVoid("SynchronizeData", commJob.GetSynchronizeData().Serialize());
            }
            
            // The callback XML is looked up by jobIndex in the job list rather than read from
            // commJob, and it goes to every client in the same list.
            processServiceCallback = this.jobs.GetServiceCallbackXml(jobIndex);
            if (processServiceCallback != "")
            {
                foreach (FdtInterface.uiClient client in ClientCopie)
                    client.Ui.CallbackMessageVoid("ServiceCallback", processServiceCallback);
            }
        }

    }
}
