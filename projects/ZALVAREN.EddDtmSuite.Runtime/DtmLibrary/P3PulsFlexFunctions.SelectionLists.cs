/*
 * Builds the selection lists offered for enumerated parameters of these devices. Each method
 * creates a new SelectionList, adds SelctionListItem entries that pair a code with a text from
 * arg.Dictionary or a unit name from a UnitList, and returns it. Several lists branch on
 * arg.Context.DeviceTypeId, which ZalvarenSubDeviceId splits into a measuring type and a bus type.
 * Others branch on flags of the argument such as GenerateMaxEnumList and AssistantMode.
 * ProbeTypeList builds on ProbeTypeListAll, whose entries each carry a predicate such as
 * IsProbeTypeGroup1 that reads the ProbeFlex_Type variable. The methods shown keep no fields, so
 * each call rebuilds its list from the argument.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
     
    /// <summary>
    /// <para> Funktionen, die für alle P3 Geräte gültig sind, können hier hinzugefügt werden. </para>
    /// </summary>
    public partial class P3PulsFlexFunctions : P3Functions
    {

#pragma warning disable 1591

        /// <summary>
        /// Offers two units. Each value is the code that UnitList.GetUnitCodeFromHart returns for a
        /// HART code in the current context, while the label is the name the HART UnitList holds
        /// for that same HART code. The context argument affects only the value and never the
        /// label.
        /// </summary>
        [DtmFunctionAttribute("")]        
        [DDExportableUnitList]
        [UsedVariables("")]
        [UsedFunctions("UnitList.GetUnitCodeFromHart")]
        public SelectionList VelocityUnitList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Size = "2";
            UnitList unitList = new UnitList(UnitList.Table.HART);
            
            // Both lookups must use the same HART code, or the stored value and the shown name
            // would refer to different units. A new entry needs both lookups for its code.
            sl.Items.Add(new SelctionListItem(UnitList.GetUnitCodeFromHart( 120, arg.Context), unitList.Unit(120)));
            sl.Items.Add(new SelctionListItem(UnitList.GetUnitCodeFromHart(1004, arg.Context), unitList.Unit(1004)));                    
            return sl;
        }

        /// <summary>
        /// Same two-lookup pattern as the list above, for HART codes 1007 and 1008. The value goes
        /// through GetUnitCodeFromHart with arg.Context, and the label comes straight from the HART
        /// table.
        /// </summary>
        [UsedVariables("")]
        [DtmFunctionAttribute("")]        
        [UsedFunctions("UnitList.GetUnitCodeFromHart")]
        [DDExportableUnitList]
        public SelectionList DampingUnitList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Size = "2";
            UnitList unitList = new UnitList(UnitList.Table.HART);
            
            sl.Items.Add(new SelctionListItem(UnitList.GetUnitCodeFromHart(1007, arg.Context), unitList.Unit(1007)));
            sl.Items.Add(new SelctionListItem(UnitList.GetUnitCodeFromHart(1008, arg.Context), unitList.Unit(1008)));
            return sl;
        }

        /// <summary>
        /// Overrides the base list. Codes 10001 and 10002 are always present, and 10003 is appended
        /// only when IsFlex returns true for the device type id. So a device for which IsFlex
        /// returns false sees two entries, and one for which it returns true sees three.
        /// </summary>
        [DtmFunctionAttribute("")]
        [UsedFunctions("IsFlex")]
        [UsedVariables("")]
        [DDExportableList]
        public override SelectionList DisplayDarstellung(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Size = "2";
            sl.Items.Add(new SelctionListItem("10001", arg.Dictionary.Text("38")));
            sl.Items.Add(new SelctionListItem("10002", arg.Dictionary.Text("userA_sId_131128_132405")));
            if (IsFlex(arg.Context.DeviceTypeId))
                sl.Items.Add(new SelctionListItem("10003", arg.Dictionary.Text("userA_sId_131128_132538")));
            return sl;
        }

        /// <summary>
        /// Extends the measured value list from MeasValueList with entries for the trend page.
        /// Entries are appended in a fixed order: the base list, then the IsPuls entry, then three
        /// function block outputs for a flex device on bus type pb or ff, then three status entries
        /// that every device gets. For example, a flex device on bus type pb ends with the base
        /// entries plus six more.
        /// </summary>
        [UsedFunctions("MeasValueList,IsFlex")]
        [DtmFunctionAttribute("Liste der Messwerte die auf der Trend-Page angezeigt werden (momentan nur für MET und PLICS gültig!)")]
        [UsedVariables("")]
        public override MvItemInfoList MeasValueTrendList(DtmMethodArgument arg)
        {
            // Only the bus type read here decides which function block entries follow; IsPuls and
            // IsFlex take the device type id directly.
            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes bustype = subDevId.BusType;
            ZalvarenSubDeviceId.MeasuringTypes mType = subDevId.MeasType;
            // Items are appended to the list MeasValueList returns, so its entries stay at the
            // front in their own order.
            MvItemInfoList list = MeasValueList(arg);            

            // IsPuls and IsFlex are tested independently, not as alternatives; if both return
            // true, both the safety entry and the function block entries are added.
            if (IsPuls(arg.Context.DeviceTypeId))
            {
                MvItemInfo item1 = new MvItemInfo("LevelEchoInfo_MeasurementSafety", arg.Dictionary.Text("4654"));
                list.Items.Add(item1);
            }

            if (IsFlex(arg.Context.DeviceTypeId))
            {
                // A bus type other than pb or ff adds no function block entries, even for a flex
                // device.
                if (bustype == ZalvarenSubDeviceId.BusTypes.pb)
                {
                    MvItemInfo item2 = new MvItemInfo("PA_FB1_Out_Value", arg.Dictionary.Text("userA_sId_429"));
                    list.Items.Add(item2);
                    item2 = new MvItemInfo("PA_FB2_Out_Value", arg.Dictionary.Text("userA_sId_430"));
                    list.Items.Add(item2);
                    item2 = new MvItemInfo("PA_FB3_Out_Value", arg.Dictionary.Text("userA_sId_431"));
                    list.Items.Add(item2);
                }

                if (bustype == ZalvarenSubDeviceId.BusTypes.ff)
                {
                    // The ff entries reuse the three dictionary keys of the pb entries, so both
                    // buses show the same labels and only the variable names differ.
                    MvItemInfo item3 = new MvItemInfo("FF_FB1_Out_Value", arg.Dictionary.Text("userA_sId_429"));
                    list.Items.Add(item3);
                    item3 = new MvItemInfo("FF_FB2_Out_Value", arg.Dictionary.Text("userA_sId_430"));
                    list.Items.Add(item3);
                    item3 = new MvItemInfo("FF_FB3_Out_Value", arg.Dictionary.Text("userA_sId_431"));
                    list.Items.Add(item3);
                }
            }

            // These status entries are appended for every device with ContentType "Status". The
            // NAMUR and DETAILED labels are literal strings and are not looked up through
            // arg.Dictionary.
            MvItemInfo item4 = new MvItemInfo("ZalvarenState", arg.Dictionary.Text("3606"));
            item4.ContentType = "Status";
            list.Items.Add(item4);
            item4 = new MvItemInfo("NamurState", "NAMUR");
            item4.ContentType = "Status";
            list.Items.Add(item4);
            item4 = new MvItemInfo("DetailedState", "DETAILED");
            item4.ContentType = "Status";
            list.Items.Add(item4);            


            return list;

        }

        /// <summary>
        /// Overrides the base channel list with codes per measuring type. Only puls and flex are
        /// handled; any other measuring type falls through the switch and returns an empty list
        /// without an error.
        /// </summary>
        [UsedFunctions("IsInterfaceApp")]
        [DtmFunctionAttribute("Liste für Quelle für Skalierung")]
        [DDExportableList]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [UsedVariables("")]
        public override SelectionList ChannelList(DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.MeasuringTypes mt = devId.MeasType;


            SelectionList sl = new SelectionList();
            sl.Size = "2";

            switch (mt)
            {
                // Pulse devices get four fixed codes, all enabled, whatever AssistantMode and
                // GenerateMaxEnumList hold.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    sl.Items.Add(new SelctionListItem("264", arg.Dictionary.Text("3674")));
                    sl.Items.Add(new SelctionListItem("270", arg.Dictionary.Text("2938")));
                    sl.Items.Add(new SelctionListItem("272", arg.Dictionary.Text("2939")));
                    sl.Items.Add(new SelctionListItem("318", arg.Dictionary.Text("2003")));                    
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:

                    bool appFlex = false;
                    // In assistant mode enable is false, so every item built with it is
                    // disabled there. Items "520" and "264" take no flag and stay enabled in both
                    // modes.
                    bool enable = !arg.AssistantMode;

                    // Unlike ChannelFFList, IsInterfaceApp is called even in full enumeration,
                    // though with GenerateMaxEnumList set its result changes nothing below.
                    if (IsInterfaceApp(arg)) appFlex = true;

                    // Six interface entries come first for an interface app or in full
                    // enumeration. Worked counts for flex: an interface app outside full
                    // enumeration gets 6 + 6 = 12 entries without "312", a non-interface app gets
                    // 6 + 1 = 7, and full enumeration gets all 13.
                    if (appFlex || arg.GenerateMaxEnumList)
                    {
                        sl.Items.Add(new SelctionListItem("526", arg.Dictionary.Text("userA_sId_120312_175433"), enable));
                        sl.Items.Add(new SelctionListItem("520", arg.Dictionary.Text("userA_sId_120312_175718")));
                        sl.Items.Add(new SelctionListItem("574", arg.Dictionary.Text("userA_sId_120312_175627"), enable));
                        sl.Items.Add(new SelctionListItem("528", arg.Dictionary.Text("userA_sId_120104_163446"), enable));
                        sl.Items.Add(new SelctionListItem("570", arg.Dictionary.Text("userA_sId_120312_175828"), enable));
                        sl.Items.Add(new SelctionListItem("566", arg.Dictionary.Text("userA_sId_120312_175900"), enable));
                    }

                    // These six entries are added in every flex case. Codes 270, 264, 318 and 272
                    // also appear in the puls branch, each with a different text key there.
                    sl.Items.Add(new SelctionListItem("270", arg.Dictionary.Text("userA_sId_130121_144114"), enable));
                    sl.Items.Add(new SelctionListItem("264", arg.Dictionary.Text("userA_sId_130121_144216")));
                    sl.Items.Add(new SelctionListItem("318", arg.Dictionary.Text("userA_sId_120313_080236"), enable));
                    sl.Items.Add(new SelctionListItem("272", arg.Dictionary.Text("userA_sId_130121_144033"), enable));
                    sl.Items.Add(new SelctionListItem("314", arg.Dictionary.Text("userA_sId_120312_175803"), enable));
                    sl.Items.Add(new SelctionListItem("316", arg.Dictionary.Text("userB_sId_205"), enable));
                    
                    // "312" is the only entry dropped for an interface app outside full
                    // enumeration.
                    if ((!appFlex) || (arg.GenerateMaxEnumList))                    
                        sl.Items.Add(new SelctionListItem("312", arg.Dictionary.Text("userA_sId_120105_160052"), enable));

                    break;
            }
            return sl;
        }

        /// <summary>
        /// Builds the out scale unit list from the PB_FF unit table. A flex device on bus type pb
        /// gets 46 codes: the 42 codes that every other device gets, in the same order, plus 1000,
        /// 1001 and 1002 at the start and 1243 at the end.
        /// </summary>
        [UsedFunctions("CheckSiLimited")]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [DDExportableUnitList]
        [DtmFunctionAttribute("Liste der Einheiten für Out Scale Unit")]
        [UsedVariables("")]
        public override SelectionList PaOutscaleUnitList(DtmMethodArgument arg)
        {

            ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            UnitList unitList = new UnitList(UnitList.Table.PB_FF);


            SelectionList sl = new SelectionList();
            sl.Size = "2";
            int[] i;

            // Both conditions are needed, so a flex device on ff, or a pulse device on pb, gets
            // the shorter array.
            if (devId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && devId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
            {
                i = new int[] { 1000, 1001, 1002, 1013, 1012, 1010, 1019, 1018, 1138, 1137, 1130,
                              1133, 1132, 1141, 1149, 1157, 1146, 1155, 1038, 1041, 1034, 1042, 1048, 1043, 1051, 1088, 1092, 1094, 1351, 1352, 1353, 1347, 1348, 1349, 1330,
                              1362, 1363, 1364, 1356, 1357, 1358, 1322, 1211, 1342, 1997, 1243};
            }
            else
            {
                i = new int[] { 1013, 1012, 1010, 1019, 1018, 1138, 1137, 1130, 1133, 1132, 1141, 1149, 1157,
                            1146, 1155, 1038, 1041, 1034, 1042, 1048, 1043, 1051, 1088, 1092, 1094,
                            1351, 1352, 1353, 1347, 1348, 1349, 1330, 1362, 1363, 1364, 1356, 1357, 1358, 1322, 1211, 1342, 1997};

            }            

            // The array returned by CheckSiLimited replaces the candidate codes, and the list
            // follows its length and order; if that array is empty, the list is empty. Each value
            // is the code as a string, so 1013 becomes "1013", and its label is unitList.Unit for
            // the same code.
            i = CheckSiLimited(i, arg);
            for (int j = 0; j < i.Length; j++)
                sl.Items.Add(new SelctionListItem(i[j].ToString(), unitList.Unit(i[j])));

            return sl;
        }

        /// <summary>
        /// Six fixed PB_FF codes with no CheckSiLimited pass, so the list is the same for every
        /// device and context. PA_TB1_PrimaryValueUnitList uses the identical six codes.
        /// </summary>
        [DDExportableUnitList]
        [DtmFunctionAttribute("Liste der Einheiten für Secondary Value 1")]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [UsedVariables("")]
        [UsedFunctions("")]
        public override SelectionList PA_TB1_SecondaryValue1UnitList(DtmMethodArgument arg)
        {
            UnitList unitList = new UnitList(UnitList.Table.PB_FF);            
            SelectionList sl = new SelectionList();
            sl.Size = "2";
            
            int[] i = new int[] {1013, 1012, 1010, 1019, 1018, 
                                 1342};                            
                              
            for (int j = 0; j < i.Length; j++)
                sl.Items.Add(new SelctionListItem(i[j].ToString(), unitList.Unit(i[j])));

            return sl;
        }

        /// <summary>
        /// Five codes filtered through CheckSiLimited. They are the codes of
        /// PA_TB1_SecondaryValue1UnitList without 1342.
        /// </summary>
        [DtmFunctionAttribute("Liste der Einheiten für Secondary Value 2")]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [UsedVariables("")]
        [UsedFunctions("CheckSiLimited")]
        [DDExportableUnitList]
        public override SelectionList PA_TB1_SecondaryValue2UnitList(DtmMethodArgument arg)
        {
            UnitList unitList = new UnitList(UnitList.Table.PB_FF);
            SelectionList sl = new SelectionList();
            sl.Size = "2";

            int[] i = new int[] {1013, 1012, 1010, 1019, 1018};

            i = CheckSiLimited(i, arg);
            for (int j = 0; j < i.Length; j++)
                sl.Items.Add(new SelctionListItem(i[j].ToString(), unitList.Unit(i[j])));

            return sl;
        }



        /// <summary>
        /// Same six codes as PA_TB1_SecondaryValue1UnitList, unfiltered. The two arrays are
        /// separate, so editing one does not change the other.
        /// </summary>
        [UsedVariables("")]
        [DtmFunctionAttribute("Liste der Einheiten für Primary Value die im DTM angezeigt werden")]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [UsedFunctions("")]
        [DDExportableUnitList]
        public override SelectionList PA_TB1_PrimaryValueUnitList(DtmMethodArgument arg)
        {
            UnitList unitList = new UnitList(UnitList.Table.PB_FF);            
            SelectionList sl = new SelectionList();
            sl.Size = "2";

            int[] i = new int[] {1013, 1012, 1010, 1019, 1018, 
                                 1342};

            for (int j = 0; j < i.Length; j++)
                sl.Items.Add(new SelctionListItem(i[j].ToString(), unitList.Unit(i[j])));

            return sl;
        }

        


        /// <summary>
        /// Counterpart for export type FF of PA_TB1_SecondaryValue2UnitList, with the same five
        /// codes and the same CheckSiLimited pass. It is not an override, so it stands beside the
        /// inherited methods instead of replacing one.
        /// </summary>
        [DtmFunctionAttribute("Liste der Einheiten für Secondary Value 2")]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.FF)]
        [UsedVariables("")]
        [UsedFunctions("CheckSiLimited")]
        [DDExportableUnitList]
        public SelectionList FF_TB1_SecondaryValue2List(DtmMethodArgument arg)
        {
            UnitList unitList = new UnitList(UnitList.Table.PB_FF);
            SelectionList sl = new SelectionList();
            sl.Size = "2";

            int[] i = new int[] { 1013, 1012, 1010, 1019, 1018 };

            i = CheckSiLimited(i, arg);
            for (int j = 0; j < i.Length; j++)
                sl.Items.Add(new SelctionListItem(i[j].ToString(), unitList.Unit(i[j])));

            return sl;
        }
        

        /// <summary>
        /// Three fixed entries, 0, 1 and 2. Size is not set here, unlike the unit and channel
        /// lists, so whatever SelectionList starts with stays.
        /// </summary>
        [UsedVariables("")]
        [DDExportableList]
        [DtmFunctionAttribute("Liste der Möglichkeiten, wie die Geräteadresse eingestellt ist")]
        [UsedFunctions("")]
        public SelectionList DeviceAddressWritabilityList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userA_sId_640")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userA_sId_641")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_642")));
            return sl;
        }
        

        /// <summary>
        /// Five entries are always offered, added in the order 1, 127, 240, 241, 0, so code 0 comes
        /// after the others rather than first.
        /// </summary>
        [DtmFunctionAttribute("Auswahl Profibus Ident Number")]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
        [UsedVariables("")]        
        [UsedFunctions("")]
        [DDExportableList]
        public override SelectionList PbIdentNumberSelector(DtmMethodArgument arg)
        {

            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userB_sId_494")));
            sl.Items.Add(new SelctionListItem("127", arg.Dictionary.Text("userB_sId_499")));
            sl.Items.Add(new SelctionListItem("240", arg.Dictionary.Text("userB_sId_495")));
            sl.Items.Add(new SelctionListItem("241", arg.Dictionary.Text("userB_sId_496")));
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userA_sId_639")));

            // Codes "248" and "249" are offered only when the DTM vendor short name equals
            // "ZALVAREN" exactly. The string comparison is case-sensitive.
            if (arg.Context.DtmVendor.ShortName == "ZALVAREN")
            {
                // With the matching vendor the list holds seven entries, otherwise five.
                sl.Items.Add(new SelctionListItem("248", arg.Dictionary.Text("userB_sId_498")));
                sl.Items.Add(new SelctionListItem("249", arg.Dictionary.Text("userB_sId_497")));
            }

            return sl;
        }

        /// <summary>
        /// Channel list for export type FF. Each flex code here uses the same text key as a code in
        /// ChannelList (102 with 526, 101 with 520, 2 with 270, 1 with 264, 6 with 312 and so on),
        /// so paired entries show the same label. No entry takes an enable flag, so AssistantMode
        /// does not affect this list, and other measuring types give an empty list.
        /// </summary>
        [DtmFunctionAttribute("Liste für Channel")]
        [DDExportableFieldbusType(DDExportableFieldbusType.Types.FF)]
        [DDExportableList]
        [UsedVariables("")]
        [UsedFunctions("IsInterfaceApp")]
        public SelectionList ChannelFFList(DtmMethodArgument arg)
        {
            ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.MeasuringTypes mt = devId.MeasType;


            SelectionList sl = new SelectionList();
            sl.Size = "2";

            switch (mt)
            {
                // Of the four text keys in this branch, only 2003 is also used in the puls branch
                // of ChannelList.
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("48")));
                    sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("47")));
                    sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("46")));
                    sl.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("2003")));                    
                    break;

                case ZalvarenSubDeviceId.MeasuringTypes.flex:

                    // Here GenerateMaxEnumList itself sets appFlex. So the full enumeration gets
                    // the interface entries and still keeps channel "6", as ChannelList keeps
                    // "312" in that mode.
                    bool appFlex = false;

                    // With GenerateMaxEnumList set, IsInterfaceApp is not called. Worked counts
                    // for flex: full enumeration gives 6 + 6 + 1 = 13 entries, an interface app
                    // gets 12 without "6", and any other case gets 7.
                    if (arg.GenerateMaxEnumList) appFlex = true;
                    else if (IsInterfaceApp(arg)) appFlex = true;

                    if (appFlex)
                    {
                        sl.Items.Add(new SelctionListItem("102", arg.Dictionary.Text("userA_sId_120312_175433")));
                        sl.Items.Add(new SelctionListItem("101", arg.Dictionary.Text("userA_sId_120312_175718")));
                        sl.Items.Add(new SelctionListItem("104", arg.Dictionary.Text("userA_sId_120312_175627")));
                        sl.Items.Add(new SelctionListItem("103", arg.Dictionary.Text("userA_sId_120104_163446")));
                        sl.Items.Add(new SelctionListItem("105", arg.Dictionary.Text("userA_sId_120312_175828")));
                        sl.Items.Add(new SelctionListItem("108", arg.Dictionary.Text("userA_sId_120312_175900")));
                    }

                    sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_130121_144114")));
                    sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userA_sId_130121_144216")));
                    sl.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("userA_sId_120313_080236")));
                    sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userA_sId_130121_144033")));
                    sl.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("userA_sId_120312_175803")));
                    sl.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("userB_sId_205")));
                    
                    // Channel "6" is left out for an interface app, but the full enumeration
                    // still includes it.
                    if ((!appFlex) || (arg.GenerateMaxEnumList))
                       sl.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("userA_sId_120105_160052")));

                    break;
            }
            return sl;
        }

        /// <summary>
        /// Three modes: 0, 1 and 2. OverfillingDetectionModeList uses exactly the same codes and
        /// text keys, and ProbeLossDetection_ModeList reuses key userA_sId_533 for its code 2.
        /// </summary>
        [DtmFunctionAttribute("Liste für Systemrauschbehandlung (Spezialparameter)")]
        [UsedFunctions("")]
        [DDExportableList]
        [UsedVariables("")]
        public SelectionList NoiseHandlingModeList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("1")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_533")));
            return sl;
        }

        /// <summary>
        /// Same entries as NoiseHandlingModeList, built separately, so a change to one does not
        /// reach the other.
        /// </summary>
        [DDExportableList]
        [UsedFunctions("")]
        [DtmFunctionAttribute("Liste für Überfüllsicherheit (Spezialparameter PulsP3)")]
        [UsedVariables("")]
        public SelectionList OverfillingDetectionModeList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("1")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_533")));
            return sl;
        }

        /// <summary>
        /// Fourteen entries. The codes skip 1 and 10 and end with 255, so a value outside these
        /// codes has no entry in this list.
        /// </summary>
        [UsedVariables("")]
        [DDExportableList]
        [UsedFunctions("")]
        [DtmFunctionAttribute("Liste des Störechospeichers PULS")]
        public SelectionList FalseSignalCmdList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userC_sId_228")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userC_sId_229")));
            sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_375")));
            sl.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("userC_sId_234")));
            sl.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("userC_sId_230")));
            sl.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("userC_sId_231")));
            sl.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("userC_sId_232")));
            sl.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("userC_sId_233")));
            sl.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("2071")));
            sl.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("userC_sId_236")));
            sl.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("userC_sId_235")));
            sl.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("userC_sId_239")));
            sl.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("userC_sId_237")));
            sl.Items.Add(new SelctionListItem("255", arg.Dictionary.Text("userC_sId_238")));
            return sl;
        }


        /// <summary>
        /// Shares text keys with FalseSignalCmdList but not always the codes. Key userC_sId_229 is
        /// code 1 here and code 2 there, while userB_sId_375 and userC_sId_234 have codes 3 and 4
        /// in both lists.
        /// </summary>
        [DtmFunctionAttribute("Liste des Störechospeichers FLEX")]
        [UsedFunctions("")]
        [DDExportableList]
        [UsedVariables("")]
        public SelectionList ProfileMaualActionListFlex(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userC_sId_229")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userC_sId_286")));
            sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_375")));            
            sl.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("userC_sId_234")));  
            
            return sl;
        }

        /// <summary>
        /// Three record modes, 0, 1 and 2, with fixed dictionary texts and no dependence on the
        /// device.
        /// </summary>
        [DtmFunctionAttribute("Aufzeichnungsmodus für den Echokurvenspeicher")]
        [UsedVariables("")]
        [DDExportableList]
        [UsedFunctions("")]
        public SelectionList EchoCurveStorageRecordModeSelectionList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3855")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6262")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userC_sId_303")));
            return sl;
        }

        /// <summary>
        /// A single entry, code 3, so that is the only value this list offers.
        /// </summary>
        [UsedVariables("")]
        [UsedFunctions("")]
        [DDExportableList]
        [DtmFunctionAttribute("")]
        public SelectionList ResetSignalProcessingSelectionList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("userB_sId_432")));            
            return sl;
        }

        /// <summary>
        /// Two fixed entries, 0 and 1, independent of device type and mode flags.
        /// </summary>
        [DDExportableList]
        [UsedFunctions("")]
        [UsedVariables("")]
        [DtmFunctionAttribute("")]
        public SelectionList EndOfProbeDetector_EOPEchoSignList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userA_sId_120417_160312")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userA_sId_120417_160334")));

            return sl;
        }

        /// <summary>
        /// Three fixed entries, 0 to 2, built the same way for every device.
        /// </summary>
        [UsedFunctions("")]
        [UsedVariables("")]
        [DtmFunctionAttribute("")]
        [DDExportableList]
        public SelectionList EchoLossDetection_ModeList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userA_sId_120109_100222")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userA_sId_120516_112200")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_120516_112241")));

            return sl;
            
        }

        /// <summary>
        /// Two fixed entries, 0 and 1, with no filtering.
        /// </summary>
        [DDExportableList]
        [UsedVariables("")]
        [UsedFunctions("")]
        [DtmFunctionAttribute("")]
        public SelectionList ProbeFlex_VariantList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("userA_sId_120516_114922")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("userA_sId_120516_115010")));

            return sl;

        }

        /// <summary>
        /// Codes 0, 1 and 2. Code 2 uses the same text key as code 2 in NoiseHandlingModeList.
        /// </summary>
        [UsedVariables("")]
        [UsedFunctions("")]
        [DtmFunctionAttribute("")]
        [DDExportableList]
        public SelectionList ProbeLossDetection_ModeList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("31164")));
            sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("31310")));
            sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("userA_sId_533")));

            return sl;

        }

        /// <summary>
        /// Returns ProbeTypeListAll passed through FilterVisibleItems. The flag passed is true in
        /// full enumeration and whenever DeviceName or Serialnumber is not in status allDataLoaded.
        /// It is false only outside full enumeration once both variables are fully loaded.
        /// </summary>
        [UsedVariables("DeviceName,Serialnumber")]
        [UsedFunctions("ProbeTypeListAll")]
        [DDExportableList]
        [DtmFunctionAttribute("Liste für den Sondentyp, abhängig vom eingebauten Sondentyp")]
        public SelectionList ProbeTypeList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();

            // The list created above is replaced here, so every result starts from all thirty
            // entries of ProbeTypeListAll.
            sl = ProbeTypeListAll(arg);

            if (arg.GenerateMaxEnumList)
                sl = sl.FilterVisibleItems(arg.GenerateMaxEnumList);
            else
                if (arg.Variables.GetVariable("DeviceName").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                 && arg.Variables.GetVariable("Serialnumber").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    sl = sl.FilterVisibleItems(arg.GenerateMaxEnumList);
                else
                    sl = sl.FilterVisibleItems(true);

            return sl;
        }

        /// <summary>
        /// Builds all thirty probe type entries, each added together with a BoolFunction predicate
        /// and the argument. Codes are passed as ints, unlike the string codes of the other lists.
        /// Several codes share one predicate, so changing a predicate affects every entry bound to
        /// it.
        /// </summary>
        [DtmFunctionAttribute("Sondenliste komplett")]
        [UsedFunctions("IsProbeTypeGroup1,IsProbeTypeCable_dia_4mmVisible,IsProbeTypeGroup2,IsProbeTypeGroup3,IsProbeTypeGroup4,IsProbeTypeGroup5,IsProbeTypeGroup6,IsProbeTypeGroup7,IsProbeTypeGroup8,IsProbeTypeGroup9,IsProbeTypeGroup10,IsProbeTypeGroup14,IsProbeTypeGroup11,IsProbeTypeGroup12,IsProbeTypeGroup13")]
        [UsedVariables("")]
        public SelectionList ProbeTypeListAll(DtmMethodArgument arg)
        {

            SelectionList sl = new SelectionList();

            #region gruppe alter HW FLEX (geteilt)
            // Codes 0, 100, 101, 107 and 106 all depend on IsProbeTypeGroup1, while code 117 has
            // its own predicate, IsProbeTypeCable_dia_4mmVisible.
            sl.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("userA_sId_120119_085149")), new BoolFunction(IsProbeTypeGroup1), arg);
            sl.Items.Add(new SelctionListItem(100, arg.Dictionary.Text("userA_sId_120119_091220")), new BoolFunction(IsProbeTypeGroup1), arg);
            sl.Items.Add(new SelctionListItem(101, arg.Dictionary.Text("userA_sId_120119_091308")), new BoolFunction(IsProbeTypeGroup1), arg);
            sl.Items.Add(new SelctionListItem(107, arg.Dictionary.Text("userA_sId_120119_091448")), new BoolFunction(IsProbeTypeGroup1), arg);
            sl.Items.Add(new SelctionListItem(106, arg.Dictionary.Text("userA_sId_120119_091433")), new BoolFunction(IsProbeTypeGroup1), arg);
            sl.Items.Add(new SelctionListItem(117, arg.Dictionary.Text("UserA_sId_141217_083241")), new BoolFunction(IsProbeTypeCable_dia_4mmVisible), arg);
            // Groups 2 to 5 each cover several codes. From group 6 on, each predicate covers a
            // single code, and group 14 sits between groups 10 and 11 in the list order.
            sl.Items.Add(new SelctionListItem(4, arg.Dictionary.Text("userA_sId_120119_085308")), new BoolFunction(IsProbeTypeGroup2), arg);
            sl.Items.Add(new SelctionListItem(114, arg.Dictionary.Text("userA_sId_120423_112720")), new BoolFunction(IsProbeTypeGroup2), arg);
            sl.Items.Add(new SelctionListItem(116, arg.Dictionary.Text("userA_sId_120423_112836")), new BoolFunction(IsProbeTypeGroup2), arg);
            sl.Items.Add(new SelctionListItem(112, arg.Dictionary.Text("userA_sId_120423_112621")), new BoolFunction(IsProbeTypeGroup3), arg);
            sl.Items.Add(new SelctionListItem(115, arg.Dictionary.Text("userA_sId_120423_112751")), new BoolFunction(IsProbeTypeGroup3), arg);
            sl.Items.Add(new SelctionListItem(5, arg.Dictionary.Text("userA_sId_120423_103347")), new BoolFunction(IsProbeTypeGroup4), arg);
            sl.Items.Add(new SelctionListItem(102, arg.Dictionary.Text("userA_sId_120119_091322")), new BoolFunction(IsProbeTypeGroup4), arg);
            sl.Items.Add(new SelctionListItem(103, arg.Dictionary.Text("userA_sId_120119_091404")), new BoolFunction(IsProbeTypeGroup4), arg);
            sl.Items.Add(new SelctionListItem(109, arg.Dictionary.Text("userA_sId_120423_112454")), new BoolFunction(IsProbeTypeGroup4), arg);
            sl.Items.Add(new SelctionListItem(108, arg.Dictionary.Text("userA_sId_120423_112227")), new BoolFunction(IsProbeTypeGroup4), arg);
            sl.Items.Add(new SelctionListItem(6, arg.Dictionary.Text("userA_sId_120423_103448")), new BoolFunction(IsProbeTypeGroup5), arg);
            sl.Items.Add(new SelctionListItem(104, arg.Dictionary.Text("userA_sId_120119_091350")), new BoolFunction(IsProbeTypeGroup5), arg);
            sl.Items.Add(new SelctionListItem(105, arg.Dictionary.Text("userA_sId_120119_091417")), new BoolFunction(IsProbeTypeGroup5), arg);
            sl.Items.Add(new SelctionListItem(110, arg.Dictionary.Text("userA_sId_120423_112523")), new BoolFunction(IsProbeTypeGroup5), arg);
            sl.Items.Add(new SelctionListItem(111, arg.Dictionary.Text("userA_sId_120423_112550")), new BoolFunction(IsProbeTypeGroup5), arg);
            sl.Items.Add(new SelctionListItem(1, arg.Dictionary.Text("userA_sId_120119_085208")), new BoolFunction(IsProbeTypeGroup6), arg);
            sl.Items.Add(new SelctionListItem(2, arg.Dictionary.Text("userA_sId_120119_085221")), new BoolFunction(IsProbeTypeGroup7), arg);
            sl.Items.Add(new SelctionListItem(3, arg.Dictionary.Text("userA_sId_120119_085242")), new BoolFunction(IsProbeTypeGroup8), arg);
            sl.Items.Add(new SelctionListItem(113, arg.Dictionary.Text("userA_sId_120423_112647")), new BoolFunction(IsProbeTypeGroup9), arg);
            sl.Items.Add(new SelctionListItem(200, arg.Dictionary.Text("userA_sId_120119_091500")), new BoolFunction(IsProbeTypeGroup10), arg);
            sl.Items.Add(new SelctionListItem(204, arg.Dictionary.Text("UserA_sId_141217_074132")), new BoolFunction(IsProbeTypeGroup14), arg);
            sl.Items.Add(new SelctionListItem(201, arg.Dictionary.Text("userA_sId_120119_091514")), new BoolFunction(IsProbeTypeGroup11), arg);
            sl.Items.Add(new SelctionListItem(202, arg.Dictionary.Text("userA_sId_120119_091527")), new BoolFunction(IsProbeTypeGroup12), arg);
            sl.Items.Add(new SelctionListItem(203, arg.Dictionary.Text("userA_sId_120119_091544")), new BoolFunction(IsProbeTypeGroup13), arg);

            
            #endregion
            return sl;
        }
        
        
        /// <summary>
        /// Returns true only when ProbeFlex_Type, read as an int and cast to ProbeTypesFlex, is one
        /// of the six listed members. Any other value gives false, including ints that name no
        /// member, because the cast does not check the value. The method is virtual, so a derived
        /// class can change the result for the five ProbeTypeListAll entries bound to it.
        /// </summary>
        [DtmFunctionAttribute("")]
        [UsedFunctions("")]
        [UsedVariables("ProbeFlex_Type")]
        public virtual bool IsProbeTypeGroup1(DtmMethodArgument arg)
        {            
            bool visible = false;
            switch ((P3PulsFlexFunctions.ProbeTypesFlex)arg.Variables.GetVariable("ProbeFlex_Type").ValueInt)
            {
                case ProbeTypesFlex.Rod_dia_8mm:
                case ProbeTypesFlex.Cable_dia_2mm_CW:
                case ProbeTypesFlex.Cable_dia_2mm_GW:
                case ProbeTypesFlex.Cable_dia_4mm_CW:
                case ProbeTypesFlex.Cable_dia_4mm_GW:
                case ProbeTypesFlex.Cable_dia_4mm:
                    visible = true;
                    break;

            }

            return visible;
        }
    }
}
