/*
 * Holds the settings of one device type and turns them into an fdt:DtmDeviceType XML fragment. The
 * scalar settings are kept as XML attributes and the nested fieldbus and channel data as child
 * elements. GetXmlStructure builds the fragment as a string and leaves the descriptor and
 * deviceTypeInformation values empty. CompleteXmlDocument then fills those attributes on an
 * already parsed element, from a text lookup or the stored descriptor text, and for PB interfaces
 * from a GSD file on disk. The constructor sets the defaults that remain when a deserialized
 * document omits an attribute, and Clone copies the settings into a new instance.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// Each scalar property with [XmlAttribute] is stored as an XML attribute named after the
    /// property. fieldbusInformation and CommChannels are stored as child elements. VendorPrefix
    /// carries [XmlIgnore], so it is never written or read by the XmlSerializer.
    /// </summary>
    [Serializable]
	public class DeviceTypeInfo
    {
        /// <summary>
        /// Written by GetXmlStructure as the name attribute of fdt:VersionInformation.
        /// </summary>
        string name;

        [System.Xml.Serialization.XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        /// <summary>
        /// Set to false in the constructor, so a deserialized document without an Enabled attribute
        /// yields a disabled entry.
        /// </summary>
        bool enabled;

        [System.Xml.Serialization.XmlAttribute]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        string progId;

        [System.Xml.Serialization.XmlAttribute]
        public string ProgId
        {
            get { return progId; }
            set { progId = value; }
        }

        /// <summary>
        /// GetXmlStructure appends this after vendorPrefix to form the vendor attribute. With
        /// vendorPrefix "" and vendorName "Acme", the attribute is "Acme".
        /// </summary>
        string vendorName;

        [System.Xml.Serialization.XmlAttribute]
        public string VendorName
        {
            get { return vendorName; }
            set { vendorName = value; }
        }

        string vendorToken;

        [System.Xml.Serialization.XmlAttribute]
        public string VendorToken
        {
            get { return vendorToken;  }
            set { vendorToken = value; }
        }


        /// <summary>
        /// Written unchanged as the version attribute of fdt:VersionInformation.
        /// </summary>
        string typeVersion;

        [System.Xml.Serialization.XmlAttribute]
        public string TypeVersion
        {
            get { return typeVersion; }
            set { typeVersion = value; }
        }

        /// <summary>
        /// Written unchanged as the manufacturerId attribute. Only the exact strings "98" and
        /// "5654347" also make GetXmlStructure emit subDeviceType.
        /// </summary>
        string manufacturerId;

        [System.Xml.Serialization.XmlAttribute]
        public string ManufacturerId
        {
            get { return manufacturerId; }
            set { manufacturerId = value; }
        }

        string deviceTypeId;

        [System.Xml.Serialization.XmlAttribute]
        public string DeviceTypeId
        {
            get { return deviceTypeId; }
            set { deviceTypeId = value; }
        }

        string devicesCfgEntry;

        [System.Xml.Serialization.XmlAttribute]
        public string DevicesCfgEntry
        {
            get { return devicesCfgEntry; }
            set { devicesCfgEntry = value; }
        }

        /// <summary>
        /// Emitted only for the two manufacturer ids tested in GetXmlStructure. For any other id it
        /// is ignored when the XML is built.
        /// </summary>
        string subDeviceType;

        [System.Xml.Serialization.XmlAttribute]
        public string SubDeviceType
        {
            get { return subDeviceType; }
            set { subDeviceType = value; }
        }

        string deviceDescriptionPostfix;

        [System.Xml.Serialization.XmlAttribute]
        public string DeviceDescriptionPostfix
        {
            get { return deviceDescriptionPostfix; }
            set { deviceDescriptionPostfix = value; }
        }

        /// <summary>
        /// Defaults to the empty string, not null, so a document that omits FunctionNamespace still
        /// yields a non-null value.
        /// </summary>
        string functionNamespace;

        [System.Xml.Serialization.XmlAttribute]
        public string FunctionNamespace
        {
            get { return functionNamespace; }
            set { functionNamespace = value; }
        }

        /// <summary>
        /// Key passed to TextProvider.Text by CompleteXmlDocument when useDtmInfoTypeDescriptorText
        /// is false.
        /// </summary>
        string typeDescriptorTextId;

        [System.Xml.Serialization.XmlAttribute]
        public string TypeDescriptorTextId
        {
            get { return typeDescriptorTextId; }
            set { typeDescriptorTextId = value; }
        }

        /// <summary>
        /// The field name differs from its property. The XML attribute takes the property name,
        /// DtmInfoTypeDescriptorText. CompleteXmlDocument uses this text as the descriptor when
        /// useDtmInfoTypeDescriptorText is true.
        /// </summary>
        string infoTypeDescriptorText;

        [System.Xml.Serialization.XmlAttribute]
        public string DtmInfoTypeDescriptorText
        {
            get
            {
                return infoTypeDescriptorText;
            }
            set
            {
                infoTypeDescriptorText = value;
            }
        }

        /// <summary>
        /// Written as the classificationId attribute of fdt:DtmDeviceType.
        /// </summary>
        string fdtClassificationId;

        [System.Xml.Serialization.XmlAttribute]
        public string FdtClassificationId
        {
            get { return fdtClassificationId;  }
            set { fdtClassificationId = value; }
        }

        /// <summary>
        /// File name resolved under the "gsd\" folder of dtmPath. CompleteXmlDocument reads it only
        /// when fieldbusInterface is "PB".
        /// </summary>
        string yGsdFile;

        [System.Xml.Serialization.XmlAttribute]
        public string YGsdFile
        {
            get { return yGsdFile; }
            set { yGsdFile = value; }
        }

        string gsdFile;

        [System.Xml.Serialization.XmlAttribute]
        public string GsdFile
        {
            get { return gsdFile; }
            set { gsdFile = value; }
        }

        /// <summary>
        /// Compared ordinally with "PB" in both XML methods, so "pb" or " PB" does not take the GSD
        /// branches.
        /// </summary>
        string fieldbusInterface;

        [System.Xml.Serialization.XmlAttribute]
        public string FieldbusInterface
        {
            get { return fieldbusInterface; }
            set { fieldbusInterface = value; }
        }

        /// <summary>
        /// Joined to installPath as "icons\" + iconFile for the DeviceIcon path attribute.
        /// </summary>
        string iconFile;

        [System.Xml.Serialization.XmlAttribute]
        public string IconFile
        {
            get { return iconFile; }
            set { iconFile = value; }
        }

        string deviceBitmapFile;

        [System.Xml.Serialization.XmlAttribute]
        public string DeviceBitmapFile
        {
            get { return deviceBitmapFile; }
            set { deviceBitmapFile = value; }
        }

        string exportedVariablesReference;

        [System.Xml.Serialization.XmlAttribute]
        public string ExportedVariablesReference
        {
            get { return exportedVariablesReference; }
            set { exportedVariablesReference = value; }
        }

        string singleDeviceParameterReference;

        [System.Xml.Serialization.XmlAttribute]
        public string SingleDeviceParameterReference
        {
            get { return singleDeviceParameterReference; }
            set { singleDeviceParameterReference = value; }
        }

        /// <summary>
        /// A semicolon-separated list. GetXmlStructure writes each entry as one fdt:LanguageId
        /// element, so the seven-entry default yields seven elements.
        /// </summary>
        string supportedLanguages;

        [System.Xml.Serialization.XmlAttribute]
        public string SupportedLanguages
        {
            get { return supportedLanguages; }
            set { supportedLanguages = value; }
        }

        string singleInstanceParameterReference;

        [System.Xml.Serialization.XmlAttribute]
        public string SingleInstanceParameterReference
        {
            get { return singleInstanceParameterReference; }
            set { singleInstanceParameterReference = value; }
        }

        string fieldbusInfoReference;

        [System.Xml.Serialization.XmlAttribute]
        public string FieldbusInfoReference
        {
            get { return fieldbusInfoReference; }
            set { fieldbusInfoReference = value; }
        }

        string commChannelInfoReference;

        [System.Xml.Serialization.XmlAttribute]
        public string CommChannelInfoReference
        {
            get { return commChannelInfoReference; }
            set { commChannelInfoReference = value; }
        }

        /// <summary>
        /// Must equal one of the case labels in GetXmlStructure's switch, with exact spelling and
        /// case. Any other value, including null, adds no required bus category.
        /// </summary>
        string reqProtocolsReference;

        [System.Xml.Serialization.XmlAttribute]
        public string ReqProtocolsReference
        {
            get { return reqProtocolsReference; }
            set { reqProtocolsReference = value; }
        }

        /// <summary>
        /// The XML builders do not read this flag. They take an fdt121Frame argument instead, so
        /// the caller decides which frame variant is emitted.
        /// </summary>
        bool isFdt121;

        [System.Xml.Serialization.XmlAttribute]
        public bool IsFdt121
        {
            get { return isFdt121; }
            set { isFdt121 = value; }
        }

        string deviceCapsReference;

        [System.Xml.Serialization.XmlAttribute]
        public string DeviceCapsReference
        {
            get { return deviceCapsReference; }
            set { deviceCapsReference = value; }
        }

        string generation;

        [System.Xml.Serialization.XmlAttribute]
        public string Generation
        {
            get { return generation; }
            set { generation = value; }
        }

        string helpfile;

        [System.Xml.Serialization.XmlAttribute]
        public string Helpfile
        {
            get { return helpfile; }
            set { helpfile = value; }
        }

        string deviceType_Sirius;

        [System.Xml.Serialization.XmlAttribute]
        public string DeviceTypeSirius
        {
            get { return this.deviceType_Sirius; }
            set { this.deviceType_Sirius = value; }
        }

        /// <summary>
        /// Defaults to "export" when the attribute is absent from the deserialized document.
        /// </summary>
        string exportFileExtension;

        [System.Xml.Serialization.XmlAttribute]
        public string ExportFileExtension
        {
            get { return this.exportFileExtension; }
            set { this.exportFileExtension = value; }
        }

        string deviceIdentificationInformation;

        [System.Xml.Serialization.XmlAttribute]
        public string DeviceIdentificationInformation
        {
            get { return this.deviceIdentificationInformation; }
            set { this.deviceIdentificationInformation = value; }
        }

        /// <summary>
        /// Written as dtmDevTypeID only when GetXmlStructure is called with fdt121Frame true. Its
        /// default is the same string that GetXmlStructure uses as the VVO bus category id.
        /// </summary>
        string fdt121dtmDevTypeUuid;

        [System.Xml.Serialization.XmlAttribute]
        public string Fdt121DtmDevTypeUuid
        {
            get { return this.fdt121dtmDevTypeUuid; }
            set { this.fdt121dtmDevTypeUuid = value; }
        }

        string suiteDeviceName;

        [System.Xml.Serialization.XmlAttribute]
        public string SuiteDeviceName
        {
            get { return suiteDeviceName; }
            set { suiteDeviceName = value; }
        }

        string additionalPatches;

        [System.Xml.Serialization.XmlAttribute]
        public string AdditionalPatches
        {
            get { return additionalPatches; }
            set { additionalPatches = value; }
        }

        bool buildDevice;

        [System.Xml.Serialization.XmlAttribute]
        public bool BuildDevice
        {
            get { return buildDevice; }
            set { buildDevice = value; }
        }

        /// <summary>
        /// Defaults to "HART" when the attribute is absent.
        /// </summary>
        string unitTable;

        [System.Xml.Serialization.XmlAttribute]
        public string UnitTable
        {
            get { return unitTable; }
            set { unitTable = value; }
        }


        bool approvalWHG;

        [System.Xml.Serialization.XmlAttribute]
        public bool ApprovalWHG
        {
            get { return approvalWHG; }
            set { approvalWHG = value; }
        }

        bool approvalSIL;

        [System.Xml.Serialization.XmlAttribute]
        public bool ApprovalSIL
        {
            get { return approvalSIL;  }
            set { approvalSIL = value; }
        }

        string dd_Code_PagesPrefix = string.Empty;

        [System.Xml.Serialization.XmlAttribute]
        public string DD_Code_PagesPrefix
        {
            get { return dd_Code_PagesPrefix;  }
            set { dd_Code_PagesPrefix = value; }
        }

        string note;

        [System.Xml.Serialization.XmlAttribute]
        public string Note
        {
            get { return note; }
            set { note = value; }
        }


        string gsd_BitmapDevice;

        [System.Xml.Serialization.XmlAttribute]
        public string GSD_BitmapDevice
        {
            get { return gsd_BitmapDevice; }
            set { gsd_BitmapDevice = value; }
        }

        string gsd_BitmapDiag;

        [System.Xml.Serialization.XmlAttribute]
        public string GSD_BitmapDiag
        {
            get { return gsd_BitmapDiag; }
            set { gsd_BitmapDiag = value; }
        }

        string gsd_BitmapSF;

        [System.Xml.Serialization.XmlAttribute]
        public string GSD_BitmapSF
        {
            get { return gsd_BitmapSF; }
            set { gsd_BitmapSF = value; }
        }

        string pdm_ObjectType;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_ObjectType
        {
            get { return pdm_ObjectType; }
            set { pdm_ObjectType = value; }
        }

        string pdm_Class;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_Class
        {
            get { return pdm_Class; }
            set { pdm_Class = value; }
        }

        string pdm_Subclass;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_Subclass
        {
            get { return pdm_Subclass; }
            set { pdm_Subclass = value; }
        }

        string pdm_Subclass2;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_Subclass2
        {
            get { return pdm_Subclass2; }
            set { pdm_Subclass2 = value; }
        }

        string pdm_ObjectType_Second;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_ObjectType_Second
        {
            get { return pdm_ObjectType_Second; }
            set { pdm_ObjectType_Second = value; }
        }

        string pdm_Class_Second;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_Class_Second
        {
            get { return pdm_Class_Second; }
            set { pdm_Class_Second = value; }
        }

        string pdm_Subclass_Second;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_Subclass_Second
        {
            get { return pdm_Subclass_Second; }
            set { pdm_Subclass_Second = value; }
        }

        string pdm_Subclass2_Second;

        [System.Xml.Serialization.XmlAttribute]
        public string PDM_Subclass2_Second
        {
            get { return pdm_Subclass2_Second; }
            set { pdm_Subclass2_Second = value; }
        }

        /// <summary>
        /// Not serialized, so after deserialization it keeps the constructor's "" until code sets
        /// it. GetXmlStructure prepends it to vendorName in the vendor attribute.
        /// </summary>
        string vendorPrefix;

        [System.Xml.Serialization.XmlIgnore]
        public string VendorPrefix
        {
            get { return vendorPrefix;  }
            set { vendorPrefix = value; }
		}

        /// <summary>
        /// The XmlSerializer picks the element name from the runtime type of the stored object. On
        /// reading, that element name decides which of the listed types is created. A value of a
        /// type not listed here cannot be serialized.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(typeof(FieldbusInfoPB))]
        [System.Xml.Serialization.XmlElementAttribute(typeof(FieldbusInfo))]
        [System.Xml.Serialization.XmlElementAttribute(typeof(FieldbusInfoHART))]
        [System.Xml.Serialization.XmlElementAttribute(typeof(FieldbusInfoModbus))]
        public FieldbusInfo fieldbusInformation;

        /// <summary>
        /// Each entry adds a "supported" bus category in GetXmlStructure. The constructor starts it
        /// as an empty array, so an instance without channels adds none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(typeof(CommChannelInfo))]
        public CommChannelInfo[] CommChannels;

        /// <summary>
        /// Defaults to true when the attribute is absent.
        /// </summary>
        bool showSubDeviceType;

        [System.Xml.Serialization.XmlAttribute]
        public bool ShowSubDeviceType
        {
            get         { return showSubDeviceType; }
            set         { showSubDeviceType = value; }
        }

        /// <summary>
        /// The XmlSerializer needs this public parameterless constructor and runs it before
        /// applying attributes. The values set here are therefore the defaults for every attribute
        /// a document leaves out. Strings set to "" here produce empty values rather than null.
        /// </summary>
        public DeviceTypeInfo()
        {
            vendorToken                = "";
            enabled          = false;

            functionNamespace = "";
            fieldbusInformation = null;
            CommChannels = new CommChannelInfo[0];
            generation = "";
            exportFileExtension = "export";

            singleInstanceParameterReference = "";
            singleDeviceParameterReference = "";
            supportedLanguages = "1031;1033;1034;1036;1040;1043;1049";

            fdt121dtmDevTypeUuid = "41AC4930-B617-11D4-9393-004033A0F806";

            vendorPrefix = "";
            deviceType_Sirius = "";

            suiteDeviceName = "";

            additionalPatches = "";
            buildDevice = true;
            unitTable = "HART";
            showSubDeviceType = true;
            devicesCfgEntry = "";

            approvalSIL = false;
            approvalWHG = false;
            dd_Code_PagesPrefix = string.Empty;
            infoTypeDescriptorText = "";
            note = "";

            gsd_BitmapDevice = "";
            gsd_BitmapDiag = "";
            gsd_BitmapSF = "";
        }

        /// <summary>
        /// Fills in the placeholders that GetXmlStructure leaves empty, on an element already
        /// parsed from that string. The descriptor goes on fdt:VersionInformation.
        /// deviceTypeInformation receives either GSD file content (PB) or the descriptor (other
        /// interfaces). deviceTypeInformationPath is updated only if the element already carries
        /// it.
        /// </summary>
        public void CompleteXmlDocument(System.Xml.XmlElement deviceType, System.Xml.XmlNamespaceManager namespaceManager, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider text, string dtmPath, bool useDtmInfoTypeDescriptorText)
        {
            // namespaceManager must map the "fdt" prefix, and deviceType must contain an
            // fdt:VersionInformation child. Otherwise SelectSingleNode returns null and the
            // SetAttribute call below throws.
            System.Xml.XmlElement versionInformation = (System.Xml.XmlElement)deviceType.SelectSingleNode("fdt:VersionInformation", namespaceManager);
            string descriptor;
            // The flag picks the descriptor source. True uses the stored descriptor text. False
            // looks up typeDescriptorTextId in the TextProvider.
            if (useDtmInfoTypeDescriptorText)
                descriptor = this.DtmInfoTypeDescriptorText;
            else
                descriptor = text.Text(this.typeDescriptorTextId);
            versionInformation.SetAttribute("descriptor", descriptor);

            // For PB the GSD file supplies deviceTypeInformation. For every other interface the
            // descriptor text is used instead, so both attributes end up with the same value.
            if (fieldbusInterface == "PB")
            {
                // With an empty yGsdFile the PB branch changes nothing, and deviceTypeInformation
                // keeps whatever value the parsed element already had.
                if (yGsdFile != "")
                {
                    // For dtmPath "C:\dtm" and yGsdFile "a.gsd" this gives "C:\dtm\gsd\a.gsd".
                    string fileName = System.IO.Path.Combine(dtmPath, "gsd\\" + yGsdFile);
                    // If the file is missing, deviceTypeInformation is left unchanged, but the
                    // path attribute below is still set.
                    if (System.IO.File.Exists(fileName))
                    {
                        System.IO.StreamReader f = System.IO.File.OpenText(fileName);
                        string gsdContent = f.ReadToEnd();
                        f.Close();

                        // The whole file text becomes one attribute value. XmlElement escapes any
                        // markup characters it contains when the document is saved.
                        deviceType.SetAttribute("deviceTypeInformation", gsdContent);
                    }

                    // GetXmlStructure emits this attribute only for an FDT 1.2.1 frame with a PB
                    // interface. Testing for it here keeps the other frames from gaining an
                    // attribute they never declared.
                    if (deviceType.Attributes.GetNamedItem("deviceTypeInformationPath") != null)
                        deviceType.SetAttribute("deviceTypeInformationPath", System.IO.Path.Combine(dtmPath, "gsd\\" + yGsdFile));
                }
            }
            else
                deviceType.SetAttribute("deviceTypeInformation", descriptor);
        }

        /// <summary>
        /// Builds the fdt:DtmDeviceType element as an XML string. It holds the device ids, version
        /// information, supported languages, bus categories and icon path. deviceTypeInformation,
        /// the optional deviceTypeInformationPath and descriptor are written empty, and
        /// CompleteXmlDocument fills them later.
        /// </summary>
        public string GetXmlStructure(string installPath, bool fdt121Frame)
        {
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_DeviceType = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:DtmDeviceType");
            fdt_Xml_DeviceType.AddAttribute("manufacturerId", this.manufacturerId);
            fdt_Xml_DeviceType.AddAttribute("deviceTypeId",   this.deviceTypeId);
			// Only these two exact manufacturer id strings cause a subDeviceType attribute. For
			// any other id the attribute is omitted entirely, not written empty.
			if (this.manufacturerId == "98"
				|| this.manufacturerId == "5654347"
				) {
                fdt_Xml_DeviceType.AddAttribute("subDeviceType", this.subDeviceType);
			}
            // Empty placeholder that CompleteXmlDocument overwrites with GSD content or the
            // descriptor.
            fdt_Xml_DeviceType.AddAttribute("deviceTypeInformation", "");
            // Both conditions are needed. The path placeholder exists only in the FDT 1.2.1 frame
            // and only for PB, and CompleteXmlDocument updates it only where it exists.
            if (fdt121Frame && this.fieldbusInterface == "PB")
                fdt_Xml_DeviceType.AddAttribute("deviceTypeInformationPath", "");
            fdt_Xml_DeviceType.AddAttribute("classificationId", this.fdtClassificationId);
            // The dtmDevTypeID pair is emitted only for the FDT 1.2.1 frame. The version is always
            // the literal "0".
            if (fdt121Frame)
            {
                fdt_Xml_DeviceType.AddAttribute("dtmDevTypeID", fdt121dtmDevTypeUuid);
                fdt_Xml_DeviceType.AddAttribute("dtmDevTypeIDVersion", "0");
            }

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_VersionInformation = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:VersionInformation");
            fdt_Xml_VersionInformation.AddAttribute("name",    name);
            fdt_Xml_VersionInformation.AddAttribute("vendor",  vendorPrefix + vendorName);
            fdt_Xml_VersionInformation.AddAttribute("version", typeVersion);
            // Empty descriptor placeholder that CompleteXmlDocument fills in.
            fdt_Xml_VersionInformation.AddAttribute("descriptor", "");
            fdt_Xml_DeviceType.AddElement(fdt_Xml_VersionInformation);

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_SupportedLanguages = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:SupportedLanguages");
            // Split keeps empty entries. "1031;1033" gives two LanguageId elements, while "1031;"
            // or "" also yields one element with an empty languageId. A null supportedLanguages
            // throws here, but the constructor default prevents that unless it is set to null
            // later.
            string[] languages = supportedLanguages.Split(new char[] { ';' });
            for (int i = 0; i < languages.Length; i++)
                fdt_Xml_SupportedLanguages.AddElement("<fdt:LanguageId languageId=\"#\"/>".Replace("#", languages[i]));
            fdt_Xml_DeviceType.AddElement(fdt_Xml_SupportedLanguages);

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BusCategories = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategories");


            // All eight protocol categories are built up front. The switch below appends only the
            // ones named by reqProtocolsReference, and each of these is marked "required".
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_VVO = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_VVO.AddAttribute("busCategory", "41AC4930-B617-11D4-9393-004033A0F806");
            fdt_Xml_BC_VVO.AddAttribute("busCategoryName", "VVO Protocol");
            fdt_Xml_BC_VVO.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_ProTrac = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_ProTrac.AddAttribute("busCategory", "41378B71-3397-464E-8F7F-212F26E186A7");
            fdt_Xml_BC_ProTrac.AddAttribute("busCategoryName", "ProTrac Protocol");
            fdt_Xml_BC_ProTrac.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_USB = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_USB.AddAttribute("busCategory", "411889E3-0E58-4CDE-8125-DDD9D6F948A9");
            fdt_Xml_BC_USB.AddAttribute("busCategoryName", "VVO USB Protocol");
            fdt_Xml_BC_USB.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_WIRELESS = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_WIRELESS.AddAttribute("busCategory", "41188A3E-FFBD-4400-BCDA-5DC075C16A97");
            fdt_Xml_BC_WIRELESS.AddAttribute("busCategoryName", "wireless communication");
            fdt_Xml_BC_WIRELESS.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_HART = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_HART.AddAttribute("busCategory", "036D1498-387B-11D4-86E1-00E0987270B9");
            fdt_Xml_BC_HART.AddAttribute("busCategoryName", "HART");
            fdt_Xml_BC_HART.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_PB = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_PB.AddAttribute("busCategory", "036D1499-387B-11D4-86E1-00E0987270B9");
            fdt_Xml_BC_PB.AddAttribute("busCategoryName", "PROFIBUS DP/V1");
            fdt_Xml_BC_PB.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_FF = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_FF.AddAttribute("busCategory", "036D1691-387B-11D4-86E1-00E0987270B9");
            fdt_Xml_BC_FF.AddAttribute("busCategoryName", "FF H1");
            fdt_Xml_BC_FF.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_Modbus = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
            fdt_Xml_BC_Modbus.AddAttribute("busCategory", "59629A40-285F-11DB-A98B-0800200C9A66");
            fdt_Xml_BC_Modbus.AddAttribute("busCategoryName", "Modbus over Serial Line");
            fdt_Xml_BC_Modbus.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");


            // Exact string match. The order of categories in the output follows the order of the
            // name in the label: "PB+VVO" emits PB then VVO. "VVO+USB" and "USB+MODBUS" are
            // separate labels, so a reordered spelling matches nothing.
            switch (reqProtocolsReference)
            {
                case "HART+VVO":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_HART);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    break;
                case "PB+VVO":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_PB);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    break;
                case "FF+VVO":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_FF);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    break;
                case "HART":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_HART);
                    break;
                case "VVO":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    break;
                case "USB+MODBUS":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_USB);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_Modbus);
                    break;
                case "VVO+USB":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_USB);
                    break;
                case "VVO+WIRELESS":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_WIRELESS);
                    break;
                case "FF":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_FF);
                    break;
                case "PB":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_PB);
                    break;
                case "HART+VVO+ProTrac":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_HART);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_ProTrac);
                    break;
                case "FF+VVO+ProTrac":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_FF);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_ProTrac);
                    break;
                case "PB+VVO+ProTrac":
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_PB);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_VVO);
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_ProTrac);
                    break;
            }
            // Runs after the required categories, so channel-derived entries always follow them in
            // fdt:BusCategories. The null check covers a null array, while an empty array skips
            // the loop either way.
            if (this.CommChannels != null && this.CommChannels.Length > 0)
            {
                foreach (CommChannelInfo item in this.CommChannels)
                {
                    ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_BC_CCH = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:BusCategory");
                    // Only the first supported protocol of each channel is used, so each channel
                    // must have at least one. Two channels with the same first protocol produce
                    // two identical BusCategory elements.
                    fdt_Xml_BC_CCH.AddAttribute("busCategory", item.supportedProtocols[0]);
                    fdt_Xml_BC_CCH.AddAttribute("busCategoryName", ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtConst.ProtocolName(item.supportedProtocols[0]));
                    // Channel categories are marked "supported", unlike the fixed categories
                    // above, which are "required".
                    fdt_Xml_BC_CCH.AddElement("<fdt:CommunicationTypeEntry communicationType=\"supported\"/>");
                    fdt_Xml_BusCategories.AddElement(fdt_Xml_BC_CCH);
                }
            }

            fdt_Xml_DeviceType.AddElement(fdt_Xml_BusCategories);

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement fdt_Xml_DeviceIcon = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("fdt:DeviceIcon");
            // For installPath "C:\dtm" and iconFile "dev.ico" the path is "C:\dtm\icons\dev.ico".
            fdt_Xml_DeviceIcon.AddAttribute("path", System.IO.Path.Combine(installPath, "icons\\" + iconFile));
            fdt_Xml_DeviceType.AddElement(fdt_Xml_DeviceIcon);
            // Returns the markup string, not a node. The caller must parse it into an XmlElement
            // before CompleteXmlDocument can fill the placeholders.
            return fdt_Xml_DeviceType.XML;
        }

        /// <summary>
        /// Starts from a freshly constructed instance and copies fields one at a time. A field
        /// added to the class but not added here keeps the constructor default in the copy.
        /// </summary>
        public DeviceTypeInfo Clone()
        {
            DeviceTypeInfo deviceTypeInfo = new DeviceTypeInfo();
            deviceTypeInfo.name = this.name;
            deviceTypeInfo.vendorName = this.vendorName;
            deviceTypeInfo.vendorToken = this.vendorToken;
            deviceTypeInfo.typeVersion = this.typeVersion;
            deviceTypeInfo.manufacturerId = this.manufacturerId;
            deviceTypeInfo.deviceTypeId = this.deviceTypeId;
            deviceTypeInfo.devicesCfgEntry = this.devicesCfgEntry;
            deviceTypeInfo.subDeviceType = this.subDeviceType;
            deviceTypeInfo.deviceDescriptionPostfix = this.deviceDescriptionPostfix;
            deviceTypeInfo.typeDescriptorTextId = this.typeDescriptorTextId;
            deviceTypeInfo.infoTypeDescriptorText = this.infoTypeDescriptorText;
            deviceTypeInfo.fdtClassificationId = this.fdtClassificationId;
            deviceTypeInfo.yGsdFile = this.yGsdFile;
            deviceTypeInfo.gsdFile = this.gsdFile;
            deviceTypeInfo.fieldbusInterface = this.fieldbusInterface;
            deviceTypeInfo.iconFile = this.iconFile;
            deviceTypeInfo.deviceBitmapFile = this.deviceBitmapFile;
            deviceTypeInfo.exportedVariablesReference = this.exportedVariablesReference;
            deviceTypeInfo.singleDeviceParameterReference = this.singleDeviceParameterReference;
            deviceTypeInfo.singleInstanceParameterReference = this.singleInstanceParameterReference;
            deviceTypeInfo.fieldbusInfoReference = this.fieldbusInfoReference;
            deviceTypeInfo.commChannelInfoReference = this.commChannelInfoReference;
            deviceTypeInfo.deviceCapsReference = this.deviceCapsReference;
            deviceTypeInfo.reqProtocolsReference = this.reqProtocolsReference;
            deviceTypeInfo.isFdt121 = this.isFdt121;
            deviceTypeInfo.progId = this.progId;
            deviceTypeInfo.enabled = this.enabled;
            deviceTypeInfo.functionNamespace = this.functionNamespace;
            deviceTypeInfo.generation = this.generation;
            deviceTypeInfo.helpfile = this.helpfile;
            deviceTypeInfo.deviceType_Sirius = this.deviceType_Sirius;
            deviceTypeInfo.exportFileExtension = this.exportFileExtension;
            deviceTypeInfo.supportedLanguages = this.supportedLanguages;
            deviceTypeInfo.deviceIdentificationInformation = this.deviceIdentificationInformation;
            deviceTypeInfo.fdt121dtmDevTypeUuid = this.fdt121dtmDevTypeUuid;
            deviceTypeInfo.suiteDeviceName = this.suiteDeviceName;
            deviceTypeInfo.additionalPatches = this.additionalPatches;
            deviceTypeInfo.buildDevice = this.buildDevice;
            deviceTypeInfo.unitTable = this.unitTable;
            deviceTypeInfo.approvalWHG = this.approvalWHG;
            deviceTypeInfo.approvalSIL = this.approvalSIL;
            deviceTypeInfo.dd_Code_PagesPrefix = this.dd_Code_PagesPrefix;
            deviceTypeInfo.note = this.note;
            deviceTypeInfo.pdm_ObjectType = this.pdm_ObjectType;
            deviceTypeInfo.pdm_Class = this.pdm_Class;
            deviceTypeInfo.pdm_Subclass = this.pdm_Subclass;
            deviceTypeInfo.pdm_Subclass2 = this.pdm_Subclass2;
            deviceTypeInfo.pdm_ObjectType_Second = this.pdm_ObjectType_Second;
            deviceTypeInfo.pdm_Class_Second = this.pdm_Class_Second;
            deviceTypeInfo.pdm_Subclass_Second = this.pdm_Subclass_Second;
            deviceTypeInfo.pdm_Subclass2_Second = this.pdm_Subclass2_Second;
            deviceTypeInfo.gsd_BitmapDevice = this.gsd_BitmapDevice;
            deviceTypeInfo.gsd_BitmapDiag = this.gsd_BitmapDiag;
            deviceTypeInfo.gsd_BitmapSF = this.gsd_BitmapSF;
            // VendorPrefix is not serialized, so this copy is the only way a clone keeps a prefix
            // set in code.
            deviceTypeInfo.vendorPrefix = this.vendorPrefix;
            // These two are copied by reference. The clone shares the same fieldbus object and the
            // same CommChannels array, so a change made through one instance is visible through
            // the other.
            deviceTypeInfo.fieldbusInformation = this.fieldbusInformation;
            deviceTypeInfo.CommChannels = this.CommChannels;
            deviceTypeInfo.showSubDeviceType = this.showSubDeviceType;

            return deviceTypeInfo;
        }
    }
}
