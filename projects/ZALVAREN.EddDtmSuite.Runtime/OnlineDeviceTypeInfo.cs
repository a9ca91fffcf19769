/*
 * Describes one device's identity and state as seen online, as a plain data object whose public
 * properties carry XmlAttribute, so XmlSerializer writes each as an attribute named after the
 * property. The constructor sets the strings to empty and starts the check state at typeUnknown,
 * the lock state at parameterizationNotSIL and the parameter version at 1. Fields it skips start
 * at the language default. Properties only store and return their fields. Equals compares eight
 * identity and version fields and ignores the rest, so two instances can be equal while differing
 * in address, serial number or flags.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class OnlineDeviceTypeInfo
    {
        /// <summary>
        /// enumeration for internal checking result
        /// </summary>
        public enum TypeCheckInfo
        {
            /// <summary>
            /// typeUnknown is 0, the enum's default, so an unassigned value reads as unknown.
            /// XmlSerializer writes enum member names, so renaming a member breaks XML already
            /// written.
            /// </summary>
            typeUnknown = 0,
            checkedOk = 1,
            checkedWrong = 2
        }

        /// <summary>
        /// One of the eight fields Equals compares, so the same device marked checkedOk in one
        /// instance and checkedWrong in another gives false.
        /// </summary>
        private TypeCheckInfo typeCheckState;
        /// <summary>
        /// Add Support for Lock State
        /// </summary>
        private DtmContext.DeviceLockStates lockState = DtmContext.DeviceLockStates.parameterizationNotSIL;
        private string fieldbusDeviceId;
        private string fieldbusMfrId;
        private string subDeviceType;
        private string deviceName;
        private string plattform;
        private string serialNumber;
        private int firmwareVersion;
        private int firmwareVersionBoot;
        private int vvo3ParameterVersion;
        private int fieldBusAddress;
        private int whgDevice;
        private int silDevice;
        private bool isSpareElectronics;
        private bool isRunningBootPart;
        private bool isDeviceConnected;
        private bool isSimulationLocked;
        private int measurementPrinciple;

        private int deviceRev;
        private int busTypeId;

        // Constructor
        public OnlineDeviceTypeInfo()
        {
            // Strings start empty rather than null, so XmlSerializer writes them as empty
            // attributes and Equals compares "" with "". isSpareElectronics, silDevice,
            // measurementPrinciple, deviceRev and busTypeId are not set here and start at 0 or
            // false.
            typeCheckState = TypeCheckInfo.typeUnknown;
            fieldbusDeviceId = "";
            fieldbusMfrId = "";
            subDeviceType = "";
            deviceName = "";
            plattform = "";
            firmwareVersion = 0;
            firmwareVersionBoot = 0;

            fieldBusAddress = 0;
            whgDevice = 0;
            // Repeats the field initializer's value. Initializers run before the constructor body,
            // so either one alone gives the same start.
            lockState = DtmContext.DeviceLockStates.parameterizationNotSIL;

            // Starts at 1, unlike the other ints. Equals compares it, so a new instance and one
            // whose value was set to 0 are not equal.
            vvo3ParameterVersion = 1;
            serialNumber = "";
            isRunningBootPart = false;
            isDeviceConnected = false;
            isSimulationLocked = false;
        }

        [XmlAttribute()]
        public TypeCheckInfo TypeCheckState
        {
            get
            {
                return typeCheckState;
            }
            set
            {
                typeCheckState = value;
            }
        }

        [XmlAttribute()]
        public string FieldbusDeviceId
        {
            get
            {
                return fieldbusDeviceId;
            }
            set
            {
                fieldbusDeviceId = value;
            }
        }

        [XmlAttribute()]
        public string FieldbusMfrId
        {
            get
            {
                return fieldbusMfrId;
            }
            set
            {
                fieldbusMfrId = value;
            }
        }

        [XmlAttribute()]
        public string SubDeviceType
        {
            get
            {
                return subDeviceType;
            }
            set
            {
                subDeviceType = value;
            }
        }

        [XmlAttribute()]
        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
            }
        }

        [XmlAttribute()]
        public int FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                firmwareVersion = value;
            }
        }

        [XmlAttribute()]
        public int FirmwareVersionBoot
        {
            get
            {
                return firmwareVersionBoot;
            }
            set
            {
                firmwareVersionBoot = value;
            }
        }

        [XmlAttribute()]
        public int Vvo3ParameterVersion
        {
            get
            {
                return vvo3ParameterVersion;
            }
            set
            {
                vvo3ParameterVersion = value;
            }
        }

        [XmlAttribute()]
        public int FieldBusAddress
        {
            get
            {
                return fieldBusAddress;
            }
            set
            {
                fieldBusAddress = value;
            }
        }

        [XmlAttribute()]
        public int WhgDevice
        {
            get
            {
                return whgDevice;
            }
            set
            {
                whgDevice = value;
            }
        }

        [XmlAttribute()]
        public int SilDevice {
            get {
                return silDevice;
            }
            set {
                silDevice = value;
            }
        }  
      
        [XmlAttribute()]
        public string Plattform
        {
            get
            {
                return plattform;
            }
            set
            {
                plattform = value;
            }
        }

        /// <summary>
        /// Add Support for Lock State
        /// </summary>
        [XmlAttribute()]
        public DtmContext.DeviceLockStates LockState
        {
            get
            {
                return lockState;
            }
            set
            {
                lockState = value;
            }
        }

        [XmlAttribute()]
        public bool IsSpareElectronics
        {
            get
            {
                return isSpareElectronics;
            }
            set
            {
                isSpareElectronics = value;
            }
        }

        [XmlAttribute()]
        public bool IsRunningBootPart
        {
            get
            {
                return isRunningBootPart;
            }
            set
            {
                isRunningBootPart = value;
            }
        }

        [XmlAttribute()]
        public bool IsDeviceConnected
        {
            get
            {
                return isDeviceConnected;
            }
            set
            {
                isDeviceConnected = value;
            }
        }

        [XmlAttribute()]
        public bool IsSimulationLocked
        {
            get
            {
                return isSimulationLocked;
            }
            set
            {
                isSimulationLocked = value;
            }
        }


        [XmlAttribute()]
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
            }
        }

        /// <summary>
        /// The attribute name comes from the property, not the field, so measurementPrinciple is
        /// written as P3MeasurementPrinciple, and renaming the property changes the XML. Equals
        /// compares none of the three P3 values.
        /// </summary>
        [XmlAttribute()]
        public int P3MeasurementPrinciple
        {
            get
            {
                return measurementPrinciple;
            }
            set
            {
                measurementPrinciple = value;
            }
        }

        [XmlAttribute()]
        public int P3DeviceRev
        {
            get {
                return deviceRev;
            }
            set
            {
                deviceRev = value;
            }
        }

        [XmlAttribute()]
        public int P3BusTypeId
        {
            get
            {
                return busTypeId;
            }

            set
            {
                busTypeId = value;
            }
        }

        /// <summary>
        /// Equality rests on typeCheckState, both fieldbus ids, subDeviceType, deviceName, both
        /// firmware versions and vvo3ParameterVersion. Lock state, address, serial number,
        /// platform, approval ints, the flags and the P3 values take no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as-cast gives null for a null argument or another type, which returns false,
            // while an instance of a derived class passes.
            OnlineDeviceTypeInfo onlineInfoItem = obj as OnlineDeviceTypeInfo;
            if (onlineInfoItem == null)
                return false;
            // String == compares ordinally and case-sensitively. Example: two instances alike in
            // these eight fields but with serialNumber "A" against "B" and fieldBusAddress 3
            // against 5 are equal, while deviceName "abc" against "ABC" makes them unequal.
            if ((typeCheckState == onlineInfoItem.typeCheckState) &&
                (fieldbusDeviceId == onlineInfoItem.fieldbusDeviceId) &&
                (fieldbusMfrId == onlineInfoItem.fieldbusMfrId) &&
                (subDeviceType == onlineInfoItem.subDeviceType) &&
                (deviceName == onlineInfoItem.deviceName) &&
                (firmwareVersion == onlineInfoItem.firmwareVersion) &&                
                (vvo3ParameterVersion == onlineInfoItem.vvo3ParameterVersion) &&
                (firmwareVersionBoot == onlineInfoItem.firmwareVersionBoot))
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
