/*
 * Models fieldbus configuration read from XML: a list of FieldbusInfo entries whose subclasses add
 * per-bus process channels and, for FieldbusInfoPB, modules. Channels hold their addressing as raw
 * attribute strings. FieldbusInfoPB joins the modules' hex configuration data with fixed
 * per-generation templates into one length-prefixed hex string.
 */
using System;
using System.Xml;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for FieldbusInfos.
	/// </summary>
	public class FieldbusInfos
	{
		/// <summary>
		/// Each XmlArrayItem maps an element name to a subclass, so one Items list can hold and
		/// round-trip a mix of bus types. A new subclass must also be listed here, or the
		/// serializer cannot read or write it.
		/// </summary>
		[XmlArrayItem(typeof(FieldbusInfoModbus)),
		XmlArrayItem(typeof(FieldbusInfoHART)),
		XmlArrayItem(typeof(FieldbusInfoPB)),
		XmlArrayItem(typeof(FieldbusInfo))]
		public FieldbusInfoCollection Items = null;
	
		public FieldbusInfos()
		{
			Items = new FieldbusInfoCollection();
		}
	}

	
	public class FieldbusInfo
	{
		private string name;

		public FieldbusInfo()
		{
		}

		public virtual string BusInformationXmlStructure()
		{ return (string.Empty); }
		public virtual string InternalTopologyXmlStructure()
		{ return (string.Empty); }
		public virtual string ExportedVariablesXmlStructure()
		{ return (string.Empty); }

		[XmlAttribute()]
		public string Name 
		{
			get { return name; }
			set { name = value; }
		}
	}

	/// <summary>
	/// Typed list of FieldbusInfo entries. Add accepts duplicate names, and name lookups scan in
	/// order and return the first exact, case-sensitive match.
	/// </summary>
	public class FieldbusInfoCollection : CollectionBase
	{
		public FieldbusInfo this[int index]
		{
			get { return (FieldbusInfo)List[index]; }
			set { List[index] = value; }
		}

		public FieldbusInfo this[string name] // Name property
		{
			get      { return(GetItemByName(name)); }
			// Replaces the first entry with this name, or appends when there is none.
			set
			{
				for(int i = 0; i < List.Count; i++)
				{
					if(((FieldbusInfo)List[i]).Name == name)
					{
						List[i] = value;
						return;
					}
				}
				List.Add(value);
			}
		}

		public int Add(FieldbusInfo value)
		{ return(List.Add(value)); }

		public int IndexOf(FieldbusInfo value)
		{ return(List.IndexOf(value)); }

		public void Insert(int index, FieldbusInfo value)
		{ List.Insert(index, value); }

		public void Remove(FieldbusInfo value)
		{ List.Remove(value); }
                        
		public bool Contains(FieldbusInfo value)
		{
			// Only returns true if the value in the item exists exactly as written.
			return(List.Contains(value));
		}

		public FieldbusInfo GetItemByName(string name)
		{
			for(int i = 0; i < List.Count; i++)
			{
				if(((FieldbusInfo)List[i]).Name == name)
					return ((FieldbusInfo)List[i]);
			}
			return (null);
		}
	}

	public class FieldbusInfoPB:FieldbusInfo
	{
		[XmlArrayItem(typeof(PbProcessChannel))]
		public PbProcessChannel[]		channels;

		[XmlArrayItem(typeof(PbModule))]
		public PbModule[]						modules;

		/// <summary>
		/// The constructor sets this to an empty string through the property, so a fresh instance
		/// holds "" rather than null.
		/// </summary>
		private string									busMasterConfigurationPart = null;

		public FieldbusInfoPB()
		{
			channels = new PbProcessChannel[0];
			modules = new PbModule[0];
			BusMasterConfigurationPart = "";
		}

		[XmlAttribute()]
		public string BusMasterConfigurationPart
		{
			get { return busMasterConfigurationPart; }
			set { busMasterConfigurationPart = value; }
		}

		/// <summary>
		/// Builds the configuration request as a hex string for generation "P2" or "P3"; any other
		/// generation returns "" before the device type is parsed. The result is fixed header
		/// digits followed by four length-prefixed segments: the device request, the joined module
		/// data, and two segments that are always empty here. An outer length prefix wraps the
		/// whole string.
		/// </summary>
		public string BuildInitialBusMasterConfigurationPart(string deviceTypeId, string generation)
		{
			string deviceReqBaseNew= "";
			string deviceReqBase= "";


            // Anpassungen für neue Generation
            switch (generation)
            {
                // The generations differ only in these fixed hex templates, and "$$$$" marks where
                // the device type is inserted.
                case "P2":
                    deviceReqBase = "08640A0B$$$$00000000";
                    deviceReqBaseNew = "0E0840030000000000000000";
                    break;
                case "P3":
                    deviceReqBase = "08640A0B$$$$000000080541000001";
                    deviceReqBaseNew = "140E14030000000000000000";
                    break;
                default:
                    return "";
            }
			string cmd = "8C";	// console command 0x0C = writeRequestConfigurationMaster
			string index = "00";
			string indexManufacturerSpecificMasterSpecialFunction = "";
			string indexManufacturerSpecificRecordActive = "";
			string modulCfg = "";
			// Module strings are joined in array order with nothing between them, so each must
			// already be hex text of whole bytes for the lengths below to hold.
			foreach(PbModule mod in modules)
				modulCfg += mod.ConfigurationData;

			// Int32.Parse expects a decimal number and throws FormatException otherwise. The value
			// is written as four uppercase hex digits, so "26" becomes "001A".
			int deviceTypeIdAsInt = Int32.Parse(deviceTypeId);

			string req = deviceReqBase.Replace("$$$$", String.Format("{0:X4}", deviceTypeIdAsInt));
			// Each segment below is prefixed with four hex digits holding its byte count (half its
			// hex length) plus 2, the two bytes the prefix itself takes; an empty segment
			// therefore becomes "0002".
			string value = cmd + index + deviceReqBaseNew;

            // Anpassungen für neue Generation
            value += String.Format("{0:X4}", (req.Length / 2) + 2) + req;
            value += String.Format("{0:X4}", (modulCfg.Length / 2) + 2) + modulCfg;
            value += String.Format("{0:X4}", (indexManufacturerSpecificMasterSpecialFunction.Length / 2) + 2) + indexManufacturerSpecificMasterSpecialFunction;
            value += String.Format("{0:X4}", (indexManufacturerSpecificRecordActive.Length / 2) + 2) + indexManufacturerSpecificRecordActive;
            // For "P2", device type "26" and no modules: the header is 28 digits, the device
            // segment is "000C" plus 20 digits, and three "0002" segments follow, 64 digits in
            // all. The outer prefix is 64/2+2 = 34, or "0022", and the result is 68 digits long.
            value = String.Format("{0:X4}", (value.Length / 2) + 2) + value;

            
			return value;
		}
	}

	// Actually not supported by the ONEgraph architecture to enable other fieldbus than PB and EIP
	// but implemented for future changes
	public class FieldbusInfoHART:FieldbusInfo
	{
		[XmlArrayItem(typeof(HARTProcessChannel))]
		public HARTProcessChannel[]		channels;
    }

	// Actually not supported by the ONEgraph architecture to enable other fieldbus than PB and EIP
	// but implemented for future changes
	public class FieldbusInfoModbus:FieldbusInfo
	{
		[XmlArrayItem(typeof(ModbusProcessChannel))]
		public ModbusProcessChannel[]			channels;
	}

	/// <summary>
	/// Base for the per-bus channel types, holding channel reference, status channel, data type and
	/// signal type as XML attributes; the subclasses add bus-specific addressing.
	/// </summary>
	public class ProcessChannel
	{
		private string				channelReference;
		private string				statusChannel;
		//"Signed" or "Unsigned" or "PtM-Float" or "Float" or "String-6Bit"
		private string				dataType;  
	
		public ProcessChannel()
		{ }

		[XmlAttribute()]
		public string ChannelReference 
		{
			get { return channelReference; }
			set { channelReference = value; }
		}

		[XmlAttribute()]
		public string StatusChannel 
		{
			get { return statusChannel; }
			set { statusChannel = value; }
		}

		[XmlAttribute()]
		public string DataType 
		{
			get { return dataType; }
			set { dataType = value; }
		}

    private string  signalType;
    [XmlAttribute()]
    public string SignalType
    {
      get { return signalType; }
      set { signalType = value; }
    }
	}
  
  
  
	/// <summary>
	/// Adds a channel number, Dp bit position and length, Dpv1 API, slot, index and bit position,
	/// and status information logic, each kept as the raw attribute string without parsing.
	/// </summary>
	public class PbProcessChannel:ProcessChannel
	{
		private string			number;
		private string			dpBitPosition; 
		private string			dpBitLength;
		private string			dpv1Api;
		private string			dpv1SlotNumber;
		private string			dpv1Index;
		private string			dpv1BitPosition;
		private string			statusInformationLogic;

		public PbProcessChannel()
		{ }

		[XmlAttribute()]
		public string Number 
		{
			get { return number; }
			set { number = value; }
		}

		[XmlAttribute()]
		public string DpBitPosition 
		{
			get { return dpBitPosition; }
			set { dpBitPosition = value; }
		}

		[XmlAttribute()]
		public string DpBitLength 
		{
			get { return dpBitLength; }
			set { dpBitLength = value; }
		}

		[XmlAttribute()]
		public string Dpv1Api 
		{
			get { return dpv1Api; }
			set { dpv1Api = value; }
		}

		[XmlAttribute()]
		public string Dpv1SlotNumber 
		{
			get { return dpv1SlotNumber; }
			set { dpv1SlotNumber = value; }
		}

		[XmlAttribute()]
		public string Dpv1Index 
		{
			get { return dpv1Index; }
			set { dpv1Index = value; }
		}

		[XmlAttribute()]
		public string Dpv1BitPosition 
		{
			get { return dpv1BitPosition; }
			set { dpv1BitPosition = value; }
		}

		[XmlAttribute()]
		public string StatusInformationLogic 
		{
			get { return statusInformationLogic; }
			set { statusInformationLogic = value; }
		}
  }  

	/// <summary>
	/// Adds byte length and command number as raw strings.
	/// </summary>
	public class HARTProcessChannel:ProcessChannel
	{
		private string			byteLength;
		private string			commandNumber;

		public HARTProcessChannel()
		{ }

		[XmlAttribute()]
		public string ByteLength 
		{
			get { return byteLength; }
			set { byteLength = value; }
		}

		[XmlAttribute()]
		public string CommandNumber 
		{
			get { return commandNumber; }
			set { commandNumber = value; }
		}
	}
  
	/// <summary>
	/// Adds IEC and Modbus data types, address and quantity as raw strings that nothing here
	/// parses.
	/// </summary>
	public class ModbusProcessChannel:ProcessChannel
	{
		private string				iecDataType;
		private string				modbusDataTypes;
		private string				address;
		private string				quantity;

		public ModbusProcessChannel()
		{ }

		[XmlAttribute()]
		public string IecDataType 
		{
			get { return iecDataType; }
			set { iecDataType = value; }
		}

		[XmlAttribute()]
		public string ModbusDataTypes 
		{
			get { return modbusDataTypes; }
			set { modbusDataTypes = value; }
		}

		[XmlAttribute()]
		public string Address 
		{
			get { return address; }
			set { address = value; }
		}

		[XmlAttribute()]
		public string Quantity 
		{
			get { return quantity; }
			set { quantity = value; }
		}
	}

	/// <summary>
	/// One module of a FieldbusInfoPB. Its ConfigurationData is the hex text that
	/// BuildInitialBusMasterConfigurationPart appends to the module segment, and its
	/// channelReferences start as an empty array.
	/// </summary>
	public class PbModule
	{
		private string		moduleId;
		private string		name;
		private string		configurationData;
		private string		moduleTypeId;
		private string		slot;
		public string[]		channelReferences;

		public PbModule()
		{
			channelReferences = new string[0];
		}

		[XmlAttribute()]
		public string ModuleId 
		{
			get { return moduleId; }
			set { moduleId = value; }
		}

		[XmlAttribute()]
		public string Name 
		{
			get { return name; }
			set { name = value; }
		}

		[XmlAttribute()]
		public string ConfigurationData 
		{
			get { return configurationData; }
			set { configurationData = value; }
		}

		[XmlAttribute()]
		public string ModuleTypeId 
		{
			get { return moduleTypeId; }
			set { moduleTypeId = value; }
		}

		[XmlAttribute()]
		public string Slot 
		{
			get { return slot; }
			set { slot = value; }
		}
	}

	public class ExportedVariablesTable
	{
		// not used by EddDtmSuite, not really specified
		// called 'stringTable'
	}

	public class SingleDeviceParameter
	{
		// not used by EddDtmSuite, not really specified
		// called 'singleDeviceParameter'
	}

}
