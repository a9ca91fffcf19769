/*
 * Runs a multi-step device write as a state machine in which each DoJob call does at most one
 * step: it either builds a new comm packet or polls the pending one with PollAsync, then moves
 * state on. Modified adjust min/max values are written in an order chosen from the device's
 * current maximums. For puls sub-devices a modified tube diameter is written and a correction
 * value is polled until it reads zero. Puls and flex devices then get modified application
 * parameters, resolved through parList and transactionsList, and other types may hand over to an
 * unfreeze-curves job. Written parameter names go into the caller's changedParameterList, and a
 * failed poll ends the job through setError.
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
    public class SpecialCommFunctionPreDownloadSPF : SpecialCommFunctions
    {

        /// <summary>
        /// Names of the instance variables, and of their matching parameters, that
        /// downloadApplication handles in this order; the string is split on commas each time that
        /// state runs, and applicationIdx indexes the resulting array.
        /// </summary>
        private String applicationListStr = "MediumSolidSel,ApplicationTypeSel,FastChangeOfLevelSel,VesselLiquidSel,VesselSolidSel,MediumLiquidSel";

        /// <summary>
        /// Steps run roughly in declared order, but uploadStep1 and downloadStep2Wait can jump
        /// straight to downloadStepTube or initApplication, uploadStepCorrection loops with its
        /// wait state, and downloadApplication loops with downloadApplicationWait.
        /// </summary>
        private enum States
        {
            uploadStep1 = 0,
            uploadStep1Wait,
            downloadStep1,
            downloadStep1Wait,
            downloadStep2,
            downloadStep2Wait,
            downloadStepTube,
            downloadStepTubeWait,
            uploadStepCorrection,
            uploadStepCorrectionWait,
            initApplication,
            waitApplication,
            downloadApplication,
            downloadApplicationWait,
            PropVelocityCorrection,
            PropVelocityCorrectionWait,
            done
        };
        private States state;
        /// <summary>
        /// Inserted as the third element of the index strings for the physical adjust values.
        /// </summary>
        private String unitCode;

        private InstanceVariables devData;
        private Parameters parList;
        private Transactions transactionsList;
        /// <summary>
        /// percentMax and distMax are only set when an adjust value was modified, in
        /// uploadStep1Wait, and are only read by downloadStep1 and downloadStep2.
        /// </summary>
        private double percentMax;
        private double distMax;
        /// <summary>
        /// Position in the split applicationListStr; reset to 0 in initApplication and incremented
        /// once per downloadApplication pass, whether or not that entry is written.
        /// </summary>
        private int applicationIdx;
        private ZalvarenSubDeviceId subDeviceId;
        /// <summary>
        /// Child job created in PropVelocityCorrection and driven from PropVelocityCorrectionWait.
        /// </summary>
        private SpecialCommFunctionUnfreezeCurves unfreezeCurves;
        /// <summary>
        /// Shared with the caller, which passes it by ref; names of parameters this job writes are
        /// appended with no duplicate check.
        /// </summary>
        private ArrayList changedParameterList;

        //######################################################################

        public SpecialCommFunctionPreDownloadSPF(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation,
                                          InstanceVariables devData, Parameters parList, Transactions transactionsList, String unitCode, ref ArrayList changedParameterList)
            : base(commServer, context, operation)
        {
            state = States.uploadStep1;
            this.unitCode = unitCode;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.changedParameterList = changedParameterList;
        }

        //######################################################################

        public override void DoJob()
        {                      

            // The job finishes only when a branch sets commFunctionState to done; until then each
            // call handles one state and returns.
            switch (state)
            {
                case States.uploadStep1:
                    // A change to any of the four adjust variables leads to writing both pairs,
                    // starting with a read of the device's current values.
                    if (
                        (
                            (devData.GetVariable("AdjustMinPercent").Status == InstanceVariables.InstanceDataStatusTypes.validModified) ||
                            (devData.GetVariable("AdjustMaxPercent").Status == InstanceVariables.InstanceDataStatusTypes.validModified) ||
                            (devData.GetVariable("AdjustMinPhysical").Status == InstanceVariables.InstanceDataStatusTypes.validModified) ||
                            (devData.GetVariable("AdjustMaxPhysical").Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                        )
                       )
                    {
                        // The upload reads the same indexes that downloadStep1 and downloadStep2
                        // use for AdjustMaxPhysical and AdjustMaxPercent, so it yields the
                        // device's current maximums.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        // add 2 parameters
                        comm.AddParameter(0, 1, true, CommJob.IndexBytes("1,1," + unitCode + ",1"));
                        comm.AddParameter(1, 1, true, CommJob.IndexBytes("1,3,57,1"));
                        // All four names are recorded as changed even if only one was modified,
                        // since all four are written in the next steps.
                        changedParameterList.Add("AdjustMinPercent");
                        changedParameterList.Add("AdjustMaxPercent");
                        changedParameterList.Add("AdjustMinPhysical");
                        changedParameterList.Add("AdjustMaxPhysical");
                        state = States.uploadStep1Wait;
                    }
                    else
                    {
                        // Without adjust changes the min/max steps are skipped, and the sub-device
                        // type parsed from SubDeviceType picks the next step: puls goes to the
                        // tube diameter step, any other type to initApplication.
                        subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                        if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                            state = States.downloadStepTube;
                        else
                            state = States.initApplication;
                    }
                    break;
                case States.uploadStep1Wait:
                    // PollAsync returns false while the upload is pending, so this state is
                    // revisited on later calls; here only an exact OK status counts as success.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // Slots follow the AddParameter order above: slot 0 is the physical
                            // value, slot 1 the percent value.
                            distMax = comm.GetDataFloat(0);
                            percentMax = comm.GetDataFloat(1);
                            state = States.downloadStep1;
                        }
                        else
                            setError();
                    }
                    break;
                case States.downloadStep1:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // add 2 parameters
                    if (percentMax >= DtmMethodsBase.DoubleParse(devData.GetVariable("AdjustMinPercent").ValueStr))
                    {
                        comm.AddParameter(0, 1, true, CommJob.IndexBytes("1,2,57,1"));
                        comm.SetData(0, devData.GetVariable("AdjustMinPercent").ValueStr);
                    }
                    else
                    {
                        comm.AddParameter(0, 1, true, CommJob.IndexBytes("1,3,57,1"));
                        comm.SetData(0, devData.GetVariable("AdjustMaxPercent").ValueStr);
                    }
                    // Same choice for the physical pair, compared with distMax.
                    if (distMax >= DtmMethodsBase.DoubleParse(devData.GetVariable("AdjustMinPhysical").ValueStr))
                    {
                        comm.AddParameter(1, 1, true, CommJob.IndexBytes("1,0," + unitCode + ",1"));
                        comm.SetData(1, devData.GetVariable("AdjustMinPhysical").ValueStr);
                    }
                    else
                    {
                        comm.AddParameter(1, 1, true, CommJob.IndexBytes("1,1," + unitCode + ",1"));
                        comm.SetData(1, devData.GetVariable("AdjustMaxPhysical").ValueStr);
                    }
                    state = States.downloadStep1Wait;
                    break;
                case States.downloadStep1Wait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Download steps accept any status up to VVOErrorCode, unlike the uploads,
                        // which require exactly OK.
                        if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            state = States.downloadStep2;
                        else
                            setError();
                    }
                    break;
                case States.downloadStep2:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // The same comparisons as in downloadStep1 now pick the other value of each
                    // pair, so between the two steps both minimum and maximum of each pair are
                    // written.
                    if (percentMax >= DtmMethodsBase.DoubleParse(devData.GetVariable("AdjustMinPercent").ValueStr))
                    {
                        comm.AddParameter(0, 1, true, CommJob.IndexBytes("1,3,57,1"));
                        comm.SetData(0, devData.GetVariable("AdjustMaxPercent").ValueStr);
                    }
                    else
                    {
                        comm.AddParameter(0, 1, true, CommJob.IndexBytes("1,2,57,1"));
                        comm.SetData(0, devData.GetVariable("AdjustMinPercent").ValueStr);
                    }
                    if (distMax >= DtmMethodsBase.DoubleParse(devData.GetVariable("AdjustMinPhysical").ValueStr))
                    {
                        comm.AddParameter(1, 1, true, CommJob.IndexBytes("1,1," + unitCode + ",1"));
                        comm.SetData(1, devData.GetVariable("AdjustMaxPhysical").ValueStr);
                    }
                    else
                    {
                        comm.AddParameter(1, 1, true, CommJob.IndexBytes("1,0," + unitCode + ",1"));
                        comm.SetData(1, devData.GetVariable("AdjustMinPhysical").ValueStr);
                    }
                    state = States.downloadStep2Wait;
                    break;
                case States.downloadStep2Wait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            // Same branch on sub-device type as in the no-adjust case of
                            // uploadStep1.
                            subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                            if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                                state = States.downloadStepTube;
                            else
                                state = States.initApplication;
                        }
                        else
                            setError();
                    }
                    break;
                case States.downloadStepTube:
                    // Only a modified TubeDiameter is written; otherwise the flow goes straight to
                    // polling parameter 16.
                    if (devData.Variables["TubeDiameter"].Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        // Parameter 15 carries the diameter, with the TubeDiameterUnit value
                        // placed in its index; parameter 16 is set to 1 in the same packet and is
                        // read back in uploadStepCorrection.
                        comm.AddParameter(0, 15, true, CommJob.IndexBytes("0," + devData.GetVariable("TubeDiameterUnit").ValueStr + ",0,0"));
                        comm.SetData(0, devData.GetVariable("TubeDiameter").ValueStr);
                        comm.AddParameter(1, 16, true, CommJob.IndexBytes("1,0,0,0"));
                        comm.SetData(1, "1");
                        changedParameterList.Add("TubeDiameter");
                        state = States.downloadStepTubeWait;
                    }
                    else
                        state = States.uploadStepCorrection;
                    break;
                case States.downloadStepTubeWait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            // Marking the diameter as loaded stops it from counting as modified on
                            // a later run.
                            devData.Variables["TubeDiameter"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            state = States.uploadStepCorrection;
                        }
                        else
                            setError();
                    }
                    break;
                case States.uploadStepCorrection:
                    // Reads parameter 16 at the same index that downloadStepTube sets to 1; this
                    // step runs even when no diameter was written.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameter(0, 16, true, CommJob.IndexBytes("1,0,0,0"));
                    state = States.uploadStepCorrectionWait;
                    break;

                case States.uploadStepCorrectionWait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            // A nonzero value sends the job back to issue the same upload again,
                            // so these two states repeat as long as the device returns a nonzero
                            // value.
                            if (comm.GetDataInt(0) == 0)
                                state = States.initApplication;
                            else
                                state = States.uploadStepCorrection;
                        }
                        else
                            setError();
                    }
                    break;
                case States.initApplication:
                    subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                    // Only puls and flex sub-devices handle application parameters, starting with
                    // an upload of parameter 144; all other types move to PropVelocityCorrection.
                    if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(0, 144, true, CommJob.IndexBytes("0"));
                        state = States.waitApplication;
                        applicationIdx = 0;
                    }
                    else
                        state = States.PropVelocityCorrection;
                    break;
                case States.waitApplication:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // A nonzero value from parameter 144 ends the job successfully without
                            // writing any application parameter; zero starts the walk through
                            // applicationListStr.
                            if (comm.GetDataInt(0) != 0)
                            {
                                state = States.done;
                                success = true;
                                commFunctionState = JobStates.done;
                            }
                            else
                                state = States.downloadApplication;
                        }
                        else
                            setError();
                    }
                    break;
                case States.downloadApplication:
                    String[] applicationList = applicationListStr.Split(new Char[] { ',' });
                    // Past the last name the job ends successfully: with six names, applicationIdx
                    // 0 to 5 select entries and 6 ends the walk.
                    if (applicationIdx >= applicationList.Length)
                    {
                        state = States.done;
                        success = true;
                        commFunctionState = JobStates.done;
                    }
                    else
                    {
                        if (devData.Variables[applicationList[applicationIdx].ToString()] != null)
                        {
                            // Only a modified variable with a matching Parameter and a
                            // VvoTransaction is written; any other entry leaves state at
                            // downloadApplication, so the next call tries the next name.
                            if (devData.Variables[applicationList[applicationIdx]].Status == InstanceVariables.InstanceDataStatusTypes.validModified)
                            {
                                Parameter p = parList.Items.GetItemByName(applicationList[applicationIdx]);
                                if (p != null)
                                {
                                    changedParameterList.Add(p.Name);
                                    Transaction t = transactionsList.Items.GetItemByName(p.TransactionName);
                                    if ((t != null) && (t is VvoTransaction))
                                    {
                                        VvoTransaction vvo = t as VvoTransaction;
                                        // The index array follows the transaction's index list:
                                        // reference entries are evaluated against devData, enum
                                        // entries become 0, and the rest take their constant
                                        // IndexValue.
                                        int[] index = new Int32[vvo.IndexList.Length];
                                        for (int n = 0; n < index.Length; n++)
                                        {
                                            VvoIndex vi = vvo.IndexList[n];
                                            if (vi is VvoIndexRef)
                                                index[n] = (vi as VvoIndexRef).GetData(null, devData);
                                            else
                                                if (vi is VvoIndexEnum)
                                                index[n] = 0;
                                            else
                                                index[n] = (vi as VvoIndexConst).IndexValue;
                                        }
                                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                        // The transaction number is used as the parameter number,
                                        // and the variable's string value is the data.
                                        comm.AddParameter(0, vvo.Number, true, index);
                                        comm.SetData(0, devData.GetVariable(applicationList[applicationIdx]).ValueStr);
                                        state = States.downloadApplicationWait;
                                    }
                                }
                            }
                        }
                        // Incremented even when a packet was just issued, so after
                        // downloadApplicationWait the walk resumes at the next name.
                        applicationIdx++;
                    }
                    break;
                case States.downloadApplicationWait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            state = States.downloadApplication;
                        else
                            setError();
                    }
                    break;
                case States.PropVelocityCorrection:
                    // Only flex sub-devices go on to the unfreeze-curves job; any other type
                    // finishes successfully here.
                    subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                    if (
                        (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex) && (devData.Variables["PropagationVelocityCorrection"].ToString() != null))
                    {
                        // When PropagationVelocityCorrection is not marked allDataLoaded,
                        // FalseSignal is flagged as modified before the child job is created.
                        if (devData.Variables["PropagationVelocityCorrection"].Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                                devData.Variables["FalseSignal"].Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        // The child is built with this job's comm server, context, device data and
                        // lookup lists, as a download operation.
                        unfreezeCurves = new SpecialCommFunctionUnfreezeCurves(commServer, context, CommFunctionOperations.download,
                                                                        devData, parList, transactionsList);
                        state = States.PropVelocityCorrectionWait;
                    }
                    else
                    {
                        state = States.done;
                        success = true;
                        commFunctionState = JobStates.done;
                    }
                    break;
                case States.PropVelocityCorrectionWait:
                    // The child job runs one step per pass of this job. This job finishes once the
                    // child reports done, with the child's success, status and error message.
                    unfreezeCurves.DoJob();
                    if (unfreezeCurves.CommFunctionState == JobStates.done)
                    {
                        state = States.done;
                        success = unfreezeCurves.Success;
                        // Copying the child's status and message lets the caller read the result
                        // from this job alone.
                        commStatus = unfreezeCurves.CommStatus;
                        errorMessage = unfreezeCurves.ErrorMessage;
                        commFunctionState = JobStates.done;
                    }
                    break;
            }

        }

        //######################################################################

        public override void Cancel()
        {
            // Releases the pending packet if one was created; state is left unchanged.
            if (comm != null)
                comm.Release();
        }

        //######################################################################

        private void setError()
        {
            // Reads status and error text from the current packet, so it runs only after a packet
            // was polled; status 5 with error text T gives "E5", a newline, then T.
            state = States.done;
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            commFunctionState = JobStates.done;
        }

    }
}

//###############################################################################
