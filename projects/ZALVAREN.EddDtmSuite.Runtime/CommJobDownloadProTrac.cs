/*
 * Writes changed parameters to a ProTrac device as a polled state machine, and each call to doJob
 * runs exactly one case. The sequence is the SIL/WHG guards, reading the change counters,
 * pre-download actions, one VVO packet of standard parameters, the density, level and optionally
 * weigh linearization tables, three input configurations, four temperature-compensation array
 * lists, the PIN if edited, HART write commands, the modification date, and finally a nested
 * upload job that re-reads the device. The change-counter list read at the start decides which
 * parameters and tables are sent. The changedParameterList gathers names from the pre-download
 * step, the item builder and the input steps, and is handed to the reload job.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{

	/// <summary>
	/// Each step either creates a sub-function and moves to its waiting state, or polls that
	/// sub-function and moves on when its CommFunctionState is done; any failure jumps to
	/// doneError, and the next call then ends the job.
	/// </summary>
	public class CommJobDownloadProTrac: CommJob
	{
		/// <summary>
		/// Current step; doJob switches on it, so every transition is simply an assignment followed
		/// by return to the caller.
		/// </summary>
		States state= States.notStarted;
		/// <summary>
		/// Selects which temperature-compensation table the array-list steps write next; it is set
		/// to tempCompTemp when the summation input finishes.
		/// </summary>
		ArrayStates arrayState;
		/// <summary>
		/// Holds whatever status a step last stored: the standard packet's status, a HART response
		/// code, or a failing sub-function's status. GetSpecificData reports the device name only
		/// while it is zero.
		/// </summary>
		int commStatus = 0;
		string deviceName="";
		/// <summary>
		/// Packet for the standard parameters; it is still read for progress during the reload step
		/// and is freed by Release.
		/// </summary>
		CommPacket comm= null;
		int[] changeCounter = new int[5];
		/// <summary>
		/// Reused: first the VVO item list, whose CommIndex values map packet slots back to items,
		/// then the HART item list indexed by hartTransmissionIndex.
		/// </summary>
		ArrayList items = new ArrayList();
		InstanceVariables devData;
		Parameters parList;
		Transactions transactionsList;
		DtmContext context;
		SpecialCommFunctionLintableProTrac lintab = null;
		SpecialCommFunctionLintableProTracWeigh lintabWeigh = null;
		SpecialCommFunctionPinProTrac pin = null;
		SpecialCommFunctions preDownloadProTrac = null;
		CommJobUploadProTrac reloadJob;
		/// <summary>
		/// Counters read from the device at the start; getDownloadItemList, the linearization
		/// tables and the array lists all test against them, so they must be loaded before any of
		/// those run.
		/// </summary>
		ArrayList changeCounters = null;
		SpecialCommFunctionChangeCounter changeCounterLoader = null;
		SpecialCommFunctionModificationDate modificationDate = null;
		/// <summary>
		/// Index of the HART item currently in flight; -1 means none sent yet, so the first
		/// increment selects item 0.
		/// </summary>
		int hartTransmissionIndex = 0;
		HartCommunication hartComm = null;
		/// <summary>
		/// Names of parameters written by this job; passed by ref to the pre-download step, filled
		/// by getDownloadItemList and the input steps, then given to the reload job.
		/// </summary>
		ArrayList changedParameterList = null;
		SpecialCommFunctionInputsProTrac inputs;
		SpecialCommFunctionArrayListProTrac arrayList;

		/// <summary>
		/// The array-list steps assign only the four tempComp values and walk them in numeric order
		/// from tempCompTemp to tempCompApiCoeff.
		/// </summary>
		private enum ArrayStates
		{
			inpXRayAddr = 0,
			inpAutostandardizeAddr = 1,
			inpSummationAddr = 2,
			tempCompTemp = 3,
			tempCompDensity = 4,
			tempCompApiDensity = 5,
			tempCompApiCoeff = 6
		}

		private enum SpecialCommItems { uploadBusAddress = 1 }

		/// <summary>
		/// Action states create work and the following waiting states poll it; the numeric values
		/// of some waiting states also serve as progress-step ids in progressData.
		/// </summary>
		private enum States
		{
			notStarted = 0,
			waitingBaseData = 1,
			changeCounters = 2,
			waitingChangeCounters = 3,
			preDownloadActions = 4,
			waitingPreDownloadActions = 5,
			standardParameter = 6,
			waitingStandardParameter = 7,
			linTableDensity = 8,
			linTableLevel = 9,
			linTableWeigh = 10,
			waitingLinTable = 11,
			waitingLinTableWeigh = 12,
			inputXRay = 13,
			inputSummation = 14,
			inputAutoStandardize = 15,
			waitingInputXRay = 16,
			waitingInputSummation = 17,
			waitingInputAutoStandardize = 18,
			inputArrayList = 19,
			waitingInputArrayList = 20,
			changePin = 21,
			waitingChangePin = 22,
			hartParameter = 23,
			waitingHartParameter = 24,
			reload = 25,
			waitingReload = 26,
			modificationDate = 27,
			waitingModificationDate = 28,
			doneOk = 29,
			doneError = 30
		}

		/// <summary>
		/// Only stores references and resets fields; nothing is sent to the device until doJob is
		/// polled.
		/// </summary>
		public CommJobDownloadProTrac(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary): base ( initData, commServer, dictionary)
		{
			jobType= JobTypes.downloadGui;		
			state = States.notStarted;
			deviceName = "";
			this.changeCounter = new int[5];
			this.items = new ArrayList();

			this.devData= devData;
			this.parList= parList;
			this.transactionsList= transactionsList;
			this.context = context;
			lintab = null;
			changedParameterList = new ArrayList();
		}

		/// <summary>
		/// Called repeatedly by the base class; a release request overrides whatever step is
		/// current.
		/// </summary>
		protected override void doJob ()
		{
			ProTracFunctions proTracFunctions = new ProTracFunctions();

			// Cancellation marks the job finished and failed at once instead of passing through
			// doneError on a later call.
			if (releaseRequest) {
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
			}
			else {

				PlicsMethods plics;
                DtmMethodArgument methodArgs;
                string hintText;
				switch (state) {
					case States.notStarted:
						// Progress weights 5, 30, 10 and 40 are keyed by waiting states, and the
						// matching GetProgressInfo calls pass the current state as that key.
						progressData.StartPerc = 10;
						progressData.AddStep ( (int)(States.waitingPreDownloadActions), 5, dictionary.Text("jonas_sId_69")); // Prüfe Änderungen u. frage Gerätedaten
						progressData.AddStep ( (int)(States.waitingStandardParameter), 30, dictionary.Text("jonas_sId_69")); // Lade Standardparameter
						progressData.AddStep ( (int)(States.waitingLinTable), 10, dictionary.Text("jonas_sId_70")); // Lade Linearisierungstabelle
						progressData.AddStep ( (int)(States.waitingReload), 40, dictionary.Text("103"));

						// Prüfen ob der WHG-Parameter gesetzt ist (SIL Gerät)
						if (context.OnlineInfo.WhgDevice == 1)
						{

							plics = new PlicsMethods();
							methodArgs = new DtmMethodArgument(devData, context, dictionary);
							if (!plics.CheckWhgParameter(methodArgs, false))
							{
								hintText =  dictionary.Text("4239"); // Für ein SIL-Gerät muss der Parameter '...' auf ... eingestellt sein,. Erst dann kann der Download-Vorgang gestartet werden.
                                hintText = hintText + "\n" + dictionary.Text("4240"); // Soll der Parameter geändert werden?
								context.OnError (hintText);

								lastError =  hintText;
								state = States.doneError;
								return;
							}
						}

						// A device with ApprovalSil set to 1 and a nonzero field-bus address is
						// refused outright.
						if ((devData.GetVariable("ApprovalSil").ValueInt == 1) && (this.context.OnlineInfo.FieldBusAddress != 0))
						{
							hintText = dictionary.Text("4199"); // Download nicht möglich: Das Gerät ist im SIL / WHG Modus.
							context.OnError(hintText);
							lastError = hintText;
							state = States.doneError;
							return;
						}

						state = States.changeCounters;
						break;
			
					case States.waitingBaseData:
						break;

					case States.changeCounters:
						state = States.waitingChangeCounters;
						// The loader runs an upload operation because the counters are read from
						// the device, not written.
						changeCounterLoader = SpecialCommFunctionChangeCounter.NewCounterLoader(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);
						break;

					case States.waitingChangeCounters:
						changeCounterLoader.DoJob();
						if (changeCounterLoader.CommFunctionState == JobStates.done) { 
							if (changeCounterLoader.Success) { 
								changeCounters = changeCounterLoader.ChangeCounterList;
								state = States.preDownloadActions;
							}
							else {
								// All failure branches use this format, e.g. status 5 gives "E5"
								// followed by a newline and the sub-function's message.
								lastError = "E" + changeCounterLoader.CommStatus.ToString () + "\n" + changeCounterLoader.ErrorMessage;
								state = States.doneError;
							}
						}
						break;

					case States.preDownloadActions:
						string deviceUnit = devData.GetVariable("DeviceUnit").ValueStr;
						// changedParameterList is passed by ref so the pre-download step can add
						// the names it handles.
						preDownloadProTrac = new SpecialCommFunctionPreDownloadProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList, deviceUnit, ref changedParameterList);
						state = States.waitingPreDownloadActions;
						break;

					case States.waitingPreDownloadActions:
						progress = progressData.GetProgressInfo ( (int)state, preDownloadProTrac.Progress, jobType);
						preDownloadProTrac.DoJob ();
						if (preDownloadProTrac.CommFunctionState == JobStates.done) {
							if (preDownloadProTrac.Success) { 
								state = States.standardParameter;
							}
							else {
								state = States.doneError;
								lastError = "E" + preDownloadProTrac.CommStatus.ToString () + "\n" + preDownloadProTrac.ErrorMessage;
							}
						}
						break;

					case States.standardParameter:
						comm= commServer.NewCommPacket (NetCommWrapper.Command.download);
						// Only parameters that need sending end up here; their names are appended
						// to changedParameterList as they are chosen.
						items = getDownloadItemList ("vvo", changedParameterList);
						for (int i = 0;  i < items.Count; i++) {
							upDownloadItem item = items [i] as upDownloadItem;
							VvoTransaction vvoTrans = (item.LinkedTransaction as VvoTransaction);
							// The item's position becomes its slot in the packet, so
							// GetParameterStatus(CommIndex) later finds the device's answer for
							// exactly this item.
							item.CommIndex = i;
							comm.AddParameter (item.CommIndex, vvoTrans.Number, (vvoTrans.Escape == 1), item.VvoIndex);
							item.SetDownloadData(comm, devData, parList);
						}
						state = States.waitingStandardParameter;
						break;

					case States.waitingStandardParameter:
						progress = progressData.GetProgressInfo ( (int)state, comm.GetProgress (), jobType);
						// PollAsync returns true only once the packet has finished; until then the
						// state stays put and the next call polls again.
						if (comm.PollAsync ()) {
							commStatus = comm.GetCommStatus();
							if ((commStatus == (int)NetCommWrapper.VVOCommState.OK) || (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)) { // OK
								// VVOErrorCode means some single parameters were rejected; each
								// one with a nonzero status whose DownloadException is not "2" is
								// logged, but the job carries on and counts as successful.
								if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode) {
									for (int i=0; i<items.Count; i++) {
										upDownloadItem item = items [i] as upDownloadItem;
										if ((comm.GetParameterStatus (item.CommIndex) != 0)&&(item.DownloadException != "2")) { // (valueTooHigh bzw. valueTooLow) && nicht verstecken
											string errorInfo = item.GetErrorInfo(comm, parList, context, devData, dictionary, transactionsList);
											if (errorInfo != "") {
												errorLogger.Add (errorInfo); 
											}
										}
									}
								}
								state = States.linTableDensity;
								Success = true;

							} else {
								lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText ();
								state = States.doneError;
							}
						}
						break;

					// Density is checked first, then level; a table whose counter shows no change
					// is skipped without a transfer.
					case States.linTableDensity:
						lintab = new SpecialCommFunctionLintableProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, "Density", devData);
						if (lintab.UpDnloadRequired(changeCounters)) { 
							state = States.waitingLinTable;
						} else { 
							state = States.linTableLevel;
						}
						break;

					case States.linTableLevel:
						lintab = new SpecialCommFunctionLintableProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, "Level", devData);
						if (lintab.UpDnloadRequired(changeCounters)) { 
							state = States.waitingLinTable;
						} else { 
							// Devices compatible with version "C" also get the weigh table; all
							// others go straight to the input configurations.
							if (proTracFunctions.IsCompatibleVersion("C", devData)) { state = States.linTableWeigh; }
							else { state = States.inputXRay; }
						}
						break;

					// Shared by the density and level tables; lintab.App tells which one just
					// finished, so density leads to level and level leads to weigh or inputs.
					case States.waitingLinTable:
						progress = progressData.GetProgressInfo ( (int)state, lintab.Progress, jobType);
						lintab.DoJob();
						if (lintab.CommFunctionState == JobStates.done) { 
							if (lintab.Success) { 
								if (lintab.App == "Level") {
									if (proTracFunctions.IsCompatibleVersion("C", devData)) { state = States.linTableWeigh; }
									else { state = States.inputXRay; }
								} else {
									state = States.linTableLevel;
								}
								
							}
							else {
								lastError = "E" + lintab.CommStatus.ToString () + "\n" +lintab.ErrorMessage;
								// A failed table write logs that a fresh upload of device data is
								// needed, besides setting lastError.
								errorLogger.Add(dictionary.Text("4218") + ": " + dictionary.Text("4204")); // Fehler beim Anpassen der Linerisierungstabelle! Upload der Gerätedaten notwendig!
								commStatus = lintab.CommStatus;
								state = States.doneError;
							}
						}
						break;

					case States.linTableWeigh:
						lintabWeigh = new SpecialCommFunctionLintableProTracWeigh(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, "Weigh", devData);
						if (lintabWeigh.UpDnloadRequired(changeCounters)) { 
							state = States.waitingLinTableWeigh;
						} else { 
							state = States.inputXRay;
						}
						break;

					case States.waitingLinTableWeigh:
						progress = progressData.GetProgressInfo ( (int)state, lintabWeigh.Progress, jobType);
						lintabWeigh.DoJob();
						if (lintabWeigh.CommFunctionState == JobStates.done) { 
							if (lintabWeigh.Success) { 
								state = States.inputXRay;
							}
							else {
								lastError = "E" + lintabWeigh.CommStatus.ToString () + "\n" +lintabWeigh.ErrorMessage;
								errorLogger.Add(dictionary.Text("4218") + ": " + dictionary.Text("4204")); // Fehler beim Anpassen der Linerisierungstabelle! Upload der Gerätedaten notwendig!
								commStatus = lintabWeigh.CommStatus;
								state = States.doneError;
							}
						}
						break;

					// The input steps run in the order XRay, AutoStandardize, Summation; each adds
					// its parameter names so the reload job receives them.
					case States.inputXRay:
						inputs = new SpecialCommFunctionInputsProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, ProTracFunctions.Applications.xrfPlus, devData, parList, transactionsList);
						state = States.waitingInputXRay;
						this.changedParameterList.Add("InpXRayAddr");
						break;

					case States.inputAutoStandardize:
						inputs = new SpecialCommFunctionInputsProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, ProTracFunctions.Applications.AutoStandardize_Mode_1, devData, parList, transactionsList);
						state = States.waitingInputAutoStandardize;
						this.changedParameterList.Add("InpAutostandardizeAddr");
						this.changedParameterList.Add("InpAutostandardizeVal");
						
						break;

					case States.inputSummation:
						inputs = new SpecialCommFunctionInputsProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, ProTracFunctions.Applications.dualLevelPlusSummation, devData, parList, transactionsList);
						state = States.waitingInputSummation;
						this.changedParameterList.Add("InpSummationAddr");
						break;

					// One polling case serves all three inputs; the inner switch uses the current
					// waiting state to choose the next input, and after summation it starts the
					// array lists at tempCompTemp.
					case States.waitingInputXRay:
					case States.waitingInputSummation:
					case States.waitingInputAutoStandardize:
						inputs.DoJob();
						if (inputs.CommFunctionState == JobStates.done) { 
							if (inputs.Success) { 
								switch (state) {
									case States.waitingInputXRay:
										state = States.inputAutoStandardize;
										break;
									case States.waitingInputAutoStandardize:
										state = States.inputSummation;
										break;
									case States.waitingInputSummation:
										state = States.inputArrayList;
										arrayState = ArrayStates.tempCompTemp ;
										break;
									default:
										state = States.inputArrayList;
										arrayState = ArrayStates.tempCompTemp ;
										break;
								}
							}
							else {
								lastError = "E" + inputs.CommStatus.ToString () + "\n" +inputs.ErrorMessage;
								errorLogger.Add(dictionary.Text("4218") + ": " + dictionary.Text("4343")); // Fehler beim Schreiben der Temperaturkompensationstabellen!
								commStatus = inputs.CommStatus;
								state = States.doneError;
							}
						}
						break;

					case States.inputArrayList:
						string arrayListType = "";
						// Maps the current arrayState to the table name that the array-list
						// sub-function expects.
						switch (arrayState) {
							case ArrayStates.tempCompTemp:
								arrayListType = "TempCompTemp";
								break;
							case ArrayStates.tempCompDensity:
								arrayListType = "TempCompDensity";
								break;
							case ArrayStates.tempCompApiDensity:
								arrayListType = "TempCompApiDensity";
								break;
							case ArrayStates.tempCompApiCoeff:
								arrayListType = "TempCompApiCoeff";
								break;
							default:
								state = States.changePin;
								break;
						}
						// changeCounters is passed along so the sub-function can judge whether the
						// table has changed.
						arrayList =  new SpecialCommFunctionArrayListProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, arrayListType, changeCounters, devData, parList, transactionsList);
						state = States.waitingInputArrayList;
						break;

					case States.waitingInputArrayList:
						arrayList.DoJob();
						if (arrayList.CommFunctionState == JobStates.done) { 
							if (arrayList.Success) { 
								// Advances to the next table and returns to inputArrayList; after
								// tempCompApiCoeff the job moves on to the PIN step.
								switch (arrayState) {
									case ArrayStates.tempCompTemp:
										arrayState = ArrayStates.tempCompDensity ;
										state = States.inputArrayList;
										break;
									case ArrayStates.tempCompDensity:
										arrayState = ArrayStates.tempCompApiDensity ;
										state = States.inputArrayList;
										break;
									case ArrayStates.tempCompApiDensity:
										arrayState = ArrayStates.tempCompApiCoeff ;
										state = States.inputArrayList;
										break;
									case ArrayStates.tempCompApiCoeff:
										state = States.changePin;
										break;
									default:
										state = States.changePin;
										break;
								}

							}
							else {
								lastError = "E" + arrayList.CommStatus.ToString () + "\n" +arrayList.ErrorMessage;
								errorLogger.Add(dictionary.Text("4218") + ": " + dictionary.Text("4343")); // Fehler beim Schreiben der Temperaturkompensationstabellen!
								commStatus = arrayList.CommStatus;
								state = States.doneError;
							}
						}
						break;

					case States.changePin:
						// The PIN is written only when its variable has status validModified.
						if (devData.GetVariable("Pin").Status == InstanceVariables.InstanceDataStatusTypes.validModified) {
							pin = new SpecialCommFunctionPinProTrac(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList);
							state = States.waitingChangePin;
						}
						else { 
							state = States.hartParameter;
						}
						break;

					case States.waitingChangePin:
						pin.DoJob();
						// Moves on to the HART step once the PIN function is done, whatever its
						// Success.
						if (pin.CommFunctionState == JobStates.done) { 
							state = States.hartParameter;
						}
						break;

					case States.hartParameter:
						hartTransmissionIndex = -1;
						// The overload without a list means HART parameters are not added to
						// changedParameterList.
						items = this.getDownloadItemList ("hart");
						// HART writes happen only over a HART connection; otherwise the whole HART
						// phase is skipped.
						if ((items.Count > 0) && (commServer.ConnectedViaHart())) { 
							state = States.waitingHartParameter;
						} else {
							state = States.modificationDate;
						}
						break;

					// Sends one HART command at a time. With two items, the first call sends item
					// 0, later calls poll until it finishes and then send item 1, and once that
					// finishes the index reaches 2 and the job moves to the modification date.
					case States.waitingHartParameter:
						bool run = true;
						if (hartComm != null) {
							if (hartComm.PollAsync () ) {
								// Statuses up to VVOErrorCode count as delivered; a nonzero HART
								// response code is only logged with the command number, while a
								// higher status aborts the job.
								if (hartComm.GetCommStatus() <= (int)NetCommWrapper.VVOCommState.VVOErrorCode) { 
									commStatus = hartComm.GetResponseCode();
									if (commStatus != 0) {
										HartTransaction hartTrans = ((items[hartTransmissionIndex] as upDownloadItem).LinkedTransaction as HartTransaction);
										string errStr = "HART Response Code:" + commStatus.ToString() + " with Command " + hartTrans.CommandNumber;
										errorLogger.Add(errStr);
									}
								}
								else { 
									lastError = "E" + hartComm.GetCommStatus().ToString () + "\n" +hartComm.GetErrorText ();
									state = States.doneError;
									run = false;
								}
							}
							else {
								// While the command is still running the index must not advance,
								// or the next item would replace the pending packet.
								run = false;
							}
						}
						if (run) { 
							hartTransmissionIndex++;
							if (hartTransmissionIndex < items.Count) {
								upDownloadItem item = items [hartTransmissionIndex] as upDownloadItem;
								hartComm = commServer.NewHartCommunication ((item.LinkedTransaction as HartTransaction).CommandNumber);
								item.SetDownloadDataHart(hartComm, devData);
							} else {
								state = States.modificationDate;
							}
						}

						break;

					case States.modificationDate:
						// The modification date is written after all parameter transfers and
						// before the reload.
						modificationDate = new SpecialCommFunctionModificationDate(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList);
						state = States.waitingModificationDate;
						break;

					case States.waitingModificationDate:
						modificationDate.DoJob();
						if (modificationDate.CommFunctionState == JobStates.done) { 
							if (modificationDate.Success) { 
								state = States.reload;
							}
							else {
								lastError = "E" + modificationDate.CommStatus.ToString () + "\n" +modificationDate.ErrorMessage;
								errorLogger.Add(modificationDate.ErrorMessage);
								state = States.doneError;
							}
						}
						break;

					case States.reload:
						JobRequestData req = new JobRequestData();
						req.JobType = JobTypes.uploadGui;
						// The upload job receives changedParameterList so it knows which
						// parameters this download touched.
						reloadJob = new CommJobUploadProTrac(req, commServer, devData, parList, transactionsList,context, dictionary, changedParameterList);

						state = States.waitingReload;
						break;

					case States.waitingReload:
						// The reload is a full nested job that is polled through its own DoJob on
						// each call here.
						progress = progressData.GetProgressInfo ( (int)state, comm.GetProgress (), jobType);
						reloadJob.DoJob ();
						if (reloadJob.JobState == JobStates.done) {
							Success = reloadJob.Success;
							if (!Success) {
								lastError = reloadJob.GetLastError();
								state = States.doneError;
							}
							else {
								state = States.doneOk;

								// On success the job's variables are replaced by the freshly read
								// set that GetVariables returns.
								devData = reloadJob.GetVariables();
							}
						}
						break;

					// Both terminal states report 100 percent and set jobDone; doneOk also
					// confirms Success.
					case States.doneOk:
						progress = new ProgressInfo (jobType, "", 100, false);
						Success = true;	
						jobDone= true;
						break;
					case States.doneError:
						progress = new ProgressInfo (jobType, "", 100, false);
						Success = false;
						jobDone= true;
						break;
				}
			}

		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// A commStatus of zero returns the device name; any other value, or a failure that
			// never set commStatus, returns the status code together with lastError.
			if (commStatus == 0 && Success) {
				CsrUpDownload data = new CsrUpDownload ();
				// deviceName keeps the empty string it was given in the constructor, since no step
				// here assigns it.
				data.DeviceName = deviceName;
				res.SpecificData = data;
			}
			else {
				res.ErrInfo = new CsrErrorInfo (commStatus.ToString(), lastError);
			}
			
		}

		/// <summary>
		/// Only the linearization table function and the standard packet are cancelled or freed;
		/// other sub-functions are left to finish or be dropped.
		/// </summary>
		public override void Release()
		{
			if (lintab != null) { lintab.Cancel (); }
			if (comm != null) { comm.Release(); }
		}

		private ArrayList getDownloadItemList (string transactionType) { return this.getDownloadItemList (transactionType, null); }

		/// <summary>
		/// Walks all device variables, pairs each with its non-read-only parameter, and resolves
		/// the write transaction named by TransactionName for "vvo" or HartWriteTransactionName for
		/// "hart". It then decides whether the parameter needs sending.
		/// </summary>
		private ArrayList getDownloadItemList (string transactionType, ArrayList changedParameterList)
		{
			ArrayList linkedTransactions = new ArrayList();
			Parameter par;
			Transaction trans;
			bool transmissionRequired;
			
			foreach (InstanceVariable item in devData.Variables) {
				par =  parList.Items.GetItemByName(item.ID);
				if ((par != null) && ((bool)par.GetPropertyValue ("ReadOnly", context, devData, dictionary, "", 0, false) == false)) {
					trans = null;
					if (transactionType == "vvo") { trans = transactionsList.Items.GetItemByName((string)par.GetPropertyValue ("TransactionName", ""));}
					if (transactionType == "hart") { trans = transactionsList.Items.GetItemByName((string)par.GetPropertyValue ("HartWriteTransactionName", ""));}
					if (trans != null) { 

						transmissionRequired = false;
						// For parameters outside classes "L" and "S" that belong to a counter
						// group, a counter whose IsEqual is false marks the parameter for sending.
						if ( (((string)par.GetPropertyValue ("ParameterClass", "") != "L") && ((string)par.GetPropertyValue ("ParameterClass", "") != "S")) &&
							(((string)par.GetPropertyValue ("ChangeCounterGroup", "")) != "") ) { 
							// Prüfen ob sich der Parameter geändert hat
							string cngStr = (string)par.GetPropertyValue ("ChangeCounterGroup", "");
							if (cngStr != "") { 
								// Finds the stored counter by constructing a new ChangeCounter
								// with the group name, so the match depends on ChangeCounter's
								// equality test; an unknown group gives -1 and no effect.
								int index = changeCounters.IndexOf(new ChangeCounter((string)par.GetPropertyValue ("ChangeCounterGroup", "")));
								if ((index >= 0) &&  ((changeCounters[index] as ChangeCounter).IsEqual() == false)) { 
									transmissionRequired = true;
								}
							}
						}
	
						// A locally edited variable is sent regardless of the counters.
						if ((item.Modified == 1)||(item.Status == InstanceVariables.InstanceDataStatusTypes.validModified)) { 
							transmissionRequired = true;
						}

						// Prüfen ob die Transaktion aus einem bestimmten grund übertragen werden soll (Version, Array, ...)
						ElementPropertyConst downloadException = (ElementPropertyConst)par.PropertyList.GetItemByName ("DownloadException");
						// The following checks can only clear the flag: DownloadException "1", a
						// firmware-version mismatch and a nonzero Array index each suppress
						// sending even for edited values.
						if ((downloadException != null) && (downloadException.ConstValue == "1")) { 
							transmissionRequired = false;
						}

						if (par.CheckVersion (context.OnlineInfo.FirmwareVersion) == false) { 
							transmissionRequired = false;
						}

						int arrayIndex = (int)par.GetPropertyValue ("Array", 0);
						if (arrayIndex != 0) { 
							transmissionRequired = false;
						}

						if (trans as VvoTransaction != null) {
							if (transmissionRequired == true) {
								if (changedParameterList != null) { changedParameterList.Add(par.Name); }
								VvoTransaction vvoTrans = trans as VvoTransaction;
								// Builds one index per transaction index entry: references are
								// read from devData, enum entries become 0 and constants keep
								// their value; for a ref entry followed by const 3 the result is
								// {value from devData, 3}.
								int[] ids = new int[vvoTrans.IndexList.Length];
								for (int i = 0; i < ids.Length; i++) { 
									VvoIndex ind = vvoTrans.IndexList[i];
									if (ind as VvoIndexRef != null) { 
										ids[i] = (ind as VvoIndexRef).GetData(null, devData);
									} 
									else if (ind as VvoIndexEnum != null) { 
										ids[i] = 0;
									}
									else { 
										ids[i] = (ind as VvoIndexConst).IndexValue;
									}
								}
								upDownloadItem newItem = new upDownloadItem (0, trans, ids);
								newItem.Order = (int)par.GetPropertyValue("DownloadOrder", 0);
								linkedTransactions.Add (newItem);
								// Downloadfehler konfigurieren
								if (downloadException != null) {
									// The stored exception code later decides whether a rejected
									// value is logged, where "2" suppresses the log.
									newItem.DownloadException = downloadException.ConstValue;
								}
							}
						}

						if (trans as HartTransaction != null) {
							if (transmissionRequired == true) {
								HartTransaction hartTrans = (HartTransaction) trans; 
								// HART items carry no VVO indices and are not recorded in
								// changedParameterList.
								upDownloadItem newItem = new upDownloadItem (0, trans, null);
								newItem.Order = (int)par.GetPropertyValue("DownloadOrder", 0);
								linkedTransactions.Add (newItem);
							}
						}

					}
				}
			}

			// Sorted by upDownloadItem's own comparison after each item's DownloadOrder has been
			// copied into Order.
			linkedTransactions.Sort();
			return linkedTransactions;			
		}
		/// <summary>
		/// After a successful reload this is the upload job's variable set rather than the one
		/// passed to the constructor.
		/// </summary>
		public override InstanceVariables GetVariables()
		{
			return devData;
		}

		public override bool VariablesChanged
		{
			get 
			{
				// Always true.
				return true;
			}
		}
	}
}
