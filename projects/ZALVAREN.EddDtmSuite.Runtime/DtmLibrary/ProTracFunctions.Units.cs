/*
 * Supplies the unit codes and visibility flags for a device's parameter pages, keyed on the
 * integer application held in ApplicationTypeSel. GetLinTableUnit and GetProcessValueUnit pick a
 * unit code from the adjust, flow and density unit variables. The PostEdit and PostRead handlers
 * copy such codes into DeviceUnit, PvUnit or RelayPvUnit, and mark dependent limit variables
 * through SetOfflineChanged. The Visible methods return booleans from IsApplication,
 * GetSlaveOutput, GetInputCount, IsCompatibleVersion or an option variable, and InputsVisible
 * combines eight input checks. Apart from DeviceUnitCorrection, which works on a passed
 * InstanceVariables, and DeviceTagVisible, which reads the device type id, the methods read and
 * write the variable set carried by arg, so each result depends on the values earlier handlers
 * left there.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class ProTracFunctions : PlicsMethods
    {
        #region LinTableUnit

        /// <summary>
        /// Abhängig von der Abgleicheinheit, soll die LinTableUnit ausgewählt bzw, angezeigt werden
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("ApplicationTypeSel,DensityAdjustUnit,WeighCalibrationMode,WeighAdjustUnit,WeighCalibrationUnit,WeighAdjustUnit,LevelAdjustUnit")]
        [DtmFunction("")]
        [UsedFunctions("WeighAdjustUnitMassFlow,MassLayerUnit")]
        public int GetLinTableUnit(DtmMethodArgument arg)
        {
            int unit = 251;

            // ApplicationTypeSel is read as an integer and cast to Applications; values that match
            // no named case, level and summationSlave among them, fall to the default and take
            // LevelAdjustUnit.
            switch ((Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                // These six applications use the density adjustment unit for the linearization
                // table, so pointLevel, for instance, returns whatever code DensityAdjustUnit
                // holds.
                case Applications.density:
                case Applications.pointLevel:
                case Applications.massFlow:
                case Applications.xRayAlarm:
                case Applications.stdSlave:
                case Applications.vaporCompensation:
                    unit = arg.Variables.GetVariable("DensityAdjustUnit").ValueInt;
                    break;
                // weighScale and weighScaleSumSlave are resolved from the weigh adjustment
                // variables, with WeighAdjustUnitMassFlow consulted first.
                case Applications.weighScale:
                case Applications.weighScaleSumSlave:

                    if (WeighAdjustUnitMassFlow(arg))
                    {
                        if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == 0)
                            unit = arg.Variables.GetVariable("WeighAdjustUnit").ValueInt;
                        else
                            unit = MassLayerUnit(arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt);
                    }
                    else
                    {
                        if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == 1)
                            unit = arg.Variables.GetVariable("WeighAdjustUnit").ValueInt;
                        else
                            unit = arg.Variables.GetVariable("WeighAdjustUnit").ValueInt;
                    }
                            
                    unit = arg.Variables.GetVariable("WeighAdjustUnit").ValueInt;
                    break;

                default:
                    unit = arg.Variables.GetVariable("LevelAdjustUnit").ValueInt;

                    break;
            }

            return unit;
        }
        #endregion

        #region ProcessValueUnit
        /// <summary>
        /// Ermittelt die Pv-Einheit, je nach gewählter Abgleicheinheit
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Anzeige der Process-Value-Einheit (Abhängig von der Anwendung)")]
        [UsedVariables("ApplicationTypeSel,MassFlowUnit,FlowUnit,DensityAdjustUnit")]
        [UsedFunctions("GetAdjustmentUnit")]
        public int GetProcessValueUnit(DtmMethodArgument arg)
        {
            int iPvUnit = 57;
            // flowUnit is only used inside the DensityAdjustUnit 105 cases, where it splits each
            // flow group into two possible results.
            int flowUnit = arg.Variables.GetVariable("FlowUnit").ValueInt;

            // Only massFlow and weighScale derive the unit from flow and density codes; every
            // other application takes its result from GetAdjustmentUnit.
            switch ((Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case Applications.massFlow:
                case Applications.weighScale:
                    // MassFlowUnit becomes the result whenever FlowUnit lies outside the four
                    // groups below, because the inner default leaves it untouched.
                    iPvUnit = arg.Variables.GetVariable("MassFlowUnit").ValueInt;

                    // FlowUnit codes fall into four groups, and each group maps DensityAdjustUnit
                    // onto its own three result codes.
                    switch (arg.Variables.GetVariable("FlowUnit").ValueInt)
                    {
                        case 22:
                        case 24:
                        case 26:
                        case 28:
                            // In the 22/24/26/28 group, DensityAdjustUnit 90 to 92, 95 to 97 and
                            // any unlisted code give 73; 93, 94 and 98 give 80; and 99 gives 84.
                            switch (arg.Variables.GetVariable("DensityAdjustUnit").ValueInt)
                            {
                                case 90:
                                case 91:
                                case 92:
                                case 95:
                                case 96:
                                case 97:
                                    iPvUnit = 73;
                                    break;
                                // Code 105 also depends on the flow code: FlowUnit 22 with
                                // DensityAdjustUnit 105 gives 80, while FlowUnit 24 with 105 gives
                                // 73.
                                case 105:
                                    if (flowUnit == 26 ||
                                        flowUnit == 22)
                                        iPvUnit = 80;
                                    else
                                        iPvUnit = 73;
                                    break;
                                case 93:
                                case 94:
                                case 98:
                                    iPvUnit = 80;
                                    break;
                                case 99:
                                    iPvUnit = 84;
                                    break;
                                // Any density code not listed, for example 100, falls back to the
                                // group's first result, here 73.
                                default:
                                    iPvUnit = 73;
                                    break;
                            }
                            break;

                        case 15:
                        case 16:
                        case 17:
                        case 131:
                            // FlowUnit 15, 16, 17 and 131 follow the same scheme with the results
                            // 74, 81 and 84.
                            switch (arg.Variables.GetVariable("DensityAdjustUnit").ValueInt)
                            {
                                case 90:
                                case 91:
                                case 92:
                                case 95:
                                case 96:
                                case 97:
                                    iPvUnit = 74;
                                    break;
                                case 105:
                                    // Here 105 gives 81 only for FlowUnit 15 or 16; FlowUnit 17 or
                                    // 131 with 105 gives 74.
                                    if (flowUnit == 15 ||
                                        flowUnit == 16)
                                        iPvUnit = 81;
                                    else
                                        iPvUnit = 74;
                                    break;
                                case 93:
                                case 94:
                                case 98:
                                    iPvUnit = 81;
                                    break;
                                // Density code 99 gives 84 in this group as well, the same result
                                // as in the 22/24/26/28 group.
                                case 99:
                                    iPvUnit = 84;
                                    break;
                                default:
                                    iPvUnit = 74;
                                    break;
                            }
                            break;
                        case 19:
                        case 130:
                        case 136:
                        case 138:
                            // FlowUnit 19, 130, 136 and 138 map onto 75, 82 and 85.
                            switch (arg.Variables.GetVariable("DensityAdjustUnit").ValueInt)
                            {
                                case 90:
                                case 91:
                                case 92:
                                case 95:
                                case 96:
                                case 97:
                                    iPvUnit = 75;
                                    break;
                                case 105:
                                    // With 105, FlowUnit 130 or 136 gives 82, while FlowUnit 19 or
                                    // 138 gives 75.
                                    if (flowUnit == 130 ||
                                        flowUnit == 136)
                                        iPvUnit = 82;
                                    else
                                        iPvUnit = 75;
                                    break;
                                case 93:
                                case 94:
                                case 98:
                                    iPvUnit = 82;
                                    break;
                                case 99:
                                    iPvUnit = 85;
                                    break;
                                default:
                                    iPvUnit = 75;
                                    break;
                            }
                            break;
                        case 27:
                        case 29:
                        case 235:
                            // The last group, FlowUnit 27, 29 and 235, maps onto 76, 83 and 86.
                            switch (arg.Variables.GetVariable("DensityAdjustUnit").ValueInt)
                            {
                                case 90:
                                case 91:
                                case 92:
                                case 95:
                                case 96:
                                case 97:
                                    iPvUnit = 76;
                                    break;
                                case 105:
                                    // With 105, FlowUnit 27 or 235 gives 83, while FlowUnit 29
                                    // gives 76.
                                    if (flowUnit == 27 ||
                                        flowUnit == 235)
                                        iPvUnit = 83;
                                    else
                                        iPvUnit = 76;
                                    break;
                                case 93:
                                case 94:
                                case 98:
                                    iPvUnit = 83;
                                    break;
                                case 99:
                                    iPvUnit = 86;
                                    break;
                                default:
                                    iPvUnit = 76;
                                    break;
                            }
                            break;
                        // Flow codes outside the four groups keep MassFlowUnit; FlowUnit 20, for
                        // example, returns MassFlowUnit unchanged.
                        default:
                            break;
                    }
                    break;
                default:
                    // GetAdjustmentUnit supplies the code for all remaining applications, density
                    // and level included.
                    iPvUnit = GetAdjustmentUnit(arg);
                    break;
            }
            return iPvUnit;
        }
        #endregion
        #region PostEditAdjustUnit
        /// <summary>
        /// Abhängig von der Anwendung die Abgleicheinheit setzen
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Abgleicheinheit abhängig von der Anwendung übernehmen")]
        [UsedVariables("ApplicationTypeSel,DeviceUnit,DensityAdjustUnit,DensityAdjustOutMax,DensityAdjustOutMin,LevelAdjustUnit,LevelAdjustOutMax,LevelAdjustOutMin,WeighCalibrationPoints,WeighCalibrationMode,WeighAdjustOutMax,WeighAdjustOutMin,PvUnit")]
        [UsedFunctions("WeighAdjustUnitMassFlow")]
        public bool PostEditAdjustUnit(DtmMethodArgument arg)
        {
            // Copies the selected application's adjustment unit into DeviceUnit and flags it and
            // that application's output limit variables with SetOfflineChanged. Applications
            // outside the three groups skip this, and only get PvUnit recomputed below.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                // pointLevel, xRayAlarm and stdSlave are not listed here, so for them DeviceUnit
                // is not touched.
                case (int)Applications.density:
                case (int)Applications.massFlow:
                case (int)Applications.vaporCompensation:
                    arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("DensityAdjustUnit").ValueInt;
                    arg.Variables.GetVariable("DeviceUnit").SetOfflineChanged();

                    arg.Variables.GetVariable("DensityAdjustOutMax").SetOfflineChanged();
                    arg.Variables.GetVariable("DensityAdjustOutMin").SetOfflineChanged();
                    break;
                // level and summationSlave take LevelAdjustUnit and flag the level output limits.
                case (int)Applications.level:
                case (int)Applications.summationSlave:
                    arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("LevelAdjustUnit").ValueInt;
                    arg.Variables.GetVariable("DeviceUnit").SetOfflineChanged();

                    arg.Variables.GetVariable("LevelAdjustOutMax").SetOfflineChanged();
                    arg.Variables.GetVariable("LevelAdjustOutMin").SetOfflineChanged();
                    break;
                case (int)Applications.weighScale:
                case (int)Applications.weighScaleSumSlave:
                    // The weigh applications take WeighAdjustUnit as the device unit.
                    arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("WeighAdjustUnit").ValueInt;
                    arg.Variables.GetVariable("DeviceUnit").SetOfflineChanged();

                    // WeighCalibrationMode is realigned only while WeighCalibrationPoints is 0;
                    // with any non-zero point count the mode stays as it is.
                    if (arg.Variables.GetVariable("WeighCalibrationPoints").ValueInt == 0)
                    {
                        // When WeighAdjustUnitMassFlow is true the mode must be 0, otherwise 1;
                        // the variable is written and flagged only when it differs, so a mode that
                        // already matches is not marked changed.
                        if (WeighAdjustUnitMassFlow(arg))
                        {
                            if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt != 0)
                            {
                                arg.Variables.GetVariable("WeighCalibrationMode").ValueInt = 0;
                                arg.Variables.GetVariable("WeighCalibrationMode").SetOfflineChanged();         
                            }
                        }
                        else
                        {
                            if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt != 1)
                            {
                                arg.Variables.GetVariable("WeighCalibrationMode").ValueInt = 1;
                                arg.Variables.GetVariable("WeighCalibrationMode").SetOfflineChanged();
                            }
                        }
                    }
                    arg.Variables.GetVariable("DeviceUnit").SetOfflineChanged();
                    // The weigh output limits are flagged whether or not the calibration mode was
                    // changed.
                    arg.Variables.GetVariable("WeighAdjustOutMax").SetOfflineChanged();
                    arg.Variables.GetVariable("WeighAdjustOutMin").SetOfflineChanged();
                    break;
                default:
                    break;
            }

            // PvUnit is recomputed for every application, also for those the switch skipped;
            // ChangeVariable receives the code as a string, for example "73" rather than 73.
            ChangeVariable("PvUnit", GetProcessValueUnit(arg).ToString(), arg, arg.ParameterList);
            arg.Variables.GetVariable("PvUnit").SetOfflineChanged();

            // Always returns true; no path reports a failure.
            return true;
        }
        #endregion

        #region PostEditFlowUnit
        /// <summary>
        /// Recomputes PvUnit through GetProcessValueUnit after a flow unit edit, which matters for
        /// massFlow and weighScale because their code depends on FlowUnit, and flags FlowScalePvMax
        /// and FlowScalePvMin.
        /// </summary>
        [DtmFunction("Bei FlowUnit Änderung PvUnit neu ermitteln")]
        [UsedVariables("PvUnit,FlowScalePvMax,FlowScalePvMin")]
        [UsedFunctions("")]
        public bool PostEditFlowUnit(DtmMethodArgument arg)
        {
            ChangeVariable("PvUnit", GetProcessValueUnit(arg).ToString(), arg, arg.ParameterList);
            arg.Variables.GetVariable("FlowScalePvMax").SetOfflineChanged();
            arg.Variables.GetVariable("FlowScalePvMin").SetOfflineChanged();
            
            return true;
        }
        #endregion

        #region PostEditRelayValueSel
        /// <summary>
        /// Derives RelayPvUnit from the relay's selected value source and flags the relay limits
        /// when the code changes; the whole body is skipped unless IsCompatibleVersion accepts "I"
        /// for the current variables.
        /// </summary>
        [DtmFunction("Bei FlowUnit Änderung PvUnit neu ermitteln")]
        [UsedVariables("RelayPvUnit,PvUnit,ApplicationTypeSel,RelayValueSel,DensityAdjustUnit,FlowUnit,RelayPvMax,RelayPvMin")]
        [UsedFunctions("IsCompatibleVersion")]
        public bool PostEditRelayValueSel(DtmMethodArgument arg)
        {
            if (IsCompatibleVersion("I", arg.Variables))
            {
                // The previous code is kept so the end of the method can tell whether RelayPvMax
                // and RelayPvMin need flagging.
                int iOldRelayPvUnit = arg.Variables.GetVariable("RelayPvUnit").ValueInt;
                // PvUnit is the baseline; only massFlow with RelayValueSel 3 or 4 replaces it
                // below.
                arg.Variables.GetVariable("RelayPvUnit").ValueInt = arg.Variables.GetVariable("PvUnit").ValueInt;

                switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
                {
                    case (int)Applications.massFlow:

                        // RelayValueSel 3 takes DensityAdjustUnit and 4 takes FlowUnit; any other
                        // selection keeps the PvUnit code.
                        if (arg.Variables.GetVariable("RelayValueSel").ValueInt == 3)
                            arg.Variables.GetVariable("RelayPvUnit").ValueInt = arg.Variables.GetVariable("DensityAdjustUnit").ValueInt;

                        if (arg.Variables.GetVariable("RelayValueSel").ValueInt == 4)
                            arg.Variables.GetVariable("RelayPvUnit").ValueInt = arg.Variables.GetVariable("FlowUnit").ValueInt;

                        break;
                    default:
                        arg.Variables.GetVariable("RelayPvUnit").ValueInt = arg.Variables.GetVariable("PvUnit").ValueInt;
                        break;
                }

                // MaxPv, MinPv neu Schreiben?
                if (iOldRelayPvUnit != arg.Variables.GetVariable("RelayPvUnit").ValueInt)
                {
                    // Example: old code 73, PvUnit 73, massFlow with RelayValueSel 4 and FlowUnit
                    // 22 yields 22, which differs, so both limits are flagged; with RelayValueSel
                    // 1 the code stays 73 and nothing is flagged.
                    arg.Variables.GetVariable("RelayPvMax").SetOfflineChanged();
                    arg.Variables.GetVariable("RelayPvMin").SetOfflineChanged();
                }
            }

            // Returns true also when the version check skipped every step.
            return true;
        }
        #endregion

        #region RelayPvUnitCode
        /// <summary>
        /// Reports which variable carries the relay unit: RelayPvUnit when IsCompatibleVersion
        /// accepts "I", otherwise PvUnit, the same condition that guards PostEditRelayValueSel.
        /// </summary>
        [DtmFunction("PvUnit gültig bis 1.8.0.5, RelayPvUnit ab Version 1.8.0.6 ")]
        [UsedVariables("RelayPvUnit,PvUnit")]
        [UsedFunctions("IsCompatibleVersion")]
        public int RelayPvUnitCode(DtmMethodArgument arg)
        {
            if (IsCompatibleVersion("I", arg.Variables))
                return arg.Variables.GetVariable("RelayPvUnit").ValueInt;
            else
                return arg.Variables.GetVariable("PvUnit").ValueInt;
        }
        #endregion

        #region PostReadAdjustUnit
        /// <summary>
        /// Nach dem ändern der Abgleicheinheit, diese neu setzen
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Abgleicheinheit abhängig von der Anwendung übernehmen")]
        [UsedVariables("ApplicationTypeSel,DeviceUnit,DensityAdjustUnit,LevelAdjustUnit,WeighAdjustUnit")]
        [UsedFunctions("")]
        public bool PostReadAdjustUnit(DtmMethodArgument arg)
        {
            // Uses the same application-to-variable mapping as PostEditAdjustUnit, but only
            // assigns DeviceUnit, flags no limits and does not recompute PvUnit; afterwards
            // DeviceUnit gets status code 3 for every application.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.density:
                case (int)Applications.massFlow:
                case (int)Applications.vaporCompensation:
                    arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("DensityAdjustUnit").ValueInt;
                    break;
                case (int)Applications.level:
                case (int)Applications.summationSlave:
                    arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("LevelAdjustUnit").ValueInt;
                    break;
                case (int)Applications.weighScale:
                case (int)Applications.weighScaleSumSlave:
                    arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("WeighAdjustUnit").ValueInt;
                    break;
                // For other applications DeviceUnit keeps its current value but still receives the
                // status below.
                default:
                    break;
            }
            // Wert der aus der EEprom aus dem Gerät gelesen wurde
            arg.Variables.GetVariable("DeviceUnit").Status = (InstanceVariables.InstanceDataStatusTypes)3;

            return true;
        }
        #endregion

        #region PostReadOptMoistcomp
        /// <summary>
        /// After OptMoistcomp is read, a value of 255 is replaced by 0; every other value, 1
        /// included, is kept.
        /// </summary>
        [DtmFunction("Nach dem Laden der Feuchtekompensation Ein/Aus: Wert evt. korrigieren")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public bool PostReadOptMoistcomp(DtmMethodArgument arg)
        {
            if (arg.Variables.GetVariable("OptMoistcomp").ValueInt == 255)
                arg.Variables.GetVariable("OptMoistcomp").ValueInt = 0;
            return true;
        }
        #endregion

        #region PostReadStandardizationTrigger
        /// <summary>
        /// Same correction for StandardizationTrigger: 255 becomes 0 and any other value stays.
        /// </summary>
        [DtmFunction("Nach dem Laden des Trigger: Wert evt. korrigieren")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public bool PostReadStandardizationTrigger(DtmMethodArgument arg)
        {
            if(arg.Variables.GetVariable("StandardizationTrigger").ValueInt == 255)
                arg.Variables.GetVariable("StandardizationTrigger").ValueInt = 0;
            return true;
        }
        #endregion

        #region DeviceUnitCorrection

        /// <summary>
        /// Fehlerhafte Einheiten in der HART-Protokoll-Datenbank werden hier korrigiert(Generic Function) 
        /// </summary>
        /// <param name="deviceTypeId"></param>
        /// <param name="devData"></param>
        /// <returns></returns>
        [DtmFunction("PvUnit wird nicht bei jeder Anwendung unterstützt, Parameter mit PvUnit werden jedoch trotzdem geladen")]
        [UsedVariables("PvUnit,DeviceUnit")]
        [UsedFunctions("")]
        public override void DeviceUnitCorrection(string deviceTypeId, InstanceVariables devData)
        {
            //  Evtl. wird nur DeviceUnit übertragen, DeviceUnit Wert in PvUnit schreiben
            if (devData.GetVariable("PvUnit").ValueInt == 251)
                devData.GetVariable("PvUnit").ValueInt = devData.GetVariable("DeviceUnit").ValueInt;
        }
        #endregion

        #region ProcessSpeedUnitEdit
        /// <summary>
        /// Nach dem ändern der Einheit müssen Min- u. Maxwerte geschrieben werden
        /// </summary>
        /// <param name="arg"></param>
        [DtmFunction("Nach dem ändern der Einheit müssen Min- u. Maxwerte geschrieben werden")]
        [UsedVariables("ProcessSpeedPvMin,ProcessSpeedPvMax,ProcessSpeedPvConst")]
        [UsedFunctions("")]
        public void ProcessSpeedUnitEdit(DtmMethodArgument arg)
        {
            // Flags the three process speed values, both limits and the constant, with
            // SetOfflineChanged; no value is changed or recomputed here.
            arg.Variables.GetVariable("ProcessSpeedPvMin").SetOfflineChanged();
            arg.Variables.GetVariable("ProcessSpeedPvMax").SetOfflineChanged();
            arg.Variables.GetVariable("ProcessSpeedPvConst").SetOfflineChanged();
        }
        #endregion

        #region PvUnitCode
        /// <summary>
        /// Wandelt die PvUnit Variable in einem String um, da bei der Variable PvUnit in den XML-Dateien ein Dropdownbox definiert ist, welches aber nicht benutzt wird !!!! 
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("GetProcessValueUnit")]
        public string PvUnitCode(DtmMethodArgument arg)
        {
            // Returns the same code as GetProcessValueUnit as its decimal string, so 74 becomes
            // "74".
            return GetProcessValueUnit(arg).ToString();
        }
        #endregion

        #region CheckSiUnit
        [DtmFunction("Prüft ob das Gerät die Begrenzung auf SI-Einheiten unterstützt")]
        [UsedVariables("SiUnit")]
        [UsedFunctions("")]
        public override bool CheckSiUnit(DtmMethodArgument arg)
        {
            // Defaults to false, so a device without an SiUnit variable reports no SI restriction.
            bool bSiUnitRequest = false;

            // A null result from GetVariable is treated like a "no" answer instead of being
            // dereferenced.
            InstanceVariable devSiUnit = arg.Variables.GetVariable("SiUnit");
            if (devSiUnit != null)
            {
                // Only the value 1 requests the SI restriction; 0 or any other value leaves the
                // result false.
                if (devSiUnit.ValueInt == 1) // { 'Nein', 'Ja' }  | 1
                    bSiUnitRequest = true;
            }

            return bSiUnitRequest;
        }
        #endregion

        #region InputsVisible

        /// <summary>
        /// Sichtbarkeit der Seite "Eingang"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsApplication,InpSummationVisible,InpTemperatureVisible,InpStdSlaveVisible,InpXRayAlarmVisible,InpVaporCompVisible,InpProcessSpeedVisible,InpFlowMeterVisible,InpMoistVisible")]
        [DtmFunction("")]
        [UsedVariables("")]
        public bool InputsVisible(DtmMethodArgument arg)
        {
            bool bVisible = true;
            
            // The page is considered only for density, level, pointLevel, massFlow, weighScale and
            // summationSlave; any other application returns false without running the input
            // checks.
            bVisible = IsApplication(arg,
                Applications.density,
                Applications.level,
                Applications.pointLevel,
                Applications.massFlow,
                Applications.weighScale,
                Applications.summationSlave);

            // Wenn die Anwendung so einer ist, ob die Seite nicht angezeigt wird
            if (bVisible)
                if (!(InpSummationVisible(arg) || 
                    InpTemperatureVisible(arg) || 
                    InpStdSlaveVisible(arg) ||
                    InpXRayAlarmVisible(arg) || 
                    InpVaporCompVisible(arg) || 
                    InpProcessSpeedVisible(arg) ||
                    InpFlowMeterVisible(arg) || 
                    InpMoistVisible(arg)))
                    bVisible = false;                

            // Example: massFlow always keeps the page, because InpFlowMeterVisible is true for it,
            // and weighScale always keeps it through InpProcessSpeedVisible; pointLevel keeps it
            // only when GetInputCount reports a non-zero number of xRayAlarm inputs.
            return bVisible;
        }
        #endregion

        #region InpSummationVisible
        /// <summary>
        /// Sichtbarkeit der Eingänge bei Anwendung Niveau
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("OptSummation")]
        [UsedFunctions("IsApplication")]
        public bool InpSummationVisible(DtmMethodArgument arg)
        {
            bool bInpSummationVisible = true;

            // Shown only for level or weighScale with a non-zero OptSummation; OptSummation 0
            // hides it for every application.
            bInpSummationVisible = IsApplication(
              arg,
              Applications.level,
              Applications.weighScale);

            if (arg.Variables.GetVariable("OptSummation").ValueInt == 0)
                bInpSummationVisible = false;

            return bInpSummationVisible;
        }
        #endregion

        #region InpTemperatureVisible
        /// <summary>
        /// Sichtbarkeit der Eingänge bei Temperatur
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsApplication")]
        [DtmFunction("")]
        [UsedVariables("OptTempcomp")]
        public bool InpTemperatureVisible(DtmMethodArgument arg)
        {
            bool bInpTemperatureVisible = true;

            // Temperature inputs need density or massFlow together with a non-zero OptTempcomp.
            bInpTemperatureVisible = IsApplication(
              arg,
              Applications.density,
              Applications.massFlow);

            if (arg.Variables.GetVariable("OptTempcomp").ValueInt == 0 )
                bInpTemperatureVisible = false;
            
            return bInpTemperatureVisible;
        }
        #endregion

        #region InpMoistVisible
        /// <summary>
        /// Sichtbarkeit des Eingänge bei "Feuchtekompensation"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsCompatibleVersion,IsApplication")]
        [DtmFunction("")]
        [UsedVariables("OptMoistcomp")]
        public bool InpMoistVisible(DtmMethodArgument arg)
        {
            // Starts hidden and is shown only when IsCompatibleVersion accepts "H", IsNotSIL
            // holds, the application is weighScale and OptMoistcomp is non-zero.
            bool bInpMoistVisible = false;

            // The version and SIL checks come first, so IsApplication and OptMoistcomp are
            // consulted only when both pass.
            if (IsCompatibleVersion("H", arg.Variables) && IsNotSIL(arg))
            {
                if (IsApplication(
                    arg,
                    Applications.weighScale) &&
                    arg.Variables.GetVariable("OptMoistcomp").ValueInt != 0)
                {
                    bInpMoistVisible = true;
                }
            }

            return bInpMoistVisible;
        }
        #endregion

        #region InpStdSlaveVisible
        /// <summary>
        /// Sichtbarkeit der Eingänge bei Standardisierungseingang
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedFunctions("IsApplication,GetInputCount")]
        [UsedVariables("")]
        public bool InpStdSlaveVisible(DtmMethodArgument arg)
        {
            bool bInpStdSlaveVisible = true;

            // density, level, massFlow and summationSlave qualify, and GetInputCount then hides
            // the inputs when it counts no stdSlave input.
            bInpStdSlaveVisible = IsApplication(
                arg,
                Applications.density,
                Applications.level,
                Applications.massFlow,
                Applications.summationSlave);

                // Through the && short-circuit, GetInputCount runs only for qualifying
                // applications.
                if (bInpStdSlaveVisible && GetInputCount(Applications.stdSlave, arg.Variables) == 0)
                    bInpStdSlaveVisible = false;             

            return bInpStdSlaveVisible;
        }
        #endregion

        #region InpVaporCompVisible
        /// <summary>
        /// Sichtbarkeit der Eingänge bei Dampfkompensation
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsApplication")]
        [DtmFunction("")]
        [UsedVariables("OptVaporcomp")]
        public bool InpVaporCompVisible(DtmMethodArgument arg)
        {
            bool bInpVaporCompVisible = true;

            // Vapor compensation inputs appear only for level with a non-zero OptVaporcomp.
            bInpVaporCompVisible = IsApplication(
                arg, Applications.level);

            if (arg.Variables.GetVariable("OptVaporcomp").ValueInt == 0)
                bInpVaporCompVisible = false;

            return bInpVaporCompVisible;
        }
        #endregion

        #region InpProcessSpeedVisible
        /// <summary>
        /// Sichtbarkeit der Eingänge bei Prozessgeschwindigkeit
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsApplication")]
        [UsedVariables("")]
        [DtmFunction("")]
        public bool InpProcessSpeedVisible(DtmMethodArgument arg)
        {
            bool bInpProcessSpeedVisible = true;

            // True for weighScale alone; no option variable is consulted.
            bInpProcessSpeedVisible = IsApplication(
                arg, Applications.weighScale);

            return bInpProcessSpeedVisible;
        }
        #endregion

        #region InpAnalogProcessSpeedVisible
        /// <summary>
        /// Sichtbarkeit der Eingänge bei Prozessgeschwindigkeit
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("InpProcessSpeedVisible")]
        [UsedVariables("InpProcessSpeed")]
        [DtmFunction("")]
        public bool InpAnalogProcessSpeedVisible(DtmMethodArgument arg)
        {
            bool bInpProcessSpeedVisible = false;

            // Requires weighScale and InpProcessSpeed equal to 1; any other InpProcessSpeed value
            // hides the analog speed inputs.
            if (InpProcessSpeedVisible(arg))
                if (arg.Variables.GetVariable("InpProcessSpeed").ValueInt == 1)  // InpProcessSpeed.XML => Analog | enum
                    bInpProcessSpeedVisible = true;

            return bInpProcessSpeedVisible;
        }
        #endregion

        #region InpFlowMeterVisible
        /// <summary>
        /// Sichtbarkeit der Eingänge bei Durchflussmesser
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsApplication")]
        [UsedVariables("")]
        [DtmFunction("")]
        public bool InpFlowMeterVisible(DtmMethodArgument arg)
        {
            bool bInpFlowMeterVisible = true;

            // True for massFlow alone, which is why InputsVisible always shows the page for
            // massFlow.
            bInpFlowMeterVisible = IsApplication(
                arg, Applications.massFlow);

            return bInpFlowMeterVisible;
        }
        #endregion

        #region InpAnalogFlowMeterVisible
        /// <summary>
        /// Analog flow meter inputs need massFlow and InpFlow equal to 1; InpFlow is read only
        /// after the application test passes.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("InpFlow")]
        [UsedFunctions("InpFlowMeterVisible")]
        public bool InpAnalogFlowMeterVisible(DtmMethodArgument arg)
        {
            bool bInpFlowMeterVisible = false;

            if( InpFlowMeterVisible(arg) ) 
                if( arg.Variables.GetVariable("InpFlow").ValueInt == 1 )
                    bInpFlowMeterVisible = true;

            return bInpFlowMeterVisible;
        }
        #endregion
       

        #region InpXRayAlarmVisible
        /// <summary>
        /// Sichtbarkeit des Eingänge bei "XRay"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedFunctions("IsApplication,GetInputCount")]
        [UsedVariables("")]
        [DtmFunction("")]
        public bool InpXRayAlarmVisible(DtmMethodArgument arg)
        {
            bool bInpXRayAlarmVisible = true;

            // X-ray inputs need one of these five applications and a non-zero xRayAlarm input
            // count; level with a count of 0, for example, returns false.
            bInpXRayAlarmVisible = IsApplication(
                arg,
                Applications.density,
                Applications.level,
                Applications.pointLevel,
                Applications.massFlow,
                Applications.weighScale);

            if (bInpXRayAlarmVisible && GetInputCount(Applications.xRayAlarm, arg.Variables) == 0)
                    bInpXRayAlarmVisible = false;

            return bInpXRayAlarmVisible;
        }
        #endregion 

        #region AdjustmentVisible
        /// <summary>
        /// Sichtbarkeit der Seite "Abgleich"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("GetSlaveOutput")]
        public bool AdjustmentVisible(DtmMethodArgument arg)
        {
            // Starts hidden, so any application not listed in the switch returns false.
            bool bAdjustmentVisible = false;
            // The seven applications in the first group always show the page, while
            // summationSlave, weighScaleSumSlave and vaporCompensation show it only when
            // GetSlaveOutput returns true for that application.
            switch(arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.density:
                case (int)Applications.level:
                case (int)Applications.pointLevel:
                case (int)Applications.massFlow:
                case (int)Applications.weighScale:
                case (int)Applications.xRayAlarm:
                case (int)Applications.stdSlave:
                    bAdjustmentVisible = true;
                    break;
                case (int)Applications.summationSlave:
                    bAdjustmentVisible = GetSlaveOutput(Applications.summationSlave, arg);
                    break;
                case (int)Applications.weighScaleSumSlave:
                    bAdjustmentVisible = GetSlaveOutput(Applications.weighScaleSumSlave, arg);
                    break;
                case (int)Applications.vaporCompensation:
                    bAdjustmentVisible = GetSlaveOutput(Applications.vaporCompensation, arg);
                    break;
                default:
                    break;
            }

            return bAdjustmentVisible;
        }
        #endregion
        #region AdjustmentLinearizationVisible
        [DtmFunction("")]
        [UsedFunctions("GetSlaveOutput")]
        [UsedVariables("ApplicationTypeSel")]
        public bool AdjustmentLinearizationVisible(DtmMethodArgument arg)
        {
            // Starts visible, so unlisted applications such as density, level or weighScale return
            // true; only pointLevel, stdSlave and xRayAlarm hide it outright.
            bool bAdjustmentLinearizationVisible = true;
            switch(arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.pointLevel:
                case (int)Applications.stdSlave:
                case (int)Applications.xRayAlarm:
                    bAdjustmentLinearizationVisible = false;
                    break;
                case (int)Applications.summationSlave:
                    bAdjustmentLinearizationVisible = GetSlaveOutput(Applications.summationSlave, arg);
                    break;
                case (int)Applications.weighScaleSumSlave:
                    bAdjustmentLinearizationVisible = GetSlaveOutput(Applications.weighScaleSumSlave, arg);
                    break;
                case (int)Applications.vaporCompensation:
                    bAdjustmentLinearizationVisible = GetSlaveOutput(Applications.vaporCompensation, arg);
                    break;
                default:
                    break;
            }

            return bAdjustmentLinearizationVisible;
        }
        #endregion

        #region Adjustment1PointVisible
        /// <summary>
        /// Sichtbarkeit des Sichtfensters "1-Punkt Abgleich" innerhalb der Seite "Sensorabgleich"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedFunctions("IsApplication")]
        [UsedVariables("")]
        public bool Adjustment1PointVisible(DtmMethodArgument arg)
        {
            bool bAdjustment1PointVisible = false;
            // True for pointLevel and stdSlave only, the two applications adjusted at a single
            // point.
            bAdjustment1PointVisible = IsApplication(
                arg,
                Applications.pointLevel,
                Applications.stdSlave);

            return bAdjustment1PointVisible;
        }
        #endregion

        #region AdjPointXRayVisible
[UsedFunctions("IsApplication")]
[UsedVariables("")]
[DtmFunction("")]
public bool AdjPointXRayVisible(DtmMethodArgument arg)
{
bool AdjPointXRayVisible = true;
// True for xRayAlarm only.
AdjPointXRayVisible = IsApplication(
arg,
Applications.xRayAlarm);

return AdjPointXRayVisible;
}
#endregion

        #region PercentSolidVisible
        /// <summary>
        /// Sichtbarkeit der Eingabe "Prozentanteil Feststoffanteil"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Nur für die Einheiten %sol vol, %sol wt, PPA, KgA sind zusätzliche Eingaben notwendig")]
        [UsedVariables("ApplicationTypeSel,DensityAdjustUnit")]
        [UsedFunctions("")]
        public bool PercentSolidVisible(DtmMethodArgument arg)
        {
            // Hidden by default; an application outside the five listed never shows the field,
            // whatever DensityAdjustUnit holds.
            bool bPercentSolidVisible = false;
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.density:
                case (int)Applications.massFlow:
                case (int)Applications.vaporCompensation:
                case (int)Applications.weighScaleSumSlave:
                    // The field appears for DensityAdjustUnit 105, 106, 246 or 249; density with
                    // 105 shows it, density with 93 does not.
                    if (arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 105 ||
                        arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 106 ||
                        arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 246 ||
                        arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 249)
                        bPercentSolidVisible = true;
                    break;
                // weighScale checks the same four density codes.
                case (int)Applications.weighScale:
                    if (arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 105 ||
                        arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 106 ||
                        arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 246 ||
                        arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 249)
                        bPercentSolidVisible = true;
                    break;
                default:
                    break;
            }

            return bPercentSolidVisible;
        }
        #endregion

        #region TempCompVisible
        /// <summary>
        /// Sichtbarkeit der Temperaturkompensation auf Seite "Parameter"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("IsApplication")]
        public bool TempCompVisible(DtmMethodArgument arg)
        {
            bool TempCompVisible = true;
            // Temperature compensation is offered for density and massFlow, the same pair
            // InpTemperatureVisible tests.
            TempCompVisible = IsApplication(
                arg,
                Applications.density,
                Applications.massFlow);

            return TempCompVisible;
        }
        #endregion

        #region DampingVisible
        /// <summary>
        /// Ist die Dämpfung sichtbar?
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("")]
        [UsedVariables("ApplicationTypeSel,SsSlaveOutput,WeighScaleSumSlaveOutput")]
        [UsedFunctions("")]
        public bool DampingVisible(DtmMethodArgument arg)
        {
            // Visible unless the application is pointLevel or xRayAlarm, or a summation slave
            // whose output selector is 0.
            bool bDampingVisible = true;

            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.pointLevel:
                case (int)Applications.xRayAlarm:
                    bDampingVisible = false;
                    break;
                case (int)Applications.summationSlave:
                    // summationSlave checks SsSlaveOutput and weighScaleSumSlave checks
                    // WeighScaleSumSlaveOutput; 0 hides the damping and any other value keeps it.
                    if (arg.Variables.GetVariable("SsSlaveOutput").ValueInt == 0)
                        bDampingVisible = false;
                    break;
                case (int)Applications.weighScaleSumSlave:
                    if (arg.Variables.GetVariable("WeighScaleSumSlaveOutput").ValueInt == 0)
                        bDampingVisible = false;
                    break;
                default:
                    bDampingVisible = true;
                    break;
            }

            return bDampingVisible;
        }
        #endregion

        #region MinMaxCurrentVisible
        /// <summary>
        /// Auswahl ob landeWerte generiert werden dürfen oder nicht
        /// Benötig für den ComboControl welches die neuen Minimal- oder Maximalstromwerte abzweigt und entgegen nimmt
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("ApplicationTypeSel")]
        [DtmFunction("")]
        [UsedFunctions("")]
        public bool MinMaxCurrentVisible(DtmMethodArgument arg)
        {
            bool bMinMaxCurrentVisible = true;

            // Hides the min/max current values for pointLevel and xRayAlarm; every other
            // application keeps the default true.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.pointLevel:
                case (int)Applications.xRayAlarm:
                    bMinMaxCurrentVisible = false;
                    break;
                default:
                    break;
            }

            return bMinMaxCurrentVisible;
        }
        #endregion

        #region OutputVisible

        
        /// <summary>
        /// Sichtbarkeit der Ausgänge auf der Seite "Anwendung"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        
        [DtmFunction("")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool OutputVisible(DtmMethodArgument arg)
        {
            // Defaults to true, so an application in neither list still shows its outputs.
            bool OutputVisible = true;
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.density:
                case (int)Applications.level:
                case (int)Applications.pointLevel:
                case (int)Applications.massFlow:
                case (int)Applications.xRayAlarm:
                case (int)Applications.weighScale:
                    OutputVisible = true;
                    break;

                case (int)Applications.summationSlave:
                case (int)Applications.weighScaleSumSlave:
                case (int)Applications.vaporCompensation:
                case (int)Applications.stdSlave:
                    // The selected value is cast back to Applications and passed to
                    // GetSlaveOutput, which decides visibility for these four applications.
                    OutputVisible = GetSlaveOutput((Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt, arg);
                    break;
                default:
                    break;
            }

            return OutputVisible;
        }


        #endregion

        #region CurrentOutputXRayVisible
        /// <summary>
        /// Sichtbarkeit der Stromausgangsparameter bei XRay ausblenden
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("")]
        [UsedFunctions("IsApplication")]
        public bool CurrentOutputXRayVisible(DtmMethodArgument arg)
        {
            bool CurrentOutputXRayVisible = true;

            // Current output parameters show for density, level, massFlow and weighScale; every
            // other application, xRayAlarm included, hides them.
            CurrentOutputXRayVisible = IsApplication(
                arg,
                Applications.density,
                Applications.level,
                Applications.massFlow,
                Applications.weighScale);


            return CurrentOutputXRayVisible;
        }
        #endregion
        #region RelayVisible
        /// <summary>
        /// Sichtbarkeit des Relais innerhalb des Sichtfenters "Relais" auf der Seite "Ausgang"
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("Bei Fremdstrahlungsalarm soll das Relais nicht parametrierbar sein")]
        [UsedFunctions("IsApplication")]
        public bool RelayVisible(DtmMethodArgument arg)
        {
            bool RelayVisible = true;

            // Negates the xRayAlarm test, so every application except xRayAlarm may configure the
            // relay.
            RelayVisible = !IsApplication(
                arg,
                Applications.xRayAlarm);

            return RelayVisible;
        }
        #endregion

        #region TotalizerVisible
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("IsApplication")]   
        public override bool TotalizerVisible(DtmMethodArgument arg)
        {
            bool StatusTotalizerVisible = true;

            // The totalizer is shown for massFlow, weighScale and weighScaleSumSlave only.
            StatusTotalizerVisible = IsApplication(
                arg,
                Applications.massFlow,
                Applications.weighScale,
                Applications.weighScaleSumSlave);

            return StatusTotalizerVisible;
        }
        #endregion

        #region NullRateVisible
        /// <summary>
        /// Sichtbarkeit der Ausgangsparameter für Nullratenermittlung
        /// Seite "Ausgang" 
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("Seite Nullratenermittlung soll nur bei WeighScale sichtbar sein")]
        [UsedFunctions("IsApplication")]
        public bool NullRateVisible(DtmMethodArgument arg)
        {
            bool NullRateVisible = true;

            // The NullRate output parameters are shown for weighScale and weighScaleSumSlave only.
            NullRateVisible = IsApplication(
                arg,
                Applications.weighScale,
                Applications.weighScaleSumSlave);

            return NullRateVisible;
        }
        #endregion
       
        #region DeviceMemoryStorageVisible
        [UsedFunctions("IsCompatibleVersion")]
        [DtmFunction("Gerätespeicher erst ab der Version 1.08.0.0 verfügbar")]
        [UsedVariables("")]
        public bool DeviceMemoryStorageVisible(DtmMethodArgument arg)
        {
            bool DeviceMemoryStorageVisible = false;

            // Shown only when IsCompatibleVersion accepts "H" for the current variables.
            if (IsCompatibleVersion("H",arg.Variables))
                DeviceMemoryStorageVisible = true;

            return DeviceMemoryStorageVisible;
        }
        #endregion

        #region ErrorOverviewPos2Visible
        /// <summary>
        /// Wenn "Gerätespeicher" angezeigt wird dann soll "Gerätestatus" nicht angezeigt werden
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Gerätestatus direkt unter Diagnose(Pos2) bis Version 1.08.0.0 verfügbar")]
        [UsedVariables("")]
        [UsedFunctions("IsCompatibleVersion")]
        public bool ErrorOverviewPos2Visible(DtmMethodArgument arg)
        {
            bool ErrorOverviewPos2Visible = true;

            // Runs the same check as DeviceMemoryStorageVisible with the opposite result, so for a
            // given device only one of the two entries is shown.
            if (IsCompatibleVersion("H", arg.Variables))
                ErrorOverviewPos2Visible = false;

            return ErrorOverviewPos2Visible;
        }
        #endregion

        #region DeviceTagVisible
        [DtmFunction("Messstellenname soll nur bei HART u. Profibus sichtbar sein ")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public bool DeviceTagVisible(DtmMethodArgument arg)
        {
            bool DeviceTagVisibleStatus = true;

            // The bus type is taken from the device type id in arg.Context through
            // ZalvarenSubDeviceId; only BusTypes.ff hides the tag, and every other bus type keeps
            // it visible.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

            switch (subDevId.BusType)
            {
                case ZalvarenSubDeviceId.BusTypes.ff:
                    DeviceTagVisibleStatus = false;
                    break;
                default:
                    break;
            }
            
            return DeviceTagVisibleStatus;
        }
        #endregion
    }
}
