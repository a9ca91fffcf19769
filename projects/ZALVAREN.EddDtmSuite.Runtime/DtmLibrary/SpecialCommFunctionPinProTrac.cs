/*
 * Sends a PIN to the device, then triggers a device action and watches it. DoJob first downloads
 * the Pin variable's string as command 138, then writes 1 to command 137, and after that reads
 * command 137 back until the value is 0. A non-zero comm status at any step ends the job without
 * success. The caller sees completion only on the call that finds the done state.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Server side class for the comm function PIN ProTrac 
	/// </summary>
	public class SpecialCommFunctionPinProTrac : SpecialCommFunctions
	{
		enum States {downloadStep1, downloadStep1Wait, downloadStepActionStart, downloadStepActionStartWait, downloadStepActionEndWait, done};
		private States state;
		private InstanceVariables devData;
		
		
		public SpecialCommFunctionPinProTrac (NetCommWrapper commServer, 
													DtmContext context,
													CommFunctionOperations operation,
													InstanceVariables devData,
													Parameters parList,
													Transactions transactionsList) : base (commServer, context, operation)
		{
			// Only the download path exists, so the operation argument does not change the
			// starting state.
			state = States.downloadStep1;
			this.devData = devData;
		}
		
		
		public override void DoJob()
		{
			switch (state)
			{
				case States.downloadStep1:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(0, 138, true, CommJob.IndexBytes("2,4"));
					comm.SetData(0, devData.GetVariable("Pin").ValueStr);

					state = States.downloadStep1Wait;
					break;
				
				case States.downloadStep1Wait:
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
							state = States.downloadStepActionStart;
						else
						{
							state = States.done;
							success = false;
						}
					}
					break;

				case States.downloadStepActionStart:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(0, 137, true, CommJob.IndexBytes("2,2"));
					// Writing 1 to this item starts the action; its end is detected by reading the
					// same item back.
					comm.SetData(0, 1);

					state = States.downloadStepActionStartWait;
					break;
				
				
				case States.downloadStepActionStartWait:
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							// The upload packet for the same command and index replaces the write
							// packet here, so the next state polls the read.
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							comm.AddParameter(0, 137, true, CommJob.IndexBytes("2,2"));
							state = States.downloadStepActionEndWait;
						}
						else
						{
							state = States.done;
							success = false;
						}
					}
					break;
					
				case States.downloadStepActionEndWait:
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							// A read-back of 0 ends the job with success; any other value sends it
							// back to downloadStepActionStartWait to poll again.
							if(comm.GetDataInt(0) == 0)
							{
								state = States.done;
								success = true;
							}
							else
							{
								state = States.downloadStepActionStartWait;
							}
						}
						else
						{
							state = States.done;
							success = false;
						}
					}
					break;

				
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
