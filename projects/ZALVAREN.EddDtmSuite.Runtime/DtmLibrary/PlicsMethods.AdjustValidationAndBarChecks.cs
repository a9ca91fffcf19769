/*
 * Checks user-entered adjustment values and decides which configuration items and selection lists
 * a device shows. Each validator parses arg.ValueToCheck and runs RangeChecker on the matching
 * parameter item. It then compares the value with its stored counterpart and puts a localized
 * message in arg.OutParameter. Only when every check passes does it return true and mark the
 * variable validModified. The visibility tests combine a protocol test (IsHart, IsPa, IsFf) with
 * the measuring type decoded from the device type id, and the list builders emit keys that match
 * the ApplicationType values those tests read after PostReadApplicationTypeBar has copied
 * ApplicationTypeSel into it.
 */
using System;
using System.Collections.Generic;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class PlicsMethods : DtmMethodsBase
    {
        /// <summary>
        /// Grenzwertüberprüfung für Max.- Abgleich
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich")]
        [UsedVariables("AdjustMinPhysical,ApprovalWhg,SubDeviceType,AdjustMaxPhysical,Density,DensityUnitSel,AdjustMinPhysicalRangeMin,AdjustMaxPhysicalRangeMax,DeviceUnit,AdjustMaxPhysicalRangeMin")]
        [UsedFunctions("RangeChecker.CheckRanges")]
        public virtual bool ValidationCheckAdjustMaxRange(DtmMethodArgument arg)
        {
            // Validates a new upper physical value against the stored lower one and against
            // RangeChecker. An input equal to the minimum gives text 3608, and an order violation
            // while WHG is on gives 2046; both return false and leave the variable's status alone.
            // A parse or range failure marks AdjustMaxPhysical invalidModified and reports the
            // allowed range. Success marks it validModified and returns true.
            double AdjustMinValue = arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl;
            double currentValue = 0;
            // True means no failure yet; each later step can only turn it false, and the final
            // branch reads it as "all checks passed".
            bool foundErrors = true;
            try
            {
                // DoubleParseWithException throws on text it cannot read, and the catch turns that
                // into foundErrors = false. Unparsable input therefore skips the range and order
                // checks and goes straight to the invalid path with the allowed-range message.
                currentValue = DoubleParseWithException(arg.ValueToCheck);  // we must transform user input a "." used as decimal point
            }
            catch
            {
                foundErrors = false;
            }

            if (foundErrors)
            {
                RangeChecker rChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                // The parsed double is turned back into text with the current culture, so
                // RangeChecker gets the re-rendered number rather than the raw user text.
                foundErrors = rChecker.CheckRanges(arg.ParameterList.Items.GetItemByName("AdjustMaxPhysical"),
                    currentValue.ToString());
                // This exact comparison runs even when CheckRanges has just returned false, so an
                // input equal to the minimum always reports 3608 instead of the range message. A
                // value differing only in a late decimal, such as 4.0000001 against 4.0, passes
                // this test.
                if (AdjustMinValue == currentValue)
                {
                    arg.OutParameter = arg.Dictionary.Text("3608");  // "Maximum und Minimum dürfen nicht den gleichen Wert haben");
                    return false;
                }
            }

            // The ordering rule applies only when ApprovalWhg is exactly 1. Here the measuring
            // type comes from the SubDeviceType variable string, while the limit message below
            // decodes arg.Context.DeviceTypeId. Measuring types not listed in the switch skip the
            // ordering rule.
            if (foundErrors && (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1)) // max must be greater than min, check this
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
                switch (id.MeasType)
                {
                    // For puls, son and flex the maximum must lie strictly below the minimum: with
                    // minimum 2.0, a maximum of 1.5 passes and 3.0 returns 2046. Equality never
                    // reaches this point, because it already returned 3608.
                    case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    case ZalvarenSubDeviceId.MeasuringTypes.son:
                    case ZalvarenSubDeviceId.MeasuringTypes.flex:
                        //IF NAMUR THEN Max <> Min
                        if (currentValue >= AdjustMinValue)
                        {
                            arg.OutParameter = arg.Dictionary.Text("2046");  //"Max muß kleiner als Min sein");
                            return false;
                        }
                        break;
                    // For barRel, barAbs and cap the order is the other way round: with minimum
                    // 2.0, a maximum of 3.0 passes and 1.5 returns 2046. barDif is not listed, so
                    // it skips the ordering rule.
                    case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    case ZalvarenSubDeviceId.MeasuringTypes.cap:
                        if (AdjustMinValue >= currentValue)
                        {
                            arg.OutParameter = arg.Dictionary.Text("2046");
                            return false;
                            //"Max muß größer als Min sein");
                        }
                        break;
                }
            }


            if (foundErrors)   // everything is ok so far
            {
                // Reached only when parsing, CheckRanges and any ordering rule all succeeded.
                arg.Variables.GetVariable("AdjustMaxPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
                return true;
            }
            // From here on the input failed parsing or CheckRanges. The variable is flagged
            // invalidModified, and the message built below lists the permitted range.
            arg.Variables.GetVariable("AdjustMaxPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.MeasuringTypes mt = subDevId.MeasType;
            double minLimit = 0,
              maxLimit = 0;
            // How the limits are converted depends on the measuring type. barRel, barAbs and
            // barDif convert from unit code 7 into DeviceUnit and pass the converted density as an
            // extra argument. All other types convert from unit code 45 without density.
            switch (mt)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    {
                        // Density is first converted from its selected unit (DensityUnitSel) to
                        // unit code 96, and that result is the fourth argument of both limit
                        // conversions.
                        double density = arg.Variables.GetVariable("Density").ValueDbl;
                        double ProcessMassUnit = UnitConversionTable.ConvertUnit(density,
                            arg.Variables.GetVariable("DensityUnitSel").ValueInt, 96);
                        // In this branch the lower bound is read from AdjustMinPhysicalRangeMin
                        // and the upper bound from AdjustMaxPhysicalRangeMax.
                        minLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMinPhysicalRangeMin").ValueDbl,
                            7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
                        maxLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMaxPhysicalRangeMax").ValueDbl,
                            7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
                    }
                    break;
                default:
                    // Without density, the lower and upper bounds come from
                    // AdjustMaxPhysicalRangeMin and AdjustMaxPhysicalRangeMax.
                    minLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMaxPhysicalRangeMin").ValueDbl,
                        45, arg.Variables.GetVariable("DeviceUnit").ValueInt);
                    maxLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMaxPhysicalRangeMax").ValueDbl,
                        45, arg.Variables.GetVariable("DeviceUnit").ValueInt);
                    break;
            }
            // "0.###" keeps up to three decimals and drops trailing zeros, so limits 0 and
            // 12.34567 appear as "0...12.346", using the current culture's decimal separator. The
            // joined string is the argument for the dictionary text dev1_sId_31.
            arg.OutParameter = arg.Dictionary.Text("dev1_sId_31", string.Format("{0:0.###}", minLimit) + "..." + string.Format("{0:0.###}", maxLimit));  //Zulässiger Bereich: ");

            return false;

        }
        /// <summary>
        /// Grenzwertüberprüfung für Min.- Abgleich
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich")]
        [UsedVariables("AdjustMaxPhysical,ApprovalWhg,SubDeviceType,AdjustMinPhysical,Density,DensityUnitSel,AdjustMinPhysicalRangeMin,AdjustMaxPhysicalRangeMax,AdjustMaxPhysicalRangeMin")]
        [UsedFunctions("RangeChecker.CheckRanges,UnitConversionTable.ConvertUnit")]
        public virtual bool ValidationCheckAdjustMinRange(DtmMethodArgument arg)
        {
            // Mirrors ValidationCheckAdjustMaxRange for the lower physical value. It reads
            // AdjustMaxPhysical as the counterpart, range-checks against the AdjustMinPhysical
            // parameter item and sets that variable's status. The messages, the exact-equality
            // rule and the status handling match the max version.
            double AdjustMaxValue = arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl;
            double currentValue = 0;
            bool foundErrors = true;
            try
            {
                currentValue = DoubleParseWithException(arg.ValueToCheck);  // we must transform user input a "." used as decimal point
            }
            catch
            {
                foundErrors = false;
            }

            if (foundErrors)
            {
                RangeChecker rChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                foundErrors = rChecker.CheckRanges(arg.ParameterList.Items.GetItemByName("AdjustMinPhysical"),
                    currentValue.ToString());
                // As in the max version, this runs even after a failed CheckRanges, so equality
                // with the maximum always wins with 3608.
                if (currentValue == AdjustMaxValue)
                {
                    arg.OutParameter = arg.Dictionary.Text("3608");
                    // "Maximum und Minimum dürfen nicht den gleichen Wert haben");
                    return false;
                }
            }

            if (foundErrors && (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1)) // max must be greater than min, check this
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
                switch (id.MeasType)
                {
                    // For puls, son and flex the minimum must lie strictly above the maximum: with
                    // maximum 2.0, a minimum of 3.0 passes and 1.0 returns 2046.
                    case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    case ZalvarenSubDeviceId.MeasuringTypes.son:
                    case ZalvarenSubDeviceId.MeasuringTypes.flex:
                        //IF NAMUR THEN Max <> Min
                        if (AdjustMaxValue >= currentValue)
                        {
                            arg.OutParameter = arg.Dictionary.Text("2046");//"Max muß kleiner als Min sein");
                            return false;
                        }
                        break;
                    // For barRel, barAbs and cap the minimum must lie below the maximum: with
                    // maximum 2.0, a minimum of 1.0 passes and 3.0 returns 2046.
                    case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    case ZalvarenSubDeviceId.MeasuringTypes.cap:
                        if (currentValue >= AdjustMaxValue)
                        {
                            arg.OutParameter = arg.Dictionary.Text("2046");
                            //"Max muß größer als Min sein");
                            return false;
                        }
                        break;


                }
            }
            if (foundErrors)   // everything is ok so far
            {
                arg.Variables.GetVariable("AdjustMinPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
                return true;
            }
            arg.Variables.GetVariable("AdjustMinPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;
            // The limits come from the same range variables and conversions as in the max version,
            // so both methods report the identical allowed range for a given device.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.MeasuringTypes mt = subDevId.MeasType;
            double minLimit = 0,
              maxLimit = 0;
            switch (mt)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    {
                        double density = arg.Variables.GetVariable("Density").ValueDbl;
                        double ProcessMassUnit = UnitConversionTable.ConvertUnit(density,
                            arg.Variables.GetVariable("DensityUnitSel").ValueInt, 96);
                        minLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMinPhysicalRangeMin").ValueDbl,
                            7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
                        maxLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMaxPhysicalRangeMax").ValueDbl,
                            7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
                    }

                    break;
                default:
                    minLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMaxPhysicalRangeMin").ValueDbl,
                        45, arg.Variables.GetVariable("DeviceUnit").ValueInt);
                    maxLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustMaxPhysicalRangeMax").ValueDbl,
                        45, arg.Variables.GetVariable("DeviceUnit").ValueInt);
                    break;
            }
            arg.OutParameter = arg.Dictionary.Text("dev1_sId_31", string.Format("{0:0.###}", minLimit) + "..." + string.Format("{0:0.###}", maxLimit));  // Zulässiger Bereich: ");

            return false;


        }

        /// <summary>
        /// Grenzwertüberprüfung für Min.- Abgleich Prozent (wichtig für WHG -> letztendlich kommt Fehlermeldung
        /// von hart, daher nur Statusanzeige wenn WHG aktiv ist
        /// </summary>  
        [DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich Prozent (nur wichtig für WHG")]
        [UsedVariables("AdjustMaxPercent,ApprovalWhg,AdjustMinPercent")]
        [UsedFunctions("RangeChecker.CheckRanges")]

        public virtual bool ValidationCheckAdjustMinPercent(DtmMethodArgument arg)
        {
            // Percent counterpart for the lower adjustment. It compares against AdjustMaxPercent
            // and range-checks through the AdjustMinPercent parameter item. Unlike the physical
            // version, the WHG ordering has no measuring-type switch: the minimum must always lie
            // below the maximum.
            double AdjustMaxValue = arg.Variables.GetVariable("AdjustMaxPercent").ValueDbl;
            double currentValue = 0;
            bool foundErrors = true;
            try
            {
                currentValue = DoubleParseWithException(arg.ValueToCheck);  // we must transform user input a "." used as decimal point
            }
            catch
            {
                foundErrors = false;
            }

            if (foundErrors)
            {
                RangeChecker rChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                foundErrors = rChecker.CheckRanges(arg.ParameterList.Items.GetItemByName("AdjustMinPercent"),
                    currentValue.ToString());
                // Equality with the stored maximum returns 3608 even when CheckRanges already
                // failed, and leaves the status unchanged.
                if (currentValue == AdjustMaxValue)
                {
                    arg.OutParameter = arg.Dictionary.Text("3608");
                    //"Maximum und Minimum dürfen nicht den gleichen Wert haben");
                    return false;
                }
            }

            // With WHG on and AdjustMaxPercent at 100, an input of 20 passes and 120 returns 2046;
            // 100 was already rejected as equal. Without WHG, only CheckRanges and the equality
            // test apply.
            if (foundErrors && (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1) && (currentValue >= AdjustMaxValue))
            // max must be greater than min, check this
            {
                arg.OutParameter = arg.Dictionary.Text("2046");
                // "Max muß größer als Min sein");
                return false;
            }
            if (foundErrors)   // everything is ok so far
            {
                arg.Variables.GetVariable("AdjustMinPercent").Status = Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
                return true;
            }
            arg.Variables.GetVariable("AdjustMinPercent").Status = Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;

            // The message always shows -10...110. These bounds are fixed here and do not depend on
            // the limits RangeChecker applied or on the device type.
            double minLimit = -10;
            double maxLimit = 110;
            arg.OutParameter = arg.Dictionary.Text("dev1_sId_31", string.Format("{0:0.###}", minLimit) + "..." + string.Format("{0:0.###}", maxLimit));  // Zulässiger Bereich: ");

            return false;
        }

        /// <summary>
        /// Grenzwertüberprüfung für Max.- Abgleich Prozent
        /// </summary>  

        [UsedVariables("AdjustMinPercent,ApprovalWhg,AdjustMaxPercent")]
        [UsedFunctions("RangeChecker.CheckRanges")]
        [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich Prozent")]
        public virtual bool ValidationCheckAdjustMaxPercent(DtmMethodArgument arg)
        {
            // Percent counterpart for the upper adjustment, compared with AdjustMinPercent. With
            // WHG on and AdjustMinPercent at 0, an input of 80 passes and -5 returns 2046.
            double AdjustMinValue = arg.Variables.GetVariable("AdjustMinPercent").ValueDbl;
            double currentValue = 0;
            bool foundErrors = true;
            try
            {
                currentValue = DoubleParseWithException(arg.ValueToCheck);  // we must transform user input a "." used as decimal point
            }
            catch
            {
                foundErrors = false;
            }

            if (foundErrors)
            {
                RangeChecker rChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                foundErrors = rChecker.CheckRanges(arg.ParameterList.Items.GetItemByName("AdjustMaxPercent"),
                    currentValue.ToString());
                // The equality test comes before the WHG ordering and runs even after a failed
                // CheckRanges.
                if (AdjustMinValue == currentValue)
                {
                    arg.OutParameter = arg.Dictionary.Text("3608");
                    // "Maximum und Minimum dürfen nicht den gleichen Wert haben");
                    return false;
                }
            }

            if (foundErrors && (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1) &&
                (AdjustMinValue >= currentValue)) // max must be greater than min, check this
            {
                arg.OutParameter = arg.Dictionary.Text("2046");
                //"Max muß größer als Min sein");
                return false;
            }
            if (foundErrors)   // everything is ok so far
            {
                arg.Variables.GetVariable("AdjustMaxPercent").Status = Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
                return true;
            }
            arg.Variables.GetVariable("AdjustMaxPercent").Status = Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;

            // Same fixed -10...110 range as the lower percent check, whatever the device.
            double minLimit = -10;
            double maxLimit = 110;
            arg.OutParameter = arg.Dictionary.Text("dev1_sId_31", string.Format("{0:0.###}", minLimit) + "..." + string.Format("{0:0.###}", maxLimit));  //Zulässiger Bereich: ");

            return false;


        }

        /// <summary>
        /// Grenzwertüberprüfung für Zero Prozent
        /// </summary>  

        [UsedVariables("AdjustSpanPhysical,ApprovalWhg,AdjustZeroPhysical,Density,DensityUnitSel,AdjustZeroPhysicalRangeMin,DeviceUnit,AdjustZeroPhysicalRangeMax")]
        [UsedFunctions("RangeChecker.CheckRanges,UnitConversionTable.ConvertUnit")]
        [DtmFunction("Überprüfung auf Grenzwerte für Zero Prozent")]
        public virtual bool ValidationCheckAdjustZero(DtmMethodArgument arg)
        {
            // Checks the zero value against AdjustSpanPhysical. Unlike the min/max pairs, it has
            // no separate equality test, so without WHG an equal zero and span pass whenever
            // CheckRanges accepts them. With WHG on, zero must lie strictly below span: with span
            // 10, a zero of 10 or 12 returns 2046 and 4 passes.
            double AdjustSpanValue = arg.Variables.GetVariable("AdjustSpanPhysical").ValueDbl;
            double currentValue = 0;
            bool foundErrors = true;
            try
            {
                currentValue = DoubleParseWithException(arg.ValueToCheck);  // we must transform user input a "." used as decimal point
            }
            catch
            {
                foundErrors = false;
            }

            if (foundErrors)
            {
                RangeChecker rChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                // A false result here skips the WHG test and goes to the invalid path below.
                foundErrors = rChecker.CheckRanges(arg.ParameterList.Items.GetItemByName("AdjustZeroPhysical"),
                    currentValue.ToString());
            }

            if (foundErrors && (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1) &&
                (currentValue >= AdjustSpanValue)) // max must be greater than min, check this
            {
                arg.OutParameter = arg.Dictionary.Text("2046");
                //"Max muß größer als Min sein");
                return false;
            }
            if (foundErrors)   // everything is ok so far
            {
                arg.Variables.GetVariable("AdjustZeroPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
                return true;
            }
            arg.Variables.GetVariable("AdjustZeroPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;
            // The range message always uses the density-based conversion, for every measuring
            // type, with bounds from AdjustZeroPhysicalRangeMin and AdjustZeroPhysicalRangeMax.
            double density = arg.Variables.GetVariable("Density").ValueDbl;
            double ProcessMassUnit =
                UnitConversionTable.ConvertUnit(density, arg.Variables.GetVariable("DensityUnitSel").ValueInt, 96);
            double minLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustZeroPhysicalRangeMin").ValueDbl,
                7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
            double maxLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustZeroPhysicalRangeMax").ValueDbl,
                7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
            arg.OutParameter = arg.Dictionary.Text("dev1_sId_31", string.Format("{0:0.###}", minLimit) + "..." + string.Format("{0:0.###}", maxLimit));  // Zulässiger Bereich: ");

            return false;

        }
        /// <summary>
        /// Grenzwertüberprüfung für Span Prozent
        /// </summary>  

        [DtmFunction("Überprüfung auf Grenzwerte für Span Prozent")]
        [UsedVariables("AdjustZeroPhysical,ApprovalWhg,AdjustSpanPhysical,Density,DensityUnitSel,AdjustSpanPhysicalRangeMin,AdjustSpanPhysicalRangeMax,DeviceUnit")]
        [UsedFunctions("RangeChecker.CheckRanges,UnitConversionTable.ConvertUnit")]
        public virtual bool ValidationCheckAdjustSpan(DtmMethodArgument arg)
        {
            // Checks the span value against the stored zero, which is held in the local named
            // AdjustMinValue. With WHG on, span must lie strictly above zero: with zero 4, a span
            // of 4 returns 2046 and 10 passes. Without WHG only CheckRanges decides.
            double AdjustMinValue = arg.Variables.GetVariable("AdjustZeroPhysical").ValueDbl;
            double currentValue = 0;
            bool foundErrors = true;
            try
            {
                currentValue = DoubleParseWithException(arg.ValueToCheck);  // we must transform user input a "." used as decimal point
            }
            catch
            {
                foundErrors = false;
            }

            if (foundErrors)
            {
                RangeChecker rChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
                foundErrors = rChecker.CheckRanges(arg.ParameterList.Items.GetItemByName("AdjustSpanPhysical"),
                    currentValue.ToString());

            }

            if (foundErrors && (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1) &&
                (AdjustMinValue >= currentValue)) // max must be greater than min, check this
            {
                arg.OutParameter = arg.Dictionary.Text("2046");
                //"Max muß größer als Min sein");
                return false;
            }

            if (foundErrors)   // everything is ok so far
            {
                arg.Variables.GetVariable("AdjustSpanPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
                return true;
            }
            arg.Variables.GetVariable("AdjustSpanPhysical").Status = Variables.InstanceVariables.InstanceDataStatusTypes.invalidModified;
            // Same density-based conversion as the zero check, with bounds from
            // AdjustSpanPhysicalRangeMin and AdjustSpanPhysicalRangeMax.
            double density = arg.Variables.GetVariable("Density").ValueDbl;
            double ProcessMassUnit =
                UnitConversionTable.ConvertUnit(density, arg.Variables.GetVariable("DensityUnitSel").ValueInt, 96);
            double minLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustSpanPhysicalRangeMin").ValueDbl,
                7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
            double maxLimit = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("AdjustSpanPhysicalRangeMax").ValueDbl,
                7, arg.Variables.GetVariable("DeviceUnit").ValueInt, ProcessMassUnit);  // convert Bar in devicetype specific unit
            arg.OutParameter = arg.Dictionary.Text("dev1_sId_31", string.Format("{0:0.###}", minLimit) + "..." + string.Format("{0:0.###}", maxLimit));  // Zulässiger Bereich: ");

            return false;

        }


        /// <summary>
        /// Accepts a scaling value only when its formatted text has at most five characters once
        /// '.' and ',' are removed. Math.Abs drops the sign, so -99999 and 99999 are treated alike.
        /// Stripping both separators makes the count the same under either decimal convention. For
        /// example, formatted text "1234.5" becomes "12345" and is accepted, while "99999.9"
        /// becomes six characters and is rejected with text 2627.
        /// </summary>
        [UsedVariables("ScalingFormat")]
        [UsedFunctions("")]
        [DtmFunction("")]
        public bool ScalingMaxValidation(DtmMethodArgument arg)
        {
            // die Digits der gelesenen werte zählen
            double value = DoubleParse(arg.ValueToCheck);
            int fmt = arg.Variables.GetVariable("ScalingFormat").ValueInt;
            // The digit count depends on ScalingFormat, because DocumentationUtil.FormattedValue
            // renders the value according to it before counting.
            string TotalValue = DocumentationUtil.FormattedValue(Math.Abs(value), fmt);
            TotalValue = TotalValue.Replace(".", "");
            TotalValue = TotalValue.Replace(",", "");
            // On success OutParameter is cleared, so any earlier message for this field
            // disappears.
            if (TotalValue.Length <= 5)
                arg.OutParameter = "";
            else
                arg.OutParameter = arg.Dictionary.Text("2627", "-99999 ... 99999");  //zulässiger Bereich:");

            return (TotalValue.Length <= 5);

        }

        /// <summary>
        /// The lower scaling bound uses exactly the same five-digit rule, by delegating with the
        /// same argument.
        /// </summary>
        [UsedFunctions("ScalingMaxValidation")]
        [DtmFunction("")]
        [UsedVariables("")]
        public bool ScalingMinValidation(DtmMethodArgument arg)
        {
            // die Digits der gelesenen werte zählen
            return ScalingMaxValidation(arg);

        }
        /// <summary>
        /// FcObs, Hart Barsensoren
        /// </summary> 

        [DtmFunction("Bar 6x mit HART")]
        [UsedVariables("")]
        [UsedFunctions("IsHart")]

        public bool IsBarHart(DtmMethodArgument arg)
        {
            // True only for devices that pass IsHart and whose measuring type is barAbs or barRel;
            // barDif and all other types give false. The device type id is decoded only after
            // IsHart passes.
            bool isVisible = false;
            if (IsHart(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                if ((mt == ZalvarenSubDeviceId.MeasuringTypes.barAbs) ||
                    (mt == ZalvarenSubDeviceId.MeasuringTypes.barRel))
                    isVisible = true;
            }
            return isVisible;
        }

        [DtmFunction("Temperatur fürBar 6x mit HART")]
        [UsedVariables("")]
        [UsedFunctions("IsHart,TempValueVisible")]
        public bool IsHartTempVisible(DtmMethodArgument arg)
        {
            // For HART devices, barAbs and barRel show the value only when TempValueVisible agrees
            // on the current variables. barDif always shows it, and other types never do.
            bool isVisible = false;
            if (IsHart(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;

                if ((mt == ZalvarenSubDeviceId.MeasuringTypes.barAbs) ||
                    (mt == ZalvarenSubDeviceId.MeasuringTypes.barRel))
                {
                    if (TempValueVisible(arg.Variables))
                        isVisible = true;
                }
                else if (mt == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                    isVisible = true;
            }
            return isVisible;
        }
        /// <summary>
        /// FcObs, Anzeige der Peak Werte DMS 51 / 61 
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>

        [UsedFunctions("")]
        [UsedVariables("")]
        [DtmFunction("Temperatur fürBar 6x mit HART")]
        public bool IsPeakTempVisible(DtmMethodArgument arg)
        {
            // Depends only on the device type number, not on protocol or measuring type: every
            // number other than "51" and "61" gives true.
            bool isVisible = false;
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            if ((id.DeviceTypeNo != "51") && (id.DeviceTypeNo != "61"))
                isVisible = true;
            return isVisible;
        }

        [UsedVariables("")]
        [UsedFunctions("IsHart")]
        [DtmFunction("Skalierter Messwert für Bar 6x mit HART")]
        public bool IsHartScaledVisible(DtmMethodArgument arg)
        {
            // Like IsHartTempVisible, but for barAbs and barRel the extra condition is a device
            // type number other than "150" instead of TempValueVisible. barDif under HART is
            // always visible.
            bool isVisible = false;
            if (IsHart(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;

                if ((mt == ZalvarenSubDeviceId.MeasuringTypes.barAbs) ||
                    (mt == ZalvarenSubDeviceId.MeasuringTypes.barRel))
                {
                    if (id.DeviceTypeNo != "150")
                        isVisible = true;
                }
                else if (mt == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                    isVisible = true;
            }
            return isVisible;
        }

        [DtmFunction("Bar 6x mit Pa")]
        [UsedVariables("")]
        [UsedFunctions("IsPa")]
        public bool IsBarPa(DtmMethodArgument arg)
        {
            // Same rule as IsBarHart, with IsPa as the protocol test.
            bool isVisible = false;
            if (IsPa(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                if ((mt == ZalvarenSubDeviceId.MeasuringTypes.barAbs) ||
                    (mt == ZalvarenSubDeviceId.MeasuringTypes.barRel))
                    isVisible = true;
            }
            return isVisible;
        }

        [DtmFunction("Temperatur fürBar 6x mit Pa")]
        [UsedVariables("")]
        [UsedFunctions("IsPa,TempValueVisible")]
        public bool IsPaTempVisible(DtmMethodArgument arg)
        {
            // Unlike the HART variant, the measuring type is not consulted: any device passing
            // IsPa shows the value whenever TempValueVisible returns true.
            bool isVisible = false;
            if (IsPa(arg))
            {
                if (TempValueVisible(arg.Variables))
                    isVisible = true;
            }
            return isVisible;
        }

        [DtmFunction("Bar 6x mit Ff")]
        [UsedVariables("")]
        [UsedFunctions("IsFf")]
        public bool IsBarFf(DtmMethodArgument arg)
        {
            bool isVisible = false;
            if (IsFf(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                if ((mt == ZalvarenSubDeviceId.MeasuringTypes.barAbs) ||
                    (mt == ZalvarenSubDeviceId.MeasuringTypes.barRel))
                    isVisible = true;
            }
            return isVisible;
        }

        [UsedFunctions("IsFf,TempValueVisible")]
        [UsedVariables("")]
        [DtmFunction("Temperatur fürBar 6x mit Pa")]
        public bool IsFfTempVisible(DtmMethodArgument arg)
        {
            // The && short-circuits, so TempValueVisible is evaluated only for devices passing
            // IsFf. As in the Pa variant, there is no measuring-type filter.
            bool isVisible = false;
            if (IsFf(arg) && TempValueVisible(arg.Variables))
                isVisible = true;
            return isVisible;
        }

        [DtmFunction("Dif 65 mit Hart")]
        [UsedFunctions("IsHart")]
        [UsedVariables("")]
        public bool IsDifHart(DtmMethodArgument arg)
        {
            // True for HART devices of measuring type barDif, whatever the application type.
            bool isVisible = false;
            if (IsHart(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                if (mt == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                    isVisible = true;
            }
            return isVisible;
        }


        /// <summary>
        /// Mamut kann 2 Anwendungsarten unterscheiden
        /// </summary>

        [DtmFunction("Dif 65, Anwendung Durchfluss, Hart")]
        [UsedVariables("ApplicationType")]
        [UsedFunctions("IsHart")]
        public bool IsDifFlowHart(DtmMethodArgument arg)
        {
            // Narrows IsDifHart to ApplicationType 2, which ApplicationPressure offers as the
            // third entry for barDif devices.
            bool isVisible = false;
            if (IsHart(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                if ((mt == ZalvarenSubDeviceId.MeasuringTypes.barDif) && (arg.Variables.GetVariable("ApplicationType").ValueInt == 2))  // Durchfluss
                    isVisible = true;
            }
            return isVisible;
        }
        /// <summary>
        /// Mamut kann 2 Anwendungsarten unterscheiden
        /// </summary>

        [UsedFunctions("IsHart")]
        [DtmFunction("Dif 65, Anwendung nicht Durchfluss, Hart")]
        [UsedVariables("ApplicationType")]
        public bool IsDifNotFlowHart(DtmMethodArgument arg)
        {
            bool isVisible = false;
            if (IsHart(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                // "!= 2" includes 0, 1 and any other stored value, so for a HART barDif device
                // exactly one of IsDifFlowHart and IsDifNotFlowHart returns true.
                if ((mt == ZalvarenSubDeviceId.MeasuringTypes.barDif) && (arg.Variables.GetVariable("ApplicationType").ValueInt != 2))  // Durchfluss
                    isVisible = true;
            }
            return isVisible;
        }


        [DtmFunction("Dif 65 mit Pa")]
        [UsedVariables("")]
        [UsedFunctions("IsPa")]
        public bool IsDifPa(DtmMethodArgument arg)
        {
            // Same rule as IsDifHart, with IsPa as the protocol test.
            bool isVisible = false;
            if (IsPa(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                if (mt == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                    isVisible = true;
            }
            return isVisible;
        }

        [DtmFunction("Dif 65 mit Ff")]
        [UsedFunctions("IsFf")]
        [UsedVariables("")]
        public bool IsDifFf(DtmMethodArgument arg)
        {
            // Same rule as IsDifHart, with IsFf as the protocol test.
            bool isVisible = false;
            if (IsFf(arg))
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                ZalvarenSubDeviceId.MeasuringTypes mt = id.MeasType;
                if (mt == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                    isVisible = true;
            }
            return isVisible;
        }

        [UsedVariables("DeviceUnit")]
        [DtmFunction("Dichteeingabe freigeben wenn Längeneinheit ausgewählt wurde")]
        [UsedFunctions("")]
        public bool IsLevelApplication(DtmMethodArgument arg)
        {
            // Returns true for DeviceUnit codes 44, 45, 48 and 49, and false for every other code.
            // These four are exactly the codes that DeviceUnitPressure offers only when
            // ApplicationType is 0.
            bool blockShow = false;
            switch (arg.Variables.GetVariable("DeviceUnit").ValueInt)
            {

                case 44:
                case 45:
                case 48:
                case 49:
                    blockShow = true;
                    break;
            }
            return blockShow;
        }

        /// <summary>
        /// in FcObs für Bar 68 und Dif65
        /// </summary>

        [UsedVariables("")]
        [UsedFunctions("")]
        [DtmFunction("")]
        public SelectionList ApplicationPressure(DtmMethodArgument arg)
        {

            // Entry "0" is always present. The keys are the string forms of the ApplicationType
            // integers that other functions compare against: 0 in DeviceUnitPressure, and 2 in
            // IsDifFlowHart, IsDifNotFlowHart and TotalizerVisible. Key "1" carries text 10122 for
            // barRel/barAbs but 10155 for barDif. Any other measuring type gets only entry "0".
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("10120")));   //"Füllstand"));
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (id.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("10122")));  // "Anwendung Druckaufnehmer"));
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("10155")));  //"Filterkontrolle"));
                    list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("10123")));  //"Durchfluss"));
                    break;
            }
            return list;
        }


        /// <summary>
        /// in FcObs für Bar 68 und Dif65 nach Anwendungstyp
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("ApplicationType")]
        [DtmFunction("Einheitenliste für Drucksensoren")]
        [UsedFunctions("")]
        public SelectionList DeviceUnitPressure(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            // Each list key is a unit code written as a decimal string, and its display text comes
            // from allUnits.Unit for that code.
            UnitList allUnits = new UnitList(2);
            int[] allItems;
            // ApplicationType 0 gets fourteen units: 48, 49, 45 and 44 first, then the ten codes
            // every application type shares, in array order. Any other value gets only the ten,
            // including values that ApplicationPressure never offers.
            if (arg.Variables.GetVariable("ApplicationType").ValueInt == 0)  // Füllstand
                allItems = new int[] { 48, 49, 45, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
            else
                allItems = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };


            for (int i = 0; i < allItems.Length; i++)
                list.Items.Add(new SelctionListItem(allItems[i].ToString(), allUnits.Unit(allItems[i])));


            return list;
        }

        /// <summary>
        /// transion, da in Procss die Anwendung enpacked werden muß und in folgedefs dann 
        /// entweder DeviceUnitPressure oder DeviceUnitLevel liefert
        /// </summary>

        [UsedFunctions("")]
        [UsedVariables("ApplicationType,ApplicationTypeSel")]
        [DtmFunction("lokale Variable ApplicationType setzen")]
        public void PostReadApplicationTypeBar(DtmMethodArgument arg)
        {
            // Copies ApplicationTypeSel into ApplicationType, which DeviceUnitPressure,
            // IsDifFlowHart, IsDifNotFlowHart and TotalizerVisible read. Until this runs, they see
            // whatever ApplicationType held before.
            arg.Variables.GetVariable("ApplicationType").ValueInt = arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;
        }

        [UsedFunctions("")]
        [DtmFunction("Totalizer für DIF anzeigen (nur bei Durchfluss u. skaliert")]
        [UsedVariables("ApplicationType")]
        public virtual bool TotalizerVisible(DtmMethodArgument arg)
        {
            // Same condition as IsDifFlowHart without the IsHart test: barDif with ApplicationType
            // 2 gives true on any protocol.
            bool blockShow = false;
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            if ((id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                (arg.Variables.GetVariable("ApplicationType").ValueInt == 2))  // Durchfluss
                blockShow = true;
            return blockShow;

        }


        [DtmFunction("Zählrichtung für negativen Durchfluss")]
        [UsedVariables("")]
        [UsedFunctions("")]
        public SelectionList CountDirectionList(DtmMethodArgument arg)
        {

            // A fixed list with keys "0", "1" and "2". No device data or variable is consulted, so
            // every device gets the same three entries.
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("dev2_sId_61")));  // "Positiv"));
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("dev2_sId_62")));  // "Negativ"));
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("dev1_sId_455")));  // "Bidirektional"));
            return list;
        }

    }
}
