/*
 * Downloads linearization-assistant settings to a device and then sends its linearization table,
 * as a step-by-step state machine. The constructor deserializes the request, whose variables
 * become the synchronize data that later steps read their values from. Each doJob call runs one
 * state: it builds one download packet with the adjustment, bus-dependent scaling and curve
 * parameters, and polls it until it finishes. It then creates and drives a
 * SpecialCommFunctionLintableP3 for the LinTabX/LinTabY arrays. GetSpecificData later reports an
 * empty success payload, or the stored status code with the error text.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobLinAssiDownloadBar80 : CommJob
    {

        /// <summary>
        /// On success the states run in declaration order up to doneOK, and any failure jumps to
        /// doneError; writeData and waitingLinTable pass their numeric value to the progress
        /// calculation as the step.
        /// </summary>
        private enum States
        {
            notStarted,
            writeData,
            linTable,
            waitingLinTable,
            doneOK,
            doneError,
        };
        private States state;
        /// <summary>
        /// Only the download packet status sets this, so a table failure, a missing LinTabX or a
        /// cancel before the write leaves it at 0.
        /// </summary>
        private int commStatus; //result code
        private CommPacket comm;

        private InstanceVariables devData;
        private LinearizationAssiDownloadData requestData;
        private Transactions transactionsList;
        private DtmContext context;
        /// <summary>
        /// Created only in linTable, once LinTabX is an array; waitingLinTable relies on it being
        /// set.
        /// </summary>
        private SpecialCommFunctionLintableP3 lintab;

        public CommJobLinAssiDownloadBar80(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList,
                                     Transactions transactionsList, DtmContext context, TextProvider dictionary) : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.linearizationAssiDownload;

            this.context = context;
            this.devData = devData;
            this.transactionsList = transactionsList;

            // The request's Variables become synchronizeData in the first step, so every value
            // sent below comes from the request, not from devData.
            requestData = LinearizationAssiDownloadData.DeSerialize(initData.SpecificData);

            state = States.notStarted;
        }

        protected override void doJob()
        {
            bool exitLoop = false;

            if (releaseRequest) //user has requested to release the job --> stop in any state
            {
                // Cancel bypasses the done states, so progress is not set to 100 here and
                // commStatus keeps whatever value it had.
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else do
                {
                    // exitLoop is never set to true inside the switch, so the body runs once and
                    // each doJob call advances at most one state.
                    exitLoop = false;

                    switch (state)
                    {

                        case States.notStarted:
                            synchronizeData = requestData.Variables;
                            progressData.StartPerc = 0;
                            progressData.EndPerc = 100;

                            // One packet carries all the groups: AdjustmentData as parameter 1,
                            // the bus-specific scaling as 2 and LinarizationCurve as 3.
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameterG3(1, "AdjustmentData", transactionsList, 1, synchronizeData.GetVariable("AdjustmentData_MinPhysicalValue").ValueStr,
                                                            synchronizeData.GetVariable("AdjustmentData_MaxPhysicalValue").ValueStr, 0, 100, 0);

                            ZalvarenSubDeviceId tmpSubDevice = new ZalvarenSubDeviceId(context.DeviceTypeId);

                            // The bus type decoded from the device type id picks parameter 2:
                            // Profibus PA sends the PA_FB1_OutScale block, HART sends nothing so
                            // the packet holds only parameters 1 and 3, and any other bus sends
                            // Scaling.
                            switch (tmpSubDevice.BusType)
                            {

                                // LevelMaster Profibus PA
                                case ZalvarenSubDeviceId.BusTypes.pb:
                                    comm.AddParameterG3(2, "PA_FB1_OutScale", transactionsList, 1, synchronizeData.GetVariable("PA_FB1_OutScale_HiScale").ValueStr,
                                                                        synchronizeData.GetVariable("PA_FB1_OutScale_LoScale").ValueStr, synchronizeData.GetVariable("PA_FB1_OutScale_UnitCode").ValueStr,
                                                                        synchronizeData.GetVariable("PA_FB1_OutScale_DecPoint").ValueStr);
                                    break;

                                // LevelMaster HART
                                case ZalvarenSubDeviceId.BusTypes.hart2L2:
                                    break;

                                // all other device types
                                default:
                                    comm.AddParameterG3(2, "Scaling", transactionsList, 1, synchronizeData.GetVariable("Scaling_MinScaledValue").ValueStr,
                                                                        synchronizeData.GetVariable("Scaling_MaxScaledValue").ValueStr, synchronizeData.GetVariable("Scaling_ScalingUnit").ValueStr,
                                                                        synchronizeData.GetVariable("Scaling_DecimalPlacesDisplay").ValueStr);
                                    break;
                            }

                            // The same 128 is also passed to the table transfer created in
                            // linTable.
                            comm.AddParameterG3(3, "LinarizationCurve", transactionsList, 1, 128,
                                                            synchronizeData.GetVariable("LinarizationCurve_VesselHeight").ValueStr,
                                                            synchronizeData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueStr);

                            state = States.writeData;
                            break;

                        case States.writeData:
                            // The state number serves as the progress step, and the packet's own
                            // progress fills it in.
                            progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                            // Until PollAsync reports completion the state stays writeData, and
                            // the next doJob call polls again.
                            if (comm.PollAsync())
                            {
                                commStatus = comm.GetCommStatus();
                                if (commStatus == 0)
                                    state = States.linTable;
                                else
                                {
                                    // For example, status 5 gives lastError "E5", while
                                    // GetSpecificData reports the plain "5" as the code.
                                    lastError = "E" + commStatus.ToString();
                                    state = States.doneError;
                                }
                            }
                            break;

                        case States.linTable:
                            // If LinTabX is not an array, the job ends with an error.
                            if (synchronizeData.GetVariable("LinTabX") is InstanceVariableArray)
                            {
                                //send the linearisation table but don't write the coordinates to the instance variables
                                lintab = new SpecialCommFunctionLintableP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, 128, (InstanceVariableArray)synchronizeData.GetVariable("LinTabX"), (InstanceVariableArray)synchronizeData.GetVariable("LinTabY"), dictionary);
                                state = States.waitingLinTable;
                            }
                            else
                            {
                                // commStatus is still 0 here, so GetSpecificData reports code "0"
                                // with this text.
                                lastError = "LinTabX not found";
                                state = States.doneError;
                            }
                            break;

                        case States.waitingLinTable:
                            // The table's progress is read before DoJob advances it, so it
                            // reflects the previous step of the transfer.
                            progress = progressData.GetProgressInfo((int)state, lintab.Progress, jobType);
                            lintab.DoJob();
                            if (lintab.CommFunctionState == JobStates.done)
                            {
                                // The lintable result does not change commStatus; a table
                                // failure is reported by GetSpecificData through doneError.
                                if (lintab.Success) state = States.doneOK;
                                else
                                {
                                    lastError = lintab.ErrorMessage;
                                    state = States.doneError;
                                }
                            }
                            break;

                        case States.doneError:
                            // Both end states set progress to 100 and jobDone; only Success
                            // differs.
                            progress = new ProgressInfo(jobType, "", 100, false);
                            Success = false;
                            jobDone = true;
                            break;

                        case States.doneOK:
                            progress = new ProgressInfo(jobType, "", 100, false);
                            Success = true;
                            jobDone = true;
                            break;
                    }  //end switch case

                } while (exitLoop == true);
        }

        /// <summary>
        /// Only the download packet is released; the table transfer object is not touched here.
        /// </summary>
        public override void Release()
        {
            if (comm != null) comm.Release();
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Both checks are needed because the table and LinTabX failures end in doneError with
            // commStatus still 0. For example, a table error yields ErrInfo with code "0" and the
            // table's own message.
            if (commStatus == 0 && state != States.doneError)
            {
                // The success payload is a new, empty LinearizationAssiDownloadData, not the
                // request data.
                LinearizationAssiDownloadData serData = new LinearizationAssiDownloadData();
                res.SpecificData = serData.Serialize();
            }
            else res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        public override InstanceVariables GetSynchronizeData()
        {
            // Returns the variables taken from the request in notStarted, which the packet values
            // were read from.
            return synchronizeData;
        }
    }
}
