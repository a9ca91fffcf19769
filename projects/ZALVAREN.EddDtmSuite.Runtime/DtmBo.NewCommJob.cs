/*
 * Routes a communication request into the job queue. The request's JobType selects a case, and the
 * device family in context.FunctionNameSpace usually picks the concrete CommJob class. The new job
 * gets a priority and a one-shot or cyclic mode before it is added to jobs and the timer is
 * started. Many cases first queue a CommJobDeviceIdent with NextStartTime 1, so the device is
 * identified before the main job. All jobs share the DtmBo fields commServer, context and
 * dictionary. Many also take parList, transactionsList and either the stored devData or the
 * onlineData set, sometimes as an InstanceVariables object rebuilt from its serialized form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using VVO.EddDtmSuite.Runtime;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <siring name="DtmBo">
	/// Implements all interfaces required to exchange data.
	/// The intefaces correspond to standard interfaces defined in the specification
	/// FDT3.0_Specification_Part_2_v211
	/// </siring>
	public partial class DtmBo : IDtm, IDtmInformation, IFdtEvents, IDtmParameter, 
		IDtmActiveXInformation, IDtmOnlineParameter, IDtmChannel,
		UCOMIPersistPropertyBag, UCOMIPersistStreamInit, UCOMIPersist, IDtmBo,
		IDtmOnlineDiagnosis, IDtmDocumentation, IDtmSingleDeviceDataAccess,
		IDtmSingleInstanceDataAccess, IDtm2, IDtmInformation2, IDtmDiagnosis, IDtmHardwareIdentification
	{
		#region new comm job function, different JobType classes
		/// <summary>
		/// Turns one job request into one or more CommJob entries in the queue and starts the timer
		/// that processes them. Returns false when the queue is missing, a release of communication
		/// is waiting for jobs to finish, (for most job types) communication is not possible, or a
		/// page upload, a false signal request, echo curves, an offset correction or a device trend
		/// are asked of a family that has none.
		/// Returns true for job types that have no case here, without queuing anything.
		/// </summary>
		private bool newCommJob(JobRequestData jobData) 
		{
			// Debug.WriteLine is compiled only into DEBUG builds, so this trace and the one at the
			// end of the method cost nothing in a release build.
			Debug.WriteLine("DTM-BO newCommJob()" + jobData.JobType.ToString(), "DataHandling");
			// Both conditions are checked before any job object is built. If either fails, control
			// goes to the else branch at the end and nothing is added to the queue or started.
			if(jobs != null && releaseCommState != PrepareToReleaseCommunicationStates.waitingForJobs )
			{
				// job always holds the object built most recently. Cases that queue two jobs reuse
				// it, first for the identification job and then for the main job. After the switch
				// it therefore names the last job added, which is the one the closing trace
				// prints.
				CommJob job = null;

				ZalvarenSubDeviceId idDevData = new ZalvarenSubDeviceId(devData.GetVariable("SubDeviceType").ValueStr);

				// Each case body is wrapped in braces up to the dataCollect case. That lets
				// several cases declare locals with the same names, such as deviceCatalogData,
				// without clashing.
				switch(jobData.JobType)
				{
					// A plain identification request queues only the CommJobDeviceIdent. It keeps
					// the queue's default NextStartTime, unlike the identification jobs queued
					// ahead of other work below, which set it to 1.
					case CommJob.JobTypes.ident:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobDeviceIdent(
								jobData,
								commServer,
								context,
								dictionary,
								devData.GetVariable("SubDeviceType").ValueStr);
							// Priority and JobMode are set before Add, so the queue already sees
							// them when it takes the job. startTimer comes after Add, so the timer
							// starts with the job already in place. Every case below keeps this
							// order.
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;

						break;
					}

					// The equal check is built from the stored devData together with the parameter
					// and transaction lists, not from onlineData.
					case CommJob.JobTypes.equalCheck:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobEqualCheck(jobData,
								commServer,
								devData,
								parList,
								transactionsList,
								context,
								dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					// This case differs from its neighbours: without communication it returns
					// true. The caller then sees success although nothing was queued.
					case CommJob.JobTypes.singleVvoParameterUpload:
					{
						if(context.CommunicationPossible == true)
						{
							// The single-parameter jobs in this and the next two cases take only
							// the request, the comm server and the dictionary. They need no device
							// data or parameter list, and the family namespace is not consulted.
							job = new CommJobReadVvoParameter(jobData,
								commServer,
								dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return true;
						break;
					}
					case CommJob.JobTypes.singleVvoParameterDownload:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobWriteVvoParameter(jobData,
								commServer,
								dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.singleVvo3Parameter:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobVvo3Parameter(jobData,
								commServer,
								dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}

					// The three upload types share one block. Which GUI or FDT path asked is kept
					// only in the JobType copied onto the upload job further down.
					case CommJob.JobTypes.uploadFdt:
					case CommJob.JobTypes.uploadGui:
					case CommJob.JobTypes.uploadGuiNonSync:
					{
						if(context.CommunicationPossible == true)
						{
							// With ConnectionState NoParameterSet, no identification job is
							// queued, and the upload runs alone.
							if (context.ConnectionState != DtmContext.ConnectionStates.NoParameterSet)
							{
								job = new CommJobDeviceIdent(
									jobData,
									commServer,
									context,
									dictionary,
									devData.GetVariable("SubDeviceType").ValueStr);
								job.Priority = 0;
								job.NextStartTime = 1;
								job.JobMode = CommJob.JobModes.oneShot;
								jobs.Add(job);
							}

							// The upload job is handed an InstanceVariables object rebuilt from
							// devData's serialized XML rather than the devData field itself.
							InstanceVariables deviceCatalogData = InstanceVariables.DeSerialize(devData.Serialize());
							// For the non-synchronised GUI upload, the rebuild from devData made
							// on the previous line is discarded. An object rebuilt from
							// onlineData's serialized form is used instead.
							if (jobData.JobType == CommJob.JobTypes.uploadGuiNonSync)
							{
								deviceCatalogData = InstanceVariables.DeSerialize(onlineData.Serialize());
								// Only the P3 family and Dis are handled for a GUI upload. Any other
								// namespace refuses it: the identification job queued above is taken
								// out again and false is returned.
								switch(context.FunctionNameSpace)
								{
									case "P3":
									case "P3Bar":
									case "P3FMCW":
									{
										// The P3 family goes through CommJobFactoryP3.UploadSwl
										// rather than a constructor, so the concrete upload class
										// for P3, P3Bar and P3FMCW is chosen inside the factory.
										job = CommJobFactoryP3.UploadSwl(jobData,
											commServer,
											deviceCatalogData,
											parList,
											transactionsList,
											context,
											dictionary);
										break;
									}
									case "Dis":
									{
										job = new CommJobUploadJobDis82(jobData,
											commServer,
											deviceCatalogData,
											parList,
											transactionsList,
											context,
											dictionary,
											null);
										break;
									}
									default:
										// job is still null here when the identification step was
										// skipped for NoParameterSet. The null test then simply
										// skips the removal before false is returned.
										if (job != null)
											jobs.Items.Remove(job);
										return false;
								}
							}
							else
							{
								// The synchronous upload maps each family to its own upload class.
								// MetScanPr and PlicsRadioRTFunctions share CommJobUploadMet6xx,
								// and the P3 family again goes through CommJobFactoryP3, this time
								// through Upload.
								switch(context.FunctionNameSpace)
								{
									case "plics":
									{
										job = new CommJobUploadP2(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
										break;
									}
									case "protrac":
									{
										job = new CommJobUploadProTrac(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
										break;
									}
									case "P3":
									case "P3Bar":
									case "P3FMCW":
									{
										job = CommJobFactoryP3.Upload(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary);
										break;
									}
									case "MetScanPr":
									case "PlicsRadioRTFunctions":
									{
										job = new CommJobUploadMet6xx(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
										break;
									}
									case "plicsmobile":
									{
										job = new CommJobUploadPlicsmobile(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
										break;
									}
									case "Modbus":
									{
										job = new CommJobUploadModbus(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
										break;
									}
									case "Dis":
									{
										job = new CommJobUploadJobDis82(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
										break;
									}
								}
							}

							// The request's JobType is copied onto the job because one class
							// serves all three upload types. Later code that compares JobType, as
							// the dynamicValues search does, can then tell a GUI upload from an
							// FDT upload.
							job.JobType = jobData.JobType;
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;

							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					// Both download types build the data to write and a downloadAll flag first,
					// then pick the family's download class. The identification job, when there is
					// one, is queued ahead of it.
					case CommJob.JobTypes.downloadFdt:
					case CommJob.JobTypes.downloadGui:
					{				
						if(context.CommunicationPossible == true)
						{
							// downloadAll stays false on the FDT path. Only the GUI path below can
							// set it, from the request it receives.
							bool downloadAll = false;
							InstanceVariables downloadData = null;

							// An FDT download always queues an identification job, with no
							// connection-state or type-check test, and writes the stored devData.
							if (jobData.JobType == CommJob.JobTypes.downloadFdt)
							{
								job = new CommJobDeviceIdent(
									jobData,
									commServer,
									context,
									dictionary,
									devData.GetVariable("SubDeviceType").ValueStr);

								job.Priority = 0;
								job.NextStartTime = 1;
								job.JobMode = CommJob.JobModes.oneShot;
								jobs.Add(job);

								// The request is built from devData's XML and then serialized back
								// into jobData.SpecificData. The download job constructed below
								// therefore receives SpecificData in the same DownloadRequestInfo
								// form that a GUI download brings with it.
								DownloadRequestInfo downloadRequest = new DownloadRequestInfo();
								downloadRequest.InstanceDataXml = devData.Serialize();
								downloadData = InstanceVariables.DeSerialize(downloadRequest.InstanceDataXml);
								downloadAll = false;
								jobData.SpecificData = downloadRequest.Serialize();
							}
							else
							{
								// A GUI download queues an identification job only when the online
								// type check has finished as checkedOk. In any other type-check
								// state, the download job is queued alone.
								if (context.OnlineInfo.TypeCheckState == OnlineDeviceTypeInfo.TypeCheckInfo.checkedOk)
								{
									job = new CommJobDeviceIdent(
										jobData,
										commServer,
										context,
										dictionary,
										devData.GetVariable("SubDeviceType").ValueStr);

									job.Priority = 0;
									job.NextStartTime = 1;
									job.JobMode = CommJob.JobModes.oneShot;
									jobs.Add(job);
								}

								// On this path SpecificData must already hold a serialized
								// DownloadRequestInfo. It supplies both the instance data to write
								// and the DownloadAll flag.
								DownloadRequestInfo downloadRequest = DownloadRequestInfo.DeSerialize(jobData.SpecificData);
								downloadData = InstanceVariables.DeSerialize(downloadRequest.InstanceDataXml);
								// The flag is inverted on the way in. A request with DownloadAll
								// true gives downloadAll false, and one with DownloadAll false
								// gives true. Only the P3, P3FMCW and P3Bar download classes
								// receive this value.
								downloadAll = !downloadRequest.DownloadAll;
							}

							// The data is passed through PrepareForChangedSerialnumber with the
							// serial number read online before any download job is constructed.
							// Every family's download class therefore starts from data already
							// prepared by that call.
							DtmMethodsBase.PrepareForChangedSerialnumber(
								downloadData,
								context.OnlineInfo.SerialNumber,
								context);

							// Unlike the upload branches, P3Bar has its own download class here.
							// P3 and P3FMCW share CommJobDownloadP3, and both P3 classes also
							// receive onlineData.
							switch(context.FunctionNameSpace)
							{
								case "plics":
								{
									job = new CommJobDownloadP2(jobData, commServer, downloadData, parList, transactionsList, context, dictionary);
									break;
								}
								case "protrac":
								{
									job = new CommJobDownloadProTrac(jobData, commServer, downloadData, parList, transactionsList, context, dictionary);
									break;
								}
								case "P3":
								case "P3FMCW":
								{
									job = new CommJobDownloadP3(jobData, commServer, downloadData, parList, transactionsList, context, dictionary, onlineData, downloadAll);
									break;
								}
								case "P3Bar":
								{
									job = new CommJobDownloadBarP3(jobData, commServer, downloadData, parList, transactionsList, context, dictionary, onlineData, downloadAll);
									break;
								}
								case "MetScanPr":
								case "PlicsRadioRTFunctions":
								{
									job = new CommJobDownloadMet6xx(jobData, commServer, downloadData, parList, transactionsList, context, dictionary);
									break;
								}
								case "plicsmobile":
								{
									job = new CommJobDownloadPlicsmobile(jobData, commServer, downloadData, parList, transactionsList, context, dictionary);
									break;
								}
								case "Modbus":
								{
									job = new CommJobDownloadModbus(jobData, commServer, downloadData, parList, transactionsList, context, dictionary);
									break;
								}
								case "Dis":
								{
									job = new CommJobDownloadDis82(jobData, commServer, downloadData, parList, transactionsList, context, dictionary);
									break;
								}
							}

							job.JobType = jobData.JobType;
							job.Priority = 0;
							// The download job gets NextStartTime 2, while the identification job
							// queued ahead of it on either path gets 1.
							job.NextStartTime = 2;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							
							startTimer();
							// PauseRequest is called only in this case, after both jobs are in the
							// queue and the timer has been started.
							jobs.PauseRequest();
						}
						else
							return false;
						break;
					}
					// At most one dynamic-values job is created per queue. A later request reuses
					// the existing one instead of adding another.
					case CommJob.JobTypes.dynamicValues:
					{
						if(context.CommunicationPossible == true)
						{
							// When a dynamicValues job is already queued, the request's GUI is
							// registered on it and its NextStartTime is set to the current
							// DateTime ticks. The method then returns true without building
							// anything. For example, a second GUI asking for live values is
							// attached to the job the first one created.
							for (int i = 0; i < jobs.Items.Count; i++)
							{
								if (jobs.Items[i].JobType == CommJob.JobTypes.dynamicValues)
								{
									jobs.Items[i].RegisterGui(jobData.GuiId);
									jobs.Items[i].NextStartTime = DateTime.Now.Ticks;
									// A null or empty SpecificData skips SetJobParameter, so the
									// existing job keeps the parameters it already had.
									if(jobData.SpecificData != null && jobData.SpecificData != String.Empty)
									{
										jobs.Items[i].SetJobParameter(jobData.SpecificData);
									}
									return true;
								}
							}

							switch(context.FunctionNameSpace)
							{
								case "plics": {
									job = new CommJobDynValuesPlics(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
								// The protrac and P3 dynamic-values jobs have their OnEditVariable
								// event wired to DtmBo_OnEditVariable. The plics, plicsmobile,
								// Modbus and Dis jobs built here get no such subscription.
								case "protrac": {
									job = new CommJobDynValuesProTrac(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								((CommJobDynValuesProTrac)job).OnEditVariable += new EditVariableEventDelegate(this.DtmBo_OnEditVariable);
								break;}
								case "P3": 
								case "P3Bar":
								case "P3FMCW": {
								job = new CommJobDynValuesP3(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								((CommJobDynValuesP3)job).OnEditVariable += new EditVariableEventDelegate(this.DtmBo_OnEditVariable);
								break;}
								case "MetScanPr":
								case "PlicsRadioRTFunctions": {	
									// For these two namespaces, the functions object from
									// GetFunctionsByNamespace decides between two job generations.
									// If IsCompatibleVersion("B", devData) holds, the class is
									// chosen by measuring type; otherwise CommJobDynValuesMetV1 is
									// used.
									MetScanPrMethods methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
									if (methods.IsCompatibleVersion("B", devData))
									{
										// The measuring type is read through
										// devData.Variables["SubDeviceType"], the indexer, rather
										// than through GetVariable as elsewhere in this method.
										ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
										// Only Met6xx and Prad6x produce a job. Any other
										// measuring type leaves job null, so nothing is queued,
										// and the method still returns true at the end.
										switch (devId.MeasType)
										{
											case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
												job = new CommJobDynValuesMetV2(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
												break;

											case ZalvarenSubDeviceId.MeasuringTypes.Prad6x:
												job = new CommJobDynValuesPradJob(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
												break;
										}

										// Only the MetV2 job is subscribed to OnEditVariable; the
										// Prad job built above is not.
										if (job is CommJobDynValuesMetV2)
											((CommJobDynValuesMetV2)job).OnEditVariable += new EditVariableEventDelegate(this.DtmBo_OnEditVariable);
									}
									else
										job = new CommJobDynValuesMetV1(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
								case "plicsmobile": {
								job = new CommJobDynValuesPMobileJob(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
								case "Modbus": {
								job = new CommJobDynValuesModbus(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
								case "Dis": {
								job = new CommJobDynValuesDis82(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
							}

							// job is null here when the namespace has no case, or when the MET
							// branch matched no measuring type. The request is then dropped
							// without a return value of false.
							if (job != null)
							{
								job.Priority = 0;
								// This is the only place in the method that sets JobMode to
								// cyclic. The search at the top of this case is what keeps a
								// second such job out of jobs.Items.
								job.JobMode = CommJob.JobModes.cyclic;
								jobs.Add(job);
								startTimer();
							}
						}
						else
							return true;
						break;
					}
					case CommJob.JobTypes.reset:
					{
						if(context.CommunicationPossible == true)
						{
							// Reset has only two classes. The P3 family uses CommJobResetP3, and
							// every other listed namespace, including protrac and Dis, uses
							// CommJobResetPlics with the same arguments.
							switch(context.FunctionNameSpace)
							{
								case "plics": 
								case "protrac": {
								job = new CommJobResetPlics(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
								case "P3": 
								case "P3FMCW": 
								case "P3Bar": {
								job = new CommJobResetP3(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
								case "MetScanPr": 
								case "PlicsRadioRTFunctions": 
								case "plicsmobile": 
								case "Modbus": 
								case "Dis": {
								job = new CommJobResetPlics(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
							}
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;

						break;
					}
					// The event list and the error list below have no else branch. Without
					// communication they break and the method returns true, with nothing queued.
					case CommJob.JobTypes.eventList:
					{
						if(context.CommunicationPossible == true)
						{
							switch(context.FunctionNameSpace)
							{
								case "protrac": {
									job = new CommJobEventListProTrac(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
								case "P3": 
								case "P3Bar":
								case "P3FMCW": {
								job = new CommJobEventListP3(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
								break;}
							}
							// Event lists run at priority 1 and start the timer with fastTimer, as
							// do the other list, curve and trend requests further down.
							job.Priority = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							
							startTimer(fastTimer);
						}
						break;
					}
					case CommJob.JobTypes.errorList:
					{
						if(context.CommunicationPossible == true)
						{
							// The error list always uses the ProTrac class, whatever the family
							// namespace.
							job = new CommJobErrorListProTrac(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
							job.Priority = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							
							startTimer(fastTimer);
						}
						break;
					}
					case CommJob.JobTypes.dcMeasurement:
					{
						if(context.CommunicationPossible == true)
						{
							// The DC measurement always uses the plics class, whatever the family
							// namespace.
							job = new CommJobDcMeasPlics(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.changeDeviceAddress:
					{
						if(context.CommunicationPossible == true)
						{
							// As with uploads, the identification job is skipped while
							// ConnectionState is NoParameterSet.
							if (context.ConnectionState != DtmContext.ConnectionStates.NoParameterSet)
							{
								job = new CommJobDeviceIdent(
									jobData,
									commServer,
									context,
									dictionary,
									devData.GetVariable("SubDeviceType").ValueStr);
								job.Priority = 0;
								job.NextStartTime = 1;
								job.JobMode = CommJob.JobModes.oneShot;
								jobs.Add(job);
							}

							// The default branch gives every family outside P3, P3Bar and P3FMCW
							// the generic address-change job, so this switch always builds one.
							switch(context.FunctionNameSpace)
							{
								case "P3": 
								case "P3Bar":
								case "P3FMCW": {
								job = new CommJobChangeDeviceAddressP3(jobData, commServer, devData, parList, transactionsList, context, dictionary);
								break;}
								default: {
								job = new CommJobChangeDeviceAddress(jobData, commServer, devData, parList, transactionsList, context, dictionary);
								break;}
							}
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					// Two one-shot jobs are queued for a status request: the identification job
					// with NextStartTime 1, then the status job with NextStartTime 0.
					case CommJob.JobTypes.getDeviceStatus:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobDeviceIdent(
								jobData,
								commServer,
								context,
								dictionary,
								devData.GetVariable("SubDeviceType").ValueStr);
							job.Priority = 0;
							job.NextStartTime = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);

							job = new CommJobGetDeviceStatus(
								jobData,
								commServer,
								dictionary,
								devData.GetVariable("SubDeviceType").ValueStr);
							job.Priority = 0;
							job.NextStartTime = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.checkTransaction:
					{
						if(context.CommunicationPossible == true)
						{
							// A transaction check always queues an identification job first,
							// without the NoParameterSet test used for uploads.
							job = new CommJobDeviceIdent(
								jobData,
								commServer,
								context,
								dictionary,
								devData.GetVariable("SubDeviceType").ValueStr);
							job.Priority = 0;
							job.NextStartTime = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							// A transaction check runs a normal upload on a copy of the device
							// data, retyped below as CHECK_TRANSACTION.
							InstanceVariables deviceCatalogData = InstanceVariables.DeSerialize(devData.Serialize());

							// This switch repeats the family-to-class mapping of the synchronous
							// upload branch. The two are separate, so a family added to one must
							// be added to the other.
							switch(context.FunctionNameSpace)
							{
								case "plics":
									job = new CommJobUploadP2(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
									break;
								case "protrac":
									job = new CommJobUploadProTrac(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
									break;
								case "P3": 
								case "P3Bar":
								case "P3FMCW": 
									job = CommJobFactoryP3.Upload(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary);
									break;
								case "MetScanPr":
								case "PlicsRadioRTFunctions":
									job = new CommJobUploadMet6xx(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
									break;
								case "plicsmobile":
									job = new CommJobUploadPlicsmobile(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
									break;
								case "Modbus":
									job = new CommJobUploadModbus(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
									break;
								case "Dis":
									job = new CommJobUploadJobDis82(jobData, commServer, deviceCatalogData, parList, transactionsList, context, dictionary, null);
									break;
							}

							job.JobType = CommJob.JobTypes.checkTransaction;
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.deviceDetails:
					{
						if(context.CommunicationPossible == true)
						{
							// Each family passes its own string argument to the details
							// constructor. P3, P3Bar and P3FMCW use the P3 variant of the class.
							switch(context.FunctionNameSpace)
							{
								case "plics":
								case "protrac":
									job = new CommJobDeviceDetails(jobData, commServer, dictionary, "20", context);
									break;
								case "P3":
								case "P3Bar":
								case "P3FMCW":
									job = new CommJobDeviceDetailsP3(jobData, commServer, dictionary, "20", context);
									break;
								case "MetScanPr":
								case "Modbus":
								case "Dis":
								case "plicsmobile":
									job = new CommJobDeviceDetails(jobData, commServer, dictionary, "4", context);
									break;
								case "PlicsRadioRTFunctions":
									job = new CommJobDeviceDetails(jobData, commServer, dictionary, "8", context);
									break;
							}
							job.Priority = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer(fastTimer);
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.falseSignal:
					{
						if(context.CommunicationPossible == true)
						{
							// P3Bar, which most P3 switches accept, has no case here. It therefore
							// reaches the default and is refused like the other families.
							switch(context.FunctionNameSpace)
							{
								case "plics":
									job = new CommJobEchoP2(jobData, commServer, onlineData, context, parList, transactionsList, dictionary);
									break;
								case "P3":
								case "P3FMCW":
									job = new CommJobEchoP3(jobData, commServer, onlineData, context, parList, transactionsList, dictionary);
									break;
								// MetScanPr and the families without a case have no echo curve job:
								// the request is refused, nothing is queued.
								case "MetScanPr":
								default:
									return false;
							}
							job.Priority = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer(fastTimer);
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.deviceCurves:
					{
						if(context.CommunicationPossible == true)
						{
							// This loop only writes a trace when a deviceCurves job is already in
							// work or waiting. It neither returns nor skips, so a further echo job
							// is still built and queued below.
							for (int i = 0; i < jobs.Items.Count; i++)
							{
								if (jobs.Items[i].JobType == CommJob.JobTypes.deviceCurves && jobs.Items[i].JobState == CommJob.JobStates.inWork)
									Debug.WriteLine("Job bereits vorhanden", "DtmBo");
								if (jobs.Items[i].JobType == CommJob.JobTypes.deviceCurves && jobs.Items[i].JobState == CommJob.JobStates.waiting)
									Debug.WriteLine("Job bereits vorhanden", "DtmBo");
							}

							switch(context.FunctionNameSpace)
							{
								case "plics":
									job = new CommJobEchoP2(jobData, commServer, onlineData, context, parList, transactionsList, dictionary);
									break;
								case "P3":
								case "P3FMCW":
									job = new CommJobEchoP3(jobData, commServer, onlineData, context, parList, transactionsList, dictionary);
									break;
								// As for a false signal request: no echo curve job, the request is refused.
								case "MetScanPr":
								default:
									return false;
							}
							job.Priority = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer(fastTimer);
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.deviceTrend:
					{
						if(context.CommunicationPossible == true)
						{
							// The plics, protrac and P3 trend jobs get an object rebuilt from
							// devData. The MET, radio, plicsmobile and Modbus families share the
							// MET6xx class and get one rebuilt from onlineData.
							switch(context.FunctionNameSpace)
							{
								case "plics":
									job = new CommJobDeviceTrendP2(jobData, commServer, InstanceVariables.DeSerialize(devData.Serialize()), context, parList, transactionsList, dictionary);
									break;
								case "protrac":
									job = new CommJobDeviceTrendProTrac(jobData, commServer, InstanceVariables.DeSerialize(devData.Serialize()), context, parList, transactionsList, dictionary);
									break;
								case "P3":
								case "P3Bar":
								case "P3FMCW":
									job = new CommJobDeviceTrendP3(jobData, commServer, InstanceVariables.DeSerialize(devData.Serialize()), context, parList, transactionsList, dictionary);
									break;
								case "MetScanPr":
								case "PlicsRadioRTFunctions":
								case "plicsmobile":
								case "Modbus":
									job = new CommJobDeviceTrendMET6xx(jobData, commServer, InstanceVariables.DeSerialize(onlineData.Serialize()), context, parList, transactionsList, dictionary);
									break;
								// Dis and the families without a case have no device trend job: the
								// request is refused, nothing is queued.
								default:
									return false;
							}
							// JobType is copied from the request so the queued trend job reports
							// deviceTrend whichever class was built.
							job.JobType = jobData.JobType;
							job.Priority = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer(fastTimer);
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.fileUpload:
					{
						if (context.CommunicationPossible == true)
						{
							// The file upload uses CommJobUploadMetFile for any family, with only
							// the request, comm server and dictionary.
							job = new CommJobUploadMetFile(jobData, commServer, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.singleDeviceDataFdt:
					{
						if(context.CommunicationPossible == true)
						{
							// Single device data access always puts an identification job in front
							// of the parameter job.
							job = new CommJobDeviceIdent(
								jobData,
								commServer,
								context,
								dictionary,
								devData.GetVariable("SubDeviceType").ValueStr);
							job.Priority = 0;
							job.NextStartTime = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);

							switch(context.FunctionNameSpace)
							{
								case "plics":
								case "protrac": {
								job = new CommJobSingleParameterPlics(jobData, commServer, dictionary, transactionsList, parList, context, singleDeviceParameterHandler);
								// SimulationActive is copied from any CommJobDynValuesPlics found
								// in the queue. If there are several, the last one in jobs.Items
								// wins. If there is none, the value stays as the constructor left
								// it.
								for (int idjob=0; idjob < jobs.Items.Count; idjob++)   
								{
									if (jobs.Items[idjob] is CommJobDynValuesPlics)
										((CommJobSingleParameterPlics)job).SimulationActive=((CommJobDynValuesPlics)jobs.Items[idjob]).SimulationActive;
								}
								break;}
								case "MetScanPr":
								case "PlicsRadioRTFunctions":
								case "plicsmobile":
								case "Modbus": {
								job = new CommJobSingleParameterMet(jobData, commServer, dictionary, transactionsList, parList, context, singleDeviceParameterHandler);
								break;}
								case "Dis": {
								// Only the Dis variant of the single-parameter job also receives
								// devData. All three receive singleDeviceParameterHandler.
								job = new CommJobSingleParameterDis82(jobData, commServer, dictionary, transactionsList, parList, context, devData, singleDeviceParameterHandler);
								break;}

							}
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.singleDeviceDataFdtP3:
					{
						if (context.CommunicationPossible == true) 
						{
							 // The P3 variant queues the same identification job, then
							 // CommJobSingleParameterP3 without looking at the family namespace.
							 job = new CommJobDeviceIdent(
								jobData,
								commServer,
								context,
								dictionary,
								devData.GetVariable("SubDeviceType").ValueStr);
							
							job.Priority = 0;
							job.NextStartTime = 1;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);

							job = new CommJobSingleParameterP3(jobData, 
								commServer, 
								dictionary, 
								transactionsList, 
								parList, 
								context, 
								singleDeviceParameterHandler);

							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);

							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.firmwareUpdate:
					{
						if(context.CommunicationPossible == true)
						{
							// The firmware update runs at priority 0 but still starts the timer
							// with fastTimer. It is the only priority 0 job in this method to do
							// so.
							job = new CommJobFirmwareUpdate(jobData, commServer, context, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer(fastTimer);
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.vvoPassword:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobVvoPassword(jobData, commServer, context, devData, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}

					case CommJob.JobTypes.changeSlaveAddress:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobChangeSlaveAddress(jobData, commServer, context, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.lockingP3:
					{
						if(context.CommunicationPossible == true)
						{
							// The four locking types in this and the next cases pick their class
							// from the job type itself, not from context.FunctionNameSpace. Each
							// takes the same arguments, devData included.
							job = new CommJobLockingP3(jobData, commServer, context, devData, parList, transactionsList, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.lockingProTrac:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobLockingProTrac(jobData, commServer, context, devData, parList, transactionsList, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.lockingMET:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobLockingMET(jobData, commServer, context, devData, parList, transactionsList, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.lockingDis82:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobLockingDis82(jobData, commServer, context, devData, parList, transactionsList, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}

					case CommJob.JobTypes.eventTestMet:
					{
						if(context.CommunicationPossible == true)
						{
							job = new CommJobEventTestMet(jobData, commServer, context, devData, parList, transactionsList, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}
					case CommJob.JobTypes.silDocument:
					{
						if (context.CommunicationPossible == true)
						{
							switch (context.FunctionNameSpace)
							{
								case "protrac":
								{
									// Only protrac, MetScanPr and the P3 family have a SIL
									// document class here.
									job = new CommJobSilDocProTrac(jobData, commServer, context, devData, parList, transactionsList, dictionary);
									break;
								}
								case "MetScanPr":
								{
									job = new CommJobSilDocMet(jobData, commServer, context, devData, parList, transactionsList, dictionary);
									break;
								}
								case "P3":
								case "P3Bar":
								case "P3FMCW":
								{
									job = new CommJobSilDocP3(jobData, commServer, context, devData, parList, transactionsList, dictionary);
									break;
								}
							}
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
						break;
					}

					
				// From here on the cases have no braces. Each still ends in break or return, so no
				// case falls through into the next.
				case CommJob.JobTypes.dataCollect:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobDataCollect(jobData, commServer, devData, parList, transactionsList, dictionary, "", context);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.standardization:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobStandardization(jobData, commServer, devData, dictionary, "", context);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.vaporCalculate:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobVaporCalculate(jobData, commServer, devData, dictionary, "", context);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.modbusRegister:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobModbusRegister(jobData,
							commServer, 
							devData, 
							dictionary, 
							"", context);

						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.offsetCorrection: 	// return sensor signal
						if (context.CommunicationPossible == true)
						{
							// The P3 offset class is the only one of the two that is not given
							// parList.
							switch (context.FunctionNameSpace)
							{
								case "plics": {
								// Only plics and the P3 radars (P3, P3FMCW) have an offset job; P3Bar
								// (its offset is the OFFSET type below) and the others refuse it.
								job = new CommJobOffsetP2(jobData, commServer, devData, context, parList, dictionary);
								break;}
								case "P3": 
								case "P3FMCW":
								{
									job = new CommJobOffsetP3(jobData, commServer, devData, context, dictionary);
									break;
								}
								default:
									return false;
							}
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
					break;
				case CommJob.JobTypes.offsetCorrectionBarP3:		// in prototype configuration page
						if (context.CommunicationPossible == true)
						{
							// This offset job is built without checking the family namespace, and
							// it works on onlineData rather than devData.
							job = new CommJobOffsetBarP3(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
							job.Priority = 0;
							job.JobMode = CommJob.JobModes.oneShot;
							jobs.Add(job);
							startTimer();
						}
						else
							return false;
					break;

				case CommJob.JobTypes.currentOutputCalibration:
					if (context.CommunicationPossible == true)
					{
						// Current output calibration is built for plics and for all three P3
						// namespaces, with the same arguments for both classes.
						switch (context.FunctionNameSpace)
						{
							case "plics": {
								job = new CommJobCurrentCalibrationP2(jobData, commServer, devData, context, parList, dictionary);
								break;}
							case "P3": 
							case "P3Bar":
							case "P3FMCW": {
									job = new CommJobCurrentCalibrationP3(jobData, commServer, devData, context, parList, dictionary);
								break;}
						}
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.hardwareExchangeP2:
				case CommJob.JobTypes.hardwareExchangeP3:
					if (context.CommunicationPossible == true)
					{
						// The two hardware exchange types share a block. The class follows from
						// the job type: P2 for hardwareExchangeP2, P3 for hardwareExchangeP3.
						if (jobData.JobType == CommJob.JobTypes.hardwareExchangeP2)
							job = new CommJobHwExchangeP2(jobData, commServer, devData, parList, transactionsList, context, dictionary);
						else
							job = new CommJobHwExchangeP3(jobData, commServer, devData, parList, transactionsList, context, dictionary);

						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.hardwareExchangeP3Sil:
					if (context.CommunicationPossible == true)
					{
						// The SIL exchange and the SIL verify case below take the same data sets,
						// but the verify constructor takes context before devData.
						job = new CommJobHwExchangeP3Sil(jobData, commServer, devData, parList, transactionsList, context, dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.hardwareVerifyP3Sil:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobHwVerifyP3Sil(jobData, commServer, context, devData, parList, transactionsList, dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.echoCurveStorage:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobEchoCurveStorage(jobData, 
							commServer, 
							devData, 
							parList, 
							transactionsList, 
							context, 
							dictionary);
						// The echo curve storage runs at priority 1 on the fast timer, like the
						// other curve requests.
						job.Priority = 1;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer(fastTimer);
					}
					else
						return false;
					break;
				case CommJob.JobTypes.falseSignalCurveBlob:
					if (context.CommunicationPossible == true)
					{
						RequestEchoCurvesP3 info = new RequestEchoCurvesP3();
						// Only the exact string "upload" sets FalseSignalUpload. Any other
						// SpecificData, including null, an empty string or "Upload", sets
						// FalseSignalDownload instead.
						if (jobData.SpecificData == "upload")
							info.FalseSignalUpload = true;
						else
							info.FalseSignalDownload = true;

						// A new request is passed to the job instead of jobData. It carries only
						// the GUI id, the fixed job type and the serialized RequestEchoCurvesP3,
						// so nothing else from the caller's request reaches the job.
						JobRequestData request = new JobRequestData();
						request.GuiId = jobData.GuiId;
						request.JobType = CommJob.JobTypes.falseSignalCurveBlob;
						request.SpecificData = info.SerializeXml();

						job = new CommJobFalseEchoBlobP3(request, 
							commServer, 
							devData, 
							parList, 
							transactionsList, 
							context, 
							dictionary);

						job.Priority = 1;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer(fastTimer);
					}
					else
						return false;
					break;

				case CommJob.JobTypes.simCard:
					if (context.CommunicationPossible == true)
					{
						// The SIM card, hardware scan, calculation and assistant jobs that follow
						// each use one class, whatever the family namespace.
						job = new CommJobSimCardPMobile(jobData, 
							commServer, 
							devData, 
							parList, 
							transactionsList, 
							context, 
							dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				case CommJob.JobTypes.scanFdt:
					if (context.CommunicationPossible == true)
					{
						// The hardware scan takes only the request, comm server, context and
						// dictionary. It reads neither devData nor onlineData.
						job = new CommJobHwScan(jobData, 
							commServer, 
							context, 
							dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				case CommJob.JobTypes.erCalculate:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobERCalculateP3(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				case CommJob.JobTypes.probeLenCalculate:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobProbeLenCalculateP3(jobData, commServer, onlineData, parList, transactionsList, context, dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				case CommJob.JobTypes.assistantDownload:
					if (context.CommunicationPossible == true)
					{
						// The assistant download is the only job in this method built with both
						// onlineData and devData.
						job = new CommJobAssiDnP3(jobData, 
							commServer, 
							onlineData, 
							devData, 
							parList, 
							transactionsList, 
							context, 
							dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				case CommJob.JobTypes.silProofTest:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobSilProofTest(
							jobData, 
							commServer, 
							onlineData,
							parList, 
							transactionsList, 
							context, 
							dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;

				case CommJob.JobTypes.linearizationAssiDownload:
					if (context.CommunicationPossible == true)
					{
						// P3 and P3FMCW share one linearization assistant class, and P3Bar has its
						// own. Both receive onlineData.
						switch (context.FunctionNameSpace)
						{
							case "P3":
							case "P3FMCW":
							{
								job = new CommJobLinAssiDownload(jobData, 
									commServer, 
									onlineData,
									parList, 
									transactionsList, 
									context, 
									dictionary);
								break;
							}
							case "P3Bar":
							{
								job = new CommJobLinAssiDownloadBar80(jobData,
									commServer, 
									onlineData,
									parList,
									transactionsList,
									context,
									dictionary);
								break;
							}
						}

						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				case CommJob.JobTypes.slaveActivation:
					if (context.CommunicationPossible == true)
					{
						job = new CommJobSlaveActivation(jobData, 
							commServer, 
							onlineData, 
							parList, 
							transactionsList, 
							context, 
							dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				case CommJob.JobTypes.sensorTrimBarP3:
					if (context.CommunicationPossible == true)
					{
						// The sensor trim is built for P3Bar by job type alone, with no namespace
						// test.
						job = new CommJobSensorTrimBarP3(jobData, 
							commServer, 
							onlineData, 
							parList, 
							transactionsList, 
							context, 
							dictionary);
						job.Priority = 0;
						job.JobMode = CommJob.JobModes.oneShot;
						jobs.Add(job);
						startTimer();
					}
					else
						return false;
					break;
				}

				// job is null here only when the case built nothing, or the job type had no case
				// at all. In cases that queue two jobs, the trace names the second.
				if (job != null)
				{
					Debug.WriteLine("New comm job:" + job.JobType.ToString(), "DTM_BO");
				}

				// Every case that leaves the switch with break arrives here. Types with no case
				// also return true here, as do the event and error lists when communication is not
				// possible.
				return true;
			}
			else
				return false;
		}
		#endregion
	}
}
