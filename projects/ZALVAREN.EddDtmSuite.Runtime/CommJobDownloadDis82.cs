/*
 * Drives a download to the device as a state machine that moves at most one state per doJob call.
 * It first uploads the change counters, then writes every changed parameter in one packet, then
 * may write the four displayed-value selections and read-modify-write the HART master mode value,
 * then writes the modification date and finally runs an upload job to reload the data. Packet
 * states build a NetCommWrapper packet, and the wait state after each one polls it until PollAsync
 * reports completion. The change counters loaded first can force the display and HART steps to run
 * even when the related variables are unmodified.
 */
using System;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Downloads the variables to the device, including local settings of the device dtm.
    /// Performs an upload afterwards a return the downloaded and the read data.
    /// </summary>
    /// <remarks>
    /// This job class can only be used for Met6xx devices.
    /// There are three steps:
    ///   - prepare all data:
    ///     - download all variables to the device that can be found in the description and have been changed
    ///   - update the change counters that are device specific:
    ///   - update the modification date:
    ///   - reload all data from the device
    /// </remarks>
    public class CommJobDownloadDis82 : CommJobDownloadMet6xx
    {
        #region Constructors and Destructor
        /// <summary>
        /// Passes every argument unchanged to the Met6xx base. The fields used below, such as comm,
        /// items, changeCounters, progressData and errorLogger, are not declared in this class.
        /// </summary>
        public CommJobDownloadDis82(JobRequestData initData,
                                        NetCommWrapper commServer,
                                        InstanceVariables devData,
                                        Parameters parList,
                                        Transactions transactionsList,
                                        DtmContext context,
                                        TextProvider dictionary)
                                        : base(initData, commServer, devData, parList, transactionsList, context, dictionary)
        {
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Upload job created in the reload state and driven from waitReload. When it succeeds, its
        /// variables replace devData.
        /// </summary>
        CommJobUploadJobDis82 reloadJob;
        #endregion

        #region Service Methods

        #region Communication Job Methods

        /// <summary>
        /// Finite state machine that controls the jobs current state
        /// </summary>
        protected override void doJob()
        {
            // This check runs on every call before the switch, so a release request ends the job
            // at the next call whatever state it is in.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            // Each call handles exactly one state. Start states build a packet or helper and set
            // the matching wait state, and a wait state stays put until its work completes, so the
            // caller must keep calling doJob.
            switch (state)
            {
                // wait for external actions
                case States.preDownloadActions:
                // Nothing in this method moves the job out of these two states, so the state has
                // to be changed outside doJob.
                case States.waitPreDownloadActions:
                    break;

                case States.notStarted:
                    // The step weights add up to 5+5+30+20+30 = 90 on top of the starting 10. Each
                    // step is keyed by the state number that later GetProgressInfo calls pass in.
                    progressData.StartPerc = 10;
                    progressData.AddStep((int)States.notStarted, 5, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.waitBaseData, 5, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.standardParameter, 30, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.downloadDisplayedValueSel, 20, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.modificationDate, 30, dictionary.Text("103"));

                    progress = progressData.GetProgressInfo((int)state, 0.5d, jobType); // after each command the state will be increased by 1

                    // Helper that uploads the change counters. waitBaseData drives it by calling
                    // its DoJob until it reports done.
                    changeCounterLoader = new SpecialCommFunctionChangeCounterMet(commServer, context,
                                                                SpecialCommFunctions.CommFunctionOperations.upload,
                                                                devData, parList, transactionsList);
                    state = States.waitBaseData;
                    break;

                case States.waitBaseData:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);

                    // Called once per pass. Success and ChangeCounterList are read only after
                    // CommFunctionState reports done.
                    changeCounterLoader.DoJob();
                    if (changeCounterLoader.CommFunctionState == JobStates.done)
                    {
                        if (changeCounterLoader.Success)
                        {
                            // These counters are consulted later in downloadDisplayedValueSel and
                            // uploadHartMasterMode.
                            changeCounters = changeCounterLoader.ChangeCounterList;

                            state = States.standardParameter;
                        }
                        else
                        {
                            // The error text is E, then the status number, a newline and the
                            // helper's message. For status 5 the first line reads E5.
                            lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.standardParameter:
                    // A single download packet carries every changed parameter.
                    comm = commServer.NewCommPacket( NetCommWrapper.Command.download);

                    // items is an inherited collection that is filled again each time this state
                    // runs, so it is emptied first.
                    items.Clear();
                    getDownloadItemList(items, changedParameterList);
                    for (int i = 0; i < items.Count; i++)
                    {
                        upDownloadItem item = (upDownloadItem)items[i];
                        VvoTransaction vvoTransaction = (VvoTransaction)item.LinkedTransaction;
                        // CommIndex links each item to its slot in the packet, so the status check
                        // in waitStandardParameter finds the same entry. With three items the
                        // slots are 0, 1 and 2.
                        item.CommIndex = i;
                        comm.AddParameter(item.CommIndex, vvoTransaction.Number, vvoTransaction.Escape == 1, item.VvoIndex);
                        // The item writes its value from devData into the slot just added for it.
                        item.SetDownloadData(comm, devData, parList);
                    }
                    state = States.waitStandardParameter;
                    break;

                case States.waitStandardParameter:
                    // The packet's own progress fraction is reported as the completion of this
                    // state.
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // VVOErrorCode is accepted like OK, so the job goes on. In that case each
                        // item whose own status is not OK is asked for an error text, and every
                        // non-empty text is logged.
                        if(commStatus == (int)NetCommWrapper.VVOCommState.OK ||
                            commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode ) // supress error messages
                        {
                            if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            {
                                for (int i = 0; i < items.Count; i++)
                                {
                                    // check the status of every parameter
                                    upDownloadItem item = (upDownloadItem)items[i];
                                    if (comm.GetParameterStatus(item.CommIndex) != (int)NetCommWrapper.VVOCommState.OK)
                                    {
                                        string errorText = item.GetErrorInfo(comm, parList, context, devData, dictionary, transactionsList);
                                        if (errorText != "")
                                            errorLogger.Add(errorText);
                                    }

                                }
                            }


                            state = States.downloadDisplayedValueSel;
                            // A later step that ends in doneError still resets Success to false.
                            Success = true;
                        }
                        else
                        {
                            lastError = "E"+comm.GetCommStatus().ToString()+"\n"+comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;

                case States.downloadDisplayedValueSel:
                    // Locates the ChangeCounterAb entry by passing a new ChangeCounter that
                    // carries only that name.
                    int changeCounterDisValSel = changeCounters.IndexOf(new ChangeCounter("ChangeCounterAb"));
                    // The selections are written when any of the four was modified locally, or
                    // when the ChangeCounterAb entry reports IsEqual false.
                    if (devData.GetVariable(@"DisplayedValue1Sel").Status == InstanceVariables.InstanceDataStatusTypes.validModified ||
                        devData.GetVariable(@"DisplayedValue2Sel").Status == InstanceVariables.InstanceDataStatusTypes.validModified ||
                        devData.GetVariable(@"DisplayedValue3Sel").Status == InstanceVariables.InstanceDataStatusTypes.validModified ||
                        devData.GetVariable(@"DisplayedValue4Sel").Status == InstanceVariables.InstanceDataStatusTypes.validModified ||
                        !((ChangeCounter)changeCounters[changeCounterDisValSel]).IsEqual())
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                        // commIndex runs across all four displays at three parameters each and
                        // ends at 12. Display 1 uses slots 0 to 2 and display 4 uses slots 9 to
                        // 11.
                        int commIndex = 0;
                        for (int i = 0; i <= 3; i++)
                        {
                            // For i from 0 to 3 this builds the names DisplayedValue1Sel to
                            // DisplayedValue4Sel.
                            int selectionValue = devData.GetVariable(@"DisplayedValue" + (i + 1).ToString() + "Sel").ValueInt;
                            int assignment = 0;
                            int unit = 0;
                            // Picks the assignment and unit written alongside the selection.
                            // Selection 12 sends 12 with assignment 2 and unit 1, and any
                            // selection not listed sends 0 for both.
                            switch (selectionValue)
                            {
                                case 0: // NONE - should not exist
                                    unit = 2;
                                    assignment = 1;
                                    break;
                                case 3: // OUTPUT
                                    unit = 2;
                                    assignment = 1;
                                    break;
                                case 11:    // m
                                    unit = 1;
                                    assignment = 1;
                                    break;
                                case 12:    // cm
                                    unit = 1;
                                    assignment = 2;
                                    break;
                                case 13:    // mm
                                    unit = 1;
                                    assignment = 3;
                                    break;
                                case 14:    // ft/ in
                                    unit = 1;
                                    assignment = 4;
                                    break;
                            }

                            // All three writes for display i share the index array {1, 18+i, 3},
                            // which is 18 for display 1 and 21 for display 4. They differ only in
                            // parameter number: 149, 35 and 36.
                            comm.AddParameter(commIndex, 149, true, new int[] { 1, 18 + i, 3 });
                            comm.SetData(commIndex++, selectionValue);

                            comm.AddParameter(commIndex, 35, true, new int[] { 1, 18 + i, 3 });
                            comm.SetData(commIndex++, assignment);

                            comm.AddParameter(commIndex, 36, true, new int[] { 1, 18 + i, 3 });
                            comm.SetData(commIndex++, unit);
                        }

                        state = States.waitDownloadDisplayedValueSel;
                    }
                    else
                        state = States.uploadHartMasterMode;
                    break;

                case States.waitDownloadDisplayedValueSel:
                    // If this packet is rejected, one summary entry is logged for the whole
                    // selection, not one per parameter as in waitStandardParameter.
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK ||
                            commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode ) // supress error messages
                        {
                            state = States.uploadHartMasterMode;
                            if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                errorLogger.Add("Display Value Selection");
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;

                case States.uploadHartMasterMode:
                    // Locates the ChangeCounterSb entry by name, in the same way as
                    // ChangeCounterAb above.
                    int changeCounterSbIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounterSb"));
                    // The HART master mode is written only when HartMasterModeSel was modified or
                    // the ChangeCounterSb entry reports a difference. Otherwise the job moves
                    // straight to the modification date.
                    if (devData.GetVariable(@"HartMasterModeSel").Status == InstanceVariables.InstanceDataStatusTypes.validModified ||
                        !((ChangeCounter)changeCounters[changeCounterSbIndex]).IsEqual())
                    {
                        // Parameter 42 is read first so that the write below keeps the rest of its
                        // value.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                        comm.AddParameter(1, 42, true, new int[] { 1, 0, 0 });

                        state = States.waitUploadHartMasterMode;
                    }
                    else
                    {
                        state = States.modificationDate;
                    }
                    break;

                case States.waitUploadHartMasterMode:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK ||
                            commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode ) // supress error messages
                        {
                            // If the read is rejected, the write is skipped and the job goes on to
                            // the modification date after logging.
                            if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            {
                                errorLogger.Add("Reading HART Master Mode");
                                state = States.modificationDate;
                            }
                            else
                            {
                                // The bit with value 2 follows HartMasterModeSel. From a read
                                // value of 5, selection 1 gives 7 and any other selection leaves
                                // 5. From 7, selection 0 gives 5.
                                int challengeValue = comm.GetDataInt(1);
                                if (devData.GetVariable(@"HartMasterModeSel").ValueInt == 1)
                                    challengeValue |= 2;
                                else
                                    challengeValue &= ~2;

                                // A new download packet replaces the read packet in comm. It uses
                                // the same parameter number and index in slot 1.
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                comm.AddParameter(1, 42, true, new int[] { 1, 0, 0 });
                                comm.SetData(1, challengeValue);

                                state = States.waitDownloadHartMasterMode;
                            }
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;

                case States.waitDownloadHartMasterMode:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        // Once the write packet completes, the job always continues to the
                        // modification date. A status other than OK only adds a log entry.
                        if (commStatus != (int)NetCommWrapper.VVOCommState.OK)
                            errorLogger.Add("Writing HART Master Mode");

                        state = States.modificationDate;
                    }
                    break;

                case States.modificationDate:
                    // Helper that writes the modification date. waitModificationDate drives it by
                    // calling its DoJob until it reports done.
                    modificationDate = new SpecialCommFunctionModificationDate(commServer, context,
                                                                SpecialCommFunctions.CommFunctionOperations.download,
                                                                devData, parList, transactionsList);
                    state = States.waitModificationDate;
                    break;

                case States.waitModificationDate:
                    modificationDate.DoJob();
                    if (modificationDate.CommFunctionState == JobStates.done)
                    {
                        // Progress for this state is updated only after the helper has finished.
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        if (modificationDate.Success)
                            state = States.reload;
                        else
                        {
                            lastError = "E" + modificationDate.CommStatus.ToString() + "\n" + modificationDate.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.reload:
                    // The reload runs a separate upload job of type uploadGui. It gets the same
                    // device data, parameter list, transaction list and changedParameterList.
                    JobRequestData initDataReload = new JobRequestData();
                    initDataReload.JobType = JobTypes.uploadGui;
                    reloadJob = new CommJobUploadJobDis82(initDataReload, commServer, devData, parList, transactionsList, context, dictionary, changedParameterList);
                    state = States.waitReload;
                    break;

                case States.waitReload:
                    reloadJob.DoJob();
                    // The reload job's Percent runs up to 100, so dividing by 100 gives this
                    // state's fraction. For example, 40 percent becomes 0.4.
                    progress = progressData.GetProgressInfo((int)state, reloadJob.Progress.Percent / 100d, jobType);   // devide by 100
                    if (reloadJob.JobState == JobStates.done)
                    {
                        // The whole job's result follows the reload job.
                        Success = reloadJob.Success;
                        if (!Success)
                        {
                            lastError = reloadJob.GetLastError();
                            state = States.doneError;
                        }
                        else
                        {
                            state = States.doneOk;
                            // devData now refers to the reload job's variables, which GetVariables
                            // returns.
                            devData = reloadJob.GetVariables();
                        }
                    }
                    break;

                case States.doneOk:
                    // The terminal states set jobDone so that the caller stops. They repeat the
                    // same assignments if doJob is called again.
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

        /// <summary>
        /// Backuping of data to be able to give a feedback
        /// </summary>
        /// <see cref="ZALVAREN.EddDtmSuite.Runtime.CommJob.GetSpecificData"/>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Device data is returned only when the last stored packet status is OK and the job
            // succeeded. Each packet wait state overwrites commStatus, so a VVOErrorCode from the
            // last checked packet produces error info even when Success is true.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK && Success)
            {
                CsrUpDownload specificData = new CsrUpDownload();
                specificData.DeviceName = deviceName;
                res.SpecificData = specificData;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        /// <summary>
        /// Release a job (if it hasn't run already)
        /// </summary>
        /// <see cref="ZALVAREN.EddDtmSuite.Runtime.CommJob.Release"/>
        public override void Release()
        {
            // Only the packet currently held in comm is released. The null check covers the case
            // where no packet was ever created.
            if (comm != null)
                comm.Release();
        }
        #endregion

        #region Accessor Methods
        /// <summary>
        /// Return the variables of the DTM, read during the job
        /// </summary>
        /// <returns>The read variables</returns>
        /// <see cref="ZALVAREN.EddDtmSuite.Runtime.CommJob.GetVariables"/>
        public override InstanceVariables GetVariables()
        {
            // After a successful reload, this is the reload job's variable set.
            return devData;
        }

        /// <remarks>
        /// always return true, because the data always have to be send to the device
        /// </remarks>
        public override bool VariablesChanged
        {
            get { return true; }
        }

        #endregion

        #endregion
    }
}
