/*
 * Builds the choice lists (value and display text pairs) that device parameters offer, and keeps
 * an SMS provider selection and an SMS number in step through an XML provider file. Each public
 * list method reads instance variables through arg.Variables and branches on block type, sensor
 * type, approval flags, device type id and firmware compatibility. It then returns a new
 * SelectionList, so the methods share no state apart from the argument they receive. Display texts
 * come from arg.Dictionary by key, and unit names come from UnitList. The two SMS methods both go
 * through loadSmsProviderDoc, which numbers the providers in document order so that each one's id
 * matches the other's lookup.
 */
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System.Collections.Generic;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public partial class MetScanPrMethods : DtmMethodsBase
	{
		/// <summary>
		/// Copies the number of the selected provider into SmsNumber. The selection in
		/// SmsProviderSel is matched against the id attributes that loadSmsProviderDoc writes at
		/// load time, so a selection of "3" picks the fourth element in document order. If the file
		/// cannot be loaded, the method returns and SmsNumber is left unchanged.
		/// </summary>
		[DtmFunction("SMS Provider")]
		[UsedVariables("SmsModem,SmsProviderSel")]
		public void ChangeSmsProvider(DtmMethodArgument arg)
		{
			string smsAnbieterSel =  arg.Variables.GetVariable("SmsProviderSel").ValueStr;
			XmlDocument providerDoc=loadSmsProviderDoc(arg);
			if (providerDoc==null) return;
			// The path looks one level below each child of sms_provider_list and needs an exact
			// string match on the generated id attribute.
			XmlElement provider=providerDoc.SelectSingleNode("sms_provider_list/*/provider[@id=\""+smsAnbieterSel+"\"]") as XmlElement;
			if (provider!=null)
			{
				// Both branches mark SmsNumber with SetOfflineChanged, so the number is flagged
				// whether it is filled in or cleared to an empty string.
				arg.Variables.GetVariable("SmsNumber").ValueStr=provider.GetAttribute("nr");
				arg.Variables.GetVariable("SmsNumber").SetOfflineChanged();
			}
			else
			{
				arg.Variables.GetVariable("SmsNumber").ValueStr="";
				arg.Variables.GetVariable("SmsNumber").SetOfflineChanged();
			}
		}
	
		/// <summary>
		/// Does the reverse lookup of ChangeSmsProvider: it finds the first provider whose nr
		/// attribute equals the current SmsNumber text and stores that provider's generated id.
		/// Only an exact text match counts, so a number written with different spacing or a prefix
		/// falls to the fallback value. Unlike ChangeSmsProvider, this method does not call
		/// SetOfflineChanged on the variable it writes.
		/// </summary>
		[UsedVariables("SmsProviderSel")]
		[DtmFunction("SMS Provider zur Rufnummer suchen")]
		public void GetSmsProvider(DtmMethodArgument arg)
		{
			string rn =  arg.Variables.GetVariable("SmsNumber").ValueStr;
			XmlDocument providerDoc=loadSmsProviderDoc(arg);
			if (providerDoc==null) return;
			// Ids come from the same load-time numbering that ChangeSmsProvider uses, so an id
			// written here can be looked up there as long as the file order stays the same.
			XmlElement provider=providerDoc.SelectSingleNode("sms_provider_list/*/provider[@nr=\""+rn+"\"]") as XmlElement;
			if (provider!=null)
				arg.Variables.GetVariable("SmsProviderSel").ValueStr=provider.GetAttribute("id");
			else
				arg.Variables.GetVariable("SmsProviderSel").ValueStr="10000"; //no provider
		}
		/// <summary>
		/// Loads xml/provider.xml under arg.Context.DtmPath and gives every provider a fresh
		/// numeric id. It returns null if the load fails for any reason. Both callers depend on
		/// that null and return quietly after the error has been reported.
		/// </summary>
		private XmlDocument loadSmsProviderDoc(DtmMethodArgument arg)
		{
			int i= 0;

			XmlDocument providerDoc=new XmlDocument();
			// A null XmlResolver stops XmlDocument from fetching external resources, such as a
			// referenced DTD or external entities, while the file loads.
			providerDoc.XmlResolver=null;
			try
			{
				providerDoc.Load(System.IO.Path.Combine(arg.Context.DtmPath, System.IO.Path.Combine("xml","provider.xml")));	
			}
			catch
			{
				// Any exception from Load is reported as "File not found", which includes a file
				// that exists but is malformed. No exception reaches the caller.
				arg.Context.OnError("File not found:"+System.IO.Path.Combine(arg.Context.DtmPath, System.IO.Path.Combine("xml","provider.xml")));
				return null;
			}	

		
			//create indexes
			XmlNodeList providerNodeList=providerDoc.SelectNodes("sms_provider_list/*/*");
			foreach (XmlNode providerNode in providerNodeList)
			{
				(providerNode as XmlElement).SetAttribute("id",i.ToString());
				i++;
			}
			return providerDoc;
		}
		

	
		/// <summary>
		/// Builds the list of measuring applications for the FB block in arg.BlockNo. The method
		/// first follows FbSourceBlock to the EB block that feeds it and reads that block's
		/// EbValueSel. int.Parse throws if either stored text is not numeric. The item values are
		/// the integers 0 to 3. Any EbValueSel that has no case here returns an empty list.
		/// </summary>
		[DtmFunction("Anwendungsliste für die Seite Messaufgaben im Assistenten(MET624 u. MET 391")]
		[UsedVariables("FbSourceBlock,EbValueSel,FbSensorType")]
		public SelectionList FbApplicationList(DtmMethodArgument arg)
		{
			SelectionList applicationList = new SelectionList();
			
			int sourceBlockNo = int.Parse(arg.Variables.GetVariable("FbSourceBlock","FB",arg.BlockNo).ValueStr);
			int valueSelection = int.Parse(arg.Variables.GetVariable("EbValueSel","EB",sourceBlockNo).ValueStr);
			
			switch ((BlockDefEB.SensorValues) valueSelection)
			{
				case BlockDefEB.SensorValues.Phys:
					// fall through
				case BlockDefEB.SensorValues.DistLevelFlex67:
					// The sensor type is read from the FB block itself, not from the source EB
					// block. For example, a Bar or Current sensor yields the three items 0, 1 and
					// 2, while InterfaceFlex or an unlisted type yields item 0 only.
					switch ((BlockDefFB.SensorTypes) int.Parse(arg.Variables.GetVariable("FbSensorType","FB",arg.BlockNo).ValueStr))
					{
						case BlockDefFB.SensorTypes.Son:
							// fall through
						case BlockDefFB.SensorTypes.Puls:
							// fall through
						case BlockDefFB.SensorTypes.Flex:
							applicationList.Items.Add(new SelctionListItem(0,arg.Dictionary.Text("6188")));
							applicationList.Items.Add(new SelctionListItem(1,arg.Dictionary.Text("10123")));
							break;
						case BlockDefFB.SensorTypes.InterfaceFlex:
							applicationList.Items.Add(new SelctionListItem(0,arg.Dictionary.Text("6188")));
							break;
						case BlockDefFB.SensorTypes.Bar:
							applicationList.Items.Add(new SelctionListItem(0,arg.Dictionary.Text("6188")));
							applicationList.Items.Add(new SelctionListItem(1,arg.Dictionary.Text("10123")));
							applicationList.Items.Add(new SelctionListItem(2,arg.Dictionary.Text("user1_sId_799")));
							break;
						case BlockDefFB.SensorTypes.Cap:
							applicationList.Items.Add(new SelctionListItem(0,arg.Dictionary.Text("6188")));
							applicationList.Items.Add(new SelctionListItem(1,arg.Dictionary.Text("10123")));
							break;
						case BlockDefFB.SensorTypes.Current:
							applicationList.Items.Add(new SelctionListItem(0,arg.Dictionary.Text("6188")));
							applicationList.Items.Add(new SelctionListItem(1,arg.Dictionary.Text("10123")));
							applicationList.Items.Add(new SelctionListItem(2,arg.Dictionary.Text("user1_sId_799")));
							break;
						default:
							applicationList.Items.Add(new SelctionListItem(0,arg.Dictionary.Text("6188")));
							break;
					}
					break;
				// Values Primary through Forth offer only item 0, whatever the sensor type.
				case BlockDefEB.SensorValues.Primary:
					// fall through
				case BlockDefEB.SensorValues.Secondary:
					// fall through
				case BlockDefEB.SensorValues.Third:
					// fall through
				case BlockDefEB.SensorValues.Forth:
					applicationList.Items.Add(new SelctionListItem(0,arg.Dictionary.Text("6188")));
					break;
				// A temperature value offers the single item 3 and no other choice.
				case BlockDefEB.SensorValues.Temp:
					applicationList.Items.Add(new SelctionListItem(3,arg.Dictionary.Text("19")));
					break;
			}
			return applicationList;
		}

		
		
		/// <summary>
		/// Builds the measurand list for the application number given by the caller. The Level case
		/// repeats the source-block lookup from FbApplicationList. The literal cases 1, 2 and 3
		/// each give at most one item, and any other application number returns an empty list. Some
		/// branches add string values and others add integer values, so the overload of
		/// SelctionListItem that is used varies by branch.
		/// </summary>
		[DtmFunction("Messgrößenliste für die Seite Messaufgaben im Assistenten(MET624 u. MET 391")]
		[UsedVariables("FbApplication")]
		public SelectionList FbApplicationTypeList(DtmMethodArgument arg, int application)
		{
			SelectionList appTypeList = new SelectionList();
			switch (application)
			{
				case (int) BlockDefFB.FbApplications.Level:        // Level
					int sourceBlockNo = int.Parse(arg.Variables.GetVariable("FbSourceBlock","FB",arg.BlockNo).ValueStr);
					int valueSelection = int.Parse(arg.Variables.GetVariable("EbValueSel","EB",sourceBlockNo).ValueStr);
					
					switch ((BlockDefEB.SensorValues) valueSelection)
					{
						case BlockDefEB.SensorValues.Phys:
							// fall through
						case BlockDefEB.SensorValues.DistLevelFlex67:
							switch ((BlockDefFB.SensorTypes) int.Parse(arg.Variables.GetVariable("FbSensorType","FB",arg.BlockNo).ValueStr))
							{
								case BlockDefFB.SensorTypes.Son:
									// fall through
								case BlockDefFB.SensorTypes.Puls:
									// fall through
								case BlockDefFB.SensorTypes.Flex:
									appTypeList.Items.Add(new SelctionListItem("2",arg.Dictionary.Text("4331"))); //Filldepth
									break;
								case BlockDefFB.SensorTypes.InterfaceFlex:
									// The source block is read again, this time through ValueInt.
									// Its EbValueSel then decides between the Location entry,
									// which is also gated by InterfaceMeasurementAllowed, and
									// Filldepth. If that check fails, the list for this case stays
									// empty.
									sourceBlockNo = arg.Variables.GetVariable("FbSourceBlock","FB",arg.BlockNo).ValueInt;
									if (arg.Variables.GetVariable("EbValueSel","EB", sourceBlockNo).ValueInt == 0)
									{
										if  (InterfaceMeasurementAllowed(arg))
											appTypeList.Items.Add(new SelctionListItem(5,arg.Dictionary.Text("3517"))); //Location
									}
									else
										appTypeList.Items.Add(new SelctionListItem("2",arg.Dictionary.Text("4331"))); //Filldepth
									break;
								case BlockDefFB.SensorTypes.Bar:
									// ApplicationSel is read without a block type or number. A
									// value of 2 limits a Bar sensor to Interface, and any other
									// value offers Filldepth followed by Interface.
									if (arg.Variables.GetVariable("ApplicationSel").ValueInt == 2)
									{
										appTypeList.Items.Add(new SelctionListItem("3",arg.Dictionary.Text("2913"))); //Interface
									}
									else
									{
										appTypeList.Items.Add(new SelctionListItem("2",arg.Dictionary.Text("4331"))); //Filldepth
										appTypeList.Items.Add(new SelctionListItem("3",arg.Dictionary.Text("2913"))); //Interface
									}
									break;
								case BlockDefFB.SensorTypes.Cap:
									appTypeList.Items.Add(new SelctionListItem("2",arg.Dictionary.Text("4331"))); //Filldepth
									break;
								case BlockDefFB.SensorTypes.Current:
									// ApprovalWhg is compared as text. Only the exact string "0"
									// adds the Wert entry in front of Filldepth and Interface,
									// which are always added for Current.
									if (arg.Variables.GetVariable("ApprovalWhg").ValueStr == "0")
									{
										appTypeList.Items.Add(new SelctionListItem("1",arg.Dictionary.Text("6072"))); //Wert
									}
									appTypeList.Items.Add(new SelctionListItem("2",arg.Dictionary.Text("4331"))); //Filldepth
									appTypeList.Items.Add(new SelctionListItem("3",arg.Dictionary.Text("2913"))); //Interface
									break;
								default: //no sensor selected!?
									// When no sensor type is matched, the single item carries the
									// Level enum number as a string.
									appTypeList.Items.Add(new SelctionListItem(((int)BlockDefFB.FbApplications.Level).ToString(),arg.Dictionary.Text("4709")));
									break;
							}
							break;
						// For values Primary through Forth the sensor type is not consulted and
						// only Wert is offered.
						case BlockDefEB.SensorValues.Primary:
							// fall through
						case BlockDefEB.SensorValues.Secondary:
							// fall through
						case BlockDefEB.SensorValues.Third:
							// fall through
						case BlockDefEB.SensorValues.Forth:
							appTypeList.Items.Add(new SelctionListItem("1",arg.Dictionary.Text("6072"))); //Wert
							break;
					}
					break;
				case 3:        // Temperature
					appTypeList.Items.Add(new SelctionListItem(6,arg.Dictionary.Text("19")));
					break;
				case 1:        // Flow
					// If FlowMeasurementAllowed returns false, the Flow case returns an empty
					// list.
					if (FlowMeasurementAllowed(arg))
						appTypeList.Items.Add(new SelctionListItem(8,arg.Dictionary.Text("57")));
					break;
				case 2:
					appTypeList.Items.Add(new SelctionListItem(2,arg.Dictionary.Text("4331"))); //Filldepth
					break;
			}
			return appTypeList;
		}

		
		/// <summary>
		/// Picks a table of unit codes from FbType, read from the current FB block, and the sensor
		/// type, which is always read from FB block 1. The table is then filtered through
		/// CheckSiLimited and turned into items whose values are the codes as strings. Table order
		/// is display order. Every branch assigns unitTable, which C# requires before the array is
		/// used after the switch.
		/// </summary>
		[DtmFunction("Unit-Codes für FB-Typ+SensorTyp für Assistent: Seite Messaufgabe")]	
		[UsedVariables("FbType,FbSensorType")]
		public SelectionList FbApplicationUnitListPhys(DtmMethodArgument arg, int application, int openChannelType)
		{
			int[]unitTable;

			int fbType = arg.Variables.GetVariable("FbType","FB",arg.BlockNo).ValueInt;
			int fbSensorType = arg.Variables.GetVariable("FbSensorType","FB",1).ValueInt;
			switch ((BlockDefFB.FbApplications)fbType)
			{
					//Level, Interface
				case BlockDefFB.FbApplications.Level:
					// fall through
				case BlockDefFB.FbApplications.Interface:
					switch ((BlockDefFB.SensorTypes)fbSensorType)
					{
						case BlockDefFB.SensorTypes.Son:
							// fall through
						case BlockDefFB.SensorTypes.Puls:
							// fall through
						case BlockDefFB.SensorTypes.Flex:
							// fall through
						case BlockDefFB.SensorTypes.InterfaceFlex:
							unitTable=new int[2] {45,44};
							break;

						case BlockDefFB.SensorTypes.Bar:
							// For a Bar sensor, the caller's application number narrows the table.
							// With application 2 the four codes are offered, and with any other
							// value all fourteen.
							switch (application)
							{
								case 2:
									unitTable=new int[4]{49,48,45,44};
									break;
								default:
									unitTable=new int[14]{49,48,45,44,8,7,11,12,237,6,4,5,1,2};
									break;
							}
							break;

						case BlockDefFB.SensorTypes.Cap:
							unitTable=new int[1] {153} ;
							break;

						case BlockDefFB.SensorTypes.Undefined:
							// fall through
						case BlockDefFB.SensorTypes.Dif:
							// fall through
						case BlockDefFB.SensorTypes.HART:
							unitTable=new int[2] {45,44} ;
							break ;

						case BlockDefFB.SensorTypes.Current:
							unitTable=new int[1] {39} ;
							break ;
						default:
							// Sensor types not listed here, and FB types not listed below, fall
							// back to the same one-code table.
							unitTable=new int[1] {251};
							break;

					}
					break ;
					//generic, mass
				case BlockDefFB.FbApplications.Generic:
					switch ((BlockDefFB.SensorTypes)fbSensorType)
					{
						case BlockDefFB.SensorTypes.Undefined:
							// fall through
						case BlockDefFB.SensorTypes.Bar:
							// fall through
						case BlockDefFB.SensorTypes.Dif:
							// fall through
						case BlockDefFB.SensorTypes.Son:
							// fall through
						case BlockDefFB.SensorTypes.Puls:
							// fall through
						case BlockDefFB.SensorTypes.Flex:
							// fall through
						case BlockDefFB.SensorTypes.Cap:
							// fall through
						case BlockDefFB.SensorTypes.HART:
							// fall through
						case BlockDefFB.SensorTypes.InterfaceFlex:
							// Generic applications with any listed non-Current sensor get the
							// largest table. It merges the codes used by the level, pressure, flow
							// and temperature branches.
							unitTable=new int[52]{49,48,45,47,44,8,7,11,12,237,6,4,5,1,3,2,13,41,236,43,113,40,112,61,62,63,24,17,138,28,131,19,73,74,75,80,81,82,22,16,136,26,15,130,39,106,57,251,153,32,33,35};
							break;
						case BlockDefFB.SensorTypes.Current:
							unitTable=new int[1] {39} ;
							break ;
						default:
							unitTable=new int[1] {251};
							break;
					}
					break ;

				case BlockDefFB.FbApplications.Pressure:
					switch ((BlockDefFB.SensorTypes)fbSensorType)
					{
						case BlockDefFB.SensorTypes.Undefined:
							// fall through
						case BlockDefFB.SensorTypes.Bar:
							// fall through
						case BlockDefFB.SensorTypes.Dif:
							// fall through
						case BlockDefFB.SensorTypes.HART:
							unitTable=new int[10]{8,7,11,12,237,6,4,5,1,2} ;
							break ;

						case BlockDefFB.SensorTypes.Current:
							unitTable=new int[1] {39} ;
							break ;
						default:
							unitTable=new int[1] {251};
							break;
					}
					break ;

					//Flow
				case BlockDefFB.FbApplications.Flow:
					switch ((BlockDefFB.SensorTypes)fbSensorType)
					{
						case BlockDefFB.SensorTypes.Son:
							// fall through
						case BlockDefFB.SensorTypes.Puls:
							// fall through
						case BlockDefFB.SensorTypes.Flex:
							// fall through
						case BlockDefFB.SensorTypes.InterfaceFlex:
							unitTable=new int[2] {45,44};
							break;

						case BlockDefFB.SensorTypes.Bar:
							switch (application)
							{
								case 1:
									// Flow with a Bar sensor depends on two inputs. With
									// application 1, an openChannelType of 9 gives two codes and
									// any other value gives five. With application 2 the list has
									// five codes, and any other application gives fifteen.
									if (openChannelType == 9)
										unitTable=new int[2]{45,44};  // = Füllstand
									else
										unitTable=new int[5]{49,48,45,47,44};
									break;
								case 2:
									unitTable= new int[5]{49,48,45,47,44};
									break;
								default:
									unitTable=new int[15]{49,48,45,47,44,8,7,11,12,237,6,4,5,1,2};
									break;
							}
							break;

						case BlockDefFB.SensorTypes.Cap:
							unitTable=new int[1] {153} ;
							break ;
						case BlockDefFB.SensorTypes.Undefined:
							// The Undefined table and the Dif/HART table hold the same fourteen
							// codes.
							unitTable=new int[14] {8,7,11,12,237,6,4,5,1,2,49,48,45,44} ;
							break ;
						case BlockDefFB.SensorTypes.Dif:
							// fall through
						case BlockDefFB.SensorTypes.HART:
							unitTable=new int[14] {8,7,11,12,237,6,4,5,1,2,49,48,45,44} ;
							break ;

						case BlockDefFB.SensorTypes.Current:
							unitTable=new int[1] {39} ;
							break ;
						default:
							unitTable=new int[1] {251};
							break;
					}
					break ;
					//Temperature
				case BlockDefFB.FbApplications.Temperature:
					switch ((BlockDefFB.SensorTypes)fbSensorType)
					{
						case BlockDefFB.SensorTypes.Undefined:
							// fall through
						case BlockDefFB.SensorTypes.Bar:
							// fall through
						case BlockDefFB.SensorTypes.Dif:
							// fall through
						case BlockDefFB.SensorTypes.Son:
							// fall through
						case BlockDefFB.SensorTypes.Puls:
							// fall through
						case BlockDefFB.SensorTypes.Flex:
							// fall through
						case BlockDefFB.SensorTypes.Cap:
							// fall through
						case BlockDefFB.SensorTypes.HART:
							// fall through
						case BlockDefFB.SensorTypes.InterfaceFlex:
							unitTable=new int[3] {32,33,35};
							break;

						case BlockDefFB.SensorTypes.Current:
							unitTable=new int[1] {39};
							break;
						default:
							unitTable=new int[3] {32,33,35};
							break;
					}
					break ;
				default:
					unitTable=new int[1] {251};
					break;
			}

			// The list shows only what CheckSiLimited returns, so the table picked above may be
			// replaced or shortened before display.
			unitTable=CheckSiLimited(unitTable,arg);

			SelectionList unitCodeList = new SelectionList() ;
			// UnitList is built here without a device type id, unlike the two fixed unit lists
			// below.
			UnitList units = new UnitList(2);
			for (int i = 0; i < unitTable.Length; i++)
			{
				unitCodeList.Items.Add(new SelctionListItem(unitTable[i].ToString(), units.Unit(unitTable[i]))) ;
			}
			return unitCodeList;
		}
		

		/// <summary>
		/// Returns a fixed list of eighteen unit codes, used as integer values. Names are resolved
		/// through UnitList with the current device type id. Nothing in the device state changes
		/// the list.
		/// </summary>
		[UsedVariables("")]
		[DtmFunction("Durchflusseinheit für Formeleingabe")]
		[DDExportableUnitList]
		public SelectionList FlowUnitList(DtmMethodArgument arg)
		{
			SelectionList unitCodeList=new SelectionList();
			int[]unitTable;
			unitTable=new int[0];
			unitTable= new int[18]{24,17,138,28,131,19,80,81,82,22,16,136,26,15,130,73,74,75};

			UnitList units = new UnitList(2, arg.Context.DeviceTypeId);
			for (int i = 0; i < unitTable.Length; i++)
			{
				unitCodeList.Items.Add(new SelctionListItem(unitTable[i], units.Unit(unitTable[i]))) ;
			}
			return unitCodeList;
		}
		
		/// <summary>
		/// Returns a fixed list of five unit codes, the same codes as the Flow plus Bar table for
		/// application 2, with names resolved for the current device type.
		/// </summary>
		[DtmFunction("Einheit für Brunnenmessung")]
		[UsedVariables("")]
		[DDExportableUnitList]
		public SelectionList AdjustWellUnitList(DtmMethodArgument arg)
		{
			SelectionList unitCodeList=new SelectionList();
			int[]unitTable;
			unitTable=new int[0];
			unitTable= new int[5]{49,48,45,47,44};

			UnitList units = new UnitList(2, arg.Context.DeviceTypeId);
			for (int i = 0; i < unitTable.Length; i++)
			{
				unitCodeList.Items.Add(new SelctionListItem(unitTable[i], units.Unit(unitTable[i]))) ;
			}
			return unitCodeList;
		}


		/// <summary>
		/// Lists the failure-signal modes for the AB block, chosen by its AbType. PFM and Impuls
		/// offer only the ZSTrenn mode, each with its own label. Relais and Power add LastValue
		/// only when IsWhgAB is false. The method is virtual, so a subclass can replace this list.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("AbApprovalWhg")]
		public virtual SelectionList AbFalseSignalModeList(DtmMethodArgument arg)
		{
			SelectionList ausfallsignalModeList = new SelectionList();
			switch (arg.Variables.GetVariable("AbType", "AB", arg.BlockNo).ValueInt)
			{
				case (int)BlockDefAB.ABTypes.PFM:
					ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.ZSTrenn, "0 mA")) ;
					break;

				case (int)BlockDefAB.ABTypes.Impuls:
					ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.ZSTrenn, arg.Dictionary.Text("6081"))) ; //No Out Pulse
					break;

				case (int)BlockDefAB.ABTypes.Relais:
					// fall through
				case (int)BlockDefAB.ABTypes.Power:
					ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.ZSTrenn, arg.Dictionary.Text("6081"))) ; //Relaiszustand ungewiss
					if (!IsWhgAB(arg.BlockNo, arg.Variables))
						ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.LastValue, arg.Dictionary.Text("3572"))) ; //Letztes Signal halten
					break;

				// For a current output, the six modes from LastValue to 20.5 mA appear only when
				// IsWhgAB is false. The 22 mA entry with value 1 is always added, so a WHG current
				// output offers that single choice.
				case (int) BlockDefAB.ABTypes.Current: 
					if (!IsWhgAB(arg.BlockNo, arg.Variables))
					{
						ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.LastValue, arg.Dictionary.Text("3572"))) ; //Letztes Signal halten
						ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.ZSTrenn, "0 mA")) ; 
						ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.Low, "<3.6 mA")) ; 
						ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.Low1_8, "4 mA")) ; 
						ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.High1_8, "20 mA")) ; 
						ausfallsignalModeList.Items.Add(new SelctionListItem(5, "20.5 mA")) ; 
					}
					ausfallsignalModeList.Items.Add(new SelctionListItem(1, "22 mA")) ; 
					break;
				default:
					ausfallsignalModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbFailureSignalModes.LastValue, arg.Dictionary.Text("3572"))) ; //Letztes Signal halten
					break;
			}
			return ausfallsignalModeList;
		}
		
		
		/// <summary>
		/// Lists the current-output modes. Device type "160662" always gets just the two 4 to 20
		/// and 20 to 4 modes. Other devices always get 4 to 20 and 0 to 20. They get the reversed
		/// modes only when IsWhgAB is false, and the two extended-range modes only when the
		/// firmware is also compatible with "C".
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("AbApprovalWhg,FirmwareVersion")]
		public SelectionList AusgangsbetriebsartStrom(DtmMethodArgument arg)
		{
			SelectionList ausgangsbetriebsartStromList=new SelectionList();		
			if (arg.Context.DeviceTypeId == "160662")
			{       
				ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Normal_4_20).ToString(),"4 - 20 mA")) ;
				ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Reverse_20_4).ToString(),"20 - 4 mA")) ;
			}
			else
			{        
				ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Normal_4_20).ToString(),"4 - 20 mA")) ;
				ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Normal_0_20).ToString(),"0 - 20 mA")) ;
				if (!IsWhgAB(arg.BlockNo, arg.Variables))
				{
					ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Reverse_20_4).ToString(),"20 - 4 mA")) ;
					ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Reverse_20_0).ToString(),"20 - 0 mA")) ;
					if (IsCompatibleVersion("C" , arg.Variables))
					{
						ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Extended_02_5_to_21_5).ToString(),arg.Dictionary.Text("6335"))) ;
						ausgangsbetriebsartStromList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbOutputModes.Extended_21_5_to_02_5).ToString(),arg.Dictionary.Text("6339"))) ;
					}                
				}
			}
			return ausgangsbetriebsartStromList;
		}
		
		/// <summary>
		/// Builds the relay mode list from the WHG and SIL approvals. Missing variables count as 0,
		/// so an absent approval behaves like no approval.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("AbApprovalWhg,FirmwareVersion")]
		public SelectionList RelaisModeSelList(DtmMethodArgument arg)
		{
			SelectionList relaisModeList=new SelectionList();
			
			int ablocApprovalWhg=0;
			InstanceVariable tmpVariable=arg.Variables.GetVariable("AbApprovalWhg","AB",arg.BlockNo);
			if (tmpVariable!=null)
				ablocApprovalWhg=tmpVariable.ValueInt;

			int silApproval=0;
			tmpVariable=arg.Variables.GetVariable("ApprovalSil");
			if (tmpVariable!=null)
				silApproval=tmpVariable.ValueInt;

			bool fehlerRel=false;
			// The item number of this output is used below. Test modes are offered only when it is
			// 4 or less.
			int itemNoAusgang=ItemNoFromBlockNo(arg.BlockNo, "AB",arg.Context.DeviceTypeId);

			// The Failure mode is offered only on the block that GetPossibleFaultRelaisAb returns,
			// and never in assistant mode. Direct is always offered.
			if (arg.BlockNo ==GetPossibleFaultRelaisAb(arg))
				fehlerRel=true;

			if (fehlerRel==true && !arg.AssistantMode)
				relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.Failure,arg.Dictionary.Text("6076")));//Fehler
			relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.Direct,arg.Dictionary.Text("6077"))); //Status
				
			// With no WHG and no SIL approval, the full set is offered, limited by firmware,
			// assistant mode, item number and device type. With a WHG approval and no SIL
			// approval, only the Failure and Direct entries remain. The same holds for any SIL
			// value other than 0 or 1.
			if (ablocApprovalWhg==0 && silApproval==0)
			{
				relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.AboveThreshold,arg.Dictionary.Text("6078")));
				relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.MinimumTime,arg.Dictionary.Text("6079"))); //Mindestzeit
				relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.MaximumTime,arg.Dictionary.Text("6080"))); //Maximalzeit
				if (IsCompatibleVersion("C", arg.Variables))
				{
					//Level independent System Override
					relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.LevelIndependent0_100,arg.Dictionary.Text("6335"))); //Levelindependent0-100
					relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.LevelIndependent100_0,arg.Dictionary.Text("6339")));//Levelindependent100-0
				}

				if (IsCompatibleVersion("C" , arg.Variables))
				{
					relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.Inside,arg.Dictionary.Text("6393"))); //Inside
					relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.Outside,arg.Dictionary.Text("6392"))); //Outside
					if (!arg.AssistantMode && itemNoAusgang <= 4)
					{
						relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.FunctionTest, arg.Dictionary.Text("user1_sId_510","1")));// "Funktionstest"
						relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.AlwaysOn, arg.Dictionary.Text("user1_sId_510","2"))); // "Dauer-Ein-Test"
						// The overfill modes need both one of the two listed device types and
						// firmware compatible with "O", on top of the "C" check and the test-mode
						// conditions around them.
						if ((arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391") && IsCompatibleVersion("O", arg.Variables))
						{
							relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.OverFillproof05, arg.Dictionary.Text("user1_sId_511", "3"))); // "Überfü. Sich 0,5s"
							relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.OverFillproof20, arg.Dictionary.Text("user1_sId_511", "4"))); // "Überfü. Sich 2s"
						}
					}
					
				}
			}

			// Under SIL approval every block gets AboveThreshold. Only blocks 8 and 9 get the rest
			// of the set, under the same firmware, assistant and device conditions as the
			// unapproved case.
			if (silApproval==1)
			{
				relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.AboveThreshold,arg.Dictionary.Text("6078")));
				if (arg.BlockNo==8 || arg.BlockNo==9)
				{
					relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.MinimumTime,arg.Dictionary.Text("6079"))); //Mindestzeit
					relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.MaximumTime,arg.Dictionary.Text("6080"))); //Maximalzeit
					if (IsCompatibleVersion("C", arg.Variables))
					{
						//Level independent System Override
						relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.LevelIndependent0_100,arg.Dictionary.Text("6335"))); //Levelindependent0-100
						relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.LevelIndependent100_0,arg.Dictionary.Text("6339")));//Levelindependent100-0
					
					}
					if (IsCompatibleVersion("C" , arg.Variables))
					{
						relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.Inside,arg.Dictionary.Text("6393"))); //Inside
						relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.Outside,arg.Dictionary.Text("6392"))); //Outside
						if (!arg.AssistantMode && itemNoAusgang <= 4)
						{
							relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.FunctionTest, arg.Dictionary.Text("user1_sId_510", "1")));// "Funktionstest"
							relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.AlwaysOn, arg.Dictionary.Text("user1_sId_510", "2"))); // "Dauer-Ein-Test"
							if ((arg.Context.DeviceTypeId == "160391" || arg.Context.DeviceTypeId == "161391") && IsCompatibleVersion("O", arg.Variables))
							{
								relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.OverFillproof05, arg.Dictionary.Text("user1_sId_511", "3"))); // "Überfü. Sich 0,5s"
								relaisModeList.Items.Add(new SelctionListItem((int)BlockDefAB.AbRelaisModes.OverFillproof20, arg.Dictionary.Text("user1_sId_511", "4"))); // "Überfü. Sich 2s"
							}
						}
					}
				}
			}
			return relaisModeList;
		}
		
		/// <summary>
		/// Lists the value sources for an output by its AbType. PFM and Impuls offer only the SIL
		/// value. Relais and Power offer FailureSignal, then SIL unless IsWhgAB is true, then
		/// Scaled when RelaisValueScaledVisible allows it. Any other output type gets FailureSignal
		/// and the same SIL rule, without Scaled.
		/// </summary>
		[UsedVariables("AbType,AbApprovalWhg")]
		[DtmFunction("")]
		public virtual SelectionList AbValueSelection(DtmMethodArgument arg)
		{
			SelectionList abValueList = new SelectionList();
			switch (arg.Variables.GetVariable("AbType", "AB", arg.BlockNo).ValueInt)
			{
				case (int)BlockDefAB.ABTypes.PFM:
					// fall through
				case (int)BlockDefAB.ABTypes.Impuls:
					abValueList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbValueModes.SIL),arg.Dictionary.Text("11"))) ;
					break;
				case (int)BlockDefAB.ABTypes.Relais:
					// fall through
				case (int)BlockDefAB.ABTypes.Power:
					abValueList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbValueModes.FailureSignal),arg.Dictionary.Text("9"))) ;
					if (!IsWhgAB(arg.BlockNo, arg.Variables))
						abValueList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbValueModes.SIL),arg.Dictionary.Text("11"))) ;
					if (RelaisValueScaledVisible(arg))
						abValueList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbValueModes.Scaled),arg.Dictionary.Text("10"))) ;
					break;
				default:
					abValueList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbValueModes.FailureSignal),arg.Dictionary.Text("9"))) ;
					if (!IsWhgAB(arg.BlockNo, arg.Variables))
						abValueList.Items.Add(new SelctionListItem(((int)BlockDefAB.AbValueModes.SIL),arg.Dictionary.Text("11"))) ;
					break;
			}
			return abValueList;
		}

		

		/// <summary>
		/// Always returns the same two relative-height entries for pump monitoring. No variables
		/// are read.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("")]
		public virtual SelectionList AbPumpMonitoringLevelList(DtmMethodArgument arg)
		{
			SelectionList abPumpMonitoringLevelList = new SelectionList() ;
			abPumpMonitoringLevelList.Items.Add(new SelctionListItem(((int)BlockDefFB.PumpMonitoringLevels.RelativeHeight0),arg.Dictionary.Text("user2_sId_183"))) ;
			abPumpMonitoringLevelList.Items.Add(new SelctionListItem(((int)BlockDefFB.PumpMonitoringLevels.RelativeHeight100),arg.Dictionary.Text("user2_sId_182"))) ;

			return abPumpMonitoringLevelList;
		}
		

		/// <summary>
		/// Item values are the code strings shown. The entry with value "39" is inserted only when
		/// the firmware is compatible with "B", and it always sits before the "31" entry, so the
		/// list order stays fixed.
		/// </summary>
		[DtmFunction("")]
		[UsedVariables("FirmwareVersion")]
		public virtual SelectionList DisplayLanguage(DtmMethodArgument arg)
		{
			//displayLanguageList
			SelectionList displayLanguageList = new SelectionList() ;
			displayLanguageList.Items.Add(new SelctionListItem("49", arg.Dictionary.Text("2617"))) ;
			displayLanguageList.Items.Add(new SelctionListItem("44", arg.Dictionary.Text("2618"))) ;
			displayLanguageList.Items.Add(new SelctionListItem("33", arg.Dictionary.Text("2619"))) ;
			displayLanguageList.Items.Add(new SelctionListItem("34", arg.Dictionary.Text("2620"))) ;
			displayLanguageList.Items.Add(new SelctionListItem("7", arg.Dictionary.Text("2615"))) ;
			if (IsCompatibleVersion("B" , arg.Variables))
			{
				displayLanguageList.Items.Add(new SelctionListItem("39", arg.Dictionary.Text("2621"))) ;
			}
			displayLanguageList.Items.Add(new SelctionListItem("31", arg.Dictionary.Text("2622"))) ;

			return displayLanguageList;
		}
		
		/// <summary>
		/// Four display values are always offered. The ThresholdDistance entry is added only when
		/// all three nested conditions hold: the firmware is compatible with "B", the block is not
		/// 3 unless the device type is "160693", and the FB sensor type is 3, 4, 5 or 14.
		/// </summary>
		[UsedVariables("FirmwareVersion,FbSensorType,FbType")]
		[DtmFunction("")]
		public virtual SelectionList DisplayValueSelection(DtmMethodArgument arg)
		{
			SelectionList displayValueList = new SelectionList() ;
			displayValueList.Items.Add(new SelctionListItem((int)BlockDefAB.DisplayValues.Height, arg.Dictionary.Text("3804")));
			displayValueList.Items.Add(new SelctionListItem((int)BlockDefAB.DisplayValues.Value, arg.Dictionary.Text("9"))); //Wert
			displayValueList.Items.Add(new SelctionListItem((int)BlockDefAB.DisplayValues.SIL, arg.Dictionary.Text("11"))) ;
			displayValueList.Items.Add(new SelctionListItem((int)BlockDefAB.DisplayValues.Scaled, arg.Dictionary.Text("10"))) ;
			if (IsCompatibleVersion("B" , arg.Variables))
				if (arg.BlockNo != 3 || (arg.BlockNo == 3 && arg.Context.DeviceTypeId == "160693")) // gilt nicht für closed channel, ausser MET 642V/643
					switch (arg.Variables.GetVariable("FbSensorType","FB", arg.BlockNo).ValueInt)
					{						
						case 3:
							// fall through
						case 4:
							// fall through
						case 5:
							// fall through
						case 14:
							displayValueList.Items.Add(new SelctionListItem((int)BlockDefAB.DisplayValues.ThresholdDistance, arg.Dictionary.Text("2003")));
							break;
						default:
							break;
					}
			return displayValueList;
		}

		/// <summary>
		/// For device type "160662", the AB block is mapped to its item number and then to the FB
		/// block of that same item. The item values are offsets from that FB block number. For
		/// example, base block 5 gives the values 7, 6, 5 and 8 in list order. Other device types,
		/// or a base block of 13 or more, return an empty list.
		/// </summary>
		[DtmFunction("Messwertauswahl Display für C62")]
		public SelectionList DisplayValueSelectionC62(DtmMethodArgument arg)
		{
			SelectionList displayValueList = new SelectionList() ;
			if (arg.Context.DeviceTypeId == "160662") // nur beim C62!
			{
				int baseBlock = BlockNoFromItemNo(ItemNoFromBlockNo(arg.BlockNo, "AB", "160662"), "FB", "", "160662");
				if (baseBlock < 13) // auf keinen Fall bei FB 13 bis 16 ausgeben (C62)
				{
					displayValueList.Items.Add(new SelctionListItem(baseBlock + 2, arg.Dictionary.Text("3804")));
					displayValueList.Items.Add(new SelctionListItem(baseBlock + 1, arg.Dictionary.Text("9"))); //Wert
					displayValueList.Items.Add(new SelctionListItem(baseBlock, arg.Dictionary.Text("11")));
					displayValueList.Items.Add(new SelctionListItem(baseBlock + 3, arg.Dictionary.Text("10")));
				}
			}
			return displayValueList;
		}


	}
}
