/*
 * Reads or writes per-input settings of a device through a state machine that the caller drives by
 * calling DoJob repeatedly. The constructor picks the start state from the operation. From the
 * application type it also picks the first index part and the variable that holds each input's
 * value, and it counts the inputs. One DoJob call builds a single packet with one parameter 194
 * per input; for the auto-standardize type it also adds a parameter 187 at slot offsetVal + i.
 * Later calls poll that packet until it finishes, then either copy the read values into devData or
 * end the write. Cancel releases the packet in flight.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionInputsProTrac : SpecialCommFunctions
    {
        /// <summary>
        /// Slot offset for each input's second parameter, keeping its packet keys apart from the
        /// 0-based input slots; the keys stay distinct only while the input count is below 100.
        /// </summary>
        private int offsetVal = 100;
        private string parAdrName = "";

        private enum States
        {
            downloadStep1,
            downloadStep1Wait,
            uploadStep1,
            uploadStep1Wait,
            done,
        }

        private States state;
        private InstanceVariables devData;
        private ProTracFunctions.Applications applicationType;
        /// <summary>
        /// Number of inputs handled. It is set in the constructor and set again by
        /// inputDownloadRequired from the slave input count before a write.
        /// </summary>
        private int inpCount;
        private int parInputIdx1;


        public SpecialCommFunctionInputsProTrac(NetCommWrapper commServer, DtmContext context,
            CommFunctionOperations operation, ProTracFunctions.Applications appType,
            InstanceVariables devData, Parameters parList, Transactions transactionsList)
            : base(commServer, context, operation)
        {
            if (operation == CommFunctionOperations.upload)
                state = States.uploadStep1;
            else
                state = States.downloadStep1;
            this.devData = devData;
            applicationType = appType;

            parInputIdx1 = 0;
            // The application type chooses the first index part and the variable name for each
            // input; any other type keeps index 0 and the name's initial value.
            switch (applicationType)
            {
                case ProTracFunctions.Applications.xrfPlus:
                    parInputIdx1 = 2;
                    parAdrName = "InpXRayAddr";
                    break;
                case ProTracFunctions.Applications.AutoStandardize_Mode_1:
                    parInputIdx1 = 1;
                    parAdrName = "InpAutostandardizeAddr";
                    break;
                case ProTracFunctions.Applications.dualLevelPlusSummation:
                    parInputIdx1 = 0;
                    parAdrName = "InpSummationAddr";
                    break;
            }

            ProTracFunctions ptF = new ProTracFunctions();
            inpCount = ptF.GetInputCount(applicationType, devData);

        }

        public override void DoJob()
        {
            switch (state)
            {
                case States.downloadStep1:
                    // The packet is created even when no write follows; in that case it stays
                    // unused and the job ends successfully.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // inputDownloadRequired also replaces inpCount, so the loop below uses the
                    // slave input count, not the count from the constructor.
                    if (inputDownloadRequired())
                    {
                        if (inpCount > 0)
                        {
                            for (int i = 0; i < inpCount; i++)
                            {
                                // <idx 5..21>, (255: none, 5..19: 4..18, 20: Tag_Inp1, 21: Tag_Inp2)
                                comm.AddParameter(i, 194, true,
                                    CommJob.IndexBytes(parInputIdx1.ToString() + "," + i.ToString()));
                                // The slot key given to SetData must match the AddParameter key
                                // just added; for xrfPlus and i = 1 that is slot 1 with index
                                // "2,1", filled from element 1 of InpXRayAddr.
                                comm.SetData(i, devData.GetVariable(parAdrName, "", 0, i).ValueStr);

                                if (applicationType == ProTracFunctions.Applications.AutoStandardize_Mode_1)
                                {
                                    // <idx 5..6>, 4, <0..1>, <list 0..10> (unit array)
                                    comm.AddParameter(offsetVal + i, 187, true,
                                        CommJob.IndexBytes("4," + i.ToString() + ",0," +
                                            devData.GetVariable("PvUnit").ValueInt));
                                    // With PvUnit 3 and i = 0 the index above is "4,0,0,3" at slot
                                    // 100, written with element 0 of InpAutostandardizeVal.
                                    comm.SetData(offsetVal + i, devData.GetVariable("InpAutostandardizeVal", "", 0, i).ValueStr);
                                }
                            }
                        }
                        // The packet is only built in this step; the following DoJob calls poll
                        // it.
                        state = States.downloadStep1Wait;
                    }
                    else
                    {
                        state = States.done;
                        success = true;
                    }
                    break;

                case States.downloadStep1Wait:
                    progress = comm.GetProgress();
                    // PollAsync returns true once the transfer has finished; until then the state
                    // stays the same and only progress is refreshed.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            state = States.done;
                            success = true;
                        }
                        else
                            setError();
                    }
                    break;

                case States.uploadStep1:
                    // Unlike the write path, the read uses the inpCount from the constructor and
                    // always moves on to the wait state, even when there are no inputs.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    if (inpCount > 0)
                    {
                        for (int i = 0; i < inpCount; i++)
                        {
                            // <idx 5..21>, (255: none, 5..19: 4..18, 20: Tag_Inp1, 21: Tag_Inp2)
                            comm.AddParameter(i, 194, true,
                                CommJob.IndexBytes(parInputIdx1.ToString() + "," + i.ToString()));
                            if (applicationType == ProTracFunctions.Applications.AutoStandardize_Mode_1)
                            {
                                // <idx 5..6>, 4, <0..1>, <list 0..10> (unit array)
                                comm.AddParameter(offsetVal + i, 187, true,
                                    CommJob.IndexBytes("4," + i.ToString() + ",0," +
                                        devData.GetVariable("PvUnit").ValueInt));
                            }
                        }
                    }
                    state = States.uploadStep1Wait;
                    break;

                case States.uploadStep1Wait:
                    progress = comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Both OK and a device error code count as a good read here. The lintable class
                        // accepts only OK.
                        if ((commStatus == (int)NetCommWrapper.VVOCommState.OK) ||
                            (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode))
                        {
                            for (int i = 0; i < inpCount; i++)
                            {
                                // Slot i holds the input value and slot offsetVal + i the
                                // standardize value, matching the keys the read added; each copied
                                // value is marked fully loaded.
                                devData.GetVariable(parAdrName, "", 0, i).ValueInt = comm.GetDataInt(i);
                                devData.GetVariable(parAdrName, "", 0, i).Status = 
                                    InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                if (applicationType == ProTracFunctions.Applications.AutoStandardize_Mode_1)
                                {
                                    devData.GetVariable("InpAutostandardizeVal", "", 0, i).ValueInt =
                                        comm.GetDataInt(offsetVal + i);
                                    devData.GetVariable("InpAutostandardizeVal", "", 0, i).
                                        Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                }
                            }
                            state = States.done;
                            success = true;
                        }
                        else
                        {
                            // Any other status ends the job as failed without calling setError, so
                            // errorMessage is not set on this path.
                            state = States.done;
                            success = false;
                        }
                    }
                    break;

                case States.done:
                    // Reaching done reports completion to the caller on the next DoJob call,
                    // whereas setError reports it at once.
                    commFunctionState = CommJob.JobStates.done;
                    break;
            }
        }

        /// <summary>
        /// Returns true when any input's value, or for the auto-standardize type its standardize
        /// value, is not marked fully loaded. With zero inputs it returns false, and the caller
        /// then ends the job as successful without writing.
        /// </summary>
        private bool inputDownloadRequired()
        {
            bool uploadReq = false;
            ProTracFunctions ptF = new ProTracFunctions();
            inpCount = ptF.GetSlaveInputCount(applicationType, devData);
            if (inpCount > 0)
            {
                for (int i = 0; i < inpCount; i++)
                {
                    if (devData.GetVariable(parAdrName, "", 0, i).Status !=
                        InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                        uploadReq = true;
                    if ((applicationType == ProTracFunctions.Applications.AutoStandardize_Mode_1) &&
                        (devData.GetVariable("InpAutostandardizeVal", "", 0, i).Status !=
                        InstanceVariables.InstanceDataStatusTypes.allDataLoaded))
                        uploadReq = true;
                }
            }
            return uploadReq;
        }


        /// <summary>
        /// Ends the job with the error text and the comm status. The download wait step calls it
        /// when the write fails.
        /// </summary>
        private void setError()
        {
            state = States.done;
            // The message is E and the status number, then a newline and the packet's error text.
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            commFunctionState = CommJob.JobStates.done;
        }

        public override void Cancel()
        {
            // Only a packet that was created is released; before the first DoJob call there is
            // none.
            if (comm != null)
                comm.Release();
        }
    }
}
