/*
 * Runs a device locking action as a step-by-step job. Each doJob call moves a state machine one
 * step: it either builds a communication packet or polls the current one. Depending on the action
 * and the starting lock state, the job either leaves verification mode, or zeroes simulation
 * values, writes a PIN and reads back the lock state. When the device becomes SIL locked, it also
 * loads a string constant, a serial number and up to six verification text triples. Every
 * successful path ends by re-reading the lock state, which GetSpecificData reports along with the
 * loaded data.
 */
using System;
using System.Xml;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using Actions = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SilFunctions.Actions;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Job-class for locking-function service.
	/// </summary>
	public class CommJobLockingMET : CommJob
	{

		// Methods and attributes of this class
		#region "Methods and attributes of this class"

		enum States {notStarted, 
				setSimulation, setSimulationSil, checkPin, waitLockUnlock, 
				checkAction, waitLock, reloadState, waitReloadState, loadStringConstant, 
				waitLoadStringConstant, setLanguage, waitSetLanguage, waitLoadInfo,
				loadText, waitLoadText, verifyFail, waitingVerifyFail, doneOK, doneError
				};
		/// <summary>
		/// Current step of the state machine. Apart from a release request, only doneOK and
		/// doneError set jobDone.
		/// </summary>
		States state;

		Actions		action;
		/// <summary>
		/// lowByte and highByte are the first two index bytes of each text block read in loadText.
		/// lowByte starts at 1 and rises by one per text; at 255 it wraps back to 1 and highByte is
		/// incremented.
		/// </summary>
		int pin, lowByte =1, highByte=0;
		bool verifyResult, actionSuccessful;
		/// <summary>
		/// Shared by setSimuOff and setSimuSilOff. While false, the next call builds its packet;
		/// once true, later calls only poll it. That is why doJob resets it between the two
		/// helpers.
		/// </summary>
		bool StateInitialized = false;
		DtmContext context;
		DtmContext.DeviceLockStates silState;
		InstanceVariables devData;
		Parameters parList;
		Transactions transactionsList;

		/// <summary>
		/// Hold the latest name, value and parameter id read in waitLoadText. The three lists below
		/// are filled in the same order, so index n of each list belongs to the same text.
		/// </summary>
		string	verificationStringParam ="", verificationStringValue="", verificationStringParamId="";
		int		verificationTextCount;
		string	verificationSnr, verificationStringConstant;
		ArrayList verificationName, verificationValue, verificationParamId;

		/// <summary>
		/// Status of the last packet whose result was read. GetSpecificData picks its success
		/// branch on 0, and the field keeps its initial 0 if no status was ever read.
		/// </summary>
		int commStatus;
		CommPacket comm;
		#endregion


		// Constructors & Destructors
		#region "Constructors & Destructors"
		/// <summary>
		/// CommJobLockingMET Constructor
		/// </summary>
		/// <param name="initData">Initialization data received from comm-server</param>
		/// <param name="devData">Instance variables data container</param>
		/// <param name="commServer">SIL commserver wrapper</param>
		public CommJobLockingMET (JobRequestData initData, NetCommWrapper commServer, 
			DtmContext context, InstanceVariables devData, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList,
			ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList,
			TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.lockingMET;
			state = States.notStarted;
			this.context = context;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(initData.SpecificData);
			// GetAttribute returns an empty string for a missing attribute, so a missing or
			// non-numeric action makes int.Parse throw before the job starts.
			action = (Actions)int.Parse(xmlDoc.DocumentElement.GetAttribute("action"));
			pin = DtmMethodsBase.IntParse(xmlDoc.DocumentElement.GetAttribute("pin"));
			verifyResult = xmlDoc.DocumentElement.GetAttribute("verifyResult") == "1";
			// Starting lock state; it is the reported state unless waitReloadState reads a new
			// one.
			silState = context.OnlineInfo.LockState;
		}
		#endregion

		/// <summary>
		/// Called repeatedly to drive the job, performing at most one state step per call. While a
		/// packet is still in progress, the waiting state returns at once and leaves state
		/// unchanged.
		/// </summary>
		protected override void doJob()
		{

			// A release request ends the job as failed from any step, without waiting for the
			// current packet.
			if (releaseRequest)
			{
				state = States.doneError;
				lastError ="Canceled";
				Success = false;
				jobDone = true;
				return;
			}

			// normal state-processing
			switch(state)
			{
				case States.notStarted:
					// first calculate progress automatically 

					switch(context.OnlineInfo.LockState)
					{
						// Progress weights are registered under the number of the waiting state
						// they belong to, which GetProgressInfo later receives. For example,
						// UnderVerification gets 5 for the PIN write and 40 for the read-back.
						case DtmContext.DeviceLockStates.Unlocked:
						case DtmContext.DeviceLockStates.InOperation_SILmode:
						case DtmContext.DeviceLockStates.Locked:
							progressData.AddStep((int)States.waitLockUnlock, 50, dictionary.Text("editor_sId_585"));
							break;
						case DtmContext.DeviceLockStates.UnderVerification:
							progressData.AddStep((int)States.waitLockUnlock, 5, dictionary.Text("editor_sId_585"));
							progressData.AddStep((int)States.checkAction, 40, dictionary.Text("editor_sId_586"));
							break;
						case DtmContext.DeviceLockStates.SILLocked:
							if (action == Actions.ExitVerifyMode)
								progressData.AddStep((int)States.waitingVerifyFail, 40, dictionary.Text("editor_sId_588"));
							else
								progressData.AddStep((int)States.checkAction, 40, dictionary.Text("editor_sId_587"));
							break;
					}
					// Leaving verification mode skips the PIN write. Simulation is switched off
					// only when the device is in Verification, before the unlock PIN is written.
					if (action == Actions.ExitVerifyMode)
						state = States.verifyFail;
					else if (context.OnlineInfo.LockState == DtmContext.DeviceLockStates.UnderVerification)
						state = States.setSimulation;
					else
						state = States.checkPin;
					break;
				case States.setSimulation:	
					// setSimuOff returns false until its packet has been built and then completed,
					// so later doJob calls land here again.
					if (this.setSimuOff())
					{
						// A device with SilDevice equal to 1 needs a second simulation reset
						// through setSimuSilOff; any other device goes straight to the PIN write.
						if (context.OnlineInfo.SilDevice == 1)
							state = States.setSimulationSil;
						else
							state = States.checkPin;
						// Reset so that setSimuSilOff builds its own packet instead of polling the
						// finished one.
						StateInitialized = false;
					}
					break;
				case States.setSimulationSil:	
					if (this.setSimuSilOff())
					{
						state = States.checkPin;
						StateInitialized = false;
					}
					break;
				case States.checkPin:
					// The PIN is written to parameter 4308, with the index byte picked from the
					// current lock state. Unlocked and InOperation_SILmode use "2", and Locked and
					// UnderVerification use "0". SILLocked uses "1" and sends the fixed value "1"
					// instead of the PIN.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					switch(context.OnlineInfo.LockState)
					{
						case DtmContext.DeviceLockStates.Unlocked:
						case DtmContext.DeviceLockStates.InOperation_SILmode:
							comm.AddParameter(1, 4308, true, IndexBytes("2"));
							comm.SetData(1, pin); break;
						case DtmContext.DeviceLockStates.Locked:
						case DtmContext.DeviceLockStates.UnderVerification:
							comm.AddParameter(1, 4308, true, IndexBytes("0"));
							comm.SetData(1, pin); break;
						case DtmContext.DeviceLockStates.SILLocked:
							comm.AddParameter(1, 4308, true, IndexBytes("1"));
							comm.SetData(1, "1"); break;
					}	
					// The packet is only built here; waitLockUnlock polls it on the following
					// calls.
					state = States.waitLockUnlock;
					break;
				case States.waitLockUnlock:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							// The read-back of parameter 4307 is built here but polled in
							// checkAction, so checkAction's progress refers to this upload.
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							comm.AddParameter(1, 4307, true, IndexBytes("0"));
							state = States.checkAction;
						}
						else
						{
							lastError = dictionary.Text("editor_sId_270");
							state = States.doneError;
						}
					}
					break;
				case States.checkAction:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							ProTracFunctions converter = new ProTracFunctions();
							// The read value and the ApprovalSil variable are mapped into a lock
							// state, which is compared with the state at start.
							DtmContext.DeviceLockStates newLockstate = converter.MappingDeviceLockStatesToP3(comm.GetDataInt(1), devData.GetVariable("ApprovalSil").ValueInt);
							if (context.OnlineInfo.LockState == newLockstate)
							{
								lastError = dictionary.Text("7808"); // Entered Pin is wrong
								state = States.doneError;
							}
							else
							{
								// Only a change to SILLocked goes on to load verification data;
								// the other new states go straight to the final lock state read.
								switch(newLockstate)
								{
									case DtmContext.DeviceLockStates.Unlocked: 
									case DtmContext.DeviceLockStates.InOperation_SILmode: 
									case DtmContext.DeviceLockStates.Locked: 
									case DtmContext.DeviceLockStates.UnderVerification: 
										actionSuccessful = true;
										state = States.reloadState;
										break;
									case DtmContext.DeviceLockStates.SILLocked: 
										actionSuccessful = true;
										state = States.loadStringConstant;
										break;
								}
							}
						}
						else
						{
							lastError =  dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;
				case States.loadStringConstant:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(1, 4297, true, IndexBytes("0"));
					state = States.waitLoadStringConstant;
					break;
				case States.waitLoadStringConstant:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							verificationStringConstant = comm.GetDataString(1);
							state = States.setLanguage;
						}
						else
						{
							lastError =  dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;
				case States.setLanguage:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 4323, true, IndexBytes("0"));
					// Locale id 1031 is German; the two strings written to parameter 4323 are used
					// as given.
					if (dictionary.CurrentLanguage.LocaleId == 1031) //germany
						comm.SetData(1, "49");
					else
						comm.SetData(1, "44");
					state = States.waitSetLanguage;
					break;
				case States.waitSetLanguage:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							// Reads, in one packet, parameter 4296 index 3 as the text count and
							// parameter 4297 index 1 as the serial number.
							comm.AddParameter(1, 4296, true, IndexBytes("3"));
							comm.AddParameter(2, 4297, true, IndexBytes("1"));
							state = States.waitLoadInfo;
						}
						else
						{
							lastError =  dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;
				case States.waitLoadInfo:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							// The count arrives as a string, and int.Parse throws if it is not
							// numeric. The lists are created fresh here, so they hold only this
							// read's texts.
							verificationTextCount = int.Parse(comm.GetDataString(1));
							verificationSnr = comm.GetDataString(2);
							verificationName = new ArrayList();
							verificationValue = new ArrayList();
							verificationParamId = new ArrayList();;
							// With no texts the job skips loadText and waitLoadText.
							if (verificationTextCount == 0)
							{
								actionSuccessful = true;
								state = States.reloadState;
							}
							else
								state = States.loadText;
						}
						else
						{
							lastError =  dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;
				case States.loadText:
					int i = 0;
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// The count is capped at 6 and the capped value is kept. waitLoadText, the XML
					// in waitReloadState and GetSpecificData therefore all see at most 6.
					if (verificationTextCount > 6)
						verificationTextCount = 6;
					for (int no = 1; no <= verificationTextCount; no++)
					{
						for (int sub = 0; sub <=2; sub++)
						{
							if (lowByte == 255)
							{
								lowByte =1;
								highByte+=1;
							}
							// Parameter numbers start at 0 here, and each text uses sub-indices 0
							// to 2 of parameter 4295. For example, two texts give entries 0 to 5
							// with "1,0,0,3", "1,0,1,3", "1,0,2,3", "2,0,0,3", "2,0,1,3" and
							// "2,0,2,3".
							comm.AddParameter(i++, 4295, true, IndexBytes(lowByte.ToString() + "," + highByte.ToString() + "," + sub +",3"));
						}
						lowByte+=1;
					}
					state = States.waitLoadText;
					break;
				case States.waitLoadText:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							// Results are read in the order loadText added them. For each text,
							// sub 0 goes to the names, sub 1 to the values and sub 2 to the
							// parameter ids.
							i = 0;
							for (int no = 1; no <= verificationTextCount; no++)
							{
								verificationStringParam = comm.GetDataString(i);
								verificationName.Add(verificationStringParam);
								i++;
								verificationStringValue = comm.GetDataString(i);
								verificationValue.Add(verificationStringValue);
								i++;
								verificationStringParamId = comm.GetDataString(i);
								verificationParamId.Add(verificationStringParamId);
								i++;
							}
							state = States.reloadState;
						}
						else
						{
							lastError =  dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				case States.reloadState:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// This upload uses parameter number 2, so its result is read with
					// GetDataInt(2).
					comm.AddParameter(2, 4307, true, IndexBytes("0"));
					state = States.waitReloadState;
					break;
				case States.waitReloadState:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus ==0)
						{
							MetScanPrMethods converter = new MetScanPrMethods();
							// Maps with MetScanPrMethods, not checkAction's ProTracFunctions. The
							// result becomes the lock state that GetSpecificData reports.
							silState = converter.MappingDeviceLockStatesToP3(comm.GetDataInt(2), devData.GetVariable("ApprovalSil").ValueInt);
							if (silState == DtmContext.DeviceLockStates.SILLocked)
							{
								// For a SIL locked device, a Verification document is built with
								// one SafeParams child per text, named by the zero-padded index;
								// the eighth text becomes Id007. Each list must hold
								// verificationTextCount entries, and with a count of 0 the loop
								// does nothing.
								XmlDocument xmlDoc = new XmlDocument();
								xmlDoc.LoadXml(@"<Verification/>");
								xmlDoc.DocumentElement.SetAttribute("Snr", verificationSnr);
								xmlDoc.DocumentElement.SetAttribute("TextCount", verificationTextCount.ToString());
								XmlElement elem = xmlDoc.CreateElement("SafeParams");
								xmlDoc.DocumentElement.AppendChild(elem);
								elem = (XmlElement)xmlDoc.SelectSingleNode("Verification/SafeParams");
								for(i=0; i<verificationTextCount; i++)
								{
									XmlElement el2 = xmlDoc.CreateElement("Id"+ i.ToString("000"));
									el2.SetAttribute("Id", i.ToString("000"));
									el2.SetAttribute("ParamId", verificationParamId[i].ToString());
									el2.SetAttribute("Name", verificationName[i].ToString());
									el2.SetAttribute("Value", verificationValue[i].ToString());
									elem.AppendChild(el2);
								}
							}
							state = States.doneOK;
						}
						else
						{
							lastError =  dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;
				case States.verifyFail:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					// Leaving verification mode writes "1" to parameter 4307 at index 1, the
					// parameter whose index 0 is read for the lock state.
					comm.AddParameter(1, 4307, true, IndexBytes("1"));
					comm.SetData(1, "1");
					state = States.waitingVerifyFail;
					break;
				case States.waitingVerifyFail:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus ==0)
						{
							actionSuccessful = true;
							state = States.reloadState;
						}
						else
						{
							// Unlike the other failure states, this error message also includes
							// the packet's own error text.
							lastError = dictionary.Text("104") + ": " + comm.GetErrorText();
							state = States.doneError;
						}
					}
					break;
				case States.doneError:
					// Both end states leave state unchanged, so any further call repeats this
					// step.
					progress = new ProgressInfo(jobType, "", 100, false);	// finish job		
					Success = false;
					jobDone = true;
					break;
				case States.doneOK:
					progress = new ProgressInfo(jobType, "", 100, false);	// finish job		
					Success = true;
					jobDone = true;
					break;
			}
		}

		/// <summary>
		/// Zeroes simulation values listed in the dynamic value list through one download of
		/// parameter 75. The first call builds the packet and returns false; later calls poll it
		/// and return true once it completes, without checking its status. The list is rebuilt and
		/// parsed on every call, polling calls included.
		/// </summary>
		private bool setSimuOff()
		{
			bool done = false;
			int cnt =0;

			XmlDocument xmlDocList = new XmlDocument();
			DynValuesMetList allList = new DynValuesMetList(context, devData, parList, dictionary);
			string dynValueList = allList.DynList();
			xmlDocList.LoadXml(dynValueList);
			if (!StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				foreach(XmlNode nDyn in xmlDocList.DocumentElement.SelectNodes("*"))
				{
					if (nDyn.Name.StartsWith("MST_"))
					{
						// The three characters after the prefix must be digits; "MST_012" gives
						// byteNo 12 and index "0,12,2" for MW_phys. A shorter or non-numeric name
						// makes Substring or int.Parse throw.
						int byteNo = int.Parse(nDyn.Name.Substring(4, 3));
						XmlElement el = nDyn.SelectSingleNode("MW_phys") as XmlElement;
						if(el != null)
						{
							// First index bytes 0 to 3 select MW_phys, MW_proz, MW_linproz and
							// MW_skal. These are written whenever the child exists, with no check
							// of simulationEnabled.
							comm.AddParameter(++cnt, 75, true, IndexBytes("0,"+ byteNo.ToString() + ",2"));
							comm.SetData(cnt, 0);
						}
						el = nDyn.SelectSingleNode("MW_proz") as XmlElement;
						if(el != null)
						{
							comm.AddParameter(++cnt, 75, true, IndexBytes("1,"+ byteNo.ToString() + ",2"));
							comm.SetData(cnt, 0);
						}
						el = nDyn.SelectSingleNode("MW_linproz") as XmlElement;
						if(el != null)
						{
							comm.AddParameter(++cnt, 75, true, IndexBytes("2,"+ byteNo.ToString() + ",2"));
							comm.SetData(cnt, 0);
						}
						el = nDyn.SelectSingleNode("MW_skal") as XmlElement;
						if(el != null)
						{
							comm.AddParameter(++cnt, 75, true, IndexBytes("3,"+ byteNo.ToString() + ",2"));
							comm.SetData(cnt, 0);
						}
					}
					if (nDyn.Name.StartsWith("AB_"))
					{
						int byteNo = int.Parse(nDyn.Name.Substring(3, 3));
						XmlElement el = nDyn.SelectSingleNode("MW_phys") as XmlElement;
						// AB_ values are reset only when simulationEnabled is "1". MW_phys and
						// MW_schalt both use first index byte 0, with last byte 3.
						if(el != null && el.GetAttribute("simulationEnabled") == "1")
						{
							comm.AddParameter(++cnt, 75, true, IndexBytes("0,"+ byteNo.ToString() + ",3"));
							comm.SetData(cnt, 0);
						}
						el = nDyn.SelectSingleNode("MW_schalt") as XmlElement;
						if(el != null && el.GetAttribute("simulationEnabled") == "1")
						{
							comm.AddParameter(++cnt, 75, true, IndexBytes("0,"+ byteNo.ToString() + ",3"));
							comm.SetData(cnt, 0);
						}
					}
					if (nDyn.Name.StartsWith("EB_"))
					{
						int byteNo = int.Parse(nDyn.Name.Substring(3, 3));
						XmlElement el = nDyn.SelectSingleNode("MW_schalt") as XmlElement;
						if(el != null && el.GetAttribute("simulationEnabled") == "1")
						{
							// EB_ entries use last index byte 1.
							comm.AddParameter(++cnt, 75, true, IndexBytes("0,"+ byteNo.ToString() + ",1"));
							comm.SetData(cnt, 0);
						}
					}
				}
				StateInitialized = true;
			}
			else if (comm.PollAsync())
				done = true;
			return done;

		}

		/// <summary>
		/// Second simulation reset for SIL devices, using setSimuOff's build-then-poll pattern and
		/// writing 0 to parameter 4171. The index "0,2,2" does not depend on the element, so every
		/// MST_ child with MW_phys adds an identical entry. Once the packet completes, its status
		/// is stored in commStatus.
		/// </summary>
		private bool setSimuSilOff()
		{
			bool done = false;
			int cnt =0;

			XmlDocument xmlDocList = new XmlDocument();
			DynValuesMetList allList = new DynValuesMetList(context, devData, parList, dictionary);
			string dynValueList = allList.DynList();
			xmlDocList.LoadXml(dynValueList);
			if (!StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				foreach(XmlNode nDyn in xmlDocList.DocumentElement.SelectNodes("*"))
				{
					if (nDyn.Name.StartsWith("MST_"))
					{
						XmlElement el = nDyn.SelectSingleNode("MW_phys") as XmlElement;
						if(el != null)
						{
							comm.AddParameter(++cnt, 4171, true, IndexBytes("0,2,2"));
							comm.SetData(cnt, 0);
						}
					}
				}
				StateInitialized = true;
			}
			else if (comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();
				done = true;
			}
			return done;

		}


		/// <summary>
		/// Release Comm ressources
		/// </summary>
		public override void Release()
		{
			// release comm-ressources first if still in process
			if (comm != null)
				comm.Release();
		}


		/// <summary>
		/// Specific information of job needed by other objects (DtmOnlineRuntime)
		/// </summary>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// The branch is chosen by commStatus alone. A wrong PIN leaves commStatus at 0, so the
			// result gets Success 1 while dataOut.Success stays false, because actionSuccessful
			// was never set.
			CsrLocking dataOut = new CsrLocking();
			dataOut.Action = action;
			if (commStatus == 0)
			{
				dataOut.Success = actionSuccessful;
				dataOut.State = silState;

				dataOut.VerifySilConstant = verificationStringConstant;
				dataOut.VerifySilCounts = verificationTextCount.ToString();
				dataOut.DeviceSnr = verificationSnr;

				res.SpecificData = dataOut;
				res.Success = 1;
				// Names and values are only copied for setParametersSil, and only after
				// waitLoadInfo created the lists; with zero texts the arrays stay empty.
				if (action == Actions.setParametersSil && verificationName != null && verificationValue != null)
				{
					dataOut.VerifyName = new string[verificationName.Count];
					dataOut.VerifyValue = new string[verificationValue.Count];

					if (verificationName.Count > 0 && verificationValue.Count > 0)
					{
						verificationName.CopyTo(dataOut.VerifyName);
						verificationValue.CopyTo(dataOut.VerifyValue);
					}
				}
			}
			else
			{
				dataOut.Success = false;
				res.SpecificData = dataOut;
				// Pairs the failing packet status with lastError.
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
				res.Success = 0;

			}
		}

		/// <summary>
		/// Returns the variables specific for this job
		/// </summary>
		public override InstanceVariables GetVariables()
		{
			// Returns the same InstanceVariables object that was passed to the constructor.
			return devData;
		}

		public override bool VariablesChanged
		{
			// True only for the setParametersMET and setParameters actions, whether or not the job
			// succeeded.
			get {return (action == Actions.setParametersMET || action == Actions.setParameters);}
		}
	}
}
