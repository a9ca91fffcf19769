/*
 * Runs a slave address job as a state machine that moves by at most one state on each doJob call.
 * The constructor reads the serialized CsrChangeSlaveAddress request and uses its GuiState and the
 * child bus type to pick the first state of one of five sequences: check the communication path,
 * identify the unit on an I2C child bus, read the HART device at its old address, confirm that a
 * new HART address is free, or write the new address. Each send state builds a CommPacket or
 * HartCommunication request and stores it in comm or hart. The matching evaluation state polls
 * that request until it completes, writes its findings into parameters and releases it. The write
 * sequence ends by updating the address held by child DTMs, and GetSpecificData returns the
 * serialized parameters with any error info.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Job of type changeSlaveAddress. Because every send state is followed by its own evaluation
    /// state, at most one request is open at a time. It is held in comm for CommPacket steps and in
    /// hart for HART command steps.
    /// </summary>
    public class CommJobChangeSlaveAddress : CommJob
    {
        /// <summary>
        /// Current step. It starts at the state picked in the constructor and ends either in a
        /// DoneOk state, which switches back to idle once handled, or in doneError, which is kept
        /// so that GetSpecificData can attach error info.
        /// </summary>
        private States jobState;
        private readonly DtmContext context;
        /// <summary>
        /// Open CommPacket of the current communication-check or I2C step, and null between steps.
        /// A send state sets it, and its evaluation state or Release frees it and sets it to null
        /// again.
        /// </summary>
        private CommPacket comm;
        /// <summary>
        /// Open HART command request of the current HART step. Like comm, a send state sets it, and
        /// its evaluation state or Release releases it and sets it to null.
        /// </summary>
        private HartCommunication hart;
        /// <summary>
        /// Holds both the request and the results. It is read from the job's specific data in the
        /// constructor, filled in by the evaluation states, and serialized back to the caller in
        /// GetSpecificData.
        /// </summary>
        private readonly CsrChangeSlaveAddress parameters;
        /// <summary>
        /// Status of the most recently completed poll, reported as the error code by
        /// GetSpecificData. It stays 0 until a poll finishes, so a job that fails before any poll
        /// reports status 0.
        /// </summary>
        private int commStatus;
        /// <summary>
        /// The state groups follow their prefixes: cc checks communication, id identifies, co reads
        /// at the old address, cf confirms the new address is free, and ac applies the change. Each
        /// Send state is followed by its Eval state, and each group ends in its own DoneOk state or
        /// in the shared doneError.
        /// </summary>
        private enum States
        {
            idle,
            // check communication
            ccSendCommCheckReq, ccEvalCommCheckResp, ccDoneOk,
            // identify
            idI2CSendIdentifyReq, idI2CEvalIdentifyResp, idI2CSendGetAddrReq, idI2CEvalGetAddrResp, idDoneOk,
            // auto read / confirm
            coHARTSendCmd0Req, coHARTEvalCmd0Resp,      // determine polling address and hart revision
            coHARTSendCmd7Req, coHARTEvalCmd7Resp,      // hart rev 6+: get polling address and loop current mode
            coDoneOk,
            // confirm
            cfHARTSendCmd0Req, cfHARTEvalCmd0Resp, cfDoneOk,
            // apply
            acI2CSendSetAddrReq, acI2CEvalSetAddrResp,
            acHARTSendChkNewAddrFreeReq, acHARTEvalChkNewAddrFreeResp,  // check free only if address has been changed
            acHARTSendCmd6Req, acHARTEvalCmd6Resp,
            acHARTSendPublishNewAddrReq, acHARTEvalPublishNewAddrResp,
            acChangeChildDTMAddress,
            acDoneOk,
            //
            doneError
        }

        /// <summary>
        /// Picks the starting state from GuiState. For every GUI state except
        /// checkCommunicationPath, it also uses the child bus type reported by commServer. A
        /// combination with no case lands in doneError, so the first doJob call ends the job with
        /// Success false and an empty error text.
        /// </summary>
        public CommJobChangeSlaveAddress(JobRequestData initData, NetCommWrapper commServer, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            // idle is only a placeholder here, because every branch of the switch below, including
            // default, assigns a new state.
            jobState = States.idle;
            this.context = context;
            // SpecificData is turned into text with ToString before parsing, so it has to hold the
            // serialized CsrChangeSlaveAddress text. The resulting object is kept for the whole
            // job and is what GetSpecificData serializes at the end.
            parameters = CsrChangeSlaveAddress.DeSerialize(initData.SpecificData.ToString());
            switch (parameters.GuiState)
            {
                case CsrChangeSlaveAddress.GuiStates.checkCommunicationPath:
                    jobState = States.ccSendCommCheckReq;
                    break;
                case CsrChangeSlaveAddress.GuiStates.identifySlave:
                    // Identification is only wired for an I2C child bus. Any other bus type falls
                    // to the default branch.
                    switch (commServer.GetBusTypeChild())
                    {
                        case "I2C": jobState = States.idI2CSendIdentifyReq; break;
                        default:
                            // Debug.Assert stops only debug builds. In a release build the job
                            // simply starts in doneError and fails on its first step.
                            System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + commServer.GetBusTypeChild());
                            jobState = States.doneError;
                            break;
                    }
                    break;
                case CsrChangeSlaveAddress.GuiStates.checkOldAddrOccupied:
                    // Reading the device at its old address uses HART command 0 and command 7, so
                    // only a HART child bus is accepted.
                    switch (commServer.GetBusTypeChild())
                    {
                        case "HART": jobState = States.coHARTSendCmd0Req; break;
                        default:
                            System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + commServer.GetBusTypeChild());
                            jobState = States.doneError;
                            break;
                    }
                    break;
                case CsrChangeSlaveAddress.GuiStates.checkNewAddrFree:
                    // The free check probes the new address with HART command 0, so it is also
                    // HART only.
                    switch (commServer.GetBusTypeChild())
                    {
                        case "HART": jobState = States.cfHARTSendCmd0Req; break;
                        default:
                            System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + commServer.GetBusTypeChild());
                            jobState = States.doneError;
                            break;
                    }
                    break;
                case CsrChangeSlaveAddress.GuiStates.changeAddress:
                    // The change has two paths. HART writes the address on the device with command
                    // 6 and then checks that the device answers there. I2C writes it with a
                    // download packet on sub address 0 and goes straight on to the child DTM
                    // update.
                    switch (commServer.GetBusTypeChild())
                    {
                        // confirmation has been sent
                        case "HART":
                            // When the address is unchanged, the free check is skipped. Command 0
                            // on that address would reach the device itself and be reported as
                            // "address in use".
                            if (parameters.NewAddress != parameters.OldAddress)
                                jobState = States.acHARTSendChkNewAddrFreeReq;
                            else
                                jobState = States.acHARTSendCmd6Req;
                            break;
                        case "I2C": jobState = States.acI2CSendSetAddrReq; break;
                        default:
                            System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + commServer.GetBusTypeChild());
                            jobState = States.doneError;
                            break;
                    }
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false, "internal error, unknown state: " + parameters.GuiState.ToString());
                    jobState = States.doneError;
                    break;
            }
            // The job type is set after the state has been chosen, so a failing start still
            // reports the changeSlaveAddress type.
            jobType = JobTypes.changeSlaveAddress;
        }

        /// <summary>
        /// Performs one step per call. A send state creates its request and returns at once. An
        /// evaluation state returns with the state unchanged while the poll is still pending. The
        /// job therefore has to be called again until jobDone is set, and reaching a DoneOk or
        /// doneError state takes one more call before the flags are set.
        /// </summary>
        protected override void doJob()
        {
            // A release request ends the job at once on the next call, even in the middle of a
            // request. The open packet is left to Release().
            if (releaseRequest)
            {
                jobState = States.doneError;
                // The cancel message is a fixed text, not a dictionary entry. commStatus keeps
                // whatever the last completed poll left in it, so the reported error code may come
                // from an earlier step.
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else
            {
                switch (jobState)
                {
                    // check communication
                    case States.ccSendCommCheckReq:
                        // A single upload parameter with an empty index only tests whether the
                        // path answers. The evaluation reads the status and error text of the
                        // packet and never its data.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, 11, false, IndexBytes(""));
                        jobState = States.ccEvalCommCheckResp;
                        break;
                    case States.ccEvalCommCheckResp:
                        // While PollAsync returns false the state is kept, so the next doJob call
                        // polls the same packet again. The same pattern holds for every evaluation
                        // state below.
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            // Status 0 and 1 both count as success here. Status 1 appears to be a
                            // non-fatal warning level, while the later write steps accept only 0.
                            if (commStatus <= 1)
                                jobState = States.ccDoneOk;
                            else
                            {
                                // GetErrorText is read before the packet is released below,
                                // because after Release the packet is dropped and its text is no
                                // longer reachable.
                                lastError = comm.GetErrorText();
                                // Fall back to the generic text 104 when the packet gives no error
                                // text, so the caller always gets a message.
                                if (lastError == null || lastError == "")
                                    lastError = dictionary.Text("104");
                                jobState = States.doneError;
                            }
                            // Every evaluation state releases its packet and clears the field once
                            // the poll completes. Release() then has nothing left to free.
                            comm.Release();
                            comm = null;
                        }
                        break;
                    // identification
                    case States.idI2CSendIdentifyReq:
                        // Five parameters are read in one upload on sub address 0. Parameter 1 is
                        // the type value, and parameter 2 decides P2. Parameters 3 and 4 give the
                        // field and transformation protocol for P1 and P2. Parameter 5 is the G3
                        // structure holding the fieldbus type used for P3.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, 93, false, IndexBytes("0"));      // Index 0: xx_Type
                        comm.AddParameter(2, 29, true, IndexBytes("0"));
                        comm.AddParameter(3, 93, false, IndexBytes("7"));      // Index 7: Field_Communication
                        comm.AddParameter(4, 29, true, IndexBytes("8"));
                        comm.AddParameterG3(5, 1, (byte)3);    // Index 8 : VVOBusConfig
                        comm.SetSubAddr("0");
                        jobState = States.idI2CEvalIdentifyResp;
                        break;
                    case States.idI2CEvalIdentifyResp:
                        if (comm.PollAsync())
                        {
                            // Clear both results first, so a failed or partial evaluation never
                            // leaves values from an earlier job in the serialized parameters.
                            parameters.PlattformType = "";
                            parameters.BusTypeSensor = "";
                            commStatus = comm.GetCommStatus();
                            // Like the communication check, identification accepts status 0 and 1.
                            // Each parameter is then checked on its own through GetParameterStatus
                            // before its data is used.
                            if (commStatus <= 1)
                            {
                                bool evaluationError = false;
                                // Without a valid type value the platform cannot be decided, so
                                // the unit is reported with text 10118.
                                if (comm.GetParameterStatus(1) == (int)NetCommWrapper.VVOCommState.OK)
                                {
                                    // A type value that matches none of the cases gives P1 when it
                                    // is below 256 and an empty platform otherwise. For example,
                                    // 300, if it matches no case, ends with an empty platform and
                                    // an empty bus type.
                                    switch (comm.GetDataInt(1))
                                    {
                                        // Type values 0 and 20 are P2 units. For these, the value
                                        // of parameter 2 decides the platform, and 256 or more
                                        // leaves it unknown.
                                        case 0:
                                        case 20:
                                            if (comm.GetParameterStatus(2) == (int)NetCommWrapper.VVOCommState.OK)
                                            {
                                                // For a P2 type, a parameter 2 value of 255 gives P2
                                                // and a value of 256 gives an empty platform.
                                                // Neither result is an error, and an empty platform
                                                // later reports the address as not writable.
                                                if (comm.GetDataInt(2) < 256)
                                                    parameters.PlattformType = "P2";
                                                else
                                                    parameters.PlattformType = "";
                                            }
                                            else
                                                evaluationError = true;
                                            break;
                                        // For P3 units the bus type is read from the structured G3
                                        // parameter 5, and both bus and platform are set together.
                                        // An unknown bus byte clears both.
                                        case (int)EXC_Type.FIELDBUS_TYPE:
                                            if (comm.GetParameterStatus(5) == (int)NetCommWrapper.VVOCommState.OK)
                                            {
                                                // GetDataStructG3 fills the named, typed elements of
                                                // the array in place. Only the one-byte
                                                // FieldbusType_Data element is requested here.
                                                CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[1];
                                                elements[0] = new CommPacket.VvoStructElement("FieldbusType_Data", "UBYTE");
                                                comm.GetDataStructG3(5, ref elements);
                                                switch (elements[0].GetDataByte)
                                                {
                                                    case (byte)Vvotype.FIELDBUS_TYPE.HART_TYPE: parameters.BusTypeSensor = "HART"; parameters.PlattformType = "P3"; break;
                                                    case (byte)Vvotype.FIELDBUS_TYPE.PA_PB_DPV1_TYPE: parameters.BusTypeSensor = "PB_DPV1"; parameters.PlattformType = "P3"; break;
                                                    case (byte)Vvotype.FIELDBUS_TYPE.FF_H1_TYPE: parameters.BusTypeSensor = "FF"; parameters.PlattformType = "P3"; break;
                                                    default: parameters.BusTypeSensor = ""; parameters.PlattformType = ""; break;
                                                }
                                            }
                                            else
                                                evaluationError = true;
                                            break;
                                        // Any other type below 256 is taken as a P1 unit.
                                        default:
                                            if (comm.GetDataInt(1) < 256)
                                                parameters.PlattformType = "P1";
                                            else
                                                parameters.PlattformType = "";
                                            break;
                                    }
                                    // P1 and P2 report the field protocol through parameter 3. P3
                                    // has already set BusTypeSensor above, and an unknown platform
                                    // leaves it empty.
                                    if (parameters.PlattformType == "P1" || parameters.PlattformType == "P2")
                                    {
                                        if (comm.GetParameterStatus(3) == (int)NetCommWrapper.VVOCommState.OK)
                                        {
                                            // For example, PROFIBUS_PA with parameter 4 equal to
                                            // HART7 gives HART, PROFIBUS_PA with another parameter
                                            // 4 value gives an empty bus type, and
                                            // FOUNDATION_FIELDBUS_4 gives FF whatever parameter 4
                                            // holds.
                                            switch (comm.GetDataInt(3))
                                            {
                                                case (int)FieldCommunicationProtocol.ANALOG:
                                                case (int)FieldCommunicationProtocol.PROFIBUS_PA:
                                                case (int)FieldCommunicationProtocol.PROFIBUS_DPV0:
                                                case (int)FieldCommunicationProtocol.PROFIBUS_DPV1:
                                                    // These protocol values all report HART, but only
                                                    // when parameter 4 names the HART 7 transformation
                                                    // protocol. If parameter 4 has no normal status,
                                                    // HART is kept.
                                                    parameters.BusTypeSensor = "HART";
                                                    if (comm.GetParameterStatus(4) == (int)NetCommWrapper.VVOCommState.OK)
                                                    {
                                                        if (comm.GetDataInt(4) != (int)DATT_TransformationProtocol.HART7)
                                                            parameters.BusTypeSensor = "";
                                                    }
                                                    break;
                                                case (int)FieldCommunicationProtocol.PROFIBUS_PA_DPV1: parameters.BusTypeSensor = "PB_DPV1"; break;
                                                case (int)FieldCommunicationProtocol.FOUNDATION_FIELDBUS_4: parameters.BusTypeSensor = "FF"; break;
                                                default: parameters.BusTypeSensor = ""; break;
                                            }
                                        }
                                        else
                                            evaluationError = true;
                                    }
                                }
                                else
                                    evaluationError = true;
                                // An empty platform or bus type is not an error here; only a
                                // failed parameter status is. The next state then reports such a
                                // unit as having no address and not writable.
                                if (evaluationError)
                                {
                                    lastError = dictionary.Text("10118"); // generic message about wrong or unknown unit
                                    jobState = States.doneError;
                                }
                                else
                                    jobState = States.idI2CSendGetAddrReq;
                            }
                            else
                            {
                                // A poll status above 1 uses text 10119. Evaluation failures above
                                // use 10118, so the caller can tell a communication failure from
                                // an unknown unit.
                                lastError = dictionary.Text("10119"); // comm error during reading xxtype, etc.
                                jobState = States.doneError;
                            }
                            comm.Release();
                            comm = null;
                        }
                        break;
                    case States.idI2CSendGetAddrReq:
                        // The address request depends on both the platform and the bus type found
                        // earlier in this same job, because idI2CEvalIdentifyResp only moves here
                        // after filling them in.
                        switch (parameters.PlattformType)
                        {
                            // P1/P2 need a second request, because field bus address is not accessable directly from field device,
                            // and two values can be read in one request
                            case "P1":
                            case "P2":
                                switch (parameters.BusTypeSensor)
                                {
                                    // For P1 and P2 HART, a single read of parameter 1 with index
                                    // pair 6,8 returns the polling address. The evaluation state
                                    // turns it into text.
                                    case "HART":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        comm.AddParameter(1, 48, false, IndexBytes("6,8"));       // Index 6: TransformerSettings, Index 8 : HartStartUp
                                        comm.SetSubAddr("0");
                                        jobState = States.idI2CEvalGetAddrResp;
                                        break;
                                    case "PB_DPV1":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        comm.AddParameter(1, 48, false, IndexBytes("7,8"));       // Index 7: FF_Communication, Index 8 : Profibus_Communication
                                        // The second parameter carries the writability code that
                                        // idI2CEvalGetAddrResp maps for P1 and P2 PB_DPV1. Only
                                        // this bus type reads two values.
                                        comm.AddParameter(2, 48, false, IndexBytes("7,9"));       // Index 9: Modbus_Communication
                                        comm.SetSubAddr("0");
                                        jobState = States.idI2CEvalGetAddrResp;
                                        break;
                                    case "FF":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        // For FF only the address is read, since FF is reported as
                                        // not writable without any further value.
                                        comm.AddParameter(1, 48, false, IndexBytes("9,8"));       // Index 9: FF_Devices, Index 8 : RB_ADDRESS
                                        comm.SetSubAddr("0");
                                        jobState = States.idI2CEvalGetAddrResp;
                                        break;
                                    // An unknown sensor bus ends identification successfully with
                                    // an empty address, so the caller can show it as not writable.
                                    case "":
                                        parameters.OldAddress = "";
                                        parameters.AddressWritability = "not writable";
                                        jobState = States.idDoneOk;
                                        break;
                                    default:
                                        System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + parameters.BusTypeSensor);
                                        lastError = dictionary.Text("104");
                                        jobState = States.doneError;
                                        break;
                                }
                                break;
                            case "P3":
                                switch (parameters.BusTypeSensor)
                                {
                                    case "HART":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        // The P3 HART read is one G3 structure holding both the
                                        // polling address and the loop current mode.
                                        // idI2CEvalGetAddrResp unpacks it into two elements.
                                        comm.AddParameterG3(1, 60007);
                                        comm.SetSubAddr("0");
                                        jobState = States.idI2CEvalGetAddrResp;
                                        break;
                                    case "PB_DPV1":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        // P3 PB_DPV1 reads the address and its writability as two
                                        // separate G3 parameters, numbered 1 and 2 in the packet.
                                        comm.AddParameterG3(1, (int)G3.PA_PB_DeviceAddress);
                                        comm.AddParameterG3(2, (int)G3.PA_PB_DeviceAddressWritability);
                                        comm.SetSubAddr("0");
                                        jobState = States.idI2CEvalGetAddrResp;
                                        break;
                                    case "FF":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        // P3 FF reads only the address, which, as for P1 and P2,
                                        // is reported as not writable.
                                        comm.AddParameterG3(1, (int)G3.FF_DeviceAddress);
                                        comm.SetSubAddr("0");
                                        jobState = States.idI2CEvalGetAddrResp;
                                        break;
                                    case "":
                                        parameters.OldAddress = "";
                                        parameters.AddressWritability = "not writable";
                                        jobState = States.idDoneOk;
                                        break;
                                    default:
                                        System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + parameters.BusTypeSensor);
                                        lastError = dictionary.Text("104");
                                        jobState = States.doneError;
                                        break;
                                }
                                break;
                            // An empty platform from an unknown unit type ends the same way as an
                            // unknown bus type: identification succeeds with no address and
                            // writability "not writable".
                            case "":
                                parameters.OldAddress = "";
                                parameters.AddressWritability = "not writable";
                                jobState = States.idDoneOk;
                                break;
                            default:
                                System.Diagnostics.Debug.Assert(false, "Unsupported plattform type: " + parameters.PlattformType);
                                lastError = dictionary.Text("104");
                                jobState = States.doneError;
                                break;
                        }
                        break;
                    case States.idI2CEvalGetAddrResp:
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            // Reading the address needs status exactly 0, which is stricter than
                            // the identify step.
                            if (commStatus == 0)
                            {
                                // The reply is unpacked using the same platform and bus type that
                                // chose the request. The parameter numbers read here must
                                // therefore match the ones added in idI2CSendGetAddrReq for each
                                // combination.
                                switch (parameters.PlattformType)
                                {
                                    case "P1":
                                    case "P2":
                                        switch (parameters.BusTypeSensor)
                                        {
                                            case "HART":
                                                parameters.OldAddress = comm.GetDataInt(1).ToString();
                                                // P1/P2 HART units expose no loop current mode, so
                                                // it is derived from address 0. The revision is
                                                // fixed at 5 for the same reason.
                                                parameters.LoopCurrentMode = parameters.OldAddress == "0";
                                                parameters.HartRev = 5;
                                                parameters.AddressWritability = "writable";
                                                jobState = States.idDoneOk;
                                                break;
                                            case "PB_DPV1":
                                                // Parameter 1 carries the address and parameter 2
                                                // the writability code, matching the two
                                                // AddParameter calls of the P1 and P2 PB_DPV1
                                                // request. Unknown codes fall back to "not
                                                // writable".
                                                parameters.OldAddress = comm.GetDataInt(1).ToString();
                                                // The meaning of the P1/P2 writability codes (0
                                                // writable, 1 not, 2 flag set) differs from the P3
                                                // codes read below.
                                                switch (comm.GetDataInt(2))
                                                {
                                                    case 0: parameters.AddressWritability = "writable"; break;
                                                    case 1: parameters.AddressWritability = "not writable"; break;
                                                    case 2: parameters.AddressWritability = "noAddrChange flag set"; break;
                                                    default: parameters.AddressWritability = "not writable"; break;
                                                }
                                                jobState = States.idDoneOk;
                                                break;
                                            case "FF":
                                                parameters.OldAddress = comm.GetDataInt(1).ToString();
                                                // FF addresses are only reported, never written,
                                                // which is why acI2CSendSetAddrReq has no FF case.
                                                parameters.AddressWritability = "not writable";
                                                jobState = States.idDoneOk;
                                                break;
                                            default:
                                                System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + parameters.BusTypeSensor);
                                                lastError = dictionary.Text("104");
                                                jobState = States.doneError;
                                                break;
                                        }
                                        break;
                                    case "P3":
                                        switch (parameters.BusTypeSensor)
                                        {
                                            case "HART":
                                                // The element order and names have to match the G3
                                                // structure that was read. Element 0 is the polling
                                                // address and element 1 the loop current mode byte.
                                                CommPacket.VvoStructElement[] elementsG3H = new CommPacket.VvoStructElement[2];
                                                elementsG3H[0] = new CommPacket.VvoStructElement("PollingAddress_Data", "UBYTE");
                                                elementsG3H[1] = new CommPacket.VvoStructElement("LoopCurrentMode_Data", "UBYTE");
                                                comm.GetDataStructG3(1, ref elementsG3H);
                                                parameters.OldAddress = elementsG3H[0].GetDataByte.ToString();
                                                // Any non-zero mode byte is taken as loop current
                                                // mode on.
                                                parameters.LoopCurrentMode = elementsG3H[1].GetDataByte.ToString() != "0";
                                                // P3 HART units are taken as revision 7. A later
                                                // command 6 for them therefore sends the two-byte
                                                // form with the loop current mode.
                                                parameters.HartRev = 7;
                                                parameters.AddressWritability = "writable";
                                                jobState = States.idDoneOk;
                                                break;
                                            case "PB_DPV1":
                                                CommPacket.VvoStructElement[] elementsG3P = new CommPacket.VvoStructElement[1];
                                                elementsG3P[0] = new CommPacket.VvoStructElement("PA_PB_DeviceAddress_Data", "UBYTE");
                                                comm.GetDataStructG3(1, ref elementsG3P);
                                                parameters.OldAddress = elementsG3P[0].GetDataByte.ToString();
                                                // A fresh one-element array is built for parameter
                                                // 2, because GetDataStructG3 fills the array passed
                                                // by ref and the first one already holds the
                                                // address.
                                                elementsG3P = new CommPacket.VvoStructElement[1];
                                                elementsG3P[0] = new CommPacket.VvoStructElement("PA_PB_DeviceAddressWritability_Data", "UBYTE");
                                                comm.GetDataStructG3(2, ref elementsG3P);
                                                // P3 uses its own coding: 0 not writable, 1 flag
                                                // set, 2 writable. Unknown codes fall back to not
                                                // writable.
                                                switch (elementsG3P[0].GetDataByte)
                                                {
                                                    case 0: parameters.AddressWritability = "not writable"; break;
                                                    case 1: parameters.AddressWritability = "noAddrChange flag set"; break;
                                                    case 2: parameters.AddressWritability = "writable"; break;
                                                    default: parameters.AddressWritability = "not writable"; break;
                                                }
                                                jobState = States.idDoneOk;
                                                break;
                                            case "FF":
                                                CommPacket.VvoStructElement[] elementsG3F = new CommPacket.VvoStructElement[1];
                                                elementsG3F[0] = new CommPacket.VvoStructElement("FF_RB_DeviceAddress_Data", "UBYTE");
                                                comm.GetDataStructG3(1, ref elementsG3F);
                                                // The FF address is read as one byte and stored as
                                                // text, like the other buses, so a later change job
                                                // can parse it again.
                                                parameters.OldAddress = elementsG3F[0].GetDataByte.ToString();
                                                parameters.AddressWritability = "not writable";
                                                jobState = States.idDoneOk;
                                                break;
                                            default:
                                                System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + parameters.BusTypeSensor);
                                                lastError = dictionary.Text("104");
                                                jobState = States.doneError;
                                                break;
                                        }
                                        break;
                                    default:
                                        System.Diagnostics.Debug.Assert(false, "Unsupported plattform type: " + parameters.PlattformType);
                                        lastError = dictionary.Text("104");
                                        jobState = States.doneError;
                                        break;
                                }
                            }
                            else
                            {
                                // Any status other than 0, including 1, fails with the generic
                                // text 104, and no address or writability is stored.
                                lastError = dictionary.Text("104");
                                jobState = States.doneError;
                            }
                            comm.Release();
                            comm = null;
                        }
                        break;
                    // auto read confirmation, sub addr = old address
                    case States.coHARTSendCmd0Req:
                        // Command 0 is sent to the old short polling address taken from the
                        // parameters. Its reply supplies the long frame identity, the HART
                        // revision, and proof that a device answers at that address.
                        hart = commServer.NewHartCommunication(0);
                        hart.SetSubAddr(parameters.OldAddress);
                        // One retry is allowed when reading from the old address, since a missed
                        // reply here is a real fault and not a sign of a free address.
                        hart.SetRetryLimit(1);
                        jobState = States.coHARTEvalCmd0Resp;
                        break;
                    case States.coHARTEvalCmd0Resp:
                        if (hart.PollAsync())
                        {
                            commStatus = hart.GetCommStatus();
                            if (commStatus <= 1)
                            {
                                byte[] data = hart.GetDataArray();
                                // At least 12 bytes are needed because bytes up to index 11 are
                                // read below. A shorter reply, or one whose first byte is not 254,
                                // is reported with text 10118 as a wrong or unknown unit.
                                if (data.Length < 12)
                                {
                                    lastError = dictionary.Text("10118");
                                    jobState = States.doneError;
                                }
                                else if (data[0] != 254)
                                {
                                    lastError = dictionary.Text("10118");
                                    jobState = States.doneError;
                                }
                                else
                                {
                                    byte dataPackFlags = data[1];
                                    byte expandDev = data[2];
                                    // Big-endian 24-bit value from bytes 9..11, e.g.
                                    // 0x12,0x34,0x56 gives 0x12*65536 + 0x34*256 + 0x56 = 1193046.
                                    int mfg_devID = (256 * 256 * data[9]) + (256 * data[10]) + data[11];
                                    // The long-frame address is kept as a "(flags,expanded
                                    // type,id)" text, with the low six bits of byte 1 only, e.g.
                                    // 0xE6 becomes 38 and gives "(38,<byte2>,<id>)". Every later
                                    // command 7 and 6 request uses this text as its sub address,
                                    // so it must be set here before those states run.
                                    parameters.LongFrameAddr = "(" + (dataPackFlags & 0x3f) + "," + expandDev + "," + mfg_devID + ")";
                                    // Byte 4 of the reply is stored as HartRev and decides both
                                    // the address range check and whether command 7 follows. For
                                    // example, HartRev 5 with OldAddress "20" fails, HartRev 5
                                    // with "3" ends with loop current mode off, and HartRev 7 goes
                                    // on to command 7.
                                    parameters.HartRev = data[4];
                                    // Before revision 6 only polling addresses 0..15 are accepted
                                    // here, so an old address of 16 or more is reported as an
                                    // error. int.Parse throws if OldAddress is empty or not a
                                    // number.
                                    if (parameters.HartRev < 6 && int.Parse(parameters.OldAddress) >= 16)
                                    {
                                        lastError = dictionary.Text("dev_sId_120419_135303");
                                        jobState = States.doneError;
                                    }
                                    else if (parameters.HartRev >= 6)
                                        jobState = States.coHARTSendCmd7Req;
                                    else
                                    {
                                        // Below revision 6 there is no loop current mode to read,
                                        // so it is derived: address 0 means loop current mode on,
                                        // any other address means off.
                                        parameters.LoopCurrentMode = parameters.OldAddress == "0";
                                        jobState = States.coDoneOk;
                                    }
                                }
                            }
                            else
                            {
                                // A poll status above 1 means no proper answer came from the old
                                // address. It is reported with the same text key as the range
                                // error above.
                                lastError = dictionary.Text("dev_sId_120419_135303");
                                jobState = States.doneError;
                            }
                            hart.Release();
                            hart = null;
                        }
                        break;
                    case States.coHARTSendCmd7Req:
                        // Command 7 is addressed by the long frame text built from the command 0
                        // reply, so it can only run after coHARTEvalCmd0Resp in the same job.
                        hart = commServer.NewHartCommunication(7);
                        hart.SetSubAddr(parameters.LongFrameAddr);
                        jobState = States.coHARTEvalCmd7Resp;
                        break;
                    case States.coHARTEvalCmd7Resp:
                        if (hart.PollAsync())
                        {
                            commStatus = hart.GetCommStatus();
                            if (commStatus <= 1)
                            {
                                byte[] data = hart.GetDataArray();
                                // The reply must have at least two bytes. Byte 0 must echo the old
                                // polling address and byte 1 must be 0 or 1. For example,
                                // OldAddress "3" with reply 3,1 sets LoopCurrentMode true, while
                                // 3,2 or 4,0 fail with 10118. byte.Parse throws for an OldAddress
                                // above 255.
                                if (data.Length < 2)
                                {
                                    lastError = dictionary.Text("10118");
                                    jobState = States.doneError;
                                }
                                else if (data[0] != byte.Parse(parameters.OldAddress) || data[1] >= 2)
                                {
                                    lastError = dictionary.Text("10118");
                                    jobState = States.doneError;
                                }
                                else
                                {
                                    parameters.LoopCurrentMode = data[1] != 0;
                                    jobState = States.coDoneOk;
                                }
                            }
                            else
                            {
                                lastError = dictionary.Text("10118");
                                jobState = States.doneError;
                            }
                            hart.Release();
                            hart = null;
                        }
                        break;
                    // confirm address free
                    case States.cfHARTSendCmd0Req:
                        hart = commServer.NewHartCommunication(0);
                        // The candidate address is probed with command 0 on its short address, the
                        // same way a device at the old address was found.
                        hart.SetSubAddr(parameters.NewAddress);
                        // No retries, so a free address is detected after a single unanswered
                        // request instead of waiting through repeated timeouts.
                        hart.SetRetryLimit(0);
                        jobState = States.cfHARTEvalCmd0Resp;
                        break;
                    case States.cfHARTEvalCmd0Resp:
                        if (hart.PollAsync())
                        {
                            commStatus = hart.GetCommStatus();
                            // A valid answer on the new address means another device already uses
                            // it, so success here is reported as error 6003. Only a failed poll
                            // (status above 1) counts as a free address.
                            if (commStatus <= 1)
                            {
                                // Text 6003 tells the caller that the new address is already in
                                // use. commStatus then holds the status of that successful poll.
                                lastError = dictionary.Text("6003");
                                jobState = States.doneError;
                            }
                            else
                                jobState = States.cfDoneOk;
                            hart.Release();
                            hart = null;
                        }
                        break;
                    // apply address
                    case States.acI2CSendSetAddrReq:
                        // The write request is chosen from the platform and bus type passed in
                        // with the parameters, which must have come from an identify job. Any
                        // combination with no case here ends with error text 104 and sends
                        // nothing.
                        switch (parameters.PlattformType)
                        {
                            case "P1":
                                switch (parameters.BusTypeSensor)
                                {
                                    case "HART":
                                        // The download writes NewAddress as text into the same
                                        // parameter 1 and index pair that identification read for
                                        // the P1 HART address.
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                        comm.AddParameter(1, 48, false, IndexBytes("6,8")); // Index 6: TransformerSettings, Index 8 : HartStartUp
                                        comm.SetData(1, parameters.NewAddress);             // PollingAddress -> 1
                                        comm.SetSubAddr("0");
                                        jobState = States.acI2CEvalSetAddrResp;
                                        break;
                                    case "PB_DPV1":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                        // P1 PB_DPV1 writes to the same parameter and index pair
                                        // that identification read the address from. The
                                        // writability value read alongside it is not written back.
                                        comm.AddParameter(1, 48, false, IndexBytes("7,8"));     // Index 7: FF_Communication, Index 8 : Profibus_Communication // DeviceAddress -> 1
                                        comm.SetData(1, parameters.NewAddress);
                                        comm.SetSubAddr("0");
                                        jobState = States.acI2CEvalSetAddrResp;
                                        break;
                                    default:
                                        System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + parameters.BusTypeSensor);
                                        lastError = dictionary.Text("104");
                                        jobState = States.doneError;
                                        break;
                                }
                                break;
                            case "P2":
                                switch (parameters.BusTypeSensor)
                                {
                                    case "HART":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                        // P2 writes through a different AddParameter form from P1:
                                        // 44 with the flag set instead of 48 without it.
                                        // Identification read the P2 address through the 48 form.
                                        comm.AddParameter(1, 44, true, IndexBytes("1,0"));      // Index 1: ANALOG_SLAVE_MODE, Index 0 : GlobalParameter // PollingAddress -> 1
                                        comm.SetData(1, parameters.NewAddress);
                                        comm.SetSubAddr("0");
                                        jobState = States.acI2CEvalSetAddrResp;
                                        break;
                                    case "PB_DPV1":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                        comm.AddParameter(1, 44, true, IndexBytes("2,0"));      // Index 2: PROFIBUS_SLAVE_MODE, Index 0 : GlobalParameter // DeviceAddress -> 1
                                        comm.SetData(1, parameters.NewAddress);
                                        comm.SetSubAddr("0");
                                        jobState = States.acI2CEvalSetAddrResp;
                                        break;
                                    default:
                                        System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + parameters.BusTypeSensor);
                                        lastError = dictionary.Text("104");
                                        jobState = States.doneError;
                                        break;
                                }
                                break;
                            case "P3":
                                switch (parameters.BusTypeSensor)
                                {
                                    case "HART":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                        // P3 HART writes through G3 parameter 60006, while
                                        // identification read 60007. Both carry the same
                                        // two-element structure of polling address and loop
                                        // current mode.
                                        comm.AddParameterG3(1, 60006);
                                        CommPacket.VvoStructElement[] elementsSetG3AddrH = new CommPacket.VvoStructElement[2];
                                        elementsSetG3AddrH[0] = new CommPacket.VvoStructElement("PollingAddress_Data", "UBYTE", parameters.NewAddress);
                                        // The P3 HART address is written as a pair, so the current
                                        // loop current mode is sent again to keep it unchanged.
                                        elementsSetG3AddrH[1] = new CommPacket.VvoStructElement("LoopCurrentMode_Data", "UBYTE", parameters.LoopCurrentMode ? "1" : "0");
                                        comm.SetDataStructG3(1, ref elementsSetG3AddrH);
                                        comm.SetSubAddr("0");
                                        jobState = States.acI2CEvalSetAddrResp;
                                        break;
                                    case "PB_DPV1":
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                        comm.AddParameterG3(1, (int)G3.PA_PB_DeviceAddress);
                                        var elementsSetG3AddrP = new CommPacket.VvoStructElement[1];
                                        // The P3 PB_DPV1 write sends only the address element to
                                        // the same G3 parameter that identification read the
                                        // address from.
                                        elementsSetG3AddrP[0] = new CommPacket.VvoStructElement("PA_PB_DeviceAddress_Data", "UBYTE", parameters.NewAddress);
                                        comm.SetDataStructG3(1, ref elementsSetG3AddrP);
                                        comm.SetSubAddr("0");
                                        jobState = States.acI2CEvalSetAddrResp;
                                        break;
                                    default:
                                        System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + parameters.BusTypeSensor);
                                        lastError = dictionary.Text("104");
                                        jobState = States.doneError;
                                        break;
                                }
                                break;
                            default:
                                System.Diagnostics.Debug.Assert(false, "Unsupported plattform type: " + parameters.PlattformType);
                                lastError = dictionary.Text("104");
                                jobState = States.doneError;
                                break;
                        }
                        break;
                    // On success the I2C path goes straight to the child DTM update. Unlike the
                    // HART path, it does not check that the device answers at the new address.
                    case States.acI2CEvalSetAddrResp:
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            // Only status 0 counts as a successful write. Status 1, accepted
                            // elsewhere, is reported here as error 10116.
                            if (commStatus == 0)
                                jobState = States.acChangeChildDTMAddress;
                            else
                            {
                                lastError = dictionary.Text("10116");
                                jobState = States.doneError;
                            }
                            comm.Release();
                            comm = null;
                        }
                        break;
                    // Only reached when the constructor saw a changed address. It repeats the
                    // cfHARTSendCmd0Req probe right before the write, with no retries, so a free
                    // address shows up after a single unanswered request.
                    case States.acHARTSendChkNewAddrFreeReq:
                        hart = commServer.NewHartCommunication(0);
                        hart.SetSubAddr(parameters.NewAddress);
                        hart.SetRetryLimit(0);
                        jobState = States.acHARTEvalChkNewAddrFreeResp;
                        break;
                    case States.acHARTEvalChkNewAddrFreeResp:
                        if (hart.PollAsync())
                        {
                            commStatus = hart.GetCommStatus();
                            // The inverse test from cfHARTEvalCmd0Resp: only a failed command 0 on
                            // the new address lets the write go ahead.
                            if (commStatus > 1)
                                jobState = States.acHARTSendCmd6Req;
                            else
                            {
                                lastError = dictionary.Text("6003");
                                jobState = States.doneError;
                            }
                            hart.Release();
                            hart = null;
                        }
                        break;
                    // apply slave address command, sub addr = oldAddr or OldLongFrameAddr
                    case States.acHARTSendCmd6Req:
                        // Command 6 sets the new polling address. It must run after the free
                        // check, or directly when the address is unchanged.
                        hart = commServer.NewHartCommunication(6);
                        // Addressed by long frame, so the request still reaches the device while
                        // it changes its polling address.
                        hart.SetSubAddr(parameters.LongFrameAddr);
                        byte[] sendData;
                        // Revision 6 and later take a two-byte command 6 body (address, loop
                        // current mode). Older devices take only the address byte. HartRev and
                        // LoopCurrentMode must come from an earlier identify or confirm job,
                        // through the serialized parameters.
                        if (parameters.HartRev >= 6)
                            sendData = new byte[2] { byte.Parse(parameters.NewAddress), parameters.LoopCurrentMode ? (byte)1 : (byte)0 };
                        else
                            sendData = new byte[1] { byte.Parse(parameters.NewAddress) };
                        hart.SetDataArray(sendData);
                        jobState = States.acHARTEvalCmd6Resp;
                        break;
                    case States.acHARTEvalCmd6Resp:
                        if (hart.PollAsync())
                        {
                            commStatus = hart.GetCommStatus();
                            // Only status 0 is accepted for the write; status 1 is reported as
                            // failure 10116.
                            if (commStatus == 0)
                            {
                                byte[] data = hart.GetDataArray();
                                // The reply's first byte must echo the new address. For example,
                                // writing 5 and getting 5 back continues, while an empty reply or
                                // any other first byte fails with 10116.
                                if (data.Length < 1)
                                {
                                    lastError = dictionary.Text("10116");
                                    jobState = States.doneError;
                                }
                                else if (data[0] != byte.Parse(parameters.NewAddress))
                                {
                                    lastError = dictionary.Text("10116");
                                    jobState = States.doneError;
                                }
                                else
                                    jobState = States.acHARTSendPublishNewAddrReq;
                            }
                            else
                            {
                                lastError = dictionary.Text("10116");
                                jobState = States.doneError;
                            }
                            hart.Release();
                            hart = null;
                        }
                        break;
                    // cmd0 on new addr for publishing, to make new addr known to host system
                    case States.acHARTSendPublishNewAddrReq:
                        // Command 0 on the new short address checks that the device answers there
                        // before the child configurations are updated.
                        hart = commServer.NewHartCommunication(0);
                        // No retry limit is set here, unlike the free checks, because this time an
                        // answer is expected from the device.
                        hart.SetSubAddr(parameters.NewAddress);
                        jobState = States.acHARTEvalPublishNewAddrResp;
                        break;
                    case States.acHARTEvalPublishNewAddrResp:
                        if (hart.PollAsync())
                        {
                            commStatus = hart.GetCommStatus();
                            // The device must answer at the new address with status 0. Otherwise
                            // the change is reported as failed with 10116, even though command 6
                            // was accepted, and the child DTMs keep their old address.
                            if (commStatus == 0)
                                jobState = States.acChangeChildDTMAddress;
                            else
                            {
                                lastError = dictionary.Text("10116");
                                jobState = States.doneError;
                            }
                            hart.Release();
                            hart = null;
                        }
                        break;
                    case States.acChangeChildDTMAddress:
                        // The address text of both the new and old address is parsed with
                        // int.Parse and throws on text that is not numeric. The bool result is
                        // ignored, so a child that cannot be updated does not fail the job.
                        changeChildDTMAddress(int.Parse(parameters.NewAddress), int.Parse(parameters.OldAddress), false);
                        jobState = States.acDoneOk;
                        break;
                    // done
                    case States.ccDoneOk:
                    case States.idDoneOk:
                    case States.coDoneOk:
                    case States.cfDoneOk:
                    case States.acDoneOk:
                        // Success and jobDone are set one call after the last evaluation state,
                        // because reaching a DoneOk state and handling it take two doJob calls.
                        Success = true;
                        jobDone = true;
                        // After success the job goes back to idle, so GetSpecificData sends no
                        // error info and later calls do nothing.
                        jobState = States.idle;
                        break;
                    // doneError is kept as the state. Each further call sets the same flags again,
                    // and GetSpecificData still attaches the error info.
                    case States.doneError:
                        Success = false;
                        jobDone = true;
                        break;
                    // After success the job rests in idle, and further calls do nothing.
                    case States.idle:
                        break;
                    default:
                        System.Diagnostics.Debug.Assert(false, "internal error, unknown state: " + jobState.ToString());
                        // An unexpected state is sent to doneError, so the next call ends the job
                        // as failed.
                        jobState = States.doneError;
                        break;
                }
            }
        }

        /// <summary>
        /// Frees whichever request is still open. That only happens when the job stops between a
        /// send state and the end of its poll, for example after a release request. The fields are
        /// set to null, so a second call does nothing.
        /// </summary>
        public override void Release()
        {
            if (hart != null)
            {
                hart.Release();
                hart = null;
            }
            if (comm != null)
            {
                comm.Release();
                comm = null;
            }
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            // The serialized parameters are returned in every state, so results found so far, such
            // as OldAddress, AddressWritability, LongFrameAddr, HartRev and LoopCurrentMode, reach
            // the caller even when the job failed.
            res.SpecificData = parameters.Serialize();
            // Error info is attached only in doneError. commStatus may still hold the status of an
            // earlier step if the error came from evaluating the data.
            if (jobState == States.doneError)
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        /// <summary>
        /// Walks the child DTMs under VVOCommunication and replaces oldAddr with newAddr in the
        /// first address form each child holds. With bOnlyCheckAvailability set, it only reports
        /// whether a matching child exists. Returns true if at least one child matched (check mode)
        /// or accepted the change.
        /// </summary>
        private bool changeChildDTMAddress(int newAddr, int oldAddr, bool bOnlyCheckAvailability)
        {
            // Becomes true as soon as one child ends with vvo set, and no later child resets it.
            bool bRet = false;
            // The DTM's own system tag is used both as the topology owner and as the prefix of the
            // VVOCommunication node path.
            string dtmTag = context.DtmSystemTag;
            // With no topology there is nothing to update, and the result is false.
            if (context.SpecificFunctionContext.FdtTopology == null)
                return false;
            // Asks the topology for the children under this DTM's VVOCommunication node. The
            // result is FDT XML listing their system tags.
            string childNodes = context.SpecificFunctionContext.FdtTopology.GetChildNodes(dtmTag, dtmTag + "/VVOCommunication");
            // One try block covers the whole walk. An exception from any child stops it, and the
            // method returns bRet as it stood at that point.
            try
            {
                FdtXmlDocument childs = new FdtXmlDocument();
                childs.LoadXml(childNodes);
                // If the child list does not parse, the loop is skipped and the result stays
                // false.
                if (childs.ParseError == "")
                {
                    FdtXmlElement root = childs.SelectSingleElement("x:FDT");
                    // Each DtmSystemTag element names one child DTM through its systemTag
                    // attribute, and the children are handled in list order.
                    foreach (FdtXmlElement dtm in root.SelectElements("x:DtmChildList/x:DtmSystemTagList/x:DtmSystemTag"))
                    {
                        // The flags are reset for each child. vvo marks a child that is done, and
                        // foundOtherAddress marks a child that holds a different address, so no
                        // other address form is tried for it.
                        bool vvo = false;
                        bool foundOtherAddress = false;
                        string systemTag = dtm.GetAttribute("systemTag");
                        // A tag for which the topology returns no DTM is skipped, and no release
                        // call is made for it.
                        Jigfdt.Fdt100.IDtm childDtm = context.SpecificFunctionContext.FdtTopology.GetDtmForSystemTag(systemTag);
                        if (childDtm != null)
                        {
                            if (!vvo && !foundOtherAddress)     // send change to possible grand child
                            {
                                // check VVO_DT
                                VVOInterfaceLib.IVVOParent childDtmIvvo = null;
                                bool childDtmIvvoOk = false;
                                // Any exception during the interface cast is treated as the child
                                // not offering IVVOParent, so the FDT parameter forms are tried
                                // instead.
                                try
                                {
                                    childDtmIvvo = childDtm as VVOInterfaceLib.IVVOParent;
                                    childDtmIvvoOk = (childDtmIvvo != null);
                                }
                                catch (Exception)
                                {
                                    childDtmIvvo = null;
                                    childDtmIvvoOk = false;
                                }

                                if (childDtmIvvoOk)
                                {
                                    // If here, Object implements IVVOParent functions, spec-2.8.2
                                    object[] pars = new object[] { };
                                    // The IVVOParent form is tried first. Its result decides
                                    // whether the plain FDT parameter forms below are tried at
                                    // all.
                                    object oRet = childDtmIvvo.VVOFunction("get_parameters", ref pars);   // get parameters
                                    string childDtmParametersString;
                                    // A null or empty get_parameters result leaves both flags
                                    // false, so the FDT forms below are tried for this child.
                                    if (oRet == null)
                                        childDtmParametersString = "";
                                    else
                                        childDtmParametersString = oRet.ToString();
                                    if (childDtmParametersString != "")
                                    {
                                        FdtXmlDocument childDtmParameters = new FdtXmlDocument(childDtmParametersString);
                                        if (childDtmParameters.ParseError == "")
                                        {
                                            // The device_address exported variable holds the
                                            // address as a number in its value attribute.
                                            // int.Parse throws on other text and ends the walk
                                            // through the outer catch.
                                            FdtXmlElement varSel1 = childDtmParameters.SelectSingleElement("ExportedVariables/ExportedVariable[@name=\"device_address\"]");
                                            if (varSel1 != null)
                                            {
                                                int addr = int.Parse(varSel1.GetAttribute("value"));
                                                // With oldAddr 3 and newAddr 5, a value of "3" is
                                                // rewritten to "5" and the document is sent through
                                                // set_parameters. A value of "7" sets
                                                // foundOtherAddress, and the child is left
                                                // unchanged.
                                                if (addr == oldAddr)     // found => change
                                                {
                                                    if (bOnlyCheckAvailability)
                                                        vvo = true;     // change available
                                                    else
                                                    {
                                                        varSel1.SetAttribute("value", newAddr.ToString());
                                                        // The complete edited parameter document is sent
                                                        // back, not just the changed variable.
                                                        pars = new object[] { childDtmParameters.Document.InnerXml };
                                                        oRet = childDtmIvvo.VVOFunction("set_parameters", ref pars);   // change parameters at device
                                                        string sRet;
                                                        if (oRet == null)
                                                            sRet = "0";
                                                        else
                                                            sRet = oRet.ToString();
                                                        // The set is treated as failed only for null, "0" or
                                                        // "false" in any case. Any other return value counts
                                                        // as accepted.
                                                        if (sRet != "0" && sRet.ToLower() != "false")
                                                            vvo = true;
                                                    }
                                                }
                                                else
                                                    foundOtherAddress = true;
                                            }
                                        }
                                    }
                                }
                            }


                            // Falls back to the FDT parameter document when the VVO interface did
                            // not handle the child and found no other address.
                            if (!vvo && !foundOtherAddress)     // vvo child found but wrong address => no change, sent change
                            {
                                Jigfdt.Fdt100.IDtmParameter childDtmIParam = childDtm as Jigfdt.Fdt100.IDtmParameter;
                                // The cast result is used without a null check, so a child without
                                // IDtmParameter throws. The outer catch then ends the whole walk,
                                // and the children after it are not processed.
                                string childDtmParametersString = childDtmIParam.GetParameters("FDT");
                                FdtXmlDocument childDtmParameters = new FdtXmlDocument(childDtmParametersString);
                                if (childDtmParameters.ParseError == "")
                                {
                                    if (!vvo && !foundOtherAddress)     // old style
                                    {
                                        // /FDT/DtmDevice/BusInformation/SlaveAddress slaveAddress
                                        FdtXmlElement eSel1 = childDtmParameters.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation");
                                        if (eSel1 != null)
                                        {
                                            eSel1 = eSel1.SelectSingleElement("x:SlaveAddress");
                                            if (eSel1 != null)
                                            {
                                                int addr = int.Parse(eSel1.GetAttribute("slaveAddress"));
                                                if (addr == oldAddr)     // found => change
                                                {
                                                    if (bOnlyCheckAvailability)
                                                        vvo = true;     // change available
                                                    else
                                                    {
                                                        eSel1.SetAttribute("slaveAddress", newAddr.ToString());
                                                        // SetParameters receives the whole edited document,
                                                        // and only a true result marks the child as changed.
                                                        // A false result leaves vvo unset, and because the
                                                        // address matched, the later forms are still tried.
                                                        if (childDtmIParam.SetParameters("FDT", childDtmParameters.Document.InnerXml))     // change parameters at device
                                                            vvo = true;
                                                    }
                                                }
                                                else
                                                    foundOtherAddress = true;
                                            }
                                        }
                                    }

                                    if (!vvo && !foundOtherAddress)     // spec1.7-e
                                    {
                                        // /FDT/DtmDevice/BusInformation/MasterSlaveBus busAddress
                                        FdtXmlElement eSel1 = childDtmParameters.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation");
                                        if (eSel1 != null)
                                        {
                                            eSel1 = eSel1.SelectSingleElement("x:MasterSlaveBus");
                                            if (eSel1 != null)
                                            {
                                                int addr = int.Parse(eSel1.GetAttribute("busAddress"));
                                                if (addr == oldAddr)     // found => change
                                                {
                                                    if (bOnlyCheckAvailability)
                                                        vvo = true;     // change available
                                                    else
                                                    {
                                                        eSel1.SetAttribute("busAddress", newAddr.ToString());
                                                        if (childDtmIParam.SetParameters("FDT", childDtmParameters.Document.InnerXml))     // change parameters at device
                                                            vvo = true;
                                                    }
                                                }
                                                else
                                                    foundOtherAddress = true;
                                            }
                                        }
                                    }

                                    // Each form below is tried only while no earlier form has
                                    // matched or shown a different address, so at most one address
                                    // is changed for each child.
                                    if (!vvo && !foundOtherAddress)     // spec1.7-e .. .8.2.3 confusing, but: UserDefinedBus does not exist any longer.... but stay safe and check if exist
                                    {
                                        // /FDT/DtmDevice/BusInformation/UserDefinedBus/H1NmaVfd/NMIB/DlmeBasic/DlmeBasicInfo/ThisNode thisNode, this works only for a single device
                                        FdtXmlElement eSel1 = childDtmParameters.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation");
                                        if (eSel1 != null)
                                        {
                                            // UserDefinedBus and H1NmaVfd are checked step by
                                            // step, and a missing level leaves both flags false.
                                            eSel1 = eSel1.SelectSingleElement("x:UserDefinedBus");
                                            if (eSel1 != null)
                                            {
                                                eSel1 = eSel1.SelectSingleElement("x:H1NmaVfd");
                                                if (eSel1 != null)
                                                {
                                                    eSel1 = eSel1.SelectSingleElement("x:NMIB/x:DlmeBasic/x:DlmeBasicInfo/x:ThisNode");
                                                    // Unlike the forms above, this path has no null
                                                    // check on ThisNode, so a missing element throws
                                                    // into the outer catch.
                                                    int addr = int.Parse(eSel1.GetAttribute("thisNode"));
                                                    if (addr == oldAddr)
                                                    {
                                                        if (bOnlyCheckAvailability)
                                                            vvo = true;     // change available
                                                        else
                                                        {
                                                            eSel1.SetAttribute("thisNode", newAddr.ToString());
                                                            if (childDtmIParam.SetParameters("FDT", childDtmParameters.Document.InnerXml))
                                                                vvo = true;
                                                        }
                                                    }
                                                    else
                                                        foundOtherAddress = true;
                                                }
                                            }
                                        }
                                    }

                                    if (!vvo && !foundOtherAddress)     // spec1.7-e .. .8.2.3 confusing, again: UserDefinedBus does not exist any longer.... but stay safe and check if exist
                                    {
                                        // /FDT/DtmDevice/BusInformation/UserDefinedBus/ListOfH1NmaVfds/H1NmaVfd/NMIB/DlmeBasic/DlmeBasicInfo/ThisNode thisNode, this works only for a single device
                                        FdtXmlElement eSel1 = childDtmParameters.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation");
                                        if (eSel1 != null)
                                        {
                                            eSel1 = eSel1.SelectSingleElement("x:UserDefinedBus");
                                            if (eSel1 != null)
                                            {
                                                eSel1 = eSel1.SelectSingleElement("x:ListOfH1NmaVfds");
                                                if (eSel1 != null)
                                                {
                                                    eSel1 = eSel1.SelectSingleElement("x:H1NmaVfd/x:NMIB/x:DlmeBasic/x:DlmeBasicInfo/x:ThisNode");
                                                    int addr = int.Parse(eSel1.GetAttribute("thisNode"));
                                                    if (addr == oldAddr)
                                                    {
                                                        if (bOnlyCheckAvailability)
                                                            vvo = true;     // change available
                                                        else
                                                        {
                                                            eSel1.SetAttribute("thisNode", newAddr.ToString());
                                                            if (childDtmIParam.SetParameters("FDT", childDtmParameters.Document.InnerXml))
                                                                vvo = true;
                                                        }
                                                    }
                                                    else
                                                        foundOtherAddress = true;
                                                }
                                            }
                                        }
                                    }

                                    if (!vvo && !foundOtherAddress)     // new style with ExportedVariable
                                    {
                                        // /FDT/DtmDevice/ExportedVariables/fdt:DtmVariables/fdt:DtmVariable[@name="device_address"]/fdt:Value/fdt:Display string
                                        FdtXmlElement eSel1 = childDtmParameters.SelectSingleElement("x:FDT/x:DtmDevice/x:ExportedVariables");
                                        if (eSel1 != null)
                                        {
                                            eSel1 = eSel1.SelectSingleElement("fdt:DtmVariables/fdt:DtmVariable[@name=\"device_address\"]");
                                            if (eSel1 != null)
                                            {
                                                eSel1 = eSel1.SelectSingleElement("fdt:Value/fdt:Display");
                                                if (eSel1 != null)
                                                {
                                                    // The display string must be plain digits. For
                                                    // example, "3" matches oldAddr 3 and is replaced by
                                                    // "5" for newAddr 5, while "3 " or an empty string
                                                    // throws through int.Parse.
                                                    int addr = int.Parse(eSel1.GetAttribute("string"));
                                                    if (addr == oldAddr)
                                                    {
                                                        if (bOnlyCheckAvailability)
                                                            vvo = true;     // change available
                                                        else
                                                        {
                                                            eSel1.SetAttribute("string", newAddr.ToString());
                                                            if (childDtmIParam.SetParameters("FDT", childDtmParameters.Document.InnerXml))
                                                                vvo = true;
                                                        }
                                                    }
                                                    else
                                                        foundOtherAddress = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The DTM obtained from GetDtmForSystemTag is released for every child
                            // that was found. An exception thrown above skips this release.
                            context.SpecificFunctionContext.FdtTopology.ReleaseDtmForSystemTag(systemTag);
                        }

                        // A child that matched in check mode or accepted the change makes the
                        // result true. A child that rejected the change does not set it back to
                        // false.
                        if (vvo)
                            bRet = true;
                    }
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            // False means no child matched or accepted the change, the topology was missing, or
            // the walk stopped before any child succeeded.
            return bRet;
        }
    }
}
