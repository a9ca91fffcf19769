/*
 * Supplies the device-specific logic for one measuring device family. It maps abstract parameter
 * roles to the device's parameter names, decides per bus type (the HART variants, Profibus or
 * Foundation Fieldbus) which pages, fields and list items appear, and builds selection lists, unit
 * lists, simulation entries and measured-value layouts. Almost every method first parses a
 * sub-device id from the context's device type id and branches on its bus type. Resets form a
 * chain: ResetSelectionList emits numeric ids, ResetInformationXml turns one into an XML job, and
 * ResetQuestionText reads that XML back. The recorded-value bits from TrendRecordedValuesList
 * drive the text ids, decimal counts and joined names elsewhere, and DynVariablesListForPage uses
 * a static page table, built on first use, to gather the variable names to poll for a page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Beyond the static page table it adds no fields, and its methods read what they need from the
	/// DtmMethodArgument or DtmContext passed in rather than from instance state. Most members
	/// override P3Functions; each carries DtmFunction, UsedFunctions and UsedVariables attributes
	/// whose strings give a description and name the functions and variables involved.
	/// </summary>
	public class P3FmcwFunctions : P3Functions
	{
		/// <summary>
		/// Maps a page id string to the case number used by the switch in DynVariablesListForPage.
		/// It is static, so it stays null until the first call of that method fills it and is then
		/// shared by every instance. Eleven ids are registered, numbered 0 to 10, and each number
		/// must equal a case label there, so a new page needs both an entry here and a case in that
		/// switch.
		/// </summary>
		private static System.Collections.Hashtable pageNameByNr;

		/// <summary>
		/// Only chains to the base constructor; this class sets up no instance state of its own.
		/// </summary>
		public P3FmcwFunctions() : base()
		{
		}

        #region P3Data
        #region DeviceParameter
        /// <summary>
        /// The GetParName getters return fixed device parameter names. Callers use the string as a
        /// key to GetVariable, as TrendTriggerUnitCodeForEchoStorage does, so it must match the
        /// variable id exactly, including case and underscores.
        /// </summary>
        [DtmFunction("Parametername für GlobalChangeCounter"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameGlobalChangeCounter()
        {
            // The counter name shares the ParameterModificationInfo prefix with the six
            // change-time parts below, so all seven come from the same parameter group.
            return "ParameterModificationInfo_GlobalChangeCounter";
        }

        /// <summary>
        /// The time of the last global change is kept as six separate parameters, year down to
        /// second; each of the next six getters returns one of them.
        /// </summary>
        [DtmFunction("Parametername für Änderungsdatum Jahr"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameGlobalChangeYear()
        {
            return "ParameterModificationInfo_GlobalChangeYear";
        }

        [DtmFunction("Parametername für Änderungsdatum Monat"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameGlobalChangeMonth()
        {
            return "ParameterModificationInfo_GlobalChangeMonth";
        }

        [DtmFunction("Parametername für Änderungsdatum Tag"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameGlobalChangeDay()
        {
            return "ParameterModificationInfo_GlobalChangeDay";
        }

        [DtmFunction("Parametername für Änderungsdatum Stunde"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameGlobalChangeHour()
        {
            return "ParameterModificationInfo_GlobalChangeHour";
        }

        [DtmFunction("Parametername für Änderungsdatum Minute"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameGlobalChangeMinute()
        {
            return "ParameterModificationInfo_GlobalChangeMinute";
        }

        [DtmFunction("Parametername für Änderungsdatum Sekunde"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameGlobalChangeSecond()
        {
            return "ParameterModificationInfo_GlobalChangeSecond";
        }

        /// <summary>
        /// The firmware and hardware versions are returned as ASCII string parameters.
        /// CheckImportData and ImportData read the integer FirmwareVersion variable by its own
        /// name, which is a different parameter from this one.
        /// </summary>
        [DtmFunction("Parametername für Firmwareversion im ASCII-Format"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameFirmwareVersionAscii()
        {
            return "DeviceSoftwareVersionAscii_VersionInfoAscii";
        }

        [DtmFunction("Parametername für Hardwareversion im ASCII-Format"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameHwVersionAscii()
        {
            return "DeviceHardwareVersionAscii_VersionInfoAscii";
        }

        /// <summary>
        /// The four adjustment getters return names in the Level_AdjustmentData group, a physical
        /// value and a percent value for each of min and max. None of them depends on the bus type,
        /// unlike the four scaling getters further down.
        /// </summary>
        [DtmFunction("Parametername für Max. Abgleichwert zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameMaxPhysicalValue()
        {
            return "Level_AdjustmentData_MaxPhysicalValue";
        }

        [DtmFunction("Parametername für Min. Abgleichwert zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameMinPhysicalValue()
        {
            return "Level_AdjustmentData_MinPhysicalValue";
        }
        [DtmFunction("Parametername für Max. Abgleichwert in % zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameMaxPercentValue()
        {
            return "Level_AdjustmentData_MaxPercentValue";
        }
        [DtmFunction("Parametername für Min. Abgleichwert in % zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameMinPercentValue()
        {
            return "Level_AdjustmentData_MinPercentValue";
        }
        /// <summary>
        /// Parses a sub-device id on every call and chooses by its bus type. Traced: a Profibus
        /// device gets PA_FB1_OutScale_UnitCode, a Foundation Fieldbus device gets
        /// FF_FB1_OutScale_UnitCode, and each HART variant falls to the default. The result is a
        /// parameter name, not a unit code.
        /// </summary>
        [DtmFunction("Parametername für Skalierungseinheit abhängig vom Bustyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameScalingUnit(DtmMethodArgument arg)
        {
            string parName = "";
            // Profibus and FF keep the scaling in the first function block; every other bus uses
            // the level scaling parameters.
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (tempDtmSubDeviceId.BusType) 
            {
                // The Profibus and FF names differ only in their prefix. Both end in
                // OutScale_UnitCode, so each reads the unit of its own first function block.
                case ZalvarenSubDeviceId.BusTypes.pb:
                    parName = "PA_FB1_OutScale_UnitCode";
                    break;
                case ZalvarenSubDeviceId.BusTypes.ff:
                    parName = "FF_FB1_OutScale_UnitCode";
                    break;
                // The default also catches every bus type with no case of its own, so a new bus
                // type would get the level scaling parameter until a case is added.
                default:
                    parName = "Level_Scaling_ScalingUnit";
                    break;
            }
            return parName;
        }

        /// <summary>
        /// This is the decimal-point counterpart of GetParNameScalingUnit, with the same three-way
        /// choice. The unit, format, min and max getters must branch identically, so that all four
        /// scaling values of one device come from the same block or group.
        /// </summary>
        [DtmFunction("Parametername für Skalierungsformat abhängig vom Bustyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameScalingFormat(DtmMethodArgument arg)
        {
            string parName = "";
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (tempDtmSubDeviceId.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                    parName = "PA_FB1_OutScale_DecPoint";
                    break;
                case ZalvarenSubDeviceId.BusTypes.ff:
                    parName = "FF_FB1_OutScale_DecPoint";
                    break;
                default:
                    parName = "Level_Scaling_DecimalPlacesDisplay";
                    break;
            }
            return parName;
        }

        /// <summary>
        /// Gives the lower end of the scaling range, chosen by bus type exactly as in the two
        /// getters above.
        /// </summary>
        [DtmFunction("Parametername für min. Skalierungswert abhängig vom Bustyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameMinScale(DtmMethodArgument arg)
        {
            string parName = "";
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (tempDtmSubDeviceId.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                    parName = "PA_FB1_OutScale_LoScale";
                    break;
                case ZalvarenSubDeviceId.BusTypes.ff:
                    parName = "FF_FB1_OutScale_LoScale";
                    break;
                default:
                    parName = "Level_Scaling_MinScaledValue";
                    break;
            }
            return parName;
        }

        /// <summary>
        /// Gives the upper end of the scaling range. It pairs with GetParNameMinScale for the same
        /// bus type, so a change to one case should be mirrored in the other.
        /// </summary>
        [DtmFunction("Parametername für max. Skalierungswert abhängig vom Bustyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameMaxScale(DtmMethodArgument arg)
        {
            string parName = "";
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (tempDtmSubDeviceId.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                    parName = "PA_FB1_OutScale_HiScale";
                    break;
                case ZalvarenSubDeviceId.BusTypes.ff:
                    parName = "FF_FB1_OutScale_HiScale";
                    break;
                default:
                    parName = "Level_Scaling_MaxScaledValue";
                    break;
            }
            return parName;
        }

        /// <summary>
        /// Several methods in this class read DeviceUnits_PhysicalValueUnit by its literal name
        /// rather than through this getter, among them the format, validation, trend-unit and
        /// import methods. Changing the string here alone therefore does not change what those
        /// methods read.
        /// </summary>
        [DtmFunction("Parametername für Geräteeinheit zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameDeviceUnit()
        {
            return "DeviceUnits_PhysicalValueUnit";
        }

        /// <summary>
        /// Names the active reset type parameter. ResetInformationXml does not read it; reset jobs
        /// are built from the selection ids instead.
        /// </summary>
        [DtmFunction("Parametername für Parameterreset"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameResetType()
        {
            return "ParameterReset_ActiveResetType";
        }

        /// <summary>
        /// The serial number, variant and variant index of the additional electronics share the
        /// ElectronicsInformationAdditionalElectronics prefix, so the three getters from here on
        /// belong together.
        /// </summary>
        [DtmFunction("Parametername für die Seriennummer der Zusatzelektronik"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameAddElectronicsSerialNo()
        {
            return "ElectronicsInformationAdditionalElectronics_ElectronicsSerialNo";
        }

        [DtmFunction("Parametername für die Elektronikvariante der Zusatzelektronik"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameAddElectronicsVariant()
        {
            return "ElectronicsInformationAdditionalElectronics_ElectronicsVariant";
        }

        [DtmFunction("Parametername für die Elektronikvariante-Index der Zusatzelektronik"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameAddElectronicsVariantIndex()
        {
            return "ElectronicsInformationAdditionalElectronics_ElectronicsVariantIndex";
        }

        /// <summary>
        /// The echo curve storage names fall into three groups. The base recording configuration
        /// holds event trigger, record mode, sample time, stop when full, triggered value and value
        /// difference; the extended configuration holds the start and stop triggers with their
        /// conditions and values; the rest is recording status.
        /// </summary>
        [DtmFunction("Parametername für EchoStorage_EventTrigger"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageEventTrigger()
        {
            return "EchoCurveStorageBaseRecordingConfiguration_EventTrigger";
        }

        /// <summary>
        /// The record mode stored here uses the values 0 to 2 from
        /// EchoCurveStorageRecordModeSelectionList.
        /// </summary>
        [DtmFunction("Parametername für EchoStorage_RecordMode"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageRecordMode()
        {
            return "EchoCurveStorageBaseRecordingConfiguration_RecordMode";
        }

        /// <summary>
        /// The sample time is in seconds, matching the values of TrendSampleTimeListForEchoStorage,
        /// where 10 stands for 10 s.
        /// </summary>
        [DtmFunction("Parametername für EchoStorage_SampleTime_s"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageSampleTimes()
        {
            return "EchoCurveStorageBaseRecordingConfiguration_SampleTime_s";
        }

        [DtmFunction("Parametername für EchoStorage_StopMemoryFull"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageStopMemoryFull()
        {
            return "EchoCurveStorageBaseRecordingConfiguration_StopMemoryFull";
        }

        /// <summary>
        /// TrendTriggerUnitCodeForEchoStorage reads this parameter through the getter and picks a
        /// unit from its value, 0 or 1.
        /// </summary>
        [DtmFunction("Parametername für EchoStorage_TriggeredValue"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageTriggeredValue()
        {
            return "EchoCurveStorageBaseRecordingConfiguration_TriggeredValue";
        }

        [DtmFunction("Parametername für EchoStorage_ValueDifference"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageValueDifference()
        {
            return "EchoCurveStorageBaseRecordingConfiguration_ValueDifference";
        }

        /// <summary>
        /// Start and stop each have a trigger, a condition and a value parameter in the extended
        /// group. TriggerCondition turns a condition number into the sign that is shown.
        /// </summary>
        [DtmFunction("Parametername für EchoStorage_StartTrigger"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageStartTrigger()
        {
            return "EchoCurveStorageExtendedRecordingConfiguration_StartTrigger";
        }

        [DtmFunction("Parametername für EchoStorage_StopTrigger"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageStopTrigger()
        {
            return "EchoCurveStorageExtendedRecordingConfiguration_StopTrigger";
        }

        [DtmFunction("Parametername für EchoStorageStartTriggerCondition"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageStartTriggerCondition()
        {
            return "EchoCurveStorageExtendedRecordingConfiguration_StartTriggerCondition";
        }

        [DtmFunction("Parametername für EchoStorage_StopTriggerCondition"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageStopTriggerCondition()
        {
            return "EchoCurveStorageExtendedRecordingConfiguration_StopTriggerCondition";
        }

        [DtmFunction("Parametername für EchoStorage_StartTriggerValue"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageStartTriggerValue()
        {
            return "EchoCurveStorageExtendedRecordingConfiguration_StartTriggerValue";
        }

        [DtmFunction("Parametername für EchoStorage_StopTriggerValue"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageStopTriggerValue()
        {
            return "EchoCurveStorageExtendedRecordingConfiguration_StopTriggerValue";
        }

        /// <summary>
        /// The four recording-status getters from here on are called by DynVariablesListForPage for
        /// the echo storage and device memory pages, so these names are polled there.
        /// </summary>
        [DtmFunction("Parametername für EchoStorage_ActivationStatus"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageActivationStatus()
        {
            return "EchoCurveStorageRecordingStatus_ActivationStatus";
        }

        [DtmFunction("Parametername für EchoStorage_FirstEchoCurveTime_s"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageFirstEchoCurveTimes()
        {
            return "EchoCurveStorageRecordingStatus_FirstEchoCurveTime_s";
        }

        [DtmFunction("Parametername für EchoStorage_LastEchoCurveTime_s"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageLastEchoCurveTimes()
        {
            return "EchoCurveStorageRecordingStatus_LastEchoCurveTime_s";
        }

        [DtmFunction("Parametername für EchoStorage_NumberRecordedEchoCurve"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageNumberRecordedEchoCurve()
        {
            return "EchoCurveStorageRecordingStatus_NumberRecordedEchoCurve";
        }

        /// <summary>
        /// Used by DynVariablesListForPage for the device memory page, and also appended as the
        /// last element of every non-empty GetChangeCounterList result.
        /// </summary>
        [DtmFunction("Parametername für EchoStorage_ComparisonEchoCurveTime_s"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameEchoStorageComparisonEchoCurveTime_s()
        {
            return "EchoCurveStorageRecordingStatus_ComparisonEchoCurveTime_s";
        }

        /// <summary>
        /// GetChangeCounterList builds its Profibus list from the same three PA_FBn_StRev_Data
        /// names as literal text, plus PA_TB1_StRev_Data, which has no getter here.
        /// </summary>
        [DtmFunction("Parametername für Änderungszähler Profibus Fb1"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNamePAFB1StRev()
        {
            return "PA_FB1_StRev_Data";
        }

        [DtmFunction("Parametername für Änderungszähler Profibus Fb2"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNamePAFB2StRev()
        {
            return "PA_FB2_StRev_Data";
        }

        [DtmFunction("Parametername für Änderungszähler Profibus Fb3"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNamePAFB3StRev()
        {
            return "PA_FB3_StRev_Data";
        }

        /// <summary>
        /// The channel of block 1 selects which transducer value feeds that block. Its codes are
        /// those offered by ChannelList and switched on by the PA channel methods further down.
        /// </summary>
        [DtmFunction("Parametername für Channel Fb1"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNamePAFB1ChannelData()
        {
            return "PA_FB1_Channel_Channel";
        }

        /// <summary>
        /// PV scale low and high of block 1, and below them its linearization type. These are fixed
        /// Profibus names with no bus check, so they are returned even for other buses.
        /// </summary>
        [DtmFunction("Parametername für PV Scale (min.)"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNamePAFB1PVscaleLoScale()
        {
            return "PA_FB1_PVScale_LoScale";
        }

        [DtmFunction("Parametername für PV Scale (max.)"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNamePAFB1PVScaleHiScale()
        {
            return "PA_FB1_PVScale_HiScale";
        }

        [DtmFunction("Parametername für Lin. Type"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNamePAFB1LinType()
        {
            return "PA_FB1_LinType_LinType";
        }

        /// <summary>
        /// The trend getters return fixed names and take no argument. Status names start with
        /// TrendStatus_, the record settings with TrendBaseRecordSettings_, and the start/stop
        /// trigger settings with TrendExtendedRecordSettings_.
        /// </summary>
        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendActivationStatus()
        {
            return "TrendStatus_ActivationStatus";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendRecordFirstTimeS()
        {
            return "TrendStatus_RecordFirstTime_s";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendRecordLastTimeS()
        {
            return "TrendStatus_RecordLastTime_s";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendMaxNumberRecordedDataSet()
        {
            return "TrendStatus_MaxNumberRecordedDataSet";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendNumberRecordedDataSet()
        {
            return "TrendStatus_NumberRecordedDataSet";
        }

        /// <summary>
        /// The sample time is in milliseconds, matching the values of TrendSampleTimeList, where
        /// 1000 stands for 1 s.
        /// </summary>
        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendSampleTimeMs()
        {
            return "TrendBaseRecordSettings_SampleTime_ms";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendStartTrigger()
        {
            return "TrendExtendedRecordSettings_StartTrigger";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendRecordMode()
        {
            return "TrendBaseRecordSettings_RecordMode";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendValueDifference()
        {
            return "TrendBaseRecordSettings_ValueDifference";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendTriggeredValue()
        {
            return "TrendBaseRecordSettings_TriggeredValue";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendStartTriggerValue()
        {
            return "TrendExtendedRecordSettings_StartTriggerValue";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendStopTriggerValue()
        {
            return "TrendExtendedRecordSettings_StopTriggerValue";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendStartTriggerCondition()
        {
            return "TrendExtendedRecordSettings_StartTriggerCondition";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendStopTriggerCondition()
        {
            return "TrendExtendedRecordSettings_StopTriggerCondition";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendStopMemoryFull()
        {
            return "TrendBaseRecordSettings_StopMemoryFull";
        }

        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendStopTrigger()
        {
            return "TrendExtendedRecordSettings_StopTrigger";
        }

        /// <summary>
        /// TrendTriggeredValueList reads TrendBaseRecordSettings_RecordedValues by literal name. It
        /// is the OR of the bits offered by TrendRecordedValuesList.
        /// </summary>
        [DtmFunction("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben"), UsedFunctions(""), UsedVariables("")]
        public override string GetParNameTrendRecordedValues()
        {
            return "TrendBaseRecordSettings_RecordedValues";
        }

        /// <summary>
        /// DynVariablesListForPage adds the same name literally for the error overview page.
        /// </summary>
        [DtmFunction("Parametername für Status Parameteränderungsspeicher"), UsedFunctions(""), UsedVariables("")]
        public override string ParamModifStorageStatus()
        {
            return "StatusParamModifStorage_CurrentParameterModificationId";
        }


        #endregion

        /// <summary>
        /// Example: curve type 128 on a HART device gives true, and type 12 gives false. Type 200
        /// on a Foundation Fieldbus device also gives false, because the bus check runs after the
        /// curve check and overwrites its result.
        /// </summary>
        [DtmFunction("gibt an ob Linearisierugsassistent ausgeführt werden kann"), UsedFunctions(""), UsedVariables("LinarizationCurve_CurveType")]
        public override bool LinearizationAssistentAvailable(DtmMethodArgument arg)
        {
            // Starts false, so a null context, which skips both checks, returns false without
            // reading any variable.
            bool blnReturn = false;
            // Without a context the assistant stays unavailable.
            if (arg.Context != null)
            {
				// Curve types of 128 and above count as editable tables. An FF device never gets
				// the assistant, whatever the curve type.
				if (arg.Variables.GetVariable("LinarizationCurve_CurveType").ValueInt >= 128) blnReturn = true;
				// The curve type has already been read at this point, on every bus, before the bus
				// type is known.
				ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
				// Linearisierungskurve ist für FF tabu
				if (tempDtmSubDeviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff) blnReturn = false;
			}
			return blnReturn;
        }

        /// <summary>
        /// Example: curve type 12 gives true, while 0 (linear) and 128 (free table) give false. The
        /// case values are the shape items of Linearisierung.
        /// </summary>
        [DtmFunction("Zwischenhöhe nur bei festen Linearisierungskurven sichtbar"), UsedFunctions(""), UsedVariables("LinarizationCurve_CurveType")]
        public bool LinearizationCurveIntermediateHeightVisible(DtmMethodArgument arg)
        {
            bool blnReturn = false;
            // The curve type is read as an integer on each call; only three values lead to true.
            switch (arg.Variables.GetVariable("LinarizationCurve_CurveType").ValueInt)
            {
                // Types 11 to 13 are the fixed vessel shapes offered in Linearisierung; only these
                // need an intermediate height.
                case 11:
                case 12:
                case 13:
                    blnReturn = true;
                    break;
                default:
                    break;
            }
            return blnReturn;
        }

        /// <summary>
        /// Only exactly 128 passes. A curve type of 129 still makes EditLintabVisible true, since
        /// that method tests for 128 and above.
        /// </summary>
        [DtmFunction("Nur bei 'frei programmierbar' die Bemaßungswerte anzeigen"), UsedFunctions(""), UsedVariables("LinarizationCurve_CurveType")]
        public override bool LinearizationCurveDimensionVisible(DtmMethodArgument arg)
        {
            bool blnReturn = false;
            // An exact integer comparison; no other curve type shows the dimension values.
            if (arg.Variables.GetVariable("LinarizationCurve_CurveType").ValueInt == 128) blnReturn = true;
            return blnReturn;
        }

        /// <summary>
        /// Unlike LinearizationAssistentAvailable, this has no context or bus check, so the table
        /// can be edited on a Foundation Fieldbus device even though the assistant is unavailable
        /// there.
        /// </summary>
        [DtmFunction("gibt an welche Linearisierungskurve editiert werden kann"), UsedFunctions(""), UsedVariables("LinarizationCurve_CurveType")]
        public override bool EditLintabVisible(DtmMethodArgument arg)
        {
            bool blnReturn = false;
            // Example: 128 and 255 both give true, and 13 gives false.
            if (arg.Variables.GetVariable("LinarizationCurve_CurveType").ValueInt >= 128) blnReturn = true;
            return blnReturn;
        }

        [DtmFunction("2. Displaywert anzeigen"), UsedFunctions(""), UsedVariables("DisplayConfig_PictureSelection")]
        public override bool DisplayValue2Visible(DtmMethodArgument arg)
        {
            // Only picture selection 10003, two values in one page in DisplayDarstellung, has a
            // second value.
            return arg.Variables.GetVariable("DisplayConfig_PictureSelection").ValueInt == 10003;
        }

        /// <summary>
        /// This is the same test as LinearizationCurveDimensionVisible, so the note and the
        /// dimension values are always shown together, for curve type 128 only.
        /// </summary>
        [DtmFunction("Nur bei Kugeltank u. liegender Rundtank die Note zu den Bemaßungswerten anzeigen"), UsedFunctions(""), UsedVariables("LinarizationCurve_CurveType")]
        public override bool LinearizationCurveDimensionNoteVisible(DtmMethodArgument arg)
        {
            bool blnReturn = false;
            if (arg.Variables.GetVariable("LinarizationCurve_CurveType").ValueInt == 128) blnReturn = true;
            return blnReturn;
        }

        /// <summary>
        /// Takes the context directly instead of an argument. The three HART bus variants return
        /// true; Profibus, Foundation Fieldbus and any other bus type return false.
        /// </summary>
        [DtmFunction("Konfigurationsseite existiert für diesen Device-Type"), UsedFunctions(""), UsedVariables("")]
        public override bool ConfigPageVisible(DtmContext context)
        {
			// A new sub-device id is parsed from the device type id on each call; nothing is
			// cached between calls.
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
			switch(  tempDtmSubDeviceId.BusType ) 
			{
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// When IsHart is false, the electronics type variable is never read and the result stays
		/// false.
		/// </summary>
		[DtmFunction("Prüft ob ein zweiter Stromausgang möglich ist"), UsedFunctions(""), UsedVariables("DeviceConfig_AdditionalElectronicsType")]
        public override bool ShowConfigurationOutput2(DtmMethodArgument arg)
        {           
			bool blnReturn = false;
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			// This returns true for any HART device that has a non-null additional electronics
			// type, whatever its value.
			if (IsHart(arg))
			{
				// Only a null ValueStr is tested, so an empty string still counts as present and
				// gives true.
				InstanceVariable variable = arg.Variables.GetVariable("DeviceConfig_AdditionalElectronicsType");
				if( variable.ValueStr != null )
					blnReturn = true;
			}
			return blnReturn;
        }

        /// <summary>
        /// TrendRecordedValuesList, TrendTriggeredValueList (indirectly), SimulationValuesList,
        /// MeasValueWindowList, MeasValueList, DiagnosisWindowList and DisplayMessgroessen all call
        /// this check, so changing the condition changes whether a second current output appears in
        /// every one of them.
        /// </summary>
        [DtmFunction("Seite Stromausgang2 nur sichtbar mit Zusatzelektronik"), UsedFunctions(""), UsedVariables("DeviceConfig_AdditionalElectronicsType")]
        public override bool CurrentOutput2Visible(DtmMethodArgument arg)
        {
            bool blnReturn = false;
            // The second current output needs HART and additional electronics type 3.
            if (IsHart(arg) && arg.Variables.GetVariable("DeviceConfig_AdditionalElectronicsType").ValueInt == 3) blnReturn = true;
            return blnReturn;
        }

        /// <summary>
        /// All three checks must hold: CheckHartStandardP3, a PV device variable code of 1 or 2,
        /// and an adjustment range of exactly 0 to 100. Example: PV code 2 with range 0..100 gives
        /// true, while the same code with range 0..99.5 gives false, because the doubles are
        /// compared with ==.
        /// </summary>
        [DtmFunction("Schnellinbetriebnahme Seite Abgleich: Min.-/Max. Strom bei 0/100% anzeigen"), UsedFunctions("CheckHartStandardP3"), UsedVariables("HartDynamicVariableChannel_DeviceVariableCodeForPV,AnalogChannel1_AdjustmentConfig_MinRange,AnalogChannel1_AdjustmentConfig_MaxRange")]
        public override bool CurrentMinMaxAdjVisible(DtmMethodArgument arg)
        {
            bool blnReturn = false;
            // The nested ifs act as one AND. Each inner condition runs only when the outer one
            // holds, so the range variables are read only for a standard HART device whose PV code
            // is 1 or 2.
            if (CheckHartStandardP3(arg)) if (arg.Variables.GetVariable("HartDynamicVariableChannel_DeviceVariableCodeForPV").ValueInt == 1 ||
                arg.Variables.GetVariable("HartDynamicVariableChannel_DeviceVariableCodeForPV").ValueInt == 2 ) 
                if( arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").ValueDbl == 0 &&
                    arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").ValueDbl == 100 ) blnReturn = true;
                return blnReturn;
        }

        [DtmFunction("Nur bei HART u. PA anzeigen, bei FF wird stattdessen FF_RB_DeviceID_Text angezeigt wird"), UsedFunctions("IsPa,IsHart"), UsedVariables("")]
        public bool DeviceTypeIdVisible(DtmMethodArgument arg)
        {
            // FF is left out because it shows its own device id text instead.
            return IsPa(arg) || IsHart(arg);
        }

        [DtmFunction("Anwendungsparameter sperren wenn ServiceFlag gesetzt ist"), UsedFunctions(""), UsedVariables("ApplicationLocked")]
        public bool ApplicationNotLocked(DtmMethodArgument arg)
        {
            // Any value other than 0 locks the application parameters.
            return ( arg.Variables.GetVariable("ApplicationLocked").ValueInt == 0 );
        }

		/// <summary>
		/// The Obsolete note says these lists will be built in the suite, but the body still builds
		/// a fresh two-item list on every call, with the integer values 0 and 1.
		/// </summary>
		[DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList FalseSignalAutomaticActiveList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            // The item values are what gets written to the device; the texts are dictionary ids.
            list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("ben_sId_131126_110858")));// Inaktiv
            list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("ben_sId_131126_110846")));// Aktiv
            return list;
        }
        
        /// <summary>
        /// Three integer values, 0 to 2. Each label is looked up in the dictionary at call time, so
        /// the texts follow the current language.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList EchoCombinationModeList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("30041")));//Mittel aus Date 1 u. 2
            list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("ann_sId_335")));//Beste N-Date 1-2
            list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("ann_sId_352")));
            return list;
        }

        /// <summary>
        /// Four averaging modes with the integer values 0 to 3, looked up in the dictionary on each
        /// call.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList MeasurementAveragingModeList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("1543"))); // kurz
            list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("31164"))); // mittel
            list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("ann_sId_333"))); // lang
            list.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("ann_sId_334"))); // Notch Filter
            return list;
        }

        /// <summary>
        /// Unlike the lists above, the values here are strings. Both SelctionListItem forms,
        /// integer and string, are used throughout this class.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList EchoLossDetection_ModeList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("ben_sId_120109_100222")));//standard
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("ben_sId_120516_112200")));//standard u. MinMax
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("ben_sId_120516_112241")));//standard u. MinMax u. Aufpr.
            return list;
        }

        /// <summary>
        /// Returns a decimal count for one recorded-value bit. Traced: mask 4 or 8 gives 2, mask
        /// 512 gives 2, mask 1024 gives 1 and mask 32 gives 3. Mask 1 on a device set to meters
        /// goes through FormatInfoDeviceUnit and also gives 3.
        /// </summary>
        [DtmFunction("Nachkommastellen für Messwertspeicher-Messgrößen"), UsedFunctions("FormatInfoDeviceUnit,FormatInfoScaling"), UsedVariables("")]
        public override int TrendRecordedValuesFormatInfo(DtmMethodArgument arg, uint mask, int UnitId)
        {
            // This default applies to any mask that no case handles, including 524288, which
            // TrendRecordedValuesList can offer.
            int decNbr = 3;
            // The mask is a single bit from TrendRecordedValuesList. Values from the device unit,
            // the scaling or the fixed counts here must match the bit meanings listed there. A
            // combined mask matches no case and keeps the default of 3.
            switch (mask)
            {
                // Bits 1 and 2 both format like the device's distance unit, so their decimals
                // follow the unit chosen for the device.
                case 1:
                case 2:
                    decNbr = FormatInfoDeviceUnit(arg);
                    break;
                // Bits 4 and 8 always get two decimals, whatever the device unit.
                case 4:
                case 8:
                    decNbr = 2;
                    break;
                case 32:
                    decNbr = 3;
                    break;
                // Bit 16 uses the scaling format, and FormatInfoScaling receives the argument
                // unchanged, unlike the block output bits below.
                case 16:
                    decNbr = FormatInfoScaling(arg);
                    break;
                case 64:
                    // Bits 64, 128 and 256 are the three function block outputs. The same argument
                    // is rebuilt with index 1 to 3 so that FormatInfoScaling reads the scaling of
                    // that block.
                    decNbr = FormatInfoScaling(new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, 1, arg.ParameterList));
                    break;
                case 128:
                    decNbr = FormatInfoScaling(new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, 2, arg.ParameterList));
                    break;
                case 256:
                    decNbr = FormatInfoScaling(new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, 3, arg.ParameterList));
                    break;
                // Bits 512 and 1024 have fixed counts, 2 and 1 decimals.
                case 512:
                    decNbr = 2;
                    break;
                case 1024:
                    decNbr = 1;
                    break;
                default:
                    break;
            }
            return decNbr;
        }

        /// <summary>
        /// Example: a HART device without additional electronics type 3 gets eight items (4, 8, 2,
        /// 1, 16, 512, 1024, 32); with type 3 it gets a ninth, 524288. A Profibus device gets nine
        /// (4, 8, 2, 1, 512, 1024, 64, 128, 256). Each label is found by passing the item's bit to
        /// TrendRecordedValuesTextId.
        /// </summary>
        [DtmFunction("Messwertspeicher: Auswahl Messwerte"), UsedFunctions("IsHartDevice,TrendRecordedValuesTextId,CurrentOutput2Visible"), UsedVariables("")]
        [DDExportableList()]
        public override SelectionList TrendRecordedValuesList( DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
            SelectionList list = new SelectionList();
			// This is a bit enum: each item value is a single bit, and the stored selection is the
			// OR of the chosen bits. GetTrendRecordedValuesNames relies on every item being one
			// bit.
			list.BitEnum = true;
			list.Size = "2";
			// The first four items appear for every bus. Their text ids differ between Profibus/FF
			// and other buses, a choice made inside TrendRecordedValuesTextId.
			list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text(TrendRecordedValuesTextId(4, arg))));
			list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text(TrendRecordedValuesTextId(8, arg))));
			list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text(TrendRecordedValuesTextId(2, arg))));
			list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text(TrendRecordedValuesTextId(1, arg))));
			// Scaled values (bit 16) and current outputs (bits 32 and 524288) exist only on HART
			// devices. The three block outputs exist only on Profibus and FF.
			if (tempDtmSubDeviceId.IsHartDevice() )
				list.Items.Add(new SelctionListItem("16", 
					arg.Dictionary.Text(TrendRecordedValuesTextId(16, arg))));
			// Bits 512 and 1024 are offered for every bus type, between the HART-only bit 16 and
			// the fieldbus-only block bits.
			list.Items.Add(new SelctionListItem("512", arg.Dictionary.Text(TrendRecordedValuesTextId(512, arg))));
			list.Items.Add(new SelctionListItem("1024", arg.Dictionary.Text(TrendRecordedValuesTextId(1024, arg))));
			// 64, 128 and 256 are the three block output bits that TrendRecordedValuesFormatInfo
			// formats through FormatInfoScaling with block index 1 to 3.
			if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb || busTypeVal == ZalvarenSubDeviceId.BusTypes.ff)
			{
				list.Items.Add(new SelctionListItem("64", arg.Dictionary.Text(TrendRecordedValuesTextId(64, arg))));
				list.Items.Add(new SelctionListItem("128", arg.Dictionary.Text(TrendRecordedValuesTextId(128, arg))));
				list.Items.Add(new SelctionListItem("256", arg.Dictionary.Text(TrendRecordedValuesTextId(256, arg))));
			}
			if (tempDtmSubDeviceId.IsHartDevice())
			{
				// Bit 32 is the first current output. It is added for every HART device, while its
				// partner 524288 depends on the second output check.
				list.Items.Add(new SelctionListItem("32", 
					arg.Dictionary.Text(TrendRecordedValuesTextId(32, arg))));
				// The second current bit is offered only when the second output page is visible,
				// that is with HART and additional electronics type 3.
				if (CurrentOutput2Visible(arg))
					list.Items.Add(new SelctionListItem("524288", arg.Dictionary.Text(
						TrendRecordedValuesTextId(524288, arg))));
			}
			return list;
        }
  
        /// <summary>
        /// Maps one bit to a dictionary text id. Example: mask 4 gives 47 on Profibus or FF and 9
        /// on any other bus. A mask with no case, including a combination of bits, returns an empty
        /// string.
        /// </summary>
        [DtmFunction("Text-ID für Messwertspeicher-Messgrößen"), UsedFunctions(""), UsedVariables("")]
        public override string TrendRecordedValuesTextId( uint mask, DtmMethodArgument arg)
        {
            // The bus type matters only for bits 1, 4 and 8; every other bit has one text id for
            // all buses.
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
            string textid = "";
            switch (mask)
            {
                // Bits 1, 4 and 8 are the only ones whose text depends on the bus type.
                case 1:
                    if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb || busTypeVal == ZalvarenSubDeviceId.BusTypes.ff)
                        textid = "46";
                    else
                        textid = "8";
                    break;
                case 2:
                    textid = "2003";
                    break;
                case 4:
                    if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb || busTypeVal == ZalvarenSubDeviceId.BusTypes.ff)
                        textid = "47";
                    else
                        textid = "9";
                    break;
                case 8:
                    if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb || busTypeVal == ZalvarenSubDeviceId.BusTypes.ff )
                        textid = "48";
                    else
                        textid = "11";
                    break;
                case 16:
                    textid = "10";
                    break;
                case 32:
                    textid = "18";
                    break;
                case 64:
                    textid = "ben_sId_429";
                    break;
                case 128:
                    textid = "ben_sId_430";
                    break;
                case 256:
                    textid = "ben_sId_431";
                    break;
                case 512:
                    textid = "4654";
                    break;
                case 1024:
                    textid = "ann_sId_205";
                    break;
                // Bit 524288 uses the same text id as the second current entries in
                // SimulationValuesList, DisplayMessgroessen and TrendTriggeredValueList.
                case 524288:
                    textid = "ben_sId_111021_162327";
                    break;
            }
            return textid;
        }

        /// <summary>
        /// Builds the same three value blocks for every device type: comparison curve, echo curve
        /// storage and device trend. None of the blocks has items; each carries ContentType Value
        /// and a dictionary label.
        /// </summary>
        [DtmFunction("Diagnosewerte die im DTM-Gerätespeicherfenster angezeigt werden"), UsedFunctions(""), UsedVariables("")]
        public override MvItemInfoList DeviceMemoryWindowList(DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
            ZalvarenSubDeviceId.MeasuringTypes measTypeVal = tempDtmSubDeviceId.MeasType;
            MvItemInfoList lstMv = new MvItemInfoList();
            lstMv.Blocks = new MvItemInfoListCollection();

            //Comparison Curve
            MvItemInfo mviMeasGroup = new MvItemInfo("ComparisonCurve", arg.Dictionary.Text("carl_sId_134"));//Vergleichskurve
            // The variable is reused, but each Add stores the new instance just created, so the
            // three blocks are distinct objects.
            mviMeasGroup.ContentType = "Value";
            lstMv.Blocks.Add(mviMeasGroup);

            //Echo Curve Memory
            mviMeasGroup = new MvItemInfo("EchoCurveStorage", arg.Dictionary.Text("ben_sId_624"));//Echokurvenspeicher
            mviMeasGroup.ContentType = "Value";
            lstMv.Blocks.Add(mviMeasGroup);

            //Device Trend
            mviMeasGroup = new MvItemInfo("DeviceTrend", arg.Dictionary.Text("ann_sId_241"));//Messwertspeicher
            mviMeasGroup.ContentType = "Value";
            lstMv.Blocks.Add(mviMeasGroup);

            return lstMv;
        }

        /// <summary>
        /// Each SimulationItem pairs a variable name and a text id with two Vvo3IndexNo numbers,
        /// the simulation object and its limits object, both looked up for this device type. HART
        /// gives seven items, or eight when CurrentOutput2Visible holds; Profibus and Foundation
        /// Fieldbus give nine each.
        /// </summary>
        [DtmFunction("simulierbare werte"), UsedFunctions("CurrentOutput2Visible"), UsedVariables("MainCurrentValue_Value,SecondCurrent_Value_Value,Level_ProportionalValueAndLinValues_Value1,Level_ProportionalValueAndLinValues_Value2,Level_PhysicalDistanceAndHeightValues_Value2,Level_PhysicalDistanceAndHeightValues_Value1,Level_ReliabilityValue_Value,ElectronicTemperatureValue_Value,PA_TB1_SecondaryValue1_Value,PA_TB1_PrimaryValue_Value,PA_FB1_Out_Value,PA_FB2_Out_Value,PA_FB3_Out_Value,FF_TB1_SecondaryValue1_Value,FF_TB1_PrimaryValue_Value,FF_FB1_Out_Value,FF_FB2_Out_Value,FF_FB3_Out_Value")]
        public override SimulationItem[] SimulationValuesList(DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
            // Only SimulationItem instances are added, which the final CopyTo into a
            // SimulationItem array requires.
            ArrayList lstVariabels = new ArrayList();

            // Each bus type offers its own set of simulation entries. An unknown bus type yields
            // an empty array.
            switch (busTypeVal)
            {
                #region 'Hart
                case ZalvarenSubDeviceId.BusTypes.hart4L:
                case ZalvarenSubDeviceId.BusTypes.hart2L1:
                case ZalvarenSubDeviceId.BusTypes.hart2L2:
                    // Main Current
                    lstVariabels.Add(new SimulationItem(
                        "MainCurrentValue_Value", 
                        "3502", 
                        Vvo3IndexNo(Vvo3Struct.SimulationCurrentOutput,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationCurrentOutputLimits,arg.Context.DeviceTypeId)));

                    // Second Current
                    if (CurrentOutput2Visible(arg)) lstVariabels.Add(new SimulationItem(
                         "SecondCurrent_Value_Value", 
                         "ben_sId_111021_162327", 
                         Vvo3IndexNo(Vvo3Struct.SecondCurrentOutput_Simulation,arg.Context.DeviceTypeId), 
                         Vvo3IndexNo(Vvo3Struct.SimulationCurrentOutputLimits,arg.Context.DeviceTypeId)));

                    // Percent
                    lstVariabels.Add(new SimulationItem(
                        "Level_ProportionalValueAndLinValues_Value1", 
                        "9", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPercent,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits,arg.Context.DeviceTypeId)));

                    // Percent linearised 
                    lstVariabels.Add(new SimulationItem(
                        "Level_ProportionalValueAndLinValues_Value2", 
                        "11", 
                        Vvo3IndexNo(Vvo3Struct.SimulationLinPercent,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits,arg.Context.DeviceTypeId)));

                    // Height 
                    lstVariabels.Add(new SimulationItem(
                            "Level_PhysicalDistanceAndHeightValues_Value2", 
                            "2003", 
                            Vvo3IndexNo(Vvo3Struct.SimulationHeight,arg.Context.DeviceTypeId), 
                            Vvo3IndexNo(Vvo3Struct.SimulationHeightLimits,arg.Context.DeviceTypeId)));

                    // Physical 
                    lstVariabels.Add(new SimulationItem(
                            "Level_PhysicalDistanceAndHeightValues_Value1", 
                            "8", 
                            Vvo3IndexNo(Vvo3Struct.SimulationPhysical,arg.Context.DeviceTypeId), 
                            Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits,arg.Context.DeviceTypeId)));

                    // Reliability 
                    lstVariabels.Add(new SimulationItem(
                            "Level_ReliabilityValue_Value", 
                            "4654", 
                            Vvo3IndexNo(Vvo3Struct.SimulationReliability,arg.Context.DeviceTypeId), 
                            Vvo3IndexNo(Vvo3Struct.SimulationReliabilityLimits,arg.Context.DeviceTypeId)));
                  
                    // Temperature  
                    lstVariabels.Add(new SimulationItem(
                            "ElectronicTemperatureValue_Value", 
                            "ann_sId_205", 
                            Vvo3IndexNo(Vvo3Struct.SimulationTemperature,arg.Context.DeviceTypeId), 
                            Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits,arg.Context.DeviceTypeId)));
                    break;
                #endregion
                #region 'PA
                // The Profibus transducer values reuse the percent and linearized percent
                // simulation objects that HART uses for its percent values.
                // PaOutSimulationToVvoStatus checks the same Level_Simulation enable flags for
                // these two names.
                case ZalvarenSubDeviceId.BusTypes.pb:
                    // PA blüfb1
                    lstVariabels.Add(new SimulationItem(
                        "PA_TB1_SecondaryValue1_Value", 
                        "ben_sId_131209_072503", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPercent,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits,arg.Context.DeviceTypeId)));

                    // PA tüfb1
                    lstVariabels.Add(new SimulationItem(
                        "PA_TB1_PrimaryValue_Value", 
                        "ben_sId_131209_072532", 
                        Vvo3IndexNo(Vvo3Struct.SimulationLinPercent,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits,arg.Context.DeviceTypeId)));

                    // Height           
                    lstVariabels.Add(new SimulationItem(
                        "Level_PhysicalDistanceAndHeightValues_Value2", 
                        "2003", 
                        Vvo3IndexNo(Vvo3Struct.SimulationHeight,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationHeightLimits,arg.Context.DeviceTypeId)));
                    
                    // Physical         
                    lstVariabels.Add(new SimulationItem(
                        "Level_PhysicalDistanceAndHeightValues_Value1", 
                        "8", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPhysical,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits,arg.Context.DeviceTypeId)));

                    // Reliability      
                    lstVariabels.Add(new SimulationItem(
                        "Level_ReliabilityValue_Value", 
                        "4654", 
                        Vvo3IndexNo(Vvo3Struct.SimulationReliability,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationReliabilityLimits,arg.Context.DeviceTypeId)));
       
                    // Temperature  
                    lstVariabels.Add(new SimulationItem(
                        "ElectronicTemperatureValue_Value", 
                        "ann_sId_205", 
                        Vvo3IndexNo(Vvo3Struct.SimulationTemperature,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits,arg.Context.DeviceTypeId)));
        
                    // PA - FBs
                    lstVariabels.Add(new SimulationItem(
                        "PA_FB1_Out_Value", 
                        "ben_sId_512", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPaFb1,arg.Context.DeviceTypeId), 
                        this.GetPaFbOutSimulationRange(arg,1)));
                    // Each block output takes its limits index from GetPaFbOutSimulationRange, so
                    // the range follows the channel currently assigned to that block rather than a
                    // fixed limits object.
                    lstVariabels.Add(new SimulationItem(
                        "PA_FB2_Out_Value", 
                        "ben_sId_513", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPaFb2,arg.Context.DeviceTypeId), 
                        this.GetPaFbOutSimulationRange(arg,2)));
                    lstVariabels.Add(new SimulationItem(
                        "PA_FB3_Out_Value", 
                        "ben_sId_514", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPaFb3,arg.Context.DeviceTypeId), 
                        this.GetPaFbOutSimulationRange(arg,3)));

                    break;
                #endregion
                #region 'FF
                // This has the same layout as Profibus but with FF names. The block outputs use
                // the FF simulation objects and GetFfFbOutSimulationRange, which switches on the
                // FF channel codes.
                case ZalvarenSubDeviceId.BusTypes.ff:
                    // FF tüfb1
                    lstVariabels.Add(new SimulationItem(
                        "FF_TB1_SecondaryValue1_Value", 
                        "ben_sId_131209_072503", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPercent,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits,arg.Context.DeviceTypeId)));
                    
                    // FF blüfb1
                    lstVariabels.Add(new SimulationItem(
                        "FF_TB1_PrimaryValue_Value", 
                        "ben_sId_131209_072532", 
                        Vvo3IndexNo(Vvo3Struct.SimulationLinPercent,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits,arg.Context.DeviceTypeId)));

                    // Height           
                    lstVariabels.Add(new SimulationItem(
                        "Level_PhysicalDistanceAndHeightValues_Value2", 
                        "2003", 
                        Vvo3IndexNo(Vvo3Struct.SimulationHeight,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationHeightLimits,arg.Context.DeviceTypeId)));
        
                    // Pysical          
                    lstVariabels.Add(new SimulationItem(
                        "Level_PhysicalDistanceAndHeightValues_Value1", 
                        "8", 
                        Vvo3IndexNo(Vvo3Struct.SimulationPhysical,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits,arg.Context.DeviceTypeId)));

                    // Reliablility
                    lstVariabels.Add(new SimulationItem(
                        "Level_ReliabilityValue_Value", 
                        "4654", 
                        Vvo3IndexNo(Vvo3Struct.SimulationReliability,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationReliabilityLimits,arg.Context.DeviceTypeId)));
        
                    // Temperature      
                    lstVariabels.Add(new SimulationItem(
                        "ElectronicTemperatureValue_Value", 
                        "ann_sId_205", 
                        Vvo3IndexNo(Vvo3Struct.SimulationTemperature,arg.Context.DeviceTypeId), 
                        Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits,arg.Context.DeviceTypeId)));
        
                    // FF - FBs
                    lstVariabels.Add(new SimulationItem(
                        "FF_FB1_Out_Value", 
                        "ben_sId_512", 
                        Vvo3IndexNo(Vvo3Struct.SimulationFfFb1,arg.Context.DeviceTypeId), 
                        this.GetFfFbOutSimulationRange(arg,1)));
                    lstVariabels.Add(new SimulationItem(
                        "FF_FB2_Out_Value", 
                        "ben_sId_513", 
                        Vvo3IndexNo(Vvo3Struct.SimulationFfFb2,arg.Context.DeviceTypeId), 
                        this.GetFfFbOutSimulationRange(arg,2)));
                    lstVariabels.Add(new SimulationItem(
                        "FF_FB3_Out_Value", 
                        "ben_sId_514", 
                        Vvo3IndexNo(Vvo3Struct.SimulationFfFb3,arg.Context.DeviceTypeId), 
                        this.GetFfFbOutSimulationRange(arg,3)));
                  
                    break;
                #endregion
                default:
                    break;
            }

            // The ArrayList is copied into a typed array in the order the items were added, which
            // is the order of the cases above.
            SimulationItem[] variableNames = new SimulationItem[lstVariabels.Count];
            lstVariabels.CopyTo(variableNames);
            return variableNames;
        }
   
        /// <summary>
        /// Returns one comma-separated string with no spaces. Example: a HART device gets the four
        /// counters plus the comparison curve time, five names; Profibus and FF get nine names
        /// each.
        /// </summary>
        [DtmFunction(""), UsedFunctions("IsHartDevice"), UsedVariables("")]
        public override string GetChangeCounterList(DtmMethodArgument arg)
        {
            // The HART test uses IsHartDevice rather than a bus type comparison, and it runs only
            // after Profibus has been ruled out.
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // Profibus is tested before the HART check. FF adds its own block revision counters,
            // and every list ends with the comparison echo curve time. An unknown bus gives an
            // empty list.
            if ( tempDtmSubDeviceId.BusType == ZalvarenSubDeviceId.BusTypes.pb )
                return "ChangeCounterCustomerParameter,ChangeCounterFalseSignalAdministrator,ChangeCounterLinTable,ChangeCounterLabParameter,PA_FB1_StRev_Data,PA_FB2_StRev_Data,PA_FB3_StRev_Data,PA_TB1_StRev_Data," + this.GetParNameEchoStorageComparisonEchoCurveTime_s();
            else if (tempDtmSubDeviceId.IsHartDevice() )
                return "ChangeCounterCustomerParameter,ChangeCounterFalseSignalAdministrator,ChangeCounterLinTable,ChangeCounterLabParameter," + this.GetParNameEchoStorageComparisonEchoCurveTime_s();
            else if (tempDtmSubDeviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                return "ChangeCounterCustomerParameter,ChangeCounterFalseSignalAdministrator,ChangeCounterLinTable,ChangeCounterLabParameter,FF_FB1_StRev_Data,FF_FB2_StRev_Data,FF_FB3_StRev_Data,FF_TB1_StRev_Data," + this.GetParNameEchoStorageComparisonEchoCurveTime_s();
            else
				return "";
        }
        #region DDExportable

        /// <summary>
        /// Values 0 to 5 and 14 are exactly the ids DeviceVariableCodeUnit switches on.
        /// DisplayMessgroessen uses different numbers for some of the same texts, for example 6
        /// instead of 4 for text 2003, so values are not shared between the two lists.
        /// </summary>
        [DtmFunction("Auswahlmöglichkeit für die HART-Variablen"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public SelectionList DeviceVariableCodeList(DtmMethodArgument arg)
		{
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("9")));//Messentfernung
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("11")));//Lin. Höhe
            list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("2003")));//Max. Wert
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("8")));//Füllhöhe
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("10")));//Skalierte Höhe
            list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("4654")));//Messsicherheit		    
            list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("ann_sId_205")));//Elektroniktemperatur
            return list;
        }
        
        /// <summary>
        /// Three medium values, 0 to 2, given as strings.
        /// </summary>
        [DtmFunction("Auswahlmöglichkeit für das verwendete Medium"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public SelectionList MediumSolids(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("4513")));//Kalk
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("4514")));//Kohle / Asche
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4515")));//Stahlschrott
            return list;
        }

        /// <summary>
        /// Integer values 0 to 5, the same numbers as the AppTypesSolids enum at the end of this
        /// class.
        /// </summary>
        [DtmFunction("Auswahlmöglichkeiten für die möglichen Anwendungen"), UsedFunctions(""), UsedVariables("")]
		[DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public SelectionList ApplicationTypeSolids(DtmMethodArgument arg)
		{
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("4521")));//Silo
            list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("4522")));//Großer Bunker
            list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("ann_sId_387")));//Bunker Schnelleinfüllung
            list.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("ann_sId_388")));//Profilerfassung Halde
            list.Items.Add(new SelctionListItem(4, arg.Dictionary.Text("ann_sId_389")));//Brechermühle
            list.Items.Add(new SelctionListItem(5, arg.Dictionary.Text("ann_sId_386")));//Demonstrationstest

            return list;
		}

        /// <summary>
        /// The values are 0, 2 and 3; no item has the value 1.
        /// </summary>
        [DtmFunction("Auswahlmöglichkeiten für die Ausführung des Behälterbodens"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList VesselBottomSolids(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("106550000")));//Flach
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("ann_sId_279")));//Halbkugelform
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("ann_sId_280")));//Konische Form
            return list;
        }

        /// <summary>
        /// Three distance units are listed before filtering. The items are exactly the codes
        /// CheckSiLimited returns, so the count can differ from three.
        /// </summary>
        [DtmFunction("Einheitenliste für die Distanzeinheit des Gerätes"), UsedFunctions("UnitList.GetUnitCodeFromHart,CheckSiLimited"), UsedVariables("")]
        [DDExportableUnitList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public SelectionList PhysicalUnitList(DtmMethodArgument arg)
		{            
            // Unit codes are looked up in the unit table selected for this device type.
            UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            SelectionList list = new SelectionList();
            list.Size = "2";
            int[] unitCodes = new int[0]{};
            unitCodes = new int[] { 45, 47, 44 };//Meter,Zoll,Fuß
            // The HART codes are translated in place to the selected unit table before filtering,
            // so CheckSiLimited sees device table codes here.
            for (int i = 0; i < unitCodes.Length; i++) unitCodes[i] = UnitList.GetUnitCodeFromHart(unitCodes[i],
                arg.Context.TypeData.UnitTableSelection);
            unitCodes = CheckSiLimited(unitCodes, arg);
            // The value is the device-table code as text, and the label is looked up in the same
            // table that was selected for this device type.
            for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
					unitCodes[i].ToString(), units.Unit(unitCodes[i])));
            return list;
        }   
     
        /// <summary>
        /// Uses the GetUnitCodeFromHart overload that takes the context, whereas PhysicalUnitList
        /// passes the unit table selection; both translate a HART code into the device's table.
        /// </summary>
        [DtmFunction("Einheitenliste für Temperaturmessstelle"), UsedFunctions("UnitList.GetUnitCodeFromHart,CheckSiLimited"), UsedVariables("")]
		[DDExportableUnitList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public override SelectionList TemperatureUnitList(DtmMethodArgument arg )
		{
            UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            SelectionList list = new SelectionList();
            list.Size = "2";
            // The three HART codes are translated before filtering, so CheckSiLimited sees
            // device-table codes here, as in PhysicalUnitList.
            int[] unitCodes = { UnitList.GetUnitCodeFromHart(32, arg.Context),
                                UnitList.GetUnitCodeFromHart(33, arg.Context),
                                UnitList.GetUnitCodeFromHart(35, arg.Context) };
            unitCodes = CheckSiLimited(unitCodes, arg);
            for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
					unitCodes[i].ToString(), units.Unit(unitCodes[i])));
            return list;
        }

        /// <summary>
        /// A single-unit list. Its value is the device-table code translated from the HART code,
        /// and its label comes from the selected table.
        /// </summary>
        [DtmFunction("Einheitenliste für Messsicherheit"), UsedFunctions("UnitList.GetUnitCodeFromHart,CheckSiLimited"), UsedVariables("")]
        [DDExportableUnitList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList LevelReliabilityValueUnitList(DtmMethodArgument arg)
        {
            UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            SelectionList list = new SelectionList();
            list.Size = "2";
            // Only one unit is offered; CheckSiLimited may still remove it.
            int[] unitCodes = { UnitList.GetUnitCodeFromHart(156,arg.Context) };//156 HART 0..100%
            unitCodes = CheckSiLimited(unitCodes, arg);
            for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
					unitCodes[i].ToString(), units.Unit(unitCodes[i])));
            return list;
        }

        /// <summary>
        /// Values 11, 12 and 13 are the shapes that make
        /// LinearizationCurveIntermediateHeightVisible true, and 128 is the only value for which
        /// LinearizationCurveDimensionVisible holds.
        /// </summary>
        [DtmFunction("Auswahlmöglichkeiten des Linearisierungstyps"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList Linearisierung(DtmMethodArgument arg)
        {
            // When AssistantMode is true this becomes false, which is passed only to the free
            // table item.
            bool enableMode = !arg.AssistantMode;
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3003")));//Linear
            list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("ben_sId_140122_114009")));//Halbkugelform
            list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("ben_sId_140122_114023")));//Horizontaler Zylinder
            list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("ben_sId_243")));//Kegelform
            // The free table entry stays in the list but is disabled in assistant mode.
            list.Items.Add(new SelctionListItem("128", arg.Dictionary.Text("3007"), enableMode));//Frei editierbare Tabelle
            return list;
        }

        /// <summary>
        /// Value 0 is always listed. Value 1 is added together with IsNotWHG and the argument, and
        /// FilterVisibleItems then decides whether it stays.
        /// </summary>
        [DtmFunction("Stromausgang: Ausgangskennlinie"), UsedFunctions("IsNotWHG"), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList CurrentModeList(DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("ben_sId_120418_115803")));//4...20 mA schleppzeigend
            // The inverted characteristic is shown only when IsNotWHG holds for this argument.
            // FilterVisibleItems drops hidden entries unless the maximal enum list is being
            // generated.
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("ben_sId_120418_134308")), new BoolFunction(IsNotWHG), arg);//4...20 mA schleppzeigend invertiert
            return list.FilterVisibleItems(arg.GenerateMaxEnumList);
        }

        /// <summary>
        /// The two fixed entries have literal labels, so they are not translated; only the
        /// user-defined entry comes from the dictionary.
        /// </summary>
        [DtmFunction("Stromausgang: Verhalten bei Störung"), UsedFunctions("IsNotSilOrWhg"), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList ErrorCurrentTypeList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            // The values are 0, 4 and then 3, so the stored number does not follow the list
            // position.
            list.Items.Add(new SelctionListItem("0", "<= 3.6 mA"));
            list.Items.Add(new SelctionListItem("4", ">=21 mA"));
            // The user-defined fault current is hidden for SIL or WHG devices on the first output.
            // The second output hides it only for WHG.
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("ben_sId_120109_100222")), new BoolFunction(IsNotSilOrWhg), arg);//benutzerdefiniert
            return list.FilterVisibleItems(arg.GenerateMaxEnumList);
        }

        /// <summary>
        /// Uses the same values, 0, 4 and 3, as ErrorCurrentTypeList, so a stored value means the
        /// same thing for both outputs.
        /// </summary>
        [DtmFunction("Nur für den 2.Stromausgang: Auswahlliste für Verhalten bei Störung"), UsedFunctions("IsNotWHG"), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList ErrorCurrent2TypeList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", "<= 3.6 mA"));
            list.Items.Add(new SelctionListItem("4", ">=21 mA"));
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("ben_sId_120109_100222")), new BoolFunction(IsNotWHG), arg);//benutzerdefiniert

            return list.FilterVisibleItems(arg.GenerateMaxEnumList);
        }

        /// <summary>
        /// Eleven languages. The values are fixed codes, not positions, and are not in ascending
        /// order.
        /// </summary>
        [DtmFunction("Liste für die Sprachauswahl"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList DisplaySprache(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("49", arg.Dictionary.Text("2617")));//Deutsch
            list.Items.Add(new SelctionListItem("44", arg.Dictionary.Text("2618")));//English
            list.Items.Add(new SelctionListItem("33", arg.Dictionary.Text("2619")));//Français
            list.Items.Add(new SelctionListItem("34", arg.Dictionary.Text("2620")));//Nederlands
            list.Items.Add(new SelctionListItem("35", arg.Dictionary.Text("ben_sId_120206_080650")));//Polski
            list.Items.Add(new SelctionListItem("39", arg.Dictionary.Text("2621")));//Español
            list.Items.Add(new SelctionListItem("31", arg.Dictionary.Text("2622")));//Italiano
            list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("2615")));//ZALVAREN S2
            list.Items.Add(new SelctionListItem("48", arg.Dictionary.Text("ben_sId_130417_115348")));//简体中文
            list.Items.Add(new SelctionListItem("42", arg.Dictionary.Text("ben_sId_130417_115356")));//繁體中文
            list.Items.Add(new SelctionListItem("90", arg.Dictionary.Text("ben_sId_130417_115252")));//русский 
            return list;
        }

        /// <summary>
        /// Value 10003 is the one DisplayValue2Visible tests for when showing the second display
        /// value.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList DisplayDarstellung(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Size = "2";
            list.Items.Add(new SelctionListItem("10001", arg.Dictionary.Text("38")));//Abstand
            list.Items.Add(new SelctionListItem("10002", arg.Dictionary.Text("ben_sId_131128_132405")));//Wert
            list.Items.Add(new SelctionListItem("10003", arg.Dictionary.Text("ben_sId_131128_132538")));//2 Werte in einer Page

            return list;
        }

        /// <summary>
        /// HART and fieldbus devices get different value sets: value 10 appears only for
        /// Profibus/FF, and value 20 only for HART. The list ends with FilterVisibleItems, so the
        /// conditional second current entry is dropped when it is hidden.
        /// </summary>
        [DtmFunction("Liste für den Anzeigewert auf Seite Display"), UsedFunctions("CurrentOutput2Visible"), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList DisplayMessgroessen(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            // The bus type alone picks one of the two item sets.
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
            ZalvarenSubDeviceId.MeasuringTypes measTypeVal = tempDtmSubDeviceId.MeasType;

            switch (busTypeVal)
            {
                // All three HART variants share the same nine items, the last of them conditional.
                case ZalvarenSubDeviceId.BusTypes.hart4L:
                case ZalvarenSubDeviceId.BusTypes.hart2L1:
                case ZalvarenSubDeviceId.BusTypes.hart2L2:
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("9")));//Messentfernung
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("11")));//Lin. Höhe
                    list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("2003")));//Max. Wert
                    list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("8")));//Füllhöhe
                    list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("10")));//Skalierte Höhe
                    list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("4654")));//Messsicherheit
                    list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("ann_sId_205")));//Elektroniktemperatur
                    list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("3502")));//Ausgangsstrom 1
                    // The second current entry appears only when CurrentOutput2Visible holds.
                    list.Items.Add(new SelctionListItem("20", 
                        arg.Dictionary.Text("ben_sId_111021_162327")), new BoolFunction(CurrentOutput2Visible),arg);//Ausgangsstrom 2
                    break;
                // Profibus and FF share one set, including the three block values 7, 8 and 9.
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("ben_sId_131209_072503")));//01 - Secondary Value 1
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("ben_sId_131209_072532")));//02 - Primary Value
                    list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("2003")));//Max. Value
                    list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("ben_sId_120705_134732")));//Skaliert         
                    list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("4654")));//Messsicherheit
                    list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("ann_sId_205")));//Elektroniktemperatur
                    list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("ben_sId_429")));//PA-Wert1
                    list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("ben_sId_430")));//PA-Wert2
                    list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("ben_sId_431")));//PA-Wert3
                    break;
            }
            // A bus type outside these cases gives an empty list.
            return list.FilterVisibleItems(arg.GenerateMaxEnumList);
        }

        /// <summary>
        /// For Profibus and FF the stored code is first translated to a HART code with the PB_FF
        /// table; HART devices use the stored code as is. Traced: a Profibus device whose code maps
        /// to HART 45 gives 2.
        /// </summary>
        [DtmFunction("Formatierung für die eingestellte Geräteeinheit (für Entfernungen über 100m)"), UsedFunctions("UnitList.GetHartUnit"), UsedVariables("DeviceUnits_PhysicalValueUnit")]
        public int FormatInfoDeviceUnitExtended(DtmMethodArgument arg)
        {
            int UnitCode = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // Profibus and FF devices store their own unit code, so it is mapped to the HART code
            // first. The switch below only knows HART codes.
            switch (tempDtmSubDeviceId.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    // A new UnitList is built on every call, and only its HART mapping is used.
                    UnitList units = new UnitList(UnitList.Table.PB_FF);
                    UnitCode = units.GetHartUnit(arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt);
                    break;
            }
            // Format is overwritten in every switch path, the default included, so its starting
            // value never reaches the result.
            int Format = 0;
            int Decimal = 2;
            // The HART unit code picks the number of decimals. With Decimal = 2, feet give -1 and
            // are clamped to 0, yards give 0, inches give 1, and meters and centimeters give 2.
            // Unknown codes give 3.
            switch (UnitCode)
            {
                case 49: // Feet
                    Format = Decimal - 3;
                    break;
                case 48: // Yards
                    Format = Decimal - 2;
                    break;
                case 45: // Meters
                    Format = Decimal;
                    break;
                case 47: // Inches
                    Format = Decimal - 1;
                    break;
                case 44: // Centimeters
                    Format = Decimal;
                    break;
                default:
                    Format = 3;
                    break;
            }
            // The subtraction can go negative, as with feet here, and a negative decimal count is
            // not a valid format, so it is clamped to 0.
            if (Format < 0) Format = 0;
            return Format;
        }

        /// <summary>
        /// TrendRecordedValuesFormatInfo uses this for bits 1 and 2. The default of 3 for unknown
        /// codes equals the meter result here, whereas in the extended variant meters give 2 and
        /// unknown codes still give 3.
        /// </summary>
        [DtmFunction("Formatierung für die eingestellte Geräteeinheit"), UsedFunctions("UnitList.GetHartUnit"), UsedVariables("DeviceUnits_PhysicalValueUnit")]
        public override int FormatInfoDeviceUnit(DtmMethodArgument arg)
        {
            // For HART the stored unit code is already a HART code and goes straight to the
            // switch.
            int UnitCode = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (tempDtmSubDeviceId.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.pb:
                case ZalvarenSubDeviceId.BusTypes.ff:
                    UnitList units = new UnitList(UnitList.Table.PB_FF);
                    UnitCode = units.GetHartUnit( arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt);
                    break;
            }
            int Format = 0;
            // This is the base for distances up to the normal range. The extended variant above
            // uses 2, giving one decimal less for every unit, for distances over 100 m. With 3:
            // feet 0, yards 1, inches 2, meters and centimeters 3.
            int Decimal = 3;
            switch (UnitCode)
            {
                case 49: // Feet
                    Format = Decimal - 3;
                    break;
                case 48: // Yards
                    Format = Decimal - 2;
                    break;
                case 45: // Meters
                    Format = Decimal;
                    break;
                case 47: // Inches
                    Format = Decimal - 1;
                    break;
                case 44: // Centimeters
                    Format = Decimal;
                    break;
                default:
                    Format = 3;
                    break;
            }
            if (Format < 0) Format = 0;
            return Format;
        }

        /// <summary>
        /// When GenerateMaxEnumList is false, the group index is read as an integer and passed
        /// through. A group outside 0 to 5 yields the single placeholder entry from
        /// ScalingUnitsList.
        /// </summary>
        [DtmFunction(""), UsedFunctions("AllScalingUnitsSel,ScalingUnitsList"), UsedVariables("UnitGroup_ScalingUnitGroup")]
        [DDExportableUnitList()]
        public SelectionList ScalingUnitSel(DtmMethodArgument arg)
        {
            // For the maximal export list every scaling unit is returned regardless of the
            // selected group.
            if (arg.GenerateMaxEnumList) return AllScalingUnitsSel(arg);
            // The integer value of the group variable is the index that ScalingUnitsList switches
            // on.
            int messgroesse = arg.Variables.GetVariable("UnitGroup_ScalingUnitGroup").ValueInt;
            return ScalingUnitsList(arg, messgroesse);
        }

        /// <summary>
        /// Example: group 1 yields six volume units before filtering, and group 3 yields five
        /// length units. The arrays hold HART codes, so each entry is translated on its own in the
        /// loop below.
        /// </summary>
        [DtmFunction(""), UsedFunctions("CheckSiLimited,UnitList.GetUnitCodeFromHart"), UsedVariables("")]
        public override SelectionList ScalingUnitsList(DtmMethodArgument arg, int messgroesse)
        {
            SelectionList list = new SelectionList();
            // This placeholder stays for any group index outside 0 to 5.
            int[] unitCodes = new int[] { 0 };
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (messgroesse)
            {
                case 0:
                    // The group index selects the unit family offered for scaling.
                    // SetScalingUnitGroupSel searches these groups in the same order, so a code
                    // listed in two groups resolves to the later one.
                    unitCodes = new int[] { 251, 39, 57 };
                    break;
                case 1:
                    unitCodes = new int[] { 61, 62, 63, 60, 64, 65 }; // l,hl,kl,m3,in3,ft3
                    break;
                case 2:
                    unitCodes = new int[] { 41, 236, 43, 113, 40, 112, 46 };//g,kg,t,ST,lb,oz,lg
                    break;
                case 3:
                    unitCodes = new int[] { 49, 48, 45, 47, 44 };
                    break;
                case 4:
                    unitCodes = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2 , 13};
                    break;
                case 5:
                    unitCodes = new int[] { 24, 17, 138, 25, 73, 28, 131, 19, 29, 80,81,82, 22, 16, 136, 235, 23, 26, 15, 130, 27, 132, 133, 134, 135, 137, 18, 30, 31 };
                    break;
                default:
                    break;
            }
            // The SI limit filter runs on the HART codes before they are translated to the
            // device's unit table.
            unitCodes = CheckSiLimited(unitCodes, arg);
            // The labels always come from the HART table, whatever table the device uses.
            UnitList units = new UnitList(UnitList.Table.HART);
            int UnitCode;
            for (int i = 0; i < unitCodes.Length; i++)
            {
                UnitCode = UnitList.GetUnitCodeFromHart(unitCodes[i],arg.Context);
                // The value is the unit code from the device's own table, while the label comes
                // from the HART table using the HART code.
                list.Items.Add(new SelctionListItem(UnitCode.ToString(), units.Unit(unitCodes[i])));
            }
            return list;
        }

        /// <summary>
        /// Three record modes, values 0 to 2 as strings.
        /// </summary>
        [DtmFunction("Aufzeichnungsmodus für den Echokurvenspeicher"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList EchoCurveStorageRecordModeSelectionList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3855")));//Kurze Echokurve - Kontur
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6262")));//Mittlere Echokurve
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("carl_sId_303")));//Lange Echokurve   
            return list;
        }

		/// <summary>
		/// Profibus channel codes. GetPaFbChannelValue, GetPaFbOutInputUnit,
		/// GetPaFbOutSimulationRange and PvScaleUnit all switch on these same numbers, so a new
		/// code falls to their defaults unless each of them gets a case for it.
		/// </summary>
		[DtmFunction("Liste für Quelle für Skalierung"), UsedFunctions(""), UsedVariables("")]
		[DDExportableList()]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public override SelectionList ChannelList(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Size = "2";
			list.Items.Add(new SelctionListItem("270", arg.Dictionary.Text("ben_sId_131209_072503")));//01 - Secondary Value 1
			list.Items.Add(new SelctionListItem("264", arg.Dictionary.Text("ben_sId_131209_072532")));//02 - Primary Value
			list.Items.Add(new SelctionListItem("318", arg.Dictionary.Text("2003")));//Max. Value
			list.Items.Add(new SelctionListItem("272", arg.Dictionary.Text("ben_sId_120705_134732")));//Skaliert
			list.Items.Add(new SelctionListItem("314", arg.Dictionary.Text("4654")));//Messsicherheit
			list.Items.Add(new SelctionListItem("316", arg.Dictionary.Text("ann_sId_205")));//Elektroniktemperatur
			return list;
		}

		/// <summary>
		/// Forty-five PB_FF codes are listed before CheckSiLimited filters them; the values and the
		/// labels both use the PB_FF table.
		/// </summary>
		[DtmFunction("Liste der Einheiten für Out Scale Unit"), UsedFunctions("CheckSiLimited"), UsedVariables("")]
		[DDExportableUnitList()]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public override SelectionList PaOutscaleUnitList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			UnitList units = new UnitList(UnitList.Table.PB_FF);
			SelectionList list = new SelectionList();
			list.Size = "2";
			int[] unitCodes = {  1000, 1001, 1002, 1013, 1012, 1010, 1019, 1018, 1138, 1137, 1130, 1133, 
				1132, 1141, 1149, 1157, 1146, 1155, 1038, 1041, 1034, 1042, 1048, 1043, 1051, 
				1088, 1092, 1094, 1351, 1352, 1353, 1347, 1348, 1349, 1330, 1362, 1363, 1364, 
				1356, 1357, 1358, 1322, 1211, 1342/*SI-Unit*/, 1997/*No-Units*/ };
			unitCodes = CheckSiLimited(unitCodes, arg);
			for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
			    unitCodes[i].ToString(), units.Unit(unitCodes[i])));
			return list;
		}    

		/// <summary>
		/// A single fixed code. Unlike the secondary value 2 list, it is not passed through
		/// CheckSiLimited.
		/// </summary>
		[DtmFunction("Liste der Einheiten für Secondary Value 1"), UsedFunctions(""), UsedVariables("")]
		[DDExportableUnitList()]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		public override SelectionList PA_TB1_SecondaryValue1UnitList(DtmMethodArgument arg)
		{            
			UnitList units = new UnitList(UnitList.Table.PB_FF);
			SelectionList list = new SelectionList();
			list.Size = "2";
			int[] unitCodes = { 1342/*SI-Unit*/ };
			for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
					unitCodes[i].ToString(), units.Unit(unitCodes[i])));
			return list;
		}
    
		/// <summary>
		/// Three codes, filtered by CheckSiLimited before listing. The FF variant further down uses
		/// the same three codes.
		/// </summary>
		[DtmFunction("Liste der Einheiten für Secondary Value 2"), UsedFunctions("CheckSiLimited"), UsedVariables("")]
		[DDExportableUnitList()]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		public override SelectionList PA_TB1_SecondaryValue2UnitList(DtmMethodArgument arg)
		{
			UnitList units = new UnitList(UnitList.Table.PB_FF);
			SelectionList list = new SelectionList();
			list.Size = "2";
			int[] unitCodes = { 1010/*degC*/, 1019/*degF*/, 1018/*K*/ };
			unitCodes = CheckSiLimited(unitCodes, arg);
			for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
					unitCodes[i].ToString(), units.Unit(unitCodes[i])));   
			return list;
		}

		/// <summary>
		/// The same single code as the secondary value 1 list, and also unfiltered.
		/// </summary>
		[DtmFunction("Liste der Einheiten für Primary Value die im DTM angezeigt werden"), DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus), UsedFunctions(""), UsedVariables("")]
		[DDExportableUnitList()]
		public override SelectionList PA_TB1_PrimaryValueUnitList(DtmMethodArgument arg)
		{
			UnitList units = new UnitList(UnitList.Table.PB_FF);
			SelectionList list = new SelectionList();
			list.Size = "2";
			int[] unitCodes = { 1342/*SI-Unit*/ };
			for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
					unitCodes[i].ToString(), units.Unit(unitCodes[i])));
			return list;
		}

        /// <summary>
        /// Value 0 is the one ImportData checks: on Profibus it stops the device address from being
        /// copied during an import.
        /// </summary>
        [DtmFunction("Liste der Möglichkeiten, wie die Geräteadresse eingestellt ist"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList DeviceAddressWritabilityList(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("ben_sId_640")));
			list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("ben_sId_641")));
			list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("ben_sId_642")));
			return list;
		}

		/// <summary>
		/// Five ident selections are offered in every case, and seven when the vendor name check
		/// passes.
		/// </summary>
		[DtmFunction("Auswahl Profibus Ident Number"), UsedFunctions(""), UsedVariables("")]
		[DDExportableList()]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		public override SelectionList PbIdentNumberSelector(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("ann_sId_494")));
			list.Items.Add(new SelctionListItem("127", arg.Dictionary.Text("ann_sId_499")));
			list.Items.Add(new SelctionListItem("240", arg.Dictionary.Text("ann_sId_495")));
			list.Items.Add(new SelctionListItem("241", arg.Dictionary.Text("ann_sId_496")));
			list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("ben_sId_639")));
			// Two additional ident numbers are offered only when the vendor short name matches.
			if (arg.Context.DtmVendor.ShortName == "ZALVAREN" ) 
			{
                list.Items.Add(new SelctionListItem("248", arg.Dictionary.Text("ann_sId_498")));//0x9928 = 39208
                list.Items.Add(new SelctionListItem("249", arg.Dictionary.Text("ann_sId_497")));//0x9929 = 39209
            }
            return list;
		}

		/// <summary>
		/// FF channel codes 1 to 5 and 7, which GetFfFbOutSimulationRange switches on; there is no
		/// item with the value 6.
		/// </summary>
		[DtmFunction("Liste für Channel"), UsedFunctions(""), UsedVariables("")]
		[DDExportableList()]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.FF)]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public SelectionList ChannelFFList(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Size = "2";
			list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("ben_sId_130121_144114")));
			list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("ben_sId_130121_144216")));
			list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("ben_sId_120313_080236")));
			list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("ben_sId_130121_144033")));
			list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("ben_sId_120312_175803")));
            list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("ann_sId_205")));
			return list;
		}

		/// <summary>
		/// The same three temperature codes as PA_TB1_SecondaryValue2UnitList, marked for FF
		/// export.
		/// </summary>
		[DtmFunction("Liste der Einheiten für Secondary Value 2"), UsedFunctions("CheckSiLimited"), UsedVariables("")]
		[DDExportableUnitList()]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.FF)]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
		public SelectionList FF_TB1_SecondaryValue2UnitList(DtmMethodArgument arg)
		{
			UnitList units = new UnitList(UnitList.Table.PB_FF);
			SelectionList list = new SelectionList();
			list.Size = "2";
			int[] unitCodes = { 1010/*degC*/, 1019/*degF*/, 1018/*K*/ };
			unitCodes = CheckSiLimited(unitCodes, arg);
			for (int i = 0; i < unitCodes.Length; i++) list.Items.Add(new SelctionListItem(
					unitCodes[i].ToString(), units.Unit(unitCodes[i])));    
			return list;
		}

		/// <summary>
		/// Four modes with the values 0 to 3 as strings; value 0 is the first item.
		/// </summary>
		[DtmFunction("Liste für Echodämpfung im Nahbereich (Spezialparameter FMCW)"), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
		public SelectionList NearFieldAttenuationModeList(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("31164")));// mittel    
			list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("Ben_sId_150108_161417")));// kurz    
			list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("Ben_sId_150107_134012")));// lang   
			list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("Ben_sId_150108_161519")));// Notch    
			return list;
		}

		/// <summary>
		/// Traced: at runtime the factory item has id 1004, which ResetInformationXml maps to the
		/// parameter reset object with value 4 and upload 2. The same item in the export list has
		/// the value 4, for which ResetInformationXml returns an empty string.
		/// </summary>
		[DtmFunction("Auswahlmöglichkeiten der verschiedenen möglichen Resets"), UsedFunctions(""), UsedVariables("")]
		[DDExportableList()]
		public SelectionList ResetSelectionList(DtmMethodArgument arg)
		{   
			// A new list on each call. Which items it holds depends only on GenerateMaxEnumList
			// and, at runtime, on the user role.
			SelectionList list = new SelectionList();
			// When the maximal enum list is generated for export, the raw reset types are listed.
			// At runtime the ids carry the +1000 offset that ResetInformationXml maps to the
			// parameter reset band.
			if (arg.GenerateMaxEnumList)
			{
				// The order of the items is the display order; the numeric values are what gets
				// written. Keep them in step with the decoding in ResetInformationXml.
				list.Items.Add(new SelctionListItem(4, arg.Dictionary.Text("ann_sId_238")));//Werkseinstellung
				list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("ann_sId_239")));//Anwendereinstellung
			}
			else
			{
				// 1000 + 4 and 1000 + 2 give 1004 and 1002, both in ResetInformationXml's band
				// above 1000.
				list.Items.Add(new SelctionListItem(1000 + 4, arg.Dictionary.Text("ann_sId_238")));//Werkseinstellung
				list.Items.Add(new SelctionListItem(1000 + 2, arg.Dictionary.Text("ann_sId_239")));//Anwendereinstellung
				// The service reset is offered only to service users and only at runtime. Its id,
				// 5010, falls in the warm start band of ResetInformationXml.
				if (arg.Context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools) list.Items.Add(new SelctionListItem(5010,
					arg.Dictionary.Text("ben_sId_131001_090346")));//Servicereset 
			}
			return list;         
		}

        /// <summary>
        /// Traced: id 5010 passes the tests above 8001, 8000 and 7000 and lands in the band above
        /// 4000, where 5009 selects the warm start object. The result is &lt;reset index="n"
        /// value="1" id="5010" upload="0"/&gt;, with n from Vvo3IndexNo. Ids of 1000 and below,
        /// including 0 and negatives, return an empty string.
        /// </summary>
        [DtmFunction("XML Info für Reset-Job"), UsedFunctions(""), UsedVariables("")]
        public override string ResetInformationXml( string resetTypeStr, DtmContext context)
        {
            // Stays 0 for an id in the band above 4000 that no inner case names.
            int indexVal = 0;
            int resetTypeVal = 1;
            // Int32.Parse throws on an empty or non-numeric id, so callers must pass one of the
            // numeric ids built in this class.
            int resetTypeFixedVal = Int32.Parse(resetTypeStr);
            // 0 means no read-back after the job; only the trend, linearization curve and
            // parameter reset bands change it.
            int upload = 0;
            // The checks run from the highest band down, so each range test also relies on the
            // ones above it having failed. For example, 8005 lands in the first branch, 8001 in
            // the second and 7500 in the third. Reordering the branches would send ids to the
            // wrong reset object.
            if (resetTypeFixedVal > 8001)
            {
                indexVal = Vvo3IndexNo(Vvo3Struct.SignalProcessingReset, context.DeviceTypeId);
                // Above 8001 the offset from 8001 becomes the value written. For example, id 8003
                // gives value 2.
                resetTypeVal = resetTypeFixedVal - 8001;
            }
            else if (resetTypeFixedVal > 8000)
            {
                indexVal = Vvo3IndexNo(Vvo3Struct.HART_ResetConfigurationChanged, context.DeviceTypeId);
                resetTypeVal = 1;
            }
            else if (resetTypeFixedVal > 7000)
            {
                // Every id from 7001 to 8000 maps to the event storage reset with value 1.
                indexVal = Vvo3IndexNo(Vvo3Struct.EventStorageReset, context.DeviceTypeId);
                resetTypeVal = 1;
            }
            else if (resetTypeFixedVal > 4000)
            {
                // In this band the id minus one selects the reset object. For example, id 4001
                // selects the level/distance min/max reset and id 5010 selects the warm start. Any
                // other id in the band leaves the index at 0 while still writing value 1.
                switch (resetTypeFixedVal - 1)
                {
                    // Case 4000 is reached by id 4001, 5000 by 5001, 5002 by 5003, 5005 by 5006
                    // and 5009 by 5010.
                    case 4000:
                        indexVal = Vvo3IndexNo(Vvo3Struct.ResetUserMinMaxLevelDistance, context.DeviceTypeId);
                        break;
                    case 5000:
                        indexVal = Vvo3IndexNo(Vvo3Struct.ResetUserMinMaxElectronicTemperature, context.DeviceTypeId);
                        break;
                    case 5002:
                        indexVal = Vvo3IndexNo(Vvo3Struct.ResetUserMinMaxLevelReliability, context.DeviceTypeId);
                        break;
                    case 5005:
                        indexVal = Vvo3IndexNo(Vvo3Struct.ResetUserMinMaxSensorTemperatureValue, context.DeviceTypeId);
                        break;
                    case 5009://Warmstart
                        indexVal = Vvo3IndexNo(Vvo3Struct.Warmstart, context.DeviceTypeId);
                        break;
                }
                resetTypeVal = 1;
            }
            else if (resetTypeFixedVal > 3000)
            {
                // Ids 3001 to 4000; the value is the id minus 3000, so 3001 writes 1.
                indexVal = Vvo3IndexNo(Vvo3Struct.TrendReset, context.DeviceTypeId);
                // Trend reset: id 3002 writes value 2. Upload 1 asks for the affected data to be
                // read back after the job.
                resetTypeVal = resetTypeFixedVal - 3000;
                upload = 1;
            }
            else if (resetTypeFixedVal > 2000)
            {
                indexVal = Vvo3IndexNo(Vvo3Struct.ResetLinearizationCurve, context.DeviceTypeId);
                // Linearization curve reset follows the same pattern: id 2001 writes value 1 and
                // asks for a partial upload.
                resetTypeVal = resetTypeFixedVal - 2000;
                upload = 1;
            }
            else if (resetTypeFixedVal > 1000)
            {
                indexVal = Vvo3IndexNo(Vvo3Struct.ParameterReset, context.DeviceTypeId);
                // Parameter reset ids come from ResetSelectionList as 1000 + type. So 1004 writes
                // value 4 and 1002 writes value 2, and both request a full upload because all
                // parameters may change.
                resetTypeVal = resetTypeFixedVal - 1000;
                upload = 2;//kompletter Upload
            }
            else return "";
            // The attribute names are read back elsewhere. ResetQuestionText parses "id", so
            // renaming it breaks the confirmation text.
            string resetInfoXML = "<reset index=\"{0}\" value=\"{1}\" id=\"{2}\" upload=\"{3}\"/>";
            // index is the object from Vvo3IndexNo, value the number written, id the selection id
            // passed in unchanged, and upload the read-back mode.
            return string.Format(resetInfoXML, indexVal, resetTypeVal, resetTypeFixedVal, upload);
        }

        /// <summary>
        /// LoadXml throws on text that is not well-formed XML. GetAttribute returns an empty string
        /// when id is missing, which Int32.Parse then rejects, so resetInfo must be XML as built by
        /// ResetInformationXml.
        /// </summary>
        [DtmFunction("Text für Sicherheitsabfrage vor Reset"), UsedFunctions(""), UsedVariables("SubDeviceType")]
        public override string ResetQuestionText( string resetInfo, InstanceVariables devData, TextProvider dictionary, DtmContext context)
        {
            // The XML is parsed anew on each call, and only the id attribute is read from it.
            XmlDocument docSet = new XmlDocument();
            docSet.LoadXml(resetInfo);
            // The id is the original selection id taken from the job XML, not the reduced value
            // written to the device.
            int id = Int32.Parse(docSet.DocumentElement.GetAttribute("id"));
            // This applies the same minus-one shift as ResetInformationXml, so the cases below use
            // the shifted numbers. For example, id 5010 becomes 5009 and shows the warm start
            // question. Ids of 4000 or less keep their value.
            if (id > 4000) id--;//Warmstart
            string questionText = "";
            // Example: id 4001 becomes 4000 and id 5007 becomes 5006, and both show the min/max
            // question; id 1004 keeps its value and gets the general question.
            switch (id)
            {
                // All min/max style resets share one question text. Every id that matches no case
                // falls back to the general reset question.
                case 4000:
                case 5000:
                case 5002:
                case 5005:
                case 5006://Elektroniktemperatur
                    questionText = dictionary.Text("ben_sId_130610_133213");
                    break;
                case 5009://Warmstart
                    questionText = dictionary.Text("ben_sId_140206_094936");
                    break;
                default:
                    questionText = dictionary.Text("ann_sId_243");
                    break;
            }
            return questionText;
        }

        /// <summary>
        /// Builds six check items in a fixed order: tag, serial number, device name, firmware, bus
        /// type and WHG approval. The return value is false as soon as any item is marked
        /// NotCompatible; a Warning item does not change it. result is always replaced by a new
        /// array holding all six items.
        /// </summary>
        [DtmFunction(""), UsedFunctions("ImportInstanceDataP2,getImportValue"), UsedVariables("SubDeviceType,DeviceTag,Serialnumber,DeviceName,FirmwareVersion,ApprovalWhg")]
        public override bool CheckImportData(DtmMethodArgument arg, DtmMethodsBase.ImportMode mode, InstanceVariables importData, ref DtmMethodsBase.ImportCheckItem[] result)
        {
            // Starts true and is only ever set to false, so a single failing item decides the
            // result.
            bool relevantItemsAreCompatible = true;
            // Items are collected here and copied to the result array at the end, in this order.
            ArrayList checklist = new ArrayList();
            // Both ids are parsed from a SubDeviceType string, one from the import data and one
            // from the current variables; every later comparison uses these two.
            ZalvarenSubDeviceId tempImportOneId = new ZalvarenSubDeviceId(importData.GetVariable("SubDeviceType").ValueStr);
            ZalvarenSubDeviceId tempDeviceOneId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
            DtmMethodsBase.ImportCheckItem check;
            
            #region DeviceTag
            // Tag für die Anzeige erzeugen
            check = new DtmMethodsBase.ImportCheckItem();
            // The tag item never sets IsRelevant or a compatibility state, so it is shown for
            // information and cannot block the import.
            check.Label = arg.Dictionary.Text("ann_sId_235");
            check.CurrentValue = arg.Variables.GetVariable("DeviceTag").ValueStr;
            check.ImportValue = getImportValue("DeviceTag", importData, arg);
            checklist.Add(check);
            #endregion
            #region Serialnummer
                       
            // The serial number item is created in every mode; only Restore can make it relevant.
            check = new DtmMethodsBase.ImportCheckItem();
            check.Label = arg.Dictionary.Text("1099");
            check.CurrentValue = arg.Variables.GetVariable("Serialnumber").ValueStr;
            check.ImportValue = getImportValue("Serialnumber", importData, arg);
            // The serial number matters only when restoring a backup, where a backup from another
            // device is refused. Plain imports show it for information only.
            if (mode == DtmMethodsBase.ImportMode.Restore && check.CurrentValue != check.ImportValue)
            {
                check.IsRelevant = true;
                check.Compatibility = DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible;
                relevantItemsAreCompatible = false;
            }
            checklist.Add(check);
            #endregion
            #region Devicename
            check = new DtmMethodsBase.ImportCheckItem();
            check.Label = arg.Dictionary.Text("28");
            // Example: with bus type name B, a stored name N is shown as "N B", while a name
            // already ending in B is kept unchanged.
            string DeviceNameStr = arg.Variables.GetVariable("DeviceName").ValueStr;
            // When the stored device name does not already end with the bus type name, or with
            // "SIL", the bus type is appended. This lets names with and without that suffix
            // compare alike. Substring requires the name to be at least as long as the suffix.
            if (DeviceNameStr.Substring(DeviceNameStr.Length - tempDeviceOneId .BusTypeName.Length) != tempDeviceOneId.BusTypeName && DeviceNameStr.Substring(DeviceNameStr.Length - 3) != "SIL")
                check.CurrentValue = arg.Variables.GetVariable("DeviceName").ValueStr + " " + tempDeviceOneId.BusTypeName;
            else check.CurrentValue = arg.Variables.GetVariable("DeviceName").ValueStr;
              
            // The import name is read directly from importData for the suffix test, while the
            // value shown comes from getImportValue.
            DeviceNameStr = importData.GetVariable("DeviceName").ValueStr;
            // The import side does the same, but without the SIL exception, so a SIL name from the
            // import file still gets the bus suffix.
            if (DeviceNameStr.Substring(DeviceNameStr.Length - tempImportOneId.BusTypeName.Length) != tempImportOneId.BusTypeName)
                check.ImportValue = getImportValue("DeviceName", importData, arg) + " " + tempImportOneId.BusTypeName;
            else check.ImportValue = getImportValue("DeviceName", importData, arg);
               
            // The name item is relevant even when both checks below pass; it then keeps the
            // compatibility state it was created with.
            check.IsRelevant = true;        
            // Only the last two characters of the device type number have to match. Any difference
            // there, or in measuring type, marks the import as incompatible.
            if (tempImportOneId.DeviceTypeNo.Substring(tempImportOneId.DeviceTypeNo.Length - 2, 2) !=
                    tempDeviceOneId.DeviceTypeNo.Substring(tempDeviceOneId.DeviceTypeNo.Length - 2, 2))
            {
                // The type number and the measuring type both mark this same name item, so the
                // item alone does not tell which of the two differed.
                check.Compatibility = DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible;
                relevantItemsAreCompatible = false;
            }

            // The measuring type is compared separately from the type number; a mismatch in either
            // makes the result false.
            if (tempImportOneId.MeasType != tempDeviceOneId.MeasType)
            {
                check.Compatibility = DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible;
                relevantItemsAreCompatible = false;
            }
            checklist.Add(check);
            #endregion
            #region FirmwareVersion
            check = new DtmMethodsBase.ImportCheckItem();
            check.Label = arg.Dictionary.Text("2223");
            // The integer firmware version is formatted through DeviceVersionInfo, so it can be
            // compared as text with the import value from getImportValue.
            DeviceVersionInfo docu = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueInt, true);
            check.CurrentValue = docu.ToString();
            check.ImportValue = getImportValue("FirmwareVersion", importData, arg);
            // Example for the family test below: family names X1 and X2 are both cut to X and stay
            // compatible, while X1 and Y1 do not.
            check.IsRelevant = true;
            // The family names are compared without their last character, so families that differ
            // only in that character stay compatible.
            if (tempImportOneId.FamilyName.Substring(0, tempImportOneId.FamilyName.Length - 1) != tempDeviceOneId.FamilyName.Substring(0, tempDeviceOneId.FamilyName.Length - 1))
            {
                check.Compatibility = DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible;
                relevantItemsAreCompatible = false;
            }
            else if (check.CurrentValue != check.ImportValue &&
                arg.Variables.GetVariable("FirmwareVersion").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
            {
                // The warning applies only when the families match, the versions differ and the
                // current firmware value was read from the device; offline data never gets it.
                check.Message = arg.Dictionary.Text("carl_sId_22");
                // A platform change adds a second line to the warning.
                if (tempImportOneId.Plattform != tempDeviceOneId.Plattform) check.Message +=
                        "\r\n" + arg.Dictionary.Text("ben_sId_111215_144434");
                // MessageType 1 goes with the Warning state; no other item in this method sets a
                // message.
                check.MessageType = 1;
                check.Compatibility = DtmMethodsBase.ImportCheckItem.CompatibilityState.Warning;
            }
            checklist.Add(check);
            #endregion
            #region BusType
            check = new DtmMethodsBase.ImportCheckItem();
            check.Label = arg.Dictionary.Text("ann_sId_204");
            check.CurrentValue = tempDeviceOneId.BusTypeName;
            // Bus type names are compared as strings, and any difference fails this item.
            check.ImportValue = tempImportOneId.BusTypeName;
            check.IsRelevant = true;
            if (tempImportOneId.BusTypeName != tempDeviceOneId.BusTypeName)
            {
                check.Compatibility = DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible;
                relevantItemsAreCompatible = false;
            }
            checklist.Add(check);
            #endregion
            #region WHG
            check = new DtmMethodsBase.ImportCheckItem();
            check.Label = arg.Dictionary.Text("11066");
            // The current value is also taken through getImportValue, from arg.Variables, so both
            // sides are formatted the same way before the string comparison.
            check.CurrentValue = getImportValue("ApprovalWhg", arg.Variables, arg);
            check.ImportValue = getImportValue("ApprovalWhg", importData, arg);
            check.IsRelevant = true;
            // The WHG approval must be identical on both sides. A mismatch blocks the import like
            // a bus type change does.
            if (check.CurrentValue != check.ImportValue)
            {
                check.Compatibility = DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible;
                relevantItemsAreCompatible = false;
            }
            checklist.Add(check); 
            #endregion
            // Ergebnis erstellen             
            result = new DtmMethodsBase.ImportCheckItem[checklist.Count];
            // The array keeps the order in which the items were added.
            checklist.CopyTo(result);
            return relevantItemsAreCompatible;
        }
        
        /// <summary>
        /// Units are corrected first. Each variable in the import set then passes a chain of skip
        /// checks before its value is copied, and array variables are merged last.
        /// </summary>
        [DtmFunction(""), UsedFunctions("ImportDeviceUnitCorrection"), UsedVariables("FirmwareVersion,SubDeviceType,DeviceUnits_PhysicalValueUnit,DeviceUnits_TemperatureUnit,PA_PB_DeviceAddressWritability_Data")]
		public override bool ImportData(InstanceVariables import, DtmMethodArgument arg, DtmMethodsBase.ImportDataOptions options)
		{           
			// Firmware Version ermitteln            
			int firmwareVersion = arg.Variables.GetVariable("FirmwareVersion").ValueInt;
            	    
			// Version des Quell DTMs ermitteln
			ZalvarenSubDeviceId tempImportOneId = new ZalvarenSubDeviceId(import.GetVariable("SubDeviceType").ValueStr);
			// The current device's sub-device id decides the address rule below; both ids are
			// compared for the platform special case.
			ZalvarenSubDeviceId tempDeviceOneId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
			// Unit correction runs before any values are copied. When the units themselves are
			// imported, the local values are converted to the imported units; otherwise the
			// imported values are converted to the local units. This way the copied numbers match
			// the unit in force afterwards.
			if( options.ImportVariables.Contains("DeviceUnits_PhysicalValueUnit") )
			{
				ImportDeviceUnitCorrection(arg.Variables, arg, "DeviceUnits_PhysicalValueUnit", 
					import.GetVariable("DeviceUnits_PhysicalValueUnit").ValueStr);
				ImportDeviceUnitCorrection(arg.Variables, arg, "DeviceUnits_TemperatureUnit",
					import.GetVariable("DeviceUnits_TemperatureUnit").ValueStr);
			}
			else
			{
				ImportDeviceUnitCorrection(import, arg, "DeviceUnits_PhysicalValueUnit",
					arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueStr);
				ImportDeviceUnitCorrection(import, arg, "DeviceUnits_TemperatureUnit",
					arg.Variables.GetVariable("DeviceUnits_TemperatureUnit").ValueStr);
			}
            // Iterates the import set, so a variable present only locally is never touched.
            foreach (InstanceVariable variable in import.Variables)
            {
                // The parameter definition is looked up by the variable id; without one the
                // variable is only logged.
                Parameter par = arg.ParameterList.Items.GetItemByName(variable.ID);

                // Debug.WriteLine is compiled only into builds with the DEBUG symbol, so other
                // builds skip such variables silently.
                if (par == null) Debug.WriteLine("No Parameter: " + variable.ID , "NotImport");
                else
                {
                    // A parameter can exist without a local instance variable; such ids are
                    // skipped without a log line.
                    InstanceVariable variableLocal = arg.Variables.GetVariable(variable.ID);
                    // Variables are skipped when unknown locally, failed on the source side, not
                    // chosen for import, or not supported by the current firmware version.
                    if (variableLocal == null) continue;
                    if (variable.Status == InstanceVariables.InstanceDataStatusTypes.invalidModified) continue;
                    if (!options.ImportVariables.Contains(variable.ID)) continue;
                    if (!par.CheckVersion(firmwareVersion)) continue;   // must exist in target
                    // A tube diameter of 0 in the import file is ignored, so the local value
                    // stays.
                    if (variable.ID == "TubeDiameter" && variable.ValueDbl == 0) continue;  // skip.

                    // Class "L" parameters that were read online from the source device are not
                    // copied.
                    if ((string)par.GetPropertyValue("ParameterClass", "") == "L" && variable.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded) continue;
                    // When IsSIL holds, the false echo curve blob is never taken from an import.
                    if (variable.ID == "FalseEchoCurveBlob" && IsSIL(arg)) continue; // ignore

                    // The address is copied on HART and FF, and on Profibus only when the
                    // writability value is not 0.
                    if (variable.ID == "PA_PB_DeviceAddress_Data")
                    {
                        // The bus type of the current device, not of the import, decides this.
                        ZalvarenSubDeviceId.BusTypes busTypeVal = tempDeviceOneId.BusType;
                        // With Profibus, the device address is copied only when the writability
                        // parameter is not 0.
                        if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb && arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 0)
                            continue;// Adresse ändern ist nicht erlaubt
                    }

                    // sonderbehandlung der bide-werte
                    if (tempImportOneId.Plattform != tempDeviceOneId.Plattform && variable.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                        variableLocal.ValueStr = variable.ValueStr;
                    else
                    {
                        // Reached when the platforms match or the import value was not read
                        // online. Only in this branch is the variable flagged afterwards; in the
                        // branch above, the copied value keeps its local status.
                        variableLocal.ValueStr = variable.ValueStr;
						// FalseSignal and HartAddress get their own handling; every other copied
						// variable is marked changed offline so that it is downloaded.
						if (variable.ID == "FalseSignal")
						{
							// The false signal curve is flagged as read online with its modified
							// mark cleared, so it is not downloaded as an ordinary offline change.
							variableLocal.ResetModified();
							variableLocal.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						}
						else if (variable.ID == "HartAddress") AddressImportCorrections(arg.Variables, arg);
						else variableLocal.SetOfflineChanged();
					}

					// sonderbehandlung der Array-Werte
					if (variableLocal is InstanceVariableArray) ((InstanceVariableArray)variableLocal).ImportFrom((InstanceVariableArray)variable,true);
				}
			}
			// This always returns true. Skipped variables are only logged in debug output.
			return true;
		}
        #endregion    
    
		#region-Störsignalausblendung
        /// <summary>
        /// The values are 1, 2, 8 and 3. StoersignalDistanceVisible reacts to 1 and 2,
        /// StoersignalRangeVisible to 8, and PreEditActionStoersignalausblendung presets 1.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public SelectionList StoersignalAktion(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("2062")));//Ausblenden
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("ben_sId_131128_134944")));//Ausblenden bis Distanz
            list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("2071")));
            list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("2070")));
            return list;
        }

		[DtmFunction("Distanz sichtbar, wenn die Störechokurve angelegt oder erweitert werden soll"), UsedFunctions(""), UsedVariables("FalseSignalFunctionSel")]
		public bool StoersignalDistanceVisible(DtmMethodArgument arg)
		{
			string variable = arg.Variables.GetVariable("FalseSignalFunctionSel").ValueStr;
			// Only actions 1 and 2 from StoersignalAktion take a distance.
			return (variable == "1" || variable == "2");  //Ausblenden, Ausblenden bis Distanz
		}

		/// <summary>
		/// The value is compared as a string, so only exactly "8" shows the range fields.
		/// </summary>
		[DtmFunction("Bereich sichtbar, wenn ein Bereich der Störechokurve gelöscht werden soll"), UsedFunctions(""), UsedVariables("FalseSignalFunctionSel")]
		public bool StoersignalRangeVisible(DtmMethodArgument arg)
		{
			string variable = arg.Variables.GetVariable("FalseSignalFunctionSel").ValueStr;
			return (variable == "8");
		}

		[DtmFunction("Button für Störsignalausblendung anlegen nur freigeben, wenn in der Distanz ein gültiger Wert steht"), UsedFunctions("IsOnline"), UsedVariables("FalseSignalManualAction_Distance,FalseSignalManualEntriesAction_Beginning,FalseSignalManualEntriesAction_Ending")]
		public bool FalseSignalActionEnabled(DtmMethodArgument arg)
		{
			bool enable = false;
			// The action needs an online connection, and none of its three inputs may be in error.
			if (IsOnline(arg)
				&& arg.Variables.GetVariable("FalseSignalManualAction_Distance").Status != InstanceVariables.InstanceDataStatusTypes.invalidModified
				&& arg.Variables.GetVariable("FalseSignalManualEntriesAction_Beginning").Status != InstanceVariables.InstanceDataStatusTypes.invalidModified
				&& arg.Variables.GetVariable("FalseSignalManualEntriesAction_Ending").Status != InstanceVariables.InstanceDataStatusTypes.invalidModified
				) enable = true;

			return enable;
		}

		/// <summary>
		/// The values 5, 6 and 7 do not overlap with the values of StoersignalAktion.
		/// </summary>
		[DtmFunction("Liste der Aktionen für Störsignale editieren"), UsedFunctions(""), UsedVariables("")]
		[DDExportableList()]
        public SelectionList FalseSignalManualEntriesActionList(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("carl_sId_230"))); // löschen
			list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("carl_sId_231"))); // anpassen
			list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("carl_sId_232"))); // unverändert
			return list;
		}

        #endregion

        #region P2-Methods
        /// <summary>
        /// Example: a simuNo equal to the FMCW index for block 2 reads PA_FB2_Channel_Channel; if
        /// that holds "314", the reliability DynVal node is returned.
        /// </summary>
        [DtmFunction("Channel-Messwert für PA_FB1_Channel_Channel - PA_FB3_Channel_Channel"), UsedFunctions(""), UsedVariables("PA_FB1_Channel_Channel,PA_FB2_Channel_Channel,PA_FB3_Channel_Channel")]
        public override XmlElement GetPaFbChannelValue(DtmMethodArgument arg, int simuNo, System.Xml.XmlDocument dynInfo)
        {
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // Fb Nummer auswerten
            int fbNo = 1;
            // The index is compared with the FMCW indices, whatever device type is in the context.
            // If none matches, block 1 is used.
            if (simuNo == Vvo3IndexNo(Vvo3Struct.SimulationPaFb1,ZalvarenSubDeviceId.MeasuringTypes.fmcw)) fbNo = 1;
            if (simuNo == Vvo3IndexNo(Vvo3Struct.SimulationPaFb2,ZalvarenSubDeviceId.MeasuringTypes.fmcw)) fbNo = 2;
            if (simuNo == Vvo3IndexNo(Vvo3Struct.SimulationPaFb3,ZalvarenSubDeviceId.MeasuringTypes.fmcw)) fbNo = 3;
            // Parameter
            string parName = "PA_FB" + fbNo.ToString() + "_Channel_Channel";
            // Wert: 264=PV, 270=SV1, 318=Max, 272=Skaliert, 314=Messsicherheit, 316=Temperatur
            XmlElement channelElement = null;
            // The channel codes are those of ChannelList. An unknown code falls back to the
            // physical value node. SelectSingleNode returns null when dynInfo holds no such node.
            switch (arg.Variables.GetVariable(parName).ValueStr)
            {
                // Channel 270 maps to the transducer SV1 node; the other cases follow the
                // ChannelList codes.
                case "270"://SV1
                    channelElement = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"PA_TB1_SecondaryValue1_Value\"]");
                    break;
                case "264"://PV
                    channelElement = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"PA_TB1_PrimaryValue_Value\"]");
                     break;
                case "318"://Max
                    channelElement = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value2\"]");
                     break;
                case "272"://Skaliert
                    channelElement = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value1\"]");
                     break;
                case "314"://Messsicherheit
                    channelElement = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_ReliabilityValue_Value\"]");
                     break;
                case "316"://Temperatur
                    channelElement = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"ElectronicTemperatureValue_Value\"]");
                    break;
                // The default returns the same node as channel 272.
                default:
                    channelElement = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value1\"]");
                    break;
            }
            return channelElement;	
        }

        /// <summary>
        /// Example: OutName PA_FB3_Out_Value with channel "316" returns the label of the electronic
        /// temperature unit code, looked up in the PB_FF table.
        /// </summary>
        [DtmFunction("Channel-Einheit für PA_FB1_OUT - PA_FB3_OUT"), UsedFunctions(""), UsedVariables("PA_FB1_Channel_Channel,PA_FB2_Channel_Channel,PA_FB3_Channel_Channel,PA_TB1_SecondaryValue1Unit_UnitCode,PA_TB1_PrimaryValueUnit_UnitCode,Level_PhysicalDistanceAndHeightValues_Unit2,Level_PhysicalDistanceAndHeightValues_Unit1,Level_ReliabilityValue_Unit,ElectronicTemperatureValue_Unit")]
        public override string GetPaFbOutInputUnit(DtmMethodArgument arg, string OutName)
        {
            // Fb Nummer auswerten
            int fbNo = 1;
            // An unknown output name falls back to block 1.
            switch (OutName)
            {
                case "PA_FB1_Out_Value":
                    fbNo = 1;
                    break;
                case "PA_FB2_Out_Value":
                    fbNo = 2;
                    break;
                case "PA_FB3_Out_Value":
                    fbNo = 3;
                    break;
            }
            // Parameter
            string parName = "PA_FB" + fbNo.ToString() + "_Channel_Channel";
            // Wert
            string value = arg.Variables.GetVariable(parName).ValueStr;
            string unitStr = ""; // = 264=PV, 270=SV1, 318=Max, 271=Physical, 314=Messsicherheit, 316=Temperatur
            // Codes are resolved in the PB_FF table, so the unit variables read below must hold
            // PB_FF codes.
            UnitList units = new UnitList(UnitList.Table.PB_FF);

            // Code 271 is handled here, but ChannelList offers 272 instead. Codes without a case
            // give an empty unit string.
            switch (value)
            {
                // Each case reads a different unit variable: 264 and 270 use the transducer unit
                // codes, and the rest use level and temperature units.
                case "264":
                    unitStr = units.Unit( arg.Variables.GetVariable("PA_TB1_PrimaryValueUnit_UnitCode").ValueInt );
                    break;
                case "270":
                    unitStr = units.Unit(arg.Variables.GetVariable("PA_TB1_SecondaryValue1Unit_UnitCode").ValueInt);
                    break;
                case "318":
                    unitStr = units.Unit(arg.Variables.GetVariable("Level_PhysicalDistanceAndHeightValues_Unit2").ValueInt);
                    break;
                case "271":
                    unitStr = units.Unit(arg.Variables.GetVariable("Level_PhysicalDistanceAndHeightValues_Unit1").ValueInt);
                    break;
                case "314":
                    unitStr = units.Unit(arg.Variables.GetVariable("Level_ReliabilityValue_Unit").ValueInt);
                    break;
                case "316":
                    unitStr = units.Unit(arg.Variables.GetVariable("ElectronicTemperatureValue_Unit").ValueInt);
                    break;
            }
            return unitStr;
        }

        /// <summary>
        /// Example: AIFBName PA_FB1_Out_Value reads the PA_FB1_Simulate_Enabled node; a valueStr of
        /// "1" returns "8", while "0" or any other text keeps "0".
        /// </summary>
        [DtmFunction("PA-Diagnose Status das Bit für Simulation abfragen"), UsedFunctions("PaOutStatusToVvoStatus"), UsedVariables("")]
        public override string PaOutSimulationToVvoStatus(DtmMethodArgument arg, System.Xml.XmlDocument dynVarList, string AIFBName, string statStr)
        {
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            string simParName = "";
            string status = "0";

            // The three block outputs map to their Simulate_Enabled flags, and the two transducer
            // values to the level simulation enables.
            switch (AIFBName)
            {
                case "PA_FB1_Out_Value":
                    simParName = "PA_FB1_Simulate_Enabled";
                    break;
                case "PA_FB2_Out_Value":
                    simParName = "PA_FB2_Simulate_Enabled";
                    break;
                case "PA_FB3_Out_Value":
                    simParName = "PA_FB3_Simulate_Enabled";
                    break;
                case "PA_TB1_SecondaryValue1_Value":
                    simParName = "Level_SimulationPercent_Enable";
                    break;
                case "PA_TB1_PrimaryValue_Value":
                    simParName = "Level_SimulationLinPercent_Enable";
                    break;
                default:
                    simParName = "";
                    break;
            }

            // For known outputs, status 8 means the enable flag in the dynamic values equals "1".
            // A missing node leaves "0". Unknown outputs are mapped through
            // PaOutStatusToVvoStatus.
            if (simParName != "")
            {
                // The node is found by its name attribute under DynValues, and its valueStr
                // attribute is compared as text.
                XmlElement element = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + simParName + "\"]");
                if (element != null) if (element.GetAttribute("valueStr") == "1") status = "8"; 
            }
            else status = this.PaOutStatusToVvoStatus(statStr);
            
            return status;
        }

        /// <summary>
        /// Example: block 2 with channel "314" returns the reliability limits index. The percent
        /// value set first is overwritten on every path, the default included.
        /// </summary>
        [DtmFunction("Simulation-Range Parameter Pa-Out Werte ermitteln"), UsedFunctions(""), UsedVariables("PA_FB1_Channel_Channel,PA_FB2_Channel_Channel,PA_FB3_Channel_Channel")]
        public int GetPaFbOutSimulationRange(DtmMethodArgument arg, int PaSimuIndex)
        {
            // Unlisted channels fall back to the physical limits, including code 271.
            int range = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits,arg.Context.DeviceTypeId);
            switch (arg.Variables.GetVariable("PA_FB" + PaSimuIndex.ToString() + "_Channel_Channel").ValueStr)
            {
                case "264"://Linearisierte Höhe
                    range = Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits,arg.Context.DeviceTypeId);
                    break;
                case "270"://Prozent-Wert
                    range = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits,arg.Context.DeviceTypeId);
                    break;
                case "318"://Höhe
                // Channels 318 and 272 share the physical limits.
                case "272":
                    range = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits,arg.Context.DeviceTypeId);
                    break;
                case "314"://Messsicherheit
                    range = Vvo3IndexNo(Vvo3Struct.SimulationReliabilityLimits,arg.Context.DeviceTypeId);
                    break;
                case "316"://Temperatur
                    range = Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits,arg.Context.DeviceTypeId);
                    break;
                default:	//Physical 271
                    range = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits,arg.Context.DeviceTypeId);
                    break;
            }
            return range;
        }

        [DtmFunction("ProfileRevision wird als ByteArray[2] vom Gerät gelesen und soll mit einem Punkt getrennt werden"), UsedFunctions(""), UsedVariables("PA_PB_BlockObject_ProfileRevision")]
        public void PostReadProfileRevision(DtmMethodArgument arg)
        {
            // The value is read as a number and padded to four digits, so the first two digits are
            // the major part and the last two the minor part. For example, 302 becomes "0302",
            // which displays as "3.02". A value above 9999 gives more than four digits, and only
            // the first four are used.
            string stringValue = arg.Variables.GetVariable("PA_PB_BlockObject_ProfileRevision").ValueInt.ToString("0000");
            // Substring(0, 2) and Substring(2, 2) split the padded text into its two parts, and
            // Int32.Parse drops leading zeros, so "03" becomes 3.
            int firstNo = Int32.Parse(stringValue.Substring(0, 2));
            int secondNo = Int32.Parse(stringValue.Substring(2, 2));
            // The minor part is always shown with two digits, so 3.2 reads "3.02" and never "3.2".
            string value = firstNo.ToString() + "." + secondNo.ToString("00");//anzeige in 00
            // The integer variable is overwritten with its formatted text. Running this twice on
            // the same value would parse the text rather than the device number.
            arg.Variables.GetVariable("PA_PB_BlockObject_ProfileRevision").ValueStr = value;
        }
        #endregion

        #region FF-Methods

        /// <summary>
        /// Example: FF_FB2_Out_Value with FF_FB2_Simulate_EnableDisable at "2" returns "8", while
        /// "1" keeps "0"; FF_TB1_PrimaryValue_Value at "1" returns "8". Unlike the Profibus method,
        /// this one also handles the secondary value 2 output.
        /// </summary>
        [DtmFunction("FF-Diagnose Status das Bit für Simulation abfragen"), UsedFunctions("PaOutStatusToVvoStatus"), UsedVariables("")]
        public override string FfOutSimulationToVvoStatus(DtmMethodArgument arg, System.Xml.XmlDocument dynVarList, string AIFBName, string statStr)
        {
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			string simParName = "";
			string status = "0";

			switch (AIFBName)
			{
				case "FF_FB1_Out_Value":
					simParName = "FF_FB1_Simulate_EnableDisable";
					break;
				case "FF_FB2_Out_Value":
					simParName = "FF_FB2_Simulate_EnableDisable";
					break;
				case "FF_FB3_Out_Value":
					simParName = "FF_FB3_Simulate_EnableDisable";
					break;
				case "FF_TB1_SecondaryValue1_Value":
					simParName = "Level_SimulationPercent_Enable";
					break;
				case "FF_TB1_PrimaryValue_Value":
					simParName = "Level_SimulationLinPercent_Enable";
					break;
				// Secondary value 2 maps to SimulationPhysical_Enable, which has no Level_ prefix,
				// unlike the other two transducer flags.
				case "FF_TB1_SecondaryValue2_Value":
					simParName = "SimulationPhysical_Enable";
					break;
				default:
					simParName = "";
					break;
			}

			if (simParName != "")
			{
				XmlElement element = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + simParName + "\"]");
				// The FF transducer values count as simulated at "1", but the FF function block
				// enable parameters only at "2", since they use a different encoding.
				if (element != null)
					if (AIFBName == "FF_TB1_SecondaryValue1_Value" ||
						AIFBName == "FF_TB1_PrimaryValue_Value" ||
						AIFBName == "FF_TB1_SecondaryValue2_Value")
					{
						if (element.GetAttribute("valueStr") == "1") status = "8";
					}
					else
					{
						if (element.GetAttribute("valueStr") == "2") status = "8";
					}
			}
			else status = this.PaOutStatusToVvoStatus(statStr);

            return status;
        }

        /// <summary>
        /// Example: channel "6", which ChannelFFList does not offer, keeps the percent limits,
        /// while "3" and "4" share the physical limits.
        /// </summary>
        [DtmFunction("Simulation-Range Parameter Ff-Out Werte ermitteln"), UsedFunctions(""), UsedVariables("FF_FB1_Channel_Data,FF_FB2_Channel_Data,FF_FB3_Channel_Data")]
        public int GetFfFbOutSimulationRange(DtmMethodArgument arg, int FfSimuIndex)
        {
			// FF channel codes follow ChannelFFList and not the Profibus codes. An unknown code
			// keeps the percent limits here, unlike the Profibus variant.
			int range = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);

			// The FF channel variable ends in _Channel_Data, unlike the Profibus _Channel_Channel
			// name.
			switch (arg.Variables.GetVariable("FF_FB" + FfSimuIndex.ToString() + "_Channel_Data").ValueStr)
            {
                case "1"://Linearisierte Höhe
                    range = Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits, arg.Context.DeviceTypeId);
                    break;
                case "2"://Prozent-Wert
                    range = Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits, arg.Context.DeviceTypeId);
                    break;
                case "3"://Höhe
                case "4":
                    range = Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits, arg.Context.DeviceTypeId);
                    break;
                case "5"://Messsicherheit
                    range = Vvo3IndexNo(Vvo3Struct.SimulationReliabilityLimits, arg.Context.DeviceTypeId);
                    break;
                case "7"://Temperatur
                    range = Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits, arg.Context.DeviceTypeId);
                    break;
            }
            return range;
        }
   
		/// <summary>
		/// The three public wrappers differ only in the block number passed as text, which
		/// PvScaleUnit splices into the channel variable name.
		/// </summary>
		[DtmFunction("Einheit 'Zusätzlicher PA-Wert' nach Auswahl des Channels freigeben"), UsedFunctions("PvScaleUnit"), UsedVariables("")]
		public override int PA_FB1_PvScaleUnit(DtmMethodArgument arg)
		{
			return PvScaleUnit(arg, "1");
		}

		[DtmFunction("Einheit 'Zusätzlicher PA-Wert' nach Auswahl des Channels freigeben"), UsedFunctions("PvScaleUnit"), UsedVariables("")]
		public override int PA_FB2_PvScaleUnit(DtmMethodArgument arg)
		{
			return PvScaleUnit(arg, "2");
		}

		[DtmFunction("Einheit 'Zusätzlicher PA-Wert' nach Auswahl des Channels freigeben"), UsedFunctions("PvScaleUnit"), UsedVariables("")]
		public override int PA_FB3_PvScaleUnit(DtmMethodArgument arg)
		{
			return PvScaleUnit(arg, "3");
		}

		/// <summary>
		/// Example: block "2" with channel 272 reads PA_TB1_SecondaryValue2Unit_UnitCode. The
		/// result is the stored unit code, not a label.
		/// </summary>
		[DtmFunction("Einheit 'Zusätzlicher PA-Wert' nach Auswahl des Channels freigeben"), UsedFunctions(""), UsedVariables("PA_FB1_Channel_Channel,PA_FB2_Channel_Channel,PA_FB3_Channel_Channel,PA_TB1_PrimaryValueUnit_UnitCode,PA_TB1_SecondaryValue1Unit_UnitCode,Level_PhysicalDistanceAndHeightValues_Unit2,PA_TB1_SecondaryValue2Unit_UnitCode,PA_TB1_TemperatureUnit_UnitCode,Level_ReliabilityValue_Unit")]
		private int PvScaleUnit(DtmMethodArgument arg, string blockNo)
		{
			// This value is overwritten by every branch, the default included.
			int unitCode = 1999; // 1999-> keine Einheit
			// Int32.Parse throws when the channel is empty or not numeric. Unlisted codes use the
			// primary value unit.
			switch (Int32.Parse(arg.Variables.GetVariable("PA_FB" + blockNo + "_Channel_Channel").ValueStr))
			{
				case 264://PV
					unitCode = arg.Variables.GetVariable("PA_TB1_PrimaryValueUnit_UnitCode").ValueInt;
					break;
				case 270://SV1
					unitCode = arg.Variables.GetVariable("PA_TB1_SecondaryValue1Unit_UnitCode").ValueInt;
					break;
				case 318://Max Value
					unitCode = arg.Variables.GetVariable("Level_PhysicalDistanceAndHeightValues_Unit2").ValueInt;
					break;
				case 272://SV2
					unitCode = arg.Variables.GetVariable("PA_TB1_SecondaryValue2Unit_UnitCode").ValueInt;
					break;
				case 316: // Temperatur
					unitCode = arg.Variables.GetVariable("PA_TB1_TemperatureUnit_UnitCode").ValueInt;
					break;
				case 314:
                    unitCode = arg.Variables.GetVariable("Level_ReliabilityValue_Unit").ValueInt;
				    break;
				// 271, 315 and 317 are named only to fall through to the default, which also takes
				// the primary value unit.
				case 271:
				case 315:
				case 317:
				default:
					unitCode = arg.Variables.GetVariable("PA_TB1_PrimaryValueUnit_UnitCode").ValueInt;
					break;
			}
			return unitCode;
		}

		#endregion 

		#region -'HART-Methoden'-
		
		/// <summary>
		/// The PV device variable code is passed as text, so the string cases of
		/// DeviceVariableCodeUnit match it; the SV method below does the same with the SV code.
		/// </summary>
		[DtmFunction(""), UsedFunctions("DeviceVariableCodeUnit"), UsedVariables("HartDynamicVariableChannel_DeviceVariableCodeForPV")]
		public override int DeviceVariableCodeForPVUnit(DtmMethodArgument arg)
		{           
			int UnitCode = this.DeviceVariableCodeUnit(
				arg,arg.Variables.GetVariable("HartDynamicVariableChannel_DeviceVariableCodeForPV").ValueStr);               
			return UnitCode;
		}

		[DtmFunction(""), UsedFunctions("DeviceVariableCodeUnit"), UsedVariables("HartDynamicVariableChannel_DeviceVariableCodeForSV")]
		public override int DeviceVariableCodeForSVUnit(DtmMethodArgument arg)
		{ 
			int UnitCode = this.DeviceVariableCodeUnit(
				arg,arg.Variables.GetVariable("HartDynamicVariableChannel_DeviceVariableCodeForSV").ValueStr);              
			return UnitCode;
		}

		/// <summary>
		/// Example: id "3" returns the scaled value unit, while "1" and "2" return 57, as the
		/// default does.
		/// </summary>
		[DtmFunction(""), UsedFunctions(""), UsedVariables("DeviceUnits_PhysicalValueUnit,Level_ScaledValue_Unit,Level_ReliabilityValue_Unit,ElectronicTemperatureValue_Unit")]
		public override int DeviceVariableCodeUnit(DtmMethodArgument arg, string id)
		{                     
			// This default is returned for any id without a case, including ids that
			// DeviceVariableCodeList does not offer.
			int UnitCode = 57; // %

			// The ids follow DeviceVariableCodeList. Unknown ids keep the percent unit.
			switch (id)
			{
				// Ids 0 and 4 both take the device's physical unit.
				case "0"://Füllhöhe
				case "4"://Max Value
					UnitCode = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
					break;
				case "1"://Messentfernung
				case "2"://Linearisierter Wert
					UnitCode = 57; // %
					break;
				case "3"://Skalierter Wert
					UnitCode = arg.Variables.GetVariable("Level_ScaledValue_Unit").ValueInt;
					break;
				case "5"://Sicherheitsreserve
					UnitCode = arg.Variables.GetVariable("Level_ReliabilityValue_Unit").ValueInt;
					break;
				case "14": // Elektroniktemperatur
					UnitCode = arg.Variables.GetVariable("ElectronicTemperatureValue_Unit").ValueInt;
					break;
				default:
					break;
			}
			return UnitCode;
		}  
	    #endregion

		#region P3Data
		#region P3SimulationValues
		/// <summary>
		/// Returns six names, three enable/value pairs in the order linearized percent, percent and
		/// physical. The list is the same for every bus type.
		/// </summary>
		private string[] DynVariablesListForSimulation(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
			System.Collections.ArrayList dynValueList = new System.Collections.ArrayList();

			// Percent linearised 
			dynValueList.Add("Level_SimulationLinPercent_Enable");
			dynValueList.Add("Level_SimulationLinPercent_Value");

			// Percent
			dynValueList.Add("Level_SimulationPercent_Enable");
			dynValueList.Add("Level_SimulationPercent_Value");

			// Physical
			dynValueList.Add("Level_SimulationPhysical_Enable");
			dynValueList.Add("Level_SimulationPhysical_Value");

			// Every entry added is a string, which the typed ToArray and the cast to string[] rely
			// on.
			return (string[])dynValueList.ToArray(typeof(string));
		}
		#endregion 

		/// <summary>
		/// The result holds the page's own variables, then the simulation pairs, then the trend
		/// values while a trend runs. Names are not de-duplicated, so one can appear twice, such as
		/// a state entry from both the main view and the trend list.
		/// </summary>
		public override string[] DynVariablesListForPage(string pageId, DtmMethodArgument arg, bool simuActive, bool trendActive)
		{
			#region Initialisierung globale Variablen
			if (pageNameByNr == null)
			{
				// The table is built once and shared by all instances, since it is static. A page
				// id not in the table gets no page variables but can still get the simulation and
				// trend variables below.
				pageNameByNr = new System.Collections.Hashtable(21 * 2, 0.5f);
				pageNameByNr.Add("MainView", 0);
				pageNameByNr.Add("MesswerteP3", 1);
				pageNameByNr.Add("DiagnoseSensorP3", 2);
				pageNameByNr.Add("DeviceTrendStatusP3", 3);
				pageNameByNr.Add("DeviceTrend", 4);
				pageNameByNr.Add("EchoCurveStorageStatusP3", 5);
				pageNameByNr.Add("DeviceMemory", 6);
				pageNameByNr.Add("SimulationP3", 7);
				pageNameByNr.Add("Adjustment", 8);
                pageNameByNr.Add("StoersignalausblendungActionFmcw",9);
                pageNameByNr.Add("ErrorOverviewP3", 10);

			}
			#endregion

			System.Collections.ArrayList lstVariables = new System.Collections.ArrayList();


			// The echo storage names are fetched through the getters, so overriding a getter also
			// changes what the pages poll.
			String strEchoStrgActivationStatus = this.GetParNameEchoStorageActivationStatus();			
			String strEchoStrgFirstEchoCurveTimes = this.GetParNameEchoStorageFirstEchoCurveTimes();			
			String strEchoStrgLastEchoCurveTimes = this.GetParNameEchoStorageLastEchoCurveTimes();			
			String strEchoStrgNumberRecordedEchoCurve = this.GetParNameEchoStorageNumberRecordedEchoCurve();			
			String strComparisonEchoCurveTime_s = this.GetParNameEchoStorageComparisonEchoCurveTime_s();
			
			
			// An unknown or null page id skips the switch, so the lists below are still added.
			if (pageId != null && pageNameByNr[pageId] != null) switch ((int)pageNameByNr[pageId])
			{
				case 0:  
				#region 'MainView
					// The main view polls only these two state variables, besides any simulation
					// or trend additions.
					lstVariables.Add("NamurState");
					lstVariables.Add("ZalvarenState");					
					break;
				#endregion
				case 1:
				#region 'Messwert
					// The measured value page polls whatever MeasValueWindowList lays out for this
					// bus, so an item added there is read here without further change.
					MvItemInfoList oLstMv = this.MeasValueWindowList(arg);
					// A measured value list can hold flat items and also blocks. A block that is
					// itself an MvItemInfo without items adds its own name; otherwise its child
					// names are added.
					foreach (MvItemInfoList oMvList in oLstMv.Items) foreach (MvItemInfo oMv in oMvList.Items) lstVariables.Add(oMv.Name);
					if (oLstMv.Blocks != null)
						foreach (MvItemInfoList oMvBlock in oLstMv.Blocks) if (oMvBlock is MvItemInfo && oMvBlock.Items.Count == 0) 
								lstVariables.Add(oMvBlock.Name); else foreach (MvItemInfo oMv in 
									oMvBlock.Items) lstVariables.Add(oMv.Name);
					break;
				#endregion
				case 2:
				#region 'Diagnosefenster
					// Block names are added alongside item names. For Profibus and FF the output
					// blocks have no items, so only their names, such as PaOut1, are polled.
					MvItemInfoList DiagnosisWindowLst = this.DiagnosisWindowList(arg);
					foreach (MvItemInfoList mvLst2 in DiagnosisWindowLst.Blocks)
					{						
						lstVariables.Add(mvLst2.Name);
						// The block name is always added, even when the block has no items,
						// because status blocks are read under their own name.
						if (mvLst2.Items.Count > 0)
						{
							foreach (MvItemInfo mvinf in mvLst2.Items)
								lstVariables.Add(mvinf.Name);
						}
					}
					break;
				#endregion
				// Both trend pages poll the same five trend status variables, given as literals
				// rather than through the trend getters.
				case 3:
				case 4:
				#region 'MembershipTrend
					lstVariables.Add("TrendStatus_ActivationStatus");
					lstVariables.Add("TrendStatus_MaxNumberRecordedDataSet");
					lstVariables.Add("TrendStatus_NumberRecordedDataSet");
					lstVariables.Add("TrendStatus_RecordFirstTime_s");
					lstVariables.Add("TrendStatus_RecordLastTime_s");
					break;
				#endregion
				case 5:
				#region 'EchoCurveStoragePage
					lstVariables.Add(strEchoStrgActivationStatus);		
					lstVariables.Add(strEchoStrgFirstEchoCurveTimes);		
					lstVariables.Add(strEchoStrgLastEchoCurveTimes);		
					lstVariables.Add(strEchoStrgNumberRecordedEchoCurve);		
					break;
				#endregion
				// Device memory combines the trend status, the echo storage status and the
				// comparison curve time.
				case 6:
				#region 'DeviceMemory
					lstVariables.Add("TrendStatus_ActivationStatus");
					lstVariables.Add("TrendStatus_MaxNumberRecordedDataSet");
					lstVariables.Add("TrendStatus_NumberRecordedDataSet");
					lstVariables.Add("TrendStatus_RecordFirstTime_s");
					lstVariables.Add("TrendStatus_RecordLastTime_s");

					lstVariables.Add(strEchoStrgActivationStatus);	
					lstVariables.Add(strEchoStrgFirstEchoCurveTimes);
					lstVariables.Add(strEchoStrgLastEchoCurveTimes);
					lstVariables.Add(strEchoStrgNumberRecordedEchoCurve);

					lstVariables.Add(strComparisonEchoCurveTime_s);

					break;
				#endregion
				// Nothing is added here. The simulation page gets its variables from the check
				// after the switch, which tests the page id directly.
				case 7:
				#region 'Simulation
					
					break;
				#endregion
				// The adjustment page and the FMCW false-signal action page both poll only the
				// distance/height value 1.
				case 8:
				case 9:
				#region 'NCC
					lstVariables.Add("Level_PhysicalDistanceAndHeightValues_Value1");
					break;
				#endregion
				case 10:
				#region 'P3ErrorOverView
					// The first name here is the one ParamModifStorageStatus returns; the second
					// is the current event id.
					lstVariables.Add("StatusParamModifStorage_CurrentParameterModificationId");
					lstVariables.Add("EventStorageStatus_CurrentEventId");
					break;
				#endregion
			}

			// The simulation page always needs the simulation enable/value pairs, even when
			// simulation is inactive.
			if (simuActive || pageId == "SimulationP3") lstVariables.AddRange(this.DynVariablesListForSimulation(arg));

			// While a trend runs, its measured values and state variables are polled on every
			// page.
			if (trendActive)
			{
				// Only the flat Items of the trend list are read. They hold the measured values
				// for the bus plus the three state entries appended by MeasValueTrendList.
				MvItemInfoList oLstMv = this.MeasValueTrendList(arg);				
				foreach (MvItemInfo oMvBlock in oLstMv.Items) lstVariables.Add(oMvBlock.Name);
			}

			// The array keeps insertion order, with the page variables first.
			return (string[])lstVariables.ToArray(typeof(string));
		}
		#endregion

		/// <summary>
		/// The epoch seconds are added without any time-zone conversion before the value is
		/// formatted.
		/// </summary>
		[UsedFunctions(""), UsedVariables("EchoCurveStorageRecordingStatus_ComparisonEchoCurveTime_s")]
		public override void GetComparisonCurveInfo(DtmMethodArgument arg, out string stateText, out string dateText)
		{
			// By default the out values are the not-present text and three dashes for the date.
			stateText = arg.Dictionary.Text("ann_sId_480");//Nicht vorhanden.
			dateText = "---";
			// A missing variable also keeps both defaults, since the null test comes before the
			// value test.
			InstanceVariable e = arg.Variables.GetVariable("EchoCurveStorageRecordingStatus_ComparisonEchoCurveTime_s");
			if (e != null && e.ValueLong > 0)
			{
				// The time is stored as seconds since 1970-01-01. A value of 0 or less means no
				// comparison curve exists, and the texts keep their "not present" defaults.
				System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds((double)e.ValueLong);
				// Date and time use the OsSpecificMethods short formats, joined by one space.
				dateText = OsSpecificMethods.ToShortDateString(dt) + " " + OsSpecificMethods.ToShortTimeString(dt);
				stateText = arg.Dictionary.Text("ann_sId_479");//Vergleichskurve
			}
		}

       
        /// <summary>
        /// Always true; no argument is read.
        /// </summary>
        [DtmFunction("Prüft ob Parameteränderungsspeicher verfügbar ist"),UsedFunctions(""), UsedVariables("")]
        public override bool CheckParameterChangeEventsSupported(DtmMethodArgument arg)
        {
            return true;
        }

        [DtmFunction("Elektroniktausch existiert für diesen Device-Type"),UsedFunctions(""), UsedVariables("")]
        public override bool HardwareExchangeSupported(DtmContext context)
        {
            // One device type id never supports electronics exchange; all others follow the vendor
            // setting.
            switch (context.DeviceTypeId)
            {
                case "14169"://PA-Chip 1
                    return false;
                default:
                    return context.DtmVendor.HardwareExchangeFunction;
            }
        }

        /// <summary>
        /// Compares Level_Scaling_ScalingUnit with each item's NumValue, the device-table code
        /// produced by ScalingUnitsList. Example: a code found only in group 3 sets group 3. Always
        /// returns true.
        /// </summary>
        [DtmFunction(""), UsedFunctions("ScalingUnitsList"), UsedVariables("Level_Scaling_ScalingUnit,UnitGroup_ScalingUnitGroup")]
        public bool SetScalingUnitGroupSel(DtmMethodArgument arg)
        {
            int UnitCode = 0;
            int messgroesse = 0;
            UnitCode = arg.Variables.GetVariable("Level_Scaling_ScalingUnit").ValueInt;
            SelectionList list = new SelectionList();
            // All unit groups from 0 to 9 are searched. When a unit appears in several groups, the
            // last matching group wins. No match leaves group 0.
            for (int i = 0; i < 10; i++)
            {
                // Groups 6 to 9 reach ScalingUnitsList's default and yield only the placeholder
                // entry.
                list = this.ScalingUnitsList(arg, i);
                // Every item of every group is checked, with no early exit on a match.
                for (int j = 0; j < list.Items.Count; j++)
                    if (UnitCode == list.Items[j].NumValue) messgroesse = i;
            }
            InstanceVariable variable = arg.Variables.GetVariable("UnitGroup_ScalingUnitGroup");
            variable.ValueInt = messgroesse;
            // The variable is marked as read online with its modified flag cleared, so this
            // derived group is never downloaded.
            variable.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            variable.Modified = 0;
            return true;
        }

		/// <summary>
		/// Only the value 2 of the unit limitation counts as SI; a missing variable or any other
		/// value gives false.
		/// </summary>
		[DtmFunction("Prüft ob das Gerät die Begrenzung auf SI-Einheiten unterstützt"), UsedFunctions(""), UsedVariables("DeviceConfig_General_UnitLimitation")]
		public override bool CheckSiUnit(DtmMethodArgument arg)
		{
			bool siUnit = false;
			InstanceVariable variable = arg.Variables.GetVariable("DeviceConfig_General_UnitLimitation");
			if (variable != null) if (variable.ValueInt == 2) siUnit = true;
			return siUnit;
		}
        
		/// <summary>
		/// The new unit is marked changed offline, so it is downloaded, unlike the group variable
		/// set by SetScalingUnitGroupSel.
		/// </summary>
		[DtmFunction(""), UsedFunctions("ScalingUnitsList"), UsedVariables("UnitGroup_ScalingUnitGroup,Level_Scaling_ScalingUnit")]
		public override void PostEditScalingUnitGroup(DtmMethodArgument arg)
		{	
				SelectionList list = this.ScalingUnitsList(arg, arg.Variables.GetVariable("UnitGroup_ScalingUnitGroup").ValueInt);
				// Changing the group resets the scaling unit to the first entry of the new group.
				// This relies on the group list never being empty; unknown groups yield the single
				// placeholder code 0.
				arg.Variables.GetVariable("Level_Scaling_ScalingUnit").ValueInt = list.Items[0].NumValue;
				arg.Variables.GetVariable("Level_Scaling_ScalingUnit").SetOfflineChanged();
		}

		/// <summary>
		/// Example: 0 gives "&lt;", while 1 or any negative number gives "&gt;".
		/// </summary>
		[DtmFunction("Größer / Kleiner als für Trigger Werte"), UsedFunctions(""), UsedVariables("")]
		public override string TriggerCondition(int iCondition)
		{
			// Condition 0 means "less than"; any other value means "greater than".
			if (iCondition == 0) return "<";
			else return ">";
		}
       

		[DtmFunction(""), UsedFunctions(""), UsedVariables("FalseSignalFunctionSel")]
		public void PreEditActionStoersignalausblendung(DtmMethodArgument arg)
		{
			// The action selection is preset to 1 and marked as read online, so opening the page
			// does not count as a change.
			arg.Variables.GetVariable("FalseSignalFunctionSel").ValueInt = 1; // Ausblenden
			arg.Variables.GetVariable("FalseSignalFunctionSel").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
		}

		#region WHG-Methoden

		/// <summary>
		/// ValueToCheck is the pending value as text, and only exactly "1" takes the first branch.
		/// The return value is the user's answer: true only for Yes.
		/// </summary>
		[DtmFunction("Pre Edit Methode für WHG"), UsedFunctions(""), UsedVariables("")]
		public virtual bool PreChangeCheckWhg(DtmMethodArgument arg)
		{
            // Switching to 1 and switching away ask different questions. Answering No cancels the
            // change.
            if (arg.ValueToCheck == "1")
            {
                VvoDialogResult result = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("3403"), VvoMessageBoxButtons.YesNo);
                if (result == VvoDialogResult.Yes) return true;
                else return false;
            }
            else
            {
                VvoDialogResult result = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("3406"), VvoMessageBoxButtons.YesNo);
                if (result == VvoDialogResult.Yes) return true;
                else return false;
            }
		}

		[DtmFunction("Post Edit Methode für WHG"), UsedFunctions(""), UsedVariables("ApprovalWhg")]
		public void PostEditChangeWhg(DtmMethodArgument arg)
		{
			if (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1)
			{

            }
		}

		#endregion

		#region  'Check der Parameter'
		
		[DtmFunction("Check für Linearisierung-Behälterhöhe"), UsedFunctions(""), UsedVariables("LinarizationCurve_VesselHeight,DeviceUnits_PhysicalValueUnit")]
		public bool ValidationCheckLinarizationCurve_VesselHeight(DtmMethodArgument arg)
		{   
			// The allowed range is defined in meters, taken from the parameter's RangeMin/RangeMax
			// with fallbacks of 0 and 1. It is converted into the current device unit unless that
			// unit already is meters. For example, 0..30 m shown in feet becomes about 0..98.4.
			Parameter par = arg.ParameterList.Items.GetItemByName("LinarizationCurve_VesselHeight");
			// GetPropertyValue receives "0.0" and "1.0" as its last argument, which are the values
			// parsed when the property gives none.
			double hParameterMin = DtmMethodsBase.DoubleParse((string)par.GetPropertyValue(
				"RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
			double hParameterMax = DtmMethodsBase.DoubleParse((string)par.GetPropertyValue(
				"RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "1.0"));
			// The unit list uses the device's table selection, so its codes match
			// DeviceUnits_PhysicalValueUnit.
			UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
			int unitCodeHart = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
			// The stored code is mapped to HART only for the meter test; the conversion itself
			// uses the device-table meter code as source and the stored code as target.
			if (units.GetHartUnit(unitCodeHart) != 45)
			{
				// Both ends are converted from meters, so the check below compares in the device's
				// current unit.
				hParameterMin = units.ConvertUnit(hParameterMin, UnitList.GetUnitCodeFromHart(45,
					arg.Context), unitCodeHart);
				hParameterMax = units.ConvertUnit(hParameterMax, UnitList.GetUnitCodeFromHart(45,
					arg.Context), unitCodeHart);
			}     
			// This starting value is replaced by the parsed entry, and it is not used when parsing
			// fails.
			double hValue = arg.Variables.GetVariable("LinarizationCurve_VesselHeight").ValueDbl;
			bool correct = true;
			try
			{
				// An unparsable entry is invalid; it keeps the old value and shows the range
				// message.
				hValue = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
			}
			catch { correct = false; }
			// The limits are inclusive.
			if (correct) if (hValue < hParameterMin || hValue > hParameterMax) correct = false;
			// A valid entry is marked as changed offline so that it will be downloaded. An invalid
			// one is flagged as an error, which also disables dependent actions such as
			// FalseSignalActionEnabled.
			if (correct) arg.Variables.GetVariable("LinarizationCurve_VesselHeight").Status 
					= InstanceVariables.InstanceDataStatusTypes.validModified;
				else
				{
					arg.Variables.GetVariable("LinarizationCurve_VesselHeight").Status 
						= InstanceVariables.InstanceDataStatusTypes.invalidModified;
					// The message shows the range with at most three decimals, for example
					// "0...98.425".
					arg.OutParameter = arg.Dictionary.Text("ann_sId_31",string.Format("{0:0.###}",hParameterMin)+"..."
						+string.Format("{0:0.###}",hParameterMax));
				}     
			// true lets the entry through; false leaves arg.OutParameter holding the range
			// message.
			return correct; 
		}

		[DtmFunction("Überprüfung auf Grenzwerte für Stutzenkorrektur h"), UsedVariables("LinarizationCurve_SensorZeroToVesselTopDistance,DeviceUnits_PhysicalValueUnit")]
		public bool ValidationCheckLinarizationCurve_SensorZeroToVesselTopDistance(DtmMethodArgument arg)
		{   
			// This uses the same meter-based range conversion and inclusive check as the vessel
			// height validation above.
			Parameter par = arg.ParameterList.Items.GetItemByName("LinarizationCurve_SensorZeroToVesselTopDistance");
			double hParameterMin = DtmMethodsBase.DoubleParse((string)par.GetPropertyValue(
				"RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
			double hParameterMax = DtmMethodsBase.DoubleParse((string)par.GetPropertyValue(
				"RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "1.0"));
			UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
			int unitCodeHart = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
			if (units.GetHartUnit(unitCodeHart) != 45)
			{
				hParameterMin = units.ConvertUnit(hParameterMin, UnitList.GetUnitCodeFromHart(45,
					arg.Context), unitCodeHart);
				hParameterMax = units.ConvertUnit(hParameterMax, UnitList.GetUnitCodeFromHart(45,
					arg.Context), unitCodeHart);
			}     
			double hValue = arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl;
			bool correct = true;
			try
			{
				hValue = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
			}
			catch { correct = false; }
			// Example: with the unit in meters and a range of 0 to 1, an entry of 1 passes and
			// 1.001 fails.
			if (correct) if (hValue < hParameterMin || hValue > hParameterMax) correct = false;
			if (correct) arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").Status 
					= InstanceVariables.InstanceDataStatusTypes.validModified;
				else
				{
					arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").Status 
						= InstanceVariables.InstanceDataStatusTypes.invalidModified;
					// The formatted range is passed as an argument to dictionary text ann_sId_31,
					// which builds the message.
					arg.OutParameter = arg.Dictionary.Text("ann_sId_31",string.Format("{0:0.###}",hParameterMin)+"..."
						+string.Format("{0:0.###}",hParameterMax));
				}     
			return correct; 
		}

		#endregion

		#region -'Status Functions'-

		/// <summary>
		/// This and the next four availability checks return true whatever the device type id or
		/// argument.
		/// </summary>
		[DtmFunction(""), UsedFunctions(""), UsedVariables("")]
		public override bool EchoCurveAvailable(string subDeviceTypeId)
		{
			return true;
		}

		[DtmFunction("Prüft ob Echokurvenspeicher verfügbar ist"),UsedFunctions(""), UsedVariables("")]
		public override bool EchoCurveStorageAvailable(DtmMethodArgument arg)
		{
           return true;
		}

		[DtmFunction(""),UsedFunctions(""), UsedVariables("")]
		public override bool FalseSignalCurveAvailable(string subDeviceTypeId)
		{
			return true;
		}

		[DtmFunction("Prüft ob Störechokurvenspeicher verfügbar ist"),UsedFunctions(""), UsedVariables("")]
		public override bool FalseEchoCurveStorageAvailable(DtmMethodArgument arg)
		{
			return true;
		}

		[DtmFunction(""), UsedFunctions("EchoCurveAvailable"), UsedVariables("")]
		public override bool ServiceRecordingAvailable(string subDeviceTypeId)
		{
			return true;
		}
		#endregion

		#region  '-Measured Value PAGE-'

		/// <summary>
		/// Unknown bus types get no blocks. For HART, the output block also lists the four HART
		/// dynamic variables next to the one or two current outputs.
		/// </summary>
		[DtmFunction("Messwerte die im DTM-Messwertfenster angezeigt werden"), UsedFunctions("CurrentOutput2Visible"), UsedVariables("")]
		public override MvItemInfoList MeasValueWindowList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;

			// This first instance is replaced in every case before it is used.
			MvItemInfo mviMeasGroup = new MvItemInfo();
			MvItemInfoList lstMv = new MvItemInfoList();
			lstMv.Blocks = new MvItemInfoListCollection();
			switch (busTypeVal)
			{
				#region HART
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					//Meas Group
					mviMeasGroup = new MvItemInfo("MeasValues", arg.Dictionary.Text("2001"));//Messwerte
					lstMv.Blocks.Add(mviMeasGroup);
					// Height
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Value1",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Value2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ScaledValue_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo( "Level_ReliabilityValue_Value",arg));
					
					//Meas Group 
					mviMeasGroup = new MvItemInfo("OutputValues", arg.Dictionary.Text("4345"));//Ausgangswerte  
					lstMv.Blocks.Add(mviMeasGroup);					
					// The main current is always listed; the second current only when
					// CurrentOutput2Visible holds.
					mviMeasGroup.Items.Add(new MvItemInfo("MainCurrentValue_Value",arg));
					if( CurrentOutput2Visible(arg) ) mviMeasGroup.Items.Add(new MvItemInfo(
						"SecondCurrent_Value_Value",arg));
					// The four dynamic variables PV, SV, TV and QV are listed for HART only.
					mviMeasGroup.Items.Add(new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_PV_Variable",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_SV_Variable",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_TV_Variable",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("HART_ReadDynVariablesAndLoopCurrent_QV_Variable",arg));

					//Meas Group
					mviMeasGroup = new MvItemInfo("AdditionalValues", 
						arg.Dictionary.Text("ben_sId_120315_161020"));//Zusätzliche Werte
					lstMv.Blocks.Add(mviMeasGroup);					
					mviMeasGroup.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value",arg));  
					break; 
				#endregion
				#region PA
				case ZalvarenSubDeviceId.BusTypes.pb:
					//Meas Group
					mviMeasGroup = new MvItemInfo("MeasValues", arg.Dictionary.Text("4331"));//Eingangswerte
					// The Profibus input values start with the two transducer values and leave out
					// the scaled and percent values that HART shows.
					lstMv.Blocks.Add(mviMeasGroup);
					
					// PA: Level
					mviMeasGroup.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Value",arg));
					// Height
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1",arg));
					// PA
					mviMeasGroup.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue2_Value",arg));
					// PA Reliability
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value",arg));
					
					//Meas Group
					mviMeasGroup = new MvItemInfo("OutputValues", arg.Dictionary.Text("4345"));//Ausgangswerte
					lstMv.Blocks.Add(mviMeasGroup);
					//PA-FBs
					mviMeasGroup.Items.Add(new MvItemInfo("PA_FB1_Out_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("PA_FB2_Out_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("PA_FB3_Out_Value",arg));
			
					//Meas Group
					mviMeasGroup = new MvItemInfo("AdditionalValues",arg.Dictionary.Text("ben_sId_120315_161020"));//Zusätzliche Werte
					lstMv.Blocks.Add(mviMeasGroup);
					mviMeasGroup.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value",arg));
					break;  
				#endregion
				#region FF
				case ZalvarenSubDeviceId.BusTypes.ff:
					//Meas Group
					mviMeasGroup = new MvItemInfo("MeasValues", arg.Dictionary.Text("4331"));//Eingangswerte                                      
					lstMv.Blocks.Add(mviMeasGroup);
					//FF
					mviMeasGroup.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue2_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value",arg));
					
					//Meas Group
					mviMeasGroup = new MvItemInfo("OutputValues", arg.Dictionary.Text("4345")); //Ausgangswerte                                      
					lstMv.Blocks.Add(mviMeasGroup);
					//FF-FBs
					mviMeasGroup.Items.Add(new MvItemInfo("FF_FB1_Out_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("FF_FB2_Out_Value",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("FF_FB3_Out_Value",arg));

					//Meas Group
					mviMeasGroup = new MvItemInfo("AdditionalValues",arg.Dictionary.Text("ben_sId_120315_161020"));//Zusätzliche Werte
					lstMv.Blocks.Add(mviMeasGroup);
					mviMeasGroup.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value",arg));
					break;  
				#endregion
			}
			// For an unknown bus type, the list is returned with an empty Blocks collection.
			return lstMv;
		}

		/// <summary>
		/// The first status entry takes its label from the dictionary, while the other two use the
		/// fixed labels NAMUR and DETAILED.
		/// </summary>
		[DtmFunction("Liste der Messwerte die auf der Trend-Page angezeigt werden"), UsedFunctions("MeasValueList"), UsedVariables("")]
		public override MvItemInfoList MeasValueTrendList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measTypeVal = tempDtmSubDeviceId.MeasType;

			MvItemInfoList lstMv = this.MeasValueList(arg);

			// The state entries are appended after the measured values so they are polled with the
			// trend.
			MvItemInfo mviValue = new MvItemInfo("ZalvarenState", arg.Dictionary.Text("3606"));
			mviValue.ContentType = "Status"; 
			lstMv.Items.Add(mviValue);          
			mviValue = new MvItemInfo("NamurState", "NAMUR");
			mviValue.ContentType = "Status";
			lstMv.Items.Add(mviValue);
			mviValue = new MvItemInfo("DetailedState", "DETAILED");
			mviValue.ContentType = "Status";
			lstMv.Items.Add(mviValue);
			return lstMv;
		}

		/// <summary>
		/// Builds a flat Items list with no blocks. HART gives eight or nine entries depending on
		/// CurrentOutput2Visible; Profibus and FF give six each, with the transducer values first.
		/// </summary>
		[DtmFunction("Liste der Messwerte die im DTM angezeigt werden"), UsedFunctions("CurrentOutput2Visible"), UsedVariables("")]
		public override MvItemInfoList MeasValueList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measTypeVal = tempDtmSubDeviceId.MeasType;

			MvItemInfoList lstMv = new MvItemInfoList();

			switch (busTypeVal)
			{
				#region HART
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					// Height
					lstMv.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2",arg));
					lstMv.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1",arg));
					lstMv.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Value1",arg));
					lstMv.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Value2",arg));
					lstMv.Items.Add(new MvItemInfo("Level_ScaledValue_Value",arg));
					lstMv.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value",arg));

					lstMv.Items.Add(new MvItemInfo("MainCurrentValue_Value",arg));
					if (CurrentOutput2Visible(arg)) lstMv.Items.Add(new MvItemInfo("SecondCurrent_Value_Value",arg));

					// Second Values
					lstMv.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value",arg));  
					break; 
				#endregion
				#region PA
				case ZalvarenSubDeviceId.BusTypes.pb:
					lstMv.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Value",arg));
					lstMv.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Value",arg));
						
					// Height
					lstMv.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2",arg));
						
					// PA
					lstMv.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue2_Value",arg));

					lstMv.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value",arg));

					// Second Values
					lstMv.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value",arg));
					break;  
				#endregion
				#region FF
				case ZalvarenSubDeviceId.BusTypes.ff:
					lstMv.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Value",arg));
					lstMv.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Value",arg));
						
					// Height
					lstMv.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value2",arg));
						
					// FF
					lstMv.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue2_Value",arg));

					lstMv.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value",arg));

					// Second Values
					lstMv.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value",arg));
					break; 
				#endregion
			}
			return lstMv;
		}    
       
		#endregion  

		#region #Diagnosis PAGE#

		/// <summary>
		/// Block order: the device state block, the bus-specific blocks, then four common blocks
		/// (additional values, level peak values, reliability peak values, temperature). Service
		/// users get a label and four service min/max items at the end of each of the three peak
		/// blocks.
		/// </summary>
		[DtmFunction("Diagnosewerte die im DTM-Diagnosefenster angezeigt werden"), UsedFunctions("HartVisible,CurrentOutput2Visible"), UsedVariables("")]
		public override MvItemInfoList DiagnosisWindowList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measTypeVal = tempDtmSubDeviceId.MeasType;

			// The HART device state block is added only when HartVisible holds; at present it
			// always does.
			bool oldHartStatus = HartVisible(arg);

			MvItemInfoList lstMv = new MvItemInfoList();
			lstMv.Blocks = new MvItemInfoListCollection();
			// This state block comes first for every bus and holds no items.
			MvItemInfo mviMeasGroup = new MvItemInfo("ZalvarenState", arg.Dictionary.Text("3606"));
			mviMeasGroup.ContentType = "Status";
			lstMv.Blocks.Add(mviMeasGroup);
			switch (busTypeVal)
			{
				#region HART
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					//Meas Group
					mviMeasGroup = new MvItemInfo("MeasValues", arg.Dictionary.Text("ann_sId_360"));//Messsicherheit
					lstMv.Blocks.Add(mviMeasGroup);
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Status1",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ProportionalValueAndLinValues_Status2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Status2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Status1",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ScaledValue_Status",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ReliabilityValue_Status",arg));				
				
					//Meas Group
					mviMeasGroup = new MvItemInfo("OutputMeasValues", arg.Dictionary.Text("ben_sId_120315_114545"));//Ausgabesignale
					lstMv.Blocks.Add(mviMeasGroup);
					// The HART output signals are the main current status, plus the second current
					// status when it is visible.
					mviMeasGroup.Items.Add(new MvItemInfo("MainCurrentValue_Status",arg));
					if( CurrentOutput2Visible(arg) ) mviMeasGroup.Items.Add(new MvItemInfo(
						"SecondCurrent_Value_Status",arg));

					if (oldHartStatus)
					{
						//Meas Group
						mviMeasGroup = new MvItemInfo("HartDeviceState", arg.Dictionary.Text("3623"));//HART-Gerätestatus
						// Eight state bits, 0 to 7, followed by a reset button.
						lstMv.Blocks.Add(mviMeasGroup);
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_0",arg.Dictionary.Text("3625")));//Gerätestörung
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_1",arg.Dictionary.Text("3626")));//Konfigurierte Variable außerhalb des Messbereichs
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_2",arg.Dictionary.Text("3627")));//Stromausgang 1 im Festwert
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_3",arg.Dictionary.Text("3628")));//Stromausgang 2 im Festwert
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_4",arg.Dictionary.Text("3629")));//Prozessnaher Abgleich aktiv
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_5",arg.Dictionary.Text("3630")));//Herstellerspezifischer Fehler
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_6",arg.Dictionary.Text("3631")));//Elektroniktemperatur außerhalb des Messbereichs
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_7",arg.Dictionary.Text("3632")));//Gerät ist im Werkseinstellungszustand
						// The reset button is an item of the HART state block, with an empty
						// second argument and the button control type.
						mviMeasGroup.Items.Add(new MvItemInfo("HartDeviceState_Reset", "", arg.Dictionary.Text("Ann_sId_120418_085939"), MvItemInfo.ContolTypeSelection.button));//Reset
					}
					break;  
				#endregion
				#region PA
				case ZalvarenSubDeviceId.BusTypes.pb:
					//Meas Group
					mviMeasGroup = new MvItemInfo("MeasValues", arg.Dictionary.Text("ann_sId_360"));//Messsicherheit
					lstMv.Blocks.Add(mviMeasGroup);
					
					mviMeasGroup.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Status",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Status",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Status2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue2_Status",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ReliabilityValue_Status",arg));
				
					//Ausgänge
					mviMeasGroup = new MvItemInfo("PaOut1", arg.Dictionary.Text("ben_sId_429"));//Ausgabesignale
					// The three output blocks carry only a name and a label;
					// DynVariablesListForPage adds these names for the diagnosis page.
					lstMv.Blocks.Add(mviMeasGroup);

					mviMeasGroup = new MvItemInfo("PaOut2", arg.Dictionary.Text("ben_sId_430"));//Ausgabesignale
					lstMv.Blocks.Add(mviMeasGroup);

					mviMeasGroup = new MvItemInfo("PaOut3", arg.Dictionary.Text("ben_sId_431"));//Ausgabesignale
					lstMv.Blocks.Add(mviMeasGroup);
					break;  
				#endregion
				#region FF
				case ZalvarenSubDeviceId.BusTypes.ff:
					//Meas Group
					mviMeasGroup = new MvItemInfo("MeasValues", arg.Dictionary.Text("ann_sId_360"));//Messsicherheit
					lstMv.Blocks.Add(mviMeasGroup);
					mviMeasGroup.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Status",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Status",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Status2",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue2_Status",arg));
					mviMeasGroup.Items.Add(new MvItemInfo("Level_ReliabilityValue_Status",arg));

					//Ausgänge
					mviMeasGroup = new MvItemInfo("FfOut1", arg.Dictionary.Text("ben_sId_429"));//Ausgabesignale
					lstMv.Blocks.Add(mviMeasGroup);
					
					mviMeasGroup = new MvItemInfo("FfOut2", arg.Dictionary.Text("ben_sId_430"));//Ausgabesignale
					lstMv.Blocks.Add(mviMeasGroup);
					
					mviMeasGroup = new MvItemInfo("FfOut3", arg.Dictionary.Text("ben_sId_431"));//Ausgabesignale
					lstMv.Blocks.Add(mviMeasGroup);

					break;
				#endregion
			}

			//Meas Group
			mviMeasGroup = new MvItemInfo("AdditionalMeasValues", arg.Dictionary.Text("ben_sId_120315_114753"));//Zusätzliche Messwerte
			// From here on the blocks are the same for every bus type.
			lstMv.Blocks.Add(mviMeasGroup);

			mviMeasGroup.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Status",arg));

			//Peak Values
			mviMeasGroup = new MvItemInfo("PeakValues",arg.Dictionary.Text("ben_sId_140210_092723"));//Spitzenwerte
			lstMv.Blocks.Add(mviMeasGroup);

			// The first entry repeats the live value, ahead of the user min/max values and their
			// times.
			mviMeasGroup.Items.Add(new MvItemInfo("Level_PhysicalDistanceAndHeightValues_Value1",
				arg.Dictionary.Text("ann_sId_293")));//Füllhöhe
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelDistance_MinValue",
				arg.Dictionary.Text("ben_sId_120423_091530")));//Min. Wert
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelDistance_MinValueTime",
				arg.Dictionary.Text("ann_sId_282")));//...aufgetreten am/um
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelDistance_MaxValue",
				arg.Dictionary.Text("ben_sId_120423_091348")));//Max. Wert
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelDistance_MaxValueTime",
				arg.Dictionary.Text("ann_sId_281")));//...aufgetreten am/um
			// The button name matches the Vvo3Struct member that ResetInformationXml uses for id
			// 4001.
			mviMeasGroup.Items.Add(new MvItemInfo("ResetUserMinMaxLevelDistance", "", 
				arg.Dictionary.Text("ben_sId_120417_083742"), 
				MvItemInfo.ContolTypeSelection.button));//Zurücksetzen

			// Service users see the device-side min/max values below the user ones in each peak
			// value block.
			if (arg.Context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools)
			{			
				mviMeasGroup.Items.Add(new MvItemInfo("Label", 
					arg.Dictionary.Text("ben_sId_120417_083503"), 
					MvItemInfo.ContolTypeSelection.label));//Servicewerte
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelDistance_MinValue", 
					arg.Dictionary.Text("ben_sId_120423_091530")));//Min. Wert
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelDistance_MinValueTime", 
					arg.Dictionary.Text("ann_sId_282")));//...aufgetreten am/um
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelDistance_MaxValue", 
					arg.Dictionary.Text("ben_sId_120423_091348")));//Max. Wert
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelDistance_MaxValueTime", 
					arg.Dictionary.Text("ann_sId_281")));//...aufgetreten am/um            
			}

			//Peak Values
			mviMeasGroup = new MvItemInfo("PeakValuesRelLevel",arg.Dictionary.Text("ben_sId_140210_092645"));//Spitzenwerte
			lstMv.Blocks.Add(mviMeasGroup);

			mviMeasGroup.Items.Add(new MvItemInfo("Level_ReliabilityValue_Value",
				arg.Dictionary.Text("ben_sId_140210_092802")));//Messsicherheit
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelReliability_MinValue",
				arg.Dictionary.Text("ben_sId_120417_081132")));//Min. Wert
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelReliability_MinValueTime",
				arg.Dictionary.Text("ben_sId_120417_081149")));//...aufgetreten am/um
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelReliability_MaxValue", 
				arg.Dictionary.Text("ben_sId_120417_081205")));//Max. Wert
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxLevelReliability_MaxValueTime", 
				arg.Dictionary.Text("ben_sId_120417_081229")));//...aufgetreten am/um
			mviMeasGroup.Items.Add(new MvItemInfo("ResetUserMinMaxLevelReliability", "", 
				arg.Dictionary.Text("ben_sId_120417_083742"), 
				MvItemInfo.ContolTypeSelection.button));//Zurücksetzen

			if (arg.Context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools)
			{
				mviMeasGroup.Items.Add(new MvItemInfo("Label", arg.Dictionary.Text("ben_sId_120417_083503"), 
					MvItemInfo.ContolTypeSelection.label));//Servicewerte
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelReliability_MinValue", 
					arg.Dictionary.Text("ben_sId_120417_081132")));//Min. Wert
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelReliability_MinValueTime", 
					arg.Dictionary.Text("ben_sId_120417_081149")));//...aufgetreten am/um
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelReliability_MaxValue", 
					arg.Dictionary.Text("ben_sId_120417_081205")));//Max. Wert
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxLevelReliability_MaxValueTime", 
					arg.Dictionary.Text("ben_sId_120417_081229")));//...aufgetreten am/um    
			}

			//--- Temperatur
			mviMeasGroup = new MvItemInfo("Temperature", 
				arg.Dictionary.Text("ann_sId_372"));//Temperaturwerte
			lstMv.Blocks.Add(mviMeasGroup);

			mviMeasGroup.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", 
				arg.Dictionary.Text("ben_sId_120503_161636")));//Messstellentemperatur
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MinValue", 
				arg.Dictionary.Text("ben_sId_120423_092009")));//Min. Wert
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MinValueTime", 
				arg.Dictionary.Text("ben_sId_260")));//...aufgetreten am/um
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MaxValue", 
				arg.Dictionary.Text("ben_sId_120423_092027")));//Max. Wert
			mviMeasGroup.Items.Add(new MvItemInfo("UserMinMaxElectronicTemperature_MaxValueTime", 
				arg.Dictionary.Text("ben_sId_259")));//...aufgetreten am/um
			mviMeasGroup.Items.Add(new MvItemInfo("ResetUserMinMaxElectronicTemperature", "", 
				arg.Dictionary.Text("ben_sId_120417_083742"), 
				MvItemInfo.ContolTypeSelection.button));//Zurücksetzen

			if (arg.Context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools)
			{
				mviMeasGroup.Items.Add(new MvItemInfo("Label", 
					arg.Dictionary.Text("ben_sId_120417_083503"), 
					MvItemInfo.ContolTypeSelection.label));//Servicewerte
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MinValue", 
					arg.Dictionary.Text("ben_sId_120423_092009")));//Min. Wert
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MinValueTime", 
					arg.Dictionary.Text("ben_sId_260")));//...aufgetreten am/um
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MaxValue", 
					arg.Dictionary.Text("ben_sId_120423_092027")));//Max. Wert
				mviMeasGroup.Items.Add(new MvItemInfo("ServiceMinMaxElectronicTemperature_MaxValueTime", 
					arg.Dictionary.Text("ben_sId_259")));//...aufgetreten am/um     
			}

			return lstMv;
		}

		/// <summary>
		/// Always true, so DiagnosisWindowList always adds the HART state block for the HART buses.
		/// </summary>
		[DtmFunction("Gerät ohne HART"), UsedFunctions(""), UsedVariables("")]
		public bool HartVisible(DtmMethodArgument arg)
		{
			return true;
		}
		#endregion

		#region -Trend-Kurve-

		/// <summary>
		/// Example: trigger 5 or 19 returns HART code 39 translated into the selected unit table,
		/// and trigger 2, 3 or 9 returns HART 57 translated. Triggers 0, 1, 4, 6, 7, 8 and 10
		/// return the stored unit variable's value unchanged.
		/// </summary>
		[DtmFunction("Unit Code für Trend-Trigger"), UsedFunctions("UnitList.GetUnitCodeFromHart"), UsedVariables("TrendBaseRecordSettings_TriggeredValue,DeviceUnits_PhysicalValueUnit,Level_Scaling_ScalingUnit,PA_FB1_OutScale_UnitCode,PA_FB2_OutScale_UnitCode,PA_FB3_OutScale_UnitCode,DeviceUnits_TemperatureUnit")]
		public override int TrendTriggerUnitCode(DtmMethodArgument arg)
		{
			// 0 is returned for any trigger number outside 0 to 10 and 19.
			int unit = 0;

			// Sensortyp ermitteln
			ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;

			// Einheit für das angewählte Aufzeichnungskanal ermitteln
			InstanceVariable variable;
			// The trigger numbers here must match those offered by TrendTriggeredValueList,
			// otherwise the trigger unit is left at 0.
			switch (arg.Variables.GetVariable("TrendBaseRecordSettings_TriggeredValue").ValueInt)
			{
				// Füllhöhe / Distanz
				case 0: case 1:
					variable = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit");
					// A missing variable leaves the unit at 0 instead of throwing.
					if (variable != null) unit = variable.ValueInt;
					break;
				// % / Linearisierter Wert
				case 2: case 3:
					// Triggers 2 and 3 always use percent, translated from HART 57 into the table
					// for this device type.
					unit = UnitList.GetUnitCodeFromHart(57,arg.Context.TypeData.UnitTableSelection);
					break;
				// Skalierter Wert
				case 4:
					variable = arg.Variables.GetVariable("Level_Scaling_ScalingUnit");
					if (variable != null) unit = variable.ValueInt;
					break;
				// mA Signal 1 / Signal 2
				case 5: case 19:
					// Triggers 5 and 19, the two current outputs, both use HART code 39,
					// translated.
					unit = UnitList.GetUnitCodeFromHart(39,arg.Context.TypeData.UnitTableSelection);
					break;
				// PA-Wert1
				case 6:
					// Triggers 6 to 8 are offered only for Profibus and FF. Every non-Profibus bus
					// reads the FF block unit.
					if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb)
						variable = arg.Variables.GetVariable("PA_FB1_OutScale_UnitCode");
					else
						variable = arg.Variables.GetVariable("FF_FB1_OutScale_UnitCode");
					if (variable != null) unit = variable.ValueInt;
					break;
				// PA-Wert2
				case 7:
					if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb)
						variable = arg.Variables.GetVariable("PA_FB2_OutScale_UnitCode");
					else
						variable = arg.Variables.GetVariable("FF_FB2_OutScale_UnitCode");
					if (variable != null) unit = variable.ValueInt;
					break;
				// PA-Wert3
				case 8:
					if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb)
						variable = arg.Variables.GetVariable("PA_FB3_OutScale_UnitCode");
					else
						variable = arg.Variables.GetVariable("FF_FB3_OutScale_UnitCode");
					if (variable != null) unit = variable.ValueInt;
					break;
				// Signalgüte
				case 9:
					unit = UnitList.GetUnitCodeFromHart(57,arg.Context.TypeData.UnitTableSelection); // %
					break;
                // Elektroniktemperatur
                case 10:
                    // The temperature unit is the stored value and is not translated.
                    variable = arg.Variables.GetVariable("DeviceUnits_TemperatureUnit");
                    if (variable != null) unit = variable.ValueInt;
                    break;

			}
			return unit;
		}

		/// <summary>
		/// Example: on a HART device, selection 5 (bits 4 and 1) gives the label for 4 and then the
		/// label for 1, because labels follow the list order, where 4 comes before 1, not the bit
		/// order.
		/// </summary>
		[DtmFunction("Liste der Namen der ausgewählten Messwerte"), UsedFunctions("TrendRecordedValuesList"), UsedVariables("")]
		public override string GetTrendRecordedValuesNames(int selection, bool linebreaks, DtmMethodArgument arg)
		{
			// The list is rebuilt for the same argument, so the names depend on the bus type and
			// the second-output state at call time; bits the list does not offer are ignored.
			SelectionList tmpList = this.TrendRecordedValuesList(arg);
			string names = "";
			for (int i = 0; i < tmpList.Items.Count; i++)
				if ((tmpList.Items[i].NumValue & selection) != 0)
				{
					// The separator goes before every label except the first, so the result never
					// starts or ends with a comma. Line breaks are added after the comma only on
					// request.
					if (names != "")
					{
						names += ", ";
						if (linebreaks) names += "\n";
					}
					// Label is the text already looked up by TrendRecordedValuesList.
					names += tmpList.Items[i].Label;
				}
			return names;
		}

		[DtmFunction("Unit Code für Trend-Trigger"), UsedFunctions("UnitList.GetUnitCodeFromHart,GetParNameEchoStorageTriggeredValue"), UsedVariables("DeviceUnits_PhysicalValueUnit")]
		public override int TrendTriggerUnitCodeForEchoStorage(DtmMethodArgument arg)
		{
			int unit = 0;
			// The echo storage trigger numbering differs from the trend trigger numbering. Only 0
			// and 1 get a unit; any other trigger leaves it at 0.
			switch (arg.Variables.GetVariable(this.GetParNameEchoStorageTriggeredValue()).ValueInt)
			{
				// Füllhöhe 
				case 0:
					InstanceVariable variable = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit");
					if (variable != null) unit = variable.ValueInt;
					break;
				// % 
				case 1:
					unit = UnitList.GetUnitCodeFromHart(57,arg.Context.TypeData.UnitTableSelection);
					break;
			}
			return unit;
		}

		/// <summary>
		/// Writes the unit without setting a status or marking the variable changed.
		/// </summary>
		[DtmFunction(""), UsedFunctions("TrendTriggerUnitCodeForEchoStorage"), UsedVariables("EchoStorage_TriggerUnit")]
		public override void SetEchoStorageTriggerUnitCode(DtmMethodArgument arg)
		{
			// The unit is recomputed from the current trigger selection on every call.
			arg.Variables.GetVariable("EchoStorage_TriggerUnit").ValueInt = this.TrendTriggerUnitCodeForEchoStorage(arg);
		}

		/// <summary>
		/// Same as the echo storage setter, but for the trend trigger unit.
		/// </summary>
		[DtmFunction(""), UsedFunctions("TrendTriggerUnitCode"), UsedVariables("TrendTriggerUnit")]
		public override void SetTrendTriggerUnitCode(DtmMethodArgument arg)
		{
			arg.Variables.GetVariable("TrendTriggerUnit").ValueInt = this.TrendTriggerUnitCode(arg);
		}

		/// <summary>
		/// Integer values 0 to 2 for the three trigger events.
		/// </summary>
		[DtmFunction("Einstellung Echokurvenspeicher: Wird für die Anzeige in der Ereignisliste benötigt "), UsedFunctions(""), UsedVariables("")]
		[DDExportableList()]
		public SelectionList TrendTriggeredEventList(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("ann_sId_467")));//Überschreiten Schwellwert
			list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("ann_sId_468")));//Unterschreiten Schwellwert
			list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("Ben_sId_141107_131858")));//Anhebung um Differenzwert
			return list;
		}

        /// <summary>
        /// Echo storage sample times in seconds, eight steps from 10 s to 12 h, with the values
        /// given as text.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList TrendSampleTimeListForEchoStorage()
        {
            SelectionList list = new SelectionList();
            list.Size = "2";
            list.Items.Add(new SelctionListItem("10", "10 s"));
            list.Items.Add(new SelctionListItem("30", "30 s"));
            list.Items.Add(new SelctionListItem("60", "1 min"));
            list.Items.Add(new SelctionListItem("180", "3 min"));
            list.Items.Add(new SelctionListItem("600", "10 min"));
            list.Items.Add(new SelctionListItem("3600", "1 h"));
            list.Items.Add(new SelctionListItem("21600", "6 h"));
            list.Items.Add(new SelctionListItem("43200", "12 h"));
            return list;
        }

        /// <summary>
        /// Trend sample times in milliseconds, ten steps; 1000 is one second and 43200000 is twelve
        /// hours.
        /// </summary>
        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList TrendSampleTimeList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Size = "3";
            list.Items.Add(new SelctionListItem("1000", "1 s"));
            list.Items.Add(new SelctionListItem("10000", "10 s"));
            list.Items.Add(new SelctionListItem("30000", "30 s"));
            list.Items.Add(new SelctionListItem("60000", "1 min"));
            list.Items.Add(new SelctionListItem("180000", "3 min"));
            list.Items.Add(new SelctionListItem("600000", "10 min"));
            list.Items.Add(new SelctionListItem("900000", "15 min"));
            list.Items.Add(new SelctionListItem("3600000", "1 h"));
            list.Items.Add(new SelctionListItem("21600000", "6 h"));
            list.Items.Add(new SelctionListItem("43200000", "12 h")); 
            return list;
        }

        /// <summary>
        /// 0x0FFFFFFF sets bits 0 to 27, which cover every bit TrendRecordedValuesList offers, the
        /// highest being 524288.
        /// </summary>
        [DtmFunction(""), UsedFunctions("checkIfTriggerValueInRecordedValues,ZalvarenSubDeviceId.IsHartDevice"), UsedVariables("TrendBaseRecordSettings_RecordedValues")]
        [DDExportableList()]
        public override SelectionList TrendTriggeredValueList(DtmMethodArgument arg)
        {
            // For the maximal export list all trigger candidates must appear, so every
            // recorded-value bit is treated as selected.
            int selectedValues = 0x0FFFFFFF;
            if (!arg.GenerateMaxEnumList) selectedValues = arg.Variables.GetVariable("TrendBaseRecordSettings_RecordedValues").ValueInt;
            ZalvarenSubDeviceId tempDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes busTypeVal = tempDtmSubDeviceId.BusType;
            // Example: a HART device recording everything can get triggers 0 to 5, 9, 10 and 19,
            // and a Profibus device gets 0 to 3 and 6 to 10.
            SelectionList list = new SelectionList();

            // A value can be chosen as trigger only if it is also being recorded. Trigger numbers
            // are not bit masks; checkIfTriggerValueInRecordedValues maps them to the
            // recorded-value bits.
            if (checkIfTriggerValueInRecordedValues(0, selectedValues)) list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("8")));//Füllhöhe
            if (checkIfTriggerValueInRecordedValues(1, selectedValues)) list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("2003")));//Max. Wert
            if (checkIfTriggerValueInRecordedValues(2, selectedValues)) list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("3113")));//Compensation
            if (checkIfTriggerValueInRecordedValues(3, selectedValues)) list.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("11")));
           
            // Triggers 4 and 5 depend on IsHartDevice, and triggers 6 to 8 on the Profibus/FF bus
            // type.
            if (tempDtmSubDeviceId.IsHartDevice())
            {
                if (checkIfTriggerValueInRecordedValues(4, selectedValues)) list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("10")));//Skaliert
                if (checkIfTriggerValueInRecordedValues(5, selectedValues)) list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("3502")));//Ausgangsstrom 1          
            }
            if (busTypeVal == ZalvarenSubDeviceId.BusTypes.pb || busTypeVal == ZalvarenSubDeviceId.BusTypes.ff)
            {
                if (checkIfTriggerValueInRecordedValues(6, selectedValues)) list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("ben_sId_429")));//PA-Wert1
                if (checkIfTriggerValueInRecordedValues(7, selectedValues)) list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("ben_sId_430")));//PA-Wert2
                if (checkIfTriggerValueInRecordedValues(8, selectedValues)) list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("ben_sId_431")));//PA-Wert3
            }
            // Triggers 9 and 10 are offered on every bus whenever their values are recorded.
            if (checkIfTriggerValueInRecordedValues(9, selectedValues)) list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("4654")));//Messsicherheit
            if (checkIfTriggerValueInRecordedValues(10, selectedValues)) list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("ann_sId_205")));//Elektroniktemperatur
            // Trigger 19 is the second current output. It is offered on HART devices only, in line
            // with the recorded-values list.
            if (tempDtmSubDeviceId.IsHartDevice() && checkIfTriggerValueInRecordedValues(19, selectedValues)) list.Items.Add(new SelctionListItem(
				"19", arg.Dictionary.Text("ben_sId_111021_162327")));//Ausgangsstrom 2
			return list;
        }

        [DtmFunction(""), UsedFunctions(""), UsedVariables("")]
        [DDExportableList()]
        [Obsolete("Werden zukünftig in der Suite gebaut")]
        public override SelectionList TrendTriggeredValueListForEchoStorage(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("8")));//Füllhöhe
            list.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("3113")));//Compensation
            list.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("ann_sId_265")));//Reflexionsvermögen
            return list;
        }
        #endregion

        /// <summary>
        /// Only the DateTime construction is inside the try; the three Int32.Parse calls run before
        /// it and are not caught there. A valid date is stored as the double from
        /// OsSpecificMethods.ToOADate.
        /// </summary>
        [DtmFunction("Berechnung des Kalibrierdatums aus Einzelwerten"), UsedFunctions(""), UsedVariables("CalibrationDate_CalibrationDateYear,CalibrationDate_CalibrationDateMonth,CalibrationDate_CalibrationDateDay,CalibrationDate")]
        public override void PostReadCalibrationDate(DtmMethodArgument arg)
        {
            int year = Int32.Parse(arg.Variables.GetVariable("CalibrationDate_CalibrationYear").ValueStr);
            int month = Int32.Parse(arg.Variables.GetVariable("CalibrationDate_CalibrationMonth").ValueStr);
            int day = Int32.Parse(arg.Variables.GetVariable("CalibrationDate_CalibrationDay").ValueStr);
            try
            {
                // An invalid date, such as month 13, stores 0 instead of throwing. The value is
                // then marked as read online.
                System.DateTime dt = new System.DateTime(year,month,day);
                arg.Variables.GetVariable("CalibrationDate").ValueDbl = OsSpecificMethods.ToOADate(dt);
            }
            catch
            {
                arg.Variables.GetVariable("CalibrationDate").ValueDbl = 0;
            }
            arg.Variables.GetVariable("CalibrationDate").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
        }

        /// <summary>
        /// Example: when CheckSilVersion holds and the device reports SIL value 1 while ApprovalSil
        /// is 0, the download condition is false.
        /// </summary>
        [DtmFunction("Prüft ob Bedingung für Download erfüllt ist: SIL DTM == SIL Device"), UsedFunctions("CheckSilVersion"), UsedVariables("ApprovalSil")]
        public override bool CheckSilDownload(DtmMethodArgument arg)
        {
            // Stays true unless the SIL version check holds and the two values differ.
            bool condition = true;
            // The comparison applies only when the SIL version check holds; otherwise the download
            // is always allowed.
            if (this.CheckSilVersion(arg))
                if (arg.Context.OnlineInfo.SilDevice != arg.Variables.GetVariable("ApprovalSil").ValueInt)
                    condition = false;
            return condition;
        }

        /// <summary>
        /// The four inputs are read before their modified marks are reset, so the XML carries the
        /// edited values while the variables no longer count as changed. FalseSignal is always set
        /// to true.
        /// </summary>
        [DtmFunction("xml-String für die Action-Function: FalseSignalActionFmcwP3 aufbauen"), UsedFunctions(""), UsedVariables("FalseSignalFunctionSel,FalseSignalManualEntriesAction_Beginning,FalseSignalManualEntriesAction_Ending,FalseSignalManualAction_Distance,DeviceUnits_PhysicalValueUnit")]
        public string FalseSignalActionFmcwP3(InstanceVariables devData)
        {
            // A new request object on each call; only the false-signal fields and the unit are set
            // here.
            RequestEchoCurvesP3 echoCurveInfo = new RequestEchoCurvesP3();
            // The action parameters are taken at their current values and serialized together with
            // the distance unit.
            echoCurveInfo.FalseSignal = true;
            echoCurveInfo.FalseSignalAction = devData.GetVariable("FalseSignalFunctionSel").ValueInt;
            echoCurveInfo.FalseSignalFunctionRangeFrom = devData.GetVariable("FalseSignalManualEntriesAction_Beginning").ValueDbl;
            echoCurveInfo.FalseSignalFunctionRangeTo = devData.GetVariable("FalseSignalManualEntriesAction_Ending").ValueDbl;
            echoCurveInfo.FalseSignalFunctionDistance = devData.GetVariable("FalseSignalManualAction_Distance").ValueDbl;
            echoCurveInfo.UnitCode = devData.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
            // FalseSignalEditParameters
            devData.GetVariable("FalseSignalFunctionSel").ResetModified();
            devData.GetVariable("FalseSignalManualEntriesAction_Beginning").ResetModified();
            devData.GetVariable("FalseSignalManualEntriesAction_Ending").ResetModified();
            devData.GetVariable("FalseSignalManualAction_Distance").ResetModified();

            // The serialized request is the only result; the variables themselves are not
            // otherwise changed beyond their modified marks.
            return echoCurveInfo.SerializeXml();
        }

        /// <summary>
        /// The values match the items of ApplicationTypeSolids.
        /// </summary>
        public enum AppTypesSolids : int
        {
            /// <summary>
            /// Each member's value equals the item value that ApplicationTypeSolids offers for that
            /// choice, so the enum can be cast to and from the stored integer.
            /// </summary>
            Silo = 0,
            BunkerBig = 1,
            BunkerFastFilling = 2,
            ProfileRegistrationHeap = 3,
            BreakerMill = 4,
            DemonstrationTest = 5,
        }
    }
}
#endregion
