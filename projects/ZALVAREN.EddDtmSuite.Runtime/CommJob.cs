/*
 * Runs device communication jobs as small state machines and carries their requests and results as
 * XML. Each call to DoJob advances a job one step: the first call moves it from waiting to inWork,
 * and it becomes done once a subclass's doJob sets jobDone. A cyclic job that is done can be put
 * back to waiting through Suspend, which also calls the subclass's restart. A job stays needed
 * while it has an FDT invoke id or at least one registered GUI id, and until release is requested.
 * JobRequestData describes a request, and CommServiceResult carries the outcome with one of the
 * Csr* payloads in its SpecificData.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public abstract class CommJob
    {
        /// <summary>
        /// If this is empty and no GUI is registered, NoLongerNeeded reports true.
        /// </summary>
        public string FdtInvokeId { get { return fdtInvokeId; } set { fdtInvokeId = value; } }
        public string OwnerId { get { return ownerId; } set { ownerId = value; } }
        public bool FdtAbortRequest { get { return fdtAbortRequest; } set { fdtAbortRequest = value; } }
        public bool Canceled { get { return canceled; } set { canceled = value; } }
        /// <summary>
        /// The base class always reports false; subclasses can override it.
        /// </summary>
        public virtual bool VariablesChanged { get { return false; } }
        /// <summary>
        /// Holds the DateTime.Now ticks of the first DoJob call made while the job was waiting; it
        /// is 0 before that and again after Suspend.
        /// </summary>
        public long ExecutionStarted { get { return executionStarted; } }
        public bool HideProgress { get { return hideProgress; } set { hideProgress = value; } }
        public bool SendFdtOnProgress { get { return sendFdtOnProgress; } set { sendFdtOnProgress = value; } }
        /// <summary>
        /// The Progress getter reads this: a job that is done and not successful reports a
        /// substitute progress object.
        /// </summary>
        public bool Success { get { return success; } set { success = value; } }
        public int Priority { get { return priority; } set { priority = value; } }
        /// <summary>
        /// Starts at 0 and is changed by Suspend or by a caller; this class only stores it.
        /// </summary>
        public long NextStartTime { get { return nextStartTime; } set { nextStartTime = value; } }
        public bool ReleaseActionRequired { get { return releaseActionRequired; } set { releaseActionRequired = value; } }
        /// <summary>
        /// GUI invoke ids that keep the job alive; RegisterGui keeps it free of duplicates.
        /// </summary>
        private ArrayList guiList;                  // list of invokeids
        protected bool releaseActionRequired;
        private bool sendFdtOnProgress;

        /// <summary>
        /// oneShot is the default set by the constructor; only cyclic jobs can be re-armed by
        /// Suspend.
        /// </summary>
        public enum JobModes
        {
            oneShot,
            cyclic
        }
        /// <summary>
        /// DoJob only moves these forward (waiting, inWork, done); Suspend is the only way back to
        /// waiting.
        /// </summary>
        public enum JobStates
        {
            waiting,
            inWork,
            done
        }
        public enum JobTypes
        {
            undefined,
            ident, equalCheck, uploadFdt, downloadFdt, singleDeviceDataFdt, singleDeviceDataFdtP3, onlineCompareFdt,
            getDeviceStatus, scanFdt, uploadGui, uploadGuiNonSync, downloadGui, dynamicValues,
            deviceTrend, reset, dcMeasurement, deviceDetails, deviceCurves, falseSignal, eventList,
            errorList, simulation, bedienhandle, singleVvoParameterUpload, singleVvoParameterDownload,
            singleVvo3Parameter, fileUpload, firmwareUpdate, vvoPassword, changeSlaveAddress, changeDeviceAddress, lockingP3, lockingProTrac, lockingMET, lockingDis82, eventTestMet,
            dataCollect, silDocument, standardization, offsetCorrection, offsetCorrectionBarP3, currentOutputCalibration,
            hardwareExchangeP2, hardwareExchangeP3, hardwareExchangeP3Sil, hardwareVerifyP3Sil, echoCurveStorage,
            falseSignalCurveBlob, simCard, hwScan, vaporCalculate, modbusRegister, erCalculate, probeLenCalculate,
            assistantDownload, silProofTest, linearizationAssiDownload, slaveActivation, sensorTrimBarP3, checkTransaction
        }



        /// <summary>
        /// Records a deadline when it is constructed and later reports whether that deadline has
        /// passed; for example, new TimeoutCheck(5) made at 10:00:00 reports TimeOver from just
        /// after 10:00:05 onwards.
        /// </summary>
        protected class TimeoutCheck
        {
            private DateTime timeoutTime;

            public TimeoutCheck (int seconds)
            {
                timeoutTime = DateTime.Now.AddSeconds (seconds);
            }
            public bool TimeOver
            {
                // DateTime.CompareTo gives -1 only when the deadline is earlier than now, so the
                // exact deadline instant does not yet count as over; it uses local time, so a
                // change to the system clock shifts the result.
                get { return timeoutTime.CompareTo (DateTime.Now) == -1; }
            }
        }

        private string fdtInvokeId;
        private string ownerId;
        private bool fdtAbortRequest;

        private JobModes jobMode;
        private JobStates jobState;
        public JobStates JobState { get { return jobState; } }
        public JobModes JobMode { get { return jobMode; } set { jobMode = value; } }
        protected JobTypes jobType;
        public JobTypes JobType { get { return jobType; } set { jobType = value; } }
        private int priority;
        private long nextStartTime;             // ticks
        protected long executionStarted;                // ticks
        /// <summary>
        /// Set by PrepareToRelease and never cleared here; once set, NoLongerNeeded is true
        /// whatever the ids are.
        /// </summary>
        protected bool releaseRequest;          // start release action
        protected bool pauseRequest;

        protected ProgressInfo progress;
        protected ProgressCounter progressData;
        protected TextProvider dictionary;
        private bool hideProgress;
        protected bool devDataChanged;

        protected InstanceVariables synchronizeData;
        protected RetryManager retryManager;

        /// <summary>
        /// Set by the subclass inside doJob; DoJob checks it after every step, and Suspend clears
        /// it again.
        /// </summary>
        protected bool jobDone;
        private bool success;
        private bool canceled;
        /// <summary>
        /// Starts empty; subclasses store the last failure text here, and GetLastError returns it.
        /// </summary>
        protected string lastError;
        protected ArrayList errorLogger;

        protected NetCommWrapper commServer;


        /// <summary>
        /// Every job starts waiting, in oneShot mode, with no error and fresh progress objects; the
        /// ids and progress flags are copied from the request.
        /// </summary>
        public CommJob(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary)
        {
            jobState = JobStates.waiting;

            fdtInvokeId = initData.FdtInvokeId;
            this.commServer = commServer;
            this.dictionary = dictionary;
            ownerId = initData.OwnerId;
            jobMode = JobModes.oneShot;
            guiList = new ArrayList();
            // An empty GuiId registers no GUI, so until RegisterGui is called only FdtInvokeId
            // keeps the job alive.
            if (initData.GuiId != "") guiList.Add(initData.GuiId);
            releaseActionRequired = false;
            releaseRequest = false;
            pauseRequest = false;
            jobDone = false;
            fdtAbortRequest = false;

            progress = new ProgressInfo();
            progressData = new ProgressCounter();
            errorLogger = new ArrayList();
            hideProgress = initData.HideProgress;
            sendFdtOnProgress = initData.SendFdtOnProgress;
            devDataChanged = false;
            canceled = false;
            synchronizeData = null;
            nextStartTime = 0;
            executionStarted = 0;
            lastError = "";
            // The retry manager gets the same comm server so it can ask how the device is
            // connected.
            retryManager = new RetryManager(commServer);
        }

        /// <summary>
        /// Calling this twice with the same id still stores the id only once, so one UnRegisterGui
        /// call removes it.
        /// </summary>
        public void RegisterGui(string guiInvokeId)
        {
            if (!guiList.Contains(guiInvokeId)) guiList.Add(guiInvokeId);
        }
        /// <summary>
        /// Does nothing if the id is absent; removing the last id while FdtInvokeId is empty makes
        /// NoLongerNeeded true.
        /// </summary>
        public void UnRegisterGui(string guiInvokeId)
        {
            if (guiList.Contains(guiInvokeId)) guiList.Remove(guiInvokeId);
        }
        /// <summary>
        /// A finished job that failed gets a newly built ProgressInfo for its job type instead of
        /// the working progress object; in every other case the live object itself is returned.
        /// </summary>
        public ProgressInfo Progress
        {
            get
            {
                if (jobState == JobStates.done && !success)
                {
                    return new ProgressInfo(jobType, "", 100, false);
                }
                return progress;
            }
        }
        /// <summary>
        /// For example, with FdtInvokeId "" and GUI "g1" registered this is false, and after
        /// UnRegisterGui("g1") it is true; PrepareToRelease makes it true at once.
        /// </summary>
        public bool NoLongerNeeded
        {
            get
            {
                if ((fdtInvokeId == "" && guiList.Count == 0) || releaseRequest) return true;
                return false;
            }
        }

        /// <summary>
        /// Turns a comma-separated list into integers, for example "3,7,12" becomes [3, 7, 12], and
        /// "" gives an empty array; list must not be null, and a segment that is not a number, such
        /// as the empty middle of "3,,4", makes Int32.Parse throw FormatException.
        /// </summary>
        public static int[] IndexBytes(String list)
        {
            if (list == "") return new int[0];
            String[] temp = list.Split(new char[] { ',' });
            int[] idx = new int[temp.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                idx[i] = Int32.Parse(temp[i]);
            }
            return idx;
        }

        /// <summary>
        /// Re-arms only a cyclic job that is done, and returns true when it does; in every other
        /// case, such as a one-shot job that is done or a cyclic job still working, it changes
        /// nothing and returns false.
        /// </summary>
        public bool Suspend(long nextStartTime)
        {
            if (jobState == JobStates.done && jobMode == JobModes.cyclic)
            {
                jobDone = false;
                jobState = JobStates.waiting;
                // restart runs after the state is reset, so the subclass can set up its own fields
                // before the next DoJob call runs doJob.
                restart();
                this.nextStartTime = nextStartTime;
                // Clearing this lets the next DoJob call from waiting record a new start time.
                executionStarted = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each call performs at most one doJob step; a job that finishes in its first step goes
        /// from waiting to done within one call, and calls made after done do nothing.
        /// </summary>
        public void DoJob()
        {
            switch (jobState)
            {
                case JobStates.waiting:
                    // Recorded only when leaving waiting, so later inWork steps keep the original
                    // start time.
                    executionStarted = System.DateTime.Now.Ticks;
                    jobState = JobStates.inWork;
                    doJob();
                    if (jobDone)
                    {
                        jobState = JobStates.done;
                    }
                    break;
                case JobStates.inWork:
                    doJob();
                    if (jobDone)
                    {
                        jobState = JobStates.done;
                    }
                    break;
                case JobStates.done:
                    break;
            }
        }
        /// <summary>
        /// The default step never sets jobDone, so a subclass that does not override this stays
        /// inWork for good.
        /// </summary>
        protected virtual void doJob()
        {
        }
        /// <summary>
        /// Called only from Suspend, after jobDone and the state have been reset.
        /// </summary>
        protected virtual void restart()
        {
            // must be redefined by cyclic jobs
        }
        /// <summary>
        /// Each concrete job decides how to release what it holds.
        /// </summary>
        public abstract void Release();

        public virtual InstanceVariables GetVariables()
        {
            return null;
        }
        /// <summary>
        /// The base version ignores the data.
        /// </summary>
        public virtual void NewDevData(InstanceVariables newDevData)
        {
            // used only by some jobs
        }
        public virtual void SetJobParameter(string jobParameter)
        {
            // used only by some jobs
        }
        public virtual InstanceVariables GetSynchronizeData()
        {
            return null;
        }
        /// <summary>
        /// Subclasses add their job-specific data to the shared result passed by reference.
        /// </summary>
        public abstract void GetSpecificData(ref CommServiceResult res);
        public String GetLastError()
        {
            return lastError;
        }
        public ArrayList GetErrorLog()
        {
            return errorLogger;
        }

        /// <summary>
        /// Only raises the flag; a doJob step already running is not interrupted, and the job is
        /// dropped through NoLongerNeeded.
        /// </summary>
        public void PrepareToRelease()
        {
            releaseRequest = true;
        }
        public bool PauseRequest
        {
            get { return pauseRequest; }
            set { pauseRequest = value; }
        }
        public override string ToString()
        {
            return (jobType).ToString();
        }

        /// <summary>
        /// The base class always allows release; subclasses can override this to refuse.
        /// </summary>
        public virtual bool CheckPrepareToReleaseAllowed()
        {
            return true;
        }

        /// <summary>
        /// Returns true for exactly two parameter status codes, 142 and 143, of the parameter at
        /// commIdx; every other status gives false.
        /// </summary>
        protected bool waitForSensor(CommPacket comm, int commIdx)
        {
            int s = comm.GetParameterStatus(commIdx);
            if (s == 143 || s == 142)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The base class never asks for an upload, whatever the counters are.
        /// </summary>
        public virtual bool UploadRequired(ChangeCounterArrayList changeCounters)
        {
            return false;
        }
    }

    /// <summary>
    /// XmlSerializer writes the fields marked XmlAttribute as attributes and SpecificData as a
    /// child element. The defaults are empty ids, job type undefined, a blocking GUI, progress
    /// shown and FDT progress sent; SpecificData stays null.
    /// </summary>
    [Serializable]
    public class JobRequestData
    {
        [XmlAttribute]
        public String FdtInvokeId;
        [XmlAttribute]
        public String OwnerId;
        [XmlAttribute]
        public String GuiId;
        [XmlAttribute]
        public CommJob.JobTypes JobType;
        [XmlAttribute]
        public bool BlockingGui;
        [XmlAttribute]
        public bool HideProgress;
        [XmlAttribute]
        public bool SendFdtOnProgress;
        public String SpecificData;

        public JobRequestData()
        {
            FdtInvokeId = String.Empty;
            GuiId = String.Empty;
            JobType = CommJob.JobTypes.undefined;
            BlockingGui = true;
            SendFdtOnProgress = true;
            HideProgress = false;
            OwnerId = String.Empty;
        }
        /// <summary>
        /// Writes through a StringWriter, so the XML declaration names UTF-16.
        /// </summary>
        public String Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof (JobRequestData));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            return sw.ToString();
        }
        /// <summary>
        /// XmlSerializer first calls the parameterless constructor, so fields missing from the XML
        /// keep its defaults; malformed content throws InvalidOperationException.
        /// </summary>
        public static JobRequestData DeSerialize(String content)
        {
            XmlSerializer serializer = new XmlSerializer(typeof (JobRequestData));
            StringReader sr = new StringReader(content);
            return (JobRequestData)serializer.Deserialize(sr);
        }
        /// <summary>
        /// Preset for a dynamic-values request that sends "&lt;Update/&gt;" as its specific data:
        /// it does not block the GUI, hides progress and sends no FDT progress.
        /// </summary>
        public static JobRequestData CreateJobRequestDataDynValues()
        {
            JobRequestData res = new JobRequestData();
            res.SpecificData = "<Update/>";
            res.JobType = CommJob.JobTypes.dynamicValues;
            res.BlockingGui = false;
            res.HideProgress = true;
            res.SendFdtOnProgress = false;
            return res;
        }
        /// <summary>
        /// Same preset as above, but the caller supplies the specific data.
        /// </summary>
        public static JobRequestData CreateJobRequestDataDynValues(string specificData)
        {
            JobRequestData res = new JobRequestData();
            res.SpecificData = specificData;
            res.JobType = CommJob.JobTypes.dynamicValues;
            res.BlockingGui = false;
            res.HideProgress = true;
            res.SendFdtOnProgress = false;
            return res;
        }
        /// <summary>
        /// Unlike the dynamic-values presets, this one blocks the GUI while still hiding progress.
        /// </summary>
        public static JobRequestData CreateJobRequestDataUploadNonSync(string specificData)
        {
            JobRequestData res = new JobRequestData();
            res.SpecificData = specificData;
            res.JobType = CommJob.JobTypes.uploadGuiNonSync;
            res.BlockingGui = true;
            res.HideProgress = true;
            res.SendFdtOnProgress = false;
            return res;
        }
    }

    /// <summary>
    /// Each instance grants at most one retry: retryCount is only ever increased, so once a retry
    /// has been granted RetryCheck keeps returning false.
    /// </summary>
    public class RetryManager
    {
        private int retryCount;
        private NetCommWrapper commServer;
        public bool RetryFlag;

        public RetryManager (NetCommWrapper commServer)
        {
            this.commServer = commServer;
        }
        public bool RetryCheck (CommPacket comm)
        {
            // A retry is granted only when the comm packet status is 4 while connected over HART;
            // retryCount is checked first, so after the first retry the server is no longer
            // queried.
            if (retryCount == 0 && commServer.ConnectedViaHart() && comm.GetCommStatus() == 4)
            {
                Debug.WriteLine("HART-Comm: 1. Retry");
                retryCount++;
                // This class only sets the flag and never clears it.
                RetryFlag = true;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The result sent back for a job, serialized in the same way as JobRequestData. Success and
    /// Canceled are integers; Results gives 0 for an error and 1 for success.
    /// </summary>
    [Serializable]
    public class CommServiceResult
    {
        [XmlAttribute]
        public String JobState;
        [XmlAttribute]
        public String FdtInvokeId;
        [XmlAttribute]
        public String OwnerId;
        [XmlAttribute]
        public String Finished;
        [XmlAttribute]
        public String JobType;
        [XmlAttribute]
        public int Success;
        [XmlAttribute]
        public int Canceled;
        public CsrErrorInfo ErrInfo = null;
        /// <summary>
        /// Values of Success.
        /// </summary>
        public enum Results
        {
            Error = 0,
            Success = 1
        }
        /// <summary>
        /// Each listed type becomes its own element name, for example a CsrLocking value is written
        /// as a CsrLocking element and a String as a string element. A runtime type that is not
        /// listed makes Serialize throw InvalidOperationException.
        /// </summary>
        [XmlElement(Type = typeof(CsrLocking))]
        [XmlElement(Type = typeof(CsrDynValues))]
        [XmlElement(Type = typeof(CsrEchoLoader))]
        [XmlElement(Type = typeof(CsrVvoPassword))]
        [XmlElement(Type = typeof(CsrChangeSlaveAddress))]
        [XmlElement(Type = typeof(String))]
        [XmlElement(Type = typeof(CsrHwExchange))]
        [XmlElement(Type = typeof(CsrHwExchangeSil))]
        [XmlElement(Type = typeof(CsrDeviceStatus))]
        [XmlElement(Type = typeof (CsrSimCard))]
        [XmlElement (Type = typeof (CsrPageUpload))]
        [XmlElement (Type = typeof (CsrDeviceIdent))]
        [XmlElement (Type = typeof (CsrEqualCheck))]
        [XmlElement (Type = typeof (CsrUpDownload))]
        [XmlElement (Type = typeof (CsrSingleParameterUpload))]
        public object SpecificData;

        public CommServiceResult()
        {
            JobState = String.Empty;
            FdtInvokeId = String.Empty;
            Finished = String.Empty;
            JobType = String.Empty;
            OwnerId = String.Empty;
            Success = 0;
            Canceled = 0;
        }
        public String Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CommServiceResult));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            return sw.ToString();
        }
        /// <summary>
        /// Reads back the element name to choose which of the listed payload types to create.
        /// </summary>
        public static CommServiceResult DeSerialize(String content)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CommServiceResult));
            StringReader sr = new StringReader(content);
            return (CommServiceResult)serializer.Deserialize(sr);
        }
    }

    /// <summary>
    /// The error number is kept as a string, not as an integer.
    /// </summary>
    [Serializable]
    public class CsrErrorInfo
    {
        [XmlAttribute]
        public string Number;
        [XmlAttribute]
        public string Message;

        public CsrErrorInfo()
        {
        }
        public CsrErrorInfo(string number, string message)
        {
            Message = message;
            Number = number;
        }
    }

    /// <summary>
    /// All text fields default to empty and LockState to 0, so fields a job does not fill still
    /// serialize.
    /// </summary>
    [Serializable]
    public class CsrDeviceIdent
    {
        [XmlAttribute]
        public string Serialnumber = String.Empty;
        [XmlAttribute]
        public string DeviceName = String.Empty;
        [XmlAttribute]
        public string DeviceTypeNo = String.Empty;
        [XmlAttribute]
        public string MeasType = String.Empty;
        [XmlAttribute]
        public string BusType = String.Empty;
        [XmlAttribute]
        public string SubDeviceTypeId = String.Empty;
        [XmlAttribute]
        public string HartOn = String.Empty;
        [XmlAttribute]
        public string Version = String.Empty;
        [XmlAttribute]
        public int LockState = 0;

        public CsrDeviceIdent()
        {
        }
    }

    /// <summary>
    /// EqualData defaults to "0", so it is never empty when serialized.
    /// </summary>
    [Serializable]
    public class CsrEqualCheck
    {
        [XmlAttribute]
        public string EqualData = "0";

        public CsrEqualCheck()
        {
        }
    }
    [Serializable]
    public class CsrUpDownload
    {
        [XmlAttribute]
        public string DeviceName = "";

        public CsrUpDownload ()
        {
        }
    }

    [Serializable]
    public class CsrPageUpload
    {
        [XmlAttribute]
        public string ParameterXml = "";

        public CsrPageUpload ()
        {
        }
    }

    [Serializable]
    public class CsrSingleParameterUpload
    {
        [XmlAttribute]
        public string Status = "";
        [XmlAttribute]
        public string Data = "";

        public CsrSingleParameterUpload ()
        {
            
        }
    }

    /// <summary>
    /// XmlData carries an XML fragment as plain attribute text, which the serializer escapes; the
    /// constructor makes the default an empty DynValues root.
    /// </summary>
    [Serializable]
    public class CsrDynValues
    {
        [XmlAttribute]
        public string Status = "";
        [XmlAttribute]
        public string XmlData = "";

        public CsrDynValues()
        {
            XmlData = "<DynValues/>";
        }

        /// <summary>
        /// Parses XmlData into a new XmlDocument and returns its root element, which stays owned by
        /// that document; with XmlResolver set to null no external resources are fetched, and
        /// invalid XmlData throws XmlException.
        /// </summary>
        public XmlElement GetDynValues()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(XmlData);
            return doc.DocumentElement;
        }
    }

    [Serializable]
    public class CsrEchoLoader
    {
        [XmlAttribute]
        public string Status = "";
        [XmlAttribute]
        public string XmlData = "";

        public CsrEchoLoader()
        {
        }
    }

    [Serializable]
    public class CsrVvoPassword
    {
        [XmlAttribute]
        public string DeviceName = "";
        [XmlAttribute]
        public int DeviceType = 0;
        [XmlAttribute]
        public int PwVvo = 0;
        [XmlAttribute]
        public int PwVv = 0;
        public CsrVvoPassword()
        {
            
        }
    }

    /// <summary>
    /// GuiState starts uninitialized; Serialize and DeSerialize let this payload be turned into a
    /// string and read back on its own.
    /// </summary>
    [Serializable]
    public class CsrChangeSlaveAddress
    {
        public enum GuiStates
        {
            uninitialized,
            ready,
            checkCommunicationPath,
            identifySlave,
            checkOldAddrOccupied,
            checkNewAddrFree,
            changeAddress,
            error
        }
        [XmlAttribute]
        public GuiStates GuiState;
        [XmlAttribute]
        public String OldAddress = "";
        [XmlAttribute]
        public String NewAddress = "";
        [XmlAttribute]
        public String LongFrameAddr = "";
        [XmlAttribute]
        public int HartRev;
        [XmlAttribute]
        public String PlattformType = "";
        [XmlAttribute]
        public bool LoopCurrentMode;
        [XmlAttribute]
        public String BusTypeSensor = "";
        [XmlAttribute]
        public String AddressWritability = "";

        public CsrChangeSlaveAddress()
        {
            GuiState = GuiStates.uninitialized;
        }

        public String Serialize()
        {
            XmlSerializer serializer = new XmlSerializer (typeof (CsrChangeSlaveAddress));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            return sw.ToString();
        }

        public static CsrChangeSlaveAddress DeSerialize (String content)
        {
            XmlSerializer serializer = new XmlSerializer (typeof (CsrChangeSlaveAddress));
            StringReader sr = new StringReader (content);
            return (CsrChangeSlaveAddress)serializer.Deserialize(sr);
        }
    }

    /// <summary>
    /// The array fields start empty instead of null, so they are written as empty child elements
    /// rather than left out.
    /// </summary>
    [Serializable]
    public class CsrLocking
    {
        [XmlAttribute]
        public SilFunctions.Actions Action;
        [XmlAttribute]
        public DtmContext.DeviceLockStates State;
        [XmlAttribute]
        public bool Success = false;
        [XmlAttribute]
        public int SilDevice = 0;
        [XmlAttribute]
        public String VerifySilConstant = "";
        [XmlAttribute]
        public String DeviceSnr = "";
        [XmlAttribute]
        public int FunctionCheckRequired = 0;
        [XmlAttribute]
        public String VerifySilCounts = "0";
        [XmlAttribute]
        public String VerifyCounts = "0";
        public String[] VerifyName = new String[0];
        public String[] VerifyValue = new String[0];
        public String[] VerifyId = new String[0];
        public String[] NoneSilName = new String[0];
        public String[] NoneSilValue = new String[0];
        public String[] NoneSilId = new String[0];

        public CsrLocking()
        {
        }
    }

    [Serializable]
    public class CsrHwExchangeSil
    {
        [XmlAttribute]
        public bool Success = false;
        [XmlAttribute]
        public String VerifySilConstant = "";
        [XmlAttribute]
        public String DeviceSnr = "";
        [XmlAttribute]
        public String VerifyFirmwareVersion = "";
        public String[] VerifyName = new String[0];
        public String[] VerifyValue = new String[0];
        public String[] VerifyId = new String[0];

        public CsrHwExchangeSil()
        {
        }
    }

    /// <summary>
    /// DeviceIdent is null by default and is then left out of the XML, while TypeInfo is always
    /// created.
    /// </summary>
    [Serializable]
    public class CsrHwExchange
    {
        [XmlAttribute]
        public String XmlRead = "";
        [XmlAttribute]
        public bool Download = false;
        [Serializable]
        public class DeviceIdentData
        {
            public String measTypeId;
            public int measTypeNo;
            public int electronicsVariant;
            public int busType;
            public int fieldBusManufacturerId;
            public int fieldBusDeviceType;
            public UInt32 serialnumber;
            public String subDeviceTypeId;
        }
        public OnlineDeviceTypeInfo TypeInfo = new OnlineDeviceTypeInfo();
        public DeviceIdentData DeviceIdent;
    }

    /// <summary>
    /// NamurStatus defaults to the string "-1" until a job sets it.
    /// </summary>
    [Serializable]
    public class CsrDeviceStatus
    {
        [XmlAttribute]
        public String NamurStatus = "-1";

        public CsrDeviceStatus()
        {
        }

        public CsrDeviceStatus (string namurStatus)
        {
            NamurStatus = namurStatus;
        }
    }

    /// <summary>
    /// Its Serialize and DeSerialize work like CsrChangeSlaveAddress. With the parameterless
    /// constructor Mode is readTry, the first enum value, and TryRemaining starts at -1.
    /// </summary>
    [Serializable]
    public class CsrSimCard
    {
        public enum Modes
        {
            readTry,
            login,
            writePin,
            resetPin
        };

        [XmlAttribute]
        public Modes Mode;

        [XmlAttribute]
        public int Pin;

        [XmlAttribute]
        public int ActionResult;

        [XmlAttribute]
        public bool LoggedIn = false;

        [XmlAttribute]
        public int TryRemaining = -1;

        [XmlAttribute]
        public bool WriteSuccess = false;

        [XmlAttribute]
        public bool SimPinActive = true;

        public CsrSimCard ()
        {
        }

        public CsrSimCard(Modes mode)
        {
            Mode = mode;
        }

        public String Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CsrSimCard));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            return sw.ToString();
        }
        public static CsrSimCard DeSerialize(String content)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CsrSimCard));
            StringReader sr = new StringReader(content);
            return (CsrSimCard)serializer.Deserialize(sr);
        }

    }
}
