/*
 * Rebuilds a DTM instance's parameter and channel handling when its device type changes, and runs
 * the periodic cycle that serves communication jobs. The changeDeviceType overloads each find a
 * VvoDeviceTypeInfo and pass it to the two-argument overload; when a sub-device id is unknown, the
 * int overload first loads a type-info XML file. That overload reloads parList and devData,
 * releases the old channels and calls initParametersHandler, which builds a fresh
 * DtmParametersHandler whose bus-info, variables and channel handlers depend on the fieldbus
 * interface. The methods share thisDeviceInfo, deviceInfos, parList, devData, channels and
 * fdtDtmParameters, so the handler must be rebuilt only after that data is reloaded. doCyclicJobs
 * forwards pending notifications, drives the JobManager through select, run, suspend or remove,
 * and handles releasing communication with commServer.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;


namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Main DTM Class
	/// </summary>
	public partial class DtmBo: IDtm, IDtmInformation, IFdtEvents, IDtmParameter, IDtmActiveXInformation, IDtmOnlineParameter, 
						IDtmChannel, UCOMIPersist, UCOMIPersistStreamInit, UCOMIPersistPropertyBag, VVO.EddDtmSuite.Runtime.IDtmBo
		, IDtmOnlineDiagnosis
		, IDtmDocumentation
		, IDtmSingleDeviceDataAccess
		, IDtmSingleInstanceDataAccess
		, IDtm2, IDtmInformation2, IDtmDiagnosis, IDtmHardwareIdentification
	{
		#region session state variables

		/// <summary>
		/// Builds fdtDtmParameters from the current thisDeviceInfo, devData, parList and
		/// dictionary, fills the shared channels collection and wires every handler's edit events
		/// to OnStartVariableEdit and OnEndVariableEdit, so channel edits take the same path as
		/// top-level edits.
		/// </summary>
		private void initParametersHandler()
		{
			string devTypeXml = "";
			string devTypeDescrID = "";
			string devGsdFile = "";
			// Set only when fieldbus channel info creates channels; the start-option test further
			// down reads it, so the VvoChannelHandler is built only when no fieldbus channels
			// exist.
			bool channelInfoInitialized = false;

			// The four interface tests are separate ifs, not else-if; each compares the whole
			// string exactly, for example "PB", so a value like "pb" matches none of them.
			if ( thisDeviceInfo.FieldbusInterface != "" )
			{
				if ( thisDeviceInfo.FieldbusInterface == "HART" )
				{
					fdtDtmParameters = 
						new DtmParametersHandler( dictionary, context, parList, devData,
						new BusinfoHandlerHART( thisDeviceInfo, context ),
						new FdtVariablesHandler( thisDeviceInfo.ExportedVariablesReference, context, parList, devData, dictionary ),
						new ChannelHandlerHART( thisDeviceInfo, context, devData, dictionary ) ) ;
				}

				if ( thisDeviceInfo.FieldbusInterface == "PB" )
				{
					fdtDtmParameters =
						new DtmParametersHandler( dictionary, context, parList, devData,
						new BusinfoHandlerPB( thisDeviceInfo, context ),
						new FdtVariablesHandler( thisDeviceInfo.ExportedVariablesReference, context, parList, devData, dictionary ),
						new ChannelHandlerPB( thisDeviceInfo, context, devData, dictionary ) );
				}

				if ( thisDeviceInfo.FieldbusInterface == "FF" )
				{
					fdtDtmParameters =
						new DtmParametersHandler( dictionary, context, parList, devData,
						new BusinfoHandlerFF( thisDeviceInfo, context ),
						new FdtVariablesHandler( thisDeviceInfo.ExportedVariablesReference, context, parList, devData, dictionary ),
						new ChannelHandlerFF( thisDeviceInfo, context, devData, dictionary ) );
				}

				// The MODBUS handler uses the constructor overload with a further argument, passed
				// as null here.
				if ( thisDeviceInfo.FieldbusInterface == "MODBUS_SL")
				{
					fdtDtmParameters =
						new DtmParametersHandler(dictionary, context, parList, devData,
						new BusinfoHandlerMODBUS(thisDeviceInfo, context),
						new FdtVariablesHandler(thisDeviceInfo.ExportedVariablesReference, context, parList, devData, dictionary),
						new ChannelHandlerModbus(thisDeviceInfo, context, devData, dictionary),null);
				}

				// Channel objects are created into the shared channels collection only when the
				// type carries fieldbusInformation; their edit events are wired in addition to the
				// handler's own.
				if ( thisDeviceInfo.fieldbusInformation != null )
				{
					channelInfoInitialized = true;
					fdtDtmParameters.ChannelInfo.CreateFdtChannels( channels, this );
					fdtDtmParameters.ChannelInfo.OnStartEdit += new StartVariableEditEventDelegate(OnStartVariableEdit);
					fdtDtmParameters.ChannelInfo.OnEndEdit += new EndVariableEditEventDelegate(OnEndVariableEdit);
				}

				fdtDtmParameters.OnStartEdit += new StartVariableEditEventDelegate(OnStartVariableEdit);
				fdtDtmParameters.OnEndEdit += new EndVariableEditEventDelegate(OnEndVariableEdit);
			}
			else
			{
				// With no fieldbus interface there is no fieldbus channel handler, and bus info
				// starts as the dummy handler.
				fdtDtmParameters = 
					new DtmParametersHandler( dictionary, context, parList, devData,
					new BusinfoHandlerDummy( thisDeviceInfo, context ),
					new FdtVariablesHandler( thisDeviceInfo.ExportedVariablesReference, context, parList, devData, dictionary ),
					null, null );
				// Replaces the dummy bus info when ReqProtocolsReference contains "WIRELESS";
				// IndexOf is case-sensitive, so "wireless" does not match.
				if ( thisDeviceInfo.ReqProtocolsReference.IndexOf( "WIRELESS" ) >= 0 )
					fdtDtmParameters.BusInfo = new BusinfoHandlerPradT( thisDeviceInfo, context );
				fdtDtmParameters.OnStartEdit += new StartVariableEditEventDelegate( OnStartVariableEdit );
				fdtDtmParameters.OnEndEdit += new EndVariableEditEventDelegate( OnEndVariableEdit );
			}

			// Device type id "260000" takes this branch. Its communication handler is also kept in
			// communicationDtmChannel, and doCyclicJobs checks that field for null to choose
			// between this handler's own cycle and the JobManager. On this branch ChannelInfo gets
			// no SetCommServer call and no VvoChannelHandler is created.
			if (thisDeviceInfo.DeviceTypeId == "260000")
			{
				if (thisDeviceInfo.CommChannels != null)
				{
					communicationDtmChannel = new ChannelHandlerBleCommunication(thisDeviceInfo, context, devData, dictionary);
					fdtDtmParameters.CommChannel = communicationDtmChannel;
					fdtDtmParameters.CommChannel.CreateCommunicationChannels(channels, this);
					fdtDtmParameters.CommChannel.OnStartEdit += new StartVariableEditEventDelegate(OnStartVariableEdit);
					fdtDtmParameters.CommChannel.OnEndEdit += new EndVariableEditEventDelegate(OnEndVariableEdit);

					// The child list and topology and scan events are set up only when the shared
					// channels collection is non-empty; the child list always uses the first entry
					// of CommChannels.
					if (channels.Count > 0)
					{
						this.childList = new ChildDtmList(context, thisDeviceInfo.CommChannels[0].ChannelReference);
						fdtDtmParameters.CommChannel.OnTopology += new TopologyEventDelegate(CommChannel_OnTopology);
						fdtDtmParameters.CommChannel.OnScanEvent += new ScanEventDelegate(CommChannel_OnScanEvent);
					}
				}
			}
			else
			{
				// Passes commServer to the fieldbus channel handler on the non-BLE path.
				if (fdtDtmParameters.ChannelInfo != null)
					fdtDtmParameters.ChannelInfo.SetCommServer(commServer);

				if ( thisDeviceInfo.CommChannels != null )
				{
					fdtDtmParameters.CommChannel = new ChannelHandlerCommunication( thisDeviceInfo, context, devData, dictionary );
					fdtDtmParameters.CommChannel.CreateCommunicationChannels( channels, this );
					fdtDtmParameters.CommChannel.OnStartEdit += new StartVariableEditEventDelegate(OnStartVariableEdit);
					fdtDtmParameters.CommChannel.OnEndEdit += new EndVariableEditEventDelegate(OnEndVariableEdit);

					if ( channels.Count > 0 )
					{
						this.childList = new ChildDtmList( context, thisDeviceInfo.CommChannels[0].ChannelReference );
						fdtDtmParameters.CommChannel.OnTopology += new TopologyEventDelegate( CommChannel_OnTopology );
						fdtDtmParameters.CommChannel.OnScanEvent += new ScanEventDelegate( CommChannel_OnScanEvent );
					}
				}

				// Requires both the start option and the absence of fieldbus channel info, so the
				// two channel handlers never both create channels.
				if ( context.SpecificFunctionContext.StartOptions.UseVvoChannelInfo && !channelInfoInitialized )
				{
					fdtDtmParameters.VvoChannelInfo =
						new VvoChannelHandler( thisDeviceInfo, context, devData, dictionary );
					fdtDtmParameters.VvoChannelInfo.CreateFdtChannels( channels, this );
					fdtDtmParameters.VvoChannelInfo.OnStartEdit += new StartVariableEditEventDelegate( OnStartVariableEdit );
					fdtDtmParameters.VvoChannelInfo.OnEndEdit += new EndVariableEditEventDelegate( OnEndVariableEdit );
					fdtDtmParameters.VvoChannelInfo.SetCommServer( commServer );
				}
			}


			// The three strings start empty and are filled by reference; anything the call leaves
			// unset reaches the handler as "".
			VvoDeviceTypeInfoFunctions.GetDeviceTypeXmlStructure( deviceInfos, context.DtmPath, context.DeviceTypeId,
				                                                  ref devTypeXml, ref devTypeDescrID, ref devGsdFile, context.Fdt121Frame );
			fdtDtmParameters.TypeXml = devTypeXml;
			fdtDtmParameters.DescriptorId = devTypeDescrID;

			fdtDtmParameters.GsdFile = devGsdFile;

			// Two separate handlers: the one built from SingleInstanceParameterReference belongs
			// to fdtDtmParameters, and the one built from SingleDeviceParameterReference is kept
			// in singleDeviceParameterHandler, whose ContentChanged flag doCyclicJobs polls.
			fdtDtmParameters.SingleInstanceParameter =
				new FdtSingleDeviceParameter( thisDeviceInfo.SingleInstanceParameterReference,
				context, parList, devData, dictionary );
			this.singleDeviceParameterHandler =
				new FdtSingleDeviceParameter(thisDeviceInfo.SingleDeviceParameterReference,
				context, parList, devData, dictionary);

			// One version XML string goes to each channel handler that exists; null handlers are
			// skipped.
			string versionInfo = VvoDeviceTypeInfoFunctions.GetVersionInformationXML( deviceInfos, context.DtmVersion, context.DtmDate );
			if ( fdtDtmParameters.ChannelInfo != null )
				fdtDtmParameters.ChannelInfo.VersionInformation = versionInfo;
			if ( fdtDtmParameters.VvoChannelInfo != null )
				fdtDtmParameters.VvoChannelInfo.VersionInformation = versionInfo;
			if ( fdtDtmParameters.CommChannel != null )
				fdtDtmParameters.CommChannel.VersionInformation = versionInfo;

			context.ExportFileExtension = thisDeviceInfo.ExportFileExtension;
			// changeDeviceType replaces parList, so it is handed to auditTrailManager again on
			// every rebuild.
			auditTrailManager.ParameterList = parList;
		}


		/// <summary>
		/// Any value other than "1", including empty, selects the second type, and the platform
		/// passed on is always "P2" whatever the current one.
		/// </summary>
		private void changeMet391Sil( string newValue )
		{
			VvoDeviceTypeInfo newDeviceInfo;

			if ( newValue == "1" ) // SIL-enable
				newDeviceInfo = deviceInfos.GetDeviceType("161391");

			else // SIL-disable or Version-Download
				newDeviceInfo = deviceInfos.GetDeviceType("160391");

			changeDeviceType("P2", newDeviceInfo);
		}

		#region Change between series 4 and 5 

		/// <summary>
		/// This method is used to change the plattform of a device. 
		/// It is intendes for PROTRAC
		/// </summary>
		/// <param name="newPlattform"></param>
		private void changeDeviceType( string newPlattform )
		{
			// Looks up the type with the same Name for the requested platform; when none exists
			// only a debug line is written and the current type, data and handlers stay unchanged.
			VvoDeviceTypeInfo newDeviceInfo =
				   deviceInfos.GetDeviceTypeForGeneration(this.thisDeviceInfo.Name, newPlattform);

			if (newDeviceInfo == null)
				System.Diagnostics.Debug.WriteLine("Unsupported Device Type:" + this.thisDeviceInfo.Name + " ->" + newPlattform, context.DtmSystemTag);
			else
				changeDeviceType(newPlattform, newDeviceInfo);
		}


		#endregion

		#region Change Device variant

		/// <summary>
		/// Change the variant of a supported Device
		/// if the device is not yet supported load new devices from xml file
		/// </summary>
		/// <param name="subdevId"></param>
		private void changeDeviceType( int subdevId )
		{
			string familyName;
			// The int is turned into its decimal string, for example 160391 into "160391", for
			// both the id parser and the lookup.
			ZalvarenSubDeviceId id = new ZalvarenSubDeviceId( subdevId.ToString() );

			VvoDeviceTypeInfo newDeviceInfo = deviceInfos.GetDeviceType( subdevId.ToString() ); 
						

			if ( newDeviceInfo == null)
			{
				// device not yet supported -> read xml file
				familyName = id.FamilyName;

				// The family name from the parsed id selects the XML file; a null result stops the
				// change with an error through context.OnError and leaves all state as it was.
				VvoDeviceTypeInfos newDeviceInfos = readTypeInfoXmlFile( familyName );
				
				if ( newDeviceInfos == null )
				{
					context.OnError( "Unsupported Device Type:" + familyName );
					return;
				}

				// Languages are updated on the newly read set before it replaces deviceInfos; the
				// types held before are then no longer in deviceInfos.
				VvoDeviceTypeInfoFunctions.UpdateSupportedLanguages( newDeviceInfos, dictionary.GetLanguageList() );
				deviceInfos = newDeviceInfos;
				// The id is looked up again in the new set; if the file does not contain it, the
				// change stops here, but deviceInfos has already been replaced.
				newDeviceInfo = deviceInfos.GetDeviceType( subdevId.ToString() );

				if ( newDeviceInfo == null )
				{
					context.OnError( "Unsupported Device Type:" + subdevId.ToString() );			
					return;
				}
			}

			// The platform comes from the parsed sub-device id, not from the type info.
			string plattform = id.Plattform;
			changeDeviceType( plattform, newDeviceInfo );
		}

		private VvoDeviceTypeInfos readTypeInfoXmlFile( string familyName )
		{
			// Tries up to three files under the DTM's xml folder in order. For family "ABCG3"
			// these are TypeInfo_ABCG3.xml, read as UTF-8, then TypeInfo_ABCG33.xml, then
			// TypeInfo_ABCG23.xml. Null comes back when every read returns null.
			VvoDeviceTypeInfos devTypeInfos =
				(VvoDeviceTypeInfos)GenericSerialization.ReadObjectFromXml( context.DtmPath + "\\xml\\TypeInfo_" + familyName + ".xml", Encoding.UTF8, typeof( VvoDeviceTypeInfos ) );

			if ( devTypeInfos == null )
				devTypeInfos = (VvoDeviceTypeInfos)GenericSerialization.ReadObjectFromXml( context.DtmPath + "\\xml\\TypeInfo_" + familyName + "3.xml", typeof( VvoDeviceTypeInfos ) );

			// The length test stops a family of exactly "G3" from being cut to an empty prefix;
			// the last two characters are swapped for "G23".
			if ( ( devTypeInfos == null ) && familyName.EndsWith( "G3" ) && (familyName.Length > 2) )
			{
				familyName = familyName.Substring( 0, familyName.Length - 2 ) + "G23";
				devTypeInfos = (VvoDeviceTypeInfos)GenericSerialization.ReadObjectFromXml( context.DtmPath + "\\xml\\TypeInfo_" + familyName + ".xml", typeof( VvoDeviceTypeInfos ) );
			}

			return devTypeInfos;
		}

		/// <summary>
		/// The parameters hide the fields with the same names, so the values written come from the
		/// arguments.
		/// </summary>
		private void setContextTypeData( VvoDeviceTypeInfo thisDeviceInfo,
									VvoDeviceTypeInfos deviceInfos )
		{	
			context.TypeData.DtmTypeName = thisDeviceInfo.Name ;
			context.TypeData.PlattformSupport = deviceInfos.PlattformSupport;
			context.TypeData.UnitTableSelection = thisDeviceInfo.UnitTable ;
			context.TypeData.ApprovalSil = thisDeviceInfo.ApprovalSIL;
			context.TypeData.ApprovalWhg = thisDeviceInfo.ApprovalWHG;

		}
		#endregion
		/// <summary>
		/// Method that changes between Series 4 and Series 5
		/// It builds the new DtmParameterHandler and channel and set up all device variables
		/// </summary>
		/// <param name="newPlattform"></param>
		/// <param name="newDeviceInfo"></param>
		private void changeDeviceType(string newPlattform, VvoDeviceTypeInfo newDeviceInfo)
		{
			// Order matters: context fields are set first because the parameter and transaction
			// loads read context.DeviceTypeId; devData is rebuilt before initParametersHandler,
			// which reads devData and parList.
			System.Diagnostics.Debug.WriteLine(newPlattform, "ChangeDeviceType");

			this.thisDeviceInfo = newDeviceInfo;
			context.DeviceTypeId = thisDeviceInfo.DeviceDescriptionPostfix;
			context.FunctionNameSpace = thisDeviceInfo.FunctionNamespace;
			context.Plattform = newPlattform;
			context.DeviceTypeDescriptionTextId = thisDeviceInfo.TypeDescriptorTextId;
			context.HelpFile = thisDeviceInfo.Helpfile;
			context.FunctionCall = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

			// TargetAddress is read before devData is replaced and written back after the reload,
			// so the address carries over when both old and new data define it.
			string taSub = "";

			if (devData.GetVariable("TargetAddress") != null)
				taSub = devData.GetVariable("TargetAddress").ValueStr;

			setContextTypeData( thisDeviceInfo, deviceInfos );
			parList = VariableHandling.LoadParameterData( context.DeviceTypeId, context );

			// load the new UI
			this.devData = new InstanceVariables( true );
			VariableHandling.LoadDevData( parList, true, this.context, ref devData, dictionary );
			// UploadState is reset to 0 on the freshly loaded data.
			this.devData.UploadState = 0;

			// FirmwareVersionConfig is optional and, when present, holds the platform string.
			InstanceVariable conf = devData.GetVariable("FirmwareVersionConfig");

			if (conf != null)
				conf.ValueStr = newPlattform;

			// SubDeviceType, DeviceBmp and DeviceName are used without null checks, so the loaded
			// data must define them.
			devData.GetVariable("SubDeviceType").ValueStr = context.DeviceTypeId;
			devData.GetVariable("DeviceBmp").ValueStr = ((DtmMethodsBase)this.context.FunctionCall).DeviceBitmapFile(this.thisDeviceInfo, new DtmMethodArgument(this.devData, this.context, this.dictionary, 0, parList));
			devData.GetVariable("DeviceName").ValueStr = thisDeviceInfo.Name;

			if (devData.GetVariable("TargetAddress") != null)
				devData.GetVariable("TargetAddress").ValueStr = taSub;

			// This local DtmMethodsBase hides the field of the same name; the field is reached
			// through this.functions further down and gets a new DtmFunctions.
			DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			functions.SetDefaultConfiguration(context, devData, parList);
			functions.ParameterInitCustomization(context, devData, parList);

			// SubDeviceType has just been set to context.DeviceTypeId, so transactions load for
			// the new type; their content lengths are then adjusted from parList.
			transactionsList = VariableHandling.LoadTransactionData( devData.GetVariable( "SubDeviceType" ).ValueStr, context );
			VariableHandling.UpdateTransactionContentLen(transactionsList, parList);
			// The serialized transaction table goes to commServer only on platform "P3" and only
			// when a comm server exists.
			if (context.Plattform == "P3" && commServer != null)
				commServer.SetVvo3TransactionTable(GenericSerialization.SerializeObjectToString(transactionsList));

			// Old channel handlers are released while fdtDtmParameters still points at them; the
			// collection is then replaced with an empty one for initParametersHandler to fill.
			if ( fdtDtmParameters.CommChannel != null)
				fdtDtmParameters.CommChannel.Release();
			if (fdtDtmParameters.ChannelInfo != null)
				fdtDtmParameters.ChannelInfo.ReleaseChannels(channels);
			channels = new ChannelCollection();
			initParametersHandler();

			// set comm server again because channel info have been recreated
			if ( fdtDtmParameters.CommChannel != null )
				fdtDtmParameters.CommChannel.SetCommServer(commServer);

			// init profibus information;
			if ( thisDeviceInfo.FieldbusInterface == "PB" )
			{
				// For "PB" the configuration comes from fieldbusInformation as FieldbusInfoPB;
				// when that part is "", an initial one is built from the type id and generation.
				devData.GetVariable( "PbBusmasterConfiguration" ).ValueStr = ( thisDeviceInfo.fieldbusInformation as FieldbusInfoPB ).BusMasterConfigurationPart;
				if ( devData.GetVariable( "PbBusmasterConfiguration" ).ValueStr == "" )
					devData.GetVariable( "PbBusmasterConfiguration" ).ValueStr = ( thisDeviceInfo.fieldbusInformation as FieldbusInfoPB ).BuildInitialBusMasterConfigurationPart( thisDeviceInfo.DeviceTypeId, thisDeviceInfo.Generation );
			}
			
			// The new instance data is merged into onlineData before the special defaults are
			// applied to devData.
			this.onlineData.Merge( this.devData );
			DtmMethodArgument argument = new DtmMethodArgument( this.devData, this.context, this.dictionary );
			functions.SetSpecialDefaultValues( argument, thisDeviceInfo );

			// Listeners are told about the context change before the function list is rebuilt on
			// the new devData and announced.
			sendContextChanged();

			this.functions = new DtmFunctions( this.context, this.devData ); 
			this.functions.SendOnFunctionsChanged();

		}
		/// <summary>
		/// Reads the preference type from the user part of the registry, under the vendor's short
		/// name and the PreferenceTypes path, keyed by the given ProgID.
		/// </summary>
		private string GetPreferenceType(string progId)
		{
			string pt = "";
			DtmRegistry reg = new DtmRegistry(context.DtmVendor.ShortName);
			pt = reg.ReadRegValueUser(DtmRegistry.RegPath.PreferenceTypes, progId, "?");
			return pt;
		}

		/*
		 * static method that can be used to get the PROGID of the DTM Core  to a given SUBDID
		 */
		private static string getProgIdForSubDevId(string subDevId)
		{
			// Returns "" when no measuring type matches. The tests are separate ifs, so the last
			// matching one decides.
			string progId = "";
			ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(subDevId);

			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son)
				progId = "VEGASONP2.CSPFDTMP2";

			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
				progId = "VEGAPULSP2.CSPFDTMP2";

			// The else belongs to the inner platform test: "P3" picks one ProgID, every other
			// platform the second.
			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
				if (id.Plattform == "P3")
					progId = "VEGADTMWRP.DTMFLEXP3";
				else
					progId = "VEGAFLEXP2.CSPFDTMP2";

			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel || 
				id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs)
				if ( id.Plattform == "P3")
					progId = "VEGABARP3.DTMBARP3";
				else
					progId = "VVODRUCKP2.CDRUCKP2DTM";

			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
				progId = "VEGADTMWRP.DTMDIFMAIN";

			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.cap)
				progId = "VEGACALP2.CCALP2DTM";
			
			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
				progId = "VEGADTMWRP.DTMPROTRACMAIN";

			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
			{
				// Met6xx types are told apart by the exact sub-device id string; any id not listed
				// takes the default branch.
				switch (subDevId)
				{
					case "160391":
					case "161391":
						progId = "VEGADTMWRP.DTMMET391MAIN";
						break;

					case "160761":
					case "160762":
						progId = "VEGADTMWRP.DTMPLICSMOBILEMAIN";
						break;

					case "160662": // Pradiometric Level
						progId = "PRADIOC.CMET";
						break;

					case "160770": // Modbus device
						progId = "MODBUS.CMBUS";
						break;
					case "160820": // Displacer
						progId = "VEGADIS.DTMDIS";
						break;
					default:
						progId = "VEGAMET.CMET";
						break;
				}
			}

			if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Prad6x)
				progId = "PLICSRADIO.CPRAD";

			return progId;
		}

		#endregion

		/// <summary>
		/// Returns false without asking the container when this DTM holds no FDT lock or the user
		/// is an observer.
		/// </summary>
		public bool FdtSaveRequest()
		{
			bool success;

			if ( !context.FdtLock || context.FdtUser == FdtTypes.FdtUsers.Observer )
				return false;

			try
			{
				// Any exception from the container's SaveRequest is caught, logged and turned into
				// false.
				success = this.context.SpecificFunctionContext.FdtContainer.SaveRequest( context.DtmSystemTag );
				System.Diagnostics.Debug.Write ( "SaveRequest " + success.ToString(), context.DtmSystemTag );
				return success;
			}
			catch { System.Diagnostics.Debug.Write( "SaveRequest failed", context.DtmSystemTag ); }

			return false;

		}

		#region Timer

		/// <summary>
		/// Start the internal timer
		/// </summary>
		private void startTimer()
		{
			// Uses the default interval of 100 and does nothing when no timer exists.
			if ( timerCyclicJobs != null )
			{
				timerCyclicJobs.Interval = 100;
				timerCyclicJobs.Enabled = true;
			}
		}

		/// <summary>
		/// Same as startTimer() with a chosen interval; the job cycle passes fastTimer for
		/// priority-1 jobs.
		/// </summary>
		private void startTimer( int interval )
		{
			if ( timerCyclicJobs != null )
			{
				timerCyclicJobs.Interval = interval;
				timerCyclicJobs.Enabled = true;
			}
		}

		/// <summary>
		/// Stops the  internal timer
		/// </summary>
		private void stopTimer()
		{
			if ( timerCyclicJobs != null )
				timerCyclicJobs.Enabled = false;
		}

		/// <summary>
		/// Is the core function executed, after the internal timer 
		/// has been expired (see the timer Interval in startTimer() for excepted interval )
		/// </summary>
		private void doCyclicJobs()
		{
			// The flag is cleared before notifying, so each request leads to exactly one
			// context-changed message.
			if ( fdtLock.SendChangesRequest )
			{
				fdtLock.SendChangesRequest = false;
				sendContextChanged();
			}

			// Comtest jobs run on every cycle whatever the DTM state.
			doComtestJobs();

			// Only the configured and communication states do work here; the other states fall
			// through with no action.
			switch ( context.DtmState )
			{
				case FdtTypes.FdtStates.up:
					{
						break;
					}
				case FdtTypes.FdtStates.running:
					{
						break;
					}
				case FdtTypes.FdtStates.new_enabled:
					{
						break;
					}
				case FdtTypes.FdtStates.existing_created:
					{
						break;
					}
				case FdtTypes.FdtStates.configured:
					{
						// The flag is cleared before the list-changed message, so one change is
						// reported once.
						if ( singleDeviceParameterHandler.ContentChanged )
						{
							singleDeviceParameterHandler.ContentChanged = false;
							sendSingleDeviceParameterListChanged();
						}

						switch ( openApplicationRequest.State )
						{
							case OpenApplicationRequest.openApplicationRequestState.active:
							{
								// The request goes inactive before the UI is shown, so the same
								// request opens the UI once.
								openApplicationRequest.State = OpenApplicationRequest.openApplicationRequestState.inactive;
								DtmFunctions.ShowFdtUi( openApplicationRequest.FunctionId, context );
								break;
							}
						}
						break;
					}
				case FdtTypes.FdtStates.communication_set:
				case FdtTypes.FdtStates.online:
				case FdtTypes.FdtStates.going_offline:
				case FdtTypes.FdtStates.going_online:
					{
						// This check runs in all four communication states, before any job
						// handling.
						if ( singleDeviceParameterHandler.ContentChanged )
						{
							singleDeviceParameterHandler.ContentChanged = false;
							sendSingleDeviceParameterListChanged();
						}

						// BLE Communication
						if ( communicationDtmChannel == null )
						{
							// -------------------------------
							// handle state of communication
							// -------------------------------
							if ( releaseCommState == PrepareToReleaseCommunicationStates.requestRecieved )
							{
								// starts to terminate all communication jobs and informs commServer afterwards
								jobs.PrepareToReleaseAll();
								// Moving to waitingForJobs keeps PrepareToReleaseAll from
								// repeating on later cycles; commServer is told once the job list
								// is empty.
								releaseCommState = PrepareToReleaseCommunicationStates.waitingForJobs;
							}
							// Runs on every cycle, separate from the full-release path.
							jobs.PrepareToReleaseUnusedJobs();

							// -------------------------------
							// handle current work-load
							// -------------------------------
							if (jobs.State != JobManager.JobManagerStates.noJobs)
							{
								if (jobs.State == JobManager.JobManagerStates.noJobSelected)
								{
									// A selected job that fails checkJobStart is marked for
									// release but still sets the timer speed and the
									// communication-active message.
									jobs.SelectNextJob();
									if (jobs.State == JobManager.JobManagerStates.jobSelected)
									{
										if (!checkJobStart(jobs.CurrentJobIndex))
										{
											jobs.PrepareToRelease(jobs.CurrentJobIndex);
										}

										if (jobs.CurrentJob.Priority == 1)
										{
											startTimer(fastTimer);
										}
										else
										{
											startTimer();
										}

										sendCommunicationActive((int)jobs.CurrentJob.JobType);
									}
								}
								if (jobs.State == JobManager.JobManagerStates.jobSelected)
								{
									// Advances the current job; progress reaches every UI client
									// unless the job hides it, and empty progress XML is not sent.
									jobs.DoJobs();
									if ((jobs.CurrentJob != null) && (jobs.CurrentJob.HideProgress == false))
									{
										progress.NewProgress(jobs.Progress, jobs.CurrentJob.SendFdtOnProgress);
										string progressXml = progress.GetServiceCallbackXml();
										if (progressXml != "")
										{
											foreach (FdtInterface.uiClient c in uiClientList)
												c.Ui.CallbackMessageVoid("ServiceCallbackProgress", progressXml);
										}
									}
								}
								if (jobs.State == JobManager.JobManagerStates.jobDone)
								{
									// The index is stored before the result check and
									// rescheduling, which use it to refer to the finished job.
									int i = jobs.CurrentJobIndex;
									// Check if result was ok
									commJobResultCheck(i);
									sendCommunicationActive(0);

									long nextTimeInTicks = 0;
									if (isCyclicJob(i, ref nextTimeInTicks))
									{
										if (!this.context.SynchronizedModeActive && !pollingFast)
										{
											// The refresh time counts as seconds: DateTime ticks
											// are 100 ns, so 2 adds 20,000,000 ticks, which is two
											// seconds.
											nextTimeInTicks = nextTimeInTicks + ((long)context.SpecificFunctionContext.StartOptions.CyclicParameterRefreshTime * 10000000);
										}
										else
										{
											// In synchronized mode or fast polling the job is due
											// again at once.
											nextTimeInTicks = DateTime.Now.Ticks;
										}
										// A cyclic job stays queued until its next start time; a
										// one-off job is removed.
										jobs.Suspend(nextTimeInTicks);
									}
									else
										jobs.Remove();
								}
								// On platform P3, a protrac status job that reaches ready while a
								// noise, signal strength or envelope curve job is still being
								// processed gives way. The first such job gets a start time of 0,
								// and the status job pauses (a released one would end the connection).
								if (((jobs.State == JobManager.JobManagerStates.jobSelected)) && (jobs.CurrentJob.JobType == CommJob.JobTypes.dynamicValues) && (jobs.CurrentJob.JobState == CommJob.JobStates.inWork) && (this.context.Plattform == "P3"))
								{
									// break leaves the loop after the first matching job, so at
									// most one pause request is made per cycle.
									foreach (CommJob job in jobs.Items)
										if ((job.JobType == CommJob.JobTypes.falseSignal) || (job.JobType == CommJob.JobTypes.echoCurveStorage) || (job.JobType == CommJob.JobTypes.deviceCurves))
											if ((job.Canceled == false) && (job.JobState == CommJob.JobStates.waiting ))
											{
												job.NextStartTime = 0;
												jobs.PauseRequest();
												break;
											}
								}
							}
							else if (releaseCommState == PrepareToReleaseCommunicationStates.waitingForJobs)
							{
								// all jobs are finished and the communication may be released
								releaseCommState = PrepareToReleaseCommunicationStates.ready;
								// The state has just moved to ready, so this call is made once per
								// release request.
								commServer.PrepareToReleaseCommunication();
							}

						}
						else
							communicationDtmChannel.DoCyclicJobs();
							

						// Open-application requests are also served in every communication state.
						switch (openApplicationRequest.State)
						{
							case OpenApplicationRequest.openApplicationRequestState.active:
								{
									openApplicationRequest.State = OpenApplicationRequest.openApplicationRequestState.inactive;
									DtmFunctions.ShowFdtUi(openApplicationRequest.FunctionId, context);
									break;
								}
						}
						break;
					}
				// New and destroyed instances do no cyclic work.
				case FdtTypes.FdtStates.new_created:
					{
						break;
					}
				case FdtTypes.FdtStates.destroyed:
					{
						break;
					}
			}
		}
		#endregion

	}
}
