/*
 * Runs a count rate collection on the device as a state machine. doJob moves it one step per call,
 * and each waiting state polls the pending packet until it is answered. A normal run writes the
 * collect time if one is given, starts the collection and polls status, remaining time and rate
 * until the device reports it finished. It then reads the final rate, collect time and optional
 * speed into the request element. A dynamic run waits for a start request, polls until a stop
 * request, stops the device and reports the elapsed seconds. SetJobParameter only sets flags,
 * which doJob acts on at its next call.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// ProTrac count rate collection for the calibration assistant (GetCounts, GetCountsDynamic).
	/// Request &lt;DataCollect PageName=".." [Period="s"]/&gt;; the result is the request element
	/// with CollectedCounts (ct/s), Period (s), Speed and, on a device error, MgcError="true".
	/// The device collection uses the parameters of CommJobVaporCalculate and
	/// CommJobStandardization: 179 (20,0) collect time, 180 (7,32) collect action (1 start,
	/// 2 finished), 180 (4,32) cancel, 178 (34,16) remaining time, 176 (11,16,240) count rate.
	/// The dynamic page (CalibrationGetCountsDynamic) starts and stops the collection itself
	/// through SetJobParameter (StartMeasurenment / StopMeasurenment); Action="Cancel" cancels.
	/// </summary>
	public class CommJobDataCollect : CommJob
	{
		private enum States
		{
			notStarted,
			waitStartRequest,
			setTime,
			waitSetTime,
			start,
			waitStart,
			readStatus,
			waitReadStatus,
			stop,
			waitStop,
			readResult,
			waitReadResult,
			cancel,
			waitCancel,
			doneOK,
			doneError
		}

		private States state;
		/// <summary>
		/// Set to 0 after each successful answer. GetSpecificData returns the XML only while it is
		/// 0.
		/// </summary>
		private int commStatus;
		/// <summary>
		/// Packet in flight. Every sending state replaces it, and the following waiting state polls
		/// it.
		/// </summary>
		private CommPacket comm;
		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;
		private DtmContext context;
		private string subAdr;
		/// <summary>
		/// Request document. Results are written onto its root, and its whole XML is returned.
		/// </summary>
		private XmlDocument xmlDoc;
		private bool dynamicMode;
		private bool startRequest;
		private bool stopRequest;
		private bool cancelRequest;
		/// <summary>
		/// Seconds as given in the request, or empty if none. The stop step overwrites it with the
		/// measured seconds.
		/// </summary>
		private string period;
		private DateTime started;
		/// <summary>
		/// Checked only in normal mode.
		/// </summary>
		private DateTime timeOut;
		/// <summary>
		/// True when the result packet carries the speed parameter under key 3.
		/// </summary>
		private bool speedRead;

		public CommJobDataCollect(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList,
			Transactions transactionsList, TextProvider dictionary, string subAdr, DtmContext context)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.dataCollect;
			state = States.notStarted;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			this.subAdr = subAdr;
			xmlDoc = new XmlDocument();
			// Malformed request data makes LoadXml throw here, so the job is never created.
			xmlDoc.LoadXml(initData.SpecificData);
			dynamicMode = xmlDoc.DocumentElement.GetAttribute("PageName") == "CalibrationGetCountsDynamic";
			period = xmlDoc.DocumentElement.GetAttribute("Period");
		}

		public override void SetJobParameter(string jobParameterXml)
		{
			if (jobParameterXml == null || jobParameterXml == "") return;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(jobParameterXml);
			// DtmBo hands the data to every queued job; only DataCollect elements are meant here.
			if (doc.DocumentElement.Name != "DataCollect") return;
			// Flags are only ever set here. doJob clears cancelRequest when it acts on it, while
			// startRequest and stopRequest stay set for the job's lifetime.
			if (doc.DocumentElement.GetAttribute("Action") == "Cancel") cancelRequest = true;
			if (doc.DocumentElement.GetAttribute("StartMeasurenment") == "1") startRequest = true;
			if (doc.DocumentElement.GetAttribute("StopMeasurenment") == "1") stopRequest = true;
		}

		private CommPacket newPacket(NetCommWrapper.Command command)
		{
			CommPacket packet = commServer.NewCommPacket(command);
			if (subAdr != "") packet.SetSubAddr(subAdr);
			return packet;
		}

		private bool answered()
		{
			// Returns true only for a finished poll with status 0. A finished poll with any other
			// status records "E" plus the status and the error text, then moves to doneError.
			// Callers change state only on true, so that doneError stands.
			if (!comm.PollAsync()) return false;
			commStatus = comm.GetCommStatus();
			if (commStatus == 0) return true;
			lastError = "E" + commStatus + "\n" + comm.GetErrorText();
			state = States.doneError;
			return false;
		}

		protected override void doJob()
		{
			// A release ends the job at once without stepping the state machine.
			if (releaseRequest)
			{
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}
			// A cancel replaces whatever is pending by the device's cancel write.
			if (cancelRequest && state != States.waitCancel && state != States.doneError && state != States.doneOK)
			{
				// Cleared so that the cancel write is sent once. A cancel that arrives in
				// waitCancel or after the end stays set but changes nothing.
				cancelRequest = false;
				state = States.cancel;
			}

			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					// One progress step keyed on waitReadStatus; its fraction comes from each
					// status read.
					progressData.AddStep((int)States.waitReadStatus, 100, dictionary.Text("tom_sId_297"));
					state = dynamicMode ? States.waitStartRequest : States.setTime;
					break;

				case States.waitStartRequest:
					// Waits until SetJobParameter sets startRequest. The dynamic run never writes
					// the collect time.
					if (startRequest) state = States.start;
					break;

				case States.setTime:
					// Without Period the device keeps its own collect time.
					if (period == "")
					{
						state = States.start;
						break;
					}
					comm = newPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 179, true, IndexBytes("20,0"));
					comm.SetData(1, period);
					state = States.waitSetTime;
					break;

				case States.waitSetTime:
					if (answered()) state = States.start;
					break;

				case States.start:
					comm = newPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 180, true, IndexBytes("7,32"));
					comm.SetData(1, "1");
					// started is also the base for the elapsed time in the stop step. With Period
					// "30" the time limit is 30 + 60 = 90 s after the start; without Period it is
					// 120 + 60 = 180 s.
					started = DateTime.Now;
					// Collect time plus a minute, as the standardization allows.
					timeOut = started.AddSeconds((period == "" ? 120 : DtmMethodsBase.DoubleParse(period)) + 60);
					state = States.waitStart;
					break;

				case States.waitStart:
					if (answered()) state = States.readStatus;
					break;

				case States.readStatus:
					// Checked before each status read, so a stop request ends polling at the next
					// round.
					if (dynamicMode && stopRequest)
					{
						state = States.stop;
						break;
					}
					comm = newPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(1, 180, true, IndexBytes("7,32"));
					comm.AddParameter(2, 178, true, IndexBytes("34,16"));
					comm.AddParameter(3, 176, true, IndexBytes("11,16,240"));
					state = States.waitReadStatus;
					break;

				case States.waitReadStatus:
					if (answered())
					{
						int status = comm.GetDataInt(1);
						double remaining = comm.GetDataInt(2);
						double rate = comm.GetDataFloat(3);
						double total = period == "" ? 120 : DtmMethodsBase.DoubleParse(period);
						// total is the collect time, or 120 s without Period. With 30 s and 12
						// remaining the fraction is (30 - 12) / 30 = 0.6, and negative fractions
						// become 0. The dynamic run has no known end and always shows a half.
						progress = progressData.GetProgressInfo((int)state, dynamicMode ? 0.5 : Math.Max(0, (total - remaining) / total), jobType);
						progress.Message = dictionary.Text("tom_sId_297") + " (" + dictionary.Text("7780") + ": " + remaining.ToString("0") + "s "
							+ dictionary.Text("tom_sId_647") + ": " + rate.ToString("0") + "ct/s)";
						if (status > 2)
						{
							// The device reports a failed collection.
							xmlDoc.DocumentElement.SetAttribute("MgcError", "true");
							// commStatus is still 0, so the request XML with MgcError is returned
							// as a success.
							state = States.doneOK;
						}
						else if (status == 2)
							state = States.readResult;
						else if (!dynamicMode && DateTime.Now > timeOut)
							state = States.cancel;
						else
							state = States.readStatus;
					}
					break;

				case States.stop:
					// The dynamic measurement ends when the user stops it.
					comm = newPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 180, true, IndexBytes("4,32"));
					comm.SetData(1, "1");
					// Whole seconds since the start write, with the fraction dropped (95.7 s gives
					// "95"). This is reported as Period.
					period = ((int)(DateTime.Now - started).TotalSeconds).ToString();
					state = States.waitStop;
					break;

				case States.waitStop:
					if (answered()) state = States.readResult;
					break;

				case States.readResult:
					comm = newPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(1, 176, true, IndexBytes("11,16,240"));
					comm.AddParameter(2, 179, true, IndexBytes("20,0"));
					// Speed is added as key 3, after the rate and the collect time.
					speedRead = addSpeed(3);
					state = States.waitReadResult;
					break;

				case States.waitReadResult:
					if (comm.PollAsync())
					{
						// Polled directly instead of through answered(), so status 1 passes as
						// long as parameter 1 was read. commStatus is then reset to 0 so that
						// GetSpecificData returns the XML.
						commStatus = comm.GetCommStatus();
						// Speed is optional; the count rate has to be there.
						if (commStatus > 1 || comm.GetParameterStatus(1) != 0)
						{
							lastError = "E" + commStatus + "\n" + comm.GetErrorText();
							state = States.doneError;
							break;
						}
						commStatus = 0;
						XmlElement result = xmlDoc.DocumentElement;
						// Number text uses the current culture's format.
						result.SetAttribute("CollectedCounts", comm.GetDataFloat(1).ToString());
						// The dynamic run reports its measured seconds; the normal run reports the
						// collect time read back from the device.
						result.SetAttribute("Period", dynamicMode ? period : comm.GetDataInt(2).ToString());
						if (speedRead && comm.GetParameterStatus(3) == 0)
							result.SetAttribute("Speed", comm.GetDataFloat(3).ToString());
						state = States.doneOK;
					}
					break;

				case States.cancel:
					comm = newPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 180, true, IndexBytes("4,32"));
					comm.SetData(1, "1");
					state = States.waitCancel;
					break;

				case States.waitCancel:
					// The status of the cancel write is not checked.
					if (comm.PollAsync())
					{
						lastError = "Canceled";
						// Also reached after a timeout in normal mode, not only on request.
						Canceled = true;
						state = States.doneError;
					}
					break;

				case States.doneOK:
					// Both end states report 100 and end the job; Success tells them apart.
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;

				case States.doneError:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;
			}
		}

		/// <summary>Process speed (ProcessSpeed) through its transaction, if described.</summary>
		private bool addSpeed(int key)
		{
			// Returns false and adds nothing when ProcessSpeed is not a parameter or its
			// transaction is not a VvoTransaction.
			Parameter par = parList.Items.GetItemByName("ProcessSpeed");
			VvoTransaction tx = par == null ? null : transactionsList.Items.GetItemByName(par.TransactionName) as VvoTransaction;
			if (tx == null) return false;
			int[] index = new int[tx.IndexList.Length];
			for (int i = 0; i < index.Length; i++)
			{
				VvoIndex ind = tx.IndexList[i];
				// Reference indices are read from the device data with no variable given. Constant
				// indices keep their value, and any other kind gives 0.
				index[i] = ind is VvoIndexRef ? (ind as VvoIndexRef).GetData(null, devData) : ind is VvoIndexConst ? (ind as VvoIndexConst).IndexValue : 0;
			}
			comm.AddParameter(key, tx.Number, tx.Escape == 1, index);
			return true;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Any error status gives the error info instead of the XML.
			if (commStatus == 0)
				res.SpecificData = xmlDoc.InnerXml;
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override InstanceVariables GetVariables()
		{
			return devData;
		}

		public override void Release()
		{
			if (comm != null)
				comm.Release();
		}
	}
}
