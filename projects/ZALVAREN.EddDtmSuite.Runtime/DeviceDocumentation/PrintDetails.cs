/*
 * Plain data holder for seven text fields and one flag, with no logic beyond storing and returning
 * them. The constructor puts every field into a known state, and each property then reads or
 * replaces its backing field directly. No setter validates, trims or copies its value, so whatever
 * a caller assigns, null included, is exactly what later readers get back.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public class PrintDetails
    {
        private string sDeviceName;
        private string sDeviceTag;
        private string sSerialNr;
        private string sRecordDtmVersion;
        private string sRecordStartAt;
        private string sRecordEndAt;
        private string sHeadline;
        private bool bPrintDeviceData;
        /// <summary>
        /// Every string starts as empty rather than null, so a fresh instance can be read without
        /// null checks until some setter stores null.
        /// </summary>
        public PrintDetails()
        {
            sDeviceName = "";
            sDeviceTag = "";
            sSerialNr = "";
            sRecordDtmVersion = "";
            sRecordStartAt = "";
            sRecordEndAt = "";
            sHeadline = "";
            // This flag alone defaults to set, so it reads true unless a caller clears it.
            bPrintDeviceData = true;
        }
        public string DeviceName
        {
            get
            {
                return sDeviceName;
            }
            set
            {
                sDeviceName = value;
            }
        }
        public string DeviceTag
        {
            get
            {
                return sDeviceTag;
            }
            set
            {
                sDeviceTag = value;
            }
        }
        public string SerialNr
        {
            get
            {
                return sSerialNr;
            }
            set
            {
                sSerialNr = value;
            }
        }
        /// <summary>
        /// Stored as free text; no version format is checked.
        /// </summary>
        public string RecordDtmVersion
        {
            get
            {
                return sRecordDtmVersion;
            }
            set
            {
                sRecordDtmVersion = value;
            }
        }
        /// <summary>
        /// RecordStartAt and RecordEndAt are plain strings: no date format, parsing or check that
        /// the start comes before the end is applied.
        /// </summary>
        public string RecordStartAt
        {
            get
            {
                return sRecordStartAt;
            }
            set
            {
                sRecordStartAt = value;
            }
        }
        public string RecordEndAt
        {
            get
            {
                return sRecordEndAt;
            }
            set
            {
                sRecordEndAt = value;
            }
        }
        public string Headline
        {
            get
            {
                return sHeadline;
            }
            set
            {
                sHeadline = value;
            }
        }
        /// <summary>
        /// Only the flag itself is kept here; this class does not act on it.
        /// </summary>
        public bool PrintDeviceData
        {
            get
            {
                return bPrintDeviceData;
            }
            set
            {
                bPrintDeviceData = value;
            }
        }
    }
}
