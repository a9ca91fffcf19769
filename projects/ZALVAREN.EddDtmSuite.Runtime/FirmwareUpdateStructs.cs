/*
 * Plain data classes that travel as XML during a firmware update. FirmwareUpdateParameters carries
 * device identity, revisions, firmware file choices, flags and the outcome, while
 * FirmwareUpdateAdditionalProgressInfo carries progress strings. Each has Serialize, which writes
 * the object to an XML string with XmlSerializer, and a static DeSerialize that reads one back.
 * Scalar fields marked XmlAttribute become attributes, and the nested wrapper objects become child
 * elements, each pairing a value with a bValid flag that starts false. Constructors fill every
 * reference field, so new objects serialize completely and deserialized ones keep these defaults
 * for anything absent from the XML.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	#region FirmwareUpdateParameters

        #region FirmwareUpdateASCIIParameter

     /// <summary>
     /// XmlSerializer does not need [Serializable] but does need the public parameterless
     /// constructor that each class here has.
     /// </summary>
     [Serializable]
     public class FirmwareUpdateASCIIParameter
     {
        /// <summary>
        /// bValid starts false, so a consumer can tell the default empty Value from one explicitly
        /// marked valid.
        /// </summary>
        [XmlAttribute]
        public string Value;
        [XmlAttribute]
        public bool bValid;
        public FirmwareUpdateASCIIParameter()
        {
            Value = String.Empty;
            bValid = false;
        }
     }

        #endregion FirmwareUpdateASCIIParameter
		
        #region FirmwareUpdateNumericParameter

     [Serializable]
     public class FirmwareUpdateNumericParameter
     {
        /// <summary>
        /// Same pairing for integers, with Value starting at 0 and bValid at false.
        /// </summary>
        [XmlAttribute]
        public Int32 Value;
        [XmlAttribute]
        public bool bValid;
        public FirmwareUpdateNumericParameter()
        {
            Value = 0;
            bValid = false;
        }
     }

        #endregion FirmwareUpdateNumericParameter

        #region FirmwareUpdateBooleanParameter

     [Serializable]
     public class FirmwareUpdateBooleanParameter
     {
        [XmlAttribute]
        public bool Value;
        [XmlAttribute]
        public bool bValid;
        public FirmwareUpdateBooleanParameter()
        {
            Value = false;
            bValid = false;
        }
     }

        #endregion FirmwareUpdateBooleanParameter

        #region FirmwareUpdateSWRevParameter

     /// <summary>
     /// Adds a numeric RevisionLong attribute beside the inherited text Value and bValid, all three
     /// written on the same element.
     /// </summary>
     [Serializable]
     public class FirmwareUpdateSWRevParameter : FirmwareUpdateASCIIParameter
     {
         [XmlAttribute]
         public UInt32 RevisionLong;

         public FirmwareUpdateSWRevParameter()
         {
             RevisionLong = 0;
         }
     }

        #endregion FirmwareUpdateSWRevParameter
		
        #region FirmwareUpdateHWRevParameter

     [Serializable]
     public class FirmwareUpdateHWRevParameter : FirmwareUpdateASCIIParameter
     {
        /// <summary>
        /// An array cannot be an XML attribute, so RevisionByte is written as a child element. The
        /// initializer gives four bytes, but deserialization assigns whatever array the XML holds.
        /// </summary>
        public Byte[] RevisionByte = new Byte[4];
        public FirmwareUpdateHWRevParameter()
        {
            RevisionByte[0] = 0;
            RevisionByte[1] = 0;
            RevisionByte[2] = 0;
            RevisionByte[3] = 0;
        }
     }

        #endregion FirmwareUpdateHWRevParameter
		
        #region FirmwareUpdateParameters

     [Serializable]
     public class FirmwareUpdateParameters
     {

        /// <summary>
        /// Enum fields are written as attributes by member name and start as uninitialized and
        /// dtUnknown.
        /// </summary>
        [XmlAttribute]
        public FirmwareUpdateState_e FirmwareUpdateState;

        [XmlAttribute]
        public FirmwareUpdateAlgorithmType_e FirmwareUpdateAlgorithmType;

        /// <summary>
        /// Each wrapper becomes a child element named after the field, with its Value and bValid as
        /// attributes.
        /// </summary>
        public FirmwareUpdateASCIIParameter DeviceName;
        public FirmwareUpdateASCIIParameter DeviceTag;
        public FirmwareUpdateASCIIParameter PDTag;
        public FirmwareUpdateNumericParameter SerialNumber;
        public FirmwareUpdateNumericParameter DeviceType;
        public FirmwareUpdateNumericParameter DeviceTypeNumber;
        public FirmwareUpdateNumericParameter BusType;
        public FirmwareUpdateNumericParameter HARTShortFrameAddr;
        public FirmwareUpdateBooleanParameter bFixedCurrentMode;
        public FirmwareUpdateBooleanParameter bIsLAS;
        public FirmwareUpdateBooleanParameter bIsWriteProtected;
        public FirmwareUpdateSWRevParameter SoftwareVersionI2CBootpart;
        public FirmwareUpdateSWRevParameter SoftwareVersionCommBootpart;
        public FirmwareUpdateSWRevParameter SoftwareVersionMainpart;

        public FirmwareUpdateHWRevParameter HardwareRevision;

        #region FWU Parameters only Prad 200 SD af PD require

         [XmlAttribute]
         public bool bSWRevConsistsOf4Parts;

         [XmlAttribute]
         public UInt32 ExpectedDtmDeviceTypeId;

         [XmlAttribute]
         public string FirmwareFilenameSelectedByUser;

         [XmlAttribute]
         public string FirmwareFilenameActual;

         [XmlAttribute]
         public string FileFilter;

         public FirmwareUpdateSWRevParameter SoftwareVersionFirmwareFile;
         public FirmwareUpdateASCIIParameter SupportedDeviceSeriesFirmwareFile;
         [XmlAttribute]
         public String BusTypeParent;

        #endregion FWU Parameters only Prad 200 SD af PD require


        #region FWU Parameters only PF2 PF4 require

         #region dtm script behavior

          [XmlAttribute]
          public bool bUpdateBootAndMainpart;


          [XmlAttribute]
          public bool bUpdateBootAndMainpartAllowed;

         #endregion dtm script behavior

         #region dtm internal flags

          /// <summary>
          /// These two flags are not set in the constructor and start at the bool default of false.
          /// </summary>
          [XmlAttribute]
          public bool bBootpartWasUpdated;

          [XmlAttribute]
          public bool bAnythingUpdated;

          [XmlAttribute]
          public string controlFileXml;

         #endregion dtm internal flags

        #endregion FWU Parameters only PF2 PF4 require

        #region FWU Return Values

         [XmlAttribute]
         public bool bSuccess;
         
         [XmlAttribute]
         public String ResultText;
         
        #endregion FWU Return Values

        /// <summary>
        /// Creates a fresh wrapper for every nested parameter, so none is null when serialized or
        /// accessed right after construction.
        /// </summary>
        public FirmwareUpdateParameters()
        {
            FirmwareUpdateState = FirmwareUpdateState_e.uninitialized;
            FirmwareUpdateAlgorithmType = FirmwareUpdateAlgorithmType_e.dtUnknown;
            DeviceName = new FirmwareUpdateASCIIParameter();
            DeviceTag = new FirmwareUpdateASCIIParameter();
            PDTag = new FirmwareUpdateASCIIParameter();
            SerialNumber = new FirmwareUpdateNumericParameter();
            DeviceType = new FirmwareUpdateNumericParameter();
            DeviceTypeNumber = new FirmwareUpdateNumericParameter();
            BusType = new FirmwareUpdateNumericParameter();
            HARTShortFrameAddr = new FirmwareUpdateNumericParameter();
            bFixedCurrentMode = new FirmwareUpdateBooleanParameter();
            bIsLAS = new FirmwareUpdateBooleanParameter();
            bIsWriteProtected = new FirmwareUpdateBooleanParameter();
            SoftwareVersionI2CBootpart = new FirmwareUpdateSWRevParameter();
            SoftwareVersionCommBootpart = new FirmwareUpdateSWRevParameter();
            SoftwareVersionMainpart = new FirmwareUpdateSWRevParameter();

            HardwareRevision = new FirmwareUpdateHWRevParameter();

            #region FWU Parameters only Prad 200 SD af PD require

            bSWRevConsistsOf4Parts = false;
            ExpectedDtmDeviceTypeId = 0;
            FirmwareFilenameSelectedByUser = String.Empty;
            FirmwareFilenameActual = String.Empty;
            FileFilter = String.Empty;
            SoftwareVersionFirmwareFile = new FirmwareUpdateSWRevParameter();
            SupportedDeviceSeriesFirmwareFile = new FirmwareUpdateASCIIParameter();
            BusTypeParent = string.Empty;

            #endregion FWU Parameters only Prad 200 SD af PD require

            #region FWU Parameters only PF2 PF4 require
            bUpdateBootAndMainpart = false;
            bUpdateBootAndMainpartAllowed = false;
            controlFileXml = String.Empty;
            #endregion FWU Parameters only PF2 PF4 require

            bSuccess = false;
            ResultText = String.Empty;
        }

        /// <summary>
        /// A new XmlSerializer is built per call. Because StringWriter reports UTF-16, the XML
        /// declaration in the returned string names utf-16.
        /// </summary>
        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FirmwareUpdateParameters));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            return sw.ToString();
        }

        /// <summary>
        /// content must be XML whose root matches this class; malformed input makes XmlSerializer
        /// throw InvalidOperationException. Attributes or elements missing from content keep the
        /// constructor's values.
        /// </summary>
        public static FirmwareUpdateParameters DeSerialize(string content)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FirmwareUpdateParameters));
            StringReader sr = new StringReader(content);
            return (FirmwareUpdateParameters)serializer.Deserialize(sr);
        }
     }

        #endregion FirmwareUpdateParameters

	#endregion FirmwareUpdateParameters
	
	#region FirmwareUpdateAdditionalProgressInfo
	/// <summary>
	/// Progress details kept as strings, all starting empty and all written as attributes of one
	/// element.
	/// </summary>
	[Serializable]
	public class FirmwareUpdateAdditionalProgressInfo
	{
		[XmlAttribute]
		public String remainingTime;
		
		[XmlAttribute]
		public String updateState;
		
		[XmlAttribute]
		public String codeCnt;

		[XmlAttribute]
		public String dllDebugInfo;

		public FirmwareUpdateAdditionalProgressInfo()
		{
			remainingTime = String.Empty;
			updateState = String.Empty;
			codeCnt = String.Empty;
			dllDebugInfo = String.Empty;
		}
				
		/// <summary>
		/// Same pattern as FirmwareUpdateParameters.Serialize, so the output also declares utf-16.
		/// </summary>
		public string Serialize()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(FirmwareUpdateAdditionalProgressInfo));
		    StringWriter sw = new StringWriter();
		    serializer.Serialize(sw, this);
		    return sw.ToString();
		}
	
		/// <summary>
		/// Reverses Serialize, and fields missing from content stay empty strings from the
		/// constructor.
		/// </summary>
		public static FirmwareUpdateAdditionalProgressInfo DeSerialize(string content)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(FirmwareUpdateAdditionalProgressInfo));
			StringReader sr = new StringReader(content);
			return (FirmwareUpdateAdditionalProgressInfo)serializer.Deserialize(sr);
		}
	}
	#endregion FirmwareUpdateAdditionalProgressInfo

}
