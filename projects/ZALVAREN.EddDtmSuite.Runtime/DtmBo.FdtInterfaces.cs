/*
 * Implements the FDT interfaces that a frame application calls on this DTM: setting up
 * communication, switching language, returning information and parameter XML, accepting parameter
 * changes, queuing upload and download jobs, listing channels, and answering online compare and
 * device status requests. Almost every public method first passes its interface method id and
 * context.DtmState to FdtMethodCallCheck.CheckFdtState, and returns a neutral value ("", false or
 * null) when the call is refused. Before SetCommunication hands devData to commServer, it may fill
 * the TargetAddress variable with a USB serial number or a Modbus address. Upload, download,
 * compare and status requests take a lock from fdtLock and queue a job through newCommJob. Compare
 * and GetDeviceStatus then wait in a message-pumping loop until CompareEnd or GetDeviceStatusEnd
 * store the result and clear the shared flag.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Basisobjekt aller DTMs.
    /// </summary>
    public partial class DtmBo :
        Jigfdt.Fdt100.IDtm,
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
        #region Method sections 

        #region Private Methods

        /// <summary>
        /// Check the USB connection. Load the list of USB devices via CWUnitUSB.
        /// If a device was found set the serial number to the Targetaddress.
        /// </summary>
        private void autoSelectUsbDevice()
        {
            // DeviceTypeId is parsed as an unsigned number, and USB selection runs only for ids
            // below 200000. For example, 160770 continues here and 200000 does not.
            if (uint.Parse(context.DeviceTypeId) < 200000)
            {
                uint VendorId;
                uint ProductId;
                string Label;
                // The parent's system tag is used twice: to ask for the parent's device type, and
                // to fetch the parent DTM from the topology further down.
                string SystemTag = FdtInterface.ParentDtm.GetParentDtmSystemTag(context);
                try
                {
                    // If this lookup throws, the zero and empty values set in the catch make the
                    // product check below fail, so the method returns without changing anything.
                    FdtInterface.ParentDtm.GetParentDtmDeviceTypeId(context, SystemTag, out VendorId, out ProductId, out Label);
                }
                catch(Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Error in GetParentDtmDeviceTypeId(): " + ex.Message + " in " + ex.Source);
                    VendorId = 0;
                    ProductId = 0;
                    Label = "";
                }
                // Selection continues only when the parent reports product id 0x3A980 together
                // with an empty label. Any other parent leaves TargetAddress untouched.
                if (ProductId == 0x3A980 && Label == "")
                {
                    // A TargetAddress that is already set is kept. A serial number is searched for
                    // only while it is empty.
                    string SelectedSerialNumber = devData.GetVariable("TargetAddress").ValueStr;
                    if (SelectedSerialNumber == "")
                    {
                        // The DTM obtained here is released at the end of this block, whether or
                        // not it turned out to offer the parent interface.
                        Jigfdt.Fdt100.IDtm dtm = context.SpecificFunctionContext.FdtTopology.GetDtmForSystemTag(SystemTag);
                        if (dtm != null)
                        {
                            VVOInterfaceLib.IVVOParent parent;
                            try
                            {
                                // The "as" cast gives null when the DTM does not implement the
                                // interface, and the catch also falls back to null. In both cases
                                // the release below is the only further step.
                                parent = dtm as VVOInterfaceLib.IVVOParent;
                            }
                            catch
                            {
                                parent = null;
                            }
                            if (parent != null)
                            {
                                object[] args = new object[0];
                                string GetList;
                                // The list request takes no arguments. A null result is treated as
                                // an empty list, which ends the selection without any message to
                                // the user.
                                object result = parent.VVOFunction("get_usbdevice_list", ref args);
                                if (result == null) GetList = ""; else GetList = result.ToString();
                                if (GetList != "")
                                {
                                    // An empty filter adds no predicate to the XPath below, so
                                    // every listed connect element counts as a match.
                                    string filter = "";
                                    // ZALVAREN DTMs map their device type id to a fixed USB
                                    // vendor/product filter here. Other vendors read their filter
                                    // from XML\OEM.xml below the DTM path.
                                    if (context.DtmVendor.ShortName == "ZALVAREN")     // only for ZALVAREN DTMs
                                    {
                                        // Each known ZALVAREN type maps to one product id under
                                        // vendor 6874. For example, 160391 and 161391 both give
                                        // "[@vendorId=6874 and @productId=2]".
                                        switch (uint.Parse(context.DeviceTypeId))
                                        {
                                            case 150804:
                                                filter = "[@vendorId=6874 and @productId=1]";
                                                break;
                                            case 160391:
                                            case 161391:
                                                filter = "[@vendorId=6874 and @productId=2]";
                                                break;
                                            case 160761:
                                            case 160762:
                                                filter = "[@vendorId=6874 and @productId=3]";
                                                break;
                                            case 160770:
                                                filter = "[@vendorId=6874 and @productId=4]";
                                                break;
                                            default:
                                                // An unknown ZALVAREN type asserts only in debug
                                                // builds. The filter stays empty, so every listed
                                                // device matches.
                                                System.Diagnostics.Debug.Assert(false, "Missing code for USB gateway/device DTM");
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // The OEM file is looked up relative to the DTM
                                        // installation path. If it is missing, the filter stays
                                        // empty.
                                        string filename = System.IO.Path.Combine(context.DtmPath, @"XML\OEM.xml");
                                        if (System.IO.File.Exists(filename))
                                        {
                                            FdtInterface.XML.FdtXmlDocument xmlOem = new FdtInterface.XML.FdtXmlDocument();
                                            // A failed load or a reported parse error leaves the
                                            // filter empty rather than raising an error.
                                            if (xmlOem.Load(filename))
                                            {
                                                if (xmlOem.ParseError == "")
                                                {
                                                    // DeviceTypeId is inserted without quotes. For
                                                    // example, id 123 produces
                                                    // "/oem/dtms/device/type[@deviceTypeId=123]".
                                                    FdtInterface.XML.FdtXmlElement t = xmlOem.SelectSingleElement("/oem/dtms/device/type[@deviceTypeId=" + context.DeviceTypeId + "]");
                                                    if (t != null)
                                                    {
                                                        string usbVendorId = t.GetAttribute("usbVendorId");
                                                        string usbProductId = t.GetAttribute("usbProductId");
                                                        // Both attributes must be present. If either is
                                                        // empty, the filter stays empty and all devices
                                                        // match.
                                                        if (usbVendorId != "" && usbProductId != "")
                                                        {
                                                            // For example, usbVendorId "10" and usbProductId "7"
                                                            // produce "[@vendorId=10 and @productId=7]".
                                                            filter = "[@vendorId=" + usbVendorId + " and @productId=" + usbProductId + "]";
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The list is read as a "connects" root whose "connect"
                                    // children carry vendorId, productId and snr attributes. For
                                    // device type 150804 the query becomes "connect[@vendorId=6874
                                    // and @productId=1]".
                                    FdtInterface.XML.FdtXmlDocument docList = new FdtInterface.XML.FdtXmlDocument(GetList);
                                    FdtInterface.XML.FdtXmlElementList elementList = docList.SelectSingleElement("/connects").SelectElements("connect" + filter);
                                    // The number of matching devices decides the outcome: none,
                                    // exactly one, or several.
                                    switch (elementList.List.Count)
                                    {
                                        case 0:
                                            // With no match, the user sees a message and
                                            // TargetAddress stays empty.
                                            context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("10119"));        // no known device found
                                            break;
                                        case 1:
                                            // With exactly one match, its snr attribute becomes
                                            // the TargetAddress, and the change is announced so
                                            // the new address reaches the instance data.
                                            SelectedSerialNumber = elementList.List.Item(0).Attributes.GetNamedItem("snr").Value;
                                            devData.GetVariable("TargetAddress").ValueStr = SelectedSerialNumber;
                                            sendInstanceDataChanged();
                                            break;
                                        default:
                                            // With several matches, no choice is made here. The
                                            // frame is asked to open the parent DTM's user
                                            // interface for function id 8, a message is shown, and
                                            // TargetAddress stays empty.
                                            Jigfdt.Fdt100.IFdtActiveX acx = (Jigfdt.Fdt100.IFdtActiveX)context.SpecificFunctionContext.FdtContainer;
                                            // The request XML carries only the function id inside
                                            // an FDTFunctionCall element.
                                            string contextXml = "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" xmlns:ops=\"x-schema:FDTOperationPhaseSchema.xml\">    <FDTFunctionCall func:functionId=\"" + 8.ToString() + "\"/></FDT>";
                                            acx.OpenActiveXControlRequest(SystemTag, contextXml);
                                            context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("dev1_sId_410"));
                                            break;
                                    }
                                }
                            }
                            // Pairs with GetDtmForSystemTag above. It runs after every path inside
                            // the non-null block.
                            context.SpecificFunctionContext.FdtTopology.ReleaseDtmForSystemTag(SystemTag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to device type 160770 with an empty TargetAddress. It copies ModbusAddress
        /// into TargetAddress unless the parent reports the same product id and empty label that
        /// autoSelectUsbDevice handles, in which case the address is left for the USB selection.
        /// </summary>
        private void selectModbusAddress()
        {
            if (context.DeviceTypeId == "160770" && devData.GetVariable("TargetAddress").ValueStr == "")
            {
                uint VendorId;
                uint ProductId;
                string Label;
                string SystemTag = FdtInterface.ParentDtm.GetParentDtmSystemTag(context);
                try
                {
                    // As in autoSelectUsbDevice, a failed lookup falls back to zero values, which
                    // leads to the copy in the else branch.
                    FdtInterface.ParentDtm.GetParentDtmDeviceTypeId(context, SystemTag, out VendorId, out ProductId, out Label);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Error in GetParentDtmDeviceTypeId(): " + ex.Message + " in " + ex.Source);
                    VendorId = 0;
                    ProductId = 0;
                    Label = "";
                }
                // The empty branch deliberately does nothing, so a USB parent never receives the
                // Modbus address.
                if (ProductId == 0x3A980 && Label == "")
                {
                }
                else
                    devData.GetVariable("TargetAddress").ValueStr = devData.GetVariable("ModbusAddress").ValueStr;
            }
        }
        #endregion
        #region IDtm Implementierung

        /// <summary>
        /// Connects the DTM through one of three paths: a Bluetooth channel when
        /// communicationDtmChannel is set, the passed communication object through commServer, or
        /// no communication object at all. Each successful path sets the same state fields and
        /// sends the same three notifications.
        /// </summary>
        public bool SetCommunication(Jigfdt.Fdt100.IFdtCommunication communication)
        {
            System.Diagnostics.Debug.WriteLine("+DtmBo IDtm::SetCommunication");
            // A refused state returns false before any state or address is changed.
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtm.SetCommunication, context.DtmState)) return false;

            // A Bluetooth channel takes over the connection. The passed communication object is
            // ignored, and the DTM is marked online only when the channel succeeds. Only this path
            // starts the timer.
            if (communicationDtmChannel != null)       //Special Handling for Bluetooth communication
            {
                bool channelSet = communicationDtmChannel.SetCommunication();
                if (!channelSet)
                {
                    System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::SetCommunication FALSE");
                    return false;
                }

                // State and connection fields are updated before the notifications go out, in the
                // same order as the other two paths.
                context.DtmState = FdtInterface.FdtTypes.FdtStates.communication_set;
                context.ConnectionState = DtmContext.ConnectionStates.Online;
                context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.none;
                sendGeneralMessage("ConnectionStateChanged", "");
                sendContextChanged();
                functions.SendOnFunctionsChanged();
                System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::SetCommunication TRUE");
                startTimer();
                return channelSet;
            }

            if (communication != null)
            {
                // Resets the release handshake to its waiting state before a new connection is
                // attempted.
                releaseCommState = PrepareToReleaseCommunicationStates.waitingForRequest;
                // Address selection runs before SetAddress, so a serial number or Modbus address
                // chosen here is part of the devData passed to commServer.
                autoSelectUsbDevice();
                // selectModbusAddress repeats this device type check itself, so calling it for
                // other types would do nothing.
                if (context.DeviceTypeId == "160770")
                {
                    selectModbusAddress();
                }
                commServer.SetAddress(devData);
                // If commServer refuses the connection, no state is changed and false is returned.
                if (commServer.SetCommunication(communication))
                {
                    context.DtmState = FdtInterface.FdtTypes.FdtStates.communication_set;
                    context.ConnectionState = DtmContext.ConnectionStates.Online;
                    context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.none;
                    sendGeneralMessage("ConnectionStateChanged", "");
                    sendContextChanged();
                    functions.SendOnFunctionsChanged();
                    System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::SetCommunication TRUE");
                    return true;
                }
                System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::SetCommunication FALSE");
                return false;
            }
            {
                // With a null communication object, the DTM is still reported online and true is
                // returned, without commServer being involved.
                context.DtmState = FdtInterface.FdtTypes.FdtStates.communication_set;
                context.ConnectionState = DtmContext.ConnectionStates.Online;
                context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.none;
                sendGeneralMessage("ConnectionStateChanged", "");
                sendContextChanged();
                functions.SendOnFunctionsChanged();
                System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::SetCommunication \"TRUE\" (communication == null) ");
                return true;
            }
        }

        /// <summary>
        /// Reduces the requested id to its base language and accepts it only if the base id is in
        /// the semicolon-separated SupportedLanguages list. On success, the new language is pushed
        /// to the context, the parameter handlers, commServer, the function list and the audit
        /// trail.
        /// </summary>
        public bool SetLanguage(int languageId)
        {
            bool languageSupported = true;
            System.Diagnostics.Debug.WriteLine("SetLanguage()=" + languageId.ToString(), "DTM BO");

            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtm.SetLanguage, context.DtmState)) return false;
            // A base id of 0 replaces both ids with 0x409, so an unknown language falls back to
            // that id.
            int LangId = dictionary.BaseLanguageId(languageId);
            if (LangId == 0)
            {
                LangId = 0x409; languageId = 0x409;
            }

            // Appending ";" to the list lets the last entry match too. For example, "1031;1033"
            // becomes "1031;1033;", and LangId 1033 is found by searching for "1033;".
            if ((deviceInfos.SupportedLanguages + ";").IndexOf(LangId.ToString() + ";") >= 0)
            {
                // The requested id, not the base id, is stored and applied, so a regional variant
                // passed in is kept.
                context.LanguageId = languageId.ToString();
                // Remembers the chosen language per vendor short name.
                EnvironmentSpecificContext.WriteLastLanguageId(context.LanguageId, context.DtmVendor.ShortName);
                dictionary.ChangeLanguage(languageId);
                sendContextChanged();

                // Each handler may be null, so only the existing ones are switched.
                if (fdtDtmParameters != null)
                    fdtDtmParameters.ChangeLanguage(dictionary);

                if (singleDeviceParameterHandler != null)
                    singleDeviceParameterHandler.ChangeLanguage(dictionary);

                if (commServer != null)
                    commServer.SetLanguage(dictionary.CurrentLanguage.ToString());

                functions.SendOnFunctionsChanged();

                auditTrailManager.Dictionary = dictionary;
            }
            else languageSupported = false;

            // False means the language was not in the list, and nothing was changed.
            return languageSupported;
        }

        /// <summary>
        /// Builds the device type information XML from deviceInfos, checks it against the
        /// information schema, and then fills in texts for each device type. It returns "" when the
        /// state check or the schema check fails.
        /// </summary>
        public string GetInformation()
        {
            bool ok;
            ok = FdtMethodCallCheck.CheckFdtState((int)eIDtmInformation.GetInformation, context.DtmState);
            if (!ok) return "";

            string xml = DeviceDescription.VvoDeviceTypeInfoFunctions.GetXmlStructure(
                deviceInfos, context.DtmPath, context.DtmVersion, context.DtmDate, context.Fdt121Frame, context.DtmProgId);
            FdtInterface.XML.FdtXmlDocument doc = new FdtInterface.XML.FdtXmlDocument(xml);

            ok = XmlSchemaCheck.CheckXmlInformationSchema(doc);
            if (!ok) return "";

            // On a parse error, the error is reported and the uncompleted document is still
            // returned.
            if (doc.ParseError != "") context.OnError(doc.ParseError);
            else
                CompleteInformationXmlDocument(deviceInfos, doc, dictionary, context.DtmPath, context.SpecificFunctionContext.StartOptions.UseDtmInfoTypeDescriptorText);

            return doc.Document.OuterXml;
        }

        /// <summary>
        /// For every DtmDeviceType node, it reads the name attribute of its VersionInformation
        /// child, finds the device info with that name, and lets CompleteXmlDocument add texts to
        /// that node.
        /// </summary>
        public void CompleteInformationXmlDocument(DeviceDescription.VvoDeviceTypeInfos deviceInfos, FdtInterface.XML.FdtXmlDocument deviceTypeList, Text.TextProvider text, string dtmPath, bool useDtmInfoTypeDescriptorText)
        {

            // Any exception, such as a node without VersionInformation, ends the loop. Nodes
            // completed before it keep their additions, and the caller is not told.
            try
            {
                foreach (System.Xml.XmlNode node in deviceTypeList.Document.SelectNodes("x:FDT/x:DtmInfo/x:DtmDeviceTypes/fdt:DtmDeviceType", deviceTypeList.NamespaceManager))
                {
                    System.Xml.XmlElement deviceType = (System.Xml.XmlElement)node;
                    System.Xml.XmlElement versionInformation = (System.Xml.XmlElement)deviceType.SelectSingleNode("fdt:VersionInformation", deviceTypeList.NamespaceManager);
                    DeviceDescription.VvoDeviceTypeInfo devInfo = deviceInfos.Items.GetItemByName(versionInformation.Attributes.GetNamedItem("name").Value);
                    DeviceDescription.VvoDeviceTypeInfoFunctions.CompleteXmlDocument(devInfo, deviceType, deviceTypeList.NamespaceManager, text, dtmPath, useDtmInfoTypeDescriptorText);
                }
            }
            catch (Exception ex)
            {
                string ErrorText = ex.Message;
            }
        }

        /// <summary>
        /// Only the state check is done. The child's change has no further effect here.
        /// </summary>
        public void OnChildParameterChanged(string systemTag)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtEvents.OnChildParameterChanged, context.DtmState)) return;
        }

        public void OnLockDataSet(string systemTag, string userName)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtEvents.OnLockDataSet, context.DtmState)) return;
            // The lock notice is forwarded to fdtLock, which keeps the lock bookkeeping.
            fdtLock.OnLockDataSet(systemTag, userName);
        }

        /// <summary>
        /// Treats the parameter string as serialized instance variables. The data replaces devData
        /// only if its SubDeviceType equals this DTM's DeviceTypeId, and systemTag is used only for
        /// logging.
        /// </summary>
        public void OnParameterChanged(string systemTag, string parameter)
        {
            System.Diagnostics.Debug.WriteLine("DtmBo IDtm::OnParameterChanged " + systemTag);
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtEvents.OnParameterChanged, context.DtmState)) return;
            Variables.InstanceVariables devDataTest = null;
            try
            {
                // A string that cannot be deserialized is ignored without any error message.
                devDataTest = Variables.InstanceVariables.DeSerialize(parameter);
            }
            catch
            {
                return;
            }

            if (devDataTest == null) return;

            // Data for another device type is dropped. For matching data, devData is replaced and
            // the change is announced.
            if (devDataTest.GetVariable("SubDeviceType").ValueStr == context.DeviceTypeId)
            {
                System.Diagnostics.Debug.WriteLine("DtmBo IDtm::OnParameterChanged -> new Data");
                devData = devDataTest;
                sendInstanceDataChanged();
            }
        }

        /// <summary>
        /// Unlocking is accepted only for this DTM's own system tag. A release that fdtLock rejects
        /// is reported as an error message and returns false.
        /// </summary>
        public bool OnUnlockDataSet(string systemTag, string userName)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtEvents.OnUnlockDataSet, context.DtmState)) return false;

            if (systemTag != context.DtmSystemTag)
            {
                try
                {
                    System.Diagnostics.Debug.WriteLine(
                        string.Format("OnUnlockDataSet returns false: other system tag as DTM [{0} | {1}]",
                        systemTag,
                        context.DtmSystemTag
                        ), "DtmBo");
                }
                catch
                {
                }
                return false;
            }

            bool unlocked = fdtLock.OnUnLockData();

            if (!unlocked) context.SpecificFunctionContext.DtmEvents.OnErrorMessage(systemTag, "OnUnlockDataSet");

            return unlocked;
        }

        public string GetParameters(string parameterPath)
        {
            // Hier kein Check der aktuellen und/oder aller darunter liegender Startmaske(n),
            // da dieser Aufruf aus der Vorbereitungsmaske kommen kann, dem Applikationsfenster
            // also kann und soll.
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtmParameter.GetParameters, context.DtmState)) return "";

            // The parameter XML from fdtDtmParameters is then completed with texts for this DTM's
            // device type.
            string xml = fdtDtmParameters.GetParameters();
            // If completing fails, for example because no DtmDeviceType element is found, the
            // uncompleted XML is returned.
            try
            {
                FdtInterface.XML.FdtXmlDocument doc = new FdtInterface.XML.FdtXmlDocument(xml);
                FdtInterface.XML.FdtXmlElement element = doc.SelectSingleElement("x:FDT/fdt:DtmDeviceType");

                DeviceDescription.VvoDeviceTypeInfoFunctions.CompleteXmlDocument(
                    thisDeviceInfo, element.Element,
                    doc.NamespaceManager, dictionary,
                    context.DtmPath, context.SpecificFunctionContext.StartOptions.UseDtmInfoTypeDescriptorText);

                xml = doc.Document.OuterXml;
            }
            catch
            {
            }
            return xml;
        }

        /// <summary>
        /// Checks run in order: state, parameter schema, then Observer user. Only after all three
        /// pass are the parameters applied.
        /// </summary>
        public bool SetParameters(string parameterPath, string FdtXmlDocument)
        {
            bool ok = FdtMethodCallCheck.CheckFdtState((int)eIDtmParameter.SetParameters, context.DtmState);
            if (!ok) return false;

            ok = XmlSchemaCheck.CheckXmlParameterSchema(FdtXmlDocument);
            if (!ok)
            {
                System.Diagnostics.Debug.WriteLine("SetParameters: falsches XML Schema");
                return false;
            }

            if (context.FdtUser == FdtInterface.FdtTypes.FdtUsers.Observer)
            {
                System.Diagnostics.Debug.WriteLine("SetParameters: Observer darf keine Parameter ändern");
                return false;
            }

            string message = "";
            bool commUpdated = false;
            // The handler reports problems in message and sets commUpdated when
            // communication-related values changed.
            fdtDtmParameters.SetParameters(FdtXmlDocument, ref message, ref commUpdated);

            // A non-empty message is forwarded as an error event and turns the result into false.
            if (message != "")
            {
                try
                {
                    context.SpecificFunctionContext.DtmEvents.OnErrorMessage(context.DtmSystemTag, message);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnErrorMessage Error:" + ex.Message);
                }
                return false;
            }

            // When communication settings changed, commServer receives the new address from
            // devData and reconnects.
            if (commUpdated)
            {
                commServer.SetAddress(devData);
                commServer.Reconnect();
            }
            return true;
        }

        /// <summary>
        /// Queues an FDT download job after checks for state, a download lock and a non-Observer
        /// user. Each failed check reports an error and returns false.
        /// </summary>
        public bool DownloadRequest(string invokeId, string parameterPath)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtmOnlineParameter.DownloadRequest, context.DtmState))
            {
                context.OnError("False State for Download");
                return false;
            }

            if (!fdtLock.GetLock(FdtLock.LockSrc.lockedByDownload))
            {
                context.OnError(dictionary.Text("104"));    // access is incomplete, download impossible
                return false;
            }

            if (context.FdtUser == FdtInterface.FdtTypes.FdtUsers.Observer)
            {
                context.OnError("Download is forbidden for Observer");
                return false;
            }

            // Only UI clients opened as main or modal applications are asked whether they hold
            // unsaved changes.
            foreach (FdtInterface.uiClient one in uiClientList)
            {
                if (one.AppId == ((int)FdtInterface.FdtCAMtypes.FdtCAMtype.main).ToString()
                    || one.AppId == ((int)FdtInterface.FdtCAMtypes.FdtCAMtype.modal).ToString()
                )
                {
                    // In the configured state, an answer of "1" to GuiDataModified stops the
                    // download. The user is informed, and the download is reported to the frame as
                    // finished without success.
                    if (context.DtmState == FdtInterface.FdtTypes.FdtStates.configured && 1.ToString() == (one.Ui.CallbackMessageString("GuiDataModified", "")))
                    {
                        context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("dev2_sId_152", context.SystemGuiLabel), System.Windows.Forms.MessageBoxButtons.OK);       // data not transmitted
                        try
                        {
                            context.SpecificFunctionContext.DtmEvents.OnDownloadFinished(invokeId, false);
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnDownloadFinished Error:" + ex.Message);
                        }
                        // True is returned here even though no job was queued. The frame learns of
                        // the failure only through OnDownloadFinished.
                        return true;
                    }
                }
            }

            JobRequestData request = new JobRequestData();
            request.FdtInvokeId = invokeId;
            request.JobType = CommJob.JobTypes.downloadFdt;

            // newCommJob returning false is treated as the communication being busy.
            if (newCommJob(request)) return true;

            context.OnError(dictionary.Text("8031"));       // communication currently occupied
            return false;
        }

        /// <summary>
        /// Same flow as DownloadRequest with an upload lock and an upload job, but without the
        /// Observer check and without asking open UIs about unsaved changes.
        /// </summary>
        public bool UploadRequest(string invokeId, string parameterPath)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtmOnlineParameter.UploadRequest, context.DtmState))
            {
                context.OnError("False State for Upload");
                return false;
            }

            if (!fdtLock.GetLock(FdtLock.LockSrc.lockedByUpload))
            {
                context.OnError(dictionary.Text("104"));    // access is incomplete
                return false;
            }
            JobRequestData request = new JobRequestData();
            request.FdtInvokeId = invokeId;
            request.JobType = CommJob.JobTypes.uploadFdt;

            if (newCommJob(request)) return true;

            context.OnError(dictionary.Text("8031"));       // communication currently occupied
            return false;
        }

        public bool CancelAction(string invokeId)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtmOnlineParameter.CancelAction, context.DtmState)) return false;

            // Aborting is delegated to the job list by invoke id. Without a job list, false is
            // returned.
            if (jobs != null) return jobs.FdtAbort(invokeId);

            return false;
        }

        /// <summary>
        /// Returns the class id of the function named in the function call XML, or "" on a refused
        /// state, a schema failure or a function id of 0 or below.
        /// </summary>
        public string GetActiveXGuid(string functionCall)
        {
            bool ok = FdtMethodCallCheck.CheckFdtState((int)eIDtmActiveXInformation.GetActiveXGuid, context.DtmState);
            if (!ok) return "";

            ok = XmlSchemaCheck.CheckXmlFunctionCallSchema(functionCall);
            if (!ok)
            {
                System.Diagnostics.Debug.WriteLine("GetActiveXGuid: falsches XML Schema");
                return "";
            }

            int functionId = functions.GetFunctionIdFromXML(functionCall);
            if (functionId > 0)
            {
                FdtInterface.DtmFunction Function = functions.GetFunctionForId(functionId);
                return Function.ClassId;
            }
            return "";
        }

        /// <summary>
        /// Same checks as GetActiveXGuid, but returns the function's ProgId.
        /// </summary>
        public string GetActiveXProgId(string functionCall)
        {
            bool ok = FdtMethodCallCheck.CheckFdtState((int)eIDtmActiveXInformation.GetActiveXProgId, context.DtmState);
            if (!ok) return "";

            ok = XmlSchemaCheck.CheckXmlFunctionCallSchema(functionCall);
            if (!ok)
            {
                System.Diagnostics.Debug.WriteLine("GetActiveXProgId: falsches XML Schema");
                return "";
            }

            int functionId = functions.GetFunctionIdFromXML(functionCall);
            if (functionId > 0)
            {
                FdtInterface.DtmFunction Function = functions.GetFunctionForId(functionId);
                return Function.ProgId;
            }
            return "";
        }

        /// <summary>
        /// Builds the channel collection for the frame in two passes over channels, so
        /// communication channels are added before all others. Each entry is keyed by its
        /// ChannelId.
        /// </summary>
        public Jigfdt.Fdt100.IFdtChannelCollection GetChannels()
        {
            System.Diagnostics.Debug.Write("+DtmBo ->IDtmChannel.GetChannels");
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtmChannel.GetChannels, context.DtmState)) return null;

            FDTFUNCTIONSLib.ChannelDictionaryForFdtClass dict = new FDTFUNCTIONSLib.ChannelDictionaryForFdtClass();

            try
            {
                // communication channels are added to the channel dictionary first
                object key;
                foreach (FdtChannel objItem in channels)
                {
                    key = objItem.ChannelId;
                    System.Diagnostics.Debug.Write("DtmBo ->IDtmChannel.GetChannels id=" + key.ToString());
                    // Communication channels add their inner channel object, while the second pass
                    // adds vbChannel for the remaining items. This way each item is added exactly
                    // once.
                    if (objItem is FdtCommunicationChannel)
                        dict.Add((objItem as FdtCommunicationChannel).channel, ref key);
                }
                // and at the end we add all the other ones which could be the same programm id but can be distingfished by channel id
                foreach (FdtChannel objItem in channels)
                {
                    key = objItem.ChannelId;
                    System.Diagnostics.Debug.Write("DtmBo ->IDtmChannel.GetChannels id=" + key.ToString());
                    if (!(objItem is FdtCommunicationChannel)) //avoid duplicated items in dictionary
                        dict.Add((Jigfdt.Fdt100.IFdtChannel)objItem.vbChannel, ref key);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Write("-DtmBo ->IDtmChannel.GetChannels error=" + ex.Message);
                return null;
            }
            System.Diagnostics.Debug.Write("-DtmBo ->IDtmChannel.GetChannels Count=" + channels.Count.ToString());
            return dict;
        }

        /// <summary>
        /// These persistence methods do nothing, so no DTM state is read or written through the
        /// property bag.
        /// </summary>
        public void InitNew() { }

        public void Load(Jigfdt.COMInterop.UCOMIPropertyBag pPropBag, Jigfdt.COMInterop.UCOMIErrorLog pErrorLog) { }

        public void Save(Jigfdt.COMInterop.UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties) { }

        /// <summary>
        /// Reports a fixed size of 100000 bytes, or 0 when the state check refuses the call.
        /// </summary>
        public void GetSizeMax(out long pcbSize)
        {
            // Only when access is forbidden according to FDT 1.2.1 specification
            if (!FdtMethodCallCheck.CheckFdtState((int)eIPersist.GetSizeMax, context.DtmState)) pcbSize = 0;
            else pcbSize = 100000; // 100 KB
        }

        /// <summary>
        /// Always returns 0, whatever has changed.
        /// </summary>
        public int IsDirty() { return 0; }

        /// <summary>
        /// The stream-based Load and Save do nothing either.
        /// </summary>
        public void Load(System.Runtime.InteropServices.UCOMIStream pStm) { }

        public void Save(System.Runtime.InteropServices.UCOMIStream pStm, bool fClearDirty) { }

        #endregion

        /// <summary>
        /// Runs method Compare
        /// </summary>
        /// <returns></returns>
        string Jigfdt.Fdt100.IDtmOnlineDiagnosis.Compare()
        {
            // Queues an equalCheck job with invoke id "Compare" and waits for CompareEnd to report
            // the result. The result is then translated into compare XML: 1 gives equal, -1 gives
            // noConnection, and any other value gives notEqual.
            System.Diagnostics.Debug.WriteLine("IDtmOnlineDiagnosis.Compare");
            string XmlString = "<FDT xmlns=\"x-schema:DTMOnlineCompareSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";

            // Although the header string is already built, a refused state or an unavailable
            // upload lock returns "" instead of XML.
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtmOnlineDiagnosis.Compare, context.DtmState)) return "";
            if (!fdtLock.GetLock(FdtLock.LockSrc.lockedByUpload)) return "";

            System.Diagnostics.Debug.WriteLine("Start Compare");
            // The flag is set before the job is queued, so a quick CompareEnd cannot be
            // overwritten by this assignment.
            bCompareRuns = true;
            JobRequestData request = new JobRequestData();
            request.FdtInvokeId = "Compare";
            request.JobType = CommJob.JobTypes.equalCheck;

            if (newCommJob(request))
            {
                DateTime CompareTimeout = DateTime.Now.AddMinutes(5.0);
                bool jobRunning = false;
                CommJob currJob = null;
                // wait until current Job is running

                foreach (CommJob one in jobs.Items)
                {
                    if (one.FdtInvokeId == request.FdtInvokeId) currJob = one;
                }
                // The loop sleeps 10 ms and pumps window messages on each pass. Until the job
                // reaches inWork, a five-minute deadline can end the wait with result -1. Once the
                // job is running, only CompareEnd ends the loop.
                while (bCompareRuns == true)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                    if (!jobRunning)
                    {
                        if (DateTime.Now >= CompareTimeout)
                        {
                            bCompareRuns = false;
                            iCompareResult = -1;
                            System.Diagnostics.Debug.WriteLine("Compare Timeout");
                        }
                        if (currJob.JobState == CommJob.JobStates.inWork)
                        {
                            jobRunning = true;
                            System.Diagnostics.Debug.WriteLine("Compare Job runns");
                        }
                    }
                }
                System.Diagnostics.Debug.WriteLine("End Compare with " + (iCompareResult == 1).ToString() + " result");
                if (iCompareResult == 1)
                    XmlString += "\t<CompareResult statusFlag=\"equal\"/>\n";
                else if (iCompareResult == -1)
                    XmlString += "\t<fdt:CommunicationError communicationError=\"noConnection\" tag=\"\"/>\n";
                else
                {
                    XmlString += "\t<CompareResult statusFlag=\"notEqual\">\n";       // IS and DD have attributes with different values
                    XmlString += "\t</CompareResult>\n";
                }
            }
            else
            {
                // If the job cannot be queued, the result is reported as noConnection without
                // waiting.
                XmlString += "\t<fdt:CommunicationError communicationError=\"noConnection\" tag=\"\"/>\n";
                System.Diagnostics.Debug.WriteLine("Compare: CommJob failed");
            }


            XmlString += "</FDT>";
            return XmlString;
        }

        /// <summary>
        /// Ignores any invoke id other than "Compare". The result is stored before the flag is
        /// cleared, so the waiting loop in Compare reads the new value.
        /// </summary>
        private void CompareEnd(string invokeId, int iResult)
        {
            if (invokeId == "Compare")
            {
                iCompareResult = iResult;
                bCompareRuns = false;
            }
        }

        /// <summary>
        /// Queues a getDeviceStatus job and waits, without a deadline, until GetDeviceStatusEnd
        /// clears bDevStatusRuns. The returned integer is then turned into a DtmDeviceStatus
        /// element.
        /// </summary>
        public string GetDeviceStatus()
        {
            string XmlString = "<FDT xmlns=\"x-schema:DTMDeviceStatusSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";

            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtmOnlineDiagnosis.GetDeviceStatus, context.DtmState))
            {
                System.Diagnostics.Debug.WriteLine("GetDeviceData: false state");
                return "";
            }

            // Status reading uses the upload lock. If the lock is unavailable, "" is returned and
            // no job is queued.
            if (!fdtLock.GetLock(FdtLock.LockSrc.lockedByUpload))
            {
                System.Diagnostics.Debug.WriteLine("GetDeviceData: Communication is locked");
                return "";
            }

            bDevStatusRuns = true;
            JobRequestData request = new JobRequestData();
            request.FdtInvokeId = "GetDeviceStatus";
            request.JobType = CommJob.JobTypes.getDeviceStatus;
            if (newCommJob(request))
            {
                while (bDevStatusRuns == true)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                }
                System.Diagnostics.Debug.WriteLine("End GetDeviceData");
                // Result 0 means ok. -1 gives a "Communication Error" entry with index 0. Any
                // other value n gives an entry with index n; for example, 5 gives index="5"
                // name="Error Nr. 5".
                if (iDevStatusResult == 0)
                    XmlString += "\t<DtmDeviceStatus fdt:statusFlag=\"ok\">\n";
                else if (iDevStatusResult == -1)
                {
                    XmlString += "\t<DtmDeviceStatus fdt:statusFlag=\"error\">\n";
                    XmlString += "\t\t<fdt:StatusInformation>\n";
                    XmlString += "\t\t\t<fdt:EnumeratorEntry index=\"0\" name=\"Communication Error\"/>\n";
                    XmlString += "\t\t</fdt:StatusInformation>\n";
                }
                else
                {
                    XmlString += "\t<DtmDeviceStatus fdt:statusFlag=\"error\">\n";
                    XmlString += "\t\t<fdt:StatusInformation>\n";
                    XmlString += "\t\t\t<fdt:EnumeratorEntry index=\"" + iDevStatusResult + "\" name=\"Error Nr. " + iDevStatusResult + "\"/>\n";
                    XmlString += "\t\t</fdt:StatusInformation>\n";
                }
            }
            else
            {
                // A job that cannot be queued is reported with index -1 and a communication error
                // descriptor.
                XmlString += "\t<DtmDeviceStatus fdt:statusFlag=\"error\">\n";
                XmlString += "\t\t<fdt:StatusInformation>\n";
                XmlString += "\t\t\t<fdt:EnumeratorEntry index=\"-1\" name=\"Communication\" descriptor=\"Communication error\"/>\n";
                XmlString += "\t\t</fdt:StatusInformation>\n";
                System.Diagnostics.Debug.WriteLine("GetDeviceData: CommJob failed");
            }

            // The closing tags are appended on every path that reaches this point, so each opened
            // DtmDeviceStatus element is closed.
            XmlString += "\t</DtmDeviceStatus>\n";
            XmlString += "</FDT>\n";
            return XmlString;
        }

        /// <summary>
        /// Ignores any invoke id other than "GetDeviceStatus". The result is stored before the flag
        /// is cleared, which ends the wait in GetDeviceStatus.
        /// </summary>
        private void GetDeviceStatusEnd(string invokeId, int iResult)
        {
            if (invokeId == "GetDeviceStatus")
            {
                iDevStatusResult = iResult;
                bDevStatusRuns = false;
            }
        }
        #endregion Methoden-Region
    }
}
