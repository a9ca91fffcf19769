/*
 * Performs a plics offset correction: it reads the current offset and the measured distance from
 * the device in one upload, computes the new offset from the distance entered in the request,
 * writes it back and mirrors it into devData. addParameter finds each value's VVO2 transaction
 * through the parameter list and the transactions loaded at start, and builds its index from
 * devData. failed checks the status of each finished packet, and GetSpecificData reports the
 * offset read before the write.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// plics (P2) offset correction: reads the measured distance ("Distance") and the device
	/// offset ("Offset") through their transactions in the parameter description, writes
	/// Offset = entered distance - measured distance + old offset (as CommJobOffsetP3 does) and
	/// keeps the new value in the data. The request data is the entered distance in metres.
	/// </summary>
	public class CommJobOffsetP2 : CommJob
	{
		private enum States
		{
			notStarted,
			waitRead,
			waitWrite,
			doneOk,
			doneError
		}

		private States state;
		private int commStatus;
		private CommPacket comm;
		private InstanceVariables devData;
		private DtmContext context;
		private Parameters parList;
		private Transactions transactionsList;
		/// <summary>
		/// Parsed once in the constructor from the request data through DtmMethodsBase.DoubleParse.
		/// </summary>
		private double enteredDistance;
		/// <summary>
		/// Offset read from the device before the write; GetSpecificData returns it.
		/// </summary>
		private double oldOffset;
		private double newOffset;

		public CommJobOffsetP2(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, Parameters parList, TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.offsetCorrection;
			state = States.notStarted;
			this.devData = devData;
			this.context = context;
			this.parList = parList;
			enteredDistance = DtmMethodsBase.DoubleParse(initData.SpecificData);
		}

		/// <summary>Adds the VVO2 transaction of a described parameter; false when it has none.</summary>
		private bool addParameter(int key, string name)
		{
			Parameter par = parList.Items.GetItemByName(name);
			VvoTransaction tx = par == null ? null : transactionsList.Items.GetItemByName(par.TransactionName) as VvoTransaction;
			if (tx == null)
			{
				lastError = name + ": no transaction";
				return false;
			}
			int[] index = new int[tx.IndexList.Length];
			for (int i = 0; i < index.Length; i++)
			{
				VvoIndex ind = tx.IndexList[i];
				// Each index entry is resolved from devData for a reference, taken as is for a
				// constant, and 0 for any other kind.
				index[i] = ind is VvoIndexRef ? (ind as VvoIndexRef).GetData(null, devData) : ind is VvoIndexConst ? (ind as VvoIndexConst).IndexValue : 0;
			}
			comm.AddParameter(key, tx.Number, tx.Escape == 1, index);
			return true;
		}

		private bool failed()
		{
			commStatus = comm.GetCommStatus();
			// Status 0 counts as success; any other value ends the job with an error.
			if (commStatus == 0) return false;
			lastError = dictionary.Text("104");
			state = States.doneError;
			return true;
		}

		protected override void doJob()
		{
			if (releaseRequest)
			{
				lastError = "Canceled";
				state = States.doneError;
			}

			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					progressData.AddStep((int)States.waitRead, 50, dictionary.Text("author3_sId_2"));
					progressData.AddStep((int)States.waitWrite, 50, dictionary.Text("author3_sId_2"));
					// The field is set only here, before addParameter first needs it.
					transactionsList = VariableHandling.LoadTransactionData(context.DeviceTypeId, context);
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// Both values go into one upload packet, Offset as key 1 and Distance as key
					// 2; a missing transaction for either ends the job with lastError naming it.
					state = addParameter(1, "Offset") && addParameter(2, "Distance") ? States.waitRead : States.doneError;
					break;

				case States.waitRead:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					// Because of the short-circuit, the status is read only after the reply has
					// arrived.
					if (comm.PollAsync() && !failed())
					{
						oldOffset = comm.GetDataFloat(1);
						double distance = comm.GetDataFloat(2);
						// Example: entered 5.0 m, measured 4.8 m and old offset 0.1 m give 5.0 -
						// 4.8 + 0.1 = 0.3 m.
						newOffset = enteredDistance - distance + oldOffset;
						comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
						// The same lookup already succeeded for the read, so its result is not
						// checked here.
						addParameter(1, "Offset");
						// The device takes a single-precision float, so the written value is
						// rounded to Single while devData keeps the double.
						comm.SetData(1, (Single)newOffset);
						state = States.waitWrite;
					}
					break;

				case States.waitWrite:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync() && !failed())
					{
						InstanceVariable offset = devData.GetVariable("Offset");
						if (offset != null)
						{
							offset.ValueDbl = newOffset;
							// The status marks the variable as loaded; a missing Offset variable
							// is skipped and the job still succeeds.
							offset.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						}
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
			return devData;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			if (Success)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<OffsetCorrection/>");
				// Invariant culture keeps a dot as the decimal separator, e.g. "0.1", whatever the
				// user's locale.
				doc.DocumentElement.SetAttribute("oldOffset", oldOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
				res.SpecificData = doc.InnerXml;
			}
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
