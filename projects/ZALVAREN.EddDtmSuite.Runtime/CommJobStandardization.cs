/*
 * Runs a device standardization as a state machine, advancing one state per doJob call. The
 * constructor reads a Value and a PulseRate attribute from the root element of the request's XML.
 * The first step sets a deadline from the device's DataCollectTime and decides whether data
 * collection runs in automatic mode. The job then downloads the value, plus the pulse rate on
 * B-compatible density applications, and downloads a start command. After that it keeps uploading
 * a status parameter until it reads "0", updating progress from the polled time, percentage and
 * signal values. A packet is polled with PollAsync until it completes; a bad status, or an expired
 * deadline in manual mode, ends in doneError.
 */
using System;

using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobStandardization : CommJob
    {
        /// <summary>
        /// The members are cast to int as progress step keys (initStandardization,
        /// waitingStandardizationDn, waitingTimeLoop), so reordering them changes which registered
        /// step GetProgressInfo looks up.
        /// </summary>
        enum States { notStarted, initDataCollect, waitingDataCollect, 
            initStandardization, initStandardizationDn, waitingStandardizationDn, waitingStandardizationAction, waitingStandardizationActionFinish,
            initTimeLoop, waitingTimeLoop,
            doneOK, doneError };
        States state;

        /// <summary>
        /// Status of the last completed packet. GetSpecificData uses it to choose between returning
        /// result XML and returning error info.
        /// </summary>
        int commStatus;
        /// <summary>
        /// Only the most recent packet is held: each new request replaces it, and Release acts on
        /// whatever is held at that moment.
        /// </summary>
        CommPacket comm;
        InstanceVariables devData;
        /// <summary>
        /// After construction this holds an empty DataCollect document, which GetSpecificData
        /// returns as the result data.
        /// </summary>
        XmlDocument xmlDoc;
        /// <summary>
        /// Both are kept as attribute strings and handed unchanged to SetData; nothing here
        /// converts them to numbers.
        /// </summary>
        string StandardizationValue, StandardizationPulseRate;
        /// <summary>
        /// Set in notStarted to now plus DataCollectTime plus 60 seconds. It is checked only in
        /// waitingTimeLoop and only in manual mode.
        /// </summary>
        DateTime dtTimeOut = DateTime.Now;
        /// <summary>
        /// True only when the device is "A"-compatible and DataCollectMode is 1. It removes the
        /// remaining-time parameter from the status upload, drops the deadline, and drives progress
        /// from the device-reported percentage.
        /// </summary>
        bool automaticMode = false;
        ProTracFunctions funcPT = new ProTracFunctions();

        DtmContext context;
        string subAdr = "";

        /// <summary>
        /// constructor initializes Adjustment version
        /// <param name="initData">standardization data calculated by total zero application</param>
        /// <param name="commServer">communication server</param>
        /// <param name="devData">device variables</param>
        /// <param name="dictionary">text dictionary</param>
        /// </summary>
        public CommJobStandardization(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, TextProvider dictionary, string subAdr, DtmContext context)
            : base(initData, commServer, dictionary)
        {
            // parse total zero value from xml string
            // for i.e. 
            // <TotalZero Value="2.39987659" PulseRate="1234.4667892"/>
            StandardizationValue = initData.SpecificData;


            // LoadXml throws on malformed SpecificData, so a bad request fails here before any
            // communication starts. The root element's name is not checked.
            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(initData.SpecificData);
            StandardizationPulseRate = xmlDoc.DocumentElement.GetAttribute("PulseRate");
            StandardizationValue = xmlDoc.DocumentElement.GetAttribute("Value");
            this.devData = devData;

            this.context = context;

            this.subAdr = subAdr;

            jobType = JobTypes.standardization;
            state = States.notStarted;

            // Replaces the parsed input with the document that is later reported back as result
            // data.
            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<DataCollect/>");
        }

        /// <summary>
        /// Each call does the work of one state and returns. A packet built in one call is polled
        /// in later calls, so the ordering depends on repeated invocation by the base class. A
        /// release request ends the job as canceled at the start of any call.
        /// </summary>
        protected override void doJob()
        {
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
                    {
                        // The three registered steps split 0 to 100 percent by weight 10, 10 and
                        // 80, so the time loop covers most of the bar.
                        progressData.StartPerc = 0;
                        progressData.EndPerc = 100;
                        progressData.AddStep((int)States.initStandardization, 10, dictionary.Text("tom_sId_120914_132632"));
                        progressData.AddStep((int)States.waitingStandardizationDn, 10, dictionary.Text("tom_sId_120914_132632"));
                        progressData.AddStep((int)States.waitingTimeLoop, 80, dictionary.Text("tom_sId_120914_132632"));
                        // Only "A"-compatible devices report a collection mode. Other devices are
                        // always treated as manual.
                        if (funcPT.IsCompatibleVersion("A", devData))
                        {
                            if (devData.GetVariable("DataCollectMode").ValueInt == 1)
                                automaticMode = true;
                        }
                        else
                        {
                            state = States.initDataCollect;
                            automaticMode = false;
                        }

                        // For example, DataCollectTime 120 gives t = 180, so the deadline is three
                        // minutes after this call.
                        int t = 180;
                        t = (int)devData.GetVariable("DataCollectTime").ValueInt + 60;                        

                        TimeSpan ts = new TimeSpan(0, 0, t);
                        dtTimeOut = DateTime.Now + ts;

                        // Both branches above continue from here.
                        state = States.initStandardization;

 
                    } break;

                case States.initStandardization:
                    {


                        // Fraction 1 marks this step as fully reached before the download starts.
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        ProTracFunctions funcsPT = new ProTracFunctions();
                        DtmMethodArgument _args = new DtmMethodArgument(devData, context, dictionary);

                        // The adjustment unit becomes the last index byte of parameter 1, so the
                        // value is written in that unit.
                        string unit = funcsPT.GetAdjustmentUnit(_args).ToString();

                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameter(1, 177, true, IndexBytes("210,0," + unit));
                        comm.SetData(1, StandardizationValue);

                        // The function set is resolved from the context's namespace and cast. The
                        // cast throws if that namespace maps to another DtmMethodsBase type.
                        ProTracFunctions funcsNs = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        if (funcsNs.IsCompatibleVersion("B", devData) && funcsNs.CheckForDensityApp((ProTracFunctions.Applications)devData.GetVariable("ApplicationTypeSel").ValueInt))
                        {
                            comm.AddParameter(2, 176, true, IndexBytes("186,16,240"));
                            comm.SetData(2, StandardizationPulseRate);
                        }

                        state = States.initStandardizationDn;
                    } break;

                case States.initStandardizationDn:
                    {
                        // Until PollAsync reports completion the state stays unchanged, so the
                        // next doJob call polls the same packet again.
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                // The start command written here is "2" for B-compatible density
                                // applications and "1" in every other case. The same parameter is
                                // read back as the finish status.
                                comm.AddParameter(1, 180, true, IndexBytes("61,32"));

                                
                                ProTracFunctions funcsPT = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

                                if (funcsPT.IsCompatibleVersion("B", devData))
                                {
                                    if (funcsPT.CheckForDensityApp((ProTracFunctions.Applications)devData.GetVariable("ApplicationTypeSel").ValueInt))
                                        comm.SetData(1, "2");
                                    else
                                        comm.SetData(1, "1");
                                }
                                else
                                    comm.SetData(1, "1");

                                    
                                state = States.waitingStandardizationDn;
                            }
                            else
                                state = States.doneError;
                        }

                    } break;

                case States.waitingStandardizationDn:
                    {
                        // Reports this step as half complete while its download is pending.
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);                       

                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                state = States.waitingStandardizationAction;
                            }
                            else
                                state = States.doneError;
                        }

                    } break;

                // Builds an upload of the command parameter written in initStandardizationDn. It
                // is only created here; polling happens in the next state.
                case States.waitingStandardizationAction:
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, 180, true, IndexBytes("61,32"));
                        

                        state = States.waitingStandardizationActionFinish;
                    } break;

                case States.waitingStandardizationActionFinish:
                    {                       

                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {

                                // A read-back of "0" ends the job successfully. Any other value
                                // goes through the time loop, which returns here, so the
                                // upload-and-check cycle repeats until "0", a failed status, or
                                // the manual deadline.
                                if (comm.GetDataString(1) == "0")
                                    state = States.doneOK;
                                else
                                    state = States.initTimeLoop;

                            }
                            else
                                state = States.doneError;
                        }

                       
                    } break;

                case States.initTimeLoop:
                    {
                        // Parameter 1 (remaining time) is requested only in manual mode and
                        // parameter 2 (progress percentage) only on "A"-compatible devices.
                        // Parameter 3 (signal) is requested every time, so reads below must follow
                        // the same conditions.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        if (!automaticMode)
                        comm.AddParameter(1, 178, true, IndexBytes("34,16"));

                        if (funcPT.IsCompatibleVersion("A", devData))
                            comm.AddParameter(2, 176, true, IndexBytes("4,16,57"));

                        comm.AddParameter(3, 176, true, IndexBytes("11,16,240"));

                        state = States.waitingTimeLoop;

                    } break;

                case States.waitingTimeLoop:
                    {



                        if (comm.PollAsync())
                        {
                            // Defaults for values not requested: 120 seconds is the full scale of
                            // the countdown, and 100 percent stands in when no progress percentage
                            // is read.
                            double nConfigTime = 120;
                            double nTmpTime = 0;
                            int nSignal = 0;
                            double nProgress = 100;


                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                if (!automaticMode)
                                    nTmpTime = comm.GetDataInt(1);
                                if (funcPT.IsCompatibleVersion("A", devData))
                                    nProgress = comm.GetDataFloat(2);
                                nSignal = (int)comm.GetDataFloat(3);


                                // The deadline is checked only after a successful poll and never
                                // in automatic mode, so an automatic run waits until the device
                                // reports "0" or a communication error occurs.
                                if (DateTime.Now > dtTimeOut && !automaticMode)
                                    state = States.doneError;
                                else
                                    state = States.waitingStandardizationAction;


                                if (funcPT.IsCompatibleVersion("A", devData))
                                {
                                    if (automaticMode)
                                    {
                                        // The fraction shown is the complement of the device
                                        // percentage: for example, nProgress 25 gives (100 - 25) /
                                        // 100 = 0.75.
                                        double nRetProgress = (100 - nProgress) / 100;

                                        progress = progressData.GetProgressInfo((int)state, nRetProgress, jobType);
                                        progress.Message = dictionary.Text("tom_sId_297") + " (" + dictionary.Text("tom_sId_646") + ": " + nProgress.ToString("0") + "% " + dictionary.Text("tom_sId_647") + ": " + nSignal.ToString("0") + "ct/s)";                                    
                                    }
                                    else
                                    {
                                        // The fraction is the remaining time over 120 seconds: for
                                        // example, nTmpTime 30 gives (120 - 30) / 120 = 0.75.
                                        double nRetProgress = (nConfigTime - nTmpTime) / nConfigTime;
                                        progress = progressData.GetProgressInfo((int)state, nRetProgress, jobType);
                                        progress.Message = dictionary.Text("tom_sId_297") + " (" + dictionary.Text("7780") + ": " + nTmpTime.ToString("0") + "s " + dictionary.Text("tom_sId_646") + ": " + nProgress.ToString("0") + "% " + dictionary.Text("tom_sId_647") + ": " + nSignal.ToString("0") + "ct/s)";
                                    }
                                }
                                else
                                {
                                    double nRetProgress = (nConfigTime - nTmpTime) / nConfigTime;
                                    progress = progressData.GetProgressInfo((int)state, nRetProgress, jobType);
                                    progress.Message = dictionary.Text("tom_sId_297") + " (" + dictionary.Text("7780") + ": " + nTmpTime.ToString("0") + "s " + dictionary.Text("tom_sId_647") + ": " + nSignal.ToString("0") + "ct/s)"; 
                                }
    



                            }
                            else
                                state = States.doneError;
                        }

                    } break;

                // Sets the bar to 100 percent and flags success. jobDone tells the base class the
                // job has finished.
                case States.doneOK:
                    {
                        
                        progress = new ProgressInfo(jobType, "", 100, false);

                        Success = true;
                        jobDone = true;

                    } break;

                // Also reports 100 percent, with Success false. lastError is only filled on
                // cancellation, so other failures are reported through commStatus.
                case States.doneError:
                    {




                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = false;
                        jobDone = true;

                    } break;
            }

        }

        /// <summary>
        /// Releases the packet held in comm, if one was ever created.
        /// </summary>
        public override void Release()
        {
  
            if (comm != null)
                comm.Release();

        }

        /// <summary>
        /// When the last status is OK the caller gets the empty DataCollect XML. Otherwise it gets
        /// the numeric status and lastError.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                res.SpecificData = xmlDoc.InnerXml;
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        public override InstanceVariables GetVariables()
        {
            return devData;
        }

        /// <summary>
        /// Reports a change unconditionally, so callers always refresh from GetVariables.
        /// </summary>
        public override bool VariablesChanged
        {
            get
            {
                return true;
            }
        }
    }
}
