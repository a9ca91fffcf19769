/*
 * Reads or writes a device's modification date as six separate values, year through second, and
 * mirrors it into the instance variable LastModificationDate as an OLE Automation date. The caller
 * invokes DoJob repeatedly, and DoJob acts as a small state machine. On the first call for an
 * operation it builds the comm packet, later calls poll that packet until it completes, and the
 * done state marks the job finished. The constructor picks the upload path for upload and the
 * download path for any other operation. Cancel releases whatever packet is in flight.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Server side class for the comm function Modification Date 
	/// </summary>
	public class SpecialCommFunctionModificationDate : SpecialCommFunctions
	{
		/// <summary>
		/// Each path pairs a build state with a wait state; done is the terminal state that sets
		/// commFunctionState.
		/// </summary>
		enum States {downloadStep1, downloadStep1Wait, uploadStep1, uploadStep1Wait, done};
		private States state;
		private InstanceVariables devData;
		
		
		public SpecialCommFunctionModificationDate (NetCommWrapper commServer, 
													DtmContext context,
													CommFunctionOperations operation,
													InstanceVariables devData,
													Parameters parList,
													Transactions transactionsList) : base (commServer, context, operation)
		{
			// Only upload reads the date from the device; every other operation writes the
			// current time to it.
			if (operation == CommFunctionOperations.upload)
				state = States.uploadStep1;
			else
				state = States.downloadStep1;
				
			this.devData = devData;
		}
		
		
		public override void DoJob()
		{
			switch (state)
			{
				case States.downloadStep1:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					// Items 0 to 5 use command 7 with index bytes "n,0,0" and carry year, month,
					// day, hour, minute and second in that order; the upload path reads the same
					// layout.
					comm.AddParameter(0, 7, true, CommJob.IndexBytes("0,0,0"));
					comm.AddParameter(1, 7, true, CommJob.IndexBytes("1,0,0"));
					comm.AddParameter(2, 7, true, CommJob.IndexBytes("2,0,0"));
					comm.AddParameter(3, 7, true, CommJob.IndexBytes("3,0,0"));
					comm.AddParameter(4, 7, true, CommJob.IndexBytes("4,0,0"));
					comm.AddParameter(5, 7, true, CommJob.IndexBytes("5,0,0"));
					DateTime d = DateTime.Now;
					comm.SetData(0, d.Year.ToString());
					comm.SetData(1, d.Month.ToString());
					comm.SetData(2, d.Day.ToString());
					comm.SetData(3, d.Hour.ToString());
					comm.SetData(4, d.Minute.ToString());
					comm.SetData(5, d.Second.ToString());

					// The local variable is updated as soon as the packet is built, before the
					// device answers, so it holds the sent time whatever the transfer outcome.
					devData.Variables["LastModificationDate"].ValueDbl = d.ToOADate();
					devData.Variables["LastModificationDate"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

					state = States.downloadStep1Wait;
					break;
				
				// modification date
				case States.downloadStep1Wait:
					// PollAsync returns true once the transfer has finished; until then each DoJob
					// call only refreshes progress.
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						state = States.done;
						success = true; // no check for errors because comm function is optional
					}
					break;


				case States.uploadStep1:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(0, 7, true, CommJob.IndexBytes("0,0,0"));
					comm.AddParameter(1, 7, true, CommJob.IndexBytes("1,0,0"));
					comm.AddParameter(2, 7, true, CommJob.IndexBytes("2,0,0"));
					comm.AddParameter(3, 7, true, CommJob.IndexBytes("3,0,0"));
					comm.AddParameter(4, 7, true, CommJob.IndexBytes("4,0,0"));
					comm.AddParameter(5, 7, true, CommJob.IndexBytes("5,0,0"));

					state = States.uploadStep1Wait;
					break;
				
				// modification date
				case States.uploadStep1Wait:
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						// A status of 0 or 1 is treated as a usable reply.
						if((commStatus == 0) || (commStatus == 1))
						{
							DateTime modificationDate;
							try
							{
								// Any combination outside DateTime's range, such as month 0 or day
								// 0, throws and falls to the 1970-01-01 default below.
								modificationDate = new DateTime (comm.GetDataInt(0), comm.GetDataInt(1), comm.GetDataInt(2), 
							                                	comm.GetDataInt(3), comm.GetDataInt(4), comm.GetDataInt(5));
							}
							catch
							{
								modificationDate = new DateTime (1970,1,1);
							}
							devData.Variables["LastModificationDate"].ValueDbl = modificationDate.ToOADate();
							devData.Variables["LastModificationDate"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

							state = States.done;
							success = true;
						}
						else
						{
							state = States.done;
							success = false;
						}
						state = States.done;
						success = true; // no check for errors because comm function is optional
					}
					break;
					
				
				// The caller sees the job finish only on the DoJob call after the one that reached
				// done.
				case States.done:
					commFunctionState = CommJob.JobStates.done;
					break;
			}
		}

		
		
		private void setError()
		{
			state = States.done;
			errorMessage = "E"+comm.GetCommStatus().ToString()+"\n"+comm.GetErrorText();
			success = false;
			commFunctionState = CommJob.JobStates.done;
		}
		
		
		public override void Cancel()
		{
			if (comm != null)
				comm.Release();	
		}
	}
}
