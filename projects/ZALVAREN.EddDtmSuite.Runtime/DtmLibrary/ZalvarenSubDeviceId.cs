/*
 * Models a device sub-type identifier as three parts: a device type number, a bus type and a
 * measuring type, plus a flag that can be set only for son devices. The parts come either from
 * separate numeric strings or from parsing a five- or six-character code. SubId rebuilds that code
 * from the current parts, and the picture-key, family and platform properties derive from SubId or
 * the parts, so setting any part changes every later result. DeviceVersionInfo packs a major,
 * minor, revision and optional customer byte into one decimal integer in two layouts, chosen by
 * its P3Format flag.
 */
using System;
using System.Collections;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class ZalvarenSubDeviceId
    {
        /// <summary>
        /// The explicit values matter: the numeric constructors cast int.Parse results straight
        /// into this enum, so "9" gives proTrac and "160" gives Met6xx. A number without a name is
        /// kept as it is and later makes SubId return "".
        /// </summary>
        public enum MeasuringTypes
        {
            undefined = -1,
            puls = 0,
            son = 1,
            barRel = 2,
            barAbs = 3,
            flex = 4,
            cap = 5,
            proTrac = 9,
            barDif = 10,
            fmcw = 11,
            Met6xx = 160,
            Prad6x = 170,
            USB = 240,
            // Kinds that no device code parses to; callers test them by name.
            temperature = 200,
            VL = 201,
            VM = 202,
            VT = 203,
            VV = 204,
            ZalvarenFlow45 = 205
        }



        /// <summary>
        /// The same cast rule applies here. 1 has no name, so a bus string "1" becomes an unnamed
        /// value that SubId rejects and BusTypeName reports as "VVO".
        /// </summary>
        public enum BusTypes
        {
            undefined = -1,
            hart4L = 0,
            hart2L1 = 2,
            hart2L2 = 3,
            vbus = 4,
            pb = 5,
            ff = 6,
            // Power supply kinds read from the PowerSupply variable.
            devTypeFixed5 = 7,
            devTypeFixed24 = 8,
            btCoaxial = 9,
            btCanOpen = 10,
            D_054_PTP = 11,
            D_Lin = 12
        }

        /// <summary>Field bus manufacturer ids reported when the device gives none.</summary>
        public enum FieldBusManufId
        {
            Hart = 0x62,
            FfGS = 0x0056474B
        }

        /// <summary>Reset action ids of the reset request XML (id attribute).</summary>
        public enum JobActionIds
        {
            ResetOffset = 4,
            ResetOffetAdjAll = 18,
            ResetTotalizerSingle = 21,
            ResetPtbHardware = 23,
            ResetT6x = 1000,
            ResetVaporCompFactor = 1500,
            ResetTotalizer = 2000
        }

        /// <summary>
        /// Stored without padding, e.g. "42"; SubId adds leading zeros up to three digits.
        /// </summary>
        private string deviceTypeNo;
        private BusTypes busType;
        private MeasuringTypes measType;

        /// <summary>
        /// Only the four-argument constructor and the code parser set this. It decides the bus
        /// digit SubId writes for HART buses.
        /// </summary>
        private bool sVersion = false;

        /// <summary>
        /// The flag is kept only for son devices and stays false for any other measuring type,
        /// whatever is passed. int.Parse throws on a non-numeric bus or measuring string.
        /// </summary>
        public ZalvarenSubDeviceId(string deviceTypeNo, string busType, string measType, bool sVersion)
        {
            this.deviceTypeNo = deviceTypeNo;
            this.busType = (BusTypes)int.Parse(busType);
            this.measType = (MeasuringTypes)int.Parse(measType);

            if (this.measType == MeasuringTypes.son)
                this.sVersion = sVersion;
        }

        /// <summary>
        /// Same as the four-argument form, but the s-version flag is left false.
        /// </summary>
        public ZalvarenSubDeviceId(string deviceTypeNo, string busType, string measType)
        {
            this.deviceTypeNo = deviceTypeNo;
            this.busType = (BusTypes)int.Parse(busType);
            this.measType = (MeasuringTypes)int.Parse(measType);
        }

        /// <summary>
        /// Whitespace is trimmed before the length checks. Lengths other than five and six set
        /// nothing, leaving deviceTypeNo null and both enums at their zero values, hart4L and puls.
        /// </summary>
        public ZalvarenSubDeviceId(string subDeviceType)
        {
            subDeviceType = subDeviceType.Trim();
            // Five-character layout: measuring digit, bus digit, three-digit type number. "21042"
            // gives son, hart2L2 and "42".
            if (subDeviceType.Length == 5)
            {
                // Leading zeros are dropped, so the tail "042" is stored as "42" and a tail of
                // "000" becomes "".
                this.deviceTypeNo = subDeviceType.Substring(2).TrimStart(new Char[] { '0' });
                // Bus digits 0 and 1 both map to hart2L2, so their difference is kept only in
                // sVersion below, and only for son codes. Digits outside 0 to 4 leave the bus at
                // its zero value, hart4L.
                switch (subDeviceType.Substring(1, 1))
                {
                    case "0": this.busType = BusTypes.hart2L2; break;
                    case "1": this.busType = BusTypes.hart2L2; break;
                    case "2": this.busType = BusTypes.pb; break;
                    case "3": this.busType = BusTypes.vbus; break;
                    case "4": this.busType = BusTypes.ff; break;
                }

                switch (subDeviceType.Substring(0, 1))
                {
                    // Type number 169 under measuring digit 1 is read as fmcw. SubId writes both
                    // puls and fmcw back as "1", so "11169" comes back unchanged.
                    case "1":
                        if (subDeviceType.Substring(2, 3) == "169")
                            this.measType = MeasuringTypes.fmcw;
                        else
                            this.measType = MeasuringTypes.puls;
                        break;
                    case "2": this.measType = MeasuringTypes.son; break;
                    case "3": this.measType = MeasuringTypes.flex; break;
                    // SubId writes "5" for both barRel and barAbs, and this parser reads "5" as
                    // barAbs.
                    case "4": this.measType = MeasuringTypes.barRel; break;
                    case "5": this.measType = MeasuringTypes.barAbs; break;
                    case "6": this.measType = MeasuringTypes.cap; break;
                    case "7": this.measType = MeasuringTypes.proTrac; break;
                    case "8": this.measType = MeasuringTypes.barDif; break;
                    // Digit 9 sets undefined, for which SubId returns "". Digit 0 matches no case
                    // and keeps puls.
                    case "9": this.measType = MeasuringTypes.undefined; break;
                }

                // For "20042" the flag is set and SubId writes "20042" again. "21042" clears it.
                if (subDeviceType.Substring(1, 1) == "0" && (subDeviceType.Substring(0, 1) == "2")) //==son
                    this.sVersion = true;
                else
                    this.sVersion = false;
            }

            // Six-character layout: a three-digit family prefix and a three-digit type number,
            // with no bus digit.
            if (subDeviceType.Length == 6)
            {
                // A code that matches none of these tests leaves measType at its zero value, puls.
                if (subDeviceType.StartsWith("160") || subDeviceType.StartsWith("161"))
                    this.measType = MeasuringTypes.Met6xx;
                if (subDeviceType.StartsWith("180"))
                    this.measType = MeasuringTypes.Met6xx;
                if (subDeviceType.StartsWith("170"))
                    this.measType = MeasuringTypes.Prad6x;
                if (subDeviceType == "240000")
                    this.measType = MeasuringTypes.USB;

                // undefined is the one bus value SubId accepts without adding a digit, so the
                // rebuilt code stays six characters long.
                this.busType = BusTypes.undefined;

                // Digits after the first three form the number, so "160624" gives "624" and "240000"
                // gives "", for which SubId returns "".
                this.deviceTypeNo = subDeviceType.Substring(3).TrimStart(new Char[] { '0' });
            }


        }

        public string DeviceTypeNo
        {
            get { return deviceTypeNo; }
            set { deviceTypeNo = value; }
        }

        public BusTypes BusType
        {
            get { return busType; }
            set { busType = value; }
        }

        public MeasuringTypes MeasType
        {
            get { return measType; }
            set { measType = value;}
        }


        /// <summary>
        /// Rebuilds the code from a measuring prefix, a bus digit and the type number padded to
        /// three digits. Any part it cannot map makes the whole result "". Son on hart2L2 without
        /// the s-version flag and number "42" gives "2" + "1" + "042" = "21042". Met6xx on an
        /// undefined bus with "624" gives "160" + "" + "624" = "160624".
        /// </summary>
        public string SubId
        {
            get
            {
                string subDeviceId = "";
                bool typeError = false;

                // undefined, the named kinds from 200 upward and unnamed values all fall to the
                // default and mark an error.
                switch (this.measType)
                {
                    case MeasuringTypes.puls:
                    case MeasuringTypes.fmcw:
                        subDeviceId = "1";
                        break;
                    case MeasuringTypes.son:
                        subDeviceId = "2";
                        break;
                    case MeasuringTypes.barRel:
                    case MeasuringTypes.barAbs:
                        subDeviceId = "5";
                        break;
                    case MeasuringTypes.barDif:
                        subDeviceId = "8";
                        break;
                    case MeasuringTypes.flex:
                        subDeviceId = "3";
                        break;
                    case MeasuringTypes.cap:
                        subDeviceId = "6";
                        break;
                    case MeasuringTypes.proTrac:
                        subDeviceId = "7";
                        break;
                    case MeasuringTypes.Met6xx:
                        subDeviceId = "160";
                        break;
                    case MeasuringTypes.Prad6x:
                        subDeviceId = "170";
                        break;
                    case MeasuringTypes.USB:
                        subDeviceId = "240";
                        break;
                    default:
                        typeError = true;
                        break;
                }

                // The s-version flag matters only for the three HART kinds: "0" when it is set,
                // "1" otherwise. The power-supply kinds and unnamed values mark an error.
                switch (this.busType)
                {
                    case BusTypes.hart4L:
                    case BusTypes.hart2L1:
                    case BusTypes.hart2L2:
                        if (sVersion)
                            subDeviceId += "0";
                        else
                            subDeviceId += "1";
                        break;
                    case BusTypes.vbus:
                        subDeviceId += "3";
                        break;
                    case BusTypes.pb:
                        subDeviceId += "2";
                        break;
                    case BusTypes.ff:
                        subDeviceId += "4";
                        break;
                    case BusTypes.undefined:
                        break;
                    default:
                        typeError = true;
                        break;
                }

                // One- and two-digit numbers are left-padded with zeros, e.g. "7" becomes "007".
                // An empty number, or one of four or more digits, marks an error.
                switch (this.deviceTypeNo.Length)
                {
                    case 1:
                        subDeviceId = subDeviceId + "00" + this.deviceTypeNo;
                        break;
                    case 2:
                        subDeviceId = subDeviceId + "0" + this.deviceTypeNo;
                        break;
                    case 3:
                        subDeviceId += this.deviceTypeNo;
                        break;
                    default:
                        typeError = true;
                        break;
                }

                // Errors are gathered across all three switches and applied only at the end, so a
                // partly built code is never returned.
                if (typeError)
                    subDeviceId = "";

                return subDeviceId;
            }
        }

        /// <summary>
        /// Reads the rebuilt code rather than the field, so the flag counts only when SubId
        /// succeeds with five characters. The second character is "0" only for a HART bus with
        /// sVersion set.
        /// </summary>
        public bool IsSVersion()
        {
            bool isSVersion = false;
            if (this.SubId.Length == 5)
                if (this.SubId.Substring(1, 1) == "0")
                    isSVersion = true;

            return isSVersion;
        }

        /// <summary>
        /// Tests the bus field directly rather than SubId, so the result can be true even when
        /// SubId is "".
        /// </summary>
        public bool IsHartDevice()
        {
            if (this.BusType == BusTypes.hart2L1 || this.BusType == BusTypes.hart2L2 ||
                this.BusType == BusTypes.hart4L)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Chooses the key from the rebuilt code. Five-character codes go by measuring type,
        /// six-character codes by the lookup table, and anything else gives "". fmcw has no case,
        /// so it also gives "". The table is rebuilt on every read.
        /// </summary>
        public string TypePictureNameKey
        {
            get
            {
                string typePictureNameKey = "";

                //PICTURE_DISPLAY_LIST=160624;160625;160693;160662;160391;161391;160761;160762;170610;170611;170612;170620;170621;240000
                Hashtable devIdTable = new Hashtable(28, 0.5f);
                devIdTable.Add("160624", 0);
                devIdTable.Add("160625", 1);
                devIdTable.Add("160693", 2);
                devIdTable.Add("160662", 3);
                devIdTable.Add("160391", 4);
                devIdTable.Add("161391", 5);
                devIdTable.Add("160761", 6);
                devIdTable.Add("160762", 7);
                devIdTable.Add("170610", 8);
                devIdTable.Add("170611", 9);
                devIdTable.Add("170612", 10);
                devIdTable.Add("170620", 11);
                devIdTable.Add("170621", 12);
                devIdTable.Add("240000", 13);


                String s = this.SubId;

                if (s.Length == 5)
                {
                    switch (measType)
                    {
                        case MeasuringTypes.puls:
                            P3PulsFlexFunctions f = new P3PulsFlexFunctions();
                            // For puls the key is "PSWL" when P3PulsFlexFunctions.IsWL61 accepts
                            // the five-character code, and "PS" otherwise.
                            if (f.IsWL61(s))
                                typePictureNameKey = "PSWL";
                            else
                                typePictureNameKey = "PS";
                            break;
                        case MeasuringTypes.son: typePictureNameKey = "SN"; break;
                        case MeasuringTypes.barRel:
                        case MeasuringTypes.barAbs:
                        case MeasuringTypes.barDif:
                            typePictureNameKey = "BR"; break;
                        case MeasuringTypes.flex: typePictureNameKey = "FX"; break;
                        case MeasuringTypes.cap: typePictureNameKey = "CL"; break;
                        case MeasuringTypes.proTrac: typePictureNameKey = "PT"; break;
                    }
                }
                if (s.Length == 6)
                {
                    // The table holds boxed ints, and "as Int32?" turns a missing key into null.
                    // Null matches no case and leaves the key "". "170611" maps to 9 and gives
                    // "PR".
                    switch (devIdTable[s] as Int32?)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7: typePictureNameKey = "MET"; break;
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12: typePictureNameKey = "PR"; break;
                        case 13: typePictureNameKey = "COMM"; break;
                    }
                }


                return typePictureNameKey;
            }
        }

        /// <summary>
        /// For five-character codes the name is a measuring-type name plus a generation suffix. For
        /// six-character codes it comes from this getter's own table, and any other code gives "".
        /// </summary>
        public string FamilyName
        {
            get
            {
                string familyName = "";

                // This table has more entries than the one in TypePictureNameKey and numbers them
                // differently, so the indices of the two tables do not correspond.
                Hashtable devIdTable = new Hashtable(32, 0.5f);
                devIdTable.Add("160624", 0);
                devIdTable.Add("160625", 1);
                devIdTable.Add("160693", 2);
                devIdTable.Add("160662", 3);
                devIdTable.Add("160391", 4);
                devIdTable.Add("161391", 5);
                devIdTable.Add("170610", 6);
                devIdTable.Add("170611", 7);
                devIdTable.Add("170612", 8);
                devIdTable.Add("170620", 9);
                devIdTable.Add("170621", 10);
                devIdTable.Add("160761", 11);
                devIdTable.Add("160762", 12);
                devIdTable.Add("160770", 13);
                devIdTable.Add("160820", 14);
                devIdTable.Add("240000", 15);


                String s = this.SubId;

                if (s.Length == 5)
                {
                    switch (measType)
                    {
                        case MeasuringTypes.puls: familyName = "Puls"; break;
                        case MeasuringTypes.fmcw: familyName = "Fmcw"; break;
                        case MeasuringTypes.son: familyName = "Son"; break;
                        case MeasuringTypes.barRel: 
                        case MeasuringTypes.barAbs: 
                        case MeasuringTypes.barDif: familyName = "Bar"; break;
                        case MeasuringTypes.flex: familyName = "Flex"; break;
                        case MeasuringTypes.cap: familyName = "Cal"; break;
                        case MeasuringTypes.proTrac: familyName = "PROTRAC"; break;
                    }
                    // A type number of 150 or less gives "G2" and a larger one gives "G3"; proTrac
                    // always gives "G2". Flex with "171" gives "FlexG3" and son with "42" gives
                    // "SonG2". The number is parsed here, so it must be numeric.
                    if (Int32.Parse(deviceTypeNo) <= 150 || measType == MeasuringTypes.proTrac) familyName += "G2"; else familyName += "G3";
                }
                if (s.Length == 6)
                {
                    // Missing keys give null here too and leave "". "160770" is index 13 and gives
                    // "MODBUSG1".
                    switch (devIdTable[s] as Int32?)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5: familyName = "MET6xxG1"; break;
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10: familyName = "Prad6xxG1"; break;
                        case 11: 
                        case 12: familyName = "PLICSMOBILEG1"; break;
                        case 13: familyName = "MODBUSG1"; break;
                        case 14: familyName = "DISG1"; break;
                        case 15: familyName = "USBG1"; break;
                    }
                }

                return familyName;
            }
        }


        /// <summary>
        /// undefined, the power-supply kinds and unnamed values all fall to "VVO".
        /// </summary>
        public string BusTypeName
        {
            get
            {
                string busTypeName;

                switch (this.busType)
                {
                    case BusTypes.hart4L:
                    case BusTypes.hart2L1:
                    case BusTypes.hart2L2:
                        busTypeName = "HART";
                        break;
                    case BusTypes.vbus:
                        busTypeName = "VBUS";
                        break;
                    case BusTypes.pb:
                        busTypeName = "PROFIBUS";
                        break;
                    case BusTypes.ff:
                        busTypeName = "FF";
                        break;
                    default:
                        busTypeName = "VVO";
                        break;
                }

                return busTypeName;
            }

        }

        /// <summary>
        /// Uses the same threshold of 150 as FamilyName: "P2" at or below it, "P3" above it. A null
        /// or empty number gives "". Met6xx, Prad6x, USB and undefined have no case and also give
        /// "". proTrac is "P2" without reading the number.
        /// </summary>
        public string Plattform
        {
            get
            {
                string plattform = "";

                switch (this.measType)
                {
                    case MeasuringTypes.puls:
                    case MeasuringTypes.son:
                    case MeasuringTypes.barRel:
                    case MeasuringTypes.barAbs:
                    case MeasuringTypes.barDif:
                    case MeasuringTypes.flex:
                    case MeasuringTypes.cap:
                    case MeasuringTypes.fmcw:
                    if (deviceTypeNo != null && deviceTypeNo != "")
                        if (int.Parse(deviceTypeNo) <= 150)
                            plattform = "P2";
                        else
                            plattform = "P3";
                   
                        break;
                    case MeasuringTypes.proTrac: plattform = "P2"; break;

                }

                return plattform;
            }
        }
    }


    /// <summary>
    /// Holds a version of up to four byte parts and converts it to and from a single decimal
    /// integer. The layout depends on p3Format.
    /// </summary>
    public class DeviceVersionInfo
    {
        private byte major;
        private byte minor;
        private byte revision;
        private bool p3Format;
        private byte customer;
        /// <summary>
        /// Affects ToString only in the non-P3 layout. Only the three-argument string constructor
        /// sets it; otherwise it is false.
        /// </summary>
        private bool showRevision;

        public DeviceVersionInfo()
        {
            major = 0;
            minor = 0;
            revision = 0;
            customer = 0;
            p3Format = false;
        }
        /// <summary>
        /// p3Format is still false here, so the value is split in the non-P3 layout.
        /// </summary>
        public DeviceVersionInfo(int v)
        {
            Composite = v;
        }
        public DeviceVersionInfo(int v, bool p3Format)
        {
            // p3Format must be assigned before Composite, because the setter chooses its split by
            // this flag. In the reverse order the value would be decoded in the non-P3 layout.
            this.p3Format = p3Format;
            Composite = v;
        }
        public DeviceVersionInfo(string v)
        {
            // "*" is treated as version 0. Any other non-integer string makes int.Parse throw.
            if (v == "*")
                Composite = 0;
            else
                Composite = int.Parse(v);
        }
        public DeviceVersionInfo(string v, bool p3Format)
        {
            this.p3Format = p3Format;
            if (v == "*")
                Composite = 0;
            else
                Composite = int.Parse(v);
        }
        public DeviceVersionInfo(string v, bool p3Format, bool showRevision)
        {
            this.p3Format = p3Format;
            if (v == "*")
                Composite = 0;
            else
                Composite = int.Parse(v);
            this.showRevision = showRevision;
        }

        /// <summary>
        /// Leaves p3Format false and customer 0, so Composite uses the three-part layout.
        /// </summary>
        public DeviceVersionInfo(byte major, byte minor, byte revision)
        {
            this.major = major;
            this.minor = minor;
            this.revision = revision;
        }
        /// <summary>
        /// Passing a customer byte switches to the P3 layout.
        /// </summary>
        public DeviceVersionInfo(byte major, byte minor, byte revision, byte customer)
        {
            this.major = major;
            this.minor = minor;
            this.revision = revision;
            this.customer = customer;
            p3Format = true;
        }
        public byte Major
        {
            get { return major; }
            set { major = value; }
        }
        public byte Minor
        {
            get { return minor; }
            set { minor = value; }
        }

        public byte Revision
        {
            get { return revision; }
            set { revision = value; }
        }
        public bool P3Format
        {
            get { return p3Format; }
            set { p3Format = value; }
        }
        public byte Customer
        {
            get { return customer; }
            set { customer = value; }
        }

        /// <summary>
        /// P3 gives two decimal digits to each part below major: major·1,000,000 + minor·10,000 +
        /// revision·100 + customer, so 1.2.3/4 is 1020304. The other layout gives three digits each
        /// to minor and revision, so 1.2.3 is 1002003.
        /// </summary>
        public int Composite
        {
            get
            {
                if (p3Format)
                {
                    int ret = customer;
                    ret += revision * 100;
                    ret += minor * 100 * 100;
                    ret += major * 100 * 100 * 100;
                    return ret;
                }
                else
                {
                    int ret = revision;
                    ret += minor * 1000;
                    ret += major * 1000 * 1000;
                    return ret;
                }
            }
            set
            {
                // Reverses the P3 packing by division and remainder, so 1020304 gives major 1,
                // minor 2, revision 3 and customer 4. Major takes everything from the millions
                // upward.
                if (p3Format)
                {
                    int v = value;
                    major = (byte)(v / 1000000);
                    v = v % 1000000;
                    minor = (byte)(v / 10000);
                    v = v % 10000;
                    revision = (byte)(v / 100);
                    v = v % 100;
                    customer = (byte)v;
                }
                else
                {
                    // In the non-P3 layout, 2015007 gives major 2, minor 15 and revision 7.
                    int v = value;
                    major = (byte)(v / 1000000);
                    v = v % 1000000;
                    minor = (byte)(v / 1000);
                    v = v % 1000;
                    revision = (byte)(v);
                }
            }
        }
        /// <summary>
        /// P3 prints the parts unpadded and adds "/customer" only when customer is non-zero, e.g.
        /// "1.2.3/4" or "1.2.3". The other layout pads minor to two digits. With showRevision,
        /// 1.2.3 prints "1.02.03". Without it, a zero revision is dropped ("1.02") and a non-zero
        /// one is printed unpadded ("1.02.3").
        /// </summary>
        public override string ToString()
        {
            if (p3Format)
                if (customer == 0)
                    return major.ToString() + "." + minor.ToString() + "." + revision.ToString();
                else
                    return major.ToString() + "." + minor.ToString() + "." + revision.ToString() + "/" + customer.ToString();
            else
            {
                if (showRevision)
                    return major.ToString() + "." + minor.ToString("00") + "." + revision.ToString("00");
                else
                    if (revision == 0)
                        return major.ToString() + "." + minor.ToString("00");
                    else
                        return major.ToString() + "." + minor.ToString("00") + "." + revision.ToString();
            }
        }

    }
}
