using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Checks and lookups for the child DTMs below a controller (MET) or radio gateway.
    /// </summary>
    public static class FdtChildFunctions
    {
        /// <summary>
        /// Sensor type (BlockDefFB.SensorTypes) of a child sensor of a controller: a device of
        /// another manufacturer is a HART sensor, an own device is typed by its family name.
        /// </summary>
        public static int GetSensortypeForDeviceTypeIdMet(string manuId, int devId, string name)
        {
            if (manuId != "98" && manuId != "5654347")
                return (int)BlockDefFB.SensorTypes.HART;
            string n = (name ?? "").ToUpper();
            if (n.Contains("FLEX")) return (int)BlockDefFB.SensorTypes.Flex;
            if (n.Contains("PULS")) return (int)BlockDefFB.SensorTypes.Puls;
            if (n.Contains("SON")) return (int)BlockDefFB.SensorTypes.Son;
            if (n.Contains("DIF")) return (int)BlockDefFB.SensorTypes.Dif;
            if (n.Contains("BAR")) return (int)BlockDefFB.SensorTypes.Bar;
            if (n.Contains("CAP")) return (int)BlockDefFB.SensorTypes.Cap;
            return (int)BlockDefFB.SensorTypes.Undefined;
        }

        /// <summary>A controller accepts a child only with a system tag.</summary>
        public static bool ValidateAddChildMet(string channelId, string childSystemTag, DtmContext context)
        {
            return !String.IsNullOrEmpty(childSystemTag);
        }

        /// <summary>A radio gateway accepts a child only with a system tag.</summary>
        public static bool ValidateAddChildPlicsRadio(string channelId, string childSystemTag, DtmContext context)
        {
            return !String.IsNullOrEmpty(childSystemTag);
        }
    }
}
