/*
 * Runs a measuring point test on a Met controller by writing 1 to an action item and polling that
 * item until the device sets it back to 0. The constructor turns the request's id, blockNr and
 * blockSel attributes into the action index. doJob is a state machine called repeatedly that sends
 * the write, then alternates read requests and replies until the item reads 0, an error status
 * arrives or 120 seconds have passed since the write was accepted. GetSpecificData returns an
 * empty string on success and the status with lastError otherwise.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Measuring point test of the Met controllers (EventTestMet, EventTestMetDelayed): starts
	/// the device action the request names, as the action path of CommJobResetPlics does, by
	/// writing 1 to the action item (id, blockNr, blockSel) and polling it until the device
	/// reports 0. Nothing is read back. Request &lt;... id=".." blockNr=".." blockSel=".."/&gt;.
	/// </summary>
	public class CommJobEventTestMet : CommJob
	{
		private enum States
		{
			notStarted,
			waitStart,
			readAction,
			waitReadAction,
			doneOK,
			doneError
		}

		private States state;
		private int commStatus;
		private CommPacket comm;
		private DtmContext context;
		private InstanceVariables devData;
		private string actionIndex;
		/// <summary>
		/// Deadline for the polling, set once when the start write is accepted.
		/// </summary>
		private DateTime timeoutTime;

		public CommJobEventTestMet(JobRequestData initData, NetCommWrapper commServer, DtmContext context, InstanceVariables devData,
			Parameters parList, Transactions transactionsList, TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = JobTypes.eventTestMet;
			state = States.notStarted;
			this.context = context;
			this.devData = devData;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(initData.SpecificData);
			XmlElement e = doc.DocumentElement;
			// Missing attributes read as empty strings; e.g. id="12" blockNr="0" blockSel="3"
			// gives "12,0,3", which is passed through IndexBytes for the write and for every read.
			actionIndex = string.Format("{0},{1},{2}", e.GetAttribute("id"), e.GetAttribute("blockNr"), e.GetAttribute("blockSel"));
		}

		protected override void doJob()
		{
			// A cancel ends the job at once, without the final progress report that the done
			// states send.
			if (releaseRequest)
			{
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}

			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					progressData.AddStep((int)States.waitStart, 50, dictionary.Text("3361"));
					progressData.AddStep((int)States.waitReadAction, 50, dictionary.Text("3361"));
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, (int)ParListAddresses.ActionItem, true, IndexBytes(actionIndex));
					comm.SetData(1, "1");
					state = States.waitStart;
					break;

				case States.waitStart:
					// The write step follows the packet's own progress; the read step is set to
					// full on each reply.
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// The 120 seconds count from the accepted write, not from the start of
							// the job.
							timeoutTime = DateTime.Now.AddSeconds(120.0);
							state = States.readAction;
						}
						else
						{
							lastError = "E" + commStatus + "\n" + comm.GetErrorText();
							state = States.doneError;
						}
					}
					break;

				case States.readAction:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(1, (int)ParListAddresses.ActionItem, true, IndexBytes(actionIndex));
					state = States.waitReadAction;
					break;

				case States.waitReadAction:
					if (comm.PollAsync())
					{
						progress = progressData.GetProgressInfo((int)state, 1.0, jobType);
						commStatus = comm.GetCommStatus();
						if (commStatus != (int)NetCommWrapper.VVOCommState.OK)
						{
							lastError = "E" + commStatus + "\n" + comm.GetErrorText();
							state = States.doneError;
						}
						// The device clears the action item when the test has run.
						else if (comm.GetDataString(1) == "0")
							state = States.doneOK;
						else if (DateTime.Now > timeoutTime)
						{
							// Reached when the item is not yet 0 and the deadline has passed; a
							// reply arriving just before the deadline still triggers another read.
							lastError = dictionary.Text("3417");
							state = States.doneError;
						}
						else
							state = States.readAction;
					}
					break;

				case States.doneOK:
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

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Success needs both the flag and an OK status from the last reply.
			if (commStatus == (int)NetCommWrapper.VVOCommState.OK && Success)
				res.SpecificData = "";
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override void Release()
		{
			if (comm != null)
				comm.Release();
		}
	}
}
