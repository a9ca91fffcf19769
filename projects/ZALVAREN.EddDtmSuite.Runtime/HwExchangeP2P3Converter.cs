/*
 * Copies parameter values from a P2 device element into the Parameter elements of a P3
 * XmlDocument, setting each P3 element's value attribute and its hidden attribute to "0" when a
 * value is found. ConvertParameters first reads the P2 device unit and temperature unit codes. It
 * then walks every P3 parameter, builds an "index,subIndex" key and asks findP2Id for a matching
 * P2 id, which it copies directly. When there is no match, it calls specialConversionPuls, which
 * derives the value from P2 parameters, the bus type and the two unit codes. The lookup tables are
 * static and built on first use, while lastError builds up per instance.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using System.Xml;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;

    internal class HwExchangeP2P3Converter
    {
        /// <summary>
        /// Maps an "index,subIndex" key of a P3 parameter to a case number in findP2Id; built on
        /// the first findP2Id call and shared by every instance. Its keys do not overlap with
        /// htP2TransferValue, so a P3 parameter is handled by at most one of the two paths.
        /// </summary>
        private static Hashtable htP2ToP3;
        /// <summary>
        /// Maps the text value of P2 parameter E25.I(18;3) ("0" to "9") to a case number for the
        /// transfer in specialConversionPuls case 6; built on first use and shared by all
        /// instances.
        /// </summary>
        private static Hashtable htP3TransferValue;
        /// <summary>
        /// Maps an "index,subIndex" key of a P3 parameter to one of the derived-value cases (0 to
        /// 14) in specialConversionPuls; built on first use and shared by all instances.
        /// </summary>
        private static Hashtable htP2TransferValue;

        /// <summary>
        /// Fixed at construction; it selects code offsets and unit conversions in
        /// specialConversionPuls cases 0, 1, 8 and 9.
        /// </summary>
        private BusTypes busType;
        /// <summary>
        /// Collects error text across every ConvertParameters call on this instance, because it is
        /// never reset; only a missing E29.I(0) in cases 0 and 1 adds to it.
        /// </summary>
        private string lastError = "";

        /// <summary>
        /// The bus type given here drives every bus-dependent branch, so one converter instance
        /// serves exactly one bus type.
        /// </summary>
        public HwExchangeP2P3Converter(BusTypes busType)
        {
            this.busType = busType;
        }

        /// <summary>
        /// Returns the accumulated lastError, which is empty when nothing failed on this instance.
        /// The actions list is only appended to, with "-Offset" when case 7 writes an offset, so
        /// the caller owns it and must pass a non-null list. P3 parameters for which no value can
        /// be found keep their existing value and hidden attributes.
        /// </summary>
        public string ConvertParameters(XmlDocument docP3, FdtXmlElement devP2, ArrayList actions)
        {
            FdtXmlElement p2Parameter;
            // Default device unit code used when E118.I(2;0;0) is absent; cases 2 to 5, 7 and 10
            // compare it with 0x2c, and cases 8 and 9 forward it.
            int deviceUnitP2 = 0x2d;
            FdtXmlElement deviceUnitParameter = FindP2Parameter(devP2, "E118.I(2;0;0)");
            if (deviceUnitParameter != null)
            {
                deviceUnitP2 = DtmMethodsBase.IntParse(deviceUnitParameter.GetAttribute("value"));
            }
            // Default temperature unit code used when E118.I(4;0;0) is absent; only case 9 of
            // specialConversionPuls uses it.
            int temperatureUnitP2 = 0x20;
            FdtXmlElement temperatureUnitParameter = FindP2Parameter(devP2, "E118.I(4;0;0)");
            if (temperatureUnitParameter != null)
            {
                temperatureUnitP2 = DtmMethodsBase.IntParse(temperatureUnitParameter.GetAttribute("value"));
            }
            // Each P3 node takes exactly one route: a direct copy when findP2Id knows its key,
            // otherwise the special conversion, which leaves it unchanged when its key is in
            // neither table.
            foreach (XmlElement xeParP3 in docP3.SelectNodes("ServiceDTM3/Devices/Device/Parameter"))
            {
                string p2Id = this.findP2Id(xeParP3);
                if (p2Id == "")
                {
                    this.specialConversionPuls(xeParP3, devP2, deviceUnitP2, temperatureUnitP2, actions);
                }
                else
                {
                    p2Parameter = FindP2Parameter(devP2, p2Id);
                    // When the mapped P2 parameter is missing, the P3 node is skipped silently and
                    // no error is recorded.
                    if (p2Parameter != null)
                    {
                        // The P2 value text is copied verbatim, with no unit or code conversion.
                        xeParP3.SetAttribute("value", p2Parameter.GetAttribute("value"));
                        xeParP3.SetAttribute("hidden", "0");
                    }
                }
            }
            return this.lastError;
        }
        /// <summary>
        /// Compares after rounding both sides to two decimals, so for example an actual value of
        /// -17.7949 rounds to -17.79 and matches the -17.79 entry. Returns false for an empty
        /// array.
        /// </summary>
        private bool findCorrectionFactor(double actualCorrection, double[] correctionValues)
        {
            for (int i = 0; i < correctionValues.Length; i++)
            {
                if (Math.Round(actualCorrection, 2) == Math.Round(correctionValues[i], 2))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns "" when the key is unknown; ConvertParameters treats "" as the signal to try
        /// specialConversionPuls. Absent index or subIndex attributes give empty parts, for example
        /// the key ",1", which is not in the table.
        /// </summary>
        private string findP2Id(XmlElement xeParP3)
        {
            if (htP2ToP3 == null)
            {
                htP2ToP3 = new Hashtable(0x26, 0.5f);
                htP2ToP3.Add("2,1", 0);
                htP2ToP3.Add("238,1", 1);
                htP2ToP3.Add("250,2", 2);
                htP2ToP3.Add("248,4", 3);
                htP2ToP3.Add("250,3", 4);
                htP2ToP3.Add("128,3", 5);
                htP2ToP3.Add("128,4", 6);
                htP2ToP3.Add("128,5", 7);
                htP2ToP3.Add("222,3", 8);
                htP2ToP3.Add("222,4", 9);
                htP2ToP3.Add("222,1", 10);
                htP2ToP3.Add("222,2", 11);
                htP2ToP3.Add("312,1", 12);
                htP2ToP3.Add("319,1", 13);
                htP2ToP3.Add("60006,1", 14);
                htP2ToP3.Add("16418,0", 15);
                htP2ToP3.Add("32780,4", 16);
                htP2ToP3.Add("32780,2", 17);
                htP2ToP3.Add("32780,1", 0x12);
            }
            string p2Id = "";
            string key = xeParP3.GetAttribute("index") + "," + xeParP3.GetAttribute("subIndex");
            object id = htP2ToP3[key];
            if (id == null)
            {
                return p2Id;
            }
            // Case numbers 9 and 0x10 both resolve to "E117.I(0;18;3)", so the P3 keys "222,4" and
            // "32780,4" receive the same P2 value.
            switch (((int)id))
            {
                case 0:
                    p2Id = "E9.I()";
                    break;

                case 1:
                    p2Id = "E13.I(1;57;0;0)";
                    break;

                case 2:
                    p2Id = "E29.I(4)";
                    break;

                case 3:
                    p2Id = "E41.I(0;0)";
                    break;

                case 4:
                    p2Id = "E29.I(8)";
                    break;

                case 5:
                    p2Id = "E1.I(1;2;57;1)";
                    break;

                case 6:
                    p2Id = "E1.I(1;3;57;1)";
                    break;

                case 7:
                    p2Id = "E12.I(0;57;1;2)";
                    break;

                case 8:
                    p2Id = "E118.I(0;18;3)";
                    break;

                case 9:
                    p2Id = "E117.I(0;18;3)";
                    break;

                case 10:
                    p2Id = "E26.I(0;250;18;3)";
                    break;

                case 11:
                    p2Id = "E26.I(1;250;18;3)";
                    break;

                case 12:
                    p2Id = "E34.I(0)";
                    break;

                case 13:
                    p2Id = "E33.I(0;0;0)";
                    break;

                case 14:
                    p2Id = "E44.I(1;1)";
                    break;

                case 15:
                    p2Id = "E44.I(2;0)";
                    break;

                case 0x10:
                    p2Id = "E117.I(0;18;3)";
                    break;

                case 0x11:
                    p2Id = "E111.I(9;1;0)";
                    break;

                case 0x12:
                    p2Id = "E111.I(9;1;1)";
                    break;
            }
            return p2Id;
        }

        /// <summary>
        /// Returns the first Parameter child in document order whose id contains p2Id at a position
        /// greater than zero. An id that begins with p2Id therefore does not match, and because
        /// this is a substring search, a shorter p2Id can match a longer id that contains it.
        /// Returns null when nothing matches.
        /// </summary>
        public static FdtXmlElement FindP2Parameter(FdtXmlElement devP2, string p2Id)
        {
            foreach (FdtXmlElement element in devP2.SelectElements("x:Parameter"))
            {
                string parameterId = element.GetAttribute("id");
                if (parameterId.IndexOf(p2Id) > 0)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the value and sets hidden to "0" only when a case produces a non-null newValue,
        /// and returns whether it did. A key missing from htP2TransferValue becomes -1 and matches
        /// no case. Cases 2 to 5 and 7 share one length pattern. They prefer the P2 variant with 45
        /// in its id, fall back to the 44 variant divided by feetPerMeter, and multiply by
        /// feetPerMeter when deviceUnitP2 is 0x2c.
        /// </summary>
        private bool specialConversionPuls(XmlElement xeParP3, FdtXmlElement devP2, int deviceUnitP2, int temperatureUnitP2, ArrayList actions)
        {
            if (htP3TransferValue == null)
            {
                htP3TransferValue = new Hashtable(20, 0.5f);
                htP3TransferValue.Add("0", 0);
                htP3TransferValue.Add("1", 1);
                htP3TransferValue.Add("2", 2);
                htP3TransferValue.Add("3", 3);
                htP3TransferValue.Add("4", 4);
                htP3TransferValue.Add("5", 5);
                htP3TransferValue.Add("8", 6);
                htP3TransferValue.Add("9", 7);
                htP3TransferValue.Add("6", 8);
                htP3TransferValue.Add("7", 9);
            }
            if (htP2TransferValue == null)
            {
                htP2TransferValue = new Hashtable(30, 0.5f);
                htP2TransferValue.Add("248,2", 0);
                htP2TransferValue.Add("248,5", 1);
                htP2TransferValue.Add("128,1", 2);
                htP2TransferValue.Add("128,2", 3);
                htP2TransferValue.Add("250,5", 4);
                htP2TransferValue.Add("250,4", 5);
                htP2TransferValue.Add("183,2", 6);
                htP2TransferValue.Add("156,1", 7);
                htP2TransferValue.Add("247,1", 8);
                htP2TransferValue.Add("247,2", 9);
                htP2TransferValue.Add("242,3", 10);
                htP2TransferValue.Add("242,1", 11);
                htP2TransferValue.Add("242,2", 12);
                htP2TransferValue.Add("11,1", 13);
                htP2TransferValue.Add("32780,3", 14);
            }
            string newValue = null;
            FdtXmlElement element = null;
            double length = 0.0;
            // Used both to divide values read from the "44" variants and to multiply results when
            // deviceUnitP2 is 0x2c.
            double feetPerMeter = 3.2808399;
            string key = xeParP3.GetAttribute("index") + "," + xeParP3.GetAttribute("subIndex");
            object transferId = htP2TransferValue[key];
            switch ((transferId == null) ? -1 : ((int)transferId))
            {
                case 0:
                    element = FindP2Parameter(devP2, "E29.I(0)");
                    if (element != null)
                    {
                        int e29Code = DtmMethodsBase.IntParse(element.GetAttribute("value"));
                        // Only HART, PB and FF produce a value. For None, newValue remains null, so the
                        // parameter is not written and no error is logged.
                        if (this.busType == BusTypes.HART)
                        {
                            switch (e29Code)
                            {
                                case 0x3d:
                                    newValue = "25308";
                                    break;

                                case 0x3e:
                                    newValue = "25307";
                                    break;

                                case 0x3f:
                                    newValue = "25306";
                                    break;

                                case 0x41:
                                    newValue = "25305";
                                    break;

                                case 0x42:
                                    newValue = "25304";
                                    break;

                                case 0x43:
                                    newValue = "25303";
                                    break;

                                case 0x44:
                                    newValue = "25302";
                                    break;
                            }
                        }
                        // PB and FF share the same code table; any E29 code outside the seven
                        // listed, such as 0x40, leaves newValue null.
                        if ((this.busType == BusTypes.PB) || (this.busType == BusTypes.FF))
                        {
                            switch (e29Code)
                            {
                                case 0x3d:
                                    newValue = "3068";
                                    break;

                                case 0x3e:
                                    newValue = "3069";
                                    break;

                                case 0x3f:
                                    newValue = "3070";
                                    break;

                                case 0x41:
                                    newValue = "3071";
                                    break;

                                case 0x42:
                                    newValue = "3072";
                                    break;

                                case 0x43:
                                    newValue = "3073";
                                    break;

                                case 0x44:
                                    newValue = "3074";
                                    break;
                            }
                        }
                    }
                    else
                    {
                        this.lastError = this.lastError + "-> E29.I(0) nicht gefunden";
                    }
                    break;

                case 1:
                    element = FindP2Parameter(devP2, "E29.I(0)");
                    if (element != null)
                    {
                        int code = DtmMethodsBase.IntParse(element.GetAttribute("value"));
                        // Adds a bus-specific base to the raw E29 code; in decimal the bases are
                        // 10100 (None), 11100 (HART), 12100 (PB) and 14100 (FF), so for example
                        // HART with code 0x3d (61) gives 11161.
                        switch (this.busType)
                        {
                            case BusTypes.None:
                                code = 0x2774 + code;
                                break;

                            case BusTypes.HART:
                                code = 0x2b5c + code;
                                break;

                            case BusTypes.PB:
                                code = 0x2f44 + code;
                                break;

                            case BusTypes.FF:
                                code = 0x3714 + code;
                                break;
                        }
                        newValue = code.ToString();
                    }
                    else
                    {
                        this.lastError = this.lastError + "-> E29.I(0) nicht gefunden";
                    }
                    break;

                case 2:
                    element = FindP2Parameter(devP2, "E1.I(1;0;45;1)");
                    if (element != null)
                    {
                        length = DtmMethodsBase.DoubleParse(element.GetAttribute("value"));
                    }
                    else
                    {
                        element = FindP2Parameter(devP2, "E1.I(1;0;44;1)");
                        if (element != null)
                        {
                            // The fallback value is divided by feetPerMeter before the shared
                            // deviceUnitP2 check. For example, 10 here becomes about 3.048 and,
                            // when deviceUnitP2 is 0x2c, is multiplied back to about 10.
                            length = DtmMethodsBase.DoubleParse(element.GetAttribute("value")) / feetPerMeter;
                        }
                    }
                    if (element != null)
                    {
                        if (deviceUnitP2 == 0x2c)
                        {
                            length *= feetPerMeter;
                        }
                        // double.ToString() formats with the current culture, so the decimal
                        // separator written depends on the machine's settings.
                        newValue = length.ToString();
                    }
                    break;

                case 3:
                    element = FindP2Parameter(devP2, "E1.I(1;1;45;1)");
                    if (element != null)
                    {
                        length = DtmMethodsBase.DoubleParse(element.GetAttribute("value"));
                    }
                    else
                    {
                        element = FindP2Parameter(devP2, "E1.I(1;1;44;1)");
                        if (element != null)
                        {
                            length = DtmMethodsBase.DoubleParse(element.GetAttribute("value")) / feetPerMeter;
                        }
                    }
                    if (element != null)
                    {
                        if (deviceUnitP2 == 0x2c)
                        {
                            length *= feetPerMeter;
                        }
                        newValue = length.ToString();
                    }
                    break;

                case 4:
                    element = FindP2Parameter(devP2, "E17.I(0;1;45;1;2)");
                    if (element != null)
                    {
                        length = DtmMethodsBase.DoubleParse(element.GetAttribute("value"));
                    }
                    else
                    {
                        element = FindP2Parameter(devP2, "E17.I(0;1;44;1;2)");
                        if (element != null)
                        {
                            length = DtmMethodsBase.DoubleParse(element.GetAttribute("value")) / feetPerMeter;
                        }
                    }
                    if (element != null)
                    {
                        if (deviceUnitP2 == 0x2c)
                        {
                            length *= feetPerMeter;
                        }
                        newValue = length.ToString();
                    }
                    break;

                case 5:
                    element = FindP2Parameter(devP2, "E30.I(0;45)");
                    if (element != null)
                    {
                        length = DtmMethodsBase.DoubleParse(element.GetAttribute("value"));
                    }
                    else
                    {
                        element = FindP2Parameter(devP2, "E30.I(0;44)");
                        if (element != null)
                        {
                            length = DtmMethodsBase.DoubleParse(element.GetAttribute("value")) / feetPerMeter;
                        }
                    }
                    if (element != null)
                    {
                        if (deviceUnitP2 == 0x2c)
                        {
                            length *= feetPerMeter;
                        }
                        newValue = length.ToString();
                    }
                    break;

                case 6:
                    {
                        FdtXmlElement xmlElement = FindP2Parameter(devP2, "E25.I(18;3)");
                        if (xmlElement != null)
                        {
                            string valueText = xmlElement.GetAttribute("value");
                            // Values not found in the table, including anything other than "0" to
                            // "9", leave newValue null.
                            object valueId = (valueText == null) ? null : htP3TransferValue[valueText];
                            // Table values 0 to 7 come from the texts "0" to "5", "8" and "9" and
                            // are copied unchanged, while "6" and "7" are swapped, so a P2 value
                            // of "6" is written as "7".
                            switch ((valueId == null) ? -1 : ((int)valueId))
                            {
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                    newValue = xmlElement.GetAttribute("value");
                                    break;

                                case 8:
                                    newValue = "7";
                                    break;

                                case 9:
                                    newValue = "6";
                                    break;
                            }
                        }
                        break;
                    }
                case 7:
                    {
                        FdtXmlElement offsetParameter = FindP2Parameter(devP2, "E12.I(1;45;1;1)");
                        if (offsetParameter != null)
                        {
                            length = DtmMethodsBase.DoubleParse(offsetParameter.GetAttribute("value"));
                        }
                        else
                        {
                            offsetParameter = FindP2Parameter(devP2, "E12.I(1;44;1;1)");
                            if (offsetParameter != null)
                            {
                                length = DtmMethodsBase.DoubleParse(offsetParameter.GetAttribute("value")) / feetPerMeter;
                            }
                        }
                        // The E29-based correction is subtracted after any fallback division but
                        // before the deviceUnitP2 scaling. For example, an offset of 0.5 with code
                        // 0x41 gives 0.264, or about 0.866 when deviceUnitP2 is 0x2c. A missing or
                        // unlisted E29 code applies no correction.
                        element = FindP2Parameter(devP2, "E29.I(0)");
                        if (element != null)
                        {
                            int e29Code = DtmMethodsBase.IntParse(element.GetAttribute("value"));
                            switch (e29Code)
                            {
                                case 0x3d:
                                case 0x3e:
                                case 0x3f:
                                    length += -0.167;
                                    break;

                                case 0x41:
                                case 0x42:
                                    length += -0.236;
                                    break;

                                case 0x43:
                                case 0x44:
                                    length += -0.032;
                                    break;
                            }
                        }
                        // Nothing is written and no action is added unless one of the two E12
                        // offset parameters was found, even though the E29 correction above was
                        // already computed.
                        if (offsetParameter != null)
                        {
                            if (deviceUnitP2 == 0x2c)
                            {
                                length *= feetPerMeter;
                            }
                            newValue = length.ToString();
                            // Appends a marker for the caller to act on after conversion; repeated
                            // conversions append it again.
                            actions.Add("-Offset");
                        }
                        break;
                    }
                case 8:
                    // HART takes the P2 unit code as is, PB and FF convert it with the "PB" table,
                    // and None leaves the parameter unchanged.
                    if (this.busType == BusTypes.HART)
                    {
                        newValue = deviceUnitP2.ToString();
                    }
                    if ((this.busType == BusTypes.PB) || (this.busType == BusTypes.FF))
                    {
                        newValue = UnitList.GetUnitCodeFromHart(deviceUnitP2, "PB").ToString();
                    }
                    break;

                case 9:
                    if (this.busType == BusTypes.HART)
                    {
                        newValue = temperatureUnitP2.ToString();
                    }
                    if ((this.busType == BusTypes.PB) || (this.busType == BusTypes.FF))
                    {
                        newValue = UnitList.GetUnitCodeFromHart(temperatureUnitP2, "PB").ToString();
                    }
                    break;

                case 10:
                    {
                        FdtXmlElement correctionParameter = FindP2Parameter(devP2, "E13.I(1;57;0;0)");
                        if (correctionParameter != null)
                        {
                            bool correctionFound = false;
                            double d = 0.0;
                            double actualCorrection = DtmMethodsBase.DoubleParse(correctionParameter.GetAttribute("value"));
                            // The checks are independent and not chained. Because the lists hold
                            // different values, at most one can match after rounding, so the order
                            // does not change the result.
                            if (this.findCorrectionFactor(actualCorrection, new double[] { -15.35, -17.79, -17.8 }))
                            {
                                d = 0.049;
                                correctionFound = true;
                            }
                            if (this.findCorrectionFactor(actualCorrection, new double[] { -17.37 }))
                            {
                                d = 0.0544;
                                correctionFound = true;
                            }
                            if (this.findCorrectionFactor(actualCorrection, new double[] { -7.04 }))
                            {
                                d = 0.0183;
                                correctionFound = true;
                            }
                            if (this.findCorrectionFactor(actualCorrection, new double[] { -7.13 }))
                            {
                                d = 0.0181;
                                correctionFound = true;
                            }
                            // When nothing matches, newValue stays null and the target parameter is
                            // left untouched and hidden; no error is recorded.
                            if (correctionFound)
                            {
                                // The chosen constant is scaled by feetPerMeter for device unit
                                // 0x2c, for example 0.049 becomes about 0.1608.
                                if (deviceUnitP2 == 0x2c)
                                {
                                    d *= feetPerMeter;
                                }
                                newValue = d.ToString();
                            }
                        }
                        break;
                    }
                case 11:
                    {
                        FdtXmlElement e126Parameter = FindP2Parameter(devP2, "E126.I(0)");
                        if (e126Parameter != null)
                        {
                            int e126Code = DtmMethodsBase.IntParse(e126Parameter.GetAttribute("value"));
                            // Inverts the two known codes (0 becomes "1" and 1 becomes "0"); any
                            // other E126.I(0) value leaves newValue null.
                            if (e126Code == 0)
                            {
                                newValue = "1";
                            }
                            if (e126Code == 1)
                            {
                                newValue = "0";
                            }
                        }
                        break;
                    }
                case 12:
                    {
                        FdtXmlElement xmlE126_2 = FindP2Parameter(devP2, "E126.I(6)");
                        if (xmlE126_2 != null)
                        {
                            // Collapses the P2 values "0" to "5" onto the P3 codes "0", "5", "6"
                            // and "3"; any other text leaves newValue null.
                            switch (xmlE126_2.GetAttribute("value"))
                            {
                                case "0":
                                case "1":
                                    newValue = "0";
                                    break;

                                case "2":
                                    newValue = "5";
                                    break;

                                case "3":
                                    newValue = "6";
                                    break;

                                case "4":
                                case "5":
                                    newValue = "3";
                                    break;
                            }
                        }
                        break;
                    }
                case 13:
                    {
                        FdtXmlElement elekl = FindP2Parameter(devP2, "E6.I(0)");
                        if (elekl != null)
                        {
                            newValue = elekl.GetAttribute("value");
                        }
                        // When both E6.I(0) and E6.I(1) exist, the E6.I(1) value wins because it
                        // is read second and overwrites newValue.
                        elekl = FindP2Parameter(devP2, "E6.I(1)");
                        if (elekl != null)
                        {
                            newValue = elekl.GetAttribute("value");
                        }
                        break;
                    }
                case 14:
                    {
                        FdtXmlElement unitParameter = FindP2Parameter(devP2, "E110.I(1;1;0)");
                        if (unitParameter != null)
                        {
                            int i = DtmMethodsBase.IntParse(unitParameter.GetAttribute("value"));
                            // Converts with the "PB" table whatever the bus type, unlike cases 8
                            // and 9, which check busType first.
                            newValue = UnitList.GetUnitCodeFromHart(i, "PB").ToString();
                        }
                        break;
                    }
            }
            if (newValue != null)
            {
                xeParP3.SetAttribute("value", newValue);
                xeParP3.SetAttribute("hidden", "0");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the bus-specific branches in specialConversionPuls. None produces values only in
        /// cases 1, 2 to 7 and 10 to 14, because cases 0, 8 and 9 have no branch for it.
        /// </summary>
        public enum BusTypes
        {
            None,
            HART,
            PB,
            FF
        }
    }
}
