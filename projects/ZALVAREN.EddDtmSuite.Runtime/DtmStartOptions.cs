using System;
using System.IO;
using System.Xml; 
using System.Diagnostics;
using System.Xml.Serialization; 

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Serializable class with the DTM startup options
	/// </summary>
	[Serializable()]
	public class DtmStartOptions
	{
		/// <summary>
		/// Holds the start-up options. The constructor gives the built-in defaults, and Read
		/// replaces them with values from dtm.ini in the common application data folder below the
		/// vendor name.
		/// </summary>
		bool trendAutostart;
		bool highResolution ;
		bool echodata ;
		bool extendedDisplayrange;
		bool loadAllCurves ;
		bool serviceLogin;
		bool auditTrail;
		bool identificationArea;
		bool echoDataTable;
		int debug;
		int autoEchoUpload;
		bool synchronizedMode;
		bool optimizedRelease;
		bool garbageCollectorOnRelease;
		string serviceRecordPath;
		int maxCommunicationDataLen;
		/// <summary>
		/// Zero switches the cyclic refresh off.
		/// </summary>
		int cyclicParameterRefreshTime = 0;
		bool useDtmInfoTypeDescriptorText;
		bool useVvoChannelInfo;
		bool exportRecordsToDataViewer;
		int maxFileSizeMeasValues;
		int maxFileSizeEchos;
		DtmUserSettings dtmUserSettings;

		/// <summary>
		///	Initializes a new instance of the <see cref="DtmStartOptions"/> class
		/// </summary>
		public DtmStartOptions()
		{
			trendAutostart = false;
			highResolution = false;
			echodata = true;
			extendedDisplayrange = false;
			loadAllCurves = false;
			serviceLogin = false;
			auditTrail = false;
			identificationArea = true;
			echoDataTable = false;
			garbageCollectorOnRelease = false;
			optimizedRelease = true;
			synchronizedMode = true;
			useDtmInfoTypeDescriptorText = false;
			debug = 0;
			autoEchoUpload = 1;
			cyclicParameterRefreshTime = 0;
			serviceRecordPath = string.Empty;
			dtmUserSettings = new DtmUserSettings();
			// 255 is also used by Read when the INI value is missing, zero or cannot be read.
			maxCommunicationDataLen = 255;
			useVvoChannelInfo = true;
			exportRecordsToDataViewer=false;
			maxFileSizeMeasValues = 500;
			maxFileSizeEchos = 500;
		}
		/// <summary>
		///	Autostart function with trend
		/// </summary>
		[XmlAttribute()]
		public bool TrendAutostart
		{
			get {return trendAutostart;}
			set { trendAutostart = value;}
		}

		/// <summary>
		///	Start the function in a higher resolution 
		/// </summary>
		[XmlAttribute()]
		public bool HighResolution
		{
			get {return highResolution;}
			set { highResolution = value;}
		}

		/// <summary>
		///	Autostart function with echo data
		/// </summary>
		[XmlAttribute()]
		public bool Echodata
		{
			get {return echodata;}
			set { echodata = value;}
		}

		/// <summary>
		///	Start the function in a extended display range
		/// </summary>
		[XmlAttribute()]
		public bool ExtendedDisplayRange
		{
			get {return extendedDisplayrange ;}
			set { extendedDisplayrange  = value;}
		}

		/// <summary>
		///	Load all the curves at DTM startup 
		/// </summary>
		[XmlAttribute()]
		public bool LoadallCurves
		{
			get {return loadAllCurves;}
			set { loadAllCurves = value;}
		}

		/// <summary>
		///	To execute a login to the service module
		/// </summary>
		[XmlAttribute()]
		public bool ServiceLogin
		{
			get {return serviceLogin;}
			set { serviceLogin = value;}
		}

		/// <summary>
		///	To enable the auditTrail Upload
		/// </summary>
		[XmlAttribute()]
		public bool AuditTrail
		{
			get {return auditTrail ;}
			set { auditTrail = value;}
		}

		/// <summary>
		///	To enable the Identification area
		/// </summary>
		[XmlAttribute()]
		public bool IdentificationArea
		{
			get {return identificationArea;}
			set { identificationArea = value;}
		}

		/// <summary>
		///	To enable the echoDataTable
		/// </summary>
		[XmlAttribute()]
		public bool EchoDataTable
		{
			get {return echoDataTable;}
			set { echoDataTable = value;}
		}

		/// <summary>
		///	 debug level for the development DTM, default is zero
		/// </summary>
		[XmlAttribute()]
		public int Debug
		{
			get {return debug;}
			set { debug = value;}
		}

		/// <summary>
		///	automatically upload of the Echodata 0,1,2
		/// </summary>
		[XmlAttribute()]
		public int AutoEchoUpload
		{
			get {return autoEchoUpload;}
			set { autoEchoUpload = value;}
		}

		/// <summary>
		///	Release in optimized Mode 
		/// </summary>
		[XmlAttribute()]
		public bool OptimizedRelease
		{
			get {return optimizedRelease;}
			set { optimizedRelease = value;}
		}

		/// <summary>
		///	Run the garbage collector on release
		/// </summary>
		[XmlAttribute()]
		public bool GarbageCollectorOnRelease
		{
			get {return garbageCollectorOnRelease;}
			set { garbageCollectorOnRelease = value;}
		}

		/// <summary>
		///	Path to upload/download Service Records
		/// </summary>
		[XmlAttribute()]
		public string ServiceRecordPath
		{
			get {return serviceRecordPath;}
			set { serviceRecordPath = value;}
		}
		
		[XmlAttribute()]
		public int MaxCommunicationDataLen
		{
			get {return maxCommunicationDataLen;}
			set { maxCommunicationDataLen = value;}
		}
		
		/// <summary>
		///	Used to switch on/off the synchronizaion of tree which is usefull for devices with big number of singal channels
		/// </summary>
		[XmlAttribute()]
		public bool SynchronizedMode
		{
			get {return synchronizedMode;}
			set { synchronizedMode = value;}
		}
		/// <summary>
		///	Used to switch cyclicParameterRefreshTime on/off 0 , time in seconds >1
		/// </summary>
		[XmlAttribute()]
		public int CyclicParameterRefreshTime
		{
			get {return cyclicParameterRefreshTime;}
			set { cyclicParameterRefreshTime = value;}
		}

		/// <summary>
		///	If the based on the Zalvaren VVO comm core is a Zalvaren DTM, this property will have no affect because 
		///	the standard _ZALVAREN values in the language files will always fetch the descriptor text from their core.
		///	Always false for non-Zalvaren DTMs
		/// </summary>
		[XmlAttribute()]
		public bool UseDtmInfoTypeDescriptorText
		{
			get {return useDtmInfoTypeDescriptorText;}
			set { useDtmInfoTypeDescriptorText = value;}
		}

		/// <summary>
		/// true/false, use the general VVO-function UpdateChannelInfo instead of the proprietary functions 
		/// (to get ranges and constraints)
		/// </summary>
		[XmlAttribute()]
		public bool UseVvoChannelInfo
		{
			get {return useVvoChannelInfo;}
			set { useVvoChannelInfo = value;}
		}

		/// <summary>
		/// Exports the records to the data viewer
		/// </summary>
		[XmlAttribute()]
		public bool ExportRecordsToDataViewer
		{
			get {return exportRecordsToDataViewer;}
			set { exportRecordsToDataViewer = value;}
		}

		/// <summary>
		///	Maximum file size in kb for measurement values
		/// </summary>
		[XmlAttribute()]
		public int MaxFileSizeMeasValues
		{
			get {return maxFileSizeMeasValues;}
			set { maxFileSizeMeasValues = value;}
		}

		/// <summary>
		///	Maximum file size in kb for a echo curve
		/// </summary>
		[XmlAttribute()]
		public int MaxFileSizeEchos
		{
			get {return maxFileSizeEchos;}
			set { maxFileSizeEchos = value;}
		}

		public DtmUserSettings UserSettings
		{
			get {return dtmUserSettings;}
			set { dtmUserSettings = value;}
		}

		/// <summary>
		/// Read the DtmStartOptions from the dtm.ini file and the user settings from dtm.xml
		/// </summary>
		/// <param name="installPath">Path to the Applikation directory; the files are
		/// taken from the common application data directory instead</param>
		/// <param name="vendorKey">Vendor name, used as the data directory below the
		/// common application data directory</param>
		public void Read(string installPath, string vendorKey)
		{
			string sPath = installPath;
			string dataPath = installPath;
			// installPath is overwritten here and has no effect on the result. Both the INI file
			// and the XML file are taken from the common data folder.
			sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			sPath = Path.Combine(sPath, vendorKey);
			dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			dataPath = Path.Combine(dataPath, vendorKey);
			string userDataPath = Path.Combine(dataPath, "dtm.xml");

			// User settings are loaded first. LoadSettings falls back to defaults when the file is
			// missing or cannot be read.
			dtmUserSettings = DtmUserSettings.LoadSettings(userDataPath);

			string iniFile = Path.Combine(sPath, "dtm.ini"); 
			// Creating the file does not change the outcome of the reads, because keys that are
			// missing from the new file still use the DefaultReturn set before each read.
			if(!File.Exists(iniFile)) Create(iniFile);
			IniFile ini = new IniFile(Path.Combine(sPath, "dtm.ini"));
			// DefaultReturn is changed between groups, so each key gets its own default when it is
			// missing. Moving a read to another group changes that key's default.
			ini.DefaultReturn = "0";
			trendAutostart = readBool("TrendAutostart", ini );
			highResolution = readBool("HighResolution", ini );
			extendedDisplayrange = readBool("ExtendedDisplayRange", ini );
			loadAllCurves = readBool("LoadallCurves", ini );
			serviceLogin = readBool("ServiceLogin", ini );
			// The INI key is DebugMode, not Debug. With the default "0", a missing key gives 0.
			debug = readInt("DebugMode", ini);
			garbageCollectorOnRelease = readBool("GarbageCollectorOnRelease", ini );
			
			ini.DefaultReturn = "1";
			echodata = readBool("Echodata", ini );
			auditTrail = readBool("AuditTrail", ini );
			identificationArea = readBool("IdentificationArea", ini);

			ini.DefaultReturn = "0";
			echoDataTable = readBool("EchoDataTable", ini);

			ini.DefaultReturn = "1";
			optimizedRelease = readBool("OptimizedRelease", ini );
			// With the default "1", a missing key gives 1. Text that is not a number gives 0.
			autoEchoUpload = readInt("AutoEchoUpload", ini);
			synchronizedMode = readBool("SynchronizedMode", ini );
			
			ini.DefaultReturn = "0";
			useDtmInfoTypeDescriptorText = readBool("UseDtmInfoTypeDescriptorText", ini );
			exportRecordsToDataViewer = readBool("ExportRecordsToDataViewer", ini);

			// Default File Size limits
			ini.DefaultReturn = "500";
			// The limits are in kb. 500 is used when the key is missing, and 0 when the value
			// cannot be read.
			maxFileSizeMeasValues = readInt("MaxFileSizeMeasValues", ini);
			maxFileSizeEchos = readInt("MaxFileSizeEchos", ini);
			
			// An empty default makes a missing path fall back to the personal documents folder,
			// for example Documents\X-Service\ for the vendor "X".
			ini.DefaultReturn = "";
			// Path to the service records
			serviceRecordPath = ini.GetIniValue("StartOptions", "ServiceRecordPath");
			if(serviceRecordPath == "")
				serviceRecordPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), vendorKey + "-Service") + Path.DirectorySeparatorChar;
			if(!Directory.Exists(serviceRecordPath))
			{
				try 
				{
					// A failure to create the folder is only traced. The path is kept even if the
					// folder does not exist.
					Directory.CreateDirectory(serviceRecordPath);
				}
				catch(Exception e)
				{
					Trace.WriteLine("Creation of ServiceRecord Path failed: " + e.Message, "DtmStartOptions");
				}
			}

			// The default is still "" here, so a missing key fails to parse, gives 0 and is then
			// replaced by 255.
			maxCommunicationDataLen = readInt("MaxCommunicationDataLen", ini);
			if(maxCommunicationDataLen == 0)
				maxCommunicationDataLen = 255; // default

			// The default is still "", so a missing key gives 0, which means the refresh is off.
			cyclicParameterRefreshTime = readInt("CyclicParameterRefreshTime", ini);

			// This key defaults to on only for the vendor key "ZALVAREN".
			ini.DefaultReturn = vendorKey == "ZALVAREN" ? "1" : "0";
			useVvoChannelInfo = readBool("UseVvoChannelInfo", ini);
		}

		private bool readBool(string key, IniFile ini)
		{
			string v = ini.GetIniValue("StartOptions", key );
			// Only the exact text "0" means false. Any other text, including "", "false" or "0 "
			// with a space, reads as true.
			if(v == "0") return false;
			return true;
		}

		/// <summary>
		/// Returns 0 for any value that does not parse, so 0 cannot be told apart from a bad value.
		/// </summary>
		private int readInt(string key, IniFile ini)
		{
			string v = ini.GetIniValue("StartOptions", key );
			try 
			{
				return Int32.Parse(v);	
			}
			catch 
			{
				return 0;
			}
		}
		/// <summary>
		/// Writes a fresh file and overwrites one that already exists. Keys that are left out of
		/// the file fall back to the defaults in Read.
		/// </summary>
		public void Create(string sDtmIniFilePath)
		{
			string dirDtmIni = Path.GetDirectoryName(sDtmIniFilePath);
			if(!Directory.Exists(dirDtmIni)) Directory.CreateDirectory(dirDtmIni);		
			StreamWriter sw = File.CreateText(sDtmIniFilePath);
			sw.WriteLine("[StartOptions]");
			sw.WriteLine("TrendAutostart = 0");
			sw.WriteLine("HighResolution = 0");
			sw.WriteLine("Echodata = 1");
			sw.WriteLine("ExtendedDisplayRange = 0");
			sw.WriteLine("LoadallCurves = 0");
			sw.WriteLine("AuditTrail = 1");
			sw.WriteLine("IdentificationArea = 1");
			sw.WriteLine("AutoEchoUpload = 1");
			sw.WriteLine("SynchronizedMode = 1");
			sw.WriteLine("UseDtmInfoTypeDescriptorText = 0");
			sw.WriteLine("MaxFileSizeMeasValues = 500");
			sw.WriteLine("MaxFileSizeEchos = 500");
			
			sw.Flush();
			sw.Close();
		}


	}
}
