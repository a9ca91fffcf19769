/*
 * Bridges the DTM's communication channels to a NetCommWrapper server and answers the frame's
 * channel, sub-topology, scan and communication calls. CreateCommunicationChannels builds one
 * FdtCommunicationChannel per configured channel and routes its events to the handlers here,
 * tagged with the channel id. Scans are initialised on each channel either at creation, when the
 * server is already set, or later by SetCommServer. Connect, disconnect, transaction and abort
 * requests are forwarded to the server after an FDT state check, while parameter, protocol and
 * child-address requests are answered as FDT XML built from typeInfo and deviceData. Scan requests
 * resolve a bus category and an address range and then start a ScanRequest; activeScanRequest
 * allows only one at a time and is cleared when it finishes or on Release.
 */
using System;
using System.Collections;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using Jigfdt.Fdt100;
using VvoCommWrapper;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class ChannelHandlerCommunication : ChannelHandler
    {
        /// <summary>
        /// Server that carries out connect, transaction, abort and scan work; it stays null until
        /// SetCommServer runs, and the forwarding handlers dereference it without a check.
        /// </summary>
        private NetCommWrapper commServer;
        /// <summary>
        /// Collection passed to CreateCommunicationChannels and shared with the caller; it may also
        /// hold FdtChannel types other than FdtCommunicationChannel, which is why every loop over
        /// it tests the type.
        /// </summary>
        protected ChannelCollection channels;
        /// <summary>
        /// The one scan in progress: while it is non-null startScanRequest refuses new scans.
        /// activeScanRequest_OnFinished and Release set it back to null.
        /// </summary>
        protected ScanRequest activeScanRequest;

        /// <summary>
        /// Raised by the sub-topology handlers with the channel id and an operation name such as
        /// "OnAddChild"; the ref bool lets a subscriber veto the validate operations.
        /// </summary>
        public event DtmBo.TopologyEventDelegate OnTopology;
        /// <summary>
        /// Raised with "OnScanFinished" and an empty string when the active scan request reports
        /// completion.
        /// </summary>
        public event DtmBo.ScanEventDelegate OnScanEvent;

        public ChannelHandlerCommunication(DeviceDescription.VvoDeviceTypeInfo typeInfo, DtmContext context, InstanceVariables devData, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary) : base(typeInfo, context, devData, dictionary)
        {
            commServer = null;
            activeScanRequest = null;
        }

        /// <summary>
        /// Requires channels to be set by CreateCommunicationChannels first, because the loop
        /// dereferences it. Every communication channel that already exists gets InitScan; channels
        /// created afterwards are initialised inside CreateCommunicationChannels.
        /// </summary>
        public void SetCommServer(NetCommWrapper commServer)
        {
            this.commServer = commServer;
            VvoCommWrapper.CommChannelClass channelObj = null;
            foreach (FdtChannel channel in channels)
            {
                if (channel is FdtCommunicationChannel)
                {
                    channelObj = ((FdtCommunicationChannel)channel).channel;
                    commServer.InitScan(channelObj);
                }
            }
        }

        /// <summary>
        /// Creates one communication channel per configured channel, in configuration order, and
        /// adds it to the DTM's channels.
        /// </summary>
        public void CreateCommunicationChannels(ChannelCollection channels, VVO.EddDtmSuite.Runtime.IDtmBo boCallback)
        {
            this.channels = channels;
            for (int i = 0; i < typeInfo.CommChannels.Length; i++)
            {
                FdtCommunicationChannel c = new FdtCommunicationChannel(typeInfo.CommChannels[i].ChannelReference, context.DtmSystemTag, i, boCallback);
                // The frame gets c.channel (GetChannels) and calls the channel and scan interfaces on it.
                c.channel.OnGetChannelParameters += delegate(string parameterPath, string protocolId, ref string xml) { channel_OnGetChannelParameters(c.ChannelId, parameterPath, protocolId, ref xml); };
                // The CommChannelClass events carry no channel id, so these delegates, like the
                // one above them, prepend c.ChannelId. Because c is declared inside the loop body,
                // each iteration's delegates capture their own channel rather than the last one.
                c.channel.OnSetChannelParameters += delegate(string parameterPath, string protocolId, string xml, ref bool success) { channel_OnSetChannelParameters(c.ChannelId, parameterPath, protocolId, xml, ref success); };
                c.channel.OnScanRequest += delegate(string invokeId, string request, ref bool success) { channel_OnScanRequest(c.ChannelId, invokeId, request, ref success); };
                c.channel.OnScanCancel += delegate(string invokeId, ref bool success) { channel_OnScanCancel(c.ChannelId, invokeId, ref success); };
                // These FdtCommunicationChannel events already supply the id, so the handlers are
                // attached directly.
                c.OnAbort += channel_OnAbort;
                c.OnConnectRequest += channel_OnConnectRequest;
                c.OnDisconnectRequest += channel_OnDisconnectRequest;
                c.OnTransactionRequest += channel_OnTransactionRequest;
                c.OnGetSupportedProtocols += channel_OnGetSupportedProtocols;
                // Covers the case where the server was set before the channels existed; otherwise
                // SetCommServer performs the InitScan later.
                if (commServer != null)
                    commServer.InitScan(c.channel);
                channels.Add(c);
            }
        }

        /// <summary>
        /// Ends a running scan and releases the communication channels.
        /// </summary>
        public void Release()
        {
            // Cleared before the null check, so a later startScanRequest is not blocked even when
            // no channels were ever created.
            activeScanRequest = null;
            if (channels == null)
                return;
            foreach (FdtChannel channel in channels)
            {
                if (channel is FdtCommunicationChannel)
                {
                    ((FdtCommunicationChannel)channel).channel = null;
                    // The wrapped CommChannelClass reference is detached before Release is called
                    // on the channel.
                    channel.Release();
                }
            }
            // Removal happens after the loop because changing the collection while enumerating it
            // would break the foreach; channels of other types stay in place.
            channels.RemoveAll(c => c is FdtCommunicationChannel);
        }

        /// <summary>
        /// Communication channels are built by CreateCommunicationChannels, so this override adds
        /// nothing.
        /// </summary>
        public override void CreateFdtChannels(ChannelCollection channels, VVO.EddDtmSuite.Runtime.IDtmBo boCallback)
        {
        }

        /// <summary>
        /// Writes one ChannelReference per configured channel in configuration order; for example,
        /// a reference "HART" yields &lt;fdt:ChannelReference idref="HART"/&gt;. The value is
        /// inserted as is, without XML escaping.
        /// </summary>
        public override void AddChannelRefXmlTemplate(SXmlElement el)
        {
            for (int i = 0; i < typeInfo.CommChannels.Length; i++)
                el.AddElement("<fdt:ChannelReference idref=\"" + typeInfo.CommChannels[i].ChannelReference + "\"/>");
        }

        /// <summary>
        /// An empty template means this handler contributes no internal topology.
        /// </summary>
        public override string GetInternalTopologyXmlTemplate()
        {
            return "";
        }

        // IFdtChannel
        protected void channel_OnGetChannelPath(String id, ref String chnlPath)
        {
            // Every FDT handler here first checks its interface method against context.DtmState;
            // on failure the ref output keeps whatever value the caller passed in. For example,
            // system tag "DTM1" and id "HART" give "DTM1/HART".
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtChannel.GetChannelPath, context.DtmState)) return;
            chnlPath = context.DtmSystemTag + "/" + id;
        }

        protected void channel_OnGetChannelParameters(String id, String parameterPath, String protocolId, ref String xml)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtChannel.GetChannelParameters, context.DtmState))
                return;

            // Declares the default namespace for the basic channel parameter schema and binds the
            // fdt prefix used by the attributes below.
            string strHeader = "<FDT xmlns=\"x-schema:FDTBasicChannelParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";

            SXmlElement xmlDtmInfo = new SXmlElement("FDTChannelType");

            //Select the bus category according to the dtm type 
            for(int i = 0; i < typeInfo.CommChannels.Length; i++)
            {
                // Takes the first supported protocol of the channel whose reference equals id. If
                // no channel matches, gatewayBusCategory is left out; a matching channel with an
                // empty protocol list would throw on index 0.
                if (typeInfo.CommChannels[i].ChannelReference == id)
                {
                    xmlDtmInfo.AddAttribute("gatewayBusCategory", typeInfo.CommChannels[i].supportedProtocols[0]);    
                    break;
                }
            }       
            // versionInformation comes from the base ChannelHandler.
            xmlDtmInfo.AddElement(versionInformation);
            SXmlElement xmlChannel = new SXmlElement("FDTBasicChannel");
            // Uses the first element of the "ChannelTag" array variable, so every channel id
            // reports the same tag.
            xmlChannel.AddAttribute("fdt:tag", (deviceData.GetVariable("ChannelTag") as InstanceVariableArray).Variables[0].ValueStr);
            xmlChannel.AddAttribute("fdt:id", id);

            // The fragments are concatenated as text and then parsed, and OuterXml returns the
            // re-serialised document rather than the raw string.
            FdtXmlDocument xmlDoc = new FdtXmlDocument(strHeader + xmlDtmInfo.XML + xmlChannel.XML + "\n</FDT>");
            xml = xmlDoc.Document.OuterXml;
        }


        protected void channel_OnSetChannelParameters(String id, String parameterPath, String protocolId, String xml, ref bool success)
        {
            // Both the state check and the schema check must pass before success is touched; a
            // rejected call leaves success as the caller passed it.
            bool allowSuccess = FdtMethodCallCheck.CheckFdtState((int)eIFdtChannel.SetChannelParameters, context.DtmState);
            if (!allowSuccess) return;
            allowSuccess = XmlSchemaCheck.CheckXmlBasicChannelParameterSchema(xml);
            if (!allowSuccess) return;

            // From here success defaults to false, and only the "VVOCommunication" channel is
            // forwarded, as index 0, to SetChannelParameter.
            success = false;
            if (id == "VVOCommunication")
            {
                SetChannelParameter(0, protocolId, xml, ref success);
            }
        }

        //IFdtChannelSubTopology
        protected void channel_OnAddChild(String id, String childsystemTag)
        {
            // Notifications pass a local rc that is discarded, so subscribers cannot reject an add
            // or remove here, unlike in the validate handlers below.
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtChannelSubTopology.OnAddChild, context.DtmState))
                return;

            if (OnTopology != null)
            {
                bool rc = true;
                OnTopology(this, id, "OnAddChild", childsystemTag, ref rc);
            }
        }

        protected void channel_OnRemoveChild(String id, String childsystemTag)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtChannelSubTopology.OnRemoveChild, context.DtmState))
                return;
            if (OnTopology != null)
            {
                bool rc = true;
                OnTopology(this, id, "OnRemoveChild", childsystemTag, ref rc);
            }
        }

        protected void channel_OnValidateAddChild(String id, String childSystemTag, ref bool success)
        {
            // A failed state check forces success to false. With no subscriber, success stays as
            // the caller passed it.
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtChannelSubTopology.ValidateAddChild, context.DtmState))
                success = false;
            else if (OnTopology != null)
                OnTopology(this, id, "OnValidateAddChild", childSystemTag, ref success);
        }

        protected void channel_OnValidateRemoveChild(String id, String childSystemTag, ref bool success)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtChannelSubTopology.ValidateRemoveChild, context.DtmState))
                success = false;
            else if (OnTopology != null)
                OnTopology(this, id, "OnValidateRemoveChild", childSystemTag, ref success);
        }

        protected void channel_OnSetChildrenAddresses(String id, String dtmDeviceList, ref string result)
        {
            // Preset to the input so that every early return hands back the device list unchanged,
            // without errorInfo attributes.
            result = dtmDeviceList;

            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtChannelSubTopology2.SetChildAdresses, context.DtmState))
                return;

            FdtXmlDocument xmlDoc = new FdtXmlDocument(dtmDeviceList);
            if (xmlDoc.ParseError != "" || xmlDoc.Document.DocumentElement == null)
            {
                Debug.WriteLine("IFdtChannelSubTopology2:SetChildrenAddresses ParseError:" + xmlDoc.ParseError, context.DtmSystemTag);
                return; 
            }
            // Works out the prefix that XPath queries use for the FDT namespace: a root named
            // "FDT" uses "x", and a root such as "fdt:FDT" (length 7) gives Substring(0, 3) =
            // "fdt". The Length > 4 test rejects a bare ":FDT".
            string fdtPrefix = "x";
            if (xmlDoc.Document.DocumentElement.Name != "FDT")
            {
                if (xmlDoc.Document.DocumentElement.Name.EndsWith(":FDT") && xmlDoc.Document.DocumentElement.Name.Length > 4)
                    fdtPrefix = xmlDoc.Document.DocumentElement.Name.Substring(0, xmlDoc.Document.DocumentElement.Name.Length-4);
                else
                { //unexpected
                    Debug.WriteLine("IFdtChannelSubTopology2:SetChildrenAddresses ParseError:" + xmlDoc.Document.DocumentElement.Name, context.DtmSystemTag);
                    return;
                }
            }

            ArrayList arrayList = new ArrayList();
            FdtChildList childList;
            try
            {
                // Collects the stored address of every child DTM below this channel whose data is
                // valid. Any exception while reading the children leaves result as the unchanged
                // input.
                childList = new FdtChildList(context.DtmSystemTag, id, context);
                foreach (string childSystemTag in childList.ChildList)
                {
                    ChildDtm childObj = new ChildDtm(childSystemTag, context, false, false);
                    if (childObj != null && childObj.DataValid)
                        arrayList.Add(new ChildAddressInfo(childObj.SystemTag, childObj.Address, childObj));
                }
            }
            catch
            {
                return;
            }

            ChildAddressInfo[] childInfo = new ChildAddressInfo[arrayList.Count];
            arrayList.CopyTo(childInfo);

            bool changeAddresses = false;

            // Without a DeviceList element there is nothing to process, so the input is returned.
            FdtXmlElement deviceListEl = xmlDoc.SelectSingleElement(fdtPrefix + ":FDT/" + fdtPrefix + ":DeviceList");
            if (deviceListEl == null )
            {
                Debug.WriteLine("IFdtChannelSubTopology2:SetChildrenAddresses ParseError: DeviceList missing", context.DtmSystemTag);
                return;  
            }
            // "openUserInterface" opens the child address UI and returns the input unchanged, and
            // "setNextValidAddress" switches to reassign mode. Any other value, or no attribute,
            // keeps check mode, in which the frame's addresses are adopted.
            if (deviceListEl.AttributeExists("showUserInterface"))
            {
                if (deviceListEl.GetAttribute("showUserInterface") == "openUserInterface")
                {
                    DtmFunctions.ShowFdtUi(DtmFunctions.FunctionID.zalvarenChildAddress, context);
                    return;
                }
                else if (deviceListEl.GetAttribute("showUserInterface") == "setNextValidAddress")
                    changeAddresses = true;
            }

            //determine allowed addresses
            int minAddress = 1, maxAddress = 15;
            // The bounds are inclusive and come from the channel's bus type; for example, "HART"
            // gives 0 to 15 and "WIRELESS_BUS_RT" gives 1 to 6.
            if (changeAddresses == true)
                getChannelAddressRange(getChannelBusType(id, context.DeviceTypeId), out minAddress, out maxAddress);

            string address;
            foreach (FdtXmlElement devEl in deviceListEl.SelectElements(fdtPrefix + ":Device"))
            {
                string systemTag = devEl.GetAttribute("fdt:systemTag");
                if (changeAddresses == true)
                {
                    // Set new addresses stored
                    foreach (ChildAddressInfo childItem in childInfo)
                        if (childItem.SystemTag == systemTag)
                        {
                            // Picks the lowest address in range that no other child holds,
                            // counting addresses already reassigned earlier in this loop. For
                            // example, with range 0 to 15 and other children at "0" and "1", this
                            // child gets "2" even if its old address was free. If every address is
                            // taken, the child is left unchanged and not marked IsChanged.
                            for (int newVal = minAddress; newVal <= maxAddress; newVal++)
                            {
                                bool duplicate = false;
                                for (int j = 0; j < childInfo.Length; j++)
                                    if (childInfo[j].SystemTag != childItem.SystemTag && childInfo[j].Address == Convert.ToString(newVal))
                                    {
                                        duplicate = true;
                                        break;
                                    }
                                if (duplicate == false)
                                {
                                    // stored address is modified and should be written to DTM
                                    childItem.IsChanged = true;
                                    childItem.Address = Convert.ToString(newVal);
                                    break;
                                }
                            }
                        }
                }
                else
                {
                    // Check addresses
                    FdtXmlElement xmlAddr = devEl.SelectSingleElement(fdtPrefix + ":BusAddressList/" + fdtPrefix + ":BusAddress");
                    // In check mode a device that has no BusAddress element keeps its stored
                    // address and is not marked changed.
                    if (xmlAddr != null)
                    {
                        address = xmlAddr.GetAttribute("fdt:busAddress");
                        foreach (ChildAddressInfo childItem in childInfo)
                            if (childItem.SystemTag == systemTag)
                            {
                                if (childItem.Address != address)
                                {
                                    // stored address should be changed to address received
                                    childItem.IsChanged = true;
                                    childItem.Address = address;
                                }
                                break;
                            }
                    }
                }
            }

            // Each pair is compared in both directions, and any shared address flags both
            // children, including unchanged ones. For example, if A and B are both "5" and only A
            // changed, A reports failedDuplicateAddress while B still reports "ok".
            for (int i=0;i<childInfo.Length;i++)
            {
                for (int j=0; j<childInfo.Length;j++)
                {
                    if (i!=j && childInfo[i].Address == childInfo[j].Address)
                    {
                        childInfo[i].IsDuplicate = true;
                        childInfo[j].IsDuplicate = true;
                    }
                }
            }

            // A second pass writes the outcome onto each device element: errorInfo is "ok",
            // "failedToSet" or "failedDuplicateAddress", and errorDescription carries a failure
            // text or "DTM not available" for tags with no matching child.
            foreach (FdtXmlElement devEl in deviceListEl.SelectElements(fdtPrefix + ":Device"))
            {
                string error = "failedToSet";
                string systemTag = devEl.GetAttribute("fdt:systemTag");
                ChildAddressInfo childItem = null;
                
                FdtXmlElement xmlAddr = devEl.SelectSingleElement(fdtPrefix + ":BusAddressList/" + fdtPrefix + ":BusAddress");

                foreach (ChildAddressInfo childItemEx in childInfo)
                    if (childItemEx.SystemTag == systemTag)
                    {
                        childItem = childItemEx;
                        break;
                    }
                
                if (childItem != null)
                {
                    if (childItem.IsChanged)
                    {
                        if (!childItem.IsDuplicate)
                        {
                            // The new address is applied with ChangeAddress and then persisted
                            // with SetParameters. Only when both succeed is the result "ok"; the
                            // out string is reused as the error text for whichever step failed.
                            if (childItem.Child.ChangeAddress(childItem.Address, out address))
    						{
    							if ( childItem.Child.SetParameters(out address))
    								error = "ok";
    							else
    								devEl.SetAttribute("errorDescription", address );
    						}
    						else
    							devEl.SetAttribute("errorDescription", address);
                        }
                        else
                            error = "failedDuplicateAddress";
                    }
                    else
                        error = "ok";
                
                    // The working address is written back whatever the outcome, so a failed change
                    // still reports the address that was attempted.
                    if (xmlAddr != null)
                        xmlAddr.SetAttribute("fdt:busAddress", childItem.Address);
                }
                else
                    devEl.SetAttribute("errorDescription", "DTM not available");

                devEl.SetAttribute("errorInfo", error);
            }
            // Returns the annotated copy of the input document rather than a new one.
            result = xmlDoc.Document.OuterXml; 
            return;
        }

        /// <summary>
        /// Working record for one child during SetChildrenAddresses: Address starts as the stored
        /// value and may be replaced; IsChanged marks records to write back to Child, and
        /// IsDuplicate marks an address collision.
        /// </summary>
        private class ChildAddressInfo
        {
            public string SystemTag;
            public string Address;
            public bool IsDuplicate;
            public bool IsChanged;
            public ChildDtm Child;

            public ChildAddressInfo(string systemTag, string address, ChildDtm child)
            {
                SystemTag = systemTag;
                Address = address;
                Child = child;
            }
        }

        //IFdtChannelScan

        /// <summary>
        /// called by fdt, if a channel scan needs to be executed
        /// </summary>
        /// <param name="channelId">the id of the channel</param>
        /// <param name="invokeId">the invoke Id</param>
        /// <param name="request">request as defined in FdtScanSchema.xml</param>
        /// <param name="success">true, if the communication part is initiated successfully</param>
        protected virtual void channel_OnScanRequest(String channelId, String invokeId, String request, ref bool success)
        {
            String addressRange = "";
            // A non-empty request means an FDT 1.2.1 scan described by XML. An empty one derives
            // the bus category from the channel and the device type.
            bool fdt121 = request != "";
            success = false;
            String busCategory = null;

            if (fdt121)
            {
                FdtXmlDocument docScan = new FdtXmlDocument(request);
                FdtXmlElement elem = docScan.SelectSingleElement("x:FDT/x:ScanMode");
                if (elem != null)
                {
                    // The category is normalised to upper case and stripped of surrounding braces,
                    // so "{ab12}" becomes "AB12".
                    busCategory = elem.GetAttribute("fdt:busCategory").ToUpper();
                    if (busCategory.StartsWith("{") && busCategory.EndsWith("}"))
                        busCategory = busCategory.Substring(1, (busCategory.Length - 2));  // remove parentheses
                    busCategory = busCategory.ToUpper();

                    String scanMode = elem.GetAttribute("scanMode");
                    // Only "allAddresses" goes on, with an empty range that startScanRequest later
                    // fills from GetScanRange; every other mode returns with success false.
                    switch (scanMode)
                    {
                        case "allAddresses":
                            //no address range -> use the bus specific scan range
                            addressRange = "";
                            break;
                        case "openGUI":
                            return;
                        default:
                            return;
                    }
                }
                else
                {
                    // Each BusAddressRange becomes "begin;end", and the ranges are joined with
                    // commas. A missing begin defaults to "1" for the first listed category and
                    // "0" for all others, and a missing end equals begin; for example, 2 to 5
                    // followed by begin 7 with no end gives "2;5,7;7".
                    elem = docScan.SelectSingleElement("x:FDT/x:BusAddressRanges");
                    if (elem != null)
                    {
                        busCategory = elem.GetAttribute("fdt:busCategory").ToUpper();
                        if (busCategory.StartsWith("{") && busCategory.EndsWith("}"))
                            busCategory = busCategory.Substring(1, (busCategory.Length - 2));  // remove parentheses
                        busCategory = busCategory.ToUpper();

                        FdtXmlElementList ranges = elem.SelectElements("x:BusAddressRange");
                        foreach (FdtXmlElement range in ranges)
                        {
                            string beginAddr = "", endAddr = "";

                            if (range.AttributeExists("busAddressBegin"))
                                beginAddr = range.GetAttribute("busAddressBegin");
                            if (range.AttributeExists("busAddressEnd"))
                                endAddr = range.GetAttribute("busAddressEnd");
                            if (beginAddr == "")
                            {
                                switch (busCategory)
    			                {
                                    case "41188A3E-FFBD-4400-BCDA-5DC075C16A97":
                                        beginAddr = "1";
    				                    break;
    			                    case "036D1498-387B-11D4-86E1-00E0987270B9":
    			                    case "41AC4930-B617-11D4-9393-004033A0F806":
    			                    case "41378B71-3397-464E-8F7F-212F26E186A7":
    			                    default:
    				                    beginAddr = "0";
    				                    break;
    			                }
                            }
                            if (endAddr == "")
                                endAddr = beginAddr;

                            if (addressRange != "")
                                addressRange += ",";

                            addressRange += beginAddr + ";" + endAddr;
                        }
                    }
                    else
                        return;
                }
            }
            else
            {
                // Without a request the category is chosen from the channel id and DeviceTypeId.
                // An unknown channel id asserts in debug builds and returns with success false.
                switch (channelId)
                {
                    case "VVOCommunication":
                    case "I2C":
                        switch (UInt32.Parse(typeInfo.DeviceTypeId))
                        {
    					case 160661: // VEGAPULS Radar Ultrasonic Hamburg
    					case 160662: // VEGAPULS Radar Ultrasonic Hamburg
    						busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_Wireless;
    						break;
    					// Dongle
    					case 170611: // ORC0-Family, Dongle-ext    	CSP and RT only at the moment
						case 170621: // ORC0-LE-Family, Dongle-int   CSP and RT only at the moment
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_Wireless;
							break;
                        case 170610: // ZALVAREN Gateway ORC 160
                        case 170620: // ZALVAREN Gateway ORC 1
                            busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
                            break;
						default:
							// A non-numeric SubDeviceType throws here; values 71000 to 74999
							// select the RS485 category.
							uint subUno = UInt32.Parse(typeInfo.SubDeviceType);
							//Protrac and Protrac-i2c
							if (subUno >= 71000 && subUno <= 74999)
    							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_Rs485;
    						else
    							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
    						break;
                        }
                        break;
                    case "HART":
                        busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
                        break;
                    default:
                        Debug.Assert(false);
                        busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
                        return;
                }
            }
			// Scans started from this path get an invokeId prefixed with "ScanByChannel:", while
			// StartDtmScanAddRequest passes its id unchanged.
			success = startScanRequest(channelId, busCategory, "ScanByChannel:" + invokeId, addressRange, fdt121);
		}

        /// <summary>
        /// can be overridden by a child class to provide the correct logic          
        /// </summary>
        protected virtual void channel_OnScanCancel(String id, String invokeId, ref Boolean success)
        {
            // Always reports failure; nothing here stops a running scan or clears
            // activeScanRequest.
            success = false;
        }

        protected virtual void channel_OnAbort(String id, String fieldbusFrame)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.Abort, context.DtmState))
                return;
            // The abort goes straight to the server, and the caller gets no success result.
            this.commServer.Abort(id, fieldbusFrame);
        }

        protected virtual void channel_OnConnectRequest(String id, IFdtCommunicationEvents callBack, String invokeId, String protocolId, String fieldbusFrame, ref Boolean success)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.ConnectRequest, context.DtmState))
                return;
            // The caller's callBack is handed on to the server along with the request.
            success = this.commServer.ConnectRequest(id, callBack, invokeId, protocolId, fieldbusFrame);
        }

        protected virtual void channel_OnDisconnectRequest(String id, String invokeId, String fieldbusFrame, ref Boolean success)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.DisconnectRequest, context.DtmState))
                return;
            success = this.commServer.DisconnectRequest(id, invokeId, fieldbusFrame);
        }

        protected virtual void channel_OnTransactionRequest(String id, String invokeId, String fieldbusFrame, ref Boolean success)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.TransactionRequest, context.DtmState))
                return;
            success = this.commServer.TransactionRequest(id, invokeId, fieldbusFrame);
        }

        /// <summary>
        /// Lists one BusCategory per supported protocol of the channel matching id, plus an extra
        /// VVO entry when that channel's Name is "HART". For example, a HART channel with two
        /// protocols yields three entries, and an unknown id yields an empty BusCategories element.
        /// </summary>
        protected void channel_OnGetSupportedProtocols(String id, ref String xml)
        {
            if (false == FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.GetSupportedProtocols, context.DtmState))
                return;

            string strHeader = "<FDT xmlns=\"x-schema:DTMProtocolsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
            SXmlElement xmlProtocol = new SXmlElement("fdt:BusCategories");

            for (int i = 0; i < typeInfo.CommChannels.Length; i++)
            {
                if (typeInfo.CommChannels[i].ChannelReference == id)
                {
                    for (int j = 0; j < typeInfo.CommChannels[i].supportedProtocols.Length; j++)
                    {                                
                        SXmlElement xmlBusCategory = new SXmlElement("fdt:BusCategory");

                        string busCat = typeInfo.CommChannels[i].supportedProtocols[j];

                        xmlBusCategory.AddAttribute("busCategory", busCat);
                        xmlBusCategory.AddAttribute("busCategoryName", ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.ProtocolName(busCat));  

                        xmlBusCategory.AddElement("<fdt:CommunicationTypeEntry communicationType=\"supported\"/>");

                        xmlProtocol.AddElement(xmlBusCategory);
                    }

                    // for each HART channel the TAG scan also supports VVO devices
                    if (typeInfo.CommChannels[i].Name == "HART")
                    {
                        SXmlElement xmlBusCategory = new SXmlElement("fdt:BusCategory");

                        string busCat = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;

                        xmlBusCategory.AddAttribute("busCategory", busCat);
                        xmlBusCategory.AddAttribute("busCategoryName", ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.ProtocolName(busCat));  

                        xmlBusCategory.AddElement("<fdt:CommunicationTypeEntry communicationType=\"supported\"/>");

                        xmlProtocol.AddElement(xmlBusCategory);
                    }
                }
            }

            // The result is assembled as text and, unlike GetChannelParameters, is not parsed or
            // normalised.
            xml = strHeader + xmlProtocol.XML+ "</FDT>";
        }

        /// <summary>
        /// Subscribers are notified before the field is cleared; only after that can
        /// startScanRequest accept a new scan.
        /// </summary>
        protected void activeScanRequest_OnFinished(object sender, EventArgs e)
        {
            if (OnScanEvent != null)
                OnScanEvent(sender, "OnScanFinished", "");
            activeScanRequest = null;
        }

        /// <summary>
        /// Entry point for scans started by the DTM itself. It knows more device types than
        /// channel_OnScanRequest, and an unknown channel id asserts but still scans with the VVO
        /// category instead of returning.
        /// </summary>
        public bool StartDtmScanAddRequest(String channelId, String invokeId, String addressRange, bool fdt121)
        {
            string busCategory;
            switch (channelId) 
            {
                case "VVOCommunication":
                case "I2C":
    				switch (UInt32.Parse(typeInfo.DeviceTypeId))
    				{
    					case 160661: // VEGAPULS Radar Ultrasonic Hamburg
    					case 160662: // VEGAPULS Radar Ultrasonic Hamburg
    						busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_Wireless;
    						break;
    					case 150804: // ORC			I2C only at the moment
    						busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
    						break;
    					// Dongle
    					case 170611: // ORC0-Family, Dongle-ext    	CSP and RT only at the moment
						case 170621: // ORC0-LE-Family, Dongle-int   CSP and RT only at the moment
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_Wireless;
							break;
    					case 170610: // ZALVAREN Gateway ORC 160
    					case 170620: // ZALVAREN Gateway ORC 1
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
    						break;
						case 160762: //LinkT-i2c
						case 160761: //LinkT-i2c
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 160770: //Hydrostat
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 160391: //Laser500 RS232
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 160693: //PLICSCOM-LinkMonitor RS232
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 160624: //LEVELFLEX-FWS200 RS232
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 160625: //LevelFlex FMP40 RS232
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 161391: //Tribinoplus RS232
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 160820: //VEGAMET 391	
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
						case 230000: //Channel-DTM;
							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
							break;
    					default:
							uint subUno = UInt32.Parse(typeInfo.SubDeviceType);
							//Protrac and Protrac-i2c
							if (subUno >= 71000 && subUno <= 74999)
    							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_Rs485;
    						else
    						{
    							Debug.Assert(false);
    							busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
    						}
    						break;
    				}
                    break;
                case "HART":
                    busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
                    break;
                default:
                    Debug.Assert(false);
                    busCategory = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.CatId_VVO;
                    break;
            }
            // invokeId is passed through without the "ScanByChannel:" prefix.
            return startScanRequest(channelId, busCategory, invokeId, addressRange, fdt121);
        }

		private bool startScanRequest(String channelId, String busCategory, String invokeId, String addressRange, bool fdt121)
		{
			//  Check for right FDT State
			bool allowSuccess = FdtMethodCallCheck.CheckFdtState((int)eIFdtChannelScan.ScanRequest, context.DtmState);
            // The scan is refused only when both the state check fails and communication is not
            // possible; either condition alone lets it proceed.
            if (!allowSuccess && !context.CommunicationPossible)
                return false;

			//  Get range via scriptfunction
			if (addressRange == "")
			{
                // An empty range, whether from "allAddresses" or from the legacy path, is filled
                // from the device script functions of context.FunctionNameSpace.
                DtmMethodsBase funcs = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                DtmMethodArgument args = new DtmMethodArgument(this.deviceData, this.context, this.dictionary);
			    addressRange = funcs.GetScanRange(args);
			}
			//  Get channel
            CommChannelClass channel = ((FdtCommunicationChannel)channels.GetItemByName(channelId)).channel;
			// A channel whose wrapper was detached gives null here, so the method returns false
			// without starting a scan.
			if (channel != null)
			{
				//  Is there already a request running
                if (this.activeScanRequest != null)
					return false;
			
				//  Create new request
				activeScanRequest = new ScanRequest(invokeId, commServer, context, channel, this.dictionary);
                
                // The handler and the fields are set before StartScan, so the request has its
                // state in place as soon as the scan runs.
                activeScanRequest.OnFinished += new System.EventHandler(this.activeScanRequest_OnFinished);
				//  and start request
				activeScanRequest.Fdt121 = fdt121;
				activeScanRequest.busCategory = busCategory;
				// The bus type is keyed by DeviceTypeId, like the bus category switches; the
				// Protrac range is taken from SubDeviceType.
				activeScanRequest.busType = this.getChannelBusType(channelId, this.typeInfo.DeviceTypeId);
				activeScanRequest.addressRange = addressRange;
				// Returning true means the scan was started, not that it finished; completion
				// arrives through OnFinished.
				channel.StartScan(addressRange);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps channel and device type to the bus type name used for address ranges. Unlisted values
		/// fall back to "HART" after an assert. Sub types 71000 to 74999 give "PROTRAC_BUS". A
		/// non-numeric sub type throws.
		/// </summary>
		private string getChannelBusType(string channelId, string deviceTypeId)
		{
			switch (channelId)
			{
				case "VVOCommunication":
				case "I2C":
					switch (UInt32.Parse(deviceTypeId))
					{
						case 160661: // VEGAPULS Radar Ultrasonic Hamburg
						case 160662: // VEGAPULS Radar Ultrasonic Hamburg
							return "WIRELESS_BUS_CR";
						case 150804: // ZALVAREN Gateway ORC			I2C only at the moment
							return "I2C";
						// Dongle
						case 170611: // ORC0-Family, Dongle-ext    	CSP and RT only at the moment
						case 170621: // ORC0-LE-Family, Dongle-int   CSP and RT only at the moment
							return "WIRELESS_BUS_RT";
						case 170610: // ZALVAREN Gateway ORC 160
						case 170620: // ZALVAREN Gateway ORC 1
							return "HART";
						case 160762: //LinkT-i2c
						case 160761: //LinkT-i2c
							return "I2C";
						case 160770: //Hydrostat
							return "I2C";
						case 160391: // Laser500 RS232
							return "HART";
						case 160693: //PLICSCOM-LinkMonitor RS232
							return "HART";
						case 160624: //LEVELFLEX-FWS200 RS232
							return "HART";
						case 160625: //LevelFlex FMP40 RS232
							return "HART";
						case 161391: //Tribinoplus RS232
							return "HART";
						case 160820: //VEGAMET 391	
							return "HART";
						case 230000: //Channel-DTM
							return "I2C";
						default:
							// Reads SubDeviceType from this.typeInfo rather than from a parameter,
							// so only deviceTypeId can be supplied by the caller.
							uint subUno = UInt32.Parse(this.typeInfo.SubDeviceType);
							//Protrac and Protrac-i2c
							if (subUno >= 71000 && subUno <= 74999)
								return "PROTRAC_BUS";
							Debug.Assert(false);
							return "HART";
					}
				case "HART":
					return "HART";
				default:
					Debug.Assert(false);
					return "HART";
			}
		}

		/// <summary>
		/// Produces inclusive address bounds for the reassignment loop in SetChildrenAddresses. A
		/// bus type not listed leaves both bounds at 0, so only address 0 is tried;
		/// "WIRELESS_BUS_CR" allows 15 alone.
		/// </summary>
		private void getChannelAddressRange(string busType, out int min, out int max)
		{
			min = 0;
			max = 0;

			switch (busType)
			{
				case "WIRELESS_BUS_CR":
					min = 15;
					max = 15;
		    		break;
				case "WIRELESS_BUS_RT":
					min = 1;
					max = 6;
					break;
				case "HART":
					min = 0;
					max = 15;
					break;
				case "PB_DPV1":
					min = 0;		
					max = 125;
					break;
				case "FF":
					min = 16;		
					max = 247;
					break;
				case "I2C":
					min = 0;		
					max = 255;
					break;
				case "PROTRAC_BUS":
					min = 0;		
					max = 99;
					break;
			}
		}
	}

}
