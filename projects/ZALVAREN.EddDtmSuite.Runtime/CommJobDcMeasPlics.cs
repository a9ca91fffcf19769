/*
 * Writes the request's values to the device and reads them back, as a state machine that doJob
 * advances once per call. The constructor works on a copy of the online data. For each request
 * attribute that names both a variable and a parameter with a VvoTransaction, it stores the value
 * and builds one item with its resolved index. send puts all items into one packet: first a
 * download with data, then an upload. After the read, the items write the answers into the copy,
 * which GetVariables returns.
 */
using System;
using System.Collections;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Dielectric constant measurement of the plics (P2) sensors (page DcMeasurement). The request
	/// &lt;DcMeasurement DcLevel=".." DcI2=".."/&gt; (as DielectricCalculateAction builds it) is
	/// written attribute by attribute into the parameters of the same name through their VVO2
	/// transactions; the parameters are then read back into the online data.
	/// </summary>
	public class CommJobDcMeasPlics : CommJob
	{
		private enum States
		{
			notStarted,
			waitWrite,
			read,
			waitRead,
			doneOk,
			doneError
		}

		private States state;
		private int commStatus;
		private CommPacket comm;
		private InstanceVariables onlineData;
		private Parameters parList;
		private Transactions transactionsList;
		private DtmContext context;
		/// <summary>
		/// One item per usable request attribute, numbered by the count of items before it.
		/// </summary>
		private ArrayList items = new ArrayList();

		public CommJobDcMeasPlics(JobRequestData initData, NetCommWrapper commServer, InstanceVariables onlineData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.dcMeasurement;
			state = States.notStarted;
			// A serialize round trip, so values stored here do not touch the caller's online data.
			this.onlineData = InstanceVariables.DeSerialize(onlineData.Serialize());
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;

			// The request values go into the copy of the online data.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(initData.SpecificData);
			foreach (XmlAttribute a in doc.DocumentElement.Attributes)
			{
				InstanceVariable v = this.onlineData.GetVariable(a.Name);
				Parameter par = parList.Items.GetItemByName(a.Name);
				VvoTransaction tx = par == null ? null : transactionsList.Items.GetItemByName(par.TransactionName) as VvoTransaction;
				// Attributes without a variable or a VVO2 transaction are skipped. If none remain,
				// the job fails in its first step.
				if (v == null || tx == null) continue;
				// The value is stored first; the index resolution below receives this variable.
				v.ValueStr = a.Value;
				int[] index = new int[tx.IndexList.Length];
				for (int i = 0; i < index.Length; i++)
				{
					VvoIndex ind = tx.IndexList[i];
					// Constant indices give their value, reference indices are read against the
					// variable and the copy, and other kinds give 0.
					index[i] = ind is VvoIndexRef ? (ind as VvoIndexRef).GetData(v, this.onlineData) : ind is VvoIndexConst ? (ind as VvoIndexConst).IndexValue : 0;
				}
				items.Add(new upDownloadItem(items.Count, tx, index));
			}
		}

		private void send(NetCommWrapper.Command command)
		{
			comm = commServer.NewCommPacket(command);
			foreach (upDownloadItem item in items)
			{
				VvoTransaction tx = (VvoTransaction)item.LinkedTransaction;
				// Both directions list the same parameters in the same order; only the download
				// carries data.
				comm.AddParameter(item.CommIndex, tx.Number, tx.Escape == 1, item.VvoIndex);
				if (command == NetCommWrapper.Command.download)
					item.SetDownloadData(comm, onlineData, parList);
			}
		}

		private bool answered()
		{
			if (!comm.PollAsync()) return false;
			commStatus = comm.GetCommStatus();
			// Only the OK state counts as answered. Any other finished status ends the job in
			// doneError.
			if (commStatus == (int)NetCommWrapper.VVOCommState.OK) return true;
			lastError = "E" + commStatus + "\n" + comm.GetErrorText();
			state = States.doneError;
			return false;
		}

		protected override void doJob()
		{
			if (releaseRequest)
			{
				lastError = "Canceled";
				// The release runs through the doneError case in this same call, so progress and
				// jobDone are set there.
				state = States.doneError;
			}

			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					// Two equal steps, write and read, each filled by the packet's own progress.
					progressData.AddStep((int)States.waitWrite, 50, dictionary.Text("author_sId_69"));
					progressData.AddStep((int)States.waitRead, 50, dictionary.Text("author_sId_69"));
					if (items.Count == 0)
					{
						lastError = "DcMeasurement: no parameter";
						state = States.doneError;
						break;
					}
					send(NetCommWrapper.Command.download);
					state = States.waitWrite;
					break;

				case States.waitWrite:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (answered()) state = States.read;
					break;

				case States.read:
					send(NetCommWrapper.Command.upload);
					state = States.waitRead;
					break;

				case States.waitRead:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (answered())
					{
						// Answers go into the copy of the online data, one item at a time.
						foreach (upDownloadItem item in items)
							item.SetVariables(comm, onlineData, context, dictionary, parList);
						state = States.doneOk;
					}
					break;

				case States.doneOk:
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

		public override InstanceVariables GetVariables()
		{
			return onlineData;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// A success returns no XML; the read values are available only through GetVariables.
			if (Success)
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
