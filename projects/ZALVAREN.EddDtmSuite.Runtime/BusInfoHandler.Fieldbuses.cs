using System;
using System.IO;


using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Special implementation for device Bus.
    /// </summary>
    public class BusinfoHandlerPB : BusinfoHandler
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeInfo">DeviceType TypeInfo.</param>
        /// <param name="context">DtmContext.</param>
        public BusinfoHandlerPB(VvoDeviceTypeInfo typeInfo, DtmContext context) 
            : base(typeInfo, context)
        {}

        /// <summary>
        /// Provides a template for the BusinformationParameter-DOM.
        /// </summary>
        /// <returns></returns>
        public override String GetXmlTemplate()
        {
            SXmlElement root = new SXmlElement("BusInformation");
            // GetParameters and SetParameters select MasterSlaveBus without a null check, so it
            // must be present here. Its attribute values are placeholders that GetParameters
            // overwrites.
            root.AddElement("<MasterSlaveBus busAddress=\"0\" busMasterConfigurationPart=\"\"/>");
            return root.XML;
        }
        /// <summary>
        /// Copy values from DTM data to Businformation-DOM.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        public override void GetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData)
        {
            FdtXmlElement masterSlaveBus = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:MasterSlaveBus");
            masterSlaveBus.SetAttribute("busAddress", deviceData.GetVariable("TargetAddress").ValueStr);
            masterSlaveBus.SetAttribute("busMasterConfigurationPart", deviceData.GetVariable("PbBusmasterConfiguration").ValueStr); 
       }

        /// <summary>
        /// Copy changes from BusinfromationParameter-DOM to DTM data.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        /// <param name="result">Error description of changes.</param>
        /// <param name="addressChanged">Trigger for sending notification.</param>
        /// <returns>true if DTM data was changed.</returns>
        public override bool SetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData, ref string result, ref bool addressChanged)
        {
            bool dataChanged = true;

            string oldAddress = deviceData.GetVariable("TargetAddress").ValueStr;
            FdtXmlElement masterSlaveBusEl = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:MasterSlaveBus");
            string newAddress = masterSlaveBusEl.GetAttribute("busAddress");
            string newBMCP = masterSlaveBusEl.GetAttribute("busMasterConfigurationPart");

            // Addresses are compared as strings, so "05" and "5" count as a change.
            if (oldAddress != newAddress)
            {
                deviceData.GetVariable("TargetAddress").ValueStr = newAddress;
                addressChanged = true;
                dataChanged = true;
            }
            else
            {
                // This clears the flag that was set at declaration, so an unchanged address
                // reports no change. The configuration check below may set it again.
                dataChanged = false;
            }
            // A configuration part that fails the check is not stored and result holds the
            // message. An address change made above is still kept and reported.
            if (deviceData.GetVariable("PbBusmasterConfiguration").ValueStr != newBMCP)
            {
                if (checkBMCP(deviceData, ref newBMCP, ref result))
                {
                    deviceData.GetVariable("PbBusmasterConfiguration").ValueStr = newBMCP;
                    dataChanged = true;
                }
            }
            return dataChanged;
        }

        public String GetBMCP()
        {
            // The cast requires the type info to carry FieldbusInfoPB; any other type throws
            // InvalidCastException.
            return ((FieldbusInfoPB)typeInfo.fieldbusInformation).BusMasterConfigurationPart;
        }

        private bool checkBMCP(InstanceVariables deviceData, ref string newBMCP, ref string result)
        {
            // Replacing ConfigData of BMCP calculated from modules
            string MasterConfigData = "";
            // Module configuration strings are joined in list order. An empty module list gives a
            // block that holds only its length word, 0x0002.
            foreach (PbModule Module in ((FieldbusInfoPB)typeInfo.fieldbusInformation).modules)
                MasterConfigData += Module.ConfigurationData;

            
            bool bMCPok = false;
            string s = newBMCP;
            int Length = s.Length;
            // Strings that are too short are rejected with a message in result. The caller then
            // leaves the stored configuration unchanged.
            if (Length < 36)
            {
                result = "busMasterConfigurationPart: incorrect length " + s;
                return bMCPok;
            }
            // The first four hex digits give the total length in bytes, counting those two length
            // bytes themselves. A valid string therefore has exactly twice that many characters.
            int l = int.Parse(s.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);

            if (l * 2 != Length)
            {
                result = "busMasterConfigurationPart: incorrect length " + s;
                return bMCPok;
            }
            // The four hex digits at character 32 give the size in bytes of the block that starts
            // there, including its own length word. A value of 0x0002 means the block is only the
            // length word, so the next block starts at character 36.
            int nPara = int.Parse(s.Substring(32, 4), System.Globalization.NumberStyles.HexNumber);
            l = 32 + nPara * 2;
            if (Length < l + 4)
            {
                result = "busMasterConfigurationPart: incorrect length " + s;
                return bMCPok;
            }
            
            // The next block has the same layout. It is cut out whole, and below it is replaced by
            // the configuration data of the modules.
            int nMaster = int.Parse(s.Substring(l, 4), System.Globalization.NumberStyles.HexNumber);
            // Everything between the outer length word and the replaced block is kept as received.
            string part0 = s.Substring(4, l - 4);
            if (Length < l + nMaster*2)
            {
                result = "busMasterConfigurationPart: incorrect length " + s;
                return bMCPok;
            }
            string part1 = s.Substring(l + nMaster*2);
 
            // The new block length counts the data bytes plus its own two length bytes. For
            // example, six hex characters of module data give 3 + 2 = 5, written as "0005" ahead
            // of the data.
            s = part0 + String.Format("{0:X4}", MasterConfigData.Length/2+2,4) + MasterConfigData + part1;
            // The outer length is recomputed the same way: two bytes are added for the length word
            // being prepended.
            s = String.Format("{0:X4}", s.Length/2 + 2) + s;

            // This recheck catches module data of odd length. It also catches a total above 0xFFFF
            // bytes, where X4 writes five digits and the first four no longer match the real
            // length.
            l = int.Parse(s.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
            if (l * 2 != s.Length)
            {
                result = "busMasterConfigurationPart: incorrect length" + newBMCP;
                return bMCPok;
            }
            // The caller receives the rebuilt string, so the value stored holds the module-derived
            // block, not the one received.
            newBMCP = s;
            return true;
        }
    }

    /// <summary>
    /// Special implementation for device Bus.
    /// </summary>
    public class BusinfoHandlerFF : BusinfoHandler
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeInfo">DeviceType TypeInfo.</param>
        /// <param name="context">DtmContext.</param>
        public BusinfoHandlerFF(VvoDeviceTypeInfo typeInfo, DtmContext context)
            : base(typeInfo, context)
        {}

        /// <summary>
        /// Provides a template for the BusinformationParameter-DOM.
        /// Busaddresses will be read in by schema description.
        /// </summary>
        /// <returns>BusInformation XML-Template for descriptor GetParameters()</returns>
        public override String GetXmlTemplate()
        {
            SXmlElement root = new SXmlElement("BusInformation");
            SXmlElement userDefBus = new SXmlElement("UserDefinedBus");
            // The body comes from xml\BusInfoFF.xml under the DTM folder and becomes the only
            // child of UserDefinedBus. Both parameter methods read that first child. StreamReader
            // throws if the file is absent.
            TextReader tr = new StreamReader(Path.Combine(context.DtmPath, @"xml\" + "BusInfoFF.xml"));
            String str = tr.ReadToEnd();
            tr.Close();
            userDefBus.AddElement(str);
            root.AddElement(userDefBus);
            return root.XML;
        }
        /// <summary>
        /// Copy values from DTM data to Businformation-DOM.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        public override void GetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData)
        {
            String targetAddress = deviceData.GetVariable("TargetAddress").ValueStr;
            // TargetAddress holds three comma-separated parts with the node address in the middle.
            // Any other shape falls back to 247.
            String[] strs = targetAddress.Split(',');
            String address = "";
            if (strs.Length == 3)
                address = strs[1];
            else
                address = "247";
            FdtXmlElement ffBus = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:UserDefinedBus");
            if (ffBus != null)
            {
                System.Xml.XmlNamespaceManager manager = parameterDom.NamespaceManager;
                // XPath cannot match elements of a default namespace without a prefix. That
                // namespace is therefore bound to "y" before the y: queries below.
                FdtXmlDocument.RenameDefaultNamespace(ffBus.Element.FirstChild, manager, "y");
                System.Xml.XmlElement ffTypeData = (System.Xml.XmlElement)ffBus.Element.FirstChild.SelectSingleNode("y:H1NmaVfd", manager);
                // The address goes into nodeId and, when present, into ThisNode. SetParameters
                // reads it back only from ThisNode.
                ffTypeData.SetAttribute("fftypes:nodeId", address);
                System.Xml.XmlElement xmlNmibThisNode = (System.Xml.XmlElement)ffTypeData.SelectSingleNode("y:NMIB/y:DlmeBasic/y:DlmeBasicInfo/y:ThisNode", manager);
                if (xmlNmibThisNode != null)
                    xmlNmibThisNode.SetAttribute("thisNode", address);

                // XML-tag
                String devTagStr = "";
                // Tag and device ID are optional variables; when either is missing, an empty
                // string is written.
                if (deviceData.GetVariable("DeviceTag") != null)
                    devTagStr = deviceData.GetVariable("DeviceTag").ValueStr;
                System.Xml.XmlElement xmlTag = (System.Xml.XmlElement)ffTypeData.SelectSingleNode("y:SMIB/y:AddressAssignment/fftypes:PdTag", manager);
                if (xmlTag != null)
                    xmlTag.SetAttribute("fdt:tag", devTagStr);
                            
                // XML-DeviceID
                String devIDStr = "";
                if (deviceData.GetVariable("FF_RB_DeviceID_Text") != null)
                    devIDStr = deviceData.GetVariable("FF_RB_DeviceID_Text").ValueStr;
                System.Xml.XmlElement xmlDevID = (System.Xml.XmlElement)ffTypeData.SelectSingleNode("y:SMIB/y:AddressAssignment/fftypes:DeviceId", manager);
                if (xmlDevID != null)
                    xmlDevID.SetAttribute("devID", devIDStr);
                            
            }
        }

        /// <summary>
        /// Copy changes from BusinfromationParameter-DOM to DTM data.
        /// Here only changes in busAddress must be recognized.
        /// Other bus parameters data hasn't to be stored in DTM.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        /// <param name="result">Error description of changes.</param>
        /// <param name="addressChanged">Trigger for sending notification.</param>
        /// <returns>true if DTM data was changed.</returns>
        public override bool SetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData, ref string result, ref bool addressChanged)
        {
            bool dataChanged = true;
            
            String fdtTargetAddress = deviceData.GetVariable("TargetAddress").ValueStr;
            String[] fdtTargetAddresses = fdtTargetAddress.Split(',');
            String fdtAddressValue = "247";
            String fdtBusAddressValue = "";
            if (fdtTargetAddresses.Length == 3)
                fdtAddressValue = fdtTargetAddresses[1];
            else
                fdtTargetAddresses = new String[3]{"(0", "247", "0)"};

            FdtXmlElement ffBus = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:UserDefinedBus");
            if (ffBus != null)
            {
                System.Xml.XmlNamespaceManager manager = parameterDom.NamespaceManager;
                FdtXmlDocument.RenameDefaultNamespace(ffBus.Element.FirstChild, manager, "y");
                System.Xml.XmlElement ffTypeData = (System.Xml.XmlElement)ffBus.Element.FirstChild.SelectSingleNode("y:H1NmaVfd", manager);
                System.Xml.XmlElement xmlNmibThisNode = (System.Xml.XmlElement)ffTypeData.SelectSingleNode("y:NMIB/y:DlmeBasic/y:DlmeBasicInfo/y:ThisNode", manager);
                if (xmlNmibThisNode != null)
                    fdtBusAddressValue = xmlNmibThisNode.GetAttribute("thisNode");
            }
            // If UserDefinedBus or ThisNode is missing, the bus value stays empty. It then differs
            // from any stored address, and an empty middle part is written.
            if (fdtAddressValue != fdtBusAddressValue)
            {
                deviceData.GetVariable("TargetAddress").ValueStr = fdtTargetAddresses[0] + "," + fdtBusAddressValue + "," + fdtTargetAddresses[2];
                addressChanged = true;
                dataChanged = true;
            }
            else
            {
                dataChanged = false;
            }

            return dataChanged;
        }
    }

    /// <summary>
    /// Special implementation for device Bus.
    /// </summary>
    public class BusinfoHandlerMODBUS : BusinfoHandler
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeInfo">DeviceType TypeInfo.</param>
        /// <param name="context">DtmContext.</param>
        public BusinfoHandlerMODBUS(VvoDeviceTypeInfo typeInfo, DtmContext context) 
            : base(typeInfo, context) 
        { }

        /// <summary>
        /// Provides a template for the BusinformationParameter-DOM.
        /// schema element must exist in template for descriptor Methode SelectSingleElement() 
        /// to recognize ModbusSerial
        /// </summary>
        /// <returns>BusInformation XML-Template for descriptor GetParameters()</returns>
        public override String GetXmlTemplate()
        {
            String schemaStr = "" +
                "  <Schema name=\"inlineSchema\" xmlns=\"urn:schemas-microsoft-com:xml-data\" " + 
                        "        xmlns:dt=\"urn:schemas-microsoft-com:datatypes\" " + 
                        "        xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                "    <AttributeType name=\"slaveAddress\" dt:type=\"ui1\"/>" +
                "    <AttributeType name=\"tcpAddress\" dt:type=\"string\"/>" +
                "    <AttributeType name=\"tcpPort\" dt:type=\"ui2\" default=\"502\"/>" +
                "    <ElementType name=\"ModbusTCP\" content=\"mixed\" model=\"closed\">" +
                "        <attribute type=\"fdt:nodeId\" required=\"no\"/>" +
                "        <attribute type=\"tcpAddress\" required=\"yes\"/>" +
                "        <attribute type=\"tcpPort\" required=\"no\"/>" +
                "        <attribute type=\"slaveAddress\" required=\"no\"/>" +
                "    </ElementType>" +
                "    <ElementType name=\"ModbusSerial\" content=\"mixed\" model=\"closed\">" +
                "        <attribute type=\"fdt:nodeId\" required=\"no\"/>" +
                "        <attribute type=\"slaveAddress\" required=\"yes\"/>" +
                "    </ElementType>" +
                "  </Schema>";
            String template = "" +
                "<BusInformation xmlns=\"x-schema:DTMParameterSchema.xml\"> " +
                "<UserDefinedBus>" + schemaStr +
                "  <mb:ModbusSerial slaveAddress=\"1\" xmlns:mb=\"x-schema:#inlineSchema\"/> " +
                "</UserDefinedBus></BusInformation>";
            return template;
        }

        /// <summary>
        /// Copy values from DTM data to Businformation-DOM.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        public override void GetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData)
        {
            String modbusAddr = deviceData.GetVariable("ModbusAddress").ValueStr;

            // The predicate skips children with slaveAddress "999". It also skips children that
            // have no slaveAddress, because comparing a missing attribute yields false. The
            // ModbusSerial element of the template, with slaveAddress 1, matches.
            FdtXmlElement modbusBus = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:UserDefinedBus/*[@slaveAddress != \"999\"]");
            System.Diagnostics.Debug.Assert(modbusBus != null);
            modbusBus.SetAttribute("slaveAddress", modbusAddr);
        }

        /// <summary>
        /// Copy changes from BusinfromationParameter-DOM to DTM data.
        /// Here only changes in modbusAddress must be recognized.
        /// Other bus parameters data hasn't to be stored in DTM.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        /// <param name="result">Error description of changes.</param>
        /// <param name="addressChanged">Trigger for sending notification.</param>
        /// <returns>true if DTM data was changed.</returns>
        public override bool SetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData, ref string result, ref bool addressChanged)
        {
            bool dataChanged = true;

            String modbusOldAddress = deviceData.GetVariable("ModbusAddress").ValueStr;

            FdtXmlElement modbusBus = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:UserDefinedBus/*[@slaveAddress != \"999\"]");
            System.Diagnostics.Debug.Assert(modbusBus != null);
            String modbusNewAddress = (modbusBus).GetAttribute("slaveAddress");

            if (modbusOldAddress != modbusNewAddress)
            {
                // ModbusAddress is always updated. TargetAddress and the notification flag depend
                // on the parent check below.
                deviceData.GetVariable("ModbusAddress").ValueStr = modbusNewAddress;

                UInt32 vendor_id;
                UInt32 device_type;
                string revSpecFileName;
                string systemTag = ParentDtm.GetParentDtmSystemTag(context);
                try
                {
                    ParentDtm.GetParentDtmDeviceTypeId(context, systemTag, out vendor_id, out device_type, out revSpecFileName);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("Error in GetParentDtmDeviceTypeId(): " + e.Message + " in " + e.Source);
                    // If the parent lookup throws, the zeroed values make the comparison below
                    // fail, so TargetAddress is updated as for any other parent.
                    vendor_id = 0;
                    device_type = 0;
                    revSpecFileName = "";
                }
                // For this parent type with an empty revision file name, TargetAddress stays as it
                // is and no address change is signalled. dataChanged is still set.
                if (vendor_id == 98 && device_type == 240000 && revSpecFileName == "")
                {
                    // nop
                }
                else
                {
                    deviceData.GetVariable("TargetAddress").ValueStr = modbusNewAddress;
                    addressChanged = true;
                }
                dataChanged = true;
            }
            else
            {
                dataChanged = false;
            }

            return dataChanged;
        }
    }

    /// <summary>
    /// Special implementation for device Bus.
    /// </summary>
    public class BusinfoHandlerDummy : BusinfoHandler
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeInfo">DeviceType TypeInfo.</param>
        /// <param name="context">DtmContext.</param>
        public BusinfoHandlerDummy(VvoDeviceTypeInfo typeInfo, DtmContext context) 
            : base(typeInfo, context) 
        { }

        /// <summary>
        /// Provides a template for the BusinformationParameter-DOM.
        /// </summary>
        /// <returns>BusInformation XML-Template for descriptor GetParameters()</returns>
        public override String GetXmlTemplate()
        {
            // This variant supplies an empty template, and its other two methods leave both the
            // DOM and the data untouched.
            return "";
        }

        /// <summary>
        /// Copy values from DTM data to Businformation-Dom.
        /// Nothing to do here.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        public override void GetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData)
        {
        }

        /// <summary>
        /// Copy changes from BusinfromationParameter-DOM to DTM data.
        /// Nothing to do here.
        /// </summary>
        /// <param name="parameterDom">BusInformationDom.</param>
        /// <param name="deviceData">DTM data.</param>
        /// <param name="result">Error description of changes.</param>
        /// <param name="addressChanged">Trigger for sending notification.</param>
        /// <returns>true if DTM data was changed.</returns>
        public override bool SetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData, ref string result, ref bool addressChanged)
        {
            bool dataChanged = true;

            // A change is always reported even though nothing is copied.
            return dataChanged;
        }
    }

    /// <summary>
    /// Special implementation for device bus.
    /// </summary>
    public class BusinfoHandlerPradT : BusinfoHandlerHART
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeInfo">DeviceType TypeInfo.</param>
        /// <param name="context">DtmContext.</param>
        public BusinfoHandlerPradT(VvoDeviceTypeInfo typeInfo, DtmContext context) 
            : base(typeInfo, context)
        { }
    }
}
