/*
 * Reads or writes the Modbus register areas listed in an XML request, one state step per doJob
 * call. The constructor parses the request. The first step reads the action and counts the areas.
 * An upload of parameter 11 at index 1 must then succeed before any Modbus traffic starts.
 * Register types are then visited by id 1, 2, … and, inside each type, areas by id, with one
 * Modbus read or write covering the register span of each area. Reads store value and valueHex
 * attributes back into the same document, and GetSpecificData returns that document as XML on
 * success.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobModbusRegister : CommJob
	{
		/// <summary>
		/// The numeric values double as progress step ids: notStarted registers steps 1, 2 and 6 or
		/// 8, which are the states that later call GetProgressInfo with (int)state.
		/// </summary>
		private enum States
		{
			notStarted=0,
			readDummyP11Req = 1,
			pollDummyP11Resp = 2,
			selectNextRegisterType = 3,
			selectNextRegisterArea = 4,
			readRegisterReq = 5,
			pollReadRegisterResp = 6,
			writeRegisterReq = 7,
			pollWriteRegisterResp = 8,
			doneOK = 9,
			doneError = 10
		}
		States state;
		int commStatus;
		CommPacket comm;
		ModbusCommunication modbusComm;
		ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData;
		XmlDocument xmlDoc;
		XmlDocument xmlUpdateDoc;
        DtmContext context;
        /// <summary>
        /// Both ids are 1-based and reset to 0 before use, so the first increment selects id 1.
        /// </summary>
        int curRegisterAreaId;
        int curRegisterTypeId;
        /// <summary>
        /// Span of the current area, set in selectNextRegisterArea and reused for the request and
        /// for each register's offset into the response.
        /// </summary>
        int firstRegisterNo;
        Int16 numRegisters;
        /// <summary>
        /// Count of RegisterArea elements across all types; it is the denominator of the progress
        /// fraction after each finished area.
        /// </summary>
        int numRegisterAreasTotal;
        int numRegisterAreasAlreadyDone;
        string subAdr = "";
        /// <summary>
        /// True only when action is exactly "read"; any other value, including a missing attribute,
        /// takes the write path.
        /// </summary>
        bool bRead;

        private DateTime dtTimeOut = DateTime.Now;

        DtmLibrary.ProTracFunctions funcPT = new DtmLibrary.ProTracFunctions();

        /// <summary>
        /// LoadXml throws XmlException on malformed SpecificData, so a bad request fails here
        /// rather than in doJob.
        /// </summary>
        public CommJobModbusRegister(JobRequestData initData, NetCommWrapper commServer, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData, Text.TextProvider dictionary,
            string subAdr, DtmContext context)
            : base(initData, commServer, dictionary)
		{
            this.devData = devData;

            this.context = context;
            this.subAdr = subAdr;

            jobType = JobTypes.modbusRegister;
            state = States.notStarted;

			xmlDoc = new XmlDocument();
            xmlUpdateDoc = new XmlDocument();
            xmlDoc.LoadXml(initData.SpecificData);
        }

		/// <summary>
		/// Each call does the work of a single state and returns; the poll states return unchanged
		/// until their packet reports ready. A cancel request ends the job as an error before any
		/// state runs, leaving an in-flight packet for Release.
		/// </summary>
		protected override void doJob ()
		{
			if (releaseRequest)  // canceled?
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}

			string op, s;
			XmlNode n, p, refNode;
			int maxAdr, adr;
			string type, byteOrder, byteOrderRef, refRegisterType, refRegisterNo, sValue, sValueHex;
			int numReg;
			Int16 regOffset;
			ModbusCommunication.FunctionCodes funcCode;

            switch (state)
			{
				case States.notStarted:
					Success = true;

                    XmlNode xmlNode = xmlDoc.SelectSingleNode("/ModbusRegister");
                    op = (xmlNode as XmlElement).GetAttribute("action");
					bRead = op == "read";

                    if (bRead)
                    {
                        s = dictionary.Text("welsalio_sId_110715_115314");
                    }
                    else
                    {
                        s = dictionary.Text("welsalio_sId_110715_115642");
                    }

                    // Steps 1 and 2 belong to the parameter 11 exchange, and step 6 or 8 to the
                    // read or write poll state, so only the operation actually performed gets a
                    // step.
                    progressData.AddStep(1, 1, s);
                    progressData.AddStep(2, 10, s);

                    if (bRead)
                    {
                        progressData.AddStep(6, 99, s);
                    }
                    else
                    {
                        progressData.AddStep(8, 99, s);
                    }

                    // For example, two types holding 2 and 3 areas give 5, so progress after the
                    // third area is 3/5.
                    numRegisterAreasTotal = xmlDoc.SelectNodes("/ModbusRegister/RegisterTypes/RegisterType/RegisterAreas/RegisterArea").Count;
					numRegisterAreasAlreadyDone = 0;
					curRegisterTypeId = 0;

                    state = States.readDummyP11Req;
                    break;

				case States.readDummyP11Req:
					progress = progressData.GetProgressInfo((int)state, 1, jobType);

                    // A non-zero status from this upload ends the whole job as an error, so no
                    // register is touched unless it succeeds.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameter(1, 11, false, CommJob.IndexBytes(""));
                    comm.SendAsync();
                    state = States.pollDummyP11Resp;
                    break;

				case States.pollDummyP11Resp:
					if (!comm.PollAsync())  // command ready?
						break;

					progress = progressData.GetProgressInfo((int)state, 1, jobType);

					commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
						state = States.selectNextRegisterType;
					}
					else
					{
						lastError = comm.GetErrorText();
						state = States.doneError;
					}

					// Clearing the field means Release has nothing to free once this packet has
					// finished.
					comm = null;
					break;

				// Type ids must run contiguously from 1: the first missing id ends the job with
				// doneOK. With ids 1, 2 and 4, type 4 is never visited.
				case States.selectNextRegisterType:
					curRegisterTypeId++;
					n = xmlDoc.SelectSingleNode("/ModbusRegister/RegisterTypes/RegisterType[@id=\"" + curRegisterTypeId.ToString() + "\"]");
					if (n == null)
					{
						state = States.doneOK;
						break;
					}

					curRegisterAreaId = 0;
					state = States.selectNextRegisterArea;
					break;

				// Area ids are also contiguous from 1; the first missing id returns to type
				// selection.
				case States.selectNextRegisterArea:
					curRegisterAreaId++;
					n = xmlDoc.SelectSingleNode("/ModbusRegister/RegisterTypes/RegisterType[@id=\"" + curRegisterTypeId.ToString() + "\"]/RegisterAreas/RegisterArea[@id=\"" + curRegisterAreaId.ToString() + "\"]");
					if (n == null)
					{
						state = States.selectNextRegisterType;
						break;
					}

					// 65536 lies above any 16-bit register number, so the first register lowers
					// it. maxAdr is the exclusive end of the span.
					firstRegisterNo = 65536;
					maxAdr = 0;
					foreach (XmlNode aRegNode in n.ChildNodes)
					{
						adr = int.Parse(aRegNode.Attributes.GetNamedItem("registerNo").Value);
						type = aRegNode.Attributes.GetNamedItem("type").Value;
						// FLOAT and DWORD occupy two registers and WORD one; an unknown type shows
						// a message and counts as one.
						switch (type)
						{
							case "FLOAT":
								numReg = 2;
								break;
							case "DWORD":
								numReg = 2;
								break;
							case "WORD":
								numReg = 1;
								break;
							default:
								MessageBox.Show("internal error: unsupported register type", "Modbus Registers");
								numReg = 1;
								break;
						}
						if (firstRegisterNo > adr)
							firstRegisterNo = adr;
						if (maxAdr < (adr + numReg))
							maxAdr = adr + numReg;
					}
					// Example: a WORD at 100 and a FLOAT at 103 give first 100, max 105, so five
					// registers are requested, including the unlisted 101 and 102. An empty area
					// casts 0 − 65536 to Int16 unchecked, which yields 0.
					numRegisters = (Int16)(maxAdr - firstRegisterNo);

                    if (bRead)
                        state = States.readRegisterReq;
					else
						state = States.writeRegisterReq;
					break;

				case States.readRegisterReq:
                    n = xmlDoc.SelectSingleNode("/ModbusRegister/RegisterTypes/RegisterType[@id=\"" + curRegisterTypeId.ToString() + "\"]");
					// The function code follows the type's name attribute; an unknown name shows a
					// message and falls back to input registers.
					switch (n.Attributes.GetNamedItem("name").Value)
					{
						case "Holding Register":
							funcCode = ModbusCommunication.FunctionCodes.ReadHoldingRegisters;
							break;
						case "Input Register":
							funcCode = ModbusCommunication.FunctionCodes.ReadInputRegisters;
							break;
						default:
							MessageBox.Show("internal error: unsupported register type in 'ModbusRegisters.xml'", "Modbus Registers");
							funcCode = ModbusCommunication.FunctionCodes.ReadInputRegisters;
							break;
					}

					modbusComm = commServer.NewModbusCommunication(funcCode, firstRegisterNo, numRegisters);
					modbusComm.SendAsync();
					state = States.pollReadRegisterResp;
					break;

				case States.pollReadRegisterResp:
					if (!modbusComm.PollAsync())  // command ready?
						break;

					// The area counts as done for progress whatever the status turns out to be.
					numRegisterAreasAlreadyDone++;
					progress = progressData.GetProgressInfo((int)state, (double)numRegisterAreasAlreadyDone / (double)numRegisterAreasTotal, jobType);

					commStatus = modbusComm.GetCommStatus();
					// Status 0 is success, 1 is a Modbus exception response decoded from its code,
					// and anything else uses the error descriptor; both error paths end the job.
					switch (commStatus)
					{
						case 0:
							p = xmlDoc.SelectSingleNode("/ModbusRegister/RegisterTypes/RegisterType[@id=\"" + curRegisterTypeId.ToString() + "\"]/RegisterAreas/RegisterArea[@id=\"" + curRegisterAreaId.ToString() + "\"]");
							foreach (XmlNode aReg in p.ChildNodes)
							{
								adr = int.Parse(aReg.Attributes.GetNamedItem("registerNo").Value);
								type = aReg.Attributes.GetNamedItem("type").Value;
								// Precedence: an explicit byteOrder, then byteOrderRef resolved
								// from another register's value, else ABCD after a message.
								byteOrder = "ABCD";

								if (aReg.Attributes.GetNamedItem("byteOrder") != null)
								{
									byteOrder = aReg.Attributes.GetNamedItem("byteOrder").Value;
								}
								else if (aReg.Attributes.GetNamedItem("byteOrderRef") != null)
								{
									// byte order is taken from the value of another register
									byteOrderRef = aReg.Attributes.GetNamedItem("byteOrderRef").Value;
									refRegisterType = "";
									if (byteOrderRef.StartsWith("Holding Register"))
										refRegisterType = "Holding Register";
									else if (byteOrderRef.StartsWith("Input Register"))
										refRegisterType = "Input Register";
									else
										MessageBox.Show("internal error: invalid byteOrderRef entry in 'ModbusRegisters.xml'", "Modbus Registers");

									if (refRegisterType != "")
									{
										// The register number follows the type name plus one
										// separator character, so "Holding Register 5" yields "5".
										// The XPath searches every area of that type, and the
										// referenced register must already carry a value, read
										// earlier in this job or supplied in the request. Values
										// 0–3 map to ABCD, CDAB, DCBA and BADC, and any other
										// value keeps ABCD.
										refRegisterNo = byteOrderRef.Substring(refRegisterType.Length + 1);
										refNode = xmlDoc.SelectSingleNode("/ModbusRegister/RegisterTypes/RegisterType[@name=\"" + refRegisterType + "\"]/RegisterAreas/RegisterArea/Register[@registerNo=\"" + refRegisterNo + "\"]");
										if (refNode != null)
										{
											if (refNode.Attributes.GetNamedItem("value") != null)
											{
												switch (refNode.Attributes.GetNamedItem("value").Value)
												{
													case "0":
														byteOrder = "ABCD";
														break;
													case "1":
														byteOrder = "CDAB";
														break;
													case "2":
														byteOrder = "DCBA";
														break;
													case "3":
														byteOrder = "BADC";
														break;
												}
											}
											else
											{
												MessageBox.Show("internal error: invalid byteOrderRef entry in 'ModbusRegisters.xml' (possibly bad load order)", "Modbus Registers");
											}
										}
										else
										{
											MessageBox.Show("internal error: invalid byteOrderRef entry in 'ModbusRegisters.xml'", "Modbus Registers");
										}
									}
								}
								else
								{
									MessageBox.Show("internal error: missing byteOrder entry in 'ModbusRegisters.xml'", "Modbus Registers");
								}

								// Offset of this register within the response; with first 100 and
								// register 103, regOffset is 3.
								regOffset = (Int16)(adr - firstRegisterNo);

								switch (type)
								{
									case "FLOAT":
										// {0:f} formats with the current culture to two decimals.
										// The hex text shows the two raw words through the
										// overload that takes no byte order.
										sValue = String.Format("{0:f}", modbusComm.GetRespDataFloat(regOffset, byteOrder));
										sValueHex = String.Format("0x{0:X04} 0x{1:X04}", modbusComm.GetRespDataUInt16(regOffset), modbusComm.GetRespDataUInt16((Int16)(regOffset + 1)));
										break;
									case "DWORD":
										sValue = modbusComm.GetRespDataUInt32(regOffset, byteOrder).ToString();
										sValueHex = String.Format("0x{0:X04} 0x{1:X04}", modbusComm.GetRespDataUInt16(regOffset), modbusComm.GetRespDataUInt16((Int16)(regOffset + 1)));
										break;
									case "WORD":
										sValue = modbusComm.GetRespDataUInt16(regOffset, byteOrder).ToString();
										sValueHex = String.Format("0x{0:X04}", modbusComm.GetRespDataUInt16(regOffset));
										break;
									default:
										MessageBox.Show("internal error: unsupported register type", "Modbus Registers");
										sValue = "";
										sValueHex = "";
										break;
								}

								((XmlElement)aReg).SetAttribute("value", sValue);
								((XmlElement)aReg).SetAttribute("valueHex", sValueHex);
							}
							state = States.selectNextRegisterArea;
							break;

						case 1:
							int exceptionCode = modbusComm.GetRespExceptionCode();
							lastError = formatModbusExceptionCodeErrText(exceptionCode);
							state = States.doneError;
							break;

						default:
							lastError = modbusComm.GetErrDescriptor();
							state = States.doneError;
							break;
					}
					modbusComm = null;
					break;

				// Every register type is written with WriteMultipleRegisters; input or unknown
				// types only raise a message first.
				case States.writeRegisterReq:
					n = xmlDoc.SelectSingleNode("/ModbusRegister/RegisterTypes/RegisterType[@id=\"" + curRegisterTypeId.ToString() + "\"]");
					switch (n.Attributes.GetNamedItem("name").Value)
					{
						case "Holding Register":
							funcCode = ModbusCommunication.FunctionCodes.WriteMultipleRegisters;
							break;
						case "Input Register":
							MessageBox.Show("internal error: Input Register cannot be written", "Modbus Registers");
							funcCode = ModbusCommunication.FunctionCodes.WriteMultipleRegisters;
							break;
						default:
							MessageBox.Show("internal error: unsupported register type in 'ModbusRegisters.xml'", "Modbus Registers");
							funcCode = ModbusCommunication.FunctionCodes.WriteMultipleRegisters;
							break;
					}

					modbusComm = commServer.NewModbusCommunication(funcCode, firstRegisterNo, numRegisters);

					p = xmlDoc.SelectSingleNode("/ModbusRegister/RegisterTypes/RegisterType[@id=\"" + curRegisterTypeId.ToString() + "\"]/RegisterAreas/RegisterArea[@id=\"" + curRegisterAreaId.ToString() + "\"]");
					foreach (XmlNode aReg in p.ChildNodes)
					{
						adr = int.Parse(aReg.Attributes.GetNamedItem("registerNo").Value);
						type = aReg.Attributes.GetNamedItem("type").Value;
						// Writing needs byteOrder and value on every Register, and byteOrderRef is
						// not consulted. A missing attribute makes GetNamedItem return null and
						// the .Value access throw.
						byteOrder = aReg.Attributes.GetNamedItem("byteOrder").Value;
						sValue = aReg.Attributes.GetNamedItem("value").Value;
						regOffset = (Int16)(adr - firstRegisterNo);

                        switch (type)
						{
							case "FLOAT":
                                // Commas become dots so that both "1,5" and "1.5" parse as 1.5
                                // under the invariant culture. DWORD and WORD use the current
                                // culture, and unparsable text throws FormatException.
                                sValue = sValue.Replace(",", ".");
								modbusComm.SetReqDataFloat(regOffset, float.Parse(sValue, CultureInfo.InvariantCulture.NumberFormat), byteOrder);
                                break;
							case "DWORD":
                                modbusComm.SetReqDataUInt32(regOffset, UInt32.Parse(sValue), byteOrder);
								break;
							case "WORD":
                                modbusComm.SetReqDataUInt16(regOffset, UInt16.Parse(sValue), byteOrder);
								break;
							default:
								MessageBox.Show("internal error: unsupported register type", "Modbus Registers");
								sValue = "";
								break;
						}
                    }

					// The request is checked before sending; a failed check ends the job without
					// any transfer.
					if (modbusComm.CheckReqDataOK() == false)
					{
						MessageBox.Show("internal error: Uncomplete write data (is there a memory leak?)", "Modbus Registers");
						lastError = "internal error";
						state = States.doneError;
						break;
					}

					modbusComm.SendAsync();
					state = States.pollWriteRegisterResp;
					break;

				case States.pollWriteRegisterResp:
					if (!modbusComm.PollAsync())  // command ready?
						break;

					numRegisterAreasAlreadyDone++;
					progress = progressData.GetProgressInfo((int)state, (double)numRegisterAreasAlreadyDone / (double)numRegisterAreasTotal, jobType);

					commStatus = modbusComm.GetCommStatus();
					switch (commStatus)
					{
						case 0:
							// A successful write moves on to the next area; the document is left
							// unchanged.
							state = States.selectNextRegisterArea;
							break;
						case 1:
							int exceptionCode = modbusComm.GetRespExceptionCode();
							lastError = formatModbusExceptionCodeErrText(exceptionCode);
							state = States.doneError;
							break;
						default:
							lastError = modbusComm.GetErrDescriptor();
							state = States.doneError;
							break;
					}
					modbusComm = null;
					break;

				case States.doneOK:
					// Both terminal states report 100 percent and set jobDone; only Success
					// differs.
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
		/// Frees whichever packet is still in flight and clears the field, so a second call does
		/// nothing.
		/// </summary>
		public override void Release()
		{
			if (comm != null)
			{
				comm.Release();
				comm = null;
			}

			if (modbusComm != null)
			{
				modbusComm.Release();
				modbusComm = null;
			}
		}

		/// <summary>
		/// Maps the Modbus exception codes 1–6, 8, 10 and 11 to localized texts, with any other
		/// code getting a generic text. The result is a code text built with the number, then ": "
		/// and the description; code 2 gives the code text for 2 followed by the illegal data
		/// address text.
		/// </summary>
		string formatModbusExceptionCodeErrText(int exceptionCode)
		{
			string errDesc;
			switch (exceptionCode)
			{
				case 1:		// illegal function
					errDesc = dictionary.Text("welsalio_sId_120110_075833");
					break;

				case 2:		// illegal data address
					errDesc = dictionary.Text("welsalio_sId_120110_075859");
					break;

				case 3:		// illegal data value
					errDesc = dictionary.Text("welsalio_sId_120110_075914");
					break;

				case 4:		// slave device failure
					errDesc = dictionary.Text("welsalio_sId_120110_080013");
					break;

				case 5:		// acknowledge
					errDesc = dictionary.Text("welsalio_sId_120110_080048");
					break;

				case 6:		// slave device busy
					errDesc = dictionary.Text("welsalio_sId_120110_080123");
					break;

				case 8:		// memory parity error
					errDesc = dictionary.Text("welsalio_sId_120110_080146");
					break;

				case 10:	// gateway path unavailable
					errDesc = dictionary.Text("welsalio_sId_120110_080221");
					break;

				case 11:	// gateway target device failed to respond
					errDesc = dictionary.Text("welsalio_sId_120110_080307");
					break;

				default:	// not known
					errDesc = dictionary.Text("4509");
					break;
			}

			return String.Format(dictionary.Text("welsalio_sId_120110_080333", exceptionCode.ToString()) + ": " + errDesc);
		}

		/// <summary>
		/// Success returns the whole document, including any read values. Otherwise the last comm
		/// status and lastError are returned, including "Canceled" after a cancel.
		/// </summary>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			if (state == States.doneOK)
				res.SpecificData = xmlDoc.InnerXml;
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables GetVariables ()
		{
			return devData;
		}

		public override bool VariablesChanged
		{
			// Always true, so callers treat devData as changed after every run of this job.
			get { return true; }
		}

	}
}
