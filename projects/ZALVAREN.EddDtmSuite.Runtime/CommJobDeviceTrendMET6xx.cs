/*
 * Runs a polled state machine that either reads a recorded trend curve from one device block and
 * saves it as a temp file, or writes a status value to selected trend blocks. Each call of doJob
 * advances at most one state. Each step method first builds a CommPacket and returns false; on
 * later calls it polls that packet and returns true once the transfer ends with status 0, while a
 * failure ends the job through SetErrorStat. For a read, TrendAttributes fetches the block
 * settings, DeviceTime and SetRange ask the device for a time window starting at endTimeLoaded,
 * and RequestRange and WaitRequestRange wait until the device has prepared it. PacketInfo and
 * CurveData then fetch the window's packets as hex text, which HexToCurve decodes into the shared
 * xVal, yVal and stat arrays. CheckComplete either writes the file or loops back to DeviceTime for
 * the next window, and GetSpecificData reports the file path or the error.
 */
using System;
using System.Globalization;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime {
    public class CommJobDeviceTrendMET6xx : CommJob {

        /// <summary>
        /// doJob moves between these states in the order of its switch; doneError has no case
        /// there, and the job stops in it only because jobDone is set at the same moment.
        /// </summary>
        private enum States {
            notStarted,
            trendAction,
            trendCount,
            dnTrendAction,
            checkTrendAction,
            trendAttributes,
            deviceTime,
            setRange,
            requestRange,
            waitRequestRange,
            packetInfo,
            curveData,
            checkComplete,
            doneOk,
            doneError
        }
        /// <summary>
        /// Starts as notStarted, the enum's default value.
        /// </summary>
        private States state;
        #region global Variables

        #region Interface Variables
        /// <summary>
        /// Kept from the constructor: initData carries the optional XML request, devData the device
        /// variables read by name, and context the DTM version and the message box host.
        /// </summary>
        private JobRequestData initData;
        private DtmContext context;
        private Parameters parList;
        private Transactions transactionsList;
        private InstanceVariables devData;

        #endregion

        #region local Variables
        /// <summary>
        /// Status of the last polled packet; a nonzero value here is what GetSpecificData reports
        /// as the error code.
        /// </summary>
        private int commStatus;
        /// <summary>
        /// Bit positions inside the reversed status string of each curve record, used by HexToCurve
        /// to test the time, restart and resume flags.
        /// </summary>
        private int statRestart, statTime, statResume;

        /// <summary>
        /// The one packet in flight; each step replaces it with its own, and Release frees
        /// whichever is current.
        /// </summary>
        private CommPacket comm;

        /// <summary>
        /// False means the current step builds and sends its packet on its next call; true means it
        /// only polls. doJob clears it whenever it moves to a step that sends a new packet.
        /// </summary>
        private bool StateInitialized;
        /// <summary>
        /// Results of TrendAction and TrendCount.
        /// </summary>
        private int trendAction;
        private int trendCount;
        /// <summary>
        /// blockNr is parsed from the last three characters of an enabled XML element's name; knr
        /// holds the same number and is the block index in every trend parameter address.
        /// </summary>
        private int blockNr, knr;

        /// <summary>
        /// Seconds on the job's own time scale: startTimeReq and endTimeReq come from STARTTIME and
        /// ENDTIME, and metTime is the device clock from DeviceTime, subtracted before any time
        /// goes to the device.
        /// </summary>
        private long startTimeReq, endTimeReq, metTime;
        /// <summary>
        /// End of the data already decoded; it starts at startTimeReq, is the start of every
        /// requested window, and HexToCurve drops points not later than it.
        /// </summary>
        private long endTimeLoaded;
        /// <summary>
        /// Subtracted from endTimeLoaded when SetRange computes the window start.
        /// </summary>
        private int timeOverlapping;
        /// <summary>
        /// Third index byte of the range request, packet count and packet data parameters.
        /// </summary>
        private int compression;
        /// <summary>
        /// Packet count of the prepared window and the inclusive packet span fetched in the current
        /// CurveData round.
        /// </summary>
        private int anzahlPack, lastPack, firstPack;

        /// <summary>
        /// Status value written by DnTrendAction; with no STATUS node it stays 0, but dnXml then
        /// stays null, so nothing is written.
        /// </summary>
        private int dnAction;

        /// <summary>
        /// Per window, the total and ready value counts from PacketInfo; the first window's total
        /// becomes the overall amount to load, and each window's ready count is summed into
        /// anzahlDatenTotalLoaded for progress.
        /// </summary>
        private long anzahlDatenGesamt;
        private long anzahlDatenBereit;
        private long anzahlDatenTotalToLoad;
        private long anzahlDatenTotalLoaded;
        /// <summary>
        /// Device-reported bounds of the prepared window, shifted onto the job's scale by metTime;
        /// CheckComplete compares them with endTimeLoaded.
        /// </summary>
        private long endTimeExist;
        private long startTimeExist;

        /// <summary>
        /// Counts SetRange calls, so 1 marks the first window.
        /// </summary>
        private int gtLoop;
        /// <summary>
        /// The window bounds sent by the last SetRange, in device-relative seconds.
        /// </summary>
        private long gTStartReq;
        private long gTEndReq;
        /// <summary>
        /// The request XML, kept only when an enabled block has a STATUS node; DnTrendAction parses
        /// it again.
        /// </summary>
        private string dnXml;

        /// <summary>
        /// Hex text of all packets of the current window, joined in packet order.
        /// </summary>
        private string hexData;
        /// <summary>
        /// Curve arrays indexed by point: xVal holds the time, row 0 of yVal the value, and stat
        /// the reversed status bit string. lastPt is the next free index and carries over between
        /// windows.
        /// </summary>
        private int[] xVal;
        private float[,] yVal;
        private string[] stat;
        private long lastPt;

        /// <summary>
        /// trendDeviceInfo holds the device identity and deviceTrendInfo the block's trend settings
        /// and decoded results; both are passed to DeviceTrendMetV1 when the file is written.
        /// </summary>
        private TrendSensorInfo trendDeviceInfo;
        private DeviceTrendMetV1 devTrendV1;
        private DeviceTrendInfoMet deviceTrendInfo;
        private ZalvarenSubDeviceId subDeviceId;

        /// <summary>
        /// Zero point of the seconds scale used by OemTimeToMetTime and metTimeToOemTime.
        /// </summary>
        private DateTime baseTime;
        System.Xml.XmlDocument xmlDoc;
        #endregion
        #endregion

        /// <summary>
        /// Stores the request and device context; the base class receives the request, the
        /// communication server and the text dictionary.
        /// </summary>
        public CommJobDeviceTrendMET6xx(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, Parameters parList, Transactions transactionsList, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            this.initData = initData;
            this.devData = devData;
            this.context = context;
            this.parList = parList;
            this.transactionsList = transactionsList;
        }

        protected override void doJob() {
            // A release request ends the job as failed at once, whatever step is running, without
            // polling the current packet again.
            if (releaseRequest) {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            } else {
                switch (state) {
                    case States.notStarted:
                        // The attribute read fills 5 percent of the progress bar and the curve
                        // download the other 95.
                        progressData.StartPerc = 0;
                        progressData.EndPerc = 100;
                        progressData.AddStep((int)States.trendAttributes, 5, dictionary.Text("user1_sId_103"));
                        progressData.AddStep((int)States.curveData, 95, dictionary.Text("user1_sId_104"));
                        // SubDeviceType later decides whether the device clock is read before the
                        // first window.
                        subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);

                        Success = true;
                        SetTrendDeviceInfo();
                        if (initData.SpecificData != null) {
                            xmlDoc = new System.Xml.XmlDocument();
                            xmlDoc.LoadXml(initData.SpecificData);
                            // Every enabled child of TBAction overwrites blockNr, knr, the times
                            // and the status, so with several enabled blocks the last one decides
                            // what is read.
                            foreach (System.Xml.XmlElement blockNode in xmlDoc.SelectNodes("TBAction/*")) {
                                if (blockNode.GetAttribute("enabled") == "1") {
                                    //if Tag sent by Gui then blocks are the FB-Blocks
                                    blockNr = int.Parse(blockNode.Name.Substring(blockNode.Name.Length - 3), NumberStyles.Integer, CultureInfo.InvariantCulture);
                                    knr = blockNr;
                                    System.Xml.XmlElement statusNode = (System.Xml.XmlElement)blockNode.SelectSingleNode("STATUS");
                                    if (statusNode != null) {
                                        dnXml = initData.SpecificData;
                                        dnAction = int.Parse(statusNode.GetAttribute("valueStr"), NumberStyles.Integer, CultureInfo.InvariantCulture);
                                    }
                                    System.Xml.XmlElement startNode = (System.Xml.XmlElement)blockNode.SelectSingleNode("STARTTIME");
                                    // Without STARTTIME the start is -1000000, which also becomes
                                    // the first endTimeLoaded and so the first window start.
                                    if (startNode != null) startTimeReq = long.Parse(startNode.GetAttribute("valueStr"), NumberStyles.Integer, CultureInfo.InvariantCulture); else startTimeReq = -1000000;
                                    endTimeLoaded = startTimeReq;
                                    System.Xml.XmlElement endNode = (System.Xml.XmlElement)blockNode.SelectSingleNode("ENDTIME");
                                    // Without ENDTIME the requested end is 0.
                                    if (endNode != null) endTimeReq = long.Parse(endNode.GetAttribute("valueStr"), NumberStyles.Integer, CultureInfo.InvariantCulture); else endTimeReq = 0;
                                }
                            }
                            // Status 0 or 1 only sends that value to the enabled blocks and reads
                            // no trend. With no STATUS node there is nothing to send, so the
                            // trend is read.
                            switch (dnAction) {
                                case 0: //trend download -> download 
                                case 1: //trend reset
                                    state = dnXml != null ? States.dnTrendAction : States.trendAttributes;
                                    break;
                                default:
                                    state = States.trendAttributes;
                                    break;
                            }
                        } else state = States.trendAttributes;

                        // Whichever state comes next must send its own first packet.
                        StateInitialized = false;
                        break;
                    case States.trendAction:
                        if (TrendAction()) {
                            if (trendAction != 3) state = States.trendCount;
                            else state = States.doneOk;
                        }
                        break;
                    case States.trendCount:
                        if (TrendCount()) state = States.doneOk;
                        break;
                    case States.dnTrendAction:
                        if (DnTrendAction()) state = States.checkTrendAction;
                        break;
                    case States.checkTrendAction:
                        if (CheckTrendAction()) state = States.doneOk;
                        break;
                    case States.trendAttributes:
                        // Half of the attributes step is shown while the read runs, and the full
                        // step once it returns true.
                        progress = progressData.GetProgressInfo((int)state, 0.5, jobType);
                        if (TrendAttributes()) {
                            progress = progressData.GetProgressInfo((int)state, 1, jobType);
                            // Only measuring type 160 reads the device clock before the first
                            // window; for any other type metTime is still 0 there, so the first
                            // window goes to the device unshifted.
                            if ((int)subDeviceId.MeasType == 160)
                                state = States.deviceTime;
                            else state = States.setRange;
                            StateInitialized = false;
                        }
                        break;
                    case States.deviceTime:
                        if (DeviceTime()) {
                            state = States.setRange;
                            StateInitialized = false;
                        }
                        break;
                    case States.setRange:
                        if (SetRange()) {
                            state = States.requestRange;
                            StateInitialized = false;
                        }
                        break;
                    case States.requestRange:
                        if (RequestRange()) {
                            state = States.waitRequestRange;
                            StateInitialized = false;
                        }
                        break;
                    case States.waitRequestRange:
                        if (WaitRequestRange()) {
                            state = States.packetInfo;
                            StateInitialized = false;
                        }
                        break;
                    case States.packetInfo:
                        if (PacketInfo()) {
                            state = States.curveData;
                            StateInitialized = false;
                        }
                        break;
                    case States.curveData:
                        // Fraction of all values done: with 20 packets, lastPack 9, 1000 ready
                        // values, nothing loaded before and 2000 to load, this gives (10 / 20 *
                        // 1000 + 0) / 2000 = 0.25.
                        double prog = ((double)(lastPack + 1) / anzahlPack * anzahlDatenBereit + (double)anzahlDatenTotalLoaded) / (double)anzahlDatenTotalToLoad;
                        progress = progressData.GetProgressInfo((int)state, prog, jobType);
                        // CheckComplete sends no packet, so StateInitialized is left as it is here
                        // and cleared in the checkComplete case.
                        if (CurveData()) state = States.checkComplete;
                        break;
                    case States.checkComplete:
                        // An incomplete read loops back to deviceTime for every measuring type,
                        // which refreshes metTime and requests the next window from endTimeLoaded.
                        if (CheckComplete()) state = States.doneOk;
                        else state = States.deviceTime;
                        StateInitialized = false;
                        break;
                    case States.doneOk:
                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = true;
                        jobDone = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads parameter 135 at index 0,0 into trendAction; in doJob a value of 3 finishes the
        /// job and any other value goes on to the count.
        /// </summary>
        private bool TrendAction() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 135, true, CommJob.IndexBytes("0,0"));
                StateInitialized = true;
                return false;
            } else {
                // PollAsync is false until the reply arrives, so the step returns false and is
                // simply called again.
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) {
                        trendAction = comm.GetDataInt(1);
                        return true;
                    } else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }

        /// <summary>
        /// Reads parameter 134 at index 1, blockNr, 3 into trendCount.
        /// </summary>
        private bool TrendCount() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 134, true, CommJob.IndexBytes("1," + blockNr.ToString() + ",3"));
                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) {
                        trendCount = comm.GetDataInt(1);
                        return true;
                    } else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }
        /// <summary>
        /// Writes dnAction to parameter 135, indexed by block number and 0, for each enabled block
        /// with a STATUS node, numbering the packet parameters 1, 2, 3 in document order. Every
        /// block gets the same value, the one parsed last in notStarted.
        /// </summary>
        private bool DnTrendAction() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(dnXml);
                int parNr = 1;
                foreach (System.Xml.XmlElement blockNode in xmlDoc.SelectNodes("TBAction/*")) {
                    if (blockNode.GetAttribute("enabled") == "1") {
                        //if Tag sent by Gui then blocks are the FB-Blocks
                        blockNr = int.Parse(blockNode.Name.Substring(blockNode.Name.Length - 3), NumberStyles.Integer,CultureInfo.InvariantCulture);
                        knr = blockNr;
                        System.Xml.XmlElement statusNode = (System.Xml.XmlElement)blockNode.SelectSingleNode("STATUS");
                        if (statusNode != null) {
                            comm.AddParameter(parNr, 135, true, CommJob.IndexBytes(blockNr.ToString() + ",0"));
                            comm.SetData(parNr, dnAction.ToString(NumberFormatInfo.InvariantInfo));
                            parNr++;
                        }
                    }
                }
                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0)
                        return true;
                    else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }

        /// <summary>
        /// Accepts the download without any check, so doJob goes straight on to doneOk.
        /// </summary>
        private bool CheckTrendAction() {
            return true;
        }
        /// <summary>
        /// Reads all of the block's trend settings in one packet; parameter number 5 is skipped,
        /// and each reply value is read back under the number it was requested with.
        /// </summary>
        private bool TrendAttributes() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 134, true, CommJob.IndexBytes("1," + knr.ToString() + ",0")); //TrendMerkmalStart
                comm.AddParameter(2, 134, true, CommJob.IndexBytes("1," + knr.ToString() + ",1")); //TrendMerkmalStop
                comm.AddParameter(3, 134, true, CommJob.IndexBytes("1," + knr.ToString() + ",4")); //TrendMerkmalMeh
                comm.AddParameter(4, 132, true, CommJob.IndexBytes("1," + knr.ToString() + ",1")); //TrendOptionModus
                comm.AddParameter(6, 132, true, CommJob.IndexBytes("1," + knr.ToString() + ",3")); //TrendOptionStart
                comm.AddParameter(7, 132, true, CommJob.IndexBytes("1," + knr.ToString() + ",4")); //TrendOptionStop
                comm.AddParameter(8, 133, true, CommJob.IndexBytes("1," + knr.ToString() + ",0")); //TrendMerkmalRaster
                comm.AddParameter(9, 133, true, CommJob.IndexBytes("1," + knr.ToString() + ",1")); //TrendMerkmalDifferenz
                comm.AddParameter(10, 133, true, CommJob.IndexBytes("1," + knr.ToString() + ",2")); //TrendMerkmalStartVal
                comm.AddParameter(11, 133, true, CommJob.IndexBytes("1," + knr.ToString() + ",3")); //TrendMerkmalStopVal
                comm.AddParameter(12, 131, true, CommJob.IndexBytes("1," + knr.ToString() + ",2")); //TrendMesswertAuswahl
                comm.AddParameter(13, 131, true, CommJob.IndexBytes("1," + knr.ToString() + ",0")); //TrendMesswertNr
                comm.AddParameter(14, 131, true, CommJob.IndexBytes("1," + knr.ToString() + ",1")); //Messwert-SelectPrim
                comm.AddParameter(15, 132, true, CommJob.IndexBytes("1," + knr.ToString() + ",5")); //TrendOptionStopAuto
                comm.AddParameter(16, 134, true, CommJob.IndexBytes("1," + knr.ToString() + ",3")); //TrendAktAnzahl
                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) {
                        deviceTrendInfo.TrendMerkmalStart = comm.GetDataInt(1);
                        deviceTrendInfo.TrendMerkmalStop = comm.GetDataInt(2);
                        deviceTrendInfo.TrendMerkmalMeh = comm.GetDataInt(3);
                        deviceTrendInfo.TrendOptionModus = comm.GetDataInt(4);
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
                        // CurveNo counts from 1, while knr counts from 0.
                        deviceTrendInfo.CurveNo = knr + 1;
                        MetScanPrMethods method = new MetScanPrMethods();
                        // Selection 3 uses the scaling format; any other selection formats the
                        // value from the measured-value number and the unit.
                        if (deviceTrendInfo.TrendMesswertAuswahl == 3) deviceTrendInfo.TrendValueFormat = method.FormatInfoScaling(new DtmMethodArgument(devData, context, dictionary, deviceTrendInfo.TrendMesswertNr));
                        else deviceTrendInfo.TrendValueFormat = method.FormatInfo(new DtmMethodArgument(devData, context, dictionary, deviceTrendInfo.TrendMesswertNr), deviceTrendInfo.TrendMerkmalMeh);
                        // The tag comes from the FB block named by the TB variable
                        // TrendSourceBlock; a source of 0 or a missing variable leaves Tag unset.
                        InstanceVariable lVar = devData.GetVariable("TrendSourceBlock", "TB", knr);
                        if (lVar != null) {
                            int tb = lVar.ValueInt;
                            lVar = devData.GetVariable("FbTag", "FB", tb);
                            if (lVar != null && tb > 0) deviceTrendInfo.Tag = lVar.ValueStr;
                        }
                        return true;
                    } else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }

        /// <summary>
        /// Reads the device date and time as six single values and converts them to seconds on the
        /// job's scale; the DateTime constructor throws ArgumentOutOfRangeException if the device
        /// returns an invalid component.
        /// </summary>
        public bool DeviceTime() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 68, true, CommJob.IndexBytes("0,0,1,0")); //year
                comm.AddParameter(2, 68, true, CommJob.IndexBytes("0,1,1,0")); //month
                comm.AddParameter(3, 68, true, CommJob.IndexBytes("0,2,1,0")); //day
                comm.AddParameter(4, 68, true, CommJob.IndexBytes("0,3,1,0")); //hour
                comm.AddParameter(5, 68, true, CommJob.IndexBytes("0,4,1,0")); //minute
                comm.AddParameter(6, 68, true, CommJob.IndexBytes("0,5,1,0")); //second
                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) {
                        DateTime year = new DateTime(comm.GetDataInt(1), comm.GetDataInt(2), comm.GetDataInt(3), comm.GetDataInt(4), comm.GetDataInt(5), comm.GetDataInt(6));
                        metTime = OemTimeToMetTime(year);
                        return true;
                    } else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }

        public bool SetRange() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, 142, true, CommJob.IndexBytes("9," + knr.ToString() + ",0,51"));
                // The start is endTimeLoaded less timeOverlapping, made device-relative by
                // subtracting metTime; with endTimeLoaded 5000, timeOverlapping 0 and metTime 3000
                // the device gets 2000. The end below is endTimeReq less metTime.
                long time = endTimeLoaded - timeOverlapping - metTime;
                comm.SetData(1, time.ToString());
                comm.AddParameter(2, 142, true, CommJob.IndexBytes("9," + knr.ToString() + ",1,51"));
                time = endTimeReq - metTime;
                comm.SetData(2, time.ToString());
                gTStartReq = endTimeLoaded - timeOverlapping - metTime;
                gTEndReq = endTimeReq - metTime;
                // gtLoop counts windows; PacketInfo and HexToCurve treat the first one
                // differently.
                gtLoop++;

                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) return true;
                    else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }

        /// <summary>
        /// Writes 1 to the range request parameter so that the device prepares the window set by
        /// SetRange.
        /// </summary>
        public bool RequestRange() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, 141, true, CommJob.IndexBytes("9," + knr.ToString() + "," + compression));
                comm.SetData(1, "1");
                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) return true;
                    else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }
        /// <summary>
        /// Reads the same range request parameter until the device reports 0.
        /// </summary>
        public bool WaitRequestRange() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 141, true, CommJob.IndexBytes("9," + knr.ToString() + "," + compression));
                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) {
                        if (comm.GetDataInt(1) == 0) return true;
                        else if (comm.GetDataInt(1) == 1) {
                            // A value of 1 means still busy: clearing StateInitialized sends a
                            // fresh read on the next call, so polling goes on until the value
                            // changes.
                            StateInitialized = false;
                            return false;
                        } else if (comm.GetDataInt(1) == 2) {
                            SetErrorStat();
                            return false;
                        } else {
                            SetErrorStat();
                            return false;
                        }
                    } else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }
        /// <summary>
        /// Reads the packet count, the total and ready value counts, and the window's time bounds
        /// in one packet.
        /// </summary>
        public bool PacketInfo() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 143, true, CommJob.IndexBytes("9," + knr.ToString() + "," + compression));
                comm.AddParameter(2, 142, true, CommJob.IndexBytes("9," + knr.ToString() + ",8,251"));//Anzahl Messwerte
                comm.AddParameter(3, 142, true, CommJob.IndexBytes("9," + knr.ToString() + ",9,251"));//Anzahl Messwerte bereit
                comm.AddParameter(4, 142, true, CommJob.IndexBytes("9," + knr.ToString() + ",0,51"));//Time-Paramter 0 (min)
                comm.AddParameter(5, 142, true, CommJob.IndexBytes("9," + knr.ToString() + ",1,51"));//Time-Paramter 1 (max)

                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) {
                        anzahlPack = comm.GetDataInt(1);
                        anzahlDatenGesamt = comm.GetDataInt(2);
                        anzahlDatenBereit = comm.GetDataInt(3);
                        // The device's times are relative, so adding metTime puts them on the same
                        // scale as endTimeLoaded and endTimeReq.
                        startTimeExist = comm.GetDataInt(4) + metTime;
                        endTimeExist = comm.GetDataInt(5) + metTime;
                        // Only the first window's total defines the overall amount used for
                        // progress.
                        if (gtLoop == 1) anzahlDatenTotalToLoad = anzahlDatenGesamt;
                        if (anzahlPack == 0) {
                            // With no packets the window counts as fully loaded up to endTimeReq.
                            endTimeLoaded = endTimeReq;
                            state = States.curveData;
                        } else {
                            state = States.curveData;
                            // A new window restarts the packet span and empties the hex buffer.
                            firstPack = 0;
                            lastPack = 0;
                            hexData = "";
                        }
                        return true;
                    } else {
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }
        public bool CurveData() {
            if (!StateInitialized) {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                // Each round asks for up to 11 packets, firstPack to firstPack + 10 inclusive,
                // clamped to the last packet; with 25 packets the rounds are 0 to 10, 11 to 21 and
                // 22 to 24.
                lastPack = firstPack + 10;
                if (lastPack > anzahlPack - 1) lastPack = anzahlPack - 1;
                for (int paraNr = firstPack; paraNr <= lastPack; paraNr++) {
                    byte[] bytes = new byte[4];
                    bytes = ByteArray.LongToBytesVVO2(paraNr.ToString());
                    // Packet number paraNr goes into the index as the first two bytes returned by
                    // LongToBytesVVO2, and the packet parameters are numbered from 1 within the
                    // round.
                    comm.AddParameter(paraNr - firstPack + 1, 136, true, CommJob.IndexBytes("9," + knr.ToString() + "," + compression + "," + bytes[0].ToString() + "," + bytes[1].ToString()));
                }
                StateInitialized = true;
                return false;
            } else {
                if (comm.PollAsync()) {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0) {
                        for (int paraNr = firstPack; paraNr <= lastPack; paraNr++) {
                            byte[] instance = new byte[16];
                            instance = comm.GetDataArray(paraNr - firstPack + 1);
                            // Each packet's bytes are appended as hex, so hexData keeps the
                            // packets in order across rounds.
                            hexData = hexData + ByteArray.BytesToHex(instance);
                        }
                        // The window's hex text is decoded only after its last packet has arrived;
                        // until then the next round starts after lastPack.
                        if (lastPack == anzahlPack - 1) {
                            if (HexToCurve()) return true;
                            else {
                                SetErrorStat();
                                return false;
                            }
                        } else {
                            firstPack = lastPack + 1;
                            StateInitialized = false;
                            return false;
                        }
                    } else {
                        // A failed packet read is also shown to the user in a message box before
                        // the job fails.
                        context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("user1_sId_269"), dictionary.Text("2147"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        SetErrorStat();
                        return false;
                    }
                } else return false;
            }
        }

        private bool HexToCurve() {
            // anzahlDatenBereit is taken as the number of records in hexData.
            long anzVal = anzahlDatenBereit;
            // The arrays are created only on the first pass, while lastPt is 0. Later passes
            // append to them at lastPt, and they are enlarged when the records of a pass may
            // not fit.
            if (lastPt == 0) {
                xVal = new int[deviceTrendInfo.TrendAktAnzahl];
                yVal = new float[1, deviceTrendInfo.TrendAktAnzahl];
                stat = new string[deviceTrendInfo.TrendAktAnzahl];
            }
            EnsureCurveCapacity(lastPt + anzVal);
            int met, ptrByte = 0;

            // In mode 0 a record is 5 bytes (10 hex characters): a 4-byte time or value and a
            // status byte. Other modes add a 2-byte time step, giving 7 bytes (14 characters).
            if (deviceTrendInfo.TrendOptionModus == 0) met = 1;
            else met = 2; //(DateTime/StartTime)

            switch (met) {
                case 1:
                    ptrByte = 10;
                    break;
                case 2:
                    ptrByte = 14;
                    break;
            }

            if (anzVal > 0) {
                long inc = deviceTrendInfo.TrendMerkmalRaster;
                long sTime = endTimeLoaded;
                long timeStamp = 0;
                int dw = 0;
                string sType = "";
                string hS = "";

                if (anzVal > 0) {
                    string hData;
                    // A record that would run past the end of hexData is skipped, so a short reply
                    // yields fewer points.
                    for (int i = 0; i <= anzVal - 1; i++) {
                        if (hexData.Length >= (
                                                   i + 1) * ptrByte) {
                            hData = hexData.Substring(i * ptrByte, ptrByte);
                            if (hData != "") {
                                byte[] b = new byte[4];
                                Convert.ToInt16(hData.Substring(8, 2), 16);
                                // The status byte becomes an 8-character binary string, reversed
                                // so that character k is bit k; 0x05 gives 00000101, reversed
                                // 10100000, so characters 0 and 2 are 1.
                                hS = ByteArray.ReverseString(Convert.ToString(Convert.ToInt16(hData.Substring(8, 2), 16), 2).PadLeft(8, '0'));
                                if (hS.Substring(statTime, 1) == "1") {//Datum kommt
                                    // In a time record the first 4 bytes are the absolute time
                                    // stamp that the following value records count from.
                                    b = ByteArray.HexToBytes(hData.Substring(0, 8));
                                    timeStamp = (int)ByteArray.BytesToLongVVO2(b);
                                    switch (met) {
                                        case 1://t
                                            if (sType != "V") dw = 0;
                                            break;
                                        case 2://dt
                                            b = ByteArray.HexToBytes(hData.Substring(10, 4));
                                            dw = (int)ByteArray.BytesToLongVVO2(b);
                                            break;
                                    }
                                    sTime = timeStamp;
                                    // A restart or resume record adds a point with value 0 at its
                                    // time stamp, unless that time is at or before endTimeLoaded.
                                    if (hS.Substring(statRestart, 1) == "1" || hS.Substring(statResume, 1) == "1") {
                                        if (sTime > endTimeLoaded) {
                                            yVal[0, lastPt] = 0;
                                            stat[lastPt] = hS;
                                            xVal[lastPt] = (int)sTime;
                                            lastPt++;
                                        }
                                    }
                                    sType = "T";
                                } else {
                                    b = ByteArray.HexToBytes(hData.Substring(0, 8));
                                    float Wert = ByteArray.BytesToFloatVVO2(b);
                                    // In mode 0 the first value after a time record sits at that
                                    // time, and each later value adds the raster
                                    // TrendMerkmalRaster; with raster 60, a time of 1000 followed
                                    // by three values gives 1000, 1060 and 1120.
                                    switch (met) {
                                        case 1://Datum + Wert
                                            if (sType == "T") dw = 0;
                                            else dw = (int)inc;
                                            break;
                                        case 2://dt+Wert
                                            // Other modes take the step from the record's own
                                            // 2-byte field.
                                            b = ByteArray.HexToBytes(hData.Substring(10, 4));
                                            dw = (int)ByteArray.BytesToLongVVO2(b);
                                            break;
                                    }
                                    sTime = sTime + dw;
                                    // Points at or before endTimeLoaded were decoded in an earlier
                                    // window, which the next window can return again because it
                                    // starts at endTimeLoaded less timeOverlapping; the first
                                    // window keeps every point.
                                    if (sTime > endTimeLoaded || gtLoop == 1) {
                                        xVal[lastPt] = (int)sTime;
                                        yVal[0, lastPt] = Wert;
                                        stat[lastPt] = hS;
                                        lastPt++;
                                    }
                                    sType = "V";
                                }
                            }
                        }
                    }
                    // The last decoded time becomes the start of the next window.
                    endTimeLoaded = sTime;
                    deviceTrendInfo.TrendStartTime = xVal[0];
                    // TrendAktAnzahl is set to lastPt minus one, the index of the last stored
                    // point.
                    deviceTrendInfo.TrendAktAnzahl = (int)lastPt - 1;
                }
            }
            return true;
        }

        /// <summary>
        /// Grows the three arrays to exactly the needed size when they are smaller, keeping
        /// existing points; yVal is copied by hand because Array.Resize only handles
        /// one-dimensional arrays.
        /// </summary>
        private void EnsureCurveCapacity(long needed) {
            if (xVal.Length >= needed) return;
            int size = (int)needed;
            Array.Resize(ref xVal, size);
            Array.Resize(ref stat, size);
            float[,] newY = new float[1, size];
            for (int i = 0; i < yVal.GetLength(1); i++) newY[0, i] = yVal[0, i];
            yVal = newY;
        }

        private bool CheckComplete() {
            // The ready count is added before the test, so the progress formula in doJob counts
            // this window as loaded.
            anzahlDatenTotalLoaded += anzahlDatenBereit;
            // The read is complete when the device's window is empty, when decoding has reached
            // the window's end, or when the device had all values ready.
            if (startTimeExist == endTimeExist || endTimeLoaded >= endTimeExist || anzahlDatenBereit >= anzahlDatenGesamt) {
                devTrendV1 = new DeviceTrendMetV1();
                // The file is named after the serial number with _trend appended and is placed in
                // the temp folder, which is the path GetSpecificData returns.
                string dvName = devData.GetVariable("Serialnumber").ValueStr + "_trend";
                devTrendV1.Filename = dvName;
                devTrendV1.Filepath = Path.GetTempPath();
                bool ok = devTrendV1.OpenFile(devTrendV1.Filepath, devTrendV1.Filename);
                ok = devTrendV1.SetValue(xVal, yVal, stat, deviceTrendInfo, trendDeviceInfo);
                ok = devTrendV1.CloseFile();

                return true;
            } else return false;
        }

        /// <summary>
        /// Returns a factor from UnitConversionTable for measured-value selection 0 or 4. Level
        /// types puls, flex, fmcw and son with unit 44 use ConvertUnit(1, 45, unit); temperature
        /// and barRel use 45 for units 49, 48, 45, 47 and 44 and 7 for the other listed units.
        /// Every other case returns 1.
        /// </summary>
        private double TrendUnitConversionFakt() {
            double dFakt = 1;
            int sensorUnit = deviceTrendInfo.TrendMerkmalMeh;
            ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.GetVariable("SubDeviceType").ValueStr);
            switch (deviceTrendInfo.TrendMesswertAuswahl) {
                case 0:
                case 4://measured value: reset 57889
                    switch (subDeviceId.MeasType) {
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                        case ZalvarenSubDeviceId.MeasuringTypes.flex:
                        case ZalvarenSubDeviceId.MeasuringTypes.fmcw:
                        case ZalvarenSubDeviceId.MeasuringTypes.son:
                            switch (sensorUnit) {
                                case 44://Meter
                                    dFakt = UnitConversionTable.ConvertUnit(1, 45, sensorUnit);
                                    break;
                            }
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.temperature:
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                            switch (sensorUnit) {
                                case 49://Bar
                                case 48://mBar
                                case 45://Meter
                                case 47://Pascal
                                case 44://Meter
                                    dFakt = UnitConversionTable.ConvertUnit(1, 45, sensorUnit);
                                    break;
                                default:
                                    switch (sensorUnit) {
                                        case 8://inch
                                        case 7://feed
                                        case 11://centimeter
                                        case 12://millimeter
                                        case 237://rad
                                        case 1://degreeFarenheit
                                        case 4://degreeKelvin
                                        case 2://degreeCelsius
                                        case 5://degree
                                            dFakt = UnitConversionTable.ConvertUnit(1, 7, sensorUnit);
                                            break;
                                    }
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                default:
                    break;
            }
            return dFakt;
        }
        /// <summary>
        /// Copies the device identity variables into trendDeviceInfo, which CheckComplete passes on
        /// to the trend file.
        /// </summary>
        private void SetTrendDeviceInfo() {
            trendDeviceInfo.Tag = devData.GetVariable("DeviceTag").ValueStr;
            trendDeviceInfo.DeviceName = devData.GetVariable("DeviceName").ValueStr;
            trendDeviceInfo.SerialNumber = devData.GetVariable("Serialnumber").ValueStr;
            trendDeviceInfo.DeviceTypeNo = devData.GetVariable("SubDeviceType").ValueStr;
        }

        /// <summary>
        /// Seconds from baseTime to the given time, truncated toward zero by the cast to long.
        /// </summary>
        private long OemTimeToMetTime(DateTime oemTime) {
            return (long)(oemTime.Subtract(baseTime)).TotalSeconds;
        }
        /// <summary>
        /// Inverse of OemTimeToMetTime, apart from the fraction of a second lost there.
        /// </summary>
        private DateTime metTimeToOemTime(long metTime) {
            return baseTime.AddSeconds(metTime);
        }

        /// <summary>
        /// On success it returns the trend file path, or an empty string when a status download ran
        /// (dnAction 0 or 1) and no file was written. A plain read also has dnAction 0, but by then
        /// CheckComplete has set devTrendV1, so the path is returned. A nonzero commStatus returns
        /// that code with lastError.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res) {
            if (commStatus == 0) {
                string aktLine = lastError;
                if ((dnAction == 0 || dnAction == 1) && devTrendV1 == null) res.SpecificData = "";
                else res.SpecificData = Path.Combine(Path.GetTempPath(), devData.GetVariable("Serialnumber").ValueStr + "_trend");
            } else res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        /// <summary>
        /// Frees the packet of the running step, if any.
        /// </summary>
        public override void Release() {
            if (comm != null) comm.Release();
        }

        /// <summary>
        /// Marks the job failed and finished; commStatus keeps whatever value the failing step
        /// read.
        /// </summary>
        private void SetErrorStat() {
            Success = false;
            jobDone = true;
        }
    }
}
