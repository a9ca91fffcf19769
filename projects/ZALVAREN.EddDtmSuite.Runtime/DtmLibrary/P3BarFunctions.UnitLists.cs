/*
 * Builds the option lists and measured-value lists that a DTM shows for this device family. Each
 * method takes a DtmMethodArgument, which carries the device context, the current variable values,
 * a text dictionary and generation flags. Lists are built as SelectionList or MvItemInfoList. Many
 * items are paired with a BoolFunction predicate and then passed through FilterVisibleItems, so
 * which entries survive depends on application and sensor checks defined elsewhere in the class.
 * Unit lists start from HART unit codes, which are converted for the context with
 * UnitList.GetUnitCodeFromHart(List) and narrowed by the SIL checks. MeasValueTrendList reuses
 * MeasValueList, and ScalingUnitSel dispatches to AllScalingUnitsSel or ScalingUnitsList.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	using System.Collections.Generic;


	public partial class P3BarFunctions : P3Functions
	{
		/// <summary>
		/// Builds the trend-page list by taking the complete list from MeasValueList for the same
		/// argument and appending three status entries to it. The measured values keep their order
		/// and the status items always come last, whatever the bus type.
		/// </summary>
		[DtmFunction("Liste der Messwerte die auf der Trend-Page angezeigt werden")]
		[UsedVariables("")]
		[UsedFunctions("MeasValueList")]
		public override MvItemInfoList MeasValueTrendList(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			ZalvarenSubDeviceId.BusTypes busType = devId.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measType = devId.MeasType;

			// Because MeasValueList is called here, every bus-type and visibility rule in it also
			// shapes the trend page. The status entries are added to that same returned list
			// object.
			MvItemInfoList sel = this.MeasValueList(arg);
			MvItemInfo item;

			// The first status entry takes its caption from the dictionary, while the NAMUR and
			// detailed entries use fixed captions. All three use the two-string constructor rather
			// than the one taking the argument, and each is marked with the content type "Status".
			item = new MvItemInfo("ZalvarenState", arg.Dictionary.Text("3606"));
			item.ContentType = "Status";
			sel.Items.Add(item);

			item = new MvItemInfo("NamurState", "NAMUR");
			item.ContentType = "Status";
			sel.Items.Add(item);

			item = new MvItemInfo("DetailedState", "DETAILED");
			item.ContentType = "Status";
			sel.Items.Add(item);

			return sel;
		}

		/// <summary>
		/// Produces the measured values shown in the DTM. It picks a fixed sequence per bus type
		/// from the device type id and inserts optional values only when the matching visibility
		/// check on the argument returns true. A new list is created on each call, so callers such
		/// as MeasValueTrendList can append to it. A bus type that matches none of the cases
		/// returns an empty list.
		/// </summary>
		[UsedFunctions("IsFlowApplication,StaticPressureVisible,ChannelDiffPressureVisible,IsDensityVisible,CurrentOutput2Visible")]
		[UsedVariables("ApplicationConfigPressure_ActiveApplication")]
		[DtmFunction("Liste der Messwerte die im DTM angezeigt werden")]
		public override MvItemInfoList MeasValueList(DtmMethodArgument arg)
		{
			// The device type id from the context is decoded here; only its bus type drives the
			// switch below.
			ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			ZalvarenSubDeviceId.BusTypes busType = devId.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measType = devId.MeasType;

			MvItemInfoList sel = new MvItemInfoList();

			int application = arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
            switch (busType)
            {
                #region HART
                // The three HART variants share one branch. Trace for a flow application with
                // channel differential pressure, density, static pressure and the second current
                // output all hidden: flow value, physical pressure/height value, first
                // proportional value, scaled value, second proportional value, main current, both
                // totalizers, sensor temperature, electronics temperature, ten items in all.
                case ZalvarenSubDeviceId.BusTypes.hart4L:
                case ZalvarenSubDeviceId.BusTypes.hart2L1:
                case ZalvarenSubDeviceId.BusTypes.hart2L2:

                    // IsFlowApplication is asked twice in this branch. The first check puts the
                    // flow value at the head of the list; the second places the two totalizers
                    // after the current outputs.
                    if (this.IsFlowApplication(arg) == true)
						sel.Items.Add(new MvItemInfo("FlowValue_Value", arg));
					// For HART the physical pressure/height value is unconditional. The Profibus
					// and FF branches instead start with transducer block values and never list
					// it.
					sel.Items.Add(new MvItemInfo("PhysicalPressureAndHeightValues_Value1", arg));
					if (this.ChannelDiffPressureVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("PressureValue_Value", arg));
					if (this.IsDensityVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("DensityValue_Value", arg));

					if (this.StaticPressureVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("SensorStaticPressureValue_Value", arg));
					sel.Items.Add(new MvItemInfo("ProportionalValueAndLinValues_Value1", arg));
					sel.Items.Add(new MvItemInfo("ScaledValue_Value", arg));
					sel.Items.Add(new MvItemInfo("ProportionalValueAndLinValues_Value2", arg));
					sel.Items.Add(new MvItemInfo("MainCurrentValue_Value", arg));
					if (this.CurrentOutput2Visible(arg) == true)
						sel.Items.Add(new MvItemInfo("SecondCurrent_Value_Value", arg));
					if (this.IsFlowApplication(arg) == true)
					{
						sel.Items.Add(new MvItemInfo("Totalizer1Value_Value", arg));
						sel.Items.Add(new MvItemInfo("Totalizer2Value_Value", arg));
					}
					sel.Items.Add(new MvItemInfo("SensorTemperatureValue_Value", arg));
					sel.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg));
                    break;
                #endregion

                #region PROFIBUS
                // Hart-DS: SD2/SD3 sind für Profibus-Bar nicht relevant.

                case ZalvarenSubDeviceId.BusTypes.pb:

					// Profibus starts with three transducer block values in the fixed order
					// secondary, adjusted, primary. It then adds the same optional flow,
					// differential pressure, density, static pressure and totalizer entries as
					// HART. It ends with three function block outputs and both temperatures; no
					// current output, proportional or scaled value is listed for this bus.
					sel.Items.Add(new MvItemInfo("PA_TB1_SecondaryValue1_Value", arg));
					sel.Items.Add(new MvItemInfo("PA_TB1_AdjustedValue_Value", arg));
					sel.Items.Add(new MvItemInfo("PA_TB1_PrimaryValue_Value", arg));

					if (this.IsFlowApplication(arg) == true)
						sel.Items.Add(new MvItemInfo("FlowValue_Value", arg));

					if (this.ChannelDiffPressureVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("PressureValue_Value", arg));
					if (this.IsDensityVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("DensityValue_Value", arg));

					if (this.StaticPressureVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("SensorStaticPressureValue_Value", arg));
					if (this.IsFlowApplication(arg) == true)
					{
						sel.Items.Add(new MvItemInfo("Totalizer1Value_Value", arg));
						sel.Items.Add(new MvItemInfo("Totalizer2Value_Value", arg));
					}
					sel.Items.Add(new MvItemInfo("PA_FB1_Out_Value", arg));
					sel.Items.Add(new MvItemInfo("PA_FB2_Out_Value", arg));
					sel.Items.Add(new MvItemInfo("PA_FB3_Out_Value", arg));
					sel.Items.Add(new MvItemInfo("SensorTemperatureValue_Value", arg));
					sel.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg));
                    
                    break;
                #endregion

                #region FF
                // HART-DS: SD2/SD3 sind für FF-Bar nicht relevant.
				case ZalvarenSubDeviceId.BusTypes.ff:

					// The FF branch mirrors the Profibus branch item for item, only with FF_
					// prefixed block variables, so the two sequences stay parallel only if they
					// are edited together.
					sel.Items.Add(new MvItemInfo("FF_TB1_SecondaryValue1_Value", arg));
					sel.Items.Add(new MvItemInfo("FF_TB1_AdjustedValue_Value", arg));
					sel.Items.Add(new MvItemInfo("FF_TB1_PrimaryValue_Value", arg));

					if (this.IsFlowApplication(arg) == true)
						sel.Items.Add(new MvItemInfo("FlowValue_Value", arg));

					if (this.ChannelDiffPressureVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("PressureValue_Value", arg));
					if (this.IsDensityVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("DensityValue_Value", arg));

					if (this.StaticPressureVisible(arg) == true)
						sel.Items.Add(new MvItemInfo("SensorStaticPressureValue_Value", arg));
					if (this.IsFlowApplication(arg) == true)
					{
						sel.Items.Add(new MvItemInfo("Totalizer1Value_Value", arg));
						sel.Items.Add(new MvItemInfo("Totalizer2Value_Value", arg));
					}
					sel.Items.Add(new MvItemInfo("FF_FB1_Out_Value", arg));
					sel.Items.Add(new MvItemInfo("FF_FB2_Out_Value", arg));
					sel.Items.Add(new MvItemInfo("FF_FB3_Out_Value", arg));
					sel.Items.Add(new MvItemInfo("SensorTemperatureValue_Value", arg));
					sel.Items.Add(new MvItemInfo("ElectronicTemperatureValue_Value", arg));

                    break;
                #endregion
            }

			return sel;
		}

		/// <summary>
		/// Returns the fixed choice of scaling quantities, with dictionary texts and no filtering.
		/// The keys "0" to "6" are exactly the numbers that ScalingUnitsList switches on, so each
		/// entry here has a unit set there.
		/// </summary>
		[DtmFunction("Skalierung: Liste Skalierungsgröße")]
		[DDExportableList]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override SelectionList SkalierungMessgroesse(DtmMethodArgument arg)
		{
			SelectionList res = new SelectionList();

			res.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("author1_sId_130128_134710")));
			res.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("2611")));
			res.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("2610")));
			res.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("78")));
			res.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("10144")));
			res.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("57")));
            res.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("19")));

			return res;
		}

		/// <summary>
		/// When the maximal enumeration is requested, the full set from AllScalingUnitsSel is
		/// returned and UnitGroup_ScalingUnitGroup is never read. Otherwise the list is narrowed to
		/// the unit class currently held in that variable.
		/// </summary>
		[DtmFunction("Skalierung: Liste Skalierungseinheiten")]
		[DDExportableUnitList]
		[UsedVariables("UnitGroup_ScalingUnitGroup")]
		[UsedFunctions("AllScalingUnitsSel,ScalingUnitsList")]
		public SelectionList ScalingUnitSel(DtmMethodArgument arg)
		{
			if (arg.GenerateMaxEnumList == true)
				return this.AllScalingUnitsSel(arg);

			// User code selects the unit class.
			int selectedUnitClass = arg.Variables.GetVariable("UnitGroup_ScalingUnitGroup").ValueInt;

			// Select all units of the selected unit class.
			return this.ScalingUnitsList(arg, selectedUnitClass);
		}

		/// <summary>
		/// Maps a quantity number to a fixed array of HART unit codes and lets CheckSiLimited thin
		/// it out. Each remaining code then becomes an item whose key is the code converted for the
		/// current context and whose text is looked up in the HART table by the unconverted code.
		/// The array order is the display order; for quantity 0, for example, the items follow 251,
		/// 39, 57.
		/// </summary>
		[DtmFunction("Skalierung: Liste Skalierungseinheiten")]
		[UsedVariables("")]
		[UsedFunctions("CheckSiLimited,UnitList.GetUnitCodeFromHart")]
		public override SelectionList ScalingUnitsList(DtmMethodArgument arg, int messgroesse)
		{
			SelectionList res = new SelectionList();
			// Starts as a one-element array. For a quantity outside 0 to 6 no case replaces it, so
			// its single default entry of 0 goes on to the SIL check and the loop.
			int[] unitCodes = new int[1];

			ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			switch (messgroesse)
			{
				case 0:
					int[] sci0 = { 251, 39, 57 };

					unitCodes = sci0;
					break;

				case 1:
					int[] sci1 = { 61, 62, 63, 60, 64, 65 };

					unitCodes = sci1;
					break;

				case 2:
					int[] sci2 = { 41, 236, 43, 113, 40, 112, 46 };

					unitCodes = sci2;
					break;

				case 3:
					int[] sci3 = { 49, 48, 45, 47, 44 };

					unitCodes = sci3;
					break;

				case 4:
					int[] sci4 = { 8, 7, 11, 12, 237, 6, 4, 5, 1, 3, 2, 13 };

					unitCodes = sci4;
					break;

				case 5:
					int[] sci5 = { 24, 17, 138, 25, 73, 28, 131, 19, 29, 80, 81, 82, 22, 16, 136,
								235, 23, 26, 15, 130, 27, 132, 133, 134, 135, 137, 18, 30, 31 };

					unitCodes = sci5;
					break;

                case 6:
					int[] sci6 = { 32, 33, 35 };

					unitCodes = sci6;
					break;
			}

			// Check whether SIL-device and delete all non-SIL units for ScalingUnit
			unitCodes = this.CheckSiLimited(unitCodes, arg);

			// The text table is fixed to HART because unitCodes still holds HART codes at this
			// point; only the item key is converted, through GetUnitCodeFromHart.
			UnitList unitList = new UnitList(UnitList.Table.HART);

			// One item is added per code left after the SIL check, in array order; an empty array
			// yields an empty list.
			for (int i = 0; i < unitCodes.Length; i++)
				res.Items.Add(new SelctionListItem(UnitList.GetUnitCodeFromHart(unitCodes[i], arg.Context).ToString(), unitList.Unit(unitCodes[i])));

			return res;
		}

		/// <summary>
		/// Lists the device applications, each key handed to FilterVisibleItems together with its
		/// predicate; the key 2 entry carries none. Display order differs from key order: 0, 2, 5,
		/// 1, 3, 4, 6. Keys 1, 3 and 4 share the IsDifOrEldif check, so they are kept or dropped as
		/// a group.
		/// </summary>
		[DtmFunction("")]
		[DDExportableList]
		[UsedVariables("")]
		[UsedFunctions("IsBarIdPressure,IsBarIdFlow,IsDifOrEldif,IsAppDensityCompHeightVisible")]
		public SelectionList DeviceApplicationList(DtmMethodArgument arg)
		{
			SelectionList sl = new SelectionList();

			sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2913")),
						 new BoolFunction(this.IsBarIdPressure), arg); //Druckmessung
			sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("4331")));        //Build-up-Druckmessung
			sl.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("57")),
						 new BoolFunction(IsBarIdFlow), arg);                  //Durchflussmessung
			sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("10139")),
						 new BoolFunction(this.IsDifOrEldif), arg); //Sensor Differenzdruckmessung
			sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("2914")),
						 new BoolFunction(this.IsDifOrEldif), arg); //Sensor Dichtemessung
			sl.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("3517")),
						 new BoolFunction(this.IsDifOrEldif), arg); //Trennschichtmodus
			sl.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("Author1_sId_150317_105416")),
						 new BoolFunction(IsAppDensityCompHeightVisible), arg);

			// FilterVisibleItems receives the GenerateMaxEnumList flag, and its result, not sl
			// itself, is what is returned.
			return sl.FilterVisibleItems(arg.GenerateMaxEnumList);
		}

		/// <summary>
		/// Offers the unit choices for the physical value. The same HART code is added once per
		/// application group, each copy tied to that group's application check, so filtering
		/// decides which group's copies remain. The level group combines the length codes with the
		/// pressure codes. As in TemperatureUnitList, Size is set to "2".
		/// </summary>
		[DtmFunction("")]
		[DDExportableUnitList]
		[UsedVariables("")]
		[UsedFunctions("IsPressureApplication,IsDiffPressureApplication,IsFlowApplication,IsLevelApplication,IsDensityApplication,IsInterfaceApplication,IsDensityCompHeightApplication,CheckListSiLimited,UnitList.GetUnitCodeFromHartList")]
		public SelectionList PhysicalUnitList(DtmMethodArgument arg)
		{
			UnitList unitList = new UnitList(UnitList.Table.HART);
			SelectionList sl = new SelectionList();

			sl.Size = "2";
			// Keys are HART codes written as strings and texts come from the HART table. The
			// exception is key 243, whose text is a dictionary entry in every group that contains
			// it.
			sl.Items.Add(new SelctionListItem("8", unitList.Unit(8)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("7", unitList.Unit(7)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("11", unitList.Unit(11)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("12", unitList.Unit(12)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("237", unitList.Unit(237)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("6", unitList.Unit(6)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("4", unitList.Unit(4)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("5", unitList.Unit(5)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("1", unitList.Unit(1)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("2", unitList.Unit(2)),
						 new BoolFunction(this.IsPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("243", arg.Dictionary.Text("6359")),
						 new BoolFunction(this.IsPressureApplication), arg);

			sl.Items.Add(new SelctionListItem("8", unitList.Unit(8)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("7", unitList.Unit(7)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("11", unitList.Unit(11)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("12", unitList.Unit(12)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("237", unitList.Unit(237)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("6", unitList.Unit(6)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("4", unitList.Unit(4)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("5", unitList.Unit(5)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("1", unitList.Unit(1)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("2", unitList.Unit(2)),
						 new BoolFunction(this.IsDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("243", arg.Dictionary.Text("6359")),
						 new BoolFunction(this.IsDiffPressureApplication), arg);

			sl.Items.Add(new SelctionListItem("8", unitList.Unit(8)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("7", unitList.Unit(7)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("11", unitList.Unit(11)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("12", unitList.Unit(12)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("237", unitList.Unit(237)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("6", unitList.Unit(6)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("4", unitList.Unit(4)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("5", unitList.Unit(5)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("1", unitList.Unit(1)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("2", unitList.Unit(2)),
						 new BoolFunction(this.IsFlowApplication), arg);
			sl.Items.Add(new SelctionListItem("243", arg.Dictionary.Text("6359")),
						 new BoolFunction(this.IsFlowApplication), arg);

			sl.Items.Add(new SelctionListItem("49", unitList.Unit(49)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("48", unitList.Unit(48)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("45", unitList.Unit(45)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("47", unitList.Unit(47)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("44", unitList.Unit(44)),
						 new BoolFunction(this.IsLevelApplication), arg);

			sl.Items.Add(new SelctionListItem("8", unitList.Unit(8)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("7", unitList.Unit(7)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("11", unitList.Unit(11)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("12", unitList.Unit(12)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("237", unitList.Unit(237)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("6", unitList.Unit(6)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("4", unitList.Unit(4)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("5", unitList.Unit(5)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("1", unitList.Unit(1)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("2", unitList.Unit(2)),
						 new BoolFunction(this.IsLevelApplication), arg);
			sl.Items.Add(new SelctionListItem("243", arg.Dictionary.Text("6359")),
						 new BoolFunction(this.IsLevelApplication), arg);
			// The density application gets only these two codes, with no pressure or length units.
			sl.Items.Add(new SelctionListItem("96", unitList.Unit(96)),
						 new BoolFunction(this.IsDensityApplication), arg);
			sl.Items.Add(new SelctionListItem("94", unitList.Unit(94)),
						 new BoolFunction(this.IsDensityApplication), arg);

			// The interface and density-compensated height groups both offer the same five length
			// codes as the start of the level group, but without the pressure codes.
			sl.Items.Add(new SelctionListItem("49", unitList.Unit(49)),
						 new BoolFunction(this.IsInterfaceApplication), arg);
			sl.Items.Add(new SelctionListItem("48", unitList.Unit(48)),
						 new BoolFunction(this.IsInterfaceApplication), arg);
			sl.Items.Add(new SelctionListItem("45", unitList.Unit(45)),
						 new BoolFunction(this.IsInterfaceApplication), arg);
			sl.Items.Add(new SelctionListItem("47", unitList.Unit(47)),
						 new BoolFunction(this.IsInterfaceApplication), arg);
			sl.Items.Add(new SelctionListItem("44", unitList.Unit(44)),
						 new BoolFunction(this.IsInterfaceApplication), arg);

			sl.Items.Add(new SelctionListItem("49", unitList.Unit(49)),
						 new BoolFunction(this.IsDensityCompHeightApplication), arg);
			sl.Items.Add(new SelctionListItem("48", unitList.Unit(48)),
						 new BoolFunction(this.IsDensityCompHeightApplication), arg);
			sl.Items.Add(new SelctionListItem("45", unitList.Unit(45)),
						 new BoolFunction(this.IsDensityCompHeightApplication), arg);
			sl.Items.Add(new SelctionListItem("47", unitList.Unit(47)),
						 new BoolFunction(this.IsDensityCompHeightApplication), arg);
			sl.Items.Add(new SelctionListItem("44", unitList.Unit(44)),
						 new BoolFunction(this.IsDensityCompHeightApplication), arg);

			// The order of these steps matters. Filtering runs while keys are still HART codes.
			// GetUnitCodeFromHartList then converts the surviving keys for the context.
			// CheckListSiLimited runs last and therefore works on converted codes.
			sl = sl.FilterVisibleItems(arg.GenerateMaxEnumList);

			// Hier wird, wenn ein SIL Device verwendet wird, von der Unit Liste alle nicht SIL Einheiten entfernt
			sl = UnitList.GetUnitCodeFromHartList(sl, arg.Context);
			sl = this.CheckListSiLimited(sl, arg);

			return sl;
		}

		/// <summary>
		/// Builds the temperature unit list from three HART codes, which are converted for the
		/// context before anything else, then applies CheckSiLimited. Unlike ScalingUnitsList, the
		/// text lookup uses a UnitList built on the context's own table selection, so key and text
		/// both come from the same converted code.
		/// </summary>
		[DtmFunction("Einheitenliste für Temperaturmessstelle")]
		[DDExportableUnitList]
		[UsedVariables("")]
		[UsedFunctions("UnitList.GetUnitCodeFromHart,CheckSiLimited")]
		public override SelectionList TemperatureUnitList(DtmMethodArgument arg)
		{
			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			SelectionList sl = new SelectionList();
			sl.Size = "2";

			int[] units = new int[3] 
				{ 
				UnitList.GetUnitCodeFromHart(32, arg.Context), 
				UnitList.GetUnitCodeFromHart(33, arg.Context), 
				UnitList.GetUnitCodeFromHart(35, arg.Context) 
				};

			// Check whether SIL-device and delete all non-SIL units for ScalingUnit
			units = this.CheckSiLimited(units, arg);

			// One item is added per code left after the SIL check; if none remain, the list is
			// returned empty.
			for (int i = 0; i < units.Length; i++)
				sl.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));

            return sl;
		}
        
		/// <summary>
		/// Offers linearisation types. Key 0 is always present. Keys 1 and 2 need a level, pressure
		/// or differential pressure application. The flow types split by sensor: keys 3, 9 and 10
		/// for a differential sensor, keys 5, 6 and 8 for a single sensor. Key 128 is always added
		/// but built with enable, which is false in assistant mode.
		/// </summary>
		[DtmFunction("")]
		[DDExportableList]
		[UsedVariables("")]
		[UsedFunctions("IsLevelOrPressureOrDiffPressureApplication,IsFlowApplicationWithDifferentialSensor,IsFlowApplicationWithSingleSensor")]
		public override SelectionList Linearisierung(DtmMethodArgument arg)
		{
			bool enable = !(arg.AssistantMode);

			SelectionList sl = new SelectionList();
			sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("3003")));
			sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("3004")), new BoolFunction(this.IsLevelOrPressureOrDiffPressureApplication), arg);
			sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("1039")), new BoolFunction(this.IsLevelOrPressureOrDiffPressureApplication), arg);

			// Linearisierungstyp für Durchfluss ist abhängig vom Sensortyp
			sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("author1_sId_48")),
						new BoolFunction(this.IsFlowApplicationWithDifferentialSensor), arg); //Durchfluss linear
			sl.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("author1_sId_49")),
						new BoolFunction(this.IsFlowApplicationWithDifferentialSensor), arg); //Durchfluss quadratisch
			sl.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("author1_sId_50")),
						new BoolFunction(this.IsFlowApplicationWithDifferentialSensor), arg); //Durchfluss S-quadratisch

			sl.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("11072")),
						new BoolFunction(this.IsFlowApplicationWithSingleSensor), arg);
			sl.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("11062")),
						new BoolFunction(this.IsFlowApplicationWithSingleSensor), arg);
			sl.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("3014")),
						new BoolFunction(this.IsFlowApplicationWithSingleSensor), arg);

			// This is the only entry built with the enable flag; the earlier entries do not depend
			// on assistant mode.
			sl.Items.Add(new SelctionListItem("128", arg.Dictionary.Text("3007"), enable));

			return sl.FilterVisibleItems(arg.GenerateMaxEnumList);
		}
        
		/// <summary>
		/// Returns three fixed counting-direction choices with dictionary texts, without any
		/// filtering.
		/// </summary>
		[DtmFunction("Zählrichtung für negativen Durchfluss")]
		[DDExportableList]
		[UsedVariables("")]
		[UsedFunctions("")]
		public SelectionList CountDirectionList(DtmMethodArgument arg)
		{
			SelectionList sl = new SelectionList();
			sl.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("author1_sId_61")));
			sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("author1_sId_62")));
			sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("author2_sId_455")));

			return sl;
		}

		/// <summary>
		/// Lists the candidate device variables for the primary variable. If ApprovalSil holds the
		/// string "1", only the secondary value entry is returned, and it is not filtered.
		/// Otherwise the flow, physical value and sensor entries are gated by predicates and the
		/// fixed entries follow. Several of these entries share key 22 with different texts, each
		/// behind its own ListItemPhysicalValue check.
		/// </summary>
		[DtmFunction("")]
		[DDExportableList]
		[UsedVariables("ApprovalSil")]
		[UsedFunctions("IsFlowApplication,ListItemPhysicalValueProcessPressureVisible,ListItemPhysicalValuePressureVisible,ListItemPhysicalValueDiffPressureVisible,ListItemPhysicalValueDensityVisible,ListItemPhysicalValueInterfaceVisible,ListItemPhysicalValueHeightVisible,ChannelDiffPressureVisible,IsDensityVisible,StaticPressureVisible")]
		public SelectionList DeviceVariableCodeListPV(DtmMethodArgument arg)
		{
			bool sil = false;
			// Every entry in the full branch gets enable except the secondary value (key 2). In
			// assistant mode that one is built without the flag and all others with false.
			bool enable = !(arg.AssistantMode);

			SelectionList sl = new SelectionList();

			// sil stays false whenever GenerateMaxEnumList is true, so the generated maximal list
			// always takes the full branch and ApprovalSil is not read.
			if (arg.GenerateMaxEnumList != true)
				sil = (arg.Variables.GetVariable("ApprovalSil").ValueStr == "1");

			if (sil == true)
			{
				sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("11"))); // secondary value
				return sl;
			}
			else
			{
				sl.Items.Add(new SelctionListItem("19", arg.Dictionary.Text("57"), enable), new BoolFunction(this.IsFlowApplication), arg); // volume
				sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2913"), enable), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg); // process pressure
				sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("10144"), enable), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg); // sensor pressure
				sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("10139"), enable), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg); // sensor differential pressure
				sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2914"), enable), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg); // sensor density
				sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("131"), enable), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg); // interface measurement
				// The height and density-compensated height entries share key 22 and the text
				// "2003"; they differ only in the predicate attached.
				sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2003"), enable), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg); // height
				sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2003"), enable), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg); // density compensated height
				// Keys 15, 18 and 17 use the same visibility checks that MeasValueList uses for
				// the differential pressure, density and static pressure values, so both lists
				// agree on those channels.
				sl.Items.Add(new SelctionListItem("15", arg.Dictionary.Text("10139"), enable), new BoolFunction(this.ChannelDiffPressureVisible), arg); // sensor differential pressure
				sl.Items.Add(new SelctionListItem("18", arg.Dictionary.Text("2914"), enable), new BoolFunction(this.IsDensityVisible), arg); // sensor density
				sl.Items.Add(new SelctionListItem("17", arg.Dictionary.Text("author1_sId_130522_135259"), enable), new BoolFunction(this.StaticPressureVisible), arg);

				sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("9"), enable)); // loop current
				sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("10"), enable)); // percent range
				sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("11"))); // secondary value
				sl.Items.Add(new SelctionListItem("16", arg.Dictionary.Text("author1_sId_130522_134418"), enable)); // sensor temperature
				sl.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("author2_sId_205"), enable)); // electronic temperature

				sl = sl.FilterVisibleItems(arg.GenerateMaxEnumList);
				return sl;
			}
		}

		/// <summary>
		/// Has the same entries in the same order as the full branch of DeviceVariableCodeListPV.
		/// It has no SIL shortcut and no enable flag, so no entry depends on assistant mode or on
		/// the ApprovalSil variable.
		/// </summary>
		[DtmFunction("")]
		[DDExportableList]
		[UsedVariables("")]
		[UsedFunctions("IsFlowApplication,ListItemPhysicalValueProcessPressureVisible,ListItemPhysicalValuePressureVisible,ListItemPhysicalValueDiffPressureVisible,ListItemPhysicalValueDensityVisible,ListItemPhysicalValueInterfaceVisible,ListItemPhysicalValueHeightVisible,ChannelDiffPressureVisible,IsDensityVisible,StaticPressureVisible")]
		public SelectionList DeviceVariableCodeListSV(DtmMethodArgument arg)
		{
			SelectionList sl = new SelectionList();
			sl.Items.Add(new SelctionListItem("19", arg.Dictionary.Text("57")), new BoolFunction(this.IsFlowApplication), arg); // volume
			sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2913")), new BoolFunction(this.ListItemPhysicalValueProcessPressureVisible), arg); // diff pressure or process pressure
			sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("10144")), new BoolFunction(this.ListItemPhysicalValuePressureVisible), arg); // sensor pressure
			sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("10139")), new BoolFunction(this.ListItemPhysicalValueDiffPressureVisible), arg); // sensor differential pressure
			sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2914")), new BoolFunction(this.ListItemPhysicalValueDensityVisible), arg); // sensor density
			sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("131")), new BoolFunction(this.ListItemPhysicalValueInterfaceVisible), arg); // interface measurement
			sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2003")), new BoolFunction(this.ListItemPhysicalValueHeightVisible), arg); // height
			sl.Items.Add(new SelctionListItem("22", arg.Dictionary.Text("2003")), new BoolFunction(this.ListItemPhysicalValueDensityCompHeightVisible), arg); // density compensated height	
			sl.Items.Add(new SelctionListItem("15", arg.Dictionary.Text("10139")), new BoolFunction(this.ChannelDiffPressureVisible), arg); // sensor differential pressure
			sl.Items.Add(new SelctionListItem("18", arg.Dictionary.Text("2914")), new BoolFunction(this.IsDensityVisible), arg); // sensor density
			sl.Items.Add(new SelctionListItem("17", arg.Dictionary.Text("author1_sId_130522_135259")), new BoolFunction(this.StaticPressureVisible), arg);

			sl.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("9"))); // loop current
			sl.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("10"))); // percent range
			sl.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("11"))); // secondary value
			sl.Items.Add(new SelctionListItem("16", arg.Dictionary.Text("author1_sId_130522_134418"))); // sensor temperature
			sl.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("author2_sId_205"))); // electronic temperature

			// As in the other lists, the filtered copy returned by FilterVisibleItems replaces sl
			// before it is returned.
			sl = sl.FilterVisibleItems(arg.GenerateMaxEnumList);
			return sl;
		}
	}
}
