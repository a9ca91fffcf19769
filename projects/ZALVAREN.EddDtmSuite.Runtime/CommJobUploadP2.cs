/*
 * Reads a device's parameters into the instance data through a state machine that moves at most
 * one step per doJob call. It first loads the change counters, then uploads the parameters that
 * other transactions use as index references, then the remaining parameters. After that come the
 * linearisation tables, the echo curve, the HART parameters and the modification date.
 * getUploadItemList decides which variables need reading from change counters, variable status,
 * firmware version and upload exceptions, and it collects post-read actions that run in doneOK.
 * When a changed-parameter list is passed in, the job is a reload after a download: dependent
 * variables are marked for reading again, counters may be synchronised, and the modification date
 * is skipped.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


namespace ZALVAREN.EddDtmSuite.Runtime
{

public class CommJobUploadP2 : CommJob
{
	/// <summary>
	/// The numeric values of the waiting states also serve as progress step keys registered in
	/// notStarted; every waiting state polls an operation that the state before it started.
	/// </summary>
	private enum States
	{
		notStarted = 0, waitingBaseData = 1, referencedParameters = 2, waitingReferencedParameters = 3,
		standardParameter = 4, waitingStandardParameter = 5, linTable = 6, waitingLinTable = 7,
		linTableDif = 8, waitingLinTableDif = 9, falseSignal = 10, waitingFalseSignal = 11,
		waitingFalseSignalChangeCounter = 12, hartParameter = 13, waitingHartParameter = 14,
		modificationDate = 15, waitingModificationDate = 16, doneOK = 17, doneError = 18,
	}

	/// <summary>
	/// Current step; only doJob changes it.
	/// </summary>
	private States state;
	/// <summary>
	/// Last status stored by a VVO poll or a HART response; GetSpecificData uses it to choose
	/// between a result and error info.
	/// </summary>
	private int commStatus;
	/// <summary>
	/// Copied into the upload result by GetSpecificData.
	/// </summary>
	private string deviceName;

	/// <summary>
	/// VVO packet of the step in progress; each sending state replaces it, and Release releases it.
	/// </summary>
	private CommPacket comm;
	/// <summary>
	/// Counters loaded in waitingBaseData; they gate which variables getUploadItemList selects and
	/// are written back to the instance data in doneOK.
	/// </summary>
	private ChangeCounterArrayList changeCounters;
	/// <summary>
	/// Items of the current request; VVO steps send them as one packet, while the HART step walks
	/// them one at a time.
	/// </summary>
	private ArrayList items;
	/// <summary>
	/// Function names taken from the PostReadAction property of the selected parameters, without
	/// duplicates, invoked in doneOK.
	/// </summary>
	private ArrayList postReadActions;
	private InstanceVariables devData;
	private Parameters parList;
	private Transactions transactionsList;
	private DtmContext context;

	// special commfunctions
	private SpecialCommFunctionLintable lintab;
	/// <summary>
	/// Created in notStarted and polled in waitingBaseData until it reports done.
	/// </summary>
	private SpecialCommFunctionChangeCounter changeCounterLoader;
	private SpecialCommFunctionModificationDate modificationDate;

	// Request for loading Echo Curves (FS and/or BLP)
	RequestEchoCurves RequestfSCurve;
	/// <summary>
	/// Nested job that loads the echo curve; doJob drives it by calling its DoJob from
	/// waitingFalseSignal.
	/// </summary>
	CommJobEchoP2 LoadFalseSignalP2;


	// hart communication
	private int hartTransmissionIndex;
	private HartCommunication hartComm;

	/// <summary>
	/// A non-null list means this upload follows a download; the entries name the changed
	/// parameters, and "*" stands for all of them.
	/// </summary>
	private ArrayList changedParameterList;
	private bool reloadAfterDownload;
	/// <summary>
	/// Serial number held before the upload, compared by PostReadCheckSerialNumber in doneOK.
	/// </summary>
	private string serialNumberOld;


	/// <summary>
	/// Constructor.
	/// </summary>
	public CommJobUploadP2( JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList,
		Transactions transactionsList, DtmContext context, TextProvider dictionary, ArrayList changedParameterList ):base( initData, commServer, dictionary )
	{
		jobType = CommJob.JobTypes.uploadGui;


		state = States.notStarted;
		deviceName = "";
		this.changeCounters = new ChangeCounterArrayList();
		this.items = new ArrayList();
		this.postReadActions = new ArrayList();
		this.devData = devData;
		this.parList = parList;
		this.transactionsList = transactionsList;
		this.context = context;
		this.lintab = null;
		this.hartTransmissionIndex = -1;
		this.changedParameterList = changedParameterList;
		// True whenever a list is given, even an empty one.
		this.reloadAfterDownload = !( changedParameterList == null );
	}




	//********************************************************************************
	#region Overridden methods
	//********************************************************************************




	/// <summary>
	/// Overridden.
	/// </summary>
	protected override void doJob()
	{
		// Cancellation is checked before any state runs and ends the job at once with Success
		// false, without passing through the doneError state.
		if( releaseRequest )
		{
			state = States.doneError;
			lastError = "Canceled";
			base.Success = false;
			jobDone = true;
			return;
		}


		// Rebuilt on every call from the device type; its bus type adds the FF or PA unit items,
		// and its measuring type chooses the sensor table and the kind of echo curve.
		ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId( context.DeviceTypeId );
		int nrOfParams;
		Transaction loadTransaction;
		int[] indexValues;
		Parameter par;
		Parameter par1;
		upDownloadItem item;


		switch ( state )
		{
			// ***************************************************
			case States.notStarted:


				// Starts as true; later steps set it to false when they fail.
				base.Success = true;
				// getUploadItemList appends to this list, so it is emptied once here before any
				// item list is built.
				postReadActions = new ArrayList();


				// setup ProgressData-Object
				progressData.StartPerc = 10;
				// Progress weights per waiting state: base data 5, referenced 1, standard 60, lin
				// table 10, echo curve 10; the other waiting states register no step.
				progressData.AddStep( (int) States.waitingBaseData, 5.0, dictionary.Text( "103" ) ); // "CS103", "Parameter (Upload)"
				progressData.AddStep( (int) States.waitingReferencedParameters, 1.0, dictionary.Text( "103" ) ); // "CS103", "Parameter (Upload)"
				progressData.AddStep( (int) States.waitingStandardParameter, 60.0, dictionary.Text( "103" ) ); // "CS103", "Parameter (Upload)"
				progressData.AddStep( (int) States.waitingLinTable, 10.0, dictionary.Text( "103" ) + " " + dictionary.Text( "4204" ) ); // "CS103", "Parameter (Upload)", "CS4204", "(list data comprising of false echo suppression and empty spectrum curve)"
				progressData.AddStep( (int) States.waitingFalseSignal, 10.0, dictionary.Text( "103" ) + " " + dictionary.Text( "178" ) ); // "CS103", "Parameter (Upload)", "CS178", "Modification date"


				// Schuetzt vor Schreiben auf falsche Geräte!
				DtmMethodsBase.PrepareForChangedSerialnumber( devData, context.OnlineInfo.SerialNumber, context );
				devData.GetVariable( "FirmwareVersion" ).ValueStr = context.OnlineInfo.FirmwareVersion.ToString(); // required, so that conditions are correct
                // Marking these variables as loaded means their status alone does not put them
                // into the upload list.
                devData.GetVariable("FirmwareVersion").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				devData.GetVariable( "FirmwareVersionBoot" ).ValueStr = context.OnlineInfo.FirmwareVersionBoot.ToString();
				devData.GetVariable( "FirmwareVersionBoot" ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                // Only the status is set here; the value of SubDeviceType is left as it is.
                devData.GetVariable("SubDeviceType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				changeCounterLoader = SpecialCommFunctionChangeCounter.NewCounterLoader( commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList );
				// Taken after PrepareForChangedSerialnumber has run, so the value reflects any
				// adjustment that call makes.
				serialNumberOld = devData.GetVariable( "Serialnumber" ).ValueStr;


				state = States.waitingBaseData;


				break;


			// ***************************************************
			case States.waitingBaseData:


				// Progress is computed before DoJob, so it shows the state from the previous poll.
				progress = progressData.GetProgressInfo( (int) state, changeCounterLoader.Progress, jobType );
				changeCounterLoader.DoJob();


				// The job stays in this state until the loader reports done.
				if( changeCounterLoader.CommFunctionState == CommJob.JobStates.done ) {
					if( changeCounterLoader.Success )
					{
						// From here on these counters decide which change-counter groups are read.
						changeCounters = changeCounterLoader.ChangeCounterList;
						if( changedParameterList != null )
						{
							// Runs only on a reload after a download, before any item list is
							// built, so the statuses it sets affect the selection.
							checkChangeCounterAfterDownload();
						}
						state = States.referencedParameters;
					}
					else
					{
						// Error text has the form "E<status>\n<message>"; for example, status 5
						// gives "E5" on the first line.
						lastError = "E" + changeCounterLoader.CommStatus + "\n" + changeCounterLoader.ErrorMessage;
						state = States.doneError;
					}
				}


				break;


			// ***************************************************
			case States.referencedParameters:



				// Referenced pass: only items whose transaction contains a variable that some
				// selected transaction uses as an index reference. Reading these first means the
				// standard pass resolves its reference indices from values that have just been
				// read.
				comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
				items = getUploadItemList( true, "vvo" );

				// With no referenced items the job goes straight to the standard pass, and the FF
				// and PA unit items are not added either.
				if ( items.Count > 0 )
				{
					// The added unit items take comm indices from here on, starting at the number
					// of items already selected.
					nrOfParams = items.Count;

					// additional SecondaryValue Units for Pa
					loadTransaction = null;
					indexValues = new int[3];

					//for FF only
					if( subId.BusType == ZalvarenSubDeviceId.BusTypes.ff )
					{
						// SecondaryValue1Unit
						par = parList.Items.GetItemByName( "FfSecondaryValue1Unit" );
						loadTransaction = transactionsList.Items.GetItemByName( (string) par.GetPropertyValue( "TransactionName", "" ) );
						indexValues[ 0 ] = 1;
						indexValues[ 1 ] = 1;
						indexValues[ 2 ] = 1;
						item = new upDownloadItem( nrOfParams, loadTransaction, indexValues );
						items.Add( item );
						nrOfParams++;


						// SecondaryValue2Unit
						par = parList.Items.GetItemByName( "FfSecondaryValue2Unit" );
						loadTransaction = transactionsList.Items.GetItemByName( (string) par.GetPropertyValue( "TransactionName", "" ) );
						indexValues = new int[3];
						indexValues[ 0 ] = 1;
						indexValues[ 1 ] = 1;
						indexValues[ 2 ] = 2;
						item = new upDownloadItem( nrOfParams, loadTransaction, indexValues );
						items.Add( item );

					}


					// For PA, a unit item is added only if its transaction exists, but nrOfParams
					// is still advanced so that the second unit keeps its own index.
					if( subId.BusType == ZalvarenSubDeviceId.BusTypes.pb )
					{
						// SecondaryValue1Unit
						par1 = parList.Items.GetItemByName( "PaSecondaryValue1Unit" );
						loadTransaction = transactionsList.Items.GetItemByName( (string) par1.GetPropertyValue( "TransactionName", "" ) );
						indexValues[ 0 ] = 1;
						indexValues[ 1 ] = 1;
						indexValues[ 2 ] = 1;
						if( loadTransaction != null )
						{
							item = new upDownloadItem( nrOfParams, loadTransaction, indexValues );
							items.Add( item );
						}
						nrOfParams++;

						// SecondaryValue2Unit
						par1 = parList.Items.GetItemByName( "PaSecondaryValue2Unit" );
						loadTransaction = transactionsList.Items.GetItemByName( (string) par1.GetPropertyValue( "TransactionName", "" ) );
						indexValues = new int[ 3 ];
						indexValues[ 0 ] = 1;
						indexValues[ 1 ] = 1;
						indexValues[ 2 ] = 2;
						if( loadTransaction != null )
						{
							item = new upDownloadItem( nrOfParams, loadTransaction, indexValues );
							items.Add( item );
						}
					}
					// Each item becomes one packet entry: its comm index, the transaction number,
					// the escape flag (true when Escape is 1) and its index values.
					for( int item_index = 0; item_index < items.Count; item_index++ )
					{

						upDownloadItem q = items[ item_index ] as upDownloadItem;

						VvoTransaction y = q.LinkedTransaction as VvoTransaction;

						comm.AddParameter( q.CommIndex, y.Number, y.Escape == 1, q.VvoIndex );
					}

					state = States.waitingReferencedParameters;
				}
				else
				{
					state = States.standardParameter;
				}

				break;


			// ***************************************************
			case States.waitingReferencedParameters:


				progress = progressData.GetProgressInfo( (int) state, comm.GetProgress(), jobType );
				// PollAsync returns true once the packet has finished; until then the state is
				// polled again on the next call.
				if( comm.PollAsync() )
				{
					commStatus = comm.GetCommStatus();

					// Both OK and VVOErrorCode count as a finished transfer here; any other status
					// ends the job with the error text.
					if ( commStatus == (int) NetCommWrapper.VVOCommState.OK | commStatus == (int) NetCommWrapper.VVOCommState.VVOErrorCode )
					{
						for( int item_index = 0; item_index < items.Count; item_index++ )
						{
							upDownloadItem q = items[ item_index ] as upDownloadItem;

							// Writes each item's response into the instance data.
							q.SetVariables( comm, devData, context, dictionary, parList );
						}


						DtmLibrary.PlicsMethods plics = new DtmLibrary.PlicsMethods();
						// The unit correction runs after the referenced values are stored and
						// before the standard pass is built.
						plics.DeviceUnitCorrection( context.DeviceTypeId, devData );

						state = States.standardParameter;
					}
					else
					{
						lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
						state = States.doneError;
					}
				}


				break;


			// ***************************************************
			case States.standardParameter:


				// The list is rebuilt without the referenced-only filter, so reference indices are
				// now resolved from the freshly read values.
				comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
				items = getUploadItemList( false, "vvo" );
				for( int item_index = 0; item_index < items.Count; item_index++ )
				{

					upDownloadItem q = items[ item_index ] as upDownloadItem;

					VvoTransaction y = q.LinkedTransaction as VvoTransaction;

					comm.AddParameter( q.CommIndex, y.Number, y.Escape == 1, q.VvoIndex );

				}


				state = States.waitingStandardParameter;


				break;


			// ***************************************************
			case States.waitingStandardParameter:


				progress = progressData.GetProgressInfo( (int) state, comm.GetProgress(), jobType );
				if( comm.PollAsync() )
				{
					commStatus = comm.GetCommStatus();

					if ( commStatus == (int) NetCommWrapper.VVOCommState.OK | commStatus == (int) NetCommWrapper.VVOCommState.VVOErrorCode )
					{
						for( int item_index = 0; item_index < items.Count; item_index++ )
						{
							upDownloadItem q = items[ item_index ] as upDownloadItem;

							// Stores every item's response before the job moves on to the tables.
							q.SetVariables( comm, devData, context, dictionary, parList );
						}


						state = States.linTable;
					}
					else
					{
						lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
						// lastError is set before the retry check, so the message remains if
						// retries run out. A retry goes back to standardParameter, which rebuilds
						// the list and the packet from scratch.
						if( retryManager.RetryCheck( comm ) )
						{
							state = States.standardParameter;
						}
						else
						{
							state = States.doneError;
						}
					}
				}


				break;


			// ***************************************************
			case States.linTable:


				// The main table is read only when UpDnloadRequired finds that it is needed
				// according to the change counters; otherwise the job continues with the sensor
				// table.
				lintab = new SpecialCommFunctionLintable( commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, 128, (InstanceVariableArray) devData.Variables[ "LinTabX" ], (InstanceVariableArray) devData.Variables[ "LinTabY" ] );
				if( lintab.UpDnloadRequired( changeCounters ) )
				{
					state = States.waitingLinTable;
				}
				else
				{
					state = States.linTableDif;
				}


				break;


			// ***************************************************
			case States.waitingLinTable:


				progress = progressData.GetProgressInfo( (int) state, lintab.Progress, jobType );
				lintab.DoJob();


				if( lintab.CommFunctionState == CommJob.JobStates.done ) {
					if( lintab.Success )
					{
						// The uploaded arrays replace the instance arrays as a whole.
						devData.Variables[ "LinTabX" ] = lintab.GetTableX();
						devData.Variables[ "LinTabY" ] = lintab.GetTableY();


						state = States.linTableDif;
					}
					else
					{
						lastError = "E" + lintab.CommStatus + "\n" + lintab.ErrorMessage;
						state = States.doneError;
					}
				}


				break;


			// ***************************************************
			case States.linTableDif:


				// The sensor linearisation table is handled only for the barRel measuring type;
				// all other types skip to the echo curve.
				if( subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel )
				{
					lintab = new SpecialCommFunctionLintable( commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, 129, (InstanceVariableArray) devData.Variables[ "SensLinTabX" ], (InstanceVariableArray) devData.Variables[ "SensLinTabY" ] );
					lintab.EndValue = 10000;
					if( lintab.UpDnloadRequiredSensLin( changeCounters ) )
					{
						state = States.waitingLinTableDif;
					}
					else
					{
						state = States.falseSignal;
					}
				}
				else
				{
					state = States.falseSignal;
				}

				break;


			// ***************************************************
			case States.waitingLinTableDif:


				progress = progressData.GetProgressInfo( (int) state, lintab.Progress, jobType );
				lintab.DoJob();


				if( lintab.CommFunctionState == CommJob.JobStates.done ) {
					if( lintab.Success )
					{
						devData.Variables[ "SensLinTabX" ] = lintab.GetTableX();
						devData.Variables[ "SensLinTabY" ] = lintab.GetTableY();


						state = States.falseSignal;
					}
					else
					{
						lastError = "E" + lintab.CommStatus + "\n" + lintab.ErrorMessage;
						state = States.doneError;
					}
				}


				break;


			case States.falseSignal:

				// The flex measuring type requests the false signal curve; every other type
				// requests the BLP curve.
				RequestfSCurve = new RequestEchoCurves();
				if ( subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex || subId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex )
				{
					RequestfSCurve.FalseSignalUpload = true;
				}
				else
				{
					RequestfSCurve.BlpCurveUpload = true;
				}
				// Devices without a FalseSignal variable skip the echo curve entirely.
				if( ( devData.GetVariable( "FalseSignal" ) ) != null )
				{
					JobRequestData RequestForfS = new JobRequestData()
					{
						JobType = CommJob.JobTypes.falseSignal,
						SpecificData = RequestfSCurve.SerializeXml(),
					};

					// The nested job receives the request serialized as XML in SpecificData.
					LoadFalseSignalP2 = new CommJobEchoP2( RequestForfS, commServer, devData, context, parList, transactionsList, dictionary );

					//Load fS-Curve is required if ChangeCounter for fS has changed!
					if( LoadFalseSignalP2.UploadRequired( changeCounters ) || ( devData.GetVariable( "FalseSignal" ).Status == InstanceVariables.InstanceDataStatusTypes.invalidModified ) )
					{
						state = States.waitingFalseSignal;
					}
					else
					{
						state = States.hartParameter;
					}
				}
				else
				{
					state = States.hartParameter;
				}


				break;


			case States.waitingFalseSignal:

				// A fixed fraction of 0.5 is reported because the nested job's own progress is not
				// read.
				progress = progressData.GetProgressInfo( (int) state, 0.5, jobType );
				LoadFalseSignalP2.DoJob();


				if( LoadFalseSignalP2.JobState == CommJob.JobStates.done )
				{
					// The nested job's success becomes this job's success.
					base.Success = LoadFalseSignalP2.Success;
					if( !base.Success )
					{
						lastError = LoadFalseSignalP2.GetLastError();
						state = States.doneError;
					}
					else
					{
						CommServiceResult res = new CommServiceResult();
						// The nested result carries the curve as an XML string in SpecificData.
						LoadFalseSignalP2.GetSpecificData( ref res );
						string fSCurveData = (string) res.SpecificData;
						EchoShot fsData = new EchoShot();
						fsData = EchoShot.DeSerializeXml( fSCurveData );

						//Save ChangeCounterCounter in case of downloading fS-Curve to Device
						state = States.waitingFalseSignalChangeCounter;
						// After the curve, a separate one-entry packet is sent; its value is read
						// back under comm index 1 in the next state.
						comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
						comm.AddParameter( 1, 8, true, CommJob.IndexBytes( "3" ) );
					}
				}


				break;


			case States.waitingFalseSignalChangeCounter:
				if( comm.PollAsync() )
				{
					commStatus = comm.GetCommStatus();
					// On any status other than OK the counter is left unchanged and the job still
					// continues with the HART step.
					if( commStatus == (int) NetCommWrapper.VVOCommState.OK )
					{
						int count = comm.GetDataInt( 1 );
						for( int i = 0; i < changeCounters.Count; i++ )
						{
							ChangeCounter chc = (ChangeCounter) changeCounters[ i ];
							// Only the counter named ChangeCounterLabParameter receives the value
							// read.
							if( chc.Name == "ChangeCounterLabParameter" )
							{
								chc.CounterDevice = count;
							}
						}
					}
					state = States.hartParameter;
				}
				break;


			// ***************************************************
			case States.hartParameter:


				// HART items are selected through HartReadTransactionName and are read only over a
				// HART connection; otherwise the HART step is skipped.
				items = getUploadItemList( false, "hart" );
				if ( items.Count > 0 && commServer.ConnectedViaHart() )
				{
					state = States.waitingHartParameter;
				}
				else
				{
					state = States.modificationDate;
				}


				break;


			// ***************************************************
			case States.waitingHartParameter:
				{
				// Stays true when the next command should be issued; it becomes false while a
				// response is pending or after an error.
				bool doNext = true;
				// hartComm is null on the first call, so the first command is issued without a
				// response to evaluate.
				if ( hartComm != null )
				{
					if ( hartComm.PollAsync() )
				{
					commStatus = hartComm.GetResponseCode();
					// Response code 0 means success; any other code ends the job.
					if( commStatus == 0 )
					{
						for( int item_index = 0; item_index < items.Count; item_index++ )
						{
							upDownloadItem q = items[ hartTransmissionIndex ] as upDownloadItem;

							q.SetVariablesHart( hartComm, devData, context, dictionary, parList );
						}
					}
					else
					{
						lastError = "E" + hartComm.GetCommStatus() + "\n" + hartComm.GetErrorText();
						state = States.doneError;
						doNext = false;
					}
				}
				else
				{
					doNext = false;
				}
				}


				if( doNext )
				{
					// Moves from -1 to 0 on the first pass; each later pass first handles the
					// previous response and then issues the next command.
					hartTransmissionIndex++;
					if( hartTransmissionIndex < items.Count )
					{
						upDownloadItem q = items[ hartTransmissionIndex ] as upDownloadItem;

                        HartTransaction u = q.LinkedTransaction as HartTransaction;

						// Opening a HART communication with the item's command number starts the
						// next request, which is polled on the next call.
						hartComm = commServer.NewHartCommunication( u.CommandNumber );
					}
					else
					{
						state = States.modificationDate;
					}
				}


				break;
				}


			// ***************************************************
			case States.modificationDate:


				// The modification date is read only on a normal upload, not on a reload after a
				// download.
				if( !reloadAfterDownload )
				{
					modificationDate = new SpecialCommFunctionModificationDate( commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList );
					state = States.waitingModificationDate;
				}
				else
				{
					state = States.doneOK;
				}


				break;


			// ***************************************************
			case States.waitingModificationDate:


				// Polled on each call until the function reports done.
				modificationDate.DoJob();


				if( modificationDate.CommFunctionState == CommJob.JobStates.done ) {
					if( modificationDate.Success )
					{
						state = States.doneOK;
					}
					else
					{
						lastError = "E" + modificationDate.CommStatus + "\n" + modificationDate.ErrorMessage;
						state = States.doneError;
					}
				}


				break;


			// ***************************************************
			case States.doneOK:


				// Functions are resolved by namespace; each collected action runs once, in the
				// order it was collected.
				DtmMethodsBase fct = DtmMethodsBase.GetFunctionsByNamespace( context.FunctionNameSpace );
				for( int i = 0; i < postReadActions.Count; i++ )
				{
					fct.InvokeFunction( (string) postReadActions[ i ], new DtmMethodArgument( devData, context, dictionary, 0 ), null );
				}


				// Compares the serial number read from the device with the one held before the
				// upload.
				fct.PostReadCheckSerialNumber( serialNumberOld, new DtmMethodArgument( devData, context, dictionary ) );


				// Writes each device counter into its instance variable and marks it loaded, so
				// that the instance data matches the device counters.
				for( int i = 0; i < changeCounters.Count; i++ )
				{
					ChangeCounter item2 = (ChangeCounter) changeCounters[ i ];
					devData.GetVariable( item2.Name ).ValueLong = item2.CounterDevice;
					devData.GetVariable( item2.Name ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				}


				// modified-Flag juhuhu
				devData.ResetModified();


				base.Success = true;
				// The final progress report is 100 on success.
				progress = new ProgressInfo( jobType, "", 100, false );
				jobDone = true;


				break;


			// ***************************************************
			case States.doneError:


				base.Success = false;
				// The final progress report is also 100 on failure; Success false marks the error.
				progress = new ProgressInfo( jobType, "", 100, false );
				jobDone = true;


				break;
		}
	}




	/// <summary>
	/// Cancels the job.
	/// </summary>
	public override void Release()
	{
		// Each of these may still be null if the job never reached its step.
		if( lintab != null )
		{
			lintab.Cancel();
		}


		if( comm != null )
		{
			comm.Release();
		}
	}




	/// <summary>
	/// Returns specific data when job has terminated.
	/// </summary>
	public override void GetSpecificData( ref CommServiceResult res )
	{
		// The choice depends on commStatus, the status last stored by a VVO or HART poll, not on
		// Success.
		if ( commStatus == (int) NetCommWrapper.VVOCommState.OK )
		{
			CsrUpDownload d = new CsrUpDownload();
			d.DeviceName = deviceName;


			res.SpecificData = d;
		}
		else
		{
			// The error info carries the status as text together with lastError.
			res.ErrInfo = new CsrErrorInfo( commStatus.ToString(), lastError );
		}
	}




	//********************************************************************************
	#region Public properties
	//********************************************************************************




	public override InstanceVariables GetVariables()
	{
		return devData;
	}




	public override bool VariablesChanged
	{
		get
		{
			// Always reports true, whatever the job did.
			return true;
		}
	}


	#endregion Public properties




	//********************************************************************************
	#endregion Overridden methods
	//********************************************************************************




	//********************************************************************************
	#region Private methods
	//********************************************************************************


	/// <summary>
	/// Returns a list with variables that should be uploaded.
	/// </summary>
	private ArrayList getUploadItemList( bool referencedVariablesOnly, string transactionType )
	{
		// Numbers items consecutively as they enter the full list, so each item's comm index is
		// its position in that list.
		int index_item = 0;
		ArrayList itemList = new ArrayList();
		// Variable names that the index entries of selected VVO transactions refer to, without
		// duplicates.
		ArrayList referencedVariables = new ArrayList();


		// all variables

		foreach( InstanceVariable v in devData.Variables )
		{

			// Only variables that have a parameter definition are considered.
			Parameter par = parList.Items.GetItemByName( v.ID );
			if( par != null )
			{


				Transaction tx = null;
				if ( transactionType == "vvo" )
				{
					// The property that names the transaction depends on the transaction type:
					// TransactionName for VVO, HartReadTransactionName for HART.
					tx = transactionsList.Items.GetItemByName( (string) par.GetPropertyValue( "TransactionName", "" ) );
				}
				if( transactionType == "hart" )
				{
					tx = transactionsList.Items.GetItemByName( (string) par.GetPropertyValue( "HartReadTransactionName", "" ) );
				}


				if( tx != null )
				{
					// check variable
					bool include = false;


					// check ChangeCounterGroup
					string changeCounterGroupsValue = (string) par.GetPropertyValue( "ChangeCounterGroup", "" );
					if( changeCounterGroupsValue != "" )
					{

						// The counter is looked up by name through IndexOf on a new ChangeCounter
						// built from the group value.
						int ccIndex = changeCounters.IndexOf( new ChangeCounter( changeCounterGroupsValue ) );
						if( ccIndex >= 0 )
						{
							if( !( (ChangeCounter) changeCounters[ ccIndex ] ).IsEqual() )
							{
								include = true;
							}
						}
					}
					else
					{
						include = true;
					}


					// variable status
					if( v.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded )
					{
						include = true;
					}


					// version check
					if( !par.CheckVersion( context.OnlineInfo.FirmwareVersion ) )
					{
						include = false;
					}


					// upload exception
					if( include )
					{
						ElementPropertyConst single = (ElementPropertyConst) par.PropertyList.GetItemByName( "UploadException" );
						if ( single != null )
						{
							// The value "1" always excludes the variable; "2" excludes it only on
							// a reload after a download.
							if( single.ConstValue == "1" || ( reloadAfterDownload && single.ConstValue == "2" ) )
							{
								include = false;
							}
						}
					}


					// add to list
					if( include )
					{
						// vvo
						if( tx is VvoTransaction && transactionType == "vvo" )
						{
							VvoTransaction vt = tx as VvoTransaction;
							// One value per index entry: a reference reads the current value from
							// devData, an enum gives 0, and anything else gives its constant. For
							// example, entries [const 4, ref X] with X = 7 give {4, 7}.
							int[] data = new int[ vt.IndexList.Length ];


							for( int i = 0; i < data.Length; i++ )
							{
								VvoIndex ind = vt.IndexList[ i ];
								if( ind is VvoIndexRef )
								{
									data[ i ] = ( ind as VvoIndexRef ).GetData( null, devData );

									// Records the referenced name for the referenced-only filter
									// below.
									if( !referencedVariables.Contains( ( ind as VvoIndexRef ).VariableReference ) )
									{
										referencedVariables.Add( ( ind as VvoIndexRef ).VariableReference );
									}
								}
								else
								{
									if( ind is VvoIndexEnum )
									{
										data[ i ] = 0;
									}
									else
									{
										data[ i ] = ( ind as VvoIndexConst ).IndexValue;
									}
								}
							}


							upDownloadItem q = new upDownloadItem( index_item, tx, data );


							// read post action
							string readAction = (string) par.GetPropertyValue( "PostReadAction", "" );
							// Actions are collected even in the referenced pass; duplicates are
							// skipped.
							if( readAction != "" && !postReadActions.Contains( readAction ) )
							{
								postReadActions.Add( readAction );
							}


							itemList.Add( q );
							index_item++;
						}


						// hart
						if( tx is HartTransaction && transactionType == "hart" )
						{
							HartTransaction ht = tx as HartTransaction;
							// HART items carry no index data.
							upDownloadItem q = new upDownloadItem( index_item, tx, null );


							// read post action
							string readAction = (string) par.GetPropertyValue( "PostReadAction", "" );
							if( readAction != "" && !postReadActions.Contains( readAction ) )
							{
								postReadActions.Add( readAction );
							}


							itemList.Add( q );
							index_item++;
						}


					}
				}
			}
		}


		// reference upload only

		if( referencedVariablesOnly )
		{
			// Keeps each item whose transaction content names a referenced variable; the break
			// adds an item at most once. Kept items retain their comm indices from the full list.
			ArrayList refItemList = new ArrayList();
			for( int i1 = 0; i1 < itemList.Count; i1++ )
			{


				upDownloadItem q = itemList[ i1 ] as upDownloadItem;
				for( int i2 = 0; i2 < q.LinkedTransaction.Content.Length; i2++ ) {
					if( referencedVariables.Contains( q.LinkedTransaction.Content[ i2 ].ParameterName ) )
					{
						refItemList.Add( q );
						break;
					}
				}
			}


			return refItemList;
		}


		return itemList;
	}




	/// <summary>
	/// Corrects the device data after the download.
	/// </summary>
	private void checkChangeCounterAfterDownload()
	{
		// Stays true unless the list contains "*" or a changed parameter has DependendParameters
		// set to "*".
		bool allOk = true;


		for( int i = 0; i < changedParameterList.Count; i++ )
		{
			string changedVariable = (string) changedParameterList[ i ];
			if( changedVariable == "*" )
			{
				// too risky, reload everything
				allOk = false;
			}
			else
			{

				Parameter par = parList.Items.GetItemByName( changedVariable );
				// Parameters without this property change nothing here.
				ElementPropertyConst single = par.PropertyList.GetItemByName( "DependendParameters" ) as ElementPropertyConst;
				if ( single != null )
				{
					if( single.ConstValue == "*" )
					{
						// dependend parameter not defined, reload everything
						allOk = false;
					}
					else
					{

						// A comma list such as "A,B" marks both A and B as validModified, which
						// makes getUploadItemList select them by status; names with no matching
						// variable are skipped.
						string[] varNames = single.ConstValue.Split( ',' );
						for( int j = 0; j < varNames.Length; j++ )
						{
							InstanceVariable var = devData.GetVariable( varNames[ j ] );
							if( var != null )
							{
								var.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
							}
						}
					}
				}
			}
		}


		// Without a wildcard, each instance counter and its variable take the device value. With a
		// wildcard, the counters are left as loaded, so groups whose counters differ are read
		// again.
		if( allOk )
		{
			// synchronize change counters
			for( int i = 0; i < changeCounters.Count; i++ ) {
				ChangeCounter cc = (ChangeCounter) changeCounters[ i ];
				cc.CounterInstance = cc.CounterDevice;
				devData.GetVariable( cc.Name ).ValueLong = cc.CounterDevice;
			}
		}
	}


	#endregion Private methods
	//********************************************************************************
}
}
