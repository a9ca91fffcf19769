/*
 * Runs one device trend job as a resumable state machine. The job either switches trend recording
 * on, switches it off, or uploads a recorded trend curve packet by packet and writes it to a file
 * in the temp folder. The caller invokes doJob repeatedly. Each step method builds and sends a
 * CommPacket on its first call and polls that packet on later calls. The shared loop flag lets
 * doJob move straight on to the next state within the same call, and leaving it false makes doJob
 * return until the packet has an answer. GetSpecificData then reports either the file path or a
 * small XML result, depending on the branch that ran.
 */
using System;
using System.Collections;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Starts a setting/getting loop with the device concerning the trend.
	/// </summary>
	public class CommJobDeviceTrendProTrac : CommJob
	{
		/// <summary>
		/// The integer value of each state doubles as the progress step key, both for
		/// progressData.AddStep and for progressData.GetProgressInfo.
		/// </summary>
		enum States
		{
			/// <summary>
			/// This is the default enum value, so a new job begins here.
			/// </summary>
			notStarted,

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
		}

		States state;
		/// <summary>
		/// Holds the packet of the step now in flight. Each step's first phase replaces it, and
		/// Release releases it.
		/// </summary>
		CommPacket comm;
		JobRequestData initData;
		DtmContext context;
		Parameters parList;
		Transactions transactionsList;
		InstanceVariables devData;

		/// <summary>
		/// Status of the last polled packet, where 0 means success. GetSpecificData uses it to
		/// choose between result data and error info.
		/// </summary>
		int commStatus;
		/// <summary>
		/// False means the current step method must still build and send its packet. True means it
		/// only polls. Every transition resets it so the next step starts with a fresh packet.
		/// </summary>
		bool StateInitialized;

		/// <summary>
		/// 0 switches trend recording off, 1 switches it on, and any other value reads the curve.
		/// It stays 0 when SpecificData has no enabled STATUS element, which selects the off path.
		/// </summary>
		int dnAction;
		/// <summary>
		/// Number of packets the device reported. packetNo is the zero-based index of the packet
		/// expected next.
		/// </summary>
		uint packetCount;
		uint packetNo;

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

		/// <summary>
		/// Collects the raw bytes of all accepted packets in arrival order. These bytes are decoded
		/// only in TransmissionFinished.
		/// </summary>
		ArrayList curveData = new ArrayList();
		TrendSensorInfo trendSensorInfo = new TrendSensorInfo();
		DeviceTrendInfo deviceTrendInfo;

		ZalvarenSubDeviceId subDeviceId;
		DateTime baseTime;
		XmlDocument xmlDoc;

		Vvo3IndexNo Vvo3Index;

		/// <summary>
		/// Set only after a successful switch-on download has copied the XML attributes into
		/// devData.
		/// </summary>
		bool variablesChanged = false;

		ushort gui_Id;
		/// <summary>
		/// Requested payload per packet, set to 10 less than commServer.MaxDataLenResp. For
		/// example, a limit of 250 gives 240.
		/// </summary>
		ushort packetSize;
		/// <summary>
		/// Counts packet-number mismatches during the read. The fourth mismatch ends the job with
		/// an error.
		/// </summary>
		int retryCount;
		/// <summary>
		/// A step sets this when it can continue without waiting, and doJob repeats its switch
		/// while it is true.
		/// </summary>
		bool loop;
		uint trendStartTime;
		/// <summary>
		/// Bitmask read from the device's base record settings. In TransmissionFinished, its set
		/// bits select which curve columns are described.
		/// </summary>
		uint recordedValuesSel;

		/// <summary>
		/// Restarted with TimeoutCheck(60) after the packet count is read and after every packet
		/// received. It bounds how long waitForSensor retries may continue.
		/// </summary>
		CommJob.TimeoutCheck timeout;

		/// <summary>
		/// Constructor. Calls constructor of base class
		/// </summary>
		/// <param name="initData">Job init data</param>
		/// <param name="context">ref. to DtmContext</param>
		public CommJobDeviceTrendProTrac(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, Parameters parList, Transactions transactionsList, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			// Stores the references only; no communication starts before doJob.
			this.initData = initData;
			this.devData = devData;
			this.context = context;
			this.parList = parList;
			this.transactionsList = transactionsList;
		}

		/// <summary>
		/// Starts/Controls the communication job. This method is invoked by CommServices.DoJob once
		/// so if this method will be terminated either the job is done or it has to initiate an
		/// ansynchronous communcation itself.
		/// </summary>
		protected override void doJob()
		{
			// Cancellation is handled here. A job that has not started or has already finished
			// ends at once as canceled.
			if( releaseRequest)
			{
				if( state == States.notStarted || state == States.doneOk || state == States.doneError)
				{
					state = States.doneError;
					lastError = "Canceled";
					Success = false;
					jobDone = true;
					return;
				}

				// During the curve-read steps, the job first moves to terminate so the device is
				// told the transmission is finished. The start, stop and reload steps run on
				// unchanged.
				if( state == States.packetCount || state == States.readCurveData || state == States.requestTrend
					|| state == States.setPacketPointer || state == States.waitRequestTrend)

					state = States.terminate;
			}

			// Each pass handles one state. When a step is waiting on the device, loop stays false
			// and doJob returns, so the next call resumes in the same state.
			do
			{
				loop = false;

				switch( state)
				{
					case States.notStarted:
						progressData.StartPerc = 0;
						progressData.EndPerc = 100;
						subDeviceId = new ZalvarenSubDeviceId( devData.Variables["SubDeviceType"].ValueStr );

						Success = true;

						SetTrendSensorInfo();

						// Without SpecificData there is nothing to do, and the job ends
						// successfully.
						if( initData.SpecificData != null)
						{
							xmlDoc = new XmlDocument();
							xmlDoc.LoadXml( initData.SpecificData);

							// Every enabled child of TBAction with a STATUS element overwrites
							// dnAction, so the last one wins. For example, an enabled child whose
							// STATUS valueStr is "1" selects the switch-on path.
							foreach( XmlElement el in xmlDoc.SelectNodes( "TBAction/*"))
							{
								if( el.GetAttribute( "enabled") == "1")
								{
									XmlElement eleValue = (XmlElement)el.SelectSingleNode( "STATUS");
									if( eleValue != null)
										dnAction = int.Parse( eleValue.GetAttribute( "valueStr"));
								}
							}

							// Progress weights per path: the stop step gets 100, the start step
							// gets 50, and the read path splits into 2 for the request and 88 for
							// the curve data.
							switch( dnAction)
							{
								case 0:
									progressData.AddStep( (int)States.dnTrendStop, 100, dictionary.Text( "axel_sId_129"));
									state = States.dnTrendStop;
									break;
								case 1:
									progressData.AddStep( (int)States.dnTrendStart, 50, dictionary.Text( "axel_sId_130"));
									state = States.dnTrendStart;
									break;
								default:
									progressData.AddStep( (int)States.requestTrend, 2, dictionary.Text( "axel_sId_128"));
									progressData.AddStep( (int)States.readCurveData, 88, dictionary.Text( "axel_sId_127"));
									state = States.requestTrend;
									break;
							}
						}
						else
							state = States.doneOk;

						// The first step of the chosen path must build its own packet.
						StateInitialized = false;
						progress = progressData.GetProgressInfo( (int)state, 0.1, jobType);
						loop = true;
						break;
					
					case States.dnTrendStart:
						if( DnTrendStart())
						{
							progress = progressData.GetProgressInfo( (int)state, 1, jobType);
							// After switching on, the change counters are uploaded again through
							// the reload states.
							state = States.reload;
							StateInitialized = false;
						}
						break;

					case States.dnTrendStop:
						if( DnTrendStop())
						{
							progress = progressData.GetProgressInfo( (int)state, 1, jobType);
							state = States.doneOk;
							StateInitialized = false;
						}
						break;

					case States.requestTrend:
						// Sends the time-range request. WaitRequestTrend then polls until the
						// device has prepared the data.
						if( RequestTrend())
						{
							progress = progressData.GetProgressInfo( (int)state, 0.2, jobType);
							state = States.waitRequestTrend;
							StateInitialized = false;
						}
						break;

					case States.waitRequestTrend:
						if( WaitRequestTrend())
						{
							progress = progressData.GetProgressInfo( (int)state, 0.7, jobType);
							state = States.packetCount;
							StateInitialized = false;
						}
						break;

					case States.packetCount:
						if( ReadPacketCount())
						{
							progress = progressData.GetProgressInfo( (int)state, 0.9, jobType);
							state = States.readCurveData;
							StateInitialized = false;
						}
						break;

					case States.setPacketPointer:
						if( SetPacketPointer())
						{
							state = States.readCurveData;
							StateInitialized = false;
						}
						break;

					case States.readCurveData:
						// ReadCurveData picks the next state itself: the next packet,
						// setPacketPointer, or transmissionFinished.
						if( ReadCurveData())
							StateInitialized = false;
						break;

					case States.transmissionFinished:
						progress = progressData.GetProgressInfo( (int)state, 0.7, jobType);
						// TransmissionFinished also returns true after reporting a decode problem
						// through context.OnError, so those cases still reach doneOk.
						if( TransmissionFinished())
						{
							state = States.doneOk;
							StateInitialized = false;
						}
						break;

					case States.reload:
						// The loader is created once here and then driven step by step in the next
						// state.
						changeCounterLoader = new SpecialCommFunctionChangeCounterP2( commServer, context,
							SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);
						state = States.waitingLoadChangeCounters;
						break;
					
					case States.waitingLoadChangeCounters:
						// One DoJob call per pass. loop is not set, so the loader advances once
						// per doJob call until it reports done.
						changeCounterLoader.DoJob();

						if( changeCounterLoader.CommFunctionState == JobStates.done)
						{
							if( changeCounterLoader.Success)
							{
								changeCounterLoader.SetChangeCounters( devData);
								state = States.doneOk;
							}
							else
							{
								// The error text takes the form "E" followed by the loader's
								// status, a line break, and its message.
								lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" +
									changeCounterLoader.ErrorMessage;
								state = States.doneError;
							}
						}
						break;
					
					
					case States.terminate:
						// Sends the same finished signal as TransmissionFinished, but without
						// decoding any data.
						comm = commServer.NewCommPacket( NetCommWrapper.Command.download);
						comm.AddParameter( 1, 237, true, IndexBytes( ""));	// Trend curve transmission finished
						comm.SetData( 1, gui_Id.ToString());
						
						state = States.waitTerminate;
						break;

					case States.waitTerminate:
						// As soon as the answer arrives, the job ends as canceled, whatever the
						// status.
						if( comm.PollAsync())
						{
							state = States.doneError;
							lastError = "Canceled";
							Success = false;
							jobDone = true;
							return;
						}
						break;

					// Terminal state; later doJob calls come back here with jobDone set.
					case States.doneError:
						progress = new ProgressInfo( jobType, "", 100, false);
						Success = false;
						jobDone = true;
						break;

					case States.doneOk:
						progress = new ProgressInfo( jobType, "", 100, false);
						Success = true;
						jobDone = true;
						break;
				}
			} while( loop);
		}

		/// <summary>
		/// Switch-on step. It downloads base settings, extended settings and activation in one
		/// packet, using attributes of TB_000/Download whose names are the constants near the end
		/// of the class. On success it copies every attribute of that element into the devData
		/// variable of the same name, if one exists.
		/// </summary>
		private bool DnTrendStart()
		{
			if( !StateInitialized)
			{
				comm = commServer.NewCommPacket( NetCommWrapper.Command.download);

				XmlElement ele = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode( "TB_000/Download");
				comm.AddParameter( 1, 257, true, IndexBytes( ""));	// Trend base record settings
				comm.SetStructData( 1, 0, ele.GetAttribute( _sampleTime));
				comm.SetStructData( 1, 1, ele.GetAttribute( _valueDifference));
				comm.SetStructData( 1, 2, ele.GetAttribute( _recordMode));
				comm.SetStructData( 1, 3, ele.GetAttribute( _stopMemoryFull));
				comm.SetStructData( 1, 4, ele.GetAttribute( _recordedValues));
				comm.SetStructData( 1, 5, ele.GetAttribute( _triggeredValue));

				comm.AddParameter( 2, 258, true, IndexBytes( ""));	// Trend extended record settings
				comm.SetStructData( 2, 0, ele.GetAttribute( _startTrigger));
				comm.SetStructData( 2, 1, ele.GetAttribute( _stopTrigger));
				comm.SetStructData( 2, 2, ele.GetAttribute( _startTriggerCondition));
				comm.SetStructData( 2, 3, ele.GetAttribute( _stopTriggerCondition));
				comm.SetStructData( 2, 4, ele.GetAttribute( _startTriggerValue));
				comm.SetStructData( 2, 5, ele.GetAttribute( _stopTriggerValue));

				comm.AddParameter( 3, 260, true, IndexBytes( ""));	// Trend activation
				comm.SetData( 3, "1");	// Trend on

				StateInitialized = true;
				loop = true;
				return false;
			}
			else if( comm.PollAsync())
			{
				// On a non-zero status, SetErrorStat moves the job to doneError. loop stays false,
				// so that state is processed on the next doJob call.
				commStatus = comm.GetCommStatus();

				if( commStatus == 0)
				{
					XmlElement ele = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode( "TB_000/Download");

					foreach( XmlAttribute attr in ele.Attributes)
					{
						InstanceVariable var = devData.GetVariable( attr.Name);

						if( var != null)
						{
							var.ValueStr = attr.Value;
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

		/// <summary>
		/// Switch-off step. It writes only the activation parameter.
		/// </summary>
		private bool DnTrendStop()
		{
			if( !StateInitialized)
			{
				comm = commServer.NewCommPacket( NetCommWrapper.Command.download);
				comm.AddParameter( 1, 260, true, IndexBytes( ""));	// Trend activation
				comm.SetData( 1, "0");	// Trend off

				StateInitialized = true;
				loop = true;
				return false;
			}
			else if( comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();

				if( commStatus == 0)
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

		/// <summary>
		/// Asks the device to prepare the curve between the STARTTIME and ENDTIME valueStr
		/// attributes of TB_000. The request also carries packetSize, gui_Id and recordedValues as
		/// further structure fields.
		/// </summary>
		private bool RequestTrend()
		{
			if( !StateInitialized)
			{
				byte recordedValues = 60;
				packetSize = (ushort)(commServer.MaxDataLenResp - 10);

				XmlElement startTimeEle = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode( "TB_000/STARTTIME");
				XmlElement endTimeEle = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode( "TB_000/ENDTIME");

				comm = commServer.NewCommPacket( NetCommWrapper.Command.download);
				comm.AddParameter( 1, 233, true, IndexBytes( ""));	// Trend curve request start/stop time

				comm.SetStructData( 1, 0, startTimeEle.GetAttribute( "valueStr"));
				comm.SetStructData( 1, 1, endTimeEle.GetAttribute( "valueStr"));
				comm.SetStructData( 1, 2, packetSize.ToString());
				comm.SetStructData( 1, 3, gui_Id.ToString());
				comm.SetStructData( 1, 4, recordedValues.ToString());
				
				StateInitialized = true;
				loop = true;
				return false;
			}
			else if( comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();

				if( commStatus == 0)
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

		/// <summary>
		/// Polls field 1 of the curve status structure.
		/// </summary>
		private bool WaitRequestTrend()
		{
			if( !StateInitialized)
			{
				comm = commServer.NewCommPacket( NetCommWrapper.Command.upload);
				comm.AddParameter( 1, 235, true, IndexBytes( ""));	// Trend curve status
				
				StateInitialized = true;
				loop = true;
				return false;
			}
			else if( comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();

				if( commStatus == 0)
				{
					switch( int.Parse( comm.GetStructDataString( 1, 1)))
					{
						// Returns without setting loop, so the status is requested again on the
						// next doJob call.
						case 0:	// Trend Data Preparation Active
							StateInitialized = false;
							return false;

						case 1:	// Trend Data Preparation finished
							break;

						// Leads to an error without retrying.
						case 2:	// Trend Data Preparation not finished
							SetErrorStat();
							return false;

						// Unknown values are treated like active preparation and polled again.
						default:	// Invalid state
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

		/// <summary>
		/// Reads the packet count, the base record settings and the trend status in one upload. It
		/// keeps field 4 of the settings as the column bitmask and field 1 of the status as
		/// trendStartTime.
		/// </summary>
		private bool ReadPacketCount()
		{
			if( !StateInitialized)
			{
				comm = commServer.NewCommPacket( NetCommWrapper.Command.upload);
				// Don't change the sequence of parameter access, this is the sequence stated in
				// the operating manual
				comm.AddParameter( 1, 236, true, IndexBytes( ""));	// Trend curve packet count
				comm.AddParameter( 2, 257, true, IndexBytes( ""));	// Trend base record settings
				comm.AddParameter( 3, 259, true, IndexBytes( ""));	// Trend status

				StateInitialized = true;
				loop = true;
				return false;
			}
			else if( comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();

				if( commStatus == 0)
				{
					packetCount = (uint)comm.GetDataInt( 1);
					// The read always starts at packet 0.
					packetNo = 0;

					recordedValuesSel = uint.Parse( comm.GetStructDataString( 2, 4));
					trendStartTime = uint.Parse( comm.GetStructDataString( 3, 1));
					uint trendStopTime = uint.Parse( comm.GetStructDataString( 3, 2));

					// Converts seconds since 1970-01-01 into OLE automation dates.
					double trendStart = new DateTime(1970, 1, 1).AddSeconds( trendStartTime).ToOADate();
					double trendStop = new DateTime(1970, 1, 1).AddSeconds( trendStopTime).ToOADate();

					timeout = new TimeoutCheck( 60);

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

		/// <summary>
		/// Reads one packet per round trip. A packet count of zero ends the job with an error.
		/// </summary>
		private bool ReadCurveData()
		{
			if( !StateInitialized)
			{
				if( packetCount > 0)
				{
					comm = commServer.NewCommPacket( NetCommWrapper.Command.upload);
					comm.AddParameter( 1, 238, true, IndexBytes( ""));	// Trend curve packet read

					StateInitialized = true;
					loop = true;
				}
				else
				{
					SetErrorStat();
					return false;
				}
				return false;
			}
			else if( comm.PollAsync())
			{
				commStatus = comm.GetCommStatus();

				if( commStatus == 0)
				{
					// Progress is the share of packets already accepted. For example, packet 1 of
					// 4 gives 0.25 with the text "1/4".
					progress = progressData.GetProgressInfo( (int)state, (double)( packetNo) / packetCount, jobType, 
						packetNo.ToString() + "/" + packetCount.ToString());
					timeout = new TimeoutCheck( 60);

					// Field 0 is the packet number the device sent. Field 1 is the payload as
					// decimal byte values separated by semicolons, so "12;0;255" gives three
					// bytes.
					int _packNumber = int.Parse( comm.GetStructDataString( 1, 0));
					string strBuff = comm.GetStructDataString( 1, 1);
					string[] values = strBuff.Split(';');
					byte[] byteBuffer = new byte[values.Length];
					for (int c=0; c<byteBuffer.Length; ++c)
					{
						byteBuffer[c] = byte.Parse( values[c]);
					}

					if( _packNumber == packetNo)
					{
						for( int i = 0; i < ( byteBuffer.Length ); i++)
							curveData.Add( byteBuffer[ i]);

						// With a packetCount of 3, packets 0, 1 and 2 are accepted, and after
						// packet 2 the check 3 >= 3 ends the read.
						if( packetNo + 1 >= packetCount)
							state = States.transmissionFinished;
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
						if( retryCount > 3)
						{
							SetErrorStat();
							return false;
						}

						// The device sent another packet number, so the device's pointer is set
						// back to packetNo and the read is repeated.
						state = States.setPacketPointer;
						StateInitialized = false;
					}			
					
					loop = true;
					return true;
				}
				else if( waitForSensor( comm, 1) && !timeout.TimeOver)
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

		/// <summary>
		/// Writes gui_Id and packetNo as the new packet pointer. Once the answer arrives, the read
		/// resumes whatever the status.
		/// </summary>
		private bool SetPacketPointer()
		{
			if( !StateInitialized)
			{
				comm = commServer.NewCommPacket( NetCommWrapper.Command.download);
				comm.AddParameter( 1, 239, true, IndexBytes( ""));	// Trend curve packet pointer
				comm.SetStructData( 1, 0, gui_Id.ToString());
				comm.SetStructData( 1, 1, packetNo.ToString());

				StateInitialized = true;
				loop = true;
				return false;
			}
			else if( comm.PollAsync())
			{
				state = States.readCurveData;
				StateInitialized = false;
				loop = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Signals the end of transmission, then decodes curveData. The header holds the column
		/// count in byte 0, the announced value count in bytes 1 to 4, the data set version in byte
		/// 5 and the record size in byte 6. Column descriptors and value records follow the header.
		/// </summary>
		private bool TransmissionFinished()
		{
			if( !StateInitialized)
			{
				comm = commServer.NewCommPacket( NetCommWrapper.Command.download);
				comm.AddParameter( 1, 237, true, IndexBytes( ""));	// Trend curve transmission finished
				comm.SetData( 1, gui_Id.ToString());

				StateInitialized = true;
				loop = true;
				return false;
			}
			else if( comm.PollAsync())
			{
				byte[] rawData = new byte[curveData.Count];
				curveData.CopyTo( rawData);

				// Shorter data cannot hold the 7-byte header.
				if( rawData.Length < 7)
				{
					context.OnError( "Invalid Data");
					return true;
				}

				int columnCount = rawData[0];
				long announcedValueCount = ByteArray.BytesToLongVVO2( rawData, 1, 4, false);
				// Rejects counts that are negative either as a long or after the cast to int. For
				// example, 2147483648 becomes negative as an int.
				if( announcedValueCount < 0 || (int)announcedValueCount < 0)
				{
					context.OnError( "Invalid Data");
					return true;
				}
				// every value record occupies more than one byte, so no more values than bytes can be present
				int valueCount = (int)Math.Min( announcedValueCount, (long)rawData.Length);
				// All stacks are sized by the capped valueCount. For example, an announced 1000
				// values in 300 bytes gives arrays of length 300.
				DeviceTrendP3.ColumnInfo[] columnInfos = new DeviceTrendP3.ColumnInfo[columnCount];

				for( int i = 0; i < columnCount; i++)
					columnInfos[i] = new DeviceTrendP3.ColumnInfo();

				ulong[] timeStack = new ulong[valueCount];
				float[,] valueStack = new float[columnCount, valueCount];
				int[] optionStack = new int[valueCount];
				int[,] instructionStack = new int[columnCount, valueCount];
				int[] instructionValues = new int[valueCount];
				int[] pressureValues = new int[valueCount];
			
				// This check comes after the allocation, where zero-length arrays are harmless.
				if( columnCount == 0)
				{
					context.OnError( "Invalid Data");
					return true;
				}

				byte dataSetVersion = rawData[5];

				switch( dataSetVersion)
				{
					case 2:
					case 3:
						int recordSize = rawData[6];
						ProTracFunctions lo = new ProTracFunctions();
						DtmMethodArgument methodArgument = new DtmMethodArgument( devData, context, dictionary);
						ZalvarenSubDeviceId loTempSDeviceId = new ZalvarenSubDeviceId( context.DeviceTypeId);

						// Recorded Values
						UnitList unitList = lo.GetUnitList( methodArgument);
						int recordedValue = 0, offset;
						// Scans bit 0 to bit 31 of recordedValuesSel. Each set bit fills the next
						// column descriptor from offset 7 plus n times recordSize: a 2-byte unit
						// code, then Min at +2 and Max at +6. For example, with bits 0 and 2 set
						// and a recordSize of 10, columns are read at offsets 7 and 17.
						// Descriptors without a matching bit keep their defaults.
						for( int i = 0; i < 32; i++)
						{
							uint trendValue = (uint)( 1 << i);

							if(( recordedValuesSel & trendValue) != 0)
							{
								offset = ( 7) + recordedValue * recordSize;

								columnInfos[recordedValue].NameId = lo.TrendRecordedValuesTextId( trendValue, methodArgument);
								columnInfos[recordedValue].Unit = ByteArray.BytesToLongVVO2( rawData, offset, 2, false).ToString();
								columnInfos[recordedValue].UnitString = unitList.Unit( DtmMethodsBase.IntParse( columnInfos[recordedValue].Unit));
								columnInfos[recordedValue].Min = ByteArray.BytesToFloatVVO2( rawData, offset + 2);
								columnInfos[recordedValue].Max = ByteArray.BytesToFloatVVO2( rawData, offset + 6);
								columnInfos[recordedValue].Format = lo.TrendRecordedValuesFormatInfo( methodArgument, trendValue, DtmMethodsBase.IntParse( columnInfos[recordedValue].Unit));
								recordedValue++;

								if( recordedValue >= columnCount)
								{
									break;
								}
							}
						}

						DeviceTrendInfo deviceTrendInfo = new DeviceTrendInfo();
						deviceTrendInfo.DtmVersion = TrendManagerBase.GetFormatedDtmVersion( context.DtmVersion);
						deviceTrendInfo.TrendAktAnzahl = valueCount;

						XmlElement startTimeEle = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode( "TB_000/STARTTIME");
						// The start time comes from the request XML, not from the device.
						deviceTrendInfo.TrendStartTime = new DateTime(1970, 1, 1).AddSeconds( double.Parse( startTimeEle.GetAttribute( "valueStr"))).ToOADate();

						deviceTrendInfo.TrendTriggerValue = devData.GetVariable( _triggeredValue).ValueInt;
						SelectionList list = lo.TrendTriggeredValueList( methodArgument);
						// The trigger value is looked up by name in the selection list. Its label
						// is then searched in the dictionary to get a text id.
						SelctionListItem selectionValue = list.Items.GetItemByName( deviceTrendInfo.TrendTriggerValue.ToString());
						if( selectionValue != null)
						{
							// there may be more than one id with this label
							ArrayList arr = dictionary.Search( selectionValue.Label, true, true);
							if( arr.Count > 0)
								// We use only the first match
								deviceTrendInfo.TrendTriggerTextId = ( (DictionaryEntry)arr[ 0]).Key.ToString().Trim();
						}

						deviceTrendInfo.TrendMesswertAuswahl = devData.GetVariable( _recordedValues).ValueInt;
						deviceTrendInfo.TrendOptionStart = devData.GetVariable( _startTrigger).ValueInt;
						deviceTrendInfo.TrendOptionStop = devData.GetVariable( _stopTrigger).ValueInt;
						deviceTrendInfo.TrendMerkmalMeh = devData.GetVariable( _triggerUnit).ValueInt;
						deviceTrendInfo.TrendOptionModus = devData.GetVariable( _recordMode).ValueInt;
						deviceTrendInfo.TrendMerkmalStart = devData.GetVariable( _startTriggerCondition).ValueInt;
						deviceTrendInfo.TrendMerkmalStop = devData.GetVariable( _stopTriggerCondition).ValueInt;
						// The sample time is divided by 1000.
						deviceTrendInfo.TrendMerkmalRaster = devData.GetVariable( _sampleTime).ValueDbl / 1000;
						deviceTrendInfo.TrendMerkmalDifferenz = devData.GetVariable( _valueDifference).ValueDbl;
						deviceTrendInfo.TrendMerkmalStartVal = devData.GetVariable( _startTriggerValue).ValueDbl;
						deviceTrendInfo.TrendMerkmalStopVal = devData.GetVariable( _stopTriggerValue).ValueDbl;
						deviceTrendInfo.TrendMesswertNr = devData.GetVariable( _recordedValues).ValueInt;
						deviceTrendInfo.TrendMesswertSelect = devData.GetVariable( _triggeredValue).ValueInt;
						deviceTrendInfo.TrendOptionStopAuto = devData.GetVariable( _stopMemoryFull).ValueInt;

						// Version 2 records start with a pressure byte and version 3 records do
						// not. A record is therefore 9 + pressureRange + 5 * columnCount bytes
						// long.
						int pressureRange = ( dataSetVersion == 3) ? 0 : 1;
						ulong lastTimeStamp = 0;

						// extract values
						for( int i = 0; i < valueCount; i++)
						{
							// Each record holds the optional pressure byte, a 6-byte timestamp, an
							// instruction byte, a 2-byte option, then a 4-byte float and an
							// instruction byte per column. For example, version 2 with 2 columns
							// and a recordSize of 10 has records of 20 bytes, so record 1 starts
							// at 7 + 20 + 20 = 47.
							offset = ( 7) + columnCount * recordSize + i * ( ( 9) + pressureRange + columnCount * 5);
							// Stops once offset + 10 + 5 * columnCount is not below the buffer
							// length, and then sets TrendAktAnzahl to i - 1.
							if( offset + 10 + columnCount * 5 >= rawData.Length)
							{
								deviceTrendInfo.TrendAktAnzahl = i - 1;
								break;
							}

							int pressureValue = ( dataSetVersion == 3) ? 0 : rawData[offset];
							ulong timeStamp = ByteArray.BytesToULong48VVO2( rawData, offset + pressureRange);

							// A zero timestamp after a non-zero one ends the extraction.
							if( lastTimeStamp > 0 && timeStamp == 0)
							{
								// Some FW has wrong trend info in RAM and would show increasing values up to 0xFFFF,
								// therefore stop at first 0
								deviceTrendInfo.TrendAktAnzahl = i - 1;
								break;
							}
							lastTimeStamp = timeStamp;

							byte instruction = rawData[offset + 6 + pressureRange];
							int option = (int)ByteArray.BytesToLongVVO2( rawData, ( offset) + 7 + pressureRange, 2, false);

							if( dataSetVersion == 3)
								pressureValues[i] = 0;
							else
								pressureValues[i] = pressureValue;
							instructionValues[i] = instruction;
							optionStack[i] = option;

							for( int k = 0; k < columnCount; k++)
							{
								int columnOffset = ( offset) + 9 + pressureRange + ( k * 5);
								// Written once per column, always with the same timestamp for
								// record i.
								timeStack[i] = timeStamp;
								float fValue = ByteArray.BytesToFloatVVO2( rawData, columnOffset);
								valueStack[k,i] = fValue;
								instructionStack[k,i] = rawData[columnOffset + 4];
							}
						}

						DeviceTrendP3 deviceTrent = new DeviceTrendP3();
						// The file is named after the serial number and placed in the temp folder.
						// GetSpecificData builds the same path.
						deviceTrent.Filename = devData.GetVariable( "Serialnumber").ValueStr + "_trend";
						deviceTrent.Filepath = System.IO.Path.GetTempPath();
						bool fileOpened = deviceTrent.OpenFile( deviceTrent.Filepath, deviceTrent.Filename);
						fileOpened = deviceTrent.SetValue( timeStack, valueStack, instructionStack, optionStack,
							instructionValues, pressureValues, columnInfos, deviceTrendInfo, trendSensorInfo);
						fileOpened = deviceTrent.CloseFile();
						return true;
					// Other versions are reported through context.OnError, and the job still
					// completes.
					default:
						context.OnError( "Unknown Dataset-Version");
						return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// These names serve both as attribute names in TB_000/Download and as devData variable
		/// names.
		/// </summary>
		private string _sampleTime = "SAMPLETIME";
		private string _valueDifference = "VALUEDIFFERENCE";
		private string _recordMode = "RECORDMODE";
		private string _triggeredValue = "TRIGGEREDVALUE";
		private string _startTriggerValue = "STARTTRIGGERVALUE";
		private string _stopTriggerValue = "STOPTRIGGERVALUE";
		private string _startTriggerCondition = "STARTTRIGGERCONDITION";
		private string _stopTriggerCondition = "STOPTRIGGERCONDITION";
		private string _stopMemoryFull = "STOPMEMORYFULL";
		private string _stopTrigger = "STOPTRIGGER";
		private string _startTrigger = "STARTTRIGGER";
		private string _triggerUnit = "TRIGGERUNIT";
		private string _recordedValues = "RECORDEDVALUES";

		/// <summary>
		/// Created in the reload state and polled in waitingLoadChangeCounters.
		/// </summary>
		protected SpecialCommFunctionChangeCounterP2 changeCounterLoader;

		/// <summary>
		/// Fills specific result data in result object. Result object was created by CommServices.
		/// </summary>
		/// <param name="res">[inout] CommServiceResult object</param>
		public override void GetSpecificData( ref CommServiceResult res)
		{
			// With a zero status, the read path returns the trend file path. The start and stop
			// paths return a deviceTrend element carrying LastModificationDate.
			if( commStatus == 0)
			{
				if( dnAction != 0 && dnAction != 1)
				{
					res.SpecificData = System.IO.Path.Combine( System.IO.Path.GetTempPath(),
						devData.GetVariable( "Serialnumber").ValueStr + "_trend");
				}
				else
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml( "<deviceTrend/>");
					doc.DocumentElement.SetAttribute( "modificationDate", devData.GetVariable( "LastModificationDate").ValueStr);

					res.SpecificData = doc.OuterXml;
				}
			}
			else
				res.ErrInfo = new CsrErrorInfo( commStatus.ToString(), lastError);
		}

		/// <summary>
		/// Release method for canceling the current job.
		/// </summary>
		public override void Release()
		{
			// Releases only the packet currently in flight.
			if( comm != null)
				comm.Release();
		}

		/// <summary>
		/// Gets variables that were changed during loop.
		/// </summary>
		public override InstanceVariables GetVariables() { return devData;}

		/// <summary>
		/// Returns whether variables were changed.
		/// </summary>
		public override bool VariablesChanged { get { return variablesChanged;} }

		/// <summary>
		/// Convertes the oem time to seconds.
		/// </summary>
		/// <param name="oemTime">Time in OEM format</param>
		/// <returns>Time in seconds</returns>
		long OemTimeToMetTime( DateTime oemTime)
		{
			// Returns whole seconds from baseTime to oemTime, with any fraction dropped.
			TimeSpan loTimeSpan = oemTime.Subtract( baseTime);
			return (long)loTimeSpan.TotalSeconds;
		}

		/// <summary>
		/// Convertes the time in seconds to oem time.
		/// </summary>
		/// <param name="metTime">Time in seconds</param>
		/// <returns>Time in oem format</returns>
		DateTime metTimeToOemTime( long metTime)
		{
			// Inverse of OemTimeToMetTime: adds the seconds to baseTime.
			return baseTime.AddSeconds( metTime);
		}

		private void SetTrendSensorInfo()
		{
			// Reads the device identity that goes into the trend file header.
			trendSensorInfo.Tag = devData.GetVariable( "DeviceTag").ValueStr;
			trendSensorInfo.DeviceName = devData.GetVariable( "DeviceName").ValueStr;
			trendSensorInfo.SerialNumber = devData.GetVariable( "Serialnumber").ValueStr;
			trendSensorInfo.DeviceTypeNo = devData.GetVariable( "SubDeviceType").ValueStr;
			trendSensorInfo.DeviceVersion = devData.GetVariable( "FirmwareVersion").ValueStr;
		}

		/// <summary>
		/// Sets the error state.
		/// </summary>
		void SetErrorStat()
		{
			// Does not set loop or commStatus. The doneError state is processed on the next doJob
			// call.
			state = States.doneError;
			lastError = dictionary.Text( "3417");
		}
	}
}
