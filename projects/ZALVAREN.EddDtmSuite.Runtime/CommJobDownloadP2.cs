using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Procedures for JobType "Download"
	/// </summary>
	public class CommJobDownloadP2 : CommJob
	{
		/// <summary>
		/// The states run in declared order except where a step is skipped. Each doJob call handles
		/// one state, so a waiting state keeps polling its sub-job until that job reports done.
		/// </summary>
		private enum States
		{
			notStarted,					// Start of Job
			waitingBaseData,			// Wait for gaining basic data (not used yet)
			changeCounters,				// Read Change-Counters of all groups
			waitingChangeCounters,		// Wait for gaining change-counters
			preDownloadActions,			// Initialize pre download actions
			waitingPreDownloadActions,	// Wait for completion of pre download actions
			standardParameter,			// Send standard parameters (just prepare)
			waitingStandardParameter,	// Wait for completion of standard parameters transmission
			linTable,					// Send linear Tabel
			waitingLinTable,			// Wait for completion of linear Tabel transmission
			linTableDif,				// Send sensor linear Tabel
			waitingLinTableDif,			// Wait for completion of sensor linear Tabel transmission
			falseSignalSuppression,		// Determine if falseSignalSuppression parameters have to be send
			waitFalseSignalSuppression,	// Wait for falseSignalSuppression send is completed
			falseSignal,				// Determine if falseSignal has to be send
			waitFalseSignal,			// Wait for sending the false signal
			hartParameter,				// Send Hart parameters
			waitingHartParameter,		// Wait for completion
			reload,						// Reload data from device
			waitingReload,				// Wait for completion of reload 
			modificationDate,			// Modify the DeviceModificationDate
			waitingModificationDate,	// Wait for modification of DeviceModificationDate
			doneOk,						// Normal end state
			doneError					// Error end state
		};

		private enum SpecialCommItems
		{
			uploadBusAddress = 1,
		};

		/// <summary>
		/// Current job state 
		/// </summary>
		private States state; 

		private int commStatus;

		string deviceName;

		/// <summary>
		/// Communication packet 
		/// </summary>
		private CommPacket comm;

		/// <summary>
		/// changeCounter-Numbers of different changeCounter-Groups
		/// </summary>
		private int[] changeCounter;

		/// <summary>
		/// Parameters selected for download
		/// </summary>
		private ArrayList items ;

		/// <summary>
		/// Current parameter information instance 
		/// </summary>
		private InstanceVariables devData;

		/// <summary>
		/// Parameter list of device description
		/// </summary>
		private Parameters parList;

		/// <summary>
		/// Transactions list of device description
		/// </summary>
		/// 
		private Transactions transactionsList;

		/// <summary>
		/// Context informations
		/// </summary>
		private DtmContext context;

		// Some of the SpecialCommFunctions are defined here for cancel support
		private SpecialCommFunctionLintable lintab;

		// Class with Plics-Specific functions
		SpecialCommFunctions preDownloadPlics;

		/// <summary>
		/// Job for rereading data
		/// </summary>
		private CommJobUploadP2 reloadJob;

		ArrayList changeCounters;

		//Job for false signal suppression
		RequestEchoCurves RequestfSCurve;

		//Job for Downloading false signal
		CommJobEchoP2 DownLoadFalseSignalP2;

		// Counter and Date modification job
		SpecialCommFunctionChangeCounter changeCounterLoader;
		SpecialCommFunctionModificationDate modificationDate;
		

		/// <summary>
		/// Index of Hart transmission being worked on
		/// </summary>
		private int hartTransmissionIndex;

		/// <summary>
		/// HartCommunication object currently being worked on
		/// </summary>
		private HartCommunication hartComm;

		/// <summary>
		/// SubDeviceId of DtmContext.DevTypeId
		/// </summary>
		private ZalvarenSubDeviceId id;

		ArrayList changedParameterList;

		/// <summary>
		/// Create the job
		/// </summary>
		/// <param name="initData">InitData</param>
		/// <param name="commServer">Communication Server</param>
		/// <param name="devData">local variable-instances</param>
		/// <param name="parList">Device description</param>
		/// <param name="context">Global context information</param>
		/// <param name="dictionary">Text dictionary</param>
		public CommJobDownloadP2(JobRequestData initData, NetCommWrapper commServer, 
			InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context,
			TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			this.jobType = JobTypes.downloadGui;
			state = States.notStarted;

			this.deviceName = "";	
			this.changeCounter = new int[5];

			this.items = new ArrayList();
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			this.lintab = null;
		
			this.changedParameterList = new ArrayList();
		
			DownloadRequestInfo req = DownloadRequestInfo.DeSerialize(initData.SpecificData);
			if (req != null && req.DownloadAll)	setAllParameterModified();
		}

		/// <summary>
		/// Works one step of the job
		/// </summary>
		protected override void doJob()
		{
			#region Stop
            // Checked before every step, so a release request ends the job at once as failed,
            // whatever state it is in.
            if (releaseRequest)
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;

				return;
			}


			#endregion

			switch(state)
			{
					#region State.notStarted

				case States.notStarted:
				{
					// Start of Job
					progressData.StartPerc=10;
					// The step keys match the state values cast to int later on (5 =
					// waitingPreDownloadActions, 7 = waitingStandardParameter, 9 =
					// waitingLinTableDif, 15 = waitFalseSignal, 19 = waitingReload). The weights
					// add up to 85, on top of the 10 percent start.
					progressData.AddStep(5, 5f, dictionary.Text("author_sId_69"));
					progressData.AddStep(7, 20f, dictionary.Text("author_sId_69"));
					progressData.AddStep(9, 10f, dictionary.Text("author_sId_70"));
					progressData.AddStep(15, 10f, dictionary.Text("author_sId_69"));
					progressData.AddStep(19, 40f, dictionary.Text("103"));

					// On devices flagged with WHG, an invalid WHG parameter set stops the download
					// before anything is written.
					if (context.OnlineInfo.WhgDevice==1)
					{
						PlicsMethods plicsMethods=new PlicsMethods();
						DtmMethodArgument arg=new DtmMethodArgument(devData, context ,dictionary);
					
						if (false==plicsMethods.CheckWhgParameter(arg, false))
						{
							string s=dictionary.Text("4239");
							s+="\n"+dictionary.Text("4240");
						
							context.OnError(s);
							lastError=s;

							state=States.doneError;
					
							return;
						}
					}

					// A SIL-approved device is only written when its field bus address is 0;
					// otherwise the job fails before any communication.
					if (devData.GetVariable("ApprovalSil").ValueInt == 1 
						&& context.OnlineInfo.FieldBusAddress != 0)
					{
						string s=dictionary.Text("4199");
						context.OnError(s);

						lastError=s;

						state=States.doneError;
					
						return;
					}

					state = States.changeCounters;
					
					break;
				}
					#endregion

					#region State.waitingBaseData

				case States.waitingBaseData:
				{
					break;
				}
					#endregion

					#region States.changeCounters

				case States.changeCounters:
				{
					// Read Change-Counters of all groups

					changeCounterLoader = SpecialCommFunctionChangeCounter.NewCounterLoader(
						commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, 
						devData, parList, transactionsList);

					state = States.waitingChangeCounters;
					break;
				}
					#endregion

					#region States.waitingChangeCounters

				// The counters must be read before any item list is built, because
				// getDownloadItemList and UpDnloadRequired compare against them.
				case States.waitingChangeCounters:
				{
					// Wait for gaining change-counters
					
					changeCounterLoader.DoJob();

					if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
					{
						if (changeCounterLoader.Success)
						{
							changeCounters = changeCounterLoader.ChangeCounterList;
							state = States.preDownloadActions;
						}
						else
						{
							lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + 
								changeCounterLoader.ErrorMessage;
							state = States.doneError; 
						}
					}
					break;
				}
					#endregion

					#region States.preDownloadActions
				case States.preDownloadActions:
				{

					// Initialize pre download actions
					string unit = devData.GetVariable("DeviceUnit").ValueStr;
					id = new ZalvarenSubDeviceId( context.DeviceTypeId);
					// Only the listed measuring types get a pre-download function. It may add
					// names to changedParameterList, which is passed by ref and later drives the
					// reload.
					switch(id.MeasType)
					{

						case ZalvarenSubDeviceId.MeasuringTypes.puls:
						case ZalvarenSubDeviceId.MeasuringTypes.flex:
						case ZalvarenSubDeviceId.MeasuringTypes.son:
						{
							preDownloadPlics = new SpecialCommFunctionPreDownloadSPF( commServer, context, 
								SpecialCommFunctions.CommFunctionOperations.download, devData, 
								parList, transactionsList, unit , ref changedParameterList );
							state = States.waitingPreDownloadActions;
							break;
						}

						case ZalvarenSubDeviceId.MeasuringTypes.cap:
						{
							preDownloadPlics = new SpecialCommFunctionPreDownloadCal( commServer, context, 
								SpecialCommFunctions.CommFunctionOperations.download, devData, 
								parList, transactionsList, unit , ref changedParameterList );
							state = States.waitingPreDownloadActions;
							break;
						}

						default:
						{
							state = States.standardParameter;
							break;
						}
					}

					break;
				}
					#endregion

					#region States.waitingPreDownloadActions

				case States.waitingPreDownloadActions:
				{

					// Wait for completion of pre download actions  
			
					progress=progressData.GetProgressInfo((int)state, preDownloadPlics.Progress, jobType);
				
					preDownloadPlics.DoJob();

					if (preDownloadPlics.CommFunctionState==JobStates.done)
					{
						if (preDownloadPlics.Success)
						{
							state =States.standardParameter;
						}
						else 
						{
							state = States.doneError;
							lastError = "E" + preDownloadPlics.CommStatus.ToString() + "\n" 
								+ preDownloadPlics.ErrorMessage;
						}
					}

					break;
				}
					#endregion

					#region States.standardParameter

				case States.standardParameter:
				{
					// Send standard parameters (just prepare) 

					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					// CommIndex ties each item to its slot in the packet, so per-parameter status
					// can be read back after the transfer.
					items = this.getDownloadItemList("vvo", changedParameterList );
					for (int i = 0; i < items.Count; i++)
					{
						upDownloadItem val = items[i] as upDownloadItem;
						VvoTransaction tr = val.LinkedTransaction as VvoTransaction;
						val.CommIndex = i;
						comm.AddParameter(val.CommIndex, tr.Number, tr.Escape == 1, val.VvoIndex);					
						val.SetDownloadData(comm, devData, parList);
					}
				
					state = States.waitingStandardParameter;

					break;
				}
					#endregion

					#region States.waitingStandardParameter
		
				case States.waitingStandardParameter:
				{
					// Wait for completion of standard parameters 

					progress=progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType); ;
				
					if (comm.PollAsync()) 
					{
						commStatus = comm.GetCommStatus();
						// Status 1 is treated as a partial success. Per-parameter failures are
						// only logged, skipping items with DownloadException "2", and the job goes
						// on. Any other nonzero status aborts it.
						if (commStatus == 0 || commStatus == 1)
						{
							if (commStatus == 1)
							{
								for (int i=0; i<items.Count; i++)
								{
									upDownloadItem val = items[i] as upDownloadItem;
									if(comm.GetParameterStatus(val.CommIndex) != 0 && val.DownloadException != "2" )
									{
										string s=val.GetErrorInfo(comm ,parList, context, devData, dictionary, transactionsList);
										if(s!="")errorLogger.Add(s);
									      
									}
								}
							}
							state = States.linTable; 
							Success = true;
						}
						else 
						{
							state = States.doneError;
							lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
						}
					}
						
					break;
				}
					#endregion

					#region States.linTable
				case States.linTable:
				{
					// Send linear Tabel

					lintab = new SpecialCommFunctionLintable(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, 128, devData.Variables["LinTabX"] as InstanceVariableArray, devData.Variables["LinTabY"] as InstanceVariableArray);

					if(lintab.UpDnloadRequired(changeCounters))
					{
						state = States.waitingLinTable;

						changedParameterList.Add("LinTabX");
						changedParameterList.Add("LinTabY");		
					}
					else
					{
						state = States.linTableDif;
					}
		
					break;
				}
					#endregion

					#region States.waitingLinTable

				case States.waitingLinTable:
				{
					// Wait for completion of linear Tabel transmission
					
					progress=progressData.GetProgressInfo((int)state, lintab.Progress, jobType);
					lintab.DoJob();
					if (lintab.CommFunctionState==JobStates.done)
					{
						if (lintab.Success)
						{
							state = States.linTableDif;
						}
						else
						{
							lastError = "E" + lintab.CommStatus.ToString() + "\n" + 
								lintab.ErrorMessage;
							state = States.doneError;
						}
					}
					
					break;
				}
					#endregion

					#region States.linTableDif
				case States.linTableDif:
				{
					// Send  sensor linear Tabel

					// It is only transmitted if the devices support it and sens-linearisation is used
					// This means uses linearisation is enabled and the cend is not the same as the sens
					// because changes are alreadily transmitted seperately
					if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel)
					{
						lintab = new SpecialCommFunctionLintable(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, 129, devData.Variables["SensLinTabX"] as InstanceVariableArray, devData.Variables["SensLinTabY"] as InstanceVariableArray);
						lintab.EndValue=10000;
						if(lintab.UpDnloadRequired(changeCounters))
						{
							state = States.waitingLinTableDif;

							changedParameterList.Add("SensLinTabX");
							changedParameterList.Add("SensLinTabY");		
						}
						else
						{
							state = States.falseSignalSuppression;
						}
					}
					else
					{
						state = States.falseSignalSuppression;
					}
		
					break;
				}
					#endregion

					#region States.waitingLinTableDif

				case States.waitingLinTableDif:
				{
					// Wait for completion of sensor linear Tabel transmission
					
					progress=progressData.GetProgressInfo(9, lintab.Progress, jobType);
					lintab.DoJob();
					if (lintab.CommFunctionState==JobStates.done)
					{
						if (lintab.Success)
						{
							state = States.falseSignalSuppression;
						}
						else
						{
							lastError = "E" + lintab.CommStatus.ToString() + "\n" + 
								lintab.ErrorMessage;
							state = States.doneError;
						}
					}
					
					break;
				}
					#endregion

					#region States.falseSignalSuppression
				case States.falseSignalSuppression:
				{
					// id is set in preDownloadActions, which every path passes through before this
					// point.
					switch (id.MeasType)
					{
						case ZalvarenSubDeviceId.MeasuringTypes.puls:
						case ZalvarenSubDeviceId.MeasuringTypes.flex:
						case ZalvarenSubDeviceId.MeasuringTypes.son:
						{
							// In this case: check if FalseSignalSuppression values are available
							if(devData.Variables["FalseSignalSuppression"].Status == 
								InstanceVariables.InstanceDataStatusTypes.defaultData)
							{
								state = States.waitFalseSignalSuppression;
								changedParameterList.Add("FalseSignalSuppression");
							}
							else
							{
								state = States.falseSignal;
							}

							break;
						}

						case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
						case ZalvarenSubDeviceId.MeasuringTypes.barDif:
						case ZalvarenSubDeviceId.MeasuringTypes.barRel:
						{
							// In this cases skip the FalseSignalSuppression transmission
							state = States.hartParameter;
							break;
						}

						default:
						{
							// Other cases skip the FalseSignalSuppression transmission
							state = States.hartParameter;
							break;
						}
					}
			
					break;
				}
					#endregion

					#region States.waitFalseSignalSuppression
				case States.waitFalseSignalSuppression:
				{
					// In this case: check if false Signal download is required
					if(devData.Variables["FalseSignal"].Status == 
						InstanceVariables.InstanceDataStatusTypes.defaultData)
					{
						state = States.falseSignal;
					}
					else
					{
						state = States.hartParameter;
					}
					break;
				}
					#endregion

					#region States.falseSignal
				case States.falseSignal:
				{
					// In this case: check if false Signal download is required
					if(devData.Variables["FalseSignal"].Status == 
						InstanceVariables.InstanceDataStatusTypes.defaultData)
					{
						progress=progressData.GetProgressInfo(15, 0.5, jobType);

						RequestfSCurve = new RequestEchoCurves();
						RequestfSCurve.FalseSignalDownload = true;

						JobRequestData req = new JobRequestData();
						req.JobType = CommJob.JobTypes.falseSignal;
						req.SpecificData = RequestfSCurve.SerializeXml();

						DownLoadFalseSignalP2 = new CommJobEchoP2(req, 
							commServer, devData, context,
							parList, transactionsList, dictionary);
						state = States.waitFalseSignal;
					}
					else
					{
						state = States.hartParameter;
					}
			
					break;
				}
					#endregion

					#region States.waitFalseSignal
				case States.waitFalseSignal:
				{
					// wait for result of false signal download
					DownLoadFalseSignalP2.DoJob();
					if(DownLoadFalseSignalP2.JobState == CommJob.JobStates.done)
					{
						this.Success = DownLoadFalseSignalP2.Success;
						if(Success == false)
						{
							this.lastError = DownLoadFalseSignalP2.GetLastError();
							state = States.doneError;
						}
						else
						{
							state = States.hartParameter;
						}
					}
					break;
				}
					#endregion

					#region States.hartParameter
				case States.hartParameter:
				{
					// Send Hart parameters

					hartTransmissionIndex = -1;
					items = this.getDownloadItemList("hart");
					// HART items are sent only over a HART connection; otherwise they are skipped
					// silently.
					if (items.Count > 0 && commServer.ConnectedViaHart())
					{
						state = States.waitingHartParameter;
					}
					else
					{
						state = States.modificationDate;
					}

					break;
				}
					#endregion

					#region States.waitingHartParameter

				case States.waitingHartParameter:
				{
					// Wait for completion of Hart parameters 
					bool init = true;
					if (this.hartComm != null)
					{
						if (hartComm.PollAsync()) 
						{
							if (hartComm.GetCommStatus() <= 1)
							{
								// In this case, the Hart reply was received if it exists
								commStatus = hartComm.GetResponseCode();
								if (commStatus != 0)
								{
									// hartTransmissionIndex still points at the item whose reply
									// was just polled.
									HartTransaction tr = (items[hartTransmissionIndex] as upDownloadItem).LinkedTransaction as HartTransaction;

									string s = "HART Response Code:" + commStatus.ToString() + 
										" with Command " + tr.CommandNumber;

									errorLogger.Add(s);
								}
							}
							else 
							{
								lastError = "E" + hartComm.GetCommStatus().ToString() + "\n" + hartComm.GetErrorText();
								state = States.doneError;
								init = false;

							}
						}
						else
						{
							init = false;
						}
					}

					if (init)
					{
						hartTransmissionIndex++;
						if (hartTransmissionIndex < items.Count)
						{
							upDownloadItem val = items[hartTransmissionIndex] as upDownloadItem;

							this.hartComm = commServer.NewHartCommunication(
								(val.LinkedTransaction as HartTransaction).CommandNumber);

							val.SetDownloadDataHart(hartComm, devData);

						}

						else
						{
							state = States.modificationDate;						
						}
					}
									
					break;
				}


				#endregion

					#region States.modificationDate

				case States.modificationDate:
				{
					// Modify the DeviceModificationDate

					modificationDate = new SpecialCommFunctionModificationDate( commServer, context, 
						SpecialCommFunctions.CommFunctionOperations.download, devData,  parList, transactionsList); 
					
					state = States.waitingModificationDate;

					break;
				}
					#endregion

					#region States.waitingModificationDate
		
				case States.waitingModificationDate:
				{
					// Wait for modification of DeviceModificationDate

					modificationDate.DoJob();

					if (modificationDate.CommFunctionState == JobStates.done)
					{
						if (modificationDate.Success)
						{
							state = States.reload;
						}
						else
						{
							lastError = "E" + modificationDate.CommStatus.ToString() + "\n" + 
								modificationDate.ErrorMessage;
							state = States.doneError;	
						}
					}
						
					break;
				}
					#endregion


					#region States.reload
				case States.reload:
				{
					// Reload parameter data from device

					JobRequestData req = new JobRequestData();
					req.JobType = CommJob.JobTypes.uploadGui;
					// The reload rereads only the names gathered in changedParameterList during
					// this job.
					reloadJob = new CommJobUploadP2(req, commServer, devData, parList, transactionsList, context,
						dictionary, changedParameterList);
					state = States.waitingReload;
					break;
				}
					#endregion

					#region States.waitingReload

				case States.waitingReload:
				{
					// Wait for completion of reload
					
					progress=progressData.GetProgressInfo((int)state, ((double)reloadJob.Progress.Percent)/100F, jobType);
					
					reloadJob.DoJob();

					if (reloadJob.JobState == JobStates.done)
					{
						this.Success = reloadJob.Success;
						if (Success == false)
						{
							this.lastError = reloadJob.GetLastError();
							state = States.doneError;

						}
						else
						{
							state = States.doneOk;
							// After a successful reload the reloaded instance replaces devData;
							// GetVariables returns it.
							devData = reloadJob.GetVariables();
						}
					}
					
					break;
				}
					#endregion

					#region States.doneOk

				case States.doneOk:
				{
					// Nothing more to do 

					progress = new ProgressInfo(jobType, "", 100, false);

					Success = true;
					jobDone = true;

					break;
				}
					#endregion

					#region States.doneError

				case States.doneError:
				{
					// Nothing more to do 

					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;

					break;
				}
					#endregion

			}

		}


		/// <summary>
		/// Returns specific information
		/// </summary>
		/// <returns>Result serive</returns>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// commStatus holds only the last VVO or HART status, so the end state is checked too.
			if (commStatus == 0 && state != States.doneError)
			{
				CsrUpDownload val = new CsrUpDownload();
				val.DeviceName = deviceName;

				res.SpecificData = val;
			}
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), this.lastError);
		}


		/// <summary>
		/// Releases all resources
		/// </summary>
		public override void Release()
		{
			if (lintab != null) lintab.Cancel();

			if (comm != null) comm.Release();
		}

		/// <summary>
		/// Creates the list of Vvo-Transactions from parameterview and devicedata
		/// needed to perform the download-operation
		/// </summary>
		/// <returns></returns>
		private ArrayList getDownloadItemList(string transactionType)
		{
			return getDownloadItemList(transactionType, null);
		}
	
		/// <summary>
		/// Builds the sorted list of writable parameters whose transaction matches transactionType
		/// ("vvo" or "hart") and that count as changed. A parameter counts as changed when its
		/// change-counter group differs, when it is modified or not yet read, or when it is new.
		/// DownloadException "1" or a failed firmware version check then clears it again. Any other
		/// type string finds no transaction and yields an empty list. Reads this.changeCounters, so
		/// it must not run before the counters have been loaded.
		/// </summary>
		private ArrayList getDownloadItemList(string transactionType, ArrayList changedParameterList)
		{
			ArrayList items = new ArrayList(); 

			foreach(InstanceVariable nview in devData.Variables)
			{
				Parameter p = parList.Items.GetItemByName(nview.ID);

				#region Has the download to be performed
				if (p != null && !(bool) p.GetPropertyValue("ReadOnly", context, devData, dictionary, "", 0, false))
				{
					Transaction t = null;
						
					if(transactionType=="vvo")t = this.transactionsList.Items.GetItemByName((string)p.GetPropertyValue("TransactionName",""));
					if(transactionType=="hart")t = this.transactionsList.Items.GetItemByName((string)p.GetPropertyValue("HartWriteTransactionName",""));
					
					if (t != null)
					{
						// Parameter and transaction do exist
						bool changed = false;
						string pClass=(string)p.GetPropertyValue("ParameterClass","");
						// Parameters of class "L" and "S" ignore change counters; only their
						// Modified or availability status can select them.
						if(pClass!="L" && pClass!="S")
						{
							string counterName=(string)p.GetPropertyValue("ChangeCounterGroup","");
							if(counterName!="")
							{
								// The lookup depends on ChangeCounter equality by group name; a
								// group missing from the loaded list leaves changed untouched.
								int counterIndex=this.changeCounters.IndexOf(new ChangeCounter(counterName));
								if(counterIndex>=0 && ((ChangeCounter)(this.changeCounters[counterIndex])).IsEqual()!=true)
								{
									changed=true;
								}
							}
						}

						// When parameter has changed or is new
						if ((nview.Modified == 1)
							|| (nview.Status == InstanceVariables.InstanceDataStatusTypes.defaultData))
						{
							changed = true;
						}

						// parameter is not removed by down - exception
						ElementPropertyConst val = p.PropertyList.GetItemByName("DownloadException") as ElementPropertyConst;
						// This override comes after the modified check, so a parameter with
						// DownloadException "1" is never sent, even when the user edited it.
						if (val != null && val.ConstValue == "1")
							changed = false;

						// parameter is not removed by version
						if (!p.CheckVersion(context.OnlineInfo.FirmwareVersion))
							changed = false;

						if (t as VvoTransaction != null)
						{
							if(changed)
							{
								// Only the VVO pass records names, so the reload job rereads these
								// parameters. HART items are not added here.
								if(changedParameterList != null)
									changedParameterList.Add(p.Name);

								// Get the VvoIndex for the transaction
								VvoTransaction tVvo = t as VvoTransaction;
								int[] indexValues = new int[tVvo.IndexList.Length];
								for(int i=0; i<indexValues.Length; i++)
								{
									VvoIndex vIndex = tVvo.IndexList[i];
									if( vIndex is VvoIndexRef )
										indexValues[i] = (vIndex as VvoIndexRef).GetData(null, devData);
									else	// VvoIndexEnum case!
										if( vIndex is VvoIndexEnum )
										indexValues[i] = 0;
									else
										indexValues[i] = (vIndex as VvoIndexConst).IndexValue;
								}										

								upDownloadItem value = new upDownloadItem(0, t, indexValues);
								value.Order = (int) p.GetPropertyValue("DownloadOrder", 0);
								items.Add(value);
								if(val != null)
									value.DownloadException = val.ConstValue;
							}
						}
                        #region HartTransaction
						if (t as HartTransaction != null)
						{
							if (changed)
							{
								HartTransaction tHart = t as HartTransaction;

								upDownloadItem value = new upDownloadItem(0, t, null);
								value.Order = (int) p.GetPropertyValue("DownloadOrder", 0);
								items.Add(value);
							}
						}
					    #endregion
					}
				}
				#endregion
			}

			// Sorting relies on upDownloadItem's comparison, which is set up through Order
			// (DownloadOrder, default 0). This fixes the order in which parameters reach the
			// device.
			items.Sort();

			return items;
		}
		
		
		/// <summary>
		/// Gets the current state of variables  
		/// Use it after the job finished
		/// </summary>
		public override InstanceVariables GetVariables()
		{
			return devData;
		}


		public override bool VariablesChanged
		{
			// Always reports a change, since the reload may have updated the variables.
			get{return true;}
		}
		
		/// <summary>
		/// Runs from the constructor when the request asks to download everything. It marks every
		/// writable parameter that has a VVO transaction name and passes the firmware check as
		/// changed offline. FalseSignal and FalseSignalSuppression are marked too, when present.
		/// </summary>
		private void setAllParameterModified()
		{
			foreach(InstanceVariable nvr in devData.Variables)
			{
				Parameter p = parList.Items.GetItemByName(nvr.ID);
				if (p != null && !(bool) p.GetPropertyValue("ReadOnly", context, devData, dictionary, "", 0, false))
				{

						if ((((string)p.GetPropertyValue("TransactionName","")) != ""))
						{
							// tranaction is ok
							bool ok = true;

							// parameter is not removed by version
							if (!p.CheckVersion(context.OnlineInfo.FirmwareVersion))
								ok = false;


							if (ok)
								nvr.SetOfflineChanged();
						}
				}
			}
			
			InstanceVariable var = devData.GetVariable("FalseSignal");
			if(var != null)
				var.SetOfflineChanged();
			
			var = devData.GetVariable("FalseSignalSuppression");
			if(var != null)
				var.SetOfflineChanged();
		}

	}
}
