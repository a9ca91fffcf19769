using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.VvoTransaction;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;


namespace ZALVAREN.EddDtmSuite.Runtime 
{
	/// <summary>
	/// CommJob writing the linearization assistant data and the linearization table to the device.
	/// </summary>
	public class CommJobLinAssiDownload:CommJob
	{
		/// <summary>
		/// Enumerated data type of states for comm job
		/// </summary>
		private enum States: int { notStarted=0, writeData, linTable, waitingLinTable, doneOK, doneError}
		private States state;

		private int commStatus;
		private CommPacket comm=null;

		private InstanceVariables devData=null;
		private  LinearizationAssiDownloadData requestData;

		private Transactions transactionsList=null;
		private DtmContext context;

		private SpecialCommFunctionLintableP3 lintab;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="initData">Contains values which are identificated and nessecary for comjob the only for dtm initialize purposes</param>
		/// <param name="commServer">Reference to the instance of communication library</param>
		/// <param name="Dictionary">Reference to the instance of TextProvider</param>
		public CommJobLinAssiDownload(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary):base(initData, commServer, dictionary)
		{
			jobType=CommJob.JobTypes.linearizationAssiDownload;
			this.context=context;
			// Device data is kept but not used by the download steps.
			this.devData=devData;//device is in local address
			this.transactionsList=transactionsList;

			// The variables to write come from the serialized request. They are copied into
			// synchronizeData when the job starts.
			requestData=LinearizationAssiDownloadData.DeSerialize(initData.SpecificData);
			state=States.notStarted;
		}
		
		/// <summary>
		/// Method for listening to the comm and dispatching incoming messages.
		/// </summary>
		protected override void doJob()
		{
			bool stab;
			if (releaseRequest)
			{
				state=States.doneError;
				lastError="Canceled";
				this.Success=false;
				this.jobDone=true;
				return;
			}

			// stab is never set to true, so this loop always runs exactly one step per doJob call.
			do
			{
				stab=false;
				switch (state)
				{
					case States.notStarted:
						this.synchronizeData=requestData.Variables;
					
						this.progressData.StartPerc=0;
						this.progressData.EndPerc=100;
					
						this.comm=commServer.NewCommPacket(NetCommWrapper.Command.download);
						// The adjustment is written with the physical min and max values taken
						// from the request variables.
						comm.AddParameterG3(1,"Level_AdjustmentData", transactionsList, 1, synchronizeData.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueStr, synchronizeData.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueStr,0,100,0);

						ZalvarenSubDeviceId vsd=new ZalvarenSubDeviceId(context.DeviceTypeId);
						// The scaling structure depends on the bus: PA writes the function block
						// output scale, FDT writes no scaling, and every other bus writes
						// Level_Scaling. In each case slot 3 is used for the curve.
						switch (vsd.BusType)
						{
							case ZalvarenSubDeviceId.BusTypes.pb:
								this.comm.AddParameterG3(2,"PA_FB1_OutScale", transactionsList, 1, synchronizeData.GetVariable("PA_FB1_OutScale_HiScale").ValueStr, synchronizeData.GetVariable("PA_FB1_OutScale_LoScale").ValueStr, synchronizeData.GetVariable("PA_FB1_OutScale_UnitCode").ValueStr, synchronizeData.GetVariable("PA_FB1_OutScale_DecPoint").ValueStr);
								break;
							case ZalvarenSubDeviceId.BusTypes.ff:
								break;
							default:
								this.comm.AddParameterG3(2,"Level_Scaling", transactionsList, 1, synchronizeData.GetVariable("Level_Scaling_MinScaledValue").ValueStr, synchronizeData.GetVariable("Level_Scaling_MaxScaledValue").ValueStr, synchronizeData.GetVariable("Level_Scaling_ScalingUnit").ValueStr, synchronizeData.GetVariable("Level_Scaling_DecimalPlacesDisplay").ValueStr);
								break;
						}

						// FMCW devices also get the intermediate height in the linearization
						// curve. The 128 matches the table size passed to the table writer.
						if (P3Functions.IsFmcw(context.DeviceTypeId))
							this.comm.AddParameterG3(3,"LinarizationCurve", transactionsList, 1, 128, synchronizeData.GetVariable("LinarizationCurve_VesselHeight").ValueStr, synchronizeData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueStr, synchronizeData.GetVariable("LinarizationCurve_IntermediateHeight").ValueStr);
						else
							this.comm.AddParameterG3(3,"LinarizationCurve", transactionsList, 1, 128, synchronizeData.GetVariable("LinarizationCurve_VesselHeight").ValueStr, synchronizeData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueStr);
					
						this.state=States.writeData;
						break;
					case States.writeData:
						// job progress indication
						this.progress=this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
					
						if (comm.PollAsync())
						{
							// comm success?
							commStatus=comm.GetCommStatus();
							// The table is written only after the adjustment, scaling and curve
							// data have been written without error.
							if (commStatus==0) this.state=States.linTable;
							else 
							{
								this.lastError="E"+commStatus.ToString();
								state=States.doneError;
							}
						}
						break;
					case States.linTable:
						// If there is no LinTabX array, the job ends with an error.
						InstanceVariableArray linTabX=synchronizeData.GetVariable("LinTabX") as InstanceVariableArray;
						if (linTabX!=null)
						{
							// The table writer runs its own step machine. It is driven by
							// lintab.DoJob in waitingLinTable and reports its own success and
							// error.
							this.lintab=new SpecialCommFunctionLintableP3(commServer, this.context, SpecialCommFunctionLintableP3.CommFunctionOperations.download, 128, (InstanceVariableArray)synchronizeData.GetVariable("LinTabX"), (InstanceVariableArray)synchronizeData.GetVariable("LinTabY"), dictionary);
							this.state=States.waitingLinTable;
						}
						else
						{
							lastError="LinTabX not found";
							state=States.doneError;
						}
						break;
					case States.waitingLinTable:
						this.progress=this.progressData.GetProgressInfo((int)this.state, this.lintab.Progress, this.jobType);
						this.lintab.DoJob();
						
						// Both branches end only when the table writer reports Done. Until then
						// the job stays in this state.
						if (this.lintab.CommFunctionState==CommJob.JobStates.done) 
							if (this.lintab.Success)
								this.state=States.doneOK;
							else
							{
								lastError=this.lintab.ErrorMessage;
								state=States.doneError;
							}
						break;
					case States.doneError:
						this.progress=new ProgressInfo(jobType, "", 100, false);
						this.Success=false;
						this.jobDone=true;
						break; //job is done
					case States.doneOK:
						this.progress=new ProgressInfo(jobType, "", 100, false);
						this.Success=true;
						this.jobDone=true;
						break; //job is done
				}
			} while (stab);
		}

		/// <summary>
		/// Method for releasing comm job. Aplicable for example if used connection protocol is changed
		/// </summary>
		public override void Release()
		{
			if (this.comm!=null) this.comm.Release();
		}

		/// <summary>
		/// Method which stores specific information on com comm result (CommServiceResult structure). Specific information may be for example
		/// type of operation (writing, reading ...). Stored data are applicable in more irregular events - program state data(in case of progrSaveData
		/// flag in JobRequestData do not turned off)
		/// </summary>
		/// <param name="res">Result common communication info structure</param>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// On success, an empty LinearizationAssiDownloadData is returned. The written values
			// are available through GetSynchronizeData instead.
			if (commStatus==0 && state!=States.doneError)  //  comm is ok
			{
				LinearizationAssiDownloadData ld=new LinearizationAssiDownloadData();
				res.SpecificData=ld.Serialize();
			}	
			else // if there was an error then transfer error info to export structure
			{
				res.ErrInfo=new CsrErrorInfo(commStatus.ToString(),lastError);
			}	
		}//GetSpecificData

		/// <summary>
		/// Returns the variables taken from the request. This stays null until the first step has
		/// run.
		/// </summary>
		public override InstanceVariables GetSynchronizeData() // metoda vraci synchronizacni data
		{
			return this.synchronizeData;
		}
	}
}
