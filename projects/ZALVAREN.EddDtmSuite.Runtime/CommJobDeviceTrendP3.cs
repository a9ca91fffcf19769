/*
 * Runs one device trend job as a polled state machine: it stops recording, downloads settings and
 * starts recording, or uploads the recorded curve and writes it to a trend file in the temp
 * folder. doJob is called repeatedly, and each step method builds and sends a CommPacket on its
 * first call (StateInitialized false), then polls that packet on later calls. When a step returns
 * true, doJob moves to the next state and clears StateInitialized. The STATUS value in the
 * SpecificData XML chooses the path. GetSpecificData reports the outcome after the job is done.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ZALVAREN.EddDtmSuite.Runtime.NetCommWrapper;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Keeps at most one pending CommPacket in comm; each step replaces it, and Release frees only
	/// the current one.
	/// </summary>
	public class CommJobDeviceTrendP3 : CommJob
	{
        /// <summary>
        /// Set from the SubDeviceType variable when the job starts; TransmissionFinished declares a
        /// local of the same name that hides this field.
        /// </summary>
        private ZalvarenSubDeviceId subDeviceId;
		/// <summary>
		/// Holds the object indices passed to AddParameterG3; each step addresses the device's
		/// trend objects only through these numbers.
		/// </summary>
		private class Vvo3IndexNo
		{
			public int TrendBaseRecordSettings;
			public int TrendExtendedRecordSettings;
			public int TrendActivation;
            public int TrendStatus;
			public int TrendCurveRequestStartStopTime;
			public int TrendCurvePacketPointer;
			public int TrendCurveStatus;
			public int TrendCurvePacketCount;
			public int TrendCurveTransmissionFinished;
			public int TrendCurvePacketRead;
		}

		private Vvo3IndexNo Vvo3Index;

		/// <summary>
		/// Ordinals double as progress step ids: AddStep and GetProgressInfo are both called with
		/// (int)state, so reordering members changes which step a progress report belongs to.
		/// </summary>
		private enum States
		{
			notStarted=0,
			dnTrendStart,
			dnTrendStop,
			requestTrend,
			waitRequestTrend,
			setPacketPointer,
			packetCount,
			readCurveData,
			transmissionFinished,
			reload,
			waitingLoadChangeCounters,
			terminate,
			waitTerminate,
            doneOk,
            doneError
		};
		private States state=States.notStarted;

		CommPacket comm;
		JobRequestData initData;
		DtmContext context;
		Parameters parList;
		Transactions transactionsList;
		InstanceVariables devData;

		/// <summary>
		/// Status of the last polled packet, where 0 means success; GetSpecificData chooses between
		/// a result and error info from it.
		/// </summary>
		int commStatus=0;
		/// <summary>
		/// False means the current step must build and send its packet; true means it polls that
		/// packet. It must be cleared on every state change, or the new step would poll the
		/// previous step's packet.
		/// </summary>
		bool StateInitialized = false;

		/// <summary>
		/// Stays 0 when no enabled TBAction child carries STATUS, so such input takes the stop
		/// path.
		/// </summary>
		int dnAction;

		/// <summary>
		/// Total packets reported by the device; packetNo is the zero-based number of the packet
		/// expected next.
		/// </summary>
		uint packetCount;
		uint packetNo;

		/// <summary>
		/// Raw curve bytes, appended in packet order by ReadCurveData and parsed by
		/// TransmissionFinished.
		/// </summary>
		ArrayList curveData;

		TrendSensorInfo trendSensorInfo = new TrendSensorInfo();
		DeviceTrendInfo deviceTrendInfo;

		DateTime baseTime;
		
		XmlDocument xmlDoc;

		bool variablesChanged = false;

		ushort gui_Id;
		/// <summary>
		/// MaxDataLenResp minus 10; for example, 250 gives packets of 240 bytes.
		/// </summary>
		ushort packetSize;
		/// <summary>
		/// Counts packet-number mismatches over the whole read and is never reset, so the fourth
		/// mismatch ends the job with an error.
		/// </summary>
		int retryCount;

		/// <summary>
		/// Set by a step when the next state can run in the same doJob call.
		/// </summary>
		bool loop;
		/// <summary>
		/// Seconds since 1970-01-01, read from the start field of TrendStatus.
		/// </summary>
		uint trendStartTime;
		/// <summary>
		/// Bit mask of the recorded values read from the base record settings; each set bit becomes
		/// one column when the data is parsed.
		/// </summary>
		uint recordedValuesSel;

		/// <summary>
		/// Re-armed with 60 after the packet count is read and after each good packet; it is
		/// checked only when a packet read fails.
		/// </summary>
		TimeoutCheck timeout;

		/// <summary>
		/// Only stores references; no device traffic happens until doJob runs.
		/// </summary>
		public CommJobDeviceTrendP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, Parameters parList, Transactions transactionsList, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			this.initData = initData;
			this.devData = devData;
			this.context = context;
			this.parList = parList;
			this.transactionsList = transactionsList;
		}

		protected override void doJob()
		{
			// A cancel before start or after finishing ends the job at once. During the upload
			// steps the job first goes to terminate so the device is told the transfer is over.
			// Start, stop, transmissionFinished and reload continue normally.
			if (releaseRequest)
			{
				switch (state)
				{
					//User Cancel while Releasing
					case (States.notStarted):
					case (States.doneOk):
					case (States.doneError):
						this.state = States.doneError;
						this.lastError = "Canceled";
						this.Success = false;
						this.jobDone = true;
						return;
					case (States.packetCount):
					case (States.readCurveData):
					case (States.requestTrend):
					case (States.setPacketPointer):
					case (States.waitRequestTrend):
						this.state = States.terminate;
						break;
					default:
						break;
				}
			}

			// Each pass runs one state; after building a packet, a step sets loop so the packet is
			// polled in the same call.
			do
			{
				loop = false;

				switch (state)
				{
					case (States.notStarted):
                        
						progressData.StartPerc = 0;
						progressData.EndPerc = 100;
                        subDeviceId = new ZalvarenSubDeviceId(this.devData.Variables["SubDeviceType"].ValueStr);

                        Success = true;

                        // produkt info
                        SetTrendSensorInfo();

						//Check if we shall download to the device, or upload from
						if (initData.SpecificData != null)
						{
							xmlDoc = new XmlDocument();
							xmlDoc.LoadXml(initData.SpecificData);
							// Every enabled child with a STATUS element overwrites dnAction, so
							// the last one wins; valueStr must hold an integer or int.Parse
							// throws.
							foreach (XmlElement xmlElem in xmlDoc.SelectNodes("TBAction/*"))
							{
								if (xmlElem.GetAttribute("enabled")=="1")
								{
									XmlElement cmd = (XmlElement)xmlElem.SelectSingleNode("STATUS");
									if (cmd!=null)
										dnAction = int.Parse(cmd.GetAttribute("valueStr"));
								}
							}

							// 0 stops recording, 1 downloads settings and starts, and any other
							// value uploads. The upload registers two progress steps with weights
							// 2 and 88.
							switch (dnAction)
							{
								case 0:
									progressData.AddStep((int)States.dnTrendStop,100,dictionary.Text("axel_sId_129"));
									state = States.dnTrendStop;
									break;
								case 1:
									progressData.AddStep((int)States.dnTrendStart,50,dictionary.Text("axel_sId_130"));
									state = States.dnTrendStart;
									break;
								default:
									progressData.AddStep((int)States.requestTrend,2,dictionary.Text("axel_sId_128"));
									progressData.AddStep((int)States.readCurveData,88,dictionary.Text("axel_sId_127"));
									state = States.requestTrend;
									break;
							}
						}
						else
							state = States.doneOk;

						// Both branches reach this point; without SpecificData the job goes
						// straight to doneOk with no device traffic. loop runs the chosen state in
						// this same call.
						StateInitialized = false;
						progress = progressData.GetProgressInfo((int) state,0.1,jobType);
						loop = true;
						break;

					#region DownloadTrendSettings
					// After a successful start, the device's change counters are reloaded so
					// devData matches the device.
					case (States.dnTrendStart):
						if (DnTrendStart())
						{
							progress = progressData.GetProgressInfo((int) state,1,jobType);
							state = States.reload;
							StateInitialized = false;
						}
						break;
					#endregion

					#region StopTrend
					// Stopping needs no reload; the job ends right after the write succeeds.
					case (States.dnTrendStop):
						if (DnTrendStop())
						{
							progress = progressData.GetProgressInfo((int) state,1,jobType);
							state = States.doneOk;
							StateInitialized = false;
						}
						break;
					#endregion

					#region Setting curve range and therefore request
					// The device is given the time range and packet size; the data is prepared on
					// the device side and fetched in the next states.
					case (States.requestTrend):
						if (RequestTrend())
						{
							progress = progressData.GetProgressInfo((int) state,0.2,jobType);
							state = States.waitRequestTrend;
							StateInitialized = false;
						}
						break;
					#endregion

					#region Wait for request of trend finished
					case (States.waitRequestTrend):
						if (WaitRequestTrend())
						{
							progress = progressData.GetProgressInfo((int) state,0.7,jobType);
							state = States.packetCount;
							StateInitialized = false;
						}
						break;
					#endregion

					#region read packet count
					case (States.packetCount):
						if (ReadPacketCount())
						{
							progress = progressData.GetProgressInfo((int) state,0.9,jobType);
							state = States.readCurveData;
							StateInitialized = false;
						}
						break;
					#endregion
					#region Set packet pointer to given packet number
					// Reached only after ReadCurveData received the wrong packet number; it
					// rewinds the device to packetNo and then reads again.
					case (States.setPacketPointer):
						if (SetPacketPointer())
						{
							state = States.readCurveData;
							StateInitialized = false;
						}
						break;
					#endregion
					#region read curve data
					// ReadCurveData sets the next state itself. Clearing StateInitialized here
					// matters when it moves to transmissionFinished, because that branch does not
					// clear it, and TransmissionFinished must build a new packet.
					case (States.readCurveData):
						if (ReadCurveData())
							StateInitialized = false;
						break;
					#endregion
					#region all curve packets transfered - retreive settings
					// Progress is reported on every pass while the finish packet is pending.
					case (States.transmissionFinished):
						progress = progressData.GetProgressInfo((int) state,0.7,jobType);
						if (TransmissionFinished())
						{
							state = States.doneOk;
							StateInitialized = false;
						}
						break;
					#endregion

					#region Reload DevData
					// The loader is driven by repeated DoJob calls in the next state; creating it
					// sends nothing by itself.
					case (States.reload):
						changeCounterLoader =
							new SpecialCommFunctionChangeCounterP3(
							commServer,
							context,
							SpecialCommFunctions.CommFunctionOperations.upload,
							devData,
							parList,
							transactionsList);

						state = States.waitingLoadChangeCounters;
						break;

						#endregion


						#region Wait For VariableLoading
					// On success the loaded change counters are written into devData; on failure
					// lastError becomes "E", the loader's status, a line break and its message.
					case (States.waitingLoadChangeCounters):
						changeCounterLoader.DoJob();
						if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
						{
							P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

							if (changeCounterLoader.Success)
							{
								//write the loaded values to VariableDataStore
								changeCounterLoader.SetChangeCounters(devData);
								this.state = States.doneOk;
							}
							else
							{
								this.lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
								this.state = States.doneError;
							}
						}
						break;
						#endregion


					#region NetComm-Terminate
					// Sends the same TrendCurveTransmissionFinished write as TransmissionFinished.
					// loop is not set, so the packet is first polled on the next call.
					case (States.terminate):
						this.comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
						this.comm.AddParameterG3(1,Vvo3Index.TrendCurveTransmissionFinished);
						CommPacket.VvoStructElement[] elements1 = new CommPacket.VvoStructElement[1];
						elements1[0] = new CommPacket.VvoStructElement("Gui_Id","UWORD",this.gui_Id);
						comm.SetDataStructG3(1,ref elements1);
						state = States.waitTerminate;
						break;
						#endregion
							
						#region wait for NetComm-Terminate
					// Completion alone ends the job as canceled; the packet's status is not read.
					case (States.waitTerminate):
						if (this.comm.PollAsync())
						{
							this.state = States.doneError;
							this.lastError = "Canceled";
							this.Success = false;
							this.jobDone = true;
							return;
						}
						break;
						#endregion
					#region finished with error
					// Both final states are repeated on every later call and keep reporting 100
					// percent.
					case (States.doneError):
						progress = new ProgressInfo(jobType,"",100,false);
						Success = false;
						jobDone = true;
						break;
					#endregion
					#region finished successfully
					case (States.doneOk):
						progress = new ProgressInfo(jobType,"",100,false);
						Success = true;
						jobDone = true;
						break;
					#endregion
				}
			}
			while (loop);
		}

		#region DownloadTrend

		/// <summary>
		/// Sends the base settings, the extended settings and Enable=1 as three parameters in one
		/// download packet, with values taken from the TB_000/Download attributes named by the _
		/// fields. After success, each attribute whose name matches a device variable is copied
		/// into devData and marked loaded. It returns false while sending or waiting and also on
		/// failure, where SetErrorStat has already moved the state to doneError.
		/// </summary>
		private bool DnTrendStart()
		{	
			if (!StateInitialized)
			{
				comm = commServer.NewCommPacket(Command.download);
				
				XmlElement dn = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("TB_000/Download");

				// baseRecordSettings
				comm.AddParameterG3(1, Vvo3Index.TrendBaseRecordSettings);
				CommPacket.VvoStructElement[] element = new CommPacket.VvoStructElement[6];
				element[0] = new CommPacket.VvoStructElement("SampleTime_ms",	"ULONG",dn.GetAttribute(this._sampleTime));
				element[1] = new CommPacket.VvoStructElement("ValueDifference",	"FLOAT",dn.GetAttribute(this._valueDifference));
				element[2] = new CommPacket.VvoStructElement("RecordMode",		"UBYTE",dn.GetAttribute(this._recordMode));
				element[3] = new CommPacket.VvoStructElement("Stop",			"UBYTE",dn.GetAttribute(this._stopMemoryFull));
				element[4] = new CommPacket.VvoStructElement("RecordedValues",	"ULONG",dn.GetAttribute(this._recordedValues));
				element[5] = new CommPacket.VvoStructElement("TriggeredValue",	"UBYTE",dn.GetAttribute(this._triggeredValue));
				comm.SetDataStructG3(1, ref element);

				// extendedRecordSettings
				comm.AddParameterG3(2, Vvo3Index.TrendExtendedRecordSettings);
				element = new CommPacket.VvoStructElement[6];
				element[0] = new CommPacket.VvoStructElement("StartTrigger", 		   "UBYTE", dn.GetAttribute(this._startTrigger));
				element[1] = new CommPacket.VvoStructElement("StopTrigger", 		   "UBYTE", dn.GetAttribute(this._stopTrigger));
				element[2] = new CommPacket.VvoStructElement("StartTriggerCondition",  "UBYTE", dn.GetAttribute(this._startTriggerCondition));
				element[3] = new CommPacket.VvoStructElement("StopTriggerCondition",   "UBYTE", dn.GetAttribute(this._stopTriggerCondition));
				element[4] = new CommPacket.VvoStructElement("StartTriggerValue",	   "FLOAT", dn.GetAttribute(this._startTriggerValue));
				element[5] = new CommPacket.VvoStructElement("StopTriggerValue",	   "FLOAT", dn.GetAttribute(this._stopTriggerValue));
				comm.SetDataStructG3(2, ref element);

				//trendActivation
				comm.AddParameterG3(3, Vvo3Index.TrendActivation);
				element = new CommPacket.VvoStructElement[1];
				element[0] = new CommPacket.VvoStructElement("Enable", "UBYTE","1");
				comm.SetDataStructG3(3,ref element);

				StateInitialized = true;

				loop = true;
				return false;
			}
			else if (comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();
				
				if (commStatus == 0)
				{
					// write base and extended variables to device-variables
					XmlElement el = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("TB_000/Download");
					// Only attributes with a matching variable are copied; others are ignored.
					foreach (XmlAttribute a in el.Attributes)
					{
						InstanceVariable var = devData.GetVariable(a.Name);
						if( var != null)
						{
							var.ValueStr = a.Value;
							var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						}
					}
					variablesChanged = true;

					loop = true;
					return true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
			}
			return false;
		}
		#endregion

		#region StopTrend
		/// <summary>
		/// Writes only Enable=0 to TrendActivation and leaves the record settings as they are on
		/// the device.
		/// </summary>
		private bool DnTrendStop()
		{	
			if (!StateInitialized)
			{
				comm = commServer.NewCommPacket(Command.download);
				comm.AddParameterG3(1, Vvo3Index.TrendActivation);
				CommPacket.VvoStructElement[] element = new CommPacket.VvoStructElement[1];
				element[0] = new CommPacket.VvoStructElement("Enable", "UBYTE","0");
				comm.SetDataStructG3(1,ref element);

				StateInitialized = true;

				loop = true;
				return false;
			}
			else if (comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();
				
				if (commStatus == 0)
				{
					loop = true;
					return true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
			}
			return false;
		}
		#endregion

		#region RequestTrend
		/// <summary>
		/// The start and stop times are the valueStr attributes of TB_000/STARTTIME and
		/// TB_000/ENDTIME, sent as seconds. The byte timeout of 60 goes to the device and is
		/// separate from the timeout field.
		/// </summary>
		private bool RequestTrend()
		{
			if (!StateInitialized)
			{
				byte timeout = 60;
				this.packetSize = (ushort)(commServer.MaxDataLenResp-10);

				XmlElement start = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("TB_000/STARTTIME");
				XmlElement end	 = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("TB_000/ENDTIME");

				comm = commServer.NewCommPacket(Command.download);
				comm.AddParameterG3(1,this.Vvo3Index.TrendCurveRequestStartStopTime);
				CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[5];
				elements[0] = new CommPacket.VvoStructElement("StartTime_s", "ULONG",start.GetAttribute("valueStr"));
				elements[1] = new CommPacket.VvoStructElement("StopTime_s",  "ULONG",end.GetAttribute("valueStr"));
				elements[2] = new CommPacket.VvoStructElement("PacketSize",  "UWORD",this.packetSize);
				elements[3] = new CommPacket.VvoStructElement("Gui_Id",		 "UWORD",this.gui_Id);
				elements[4] = new CommPacket.VvoStructElement("Timeout",	 "UBYTE",timeout);
				comm.SetDataStructG3(1,ref elements);
				this.StateInitialized = true;

				loop = true;
				return false;
			}
			else if (comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();
				if (commStatus == 0)
				{
					loop = true;
					return true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
			}
			return false;
		}
		#endregion

		#region WaitRequestTrend
		/// <summary>
		/// Reads TrendCurveStatus. Status 1 proceeds. Status 2 is an error. Status 0 or any other
		/// value clears StateInitialized without setting loop, so a fresh status read is sent on
		/// the next doJob call.
		/// </summary>
		private bool WaitRequestTrend()
		{
			if (!StateInitialized)
			{
				this.comm = commServer.NewCommPacket(Command.upload);
				this.comm.AddParameterG3(1, Vvo3Index.TrendCurveStatus);
				this.StateInitialized = true;

				loop = true;
				return false;
			}
			else if (comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();
				if (commStatus == 0)
				{
                    CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[2];
                    elements[0] = new CommPacket.VvoStructElement("GUI_Id", "UWORD");
					elements[1] = new CommPacket.VvoStructElement("Status", "UBYTE" );
					comm.GetDataStructG3(1,ref elements);

                    switch (elements[1].GetDataByte)
					{
						case 0: //status = 0 -> read not started
							StateInitialized = false;
							return false;
						case 1: //status = 1 -> transmission in progress
							break;
						case 2: //status = 2 -> transmission failed
							SetErrorStat();
							return false;
						default: //status = other -> wait for packet
							StateInitialized = false;
							return false;
					}
					loop = true;
					return true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
			}
			return false;
		}
		#endregion

		#region ReadPacketCount
		/// <summary>
		/// Reads three objects in one packet. Only PacketCount, RecordedValues and the TrendStatus
		/// start time are kept; the other fields are listed so each struct is read in its full
		/// layout.
		/// </summary>
		private bool ReadPacketCount()
		{
			if (!StateInitialized)
			{
				this.comm = commServer.NewCommPacket(Command.upload);
				this.comm.AddParameterG3(1, Vvo3Index.TrendCurvePacketCount);
				this.comm.AddParameterG3(2, Vvo3Index.TrendBaseRecordSettings);
				this.comm.AddParameterG3(3, Vvo3Index.TrendStatus);
				this.StateInitialized = true;
				loop = true;
				return false;
			}
			else if (comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();
				if (commStatus == 0)
				{
					CommPacket.VvoStructElement[] elements1 = new CommPacket.VvoStructElement[1];
					elements1[0] = new CommPacket.VvoStructElement("PacketCount","ULONG");
					comm.GetDataStructG3(1,ref elements1);
					this.packetCount = elements1[0].GetDataUInt32;
					// Every read starts at packet 0.
					this.packetNo = 0;

					CommPacket.VvoStructElement[] elements2 = new CommPacket.VvoStructElement[6];
					elements2[0] = new CommPacket.VvoStructElement("raster",		"ULONG");
					elements2[1] = new CommPacket.VvoStructElement("difference",	"FLOAT");
					elements2[2] = new CommPacket.VvoStructElement("recordMode",	"UBYTE");
					elements2[3] = new CommPacket.VvoStructElement("stop",			"UBYTE");
					elements2[4] = new CommPacket.VvoStructElement("recordedValues","ULONG");
					elements2[5] = new CommPacket.VvoStructElement("trigger",		"UBYTE");
					comm.GetDataStructG3(2,ref elements2);
					this.recordedValuesSel = elements2[4].GetDataUInt32;

					CommPacket.VvoStructElement[] elements3 = new CommPacket.VvoStructElement[5];
					elements3[0] = new CommPacket.VvoStructElement("active",		"UBYTE");
					elements3[1] = new CommPacket.VvoStructElement("start",			"ULONG");
					elements3[2] = new CommPacket.VvoStructElement("end",			"ULONG");
					elements3[3] = new CommPacket.VvoStructElement("max",			"ULONG");
					elements3[4] = new CommPacket.VvoStructElement("cnt",			"ULONG");
					comm.GetDataStructG3(3,ref elements3);
					this.trendStartTime = elements3[1].GetDataUInt32;

                    this.timeout = new TimeoutCheck(60);

					loop = true;
					return true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
			}
			return false;
		}
		#endregion

		#region ReadCurveData
		/// <summary>
		/// Requests one packet per round. A zero packet count is an error. A matching packet is
		/// appended and either advances packetNo or ends the transfer. A mismatch goes to
		/// setPacketPointer. A failed read is retried while waitForSensor(comm, 1) is true and the
		/// 60 second timeout has not run out.
		/// </summary>
		private bool ReadCurveData()
		{
			if (!StateInitialized)
			{
				if (packetCount > 0)
				{
					this.comm = commServer.NewCommPacket(Command.upload);
					this.comm.AddParameterG3(1,Vvo3Index.TrendCurvePacketRead);
					this.StateInitialized = true;
					this.loop = true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
				return false;	
			}
			else if (comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();
				if (commStatus == 0)
				{
					// For packet 3 of 10 this reports a fraction of 0.3 with the text "3/10".
					progress = progressData.GetProgressInfo((int) state, (double)packetNo/(double)packetCount,jobType, packetNo.ToString() + "/" + packetCount.ToString());
					timeout = new TimeoutCheck(60);

					CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[2];
					elements[0] = new CommPacket.VvoStructElement("PacketNumber", "ULONG");
					elements[1] = new CommPacket.VvoStructElement("Data", "BYTEARRAY");
					comm.GetDataStructG3(1,ref elements);

					uint packetNoRec = elements[0].GetDataUInt32;
					byte[] data = elements[1].Data as byte[];

					if (packetNoRec == this.packetNo)
					{
						for (int i = 0; i<data.Length; i++)
						{
							this.curveData.Add(data[i]);
						}

						// Packet numbers are zero-based; with 10 packets the transfer ends after
						// packet 9 is stored.
						if (packetNo+1 >= packetCount)
						{
							state = States.transmissionFinished;
						}
						else
						{
							packetNo++;
							state = States.readCurveData;
							StateInitialized = false;
						}
					}
					else 
					{
						retryCount++;
						if (retryCount > 3)
						{
							SetErrorStat();
							return false;
						}
						else
						{
							this.state = States.setPacketPointer;
							StateInitialized = false;
						}
					}
					loop = true;
					return true;
				}
				else if (waitForSensor(comm, 1) && !timeout.TimeOver)
				{
					StateInitialized = false;
					loop = true;
					return true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
			}
			return false;
		}
		#endregion

		#region SetPacketPointer
		/// <summary>
		/// Writes packetNo to the packet pointer. Completion returns to readCurveData whatever its
		/// status, and retryCount limits how often this can happen.
		/// </summary>
		private bool SetPacketPointer()
		{
			if (!StateInitialized)
			{
				this.comm = commServer.NewCommPacket(Command.download);
				this.comm.AddParameterG3(1, Vvo3Index.TrendCurvePacketPointer);
				CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[2];
				elements[0] = new CommPacket.VvoStructElement("Gui_Id", "UWORD",this.gui_Id);
				elements[1] = new CommPacket.VvoStructElement("packetNo", "ULONG",this.packetNo);
				comm.SetDataStructG3(1,ref elements);

				this.StateInitialized = true;
				this.loop = true;
				return false;
			}
			else if (comm.PollAsync())
			{
				state = States.readCurveData;
				StateInitialized = false;
				this.loop = true;
				return true;
			}
			else return false;
		}
		#endregion

		#region TransmissionFinished
		/// <summary>
		/// Sends the finish write, then parses curveData. Byte 0 is the column count, bytes 1 to 4
		/// the dataset count, byte 5 the data version and byte 6 the column header size. parCnt
		/// headers follow, then the datasets. It returns true once the packet completes, whether
		/// parsing succeeds or only reports through context.OnError.
		/// </summary>
		private bool TransmissionFinished()
		{
			if (!StateInitialized)
			{
				this.comm = commServer.NewCommPacket(Command.download);
				this.comm.AddParameterG3(1,Vvo3Index.TrendCurveTransmissionFinished);
				CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[1];
				elements[0] = new CommPacket.VvoStructElement("Gui_Id","UWORD",this.gui_Id);
				comm.SetDataStructG3(1,ref elements);
				this.StateInitialized = true;
				this.loop = true;
				return false;
			}
			else if (comm.PollAsync())
			{
				//convert Data to ByteArray
				byte[] transmittedData = new byte[this.curveData.Count];
				curveData.CopyTo(transmittedData);

				// Too short to hold the 7-byte header; the error is reported and the job still
				// ends in doneOk.
				if (transmittedData.Length < 7)
				{
					this.context.OnError("Invalid Data");
					return true;
				}

				int parCnt		   = (int)transmittedData[0];
				int datasetCount = (int)ByteArray.BytesToLongVVO2(transmittedData,1,4,false);

				// a dataset occupies at least 9+parCnt*5 bytes, so no more than this can be contained in the data
				int maxDatasetCount = transmittedData.Length / (9 + parCnt * 5) + 1;
				if (datasetCount < 0)
					datasetCount = 0;
				else if (datasetCount > maxDatasetCount)
					datasetCount = maxDatasetCount;

				// The arrays are sized before the parCnt check; with zero columns they are empty
				// and unused.
				DeviceTrendP3.ColumnInfo[] columnInfo = new DeviceTrendP3.ColumnInfo[parCnt];
				int j;
				for (j=0;j<parCnt;j++)
					columnInfo[j] = new DeviceTrendP3.ColumnInfo();

				ulong[]			time	 = new ulong[datasetCount];
				float[,]		value	 = new float[parCnt,datasetCount];
				int[]		 	eventsA  = new int[datasetCount];
				int[,]		 	statusG  = new int[parCnt,datasetCount];
				int[]			minutes  = new int[datasetCount];
				int[]			seconds  = new int[datasetCount];

				if (parCnt==0)
				{
					this.context.OnError("Invalid Data");
					return true;
				}
						
				byte dataInfo = transmittedData[5];
				switch (dataInfo)
				{
					// Version 2 datasets begin with an extra byte that is stored in eventsA;
					// version 3 datasets lack it.
					case 2:
					case 3:
						int miscSize = (int)transmittedData[6];
						// The last header starts at 7+(parCnt-1)*miscSize, and its max float ends
						// 10 bytes later; with fewer bytes than that, parsing stops here.
						if (7 + (parCnt - 1) * miscSize + 10 > transmittedData.Length)
						{
							this.context.OnError("Invalid Data");
							break;
						}
						P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
						DtmMethodArgument methodArgs = new DtmMethodArgument(devData,context,dictionary);
						ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
						UnitList units = functions.GetUnitList(methodArgs);

						int itemStart=0;
						int recordedValueNr = 0;
						// Each set bit of recordedValuesSel, from bit 0 upward, takes the next
						// header. For mask 0b1010 and parCnt 2, bits 1 and 3 fill columns 0 and 1
						// from headers at 7 and 7+miscSize. Inside a header, the unit is 2 bytes,
						// the min float starts at +2 and the max float at +6. Columns without a
						// set bit keep their default values.
						for(int i =0; i< 32; i++)
						{
							uint mask = (uint)(1<<i);
							if ((recordedValuesSel & mask) == mask)
							{
								itemStart = 7+recordedValueNr*miscSize;
								columnInfo[recordedValueNr].NameId				= functions.TrendRecordedValuesTextId(mask,methodArgs);
								columnInfo[recordedValueNr].Unit				= ByteArray.BytesToLongVVO2(transmittedData,itemStart	,2,false).ToString();
								columnInfo[recordedValueNr].UnitString			= units.Unit(DtmMethodsBase.IntParse(columnInfo[recordedValueNr].Unit));							
								columnInfo[recordedValueNr].Min					= ByteArray.BytesToFloatVVO2(transmittedData,itemStart+2);
								columnInfo[recordedValueNr].Max					= ByteArray.BytesToFloatVVO2(transmittedData,itemStart+6);
								columnInfo[recordedValueNr].Format				= functions.TrendRecordedValuesFormatInfo(methodArgs,mask,DtmMethodsBase.IntParse(columnInfo[recordedValueNr].Unit));
								recordedValueNr++;
								if (recordedValueNr >= parCnt)
									break;
							}
						}
							
						DeviceTrendInfo deviceTrendInfo = new DeviceTrendInfo();

						deviceTrendInfo.DtmVersion			 = TrendManagerBase.GetFormatedDtmVersion(context.DtmVersion);	

						deviceTrendInfo.TrendAktAnzahl		= datasetCount;
						// The start time is converted from seconds since 1970-01-01 to an OLE
						// Automation date.
						deviceTrendInfo.TrendStartTime		= new DateTime(1970,1,1).AddSeconds(this.trendStartTime).ToOADate();
						deviceTrendInfo.TrendTriggerValue	= this.devData.GetVariable(_triggeredValue).ValueInt;

						SelectionList list = functions.TrendTriggeredValueList(methodArgs);
						// The trigger value is matched by item name; the key of the first
						// dictionary entry found for the item's label becomes the text id.
						SelctionListItem ittrv = list.Items.GetItemByName(deviceTrendInfo.TrendTriggerValue.ToString());
						if (ittrv != null)
						{
							ArrayList arl = dictionary.Search(ittrv.Label, true, true);
							if (arl.Count > 0)
								deviceTrendInfo.TrendTriggerTextId = ((DictionaryEntry)arl[0]).Key.ToString().Trim();
						}

						deviceTrendInfo.TrendMesswertAuswahl = this.devData.GetVariable(_recordedValues).ValueInt;
						deviceTrendInfo.TrendOptionStart     = this.devData.GetVariable(_startTrigger).ValueInt;
						deviceTrendInfo.TrendOptionStop		 = this.devData.GetVariable(_stopTrigger).ValueInt;
						deviceTrendInfo.TrendMerkmalMeh		 = this.devData.GetVariable(_triggerUnit).ValueInt;
						deviceTrendInfo.TrendOptionModus	 = this.devData.GetVariable(_recordMode).ValueInt;
						deviceTrendInfo.TrendMerkmalStart	 = this.devData.GetVariable(_startTriggerCondition).ValueInt;
						deviceTrendInfo.TrendMerkmalStop     = this.devData.GetVariable(_stopTriggerCondition).ValueInt;
						deviceTrendInfo.TrendMerkmalRaster	 = this.devData.GetVariable(_sampleTime).ValueDbl/1000.0;
						deviceTrendInfo.TrendMerkmalDifferenz = this.devData.GetVariable(_valueDifference).ValueDbl;
						deviceTrendInfo.TrendMerkmalStartVal = this.devData.GetVariable(_startTriggerValue).ValueDbl;
						deviceTrendInfo.TrendMerkmalStopVal  = this.devData.GetVariable(_stopTriggerValue).ValueDbl;
						deviceTrendInfo.TrendMesswertNr		 = this.devData.GetVariable(_recordedValues).ValueInt;
						deviceTrendInfo.TrendMesswertSelect	 = this.devData.GetVariable(_triggeredValue).ValueInt;
						deviceTrendInfo.TrendOptionStopAuto  = this.devData.GetVariable(_stopMemoryFull).ValueInt;

                        // A dataset holds the optional leading byte, a 6-byte timestamp, a record
                        // byte, a 2-byte index, then one 4-byte float and one status byte per
                        // column. For version 2, parCnt 2 and miscSize 10, datasets start at 27
                        // and 47.
                        int badDataOffset = dataInfo == 3 ? 0 : 1;	// 840854
						ulong prevTimestamp = 0;
						for (int dataSetCnt=0;dataSetCnt<datasetCount;dataSetCnt++)
						{
							itemStart = 7+parCnt*miscSize+dataSetCnt*(9+badDataOffset+parCnt*5);
							if (itemStart+9+badDataOffset+parCnt*5 <= transmittedData.Length)
							{
								int BaD = dataInfo != 3 ? transmittedData[itemStart] : 0;	// 840854
								ulong timestamp = ByteArray.BytesToULong48VVO2(transmittedData,itemStart+badDataOffset);
								// A zero timestamp after a nonzero one stops the loop, and the
								// count is set to dataSetCnt-1.
								if (prevTimestamp > 0 && timestamp == 0)
								{
									//welded data therefore:
									deviceTrendInfo.TrendAktAnzahl = dataSetCnt-1;
									break;
								}
								prevTimestamp = timestamp;
								int record = transmittedData[itemStart+6+badDataOffset];
								int index = (int)ByteArray.BytesToLongVVO2(transmittedData,itemStart+7+badDataOffset,2,false);

                                if (dataInfo == 3) // 840854
                                    eventsA[dataSetCnt] = 0;
                                else
                                    eventsA[dataSetCnt] = BaD;

								// The record byte is stored in seconds and the index in minutes,
								// exactly as SetValue receives them.
								seconds[dataSetCnt]		= record;
								minutes[dataSetCnt]		= index;

								for (int messwertCnt=0;messwertCnt<parCnt;messwertCnt++)
								{
									int dataPos = itemStart+9+badDataOffset+messwertCnt*5;
									time    [dataSetCnt]			 = timestamp;
									float val   = ByteArray.BytesToFloatVVO2(transmittedData,dataPos);
									value	[messwertCnt,dataSetCnt] = val;
									statusG [messwertCnt,dataSetCnt] = transmittedData[dataPos+4];
								}
							}
							else
							{
								//welded data
								deviceTrendInfo.TrendAktAnzahl = dataSetCnt-1;
								break;
							}
						}

						// The file is named <Serialnumber>_trend in the temp folder, the same path
						// GetSpecificData returns.
						TrendFileBase trendFile;
						trendFile = new DeviceTrendP3();
						trendFile.Filename = this.devData.GetVariable("Serialnumber").ValueStr + "_trend";
						trendFile.Filepath = Path.GetTempPath();
						bool ret = trendFile.OpenFile(trendFile.Filepath,trendFile.Filename);
						ret = ((DeviceTrendP3)trendFile).SetValue(time,value,statusG,minutes,seconds,eventsA,columnInfo,deviceTrendInfo,this.trendSensorInfo);
						ret = trendFile.CloseFile();
						break;
					default:
						this.context.OnError("Unknown Dataset-Version");
						break;
				}
				// Unknown versions and header errors also return true, so the job moves on to
				// doneOk.
				return true;
			}
			else return false;
		}
		#endregion

		/// <summary>
		/// Copies the device identity variables into trendSensorInfo, which SetValue writes into
		/// the trend file.
		/// </summary>
		private void SetTrendSensorInfo()
		{
			trendSensorInfo.Tag				= this.devData.GetVariable("DeviceTag").ValueStr;
			trendSensorInfo.DeviceName		= this.devData.GetVariable("DeviceName").ValueStr;
			trendSensorInfo.SerialNumber	= this.devData.GetVariable("Serialnumber").ValueStr;
			trendSensorInfo.DeviceTypeNo	= this.devData.GetVariable("SubDeviceType").ValueStr;
			trendSensorInfo.DeviceVersion	= this.devData.GetVariable("FirmwareVersion").ValueStr;
		}

		/// <summary>
		/// Seconds elapsed since baseTime; baseTime plus 90 seconds gives 90.
		/// </summary>
		private long OemTimeToMetTime(DateTime oemTime)
		{
			return (long)oemTime.Subtract(this.baseTime).TotalSeconds;
		}

		/// <summary>
		/// Inverse of OemTimeToMetTime: 90 gives baseTime plus 90 seconds.
		/// </summary>
		private DateTime metTimeToOemTime(long metTime)
		{
			return this.baseTime.AddSeconds((double)metTime);
		}

		/// <summary>
		/// On success, start and stop return a deviceTrend XML element with LastModificationDate,
		/// and the upload returns the trend file path. Otherwise the error carries the status code
		/// and lastError.
		/// </summary>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			if (this.commStatus == 0)
			{
				if (this.dnAction == 0 || this.dnAction == 1)
				{
					XmlDocument xDoc = new XmlDocument();
					xDoc.LoadXml(@"<deviceTrend/>");
					xDoc.DocumentElement.SetAttribute("modificationDate", this.devData.GetVariable("LastModificationDate").ValueStr);
					res.SpecificData = xDoc.OuterXml;
				}
				else
					res.SpecificData = System.IO.Path.Combine(System.IO.Path.GetTempPath(),this.devData.GetVariable("Serialnumber").ValueStr + @"_trend");
			}
			else
				res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(),this.lastError);
		}


		#region IBasicCommJob Members

		public override void Release()
		{
			if (this.comm != null)
				comm.Release();
		}
		#endregion

		#region IDeviceCommJob Members
		/// <summary>
		/// Returns the same instance that DnTrendStart and the change counter reload write into.
		/// </summary>
		public override InstanceVariables GetVariables()
		{
			return this.devData;
		}
		#endregion

		/// <summary>
		/// True only after DnTrendStart has copied attributes into devData.
		/// </summary>
		public override bool VariablesChanged
		{
			get
			{
				return this.variablesChanged;
			}
		}

		/// <summary>
		/// Only moves to doneError and sets the message; Success is cleared when doJob processes
		/// doneError.
		/// </summary>
		private void SetErrorStat()
		{
			this.state = States.doneError;
			this.lastError = dictionary.Text("3417");
		}

        #region api for Csv-trend

        /// <summary>
        /// Created by the reload state and polled in waitingLoadChangeCounters.
        /// </summary>
        protected SpecialCommFunctionChangeCounterP3 changeCounterLoader = null;


        /// <summary>
        /// Variable and attribute names shared by DnTrendStart, which reads the Download
        /// attributes, and TransmissionFinished, which reads devData; changing one changes what
        /// both steps read.
        /// </summary>
        private string _sampleTime = "Probenzeit";
        private string _valueDifference = "SamplingRaster";
        private string _recordMode = "RecordMode";
        private string _triggeredValue = "RecordedParameter";
        private string _startTriggerValue = "StartTriggerValue";
        private string _stopTriggerValue = "StopTriggerValue";
        private string _startTriggerCondition = "StartTriggerCondition";
        private string _stopTriggerCondition = "StopTriggerCondition";
        private string _stopMemoryFull = "StopByMemoryFull";
        private string _stopTrigger = "StopTrigger";
        private string _startTrigger = "StartTrigger";
        private string _triggerUnit = "TriggerUnit";
        private string _recordedValues = "RecordedValues";

        
        #endregion
    }
}
