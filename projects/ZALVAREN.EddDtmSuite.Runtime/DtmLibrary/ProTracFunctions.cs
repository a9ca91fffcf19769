using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Funktionen für das Exportfunktionsobjekt ProTrac
	/// </summary>
	public partial class ProTracFunctions : PlicsMethods
	{
		public ProTracFunctions()
		{
		}
		
		#region Hilfsfunktionen

		/// <summary>
		/// Anzahl der ChangeCounter, get Response für das DD
		/// </summary>
		[UsedVariables("")]
		[UsedFunctions("IsCompatibleVersion")]
		[DtmFunction("")]
		public override string GetChangeCounterList(DtmMethodArgument arg)
		{
			// Entries are comma separated with no spaces; callers split on this format, so added
			// names need a leading comma and no blanks.
			string list="ChangeCounterSum,ChangeCounterMassFlow,ChangeCounterLinDataLevel,ChangeCounterLinDataDensity,ChangeCounterMeasurementData,ChangeCounterProcessTempComp,ChangeCounterUserParameter";
			
			// The belt scale counter is appended only when IsCompatibleVersion accepts "D" for the
			// current variables, so the list has seven or eight entries.
			if(this.IsCompatibleVersion("D", arg.Variables))
				list+=",ChangeCounterBeltScale";
			
			return list;
		}

		/// <summary>
		/// Text "Applikation:"
		/// </summary>
		[UsedVariables("ApplicationTypeSel")]
		[UsedFunctions("ApplicationText")]
		[DtmFunction("")]
		public override string SgHeaderTextCol2(DtmMethodArgument arg)
		{
			// Produces the dictionary text for "2224" followed by ": " and the application text,
			// for example "Application: ---" when the selection is out of range.
			return arg.Dictionary.Text("2224")+": "+ApplicationText(arg.Variables.GetVariable("ApplicationTypeSel").ValueInt,arg);
		}

		/// <summary>
		/// Gibt die Geräteklasse für den übergebenen Gerätetyp zurück
		/// </summary>
		/// <param name="devTypeId"></param>
		/// <returns></returns>
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("")]
		public ProtracDeviceClass GetDeviceClass(string devTypeId)
		{
			ProtracDeviceClass devClass=ProtracDeviceClass.undefined;
			// Only the DeviceTypeNo part of the id decides the class; any number not listed below
			// stays undefined, so a new device type must be added here to get a class.
			ZalvarenSubDeviceId subDevId=new ZalvarenSubDeviceId(devTypeId);
			
			switch (subDevId.DeviceTypeNo) {
				case "200": //Matchline
				case "223": //Matchline-X
				case "201": //Microline
				case "222": //Microline-X
				case "202": //Beetleline
				case "211": //Beetleline-X
					devClass=ProtracDeviceClass.soliAndFiber;
					break;
				case "203": //MiniPro-C
				case "210": //MiniPro-C-X
				case "204": //MiniPro-P
				case "209": //MiniPro-P-X
				case "205": //MiniFork
				case "208": //MiniFork-X
				case "197": //OverScan (Level)
				case "196": //OverScan (Density)
					devClass=ProtracDeviceClass.mini;
					break;
				case "206": //WeighPro
				case "207": //WeighPro-X
					devClass=ProtracDeviceClass.weigh;
					break;
			}
			
			return devClass;
		}
		
		/// <summary>
		/// Liefert den Text für die Applikation
		/// </summary>
		[UsedFunctions("")]
		[UsedVariables("")]
		[DtmFunction("")]
		public string ApplicationText(int app,DtmMethodArgument arg)
		{
			// The position in this array is the ApplicationTypeSel value, so entries must keep
			// their order; inserting or removing one shifts the label of every later application.
			string[] apptxt={"1290","4331","2914","7604","7605","7608","7602","7603","jdoe_sId_453","7606","7609"};

			// Values outside the array, including negative ones, show "---" instead of throwing an
			// index exception.
			if(app<0 || app>=apptxt.Length){
				// keine Anzeige bei falscher Zahl
				return "---";
			}else{
				return arg.Dictionary.Text(apptxt[app]);
			}
		}


		#endregion

		#region DTM Interne Funktionen

		/// <summary>
		/// Enveloppe-Kurven Funktionalität für den Gerätetypen initialisieren
		/// </summary>
		/// <param name="subDeviceTypeId"></param>
		/// <returns></returns>
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("")]
		public override bool EchoCurveAvailable(string subDeviceTypeId)
		{
			// This device family never offers echo curves.
			return false;
		}

		/// <summary>
		/// TREND-Funktionalität für den Gerätetypen initialisieren
		/// </summary>
		/// <param name="subDeviceTypeId"></param>
		/// <returns></returns>
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("")]
		public override bool DtmTrendAvailable(string subDeviceTypeId)
		{
			// Trend recording is always offered for every sub device type of this family.
			return true;
		}

		#endregion

		#region Standardize/XRay filter functions

		/// <summary>
		/// filter function
		/// this function returns whether the block with the passed number and
		/// type should be visible in the Block or not.
		/// </summary>
		/// <param name="blockNo"></param>
		/// <param name="blockType"></param>
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("")]
		public override bool BlockArrayNodeFilter(int blockNo, string blockType, string blockPhys, InstanceVariables devData, int parentBlockNo, DtmContext context)
		{
			// Every standardize and X-ray block is shown; the number of blocks is limited only by
			// BlockArrayNodeCount.
			return true;
		}
		#endregion
		#region Standardize/XRay filter functions

		/// <summary>
		// returns count of physical blocks of specified type present on the device
		/// </summary>
		/// <param name="nodeType">type of the node</param>
		/// <param name="context"></param>
		/// <returns>number of physical blocks of specified type</returns>
		[UsedVariables("")]
		[UsedFunctions("GetInputCount")]
		[DtmFunction("")]
		public override int BlockArrayNodeCount(string nodeType, DtmContext context, InstanceVariables devData)
		{
			int count = 0;
			// Unknown node types yield zero blocks, so they never appear in the block tree.
			switch (nodeType)
			{
				case "$autoStandardize":
					// Each auto standardize block corresponds to one input configured as a
					// standardize slave.
					count = this.GetInputCount(Applications.stdSlave, devData);
					break;
				case "$xRayAlarm":
					count = this.GetInputCount(Applications.xRayAlarm, devData);
					break;
				default:
					break;
			}
			return count;
		}

		#endregion
		/// <summary>
		/// L&auml;sst Hardwaretausch zu 
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("Elektroniktausch existiert für diesen Device-Type")]
		public override bool HardwareExchangeSupported(DtmContext context)
		{
			switch (context.DeviceTypeId)
			{
				// These device type ids never allow hardware exchange, whatever the vendor setting
				// says; every other id follows the vendor flag.
				case "71223":
				case "71222":
				case "71210":
				case "71209":
				case "71208":
				case "71196":
				case "71211":
					return false;
				default:
					return context.DtmVendor.HardwareExchangeFunction;
			}
		}

		[UsedVariables("")]
		[UsedFunctions("GetInputCount")]
		[DtmFunction("")]
		public string InputStandardizeLabel(DtmMethodArgument arg)
		{
			string label=arg.Dictionary.Text("jdoe_sId_462");
			// The block number is added only when more than one such input exists; BlockNo is zero
			// based, so the first block is shown as (1).
			if(this.GetInputCount(Applications.stdSlave, arg.Variables)>1)
				label+=string.Format("({0})",arg.BlockNo+1);
			return label;
		}

		[UsedVariables("")]
		[UsedFunctions("GetInputCount")]
		[DtmFunction("")]
		public string InputXRayLabel(DtmMethodArgument arg)
		{
			string label=arg.Dictionary.Text("7603");
			// Same numbering rule as the standardize label: a single X-ray input keeps the plain
			// text, several get (1), (2) and so on.
			if(this.GetInputCount(Applications.xRayAlarm, arg.Variables)>1)
				label+=string.Format("({0})",arg.BlockNo+1);
			return label;
		}

		/// <summary>
		/// Label für die Einheit auf Seite Abgleich
		/// </summary>
		[UsedVariables("ApplicationTypeSel")]
		[UsedFunctions("")]
		[DtmFunction("Label für die Einheit auf Seite Abgleich")]
		public string DensityAdjustUnitLabelId(DtmMethodArgument arg)
		{
			string labelOut = "jdoe_sId_294";
			// The raw integer is cast without a range check; any value other than mass flow falls
			// to the default label.
			Applications app=(Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;
			switch (app)
			{
				case Applications.massFlow:
				{
					labelOut="1104"; //kg
	                break;
				}
				default:
				{
					labelOut="jdoe_sId_294"; //% RNS
	                break;
	            }
			}

		    return labelOut;
		}

		/// <summary>
		/// Label für den max-Wert auf Seite Abgleich
		/// </summary>
		[UsedVariables("ApplicationTypeSel")]
		[UsedFunctions("")]
		[DtmFunction("Label für den max-Wert auf Seite Abgleich")]
		public string DensityAdjustOutMaxLabelId(DtmMethodArgument arg)
		{
			string labelOut = "jdoe_sId_531";
			// Only mass flow changes the label; all other applications share the default text.
			Applications app=(Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;
			switch (app)
			{
				case Applications.massFlow:
				{
					labelOut="jdoe_sId_637"; //Nennbelastung
	                break;
				}
				default:
				{
					labelOut="jdoe_sId_531"; //Max. Ausgang
	                break;
	            }
			}
		
			return labelOut;
		}

		/// <summary>
		/// Label für den min-Wert auf Seite Abgleich
		/// </summary>
		[UsedVariables("ApplicationTypeSel")]
		[UsedFunctions("")]
		[DtmFunction("Label für den min-Wert auf Seite Abgleich")]
		public string DensityAdjustOutMinLabelId(DtmMethodArgument arg)
		{
			string labelOut = "jdoe_sId_532";
			// Only mass flow changes the label; all other applications share the default text.
			Applications app=(Applications)arg.Variables.GetVariable("ApplicationTypeSel").ValueInt;
		    // select line
			switch (app)
			{
				case Applications.massFlow:
				{
					labelOut="jdoe_sId_638"; //Min. Belastung
	                break;
				}
				default:
				{
					labelOut="jdoe_sId_532"; //Min. Ausgang
	                break;
	            }
			}
		
			return labelOut;
		}

		/// <summary>
		/// HeaderInfo auf Seite TempComp
		/// </summary>
		[UsedVariables("DensityAdjustUnit")]
		[UsedFunctions("")]
		[DtmFunction("HeaderInfo auf Seite TempComp")]
		public string TempCompHeaderInfoId(DtmMethodArgument arg)
		{
			string labelOut = "jdoe_sId_337";

			// The header text changes only when the unit variable holds exactly 104; any other
			// value keeps the default header.
			if (arg.Variables.GetVariable("DensityAdjustUnit").ValueInt == 104)
			{
				labelOut = "jdoe_sId_831";
			}
			return labelOut;
		}

		/// <summary>
		/// Zuweisung der Sprachvariablen im Menu das muss in der DD nachgebildet werden
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		[UsedVariables("FirmwareVersion")]
		[UsedFunctions("")]
		[DtmFunction("")]
		[DDExportableList()]
		public override SelectionList DisplaySprache(DtmMethodArgument arg)
		{
			// Item order here is the order shown in the menu, and the first value of each item is
			// the code sent to the device, so codes must not be changed.
			SelectionList langs = new SelectionList();
			
			// Sprachvariablen ermitteln und in die Liste eintragen
			langs.Items.Add(new SelctionListItem("49",arg.Dictionary.Text("2617")));	//English
			langs.Items.Add(new SelctionListItem("1",arg.Dictionary.Text("2618")));	//Deutsch
			langs.Items.Add(new SelctionListItem("33",arg.Dictionary.Text("2619")));	//French
			langs.Items.Add(new SelctionListItem("34",arg.Dictionary.Text("2620")));	//Spanish 
			
			// Sprache "Brasilianisch-Portugiesisch" ist erst ab Software-Version >=1+7.3 verfügbar.
			// Achtung: hier wird mittels Ganzzahlen verglichen, deshalb wird konvertiert!!
			DeviceVersionInfo VersionNo = new DeviceVersionInfo(arg.Variables.GetVariable("FirmwareVersion").ValueStr); 
			// The firmware version string is compared as one composite integer, not text, so
			// multi-digit parts order correctly; only at or above 1070003 is Portuguese offered,
			// and it sits between Spanish and Italian in the list order.
			if (VersionNo.Composite >= 1070003)
			{
				langs.Items.Add(new SelctionListItem("35", arg.Dictionary.Text("jdoe_sId_120206_080650")));	//Portuguese
			}
			
			langs.Items.Add(new SelctionListItem("7",arg.Dictionary.Text("2615")));	//Italian
			langs.Items.Add(new SelctionListItem("39",arg.Dictionary.Text("2621")));	//Russian
			langs.Items.Add(new SelctionListItem("31",arg.Dictionary.Text("2622")));	//Japaneese
		    return langs;
		}

		[DDExportableList()]
		[UsedVariables("")]
		[UsedFunctions("")]
		[DtmFunction("")]
		public SelectionList FalseSignalFunctionList(DtmMethodArgument arg)
		{
			SelectionList falseSignFun = new SelectionList();
			// Off is the only choice offered, so the false signal function cannot be set to
			// anything else from this list.
			falseSignFun.Items.Add(new SelctionListItem(0, arg.Dictionary.Text("6081")));			//Off
	        return falseSignFun;
		}

		/// <summary>
		/// Gibt die Liste mit Applikationen abhängig von Gerätetyp und Nutzung zurück
		/// </summary>
		[UsedVariables("")]
		[UsedFunctions("ApplicationSelForTypeAndUsage")]
		[DDExportableList()]
		[DtmFunction("")]
		public SelectionList ApplicationSel(DtmMethodArgument arg)
		{
			// Builds the application list through the shared helper with both flags set and zero
			// as the last argument, keeping one code path for all application lists.
			return ApplicationSelForTypeAndUsage(arg, true, true, 0);
		}
	}
}
