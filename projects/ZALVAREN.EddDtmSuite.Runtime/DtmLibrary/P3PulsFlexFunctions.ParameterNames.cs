/*
 * Device-specific overrides for the worksheet functions of a device family whose type id decodes
 * to a measuring type and a bus type. DisplayMessgroessen builds the selection list for the
 * display value from those two keys, the interface-app state, HART, the firmware version and
 * max-list mode. The scaling methods compute the values at 0 % and 100 %. They also name the
 * scaling parameters per bus type, choosing level or interface names by scaling visibility. The
 * remaining getters map each parameter role to a fixed variable name, and the HART and VVO3 checks
 * answer from a single variable or the device type.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary> 
	/// Verknüpft die Device Functions mit den Worksheetfunktionen 
	/// </summary> 
	public partial class P3PulsFlexFunctions : P3Functions
	{
		#region Eigene Funktionen

		/// <summary>
		/// Each item pairs a stored id with a label fetched from the text dictionary, so the shown
		/// text follows the active language while the id stays the same. Items are appended in the
		/// order written here, not sorted by id; for example, the flex HART set starts 1, 2, 6, 0.
		/// </summary>
		[DtmFunctionAttribute("Liste für den Anzeigewert auf Seite Display")]
		[DDExportableList]
		[UsedFunctions("IsInterfaceApp,CurrentOutput2Visible")]
		[UsedVariables("FirmwareVersion")]
		public override SelectionList DisplayMessgroessen(DtmMethodArgument arg)
		{
			// A new list is created on every call, so entries never accumulate between calls.
			SelectionList list = new SelectionList();
			// Measuring type and bus type are both decoded from the device type id; together they
			// choose which entries are offered.
			ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			// Only the flex and puls cases read busType; the other measuring types never consult
			// it.
			ZalvarenSubDeviceId.BusTypes busType = zalvarenSubDeviceId.BusType;
			// A measuring type not named in this switch also leaves the list empty.
			switch (zalvarenSubDeviceId.MeasType)
			{
				// These measuring types get no entries, so the method returns an empty list for
				// them.
				case ZalvarenSubDeviceId.MeasuringTypes.son:
				case ZalvarenSubDeviceId.MeasuringTypes.barRel:
				case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
				case ZalvarenSubDeviceId.MeasuringTypes.cap:
				case ZalvarenSubDeviceId.MeasuringTypes.barDif:
					break;
				case ZalvarenSubDeviceId.MeasuringTypes.flex:
					// Two triggers are folded into one flag. IsInterfaceApp is called only when
					// max-list mode is off, because of the else.
					bool bAll = false;
					// In max-list mode or for interface applications the extra entries 13 to 19
					// are offered; otherwise only the bus-specific entries follow.
					if (arg.GenerateMaxEnumList) bAll = true;
					else if (IsInterfaceApp(arg)) bAll = true;

					if (bAll)
					{
						list.Items.Add(new SelctionListItem("14", arg.Dictionary.Text("editor1_sId_120312_175433")));
						list.Items.Add(new SelctionListItem("15", arg.Dictionary.Text("editor1_sId_120312_175718")));
						list.Items.Add(new SelctionListItem("17", arg.Dictionary.Text("editor1_sId_120312_175627")));
						list.Items.Add(new SelctionListItem("13", arg.Dictionary.Text("editor1_sId_120104_163446")));
						// Entry "16" is only offered to HART devices, even within the extended
						// set.
						if (IsHart(arg)) list.Items.Add(new SelctionListItem("16", arg.Dictionary.Text("editor1_sId_120312_173130")));
						list.Items.Add(new SelctionListItem("18", arg.Dictionary.Text("editor1_sId_120312_175828")));
						list.Items.Add(new SelctionListItem("19", arg.Dictionary.Text("editor1_sId_120312_175900")));
					}

					// Bus types not listed in this switch add nothing here, leaving only the
					// optional extended entries.
					switch (busType)
					{
						// All three HART variants share one set of entries.
						case ZalvarenSubDeviceId.BusTypes.hart4L:
						case ZalvarenSubDeviceId.BusTypes.hart2L1:
						case ZalvarenSubDeviceId.BusTypes.hart2L2:
							list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("editor1_sId_120313_080055")));
							list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("editor1_sId_120313_080132")));
							list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("editor1_sId_120313_080236")));
							list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("editor1_sId_120105_151012")));
							list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("editor1_sId_120313_080202")));
							list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("editor1_sId_120312_175803")));
							list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("editor2_sId_205")));
							// Entry "12" is left out for interface applications on HART, the same
							// rule as on Profibus and Fieldbus below.
							if (!IsInterfaceApp(arg)) list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("editor1_sId_120105_160052")));
							// Max-list mode does not override the interface-app check above, so
							// entry 12 can be missing even from the full list.
							list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("3502")));
							// Entry "20" appears in max-list mode or when the second current
							// output is visible; both branches add the identical item.
							if (arg.GenerateMaxEnumList)
								list.Items.Add(new SelctionListItem("20", arg.Dictionary.Text("editor1_sId_111021_162327")));
							else if (CurrentOutput2Visible(arg))
								list.Items.Add(new SelctionListItem("20", arg.Dictionary.Text("editor1_sId_111021_162327")));
							break;
						// Profibus and Fieldbus share ids 0, 1, 2, 5, 6, 11 and 12 with the HART
						// set, but ids 1 and 2 use different text ids here. Ids 7 to 10 appear
						// only in this set, and none of its ids overlaps the extended entries 13
						// to 19.
						case ZalvarenSubDeviceId.BusTypes.pb:
						case ZalvarenSubDeviceId.BusTypes.ff:
							list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("editor1_sId_120105_151012")));
							list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("editor1_sId_130121_144033")));
							list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("editor1_sId_130121_144114")));
							list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("editor1_sId_130121_144216")));
							list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("editor1_sId_120313_080236")));
							list.Items.Add(new SelctionListItem("11", arg.Dictionary.Text("editor1_sId_120312_175803")));
							if (!IsInterfaceApp(arg)) list.Items.Add(new SelctionListItem("12", arg.Dictionary.Text("editor1_sId_120105_160052")));
							list.Items.Add(new SelctionListItem("5", arg.Dictionary.Text("editor2_sId_205")));
							list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("editor1_sId_429")));
							list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("editor1_sId_430")));
							list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("editor1_sId_431")));
							break;

					}
					// Ends the flex case. The break inside the bus switch only leaves that inner
					// switch.
					break;
				// Puls devices on Profibus differ from Fieldbus only in making entry "10" depend
				// on firmware.
				case ZalvarenSubDeviceId.MeasuringTypes.puls:
					// Bus types other than HART, Profibus and Fieldbus get an empty list for puls
					// devices, since puls has no extended set.
					switch (busType)
					{
						// Puls on HART offers ids 0 to 4 and 6 with no firmware, interface-app or
						// max-list checks.
						case ZalvarenSubDeviceId.BusTypes.hart4L:
						case ZalvarenSubDeviceId.BusTypes.hart2L1:
						case ZalvarenSubDeviceId.BusTypes.hart2L2:
							// The puls entries use short numeric text ids such as "8" and "2003",
							// which Dictionary.Text takes like any other key. The label for an id
							// can therefore differ from the flex list: id 0 here uses another text
							// id than in the flex HART set.
							list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("8")));
							list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("2003")));
							list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("9")));
							list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("11")));
							list.Items.Add(new SelctionListItem("3", arg.Dictionary.Text("10")));
							list.Items.Add(new SelctionListItem("4", arg.Dictionary.Text("18")));
							break;

						case ZalvarenSubDeviceId.BusTypes.pb:
							list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("8")));
							list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("2003")));

							// The list entry "10" depends on the firmware version read from the
							// device variable; the composite value is compared against 4010000
							// below.
							DeviceVersionInfo dvInfo = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr, true);
							// GenerateMaxEnumList forces the entry in so the full list holds every
							// value the device could ever report, regardless of firmware.
							if ((dvInfo.Composite >= 4010000) || arg.GenerateMaxEnumList)
								list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("46")));

							list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("47")));
							list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("48")));
							list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("editor1_sId_429")));
							list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("editor1_sId_430")));
							list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("editor1_sId_431")));
							break;

						// Nothing on this path reads FirmwareVersion.
						case ZalvarenSubDeviceId.BusTypes.ff:
							list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("8")));
							list.Items.Add(new SelctionListItem("6", arg.Dictionary.Text("2003")));
							list.Items.Add(new SelctionListItem("10", arg.Dictionary.Text("46")));
							list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("47")));
							list.Items.Add(new SelctionListItem("2", arg.Dictionary.Text("48")));
							list.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("editor1_sId_429")));
							list.Items.Add(new SelctionListItem("8", arg.Dictionary.Text("editor1_sId_430")));
							list.Items.Add(new SelctionListItem("9", arg.Dictionary.Text("editor1_sId_431")));
							break;
					}

					break;
			}

			// Returned even when empty, and never null, since the list is created at the start of
			// the method.
			return list;
		}

		#endregion


		#region Description: Overrides Scaling Methods

		/// <summary>
		/// Überschreibt die Standardfunktion.
		/// Liest die Parameter zur Berechnung der Ober- und Unterkante ein und skaliert sie.
		/// Bei Profibus-Geräten wird false zurückgegeben.
		/// </summary>
		[DtmFunctionAttribute("")]
		[UsedVariables("Level_Scaling_MinScaledValue," + 
			"Level_Scaling_MaxScaledValue," + 
			"MinScaledValue," +
			"MaxScaledValue," +
			"ScalingUnitSel")]
		[UsedFunctions("IsFlex")]
		public override bool Scaled0And100PercentValues (DtmMethodArgument arg, ref double percent0, ref double percent100, ref int scalingUnit)
		{
			// Starts true, so every path other than Profibus that completes without an exception
			// reports success.
			bool ret = true;

			ZalvarenSubDeviceId zalvarenDevKey = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.MeasuringTypes measType = zalvarenDevKey.MeasType;

			// Any exception while reading the variables is caught below and turns the result into
			// false, so callers must check the return value before using percent0, percent100 or
			// scalingUnit.
			try{
				//Flexbus hat andere Parameter für PulsFlex Geräte
				switch (zalvarenDevKey.BusType)
				{
					// Profibus devices return false here without touching the ref arguments, which
					// keep whatever values the caller passed in.
					case ZalvarenSubDeviceId.BusTypes.pb:
						ret = false;
						break;
					default:
						// minValue and maxValue are the percent positions being mapped, not device
						// readings. Because they are fixed at 0 and 100, percent100 comes out as
						// the scaled maximum.
						double minValue = 0.0;
						double maxValue = 100.0;
						double ScaledMinValue, ScaledMaxValue;
						// Flex devices keep their scaled limits under the Level_Scaling names, all
						// others under the plain MinScaledValue and MaxScaledValue names.
						if (IsFlex(arg.Context.DeviceTypeId))
						{
							ScaledMinValue = arg.Variables.GetVariable("Level_Scaling_MinScaledValue").ValueDbl;
							ScaledMaxValue = arg.Variables.GetVariable("Level_Scaling_MaxScaledValue").ValueDbl;
						}
						else
						{
							ScaledMinValue = arg.Variables.GetVariable("MinScaledValue").ValueDbl;
							ScaledMaxValue = arg.Variables.GetVariable("MaxScaledValue").ValueDbl;
						}

						// With minValue 0 and maxValue 100 the offset term is zero, so percent0
						// equals the scaled minimum; e.g. scaled 2.0 to 12.0 gives percent0 2.0.
						percent0 = ScaledMinValue - ((ScaledMaxValue - ScaledMinValue)/(maxValue - minValue))*minValue;
						// Adds 100 times the span per percent; with scaled 2.0 to 12.0 the span
						// per percent is 0.1, so percent100 is 2.0 + 10.0 = 12.0. The divisor is
						// the constant 100, so equal scaled limits give percent100 equal to
						// percent0 rather than a division by zero.
						percent100 = percent0 + 100*(ScaledMaxValue - ScaledMinValue)/(maxValue - minValue);
						// The unit is read last, so if it fails, percent0 and percent100 have
						// already been overwritten although the method returns false.
						scalingUnit = arg.Variables.GetVariable("ScalingUnitSel").ValueInt;
						break;
				}
			}
			catch (System.Exception exc)
			{
				// The error only goes to the debug output under the category "P3Functions";
				// callers see nothing but false.
				System.Diagnostics.Debug.WriteLine("Scaled0And100PercentValues Error: " + exc.Message, "P3Functions");
				ret = false;
			}

			return ret;
		}

		#endregion

		#region Description: Overrides GetParname... Methods

		[DtmFunctionAttribute("Parametername für Skalierungseinheit abhängig vom Bustyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameScalingUnit(DtmMethodArgument arg)
		{
			// The empty start value is never returned, because every branch of the switch assigns
			// a name.
			string ret = "";
			ZalvarenSubDeviceId zalvarenDevKey = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			// Profibus and Fieldbus name fixed FB1 out-scale parameters and never consult scaling
			// visibility. Every other bus type, HART included, takes the default branch.
			switch (zalvarenDevKey.BusType)
			{
				case ZalvarenSubDeviceId.BusTypes.pb:
					ret = "PA_FB1_OutScale_UnitCode";
					break;
				case ZalvarenSubDeviceId.BusTypes.ff:
					ret = "FF_FB1_OutScale_UnitCode";
					break;
				default:
					// The visibility check decides between the level and the interface parameter
					// set; the same rule holds in the three methods that follow.
					if (ScalingVisible(arg))
						ret = "Level_Scaling_ScalingUnit";
					else
						ret = "Interface_Scaling_ScalingUnit";
					break;
			}
			return ret;
		}

		[DtmFunctionAttribute("Parametername für Skalierungsformat abhängig vom Bustyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameScalingFormat(DtmMethodArgument arg)
		{
			string ret = "";
			ZalvarenSubDeviceId zalvarenDevKey = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			// Same bus-type split as GetParNameScalingUnit, so unit, decimals, minimum and maximum
			// always come from one matching set of names.
			switch (zalvarenDevKey.BusType)
			{
				case ZalvarenSubDeviceId.BusTypes.pb:
					ret = "PA_FB1_OutScale_DecPoint";
					break;
				case ZalvarenSubDeviceId.BusTypes.ff:
					ret = "FF_FB1_OutScale_DecPoint";
					break;
				default:
					if (ScalingVisible(arg))
						ret = "Level_Scaling_DecimalPlacesDisplay";
					else
						ret = "Interface_Scaling_DecimalPlacesDisplay";
					break;
			}
			return ret;
		}

		[DtmFunctionAttribute("Parametername für min. Skalierungswert abhängig vom Bustyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameMinScale(DtmMethodArgument arg)
		{
			string ret = "";
			ZalvarenSubDeviceId zalvarenDevKey = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			// The Level_ names returned here are the ones Scaled0And100PercentValues reads for
			// flex devices; that method never reads the Interface_ names.
			switch (zalvarenDevKey.BusType)
			{
				case ZalvarenSubDeviceId.BusTypes.pb:
					ret = "PA_FB1_OutScale_LoScale";
					break;
				case ZalvarenSubDeviceId.BusTypes.ff:
					ret = "FF_FB1_OutScale_LoScale";
					break;
				default:
					if (ScalingVisible(arg))
						ret = "Level_Scaling_MinScaledValue";
					else
						ret = "Interface_Scaling_MinScaledValue";
					break;
			}
			return ret;
		}

		[DtmFunctionAttribute("Parametername für max. Skalierungswert abhängig vom Bustyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameMaxScale(DtmMethodArgument arg)
		{
			string ret = "";
			ZalvarenSubDeviceId zalvarenDevKey = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			switch (zalvarenDevKey.BusType)
			{
				case ZalvarenSubDeviceId.BusTypes.pb:
					ret = "PA_FB1_OutScale_HiScale";
					break;
				case ZalvarenSubDeviceId.BusTypes.ff:
					ret = "FF_FB1_OutScale_HiScale";
					break;
				default:
					if (ScalingVisible(arg))
						ret = "Level_Scaling_MaxScaledValue";
					else
						ret = "Interface_Scaling_MaxScaledValue";
					break;
			}
			return ret;
		}

		/// <summary>
		/// From here on the getters take no argument and each return one fixed name, whatever the
		/// bus or measuring type.
		/// </summary>
		[DtmFunctionAttribute("Parametername für Geräteeinheit zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameDeviceUnit()
		{
			return "DeviceUnit";
		}

		[DtmFunctionAttribute("Parametername für Max. Abgleichwert zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameMaxPhysicalValue()
		{
			// Always the Level_ name, even where the scaling getters above would pick the
			// Interface_ set.
			return "Level_AdjustmentData_MaxPhysicalValue";
		}

		[DtmFunctionAttribute("Parametername für Min. Abgleichwert zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameMinPhysicalValue()
		{
			return "Level_AdjustmentData_MinPhysicalValue";
		}

		[DtmFunctionAttribute("Parametername für Max. Abgleichwert in % zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameMaxPercentValue()
		{
			return "Level_AdjustmentData_MaxPercentValue";
		}

		[DtmFunctionAttribute("Parametername für Min. Abgleichwert in % zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameMinPercentValue()
		{
			return "Level_AdjustmentData_MinPercentValue";
		}

		[DtmFunctionAttribute("Parametername für Parameterreset")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameResetType()
		{
			return "ResetSel";
		}
		
		/// <summary>
		/// Serial number, variant and variant index of the additional electronics are three
		/// separate variables, each with its own getter.
		/// </summary>
		[DtmFunctionAttribute("Parametername für die Seriennummer der Zusatzelektronik")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameAddElectronicsSerialNo()
		{
			return "AddElectronics_ElectronicsSerialNo";
		}
		
		[DtmFunctionAttribute("Parametername für die Elektronikvariante der Zusatzelektronik")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameAddElectronicsVariant()
		{
			return "AddElectronics_ElectronicsVariant";
		}
		
		[DtmFunctionAttribute("Parametername für die Elektronikvariante-Index der Zusatzelektronik")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameAddElectronicsVariantIndex()
		{
			return "AddElectronics_ElectronicsVariantIndex";
		}

		[DtmFunctionAttribute("Parametername für GlobalChangeCounter")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameGlobalChangeCounter()
		{
			return "GlobalChangeCounter";
		}

		/// <summary>
		/// Year, month, day, hour, minute and second of the change date each map to their own
		/// variable, not to one date value.
		/// </summary>
		[DtmFunctionAttribute("Parametername für Änderungsdatum Jahr")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameGlobalChangeYear()
		{
			return "GlobalChangeYear";
		}

		[DtmFunctionAttribute("Parametername für Änderungsdatum Monat")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameGlobalChangeMonth()
		{
			return "GlobalChangeMonth";
		}

		[DtmFunctionAttribute("Parametername für Änderungsdatum Tag")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameGlobalChangeDay()
		{
			return "GlobalChangeDay";
		}

		[DtmFunctionAttribute("Parametername für Änderungsdatum Stunde")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameGlobalChangeHour()
		{
			return "GlobalChangeHour";
		}

		[DtmFunctionAttribute("Parametername für Änderungsdatum Minute")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameGlobalChangeMinute()
		{
			return "GlobalChangeMinute";
		}

		[DtmFunctionAttribute("Parametername für Änderungsdatum Sekunde")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameGlobalChangeSecond()
		{
			return "GlobalChangeSecond";
		}

		[DtmFunctionAttribute("Parametername für Firmwareversion im ASCII-Format")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameFirmwareVersionAscii()
		{
			return "FirmwareVersionAscii";
		}

		[DtmFunctionAttribute("Parametername für Hardwareversion im ASCII-Format")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameHwVersionAscii()
		{
			// The hardware name uses the HW_ prefix, which the method name does not show, so the
			// returned strings must be kept exactly as written.
			return "HW_VersionAscii";
		}

		[DtmFunctionAttribute("Parametername für Status Parameteränderungsspeicher")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string ParamModifStorageStatus()
		{
			return "ParamModifStorageStatus_CurrentParameterModificationId";
		}	

		/// <summary>
		/// The change counter names follow one pattern for FB1 to FB3, while the channel, PV scale
		/// and linearisation getters below exist only for FB1.
		/// </summary>
		[DtmFunctionAttribute("Parametername für Änderungszähler Profibus Fb1")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNamePAFB1StRev()
		{
			return "ChangeCounterFB1_Data";
		}
		
		[DtmFunctionAttribute("Parametername für Änderungszähler Profibus Fb2")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNamePAFB2StRev()
		{
			return "ChangeCounterFB2_Data";
		}

		[DtmFunctionAttribute("Parametername für Änderungszähler Profibus Fb3")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNamePAFB3StRev()
		{
			return "ChangeCounterFB3_Data";
		}

		[DtmFunctionAttribute("Parametername für Channel Fb1")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNamePAFB1ChannelData()
		{
			return "PA_FB1_Channel_Data";
		}

		[DtmFunctionAttribute("Parametername für PV Scale (min.)")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNamePAFB1PVscaleLoScale()
		{
			return "PA_FB1_PVscale_LoScale";
		}

		[DtmFunctionAttribute("Parametername für PV Scale (max.)")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNamePAFB1PVScaleHiScale()
		{
			return "PA_FB1_PVscale_HiScale";
		}

		[DtmFunctionAttribute("Parametername für Lin. Type")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNamePAFB1LinType()
		{
			return "PA_FB1_LinType";
		}

		#region EchoStorage

		/// <summary>
		/// Several echo storage names keep a _s suffix that the method names drop. For example,
		/// GetParNameEchoStorageSampleTimes returns EchoStorage_SampleTime_s, so the strings cannot
		/// be rebuilt from the method names.
		/// </summary>
		[DtmFunctionAttribute("Parametername für EchoStorage_EventTrigger")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageEventTrigger()
		{
			return "EchoStorage_EventTrigger";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_RecordMode")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageRecordMode()
		{
			return "EchoStorage_RecordMode";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_SampleTime_s")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageSampleTimes()
		{
			return "EchoStorage_SampleTime_s";
		}

		[DtmFunctionAttribute("Parametername für EchoStorage_StopMemoryFull")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageStopMemoryFull()
		{
			return "EchoStorage_StopMemoryFull";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_TriggeredValue")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageTriggeredValue()
		{
			return "EchoStorage_TriggeredValue";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_ValueDifference")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageValueDifference()
		{
			return "EchoStorage_ValueDifference";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_StartTrigger")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageStartTrigger()
		{
			return "EchoStorage_StartTrigger";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_StopTrigger")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageStopTrigger()
		{
			return "EchoStorage_StopTrigger";
		}

		[DtmFunctionAttribute("Parametername für EchoStorageStartTriggerCondition")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageStartTriggerCondition()
		{
			return "EchoStorage_StartTriggerCondition";
		}

		[DtmFunctionAttribute("Parametername für EchoStorage_StopTriggerCondition")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageStopTriggerCondition()
		{
			return "EchoStorage_StopTriggerCondition";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorageStartTriggerValue")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageStartTriggerValue()
		{
			return "EchoStorage_StartTriggerValue";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorageStopTriggerValue")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageStopTriggerValue()
		{
			return "EchoStorage_StopTriggerValue";
		}

		[DtmFunctionAttribute("Parametername für EchoStorage_ActivationStatus")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageActivationStatus()
		{
			return "EchoStorage_ActivationStatus";
		}

		[DtmFunctionAttribute("Parametername für EchoStorage_FirstEchoCurveTime_s")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageFirstEchoCurveTimes()
		{
			return "EchoStorage_FirstEchoCurveTime_s";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_LastEchoCurveTime_s")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageLastEchoCurveTimes()
		{
			return "EchoStorage_LastEchoCurveTime_s";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_NumberRecordedEchoCurve")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageNumberRecordedEchoCurve()
		{
			return "EchoStorage_NumberRecordedEchoCurve";
		}
		
		[DtmFunctionAttribute("Parametername für EchoStorage_ComparisonEchoCurveTime_s")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameEchoStorageComparisonEchoCurveTime_s()
		{
			return "EchoStorage_ComparisonEchoCurveTime_s";
		}
		#endregion

		#region Trend Device Functions
		/// <summary>
		/// Every trend getter returns one fixed name; none of them looks at the sensor or device
		/// type.
		/// </summary>
		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendActivationStatus()
		{
			return "Trend_ActivationStatus";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendRecordFirstTimeS()
		{
			return "Trend_RecordFirstTime_s";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendRecordLastTimeS()
		{
			return "Trend_RecordLastTime_s";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendMaxNumberRecordedDataSet()
		{
			return "Trend_MaxNumberRecordedDataSet";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendNumberRecordedDataSet()
		{
			return "Trend_NumberRecordedDataSet";
		}
		/// <summary>
		/// This name ends in _ms, while the echo storage sample time name ends in _s; the two are
		/// different variables.
		/// </summary>
		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendSampleTimeMs()
		{
			return "Trend_SampleTime_ms";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendStartTrigger()
		{
			return "Trend_StartTrigger";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendRecordMode()
		{
			return "Trend_RecordMode";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendValueDifference()
		{
			return "Trend_ValueDifference";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendTriggeredValue()
		{
			return "Trend_TriggeredValue";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendStartTriggerValue()
		{
			return "Trend_StartTriggerValue";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendStopTriggerValue()
		{
			return "Trend_StopTriggerValue";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendStartTriggerCondition()
		{
			return "Trend_StartTriggerCondition";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendStopTriggerCondition()
		{
			return "Trend_StopTriggerCondition";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendStopMemoryFull()
		{
			return "Trend_StopMemoryFull";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendStopTrigger()
		{
			return "Trend_StopTrigger";
		}

		[DtmFunctionAttribute("Parametername für Gerätetrend abhängig vom Sensortyp zurückgeben")]
		[UsedVariables("")]
		[UsedFunctions("")]
		public override string GetParNameTrendRecordedValues()
		{
			return "Trend_RecordedValues";
		}
		#endregion
		#endregion

		#region HART out mode

		[DtmFunctionAttribute("Prüft ob das Gerät im HART Standard-Betrieb (Adresse!= 0) arbeitet")]
		[UsedVariables("AnalogChannel2_LoopCurrentMode")]              
		[UsedFunctions("")]
		public bool CheckHartStandardOut2P3(DtmMethodArgument arg)
		{
			bool ret = false;
			// True for any non-zero loop current mode, not only 1. For the same variable this is
			// the exact complement of CheckHartMultidropOut2P3.
			if (arg.Variables.GetVariable("AnalogChannel2_LoopCurrentMode").ValueInt != 0)
				ret = true;

			return ret;
		}

		[DtmFunctionAttribute("Prüft ob das Gerät im HART Multidrop-Betrieb (Adresse== 0) arbeitet")]
		[UsedVariables("AnalogChannel2_LoopCurrentMode")]              
		[UsedFunctions("")]
		public bool CheckHartMultidropOut2P3(DtmMethodArgument arg)
		{
			bool ret = false;
			// True only for mode 0. Because both checks read the same variable, exactly one of the
			// pair holds at any time.
			if (arg.Variables.GetVariable("AnalogChannel2_LoopCurrentMode").ValueInt == 0)
				ret = true;

			return ret;
		}
		#endregion

		#region VVO3 device state modifications

		[DtmFunctionAttribute("Prüft ob das Gerät den VVO3 Parameter #5 unterstützt")]
		[UsedFunctions("IsHart,IsFlex")]
		[UsedVariables("")]
		public override bool HartDeviceStateVvo3ParameterSupported(DtmMethodArgument arg)
		{
			// Only HART devices whose type id decodes as flex return true. The nested ifs amount
			// to IsHart && IsFlex, with IsFlex evaluated only for HART devices.
			if (IsHart(arg))
				if (IsFlex(arg.Context.DeviceTypeId))
					return true;
				else
					return false;
			else
				return false;
		}

		#endregion

	}
}
