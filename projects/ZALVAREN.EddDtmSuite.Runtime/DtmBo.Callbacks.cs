/*
 * Routes text messages from the DTM's user interfaces to the business object and keeps every
 * registered GUI in step with the changes. callbackMessageString switches on the message type to
 * read or replace instance data (devData), online data and context settings, to start or cancel
 * communication jobs, to take locks and to carry out persistence steps, and it answers each
 * message with a string. CallbackRegisterGui and CallbackUnRegisterGui maintain uiClientList and
 * the ApplicationInterface lock bit in fdtLock. The send helpers push each change to every client
 * in that list through CallbackMessageVoid. The numbered ReadProperties and WriteProperties
 * messages carry a property-bag load or save in steps, and the matching End message closes each
 * one.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Jigfdt.Fdt100;
using Jigfdt.COMInterop;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using VVO.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Encapsulates all FDT-COM interface implementations.
    /// Only code not depending on a specific communication technology is allowed in here.
    /// </summary>
    public partial class DtmBo :
    
        IDtm,
        IDtmInformation,
        IFdtEvents,
        IDtmParameter,               
        IDtmActiveXInformation,
        IDtmOnlineParameter,
        IDtmChannel,
        UCOMIPersistPropertyBag,
        UCOMIPersistStreamInit,
        UCOMIPersist,
        IDtmBo,
        IDtmOnlineDiagnosis,
        IDtmDocumentation,
        IDtmSingleDeviceDataAccess,
        IDtmSingleInstanceDataAccess,
        IDtm2,
        IDtmInformation2,
        IDtmDiagnosis,
        IDtmHardwareIdentification
    {
        /// <summary>
        /// Handles all incoming messages from user interface
        /// </summary>
        private string callbackMessageString(string messageType, string messageData)
        {
            // Each case either returns its own answer or breaks to the final return of an empty
            // string, so callers get "" for every state-changing message without an explicit
            // result and for unknown types.
            switch (messageType)
            {
                case "GetOfflineData":
                    return devData.Serialize();
                case "GetOnlineData":
                    return onlineData.Serialize();
                // The deserialized text replaces the whole instance data object rather than
                // merging into it. The code then asks the frame to save and pushes the new data to
                // GUIs, frame parameters and the single-device handler through
                // sendInstanceDataChanged.
                case "SetOfflineData":
                    devData = InstanceVariables.DeSerialize(messageData);
                    FdtSaveRequest();
                    sendInstanceDataChanged();
                    return "1";
                case "GetContext":
                    return context.Serialize();
                // ChangeDeviceType and ChangeMet391Sil use the same save-then-broadcast sequence
                // as SetOfflineData, because both alter the instance data.
                case "ChangeDeviceType":
                    changeDeviceType(messageData);
                    FdtSaveRequest();
                    sendInstanceDataChanged();
                    return "1";
                case "ChangeMet391Sil":
                    changeMet391Sil(messageData);
                    FdtSaveRequest();
                    sendInstanceDataChanged();
                    return "1";
                // The language id is stored as a string in the context and parsed as an integer
                // for the dictionary, so a non-numeric value throws from int.Parse. The function
                // list, context and dynamic job values are then refreshed so the GUIs show texts
                // in the new language.
                case "ChangeLanguage":
                    context.LanguageId = messageData;
                    dictionary.ChangeLanguage(int.Parse(messageData));
                    functions.SendOnFunctionsChanged();
                    sendContextChanged();
                    updateDynValJobData(onlineData);
                    break;
                case "SetZalvarenService":
                    // The text "0" selects ServiceAndEngineeringTools. Any other value, including
                    // an empty string, selects Normal.
                    if (messageData == "0")
                        context.DtmUser = DtmContext.DtmUsers.ServiceAndEngineeringTools;
                    else
                        context.DtmUser = DtmContext.DtmUsers.Normal;
                    sendContextChanged();
                    break;
                case "SetServiceRecord": // parm encoded with SimpleBool.Encode ("True" or "")
                    // Only the exact text "True" activates the service record, and any other text
                    // clears it.
                    context.ServiceRecordState = (messageData == "True") ? DtmContext.ServiceRecordStates.RecordActive : DtmContext.ServiceRecordStates.NoRecord;
                    sendContextChanged();
                    break;
                case "SetServiceRecordFile":
                    context.ServiceRecordFileName = messageData;
                    sendContextChanged();
                    break;
                case "NewCommJob":
                    // The job request is deserialized from the text, and the answer is "1" when
                    // newCommJob accepts it and "0" otherwise. CancelCommJob below follows the
                    // same pattern with cancelCommJob.
                    JobRequestData jobData = JobRequestData.DeSerialize(messageData);
                    if (newCommJob(jobData))
                        return "1";
                    else
                        return "0";
                case "SetCommJobData":
                    // The raw text is passed on unparsed, and the answer is "1" whatever
                    // updateJobParameter does.
                    updateJobParameter(messageData);
                    return "1";
                case "CancelCommJob":
                    JobRequestData cancelData = JobRequestData.DeSerialize(messageData);
                    if (cancelCommJob(cancelData))
                        return "1";
                    else
                        return "0";
                case "CheckForRunningGui":
                    // Counts registered GUIs whose application id equals messageData exactly. For
                    // example, two open clients with id "12" give "2", and no match gives "0".
                    int count = 0;
                    foreach (uiClient cli in uiClientList)
                    {
                        if (cli.AppId == messageData)
                            count++;
                    }
                    return count.ToString();
                case "GetRunningGuiList":
                    // Builds a list with a trailing comma after every id. For example, clients "1"
                    // and "12" give "1,12,", and no clients give "".
                    string appIdString = "";
                    foreach (uiClient cli in uiClientList)
                       appIdString += cli.AppId + ",";
                    return appIdString;
                case "RequestLock":
                    // Answers "1" only when GetLock for the ApplicationInterface source reports
                    // true.
                    if (fdtLock.GetLock(FdtLock.LockSrc.ApplicationInterface) == true)
                        return "1";
                    else
                        return "0";
                case "CheckOutAssiData":
                    // If no assistant data has been set through SetAssiData, check-out answers ""
                    // and check-in does nothing.
                    if (assiData != null)
                        return assiData.CheckOutData();
                    else
                        return "";
                case "CheckInAssiData":
                    if (assiData != null)
                    {
                        assiData.CheckInData(messageData);
                        // After storing the checked-in data, the same text goes only to clients
                        // whose application id parses to 1 or 12. Every registered id must
                        // therefore be numeric, or int.Parse throws.
                        foreach (uiClient cli in uiClientList)
                        {
                            if (int.Parse(cli.AppId) == 1    
                                || int.Parse(cli.AppId) == 12)
                            {
                                cli.Ui.CallbackMessageVoid("CheckInAssiData", messageData);           
                            }
                        }
                    }
                    break;
                case "SetAssiData":
                    // Any previous assistant data is discarded and replaced by a fresh object
                    // initialized from messageData.
                    assiData = new AssiData();
                    assiData.Init(messageData);
                    break;
                case "SequentialOpenUiRequest":
                    // With XmlResolver set to null, no external resources are resolved while the
                    // XML is parsed. The root element's functionId attribute must hold an integer
                    // that is cast to a FunctionID.
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(messageData);
                    openApplicationRequest.FunctionId = (DtmFunctions.FunctionID)int.Parse(xDoc.DocumentElement.GetAttribute("functionId"));
                    openApplicationRequest.RequestInfo = xDoc.OuterXml;
                    // The whole XML is kept as RequestInfo, and the state waits for a GUI to
                    // close. CallbackUnRegisterGui switches the request to active when the next
                    // GUI unregisters.
                    openApplicationRequest.State = OpenApplicationRequest.openApplicationRequestState.waitingForCloseUi;
                    break;
                case "OpenUiRequestInfo":
                    // The pending info is handed out once and then cleared, so a second call
                    // answers "".
                    string info = openApplicationRequest.RequestInfo;
                    openApplicationRequest.RequestInfo = "";
                    return info;
                case "ReadProperties0":
                    // The stored instance data is loaded, and the device type id in the context is
                    // taken from its SubDeviceType variable.
                    devData = InstanceVariables.DeSerialize(messageData);
					if (devData == null)
						Debug.WriteLine("DtmBo -> Error: invalid data" + messageData);
                    context.DeviceTypeId = devData.GetVariable("SubDeviceType").ValueStr; 
                    break;
                case "ReadProperties1":
                    break;
                case "ReadPropertiesEnd":
                    // Once loading finishes, the DTM counts as existing_created and the loaded
                    // data is marked as persistent (1), which means unchanged since the last save.
                    context.DtmState = FdtTypes.FdtStates.existing_created;
                    devData.Persistent = 1;
                    break;
                case "ReadPropertiesOld0":
                    // Data in the older stored format is imported through ImportInstanceDataV1,
                    // and at this step only its device type id is copied into the context.
                    oldDeviceData = new ImportInstanceDataV1();
                    oldDeviceData.SetXmlData(messageData);
                    context.DeviceTypeId = oldDeviceData.DeviceTypeId;
                    break;
                case "ReadPropertiesOld1":
                    break;
                case "WriteProperties0":
                    // The current DTM version is stamped into DTMVersionLastSave before
                    // serializing, so the saved data records which version wrote it.
                    devData.GetVariable("DTMVersionLastSave").ValueStr = context.DtmVersion;
                    return devData.Serialize();  // last read
                case "WriteProperties1":                   
                    // This step writes a newly constructed InstanceVariables(true) instead of
                    // devData, and steps 2 to 9 only answer "1" without data.
                    return (new InstanceVariables(true)).Serialize();  // first write
                case "WriteProperties2":
                case "WriteProperties3":
                case "WriteProperties4":
                case "WriteProperties5":
                case "WriteProperties6":
                case "WriteProperties7":
                case "WriteProperties8":
                case "WriteProperties9":
                    return "1";
                case "WritePropertiesEnd":
                    // The previous state is captured before Persistent is forced to 1. Only a
                    // change from 0 leads to OnParameterChanged: Persistent 0 gives wasChanged
                    // true, and 1 gives no event.
                    bool wasChanged = devData.Persistent == 0;
                    devData.Persistent = 1;
                    sendPersistenceChanged();
                    // Data is unlocked only when no lock source bit remains set (LockedBy is 0). A
                    // failed unlock is reported to the frame as an error message, and the audit
                    // trail session is then ended with the saved data.
                    if (fdtLock.LockedBy == 0)
                        if (!fdtLock.UnlockData())
                            context.SpecificFunctionContext.DtmEvents.OnErrorMessage(context.DtmSystemTag, "UnlockData failed");
                    auditTrailManager.EndSession(devData);
                    // Exceptions from the frame's event are caught and logged, so the save
                    // sequence still completes.
                    try
                    {
                        if (wasChanged)
                        {
                            Debug.WriteLine("+DtmBo ->DtmEvents.OnParameterChanged This:" + context.DtmSystemTag + " State:" + devData.Persistent);
                            context.SpecificFunctionContext.DtmEvents.OnParameterChanged(context.DtmSystemTag, devData.Serialize());
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("+DtmBo ->DtmEvents.OnParameterChanged Error:" + e.Message);
                    }
                    break;
                case "IVVOParent_VVOFunction_get_parameters":
                    return FdtVariablesHandler.GetPrivateParameters(devData, context);
                case "IVVOParent_VVOFunction_set_parameters":
                    // SetPrivateParameters sets the two flags by reference. Both start false, so a
                    // flag it leaves untouched means no refresh.
                    bool refreshGui, refreshAllGui;
                    refreshGui = false;
                    refreshAllGui = false;
                    System.Diagnostics.Debug.WriteLine(messageData, "IVVOParent_VVOFunction_set_parameters");
                    if (FdtVariablesHandler.SetPrivateParameters(messageData, context, devData, ref refreshGui, ref refreshAllGui))
                    {
                        if (refreshAllGui)
                        {
                            //wenn Eth -> Tunneling und 160770-> Modbus Adr = Targetadr!!!

                            if (context.DeviceTypeId == "160770")
                            {
                                string parentSysTag = ParentDtm.GetParentDtmSystemTag(context);

                                uint parentCat;
                                uint parentMetb;
                                string parentCnCode;
                                try
                                {
                                    ParentDtm.GetParentDtmDeviceTypeId(context, parentSysTag, out parentCat, out parentMetb, out parentCnCode);
                                }
                                catch (Exception e)
                                {
                                    Debug.WriteLine("Error in GetParentDtmDeviceTypeId(): " + e.Message + " in " + e.Source);
                                    parentCat = 0;
                                    parentMetb = 0;
                                    parentCnCode = "";
                                }

                                // ModbusAddress is overwritten with TargetAddress unless
                                // parentMetb is 240000 and parentCnCode is empty. For example, a
                                // failed lookup gives 0 and "", so notModbus is false and the copy
                                // still happens.
                                bool notModbus = ((parentMetb == 240000u) && (parentCnCode == ""));
                                if (!notModbus)
                                {
                                    devData.GetVariable("ModbusAddress").ValueStr = devData.GetVariable("TargetAddress").ValueStr;
                                }
                            }
                            // When a communication server exists, the new address from devData is
                            // applied and the connection is rebuilt. Without a server, both steps
                            // are skipped.
                            if (commServer != null)
                            {
                                commServer.SetAddress(devData); //SetAddress vor AddressTestphase, da die Detektion des Tunnelns sonst nicht funktioniert.
                                commServer.Reconnect();
                            }
                        }
                        if (refreshGui == true)
                        {
                            // A lock is taken if data is not yet locked, before the context is
                            // changed and a save is requested. IsSpareElectronics is mirrored into
                            // the online info (value 1 means true) only when that variable exists.
                            if (fdtLock.DataLocked == false)
                                fdtLock.GetLock();

                            InstanceVariable isSpareElectronicsVar = devData.GetVariable("IsSpareElectronics");
                            if (isSpareElectronicsVar != null)
                                context.OnlineInfo.IsSpareElectronics = ( isSpareElectronicsVar.ValueInt == 1);
                            FdtSaveRequest();
                            sendInstanceDataChanged();
                        }
                        // The VVO branches answer "-1" for success and "0" for failure, the same
                        // convention ChkConnPtrSet uses below.
                        return "-1";
                    }
                    else
                        return "0";
                case "IVVOParent_VVOFunction_set_plattform":
                    // A platform change is honoured only when deviceInfos supports platforms.
                    // Sending the current platform again skips the change and the save but still
                    // answers "-1".
                    if (deviceInfos.PlattformSupport)
                    {
                        if (context.Plattform != messageData)
                        {
                            changeDeviceType(messageData);
                            FdtSaveRequest();
                            sendInstanceDataChanged();
                        }
                        return "-1";
                    }
                    else
                        return "0";
                case "IVVOParent_VVOFunction_set_sil_mode":
                    // Unlike ChangeMet391Sil above, this path neither requests a save nor
                    // broadcasts the instance data.
                    changeMet391Sil(messageData);   
                    return "-1";
                case "IVVOParent_VVOFunction_get_instance_data_xml":
                    return devData.Serialize(); // default xml
                case "IVVOParent_VVOFunction_set_instance_data_xml":
                    // The parsed XML is merged into the existing devData instead of replacing it,
                    // and the result is broadcast without a save request.
                    InstanceVariables XmlVars = InstanceVariables.DeSerialize(messageData);
                    devData.Merge(XmlVars);
                    sendInstanceDataChanged();
                    return "-1";
                case "IVVOParent_VVOFunction_is_suite_dtm":
                    return "-1";
                case "IVVOParent_VVOFunction_chk_async_i2c_mode_switch_supported":
                    return "0";
                case "IVVOParent_VVOFunction_PACTwareDirectMode":
                    // Only the text "1" enables direct mode, and any other value disables it.
                    context.PactwareDirectMode = messageData == "1";
                    Debug.WriteLine("DtmBo IVVOParent_VVOFunction(PACTwareDirectMode) " + messageData);
                    break;
                case "GetChildList":
                    // Without a child list, a temporary ChildDtmList is built from the context and
                    // an empty string. Otherwise the existing list is refreshed from offline data
                    // before it is serialized.
                    if (childList == null)
                    {
                        ChildDtmList childList0 = new ChildDtmList(context, "");
                        return childList0.GetXmlList();
                    }
                    else
                    {
                        childList.UpdateOfflineChildlist();
                        return childList.GetXmlList();
                    }
                case "OnChildAddressChanged":   
                    // The existing child list is refreshed, and the same message is then forwarded
                    // unchanged to every registered GUI.
                    childList.UpdateOfflineChildlist();
                    sendGeneralMessage("OnChildAddressChanged", messageData);
                    break;
                case "GetBusType":
                    // The proTrac measuring type answers PROTRAC_BUS before the id table is
                    // consulted. Other ids are matched exactly against the table, and an unlisted
                    // id answers "".
                    ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                    if (subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                    {
                        return "PROTRAC_BUS";
                    }
                    switch (context.DeviceTypeId)
                    {
                        case "160624":
                        case "160625":
                        case "160693":
                        case "160391":
                        case "161391":
                            return "HART";
                        case "160661":
                        case "160662":
                            return "WIRELESS_BUS_CR";
                        case "170611":
                        case "170621":
                            return "WIRELESS_BUS_RT";
                        case "170610":
                        case "170620":
                            return "HART";
                        case "160761":
                        case "160762":
                        case "160770":
                            return "I2C";
                        case "200000":
                            return "RS232";
                        case "210000":
                            return "TCPIP";
                        case "240000":
                            return "USB";
                        case "250000":
                            return "MODBUS_SL";
                        case "160820":
                            return "HART";
                        default:
                            break;
                    }
                    return "";
                case "FixBustype":
                    return "-1";
                case "ReleaseBustype":
                    break;
                case "ZalvarenScanAndAddRequest":
                    // A scan-and-add is requested on the first communication channel of this
                    // device. The answer is "1" when it starts; otherwise the case breaks and the
                    // answer is "".
                    if (fdtDtmParameters.CommChannel.StartDtmScanAddRequest(thisDeviceInfo.CommChannels[0].ChannelReference, "ScanAddByUserControl", "", false))
                        return ("1");
                    break;
                case "IVVOParent_VVOFunction_scan_and_add_children_req":
                    // These scan-related VVO queries answer fixed values and do no work.
                    return "0";
                case "IVVOParent_VVOFunction_scan_and_add_terminated":
                    return "";
                case "IVVOParent_VVOFunction_get_scan_range":
                    return "";
                case "IVVOParent_VVOFunction_scan_progress_tick":
                    return "";
                case "IVVOParent_VVOFunction_scan_and_add_children_nothing_found_error_enabled":
                    return "1";
                case "GetParentDtmInfoXml":
                    // The parent's info XML is fetched once and cached in parentDtmInfoXml. Later
                    // calls reuse it as long as it is not empty.
                    if (parentDtmInfoXml == "")
                        parentDtmInfoXml = ParentDtm.GetInfoXml(context);
                    return parentDtmInfoXml;
                case "StartComtestP3":
                    // The comtest application is started first, and the timer afterwards.
                    comtest.StartApplication();
                    startTimer();
                    break;
                case "ResetChangeCountersAndParameterStates":
                    // devData, context and dictionary are wrapped in one argument object for the
                    // static reset routine.
                    DtmMethodArgument arg1 = new DtmMethodArgument(devData, context, dictionary);
                    DtmMethodsBase.ResetChangeCountersAndParameterStates(arg1);
                    break;
                case "ConnectedViaPB":
                    // Answers "" when no communication server exists; otherwise "1" or "0"
                    // depending on whether it is connected via PB.
                    if (commServer != null)
                        return commServer.ConnectedViaPB() ? "1" : "0";
                    else
                        return "";
                case "ChkConnPtrSet":
                    return context.CommunicationPossible ? "-1" : "0"; // not "1", "0"!!!
                case "GetFdtAdminFlag":
                    return context.FdtAdminFlag ? "-1" : "0";
                case "GetFdtUserlevel":
                    // Each FdtUser value maps to a fixed lowercase name. An unexpected value
                    // asserts in debug builds and falls back to "planningEngineer".
                    switch (context.FdtUser)
                    {
                        case FdtTypes.FdtUsers.Observer:
                            return "observer";
                        case FdtTypes.FdtUsers.Operator:
                            return "operator";
                        case FdtTypes.FdtUsers.Maintenance:
                            return "maintenance";
                        case FdtTypes.FdtUsers.PlanningEngineer:
                            return "planningEngineer";
                        default:
                            Debug.Assert(false, "invalid FdtUser");
                            return "planningEngineer";
                    }
                case "UpdateDtmTrendRecord":
                    // Only the exact text "True" selects fast polling, and anything else selects
                    // normal polling.
                    if (messageData == "True")
                        pollingFast = true;
                    else
                        pollingFast = false;
                    break;
                case "GetProgId":
                    return compatibleProgId.Id;
                case "GetPlatform":
                    // Answers "?" when there is no context.
                    if (context != null)
                        return context.Plattform;
                    return "?";
                default:
                    // Unknown message types are only logged and fall through to the empty answer.
                    Debug.Write("unknown message: " + messageType);
                    break;
            }
            return "";
        }

        /// <summary>
        /// Registers any user control (normally FDT-DTM GUI)
        /// </summary>
        public bool CallbackRegisterGui(string invokeId, string applicationId, IDtmGui control)
        {
            Debug.WriteLine("DtmBo.CallbackRegisterGui InvokeId:" + invokeId + " ApplId:" + applicationId + " |" + control + "|" + control.GetType());
            // ownLock becomes true when a client with the same application id is already
            // registered. In that case the lock request is skipped, so only the first GUI of an
            // application id asks for the ApplicationInterface lock.
            bool ownLock = false;
            foreach (uiClient cli in uiClientList)
            {
                if (cli.AppId == applicationId)
                    ownLock = true;
            }
            if (!ownLock)
                fdtLock.GetLock(FdtLock.LockSrc.ApplicationInterface); // Hier wird der ApplicationInterface-Lock gesetzt!
            // The client is added even when its ids are already registered and whatever the lock
            // request returned, so the list can hold entries with the same application id.
            uiClient u = new uiClient();
            u.Ui = control;
            u.ID = invokeId;
            u.AppId = applicationId;
            uiClientList.Add(u);   //Registration of Clients => IDtm-Interface
            // The frame is told that the function set changed. Errors are logged, and registration
            // always answers true.
            try
            {
                context.SpecificFunctionContext.DtmEvents.OnFunctionChanged(context.DtmSystemTag);
            }
            catch (Exception e)
            {
                Debug.WriteLine("+DtmBo ->DtmEvents.OnFunctionChanged Error:" + e.Message);
            }
            return true;
        }
        /// <summary>
        /// Unregisters any user control (normally FDT-DTM GUI)
        /// </summary>
        public bool CallbackUnRegisterGui(string invokeId)
        {
            Debug.WriteLine("DtmBo.CallbackUnRegisterGui InvokeId:" + invokeId);
            // The client is looked up by invoke id. If none matches, the list stays unchanged but
            // the jobs and frame notifications below still run.
            uiClient u = uiClientList.GetItemByID(invokeId);

            if (jobs != null)   //nach allen Startversuchen von comtestP3 Delays  DtmApp.GuiClosed => =>jobs.UnRegisterGui -> NullPointerException
                jobs.UnRegisterGui(invokeId);
            if (u != null)
                uiClientList.Remove(u);
            // After the last client is removed, only the ApplicationInterface bit is cleared from
            // LockedBy by AND-ing with its complement, so bits from other lock sources stay set.
            if (uiClientList.Count == 0) // Hier wird der ApplicationInterface-Lock gelöst!
                fdtLock.LockedBy &= ~(int)FdtLock.LockSrc.ApplicationInterface;

            Debug.Write("DtmBo -> OnApplicationClosed");
            // Each frame notification has its own try block, so a failure in OnApplicationClosed
            // does not skip OnFunctionChanged.
            try
            {
                context.SpecificFunctionContext.DtmEvents.OnApplicationClosed(invokeId);
            }
            catch (System.Exception ex) { Debug.Write("DtmBo -> OnApplicationClosed failed " + ex.Message); }

            try
            {
                context.SpecificFunctionContext.DtmEvents.OnFunctionChanged(context.DtmSystemTag);
            }
            catch (System.Exception ex) { Debug.Write("DtmBo -> OnFunctionChanged failed " + ex.Message); }

            // A sequential open request that was waiting for a GUI to close becomes active here,
            // which lets the next GUI be opened.
            if (openApplicationRequest.State == OpenApplicationRequest.openApplicationRequestState.waitingForCloseUi)
                openApplicationRequest.State = OpenApplicationRequest.openApplicationRequestState.active;
            
            return true;
        }

        private void sendGeneralMessage(string message, string messageData)
        {
            // The same message type and data go to every registered client in list order.
            foreach (uiClient cli in uiClientList)
            {
                cli.Ui.CallbackMessageVoid(message, messageData);
            }
        }

        private void sendContextChanged()
        {
            foreach (uiClient cli in uiClientList)
            {
                // The context is serialized again for each client inside the loop, so every client
                // gets the state current at the moment of its call.
                cli.Ui.CallbackMessageVoid("ContextChanged", context.Serialize());
            }
        }

        //SWDEV-1313, SWDEV-1915 Communication GUI aktive frame reagiert teilweise nicht mehr auf ">New connection<"-button
        private void sendCommunicationActive(int active) 
        {
            foreach (uiClient cli in uiClientList)
            {
                // The active flag is sent as its decimal text, for example "1" or "0".
                cli.Ui.CallbackMessageVoid("CommunicationActive", active.ToString());
            }
        }

        private void sendPersistenceChanged() // FDT_DtmPersistencyChanged
        {
           foreach (uiClient cli in uiClientList) {
              // The persistence state is sent as decimal text, for example "1" after a save and
              // "0" while changes are unsaved.
              cli.Ui.CallbackMessageVoid("SetPersistenceState", devData.Persistent.ToString());
           }
        }

        private void sendInstanceDataChanged()
        {
            // The instance data is serialized once and reused for every client. Frame parameters
            // and the single-device handler are updated next, and the timer is then restarted.
            string xml = devData.Serialize();
            foreach (uiClient cli in uiClientList)
            {
                cli.Ui.CallbackMessageVoid("SetInstanceData", xml);
            }
            fdtDtmParameters.SetInstanceData(devData);
            singleDeviceParameterHandler.ParameterChanged(devData);
            startTimer(); //SWDEV-2163  text unsaved changes 
        
        }

        private void sendOnlineDataChanged()
        {
            string xml = onlineData.Serialize();
            foreach (uiClient cli in uiClientList)
            {
                cli.Ui.CallbackMessageVoid("SetOnlineData", xml);
            }
        }

        private void sendSingleDeviceParameterListChanged()
        {
            // The event is raised only when the container implements
            // IDtmSingleDeviceDataAccessEvents and the frame supports FDT 1.2.1. Exceptions from
            // the container are traced and swallowed.
            IDtmSingleDeviceDataAccessEvents SDDAEvents = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
            if ((SDDAEvents != null) && (context.Fdt121Frame))
            {
                try
                {
                    SDDAEvents.OnDeviceItemListChanged(context.DtmSystemTag);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message, "sendSingleDeviceParameterListChanged");
                }
            }
        }

        private void viewParameterAsXml()
        {
            // Writes the instance variables and the online variables as XML into the DTM path, as
            // _variablesIns.xml and _variablesOnl.xml.
            GenericSerialization.SaveObjectAsXml(devData, context.DtmPath + "\\_variablesIns.xml");
            GenericSerialization.SaveObjectAsXml(onlineData, context.DtmPath + "\\_variablesOnl.xml");
        }
    }
}
