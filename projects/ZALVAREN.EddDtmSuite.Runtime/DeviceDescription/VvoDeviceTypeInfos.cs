/*
 * Holds the catalog of device types, together with catalog-wide vendor, DTM name, language and
 * platform settings, serialized as the DeviceTypeInfos XML type. Each GetDeviceType variant scans
 * Items in order and returns the first type whose fields match exactly, or null. The overloads
 * differ only in which identifying fields they compare.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// Container for the DeviceCatalogs
    /// </summary>
    [XmlType ("DeviceTypeInfos")]
    public class VvoDeviceTypeInfos
    {
        private string vendorName;
        private string dtmName;
        private string supportedLanguages;
        private bool plattformSupport; //PA/FF

        public VvoDeviceTypeInfos()
        {
            // Items starts as an empty collection, so the lookups below can iterate it on a fresh
            // instance. The other defaults remain for attributes missing from the XML.
            Items = new DeviceTypeInfoCollection();
            vendorName = "ZALVAREN";
			dtmName = "ZALVAREN plics DTM";
            supportedLanguages = "1031;1033;1034;1036;1040;1043;1049";
            plattformSupport = false; //PA/FF
        }

        #region Attributes
        [XmlAttribute]
        public string SupportedLanguages
        {
            get { return supportedLanguages; }
            set { supportedLanguages = value; }
        }

        [XmlAttribute]
        public string VendorName
        {
            get { return vendorName; }
            set { vendorName = value; }
        }

        [XmlAttribute]
        public string DtmName
        {
            get { return dtmName; }
            set { dtmName = value; }
        }

        [XmlAttribute]
        public bool PlattformSupport
        {
            get { return plattformSupport; }
            set { plattformSupport = value; }
        }

        [XmlArrayItem(typeof(VvoDeviceTypeInfo))]
        public DeviceTypeInfoCollection Items;
        #endregion Attributes

        #region Additional Methods
        /// <summary>
        /// Returns the first type whose DeviceDescriptionPostfix equals typeId, compared
        /// case-sensitively, or null.
        /// </summary>
        public VvoDeviceTypeInfo GetDeviceType(string typeId)
        {
            VvoDeviceTypeInfo deviceType = null;
            foreach (VvoDeviceTypeInfo item in Items)
                if (item.DeviceDescriptionPostfix == typeId)
                {
                    deviceType = item;
                    break;
                }

            return deviceType;
        }

        public VvoDeviceTypeInfo GetDeviceType(string manuId, string deviceId, string subDeviceId)
        {
            VvoDeviceTypeInfo deviceType = null;
            // An empty subDeviceId leaves SubDeviceType out of the match. Any other value,
            // including null, must equal SubDeviceType exactly.
            if (subDeviceId == "")
            {
                foreach (VvoDeviceTypeInfo item in Items)
                    if (item.ManufacturerId == manuId && item.DeviceTypeId == deviceId)
                    {
                        deviceType = item;
                        break;
                    }
            }
            else
            {
                foreach (VvoDeviceTypeInfo item in Items)
                    if (item.ManufacturerId == manuId && item.SubDeviceType == subDeviceId && item.DeviceTypeId == deviceId)
                    {
                        deviceType = item;
                        break;
                    }
            }
            return deviceType;
        }

        public VvoDeviceTypeInfo GetDeviceType(int manuId, int deviceId, string busType)
        {
            VvoDeviceTypeInfo deviceType = null;
            // The ints are turned into decimal text; for example, manuId 26 is compared with "26",
            // so an entry stored as "0x1A" or "026" is not found. busType is compared
            // case-sensitively.
            foreach (VvoDeviceTypeInfo item in Items)
                if (item.ManufacturerId == manuId.ToString() && item.DeviceTypeId == deviceId.ToString() && item.FieldbusInterface == busType)
                {
                    deviceType = item;
                    break;
                }
            return deviceType;
        }

        /// <summary>
        /// Both Name and Generation must match exactly. A type without a Generation attribute keeps
        /// the empty default and matches only an empty generation.
        /// </summary>
        public VvoDeviceTypeInfo GetDeviceTypeForGeneration(string name, string generation)
        {
            VvoDeviceTypeInfo deviceType = null;
            foreach (VvoDeviceTypeInfo item in Items)
                if (item.Name == name && item.Generation == generation)
                {
                    deviceType = item;
                    break;
                }
            return deviceType;
        }
       #endregion Additional Methods
    }
}
