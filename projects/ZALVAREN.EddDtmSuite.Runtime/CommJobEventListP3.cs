/*
 * Reads a device's event storage and, where the device supports it, its parameter-change storage,
 * and builds one event history that the caller can fetch or that is written to a file. doJob runs
 * a state machine: fetch base data, read both storage headers, then for each storage send a read
 * request, wait until it is accepted, read the packet count, pull packets in order and signal the
 * end. Each step method builds and sends its packet on the first call, then polls it on later
 * calls, with StateInitialized telling the two phases apart. doJob returns whenever a packet is
 * still pending and keeps the state, so it must be called again until jobDone is set. Items
 * already stored in the EventHistory device variable set the start IDs, so only newer items are
 * read and the old ones are placed in front of them.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription ;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary ;


namespace ZALVAREN.EddDtmSuite.Runtime
{

	/// <summary>
	/// Implementierung eines CommJobs fuer:
	/// - P3: Auslesen des Ereignisspeichers und des Parameteruerderungsspeichers
	/// </summary>
	public class CommJobEventListP3 : CommJob
	{
		#region class for vvo3 indices

		/// <summary>
		/// Holds the seven VVO3 indices that one storage needs, so the step methods can serve both
		/// storages just by swapping vvo3Index.
		/// </summary>
		private class Vvo3IndexValues 
		{
			public int EventStorageStatus;
			public int EventRequest;
			public int EventReadStatus;
			public int EventPacketCount;
			public int EventTransmissionFinished;
			public int EventPacketRead;
			public int EventPacketPointer;
		}

		
		/// <summary>
		/// Fills the indices for the event (status) storage, resolved for the device's measuring
		/// type.
		/// </summary>
		private class Vvo3IndexEvents : Vvo3IndexValues 
		{
			public Vvo3IndexEvents(ZalvarenSubDeviceId.MeasuringTypes measType)
			{
				EventStorageStatus = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_23_EventStorage, measType);
				EventRequest = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_21_EventRequest, measType);
				EventReadStatus = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_22_EventRequestStatus, measType);
				EventPacketCount = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_18_EventPacketCount, measType);
				EventTransmissionFinished = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_24_EventTransmissionFinished, measType);
				EventPacketRead = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_20_EventPacketNext, measType);
				EventPacketPointer = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_19_EventPacketPointer, measType);
			}
		}

		
		/// <summary>
		/// Fills the same roles with the parameter-change storage indices, so the request, read and
		/// finish steps run unchanged for the second pass.
		/// </summary>
		private class Vvo3IndexParameter : Vvo3IndexValues 
		{
			public Vvo3IndexParameter(ZalvarenSubDeviceId.MeasuringTypes measType)
			{
				EventStorageStatus			= P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_30_ParameterStorage, measType);
				EventRequest				= P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_28_ParameterRequest, measType);
				EventReadStatus				= P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_32_ParameterRequestStatus, measType);
				EventPacketCount			= P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_25_ParameterPacketCount, measType);
				EventTransmissionFinished	= P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_31_ParameterTransmissionFinished, measType);
				EventPacketRead				= P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_27_ParameterPacketNext, measType);
				EventPacketPointer			= P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_26_ParameterPacketPointer, measType);
			}
		}
		#endregion

		#region Processingdata
		/// <summary>
		/// Starts as the event indices and is replaced by the parameter indices when evalData
		/// begins the second pass.
		/// </summary>
		private Vvo3IndexValues vvo3Index;
		private StorageSelection storageSel;
		/// <summary>
		/// False means the current step still has to build and send its packet; true means it is
		/// polling that packet. Each state change sets it back to false.
		/// </summary>
		private bool StateInitialized = false;
		#endregion


		#region Local data
		/// <summary>
		/// The step IDs given to progressData are these enum values, plus 100 during the parameter
		/// pass.
		/// </summary>
		enum States
		{
			notStarted,
			baseData,
			waitingBaseData,
			status,
			request,
			waitRequest,
			packetCount,
			setPacketPointer,
			readData,
			transmissionFinished,
			evalData,
			doneOK,
			doneError
		};

		enum StorageSelection
		{
			events,
			parameter
		};
		

		
		/// <summary>
		/// Set when the next state can run in the same doJob call; left false when doJob has to
		/// return and wait for a packet.
		/// </summary>
		bool						loop							= false;
		#endregion


		#region Local data
		private States						state;
		private int							commStatus;
		private InstanceVariables			devData;
		DeviceDescription.Parameters		parList;
		DeviceDescription.Transactions		transactionsList;
		DtmContext							context;
		CommPacket							comm;
		ArrayList							items							= new ArrayList();
		/// <summary>
		/// Random session ID from 1 to 65534 that is sent with the request, the packet-pointer
		/// write and the transmission-finished write.
		/// </summary>
		ushort								gui_Id;
		/// <summary>
		/// Fragment size asked for in the request: the link's maximum response length less 13
		/// bytes.
		/// </summary>
		ushort								packetSize;
		/// <summary>
		/// Counts packet-number mismatches over the whole job and is never reset, so the fourth
		/// mismatch ends the job with an error.
		/// </summary>
		int									retryCount;

		/// <summary>
		/// Next ID to ask for: one past the last stored item of that kind, or 1 if there is none.
		/// </summary>
		uint								startIdEvents;
		uint								startIdParams;
		/// <summary>
		/// Date of the last stored item of that kind; stays 0 if there is none, which makes the
		/// header check in status() ask for a full load whenever the device's storage time is above
		/// 0.
		/// </summary>
		uint								startTimeEvents;
		uint								startTimeParams;

		uint								packetCount;
		uint								packetNo;
		/// <summary>
		/// Raw bytes of all packets of the current storage, appended in packet order.
		/// </summary>
		ArrayList							eventData;
		string								autoSaveFile;
		/// <summary>
		/// Set by status() when either storage no longer fits the stored history; both passes then
		/// start at ID 1 and the old history is dropped.
		/// </summary>
		bool								loadAll							= false;
		/// <summary>
		/// Result history; evalEvents creates it, and evalParameter and MergeOldData extend it.
		/// </summary>
		EventHistory						evh;
		/// <summary>
		/// History from the device variable; null when it could not be deserialized or a full load
		/// was forced, and then nothing is merged.
		/// </summary>
		EventHistory						evhOld;

		/// <summary>
		/// Last status read by waitRequest: 0 still busy, 1 accepted, 2 nothing to send.
		/// </summary>
		int									requestStatus;

		/// <summary>
		/// 0 during the event pass, 100 during the parameter pass, so progress maps onto the second
		/// set of registered steps.
		/// </summary>
		int									progressStepOffset;

		/// <summary>
		/// Limits how long readData keeps retrying a failing read; it is renewed after each packet
		/// and after each pointer reset.
		/// </summary>
		TimeoutCheck						timeout;
		#endregion


		#region creation
		/// <summary>
		/// Konstruktor der Klasse, initialisiert das Kommunikationsobjekt 
		/// (Thread ist aber noch nicht gestartet)
		/// </summary>
		/// <param name="initData">Wert der Kommunikationsparameter</param>
		/// <param name="commServer">Referenz auf das Kommunikationsobjekt(verwaltet seinen eigenen Thread)</param>
		/// <param name="devData">Deviceparameter</param>
		public CommJobEventListP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DeviceDescription.Parameters parList,
									DeviceDescription.Transactions transactionsList, DtmContext context,
									ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = CommJob.JobTypes.eventList;
			state = States.notStarted;

			this.devData = devData;
			this.parList = parList;
			this.context = context;
			this.transactionsList = transactionsList;
			// Random.Next has an exclusive upper bound, so the ID lies between 1 and 65534 and is
			// never 0.
			gui_Id = (ushort)new Random().Next(1, 65535);
			packetCount	= 0;
			packetNo	= 0;
			startIdEvents	= 1;
			startIdParams	= 1;
			eventData	= new ArrayList();
			evh			= null;
			autoSaveFile	= "";
			// The first packet can take several seconds to arrive, so the limit starts generous.
			timeout		= new TimeoutCheck(60);		// get 1st packet -> sometimes 2-9sec (description: <1s expected)
			storageSel = StorageSelection.events;


			ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(context.DeviceTypeId);
			// Indices for the first pass are resolved from the measuring type in the device type
			// ID.
			vvo3Index = new Vvo3IndexEvents(subId.MeasType);

			// The optional job XML may give an autoSaveFile attribute on its root element; without
			// it the result is not written to a file.
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			if (initData.SpecificData != null)
			{
				doc.LoadXml(initData.SpecificData);
				if (doc.DocumentElement != null && doc.DocumentElement.Attributes.GetNamedItem("autoSaveFile") != null )
					autoSaveFile	= doc.DocumentElement.GetAttribute("autoSaveFile");
			}

			// Walks the stored history in order, so the last status item and the last parameter
			// item decide where each storage resumes and which date status() checks.
			evhOld = new EventHistory();
			if (evhOld.Deserialize(devData.GetVariable("EventHistory").ValueStr))
			{
				for (int i = 0; i < evhOld.Count; i++)
				{
					if (evhOld[i] is DeviceDescription.EventHistoryStatusItem)
					{
						startIdEvents = evhOld[i].EventId + 1;
						startTimeEvents = evhOld[i].EventDate;
					}
					if (evhOld[i] is DeviceDescription.EventHistoryParameterItem)
					{
						startIdParams = evhOld[i].EventId + 1;
						startTimeParams = evhOld[i].EventDate;
					}
				}
			}
			else
			{
				// Without a usable stored history, both storages are read from ID 1 and no merge
				// takes place.
				startIdEvents = 1;
				startIdParams = 1;
				evhOld = null;
			}
		}
		#endregion


		#region Stateprocessing
		
		/// <summary>
		/// überschriebene Funktion: nachdem der eigene Thread gestartet wurde
		/// kommt die gewünschte Jobtypspezifische Bearbeitung vom Aufrufer gestartet
		/// </summary>
		protected override void doJob()
		{
			// A cancel request ends the job before any step runs, and it marks the job done at
			// once.
			if(releaseRequest)
			{
				state = States.doneError;
				lastError = "Canceled";
				base.Success	= false;
				jobDone = true;
				return;
			}
			// Runs states back to back while a step sets loop; a step that is waiting on a packet
			// leaves loop false, so doJob returns.
			do
			{
				loop = false;

				switch (state)
				{
					case States.notStarted:
						progressData.StartPerc	= 0;
						progressData.EndPerc	= 100;
						progressStepOffset		= 0;

						// Each storage pass registers five weighted steps (5+5+5+45+5 = 65).
						// Reading packets carries the most weight, and the progress calls pass
						// fractions of each step.
						progressData.AddStep((int)States.request,				5,		dictionary.Text("5400"));
						progressData.AddStep((int)States.waitRequest,			5,		dictionary.Text("5400"));
						progressData.AddStep((int)States.packetCount,			5,		dictionary.Text("5400"));
						progressData.AddStep((int)States.readData,				45,		dictionary.Text("5400"));
						progressData.AddStep((int)States.transmissionFinished,	5,		dictionary.Text("5400"));

						// The same steps shifted by 100 serve the parameter pass, matching
						// progressStepOffset.
						progressData.AddStep((int)States.request				+ 100,	5,		dictionary.Text("5400"));
						progressData.AddStep((int)States.waitRequest			+ 100,	5,		dictionary.Text("5400"));
						progressData.AddStep((int)States.packetCount			+ 100,	5,		dictionary.Text("5400"));
						progressData.AddStep((int)States.readData				+ 100,	45,		dictionary.Text("5400"));
						progressData.AddStep((int)States.transmissionFinished	+ 100,	5,		dictionary.Text("5400"));
						loop = true;
						state = States.baseData;
						break;

					//Device-Basedata
					case States.baseData:
					{
						// Serial number, tag and name are uploaded first because evalEvents copies
						// them into the result header.
						string[] temp = new string[]{"Serialnumber", "DeviceTag", "DeviceName"};
						items = upDownloadItemP3.GetUploadItemListP3(temp, devData, context, parList, transactionsList);
						comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
						for (int i=0; i<items.Count; i++)
						{
							upDownloadItemP3 item = items[i] as upDownloadItemP3;
							DeviceDescription.VvoG3Transaction tr	= item.LinkedTransaction;

							// SubIndex 0 addresses the whole parameter; any other value addresses
							// a single element.
							if (item.SubIndex == 0)
								comm.AddParameterG3(item.CommIndex, tr.Index);
							else
								comm.AddParameterG3(item.CommIndex, tr.Index, item.SubIndex);
						}
						// loop stays false, so the packet is polled on the next doJob call.
						state = States.waitingBaseData;
						break;
					}

					case States.waitingBaseData:
						if (comm.PollAsync())
						{
							commStatus = comm.GetCommStatus();
							// A VVO error code is accepted here too, and the item values are still
							// copied into devData.
							if(commStatus == (int)NetCommWrapper.VVOCommState.OK ||
								commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
							{
								for(int i = 0; i < items.Count; i++)
								{
									upDownloadItemP3 item = items[i] as upDownloadItemP3;
									item.SetVariables(comm, devData, context, dictionary, parList);
								}
								state = States.status;
							}
							else
							{
								//Kommunikationsfehleranzeige: eventtyp
								lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
								state = States.doneError;
							}
						}
						break;

					case States.status:
						if (status())
						{
							state = States.request;
							StateInitialized = false;
						}
						break;
					case States.request:
						if (request())
						{
							progress = progressData.GetProgressInfo((int)state + progressStepOffset, 0.7, jobType);
							state = States.waitRequest;
							StateInitialized = false;
						}
						break;

					case States.waitRequest:
						if (waitRequest())
						{
							progress = progressData.GetProgressInfo((int)state + progressStepOffset, 0.7, jobType);
							// Status 0 never reaches here because waitRequest returns false for
							// it; status 2 means the storage has nothing to send, so packet
							// reading is skipped.
							if (requestStatus == 1)		// request accepted??
							{
								state = States.packetCount;
								StateInitialized = false;
							}
							else if (requestStatus == 2)		// zero elements
							{
								StateInitialized = false;
								state = States.evalData;
								loop = true;
							}
						}
						break;

					case States.packetCount:
						if (readPacketCount())
						{
							progress = progressData.GetProgressInfo((int)state + progressStepOffset, 0.7, jobType);
							state = States.readData;
							StateInitialized = false;
						}
						break;

					case States.setPacketPointer:
						if (setPacketPointer())
						{
							// The timeout is renewed once the pointer is reset, so the retried
							// read gets the full time again.
							timeout = new TimeoutCheck(60);
							state = States.readData;
							StateInitialized = false;
						}
						break;

					case States.readData:
						if (readData())
						{
							// readData sets the next state itself: it stays in readData, or moves
							// on to setPacketPointer or transmissionFinished.
							StateInitialized = false;
						}
						break;

					case States.transmissionFinished:
						if (transmissionFinished())	
						{
							progress = progressData.GetProgressInfo((int)state + progressStepOffset, 0.7, jobType);
							StateInitialized = false;
							state = States.evalData;
						}
						break;

					// After the event pass, the same request sequence runs again on the parameter
					// storage if the device supports it. Otherwise, and after the parameter pass,
					// the old history is merged, the file is written and the job ends.
					case States.evalData:
						if (storageSel == StorageSelection.events)
						{
							evalEvents();

							// Resets all per-storage read state before the second pass; loop stays
							// false, so the request is sent on the next call.
							P3Functions pp3 = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							if (pp3.CheckParameterChangeEventsSupported(
								new DtmMethodArgument(devData, context, dictionary)))
							{
								// collect parameter change events too
								packetCount		= 0;
								packetNo		= 0;
								eventData		= new ArrayList();
								timeout			= new TimeoutCheck(60);

								ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(context.DeviceTypeId);
								vvo3Index		= new Vvo3IndexParameter(subId.MeasType);
								state			= States.request;
								storageSel		= StorageSelection.parameter;
								progressStepOffset = 100;
							}
							else
							{
								// Merging puts the stored items in front of the new ones, so it
								// has to follow evaluation.
								MergeOldData();
								if (autoSaveFile != "")
									saveFile();
								state			= States.doneOK;
							}

						}
						else
						{
							evalParameter();
							MergeOldData();
							if (autoSaveFile != "")
								saveFile();
							state			= States.doneOK;
						}
						break;

					case States.doneError:
						// Reached from setErrorStat or from a base-data failure; it runs on the
						// next doJob call because those paths leave loop false.
						progress = new ProgressInfo(jobType, "", 100, false);
						base.Success = false;
						jobDone = true;
						break;

					case States.doneOK:
						progress = new ProgressInfo(jobType, "", 100, false);
						base.Success = true;
						jobDone = true;
						break;

				}
			} while (loop);
		}
		#endregion


		#region local methods
		/// <summary>
		/// Releases only the packet in progress; earlier packets were replaced as each step built
		/// its own.
		/// </summary>
		public override void Release()
		{
			if ( comm != null ) comm.Release();
		}

		private void evalEvents()
		{
			// Result-Container
			TimeSpan Ts = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0));
			// Seconds since 1970 taken from local DateTime.Now, used as the read date of the new
			// history.
			long currDate				= (long)Ts.TotalSeconds;

			// With no data received, an empty history is still created so the device fields below
			// get filled.
			if (eventData.Count == 0)
				evh = new DeviceDescription.EventHistory(0, 1, currDate);
			else
			{
				// Layout: two bytes of item count, one flag byte, then the items back to back. For
				// example, a count of 3 and a flag of 0x01 means three status items are parsed,
				// starting at offset 3.
				byte[] data = new byte[eventData.Count];
				eventData.CopyTo(data);

				int pos	= 0;
				int eventCount		= (int)ByteArray.BytesToLongVVO2(data, pos, 2, false);
				pos	+= 2;
				byte parametrisationEvents		= data[pos];
				pos += 1;

				// The history is sized to the announced count; slots stay empty if the flag is not
				// 0x01 or parsing stops early.
				evh							= new DeviceDescription.EventHistory(eventCount, 1, currDate);
			
				// Result-Container
				if (parametrisationEvents == 0x01)
				{
					for(int i=0; i < eventCount; i++)
					{
						DeviceDescription.EventHistoryStatusItem statusItem = new DeviceDescription.EventHistoryStatusItem();
						// ReadFromByteArray moves pos forward; on the first item it cannot parse,
						// the loop stops and later items are dropped.
						if (!statusItem.ReadFromByteArray(data, ref pos))
						{
							break;
						}
						else
							evh[i]	= statusItem;
					}
				}
			}
				// Header fields come from the base data uploaded at the start, so they are set
				// even when no items were read.
				evh.DeviceTypeNo			= devData.GetVariable("SubDeviceType").ValueStr;
				evh.SerialNumber			= devData.GetVariable("Serialnumber").ValueStr;
				evh.DeviceTag				= devData.GetVariable("DeviceTag").ValueStr;
				evh.DeviceName				= devData.GetVariable("DeviceName").ValueStr;
				evh.DtmVersion				= context.DtmVersion; 
		}

		private void evalParameter()
		{
			// Result-Container
			TimeSpan Ts = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0));
			// Same seconds-since-1970 read date as the event pass.
			long currDate				= (long)Ts.TotalSeconds;

			// With no parameter data, evh keeps only the events from the first pass.
			if (eventData.Count == 0) return;

			P3Functions pp3 = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as P3Functions;

			byte[] data = new byte[eventData.Count];
			eventData.CopyTo(data);

			int pos	= 0;
			// Same layout as in evalEvents: a two-byte count, a flag byte, then items that are
			// parsed only when the flag is 0x01.
			int eventCount		= (int)ByteArray.BytesToLongVVO2(data, pos, 2, false);
			pos	+= 2;
			byte parametrisationEvents		= data[pos];
			pos += 1;

			// After the device-specific value corrections, these items are appended behind the
			// status items already in evh.
			EventHistory evhP				= new EventHistory(eventCount, 1, currDate);
			
			if (parametrisationEvents == 0x01)
			{
				for(int i=0; i < eventCount; i++)
				{
					EventHistoryParameterItem changeEvent = new EventHistoryParameterItem();
					if (!changeEvent.ReadFromByteArray(data, ref pos))
					{
						break;
					}
					else
						evhP[i]	= changeEvent;
				}
			}

			// handle device type specific
			if (pp3 != null)
				pp3.EventListParameterValueCorrections(
					new DtmMethodArgument(devData, context, dictionary, 0, parList),
					evhP, transactionsList);

			// add params to status event container
			evh = evh.Add(evhP);
		}
		#endregion

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Returns the serialized history only if the last communication status was OK;
			// otherwise it returns that status and lastError as error info.
			P3Functions pp3 = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			if (commStatus == (int)NetCommWrapper.VVOCommState.OK && evh != null)
				res.SpecificData = evh.Serialize();
			else
				res.ErrInfo		= new CsrErrorInfo(commStatus.ToString(), lastError);
		}


		private void MergeOldData()
		{
			// Nothing is merged when no history was stored or a full reload was forced.
			if (evhOld == null) return;
			if (evhOld.Count > 0)
			{
				// Old items come first, then the newly read ones, and the result replaces evh.
				EventHistory newEvhOld = evhOld.Add(evh);
				evh		= newEvhOld;
			}
		}

		private bool status()
		{
			if (!StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				// Reads the header structs of both storages in one upload, resolved here from the
				// device type ID.
				comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_23_EventStorage, context.DeviceTypeId));
				comm.AddParameterG3(2, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_30_ParameterStorage, context.DeviceTypeId));
				StateInitialized = true;
				loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						// Storage header: a time, a number, the current item ID and a new-item
						// count; only the time and the current ID are checked.
						CommPacket.VvoStructElement[] data = new CommPacket.VvoStructElement[]
							{
								new CommPacket.VvoStructElement("time", "ULONG"),
								new CommPacket.VvoStructElement("number", "UBYTE"),
								new CommPacket.VvoStructElement("current", "ULONG"),
								new CommPacket.VvoStructElement("new", "UBYTE")
							};
						comm.GetDataStructG3(1, ref data);
						UInt32 timeT = data[0].GetDataUInt32;
						UInt32 currT = data[2].GetDataUInt32;
						// The stored history no longer fits the device: for example, a stored next
						// ID of 50 while the device's current ID is 10 (50 > 11), or a storage
						// time later than the last stored date. Either way everything is read
						// again.
						if ((startIdEvents > (currT + 1)) || (startTimeEvents < timeT))
						{
							// storage complete missing values detected, so load data from start
							loadAll					= true;
							evhOld					= null;
						}

						data = new CommPacket.VvoStructElement[]
							{
								new CommPacket.VvoStructElement("time", "ULONG"),
								new CommPacket.VvoStructElement("number", "UBYTE"),
								new CommPacket.VvoStructElement("current", "ULONG"),
								new CommPacket.VvoStructElement("new", "UBYTE")
							};
						comm.GetDataStructG3(2, ref data);
						timeT = data[0].GetDataUInt32;
						currT = data[2].GetDataUInt32;
						// The parameter storage runs the same check, and a mismatch there also
						// forces a full reload of the events.
						if ((startIdParams > (currT + 1)) || (startTimeParams < timeT))
						{
							// storage complete missing values detected, so load data from start
							loadAll					= true;
							evhOld					= null;
						}

						loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
			}
			return false;
		}

		private bool request()
		{
			if (!StateInitialized)
			{
				byte timeout	= 60;		// max. 1 min.

				// The ID asked for is 1 on a full load, and otherwise the stored next ID of the
				// storage being read.
				uint eventId;

				//PacketSize			for fragmentation
				packetSize			= (ushort)(commServer.MaxDataLenResp - 13);

				// storage complete missing values detected, so load data from start
				if ( loadAll )
					eventId = 1;
				else
					if (storageSel == StorageSelection.events)
						eventId = startIdEvents;
						else
						eventId = startIdParams;


				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				comm.AddParameterG3(1, vvo3Index.EventRequest);

				// StartId, fragment size, session ID and a device-side timeout of 60 are written
				// together as one struct.
				CommPacket.VvoStructElement[] values = new CommPacket.VvoStructElement[]
					{
						new CommPacket.VvoStructElement("StartId", "ULONG", eventId),
						new CommPacket.VvoStructElement("PacketSize", "UWORD", packetSize),
						new CommPacket.VvoStructElement("Gui_Id", "UWORD", gui_Id),
						new CommPacket.VvoStructElement("Timeout", "UBYTE", timeout)
					};
				comm.SetDataStructG3(1, ref values);
				StateInitialized = true;
				loop = true;
				return false;
			}
			else
			{
				// Only the write has to succeed here; whether the device accepts the request is
				// polled in waitRequest.
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
			}
			return false;
		}

		private bool waitRequest()
		{
			if (!StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				comm.AddParameterG3(1, vvo3Index.EventReadStatus);
				StateInitialized = true;
				loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						// The GUI_Id field is read, but only Status decides the next step.
						CommPacket.VvoStructElement[] values = 
							{
								new CommPacket.VvoStructElement("GUI_Id", "UWORD"),
								new CommPacket.VvoStructElement("Status", "UBYTE")
							};
						comm.GetDataStructG3(1, ref values);
						// 0 means the device is still preparing; the read packet is rebuilt and
						// polled again on the next call.
						requestStatus = values[1].GetDataByte;
						switch (requestStatus)
						{
							case 0:
								StateInitialized = false;
								return false;
							case 1:
								break;
							// Returns true without setting loop; doJob sets loop itself when it
							// jumps to evalData.
							case 2:
								return true;
							// Any status other than 0, 1 or 2 ends the job with an error.
							default:
								setErrorStat();
								return false;
						}
						loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
			}
			return false;
		}

		private bool readPacketCount()
		{
			if (!StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				comm.AddParameterG3(1, vvo3Index.EventPacketCount);
				StateInitialized = true;
				loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						CommPacket.VvoStructElement[] values = 
							{
								new CommPacket.VvoStructElement("PacketCount", "ULONG")
							};
						comm.GetDataStructG3(1, ref values);
						// Packet numbers start at 0, so the reading loop runs from 0 to
						// packetCount - 1.
						packetCount = values[0].GetDataUInt32;
						packetNo = 0;
						loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
			}
			return false;
		}

		private bool readData()
		{
			if (!StateInitialized)
			{
				// With zero packets, reading is skipped and the job goes straight to the
				// transmission-finished write.
				if (packetCount > 0)
				{
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, vvo3Index.EventPacketRead);
					StateInitialized = true;
					loop = true;
				}
				else
				{
					state = States.transmissionFinished;
					loop = true;
					return true;
				}
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					// Fraction of this step that is done; for example, packet 2 of 4 gives 2 / 5 =
					// 0.4, and the +1 keeps it below 1.
					progress = progressData.GetProgressInfo((int)state + progressStepOffset, packetNo / (packetCount + 1d), jobType);
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						CommPacket.VvoStructElement[] values = 
							{
								new CommPacket.VvoStructElement("PacketNumber", "ULONG"),
								new CommPacket.VvoStructElement("Data", "BYTEARRAY")
							};
						comm.GetDataStructG3(1, ref values);
						uint frgmtPacketNo = values[0].GetDataUInt32;
						byte[] dt = values[1].Data as byte[];
						// Data is kept only if the device sent the expected packet number; this
						// keeps eventData in packet order.
						if (frgmtPacketNo == packetNo)
						{
							for (int j = 0; j < dt.Length; j++)
								eventData.Add(dt[j]);
							// For example, with packetCount 3, storing packet 2 gives 3 >= 3, so
							// reading ends.
							if (packetNo+1 >= packetCount)
							{
								state = States.transmissionFinished;
								loop = true;
								return true;
							}
							packetNo++;
							state = States.readData;
							StateInitialized = false;
						}
						else
						{
							// A wrong packet number moves the device's packet pointer back to
							// packetNo instead of skipping data.
							retryCount++;
							if (retryCount > 3)
							{
								setErrorStat();
								return false;
							}
							state = States.setPacketPointer;
							StateInitialized = false;
						}
						// Each packet that arrives renews the timeout, so the limit applies to the
						// gap between packets.
						timeout = new TimeoutCheck(60);		// further packets <1sec
						loop = true;
					}
					else
					{
						// A failed read is retried for the same packet as long as waitForSensor
						// allows it and the timeout has not run out; otherwise the job fails.
						if (waitForSensor(comm, 1) && !timeout.TimeOver)
							StateInitialized = false;
						else	
							setErrorStat();
						return false;
					}
					return false;
				}
			}
			return false;
		}

		private bool setPacketPointer()
		{
			if (!StateInitialized)
			{
				// Writes the session ID and the expected packet number, so the next read returns
				// packetNo again.
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				comm.AddParameterG3(1, vvo3Index.EventPacketPointer);
				CommPacket.VvoStructElement[] values = 
					{
						new CommPacket.VvoStructElement("Gui_Id", "UWORD", gui_Id),
						new CommPacket.VvoStructElement("packetNo", "ULONG", packetNo)
					};
				comm.SetDataStructG3(1, ref values);
				StateInitialized = true;
				loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					// Once the write completes, reading resumes; the write's status is not
					// checked.
					state = States.readData;
					StateInitialized = false;
					loop = true;
					return true;
				}
			}
			return false;
		}

		private bool transmissionFinished()
		{
			if (!StateInitialized)
			{
				// Tells the device this session is done by writing its session ID; then evalData
				// runs.
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				comm.AddParameterG3(1, vvo3Index.EventTransmissionFinished);
				CommPacket.VvoStructElement[] values = 
					{
						new CommPacket.VvoStructElement("Gui_Id", "UWORD", gui_Id)
					};
				comm.SetDataStructG3(1, ref values);
				StateInitialized = true;
				loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					loop = true;
					return true;
				}
			}
			return false;
		}

		private void setErrorStat()
		{
			// Leaves loop unchanged, so doneError runs on a later doJob call unless a step sets
			// loop.
			state		= States.doneError;
			lastError	= dictionary.Text("3417");
		}

		private void saveFile()
		{
			try
			{
				// Exceptions are caught and ignored, so a failed save does not change the job's
				// result.
				evh.Serialize(autoSaveFile);	
			}
			catch{}
		}
	}
}
