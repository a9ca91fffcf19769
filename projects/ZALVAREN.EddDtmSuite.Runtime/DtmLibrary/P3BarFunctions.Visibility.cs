/*
 * Decides, from live device variables, which configuration and diagnosis page elements and list
 * items are shown or enabled for this device family. It also maps PA function block outputs to
 * simulation limit indexes, live values, units and simulation status. Most predicates read the
 * integer "ApplicationConfigPressure_ActiveApplication", cast it to Application and combine it
 * with inherited helpers such as IsDistanceUnit, IsElDif, IsDif and IsHart. Several predicates
 * build on each other: PhysicalValueMwVisible negates HeightValueVisible, the slave predicates
 * call CurrentOutput2Visible, and PressureOffsetCalculationEnabled reuses
 * PressureOffsetCalculationVisible. The PA helpers key their choice off the string value of a
 * "PA_FB{n}_Channel_Channel" variable, and each helper has its own fallback for unknown channels.
 * Every method reads state through its argument and keeps no fields, so the calls can be made in
 * any order.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class P3BarFunctions : P3Functions
    {


        #region Konfig > Trennschicht System --> Bar Specific routines

        /// <summary>
        /// Returns true only when IsHart holds and the additional-electronics type variable equals
        /// exactly 3. Any other value, or a non-HART device, hides the page. The slave predicates
        /// below use this result as one of their conditions.
        /// </summary>
        [UsedFunctions("IsHart")]
        [UsedVariables("DeviceConfig_AdditionalElectronicsType")]
        [DtmFunction("Seite Stromausgang2 nur sichtbar mit Zusatzelektronik")]
        public override bool CurrentOutput2Visible(DtmMethodArgument arg)
        {
            // Starts hidden. The electronics-type variable is only read inside the IsHart branch,
            // so non-HART devices never consult it.
            bool visible = false;
            if (IsHart(arg))
            {
                if (arg.Variables.GetVariable("DeviceConfig_AdditionalElectronicsType").ValueInt == 3)
                    visible = true;
            }
            return visible;
        }

        /// <summary>
        /// Shows the min/max current fields only when the device is not in HART multidrop, the PV
        /// code is 1 or 2, and the range is exactly 0 to 100. Example: PV code 2 with min 0.0 and
        /// max 100.0 gives true. PV code 3, or a max of 99.5, gives false.
        /// </summary>
        [UsedFunctions("CheckHartMultidropP3")]
        [UsedVariables("HartDynamicVariableChannel_DeviceVariableCodeForPV," +
        "AnalogChannel1_AdjustmentConfig_MinRange,AnalogChannel1_AdjustmentConfig_MaxRange")]
        [DtmFunction("Schnellinbetriebnahme Seite Abgleich: Min.-/Max. Strom bei 0/100% anzeigen")]
        public override bool CurrentMinMaxAdjVisible(DtmMethodArgument arg)
        {
            bool b = false;

            // The multidrop check comes first, so in multidrop mode none of the other variables
            // are read.
            if (!CheckHartMultidropP3(arg))
            {
                // Nur wenn PV-Parameter auf Nr. 1 oder 2 steht und 0/100% eingestellt sind
                if ((arg.Variables.GetVariable("HartDynamicVariableChannel_DeviceVariableCodeForPV").ValueInt == 1) ||
                (arg.Variables.GetVariable("HartDynamicVariableChannel_DeviceVariableCodeForPV").ValueInt == 2))
                {
                    // These are exact double comparisons, so a stored maximum of 100.0000001
                    // counts as not 100%.
                    if ((arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").ValueDbl == 0.0) &&
                    (arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").ValueDbl == 100.0))
                        b = true;
                }
            }
            return b;
        }

        /// <summary>
        /// Always reports the configuration page as present, whatever the context. The context
        /// argument is not read.
        /// </summary>
        [DtmFunction("Konfigurationsseite existiert für diesen Device-Type")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override bool ConfigPageVisible(ZALVAREN.EddDtmSuite.Runtime.DtmContext context)
        {
            return true;
        }


        /// <summary>
        /// Shows the density setting only for Level with a distance unit (IsDistanceUnit). Every
        /// other application returns false, including Interface, which has its own predicate below.
        /// </summary>
        [DtmFunction("Seite Messgröße des Systems: Einstellung Dichte sichtbar bei Anwendung Füllstand")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("IsDistanceUnit")]
        public bool DensityConfigValueVisible(DtmMethodArgument arg)
        {
            bool bRetValue = false;
            // Casting an integer that matches no Application member does not throw in C#. Such a
            // value falls through to the default branch and yields false.
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.Level:
                    if (IsDistanceUnit(arg)) bRetValue = true;
                    break;
                default:
                    // False als Default-Wert zurückliefern
                    break;
            }
            return bRetValue;
        }

        /// <summary>
        /// Returns true only for the Interface application. Density 1 and 2 have no other
        /// condition.
        /// </summary>
        [UsedFunctions("")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [DtmFunction("Seite Messgröße des Systems: Einstellung Dichte 1 u. Dichte 2 bei Trennschicht sichtbar")]
        public bool DensityInterfaceConfigValueVisible(DtmMethodArgument arg)
        {
            bool bRetValue = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.Interface:
                    bRetValue = true;
                    break;
                default:
                    // False als Default-Wert zurückliefern
                    break;
            }
            return bRetValue;
        }

        /// <summary>
        /// Interface and DensityCompHeight always show the density unit. Level shows it only with a
        /// distance unit. The four listed pressure, flow and density applications hide it
        /// explicitly. There is no default branch, so unlisted values also keep the initial false.
        /// </summary>
        [DtmFunction("Seite Messgröße des Systems: Einheit Dichte sichtbar")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("IsDistanceUnit")]
        public bool DensityUnitVisible(DtmMethodArgument arg)
        {
            bool bRetValue = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.DiffPressure:
                case Application.Pressure:
                case Application.Flow:
                case Application.Density:
                    bRetValue = false;
                    break;
                case Application.Level:
                    if (IsDistanceUnit(arg)) bRetValue = true;
                    break;
                case Application.Interface:
                case Application.DensityCompHeight:
                    bRetValue = true;
                    break;
            }
            return bRetValue;
        }

        /// <summary>
        /// Returns true for Density and DensityCompHeight. It compares the raw integer against the
        /// cast enum values instead of casting the variable.
        /// </summary>
        [DtmFunction("Seite Abgleich: Abstand der beiden Sensoren sichtbar ? ")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("")]
        public bool DensityDistanceBetweenSensorsVisible(DtmMethodArgument arg)

        {
            bool bRetValue = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            if (appType == (int)Application.Density ||
            appType == (int)Application.DensityCompHeight)
                bRetValue = true;

            return bRetValue;
        }

        /// <summary>
        /// Returns true only for Interface. Its set of applications does not overlap with
        /// DensityDistanceBetweenSensorsVisible, so at most one of the two distance fields is shown
        /// for any application value.
        /// </summary>
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("")]
        [DtmFunction("Seite Abgleich: Abstand der beiden Sensoren sichtbar ?")]
        public bool InterfaceDistanceBetweenSensorsVisible(DtmMethodArgument arg)
        {
            bool bRetValue = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            if (appType == (int)Application.Interface)
                bRetValue = true;

            return bRetValue;
        }

        /// <summary>
        /// Linearisation is offered for Level, Flow and DensityCompHeight. Pressure, DiffPressure,
        /// Density, Interface and any unlisted value return false.
        /// </summary>
        [DtmFunction("Seite Linearisierung: Bei Prozessdruck, Differenzdruck und Dichte nicht sichtbar")]
        [UsedFunctions("")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        public bool LinearisationVisible(DtmMethodArgument arg)
        {
            bool bRetValue = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.Pressure:
                case Application.DiffPressure:
                case Application.Density:
                case Application.Interface:
                    bRetValue = false;
                    break;
                case Application.Level:
                case Application.Flow:
                case Application.DensityCompHeight:
                    bRetValue = true;
                    break;
                default:
                    break;
            }
            return bRetValue;
        }

        #endregion
        #region Diagnose > Messwert System --> Bar Specific routines



        /// <summary>
        /// Starts visible and applies two independent checks, either of which hides the offset
        /// calculation. The checks are measuring principle SPT8 and application DensityCompHeight.
        /// Both are always evaluated, and their order does not change the result.
        /// PressureOffsetCalculationEnabled depends on this method.
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("SensorSystemInfoMaster_MeasuringPrinciple,ApplicationConfigPressure_ActiveApplication")]
        public bool PressureOffsetCalculationVisible(DtmMethodArgument arg)
        {
            bool visible = true;

            if (arg.Variables.GetVariable("SensorSystemInfoMaster_MeasuringPrinciple").ValueInt == (int)MeasuringPrinciple.SPT8)
                visible = false;

            if (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == (int)Application.DensityCompHeight)
                visible = false;

            return visible;
        }

        /// <summary>
        /// Shows the user-defined pressure unit field when the stored physical value unit equals
        /// the code UnitList derives from HART unit 243 for this context. The stored variable is
        /// therefore compared in that translated form, not as the raw HART number.
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("DeviceUnits_PhysicalValueUnit")]
        public bool UserDefinedUnitPressureVisible(DtmMethodArgument arg)
        {
            bool visible = false;

            if (arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt
            == UnitList.GetUnitCodeFromHart(243, arg.Context))
                visible = true;

            return visible;
        }

        /// <summary>
        /// Same pattern as the pressure variant. It compares the flow unit against the code derived
        /// from HART unit 244 for this context.
        /// </summary>
        [UsedFunctions("")]
        [UsedVariables("DeviceUnits_FlowUnit")]
        [DtmFunction("")]
        public bool UserDefinedUnitFlowVisible(DtmMethodArgument arg)
        {
            bool visible = false;

            if (arg.Variables.GetVariable("DeviceUnits_FlowUnit").ValueInt
            == UnitList.GetUnitCodeFromHart(244, arg.Context))
                visible = true;

            return visible;
        }

        /// <summary>
        /// The physical value is always visible. No variable is read.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public bool PhysicalValueVisible(DtmMethodArgument arg)
        {
            return true;
        }

        /// <summary>
        /// For Pressure the item is always visible. For Flow it is visible only when neither
        /// IsElDif nor IsDif holds. Every other application hides it.
        /// </summary>
        [DtmFunction("Physikalischer Wert 'ProzessDruck' sichtbar in Auswahllisten")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("IsElDif,IsDif")]
        public bool ListItemPhysicalValueProcessPressureVisible(DtmMethodArgument arg)
        {
            bool visible = false;
            // Both helpers are evaluated up front for every application, even though only the Flow
            // case uses their results.
            bool isElDif = IsElDif(arg);
            bool isDif = IsDif(arg);
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.Flow:
                    if (isElDif || isDif)
                        visible = false;
                    else
                        visible = true;
                    break;
                case Application.Pressure:
                    visible = true;
                    break;
                default:
                    break;
            }
            return visible;
        }

        /// <summary>
        /// Shows the interface list item only when the active application is Interface.
        /// </summary>
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [DtmFunction("Physikalischer Wert 'Trennschicht' sichtbar in Auswahllisten")]
        [UsedFunctions("")]
        public bool ListItemPhysicalValueInterfaceVisible(DtmMethodArgument arg)
        {
            Application appType = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
            return appType == Application.Interface;
        }

        /// <summary>
        /// DiffPressure always shows this item. Flow shows it when IsElDif or IsDif holds. Level
        /// shows it when either holds and the unit is not a distance unit. Example: Level with
        /// IsDif true and a distance unit returns false, and the height item is shown instead.
        /// </summary>
        [DtmFunction("Physikalischer Wert 'DifferenzDruck' sichtbar in Auswahllisten")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("IsElDif,IsDif,IsDistanceUnit")]
        public bool ListItemPhysicalValueDiffPressureVisible(DtmMethodArgument arg)
        {
            bool elDif = IsElDif(arg);
            bool dif = IsDif(arg);
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.DiffPressure:
                    return true;
                case Application.Flow:
                    if (elDif || dif)
                        return true;
                    break;
                case Application.Level:
                    // For Level this branch, the Pressure item and the Height item split the
                    // cases. A distance unit selects Height. Otherwise a differential setup
                    // selects DiffPressure, and a non-differential one selects Pressure. Exactly
                    // one of the three is shown.
                    if (elDif || dif)
                    {
                        if (IsDistanceUnit(arg))
                            return false;
                        else
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Shows the density list item only for the Density application.
        /// </summary>
        [DtmFunction("Physikalischer Wert 'Dichte' sichtbar in Auswahllisten")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("")]
        public bool ListItemPhysicalValueDensityVisible(DtmMethodArgument arg)
        {
            Application appType = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
            return appType == Application.Density;
        }

        /// <summary>
        /// Despite the generic name, this returns true only for DensityCompHeight, not for Density.
        /// </summary>
        [UsedFunctions("")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [DtmFunction("'Dichte' sichtbar in Auswahllisten")]
        public bool IsDensityVisible(DtmMethodArgument arg)
        {
            Application appType = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
            return appType == Application.DensityCompHeight;
        }

        /// <summary>
        /// Visible only for Level when neither IsElDif nor IsDif holds and the unit is not a
        /// distance unit. Every other application returns false.
        /// </summary>
        [DtmFunction("Physikalischer Wert 'Druck' sichtbar in Auswahllisten")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("IsElDif,IsDif,IsDistanceUnit")]
        public bool ListItemPhysicalValuePressureVisible(DtmMethodArgument arg)
        {
            bool elDif = IsElDif(arg);
            bool dif = IsDif(arg);
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.Level:
                    // IsDistanceUnit is only called on this path. A differential Level setup
                    // returns false without consulting the unit.
                    if (!elDif && !dif)
                    {
                        if (IsDistanceUnit(arg))
                            return false;
                        else
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Same condition as HeightValueVisible and DensityConfigValueVisible: Level plus a
        /// distance unit. With &amp;&amp;, IsDistanceUnit is skipped for other applications.
        /// </summary>
        [DtmFunction("Physikalischer Wert 'Füllhöhe' sichtbar in Auswahllisten")]
        [UsedFunctions("IsDistanceUnit")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        public bool ListItemPhysicalValueHeightVisible(DtmMethodArgument arg)
        {
            Application appType = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
            return appType == Application.Level && IsDistanceUnit(arg);
        }

        /// <summary>
        /// Shows this height item only for DensityCompHeight.
        /// </summary>
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("")]
        [DtmFunction("Physikalischer Wert 'Füllhöhe' sichtbar in Auswahllisten")]
        public bool ListItemPhysicalValueDensityCompHeightVisible(DtmMethodArgument arg)
        {
            Application appType = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
            return appType == Application.DensityCompHeight;
        }

        /// <summary>
        /// Returns the negation of HeightValueVisible. The measured-value field is hidden exactly
        /// when the height value is shown, which happens for Level with a distance unit.
        /// </summary>
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("HeightValueVisible")]
        [DtmFunction("")]
        public bool PhysicalValueMwVisible(DtmMethodArgument arg)
        {
            bool visible = true;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            if (HeightValueVisible(arg))
                visible = false;

            return visible;
        }


        /// <summary>
        /// Level with a distance unit is the only case that shows the height value.
        /// PhysicalValueMwVisible relies on this result to hide its own field.
        /// </summary>
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("IsDistanceUnit")]
        [DtmFunction("")]
        public bool HeightValueVisible(DtmMethodArgument arg)
        {
            bool visible = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            if (appType == (int)Application.Level && IsDistanceUnit(arg))
                visible = true;

            return visible;
        }


        /// <summary>
        /// DiffPressure and DensityCompHeight always show static pressure. Flow and Level show it
        /// when IsElDif or IsDif holds. Pressure, Density, Interface and unlisted values hide it.
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("IsElDif,IsDif")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        public bool StaticPressureVisible(DtmMethodArgument arg)
        {
            bool visible = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.DiffPressure:
                case Application.DensityCompHeight:
                    visible = true;
                    break;
                case Application.Flow:
                case Application.Level:
                    // Unlike the list-item predicates, the differential helpers are only called in
                    // the Flow/Level section, so other applications never trigger them.
                    bool isElDif = IsElDif(arg);
                    bool isDif = IsDif(arg);
                    if (isElDif || isDif)
                        visible = true;
                    break;
            }
            return visible;
        }

        /// <summary>
        /// DiffPressure, Density and DensityCompHeight always show the pressure unit. Interface
        /// shows it only with a distance unit. Flow and Level show it with an electronic or
        /// standard differential setup. Pressure itself and unlisted values return false.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("ApplicationConfigPressure_ActiveApplication")]
        [UsedFunctions("elDif,stdDif,IsDistanceUnit")]
        public bool PressureUnitVisible(DtmMethodArgument arg)
        {
            bool visible = false;
            int appType = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            switch ((Application)appType)
            {
                case Application.DiffPressure:
                case Application.Density:
                case Application.DensityCompHeight:
                    visible = true;
                    break;
                case Application.Interface:
                    if (IsDistanceUnit(arg))
                        visible = true;
                    break;
                case Application.Flow:
                case Application.Level:
                    bool elDif = IsElDif(arg);
                    bool dif = IsDif(arg);

                    if (elDif || dif)
                        visible = true;
                    break;
            }
            return visible;
        }

        /// <summary>
        /// Shows the slave activation control only while the slave is inactive (exactly 0).
        /// Revision 3 devices need a nonzero electronic-differential enable. Other devices need no
        /// IsDif, HartVisible true, no barometer and no second current output. Both paths also
        /// require the vendor short name to equal a fixed string.
        /// </summary>
        [UsedFunctions("IsBarRevision3,IsDif,HartVisible,IsBarometerConnected,IsHart,CurrentOutput2Visible")]
        [UsedVariables("SensorSystemConfig_IsSlaveActive,SensorSystemElectronicDifEnabled_Enable")]
        [DtmFunction("")]
        public bool SlaveActivationVisible(DtmMethodArgument arg)
        {
            bool retVal = false;

            // Deactivation requires exactly 1. A value other than 0 or 1 hides both activation and
            // deactivation.
            if (arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueInt == 0)
            {
                if (IsBarRevision3(arg))
                {
                    // The && order means the vendor name is only read when the enable variable is
                    // nonzero.
                    if (arg.Variables.GetVariable("SensorSystemElectronicDifEnabled_Enable").ValueInt != 0 &&
                    arg.Context.DtmVendor.ShortName == "ZALVAREN")
                        retVal = true;
                }
                else
                {
                    // All four helpers are evaluated before the combined check, so each runs even
                    // when an earlier condition already rules the control out.
                    bool isDif = IsDif(arg);
                    bool hartVisible = HartVisible(arg);
                    bool isBaroMeter = IsBarometerConnected(arg);
                    bool isCurrentOut2Vissible = false;

                    // The guard leaves isCurrentOut2Vissible false for non-HART devices, which
                    // matches what CurrentOutput2Visible itself returns there.
                    if (IsHart(arg))
                        isCurrentOut2Vissible = CurrentOutput2Visible(arg);

                    // All five conditions must hold. Example: a HART device with
                    // additional-electronics type 3 has the second current output visible, so this
                    // returns false.
                    if (!isDif && hartVisible && !isBaroMeter && !isCurrentOut2Vissible &&
                    arg.Context.DtmVendor.ShortName == "ZALVAREN")
                        retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Mirror of SlaveActivationVisible with the same two-branch rule, but gated on the
        /// slave-active variable being exactly 1.
        /// </summary>
        [UsedFunctions("IsBarRevision3,IsDif,HartVisible,IsBarometerConnected,IsHart,CurrentOutput2Visible")]
        [UsedVariables("SensorSystemConfig_IsSlaveActive,SensorSystemElectronicDifEnabled_Enable")]
        [DtmFunction("")]
        public bool SlaveDeactivationVisible(DtmMethodArgument arg)
        {
            bool retVal = false;

            if (arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueInt == 1)
            {
                if (IsBarRevision3(arg))
                {
                    if (arg.Variables.GetVariable("SensorSystemElectronicDifEnabled_Enable").ValueInt != 0 &&
                    arg.Context.DtmVendor.ShortName == "ZALVAREN")
                        retVal = true;
                }
                else
                {
                    bool isDif = IsDif(arg);
                    bool hartVisible = HartVisible(arg);
                    bool isBaroMeter = IsBarometerConnected(arg);
                    bool isCurrentOut2Vissible = false;

                    if (IsHart(arg))
                        isCurrentOut2Vissible = CurrentOutput2Visible(arg);

                    if (!isDif && hartVisible && !isBaroMeter && !isCurrentOut2Vissible &&
                    arg.Context.DtmVendor.ShortName == "ZALVAREN")
                        retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Applies the same two-branch rule as the activation and deactivation predicates, without
        /// the slave-active gate. Whenever either control is visible, this label is visible too.
        /// </summary>
        [UsedFunctions("IsDif,HartVisible,IsBarometerConnected,IsHart,CurrentOutput2Visible")]
        [DtmFunction("")]
        [UsedVariables("")]
        public bool SlaveLabelVisible(DtmMethodArgument arg)
        {
            bool retVal = false;

            // Revision 3 devices decide only on the electronic-differential enable and the vendor
            // name. The HART, differential and barometer checks are skipped entirely.
            if (IsBarRevision3(arg))
            {
                if (arg.Variables.GetVariable("SensorSystemElectronicDifEnabled_Enable").ValueInt != 0 &&
                arg.Context.DtmVendor.ShortName == "ZALVAREN")
                    retVal = true;
            }
            else
            {
                bool isDif = IsDif(arg);
                bool hartVisible = HartVisible(arg);
                bool isBaroMeter = IsBarometerConnected(arg);
                bool isCurrentOut2Vissible = false;

                if (IsHart(arg))
                    isCurrentOut2Vissible = CurrentOutput2Visible(arg);

                if (!isDif && hartVisible && !isBaroMeter && !isCurrentOut2Vissible &&
                arg.Context.DtmVendor.ShortName == "ZALVAREN")
                    retVal = true;
            }

            return retVal;
        }



        /// <summary>
        /// Service recording is reported available for every sub-device type id. The parameter is
        /// not read.
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override bool ServiceRecordingAvailable(string subDeviceTypeId)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// The list is enabled unless the session is in assistant mode or the SIL approval variable
        /// reads exactly "1".
        /// </summary>
        [DtmFunction("Liste Enablen, wenn mehr als ein Eintrag verfügbar ist")]
        [UsedFunctions("")]
        [UsedVariables("ApprovalSil")]
        public bool DeviceVariableCodeForPVEnabled(DtmMethodArgument arg)
        {
            bool enab = true;
            // This is a string comparison, so values such as "01" or " 1" do not count as SIL
            // mode.
            bool PressureTransmitterInSILMode = (arg.Variables.GetVariable("ApprovalSil"
            ).ValueStr == "1");
            if (arg.AssistantMode || PressureTransmitterInSILMode)
                enab = false;

            return enab;
        }


        /// <summary>
        /// The &amp;&amp; short-circuits, so when IsOnline is false the visibility variables are
        /// not read at all.
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("IsOnline,PressureOffsetCalculationVisible")]
        [UsedVariables("")]
        public bool PressureOffsetCalculationEnabled(DtmMethodArgument arg) =>
        IsOnline(arg) && PressureOffsetCalculationVisible(arg);

        /// <summary>
        /// A null context returns false without reading any variable.
        /// </summary>
        [DtmFunction("gibt an ob Linearisierugsassistent ausgeführt werden kann")]
        [UsedVariables("LinearisationTypeSel")]
        [UsedFunctions("")]
        public override bool LinearizationAssistentAvailable(DtmMethodArgument arg)
        {
            bool bOk = false;
            if (arg.Context != null)
            {
                // A selection of 0x80 or above enables the assistant, and any lower value leaves
                // it off.
                if (arg.Variables.GetVariable("LinearisationTypeSel").ValueInt >= 0x80)
                    bOk = true;

                // The bus check runs after the threshold test and can only clear the result.
                // Example: selection 0x81 on a bus type of ff gives false.
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                if (id.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                    bOk = false;
            }
            return bOk;
        }

        /// <summary>
        /// Maps a PA function block number to the Vvo3 simulation limit index that fits its
        /// channel. The index is resolved for the current device type, and an unrecognised channel
        /// gets the physical-value limits.
        /// </summary>
        [UsedFunctions("")]
        [DtmFunction("Simulation-Range Parameter Pa-Out Werte ermitteln")]
        [UsedVariables("PA_FB1_Channel_Channel,PA_FB2_Channel_Channel,PA_FB3_Channel_Channel")]
        public int GetPaFbOutSimulationRange(DtmMethodArgument arg, int PaSimuIndex)
        {
            // waehle in Abhängigkeit vom Channel
            int index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits,
            arg.Context.DeviceTypeId);
            // The block number is placed into the variable name. Example: PaSimuIndex 2 reads
            // "PA_FB2_Channel_Channel".
            string channel = arg.Variables.GetVariable("PA_FB" + PaSimuIndex.ToString() +
            "_Channel_Channel").ValueStr;

            // The channel is compared as a string. Each case picks a Vvo3Struct and converts it
            // with Vvo3IndexNo for this device type.
            switch (channel)
            {
                case "274": // linear %
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationLinPercentLimits,
                    arg.Context.DeviceTypeId);
                    break;
                case "285": // physikalischer Wert
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits,
                    arg.Context.DeviceTypeId);
                    break;
                case "317": // Volumenstrom
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationFlowLimits,
                    arg.Context.DeviceTypeId);
                    break;
                case "271": // Differenzdruck
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationDifferntialPressureLimits,
                    arg.Context.DeviceTypeId);
                    break;
                case "315": // statischer Druck
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationSensorStaticPressureValueLimits,
                    arg.Context.DeviceTypeId);
                    break;
                case "325": // Dichte
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationSensorDensityValueLimits,
                    arg.Context.DeviceTypeId);
                    break;
                // Both temperature channels share one set of temperature limits.
                case "283": // Sensortemperatur
                case "316": // Elektroniktemperatur
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationTemperatureLimits,
                    arg.Context.DeviceTypeId);
                    break;
                // The interface channel reuses the percent limits, the same block chosen as the
                // initial value before the switch.
                case "323": // Trennschicht
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationPercentLimits,
                    arg.Context.DeviceTypeId);
                    break;
                default:
                    index = P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationPhysicalLimits,
                    arg.Context.DeviceTypeId);
                    break;
            }
            return index;
        }

        /// <summary>
        /// Finds the live value element for a PA function block by matching simuNo against the
        /// simulation indexes of blocks 1 to 3. The channel then chooses a DynVal by name in
        /// dynInfo.
        /// </summary>
        [UsedFunctions("")]
        [DtmFunction("Channel-Messwert für PA_FB1_Channel_Channel - PA_FB3_Channel_Channel")]
        [UsedVariables("PA_FB1_Channel_Channel,PA_FB2_Channel_Channel,PA_FB3_Channel_Channel")]
        public override System.Xml.XmlElement GetPaFbChannelValue(DtmMethodArgument arg, int simuNo, System.Xml.XmlDocument dynInfo)
        {
            ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            int faNo = 1;

            // Berechne welche index für Fam FB1, 2 oder 3 zuständig ist
            if (simuNo == P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationPaFb1, ZalvarenSubDeviceId.MeasuringTypes.barAbs)) faNo = 1;
            // The three block indexes are always computed for the barAbs measuring type. A simuNo
            // that matches none of them leaves faNo at 1.
            if (simuNo == P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationPaFb2, ZalvarenSubDeviceId.MeasuringTypes.barAbs)) faNo = 2;
            if (simuNo == P3Functions.Vvo3IndexNo(Vvo3Struct.SimulationPaFb3, ZalvarenSubDeviceId.MeasuringTypes.barAbs)) faNo = 3;


            // waehle in Abhängigkeit vom Channel
            System.Xml.XmlElement dynVar = null;
            string channel = arg.Variables.GetVariable("PA_FB" + faNo.ToString() +
            "_Channel_Channel").ValueStr;

            // The channel string selects a DynVal element by its name attribute under DynValues.
            // SelectSingleNode returns null when nothing matches, so the caller can receive null.
            switch (channel)
            {
                case "271": // Druckwert
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"PressureValue_Value\"]");
                    break;
                case "274": // ProzessDruck
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"PA_TB1_PrimaryValue_Value\"]");
                    break;
                case "285": // PhysicalPressureAndHeightValues_Value
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"PhysicalPressureAndHeightValues_Value1\"]");
                    break;
                case "317": // FlowValue
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"FlowValue_Value\"]");
                    break;
                case "315": // statDruck
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"SensorStaticPressureValue_Value\"]");
                    break;
                case "325": // Dichte
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"DensityValue_Value\"]");
                    break;
                case "283": // Sens-Temp
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"SensorTemperatureValue_Value\"]");
                    break;
                case "316": // Elekt-Temp
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"ElectronicTemperatureValue_Value\"]");
                    break;
                case "323": // Trennschicht
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"PA_TB1_AdjustedValue_Value\"]");
                    break;
                // Unknown or empty channels read the same physical value element as channel "285".
                default:  // PhysicalPressureAndHeightValues_Value, default!
                    dynVar = (System.Xml.XmlElement)dynInfo.SelectSingleNode

                    ("DynValues/DynVal[@name=\"PhysicalPressureAndHeightValues_Value1\"]");
                    break;

            }
            return dynVar;
        }


        /// <summary>
        /// Maps an output name to block 1, 2 or 3, and any unrecognised name falls back to block 1.
        /// It then reads that block's channel and returns the unit text for the matching unit-code
        /// variable.
        /// </summary>
        [UsedVariables("PA_FB1_Channel_Channel,PA_FB2_Channel_Channel,PA_FB3_Channel_Channel,PA_TB1_PrimaryValueUnit_UnitCode,PA_TB1_SecondaryValue1Unit_UnitCode,FlowValue_Unit,SensorStaticPressureValue_Unit,SensorTemperatureValue_Unit,ElectronicTemperatureValue_Unit,PA_TB1_AdjustedValueUnit_UnitCode")]
        [UsedFunctions("")]
        [DtmFunction("Channel-Einheit für PA_FB1_OUT - PA_FB3_OUT")]
        public override string GetPaFbOutInputUnit(DtmMethodArgument arg, string OutName)
        {
            int faNr = 1;

            switch (OutName)
            {
                case "PA_FB1_Out_Value":
                    faNr = 1;
                    break;
                case "PA_FB2_Out_Value":
                    faNr = 2;
                    break;
                case "PA_FB3_Out_Value":
                    faNr = 3;
                    break;
            }

            #region Hack intern
            // Example: "PA_FB3_Out_Value" gives faNr 3 and reads "PA_FB3_Channel_Channel".
            string channel = "PA_FB" + faNr.ToString() + "_Channel_Channel";
            string inputUnitStr = "";
            // Unit codes are resolved through the PB_FF table, so the stored integer codes are
            // read as codes of that table.
            UnitList unitL = new UnitList(UnitList.Table.PB_FF);

            switch (arg.Variables.GetVariable(channel).ValueStr)
            {
                case "274": // ProzessDruck -- prozentual linear
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable

                    ("PA_TB1_PrimaryValueUnit_UnitCode").ValueInt);
                    break;
                case "285": // physikalischer Wert
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable

                    ("PA_TB1_SecondaryValue1Unit_UnitCode").ValueInt);
                    break;
                case "317": // Volumenstrom
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable("FlowValue_Unit").ValueInt);
                    break;
                case "271": // Druck
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable("PressureValue_Unit").ValueInt);
                    break;
                case "315": // statischer Druck
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable

                    ("SensorStaticPressureValue_Unit").ValueInt);
                    break;
                case "325": // Enstansitaet
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable("DensityValue_Unit").ValueInt);
                    break;
                case "283": // Sensortemperatur
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable

                    ("SensorTemperatureValue_Unit").ValueInt);
                    break;
                case "316": // Elektroniktemperatur
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable

                    ("ElectronicTemperatureValue_Unit").ValueInt);
                    break;
                case "323": // Trennschichtmesswert
                    inputUnitStr = unitL.Unit(arg.Variables.GetVariable

                    ("PA_TB1_AdjustedValueUnit_UnitCode").ValueInt);
                    break;
                // An unrecognised channel returns the empty string, not a fallback unit.
                default:
                    break;
            }
            return inputUnitStr;
            #endregion
        }

        /// <summary>
        /// Returns the status string "8" when the simulate-enable variable belonging to the named
        /// output reads "1", and "0" otherwise. The three FB outputs and three TB1 values map to
        /// their own enable variables.
        /// </summary>
        [UsedFunctions("PaOutStatusToVvoStatus")]
        [DtmFunction("PA-Diagnose Status das Bit für Simulation abfragen")]
        [UsedVariables("")]
        public override string PaOutSimulationToVvoStatus(DtmMethodArgument arg, System.Xml.XmlDocument dynVarList,
        string AIFBName, string statStr)
        {
            ZalvarenSubDeviceId subid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            string varName = "";
            string vvoStat = "0";

            // For the six handled names, statStr is ignored and only the enable flag decides the
            // result.
            switch (AIFBName)
            {
                case "PA_FB1_Out_Value":
                    varName = "PA_FB1_Simulate_Enabled";
                    break;
                case "PA_FB2_Out_Value":
                    varName = "PA_FB2_Simulate_Enabled";
                    break;
                case "PA_FB3_Out_Value":
                    varName = "PA_FB3_Simulate_Enabled";
                    break;
                case "PA_TB1_SecondaryValue1_Value":
                    varName = "SimulationPhysical_Enable";
                    break;
                case "PA_TB1_AdjustedValue_Value":
                    varName = "SimulationPercent_Enable";
                    break;
                case "PA_TB1_PrimaryValue_Value":
                    varName = "SimulationLinPercent_Enable";
                    break;
                default:// alle anderen hier nicht behandelt
                    varName = "";
                    break;
            }

            // An empty variable name marks an output this method does not handle. Those are passed
            // on to PaOutStatusToVvoStatus, which receives the passed status string as its input.
            if (varName != "")
            {
                // The enable flag is looked up by its name attribute under DynValues. A missing
                // element keeps the default "0".
                System.Xml.XmlElement dynVar = (System.Xml.XmlElement)dynVarList.SelectSingleNode

                ("DynValues/DynVal[@name=\"" + varName + "\"]");
                if (dynVar != null)
                {
                    // XmlElement.GetAttribute returns an empty string for an absent attribute, so
                    // a DynVal without valueStr also yields "0".
                    if (dynVar.GetAttribute("valueStr") == "1") vvoStat = "8";
                }
            }
            else
                vvoStat = PaOutStatusToVvoStatus(statStr);

            return vvoStat;
        }

    }
}
