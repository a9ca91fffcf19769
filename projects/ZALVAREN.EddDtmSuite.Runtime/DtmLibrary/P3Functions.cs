using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Base of the P3 platform families (P3PulsFlexFunctions, P3BarFunctions, P3FmcwFunctions).
    /// Holds the VVO3 index table, the platform tests on the device type id and the P3 hooks with
    /// the behaviour shared by the families; a family overrides what it does differently.
    /// </summary>
    public class P3Functions : DtmMethodsBase
    {
        /// <summary>DeviceState of the ident answer while the device runs its boot part.</summary>
        public const int VVODEVPART_BOOT = 1;

        /// <summary>
        /// VVO3 structures the DTM addresses by name. The value is the VVO3 index number, the same
        /// for every P3 family: V04/V96/V97 and struct_NN_* carry their number in the name, the
        /// others are numbered from 1001 in alphabetical order. The transaction and parameter
        /// files of the DTM (xml\Transaction_*.xml, Parameter_*.xml) use the same numbers.
        /// </summary>
        public enum Vvo3Struct
        {
            V04 = 4,
            struct_18_EventPacketCount = 18,
            struct_19_EventPacketPointer = 19,
            struct_20_EventPacketNext = 20,
            struct_21_EventRequest = 21,
            struct_22_EventRequestStatus = 22,
            struct_23_EventStorage = 23,
            struct_24_EventTransmissionFinished = 24,
            struct_25_ParameterPacketCount = 25,
            struct_26_ParameterPacketPointer = 26,
            struct_27_ParameterPacketNext = 27,
            struct_28_ParameterRequest = 28,
            struct_30_ParameterStorage = 30,
            struct_31_ParameterTransmissionFinished = 31,
            struct_32_ParameterRequestStatus = 32,
            V96 = 96,
            V97 = 97,
            AssetManagement = 1001,
            CsGetDeviceStatus = 1002,
            DeviceConfig = 1003,
            DeviceData = 1004,
            DeviceInfo = 1005,
            devIdent = 1006,
            devVar = 1007,
            echoFalseSignalAdministratorStatus = 1008,
            echoFalseSignalCurve = 1009,
            echoFalseSignalCurveApply = 1010,
            echoFalseSignalCurveData = 1011,
            echoFalseSignalCurveDataInfo = 1012,
            echoFalseSignalCurveSetAddress = 1013,
            echoFalseSignalCurveStatus = 1014,
            echoProfileControl = 1015,
            EventHistory = 1016,
            EventStorageReset = 1017,
            FalseSignalAction = 1018,
            FalseSignalCmdCreateExtend = 1019,
            FunctionCheckRequired = 1020,
            HART_ResetConfigurationChanged = 1021,
            HartFlag = 1022,
            identStruct = 1023,
            MeteringReset = 1024,
            OperatingHours = 1025,
            ParameterReset = 1026,
            RcbSimulateProcessPaGain = 1027,
            RcbSimulateProcessPbGain = 1028,
            RcbSimulateProcessPcGain = 1029,
            RecordText = 1030,
            RecordText2 = 1031,
            ResetLinearizationCurve = 1032,
            ResetUserMinMaxElectronicTemperature = 1033,
            ResetUserMinMaxLevelDistance = 1034,
            ResetUserMinMaxLevelReliability = 1035,
            ResetUserMinMaxSensorTemperatureValue = 1036,
            SecondCurrentOutput_Simulation = 1037,
            SENSORLINTABLE = 1038,
            SerialNumber = 1039,
            SignalProcessingReset = 1040,
            SilAction = 1041,
            SimulationCurrentOutput = 1042,
            SimulationCurrentOutputLimits = 1043,
            SimulationDielectricityLimits = 1044,
            SimulationDifferntialPressureLimits = 1045,
            SimulationFfFb1 = 1046,
            SimulationFfFb2 = 1047,
            SimulationFfFb3 = 1048,
            SimulationFlowLimits = 1049,
            SimulationHeight = 1050,
            SimulationHeightLimits = 1051,
            SimulationLayerThicknessLimits = 1052,
            SimulationLinPercent = 1053,
            SimulationLinPercentLimits = 1054,
            SimulationPaFb1 = 1055,
            SimulationPaFb2 = 1056,
            SimulationPaFb3 = 1057,
            SimulationPercent = 1058,
            SimulationPercentLimits = 1059,
            SimulationPhysical = 1060,
            SimulationPhysicalLimits = 1061,
            SimulationReliability = 1062,
            SimulationReliabilityLimits = 1063,
            SimulationSensorDensityValueLimits = 1064,
            SimulationSensorStaticPressureValueLimits = 1065,
            SimulationTemperature = 1066,
            SimulationTemperatureLimits = 1067,
            // the linearisation table takes one record per two points from here on (see SpecialCommFunctionLintableP3)
            StructLinTableP3 = 1200,
            SupplementaryUnits = 1069,
            Text = 1070,
            Text2 = 1071,
            TrendReset = 1072,
            UnitsDevice = 1073,
            VendorState = 1074,
            Verification = 1075,
            VerificationCount = 1076,
            VerificationListCount = 1077,
            VerificationRequest = 1078,
            VerificationRequestState = 1079,
            VerificationState = 1080,
            VerificationString = 1081,
            VerificationTextCount = 1082,
            VerifyString = 1083,
            VesselProfile = 1084,
            VVO3_PARA_GetPacketCountResponse = 1085,
            VVO3_PARA_LoadEchoCurveRequest = 1086,
            VVO3_PARA_LoadEchoCurveResponse = 1087,
            VVO3_PARA_LoadStoredEchoCurveRequest_Date = 1088,
            VVO3_PARA_ReadPacketData = 1089,
            VVO3_PARA_SetPacketPointer = 1090,
            VVO3_PARA_SetRecordingMode = 1091,
            VVO3_PARA_SetTriggerParameter = 1092,
            VVO3_PARA_StopRecordingMemory = 1093,
            VVO3_PARA_StoreCurveRequest = 1094,
            VVO3_PARA_StoreCurveResponse = 1095,
            VVO3_PARA_TransmissionFinished = 1096,
            vvo4_reps_qSILProofresults = 1097,
            vvo4_reps_qSILProofTest = 1098,
            VVO_VEGATOR_ADD_ELECTRONICS_HARDWARE_INFO = 1099,
            VVO_VEGATOR_ADD_ELECTRONICS_SERIAL_NO = 1100,
            VVO_VEGATOR_ADD_ELECTRONICS_SOFTWARE_INFO = 1101,
            Warmstart = 1102
        }

        /// <summary>VVO3 index number of a structure on the device with this type id.</summary>
        public static int Vvo3IndexNo(Vvo3Struct vvo3Struct, string deviceTypeId)
        {
            return Vvo3IndexNo(vvo3Struct, new ZalvarenSubDeviceId(deviceTypeId ?? "").MeasType);
        }

        /// <summary>VVO3 index number of a structure for a measuring type; the P3 families share one table.</summary>
        public static int Vvo3IndexNo(Vvo3Struct vvo3Struct, ZalvarenSubDeviceId.MeasuringTypes measType)
        {
            return (int)vvo3Struct;
        }

        #region Nested types

        /// <summary>Probe types of the guided-wave (Flex) devices: rods 0-99, cables 100-199, coax 200-299.</summary>
        public enum ProbeTypesFlex
        {
            Rod_dia_8mm = 0,
            Rod_dia_8mm_hygienic = 1,
            Rod_dia_10mm_coated = 2,
            Rod_dia_12mm = 3,
            Rod_dia_16mm = 4,
            Rod_dia_16mm_HT = 5,
            Rod_dia_16mm_HT_Ref = 6,
            Cable_dia_2mm_CW = 100,
            Cable_dia_2mm_GW = 101,
            Cable_dia_2mm_CW_HT = 102,
            Cable_dia_2mm_GW_HT = 103,
            Cable_dia_4mm_GW = 104,
            Cable_dia_4mm_CW = 105,
            Cable_dia_4mm_GW_HT = 106,
            Cable_dia_4mm_CW_HT = 107,
            Cable_dia_4mm_solids_GW = 108,
            Cable_dia_4mm_coated_GW = 109,
            Cable_dia_6mm_solids_GW = 110,
            Cable_dia_6mm_coated_GW = 111,
            Cable_dia_11mm_coated_GW = 112,
            Cable_dia_4mm = 113,
            Cable_dia_2mm_CW_HT_Ref = 114,
            Cable_dia_2mm_GW_HT_Ref = 115,
            Cable_dia_4mm_CW_HT_Ref = 116,
            Cable_dia_4mm_GW_HT_Ref = 117,
            Coax_dia_21x8mm = 200,
            Coax_dia_42x16mm = 201,
            Coax_dia_42x16mm_HT = 202,
            Coax_dia_21x6mm_HT = 203,
            Coax_dia_42x16mm_HT_Ref = 204
        }

        /// <summary>Values of the P3 selection variables the functions compare with.</summary>
        public static class P3Inhalt
        {
            /// <summary>MediumType: liquids 0, solids 1.</summary>
            public enum Medium { Liquid = 0 }

            /// <summary>ApplicationTypeLiquids of the Flex devices.</summary>
            public enum ApplicationTypeLiquids { Tank1 = 0, Interface = 2, InterfaceWithoutTank = 3, ToleranceTank = 4 }

            public enum Boolean { NO = 0 }

            /// <summary>CommonAdjustment_CommonAdjustment / CommonScaling_CommonSettings.</summary>
            public enum ProcessCommonAdjustment { CommonAdjustmentYes = 1 }

            /// <summary>ERCharacteristics: the dielectric figure is entered, or worked out from a distance.</summary>
            public enum ERCharacteristic { ERValue = 0, DistanceValue = 1 }
        }

        /// <summary>SensorSystemInfoMaster_MeasuringPrinciple of the pressure sensors.</summary>
        public enum MeasuringPrinciple { SPT8 = 1 }

        #endregion

        #region Platform tests on the device type id

        public static bool IsPuls(string deviceTypeId)
        {
            return IsPuls(new ZalvarenSubDeviceId(deviceTypeId ?? ""));
        }

        public static bool IsPuls(ZalvarenSubDeviceId id)
        {
            return id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls;
        }

        public static bool IsFlex(string deviceTypeId)
        {
            return IsFlex(new ZalvarenSubDeviceId(deviceTypeId ?? ""));
        }

        public static bool IsFlex(ZalvarenSubDeviceId id)
        {
            return id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex;
        }

        public static bool IsFmcw(string deviceTypeId)
        {
            return new ZalvarenSubDeviceId(deviceTypeId ?? "").MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw;
        }

        /// <summary>Relative, absolute and differential pressure devices.</summary>
        public static bool IsBar(string deviceTypeId)
        {
            switch (new ZalvarenSubDeviceId(deviceTypeId ?? "").MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The water level radar WL 61, a P3 Puls device (P3 device numbers are above 150, see
        /// ZalvarenSubDeviceId.Plattform): Puls code with device number 161, e.g. "11161".
        /// </summary>
        public bool IsWL61(string deviceTypeId)
        {
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(deviceTypeId ?? "");
            return (deviceTypeId ?? "").Trim().Length == 5 && IsPuls(id) && id.DeviceTypeNo == "161";
        }

        #endregion

        #region Helpers of the P3 families

        /// <summary>The WHG overfill approval is not active (items that WHG forbids).</summary>
        public bool IsNotWHG(DtmMethodArgument arg)
        {
            return !WhgActivated(arg);
        }

        /// <summary>Neither SIL nor WHG is active.</summary>
        public bool IsNotSilOrWhg(DtmMethodArgument arg)
        {
            return !IsSIL(arg) && !WhgActivated(arg);
        }

        /// <summary>
        /// VVO status of a PROFIBUS PA output status byte: the simulation bit 0x08 is set for
        /// "uncertain - simulated value" (0x60..0x63), everything else gives "0".
        /// </summary>
        public string PaOutStatusToVvoStatus(string paStatus)
        {
            return (IntParse(paStatus) & 0xFC) == 0x60 ? "8" : "0";
        }

        /// <summary>A coaxial probe without reference.</summary>
        public bool ProbeTypeCoax(DtmMethodArgument arg)
        {
            InstanceVariable v = arg.Variables.GetVariable("ProbeFlex_Type");
            return v != null && v.ValueInt >= 200 && v.ValueInt < 300 && !((ProbeTypesFlex)v.ValueInt).ToString().EndsWith("_Ref");
        }

        /// <summary>A coaxial probe with reference.</summary>
        public bool ProbeTypeCoaxRef(DtmMethodArgument arg)
        {
            InstanceVariable v = arg.Variables.GetVariable("ProbeFlex_Type");
            return v != null && v.ValueInt >= 200 && v.ValueInt < 300 && ((ProbeTypesFlex)v.ValueInt).ToString().EndsWith("_Ref");
        }

        /// <summary>A cable probe with reference.</summary>
        public bool ProbeTypeCableRef(DtmMethodArgument arg)
        {
            InstanceVariable v = arg.Variables.GetVariable("ProbeFlex_Type");
            return v != null && v.ValueInt >= 100 && v.ValueInt < 200 && ((ProbeTypesFlex)v.ValueInt).ToString().EndsWith("_Ref");
        }

        /// <summary>
        /// Whether the trend trigger value (index of the trigger list) is one of the recorded
        /// values. Trigger indices are no bit masks: trigger n stands for the recorded value bit
        /// 2^n, so trigger 19 is bit 524288.
        /// </summary>
        protected bool checkIfTriggerValueInRecordedValues(int triggerValue, int selectedValues)
        {
            if (triggerValue < 0 || triggerValue > 30) return false;
            return (selectedValues & (1 << triggerValue)) != 0;
        }

        /// <summary>
        /// Makes the variables follow a new value of a unit variable: every parameter whose unit
        /// code follows that variable gets its value converted from the old unit to the new one,
        /// then the unit variable takes the new value.
        /// </summary>
        public void ImportDeviceUnitCorrection(InstanceVariables vars, DtmMethodArgument arg, string unitVariable, string newUnit)
        {
            InstanceVariable unitVar = vars.GetVariable(unitVariable);
            if (unitVar == null) return;
            int oldCode = unitVar.ValueInt;
            int newCode = IntParse(newUnit);
            if (oldCode == newCode) return;

            System.Collections.Generic.List<InstanceVariable> follow = new System.Collections.Generic.List<InstanceVariable>();
            System.Collections.Generic.List<Parameter> pars = new System.Collections.Generic.List<Parameter>();
            foreach (Parameter par in arg.ParameterList.Items)
            {
                InstanceVariable v = vars.GetVariable(par.Name);
                if (v == null || v == unitVar) continue;
                object code = par.GetPropertyValue("UnitCode", arg.Context, vars, arg.Dictionary, "", 0, -1);
                if (code is int && (int)code == oldCode) { follow.Add(v); pars.Add(par); }
            }
            unitVar.ValueInt = newCode;
            UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            for (int i = 0; i < follow.Count; i++)
            {
                object code = pars[i].GetPropertyValue("UnitCode", arg.Context, vars, arg.Dictionary, "", 0, -1);
                if (code is int && (int)code == newCode)
                    follow[i].ValueDbl = units.ConvertUnit(follow[i].ValueDbl, oldCode, newCode);
            }
        }

        /// <summary>HART address 0 drives the loop current; any other address is multidrop (fixed current).</summary>
        public void AddressImportCorrections(InstanceVariables vars, DtmMethodArgument arg)
        {
            InstanceVariable address = vars.GetVariable("HartAddress");
            InstanceVariable mode = vars.GetVariable("LoopCurrentMode");
            if (address == null || mode == null) return;
            mode.ValueInt = address.ValueInt == 0 ? 1 : 0;
            mode.SetOfflineChanged();
        }

        /// <summary>A HART device in multidrop mode: the loop current is fixed (LoopCurrentMode 0).</summary>
        public bool CheckHartMultidropP3(DtmMethodArgument arg)
        {
            InstanceVariable mode = arg.Variables.GetVariable("LoopCurrentMode");
            return IsHart(arg) && mode != null && mode.ValueInt == 0;
        }

        /// <summary>A HART device whose loop current follows the measured value.</summary>
        public bool CheckHartStandardP3(DtmMethodArgument arg)
        {
            return IsHart(arg) && !CheckHartMultidropP3(arg);
        }

        /// <summary>Every scaling unit of every unit group, each once (for the export of the maximum lists).</summary>
        public SelectionList AllScalingUnitsSel(DtmMethodArgument arg)
        {
            SelectionList all = new SelectionList();
            for (int group = 0; group < 32; group++)
                foreach (SelctionListItem item in ScalingUnitsList(arg, group).Items)
                    if (all.Items[item.Name] == null) all.Items.Add(item);
            return all;
        }

        /// <summary>The items of a unit list (device unit codes) that CheckSiLimited lets through.</summary>
        public SelectionList CheckListSiLimited(SelectionList list, DtmMethodArgument arg)
        {
            int[] codes = new int[list.Items.Count];
            for (int i = 0; i < codes.Length; i++) codes[i] = list.Items[i].NumValue;
            System.Collections.Generic.List<int> allowed = new System.Collections.Generic.List<int>(CheckSiLimited(codes, arg));
            for (int i = list.Items.Count - 1; i >= 0; i--)
                if (!allowed.Contains(list.Items[i].NumValue)) list.Items.RemoveAt(i);
            return list;
        }

        /// <summary>Parameter name of the measured physical value (pressure of the active sensor).</summary>
        public virtual string GetParNameMWPhysicalValue(DtmMethodArgument arg)
        {
            return "PhysicalValue_Value";
        }

        /// <summary>Parameter name of the status of the measured physical value.</summary>
        public virtual string GetParNameMWPhysicalValueStatus(DtmMethodArgument arg)
        {
            string value = GetParNameMWPhysicalValue(arg);
            return value.EndsWith("_Value") ? value.Substring(0, value.Length - "_Value".Length) + "_Status" : value + "_Status";
        }

        /// <summary>Settings that change the device's configuration need a device that is not locked.</summary>
        public bool LockEnabled(DtmMethodArgument arg)
        {
            return arg.Context.DeviceUnLocked;
        }

        /// <summary>
        /// After the second sensor was switched on or off: an application the device no longer
        /// offers (DeviceApplicationList) falls back to the first one offered.
        /// </summary>
        public void PostEditActivateSlave(DtmMethodArgument arg)
        {
            keepInList(arg, "ApplicationConfigPressure_ActiveApplication", InvokeFunction("DeviceApplicationList", arg, null) as SelectionList);
        }

        /// <summary>After the application changed: a physical unit it does not offer (PhysicalUnitList) falls back to the first one offered.</summary>
        public void PostEditActiveDeviceApplication(DtmMethodArgument arg)
        {
            keepInList(arg, "DeviceUnits_PhysicalValueUnit", InvokeFunction("PhysicalUnitList", arg, null) as SelectionList);
        }

        private void keepInList(DtmMethodArgument arg, string name, SelectionList list)
        {
            InstanceVariable v = arg.Variables.GetVariable(name);
            if (v == null || list == null || list.Items.Count == 0) return;
            foreach (SelctionListItem item in list.Items)
                if (item.NumValue == v.ValueInt) return;
            ChangeVariable(name, list.Items[0].Name, arg, arg.ParameterList);
        }

        #endregion

        #region Order texts, service files and identification

        /// <summary>Rows of the order text tables (name and value).</summary>
        public int MaxOrderTextRows
        {
            get { return 20; }
        }

        /// <summary>Characters of one OrderText record; a longer row goes on in the next record.</summary>
        private const int orderTextChars = 18;

        private static XmlElement serviceDtm3Device(XmlDocument doc)
        {
            return doc.SelectSingleNode("ServiceDTM3/Devices/Device") as XmlElement;
        }

        /// <summary>Removes all order text records of the device in a ServiceDTM3 file.</summary>
        public void DeleteOrderText(XmlDocument doc)
        {
            XmlElement device = serviceDtm3Device(doc);
            if (device == null) return;
            foreach (XmlNode n in device.SelectNodes("OrderText")) device.RemoveChild(n);
        }

        /// <summary>
        /// Adds one order text record: name rows ("PartialNameOrderText") go to the V96 table,
        /// value rows to the V97 table, numbered by row.
        /// </summary>
        public void AddOrderText(XmlDocument doc, string id, int number, string text, ZalvarenSubDeviceId.MeasuringTypes measType)
        {
            XmlElement device = serviceDtm3Device(doc);
            if (device == null) return;
            XmlElement xe = doc.CreateElement("OrderText");
            xe.SetAttribute("id", id);
            xe.SetAttribute("index", Vvo3IndexNo(id == "PartialNameOrderText" ? Vvo3Struct.V96 : Vvo3Struct.V97, measType).ToString());
            xe.SetAttribute("number", number.ToString());
            xe.SetAttribute("value", text ?? "");
            device.AppendChild(xe);
        }

        /// <summary>Adds the reset of the order text pointer (Text structure) that must precede the records.</summary>
        public void AddOrderTextPointer(XmlDocument doc, ZalvarenSubDeviceId.MeasuringTypes measType)
        {
            XmlElement device = serviceDtm3Device(doc);
            if (device == null) return;
            XmlElement xe = doc.CreateElement("Parameter");
            xe.SetAttribute("id", "OrderTextPointer");
            xe.SetAttribute("index", Vvo3IndexNo(Vvo3Struct.Text, measType).ToString());
            xe.SetAttribute("subIndex", "256");
            xe.SetAttribute("dataType", "UBYTE");
            xe.SetAttribute("value", "0");
            device.AppendChild(xe);
        }

        /// <summary>
        /// Adds both order text tables row by row; a row is cut into records of 18 characters and
        /// ends with a shorter (possibly empty) record, as the order text reader expects.
        /// </summary>
        public void AddOrderTextTable(XmlDocument doc, string[] names, string[] values, ZalvarenSubDeviceId.MeasuringTypes measType)
        {
            addOrderTextRows(doc, "PartialNameOrderText", names, measType);
            addOrderTextRows(doc, "PartialValueOrderText", values, measType);
        }

        private void addOrderTextRows(XmlDocument doc, string id, string[] rows, ZalvarenSubDeviceId.MeasuringTypes measType)
        {
            for (int row = 0; row < rows.Length; row++)
            {
                string text = rows[row] ?? "";
                int pos = 0;
                for (; text.Length - pos >= orderTextChars; pos += orderTextChars)
                    AddOrderText(doc, id, row, text.Substring(pos, orderTextChars), measType);
                AddOrderText(doc, id, row, text.Substring(pos), measType);
            }
        }

        /// <summary>
        /// Keeps the one device node of a ServiceDTM3 file that fits the connected device: its
        /// measuring principle, fieldbus type and (for Flex) electronics variant, where the node
        /// names them. False when no node fits.
        /// </summary>
        public bool SelectServiceDtm3DeviceNode(string measTypeId, int busType, int electronicsVariant, bool isFlex,
            XmlDocument doc, int firmwareVersion, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
        {
            XmlNode devices = doc.SelectSingleNode("ServiceDTM3/Devices");
            if (devices == null) return false;
            XmlElement chosen = null;
            foreach (XmlElement device in devices.SelectNodes("Device"))
            {
                if (device.HasAttribute("messprinzip") && measTypeId != null && device.GetAttribute("messprinzip") != measTypeId) continue;
                if (device.HasAttribute("fieldbusType") && IntParse(device.GetAttribute("fieldbusType")) != busType) continue;
                if (isFlex && device.HasAttribute("electronicsVariant") && IntParse(device.GetAttribute("electronicsVariant")) != electronicsVariant) continue;
                chosen = device;
                break;
            }
            if (chosen == null) return false;
            foreach (XmlNode n in devices.SelectNodes("Device"))
                if (n != chosen) devices.RemoveChild(n);
            return true;
        }

        /// <summary>Checks a ServiceDTM3 file: it must parse and hold a device node; otherwise it is emptied.</summary>
        public override void CheckServiceDtmDeviceDetails(ref string downloadXml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(downloadXml);
                if (serviceDtm3Device(doc) == null) downloadXml = "";
            }
            catch (XmlException)
            {
                downloadXml = "";
            }
        }

        /// <summary>Name of an electronics variant as the service files write it.</summary>
        public static string ElectronicsVariantName(int electronicsVariant)
        {
            return electronicsVariant.ToString();
        }

        /// <summary>
        /// Sub device type id of a device that reports none: measuring principle and bus type
        /// with the fieldbus device type as device number.
        /// </summary>
        public string GetSubDeviceTypeForBusId(int fieldBusManufacturerId, int fieldBusDeviceType, string busType, string measType, DtmContext context)
        {
            return new ZalvarenSubDeviceId((fieldBusDeviceType % 1000).ToString(), busType, measType).SubId;
        }

        /// <summary>
        /// Version of the VVO3 parameter set: the highest n of xml\Parameter_&lt;id&gt;_&lt;n&gt;.xml
        /// that the firmware's major version reaches, else 1.
        /// </summary>
        public int GetVvo3ParameterVersion(int firmwareVersion, string subDeviceTypeId, int silDevice, string dtmPath)
        {
            int major = new DeviceVersionInfo(firmwareVersion, true).Major;
            int best = 1;
            string dir = System.IO.Path.Combine(dtmPath ?? "", "xml");
            if (!System.IO.Directory.Exists(dir)) return best;
            foreach (string file in System.IO.Directory.GetFiles(dir, "Parameter_" + subDeviceTypeId + "_*.xml"))
            {
                int n;
                string tail = System.IO.Path.GetFileNameWithoutExtension(file).Substring(("Parameter_" + subDeviceTypeId + "_").Length);
                if (int.TryParse(tail, out n) && n > best && n <= major) best = n;
            }
            return best;
        }

        #endregion

        #region Event list, scaling and formatting helpers

        /// <summary>Label of a parameter in the event list: its text from the event list labels, else index and subindex.</summary>
        public string GetEventListParameterLabel(DtmMethodArgument arg, int index, int subIndex, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList, EventListLabels labelsList)
        {
            string label = string.Format("Index:{0} Subindex:{1}", index, subIndex);
            EventListParameterLabel evLabel = labelsList == null ? null : labelsList.GetVVO3Item(index, subIndex);
            if (evLabel != null)
            {
                if (!string.IsNullOrEmpty(evLabel.LabelId)) label = arg.Dictionary.Text(evLabel.LabelId, evLabel.LabelReplaceText);
                else if (!string.IsNullOrEmpty(evLabel.Label)) label = evLabel.Label;
            }
            return label;
        }

        /// <summary>Value of a parameter change in the event list: with its unit, or as the text of its selection list.</summary>
        public string GetEventListParameterValue(DtmMethodArgument arg, EventHistoryParameterItem parEvent, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList,
            EventListLabels labelsList, SelectionLists enumLists, UnitList ul)
        {
            string value = parEvent.Value;
            if (parEvent.UnitCode != 0 && parEvent.UnitCode != 251 && ul != null)
                return value + " " + ul.Unit(parEvent.UnitCode);
            EventListParameterLabel evLabel = labelsList == null ? null : labelsList.GetVVO3Item(parEvent.Index, parEvent.SubIndex);
            if (evLabel != null && enumLists != null && !string.IsNullOrEmpty(evLabel.SelectionListVVO3))
            {
                SelectionList sel = enumLists.Items["vvo3." + evLabel.SelectionListVVO3];
                string text = sel == null ? "" : sel.GetLabelById(IntParse(value), arg.Dictionary);
                if (!string.IsNullOrEmpty(text)) value = text;
            }
            return value;
        }

        /// <summary>Float values of the parameter changes get the decimals of their unit.</summary>
        public virtual void EventListParameterValueCorrections(DtmMethodArgument arg, EventHistory evh, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList)
        {
            for (int i = 0; i < evh.Count; i++)
            {
                EventHistoryParameterItem item = evh[i] as EventHistoryParameterItem;
                if (item == null || item.TypeId != (int)VvoTransaction.VVODataTypes.FLOAT) continue;
                double d;
                try { d = DoubleParseWithException(item.Value); }
                catch (FormatException) { continue; }
                item.Value = GetFormatedValue(d, FormatInfo(arg, item.UnitCode, 3));
            }
        }

        /// <summary>FOUNDATION fieldbus output status byte to VVO status (same layout as PROFIBUS PA).</summary>
        public string FfOutStatusToVvoStatus(string ffStatus)
        {
            return PaOutStatusToVvoStatus(ffStatus);
        }

        /// <summary>"1" when the bit of the PA function block alarm summary is set, else "0".</summary>
        public string GetFbAlmValue(DtmMethodArgument arg, string variableName, int bit)
        {
            InstanceVariable v = arg.Variables.GetVariable(variableName);
            return v != null && ((v.ValueInt >> bit) & 1) == 1 ? "1" : "0";
        }

        public double GetFormatedValueDbl(double value, int decimals)
        {
            return Math.Round(value, Math.Max(0, Math.Min(15, decimals)));
        }

        /// <summary>
        /// The comma separated parameters that the device description knows and the instance data
        /// hold; with onlyNotLoaded only those not read from the device yet.
        /// </summary>
        public string ParameterListForPage(string parameters, InstanceVariables vars, Parameters parList, bool onlyNotLoaded)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            foreach (string name in (parameters ?? "").Split(','))
            {
                string n = name.Trim();
                InstanceVariable v = vars.GetVariable(n);
                if (n == "" || v == null || parList.Items.GetItemByName(n) == null) continue;
                if (onlyNotLoaded && v.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded) continue;
                result.Add(n);
            }
            return string.Join(",", result.ToArray());
        }

        /// <summary>
        /// Same for a page of the page definition: its elements' and used variables' names; "" for
        /// an unknown page.
        /// </summary>
        public string ParameterListForPage(string pageName, Pages pages, InstanceVariables vars, Parameters parList, bool onlyNotLoaded)
        {
            Page page = pages == null ? null : pages.getPageByName(pageName);
            if (page == null) return "";
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            for (int i = 0; i < page.PageElements.Count; i++)
                if (!names.Contains(page.PageElements[i].ID)) names.Add(page.PageElements[i].ID);
            if (page.UsedVariables != null)
                for (int i = 0; i < page.UsedVariables.Count; i++)
                    if (!names.Contains(page.UsedVariables[i].Name)) names.Add(page.UsedVariables[i].Name);
            return ParameterListForPage(string.Join(",", names.ToArray()), vars, parList, onlyNotLoaded);
        }

        /// <summary>Unit group of the level scaling from its unit (the last group holding it wins); not marked for writing.</summary>
        public bool SetScalingUnitGroupSel_Level(DtmMethodArgument arg)
        {
            InstanceVariable unit = arg.Variables.GetVariable(GetParNameScalingUnit(arg));
            InstanceVariable group = arg.Variables.GetVariable("UnitGroup_ScalingUnitGroup");
            if (unit == null || group == null) return false;
            int found = 0;
            for (int i = 0; i < 10; i++)
                foreach (SelctionListItem item in ScalingUnitsList(arg, i).Items)
                    if (item.NumValue == unit.ValueInt) found = i;
            group.ValueInt = found;
            group.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            group.Modified = 0;
            return true;
        }

        /// <summary>Decimal places of the scaled value: 0 to 4.</summary>
        public SelectionList SkalierungFormat()
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, "#"));
            for (int i = 1; i <= 4; i++)
                list.Items.Add(new SelctionListItem(i, "#." + new string('#', i)));
            return list;
        }

        #endregion

        #region P3 hooks

        public virtual SelectionList ScalingUnitsList(DtmMethodArgument arg, int messgroesse)
        {
            return new SelectionList();
        }

        public virtual SelectionList TemperatureUnitList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual MvItemInfoList DiagnosisWindowList(DtmMethodArgument arg)
        {
            return new MvItemInfoList { Blocks = new MvItemInfoListCollection() };   // the P3 pages list blocks
        }

        public virtual int FormatInfoDeviceUnit(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual void PostEditScalingUnitGroup(DtmMethodArgument arg)
        {
            
        }

        public virtual bool DisplayValue2Visible(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool CurrentOutput2Visible(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool CurrentMinMaxAdjVisible(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool LinearizationAssistentAvailable(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual System.Xml.XmlElement GetPaFbChannelValue(DtmMethodArgument arg, int simuNo, System.Xml.XmlDocument dynInfo)
        {
            return null;
        }

        public virtual string GetPaFbOutInputUnit(DtmMethodArgument arg, string OutName)
        {
            return "";
        }

        public virtual string PaOutSimulationToVvoStatus(DtmMethodArgument arg, System.Xml.XmlDocument dynVarList, string AIFBName, string statStr)
        {
            return "";
        }

        public virtual void PostReadCalibrationDate(DtmMethodArgument arg)
        {
            
        }

        public virtual void PostReadModificationDate(DtmMethodArgument arg)
        {
            
        }

        public virtual string FfOutSimulationToVvoStatus(DtmMethodArgument arg, XmlDocument dynVarList, string AIFBName, string statStr)
        {
            return "";
        }

        public virtual SelectionList PA_TB1_SecondaryValue1UnitList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList PA_TB1_SecondaryValue2UnitList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList PA_TB1_PrimaryValueUnitList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList ChannelList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList DisplayDarstellung(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList DisplayMessgroessen(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList PbIdentNumberSelector(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual MvItemInfoList MeasValueWindowList(DtmMethodArgument arg)
        {
            return new MvItemInfoList { Blocks = new MvItemInfoListCollection() };   // the P3 pages list blocks
        }

        public virtual SelectionList PaOutscaleUnitList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual string GetParNameScalingUnit(DtmMethodArgument arg)
        {
            return "";
        }

        public virtual SelectionList CurrentModeList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList ErrorCurrentTypeList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList ErrorCurrent2TypeList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual string GetParNameScalingFormat(DtmMethodArgument arg)
        {
            return "";
        }

        public virtual string GetParNameMinScale(DtmMethodArgument arg)
        {
            return "";
        }

        public virtual string GetParNameMaxScale(DtmMethodArgument arg)
        {
            return "";
        }

        public virtual string GetParNameDeviceUnit()
        {
            return "DeviceUnit";
        }

        public virtual string GetParNameResetType()
        {
            return "ResetSel";
        }

        public virtual string GetParNameAddElectronicsSerialNo()
        {
            return "AddElectronics_ElectronicsSerialNo";
        }

        public virtual string GetParNameAddElectronicsVariant()
        {
            return "AddElectronics_ElectronicsVariant";
        }

        public virtual string GetParNameAddElectronicsVariantIndex()
        {
            return "AddElectronics_ElectronicsVariantIndex";
        }

        public virtual string GetParNameEchoStorageEventTrigger()
        {
            return "EchoStorage_EventTrigger";
        }

        public virtual string GetParNameEchoStorageRecordMode()
        {
            return "EchoStorage_RecordMode";
        }

        public virtual string GetParNameEchoStorageSampleTimes()
        {
            return "EchoStorage_SampleTime_s";
        }

        public virtual int PA_FB1_PvScaleUnit(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual int PA_FB2_PvScaleUnit(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual string GetParNameEchoStorageStopMemoryFull()
        {
            return "EchoStorage_StopMemoryFull";
        }

        public virtual int PA_FB3_PvScaleUnit(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual int DeviceVariableCodeForPVUnit(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual int DeviceVariableCodeForSVUnit(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual string GetParNameEchoStorageTriggeredValue()
        {
            return "EchoStorage_TriggeredValue";
        }

        public virtual int DeviceVariableCodeUnit(DtmMethodArgument arg, string id)
        {
            return 0;
        }

        public virtual string GetParNameEchoStorageValueDifference()
        {
            return "EchoStorage_ValueDifference";
        }

        public virtual string GetParNameEchoStorageStartTrigger()
        {
            return "EchoStorage_StartTrigger";
        }

        public virtual string GetParNameEchoStorageStopTrigger()
        {
            return "EchoStorage_StopTrigger";
        }

        public virtual void GetComparisonCurveInfo(DtmMethodArgument arg, out string stateText, out string dateText)
        {
            stateText = ""; dateText = "";
        }

        public virtual bool CheckParameterChangeEventsSupported(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual string GetParNameGlobalChangeCounter()
        {
            return "GlobalChangeCounter";
        }

        public virtual string GetParNameEchoStorageStartTriggerCondition()
        {
            return "EchoStorage_StartTriggerCondition";
        }


        public virtual string GetParNameEchoStorageStopTriggerCondition()
        {
            return "EchoStorage_StopTriggerCondition";
        }

        public virtual string GetParNameEchoStorageStartTriggerValue()
        {
            return "EchoStorage_StartTriggerValue";
        }

        public virtual string GetParNameEchoStorageStopTriggerValue()
        {
            return "EchoStorage_StopTriggerValue";
        }

        public virtual bool EchoCurveStorageAvailable(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool FalseEchoCurveStorageAvailable(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual string GetParNameEchoStorageActivationStatus()
        {
            return "EchoStorage_ActivationStatus";
        }

        public virtual string GetParNameEchoStorageFirstEchoCurveTimes()
        {
            return "EchoStorage_FirstEchoCurveTime_s";
        }

        public virtual string GetParNameEchoStorageLastEchoCurveTimes()
        {
            return "EchoStorage_LastEchoCurveTime_s";
        }

        public virtual string GetParNameEchoStorageNumberRecordedEchoCurve()
        {
            return "EchoStorage_NumberRecordedEchoCurve";
        }

        public virtual string GetParNameEchoStorageComparisonEchoCurveTime_s()
        {
            return "EchoStorage_ComparisonEchoCurveTime_s";
        }

        /// <summary>
        /// Change counters of the P3 device parts, as the FMCW family lists them; Profibus adds
        /// the static revisions of its function blocks. The list ends with the comparison echo
        /// curve time.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        public override string GetChangeCounterList(DtmMethodArgument arg)
        {
            string list = "ChangeCounterCustomerParameter,ChangeCounterFalseSignalAdministrator,ChangeCounterLinTable,ChangeCounterLabParameter,";
            if (new ZalvarenSubDeviceId(arg.Context.DeviceTypeId).BusType == ZalvarenSubDeviceId.BusTypes.pb)
                list += this.GetParNamePAFB1StRev() + "," + this.GetParNamePAFB2StRev() + "," + this.GetParNamePAFB3StRev() + ",";
            return list + this.GetParNameEchoStorageComparisonEchoCurveTime_s();
        }

        public virtual string GetParNamePAFB1StRev()
        {
            return "ChangeCounterFB1_Data";
        }

        public virtual string GetParNameGlobalChangeYear()
        {
            return "GlobalChangeYear";
        }

        public virtual string GetParNamePAFB2StRev()
        {
            return "ChangeCounterFB2_Data";
        }

        public virtual int TrendTriggerUnitCode(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual string GetParNamePAFB3StRev()
        {
            return "ChangeCounterFB3_Data";
        }

        /// <summary>Names of the recorded values whose bits are set, in list order, comma separated.</summary>
        public virtual string GetTrendRecordedValuesNames(int selection, bool linebreaks, DtmMethodArgument arg)
        {
            string names = "";
            foreach (SelctionListItem item in TrendRecordedValuesList(arg).Items)
            {
                if ((item.NumValue & selection) == 0) continue;
                if (names != "") names += linebreaks ? ",\n" : ", ";
                names += item.Label;
            }
            return names;
        }

        public virtual string GetParNamePAFB1ChannelData()
        {
            return "PA_FB1_Channel_Data";
        }

        public virtual int TrendTriggerUnitCodeForEchoStorage(DtmMethodArgument arg)
        {
            return 0;
        }

        public virtual void SetEchoStorageTriggerUnitCode(DtmMethodArgument arg)
        {
            InstanceVariable v = arg.Variables.GetVariable("EchoStorage_TriggerUnit");
            if (v != null) v.ValueInt = TrendTriggerUnitCodeForEchoStorage(arg);
        }

        public virtual void SetTrendTriggerUnitCode(DtmMethodArgument arg)
        {
            InstanceVariable v = arg.Variables.GetVariable("TrendTriggerUnit");
            if (v != null) v.ValueInt = TrendTriggerUnitCode(arg);
        }

        public virtual string GetParNamePAFB1PVscaleLoScale()
        {
            return "PA_FB1_PVscale_LoScale";
        }

        /// <summary>Sample times of the echo curve storage in seconds.</summary>
        public virtual SelectionList TrendSampleTimeListForEchoStorage()
        {
            SelectionList list = new SelectionList();
            foreach (int s in new int[] { 10, 30, 60, 180, 600, 3600, 21600, 43200 })
                list.Items.Add(new SelctionListItem(s.ToString(), TrendRasterText(s)));
            return list;
        }

        /// <summary>Sample times of the trend in milliseconds.</summary>
        public virtual SelectionList TrendSampleTimeList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            foreach (int s in new int[] { 1, 10, 30, 60, 180, 600, 900, 3600, 21600, 43200 })
                list.Items.Add(new SelctionListItem((s * 1000).ToString(), TrendRasterText(s)));
            return list;
        }

        public virtual SelectionList TrendTriggeredValueList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual string GetParNamePAFB1PVScaleHiScale()
        {
            return "PA_FB1_PVscale_HiScale";
        }

        public virtual SelectionList TrendTriggeredValueListForEchoStorage(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        /// <summary>A SIL relevant device takes a download only when its SIL state equals ApprovalSil.</summary>
        public virtual bool CheckSilDownload(DtmMethodArgument arg)
        {
            InstanceVariable sil = arg.Variables.GetVariable("ApprovalSil");
            return !CheckSilVersion(arg) || sil == null || arg.Context.OnlineInfo.SilDevice == sil.ValueInt;
        }

        public virtual string GetParNamePAFB1LinType()
        {
            return "PA_FB1_LinType";
        }

        public virtual string GetParNameTrendActivationStatus()
        {
            return "Trend_ActivationStatus";
        }

        public virtual string GetParNameTrendRecordFirstTimeS()
        {
            return "Trend_RecordFirstTime_s";
        }

        public virtual string GetParNameTrendRecordLastTimeS()
        {
            return "Trend_RecordLastTime_s";
        }

        public virtual string GetParNameTrendMaxNumberRecordedDataSet()
        {
            return "Trend_MaxNumberRecordedDataSet";
        }

        public virtual string GetParNameGlobalChangeMonth()
        {
            return "GlobalChangeMonth";
        }

        public virtual string GetParNameTrendNumberRecordedDataSet()
        {
            return "Trend_NumberRecordedDataSet";
        }

        public virtual string GetParNameTrendSampleTimeMs()
        {
            return "Trend_SampleTime_ms";
        }

        public virtual string GetParNameTrendStartTrigger()
        {
            return "Trend_StartTrigger";
        }

        public virtual string GetParNameTrendRecordMode()
        {
            return "Trend_RecordMode";
        }

        public virtual string GetParNameTrendValueDifference()
        {
            return "Trend_ValueDifference";
        }

        public virtual string GetParNameTrendTriggeredValue()
        {
            return "Trend_TriggeredValue";
        }

        public virtual string GetParNameTrendStartTriggerValue()
        {
            return "Trend_StartTriggerValue";
        }

        public virtual string GetParNameTrendStopTriggerValue()
        {
            return "Trend_StopTriggerValue";
        }

        public virtual string GetParNameTrendStartTriggerCondition()
        {
            return "Trend_StartTriggerCondition";
        }

        public virtual string GetParNameTrendStopTriggerCondition()
        {
            return "Trend_StopTriggerCondition";
        }

        public virtual string GetParNameGlobalChangeDay()
        {
            return "GlobalChangeDay";
        }

        public virtual string GetParNameTrendStopMemoryFull()
        {
            return "Trend_StopMemoryFull";
        }

        public virtual string GetParNameTrendStopTrigger()
        {
            return "Trend_StopTrigger";
        }

        public virtual string GetParNameTrendRecordedValues()
        {
            return "Trend_RecordedValues";
        }

        public virtual string ParamModifStorageStatus()
        {
            return "ParamModifStorageStatus_CurrentParameterModificationId";
        }

        public virtual string GetParNameGlobalChangeHour()
        {
            return "GlobalChangeHour";
        }

        public virtual bool LinearizationCurveDimensionVisible(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool EditLintabVisible(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool LinearizationCurveDimensionNoteVisible(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual string GetParNameGlobalChangeMinute()
        {
            return "GlobalChangeMinute";
        }

        public virtual string GetParNameGlobalChangeSecond()
        {
            return "GlobalChangeSecond";
        }

        public virtual int TrendRecordedValuesFormatInfo(DtmMethodArgument arg, uint mask, int UnitId)
        {
            return 0;
        }

        public virtual string GetParNameFirmwareVersionAscii()
        {
            return "FirmwareVersionAscii";
        }

        public virtual SelectionList TrendRecordedValuesList( DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual string GetParNameHwVersionAscii()
        {
            return "HW_VersionAscii";
        }

        public virtual string TrendRecordedValuesTextId( uint mask, DtmMethodArgument arg)
        {
            return "";
        }

        public virtual MvItemInfoList DeviceMemoryWindowList(DtmMethodArgument arg)
        {
            return new MvItemInfoList { Blocks = new MvItemInfoListCollection() };   // the P3 pages list blocks
        }

        public virtual string GetParNameMaxPhysicalValue()
        {
            return "Level_AdjustmentData_MaxPhysicalValue";
        }

        public virtual SimulationItem[] SimulationValuesList(DtmMethodArgument arg)
        {
            return new SimulationItem[0];   // the family offers no simulation values
        }

        public virtual string GetParNameMinPhysicalValue()
        {
            return "Level_AdjustmentData_MinPhysicalValue";
        }

        public virtual string GetParNameMaxPercentValue()
        {
            return "Level_AdjustmentData_MaxPercentValue";
        }

        public virtual string GetParNameMinPercentValue()
        {
            return "Level_AdjustmentData_MinPercentValue";
        }

        public virtual VerifyTexte GetSilText(DtmMethodArgument arg)
        {
            return null;
        }

        public virtual bool HartDeviceStateVvo3ParameterSupported(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual string GetFfFbOutInputUnit(DtmMethodArgument arg, string OutName)
        {
            return "";
        }

        public virtual bool ScalingVisible(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool HwExchangeSILAvailable(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool IsInterfaceApp(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual bool IsNotInterfaceApp(DtmMethodArgument arg)
        {
            return false;
        }

        #endregion
    }
}
