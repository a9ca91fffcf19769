/*
 * Runs a P3 echo curve and false signal job as a state machine that doJob advances one step per
 * call. The start state follows the request: a false signal download first, else a false signal
 * create, else a curve upload, and each phase then chains into the next one needed. The curve
 * phase is a paged transfer tagged with a random guiId: a load request, status polls, a packet
 * count, numbered packets appended to responseData, then a finish write. evaluate decodes those
 * bytes with the reader matching the device type, filling the shared shot and the curve variables.
 * answered is the common poll, and comm, items and shot are shared across states.
 */
using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.EchoP3;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Echo curve and false signal job of the P3 sensors (RequestEchoCurvesP3 in SpecificData):
	/// - curve uploads load the current echo response with the VVO3 packet transfer that
	///   CommJobEchoCurveStorage uses (load request, response status, packet count, packets,
	///   finish) and decode it with the response reader of the device kind (puls, FMCW, flex);
	///   the result is an EchoShot (XML) and the curve variables EchoCurve, EchoData,
	///   FalseSignalSuppression and EchoCurveAddData of the data;
	/// - FalseSignalUpload also reads the false signal list (FalseSignal) through its transaction;
	/// - FalseSignal (without a download flag) creates or extends the false signal suppression as
	///   the HwExchange sequence does (FalseSignalCmdCreateExtend, then FalseSignalAction until it
	///   is no longer busy);
	/// - FalseSignalDownload / FalseEchosDownload write FalseSignal and FalseSignalSuppression
	///   through their transactions, and read them back when ReloadFalseSignalAfterDownload is set.
	/// </summary>
	public class CommJobEchoP3 : CommJob
	{
		/// <summary>
		/// Each wait state polls the packet built by the state before it; the int value of
		/// waitReadData doubles as the progress step id.
		/// </summary>
		private enum States
		{
			notStarted,
			createReadUnit,
			waitCreateReadUnit,
			waitCreate,
			createCheck,
			waitCreateCheck,
			download,
			waitDownload,
			loadRequest,
			waitLoadRequest,
			loadResponse,
			waitLoadResponse,
			packetCount,
			waitPacketCount,
			readData,
			waitReadData,
			transmissionFinished,
			waitTransmissionFinished,
			falseSignalList,
			waitFalseSignalList,
			doneOK,
			doneError
		}

		private States state;
		private int commStatus;
		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;
		private DtmContext context;
		private CommPacket comm;
		private RequestEchoCurvesP3 request;
		private ArrayList items;
		private ArrayList responseData = new ArrayList();
		/// <summary>
		/// Random value from 1 to 65534, because Next excludes its upper bound, so it fits the
		/// UWORD fields that tag the load request, the pointer reset and the finish write.
		/// </summary>
		private ushort guiId;
		private uint packetCount;
		/// <summary>
		/// Number of the next packet expected; it also tells waitTransmissionFinished whether to
		/// read again or evaluate.
		/// </summary>
		private uint packetNo;
		/// <summary>
		/// Counts out-of-sequence packets across the whole transfer; it is never reset.
		/// </summary>
		private int retryCount;
		/// <summary>
		/// Created with 60 both for the create busy wait and for the load response wait.
		/// </summary>
		private TimeoutCheck timeout;
		private EchoShot shot;
		/// <summary>
		/// True when any upload flag is set; decides whether the transfer phase follows the other
		/// phases.
		/// </summary>
		private bool curveUpload;

		public CommJobEchoP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context,
			Parameters parList, Transactions transactionsList, TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = initData.JobType;
			state = States.notStarted;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			guiId = (ushort)new Random().Next(1, 65535);
			request = initData.SpecificData != null && initData.SpecificData != "" ? RequestEchoCurvesP3.DeSerializeXml(initData.SpecificData) : new RequestEchoCurvesP3();
			// FalseSignal and the download flags are not included, so a pure create or download
			// request skips the transfer.
			curveUpload = request.EchoCurveUpload || request.DetectionCurveUpload || request.RawCurveUpload || request.EchosUpload
				|| request.FalseSignalUpload || request.BaselineUpload || request.DifferenceBaselineUpload || request.DetectionCurveInfoUpload;
		}

		/// <summary>
		/// The false signal curve has to be read when the change counter of its group differs.
		/// </summary>
		public override bool UploadRequired(ChangeCounterArrayList changeCounters)
		{
			// For example, a FalseSignal parameter whose group is in the list with a changed
			// counter needs an upload; an unknown group or an empty group name gives false.
			Parameter par = parList.Items.GetItemByName("FalseSignal");
			if (par == null || changeCounters == null) return false;
			string group = (string)par.GetPropertyValue("ChangeCounterGroup", "");
			int ccIndex = group == "" ? -1 : changeCounters.IndexOf(new ChangeCounter(group));
			return ccIndex >= 0 && !((ChangeCounter)changeCounters[ccIndex]).IsEqual();
		}

		/// <summary>
		/// Maps a transfer structure to the index for this device type; create/extend and action
		/// use the puls index instead.
		/// </summary>
		private int index(P3Functions.Vvo3Struct s)
		{
			return P3Functions.Vvo3IndexNo(s, context.DeviceTypeId);
		}

		/// <summary>Polls the packet; false while pending. A bad status ends the job.</summary>
		private bool answered()
		{
			if (!comm.PollAsync()) return false;
			commStatus = comm.GetCommStatus();
			// VVOErrorCode is accepted only while items is set, that is for variable packets whose
			// items carry their own status; the structure transfers clear items, so there it ends
			// the job.
			if (commStatus == 0 || (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode && items != null)) return true;
			lastError = "E" + commStatus + "\n" + comm.GetErrorText();
			state = States.doneError;
			return false;
		}

		/// <summary>Packet with the transactions of the described variables that exist in the data.</summary>
		private void sendVariables(NetCommWrapper.Command command, params string[] names)
		{
			// Names the data set or the parameter list lacks are dropped before the item list is
			// built.
			ArrayList present = new ArrayList();
			foreach (string name in names)
			{
				InstanceVariable v = devData.GetVariable(name);
				if (v == null || parList.Items.GetItemByName(name) == null) continue;
				present.Add(name);
				// Marked as not loaded, so the item list takes it.
				if (command == NetCommWrapper.Command.upload)
					v.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
			}
			// The same builder serves downloads; for a download the item list decides which of the
			// present names are written.
			items = upDownloadItemP3.GetUploadItemListP3((string[])present.ToArray(typeof(string)), devData, context, parList, transactionsList);
			comm = commServer.NewCommPacket(command);
			foreach (upDownloadItemP3 item in items)
			{
				// Subindex 0 means the parameter is addressed without a subindex.
				if (item.SubIndex == 0)
					comm.AddParameterG3(item.CommIndex, item.LinkedTransaction.Index);
				else
					comm.AddParameterG3(item.CommIndex, item.LinkedTransaction.Index, item.SubIndex);
				if (command == NetCommWrapper.Command.download)
					item.SetDownloadData(comm, devData);
			}
		}

		/// <summary>
		/// A reload goes to the list read, which returns to the curve phase itself when curves are
		/// wanted.
		/// </summary>
		private States afterDownload()
		{
			if (request.ReloadFalseSignalAfterDownload)
				return States.falseSignalList;
			return curveUpload ? States.loadRequest : States.doneOK;
		}

		protected override void doJob()
		{
			if (releaseRequest)
			{
				lastError = "Canceled";
				state = States.doneError;
			}

			// Reused by each state for the field layout of the structure it reads or writes.
			CommPacket.VvoStructElement[] vse;
			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					// Only packet reading reports progress, weighted 90 of 100.
					progressData.AddStep((int)States.waitReadData, 90, dictionary.Text("5400"));
					// Created here so every phase can fill it; evaluate later replaces DateValue
					// with the device's time stamp.
					shot = new EchoShot();
					shot.DateValue = DateTime.Now.ToOADate();
					// A download request may carry FalseSignal as well; then it names the data to
					// write, not a create command.
					if (request.FalseSignalDownload || request.FalseEchosDownload)
						state = States.download;
					else if (request.FalseSignal)
						state = States.createReadUnit;
					else if (curveUpload)
						state = States.loadRequest;
					else
						state = States.doneOK;
					break;

				// false signal create / extend
				case States.createReadUnit:
					// This read comes first because the create command needs the distance in the
					// device's own unit.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, 131);
					state = States.waitCreateReadUnit;
					break;

				case States.waitCreateReadUnit:
					if (answered())
					{
						vse = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("dist", "UWORD"),
							new CommPacket.VvoStructElement("temp", "UWORD")
						};
						comm.GetDataStructG3(1, ref vse);
						// The first field, named dist, is taken as the device length unit code.
						int deviceUnit = vse[0].GetDataUInt16;
						UnitList units = new UnitList(context.TypeData.UnitTableSelection);
						// The request distance is converted from request.UnitCode into that device
						// unit before it is written as FLOAT.
						float distance = (float)units.ConvertUnit(request.FalseSignalFunctionDistance, request.UnitCode, deviceUnit);
						comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
						comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.FalseSignalCmdCreateExtend, ZalvarenSubDeviceId.MeasuringTypes.puls));
						vse = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("cmd", "UBYTE", (byte)request.FalseSignalAction),
							new CommPacket.VvoStructElement("distance", "FLOAT", distance)
						};
						comm.SetDataStructG3(1, ref vse);
						// Limits how long the busy state is polled below.
						timeout = new TimeoutCheck(60);
						state = States.waitCreate;
					}
					break;

				case States.waitCreate:
					if (answered()) state = States.createCheck;
					break;

				case States.createCheck:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.FalseSignalAction, ZalvarenSubDeviceId.MeasuringTypes.puls));
					state = States.waitCreateCheck;
					break;

				case States.waitCreateCheck:
					if (answered())
					{
						vse = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("state", "UBYTE"),
							new CommPacket.VvoStructElement("cmd", "UBYTE"),
							new CommPacket.VvoStructElement("error", "UBYTE")
						};
						// Busy before the timeout re-reads the action state; a non-zero error
						// byte, or still busy after the timeout, fails; otherwise the job goes on
						// to the curves or finishes.
						comm.GetDataStructG3(1, ref vse);
						// State 1: the device is still working on the false signal.
						if (vse[0].GetDataByte == 1 && !timeout.TimeOver)
							state = States.createCheck;
						else if (vse[2].GetDataByte != 0 || vse[0].GetDataByte == 1)
						{
							// Reported by GetSpecificData as the error code for this failure.
							commStatus = 128;
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
						else
							state = curveUpload ? States.loadRequest : States.doneOK;
					}
					break;

				// false signal download
				case States.download:
					// Only changed values (not marked as loaded) are written.
					sendVariables(NetCommWrapper.Command.download, "FalseSignal", "FalseSignalSuppression");
					// With nothing to write the wait is skipped and the job moves straight on.
					state = items.Count > 0 ? States.waitDownload : afterDownload();
					break;

				case States.waitDownload:
					if (answered())
					{
						// Cleared so that the structure transfers that may follow do not accept
						// VVOErrorCode in answered.
						items = null;
						state = afterDownload();
					}
					break;

				// echo response transfer
				case States.loadRequest:
					// Cleared for the same reason: the transfer packets have no item list.
					items = null;
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.VVO3_PARA_LoadEchoCurveRequest));
					// PacketSize is the server's response limit less 10, for example 240 for a
					// limit of 250; the UBYTE 60 is sent to the device as its timeout.
					vse = new CommPacket.VvoStructElement[]
					{
						new CommPacket.VvoStructElement("PacketSize", "UWORD", (ushort)(commServer.MaxDataLenResp - 10)),
						new CommPacket.VvoStructElement("Gui_Id", "UWORD", guiId),
						new CommPacket.VvoStructElement("Timeout", "UBYTE", (byte)60)
					};
					comm.SetDataStructG3(1, ref vse);
					timeout = new TimeoutCheck(60);
					state = States.waitLoadRequest;
					break;

				case States.waitLoadRequest:
					if (answered()) state = States.loadResponse;
					break;

				case States.loadResponse:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.VVO3_PARA_LoadEchoCurveResponse));
					state = States.waitLoadResponse;
					break;

				case States.waitLoadResponse:
					if (answered())
					{
						// Status 0 sends a new read through loadResponse until the timeout ends
						// it; 2 fails at once; 1 and any other value go on to the packet count.
						vse = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("GUI_Id", "UWORD"),
							new CommPacket.VvoStructElement("Status", "UBYTE")
						};
						comm.GetDataStructG3(1, ref vse);
						// 0: still preparing, 1: ready, 2: no curve.
						switch (vse[1].GetDataByte)
						{
							case 0:
								if (timeout.TimeOver)
								{
									lastError = dictionary.Text("3417");
									state = States.doneError;
								}
								else
									state = States.loadResponse;
								break;
							case 2:
								lastError = dictionary.Text("3417");
								state = States.doneError;
								break;
							default:
								state = States.packetCount;
								break;
						}
					}
					break;

				case States.packetCount:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.VVO3_PARA_GetPacketCountResponse));
					state = States.waitPacketCount;
					break;

				case States.waitPacketCount:
					if (answered())
					{
						vse = new CommPacket.VvoStructElement[] { new CommPacket.VvoStructElement("PacketCount", "ULONG") };
						comm.GetDataStructG3(1, ref vse);
						// packetNo and responseData are reset so a transfer always starts from
						// packet 0 with an empty buffer.
						packetCount = vse[0].GetDataUInt32;
						packetNo = 0;
						responseData.Clear();
						if (packetCount == 0)
						{
							lastError = dictionary.Text("3417");
							state = States.doneError;
						}
						else
							state = States.readData;
					}
					break;

				case States.readData:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.VVO3_PARA_ReadPacketData));
					state = States.waitReadData;
					break;

				case States.waitReadData:
					// The fraction is packetNo/(packetCount+1), so with 3 packets and 2 read it
					// reports 2/4 = 0.5 and never reaches 1 within this step.
					progress = progressData.GetProgressInfo((int)state, packetNo / (packetCount + 1d), jobType);
					if (answered())
					{
						vse = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("PacketNumber", "ULONG"),
							new CommPacket.VvoStructElement("Data", "BYTEARRAY")
						};
						comm.GetDataStructG3(1, ref vse);
						// A packet is kept only when its number is the expected one, so
						// responseData stays in order.
						if (vse[0].GetDataUInt32 == packetNo)
						{
							responseData.AddRange((byte[])vse[1].Data);
							packetNo++;
							// With 3 packets, numbers 0, 1 and 2 are read, then packetNo 3 leads
							// to the finish write.
							state = packetNo >= packetCount ? States.transmissionFinished : States.readData;
						}
						else if (++retryCount > 3)
						{
							// The fourth mismatch in the whole transfer ends the job.
							lastError = dictionary.Text("3417");
							state = States.doneError;
						}
						else
						{
							// Out of sequence: set the packet pointer back, then read again.
							comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
							comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.VVO3_PARA_SetPacketPointer));
							vse = new CommPacket.VvoStructElement[]
							{
								new CommPacket.VvoStructElement("Gui_Id", "UWORD", guiId),
								new CommPacket.VvoStructElement("packetNo", "ULONG", packetNo)
							};
							comm.SetDataStructG3(1, ref vse);
							// Shares the finish wait state; there packetNo < packetCount sends the
							// job back to readData.
							state = States.waitTransmissionFinished;
						}
					}
					break;

				case States.transmissionFinished:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameterG3(1, index(P3Functions.Vvo3Struct.VVO3_PARA_TransmissionFinished));
					vse = new CommPacket.VvoStructElement[] { new CommPacket.VvoStructElement("Gui_Id", "UWORD", guiId) };
					comm.SetDataStructG3(1, ref vse);
					state = States.waitTransmissionFinished;
					break;

				case States.waitTransmissionFinished:
					// Finish write or packet pointer reset; their status is not checked.
					if (comm.PollAsync())
					{
						// After the finish write packetNo equals packetCount, so only then are the
						// bytes evaluated.
						if (packetNo < packetCount)
							state = States.readData;
						else if (evaluate())
							state = request.FalseSignalUpload ? States.falseSignalList : States.doneOK;
						else
						{
							// The response bytes could not be decoded, and 128 is reported as the
							// error code.
							commStatus = 128;
							lastError = dictionary.Text("3417");
							state = States.doneError;
						}
					}
					break;

				// false signal list (and suppression curve after a download)
				case States.falseSignalList:
					// After a download both values are read back; on the upload path only the list
					// is read.
					if (request.FalseSignalDownload || request.FalseEchosDownload)
						sendVariables(NetCommWrapper.Command.upload, "FalseSignal", "FalseSignalSuppression");
					else
						sendVariables(NetCommWrapper.Command.upload, "FalseSignal");
					state = items.Count > 0 ? States.waitFalseSignalList : States.doneOK;
					break;

				case States.waitFalseSignalList:
					if (answered())
					{
						foreach (upDownloadItemP3 item in items)
							item.SetVariables(comm, devData, context, dictionary, parList);
						// The list text goes into the shot only when the data set has the
						// variable.
						InstanceVariable fs = devData.GetVariable("FalseSignal");
						if (fs != null)
							shot.Items[(int)EchoShot.EchoShotItems.FalseSignalsP3] = new EchoShotItem(EchoShot.EchoShotItems.FalseSignalsP3, fs.ValueStr);
						// A download followed by a reload continues to the curves here; on the
						// upload path the curves were already read, so the job ends.
						state = (request.FalseSignalDownload || request.FalseEchosDownload) && curveUpload ? States.loadRequest : States.doneOK;
					}
					break;

				case States.doneOK:
					commStatus = 0;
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
		/// Response layout as for stored curves: curve count, HART status, length unit (2 bytes),
		/// then per curve a time stamp (4 bytes) and its data items. The first curve is used.
		/// </summary>
		private bool evaluate()
		{
			// Needs at least 8 bytes and a non-zero curve count; byte 1 is skipped, bytes 2–3 give
			// the unit mapped to a HART unit code, and bytes 4–7 give a time in seconds.
			byte[] data = (byte[])responseData.ToArray(typeof(byte));
			if (data.Length < 8 || data[0] == 0) return false;
			int pos = 2;
			int unit = new UnitList(context.TypeData.UnitTableSelection).GetHartUnit((int)ByteArray.BytesToLongVVO2(data, pos, 2, false));
			pos += 2;
			uint time = (uint)ByteArray.BytesToLongVVO2(data, pos, 4, false);
			pos += 4;
			// The device time, counted in seconds from 1 January 1970, replaces the time set when
			// the job started.
			shot.DateValue = new DateTime(1970, 1, 1).AddSeconds(time).ToOADate();

			string echoCurve = "", detection = "", raw = "", echos = "";
			if (P3Functions.IsFlex(context.DeviceTypeId))
			{
				ResponseDataReaderFlex reader = new ResponseDataReaderFlex();
				if (!reader.Read(data, false, ref pos)) return false;
				if (reader.RawEchoCurve != null)
					raw = setCurve(EchoShot.EchoShotItems.RawCurveP3Volt, CurveDataP3.CurveTypesP3.rohwert, unit, reader.RawEchoCurve.XScale, reader.RawEchoCurve.XOffset, reader.RawEchoCurve.YScale, reader.RawEchoCurve.YOffset, reader.RawEchoCurve.Uncompressed);
				if (reader.BaselineCurve != null)
					echoCurve = setCurve(EchoShot.EchoShotItems.BaselineCurveP3Volt, CurveDataP3.CurveTypesP3.baseline, unit, reader.BaselineCurve.XScale, reader.BaselineCurve.XOffset, reader.BaselineCurve.YScale, reader.BaselineCurve.YOffset, reader.BaselineCurve.Uncompressed);
				if (reader.DifferenceBaselineCurve != null)
					detection = setCurve(EchoShot.EchoShotItems.DifferenceBaselineCurveP3Volt, CurveDataP3.CurveTypesP3.differenceBaseline, unit, reader.DifferenceBaselineCurve.XScale, reader.DifferenceBaselineCurve.XOffset, reader.DifferenceBaselineCurve.YScale, reader.DifferenceBaselineCurve.YOffset, reader.DifferenceBaselineCurve.Uncompressed);
				if (reader.EchoList != null)
				{
					EchoDataElementP3[] list = new EchoDataElementP3[reader.EchoList.Items.Length];
					for (int i = 0; i < list.Length; i++)
					{
						EchoDataFlex.EchoFlex e = reader.EchoList.Items[i];
						// Flex echoes have no false echo value, so 0 is passed.
						list[i] = echo(unit, e.Id, e.Distance, e.Start, e.Length, e.Amplitude, 0, e.SignalReliability, e.Mobility, e.LevelEchoProbability);
					}
					echos = setEchos(list);
				}
				// Flex order is time#raw#baseline#difference, unlike time#echo#detection#raw for
				// the other kinds.
				setVariable("EchoCurve", shot.DateValue + "#" + raw + "#" + echoCurve + "#" + detection);
			}
			else if (P3Functions.IsFmcw(context.DeviceTypeId))
			{
				ResponseDataReaderFmcw reader = new ResponseDataReaderFmcw();
				if (!reader.Read(data, false, ref pos)) return false;
				if (reader.PullUpFilteredCurve != null)
					echoCurve = setCurve(EchoShot.EchoShotItems.EchoCurveP3, CurveDataP3.CurveTypesP3.echo, unit, reader.PullUpFilteredCurve.XScale, reader.PullUpFilteredCurve.XOffset, reader.PullUpFilteredCurve.YScale, reader.PullUpFilteredCurve.YOffset, reader.PullUpFilteredCurve.Uncompressed);
				if (reader.DetectionCurve != null)
					detection = setCurve(EchoShot.EchoShotItems.DetectionCurveP3, CurveDataP3.CurveTypesP3.detektion, unit, reader.DetectionCurve.XScale, reader.DetectionCurve.XOffset, reader.DetectionCurve.YScale, reader.DetectionCurve.YOffset, reader.DetectionCurve.Uncompressed);
				if (reader.RawEchoCurve != null)
					raw = setCurve(EchoShot.EchoShotItems.RawCurveP3, CurveDataP3.CurveTypesP3.rohwert, unit, reader.RawEchoCurve.XScale, reader.RawEchoCurve.XOffset, reader.RawEchoCurve.YScale, reader.RawEchoCurve.YOffset, reader.RawEchoCurve.Uncompressed);
				// The false signal curve also updates FalseSignalSuppression in the data.
				if (reader.FalseSignalCurve != null)
					setVariable("FalseSignalSuppression", setCurve(EchoShot.EchoShotItems.FalseSignalCurveP3, CurveDataP3.CurveTypesP3.falseSignal, unit, reader.FalseSignalCurve.XScale, reader.FalseSignalCurve.XOffset, reader.FalseSignalCurve.YScale, reader.FalseSignalCurve.YOffset, reader.FalseSignalCurve.Uncompressed));
				if (reader.EchoList != null)
				{
					EchoDataElementP3[] list = new EchoDataElementP3[reader.EchoList.Items.Length];
					for (int i = 0; i < list.Length; i++)
					{
						EchoDataFmcw.Echo e = reader.EchoList.Items[i];
						list[i] = echo(unit, e.Id, e.Distance, e.Start, e.Length, e.Amplitude, e.FalseEchoProb, e.SignalReliability, e.Mobility, e.LevelEchoProbability);
					}
					echos = setEchos(list);
				}
				if (reader.AddCurveData != null)
				{
					AdditionalInformationEchoCurveFmcw a = reader.AddCurveData;
					setAddInfo(unit, a.MinAdjustment, a.MaxAdjustment, a.VesselHeight, a.LevelEchoId, a.LevelEchoStatus, a.FocusRangeStart, a.FocusRangeEnd, a.Distance, a.DistanceStatus, a.AddRange);
				}
				setVariable("EchoCurve", shot.DateValue + "#" + echoCurve + "#" + detection + "#" + raw);
			}
			else
			{
				ResponseDataReaderPuls reader = new ResponseDataReaderPuls();
				if (!reader.Read(data, false, ref pos)) return false;
				if (reader.PullUpFilteredCurve != null)
					echoCurve = setCurve(EchoShot.EchoShotItems.EchoCurveP3, CurveDataP3.CurveTypesP3.echo, unit, reader.PullUpFilteredCurve.XScale, reader.PullUpFilteredCurve.XOffset, reader.PullUpFilteredCurve.YScale, reader.PullUpFilteredCurve.YOffset, reader.PullUpFilteredCurve.Uncompressed);
				if (reader.DetectionCurve != null)
					detection = setCurve(EchoShot.EchoShotItems.DetectionCurveP3, CurveDataP3.CurveTypesP3.detektion, unit, reader.DetectionCurve.XScale, reader.DetectionCurve.XOffset, reader.DetectionCurve.YScale, reader.DetectionCurve.YOffset, reader.DetectionCurve.Uncompressed);
				if (reader.RawEchoCurve != null)
					raw = setCurve(EchoShot.EchoShotItems.RawCurveP3, CurveDataP3.CurveTypesP3.rohwert, unit, reader.RawEchoCurve.XScale, reader.RawEchoCurve.XOffset, reader.RawEchoCurve.YScale, reader.RawEchoCurve.YOffset, reader.RawEchoCurve.Uncompressed);
				if (reader.FalseSignalCurve != null)
					setVariable("FalseSignalSuppression", setCurve(EchoShot.EchoShotItems.FalseSignalCurveP3, CurveDataP3.CurveTypesP3.falseSignal, unit, reader.FalseSignalCurve.XScale, reader.FalseSignalCurve.XOffset, reader.FalseSignalCurve.YScale, reader.FalseSignalCurve.YOffset, reader.FalseSignalCurve.Uncompressed));
				if (reader.EchoList != null)
				{
					EchoDataElementP3[] list = new EchoDataElementP3[reader.EchoList.Items.Length];
					for (int i = 0; i < list.Length; i++)
					{
						EchoData.Echo e = reader.EchoList.Items[i];
						list[i] = echo(unit, e.Id, e.Distance, e.Start, e.Length, e.Amplitude, e.FalseEchoProb, e.SignalReliability, e.Mobility, e.LevelEchoProbability);
					}
					echos = setEchos(list);
				}
				if (reader.AddCurveData != null)
				{
					AdditionalInformationEchoCurve a = reader.AddCurveData;
					setAddInfo(unit, a.MinAdjustment, a.MaxAdjustment, a.VesselHeight, a.LevelEchoId, a.LevelEchoStatus, a.FocusRangeStart, a.FocusRangeEnd, a.Distance, a.DistanceStatus, a.AddRange);
				}
				setVariable("EchoCurve", shot.DateValue + "#" + echoCurve + "#" + detection + "#" + raw);
			}
			InstanceVariable fs = devData.GetVariable("FalseSignal");
			// Combines the time, the echo list and the current FalseSignal value, which is empty
			// when the variable is missing.
			setVariable("EchoData", shot.DateValue + "#" + echos + "#" + (fs == null ? "" : fs.ValueStr));
			return true;
		}

		private static double length(double value, int unit)
		{
			// Converts a length from the response unit to the SI length unit.
			return UnitConversionTable.ConvertUnit(value, unit, (int)UnitList.HartInSIConstants.Length);
		}

		/// <summary>Puts a curve into the shot; lengths in metres. Returns the serialized curve.</summary>
		private string setCurve(EchoShot.EchoShotItems item, CurveDataP3.CurveTypesP3 type, int unit, float xScale, float xOffset, float yScale, float yOffset, short[] values)
		{
			// Only the x scale and offset are converted; y stays as read. A null value array
			// becomes empty with count 0.
			CurveDataP3 curve = new CurveDataP3(type);
			curve.XScale = length(xScale, unit);
			curve.XOffset = length(xOffset, unit);
			curve.YScale = yScale;
			curve.YOffset = yOffset;
			curve.CurveData = values ?? new short[0];
			curve.AnzahlWerte = curve.CurveData.Length;
			// For example, XOffset -0.5, XScale 0.01 and 100 values give a range from 0.5 to 0.5 +
			// 0.01 × 101 = 1.51.
			curve.BereichseingrenzungStart = -curve.XOffset;
			curve.BereichseingrenzungEnd = -curve.XOffset + curve.XScale * (curve.CurveData.Length + 1);
			curve.Status = CurveDataP3.CurveStates.valid;
			string text = curve.Serialize();
			shot.Items[(int)item] = new EchoShotItem(item, text);
			return text;
		}

		/// <summary>
		/// Distance, start and length are converted to the SI unit; amplitude and the probabilities
		/// pass unchanged.
		/// </summary>
		private static EchoDataElementP3 echo(int unit, int id, double distance, double start, double len, double amplitude, double falseEcho, double reliability, double mobility, double levelProbability)
		{
			EchoDataElementP3 e = new EchoDataElementP3();
			e.IdNr = id;
			e.Ort = length(distance, unit);
			e.Anfang = length(start, unit);
			e.Laenge = length(len, unit);
			e.Amplitude = amplitude;
			e.Stoerechow = falseEcho;
			e.Messsicherheit = reliability;
			e.Mobilitaet = mobility;
			e.Fuellstandsw = levelProbability;
			return e;
		}

		/// <summary>
		/// Fills the EchosP3 slot and returns the same text for the EchoData variable.
		/// </summary>
		private string setEchos(EchoDataElementP3[] list)
		{
			EchosDataP3 echos = new EchosDataP3();
			echos.AnzahlEchos = list.Length;
			echos.EchoDatenP3 = list;
			echos.Status = EchosDataP3.CurveStates.valid;
			string text = echos.Serialize();
			shot.Items[(int)EchoShot.EchoShotItems.EchosP3] = new EchoShotItem(EchoShot.EchoShotItems.EchosP3, text);
			return text;
		}

		private void setAddInfo(int unit, double minAdjustment, double maxAdjustment, double vesselHeight, int levelEchoId, int levelEchoStatus,
			double focusStart, double focusEnd, double distance, int distanceStatus, double addRange)
		{
			// Lengths are converted; ids, statuses and AddRange are copied unchanged, and the text
			// goes into both the shot and EchoCurveAddData.
			AdditionalInformationEchoCurveP3 info = new AdditionalInformationEchoCurveP3();
			info.MinAdjustment = length(minAdjustment, unit);
			info.MaxAdjustment = length(maxAdjustment, unit);
			info.VesselHeight = length(vesselHeight, unit);
			info.LevelEchoId = levelEchoId;
			info.LevelEchoStatus = levelEchoStatus;
			info.FocusRangeStart = length(focusStart, unit);
			info.FocusRangeEnd = length(focusEnd, unit);
			info.Distance = length(distance, unit);
			info.DistanceStatus = distanceStatus;
			info.AddRange = addRange;
			string text = info.Serialize();
			shot.Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurve] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurve, text);
			setVariable("EchoCurveAddData", text);
		}

		private void setVariable(string name, string value)
		{
			// Names the data set lacks are ignored; the others are marked fully loaded.
			InstanceVariable v = devData.GetVariable(name);
			if (v == null) return;
			v.ValueStr = value;
			v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
		}

		public override InstanceVariables GetVariables()
		{
			return devData;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// The shot exists from notStarted on, so a successful job always has one to serialize.
			if (Success)
				res.SpecificData = shot.SerializeXml();
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override void Release()
		{
			if (comm != null)
				comm.Release();
		}
	}
}
