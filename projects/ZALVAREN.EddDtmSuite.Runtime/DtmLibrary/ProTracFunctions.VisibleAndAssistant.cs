/*
 * Decides, from instance variables read through each DtmMethodArgument, whether dialog and
 * assistant elements are shown, and manages which inputs and slave addresses the selected
 * application may use. Most members read the integer value of ApplicationTypeSel, cast it to or
 * compare it with Applications, and return a bool from a switch with a fallback result. Some
 * checks are built from others: AdjustmentNoteVisible combines three adjustment checks, and the
 * assistant checks defer to GetSlaveOutput. Slave lookups run from GetSlaveUsage through
 * SlaveIndexInList into GetInputListName and GetSlaveInputCount. ChangeApplication writes
 * ApplicationTypeSel before anything else and then resets option and input variables to their
 * defaults.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class ProTracFunctions : PlicsMethods
    {
        #region Dialog-Pages

        #region BASE
        /// <summary>
        /// Anzeigen, wenn bei MassFlow-Anwendung der gewählte Eingang auf 'Digital Input' steht
        /// </summary>
        [DtmFunction("Anzeigen, wenn bei MassFlow-Anwendung der gewählte Eingang auf 'Digital Input' steht")]
        [UsedVariables("InpFlow")]
        [UsedFunctions("")]
        public bool FlowDigitalInputVisible(DtmMethodArgument arg)
        {
            // Visible only when InpFlow holds exactly 2. Any other value hides the element,
            // including 1, which is what ChangeApplication writes for a new massFlow application,
            // so the element stays hidden after such a change until InpFlow is set to 2.
            bool ret = true;

            if (arg.Variables.GetVariable("InpFlow").ValueInt != 2) ret = false;

            return ret;
        }
        #endregion

        #region DISPLAY

        /// <summary>
        /// Temperatureinheiten auf der Seite Display nur anzeigen, wenn
        /// Temperatur als Anzeigewert ausgewählt ist
        /// </summary>
        [DtmFunction("Temperatureinheiten auf der Seite Display nur anzeigen, wenn Temperatur als Anzeigewert ausgewählt ist")]
        [UsedVariables("DisplayValueSel")]
        [UsedFunctions("")]
        public bool DisplayTempUnitVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // Only the selections 5 and 10 show the units. GetVariable is called once per
            // comparison, and || skips the second call when the first value is already 5.
            if ((arg.Variables.GetVariable("DisplayValueSel").ValueInt == 5) ||
               (arg.Variables.GetVariable("DisplayValueSel").ValueInt == 10))
                ret = true;
            return ret;
        }
        #endregion

        #region ADJUSTMENT
        /// <summary>
        /// Anzeige der Parameter auf Seite Abgleich
        /// </summary>
        [DtmFunction("Anzeige der Parameter auf Seite Abgleich")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool AdjustmentDensityElementsVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // Density, mass flow and vapor compensation share these fields. Every other
            // application, including values not in Applications, leaves ret false.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.density:
                case (int)Applications.massFlow:
                case (int)Applications.vaporCompensation:
                    ret = true;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Anzeige der Parameter auf Seite Abgleich
        /// </summary>
        [DtmFunction("Anzeige der Parameter auf Seite Abgleich")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool AdjustmentLevelElementsVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // Only level and summationSlave show the level fields. The sets in the three
            // adjustment checks do not overlap, so at most one group is visible at a time.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.level:
                case (int)Applications.summationSlave:
                    ret = true;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Anzeige der Parameter auf Seite Abgleich
        /// </summary>
        [DtmFunction("Anzeige der Parameter auf Seite Abgleich")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool AdjustmentWeighScaleElementsVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // Covers the weigh scale and its summation slave. Other applications leave ret false.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.weighScale:
                case (int)Applications.weighScaleSumSlave:
                    ret = true;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Anzeige der zusätzlichen Note auf Seite Abgleich
        /// </summary>
        [DtmFunction("Anzeige der zusätzlichen Note auf Seite Abgleich")]
        [UsedVariables("")]
        [UsedFunctions("AdjustmentLevelElementsVisible,AdjustmentDensityElementsVisible,AdjustmentWeighScaleElementsVisible")]
        public bool AdjustmentNoteVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // The note is shown when any of the three groups is shown: level, summationSlave,
            // density, massFlow, vaporCompensation, weighScale or weighScaleSumSlave. pointLevel,
            // xRayAlarm and stdSlave get no note. || stops at the first true, so for level only
            // the first check runs.
            if (AdjustmentLevelElementsVisible(arg) || AdjustmentDensityElementsVisible(arg) || AdjustmentWeighScaleElementsVisible(arg))
                ret = true;
            return ret;
        }

        /// <summary>
        /// Anzeige der Parameter für den DeltaI auf Seite Abgleich
        /// </summary>
        [DtmFunction("Anzeige der Parameter für den DeltaI auf Seite Abgleich")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool PointLevelAdj1PointVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // Point level and the standardization slave are the two applications that use the
            // single-point DeltaI fields.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.pointLevel:
                case (int)Applications.stdSlave:
                    ret = true;
                    break;
            }
            return ret;
        }
        #endregion

        #region HART-FUNKTIONEN
        /// <summary>
        /// HART-Geraet angeschlossen
        /// </summary>
        [DtmFunction("HART-Geraet angeschlossen")]
        [UsedVariables("")]
        [UsedFunctions("IsHartDevice")]
        public bool IsHARTDevice(DtmMethodArgument arg)
        {
            bool ret = false;
            // A new sub-device id object is built from the context's DeviceTypeId on every call,
            // and its own HART check decides the result.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            if (subDevId.IsHartDevice()) ret = true;
            return ret;
        }


        /// <summary>
        /// Parameter HART Message anzeigen?
        /// </summary>
        [DtmFunction("Parameter HART Message anzeigen?")]
        [UsedVariables("")]
        [UsedFunctions("IsConnectedViaHart")]
        public bool HARTMessageVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // All three conditions must hold: a HART connection, communication possible, and
            // CheckUserLevel accepting the ServiceAndEngineeringTools level name. && stops at the
            // first false, so the context is not queried when IsConnectedViaHart already fails.
            if ((IsConnectedViaHart(arg)) && (arg.Context.CommunicationPossible)
                && arg.Context.CheckUserLevel(DtmContext.DtmUsers.ServiceAndEngineeringTools.ToString()))
                ret = true;
            return ret;
        }
        #endregion

        #region ASSISTANT

        /// <summary>
        /// Anzeige der Seite Abgleich im Assistent
        /// </summary>
        [DtmFunction("Anzeige der Seite Abgleich im Assistent")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("GetSlaveOutput")]
        public bool AssiAdjustmentVisible(DtmMethodArgument arg)
        {
            bool ret = true;
            // Hidden for pointLevel, xRayAlarm and stdSlave. The three slave-type applications
            // follow their slave-output flag. Example: summationSlave with SsSlaveOutput 0 returns
            // false, and with SsSlaveOutput 1 it returns true. Every other application shows the
            // page.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.pointLevel:
                case (int)Applications.xRayAlarm:
                case (int)Applications.stdSlave:
                    ret = false;
                    break;
                case (int)Applications.summationSlave:
                    ret = GetSlaveOutput(Applications.summationSlave, arg);
                    break;
                case (int)Applications.weighScaleSumSlave:
                    ret = GetSlaveOutput(Applications.weighScaleSumSlave, arg);
                    break;
                case (int)Applications.vaporCompensation:
                    ret = GetSlaveOutput(Applications.vaporCompensation, arg);
                    break;
                default:
                    ret = true;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Anzeige der Seite Abgleich im Assistent
        /// </summary>
        [DtmFunction("Anzeige der Seite Abgleich im Assistent")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("GetSlaveOutput")]
        public bool AssiAdjustmentLinearizationVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // Summation slave, vapor compensation and X-ray alarm follow their slave-output flags,
            // unlike AssiAdjustmentVisible, which always hides xRayAlarm. Both weigh scale
            // variants, pointLevel and stdSlave are hidden. Level, density, massFlow and unlisted
            // values fall to the default and are visible.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.summationSlave:
                    ret = GetSlaveOutput(Applications.summationSlave, arg);
                    break;
                case (int)Applications.vaporCompensation:
                    ret = GetSlaveOutput(Applications.vaporCompensation, arg);
                    break;
                case (int)Applications.xRayAlarm:
                    ret = GetSlaveOutput(Applications.xRayAlarm, arg);
                    break;
                case (int)Applications.weighScaleSumSlave:
                case (int)Applications.weighScale:
                case (int)Applications.pointLevel:
                case (int)Applications.stdSlave:
                    ret = false;
                    break;
                default:
                    ret = true;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Anzeige der Seite Abgleich im Assistent
        /// </summary>
        [DtmFunction("Anzeige der Seite Abgleich im Assistent")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool AssiAdjustmentPointVisible(DtmMethodArgument arg)
        {
            bool ret = false;

            // True only for xRayAlarm and pointLevel, the two applications that are hidden from
            // the linearization-based adjustment shown elsewhere or use a point adjustment.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.xRayAlarm:
                    ret = true;
                    break;
                case (int)Applications.pointLevel:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Anzeige der Einheitenliste im Abgleichfenster
        /// </summary>
        [DtmFunction("Anzeige der Einheitenliste im Abgleichfenster")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool AdjDeviceUnitVisible(DtmMethodArgument arg)
        {
            bool ret = true;

            // Hidden for the same three applications that AssiAdjustmentVisible always hides, so
            // the unit list never appears for pointLevel, xRayAlarm or stdSlave.
            switch (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case (int)Applications.pointLevel:
                case (int)Applications.xRayAlarm:
                case (int)Applications.stdSlave:
                    ret = false;
                    break;
            }

            return ret;
        }
        #endregion

        #region DAMPING
        /// <summary>
        /// Anzeige der Integrationszeit bei Einstellung 'Manuell'
        /// </summary>
        [DtmFunction("Anzeige der Integrationszeit bei Einstellung 'Manuell'")]
        [UsedVariables("DampingFilterType")]
        [UsedFunctions("")]
        public bool IntegTimeVisible(DtmMethodArgument arg)
        {
            bool ret = true;

            // Only a DampingFilterType of 1 hides the integration time. Every other value,
            // including 0, shows it.
            if (arg.Variables.GetVariable("DampingFilterType").ValueInt == 1) ret = false;

            return ret;
        }

        /// <summary>
        /// Anzeige der Schleichmengenunterdrückung bei Bandwaagen-Anwendungen
        /// </summary>
        [DtmFunction("Anzeige der Integrationszeit bei Einstellung 'Manuell'")]
        [UsedVariables("")]
        [UsedFunctions("IsApplication")]
        public bool LowFlowSuppressionVisible(DtmMethodArgument arg)
        {
            bool ret = true;

            // The initial true is overwritten. The result is IsApplication's answer, true only for
            // weighScale and weighScaleSumSlave.
            ret = IsApplication(arg, new Applications[] { Applications.weighScale, Applications.weighScaleSumSlave });

            return ret;
        }

        /// <summary>
        /// Anzeige der Dithering-Eigenschaften bei Einstellung Dithering
        /// </summary>
        [DtmFunction("Anzeige der Dithering-Eigenschaften bei Einstellung Dithering")]
        [UsedVariables("XRayAlarmIndication")]
        [UsedFunctions("IsZalvarenService")]
        public bool XRayDitherVisible(DtmMethodArgument arg)
        {
            bool ret = true;
            // The service check is called on the function set registered for the context's
            // FunctionNameSpace, not on this instance.
            DtmMethodsBase dmb = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

            // Both checks can only clear ret. The properties show only when the namespace's
            // service check passes and XRayAlarmIndication is anything other than 1.
            if (!dmb.IsZalvarenService(arg)) ret = false;

            if (arg.Variables.GetVariable("XRayAlarmIndication").ValueInt == 1) ret = false;

            return ret;
        }
        #endregion

        /// <summary>
        /// Konfigurationsseite existiert für ProTrac nicht
        /// </summary>
        [DtmFunction("Konfigurationsseite existiert für ProTrac nicht")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public override bool ConfigPageVisible(DtmContext context)
        {
            // Always false, whatever the context holds, so the configuration page is never offered
            // by this class.
            return false;
        }


        #region DATA-COLLECT
        /// <summary>
        /// Anzeige der Einlesezeiten bei DataCollectMode = manuell
        /// </summary>
        [DtmFunction("Anzeige der Einlesezeiten bei DataCollectMode = manuell")]
        [UsedVariables("DataCollectMode")]
        [UsedFunctions("")]
        public bool DataCollectTimeVisible(DtmMethodArgument arg)
        {
            bool ret = true;
            // DataCollectMode 1 hides the times, and DataCollectTargetAccuracyVisible hides its
            // field on mode 0. For modes 0 and 1 exactly one of the two fields is visible, and any
            // other mode value shows both.
            if (arg.Variables.GetVariable("DataCollectMode").ValueInt == 1) ret = false;
            return ret;
        }

        /// <summary>
        /// Anzeige der gewünschten Genauigkeit bei DataCollectMode = automatisch
        /// </summary>
        [DtmFunction("Anzeige der gewünschten Genauigkeit bei DataCollectMode = automatisch")]
        [UsedVariables("DataCollectMode")]
        [UsedFunctions("")]
        public bool DataCollectTargetAccuracyVisible(DtmMethodArgument arg)
        {
            bool ret = true;
            // Mirror of DataCollectTimeVisible. Mode 0 hides the accuracy field, and every other
            // value shows it.
            if (arg.Variables.GetVariable("DataCollectMode").ValueInt == 0) ret = false;
            return ret;
        }
        #endregion

        #region STANDARDIZATION
        /// <summary>
        /// Anzeige der Density-Elemente auf der Seite Istwertkorrektur (manuell)
        /// </summary>
        [DtmFunction("Anzeige der Density-Elemente auf der Seite Istwertkorrektur (manuell)")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("CheckForDensityApp,IsCompatibleVersion,StandardizationVisible")]
        public bool StandardizationValueDensityVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // The raw integer is cast to Applications without a range check. An unlisted value
            // simply fails CheckForDensityApp. All three conditions must be true. The version
            // check with "B" runs only for density-type applications, and StandardizationVisible
            // runs only when that check also passes.
            if (CheckForDensityApp(
                (Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt) &&
                IsCompatibleVersion("B", arg.Variables) &&
                StandardizationVisible(arg))
                ret = true;
            return ret;
        }
        #endregion

        #region WEIGHSCALE-ADJUSTMENT
        /// <summary>
        /// Anzeige der Kalibrierinformation bei Bandwaage mit vorhandenen Kalibrierpunkten
        /// </summary>
        [DtmFunction("Anzeige der Density-Elemente auf der Seite Istwertkorrektur (manuell)")]
        [UsedVariables("ApplicationTypeSel,WeighCalibrationPoints")]
        [UsedFunctions("")]
        public bool AdjustCalInfoVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // True only for weighScale itself, not weighScaleSumSlave, and only with more than
            // zero calibration points. A count of 0 or below hides the information.
            if (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScale)
                if (arg.Variables.GetVariable("WeighCalibrationPoints").ValueInt > 0)
                    ret = true;
            return ret;
        }
        #endregion

        #region SPECIAL
        /// <summary>
        /// Anzeige der max. Dampfdichtekompensation auf der Seite Spezialparameter
        /// </summary>
        [DtmFunction("Anzeige der max. Dampfdichtekompensation auf der Seite Spezialparameter")]
        [UsedVariables("ApplicationTypeSel,OptVaporcomp")]
        [UsedFunctions("")]
        public bool VaporGainMaxVisible(DtmMethodArgument arg)
        {
            bool ret = false;
            // Needs the level application and a nonzero OptVaporcomp. ChangeApplication resets
            // OptVaporcomp to 0, so this is false right after any application change.
            if (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.level &&
            arg.Variables.GetVariable("OptVaporcomp").ValueInt != 0)
                ret = true;
            return ret;
        }
        #endregion
        #endregion

        #region allgemeine Funktionen
        /// <summary>
        /// Tests whether the current application is one of apps. It stops at the first match, and
        /// an empty apps array returns false. Because apps is a params array, callers may pass the
        /// values singly or as an array, as LowFlowSuppressionVisible does. A null array throws at
        /// apps.Length.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public bool IsApplication(DtmMethodArgument arg, params Applications[] apps)
        {
            // ApplicationTypeSel is read once before the loop rather than on every comparison.
            int application = arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;

            bool ret = false;
            for (int i = 0; i < apps.Length; i++)
                if (application == (int)apps[i])
                {
                    ret = true;
                    break;
                }

            return ret;
        }
        #endregion

        #region APPLICATION-INPUT
        /// <summary>
        /// Auswahl der möglichen Slaves
        /// </summary>
        [DtmFunction("Auswahl der möglichen Slaves")]
        [UsedVariables("ApplicationTypeSel,ApprovalSil")]
        [UsedFunctions("IsCompatibleVersion")]
        public bool IsPossibleInputForApplication(DtmMethodArgument arg, InputTypes inp)
        {
            // Starts false. Any application without a case below, such as xRayAlarm,
            // vaporCompensation, stdSlave or weighScaleSumSlave, allows no input, and so does any
            // input type not named in a case.
            bool ret = false;
            string deviceTypeId = arg.Context.DeviceTypeId;
            Applications application = (Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;
            // An ApprovalSil of 0 is required for every branch, except the soliAndFiber level
            // branch, which allows summation alone when the value is nonzero.
            int sil = arg.Variables.GetVariable("ApprovalSil").ValueInt;

            switch (application)
            {
                // Density accepts auto-standardization, X-ray and temperature inputs, and only
                // when ApprovalSil is 0.
                case Applications.density:
                    if (sil == 0)
                    {
                        switch (inp)
                        {
                            case InputTypes.autoStandardize:
                            case InputTypes.xRay:
                            case InputTypes.temperature:
                                ret = true;
                                break;
                        }
                    }
                    break;
                // A summation slave may only take an auto-standardization input.
                case Applications.summationSlave:
                    if (sil == 0)
                    {
                        switch (inp)
                        {
                            case InputTypes.autoStandardize:
                                ret = true;
                                break;
                        }

                    }
                    break;
                case Applications.massFlow:
                    if (sil == 0)
                    {
                        switch (inp)
                        {
                            case InputTypes.autoStandardize:
                                // For mass flow, auto-standardization also needs version "B" to
                                // pass IsCompatibleVersion. X-ray, temperature and flow need no
                                // version check.
                                if (IsCompatibleVersion("B", arg.Variables)) ret = true;
                                break;
                            case InputTypes.xRay:
                            case InputTypes.temperature:
                            case InputTypes.flow:
                                ret = true;
                                break;
                        }
                    }
                    break;
                case Applications.weighScale:
                    if (sil == 0)
                    {
                        switch (inp)
                        {
                            case InputTypes.summation:
                            case InputTypes.xRay:
                            case InputTypes.processSpeed:
                                ret = true;
                                break;
                            // Moisture input for the weigh scale also needs version "H".
                            // Summation, X-ray and process speed need only ApprovalSil 0.
                            case InputTypes.moist:
                                if (IsCompatibleVersion("H", arg.Variables))
                                    ret = true;
                                break;
                        }
                    }
                    break;
                case Applications.pointLevel:
                    if (sil == 0)
                    {
                        switch (inp)
                        {
                            // Point level accepts the X-ray input only.
                            case InputTypes.xRay:
                                ret = true;
                                break;
                        }
                    }
                    break;
                case Applications.level:
                    // For level, the device class derived from DeviceTypeId decides the input set.
                    // A class that is neither mini nor soliAndFiber gets no inputs at all.
                    ProtracDeviceClass protracDevClass = GetDeviceClass(deviceTypeId);
                    if (protracDevClass == ProtracDeviceClass.mini && sil == 0)
                    {
                        // The else below belongs to this version check, not to the device-class
                        // test. On a mini device, X-ray is always allowed and vapor only with
                        // version "F".
                        if (IsCompatibleVersion("F", arg.Variables))
                            switch (inp)
                            {
                                case InputTypes.xRay:
                                case InputTypes.vapor:
                                    ret = true;
                                    break;
                            }
                        else
                            switch (inp)
                            {
                                case InputTypes.xRay:
                                    ret = true;
                                    break;
                            }
                    }
                    if (protracDevClass == ProtracDeviceClass.soliAndFiber)
                    {
                        if (sil == 0)
                        {
                            // On soliAndFiber with ApprovalSil 0, summation, auto-standardization
                            // and X-ray are allowed, and vapor is added with version "F". With any
                            // other ApprovalSil value only summation is allowed. Example:
                            // soliAndFiber, ApprovalSil 1, inp xRay gives false, while inp
                            // summation gives true.
                            if (IsCompatibleVersion("F", arg.Variables))
                                switch (inp)
                                {
                                    case InputTypes.summation:
                                    case InputTypes.autoStandardize:
                                    case InputTypes.xRay:
                                    case InputTypes.vapor:
                                        ret = true;
                                        break;
                                }
                            else
                                switch (inp)
                                {
                                    case InputTypes.summation:
                                    case InputTypes.autoStandardize:
                                    case InputTypes.xRay:
                                        ret = true;
                                        break;
                                }
                        }
                        else
                            switch (inp)
                            {
                                case InputTypes.summation:
                                    ret = true;
                                    break;
                            }
                    }
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Marks an input as required for the current application. Only two pairs are required:
        /// flow for massFlow and processSpeed for weighScale. It does not look at ApprovalSil, the
        /// device class or the version.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public bool IsMandatoryInputForApplication(DtmMethodArgument arg, InputTypes inp)
        {
            bool ret = false;
            // The raw ApplicationTypeSel value is cast to Applications. Values without a case
            // return false.
            switch ((Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
            {
                case Applications.massFlow:
                    switch (inp)
                    {
                        case InputTypes.flow:
                            ret = true;
                            break;
                    }
                    break;
                case Applications.weighScale:
                    switch (inp)
                    {
                        case InputTypes.processSpeed:
                            ret = true;
                            break;
                    }
                    break;
            }

            return ret;
        }
        #endregion

        #region LINEBREAK
        /// <summary>
        /// Classifies an application as density-type. The eight listed applications return true;
        /// level, summationSlave and any other value return false. ChangeApplication uses this to
        /// choose between DensityAdjustUnit and LevelAdjustUnit, and
        /// StandardizationValueDensityVisible uses it as its first gate.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public bool CheckForDensityApp(Applications application)
        {
            switch (application)
            {
                case Applications.density:
                case Applications.pointLevel:
                case Applications.massFlow:
                case Applications.weighScale:
                case Applications.xRayAlarm:
                case Applications.stdSlave:
                case Applications.vaporCompensation:
                case Applications.weighScaleSumSlave:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Anwendung ändern und mit Defaultwerten vorbelegen
        /// </summary>
        [DtmFunction("Anwendung ändern und mit Defaultwerten vorbelegen")]
        [UsedVariables("ApplicationTypeSel,DeviceUnit,DensityAdjustUnit,LevelAdjustUnit,PvUnit,OptSummation,OptAutostandardize,InpAutostandardizeDig,OptVaporcomp,OptXRay,InpXRayDig,OptTempcomp,OptMoistcomp,InpMoist,InpFlow,InpProcessSpeed")]
        [UsedFunctions("IsCompatibleVersion")]
        public void ChangeApplication(DtmMethodArgument arg, Applications newApplication)
        {
            // ApplicationTypeSel is written and marked offline-changed first, so any read of it
            // later in this method sees newApplication.
            arg.Variables.GetVariable("ApplicationTypeSel").ValueInt = (int)newApplication;
            arg.Variables.GetVariable("ApplicationTypeSel").SetOfflineChanged();

            // DeviceUnit is copied from the adjust unit of the new application's family before
            // PvUnit is derived from it. DeviceUnit itself is not marked offline-changed here.
            if (CheckForDensityApp(newApplication))
                arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("DensityAdjustUnit").ValueInt;
            else
                arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("LevelAdjustUnit").ValueInt;

            // PvUnit goes through ChangeVariable, using the string form of GetProcessValueUnit's
            // result and the argument's ParameterList, instead of a direct ValueInt write like the
            // other variables.
            ChangeVariable("PvUnit", GetProcessValueUnit(arg).ToString(), arg, arg.ParameterList);

            // Summation, auto-standardization, vapor, X-ray and temperature options and their
            // digital-input flags all return to 0 and are marked offline-changed. With every
            // option at 0, GetSlaveInputCount and GetInputCount report no inputs, so
            // SlaveIndexInList finds no address from the old application.
            arg.Variables.GetVariable("OptSummation").ValueInt = 0;
            arg.Variables.GetVariable("OptSummation").SetOfflineChanged();
            arg.Variables.GetVariable("OptAutostandardize").ValueInt = 0;
            arg.Variables.GetVariable("OptAutostandardize").SetOfflineChanged();
            arg.Variables.GetVariable("InpAutostandardizeDig").ValueInt = 0;
            arg.Variables.GetVariable("InpAutostandardizeDig").SetOfflineChanged();

            arg.Variables.GetVariable("OptVaporcomp").ValueInt = 0;
            arg.Variables.GetVariable("OptVaporcomp").SetOfflineChanged();

            arg.Variables.GetVariable("OptXRay").ValueInt = 0;
            arg.Variables.GetVariable("OptXRay").SetOfflineChanged();
            arg.Variables.GetVariable("InpXRayDig").ValueInt = 0;
            arg.Variables.GetVariable("InpXRayDig").SetOfflineChanged();

            arg.Variables.GetVariable("OptTempcomp").ValueInt = 0;
            arg.Variables.GetVariable("OptTempcomp").SetOfflineChanged();

            // Moisture settings are only reset when version "H" passes and IsNotSIL holds.
            // Otherwise they keep their previous values.
            if (IsCompatibleVersion("H", arg.Variables) && IsNotSIL(arg))
            {
                arg.Variables.GetVariable("OptMoistcomp").ValueInt = 0;
                arg.Variables.GetVariable("OptMoistcomp").SetOfflineChanged();
                arg.Variables.GetVariable("InpMoist").ValueInt = 0;
            }

            // InpFlow becomes 1 for massFlow and 0 for every other application, and it is marked
            // offline-changed in both cases.
            if (newApplication == Applications.massFlow)
                arg.Variables.GetVariable("InpFlow").ValueInt = 1;
            else
                arg.Variables.GetVariable("InpFlow").ValueInt = 0;
            arg.Variables.GetVariable("InpFlow").SetOfflineChanged();
            // Process speed input goes back to 0 for every application, weighScale included.
            arg.Variables.GetVariable("InpProcessSpeed").ValueInt = 0;
            arg.Variables.GetVariable("InpProcessSpeed").SetOfflineChanged();
        }

        /// <summary>
        /// Ermittelt zu einem Anwendungstyp die dazugehörige Inputlist
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public string GetInputListName(Applications slaveApplication)
        {
            // An empty name means the application has no address list. SlaveIndexInList tests for
            // it and skips the search.
            string inputListName = "";

            switch (slaveApplication)
            {
                case Applications.xRayAlarm:
                    inputListName = "InpXRayAddr";
                    break;

                case Applications.vaporCompensation:
                    inputListName = "InpVaporcompAddr";
                    break;

                case Applications.stdSlave:
                    inputListName = "InpAutostandardizeAddr";
                    break;

                case Applications.summationSlave:
                    inputListName = "InpSummationAddr";
                    break;

                // The weigh scale sum slave shares the summation address list with summationSlave,
                // so both resolve to the same variable.
                case Applications.weighScaleSumSlave:
                    inputListName = "InpSummationAddr";
                    break;
            }

            return inputListName;
        }

        /// <summary>
        /// Maximale Anzahl der Eingänge für eine bestimmte Verwendung
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("GetInputListName")]
        public int GetInputListMaxCount(Applications slaveApplication, InstanceVariables variables)
        {
            int ret = 0;

            // Counts every element of the array variable named by GetInputListName. This is the
            // list's capacity, not how many entries are configured, which GetInputCount gives. If
            // the named variable is not an InstanceVariableArray, the as cast yields null and
            // reading Variables throws NullReferenceException.
            ret = (variables.GetVariable(GetInputListName(slaveApplication)) as InstanceVariableArray).Variables.Count;

            return ret;
        }

        /// <summary>
        /// Anzahl der Eingänge für eine bestimmte Verwendung (mit Digitaleingang)
        /// </summary>
        [DtmFunction("Anzahl der Eingänge für eine bestimmte Verwendung (mit Digitaleingang)")]
        [UsedVariables("InpXRayDig,OptXRay,OptVaporcomp,InpAutostandardizeDig,OptAutostandardize,OptSummation")]
        [UsedFunctions("")]
        public int GetInputCount(Applications slaveApplication, InstanceVariables variables)
        {
            int ret = 0;

            // For X-ray and auto-standardization, a nonzero digital-input flag adds one entry to
            // the option count. Example: OptXRay 2 with InpXRayDig 1 gives 3, and with InpXRayDig
            // 0 gives 2. Vapor and both summation kinds return their option count unchanged. Any
            // other application returns 0.
            switch (slaveApplication)
            {
                case Applications.xRayAlarm:
                    if (variables.GetVariable("InpXRayDig").ValueInt == 0)
                        ret = variables.GetVariable("OptXRay").ValueInt;
                    else
                        ret = variables.GetVariable("OptXRay").ValueInt + 1;
                    break;

                case Applications.vaporCompensation:
                    ret = variables.GetVariable("OptVaporcomp").ValueInt;
                    break;

                case Applications.stdSlave:
                    if (variables.GetVariable("InpAutostandardizeDig").ValueInt == 0)
                        ret = variables.GetVariable("OptAutostandardize").ValueInt;
                    else
                        ret = variables.GetVariable("OptAutostandardize").ValueInt + 1;
                    break;

                case Applications.summationSlave:
                    ret = variables.GetVariable("OptSummation").ValueInt;
                    break;

                case Applications.weighScaleSumSlave:
                    ret = variables.GetVariable("OptSummation").ValueInt;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// Anzahl der Slaves für eine bestimmte Verwendung (ohne Digitaleingang)
        /// </summary>
        [DtmFunction("Anzahl der Slaves für eine bestimmte Verwendung (ohne Digitaleingang)")]
        [UsedVariables("OptXRay,OptVaporcomp,OptAutostandardize,OptSummation")]
        [UsedFunctions("")]
        public int GetSlaveInputCount(Applications slaveApplication, InstanceVariables variables)
        {
            int ret = 0;

            // Same mapping as GetInputCount, but the digital input is never added, so only slave
            // addresses are counted. Example: OptXRay 2 with InpXRayDig 1 gives 2, not 3.
            switch (slaveApplication)
            {
                case Applications.xRayAlarm:
                    ret = variables.GetVariable("OptXRay").ValueInt;
                    break;

                case Applications.vaporCompensation:
                    ret = variables.GetVariable("OptVaporcomp").ValueInt;
                    break;

                case Applications.stdSlave:
                    ret = variables.GetVariable("OptAutostandardize").ValueInt;
                    break;

                case Applications.summationSlave:
                    ret = variables.GetVariable("OptSummation").ValueInt;
                    break;

                case Applications.weighScaleSumSlave:
                    ret = variables.GetVariable("OptSummation").ValueInt;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returns how many entries of a named array parameter are in use. Unknown names return 0.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("TempCompPoints,TempCompApiPoints")]
        [UsedFunctions("GetInputCount")]
        public int GetArrayListCount(string listParName, InstanceVariables variables)
        {
            int ret = 0;

            // The temperature-compensation arrays use their stored point counts, and each pair of
            // names shares one count. Address lists go through GetInputCount, so they include the
            // digital input. InpSummationAddr always counts through summationSlave, which reads
            // the same OptSummation that weighScaleSumSlave would.
            switch (listParName)
            {
                case "TempCompDensity":
                case "TempCompTemp":
                    ret = variables.GetVariable("TempCompPoints").ValueInt;
                    break;
                case "TempCompApiDensity":
                case "TempCompApiCoeff":
                    ret = variables.GetVariable("TempCompApiPoints").ValueInt;
                    break;
                case "InpXRayAddr":
                    ret = GetInputCount(Applications.xRayAlarm, variables);
                    break;
                case "InpAutostandardizeAddr":
                    ret = GetInputCount(Applications.stdSlave, variables);
                    break;
                case "InpSummationAddr":
                    ret = GetInputCount(Applications.summationSlave, variables);
                    break;
            }

            return ret;
        }
        #endregion

        #region SLAVE-MANAGEMENT
        /// <summary>
        /// Finds which slave list holds an address and reports through multipleUse whether it
        /// appears more than once, either in several lists or twice in one list.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("ApplicationTypeSel")]
        [UsedFunctions("")]
        public Applications GetSlaveUsage(int address, ref bool multipleUse, InstanceVariables variables)
        {
            // mult is passed by ref to every SlaveIndexInList call, so a duplicate inside any
            // single list also sets it.
            bool mult = false;
            Applications retApp = Applications.undefined;
            // Lists are searched in a fixed order, X-ray, vapor, standardization, then summation.
            // A later hit overwrites retApp and flags multiple use if an earlier list already
            // matched. Example: address 5 in both the X-ray and vapor lists returns
            // vaporCompensation with multipleUse true.
            if (SlaveIndexInList(address, ref mult, variables, Applications.xRayAlarm) >= 0)
                retApp = Applications.xRayAlarm;
            if (SlaveIndexInList(address, ref mult, variables, Applications.vaporCompensation) >= 0)
            {
                if (retApp != Applications.undefined) mult = true;
                retApp = Applications.vaporCompensation;
            }
            if (SlaveIndexInList(address, ref mult, variables, Applications.stdSlave) >= 0)
            {
                if (retApp != Applications.undefined) mult = true;
                retApp = Applications.stdSlave;
            }
            // Summation addresses are only searched when the device's own application is level
            // (summationSlave) or weighScale (weighScaleSumSlave). Both read InpSummationAddr, but
            // the two conditions exclude each other, so that list is searched at most once.
            if (variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.level)
                if (SlaveIndexInList(address, ref mult, variables, Applications.summationSlave) >= 0)
                {
                    if (retApp != Applications.undefined) mult = true;
                    retApp = Applications.summationSlave;
                }
            if (variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScale)
                if (SlaveIndexInList(address, ref mult, variables, Applications.weighScaleSumSlave) >= 0)
                {
                    if (retApp != Applications.undefined) mult = true;
                    retApp = Applications.weighScaleSumSlave;
                }

            // multipleUse is written only here, after all searches, and it replaces whatever value
            // the caller passed in.
            multipleUse = mult;

            return retApp;
        }

        /// <summary>
        /// Turns GetSlaveUsage's answer into a dictionary text for display. An unused address gives
        /// an empty string.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public string GetSlaveUsageText(int address, DtmMethodArgument arg)
        {
            bool mult = false;
            string ret = "";
            // Each slave application maps to its own text key, both summation kinds share one key,
            // and undefined leaves ret empty.
            switch (GetSlaveUsage(address, ref mult, arg.Variables))
            {
                case Applications.xRayAlarm: ret = arg.Dictionary.Text("7603"); break;
                case Applications.vaporCompensation: ret = arg.Dictionary.Text("7606"); break;
                case Applications.stdSlave: ret = arg.Dictionary.Text("jdoe_sId_463"); break;
                case Applications.summationSlave: ret = arg.Dictionary.Text("7651"); break;
                case Applications.weighScaleSumSlave: ret = arg.Dictionary.Text("7651"); break;
            }
            // An address used more than once gets a separate text that replaces the single-usage
            // text.
            if (mult) ret = arg.Dictionary.Text("jdoe_sId_354");
            return ret;
        }

        /// <summary>
        /// Searches the address list of app for address and returns the index of the last match, or
        /// -1 when there is none or the application has no list.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public int SlaveIndexInList(int address, ref bool multipleUse, InstanceVariables variables, Applications app)
        {
            int ret = -1;

            string inputListName = GetInputListName(app);
            // The loop bound is the configured slave count, not the array size, so entries beyond
            // the option count are never compared. A count of 0 skips the loop and returns -1.
            int inputCount = GetSlaveInputCount(app, variables);

            if (inputListName != "")
            {
                for (int i = 0; i < inputCount; i++)
                {
                    // Each element is requested by index. When that gives null, the plain variable
                    // of the same name is used instead, so the same value is compared on every
                    // pass. Example: inputCount 2 with that value matching sets multipleUse on the
                    // second pass and returns 1.
                    var slaveVar = variables.GetVariable(inputListName, "", 0, i);
                    if (slaveVar == null)
                        slaveVar = variables.GetVariable(inputListName);
                    if (slaveVar != null)
                        if (address == slaveVar.ValueInt)
                        {
                            // A second match in the same list sets multipleUse, and ret keeps the
                            // later index. Example: the address at indexes 0 and 2 returns 2. This
                            // method only ever sets multipleUse to true, never back to false.
                            if (ret != -1) multipleUse = true;
                            ret = i;
                        }
                }
            }
            return ret;
        }
        #endregion

        #region SLAVE-CONFIGURATION
        /// <summary>
        /// Sind Eingänge verfügbar?
        /// </summary>
        [DtmFunction("Sind Eingänge verfügbar?")]
        [UsedVariables("ApplicationTypeSel,ApprovalSil")]
        [UsedFunctions("GetDeviceClass")]
        public bool IsInputPossible(DtmMethodArgument arg)
        {
            // Starts true. Slave-type applications and the SIL rule below can only turn it off.
            bool ret = true;

            Applications app = (Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;
            int sil = arg.Variables.GetVariable("ApprovalSil").ValueInt;

            switch (app)
            {
                case Applications.xRayAlarm:
                case Applications.vaporCompensation:
                case Applications.stdSlave:
                case Applications.weighScaleSumSlave:
                    ret = false; break;
            }
            // Only ApprovalSil 1 is tested here. With it, inputs remain possible only for a level
            // application on a soliAndFiber device. Example: level on a mini device with
            // ApprovalSil 1 gives false. Any other ApprovalSil value leaves the application-based
            // result.
            ProtracDeviceClass protracDevClass = GetDeviceClass(arg.Context.DeviceTypeId);
            if (sil == 1)
                if (protracDevClass != ProtracDeviceClass.soliAndFiber || app != Applications.level)
                    ret = false;

            return ret;
        }

        /// <summary>
        /// Reads the slave-output flag that belongs to App and reports whether it is set.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("XRaySlaveOutput,VaporSlaveOutput,SsSlaveOutput,WeighScaleSumSlaveOutput")]
        [UsedFunctions("")]
        public bool GetSlaveOutput(Applications App, DtmMethodArgument arg)
        {
            // value stays 0 for applications without a flag, such as stdSlave or level, so they
            // return false.
            int value = 0;

            switch (App)
            {
                case Applications.xRayAlarm:
                    value = arg.Variables.GetVariable("XRaySlaveOutput").ValueInt;
                    break;
                case Applications.vaporCompensation:
                    value = arg.Variables.GetVariable("VaporSlaveOutput").ValueInt;
                    break;
                case Applications.summationSlave:
                    value = arg.Variables.GetVariable("SsSlaveOutput").ValueInt;
                    break;
                case Applications.weighScaleSumSlave:
                    value = arg.Variables.GetVariable("WeighScaleSumSlaveOutput").ValueInt;
                    break;
            }

            // Only exactly 1 counts as set. A stored 2 or any other value returns false.
            return (value == 1);
        }
        #endregion

    }
}
