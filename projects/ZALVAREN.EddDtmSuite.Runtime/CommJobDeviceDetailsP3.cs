/*
 * Reads two columns of text rows from a device through the comm server and returns them as
 * attributes of a DeviceDetails XML element. The caller invokes doJob repeatedly, and each call
 * advances one step. The job first runs a loader for column 0 (names) to completion, then one for
 * column 1 (texts). Each loader is a nested state machine that writes a zero pointer and then
 * fetches fixed-size text records one at a time. The commStatus copied from whichever loader
 * finished last decides whether GetSpecificData returns the XML or an error.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
	using System;
	using System.Xml;
	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
	using ZALVAREN.EddDtmSuite.Runtime.Text;

	public class CommJobDeviceDetailsP3 : CommJob
	{
		/// <summary>
		/// Non-blocking reader for one column's text list. Its doJob performs one step per call and
		/// returns true once the load has finished or failed; CommStatus then tells which, and
		/// later calls in the done state return false.
		/// </summary>
		private class texteLoader
		{
			private enum States { textPointer, waitTextPointer, loadText, waitingText, done }
			private States state;

			private NetCommWrapper commServer;
			private int idxPointer;
			private int idxText;
			private System.Collections.ArrayList textList;
			private int textNo;
			private int rowNo;
			private string textRow;

			private int retryCnt;
			private CommJob.TimeoutCheck timeout;
			private ZalvarenSubDeviceId.MeasuringTypes measType;

			public int CommStatus;

			private CommPacket comm = null;


			/// <summary>
			/// Column 0 selects the Text/RecordText indexes and any other value selects
			/// Text2/RecordText2, both resolved for the device's measuring type. The timeout bounds
			/// how long busy or timed-out replies are retried.
			/// </summary>
			public texteLoader(NetCommWrapper commServer, int column, DtmContext context)
			{
				ZalvarenSubDeviceId vsd = new ZalvarenSubDeviceId(context.DeviceTypeId);
				measType = vsd.MeasType;
				state = States.textPointer;

				this.commServer = commServer;
				if (column == 0)
				{
					idxPointer = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.Text, measType);
					idxText = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.RecordText, measType);
				}
				else
				{
					idxPointer = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.Text2, measType);
					idxText = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.RecordText2, measType);
				}
				retryCnt = 0;
				timeout = new CommJob.TimeoutCheck(60);
			}


			public bool doJob()
			{
				bool result = false;

				CommPacket.VvoStructElement[] structDef;
				switch (state)
				{
					case States.textPointer:
						// Every start or restart clears the collected rows and writes 0 to the
						// pointer parameter, so a restart after a sequence mismatch reads again
						// from the first record.
						textList = new System.Collections.ArrayList();
						textNo = 0;
						rowNo = 0;
						textRow = "";
						comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
						structDef = new CommPacket.VvoStructElement[1];
						structDef[0] = new CommPacket.VvoStructElement("ptr", "UBYTE", (Byte)0);
						comm.AddParameterG3(1, idxPointer);
						comm.SetDataStructG3(1, ref structDef);
						state = States.waitTextPointer;
						break;

					case States.waitTextPointer:
						// If the pointer write fails, the loader reports finished and leaves the
						// non-OK CommStatus for the caller.
						if (comm.PollAsync())
						{
							CommStatus = comm.GetCommStatus();
							if (CommStatus == (int)NetCommWrapper.VVOCommState.OK)
								state = States.loadText;
							else
								result = true;
						}
						break;

					case States.loadText:
						comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
						comm.AddParameterG3(1, idxText);
						state = States.waitingText;
						break;

					case States.waitingText:
						if (comm.PollAsync())
						{
							CommStatus = comm.GetCommStatus();
							if (CommStatus == (int)NetCommWrapper.VVOCommState.OK)
							{
								// The timeout restarts on every good record, so it limits the wait
								// for each record, not for the whole list.
								timeout = new CommJob.TimeoutCheck(60);
								structDef = new CommPacket.VvoStructElement[2];
								structDef[0] = new CommPacket.VvoStructElement("no", "UBYTE");
								structDef[1] = new CommPacket.VvoStructElement("text", "BYTEARRAY", "", 19);

								comm.GetDataStructG3(1, ref structDef);
								// Check classifies the record: 1 is end of list, 2 is the last
								// fragment of a row, 3 means the row continues in the next record,
								// 4 is a record number out of sequence, and 0 is a wrong length. A
								// blank first byte ends the list only when no fragment is pending.
								// Example: record 0 with text[17] nonzero gives 3, then record 1
								// with text[17] zero gives 2, so the row is both 19-byte fragments
								// joined.
								int check = 0;
								byte[] text = structDef[1].Data as byte[];
								if (text.Length == 19)
									if (structDef[0].GetDataByte == textNo)
									{
										if (text.Length == 19)
											if (text[0] == 0)
												if (textRow == "") check = 1; else check = 2;
											else
												if (text[17] == 0) check = 2; else check = 3;
									}
									else
										if (textRow == "" && text[0] == 0) check = 1; else check = 4;

								if (check == 1) // Data are really read, but a blank line is expected to show the end of reading
								{
									state = States.done;
									result = true;
								}
								else if (check == 2)
								{
									string debug = ByteArray.ByteArrayToAscii(text);
									textRow += debug;
									textList.Add(textRow);
									rowNo++;
									textRow = "";
									state = States.loadText;
									textNo++;
								}
								else if (check == 3)
								{
									string debug = ByteArray.ByteArrayToAscii(text);
									textRow += debug;
									state = States.loadText;
									textNo++;
								}
								else if (check == 4)
								{
									// RetryCnt is never cleared by a restart, so the fifth
									// out-of-sequence record in total ends the load as invalid
									// data.
									state = States.textPointer;
									retryCnt++;
									if (retryCnt > 4)
									{
										result = true;
										CommStatus = (int)NetCommWrapper.vvoErrCodes.P3_DEVICE_DATA_INVALID;
										state = States.done;
									}
								}
								else
								{
									result = true;
									CommStatus = (int)NetCommWrapper.vvoErrCodes.P3_DEVICE_DATA_INVALID;
									state = States.done;
								}
							}
							else
							{
								// Busy or server-timeout replies re-request the same record until
								// the timeout expires; any other failure ends the load as invalid
								// data.
								if (comm.GetParameterStatus(1) == (int)NetCommCodes.DEVICE_BUSY || comm.GetParameterStatus(1) == (int)NetCommCodes.SERVER_TIMEOUT)
									if (!timeout.TimeOver)
									{
										state = States.loadText;
										break;
									}
								CommStatus = (int)NetCommWrapper.vvoErrCodes.P3_DEVICE_DATA_INVALID;
								state = States.done;
								result = true;
							}
						}
						break;

					case States.done:
						break;
				}

				return result;
			}


			/// <summary>
			/// Returns a copy of the rows collected so far; the underlying list is created by the
			/// first doJob step.
			/// </summary>
			public string[] TextList
			{
				get
				{
					string[] retVal = new string[textList.Count];
					textList.CopyTo(retVal);
					return retVal;
				}
			}
		}

		private enum States
		{
			notStarted = 0,
			loadName = 1,
			loadText = 2,
			doneOK,
			doneError,
		}


		private CommJobDeviceDetailsP3.States state;
		private int commStatus;
		private XmlDocument xmlDoc;

		private DtmContext context;
		private CommJobDeviceDetailsP3.texteLoader names;
		private CommJobDeviceDetailsP3.texteLoader text;


		public CommJobDeviceDetailsP3(JobRequestData initData, global::ZALVAREN.EddDtmSuite.Runtime.NetCommWrapper commServer,
											TextProvider dictionary, string maxTextNr, DtmContext context) : base(initData, commServer, dictionary)
		{
			this.context = context;
			this.jobType = JobTypes.deviceDetails;
			state = States.notStarted;
			xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<DeviceDetails/>");
		}


		protected override void doJob()
		{
			// A release request ends the job at once, whatever the state, and marks it failed as
			// canceled.
			if (releaseRequest)
			{
				state = CommJobDeviceDetailsP3.States.doneError;
				lastError = "Canceled";
				base.Success = false;
				base.jobDone = true;
			}
			else
			{
				switch (state)
				{
					case CommJobDeviceDetailsP3.States.notStarted:
						{
							base.Success = true;
							this.progressData.StartPerc = 0;
							this.progressData.EndPerc = 100;
							ZalvarenSubDeviceId vsd = new ZalvarenSubDeviceId(context.DeviceTypeId);
							this.progressData.AddStep(1, 100, this.dictionary.Text("4754"));

							// The two loaders run one after the other, because each step only
							// pumps the loader belonging to the current state.
							names = new texteLoader(commServer, 0, context);
							text = new texteLoader(commServer, 1, context);

							this.state = CommJobDeviceDetailsP3.States.loadName;
							this.progress = this.progressData.GetProgressInfo(1, 0.4, this.jobType);
							break;
						}

					case CommJobDeviceDetailsP3.States.loadName:
						if (names.doJob())
						{
							this.progress = this.progressData.GetProgressInfo(1, 0.7, this.jobType);
							// The names loader's status is kept, so a failure here is the status
							// reported by GetSpecificData.
							commStatus = names.CommStatus;
							if (names.CommStatus == ((int)global::ZALVAREN.EddDtmSuite.Runtime.NetCommWrapper.VVOCommState.OK))
								state = States.loadText;
							else
								state = States.doneError;
						}
						break;

					case CommJobDeviceDetailsP3.States.loadText:
						if (text.doJob())
						{
							this.commStatus = text.CommStatus;
							if (text.CommStatus == ((int)global::ZALVAREN.EddDtmSuite.Runtime.NetCommWrapper.VVOCommState.OK))
							{
								// Attributes are indexed by name row as ColA i and ColB i. A name
								// without a matching text row gets an empty ColB, and text rows
								// beyond the name count are not written.
								XmlElement result = (XmlElement)xmlDoc.SelectSingleNode("DeviceDetails");
								string[] namesArr = names.TextList;
								string[] textsArr = text.TextList;

								for (int i = 0; i < namesArr.Length; i++)
								{
									result.SetAttribute("ColA" + i.ToString(), namesArr[i]);
									if (i < textsArr.Length)
										result.SetAttribute("ColB" + i.ToString(), textsArr[i]);
									else
										result.SetAttribute("ColB" + i.ToString(), "");
								}

								state = States.doneOK;
							}
							else
								state = States.doneError;
						}
						break;

					// The done states only finalise progress and flags, so finishing takes one
					// more doJob call after a loader completes.
					case CommJobDeviceDetailsP3.States.doneOK:
						this.progress = new global::ZALVAREN.EddDtmSuite.Runtime.ProgressInfo(this.jobType, "", 100, false);
						base.Success = true;
						base.jobDone = true;
						break;

					case CommJobDeviceDetailsP3.States.doneError:
						this.progress = new global::ZALVAREN.EddDtmSuite.Runtime.ProgressInfo(this.jobType, "", 100, false);
						base.Success = false;
						base.jobDone = true;
						break;
				}
			}
		}


		/// <summary>
		/// Returns the XML only when the last loader's status was OK. Otherwise it returns an error
		/// holding the numeric status and lastError, which this class sets only on cancel.
		/// </summary>
		public override void GetSpecificData(ref global::ZALVAREN.EddDtmSuite.Runtime.CommServiceResult res)
		{
			if (commStatus == (int)global::ZALVAREN.EddDtmSuite.Runtime.NetCommWrapper.VVOCommState.OK)
				res.SpecificData = xmlDoc.InnerXml;
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}


		public override void Release()
		{
			// not used
		}
	}
}
