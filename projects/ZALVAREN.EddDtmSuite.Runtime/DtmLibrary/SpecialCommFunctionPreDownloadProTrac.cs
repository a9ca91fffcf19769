/*
 * Runs a one-write pre-download step as a small state machine driven by repeated DoJob calls. The
 * first call reads the density adjust unit and the load status of three concentration values from
 * devData, then either finishes at once or builds one download packet in the shared comm field.
 * Later calls poll that packet until it completes and map its status to success or to setError.
 * Names of written values are appended to the caller's list, passed by reference.
 */
using System;

using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.CommPacket;
using static ZALVAREN.EddDtmSuite.Runtime.CommJob;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using System.Collections;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Pre-download step for density devices. It writes the concentration carrier, product and
    /// unit, but only for the four concentration adjust units.
    /// </summary>
    public class SpecialCommFunctionPreDownloadProTrac : SpecialCommFunctions
    {
        /// <summary>
        /// downloadStep1 decides and starts the write, and downloadStep1Wait polls it; done has no
        /// case in DoJob, so calls after the job ends change nothing.
        /// </summary>
        private enum States
        {
            downloadStep1 = 0,
            downloadStep1Wait,
            done
        };
        private States state;
        private String unitCode;
        private InstanceVariables devData;
        private Parameters parList;
        private Transactions transactionsList;
        /// <summary>
        /// Holds the caller's list object, so the names added in DoJob are visible to the caller
        /// without being returned.
        /// </summary>
        private ArrayList changedParameterList;

        //######################################################################

        public SpecialCommFunctionPreDownloadProTrac(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation,
                                          InstanceVariables devData, Parameters parList, Transactions transactionsList, String unitCode, ref ArrayList changedParameterList)
            : base(commServer, context, operation)
        {
            // Every job starts with the decision step; nothing is sent from the constructor.
            state = States.downloadStep1;
            this.unitCode = unitCode;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.changedParameterList = changedParameterList;
        }
        //######################################################################

        public override void DoJob()
        {

            // Each call handles exactly one state and returns, so the write needs at least two
            // calls: one to build the packet and one or more to poll it.
            switch (state)
            {
                case States.downloadStep1:
                    // Any other unit code ends the job with success and writes nothing.
                    switch (devData.GetVariable("DensityAdjustUnit").ValueInt)
                    {
                        case 105:
                        case 106:
                        case 246:
                        case 249:
                            // The three values are written together if any one of them has not
                            // been confirmed by the device.
                            if ((devData.GetVariable("DensityConcentrationCarrier").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) ||
                                (devData.GetVariable("DensityConcentrationProduct").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) ||
                                (devData.GetVariable("DensityConcentrationUnit").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                            )
                            {
                                // comm is the base class packet field; the wait state, Cancel and
                                // setError all read it, so it must be set before the state moves
                                // to downloadStep1Wait.
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                String Unit = devData.GetVariable("DensityConcentrationUnit").ValueStr;
                                // The unit is written first in the packet, and it is also part of
                                // the carrier and product indexes, so both values are stored under
                                // that unit.
                                comm.AddParameter(0, 181, true, CommJob.IndexBytes("24,0"));
                                // SetData uses the same slot number as the AddParameter before it,
                                // pairing each value with its index.
                                comm.SetData(0, Unit);
                                // The index text is joined with the unit string; for a unit value
                                // of 3 it becomes "191,0,3".
                                comm.AddParameter(1, 177, true, CommJob.IndexBytes("191,0," + Unit));
                                comm.SetData(1, devData.GetVariable("DensityConcentrationCarrier").ValueStr);
                                comm.AddParameter(2, 177, true, CommJob.IndexBytes("192,0," + Unit));
                                comm.SetData(2, devData.GetVariable("DensityConcentrationProduct").ValueStr);
                                // This list may be null, and then the written names are not
                                // reported.
                                if (changedParameterList != null)
                                {
                                    changedParameterList.Add("DensityConcentrationProduct");
                                    changedParameterList.Add("DensityConcentrationCarrier");
                                    changedParameterList.Add("DensityConcentrationUnit");
                                }
                                // No variable status is changed here; only the wait state's result
                                // decides success.
                                state = States.downloadStep1Wait;
                            }
                            else
                            {
                                // All three values are already loaded, so no packet is created and
                                // comm is left as it was.
                                state = States.done;
                                success = true;
                                commFunctionState = JobStates.done;
                            }
                            break;
                        default:
                            state = States.done;
                            success = true;
                            commFunctionState = JobStates.done;
                            break;
                    }
                    break;
                case States.downloadStep1Wait:
                    // While PollAsync returns false the state stays the same, so the next DoJob
                    // call polls again.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Any status up to and including VVOErrorCode counts as success; only
                        // higher codes go to setError.
                        if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            state = States.done;
                            success = true;
                            commFunctionState = JobStates.done;
                        }
                        else
                            setError();
                    }
                    break;
            }

        }

        //######################################################################

        public override void Cancel()
        {
            // No packet exists when the job ended in downloadStep1 without writing, so the null
            // check skips the release then.
            if (comm != null)
                comm.Release();
        }

        //######################################################################

        private void setError()
        {
            // Called only from the wait state, where comm is set; a status of 5 with text "x"
            // gives the message "E5\nx".
            state = States.done;
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            commFunctionState = JobStates.done;
        }

    }
}

//###############################################################################
