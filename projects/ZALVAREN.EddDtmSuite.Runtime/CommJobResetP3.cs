/*
 * Runs a device reset as a state machine that advances one step on each doJob call and ends with
 * jobDone set. The constructor reads the reset index, the command value and the upload mode from
 * the job's XML data. The first step picks one of three paths by comparing that index with
 * device-type-specific indices. The Hart flag path reads a change counter and writes it back. The
 * other two paths write a command byte, then poll the device until it reports completion.
 * Afterwards they optionally reload the device data, either with a full upload job or with a
 * change counter upload. Each step replaces the shared comm packet, and commStatus keeps the
 * status of the last packet that completed.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobResetP3 : CommJob
    {
        private enum States
        {
            notStarted,
            waitingStep1,
            waitingStep2,
            waitingHartFlagStep1,
            waitingFalseSignal,
            reload,
            waitingReload,
            waitingReloadChangeCounter,
            ResetHartFlag,
            waitingResetHartFlag,
            doneOK,
            doneError
        }
        /// <summary>
        /// Current step. Every state except notStarted is entered only through an assignment inside
        /// the switch below.
        /// </summary>
        States state;
        /// <summary>
        /// Status of the last completed packet, where 0 is treated as success. GetSpecificData
        /// reports it after the job ends.
        /// </summary>
        int commStatus;

        Variables.InstanceVariables devData;
        DeviceDescription.Parameters parList;
        DeviceDescription.Transactions transactionsList;
        DtmContext context;

        /// <summary>
        /// The packet of the current step. A new packet is assigned here at each send, so Release
        /// only reaches the latest one.
        /// </summary>
        CommPacket comm;
        string resetType;
        int vvo3Index;
        byte resetValue;
        CommJob reloadJob;
        /// <summary>
        /// Change counter read in waitingHartFlagStep1 and written back in ResetHartFlag.
        /// </summary>
        UInt16 ConfigChangeCounter;
        private SpecialCommFunctionChangeCounterP3 changeCounterLoader = null;
        /// <summary>
        /// Controls the reload step: 0 finishes without reloading, 2 resets change counters and
        /// parameter states before reloading, and any other value reloads without that reset.
        /// </summary>
        private int uploadRequired;
        public CommJobResetP3(JobRequestData initData, NetCommWrapper commServer, Variables.InstanceVariables devData, DeviceDescription.Parameters parList, Transactions transactionsList, DtmContext context, Text.TextProvider dictionary) : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.reset;
            state = States.notStarted;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            System.Xml.XmlDocument specData = new System.Xml.XmlDocument();
            specData.LoadXml(initData.SpecificData);
            resetType = specData.DocumentElement.GetAttribute("id");
            // A missing or non-numeric attribute makes Parse throw FormatException, so the job
            // fails at construction. Byte.Parse also throws OverflowException for values above
            // 255.
            vvo3Index = Int32.Parse(specData.DocumentElement.GetAttribute("index"));
            resetValue = Byte.Parse(specData.DocumentElement.GetAttribute("value"));

            uploadRequired = Int32.Parse(specData.DocumentElement.GetAttribute("upload"));
        }

        protected override void doJob()
        {
            // Cancellation is checked before the switch on every call, so it takes effect in any
            // state, including during a reload. It finishes directly, without passing through the
            // doneError case.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            switch (state)
            {
                case States.notStarted:
                    Success = true;
                    progressData.StartPerc = 0;
                    progressData.EndPerc = 100;
                    // Steps are keyed by their state's integer value. waitingStep1 is 1, so the
                    // literal 1 used in later progress calls refers to this step.
                    progressData.AddStep((int)States.waitingStep1, 10, dictionary.Text("3361"));
                    progressData.AddStep((int)States.waitingReload, 80, dictionary.Text("6103"));
                    if (vvo3Index == P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.HartFlag, context.DeviceTypeId))
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        // The Hart flag path first uploads the structure at this fixed index to
                        // obtain the current change counter.
                        int vvo3index = 60000;
                        comm.AddParameterG3(1, vvo3index);
                        state = States.waitingHartFlagStep1;
                    }
                    else if (vvo3Index == P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.MeteringReset, context.DeviceTypeId))
                    {
                        // A metering reset always writes the command byte 1. The value attribute
                        // from the job data is ignored on this path.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameterG3(1, this.vvo3Index);
                        CommPacket.VvoStructElement[] ve = new CommPacket.VvoStructElement[1];
                        ve[0] = new CommPacket.VvoStructElement("cmd", "UBYTE", 1);
                        comm.SetDataStructG3(1, ref ve);
                        state = States.waitingStep1;
                    }
                    else
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameterG3(1, this.vvo3Index);
                        CommPacket.VvoStructElement[] ve = new CommPacket.VvoStructElement[1];
                        // Any other reset writes the value taken from the job data into the cmd
                        // byte of the chosen index.
                        ve[0] = new CommPacket.VvoStructElement("cmd", "UBYTE", this.resetValue);
                        comm.SetDataStructG3(1, ref ve);
                        state = States.waitingStep1;
                    }
                    break;

                case States.waitingStep1:
                    progress = progressData.GetProgressInfo((Int32)state, comm.GetProgress(), jobType);
                    // Until PollAsync returns true the state stays unchanged, and the next doJob
                    // call polls again.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            // For an asset management reset, completion is checked on the
                            // OperatingHours structure of the puls measuring type, not on the
                            // reset index. The break skips the switch to waitingStep2.
                            if (vvo3Index == P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.AssetManagement, context.DeviceTypeId))
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.OperatingHours, ZalvarenSubDeviceId.MeasuringTypes.puls));

                                state = States.waitingFalseSignal;
                                break;
                            }
                            else
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameterG3(1, this.vvo3Index);
                            }
                            state = States.waitingStep2;
                        }
                        else state = States.doneError;
                    }
                    break;

                case States.waitingStep2:
                    progress = progressData.GetProgressInfo(1, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            CommPacket.VvoStructElement[] ve = new CommPacket.VvoStructElement[1];
                            ve[0] = new CommPacket.VvoStructElement("cmd", "UBYTE");
                            comm.GetDataStructG3(1, ref ve);
                            // A cmd byte of 0 means the device finished the reset. Any other value
                            // queues a fresh upload of the same index, so this state repeats on
                            // each call until it reads 0 or the communication fails.
                            if (ve[0].GetDataByte == 0)
                            {
                                // For an event history reset, the local EventHistory variable is
                                // emptied to match the device.
                                if (vvo3Index == P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.EventHistory, context.DeviceTypeId)) devData.GetVariable("EventHistory").ValueStr = "";
                                state = States.reload;
                            }
                            else
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameterG3(1, this.vvo3Index);
                            }
                        }
                        else state = States.doneError;
                    }
                    break;
                case States.waitingFalseSignal:
                    progress = progressData.GetProgressInfo(1, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            CommPacket.VvoStructElement[] ve = new CommPacket.VvoStructElement[3];
                            ve[0] = new CommPacket.VvoStructElement("busy", "UBYTE");
                            ve[1] = new CommPacket.VvoStructElement("cmd", "UBYTE");
                            ve[2] = new CommPacket.VvoStructElement("err", "UBYTE");
                            comm.GetDataStructG3(1, ref ve);
                            // Only the busy byte decides completion: 0 moves on to reload, and
                            // anything else re-reads the same structure.
                            if (ve[0].GetDataByte == 0) state = States.reload;
                            else
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.OperatingHours, ZalvarenSubDeviceId.MeasuringTypes.puls));
                            }
                        }
                        else state = States.doneError;
                    }
                    break;
                case States.reload:
                    if (uploadRequired == 0)
                    {
                        state = States.doneOK;
                        break;
                    }
                    if (uploadRequired == 2)
                    {
                        DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary);
                        DtmMethodsBase.ResetChangeCountersAndParameterStates(argument);
                    }
                    // In synchronized mode a full GUI upload job reloads all data. Otherwise only
                    // change counters are uploaded, and parameter states are derived from them.
                    if (context.SynchronizedModeActive)
                    {
                        JobRequestData jobData = new JobRequestData();
                        jobData.JobType = JobTypes.uploadGui;
                        reloadJob = CommJobFactoryP3.Upload(jobData, commServer, devData, parList, transactionsList, context, dictionary);
                        state = States.waitingReload;
                    }
                    else
                    {
                        changeCounterLoader = new SpecialCommFunctionChangeCounterP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);
                        state = States.waitingReloadChangeCounter;
                    }

                    break;

                case States.waitingReloadChangeCounter:
                    // Each call advances the loader by one step. The state changes once the loader
                    // reports done.
                    changeCounterLoader.DoJob();
                    if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
                    {
                        P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        if (changeCounterLoader.Success)
                            CommJobUploadP3swl.SetStateForUnknownParameter(devData, this.parList, changeCounterLoader.ChangeCounterList);

                        state = States.doneOK;
                    }

                    break;

                case States.waitingReload:
                    reloadJob.DoJob();
                    // The upload job's percent is scaled to a fraction for the waitingReload step;
                    // for example, 50 percent becomes 0.5.
                    progress = progressData.GetProgressInfo((Int32)state, reloadJob.Progress.Percent / 100.0, jobType);
                    if (reloadJob.JobState == JobStates.done)
                    {
                        Success = reloadJob.Success;
                        if (Success == false)
                        {
                            lastError = reloadJob.GetLastError();
                            state = States.doneError;
                        }
                        else
                        {
                            state = States.doneOK;
                            // The upload job's variables replace devData, so GetVariables and
                            // callers see the freshly loaded values.
                            devData = reloadJob.GetVariables();
                        }
                    }

                    break;

                #region HartFlagReset
                case States.waitingHartFlagStep1:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            // The list is read back by array position. Its order must keep the
                            // ConfigurationChangeCounter entry at index 13, where the next lines
                            // take the counter from.
                            CommPacket.VvoStructElement[] ve = new CommPacket.VvoStructElement[18];
                            ve[0] = new CommPacket.VvoStructElement("ExtendedHartId_254", "UBYTE");
                            ve[1] = new CommPacket.VvoStructElement("ExpDeviceType", "UWORD");
                            ve[2] = new CommPacket.VvoStructElement("MinimumNumberOfPreamplesRequired", "UBYTE");
                            ve[3] = new CommPacket.VvoStructElement("HartRevision", "UBYTE");
                            ve[4] = new CommPacket.VvoStructElement("DeviceRevision", "UBYTE");
                            ve[5] = new CommPacket.VvoStructElement("SoftwareRevision", "UBYTE");
                            ve[6] = new CommPacket.VvoStructElement("HardwareRevision_PhysicalSignalingCode", "UBYTE");
                            ve[7] = new CommPacket.VvoStructElement("Flags", "UBYTE");
                            ve[8] = new CommPacket.VvoStructElement("DeviceId", "UBYTE");
                            ve[9] = new CommPacket.VvoStructElement("DeviceId", "UBYTE");
                            ve[10] = new CommPacket.VvoStructElement("DeviceId", "UBYTE");
                            ve[11] = new CommPacket.VvoStructElement("MinimumNumberOfPreamplesToSend", "UBYTE");
                            ve[12] = new CommPacket.VvoStructElement("MaximumNumberOfDeviceVariables", "UBYTE");
                            ve[13] = new CommPacket.VvoStructElement("ConfigurationChangeCounter", "UWORD");
                            ve[14] = new CommPacket.VvoStructElement("ExtendedFieldDeviceStatus", "UBYTE");
                            ve[15] = new CommPacket.VvoStructElement("ExtendedManufacturerId", "UWORD");
                            ve[16] = new CommPacket.VvoStructElement("PrivateLabelDistributorCode", "UWORD");
                            ve[17] = new CommPacket.VvoStructElement("DeviceProfile", "UBYTE");
                            comm.GetDataStructG3(1, ref ve);
                            ConfigChangeCounter = ve[13].GetDataUInt16;
                            state = States.ResetHartFlag;
                        }
                        else state = States.doneError;
                    }
                    break;
                case States.ResetHartFlag:
                    // Writes the counter read earlier back to the Hart flag index. This path ends
                    // without a reload.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameterG3(1, vvo3Index);
                    CommPacket.VvoStructElement[] ve2 = new CommPacket.VvoStructElement[1];
                    ve2[0] = new CommPacket.VvoStructElement("ConfigurationChangeCounter", "UWORD", ConfigChangeCounter);
                    comm.SetDataStructG3(1, ref ve2);
                    state = States.waitingResetHartFlag;
                    break;
                case States.waitingResetHartFlag:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Only the communication status decides the outcome. No data is read back
                        // from this download.
                        if (commStatus == 0)
                            state = States.doneOK;
                        else state = States.doneError;
                    }

                    break;

                case States.doneOK:
                    // doneOK and doneError set jobDone again on every call, so calling doJob after
                    // completion keeps the same result.
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = true;
                    jobDone = true;
                    break;
                #endregion

                case States.doneError:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = false;
                    jobDone = true;
                    break;
            }
        }

        public override void Release()
        {
            // Only the packet currently held is released. reloadJob and changeCounterLoader are
            // not touched here.
            if (comm != null) comm.Release();
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            // The result reflects the last communication status and the job outcome. A failed
            // change counter download still finishes OK, so "ok" is reported then.
            if (commStatus == 0 && Success) res.SpecificData = "ok";
            else res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        public override Variables.InstanceVariables GetVariables()
        {
            // After a synchronized reload this is the upload job's variable set, not the instance
            // passed to the constructor.
            return devData;
        }

        public override bool VariablesChanged
        {
            // Reports a change unconditionally, including for failed or canceled runs.
            get { return true; }
        }
    }
}
