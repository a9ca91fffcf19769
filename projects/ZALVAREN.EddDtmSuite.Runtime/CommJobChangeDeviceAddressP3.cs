/*
 * Runs a stepwise job that either reads a device's bus address or changes it, for the PB_DPV1 and
 * HART bus types. The constructor reads the request XML to choose the starting state. Each doJob
 * call then advances the States machine by one step, usually by queuing a CommPacket or by polling
 * the pending one until it completes. The read path fetches the address, plus writability or loop
 * current mode, and then checks the device's parameterization state. The change path range-checks
 * the address, writes it, reconnects at the new address, and copies the new values into devData
 * and a synchronization set. The fields address, loopCurrentMode and deviceAddressWritability
 * carry values between steps and into the XML that GetSpecificData returns.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Job to change device address
    /// </summary>
    public class CommJobChangeDeviceAddressP3 : CommJob
    {
        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="initData">job initialization data</param>
        /// <param name="commServer">communication instance</param>
        /// <param name="devData">current device variables data</param>
        /// <param name="parList">global device parameters</param>
        /// <param name="transactionsList">transaction definitions</param>
        /// <param name="context">job execution context</param>
        /// <param name="dictionary">language dictionary</param>
        public
        CommJobChangeDeviceAddressP3(JobRequestData initData,
                                    NetCommWrapper  commServer,
                                    InstanceVariables           devData,
                                    Parameters      parList,
                                    Transactions    transactionsList,
                                    DtmContext      context,
                                    TextProvider    dictionary ) :
            base(initData, commServer, dictionary)
        {
            // These are the fixed job settings; the request XML below decides where doJob starts.
            this.jobType = JobTypes.changeDeviceAddress;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            XmlDocument doc = new XmlDocument();
            // SpecificData must be well-formed XML, since XmlDocument.LoadXml throws otherwise.
            doc.LoadXml(initData.SpecificData);
            // Only the subJob values getAddress and changeAddress set a start state. Any other
            // value leaves state at notStarted, and doJob takes no action in that state.
            switch (doc.DocumentElement.GetAttribute("subJob"))
            {
                case "getAddress":
                    busType = doc.DocumentElement.GetAttribute("bustype");

                    state = States.ccSendAddressRetrieveReq;
                    break;
                case "changeAddress":
                    busType = doc.DocumentElement.GetAttribute("bustype");
                    if (doc.DocumentElement.GetAttribute("address") != null)
                        address = doc.DocumentElement.GetAttribute("address");
                    // loopCurrentMode keeps its default of "0" when the request omits it.
                    // changeAddressHart later parses that text as an integer.
                    if (doc.DocumentElement.HasAttribute("loopCurrentMode"))
                        loopCurrentMode = doc.DocumentElement.GetAttribute("loopCurrentMode");
                    state = States.startAddrChange;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// execute one job step
        /// </summary>
        protected override
        void doJob()
        {
            // A release request ends the job at once, whatever the current state. This branch does
            // not free a pending packet; Release does that.
            if (releaseRequest) {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            } else {
                ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udt;
                int newAddress;

                switch (state) {
                    // Reached only when the constructor saw an unrecognized subJob, so nothing
                    // happens here.
                    case States.notStarted:
                        // should never be the case
                        break;

                    case States.ccSendAddressRetrieveReq:
                        // Read path: a new upload packet gets one read command per parameter slot.
                        // ccEvalAddressRetrieveResp decodes the reply using the same slot numbers.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        switch (busType) {
                            case "PB_DPV1":
                                comm.AddParameterG3(1, (int)RdHartCmd.ReadSlaveAddress);
                                comm.AddParameterG3(2, (int)RdHartCmd.ReadAddressWritability);
                                break;
                            case "HART":
                                comm.AddParameterG3(1, (int)RdHartCmd.ReadPollingAddress);
                                break;
                            default:
                                // An unsupported bus type only trips the debug assertion; the
                                // packet is still sent and the state still advances.
                                System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busType);
                                break;
                        }
                        state = States.ccEvalAddressRetrieveResp;
                        break;

                    case States.ccEvalAddressRetrieveResp:
                        // Polled on each doJob call. Until PollAsync returns true the state is
                        // unchanged, and the next call polls again.
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();

                            switch (commStatus) {
                                case (int)NetCommWrapper.VVOCommState.OK:
                                    switch (busType) {
                                        case "PB_DPV1":
                                            // Slot 1 carries the slave address and slot 2 the
                                            // writability flag. Each is decoded as one unsigned
                                            // byte and stored as decimal text; for example, byte 5
                                            // becomes "5".
                                            ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udtPbDeviceAddressData = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[1];
                                            udtPbDeviceAddressData[0] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("PA_PB_DeviceAddress_Data", "UBYTE");
                                            comm.GetDataStructG3(1, ref udtPbDeviceAddressData);
                                            address = udtPbDeviceAddressData[0].GetDataByte.ToString();

                                            ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udtDeviceAddressWritablePbData = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[1];
                                            udtDeviceAddressWritablePbData[0] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("PA_PB_DeviceAddressWritability_Data", "UBYTE");
                                            comm.GetDataStructG3(2, ref udtDeviceAddressWritablePbData);
                                            deviceAddressWritability = udtDeviceAddressWritablePbData[0].GetDataByte.ToString();
                                            break;
                                        case "HART":
                                            // The HART reply in slot 1 holds two consecutive
                                            // bytes, polling address then loop current mode, so
                                            // the element array order must match that layout.
                                            ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udtHartPollingAddressData = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[2];
                                            udtHartPollingAddressData[0] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("PollingAddress", "UBYTE");
                                            udtHartPollingAddressData[1] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("LoopCurrentMode", "UBYTE");
                                            comm.GetDataStructG3(1, ref udtHartPollingAddressData);
                                            address = udtHartPollingAddressData[0].GetDataByte.ToString();
                                            loopCurrentMode = udtHartPollingAddressData[1].GetDataByte.ToString();
                                            break;
                                        default:
                                            System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busType);
                                            break;
                                    }
                                    // A successful read moves on to the parameterization-state
                                    // check. The read values are reported only if that check also
                                    // passes, because any error path sets Success to false in
                                    // doneError.
                                    state = States.ccSendChkDeviceLockReq;
                                    break;

                                // communication error
                                case (int)NetCommWrapper.VVOCommState.VVOErrorCode:
                                    // VVOErrorCode gets the generic dictionary text "104". Other
                                    // non-OK statuses use the device's own error text and fall
                                    // back to "104" when it is null or empty.
                                    lastError = dictionary.Text("104");
                                    state = States.doneError;
                                    break;

                                // instrument error
                                default:
                                    lastError = comm.GetErrorText();
                                    if (lastError == null || lastError == "")
                                        lastError = dictionary.Text("104");
                                    state = States.doneError;
                                    break;
                            }
                            // The finished packet is released and cleared in every outcome. This
                            // lets the next step allocate a fresh packet and leaves nothing for
                            // Release to free.
                            comm.Release();
                            comm = null;
                        }
                        break;

                    case States.ccSendChkDeviceLockReq:

                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        // The numeric DeviceTypeId is divided by 10000 to pick a family: 12169 /
                        // 10000 = 1, 35000 gives 3 and 81234 gives 8. UInt32.Parse throws for a
                        // non-numeric id.
                        switch (UInt32.Parse(context.DeviceTypeId) / 10000u)
                        {
                            case 1:
                            {
                                // Within family 1, only the four listed ids read parameter 147;
                                // any other family-1 id, such as 15000, reads 195.
                                switch (UInt32.Parse(context.DeviceTypeId))
                                {
                                    case 10169:
                                    case 11169:
                                    case 12169:
                                    case 14169:
                                        // Every branch puts its chosen parameter number into slot
                                        // 1 with the byte argument 2. ccEvalChkDeviceLockResp
                                        // reads the reply back as a single byte.
                                        comm.AddParameterG3(1, 147, (byte)2);
                                        break;
                                    default:
                                        comm.AddParameterG3(1, 195, (byte)2);
                                        break;
                                }
                                break;
                            }

                            case 3:
                            {
                                comm.AddParameterG3(1, 147, (byte)2);
                                break;
                            }
                            case 5:
                            case 8:
                            {
                                comm.AddParameterG3(1, 138, (byte)2);
                                break;
                            }
                            default:
                            {
                                // An unknown family only asserts in debug builds. The packet is
                                // then sent without a slot-1 parameter, and the state still
                                // advances.
                                System.Diagnostics.Debug.Assert(false, "Unsupported device type id: " + context.DeviceTypeId);
                                break;
                            }
                        }

                        state = States.ccEvalChkDeviceLockResp;
                        break;

                    case States.ccEvalChkDeviceLockResp:
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();

                            switch (commStatus) {
                                case (int)NetCommWrapper.VVOCommState.OK:
                                    ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udtparameterizationState = new CommPacket.VvoStructElement[1];
                                    udtparameterizationState[0] = new CommPacket.VvoStructElement("ParameterizationState_State", "UBYTE");
                                    comm.GetDataStructG3(1, ref udtparameterizationState);
                                    // Only the byte values 0 and 2 let the read job finish
                                    // successfully. A value of 1, or any other value, ends it with
                                    // the text "anna_sId_212".
                                    switch (udtparameterizationState[0].GetDataByte)
                                    {
                                        // not writeable
                                        case 0:
                                        case 2:
                                            state = States.doneOK;
                                            break;

                                        // writable
                                        case 1:
                                        default:
                                            lastError = dictionary.Text("anna_sId_212");
                                            state = States.doneError;
                                            break;
                                    }

                                    break;

                                // communication error
                                case (int)NetCommWrapper.VVOCommState.VVOErrorCode:
                                    lastError = dictionary.Text("104");
                                    state = States.doneError;
                                    break;

                                // instrument error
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
                        // Change path: Success is set here, but every failure branch later sets it
                        // to false through doneError.
                        Success = true;

                        // init progress
                        progressData.StartPerc = 0;
                        progressData.EndPerc = 100;
                        // Registers five steps of weight 20, keyed by the integer values of the
                        // waiting states that report progress. A PB_DPV1 run passes through four
                        // of them and a HART run through two.
                        progressData.AddStep((int)States.waitingCheckAddressWritablePb, 20, dictionary.Text("10113"));
                        progressData.AddStep((int)States.waitingChangeAddressPb, 20, dictionary.Text("10113"));
                        progressData.AddStep((int)States.waitingChangeAddressHart, 20, dictionary.Text("10113"));
                        progressData.AddStep((int)States.waitingReestablishConnection, 20, dictionary.Text("10113"));
                        progressData.AddStep((int)States.waitingGetAddressWritabilityAfterAddrChangePb, 20, dictionary.Text("10113"));

                        state = States.checkNewAddr;
                        break;

                    case States.checkNewAddr:
                        switch (busType)
                        {
                            case "PB_DPV1":
                                // The address text is parsed and range-checked per bus: PB_DPV1
                                // accepts 0 to 126 and HART accepts 0 to 63. For example, 100
                                // passes for PB_DPV1 but fails for HART with the text
                                // "paul_sId_241".
                                newAddress = DtmLibrary.DtmMethodsBase.IntParse(address);
                                if (newAddress >= 0 && newAddress <= 126)
                                    state = States.checkAddressWritablePb;
                                else {
                                    lastError = dictionary.Text("paul_sId_241");
                                    state = States.doneError;
                                }
                                break;
                            case "HART":
                                newAddress = DtmLibrary.DtmMethodsBase.IntParse(address);
                                if (newAddress >= 0 && newAddress <= 63)
                                    state = States.changeAddressHart;
                                else {
                                    lastError = dictionary.Text("paul_sId_241");
                                    state = States.doneError;
                                }
                                break;
                            default:
                                System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busType);
                                // Unlike the other bus-type switches, this one also fails the job,
                                // so an unsupported bus type never reaches a write.
                                lastError = "internal error: Unsupported bus type: " + busType;
                                state = States.doneError;
                                break;
                        }

                        break;

                    case States.checkAddressWritablePb:
                        // Before a PB_DPV1 address is written, the device's address writability is
                        // read again, independent of any value from the read path.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameterG3(1, (int)RdHartCmd.ReadAddressWritability);
                        state = States.waitingCheckAddressWritablePb;
                        break;

                    case States.waitingCheckAddressWritablePb:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK) {
                                ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udtDeviceAddressWritablePbData = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[1];
                                udtDeviceAddressWritablePbData[0] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("PA_PB_DeviceAddressWritability_Data", "UBYTE");
                                comm.GetDataStructG3(1, ref udtDeviceAddressWritablePbData);
                                deviceAddressWritability = udtDeviceAddressWritablePbData[0].GetDataByte.ToString();

                                // A writability of 0 stops the change with the text
                                // "paul_sId_130828_141329", and any other value proceeds to the
                                // write. The text came from a byte's ToString, so it always
                                // parses.
                                if (int.Parse(deviceAddressWritability) == 0) {
                                    lastError = dictionary.Text("paul_sId_130828_141329");
                                    state = States.doneError;
                                }
                                else
                                    state = States.changeAddressPb;
                            }
                            else {
                                lastError = dictionary.Text("paul_sId_241");
                                state = States.doneError;
                            }
                        }
                        break;

                    case States.changeAddressPb:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameterG3(1, (int)WrHartCmd.SetSlaveAddress);
                        ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udtPb = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[1];
                        // The address is sent as text in a single UBYTE element in slot 1,
                        // alongside the SetSlaveAddress command.
                        udtPb[0] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("PA_PB_DeviceAddress_Data", "UBYTE", address);
                        comm.SetDataStructG3(1, ref udtPb);
                        state = States.waitingChangeAddressPb;
                        break;

                    case States.waitingChangeAddressPb:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK) {
                                // After a confirmed write, TargetAddress is updated and the server
                                // is pointed at it and reconnected, so the following steps talk to
                                // the device at its new address.
                                devData.GetVariable("TargetAddress").ValueStr = address;
                                commServer.SetAddress(devData);
                                commServer.Reconnect();
                                state = States.reestablishConnection;
                            }
                            else {
                                // Communication Error with PB-Top or PB-Headboard can happen if the operation is successfull, 
                                // because the PB module is changed too quickly.
                                // So no error handling should be done in this case.
                                if (busType == "PB_DPV1" && context.BusTypeParent == "PB_DPV1") {
                                    // change DTM addressto new address
                                    devData.GetVariable("TargetAddress").ValueStr = address;
                                    commServer.SetAddress(devData);
                                    commServer.Reconnect();
                                    state = States.reestablishConnection;
                                }
                                else {
                                    // Any other failure, including a PB_DPV1 device whose parent
                                    // bus is not PB_DPV1, ends the job with the text
                                    // "paul_sId_241".
                                    lastError = dictionary.Text("paul_sId_241");
                                    state = States.doneError;
                                }

                            }
                        }

                        break;

                    case States.changeAddressHart:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                        comm.AddParameterG3(1, (int)WrHartCmd.SetPollingAddress);

                        udt = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[2];
                        udt[0] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("address", "UBYTE", address);
                        // The HART write sends two UBYTEs, the new polling address and then the
                        // loop current mode. int.Parse throws if loopCurrentMode is not numeric
                        // text.
                        udt[1] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("currentMode", "UBYTE", int.Parse(loopCurrentMode));
                        comm.SetDataStructG3(1, ref udt);
                        state = States.waitingChangeAddressHart;
                        break;

                    case States.waitingChangeAddressHart:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK) {
                                // This is the same address switch-over as the PB_DPV1 path, so
                                // both paths converge on reestablishConnection.
                                devData.GetVariable("TargetAddress").ValueStr = address;
                                commServer.SetAddress(devData);
                                commServer.Reconnect();
                                state = States.reestablishConnection;
                            }
                            else {
                                lastError = dictionary.Text("paul_sId_241");
                                state = States.doneError;
                            }
                        }

                        break;

                    case States.reestablishConnection:

                        // read generic device type
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        // A generic read is sent at the new address only to confirm that the
                        // device answers; its data is not decoded.
                        comm.AddParameter(1, (int)HartMasterCommand.HartAny, false, IndexBytes(""));

                        state = States.waitingReestablishConnection;
                        break;

                    case States.waitingReestablishConnection:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();
                            // This relies on the numeric order of VVOCommState. OK and VVOErrorCode,
                            // and any value at or below VVOErrorCode, count as reachable. Reordering
                            // that enum changes which replies fail here.
                            if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode) {
                                // PB_DPV1 re-reads writability so the reported value reflects the
                                // device after the change. HART goes straight to synchronization.
                                if (busType == "PB_DPV1")
                                    state = States.getAddressWritabilityAfterAddrChangePb;
                                else
                                    state = States.synchronizeData;
                            }
                            else {
                                lastError = dictionary.Text("paul_sId_241");
                                state = States.doneError;
                            }
                        }
                        break;

                    case States.getAddressWritabilityAfterAddrChangePb:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameterG3(1, (int)RdHartCmd.ReadAddressWritability);
                        state = States.waitingGetAddressWritabilityAfterAddrChangePb;
                        break;

                    case States.waitingGetAddressWritabilityAfterAddrChangePb:
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                        if (comm.PollAsync()) {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK) {
                                ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[] udtDeviceAddressWritablePbData = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[1];
                                udtDeviceAddressWritablePbData[0] = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement("PA_PB_DeviceAddressWritability_Data", "UBYTE");
                                comm.GetDataStructG3(1, ref udtDeviceAddressWritablePbData);
                                // This post-change writability overwrites the value from
                                // checkAddressWritablePb. It is the value that synchronizeData
                                // stores and GetSpecificData reports.
                                deviceAddressWritability = udtDeviceAddressWritablePbData[0].GetDataByte.ToString();

                                state = States.synchronizeData;
                            }
                            else {
                                lastError = dictionary.Text("paul_sId_241");
                                state = States.doneError;
                            }
                        }
                        break;

                    case States.synchronizeData:
                        // A new synchronization set is built here and filled with Clone results of
                        // the updated devData variables; GetSynchronizeData returns it.
                        synchronizeData = new InstanceVariables(true);

                        switch (busType)
                        {
                            case "HART":
                                // HART stores address and loop current mode, while PB_DPV1 stores
                                // address and writability. Each value is written into devData
                                // before its variable is added to the set.
                                devData.GetVariable("HartAddress").ValueStr = address;
                                devData.GetVariable("LoopCurrentMode").ValueStr = loopCurrentMode;
                                synchronizeData.Variables.Add(devData.GetVariable("HartAddress").Clone());
                                synchronizeData.Variables.Add(devData.GetVariable("LoopCurrentMode").Clone());
                                break;
                            case "PB_DPV1":
                                devData.GetVariable("PA_PB_DeviceAddress_Data").ValueStr = address;
                                devData.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueStr = deviceAddressWritability;
                                synchronizeData.Variables.Add(devData.GetVariable("PA_PB_DeviceAddress_Data").Clone());
                                synchronizeData.Variables.Add(devData.GetVariable("PA_PB_DeviceAddressWritability_Data").Clone());
                                break;
                            default:
                                System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busType);
                                break;
                        }
                        // Success is reported one doJob call later, when the doneOK step runs.
                        state = States.doneOK;
                        break;

                    case States.doneOK:
                        // Both terminal states report 100 percent and set jobDone. doneOK also
                        // sets Success for the read path, which never passes through
                        // startAddrChange.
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
        }

        /// <summary>
        /// release any des allocated resources
        /// </summary>
        public override
        void Release()
        {
            // Frees a packet that is still pending when the job is dropped mid-step. Completed
            // steps already release and clear comm, so this only applies to an in-flight request.
            if (comm != null) {
                comm.Release();
                comm = null;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// get any additional specific result data
        /// (e.g. calibration values)
        /// </summary>
        /// <param name="res">job status data to be passed back to ApplivationInterface adaptor</param>
        public override
        void GetSpecificData(ref CommServiceResult res)
        {
            // On success, the result carries address, writability and loop current mode as
            // attributes, and any value a path never read keeps its default. For example, a HART
            // job reports addressWritability "2", and a PB_DPV1 job reports loopCurrentMode "0"
            // unless the request supplied one. On failure, commStatus holds the last polled
            // status, which is 0 for a range-check failure or a cancel before any poll.
            if (Success) {
                string s;
                XmlDocument doc = new XmlDocument();

                doc.LoadXml("<ChangeDeviceAddress/>");
                doc.DocumentElement.SetAttribute("address", address);
                doc.DocumentElement.SetAttribute("addressWritability", deviceAddressWritability);
                doc.DocumentElement.SetAttribute("loopCurrentMode", loopCurrentMode);
                s = doc.OuterXml;
                res.SpecificData = s;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        /// <summary>
        /// Checks if an up/download is required
        /// </summary>
        /// <returns></returns>
        public bool UpDnloadRequired()
        {
            bool bRes = false;
            // Returns true only when the PA_PB_DeviceAddress_Data variable exists and its status
            // is validModified. A devData without that variable yields false.
            InstanceVariable vv = devData.GetVariable("PA_PB_DeviceAddress_Data");

            if (vv != null) {
                if (devData.GetVariable("PA_PB_DeviceAddress_Data").Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                    bRes = true;
            }

            return bRes;
        }

        #endregion

        #region propertys
        /// <summary>
        /// check if data are uploaded/downloaded from/to the device
        /// true for jobs doing any uploads/downloads
        /// </summary>
        public override
        bool VariablesChanged
        {
            get
            {
                // Always true, since every path of this job either reads from or writes to the
                // device.
                return true;
            }
        }

        /// <summary>
        /// Synchronization data
        /// </summary>
        /// <returns></returns>
        public override
        InstanceVariables GetSynchronizeData()
        {
            // Filled only by the synchronizeData step, which the read path never reaches.
            return synchronizeData;
        }

        /// <summary>
        /// get devide variables data object
        /// </summary>
        /// <returns></returns>
        public override
        InstanceVariables GetVariables()
        {
            return devData;
        }
        #endregion

        #region mebmer varialbles
        /// <summary>
        /// The integer values of these states double as progress step ids in startAddrChange and in
        /// the waiting states, so progress lookups depend on those values.
        /// </summary>
        private enum States
        {
            notStarted = 0,
            ccSendAddressRetrieveReq,
            ccEvalAddressRetrieveResp,
            ccSendChkDeviceLockReq,
            ccEvalChkDeviceLockResp,
            startAddrChange,
            checkNewAddr,
            checkAddressWritablePb,
            waitingCheckAddressWritablePb,
            changeAddressPb,
            waitingChangeAddressPb,
            changeAddressHart,
            waitingChangeAddressHart,
            reestablishConnection,
            waitingReestablishConnection,
            getAddressWritabilityAfterAddrChangePb,
            waitingGetAddressWritabilityAfterAddrChangePb,
            synchronizeData,
            doneOK,
            doneError
        }

        /// <summary>
        /// Current step of the machine; the constructor sets it and each doJob call advances it.
        /// </summary>
        private States state = States.notStarted;
        /// <summary>
        /// Holds the last status from GetCommStatus, which GetSpecificData reports as the error
        /// code.
        /// </summary>
        private int commStatus;

        private string busType = "";
        /// <summary>
        /// The address as decimal text, taken from the request or read from the device. It is
        /// written to TargetAddress and devData after a change.
        /// </summary>
        private string address = "";
        private string loopCurrentMode = "0";
        private InstanceVariables devData;
        private Parameters parList;
        private Transactions transactionsList;
        private DtmContext context;
        private CommPacket comm;
        /// <summary>
        /// The writability as decimal text; it is updated only by PB_DPV1 reads.
        /// </summary>
        private string deviceAddressWritability = "2";
        #endregion
    }
}
