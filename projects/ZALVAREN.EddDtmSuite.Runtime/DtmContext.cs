using System;
using System.IO;
using System.Xml.Serialization;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Session context of one DTM instance: device type, paths, FDT state and user, connection
    /// and lock state. The business object owns it; a GUI gets a copy through the private message
    /// "GetContext" (Serialize/DeSerialize). Live objects (container, function set) are not serialized.
    /// </summary>
    public class DtmContext
    {
        /// <summary>
        /// Lock state of the connected device. The device's "State" byte of the SIL structure
        /// (P2/P3) is cast to this enum; its first five values follow the order the lock
        /// assistant lists them in.
        /// </summary>
        public enum DeviceLockStates
        {
            Unlocked = 0,
            Locked = 1,
            SILLocked = 2,
            silUnlocked = 3,
            lockedForVerify = 4,
            parameterizationNotSIL,
            Undefined,
            Sil,
            SoftwareLocked,
            InOperation_SILmode,
            UnderVerification,
            verificationFailed,
            unlockedFree,
            unlockedQualified,
            lockedFree,
            lockedQualified,
            SILEdit,
            Edit,
            HmiLocked,
            TempHmiLocked,
            HwLocked,
            LockedByOther,
            OnlineLocked,
            Opened,
            Offline,
            AssemblyDismantlingLocked,
            NoAppLockingPossible,
            Lock_optimization,
            READ_ONLY
        }

        /// <summary>
        /// DTM user level, ordered: a higher value includes the rights of the lower ones.
        /// </summary>
        public enum DtmUsers
        {
            Normal = 0,
            ServiceAndEngineeringTools = 1,
            DtmLoginService = 2
        }

        /// <summary>
        /// Connection state between the DTM and its device.
        /// </summary>
        public enum ConnectionStates
        {
            Disconnected = 0,
            Connected,
            Online,
            OnlinePlus,
            VVOConnectedParent,
            Cancelled,
            DTMOffline,
            NoParameterSet,
            Tracing,
            PacmI2C
        }

        /// <summary>
        /// Fieldbus the device is connected through.
        /// </summary>
        public enum FieldbusProtocols
        {
            none = 0,
            Hart,
            Profibus,
            FoundationFieldbus
        }

        /// <summary>
        /// State of the service recording.
        /// </summary>
        public enum ServiceRecordStates
        {
            NoRecord = 0,
            RecordActive,
            RecordpPasuse,
            RecordEnd,
            StopRequest
        }

        private EnvironmentSpecificContext specificFunctionContext = new EnvironmentSpecificContext();
        private OnlineDeviceTypeInfo onlineInfo = new OnlineDeviceTypeInfo();
        private DeviceTypeRelatedData typeData = new DeviceTypeRelatedData();
        private VendorInfo dtmVendor = new VendorInfo();

        public DtmContext()
        {
            DeviceTypeId = "";
            FunctionNameSpace = "";
            Plattform = "";
            DtmPath = "";
            DtmFamily = "";
            DtmProgId = "";
            DtmVersion = "";
            DtmDate = "";
            DtmCollection = "";
            LanguageId = "1033";
            FrameName = "";
            BusTypeParent = "";
            HelpFile = "";
            ViewerPath = "";
            SilPrinterPath = "";
            AssemblyPath = "";
            ExportFileExtension = "";
            DeviceTypeDescriptionTextId = "";
            ServiceRecordFileName = "";
        }

        /// <summary>Environment (FDT frame) specific part: container, message boxes, start options.</summary>
        public EnvironmentSpecificContext SpecificFunctionContext
        {
            get { return specificFunctionContext; }
            set { specificFunctionContext = value; }
        }

        /// <summary>Device function set of the device family; looked up again after DeSerialize.</summary>
        [XmlIgnore]
        public IFunctionCall FunctionCall { get; set; }

        [XmlIgnore]
        public IFdtContainer FdtContainer
        {
            get { return specificFunctionContext.FdtContainer; }
            set { specificFunctionContext.FdtContainer = value; }
        }

        [XmlIgnore]
        public string DtmSystemTag
        {
            get { return specificFunctionContext.DtmSystemTag; }
            set { specificFunctionContext.DtmSystemTag = value; }
        }

        [XmlIgnore]
        public string SystemGuiLabel
        {
            get { return specificFunctionContext.SystemGuiLabel; }
            set { specificFunctionContext.SystemGuiLabel = value; }
        }

        [XmlIgnore]
        public bool PrivateDialogEnabled
        {
            get { return specificFunctionContext.PrivateDialogEnabled; }
            set { specificFunctionContext.PrivateDialogEnabled = value; }
        }

        // device type
        public string DeviceTypeId { get; set; }
        public string FunctionNameSpace { get; set; }
        public string Plattform { get; set; }
        public string DtmFamily { get; set; }
        public string DeviceTypeDescriptionTextId { get; set; }
        public string ExportFileExtension { get; set; }
        public string HelpFile { get; set; }

        public DeviceTypeRelatedData TypeData
        {
            get { return typeData; }
            set { typeData = value; }
        }

        /// <summary>Identity and state read from the connected device.</summary>
        public OnlineDeviceTypeInfo OnlineInfo
        {
            get { return onlineInfo; }
            set { onlineInfo = value; }
        }

        // installation
        public string DtmPath { get; set; }
        public string ViewerPath { get; set; }
        public string SilPrinterPath { get; set; }
        public string AssemblyPath { get; set; }
        public string DtmProgId { get; set; }
        public string DtmVersion { get; set; }
        public string DtmDate { get; set; }
        public string DtmCollection { get; set; }
        public int DtmLicence { get; set; }

        public VendorInfo DtmVendor
        {
            get { return dtmVendor; }
            set { dtmVendor = value; }
        }

        /// <summary>Folder of the pictures (pages, device bitmaps).</summary>
        [XmlIgnore]
        public string DtmPicturePath
        {
            get { return Path.Combine(DtmPath, "Bitmaps"); }
        }

        // frame
        public string FrameName { get; set; }
        public bool Fdt121Frame { get; set; }
        public string LanguageId { get; set; }
        public FdtTypes.FdtStates DtmState { get; set; }
        public FdtTypes.FdtUsers FdtUser { get; set; }
        public bool FdtAdminFlag { get; set; }
        public DtmUsers DtmUser { get; set; }
        public bool PactwareDirectMode { get; set; }

        /// <summary>True while this DTM holds the data lock of the frame.</summary>
        public bool FdtLock { get; set; }

        /// <summary>True when another DTM asks for the data lock.</summary>
        public bool FdtLockPossible { get; set; }

        // connection
        public ConnectionStates ConnectionState { get; set; }
        public FieldbusProtocols ConnectedViaFieldbus { get; set; }
        public string BusTypeParent { get; set; }

        /// <summary>True when the device can be reached (online, directly or through a parent).</summary>
        [XmlIgnore]
        public bool CommunicationPossible
        {
            get
            {
                return ConnectionState == ConnectionStates.Online
                    || ConnectionState == ConnectionStates.OnlinePlus
                    || ConnectionState == ConnectionStates.VVOConnectedParent;
            }
        }

        /// <summary>True when the DTM data is kept synchronized with the device: the start option SynchronizedMode.</summary>
        [XmlIgnore]
        public bool SynchronizedModeActive
        {
            get { return specificFunctionContext.StartOptions.SynchronizedMode; }
        }

        /// <summary>True when the lock state of the device allows changing its parameters.</summary>
        [XmlIgnore]
        public bool DeviceUnLocked
        {
            get
            {
                switch (onlineInfo.LockState)
                {
                    case DeviceLockStates.Undefined:    // no lock read: a P2 device without SIL
                    case DeviceLockStates.Unlocked:
                    case DeviceLockStates.silUnlocked:
                    case DeviceLockStates.parameterizationNotSIL:
                    case DeviceLockStates.unlockedFree:
                    case DeviceLockStates.unlockedQualified:
                    case DeviceLockStates.Edit:
                    case DeviceLockStates.SILEdit:
                        return true;
                    default:
                        return false;
                }
            }
        }

        // service recording
        public ServiceRecordStates ServiceRecordState { get; set; }
        public string ServiceRecordFileName { get; set; }

        /// <summary>
        /// True when the current DTM user has at least the level named (a DtmUsers name, as in the
        /// menu tree); an empty name means no restriction, an unknown name is never granted.
        /// </summary>
        public bool CheckUserLevel(string dtmUser)
        {
            if (string.IsNullOrEmpty(dtmUser)) return true;
            DtmUsers level;
            if (!Enum.TryParse(dtmUser, true, out level) || !Enum.IsDefined(typeof(DtmUsers), level)) return false;
            return DtmUser >= level;
        }

        /// <summary>
        /// Path of the help file of the device type in the given language (short name, e.g. "EN"):
        /// &lt;DtmPath&gt;\help\&lt;language&gt;\&lt;HelpFile&gt;, else &lt;DtmPath&gt;\help\&lt;HelpFile&gt;.
        /// </summary>
        public string GetHelpFile(string language)
        {
            string helpFile = Path.Combine(Path.Combine(Path.Combine(DtmPath, "help"), language), HelpFile);
            if (File.Exists(helpFile)) return helpFile;
            string common = Path.Combine(Path.Combine(DtmPath, "help"), HelpFile);
            return File.Exists(common) ? common : helpFile;
        }

        /// <summary>Reports an error to the frame (IDtmEvents.OnErrorMessage).</summary>
        public void OnError(string message)
        {
            specificFunctionContext.OnError(message);
        }

        public VvoDialogResult VvoFdtMessageBox(string text, VvoMessageBoxButtons buttons, VvoMessageBoxIcon icon, VvoMessageBoxDefaultButton defaultButton)
        {
            return VvoFdtMessageBox(text, SystemGuiLabel, buttons, icon, defaultButton);
        }

        /// <summary>Message box through the frame's dialog (IFdtDialog) where it offers one.</summary>
        public VvoDialogResult VvoFdtMessageBox(string text, string caption, VvoMessageBoxButtons buttons, VvoMessageBoxIcon icon, VvoMessageBoxDefaultButton defaultButton)
        {
            System.Windows.Forms.MessageBoxDefaultButton button;
            switch (defaultButton)
            {
                case VvoMessageBoxDefaultButton.Button2: button = System.Windows.Forms.MessageBoxDefaultButton.Button2; break;
                case VvoMessageBoxDefaultButton.Button3: button = System.Windows.Forms.MessageBoxDefaultButton.Button3; break;
                default: button = System.Windows.Forms.MessageBoxDefaultButton.Button1; break;
            }
            System.Windows.Forms.DialogResult res = specificFunctionContext.FdtMessageBox(text, caption,
                (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, button);
            return GetVvoDialogResult((int)res);
        }

        public VvoDialogResult VvoFdtQuestionBox(string text, VvoMessageBoxButtons buttons)
        {
            return VvoFdtMessageBox(text, SystemGuiLabel, buttons, VvoMessageBoxIcon.Question, VvoMessageBoxDefaultButton.Button1);
        }

        /// <summary>The context as XML (live objects left out).</summary>
        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DtmContext));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>A context from the XML written by <see cref="Serialize"/>.</summary>
        public static DtmContext DeSerialize(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DtmContext));
            using (StringReader reader = new StringReader(xml))
            {
                return (DtmContext)serializer.Deserialize(reader);
            }
        }
    }
}
