/*
 * Validation and selection-list callbacks for Puls and Flex devices, all driven by the
 * DtmMethodArgument passed in. Each validator parses arg.ValueToCheck and checks it against
 * limits: range limits read from the parameter description, converted to the device unit when
 * needed, or the partner adjustment percentage. It then sets the target variable's Status to
 * validModified or invalidModified and, on rejection, writes a dictionary message into
 * arg.OutParameter. Device-specific public wrappers pick variable names by device family and call
 * shared private or public workers. The list functions build SelectionList objects whose entries
 * depend on device family, firmware version, bus type, visibility predicates and
 * arg.GenerateMaxEnumList.
 */
using System;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Version: P3_2.2.5 PLS
    /// </summary>
    public partial class P3PulsFlexFunctions : P3Functions
    {
		#region ValidationFunctions

        /// <summary>
        /// validate adjust minpercent
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich Prozent (nur wichtig für WHG")]
        [UsedVariables("AdjustMaxPercent,AdjustMinPercent,Level_AdjustmentData_MaxPercentValue,Level_AdjustmentData_MinPercentValue,ApprovalWhg")]
        [UsedFunctions("IsPuls,IsFlex")]
        public bool ValidationCheckAdjustMinPercent(DtmMethodArgument arg)
        {
            // Puls devices validate the AdjustMaxPercent/AdjustMinPercent pair and Flex devices
            // validate the level adjustment pair. Any other device type falls through and is
            // accepted with true, leaving the variable status and OutParameter untouched.
            if (IsPuls(arg.Context.DeviceTypeId))
            {
                // Argument order is max name first, then min name, matching the private overload's
                // parameter order; swapping them would compare the value against itself.
                return ValidationCheckAdjustMinPercent(arg, "AdjustMaxPercent", "AdjustMinPercent");
            }
            else if (IsFlex(arg.Context.DeviceTypeId))
            {
                // Same check as for Puls, applied to the Flex level adjustment variables.
                return ValidationCheckAdjustMinPercent(arg, "Level_AdjustmentData_MaxPercentValue", "Level_AdjustmentData_MinPercentValue");
            }
            // Reached only when the device is neither Puls nor Flex.
            return true;
        }

        /// <summary>
        /// Interface counterpart of the min-percent check: only Flex devices have the interface
        /// adjustment pair, so every other device type returns true without checking.
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich Prozent (nur wichtig für WHG")]
        [UsedVariables("Interface_AdjustmentData_MaxPercentValue,Interface_AdjustmentData_MinPercentValue")]
        [UsedFunctions("IsFlex,ValidationCheckAdjustMinPercent")]
        public bool ValidationCheckAdjustMinPercentInterface(DtmMethodArgument arg)
        {
            if (IsFlex(arg.Context.DeviceTypeId))
            {
                // Reuses the shared min-percent worker with the interface variable names, so the
                // equality, WHG and range rules are identical to the level variant.
                return ValidationCheckAdjustMinPercent(arg, "Interface_AdjustmentData_MaxPercentValue", "Interface_AdjustmentData_MinPercentValue");
            }
            return true;
        }

        /// <summary>
        /// validate adjust minpercent
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich Prozent (nur wichtig für WHG")]
        [UsedVariables("ApprovalWhg")]
        [UsedFunctions("RangeChecker.CheckRanges")]
        private bool ValidationCheckAdjustMinPercent(DtmMethodArgument arg, string varName_AdjustMaxPercent, string varName_AdjustMinPercent)
        {
            // The current max percentage is the reference the new minimum is compared against; it
            // is read before parsing so both the equality and WHG rules use the stored value, not
            // a pending edit.
            double maxPercent = arg.Variables.GetVariable(varName_AdjustMaxPercent).ValueDbl;
            // Keeps 0.0 when parsing fails, but result is then false, so this value never reaches
            // the equality or WHG comparisons.
            double newMinPercent = 0.0;
            bool result = true;
            try
            {
                // Any parse exception is swallowed and turned into result = false, which later
                // routes to the invalidModified branch with the range message.
                newMinPercent = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }

            if (result)
            {
                // CheckRanges is run against the min-percent parameter's description; the parsed
                // double is converted back to a string for it.
                RangeChecker rangeChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                result = rangeChecker.CheckRanges(arg.ParameterList.Items.GetItemByName(varName_AdjustMinPercent), newMinPercent.ToString());
                // This exact double equality is tested even when CheckRanges has just failed, so
                // an equal value always yields the equality message instead of the range message.
                // The variable status is not changed on this path. Example: max 100, input "100"
                // returns false with text 3608.
                if (newMinPercent == maxPercent)
                {
                    arg.OutParameter = arg.Dictionary.Text("3608");//Der Min.-Abgleich-Prozent darf nicht gleich dem Max.-Abgleich-Prozent sein!
                    return false;
                }
            }
            // The WHG rule applies only when ApprovalWhg is 1 and demands the minimum stay below
            // the maximum. Example: max 80, input "90", range accepted, ApprovalWhg 1 gives 90 >=
            // 80, so text 2046 and false; with ApprovalWhg 0 the same input is accepted.
            if (result && arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1 && newMinPercent >= maxPercent)
            {
                arg.OutParameter = arg.Dictionary.Text("2046");
                return false;
            }
            else if (result)
            {
                // Only a value that parsed, passed CheckRanges, differs from max and satisfies the
                // WHG rule is marked validModified.
                arg.Variables.GetVariable(varName_AdjustMinPercent).Status = InstanceDataStatusTypes.validModified;
                return true;
            }
            else
            {
                // Reached for a parse failure or a CheckRanges failure; both mark the variable
                // invalidModified and report the allowed range.
                arg.Variables.GetVariable(varName_AdjustMinPercent).Status = InstanceDataStatusTypes.invalidModified;
                Parameter pAdjMinPercent = arg.ParameterList.Items.GetItemByName(varName_AdjustMinPercent);
                // RangeMin and RangeMax are read from the parameter description, with -10.0 and
                // 110.0 as fallbacks when no property value is supplied.
                double rangeMin = DtmMethodsBase.DoubleParse(pAdjMinPercent.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "-10.0"));
                double rangeMax = DtmMethodsBase.DoubleParse(pAdjMinPercent.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "110.0"));
                // The limits are formatted with up to three decimals and joined with "...", e.g.
                // -10 and 110 give "-10...110", 0.12345 becomes "0.123".
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", rangeMin) + "..." + String.Format("{0:0.###}", rangeMax));
                return false;
            }
        }

        /// <summary>
        /// validate adjust maxpercent,
        /// check if newval is within limits defined in the device description and > AdjustMinPercent
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich Prozent")]
        [UsedVariables("AdjustMinPercent,AdjustMaxPercent,Level_AdjustmentData_MaxPercentValue,Level_AdjustmentData_MinPercentValue,ApprovalWhg")]
        [UsedFunctions("IsPuls,IsFlex")]
        public bool ValidationCheckAdjustMaxPercent(DtmMethodArgument arg)
        {
            // Same device-family dispatch as the min check: Puls uses
            // AdjustMaxPercent/AdjustMinPercent, Flex the level pair, other devices pass with
            // true.
            if (IsPuls(arg.Context.DeviceTypeId))
            {
                // Argument order again is max name first, min name second, as the private worker
                // expects.
                return ValidationCheckAdjustMaxPercent(arg, "AdjustMaxPercent", "AdjustMinPercent");
            }
            else if (IsFlex(arg.Context.DeviceTypeId))
            {
                return ValidationCheckAdjustMaxPercent(arg, "Level_AdjustmentData_MaxPercentValue", "Level_AdjustmentData_MinPercentValue");
            }
            // Non-Puls, non-Flex devices are accepted without any check.
            return true;
        }

        /// <summary>
        /// Interface counterpart for the max percentage; only Flex devices are validated, all
        /// others return true.
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich Prozent")]
        [UsedVariables("Interface_AdjustmentData_MaxPercentValue,Interface_AdjustmentData_MinPercentValue")]
        [UsedFunctions("IsFlex,ValidationCheckAdjustMaxPercent")]
        public bool ValidationCheckAdjustMaxPercentInterface(DtmMethodArgument arg)
        {
            if (IsFlex(arg.Context.DeviceTypeId))
            {
                // Delegates to the shared max-percent worker with the Flex interface variable
                // names.
                return ValidationCheckAdjustMaxPercent(arg, "Interface_AdjustmentData_MaxPercentValue", "Interface_AdjustmentData_MinPercentValue");
            }
            return true;
        }

        /// <summary>
        /// validate adjust maxpercent,
        /// check if newval is within limits defined in the device description and > AdjustMinPercent
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich Prozent")]
        [UsedVariables("ApprovalWhg")]
        [UsedFunctions("RangeChecker.CheckRanges")]
        private bool ValidationCheckAdjustMaxPercent(DtmMethodArgument arg, string varName_AdjustMaxPercent, string varName_AdjustMinPercent)
        {
            // Mirrors the min-percent worker with roles swapped: the stored min percentage is the
            // fixed reference for the new maximum.
            double minPercent = arg.Variables.GetVariable(varName_AdjustMinPercent).ValueDbl;
            double newMaxPercent = 0.0;
            bool result = true;
            try
            {
                // A failed parse leaves newMaxPercent at 0.0 and sets result false, which leads to
                // the range message branch.
                newMaxPercent = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }

            if (result)
            {
                RangeChecker rangeChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                // Range is checked against the max-percent parameter's description, not the min
                // one.
                result = rangeChecker.CheckRanges(arg.ParameterList.Items.GetItemByName(varName_AdjustMaxPercent), newMaxPercent.ToString());
                // Equality with the stored minimum is rejected even if CheckRanges failed, so this
                // message wins over the range message and the status stays unchanged.
                if (minPercent == newMaxPercent)
                {
                    arg.OutParameter = arg.Dictionary.Text("3608");//Der Min.-Abgleich-Prozent darf nicht gleich dem Max.-Abgleich-Prozent sein!
                    return false;
                }
            }
            // Under WHG approval (ApprovalWhg == 1) the maximum must exceed the minimum. Example:
            // min 20, input "10", range accepted, 20 >= 10 gives text 2046 and false.
            if (result && arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1 && minPercent >= newMaxPercent)
            {
                arg.OutParameter = arg.Dictionary.Text("2046");
                return false;
            }
            else if (result)
            {
                // Accepted values are marked validModified on the max-percent variable only; the
                // partner min variable keeps its status.
                arg.Variables.GetVariable(varName_AdjustMaxPercent).Status = InstanceDataStatusTypes.validModified;
                return true;
            }
            else
            {
                // Parse or CheckRanges failure marks the max variable invalidModified.
                arg.Variables.GetVariable(varName_AdjustMaxPercent).Status = InstanceDataStatusTypes.invalidModified;
                Parameter pAdjMaxPercent = arg.ParameterList.Items.GetItemByName(varName_AdjustMaxPercent);
                // Fallback limits -10.0 and 110.0 apply when the description yields no value, same
                // as the min check.
                double rangeMin = DtmMethodsBase.DoubleParse(pAdjMaxPercent.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "-10.0"));
                double rangeMax = DtmMethodsBase.DoubleParse(pAdjMaxPercent.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "110.0"));
                // Reports the allowed range formatted with at most three decimals, e.g.
                // "-10...110".
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", rangeMin) + "..." + String.Format("{0:0.###}", rangeMax));
                return false;
            }
        }

        /// <summary>
        /// validate pipe diameter,
        /// check if new value is within device description limits
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Rohrdurchmesser")]
        [UsedVariables("PipeDiameter,DeviceUnit")]
        [UsedFunctions("")]
        public bool ValidationCheckPipeDiameter(DtmMethodArgument arg)
        {
            // The limits come from the PipeDiameter parameter's RangeMin/RangeMax, defaulting to
            // 0.0 and 1.0.
            Parameter pPipeDiameter = arg.ParameterList.Items.GetItemByName("PipeDiameter");
            double lenMin = DtmMethodsBase.DoubleParse(pPipeDiameter.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
            double lenMax = DtmMethodsBase.DoubleParse(pPipeDiameter.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "1.0"));
            UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
            int unitType = arg.Variables.GetVariable("DeviceUnit").ValueInt;
            // The description limits are taken as values in the unit whose HART code is 45. When
            // DeviceUnit maps to a different HART unit, both limits are converted into DeviceUnit
            // so they compare directly with the user's input, which is in the device unit.
            if (unitList.GetHartUnit(unitType) != 45) // GetHartUnit(unitType)="length unitcode"
            {
                // The source unit code is looked up from HART code 45 for this context; the target
                // is the raw DeviceUnit value.
                lenMin = unitList.ConvertUnit(lenMin, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
                lenMax = unitList.ConvertUnit(lenMax, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
            }
            // 45 = "length unitcode"

            // neuer Wert ermitteln
            double newVal = arg.Variables.GetVariable("PipeDiameter").ValueDbl;
            // newVal starts as the stored value, but it is overwritten by the parse or ignored
            // when parsing fails.
            bool result = true;
            try
            {
                // An unparsable input leaves result false and produces the range message below.
                newVal = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }
            // Both limits are inclusive: a value equal to lenMin or lenMax is accepted.
            if (result)
                if ((newVal < lenMin) || (newVal > lenMax))
                    result = false;


            // Only the PipeDiameter variable's status is changed; OutParameter is left untouched
            // on success.
            if (result)
                arg.Variables.GetVariable("PipeDiameter").Status = InstanceDataStatusTypes.validModified;
            else
            {
                arg.Variables.GetVariable("PipeDiameter").Status = InstanceDataStatusTypes.invalidModified;
                // The message shows the converted limits, so the range is in the same unit the
                // user typed in.
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", lenMin) + "..." + String.Format("{0:0.###}", lenMax));
            }
            return result;
        }

        /// <summary>
        /// prüfung auf sondenlänge und erdungsrohr-länge (bei koax-sonden)
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Sondenlaenge")]
        [UsedVariables("ProbeFlex_Length,DeviceUnit")]
        [UsedFunctions("")]
        public bool ValidationCheckProbeFlex_Length(DtmMethodArgument arg)
        {
            // Same scheme as the pipe diameter check, applied to ProbeFlex_Length: limits from
            // RangeMin/RangeMax with 0.0 and 1.0 as fallbacks.
            Parameter pRohrdurchmesser = arg.ParameterList.Items.GetItemByName("ProbeFlex_Length");
            double lenMin = DtmMethodsBase.DoubleParse(pRohrdurchmesser.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
            double lenMax = DtmMethodsBase.DoubleParse(pRohrdurchmesser.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "1.0"));
            UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
            int unitType = arg.Variables.GetVariable("DeviceUnit").ValueInt;
            // Limits are converted from the unit of HART code 45 into DeviceUnit only when the two
            // differ.
            if (unitList.GetHartUnit(unitType) != 45) // GetHartUnit(unitType)="length unitcode"
            {
                lenMin = unitList.ConvertUnit(lenMin, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
                lenMax = unitList.ConvertUnit(lenMax, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
            }
            // 45 = "length unitcode"

            // neuer Wert ermitteln
            double newVal = arg.Variables.GetVariable("ProbeFlex_Length").ValueDbl;
            // Parse failure sets result false; otherwise the parsed value replaces the stored one
            // for the comparison.
            bool result = true;
            try
            {
                newVal = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }
            // Inclusive range check against the possibly converted limits.
            if (result)
                if ((newVal < lenMin) || (newVal > lenMax))
                    result = false;


            // The status on ProbeFlex_Length records the outcome: validModified when in range,
            // invalidModified otherwise.
            if (result)
                arg.Variables.GetVariable("ProbeFlex_Length").Status = InstanceDataStatusTypes.validModified;
            else
            {
                arg.Variables.GetVariable("ProbeFlex_Length").Status = InstanceDataStatusTypes.invalidModified;
                // The reported range uses the converted limits with up to three decimals.
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", lenMin) + "..." + String.Format("{0:0.###}", lenMax));
            }
            return result;
        }

        /// <summary>
        /// pruefung auf behaelterhoehe D
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Behälterhöhe D")]
        [UsedVariables("LinarizationCurve_VesselHeight,DeviceUnit")]
        [UsedFunctions("")]
        public bool ValidationCheckLinarizationCurve_VesselHeight(DtmMethodArgument arg)
        {
            // Vessel height check with the same pattern: description limits with 0.0 and 1.0
            // fallbacks for LinarizationCurve_VesselHeight.
            Parameter pRohrdurchmesser = arg.ParameterList.Items.GetItemByName("LinarizationCurve_VesselHeight");
            double lenMin = DtmMethodsBase.DoubleParse(pRohrdurchmesser.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
            double lenMax = DtmMethodsBase.DoubleParse(pRohrdurchmesser.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "1.0"));
            UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
            int unitType = arg.Variables.GetVariable("DeviceUnit").ValueInt;
            // Converts both limits into DeviceUnit when it is not the unit of HART code 45.
            if (unitList.GetHartUnit(unitType) != 45) // GetHartUnit(unitType)="length unitcode"
            {
                lenMin = unitList.ConvertUnit(lenMin, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
                lenMax = unitList.ConvertUnit(lenMax, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
            }
            // 45 = "length unitcode"

            // neuer Wert ermitteln
            double newVal = arg.Variables.GetVariable("LinarizationCurve_VesselHeight").ValueDbl;
            // A failed parse is treated like an out-of-range value.
            bool result = true;
            try
            {
                newVal = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }
            // Bounds are inclusive on both ends.
            if (result)
                if ((newVal < lenMin) || (newVal > lenMax))
                    result = false;


            // Marks LinarizationCurve_VesselHeight valid on success; failure marks it invalid and
            // sets the range message.
            if (result)
                arg.Variables.GetVariable("LinarizationCurve_VesselHeight").Status = InstanceDataStatusTypes.validModified;
            else
            {
                arg.Variables.GetVariable("LinarizationCurve_VesselHeight").Status = InstanceDataStatusTypes.invalidModified;
                // The message range is in the device unit after conversion.
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", lenMin) + "..." + String.Format("{0:0.###}", lenMax));
            }
            return result;
        }

        /// <summary>
        /// pruefung auf Stutzenkorrektur h
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Stutzenkorrektur h")]
        [UsedVariables("LinarizationCurve_SensorZeroToVesselTopDistance,DeviceUnit")]
        [UsedFunctions("")]
        public bool ValidationCheckLinarizationCurve_SensorZeroToVesselTopDistance(DtmMethodArgument arg)
        {
            // Same pattern for LinarizationCurve_SensorZeroToVesselTopDistance, with 0.0 and 1.0
            // as fallback limits.
            Parameter pRohrdurchmesser = arg.ParameterList.Items.GetItemByName("LinarizationCurve_SensorZeroToVesselTopDistance");
            double lenMin = DtmMethodsBase.DoubleParse(pRohrdurchmesser.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
            double lenMax = DtmMethodsBase.DoubleParse(pRohrdurchmesser.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "1.0"));
            UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
            int unitType = arg.Variables.GetVariable("DeviceUnit").ValueInt;
            // Limit conversion happens only when DeviceUnit does not map to HART code 45.
            if (unitList.GetHartUnit(unitType) != 45) // GetHartUnit(unitType)="length unitcode"
            {
                lenMin = unitList.ConvertUnit(lenMin, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
                lenMax = unitList.ConvertUnit(lenMax, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
            }
            // 45 = "length unitcode"

            // neuer Wert ermitteln
            double newVal = arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl;
            // Parse failure leads to the invalid branch with the range message.
            bool result = true;
            try
            {
                newVal = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }
            // Inclusive comparison against the converted limits.
            if (result)
                if ((newVal < lenMin) || (newVal > lenMax))
                    result = false;


            // The variable's status reflects the result: validModified or invalidModified.
            if (result)
                arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").Status = InstanceDataStatusTypes.validModified;
            else
            {
                arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").Status = InstanceDataStatusTypes.invalidModified;
                // Reports the converted range formatted with at most three decimals.
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", lenMin) + "..." + String.Format("{0:0.###}", lenMax));
            }
            return result;
        }

        /// <summary>
        /// check if newval is within limits defined in the device description
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Störsignalausblendung Distanz")]
        [UsedVariables("DeviceUnit")]
        [UsedFunctions("")]
        public bool ValidationCheckFalseSignal(DtmMethodArgument arg, string varname_distance)
        {
            // Shared worker for the false signal distance variables; varname_distance picks both
            // the parameter description and the variable whose status is set.
            Parameter p = arg.ParameterList.Items.GetItemByName(varname_distance);
            double lenMin = DtmMethodsBase.DoubleParse(p.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
            // The upper fallback here is 100.0, unlike the 1.0 used by the other length checks.
            double lenMax = DtmMethodsBase.DoubleParse(p.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "100.0"));
            UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
            int unitType = arg.Variables.GetVariable("DeviceUnit").ValueInt;

            // GetHartUnit(unitType)="length unitcode"
            if (unitList.GetHartUnit(unitType) != 45)
            {
                lenMin = unitList.ConvertUnit(lenMin, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
                lenMax = unitList.ConvertUnit(lenMax, UnitList.GetUnitCodeFromHart(45, arg.Context), unitType);
            }

            // neuer Wert ermitteln
            double newVal = arg.Variables.GetVariable(varname_distance).ValueDbl;
            // newVal is replaced by the parsed input; a parse exception turns result false instead
            // of propagating.
            bool result = true;
            try
            {
                newVal = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }
            // Inclusive bounds: a value exactly at either limit is accepted.
            if (result)
                if ((newVal < lenMin) || (newVal > lenMax))
                    result = false;


            // Status is written on the variable named by varname_distance, so each wrapper marks
            // only its own variable.
            if (result)
                arg.Variables.GetVariable(varname_distance).Status = InstanceDataStatusTypes.validModified;
            else
            {
                arg.Variables.GetVariable(varname_distance).Status = InstanceDataStatusTypes.invalidModified;
                // The range message shows the converted limits.
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", lenMin) + "..." + String.Format("{0:0.###}", lenMax));
            }
            return result;
        }

        /// <summary>
        /// check if newval is within limits defined in the device description
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Störsignalausblendung Distanz")]
		[UsedFunctions("ValidationCheckFalseSignal")]
		[UsedVariables("FalseSignalFunctionDistance")]
		public bool ValidationCheckFalseSignalDistance(DtmMethodArgument arg)
        {
            // Validates FalseSignalFunctionDistance through the shared worker.
            return this.ValidationCheckFalseSignal(arg, "FalseSignalFunctionDistance");
        }

        /// <summary>
        /// check if newval is within limits defined in the device description
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Störsignalausblendung Bereich löschen min-Wert")]
		[UsedFunctions("ValidationCheckFalseSignal")]
		[UsedVariables("FalseSignalFunctionRangeFrom")]
		public bool ValidationCheckFalseSignalRangeFrom(DtmMethodArgument arg)
        {
            // Validates the lower bound of the range to delete; it is checked only against the
            // description limits, not against FalseSignalFunctionRangeTo.
            return this.ValidationCheckFalseSignal(arg, "FalseSignalFunctionRangeFrom");
        }

        /// <summary>
        /// check if newval is within limits defined in the device description
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Störsignalausblendung Bereich löschen max-Wert")]
		[UsedFunctions("ValidationCheckFalseSignal")]
		[UsedVariables("FalseSignalFunctionRangeTo")]
		public bool ValidationCheckFalseSignalRangeTo(DtmMethodArgument arg)
        {
            // Validates the upper bound of the range to delete, again only against its own
            // description limits.
            return this.ValidationCheckFalseSignal(arg, "FalseSignalFunctionRangeTo");
        }

        /// <summary>
        /// pruefung auf Kompansation von Dampfphaseneinfluss Temperaturunterschied
        /// Figure 6.3_03.uk
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Temperaturoffset Dampfkompensation")]
        [UsedVariables("CompensationEchoDetection_TemperatureDifference,TemperatureUnit")]
        [UsedFunctions("")]
        public bool ValidationCheckCompensationEchoDetection(DtmMethodArgument arg)
        {
            // Validates a temperature difference, so the limits are scaled without any offset when
            // the unit is Fahrenheit.
            UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
            string paramName = "CompensationEchoDetection_TemperatureDifference";
            Parameter p = arg.ParameterList.Items.GetItemByName(paramName);
            // Fallback limits are -500.0 and 500.0 when the description yields no value.
            double tempMin = DtmMethodsBase.DoubleParse(p.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "-500.0"));
            double tempMax = DtmMethodsBase.DoubleParse(p.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "500.0"));
            int unitType = arg.Variables.GetVariable("TemperatureUnit").ValueInt;
            // Only HART unit 33 triggers rescaling; every other temperature unit uses the
            // description limits unchanged.
            if (unitList.GetHartUnit(unitType) == 33)	// if unitType "degrees Fahrenheit" than change limits
            {
                // Multiplying by 1.8 turns a difference into Fahrenheit degrees. Example:
                // -500..500 becomes -900..900; adding 32 would be wrong for a difference.
                tempMin = tempMin * 1.8;		//	in Fahrenheit
                tempMax = tempMax * 1.8;
            }

            // neuer Wert ermitteln
            double tempVal = arg.Variables.GetVariable(paramName).ValueDbl;
            // A failed parse marks the input invalid and shows the (possibly scaled) range.
            bool result = true;
            try
            {
                tempVal = DtmMethodsBase.DoubleParseWithException(arg.ValueToCheck);
            }
            catch
            {
                result = false;
            }
            // Inclusive bounds against the possibly scaled limits.
            if (result)
                if (tempVal < tempMin || tempVal > tempMax)
                    result = false;


            if (result)
                arg.Variables.GetVariable(paramName).Status = InstanceDataStatusTypes.validModified;
            else
            {
                // On failure the variable is marked invalidModified and the message shows the
                // limits in the active temperature unit.
                arg.Variables.GetVariable(paramName).Status = InstanceDataStatusTypes.invalidModified;
                arg.OutParameter = arg.Dictionary.Text("stefan_sId_31", String.Format("{0:0.###}", tempMin) + "..." + String.Format("{0:0.###}", tempMax));
            }
            return result;
        }
		#endregion ValidationFunctions

		#region ListFunctions

        /// <summary>
        /// Die Liste für die Sprachauswahl erstellen.
        /// </summary>
        [DtmFunction("Liste für die Sprachauswahl")]
        [DDExportableList]
        [UsedVariables("FirmwareVersion")]
        [UsedFunctions("IsPuls")]
        public override SelectionList DisplaySprache(DtmMethodArgument arg)
        {
            // Keys are the language codes the device stores; the display text comes from the
            // dictionary.
            SelectionList varVege_DisplaySelectionList = new SelectionList();

            // Puls devices get a fixed base list and two further entries depending on firmware
            // version; all other device types use the else branch.
            if (IsPuls(arg.Context.DeviceTypeId))
            {
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("49", arg.Dictionary.Text("2617"))); //Deutsch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("44", arg.Dictionary.Text("2618"))); //Englisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("33", arg.Dictionary.Text("2619"))); //Französisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("34", arg.Dictionary.Text("2620"))); //Italienisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("2615")));  //Niederländisch
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("39", arg.Dictionary.Text("2621"))); //Spanisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("31", arg.Dictionary.Text("2622"))); //Russisch 

                // The firmware version string is read into DeviceVersionInfo, whose Composite
                // value is compared against numeric thresholds below.
                DeviceVersionInfo fwv = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr, true);
                //Chinese	            86	non-inhibited PULSSOP
                if (fwv.Composite >= 4010000 || arg.GenerateMaxEnumList)
                    varVege_DisplaySelectionList.Items.Add(new SelctionListItem("86", arg.Dictionary.Text("2633")));
                //Czech	                81	non-inhibited PULSSOP
                if (fwv.Composite >= 4050000 || arg.GenerateMaxEnumList)
                    varVege_DisplaySelectionList.Items.Add(new SelctionListItem("81", arg.Dictionary.Text("2634")));
            }
            else
            {
                // Non-Puls devices always get this base list of ten entries, which includes the
                // two entries that Puls adds only from certain firmware versions.
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("49", arg.Dictionary.Text("2617"))); //Deutsch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("44", arg.Dictionary.Text("2618"))); //Englisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("33", arg.Dictionary.Text("2619"))); //Französisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("34", arg.Dictionary.Text("2620"))); //Italienisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("35", arg.Dictionary.Text("roland_sId_120206_080650")));//Koreanisch
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("2615"))); //Niederländisch
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("39", arg.Dictionary.Text("2621"))); //Spanisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("31", arg.Dictionary.Text("2622"))); //Russisch 
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("86", arg.Dictionary.Text("2633"))); //Chinese
                varVege_DisplaySelectionList.Items.Add(new SelctionListItem("81", arg.Dictionary.Text("2634"))); //Czech

                // The three extra entries below depend on both bus type and firmware Composite
                // value.
                DeviceVersionInfo fwv = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr, true);
                ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                // Profibus devices, and HART devices for which IsSIL holds, need Composite 1010000
                // or more. A HART device therefore takes exactly one of the two branches, while a
                // device that is neither pb, ff nor HART gets no extra entries.
                if (devId.BusType == ZalvarenSubDeviceId.BusTypes.pb || (devId.IsHartDevice() && IsSIL(arg)))
                {
                    // GenerateMaxEnumList forces the entries in regardless of firmware, so the
                    // full list can be produced.
                    if (fwv.Composite >= 1010000 || arg.GenerateMaxEnumList)
                    {
                        varVege_DisplaySelectionList.Items.Add(new SelctionListItem("90", arg.Dictionary.Text("roland_sId_130417_115252")));
                        varVege_DisplaySelectionList.Items.Add(new SelctionListItem("48", arg.Dictionary.Text("roland_sId_130417_115348")));
                        varVege_DisplaySelectionList.Items.Add(new SelctionListItem("42", arg.Dictionary.Text("roland_sId_130417_115356")));
                    }
                }
                else if (devId.BusType == ZalvarenSubDeviceId.BusTypes.ff || (devId.IsHartDevice() && !IsSIL(arg)))
                {
                    // Foundation Fieldbus devices and non-SIL HART devices need the higher
                    // threshold 1020000 for the same three entries.
                    if (fwv.Composite >= 1020000 || arg.GenerateMaxEnumList)
                    {
                        varVege_DisplaySelectionList.Items.Add(new SelctionListItem("90", arg.Dictionary.Text("roland_sId_130417_115252")));
                        varVege_DisplaySelectionList.Items.Add(new SelctionListItem("48", arg.Dictionary.Text("roland_sId_130417_115348")));
                        varVege_DisplaySelectionList.Items.Add(new SelctionListItem("42", arg.Dictionary.Text("roland_sId_130417_115356")));
                    }
                }
            }

            // The list is built fresh on each call, so it reflects the current firmware and device
            // type.
            return varVege_DisplaySelectionList;
        }

        /// <summary>
        ///  Medienerkennung
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("ProbetypePulsRadar")]
        [UsedFunctions("IsWL61")]
        [DDExportableList]
        public SelectionList MediumType(DtmMethodArgument arg)
        {
            // Value 0 is always offered.
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3204")));//Standard (Schaumflüssigkeiten)
            // Value 1 is offered when the full list is requested, or when ProbetypePulsRadar is
            // not 3 and the device is not WL61; otherwise the list has only value 0.
            if (arg.GenerateMaxEnumList
                || (arg.Variables.GetVariable("ProbetypePulsRadar").ValueInt != 3
                    && !IsWL61(arg.Context.DeviceTypeId)))
                sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("3203")));//Feste Stoffe
            return sl;
        }

        /// <summary>
        ///  Liste fuer Filterung von Medien Art
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("IsMediumTypeSolid")]
        [DDExportableList]
        public SelectionList MediumTypeFlex(DtmMethodArgument arg)
        {
            // Flex variant: visibility is expressed as a predicate per entry instead of an inline
            // condition.
            SelectionList retVal = new SelectionList();
            retVal.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3204")));//Standard (Schaumflüssigkeiten)
            // Value 1 carries IsMediumTypeSolid as its visibility predicate, evaluated with this
            // arg.
            retVal.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("3203")), new BoolFunction(this.IsMediumTypeSolid), arg);//Feste Stoffe
            // The returned list is the result of FilterVisibleItems, which is given
            // GenerateMaxEnumList; value 0 has no predicate attached.
            return (retVal.FilterVisibleItems(arg.GenerateMaxEnumList));
        }

        /// <summary>
        /// solid medium is available only if the probe type is neither coax nor coaxref
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("ProbeTypeCoax,ProbeTypeCoaxRef")]
        public virtual bool IsMediumTypeSolid(DtmMethodArgument arg)
        {
            // Solid medium is allowed only when neither ProbeTypeCoax nor ProbeTypeCoaxRef holds
            // for this arg; it is virtual, so derived classes can change the rule.
            bool result = false;
            if (!(this.ProbeTypeCoax(arg) || this.ProbeTypeCoaxRef(arg)))
                result = true;
            return result;
        }

        /// <summary>
        /// Builds the application list per measuring type taken from the device type id.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("IsApplicationVisibleLevel,IsApplicationVisibleInterface,IsApplicationVisibleLevelVessel,IsApplicationVisibleLevelBypass,IsApplicationVisibleInterfaceVessel,IsApplicationVisibleInterfaceBypass,IsApplicationVisibleDemonstaration")]
        [DDExportableList]
        public SelectionList ApplicationTypeLiquids(DtmMethodArgument arg)
        {
            // Starts empty; sonar devices (son) leave it empty.
            SelectionList applTypeList = new SelectionList();
            ZalvarenSubDeviceId subDevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            // The measuring type decides which entries and values are used; types with no case
            // leave the list empty.
            switch (subDevice.MeasType)
            {
                // Puls devices get a fixed list of values 0 to 12 with no visibility predicates.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:

                    applTypeList.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("4516")));   //Level (Füllstand)
                    applTypeList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("stefan_sId_376")));   //Lev. friss., Einschaumvol., Lev.-Erk.
                    applTypeList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("stefan_sId_377")));   //Grenzstanddetektion
                    applTypeList.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("stefan_sId_378")));   //Lev.-Erk. Organik/Wasser/Gel
                    applTypeList.Items.Add(new SelctionListItem(4, arg.Dictionary.Text("stefan_sId_379")));   //Lev.-Erk. frei fallend

                    applTypeList.Items.Add(new SelctionListItem(5, arg.Dictionary.Text("4517")));   //Volumen
                    applTypeList.Items.Add(new SelctionListItem(6, arg.Dictionary.Text("stefan_sId_380")));   //Vol. frei fallend liegend
                    applTypeList.Items.Add(new SelctionListItem(7, arg.Dictionary.Text("stefan_sId_381")));   //Vol. frei fallend stehend

                    applTypeList.Items.Add(new SelctionListItem(8, arg.Dictionary.Text("stefan_sId_382")));   //Durchfluss
                    applTypeList.Items.Add(new SelctionListItem(9, arg.Dictionary.Text("stefan_sId_383")));   //Durchfl. frei fallend, Gerinne, Wehr

                    applTypeList.Items.Add(new SelctionListItem(10, arg.Dictionary.Text("stefan_sId_384")));   //Masse

                    applTypeList.Items.Add(new SelctionListItem(11, arg.Dictionary.Text("stefan_sId_385")));  //Displayeinstellung (4..20 mA)
                    applTypeList.Items.Add(new SelctionListItem(12, arg.Dictionary.Text("stefan_sId_386")));  //Alarmkontakt

                    break;

                // Flex entries each carry a visibility predicate. Values 1 and 3 each appear twice
                // with different texts and predicates, so the predicates decide which of each pair
                // ends up in the filtered list.
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    applTypeList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("4331")), new BoolFunction(IsApplicationVisibleLevel), arg);		// "Level (Füllstand)"
                    applTypeList.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("3517")), new BoolFunction(IsApplicationVisibleInterface), arg);
                    applTypeList.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("roland_sId_120105_160702")), new BoolFunction(IsApplicationVisibleLevelVessel), arg);
                    applTypeList.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("roland_sId_120105_160718")), new BoolFunction(IsApplicationVisibleLevelBypass), arg);
                    applTypeList.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("roland_sId_120105_160732")), new BoolFunction(IsApplicationVisibleInterfaceVessel), arg);
                    applTypeList.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("roland_sId_120105_160745")), new BoolFunction(IsApplicationVisibleInterfaceBypass), arg);
                    applTypeList.Items.Add(new SelctionListItem(4, arg.Dictionary.Text("roland_sId_120217_155103")), new BoolFunction(IsApplicationVisibleDemonstaration), arg);
                    break;

                // No entries are added for this measuring type.
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                    break;
            }
            // Filtering runs for every measuring type; Puls entries have no predicates attached,
            // and GenerateMaxEnumList is passed through.
            applTypeList = applTypeList.FilterVisibleItems(arg.GenerateMaxEnumList);
            return applTypeList;
        }

		#endregion ListFunctions
    }
}
