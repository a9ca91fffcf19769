/*
 * Moves a false echo curve blob between the device and the instance variable FalseEchoCurveBlob,
 * in either direction, using VVO G3 communication packets. The constructor picks load (device to
 * client) or store (client to device) from the deserialized request. doJob then drives a state
 * machine in which each step method first builds and sends one packet, then polls it on later runs
 * until it completes. Both directions begin with a curve request and a status wait. Loading then
 * reads a packet count and the data packets and decodes them; storing writes pre-split packets and
 * waits while the device is busy. Both directions end with an apply request and a read of the
 * false signal administrator change counter, and GetSpecificData turns the outcome into an XML
 * string.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Collections;

    using ZALVAREN.EddDtmSuite;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;
    using ZALVAREN.EddDtmSuite.Runtime.Text;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

    /// <summary>
    /// Every step method follows one pattern: while StateInitialized is false it creates a new
    /// packet in comm, sends it and returns false; on later runs it polls that packet and returns
    /// true once the step has completed. The shared fields state, comm, packetNo, packetCount and
    /// curveData carry progress from one doJob call to the next.
    /// </summary>
    public class CommJobFalseEchoBlobP3 : CommJob
    {
        /// <summary>
        /// The integer values of curveRequest, waitCurveRequest, packetCount, readData, writeData
        /// and transmissionFinished also key the progress steps registered in notStarted.
        /// setPacketPointer, waitFalseSignalState and changeCounter have no progress step of their
        /// own.
        /// </summary>
        private enum States
        {
            notStarted = 0,
            curveRequest,
            waitCurveRequest,
            packetCount,
            setPacketPointer,
            readData,
            writeData,
            transmissionFinished,
            waitFalseSignalState,
            changeCounter,
            doneOK,
            doneError,
        }

        /// <summary>
        /// The value is set once in the constructor and read by several steps to choose between the
        /// read and the write branch.
        /// </summary>
        private enum ActionSelection
        {
          loadCurveBlob = 0,
          storeCurveBlob = 1 
        }

        private ActionSelection actionSel;
        /// <summary>
        /// state to keep program overview
        /// </summary>
        private States state;
        /// <summary>
        /// command status
        /// </summary>
        private int commStatus;
        /// <summary>
        /// instance data
        /// </summary>
        private InstanceVariables devData;
        /// <summary>
        /// list of parameters for device
        /// </summary>
        private Parameters parList;

        /// <summary>
        /// False tells the current step to build and send a fresh packet on its next run. A step
        /// sets it true after sending, and it is set false again when the job moves to another step
        /// or repeats the same request.
        /// </summary>
        private bool StateInitialized = false;

        private DtmContext context;
        /// <summary>
        /// This is the single packet in flight. Each step replaces it with a new packet, so Release
        /// can only free the last one created.
        /// </summary>
        private CommPacket comm;

        /// <summary>
        /// The same fixed identifier is sent with the curve request, the packet pointer request and
        /// the apply request.
        /// </summary>
        private UInt16 gui_Id = 111;
        /// <summary>
        /// This is the number of data bytes per packet, computed in notStarted as the server's
        /// maximum response length minus 10; for example, 128 gives 118.
        /// </summary>
        private ushort packetSize;
        /// <summary>
        /// When a step sets this to true, doJob runs the switch again at once within the same call.
        /// When it stays false, doJob returns and the current state is kept for the next call.
        /// </summary>
        private bool loop = false;
        /// <summary>
        /// It is incremented on every packet number mismatch in readData; a count above 3 ends the
        /// job with an error.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// In load mode this comes from the device in readPacketCount; in store mode it is computed
        /// from the blob length in notStarted.
        /// </summary>
        private UInt32 packetCount = 0;
        /// <summary>
        /// This is the zero-based index of the packet currently being read or written.
        /// readPacketCount resets it to 0 for loading, and both data steps advance it after each
        /// accepted packet.
        /// </summary>
        private UInt32 packetNo = 0; 
        /// <summary>
        /// In load mode it collects the received data as individual bytes, which evalData copies
        /// into a byte array. In store mode it holds one padded byte array per packet, and
        /// writeData indexes it by packetNo.
        /// </summary>
        private System.Collections.ArrayList curveData = new System.Collections.ArrayList();
        /// <summary>
        /// The measuring type is passed to every Vvo3IndexNo lookup, so each request addresses the
        /// structure index for this device's type. It also lets waitFalseSignalState skip its check
        /// for the flex type.
        /// </summary>
        private ZalvarenSubDeviceId.MeasuringTypes measType;

        /// <summary>
        /// The 60 passed here is also used for every later reset. The timer restarts before the
        /// first data packet and after every packet, so it limits the time spent on a single packet
        /// rather than on the whole transfer.
        /// </summary>
        private CommJob.TimeoutCheck timeout = new CommJob.TimeoutCheck(60);

        /// <summary>
        /// The constructor only selects the direction and measuring type; no communication happens
        /// until doJob runs.
        /// </summary>
        public CommJobFalseEchoBlobP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.falseSignalCurveBlob;
            state = States.notStarted;
            this.devData = devData;
            this.parList = parList;
            this.context = context;

            // The request's SpecificData is XML; only its FalseSignalDownload flag is used here.
            RequestEchoCurvesP3 req = RequestEchoCurvesP3.DeSerializeXml(initData.SpecificData);

            // When FalseSignalDownload is true, the blob held in devData is written to the device.
            // Otherwise the device's blob is read into devData.
            if (req.FalseSignalDownload)
                actionSel = ActionSelection.storeCurveBlob;
            else
                actionSel = ActionSelection.loadCurveBlob;

            // The measuring type is derived from the context's device type id.
            ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            measType = subDeviceId.MeasType;
        }

        /// <summary>
        /// transfer false echo curve according to current state
        /// </summary>
        protected override void doJob()
        {
            // A pending release request ends the job at once with "Canceled", whatever the current
            // state is, and without sending anything further.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                this.Success = false;
                this.jobDone = true;
            }
            else
            {
                do
                {
                    // The flag is cleared on each pass, so the loop repeats only when the step
                    // that just ran asks for it.
                    loop = false;
                    switch (state)
                    {
                        case States.notStarted:

                            progressData.StartPerc = 0;
                            progressData.EndPerc = 100;
                            // The 10 bytes held back from the maximum response length leave room
                            // for the rest of each packet besides the curve data.
                            packetSize = (ushort)(commServer.MaxDataLenResp - 10);

                            // Both branches register five progress steps weighted 10, 10, 10, 60
                            // and 10, which add up to the 0–100 range set above; most of the bar
                            // belongs to the data transfer.
                            switch (actionSel)
                            {
                                case ActionSelection.loadCurveBlob:
                                    {
                                        progressData.AddStep((int)States.curveRequest, 10.0, dictionary.Text("5400"));
                                        progressData.AddStep((int)States.waitCurveRequest, 10.0, dictionary.Text("5400"));
                                        progressData.AddStep((int)States.packetCount, 10.0, dictionary.Text("5400"));
                                        progressData.AddStep((int)States.readData, 60.0, dictionary.Text("5400"));
                                        progressData.AddStep((int)States.transmissionFinished, 10.0, dictionary.Text("5400"));
                                        state = States.curveRequest;
                                        break;
                                    }
                                case ActionSelection.storeCurveBlob:
                                    {
                                        progressData.AddStep((int)States.curveRequest, 10.0, dictionary.Text("jdoe_sId_153"));
                                        progressData.AddStep((int)States.waitCurveRequest, 10.0, dictionary.Text("jdoe_sId_153"));
                                        progressData.AddStep((int)States.packetCount, 10.0, dictionary.Text("jdoe_sId_153"));
                                        progressData.AddStep((int)States.writeData, 60.0, dictionary.Text("jdoe_sId_153"));
                                        progressData.AddStep((int)States.transmissionFinished, 10.0, dictionary.Text("jdoe_sId_153"));
                                        state = States.curveRequest;

                                        // The blob is stored as a hex string and is converted back
                                        // to raw bytes to be split into packets.
                                        byte[] bits = ByteArray.HexToBytes(devData.GetVariable("FalseEchoCurveBlob").ValueStr);

                                        // An empty blob skips all communication, so the job ends
                                        // successfully on the next pass.
                                        if (bits.Length == 0)
                                            state = States.doneOK;
                                        else
                                        {
                                            int sourceIndex = 0;
                                            // Integer division plus one gives the packet count.
                                            // For example, 250 bytes with a packet size of 118
                                            // gives 250/118 + 1 = 3 packets, and the last one
                                            // holds 14 data bytes followed by zeros.
                                            packetCount = (UInt32)bits.Length / packetSize + 1;
                                            curveData = new System.Collections.ArrayList();
                                            // Each packet is a full packetSize array. Bytes beyond
                                            // the end of the blob are filled with 0, so writeData
                                            // can always send exactly packetSize bytes.
                                            for (int i = 0; i < packetCount; i++)
                                            {
                                                byte[] temp = new byte[packetSize];
                                                for (int j = 0; j < packetSize; j++)
                                                {
                                                    if (sourceIndex < bits.Length)
                                                        temp[j] = bits[sourceIndex++];
                                                    else
                                                        temp[j] = 0;
                                                }
                                                curveData.Add(temp);
                                            }
                                        }
                                        break;
                                    }
                            }

                            // Setting loop to true makes the first request go out within this same
                            // doJob call.
                            StateInitialized = false;
                            loop = true;
                            break;


                        // Sends the request that starts the transfer in the selected direction,
                        // then waits until the device accepts it.
                        case States.curveRequest:

                            if (loadCurveRequest())
                            {
                                progress = progressData.GetProgressInfo((int)state, 0.7, jobType);
                                state = States.waitCurveRequest;
                                StateInitialized = false;
                            }
                            break;

                        case States.waitCurveRequest:

                            if (waitLoadCurveRequest())
                            {
                                progress = progressData.GetProgressInfo((int)state, 0.7, jobType);
                                if(actionSel == ActionSelection.loadCurveBlob)
                                   state = States.packetCount;
                                else
                                {
                                   // The timer is restarted here so the first written packet gets
                                   // the full timeout.
                                   timeout = new CommJob.TimeoutCheck(60);
                                   state = States.writeData;
                                }
                                StateInitialized = false;
                            }
                            break;

                        case States.packetCount:
                            if (readPacketCount())
                            {
                                progress = progressData.GetProgressInfo((int)state, 0.7, jobType);
                                state = States.readData;
                                timeout = new CommJob.TimeoutCheck(60);
                                StateInitialized = false;
                            }
                            break;

                        // This state is only reached as a recovery path: from readData after a
                        // packet number mismatch, or from writeData after a failed write before
                        // the timeout. It points the device back at packetNo and then repeats the
                        // same data step.
                        case States.setPacketPointer:
                            if (setPacketPointer())
                            {
                                timeout = new CommJob.TimeoutCheck(60);
                                if(actionSel == ActionSelection.loadCurveBlob)
                                    state = States.readData;
                                else
                                    state = States.writeData;
                                StateInitialized = false;
                            }
                            break;

                        // readData changes state itself, to transmissionFinished or
                        // setPacketPointer, and only its success is reflected here.
                        case States.readData:
                            if (readData())
                            {
                                StateInitialized = false;
                            }
                            break;

                        // writeData moves to transmissionFinished after the last packet, or to
                        // setPacketPointer on failure. In every other case the next packet is sent
                        // on a following pass.
                        case States.writeData:
                            if (writeData())
                            {
                                progress = progressData.GetProgressInfo((int)state, 0.7, jobType);
                                StateInitialized = false;
                            }
                            break;

                        case States.transmissionFinished:
                            if (transmissionFinished())
                            {
                                progress = progressData.GetProgressInfo((int)state, 0.7, jobType);
                                // After a read, the collected bytes are decoded into
                                // FalseEchoCurveBlob before the change counter is read.
                                if(actionSel == ActionSelection.loadCurveBlob)
                                   if (evalData())
                                      state = States.changeCounter;
                                   else
                                   {
                                       commStatus = 128;
                                       state = States.doneError;
                                   }
                                else
                                {
                                   // After a write, the blob in devData now matches the device, so
                                   // it is marked loaded and unmodified. DownloadRequired then
                                   // returns false unless the change counter check says otherwise.
                                   devData.GetVariable("FalseEchoCurveBlob").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                   devData.GetVariable("FalseEchoCurveBlob").Modified = 0;
                                   state = States.waitFalseSignalState;   
                                }
                                StateInitialized = false;
                            }
                            break;

                        // This state is reached only after a write; the job waits until the device
                        // stops reporting busy.
                        case States.waitFalseSignalState:
                            if (waitFalseSignalState())
                            {
                                StateInitialized = false;
                                state = States.changeCounter;
                            }
                            break;

                        case States.changeCounter:
                            // No error is possible at this point, because loadChangeCounter
                            // returns true once its poll completes, whatever the status.
                            if (loadChangeCounter())
                                state = States.doneOK;
                            break;

                        case States.doneError:
                            // Both final states report 100 percent and set jobDone; they differ
                            // only in Success.
                            progress = new ProgressInfo(jobType, "", 100, false);
                            this.Success = false;
                            this.jobDone = true;
                            break;

                        case States.doneOK:
                            progress = new ProgressInfo(jobType, "", 100, false);
                            this.Success = true;
                            this.jobDone = true;
                            break;
                    }
                }
                while (loop);
            }
        }

        /// <summary>
        /// Returns true only when both counters exist and the device's counter is greater than the
        /// stored FalseEchoBlob_ChangeCounter. For example, a device value of 7 against a stored 5
        /// gives true, while 5 against 5 gives false.
        /// </summary>
        public override bool UploadRequired(ChangeCounterArrayList changeCounters)
        {
            bool retVal = false;
            ChangeCounter changeCounterDevice = changeCounters.GetItem("ChangeCounterFalseSignalAdministrator");
            InstanceVariable ccInstanceVariables = devData.GetVariable("FalseEchoBlob_ChangeCounter");
            if (changeCounterDevice != null && ccInstanceVariables != null)
                retVal = (changeCounterDevice.CounterDevice > ccInstanceVariables.ValueLong);
            return retVal;
        }

        /// <summary>
        /// Three conditions are combined. With the device counter present and the blob not in
        /// default state, any mismatch reported by IsEqual asks for a download. A blob marked
        /// validModified, or with Modified set to 1, always asks for one, whatever the counters
        /// say.
        /// </summary>
        public bool DownloadRequired(ChangeCounterArrayList changeCounters)
        {
            bool retVal = false;
            ChangeCounter changeCounterDevice = changeCounters.GetItem("ChangeCounterFalseSignalAdministrator");
            if (changeCounterDevice != null && devData.GetVariable("FalseEchoCurveBlob").Status != InstanceVariables.InstanceDataStatusTypes.defaultData)
                retVal = (changeCounterDevice.IsEqual() == false);
            if (devData.GetVariable("FalseEchoCurveBlob").Status == InstanceVariables.InstanceDataStatusTypes.validModified ||
                 devData.GetVariable("FalseEchoCurveBlob").Modified == 1)
                retVal = true;
            return retVal;
        }

        /// <summary>
        /// Turns the bytes collected by readData into the hex string stored in FalseEchoCurveBlob,
        /// and marks the variable loaded and unmodified. It returns true on every path.
        /// </summary>
        private bool evalData()
        {
            string actCurveBlob = "";
            // curveData holds individual bytes in load mode, which allows it to be copied directly
            // into a byte array of the same length.
            byte[] responseData = new byte[curveData.Count];
            curveData.CopyTo(responseData);


            // With three or fewer bytes there is no usable content, and the blob is set to an
            // empty string.
            if (curveData.Count > 3)
            {
                // The two bytes starting at index 1 hold the length. Adding 3 to it gives the
                // number of bytes converted; for example, a read length of 100 converts 103 bytes.
                int dataLen = (int)ByteArray.BytesToLongVVO2(responseData, 1, 2, false);
                actCurveBlob = ByteArray.BytesToHex(responseData, dataLen + 3);
            }
            
            devData.GetVariable("FalseEchoCurveBlob").ValueStr = actCurveBlob;
            devData.GetVariable("FalseEchoCurveBlob").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            devData.GetVariable("FalseEchoCurveBlob").Modified = 0;
            return true;
        }

        /// <summary>
        /// This is the first request in both directions. It writes the echoFalseSignalCurve
        /// structure with an action code, the packet size, gui_Id and a timeout, and it reports
        /// success only once the poll returns an OK status.
        /// </summary>
        private bool loadCurveRequest()
        {
            if (StateInitialized == false)
            {
                // This local variable hides the timeout field; it is the byte value sent to the
                // device, not the job's own timer.
                byte timeout = 60; // maximum possible settling
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                CommPacket.VvoStructElement[] dataStructElem;
                if (actionSel == ActionSelection.loadCurveBlob)
                {
                    comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurve, measType));
                    dataStructElem = new CommPacket.VvoStructElement[] {
                            new CommPacket.VvoStructElement("Action", "UBYTE", 2),                       //  Action: store structure from device to client
                            new CommPacket.VvoStructElement("PacketSize", "UBYTE", packetSize),          //  PacketSize
                            new CommPacket.VvoStructElement("Gui_Id", "UWORD", gui_Id),                  //  Gui_Id
                            new CommPacket.VvoStructElement("Timeout", "UBYTE", timeout),                // Timeout in [s] 0=unlimited
                    };
                }
                else
                {
                    comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurve, measType));
                    dataStructElem = new CommPacket.VvoStructElement[] {
                            new CommPacket.VvoStructElement("Action", "UBYTE", 1),                       //  Action: load structure from client to device
                            new CommPacket.VvoStructElement("PacketSize", "UBYTE", packetSize + 2),      //  PacketSize
                            new CommPacket.VvoStructElement("Gui_Id", "UWORD", gui_Id),                  //  Gui_Id
                            new CommPacket.VvoStructElement("Timeout", "UBYTE", timeout),                // Timeout in [s] 0=unlimited
                    };
                }
                comm.SetDataStructG3(1, ref dataStructElem);
                StateInitialized = true;
                loop = true;
                return false;
            }

            // PollAsync returning false means the packet is still pending. The method then returns
            // false without setting loop, so doJob returns and polls again on its next call.
            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    loop = true;
                    return true;
                }
                setErrorStat();
            }
            return false;
        }

        /// <summary>
        /// Reads the curve status structure after the curve request. Depending on the status byte,
        /// it either requests the status again, lets the job move on, or ends the job with an
        /// error.
        /// </summary>
        private bool waitLoadCurveRequest()
        {
            if (StateInitialized == false)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurveStatus, measType));
                StateInitialized = true;
                loop = true;
                return false;
            }

            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[]{
                            new CommPacket.VvoStructElement("GUI_Id", "UWORD"),                //  Gui_Id
                            new CommPacket.VvoStructElement("Status", "UBYTE"),                //  Status
                    };
                    comm.GetDataStructG3(1, ref dataStructElem);

                    // The second element is the status byte; the GUI id element is read but not
                    // compared with gui_Id.
                    switch (dataStructElem[1].GetDataByte)
                    {
                        // An idle status causes a fresh status request on the next doJob call,
                        // because StateInitialized is cleared but loop is not set.
                        case 0:  // Idle
                            
                            StateInitialized = false;
                            return false;
                        case 1:  // Busy
                        case 2:  // Running (Flash Sector Erase)
                            
                            break;
                        // An error status ends the job and also marks the local blob as default
                        // data. DownloadRequired then no longer compares change counters, although
                        // a modified flag can still make it request a download.
                        case 3:  // Error
                            
                            setErrorStat();
                            devData.GetVariable("FalseEchoCurveBlob").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                            return false;
                    }
                    // Reached for busy and running, and also for any status value not handled
                    // above, all of which let the job advance.
                    loop = true;
                    return true;
                }
                setErrorStat();
            }
            return false;
        }

        /// <summary>
        /// Used only when loading. It reads the number of packets the device will send and restarts
        /// packetNo at 0.
        /// </summary>
        private bool readPacketCount()
        {
            if (StateInitialized == false)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurveDataInfo, measType));
                StateInitialized = true;
                loop = true;
                return false;
            }

            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[]{
                            new CommPacket.VvoStructElement("PacketCount", "UWORD"),              //  PacketCount
                        };
                    comm.GetDataStructG3(1, ref dataStructElem);

                    packetCount = (UInt32)dataStructElem[0].GetDataUInt16;
                    packetNo = 0;
                    loop = true;
                    return true;
                }
                setErrorStat();
            }
            return false;
        }

        /// <summary>
        /// Fetches one data packet per request and appends its bytes to curveData, as long as the
        /// packet number matches packetNo. A count of 0 jumps straight to transmissionFinished
        /// without reading anything.
        /// </summary>
        private bool readData()
        {
            if (StateInitialized == false)
            {
                if (packetCount > 0)
                {
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurveData, measType));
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

            if (comm.PollAsync())
            {
                // Progress inside the read step is packetNo divided by packetCount + 1. For
                // example, packet 2 of 5 gives 2/6, about 0.33, so this step never reaches its
                // full share here.
                progress = progressData.GetProgressInfo((int)state, packetNo / (packetCount + 1.0), jobType);
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[] {
                            new CommPacket.VvoStructElement("PacketNumber", "UWORD"),              //  PacketNumber
                            new CommPacket.VvoStructElement("Data", "BYTEARRAY"),                  //  Data
                        };
                    comm.GetDataStructG3(1, ref dataStructElem);

                    UInt32 readPacketNo = (UInt32)dataStructElem[0].GetDataUInt16;
                    byte[] readData = dataStructElem[1].Data as byte[];

                    // A packet is accepted only if its number equals the expected packetNo.
                    // Otherwise its data is dropped, and the device is pointed back at packetNo
                    // through setPacketPointer.
                    if (readPacketNo == packetNo)
                    {
                        for(int i = 0; i < readData.Length; i++)
                            curveData.Add(readData[i]);

                        // packetNo is zero-based, so with packetCount 3 the read finishes after
                        // packet 2.
                        if ((UInt32)(packetNo + 1) >= packetCount)
                        {
                            state = States.transmissionFinished;
                            loop = true;
                            return true;
                        }
                        else
                        {
                            packetNo++;
                            state = States.readData;
                        }
                    }
                    else
                    {
                        retryCount++;
                        if (retryCount > 3)
                        {
                           setErrorStat();
                           return false;
                        }
                        else
                          state = States.setPacketPointer;
                    }
                    // A new upload is sent on the next pass, whether for the next packet, the same
                    // packet again, or after setPacketPointer, and each one gets a fresh timer.
                    StateInitialized = false;
                    timeout = new CommJob.TimeoutCheck(60);
                    loop = true;
                    return false;
                }
                // When the status is not OK, the same packet is requested again only if
                // waitForSensor returns true and the per-packet timer has not run out. Either
                // failure ends the job with an error.
                if (waitForSensor(comm, 1))
                {
                    if (!timeout.TimeOver)
                        StateInitialized = false;
                    else
                        setErrorStat();
                }
                else
                    setErrorStat();
            }
            return false;
        }
        /// <summary>
        /// Sends one pre-split packet from curveData, tagged with packetNo, per request. When the
        /// last index has been acknowledged, it moves to transmissionFinished.
        /// </summary>
        private bool writeData()
        {
            if (StateInitialized == false)
            {
                if (packetCount > 0)
                {
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurveData, measType));
                    CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[] {
                            new CommPacket.VvoStructElement("PacketNumber", "UWORD", packetNo),                                     //  PacketNumber
                            new CommPacket.VvoStructElement("Data", "BYTEARRAY", curveData[(int)packetNo], (int)packetSize),        //  Data
                        };
                    comm.SetDataStructG3(1, ref dataStructElem);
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

            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    // For example, with packetCount 3 the write finishes after packets 0, 1 and 2
                    // have been acknowledged.
                    if ((UInt32)(packetNo + 1) >= packetCount)
                    {
                        state = States.transmissionFinished;
                        loop = true;
                        return true;
                    }
                    packetNo++;
                    state = States.writeData;
                    StateInitialized = false;
                    timeout = new CommJob.TimeoutCheck(60);
                    loop = true;
                    return false;
                }

                // A failed write before the timeout re-synchronises the device's packet pointer
                // through setPacketPointer, after which the same packetNo is written again. Once
                // the timer has run out, the job ends with an error instead.
                if (!timeout.TimeOver)
                {
                    StateInitialized = false;
                    state = States.setPacketPointer;
                }
                else
                    setErrorStat();
            }
            return false;
        }


        /// <summary>
        /// Writes gui_Id and packetNo to the curve set-address structure so the next read or write
        /// continues at that packet. On success doJob returns to readData or writeData depending on
        /// the direction.
        /// </summary>
        private bool setPacketPointer()
        {
            if (StateInitialized == false)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurveSetAddress, measType));
                CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[] {
                        new CommPacket.VvoStructElement("Gui_Id", "UWORD", gui_Id),                        //  Gui_Id
                        new CommPacket.VvoStructElement("packetNo", "UWORD", (UInt16)packetNo),            //  packetNo
                    };
                comm.SetDataStructG3(1, ref dataStructElem);
                StateInitialized = true;
                loop = true;
                return false;
            }

            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    StateInitialized = false;
                    loop = true;
                    return true;
                }
                setErrorStat();
            }
            return false;
        }

        /// <summary>
        /// notice end of data transmission
        /// </summary>
        /// <returns>true if operation is completed</returns>
        private bool transmissionFinished()
        {
            // Sends gui_Id to the apply structure; this runs after the last packet in both
            // directions, and also directly when the count is zero.
            if (StateInitialized == false)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalCurveApply, measType));
                CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[] {
                        new CommPacket.VvoStructElement("Gui_Id", "UWORD", gui_Id),                        //  Gui_Id
                    };
                comm.SetDataStructG3(1, ref dataStructElem);
                StateInitialized = true;
                loop = true;
                return false;
            }

            // Completion of the apply request is accepted only if the communication status
            // reports no error.
            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    loop = true;
                    return true;
                }
                setErrorStat();
            }
            return false;
        }
        /// <summary>
        /// Used only after a write. It reads the echo profile control structure until its busy byte
        /// reads 0.
        /// </summary>
        private bool waitFalseSignalState()
        {
            // For the flex measuring type, the method returns true at once without sending a
            // request.
            if (measType == ZalvarenSubDeviceId.MeasuringTypes.flex || measType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                return true;
            if (StateInitialized == false)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoProfileControl, measType));
                StateInitialized = true;
                loop = true;
                return false;
            }

            if (comm.PollAsync())
            {
                // The flag is cleared as soon as the poll completes, so a busy answer causes a
                // fresh read on the next doJob call instead of a stale poll.
                StateInitialized = false;
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[]{
                             new CommPacket.VvoStructElement("busy", "UBYTE"),              //  busy
                        };
                    comm.GetDataStructG3(1, ref dataStructElem);

                    byte busy = dataStructElem[0].GetDataByte;

                    // Any nonzero busy value returns false without setting loop, so doJob returns
                    // and the state stays at waitFalseSignalState.
                    if (busy == 0)
                        return true;
                    else
                        return false;
                }
                setErrorStat();
            }
            return false;
        }

        /// <summary>
        /// read change counter of false signal administrator
        /// </summary>
        /// <returns>true if operation is completed</returns>
        private bool loadChangeCounter()
        {
            // The upload passes an additional byte argument of 3 besides the structure index.
            if (StateInitialized == false)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.echoFalseSignalAdministratorStatus, measType), (byte)3);
                StateInitialized = true;
                loop = true;
                return false;
            }

            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    CommPacket.VvoStructElement[] dataStructElem = new CommPacket.VvoStructElement[]{
                             new CommPacket.VvoStructElement("counter", "UWORD"),              //  counter
                        };
                    comm.GetDataStructG3(1, ref dataStructElem);

                    // The same counter value is stored under both names; UploadRequired later
                    // compares the device counter with the second of these.
                    devData.GetVariable("ChangeCounterFalseSignalAdministrator").ValueStr = dataStructElem[0].GetDataUInt16.ToString();
                    devData.GetVariable("ChangeCounterFalseSignalAdministrator").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                    devData.GetVariable("FalseEchoBlob_ChangeCounter").ValueStr = dataStructElem[0].GetDataUInt16.ToString();
                    devData.GetVariable("FalseEchoBlob_ChangeCounter").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                }
                // ignore error
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every communication failure ends up here. It only changes state and the error text, so
        /// the job ends on the next switch pass that reaches doneError.
        /// </summary>
        private void setErrorStat()
        {
            state = States.doneError;
            lastError = dictionary.Text("Jdoe_sId_120604_130550");
        }

        /// <summary>
        /// Release all resources acquired by job
        /// </summary>
        public override void Release()
        {
            // Only the most recent packet can be released, because each step overwrites comm.
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// get specific data acquired during job
        /// </summary>
        /// <param name="res">result of this job - specific data is part of result</param>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // The result depends on the last stored communication status rather than on Success.
            // When it is OK, the two change counters and the hex blob are returned as XML;
            // otherwise the status number and lastError are returned as the error information.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
            {
                res.SpecificData = String.Format("<FalseEchoCurveBlob ChangeCounterFalseSignalAdministrator=\"{0}\" FalseEchoBlob_ChangeCounter=\"{1}\">{2}</FalseEchoCurveBlob>",
                    devData.GetVariable("ChangeCounterFalseSignalAdministrator").ValueStr, 
                    devData.GetVariable("FalseEchoBlob_ChangeCounter").ValueStr,
                    devData.GetVariable("FalseEchoCurveBlob").ValueStr);
                res.Success = (int)CommServiceResult.Results.Success;
            }
            else
            {
                res.SpecificData = "";
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
                res.Success = (int)CommServiceResult.Results.Error;
            }
        }
    }
}
