/*
 * Identification strings for the sensor behind a trend, all starting as empty strings. TrendCurve
 * parses DeviceTypeNo into a sub-device id and uses its platform and measuring type to decide how
 * statuses are shown.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

    public class TrendSensorInfo
    {
        public string DeviceName;
        public string DeviceTypeNo;
        public string DeviceVersion;
        public string SensorMeasType;
        public string SerialNumber;
        public string Tag;
        public string UnitTableSelection;

        public TrendSensorInfo()
        {
            this.Tag = string.Empty;
            this.SerialNumber = string.Empty;
            this.DeviceName = string.Empty;
            this.DeviceTypeNo = string.Empty;
            this.SensorMeasType = string.Empty;
            this.DeviceVersion = string.Empty;
            this.UnitTableSelection = string.Empty;
        }

        /// <summary>
        /// Parses DeviceTypeNo again on each call and returns true only when its measuring type is
        /// Met6xx.
        /// </summary>
        public bool IsMet()
        {
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(this.DeviceTypeNo);
            if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
            {
                return true;
            }
            return false;
        }
    }
}
