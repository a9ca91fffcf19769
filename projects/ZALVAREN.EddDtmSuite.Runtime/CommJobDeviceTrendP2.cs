/*
 * Runs a device trend job as a state machine that doJob advances by at most one step per call:
 * each step method first builds and sends one asynchronous CommPacket, then polls it on later
 * calls until it completes. The XML in the request's SpecificData picks the path. A download
 * action of 0 or 1 writes the trend action to the device (for 1, the trend parameters first) and
 * reads one value back into TrendConditionMaxCount. Any other value, or no XML at all, reads the
 * trend attributes, asks the device to prepare a range, fetches its data in batches of packets and
 * decodes the collected hex into a curve file in the temp folder. All steps share comm and
 * StateInitialized, so a transition that left StateInitialized true would make the next step poll
 * the previous packet instead of sending its own. A failed packet ends the job through
 * SetErrorStat, and GetSpecificData afterwards reports the curve file path, an empty string or the
 * error.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    #region CommJobDeviceTrend
    public class CommJobDeviceTrendP2 : CommJob
    {
        /// <summary>
        /// Steps of the state machine. The integer value of each member is also its progress step
        /// id, used by AddStep in the notStarted branch and by GetProgressInfo in the steps, so
        /// both uses must keep the same cast.
        /// </summary>
        private enum States
        {
            notStarted,
            trendAction,
            trendCount,
            dnTrendParameterAction,
            dnTrendAction,
            checkTrendAction,
            upTrendInfo,

            trendAttributes,
            deviceTime,
            setRange,
            requestRange,
            waitRequestRange,
            packetInfo,
            curveData,
            waitCurveData,
            doneOk,
            doneError,
        };

        /// <summary>
        /// Current step; it starts as notStarted because that is the first member and so the enum's
        /// default value 0.
        /// </summary>
        States state;
        /// <summary>
        /// Packet of the step in progress; each step replaces it when it builds a new one, and
        /// Release frees the one held at that moment.
        /// </summary>
        CommPacket comm;
        JobRequestData initData;
        DtmContext context;
        Parameters parList;
        Transactions transactionsList;
        InstanceVariables devData;

        /// <summary>
        /// Status of the last completed packet; GetSpecificData treats 0 as success and otherwise
        /// reports this number as the error code.
        /// </summary>
        int commStatus;

        /// <summary>
        /// False means the current step builds and sends its packet on its next call; true means it
        /// polls that packet. WaitRequestRange, PacketInfo and CurveData clear it themselves to
        /// send again, and doJob clears it when it moves to most new states.
        /// </summary>
        bool StateInitialized = false;

        int trendAction = 0;
        int trendCount = 0;

        /// <summary>
        /// knr and compression go as decimal text into the index strings of the trend packets, e.g.
        /// knr = 2 and compression = 1 give the index "9,2,1" in RequestRange.
        /// </summary>
        int knr;
        int compression;
        /// <summary>
        /// Packet bookkeeping for CurveData: anzahlPack is the count reported by PacketInfo, and
        /// firstPack to lastPack is the inclusive range requested in the current batch.
        /// </summary>
        int anzahlPack;
        int lastPack;
        int firstPack;
        /// <summary>
        /// Hex text of all received packets, appended in packet order; HexToCurve cuts it into
        /// fixed-length records.
        /// </summary>
        string hexData;
        /// <summary>
        /// Decoded curve: xVal holds per-record x values only in the formats that carry them, yVal
        /// row 0 holds the measured value and row 1 the temperature when it is recorded.
        /// </summary>
        int[] xVal;
        float[,] yVal;

        /// <summary>
        /// Taken from the STATUS element of an enabled TBAction child. 0 and 1 select the download
        /// path and any other value the curve upload; DnTrendAction also writes this value to the
        /// device.
        /// </summary>
        int dnAction;

        /// <summary>
        /// Filled once in notStarted from device variables and handed with the curve to the trend
        /// file.
        /// </summary>
        TrendSensorInfo trendSensorInfo = new TrendSensorInfo();
        DeviceTrendV1 devTrendV1;
        /// <summary>
        /// Collects the attributes read in TrendAttributes and the start time from PacketInfo.
        /// HexToCurve reads TrendOptionTemp, TrendOptionModus and TrendAktAnzahl from it and lowers
        /// TrendAktAnzahl for each skipped record.
        /// </summary>
        DeviceTrendInfo deviceTrendInfo;
        /// <summary>
        /// Its MeasType decides whether the device clock is read and whether slot 17 is requested
        /// in TrendAttributes.
        /// </summary>
        ZalvarenSubDeviceId subDeviceId;

        DateTime baseTime;
        /// <summary>
        /// Parsed SpecificData, kept because DnTrendParameterAction reads its TB_000/Download
        /// element twice: once to send the values and once to copy them into the variables.
        /// </summary>
        XmlDocument xmlDoc;

        /// <summary>
        /// Set only after a successful parameter download, so callers learn through
        /// VariablesChanged that device variables were updated.
        /// </summary>
        bool variablesChanged = false;
        public override bool VariablesChanged
        {
            get
            {
                return variablesChanged;
            }
        }

        /// <summary>
        /// Only stores the references; nothing is sent until the first doJob call.
        /// </summary>
        public CommJobDeviceTrendP2(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, Parameters parList, Transactions transactionsList, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            this.initData = initData;
            this.devData = devData;
            this.context = context;
            this.parList = parList;
            this.transactionsList = transactionsList;
        }

        /// <summary>
        /// Each step method returns false while its packet is being sent or is still pending and
        /// true once it succeeded, and only then does its case move state on. A failure inside a
        /// step sets jobDone through SetErrorStat without changing state.
        /// </summary>
        protected override void doJob()
        {
            // Checked before every step, so a cancel ends the job as failed even while a packet is
            // still pending.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                this.Success = false;
                jobDone = true;
                return;
            }

            switch (state)
            {
                case States.notStarted:
                    progressData.StartPerc = 0;
                    progressData.EndPerc = 100;
                    subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                    this.Success = true;

                    SetTrendSensorInfo();
                    

                    // Without XML, no progress steps are registered and the job goes straight to
                    // the curve upload.
                    if (initData.SpecificData != null)
                    {
                        xmlDoc = new XmlDocument();
                        // With XmlResolver set to null, LoadXml does not fetch external DTDs or
                        // entities.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(initData.SpecificData);
                        // Every TBAction child with enabled="1" that has a STATUS child overwrites
                        // dnAction, so the last such child decides. If none qualifies, dnAction
                        // keeps its default 0 and the download path with action 0 runs.
                        foreach (XmlElement element in xmlDoc.SelectNodes("TBAction/*"))
                        {
                            if (element.GetAttribute("enabled") == "1")
                            {
                                // An element name shorter than three characters makes Substring
                                // throw, and a non-numeric ending makes int.Parse throw; a
                                // non-numeric valueStr in STATUS also throws from int.Parse.
                                int tbIndex = int.Parse(element.Name.Substring(element.Name.Length - 3));
                                XmlElement dnStatus = (XmlElement)element.SelectSingleNode("STATUS");
                                if (dnStatus != null)
                                    dnAction = int.Parse(dnStatus.GetAttribute("valueStr"));
                            }
                        }
                        // The step weights of each branch add up to 100: 100 for action 0, 50 + 50
                        // for action 1, and 6 × 2 + 88 for the curve upload, which gives the
                        // packet transfer most of the bar.
                        switch (dnAction)
                        {

                            case 0:
                                progressData.AddStep((int)States.dnTrendAction, 100, dictionary.Text("jdoe_sId_105"));
                                state = States.dnTrendAction;
                                break;
                            case 1:
                                // Action 1 downloads the trend parameters first and the action
                                // second; both steps use the same label text.
                                progressData.AddStep((int)States.dnTrendAction, 50, dictionary.Text("jdoe_sId_106"));
                                progressData.AddStep((int)States.dnTrendParameterAction, 50, dictionary.Text("jdoe_sId_106"));
                                state = States.dnTrendParameterAction;
                                break;
                            default:
                                progressData.AddStep((int)States.trendAttributes, 2, dictionary.Text("jdoe_sId_103"));
                                progressData.AddStep((int)States.deviceTime, 2, dictionary.Text("jdoe_sId_103"));
                                progressData.AddStep((int)States.setRange, 2, dictionary.Text("jdoe_sId_103"));
                                progressData.AddStep((int)States.requestRange, 2, dictionary.Text("jdoe_sId_103"));
                                progressData.AddStep((int)States.waitRequestRange, 2, dictionary.Text("jdoe_sId_103"));
                                progressData.AddStep((int)States.packetInfo, 2, dictionary.Text("jdoe_sId_103"));
                                progressData.AddStep((int)States.curveData, 88, dictionary.Text("jdoe_sId_104"));
                                state = States.trendAttributes;
                                break;
                        }
                    }
                    else
                    {
                        state = States.trendAttributes;
                    }
                    // Cleared so that the first real step builds its packet on the next call.
                    StateInitialized = false;
                    break;
                case States.trendAction:
                    if (TrendAction())
                    {
                        // An action value of 3 ends the job at once; any other value goes on to
                        // read the trend count.
                        if (trendAction != 3)
                        {
                            state = States.trendCount;
                        }
                        else
                        {
                            state = States.doneOk;
                        }
                    }
                    break;

                case States.trendCount:
                    if (TrendCount())
                    {
                        state = States.doneOk;
                    }
                    break;

                case States.dnTrendParameterAction:
                    progress = progressData.GetProgressInfo((int)state, 0.3, jobType);
                    if (DnTrendParameterAction())
                    {
                        // Moving on only after the parameter packet succeeded means the settings
                        // are written before the action value.
                        state = States.dnTrendAction;
                        StateInitialized = false;
                    }
                    break;

                case States.dnTrendAction:
                    progress = progressData.GetProgressInfo((int)state, 0.7, jobType);
                    if (DnTrendAction())
                    {
                        state = States.checkTrendAction;
                        StateInitialized = false;
                    }
                    break;

                case States.checkTrendAction:
                    if (CheckTrendAction())
                    {
                        state = States.upTrendInfo;
                        StateInitialized = false;
                    }
                    break;

                case States.upTrendInfo:
                    progress = progressData.GetProgressInfo((int)state, 0.7, jobType);
                    if (UpTrendInfo())
                    {
                        state = States.doneOk;
                        StateInitialized = false;
                    }
                    break;

                case States.trendAttributes:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                    if (TrendAttributes())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        // Only a MeasType whose integer value is 160 reads the device clock first;
                        // every other type goes straight to setRange.
                        if ((int)subDeviceId.MeasType == 160)
                            state = States.deviceTime;
                        else
                            state = States.setRange;
                        StateInitialized = false;
                    }
                    break;

                case States.deviceTime:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                    if (DeviceTime())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        state = States.setRange;
                        StateInitialized = false;
                    }
                    break;

                case States.setRange:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                    if (SetRange())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        state = States.requestRange;
                        StateInitialized = false;
                    }
                    break;

                case States.requestRange:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                    if (RequestRange())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        state = States.waitRequestRange;
                        StateInitialized = false;
                    }
                    break;

                // This state can last many calls, because WaitRequestRange resends its query for
                // as long as the device answers 1.
                case States.waitRequestRange:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                    if (WaitRequestRange())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        state = States.packetInfo;
                        StateInitialized = false;
                    }
                    break;

                case States.packetInfo:
                    progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                    if (PacketInfo())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        state = States.curveData;
                        StateInitialized = false;
                    }

                    break;

                case States.curveData:
                    // The fraction uses lastPack, which is set when a batch is requested. With
                    // anzahlPack = 25 the bar shows 0 before the first batch, then 10/25 = 0.4,
                    // 21/25 = 0.84, 24/25 = 0.96, and 1 after the final batch. PacketInfo only
                    // lets the job reach this state with a non-zero anzahlPack.
                    progress = progressData.GetProgressInfo((int)state, (double)(lastPack)/(double)( anzahlPack), jobType);
                    if (CurveData())
                    {
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        state = States.doneOk;
                    }
                    break;


                case States.doneOk:
                    // Runs on the call after the last step returned true and marks the job
                    // finished with success.
                    progress = new ProgressInfo(jobType, "", 100, false);

                    this.Success = true;
                    jobDone = true;
                    break;
            }
        }

        /// <summary>
        /// Reads one value at index "0,0" into trendAction. Unlike most steps, the first call falls
        /// through to the final return false instead of returning inside the if.
        /// </summary>
        private bool TrendAction()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);
                // Aktion
                comm.AddParameter(1, 135, true, IndexBytes("0,0"));

                StateInitialized = true;
            }

            else if (comm.PollAsync())
            {
                // The status is read only after PollAsync reports completion; every step in this
                // class treats 0 as success.
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    trendAction = comm.GetDataInt(1);
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Reads index "1,knr,3" into trendCount. TrendAttributes requests the same parameter
        /// number and index as slot 16 and stores it as TrendAktAnzahl.
        /// </summary>
        private bool TrendCount()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);
                comm.AddParameter(1, 134, true, IndexBytes("1," + knr.ToString() + ",3"));

                StateInitialized = true;
            }

            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    trendCount = comm.GetDataInt(1);
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the trend settings, held as attributes of TB_000/Download, to the device in one
        /// packet. Once the device accepts it, every attribute whose name matches a device variable
        /// is copied into that variable. Slots 1–15 (no slot 3) use the same parameter numbers and
        /// index endings that TrendAttributes reads, with first index part 0 instead of 1, so a
        /// setting added here usually needs its read counterpart there.
        /// </summary>
        private bool DnTrendParameterAction()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)74);
                // If the Download element is missing, Xtrend is null and the first GetAttribute
                // throws. A missing attribute yields an empty string, and that empty string is
                // sent as the value.
                XmlElement Xtrend = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("TB_000/Download");
                string s = "";

                // Each SetData call uses the slot number just given to AddParameter, e.g. slot 4
                // receives TrendModeSel, so the two numbers must change together.
                comm.AddParameter(1, 134, true, IndexBytes("0," + knr.ToString() + ",0"));
                s = Xtrend.GetAttribute("TrendStartConditionSel");
                comm.SetData(1, s);

                comm.AddParameter(2, 134, true, IndexBytes("0," + knr.ToString() + ",1"));
                s = Xtrend.GetAttribute("TrendStopConditionSel");
                comm.SetData(2, s);

                comm.AddParameter(4, 132, true, IndexBytes("0," + knr.ToString() + ",1"));
                s = Xtrend.GetAttribute("TrendModeSel");
                comm.SetData(4, s);

                comm.AddParameter(5, 132, true, IndexBytes("0," + knr.ToString() + ",2"));
                s = Xtrend.GetAttribute("TrendTemperatureRecording");
                comm.SetData(5, s);

                comm.AddParameter(6, 132, true, IndexBytes("0," + knr.ToString() + ",3"));
                s = Xtrend.GetAttribute("TrendStartConditionEnabled");
                comm.SetData(6, s);

                comm.AddParameter(7, 132, true, IndexBytes("0," + knr.ToString() + ",4"));
                s = Xtrend.GetAttribute("TrendStopConditionEnabled");
                comm.SetData(7, s);

                comm.AddParameter(8, 133, true, IndexBytes("0," + knr.ToString() + ",0"));
                s = Xtrend.GetAttribute("TrendSamplerateSel");
                comm.SetData(8, s);

                comm.AddParameter(9, 133, true, IndexBytes("0," + knr.ToString() + ",1"));
                s = Xtrend.GetAttribute("TrendTriggerDifference");
                comm.SetData(9, s);

                comm.AddParameter(10, 133, true, IndexBytes("0," + knr.ToString() + ",2"));
                s = Xtrend.GetAttribute("TrendStartConditionThreshold");
                comm.SetData(10, s);

                comm.AddParameter(11, 133, true, IndexBytes("0," + knr.ToString() + ",3"));
                s = Xtrend.GetAttribute("TrendStopConditionThreshold");
                comm.SetData(11, s);

                comm.AddParameter(12, 131, true, IndexBytes("0," + knr.ToString() + ",2"));
                s = Xtrend.GetAttribute("TrendValueSel");
                comm.SetData(12, s);

                comm.AddParameter(13, 131, true, IndexBytes("0," + knr.ToString() + ",0"));
                s = Xtrend.GetAttribute("TrendMeasValNr");
                comm.SetData(13, s);

                comm.AddParameter(14, 131, true, IndexBytes("0," + knr.ToString() + ",1"));
                s = Xtrend.GetAttribute("TrendMeasValSelect");
                comm.SetData(14, s);

                comm.AddParameter(15, 132, true, IndexBytes("0," + knr.ToString() + ",5"));
                s = Xtrend.GetAttribute("TrendStopIfFull");
                comm.SetData(15, s);
              

                StateInitialized = true;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    // Read again from the same document, so the variables get exactly the strings
                    // that were sent; attributes with no matching variable are skipped.
                    XmlElement Xtrend = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("TB_000/Download");
                    foreach (XmlAttribute xAttrib in Xtrend.Attributes)
                    {
                        InstanceVariable iv = devData.GetVariable(xAttrib.Name);
                        if (iv != null)
                        {
                            iv.ValueStr = xAttrib.Value;
                            iv.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        }
                    }
                    variablesChanged = true;
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Writes dnAction as text to index "0,0", the same index TrendAction reads; status 0 is
        /// the only success check.
        /// </summary>
        private bool DnTrendAction()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)74);
                // Aktion
                comm.AddParameter(1, 135, true, IndexBytes("0,0"));
                comm.SetData(1, dnAction.ToString());

                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true at once, so checkTrendAction passes straight on to upTrendInfo.
        /// </summary>
        private bool CheckTrendAction()
        {
            return true;
        }
        /// <summary>
        /// Reads index "0,0,2" and stores the answer as text in the TrendConditionMaxCount
        /// variable, marking it loaded. If that variable does not exist, the value is dropped but
        /// the step still succeeds.
        /// </summary>
        private bool UpTrendInfo()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);

                comm.AddParameter(1, 134, true, IndexBytes("0,0,2"));

                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    InstanceVariable iv = devData.GetVariable("TrendConditionMaxCount");
                    if (iv != null)
                    {
                        iv.ValueStr = comm.GetDataString(1);
                        iv.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                    }
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the trend settings in one packet and fills deviceTrendInfo. The slot numbers given
        /// to AddParameter are the ones GetDataInt and GetDataFloat read back, e.g. slot 9 returns
        /// TrendMerkmalDifferenz as a float. Slot 17 is added only for proTrac and son devices, and
        /// its later read checks the same condition, so it never asks for a slot that was not
        /// added.
        /// </summary>
        private bool TrendAttributes()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);

                comm.AddParameter(1, 134, true, IndexBytes("1," + knr.ToString() + ",0"));
                comm.AddParameter(2, 134, true, IndexBytes("1," + knr.ToString() + ",1")); 
                comm.AddParameter(3, 134, true, IndexBytes("1," + knr.ToString() + ",4")); 
                comm.AddParameter(4, 132, true, IndexBytes("1," + knr.ToString() + ",1"));
                comm.AddParameter(5, 132, true, IndexBytes("1," + knr.ToString() + ",2"));
                comm.AddParameter(6, 132, true, IndexBytes("1," + knr.ToString() + ",3"));
                comm.AddParameter(7, 132, true, IndexBytes("1," + knr.ToString() + ",4"));
                comm.AddParameter(8, 133, true, IndexBytes("1," + knr.ToString() + ",0")); 
                comm.AddParameter(9, 133, true, IndexBytes("1," + knr.ToString() + ",1")); 
                comm.AddParameter(10, 133, true, IndexBytes("1," + knr.ToString() + ",2"));
                comm.AddParameter(11, 133, true, IndexBytes("1," + knr.ToString() + ",3"));
                comm.AddParameter(12, 131, true, IndexBytes("1," + knr.ToString() + ",2"));
                comm.AddParameter(13, 131, true, IndexBytes("1," + knr.ToString() + ",0"));
                comm.AddParameter(14, 131, true, IndexBytes("1," + knr.ToString() + ",1"));

                comm.AddParameter(15, 132, true, IndexBytes("1," + knr.ToString() + ",5"));

                comm.AddParameter(16, 134, true, IndexBytes("1," + knr.ToString() + ",3"));

                if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son)
                    comm.AddParameter(17, 90, true, IndexBytes("1,96,1"));//Dichteumrechungsfaktor

                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    deviceTrendInfo.TrendMerkmalStart = comm.GetDataInt(1);
                    deviceTrendInfo.TrendMerkmalStop = comm.GetDataInt(2);
                    deviceTrendInfo.TrendMerkmalMeh = comm.GetDataInt(3);
                    deviceTrendInfo.TrendOptionModus = comm.GetDataInt(4);
                    deviceTrendInfo.TrendOptionTemp = comm.GetDataInt(5);
                    deviceTrendInfo.TrendOptionStart = comm.GetDataInt(6);
                    deviceTrendInfo.TrendOptionStop = comm.GetDataInt(7);
                    deviceTrendInfo.TrendMerkmalRaster = comm.GetDataInt(8);
                    deviceTrendInfo.TrendMerkmalDifferenz = comm.GetDataFloat(9);
                    deviceTrendInfo.TrendMerkmalStartVal = comm.GetDataFloat(10);
                    deviceTrendInfo.TrendMerkmalStopVal = comm.GetDataFloat(11);
                    deviceTrendInfo.TrendMesswertAuswahl = comm.GetDataInt(12);
                    deviceTrendInfo.TrendMesswertNr = comm.GetDataInt(13);
                    deviceTrendInfo.TrendMesswertSelect = comm.GetDataInt(14);

                    deviceTrendInfo.TrendOptionStopAuto = comm.GetDataInt(15);
                    deviceTrendInfo.TrendAktAnzahl = comm.GetDataInt(16);

                    deviceTrendInfo.DtmVersion = context.DtmVersion;

                    // The explicit cast throws InvalidCastException if the object returned for the
                    // namespace is not a PlicsMethods.
                    PlicsMethods plicsMethods = (PlicsMethods)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    DtmMethodArgument methodArg = new DtmMethodArgument(devData, context, dictionary, 0, parList);
                    SelectionList SliTrendMesswertAuswahl = plicsMethods.GTrendMesswertAuswahl(methodArg);
                    // An exception while mapping the selection to a label or a format is
                    // swallowed. TrendValueTextId and TrendValueFormat then keep their earlier
                    // values, so a device value missing from the selection list does not fail the
                    // job.
                    try
                    {
                        int modeIndex = plicsMethods.GetDeviceTrendModeSelectionForParameter(deviceTrendInfo.TrendMesswertNr, deviceTrendInfo.TrendMesswertSelect, deviceTrendInfo.TrendMesswertAuswahl, context);                     
                        // Items are keyed by the mode index as decimal text, e.g. index 3 looks up
                        // "3".
                        deviceTrendInfo.TrendValueTextId = SliTrendMesswertAuswahl.Items[modeIndex.ToString()].LabelId;
                        deviceTrendInfo.TrendValueFormat = plicsMethods.TrendValueFormat(methodArg, deviceTrendInfo.TrendMesswertNr, deviceTrendInfo.TrendMesswertSelect, deviceTrendInfo.TrendMesswertAuswahl, deviceTrendInfo.TrendMerkmalMeh);
                    }
                    catch
                    {
                    }

                    // The temperature text id and format are fixed here, not read from the device.
                    deviceTrendInfo.TrendTempTextId = "19";
                    deviceTrendInfo.TrendTempFormat = 1;

                    // Rebuilt from SubDeviceType so the density check uses the same MeasType test
                    // as the slot 17 request above.
                    subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                    if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son)
                        deviceTrendInfo.Density = comm.GetDataInt(17)*1;
                    
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }


        /// <summary>
        /// Reads six values and builds a DateTime from them in the constructor's order: year,
        /// month, day, hour, minute, second. An out-of-range value such as month 0 makes the
        /// constructor throw ArgumentOutOfRangeException. The result is then converted with
        /// OemTimeToMetTime.
        /// </summary>
        public bool DeviceTime()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);
             
                comm.AddParameter(1, 68, true, IndexBytes("0,0,1,0"));
                comm.AddParameter(2, 68, true, IndexBytes("0,1,1,0"));
                comm.AddParameter(3, 68, true, IndexBytes("0,2,1,0"));
                comm.AddParameter(4, 68, true, IndexBytes("0,3,1,0"));
                comm.AddParameter(5, 68, true, IndexBytes("0,4,1,0"));
                comm.AddParameter(6, 68, true, IndexBytes("0,5,1,0"));

                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {

                    DateTime time = new DateTime(comm.GetDataInt(1), comm.GetDataInt(2), comm.GetDataInt(3), comm.GetDataInt(4), comm.GetDataInt(5), comm.GetDataInt(6));
                    Int64 mettime = OemTimeToMetTime(time);
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Writes "-1000000" and "0" to two entries whose indexes differ only in the third part (0
        /// and 1) and share the last part 50.
        /// </summary>
        public bool SetRange()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)74);

                comm.AddParameter(1, 142, true, IndexBytes("9," + knr.ToString() + ",0,50")); //Bereich Anfang

                comm.SetData(1, "-1000000");
                
                comm.AddParameter(2, 142, true, IndexBytes("9," + knr.ToString() + ",1,50")); //Bereich Ende

                comm.SetData(2, "0");
                                                                
                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }


        /// <summary>
        /// Writes "1" to the index built from knr and compression; WaitRequestRange and PacketInfo
        /// read the same index to learn whether the device has finished.
        /// </summary>
        public bool RequestRange()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)74);

                comm.AddParameter(1, 141, true, IndexBytes("9," + knr.ToString() + "," + compression)); //Abfrage starten
                comm.SetData(1, "1");

                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    return true;
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the index RequestRange wrote. An answer of 0 ends the wait. An answer of 1 clears
        /// StateInitialized so the next call sends a fresh query, and this repeats for as long as
        /// the device answers 1. An answer of 2, or any other value, fails the job.
        /// </summary>
        public bool WaitRequestRange()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);

                comm.AddParameter(1, 141, true, IndexBytes("9," + knr.ToString() + "," + compression));

                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    if (comm.GetDataInt(1) == 0)
                    {
                        return true;
                    }
                    else if (comm.GetDataInt(1) == 1)
                    {
                        //Shortcut:  Warteschleife neu starten
                        StateInitialized = false;
                        return false;
                    }
                    else if (comm.GetDataInt(1) == 2)
                    {
                        SetErrorStat(); //Timeout
                    }
                    else
                    {
                        SetErrorStat();
                    }
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;

        }

        /// <summary>
        /// Reads the range status, the packet count and the trend start offset in one packet.
        /// Status 1 resends the query as in WaitRequestRange. Status 0 with a packet count of 0
        /// fails the job, because there is nothing to fetch.
        /// </summary>
        public bool PacketInfo()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);

                comm.AddParameter(1, 141, true, IndexBytes("9," + knr.ToString() + "," + compression));
                comm.AddParameter(2, 143, true, IndexBytes("9," + knr.ToString() + "," + compression));

                comm.AddParameter(3, 142, true, IndexBytes("9," + knr.ToString() + ",0,51")); // Startzeit vom Trend

                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    if (comm.GetDataInt(1) == 0)
                    {
                        // Slot 3 is treated as seconds; dividing by 24 × 3600 turns it into days,
                        // the unit of an OLE Automation date, and adding it to now gives the
                        // start. E.g. -7200 s gives -0.0833 days, two hours before the current
                        // time.
                        double time = comm.GetDataFloat(3) / (24d * 3600) + DateTime.Now.ToOADate();
                        deviceTrendInfo.TrendStartTime = time;

                        anzahlPack = comm.GetDataInt(2);                //Anzahl Pakete
                        if (anzahlPack == 0)
                        {
                            //No Data
                            SetErrorStat();
                            return false;
                        }

                        // The transfer always starts at packet 0, whatever an earlier run left in
                        // firstPack.
                        firstPack = 0;
                        return true;
                    }
                    else if (comm.GetDataInt(1) == 1)
                    {
                        //Shortcut:  Warteschleife neu starten
                        StateInitialized = false;
                        return false;
                    }
                    else if (comm.GetDataInt(1) == 2)
                    {
                        SetErrorStat(); //Timeout
                    }
                    else
                    {
                        SetErrorStat();
                    }
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;

        }

        /// <summary>
        /// Fetches the data packets in batches of up to eleven (firstPack to firstPack + 10) and
        /// appends each packet's bytes as hex to hexData in packet order. If the batch ended at the
        /// last packet, everything is decoded; otherwise firstPack moves past the batch and
        /// StateInitialized is cleared so the next batch is requested.
        /// </summary>
        public bool CurveData()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket((NetCommWrapper.Command)75);
                lastPack = firstPack + 10;
                // Caps the batch at the last packet: with anzahlPack = 25 the batches are 0–10,
                // 11–21 and 22–24, so three round trips.
                if (lastPack > anzahlPack - 1) lastPack = anzahlPack - 1;

                for (int i = firstPack; i <= lastPack; i++)
                {
                    byte[] b = new byte[4];
                    // Only b[0] and b[1] of the converted packet number become index parts. Slots
                    // count from 1 within each batch, e.g. packet 11 is slot 1 of the second
                    // batch.
                    b = ByteArray.LongToBytesVVO2(i.ToString());
                    comm.AddParameter(i - firstPack + 1, 136, true, IndexBytes("9," + knr.ToString() + "," + compression + "," + b[0].ToString() + "," + b[1].ToString()));
                }
                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    for (int i = firstPack; i <= lastPack; i++)
                    {
                        byte[] b = new byte[16];
                        // Read by the same slot number that was used when the batch was added.
                        b = comm.GetDataArray(i - firstPack + 1);
                        // hexData starts as null, and concatenating null with a string yields that
                        // string, so the first packet needs no special case.
                        hexData = hexData + ByteArray.BytesToHex(b);
                    }
                    // Decoding runs only once the batch that ended at the last packet has arrived,
                    // so hexData is complete.
                    if (lastPack == anzahlPack - 1)
                    {
                        if (HexToCurve())
                            return true;
                        else
                        {
                            SetErrorStat();
                            return false;
                        }
                    }
                    else
                    {
                        firstPack = lastPack + 1;
                        StateInitialized = false;
                        return false;
                    }
                }
                else
                {
                    SetErrorStat();
                }
            }
            return false;
        }

        /// <summary>
        /// Turns hexData into the curve and writes it to a file. The format comes from
        /// TrendOptionTemp and TrendOptionModus: without temperature, mode 0 gives format 1 and any
        /// other mode format 2; with TrendOptionTemp 1 they give formats 3 and 4. Each record
        /// starts with an 8-digit float and a 2-digit status byte. Format 2 adds 4 digits of x
        /// value, format 3 adds 4 digits of temperature, and format 4 adds 4 digits of x value
        /// followed by 4 of temperature.
        /// </summary>
        private bool HexToCurve()
        {
            int records = deviceTrendInfo.TrendAktAnzahl;
            int format = 0;
            if (deviceTrendInfo.TrendOptionTemp == 1)
            {
                //temp
                if (deviceTrendInfo.TrendOptionModus == 0)
                {
                    //zeit
                    format = 3;
                }
                else
                {
                    //timestam
                    format = 4;
                }
            }
            else
            {
                //kein temp
                if (deviceTrendInfo.TrendOptionModus == 0)
                {
                    //zeit
                    format = 1;
                }
                else
                {
                    //timestam
                    format = 2;
                }
            }
            // Record length in hex digits: 10 = 8 + 2, 14 = 10 + 4, 18 = 10 + 4 + 4.
            int hexLen = 0;
            string[] statusArr = new string[records];

            // Formats 1 and 3 carry no x value in the record, so xVal is allocated only for
            // formats 2 and 4.
            switch (format)
            {
                case 1:
                    //kein temp
                    //zeit
                    yVal = new float[1, records];
                    hexLen = 10;
                    break;
                case 2:
                    //kein temp
                    //timestam
                    xVal = new int[records];
                    yVal = new float[1, records];
                    hexLen = 14;
                    break;
                case 3:
                    //temp
                    //zeit
                    yVal = new float[2, records];
                    hexLen = 14;
                    break;
                case 4:
                    //temp
                    //timestam
                    xVal = new int[records];
                    yVal = new float[2, records];
                    hexLen = 18;
                    break;
            }

            // With no records reported, nothing is decoded and no file is written, and the method
            // still returns true.
            if (records > 0)
            {
                string hexVal = "";
                byte[] hexData1;
                byte[] hexData2;
                float val;
                // A record is decoded only when hexData reaches its end: with hexLen 10 and 25 hex
                // digits, records 0 and 1 are read and record 2 counts as missing.
                for (int i = 0; i <= records - 1; i++)
                    if (hexData.Length >= ((i + 1) * hexLen))
                    {
                        hexVal = hexData.Substring(i * hexLen, hexLen);
                        // An empty or all-zero record counts as absent: its slots keep the array
                        // default 0 and TrendAktAnzahl drops by one. The count passed to the file
                        // is therefore the number of decoded records, while the arrays keep their
                        // full length.
                        string nullString = new string('0', hexLen);
                        if (hexVal != "" && hexVal != nullString)
                        {
                            hexData1 = new byte[4];
                            hexData1 = ByteArray.HexToBytes(hexVal.Substring(0, 8));
                            // The float is scaled by the unit factor, which is computed again for
                            // each record; a factor of 1 leaves it unchanged.
                            val = ByteArray.BytesToFloatVVO2(hexData1) * (float)TrendUnitConversionFakt();
                            // The status byte becomes 8 binary digits before ReverseString, e.g.
                            // "05" → 5 → "101" → "00000101".
                            statusArr[i] = ByteArray.ReverseString(Convert.ToString(Convert.ToInt16(hexVal.Substring(8, 2), 16), 2).PadLeft(8, '0'));
                            switch (format)
                            {
                                case 1:
                                    yVal[0, i] = val;
                                    break;
                                case 2:
                                    yVal[0, i] = val;
                                    hexData2 = ByteArray.HexToBytes(hexVal.Substring(10, 4));
                                    xVal[i] = (int)ByteArray.MergeBytesToLongVVO2(hexData2[0], hexData2[1], 0, 0);
                                    break;
                                case 3:
                                    yVal[0, i] = val;
                                    hexData2 = ByteArray.HexToBytes(hexVal.Substring(10, 4));
                                    // The temperature is stored in tenths, e.g. a raw 235 becomes
                                    // 23.5.
                                    yVal[1, i] = ((float)ByteArray.MergeBytesToLongVVO2(hexData2[0], hexData2[1], 0, 0)) / 10;
                                    break;
                                case 4:
                                    yVal[0, i] = val;

                                    hexData2 = ByteArray.HexToBytes(hexVal.Substring(10, 4));
                                    // Format 4 reads its x value with BytesToLongVVO2 from the two
                                    // bytes, whereas format 2 uses MergeBytesToLongVVO2 padded
                                    // with two zero bytes.
                                    xVal[i]=(int)ByteArray.BytesToLongVVO2(hexData2);
                                    hexData2 = ByteArray.HexToBytes(hexVal.Substring(14, 4));
                                    yVal[1, i] = ((float)ByteArray.MergeBytesToLongVVO2(hexData2[0], hexData2[1], 0, 0)) / 10;
                                    break;
                            }
                        }
                        else
                        {
                            deviceTrendInfo.TrendAktAnzahl--;
                        }
                    }
                    else
                    {
                        deviceTrendInfo.TrendAktAnzahl--;
                    }


                devTrendV1 = new DeviceTrendV1();
                // The file is named <serial>_trend and placed in the temp folder. GetSpecificData
                // builds the same path to return it, so both must change together.
                devTrendV1.Filename = devData.GetVariable("Serialnumber").ValueStr + "_trend";
                devTrendV1.Filepath = Path.GetTempPath();
                bool success = devTrendV1.OpenFile(devTrendV1.Filepath, devTrendV1.Filename);
                success = devTrendV1.SetValue(xVal, yVal, statusArr, deviceTrendInfo, trendSensorInfo);
                success = devTrendV1.CloseFile();
            }
            return true;
        }

        /// <summary>
        /// Returns the factor applied to each decoded value; it is 1 unless a case below matches.
        /// It depends on TrendMesswertAuswahl (0, 4 or 17), on the device MeasType and on the trend
        /// unit TrendMerkmalMeh. Each factor is UnitConversionTable.ConvertUnit applied to 1 with a
        /// source unit code and the trend unit. Within a case the checks run in order and the first
        /// match wins.
        /// </summary>
        private double TrendUnitConversionFakt()
        {
            double trendUnitConversionFakt = 1;
            int einheit = deviceTrendInfo.TrendMerkmalMeh;
            ZalvarenSubDeviceId subdeviceid;
            subdeviceid = new ZalvarenSubDeviceId(devData.GetVariable("SubDeviceType").ValueStr);
            switch (deviceTrendInfo.TrendMesswertAuswahl)
            {
                case 0:
                case 4:
                    switch (subdeviceid.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                        case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                        case ZalvarenSubDeviceId.MeasuringTypes.cap:
                            // For the bar and cap types, only trend unit 44 is converted, from 45;
                            // any other unit keeps factor 1.
                            if (einheit == 44)
                                trendUnitConversionFakt = UnitConversionTable.ConvertUnit(1, 45, einheit);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.son:
                        case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                            // A unit in the same class as 45 is converted from 45; failing that, a
                            // pressure unit is converted from 7; failing that, a unit in the class
                            // of 73 is converted from 73.
                            if (UnitConversionTable.IsSameClass(einheit, 45))
                            {
                                trendUnitConversionFakt = UnitConversionTable.ConvertUnit(1, 45, einheit);
                            }
                            else if (UnitConversionTable.IsPressureUnit(einheit))
                            {
                                trendUnitConversionFakt = UnitConversionTable.ConvertUnit(1, 7, einheit);
                            }
                            else if (UnitConversionTable.IsSameClass(einheit, 73))
                            {
                                trendUnitConversionFakt = UnitConversionTable.ConvertUnit(1, 73, einheit);
                            }
                            break;
                    }
                    break;
                // Selection 17 converts only for puls devices, from 73 or from 28 depending on the
                // unit's class.
                case 17:
                    switch (subdeviceid.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                            if (UnitConversionTable.IsSameClass(einheit, 73))
                            {
                                trendUnitConversionFakt = UnitConversionTable.ConvertUnit(1, 73, einheit);
                            }
                            else if (UnitConversionTable.IsSameClass(einheit, 28))
                            {
                                trendUnitConversionFakt = UnitConversionTable.ConvertUnit(1, 28, einheit);
                            }
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return trendUnitConversionFakt;
        }

        /// <summary>
        /// Copies the tag, name, serial number and SubDeviceType from the device variables into
        /// trendSensorInfo, which is written into the curve file.
        /// </summary>
        private void SetTrendSensorInfo()
        {
            trendSensorInfo.Tag = devData.GetVariable("DeviceTag").ValueStr;
            trendSensorInfo.DeviceName = devData.GetVariable("DeviceName").ValueStr;
            trendSensorInfo.SerialNumber = devData.GetVariable("Serialnumber").ValueStr;
            trendSensorInfo.DeviceTypeNo = devData.GetVariable("SubDeviceType").ValueStr;
        }

        /// <summary>
        /// Whole seconds from baseTime to oemTime. The cast drops the fraction toward zero, e.g.
        /// 90.7 s becomes 90, and times before baseTime give negative values.
        /// </summary>
        private Int64 OemTimeToMetTime(DateTime oemTime)
        {
            TimeSpan p = oemTime.Subtract(baseTime);
            return (Int64)p.TotalSeconds;
        }

        /// <summary>
        /// Inverse of OemTimeToMetTime for whole seconds.
        /// </summary>
        private DateTime metTimeToOemTime(Int64 metTime)
        {
            return baseTime.AddSeconds(metTime);
        }

        /// <summary>
        /// On status 0, returns the curve file path when the upload path ran (no XML, or a dnAction
        /// other than 0 and 1) and an empty string after a download. Otherwise it puts commStatus
        /// and lastError into ErrInfo.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            if (commStatus == 0)
            {
                if (initData.SpecificData == null || (dnAction != 0 && dnAction != 1))
                    res.SpecificData = Path.Combine(Path.GetTempPath(), devData.GetVariable("Serialnumber").ValueStr + "_trend");
                else
                    res.SpecificData = "";
            }
            else
            {
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
            }
        }

        //----------------------------------------------------------------------
        // Freigabe aller belegten Ressourcen
        //----------------------------------------------------------------------
        public override void Release()
        {
            if (comm != null)
            {
                comm.Release();
            }
        }
        //----------------------------------------------------------------------
        // Returns the instance of the device variables
        //----------------------------------------------------------------------
        public override InstanceVariables GetVariables()
        {
            return devData;
        }
        //----------------------------------------------------------------------
        // Interne Methoden
        //----------------------------------------------------------------------
        private void SetErrorStat()
        {
            // Ends the job as failed; state stays at the failing step and lastError keeps whatever
            // it held.
            this.Success = false;
            jobDone = true;
        }       
    }
    #endregion
}
