/*
 * Holds one device type's settings as XML attributes, plus a polymorphic fieldbus element and a
 * list of communication channels, together with a name-keyed collection of such types.
 * XmlSerializer builds each VvoDeviceTypeInfo through the parameterless constructor, so its
 * defaults stay in force for any attribute the XML omits. Clone copies every field into a fresh
 * instance but shares the fieldbus object and the channel array. DeviceTypeInfoCollection wraps
 * CollectionBase with typed access and linear lookups by Name, by Name plus FDT version, and by
 * SuiteDeviceName plus fieldbus interface. Each lookup returns the first match in list order.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// Container for a device type
    /// </summary>
    [XmlType ("DeviceTypeInfo")]
    public class VvoDeviceTypeInfo
    {
        /// <summary>
        /// FDT versions
        /// </summary>
        public enum enFdtVersions
        {
            /// <summary>
            /// XmlSerializer writes and reads these member names, so the XML attribute must read
            /// FDT121 or FDT2 exactly. GetItemByNameAndFdtVersion also matches on these names
            /// through ToString.
            /// </summary>
            FDT121, //1.2.1
            FDT2
        }

        private string name;
        private string vendorName;
        private string vendorToken;
        private string typeVersion;
        private string manufacturerId;
        private string deviceTypeId;
        private string devicesCfgEntry;
        private string subDeviceType;
        private string deviceDescriptionPostfix;
        private string typeDescriptorTextId;
        private string infoTypeDescriptorText;
        private string fdtClassificationId;
        private string yGsdFile;
        private string gsdFile;
        private string fieldbusInterface;
        private string iconFile;
        private string deviceBitmapFile;
        private string exportedVariablesReference;
        private string singleDeviceParameterReference;
        private string singleInstanceParameterReference;
        private string fieldbusInfoReference;
        private string commChannelInfoReference;
        private string deviceCapsReference;
        private string reqProtocolsReference;
        /// <summary>
        /// Kept separately from fdtVersion, and neither setter updates the other. A type can
        /// therefore carry IsFdt121 false while FdtVersion stays at its FDT121 default.
        /// </summary>
        private bool isFdt121;
        private enFdtVersions fdtVersion;
        private string progId;
        private bool enabled;
        private string functionNamespace;
        private string generation;
        private string helpfile;
        private string deviceType_Sirius;
        private string exportFileExtension;
        private string supportedLanguages;
        private string deviceIdentificationInformation;
        private string fdt121dtmDevTypeUuid;
        private string suiteDeviceName;
        private string additionalPatches;
        private bool buildDevice;
        private string unitTable;
        private bool approvalWHG;
        private bool approvalSIL;
        private string dd_Code_PagesPrefix;
        private string note;

        /// <summary>
        /// XmlSerializer chooses which of the four listed classes to create from the element it
        /// finds. A subclass not listed here cannot be serialized through this field.
        /// </summary>
        [XmlElement(typeof(FieldbusInfoPB)),
        XmlElement(typeof(FieldbusInfo)),
        XmlElement(typeof(FieldbusInfoModbus)),
        XmlElement(typeof(FieldbusInfoHART))]
        public FieldbusInfo fieldbusInformation;

        /// <summary>
        /// With XmlElement on an array, the channels appear as repeated sibling elements directly
        /// inside the device type, with no wrapping element.
        /// </summary>
        [XmlElement(typeof(CommChannelInfo))]
        public CommChannelInfo[] CommChannels;
        private string gsd_BitmapDevice;
        private string gsd_BitmapDiag;
        private string gsd_BitmapSF;
        private string usedNavigationDefinition;
        private string usedPageDefinition;
        private string pdm_ObjectType;
        private string pdm_Class;
        private string pdm_Subclass;
        private string pdm_Subclass2;
        private string pdm_ObjectType_Second;
        private string pdm_Class_Second;
        private string pdm_Subclass_Second;
        private string pdm_Subclass2_Second;
        private string vendorPrefix;
        private bool showSubDeviceType;

        /// <summary>
        /// XmlSerializer calls this constructor before applying the attributes present in the XML,
        /// so each value set here is what an omitted attribute ends up as. Fields not set here,
        /// such as name, the ids, the file names and most references, stay null.
        /// </summary>
        public VvoDeviceTypeInfo()
        {
            // Set default values
            vendorToken = "";
            enabled = false;
            functionNamespace = "";
            fieldbusInformation = null;
            // An empty array rather than null, so code reading CommChannels on a fresh instance
            // can loop over it without a null check.
            CommChannels = new CommChannelInfo[0];
            generation = "";
            exportFileExtension = "export"; // Needed for IODD
            singleInstanceParameterReference = "";
            singleDeviceParameterReference = "";
            // A semicolon-separated list with the same default as
            // VvoDeviceTypeInfos.SupportedLanguages. Nothing here links the two, so changing one
            // leaves the other as it is.
            supportedLanguages = "1031;1033;1034;1036;1040;1043;1049";
			// Used when the XML supplies no Fdt121DtmDevTypeUuid attribute. The value is kept as
			// text and is not parsed here.
			fdt121dtmDevTypeUuid = "41AC4930-B617-11D4-9393-004033A0F806"; //PA/FF
            vendorPrefix = "";
            deviceType_Sirius = "";
            suiteDeviceName = "";
            additionalPatches = "";
            // BuildDevice and ShowSubDeviceType default to true while Enabled defaults to false. A
            // type read from XML without these attributes is therefore built but not enabled.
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
            // Matches the enum's first member, which is also what an unassigned enFdtVersions
            // field would hold.
            fdtVersion = enFdtVersions.FDT121;
            usedNavigationDefinition = string.Empty;
            usedPageDefinition = string.Empty;
        }

        #region Attributes
        /// <summary>
        /// Name is the key used by the collection's string indexer and by GetItemByName, compared
        /// case-sensitively. It need not be unique: GetItemsByName and GetItemByNameAndFdtVersion
        /// deal with duplicates, the latter telling them apart by FDT version.
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        [XmlAttribute]
        public string ProgId
        {
            get { return progId; }
            set { progId = value; }
        }

        [XmlAttribute]
        public string VendorName
        {
            get { return vendorName; }
            set { vendorName = value; }
        }

        [XmlAttribute]
        public string VendorToken
        {
            get { return vendorToken; }
            set { vendorToken = value; }
        }

        [XmlAttribute]
        public string TypeVersion
        {
            get { return typeVersion; }
            set { typeVersion = value; }
        }

        /// <summary>
        /// Ids are kept as text. VvoDeviceTypeInfos.GetDeviceType(int, int, string) compares them
        /// with the decimal ToString of its arguments, so only plain decimal text without leading
        /// zeros matches there.
        /// </summary>
        [XmlAttribute]
        public string ManufacturerId
        {
            get { return manufacturerId; }
            set { manufacturerId = value; }
        }

        [XmlAttribute]
        public string DeviceTypeId
        {
            get { return deviceTypeId; }
            set { deviceTypeId = value; }
        }

        [XmlAttribute]
        public string DevicesCfgEntry
        {
            get { return devicesCfgEntry; }
            set { devicesCfgEntry = value; }
        }

        /// <summary>
        /// Consulted only by the GetDeviceType overload that takes a non-empty sub device id.
        /// </summary>
        [XmlAttribute]
        public string SubDeviceType
        {
            get { return subDeviceType; }
            set { subDeviceType = value; }
        }

        /// <summary>
        /// VvoDeviceTypeInfos.GetDeviceType(string) looks a type up by this value, taking the first
        /// exact, case-sensitive match.
        /// </summary>
        [XmlAttribute]
        public string DeviceDescriptionPostfix
        {
            get { return deviceDescriptionPostfix; }
            set { deviceDescriptionPostfix = value; }
        }

        [XmlAttribute]
        public string FunctionNamespace
        {
            get { return functionNamespace; }
            set { functionNamespace = value; }
        }

        [XmlAttribute]
        public string TypeDescriptorTextId
        {
            get { return typeDescriptorTextId; }
            set { typeDescriptorTextId = value; }
        }

        [XmlAttribute]
        public string DtmInfoTypeDescriptorText
        {
            get { return infoTypeDescriptorText; }
            set { infoTypeDescriptorText = value; }
        }

        [XmlAttribute]
        public string FdtClassificationId
        {
            get { return fdtClassificationId; }
            set { fdtClassificationId = value; }
        }

        [XmlAttribute]
        public string YGsdFile
        {
            get { return yGsdFile; }
            set { yGsdFile = value; }
        }

        [XmlAttribute]
        public string GsdFile
        {
            get { return gsdFile; }
            set { gsdFile = value; }
        }

        /// <summary>
        /// GetItemBySuiteDeviceNameAndBusType compares this case-insensitively and looks up
        /// Profibus as PB. VvoDeviceTypeInfos.GetDeviceType with a bus type compares it exactly.
        /// </summary>
        [XmlAttribute]
        public string FieldbusInterface
        {
            get { return fieldbusInterface; }
            set { fieldbusInterface = value; }
        }

        [XmlAttribute]
        public string IconFile
        {
            get { return iconFile; }
            set { iconFile = value; }
        }

        [XmlAttribute]
        public string DeviceBitmapFile
        {
            get { return deviceBitmapFile; }
            set { deviceBitmapFile = value; }
        }

        [XmlAttribute]
        public string ExportedVariablesReference
        {
            get { return exportedVariablesReference; }
            set { exportedVariablesReference = value; }
        }

        [XmlAttribute]
        public string SingleDeviceParameterReference
        {
            get { return singleDeviceParameterReference; }
            set { singleDeviceParameterReference = value; }
        }

        [XmlAttribute]
        public string SupportedLanguages
        {
            get { return supportedLanguages; }
            set { supportedLanguages = value; }
        }

        [XmlAttribute]
        public string SingleInstanceParameterReference
        {
            get { return singleInstanceParameterReference; }
            set { singleInstanceParameterReference = value; }
        }

        [XmlAttribute]
        public string FieldbusInfoReference
        {
            get { return fieldbusInfoReference; }
            set { fieldbusInfoReference = value; }
        }

        [XmlAttribute]
        public string CommChannelInfoReference
        {
            get { return commChannelInfoReference; }
            set { commChannelInfoReference = value; }
        }

        [XmlAttribute]
        public string ReqProtocolsReference
        {
            get { return reqProtocolsReference; }
            set { reqProtocolsReference = value; }
        }

        [XmlAttribute]
        public bool IsFdt121
        {
            get { return isFdt121; }
            set { isFdt121 = value; }
        }

        /// <summary>
        /// Written to XML as the enum member name, not its number.
        /// </summary>
        [XmlAttribute]
        public enFdtVersions FdtVersion
        {
            get { return fdtVersion; }
            set { fdtVersion = value; }
        }

        [XmlAttribute]
        public string DeviceCapsReference
        {
            get { return deviceCapsReference; }
            set { deviceCapsReference = value; }
        }

        /// <summary>
        /// Together with Name, it selects a type in VvoDeviceTypeInfos.GetDeviceTypeForGeneration.
        /// The default is an empty string, not null.
        /// </summary>
        [XmlAttribute]
        public string Generation
        {
            get { return generation; }
            set { generation = value; }
        }

        [XmlAttribute]
        public string Helpfile
        {
            get { return helpfile; }
            set { helpfile = value; }
        }

        [XmlAttribute]
        public string DeviceTypeSirius
        {
            get { return deviceType_Sirius; }
            set { deviceType_Sirius = value; }
        }

        [XmlAttribute]
        public string ExportFileExtension
        {
            get { return exportFileExtension; }
            set { exportFileExtension = value; }
        }

        [XmlAttribute]
        public string DeviceIdentificationInformation
        {
            get { return deviceIdentificationInformation; }
            set { deviceIdentificationInformation = value; }
        }

        [XmlAttribute]
        public string Fdt121DtmDevTypeUuid
        {
            get { return fdt121dtmDevTypeUuid; }
            set { fdt121dtmDevTypeUuid = value; }
        }

        [XmlAttribute]
        public string PDM_ObjectType
        {
            get { return pdm_ObjectType; }
            set { pdm_ObjectType = value; }
        }

        [XmlAttribute]
        public string PDM_Class
        {
            get { return pdm_Class; }
            set { pdm_Class = value; }
        }

        [XmlAttribute]
        public string PDM_Subclass
        {
            get { return pdm_Subclass; }
            set { pdm_Subclass = value; }
        }

        [XmlAttribute]
        public string PDM_Subclass2
        {
            get { return pdm_Subclass2; }
            set { pdm_Subclass2 = value; }
        }

        [XmlAttribute]
        public string PDM_ObjectType_Second
        {
            get { return pdm_ObjectType_Second; }
            set { pdm_ObjectType_Second = value; }
        }

        [XmlAttribute]
        public string PDM_Class_Second
        {
            get { return pdm_Class_Second; }
            set { pdm_Class_Second = value; }
        }

        [XmlAttribute]
        public string PDM_Subclass_Second
        {
            get { return pdm_Subclass_Second; }
            set { pdm_Subclass_Second = value; }
        }

        [XmlAttribute]
        public string PDM_Subclass2_Second
        {
            get { return pdm_Subclass2_Second; }
            set { pdm_Subclass2_Second = value; }
        }

        /// <summary>
        /// Internal Prefix, is first part of the file name
        /// </summary>
        [XmlIgnore]
        public string VendorPrefix
        {
            // Marked XmlIgnore, so it is neither written nor read. After deserialization it holds
            // the constructor's empty string until code sets it, and Clone carries it over.
            get { return vendorPrefix; }
            set { vendorPrefix = value; }
        }

        /// <summary>
        /// Matched case-insensitively by GetItemBySuiteDeviceNameAndBusType. It defaults to an
        /// empty string, so a type without it matches only an empty name.
        /// </summary>
        [XmlAttribute]
        public string SuiteDeviceName
        {
            get { return suiteDeviceName; }
            set { suiteDeviceName = value; }
        }

        [XmlAttribute]
        public string AdditionalPatches
        {
            get { return additionalPatches; }
            set { additionalPatches = value; }
        }

        [XmlAttribute]
        public bool BuildDevice
        {
            get { return buildDevice; }
            set { buildDevice = value; }
        }

        [XmlAttribute]
        public string UnitTable
        {
            get { return unitTable; }
            set { unitTable = value; }
        }

        [XmlAttribute]
        public bool ShowSubDeviceType
        {
            get { return showSubDeviceType; }
            set { showSubDeviceType = value; }
        }

        [XmlAttribute]
        public bool ApprovalWHG
        {
            get { return approvalWHG; }
            set { approvalWHG = value; }
        }

        [XmlAttribute]
        public bool ApprovalSIL
        {
            get { return approvalSIL; }
            set { approvalSIL = value; }
        }

        /// <summary>
        /// Common prefix optionally added to all ids in the dd_code_pages for this device.
        /// </summary>
        [XmlAttribute]
        public string DD_Code_PagesPrefix
        {
            get { return dd_Code_PagesPrefix; }
            set { dd_Code_PagesPrefix = value; }
        }


        /// <summary>
        /// Note for the release, most recent change, special notes
        /// </summary>
        [XmlAttribute]
        public string Note
        {
            get { return note; }
            set { note = value; }
        }

        /// <summary>
        /// Device bitmap for the GSD file.
        /// </summary>
        [XmlAttribute]
        public string GSD_BitmapDevice
        {
            get { return gsd_BitmapDevice; }
            set { gsd_BitmapDevice = value; }
        }

        /// <summary>
        /// Diagnosis bitmap for the GSD file.
        /// </summary>
        [XmlAttribute]
        public string GSD_BitmapDiag
        {
            get { return gsd_BitmapDiag; }
            set { gsd_BitmapDiag = value; }
        }

        /// <summary>
        /// SF bitmap for the GSD file.
        /// </summary>
        [XmlAttribute]
        public string GSD_BitmapSF
        {
            get { return gsd_BitmapSF; }
            set { gsd_BitmapSF = value; }
        }

        /// <summary>
        /// Optional name of different navigation definition to be used.
        /// </summary>
        [XmlAttribute]
        public string UsedNavigationDefinition
        {
            get { return usedNavigationDefinition; }
            set { usedNavigationDefinition = value; }
        }

        /// <summary>
        /// Optional path to a local page dictionary.
        /// </summary>
        [XmlAttribute]
        public string UsedPageDefinition
        {
            get { return usedPageDefinition; }
            set { usedPageDefinition = value; }
        }
        #endregion Attributes

        /// <summary>
        /// Clone function.
        /// </summary>
        /// <returns></returns>
        public VvoDeviceTypeInfo Clone()
        {
            // Starts from a constructed instance, so the defaults are set first, then overwrites
            // every field with this instance's value. Strings and value types make those copies
            // independent. fieldbusInformation and CommChannels point at the same objects, though.
            // Editing an element of the shared array, or the fieldbus object, changes both
            // instances, whereas assigning a new array to one of them does not.
            VvoDeviceTypeInfo clone = new VvoDeviceTypeInfo();
            clone.name = this.name;
            clone.vendorName = this.vendorName;
            clone.vendorToken = this.vendorToken;
            clone.typeVersion = this.typeVersion;
            clone.manufacturerId = this.manufacturerId;
            clone.deviceTypeId = this.deviceTypeId;
            clone.devicesCfgEntry = this.devicesCfgEntry;
            clone.subDeviceType = this.subDeviceType;
            clone.deviceDescriptionPostfix = this.deviceDescriptionPostfix;
            clone.typeDescriptorTextId = this.typeDescriptorTextId;
            clone.infoTypeDescriptorText = this.infoTypeDescriptorText;
            clone.fdtClassificationId = this.fdtClassificationId;
            clone.yGsdFile = this.yGsdFile;
            clone.gsdFile = this.gsdFile;
            clone.fieldbusInterface = this.fieldbusInterface;
            clone.iconFile = this.iconFile;
            clone.deviceBitmapFile = this.deviceBitmapFile;
            clone.exportedVariablesReference = this.exportedVariablesReference;
            clone.singleDeviceParameterReference = this.singleDeviceParameterReference;
            clone.singleInstanceParameterReference = this.singleInstanceParameterReference;
            clone.fieldbusInfoReference = this.fieldbusInfoReference;
            clone.commChannelInfoReference = this.commChannelInfoReference;
            clone.deviceCapsReference = this.deviceCapsReference;
            clone.reqProtocolsReference = this.reqProtocolsReference;
            clone.isFdt121 = this.isFdt121;
            clone.fdtVersion = this.fdtVersion;
            clone.progId = this.progId;
            clone.enabled = this.enabled;
            clone.functionNamespace = this.functionNamespace;
            clone.generation = this.generation;
            clone.helpfile = this.helpfile;
            clone.deviceType_Sirius = this.deviceType_Sirius;
            clone.exportFileExtension = this.exportFileExtension;
            clone.supportedLanguages = this.supportedLanguages;
            clone.deviceIdentificationInformation = this.deviceIdentificationInformation;
            clone.fdt121dtmDevTypeUuid = this.fdt121dtmDevTypeUuid;
            clone.suiteDeviceName = this.suiteDeviceName;
            clone.additionalPatches = this.additionalPatches;
            clone.buildDevice = this.buildDevice;
            clone.unitTable = this.unitTable;
            clone.approvalWHG = this.approvalWHG;
            clone.approvalSIL = this.approvalSIL;
            clone.dd_Code_PagesPrefix = this.dd_Code_PagesPrefix;
            clone.note = this.note;
            clone.gsd_BitmapDevice = this.gsd_BitmapDevice;
            clone.gsd_BitmapDiag = this.gsd_BitmapDiag;
            clone.gsd_BitmapSF = this.gsd_BitmapSF;
            clone.pdm_ObjectType = this.pdm_ObjectType;
            clone.pdm_Class = this.pdm_Class;
            clone.pdm_Subclass = this.pdm_Subclass;
            clone.pdm_Subclass2 = this.pdm_Subclass2;
            clone.pdm_ObjectType_Second = this.pdm_ObjectType_Second;
            clone.pdm_Class_Second = this.pdm_Class_Second;
            clone.pdm_Subclass_Second = this.pdm_Subclass_Second;
            clone.pdm_Subclass2_Second = this.pdm_Subclass2_Second;
            clone.vendorPrefix = this.vendorPrefix;
            clone.fieldbusInformation = this.fieldbusInformation; // this is a reference to the global instance.
            clone.CommChannels = this.CommChannels; // this is a reference to the global instance.
            clone.showSubDeviceType = this.showSubDeviceType;
            clone.usedNavigationDefinition = this.usedNavigationDefinition;
            clone.usedPageDefinition = this.usedPageDefinition;
            return clone;            
        }
    }

    /// <summary>
    /// Container of device types
    /// </summary>
    public class DeviceTypeInfoCollection : CollectionBase
	{
        #region items
		/// <summary>
		/// Casts the stored object back. An index outside 0..Count-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public VvoDeviceTypeInfo this[int index]
		{
			get { return ( (VvoDeviceTypeInfo) List[index] ); }
			set { List[index] = value; }
		}

		/// <summary>
		/// Gets or sets the device type by name; setting an unknown name adds the item.
		/// </summary>
		public VvoDeviceTypeInfo this[ string name ]
		{
			get { return( GetItemByName( name ) ); }
			// Replaces the first item whose Name equals name and stops; otherwise it appends. The
			// value's own Name is not checked. For example, this["A"] = an item named "B" stores
			// it, yet a later this["A"] lookup will not find it.
			set {
				for( int i = 0; i < List.Count; i++ )
					if( ((VvoDeviceTypeInfo) List[i]).Name == name ) {
						List[i] = value;
						return;
					}
				List.Add(value);
			}
		}

        /// <summary>
        /// Returns the new item's index, which is List.Count before the call. CollectionBase
        /// rejects null with ArgumentNullException.
        /// </summary>
        public int Add(VvoDeviceTypeInfo value)
		{
			return( List.Add(value) );
		}

        /// <summary>
        /// Uses Equals, which this class does not override, so a Clone of a stored item is not
        /// found. A result of -1 means absent.
        /// </summary>
        public int IndexOf(VvoDeviceTypeInfo value) 
        {
            return( List.IndexOf(value) );
        }

        /// <summary>
        /// Shifts the item at index and all later ones up by one. An index equal to Count appends,
        /// and anything outside 0..Count throws ArgumentOutOfRangeException.
        /// </summary>
        public void Insert(int index, VvoDeviceTypeInfo value) 
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes by the same reference equality. CollectionBase throws ArgumentException when the
        /// item is not in the list.
        /// </summary>
        public void Remove(VvoDeviceTypeInfo value) 
        {
            List.Remove(value);
        }

        /// <summary>
        /// True only for this exact instance, by the same reference equality as IndexOf.
        /// </summary>
        public bool Contains(VvoDeviceTypeInfo value)  
        {
            return( List.Contains(value) );
        }

		/// <summary>
		/// A linear scan that returns the first item with exactly this Name, or null. A null name
		/// matches an item whose Name is null, since string == treats two nulls as equal.
		/// </summary>
		public VvoDeviceTypeInfo GetItemByName( string name )
		{
			   for( int i = 0; i < List.Count; i++ )
					if( ((VvoDeviceTypeInfo) List[i]).Name == name )
						return( (VvoDeviceTypeInfo) List[i] );
			   return( null );
        }


        /// <summary>
        /// Gets a new collection containing all matching types.
        /// </summary>
        /// <param name="name">The requested device name.</param>
        /// <returns></returns>
        public DeviceTypeInfoCollection GetItemsByName(string name)
        {
            // The result holds the same instances, not clones, so changes made through it show up
            // in this collection. With no match it is empty, never null.
            DeviceTypeInfoCollection items = new DeviceTypeInfoCollection();
            for (int i = 0; i < List.Count; i++)
            {
                if (((VvoDeviceTypeInfo)List[i]).Name == name)
                {
                    items.Add((VvoDeviceTypeInfo)List[i]);
                }
            }
            return items;
        }

        /// <summary>
        /// Gets a device corresponging to the name and the FDT version.
        /// </summary>
        /// <param name="name">Active device name.</param>
        /// <param name="fdtVersion">Requested FDT version.</param>
        /// <returns>The first matching device.</returns>
        public VvoDeviceTypeInfo GetItemByNameAndFdtVersion(string name, string fdtVersion)
        {
            // Walks the whole list in order, so among several items with the same name, the
            // earliest one with the requested version wins.
            for (int i = 0; i < List.Count; i++)
            {
                if (((VvoDeviceTypeInfo)List[i]).Name == name)
                {
                    // Compares the enum's name as text, so fdtVersion must be "FDT121" or "FDT2"
                    // in exactly that case. A matching name with another version keeps the scan
                    // going to later items.
                    if (((VvoDeviceTypeInfo)List[i]).FdtVersion.ToString() == fdtVersion)
                        return (VvoDeviceTypeInfo)List[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a device corresponging to the parameters. For bussinterface the value PB from DevCat is to be used for "Profibus".
        /// </summary>
        /// <param name="name">Active suite device name.</param>
        /// <param name="bustype">Active bus interface type.</param>
        /// <returns>The first matching device.</returns>
        public VvoDeviceTypeInfo GetItemBySuiteDeviceNameAndBusType(string name, string bustype)
        {
            // Any casing of profibus becomes PB before the scan. For example, ("Dev", "ProFiBus")
            // finds a type whose FieldbusInterface is "pb" or "PB".
            if (bustype.ToLower() == "profibus")
                bustype = "PB";
            for (int i = 0; i < List.Count; i++)
            {
                // Names are compared after ToLower on both sides, so "Dev" and "DEV" match.
                if (((VvoDeviceTypeInfo)List[i]).SuiteDeviceName.ToLower() == name.ToLower())
                {
                    // An empty bus type means no filter: the first item with the suite name is
                    // returned whatever its interface. Otherwise, a name match with another
                    // interface is skipped and the scan continues.
                    if (bustype != string.Empty)
                    {
                        if (((VvoDeviceTypeInfo)List[i]).FieldbusInterface.ToLower() == bustype.ToLower())
                            return (VvoDeviceTypeInfo)List[i];
                    }
                    else
                        return (VvoDeviceTypeInfo)List[i];
                }
                
            }
            // Reached when no item has the name, or when none of those with the name has the
            // requested interface.
            return null;
        }
        #endregion items
    }
}
