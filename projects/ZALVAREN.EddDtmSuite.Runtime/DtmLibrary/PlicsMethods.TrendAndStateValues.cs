/*
 * Converts trend thresholds and trigger differences between the device value and a shown value in
 * the selected trend unit, and picks how many decimal places the shown text gets. It also builds
 * reset confirmation texts, the item lists for the measured-value and diagnosis windows, and
 * status strings for fieldbus outputs. Each PostEdit handler converts the shown value back with
 * TrendShowValToTrendVal and stores it through ChangeVariable. Each PostRead handler converts the
 * device value forward with TrendValToTrendShowVal. Both converters call TrendValueFormat for the
 * digit count and GetDeviceTrendModeSelectionForParameter for the measured variable.
 * ParameterInitCustomization reruns the PostRead conversions for shown values whose status is
 * invalidModified.
 */
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using System.Xml.XPath;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class PlicsMethods : DtmMethodsBase
    {
        /// <summary>
        /// Calibration sensor kinds; only the first member is numbered explicitly, so the members
        /// run 1 through 6 in declaration order.
        /// </summary>
        public enum CalSensorTypes
        {
            STYP_BLANK_62 = 1,
            STYP_BLANK_HR,
            STYP_ISO_63_64,
            STYP_ISO_HR,
            STYP_BLANK_65,
            STYP_ISO_66,
        }

        #region trend value conversion
        [DtmFunction("Formatierung für die angegebene Einheit")]
        [UsedFunctions("FormatInfoFlowScaling")]
        [UsedVariables("")]
        public int FormatInfoFlowScaling(DtmMethodArgument arg)
        {
            // Delegates to the two-argument overload, passing 0 as the second argument.
            return FormatInfoFlowScaling(arg, 0);
        }

        /// <summary>
        /// Ermittle die Anzahl Nachkommastellen von einer bestimmten Einheit
        /// </summary>
        [DtmFunction("")]
        [UsedFunctions("")]
        [UsedVariables("FlowScalingFormat")]
        public int FormatInfoFlowScaling(DtmMethodArgument arg, int dzpStandard)
        {
            try
            {
                // The decimal-place count comes directly from the FlowScalingFormat instance
                // variable, read as an integer.
                return arg.Variables.GetVariable("FlowScalingFormat").ValueInt;
            }
            catch
            {
                // Any exception while reading the variable falls back to four decimal places
                // instead of failing the caller.
                return 4;
            }
        }

        [DtmFunction("Trend Start Condition in m umrechnen")]
        [UsedFunctions("TrendShowValToTrendVal")]
        [UsedVariables("TrendStartConditionThreshold,TrendStartConditionThresholdShow")]
        public void PostEditTrendStartConditionThresholdShow(DtmMethodArgument arg)
        {
            // Edit direction: the shown value (first name) is converted back and written to the
            // device variable (second name).
            TrendShowValToTrendVal(arg, "TrendStartConditionThresholdShow", "TrendStartConditionThreshold");
        }
        [DtmFunction("Trend Start Condition in Trend-Einheit umrechnen")]
        [UsedFunctions("TrendValToTrendShowVal")]
        [UsedVariables("TrendStartConditionThreshold,TrendStartConditionThresholdShow")]
        public void PostReadTrendStartConditionThreshold(DtmMethodArgument arg)
        {
            // Read direction: the device variable (first name) is converted into the shown value
            // (second name) in the current trend unit.
            TrendValToTrendShowVal(arg, "TrendStartConditionThreshold", "TrendStartConditionThresholdShow");
        }

        [DtmFunction("Trend Stop Condition in m umrechnen")]
        [UsedFunctions("TrendShowValToTrendVal")]
        [UsedVariables("TrendStopConditionThreshold,TrendStopConditionThresholdShow")]
        public void PostEditTrendStopConditionThresholdShow(DtmMethodArgument arg)
        {
            // The stop threshold uses the same shown-to-device conversion as the start threshold,
            // only with its own variable pair.
            TrendShowValToTrendVal(arg, "TrendStopConditionThresholdShow", "TrendStopConditionThreshold");
        }
        [DtmFunction("Trend Stop Condition in Trend-Einheit umrechnen")]
        [UsedFunctions("TrendValToTrendShowVal")]
        [UsedVariables("TrendStopConditionThreshold,TrendStopConditionThresholdShow")]
        public void PostReadTrendStopConditionThreshold(DtmMethodArgument arg)
        {
            TrendValToTrendShowVal(arg, "TrendStopConditionThreshold", "TrendStopConditionThresholdShow");
        }

        [DtmFunction("Trend Difference in m umrechnen")]
        [UsedFunctions("TrendShowValToTrendVal")]
        [UsedVariables("TrendTriggerDifference,TrendTriggerDifferenceShow")]
        public void PostEditTrendTriggerDifferenceShow(DtmMethodArgument arg)
        {
            // The trigger difference goes through the same conversion as the thresholds, so a
            // difference is scaled like an absolute value.
            TrendShowValToTrendVal(arg, "TrendTriggerDifferenceShow", "TrendTriggerDifference");
        }

        [DtmFunction("Trend Difference in Trend-Einheit umrechnen")]
        [UsedFunctions("TrendValToTrendShowVal")]
        [UsedVariables("TrendTriggerDifference,TrendTriggerDifferenceShow")]
        public void PostReadTrendTriggerDifference(DtmMethodArgument arg)
        {
            TrendValToTrendShowVal(arg, "TrendTriggerDifference", "TrendTriggerDifferenceShow");
        }

        [DtmFunction("Nachkommastellen für den GeräteTrend")]
        [UsedFunctions("TrendValueFormat")]
        [UsedVariables("TrendMeasValNr,TrendMeasValSelect,TrendValueSel,TrendValueUnit")]
        public override int TrendValueFormat(DtmMethodArgument arg)
        {
            // The current trend selection is read from instance data so that the overload can also
            // be called with explicit values.
            int trendValueNr = arg.Variables.GetVariable("TrendMeasValNr").ValueInt;
            int trendMeasValSelect = arg.Variables.GetVariable("TrendMeasValSelect").ValueInt;
            int trendValueSel = arg.Variables.GetVariable("TrendValueSel").ValueInt;
            int trendValueUnit = arg.Variables.GetVariable("TrendValueUnit").ValueInt;
            return TrendValueFormat(arg, trendValueNr, trendMeasValSelect, trendValueSel, trendValueUnit);
        }

        [DtmFunction("Nachkommastellen für den GeräteTrend")]
        [UsedFunctions("FormatInfo,FormatInfoFlowScaling,FormatInfoScaling")]
        [UsedVariables("")]
        public int TrendValueFormat(DtmMethodArgument arg, int TrendValueNr, int TrendMeasValSelect, int TrendValueSel, int TrendValueUnit)
        {
            // The default digit count follows the trend unit; the two checks below override it for
            // special trend selections.
            int returnValue = FormatInfo(arg, TrendValueUnit);
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // With trend selection 17 on a differential-pressure device, the flow scaling format
            // is used instead of the unit format.
            if (TrendValueSel == 17 && subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
            {
                returnValue = FormatInfoFlowScaling(arg);
            }
            // With trend selection 3, the scaling format is used whatever the unit; this value
            // cannot also be 17, so the order of the two checks does not matter.
            if (TrendValueSel == 3)
            {
                returnValue = FormatInfoScaling(arg);
            }
            return returnValue;
        }

        [DtmFunction("")]
        [UsedFunctions("TrendValueFormat,GetDeviceTrendModeSelectionForParameter,UnitConversionTable.IsSameClass,UnitConversionTable.IsPressureUnit,UnitConversionTable.ConvertUnit")]
        [UsedVariables("TrendValueUnit,TrendMeasValNr,TrendMeasValSelect,TrendValueSel,Density,DensityUnitSel")]
        protected void TrendShowValToTrendVal(DtmMethodArgument arg, string sTrendShowVal, string sTrendVal)
        {
            // These lookups are not checked for null, unlike the read direction, so the named
            // variables must exist before an edit handler runs.
            InstanceVariable vTrendVal = arg.Variables.GetVariable(sTrendVal);
            InstanceVariable vTrendShowVal = arg.Variables.GetVariable(sTrendShowVal);
            InstanceVariable vTrendValueUnit = arg.Variables.GetVariable("TrendValueUnit");

            double dTrendVal = vTrendShowVal.ValueDbl;		// Eingegebener Wert
            int iUnit = vTrendValueUnit.ValueInt;		// Eingestellte Trend-Einheit

            // The digit count is taken before any conversion and is used only to reformat the
            // shown string at the end.
            int iDigits = TrendValueFormat(arg);

            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

            // Eingestellte Messgröße
            int iMeasuredVariable = GetDeviceTrendModeSelectionForParameter(arg.Variables.GetVariable("TrendMeasValNr").ValueInt,
                            arg.Variables.GetVariable("TrendMeasValSelect").ValueInt,
                            arg.Variables.GetVariable("TrendValueSel").ValueInt, arg.Context);

            // EW unabhängig von Messgröße
            if (iMeasuredVariable == 0)
            {
                // For pressure measuring types, the entered value is converted according to the
                // class of the trend unit. Density-class and pressure units go to mHWs, and
                // flow-class units go through ConvertUnit with FLOWCLASS as the target.
                switch (subDevId.MeasType)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.DENSCLASS))
                        {
                            // The density is read in its own selected unit and converted to kg/m3
                            // only when it is not already in that unit, because the four-argument
                            // ConvertUnit receives the density value here.
                            double dDensityInKgPerM3 = arg.Variables.GetVariable("Density").ValueDbl;
                            if (arg.Variables.GetVariable("DensityUnitSel").ValueInt != (int)UnitConversionTable.UnitVals.kgPm3)
                                dDensityInKgPerM3 = UnitConversionTable.ConvertUnit(dDensityInKgPerM3, arg.Variables.GetVariable("DensityUnitSel").ValueInt, (int)UnitConversionTable.UnitVals.kgPm3);
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, iUnit, (int)UnitConversionTable.UnitVals.mHWs, dDensityInKgPerM3);
                        }
                        // These are separate if statements rather than an else chain; each one
                        // tests the original trend unit, not the value converted above.
                        if (UnitConversionTable.IsPressureUnit(iUnit))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, iUnit, (int)UnitConversionTable.UnitVals.mHWs);
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.FLOWCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, iUnit, UnitConversionTable.FLOWCLASS);
                        break;
                    // For the remaining measuring types, only density-class trend units are
                    // converted; any other unit leaves the entered value unchanged.
                    default:
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.DENSCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, iUnit, UnitConversionTable.DENSCLASS);
                        break;
                }
            }

            // EW = Abfluss
            if (iMeasuredVariable == 17 && subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
            {
                ZalvarenSubDeviceId.MeasuringTypes val = subDevId.MeasType;
                switch (val)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.FLOWCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, iUnit, UnitConversionTable.FLOWCLASS);
                        else if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.VOLCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, iUnit, UnitConversionTable.VOLCLASS);
                        break;
                }
            }

            // Korrekte Trend-Einheit speichern
            ChangeVariable(sTrendVal, dTrendVal.ToString(), arg, arg.ParameterList);
            // The shown text is rebuilt from its own numeric value with a fixed digit count; for
            // example, with 3 digits the format is "0.000", so 1.23456 shows as "1.235".
            vTrendShowVal.ValueStr = vTrendShowVal.ValueDbl.ToString("0." + new string('0', iDigits));
            // Both variables are marked as fully loaded after the edit, so the pair counts as
            // consistent.
            vTrendVal.Status = vTrendShowVal.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
        }

        [DtmFunction("")]
        [UsedFunctions("TrendValueFormat,GetDeviceTrendModeSelectionForParameter,UnitConversionTable.IsSameClass,UnitConversionTable.IsPressureUnit,UnitConversionTable.ConvertUnit")]
        [UsedVariables("TrendValueUnit,TrendMeasValNr,TrendMeasValSelect,TrendValueSel,Density,DensityUnitSel,FlowUnitSel")]
        protected void TrendValToTrendShowVal(DtmMethodArgument arg, string sTrendVal, string sTrendShowVal)
        {
            InstanceVariable vTrendVal = arg.Variables.GetVariable(sTrendVal);
            InstanceVariable vTrendShowVal = arg.Variables.GetVariable(sTrendShowVal);
            InstanceVariable vTrendValueUnit = arg.Variables.GetVariable("TrendValueUnit");
            // Returns without changing anything when any of the three variables is missing, so a
            // device without these parameters is skipped quietly.
            if (vTrendVal == null || vTrendShowVal == null || vTrendValueUnit == null)
                return;

            // Here the source is the device value, and each conversion below runs in the reverse
            // direction of the edit path.
            double dTrendVal = vTrendVal.ValueDbl;		// Wert der aus dem Gerät kommt
            int iUnit = vTrendValueUnit.ValueInt;		// Eingestellte Trend-Einheit

            int iDigits = TrendValueFormat(arg);

            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

            // Eingestellte Messgröße
            int iMeasuredVariable = GetDeviceTrendModeSelectionForParameter(arg.Variables.GetVariable("TrendMeasValNr").ValueInt,
                            arg.Variables.GetVariable("TrendMeasValSelect").ValueInt,
                            arg.Variables.GetVariable("TrendValueSel").ValueInt, arg.Context);

            // EW unabhängig von Messgröße
            if (iMeasuredVariable == 0)
            {
                switch (subDevId.MeasType)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                        // For pressure types with a density-class trend unit, the value is
                        // converted from mHWs into the trend unit using the density in kg/m3. This
                        // mirrors the edit path with source and target swapped.
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.DENSCLASS))
                        {
                            double dDensityInKgPerM3 = arg.Variables.GetVariable("Density").ValueDbl;
                            if (arg.Variables.GetVariable("DensityUnitSel").ValueInt != (int)UnitConversionTable.UnitVals.kgPm3)
                                dDensityInKgPerM3 = UnitConversionTable.ConvertUnit(dDensityInKgPerM3, arg.Variables.GetVariable("DensityUnitSel").ValueInt, (int)UnitConversionTable.UnitVals.kgPm3);
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, (int)UnitConversionTable.UnitVals.mHWs, iUnit, dDensityInKgPerM3);
                        }
                        if (UnitConversionTable.IsPressureUnit(iUnit))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, (int)UnitConversionTable.UnitVals.mHWs, iUnit);
                        // Flow-class trend units convert from FLOWCLASS into the trend unit, the
                        // reverse of the edit direction.
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.FLOWCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, UnitConversionTable.FLOWCLASS, iUnit);
                        break;
                    default:
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.DENSCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, UnitConversionTable.DENSCLASS, iUnit);
                        break;
                }
            }

            // EW = Abfluss
            if (iMeasuredVariable == 17 && subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
            {
                // In the flow case, the target unit is read from FlowUnitSel and replaces the
                // TrendValueUnit value in iUnit.
                InstanceVariable varUnit;
                ZalvarenSubDeviceId.MeasuringTypes val = subDevId.MeasType;
                switch (val)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                        varUnit = arg.Variables.GetVariable("FlowUnitSel");
                        iUnit = varUnit.ValueInt;
                        if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.FLOWCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, UnitConversionTable.FLOWCLASS, iUnit);
                        else if (UnitConversionTable.IsSameClass(iUnit, UnitConversionTable.VOLCLASS))
                            dTrendVal = UnitConversionTable.ConvertUnit(dTrendVal, UnitConversionTable.VOLCLASS, iUnit);
                        break;
                }
            }

            // The shown string is formatted from the converted value, using the digit count that
            // was computed from the trend selection before conversion.
            vTrendShowVal.ValueStr = dTrendVal.ToString("0." + new string('0', iDigits));
            // Status and Modified are copied from the device variable, so the shown value mirrors
            // its loading state instead of being marked loaded.
            vTrendShowVal.Status = vTrendVal.Status;
            vTrendShowVal.Modified = vTrendVal.Modified;
        }
        #endregion

        #region override functions for static functions ...

        // The reset job (CommJobResetPlics) sets the action item of this id; a sensor has no blocks.
        public override string ResetInformationXml(string resetType, DtmContext context)
        {
            // Reset type "13" yields <reset id="13" blockNr="0" blockSel="0"/>; ResetQuestionText
            // later parses the id attribute back as an integer.
            return string.Format("<reset id=\"{0}\" blockNr=\"0\" blockSel=\"0\"/>", resetType);
        }

        [UsedFunctions("")]
        [DtmFunction("Text für Sicherheitsabfrage vor Reset")]
        [UsedVariables("SubDeviceType")]
        public override string ResetQuestionText(string resetInfo, InstanceVariables devData, TextProvider dictionary, DtmContext context)
        {
            XmlDocument xmlResetInfo = new XmlDocument();
            // The reset info must be well-formed XML whose root carries a numeric id attribute;
            // int.Parse throws on any other id.
            xmlResetInfo.LoadXml(resetInfo);

            int nInputIDToBeReset = int.Parse(xmlResetInfo.DocumentElement.GetAttribute("id"));
            string text = "";
            // Here the measuring type is taken from the SubDeviceType variable string, while the
            // other methods use the context's DeviceTypeId.
            ZalvarenSubDeviceId subType = new ZalvarenSubDeviceId(devData.GetVariable("SubDeviceType").ValueStr);
            // The text stays empty whenever the measuring type or the reset id matches no case, so
            // callers receive an empty string rather than an exception.
            switch (subType.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    // Only the first id of each pair listed in the comments is matched; a reset id
                    // of 2, 6 or 14 yields an empty text.
                    switch (nInputIDToBeReset)
                    {
                        case 1:
                            // resetID = 1+2 Lineare EW
                            // 3390 = Lineare Messwertkennlinie
                            text = dictionary.Text("3390");
                            break;
                        case 5:
                            // resetID = 5+6 Messstellenkennzeichnung
                            // 3407 = Messstellenkennzeichnung
                            text = dictionary.Text("3407");
                            break;
                        case 13:
                            // Sicherheitsabfrage sowohl für LINEari als auch für TAbelle 
                            // resetID = 13+14+15 Linearisierung
                            // 3408 = Linearisierung
                            text = dictionary.Text("3408");
                            break;
                        case 19:
                            // resetID = 19 Ausgangscharakteristik
                            // Ausgangscharakteristik
                            text = dictionary.Text("editor_a_sId_45");
                            break;
                        case 20:
                            // resetID = 20 Ausgangssignalverhalten
                            // Ausgangssignalverhalten
                            text = dictionary.Text("editor_a_sId_44");
                            break;
                        case 500:
                            // resetID = 500 Grundjustage
                            // Grundjustage
                            text = dictionary.Text("editor_b_sId_115");
                            break;
                    }
                    break;
                // Level measuring types add volume curve (3) and customer unit (7), but do not
                // handle ids 19 and 20.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    switch (nInputIDToBeReset)
                    {
                        case 1:
                            // resetID = 1+2 Lineare EW
                            // 3434 = Lineare Behälterkennlinie
                            text = dictionary.Text("3434");
                            break;
                        case 3:
                            // resetID = 3+4 Volumenkennlinie
                            // 3378 = Volumenkennlinie
                            text = dictionary.Text("3378");
                            break;
                        case 5:
                            // resetID = 5+6 Messstellenkennzeichnung
                            // 3407 = Messstellenkennzeichnung
                            text = dictionary.Text("3407");
                            break;
                        case 7:
                            // resetID = 7+8 Kundenspezifische Einheit
                            // 3435 = Kundenspezifische Einheit
                            text = dictionary.Text("3435");
                            break;
                        case 13:
                            // resetID = 13+14+15 Linearisierung
                            // 3408 = Linearisierung
                            text = dictionary.Text("3408");
                            break;
                        case 500:
                            // resetID = 500 Grundjustage
                            // Grundjustage
                            text = dictionary.Text("editor_b_sId_115");
                            break;
                    }
                    break;
                default:
                    break;
            }
            return text;
        }

        [DtmFunction("Parameteranpassung (für neue Parameter)")]
        [UsedVariables("TrendTriggerDifferenceShow,TrendStartConditionThresholdShow,TrendStopConditionThresholdShow")]
        [UsedFunctions("PostReadTrendTriggerDifference,PostReadTrendStartConditionThreshold,PostReadTrendStopConditionThreshold")]
        public override void ParameterInitCustomization(DtmContext context, InstanceVariables devData, Parameters parList)
        {
            // One argument object is built over the instance data and context and shared by all
            // three PostRead calls below.
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, null);
            // Each shown variable is recomputed from its device value only when it exists and is
            // invalidModified; the three checks are independent, so any combination can run.
            if (devData.GetVariable("TrendTriggerDifferenceShow") != null &&
                devData.GetVariable("TrendTriggerDifferenceShow").Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            {
                PostReadTrendTriggerDifference(arg);
            }
            if (devData.GetVariable("TrendStartConditionThresholdShow") != null &&
                devData.GetVariable("TrendStartConditionThresholdShow").Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            {
                PostReadTrendStartConditionThreshold(arg);
            }
            if (devData.GetVariable("TrendStopConditionThresholdShow") != null &&
                devData.GetVariable("TrendStopConditionThresholdShow").Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
            {
                PostReadTrendStopConditionThreshold(arg);
            }
        }

        [UsedFunctions("")]
        [UsedVariables("")]
        public override void CopyDynamicValuesToInstanceData(DtmMethodArgument arg, XmlElement xeDynamicValues)
        {
            // Each child element is expected to carry name, valueStr and status attributes.
            foreach (XmlElement xeDynamicValue in xeDynamicValues.ChildNodes)
            {
                string varname = xeDynamicValue.GetAttribute("name");
                InstanceVariable var = arg.Variables.GetVariable(varname);
                // Names with no matching instance variable are ignored.
                if (var != null)
                {
                    Parameter par = arg.ParameterList.Items.GetItemByName(varname);
                    // Only parameters whose Dynamic property is true take the value; a parameter
                    // without that property defaults to false and is skipped.
                    if (par != null && (bool)par.GetPropertyValue("Dynamic", false))
                    {
                        var.ValueStr = xeDynamicValue.GetAttribute("valueStr");

                        // GetAttribute returns an empty string for a missing attribute, so only an
                        // explicit status "3" marks the value as loaded; anything else marks it
                        // invalidModified.
                        switch (xeDynamicValue.GetAttribute("status"))
                        {
                            case "3":
                                var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                break;
                            default:
                                var.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                                break;
                        }

                    }
                }
            }
        }

        [UsedFunctions("GetStatusId,GetStatusText")]
        [UsedVariables("DeviceState,NamurState")]
        [DtmFunction("Anzeige des Gerätestatus für Seite Diagnose")]
        public override string ZalvarenStateValueFunction(DtmMethodArgument arg)
        {
            // The result has the form status id followed by the status text in parentheses; both
            // parts are derived from the same DeviceState string.
            string deviceState = arg.Variables.GetVariable("DeviceState").ValueStr;
            string StatusId = GetStatusId(arg, deviceState, arg.Variables.GetVariable("NamurState").ValueStr);
            return StatusId + " (" + GetStatusText(arg, deviceState) + ")";
        }

        /// <summary>Name of the dynamic value the sensor measures: distance, sensor value (pressure) or capacitance.</summary>
        private static string sensorValueName(ZalvarenSubDeviceId.MeasuringTypes measType)
        {
            // Pressure types map to SensorValue and capacitive devices to Capacitance; every other
            // measuring type, including puls, son and flex, falls to Distance.
            switch (measType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    return "SensorValue";
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    return "Capacitance";
                default:
                    return "Distance";
            }
        }

        [DtmFunction("Messwerte die im DTM-Messwertfenster angezeigt werden")]
        [UsedFunctions("TempValueVisible,LevelValueVisible")]
        [UsedVariables("SubDeviceType,DeviceUnit")]
        public MvItemInfoList MeasValueWindowList(DtmMethodArgument arg)
        {
            // Names of the dynamic values the P2 cyclic job (CommJobDynValuesPlics) delivers.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // For example, a capacitive HART device with temperature visible lists Capacitance,
            // Percent, LinPercent, Current and Temperature, in that order.
            MvItemInfoList list = new MvItemInfoList();
            list.Items.Add(new MvItemInfo(sensorValueName(subDevId.MeasType), arg));
            // Comparing the returned name limits the Level item to pressure measuring types, and
            // only when LevelValueVisible allows it.
            if (sensorValueName(subDevId.MeasType) == "SensorValue" && LevelValueVisible(arg.Variables))
                list.Items.Add(new MvItemInfo("Level", arg));
            list.Items.Add(new MvItemInfo("Percent", arg));
            list.Items.Add(new MvItemInfo("LinPercent", arg));
            // The Current item is added only for HART devices.
            if (subDevId.IsHartDevice())
                list.Items.Add(new MvItemInfo("Current", arg));
            if (TempValueVisible(arg.Variables))
                list.Items.Add(new MvItemInfo("Temperature", arg));
            return list;
        }

        [DtmFunction("Diagnosewerte die im DTM-Diagnosefenster angezeigt werden")]
        [UsedFunctions("TempValueVisible")]
        [UsedVariables("SubDeviceType")]
        public MvItemInfoList DiagnosisWindowList(DtmMethodArgument arg)
        {
            // Item names are the ones diagnosePageSensor builds pages for.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            MvItemInfoList list = new MvItemInfoList();
            // The DeviceState item gets its label from dictionary text 3606 rather than from the
            // argument like the other items.
            list.Items.Add(new MvItemInfo("DeviceState", arg.Dictionary.Text("3606")));
            // In this list, Temperature comes before Current, while the measured-value list places
            // Current first.
            list.Items.Add(new MvItemInfo(sensorValueName(subDevId.MeasType), arg));
            if (TempValueVisible(arg.Variables))
                list.Items.Add(new MvItemInfo("Temperature", arg));
            if (subDevId.IsHartDevice())
                list.Items.Add(new MvItemInfo("Current", arg));
            // PeakValues is always added last, whatever the device type.
            list.Items.Add(new MvItemInfo("PeakValues", arg));
            return list;
        }

        [DtmFunction("Schleppzeiger die im DTM-Diagnosefenster angezeigt werden")]
        [UsedFunctions("")]
        [UsedVariables("")]
        public MvItemInfoList DiagnosisWindowPeakValueList(DtmMethodArgument arg)
        {
            // The two peak items are fixed and do not depend on device type or visibility.
            MvItemInfoList list = new MvItemInfoList();
            list.Items.Add(new MvItemInfo("PeakMeasValMin", arg));
            list.Items.Add(new MvItemInfo("PeakMeasValMax", arg));
            return list;
        }

        [DtmFunction("Status für Profibus-Ausgang 1 ermitteln")]
        [UsedFunctions("GetFbOutState")]
        [UsedVariables("PaOutState")]
        public string PaFb1OutStateValueFunction(DtmMethodArgument arg)
        {
            // Status and sub-status of the same output both read PaOutState and differ only in the
            // helper that evaluates it.
            return GetFbOutState(arg, "PaOutState");
        }
        [DtmFunction("SubStatus für Profibus-Ausgang 1 ermitteln")]
        [UsedFunctions("GetFbOutSubState")]
        [UsedVariables("PaOutState")]
        public string PaFb1OutSubStateValueFunction(DtmMethodArgument arg)
        {
            return GetFbOutSubState(arg, "PaOutState");
        }

        [DtmFunction("Status für Profibus-Ausgang 2 ermitteln")]
        [UsedFunctions("GetFbOutState")]
        [UsedVariables("PaOutState2")]
        public string PaFb2OutStateValueFunction(DtmMethodArgument arg)
        {
            // The second Profibus output follows the same pattern as the first, using PaOutState2.
            return GetFbOutState(arg, "PaOutState2");
        }
        [DtmFunction("SubStatus für Profibus-Ausgang 2 ermitteln")]
        [UsedFunctions("GetFbOutSubState")]
        [UsedVariables("PaOutState2")]
        public string PaFb2OutSubStateValueFunction(DtmMethodArgument arg)
        {
            return GetFbOutSubState(arg, "PaOutState2");
        }




        [DtmFunction("Status für FF-Ausgang 1 ermitteln")]
        [UsedFunctions("GetFbOutState")]
        [UsedVariables("FfOut1State")]
        public string FfFb1OutStateValueFunction(DtmMethodArgument arg)
        {
            // The FF outputs 1 to 3 each pair one state variable with the shared status and
            // sub-status helpers.
            return GetFbOutState(arg, "FfOut1State");
        }
        [DtmFunction("SubStatus für FF-Ausgang 1 ermitteln")]
        [UsedFunctions("GetFbOutSubState")]
        [UsedVariables("FfOut1State")]
        public string FfFb1OutSubStateValueFunction(DtmMethodArgument arg)
        {
            return GetFbOutSubState(arg, "FfOut1State");
        }

        [DtmFunction("Status für FF-Ausgang 2 ermitteln")]
        [UsedFunctions("GetFbOutState")]
        [UsedVariables("FfOut2State")]
        public string FfFb2OutStateValueFunction(DtmMethodArgument arg)
        {
            return GetFbOutState(arg, "FfOut2State");
        }
        [DtmFunction("SubStatus für FF-Ausgang 2 ermitteln")]
        [UsedFunctions("GetFbOutSubState")]
        [UsedVariables("FfOut2State")]
        public string FfFb2OutSubStateValueFunction(DtmMethodArgument arg)
        {
            // The sub-status for FF output 2 reads the same FfOut2State variable as its status
            // function.
            return GetFbOutSubState(arg, "FfOut2State");
        }

        [DtmFunction("Status für FF-Ausgang 3 ermitteln")]
        [UsedFunctions("GetFbOutState")]
        [UsedVariables("FfOut3State")]
        public string FfFb3OutStateValueFunction(DtmMethodArgument arg)
        {
            return GetFbOutState(arg, "FfOut3State");
        }
        [DtmFunction("SubStatus für FF-Ausgang 3 ermitteln")]
        [UsedFunctions("GetFbOutSubState")]
        [UsedVariables("FfOut3State")]
        public string FfFb3OutSubStateValueFunction(DtmMethodArgument arg)
        {
            // The sub-status for FF output 3 is evaluated from FfOut3State by GetFbOutSubState.
            return GetFbOutSubState(arg, "FfOut3State");
        }
        #endregion

    }
}
