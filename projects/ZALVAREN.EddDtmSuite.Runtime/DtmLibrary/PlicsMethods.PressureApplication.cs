/*
 * Editor callbacks for a pressure device: post-edit and post-read handlers, visibility and label
 * predicates, unit selection lists, an online offset calculation and a density validator. They
 * keep ApplicationType, DeviceUnit, the bus-specific secondary-value units and ApplUnitSel
 * consistent. Many methods build a ZalvarenSubDeviceId from the context's device type id and
 * branch on its bus type and measuring type. State is shared only through named variables in
 * arg.Variables. PostEditSecValueXUnit writes DeviceUnit and then calls PostReadDeviceUnit, which
 * derives ApplUnitSel from it. LevelValueVisible tests DeviceUnit and gates ApplUnitSel, the
 * offset source node and the density limit checks, so DeviceUnit has to be settled before those
 * run.
 */
using System;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public partial class PlicsMethods : DtmMethodsBase
	{
		/// <summary>
		/// Runs after the application type is edited. ApplicationType is written first so that the
		/// test on it further down sees the new value. The linearisation selection is reset when it
		/// is no longer offered, and DeviceUnit and the bus secondary unit are switched to code 7
		/// for a non-zero type that IsLevelApplication accepts. DisplayValueSel is then forced to
		/// 1, and the scaling unit group is rebuilt last.
		/// </summary>
		[UsedFunctions("Linearisierung,SetLinTableValues,IsLevelApplication,SetScalingUnitGroupSel")]
		[DtmFunction("lokale Variable ApplicationType setzen"), UsedVariables("ApplicationType,ApplicationTypeSel,"+
		"LinearisationTypeSel,PaSecondaryValue1Unit,FfSecondaryValue1Unit,"+
		"DeviceUnit,DisplayValueSel")]
		public void PostEditApplicationTypeBar(DtmMethodArgument arg)
		{
			// Application Type setzen
			arg.Variables.GetVariable("ApplicationType").ValueInt = arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;

			// Linearisation List aktualisieren
			SelectionList linList = Linearisierung(arg);
			// The match compares item names with the string value of LinearisationTypeSel. An
			// empty list leaves check false, which forces the reset below.
			bool check = false;
			foreach (SelctionListItem item in linList.Items)
				if (item.Name == arg.Variables.GetVariable("LinearisationTypeSel").ValueStr) { check = true; }

			if (!check) // Wenn die vorhandene Kennlinie nicht mehr in der Liste steht muss die Kennliniennummer geändert werden
			{
				// Falls back to entry 0 and flags it offline-changed, then SetLinTableValues runs
				// for the new selection.
				arg.Variables.GetVariable("LinearisationTypeSel").ValueInt = 0;
				arg.Variables.GetVariable("LinearisationTypeSel").SetOfflineChanged();

				bool bResult = SetLinTableValues( arg);
			}

			// ApplicationType 0 is excluded, so units are switched only for a non-zero type that
			// IsLevelApplication still accepts.
			if (IsLevelApplication(arg) && (arg.Variables.GetVariable("ApplicationType").ValueInt != 0))
			{
				// es wird die umgestellte Patameter, entsprechend des Bustyps, in die Physical DeviceUnit kopiert
				ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
				// Only pb and ff have a bus-specific secondary unit here; other bus types go
				// straight on to DeviceUnit.
				switch(id.BusType)
				{
					case ZalvarenSubDeviceId.BusTypes.pb:
						ChangeVariable("PaSecondaryValue1Unit", "7",arg, arg.ParameterList);
						break;
					case ZalvarenSubDeviceId.BusTypes.ff:
						ChangeVariable("FfSecondaryValue1Unit", "7", arg, arg.ParameterList);
						break;
				}
				ChangeVariable("DeviceUnit", "7",arg, arg.ParameterList);
			}
			
			// Displayvalue umstellen
			if (arg.Variables.GetVariable("DisplayValueSel").ValueInt != 1)
			{
				// A plain value write is paired with SetOfflineChanged, the same pairing used for
				// LinearisationTypeSel above.
				arg.Variables.GetVariable("DisplayValueSel").ValueInt = 1;
				arg.Variables.GetVariable("DisplayValueSel").SetOfflineChanged();
			}

			// Runs after every variable above has been updated.
			SetScalingUnitGroupSel(arg);
		}



		/// <summary>
		/// Runs after a secondary value unit is edited and mirrors it into DeviceUnit. For puls,
		/// son, flex and cap the bus-specific SecondaryValue2Unit is folded onto a representative
		/// code. For the bar types SecondaryValue1Unit is copied unchanged. Cap and the bar types
		/// then call PostReadDeviceUnit so that ApplUnitSel follows the new DeviceUnit.
		/// </summary>
		[UsedFunctions("PostReadDeviceUnit")]
		[DtmFunction("")]
		[UsedVariables("PaSecondaryValue2Unit,FfSecondaryValue2Unit,DeviceUnit,"+
		"PaSecondaryValue1Unit,FfSecondaryValue1Unit")]
		public virtual void PostEditSecValueXUnit(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busType = id.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measType = id.MeasType;
			// Stays empty for bus types other than pb and ff; the null check after GetVariable
			// then decides whether DeviceUnit is written.
			string secUnitStr = "";

			InstanceVariable checkForVariable;

			switch(measType) // switch nach Messart
			{
				case ZalvarenSubDeviceId.MeasuringTypes.puls:
				case ZalvarenSubDeviceId.MeasuringTypes.son:
				case ZalvarenSubDeviceId.MeasuringTypes.flex:
				case ZalvarenSubDeviceId.MeasuringTypes.cap:
					switch(busType) // switch nach Bustyp
					{
						case ZalvarenSubDeviceId.BusTypes.pb:
							secUnitStr = "PaSecondaryValue2Unit";
							break;
						case ZalvarenSubDeviceId.BusTypes.ff:
							secUnitStr = "FfSecondaryValue2Unit";
							break;
					}
					checkForVariable = arg.Variables.GetVariable(secUnitStr);
					if(checkForVariable != null)
					{
						string setUnit = arg.Variables.GetVariable(secUnitStr).ValueStr;
						// Groups of codes collapse onto one code: a stored 48 or 49 becomes 45,
						// and 47 becomes 44. 153 maps to itself, and any other code passes through
						// unchanged because setUnit starts as the stored value.
						switch(arg.Variables.GetVariable(secUnitStr).ValueStr)
						{
							case "45":
							case "48":
							case "49":
								setUnit = "45";
								break;
							case "44":
							case "47":
								setUnit = "44";
								break;
							case "153":
								setUnit = "153";
								break;
						}
						ChangeVariable("DeviceUnit", setUnit, arg, arg.ParameterList);    //device unit auf Weg stellen
					}

					// Only cap re-derives ApplUnitSel here; PostReadDeviceUnit has no case for
					// puls or son, and its flex case does nothing.
					if(measType == ZalvarenSubDeviceId.MeasuringTypes.cap)
						PostReadDeviceUnit(arg);
					break;
				case ZalvarenSubDeviceId.MeasuringTypes.barRel:
				case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
				case ZalvarenSubDeviceId.MeasuringTypes.barDif:
					switch(busType) // switch nach Bustyp
					{
						case ZalvarenSubDeviceId.BusTypes.pb:
							secUnitStr = "PaSecondaryValue1Unit";
							break;
						case ZalvarenSubDeviceId.BusTypes.ff:
							secUnitStr = "FfSecondaryValue1Unit";
							break;
					}
					checkForVariable = arg.Variables.GetVariable(secUnitStr);
					if(checkForVariable != null)
					{
						// Cause is left as postEdit for the rest of this call, including the
						// PostReadDeviceUnit call below.
						arg.Cause = DtmMethodArgument.MethodCause.postEdit; // so that offline change makes the variables SetOfflineChannged
						ChangeVariable("DeviceUnit", arg.Variables.GetVariable(secUnitStr).ValueStr, arg, arg.ParameterList); //unit auf änderung der device unit stellen
					}
					// Runs even when no secondary unit variable was found, so ApplUnitSel is
					// recomputed from whatever DeviceUnit currently holds.
					PostReadDeviceUnit(arg);// for changing application limit values
					break;
			}
		}

		/// <summary>
		/// Follow-up after DeviceUnit is edited, dispatched on measuring type. Puls recomputes
		/// TubeDiameterUnit and cap delegates to postEditDeviceUnitCal. Son, flex and the three bar
		/// types do nothing.
		/// </summary>
		[DtmFunction("")]
		[UsedFunctions("postEditDeviceUnitCal")]
		[UsedVariables("TubeDiameterUnit")]
		public void PostEditDeviceUnit(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busType = id.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measType = id.MeasType;

			switch(measType)
			{
				case ZalvarenSubDeviceId.MeasuringTypes.puls:
					// change TubeDiameterUnit as DeviceUnit
					arg.Cause = DtmMethodArgument.MethodCause.postEdit; // so that offline change makes the variables SetOfflineChannged
					// The new value comes from the TubeDiameterUnit method and is passed as a
					// string, as ChangeVariable takes string values throughout this class.
					ChangeVariable("TubeDiameterUnit", TubeDiameterUnit(arg).ToString(), arg, arg.ParameterList);
					break;

				case ZalvarenSubDeviceId.MeasuringTypes.son:
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
					break;

				case ZalvarenSubDeviceId.MeasuringTypes.cap:
					postEditDeviceUnitCal(arg);
					break;

				case ZalvarenSubDeviceId.MeasuringTypes.barRel:
					break;

				case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
					break;

				case ZalvarenSubDeviceId.MeasuringTypes.barDif:
					break;
			}
		}

		/// <summary>
		/// Derives DeviceUnit for the bar types and ApplUnitSel for bar and cap types. Values are
		/// written with status allDataLoaded rather than SetOfflineChanged, so they count as loaded
		/// data, not as user edits.
		/// </summary>
		[UsedFunctions("LevelValueVisible")]
		[DtmFunction("")]
		[UsedVariables("PaSecondaryValue1Unit,DeviceUnit,FfSecondaryValue1Unit,ApplUnitSel")]
		public virtual void PostReadDeviceUnit(DtmMethodArgument arg)
		{
			ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busType = id.BusType;
			ZalvarenSubDeviceId.MeasuringTypes measType = id.MeasType;

			switch(measType)
			{
				case ZalvarenSubDeviceId.MeasuringTypes.barRel:
				case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
				case ZalvarenSubDeviceId.MeasuringTypes.barDif:
				{
					// Um die DTM-interene Anzeigeeinheit huebsch zu halten  
					// anpassung der Einheiten, und es wird der ausgelesene Prozeßwert passend beschrieben
					switch(busType)
					{
						case ZalvarenSubDeviceId.BusTypes.pb:
							// Four codes are remapped: 47 to 44, 3 to 6, 10 to 7 and 9 to 8. Any
							// other code is copied unchanged, so 45 stays 45. The ff branch below
							// uses the same table.
							switch(arg.Variables.GetVariable("PaSecondaryValue1Unit").ValueInt)
							{
								case 47:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 44;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								case 3:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 6;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								case 10:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 7;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								case 9:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 8;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								default:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("PaSecondaryValue1Unit").ValueInt;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;	//ohne setfetch nicht auf gerät schreiben
									break;
							}
							break;
						case ZalvarenSubDeviceId.BusTypes.ff:
							switch(arg.Variables.GetVariable("FfSecondaryValue1Unit").ValueInt)
							{
								case 47:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 44;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								case 3:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 6;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								case 10:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 7;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								case 9:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = 8;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
									break;
								default:
									arg.Variables.GetVariable("DeviceUnit").ValueInt = arg.Variables.GetVariable("FfSecondaryValue1Unit").ValueInt;
									arg.Variables.GetVariable("DeviceUnit").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;	//ohne setfetch nicht auf gerät schreiben
									break;
							}
							break;
					}

					// ApplUnitSel follows the DeviceUnit just written: 4 when LevelValueVisible
					// accepts it, otherwise 0. For example, a secondary unit of 47 gives
					// DeviceUnit 44, which LevelValueVisible accepts, so ApplUnitSel becomes 4.
					InstanceVariables vars = arg.Variables;
					if(LevelValueVisible(vars) == true)
					{
						InstanceVariable x ;
						x = arg.Variables.GetVariable("ApplUnitSel");
						x.ValueInt = 4;
						x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					else
					{
						InstanceVariable x ;
						x = arg.Variables.GetVariable("ApplUnitSel");
						x.ValueInt = 0;
						x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
				}
					break;

				case ZalvarenSubDeviceId.MeasuringTypes.cap:
				{
					// For cap the test turns on a single code: any DeviceUnit other than 153 gives
					// ApplUnitSel 4, and 153 gives 0.
					if(arg.Variables.GetVariable("DeviceUnit").ValueInt != 153)
					{
						InstanceVariable x ;
						x = arg.Variables.GetVariable("ApplUnitSel");
						x.ValueInt = 4;
						x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					else
					{
						InstanceVariable x ;
						x = arg.Variables.GetVariable("ApplUnitSel");
						x.ValueInt = 0;
						x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
				}
					break;

				// Flex is an explicit no-op; puls and son match no case and also leave every
				// variable untouched.
				case ZalvarenSubDeviceId.MeasuringTypes.flex:
					break;
			}
		}

		/// <summary>
		/// When the linearisation is neither 9 nor 10, current modes 39 and 40 are reset to 33 and
		/// flagged offline-changed. With linearisation 9 or 10 the selection is left as it is.
		/// </summary>
		[DtmFunction("Ändert die Ausgangskennlinie des Stromausgangs(speziell für DIF65")]
		[UsedFunctions("")]
		[UsedVariables("LinearisationTypeSel,CurrentModeSel")]
		public void PostEditCurrentModeSel(DtmMethodArgument arg)
		{
			if (arg.Variables.GetVariable("LinearisationTypeSel").ValueInt != 9 &&
				arg.Variables.GetVariable("LinearisationTypeSel").ValueInt != 10)
			{
				if (arg.Variables.GetVariable("CurrentModeSel").ValueInt == 39 ||
					arg.Variables.GetVariable("CurrentModeSel").ValueInt == 40)
				{
					arg.Variables.GetVariable("CurrentModeSel").ValueInt = 33;
					arg.Variables.GetVariable("CurrentModeSel").SetOfflineChanged();
				}			
			}
		}

		/// <summary>
		/// ApplicationType 1 is the value the switch comments below label as pressure.
		/// </summary>
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ApplicationType")]
		public bool IsPressureApplication(DtmMethodArgument arg) {return (arg.Variables.GetVariable("ApplicationType").ValueInt == 1);}

		/// <summary>
		/// ApplicationType 2 is the value the switch comments below label as flow.
		/// </summary>
		[DtmFunction("")]
		[UsedFunctions("")]
		[UsedVariables("ApplicationType")]
		public bool IsFlowApplication(DtmMethodArgument arg) {return (arg.Variables.GetVariable("ApplicationType").ValueInt == 2);}

		/// <summary>
		/// True only for a flow application (ApplicationType 2) whose linearisation is 3 or 10.
		/// </summary>
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ApplicationType,LinearisationTypeSel")]
		public bool PgLowFlowVisible(DtmMethodArgument arg)
		{
			bool b = false;
			if (arg.Variables.GetVariable("ApplicationType").ValueInt == 2)
			{
				if ((arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 3) ||
					(arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 10) ) b = true;
			}
			return b;
		}

		/// <summary>
		/// Same shape as PgLowFlowVisible but for linearisation 9 or 10. Value 10 satisfies both,
		/// so both predicates can be true at once.
		/// </summary>
		[UsedFunctions("")]
		[DtmFunction("")]
		[UsedVariables("ApplicationType,LinearisationTypeSel")]
		public bool VisibleCountDirection(DtmMethodArgument arg)
		{
			bool b = false;
			if (arg.Variables.GetVariable("ApplicationType").ValueInt == 2) // Durchfluss
			{
				if ((arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 9) ||
					(arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 10) )
					b = true;
			}
			return b;
		}

		/// <summary>
		/// Only level (0) returns true; unknown application types return false, like pressure and
		/// flow.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("ApplicationType")]
		[UsedFunctions("")]
		public bool IsLevelApplicationPercent(DtmMethodArgument arg)
		{
			switch (arg.Variables.GetVariable("ApplicationType").ValueInt)
			{
				case 0:		// Füllstand
					return true;
				case 1:		// Druck
				case 2:		// Durchfluss
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Level and flow both count here. A flow application is therefore false for
		/// IsLevelApplicationPercent but true for this method.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("ApplicationType")]
		[UsedFunctions("")]
		public bool IsLevelApplicationPhys(DtmMethodArgument arg)
		{
			switch (arg.Variables.GetVariable("ApplicationType").ValueInt)
			{
				case 0:		// Füllstand
				case 2:		// Durchfluss
					return true;
				case 1:		// Druck
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns a dictionary text id for the adjustment label. Level and pressure share one id,
		/// flow gets another, and any other type returns the string "0".
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("ApplicationType")]
		[UsedFunctions("")]
		public string SetAdjustLabelIdA(DtmMethodArgument arg)
		{
			string sId = "0";
			switch (arg.Variables.GetVariable("ApplicationType").ValueInt)
			{
				case 0:		// Füllstand
				case 1:		// Druck
					sId = "editorA_sId_244";
					break;
				case 2:		// Durchfluss
					sId = "editorA_sId_46";
					break;
			}
			return sId;
		}

		/// <summary>
		/// Counterpart of SetAdjustLabelIdA for the second label, with the same grouping and the
		/// same "0" fallback.
		/// </summary>
		[DtmFunction("")]
		[UsedFunctions("")]
		[UsedVariables("ApplicationType")]
		public string SetAdjustLabelIdB(DtmMethodArgument arg)
		{
			string sId = "0";
			switch (arg.Variables.GetVariable("ApplicationType").ValueInt)
			{
				case 0:  // Füllstand
				case 1:	// Druck
					sId = "editorA_sId_245";
					break;
				case 2:  // Durchfluss
					sId = "editorA_sId_47";
					break;
			}
			return sId;
		}

		/// <summary>
		/// Flow unit parameters show only for a flow application whose display value is 16.
		/// ScalUnitParaVisible_ is the complement on DisplayValueSel alone and ignores
		/// ApplicationType.
		/// </summary>
		[UsedFunctions("IsFlowApplication")]
		[DtmFunction("DIF 65:Anwendung:Durchfluss und Anzeigewert:Durchfluss")]
		[UsedVariables("DisplayValueSel")]
		public bool FlowUnitParaVisible(DtmMethodArgument arg)
		{
			bool b = false;
			if (IsFlowApplication(arg) && arg.Variables.GetVariable("DisplayValueSel").ValueInt == 16)
				b = true;
			return b;
		}

		[DtmFunction("DIF 65:Anzeigewert!=Durchfluss")]
		[UsedFunctions("")]
		[UsedVariables("DisplayValueSel")]
		public bool ScalUnitParaVisible_(DtmMethodArgument arg)
		{
			return !(arg.Variables.GetVariable("DisplayValueSel").ValueInt == 16);
		}

		/// <summary>
		/// Only measurement types 2 and 10 offer the offset calculation; every other value falls
		/// through to false.
		/// </summary>
		[DtmFunction("")]
		[UsedFunctions("")]
		[UsedVariables("MeasurementType")]
		public bool PressureOffsetCalculationVisible(DtmMethodArgument arg)
		{
			switch (arg.Variables.GetVariable("MeasurementType").ValueInt)
			{
				case 2:
				case 10:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Enable the button only in online and when the method is visible
		/// </summary>
		[UsedFunctions("IsOnline,PressureOffsetCalculationVisible")]
		[DtmFunction("")]
		[UsedVariables("")]
		public bool PressureOffsetCalculationEnabled(DtmMethodArgument arg)
		{
			// IsOnline is tested first, and the && skips the visibility check when offline.
			return (IsOnline(arg) && PressureOffsetCalculationVisible(arg));
		}

		/// <summary>
		/// Berechnet die Lagekorrektur.
		/// </summary>
		[DtmFunction("Berechnet neuen Offsetwert für Lagekorrektur")]
		[UsedFunctions("LevelValueVisible,"+
		"UnitConversionTable.ConvertUnit")]
		[UsedVariables("DeviceUnit,PaSecondaryValue1Unit,FfSecondaryValue1Unit,"+
		"OffsetDeviceVal,Offset")]
		public static bool PressureOffsetCalculation(DtmContext context, InstanceVariables instanceData, InstanceVariables deviceData, XmlElement dynInfo)
		{
			// Online
			if (context.ConnectionState != DtmContext.ConnectionStates.Online)
				return false;

			// Picks the live reading and the unit the Offset must be written in, by bus type. The
			// hart variants keep the SensorValue node and use the device DeviceUnit. pb and ff
			// read the Level node when LevelValueVisible holds for the device data, otherwise
			// their own SecVal1 node, and use their SecondaryValue1Unit. Any other bus type keeps
			// SensorValue and the initial 251.
			ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(context.DeviceTypeId);

			int sensorValueUnit = 251;
			XmlElement sensorValue =
				(XmlElement) dynInfo.SelectSingleNode("DynVal[@name=\"SensorValue\"]");


			switch (id.BusType)
			{
				case ZalvarenSubDeviceId.BusTypes.hart4L:
				case ZalvarenSubDeviceId.BusTypes.hart2L1:
				case ZalvarenSubDeviceId.BusTypes.hart2L2:
					sensorValueUnit = deviceData.GetVariable("DeviceUnit").ValueInt;
					break;
				case ZalvarenSubDeviceId.BusTypes.pb:
					// Sensorwert (absolute) aus dem Datenpaket lesen
					if (LevelValueVisible(deviceData))
						sensorValue = (XmlElement) dynInfo.SelectSingleNode("DynVal[@name=\"Level\"]");
					else
						sensorValue = (XmlElement) dynInfo.SelectSingleNode("DynVal[@name=\"PaSecVal1\"]");
					sensorValueUnit = deviceData.GetVariable("PaSecondaryValue1Unit").ValueInt;
					break;
				case ZalvarenSubDeviceId.BusTypes.ff:
					// Sensorwert (absolute) aus dem Datenpaket lesen
					if (LevelValueVisible(deviceData))
						sensorValue = (XmlElement) dynInfo.SelectSingleNode("DynVal[@name=\"Level\"]");
					else
						sensorValue = (XmlElement) dynInfo.SelectSingleNode("DynVal[@name=\"FfSecVal1\"]");
					sensorValueUnit = deviceData.GetVariable("FfSecondaryValue1Unit").ValueInt;
					break;
			}

			// A missing node returns false, and only status 3 is accepted as valid. The status,
			// unitCode and valueStr attributes go through int.Parse and double.Parse, which throw
			// on text they cannot parse instead of returning false.
			if (sensorValue == null) return false;
			
			// Daten gültig ?
			if (int.Parse(sensorValue.GetAttribute("status")) != 3)
				return false;
			
			// The reading is converted from its own unit into the instance DeviceUnit and
			// subtracted from the wanted OffsetDeviceVal. The difference is then converted into
			// sensorValueUnit. With all units equal, an OffsetDeviceVal of 0.0 and a reading of
			// 0.25 give an Offset of -0.25.
			int controlValueUnit = int.Parse(sensorValue.GetAttribute("unitCode"));
			int deviceUnit = instanceData.GetVariable("DeviceUnit").ValueInt;
			
			double newOffsetDeviceVal = instanceData.GetVariable("OffsetDeviceVal").ValueDbl;
			double controlValue = double.Parse(sensorValue.GetAttribute("valueStr"));
			
			// ControlValue auf Instanz DeviceUnit konvertieren
			controlValue = UnitConversionTable.ConvertUnit(controlValue, controlValueUnit, deviceUnit);
			// Offset berechnen er bezieht sich immer auf die "ScalingUnits" des geräteinternen Sensors
			double tempVal = UnitConversionTable.ConvertUnit (newOffsetDeviceVal - controlValue, deviceUnit, sensorValueUnit);
			
			// The result goes to the device data and is flagged offline-changed. OffsetDeviceVal
			// in the instance data is only read here; SetOffsetDeviceVal copies Offset back into
			// it.
			deviceData.GetVariable("Offset").ValueDbl = tempVal;
			deviceData.GetVariable("Offset").SetOfflineChanged();
			
			return true;
		}

		[DtmFunction("")]
		[UsedFunctions("")]
		[UsedVariables("OffsetDeviceVal,Offset")]
		public bool SetOffsetDeviceVal(DtmMethodArgument arg)
		{
			// Copies Offset into OffsetDeviceVal and marks it allDataLoaded so it counts as
			// loaded, not edited; always returns true.
			arg.Variables.GetVariable("OffsetDeviceVal").ValueDbl =
				arg.Variables.GetVariable("Offset").ValueDbl;
			
			arg.Variables.GetVariable("OffsetDeviceVal").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			return true;
		}

		/// <summary>
		/// Static so that the static PressureOffsetCalculation can call it on device data. It
		/// returns true for DeviceUnit codes 44, 45, 48 and 49, which include both codes that
		/// PostEditSecValueXUnit folds units onto.
		/// </summary>
		[UsedFunctions("")]
		[DtmFunction("Füllhöhe bei Drucksensoren nur anzeigen wenn Längeneinheit ausgewählt wurde")]
		[UsedVariables("DeviceUnit")]
		public static bool LevelValueVisible(InstanceVariables devData)
		{
			switch(devData.GetVariable("DeviceUnit").ValueInt)
			{
				case 44:
				case 45:
				case 48:
				case 49:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Each code becomes the item name, and the text UnitList(2) gives for that code becomes
		/// its display. Items keep the array order.
		/// </summary>
		[UsedVariables("")]
		[DtmFunction("Liste der Einheiten für Primary Value die im DTM angezeigt werden"),UsedFunctions("")]
		[DDExportableUnitList]
		[DDExportablePlattformType(DDExportablePlattformType.Types.P2)]
		public SelectionList PrimaryValuePressureList(DtmMethodArgument arg)
		{
			SelectionList sl = new SelectionList();
			UnitList unitList = new UnitList(2);

			int[] units = new int[] { 57, 45, 47, 44, 7, 12, 6, 2 };
			for (int i = 0; i < units.Length; i++)
			{
				sl.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));
			}

			return sl;
		}

	    [UsedFunctions("")]
        
		[DtmFunction("Liste der Einheiten für Secondary Value 1")]
		[UsedVariables("ApplicationType")]
		public SelectionList SecondaryValue1PressureList(DtmMethodArgument arg)
		{
			SelectionList sl = new SelectionList();
			int[] units;

			// Level (0) gets four extra codes in front of the shared tail; that tail is the same
			// as the ff list below.
			if (arg.Variables.GetVariable("ApplicationType").ValueInt == 0)
			{
				units = new int[] { 48, 49, 45, 44, 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
			}
			else
			{
				units = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
			}
			for (int i = 0; i < units.Length; i++)
			{
				UnitList unitList = new UnitList(2);
				sl.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));
			}

			return sl;
		}

	    [DtmFunction("Liste der Einheiten für Secondary Value 2")]
		[UsedFunctions("")]
		[UsedVariables("")]
		public SelectionList SecondaryValue2PressureList(DtmMethodArgument arg)
		{
			// A single fixed code; the ff variant below builds the same list.
			SelectionList sl = new SelectionList();
			int[] units = { 
							57, 
						};
			for (int i = 0; i < units.Length; i++)
			{
				UnitList unitList = new UnitList(2);
				sl.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));
			}

			return sl;
		}

	    [UsedFunctions("")]
		[DtmFunction("Liste der Einheiten für FF Secondary Value 1")]
		[UsedVariables("")]
        public SelectionList FfSecondaryValue1PressureList(DtmMethodArgument arg)
        {
	        // Same ten codes as the non-level branch of SecondaryValue1PressureList, but without
	        // any ApplicationType check.
	        SelectionList sl = new SelectionList();
	        int[] units = new int[] { 8, 7, 11, 12, 237, 6, 4, 5, 1, 2 };
			for (int i = 0; i < units.Length; i++)
			{
				UnitList unitList = new UnitList(2);
				sl.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));
			}

			return sl;
		}

		[UsedFunctions("")]
		[UsedVariables("")]
		[DtmFunction("Liste der Einheiten für FF Secondary Value 2")]
		public SelectionList FfSecondaryValue2PressureList(DtmMethodArgument arg)
		{
			SelectionList sl = new SelectionList();
			int[] units = { 
							57, 
						};
			for (int i = 0; i < units.Length; i++)
			{
				UnitList unitList = new UnitList(2);
				sl.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));
			}

			return sl;
		}
        
		[DtmFunction("Liste der Einheiten für Gesamt/Teilsummenzähler")]
		[UsedFunctions("")]
		[UsedVariables("FlowUnitGroupSel")]
		public virtual SelectionList TotalizerUnitList(DtmMethodArgument arg)
		{
			// Code 251 is the list used when FlowUnitGroupSel is neither 8 nor 9. The two tests
			// below cannot both match, so their order does not matter.
			SelectionList sl = new SelectionList();
			int[] units = {
							251, 
						 };

			if (arg.Variables.GetVariable("FlowUnitGroupSel").ValueInt == 8)
				units = new int[] { 61, 62, 63, 60, 64, 65, 125 };
			
			if (arg.Variables.GetVariable("FlowUnitGroupSel").ValueInt == 9)
				units = new int[] { 41, 236, 43, 113, 40, 112, 46, 42, 111, 124, 110 };
			
			// Units mit Translation übertragen
			for (int i = 0; i < units.Length; i++)
			{
				UnitList unitList = new UnitList(2);
				sl.Items.Add(new SelctionListItem(units[i].ToString(), unitList.Unit(units[i])));
			}

			return sl;
		}

		// wird beim editieren der density aufgerufen
		[DtmFunction("Prüft bei Änderung der Dichte die Grenzwerte des Abgleichs")]
		[UsedFunctions("LevelValueVisible,"+
		"RangeChecker.CheckRanges,UnitConversionTable.ConvertUnit")]
		[UsedVariables("ApplicationType,Density,DensityUnitSel,AdjustMinPhysical,"+
		"DeviceUnit,AdjustMaxPhysical,AdjustMinPhysicalRangeMin,AdjustMaxPhysicalRangeMax,"+
		"DensityRangeMin,DensityRangeMax")]
		public bool ValidateDensity(DtmMethodArgument arg)
		{
			// Validates the density in arg.ValueToCheck. For a level application whose DeviceUnit
			// passes LevelValueVisible, the density is converted to unit 96. The adjustment min
			// and max are converted to unit 7 with that density and checked against their physical
			// range, and then the density range is checked. Other cases check only the density
			// range. A failure puts a dictionary message into arg.OutParameter and returns false.
			bool bResult = true;

			if ( (arg.Variables.GetVariable("ApplicationType").ValueInt == 0) &&
				LevelValueVisible(arg.Variables))
			{
				double myValue = 0.0;
				double newDens = arg.Variables.GetVariable("Density").ValueDbl;
			
				try
				{
					// A parse failure only clears bResult; the block below is then skipped, and
					// the shared failure path at the end writes the range message.
					myValue = DoubleParseWithException(arg.ValueToCheck);
				}
				catch (Exception)
				{
					bResult = false;
				}
				if (bResult == true)
				{
					/* DensityMin/Max aus der DD wird zwar bereits im TreeView geprüft,
					 * allerdings gibt es hier probleme mit den Einheiten bei der anzeige der Fehlermeldung
					 */
					RangeChecker rangeChecker = new RangeChecker(arg.Context,arg.Dictionary,arg.Variables,arg.ParameterList);
					// A false from RangeChecker stays in bResult, because the later checks only
					// ever set false. This branch returns at the end of its block, so the shared
					// message code below is not reached.
					bResult =  rangeChecker.CheckRanges(arg.ParameterList.Items.GetItemByName("Density"),myValue.ToString());

					// Dichte immer in Kg/Liter prüfen
					double tempDens = UnitConversionTable.ConvertUnit (myValue, arg.Variables.GetVariable("DensityUnitSel").ValueInt, 96);

					// AdjustMin/Max auf Messbereichsgrenze prüfen
					double adjMin = UnitConversionTable.ConvertUnit(
						arg.Variables.GetVariable("AdjustMinPhysical").ValueDbl,
						arg.Variables.GetVariable("DeviceUnit").ValueInt,
						7,
						tempDens);

					// The converted density is passed as the extra argument to both the min and
					// the max conversion.
					double adjMax = UnitConversionTable.ConvertUnit(
						arg.Variables.GetVariable("AdjustMaxPhysical").ValueDbl,
						arg.Variables.GetVariable("DeviceUnit").ValueInt,
						7,
						tempDens);
					
					double adjMinRangeMin = arg.Variables.GetVariable("AdjustMinPhysicalRangeMin").ValueDbl;
					double adjMaxRangeMax = arg.Variables.GetVariable("AdjustMaxPhysicalRangeMax").ValueDbl;

					// Both converted adjustment values must lie within the physical range. With a
					// range of 0..10, adjMin 2 and adjMax 11 fail on adjMax > 10, and message 2917
					// is set.
					if ((adjMin < adjMinRangeMin) || (adjMin > adjMaxRangeMax) || 
						(adjMax < adjMinRangeMin) || (adjMax > adjMaxRangeMax))
					{
						arg.OutParameter = arg.Dictionary.Text("2917"); // Die Messbereichsgrenzen werden beim Abgleich verletzt. Bitte Werte kontrollieren!!! 
						bResult = false;
					}

					// Einheit der Variablen DensityRangeMin holen:
					int unitCode = arg.Variables.GetVariable("DensityUnitSel").ValueInt;
					
					// check newVal to DensityRange...
					// umrechnen der Grenzwerte der Variable
					double lrlo = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("DensityRangeMin").ValueDbl, 96, unitCode);
					// The limits are converted from 96 into the user's unit only for the message
					// text, which formats them with at most three decimals.
					double rrup = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("DensityRangeMax").ValueDbl, 96, unitCode);
					
					adjMinRangeMin = arg.Variables.GetVariable("DensityRangeMin").ValueDbl;
					adjMaxRangeMax = arg.Variables.GetVariable("DensityRangeMax").ValueDbl;

					// If both the adjustment and density checks fail, this second message replaces
					// the first in OutParameter.
					if ((tempDens < adjMinRangeMin) || (tempDens > adjMaxRangeMax) )
					{
						arg.OutParameter = arg.Dictionary.Text("editorB_sId_31", (string.Format("{0:0.###}", lrlo)) 
							                                                    + "..." + (string.Format("{0:0.###}", rrup)));
						bResult = false;
					}
					return bResult;
				}
			}
			else
			{
				// Outside a level application with a length DeviceUnit, only the density range is
				// checked, and a value outside it produces the range message.
				try
				{
					// Any exception from parsing or conversion counts as out of range, and both
					// bounds are inclusive.
					double tempDens = UnitConversionTable.ConvertUnit(DoubleParseWithException(arg.ValueToCheck), arg.Variables.GetVariable("DensityUnitSel").ValueInt, 96);
					bResult = (tempDens >= arg.Variables.GetVariable("DensityRangeMin").ValueDbl) &&
						(tempDens <= arg.Variables.GetVariable("DensityRangeMax").ValueDbl);
				}
				catch (Exception)
				{
					bResult = false;
				}
			}
			// Reached from the non-level branch on any failure, and from the level branch only
			// when parsing failed.
			if(bResult == false)
			{
				// Einheit der Variablen DensityRangeMin holen:
				int unitCode = arg.Variables.GetVariable("DensityUnitSel").ValueInt;
					
				// umrechnen der Grenzwerte der Variable
				double lrlo = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("DensityRangeMin").ValueDbl, 96, unitCode);
				double rrup = UnitConversionTable.ConvertUnit(arg.Variables.GetVariable("DensityRangeMax").ValueDbl, 96, unitCode);
					
				arg.OutParameter = arg.Dictionary.Text("editorB_sId_31", (string.Format("{0:0.###}", lrlo)) 
					                                                    + "..." + (string.Format("{0:0.###}", rrup)));
			}

			return bResult;
		}
	}
}
