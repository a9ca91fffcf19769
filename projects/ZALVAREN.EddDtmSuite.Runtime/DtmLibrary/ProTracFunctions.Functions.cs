namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	using System;
	using ZALVAREN.EddDtmSuite.Runtime;
	using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
	using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;
	using ZALVAREN.EddDtmSuite.Runtime.Variables;
	using ZALVAREN.EddDtmSuite.Runtime.Text;
	using System.Collections.Generic; 
	using System.Xml;	

	/// <summary>
	/// Summary description for ProTracFunctions.
	/// </summary>
	partial class ProTracFunctions
	{
        /// <summary>
        /// Eine Funktion, die auf dem Str-Ausgang aufgerufen wird, und prüft,
        /// ob der Stromausgang nur für ein SIL-HART-Gerät sichtbar gemacht werden soll.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [DtmFunctionAttribute("Stromausgang aktiv nur sichtbar bei SIL-HART-Geräten  ")]
        [UsedVariables("ApprovalSil")]
        [UsedFunctions("IsCompatibleVersion")]
        public bool CurrentOutputActiveVisible(DtmMethodArgument arg)
        {
            bool retBool = false;

            // requires firmware "G" or later
            if (IsCompatibleVersion("G",arg.Variables) && arg.Variables.GetVariable("ApprovalSil").ValueInt == 1)
                retBool = true;

            return (retBool);
        }

		[DtmFunctionAttribute("")]
		[UsedVariables("")] 
		[UsedFunctions("")]
		public bool DeviceLocked(DtmMethodArgument arg)
		{
			return (!arg.Context.DeviceUnLocked);
		}

		[UsedFunctions("")]
		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public bool DeviceNotLocked(DtmMethodArgument arg)
		{
			return arg.Context.DeviceUnLocked;
		}
 
		[UsedFunctions("")]
		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public  override DtmContext.DeviceLockStates MappingDeviceLockStatesToP3(int DeviceLockStateProTrac, int approvalSil)
		{
			DtmContext.DeviceLockStates retVal = DtmContext.DeviceLockStates.Unlocked;
			// The ProTrac safe-parameter state is cast to the SilFunctions enum; values outside
			// the listed cases, including undefined, rebootError and commit, stay Unlocked.
			switch((SilFunctions.SafeParamState)DeviceLockStateProTrac)
			{
				case SilFunctions.SafeParamState.undefined:
				case SilFunctions.SafeParamState.rebootError:
					break;
				case SilFunctions.SafeParamState.measuring:
					// Measuring is reported as SIL-locked only for SIL-approved devices; otherwise
					// the device counts as unlocked.
					if (approvalSil == 1)
						retVal = DtmContext.DeviceLockStates.SILLocked;
					else
						retVal = DtmContext.DeviceLockStates.Unlocked;
					break;
				case SilFunctions.SafeParamState.verify:
					retVal = DtmContext.DeviceLockStates.UnderVerification;
					break;
				case SilFunctions.SafeParamState.userEdit:
					// Editing is split into SILEdit and Edit by the same ApprovalSil flag.
					if (approvalSil == 1)
						retVal = DtmContext.DeviceLockStates.SILEdit;
					else
						retVal = DtmContext.DeviceLockStates.Edit;
					break;
				case SilFunctions.SafeParamState.commit:
					break;
			}

			return (retVal);
		}

		/// <summary>
		/// Diese Methode legt abhängig vom Sperrzustand des Geräts fest, ob die Pin
		/// angezeigt oder ausgeblendet wird.
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[DtmFunctionAttribute("Pin verstecken, wenn das Gerät gelockt ist")]
		[UsedVariables("")] 
		[UsedFunctions("")]
		public int PinFormat(DtmMethodArgument arg)
		{
			// 6 shows the PIN and 7 hides it; only Unlocked and SILLocked hide it, all edit and
			// verification states show it.
			int retVal = 6; // anzeigen

			switch (arg.Context.OnlineInfo.LockState)
			{
				case DtmContext.DeviceLockStates.Unlocked:
				case DtmContext.DeviceLockStates.SILLocked:
					retVal = 7;// ausblenden
					break;
				default :
					retVal = 6;
					break;
			}
			return  retVal; 
        }

        [UsedFunctions("")]
		[UsedVariables("")]
		[DtmFunctionAttribute("Defaultwerte setzten die durch Spezialisierungen nicht möglich sind")]
		public  override void  SetSpecialDefaultValues(DtmMethodArgument arg, VvoDeviceTypeInfo thisDeviceInfo)
		{
		}

		[UsedFunctions("")]
		[UsedVariables("")]
		[DtmFunctionAttribute("Defaultwerte setzten die durch Spezialisierungen nicht möglich sind")]
		public  string GetStandardPicExtFromDevType(string devTypeNo)
		{
			// Unknown device type numbers give an empty suffix, so the standard picture name is
			// used unchanged.
			string _devPicExt = "";

            switch (devTypeNo)
			{
				case "203" : // Gr.0 std remote sensor ?
				case "210" : // Gr.0f std remote sensor ?
					_devPicExt = "_MT31";
					break;
				case "197" : // Gr.1 top std
				case "196" : // Gr.1 top ex
				case "202" : // Gr.1 bottom std
				case "211" : // Gr.1f bottom std
				case "204" : // Gr.1 top rcom std
				case "209" : // Gr.1f top rcom std
				case "206" : // Gr.1 bottom rcom std
				case "207" : // Gr.1 bottom rcom ex
					_devPicExt = "_MT32";
					break;
				case "205" : // Gr.1 remote rcom ex0
				case "208" : // Gr.1f remote rcom ex0
					_devPicExt = "_MT33";
					break;
				case "200" :
				case "223" :
				case "201" :
				case "222" :
					_devPicExt = "_Fiber";
				break;
			}

            return (_devPicExt);
		}


        /// <summary>
		/// Abhängig von Spezialisierung oder Hauptklasse wird nach Einheit für 
		/// mehrfachvariable Ausgänge als Einheit gesetzt.
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedFunctions("")]
		[DtmFunctionAttribute("Density/Level-Einheit ist je nach Anwendung unterschiedlich")]
		[UsedVariables("ApplicationTypeSel")]
		public new string AdjustUnitDefault(DtmMethodArgument arg)
		{
			// Values 97, 45 and 78 are HART unit codes; application types not listed fall back to
			// 97.
			string adjustUnitDefault = "97";

			switch(arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
			{
				case 1: // level
				case 6: // mass
					adjustUnitDefault = "45"; // m
					break;
				case 2: // density
				case 4: // interface
				case 9: // weighscaling
					adjustUnitDefault = "97"; // percent
					break;
				case 5: // massflow
				case 10: // massflow-sum
					adjustUnitDefault = "78";
					break;
				default :
					adjustUnitDefault = "97";
					break;
			}
					
			return adjustUnitDefault;
		}


		/// <summary>
		/// Je nach Einheit muss angezeigt werden. Bsp: 1.23456 oder 012.34 m
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[DtmFunctionAttribute("Formatierung für die angegebene Einheit")]
		[UsedVariables("")] 
		[UsedFunctions("")]
		public int FormatInfo(int mehX)
		{
			// Returns a format class from 0 to 4 for a HART unit code; codes not listed give 0.
			int retVal = 0;

			switch (mehX)
			{
				case 241: // g/l
				case 240: // g/cm3							
				case 60: // kg/m3
				case 49: // lb/ft3	
				case 38: // us quart
					retVal = 0;
					break;
				case 35: // ppm
				case 92: // %vol
				case 86: // %LEL
				case 32: // m3
                case 15: // m%					
				case 75: // in
				case 78:
				case 79: // yd3
                case 82: // afb
				case 76: // ft
				case 83: // bbl
				case 16: // %%					
                case 72: // mAh					
				case 58: // US gal
                case 48: // barrel (1 barrel = 42 us gal or 5,6145 us bushels)
                case 33: // l
                case 88: // °Brix
                    retVal = 1;
					break;
				case 62: // kg/dm3
				case 63: // g/l
				case 96: // °Twad								
				case 87: // SG_60
				case 20: // m/s
				case 28: // fts
				case 26: // in/min
				case 22: // m/min
                case 81: // m3/h					
                case 24: // ft/min
				case 131: // Sm3/h
				case 130: // Sl/h
                case 99: // cSt
				case 61: // g/cm3
				case 94: // °Brix
				case 64: // °API					
				case 65: // °Tw					
				case 97: // Vol%
				case 19: // Hz%
				case 115: // m3/d
				case 116: // Sm3/d
				case 114: // l/d
				case 21: // m/h
                case 17: // s		
				case 93: // °Bx
				case 105: // m%rE					
				case 120: // kg/h
				case 247: // kg/s					
				case 248: // t/h
				case 39: // US barrels per day
				case 47: // bbl per hour
				case 57: // Imp gal
				case 71: // US gal per minute
				case 74: // ImpGal/min
				case 85: // ImpGal/day 
					retVal = 2;
					break;
				case 73: // Tonnes
				case 77: // US liters/min
				case 80: // US brls/min   (1 brl/min = 42 US gal/min = 5.6145 US bu/min)
				case 84: // US brls/d   (1 brl/day = 42 US gal/day = 5.6145 US bu/day)
				case 95: // brl/h
				case 98: // ImBarr/min (Imperial brls/min)
				case 100: // Barr/day (Imperial brls/day)
				case 125: // inch per s
			    case 44: // US bushel
                case 45: // m
                case 70: // gal/min	
				case 90: // gal/d (1 gal/day= 0.1337 ft3/day = 1/42 bbl/day)
				case 101: // lb/min
				case 102: // lb/h
				case 103: // lb/d	
				case 104: // imperial gal/d	
				case 106: // imp.quart/min	
                case 160: // %%/s
				case 246: // m3/min
                case 249: // t/min
					retVal = 3; // z B 012.34 0kg
					break;
				case 91: // °C
					retVal = 4; // z B 012345.67 0%RE
					break;
				default : 
					retVal = -1;
					break;
			}

			// wird derzeit nicht in der normalen ProServ-Symbolik repräsentiert. 
			// Deshalb muss Funktion gebunden werden und im -1-Fall auf 
			// dzpStandard gesetzt werden (backwards-compatibility)
			if (retVal < 0)
				retVal = 0;

			return retVal;
		}


		/// <summary>
		/// Je nach Einheit muss angezeigt werden. Bsp: 1.23456 oder 012.34 m
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedFunctions("")]
		[UsedVariables("ApplicationTypeSel,LevelAdjustUnit,WeighAdjustUnit,DensityAdjustUnit")]
		[DtmFunctionAttribute("Abgleichwerte richtig formatieren")]
		public int FormatInfoAdjust(DtmMethodArgument arg)
		{
			int retVal = 0;
			// The summation slave variants use the same adjust unit as their master application;
			// every other application uses DensityAdjustUnit.
			switch ((ProTracFunctions.Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt)
			{
				case ProTracFunctions.Applications.level : 
				{									
					retVal = FormatInfo(arg.Variables.GetVariable("LevelAdjustUnit").ValueInt);
				} break;
				case ProTracFunctions.Applications.weighScale : 
				{					
					retVal = FormatInfo(arg.Variables.GetVariable("WeighAdjustUnit").ValueInt);
				} break;
				case ProTracFunctions.Applications.summationSlave :
				{									
					retVal = FormatInfo(arg.Variables.GetVariable("LevelAdjustUnit").ValueInt);
				} break;
				case ProTracFunctions.Applications.weighScaleSumSlave :
				{					
					retVal = FormatInfo(arg.Variables.GetVariable("WeighAdjustUnit").ValueInt);
				} break;
				default: 
				{									
					retVal = FormatInfo(arg.Variables.GetVariable("DensityAdjustUnit").ValueInt);
				} break;
			}

			return retVal;
		}

		/// <summary>
		/// Je nach Einheit muss angezeigt werden. Bsp: 1.23456 oder 012.34 m
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedFunctions("")]
		[DtmFunctionAttribute("Formatierung für die angegebene Einheit")]
		[UsedVariables("PaFb1SkalFormat,PaFb2SkalFormat,PaFb3SkalFormat")]
		public  override int FormatInfoScaling(DtmMethodArgument arg, int dzpStandard)
		{
			// 4 is returned for non-Profibus devices, for block numbers other than 1 to 3, and
			// when anything in the try throws.
			int retVal = 4;

			try
			{				
				// Only Profibus devices read the per-block scaling format variables.
				ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

				if (subDevId.BusType == ZalvarenSubDeviceId.BusTypes.pb) // Profibus
				{
					switch(arg.BlockNo)
					{
						case 1 :
							retVal = arg.Variables.GetVariable("PaFb1SkalFormat").ValueInt;
							break;
						case 2 :
							retVal = arg.Variables.GetVariable("PaFb2SkalFormat").ValueInt;
							break;
						case 3 :
							retVal = arg.Variables.GetVariable("PaFb3SkalFormat").ValueInt;
							break;
					}
				}
			}
			catch
			{
			}

			return retVal;
		}


		[UsedFunctions("")]
		[DtmFunctionAttribute("")]
		[UsedVariables("")]
		public  override bool CheckWhg(DtmContext Context, int version)
		{
			return false;
		}        
        
        [UsedFunctions("CheckForDensityApp,GetChangedStatusForVariable")]
		[DtmFunctionAttribute("")]
		[UsedVariables("ApplicationTypeSel,DensityCalibrationPointX,LevelCalibrationPointX,InpXRayAddr,InpXRayDig")] 
		public override void GetChangedStatusForPage(
			ref bool modifed,
			ref bool invalid,
			Page pg,
			InstanceVariables devData,
            DtmContext context,
            Parameters paramList,
			int blockNo)
		{
            // The base class status is computed first; the cases below can only add their own
            // variable states on top.
            base.GetChangedStatusForPage(ref modifed, ref invalid, pg, devData, context, paramList, blockNo);
			switch (pg.Name)
			{
				case "AdjLinearization" :
				{
					// Der Level oder der Density Wert kann verändert worden sein
					try
					{
						// welche Applikation
						Applications appType = (Applications)devData.GetVariable("ApplicationTypeSel").ValueInt;
						// On this page only the calibration point table of the active application,
						// density or level, is checked.
						if (CheckForDensityApp(appType))
						{
							GetChangedStatusForVariable(ref modifed , ref invalid , devData.GetVariable("DensityCalibrationPointX"));
						}
						else
						{
							GetChangedStatusForVariable(ref modifed , ref invalid , devData.GetVariable("LevelCalibrationPointX"));
						}
					}
					catch{}

					break;
				}
				case "InputXRayAlarm" :
				{
					GetChangedStatusForVariable(ref modifed , ref invalid , devData.GetVariable("InpXRayAddr",String.Empty,0,blockNo));
					// InpXRayDig is checked only for block 0; other blocks only check their
					// address variable.
					if (blockNo == 0)
					{
						GetChangedStatusForVariable(ref modifed , ref invalid , devData.GetVariable("InpXRayDig",String.Empty,0,blockNo));
					}
					break;
				}
			}
        }


		[DtmFunctionAttribute("")]
		[UsedFunctions("")]
		[UsedVariables("FirmwareVersionAscii")]
		public override string GetFirmwareVersionAscii(DtmMethodArgument arg)
		{
			string firmwareVersionAscii = "";

			InstanceVariable instAscVar = arg.Variables.GetVariable("FirmwareVersionAscii");
			// A missing variable gives an empty string, while a variable that is not online gives
			// "---".
			if(instAscVar != null)
			{
                if (instAscVar.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                {
                    firmwareVersionAscii =  instAscVar.ValueStr;
                }
				else
				    firmwareVersionAscii = "---";
			}
			return firmwareVersionAscii;
		}

		/// <summary>
		/// Diese Methode übernimmt die gesammelten Zählraten in die Instanzvariablen
		/// </summary>
		/// <param name="arg"></param>
		[DtmFunctionAttribute("")]
		[UsedVariables("BackgroundRadiation,StandardizationPulseRate,PointLevelCountRateMin,PointLevelCountRateMax")] 
		[UsedFunctions("")]
		public bool checkDataCollect(DtmMethodArgument arg, string messageData) 
		{
			bool retVal = false;
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external entities and DTD references are not fetched while
			// loading.
			xmlDoc.XmlResolver = null;
			// LoadXml throws on malformed messageData; no exception is caught in this method.
			xmlDoc.LoadXml(messageData);

			XmlElement xe_dataCollect = (XmlElement)xmlDoc.SelectSingleNode("DataCollect");			
			// PageName selects which count-rate variable receives CollectedCounts; any other page
			// leaves everything untouched and returns false.
			if(xmlDoc.DocumentElement.GetAttribute("PageName") == "BackgroundRadiation") // Untergrundstrahlung - osci
			{
				// On MgcError only a message box is shown and no value is stored, so the method
				// returns false.
				if(xmlDoc.DocumentElement.GetAttribute("MgcError") == "true")
					arg.Context.VvoFdtMessageBox(arg.Dictionary.Text("welsalio_sId_120620_112238"), arg.Dictionary.Text("welsalio_sId_283"), VvoMessageBox.VvoMessageBoxButtons.OK, VvoMessageBox.VvoMessageBoxIcon.Information, VvoMessageBox.VvoMessageBoxDefaultButton.Button1);
				else
				{
					// An empty or absent CollectedCounts attribute (GetAttribute returns "")
					// stores nothing and returns false.
					if(xmlDoc.DocumentElement.GetAttribute("CollectedCounts") != "")
					{
						arg.Variables.GetVariable("BackgroundRadiation").ValueDbl = Convert.ToDouble(xmlDoc.DocumentElement.GetAttribute("CollectedCounts"));
						arg.Variables.GetVariable("BackgroundRadiation").SetOfflineChanged();
						retVal = true;
					}
				}				  
			}
			else if(xmlDoc.DocumentElement.GetAttribute("PageName") == "Standardization") // Quelle prüfen - osci
			{
				if(xmlDoc.DocumentElement.GetAttribute("MgcError") == "true")
					arg.Context.VvoFdtMessageBox(arg.Dictionary.Text("welsalio_sId_120620_112238"), arg.Dictionary.Text("welsalio_sId_297"), VvoMessageBox.VvoMessageBoxButtons.OK, VvoMessageBox.VvoMessageBoxIcon.Information, VvoMessageBox.VvoMessageBoxDefaultButton.Button1);
				else
				{
					if(xmlDoc.DocumentElement.GetAttribute("CollectedCounts") != "")
					{
  					    arg.Variables.GetVariable("StandardizationPulseRate").ValueDbl = Convert.ToDouble(xmlDoc.DocumentElement.GetAttribute("CollectedCounts"));
                        arg.Variables.GetVariable("StandardizationPulseRate").SetOfflineChanged();
						retVal = true;
					}
				}
			}
			else if(xmlDoc.DocumentElement.GetAttribute("PageName") == "Adj1Point") // osci
			{
				if(xmlDoc.DocumentElement.GetAttribute("MgcError") == "true")
					arg.Context.VvoFdtMessageBox(arg.Dictionary.Text("welsalio_sId_120620_112238"), arg.Dictionary.Text("welsalio_sId_297"), VvoMessageBox.VvoMessageBoxButtons.OK, VvoMessageBox.VvoMessageBoxIcon.Information, VvoMessageBox.VvoMessageBoxDefaultButton.Button1);
				else
				{
					if(xmlDoc.DocumentElement.GetAttribute("CollectedCounts") != "")
					{
						// A Selection other than "min" or "max" still returns true even though no
						// variable was written.
						if(xmlDoc.DocumentElement.GetAttribute("Selection") == "min")
						{
							// The count is read from xe_dataCollect, found by
							// SelectSingleNode("DataCollect") from the document, not from
							// DocumentElement; this only works when the root element is named
							// DataCollect, otherwise xe_dataCollect is null.
							arg.Variables.GetVariable("PointLevelCountRateMin").ValueDbl = Convert.ToDouble(xe_dataCollect.GetAttribute("CollectedCounts"));
							arg.Variables.GetVariable("PointLevelCountRateMin").SetOfflineChanged();
						}
						else if(xmlDoc.DocumentElement.GetAttribute("Selection") == "max")
						{
							arg.Variables.GetVariable("PointLevelCountRateMax").ValueDbl = Convert.ToDouble(xe_dataCollect.GetAttribute("CollectedCounts"));
							arg.Variables.GetVariable("PointLevelCountRateMax").SetOfflineChanged();
						}
						retVal = true;
					}
				}				
			}
			
			return retVal;
		}

		/// <summary>
		/// Diese Methode prüft ob eine bestimmte Funktiosnalität inkompatibel zur Firmware ist.
		/// </summary>
		/// <remarks>
		/// In der Versionszeichenkette werden die Zeichen in Gruppen (nach Funktionalität) 
		/// unterteilt. Beginnend mit 'A' bis 'Z' werden jeweils 4 Zeichen zu einer Gruppe zu
		/// gefasst. Im 'Grossen&amp;Ganzen' sollte darauf geachtet werden, dass minimale Änderungen
		/// auch in der selben Gruppe bleiben, da die Erhöhung des Gruppenbuchstabens einen
		/// Eingriff in dieser Methode bedeutet.
		/// </remarks>
		[UsedVariables("")]
		[DtmFunctionAttribute("Prüft ob bestimmte Funktionalität zur Geräteversion passt")]
		[UsedFunctions("ProTracVersions")]
		public DeviceVersionInfo CompatibleVersion(string deviceTypeId, string versionGroup)
        {
            DeviceVersionInfo retVal = new DeviceVersionInfo(0);

            // The initial DeviceVersionInfo(0) is always replaced by the lookup result.
            retVal = ProTracVersions(versionGroup);

			return retVal;
		}

		/// <summary>
		/// Prüft ob bestimmte Funktionalität zur Geräteversion passt
		/// Achtung: Bevor IsCompatibleVersion verwendet wird müssen die Instanzvariablen
		/// korrekt initialisiert sein.
		/// </summary>
		/// <remarks>
		/// In der Versionszeichenkette werden die Zeichen in Gruppen (nach Funktionalität) 
		/// unterteilt. Beginnend mit 'A' bis 'Z' werden jeweils 4 Zeichen zu einer Gruppe zu
		/// gefasst. Im 'Grossen&amp;Ganzen' sollte darauf geachtet werden, dass minimale Änderungen
		/// auch in der selben Gruppe bleiben, da die Erhöhung des Gruppenbuchstabens einen
		/// Eingriff in dieser Methode bedeutet.
		/// </remarks>
		[UsedFunctions("CompatibleVersion")]
		[DtmFunctionAttribute("Prüft ob bestimmte Funktionalität zur Geräteversion passt Achtung: Instanzvariablen müssen korrekt initialisiert sein!")]
		[UsedVariables("FirmwareVersion,SubDeviceType")]
		public bool IsCompatibleVersion(string versionGroup, InstanceVariables vars)
		{
			DeviceVersionInfo revision = new DeviceVersionInfo(0);
			InstanceVariable devVendorRevision = vars.GetVariable("FirmwareVersion");

			// A missing FirmwareVersion variable counts as incompatible rather than throwing.
			if (devVendorRevision == null)
				return false;

			// SubDeviceType is passed on but ProTracVersions ignores it, so only the group letter
			// decides the threshold.
			revision = CompatibleVersion(vars.GetVariable("SubDeviceType").ValueStr, versionGroup);

			// The firmware integer must be at least the group's composite value, e.g. group "G"
			// needs 1060004 or more.
			return (devVendorRevision.ValueInt >= revision.Composite);
		}

		/// <summary>
		/// pr.Trac-Versionen werden zu Gruppen zusammengefasst denen bestimmten Funktionen zugeordnet sind.
		/// </summary>
		[UsedFunctions("")]
		[DtmFunctionAttribute("ProTrac-Versionen werden zu Gruppen zusammengefasst denen bestimmten Funktionen zugeordnet sind")]
		[UsedVariables("")]
		public DeviceVersionInfo ProTracVersions(string versionGroup)
		{
			// Thresholds rise with each letter; an unknown group falls back to 1000000, the lowest
			// value, so almost any firmware passes.
			switch(versionGroup)
			{
				case "A":
					return new DeviceVersionInfo(1000101);
				case "B":
					return new DeviceVersionInfo(1020000);
				case "C":
					return new DeviceVersionInfo(1030000);
				case "D":
					return new DeviceVersionInfo(1040000);
				case "E":
					return new DeviceVersionInfo(1040003);
				case "F":
					return new DeviceVersionInfo(1040100);
				case "G":
					return new DeviceVersionInfo(1060004);
                case "H":
                    return new DeviceVersionInfo(1080000);
                case "I":
                    return new DeviceVersionInfo(1080007);
                default:
					return new DeviceVersionInfo(1000000);
			}
		}

		/// <summary>
		/// Ausgewählte Geschwindigkeitsquelle bestimmt ob 'Prozessgeschwindigkeit' sichtbar ist.
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[DtmFunctionAttribute("")]
		[UsedVariables("InpProcessSpeed,WeighCalibrationMode")]
		[UsedFunctions("")]
		public bool ProcessSpeedColVisible(DtmMethodArgument arg)
		{
			bool retBool = false;
			switch (arg.Variables.GetVariable("InpProcessSpeed").ValueInt)
			{
				// Constant and fixed-4 mA speed sources hide the column; max 4 mA and
				// digital-input approval show it, and any other value hides it.
				case (int)Speedsource.constant :
				case (int)Speedsource.fix4mA :
					retBool = false;
					break;
				case (int)Speedsource.max4mA :
				case (int)Speedsource.diApproveFlow :
					retBool = true;
					break;
			}
			// Mass-flow calibration mode hides the speed column whatever the speed source.
			if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.massFlow)
				retBool = false;
			
			return (retBool);
		}

		/// <summary>
		/// Berechnet ob die Periode im Abgleich vom 2-Punkt sichtbar ist
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedFunctions("WeighAdjustUnitMassFlow")]
		[DtmFunctionAttribute("")]
		[UsedVariables("ApplicationTypeSel,WeighCalibrationMode")]
		public bool PeriodColVisible(DtmMethodArgument arg)
		{
			bool periodColVisible = false;
			// Visible only for mass-flow sum applications with a mass-flow adjust unit in period
			// calibration mode.
			if (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScale ||
				arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScaleSumSlave)
				if (WeighAdjustUnitMassFlow(arg) &&
					arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.period)
					periodColVisible= true;

			return periodColVisible;
		}

        [UsedFunctions("WeighAdjustUnitMassFlow")]
		[DtmFunctionAttribute("")]
		[UsedVariables("ApplicationTypeSel,WeighCalibrationMode")]
		public bool WeightColVisible(DtmMethodArgument arg)
		{
			bool periodColVisible = false;
			// Uses exactly the same rule as PeriodColVisible, so the weight and period columns
			// always show together.
			if (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScale ||
				arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScaleSumSlave)
				if (WeighAdjustUnitMassFlow(arg) &&
					arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.period)
					periodColVisible= true;

			return periodColVisible;
		}

		/// <summary>
		/// Berechnet ob Massenfluss im Abgleich vom 2-Punkt sichtbar ist
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedFunctions("WeighAdjustUnitMassFlow")]
		[DtmFunctionAttribute("")]
		[UsedVariables("ApplicationTypeSel,WeighCalibrationMode")]
		public bool MassColVisible(DtmMethodArgument arg)
		{
            bool massColVisible = false;
            // Shown under the same conditions as the period column except that the calibration
            // mode must be massFlow, so the two sets never show at once.
            if (arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScale ||
                arg.Variables.GetVariable("ApplicationTypeSel").ValueInt == (int)Applications.weighScaleSumSlave)
                if (WeighAdjustUnitMassFlow(arg) &&
                    arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.massFlow)
                    massColVisible = true;

			return massColVisible;
		}

		/// <summary>
		/// Berechnet ob Flow oder FlowSpeed bei 2-Punkt sichtbar sind
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedVariables("WeighAdjustUnit")] 
		[UsedFunctions("")]
		[DtmFunctionAttribute("")]
		public bool WeighAdjustUnitMassFlow(DtmMethodArgument arg)
		{
			bool flowWithMass = true;

			// Units 247 and 248 count as mass layer units and return false; every other unit
			// counts as mass flow.
			switch(arg.Variables.GetVariable("WeighAdjustUnit").ValueInt)
			{
				case 247 :
				case 248 :
					flowWithMass = false;
					break;
				default :
					flowWithMass = true;
					break;
			}

			return flowWithMass;
		}

		/// <summary>
		/// Liefert zur Gewichtseinheit die passende Einheit für den Massenbelag.
		/// </summary>
		/// <param name="weightUnit"></param>
		/// <returns></returns>
		[DtmFunctionAttribute("")] 
		[UsedFunctions("")]
		[UsedVariables("")]
		public int MassLayerUnit(int weightUnit)
		{
			int massLayerUnit = 248;

			// Weight units 63, 64 and 65 map to the mass layer unit 247; all others map to 248.
			switch(weightUnit)
			{
				case 63 :
				case 64 :
				case 65 :
					massLayerUnit = 247;
					break;
				default :
					massLayerUnit = 248;
					break;
			}

			return massLayerUnit;
		}

		/// <summary>
		/// Abhängig von der Auswahl der Geschwindigkeit wird die Max-Geschwindigkeit zur
		/// Berechnung von Durchfluss oder Durchfluss berechnet.
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedFunctions("")]
		[DtmFunctionAttribute("")]
		[UsedVariables("InpProcessSpeed,ProcessSpeedPvConst,ProcessSpeedPvMax")]
		public double ProcessSpeedMax(DtmMethodArgument arg)
		{
			double processSpeed = 0.0;

			// Constant sources use the constant speed and variable sources the maximum speed; an
			// unknown source gives 0.0.
			switch (arg.Variables.GetVariable("InpProcessSpeed").ValueInt)
			{
				case (int)Speedsource.constant :
					processSpeed = arg.Variables.GetVariable("ProcessSpeedPvConst").ValueDbl;
					break;
				case (int)Speedsource.fix4mA :
					processSpeed = arg.Variables.GetVariable("ProcessSpeedPvConst").ValueDbl;
					break;
				case (int)Speedsource.max4mA :
					processSpeed = arg.Variables.GetVariable("ProcessSpeedPvMax").ValueDbl;
					break;
				case (int)Speedsource.diApproveFlow :
					processSpeed = arg.Variables.GetVariable("ProcessSpeedPvMax").ValueDbl;
					break;
			}

			return processSpeed;
		}

		/// <summary>
		/// Berechnet aus den angegebenen Wägeergebnissen den Durchfluss
		/// </summary>
		/// <returns></returns>
		[UsedFunctions("WeighAdjustUnitMassFlow")]
		[UsedVariables("WeighCalibrationUnit,ProcessSpeedUnit,WeighCalibrationMode,WeighAdjustUnit")]
		[DtmFunctionAttribute("")]
		public double GetCalcWeighFlow(DtmMethodArgument arg, double weightVal, double periodVal, double speed)
		{
			UnitList unitList = new UnitList(UnitList.Table.HART);
			
			// in SI-Einheiten umrechnen (im Abgleich wird 'in Masseinheit' abgeglichen
			double weight = unitList.ConvertUnit(weightVal, arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt, 61); // kg
			double massflow = 0.0;
			double processSpeed = unitList.ConvertUnit(speed, arg.Variables.GetVariable("ProcessSpeedUnit").ValueInt, 21); // m/s
						
			if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.massFlow)
			{		
				// Masse ist Massenfluss
				massflow = weight * processSpeed;
			}
			else
			{
				// A zero period gives 0 instead of dividing by zero.
				if (periodVal == 0.0)
					massflow = 0.0;
				else 
					// Masse[pro prozesseinheit]
					massflow = weight / periodVal;
			}

			// The empty branch leaves a mass-flow result as computed; only mass-layer units (247,
			// 248) are divided by speed and converted.
			if (WeighAdjustUnitMassFlow(arg))
			{
			}
			else
			{
				// Dividing by speed turns mass flow back into mass per length; zero speed gives
				// infinity or NaN.
				massflow = massflow / processSpeed;
				massflow = unitList.ConvertUnit(massflow, 248, arg.Variables.GetVariable("WeighAdjustUnit").ValueInt);
			}			
			return massflow;
		}

		/// <summary>
		/// Neue Berechnungsmethode für den Durchfluss
		/// </summary>
		/// <returns></returns>
		[DtmFunctionAttribute("")]
		[UsedVariables("WeighCalibrationUnit,WeighCalibrationMode,WeighAdjustUnit")] 
		[UsedFunctions("MassLayerUnit,WeighAdjustUnitMassFlow")]
		public double GetCalcWeighFlowNew(DtmMethodArgument arg, double weight, int weightUnit, double period, double speed, int speedUnit, double length, int lengthUnit, double mass)
		{
			UnitList unitList = new UnitList(UnitList.Table.HART);
			
			// in SI-Einheiten umrechnen (im Abgleich wird 'in Masseinheit' abgeglichen
			double weightL = unitList.ConvertUnit(weight, weightUnit, 61); // kg
			// Period is used unchanged, with no unit conversion.
			double periodL = period; // wird hier ggf. nicht verwendet
			double processSpeedL = unitList.ConvertUnit(speed, speedUnit, 21); // m/s
			double inMesssectionL = unitList.ConvertUnit(length, lengthUnit, 45); // m
			// The calibration unit picks whether the entered mass layer is read as unit 247 or 248
			// before converting to 248.
			int baseMassFlowMeasuringUnit = this.MassLayerUnit(arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt);
			double massL = unitList.ConvertUnit(mass, baseMassFlowMeasuringUnit, 248);
			double massflow = 0.0;
			
			if (WeighAdjustUnitMassFlow(arg))
			{
				// below we'll need mass flow in kg/s, the display unit might not be kg/s
				
				if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.massFlow)				
				{		
					// Masse ist Massenfluss
					massflow = massL;

					// A mass of exactly zero means none was entered; the mass per length is then
					// taken as weight divided by the measuring section length, e.g. 10 kg over 2 m
					// gives 5 before multiplying by speed.
					if (massL == 0.0)
						massflow = weightL / inMesssectionL;
					massflow = massflow * processSpeedL;
				}
				else
				{
					if (periodL == 0.0)
						massflow = 0.0;
					else 
						// Masse[pro prozesseinheit]
						massflow = weightL / periodL;
				}
				// conversion from kg/s to arg.Variables.GetVariable("WeighAdjustUnit").ValueInt
				massflow = unitList.ConvertUnit(massflow, 73, arg.Variables.GetVariable("WeighAdjustUnit").ValueInt);
			}
			else
			{
				if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.massFlow)
					massflow = weightL / inMesssectionL;
				else
				{
                    if (periodL != 0.0)
                        massflow = weightL / periodL;
                    else
						massflow = 0.0;
					// A processSpeedL of zero yields infinity or NaN instead of an exception.
					massflow = massflow / processSpeedL;
				}

				// conversion from the mass layer base unit to arg.Variables.GetVariable("WeighAdjustUnit").ValueInt
				massflow = unitList.ConvertUnit(massflow, 248, arg.Variables.GetVariable("WeighAdjustUnit").ValueInt);
			}
			return massflow;
		}

		/// <summary>
		/// Ändert sich die Geschwindigkeit, dann ändert sich der Massenfluss
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedVariables("WeighCalibrationPoints,InpProcessSpeed,WeighCalibrationMode,WeighCalibrationPointSpeed,WeighCalibrationPointMass,WeighCalibrationPointFlow,ProcessSpeedPvConst,ProcessSpeedUnit,WeighCalibrationUnit,WeighAdjustUnit")]
		[UsedFunctions("WeighAdjustUnitMassFlow,MassLayerUnit")]
		[DtmFunctionAttribute("Ändert sich die Geschwindigkeit, dann ändert sich der Massenfluss")]
		public bool ProcessSpeedChanged(DtmMethodArgument arg)
		{
			bool retVal = true;
			UnitList unitList = new UnitList(UnitList.Table.HART);
			int calibPointsCount = arg.Variables.GetVariable("WeighCalibrationPoints").ValueInt;

		    // Diese Funktionalität ist bedeutungslos, wenn die Geschwindigkeit variabel vorgegeben wird (max4mA, diApproveFlow)
            if (arg.Variables.GetVariable("InpProcessSpeed").ValueInt == (int)Speedsource.max4mA || arg.Variables.GetVariable("InpProcessSpeed").ValueInt == (int)Speedsource.diApproveFlow)
                return retVal;

            // Diese Funktionalität wird nur angewendet, wenn Masse im WM angegeben wird und die Massendurchflussberehnung statt findet.
            // Ansonsten wird nichts berechnet und durchgeführt.
			if (WeighAdjustUnitMassFlow(arg) && arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == (int)WeighCalMode.massFlow)
			{
				ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray instVarSpeed = arg.Variables.GetVariable("WeighCalibrationPointSpeed") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
				ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray instVarMass  = arg.Variables.GetVariable("WeighCalibrationPointMass") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
				ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray instVarFlow  = arg.Variables.GetVariable("WeighCalibrationPointFlow") as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray;
				// Assumes all three arrays hold at least WeighCalibrationPoints entries; the
				// as-casts give null if a variable is not an InstanceVariableArray.
				for (int k=0 ; k<calibPointsCount; k++)
				{
					// Every calibration point speed is overwritten with the constant speed before
					// its flow is recomputed from the stored mass.
					instVarSpeed.Variables[k].ValueDbl = arg.Variables.GetVariable("ProcessSpeedPvConst").ValueDbl;
					int userUnitSpeed = arg.Variables.GetVariable("ProcessSpeedUnit").ValueInt;
					double speedL = unitList.ConvertUnit(instVarSpeed.Variables[k].ValueDbl, userUnitSpeed, 21); // m/s
					
					double masseL = instVarMass.Variables[k].ValueDbl;
					int baseMassFlowMeasuringUnit = this.MassLayerUnit(arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt);
					double basemassL = unitList.ConvertUnit(masseL, baseMassFlowMeasuringUnit, 248);
					double massflowL = basemassL * speedL;
					// The flow is computed in 248 per m/s times m/s and then converted from unit
					// 73 to WeighAdjustUnit, matching GetCalcWeighFlowNew.
					instVarFlow.Variables[k].ValueDbl = unitList.ConvertUnit(massflowL, 73, arg.Variables.GetVariable("WeighAdjustUnit").ValueInt); // kg/s
				}
				// Both arrays are marked OfflineChanged so the recomputed speeds and flows count
				// as edits.
				instVarFlow.Status  = InstanceVariables.InstanceDataStatusTypes.validModified;
				instVarSpeed.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
			}
            // Always returns true, whether or not anything was recalculated.
            return (true);
		}

		/// <summary>
		/// Liefert abhängig von der Reset-Id den Text der Sicherheitsabfrage.
		/// 
		/// e.g. "&lt;reset id=" + id + " /&gt;"
		/// </summary>
		/// <param name="resetInfo"></param>
		/// <returns></returns>
		public override string ResetQuestionText(
			string resetInfo, 
			InstanceVariables devData,
			TextProvider dictionary,
			DtmContext context)
		{
			System.Xml.XmlDocument xmlTempDoc = new System.Xml.XmlDocument();			
			xmlTempDoc.XmlResolver = null;
			xmlTempDoc.LoadXml(resetInfo);
			// A missing or non-numeric id attribute makes Int32.Parse throw; an id not listed
			// gives an empty question text.
			int resetId = Int32.Parse(xmlTempDoc.DocumentElement.GetAttribute("id"));

			string reset_question = "";

            switch (resetId)
            {
                case 1:
                    reset_question = dictionary.Text("welsalio_sId_186");
                    break;
                case 7:
                    reset_question = dictionary.Text("welsalio_sId_187");
                    break;
                case 15:
                    reset_question = dictionary.Text("welsalio_sId_344");
                    break;
                case 6:
                    // This id uses the text key "180" without the prefix the other keys carry.
                    reset_question = dictionary.Text("180");
                    break;
                case 500:
                    reset_question = dictionary.Text("welsalio_sId_115");
                    break;
                case 22:
                    reset_question = dictionary.Text("welsalio_sId_188");
                    break;
                case 24:
                    reset_question = dictionary.Text("welsalio_sId_658");
                    break;
                case 100:
                    reset_question = dictionary.Text("torberio_sId_243"); //Reset fuer ALARMS gesperrt!
                    break;
			}

			return reset_question;
		}

        
        /// <summary>
        /// Varaiblen unabhängig vom Dd erst konvertieren und dann kopieren
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="xeDynamicValues"></param>
        public override void CopyDynamicValuesToInstanceData(DtmMethodArgument arg, XmlElement xeDynamicValues)
        {
            foreach (XmlElement xeDynamicValue in xeDynamicValues.ChildNodes)
            {
                string variableName = xeDynamicValue.GetAttribute("name");
                InstanceVariable instanceVariable = arg.Variables.GetVariable(variableName);
                if (instanceVariable != null)
                {
                    Parameter paramVariable = arg.ParameterList.Items.GetItemByName(variableName);
                    if (paramVariable != null)
                    {
                        // Only parameters flagged Dynamic are copied; values with no matching
                        // instance variable or parameter are skipped.
                        if ((bool)paramVariable.GetPropertyValue("Dynamic", false))
                        {
                            // The value is assigned through ValueStr whatever the variable's type.
                            instanceVariable.ValueStr = xeDynamicValue.GetAttribute("valueStr");
                            switch (xeDynamicValue.GetAttribute("status"))
                            {
                                // Status "3" marks the value as an offline change; any other
                                // status, including a missing one, sets Online.
                                case "3":
                                    instanceVariable.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                                    break;
                                default:
                                    instanceVariable.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Die Variable muss einfach von 8 Hex-Paaren in ein Double umgewandelt, dieses wird dann ganz normal angezeigt
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        [UsedVariables("WeighCalibrationNullRateDate,WeighCalibrationNullRateDateStr")]
        [UsedFunctions("")]
        [DtmFunctionAttribute("NullRate Datum für die Anzeige")]
        public bool PostReadWeighCalibrationNullRateDate(DtmMethodArgument arg)
        {
            // The hex string is decoded outside the try, so a failure in decoding is not caught
            // here.
            byte[] bytes = ByteArray.HexToBytes(arg.Variables.GetVariable("WeighCalibrationNullRateDate").ValueStr);
            try
            {
                // Bytes are year offset from 2000, month, day, hour, minute, second; e.g.
                // 18,3,7,14,5,0 gives 2018-03-07 14:05:00. Fewer than six bytes or an out-of-range
                // field throws and lands in the catch, which stores 0.
                DateTime dateTime = new DateTime(2000 + bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5]);
                arg.Variables.GetVariable("WeighCalibrationNullRateDateStr").ValueDbl = OsSpecificMethods.ToOADate(dateTime);
            }
            catch
            {
                // that's ok, string is empty like it should
                arg.Variables.GetVariable("WeighCalibrationNullRateDateStr").ValueDbl = 0;
            }
            return true;
        }
    }
}
