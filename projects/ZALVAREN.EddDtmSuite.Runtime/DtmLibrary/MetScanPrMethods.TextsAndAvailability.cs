using System;

using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>Output types, value numbers and WHG helpers of the MET/SCAN/PRAD functions.</summary>
    public partial class MetScanPrMethods : DtmMethodsBase
    {
        #region Output types (AbType, see BlockDefAB)

        protected const int OUTTYPE_Relay = 1;
        protected const int OUTTYPE_Current = 3;
        protected const int OUTTYPE_PulseRelay = 8;
        protected const int OUTTYPE_PulseCurrent = 10;
        protected const int OUTTYPE_DigitalIn = 11;
        protected const int OUTTYPE_DigitalOut = 12;
        protected const int OUTTYPE_Tendency = 13;
        protected const int OUTTYPE_SwitchPump = 14;

        #endregion

        #region Value numbers of the block variables

        /// <summary>FbValueSel / EbValueSel.</summary>
        protected enum fbValueSel { level = 0, massfluss_uncomp = 5, diffFillMassRemain = 6, rawDCCounter = 14 }

        /// <summary>FbUnitSel codes of the density based units (the number is the HART code).</summary>
        protected enum fbUnitSel { kgm3_44 = 44, kgm3_45 = 45, kgm3_48 = 48, kgm3_49 = 49, kgh_57 = 57 }

        /// <summary>AbValueSel.</summary>
        protected enum abValueSel { level = 0 }

        /// <summary>AbCurrentModeSel of the 4-20 mA output with 3.8 mA failure limit (with HART high-frequency).</summary>
        protected enum mode { i3_8 = 33, i3_8_HartHf = 39 }

        /// <summary>AbFalseSignalFunctionSel.</summary>
        protected enum abFalseSignalEnable { no = 0, yes = 1 }

        /// <summary>AbRelaisModeSel of the min/max relay.</summary>
        protected enum abRelais { min_max = 2 }

        /// <summary>PbValueSel of the relay volume.</summary>
        protected enum pbValueSel { relaisVolume = 2 }

        /// <summary>FbLinearisationSel: 0 linear, from 128 on the user tables.</summary>
        protected enum fbLinearisationSel { Linear = 0, VEGASON = 128 }

        /// <summary>MbType of the measured-value blocks (0: not configured).</summary>
        public enum MbTypes { not_supported = 0, Spin = 5, Relay = 6, CurrentOut = 7 }

        /// <summary>Unit tables named by the functions: the device's own table.</summary>
        protected static class NamedHCFathers
        {
            public const int Device = (int)UnitList.Table.VVO2;
        }

        /// <summary>Selections of the communication module (CM44) settings.</summary>
        public static class CM44_Methods
        {
            public enum CommunicationSelModes { RS232 = 0, Ethernet = 1, Profibus = 2 }
            public enum Rs232Protocols { CM44 = 0, Hart = 1, ZalvarenGateway = 2 }
            public enum PppDirection { Incoming = 0, Outgoing = 1, Both = 2 }
            public enum Rs232Parity { none = 0, odd = 1, even = 2 }
            public enum Rs232StoppBits { one = 0, oneAndHalf = 1, two = 2 }
            public enum Rs232DataBits { seven = 7, eight = 8 }
            public enum SmsModems { unused = 0, PSI = 1, SIMENS = 2 }
            /// <summary>10000 is "no provider" (see SmsProviderSel).</summary>
            public enum SmsProvider { unused = 10000 }
        }

        #endregion

        #region Texts

        /// <summary>Name of a measured value type: 0 or 10 physical, 1 percent, 2 linearised percent, 3 scaled.</summary>
        public string MeasValueTypeText(int valueType, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
        {
            switch (valueType)
            {
                case 0:
                case 10: return dictionary.Text("3804");
                case 1: return dictionary.Text("9");
                case 2: return dictionary.Text("11");
                case 3: return dictionary.Text("10");
                default: return "";
            }
        }

        /// <summary>Label of a measuring point: "Measuring point" and its number.</summary>
        public static string MstLabelText(int mstNo, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
        {
            return dictionary.Text("6123") + " " + mstNo.ToString();
        }

        #endregion

        #region WHG and block helpers

        /// <summary>The output block carries the WHG overfill approval (AbApprovalWhg 1).</summary>
        public bool IsWhgAB(int abNo, InstanceVariables vars)
        {
            InstanceVariable v = vars.GetVariable("AbApprovalWhg", NamedVariableType.AB, abNo);
            return v != null && v.ValueInt == 1;
        }

        /// <summary>The measuring point (function block) carries the WHG overfill approval (FbApprovalWhg 1).</summary>
        public bool IsWhgMst(int fbNo, InstanceVariables vars)
        {
            InstanceVariable v = vars.GetVariable("FbApprovalWhg", NamedVariableType.FB, fbNo);
            return v != null && v.ValueInt == 1;
        }

        /// <summary>The function block of the argument is a difference block whose inputs measure flow (both source blocks of type Flow).</summary>
        public bool CheckIfDifDurchfluss(DtmMethodArgument arg)
        {
            InstanceVariable type = arg.Variables.GetVariable("FbType", NamedVariableType.FB, arg.BlockNo);
            if (type == null || type.ValueInt != (int)BlockDefFB.FbApplications.Difference) return false;
            foreach (string source in new string[] { "FbSourceBlock", "FbSourceBlock2" })
            {
                InstanceVariable src = arg.Variables.GetVariable(source, NamedVariableType.FB, arg.BlockNo);
                InstanceVariable srcType = src == null ? null : arg.Variables.GetVariable("FbType", NamedVariableType.FB, src.ValueInt);
                if (srcType == null || srcType.ValueInt != (int)BlockDefFB.FbApplications.Flow) return false;
            }
            return true;
        }

        /// <summary>Text of the sensor type of an input block, for sensors not found in the sensor list.</summary>
        protected string SensortypeText(int ebNo, DtmMethodArgument arg)
        {
            InstanceVariable type = arg.Variables.GetVariable("EbSensorTypeSel", NamedVariableType.EB, ebNo);
            if (type == null) return "---";
            return Enum.IsDefined(typeof(BlockDefFB.SensorTypes), type.ValueInt)
                ? ((BlockDefFB.SensorTypes)type.ValueInt).ToString() : type.ValueStr;
        }

        /// <summary>The device reports data of its SIM card: a PLICSMOBILE, or a device with a GSM modem set.</summary>
        public bool SimCardInfoAvailable(DtmMethodArgument arg)
        {
            InstanceVariable modem = arg.Variables.GetVariable("SmsModem");
            return IsPlicsMobile(arg) || (modem != null && modem.ValueInt != (int)CM44_Methods.SmsModems.unused);
        }

        /// <summary>The device keeps a time format (12/24 h) that is written with the time.</summary>
        public bool TimeFormatAvailable(DtmMethodArgument arg)
        {
            return arg.Variables.GetVariable("TimeFormat") != null;
        }

        /// <summary>The device has relays whose switching time it counts.</summary>
        protected bool RelaisOnTimeAvailable(DtmMethodArgument arg)
        {
            InstanceVariable count = arg.Variables.GetVariable("MaxRelaisCount");
            return count != null && count.ValueInt > 0;
        }

        #endregion
    }
}
