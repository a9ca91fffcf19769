/*
 * Reads the ProTrac event memory and, unless readParameterChanges is false, the parameter change
 * memory, and returns both as one serialized EventHistory. doJob is a state machine called
 * repeatedly: for each memory it writes a request with a random session id, polls the request
 * status until data is ready or the memory is empty, reads the packet count, fetches the packets
 * in order into eventData and writes the finish. The same states serve both passes; parameterPass
 * picks the struct variant each step uses through index, and evalData parses the bytes, merges the
 * result into evh and starts the second pass. answered is the shared poll-and-check for every
 * reply except the final write.
 */
using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// ProTrac: reads the event memory and the parameter change memory through the VVO3 packet
	/// transfer of CommJobEventListP3 (request, request status, packet count, packets, finish)
	/// and returns them as one EventHistory (XML). The ProTrac memories are always read
	/// completely; the base data (serial number, tag, name) come from the uploaded data.
	/// </summary>
	public class CommJobEventListProTrac : CommJob
	{
		protected enum States
		{
			notStarted,
			request,
			waitRequest,
			requestStatus,
			waitRequestStatus,
			packetCount,
			waitPacketCount,
			readData,
			waitReadData,
			transmissionFinished,
			waitTransmissionFinished,
			evalData,
			doneOK,
			doneError
		}

		protected States state;
		/// <summary>
		/// GetSpecificData returns the history only while this is OK; otherwise it goes into the
		/// error info.
		/// </summary>
		protected int commStatus;
		protected InstanceVariables devData;
		protected Parameters parList;
		protected Transactions transactionsList;
		protected DtmContext context;
		protected CommPacket comm;
		/// <summary>False for the error list: only the event memory is read.</summary>
		protected bool readParameterChanges = true;

		/// <summary>
		/// False during the event memory pass, true during the parameter change pass; it also
		/// shifts the progress step id by 100.
		/// </summary>
		private bool parameterPass;
		private ushort guiId;
		private uint packetCount;
		/// <summary>
		/// Number of the next packet to read; the PacketNumber in the device's reply must match it.
		/// </summary>
		private uint packetNo;
		/// <summary>
		/// Counts out-of-sequence packets; mismatches one to three are retried, the fourth ends the
		/// job with an error.
		/// </summary>
		private int retryCount;
		/// <summary>
		/// Bytes of all packets of the current pass, appended in packet order; emptied when the
		/// second pass starts.
		/// </summary>
		private ArrayList eventData;
		private EventHistory evh;
		/// <summary>
		/// Limits how long the request status may keep reporting anything other than ready or
		/// empty; renewed for each pass.
		/// </summary>
		private TimeoutCheck timeout;

		public CommJobEventListProTrac(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList,
			Transactions transactionsList, DtmContext context, TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = JobTypes.eventList;
			state = States.notStarted;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			// Session id echoed in the request, pointer and finish writes (1..65534).
			guiId = (ushort)new Random().Next(1, 65535);
			eventData = new ArrayList();
		}

		private int index(P3Functions.Vvo3Struct events, P3Functions.Vvo3Struct parameters)
		{
			// Returns the VVO3 index of the event or the parameter variant of a struct for the
			// current pass, resolved for the device type id.
			return P3Functions.Vvo3IndexNo(parameterPass ? parameters : events, context.DeviceTypeId);
		}

		/// <summary>Polls the packet; false while pending. A bad status ends the job.</summary>
		private bool answered()
		{
			if (!comm.PollAsync()) return false;
			commStatus = comm.GetCommStatus();
			// Any status other than OK counts as failure; the state is already doneError when
			// false is returned, so callers only break out and the next doJob call finishes the
			// job.
			if (commStatus != (int)NetCommWrapper.VVOCommState.OK)
			{
				lastError = dictionary.Text("3417");
				state = States.doneError;
				return false;
			}
			return true;
		}

		protected override void doJob()
		{
			// A cancel switches to doneError before the switch, so this same call completes the
			// job.
			if (releaseRequest)
			{
				lastError = "Canceled";
				state = States.doneError;
			}

			CommPacket.VvoStructElement[] values;
			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					// Two progress steps of equal weight, one per pass; the parameter pass uses
					// the same id plus 100 so the two can be told apart.
					progressData.AddStep((int)States.waitReadData, 45, dictionary.Text("5400"));
					progressData.AddStep((int)States.waitReadData + 100, 45, dictionary.Text("5400"));
					timeout = new TimeoutCheck(60);
					state = States.request;
					break;

				case States.request:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.struct_21_EventRequest, P3Functions.Vvo3Struct.struct_28_ParameterRequest));
					// StartId 1 asks for the memory from its start; the packet size is the largest
					// response length less 13, e.g. 256 gives 243.
					values = new CommPacket.VvoStructElement[]
					{
						new CommPacket.VvoStructElement("StartId", "ULONG", (uint)1),
						new CommPacket.VvoStructElement("PacketSize", "UWORD", (ushort)(commServer.MaxDataLenResp - 13)),
						new CommPacket.VvoStructElement("Gui_Id", "UWORD", guiId),
						new CommPacket.VvoStructElement("Timeout", "UBYTE", (byte)60)
					};
					comm.SetDataStructG3(1, ref values);
					state = States.waitRequest;
					break;

				case States.waitRequest:
					if (answered()) state = States.requestStatus;
					break;

				case States.requestStatus:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.struct_22_EventRequestStatus, P3Functions.Vvo3Struct.struct_32_ParameterRequestStatus));
					state = States.waitRequestStatus;
					break;

				case States.waitRequestStatus:
					if (answered())
					{
						values = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("GUI_Id", "UWORD"),
							new CommPacket.VvoStructElement("Status", "UBYTE")
						};
						comm.GetDataStructG3(1, ref values);
						// 0: still preparing, 1: data ready, 2: memory empty.
						switch (values[1].GetDataByte)
						{
							case 1: state = States.packetCount; break;
							case 2: state = States.evalData; break;
							default:
								// Still preparing or any other status: ask again until the timeout
								// set at the start of the pass is over.
								if (timeout.TimeOver)
								{
									lastError = dictionary.Text("3417");
									state = States.doneError;
								}
								else
									state = States.requestStatus;
								break;
						}
					}
					break;

				case States.packetCount:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.struct_18_EventPacketCount, P3Functions.Vvo3Struct.struct_25_ParameterPacketCount));
					state = States.waitPacketCount;
					break;

				case States.waitPacketCount:
					if (answered())
					{
						values = new CommPacket.VvoStructElement[] { new CommPacket.VvoStructElement("PacketCount", "ULONG") };
						comm.GetDataStructG3(1, ref values);
						packetCount = values[0].GetDataUInt32;
						packetNo = 0;
						// A count of 0 skips reading and goes straight to the finish write, after
						// which evalData sees no bytes and yields an empty history.
						state = packetCount > 0 ? States.readData : States.transmissionFinished;
					}
					break;

				case States.readData:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.struct_20_EventPacketNext, P3Functions.Vvo3Struct.struct_27_ParameterPacketNext));
					state = States.waitReadData;
					break;

				case States.waitReadData:
					// The fraction never reaches 1 within a pass, because packetCount + 1 is the
					// divisor: with 4 packets it runs 0/5, 1/5, 2/5, 3/5.
					progress = progressData.GetProgressInfo((int)state + (parameterPass ? 100 : 0), packetNo / (packetCount + 1d), jobType);
					if (answered())
					{
						values = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("PacketNumber", "ULONG"),
							new CommPacket.VvoStructElement("Data", "BYTEARRAY")
						};
						comm.GetDataStructG3(1, ref values);
						// A packet whose number differs from packetNo is dropped, not appended.
						if (values[0].GetDataUInt32 == packetNo)
						{
							eventData.AddRange((byte[])values[1].Data);
							packetNo++;
							// After the last packet, when packetNo equals packetCount, the finish
							// is written; otherwise the next packet is requested.
							state = packetNo >= packetCount ? States.transmissionFinished : States.readData;
						}
						else if (++retryCount > 3)
						{
							lastError = dictionary.Text("3417");
							state = States.doneError;
						}
						else
						{
							// Out of sequence: set the device's packet pointer back, then read again.
							comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
							comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.struct_19_EventPacketPointer, P3Functions.Vvo3Struct.struct_26_ParameterPacketPointer));
							values = new CommPacket.VvoStructElement[]
							{
								new CommPacket.VvoStructElement("Gui_Id", "UWORD", guiId),
								new CommPacket.VvoStructElement("packetNo", "ULONG", packetNo)
							};
							comm.SetDataStructG3(1, ref values);
							// The pointer write reuses the finish wait state; since packetNo is
							// still below packetCount there, it leads back to readData.
							state = States.waitTransmissionFinished;
						}
					}
					break;

				case States.transmissionFinished:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.struct_24_EventTransmissionFinished, P3Functions.Vvo3Struct.struct_31_ParameterTransmissionFinished));
					values = new CommPacket.VvoStructElement[] { new CommPacket.VvoStructElement("Gui_Id", "UWORD", guiId) };
					comm.SetDataStructG3(1, ref values);
					state = States.waitTransmissionFinished;
					break;

				case States.waitTransmissionFinished:
					// Used for the finish write and for the pointer reset; their status is not checked.
					if (comm.PollAsync())
						state = packetNo < packetCount ? States.readData : States.evalData;
					break;

				case States.evalData:
					EventHistory read = evaluate();
					// The first pass sets evh; the result of the second pass is combined with it
					// through EventHistory.Add, whose return value replaces evh.
					evh = evh == null ? read : evh.Add(read);
					if (!parameterPass && readParameterChanges)
					{
						// Second pass: the buffer, counters and timeout are reset so the same
						// states read the parameter change memory, while guiId stays the same.
						parameterPass = true;
						eventData = new ArrayList();
						packetCount = packetNo = 0;
						timeout = new TimeoutCheck(60);
						state = States.request;
					}
					else
					{
						// commStatus is set to OK explicitly because GetSpecificData needs it
						// together with a non-null evh.
						commStatus = (int)NetCommWrapper.VVOCommState.OK;
						state = States.doneOK;
					}
					break;

				case States.doneOK:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;

				case States.doneError:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;
			}
		}

		/// <summary>
		/// Data layout as on P3: entry count (2 bytes), a flag (1 = entries follow), the entries.
		/// </summary>
		private EventHistory evaluate()
		{
			// Seconds since the Unix epoch in UTC, given to the EventHistory as its read time.
			long now = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			byte[] data = (byte[])eventData.ToArray(typeof(byte));
			// Fewer than 3 bytes, as after an empty memory, give a count of 0 and an empty
			// history.
			int count = data.Length >= 3 ? (int)ByteArray.BytesToLongVVO2(data, 0, 2, false) : 0;
			EventHistory result = new EventHistory(count, 1, now);
			int pos = 3;
			// Entries are parsed only when the flag byte at offset 2 is 1; each entry advances pos
			// itself, and a failed read stops the loop, leaving the later slots as the
			// EventHistory created them.
			if (count > 0 && data[2] == 0x01)
			{
				for (int i = 0; i < count; i++)
				{
					// The item type follows the pass: status items for the event memory, parameter
					// items for the change memory.
					EventHistoryItem item = parameterPass ? (EventHistoryItem)new EventHistoryParameterItem() : new EventHistoryStatusItem();
					if (!item.ReadFromByteArray(data, ref pos)) break;
					result[i] = item;
				}
			}
			// The base data come from devData, not from the device; a missing variable gives an
			// empty string.
			result.DeviceTypeNo = valueStr("SubDeviceType");
			result.SerialNumber = valueStr("Serialnumber");
			result.DeviceTag = valueStr("DeviceTag");
			result.DeviceName = valueStr("DeviceName");
			result.DtmVersion = context.DtmVersion;
			return result;
		}

		private string valueStr(string name)
		{
			InstanceVariable v = devData.GetVariable(name);
			return v == null ? "" : v.ValueStr;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Only when the last status is OK and at least one pass produced a result is the
			// history returned; otherwise the status number and lastError go into the error info.
			if (commStatus == (int)NetCommWrapper.VVOCommState.OK && evh != null)
				res.SpecificData = evh.Serialize();
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override void Release()
		{
			// Only the packet currently held in comm is released.
			if (comm != null) comm.Release();
		}
	}
}
