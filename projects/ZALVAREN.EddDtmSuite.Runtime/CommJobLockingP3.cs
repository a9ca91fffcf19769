/*
 * Carries out a device lock action, PIN action or SIL verification as a state machine over VVO3
 * device parameters. Each doJob call does one step and returns, so the caller must keep calling
 * until jobDone is set. The send states build a CommPacket in the shared comm field, and the
 * matching wait states poll that packet until it completes. A verification reads the verify
 * string, the serial number and two lists of changed parameters, first SIL and then non-SIL. Every
 * path ends by reading the vendor lock state, and activating or deactivating SIL also runs a
 * nested full upload job. GetSpecificData turns the gathered fields into a CsrLocking result.
 */
using System.Collections;
using Jigfdt.Fdt100;
using System.Xml;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using Variables = ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Job state lives in fields, so one instance serves one run. GetSpecificData and GetVariables
	/// are meaningful only after jobDone is set.
	/// </summary>
	public class CommJobLockingP3 : CommJob
	{
		/// <summary>
		/// The enum order also keys the progress steps added in notStarted, so waitLockUnlock,
		/// loadStringConstant, loadInfo, loadText and reloadState double as step ids.
		/// </summary>
		private States state; // current state
		/// <summary>
		/// May be rewritten during the run: LockUnlock becomes lock or unlock, UnLockPin becomes
		/// verification, and LockPin becomes writePinAndlockNotSil.
		/// </summary>
		private SilFunctions.Actions action;
		private int pin;
		private bool verifyResult;
		private bool actionSuccessful;
		/// <summary>
		/// Sil_Active byte read in waitReloadState; it stays 0 if the job never reaches that read.
		/// </summary>
		private int silDevice;
		private DtmContext context;
		/// <summary>
		/// Lock state byte read from VendorState, cast directly to the context's lock-state enum.
		/// </summary>
		private DtmContext.DeviceLockStates silState;
		/// <summary>
		/// Nested upload job created in reload and driven step by step from waitingReload.
		/// </summary>
		private CommJobUploadP3 reloadJob;
		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;
		/// <summary>
		/// Number of verification entries the device reports for the current pass. Zero skips
		/// loadText entirely.
		/// </summary>
		private int verificationTextCount;
		/// <summary>
		/// Entries read so far in the current pass; reset to 0 in waitLoadTextNo and advanced per
		/// entry in waitLoadText.
		/// </summary>
		private int verificationTextNo;
		string verificationStringConstant;
		string verificationSnr;
		/// <summary>
		/// Raw FunctionCheckRequired byte from the device, passed through unchanged in the result.
		/// </summary>
		int functionCheckRequired;
		string subDeviceTypeId;
		string verificationTextCountString;
		string verificationSilTextCountString;
		/// <summary>
		/// The three SIL lists grow in step, one id, name and value per entry, so index i of each
		/// describes the same parameter. They stay null unless a SIL pass reaches waitLoadTextNo.
		/// </summary>
		ArrayList verificationParamId;
		ArrayList verificationName;
		ArrayList verificationValue;
		/// <summary>
		/// Non-SIL counterparts of the lists above, filled in the second pass.
		/// </summary>
		ArrayList verificationNonSilParamId;
		ArrayList verificationNonSilName;
		ArrayList verificationNonSilValue;
		/// <summary>
		/// Language code sent with each verification request; changed to 49 in request for locale
		/// 0x407 and never set back.
		/// </summary>
		int lan = 44;
		private int commStatus;
		private CommPacket comm;
		/// <summary>
		/// The numeric values are sent to the device as the Selection word, so their order must not
		/// change.
		/// </summary>
		private enum EnumVerificationSelection : int { ChangedSilParameter, ChangedNonSilParameter, AllSilParameter, AllNonSilParameter };
		/// <summary>
		/// Decoded from the byte read in waitRequestState. Any value other than Ready or
		/// NotAvailable is handled like RequestInWork and polled again.
		/// </summary>
		private enum EnumVerificationRequestState : int { RequestInWork, Ready, NotAvailable }
		private enum States : int
		{
			notStarted,
			waitWritePin,
			lockUnlock,
			waitLockUnlock,
			checkAction,
			reload,
			waitingReload,
			reloadState,
			waitReloadState,
			loadStringConstant,
			waitLoadStringConstant,
			loadInfo,
			waitLoadInfo,
			request,
			waitRequest,
			waitRequestState,
			loadTextNo,
			waitLoadTextNo,
			loadText,
			waitLoadText,
			loadCountString,
			waitLoadCountString,
			doneOK,
			doneError
		}
		/// <summary>
		/// Selects the pass, "SIL" or "NONSIL". request, waitLoadTextNo, loadText, waitLoadText and
		/// waitLoadCountString all branch on it.
		/// </summary>
		string uploadParamType = "SIL";

		/// <summary>
		/// Parses the job's SpecificData XML, whose root element carries the action, pin and
		/// verifyResult attributes.
		/// </summary>
		public CommJobLockingP3(JobRequestData initData, NetCommWrapper commServer, DtmContext context,
			InstanceVariables devData, Parameters parList, Transactions transactionsList, TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = JobTypes.lockingP3;
			state = States.notStarted;
			this.context = context;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			subDeviceTypeId = "";

			XmlDocument x = new XmlDocument();
			x.LoadXml(initData.SpecificData);
			// int.Parse throws if the action attribute is missing or not numeric, because
			// GetAttribute then returns an empty string or other text.
			action = (SilFunctions.Actions)int.Parse(x.DocumentElement.GetAttribute("action"));
			pin = DtmMethodsBase.IntParse(x.DocumentElement.GetAttribute("pin"));
			// True only when the attribute is exactly "1"; absent or any other text gives false.
			verifyResult = (x.DocumentElement.GetAttribute("verifyResult") == "1");

			silDevice = 0;

			// Default count strings so GetSpecificData reports "0" when no verification pass ran.
			verificationTextCountString = "0";
			verificationSilTextCountString = "0";
		}

		/// <summary>
		/// Runs one step of the state machine per call. Wait states return unchanged until
		/// PollAsync reports the packet finished. A send state always stores a new packet in comm
		/// before moving to its wait state.
		/// </summary>
		protected override void doJob()
		{
			CommPacket.VvoStructElement[] dataArray;
			ZalvarenSubDeviceId saudTypeId;

			// A cancel request ends the job at once from any state, skipping the doneError case,
			// so progress is not set to 100 here.
			if (releaseRequest)
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}
			switch (state)
			{
				case States.notStarted:
					// Weights 5, 5, 5, 80 and 5 give the verification text load most of the
					// progress bar.
					progressData.AddStep((int)States.waitLockUnlock, 5, dictionary.Text("dev_sId_121204_093513") + "...");
					progressData.AddStep((int)States.loadStringConstant, 5, dictionary.Text("dev_sId_121204_081339") + "...");
					progressData.AddStep((int)States.loadInfo, 5, dictionary.Text("dev_sId_121204_081339") + "...");
					progressData.AddStep((int)States.loadText, 80, dictionary.Text("dev_sId_121204_081339") + "...");
					progressData.AddStep((int)States.reloadState, 5, dictionary.Text("5400") + "...");
						
					// The toggle locks only from Unlocked; any other current lock state leads to
					// unlock.
					if (action == SilFunctions.Actions.LockUnlock)
					{
						if (context.OnlineInfo.LockState == DtmContext.DeviceLockStates.Unlocked) action = SilFunctions.Actions.@lock;
                        else action = SilFunctions.Actions.unlock;
					}
					// The sub-id taken from the device type id is passed to every Vvo3IndexNo
					// call, so it must be set before any later state runs.
					saudTypeId = new ZalvarenSubDeviceId(context.DeviceTypeId);
					subDeviceTypeId = saudTypeId.SubId;

					// PIN actions first download the new pin to the "Pin" transaction, then
					// continue through lockUnlock with the rewritten action.
					if (action == SilFunctions.Actions.LockPin || action == SilFunctions.Actions.UnLockPin) // name pin checken
					{
						state = States.waitWritePin;
						comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
						comm.AddParameterG3(1, "Pin", transactionsList, 1, pin);
						// The rewrite makes lockUnlock send verification or writePinAndlockNotSil,
						// and checkAction then routes verification into the text load.
						if (action == SilFunctions.Actions.UnLockPin) action = SilFunctions.Actions.verification;
						if (action == SilFunctions.Actions.LockPin) action = SilFunctions.Actions.writePinAndlockNotSil;
					}
					else state = States.lockUnlock;
					break;

				case States.waitWritePin:
					// check for result polling telegram
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							state = States.lockUnlock;
							// The local "Pin" variable changes only after the device accepted the
							// download.
							devData.GetVariable("Pin").ValueInt = pin;
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;
										
				// Downloads a two-field SilAction struct (action as UWORD, pin as ULONG) to start
				// the lock operation.
				case States.lockUnlock:
					// look for result polling telegram
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.SilAction, subDeviceTypeId));
					dataArray = new CommPacket.VvoStructElement[2];
					dataArray[0] = new CommPacket.VvoStructElement("action", VvoTransaction.VVODataTypes.UWORD.ToString(), (int)action);
					dataArray[1] = new CommPacket.VvoStructElement("pin", VvoTransaction.VVODataTypes.ULONG.ToString(), pin);
					comm.SetDataStructG3(1, ref dataArray);
					state = States.waitLockUnlock;
					break;

				case States.waitLockUnlock:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					// check for result polling telegram
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						// Comm status 0 or 1 is accepted here, whereas every other wait state
						// requires exactly 0.
						if (commStatus <= 1)
						{
							// A non-zero parameter status means the device rejected the action.
							// The job records the error but still reads the lock state in
							// reloadState, so it can end in doneOK with actionSuccessful false.
							if (comm.GetParameterStatus(1) == 0)
							{
								comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
								comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.SilAction, subDeviceTypeId));
								state = States.checkAction;
							}
							else
							{
								lastError = dictionary.Text("dev_sId_270");
                                actionSuccessful = false;
                                state = States.reloadState;
							}
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				// Reads SilAction back after a successful download. The action byte turning 0
				// marks the operation as finished.
				case States.checkAction:
					// look for result polling telegram
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							dataArray = new CommPacket.VvoStructElement[2];
							dataArray[0] = new CommPacket.VvoStructElement("action", VvoTransaction.VVODataTypes.UBYTE.ToString());
							comm.GetDataStructG3(1, ref dataArray);
							// Any non-zero byte counts as still running, and the next branch
							// requests the same struct again.
							if (dataArray[0].GetDataByte == 0)
							{
                                actionSuccessful = true;
                                if (action == SilFunctions.Actions.verification || action == SilFunctions.Actions.UnLockPin)
								{
									state = States.loadStringConstant;
								}
								else
								{
									state = States.reloadState;
								}
							}
							else
							{
								// Re-polls with a fresh upload packet and stays in checkAction.
								// There is no retry limit, so this repeats until the byte reads 0
								// or communication fails.
								comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
								comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.SilAction, subDeviceTypeId));
								state = States.checkAction;
							}
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				// Requests the device's verify string, shown in the result as VerifySilConstant.
				case States.loadStringConstant:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerifyString, subDeviceTypeId));
					state = States.waitLoadStringConstant;

					break;

				case States.waitLoadStringConstant:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							dataArray = new CommPacket.VvoStructElement[1]; 
							// Read as an ASCII element declared with a length of 20.
							dataArray[0] = new CommPacket.VvoStructElement("VerifyString", VvoTransaction.VVODataTypes.ASCII.ToString(), "", 20);
							comm.GetDataStructG3(1, ref dataArray);

							verificationStringConstant = dataArray[0].Data.ToString();
							state = States.loadInfo;
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				// Serial number and function-check flag travel in one packet as parameters 1 and
				// 2, and waitLoadInfo reads them back by those numbers.
				case States.loadInfo:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.SerialNumber, subDeviceTypeId));
					comm.AddParameterG3(2, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.FunctionCheckRequired, subDeviceTypeId));
					state = States.waitLoadInfo;

					break;

				case States.waitLoadInfo:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							dataArray = new CommPacket.VvoStructElement[1]; 
							dataArray[0] = new CommPacket.VvoStructElement("SerialNumber", VvoTransaction.VVODataTypes.ASCII.ToString(), "", 12);
							comm.GetDataStructG3(1, ref dataArray);

							verificationSnr = dataArray[0].Data.ToString();

							dataArray = new CommPacket.VvoStructElement[1];
							dataArray[0] = new CommPacket.VvoStructElement("FunctionCheckRequired", VvoTransaction.VVODataTypes.UBYTE.ToString());
							comm.GetDataStructG3(2, ref dataArray);

							functionCheckRequired = dataArray[0].GetDataByte;
							// Starts the verification in the SIL pass; waitLoadCountString later
							// switches to NONSIL.
							uploadParamType = "SIL";
							state = States.request;
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				// Downloads the Verification struct: the Selection word picks changed SIL or
				// changed non-SIL parameters by pass, plus the language code.
				case States.request:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.Verification, subDeviceTypeId));
					dataArray = new CommPacket.VvoStructElement[2];
					if (uploadParamType == "SIL")
						dataArray[0] = new CommPacket.VvoStructElement("Selection", VvoTransaction.VVODataTypes.UWORD.ToString(), (int)EnumVerificationSelection.ChangedSilParameter);
					else
						dataArray[0] = new CommPacket.VvoStructElement("Selection", VvoTransaction.VVODataTypes.UWORD.ToString(), (int)EnumVerificationSelection.ChangedNonSilParameter);

					// lan is a field starting at 44, so it is 49 only when the current locale id
					// is 0x407 and 44 otherwise.
					if (dictionary.CurrentLanguage.LocaleId == 0x00000407)
						lan = 49;

					dataArray[1] = new CommPacket.VvoStructElement("VerificationLanguage", VvoTransaction.VVODataTypes.UWORD.ToString(), lan);

					comm.SetDataStructG3(1, ref dataArray);
					state = States.waitRequest;
					break;

				// Once the request is accepted, the device is polled for VerificationRequestState
				// until it reports Ready.
				case States.waitRequest:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationRequestState, subDeviceTypeId));
							state = States.waitRequestState;
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				case States.waitRequestState:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							dataArray = new CommPacket.VvoStructElement[1]; 
							dataArray[0] = new CommPacket.VvoStructElement("State", VvoTransaction.VVODataTypes.UBYTE.ToString());
							comm.GetDataStructG3(1, ref dataArray);

							// Byte values map in enum order: RequestInWork, then Ready, then
							// NotAvailable.
							EnumVerificationRequestState verState = (EnumVerificationRequestState)dataArray[0].GetDataByte;

							if (verState == EnumVerificationRequestState.Ready)
							{
								state = States.loadTextNo;
							}
							else if (verState == EnumVerificationRequestState.NotAvailable)
							{
								lastError = dictionary.Text("104");
								state = States.doneError;
							}
							else
							{

								// Still in work, so the state is asked for again with a new
								// packet. There is no retry limit.
								comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
								comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationRequestState, subDeviceTypeId));
								state = States.waitRequestState;

							}
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				case States.loadTextNo:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationTextCount, subDeviceTypeId));
					state = States.waitLoadTextNo;
					break;

				// Reads how many verification entries the device prepared for this pass and
				// creates fresh lists for it.
				case States.waitLoadTextNo:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							dataArray = new CommPacket.VvoStructElement[1]; 
							dataArray[0] = new CommPacket.VvoStructElement("Count", VvoTransaction.VVODataTypes.UWORD.ToString());
							comm.GetDataStructG3(1, ref dataArray);

							// The count is taken from the element's GetDataByte even though it is
							// declared as UWORD.
							verificationTextCount = dataArray[0].GetDataByte;
							verificationTextNo = 0;
							state = States.loadText;
							if (uploadParamType == "SIL")
							{
								verificationName = new ArrayList();
								verificationValue = new ArrayList();
								verificationParamId = new ArrayList();
							}
							else
							{
								verificationNonSilName = new ArrayList();
								verificationNonSilValue = new ArrayList();
								verificationNonSilParamId = new ArrayList();
							}

							// With zero entries the text load is skipped, which also keeps the
							// progress division in loadText away from a zero divisor.
							if (verificationTextCount == 0) state = States.loadCountString;
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				// SIL progress covers 0 to 0.5 of the step and non-SIL 0.5 to 1.
				// verificationTextNo is still 0 here, so the value is 0 for SIL and 0.5 for
				// non-SIL.
				case States.loadText:
					double value = 1;
					if (uploadParamType == "SIL")
						value = (0.5 * verificationTextNo / verificationTextCount);
					else
						value = 0.5 + (0.5 * verificationTextNo / verificationTextCount);
					progress = progressData.GetProgressInfo((int)state, value, jobType);

					// One packet asks for all entries, three parameters each, numbered in order.
					// With a count of 2, entry 1 uses 1, 2, 3 (id, name, value) and entry 2 uses
					// 4, 5, 6.
					int par = 1;
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					for (int i = 1; i <= verificationTextCount; i++)
					{
						comm.AddParameterG3(par, "VerificationParameterID", transactionsList, 1);
                        par++;
                        comm.AddParameterG3(par, "VerificationName", transactionsList, 1);
                        par++;
                        comm.AddParameterG3(par, "VerificationValue", transactionsList, 1);
                        par++;
					}
					state = States.waitLoadText;
					break;

				// Walks the parameter numbers in the same id, name, value order as loadText, so
				// both loops must stay in step.
				case States.waitLoadText:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							par = 1;
							for (int i = 1; i <= verificationTextCount; i++)
							{
								dataArray = new CommPacket.VvoStructElement[1];
								dataArray[0] = new CommPacket.VvoStructElement("value", VvoTransaction.VVODataTypes.UWORD.ToString());
								comm.GetDataStructG3(par, ref dataArray);

								// The id is read as a UWORD element and kept as its string form.
								string id = dataArray[0].Data.ToString();
								par++;

								dataArray = new CommPacket.VvoStructElement[1]; 
								dataArray[0] = new CommPacket.VvoStructElement("name", VvoTransaction.VVODataTypes.ASCII.ToString(), "", 20);
								comm.GetDataStructG3(par, ref dataArray);

								string name = dataArray[0].Data.ToString();
								par++;

								dataArray = new CommPacket.VvoStructElement[1]; 
								dataArray[0] = new CommPacket.VvoStructElement("value", VvoTransaction.VVODataTypes.ASCII.ToString(), "", 20);
								comm.GetDataStructG3(par, ref dataArray);

								string val = dataArray[0].Data.ToString();
								par++;

								// Counts entries already read; loadText uses it for the progress
								// value.
								verificationTextNo++;
								if (uploadParamType == "SIL")
								{
									verificationParamId.Add(id);
									verificationName.Add(name);
									verificationValue.Add(val);
								}
								else
								{
									verificationNonSilParamId.Add(id);
									verificationNonSilName.Add(name);
									verificationNonSilValue.Add(val);
								}
							}

							state = States.loadCountString;
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;
				
				// Reads the VerificationCount string, which closes the current pass.
				case States.loadCountString:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationCount, subDeviceTypeId));
					state = States.waitLoadCountString;
					break;

				case States.waitLoadCountString:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							dataArray = new CommPacket.VvoStructElement[1]; 
							dataArray[0] = new CommPacket.VvoStructElement("name", VvoTransaction.VVODataTypes.ASCII.ToString(), "", 6);
							comm.GetDataStructG3(1, ref dataArray);

							// After the SIL pass the job goes back to request for the non-SIL
							// pass. After the non-SIL pass it moves on to read the lock state.
							if (uploadParamType == "SIL")
							{
								verificationSilTextCountString = dataArray[0].Data.ToString();
								uploadParamType = "NONSIL";
								state = States.request;
							}
							else
							{
								verificationTextCountString = dataArray[0].Data.ToString();
								state = States.reloadState;
							}
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				// Final read shared by every path that reaches it: VendorState holds the
				// Sil_Active and State bytes used in the result.
				case States.reloadState:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VendorState, subDeviceTypeId));
					state = States.waitReloadState;
					break;

				case States.waitReloadState:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						if (commStatus == 0)
						{
							dataArray = new CommPacket.VvoStructElement[2];
							dataArray[0] = new CommPacket.VvoStructElement("Sil_Active", VvoTransaction.VVODataTypes.UBYTE.ToString());
							dataArray[1] = new CommPacket.VvoStructElement("State", VvoTransaction.VVODataTypes.UBYTE.ToString());
							comm.GetDataStructG3(1, ref dataArray);
							silDevice = dataArray[0].GetDataByte;
							silState = (DtmContext.DeviceLockStates)dataArray[1].GetDataByte;

							// Only SIL activation and deactivation change device parameters, so
							// only they trigger the full reload. VariablesChanged uses the same
							// test.
							if (action == SilFunctions.Actions.activateSIL || action == SilFunctions.Actions.deactivateSIL)
							{
								state = States.reload;
							}
							else
							{
								state = States.doneOK;
							}
						}
						else
						{
							lastError = dictionary.Text("104"); // device info exchange failed
							state = States.doneError;
						}
					}
					break;

				// Builds an uploadGui job through the P3 factory over the same communication
				// server, variables, parameter list and transactions.
				case States.reload: // load all parameters back
					JobRequestData reloadInitData = new JobRequestData();
					reloadInitData.JobType = JobTypes.uploadGui;
					reloadJob = (CommJobUploadP3)CommJobFactoryP3.Upload(reloadInitData, commServer, devData, parList, transactionsList, context, dictionary);
					state = States.waitingReload;
					break;

				case States.waitingReload:
					// Nested percent is scaled to 0..1 and shown as part of the reloadState step.
					progress = progressData.GetProgressInfo((int)States.reloadState, reloadJob.Progress.Percent / 100.0, jobType);
					// Drives the nested job one step per call of this job.
					reloadJob.DoJob();

					if (reloadJob.JobState == JobStates.done)
					{
						Success = reloadJob.Success;
						if (!Success)
						{
							lastError = reloadJob.GetLastError();
							state = States.doneError;
						}
						else
						{
                            state = States.doneOK;
							// Replaces the job's variables with the freshly uploaded set, which
							// GetVariables then returns.
							devData = reloadJob.GetVariables();
						}
					}
					break;

				// Terminal states report 100 percent and set jobDone. Further calls only repeat
				// this.
				case States.doneError:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;

				case States.doneOK:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;
			}
		}
		
		/// <summary>
		/// Releases all ressources allocated by the job.
		/// </summary>
		public override void Release()
		{
			// Releases only the packet currently held in comm.
			if (comm != null)
				comm.Release();
		}
		

		/// <summary>
		/// Retrieve the specific job result data
		/// </summary>
		/// <param name="res">Receives a CsrLocking object as specific data, containing
		/// <item>'Action' (action from job init data)</item>
		/// <item>'Success' (true/false depending on successful completion of checkAction)</item>
		/// <item>'State' (related to the state returned by 'silDeviceState')</item>
		/// </param>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Success and verification data are reported only when the last comm status is 0 and
			// the job did not end in doneError. Otherwise the error info carries commStatus and
			// lastError.
			CsrLocking specificData = new CsrLocking();

			specificData.Action = action;

			// Success is judged by the last comm status and a job that did not end in doneError. A
			// parameter rejection with a successful state read still takes this branch and reports
			// res.Success = 1, with Success false.
			if (commStatus == 0 && state != States.doneError)
			{
				specificData.Success = actionSuccessful;
				specificData.State = silState;
				specificData.VerifySilConstant = verificationStringConstant;
				specificData.VerifySilCounts = verificationSilTextCountString;
				specificData.VerifyCounts = verificationTextCountString;
				specificData.DeviceSnr = verificationSnr;
				specificData.FunctionCheckRequired = functionCheckRequired;
				specificData.SilDevice = silDevice;

				res.SpecificData = specificData;
				res.Success = 1;

				// Verification lists are copied only for verification runs. A list left null gives
				// no array at all in the result.
				if (action == SilFunctions.Actions.verification || action == SilFunctions.Actions.UnLockPin)
				{
					if (verificationName != null)
					{
						// Arrays are sized from each list's own count. The lists are filled
						// together, so the counts match.
						specificData.VerifyName = new string[verificationName.Count];
						specificData.VerifyValue = new string[verificationValue.Count];
						specificData.VerifyId = new string[verificationParamId.Count];

						// Copying is skipped when either the name or the value list is empty,
						// which leaves the arrays at length 0.
						if ((verificationName.Count > 0) && (verificationValue.Count > 0))
						{
							verificationName.CopyTo(specificData.VerifyName);
							verificationValue.CopyTo(specificData.VerifyValue);
							verificationParamId.CopyTo(specificData.VerifyId);
						}
					}

					if (verificationNonSilName != null)
					{
						specificData.NoneSilName = new string[verificationNonSilName.Count];
						specificData.NoneSilValue = new string[verificationNonSilValue.Count];
						specificData.NoneSilId = new string[verificationNonSilParamId.Count];

						if ((verificationNonSilName.Count > 0) && (verificationNonSilValue.Count > 0))
						{
							verificationNonSilName.CopyTo(specificData.NoneSilName);
							verificationNonSilValue.CopyTo(specificData.NoneSilValue);
							verificationNonSilParamId.CopyTo(specificData.NoneSilId);
						}
					}
				}
			}
			else
			{
				// A failed or cancelled job still returns a CsrLocking carrying the final action,
				// with Success false.
				specificData.Success = false;
				res.SpecificData = specificData;

				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
				res.Success = 0;
			}
		}

		/// <summary>
		/// True only for SIL activation or deactivation, the actions that run the reload upload.
		/// </summary>
		public override bool VariablesChanged { get => (action == SilFunctions.Actions.activateSIL || action == SilFunctions.Actions.deactivateSIL); }

		/// <summary>
		/// Retrieves the variables produced by the job
		/// </summary>
		/// <returns>The instance variables of the job</returns>
		public override InstanceVariables GetVariables() => devData;
	}
}
