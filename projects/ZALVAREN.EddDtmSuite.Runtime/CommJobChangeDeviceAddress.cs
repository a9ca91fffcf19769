/*
 * Runs a polled state machine that reads or changes a device's bus address for PROFIBUS DPV1,
 * Modbus serial and HART. The constructor reads the subJob, bustype and address attributes from
 * the request XML and picks the first state. Each doJob call then performs one step: it either
 * queues a communication packet or polls the pending one. The change path checks the new address
 * against device limits, checks on PROFIBUS that the address isn't hardware-set, writes it,
 * retargets the connection, and reads it back. GetSpecificData returns the addresses as XML on
 * success, or the status and error text.
 */
using System.Xml;
using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobChangeDeviceAddress : CommJob
	{
		/// <summary>
		/// The cc states serve the getAddress path and the rest the changeAddress path. Each
		/// waiting state polls the packet queued by the state before it, and its numeric value
		/// doubles as a progress step id.
		/// </summary>
		private enum States {notStarted, ccSendAddressRetrieveReq, ccEvalAddressRetrieveResp,
							startAddrChange, checkNewAddr, waitingCheckNewAddr,
							checkAddressWritablePb, waitingCheckAddressWritablePb,
							changeAddress, waitingChangeAddress, reestablishConnection, waitingReestablishConnection,
							synchronizeData, doneOK, doneError};
		private States state = States.notStarted;

		private int commStatus;
		private string address = "";
		private string addressLevelmaster = "";
		private string loopCurrentMode = "0";
		/// <summary>
		/// The PROFIBUS read maps the device value 0 to "2", 1 to "0", 2 to "1" and anything else
		/// to "0"; other bus types keep this default.
		/// </summary>
		private string deviceAddressWritability = "2"; //default not writeable
		private string busType = "";

		/// <summary>
		/// When true, the Modbus pass targets the levelmaster address (index 14,1) and the
		/// addressLevelmaster value instead of the main address (14,0).
		/// </summary>
		private bool bHandleLevelmasterAddr = false;

		private ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData;
		private ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList;
		private ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList;
		private DtmContext context;
		private CommPacket comm;

		public CommJobChangeDeviceAddress(JobRequestData initData, NetCommWrapper commServer, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary) : base (initData, commServer, dictionary) 
		{
			jobType = JobTypes.changeDeviceAddress;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;

			XmlDocument scd = new XmlDocument();
			scd.LoadXml(initData.SpecificData);

		// An unknown subJob leaves the state at notStarted, where doJob does nothing until a
		// release request ends the job as Canceled.
		switch (scd.DocumentElement.GetAttribute("subJob"))
		{
			case "getAddress":
				busType = scd.DocumentElement.GetAttribute("bustype");
				state = States.ccSendAddressRetrieveReq;
				break;
			case "changeAddress":
				busType = scd.DocumentElement.GetAttribute("bustype");
				// XmlElement.GetAttribute returns an empty string for a missing attribute, so a
				// missing attribute leaves the field empty; a missing loopCurrentMode replaces the
				// "0" default with "".
				if (scd.DocumentElement.GetAttribute("address") != null)
					address = scd.DocumentElement.GetAttribute("address");
				if (scd.DocumentElement.GetAttribute("addressLevelmaster") != null)
					addressLevelmaster = scd.DocumentElement.GetAttribute("addressLevelmaster");
				if (scd.DocumentElement.GetAttribute("loopCurrentMode") != null)
					loopCurrentMode = scd.DocumentElement.GetAttribute("loopCurrentMode");
					
				// An empty Modbus address means only the levelmaster address is changed. Otherwise
				// the main address is changed first, and the levelmaster address may follow in a
				// second pass.
				if(busType == "MODBUS_SL")
				{
					if (address != "")
						bHandleLevelmasterAddr = false;
					else
						bHandleLevelmasterAddr = true;
				}
				
				state = States.startAddrChange;
				break;
		}
	}

	protected override void doJob()
	{
		// Cancellation is checked before any state, so it takes effect on the next call even while
		// a packet is pending; that packet is freed only by Release.
		if (releaseRequest)
		{
			state = States.doneError;
			lastError = "Canceled";
			Success = false;
			jobDone = true;
			return;
		}

		switch(state)
		{
			case States.notStarted:
				break;
			case States.ccSendAddressRetrieveReq:
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				switch(busType)
				{
					case "PB_DPV1":
						comm.AddParameter(1, 44, true, IndexBytes("2,0")); // slot 1 = IM0 record
						comm.AddParameter(2, 42, true, IndexBytes("2,0,6")); //slot 2 = IM0 IM_param element at slot 2 idx 6 = IM_Hardware_Settings=devading
						break;
					case "MODBUS_SL":
						comm.AddParameter(1, 44, true, IndexBytes("14,0"));
						comm.AddParameter(2, 44, true, IndexBytes("14,1"));
						break;
					case "HART":
						comm.AddParameter(1, 44, true, IndexBytes("1,0"));
						break;
					default:
						Debug.Assert(false, "Unsupported bus type: " + busType);
						break;
				}
				state = States.ccEvalAddressRetrieveResp;
				break;
			case States.ccEvalAddressRetrieveResp:
				// PollAsync reports completion; until then the state is kept and the next doJob
				// call polls again.
				if(comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					switch (commStatus)
					{
						case (int)NetCommWrapper.VVOCommState.OK:
							switch(busType)
							{
								case "PB_DPV1":
									address = comm.GetDataString(1);
									switch (comm.GetDataInt(2))
									{
										case 0: // PROFIBUS_ADDRESS_HARDWARE_DIP_SWITCH
											deviceAddressWritability = "2";
											break;
										case 1: // PROFIBUS_ADDRESS_SOFTWARE
											deviceAddressWritability = "0";
											break;
										case 2: // PROFIBUS_ADDRESS_UNKNOWN
											deviceAddressWritability = "1";
											break;
										default: // PROFIBUS_ADDRESS_UNKNOWN
											deviceAddressWritability = "0";
											break;
									}
										
									break;
								case "MODBUS_SL":
									address = comm.GetDataString(1);
									addressLevelmaster = comm.GetDataString(2);
									break;
								case "HART":
									address = comm.GetDataString(1);
									// A HART address of "0" gives loopCurrentMode "1", and any
									// other address gives "0".
									loopCurrentMode = (address == "0")? "1":"0";
									break;
								default:
									Debug.Assert(false, "Unsupported bus type: " + busType);
									break;
							}

							state = States.doneOK;
							break;
						case (int)NetCommWrapper.VVOCommState.Unconnected:
							lastError = dictionary.Text("104");
							state = States.doneError;
							break;
						default:
							lastError = comm.GetErrorText();
							if (lastError == null || lastError == "")
								lastError = dictionary.Text("104");
							state = States.doneError;
							break;

					}
					comm.Release();
					comm = null;
				}
				break;
			case States.startAddrChange:
				// Four steps of 25 each fill the 0 to 100 range, keyed by the waiting states that
				// report progress.
				Success = true;
				progressData.StartPerc = 0;
				progressData.EndPerc = 100;
				progressData.AddStep((int)States.waitingCheckNewAddr, 25, dictionary.Text("10113"));
				progressData.AddStep((int)States.waitingCheckAddressWritablePb, 25, dictionary.Text("10113"));
				progressData.AddStep((int)States.waitingChangeAddress, 25, dictionary.Text("10113"));
				progressData.AddStep((int)States.waitingReestablishConnection, 25, dictionary.Text("10113"));
				
				state = States.checkNewAddr;
				break;
			case States.checkNewAddr:
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				switch(busType)
				{
					case "PB_DPV1":
						// This read returns a structure whose elements 0 and 1 are taken below as
						// the lower and upper address limits.
						comm.AddParameter(1, 35, false, IndexBytes("254,44,0,2,0"));  // index 254 allway 
						break;
					case "MODBUS_SL":
						if (!bHandleLevelmasterAddr)
							comm.AddParameter(1, 35, false, IndexBytes("254,44,0,14,0"));  // index 254 allway 
						else
							comm.AddParameter(1, 35, false, IndexBytes("254,44,0,14,1"));  // index 254 allway 
						break;
					case "HART":
						comm.AddParameter(1, 35, false, IndexBytes("254,44,0,1,0"));  // index 254 allway 
						break;
					default:
						Debug.Assert(false, "Unsupported bus type: " + busType);
						break;
				}
				state = States.waitingCheckNewAddr;
				break;
			case States.waitingCheckNewAddr:
				progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
				if(comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						// With limits "1" and "125", a new address "5" passes and "126" ends the
						// job with an error.
						int newAddr = DtmMethodsBase.IntParse(bHandleLevelmasterAddr? addressLevelmaster: address);
						int lowerLimit = DtmMethodsBase.IntParse(comm.GetStructDataString(1,0));
						int upperLimit = DtmMethodsBase.IntParse(comm.GetStructDataString(1,1));
						if ((newAddr >= lowerLimit) && (newAddr <= upperLimit))
						{
							// Only PROFIBUS goes through the writability check before the write.
							if (busType == "PB_DPV1")	
								state = States.checkAddressWritablePb;
							else
								state = States.changeAddress;
						}
						else
						{
							lastError = dictionary.Text("author_sId_241");
							state = States.doneError;
						}

					}
					else
					{
						lastError = dictionary.Text("author_sId_241");
						state = States.doneError;	
					}
				}
				break;
			case States.checkAddressWritablePb:
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				comm.AddParameter(1, 42, true, IndexBytes("2,0,6")); // IM0 IM_param element at slot 2 idx 6 = IM_Hardware_Settings=devading
				state = States.waitingCheckAddressWritablePb;
				break;
			case States.waitingCheckAddressWritablePb:
				progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
				if(comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					switch (commStatus)
					{
						case (int)NetCommWrapper.VVOCommState.OK:
							// A read-back of "0" (hardware switch) refuses the write. ErrCommDown also goes on
							// to the write, while any other status stops the job.
							bool bDevAddrHwDipSwitch = (comm.GetDataString(1) == "0");
							if (!bDevAddrHwDipSwitch)
							{
								state = States.changeAddress;
							}
							else
							{
								lastError = dictionary.Text("author_sId_130828_141329");
								state = States.doneError;
							}
							break;
						case (int)NetCommWrapper.VVOCommState.Unconnected:
							state = States.changeAddress;
							break;
						default:
							lastError = dictionary.Text("author_sId_241");
							state = States.doneError;
							break;
					}
				}
				break;
			case States.changeAddress:
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				switch(busType)
				{
					case "PB_DPV1":
						comm.AddParameter(1, 44, true, IndexBytes("2,0"));
						break;
					case "MODBUS_SL":
						if (!bHandleLevelmasterAddr)
							comm.AddParameter(1, 44, true, IndexBytes("14,0"));
						else
							comm.AddParameter(1, 44, true, IndexBytes("14,1"));
						break;
					case "HART":
						comm.AddParameter(1, 44, true, IndexBytes("1,0"));
						break;
					default:
						Debug.Assert(false, "Unsupported bus type: " + busType);
						break;
				}
				// In the levelmaster pass the levelmaster address is written; otherwise the main
				// address is written.
				comm.SetData(1, bHandleLevelmasterAddr?addressLevelmaster: address);
				state = States.waitingChangeAddress;
				break;
			case States.waitingChangeAddress:
				progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
				if(comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						bool setBusAddress = false;
						// Under a USB parent, TargetAddress is left unchanged. A Modbus main
						// address still updates ModbusAddress and reconnects, while a
						// levelmaster-only pass never reconnects because the bus address is
						// unchanged.
						if (context.BusTypeParent != "USB")
						{
							if ((busType == "MODBUS_SL") && bHandleLevelmasterAddr)
							{
								// no target address, no bus address
							}
							else
							{
								devData.GetVariable("TargetAddress").ValueStr = address;
								setBusAddress = true;
							}
						}
						if (busType == "MODBUS_SL")
						{
							if (!bHandleLevelmasterAddr)
							{
								devData.GetVariable("ModbusAddress").ValueStr = address;
								setBusAddress = true;
							}
							else
							{
								devData.GetVariable("LevelmasterAddress").ValueStr = addressLevelmaster;
								// no changes for bus address
							}
						}
						if (setBusAddress)
						{
							// SetAddress is handed devData, so the address variables are updated
							// before this call and before Reconnect.
							commServer.SetAddress(devData);
							commServer.Reconnect();
						}
						state = States.reestablishConnection;
					}
					else
					{
						// special case PB: connection on new addr fails, so no restore to prev addr :-(, but DTM should reconnect at new addr
						if ((busType == "PB_DPV1") && (context.BusTypeParent == "PB_DPV1"))  
						{
							devData.GetVariable("TargetAddress").ValueStr = address;
							commServer.SetAddress(devData);
							commServer.Reconnect();
							state = States.reestablishConnection;
						}
						else
						{
							lastError = dictionary.Text("author_sId_241");
							state = States.doneError;	
						}
					}

				}
				break;

			// The read-back goes through the connection as retargeted above, using the same index
			// that was written.
			case States.reestablishConnection:
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				switch(busType)
				{
					case "PB_DPV1":
						comm.AddParameter(1, 44, true, IndexBytes("2,0"));  // IM0 IM_record
						break;
					case "MODBUS_SL":
						if (!bHandleLevelmasterAddr)
							comm.AddParameter(1, 44, true, IndexBytes("14,0"));  
						else
							comm.AddParameter(1, 44, true, IndexBytes("14,1"));  
						break;
					case "HART":
						comm.AddParameter(1, 44, true, IndexBytes("1,0"));
						break;
					default:
						Debug.Assert(false, "Unsupported bus type: " + busType);
						break;
				}
				state = States.waitingReestablishConnection;
				break;
			case States.waitingReestablishConnection:
				progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
				if(comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
					{
						// The value read back must equal the written address as a string, or the
						// job fails.
						if ((bHandleLevelmasterAddr? addressLevelmaster: address) == comm.GetDataString(1))  
						{
							if (busType == "MODBUS_SL")
							{
								// When Modbus has both addresses, the main pass ends here by
								// setting the flag and restarting at checkNewAddr for the
								// levelmaster address. That second pass arrives here with the flag
								// already true and moves on to synchronizeData.
								if (addressLevelmaster != "" && !bHandleLevelmasterAddr)
								{
									bHandleLevelmasterAddr = true;
									// second pass to update levelmaster address
									state = States.checkNewAddr;
								}
								else
								{
									state = States.synchronizeData;
								}
							}
							else 
							{
								if (busType == "HART")	
									loopCurrentMode = (address == "0")? "1":"0";
								state = States.synchronizeData;
							}
						}
						else
						{
							lastError = dictionary.Text("author_sId_241");
							state = States.doneError;	
						}
					}
					else
					{
						lastError = dictionary.Text("author_sId_241");
						state = States.doneError;	
					}
				}
				break;

			case States.synchronizeData:
				// The synchronizeData object holds clones of the updated address variables, which
				// GetSynchronizeData hands to the caller. Modbus adds each address that is not
				// empty.
				synchronizeData = new InstanceVariables(true);

				switch(busType)
				{
					case "HART":
						devData.GetVariable("HartAddress").ValueStr = address;
						synchronizeData.Variables.Add(devData.GetVariable("HartAddress").Clone());
						break;
					case "PB_DPV1":
						devData.GetVariable("ProfibusAddress").ValueStr = address;
						synchronizeData.Variables.Add(devData.GetVariable("ProfibusAddress").Clone());
						break;
					case "MODBUS_SL":
						if (address != "")
						{
							devData.GetVariable("ModbusAddress").ValueStr = address;
							synchronizeData.Variables.Add(devData.GetVariable("ModbusAddress").Clone());
						}
						if (addressLevelmaster != "")
						{
							devData.GetVariable("LevelmasterAddress").ValueStr = addressLevelmaster;
							synchronizeData.Variables.Add(devData.GetVariable("LevelmasterAddress").Clone());
						}
						break;
					default:
						Debug.Assert(false, "Unsupported bus type: " + busType);
						break;
				}
				state = States.doneOK;
				break;
			// Terminal states set jobDone on every call and report full progress.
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
	/// Frees any packet still pending, for example after a cancel.
	/// </summary>
	public override void Release()
	{
		if(comm != null)
		{
			comm.Release();
			comm = null;
		}
	}



	/// <summary>
	/// On success the addresses, writability and loop current mode go back as attributes; on
	/// failure the last comm status number goes back with lastError.
	/// </summary>
	public override void GetSpecificData(ref CommServiceResult res)
	{
		if (Success)
		{
			XmlDocument newSds = new XmlDocument();
			newSds.LoadXml("<ChangeDeviceAddress/>");
			newSds.DocumentElement.SetAttribute("address", address);
			newSds.DocumentElement.SetAttribute("addressLevelmaster", addressLevelmaster);	
			newSds.DocumentElement.SetAttribute("addressWritability", deviceAddressWritability);	
			newSds.DocumentElement.SetAttribute("loopCurrentMode", loopCurrentMode);	
			res.SpecificData = newSds.OuterXml;
		}
		else
			res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
	}


	public override ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables GetVariables()
	{
		return devData;
	}
	/// <summary>
	/// This reports changes for every outcome, including a failed job and a plain address read.
	/// </summary>
	public override bool VariablesChanged
	{
		get{return true;}
	}
	

	public override ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables GetSynchronizeData()
	{
		return synchronizeData;
	}

	}
}
