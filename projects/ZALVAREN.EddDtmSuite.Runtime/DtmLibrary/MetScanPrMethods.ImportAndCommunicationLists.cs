/*
 * Holds device-specific script functions that handle the HART scan range, device-data import, the
 * selection of message blocks, CB source mapping and the selection lists for communication
 * settings. CheckImportData compares the current variables (arg.Variables) with a set of import
 * data and builds ImportCheckItem rows. It returns false when any row is NotCompatible. ImportData
 * copies single variables through a chain of skip rules, then rebuilds and merges each block group
 * into the current variables. The list methods build SelectionList entries, gated by device type
 * id and by IsCompatibleVersion letter checks on the current variables.
 */
using System;
using System.Collections;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	///<summary>
	///Gerätespezifische Skript-Funktionen
	///</summary>
	public partial class MetScanPrMethods : DtmMethodsBase
	{
		/// <summary>
		/// Returns the scan range as "start;end" from the ValueStr of HartScanAddrStart and
		/// HartScanAddrEnd. For example, 1 and 5 give "1;5".
		/// </summary>
		public override string GetScanRange(DtmMethodArgument arg)
		{
			// Default
			string result = "0;15";

			InstanceVariable start = arg.Variables.GetVariable("HartScanAddrStart");
			InstanceVariable end = arg.Variables.GetVariable("HartScanAddrEnd");

			// Both variables must exist. If only one is present, the result stays at the default
			// "0;15".
			if(start != null && end != null)
				result = start.ValueStr + ";" + end.ValueStr;

			return result;
		}

		/// <summary>
		/// Builds one ImportCheckItem per compared value in a fixed order and returns false as soon
		/// as any item is marked NotCompatible. Rows not marked stay informational or are only
		/// warnings.
		/// </summary>
		public override bool CheckImportData(DtmMethodArgument arg, DtmMethodsBase.ImportMode mode, InstanceVariables importData, ref DtmMethodsBase.ImportCheckItem[] result)
		{

			bool bSuccess = true;
			ArrayList list = new ArrayList();


			//VSD
			ZalvarenSubDeviceId vsd1 = new ZalvarenSubDeviceId( importData.GetVariable("SubDeviceType").ValueStr );
			// vsd1 is parsed from the import data and vsd2 from the current device. Both sets are
			// expected to hold SubDeviceType, since its value is read without a null check.
			ZalvarenSubDeviceId vsd2 = new ZalvarenSubDeviceId( arg.Variables.GetVariable("SubDeviceType").ValueStr );
	
			ImportCheckItem item;

			// The tag and serial number rows are display-only: no IsRelevant flag and no
			// compatibility state is set on them.
			item = new ImportCheckItem();
			item.Label = arg.Dictionary.Text("3922" /* Messstellenbezeichnung */);
			item.CurrentValue = arg.Variables.GetVariable("DeviceTag").ValueStr;
			item.ImportValue = getImportValue( "DeviceTag", importData, arg );
			list.Add( item );
	
			item = new ImportCheckItem();
			item.Label = arg.Dictionary.Text("1099" /* Serialnumber */);
			item.CurrentValue = arg.Variables.GetVariable("Serialnumber").ValueStr;
			item.ImportValue = getImportValue( "Serialnumber", importData, arg );
			list.Add( item );
	
			item = new ImportCheckItem();
			item.Label = arg.Dictionary.Text("28" /* Type */);
			item.CurrentValue = arg.Variables.GetVariable("DeviceName").ValueStr;
			item.ImportValue = getImportValue( "DeviceName", importData, arg );
			item.IsRelevant = true;
			// A different DeviceTypeNo between the import data and the current device fails the
			// whole check.
			if( vsd1.DeviceTypeNo != vsd2.DeviceTypeNo )
			{
				item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
				bSuccess = false;
			}
			list.Add( item );

			item = new ImportCheckItem();
			item.Label = arg.Dictionary.Text("2223" /* Firmware Version */);
			// The current firmware value is normalised through DeviceVersionInfo.ToString, while
			// the import side comes from getImportValue. The comparison below is a plain string
			// comparison of these two forms.
			DeviceVersionInfo version = new DeviceVersionInfo( arg.Variables.GetVariable("FirmwareVersion").ValueStr );
			item.CurrentValue = version.ToString();
			item.ImportValue = getImportValue( "FirmwareVersion", importData, arg );
			item.IsRelevant = true;


			// A difference only gives a warning with a message, and bSuccess is left unchanged. It
			// applies only while the current FirmwareVersion still holds default data; otherwise
			// differing versions raise no flag at all.
			if( item.CurrentValue != item.ImportValue && arg.Variables.GetVariable("FirmwareVersion").Status == EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.defaultData )
			{
				item.Message = arg.Dictionary.Text("author1_sId_22" /* Wert ist nur als Information zu verstehen und wird nicht importiert! */);
				item.MessageType = 1;
				item.Compatibility = ImportCheckItem.CompatibilityState.Warning;
			}

			list.Add( item );




			//Kommunikatin
			if( vsd1.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx )
				if( vsd2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx )
				{
					// Only runs when both sides are Met6xx. A CommunicationHardwareSel of 0 in
					// either set is rewritten to RS232 before comparing, so this check method also
					// changes the current variables and the import data.
					if( arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt == 0 )
						arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt = (int)CM44_Methods.CommunicationSelModes.RS232;

					if( importData.GetVariable("CommunicationHardwareSel").ValueInt == 0 )
						importData.GetVariable("CommunicationHardwareSel").ValueInt = (int)CM44_Methods.CommunicationSelModes.RS232;

					
					// Both columns are formatted through getImportValue, one from the import set
					// and one from the current set, so the two strings are shown in the same form.
					item = new ImportCheckItem();
					item.Label = arg.Dictionary.Text("31060");
					item.ImportValue = getImportValue( "CommunicationHardwareSel", importData, arg );
					item.CurrentValue = getImportValue( "CommunicationHardwareSel", arg.Variables, arg );
					item.IsRelevant = true;
					list.Add( item );

					// Compares the integers after the zero-to-RS232 rewrite. For example, current
					// 0 (now RS232) against import RS232 is equal and passes.
					if( arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt != importData.GetVariable("CommunicationHardwareSel").ValueInt )
					{
						item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
						bSuccess = false;
					}
				}
				else
				{
					// Import is Met6xx but the current device is not. No new row is created here,
					// so the NotCompatible state lands on the last row built, the firmware version
					// row. If the import side is not Met6xx, no communication check happens.
					item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
					bSuccess = false;
				}
				
			//Freigabe
			if (arg.Context.DeviceTypeId == "160391" ||
				arg.Context.DeviceTypeId == "161391")
			{
				// Only for device type ids 160391 and 161391. The formatted ApprovalSil text must
				// match exactly, or the check fails.
				item = new ImportCheckItem();
				item.Label = arg.Dictionary.Text("31376");
				item.CurrentValue = DocumentationUtil.FormattedVariableValue( "ApprovalSil", arg );
				item.ImportValue = getImportValue( "ApprovalSil", importData, arg );
				item.IsRelevant = true;
				if( item.CurrentValue != item.ImportValue )
				{
					item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
					bSuccess = false;
				}
				list.Add( item );

				// The import data is wrapped in a new DtmMethodArgument so that
				// IsCommunicationHart can evaluate it like the current device. Only HART in the
				// import with non-HART on the current device is incompatible; the reverse case
				// passes.
				bool isCommunicationHart_Import = IsCommunicationHart( new DtmMethodArgument( importData ) );
				bool isCommunicationHart_Current = IsCommunicationHart( arg );
				item = new ImportCheckItem();
				item.Label = arg.Dictionary.Text("7339");
				item.CurrentValue = isCommunicationHart_Current ? arg.Dictionary.Text("1") : arg.Dictionary.Text("2");
				item.ImportValue = isCommunicationHart_Import ? arg.Dictionary.Text("1") : arg.Dictionary.Text("2");
				item.IsRelevant = true;
				if( isCommunicationHart_Import && !isCommunicationHart_Current )
				{
					item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
					bSuccess = false;
				}
				list.Add( item );
			}



			// Copies the ArrayList into the typed result array, keeping the order in which the
			// rows were added.
			result = new ImportCheckItem[list.Count];
			list.CopyTo( result );

			return bSuccess;
		}

		/// <summary>
		/// First copies single variables that pass every skip rule, then rebuilds the EB, FB, AB,
		/// PB, MB, CB, TB and LT blocks and merges the imported block variables into them. It
		/// returns true once it finishes, with no failure result of its own.
		/// </summary>
		public override bool ImportData(InstanceVariables import, DtmMethodArgument arg, DtmMethodsBase.ImportDataOptions options)
		{
			// Kompatibilität sicherstellen
			int firmwareVersion = arg.Variables.GetVariable("FirmwareVersion").ValueInt;
			// Falls back to RS232 when CommunicationHardwareSel is absent. RS232 later excludes
			// Communication and Mail parameters and the whole TB group.
			int commHardwareSel = (int)CM44_Methods.CommunicationSelModes.RS232;
			if( arg.Variables.GetVariable("CommunicationHardwareSel") != null )
				commHardwareSel = arg.Variables.GetVariable("CommunicationHardwareSel").ValueInt;


				
			// Names in this list are imported even when the read-only or file-based rule below
			// would skip them.
			ArrayList exceptionListProtected = new ArrayList();
				exceptionListProtected.Add("HartScanAddrEnd");
				exceptionListProtected.Add("HartScanAddrStart");
				exceptionListProtected.Add("ApprovalWhg");
				exceptionListProtected.Add("MailAccountAddress");
				exceptionListProtected.Add("MailAccountName");
				exceptionListProtected.Add("MailAccountResponseAddress");
				exceptionListProtected.Add("MailServerAuthFlag");
				exceptionListProtected.Add("MailServerAuthPassword");
				exceptionListProtected.Add("MailServerAuthUsername");
				exceptionListProtected.Add("MailServerPassword");
				exceptionListProtected.Add("MailServerPop3");
				exceptionListProtected.Add("MailServerSmtp");
				exceptionListProtected.Add("MailServerUsername");
				exceptionListProtected.Add("MailServerTlsActive");
				exceptionListProtected.Add("MailServerTlsPort");

				//Mail-Empfänger-Schalter
				for(int i = 1; i <= 15; i++)
				{
					// The loop adds MailAddress1 to MailAddress15 and MailSubject1 to
					// MailSubject15, 30 names in all.
					exceptionListProtected.Add("MailAddress"+i);
					exceptionListProtected.Add("MailSubject"+i);
				}

				exceptionListProtected.Add("IpOptionAutoDns");
				exceptionListProtected.Add("IpOptionDhcp");
				exceptionListProtected.Add("PppModemDialPrefix");
				exceptionListProtected.Add("PppModemInitString");
				exceptionListProtected.Add("PppModemApn");
				exceptionListProtected.Add("PppEnable");
				exceptionListProtected.Add("PppDirection");
				exceptionListProtected.Add("PppDialNumber");
				exceptionListProtected.Add("PppRetry");
				exceptionListProtected.Add("PppUserNameIn");
				exceptionListProtected.Add("PppPasswordIn");
				exceptionListProtected.Add("PppIdleTimeIn");
				exceptionListProtected.Add("PppUserNameOut");
				exceptionListProtected.Add("PppPasswordOut");
				exceptionListProtected.Add("PppIdleTimeOut");
				exceptionListProtected.Add("SmsModem");
				exceptionListProtected.Add("SmsNumber");
				exceptionListProtected.Add("SmsProviderSel");
			

			// Names in this list are only imported when options.ImportHostname is set.
			// IpOptionAutoDns and IpOptionDhcp are also in the protected list, so they bypass the
			// read-only rule but still depend on ImportHostname.
			ArrayList exceptionListCommunication = new ArrayList();
				exceptionListCommunication.Add("Hostname");
				exceptionListCommunication.Add("IpAddress");
				exceptionListCommunication.Add("IpAddressDns1");
				exceptionListCommunication.Add("IpAddressDns2");
				exceptionListCommunication.Add("IpAddressGateway");
				exceptionListCommunication.Add("IpOptions");
				exceptionListCommunication.Add("IpSubmask");
				exceptionListCommunication.Add("IpOptionAutoDns");
				exceptionListCommunication.Add("IpOptionDhcp");

				// RadioPin and SafeOperation go into the protected list, not the communication
				// list, even though they are added here.
				exceptionListProtected.Add("RadioPin");
				exceptionListProtected.Add("SafeOperation");

				
			// Variables in this list are never imported.
			ArrayList exceptionListVariables = new ArrayList();
				exceptionListVariables.Add("ResetSel");

			
			//Variablen importieren
			foreach( InstanceVariable importVariable in import.Variables )
			{
				// The checks below run in order, and any failing check skips the variable. It must
				// have a parameter definition and a counterpart in the current variables.
				Parameter parameter = arg.ParameterList.Items.GetItemByName( importVariable.ID );
				if( parameter == null )
					continue;
	
				InstanceVariable variable = arg.Variables.GetVariable( importVariable.ID );
				if( variable == null )
					continue;
	
				// Import values that are still default data are not copied.
				if( importVariable.Status == InstanceVariables.InstanceDataStatusTypes.defaultData )
					continue;
	
				// DeviceTag is copied only when options.ImportTag is set.
				if( !options.ImportTag && importVariable.ID == "DeviceTag" )
					continue;
	
				// The parameter must be valid for the current device's firmware version, not the
				// version of the import data.
				if( !parameter.CheckVersion( firmwareVersion ) )
					continue;
	
				if( exceptionListVariables.Contains( variable.ID ) )
					continue;
	
				// Skips read-only parameters, and parameters with an empty TransactionName that
				// carry a FileNo property, unless they are named in the protected list. For
				// example, a read-only ApprovalWhg is still imported.
				if( ( (bool)parameter.GetPropertyValue("ReadOnly", false ) || 
					  ( (string)parameter.GetPropertyValue("TransactionName","") == "" &&
					      parameter.PropertyList.GetItemByName("FileNo") != null) ) &&
					  !exceptionListProtected.Contains( variable.ID ) )
					continue;
	
				// With RS232 selected, parameters whose ParameterContext is Communication or Mail
				// are not imported.
				string context = (string)parameter.GetPropertyValue("ParameterContext", "" );
				if( commHardwareSel == (int)CM44_Methods.CommunicationSelModes.RS232 && ( context == "Communication" || context == "Mail" ) )
					continue;
	
				if( !options.ImportHostname && exceptionListCommunication.Contains( variable.ID ) )
					continue;
	
				// The value is copied as a string and marked as changed offline. For arrays, the
				// import variable is cast to InstanceVariableArray and its elements are also
				// pulled in with ImportFrom.
				variable.ValueStr = importVariable.ValueStr;
				variable.SetOfflineChanged();
				
				if( variable is InstanceVariableArray )
					(variable as InstanceVariableArray).ImportFrom( (InstanceVariableArray)importVariable, true );
				
				
			}


			//Blöcke für EB-Import aufbereiten
			for(int nr = 1; nr <= arg.Variables.GetVariable("MaxEbCount").ValueInt; nr++)
			{
				string grp = "EB";
				// For each EB number from 1 to MaxEbCount that exists in the import, the block is
				// recreated, the imported variables are merged into it, and it is marked
				// validModified. import.Groups["EB"] is indexed directly, so the import must
				// contain that group.
				EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );
				if( importblock != null )
				{
					BlockBuilder bb = new BlockBuilder( arg.Variables, arg.ParameterList );
					
					// The block type comes from the current variables, not from the import, and it
					// is read before CreateBlock replaces the block.
					int type = arg.Variables.GetVariable("EbType", grp, nr ).ValueInt;
					bb.CreateBlock( nr, GetNewEbBlock( type ) );
						
					// The target block is looked up again after CreateBlock, so the merge writes
					// into the newly built block.
					arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );
					
					arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );
				}
			}

			//Blöcke für FB-Import aufbereiten
			for(int nr = 1; nr <= arg.Variables.GetVariable("MaxFbCount").ValueInt; nr++)
			{
				string grp = "FB";
				EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );

				if( importblock != null )
				{
						BlockBuilder bb = new BlockBuilder( arg.Variables, arg.ParameterList );
					
					// The FB tag is kept from the current device unless options.ImportMstTag is
					// set, in which case the imported FbTag is used.
					int type     = arg.Variables.GetVariable("FbType", grp, nr ).ValueInt;
					string fbTag = arg.Variables.GetVariable("FbTag", grp, nr ).ValueStr;
					if( options.ImportMstTag )
						fbTag = importblock.Variables.GetItemByID("FbTag").ValueStr;

                    bb.CreateBlock(nr, GetNewFbBlock(type, nr, fbTag));


                    // The merge can overwrite FbTag with the imported value, so the tag chosen
                    // above is written back once the block is marked.
                    arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );

					// After FbTag is restored, a block with ApprovalWhg 1, FbSensorType 0 and
					// FbType 1 is switched to FbType 2. This happens only when all three variables
					// exist.
					arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );

					// MeasProp-Änderung des Parameters FbTag
					arg.Variables.GetVariable("FbTag", grp, nr ).ValueStr = fbTag;


					//Importieren von 1.x-Geräten in 2.X-Geräten
					if( arg.Variables.GetVariable("FbType", "FB", nr ) != null &&
						arg.Variables.GetVariable("FbSensorType", "FB", nr ) != null &&
						arg.Variables.GetVariable("ApprovalWhg") != null )
					{
						//1.X-Zulassung
						if( arg.Variables.GetVariable("ApprovalWhg").ValueInt == 1 &&
							arg.Variables.GetVariable("FbSensorType", "FB", nr ).ValueInt == 0 &&
							arg.Variables.GetVariable("FbType", "FB", nr ).ValueInt == 1 /*Temperatur*/ )
								arg.Variables.GetVariable("FbType", "FB", nr ).ValueInt = 2;
					}
				}
			}

			//Blöcke für AB-Import aufbereiten
			for(int nr = 1; nr <= arg.Variables.GetVariable("MaxAbCount").ValueInt; nr++)
			{
				string grp = "AB";
				EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );
				if( importblock != null )
				{
					BlockBuilder bb = new BlockBuilder( arg.Variables, arg.ParameterList );
					
					int type = arg.Variables.GetVariable("AbType", grp, nr ).ValueInt;
					// The source defaults to 0 when the current block has no AbRelaisModeSel.
					// GetNewAbBlock also receives a fixed 0 and the device context.
					int source = 0;
					if( arg.Variables.GetVariable("AbRelaisModeSel", grp, nr ) != null )
						source = arg.Variables.GetVariable("AbRelaisModeSel", grp, nr ).ValueInt;
					
					bb.CreateBlock( nr, GetNewAbBlock( type, source, 0, arg.Context ) );

					arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );
					arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );
				}
			}

			//Blöcke für PB-Import aufbereiten
			for(int nr = 1; nr <= arg.Variables.GetVariable("MaxPbCount").ValueInt; nr++)
			{
				string grp = "PB";
				EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );
				if( importblock != null )
				{
					BlockBuilder bb = new BlockBuilder( arg.Variables, arg.ParameterList );
					// PB blocks are always recreated from BlockDefPB("0"), with no type lookup.
					bb.CreateBlock( nr, new BlockDefPB("0") );

					arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );
					arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );
				}
			}

			//Blöcke für MB-Import aufbereiten
			for(int nr = 1; nr <= arg.Variables.GetVariable("MaxMbCount").ValueInt; nr++)
			{
				string grp = "MB";
				EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );
				if( importblock != null )
				{
					BlockBuilder bb = new BlockBuilder( arg.Variables, arg.ParameterList );
					
					// The MB block is rebuilt from the current MbType and MbModeSel before the
					// imported values are merged.
					int type = arg.Variables.GetVariable("MbType", grp, nr ).ValueInt;
					int mode = arg.Variables.GetVariable("MbModeSel", grp, nr ).ValueInt;
					
					bb.CreateBlock( nr, GetNewMbBlock( type, mode ) );
						
					arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );
					arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );
				}
			}

			//Blöcke für CB-Import aufbereiten
			//(setzt CB in SW14-Geräten voraus!)
			if( IsCompatibleVersion("R", arg.Variables) && IsCompatibleVersion("R", import) )
			{
				// The CB group is only imported when both the current variables and the import
				// pass IsCompatibleVersion("R").
				for(int nr = 1; nr <= arg.Variables.GetVariable("MaxCbCount").ValueInt; nr++)
				{
					string grp = "CB";
					EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );
					if( importblock != null )
					{
						BlockBuilder bb = new BlockBuilder( arg.Variables, arg.ParameterList );
						
						// The new CB block is built from the current CbSourceBlock value.
						int source = arg.Variables.GetVariable("CbSourceBlock", grp, nr ).ValueInt;
												
						bb.CreateBlock( nr, GetNewCbBlock( source ) );

						arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );
						arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );
					}
				}
			}

			//Blöcke für TB-Import aufbereiten
			if( IsCompatibleVersion("E", arg.Variables) && IsCompatibleVersion("E", import) && commHardwareSel != (int)CM44_Methods.CommunicationSelModes.RS232 )
			{
				// TB numbering starts at 0 and stops before MaxTbCount, unlike the 1-based groups.
				// It also requires version "E" on both sides and a hardware selection other than
				// RS232.
				for(int nr = 0; nr < arg.Variables.GetVariable("MaxTbCount").ValueInt; nr++)
				{
					string grp = "TB";
					EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );
					if( importblock != null )
					{
						BlockBuilder bb = new BlockBuilder( arg.Variables, arg.ParameterList );
						bb.CreateBlock( nr, new BlockDefTB("0") );

						arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );
						arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );
					}
				}
			}

			//Blöcke für LT-Import aufbereiten
			for(int nr = 128; nr < 128 + arg.Variables.GetVariable("MaxLtCount").ValueInt; nr++)
			{
				// LT numbers run from 128 to 128 + MaxLtCount - 1; for example, MaxLtCount 4 gives
				// 128 to 131. No CreateBlock call is made, so the target block must already exist.
				string grp = "LT";
				EddDtmSuite.Runtime.Variables.Block importblock = import.Groups[grp].Blocks.GetItemByName( nr.ToString() );
				if( importblock != null )
				{
					arg.Variables.MergeParameters( importblock.Variables, arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).Variables, true, true, false );
					arg.Variables.Groups[grp].Blocks.GetItemByName( nr.ToString() ).SetStatus( InstanceVariables.InstanceDataStatusTypes.validModified, true );
				}
			}


			return true;
		}


		/// <summary>
		/// Returns the MB numbers from 1 to MaxMbCount that match the filter. Blocks without an
		/// MbType variable are ignored, and type not_supported counts only for notConfigured. Since
		/// one filter value matches at most one branch per block, no number is added twice.
		/// </summary>
		public static int[] ConfiguredMbList(DtmMethodArgument arg, MbSearchFilter filter)
		{
			ArrayList list = new ArrayList();
			
			for(int nr = 1; nr <= arg.Variables.GetVariable("MaxMbCount").ValueInt; nr++)
			{
				InstanceVariable type = arg.Variables.GetVariable("MbType", "MB", nr );
				
				if( type != null)
					if( type.ValueInt != (int)MbTypes.not_supported)
					{
						// By file type: allConfigured takes every configured block, mail takes
						// file types other than 40, 41, 30, 11 and 13, webVV takes 40, 41 and 30,
						// and sms takes 11 and 13. For example, file type 11 appears only under
						// allConfigured and sms.
						int filetype  = arg.Variables.GetVariable("MbFileType", "MB", nr ).ValueInt;

						if( filter == MbSearchFilter.allConfigured ) list.Add( nr );
						switch( filetype )
						{
							case 40:
							case 41:
							case 30:
							case 11:
							case 13:
								break;
							default:
								if( filter == MbSearchFilter.mail  ) list.Add( nr );
								break;
						}
						switch( filetype )
						{
							case 40:
							case 41:
							case 30:
								if( filter == MbSearchFilter.webVV ) list.Add( nr );
								break;
						}

						if( filetype == 11 ||
							filetype == 13	 )
							if( filter == MbSearchFilter.sms   ) list.Add( nr );
					}
					else
						if( filter == MbSearchFilter.notConfigured ) list.Add( nr );
			}

			int[] result = new int[ list.Count ];
			list.CopyTo( result );
			return result;
		}
		

		[UsedVariables("")]
		[DtmFunction("")]
		public void PostEditSmsModem(DtmMethodArgument arg)
		{
			// After the modem changes, the provider is reset to the first entry of the provider
			// list for the new modem, marked as changed, and passed to ChangeSmsProvider.
			// SmsProviderList always adds the unused entry, so Items[0] exists.
			SelectionList list = SmsProviderList( arg );
			
			arg.Variables.GetVariable("SmsProviderSel").ValueStr = list.Items[0].NumValue.ToString();
			arg.Variables.GetVariable("SmsProviderSel").SetOfflineChanged();

			ChangeSmsProvider(arg);
		}


		[DtmFunction("")]
		[UsedVariables("")]
		public virtual int CbValueSelUnit(DtmMethodArgument arg, int mstNo, int CbValueSel)
		{
			// Returns the unit value for a CB value selection. Any CbValueSel outside 0 to 3
			// returns 0.
			int xemess = 0;
			switch (CbValueSel) {
			case 0 : //primary value
				if (arg.Context.DeviceTypeId == "160662")
				{
					// For device type 160662, the primary value unit comes from FB block (mstNo -
					// 1) * 4 + 3. For example, mstNo 2 reads FB block 7. Other devices read
					// FbUnitSel of FB block mstNo.
					int Measwert = (mstNo - 1) * 4 + 3;
					//XemessWert zum richtigen MSt-Wert zuordnen.
					xemess = arg.Variables.GetVariable("FbUnitSelC6x", "FB", Measwert ).ValueInt;
				}
				else //Raripanda
				{
					//XemessWert zum richtigen MSt-Wert zuordnen.
					xemess = arg.Variables.GetVariable("FbUnitSel", "FB", mstNo ).ValueInt;
				}
				break;

			case 1 : //level
				// Level and interface both return the fixed value 57.
				xemess = 57;
				break;

			case 2 : //interface
				xemess = 57;
				break;

			case 3 : //secondary value
				//Wert bestimmen
				if (arg.Context.DeviceTypeId == "160662") {
					// For device type 160662, the secondary value unit comes from FB block (mstNo
					// - 1) * 4 + 4. For example, mstNo 2 reads block 8. Other devices read
					// FbScalingUnitSel of FB block mstNo.
					int Messwert= (mstNo - 1) * 4 + 4;
					xemess = arg.Variables.GetVariable("FbUnitSelC6x", "FB", Messwert ).ValueInt;
				}
				else
				{
					xemess = arg.Variables.GetVariable("FbScalingUnitSel", "FB", mstNo ).ValueInt;
				}
				break;
			}
			
			return xemess;

		}






		[UsedVariables("")]
		[DtmFunction("Ermittlung des Parameter P35/1/CB-Nr./8 (CbSourceBlock) speziell für C62 und PLICSMOBILE")]
		public int CBSourceBlockC62andPLICSMOBILE( int mstNo, int CbValueSel)			
		{
			// Each measuring point owns four consecutive source numbers. The result is (mstNo - 1)
			// * 4 plus an offset of 3, 2, 1 or 4 for selections 0 to 3. For example, mstNo 2 with
			// selection 1 gives 4 + 2 = 6. An unknown selection adds an offset of 0.
			int CBSourceBlock = 0; //setzt voraus, dass CB existiert

			int Offset = 0;

			int MSt = mstNo - 1;
			switch (CbValueSel) {
			case 0 : //Untere Grenze
				Offset = 3;
				break;
			case 1 : //Obere Grenze
				Offset = 2;
				break;
			case 2 : //Messwert
				Offset = 1;
				break;
			case 3 : //Einheit
				Offset = 4;
				break;
			}
			CBSourceBlock = ((MSt) * 4) + Offset;
			return CBSourceBlock;
		}

		[DtmFunction("Ermittlung des gewählten Messwerts aus Parameter P35/1/CB-Nr./8 (CbSourceBlock) speziell für C62 und PLICSMOBILE")]
		[UsedVariables("")]
		public int CBValueSelC62andPLICSMOBILE( int mstNo, int CbSourceBlock)			
		{
			int Value = 0;

			// Reverses CBSourceBlockC62andPLICSMOBILE. For example, source 6 with mstNo 2 gives
			// offset 2, so the selection is 1. Offsets outside 1 to 4 return 0, the same value as
			// selection 0.
			int Offset = CbSourceBlock - (mstNo - 1) * 4;
			switch (Offset) {
			case 3 : //Untere Grenze
				Value = 0;
				break;
			case 2 : //Obere Grenze
				Value = 1;
				break;
			case 1 : //Messwert
				Value = 2;
				break;
			case 4 : //Einheit
				Value = 3;
				break;
			}
			return Value;
		}


		[UsedVariables("ApprovalWhg,FirmwareVersion")]
		[DtmFunction("Liste für den minimalen Sendeintervall")]
		public SelectionList MbMinTimeIntervallList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			// Builds 13 entries for 2 to 14 minutes, stored in seconds. For example, 2 min is
			// stored as 120 and 14 min as 840.
			for(int i = 2; i < 15; i++)
				list.Items.Add( new SelctionListItem( i * 60, i.ToString() + " min" ) );

			return list;
		}


		[UsedVariables("ApprovalWhg,FirmwareVersion")]
		[DtmFunction("")]
		public SelectionList MetApplicationList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			// Entries 0, 2 and 3 are always offered. Entry 1 appears only when version "B" is
			// compatible and ApprovalWhg is 0.
			list.Items.Add( new SelctionListItem( 0, arg.Dictionary.Text("6188") ) );

			if( IsCompatibleVersion("B", arg.Variables) && arg.Variables.GetVariable("ApprovalWhg").ValueInt == 0 )
				list.Items.Add( new SelctionListItem( 1, arg.Dictionary.Text("6187") ) );

			list.Items.Add( new SelctionListItem( 2, arg.Dictionary.Text("10154") ) );

			list.Items.Add( new SelctionListItem( 3, arg.Dictionary.Text("author2_sId_140724_151332") ) );

			return list;
		}


		[DtmFunction("Liste der Kommunikations-Hardware")]
		[UsedVariables("")]
		public SelectionList CommunicationHardwareSelList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			// For the first five device ids, RS232 is always listed, and Ethernet and Profibus are
			// added with version "B". Device 160693 gets only Ethernet and Profibus. Any other id
			// gets an empty list.
			switch( arg.Context.DeviceTypeId )
			{
				case "160624":
				case "160625":
				case "160391":
				case "161391":
				case "160662":
					{
						list.Items.Add( new SelctionListItem( (int)CM44_Methods.CommunicationSelModes.RS232, arg.Dictionary.Text("6178") ) );

						if( IsCompatibleVersion("B", arg.Variables ) )
						{
							list.Items.Add( new SelctionListItem( (int)CM44_Methods.CommunicationSelModes.Ethernet, arg.Dictionary.Text("6176") ) );
							list.Items.Add( new SelctionListItem( (int)CM44_Methods.CommunicationSelModes.Profibus, arg.Dictionary.Text("6177") ) );
						}
						break;
					}

				case "160693":
					list.Items.Add( new SelctionListItem( (int)CM44_Methods.CommunicationSelModes.Ethernet, arg.Dictionary.Text("6176") ) );
					list.Items.Add( new SelctionListItem( (int)CM44_Methods.CommunicationSelModes.Profibus, arg.Dictionary.Text("6177") ) );
					break;
			}
			return list;
		}


		[UsedVariables("")]
		[DtmFunction("DHCP")]
		public SelectionList IpOptionDhcpList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			// Entry 0 is always offered. DHCP entry 1 requires version "L".
			list.Items.Add( new SelctionListItem( 0, arg.Dictionary.Text("6472") ) );
			if( IsCompatibleVersion("L", arg.Variables ) )
			list.Items.Add( new SelctionListItem( 1, arg.Dictionary.Text("6471") ) );

			return list;
		}


		[UsedVariables("")]
		[DtmFunction("DNS automatisch beziehen")]
		public SelectionList IpOptionAutoDnsList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			list.Items.Add( new SelctionListItem( 0, arg.Dictionary.Text("6474") ) );
			// Entry 2 is offered only when bit 0 of IpOptions is set. For example, IpOptions 3
			// includes it and IpOptions 2 does not.
			if( ( arg.Variables.GetVariable("IpOptions").ValueInt & 1 ) == 1 )
			list.Items.Add( new SelctionListItem( 2, arg.Dictionary.Text("6473") ) );

			return list;
		}


		[UsedVariables("")]
		[DtmFunction("Rs232 Protokoll")]
		public SelectionList Rs232ProtocolList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			// The CM44 protocol is always listed. HART needs version "C" and the gateway protocol
			// needs version "D", each checked on its own.
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232Protocols.CM44, arg.Dictionary.Text("author3_sId_199") ) );
			
			if( IsCompatibleVersion("C", arg.Variables ) )
				list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232Protocols.Hart, arg.Dictionary.Text("6229") ) );
			if( IsCompatibleVersion("D", arg.Variables ) )
				list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232Protocols.ZalvarenGateway, arg.Dictionary.Text("6360") ) );

			return list;
		}


		[DtmFunction("Ppp Richtung")]
		[UsedVariables("")]
		public SelectionList PppDirectionList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			list.Items.Add( new SelctionListItem( (int)CM44_Methods.PppDirection.Incoming , arg.Dictionary.Text("7364") ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.PppDirection.Outgoing , arg.Dictionary.Text("7363") ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.PppDirection.Both, arg.Dictionary.Text("6244") )     );

			return list;
		}

		[DtmFunction("Rs232Baudrate")]
		[UsedVariables("")]
		public virtual SelectionList Rs232BaudrateList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();
			
			// The stored values are the codes 15, 16, 17 and 21; the baud rate appears only as the
			// label text.
			list.Items.Add( new SelctionListItem(  15, "9600" )   );
			list.Items.Add( new SelctionListItem(  16, "19200" )  );
			list.Items.Add( new SelctionListItem(  17, "38400" )   );
			list.Items.Add( new SelctionListItem(  21, "57600" )  );

			return list;
		}

		[UsedVariables("")]
		[DtmFunction("Rs232Parity")]
		public SelectionList Rs232ParityList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			// The stored values come from the CM44_Methods.Rs232Parity enum in the order even,
			// odd, none.
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232Parity.even, arg.Dictionary.Text("31011") ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232Parity.odd,  arg.Dictionary.Text("31012") ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232Parity.none, arg.Dictionary.Text("6178") ) );

			return list;
		}

		[DtmFunction("Rs232StoppBits")]
		[UsedVariables("")]
		public virtual SelectionList Rs232StoppBitsList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();

			// The three entries map the CM44_Methods.Rs232StoppBits values to the labels 1, 1.5
			// and 2.
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232StoppBits.one, "1" ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232StoppBits.oneAndHalf, "1.5" ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232StoppBits.two, "2" ) );

			return list;
		}

		[DtmFunction("Rs232DataBits")]
		[UsedVariables("")]
		public SelectionList Rs232DataBitsList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();
			
			// Only the enum values for seven and eight data bits are offered.
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232DataBits.seven, "7" ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.Rs232DataBits.eight, "8" ) );

			return list;
		}

		[DtmFunction("SMS Modem")]
		[UsedVariables("SmsModem")]
		public SelectionList SmsModemList( DtmMethodArgument arg )
		{
			SelectionList list = new SelectionList();
			
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.SmsModems.PSI, "Phoenix Contact PSI Data/Fax" ) );
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.SmsModems.SIMENS, "Siemens-GSM / Insys-GPRS" ) );
			// The unused entry is offered only when the modem is already set to unused, or when
			// the DtmUser level, compared as an int, is at least ServiceAndEngineeringTools.
			if( arg.Variables.GetVariable("SmsModem").ValueInt == (int)CM44_Methods.SmsModems.unused || (int)arg.Context.DtmUser >= (int)DtmContext.DtmUsers.ServiceAndEngineeringTools )
				list.Items.Add( new SelctionListItem( (int)CM44_Methods.SmsModems.unused, arg.Dictionary.Text("6359") ) );

			return list;
		}

		[UsedVariables("SmsModem")]
		[DtmFunction("SMS Provider")]
		public SelectionList SmsProviderList( DtmMethodArgument arg )
		{
			SelectionList  list = new SelectionList();
				
			// The list depends on the provider document returned by loadSmsProviderDoc.
			XmlDocument doc = loadSmsProviderDoc( arg );
			// Without a provider document the list holds only the unused entry.
			if( doc == null )
			{
				list.Items.Add( new SelctionListItem( (int)CM44_Methods.SmsProvider.unused, arg.Dictionary.Text("6359") ) );
				return list;
			}

			string smsModem = arg.Variables.GetVariable("SmsModem").ValueStr;

			foreach( XmlNode node in doc.SelectNodes("sms_provider_list/modem0" + smsModem +"/*") )
			{
				string name = node.Attributes.GetNamedItem( "name" ).Value;
				list.Items.Add( new SelctionListItem( node.Attributes.GetNamedItem("id").Value, name ) );
			}

			// The unused entry is always appended last, after the providers of the selected modem.
			list.Items.Add( new SelctionListItem( (int)CM44_Methods.SmsProvider.unused, arg.Dictionary.Text("6359") ) );

			return list;
		}
	}
}
