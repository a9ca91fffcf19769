/*
 * Identifies a connected field device through a state machine that the job framework advances by
 * calling doJob repeatedly. The first probe is chosen from the expected DTM type id. The device's
 * reply then routes the job down one of three paths: a P2 path, a P3 path that reads structured
 * summaries, or a met-style path for the Met6xx and Prad6x measuring types. Each state polls the
 * one CommPacket held in comm and, once it completes, copies the answers into the private fields
 * and queues the next packet. After jobDone is set, GetSpecificData and GetOnlineInfoResult read
 * those fields, and Release frees the packet still held.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// Identifies a device from the type number and creates and type string
  ///
  /// some input parameter: typeString, measType, busType and typeRef
  /// some output parameter: serialNumber, firmwareVersion, deviceName, typeString (no change in function calls)
  /// </summary>
  public class CommJobDeviceIdent : CommJob
  {
    /// <summary>
    /// internal comm packet object
    /// </summary>
    private CommPacket comm = null;

    /// <summary>
    /// internal comm status
    /// </summary>
    private int commStatus = 0;

    /// <summary>
    /// serial number of device
    /// </summary>
    private string serialnumber = null;

    /// <summary>
    /// device name
    /// </summary>
    private string deviceName = "";

    /// <summary>
    /// device type number
    /// </summary>
    private string deviceTypeNo = null;

    /// <summary>
    /// measuring type
    /// </summary>
    private string measType = null;

    /// <summary>
    /// bus type
    /// </summary>
    private string busType = null;

    /// <summary>
    /// sub device type ID
    /// </summary>
    private string subDeviceTypeId = "";

    /// <summary>
    /// version of devices firmware
    /// </summary>
    private int firmwareVersion = 0;

    /// <summary>
    /// version of devices firmware (boot part)
    /// </summary>
    private int firmwareVersionBoot = 0;

    /// <summary>
    /// workflow state
    /// </summary>
    private States state = States.notStarted;

    /// <summary>
    /// expected DTM sub device type --- used for VEGACAL Expert
    /// </summary>
    private string expectedDtmTypeId = null;

    /// <summary>
    /// WHG (german) approved device
    /// </summary>
    private int whgDevice = 0;

    /// <summary>
    /// field bus address of device
    /// </summary>
    private int fieldBusAddress = 0;

    /// <summary>
    /// field bus manufacturer id
    /// </summary>
    private int fieldBusManufacturerId = 0;

    /// <summary>
    /// field bus device type
    /// </summary>
    private int fieldBusDeviceType = 0;
    /// <summary>
    /// Filled only on the P2 path for Hart devices, from slot 3 of the third packet. It is passed
    /// out unchanged by GetSpecificData and compared with "2" when the sub device id is rebuilt.
    /// </summary>
    private string hartOn = "";

    /// <summary>
    /// Supplies FunctionNameSpace for the WHG check on the met path and DtmPath for the VVO3
    /// parameter version lookup. It is also handed to the P3 sub device lookup when the device
    /// reports id "0".
    /// </summary>
    private DtmContext context = null;

    /// <summary>
    /// Starts as Undefined. On P2 and 1391 devices it comes from a mapping of a read value plus
    /// silDevice. On P3 it is a direct cast of a device byte. On 820/821 devices it becomes Sil
    /// only when the disable pin reads 1.
    /// </summary>
    private DtmContext.DeviceLockStates silState = DtmContext.DeviceLockStates.Undefined;
    /// <summary>
    /// Set from a device read on the proTrac, P3 and 1391 paths and left at 0 otherwise. The P2 and
    /// met lock state mappings take it as their second argument.
    /// </summary>
    private int silDevice = 0;
    /// <summary>
    /// Counts successful unlock writes. It is never reset inside the job, so a restart through
    /// notStarted keeps the count. After three writes, a SoftwareLocked reading is accepted as the
    /// final state.
    /// </summary>
    private int retryCnt = 0;

    /// <summary>
    /// Set to "P2" or "P3" by the first probe. The met path leaves it empty.
    /// </summary>
    private string plattform = "";

    /// <summary>
    /// Becomes 1 on P2 when the device type number is "60", or takes the byte read on P3.
    /// GetOnlineInfoResult treats only the value 1 as spare electronics.
    /// </summary>
    private byte spareElectronics = 0;

    /// <summary>
    /// Set when the P2 or met boot check matches, or when the P3 device state equals the boot
    /// constant. In each of these cases the job stops before reading serial number and version.
    /// </summary>
    private bool runningBootPart = false;

    /// <summary>
    /// Set only when the first probe returns an answer that one of the P2, P3 or met branches
    /// recognises. Comm errors and unrecognised replies leave it false.
    /// </summary>
    private bool deviceConnected = false;

    /// <summary>
    /// Stays 1 unless the P3 normal-part path computes it from firmware version, sub id and SIL
    /// flag.
    /// </summary>
    private int vvo3ParameterVersion = 1;

    // device locked by simulation switch
    private bool simulationLocked = false;

    /// <summary>
    /// Read only from the P3 identification summary. The P2 and met paths report 0.
    /// </summary>
    private ushort deviceRevision = 0;

    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="initData">comm. data</param>
    /// <param name="commServer">comm. srv object</param>
    /// <param name="dictionary">text dictionary</param>
    /// <param name="expectedDtmTypeId"></param>
    /// <param name="context"></param>
    public CommJobDeviceIdent(
      JobRequestData initData, NetCommWrapper commServer,
      DtmContext context, TextProvider dictionary,
      string expectedDtmTypeId)
      : base(initData, commServer, dictionary)
    {
      // The job type is passed with every progress query, so this job's progress is looked up
      // under the ident entries.
      jobType = JobTypes.ident;
      this.state = States.notStarted;
      this.deviceName = "";
      this.subDeviceTypeId = "";
      // These resets mirror the field initialisers. busType and measType are set to "" rather than
      // null so that GetOnlineInfoResult skips its int.Parse calls when a path never fills them.
      // deviceTypeNo and serialnumber remain null until read.
      this.plattform = "";

      this.expectedDtmTypeId = expectedDtmTypeId;

      this.whgDevice = 0;

      this.fieldBusAddress = 0;
      this.context = context;
      this.hartOn = "";
      this.silState = DtmContext.DeviceLockStates.Undefined;
      this.silDevice = 0;
      this.retryCnt = 0;
      this.spareElectronics = 0;

      this.runningBootPart = false;

      this.deviceConnected = false;

      this.vvo3ParameterVersion = 1;

      this.simulationLocked = false;

      this.busType = "";
      this.measType = "";
    }

    /// <summary>
    /// Executes the "device ident job" (doJob) step by step
    /// !!! Do not change to private or static, it must be overridden by derived classes!
    /// </summary>
    protected override void doJob()
    {
      // Cases that queue a new packet, or that can finish without waiting, set doItAgain so the
      // loop runs the next state in the same call. A case whose PollAsync returns false leaves it
      // false, so the method returns and the framework calls again later.
      bool doItAgain = false;

      // Cancellation is checked only on entry. A pending packet is not polled again; the job
      // simply ends as failed with "Canceled".
      if (this.releaseRequest == true)
      { // job has been interrupted/canceled
        this.state = States.done;
        this.lastError = "Canceled";
        this.Success = false;
        this.jobDone = true;
      }
      else
        do
        {
          doItAgain = false;
          switch (this.state)
          {
            case States.notStarted:
              // Sets up two progress steps of 50 each under an end percentage of 10. They are
              // keyed 1 and 2, which match the state numbers of the first two P2 waiting states.
              this.progressData.EndPerc = 10;
              this.progressData.AddStep(1, 50, this.dictionary.Text("4214") + ".");
              this.progressData.AddStep(2, 50, this.dictionary.Text("4214") + "..");

              // The first probe is an upload. Met6xx and Prad6x devices are asked for ProductCode
              // with an empty index and go straight to the met path. Every other type reads
              // parameter 93 at index "0" and is routed by the value that comes back.
              this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
              ZalvarenSubDeviceId metId = new ZalvarenSubDeviceId(expectedDtmTypeId);
              switch (metId.MeasType)
              {
                case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
                case ZalvarenSubDeviceId.MeasuringTypes.Prad6x:
                  this.comm.AddParameter(1, (ushort)P2GenericVariables.ProductCode, false, CommJob.IndexBytes(""));
                  this.state = States.waitingStepMet1;

                  break;
                default:
                  this.comm.AddParameter(1, 93, false, CommJob.IndexBytes("0"));
                  this.state = States.waitingStepPlics1;

                  break;
              }
              // Loops at once so the probe starts polling within this same call.
              doItAgain = true;

              break;
            case States.waitingStepPlics1:
              // Progress is keyed by the numeric state value combined with the packet's own
              // progress.
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);

              // PollAsync returning false means the packet is still in flight. The state is then
              // kept and nothing else runs until the next call.
              if (this.comm.PollAsync())
              {
                bool success = true;

                this.commStatus = comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // The reply decides the path. "65535" queues the P3 summary read, "20" or "0"
                  // queues the P2 batch, and any other value falls through to the unknown-device
                  // error below. For example, a reply of "0" builds six generic reads plus the
                  // version reads.
                  if (this.comm.GetDataString(1) == "65535")
                  {
                    // this is a zalvarenP3 cluster device - get identification by using dictionary
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameterG3(1, (ushort)P3Variables.DeviceIdentificationSummaryP3);
                    this.plattform = "P3";
                    this.deviceConnected = true;
                    this.state = States.waitingIdentG3;
                    // Clearing the local flag marks the reply as handled, which skips the
                    // unknown-device error that follows.
                    success = false;
                  }
                  else if (this.comm.GetDataString(1) == "20" ||
                    this.comm.GetDataString(1) == "0")
                  {
                    // this is a zalvarenP2 cluster device

                    this.comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                    // The slot numbers are the keys that waitingStepPlics2 later passes to
                    // GetDataString and GetDataInt. Renumbering any AddParameter here needs the
                    // matching change in that state.
                    this.comm.AddParameter(1, (ushort)P2GenericVariables.SerialNumber, true, CommJob.IndexBytes("0,0"));
                    this.comm.AddParameter(2, (ushort)P2GenericVariables.DeviceName, true, CommJob.IndexBytes("0,0"));
                    this.comm.AddParameter(3, (ushort)P2GenericVariables.DeviceType, true, CommJob.IndexBytes(""));
                    this.comm.AddParameter(4, (ushort)P2GenericVariables.Booting, true, CommJob.IndexBytes("0"));
                    this.comm.AddParameter(5, (ushort)P2GenericVariables.Booting, true, CommJob.IndexBytes("1"));
                    this.comm.AddParameter(6, (ushort)P2GenericVariables.Booting, true, CommJob.IndexBytes("6"));

                    metId = new ZalvarenSubDeviceId(expectedDtmTypeId);
                    // proTrac devices get four version bytes in slots 7–10. Other devices get
                    // three software bytes in slots 7–9 and three boot bytes in slots 11–13, and
                    // slot 10 stays unused for them.
                    if (metId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                    {
                      this.comm.AddParameter(7, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,0"));
                      this.comm.AddParameter(8, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,1"));
                      this.comm.AddParameter(9, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,2"));
                      this.comm.AddParameter(10, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,3"));
                    }
                    else
                    {
                      this.comm.AddParameter(7, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,0"));
                      this.comm.AddParameter(8, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,1"));
                      this.comm.AddParameter(9, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,2"));
                      this.comm.AddParameter(11, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("0,0"));
                      this.comm.AddParameter(12, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("0,1"));
                      this.comm.AddParameter(13, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("0,2"));
                    }
                    
                    this.plattform = "P2";
                    this.deviceConnected = true;
                    this.state = States.waitingStepPlics2;
                    success = false;
                  }

                  // Only an unrecognised probe answer reaches this branch. It ends the job with
                  // dictionary text 3338, and deviceConnected stays false.
                  if (success)
                  { // this is ether a CANPT, VEGAMET or something like that
                    // don't care -- use the dictionary functions later

                    this.lastError = this.dictionary.Text("3338");
                    this.Success = false;
                    this.jobDone = true;
                    this.state = States.done;
                  }


                  // Set even after the failure above. The loop then runs the done case once, which
                  // sets jobDone again and lets the loop end.
                  doItAgain = true;
                } // if status == COMM_OK
                else
                {  // status != COMM_OK
                  // Every failure branch in this method uses the same rule: a VVOErrorCode status
                  // gives dictionary text 4217, and any other status asks the packet for its error
                  // text through CommErrorDescription.
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.jobDone = true;
                  this.state = States.done;
                }
              }
              break;
            case States.waitingStepPlics2:
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                // Boot check: if slot 1 is OK and reads "36", the job stops as a success without
                // serial number or version. It reads only the device name, and only when slot 3
                // itself is OK. The break leaves the switch with doItAgain false, so the call
                // ends.
                if (this.comm.GetParameterStatus(1) == (int)NetCommWrapper.VVOCommState.OK && this.comm.GetDataString(1) == "36")
                {
                  this.runningBootPart = true;

                  // read device name
                  if (this.comm.GetParameterStatus(3) == (int)NetCommWrapper.VVOCommState.OK)
                    this.deviceName = this.comm.GetDataString(3);

                  this.Success = true;

                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                  break;
                }

                // The whole-packet status is checked only after the boot check, so a boot device
                // answers even if other slots failed.
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // this is a Plics P2 device
                  this.serialnumber = this.comm.GetDataString(2);
                  this.deviceName = this.comm.GetDataString(3);
                  this.deviceTypeNo = this.comm.GetDataString(4);
                  this.measType = this.comm.GetDataString(5);
                  this.busType = this.comm.GetDataString(6);
                  
                  // Example: a type number of "60" gives spareElectronics 1, and anything else,
                  // including null, gives 0.
                  if (this.deviceTypeNo == "60")
                    this.spareElectronics = 1;
                  else
                    this.spareElectronics = 0;

                  metId = new ZalvarenSubDeviceId(expectedDtmTypeId);
                  DeviceVersionInfo deviceVersion;
                  // For proTrac, slots 7 and 8 both reading 1 shifts the bytes. For example, 1,1,5
                  // becomes the version 1,0,1,5. Any other combination is passed as the four bytes
                  // read.
                  if (metId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                  {
                    if (comm.GetDataInt(7) == 1 && comm.GetDataInt(8) == 1)
                      deviceVersion = new DeviceVersionInfo((byte)comm.GetDataInt(7), (byte)0, (byte)comm.GetDataInt(8), (byte)comm.GetDataInt(9));
                    else
                      deviceVersion = new DeviceVersionInfo((byte)comm.GetDataInt(7), (byte)comm.GetDataInt(8), (byte)comm.GetDataInt(9), (byte)comm.GetDataInt(10));
                    
                    this.firmwareVersion = deviceVersion.Composite;
                  }
                  else
                  {
                    // Only this non-proTrac branch fills firmwareVersionBoot. proTrac devices
                    // report it as 0.
                    deviceVersion = new DeviceVersionInfo((byte)comm.GetDataInt(7), (byte)comm.GetDataInt(8), (byte)comm.GetDataInt(9)); // software
                    this.firmwareVersion = deviceVersion.Composite;

                    deviceVersion = new DeviceVersionInfo((byte)comm.GetDataInt(11), (byte)comm.GetDataInt(12), (byte)comm.GetDataInt(13));  // boot software
                    this.firmwareVersionBoot = deviceVersion.Composite;
                  }
                  

                  // The sub device id is built from the three strings just read. It may be rebuilt
                  // in waitingStepPlics3 once the Hart setting is known.
                  ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(this.deviceTypeNo, this.busType, this.measType);

                  this.subDeviceTypeId = deviceId.SubId;

                  this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);


                  // Slot 1 reads HartOnOff at an index that depends on the bus: "1,1" for Hart,
                  // "2,1" for pb and "5,1" for ff. waitingStepPlics3 stores its integer value as
                  // the field bus address.
                  if (deviceId.IsHartDevice())
                  {
                    // in case of hart device do not care about the sensor -- only identify device (as Hart slave address with Hart protocol rev. 6)
                    this.comm.AddParameter(1, (ushort)P2GenericVariables.HartOnOff, true, CommJob.IndexBytes("1,1"));
                  }

                  if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                    this.comm.AddParameter(1, (ushort)P2GenericVariables.HartOnOff, true, CommJob.IndexBytes("2,1"));

                  if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                    this.comm.AddParameter(1, (ushort)P2GenericVariables.HartOnOff, true, CommJob.IndexBytes("5,1"));

                  // Get field bus address
                  if (metId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                  {
                    this.comm.AddParameter(2, (ushort)P2Variables.MeasSysConfig, true, CommJob.IndexBytes("4,0,0"));
                    this.comm.AddParameter(3, (ushort)P2Variables.CableVariaDescr, true, CommJob.IndexBytes("0"));
                  }
                  else
                  {
                    this.comm.AddParameter(2, (ushort)P2Variables.MeasSysConfig, true, CommJob.IndexBytes("0,0,0"));

                    // Get Whg device - only for Hart interface
                    if (deviceId.IsHartDevice())
                      this.comm.AddParameter(3, (ushort)P2GenericVariables.Booting, true, CommJob.IndexBytes("8"));
                  }


                  // Slot 4 carries the field bus manufacturer id. waitingStepPlics3 tolerates an
                  // invalid-index error on this slot alone.
                  this.comm.AddParameter(4, (ushort)P2Variables.MeasProcessConfigParamDsSucc, true, CommJob.IndexBytes("1,0,0"));


                  // Loops at once so the third packet starts polling in this call.
                  this.state = States.waitingStepPlics3;

                  doItAgain = true;
                }
                else if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                {
                  this.lastError = this.dictionary.Text("4217");
                  this.jobDone = true;
                  this.Success = false;
                }
                else if (this.retryManager.RetryCheck(this.comm))
                {
                  this.state = States.notStarted;
                }
                else
                {
                  this.lastError = this.CommErrorDescription();
                  this.jobDone = true;
                  this.Success = false;
                }
              }

              break;

            case States.waitingStepPlics3:
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                // A VVOErrorCode status still counts as success when slot 4 reports an invalid
                // index. A device without the manufacturer parameter is then identified, and the
                // default ids below are used because slot 4 is not OK.
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK
                  || (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode
                    && comm.GetParameterStatus(4) == NetCommWrapper.Status.ps_Er_InvIndex))
                {
                  this.fieldBusAddress = this.comm.GetDataInt(1);

                  // Rebuilt from the stored strings, because this state runs in a later call than
                  // the one that created the earlier local.
                  ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(this.deviceTypeNo, this.busType, this.measType);
                  if (deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                  {
                    // there is no WHG flag in this case
                    this.silDevice = comm.GetDataInt(2);
                    ProTracFunctions protrac = new ProTracFunctions();
                    // Maps the raw lock value together with the SIL flag to the shared lock state
                    // enum. waitingP2SilState reads both values again and overwrites this result.
                    this.silState = protrac.MappingDeviceLockStatesToP3(comm.GetDataInt(3), silDevice);
                  }
                  else
                  {
                    // at this point HART status comes from OLD metHartMapping way (before firmware 1.74
                    // can be overwritten at a later stage when /30s mark is read, but nevertheless I need a resolution
                    // for a subId that tells whether the method should open Hart PA or Ff ....
                    this.whgDevice = comm.GetDataInt(2);
                    if (deviceId.IsHartDevice())
                    {
                      this.hartOn = this.comm.GetDataString(3); // 0 = no hart, 2 = Hart, 3 = Hart + PREM
                      // The Hart flag passed in is true only for "2". A value of "3" therefore
                      // rebuilds the id with the flag false, and subDeviceTypeId is replaced in
                      // both cases.
                      deviceId = new ZalvarenSubDeviceId(this.deviceTypeNo, this.busType, this.measType, hartOn == "2");
                      this.subDeviceTypeId = deviceId.SubId;
                    }
                  }

                  // get field bus manufactoring id
                  if (this.comm.GetParameterStatus(4) == (int)NetCommWrapper.VVOCommState.OK)
                    this.fieldBusManufacturerId = this.comm.GetDataInt(4);
                  else
                  {
                    if (deviceId.IsHartDevice())
                      this.fieldBusManufacturerId = (int)ZalvarenSubDeviceId.FieldBusManufId.Hart;

                    if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                      this.fieldBusManufacturerId = (int)ZalvarenSubDeviceId.FieldBusManufId.Hart;

                    if (deviceId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                      this.fieldBusManufacturerId = (int)ZalvarenSubDeviceId.FieldBusManufId.FfGS;
                  }

                  // for sil systems (Sil_frozen)
                  if (deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                  {
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    this.comm.AddParameter(1, (ushort)P2Variables.MeasSysConfig, true, CommJob.IndexBytes("4"));
                    this.state = States.waitingP2Sil;

                    doItAgain = true;
                    break;
                  }

                  // Non-proTrac P2 identification ends here as a success. The shared tail below
                  // releases the packet and marks the job done.
                  this.Success = true;
                  this.lastError = string.Empty;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.jobDone = true;
                  this.Success = false;
                }

                // This tail runs both for a successful non-proTrac device and for every failure in
                // this state.
                this.comm.Release();
                this.state = States.done;
                this.jobDone = true;
              }
              break;
            case States.waitingP2Sil:
              // The SIL states use fixed progress steps (8 here) rather than their own state
              // numbers.
              this.progress = this.progressData.GetProgressInfo(8, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // Stores the SIL flag first because the lock state mapping in the next state
                  // needs it.
                  this.silDevice = comm.GetDataInt(1);
                  comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                  comm.AddParameter(1, (ushort)P2Variables.CableVariaDescr, true, CommJob.IndexBytes("0"));
                  this.state = States.waitingP2SilState;

                  doItAgain = true;
                  break;
                }

                // A VVOErrorCode here still ends the job as a success with no error text, keeping
                // whatever lock state waitingStepPlics3 produced. Any other comm failure fails the
                // job.
                if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                  this.Success = true;
                else
                {
                  this.lastError = this.CommErrorDescription();
                  this.Success = false;
                }

                comm.Release();
                this.state = States.done;
                this.jobDone = true;
              }
              break;
            case States.waitingP2SilState:
              this.progress = this.progressData.GetProgressInfo(8, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  ProTracFunctions protrac = new ProTracFunctions();
                  // A SoftwareLocked result while retryCnt is below 3 queues a download that
                  // writes "1" to CableVariaDescr at index "1". No loop is requested, so the write
                  // is polled on the next call.
                  this.silState = protrac.MappingDeviceLockStatesToP3(comm.GetDataInt(1), silDevice);
                  if (this.silState == DtmContext.DeviceLockStates.SoftwareLocked && retryCnt < 3)
                  {
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                    this.comm.AddParameter(1, (ushort)P2Variables.CableVariaDescr, true, CommJob.IndexBytes("1"));
                    this.comm.SetData(1, "1");
                    this.state = States.setSilStateP2;
                  }
                  else
                  {
                    // Any other mapped state, or SoftwareLocked after three writes, is final and
                    // ends as a success.
                    this.comm.Release();
                    this.state = States.done;
                    this.Success = true;
                    this.jobDone = true;
                  }
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;
            case States.setSilStateP2:
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // A completed write restarts the identification and increments the counter.
                  // Trace: counts 0, 1 and 2 each trigger a write, and on the fourth reading the
                  // count is 3, so SoftwareLocked is accepted. That makes at most three writes and
                  // four reads.
                  this.state = States.notStarted;
                  retryCnt++;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;
            // P3 path: decodes the identification summary and resolves the index of the
            // type-specific identification structure.
            case States.waitingIdentG3:
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // get man, type, silId, measPrinc, sn
                  CommPacket.VvoStructElement[] input = new CommPacket.VvoStructElement[7];

                  // The element order and type strings define how GetDataStructG3 splits the
                  // reply. They have to follow the device's structure layout field by field.
                  input[0] = new CommPacket.VvoStructElement("man", "ULONG");
                  input[1] = new CommPacket.VvoStructElement("typ", "ULONG");
                  input[2] = new CommPacket.VvoStructElement("bustyp", "UBYTE");
                  input[3] = new CommPacket.VvoStructElement("messpr", "UBYTE");
                  input[4] = new CommPacket.VvoStructElement("snr", "ULONG");
                  input[5] = new CommPacket.VvoStructElement("id", "ULONG");
                  input[6] = new CommPacket.VvoStructElement("deviceRevision", "UWORD");

                  comm.GetDataStructG3(1, ref input);

                  // The same "typ" value serves as both the field bus device type and the device
                  // type number. The bus type and measuring principle stay as decimal strings,
                  // which GetOnlineInfoResult later passes to int.Parse.
                  fieldBusManufacturerId = DtmMethodsBase.IntParse(input[0].Data.ToString());
                  fieldBusDeviceType = DtmMethodsBase.IntParse(input[1].Data.ToString());

                  serialnumber = input[4].Data.ToString();

                  deviceTypeNo = input[1].Data.ToString();
                  busType = input[2].Data.ToString();
                  subDeviceTypeId = input[5].Data.ToString();
                  measType = input[3].Data.ToString();

                  deviceRevision = input[6].GetDataUInt16;


                  P3Functions p3 = new P3Functions();

                  // An id of "0" means the device gave no sub id, so one is derived from the
                  // manufacturer id, device type, bus type and measuring principle, using the
                  // context.
                  if (subDeviceTypeId == "0")
                  {
                    subDeviceTypeId = p3.GetSubDeviceTypeForBusId(fieldBusManufacturerId, fieldBusDeviceType,
                      busType, measType, this.context);
                  }


                  // An index of 0 means the sub id has no identification structure. The job then
                  // fails with the raw type number in the message.
                  int identIndexNo = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.identStruct, subDeviceTypeId);
                  if (identIndexNo == 0)
                  {
                    this.lastError = "Unknown Device Type: " + deviceTypeNo;
                    this.Success = false;
                    this.jobDone = true;
                    this.state = States.done;
                  }
                  else
                  {
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);

                    // min. approach: after ident we only need to read nami, devState and namurState, so we save one line of comm communication

                    this.comm.AddParameterG3(1, (ushort)identIndexNo);

                    this.state = States.initStepG3;
                  }
                  // Looping here either starts polling the identification packet or, in the
                  // unknown-type case, runs the done case and exits.
                  doItAgain = true;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;
            // Reads the NAMUR state, device state and detailed state. Only the device state is
            // used, to tell the boot part from the normal part.
            case States.initStepG3:
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // get namuri, devState, detState
                  CommPacket.VvoStructElement[] input = new CommPacket.VvoStructElement[3];

                  input[0] = new CommPacket.VvoStructElement("NamurState", "UBYTE");
                  input[1] = new CommPacket.VvoStructElement("DeviceState", "UWORD");
                  input[2] = new CommPacket.VvoStructElement("DetailedState", "ULONG");

                  comm.GetDataStructG3(1, ref input);

                  int devState = DtmMethodsBase.IntParse(input[1].Data.ToString());
                  // A device state equal to VVODEVPART_BOOT ends the job as a success. Version,
                  // SIL and name reads are skipped, so those fields stay at their defaults.
                  if (devState == P3Functions.VVODEVPART_BOOT)               
                  {
                    // running boot part! no more communication needed -- here comes the silent landing!
                    this.runningBootPart = true;
                    this.Success = true;

                    this.comm.Release();
                    this.state = States.done;
                    this.jobDone = true;
                  }
                  else
                  {
                    // running normal part - here comes the party...
                    this.runningBootPart = false;

                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);

                    // Slots 2–6 are decoded in this order by waitingStepG3. Slots 3 and 6 use
                    // indexes that depend on subDeviceTypeId. No loop is requested, so polling
                    // starts on the next call.
                    this.comm.AddParameterG3(2, (ushort)P3Variables.FirmwareVersionSummaryP3);
               
                    this.comm.AddParameterG3(3, (ushort)P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.devVar, subDeviceTypeId));
                    this.comm.AddParameterG3(4, (ushort)P3Variables.CheckDeviceStructPresentP3);
                    this.comm.AddParameterG3(5, (ushort)P3Variables.ProductTypePresent);
                    this.comm.AddParameterG3(6, (ushort)P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.devIdent, subDeviceTypeId));

                    this.state = States.waitingStepG3;
                  }
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;
            case States.waitingStepG3:
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {

                  // get devVersion
                  CommPacket.VvoStructElement[] input = new CommPacket.VvoStructElement[9];
                  // The whole version struct must be described so that later fields land
                  // correctly. Only the first four bytes (major, minor, release and customer) feed
                  // firmwareVersion.
                  input[0] = new CommPacket.VvoStructElement("major", "UBYTE");
                  input[1] = new CommPacket.VvoStructElement("minor", "UBYTE");
                  input[2] = new CommPacket.VvoStructElement("rel", "UBYTE");
                  input[3] = new CommPacket.VvoStructElement("customer", "UBYTE");
                  input[4] = new CommPacket.VvoStructElement("swVersion", "ULONG");

                  input[5] = new CommPacket.VvoStructElement("hwmajor", "UBYTE");
                  input[6] = new CommPacket.VvoStructElement("hwminor", "UBYTE");
                  input[7] = new CommPacket.VvoStructElement("hwrel", "UBYTE");
                  input[8] = new CommPacket.VvoStructElement("hwVersion", "ULONG");

                  comm.GetDataStructG3(2, ref input);

                  DeviceVersionInfo deviceVersion = new DeviceVersionInfo(input[0].GetDataByte, input[1].GetDataByte, input[2].GetDataByte, input[3].GetDataByte);
                  firmwareVersion = deviceVersion.Composite;

                  // get SIL state

                  input = new CommPacket.VvoStructElement[2];

                  input[0] = new CommPacket.VvoStructElement("Sil_Active", "UBYTE");
                  input[1] = new CommPacket.VvoStructElement("State", "UBYTE");

                  comm.GetDataStructG3(3, ref input);

                  // The lock state is a direct cast of the device byte. The device values must
                  // therefore line up with the numbering of DtmContext.DeviceLockStates.
                  silDevice = input[0].GetDataByte;
                  silState = (DtmContext.DeviceLockStates)input[1].GetDataByte;

                  // get spare elektronik

                  input = new CommPacket.VvoStructElement[1];

                  input[0] = new CommPacket.VvoStructElement("spareEl", "UBYTE");

                  comm.GetDataStructG3(4, ref input);

                  spareElectronics = input[0].GetDataByte;

                  // get device type
                  input = new CommPacket.VvoStructElement[1];
                  // The name field is read as fixed-length ASCII of 20.
                  input[0] = new CommPacket.VvoStructElement("name", "ASCII", 20);
                  comm.GetDataStructG3(5, ref input);
                  deviceName = input[0].Data.ToString();

                  // get Whg
                  input = new CommPacket.VvoStructElement[1];
                  input[0] = new CommPacket.VvoStructElement("WhgApproval", "UBYTE");
                  comm.GetDataStructG3(6, ref input);
                  whgDevice = input[0].GetDataByte;


                  P3Functions p3 = new P3Functions();
                  // Must follow the assignments of firmwareVersion and silDevice above, because
                  // both feed the parameter version lookup together with the sub id and the DTM
                  // path.
                  vvo3ParameterVersion = p3.GetVvo3ParameterVersion(firmwareVersion, this.subDeviceTypeId, silDevice, this.context.DtmPath);

                  // The packet is released, and the simulation-lock step runs in the same call.
                  this.comm.Release();
                  this.state = States.initSimuLockG3;
                  doItAgain = true;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;
            case States.initSimuLockG3:
              // Only ff devices have their block flags read. Every other bus type finishes here as
              // a success, and doItAgain then runs the done case.
              ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(subDeviceTypeId);
              if (subDevId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
              {
                this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                this.comm.AddParameterG3(1, (ushort)P3Parameters.BlockFlags_RB);
                this.state = States.waitingSimuLockG3;
              }
              else
              {
                this.Success = true;
                this.lastError = string.Empty;
                this.comm.Release();
                this.state = States.done;
                this.jobDone = true;
              }
              doItAgain = true;

              break;
            case States.waitingSimuLockG3:
              if (this.comm.PollAsync())
              {
                // The status is kept in a local, so commStatus keeps the OK value from
                // waitingStepG3. GetSpecificData checks that value, not this one.
                int simuLockStatus = this.comm.GetCommStatus();
                if (simuLockStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                    ZalvarenSubDeviceId simuDevId = new ZalvarenSubDeviceId(subDeviceTypeId);
                    if (simuDevId.BusType == ZalvarenSubDeviceId.BusTypes.ff)
                    {
                      // ask the simulation lock state
                      CommPacket.VvoStructElement[] input = new CommPacket.VvoStructElement[1];
                      input[0] = new CommPacket.VvoStructElement("RB_BlockErr", "UWORD");
                      comm.GetDataStructG3(1, ref input);
                      // Example: a block error word of 0x1000 gives simulationLocked false, and
                      // 0x0000 gives true. Other bits do not affect the result.
                      this.simulationLocked = (input[0].GetDataUInt16 & 0x1000) == 0; // bit 12 cleared: simulation mode locked
                    }

                  this.Success = true;
                  this.lastError = string.Empty;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;

            // Met path: the ProductCode answer is not inspected, and any OK status continues to
            // the generic reads.
            case States.waitingStepMet1:
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // this is a Metracon 11 device
                  this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                  // Slots 5 and 6 are not requested here, so waitingStepMet2 blanks the measuring
                  // and bus type strings instead of reading them.
                  this.comm.AddParameter(1, (ushort)P2GenericVariables.SerialNumber, true, CommJob.IndexBytes("0,0"));
                  this.comm.AddParameter(2, (ushort)P2GenericVariables.DeviceName, true, CommJob.IndexBytes("0,0"));
                  this.comm.AddParameter(3, (ushort)P2GenericVariables.DeviceType, true, CommJob.IndexBytes(""));
                  this.comm.AddParameter(4, (ushort)P2GenericVariables.Booting, true, CommJob.IndexBytes("0"));

                  this.comm.AddParameter(7, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,0"));
                  this.comm.AddParameter(8, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,1"));
                  this.comm.AddParameter(9, (ushort)P2GenericVariables.FirmwareVersionBoot, true, CommJob.IndexBytes("2,2"));

                  // Get Whg device
                  DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                  if (f.CheckWhg(this.context, 0))
                    this.comm.AddParameter(10, (ushort)P2Variables.MeasSysConfig, true, CommJob.IndexBytes("0,1,0"));

                  doItAgain = true;
                  this.deviceConnected = true;
                  this.state = States.waitingStepMet2;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.jobDone = true;
                  this.state = States.done;
                }
              }
              break;
            case States.waitingStepMet2:
              this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                // Same boot check as on the P2 path: slot 1 reading "36" stops the job with only
                // the device name taken from slot 3.
                if (this.comm.GetParameterStatus(1) == (int)NetCommWrapper.VVOCommState.OK && this.comm.GetDataString(1) == "36")
                {
                  this.runningBootPart = true;

                  // read device name
                  if (this.comm.GetParameterStatus(3) == (int)NetCommWrapper.VVOCommState.OK)
                    this.deviceName = this.comm.GetDataString(3);

                  this.Success = true;

                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                  break;
                }

                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // this is a Metracon 11 device
                  this.serialnumber = this.comm.GetDataString(2);
                  this.deviceName = this.comm.GetDataString(3);
                  this.deviceTypeNo = this.comm.GetDataString(4);
                  // Blanked so that GetOnlineInfoResult skips its int.Parse calls for devices on
                  // this path.
                  this.measType = "";
                  this.busType = "";

                  // only Zalvaren 69/71 for down
                  this.fieldBusManufacturerId = (int)ZalvarenSubDeviceId.FieldBusManufId.Hart;

                  DeviceVersionInfo deviceVersion = new DeviceVersionInfo((byte)comm.GetDataInt(7), (byte)comm.GetDataInt(8), (byte)comm.GetDataInt(9));
                  this.firmwareVersion = deviceVersion.Composite;

                  // Get Whg device
                  DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                  if (f.CheckWhg(this.context, 0))
                    this.whgDevice = this.comm.GetDataInt(10);

                  // Examples: "620" becomes "170620", "61" becomes "160761", "1391" is parsed and
                  // zero-padded to four digits as "161391", "820" and "821" both become "160820",
                  // and an unlisted "69" becomes "16069".
                  switch (this.deviceTypeNo)
                  {
                    case "620":
                    case "621":
                    case "610":
                    case "611":
                      this.subDeviceTypeId = "170" + this.deviceTypeNo;
                      break;
                    case "61":
                      this.subDeviceTypeId = "160761";
                      break;
                    case "1391":
                      int deviceNo = int.Parse(this.deviceTypeNo);
                      this.subDeviceTypeId = "16" + deviceNo.ToString("0000");
                      break;
                    case "820":
                    case "821":
                      this.subDeviceTypeId = "160820";
                      break;
                    default:
                      this.subDeviceTypeId = "160" + this.deviceTypeNo;
                      break;
                  }

                  // Type "1391" continues to the SIL reads. The break skips the common tail, so
                  // the new packet stays pending.
                  if (this.comm.GetDataString(4) == "1391")
                  {
                    // do P2-Sil handling
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    this.comm.AddParameter(1, (ushort)P2Variables.MeasSysConfig, true, CommJob.IndexBytes("4,1,0"));
                    this.state = States.waitingMetSil;

                    doItAgain = true;
                    break;
                  }

                  // The 820/821 ids go on to read one value at index "0,0", which waitingDisPin
                  // checks for 1.
                  if (this.subDeviceTypeId == "160820")
                  {
                    // zalvaren met tank 820 -- get pin attribute
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    this.comm.AddParameter(1, 0x89, true, CommJob.IndexBytes("0,0")); // 0x89 = Binary input function in disalbe state (1 = released)
                    this.state = States.waitingDisPin;

                    doItAgain = true;
                    break;
                  }

                  this.Success = true;
                  this.lastError = string.Empty;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                }

                this.comm.Release();
                this.state = States.done;
                this.jobDone = true;
              }
              break;


            case States.waitingDisPin:
              this.progress = this.progressData.GetProgressInfo(18, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                // The lock state is reset before the check. Any failed read therefore leaves it
                // Undefined while the job still ends as a success.
                silState = DtmContext.DeviceLockStates.Undefined;
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK && this.comm.GetDataInt(1) == 1)
                  silState = DtmContext.DeviceLockStates.Sil;

                this.comm.Release();
                this.Success = true;
                this.lastError = string.Empty;
                this.state = States.done;
                this.jobDone = true;
              }
              break;
            case States.waitingMetSil:
              this.progress = this.progressData.GetProgressInfo(8, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  MetScanPrMethods metScan = new MetScanPrMethods();
                  // The SIL flag is stored before the lock state read, because the mapping in
                  // waitingMetSilState needs both values.
                  this.silDevice = comm.GetDataInt(1);
                  this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                  this.comm.AddParameter(1, (ushort)P2Variables.MeasSysConfigLockStates, true, CommJob.IndexBytes("0"));
                  this.state = States.waitingMetSilState;

                  doItAgain = true;
                  break;
                }

                // As on the P2 path, a VVOErrorCode ends the job as a success with no error text,
                // and only other failures fail it.
                if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                  this.Success = true;
                else
                {
                  this.lastError = this.CommErrorDescription();
                  this.Success = false;
                }

                this.comm.Release();
                this.state = States.done;
                this.jobDone = true;

              }
              break;
            case States.waitingMetSilState:
              this.progress = this.progressData.GetProgressInfo(8, this.comm.GetProgress(), this.jobType);
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  MetScanPrMethods metScan = new MetScanPrMethods();
                  // Uses the same bounded unlock rule as the P2 path, but writes
                  // MeasSysConfigLockStates at index "1". It restarts through setSilStateMet,
                  // sharing retryCnt with the P2 path.
                  this.silState = metScan.MappingDeviceLockStatesToP3(comm.GetDataInt(1), silDevice);
                  if (this.silState == DtmContext.DeviceLockStates.SoftwareLocked && retryCnt < 3)
                  {
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                    this.comm.AddParameter(1, (ushort)P2Variables.MeasSysConfigLockStates, true, CommJob.IndexBytes("1"));
                    this.comm.SetData(1, "1");
                    this.state = States.setSilStateMet;
                  }
                  else
                  {
                    this.comm.Release();
                    this.state = States.done;
                    this.Success = true;
                    this.jobDone = true;
                  }
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;
            case States.setSilStateMet:
              if (this.comm.PollAsync())
              {
                this.commStatus = this.comm.GetCommStatus();
                if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
                {
                  // A completed write restarts the whole identification on the next call, so the
                  // lock state is read again from the first probe onward.
                  this.state = States.notStarted;
                  retryCnt++;
                }
                else
                {
                  if (this.comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    this.lastError = this.dictionary.Text("4217");
                  else
                    this.lastError = this.CommErrorDescription();

                  this.Success = false;
                  this.comm.Release();
                  this.state = States.done;
                  this.jobDone = true;
                }
              }
              break;
            case States.done:
              // Reached when a loop continues after a terminal state. It only confirms jobDone and
              // ends the loop.
              this.jobDone = true;

              break;
          } // switch state

        } while (doItAgain);
    }

    /// <summary>
    /// Release the communication and all other resources required by this job
    /// !!! Do not change to private or static, it must be overridden by derived classes!
    /// </summary>
    public override void Release()
    {
      // Releases only the packet currently held in comm.
      if (this.comm != null)
        this.comm.Release();
    }

    /// <summary>
    /// Allows a job to fill its response with an job specific payload
    /// !!! Do not change to private or static, it must be overridden by derived classes!
    /// </summary>
    public override void GetSpecificData(ref CommServiceResult res)
    {
      // The payload depends on the last stored commStatus, not on Success. A job that succeeds
      // after a failed optional read can therefore still land in the error branch.
      if (this.commStatus == (int)NetCommWrapper.VVOCommState.OK)
      {
        CsrDeviceIdent data = new CsrDeviceIdent();
        data.BusType = busType;
        data.DeviceName = deviceName;
        data.DeviceTypeNo = deviceTypeNo;
        data.MeasType = measType;
        data.Serialnumber = serialnumber;
        data.SubDeviceTypeId = subDeviceTypeId;
        data.Version = firmwareVersion.ToString();
        data.HartOn = hartOn;
        data.LockState = (int)silState;

        res.SpecificData = data;
      }
      else
      {
        // The error payload carries only the device name, plus an error info made from the numeric
        // status and lastError.
        CsrDeviceIdent data = new CsrDeviceIdent();
        // no error handling in this context
        data.DeviceName = this.deviceName;

        res.SpecificData = data;

        res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(), this.lastError);
      }
    }

    /// <summary>
    /// Returns identification data only when Success is set. Zero manufacturer and device type ids
    /// become empty strings, and fields that a path never filled keep their defaults.
    /// </summary>
    public OnlineDeviceTypeInfo GetOnlineInfoResult()
    {
      OnlineDeviceTypeInfo res = new OnlineDeviceTypeInfo();

      if (this.Success == true)
      {
        res.DeviceName = this.deviceName;
        if (this.fieldBusDeviceType != 0)
          res.FieldbusDeviceId = this.fieldBusDeviceType.ToString();
        else
          res.FieldbusDeviceId = "";

        if (this.fieldBusManufacturerId != 0)
          res.FieldbusMfrId = this.fieldBusManufacturerId.ToString();
        else
          res.FieldbusMfrId = "";

        res.SubDeviceType = subDeviceTypeId;

        // typeUnknown is set on both branches; this method makes no type comparison.
        res.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.typeUnknown;

        res.FirmwareVersion = firmwareVersion;
        res.FirmwareVersionBoot = this.firmwareVersionBoot;
        res.Vvo3ParameterVersion = this.vvo3ParameterVersion;

        res.FieldBusAddress = this.fieldBusAddress;
        res.WhgDevice = this.whgDevice;
        res.LockState = silState;
        res.SilDevice = silDevice;

        res.Plattform = this.plattform;

        res.IsSpareElectronics = (this.spareElectronics == 1);

        res.IsRunningBootPart = this.runningBootPart;

        res.SerialNumber = this.serialnumber;

        res.IsDeviceConnected = this.deviceConnected;

        res.IsSimulationLocked = this.simulationLocked;

        // The bus type and measuring principle are parsed only when non-empty. A non-numeric
        // string would make int.Parse throw a FormatException.
        if (this.busType != "")
          res.P3BusTypeId = int.Parse(this.busType);

        res.P3DeviceRev = this.deviceRevision;

        if (this.measType != "")
          res.P3MeasurementPrinciple = int.Parse(this.measType);
      }
      else
        res.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.typeUnknown;

      return res;
    }

    /// <summary>
    /// Creates an error description string from the err code
    /// </summary>
    /// <returns>error description</returns>
    private string CommErrorDescription()
    {
      // A null or empty packet error text is replaced by dictionary text 10119, so callers always
      // receive a non-empty message.
      string error = this.comm.GetErrorText();
      if (error == null)
        error = "";

      if (error == "")
        error = this.dictionary.Text("10119");   // >>unknown code<<

      return error;
    }

    /// <summary>
    /// workflow states of the job
    /// </summary>
    private enum States
    {
      /// <summary>
      /// The numeric values also serve as progress step keys in GetProgressInfo, so renumbering a
      /// state changes which progress entry is looked up.
      /// </summary>
      notStarted = 0,
      waitingStepPlics1 = 1,
      waitingStepPlics2 = 2,
      waitingStepPlics3 = 3,
      waitingP2Sil = 4,
      waitingP2SilState = 5,
      setSilStateP2 = 6,
      waitingStepMet1 = 7,
      waitingStepMet2 = 8,
      waitingMetSil = 9,
      waitingMetSilState = 10,
      setSilStateMet = 11,
      waitingIdentG3 = 12,
      initStepG3 = 13,
      waitingStepG3 = 14,
      initSimuLockG3 = 15,
      waitingSimuLockG3 = 16,
      setSilStateG3 = 17,
      waitingDisPin = 18,
      done = 19,
    }
  }
}
