/*
 * Drives a download as a state machine that moves at most one state per doJob call. It uploads the
 * change counters, writes all changed parameters in one packet, writes the modification date, then
 * runs a CommJobUploadModbus reload whose variables replace devData. Packet states build a
 * NetCommWrapper packet that the next state polls. Helper states create a special comm function,
 * and the next state calls its DoJob until it reports done. Rejected single parameters are logged
 * in errorLogger, while a failed packet or helper sends the job to doneError.
 */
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
    public class CommJobDownloadModbus : CommJobDownloadMet6xx
    {
        #region Constructors and Destructor
        /// <summary>
        /// Passes every argument unchanged to the Met6xx base, which supplies the inherited fields
        /// used in doJob.
        /// </summary>
        public CommJobDownloadModbus(JobRequestData initData,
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
        /// Upload job created in the reload state. Its variables replace devData when it succeeds.
        /// </summary>
        CommJobUploadModbus reloadJob;
        #endregion

        #region Service Methods

        #region Communication Job Methods

        /// <summary>
        /// Finite state machine that controls the jobs current state
        /// </summary>
        protected override void doJob()
        {
            // This check runs on every call before the switch, so a release request ends the job
            // at the next call with lastError set to Canceled.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            // Each call handles one state. A wait state stays put until its packet or helper
            // completes, so the caller must keep calling doJob until jobDone is set.
            switch (state)
            {
                // wait for external actions
                case States.preDownloadActions:
                // Nothing in this method leaves these two states, so the state has to be changed
                // outside doJob.
                case States.waitPreDownloadActions:
                    break;

                case States.notStarted:
                    // The step weights add up to 5+5+30+10 = 50 on top of the starting 10, keyed
                    // by state number.
                    progressData.StartPerc = 10;
                    progressData.AddStep((int)States.notStarted, 5, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.waitBaseData, 5, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.standardParameter, 30, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.modificationDate, 10, dictionary.Text("103"));

                    progress = progressData.GetProgressInfo((int)state, 0.5d, jobType); // after each command the state will be increased by 1

                    
                    // Helper that uploads the change counters. waitBaseData calls its DoJob once
                    // per pass.
                    changeCounterLoader = new SpecialCommFunctionChangeCounterMet(commServer, context,
                                                                SpecialCommFunctions.CommFunctionOperations.upload,
                                                                devData, parList, transactionsList);
                    state = States.waitBaseData;
                    break;

                case States.waitBaseData:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);

                    changeCounterLoader.DoJob();
                    if (changeCounterLoader.CommFunctionState == JobStates.done)
                    {
                        if (changeCounterLoader.Success)
                        {
                            // Success and the counter list are read only after the helper reports
                            // done.
                            changeCounters = changeCounterLoader.ChangeCounterList;

                            state = States.standardParameter;
                        }
                        else
                        {
                            // The error text is E, then the status number, a newline and the
                            // helper's message.
                            lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;


                case States.standardParameter:
                    comm = commServer.NewCommPacket( NetCommWrapper.Command.download);

                    // The inherited items collection is emptied so that only this run's changed
                    // parameters go into the packet.
                    items.Clear();
                    getDownloadItemList(items, changedParameterList);
                    for (int i = 0; i < items.Count; i++)
                    {
                        upDownloadItem item = (upDownloadItem)items[i];
                        VvoTransaction vvoTransaction = (VvoTransaction)item.LinkedTransaction;
                        // Slot i links the item to its packet entry, so GetParameterStatus below
                        // checks the same parameter.
                        item.CommIndex = i;
                        comm.AddParameter(item.CommIndex, vvoTransaction.Number, vvoTransaction.Escape == 1, item.VvoIndex);
                        item.SetDownloadData(comm, devData, parList);
                    }
                    state = States.waitStandardParameter;
                    break;

                case States.waitStandardParameter:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // VVOErrorCode is accepted like OK. In that case each item whose own
                        // status is not OK is asked for an error text, and every non-empty text is
                        // logged.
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

                            state = States.modificationDate;
                            // A failure in a later step still resets Success to false in
                            // doneError.
                            Success = true;
                        }
                        else
                        {
                            lastError = "E"+comm.GetCommStatus().ToString()+"\n"+comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;

                case States.modificationDate:
                    // Helper that writes the modification date. waitModificationDate drives it
                    // until it reports done.
                    modificationDate = new SpecialCommFunctionModificationDate(commServer, context,
                                                SpecialCommFunctions.CommFunctionOperations.download,
                                                devData, parList, transactionsList);
                    state = States.waitModificationDate;
                    break;

                case States.waitModificationDate:
                    modificationDate.DoJob();
                    if (modificationDate.CommFunctionState == JobStates.done)
                    {
                        if(modificationDate.Success)
                            state = States.reload;
                        else
                        {
                            lastError = "E" + modificationDate.CommStatus.ToString() + "\n" + modificationDate.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.reload:
                    JobRequestData initDataReload = new JobRequestData();
                    initDataReload.JobType = JobTypes.uploadGui;
                    // The reload uses a separate upload job of type uploadGui with the same data,
                    // lists and changedParameterList.
                    reloadJob = new CommJobUploadModbus(initDataReload, commServer, devData, parList, transactionsList, context, dictionary, changedParameterList);
                    state = States.waitReload;
                    break;

                case States.waitReload:
                    // Progress is not updated while the reload runs. Only doneOk or doneError set
                    // it to 100.
                    reloadJob.DoJob();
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
                    // The terminal states set jobDone and repeat the same assignments if doJob is
                    // called again.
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
            // In this class commStatus is set only in waitStandardParameter. A parameter download
            // that ended with VVOErrorCode therefore returns error info even when Success is true.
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
            // Only the packet currently in comm is released, and only when one exists.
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
