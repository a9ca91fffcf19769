/*
 * Runs an assistant download as a two-phase state machine that advances one step per doJob call.
 * It reads assiMode and distance from the job's init XML, creates a calculation sub-job and drives
 * it to completion. It then takes that job's variables and creates a download sub-job that sends
 * only changed values, driving it in the same way. devData is handed from one phase to the next,
 * so whatever the last finished sub-job returned becomes the job's result. A release request stops
 * the machine before any further step.
 */
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Summary description for CommJobAssiDn.
    /// </summary>
    public class CommJobAssiDnP3 : CommJob
    {
        #region Constructor

        /// <summary>
        /// Keeps the variable sets, parameter list, transaction list and context so they can be
        /// passed unchanged to the calculation and download sub-jobs built later in doJob.
        /// </summary>
        public CommJobAssiDnP3(JobRequestData initData, NetCommWrapper commServer,
                            InstanceVariables onlineData, InstanceVariables devData,
                            Parameters parList, Transactions transactionsList,
                            DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            this.jobType = JobTypes.assistantDownload;
            this.state = States.notStarted;
            this.onlineData = onlineData;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            this.initData = initData;

            iniDoc = new System.Xml.XmlDocument();
            // SpecificData must be well-formed XML; its root carries the assiMode and distance
            // attributes read later.
            iniDoc.LoadXml(initData.SpecificData);
        }

        #endregion

        #region Job methods

        /// <summary>
        /// Runs one state step per call; a release request ends the job as canceled before any
        /// step.
        /// </summary>
        protected override void doJob()
        {
            // Once this triggers, neither sub-job is driven again, and devData keeps whatever
            // value it held at that moment.
            if (releaseRequest)
            {
                this.state = States.doneError;
                lastError = "Canceled";
                this.Success = false;
                this.jobDone = true;
                return;
            }
            switch (state)
            {
                case States.notStarted:
                    this.Success = true;
                    
                    this.progressData.StartPerc = 0;
                    this.progressData.EndPerc = 100;
                    // Two progress steps with the same text are registered at 40 and 80 percent of
                    // the 0 to 100 range.
                    this.progressData.AddStep((int)States.waitingStep1, 40.0, dictionary.Text("staff_sId_120215_140947"));
                    this.progressData.AddStep((int)States.waitingStep2, 80.0, dictionary.Text("staff_sId_120215_140947"));
                    // Only assiMode "ERCalculate" starts the work; any other value ends the
                    // job with an error.
                    this.assiMode = iniDoc.DocumentElement.GetAttribute("assiMode");

                    // The comparison is an ordinal, case-sensitive string match, so a value such
                    // as "ercalculate" also goes to doneError.
                    if (assiMode == "ERCalculate")
                    {
                        state = States.erCalculate;
                    }
                    else
                    {
                        // The job is not finished yet; the next call reaches the doneError case,
                        // which sets jobDone.
                        lastError = "Unsupported assiMode: " + assiMode;
                        state = States.doneError;
                    }
                    return;
                //-----------------------
                case States.erCalculate:
                    // Builds a one-element request; for example, a distance of "12.5" in the init
                    // data gives <ERCalculate distance="12.5"/>.
                    System.Xml.XmlDocument doc_tmp = new System.Xml.XmlDocument();
                    doc_tmp.LoadXml("<ERCalculate/>");
                    System.Xml.XmlElement ele_tmp = (System.Xml.XmlElement)doc_tmp.SelectSingleNode("ERCalculate");
                    // The distance value is passed through unchanged from the job's own init data
                    // to the calculation job.
                    ele_tmp.SetAttribute("distance", iniDoc.DocumentElement.GetAttribute("distance"));

                    string xmlData_tmp = doc_tmp.InnerXml.ToString();
                    JobRequestData initData_tmp = new JobRequestData();
                    initData_tmp.JobType = JobTypes.erCalculate;
                    initData_tmp.SpecificData = xmlData_tmp;

                    // The sub-job shares this job's commServer and devData. It is not run on this
                    // call; its first DoJob happens on the next cycle.
                    erCalculateJob = new CommJobERCalculateP3(initData_tmp, commServer,
                        devData, parList, transactionsList, context, dictionary);
                    state = States.waitingERCalculate;
                    return;

                //-----------------------
                case States.waitingERCalculate:
                    // The sub-job is driven from this job's cycle and checked each call until it
                    // reports done.
                    erCalculateJob.DoJob();
                    // The state is checked right after DoJob, so a sub-job that finishes during
                    // this call is handled in the same cycle.
                    if (erCalculateJob.JobState == JobStates.done)
                    {
                        this.Success = erCalculateJob.Success;
                        if (this.Success == false)
                        {
                            lastError = erCalculateJob.GetLastError();
                            state = States.doneError;
                        }
                        else
                        {
                            state = States.download;
                            // The variables returned by the calculation replace devData, so the
                            // download sends the calculated values.
                            devData = erCalculateJob.GetVariables();
                        }
                    }
                    return;                

                //-----------------------
				case States.download:
                    
                    // At this point devData holds the variables returned by the calculation job.
                    // They are serialized into the download request.
                    DtmLibrary.DtmMethodArgument dmArgs = new DtmLibrary.DtmMethodArgument(devData, context, dictionary);
                    DtmLibrary.DownloadRequestInfo downloadRequestInfo = new DtmLibrary.DownloadRequestInfo();
                    downloadRequestInfo.InstanceDataXml = dmArgs.Variables.Serialize();
                    // Only changed variables are downloaded, not the full parameter set.
                    downloadRequestInfo.DownloadAll = false;
                    downloadRequestInfo.SynchronizedMode = false;

                    JobRequestData initData_DOWNLOAD = new JobRequestData();
                    // The download runs as a GUI download that blocks the GUI and shows progress,
                    // but sends no FDT OnProgress events.
                    initData_DOWNLOAD.JobType = JobTypes.downloadGui;
                    initData_DOWNLOAD.SpecificData = downloadRequestInfo.Serialize();
                    initData_DOWNLOAD.HideProgress = false;
                    initData_DOWNLOAD.SendFdtOnProgress = false;
                    initData_DOWNLOAD.BlockingGui = true;

                    bool noSubParId = true;

                    // onlineData is used only here, where it is passed on to the download job.
                    downloadJob = new CommJobDownloadP3(initData_DOWNLOAD, commServer,
                        devData, parList, transactionsList, context, dictionary, onlineData, noSubParId);
                    state = States.waitingDownload;
                    return;

                //-----------------------
				case States.waitingDownload:
                    downloadJob.DoJob();
					if(downloadJob.JobState == JobStates.done)
                    {
						this.Success = downloadJob.Success;
						if (this.Success == false)
						{
							lastError = downloadJob.GetLastError();
							state = States.doneError;
						}
						else
						{
							state = States.doneOK;
							// The final devData comes from the download job and is what
							// GetVariables and GetSpecificData return.
							devData = downloadJob.GetVariables();
						}
						
					}
					return;
                    

                //-----------
                case States.doneOK:
                    // doneOK is reached one call after the download finishes, because
                    // waitingDownload only changes the state. Further calls repeat this terminal
                    // step.
                    this.progress = new ProgressInfo(this.jobType, "", 100, false);
                    this.Success = true;
                    this.jobDone = true;
                    return;

                case States.doneError:
                    this.progress = new ProgressInfo(this.jobType, "", 100, false);
                    this.Success = false;
                    this.jobDone = true;
                    return;
            }
        }

        /// <summary>
        /// Only the comm packet is released here; this method does not release the calculation or
        /// download sub-jobs.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// commStatus is never assigned in this class, so it stays 0 and the serialized variables
        /// are always returned.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            switch (commStatus)
            {
                case 0:
                    res.SpecificData = devData.Serialize();
                    break;
                default:
                    res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
                    break;
            }
        }

        #endregion
        //--------------------------
        public override InstanceVariables GetVariables()
        {
            // Returns the constructor's devData until a phase completes, then the calculation
            // result, and finally the download job's variables.
            return this.devData;
        }
        public override bool VariablesChanged
        {
            // Reports a change unconditionally so callers always take the variables from this job.
            get { return true; }
        }

        #region States

        /// <summary>
        /// waitingStep1 and waitingStep2 appear only as progress step ids in the notStarted case;
        /// the switch has no case for them.
        /// </summary>
        private enum States
        {
            notStarted,
            erCalculate,
            waitingERCalculate,
            waitingStep1,
            waitingStep2,
            download,
            waitingDownload,
            doneOK,
            doneError
        }

        #endregion

        /// <summary>
        /// Set to notStarted in the constructor, and changed only inside doJob.
        /// </summary>
        private States state;
        private int commStatus;

        private InstanceVariables devData;
        private InstanceVariables onlineData;
        private Parameters parList;
        private Transactions transactionsList;
        private DtmContext context;
        private CommPacket comm;
        private string assiMode;

        private System.Xml.XmlDocument iniDoc;

        /// <summary>
        /// Both sub-job fields stay null until the state that creates them has run, and they are
        /// read only in their matching waiting states.
        /// </summary>
        private CommJobERCalculateP3 erCalculateJob;
        private CommJobDownloadP3 downloadJob;
        private JobRequestData initData;
    }
}
