/*
 * Builds the selection lists and the measured-value window layout that the DTM runtime shows for
 * one device family. Each method takes a DtmMethodArgument and returns a list it creates fresh on
 * each call. List entries pair a fixed code string with a label, which comes from arg.Dictionary
 * by key or, in the unit lists, from a UnitList table. Several methods build a sub-device id from
 * arg.Context.DeviceTypeId and branch on its bus type. Others attach BoolFunction predicates of
 * this class to entries and pass the finished list through FilterVisibleItems with
 * arg.GenerateMaxEnumList.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{

	public partial class P3BarFunctions : P3Functions
	{
		/// <summary>
		/// Does no setup of its own, so construction is left entirely to the base class.
		/// </summary>
		public P3BarFunctions()
		{
		}
		
		/// <summary>
		/// Returns three fixed entries with the codes 0, 1 and 2, in that order. Each label is
		/// looked up by key in arg.Dictionary. No predicates are attached and no filtering runs, so
		/// the list always holds exactly these three entries.
		/// </summary>
		[DDExportableList]
		[DtmFunction("Liste der Möglichkeiten, wie die Geräteadresse eingestellt ist")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public SelectionList DeviceAddressWritabilityList(DtmMethodArgument arg)
		{
			SelectionList selectedisList = new SelectionList();
			selectedisList.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_640")));
			selectedisList.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_641")));
			selectedisList.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_642")));
			return selectedisList;
		}
		
		/// <summary>
		/// Overrides the base selector with five fixed entries and one optional entry. The codes
		/// are not in numeric order: "0" comes after "241", so the list order is simply the order
		/// of the Add calls. The sixth entry, code "249", is appended last and only when the vendor
		/// check below holds.
		/// </summary>
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		[DtmFunction("Auswahl Profibus Ident Number")]
		[UsedVariables("")]
		[UsedFunctions("")]
		[DDExportableList]
		public override SelectionList PbIdentNumberSelector(DtmMethodArgument arg)
		{
			SelectionList selectedisList = new SelectionList();
			selectedisList.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devB_sId_494")));
			selectedisList.Items.Add(new SelctionListItem("127", arg.Dictionary.Text("devB_sId_499")));
			selectedisList.Items.Add(new SelctionListItem("240", arg.Dictionary.Text("devB_sId_495")));
			selectedisList.Items.Add(new SelctionListItem("241", arg.Dictionary.Text("devB_sId_496")));
			selectedisList.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_639")));
			// C# string == is an ordinal, case-sensitive comparison. A short name that differs
			// only in case therefore leaves the "249" entry out, and a null ShortName compares
			// unequal without throwing.
			if (arg.Context.DtmVendor.ShortName == "ZALVAREN")  selectedisList.Items.Add(new SelctionListItem("249", arg.Dictionary.Text("devA_sId_140128_114822")));
			return selectedisList;
		}

		/// <summary>
		/// Builds the output-scale unit choices from a fixed array of unit codes. CheckSiLimited
		/// narrows the array, and each remaining code is then labelled through a UnitList over the
		/// PB_FF table. The UsedFunctions attribute names CheckSiLimited, the one helper this body
		/// calls.
		/// </summary>
		[UsedVariables("")]
		[DtmFunction("Liste der Einheiten für Out Scale Unit")]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		[UsedFunctions("CheckSiLimited")]
		[DDExportableUnitList]
		public override SelectionList PaOutscaleUnitList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId subDevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			UnitList unitList = new UnitList(UnitList.Table.PB_FF);
		    SelectionList result = new SelectionList();
			result.Size = "2";

			// List containing the profibus codes of the units
		    int[] units = {1000,	1001,	1002,	1010,	1012,	1013,	1018,	1019,	1020,	1034,	
						   1035,	1036,	1037,	1038,	1041,	1042,	1043,	1044,	1048,	
						   1049,	1050,	1051,	1052,	1088,	1089,	1092,	1093,	1094,	1097,	
						   1099,	1100,	1103,	1105,	1130,	1132,	1133,	1136,	1137,	1138,	
						   1141,	1144,	1145,	1146,	1149,	1152,	1155,	1157,	1318,	1319,	
						   1320,	1321,	1322,	1323,	1324,	1325,	1326,	1327,	1328,	1329,	
						   1330,	1331,	1332,	1333,	1342,	1347,	1348,	1349,	1350,	1351,	
						   1352,	1353,	1354,	1356,	1357,	1358,	1359,	1362,	1363,	1364,	
						   1365,	1366,	1367,	1368,	1369,	1370,	1371,    1372,    1373,    1374};

            // CheckSiLimited receives the full array and arg, and its return value replaces units.
            // The loop below reads units.Length, so the helper must return an array. An empty
            // array gives an empty selection list.
            units = CheckSiLimited(units, arg);

            // The entries keep the order of the array the helper returns. For example, code 1013
            // becomes an entry with value "1013" and the label unitList.Unit(1013).
            for (int i = 0; i < units.Length; i++)
			{
                result.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));
			}
			return result;
		
		}
	
		/// <summary>
		/// The list returned here is exactly the one PhysicalUnitList(arg) builds. This override
		/// adds no entries of its own, so any change to that helper shows up here unchanged.
		/// </summary>
		[DtmFunction("Liste der Einheiten für Secondary Value 1")]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		[UsedVariables("")]
		[UsedFunctions("PhysicalUnitList")]
		[DDExportableUnitList]
		public override SelectionList PA_TB1_SecondaryValue1UnitList(DtmMethodArgument arg)
		{
			UnitList unitList = new UnitList(UnitList.Table.PB_FF);
		    SelectionList result = new SelectionList();
		    result.Size = "2";
		    result = PhysicalUnitList(arg);
		    return result;
		}

		/// <summary>
		/// Starts from the list PhysicalUnitList(arg) builds and appends code 1342 at the end. The
		/// caller therefore sees the physical units first and this one extra unit last.
		/// </summary>
		[DDExportableUnitList]
		[DtmFunction("Liste der Einheiten für Secondary Value 2")]
		[UsedVariables("")]
		[UsedFunctions("PhysicalUnitList")]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		public override SelectionList PA_TB1_SecondaryValue2UnitList(DtmMethodArgument arg)
		{
			UnitList unitList = new UnitList(UnitList.Table.PB_FF);
            SelectionList result = new SelectionList();
			result.Size = "2";
			result = PhysicalUnitList(arg);
			// This call uses the integer overload of the SelctionListItem constructor, while most
			// entries in this class pass the code as a string.
			result.Items.Add(new SelctionListItem(1342, unitList.Unit(1342)));	// level %
			return result;
		}
		
		/// <summary>
		/// Produces the same entries as PA_TB1_SecondaryValue2UnitList: the PhysicalUnitList(arg)
		/// entries with code 1342 appended last. Unlike the neighbouring unit lists, it is a new
		/// method here rather than an override.
		/// </summary>
		[DtmFunction("Liste der Einheiten für Secondary Value 2 (abgeglichener Wert)")]
		[UsedVariables("")]
		[UsedFunctions("PhysicalUnitList")]
		[DDExportableUnitList]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		public SelectionList PA_TB1_AdjustedValueUnitList(DtmMethodArgument arg)
		{
			UnitList unitList = new UnitList(UnitList.Table.PB_FF);
		    SelectionList result = new SelectionList();
		    result.Size = "2";
		    result = PhysicalUnitList(arg);
			result.Items.Add(new SelctionListItem(1342, unitList.Unit(1342)));	// level %
		    return result;
		}
	
		/// <summary>
		/// Returns six fixed unit codes in array order, each labelled from the PB_FF UnitList
		/// table. Unlike PaOutscaleUnitList, this list is not passed through CheckSiLimited, so it
		/// does not vary with arg.
		/// </summary>
		[DDExportableUnitList]
		[DtmFunction("Liste der Einheiten für Primary Value die im DTM angezeigt werden")]
		[UsedVariables("")]
		[UsedFunctions("")]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		public override SelectionList PA_TB1_PrimaryValueUnitList(DtmMethodArgument arg)
		{
			UnitList unitList = new UnitList(UnitList.Table.PB_FF);
		    SelectionList result = new SelectionList();
		    result.Size = "2";
			int[] unitID = {1013, 1012, 1010, // mbar, bar, Pa
						   1019, 1018, 1342 }; // l/s, l/min, Vol%
			for (int i = 0; i < unitID.Length; i++)
				result.Items.Add(new SelctionListItem (unitID[i].ToString(), unitList.Unit(unitID[i])));
		    return result;
		}

		/// <summary>
		/// Builds the scaling-source choices as entries that each carry a visibility predicate over
		/// arg. It then returns whatever FilterVisibleItems produces from the full list. The
		/// UsedFunctions attribute names the same eleven predicates that the body wraps in
		/// BoolFunction delegates.
		/// </summary>
		[DDExportableList]
		[DtmFunction("Liste für Quelle für Skalierung")]
		[UsedVariables("")]
		[UsedFunctions("ListItemPhysicalValueProcessPressureVisible," +
					   "ListItemPhysicalValueHeightVisible," +
					   "ListItemPhysicalValuePressureVisible," +
					   "ListItemPhysicalValueDiffPressureVisible," +
					   "ListItemPhysicalValueInterfaceVisible," +
					   "ListItemPhysicalValueDensityVisible," +
					   "ListItemPhysicalValueDensityCompHeightVisible," +
					   "ChannelDiffPressureVisible," +
					   "IsFlowApplication," +
					   "IsDensityVisible," +
					   "StaticPressureVisible")]
		[DDExportableFieldbusType(DDExportableFieldbusType.Types.Profibus)]
		public override SelectionList ChannelList(DtmMethodArgument arg)
		{
		    ZalvarenSubDeviceId subdevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
		    ZalvarenSubDeviceId.MeasuringTypes measType = subdevice.MeasType;
		    SelectionList result = new SelectionList();
		    result.Size = "2";
		    // enable holds the negation of arg.AssistantMode, so it is true when the DTM
		    // is not in assistant mode. Its only use is the third argument of the "316" item, so
		    // that item alone depends on the mode.
		    bool enable = !arg.AssistantMode;

		    // Codes 285, 323 and 274 each appear seven times. Each code has one entry per
		    // physical-value predicate, always in the order process pressure, height, pressure,
		    // differential pressure, interface, density, density-compensated height. One code can
		    // therefore carry several labels, and the predicate attached to each copy decides its
		    // visibility. Some copies also share a text key; for example, the first and third 285
		    // entries differ only in their predicate.
		    result.Items.Add(new SelctionListItem("285", arg.Dictionary.Text("devA_sId_131030_134730")	// Prozessdruck
		        ), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg);
		    result.Items.Add(new SelctionListItem("285", arg.Dictionary.Text("devA_sId_131030_140649")	// Füllstand
		        ), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg);
		    result.Items.Add(new SelctionListItem("285", arg.Dictionary.Text("devA_sId_131030_134730")	// Überdruck
		        ), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg);
		    result.Items.Add(new SelctionListItem("285", arg.Dictionary.Text("devA_sId_131030_141205")	// Differenzdruck
		        ), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg);
		    result.Items.Add(new SelctionListItem("285", arg.Dictionary.Text("devA_sId_131030_141706")	// Grenzflaeche
		        ), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg);
		    result.Items.Add(new SelctionListItem("285", arg.Dictionary.Text("devA_sId_131030_142123")	// Dichte
		        ), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg);
		    result.Items.Add(new SelctionListItem("285", arg.Dictionary.Text("devA_sId_131030_140649")	// kompens. Füllstand
		        ), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg);

		    // This second group of seven entries repeats the predicate order of the 285 group,
		    // with its own set of text keys.
		    result.Items.Add(new SelctionListItem("323", arg.Dictionary.Text("devA_sId_131030_140254")	// Prozessdruck
		        ), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg);
		    result.Items.Add(new SelctionListItem("323", arg.Dictionary.Text("devA_sId_131030_140916")	// Füllstand
		        ), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg);
		    result.Items.Add(new SelctionListItem("323", arg.Dictionary.Text("devA_sId_131030_140254")	// Überdruck
		        ), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg);
		    result.Items.Add(new SelctionListItem("323", arg.Dictionary.Text("devA_sId_131030_141341")	// Differenzdruck
		        ), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg);
		    result.Items.Add(new SelctionListItem("323", arg.Dictionary.Text("devA_sId_140123_081823")	// Grenzflaeche
		        ), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg);
		    result.Items.Add(new SelctionListItem("323", arg.Dictionary.Text("devA_sId_140123_081702")	// Dichte
		        ), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg);
		    result.Items.Add(new SelctionListItem("323", arg.Dictionary.Text("devA_sId_131030_140916")	// kompens. Füllstand
		        ), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg);

		    // This third group of seven follows the same predicate order again. The 274 entries
		    // for pressure and process pressure share one text key, as do the height and
		    // compensated-height entries.
		    result.Items.Add(new SelctionListItem("274", arg.Dictionary.Text("devA_sId_131030_140349")	// Prozessdruck
		        ), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg);
		    result.Items.Add(new SelctionListItem("274", arg.Dictionary.Text("devA_sId_131030_141023")	// Füllstand
		        ), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg);
		    result.Items.Add(new SelctionListItem("274", arg.Dictionary.Text("devA_sId_131030_140349")	// Überdruck
		        ), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg);
		    result.Items.Add(new SelctionListItem("274", arg.Dictionary.Text("devA_sId_131030_141517")	// Differenzdruck
		        ), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg);
		    result.Items.Add(new SelctionListItem("274", arg.Dictionary.Text("devA_sId_131030_142039")	// Grenzflaeche
		        ), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg);
		    result.Items.Add(new SelctionListItem("274", arg.Dictionary.Text("devA_sId_140123_081626")	// Dichte
		        ), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg);
		    result.Items.Add(new SelctionListItem("274", arg.Dictionary.Text("devA_sId_131030_141023")	// kompens. Füllstand
		        ), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg);

		    // The single-channel entries that follow each have their own predicate, separate from
		    // the seven physical-value predicates above.
		    result.Items.Add(new SelctionListItem("271", arg.Dictionary.Text("10139")	// Differenzdruck
		        ), new BoolFunction(this.ChannelDiffPressureVisible), arg);

		    result.Items.Add(new SelctionListItem("317", arg.Dictionary.Text("57")	// Durchfluss
		        ), new BoolFunction(this.IsFlowApplication), arg);

		    result.Items.Add(new SelctionListItem("325", arg.Dictionary.Text("2914")	// Dichte
		        ), new BoolFunction(this.IsDensityVisible), arg);

		    result.Items.Add(new SelctionListItem("315", arg.Dictionary.Text("devA_sId_130522_135259")	// Statischer Druck
		        ), new BoolFunction(this.StaticPressureVisible), arg);

		    // Both counter entries reuse IsFlowApplication, the same predicate as code 317. All
		    // three entries therefore share one visibility condition.
		    result.Items.Add(new SelctionListItem("319", arg.Dictionary.Text("devA_sId_130522_080040")	// Summenzähler 1
		        ), new BoolFunction(this.IsFlowApplication), arg);
		    result.Items.Add(new SelctionListItem("321", arg.Dictionary.Text("devA_sId_130522_080122")	// Summenzähler 2
		        ), new BoolFunction(this.IsFlowApplication), arg);

		    // This entry is added without a predicate, unlike every entry before it in this
		    // method.
		    result.Items.Add(new SelctionListItem("283", arg.Dictionary.Text("devA_sId_130522_134418")	// Elektronik-Temperatur
		        ));

            result.Items.Add(new SelctionListItem("316", arg.Dictionary.Text("devB_sId_205"), enable));       // Null (bei Testmodus immer ignorieren)

			// arg.GenerateMaxEnumList is only passed through to FilterVisibleItems; this method
			// does not read it itself.
			return result.FilterVisibleItems(arg.GenerateMaxEnumList);
		}
		
		/// <summary>
		/// Returns three fixed entries with codes 10001 to 10003. No predicate is attached to any
		/// of them, so the list is returned exactly as built.
		/// </summary>
		[DtmFunction("Display: Darstellung")]
		[DDExportableList]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override SelectionList DisplayDarstellung(DtmMethodArgument arg)
		{
			SelectionList result = new SelectionList();
		    result.Size = "2";
			result.Items.Add(new SelctionListItem("10001", arg.Dictionary.Text("38" /*Numerisch*/)));
			result.Items.Add(new SelctionListItem("10002", arg.Dictionary.Text("devA_sId_131128_132405" /*Balk*/)));
			result.Items.Add(new SelctionListItem("10003", arg.Dictionary.Text("devA_sId_131128_132538" /*Benutzervariable*/)));
			return result;
		}

		/// <summary>
		/// Returns eleven fixed language entries, or thirteen when IsBarRevision3(arg) holds. The
		/// codes are stored as strings, and each label is looked up by key in arg.Dictionary.
		/// </summary>
		[DDExportableList]
		[DtmFunction("Liste für die Sprachauswahl")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override SelectionList DisplaySprache(DtmMethodArgument arg)
		{
			SelectionList result = new SelectionList();
			result.Items.Add(new SelctionListItem("49" /*DE*/, arg.Dictionary.Text("2617" /*Deutsch*/)));
			result.Items.Add(new SelctionListItem("44" /*EN*/, arg.Dictionary.Text("2618" /*Englisch*/)));
			result.Items.Add(new SelctionListItem("33" /*FR*/, arg.Dictionary.Text("2619" /*Französisch*/)));
			result.Items.Add(new SelctionListItem("34", arg.Dictionary.Text("2620" /*Spanisch*/)));
			result.Items.Add(new SelctionListItem("35", arg.Dictionary.Text("devA_sId_120206_080650" /*Portugiessich*/)));
			result.Items.Add(new SelctionListItem("39" /*IT*/, arg.Dictionary.Text("2621" /*Italienisch*/)));
			result.Items.Add(new SelctionListItem("31" /*NL*/, arg.Dictionary.Text("2622" /*Niederländisch*/)));
			result.Items.Add(new SelctionListItem("7" /*RU*/, arg.Dictionary.Text("2615" /*Russisch*/)));
			// The two extra entries are inserted between code 7 and code 48. The revision check
			// therefore decides both whether they appear and where they sit in the list.
			if (IsBarRevision3(arg))
			{
				result.Items.Add(new SelctionListItem("86", arg.Dictionary.Text("2633" /*Polnisch*/)));
				result.Items.Add(new SelctionListItem("81", arg.Dictionary.Text("2634" /*Chinesisch*/)));
			}

			result.Items.Add(new SelctionListItem("48", arg.Dictionary.Text("devA_sId_130417_115348" /*Norwegisch*/)));
			result.Items.Add(new SelctionListItem("42", arg.Dictionary.Text("devA_sId_130417_115356" /*Schwedisch*/)));
			result.Items.Add(new SelctionListItem("90", arg.Dictionary.Text("devA_sId_130417_115252" /*Tschechisch*/)));
			return result;
		}

		/// <summary>
		/// Chooses the display-value entries according to the bus type of the sub-device id, then
		/// filters them exactly as ChannelList does. The UsedFunctions attribute names the twelve
		/// predicates that this body wraps. The variable named in UsedVariables is not read in this
		/// body; MeasValueWindowList reads it.
		/// </summary>
		[UsedVariables("ApplicationConfigPressure_ActiveApplication")]
		[DtmFunction("Liste für den Anzeigewert auf Seite Display")]
		[UsedFunctions("IsFlowApplication," +
					   "ListItemPhysicalValueProcessPressureVisible," +
					   "ListItemPhysicalValuePressureVisible," +
					   "ListItemPhysicalValueDiffPressureVisible," +
					   "ListItemPhysicalValueDensityVisible," +
					   "ListItemPhysicalValueInterfaceVisible," +
					   "ListItemPhysicalValueHeightVisible," +
					   "ListItemPhysicalValueDensityCompHeightVisible," +
					   "ChannelDiffPressureVisible," +
					   "IsDensityVisible," +
					   "StaticPressureVisible," +
					   "CurrentOutput2Visible")]
		[DDExportableList]
		public override SelectionList DisplayMessgroessen(DtmMethodArgument arg)
		{
			SelectionList result = new SelectionList();
			ZalvarenSubDeviceId subDevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			// The switch has no default branch. For any bus type other than the five listed,
			// result stays empty and FilterVisibleItems receives an empty list.
			switch (subDevice.BusType)
			{
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					// In the HART branch, code 0 is shared by seven entries, one per
					// physical-value predicate. This predicate order differs from the pb/ff
					// branch: process pressure, pressure, differential pressure, density,
					// interface, height, compensated height.
					result.Items.Add(new SelctionListItem("22" /*Durchfluss*/, arg.Dictionary.Text("57" /*Durchfluss*/)), new BoolFunction(this.IsFlowApplication), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2913" /*Prozessdruck*/)), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("10144" /*Überdruck*/)), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("10139" /*Differenzdruck*/)), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2914" /*Dichte*/)), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("131" /*Grenzfläche*/)), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2003" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2003" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg);

					result.Items.Add(new SelctionListItem("27" /*Differenzdruckkanal*/, arg.Dictionary.Text("10139" /*Differenzdruck*/)), new BoolFunction(this.ChannelDiffPressureVisible), arg);
					result.Items.Add(new SelctionListItem("25" /*Dichte*/, arg.Dictionary.Text("2914" /*Dichte*/)), new BoolFunction(this.IsDensityVisible), arg);
					result.Items.Add(new SelctionListItem("21" /*Statischer Druck*/, arg.Dictionary.Text("devA_sId_130522_135259" /*Statischer Druck*/)), new BoolFunction(this.StaticPressureVisible), arg);

					// These four entries carry no predicate. Among the entries further down, only
					// code 20 depends on CurrentOutput2Visible.
					result.Items.Add(new SelctionListItem("1" /*CurrentOutput*/, arg.Dictionary.Text("9" /*Stromwert*/)));
					result.Items.Add(new SelctionListItem("3" /*ElektronikTemperatur*/, arg.Dictionary.Text("10" /*Elektronik-Temperatur*/)));
					result.Items.Add(new SelctionListItem("4" /*Sensortemperatur*/, arg.Dictionary.Text("3502" /*Sensortemperatur*/)));
					result.Items.Add(new SelctionListItem("2" /*Percentage*/, arg.Dictionary.Text("11" /*Prozentwert*/)));
					result.Items.Add(new SelctionListItem("23" /*Summenzaehler1*/, arg.Dictionary.Text("devA_sId_130522_080040" /*Summenzähler 1*/)), new BoolFunction(this.IsFlowApplication), arg);
					result.Items.Add(new SelctionListItem("24" /*Summenzaehler2*/, arg.Dictionary.Text("devA_sId_130522_080122" /*Summenzähler 2*/)), new BoolFunction(this.IsFlowApplication), arg);
					result.Items.Add(new SelctionListItem("26" /*Elektronik-Temperatur*/, arg.Dictionary.Text("devA_sId_130522_134418" /*Elektronik-Temperatur*/)));
					// Code 5 is an entry without a predicate in both branches, with the same text
					// key in each.
					result.Items.Add(new SelctionListItem("5" /*NULL (ist für die Fehlermeldung)*/, arg.Dictionary.Text("devB_sId_205" /*Null <Fehlermeldung>*/)));
					result.Items.Add(new SelctionListItem("20", arg.Dictionary.Text("devA_sId_111021_162327" /*Strom 2*/)), new BoolFunction(this.CurrentOutput2Visible), arg);
					break;

				case ZalvarenSubDeviceId.BusTypes.pb:
				case ZalvarenSubDeviceId.BusTypes.ff:
					// The pb and ff bus types share this branch. Codes 0, 1 and 2 each get seven
					// entries, with the same text keys and the same predicate order as the 285,
					// 323 and 274 groups in ChannelList.
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_131030_134730" /*Prozessdruck*/)), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_131030_140649" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_131030_134730" /*Überdruck*/)), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_131030_141205" /*Differenzdruck*/)), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_131030_141706" /*Grenzfläche*/)), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_131030_142123" /*Dichte*/)), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg);
					result.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("devA_sId_131030_140649" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg); // Density compensated height

					// Codes 1 and 2 label different entries in the two branches: here they are
					// physical values, while in the HART branch they are the current and
					// percentage entries.
					result.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_131030_140254" /*Prozessdruck*/)), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg);
					result.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_131030_140916" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg);
					result.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_131030_140254" /*Überdruck*/)), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg);
					result.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_131030_141341" /*Differenzdruck*/)), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg);
					result.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_140123_081823" /*Grenzfläche*/)), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg);
					result.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_140123_081702" /*Dichte*/)), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg);
					result.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("devA_sId_131030_140916" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg); // Density compensated height

					result.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_131030_140349" /*Prozessdruck*/)), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg);
					result.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_131030_141023" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg);
					result.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_131030_140349" /*Überdruck*/)), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg);
					result.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_131030_141517" /*Differenzdruck*/)), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg);
					result.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_131030_142039" /*Grenzfläche*/)), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg);
					result.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_140123_081626" /*Dichte*/)), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg);
					result.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("devA_sId_131030_141023" /*Füllstand*/)), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg); // Density compensated height

					// This branch has no entry for code 20 and never uses CurrentOutput2Visible,
					// so a second current output never appears for pb or ff.
					result.Items.Add(new SelctionListItem("22" /*Durchfluss*/, arg.Dictionary.Text("57" /*Durchfluss*/)), new BoolFunction(this.IsFlowApplication), arg);
					result.Items.Add(new SelctionListItem("27" /*Differenzdruckkanal*/, arg.Dictionary.Text("10139" /*Differenzdruck*/)), new BoolFunction(this.ChannelDiffPressureVisible), arg);
					result.Items.Add(new SelctionListItem("25" /*Dichte*/, arg.Dictionary.Text("2914" /*Dichte*/)), new BoolFunction(this.IsDensityVisible), arg);
					result.Items.Add(new SelctionListItem("21" /*Statischer Druck*/, arg.Dictionary.Text("devA_sId_130522_135259" /*Statischer Druck*/)), new BoolFunction(this.StaticPressureVisible), arg); 

					result.Items.Add(new SelctionListItem("23" /*Summenzaehler1*/, arg.Dictionary.Text("devA_sId_130522_080040" /*Summenzähler 1*/)), new BoolFunction(this.IsFlowApplication), arg);
					result.Items.Add(new SelctionListItem("24" /*Summenzaehler2*/, arg.Dictionary.Text("devA_sId_130522_080122" /*Summenzähler 2*/)), new BoolFunction(this.IsFlowApplication), arg);
					result.Items.Add(new SelctionListItem("26" /*Elektronik-Temperatur*/, arg.Dictionary.Text("devA_sId_130522_134418" /*Elektronik-Temperatur*/)));
					result.Items.Add(new SelctionListItem("5" /*NULL (ist für die Fehlermeldung)*/, arg.Dictionary.Text("devB_sId_205" /*Null <Fehlermeldung>*/)));
					// Codes 7 to 9 are fixed entries without predicates and exist only in this
					// branch. In the HART branch, code 7 is not used at all.
					result.Items.Add(new SelctionListItem("7" /*FF_FB1_Output*/, arg.Dictionary.Text("devA_sId_429" /*PA-Ausgangswert 1*/)));
					result.Items.Add(new SelctionListItem("8" /*FF_FB2_Output*/, arg.Dictionary.Text("devA_sId_430" /*PA-Ausgangswert 2*/)));
					result.Items.Add(new SelctionListItem("9" /*FF_FB3_Output*/, arg.Dictionary.Text("devA_sId_431" /*PA-Ausgangswert 3*/)));
					break;
			}
			// The list is filtered by the same FilterVisibleItems call as in ChannelList, with
			// arg.GenerateMaxEnumList passed through.
			return result.FilterVisibleItems(arg.GenerateMaxEnumList);
		}

		/// <summary>
		/// Lays out the measured-value window as the blocks MeasValues, OutputValues and
		/// AdditionalValues, in that order, with their contents chosen by bus type. HART, pb and ff
		/// each have their own branch. Any other bus type returns a list whose Blocks collection is
		/// empty. Unlike the selection lists, this method calls the predicates directly while
		/// building the blocks, so no filter step follows.
		/// </summary>
		[UsedVariables("ApplicationConfigPressure_ActiveApplication")]
		[DtmFunction("Messwerte die im DTM-Messwertfenster angezeigt werden")]
		[UsedFunctions("IsFlowApplication," +
					   "StaticPressureVisible," +
					   "ChannelDiffPressureVisible," +
					   "IsDensityVisible," +
					   "CurrentOutput2Visible")]
		public override MvItemInfoList MeasValueWindowList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId subDevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busType = subDevice.BusType;

			int activeApplication = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

			MvItemInfoList measValues = new MvItemInfoList();
		    MvItemInfo mvInfoTmp = new MvItemInfo();
		    MvItemInfoList mvListTmp = new MvItemInfoList();

			// Every branch of the switch calls mvListTmp.Blocks.Add, so this collection has to
			// exist before the switch runs.
			mvListTmp.Blocks = new MvItemInfoListCollection(); // create collection of blocks from main list

			switch (busType)
			{
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					// Each block is added to Blocks right after it is created and is then filled
					// through mvInfoTmp. Once mvInfoTmp is reassigned to the next block, later
					// Items.Add calls go to that new block. Moving an Add call across a
					// reassignment would put the item in a different block.
					mvInfoTmp = new MvItemInfo("MeasValues", arg.Dictionary.Text("2001" /*Messwerte*/));
					mvListTmp.Blocks.Add(mvInfoTmp);

					// In the HART branch, the flow entry comes before the pressure/height entry
					// that is always present. The pb and ff branches instead list their three
					// fixed transducer values first and the flow entry after them.
					if (this.IsFlowApplication(arg)) mvInfoTmp.Items.Add(new MvItemInfo("FlowValue_Value", arg)); // Durchfluss
					mvInfoTmp.Items.Add(new MvItemInfo("PhysicalPressureAndHeightValues_Value1", arg)); // physikalischer Druck und Füllstand
					if (this.ChannelDiffPressureVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("PressureValue_Value", arg)); // Differenzdruck
					if (this.IsDensityVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("DensityValue_Value", arg));	// Dichte
					if (this.StaticPressureVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("SensorStaticPressureValue_Value", arg));	// Statischer Druck
					mvInfoTmp.Items.Add(new MvItemInfo("ProportionalValueAndLinValues_Value1", arg));	// Füllstand linearisiert (%)

					mvInfoTmp.Items.Add(new MvItemInfo("ScaledValue_Value", arg));	// skalierter Wert
					mvInfoTmp.Items.Add(new MvItemInfo("ProportionalValueAndLinValues_Value2", arg));	//Ausgabewert Behalterinhalt (0 ... 100 % / 0 ... 100 %)

					mvInfoTmp = new MvItemInfo("OutputValues", arg.Dictionary.Text("4345" /*Ausgänge*/));
					mvListTmp.Blocks.Add(mvInfoTmp);

					mvInfoTmp.Items.Add(new MvItemInfo("MainCurrentValue_Value", arg)); 	//Hauptstrom
					// Only the HART branch adds current entries. The main current is always added,
					// and the second current only when CurrentOutput2Visible(arg) is true.
					if (this.CurrentOutput2Visible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("SecondCurrent_Value_Value", arg)); //Zweiter Strom

					// The two totalizer values and their two reset buttons are added as one group
					// of four, only when IsFlowApplication(arg) is true. Each button uses the
					// four-argument constructor, with an empty second argument and the button
					// control type.
					if (this.IsFlowApplication(arg))
					{
						mvInfoTmp.Items.Add(new MvItemInfo("Totalizer1Value_Value", arg));	//Zählerstand 1
						mvInfoTmp.Items.Add(new MvItemInfo("ResetTotalizer1", "", arg.Dictionary.Text("devB_sId_357" /*Summenzähler 1 zurücksetzen ?*/), MvItemInfo.ContolTypeSelection.button));	// button für Reset Totalizer1
						mvInfoTmp.Items.Add(new MvItemInfo("Totalizer2Value_Value", arg));		//Zählerstand 2
						mvInfoTmp.Items.Add(new MvItemInfo("ResetTotalizer2", "", arg.Dictionary.Text("devB_sId_357" /*Summenzähler 2 zurücksetzen ?*/), MvItemInfo.ContolTypeSelection.button));	// button für Reset Totalizer2
					}

					// The AdditionalValues block holds the same two temperature entries, in the
					// same order, in all three branches.
					mvInfoTmp = new MvItemInfo("AdditionalValues", arg.Dictionary.Text("devA_sId_120315_161020" /*Sonstige Messwerte*/));
					mvListTmp.Blocks.Add(mvInfoTmp);
					mvInfoTmp.Items.Add(new MvItemInfo("SensorTemperatureValue_Value", arg));	// Sensortemperatur
					mvInfoTmp.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg)); //Elektronik-Temperatur
					break;
				// Uses the same three-block layout as HART. Here, however, the first block opens
				// with three PA_TB1 values, and the output block has no current entries and ends
				// with the three PA_FB outputs.
				case ZalvarenSubDeviceId.BusTypes.pb:
					mvInfoTmp = new MvItemInfo("MeasValues", arg.Dictionary.Text("2001" /*Messwerte*/));
					mvListTmp.Blocks.Add(mvInfoTmp);

					mvInfoTmp.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Value", arg));	//Sekundärwert 1
					mvInfoTmp.Items.Add(new MvItemInfo("PA_TB1_AdjustedValue_Value", arg));		//Abgeglichene Größe
					mvInfoTmp.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Value", arg));		//Primärwert

					if (this.IsFlowApplication(arg)) mvInfoTmp.Items.Add(new MvItemInfo("FlowValue_Value", arg));		// Durchfluss
					if (this.ChannelDiffPressureVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("PressureValue_Value", arg));		// Differenzdruckkanal
					if (this.IsDensityVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("DensityValue_Value", arg));		// Dichte
					if (this.StaticPressureVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("SensorStaticPressureValue_Value", arg));		// Statischer Druck

					mvInfoTmp = new MvItemInfo("OutputValues", arg.Dictionary.Text("4345" /*Ausgänge*/));
					mvListTmp.Blocks.Add(mvInfoTmp);

					// As in the HART branch, the totalizer group is added only for flow
					// applications. Here it comes before the function-block outputs in the same
					// block.
					if (this.IsFlowApplication(arg))
					{
						mvInfoTmp.Items.Add(new MvItemInfo("Totalizer1Value_Value", arg));	//Zählerstand 1
						mvInfoTmp.Items.Add(new MvItemInfo("ResetTotalizer1", "", arg.Dictionary.Text("devB_sId_357" /*Summenzähler 1 zurücksetzen ?*/), MvItemInfo.ContolTypeSelection.button));	// button für Reset Totalizer1
						mvInfoTmp.Items.Add(new MvItemInfo("Totalizer2Value_Value", arg));		//Zählerstand 2
						mvInfoTmp.Items.Add(new MvItemInfo("ResetTotalizer2", "", arg.Dictionary.Text("devB_sId_357" /*Summenzähler 2 zurücksetzen ?*/), MvItemInfo.ContolTypeSelection.button));	// button für Reset Totalizer2
					}

					mvInfoTmp.Items.Add(new MvItemInfo("PA_FB1_Out_Value", arg));		//PA-Ausgangswert 1
					mvInfoTmp.Items.Add(new MvItemInfo("PA_FB2_Out_Value", arg));		//PA-Ausgangswert 2
					mvInfoTmp.Items.Add(new MvItemInfo("PA_FB3_Out_Value", arg));		//PA-Ausgangswert 3

					mvInfoTmp = new MvItemInfo("AdditionalValues", arg.Dictionary.Text("devA_sId_120315_161020" /*Sonstige Messwerte*/));
					mvListTmp.Blocks.Add(mvInfoTmp);
					mvInfoTmp.Items.Add(new MvItemInfo("SensorTemperatureValue_Value", arg));	// Sensortemperatur
					mvInfoTmp.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg));	// Elektronik-Temperatur
					break;
				// Mirrors the pb branch entry for entry. The only difference is FF_ in place of
				// PA_ in the names of the transducer and function-block values.
				case ZalvarenSubDeviceId.BusTypes.ff:
					mvInfoTmp = new MvItemInfo("MeasValues", arg.Dictionary.Text("2001" /*Messwerte*/));
					mvListTmp.Blocks.Add(mvInfoTmp);

					mvInfoTmp.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Value", arg));	//Sekundärwert 1
					mvInfoTmp.Items.Add(new MvItemInfo("FF_TB1_AdjustedValue_Value", arg));		//Abgeglichene Größe
					mvInfoTmp.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Value", arg));		//Primärwert

					if (this.IsFlowApplication(arg)) mvInfoTmp.Items.Add(new MvItemInfo("FlowValue_Value", arg)); // Durchfluss
					if (this.ChannelDiffPressureVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("PressureValue_Value", arg));	// Differenzdruckkanal
					if (this.IsDensityVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("DensityValue_Value", arg));	// Dichte
					if (this.StaticPressureVisible(arg)) mvInfoTmp.Items.Add(new MvItemInfo("SensorStaticPressureValue_Value", arg)); // Statischer Druck

					mvInfoTmp = new MvItemInfo("OutputValues", arg.Dictionary.Text("4345" /*Ausgänge*/));
					mvListTmp.Blocks.Add(mvInfoTmp);
					if (this.IsFlowApplication(arg))
					{
						mvInfoTmp.Items.Add(new MvItemInfo("Totalizer1Value_Value", arg));	//Zählerstand 1
						mvInfoTmp.Items.Add(new MvItemInfo("ResetTotalizer1", "", arg.Dictionary.Text("devB_sId_357" /*Summenzähler 1 zurücksetzen ?*/), MvItemInfo.ContolTypeSelection.button));	// button für Reset Totalizer1
						mvInfoTmp.Items.Add(new MvItemInfo("Totalizer2Value_Value", arg));		//Zählerstand 2
						mvInfoTmp.Items.Add(new MvItemInfo("ResetTotalizer2", "", arg.Dictionary.Text("devB_sId_357" /*Summenzähler 2 zurücksetzen ?*/), MvItemInfo.ContolTypeSelection.button));	// button für Reset Totalizer2
                    }

					mvInfoTmp.Items.Add(new MvItemInfo("FF_FB1_Out_Value", arg));		//PA-Ausgangswert 1
					mvInfoTmp.Items.Add(new MvItemInfo("FF_FB2_Out_Value", arg));		//PA-Ausgangswert 2
					mvInfoTmp.Items.Add(new MvItemInfo("FF_FB3_Out_Value", arg));		//PA-Ausgangswert 3

					mvInfoTmp = new MvItemInfo("AdditionalValues", arg.Dictionary.Text("devA_sId_120315_161020" /*Sonstige Messwerte*/));
					mvListTmp.Blocks.Add(mvInfoTmp);
					mvInfoTmp.Items.Add(new MvItemInfo("SensorTemperatureValue_Value", arg));	// Sensortemperatur
					mvInfoTmp.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg));	// Elektronik-Temperatur
					break;
			}
			// Only mvListTmp is returned, carrying whatever blocks the switch added. For a bus
			// type outside the three branches, that is an empty Blocks collection.
			return mvListTmp;
		}
	}
}
