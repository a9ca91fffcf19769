/*
 * Runs a two-point output current calibration as a state machine that the base class advances by
 * calling doJob repeatedly, one state per call. Request states release the previous CommPacket and
 * build a new download or upload packet. The matching response states poll that packet with
 * PollAsync and store its status in commStatus, then either move on or end the job through
 * SetErrorStat. Between steps the job parks in waitForUserInput, where actions delivered as XML
 * through SetJobParameter choose the next step. After the final step the output current is read in
 * a loop until an end or cancel action arrives.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{	
	/// <summary>
	/// Two-point output current calibration driven by actions passed in through SetJobParameter.
	/// Between steps the job waits in waitForUserInput.
	/// </summary>
	public class CommJobCurrentCalibrationP2 :  CommJob
	{
		/// <summary>
		/// Exactly one case of doJob runs per call, so this value decides what the next call does.
		/// Its integer value is also passed as the progress step id.
		/// </summary>
		private States state;
		/// <summary>
		/// Holds the single packet in flight. Each request state releases it before replacing it,
		/// and Release frees it when the job is dropped.
		/// </summary>
		private CommPacket comm;
		private InstanceVariables devData;
		private Parameters parList;
		private DtmContext context;
		/// <summary>
		/// Status of the last completed poll. GetSpecificData reports from this alone, and it stays
		/// 0 until a poll completes.
		/// </summary>
		private int commStatus;
		/// <summary>
		/// Raw action XML from SetJobParameter, parsed only in waitForUserInput and reset to empty
		/// afterwards.
		/// </summary>
		private string newActionXml;
		private double currentEnteredByUser;
		/// <summary>
		/// Pending action name. An empty value means keep waiting.
		/// </summary>
		private string nextStepRequest;

		private enum States
		{
			notStarted = 0,
			waitForUserInput,
			initStep1Req, 
			initStep1Resp,			
			setStep1Resp,
			initStep2Req, 
			initStep2Resp,
			setStep2Resp,
			initStep3Req, 
			initStep3Resp,
			initStep4Req, 
			initStep4Resp,
			cancelReq,  
			cancelResp,		
			currentReq,
			currentResp,
			doneOk, 
			doneError		
		}

		public CommJobCurrentCalibrationP2(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, Parameters parList, TextProvider dictionary):
				base(initData, commServer, dictionary)
		{
			this.context = context;
			this.devData = devData;
			this.parList = parList;
			this.JobType = JobTypes.currentOutputCalibration;
			this.newActionXml = "";
		}
		
		/// <summary>
		/// The flow is: initStep1, then the user enters a current (setStep1), then initStep2, then
		/// setStep2, then initStep3. Device 51150 also runs initStep4. After that the current is
		/// read repeatedly.
		/// </summary>
		protected override void doJob()
		{				
			// A release request wins over every state, including a poll in progress, and ends the
			// job as failed without writing anything to the device.
			if (this.releaseRequest)
			{
				this.state = States.doneError;
				this.lastError = "Canceled";
				this.Success = false;
				this.jobDone = true;
				return;
			}

			switch (this.state)
			{
				// The first call only moves on. The first packet is built on the next call.
				case States.notStarted:
					this.state = States.initStep1Req;
					break;

				case States.waitForUserInput:
				{
					// Only the latest XML is parsed. SetJobParameter overwrites the previous
					// value, so of two actions sent before a poll only the later one runs.
					if (this.newActionXml != "")
					{
						System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
						doc.LoadXml(this.newActionXml);
						// GetAttribute returns an empty string for a missing attribute, so XML
						// without an action leaves the job waiting.
						string sAction = doc.DocumentElement.GetAttribute("action");
						switch(sAction)
						{
							case "setStep1":								
							case "setStep2":
								// The entered current is parsed only for the two set actions.
								this.currentEnteredByUser = DtmMethodsBase.DoubleParse(doc.DocumentElement.GetAttribute("current"));					     
								this.nextStepRequest =  doc.DocumentElement.GetAttribute("action");														
								break;
							default:
								// A newly parsed action replaces a pending "current" request,
								// which is how the read loop is left.
								this.nextStepRequest = doc.DocumentElement.GetAttribute("action");		
								break;
						}
						this.newActionXml = "";
					}
					progressInfo(States.waitForUserInput.ToString());

					// An empty or unknown request leaves the state unchanged, so the job keeps
					// waiting.
					switch (this.nextStepRequest)
					{
						case "initStep1":
							this.state = States.initStep1Req;
							break;
						case "initStep2":
							this.state = States.initStep2Req;
							break;
						case "setStep1":
							// A set action goes straight to its response state. The packet is
							// built here and polled in setStep1Resp, which then starts
							// initStep2Req.
							this.comm.Release();
							comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
							comm.AddParameter(1, 96, true, CommJob.IndexBytes("136, 1, 0, 2, 3"));
							comm.SetData(1, this.currentEnteredByUser);
							this.state = States.setStep1Resp;
							break;
						case "setStep2":
							this.comm.Release();
							comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
							comm.AddParameter(1, 96, true, CommJob.IndexBytes("136, 2, 0, 2, 3"));
							comm.SetData(1, this.currentEnteredByUser);
							this.state = States.setStep2Resp;
							break;
						case "cancel":
							// Cancel writes 0 to the index bytes 136, 0, 2, 3 that initStep1 and
							// initStep2 set to 1, and a successful write ends the job through
							// doneOk.
							this.comm.Release();
							comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
							comm.AddParameter(1, 95, true, CommJob.IndexBytes("136, 0, 2, 3"));
							comm.SetData(1, 0);
							this.state = States.cancelResp;
							break;
						case "current":
							this.state = States.currentReq;
							break;
						// Ends successfully without any device write.
						case "end":
							this.state = States.doneOk;
							break;
					}
					// Cleared so that each action runs once. currentResp sets "current" again, so
					// the current is re-read continuously until another action arrives.
					this.nextStepRequest = "";
				}
					break;
				
				case States.initStep1Req:				
					// This is the only request state that checks for null, because it runs first,
					// before any packet exists. It can also be re-entered through the initStep1
					// action.
					if(this.comm != null) this.comm.Release();
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

					// Set to 1 here and again in initStep2, then reset to 0 in initStep3 or by a
					// cancel.
					comm.AddParameter(1, 95, true, CommJob.IndexBytes("136,0,2,3"));	//186
					comm.SetData(1, 1);

					comm.AddParameter(2, 96, true, CommJob.IndexBytes("136, 1, 1, 2, 3"));	//188
					// Cast to Single so that the value is passed as a float.
					comm.SetData(2, (Single)10000);

					this.state = States.initStep1Resp;
					break;
					
				case States.initStep2Req:
					this.comm.Release();
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

					comm.AddParameter(1, 95, true, CommJob.IndexBytes("136,0,2,3"));	//186
					comm.SetData(1, 1);

					comm.AddParameter(2, 95, true, CommJob.IndexBytes("136, 1, 2, 3"));	//186
					comm.SetData(2, 1);					

					comm.AddParameter(3, 96, true, CommJob.IndexBytes("136, 2, 1, 2, 3"));	//188
					comm.SetData(3, (Single)45000);

					this.state = States.initStep2Resp;
					break;
					
				case States.initStep3Req:
					this.comm.Release();
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

					comm.AddParameter(1, 95, true, CommJob.IndexBytes("136, 2, 2, 3"));	//186
					comm.SetData(1, 1); 

					// Clears the index that initStep1 and initStep2 set to 1.
					comm.AddParameter(2, 95, true, CommJob.IndexBytes("136, 0, 2, 3"));	//186
					comm.SetData(2, 0);

					// Only device type 51150 sets parameter 81 to 1 here; initStep4 resets it to
					// 0.
					if(this.context.DeviceTypeId == "51150")
					{
						comm.AddParameter(3, 81, true, CommJob.IndexBytes("128"));	//154 
						comm.SetData(3, 1);
					}
					this.state = States.initStep3Resp;
					break;

				case States.initStep4Req:
					this.comm.Release();
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 81, true, CommJob.IndexBytes("128"));	//154
					comm.SetData(1, 0);
					this.state = States.initStep4Resp;
					break;
					
				case States.initStep1Resp:				
					// When PollAsync returns false the reply is not in yet, so the state is kept
					// and polled again on the next call.
					if (this.comm.PollAsync())
					{							
						if ((this.commStatus = this.comm.GetCommStatus()) == 0)
						{
							progressInfo(States.initStep1Resp.ToString()); 
							this.state = States.waitForUserInput;
						}
						else
							SetErrorStat();
					}				
					break;
					
				case States.initStep2Resp:
					if (this.comm.PollAsync())
					{							
						if ((this.commStatus = this.comm.GetCommStatus()) == 0)
						{
							progressInfo(States.initStep2Resp.ToString()); 
							this.state = States.waitForUserInput;
						}
						else
							SetErrorStat();
					}
					break;
					
				case States.initStep3Resp:
					if (this.comm.PollAsync())
					{							
						if ((this.commStatus = this.comm.GetCommStatus()) == 0)
						{
							progressInfo(States.initStep3Resp.ToString()); 
							// This test has to match the one in initStep3Req. Otherwise parameter
							// 81 would stay at 1, or initStep4 would run for a device that never
							// had it set.
							if(this.context.DeviceTypeId == "51150")
								this.state = States.initStep4Req;
							else
								this.state = States.currentReq;
						}
						else
							SetErrorStat();
					}
					break;
					
				case States.initStep4Resp:
					if (this.comm.PollAsync())
					{							
						if ((this.commStatus = this.comm.GetCommStatus()) == 0)
							this.state = States.currentReq;
						else
							SetErrorStat();
					}
					break;					

				// After the first point is written, initStep2Req runs on the next call. The job
				// returns to waiting only once that step's response succeeds.
				case States.setStep1Resp:
					if (this.comm.PollAsync())
					{							
						if ((this.commStatus = this.comm.GetCommStatus()) == 0)
							this.state = States.initStep2Req;
						else
							SetErrorStat();
					}
					break;
					
				case States.setStep2Resp:					
					if (this.comm.PollAsync())
					{							
						if ((this.commStatus = this.comm.GetCommStatus()) == 0)
							this.state = States.initStep3Req;
						else
							SetErrorStat();
					}
					break;


				case States.currentReq:
					this.comm.Release();
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// An upload with no data set. The value comes back in slot 1 and is read in
					// currentResp.
					comm.AddParameter(1, 27, true, CommJob.IndexBytes("0, 39, 2, 3"));	//155
					this.state = States.currentResp;
					break;
					
				case States.currentResp:					
					if (this.comm.PollAsync())
					{							
						// Statuses up to errorSubst1 are accepted here, unlike the other steps,
						// which require 0.
						if ((this.commStatus = this.comm.GetCommStatus()) <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
						{													
							// Example: a reading of 0.012 gives 12, which is shown as "$12".
							double d = this.comm.GetDataFloat(1) * 1000.0;	//mA
							// The step id is waitForUserInput rather than currentResp, so the
							// reading is shown against the waiting step.
							this.progress = this.progressData.GetProgressInfo((int)States.waitForUserInput, 1.0, this.jobType, 
																						 "$" + d.ToString("0"));
							this.nextStepRequest = "current";
							this.state = States.waitForUserInput;
						}
						else
							SetErrorStat();
					}
					break;

				case States.cancelResp:					
					if (this.comm.PollAsync())
					{							
						if ((this.commStatus = this.comm.GetCommStatus()) == 0)
						{
							progressInfo(States.cancelResp.ToString()); 
							this.state = States.doneOk;
						}
						else
							SetErrorStat();
					}
					break;
					
				
				case States.doneError:
					this.progress = new ProgressInfo(this.jobType, "", 100, false);
					this.Success = false;
					this.jobDone = true;
					break;
					
				case States.doneOk:
					// Reached by the end action and by a successful cancel write.
					this.progress = new ProgressInfo(this.jobType, "", 100, false);
					this.Success = true;
					this.jobDone = true;
				break;				
			}
		}

		/// <summary>
		/// Only stores the XML without parsing it. Malformed XML throws from LoadXml on the next
		/// waitForUserInput pass, and XML sent while another state runs waits until the job is back
		/// there.
		/// </summary>
		public override void SetJobParameter(string jobParameterXml)
		{
			this.newActionXml = jobParameterXml;
		}

		/// <summary>
		/// Marks the job finished at once. Unlike the release branch it leaves lastError unchanged,
		/// and the failing status stays in commStatus for GetSpecificData.
		/// </summary>
		private void SetErrorStat()
		{
			this.state = States.doneError;
			this.Success = false;
			this.jobDone = true;
		}
		
		/// <summary>
		/// Progress is keyed by the current state's integer value with a fraction of 1.0. Calls
		/// made before the state changes therefore report the step just finished.
		/// </summary>
		private void progressInfo(string info)
		{
			this.progress = this.progressData.GetProgressInfo((int)this.state, 1.0, this.jobType, info);
		}

		
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// On success the specific data is an empty string.
			if (this.commStatus == 0)
				res.SpecificData = "";
			else
				res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(), this.lastError);
		}

		/// <summary>
		/// Does nothing when no packet was built yet, for example when the job is dropped before
		/// initStep1Req runs.
		/// </summary>
		public override void Release()
		{
			if(this.comm != null) this.comm.Release();
		}
		
	}
}
