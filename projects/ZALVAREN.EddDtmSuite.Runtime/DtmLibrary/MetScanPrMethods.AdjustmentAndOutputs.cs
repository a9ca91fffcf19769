/*
 * Holds the device-specific rules that the DTM evaluates against its instance variable store:
 * deriving display texts for input blocks from an XML sensor list, checking whether inputs and
 * function blocks match a fixed two-input interface setup, validating user-entered scaling and
 * range limits, and deciding which output (AB) options are visible or editable. Nearly every
 * method reads variables through arg.Variables.GetVariable(name, group, blockNo), usually keyed by
 * arg.BlockNo, so one call works on one block; a few loop over every block of a group. Validators
 * return bool and, on failure, leave a localized range or error text in arg.OutParameter. The
 * PreEdit and PostEdit pair for the probe time keeps a flag and a time value consistent in both
 * directions. Unit codes flow from FB scaling settings into AB unit variables through
 * ChangeAbUnitValue and GetAbUnitCode.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public partial class MetScanPrMethods : DtmMethodsBase
    {
        #region Devicespezifische Funktionen

        #region Allgemeines

        /// <summary>
        /// Fills the type, serial number and tag text variables of the input block arg.BlockNo, but
        /// only when its EbType is 4; for any other type nothing is written. The type and tag come
        /// from the offline sensor list in slist when exactly one entry matches the block's sensor
        /// address and its sensortyp attribute equals the selected sensor type. Otherwise the type
        /// text comes from SensortypeText and the tag stays "---".
        /// </summary>
        public void GetEbInfos(DtmMethodArgument arg, XmlDocument slist)
        {
            // "---" is the placeholder that ends up in each text variable whenever its own lookup
            // yields nothing.
            string serialText = "---";
            string typeText = "---";
            string tagText = "---";
            if (arg.Variables.GetVariable("EbType", NamedVariableType.EB, arg.BlockNo).ValueInt == 4)
            {
                // A serial number of 0 or a status of invalidModified keeps the "---" placeholder;
                // only a nonzero, not-invalid value is copied as its string form.
                if ((arg.Variables.GetVariable("EbSensorSerialnumber", NamedVariableType.EB, arg.BlockNo).ValueInt == 0)
                    ||
                    (arg.Variables.GetVariable("EbSensorSerialnumber", NamedVariableType.EB, arg.BlockNo).Status ==
                     InstanceVariables.InstanceDataStatusTypes.invalidModified))
                {
                    
                }
                else
                {
                   serialText = arg.Variables.GetVariable("EbSensorSerialnumber", NamedVariableType.EB, arg.BlockNo).ValueStr;
                }
                // Selects offline sensor entries whose address attribute equals the block's
                // EbSensorAddress text, compared as a string.
                XmlNodeList nl =
                    slist.SelectNodes("Sensors/offline/sensor[@address=\"" +
                                      arg.Variables.GetVariable("EbSensorAddress", NamedVariableType.EB, arg.BlockNo).ValueStr +
                                      "\"]");
                // Both zero matches and several matches fall back to the generated type text, with
                // the tag left at "---".
                if (nl.Count != 1)
                    typeText = SensortypeText(arg.BlockNo, arg);
                else
                {
                    // The XML entry is only trusted when its sensortyp attribute, as text, equals
                    // EbSensorTypeSel's string value. The matched node must carry sensortyp, name
                    // and tag attributes, because GetNamedItem returns null for a missing one and
                    // reading Value on it then throws.
                    if (nl.Item(0).Attributes.GetNamedItem("sensortyp").Value ==
                        arg.Variables.GetVariable("EbSensorTypeSel", NamedVariableType.EB, arg.BlockNo).ValueStr)
                    {
                        typeText = nl.Item(0).Attributes.GetNamedItem("name").Value;
                        tagText = nl.Item(0).Attributes.GetNamedItem("tag").Value;
                    }
                    else
                        typeText = SensortypeText(arg.BlockNo, arg);
                }
                // All three texts are written on every EbType 4 call, so stale values from an
                // earlier sensor are overwritten.
                arg.Variables.GetVariable("EbSensorTypeText", NamedVariableType.EB, arg.BlockNo).ValueStr = typeText;
                arg.Variables.GetVariable("EbSensorSerialnumberText", NamedVariableType.EB, arg.BlockNo).ValueStr = serialText;
                arg.Variables.GetVariable("EbSensorTag", NamedVariableType.EB, arg.BlockNo).ValueStr = tagText;
                // Only the tag is marked allDataLoaded; the statuses of the type and serial texts
                // are left as they were.
                arg.Variables.GetVariable("EbSensorTag", NamedVariableType.EB, arg.BlockNo).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
        }

        #region CheckInterfaceApplication

        /// <summary>
        /// Returns true only when function blocks 1 and 2 use the same unit selection and exactly
        /// the same physical min and max adjustment. The doubles are compared with ==, so 0.1 and
        /// 0.1000001 count as different.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction(@"Prüft ob Abgleich für Trennschichtmessung passend ist")]
        public bool CheckInterfaceAdjustment(DtmMethodArgument arg)
        {
            bool ret = false;
            if ((arg.Variables.GetVariable("FbUnitSel", NamedVariableType.FB, 1).ValueInt ==
                arg.Variables.GetVariable("FbUnitSel", NamedVariableType.FB, 2).ValueInt)
                &&(arg.Variables.GetVariable("FbAdjustMinPhysical", NamedVariableType.FB, 1).ValueDbl == 
                arg.Variables.GetVariable("FbAdjustMinPhysical", NamedVariableType.FB, 2).ValueDbl)
                &&(arg.Variables.GetVariable("FbAdjustMaxPhysical", NamedVariableType.FB, 1).ValueDbl == 
                arg.Variables.GetVariable("FbAdjustMaxPhysical", NamedVariableType.FB, 2).ValueDbl))
                ret = true;
            return ret;
        }

        /// <summary>
        /// Starts from the adjustment check and ANDs in a fixed expected value for each listed
        /// variable of inputs 1 and 2 and function blocks 1 to 3. Because &amp;= does not
        /// short-circuit, every variable is read even after a mismatch, and any single mismatch
        /// makes the result false.
        /// </summary>
        [DtmFunction(@"Prüft ob Konfigurationsparameter für Trennschichtmessung passend sind")]
        [UsedVariables("")]
        public bool CheckInterfaceApplication(DtmMethodArgument arg)
        {
            bool ret = true;
            //Abgleich OK
            if (!CheckInterfaceAdjustment(arg))
                ret = false;
            // blockNo is reused for each section and reassigned before it, so the order of the
            // sections does not matter.
            int blockNo = 1;
            //Eingang 1
            ret &= ((arg.Variables.GetVariable("EbType", NamedVariableType.EB, blockNo).ValueInt == 4));
            ret &= ((arg.Variables.GetVariable("EbSensorTypeSel", NamedVariableType.EB, blockNo).ValueInt == 14));
            // Both inputs must have EbType 4 and sensor type 14; they differ only in the value
            // selection, 0 here and 9 for input 2.
            ret &= ((arg.Variables.GetVariable("EbValueSel", NamedVariableType.EB, blockNo).ValueInt == 0));

            blockNo = 2;
            //Eingang 2
            ret &= ((arg.Variables.GetVariable("EbType", NamedVariableType.EB, blockNo).ValueInt == 4));
            ret &= ((arg.Variables.GetVariable("EbSensorTypeSel", NamedVariableType.EB, blockNo).ValueInt == 14));
            ret &= ((arg.Variables.GetVariable("EbValueSel", NamedVariableType.EB, blockNo).ValueInt == 9));

            blockNo = 1;
            //FB1
            ret &= ((arg.Variables.GetVariable("FbType", NamedVariableType.FB, blockNo).ValueInt == 5));
            ret &= ((arg.Variables.GetVariable("FbSensorType", NamedVariableType.FB, blockNo).ValueInt == 14));
            ret &= ((arg.Variables.GetVariable("FbValueSel", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbAdjustMinPercent", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbAdjustMaxPercent", NamedVariableType.FB, blockNo).ValueInt == 100));
            ret &= ((arg.Variables.GetVariable("FbSourceBlock", NamedVariableType.FB, blockNo).ValueInt == 1));
            ret &= ((arg.Variables.GetVariable("FbSourceType", NamedVariableType.FB, blockNo).ValueInt == 1));
            blockNo = 2;
            //FB2
            ret &= ((arg.Variables.GetVariable("FbType", NamedVariableType.FB, blockNo).ValueInt == 2));
            ret &= ((arg.Variables.GetVariable("FbSensorType", NamedVariableType.FB, blockNo).ValueInt == 5));
            ret &= ((arg.Variables.GetVariable("FbValueSel", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbAdjustMinPercent", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbAdjustMaxPercent", NamedVariableType.FB, blockNo).ValueInt == 100));
            ret &= ((arg.Variables.GetVariable("FbSourceBlock", NamedVariableType.FB, blockNo).ValueInt == 2));
            ret &= ((arg.Variables.GetVariable("FbSourceType", NamedVariableType.FB, blockNo).ValueInt == 1));
            blockNo = 3;
            //FB3
            ret &= ((arg.Variables.GetVariable("FbType", NamedVariableType.FB, blockNo).ValueInt == 7));
            ret &= ((arg.Variables.GetVariable("FbSensorType", NamedVariableType.FB, blockNo).ValueInt == 14));
            ret &= ((arg.Variables.GetVariable("FbValueSel", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbValue2Sel", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbAdjustMinPercent", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbAdjustMaxPercent", NamedVariableType.FB, blockNo).ValueInt == 100));
            ret &= ((arg.Variables.GetVariable("FbAdjustDiffMinPercent", NamedVariableType.FB, blockNo).ValueInt == 0));
            ret &= ((arg.Variables.GetVariable("FbAdjustDiffMaxPercent", NamedVariableType.FB, blockNo).ValueInt == 100));
            ret &= ((arg.Variables.GetVariable("FbSourceBlock", NamedVariableType.FB, blockNo).ValueInt == 1));
            ret &= ((arg.Variables.GetVariable("FbSourceType", NamedVariableType.FB, blockNo).ValueInt == 2));
            ret &= ((arg.Variables.GetVariable("FbSourceBlock2", NamedVariableType.FB, blockNo).ValueInt == 2));
            ret &= ((arg.Variables.GetVariable("FbSourceType2", NamedVariableType.FB, blockNo).ValueInt == 2));
            return ret;
        }

        /// <summary>
        /// Visibility depends only on the device type id, compared as an exact string; no variable
        /// is read.
        /// </summary>
        [DtmFunction(@"Button für Anwendung sichtbar")]
        [UsedVariables("")]
        public bool ApplicationSelectionVisible(DtmMethodArgument arg)
        {
            return arg.Context.DeviceTypeId == "160625";//MultiScan MMS
        }

        #endregion CheckInterfaceApplication

        #region Allgemeine Funktionen

        /// <summary>
        /// Maps an output value id to a unit code for function block fbNo. Ids 0, 7 and 10 take
        /// FbUnitSel, ids 1 and 2 get the fixed code 57, and id 3 takes FbScalingUnitSel. Every
        /// other id, and a missing variable, yields 0.
        /// </summary>
        public int GetUnitForOutValue(int valueId, int fbNo, InstanceVariables variables)
        {
            // 0 is the result for unmatched ids and for variables that do not exist in this block.
            int value = 0; // Wert 

            switch (valueId)
            {
                    // hole Einheit fuer skalierte messwert
                case 0:
                case 7:
                case 10:
                    {
                        InstanceVariable unitVariable = variables.GetVariable("FbUnitSel", NamedVariableType.FB, fbNo);
                        if (unitVariable != null)
                        {
                            value = unitVariable.ValueInt;
                        }
                        break;
                    }

                    // hole Temperatureeinheit
                case 1:
                case 2:
                    value = 57; // °C
                    break;
                    // hole Skalierungseinheit
                case 3:
                    {
                        InstanceVariable unitVariable = variables.GetVariable("FbScalingUnitSel", NamedVariableType.FB, fbNo);
                        if (unitVariable != null)
                        {
                            value = unitVariable.ValueInt;
                        }
                        break;
                    }
                    // Weitere Werte bekommen keine Einheit
            }

            return value;
        }

        #endregion Allgemeine Funktionen

        #endregion Allgemeines

        #region Inbetriebnahme

        #region FB

        #region FB - Skalierung

        /// <summary>
        /// For each function block from 1 to MaxFbCount, finds which of the scaling lists 0 to 10
        /// returned by SkalierungsMehListe(arg, j, "scaled") contains the block's FbScalingUnitSel
        /// code. That list index is stored as FbScalingUnitGroupSel. Always returns true.
        /// </summary>
        [DtmFunction(@"Ermittelt die Skalierungsmessgröße")]
        [UsedVariables("MaxFbCount,FbScalingUnitSel,FbScalingUnitGroupSel")]
        public virtual bool SetScalingUnitGroupSelMET(DtmMethodArgument arg)
        {
            int unitCode = 0;
            int unitGroup = 0;

            int maxFbCount = arg.Variables.GetVariable("MaxFbCount").ValueInt;
            for (int fbNumber = 1; fbNumber <= maxFbCount; fbNumber++)
            {
                unitCode = arg.Variables.GetVariable("FbScalingUnitSel", NamedVariableType.FB, fbNumber).ValueInt;

                SelectionList list = new SelectionList();
                // The scan does not stop at the first match, so if a code appears in several
                // lists, the highest list index wins.
                for (int j = 0; j < 11; j++)
                {
                    list = SkalierungsMehListe(arg, j, "scaled");
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        if (unitCode == list.Items[i].NumValue)
                            unitGroup = j;
                    }

                }

                // GetVariable is used without a null check here, so FbScalingUnitGroupSel must
                // exist for every block up to MaxFbCount.
                InstanceVariable var = arg.Variables.GetVariable("FbScalingUnitGroupSel", NamedVariableType.FB, fbNumber);
                var.ValueInt = unitGroup;
                // The derived group is marked fully loaded so that it is treated like a value read
                // from the device.
                var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                var.Modified = 0; // hack, damit dieser Wert nicht ins File geschrieben wird
            }
            return true;
        }
        /**
         * Wertbereichsprüfung für die Skalierung
         * 
         * Anzeigelänge darf 5 Stellen nicht überschreiten
         */
        [UsedVariables("")]
        [DtmFunction("")]
        public bool FbScalingMaxValidation(DtmMethodArgument arg)
        {
            // Counts the digits of the absolute value as formatted with FbScalingFormat decimals.
            // With 2 decimals, if FormattedValue yields "123.45", that is 5 digits and valid;
            // "1234.50" is 6 digits and rejected. The sign is ignored through Math.Abs, so -99999
            // passes like 99999.
            double value = DoubleParse(arg.ValueToCheck);
            int decCount = arg.Variables.GetVariable("FbScalingFormat", NamedVariableType.FB, arg.BlockNo).ValueInt;
            string str = DocumentationUtil.FormattedValue(Math.Abs(value), decCount);

            // Both dot and comma are removed, so the count does not depend on which decimal
            // separator the formatting produced.
            str = str.Replace(".", "");
            str = str.Replace(",", "");

            // On success OutParameter is set to empty, which replaces any error text left by an
            // earlier check.
            if (str.Length <= 5)
                arg.OutParameter = "";
            else
                arg.OutParameter = arg.Dictionary.Text("2627", "-99999 ... 99999");
            return (str.Length <= 5);
        }

        /**
         * Wertbereichsprüfung für die Skalierung
         * 
         * Anzeigelänge darf 5 Stellen nicht überschreiten
         */
        [UsedVariables("")]
        [DtmFunction("")]
        public bool FbScalingMinValidation(DtmMethodArgument arg)
        {
            // The minimum uses the identical five-digit rule, so both scaling bounds share the
            // -99999 ... 99999 limit.
            return FbScalingMaxValidation(arg);
        }

        #endregion FB - Skalierung

        #region FB - Messbereichsgrenzen

        [DtmFunction("")]
        [UsedVariables("")]
        public bool ValidationFbAdjustPhysMin(DtmMethodArgument arg)
        {
            // The entered value is the new minimum and is paired with the stored maximum. The
            // equality check runs first, and the range check only runs when it passes, so
            // OutParameter holds the first failing reason.
            bool valid = validateAdjPhysDiff(DoubleParse(arg.ValueToCheck), arg.Variables.GetVariable("FbAdjustMaxPhysical", NamedVariableType.FB, arg.BlockNo).ValueDbl, arg);
            if (valid)
                valid = validateAdjPhysRange(arg);
            return valid;
        }

        [UsedVariables("")]
        [DtmFunction("")]
        public bool ValidationFbAdjustPhysMax(DtmMethodArgument arg)
        {
            // Mirror of the minimum check: the stored minimum is paired with the entered value as
            // the new maximum.
            bool valid = validateAdjPhysDiff(arg.Variables.GetVariable("FbAdjustMinPhysical", NamedVariableType.FB, arg.BlockNo).ValueDbl, DoubleParse(arg.ValueToCheck), arg);
            if (valid)
                valid = validateAdjPhysRange(arg);
            return valid;
        }

        /// <summary>
        /// Rejects only equal bounds; a minimum above the maximum passes this check.
        /// </summary>
        private bool validateAdjPhysDiff(double min, double max, DtmMethodArgument arg)
        {
            if (min == max)
            {
                arg.OutParameter = arg.Dictionary.Text("3608");
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Checks the entered value against a physical range. The device-reported
        /// FbAdjustPhysRangeMin and Max are used when both exist and all five variables have status
        /// allDataLoaded. Otherwise fixed limits are chosen from FbType, FbValueSel and
        /// FbSensorType and converted from a base unit code into FbUnitSel.
        /// </summary>
        private bool validateAdjPhysRange(DtmMethodArgument arg)
        {
            bool valid = true;

            double value = DoubleParse(arg.ValueToCheck);
            InstanceVariable typVar = arg.Variables.GetVariable("FbType", NamedVariableType.FB, arg.BlockNo);
            InstanceVariable unitVar = arg.Variables.GetVariable("FbUnitSel", NamedVariableType.FB, arg.BlockNo);
            InstanceVariable sensorVar = arg.Variables.GetVariable("FbSensorType", NamedVariableType.FB, arg.BlockNo);
            InstanceVariable physMinVar = arg.Variables.GetVariable("FbAdjustPhysRangeMin", NamedVariableType.FB, arg.BlockNo);
            InstanceVariable physMaxVar = arg.Variables.GetVariable("FbAdjustPhysRangeMax", NamedVariableType.FB, arg.BlockNo);

            // Any single variable that is not fully loaded forces the fixed fallback limits, even
            // when the device range variables themselves are loaded.
            bool calculateByOnline = true;
            if (physMinVar == null || physMaxVar == null)
                calculateByOnline = false;
            else
            {
                if (typVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
                if (unitVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
                if (sensorVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
                if (physMinVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
                if (physMaxVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
            }

            double max = 0;
            double min = 0;

            if (calculateByOnline)
            {
                max = physMaxVar.ValueDbl;
                min = physMinVar.ValueDbl;
            }
            else
            {
                // For FbType 6 the fixed limits are converted from unit code 32 into the selected
                // unit before comparing.
                if (typVar.ValueInt == 6) //Temperatur
                {
                    min = -273.15;
                    max = 9999.99;
                    min = UnitConversionTable.ConvertUnit(min, 32, unitVar.ValueInt);
                    max = UnitConversionTable.ConvertUnit(max, 32, unitVar.ValueInt);
                }
                else if (typVar.ValueInt == 7) //TDTrend
                {
                    // An FbValueSel outside 0 to 3 leaves min and max at 0, so every nonzero value
                    // is then rejected.
                    switch (arg.Variables.GetVariable("FbValueSel", NamedVariableType.FB, arg.BlockNo).ValueInt)
                    {
                        case 1://Max/Min temp
                        case 2:
                            min = -110;
                            max = 110;
                            break;
                        case 3://Min/Max anzeige
                            min = -99999;
                            max = 99999;
                            break;
                        case 0://X/-X
                            // The range is made symmetric around zero from the sensor maximum; for
                            // sensor type 10, max is 20, so the range becomes -20 to 20.
                            adjMinMaxPhys(ref min, ref max, sensorVar.ValueInt, unitVar.ValueInt);
                            min = -max;
                            break;
                    }
                }
                else //Rest
                    adjMinMaxPhys(ref min, ref max, sensorVar.ValueInt, unitVar.ValueInt);
            }
            // Both bounds are checked independently and set the same message, formatted with three
            // decimals, for example "-20.000...20.000".
            if (value > max)
            {
                arg.OutParameter = arg.Dictionary.Text("editor_sId_31", min.ToString("0.000") + "..." + max.ToString("0.000"));
                valid = false;
            }
            if (value < min)
            {
                arg.OutParameter = arg.Dictionary.Text("editor_sId_31", min.ToString("0.000") + "..." + max.ToString("0.000"));
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Sets fallback limits by sensor selection. Types 1 and 3, 4, 5, 14 are converted from
        /// unit codes 7 and 45 into the target unit; type 10 stays at 4 to 20 without conversion;
        /// type 2 and unknown types get float extremes.
        /// </summary>
        private void adjMinMaxPhys(ref double rMin, ref double rMax, int sensorSel, int unit)
        {
            switch (sensorSel)
            {
                case 1://Abstand
                    rMin = -999.99;
                    rMax = 999.99;
                    rMin = UnitConversionTable.ConvertUnit(rMin, 7, unit);
                    rMax = UnitConversionTable.ConvertUnit(rMax, 7, unit);
                    break;
                case 3://Füllstand
                case 4:
                case 5:
                case 14:
                    rMin = 0; //+273.15 KEINE offsets, sondern "einheitenumrechnung"
                    rMax = 70;
                    rMin = UnitConversionTable.ConvertUnit(rMin, 45, unit);
                    rMax = UnitConversionTable.ConvertUnit(rMax, 45, unit);
                    break;
                case 10://mA
                    rMin = 4;
                    rMax = 20;
                    break;
                case 2://Auslenkung
                default:
                    // Single.MinValue and MaxValue, roughly ±3.4e38, are widened to double, so
                    // practically any entry passes for these sensor types.
                    rMin = Single.MinValue;
                    rMax = Single.MaxValue;
                    break;
            }
        }

        /// <summary>
        /// Überprüft den manuell eingebenen Differenzwert Trackingrate/-range
        /// aktuell fest bis kein "online-wert" vorliegt
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("")]
        [DtmFunction("")]
        public bool ValidationMeasValDiff(DtmMethodArgument arg)
        {
            // Same source selection as validateAdjPhysRange, but for a positive difference value
            // whose range only needs the maximum variable. Here FbType 7 gets no special case, and
            // the lower bound is a small positive value instead of the negative physical limit.
            bool valid = true;

            double value = DoubleParse(arg.ValueToCheck);
            InstanceVariable typVar = arg.Variables.GetVariable("FbType", NamedVariableType.FB, arg.BlockNo);
            InstanceVariable unitVar = arg.Variables.GetVariable("FbUnitSel", NamedVariableType.FB, arg.BlockNo);
            InstanceVariable sensorVar = arg.Variables.GetVariable("FbSensorType", NamedVariableType.FB, arg.BlockNo);
            InstanceVariable physMaxVar = arg.Variables.GetVariable("FbAdjustPhysRangeMax", NamedVariableType.FB, arg.BlockNo);

            bool calculateByOnline = true;
            if (physMaxVar == null)
                calculateByOnline = false;
            else
            {
                if (typVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
                if (unitVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
                if (sensorVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
                if (physMaxVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    calculateByOnline = false;
            }

            double max = 0;
            double min = 0;

            if (calculateByOnline)
            {
                max = physMaxVar.ValueDbl;
                // With a loaded device maximum of 20 the accepted range is 0.02 to 20.
                min = max / 1000; //0,1% von .. 
            }
            else//ohne online wert..
            {
                // For FbType 6 the fixed range 1 to 9999.99 is converted from unit code 32,
                // without looking at the sensor type.
                if (typVar.ValueInt == 6) //Temperatur
                {
                    max = 9999.99;
                    min = 1;
                    min = UnitConversionTable.ConvertUnit(min, 32, unitVar.ValueInt);
                    max = UnitConversionTable.ConvertUnit(max, 32, unitVar.ValueInt);
                }
                else //Rest 
                {
                    switch (sensorVar.ValueInt)
                    {
                        case 1://Abstand
                            max = 999.99;
                            min = 0.1;
                            min = UnitConversionTable.ConvertUnit(min, 7, unitVar.ValueInt);
                            max = UnitConversionTable.ConvertUnit(max, 7, unitVar.ValueInt);
                            break;
                        case 3://Füllstand
                        case 4:
                        case 5:
                        case 14:
                            // For the level group the bounds keep the same ratio as the online
                            // case: 0.07 is one thousandth of 70.
                            max = 70;
                            min = 0.07;
                            min = UnitConversionTable.ConvertUnit(min, 45, unitVar.ValueInt);
                            max = UnitConversionTable.ConvertUnit(max, 45, unitVar.ValueInt);
                            break;
                        case 10://mA
                            min = 0.02;
                            max = 20;
                            break;
                        case 2://Auslenkung
                        default:
                            min = Single.MinValue;
                            max = Single.MaxValue;
                            break;
                    }
                }
            }
            // Both bounds are checked separately; the message always shows the full min...max
            // range with three decimals.
            if (value > max)
            {
                arg.OutParameter = arg.Dictionary.Text("editor_sId_31", min.ToString("0.000") + "..." + max.ToString("0.000")); //"-0.1...0.1"
                valid = false;
            }
            if (value < min)
            {
                arg.OutParameter = arg.Dictionary.Text("editor_sId_31", min.ToString("0.000") + "..." + max.ToString("0.000"));
                valid = false;
            }

            return valid;
        }

        #endregion FB - Messbereichsgrenzen

        #endregion FB

        #region AB

        [UsedVariables("AbType")]
        [DtmFunction("Standard Stromausgang")]
        public bool AbCurrentModeStd(DtmMethodArgument arg)
        {
            // True only for the plain current output type; the pulse current type does not count.
            if (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_Current)
                return true;
            else
                return false;
        }

        #region AB - Alle Ausgänge

        /// <summary>
        /// Decides whether the WHG option can apply to this output. It is false when AbType is
        /// missing or is the switch-pump type, or when the source block fails IsWhgMst. Of the
        /// remaining types only current, pulse current, and relay with AbRelaisModeSel 1 are
        /// allowed.
        /// </summary>
        [UsedVariables("AbType,AbSourceBlock,AbCurrentModeSel")]
        [DtmFunction("WHG AB zulässig")]
        public bool AbWhgAllowed(DtmMethodArgument arg)
       {
            if (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo) == null)
                return false;
            if (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_SwitchPump) return false;
            bool whgAllowed = true;
            if (!IsWhgMst(arg.Variables.GetVariable("AbSourceBlock", NamedVariableType.AB, arg.BlockNo).ValueInt,
                               arg.Variables))
            { whgAllowed = false; }
            // whgAllowed can only change from true to false here. The switch never restores it after the
            // source check has failed.
            switch (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt)
            {
                case OUTTYPE_Current:
                case OUTTYPE_PulseCurrent:
                    //StromMA
                    break; //ok
                case OUTTYPE_Relay:
                    {
                        //RelMA
                        int modeSel = arg.Variables.GetVariable("AbRelaisModeSel", NamedVariableType.AB,
                                                                       arg.BlockNo).ValueInt; //RelaisModeSel
                        if (modeSel == 1)
                        {
                            //ok
                        }
                        else
                        {
                            whgAllowed = false;
                        }
                    }
                    break;
                default:
                    whgAllowed = false;
                    break;
            }
            return whgAllowed;
        }


        /// <summary>
        /// Editable only when AbWhgAllowed holds. It then counts the other AB blocks with the same
        /// source block that already have AbApprovalWhg set to 1. If there is at least one, the
        /// option is editable. If there is none, it is editable only while this block's own
        /// approval is not 1, and locked when the approval variable is missing.
        /// </summary>
        [UsedVariables("AbSourceBlock,AbApprovalWhg")]
        [DtmFunction("Zeigt an ob WHG Option dieses Ausgangs verändert werden darf")]
        public bool AbWhgEnabled(DtmMethodArgument arg)
        {
            if (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_SwitchPump) return false;
            bool enabled = true;

            if (AbWhgAllowed(arg))
            {
                int currBlockSource = arg.Variables.GetVariable("AbSourceBlock", NamedVariableType.AB, arg.BlockNo).ValueInt;

                // count available sources (WHG enabled)
                int countWhgSources = 0;
                // The group is looked up by the enum's name string, so the AB group must exist in
                // Groups under that key.
                foreach (Block block in arg.Variables.Groups[NamedVariableType.AB.ToString()].Blocks)
                {
                    InstanceVariable source = arg.Variables.GetVariable("AbSourceBlock", NamedVariableType.AB,
                                                                        block.BlockNoInt);
                    if (source != null)
                        if (source.ValueInt == currBlockSource && block.BlockNoInt != arg.BlockNo)
                        {
                            InstanceVariable abWhgAllowed = arg.Variables.GetVariable("AbApprovalWhg", NamedVariableType.AB,
                                                                        block.BlockNoInt);
                            if (abWhgAllowed != null)
                            {
                                if (abWhgAllowed.ValueInt == 1)
                                    countWhgSources++;
                            }
                        }
                }
                if (countWhgSources == 0)
                {
                    InstanceVariable ibitVar = arg.Variables.GetVariable("AbApprovalWhg", NamedVariableType.AB,arg.BlockNo);
                    if (ibitVar != null)
                    {
                        if (ibitVar.ValueInt == 1)
                            enabled = false;
                        else
                            enabled = true;
                    }
                    else
                        enabled = false;
                }
                else
                    enabled = true;
            }
            else
                enabled = false;

            return enabled;
        }
        #endregion AB - Alle Ausgänge

        #region AB - Slow update

        /// <summary>
        /// AbValueSel is shown for the five measured-value output types. On SIL devices it is
        /// hidden for AB items 3 and 4, with the item number taken from ItemNoFromBlockNo for this
        /// device type. Digital input, digital output and unknown types never show it.
        /// </summary>
        [UsedVariables("AbType")]
        [DtmFunction("Zeigt an ob AbValueSel sichtbar ist")]
        public bool AbValueSelVisible(DtmMethodArgument arg)
        {
            switch (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt)
            {
                case OUTTYPE_Current: //momentaner Messwert oder skaliert
                case OUTTYPE_Relay: //momentaner Messwert oder skaliert
                case OUTTYPE_Tendency: //momentaner Messwert oder skaliert
                case OUTTYPE_PulseCurrent: //momentaner Messwert oder skaliert
                case OUTTYPE_PulseRelay://momentaner Messwert oder skaliert
                    int item = ItemNoFromBlockNo(arg.BlockNo, NamedVariableType.AB.ToString(), arg.Context.DeviceTypeId);
                    if (IsSIL(arg))
                        if (item == 4 || item == 3 )
                            return false;
                    return true;
                case OUTTYPE_DigitalIn: //Eingang 1
                case OUTTYPE_DigitalOut: //Eingang 2
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same rule as AbValueSelVisible except that the pulse current type is not in the list and
        /// so never shows this option.
        /// </summary>
        [UsedVariables("AbType")]
        [DtmFunction("Zeigt an ob AbFalseSignalFunctionSel sichtbar ist")]
        public bool AbFalseSignalFunctionSelVisible(DtmMethodArgument arg)
        {
            switch (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt)
            {
                case OUTTYPE_Current: //momentaner Messwert oder skaliert
                case OUTTYPE_Relay: //momentaner Messwert oder skaliert
                case OUTTYPE_Tendency: //momentaner Messwert oder skaliert
                case OUTTYPE_PulseRelay://momentaner Messwert oder skaliert
                    int item = ItemNoFromBlockNo(arg.BlockNo, NamedVariableType.AB.ToString(), arg.Context.DeviceTypeId);
                    if (IsSIL(arg))
                        if (item == 4 || item == 3)//AB3 ist relaisausgang 2)
                            return false;
                    return true;
                case OUTTYPE_DigitalIn: //Eingang 1
                case OUTTYPE_DigitalOut: //Eingang 2
                default:
                    return false;
            }
        }


        #region AB - Relais

        /// <summary>
        /// True only for the standard relay output type; tendency and pulse relays have their own
        /// checks.
        /// </summary>
        [DtmFunction("Standard Relaisausgang")]
        [UsedVariables("AbType")]
        public bool AbStdRelais(DtmMethodArgument arg) => arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_Relay;

        #region AB - Relais - Tendenz

        /// <summary>
        /// Tendency outputs are a separate AbType, so AbStdRelais is false for them.
        /// </summary>
        [UsedVariables("AbType")]
        [DtmFunction("Tendenz Relaisausgang")]
        public bool AbTendenceRelais(DtmMethodArgument arg) => arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_Tendency;

        /// <summary>
        /// Rising tendency is relay mode 5; the mode is only read after the type check has passed.
        /// </summary>
        [DtmFunction("Relaisausgang Tendenz steigend")]
        [UsedVariables("AbType")]
        public bool AbTendenceRelaisRise(DtmMethodArgument arg)
        {
            if (AbTendenceRelais(arg))
                return arg.Variables.GetVariable("AbRelaisModeSel", NamedVariableType.AB, arg.BlockNo).ValueInt == 5;
            else
                return false;
        }

        /// <summary>
        /// Falling tendency is relay mode 6, read only for tendency outputs.
        /// </summary>
        [DtmFunction("Relaisausgang Tendenz fallsen")]
        [UsedVariables("AbType")]
        public bool AbTendenceRelaisFall(DtmMethodArgument arg)
        {
            if (AbTendenceRelais(arg))
                return arg.Variables.GetVariable("AbRelaisModeSel", NamedVariableType.AB, arg.BlockNo).ValueInt == 6;
            else
                return false;
        }

        #endregion AB - Relais - Tendenz

        #region AB - Relais - Probenahme

        [DtmFunction("Puls Relaisausgang")]
        [UsedVariables("AbType")]
        public bool AbPulseRelais(DtmMethodArgument arg) => arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_PulseRelay;

        /// <summary>
        /// True for either pulse type, current or relay.
        /// </summary>
        [DtmFunction("Puls Strom/Relais-ausgang")]
        [UsedVariables("AbType")]
        public bool AbModePulse(DtmMethodArgument arg)
        {
            if (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_PulseCurrent ||
                arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_PulseRelay)
                return true;
            else
                return false;
         }

        /// <summary>
        /// Probe pulse mode is 13 in both cases, but it is read from AbCurrentModeSel for pulse
        /// current outputs and from AbRelaisModeSel for pulse relay outputs.
        /// </summary>
        [UsedVariables("AbType,AbCurrentModeSel")]
        [DtmFunction("Puls Stromausgang mit Probenahmepuls")]
        public bool AbProbePulseVisible(DtmMethodArgument arg)
        {
            if ((arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_PulseCurrent)
              && (arg.Variables.GetVariable("AbCurrentModeSel", NamedVariableType.AB, arg.BlockNo).ValueInt == 13))
                return true;
            else if ((arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_PulseRelay)
              && (arg.Variables.GetVariable("AbRelaisModeSel", NamedVariableType.AB, arg.BlockNo).ValueInt == 13))
                return true;
            else
                return false;
        }
        #endregion AB - Relais - Probenahme
        #endregion AB - Relais

        #region AB - Relais und Impuls Relais

        /// <summary>
        /// Relay options appear only for the standard relay type; on SIL devices AB items 3 and 4
        /// hide them.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("AbType")]
        public bool RelaisOptionsVisible(DtmMethodArgument arg)
        {
            bool visible = false;
            if (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_Relay)
            {
                int item = ItemNoFromBlockNo(arg.BlockNo, NamedVariableType.AB.ToString(), arg.Context.DeviceTypeId);
                if (IsSIL(arg) && (item == 3 || item == 4))
                    visible = false;
                else
                    visible = true;
            }
            return visible;
        }


        /// <summary>
        /// Same condition as AbProbePulseVisible: pulse current with current mode 13, or pulse
        /// relay with relay mode 13.
        /// </summary>
        [UsedVariables("AbType,AbCurrentModeSel")]
        [DtmFunction("Puls Stromausgang mit Probenahmepuls")]
        public bool AbProbePulseEnabledVisible(DtmMethodArgument arg)
        {
            if ((arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_PulseCurrent)
              && (arg.Variables.GetVariable("AbCurrentModeSel", NamedVariableType.AB, arg.BlockNo).ValueInt == 13))
                return true;
            else if ((arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt == OUTTYPE_PulseRelay)
              && (arg.Variables.GetVariable("AbRelaisModeSel", NamedVariableType.AB, arg.BlockNo).ValueInt == 13))
                return true;
            else
                return false;
        }
        #region AB - Relais und Impuls Relais - Probenahme

        /// <summary>
        /// Runs after AbProbeTimeEnabled is edited, and only for the two pulse types. Disabling
        /// writes 0 to AbProbeTime; enabling while the time is 0 writes 3600. An existing nonzero
        /// time is kept. Each write is followed by SetOfflineChanged so the new time is treated as
        /// an offline change.
        /// </summary>
        [UsedVariables("")]
        [DtmFunction("PostEdit: Probenahmepuls nach xx h freigeben")]
        public void AbProbeTimeEnabledChanged(DtmMethodArgument arg)
        {
            switch (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt)
            {
                case OUTTYPE_PulseCurrent: //momentaner Messwert oder skaliert
                case OUTTYPE_PulseRelay://momentaner Messwert oder skaliert
                    if (arg.Variables.GetVariable("AbProbeTimeEnabled", NamedVariableType.AB, arg.BlockNo).ValueInt == 0)//nicht freigegeben, also auf 0 setzen
                    {
                        arg.Variables.GetVariable("AbProbeTime", NamedVariableType.AB, arg.BlockNo).ValueDbl = 0;
                        arg.Variables.GetVariable("AbProbeTime", NamedVariableType.AB, arg.BlockNo).SetOfflineChanged();
                    }
                    else//freigegeben, falls variable auf 0 steht auf 3600 (1h) setzen
                    {
                        if (arg.Variables.GetVariable("AbProbeTime", NamedVariableType.AB, arg.BlockNo).ValueDbl == 0)
                        {
                            arg.Variables.GetVariable("AbProbeTime", NamedVariableType.AB, arg.BlockNo).ValueDbl = 3600;
                            arg.Variables.GetVariable("AbProbeTime", NamedVariableType.AB, arg.BlockNo).SetOfflineChanged();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs before editing and derives the flag from the stored time: 0 gives 0, any other
        /// value gives 1. While AbProbeTime still holds default data the flag is not touched.
        /// Together with AbProbeTimeEnabledChanged this keeps flag and time in step in both
        /// directions.
        /// </summary>
        [DtmFunction("PreEdit: AbProbeTimeEnabled ist true wenn Probenahmezeit>0")]
        [UsedVariables("AbType,AbProbeTime,AbProbeTimeEnabled")]
        public void SetAbProbeTimeEnabled(DtmMethodArgument arg)
        {
            switch (arg.Variables.GetVariable("AbType", NamedVariableType.AB, arg.BlockNo).ValueInt)
            {
                case OUTTYPE_PulseCurrent: //momentaner Messwert oder skaliert
                case OUTTYPE_PulseRelay://momentaner Messwert oder skaliert
                    if (arg.Variables.GetVariable("AbProbeTime", NamedVariableType.AB, arg.BlockNo).Status != InstanceVariables.InstanceDataStatusTypes.defaultData)
                        if (arg.Variables.GetVariable("AbProbeTime", NamedVariableType.AB, arg.BlockNo).ValueDbl == 0)
                            arg.Variables.GetVariable("AbProbeTimeEnabled", NamedVariableType.AB, arg.BlockNo).ValueInt = 0;
                        else
                            arg.Variables.GetVariable("AbProbeTimeEnabled", NamedVariableType.AB, arg.BlockNo).ValueInt = 1;
                    break;
            }
        }
        #endregion AB - Relais und Impuls Relais - Probenahme
        #endregion AB - Relais und Impuls Relais

        #region AB - wenn skaliert/mom. messwert im wert ausgewählt wird
        /// <summary>
        /// Sets AbUnitSel for every AB block that BlockArrayNodeFilter assigns to function block
        /// fbNo. Blocks lacking the type or unit variable are skipped. The block number strings
        /// must parse as integers, because int.Parse throws otherwise.
        /// </summary>
        [UsedVariables("FbScalingUnitSel,AbType,AbUnitSel,AbValueSel")]
        [DtmFunction("Einheiten für Ausgaenge ermitteln")]
        public void ChangeAbUnitValue(DtmMethodArgument arg, int fbNo)
        {
            InstanceVariable typVar = null;
            InstanceVariable unitVar = null;
            foreach (Block block in arg.Variables.Groups[NamedVariableType.AB.ToString()].Blocks)
            {
                if (BlockArrayNodeFilter(int.Parse(block.BlockNo), NamedVariableType.AB.ToString(), "", arg.Variables, fbNo, arg.Context))
                {
                    typVar = arg.Variables.GetVariable("AbType", NamedVariableType.AB, int.Parse(block.BlockNo));
                    unitVar = arg.Variables.GetVariable("AbUnitSel", NamedVariableType.AB, int.Parse(block.BlockNo));
                    if ((unitVar == null) || (typVar == null))
                        continue;

                    // On SIL devices blocks "10" and "11" always get unit 39, whatever their type
                    // or value selection.
                    if (arg.Context.OnlineInfo.SilDevice == 1)
                        if (block.BlockNo == "10" || block.BlockNo == "11")//PFD, PFS sind im block 3 und 4
                        {
                            unitVar.ValueInt = 39;
                            continue;
                        }

                    //für die Ausgänge die auf den skalierten oder momentanen Messwert gehen, die Einheit ermitteln aus der skalierung
                    if (typVar.ValueInt == OUTTYPE_PulseRelay || typVar.ValueInt == OUTTYPE_PulseCurrent)//PFSigModeString-Einheitscode&Wertebereichsberechnung: Werte richten sich zwingend immer nach der Skalierungseinheit
                        unitVar.ValueInt = GetAbUnitCode(arg.Variables.GetVariable("FbScalingUnitSel", NamedVariableType.FB, fbNo).ValueInt);
                    else{
                        InstanceVariable valSelVar = arg.Variables.GetVariable("AbValueSel", NamedVariableType.AB, int.Parse(block.BlockNo));
                        if (valSelVar != null)
                        {
                            // AbValueSel 3 copies the scaling unit unchanged, 1 and 2 set 57, and
                            // 4 sets 39. Any other selection leaves AbUnitSel as it was.
                            switch (valSelVar.ValueInt) {
                                case 3: //C910 
                                    unitVar.ValueInt = arg.Variables.GetVariable("FbScalingUnitSel", NamedVariableType.FB, fbNo).ValueInt;
                                    break;
                                case 1://C913 
                                case 2://C914
                                    unitVar.ValueInt = 57;//°C
                                    break;
                                 case 4://momentan
                                    unitVar.ValueInt = 39;//Impulse
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collapses groups of scaling unit codes onto one output unit code each; a code in no
        /// group is returned unchanged. For example, 26 gives 112, 74 gives 61, and 500 gives 500.
        /// The initial 43 is always overwritten by the switch.
        /// </summary>
        public int GetAbUnitCode(int fbScaleUnit)
        {
            int ausUnitCode = 43;
            switch (fbScaleUnit)
            {
                case 19:
                case 28:
                case 29:
                case 131:
                    ausUnitCode = 43;
                    break;
                case 15:
                case 26:
                case 27:
                case 130:
                    ausUnitCode = 112;
                    break;
                case 16:
                case 22:
                case 23:
                case 136:
                case 235:
                    ausUnitCode = 40;
                    break;
                case 17:
                case 24:
                case 25:
                case 138:
                    ausUnitCode = 41;
                    break;
                case 73:
                case 74:
                case 75:
                case 76:
                    ausUnitCode = 61;
                    break;
                case 80:
                case 81:
                case 82:
                case 83:
                    ausUnitCode = 63;
                    break;
                case 18:
                case 30:
                case 31:
                case 137:
                    ausUnitCode = 42;
                    break;
                case 84:
                case 85:
                case 86:
                    ausUnitCode = 64;
                    break;
                case 87:
                case 88:
                    ausUnitCode = 65;
                    break;
                case 77:
                case 78:
                case 79:
                    ausUnitCode = 62;
                    break;
                case 132:
                case 133:
                case 134:
                case 135:
                    ausUnitCode = 46;
                    break;
                default:
                    ausUnitCode = fbScaleUnit;
                    break;
            }
            return ausUnitCode;
        }
        #endregion AB - wenn skaliert/mom. messwert im wert ausgewählt wird

        #endregion AB - Slow update




        #endregion AB

        #region PB


        /// <summary>
        /// For device types other than "160662", the decimal point is disabled only when PbValueSel
        /// is 3.
        /// </summary>
        [DtmFunction("")]
        public bool PbDecimalPointEnabled(DtmMethodArgument arg)
        {
            if (arg.Context.DeviceTypeId != "160662")
            {
                return !(arg.Variables.GetVariable("PbValueSel", NamedVariableType.PB, arg.BlockNo).ValueInt == 3);
            }

            // For device "160662", the PB source block is mapped to its FB item number and back to
            // that item's first block number through BlockNoFromItemNo.
            int sourceBlock = arg.Variables.GetVariable("PbSourceBlock", NamedVariableType.PB, arg.BlockNo).ValueInt;
            int sourceitemId = ItemNoFromBlockNo(sourceBlock, NamedVariableType.FB.ToString(), "160662");
            int minSISBlock = BlockNoFromItemNo(sourceitemId, NamedVariableType.FB.ToString(), "",
                                                "160662");

            // When that first block is below 13, only the block three above it disables the
            // decimal point. For example, if BlockNoFromItemNo returns 8, source block 11 disables
            // it and blocks 8 to 10 do not. From 13 upward the decimal point is always enabled.
            if (minSISBlock < 13) // nur SIL Number FBs (PFD PFS)zulässig
            {
                return !(sourceBlock == minSISBlock + 3); //alle anderen 4 werden angezeigt
            }
            else
                return true;
        }
        #endregion PB

        #endregion Inbetriebnahme

        #endregion Devicespezifische Funktionen
    }
}
