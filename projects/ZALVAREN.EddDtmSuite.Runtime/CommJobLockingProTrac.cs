/*
 * Runs a device lock, unlock, qualify or verification-failed action as a polled state machine over
 * the comm server, and reports the outcome. Each doJob call runs one step: request states build a
 * CommPacket and move to a wait state, and later calls poll that packet until it finishes. In the
 * normal path the PIN is written to parameter 212, then parameter 211 is read again and again
 * until it reports completion. A lockedQualified result also loads a string constant, sets the
 * device language and reads two lists of name/value/id texts. Every path that succeeds ends by
 * rereading the lock state. GetSpecificData then packs the fields gathered along the way into a
 * CsrLocking result.
 */
using System;
using System.Xml;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobLockingProTrac : CommJob
	{
		/// <summary>
		/// Each doJob call runs the case for the current state; most request states are followed by
		/// a wait state that polls the packet they created on later calls.
		/// </summary>
		private enum States
		{
			notStarted, checkPin, waitLockUnlock, initAction, checkAction, reloadState, waitReloadState,
			loadStringConstant, waitLoadStringConstant, setLanguage, waitSetLanguage, waitLoadInfo,
			loadText, waitLoadText, loadInfoNonSil, waitLoadInfoNonSil, loadNonSilText, waitLoadNonSilText,
			verifyFail, waitingVerifyFail, doneOK, doneError
		}
		private States state;
		/// <summary>
		/// Running index counters for the text entries: lowByte goes from 1 to 254, then wraps back
		/// to 1 and increments highByte. They are not reset before the first text load, so that
		/// load starts from these initializers.
		/// </summary>
		private int lowByte = 1;
		private int highByte = 0;

		/// <summary>
		/// action and pin come from the request XML in the constructor; action selects both the
		/// path through the states and what GetSpecificData returns.
		/// </summary>
		private SilFunctions.Actions action;
		private int pin;
		private bool verifyResult;
		/// <summary>
		/// Reported as CsrLocking.Success when the last packet status was OK.
		/// </summary>
		private bool actionSuccessful;

		private DtmContext context;
		/// <summary>
		/// Starts as the lock state at construction; waitReloadState replaces it with the state
		/// read back from the device, and that value is what gets reported.
		/// </summary>
		private DtmContext.DeviceLockStates silState;

		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;

		/// <summary>
		/// The verification count and the three parallel lists are filled in waitLoadInfo and
		/// waitLoadText; entry i of each list belongs to the same text.
		/// </summary>
		private int verificationTextCount;
		private string verificationStringConstant;
		private ArrayList verificationName;
		private ArrayList verificationValue;
		private string verificationSnr;
		private ArrayList verificationParamId;
		private string verificationStringParam = "";
		private string verificationStringValue = "";
		private string verificationStringParamId = "";

		private ArrayList nonSilName;
		private ArrayList nonSilValue;
		private ArrayList nonSilParamId;
		private int nonSilTextCount;
		private string nonSilStringParam = "";
		private string nonSilStringValue = "";
		private string nonSilStringParamId = "";

		/// <summary>
		/// Status of the most recently finished packet; GetSpecificData uses it to choose between
		/// the success and the error result.
		/// </summary>
		private int commStatus;
		private CommPacket comm;
		/// <summary>
		/// A fresh check is created in initAction so that the completion-polling window starts
		/// there.
		/// </summary>
		private TimeoutCheck timeout;

		public CommJobLockingProTrac(JobRequestData initData, NetCommWrapper commServer, DtmContext context, InstanceVariables devData, Parameters parList, Transactions transactionsList, TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.lockingProTrac;
			state = States.notStarted;
			this.context = context;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			// The root element of SpecificData carries "action", "pin" and "verifyResult"
			// attributes; Int32.Parse throws if action is missing or not numeric, which fails
			// construction.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(initData.SpecificData);
			action = (SilFunctions.Actions)Int32.Parse(doc.DocumentElement.GetAttribute("action"));
			pin = DtmMethodsBase.IntParse(doc.DocumentElement.GetAttribute("pin"));
			// Only the exact string "1" sets verifyResult to true.
			verifyResult = (doc.DocumentElement.GetAttribute("verifyResult") == "1");

			silState = context.OnlineInfo.LockState;

			timeout = new TimeoutCheck(60);
		}

		/*************************************************************/
		protected override void doJob()

		{
			// Cancellation is checked before any state runs and ends the job at once; it does not
			// pass through the doneError case, so progress is not set to 100 here.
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

				/*************************************************************/
				case States.notStarted:
					// The progress steps depend on the current lock state. An unlocked or
					// verificationFailed device gets one 50.0 step; lockedFree gets 5.0 plus 40.0;
					// lockedQualified gets a single 40.0 step keyed to the wait state that will
					// actually run. Any other lock state adds no steps.
					switch (context.OnlineInfo.LockState)
					{
						case DtmContext.DeviceLockStates.unlockedFree:
						case DtmContext.DeviceLockStates.unlockedQualified:
						case DtmContext.DeviceLockStates.verificationFailed:
							progressData.AddStep((int)States.waitLockUnlock, 50.0, dictionary.Text("anon_sId_585"));
							break;
						case DtmContext.DeviceLockStates.lockedFree:
							progressData.AddStep((int)States.waitLockUnlock, 5.0, dictionary.Text("anon_sId_585"));
							progressData.AddStep((int)States.checkAction, 40.0, dictionary.Text("anon_sId_586"));
							break;
						case DtmContext.DeviceLockStates.lockedQualified:
							if (action == SilFunctions.Actions.verificationFailed)
								progressData.AddStep((int)States.waitingVerifyFail, 40.0, dictionary.Text("anon_sId_588"));
							else
								progressData.AddStep((int)States.checkAction, 40.0, dictionary.Text("anon_sId_587"));
							break;
					}
					// The verificationFailed action skips the PIN download and goes straight to
					// writing parameter 211.
					if (action == SilFunctions.Actions.verificationFailed)
						state = States.verifyFail;
					else
						state = States.checkPin;
					break;

				/*************************************************************/
				case States.checkPin:
					// Writes to parameter 212 with an index that depends on the current lock
					// state: 2 for unlockedQualified or verificationFailed, 0 for unlockedFree or
					// lockedFree, and 1 for lockedQualified, which sends "1" instead of the PIN. A
					// lock state not listed adds no parameter.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					switch (context.OnlineInfo.LockState)
					{
						case DtmContext.DeviceLockStates.unlockedQualified:
						case DtmContext.DeviceLockStates.verificationFailed:
							comm.AddParameter(1, 212, true, IndexBytes("2"));
							comm.SetData(1, pin);
							break;
						case DtmContext.DeviceLockStates.unlockedFree:
						case DtmContext.DeviceLockStates.lockedFree:
							comm.AddParameter(1, 212, true, IndexBytes("0"));
							comm.SetData(1, pin);
							break;
						case DtmContext.DeviceLockStates.lockedQualified:
							comm.AddParameter(1, 212, true, IndexBytes("1"));
							comm.SetData(1, "1");
							break;
					}
					state = States.waitLockUnlock;
					break;

				/*************************************************************/
				case States.waitLockUnlock:
					// The state value is the step key passed to AddStep, so the packet's own
					// progress is scaled into that step's share.
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					// PollAsync returns false while the packet is still busy; the state is left
					// unchanged so the next doJob call polls again.
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
							state = States.initAction;
						else
						{
							lastError = dictionary.Text("anon_sId_270");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.initAction:
					// Reads parameter 211 index 0 to learn whether the device has finished the
					// action, and restarts the timeout so the polling window is measured from
					// here.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(1, 211, true, IndexBytes("0"));
					timeout = new TimeoutCheck(60);
					state = States.checkAction;
					break;

				/*************************************************************/
				case States.checkAction:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// A value of 4 keeps polling; any other value counts as finished and
							// is mapped to a lock state, with the ApprovalSil variable as a second
							// input.
							if (comm.GetDataInt(1) != 4)
							{ //action completed
								ProTracFunctions fct = new ProTracFunctions();
								DtmContext.DeviceLockStates designatedSilState = fct.MappingDeviceLockStatesToP3(comm.GetDataInt(1), devData.GetVariable("ApprovalSil").ValueInt);

								// If the mapped state equals the state before the action, the
								// device did not change and the job fails with text 7808.
								if (context.OnlineInfo.LockState == designatedSilState)
								{
									lastError = dictionary.Text("7808");
									state = States.doneError;
								}
								else
								{
									// Only a lockedQualified result needs the verification data
									// loaded; the other listed results go straight to rereading
									// the state.
									switch (designatedSilState)
									{
										case DtmContext.DeviceLockStates.unlockedFree:
										case DtmContext.DeviceLockStates.unlockedQualified:
										case DtmContext.DeviceLockStates.lockedFree:
										case DtmContext.DeviceLockStates.verificationFailed:
											actionSuccessful = true;
											state = States.reloadState;
											break;
										case DtmContext.DeviceLockStates.lockedQualified:
											actionSuccessful = true;
											state = States.loadStringConstant;
											break;
									}
								}
							}
							else
							{ //go on polling
								// Timeout expiry reports the same text as an unchanged state.
								if (timeout.TimeOver)
								{
									lastError = dictionary.Text("7808");
									state = States.doneError;
								}
								else
								{
									// Each round polls a new packet; the finished one is dropped.
									comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
									comm.AddParameter(1, 211, true, IndexBytes("0"));
								}
							}
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.loadStringConstant:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(1, 201, true, IndexBytes("0"));
					state = States.waitLoadStringConstant;
					break;

				/*************************************************************/
				case States.waitLoadStringConstant:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// Kept only for GetSpecificData (VerifySilConstant).
							verificationStringConstant = comm.GetDataString(1);
							state = States.setLanguage;
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.setLanguage:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 227, true, IndexBytes("0"));
					// German (LCID 1031) sends "49"; every other UI language sends "44".
					if (dictionary.CurrentLanguage.LocaleId == 1031)
						comm.SetData(1, "49");
					else
						comm.SetData(1, "44");
					state = States.waitSetLanguage;
					break;

				/*************************************************************/
				case States.waitSetLanguage:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// Once the language write succeeds, one packet reads both the text
							// count (200, index 3) and the serial number (201, index 1).
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							comm.AddParameter(1, 200, true, IndexBytes("3"));
							comm.AddParameter(2, 201, true, IndexBytes("1"));
							state = States.waitLoadInfo;
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.waitLoadInfo:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// An empty count string becomes 0; any other non-numeric text makes
							// Int32.Parse throw.
							if (comm.GetDataString(1) != "") verificationTextCount = Int32.Parse(comm.GetDataString(1));
							else verificationTextCount = 0;
							verificationSnr = comm.GetDataString(2);
							verificationName = new ArrayList();
							verificationValue = new ArrayList();
							verificationParamId = new ArrayList();
							// With a zero count the text load is skipped and the three lists stay
							// empty.
							if (verificationTextCount == 0)
							{
								actionSuccessful = true;
								state = States.loadInfoNonSil;
							}
							else
								state = States.loadText;
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.loadText:
					// Builds a single packet with three slots per text, so text i and part n use
					// slot j = 3*(i-1)+n. For example, a count of 2 with counters at 1,0 gives
					// indices "1,0,0,3", "1,0,1,3", "1,0,2,3", "2,0,0,3", "2,0,1,3", "2,0,2,3" in
					// slots 0 to 5. The wrap check runs before use, so lowByte is never sent as
					// 255.
					int j = 0;
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					for (int i = 1; i <= verificationTextCount; i++)
					{
						for (int n = 0; n <= 2; n++)
						{
							if (lowByte == 255)
							{
								lowByte = 1;
								highByte++;
							}
							comm.AddParameter(j, 199, true, IndexBytes(lowByte.ToString() + "," + highByte.ToString() + "," + n + ",3"));
							j++;
						}
						lowByte++;
					}
					state = States.waitLoadText;
					break;

				/*************************************************************/
				case States.waitLoadText:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// Reads the slots back in the order they were built: name, value, then
							// parameter id for each text.
							j = 0;
							for (int i = 1; i <= verificationTextCount; i++)
							{
								verificationStringParam = comm.GetDataString(j);
								verificationName.Add(verificationStringParam);
								j++;
								verificationStringValue = comm.GetDataString(j);
								verificationValue.Add(verificationStringValue);
								j++;
								verificationStringParamId = comm.GetDataString(j);
								verificationParamId.Add(verificationStringParamId);
								j++;
							}
							state = States.loadInfoNonSil;
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.loadInfoNonSil:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// The count here is read with GetDataInt, unlike the string parse used for the
					// verification count.
					comm.AddParameter(1, 200, true, IndexBytes("5"));
					state = States.waitLoadInfoNonSil;
					break;

				/*************************************************************/
				case States.waitLoadInfoNonSil:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							nonSilTextCount = comm.GetDataInt(1);
							nonSilName = new ArrayList();
							nonSilValue = new ArrayList();
							nonSilParamId = new ArrayList();
							if (nonSilTextCount == 0)
							{
								actionSuccessful = true;
								state = States.reloadState;
							}
							else
							{
								state = States.loadNonSilText;
							}
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.loadNonSilText:
					// Resets the counters so the non-SIL indices start at 1,0 no matter how far
					// the verification loop advanced them; the last index component is 5 instead
					// of 3.
					lowByte = 1;
					highByte = 0;
					j = 0;
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					for (int i = 1; i <= nonSilTextCount; i++)
					{
						for (int n = 0; n <= 2; n++)
						{
							if (lowByte == 255)
							{
								lowByte = 1;
								highByte++;
							}
							comm.AddParameter(j, 199, true, IndexBytes(lowByte.ToString() + "," + highByte.ToString() + "," + n + ",5"));
							j++;
						}
						lowByte++;
					}
					state = States.waitLoadNonSilText;
					break;

				/*************************************************************/
				case States.waitLoadNonSilText:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							j = 0;
							for (int i = 1; i <= nonSilTextCount; i++)
							{
								nonSilStringParam = comm.GetDataString(j);
								nonSilName.Add(nonSilStringParam);
								j++;
								nonSilStringValue = comm.GetDataString(j);
								nonSilValue.Add(nonSilStringValue);
								j++;
								nonSilStringParamId = comm.GetDataString(j);
								nonSilParamId.Add(nonSilStringParamId);
								j++;
							}
							state = States.reloadState;
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.reloadState:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// Rereads parameter 211 into packet slot 2; the value is mapped with
					// MetScanPrMethods and becomes the reported silState.
					comm.AddParameter(2, 211, true, IndexBytes("0"));
					state = States.waitReloadState;
					break;

				/*************************************************************/
				case States.waitReloadState:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							MetScanPrMethods fctMet = new MetScanPrMethods();
							silState = fctMet.MappingDeviceLockStatesToP3(comm.GetDataInt(2), devData.GetVariable("ApprovalSil").ValueInt);

							switch (silState)
							{
								case DtmContext.DeviceLockStates.lockedQualified:
									// Create the xml string
									XmlDocument envelop = new XmlDocument();
									envelop.LoadXml("<Verification/>");
									envelop.DocumentElement.SetAttribute("Snr", verificationSnr);
									envelop.DocumentElement.SetAttribute("TextCount", verificationTextCount.ToString());
									XmlElement safeElement = envelop.CreateElement("SafeParams");
									envelop.DocumentElement.AppendChild(safeElement);
									safeElement = (XmlElement)envelop.SelectSingleNode("Verification/SafeParams");
									for (int i = 0; i < verificationTextCount; i++)
									{
										XmlElement el = envelop.CreateElement("Id" + i.ToString("000"));
										el.SetAttribute("Id", i.ToString("000"));
										el.SetAttribute("ParamId", verificationParamId[i].ToString());
										el.SetAttribute("Name", verificationName[i].ToString());
										el.SetAttribute("Value", verificationValue[i].ToString());
										safeElement.AppendChild(el);
									}
									safeElement = envelop.CreateElement("NoneSilParams");
									envelop.DocumentElement.AppendChild(safeElement);
									safeElement = (XmlElement)envelop.SelectSingleNode("Verification/NoneSilParams");
									for (int i = 0; i < nonSilTextCount; i++)
									{
										XmlElement el = envelop.CreateElement("Id" + i.ToString("000"));
										el.SetAttribute("Id", i.ToString("000"));
										el.SetAttribute("ParamId", nonSilParamId[i].ToString());
										el.SetAttribute("Name", nonSilName[i].ToString());
										el.SetAttribute("Value", nonSilValue[i].ToString());
										safeElement.AppendChild(el);
									}
									break;
							}
							// Any successful read ends the job as OK, whatever lock state came
							// back.
							state = States.doneOK;
						}
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.verifyFail:
					// The verificationFailed action writes "1" to parameter 211 index 1 and then
					// rereads the state.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 211, true, IndexBytes("1"));
					comm.SetData(1, "1");
					state = States.waitingVerifyFail;
					break;

				/*************************************************************/
				case States.waitingVerifyFail:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							actionSuccessful = true;
							state = States.reloadState;
						}
						else
						{
							// This error path is the only one that appends the packet's own error
							// text.
							lastError = dictionary.Text("104") + ": " + comm.GetErrorText();
							state = States.doneError;
						}
					}
					break;

				/*************************************************************/
				case States.doneError:
					// The final states only mark completion, so a job that reaches doneError or
					// doneOK finishes on the following doJob call.
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;

				/*************************************************************/
				case States.doneOK:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;

			}
		}//doJob

		/*************************************************************/
		public override void Release()

		{
			// Releases only the packet currently held in comm.
			if (comm != null)
				comm.Release();
		}//Release

		/*************************************************************/
		public override void GetSpecificData(ref CommServiceResult res)

		{
			CsrLocking csrLock = new CsrLocking();
			csrLock.Action = action;
			// The branch depends on the status of the last packet; fields not reached during the
			// run keep their defaults (null strings, zero counts).
			if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
			{
				csrLock.Success = actionSuccessful;
				csrLock.State = silState;
				csrLock.VerifySilConstant = verificationStringConstant;
				csrLock.VerifySilCounts = verificationTextCount.ToString();
				csrLock.VerifyCounts = nonSilTextCount.ToString();
				csrLock.DeviceSnr = verificationSnr;
				res.SpecificData = csrLock;
				res.Success = 1;
				// Name and value arrays are filled only for the verification action, and only when
				// waitLoadInfo has created the lists; before that they are null.
				if (action == SilFunctions.Actions.verification)
				{
					if (verificationName != null && verificationValue != null)
					{
						csrLock.VerifyName = new string[verificationName.Count];
						csrLock.VerifyValue = new string[verificationValue.Count];
						csrLock.NoneSilName = new string[nonSilName.Count];
						csrLock.NoneSilValue = new string[nonSilValue.Count];

						// Copying is skipped for empty lists, which leaves the zero-length arrays
						// allocated above.
						if (verificationName.Count > 0 && verificationValue.Count > 0)
						{
							verificationName.CopyTo(csrLock.VerifyName);
							verificationValue.CopyTo(csrLock.VerifyValue);
						}
						if (nonSilName.Count > 0 && nonSilValue.Count > 0)
						{
							nonSilName.CopyTo(csrLock.NoneSilName);
							nonSilValue.CopyTo(csrLock.NoneSilValue);
						}
					}
				}
			}
			else
			{
				csrLock.Success = false;
				res.SpecificData = csrLock;
				// The error info carries the numeric status as a string, together with the last
				// error text.
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
				res.Success = 0;
			}
		}//GetSpecificData

		/*************************************************************/
		public override InstanceVariables GetVariables()

		{
			// Returns the same InstanceVariables object that was passed to the constructor.
			return devData;
		}//GetVariables

		/*************************************************************/
		public override bool VariablesChanged
		{
			get
			{
				// Only LockNow and QualifyNow report changed variables, whether or not the job
				// succeeded.
				return (action == SilFunctions.Actions.LockNow || action == SilFunctions.Actions.QualifyNow);
			}
		}//VariablesChanged

	}//CommJobLockingProTrac
}//namespace
