/*
 * Drives a vapor correction measurement on the device as a state machine that moves forward one
 * step on each doJob call. It first downloads the reference counts, then the level with its unit,
 * then a value of 1. It then reads the collection time, plus either the remaining time or the
 * accuracy depending on DataCollectMode. After that it keeps uploading status until the first
 * uploaded value equals 2, and then writes the correction factor into the request XML. A cancel
 * set through SetJobParameter, or the 180 second deadline, sends the job into a cancel download
 * instead, and GetSpecificData returns the request XML.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobVaporCalculate : CommJob
	{
		/// <summary>
		/// The current step: each case in doJob sets the next state. The job ends in doneOK or
		/// doneError, or in waitingCancelAction after a cancel.
		/// </summary>
		private States state;
		private string subAdr = "";
		/// <summary>
		/// Deadline for the status loop. It is reset to now plus 180 seconds when the job starts,
		/// and is checked only after a finished status upload that has not yet reported completion.
		/// </summary>
		private DateTime dtTimeOut = DateTime.Now;
		private enum States
		{
			notStarted = 0,
			initInpRefCounts, initInpLevel, initInpLevelDn, waitingInitInpLevelDn, 
			waitingEndLevelDn, initTimeToCollect, waitingTimeToCollect, initTimeLoop, 
			waitingTimeLoop, CancelAction, waitingCancelAction, doneOK, doneError
		};
		/// <summary>
		/// Status of the last finished packet. GetSpecificData uses zero to choose between
		/// returning the XML and returning error info.
		/// </summary>
		private int commStatus;
		private CommPacket comm;
		private InstanceVariables devData;
		/// <summary>
		/// The request XML loaded in the constructor. On completion its VaporCalc root gets the
		/// VaporCorrectionFactor attribute, and the whole document is returned as the result.
		/// </summary>
		private XmlDocument xmlDoc;
		/// <summary>
		/// Reused by every SetJobParameter call, so each call replaces the previously loaded
		/// update.
		/// </summary>
		private XmlDocument xmlUpdateDoc;
		private string inputRefCounts;
		private string inputLevel;
		private string inputUnit;
		private double vaporCorrFactor = 1.0;
		private double actualAccuracy = 100.0;
		/// <summary>
		/// Default values that hold until the first upload overwrites them; timeCollect and
		/// timeRemaining feed the manual-mode progress fraction.
		/// </summary>
		private double timeCollect = 120;
		private double timeRemaining = 0;
		/// <summary>
		/// True when DataCollectMode is 1. It chooses which parameters are uploaded and how
		/// progress is computed.
		/// </summary>
		private bool automaticMode = false;
		/// <summary>
		/// Set by SetJobParameter and cleared in CancelAction, so the cancel download is issued
		/// only once.
		/// </summary>
		private bool cancelJob = false;
		private DtmContext context;
		private ProTracFunctions funcPT = new ProTracFunctions();
		
		public CommJobVaporCalculate(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, TextProvider dictionary, string subAdr, DtmContext context):
					base(initData, commServer, dictionary)
		{
			this.xmlUpdateDoc = new System.Xml.XmlDocument();
			this.xmlDoc = new System.Xml.XmlDocument();
			// The request must be valid XML or LoadXml throws; any missing attribute comes back
			// from GetAttribute as an empty string.
			this.xmlDoc.LoadXml(initData.SpecificData);
			this.inputRefCounts = xmlDoc.DocumentElement.GetAttribute("InpRefCounts");
			this.inputLevel = xmlDoc.DocumentElement.GetAttribute("InpLevel");
			this.inputUnit = xmlDoc.DocumentElement.GetAttribute("InpUnit");
			this.devData = devData;
			this.context = context;
			this.subAdr = subAdr;
			if(this.devData.GetVariable("DataCollectMode").ValueInt == 1)
			{
				automaticMode = true;
			}
			this.jobType = JobTypes.vaporCalculate;
			this.state = CommJobVaporCalculate.States.notStarted;
		}
		protected override void doJob()
		{
			// A release request ends the job at once, without sending a cancel download to the
			// device.
			if (this.releaseRequest)
			{
				this.state = States.doneError;
				this.lastError = "Canceled";
				this.Success = false;
				this.jobDone = true;
				return;
			}		
			// Checked before the switch so a cancel can interrupt any state, even one that is
			// waiting on a packet; that packet is released in CancelAction.
			if (cancelJob) this.state = States.CancelAction;
			
			switch (this.state)
			{
				case States.notStarted:
					this.progressData.StartPerc = 0;
					this.progressData.EndPerc = 100;
					// Step ids are state numbers cast to int, matching the casts passed to
					// GetProgressInfo below.
					this.progressData.AddStep((int)States.initInpRefCounts,	10, this.dictionary.Text("dvlp_sId_110824_093830"));
					this.progressData.AddStep((int)States.initInpLevel,	30, this.dictionary.Text("dvlp_sId_110824_093830"));
					TimeSpan ts = new TimeSpan(0,0,180);
					this.dtTimeOut = DateTime.Now + ts;		
							
					this.state = States.initInpRefCounts;		
					break;
				case States.initInpRefCounts:
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
					// The packet is only built here; the next state polls it and checks its
					// status.
					this.comm.AddParameter(1, 177, true, CommJob.IndexBytes("246,0,240"));
					this.comm.SetData(1, this.inputRefCounts);
					this.state = States.initInpLevel;
					break;
				case States.initInpLevel:
					if (this.comm.PollAsync())
					{								
						this.commStatus = this.comm.GetCommStatus();	
						// A download moves on only when its status is zero; any other status ends
						// in doneError.
						if(this.commStatus == 0)
						{
							this.comm.Release();
							this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
							// InpUnit is appended as the last index byte, so a unit of 5 gives the
							// index "160,16,5".
							this.comm.AddParameter(1, 176, true, CommJob.IndexBytes("160,16,"+ this.inputUnit));
							this.comm.SetData(1, this.inputLevel);
							this.state = States.initInpLevelDn;
						}
						else
							this.state = States.doneError;							
					}
					break;
				case States.initInpLevelDn:
					if (this.comm.PollAsync())
					{								
						this.commStatus = this.comm.GetCommStatus();	
						if(this.commStatus == 0)
						{
							this.comm.Release();
							this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
							this.comm.AddParameter(1, 180, true, CommJob.IndexBytes("85,32"));
							this.comm.SetData(1, "1");
							this.state = States.waitingInitInpLevelDn;
						}
						else
							this.state = States.doneError;							
					}
					break;
				case States.waitingInitInpLevelDn:		
					this.progress = this.progressData.GetProgressInfo((int)this.state, 1.0, this.jobType);
					if (this.comm.PollAsync())
					{								
						this.commStatus = this.comm.GetCommStatus();						
						if(this.commStatus == 0)
							this.state = States.initTimeToCollect;
						else
							this.state = States.doneError;		
					}		
					break;
				case States.initTimeToCollect:
					// Releases the last download, created in initInpLevelDn, before the uploads
					// begin.
					this.comm.Release();
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// The sub-address is applied only to uploads and only when it is not empty.
					if (subAdr != "") this.comm.SetSubAddr(subAdr);
					this.comm.AddParameter(1, 179, true, CommJob.IndexBytes("20,0"));
					// The slot numbers here must match the GetData calls in waitingTimeToCollect:
					// slot 3 for accuracy in automatic mode, slot 2 for the remaining time in
					// manual mode.
					if (automaticMode)
						this.comm.AddParameter(3, 176, true, CommJob.IndexBytes("4,16,57"));
					else
						this.comm.AddParameter(2, 178, true, CommJob.IndexBytes("34,16"));					
					this.state = States.waitingTimeToCollect;
					break;
				case States.waitingTimeToCollect:
					this.progress = this.progressData.GetProgressInfo((int)this.state, 1.0, this.jobType);
					if (this.comm.PollAsync())
					{								
						this.commStatus = this.comm.GetCommStatus();	
						if(this.commStatus == 0)
						{
							// In automatic mode timeRemaining stays 0, and only the accuracy is
							// taken from this reading.
							this.timeCollect = this.comm.GetDataInt(1);
							if (automaticMode)
								this.actualAccuracy = this.comm.GetDataFloat(3);
							else
								this.timeRemaining = this.comm.GetDataInt(2);
							this.state = States.initTimeLoop;
						}
						else
							this.state = States.doneError;	
					}
					break;
				case States.initTimeLoop:
					// Each loop pass builds a fresh upload: slot 1 holds the value compared with
					// 2, slot 3 the accuracy and slot 4 the correction factor.
					this.comm.Release();
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
					if (subAdr != "") this.comm.SetSubAddr(subAdr);
					this.comm.AddParameter(1, 180, true, CommJob.IndexBytes("7,32"));
					if (!automaticMode) this.comm.AddParameter(2, 178, true, CommJob.IndexBytes("34,16"));
					this.comm.AddParameter(3, 176, true, CommJob.IndexBytes("4,16,57"));
					this.comm.AddParameter(4, 177, true, CommJob.IndexBytes("180,1,251"));	
					this.state = States.waitingTimeLoop;
					break;
				case States.waitingTimeLoop:
					if (this.automaticMode)
					{
						// A lower accuracy reading gives more progress: an accuracy of 100 gives
						// 0.0 and an accuracy of 40 gives 0.6.
						double dPercent = (100.0 - this.actualAccuracy) / 100.0;
						this.progress = this.progressData.GetProgressInfo((int)this.state, dPercent, this.jobType);
						this.progress.Message = this.dictionary.Text("dvlp_sId_110824_093830") + " (" + 
								this.dictionary.Text("dvlp_sId_646") + ": " +
								this.actualAccuracy.ToString("0") + "% )";
					}
					else
					{
						// The elapsed share of the collection time, for example 120 s with 30 s
						// remaining gives (120 - 30) / 120 = 0.75.
						double dPercent = (this.timeCollect - this.timeRemaining) / this.timeCollect;
						this.progress = this.progressData.GetProgressInfo((int)this.state, dPercent, this.jobType);
						this.progress.Message = this.dictionary.Text("dvlp_sId_110824_093830") + " (" + 
								this.dictionary.Text("7780") + ": " +
								this.timeRemaining.ToString("0") + "s " +
								this.dictionary.Text("dvlp_sId_646") + ": " +
								this.actualAccuracy.ToString("0") + "% )";
					}
					// Progress above uses the readings from the previous pass, taken before this
					// upload is polled.
					if (this.comm.PollAsync())
					{								
						this.commStatus = this.comm.GetCommStatus();	
						if(this.commStatus == 0)
						{
							if (!automaticMode)
								this.timeRemaining = this.comm.GetDataInt(2);
							this.actualAccuracy = this.comm.GetDataFloat(3);
							this.vaporCorrFactor = this.comm.GetDataFloat(4);
							// A value of 2 completes the job. The root element must be named
							// VaporCalc for SelectSingleNode to find it.
							if (this.comm.GetDataInt(1) == 2)
							{
								XmlElement nodeVapCalc = xmlDoc.SelectSingleNode("VaporCalc") as XmlElement;
								nodeVapCalc.SetAttribute("VaporCorrectionFactor", vaporCorrFactor.ToString());
								this.state = States.doneOK;
							}
							else if(DateTime.Now > this.dtTimeOut)
								this.state = States.CancelAction;
							else
								this.state = States.initTimeLoop;
						}
						else
							this.state = States.doneError;							
					}
					break;
				case States.CancelAction:
					// comm can still be null if the cancel arrives before the first packet has
					// been created.
					if(this.comm != null) this.comm.Release();
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
					this.comm.AddParameter(1, 180, true, CommJob.IndexBytes("4,32"));
					this.comm.SetData(1, "1");
					this.state = States.waitingCancelAction;
					this.cancelJob = false;	
					break;
				case States.waitingCancelAction:
					// Once the cancel packet finishes, the job always ends as failed, whatever
					// status the packet returned.
					if (this.comm.PollAsync())
					{
						this.progress = new ProgressInfo(this.jobType, "", 100, false);
						this.Success = false;
						this.jobDone = true;	
					}
					break;
				case States.doneOK:
					this.progress = new ProgressInfo(this.jobType, "", 100, false);
					this.Success = true;
					this.jobDone = true;	
					break;
				case States.doneError:
					this.progress = new ProgressInfo(this.jobType, "", 100, false);
					this.Success = false;
					this.jobDone = true;							
					break;
			}
		}
		public override void Release()
		{
			if(this.comm != null) this.comm.Release();
		}
		/// <summary>
		/// Only an Action of Cancel on a VaporCalc root has any effect; all other updates are
		/// loaded and then ignored.
		/// </summary>
		public override void SetJobParameter(string jobParameterXml)
		{
			this.xmlUpdateDoc.LoadXml(jobParameterXml);
			XmlElement nodeVapCalc = this.xmlUpdateDoc.SelectSingleNode("VaporCalc") as XmlElement;
			if (nodeVapCalc != null)
			{
				string sAction = nodeVapCalc.GetAttribute("Action");
				if(sAction == "Cancel") this.cancelJob = true;
			}
		}
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// After a cancel, commStatus can still be zero, and the XML is then returned without a
			// VaporCorrectionFactor.
			if(this.commStatus == 0)
				res.SpecificData = this.xmlDoc.InnerXml;		
			else
				res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(), this.lastError);
		}
		public override InstanceVariables GetVariables()
		{
			return devData;
		}
		public override bool VariablesChanged
		{
			get
			{
				return true;
			}
		}
	}
}
