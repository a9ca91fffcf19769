/*
 * Reads a ProTrac device's parameters into the instance variable set through a state machine that
 * advances at most one step per doJob call. Change counters are loaded first. Their comparison
 * decides which parameters getUploadItemList selects. Parameters whose values are used as index
 * references by other transactions are read before the standard pass, so the indices built for
 * that pass use values from the device. After that come the density and level linearisation
 * tables, the weigh table for devices compatible with version "C", seven array lists, HART-read
 * parameters when connected over HART, and the modification date for a plain upload. In the final
 * step the collected post-read actions run, the serial number is checked, and the device counter
 * values are written back.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// CommJobUploadProTrac
	/// </summary>
	public class CommJobUploadProTrac : CommJob
	{
		/// <summary>
		/// Current step of the state machine; doJob switches on it once per call, and waiting
		/// states may leave it unchanged until their helper reports done.
		/// </summary>
		private States state;
		/// <summary>
		/// Which array list is being read; never assigned before first use, so it starts at the
		/// enum's first member, inpXRayAddr, and waitingInputArrayList advances it.
		/// </summary>
		private ArrayStates arrayState;
		/// <summary>
		/// Last status from the VVO packet or HART response code; GetSpecificData decides between
		/// success data and error info on it alone.
		/// </summary>
		private int commStatus;
		/// <summary>
		/// Stays empty in this class and is only passed on by GetSpecificData.
		/// </summary>
		private string deviceName;
		private CommPacket comm;
		/// <summary>
		/// ChangeCounter objects from the loader; compared when deciding what to read, passed to
		/// the table and array helpers, and written back into devData in doneOK.
		/// </summary>
		private System.Collections.ArrayList changeCounters;
		/// <summary>
		/// Current batch of upDownloadItem objects; it must stay untouched between the state that
		/// sends a request and the waiting state that copies the results back by the same
		/// positions.
		/// </summary>
		private System.Collections.ArrayList items;
		/// <summary>
		/// Names of functions to call after a successful read, collected without duplicates by
		/// getUploadItemList.
		/// </summary>
		private System.Collections.ArrayList postReadActions;
		private ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData;
		private ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList;
		private ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList;
		private DtmContext context;
		/// <summary>
		/// Shared by the density and level tables; waitingLinTable tells them apart by its App
		/// value.
		/// </summary>
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionLintableProTrac lintab;
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionLintableProTracWeigh lintabWeigh;
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionChangeCounter changeCounterLoader;
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionModificationDate modificationDate;
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionArrayListProTrac arrayList;
		/// <summary>
		/// Position of the HART item being read; -1 means no command has been created yet.
		/// </summary>
		private int hartTransmissionIndex;
		private HartCommunication hartComm;
		/// <summary>
		/// Parameter names written by a preceding download; non-null switches this job into
		/// reload-after-download mode.
		/// </summary>
		private System.Collections.ArrayList changedParameterList;
		private bool reloadAfterDownload;
		/// <summary>
		/// Serial number held before this read, compared afterwards by PostReadCheckSerialNumber.
		/// </summary>
		private string serialNumberOld;

		// Reload status
		private enum States
		{
			/// <summary>
			/// The waiting states double as progress step keys: doJob registers them cast to int
			/// and looks them up with the current state cast the same way.
			/// </summary>
			notStarted,
			waitingBaseData,
			referencedParameters,
			waitingReferencedParameters,
			standardParameter,
			waitingStandardParameter,
			linTableDensity,
			linTableLevel,
			waitingLinTable,
			linTableWeigh,
			waitingLinTableWeigh,
			inputXRay,
			inputSummation,
			inputAutoStandardize,
			waitingInputXRay,
			waitingInputSummation,
			waitingInputAutoStandardize,
			inputArrayList,
			waitingInputArrayList,
			hartParameter,
			waitingHartParameter,
			modificationDate,
			waitingModificationDate,
			doneOK,
			doneError
		}

		/// <summary>
		/// Members are listed in the order the array lists are read; waitingInputArrayList moves
		/// from each member to the next.
		/// </summary>
		private enum ArrayStates
		{
			inpXRayAddr,
			inpAutostandardizeAddr,
			inpSummationAddr,
			tempCompTemp,
			tempCompDensity,
			tempCompApiDensity,
			tempCompApiCoeff
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="initData"></param>
		/// <param name="commServer"></param>
		/// <param name="devData"></param>
		/// <param name="parList"></param>
		/// <param name="transactionsList"></param>
		/// <param name="context"></param>
		/// <param name="dictionary"></param>
		public CommJobUploadProTrac(JobRequestData initData,
			NetCommWrapper commServer,
			ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData,
			ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList,
			ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList,
			DtmContext context,
			ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary,
			System.Collections.ArrayList changedParameterList) : base(initData, commServer, dictionary)
		{
			// Marks the job as a GUI upload; this value is also passed to every progress lookup.
			this.jobType = CommJob.JobTypes.uploadGui;
			this.state = States.notStarted;
			this.deviceName = "";
			this.changeCounters = new System.Collections.ArrayList();
			this.items = new System.Collections.ArrayList();
			this.postReadActions = new System.Collections.ArrayList();
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			this.lintab = null;
			// Starting at -1 lets the first increment in waitingHartParameter select item 0.
			this.hartTransmissionIndex = -1;
			this.changedParameterList = changedParameterList;
			// A reload after download skips the modification date read and lets UploadException
			// value "2" exclude parameters.
			this.reloadAfterDownload = (changedParameterList != null);
		}

		#region CommJob implementation

		/// <summary>
		/// Runs one step per call; the caller must keep calling until jobDone is set. A release
		/// request is checked first and ends the job at once with Success false, without running
		/// the doneError branch, so progress is not moved to 100.
		/// </summary>
		protected override void doJob()
		{
			ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions functionProTrac = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions();
			if (this.releaseRequest)
			{
				this.state = States.doneError;
				this.lastError = "Canceled";
				this.Success = false;
				this.jobDone = true;
				return;
			}
			switch (this.state)
			{
				case States.notStarted:
					// Success starts out true, and later steps set it again when they finish.
					this.Success = true;
					// Initialize complete LinTables
					this.postReadActions = new System.Collections.ArrayList();

					// prepare progress information
					progressData.StartPerc = 10;
					// Only these five waiting states get a progress weight here; the weigh table,
					// HART and modification date states have no step registered in this block.
					progressData.AddStep((int)States.waitingBaseData, 5, this.dictionary.Text("103"));
					progressData.AddStep((int)States.waitingReferencedParameters, 1, this.dictionary.Text("103"));
					progressData.AddStep((int)States.waitingStandardParameter, 60, this.dictionary.Text("103"));
					progressData.AddStep((int)States.waitingLinTable, 10, this.dictionary.Text("103") + " " + this.dictionary.Text("4204"));
					progressData.AddStep((int)States.waitingInputArrayList, 10, this.dictionary.Text("103"));

					// font: indicate actual HCV
					ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.PrepareForChangedSerialnumber(this.devData, this.context.OnlineInfo.SerialNumber, this.context);
					this.devData.GetVariable("FirmwareVersion").ValueStr = this.context.OnlineInfo.FirmwareVersion.ToString();
					this.devData.GetVariable("FirmwareVersion").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					this.devData.GetVariable("FirmwareVersionBoot").ValueStr = this.context.OnlineInfo.FirmwareVersionBoot.ToString();
					this.devData.GetVariable("FirmwareVersionBoot").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					this.devData.GetVariable("SubDeviceType").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					// Captured before any parameter is read, so doneOK can compare it with the
					// value read from the device.
					serialNumberOld = this.devData.GetVariable("Serialnumber").ValueStr;

					// For devices not compatible with version "I", the third index of the
					// RelayPvMax and RelayPvMin transactions is pointed at the PvUnit variable.
					// This changes the transaction objects in transactionsList before any item
					// list is built from them.
					if (!functionProTrac.IsCompatibleVersion("I", this.devData))
					{
						// Flex16 relay doesn't support user unit; modify the relay transaction
						ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter par;
						ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction trans;
						ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexRef tmpIndex;
						par = this.parList.Items.GetItemByName("RelayPvMax");
						trans = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction)this.transactionsList.Items.GetItemByName(par.TransactionName);
						tmpIndex = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexRef)trans.IndexList[2];
						tmpIndex.VariableReference = "PvUnit";
						par = this.parList.Items.GetItemByName("RelayPvMin");
						trans = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction)this.transactionsList.Items.GetItemByName(par.TransactionName);
						tmpIndex = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexRef)trans.IndexList[2];
						tmpIndex.VariableReference = "PvUnit";
					}

					// The loader is only created here; its work runs through repeated DoJob calls
					// in waitingBaseData.
					this.changeCounterLoader = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionChangeCounter.NewCounterLoader(this.commServer, this.context, ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, this.devData, this.parList, this.transactionsList);
					this.state = States.waitingBaseData;
					break;
				case States.waitingBaseData:
					// Progress is read before DoJob, so the value reported lags one call behind
					// the loader's work.
					this.progress = this.progressData.GetProgressInfo((int)this.state, changeCounterLoader.Progress, this.jobType);
					this.changeCounterLoader.DoJob();
					if (this.changeCounterLoader.CommFunctionState == JobStates.done)
					{
						if (this.changeCounterLoader.Success)
						{
							changeCounters = changeCounterLoader.ChangeCounterList;
							// In reload mode, statuses and counters are adjusted before any item
							// list is built, because those lists depend on both.
							if (this.changedParameterList != null)
								this.checkChangeCounterAfterDownload();
							this.state = States.referencedParameters;
						}
						else
						{
							this.lastError = "E" + this.changeCounterLoader.CommStatus.ToString() + "\n" + this.changeCounterLoader.ErrorMessage;
							this.state = States.doneError;
						}
					}
					break;
				case States.referencedParameters:
					// First pass: only items whose transaction content supplies a variable used as
					// an index reference by some upload item, so later indices are built from
					// fresh values.
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Building the list also fills postReadActions; the standard pass adds to the
                    // same list, and duplicates are skipped.
                    this.items = this.getUploadItemList(true, "vvo");
                    if (this.items.Count > 0)
					{
						for (int i = 0; i < this.items.Count; i++)
						{
							ZALVAREN.EddDtmSuite.Runtime.upDownloadItem currentItem = this.items[i] as upDownloadItem;
							ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction trans = currentItem.LinkedTransaction as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction;
							// Each request is keyed by the item's CommIndex and carries the
							// transaction number, the escape flag (Escape equal to 1) and the
							// index values worked out in getUploadItemList.
							this.comm.AddParameter(currentItem.CommIndex, trans.Number, trans.Escape == 1, currentItem.VvoIndex);
						}
						this.state = States.waitingReferencedParameters;
					}
					else
						this.state = States.standardParameter;
					break;
				case States.waitingReferencedParameters:
					this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
					if (this.comm.PollAsync())
					{
						this.commStatus = this.comm.GetCommStatus();
						// VVOErrorCode is accepted together with OK, so the values of every item
						// are applied through SetVariables even when the device reported an error
						// code.
						if ((this.commStatus == (int)NetCommWrapper.VVOCommState.OK) || (this.commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode))
						{
							for (int i = 0; i < this.items.Count; i++)
							{
								ZALVAREN.EddDtmSuite.Runtime.upDownloadItem currentItem = this.items[i] as upDownloadItem;
								currentItem.SetVariables(this.comm, this.devData, this.context, this.dictionary, this.parList);
							}
							ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions functionProTracPlics = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions();
							// Unit correction runs right after the referenced values arrive,
							// before the standard item list resolves its indices.
							functionProTracPlics.DeviceUnitCorrection(this.context.DeviceTypeId, this.devData);
							this.state = States.standardParameter;
						}
						else
						{
							this.lastError = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
							this.state = States.doneError;
						}
					}
					break;
				case States.standardParameter:
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// The full list is rebuilt, so it contains the referenced items again, now
					// with indices worked out from the values just read.
					this.items = this.getUploadItemList(false, "vvo");
                    for (int i = 0; i < this.items.Count; i++)
					{
						ZALVAREN.EddDtmSuite.Runtime.upDownloadItem currentItem = this.items[i] as upDownloadItem;
						ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction trans = currentItem.LinkedTransaction as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction;
						this.comm.AddParameter(currentItem.CommIndex, trans.Number, trans.Escape == 1, currentItem.VvoIndex);
					}
					this.state = States.waitingStandardParameter;
					break;
				case States.waitingStandardParameter:
					this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
					if (this.comm.PollAsync())
					{
						this.commStatus = this.comm.GetCommStatus();
						if ((this.commStatus == (int)NetCommWrapper.VVOCommState.OK) || (this.commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode))
						{
							for (int i = 0; i < this.items.Count; i++)
							{
								ZALVAREN.EddDtmSuite.Runtime.upDownloadItem currentItem = this.items[i] as upDownloadItem;
								currentItem.SetVariables(this.comm, this.devData, this.context, this.dictionary, this.parList);
							}
							this.state = States.linTableDensity;
						}
						else
						{
							// Any status other than OK or VVOErrorCode lands here; the error text
							// is kept even when a retry follows.
							this.lastError = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
							// Error treatment
							if (retryManager.RetryCheck(comm))
								this.state = States.standardParameter;
							else
								this.state = States.doneError;
						}
					}
					break;
				// The density table is checked first; whichever table needs no transfer is skipped
				// without creating a request.
				case States.linTableDensity:
					// Linear tables: Use both because maybe only "Linear table Weigh" was modified
					this.lintab = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionLintableProTrac(this.commServer, this.context, ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, "Density", this.devData);
					// UpDnloadRequired decides from the change counters whether this table must be
					// read.
					if (this.lintab.UpDnloadRequired(changeCounters))
						this.state = States.waitingLinTable;
					else
						this.state = States.linTableLevel;
					break;
				case States.linTableLevel:
					// Linear tables: Use both because maybe only "Linear table Weigh" was modified
					this.lintab = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionLintableProTrac(this.commServer, this.context, ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, "Level", this.devData);
					// After level, version "C" compatible devices go on to the weigh table and
					// others go straight to the array lists.
					if (this.lintab.UpDnloadRequired(changeCounters))
						this.state = States.waitingLinTable;
					else
						if (functionProTrac.IsCompatibleVersion("C", this.devData))
							this.state = States.linTableWeigh;
						else
							this.state = States.inputArrayList;
					break;
				case States.waitingLinTable:
					// Both the density and level tables run here; after density the job always
					// returns to linTableLevel, and after level it moves on.
					this.progress = this.progressData.GetProgressInfo((int)this.state, this.lintab.Progress, this.jobType);
					this.lintab.DoJob();
					if (this.lintab.CommFunctionState == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobStates.done)
					{
						if (this.lintab.Success)
						{
							// App is the name given at construction, "Density" or "Level", and it
							// tells which table has just finished.
							if (this.lintab.App == "Level")
							{
								if (functionProTrac.IsCompatibleVersion("C", this.devData))
									this.state = States.linTableWeigh;
								else
									this.state = States.inputArrayList;
							}
							else
								this.state = States.linTableLevel;
						}
						else
						{
							this.lastError = "E" + this.lintab.CommStatus.ToString() + "\n" + this.lintab.ErrorMessage;
							this.state = States.doneError;
						}
					}
					break;
				case States.linTableWeigh:
					this.lintabWeigh = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionLintableProTracWeigh(this.commServer, this.context, ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, "Weigh", this.devData);
					// Same change counter check as the other tables, using the weigh specific
					// helper.
					if (this.lintabWeigh.UpDnloadRequired(changeCounters))
						this.state = States.waitingLinTableWeigh;
					else
						this.state = States.inputArrayList;
					break;
				case States.waitingLinTableWeigh:
					this.progress = this.progressData.GetProgressInfo((int)this.state, this.lintabWeigh.Progress, this.jobType);
					this.lintabWeigh.DoJob();
					if (this.lintabWeigh.CommFunctionState == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobStates.done)
					{
						if (this.lintabWeigh.Success)
							this.state = States.inputArrayList;
						else
						{
							this.lastError = "E" + this.lintabWeigh.CommStatus.ToString() + "\n" + this.lintabWeigh.ErrorMessage;
							this.state = States.doneError;
						}
					}
					break;
				case States.inputArrayList:
					// Progress here is taken from the level table helper, which every path through
					// the table states has created.
					this.progress = this.progressData.GetProgressInfo((int)this.state, this.lintab.Progress, this.jobType);
					string arrayName = "";
					// Maps the current ArrayStates member to the array name passed to the array
					// list helper.
					switch (this.arrayState)
					{
						case ArrayStates.inpXRayAddr: arrayName = "InpXRayAddr"; break;
						case ArrayStates.inpAutostandardizeAddr: arrayName = "InpAutostandardizeAddr"; break;
						case ArrayStates.inpSummationAddr: arrayName = "InpSummationAddr"; break;
						case ArrayStates.tempCompTemp: arrayName = "TempCompTemp"; break;
						case ArrayStates.tempCompDensity: arrayName = "TempCompDensity"; break;
						case ArrayStates.tempCompApiDensity: arrayName = "TempCompApiDensity"; break;
						case ArrayStates.tempCompApiCoeff: arrayName = "TempCompApiCoeff"; break;
						default:
						{
							this.state = States.hartParameter;
							break;
						}
					}
					// A new helper is created for each array, using the same change counters and
					// descriptions as the parameter passes.
					this.arrayList = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionArrayListProTrac(this.commServer, this.context, ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, arrayName, this.changeCounters, this.devData, this.parList, this.transactionsList);
					this.state = States.waitingInputArrayList;
					break;
				case States.waitingInputArrayList:
					// No progress is updated in this state; it was last set in inputArrayList.
					this.arrayList.DoJob();
					if (this.arrayList.CommFunctionState == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobStates.done)
					{
						if (this.arrayList.Success)
						{
							// On success the next array is selected and the job returns to
							// inputArrayList; after tempCompApiCoeff it moves to the HART
							// parameters.
							switch (this.arrayState)
							{
								case ArrayStates.inpXRayAddr:
									this.arrayState = ArrayStates.inpAutostandardizeAddr;
									this.state = States.inputArrayList;
									break;
								case ArrayStates.inpAutostandardizeAddr:
									this.arrayState = ArrayStates.inpSummationAddr;
									this.state = States.inputArrayList;
									break;
								case ArrayStates.inpSummationAddr:
									this.arrayState = ArrayStates.tempCompTemp;
									this.state = States.inputArrayList;
									break;
								case ArrayStates.tempCompTemp:
									this.arrayState = ArrayStates.tempCompDensity;
									this.state = States.inputArrayList;
									break;
								case ArrayStates.tempCompDensity:
									this.arrayState = ArrayStates.tempCompApiDensity;
									this.state = States.inputArrayList;
									break;
								case ArrayStates.tempCompApiDensity:
									this.arrayState = ArrayStates.tempCompApiCoeff;
									this.state = States.inputArrayList;
									break;
								case ArrayStates.tempCompApiCoeff:
									this.state = States.hartParameter;
									break;
								default:
								{
									this.state = States.hartParameter;
									break;
								}
							}
						}
						else
						{
							// A failed array stops the whole job; later arrays are not tried.
							this.lastError = "E" + this.arrayList.CommStatus.ToString() + "\n" + this.arrayList.ErrorMessage;
							this.state = States.doneError;
						}
					}
					break;
				case States.hartParameter:
					// Selects parameters with a HART read transaction, using the same upload rules
					// as the VVO passes.
					this.items = this.getUploadItemList(false, "hart");
					// HART items are only read when the connection runs over HART; otherwise this
					// stage is skipped entirely.
					if ((this.items.Count > 0) && this.commServer.ConnectedViaHart())
						this.state = States.waitingHartParameter;
					else
						this.state = States.modificationDate;
					break;
				// Each call either polls the pending HART command or, on the first call when
				// hartComm is still null, goes straight to creating the first command.
				case States.waitingHartParameter:
					// Send first HART command
					bool doNextCommand = true;
					if (this.hartComm != null)
					{
						// While the command is still running, doNextCommand is cleared so the
						// index stays put and the same command is polled on the next call.
						if (this.hartComm.PollAsync())
						{
							// The HART response code is compared against the VVO OK value; any
							// other code ends the job.
							this.commStatus = this.hartComm.GetResponseCode();
							if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
							{
								for (int i = 0; i < this.items.Count; i++)
								{
									ZALVAREN.EddDtmSuite.Runtime.upDownloadItem currentItem = this.items[this.hartTransmissionIndex] as upDownloadItem;
									currentItem.SetVariablesHart(this.hartComm, this.devData, this.context, this.dictionary, this.parList);
								}
							}
							else
							{
								this.lastError = "E" + this.hartComm.GetCommStatus().ToString() + "\n" + this.hartComm.GetErrorText();
								this.state = States.doneError;
								doNextCommand = false;
							}
						}
						else
							doNextCommand = false;
					}
					if (doNextCommand)
					{
						// The index advances only after the previous command finished
						// successfully, and reaching the item count ends the HART stage.
						this.hartTransmissionIndex++;
						if (this.hartTransmissionIndex < this.items.Count)
						{
							ZALVAREN.EddDtmSuite.Runtime.upDownloadItem currentItem = this.items[this.hartTransmissionIndex] as upDownloadItem;
							ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.HartTransaction trans = currentItem.LinkedTransaction as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.HartTransaction;
							// Only the command is created here; its reply is picked up by
							// PollAsync on a later call.
							this.hartComm = this.commServer.NewHartCommunication(trans.CommandNumber);
						}
						else
							this.state = States.modificationDate;
					}
					break;
				case States.modificationDate:
					// The modification date is read only on a plain upload, not on a reload after
					// download.
					if (!this.reloadAfterDownload)
					{
						this.modificationDate = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctionModificationDate(this.commServer, this.context, ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions.CommFunctionOperations.upload, this.devData, this.parList, this.transactionsList);
						this.state = States.waitingModificationDate;
					}
					else
						this.state = States.doneOK;
					break;
				case States.waitingModificationDate:
					// Polled with repeated DoJob calls like the other helpers; failure ends the
					// job with the helper's status and message.
					this.modificationDate.DoJob();
					if (this.modificationDate.CommFunctionState == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobStates.done)
					{
						if (this.modificationDate.Success)
							this.state = States.doneOK;
						else
						{
							this.lastError = "E" + this.modificationDate.CommStatus.ToString() + "\n" + this.modificationDate.ErrorMessage;
							this.state = States.doneError;
						}
					}
					break;
				case States.doneOK:
					// After read: Execute post read functions
					ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase dtmMethod;
					// Post-read functions are looked up in the namespace set in the context and
					// each collected name is run once with the filled devData.
					dtmMethod = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
					for (int i = 0; i < this.postReadActions.Count; i++)
						dtmMethod.InvokeFunction((string)this.postReadActions[i], new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(this.devData, this.context, this.dictionary, 0), null);

                    // Check for SerialNumber
                    dtmMethod.PostReadCheckSerialNumber(this.serialNumberOld, new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(this.devData, this.context, this.dictionary));

					// Transmission succesfull; Set change counters to device values
					for (int i = 0; i < changeCounters.Count; i++)
					{
						DtmLibrary.ChangeCounter currentChgCounter = (DtmLibrary.ChangeCounter)changeCounters[i];
						this.devData.GetVariable(currentChgCounter.Name).ValueLong = currentChgCounter.CounterDevice;
						this.devData.GetVariable(currentChgCounter.Name).Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}

					// Allways upload
					this.devData.GetVariable("FalseSignalFunctionSel").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					this.devData.GetVariable("InpMoist").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

					// Default value from ProTrac NTx000: (Gerätebeschreibung - ProTrac NTx000)
					if (this.devData.GetVariable("XRaySlaveOutput").ValueInt == 255)
					{
						this.devData.GetVariable("XRaySlaveOutput").ValueInt = 0;
						this.devData.GetVariable("XRaySlaveOutput").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
					}

					// Default value from ProTrac NTx000: (Gerätebeschreibung - ProTrac NTx000)
					this.devData.GetVariable("StandardizationValue").Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

					this.Success = true;
					// Both end states report 100 percent and set jobDone, which stops further
					// calls.
					this.progress = new ProgressInfo(this.jobType, "", 100, false);
					this.jobDone = true;
					break;
				case States.doneError:
					this.Success = false;
					this.progress = new ProgressInfo(this.jobType, "", 100, false);
					this.jobDone = true;
					break;
			}
		}

		/// <summary>
		/// Cancels the linearisation helper and releases the last VVO packet; the other helpers and
		/// the HART command are not touched here.
		/// </summary>
		public override void Release()
		{
			if (this.lintab != null)
				this.lintab.Cancel();
			if (this.comm != null)
				this.comm.Release();
		}

		/// <summary>
		/// Success data is returned only when the last VVO or HART status was OK; otherwise the
		/// status number and lastError go into the error info.
		/// </summary>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
			{
				CsrUpDownload info = new CsrUpDownload();
				info.DeviceName = this.deviceName;
				res.SpecificData = info;
			}
			else
			{
				res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(), this.lastError);
			}
		}

		public override ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables GetVariables()
		{
			return this.devData;
		}
		#endregion

		/// <summary>
		/// Always reports a change after a read, whatever values arrived.
		/// </summary>
		public override bool VariablesChanged
		{
			get
			{
				// Assumption: Ignore that writes are rejected from device
				return true;
			}
		}

		#region private
		/// <summary>
		/// Build a list of items that need upload
		/// </summary>
		/// <param name="referencedVariablesOnly"></param>
		/// <param name="transactionType"></param>
		/// <returns></returns>
		private System.Collections.ArrayList getUploadItemList(bool referencedVariablesOnly, string transactionType)
		{
			// Walks every instance variable, keeps those with a parameter and a transaction of the
			// requested kind, and decides whether to read each. A parameter with a change counter
			// group is read when its counter differs. One without a group is always read. Any
			// variable not marked allDataLoaded is read too. A failed firmware check vetoes the
			// read, and an UploadException of "1", or "2" during a reload, also excludes it.
			int index = 0;
			System.Collections.ArrayList res = new System.Collections.ArrayList();
			System.Collections.ArrayList requiredVariables = new System.Collections.ArrayList();
			// The position of each item in the returned list comes from index, which counts only
			// the selected items, in instance variable order.
			foreach (ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable currentInstanceVariable in this.devData.Variables)
			{
                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter currentParameter;
                currentParameter = this.parList.Items.GetItemByName(currentInstanceVariable.ID);

				// Get associated transaction
                if (currentParameter != null)
				{
					// Get transaction
					ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transaction currentTransaction = null;
					if (transactionType == "vvo")
						currentTransaction = this.transactionsList.Items.GetItemByName((string)currentParameter.GetPropertyValue("TransactionName", ""));
					if (transactionType == "hart")
						currentTransaction = this.transactionsList.Items.GetItemByName((string)currentParameter.GetPropertyValue("HartReadTransactionName", ""));
					if (currentTransaction != null)
					{
						// Decide for upload
						bool bUpload = false;
						string changeCounterGroup = (string)currentParameter.GetPropertyValue("ChangeCounterGroup", "");
						if (changeCounterGroup != "")
						{
							// Uses ArrayList.IndexOf with a new counter built from the group name,
							// so the match depends on ChangeCounter's Equals; a group with no
							// loaded counter leaves bUpload false.
							int pos = changeCounters.IndexOf(new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ChangeCounter(changeCounterGroup));
							if ((pos >= 0) && !(changeCounters[pos] as ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ChangeCounter).IsEqual())
								bUpload = true;
						}
						else
							bUpload = true;
						// A variable that is not fully loaded is read even when its counter group
						// shows no change.
						if (currentInstanceVariable.Status != ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
							bUpload = true;
						// The firmware check comes after the other rules, so it overrides them;
						// UploadException can then only remove more items.
						if (!currentParameter.CheckVersion(this.context.OnlineInfo.FirmwareVersion))
							bUpload = false;
						if (bUpload)
						{
							ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.ElementPropertyConst tmpValue;
							tmpValue = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.ElementPropertyConst)currentParameter.PropertyList.GetItemByName("UploadException");
							if (tmpValue != null)
							{
								if ((tmpValue.ConstValue == "1") || (this.reloadAfterDownload && (tmpValue.ConstValue == "2")))
									bUpload = false;
							}
						}

						// List results
						if (bUpload)
						{
							// Parameter can be uploaded
							if ((currentTransaction as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction != null) && (transactionType == "vvo"))
							{
								ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction tmpVvo = currentTransaction as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction;
								// One value per index in the transaction: references are resolved
								// from devData, enum indices are sent as 0, and all other indices
								// give their constant IndexValue.
								int[] constIndexContent = new int[tmpVvo.IndexList.Length];
								for (int i = 0; i < constIndexContent.Length; i++)
								{
									ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndex currentIndex = tmpVvo.IndexList[i];
									if (currentIndex as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexRef != null)
									{
										constIndexContent[i] = (currentIndex as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexRef).GetData(null, this.devData);
										// Every variable used as an index reference is recorded
										// once; the referenced-only filter below keeps the items
										// that supply these variables.
										if (!requiredVariables.Contains((currentIndex as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexRef).VariableReference))
											requiredVariables.Add((currentIndex as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexRef).VariableReference);
									}
									else if (currentIndex as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexEnum != null)
									{
										// Enum indices are sent as 0.
										constIndexContent[i] = 0;
									}
									else
									{
										constIndexContent[i] = (currentIndex as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoIndexConst).IndexValue;
									}
								}
								// HART items get no index array; only VVO items need one for
								// AddParameter.
								upDownloadItem item = new upDownloadItem(index, currentTransaction, constIndexContent);
								string itemPostReadAction = (string)currentParameter.GetPropertyValue("PostReadAction", "");
								// A post-read action is added once, even if several parameters
								// name it.
								if ((itemPostReadAction != "") && (!this.postReadActions.Contains(itemPostReadAction)))
									this.postReadActions.Add(itemPostReadAction);
								res.Add(item);
								index++;
							}
							if ((currentTransaction as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.HartTransaction != null) && (transactionType == "hart"))
							{
								ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.HartTransaction tmpHart = currentTransaction as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.HartTransaction;
								// HART items carry a null index array.
								upDownloadItem item = new upDownloadItem(index, currentTransaction, null);
								string itemPostReadAction = (string)currentParameter.GetPropertyValue("PostReadAction", "");
								if ((itemPostReadAction != "") && (!this.postReadActions.Contains(itemPostReadAction)))
									this.postReadActions.Add(itemPostReadAction);
								res.Add(item);
								index++;
							}
						}
					}
				}
			}
			// Keeps only items whose transaction content contains a parameter named in
			// requiredVariables. For example, if an upload item's index references PvUnit, the
			// item that reads PvUnit stays in the list and unrelated items are dropped.
			if (referencedVariablesOnly)
			{
				System.Collections.ArrayList refItems = new System.Collections.ArrayList();
				for (int i = 0; i < res.Count; i++)
				{
					upDownloadItem currentItem = res[i] as upDownloadItem;
					for (int j = 0; j < currentItem.LinkedTransaction.Content.Length; j++)
					{
						if (requiredVariables.Contains(currentItem.LinkedTransaction.Content[j].ParameterName))
						{
							refItems.Add(currentItem);
							break;
						}
					}
				}
				return refItems;
			}
			else
				return res;
		}

		/// <summary>
		/// spcial treatment: Overwrite instance variable change counter if no relevant instance data is different to the
		/// uploaded data
		/// </summary>
		private void checkChangeCounterAfterDownload()
		{
			// Used only in reload mode. Every dependent parameter named by a changed parameter is
			// marked validModified, so the next item list reads it. Unless a "*" appears, each
			// counter's instance value is then set to its device value in both the counter object
			// and devData.
			bool downloadAll = true;
			for (int i = 0; i < this.changedParameterList.Count; i++)
			{
				string parName = (string)this.changedParameterList[i];
				// A "*" in the changed list keeps the counters as they are, so the counter
				// comparison still drives what is read.
				if (parName == "*")
					downloadAll = false;
				else
				{
					ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter currentPar = this.parList.Items.GetItemByName(parName);
					// Parameters without a DependendParameters property change no status but still
					// allow the counters to be reset.
					ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.ElementPropertyConst eProp = currentPar.PropertyList.GetItemByName("DependendParameters") as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.ElementPropertyConst;
					if (eProp != null)
						if (eProp.ConstValue == "*")
							downloadAll = false;
						else
						{
							// The list is split on commas without trimming, so names must match
							// exactly; names with no instance variable are skipped.
							string[] depPars = eProp.ConstValue.Split(new char[] { ',' });
							for (int j = 0; j < depPars.Length; j++)
							{
								ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable currentInstVar = this.devData.GetVariable(depPars[j]);
								if (currentInstVar != null)
									currentInstVar.Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
							}
						}
				}
			}
			// When no "*" was seen, every counter's instance value is set to its device value in
			// both the counter object and devData.
			if (downloadAll)
			{
				// Reset change counters --> Transfer succeeded
				for (int i = 0; i < this.changeCounters.Count; i++)
				{
					ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ChangeCounter currentChgCounter = (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ChangeCounter)this.changeCounters[i];
					currentChgCounter.CounterInstance = currentChgCounter.CounterDevice;
					this.devData.GetVariable(currentChgCounter.Name).ValueLong = currentChgCounter.CounterDevice;
				}
			}
		}
		#endregion
	}
}
