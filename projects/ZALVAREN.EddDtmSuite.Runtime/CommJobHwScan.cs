/*
 * Runs a hardware scan as a polled state machine that identifies the connected device and builds
 * one identification record for VVO, HART or PB access. Each doJob call advances through the
 * states. A state that has sent a request returns and polls that packet again on later calls,
 * while a state that finishes a step sets processing so the loop runs the next state at once. The
 * reply to the first request picks one of two paths: the classic path through the Plics states, or
 * the G3 path through the _P3 states. Both paths set busSelect from the server's connection, HART
 * scans end with a command 0 request whose reply fills the HART record, and GetScanResult hands
 * out the record that matches busSelect.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Keeps the scan position in state and the collected identity in the three ident records. The
    /// state is set to notStarted only in the constructor, so one instance runs a single scan.
    /// </summary>
    public class CommJobHwScan : CommJob
    {
        /// <summary>
        /// Packet of the request in flight. Each step replaces it with the next request, so reply
        /// data must be read before it is reassigned.
        /// </summary>
        CommPacket comm;
        /// <summary>
        /// Created only when the HART command 0 step starts and null until then; it is polled
        /// separately from comm.
        /// </summary>
        HartCommunication commHart;
        /// <summary>
        /// Status of the latest poll. In the first step a device error can overwrite it with the
        /// status of parameter 1.
        /// </summary>
        int commStatus;

        /// <summary>
        /// Identity values read in the Plics2 step or the G3 step and reused by later steps.
        /// deviceName and subDeviceTypeId start empty, and the other strings stay null until they
        /// are read.
        /// </summary>
        string serialnumber;
        string deviceName;
        string deviceTypeNo;
        string measType;
        string busType;
        string subDeviceTypeId;

        /// <summary>
        /// Steps of the scan. The Plics states form the classic path and the _P3 states the G3
        /// path, both may lead into initHartCmd0, and done ends every path. The integer values of
        /// the enum also serve as the keys of progress steps.
        /// </summary>
        private enum States
        {
            notStarted,
            waitingStepPlics1,
            waitingStepPlics2,
            waitingStepPlics3,
            waitingStep1_P3,
            waitingStepHart_P3,
            waitingStepPb_P3,
            initHartCmd0,
            waitingHartCmd0,
            done
        }

        /// <summary>
        /// Current step. doJob switches on it and a step moves on only by assigning it.
        /// </summary>
        States state;

        /// <summary>
        /// Address and manufacturer come from the Plics3 reply or the G3 reply, or from defaults
        /// when those parameters fail. fieldBusDeviceType is set only on the G3 path.
        /// </summary>
        int fieldBusAddress;
        int fieldBusManufacturerId;
        int fieldBusDeviceType;

        /// <summary>
        /// Passed to P3Functions when the G3 reply carries a sub id of 0.
        /// </summary>
        DtmContext context;

        /// <summary>
        /// Chooses which record GetScanResult returns. It starts as VVO and becomes HART, PB or FF
        /// from the server's connection checks. When more than one check holds, the last one
        /// checked wins.
        /// </summary>
        string busSelect;

        /// <summary>
        /// vvoIdent is filled on every path, while the HART and PB records are filled only when
        /// busSelect picks them. Only the record that matches busSelect is returned.
        /// </summary>
        HardwareScan.HartScanIdent hartIdent;
        HardwareScan.VvoScanIdent vvoIdent;
        HardwareScan.PbScanIdent pbIdent;

        /// <summary>
        /// Sets up the starting state only. No request is sent until the first doJob call.
        /// </summary>
        public CommJobHwScan(JobRequestData initData, NetCommWrapper commServer, DtmContext context, TextProvider dictionary) : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.hwScan;

            // Starting the job at notStarted makes the first doJob call build the first request.
            state = States.notStarted;
            deviceName = "";
            subDeviceTypeId = "";
            fieldBusAddress = 0;

            this.context = context;

            commHart = null;
            hartIdent = new HardwareScan.HartScanIdent();
            vvoIdent = new HardwareScan.VvoScanIdent();
            pbIdent = new HardwareScan.PbScanIdent();
            // VVO stays the result type unless a connection check during the scan changes it.
            busSelect = "VVO";
        }

        /// <summary>
        /// Each call runs states in the loop for as long as a state sets processing. A state that
        /// waits for a reply leaves processing false, so the call returns and the same state polls
        /// again on the next call.
        /// </summary>
        protected override void doJob()
        {
            bool processing = true;
            // A release request ends the job before any state runs, even while a request is in
            // flight. comm is not released here.
            if (releaseRequest)
            {
                state = States.done;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }
            do
            {
                // Cleared on every pass. Only a state that has moved on and wants the next state
                // to run in this same call sets it back to true.
                processing = false;

                switch (state)
                {

                    case States.notStarted:
                        {
                            // Two steps of 50 each are registered for the two classic waiting
                            // states. The other states still pass their own enum values as keys to
                            // GetProgressInfo.
                            progressData.EndPerc = 10;
                            progressData.AddStep((int)States.waitingStepPlics1, 50.0, dictionary.Text("4214") + ".");
                            progressData.AddStep((int)States.waitingStepPlics2, 50.0, dictionary.Text("4214") + "..");

                            // First request: a single upload parameter whose reply decides between
                            // the classic path and the G3 path.
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                            comm.AddParameter(1, 93, false, CommJob.IndexBytes("0"));

                            // processing stays false, so this packet is first polled on the next
                            // call.
                            state = States.waitingStepPlics1;
                        }
                        break;

                    case States.waitingStepPlics1:
                        {
                            // Progress is refreshed before every poll, including polls made while
                            // the reply is still pending.
                            progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                            // Returns false while the reply is pending. The state then stays the
                            // same and is polled again on the next call.
                            if (comm.PollAsync())
                            {
                                // Stays true unless one of the reply values tested below matches.
                                bool error = true;
                                commStatus = comm.GetCommStatus();

                                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                                {
                                    // A reply of 65535 leads to the G3 path, which asks for four
                                    // G3 parameters in one packet.
                                    if (comm.GetDataString(1) == "65535")
                                    {
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        comm.AddParameterG3(1, 0x0001);
                                        comm.AddParameterG3(3, 0x000b);
                                        comm.AddParameterG3(4, 0x0003);
                                        comm.AddParameterG3(5, 0x0002);
                                        state = States.waitingStep1_P3;
                                        error = false;
                                    }

                                    // A reply of 20 or 0 leads to the classic path. Its six
                                    // parameters are read back by slot number in
                                    // waitingStepPlics2.
                                    if (comm.GetDataString(1) == "20" || comm.GetDataString(1) == "0")
                                    {
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        comm.AddParameter(1, 41, true, CommJob.IndexBytes("0,0"));
                                        comm.AddParameter(2, 6, true, CommJob.IndexBytes("0,0"));
                                        comm.AddParameter(3, 29, true, CommJob.IndexBytes("0"));
                                        comm.AddParameter(4, 29, true, CommJob.IndexBytes("1"));
                                        comm.AddParameter(5, 29, true, CommJob.IndexBytes("6"));
                                        comm.AddParameter(6, 9, true, CommJob.IndexBytes(""));
                                        state = States.waitingStepPlics2;
                                        error = false;
                                    }

                                    // Any other reply value ends the job with text 3338.
                                    // processing is still set below, so the done state runs at
                                    // once.
                                    if (error)
                                    {
                                        lastError = dictionary.Text("3338");
                                        this.Success = false;
                                        this.jobDone = true;
                                        state = States.done;
                                    }
                                    // Set for every OK reply, so the next state, or done, is
                                    // handled within this call.
                                    processing = true;
                                }
                                else
                                {
                                    // For a device error, the status of parameter 1 gives the
                                    // code, so a status of 5 yields E5. Any other failure gives
                                    // the comm status and the error text on two lines.
                                    if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                    {
                                        commStatus = comm.GetParameterStatus(1);
                                        lastError = "E" + comm.GetParameterStatus(1).ToString();
                                    }
                                    else
                                        lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                    Success = false;
                                    jobDone = true;
                                    state = States.done;
                                }
                            }
                        }
                        break;

                    case States.waitingStepPlics2:
                        {
                            progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                            if (comm.PollAsync())
                            {
                                commStatus = comm.GetCommStatus();
                                if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                                {
                                    // Slots 3 to 5 give the type number, the measurement type and
                                    // the bus type, and together these three derive the sub device
                                    // id.
                                    deviceTypeNo = comm.GetDataString(3);
                                    measType = comm.GetDataString(4);
                                    busType = comm.GetDataString(5);
                                    var deviceId = new ZalvarenSubDeviceId(deviceTypeNo, busType, measType);
                                    subDeviceTypeId = deviceId.SubId;
                                    // Slot 1 holds the serial number and slot 6 the device name,
                                    // and slot 2 serves as the tag for all three records.
                                    serialnumber = comm.GetDataString(1);

                                    vvoIdent.SerialNumber = serialnumber;
                                    vvoIdent.DtmTypeID = subDeviceTypeId;
                                    vvoIdent.DeviceName = comm.GetDataString(6);
                                    vvoIdent.Tag = comm.GetDataString(2);
                                    // A type number of 60 marks the record as spare electronics.
                                    // The flag is copied into the HART and PB records below.
                                    if (deviceTypeNo == "60")   // VE60
                                        vvoIdent.SpareElectronics = true;

                                    // The checks run in the order HART, PB, FF, so when more than
                                    // one connection test holds, the later one decides busSelect
                                    // and the earlier record is still filled.
                                    if (commServer.ConnectedViaHart())
                                    {
                                        busSelect = "HART";
                                        this.hartIdent.SubDeviceType = this.subDeviceTypeId;
                                        this.hartIdent.SerialNumber = this.serialnumber;
                                        this.hartIdent.ShortTag = comm.GetDataString(2);
                                        this.hartIdent.SpareElectronics = this.vvoIdent.SpareElectronics;
                                    }
                                    if (commServer.ConnectedViaPB())
                                    {
                                        busSelect = "PB";
                                        pbIdent.SubDeviceType = this.subDeviceTypeId; ;
                                        pbIdent.SerialNumber = this.serialnumber;
                                        pbIdent.Tag = comm.GetDataString(2); ;
                                        pbIdent.Device_id = comm.GetDataString(6); ;
                                        pbIdent.SpareElectronics = this.vvoIdent.SpareElectronics;
                                    }
                                    if (commServer.ConnectedViaFF())
                                        busSelect = "FF";


                                    // Slot 1 requests the address parameter with an index that
                                    // depends on the device's own bus type. A device matching none
                                    // of the three conditions sends no slot 1 request.
                                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                    if (deviceId.IsHartDevice())
                                        comm.AddParameter(1, 44, true, IndexBytes("1,1"));
                                    if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                                        comm.AddParameter(1, 44, true, IndexBytes("2,1"));
                                    if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                                        comm.AddParameter(1, 44, true, IndexBytes("5,1"));

                                    // Slots 3 and 4 ask for the type id and the manufacturer. The
                                    // next step tolerates a status of 132 on either of them.
                                    comm.AddParameter(3, 159, true, IndexBytes("2,0,0"));
                                    comm.AddParameter(4, 159, true, IndexBytes("1,0,0"));

                                    // processing is set, so waitingStepPlics3 makes its first poll
                                    // in this same call.
                                    state = States.waitingStepPlics3;
                                    processing = true;
                                }
                                else
                                {
                                    // Unlike the later steps, both error branches here set jobDone
                                    // directly and do not release the packet.
                                    if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                    {
                                        lastError = "E" + comm.GetParameterStatus(1).ToString();
                                        jobDone = true;
                                        Success = false;
                                    }
                                    else
                                    {
                                        lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                        jobDone = true;
                                        Success = false;
                                    }
                                    state = States.done;
                                }
                            }
                        }
                        break;

                    case States.waitingStepPlics3:
                        {
                            progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                            if (comm.PollAsync())
                            {
                                commStatus = comm.GetCommStatus();
                                // Accepts full success, or a device error where slot 3 or slot 4
                                // reported 132. In the second case the type id or the manufacturer
                                // falls back to the defaults below.
                                if ((commStatus == (int)NetCommWrapper.VVOCommState.OK) ||
                                    ((commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode) && ((comm.GetParameterStatus(3) == 132 || comm.GetParameterStatus(4) == 132))))
                                {
                                    // Slot 1 supplies the bus address, which later goes into the
                                    // VVO, HART or PB record.
                                    fieldBusAddress = comm.GetDataInt(1);
                                    this.vvoIdent.Address = fieldBusAddress;

                                    // Built again from the fields stored in the Plics2 step,
                                    // because the local from that step is out of scope here.
                                    var deviceId = new ZalvarenSubDeviceId(deviceTypeNo, busType, measType);
                                    // When slot 3 succeeded, the type id comes straight from the
                                    // device. The PB record gets it in hexadecimal, so 255 becomes
                                    // FF.
                                    if (comm.GetParameterStatus(3) == (int)NetCommWrapper.VVOCommState.OK)
                                    {
                                        this.vvoIdent.DeviceTypeID = comm.GetDataString(3);
                                        this.pbIdent.TypeID = String.Format("{0:X}", comm.GetDataInt(3));
                                    }
                                    else
                                    {
                                        // old styled mapping table
                                        // no data of sub dev type
                                        var mappingTable = new string[][]
                                        {
                                            new string[] {"226","51051"},new string[] {"1903","52051"},new string[] {"1903","54051"},
                                            new string[] {"226","51052"},new string[] {"1903","52052"},new string[] {"1903","54052"},
                                            new string[] {"226","51053"},new string[] {"1903","52053"},new string[] {"1903","54053"},
                                            new string[] {"226","51054"},new string[] {"1903","52054"},new string[] {"1903","54054"},
                                            new string[] {"226","51055"},new string[] {"1903","52055"},new string[] {"1903","54055"},
                                            new string[] {"226","51061"},new string[] {"1903","52061"},new string[] {"1903","54061"},
                                            new string[] {"226","51063"},new string[] {"1903","52063"},new string[] {"1903","54063"},
                                            new string[] {"226","51064"},new string[] {"1903","52064"},new string[] {"1903","54064"},
                                            new string[] {"226","51065"},new string[] {"1903","52065"},new string[] {"1903","54065"},
                                            new string[] {"226","51066"},new string[] {"1903","52066"},new string[] {"1903","54066"},
                                            new string[] {"226","51067"},new string[] {"1903","52067"},new string[] {"1903","54067"},
                                            new string[] {"225","81065"},new string[] {"3067","82065"},new string[] {"3067","84065"},
                                            new string[] {"221","51150"},
                                            new string[] {"227","61062"},new string[] {"227","61063"},new string[] {"227","61064"},new string[] {"227","61065"},
                                            new string[] {"227","61066"},new string[] {"227","61067"},new string[] {"227","61069"},
                                            new string[] {"1902","62062"},new string[] {"1902","62063"},new string[] {"1902","62064"},new string[] {"1902","62065"},
                                            new string[] {"1902","62066"},new string[] {"1902","62067"},new string[] {"1902","62069"},
                                            new string[] {"1902","64062"},new string[] {"1902","64063"},new string[] {"1902","64064"},new string[] {"1902","64065"},
                                            new string[] {"1902","64066"},new string[] {"1902","64067"},new string[] {"1902","64069"},
                                            new string[] {"231","31061"},new string[] {"1905","32061"},new string[] {"1905","34061"},
                                            new string[] {"231","31062"},new string[] {"1905","32062"},new string[] {"1905","34062"},
                                            new string[] {"231","31063"},new string[] {"1905","32063"},new string[] {"1905","34063"},
                                            new string[] {"231","31065"},new string[] {"1905","32065"},new string[] {"1905","34065"},
                                            new string[] {"231","31066"},new string[] {"1905","32066"},new string[] {"1905","34066"},
                                            new string[] {"231","31067"},new string[] {"1905","32067"},new string[] {"1905","34067"},
                                            new string[] {"230","21061"},new string[] {"1904","22061"},new string[] {"1904","24061"},
                                            new string[] {"230","21062"},new string[] {"1904","22062"},new string[] {"1904","24062"},
                                            new string[] {"230","21063"},new string[] {"1904","22063"},new string[] {"1904","24063"},
                                            new string[] {"230","21064"},new string[] {"1904","22064"},new string[] {"1904","24064"},
                                            new string[] {"230","21065"},new string[] {"1904","22065"},new string[] {"1904","24065"},
                                            new string[] {"230","21066"},new string[] {"1904","22066"},new string[] {"1904","24066"},
                                            new string[] {"20061","20061"},new string[] {"20062","20062"},
                                            new string[] {"232","11061"},new string[] {"1906","12061"},new string[] {"1906","14061"},
                                            new string[] {"232","11062"},new string[] {"1906","12062"},new string[] {"1906","14062"},
                                            new string[] {"232","11063"},new string[] {"1906","12063"},new string[] {"1906","14063"},
                                            new string[] {"232","11065"},new string[] {"1906","12065"},new string[] {"1906","14065"},
                                            new string[] {"232","11066"},new string[] {"1906","12066"},new string[] {"1906","14066"},
                                            new string[] {"232","11067"},new string[] {"1906","12067"},new string[] {"1906","14067"},
                                            new string[] {"232","11068"},new string[] {"1906","12068"},new string[] {"1906","14068"}
                                        };
                                        // Searches the rows in order. The first row whose second
                                        // entry equals the sub id supplies the type id from its
                                        // first entry. With no match, both type ids keep their
                                        // earlier values, and Int32.Parse turns the first entry
                                        // into hex for PB, so 4660 would give 1234.
                                        foreach (var mapping in mappingTable)
                                        {
                                            if (mapping[1] == deviceId.SubId)
                                            {
                                                this.vvoIdent.DeviceTypeID = mapping[0];
                                                this.pbIdent.TypeID = String.Format("{0:X}", Int32.Parse(mapping[0]));
                                                break;
                                            }
                                        }
                                    }

                                    // When slot 4 succeeded, it gives the manufacturer. Otherwise
                                    // a default is chosen by bus type, and a device of none of
                                    // these types keeps the previous value, which is 0 unless an
                                    // earlier step set it.
                                    if (comm.GetParameterStatus(4) == (int)NetCommWrapper.VVOCommState.OK)
                                        fieldBusManufacturerId = comm.GetDataInt(4);
                                    else
                                    {
                                        if (deviceId.IsHartDevice())
                                            fieldBusManufacturerId = 0x62;  // ZALVAREN
                                        if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                                            fieldBusManufacturerId = 0x62;  // ZALVAREN
                                        if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                                            fieldBusManufacturerId = 0x0056474B;  // ZALVAREN
                                    }
                                    // The VVO record gets the manufacturer on every successful
                                    // pass of this step, whatever busSelect is.
                                    this.vvoIdent.ManufacturerIdentificationCode = fieldBusManufacturerId;

                                    // The scan result depends on busSelect, which was set in step
                                    // 2. VVO, FF and PB finish here. HART goes on to query the
                                    // device with a universal command 0 request.
                                    if (busSelect == "VVO" || busSelect == "FF")
                                    {
                                        // This state does not set processing, so done is handled
                                        // on the next call, and that pass sets jobDone.
                                        state = States.done;
                                        Success = true;
                                    }
                                    if (busSelect == "HART")
                                    {
                                        // HART goes on to command 0, carrying over the
                                        // manufacturer and the address found in this step.
                                        state = States.initHartCmd0;
                                        this.hartIdent.ManufacturerIdentificationCode  = fieldBusManufacturerId;
                                        this.hartIdent.ShortAddress = fieldBusAddress;
                                    }
                                    if (busSelect == "PB")
                                    {
                                        // The PB manufacturer is stored as decimal text, unlike
                                        // the hexadecimal type id.
                                        pbIdent.Device_man_id = fieldBusManufacturerId.ToString();
                                        pbIdent.Address = fieldBusAddress;
                                        // PB on the classic path gets a fixed profile revision of
                                        // 768 because no PB detail request follows. The G3 path
                                        // reads this value from the device instead.
                                        pbIdent.ProfileRevisionPA = "768";
                                        state = States.done;
                                        Success = true;
                                    }
                                }
                                else
                                {
                                    // A failure here does not set jobDone directly; the done state
                                    // sets it on the next call. Per-parameter statuses are not
                                    // added to the message.
                                    lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                    Success = false;
                                    state = States.done;
                                }
                            }
                        }
                        break;

                    // G3 path. All identity values come from the four parameters requested in
                    // waitingStepPlics1.
                    case States.waitingStep1_P3:
                        {
                            progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                            if (this.comm.PollAsync())
                            {
                                commStatus = this.comm.GetCommStatus();
                                // A status of 0 counts as success here. Anything else falls
                                // through to the error handling after this block.
                                if (commStatus == 0)
                                {
                                    // The G3 reply for slot 1 is decoded by describing its layout
                                    // as an ordered array of named, typed elements.
                                    // GetDataStructG3 fills Data in each element through the ref
                                    // array.
                                    CommPacket.VvoStructElement[] identStruct = new CommPacket.VvoStructElement[6];
                                    identStruct[0] = new CommPacket.VvoStructElement("man", "ULONG");
                                    identStruct[1] = new CommPacket.VvoStructElement("typ", "ULONG");
                                    identStruct[2] = new CommPacket.VvoStructElement("bustyp", "UBYTE");
                                    identStruct[3] = new CommPacket.VvoStructElement("messpr", "UBYTE");
                                    identStruct[4] = new CommPacket.VvoStructElement("snr", "ULONG");
                                    identStruct[5] = new CommPacket.VvoStructElement("id", "ULONG");
                                    CommPacket.VvoStructElement[] val = identStruct;
                                    this.comm.GetDataStructG3(1, ref val);
                                    // Same order of checks as on the classic path, so FF overrides
                                    // PB and PB overrides HART when more than one check holds.
                                    if (this.commServer.ConnectedViaHart())
                                        this.busSelect = "HART";
                                    if (this.commServer.ConnectedViaPB())
                                        this.busSelect = "PB";
                                    if (this.commServer.ConnectedViaFF())
                                        this.busSelect = "FF";
                                    // Manufacturer and device type are parsed to integers for the
                                    // sub id lookup and the PB type id. The serial number, bus
                                    // type, sub id and measurement type stay as text.
                                    this.fieldBusManufacturerId = DtmMethodsBase.IntParse(val[0].Data.ToString());
                                    this.fieldBusDeviceType = DtmMethodsBase.IntParse(val[1].Data.ToString());
                                    this.serialnumber = val[4].Data.ToString();
                                    this.deviceTypeNo = val[1].Data.ToString();
                                    this.busType = val[2].Data.ToString();
                                    this.subDeviceTypeId = val[5].Data.ToString();
                                    this.measType = val[3].Data.ToString();
                                    P3Functions p3Functions = new P3Functions();
                                    // A sub id of 0 is replaced by one that P3Functions derives
                                    // from the manufacturer, the device type, the bus type, the
                                    // measurement type and the context.
                                    if (this.subDeviceTypeId == "0")
                                        this.subDeviceTypeId = p3Functions.GetSubDeviceTypeForBusId(this.fieldBusManufacturerId, this.fieldBusDeviceType, this.busType, this.measType, this.context);
                                    // Slots 4, 5 and 3 are decoded in turn, each time by reusing
                                    // val with a new one-element layout. Spare electronics is true
                                    // only when the byte is exactly 1.
                                    CommPacket.VvoStructElement[] spareElectronicsStruct = new CommPacket.VvoStructElement[1];
                                    spareElectronicsStruct[0] = new CommPacket.VvoStructElement("spareEl", "UBYTE");
                                    val = spareElectronicsStruct;
                                    this.comm.GetDataStructG3(4, ref val);
                                    this.vvoIdent.SpareElectronics = val[0].GetDataByte == (byte)1;
                                    CommPacket.VvoStructElement[] deviceNameStruct = new CommPacket.VvoStructElement[1];
                                    // The name and the tag are both read as 20-character ASCII
                                    // fields.
                                    deviceNameStruct[0] = new CommPacket.VvoStructElement("name", "ASCII", 20);
                                    val = deviceNameStruct;
                                    this.comm.GetDataStructG3(5, ref val);
                                    this.deviceName = val[0].Data.ToString();
                                    CommPacket.VvoStructElement[] tagStruct = new CommPacket.VvoStructElement[1];
                                    tagStruct[0] = new CommPacket.VvoStructElement("name", "ASCII", 20);
                                    val = tagStruct;
                                    this.comm.GetDataStructG3(3, ref val);
                                    string tag = val[0].Data.ToString();
                                    // On this path the VVO type id is the device type number from
                                    // slot 1, not a value taken from a mapping.
                                    this.vvoIdent.DeviceTypeID = this.deviceTypeNo;
                                    this.vvoIdent.DeviceName = this.deviceName;
                                    this.vvoIdent.DtmTypeID = this.subDeviceTypeId;
                                    this.vvoIdent.ManufacturerIdentificationCode = this.fieldBusManufacturerId;
                                    this.vvoIdent.SerialNumber = this.serialnumber;
                                    this.vvoIdent.Tag = tag;
                                    this.vvoIdent.BusType = this.busType;
                                    // HART requests one more G3 parameter to learn the short
                                    // address before command 0 is sent.
                                    if (this.busSelect == "HART")
                                    {
                                        this.hartIdent.SubDeviceType = this.subDeviceTypeId;
                                        this.hartIdent.SerialNumber = this.serialnumber;
                                        this.hartIdent.ShortTag = tag;
                                        this.hartIdent.SpareElectronics = this.vvoIdent.SpareElectronics;
                                        this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        this.comm.AddParameterG3(1, 60007);
                                        this.state = CommJobHwScan.States.waitingStepHart_P3;
                                    }
                                    // PB requests six G3 parameters, which waitingStepPb_P3 reads
                                    // back by slot. The type id is the device type in hex, so 4660
                                    // gives 1234.
                                    if (this.busSelect == "PB")
                                    {
                                        this.pbIdent.SerialNumber = this.serialnumber;
                                        this.pbIdent.SubDeviceType = this.subDeviceTypeId;
                                        this.pbIdent.TypeID = String.Format("{0:X}", this.fieldBusDeviceType);
                                        this.pbIdent.Device_man_id = this.fieldBusManufacturerId.ToString();
                                        this.pbIdent.Tag = tag;
                                        this.pbIdent.SpareElectronics = this.vvoIdent.SpareElectronics;
                                        this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                        this.comm.AddParameterG3(1, 16384);
                                        this.comm.AddParameterG3(2, 16418);
                                        this.comm.AddParameterG3(3, 16395);
                                        this.comm.AddParameterG3(4, 49152);
                                        this.comm.AddParameterG3(5, 16393);
                                        this.comm.AddParameterG3(6, 16392);
                                        this.state = CommJobHwScan.States.waitingStepPb_P3;
                                    }
                                    // VVO and FF need no further request, so the scan succeeds
                                    // here.
                                    if (this.busSelect == "VVO" || this.busSelect == "FF")
                                    {
                                        this.state = CommJobHwScan.States.done;
                                        this.Success = true;
                                    }
                                    // Set for every busSelect so the next state runs in this call.
                                    // The break leaves the switch and skips the error handling
                                    // below.
                                    processing = true;
                                    break;
                                }
                                // Reached only when the status was not 0. On this path the failed
                                // packet is released before the job ends.
                                if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                {
                                    this.lastError = "E" + this.comm.GetParameterStatus(1).ToString();
                                    this.Success = false;
                                }
                                else
                                {
                                    this.lastError = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
                                    this.Success = false;
                                }
                                this.comm.Release();
                                this.state = CommJobHwScan.States.done;
                                this.jobDone = true;
                                break;
                            }
                            break;
                        }

                    case States.waitingStepHart_P3:
                        // Polls the request for the HART address that was built in
                        // waitingStep1_P3.
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                var dataStruct = new CommPacket.VvoStructElement[] {
                                        new CommPacket.VvoStructElement("address", "UBYTE"),
                                        new CommPacket.VvoStructElement("currentMode", "UBYTE")
                                    };
                                // The reply layout is two bytes, and the first byte becomes the
                                // short address of both the HART record and the VVO record.
                                comm.GetDataStructG3(1, ref dataStruct);
                                hartIdent.ShortAddress = dataStruct[0].GetDataByte;
                                vvoIdent.Address = dataStruct[0].GetDataByte;
                                // processing is not set, so command 0 starts on the next call.
                                state = States.initHartCmd0;
                            }
                            else
                            {
                                // Same error text rule as the other steps: parameter 1 status for
                                // a device error, otherwise the comm status and the error text.
                                if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                {
                                    this.lastError = "E" + comm.GetParameterStatus(1).ToString();
                                    Success = false;
                                }
                                else
                                {
                                    lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                    Success = false;
                                }
                                comm.Release();
                                state = States.done;
                                jobDone = true;
                            }
                        }
                        break;

                    case States.waitingStepPb_P3:
                        // Polls the six PB parameters requested in waitingStep1_P3.
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), this.jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                // Layout of slot 1. Only the last element, the profile revision,
                                // is stored.
                                var dataStruct = new CommPacket.VvoStructElement[] {
                                        new CommPacket.VvoStructElement("Reserved", "UBYTE"),
                                        new CommPacket.VvoStructElement("BlockObject", "UBYTE"),
                                        new CommPacket.VvoStructElement("ParentClass", "UBYTE"),
                                        new CommPacket.VvoStructElement("Class", "UBYTE"),
                                        new CommPacket.VvoStructElement("DevRev", "UWORD"),
                                        new CommPacket.VvoStructElement("DevRevComp", "UWORD"),
                                        new CommPacket.VvoStructElement("DDRevision", "UWORD"),
                                        new CommPacket.VvoStructElement("Profile", "UWORD"),
                                        new CommPacket.VvoStructElement("ProfileRevision", "UWORD")
                                    };
                                comm.GetDataStructG3(1, ref dataStruct);
                                // Each of the following slots is decoded with its own layout into
                                // one PB field: address, device id, profile-specific type,
                                // hardware revision and software revision.
                                pbIdent.ProfileRevisionPA = dataStruct[8].GetDataUInt16.ToString();
                                dataStruct = new CommPacket.VvoStructElement[] {
                                        new CommPacket.VvoStructElement("Address", "UBYTE"),
                                    };
                                comm.GetDataStructG3(2, ref dataStruct);
                                pbIdent.Address = dataStruct[0].GetDataByte;
                                dataStruct = new CommPacket.VvoStructElement[] {
                                        new CommPacket.VvoStructElement("DeviceID", "ASCII")
                                    };
                                comm.GetDataStructG3(3, ref dataStruct);
                                pbIdent.Device_id = dataStruct[0].Data.ToString();
                                dataStruct = new CommPacket.VvoStructElement[] {
                                        new CommPacket.VvoStructElement("Rev", "UBYTE"),
                                        new CommPacket.VvoStructElement("Obj", "UBYTE"),
                                        new CommPacket.VvoStructElement("Parent_Class", "UWORD")
                                    };
                                comm.GetDataStructG3(4, ref dataStruct);
                                // Only the third element, a 16-bit value, is kept from slot 4, as
                                // decimal text.
                                pbIdent.ProfileSpecificTypePA = dataStruct[2].GetDataUInt16.ToString();
                                dataStruct = new CommPacket.VvoStructElement[] {
                                        new CommPacket.VvoStructElement("Rev", "UWORD")
                                    };
                                comm.GetDataStructG3(5, ref dataStruct);
                                pbIdent.HardwareRevisionPA = dataStruct[0].GetDataUInt16.ToString();
                                dataStruct = new CommPacket.VvoStructElement[] {
                                        new CommPacket.VvoStructElement("Rev", "UWORD")
                                    };
                                comm.GetDataStructG3(6, ref dataStruct);
                                pbIdent.SoftwareRevisionPA = dataStruct[0].GetDataUInt16.ToString();
                                // jobDone waits for the done state on the next call, because
                                // processing is not set.
                                Success = true;
                                state = States.done;
                            }
                            else
                            {
                                if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                {
                                    this.lastError = "E" + comm.GetParameterStatus(1).ToString();
                                    Success = false;
                                }
                                else
                                {
                                    this.lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                    Success = false;
                                }
                                comm.Release();
                                state = States.done;
                                jobDone = true;
                            }
                        }
                        break;

                    case States.initHartCmd0:
                        {
                            // Command 0 goes through a separate HART channel rather than a
                            // CommPacket. Its reply is polled from the next call on.
                            commHart = commServer.NewHartCommunication(0);
                            state = States.waitingHartCmd0;
                        }
                        break;

                    case States.waitingHartCmd0:
                        {
                            // Polled like comm, so the job stays in this state until a reply
                            // arrives.
                            if (commHart.PollAsync())
                            {
                                commStatus = commHart.GetCommStatus();

                                // Any status whose value does not exceed VVOErrorCode counts as a
                                // reply whose bytes can be checked. A higher status fails with
                                // text 10115.
                                if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                {
                                    var data = commHart.GetDataArray();
                                    // Bytes 1 to 11 are read below, so a reply needs at least 12
                                    // bytes and a first byte of 0xFE. Anything else fails with the
                                    // same text.
                                    if (data.Length < 12)
                                    {
                                        lastError = dictionary.Text("10115");
                                        Success = false;
                                    }
                                    else if (data[0] != 0xFE)
                                    {
                                        lastError = dictionary.Text("10115");
                                        Success = false;
                                    }
                                    else
                                    {
                                        // Bytes 9 to 11 form a big-endian 24-bit id: bytes 0x01,
                                        // 0x02 and 0x03 give 65536 + 512 + 3 = 66051.
                                        int devId = data[9] * 65536 + data[10] * 256 + data[11];
                                        // The type and the manufacturer from the reply replace the
                                        // values that were set from earlier steps.
                                        hartIdent.DeviceTypeID = data[2];
                                        hartIdent.ManufacturerIdentificationCode = data[1];
                                        hartIdent.DeviceID = devId;
                                        hartIdent.UniversalCommandRevisionLevel = data[4];
                                        hartIdent.DeviceCommandRevisionLevel = data[5];
                                        hartIdent.SoftwareRevision = data[6].ToString();
                                        // The top five bits give the major part and the low three
                                        // bits the minor part: a byte of 0x2B gives (40 >> 3) = 5
                                        // and 3, so 5.3.
                                        hartIdent.HardwareRevision = ((data[7] & 0xf8) >> 3).ToString() + "." + (data[7] & 0x07).ToString();
                                        hartIdent.DeviceFlag = data[8];
                                        Success = true;
                                    }
                                }
                                else
                                {
                                    lastError = dictionary.Text("10115");
                                    Success = false;
                                }
                                // The state moves to done on both outcomes. jobDone is set by that
                                // state on the next call.
                                state = States.done;
                            }
                        }
                        break;

                    case States.done:
                        {
                            // Sets jobDone for paths that reached done without setting it. It runs
                            // either in this loop or on the next call.
                            jobDone = true;
                        }
                        break;

                    default:
                        break;
                }
            } while (processing);
        }

        /// <summary>
        /// Frees only the packet of the latest request, if one was created.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
            
        }

        /// <summary>
        /// This job passes no extra data with its result.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            res.SpecificData = null;
        }

        /// <summary>
        /// Returns the record for busSelect only after a successful scan. An FF scan or any failed
        /// scan returns null, and callers must cast the object to the matching record type.
        /// </summary>
        public object GetScanResult()
        {
            if (Success)
            {
                if(busSelect == "VVO")
                    return vvoIdent;

                if (busSelect == "HART")
                    return hartIdent;

                if (busSelect == "PB")
                    return pbIdent;

                if (busSelect == "FF")
                { }
            }
            return null;
        }

        /// <summary>
        /// Reports the bus chosen during the scan, or VVO if no connection check changed it. It
        /// tells a caller which record type GetScanResult returns.
        /// </summary>
        public string ScannedBusType
        {
            get { return busSelect; }
        }
    }
}
