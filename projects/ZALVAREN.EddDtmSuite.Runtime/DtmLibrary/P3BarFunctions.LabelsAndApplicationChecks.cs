/*
 * Maps device variables and the device type id onto UI label resource ids and onto visibility or
 * capability flags for a pressure transmitter DTM. Every method reads its inputs from
 * arg.Variables or arg.Context each time it is called, so each result follows the current values
 * and nothing is kept between calls. The label methods switch on the
 * ApplicationConfigPressure_ActiveApplication code and then refine that choice with
 * IsDistanceUnit, IsElDif or IsDif. The bool predicates build on one another. IsDif and IsElDif
 * feed IsDifOrEldif and IsNotDifOrEldif, which in turn gate IsBarIdFlow and IsBarIdPressure.
 * IsBarRevision3 gates several of the later visibility checks.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public partial class P3BarFunctions : P3Functions
	{
		#region Public Methods and Operators
		/// <summary>
		/// Any HART bus type returns "11", whatever the application. PROFIBUS and FF pick an id
		/// from the active application code. Other bus types, and application codes outside 0–6,
		/// keep the initial "0".
		/// </summary>
		[DtmFunction(@"Label für den physikalischen Messwert")]
		[UsedFunctions(@"IsElDif,IsDif,IsDistanceUnit")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		public string SetLabelValueLinPercent(DtmMethodArgument arg)
		{
			// Both sensor flags are computed before the bus switch, even on the HART path that
			// never uses them. So the slave-active variable is read on every call.
			bool elDif = this.IsElDif(arg);
			bool dif = this.IsDif(arg);
			string result = "0";

			// Only BusType is taken from the parsed device type id here.
			ZalvarenSubDeviceId busAdress = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			switch (busAdress.BusType)
			{
				// für Hart und Hart FB links gleich
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					result = "11";
					break;

				// für PROFIBUS und FF gleich
				case ZalvarenSubDeviceId.BusTypes.pb:
				case ZalvarenSubDeviceId.BusTypes.ff:
					// This nested switch has no default. An application code with no case leaves
					// result at "0" for PROFIBUS and FF devices.
					switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
					{
						case 0:
							result = "editorA_sId_140207_085835";
							break;
						case 4:
							result = "editorA_sId_131030_142039";
							break;
						case 1:
							result = "editorA_sId_131030_141517";
							break;
						case 3:
							result = "editorA_sId_140123_081626";
							break;
						case 5:
							// With either kind of differential sensor, application 5 shares
							// application 1's id. A single-sensor device gets a separate id.
							if (elDif || dif)
							{
								result = "editorA_sId_131030_141517";
							}
							else
							{
								result = "editorA_sId_131030_140349";
							}

							break;
						case 6:
							result = "editorA_sId_131030_141023";
							break;
						case 2:
							// The distance unit check comes first. With a distance unit,
							// application 2 returns application 6's id, whatever the sensor type.
							// Only without one does the sensor type choose between the application
							// 1 id and the single-sensor id.
							if (this.IsDistanceUnit(arg))
							{
								result = "editorA_sId_131030_141023";
							}
							else
							{
								if (elDif || dif)
								{
									result = "editorA_sId_131030_141517";
								}
								else
								{
									result = "editorA_sId_131030_140349";
								}
							}

							break;
					}

					break;
			}

			return result;
		}

		/// <summary>
		/// Applications 1 and 5 share one id. Application 2 takes application 6's id only when a
		/// distance unit is selected, and otherwise an editorB-prefixed id. Unlisted codes return
		/// "0". The bus type plays no part here.
		/// </summary>
		[DtmFunction(@"Label für den physikalischen Wert des oberen Abgleichpunkts")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsDistanceUnit")]
		public string SetLabelIdPeak(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
					result = "editorA_sId_130611_140612";
					break;
				case 1:
				case 5:
					result = "editorA_sId_130611_140627";
					break;
				case 4:
					result = "editorA_sId_130925_075336";
					break;
				case 3:
					result = "editorA_sId_130925_075800";
					break;
				case 6:
					result = "editorA_sId_130708_113843";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130708_113843";
					}
					else
					{
						result = "editorB_sId_130604_155335";
					}

					break;
			}

			return result;
		}
		/// <summary>
		/// Uses the same case grouping as SetLabelIdPeak, including the distance-unit rule for
		/// application 2, but returns its own set of ids.
		/// </summary>
		[DtmFunction(@"Label für den physikalischen Wert des oberen Abgleichpunkts")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsElDif,IsDistanceUnit")]
		public string SetLabelIdPeakActual(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
					result = "editorA_sId_130611_140830";
					break;
				case 1:
				case 5:
					result = "editorA_sId_130611_140846";
					break;
				case 4:
					result = "editorA_sId_130924_160428";
					break;
				case 3:
					result = "editorA_sId_130924_160610";
					break;
				case 6:
					result = "editorA_sId_130322_161050";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130322_161050";
					}
					else
					{
						result = "editorA_sId_130611_140815";
					}

					break;
			}

			return result;
		}

		/// <summary>
		/// Applications 0, 1 and 5 share one id, and application 2 also uses it unless a distance
		/// unit is selected. Example: a HART device with application 2 and unit code 44 makes
		/// IsDistanceUnit true, so it returns the same id as application 6.
		/// </summary>
		[DtmFunction(@"Label für den physikalischen Wert des oberen Abgleichpunkts")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsDistanceUnit")]
		public string SetAdjustLabelIdMaxPhys(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
				case 1:
				case 5:
					result = "editorA_sId_46";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130611_103650";
					}
					else
					{
						result = "editorA_sId_46";
					}

					break;
				case 3:
					result = "editorA_sId_130605_133108";
					break;
				case 4:
					result = "editorA_sId_130527_103738";
					break;
				case 6:
					result = "editorA_sId_130611_103650";
					break;
			}

			return result;
		}

		/// <summary>
		/// Counterpart of SetAdjustLabelIdMaxPhys for the lower point, with the same case grouping
		/// and the same distance-unit rule.
		/// </summary>
		[DtmFunction(@"Label für den physikalischen Wert des unteren Abgleichpunkts")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsDistanceUnit")]
		public string SetAdjustLabelIdMinPhys(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
				case 1:
				case 5:
					result = "editorA_sId_47";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130611_103304";
					}
					else
					{
						result = "editorA_sId_47";
					}

					break;
				case 3:
					result = "editorA_sId_130605_133539";
					break;
				case 4:
					result = "editorA_sId_130527_105550";
					break;
				case 6:
					result = "editorA_sId_130611_103304";
					break;
			}

			return result;
		}
		/// <summary>
		/// Returns the same ids as SetAdjustLabelIdMaxPhys for applications 2, 3 and 6.
		/// Applications 0, 1/5 and 4 get ids of their own. Unlisted codes return "0".
		/// </summary>
		[DtmFunction(@"Label für den max. physikalischen Wert des Schleppzeigers")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsDistanceUnit")]
		public string SetMinMaxMaxPhysLabelId(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
					result = "editorA_sId_130611_142739";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130611_103650";
					}
					else
					{
						result = "editorA_sId_46";
					}

					break;
				case 1:
				case 5:
					result = "editorA_sId_130611_142833";
					break;
				case 3:
					result = "editorA_sId_130605_133108";
					break;
				case 4:
					result = "editorA_sId_130605_133406";
					break;
				case 6:
					result = "editorA_sId_130611_103650";
					break;
			}

			return result;
		}
		/// <summary>
		/// Returns the same ids as SetAdjustLabelIdMinPhys for applications 2, 3 and 6.
		/// Applications 0, 1/5 and 4 get their own ids.
		/// </summary>
		[DtmFunction(@"Label für den min. physikalischen Wert des Schleppzeigers")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsDistanceUnit")]
		public string SetMinMaxMinPhysLabelId(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
					result = "editorA_sId_130611_142931";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130611_103304";
					}
					else
					{
						result = "editorA_sId_47";
					}

					break;
				case 1:
				case 5:
					result = "editorA_sId_130611_142946";
					break;
				case 3:
					result = "editorA_sId_130605_133539";
					break;
				case 4:
					result = "editorA_sId_130605_133554";
					break;
				case 6:
					result = "editorA_sId_130611_103304";
					break;
			}

			return result;
		}
		/// <summary>
		/// Applications 1, 3 and 4 share one id. Application 5 uses that id only when IsElDif is
		/// true. Otherwise it falls back to the editorB id that application 2 uses without a
		/// distance unit. IsDif is not consulted, so a device that is a Dif by type but has no
		/// active slave takes the editorB id.
		/// </summary>
		[DtmFunction(@"Label für das Datum min. physikalischen Wert des Schleppzeigers")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsDistanceUnit,IsElDif")]
		public string SetMinMaxMinTimeLabelId(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
					result = "editorA_sId_130611_143101";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130611_103434";
					}
					else
					{
						result = "editorB_sId_130604_162859";
					}

					break;
				case 1:
				case 3:
				case 4:
					result = "editorA_sId_130611_143116";
					break;
				// Example: application 5 with SensorSystemConfig_IsSlaveActive = 1 returns the
				// same id as application 1. Any other slave value returns the editorB id.
				case 5:
					if (this.IsElDif(arg))
					{
						result = "editorA_sId_130611_143116";
					}
					else
					{
						result = "editorB_sId_130604_162859";
					}

					break;
				case 6:
					result = "editorA_sId_130611_103434";
					break;
			}

			return result;
		}

		/// <summary>
		/// Counterpart of SetMinMaxMinTimeLabelId for the maximum, with the same grouping.
		/// Application 5 again depends only on IsElDif.
		/// </summary>
		[DtmFunction(@"Label für das Datum max. physikalischen Wert des Schleppzeigers")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsDistanceUnit,IsElDif")]
		public string SetMinMaxMaxTimeLabelId(DtmMethodArgument arg)
		{
			string result = "0";

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
					result = "editorA_sId_130611_143215";
					break;
				case 2:
					if (this.IsDistanceUnit(arg))
					{
						result = "editorA_sId_130611_103601";
					}
					else
					{
						result = "editorB_sId_130604_162929";
					}

					break;
				case 1:
				case 3:
				case 4:
					result = "editorA_sId_130611_143229";
					break;
				case 5:
					if (this.IsElDif(arg))
					{
						result = "editorA_sId_130611_143229";
					}
					else
					{
						result = "editorB_sId_130604_162929";
					}

					break;
				case 6:
					result = "editorA_sId_130611_103601";
					break;
			}

			return result;
		}

		/// <summary>
		/// True only when SensorSystemConfig_IsSlaveActive is exactly 1. Every other integer, such
		/// as 0 or 2, gives false.
		/// </summary>
		[DtmFunctionAttribute(@"Werden für die Differenzdruckmessung zwei Sensoren verwendet?")]
		[UsedVariables(@"SensorSystemConfig_IsSlaveActive")]
		[UsedFunctions(@"")]
		public bool IsElDif(DtmMethodArgument arg)
		{
			bool result = false;

			if (arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueInt == 1)
			{
				result = true;
			}

			return result;
		}

		[DtmFunctionAttribute(@"Werden für die Differenzdruckmessung zwei Sensoren verwendet?")]
		[UsedFunctions(@"IsElDif")]
		[UsedVariables(@"")]
		public bool IsNotElDif(DtmMethodArgument arg)
		{
			return !this.IsElDif(arg);
		}

		/// <summary>
		/// Decided from the device type id string alone, with no variable read. The five listed ids
		/// return true. Every other id returns false, and so does null, because a C# string switch
		/// matches no case for null.
		/// </summary>
		[DtmFunctionAttribute(@"Gerätetyp Dif")]
		[UsedVariables(@"")]
		[UsedFunctions(@"")]
		public bool IsDif(DtmMethodArgument arg)
		{
			switch (arg.Context.DeviceTypeId)
			{
				case "80180":
				case "81180":
				case "81181":
				case "82180":
				case "84180":
					return true;
			}
			return false;
		}

		[DtmFunctionAttribute(@"Gerätetyp Dif")]
		[UsedFunctions(@"IsDif")]
		[UsedVariables(@"")]
		public bool IsNotDif(DtmMethodArgument arg)
		{
			return !this.IsDif(arg);
		}

		[DtmFunctionAttribute(@"mechanischer oder elektronischer Dif Sensor")]
		[UsedFunctions(@"IsDif,IsElDif")]
		[UsedVariables(@"")]
		public bool IsDifOrEldif(DtmMethodArgument arg)
		{
			// Short-circuits: IsElDif, and so the slave variable read, is skipped when the device
			// type is already a Dif.
			return this.IsDif(arg) || this.IsElDif(arg);
		}

		[DtmFunctionAttribute(@"mechanischer oder elektronischer Dif Sensor")]
		[UsedFunctions(@"IsDif,IsElDif")]
		[UsedVariables(@"")]
		public bool IsNotDifOrEldif(DtmMethodArgument arg)
		{
			// Equivalent by De Morgan to the negation of IsDifOrEldif. IsElDif is evaluated only
			// when IsDif is false.
			return !this.IsDif(arg) && !this.IsElDif(arg);
		}

		/// <summary>
		/// True only when SensorSystemTopology_IsBarometerConnected is exactly 1.
		/// </summary>
		[DtmFunctionAttribute(@"El. Differenzdruck nicht möglich bei Klimakompensierte Druckmesszelle")] 
		[UsedFunctions(@"")]
		[UsedVariables(@"SensorSystemTopology_IsBarometerConnected")]
		public bool IsBarometerConnected(DtmMethodArgument arg)
		{
			bool result = false;

			if (arg.Variables.GetVariable("SensorSystemTopology_IsBarometerConnected").ValueInt == 1)
			{
				result = true;
			}


			return result;
		}

		/// <summary>
		/// Starts from true. It returns false only when all of these hold: there is no differential
		/// sensor of either kind, IsOnline is true, and the master type is 81, 82 or 83. Offline,
		/// or with a Dif or an active slave, it stays true whatever the type.
		/// </summary>
		[DtmFunctionAttribute(@"Gerätetyp Bar 81 oder Bar 82 (nur im Online-Mode) ")]
		[UsedFunctions(@"IsOnline,IsNotDifOrEldif")]
		[UsedVariables(@"SensorSystemInfoMaster_Type")]
		public bool IsBarIdFlow(DtmMethodArgument arg)
		{
			bool result = true;

			if (this.IsNotDifOrEldif(arg))
			{
				if (this.IsOnline(arg))
				{
					// Each comparison fetches the variable again, so up to three reads happen in
					// order 81, 82, 83.
					if (arg.Variables.GetVariable("SensorSystemInfoMaster_Type").ValueInt == 81 ||
						arg.Variables.GetVariable("SensorSystemInfoMaster_Type").ValueInt == 82 ||
						arg.Variables.GetVariable("SensorSystemInfoMaster_Type").ValueInt == 83)
					{
						return false;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Unlike IsBarIdFlow, this starts from false, so any Dif or slave setup returns false. A
		/// single-sensor setup is true unless it is online with master type 86 or 87. Example: type
		/// 86 offline gives true, and type 86 online gives false.
		/// </summary>
		[DtmFunctionAttribute(@"Gerätetyp Bar 86 oder Bar 87 (nur im Online-Mode) ")]
		[UsedFunctions(@"IsOnline,IsNotDifOrEldif")]
		[UsedVariables(@"SensorSystemInfoMaster_Type")]
		public bool IsBarIdPressure(DtmMethodArgument arg)
		{
			bool result = false;

			if (this.IsNotDifOrEldif(arg))
			{
				result = true;

				if (this.IsOnline(arg))
				{
					if (arg.Variables.GetVariable("SensorSystemInfoMaster_Type").ValueInt == 86 ||
						arg.Variables.GetVariable("SensorSystemInfoMaster_Type").ValueInt == 87)
					{
						return false;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Each bus family checks its own set of unit codes against DeviceUnits_PhysicalValueUnit.
		/// A code from the other family's list gives false; for example, 1010 on a HART device
		/// gives false.
		/// </summary>
		[DtmFunctionAttribute(@"Distanzeinheit ausgewählt")]
		[UsedVariables(@"DeviceUnits_PhysicalValueUnit")]
		[UsedFunctions(@"")]
		public bool IsDistanceUnit(DtmMethodArgument arg)
		{
			bool result = false;

			ZalvarenSubDeviceId busAdress = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			switch (busAdress.BusType)
			{
				// für Hart und Hart FB links gleich
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					
					switch (arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt)
					{
						case 44:
						case 45:
						case 47:
						case 48:
						case 49:
							result = true;
							break;

						default:
							break;
					}

					break;

				// für PROFIBUS und FF gleich
				default:
					switch (arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt)
					{
						case 1010:
						case 1012:
						case 1013:
						case 1018:
						case 1019:
							result = true;
							break;

						default:
							break;
					}

					break;
			}

			return result;
		}
		/// <summary>
		/// Chooses a minimum composite firmware version from the device type id, then compares it
		/// with the Composite of a DeviceVersionInfo built from the raw FirmwareVersion integer. An
		/// equal value counts as met.
		/// </summary>
		[DtmFunctionAttribute(@"Funktionserweiterungen für Bar implementiert")]
		[UsedVariables(@"FirmwareVersion")]
		[UsedFunctions(@"")]
		public bool IsBarRevision3(DtmMethodArgument arg)
		{
			// This initial threshold also applies to every device type id that is not listed
			// below, as well as to 50180 and 51180. Only 51181, 52180 and 54180 lower it to
			// 1010001.
			int idDevDevVersion = 1020001;

			switch (arg.Context.DeviceTypeId)
			{
				case "50180":
				case "51180":
					idDevDevVersion = 1020001;
					break;
					
				case "51181":
					idDevDevVersion = 1010001;
					break;

				case "52180":
					idDevDevVersion = 1010001;
					break;

				case "54180":
					idDevDevVersion = 1010001;
					break;
			}


			DeviceVersionInfo deviceVersion= new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueInt, true);

			return deviceVersion.Composite >= idDevDevVersion;
		}

		[DtmFunctionAttribute(@"Elektroniktausch existiert für diesen Device-Type")]
		[UsedVariables(@"")]
		[UsedFunctions(@"")]
		public override bool HardwareExchangeSupported(DtmContext context)
		{
			// Depends only on the vendor setting in the context. No device variable is read.
			return context.DtmVendor.HardwareExchangeFunction;
		}

		[DtmFunctionAttribute(@"Prozessdruckmessung")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsPressureApplication(DtmMethodArgument arg)
		{
			// The raw integer is cast to Application without a range check. A C# enum cast does
			// not throw, so an undefined code simply compares unequal. The other Is…Application
			// methods below behave the same way.
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			return application == Application.Pressure;
		}

		[DtmFunctionAttribute(@"Differenzdruckmessung")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsDiffPressureApplication(DtmMethodArgument arg)
		{
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			return application == Application.DiffPressure;
		}

		[DtmFunctionAttribute(@"Füllstandmessung")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		public bool IsLevelApplication(DtmMethodArgument arg)
		{
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			return application == Application.Level;
		}

		[DtmFunctionAttribute(@"Dichtemessung")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsDensityApplication(DtmMethodArgument arg)
		{
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			return application == Application.Density;
		}

		[DtmFunctionAttribute(@"Dichtemessung")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsInterfaceApplication(DtmMethodArgument arg)
		{
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			return application == Application.Interface;
		}

		[DtmFunctionAttribute(@"Durchflussmessung:Massflow")]
		[UsedVariables(@"FlowUnitGroupSel")]
		[UsedFunctions(@"")]
		public bool IsFlowMassFlow(DtmMethodArgument arg)
		{
			// True only when FlowUnitGroupSel is 8. IsFlowVolumeFlow tests for 9, so any other
			// value makes both false.
			int flowUnit = arg.Variables.GetVariable("FlowUnitGroupSel").ValueInt;
			return flowUnit == 8;
		}

		[DtmFunctionAttribute(@"Durchflussmessung:Volumeflow")]
		[UsedVariables(@"FlowUnitGroupSel")]
		[UsedFunctions(@"")]
		public bool IsFlowVolumeFlow(DtmMethodArgument arg)
		{
			int flowUnit = arg.Variables.GetVariable("FlowUnitGroupSel").ValueInt;
			return flowUnit == 9;
		}

		[DtmFunctionAttribute(@"Durchflussmessung")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsFlowApplication(DtmMethodArgument arg)
		{
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			return application == Application.Flow;
		}

		[DtmFunctionAttribute(@"Durchflussmessung mit Differenzdrucksensor (mechanischer oder elektronischer Diff Sensor)")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsElDif,IsDif")]
		public bool IsFlowApplicationWithDifferentialSensor(DtmMethodArgument arg)
		{
			// Both sensor flags are computed before the application test, so the slave variable is
			// read even when the application is not Flow.
			bool elDif = this.IsElDif(arg);
			bool dif = this.IsDif(arg);

			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			return application == Application.Flow && (elDif || dif);
		}

		[DtmFunctionAttribute(@"Durchflussmessung mit Einfachsensor")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsElDif,IsDif")]
		public bool IsFlowApplicationWithSingleSensor(DtmMethodArgument arg)
		{
			bool elDif = this.IsElDif(arg);
			bool dif = this.IsDif(arg);

			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			// When the application is Flow, exactly one of this method and
			// IsFlowApplicationWithDifferentialSensor is true. For any other application, both are
			// false.
			return application == Application.Flow && !elDif && !dif;
		}

		[DtmFunctionAttribute(@"Anwendung Füllstand oder Druck oder Differenzdruck")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		public bool IsLevelOrPressureOrDiffPressureApplication(DtmMethodArgument arg)
		{
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;
			// Besides the three applications in the method name, DensityCompHeight also returns
			// true. Every other value, including undefined codes, returns false.
			switch (application)
			{
				case Application.Level:
				case Application.Pressure:
				case Application.DiffPressure:
				case Application.DensityCompHeight:
					return true;
			}
			return false;
		}

		[DtmFunctionAttribute(@"Dichte kompensierte Füllstandmessung")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsDensityCompHeightApplication(DtmMethodArgument arg)
		{
			Application application = (Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

			return application == Application.DensityCompHeight;
		}

		/// <summary>
		/// The Dif check takes precedence over sensorType, so any Dif device returns 2. Otherwise
		/// types 81–83 give 0 and types 86–87 give 1. Any other type, such as 85, also gives 0
		/// through the initial value.
		/// </summary>
		[DtmFunctionAttribute(@"Unterscheidung Druckmessumformer/Hängedruckmessumformer")]
		[UsedVariables(@"")]
		[UsedFunctions(@"IsDif")]
		public int PictureSensorType(DtmMethodArgument arg, int sensorType)
		{
			int result = 0;

			if (this.IsDif(arg))
			{
				result = 2;
			}
			else
			{
				switch (sensorType)
				{
					case 81:
					case 82:
					case 83:
						result = 0;
						break;

					case 86:
					case 87:
						result = 1;
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Requires application code 5 and LinearisationTypeSel 9 or 10. Any other combination is
		/// false.
		/// </summary>
		[DtmFunctionAttribute(@"Bei Anwendung Durchfluss und Linearisierung bidirektional Strom-Ausgangskennlinie von -100 ...+100%")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication,LinearisationTypeSel")]
		[UsedFunctions(@"")]
		public bool IsFlowBidirectional(DtmMethodArgument arg)
		{
			bool result = false;

			if (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
			{
				if (arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 9 ||
					arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 10)
				{
					result = true;
				}
			}

			return result;
		}

		[DtmFunctionAttribute(@"Bei Anwendung Durchfluss und Linearisierung bidirektional Strom-Ausgangskennlinie von -100 ...+100%")]
		[UsedVariables(@"")]
		[UsedFunctions(@"IsFlowBidirectional")]
		public bool IsNotFlowBidirectional(DtmMethodArgument arg)
		{
			return !this.IsFlowBidirectional(arg);
		}

		/// <summary>
		/// Codes 3, 4 and 6 give true. Codes 0, 1, 2 and 5 give false explicitly, and unlisted
		/// codes give false through the initial value.
		/// </summary>
		[DtmFunctionAttribute(@"HART/FB Channel: Differenzdruck anzeigen")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool ChannelDiffPressureVisible(DtmMethodArgument arg)
		{
			bool result = false;

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 3:
				case 4:
				case 6:
					result = true;
					break;
				case 0:
				case 1:
				case 2:
				case 5:
					result = false;
					break;
			}

			return result;
		}

		[DtmFunctionAttribute(@"Seriennummer des Slave-Gerätes anzeigen")]
		[UsedVariables(@"SensorSystemConfig_IsSlaveActive")]
		[UsedFunctions(@"")]
		public bool SerialNumberSlaveVisible(DtmMethodArgument arg)
		{
			// Applies the same test as IsElDif, reading the variable directly instead of calling
			// it.
			return arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueInt == 1;
		}

		/// <summary>
		/// 2. Displaywert anzeigen
		/// </summary>
		[DtmFunctionAttribute(@"2. Displaywert anzeigen")]
		[UsedVariables(@"DisplayConfig_PictureSelection")]
		[UsedFunctions(@"")]
		public override bool DisplayValue2Visible(DtmMethodArgument arg)
		{
			// True only when DisplayConfig_PictureSelection equals 10003.
			return arg.Variables.GetVariable("DisplayConfig_PictureSelection").ValueInt == 10003;
		}
		/// <summary>
		/// Looks only at the device type id, not at the bus type. 50180 and 80180 return false, and
		/// every other id returns true.
		/// </summary>
		[DtmFunctionAttribute(@"Gerät ohne HART")]
		[UsedVariables(@"")]
		[UsedFunctions(@"")]
		public bool HartVisible(DtmMethodArgument arg)
		{
			// 50180 or 80180 -> bei PB über HART/FB Variablen
			if (arg.Context.DeviceTypeId == "50180" || arg.Context.DeviceTypeId == "80180")
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	
		/// <summary>
		/// This method and the three that follow are virtual conjunctions of other predicates.
		/// Because &amp;&amp; short-circuits, later predicates run only while the earlier ones
		/// hold. Overrides can change any of them on its own.
		/// </summary>
		[DtmFunctionAttribute(@"Service-Schleppzeiger anzeigen")]
		[UsedVariables(@"")]
		[UsedFunctions(@"IsZalvarenService,HartVisible")]
		public virtual bool ServiceMinMaxValueTimeVisible(DtmMethodArgument arg)
		{
			return this.IsZalvarenService(arg) && this.HartVisible(arg);
		}

		[DtmFunctionAttribute(@"Datum/Zeit für Schleppzeiger anzeigen")]
		[UsedVariables(@"")]
		[UsedFunctions(@"StaticPressureVisible,HartVisible")]
		public virtual bool UserMinMaxStaticPressureTimeVisible(DtmMethodArgument arg)
		{
			return this.StaticPressureVisible(arg) && this.HartVisible(arg);
		}

		[DtmFunctionAttribute(@"Schleppzeiger Statischer Druck nur im Service-Mode anzeigen")]
		[UsedVariables(@"")]
		[UsedFunctions(@"IsZalvarenService,StaticPressureVisible")]
		public virtual bool ServiceMinMaxStaticPressureVisible(DtmMethodArgument arg)
		{
			return this.IsZalvarenService(arg) && this.StaticPressureVisible(arg);
		}

		[DtmFunctionAttribute(@"Schleppzeiger Statischer Druck nur im Service-Mode und bei HART-Geräten mit HART anzeigen")]
		[UsedVariables(@"")]
		[UsedFunctions(@"IsZalvarenService,StaticPressureVisible,HartVisible")]
		public virtual bool ServiceMinMaxStaticPressureTimeVisible(DtmMethodArgument arg)
		{
			return this.IsZalvarenService(arg) && this.StaticPressureVisible(arg) && this.HartVisible(arg);
		}

		/// <summary>
		/// HART bus types are visible except for ids 50180 and 80180. PROFIBUS is always visible
		/// and FF never is. Any other bus type keeps the initial true. Unlike HartVisible, 50180 or
		/// 80180 on a PROFIBUS bus type returns true here.
		/// </summary>
		[DtmFunctionAttribute(@"Gerät ohne HART")]
		[UsedVariables(@"")]
		[UsedFunctions(@"")]
		public bool DeviceTypeVisible(DtmMethodArgument arg)
		{
			bool result = true;

			ZalvarenSubDeviceId busAdress = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			switch (busAdress.BusType)
			{
				// für Hart und Hart FB links gleich
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					// 50180 or 80180 -> bei PB über HART/FB Variablen
					if (arg.Context.DeviceTypeId == "50180" || arg.Context.DeviceTypeId == "80180")
					{
						result = false;
					}
					break;

				case ZalvarenSubDeviceId.BusTypes.pb:
					result = true;
					break;

				case ZalvarenSubDeviceId.BusTypes.ff:
					result = false;
					break;
			}

			return result;
		}

		/// <summary>
		/// Returns the negation of IsDif, so it depends on the device type id alone and not on the
		/// slave variable.
		/// </summary>
		[DtmFunctionAttribute(@"Seite Anwendung: CheckBox für Slave-Sensor nicht bei Dif-Sensor anzeigen")]
		[UsedVariables(@"")]
		[UsedFunctions(@"IsDif")]
		public bool IsSlaveActiveVisible(DtmMethodArgument arg)
		{
			return !this.IsDif(arg);
		}

		/// <summary>
		/// All four conditions must hold: the firmware meets the IsBarRevision3 threshold, a slave
		/// is active, the master type is not 85, and the measuring principle is 2. Evaluation runs
		/// left to right and stops at the first false, so later variable reads are skipped.
		/// </summary>
		[DtmFunctionAttribute(@"Anwendungslist: Anwendung Dichtekompensierte Füllstandmessung möglich")]
		[UsedVariables(@"SensorSystemInfoMaster_Type,SensorSystemInfoMaster_MeasuringPrinciple")]
		[UsedFunctions(@"IsBarRevision3,IsElDif")]
		public bool IsAppDensityCompHeightVisible(DtmMethodArgument arg)
		{
			bool result = false;

			if (this.IsBarRevision3(arg) && this.IsElDif(arg) && arg.Variables.GetVariable("SensorSystemInfoMaster_Type").ValueInt != 85 && arg.Variables.GetVariable("SensorSystemInfoMaster_MeasuringPrinciple").ValueInt == 2)
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// True for codes 0 and 1 only. Codes 2–6 and unlisted codes give false.
		/// </summary>
		[DtmFunctionAttribute(@"Seite Abgleich: Zero/Span anzeigen")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsZeroSpanVisible(DtmMethodArgument arg)
		{
			bool result = false;

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
				case 1:
					result = true;
					break;

				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
					result = false;
					break;
			}

			return result;
		}

		/// <summary>
		/// Among codes 0–6 this is the complement of IsZeroSpanVisible, except for code 5, where
		/// both are false.
		/// </summary>
		[DtmFunctionAttribute(@"Seite Abgleich: Min/Max anzeigen")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsMinMaxPercentVisible(DtmMethodArgument arg)
		{
			bool result = false;

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
				case 1:
				case 5:
					result = false;
					break;


				case 2:
				case 3:
				case 4:
				case 6:
					result = true;
					break;
			}

			return result;
		}

		/// <summary>
		/// Differs from IsMinMaxPercentVisible only at code 5, where this one is true. Unlisted
		/// codes give false.
		/// </summary>
		[DtmFunctionAttribute(@"Seite Abgleich: Min/Max anzeigen")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool IsMinMaxPhysicalVisible(DtmMethodArgument arg)
		{
			bool result = false;

			switch (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
			{
				case 0:
				case 1:
					result = false;
					break;


				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
					result = true;
					break;
			}

			return result;
		}

		/// <summary>
		/// Hidden only when IsBarRevision3 holds and the application code is 4. The firmware check
		/// runs first, and the application variable is read only if it passes.
		/// </summary>
		[DtmFunctionAttribute(@"Param 'OffsetCustomerValue' wird bei Trennschicht ab der Revision 3 nicht mehr angezeigt")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"IsBarRevision3")]
		public bool OffsetCustomerValueVisible(DtmMethodArgument arg)
		{
			bool result = true;

			if (this.IsBarRevision3(arg) && arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 4)
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// True only for application code 5. Any other value, including unlisted codes, gives
		/// false.
		/// </summary>
		[DtmFunctionAttribute(@"gibt an ob die Seite Wirkdruckgeberkennwerte, Summenzähler 1,2 sichtbar ist")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication")]
		[UsedFunctions(@"")]
		public bool FlowApplicationVisible(DtmMethodArgument arg)
		{
			bool result = false;

			if (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Needs application code 5 and LinearisationTypeSel 3 or 10. Code 10 also satisfies
		/// IsFlowBidirectional. Code 9 satisfies only that method, and code 3 satisfies only this
		/// one.
		/// </summary>
		[DtmFunctionAttribute(@"gibt an ob die Seite Schleichmengenunterdrückung sichtbar ist")]
		[UsedVariables(@"ApplicationConfigPressure_ActiveApplication,LinearisationTypeSel")]
		[UsedFunctions(@"")]
		public bool LowFlowSuppressionVisible(DtmMethodArgument arg)
		{
			bool result = false;

			if (arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
			{
				// The linearisation type is read only once the application matches, so other
				// applications never touch it.
				int linearType = arg.Variables.GetVariable("LinearisationTypeSel").ValueInt;

				if (linearType == 3 || linearType == 10)
				{
					result = true;
				}
			}

			return result;
		}
	}
	#endregion
}
