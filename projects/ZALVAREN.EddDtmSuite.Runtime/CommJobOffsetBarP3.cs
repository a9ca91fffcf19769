/*
 * Runs an offset correction on the device as a state machine that advances one step per doJob
 * call. When online it downloads OffsetCorrectionDirect with value 1, then keeps uploading that
 * parameter until its first byte reads 0. It then uploads OffsetCustomer and, when the constructor
 * found bar revision 3 and ElDif, OffsetStaticPressure in the same packet. Offline, it finishes OK
 * without any transfer. GetSpecificData returns the offsets it read, separated by a semicolon when
 * the static pressure value is included.
 */
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobOffsetBarP3 : CommJob
	{
		private enum States
		{
			notStarted = 0,
			waitingStep1 = 1,
			waitingStep2 = 2,
            loadCorrection = 3,
            waitingLoadCorrection = 4,
			doneOK = 5,
			doneError = 6,
		}

		States state;
		int commStatus;
		ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData;
        ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList;
        Transactions transactionsList;
		DtmContext context;
		CommPacket comm;

		/// <summary>
		/// Filled only in waitingLoadCorrection; otherwise both stay 0 and are reported as such.
		/// </summary>
		float offsetCorrection = 0f;
		float offsetStaticPressurCorrection = 0f;
		/// <summary>
		/// Decided once at construction; it controls both the extra upload and the format of the
		/// result.
		/// </summary>
		bool staticPressureEnabled = false;

		public CommJobOffsetBarP3(JobRequestData initData, NetCommWrapper commServer, Variables.InstanceVariables devData, DeviceDescription.Parameters parList, Transactions transactionsList,
            DtmContext context, Text.TextProvider dictionary)
           : base(initData, commServer, dictionary)
		{
			jobType = JobTypes.offsetCorrectionBarP3;
			state = States.notStarted;
			this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
			this.context = context;

			DtmLibrary.DtmMethodArgument methodArg = new DtmMethodArgument(devData, context, dictionary);
			// The cast throws InvalidCastException if the context's function namespace maps to
			// another functions type.
			DtmLibrary.P3BarFunctions barFunctions = (DtmLibrary.P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(methodArg.Context.FunctionNameSpace);
			if (barFunctions.IsBarRevision3(methodArg) && barFunctions.IsElDif(methodArg))
				staticPressureEnabled = true;
		}

		protected override void doJob()
		{
			if (releaseRequest)  // canceled?
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}

			CommPacket.VvoStructElement[] vvoData;

			switch (state)
			{
				case States.notStarted:
					// Offline jobs go straight to doneOK with commStatus still 0, so
					// GetSpecificData reports an offset of 0.
					if (context.ConnectionState == DtmContext.ConnectionStates.Online)
					{
						Success = true;

						progressData.StartPerc = 0;
						progressData.EndPerc = 100;
						progressData.AddStep(1, 100, dictionary.Text("welsalio_sId_130529_090630"));

						// set a new offset
						comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
						comm.AddParameterG3(1, "OffsetCorrectionDirect", transactionsList, 1, new object[] { (int)1 });
						state = States.waitingStep1;
					}
					else
					{
						state = States.doneOK;
					}
					break;

				case States.waitingStep1:
					// Progress is updated on every call from the packet's own progress, even
					// before the packet is ready.
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())  // command ready?
					{
						commStatus = comm.GetCommStatus();
						// Status 0 moves on to reading the parameter back. Status 1 reports
						// parameter 1's status as "E<n>", and any other status gives a generic
						// text.
						if (commStatus == 0)
						{
							// check the correction status
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							comm.AddParameterG3(1, "OffsetCorrectionDirect", transactionsList, 1, new object[] { });
							state = States.waitingStep2;
						}
						else if (commStatus == 1)
						{
							lastError = dictionary.Text("welsalio_sId_130725_101346") + ": E" + comm.GetParameterStatus(1).ToString();
							state = States.doneError;
						}
						else
						{
							lastError = dictionary.Text("27023");
							state = States.doneError;
						}
					}
					break;

				case States.waitingStep2:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())  // command ready?
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							vvoData = comm.ReadDataStructG3(1);
							// A first byte of 0 ends the wait. Any other value builds a new upload
							// and stays in this state, so the loop repeats until it reads 0 or
							// gets an error status.
							if (vvoData[0].GetDataByte == 0)
							{
                                // get new offset
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameterG3(1, "OffsetCustomer", transactionsList, 1, new object[] { });

                                state = States.waitingLoadCorrection;
								if (staticPressureEnabled)
								{
									// The second parameter goes into slot 2 of the same packet
									// with index 3, so one response carries both offsets.
									comm.AddParameterG3(2, "OffsetStaticPressure", transactionsList, 3, new object[] { });	// offset static pressur correction
									state = States.waitingLoadCorrection;
								}									
							}
							else
							{
								// check again
								comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
								comm.AddParameterG3(1, "OffsetCorrectionDirect", transactionsList, 1, new object[] { });
								state = States.waitingStep2;
							}
						}
						else if (commStatus == 1)
						{
							lastError = dictionary.Text("welsalio_sId_130725_101346") + ": E" + comm.GetParameterStatus(1).ToString();
							state = States.doneError;
						}
						else
						{
							lastError = dictionary.Text("27023");
							state = States.doneError;
						}
					}
					break;

                case States.waitingLoadCorrection:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())  // command ready?
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            vvoData = comm.ReadDataStructG3(1);
                            // Slot 1 holds the customer offset and slot 2, when requested, the
                            // static pressure offset.
                            offsetCorrection = vvoData[0].GetDataFloat;
							if (staticPressureEnabled)
							{
								vvoData = comm.ReadDataStructG3(2);
								offsetStaticPressurCorrection = vvoData[0].GetDataFloat;
							}
                            state = States.doneOK;
                        }
                        else if (commStatus == 1)
                        {
                            // Only parameter 1's status is reported, even when two parameters were
                            // requested.
                            lastError = dictionary.Text("welsalio_sId_130725_101346") + ": E" + comm.GetParameterStatus(1).ToString();
                            state = States.doneError;
                        }
                        else
                        {
                            lastError = dictionary.Text("27023");
                            state = States.doneError;
                        }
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

		/// <summary>
		/// Frees the current packet if there is one; the field is not cleared.
		/// </summary>
		public override void Release()
		{
			if (comm != null)
				comm.Release();
		}


		/// <summary>
		/// The result follows the last commStatus rather than the state. For example, offsets of
		/// 1.5 and −0.2 with static pressure give "1.5;-0.2", with the decimal separator taken from
		/// the current culture.
		/// </summary>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			if (commStatus == 0)
			{
				if (staticPressureEnabled)
					res.SpecificData = offsetCorrection.ToString() + ";" + offsetStaticPressurCorrection.ToString();
				else
					res.SpecificData = offsetCorrection.ToString();
			}
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}
	}
}
