/*
 * Holds the settings of one device trend and turns them into curve labels and XML. The public
 * get/set properties are what XmlSerializer writes and reads, so SerializeXml and DeSerializeXml
 * round-trip exactly those values. A property missing from incoming XML keeps the default from the
 * constructor or field initializer. GetCurveName picks a label resource id by testing the
 * sub-device type first (Met6xx, then HART or S-version, then the pb bus type, then ff). It then
 * branches on trendMesswertAuswahl, trendMesswertNr, trendMesswertSelect and, for some pressure
 * and capacitive types, the unit number in trendMerkmalMeh.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;


namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// XmlSerializer needs the public parameterless constructor and writes each public property
	/// that has both get and set; the private fields are not written themselves, and XmlSerializer
	/// does not depend on the Serializable attribute.
	/// </summary>
	[Serializable]
	public class DeviceTrendInfo
	{
		/// <summary>
		/// Also runs at the start of every deserialization, before XML values are applied, so these
		/// values remain only when the XML has no Version or DtmVersion element.
		/// </summary>
		public DeviceTrendInfo()
		{
			version = "0.92";//@Smart3: Update version.
			dtmVersion = "0.001.001";
		}

		private string version;
		private string dtmVersion;
		private double density;
		private int trendMerkmalStart;
		private int trendMerkmalStop;
		private int trendMerkmalMeh;
		private int trendOptionModus;
		private int trendOptionTemp;
		private int trendOptionStart;
		private int trendOptionStop;
		private double trendMerkmalRaster;
		private double trendMerkmalDifferenz;
		private double trendMerkmalStartVal;
		private double trendMerkmalStopVal;
		private int trendMesswertAuswahl;
		private int trendMesswertNr;
		private int trendMesswertSelect;
		private int trendOptionStopAuto;
		private int trendAktAnzahl;
		private double trendStartTime;
		private double trendLoadTime;
		/// <summary>
		/// Empty-string initializers make an unset tag or text id read as "" rather than null.
		/// </summary>
		private string trendMesswertTag = "";
		private int trendCurveNr; //Index of selected curve
		private int trendTriggerValue;
		private string trendTriggerTextId = "";
		private string trendValueTextId = "";
		private string trendTempTextId = "";
		/// <summary>
		/// The defaults 3 and 1 stay in effect when XML written without these elements is
		/// deserialized.
		/// </summary>
		private int trendValueFormat = 3;//@Smart3: Added saving/restoring of new settings
		private int trendTempFormat = 1;
		//Merkmal-Nr. and Scale-Nr
		public int TrendMerkmalStart{
			set{trendMerkmalStart=value;}
			get{return trendMerkmalStart;}
		}
		//Merkmal-Nr. and Scale-Nr
		public int TrendMerkmalStop{
			set{trendMerkmalStop=value;}
			get{return trendMerkmalStop;}
		}

		//Scale-Nr
		public int TrendMerkmalMeh{
			set{trendMerkmalMeh=value;}
			get{return trendMerkmalMeh;}
		}
		public int TrendOptionModus{
			set{trendOptionModus=value;}
			get{return trendOptionModus;}
		}
		//no transfer to CSVP file!
		public int TrendOptionTemp{
			set{trendOptionTemp=value;}
			get{return trendOptionTemp;}
		}
		//Value
		public int TrendOptionStart{
			set{trendOptionStart=value;}
			get{return trendOptionStart;}
		}
		public int TrendOptionStop{
			set{trendOptionStop=value;}
			get{return trendOptionStop;}
		}
		//Value
		public double TrendMerkmalRaster{
			set{trendMerkmalRaster=value;}
			get{return trendMerkmalRaster;}
		}

		public double TrendMerkmalDifferenz{
			set{trendMerkmalDifferenz=value;}
			get{return trendMerkmalDifferenz;}
		}
		//Value
		public double TrendMerkmalStartVal{
			set{trendMerkmalStartVal=value;}
			get{return trendMerkmalStartVal;}
		}
		//Value
		public double TrendMerkmalStopVal{
			set{trendMerkmalStopVal=value;}
            get{return trendMerkmalStopVal;}
        }
		public int TrendMesswertAuswahl{
			set{trendMesswertAuswahl=value;}
			get{return trendMesswertAuswahl;}
		}
		public int TrendMesswertNr{
			set{trendMesswertNr=value;}
			get{return trendMesswertNr;}
		}

		public int TrendMesswertSelect{
			set{trendMesswertSelect=value;}
			get{return trendMesswertSelect;}
		}
		public int TrendOptionStopAuto{
			set{trendOptionStopAuto=value;}
			get{return trendOptionStopAuto;}
		}
		//no transfer to CSVP file!
		public int TrendAktAnzahl{
			set{trendAktAnzahl=value;}
			get{return trendAktAnzahl;}
		}
		//no transfer to CSVP file!
		public double TrendStartTime{
			set{trendStartTime=value;}
			get{return trendStartTime;}
		}
		//no transfer to CSVP file!
		public double TrendLoadTime{
			set{trendLoadTime=value;}
			get{return trendLoadTime;}
		}
		public string Version{
			set{version=value;}
			get{return version;}
		}
		public string DtmVersion{
			set{dtmVersion=value;}
			get{return dtmVersion;}
		}
		public double Density{
			set{density=value;}
			get{return density;}
		}
		public string TrendValueTextId{
			set{trendValueTextId=value;}
			get{return trendValueTextId;}
		}
		public string TrendTempTextId{
			set{trendTempTextId=value;}
			get{return trendTempTextId;}
		}
		//@Smart3: Added saving/restoring of new settings
		public int TrendValueFormat {
			set {trendValueFormat = value;}
			get {return trendValueFormat;}
		}
		public int TrendTempFormat {
			set {trendTempFormat = value;}
			get {return trendTempFormat;}
		}
		public string TrendMesswertTag{
			set{trendMesswertTag=value;}
			get{return trendMesswertTag;}
		}
		public int TrendCurveNr{
			set{trendCurveNr=value;}
			get{return trendCurveNr;}
		}
		public int TrendTriggerValue{
			set{trendTriggerValue=value;}
			get{return trendTriggerValue;}
		}
		public string TrendTriggerTextId{
			set{trendTriggerTextId=value;}
			get{return trendTriggerTextId;}
		}

		/// <summary>
		/// Builds a metric UnitList on each call and returns its text for the unit number held in
		/// TrendMerkmalMeh.
		/// </summary>
		public string GetUnit(){
			UnitList ul = new UnitList((int)UnitList.UnitSystem.UNITSYSTEM_METRIC);
			return ul.Unit (TrendMerkmalMeh);
		}

		/// <summary>
		/// The tests run in a fixed order, so a Met6xx device gets the MET labels even if it would
		/// also pass a later check; a sub-device matching none of the four checks gets the empty
		/// string. The result is a resource id string, not display text.
		/// </summary>
		public string GetCurveName(string SubDeviceType){
			string name = "";
			UnitList ul = new UnitList((int)UnitList.UnitSystem.UNITSYSTEM_METRIC);
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId (SubDeviceType);
			if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx){
				name = this.GetCurvesNameMET();
			}else
				if(subDeviceId.IsHartDevice() || subDeviceId.IsSVersion()){
					name = GetCurvesNameHart(SubDeviceType);
				}else
					if(subDeviceId.BusType == ZalvarenSubDeviceId.BusTypes.pb){
						name = GetCurvesNamePb(SubDeviceType);
					}else
						if(subDeviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff){
							name = GetCurvesNameFf(SubDeviceType);
						}

			return name;
		}

		/// <summary>
		/// Example: trendMesswertAuswahl 0, trendMesswertNr 2, trendMesswertSelect 3 gives "18" for
		/// any measuring type; with Nr 1 on a barRel device whose unit is psi it reaches the inner
		/// switch and gives "10144".
		/// </summary>
		private string GetCurvesNameHart(string SubDeviceType){
			string displayName = "";
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId (SubDeviceType);
			switch (trendMesswertAuswahl) {
				case 0:
					// The Nr/Select pairs are checked before the measuring type, so they take
					// precedence over the unit-based choice below.
					if((trendMesswertNr == 2) && (trendMesswertSelect == 2)){
						displayName = "19";
					}else
						if((trendMesswertNr == 2) && (trendMesswertSelect == 3)){
							displayName = "18";
						}else
							if((trendMesswertNr == 3) && (trendMesswertSelect == 2)){
								displayName = "128";
							}else
							{
								//this is the EddSupport Ressource Id of its text "Value"
								switch(subDeviceId.MeasType){
									case ZalvarenSubDeviceId.MeasuringTypes.barRel:
									case ZalvarenSubDeviceId.MeasuringTypes.barDif:
									    // A pressure unit picks the pressure label; any other unit
									    // on a barRel or barDif device gives "2003".
									    if(isDruckMeh(trendMerkmalMeh))
											displayName = "10144";//###EddSupport Ressource Id Pressure
										else
											displayName = "2003";
										break;
									// Same rule as barRel and barDif, but the pressure label is
									// "10139".
									case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
									    if(isDruckMeh(trendMerkmalMeh))
											displayName = "10139";
										else
											displayName = "2003";
										break;
								    case ZalvarenSubDeviceId.MeasuringTypes.cap:
										UnitList ul = new UnitList((int)UnitList.UnitSystem.UNITSYSTEM_METRIC);
										// Compares against the number UnitList assigns to pF; any
										// other unit gives "2003".
										if(trendMerkmalMeh == ul.UnitNo("pF"))
											displayName = "176";
										else
											displayName = "2003";
											break;
										default:
											// Needs SubDeviceType to have at least two
											// characters; a shorter one makes Substring throw.
											if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && SubDeviceType.Substring(SubDeviceType.Length-2) == "67")
												displayName = "130";
											else
												displayName = "8";
											break;
									}
							}
						break;
				// Only a barAbs device with Select 4 gets the editor id; every other combination
				// gets "9".
				case 1:
					if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs && trendMesswertSelect == 4)
						displayName = "editor1_sId_124";
					else
						displayName = "9";
					break;
				case 2:
					// barAbs with Select 4 gets the editor id only for Nr 3 or 10; all other cases
					// give "11".
					if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs && trendMesswertSelect == 4)
						if(trendMesswertNr == 3 || trendMesswertNr == 10){
							displayName = "editor2_sId_52";
						}else
							displayName = "11";
					else
						displayName = "11";
					break;
				case 3:
					displayName = "10";
					break;
				// The two ifs need different Nr values, so at most one assigns; any other
				// Nr/Select pair leaves the empty string.
				case 4:
					if((trendMesswertNr == 3) && (trendMesswertSelect == 2))
						displayName = "129";
					if((trendMesswertNr == 1) && (trendMesswertSelect == 2))
						if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && SubDeviceType.Substring(SubDeviceType.Length-2) == "67")
							displayName = "131";
						else
							displayName = "2003";
					break;
					// Values 15 and 17 share "57"; 16 and any value without a case return the
					// empty string.
					case 15:
					case 17:
					displayName = "57";
					break;
					case 16:
					break;
			}
			return displayName;
		}

		/// <summary>
		/// This method gets the name of a curve if the device has the PROFIBUS-PA connection
		/// All PA-PC-measuring devices, are capacitive
		/// </summary>
		/// <param name="SubDeviceType"></param>
		/// <returns>name of curve to be shown in the ZF menu</returns>
		private string GetCurvesNamePb(string SubDeviceType){
			string displayName="";
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId (SubDeviceType);
			// Like the HART variant, case 0 checks Nr/Select pairs first, but it has no Nr 2 /
			// Select 3 pair, so that combination falls through to the measuring-type labels.
			switch (trendMesswertAuswahl) {
				case 0:
					if((trendMesswertNr == 2) && (trendMesswertSelect == 2)){
						displayName = "19";
					}else
						if((trendMesswertNr == 3) && (trendMesswertSelect == 2)){
							displayName = "128";
						}else
						{
							//this is the EddSupport Ressource Id of its text "Value"
							switch(subDeviceId.MeasType){
								// Unlike the HART variant, all three pressure types share one
								// pressure label, "47", when the unit is a pressure unit.
								case ZalvarenSubDeviceId.MeasuringTypes.barRel:
								case ZalvarenSubDeviceId.MeasuringTypes.barDif:
								case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
									if(isDruckMeh(trendMerkmalMeh))
										displayName = "47";//###EddSupport Ressource Id Pressure
									else
										displayName = "2003";
									break;
								default:
									if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && SubDeviceType.Substring(SubDeviceType.Length-2) == "67")
										displayName = "130";
									else
										displayName = "46";
									break;
							}
						}

					break;

				// Here the pressure types get "46" and all others "47", the reverse of the case 0
				// fallback.
				case 1:
					switch(subDeviceId.MeasType){
						case ZalvarenSubDeviceId.MeasuringTypes.barRel:
						case ZalvarenSubDeviceId.MeasuringTypes.barDif:
						case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
							displayName = "46";
							break;
						default:
							displayName = "47";
							break;
					}
					break;
				case 2:
					displayName = "48";
					break;
				// The three checks test distinct Nr/Select pairs, so at most one assigns; both
				// switch branches assign "3800" for Nr 3 and Select 2, so measuring type does not
				// change the result. Example: Nr 18, Select 3 gives "123"; an unmatched pair
				// returns "".
				case 3:
					if((trendMesswertNr == 1) && (trendMesswertSelect == 2))
						displayName = "3741";
					switch(subDeviceId.MeasType){
						case ZalvarenSubDeviceId.MeasuringTypes.barRel:
						case ZalvarenSubDeviceId.MeasuringTypes.barDif:
						case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
							if((trendMesswertNr == 3) && (trendMesswertSelect == 2))
								displayName = "3800";
							break;
						default:
							if((trendMesswertNr == 3) && (trendMesswertSelect == 2))
								displayName = "3800";
							break;
					}
					if((trendMesswertNr == 18) && (trendMesswertSelect == 3))
						displayName = "123";
					break;
				// Same mapping as case 4 in the HART variant; pairs other than Nr 3 or Nr 1 with
				// Select 2 return the empty string.
				case 4:
					if((trendMesswertNr == 3) && (trendMesswertSelect == 2))
						displayName = "129";
					if((trendMesswertNr == 1) && (trendMesswertSelect == 2))
						if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && SubDeviceType.Substring(SubDeviceType.Length-2) == "67")
							displayName = "131";
						else
							displayName = "2003";
					break;
			}
			return displayName;
		}

		/// <summary>
		/// Follows the pb variant except that case 0 gives "47" to pressure types without checking
		/// the unit, and case 3 maps Nr 1, 2 and 3 with Select 2 to "120", "121" and "122".
		/// </summary>
		private string GetCurvesNameFf(string SubDeviceType){
			string displayName="";
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId (SubDeviceType);
			switch (trendMesswertAuswahl) {
				case 0:
					if((trendMesswertNr == 2) && (trendMesswertSelect == 2)){
						displayName = "19";
					}else
						if((trendMesswertNr == 3) && (trendMesswertSelect == 2)){
							displayName = "128";
						}else
						{
							//this is the EddSupport Ressource Id of its text "Value"
							switch(subDeviceId.MeasType){
								case ZalvarenSubDeviceId.MeasuringTypes.barRel:
								case ZalvarenSubDeviceId.MeasuringTypes.barDif:
								case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
									displayName = "47";
									break;
								default:
									if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && SubDeviceType.Substring(SubDeviceType.Length-2) == "67")
										displayName = "130";
									else
										displayName = "46";
									break;
							}
						}
					break;
				case 1:
					switch(subDeviceId.MeasType){
						case ZalvarenSubDeviceId.MeasuringTypes.barRel:
						case ZalvarenSubDeviceId.MeasuringTypes.barDif:
						case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
							displayName = "46";
							break;
						default:
							displayName = "47";
							break;
					}
					break;
				case 2:
					displayName = "48";
					break;
				case 3:
					if((trendMesswertNr == 1) && (trendMesswertSelect == 2))
						displayName = "120";
					if((trendMesswertNr == 2) && (trendMesswertSelect == 2))
						displayName = "121";
					if((trendMesswertNr == 3) && (trendMesswertSelect == 2))
						displayName = "122";
					if((trendMesswertNr == 18) && (trendMesswertSelect == 3))
						displayName = "123";
					break;
				case 4:
					if((trendMesswertNr == 3) && (trendMesswertSelect == 2))
						displayName = "129";
					if((trendMesswertNr == 1) && (trendMesswertSelect == 2))
						if(subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && SubDeviceType.Substring(SubDeviceType.Length-2) == "67")
							displayName = "131";
						else
							displayName = "2003";
					break;
			}
			return displayName;
		}

		/// <summary>
		/// Depends only on trendMesswertAuswahl and takes no sub-device type; values outside 0 to 3
		/// give the empty string.
		/// </summary>
		private string GetCurvesNameMET(){
			string displayName="";
			switch (trendMesswertAuswahl) {
				case 0:
					displayName="3804";
					break;
				case 1:
					displayName="9";
					break;
				case 2:
					displayName="11";
					break;
				case 3:
					displayName="10";
					break;
			}
			return displayName;
		}


		/// <summary>
		/// Returns true if iMeh equals the metric UnitList number of any of the 14 listed pressure
		/// units; every comparison runs with no early return, and each call builds a new UnitList.
		/// </summary>
		private bool isDruckMeh(int iMeh){
			bool druck=false;
			UnitList ul = new UnitList((int)UnitList.UnitSystem.UNITSYSTEM_METRIC);
			if(iMeh==ul.UnitNo("inH2O"))
				druck=true;
			if(iMeh==ul.UnitNo("inHg"))
				druck=true;
			if(iMeh==ul.UnitNo("ftH2O"))
				druck=true;
			if(iMeh==ul.UnitNo("mmH2O"))
				druck=true;
			if(iMeh==ul.UnitNo("mmHg"))
				druck=true;
			if(iMeh==ul.UnitNo("psi"))
				druck=true;
			if(iMeh==ul.UnitNo("bar"))
				druck=true;
			if(iMeh==ul.UnitNo("mbar"))
				druck=true;
			if(iMeh==ul.UnitNo("g/cm²"))
				druck=true;
			if(iMeh==ul.UnitNo("kg/cm²"))
				druck=true;
			if(iMeh==ul.UnitNo("Pa"))
				druck=true;
			if(iMeh==ul.UnitNo("kPa"))
				druck=true;
			if(iMeh==ul.UnitNo("torr"))
				druck=true;
			if(iMeh==ul.UnitNo("ATM"))
				druck=true;
			return druck;
		}





		/// <summary>
		/// This method serializes the class DeviceTrendInfo to a XML-string
		/// </summary>
		public string SerializeXml()
		{
			// A new XmlSerializer is built per call. Because StringWriter reports UTF-16, the XML
			// declaration in the returned string names utf-16.
			XmlSerializer xser = new XmlSerializer(typeof(DeviceTrendInfo));
			StringWriter writer = new StringWriter();
		
			// Serializing to XML-file
			xser.Serialize(writer, this);
			return writer.ToString();

		}

		/// <summary>
		/// This method deserializes a XML-string to a class DeviceTrendInfo
		/// </summary>
		public static DeviceTrendInfo DeSerializeXml(string content)
		{
			// Reads XML in the shape SerializeXml produces; elements absent from content keep the
			// constructor and initializer defaults.
			XmlSerializer xser = new XmlSerializer(typeof(DeviceTrendInfo));
			StringReader reader = new StringReader(content);
			XmlReaderSettings settings = new XmlReaderSettings();
			// Ignore skips a DOCTYPE instead of throwing as the default Prohibit setting would,
			// and a null resolver keeps external entities and schemas from being loaded.
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			// Malformed XML or a root element other than DeviceTrendInfo makes Deserialize throw
			// InvalidOperationException.
			XmlReader xmlReader = XmlReader.Create(reader, settings);
			// Deserializing XML-file
			return (DeviceTrendInfo)xser.Deserialize(xmlReader);
		}

	}
}
