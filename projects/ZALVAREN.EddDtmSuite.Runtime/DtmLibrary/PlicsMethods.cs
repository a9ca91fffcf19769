/*
 * Device-specific rules for a family of field devices: each method picks its behaviour from the
 * measuring type, bus type and device type number decoded by ZalvarenSubDeviceId, taken either
 * from the context DeviceTypeId or from the SubDeviceType variable. All state lives in the
 * instance variables reached through arg.Variables; methods read them, write corrected values and
 * mark them with SetOfflineChanged or a status value. SetLinTableValues maps a linearisation
 * selection onto LinearisationType and the LinTabX/LinTabY tables, and PostReadLinTable reverses
 * that mapping after a read. For approvals, PreChangeCheckWhg asks the user and calls
 * CheckWhgParameter without changing anything, while PostEditChangeWhg calls it with changes
 * enabled. CheckSilVersion gates SIL on firmware and boot versions, and checkSilParameter enforces
 * the failure-mode and lab settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
  public partial class PlicsMethods : DtmMethodsBase
  {

    /// <summary>
    /// Empty constructor; this part of the class declares no fields, and every method works only on
    /// the argument or context passed to it.
    /// </summary>
    public PlicsMethods()
    {
    }
        /// <summary>
        /// Es werden alle änderungsrelevanten ChangeCounter zusammengestellt und zurückgegeben.
        /// </summary>
        /// <remarks>
        /// Muss nur für die Deviceslebgeben werden, die NICHT die ChangeCounter
        /// 'ChangeCounterC1', 'ChangeCounterC2' und 'ChangeCounterC3' kennen.
        /// </remarks>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override string GetChangeCounterList(DtmMethodArgument arg)
        {
            // The measuring type comes from the context DeviceTypeId rather than from a device
            // variable, so the list depends only on the device type the DTM was opened for.
            ZalvarenSubDeviceId dtmSubId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // The result is a comma-separated list of variable names. Measuring types not listed
            // here, such as proTrac, fall to the default and get an empty string.
            switch (dtmSubId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    // puls, son and flex share the four-entry list; cap drops
                    // ChangeCounterFalseEchos, and the three bar types replace the echo and lab
                    // counters with ChangeCounterSensLin.
                    return "ChangeCounterUserParameter,ChangeCounterLinTable,ChangeCounterFalseEchos,ChangeCounterLabParameter";
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    return "ChangeCounterUserParameter,ChangeCounterLinTable,ChangeCounterLabParameter";
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    return "ChangeCounterUserParameter,ChangeCounterLinTable,ChangeCounterSensLin";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Uebersetzer um Anwendungsspefische Texte in den Screengestaltungsdialogen zu benutzen
        /// </summary>
        [UsedVariables("ApplicationType")]
        [DtmFunction("")]
        [UsedFunctions("DocumentationUtil.FormattedVariableValue")]
        public override string SgHeaderTextCol2(DtmMethodArgument arg)
        {
            // Stays empty for every measuring type except barDif, so only that type gets a header
            // text in the second column.
            string zUeberschrift = "";
            ZalvarenSubDeviceId dtmSubId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // Builds the header from dictionary text "2224", a colon, and the formatted value of
            // ApplicationType, formatted with that variable's own parameter list item.
            if (dtmSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                zUeberschrift = arg.Dictionary.Text("2224") + ": " + DocumentationUtil.FormattedVariableValue(arg.Variables.GetVariable("ApplicationType"), arg.Context, arg.Variables,arg.ParameterList.Items.GetItemByName("ApplicationType"), arg.Dictionary,0,"");
            return zUeberschrift;
        }


        /// <summary>
        /// Tabellenlizaierungen einstellen
        /// </summary>
        [DtmFunction("Setzt Tabellenwerte für Durchflusstabellen")]
        [UsedFunctions("SpecialLinTable,IsHart,IsDifferenceMeasurement,PostEditCurrentModeSel")]
        [UsedVariables("LinearisationTypeSel,LinearisationType,LinTabX,LinTabY")]
        public bool SetLinTableValues(DtmMethodArgument arg)
        {
            int linType = 0;

            // LinearisationTypeSel is the selection shown to the user; LinearisationType is the
            // value that goes to the device, and this method derives the second from the first.
            linType = arg.Variables.GetVariable("LinearisationTypeSel").ValueInt;
            // Selections 5, 6 and 8 load a fixed table. Every other value, including 7 and 128,
            // goes to the default branch; for example, selection 7 only writes 7 into
            // LinearisationType and leaves the tables untouched.
            switch (linType)
            {
                // Weir tabular
                case 5:
                // Weir full tabular
                case 6:
                // Parshall flume tabular
                case 8:
                    // ***
                    // Set Tables
                    // ***
                    arg.Variables.GetVariable("LinearisationType").ValueInt = 128;
                    // Each fixed-table selection is written to the device as 128. Which table was
                    // chosen survives only in the LinTabX/LinTabY points, which PostReadLinTable
                    // compares later to recover the selection.
                    arg.Variables.GetVariable("LinearisationType").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    // Both casts assume the variables are arrays; if either is not, an
                    // InvalidCastException is thrown and nothing after this point runs.
                    InstanceVariableArray varLinTabX = (InstanceVariableArray)arg.Variables.GetVariable("LinTabX");
                    InstanceVariableArray varLinTabY = (InstanceVariableArray)arg.Variables.GetVariable("LinTabY");
                    // SpecialLinTable returns integer points in hundredths, so each value is
                    // divided by 100 before it is stored.
                    LtPts[] Acutalltpts = DtmMethodsBase.SpecialLinTable(linType);
                    // The loop is bounded by the element count of LinTabX, and LinTabY is indexed
                    // with the same n, so LinTabY needs at least as many elements.
                    for (int n = 0; n < varLinTabX.Variables.Count; n++)
                    {
                        if (n < Acutalltpts.Length)
                        {
                            // Example: a point with x = 2550 and y = 1200 is stored as 25.5 and
                            // 12.0.
                            varLinTabX.Variables[n].ValueDbl = Acutalltpts[n].x / 100.0;
                            varLinTabY.Variables[n].ValueDbl = Acutalltpts[n].y / 100.0;
                        }
                        else
                        {
                            // Entries beyond the fixed table are zeroed so that points from an
                            // earlier, longer table do not stay in the arrays.
                            varLinTabX.Variables[n].ValueDbl = 0;
                            varLinTabY.Variables[n].ValueDbl = 0;
                        }
                    }
                    // The arrays are flagged through Status, just like LinearisationType above,
                    // not through SetOfflineChanged as in the default branch.
                    varLinTabX.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    varLinTabY.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    break;
                default:
                    // Whether the selection is 128 or any other value not handled above, it is
                    // copied into LinearisationType and marked offline changed; the tables keep
                    // their current points, so a user-defined table is preserved.
                    if (linType == 128)
                    {
                        arg.Variables.GetVariable("LinearisationType").ValueInt = 128;
                        arg.Variables.GetVariable("LinearisationType").SetOfflineChanged();
                    }
                    else
                    {
                        arg.Variables.GetVariable("LinearisationType").ValueInt = linType;
                        arg.Variables.GetVariable("LinearisationType").SetOfflineChanged();
                    }
                    break;
            }
            // Falls die Variable 'CurrentModeSel' sichtbar ist und derzeit 'Überwachungsfunktion' anzeigt,
            // muss('CurrentModeSel') immer aktualisiert werden, da Tabellenkurven anscheinend nicht
            // verwendet werden können...
            if (IsHart(arg) && IsDifferenceMeasurement(arg))
                PostEditCurrentModeSel(arg);
            // The method always reports success; the only possible failures are exceptions, such
            // as an invalid cast or a failed variable lookup.
            return true;
        }

        /// <summary>
        /// Das lokale Kontrolle muss nach den Schreiben der Lin.Table gesetzt werden.
        /// </summary>
        /// <param name="arg"></param>
        [UsedFunctions("SpecialLinTable")]
        [DtmFunction("Setzt laoale Variable LinearisationTypeSel für Durchflusskurven")]
        [UsedVariables("LinearisationType,LinearisationTypeSel,LinTabX,LinTabY")]
        public void PostReadLinTable(DtmMethodArgument arg)
        {
            // Any device value other than 128 is copied into the selection unchanged. Modified is
            // cleared so that the derived selection is not treated as a user edit.
            if (arg.Variables.GetVariable("LinearisationType").ValueInt != 128)
            {
                arg.Variables.GetVariable("LinearisationTypeSel").ValueInt = arg.Variables.GetVariable("LinearisationType").ValueInt;
                arg.Variables.GetVariable("LinearisationTypeSel").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                arg.Variables.GetVariable("LinearisationTypeSel").Modified = 0;
            }
            else
            {
                // 128 is the fallback selection; it stays in place when none of the fixed tables
                // matches the points read from the device.
                arg.Variables.GetVariable("LinearisationTypeSel").ValueInt = 128;
                arg.Variables.GetVariable("LinearisationTypeSel").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                // Tries selections 5 to 8 in order, including 7, which SetLinTableValues never
                // writes as a table; the first selection whose points all match wins.
                for (int n = 5; n <= 8; n++)
                {
                    // Assumed to match until one point differs.
                    Boolean IsActLinTableThis = true;
                    LtPts[] Acutalltpts = DtmMethodsBase.SpecialLinTable(n);
                    // Only as many points as the fixed table has are compared. Extra entries after
                    // them in LinTabX/LinTabY are not checked, so a table that matches at the
                    // start still counts as a match.
                    for (int x = 0; x < Acutalltpts.Length; x++)
                    {
                        // A missing element (null) is skipped rather than treated as a mismatch.
                        InstanceVariable LinTabXItem = arg.Variables.GetVariable("LinTabX", "", 0, x);
                        if (LinTabXItem != null)
                        {
                            // Scales back to hundredths and rounds to the nearest integer so that
                            // floating-point error does not cause a mismatch. Example: 25.499 ×
                            // 100 = 2549.9, which rounds to 2550.
                            Int32 a = (Int32)Math.Round(LinTabXItem.ValueDbl * 100, 0);
                            if (a != Acutalltpts[x].x)
                            {
                                IsActLinTableThis = false;
                                // The break leaves only the point loop, so the Y value at this
                                // index is not checked once X has already failed.
                                break;
                            }
                        }
                        InstanceVariable LinTabYItem = arg.Variables.GetVariable("LinTabY", "", 0, x);
                        if (LinTabYItem != null)
                        {
                            Int32 a = (Int32)Math.Round(LinTabYItem.ValueDbl * 100, 0);
                            if (a != Acutalltpts[x].y)
                            {
                                IsActLinTableThis = false;
                                break;
                            }
                        }
                    }
                    // On a match the selection becomes n and the search stops; with no match the
                    // earlier value 128 remains.
                    if (IsActLinTableThis)
                    {
                        arg.Variables.GetVariable("LinearisationTypeSel").ValueInt = n;
                        arg.Variables.GetVariable("LinearisationTypeSel").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        arg.Variables.GetVariable("LinearisationTypeSel").Modified = 0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Wertet den Prozentwert der AO aus und berechnet die Prozentwerte fuer das Skalierungoutput.
        /// Dient zur Ausgabe im Wertflyout
        /// </summary>
        /// <param name="percent0">CalcParameter PaFbPvScale0 ; ProcessValue 0%</param>
        /// <param name="percent100">ProzentwertAO</param>
        /// <param name="scalingUnit">Einheit des FieldbusScaling</param>
        /// <returns>False, StatusInvalid oder nicht verarbeitbare Werte</returns>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("PaFbPvScale0,PaFbPvScale100,PaFbOutScaleMin,PaFbOutScaleMax,PaFbOutScaleUnit,ScalingMin,ScalingMax,ScalingUnitSel")]
        public override bool Scaled0And100PercentValues(DtmMethodArgument arg, ref double percent0, ref double percent100, ref int scalingUnit)
        {
            // Stays true unless an exception is caught below; the ref outputs are only meaningful
            // when the method returns true.
            Boolean lRetVal = true;
            // Sonderbehandlung nicht notwendig

            ZalvarenSubDeviceId lDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.MeasuringTypes lDtmMeasType = lDtmSubDeviceId.MeasType;
            try
            {
                // Every bus type except PA Profibus uses the ScalingMin/ScalingMax limits directly
                // as the values for 0 % and 100 %, along with their unit.
                if (lDtmSubDeviceId.BusType != ZalvarenSubDeviceId.BusTypes.pb)
                {
                    // Skalierung aller Geräte ausser PA-Profibus
                    // Lineare Umrechnung von den Skalierungsgrenzen
                    percent0 = arg.Variables.GetVariable("ScalingMin").ValueDbl;
                    percent100 = arg.Variables.GetVariable("ScalingMax").ValueDbl;
                    scalingUnit = arg.Variables.GetVariable("ScalingUnitSel").ValueInt;
                }
                else
                {
                    // Skalierung des PA-Profibus
                    // Lineare Umrechnung von den aktuellen und Gerätegegebenen Grenzen
                    double actualLevel0 = arg.Variables.GetVariable("PaFbPvScale0").ValueDbl;
                    double actualLevel100 = arg.Variables.GetVariable("PaFbPvScale100").ValueDbl;
                    double actualScaling0 = arg.Variables.GetVariable("PaFbOutScaleMin").ValueDbl;
                    double actualScaling100 = arg.Variables.GetVariable("PaFbOutScaleMax").ValueDbl;
                    // Maps the level range PaFbPvScale0..PaFbPvScale100 linearly onto
                    // PaFbOutScaleMin..Max and evaluates that line at 0 and 100. Example: levels
                    // 10..90 and outputs 0..80 give a slope of 1, so percent0 = 0 − 1 × 10 = −10.
                    percent0 = actualScaling0 - (actualScaling100 - actualScaling0) / (actualLevel100 - actualLevel0) * actualLevel0;
                    // Continuing the example: percent100 = −10 + 100 × 80 / 80 = 90.
                    percent100 = percent0 + 100 * (actualScaling100 - actualScaling0) / (actualLevel100 - actualLevel0);
                    scalingUnit = arg.Variables.GetVariable("PaFbOutScaleUnit").ValueInt;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed variable lookup, is written to debug output
                // under the category "PlicsMethods" and produces false. Outputs assigned before
                // the failure keep their new values.
                Debug.WriteLine("Scaled0And100PercentValues Error: " + ex.Message, "PlicsMethods");
                lRetVal = false;
            }
            return lRetVal;
        }

        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob angeschlossenes Gerät ein Trennschichtflex ist
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [DtmFunction("Trennschichtmessung Flex 67??")]
        [UsedFunctions("")]
        [UsedVariables("SubDeviceType,DeviceType")]
        public bool IsInterfaceFlex(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            ZalvarenSubDeviceId dtmSubId;

            // Unlike GetChangeCounterList, this reads the sub-device id from the SubDeviceType
            // variable, so the answer follows the data held in the variables rather than the
            // context.
            dtmSubId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);

            if (dtmSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
            {
                // Both conditions must hold: measuring type flex and a DeviceType value of exactly
                // 67.
                if (arg.Variables.GetVariable("DeviceType").ValueInt == 67)
                {
                    lRetVal = true;
                }
            }

            return lRetVal;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob angeschlossenes Gerät ist kein Trennschicht-Flex
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [UsedFunctions("IsInterfaceFlex")]
        [DtmFunction("Angeschlossenes Gerät ist kein Trennschicht-Flex")]
        [UsedVariables("")]
        public bool IsNotInterfaceFlex(DtmMethodArgument arg)
        {
            // Plain negation of IsInterfaceFlex, so it is true for every measuring type that is
            // not flex as well.
            if (!IsInterfaceFlex(arg))
                return true;
            return false;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob Kommunikationsbaustein HART enthält und angeschlossenes Gerät ist kein Trennschicht-Flex
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [UsedFunctions("IsHart,IsNotInterfaceFlex")]
        [DtmFunction("Trennschichtmessung Flex 67??")]
        [UsedVariables("")]
        public bool IsHartNotInterfaceFlex(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            // IsHart comes from the base class; because of short-circuit evaluation,
            // IsNotInterfaceFlex runs only when IsHart is true.
            if (IsHart(arg) && IsNotInterfaceFlex(arg))
                lRetVal = true;
            return lRetVal;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob Kommunikationsbaustein HART enthält und angeschlossenes Gerät ist Trennschicht-Flex
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [DtmFunction("Trennschichtmessung Flex 67??")]
        [UsedVariables("")]
        [UsedFunctions("IsHart,IsInterfaceFlex")]
        public bool IsHartInterfaceFlex(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            // Same pattern as above, but requiring the interface flex instead of excluding it.
            if (IsHart(arg) && IsInterfaceFlex(arg))
                lRetVal = true;
            return lRetVal;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob Kommunikationsbaustein Profibus PA enthält und angeschlossenes Gerät ist kein Trennschicht-Flex
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [DtmFunction("Trennschichtmessung Flex 67??")]
        [UsedFunctions("IsPa,IsNotInterfaceFlex")]
        [UsedVariables("")]
        public bool IsPaNotInterfaceFlex(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            // Same pattern, using the base-class IsPa bus test.
            if (IsPa(arg) && IsNotInterfaceFlex(arg))
                lRetVal = true;
            return lRetVal;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob Kommunikationsbaustein Profibus PA enthält und angeschlossenes Gerät ist Trennschicht-Flex
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [DtmFunction("Trennschichtmessung Flex 67??")]
        [UsedFunctions("IsPa,IsInterfaceFlex")]
        [UsedVariables("")]
        public bool IsPaInterfaceFlex(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            // IsInterfaceFlex, and with it the SubDeviceType lookup, runs only when IsPa is true.
            if (IsPa(arg) && IsInterfaceFlex(arg))
                lRetVal = true;
            return lRetVal;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob Kommunikationsbaustein Profibus FF enthält und angeschlossenes Gerät ist kein Trennschicht-Flex
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [UsedFunctions("IsFf,IsNotInterfaceFlex")]
        [DtmFunction("Trennschichtmessung Flex 67??")]
        [UsedVariables("")]
        public bool IsFfNotInterfaceFlex(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            // Same pattern, using the base-class IsFf bus test.
            if (IsFf(arg) && IsNotInterfaceFlex(arg))
                lRetVal = true;
            return lRetVal;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung, ob Kommunikationsbaustein Profibus FF enthält und angeschlossenes Gerät ist Trennschicht-Flex
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [DtmFunction("Trennschichtmessung Flex 67??")]
        [UsedFunctions("IsFf,IsInterfaceFlex")]
        [UsedVariables("")]
        public bool IsFfInterfaceFlex(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            // True only for an FF bus together with the interface flex.
            if (IsFf(arg) && IsInterfaceFlex(arg))
                lRetVal = true;
            return lRetVal;
        }
        /// <summary>
        /// Unterscheidung ob DK-Wert-Berechnungsknopf im Kalibrierungsdialog angezeigt werden muss.
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [UsedFunctions("IsInterfaceFlex")]
        [DtmFunction("DK-Wert Messung bei Flex 67??")]
        [UsedVariables("FirmwareVersion")]
        public bool Flex67DcCalculateVisible(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            // The firmware version is parsed only for the interface flex; for every other device
            // the button stays hidden.
            if (IsInterfaceFlex(arg))
            {
                DeviceVersionInfo actualDvi = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr);
                // Uses the Composite value of the parsed firmware string; a value equal to 3030000
                // already passes.
                if (actualDvi.Composite >= 3030000)
                    lRetVal = true;
            }
            return lRetVal;
        }
        /// <summary>
        /// 03.01.2011
        /// Unterscheidung der Funktion zum Laden der Gerätekurven
        /// </summary>
        /// <remarks>
        /// Erstellt
        /// </remarks>
        [DtmFunction("Unterscheidung der Funktion zum Laden der Gerätekurven")]
        [UsedFunctions("")]
        [UsedVariables("SubDeviceType,FirmwareVersion")]
        public bool NewEcholoaderVersion(DtmMethodArgument arg)
        {
            bool lRetVal = false;
            ZalvarenSubDeviceId dtmSubId;
            // The sub-device id comes from the SubDeviceType variable, as in IsInterfaceFlex.
            dtmSubId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
            // Flexradar werden grunsätzlich neu geladen
            if (dtmSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                lRetVal = true;
            // alle anderen Geräte
            else
            {
                // The firmware version is only relevant for devices that are not flex; flex
                // devices return true without parsing it.
                DeviceVersionInfo actualDvi = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr);
                // The threshold is inclusive: a Composite value of exactly 3009010 selects the new
                // loader.
                if (actualDvi.Composite >= 3009010)
                    lRetVal = true;
            }
            return lRetVal;
        }
        /// <summary>
        /// Spezifische Routinen für das Prüfen der SIL zulässigen Versionen.
        /// </summary>
        /// <remarks>
        /// Zur Kontrolle der SIL-Zulässigkeit bei  ParameterDownload müssen die OnlineParameter für 'FirmwareVersion,FirmwareVersionBoot' benutzt werden.
        /// </remarks>
        [UsedFunctions("")]
        [DtmFunction("Zur Kontrolle der SIL-Zulässigkeit bei  ParameterDownload müssen die OnlineParameter für 'FirmwareVersion,FirmwareVersionBoot' benutzt werden.")]
        [UsedVariables("FirmwareVersion,FirmwareVersionBoot,SubDeviceType,RadarFrequency,MeasRangeMax")]
        public override bool CheckSilVersion(DtmMethodArgument arg)
        {
            // The firmware and boot versions are both parsed, and each numbered threshold below
            // has to be met by both of them.
            DeviceVersionInfo actualFwVersion = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr);
            DeviceVersionInfo actualBootVersion = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersionBoot").ValueStr);
            ZalvarenSubDeviceId lDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
            Boolean lRetVal = false;

            // Without SIL approval in the type data, or for a device that is not HART, the method
            // returns false without inspecting the device type.
            if (arg.Context.TypeData.ApprovalSil && lDtmSubDeviceId.IsHartDevice())
            {
                switch (lDtmSubDeviceId.MeasType)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.puls:
                        // Int32.Parse throws a FormatException if DeviceTypeNo is not numeric;
                        // nothing here catches it. Type numbers not listed in a switch leave the
                        // result false.
                        switch (Int32.Parse(lDtmSubDeviceId.DeviceTypeNo))
                        {
                            // Type 67 is accepted without any version check.
                            case 67:
                                // Trennschichtmessung
                                lRetVal = true;
                                break;
                            case 61:
                            case 62:
                            case 63:
                            case 68:
                                // RadarFrequency is stored as a string and parsed to an integer;
                                // the value 4 selects the higher threshold of 3025000, and any
                                // other value uses 3022000.
                                if (Int32.Parse(arg.Variables.GetVariable("RadarFrequency").ValueStr) == 4) // 6 GHz
                                {
                                    if (actualFwVersion.Composite >= 3025000 && actualBootVersion.Composite >= 3025000)
                                        lRetVal = true;
                                }
                                else
                                {
                                    if (actualFwVersion.Composite >= 3022000 && actualBootVersion.Composite >= 3022000)
                                        lRetVal = true;
                                }
                                break;
                            // Types 65 and 66 use the lower threshold regardless of
                            // RadarFrequency.
                            case 65:
                            case 66:
                                if (actualFwVersion.Composite >= 3022000 && actualBootVersion.Composite >= 3022000)
                                    lRetVal = true;
                                break;
                        }
                        break;
                    case ZalvarenSubDeviceId.MeasuringTypes.son:
                        // Devices for which IsSVersion is true are never accepted for son,
                        // whatever their version.
                        if (!lDtmSubDeviceId.IsSVersion())
                        {
                            switch (Int32.Parse(lDtmSubDeviceId.DeviceTypeNo))
                            {
                                case 61: // Non-Conducting Sonic NO Flanges
                                case 62: // Non-Conducting Sonic Flanges
                                case 63: // Non-Conducting Sonic Flanges Protected
                                    if (actualFwVersion.Composite >= 3026000 && actualBootVersion.Composite >= 3026000)
                                        lRetVal = true;
                                    break;
                            }
                        }
                        break;
                    // For flex, all five listed types share one threshold, 3023000.
                    case ZalvarenSubDeviceId.MeasuringTypes.flex:
                        switch (Int32.Parse(lDtmSubDeviceId.DeviceTypeNo))
                        {
                            case 61: // Rod
                            case 62: // Cable
                            case 63: // Coax
                            case 65: // Coax long
                            case 66: // Rod Telescope
                                if (actualFwVersion.Composite >= 3023000 && actualBootVersion.Composite >= 3023000)
                                    lRetVal = true;
                                break;
                        }
                        break;
                    // barRel and barAbs share the same type lists.
                    case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                        switch (Int32.Parse(lDtmSubDeviceId.DeviceTypeNo))
                        {
                            case 51: // VEGABAR 51
                            case 52: // VEGABAR 52
                            case 54: // VEGABAR 54
                            case 55: // VEGABAR 55
                            case 61: // VEGABAR 61
                            case 64: // VEGABAR 64
                            case 65: // VEGABAR 65
                            case 66: // VEGABAR 66
                            case 67: // VEGABAR 67
                                if (actualFwVersion.Composite >= 3022000 && actualBootVersion.Composite >= 3022000)
                                    lRetVal = true;
                                break;
                            // Types 53 and 63 need the version threshold and also a MeasRangeMax
                            // of at most 1000.0, parsed from its string through DoubleParse.
                            case 53: // VEGABAR 53
                            case 63: // VEGABAR 63
                                if (actualFwVersion.Composite >= 3022000 && actualBootVersion.Composite >= 3022000)
                                {
                                    if (DtmMethodsBase.DoubleParse(arg.Variables.GetVariable("MeasRangeMax").ValueStr) <= 1000.0)
                                        lRetVal = true;
                                }
                                break;
                        }
                        break;
                    // barDif never passes this check.
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                        break;
                    // cap uses its own, lower threshold of 1001000 for both versions.
                    case ZalvarenSubDeviceId.MeasuringTypes.cap:
                        switch (Int32.Parse(lDtmSubDeviceId.DeviceTypeNo))
                        {
                            case 62: // Cap A-System Top Mounted
                            case 63: // Cap A-System Side Mounted
                            case 64: // Cap C-System Rod Short
                            case 65: // Cap C-System Rod Long
                            case 66: // Cap C-System Cable
                            case 69: // Cap C-System Rod Top Mounting
                                if (actualFwVersion.Composite >= 1001000 && actualBootVersion.Composite >= 1001000)
                                  lRetVal = true;
                                break;
                        }
                        break;
                    // proTrac is accepted without a version or type check; measuring types not
                    // named in this switch stay false.
                    case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
                        // keine Einschränkungen
                        lRetVal = true;
                        break;
                }
            }
            return lRetVal;
        }
        /// <summary>
        /// 27.02.2013
        /// Prüft ob das Gerät WHG unterstützt
        /// </summary>
        /// <remarks>
        /// erstellt
        /// </remarks>
        [DtmFunction("Prüft ob das Gerät WHG unterstützt")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public override bool CheckWhg(DtmContext context, Int32 version)
        {
            // The result stays false unless the type data carries WHG approval.
            Boolean lRetVal = false;
            if (context.TypeData.ApprovalWhg)
            {
                lRetVal = true;
                // Even with approval, an FF bus or the measuring types son and barDif clear the
                // result, so it is true only for approved devices that are neither FF nor one of
                // those types.
                ZalvarenSubDeviceId lDtmSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                // FF-Geräte
                if (lDtmSubDeviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                    lRetVal = false;
                switch (lDtmSubDeviceId.MeasType)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.son: // kein WHG
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif: // kein whg.
                        lRetVal = false;
                        break;
                }
            }
            return lRetVal;
        }
        /// <summary>
        /// 27.02.2013
        /// Post Edit Methode für WHG
        /// </summary>
        /// <remarks>
        /// erstellt
        /// </remarks>
        [UsedFunctions("CheckWhgParameter")]
        [DtmFunction("Post Edit Methode für WHG")]
        [UsedVariables("ApprovalWhg")]
        public virtual void PostEditChangeWhg(DtmMethodArgument arg)
        {
            // Runs once ApprovalWhg has been set to 1 and forces every WHG parameter to a
            // compliant value; the check result is not used. Any other value does nothing.
            if (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1)
            {
                CheckWhgParameter(arg, true);
            }
            return;
        }
        /// <summary>
        /// 27.02.2013
        /// Pre Edit Methode für WHG
        /// </summary>
        /// <remarks>
        /// erstellt
        /// </remarks>
        [DtmFunction("Pre Edit Methode für WHG")]
        [UsedFunctions("CheckWhgParameter")]
        [UsedVariables("")]
        public virtual Boolean PreChangeCheckWhg(DtmMethodArgument arg)
        {
            // ValueToCheck holds the proposed value as a string; only "1" is treated as enabling
            // WHG, and any other string, including an empty one, takes the disabling branch.
            if (arg.ValueToCheck == "1")
            {
                // Returning false rejects the change, so cancelling this first question
                // (dictionary text "3403") keeps the old value.
                VvoDialogResult res = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("3403"), VvoMessageBoxButtons.OKCancel);

                if (res == VvoDialogResult.OK)
                {
                    // Checks without changing anything. If the parameters already comply, the
                    // change is accepted with no further question; otherwise text "3404" is shown,
                    // and OK still accepts the change, leaving PostEditChangeWhg to correct the
                    // parameters.
                    if (CheckWhgParameter(arg, false))
                        res = VvoDialogResult.OK;
                    else
                        res = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("3404"), VvoMessageBoxButtons.OKCancel);

                    if (res == VvoDialogResult.OK)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else
            {
                // Switching WHG off needs only one confirmation (text "3406"), and no parameters
                // are checked.
                VvoDialogResult res = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("3406"), VvoMessageBoxButtons.OKCancel);
                if (res == VvoDialogResult.OK)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// 12.01.2017
        /// Temperatur bei Drucksensoren nur bei bestimmten Sensoren anzeigen
        /// </summary>
        [DtmFunction("Temperatur bei Drucksensoren nur bei bestimmten Sensoren anzeigen")]
        [UsedFunctions("")]
        [UsedVariables("SubDeviceType")]
        public static bool TempValueVisible(InstanceVariables devData)
        {
            // Static and given the variable set directly, so it needs no method argument or
            // context.
            ZalvarenSubDeviceId lDtmSubDeviceId = new ZalvarenSubDeviceId(devData.GetVariable("SubDeviceType").ValueStr);
            switch (lDtmSubDeviceId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    // For barRel and barAbs, type numbers 51, 55, 61 and 65 hide the temperature
                    // and every other type number shows it; a non-numeric DeviceTypeNo throws
                    // here.
                    switch (Int32.Parse(lDtmSubDeviceId.DeviceTypeNo))
                    {
                        case 51:
                        case 55:
                        case 61:
                        case 65: // VEGABAR 65
                            return false;
                        default: // Sichtbar bei sonstigen Druckmessumformern
                            return true;
                    }
                // Always visible for barDif.
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    return true;
            }
            // Every other measuring type hides the temperature.
            return false;
        }
        /// <summary>
        /// 21.05.2015
        /// Prüft und ändert SIL Parameter<br />
        /// AktuellenSildFailureOption -> OutLow bzw. SIL => SIL-ONLY OutLow<br />
        /// Labor 61 (OperationFallBackOption) -> Strom<br />
        /// Labor 37 (LevelSeepageOperation) -> 60<br />
        /// </summary>
        [UsedFunctions("")]
        [DtmFunction("Prüft und ändert SIL Parameter")]
        [UsedVariables("CurrentFailureModeSel,FirmwareVersion,SubDeviceType,ApprovalWhg,LabParamUbyte61,LabParamUword37")]
        protected override bool checkSilParameter(DtmMethodArgument arg, bool changeParameters)
        {
            // True only if every checked value already complies. With changeParameters set, the
            // values are corrected, but the result still describes the state before the
            // correction.
            Boolean lRetVal = true;
            // This local is reused further down for the two lab parameters.
            var CurrentSilFailureMode = arg.Variables.GetVariable("CurrentFailureModeSel");

            DeviceVersionInfo actualFwVersion = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr);
            ZalvarenSubDeviceId lDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
            switch (lDtmSubDeviceId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    // The comparison includes the boundary: a firmware Composite of 3025000, or
                    // WHG approval, requires failure mode 1; for example, 3026000 without WHG
                    // requires 6.
                    if (actualFwVersion.Composite <= 3025000 || (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1))
                    {
                        if (CurrentSilFailureMode.ValueInt != 1)
                        {
                            lRetVal = false;
                            if (changeParameters)
                            {
                                CurrentSilFailureMode.ValueInt = 1;
                                CurrentSilFailureMode.SetOfflineChanged();
                            }
                        }
                    }
                    else
                    {
                        if (CurrentSilFailureMode.ValueInt != 6)
                        {
                            lRetVal = false;
                            if (changeParameters)
                            {
                                CurrentSilFailureMode.ValueInt = 6;
                                CurrentSilFailureMode.SetOfflineChanged();
                            }
                        }
                    }
                    break;
                // cap ignores the firmware version, and only WHG approval decides between 1 and 6.
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    if (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1)
                    {
                        if (CurrentSilFailureMode.ValueInt != 1)
                        {
                            lRetVal = false;
                            if (changeParameters)
                            {
                                CurrentSilFailureMode.ValueInt = 1;
                                CurrentSilFailureMode.SetOfflineChanged();
                            }
                        }
                    }
                    else
                    {
                        if (CurrentSilFailureMode.ValueInt != 6)
                        {
                            lRetVal = false;
                            if (changeParameters)
                            {
                                CurrentSilFailureMode.ValueInt = 6;
                                CurrentSilFailureMode.SetOfflineChanged();
                            }
                        }
                    }
                    break;
            }

            // A second switch adds the lab parameter checks, and only for puls, son and flex;
            // measuring types in neither switch, such as proTrac, return true unchanged.
            switch (lDtmSubDeviceId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    CurrentSilFailureMode = arg.Variables.GetVariable("LabParamUbyte61");
                    // LabParamUbyte61 must be 1 and LabParamUword37 must be 60, the same values
                    // that CheckWhgParameter enforces.
                    if (CurrentSilFailureMode.ValueInt != 1)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            CurrentSilFailureMode.ValueInt = 1;
                            CurrentSilFailureMode.SetOfflineChanged();
                        }
                    }

                    CurrentSilFailureMode = arg.Variables.GetVariable("LabParamUword37");
                    if (CurrentSilFailureMode.ValueInt != 60)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            CurrentSilFailureMode.ValueInt = 60;
                            CurrentSilFailureMode.SetOfflineChanged();
                        }
                    }
                    break;
            }
            return lRetVal;
        }
        /// <summary>
        /// 27.02.2013
        /// Prüft und ändert WHG Parameter
        /// </summary>
        /// <remarks>
        /// erstellt
        /// </remarks>
        [UsedFunctions("linearizationWithWhgAllowed")]
        [UsedVariables("SubDeviceType,AdjustMaxPhysical,AdjustMinPhysical," +
            "OperationRangeMin,OperationRangeMax,AdjustMaxPercent,AdjustMinPercent," +
            "LabParamUbyte61,LabParamUword37,AdjustZeroPhysical,AdjustSpanPhysical," +
            "MeasRangeMin,MeasRangeMax,DeviceUnit,LinearisationType,CurrentModeSel" +
            ",CurrentFailureModeSel")]
        [DtmFunction("Prüft und ändert WHG Parameter")]
        public virtual Boolean CheckWhgParameter(DtmMethodArgument arg, Boolean changeParameters)
        {
            // True only if every rule below already holds; with changeParameters set, violations
            // are corrected, but false is still returned.
            Boolean lRetVal = true;
            ZalvarenSubDeviceId lDtmSubDeviceId = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
            switch (lDtmSubDeviceId.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    // For puls, son and flex the physical adjustment is stored in reverse order:
                    // AdjustMaxPhysical must be below AdjustMinPhysical, and the correction writes
                    // OperationRangeMin into Max and OperationRangeMax into Min.
                    if (arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl >= arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl = arg.Variables.GetVariable("OperationRangeMin").ValueDbl;
                            arg.Variables.GetVariable("AdjustMaxPhysical").SetOfflineChanged();
                            arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl = arg.Variables.GetVariable("OperationRangeMax").ValueDbl;
                            arg.Variables.GetVariable("AdjustMinPhysical").SetOfflineChanged();
                        }
                    }

                    // The percent pair must run in the normal direction (Max above Min); equal
                    // values also fail, and the pair is reset to 100 and 0.
                    if (arg.Variables.GetVariable("AdjustMaxPercent").ValueDbl <= arg.Variables.GetVariable("AdjustMinPercent").ValueDbl)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            arg.Variables.GetVariable("AdjustMaxPercent").ValueDbl = 100;
                            arg.Variables.GetVariable("AdjustMaxPercent").SetOfflineChanged();
                            arg.Variables.GetVariable("AdjustMinPercent").ValueDbl = 0;
                            arg.Variables.GetVariable("AdjustMinPercent").SetOfflineChanged();
                        }
                    }

                    // The same lab parameter values that checkSilParameter requires for these
                    // measuring types.
                    if (arg.Variables.GetVariable("LabParamUbyte61").ValueInt != 1)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            arg.Variables.GetVariable("LabParamUbyte61").ValueInt = 1;
                            arg.Variables.GetVariable("LabParamUbyte61").SetOfflineChanged();
                        }
                    }

                    if (arg.Variables.GetVariable("LabParamUword37").ValueInt != 60)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            arg.Variables.GetVariable("LabParamUword37").ValueInt = 60;
                            arg.Variables.GetVariable("LabParamUword37").SetOfflineChanged();
                        }
                    }
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    // VEGABAR 83 akzeptiert keine Adjust Zero-/Span-Werte == MeasRangeMin/Max.
                    if (lDtmSubDeviceId.DeviceTypeNo != "150")
                    {
                        // Zero must lie strictly below span; the correction sets span to
                        // MeasRangeMax and zero to 0.
                        if (arg.Variables.GetVariable("AdjustZeroPhysical").ValueDbl >= arg.Variables.GetVariable("AdjustSpanPhysical").ValueDbl)
                        {
                            lRetVal = false;
                            if (changeParameters)
                            {
                                arg.Variables.GetVariable("AdjustSpanPhysical").ValueDbl = arg.Variables.GetVariable("MeasRangeMax").ValueDbl;
                                arg.Variables.GetVariable("AdjustSpanPhysical").SetOfflineChanged();
                                arg.Variables.GetVariable("AdjustZeroPhysical").ValueDbl = 0;
                                arg.Variables.GetVariable("AdjustZeroPhysical").SetOfflineChanged();
                            }
                        }
                    }

                    // Here the physical pair runs in the normal direction, and the correction
                    // copies MeasRangeMin/MeasRangeMax into it.
                    if (arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl >= arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl = arg.Variables.GetVariable("MeasRangeMax").ValueDbl;
                            arg.Variables.GetVariable("AdjustMaxPhysical").SetOfflineChanged();
                            arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl = arg.Variables.GetVariable("MeasRangeMin").ValueDbl;
                            arg.Variables.GetVariable("AdjustMinPhysical").SetOfflineChanged();
                        }
                    }

                    if (arg.Variables.GetVariable("AdjustMaxPercent").ValueDbl <= arg.Variables.GetVariable("AdjustMinPercent").ValueDbl)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            arg.Variables.GetVariable("AdjustMaxPercent").ValueDbl = 100;
                            arg.Variables.GetVariable("AdjustMaxPercent").SetOfflineChanged();
                            arg.Variables.GetVariable("AdjustMinPercent").ValueDbl = 0;
                            arg.Variables.GetVariable("AdjustMinPercent").SetOfflineChanged();
                        }
                    }
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    // For cap, only the physical pair is checked. The correction picks the maximum
                    // by DeviceUnit: 3000 when the unit is 153; otherwise 32, with DeviceUnit also
                    // forced to 45. The minimum becomes 0 in both cases.
                    if (arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl >= arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl)
                    {
                        lRetVal = false;
                        if (changeParameters)
                        {
                            if (arg.Variables.GetVariable("DeviceUnit").ValueInt == 153)
                            {
                                arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl = 3000;
                                arg.Variables.GetVariable("AdjustMaxPhysical").SetOfflineChanged();
                            }
                            else
                            {
                                arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl = 32;
                                arg.Variables.GetVariable("AdjustMaxPhysical").SetOfflineChanged();
                                arg.Variables.GetVariable("DeviceUnit").ValueInt = 45;
                                arg.Variables.GetVariable("DeviceUnit").SetOfflineChanged();
                            }
                            arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl = 0;
                            arg.Variables.GetVariable("AdjustMinPhysical").SetOfflineChanged();
                        }
                    }
                    break;
            }

            // Runs for every measuring type. Short-circuit evaluation means
            // linearizationWithWhgAllowed is called only when LinearisationType is not 0, and a
            // disallowed linearisation is reset to 0.
            if (arg.Variables.GetVariable("LinearisationType").ValueInt != 0 && (!linearizationWithWhgAllowed(arg)))
            {
                lRetVal = false;
                if (changeParameters)
                {
                    arg.Variables.GetVariable("LinearisationType").ValueInt = 0;
                    arg.Variables.GetVariable("LinearisationType").SetOfflineChanged();
                }
            }

            // The current output rules apply only to HART devices: CurrentModeSel must be 33, and
            // CurrentFailureModeSel may be 1 or 5, with 1 written as the correction. This agrees
            // with checkSilParameter, which also requires 1 when ApprovalWhg is 1.
            if (lDtmSubDeviceId.IsHartDevice())
            {
                if (arg.Variables.GetVariable("CurrentModeSel").ValueInt != 33)
                {
                    lRetVal = false;
                    if (changeParameters)
                    {
                        arg.Variables.GetVariable("CurrentModeSel").ValueInt = 33;
                        arg.Variables.GetVariable("CurrentModeSel").SetOfflineChanged();
                    }
                }
                if ((arg.Variables.GetVariable("CurrentFailureModeSel").ValueInt != 1) && (arg.Variables.GetVariable("CurrentFailureModeSel").ValueInt != 5))
                {
                    lRetVal = false;
                    if (changeParameters)
                    {
                        arg.Variables.GetVariable("CurrentFailureModeSel").ValueInt = 1;
                        arg.Variables.GetVariable("CurrentFailureModeSel").SetOfflineChanged();
                    }
                }
            }

            // Measuring types not named in the switch still go through the linearisation and HART
            // checks above.
            return lRetVal;
        }
  }
}
