/*
 * Runs a SIL proof test on the device and reports its result byte. doJob advances one state per
 * call: it writes action 1 to the proof-test structure, reads that structure back and repeats the
 * read until its action byte is 0, then reads one byte from the proof-results structure into
 * testResult. Both structure indices come from P3Functions.Vvo3IndexNo for the context's device
 * type. A failed packet stops the job with a text in lastError, and GetSpecificData returns either
 * the test result or that error.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobSilProofTest : CommJob
	{
		private States state = States.notStarted;
		/// <summary>
		/// Status of the last completed packet. GetSpecificData returns testResult when it is 0 and
		/// an error otherwise.
		/// </summary>
		private int commStatus;
	
		private Runtime.Variables.InstanceVariables	devData;
		private Runtime.DeviceDescription.Parameters parList;
		private Runtime.DeviceDescription.Transactions transactionsList;
		private DtmContext context;
		private CommPacket comm;
		/// <summary>
		/// The byte read from the proof-results structure; it stays 0 until waitingStep3 succeeds.
		/// </summary>
		private int testResult;
		private enum States : int{
			notStarted,
			waitingStep1,
			waitingStep2,
			waitingStep3,
			doneOK,
			doneError	}
		
		public CommJobSilProofTest( JobRequestData initData, 
									NetCommWrapper commServer,
			                        Runtime.Variables.InstanceVariables devData,
									Runtime.DeviceDescription.Parameters parList,
									Runtime.DeviceDescription.Transactions transactionsList,
									DtmContext context,
									Text.TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = JobTypes.silProofTest;
			state = States.notStarted;	
			this.devData = devData;
			this.parList= parList;
			this.transactionsList=transactionsList;
			this.context = context;
			this.testResult = 0;
		}

		protected override void doJob()
		{
			if(releaseRequest)
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
			}
			else
			{
				switch(state)
				{

					case States.notStarted:
					Success = true;

					progressData.StartPerc = 0;  //progress start
					progressData.EndPerc = 100;  //progressend
					// A single progress step keyed 1, the value of States.waitingStep1, covering 0
					// to 100 percent.
					progressData.AddStep(1, 100, dictionary.Text("Jonas_sId_121217_085702"));
					
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					int iIndexNo=Runtime.DtmLibrary.P3Functions.Vvo3IndexNo(Runtime.DtmLibrary.P3Functions.Vvo3Struct.vvo4_reps_qSILProofTest,context.DeviceTypeId);
					comm.AddParameterG3(1,iIndexNo);
					// One UBYTE member named action, with value 1, is downloaded to the proof-test
					// structure.
					CommPacket.VvoStructElement[] myStruct1 = 
						{											 
							new CommPacket.VvoStructElement("action","UBYTE", 1)											    											
						};
					comm.SetDataStructG3(1, ref myStruct1);
					state = States.waitingStep1;
					break;

					case States.waitingStep1:
					progress	= progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if( comm.PollAsync() == true )
					{
						commStatus = comm.GetCommStatus();
						if(commStatus == 0)
						{							
							// After the write succeeds, the same structure is read back so its
							// action byte can be watched.
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							int iIndexNo2=Runtime.DtmLibrary.P3Functions.Vvo3IndexNo(Runtime.DtmLibrary.P3Functions.Vvo3Struct.vvo4_reps_qSILProofTest, context.DeviceTypeId);
							comm.AddParameterG3(1, iIndexNo2);							
							state = States.waitingStep2;
						}
						else if( commStatus == 1)
						{//deviceerror
							// Status 1 is a device error. Parameter status 144 gets its own
							// dictionary text; any other status is shown as E followed by the
							// number, so status 5 gives ": E5".
							if (comm.GetParameterStatus(1)==144)
								lastError = dictionary.Text("jonas_sId_248") + ": " + dictionary.Text("Jonas_sId_130417_161620");
							else
								lastError = dictionary.Text("jonas_sId_248") + ": E" + comm.GetParameterStatus(1).ToString();
							state = States.doneError;
						}
						else
						{
							// Any other non-zero status gets a general dictionary error text.
							lastError = dictionary.Text("27023");
							state = States.doneError;
						}
					}
					break;
				
					case States.waitingStep2:
					progress	= progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if( comm.PollAsync() == true )
					{
						commStatus = comm.GetCommStatus();
						if(commStatus == 0)
						{
							CommPacket.VvoStructElement[] myStruct2 = 
								{											 
									new CommPacket.VvoStructElement("action","UBYTE")											    											
								};
							// The layout read back must match the one written: a single UBYTE
							// named action.
							comm.GetDataStructG3(1, ref myStruct2);
							byte b = myStruct2[0].GetDataByte;
							// A value of 0 moves on to the results. Any other value queues the
							// same read again and stays in waitingStep2, so the job loops here
							// until the device reports 0 or a packet fails.
							if (b==0)
							{									
								comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
								int iIndexNo3=Runtime.DtmLibrary.P3Functions.Vvo3IndexNo(Runtime.DtmLibrary.P3Functions.Vvo3Struct.vvo4_reps_qSILProofresults, context.DeviceTypeId);
								comm.AddParameterG3(1, iIndexNo3);							
								state = States.waitingStep3;
							}
							else
							{
								comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
								int iIndexNo2=Runtime.DtmLibrary.P3Functions.Vvo3IndexNo(Runtime.DtmLibrary.P3Functions.Vvo3Struct.vvo4_reps_qSILProofTest, context.DeviceTypeId);
								comm.AddParameterG3(1, iIndexNo2);							
								state = States.waitingStep2;
							}							
						}
						else if( commStatus == 1)
						{//deviceerror
							if (comm.GetParameterStatus(1)==144)
								lastError = dictionary.Text("jonas_sId_248") + ": " + dictionary.Text("Jonas_sId_130417_161620");
							else
								lastError = dictionary.Text("jonas_sId_248") + ": E" + comm.GetParameterStatus(1).ToString();
							state = States.doneError;
						}
						else
						{
							lastError = dictionary.Text("27023") ;
							state = States.doneError;
						}
					}
					break;

					case States.waitingStep3:
					progress	= progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if( comm.PollAsync() == true )
					{
						commStatus = comm.GetCommStatus();
						if(commStatus == 0)
						{
							CommPacket.VvoStructElement[] myStruct3 = 
								{											 
									new CommPacket.VvoStructElement("action","UBYTE")											    											
								};
							comm.GetDataStructG3(1, ref myStruct3);
							// The first byte of the results structure becomes the job result.
							testResult = myStruct3[0].GetDataByte;							
							state = States.doneOK;
						}
						else if( commStatus == 1)
						{//deviceerror
							if (comm.GetParameterStatus(1)==144)
								lastError = dictionary.Text("jonas_sId_248") + ": " + dictionary.Text("Jonas_sId_130417_161620");
							else
								lastError = dictionary.Text("jonas_sId_248") + ": E" + comm.GetParameterStatus(1).ToString();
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

				// Every error path ends here with Success set to false.
				case States.doneError:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;
				}			
			}
		}

		
		public override void Release()
		{
			if( comm != null ) comm.Release();
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// The result is sent as decimal text, so a byte of 3 gives "3". With a failure status,
			// only ErrInfo is set.
			if( commStatus == 0 ) res.SpecificData = testResult.ToString();
			else res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}
    


	}
}
