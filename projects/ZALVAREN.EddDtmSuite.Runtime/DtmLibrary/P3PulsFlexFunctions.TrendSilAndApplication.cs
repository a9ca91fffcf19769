/*
 * Supplies the device-dependent data that DTM pages and checks ask for: bit-mask lists of trend
 * values, sample-time lists, unit codes for trend triggers, visibility flags, SIL and SI-unit
 * checks, and validation of max and min adjustment input. Most methods build a ZalvarenSubDeviceId
 * from arg.Context.DeviceTypeId or from the SubDeviceType variable, and read instance variables
 * through arg.Variables. GetTrendRecordedValuesNames rebuilds TrendRecordedValuesList on every
 * call to turn a selection mask into labels. The Set... methods copy a computed trigger unit into
 * a variable. The adjustment validators report through arg.OutParameter and mark the checked
 * variable's status.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;

    public partial class P3PulsFlexFunctions : P3Functions
    {
        /// <summary>
        /// Builds the trend value list as a bit enum, so each item value is one bit and a selection
        /// is their OR. Which bits appear depends on the device: interface application, HART, bus
        /// type and second current output. The order of Add calls sets both display order and the
        /// label order GetTrendRecordedValuesNames produces.
        /// </summary>
        [DtmFunction("")]
        [UsedVariables("")]
        [UsedFunctions("IsFlex,IsInterfaceApp,TrendRecordedValuesTextId,ZalvarenSubDeviceId.IsHartDevice,IsHartDevice,CurrentOutput2Visible")]
        [DDExportableList]
        public override SelectionList TrendRecordedValuesList(DtmMethodArgument arg)
        {
            // Parsed once, then reused for the Flex and HART tests and for the bus type read
            // below.
            ZalvarenSubDeviceId gerTyp = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes bustyp = gerTyp.BusType;

            SelectionList list = new SelectionList();
            list.BitEnum = true;
            list.Size = "2";
            // The interface values exist only for Flex devices in the interface application. They
            // are added before the level values, so they lead the list and any joined names.
            if (IsFlex(gerTyp) && IsInterfaceApp(arg))
            {
                //Interfacemesswerte
                list.Items.Add(new SelctionListItem("8192", arg.Dictionary.Text(TrendRecordedValuesTextId(8192u, arg))));
                list.Items.Add(new SelctionListItem("16384", arg.Dictionary.Text(TrendRecordedValuesTextId(16384u, arg))));
                list.Items.Add(new SelctionListItem("4096", arg.Dictionary.Text(TrendRecordedValuesTextId(4096u, arg))));
                list.Items.Add(new SelctionListItem("2048", arg.Dictionary.Text(TrendRecordedValuesTextId(2048u, arg))));
                list.Items.Add(new SelctionListItem("65536", arg.Dictionary.Text(TrendRecordedValuesTextId(65536u, arg))));
                list.Items.Add(new SelctionListItem("131072", arg.Dictionary.Text(TrendRecordedValuesTextId(131072u, arg))));
            }
            //Levelmesswerte
            list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text(TrendRecordedValuesTextId(4u, arg))));
            list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text(TrendRecordedValuesTextId(8u, arg))));
            list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text(TrendRecordedValuesTextId(2u, arg))));
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text(TrendRecordedValuesTextId(1u, arg))));
            // Bit 16 is offered only for HART devices, so selecting it on another bus has no
            // label.
            if (gerTyp.IsHartDevice())
                list.Items.Add(new SelctionListItem("16", arg.Dictionary.Text(TrendRecordedValuesTextId(16u, arg))));
            list.Items.Add(new SelctionListItem("512", arg.Dictionary.Text(TrendRecordedValuesTextId(512u, arg))));
            list.Items.Add(new SelctionListItem("1024", arg.Dictionary.Text(TrendRecordedValuesTextId(1024u, arg))));

            // The opposite test to the interface block above, so bit 262144 never sits in the same
            // list as the interface values.
            if (IsFlex(gerTyp) && !IsInterfaceApp(arg))
                list.Items.Add(new SelctionListItem("262144", arg.Dictionary.Text(TrendRecordedValuesTextId(262144u, arg))));

            // PROFIBUS and FF add the same three bits 64, 128 and 256. A device has one bus type,
            // so at most one of these two blocks runs.
            if (bustyp == ZalvarenSubDeviceId.BusTypes.pb)
            {
                list.Items.Add(new SelctionListItem("64", arg.Dictionary.Text(TrendRecordedValuesTextId(64u, arg))));
                list.Items.Add(new SelctionListItem("128", arg.Dictionary.Text(TrendRecordedValuesTextId(128u, arg))));
                list.Items.Add(new SelctionListItem("256", arg.Dictionary.Text(TrendRecordedValuesTextId(256u, arg))));
            }
            if (bustyp == ZalvarenSubDeviceId.BusTypes.ff)
            {
                list.Items.Add(new SelctionListItem("64", arg.Dictionary.Text(TrendRecordedValuesTextId(64u, arg))));
                list.Items.Add(new SelctionListItem("128", arg.Dictionary.Text(TrendRecordedValuesTextId(128u, arg))));
                list.Items.Add(new SelctionListItem("256", arg.Dictionary.Text(TrendRecordedValuesTextId(256u, arg))));
            }
            //Temperatur
            if (gerTyp.IsHartDevice())
                list.Items.Add(new SelctionListItem("32", arg.Dictionary.Text(TrendRecordedValuesTextId(32u, arg))));
            // Bit 524288 needs all three conditions: Flex, HART and a visible second current
            // output.
            if (IsFlex(gerTyp) && gerTyp.IsHartDevice() && CurrentOutput2Visible(arg))
                list.Items.Add(new SelctionListItem("524288", arg.Dictionary.Text(TrendRecordedValuesTextId(524288u, arg))));

            // Example: a HART Flex device outside the interface application and without a second
            // output gets bits in this order: 4, 8, 2, 1, 16, 512, 1024, 262144, 32.
            return list;
        }

		/// <summary>
		/// Turns a selection mask into a comma-joined string of labels from the list for the
		/// current device. Labels come in list order, not in bit order.
		/// </summary>
		[UsedFunctions("TrendRecordedValuesList")]
		[DtmFunction("Liste der Namen der ausgewählten Messwerte")]
		[UsedVariables("")]
		public override string GetTrendRecordedValuesNames(int selection, bool linebreaks, DtmMethodArgument arg)
		{
			SelectionList list = TrendRecordedValuesList(arg);
			string sItem = "";
			for (int i = 0; i < list.Items.Count; i++)
			{
				// Example: selection 5 (bits 1 and 4) yields the label for 4 first, then the label
				// for 1, because 4 is added earlier. Set bits with no item in this device's list
				// are dropped silently. A mask with no matching bit returns "".
				if ((list.Items[i].NumValue & selection) != 0)
				{
					// The separator goes only before the second and later labels. With linebreaks,
					// the newline follows the comma, so each later label starts a new line.
					if (sItem != "")
					{
						sItem += ", ";
						if (linebreaks) sItem += "\n";
					}
					sItem += list.Items[i].Label;
				}
			}
			return sItem;
		}
	
		#region Trends
		/// <summary>
		/// Values are milliseconds. The 500 ms entry is offered only when IsPuls holds; every other
		/// device starts at 1 s.
		/// </summary>
		[DtmFunction("")]
        [DDExportableList]
		[UsedFunctions("")]
		[UsedVariables("")]
		public override SelectionList TrendSampleTimeList(DtmMethodArgument arg)
		{
			SelectionList list = new SelectionList();
			list.Size = "3";
			if (IsPuls(arg.Context.DeviceTypeId))
				list.Items.Add(new SelctionListItem("500", "500 ms"));
			list.Items.Add(new SelctionListItem("1000", "1 s"));
			list.Items.Add(new SelctionListItem("10000", "10 s"));
			list.Items.Add(new SelctionListItem("30000", "30 s"));
			list.Items.Add(new SelctionListItem("60000", "1 min"));
			list.Items.Add(new SelctionListItem("180000", "3 min"));
			list.Items.Add(new SelctionListItem("600000", "10 min"));
			list.Items.Add(new SelctionListItem("900000", "15 min"));
			list.Items.Add(new SelctionListItem("3600000", "1 h"));
			list.Items.Add(new SelctionListItem("21600000", "6 h"));
			list.Items.Add(new SelctionListItem("43200000", "12 h"));
			return list;
		}

		/// <summary>
		/// Values here are seconds, not milliseconds, so they cannot be swapped with
		/// TrendSampleTimeList entries. There is no sub-second entry.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("")]
		[UsedFunctions("")]
        [DDExportableList]
		public override SelectionList TrendSampleTimeListForEchoStorage()
		{
			SelectionList list = new SelectionList();
			list.Size = "2";
			list.Items.Add(new SelctionListItem("10", "10 s"));
			list.Items.Add(new SelctionListItem("30", "30 s"));
			list.Items.Add(new SelctionListItem("60", "1 min"));
			list.Items.Add(new SelctionListItem("180", "3 min"));
			list.Items.Add(new SelctionListItem("600", "10 min"));
			list.Items.Add(new SelctionListItem("3600", "1 h"));
			list.Items.Add(new SelctionListItem("21600", "6 h"));
			list.Items.Add(new SelctionListItem("43200", "12 h"));
			return list;
		}
        
		#endregion Trends
		
		#region Unit
		/// <summary>
		/// Returns the unit code matching the value chosen in Trend_TriggeredValue. Some cases read
		/// a unit variable and others convert a fixed HART code.
		/// </summary>
		[UsedFunctions("UnitList.GetUnitCodeFromHart")]
		[UsedVariables("Trend_TriggeredValue,DeviceUnit,ScalingUnitSel,PA_FB1_OutScale_UnitCode,PA_FB2_OutScale_UnitCode,PA_FB3_OutScale_UnitCode,TemperatureUnit")]
		[DtmFunction("Unit Code für Trend-Trigger")]
		public override int TrendTriggerUnitCode(DtmMethodArgument arg)
		{
			int iUnit = 0;
			InstanceVariable varUnit;
			ZalvarenSubDeviceId dt = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busType = dt.BusType;

			// Selector values outside 0 to 10 match no case and return 0. A unit variable that is
			// not present also leaves 0.
			switch (arg.Variables.GetVariable("Trend_TriggeredValue").ValueInt)
			{
				case 0: //Device Distance
				case 1: //Level Linearized
					varUnit = arg.Variables.GetVariable("DeviceUnit");
					if (varUnit != null)
						iUnit = varUnit.ValueInt;
					break;
				case 2: //Level Scaled
				case 3: //Percent of Range
					// These cases have no unit variable. A fixed HART code is mapped through the
					// type's UnitTableSelection, so the result follows the unit table in use.
					iUnit = UnitList.GetUnitCodeFromHart(57, arg.Context.TypeData.UnitTableSelection);
					break;
				case 4: //Scaling Unit
					varUnit = arg.Variables.GetVariable("ScalingUnitSel");
					if (varUnit != null)
						iUnit = varUnit.ValueInt;
					break;
				case 5: //Current Output
					iUnit = UnitList.GetUnitCodeFromHart(39, arg.Context.TypeData.UnitTableSelection);
					break;
				case 6: //PA-AI Kanal 1 Unit
					// Only a PROFIBUS device reads the PA_ variable. Every other bus type, not
					// just FF, reads the FF_ variable; cases 7 and 8 follow the same rule.
					if (busType == ZalvarenSubDeviceId.BusTypes.pb)
						varUnit = arg.Variables.GetVariable("PA_FB1_OutScale_UnitCode");
					else
						varUnit = arg.Variables.GetVariable("FF_FB1_OutScale_UnitCode");
					if (varUnit != null)
						iUnit = varUnit.ValueInt;
					break;
				case 7: //PA-AI Kanal 2 Unit
					if (busType == ZalvarenSubDeviceId.BusTypes.pb)
						varUnit = arg.Variables.GetVariable("PA_FB2_OutScale_UnitCode");
					else
						varUnit = arg.Variables.GetVariable("FF_FB2_OutScale_UnitCode");
					if (varUnit != null)
						iUnit = varUnit.ValueInt;
					break;
				case 8: //PA-AI Kanal 3 Unit
					if (busType == ZalvarenSubDeviceId.BusTypes.pb)
						varUnit = arg.Variables.GetVariable("PA_FB3_OutScale_UnitCode");
					else
						varUnit = arg.Variables.GetVariable("FF_FB3_OutScale_UnitCode");
					if (varUnit != null)
						iUnit = varUnit.ValueInt;
					break;
				case 9: //Echo storage Lock
					iUnit = UnitList.GetUnitCodeFromHart(156, arg.Context.TypeData.UnitTableSelection);
					break;
				case 10: //Sensor temperature
					varUnit = arg.Variables.GetVariable("TemperatureUnit");
					if (varUnit != null)
						iUnit = varUnit.ValueInt;
					break;
			}
			return iUnit;
		}

		/// <summary>
		/// Echo storage variant: only selector 0 (unit from DeviceUnit) and 1 (fixed HART code
		/// through the unit table) are handled. Any other value returns 0.
		/// </summary>
		[UsedFunctions("UnitList.GetUnitCodeFromHart")]
		[UsedVariables("EchoStorage_TriggeredValue,DeviceUnit")]
		[DtmFunction("Unit Code für Trend-Trigger")]
		public override int TrendTriggerUnitCodeForEchoStorage(DtmMethodArgument arg)
		{
			int iUnit = 0;
			switch (arg.Variables.GetVariable("EchoStorage_TriggeredValue").ValueInt)
			{
				case 0: //Device Distance
					{
						InstanceVariable varUnit = arg.Variables.GetVariable("DeviceUnit");
						if (varUnit != null)
							iUnit = varUnit.ValueInt;
						break;
					}
				case 1:
					iUnit = UnitList.GetUnitCodeFromHart(57, arg.Context.TypeData.UnitTableSelection);
					break;
			}
			return iUnit;
		}

		/// <summary>
		/// Stores the computed unit in EchoStorage_TriggerUnit. The stored value is a copy and
		/// changes only when this method runs again.
		/// </summary>
		[UsedFunctions("TrendTriggerUnitCodeForEchoStorage")]
		[DtmFunction("")]
		[UsedVariables("EchoStorage_TriggerUnit")]
		public override void SetEchoStorageTriggerUnitCode(DtmMethodArgument arg)
		{
			arg.Variables.GetVariable("EchoStorage_TriggerUnit").ValueInt = TrendTriggerUnitCodeForEchoStorage(arg);
		}

		/// <summary>
		/// Same as the echo storage setter, but fed by TrendTriggerUnitCode and written to
		/// TrendTriggerUnit.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("TrendTriggerUnit")]
		[UsedFunctions("TrendTriggerUnitCode")]
		public override void SetTrendTriggerUnitCode(DtmMethodArgument arg)
		{
			arg.Variables.GetVariable("TrendTriggerUnit").ValueInt = TrendTriggerUnitCode(arg);
		}
		#endregion Unit
		#region Symbole
        /// <summary>
        /// Only 0 gives "&lt;". Every other value, negative ones included, gives "&gt;".
        /// </summary>
        [UsedFunctions("")]
		[DtmFunction("Größer / Kleiner als für Trigger Werte")]
		[UsedVariables("")]
		public override string TriggerCondition(int iCondition)
		{
			if (iCondition == 0)
				return "<";
			else
				return ">";
		}
		#endregion
		#region Funktionen zur Sichtbarkeit
        /// <summary>
        /// Starts visible. It hides the page only for SR68 or WL61 among puls devices, and for
        /// PROFIBUS or FF among Flex devices.
        /// </summary>
        [DtmFunction("Konfigurationsseite existiert für diesen Device-Type")]
		[UsedVariables("")]
		[UsedFunctions("IsSR68,IsWL61")]
		public override bool ConfigPageVisible(DtmContext context)
		{
			bool bConfigPageVisible = true;

			ZalvarenSubDeviceId.BusTypes busType;
			ZalvarenSubDeviceId gerTyp = new ZalvarenSubDeviceId(context.DeviceTypeId);
			busType = gerTyp.BusType;

            // Measuring types other than puls and flex, and Flex bus types not listed below, fall
            // through with the default true.
            switch (gerTyp.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
				{
					if ((IsSR68(context.DeviceTypeId)) || (IsWL61(context.DeviceTypeId)))
						bConfigPageVisible = false;
					break;
				}
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
				{
					switch (busType)
					{
						case ZalvarenSubDeviceId.BusTypes.hart4L:
						case ZalvarenSubDeviceId.BusTypes.hart2L1:
						case ZalvarenSubDeviceId.BusTypes.hart2L2:
							bConfigPageVisible = true;
							break;
							
						case ZalvarenSubDeviceId.BusTypes.pb:
						case ZalvarenSubDeviceId.BusTypes.ff:
							bConfigPageVisible = false;
							break;
					}
					break;
				}
			}
			return bConfigPageVisible;
		}

		/// <summary>
		/// Takes the device type from the SubDeviceType variable rather than the context, so the
		/// answer follows the configured device. It returns true only when the type data carries a
		/// SIL approval, the device is HART, the measuring type is flex and SubDeviceType is
		/// exactly "31181". Every other path returns false.
		/// </summary>
		[DtmFunction("Zur Kontrolle der SIL-Zulässigkeit bei  ParameterDownload müssen die OnlineParameter für 'FirmwareVersion,FirmwareVersionBoot' benutzt werden.")]
		[UsedVariables("SubDeviceType")]
		[UsedFunctions("IsHartDevice")]
		public override bool CheckSilVersion(DtmMethodArgument arg)
		{
            ZalvarenSubDeviceId gerTyp = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
			bool bW = false;
			if (arg.Context.TypeData.ApprovalSil)
			{
                if (gerTyp.IsHartDevice())
				{

                    switch (gerTyp.MeasType)
					{
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
						{
							bW = false;
							break;
						}
                        case ZalvarenSubDeviceId.MeasuringTypes.son:
						{
							bW = false;
							break;
						}
                        case ZalvarenSubDeviceId.MeasuringTypes.flex:
						{
							// A plain string comparison on the raw variable text, so another
							// spelling of the same number does not match.
							if (arg.Variables.GetVariable("SubDeviceType").ValueStr == "31181")
                                bW = true;

							break;
						}
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                        case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                        case ZalvarenSubDeviceId.MeasuringTypes.barDif:
						{
							bW = false;
							break;
						}
                        case ZalvarenSubDeviceId.MeasuringTypes.cap:
						{
							bW = false;
							break;
						}
					}
				}
			}
			return bW;
		}

		/// <summary>
		/// True only when UnitLimitation exists and equals 2. Puls devices additionally need the
		/// firmware threshold; all other devices pass on the limitation value alone.
		/// </summary>
		[DtmFunction("Prüft ob das Gerät die Begrenzung auf SI-Einheiten unterstützt")]
		[UsedVariables("UnitLimitation,FirmwareVersion")]
		[UsedFunctions("IsPuls")]
		public override bool CheckSiUnit(DtmMethodArgument arg)
		{
			bool result = false;
			InstanceVariable varUnitLimitation = arg.Variables.GetVariable("UnitLimitation");
			if (varUnitLimitation != null && varUnitLimitation.ValueInt == 2)
			{
				// FirmwareVersion is parsed only inside this branch, so devices without the
				// limitation never touch it.
				DeviceVersionInfo versionInfo =
					new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr, true);
				if (IsPuls(arg.Context.DeviceTypeId))
				{
					//PULS: Begrenzung ab FW 4.5.0
					if (versionInfo.Composite >= 4050000)
						result = true;
				}
				else
				{
					//FLEX, ..: Begrenzung immer vorhanden
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Blocks a download only when CheckSilVersion applies and the connected device's SilDevice
		/// differs from ApprovalSil. Devices the SIL check does not cover always pass.
		/// </summary>
		[DtmFunction("Prüft ob Bedingung für Download erfüllt ist: SIL DTM == SIL Device")]
		[UsedVariables("ApprovalSil")]
		[UsedFunctions("CheckSilVersion")]
		public override bool CheckSilDownload(DtmMethodArgument arg)
		{
			bool bRc = true;
			if (CheckSilVersion(arg))
			{
				if (arg.Context.OnlineInfo.SilDevice != arg.Variables.GetVariable("ApprovalSil").ValueInt)
					bRc = false;
			}
			return bRc;
		}
        #endregion
        /// <summary>
        /// Deserializes xml/SilLabels_FlexG3.xml below the DTM path as UTF-8 on every call and
        /// casts the result to VerifyTexte. Read or parse errors are not caught here.
        /// </summary>
        [DtmFunction("")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override VerifyTexte GetSilText(DtmMethodArgument arg)
		{
			VerifyTexte vertexte;
			vertexte = ((VerifyTexte)
				(EddDtmSuite.GenericSerialization.ReadObjectFromXml(System.IO.Path.Combine(arg.Context.DtmPath, System.IO.Path.Combine("xml", "SilLabels_FlexG3.xml")),
				System.Text.Encoding.UTF8, typeof(VerifyTexte))));
			return vertexte;
		}
		#region
		#region Functions for MQ2: Device Setup
		/// <summary>
		/// Only 0 counts as unlocked; any nonzero ApplicationLocked value locks.
		/// </summary>
		[DtmFunction("Anwendungsparameter sperren wenn ServiceFlag gesetzt ist")]
		[UsedVariables("ApplicationLocked")]
		[UsedFunctions("")]
        public bool ApplicationNotLocked(DtmMethodArgument arg)
		{
			return (arg.Variables.GetVariable("ApplicationLocked").ValueInt == 0);
		}
		#endregion	// for MQ2 Device
		#region Functions for Pulsradar Flex: Device Setup
		#region Functions for Pulsradar: Device Setup

		/// <summary>
		/// Probe type 3 hides the medium type. VesselHeightMeasureEndVisible and
		/// VesselTopLiquidsVisible use the same probe test.
		/// </summary>
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ProbetypePulsRadar")]
		public bool MediumTypeVisible(DtmMethodArgument arg)
		{
			return arg.Variables.GetVariable("ProbetypePulsRadar").ValueInt != 3;
		}
		#endregion	// Anwendung
		#endregion	// für Pulsradar, Device Setup- Anwendung

		/// <summary>
		/// Hidden for probe type 3 whatever the medium. Otherwise visible only for MediumType 0.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("ProbetypePulsRadar,MediumType")]
		[UsedFunctions("")]
        public bool ApplicationTypeLiquidsVisible(DtmMethodArgument arg)
		{
			bool bVisibleApplicationTypeLiquid = false;
			if (arg.Variables.GetVariable("ProbetypePulsRadar").ValueInt != 3)
				bVisibleApplicationTypeLiquid = (arg.Variables.GetVariable("MediumType").ValueInt == 0);
			return bVisibleApplicationTypeLiquid;
		}

		/// <summary>
		/// MediumType 0 shows the liquid choices and 1 shows the solid choices. Any other value
		/// hides both.
		/// </summary>
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("MediumType")]
		public bool ApplicationTypeLiquidsFlexVisible(DtmMethodArgument arg)
		{
			return (arg.Variables.GetVariable("MediumType").ValueInt == 0);
		}

		[UsedVariables("MediumType")]
		[UsedFunctions("")]
		[DtmFunction("")]
		public bool ApplicationTypeSolidsFlexVisible(DtmMethodArgument arg)
		{
			return (arg.Variables.GetVariable("MediumType").ValueInt == 1);
		}

		/// <summary>
		/// For Flex devices, liquid properties need MediumType 0, no interface application, and
		/// ApplicationTypeLiquids other than 4. Other devices check MediumType alone.
		/// </summary>
		[UsedFunctions("IsInterfaceApp")]
		[UsedVariables("MediumType,ApplicationTypeLiquids")]
		[DtmFunction("Sichtbarkeit der Eigenschaften Medium (nicht bei Trennschicht)")]
		public bool MediumLiquid(DtmMethodArgument arg)
		{
			bool bMediumLiquid = false;

            if (IsFlex(arg.Context.DeviceTypeId))
            {
                if (!IsInterfaceApp(arg))
                {
                    if (arg.Variables.GetVariable("MediumType").ValueInt == 0 && arg.Variables.GetVariable("ApplicationTypeLiquids").ValueInt != 4)    // bei Trennschicht ist Medium fest
                    {
                        bMediumLiquid = true;
                    }
                    
                }
            }
            else
            {
               // Non-Flex devices skip the interface and application type tests.
               if (arg.Variables.GetVariable("MediumType").ValueInt == 0)
                  bMediumLiquid = true;
            }
			return bMediumLiquid;
		}

		/// <summary>
		/// Mirrors MediumLiquid for solids: Flex needs MediumType 1, no interface application, and
		/// ApplicationTypeSolids other than 2. Other devices check MediumType alone.
		/// </summary>
		[UsedFunctions("IsInterfaceApp")]
        [UsedVariables("MediumType,ApplicationTypeSolids")]
		[DtmFunction("Auswahl des Schüttguts")]
		public bool MediumSolid(DtmMethodArgument arg)
		{
			bool bMediumSolid = false;

			if (IsFlex(arg.Context.DeviceTypeId))
			{
				if (!IsInterfaceApp(arg))
				{
					if (arg.Variables.GetVariable("MediumType").ValueInt == 1 && arg.Variables.GetVariable("ApplicationTypeSolids").ValueInt != 2) 
					{
						bMediumSolid = true;
					}
				}
			}
            else
            {
               if (arg.Variables.GetVariable("MediumType").ValueInt == 1)
                  bMediumSolid = true;
            }
			return bMediumSolid;
		}

		/// <summary>
		/// Begins from MediumLiquid and can only turn it off. Example: MediumLiquid true with
		/// ApplicationTypeLiquids 7 gives false, and probe type 3 gives false in any case.
		/// </summary>
		[DtmFunction("")]
		[UsedFunctions("MediumLiquid")]
		[UsedVariables("ApplicationTypeLiquids,ProbetypePulsRadar")]
		public bool VesselTopLiquidsVisible(DtmMethodArgument arg)
		{
			bool bStateVesselTopLiquids = MediumLiquid(arg);
			int iApplicationType = arg.Variables.GetVariable("ApplicationTypeLiquids").ValueInt;
			switch (iApplicationType)
			{
                case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				    bStateVesselTopLiquids = false;
				    break;
			}
			if (arg.Variables.GetVariable("ProbetypePulsRadar").ValueInt == 3)
				bStateVesselTopLiquids = false;
			return bStateVesselTopLiquids;
		}

        [UsedVariables("ApplicationTypeSolids")]
		[DtmFunction("")]
		[UsedFunctions("MediumSolid")]
		public bool VesselBottomSolidsVisible(DtmMethodArgument arg)
		{
			// Starts from MediumSolid, so a hidden solid medium also hides the vessel bottom.
			// Application type 3 hides it as well.
			bool bVesselBottomSolidsVisible = MediumSolid(arg);
			int iApplicationTypeSolids = arg.Variables.GetVariable("ApplicationTypeSolids").ValueInt;
			switch (iApplicationTypeSolids)
			{
				case 3:	//Hochsilo / ruehrwerk (turbulente Behaelterbedingungen)
					bVesselBottomSolidsVisible = false;
					break;
			}
			return bVesselBottomSolidsVisible;
		}

		/// <summary>
		/// Complement of SensorlengthVisible: probe type 3 shows sensor length and hides the vessel
		/// height, and every other probe type does the reverse.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("ProbetypePulsRadar")]
		[UsedFunctions("")]
		public bool VesselHeightMeasureEndVisible(DtmMethodArgument arg)
		{
			bool bVesselHeightMeasureEndVisible = true;
			if (arg.Variables.GetVariable("ProbetypePulsRadar").ValueInt == 3)
				bVesselHeightMeasureEndVisible = false;
			return bVesselHeightMeasureEndVisible;
		}

        [UsedFunctions("")]
		[UsedVariables("ProbetypePulsRadar")]
		[DtmFunction("")]
		public bool SensorlengthVisible(DtmMethodArgument arg)
		{
			return arg.Variables.GetVariable("ProbetypePulsRadar").ValueInt == 3;

		}

		#region Funktionen zur Überprüfung auf Überlauf beim Level_Adjust

        /// <summary>
        /// Chooses the max and min variable pair for the device family and runs the shared check.
        /// Devices that are neither puls nor flex accept any input.
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich")]
        [UsedVariables("AdjustMaxPhysical,AdjustMinPhysical,Level_AdjustmentData_MaxPhysicalValue,Level_AdjustmentData_MinPhysicalValue,ApprovalWhg,SubDeviceType,DeviceUnit")]
        [UsedFunctions("IsPuls,IsFlex")]
        public bool ValidationCheckAdjustMaxRange(DtmMethodArgument arg)
        {
            if (IsPuls(arg.Context.DeviceTypeId))
                return ValidationCheckAdjustMaxRange(arg, "AdjustMaxPhysical", "AdjustMinPhysical");
            else if (IsFlex(arg.Context.DeviceTypeId))
                return ValidationCheckAdjustMaxRange(arg, "Level_AdjustmentData_MaxPhysicalValue", "Level_AdjustmentData_MinPhysicalValue");
            else
                return true;

        }

		/// <summary>
		/// Interface adjustment exists only for Flex. Other devices pass without any check.
		/// </summary>
		[UsedFunctions("IsFlex,ValidationCheckAdjustMaxRange")]
		[UsedVariables("Interface_AdjustmentData_MinPhysicalValue,Interface_AdjustmentData_MaxPhysicalValue")]
		[DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich")]
		public bool ValidationCheckAdjustMaxRangeInterface(DtmMethodArgument arg)
		{
			if (IsFlex(arg.Context.DeviceTypeId))
				return ValidationCheckAdjustMaxRange(arg, "Interface_AdjustmentData_MaxPhysicalValue", "Interface_AdjustmentData_MinPhysicalValue");
			else
				return true;
		}
		
        /// <summary>
        /// Validates the text in arg.ValueToCheck as the new max. It returns false with a message
        /// in arg.OutParameter when the text fails to parse, fails the parameter's range, equals
        /// the stored min, or breaks the WHG ordering rule.
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Max.- Abgleich")]
		[UsedVariables("DeviceUnit,ApprovalWhg,SubDeviceType")]
		[UsedFunctions("RangeChecker.CheckRanges")]
		private bool ValidationCheckAdjustMaxRange(DtmMethodArgument arg, string varName_AdjustMaxPhysical, string varName_AdjustMinPhysical)
		{
			double AdjustMin = arg.Variables.GetVariable(varName_AdjustMinPhysical).ValueDbl;
			double dMax = 0;
			RangeChecker rangeChecker;
			UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);
			bool isDouble = true;

			try
			{
				// Any exception from the parse sends the input down the invalid path with the
				// range message.
				dMax = DoubleParseWithException(arg.ValueToCheck);
			}
			catch
			{
				isDouble = false;
			}

			if (isDouble)
			{
				rangeChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
				// The range check result replaces isDouble, so an out-of-range number ends in the
				// same invalid branch as unparsable text.
				isDouble = rangeChecker.CheckRanges(arg.ParameterList.Items.GetItemByName(varName_AdjustMaxPhysical), dMax.ToString());
						
				// Exact double comparison with the stored min. It runs even when the range check
				// failed, and it returns before the variable status is set.
				if (AdjustMin == dMax)
				{
					arg.OutParameter = arg.Dictionary.Text("3608");	// Wert gleich Min
					return false;
				}
			}

			if (isDouble)
			{
					// The ordering rule applies only when ApprovalWhg is 1. The measuring type
					// here comes from SubDeviceType, not the context. For puls, son and flex, max
					// must be below min: with min 5, a max of 2 passes and 8 is rejected. The bar
					// and cap types reverse this, and barDif gets no ordering check. These
					// rejections also leave the status untouched.
					if (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1) 
					{
						ZalvarenSubDeviceId dt = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
						switch (dt.MeasType)
						{
							case ZalvarenSubDeviceId.MeasuringTypes.puls:
							case ZalvarenSubDeviceId.MeasuringTypes.son:
                                if (dMax >= AdjustMin)
                                {
                                    arg.OutParameter = arg.Dictionary.Text("2046");// alten String verwenden.
                                    return false;
                                }
						        break;
							case ZalvarenSubDeviceId.MeasuringTypes.flex:
								if (dMax >= AdjustMin)
								{
									arg.OutParameter = arg.Dictionary.Text("2046");// alten String verwenden.
									return false;
								}
								break;
							case ZalvarenSubDeviceId.MeasuringTypes.barRel:
							case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
							case ZalvarenSubDeviceId.MeasuringTypes.cap:
								if (AdjustMin >= dMax)
								{
									arg.OutParameter = arg.Dictionary.Text("2046");// alten String verwenden.
									return false;
								}
								break;
						}
					}
			}
			if (isDouble == true)
			{
				// Reached only after every check passed, so validModified marks an accepted input.
				arg.Variables.GetVariable(varName_AdjustMaxPhysical).Status = InstanceVariables.InstanceDataStatusTypes.validModified;

				return true;
			}
			else
			{
				// Marks the max variable invalid, then builds a message listing the allowed range.
				arg.Variables.GetVariable(varName_AdjustMaxPhysical).Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;

				ZalvarenSubDeviceId dt = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
				ZalvarenSubDeviceId.MeasuringTypes measType = dt.MeasType;
				double fMin = 0.0;
				double fMax = 0.0;


				// Pressure types keep 0 for both limits, so their message reads 0...0. Other types
				// read RangeMin and RangeMax from the parameter, defaulting to "0.0" and "100.0".
				switch (measType)
				{
					case ZalvarenSubDeviceId.MeasuringTypes.barRel:
					case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
					case ZalvarenSubDeviceId.MeasuringTypes.barDif:
						break;
					default:
						Parameter p = arg.ParameterList.Items.GetItemByName(varName_AdjustMaxPhysical);
						fMin = DoubleParse((string)p.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
						fMax = DoubleParse((string)p.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "100.0"));
						break;
				}
				int unit = ul.GetHartUnit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
				// Both limits are converted from unit code 45 to the HART unit behind DeviceUnit,
				// so the message uses the unit the user has set.
				fMin = UnitConversionTable.ConvertUnit(fMin, 45, unit);
				fMax = UnitConversionTable.ConvertUnit(fMax, 45, unit);
				// The "0.###" format keeps at most three decimals: 12.34567 becomes "12.346" and
				// 100 becomes "100", giving text such as "0...100".
				arg.OutParameter = arg.Dictionary.Text("jdoe_sId_31", string.Format("{0:0.###}", fMin) + "..." + string.Format("{0:0.###}", fMax));
				return false;
			}
		}

        /// <summary>
        /// Passes the same variable pairs as the max dispatcher, in max-then-min order. The private
        /// overload then checks the min variable.
        /// </summary>
        [DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich")]
        [UsedVariables("AdjustMaxPhysical,AdjustMinPhysical,Level_AdjustmentData_MinPhysicalValue,Level_AdjustmentData_MaxPhysicalValue,ApprovalWhg,SubDeviceType,DeviceUnit")]
        [UsedFunctions("IsPuls,IsFlex")]
        public bool ValidationCheckAdjustMinRange(DtmMethodArgument arg)
        {
            if (IsPuls(arg.Context.DeviceTypeId))
                return ValidationCheckAdjustMinRange(arg, "AdjustMaxPhysical", "AdjustMinPhysical");
            else if (IsFlex(arg.Context.DeviceTypeId))
                return ValidationCheckAdjustMinRange(arg, "Level_AdjustmentData_MaxPhysicalValue", "Level_AdjustmentData_MinPhysicalValue");
            else
                return true;

        }
		
		/// <summary>
		/// The Flex-only interface counterpart for the min side. Other devices pass without any
		/// check.
		/// </summary>
		[DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich")]
		[UsedVariables("Interface_AdjustmentData_MaxPhysicalValue,Interface_AdjustmentData_MinPhysicalValue")]
		[UsedFunctions("IsFlex,ValidationCheckAdjustMinRange")]
		public bool ValidationCheckAdjustMinRangeInterface(DtmMethodArgument arg)
		{
			if (IsFlex(arg.Context.DeviceTypeId))
				return ValidationCheckAdjustMinRange(arg, "Interface_AdjustmentData_MaxPhysicalValue", "Interface_AdjustmentData_MinPhysicalValue");
			else
				return true;
		}
		
		/// <summary>
		/// Mirror of the max check for a new min in arg.ValueToCheck, compared against the stored
		/// max. Here flex is grouped with puls and son.
		/// </summary>
		[DtmFunction("Überprüfung auf Grenzwerte für Min.- Abgleich")]
		[UsedVariables("ApprovalWhg,SubDeviceType,DeviceUnit")]
		[UsedFunctions("RangeChecker.CheckRanges")]
		private bool ValidationCheckAdjustMinRange(DtmMethodArgument arg, string varName_AdjustMaxPhysical, string varName_AdjustMinPhysical)
		{
			double AdjustMax = arg.Variables.GetVariable(varName_AdjustMaxPhysical).ValueDbl;
			double dMin = 0;
			RangeChecker rangeChecker;
			UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);
			bool isDouble = true;

			try
			{
				dMin = DoubleParseWithException(arg.ValueToCheck);
			}
			catch
			{
				isDouble = false;
			}

			if (isDouble)  
			{
				rangeChecker = new RangeChecker(arg.Context, arg.Dictionary, arg.Variables, arg.ParameterList);
				isDouble = rangeChecker.CheckRanges(arg.ParameterList.Items.GetItemByName(varName_AdjustMinPhysical),dMin.ToString());
				// As on the max side, this equality test runs even after a failed range check, and
				// it returns without setting the status.
				if (dMin == AdjustMax)
				{
					arg.OutParameter = arg.Dictionary.Text("3608");	// Wert gleich Max
					return false;
				}
			}
			if (isDouble)
			{
					// For puls, son and flex, min must exceed max: with max 2, a min of 5 passes
					// and 1 is rejected. For bar and cap types, min must be below max.
					if (arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1) 
					{
						ZalvarenSubDeviceId dt = new ZalvarenSubDeviceId(arg.Variables.GetVariable("SubDeviceType").ValueStr);
						switch (dt.MeasType)
						{
							case ZalvarenSubDeviceId.MeasuringTypes.puls:
							case ZalvarenSubDeviceId.MeasuringTypes.son:
							case ZalvarenSubDeviceId.MeasuringTypes.flex:
								if (AdjustMax >= dMin)
								{
									arg.OutParameter = arg.Dictionary.Text("2046");
									return false;
								}
								break;
							case ZalvarenSubDeviceId.MeasuringTypes.barRel:
							case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
							case ZalvarenSubDeviceId.MeasuringTypes.cap:
								if (dMin >= AdjustMax)
								{
									arg.OutParameter = arg.Dictionary.Text("2046");
									return false;
								}
								break;
						}
					}						
			}
			if (isDouble == true)
			{
				arg.Variables.GetVariable(varName_AdjustMinPhysical).Status = InstanceVariables.InstanceDataStatusTypes.validModified;

				return true;
			}
			else
			{
				arg.Variables.GetVariable(varName_AdjustMinPhysical).Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;

				ZalvarenSubDeviceId dt = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
				ZalvarenSubDeviceId.MeasuringTypes measType = dt.MeasType;
				double fMin = 0.0;
				double fMax = 0.0;


				switch (measType)
				{
					case ZalvarenSubDeviceId.MeasuringTypes.barRel:
					case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
					case ZalvarenSubDeviceId.MeasuringTypes.barDif:
						break;
					default:
						// The range for the message comes from the min parameter's own RangeMin
						// and RangeMax properties.
						Parameter p = arg.ParameterList.Items.GetItemByName(varName_AdjustMinPhysical);
						fMin = DoubleParse((string)p.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
						fMax = DoubleParse((string)p.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "100.0"));
						break;
				}
				int unit = ul.GetHartUnit(arg.Variables.GetVariable("DeviceUnit").ValueInt);
				fMin = UnitConversionTable.ConvertUnit(fMin, 45, unit);
				fMax = UnitConversionTable.ConvertUnit(fMax, 45, unit);
				arg.OutParameter = arg.Dictionary.Text("jdoe_sId_31", string.Format("{0:0.###}", fMin) + "..." + string.Format("{0:0.###}", fMax));
				return false;
			}
		}
		#endregion 	//Funktionen zur Überprüfung auf Überlauf beim Level_Adjust

		#endregion	// für MQ1 Device, Device Setup
	}
}
