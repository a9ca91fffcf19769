/*
 * Runs a device hardware-exchange job as a polled state machine that moves at most one step per
 * doJob call. It reads the device identity and derives a measuring-type key from it, sometimes
 * with one or two extra parameter reads. That key selects a service parameter set, which is then
 * either uploaded from the device into an XML document or downloaded to it item by item. In read
 * mode the list comes from servicedtm.xml: device values are written into its value attributes and
 * device-detail text rows are added as extra parameters. In write mode the request's XML supplies
 * Parameter and Sequence elements, which are run in document order. Sequence elements drive nested
 * reset, leerprofil and klingelspeicher state machines or reconnect and pause steps, and writes
 * finish by setting the modification date and re-reading the ident.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.HwExchange;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Each doJob call performs at most one state transition and returns, often after starting or
    /// polling an asynchronous packet. The outcome is reported through Success, jobDone, lastError
    /// and commStatus, and GetSpecificData turns these into the service result.
    /// </summary>
    public class CommJobHwExchangeP2 : CommJob
    {
        /// <summary>
        /// Sets how many detail rows are requested from the device and copied by addDeviceDetails.
        /// It is reassigned per function namespace after the parameter upload, and namespaces not
        /// listed there keep the current value.
        /// </summary>
        private int maxDetails = 20;

        /// <summary>
        /// Current step of doJob; the enum values double as progress step ids.
        /// </summary>
        private States state;
        private Modes mode;

        /// <summary>
        /// Status of the last finished packet. 0 means success and 1 means only some parameters
        /// failed; both are accepted in read and write responses. A failed ident stores 4, so
        /// GetSpecificData, which requires a value of 1 or less, reports an error.
        /// </summary>
        private int commStatus;
        /// <summary>
        /// The single packet in flight at this level, replaced by each new request; PollAsync on it
        /// gates most states and Release frees it.
        /// </summary>
        private CommPacket comm;

        /// <summary>
        /// UdItem entries built from the parameter document; during writes they are addressed by
        /// itemNo.
        /// </summary>
        private ArrayList items;
        private InstanceVariables devData;
        private Parameters parList;
        private Transactions transactionsList;

        private DtmContext context;
        private DtmLibrary.SpecialCommFunctionModificationDate modificationDate;


        /// <summary>
        /// Used once to identify the device at start and again, newly created, to refresh
        /// deviceInfo after a successful download.
        /// </summary>
        private CommJobDeviceIdent identJob;

        private OnlineDeviceTypeInfo deviceInfo;

        private ArrayList changedParameterList;

        /// <summary>
        /// Loaded from servicedtm.xml in read mode or from the request XML in write mode. It
        /// receives the read values and detail rows and is returned as XmlRead.
        /// </summary>
        private FdtXmlDocument parameterDoc;

        /// <summary>
        /// Key handed to SelectServiceDtmDeviceNode; it stays empty until derived from the ident
        /// data and, for son and ProTrac devices, from parameter 29.
        /// </summary>
        private string measTypeId;
        /// <summary>
        /// Index of the item being written; it starts at -1 because writeStandardParameterReq
        /// increments it before use.
        /// </summary>
        private int itemNo;

        /// <summary>
        /// Nested sequence being run by the sequence state, created per Sequence item.
        /// </summary>
        private sequence seq;
        private string textAttr;

        /// <summary>
        /// OLE Automation date before which the modification-date step must not start. At 0 no wait
        /// occurs, since any current time is later.
        /// </summary>
        private double bestelltextWaitTime;
        /// <summary>
        /// OLE Automation date at which the current pause item ends.
        /// </summary>
        private double pauseWaitTime;

        /// <summary>
        /// Sub-job that reads the device detail rows after a successful parameter upload.
        /// </summary>
        private CommJobDeviceDetails detailsLoader;

        /// <summary>
        /// Value order matters: progress steps are registered under (int)States values. For
        /// example, AddStep(1, ...) in notStarted matches baseDataResp, whose value is 1.
        /// </summary>
        private enum States
        {
            notStarted,
            baseDataResp,
            baseDataResp2,
            baseDataRespProtrac,
            checkType,
            readStandardParameterReq,
            readStandardParameterResp,
            writeDateProtrac1,
            writeDateProtrac2,
            writeDateProtrac3,
            writeStandardParameterReq,
            writeStandardParameterResp,
            sequence,
            loadDeviceDetails,
            reconnectReq,
            reconnectResp,
            pauseReq,
            changeAddressResp,
            modificationDate,
            waitingModificationDate,
            reloadIdent,
            doneOk,
            doneError
        }

        /// <summary>
        /// uploadTable reads device values into the document; downloadTable writes the document's
        /// items to the device.
        /// </summary>
        private enum Modes
        {
            uploadTable,
            downloadTable
        }

        private enum ItemTypes
        {
            parameter,
            sequence
        }

        /// <summary>
        /// changePbAddress is never read from a sequenceType attribute; UdItem derives it from a
        /// parameter id.
        /// </summary>
        private enum SequenceTypes
        {
            none,
            reset,
            leerprofil,
            klingelspeicher,
            reconnect,
            pause,
            changePbAddress,
        }


        /// <summary>
        /// SpecificData "read" selects upload mode; any other text is parsed as the parameter XML,
        /// so malformed XML makes LoadXml throw here. The language id chooses which text attribute
        /// supplies item and sequence captions.
        /// </summary>
        public CommJobHwExchangeP2(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, 
                Transactions transactionsList, DtmContext context, TextProvider dictionary)
                : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.hardwareExchangeP2;
            state = States.notStarted;
            measTypeId = "";
            items = new ArrayList();
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            changedParameterList = new ArrayList();
            parameterDoc = new FdtXmlDocument();
            seq = null;
            bestelltextWaitTime = 0;
            detailsLoader = null;

            // The comparison is exact, so "Read" or " read" would be parsed as XML.
            if (initData.SpecificData == "read") mode = Modes.uploadTable;
            else
            {
                mode = Modes.downloadTable;
                parameterDoc.LoadXml(initData.SpecificData);
            }

            textAttr = "textEN";
            if (context.LanguageId == "1031") textAttr = "textDE";
        }

        /// <summary>
        /// Runs one step of the job per call; the caller has to keep calling until jobDone is set.
        /// </summary>
        protected override void doJob()
        {
            // Checked before the state switch on every call, so a cancel ends the job on the next
            // poll from any state.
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
                    // Step weights sum to 100 in read mode (10 + 50 + 40). In write mode they sum
                    // to 40 (10 + 30).
                    progressData.StartPerc = 10;
                    progressData.AddStep(1, 10, dictionary.Text("4214"));
                    if (mode == Modes.uploadTable)
                    {
                        // A missing or empty servicedtm.xml ends the job before any device
                        // communication; loadServiceXml has already shown a message box.
                        if (!loadServiceXml())
                        {
                            lastError = dictionary.Text("3341");
                            state = States.doneError;
                            break;
                        }
                        progressData.AddStep((int)States.readStandardParameterResp, 50, dictionary.Text("103"));
                        progressData.AddStep((int)States.loadDeviceDetails, 40, dictionary.Text("103"));
                    }
                    else
                    {
                        progressData.AddStep((int)States.writeStandardParameterReq, 30, dictionary.Text("roland_sId_69"));
                    }
                    changedParameterList.Add("*");

                    state = States.baseDataResp;
                    identJob = new CommJobDeviceIdent(new JobRequestData(), commServer, context, dictionary, context.DeviceTypeId);   // does not matter that job sequence is different. only used for requesting ident data
                    break;
                case States.baseDataResp:
                    // baseDataResp has only one call per step of the ident sub-job, so its
                    // progress fraction is fixed at 1.
                    progress = progressData.GetProgressInfo((int)state, 1, jobType);
                    // The ident sub-job is driven by this job's polling: one of its steps per
                    // doJob call until it reports done.
                    identJob.DoJob();
                    if (identJob.JobState == CommJob.JobStates.done)
                    {
                        if (identJob.Success)
                        {
                            deviceInfo = identJob.GetOnlineInfoResult();
                            ZalvarenSubDeviceId subdeviceid = new ZalvarenSubDeviceId(deviceInfo.SubDeviceType);
                            // A P3 device in read mode ends successfully without reading
                            // parameters. commStatus is still 0 and deviceInfo is set, so the
                            // result carries the unmodified service XML.
                            if ((deviceInfo.Plattform == "P3") && (mode == Modes.uploadTable))
                            {
                                state = States.doneOk;
                                break;
                            }
                            else if ((subdeviceid.Plattform == "P3") && (mode == Modes.downloadTable)) {
                                state = States.doneError;
                                break;
                            }
                            else if (subdeviceid.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son)
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, 29, true, IndexBytes("2"));
                                state = States.baseDataResp2;
                            }
                            else if (subdeviceid.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, 29, true, IndexBytes("0"));
                                comm.AddParameter(2, 29, true, IndexBytes("6"));
                                state = States.baseDataRespProtrac;
                            }
                            else
                            {
                                // The argument only matters for son devices, which were handled
                                // above, so 0 is passed.
                                measTypeId = hardwareExchangeMeasType(0);
                                state = States.checkType;
                            }
                        }
                        else
                        {
                            // 4 is above the accepted range of 0 and 1, so GetSpecificData returns
                            // an error info rather than data.
                            commStatus = 4;
                            lastError = identJob.GetLastError();
                            state = States.doneError;
                        }
                    }
                    break;
                case States.baseDataResp2:
                    // PollAsync returns false while the packet is pending; break keeps this state
                    // so the next call polls again.
                    if (!comm.PollAsync()) break;
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0)
                    {
                        measTypeId = hardwareExchangeMeasType(comm.GetDataInt(1));
                        state = States.checkType;
                    }
                    else
                        state = States.doneError;
                    break;
                case States.baseDataRespProtrac:
                    if (!comm.PollAsync()) break;
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0)
                    {
                        measTypeId = hardwareExchangeMeasTypeProtrac(comm.GetDataInt(1), comm.GetDataInt(2));
                        state = States.checkType;
                    }
                    else
                        state = States.doneError;
                    break;
                case States.checkType:
                    // Both modes pass through here, so the document is matched against the derived
                    // type key and firmware version before any parameter is read or written; a
                    // false result ends the job.
                    PlicsMethods meth = new PlicsMethods();
                    if (!meth.SelectServiceDtmDeviceNode(measTypeId,
                                                        parameterDoc.Document,
                                                        parameterDoc.NamespaceManager,
                                                        deviceInfo.FirmwareVersion,
                                                        context,
                                                        dictionary))
                    {
                        state = States.doneError;
                        break;
                    }
                    if (mode == Modes.uploadTable)
                        state = States.readStandardParameterReq;
                    else //Write Parameterset in Device
                    {
                        ZalvarenSubDeviceId subdeviceid = new ZalvarenSubDeviceId(deviceInfo.SubDeviceType);
                        if (subdeviceid.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                        {
                            // ProTrac writes the current local date and time before any parameter.
                            // Each field of parameter 68 index 4,n is sent as plain decimal text,
                            // so hour 9 goes as "9", not "09".
                            state = States.writeDateProtrac1;
                            // Write Current Date + Time to Device in 2 Steps
                            DateTime curDateTime = DateTime.Now;
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameter(1, 68, true, IndexBytes("4,0"));
                            comm.SetData(1, curDateTime.Year.ToString());
                            comm.AddParameter(2, 68, true, IndexBytes("4,1"));
                            comm.SetData(2, curDateTime.Month.ToString());
                            comm.AddParameter(3, 68, true, IndexBytes("4,2"));
                            comm.SetData(3, curDateTime.Day.ToString());
                            comm.AddParameter(4, 68, true, IndexBytes("4,3"));
                            comm.SetData(4, curDateTime.Hour.ToString());
                            comm.AddParameter(5, 68, true, IndexBytes("4,4"));
                            comm.SetData(5, curDateTime.Minute.ToString());
                            comm.AddParameter(6, 68, true, IndexBytes("4,5"));
                            comm.SetData(6, curDateTime.Second.ToString());
                        }
                        else
                        {
                            state = States.writeStandardParameterReq;
                            // Only Parameter and Sequence children of the Device node become
                            // items, in document order. All use comm index 1 because each write
                            // packet carries a single parameter.
                            foreach (FdtXmlElement xe in parameterDoc.SelectSingleElement("x:ServiceDTM").SelectElements("x:Devices/x:Device/*"))
                            {
                                if ((xe.Element.Name == "Parameter") || (xe.Element.Name == "Sequence"))
                                {
                                    UdItem udItem = new UdItem(1, xe, textAttr);
                                    items.Add(udItem);
                                }
                            }
                            itemNo = -1;
                        }
                    }
                    break;
                case States.writeDateProtrac1:
                    // After the date packet completes, 1 is written to parameter 20 index 14. Its
                    // completion is followed by a read-back of the same parameter.
                    if (comm.PollAsync())
                    {
                        state = States.writeDateProtrac2;
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameter(1, 20, true, IndexBytes("14"));
                        comm.SetData(1, 1);
                    }
                    break;
                case States.writeDateProtrac2:
                    if (comm.PollAsync())
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, 20, true, IndexBytes("14"));
                        state = States.writeDateProtrac3;
                    }
                    break;
                // The read-back value gates the parameter writes. When it is 0, the items are
                // built exactly as in the non-ProTrac branch and writing starts.
                case States.writeDateProtrac3:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            if (comm.GetDataInt(1) == 0)
                            {
                                foreach (FdtXmlElement xe in parameterDoc.SelectSingleElement("x:ServiceDTM").SelectElements("x:Devices/x:Device/*"))
                                {
                                    if ((xe.Element.Name == "Parameter") || (xe.Element.Name == "Sequence"))
                                    {
                                        UdItem udItem = new UdItem(1, xe, textAttr);
                                        items.Add(udItem);
                                    }
                                }
                                itemNo = -1;
                                state = States.writeStandardParameterReq;
                            }
                            else
                            {
                                // For a nonzero value the same read is issued again, so this state
                                // keeps polling on later calls until the device reports 0.
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameter(1, 20, true, IndexBytes("14"));

                            }
                        }
                        else
                        {
                            // Error text has the form "E<status>" plus a newline and the packet's
                            // error text; for example, status 3 gives "E3" followed by that text.
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;
                case States.readStandardParameterReq:
                    // Read mode uses only Parameter elements. They are numbered from 0 so each
                    // item's number is its comm index in the single upload packet, and its result
                    // can be fetched by CommIdx.
                    var nodeList = parameterDoc.SelectSingleElement("x:ServiceDTM").SelectElements("x:Devices/x:Device/x:Parameter");
                    int nodeNo = 0;
                    foreach (FdtXmlElement xe in nodeList)
                    {
                        UdItem udItem = new UdItem(nodeNo++, xe, textAttr);
                        items.Add(udItem);
                    }
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    for (int n = 0; n < items.Count; n++)
                    {
                        UdItem udItem = (UdItem)items[n];
                        comm.AddParameter(udItem.CommIdx, udItem.ParameterNo, true, IndexBytes(udItem.VvoIndex));
                    }
                    state = States.readStandardParameterResp;
                    break;
                case States.readStandardParameterResp:
                    // comm.GetProgress supplies the fraction within the 50% step registered for
                    // this state.
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if ((commStatus == 0) || (commStatus == 1))		// we take the datas also vor parameter reading errors
                        {
                            // Only items whose own parameter status is 0 get a new value and
                            // source="device"; failed items keep the attributes from
                            // servicedtm.xml.
                            for (int n = 0; n < items.Count; n++)
                            {
                                UdItem udItem = (UdItem)items[n];
                                if (comm.GetParameterStatus(udItem.CommIdx) == 0)
                                {
                                    udItem.ParNode.SetAttribute("value", comm.GetDataString(udItem.CommIdx));
                                    udItem.ParNode.SetAttribute("source", "device");
                                }
                            }
                            JobRequestData jobData2 = new JobRequestData();
                            jobData2.JobType = JobTypes.deviceDetails;
                            switch (context.FunctionNameSpace)
                            {
                                case "plics":
                                case "protrac": 
                                    maxDetails = 20;
                                    break;

                                case "P3":
                                    maxDetails = 20;
                                    break;
                                case "MetScanPr":
                                    maxDetails = 4;
                                    break;
                                case "PlicsRadioRTFunctions":
                                case "plicsmobile":
                                    maxDetails = 8;
                                    break;
                            }
                            // The row count is passed to the details job as text, and the same
                            // maxDetails later bounds the rows copied in addDeviceDetails.
                            detailsLoader = new CommJobDeviceDetails(jobData2, commServer, dictionary, maxDetails.ToString(), context);
                            state = States.loadDeviceDetails;
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;

                case States.loadDeviceDetails:
                    detailsLoader.DoJob();
                    // The sub-job's percent is scaled to 0..1 for the 40% step; for example, 50
                    // percent gives 0.5.
                    progress = progressData.GetProgressInfo((int)state, (double)detailsLoader.Progress.Percent / 100, jobType);
                    if (detailsLoader.JobState == CommJob.JobStates.done)
                    {
                        // A failed details read does not fail the job: the parameter values are
                        // kept and the state still becomes doneOk.
                        if (detailsLoader.Success)
                        {
                            CommServiceResult lRes = new CommServiceResult();
                            detailsLoader.GetSpecificData(ref lRes);
                            addDeviceDetails(lRes.SpecificData.ToString());
                        }
                        state = States.doneOk;
                    }
                    break;

                case States.writeStandardParameterReq:
                    // Pre-increment: -1 becomes 0 on the first call. Once itemNo reaches
                    // items.Count, including at once when there are no items, the
                    // modification-date step follows.
                    itemNo++;
                    if (itemNo < items.Count)
                    {
                        double progVal = 0;
                        string text = "";
                        UdItem udItem = (UdItem)items[itemNo];
                        // Fraction of items already handled; for example, item index 3 of 12 gives
                        // 0.25.
                        progVal = (double)itemNo / (double)items.Count;
                        if (udItem.ItemType == ItemTypes.parameter)
                        {
                            text = udItem.Text;
                            // Read-only parameters send nothing; the state stays
                            // writeStandardParameterReq, so the next call moves on to the next
                            // item.
                            if (!udItem.ReadOnly)
                            {
                                if (udItem.ParameterNo == 116)      // special hack -> set wait timer to retrieve new modification data
                                    bestelltextWaitTime = DateTime.Now.AddSeconds(10).ToOADate();

                                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                comm.AddParameter(udItem.CommIdx, udItem.ParameterNo, true, IndexBytes(udItem.VvoIndex));
                                comm.SetData(udItem.CommIdx, udItem.ParNode.GetAttribute("value"));
                                state = States.writeStandardParameterResp;
                                // When the PB address item is written over a PB connection, the
                                // new value is kept in TargetAddress. changeAddressResp then
                                // applies it to the comm server and reconnects once the write
                                // completes.
                                if ((udItem.SequenceType == SequenceTypes.changePbAddress) && (commServer.ConnectedViaPB()))
                                {
                                    devData.GetVariable("TargetAddress").ValueStr = udItem.ParNode.GetAttribute("value");
                                    state = States.changeAddressResp;
                                }
                            }
                        }
                        else if (udItem.SequenceType == SequenceTypes.reconnect)
                        {
                            text = udItem.Text;
                            // Reconnect items act only on HART connections; otherwise nothing is
                            // sent and the next call moves on.
                            if (commServer.ConnectedViaHart())
                            {
                                commServer.Reconnect();
                                state = States.reconnectReq;
                            }
                        }
                        else if (udItem.SequenceType == SequenceTypes.pause)
                        {
                            text = udItem.Text;
                            double seconds = 0;
                            // A missing or empty time attribute gives 0 seconds, so the pause ends
                            // on the next call. Double.Parse uses the current culture and throws
                            // on non-numeric text.
                            if (udItem.ParNode.GetAttribute("time") != null && udItem.ParNode.GetAttribute("time") != "")
                                seconds = Double.Parse(udItem.ParNode.GetAttribute("time"));
                            pauseWaitTime = DateTime.Now.AddSeconds(seconds).ToOADate();
                            state = States.pauseReq;
                        }
                        else
                        {
                            // NewSequence returns null for sequence types it has no class for,
                            // such as an unknown sequenceType that left the item at none; such
                            // items are skipped.
                            seq = sequence.NewSequence(udItem.ParNode, udItem.SequenceType, commServer, new DtmMethodArgument(devData, context, dictionary));
                            if (seq != null)
                            {
                                text = seq.Text;
                                state = States.sequence;
                            }
                            else
                                state = States.writeStandardParameterReq;
                        }
                        progress = progressData.GetProgressInfo((int)States.writeStandardParameterReq, progVal, jobType, text);
                    }
                    else
                    {
                        state = States.modificationDate;
                    }
                    break;

                case States.writeStandardParameterResp:
                    // itemNo still points to the item just written, because only
                    // writeStandardParameterReq changes it.
                    if (comm.PollAsync())
                    {
                        UdItem udItem = (UdItem)items[itemNo];
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            state = States.writeStandardParameterReq;
                        }
                        else if (commStatus == 1)
                        {
                            state = States.writeStandardParameterReq;
                            lastError = lastError + "\nE" + comm.GetParameterStatus(udItem.CommIdx).ToString() +
                                                        " Par:" + udItem.ParameterNo.ToString();
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;

                case States.reconnectReq:
                    // After Reconnect, a read of parameter 41 index 0,0 is sent; only its
                    // completion is awaited before writing resumes, and its data and status are
                    // not inspected.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameter(1, 41, true, IndexBytes("0,0"));
                    state = States.reconnectResp;
                    break;

                case States.reconnectResp:
                    if (comm.PollAsync())
                        state = States.writeStandardParameterReq;
                    break;

                case States.pauseReq:
                    // Compares OLE Automation dates; the pause ends on the first poll after the
                    // deadline.
                    if (DateTime.Now.ToOADate() > pauseWaitTime)
                        state = States.writeStandardParameterReq;
                    break;

                case States.changeAddressResp:
                    if (comm.PollAsync())
                    {
                        // SetAddress gets devData, where TargetAddress was set from the written
                        // value before the reconnect.
                        commServer.SetAddress(devData);
                        commServer.Reconnect();
                        state = States.reconnectReq;
                    }
                    break;

                case States.sequence:
                    // The nested sequence advances one of its own steps per call. An empty
                    // errorText at ready means success, including when the user declined its
                    // question.
                    seq.DoJob();
                    if (seq.state == sequence.sqStates.ready)
                    {
                        if (seq.errorText == "")
                            state = States.writeStandardParameterReq;
                        else
                        {
                            lastError = seq.errorText;
                            state = States.doneError;
                        }
                    }
                    break;
                case States.modificationDate:

                    // Waits out the 10-second delay set when parameter 116 was written; with no
                    // such write the deadline is 0 and this passes at once.
                    if (DateTime.Now.ToOADate() > bestelltextWaitTime)
                    {
                        modificationDate = new SpecialCommFunctionModificationDate(commServer, context, SpecialCommFunctions.CommFunctionOperations.download, devData, parList, transactionsList);
                        state = States.waitingModificationDate;
                    }
                    break;

                case States.waitingModificationDate:
                    modificationDate.DoJob();

                    if (modificationDate.CommFunctionState == CommJob.JobStates.done)
                    {
                        // On success the ident is read again so that deviceInfo, used by
                        // GetSpecificData, reflects the device after the download.
                        if (modificationDate.Success)
                        {
                            JobRequestData jobData = new JobRequestData();
                            identJob = new CommJobDeviceIdent(jobData, commServer, context, dictionary, context.DeviceTypeId);
                            state = States.reloadIdent;
                        }
                        else
                        {
                            lastError = "E" + modificationDate.CommStatus.ToString() + "\n" + modificationDate.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;
                case States.reloadIdent:
                    identJob.DoJob();
                    if (identJob.JobState == CommJob.JobStates.done)
                    {
                        // A failed re-ident still ends the job successfully, with the deviceInfo
                        // from the first ident.
                        if (identJob.Success)
                        {
                            deviceInfo = identJob.GetOnlineInfoResult();
                        }
                        state = States.doneOk;
                    }
                    break;
                case States.doneOk:
                    // Both end states repeat on every further call, setting the final progress and
                    // result flags again.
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
        /// Returns the parameter document and a type check when commStatus is 0 or 1 and an ident
        /// result exists; otherwise it returns error info built from commStatus and lastError.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            if ((commStatus <= 1) && (deviceInfo != null))
            {
                CsrHwExchange csrHw = new CsrHwExchange();
                csrHw.XmlRead = parameterDoc.Document.OuterXml;
                csrHw.Download = (mode == Modes.downloadTable);
                ZalvarenSubDeviceId serviceDtmSubDeviceID = new ZalvarenSubDeviceId(deviceInfo.SubDeviceType);
                ZalvarenSubDeviceId currentSubDeviceID = new ZalvarenSubDeviceId(context.DeviceTypeId);

                // Starts as wrong and becomes ok only if both tests below pass. This changes the
                // deviceInfo object that is handed out in the result.
                deviceInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong;
                // The bus test passes on equal bus types or on equal HART-ness, so two non-HART
                // devices with different bus types still pass it.
                if ((serviceDtmSubDeviceID.BusType == currentSubDeviceID.BusType)
                || (serviceDtmSubDeviceID.IsHartDevice() == currentSubDeviceID.IsHartDevice()))
                {
                    // A current device type with an undefined measuring type accepts any
                    // identified measuring type.
                    if ((serviceDtmSubDeviceID.MeasType == currentSubDeviceID.MeasType)
                       || (currentSubDeviceID.MeasType == ZalvarenSubDeviceId.MeasuringTypes.undefined))
                    {
                        deviceInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedOk;
                    }
                }
                csrHw.TypeInfo = deviceInfo;
                res.SpecificData = csrHw;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);

        }

        /// <summary>
        /// Only the packet held in comm is released here.
        /// </summary>
        public override void Release()
        {
            if (comm != null) comm.Release();
        }

        public override InstanceVariables GetVariables()
        {
            return devData;
        }

        /// <summary>
        /// Always reports changed variables, whatever the job did.
        /// </summary>
        public override bool VariablesChanged
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Loads DtmPath\xml\servicedtm.xml into parameterDoc. On a load exception or a document
        /// without a root element, it shows an exclamation box naming the path and returns false.
        /// </summary>
        private bool loadServiceXml()
        {
            string serviceXmlPath;

            serviceXmlPath = Path.Combine(context.DtmPath, @"xml\servicedtm.xml");
            try
            {
                parameterDoc.Load(serviceXmlPath);
            }
            catch (Exception excp)
            {
                context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("3341") + ": " + serviceXmlPath + "\n" + excp.Message);
                return false;
            }
            if (parameterDoc.Document.DocumentElement == null)
            {
                context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("3341") + ": " + serviceXmlPath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps the ProTrac device type read from parameter 29 and the comm type to a type key.
        /// commType 0 gives the HART variant and any other value the PA_FF variant. For example,
        /// 203 with commType 2 gives MINITRAC31_PA_FF, while 210 ignores commType.
        /// </summary>
        public string hardwareExchangeMeasTypeProtrac(int deviceTypeP29, int commType)
        {
            string hardwareExchangeMeasTypeId = "PROTRAC_HART";
            switch (deviceTypeP29)
            {
                case 210:
                    hardwareExchangeMeasTypeId = "MINITRAC31_HART_SIL";
                    break;
                case 196:
                case 209:
                case 222:   
                case 223:
                case 211:
                    hardwareExchangeMeasTypeId = "PROTRAC_HART_SIL";
                    break;
                case 203:
                    if (commType == 0)
                        hardwareExchangeMeasTypeId = "MINITRAC31_HART";
                    else
                        hardwareExchangeMeasTypeId = "MINITRAC31_PA_FF";
                    break;
                default:
                    if (commType == 0)
                        hardwareExchangeMeasTypeId = "PROTRAC_HART";
                    else
                        hardwareExchangeMeasTypeId = "PROTRAC_PA_FF";
                    break;
            }
            return hardwareExchangeMeasTypeId;
        }

        /// <summary>
        /// Maps the measuring type of deviceInfo's sub-device id to a type key, so deviceInfo must
        /// already be set. sonType matters only for son: for example, 1 gives SON_L and 5 gives
        /// SON. Unlisted types return "".
        /// </summary>
        public string hardwareExchangeMeasType(int sonType)
        {
            string hardwareExchangeMeasTypeId = "";
            ZalvarenSubDeviceId subdeviceid = new ZalvarenSubDeviceId(deviceInfo.SubDeviceType);
            switch (subdeviceid.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    hardwareExchangeMeasTypeId = "PULS";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                    hardwareExchangeMeasTypeId = "SON";
                    if (sonType == 0) hardwareExchangeMeasTypeId = "SON_S";
                    if (sonType == 1) hardwareExchangeMeasTypeId = "SON_L";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    hardwareExchangeMeasTypeId = "BAR";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    hardwareExchangeMeasTypeId = "DIF";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    hardwareExchangeMeasTypeId = "FLEX";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    hardwareExchangeMeasTypeId = "CAL";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
                    hardwareExchangeMeasTypeId = "PROTRAC";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.Prad6x:
                    hardwareExchangeMeasTypeId = "PLICSRADIO";
                    break;
                // PlicsMobile, Modbus and DIS80 devices
                case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
                    // Only these exact sub-device type strings get a key; other Met6xx devices
                    // return "".
                    if (deviceInfo.SubDeviceType == "160761" || deviceInfo.SubDeviceType == "160762")
                        hardwareExchangeMeasTypeId = "PLICSMOBILE";
                    if (deviceInfo.SubDeviceType == "160770")
                        hardwareExchangeMeasTypeId = "MODBUS";
                    if (deviceInfo.SubDeviceType == "160820")
                        hardwareExchangeMeasTypeId = "DIS80";
                    break;
            }
            return hardwareExchangeMeasTypeId;
        }

        /// <summary>
        /// Copies the ColA&lt;row&gt; and ColB&lt;row&gt; attributes of the DeviceDetails element
        /// into column 0 and 1 for rows 0 to maxDetails-1. A missing attribute yields "", which
        /// addDetailTxt stores as one empty chunk.
        /// </summary>
        private void addDeviceDetails(string detailsXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(detailsXml);
            XmlElement lElem = (XmlElement)doc.SelectSingleNode("DeviceDetails");
            string txt;
            for (int row = 0; row < maxDetails; row++)
            {
                txt = lElem.GetAttribute("ColA" + row.ToString());
                addDetailTxt(row, 0, txt);

                txt = lElem.GetAttribute("ColB" + row.ToString());
                addDetailTxt(row, 1, txt);
            }
        }

        /// <summary>
        /// Splits the text into 16-character chunks stored as Bestelltexte.E116.I(row;col;index)
        /// parameters, creating any that are missing, with at most 4 chunks. For example, a
        /// 20-character text writes index 0 (16 characters), index 1 (4 characters) and index 2
        /// ("") and then stops. An exactly 16-character text writes index 0 and an empty index 1.
        /// Anything beyond 64 characters is dropped.
        /// </summary>
        private void addDetailTxt(int row, int col, string txt)
        {
            int index = 0;
            do
            {
                string str;
                if (txt.Length > 16)
                {
                    str = txt.Substring(0, 16);
                    txt = txt.Substring(16);
                }
                else
                {
                    str = txt;
                    txt = "";
                }
                string parId = string.Format("Bestelltexte.E116.I({0};{1};{2})", row, col, index);
                FdtXmlElement parameter = parameterDoc.SelectSingleElement(string.Format("x:ServiceDTM/x:Devices/x:Device/x:Parameter[@id=\"{0}\"]", parId));
                if (parameter == null)
                {
                    // The new element is appended to the Device node and then selected again by
                    // the same XPath, which yields the FdtXmlElement wrapper used below.
                    XmlElement elem = parameterDoc.Document.CreateElement("Parameter", "x-schema:ServiceDtmSchema.xml");
                    elem.SetAttribute("id", parId);
                    elem.SetAttribute("type", "ascii");
                    elem.SetAttribute("source", "device");
                    elem.SetAttribute("downloadOrder", "0");
                    elem.SetAttribute("textDE", "Sensormerkmale");
                    elem.SetAttribute("textEN", "Sensor details");
                    parameterDoc.SelectSingleElement("x:ServiceDTM/x:Devices/x:Device").Element.AppendChild(elem);
                    parameter = parameterDoc.SelectSingleElement(string.Format("x:ServiceDTM/x:Devices/x:Device/x:Parameter[@id=\"{0}\"]", parId));
                }
                parameter.Element.SetAttribute("value", str);

                index++;
                // An empty chunk is still written before stopping, so the slot after the last text
                // chunk is set to "".
                if (str == "") break;
            } while (index < 4);
        }

        /// <summary>
        /// One write or read entry built from a Parameter or Sequence element, holding the element
        /// itself so values can be read from it and written back into it.
        /// </summary>
        private class UdItem
        {
            public ItemTypes ItemType;
            public SequenceTypes SequenceType;
            public int CommIdx;
            public int ParameterNo;
            public string VvoIndex;
            public FdtXmlElement ParNode;
            public bool ReadOnly;
            public string Text;

            /// <summary>
            /// Parameter ids are split on dots into three parts. For example,
            /// "Bestelltexte.E116.I(0;1;2)" gives ParameterNo 116 from "E116" without its first
            /// character. It also gives VvoIndex "0,1,2" from "I(0;1;2)" without its first two
            /// characters and the ")", with ';' turned into ','. Ids with another part count keep
            /// ParameterNo 0 and an empty VvoIndex.
            /// </summary>
            public UdItem(int commIdx, FdtXmlElement xe, string textAttr)
            {
                ParNode = xe;
                CommIdx = commIdx;
                VvoIndex = "";
                Text = "";
                if (xe.AttributeExists(textAttr))
                    Text = xe.GetAttribute(textAttr);

                if (xe.Element.Name == "Parameter")
                {
                    ItemType = ItemTypes.parameter;
                    string parId = xe.GetAttribute("id");
                    string[] lIdParts = parId.Split('.');
                    if (lIdParts.Length == 3)
                    {
                        if (lIdParts[1].Length > 1)
                            ParameterNo = DtmMethodsBase.IntParse(lIdParts[1].Substring(1));
                        if (lIdParts[2].Length > 3)
                        {
                            VvoIndex = lIdParts[2].Trim().Substring(2).Replace(")", "").Trim();
                            VvoIndex = VvoIndex.Replace(";", ",");
                        }
                    }
                    ReadOnly = false;
                    if (xe.AttributeExists("readOnly"))
                        ReadOnly = (xe.GetAttribute("readOnly") == "1");
                    // IndexOf > 0 requires the text to appear after the start of the id, as in a
                    // dotted id with a prefix.
                    if (parId.IndexOf("E44.I(2;0)") > 0)    // change PB address
                        SequenceType = SequenceTypes.changePbAddress;
                    else
                        SequenceType = SequenceTypes.none;
                }
                else
                {
                    // An unknown or missing sequenceType leaves SequenceType at its default, none,
                    // which NewSequence maps to null.
                    ItemType = ItemTypes.sequence;
                    string seqType = xe.GetAttribute("sequenceType");
                    switch (seqType)
                    {
                        case "klingelspeicher":
                            SequenceType = SequenceTypes.klingelspeicher;
                            break;
                        case "leerprofil":
                            SequenceType = SequenceTypes.leerprofil;
                            break;
                        case "reconnect":
                            SequenceType = SequenceTypes.reconnect;
                            break;
                        case "pause":
                            SequenceType = SequenceTypes.pause;
                            break;
                        case "reset":
                            SequenceType = SequenceTypes.reset;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Base of the nested sequences. DoJob runs the handler for the current sqStates value, and
        /// each default handler just advances state by one, so subclasses override only the steps
        /// they need. A sequence is finished when state is ready with errorText empty for success
        /// or set for failure.
        /// </summary>
        private class sequence
        {
            public sqStates state;
            protected FdtXmlElement seqNode;
            protected CommPacket comm;
            protected NetCommWrapper commServer;
            protected DtmMethodArgument arg;
            protected string textAttr;
            public string errorText;

            public string Text;

            /// <summary>
            /// Only reset, leerprofil and klingelspeicher have classes; every other type returns
            /// null.
            /// </summary>
            public static sequence NewSequence(FdtXmlElement xe, SequenceTypes t, NetCommWrapper commServer, DtmMethodArgument arg)
            {
                switch (t)
                {
                    case SequenceTypes.reset:
                        return new sequenceReset(xe, commServer, arg);
                    case SequenceTypes.leerprofil:
                        return new sequenceLeerprofil(xe, commServer, arg);
                    case SequenceTypes.klingelspeicher:
                        return new sequenceKlingelspeicher(xe, commServer, arg);
                    default:
                        return null;
                }
            }

            public sequence(FdtXmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
            {
                this.arg = arg;
                seqNode = xe;
                this.commServer = commServer;
                state = sqStates.notStarted;
                textAttr = "textEN";
                if (arg.Context.LanguageId == "1031")
                    textAttr = "textDE";
                errorText = "";
            }

            /// <summary>
            /// Handles no case for ready, so calls after completion change nothing; the return
            /// value is always true.
            /// </summary>
            public bool DoJob()
            {
                switch (state)
                {
                    case sqStates.notStarted:
                        doStart();
                        break;
                    case sqStates.getInput:
                        doGetInput();
                        break;
                    case sqStates.dnDistReq:
                        doDnDistReq();
                        break;
                    case sqStates.dnDistResp:
                        doDnDistResp();
                        break;
                    case sqStates.dnActionReq:
                        doDnActionReq();
                        break;
                    case sqStates.dnActionResp:
                        doDnActionResp();
                        break;
                    case sqStates.checkReq:
                        doCheckReq();
                        break;
                    case sqStates.checkResp:
                        doCheckResp();
                        break;
                }
                return true;
            }

            /// <summary>
            /// Ends the sequence at once with the given text as its failure reason.
            /// </summary>
            protected void setError(string txt)
            {
                errorText = txt;
                state = sqStates.ready;
            }

            /// <summary>
            /// Moves to getInput and, when the node has userMessage="1", asks a yes/no question
            /// with the node's caption. No ends the sequence with an empty errorText, which the
            /// outer job treats as success. A null node, as used by the nested reset, skips the
            /// question.
            /// </summary>
            protected virtual void doStart()
            {
                state++;
                if (seqNode != null)
                {
                    if (seqNode.GetAttribute("userMessage") == "1")
                    {
                        DialogResult result = arg.Context.SpecificFunctionContext.FdtQuestionBox(seqNode.GetAttribute(textAttr), MessageBoxButtons.YesNo);
                        if (result == DialogResult.No)
                            state = sqStates.ready;
                    }
                }
            }

            protected virtual void doGetInput()
            {
                state++;
            }

            protected virtual void doDnDistReq()
            {
                state++;
            }

            protected virtual void doDnDistResp()
            {
                state++;
            }

            protected virtual void doDnActionReq()
            {
                state++;
            }

            protected virtual void doDnActionResp()
            {
                state++;
            }

            protected virtual void doCheckReq()
            {
                state++;
            }

            protected virtual void doCheckResp()
            {
                state++;
            }

            /// <summary>
            /// The order matters: handlers advance with state++, so checkResp + 1 is ready.
            /// </summary>
            public enum sqStates
            {
                notStarted,
                getInput,
                dnDistReq,
                dnDistResp,
                dnActionReq,
                dnActionResp,
                checkReq,
                checkResp,
                ready,
            }
        }

        /// <summary>
        /// Writes 1 to parameter 22 at index resetIdx,resetBsNr,resetBsSel. It then waits at least
        /// 10 seconds and reads that parameter until it reads 0. getInput and the distance steps
        /// fall through to the defaults.
        /// </summary>
        private class sequenceReset : sequence
        {
            private int resetIdx;
            private int resetWaitTime;
            private int resetBsNr;
            private int resetBsSel;
            private double waitTime;

            public sequenceReset(FdtXmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                resetIdx = DtmMethodsBase.IntParse(seqNode.GetAttribute("resetType"));
                resetWaitTime = DtmMethodsBase.IntParse(seqNode.GetAttribute("waitTime"));
                resetBsNr = DtmMethodsBase.IntParse(seqNode.GetAttribute("resetBsNr"));
                resetBsSel = DtmMethodsBase.IntParse(seqNode.GetAttribute("resetBsSel"));
                Text = arg.Dictionary.Text("3315");
            }

            /// <summary>
            /// Builds a reset with given values and zero bs fields; leerprofil uses it with a null
            /// node.
            /// </summary>
            public sequenceReset(FdtXmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg, int waitTime, int resetIdx)
                : base(xe, commServer, arg)
            {
                this.resetIdx = resetIdx;
                resetWaitTime = waitTime;
                resetBsNr = 0;
                resetBsSel = 0;
                Text = arg.Dictionary.Text("3315");
            }

            protected override void doDnActionReq()
            {
                // A resetIdx of 0, for example from a missing resetType attribute parsed as 0,
                // ends the sequence with an error.
                if (resetIdx == 0)
                    setError("illegal reset value");
                else
                {
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameter(1, 22, true, IndexBytes(string.Format("{0},{1},{2}", resetIdx, resetBsNr, resetBsSel)));
                    comm.SetData(1, 1);
                    state++;
                }
            }

            protected override void doDnActionResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)
                    {
                        state = sqStates.checkReq;
                        // The wait is never shorter than 10 seconds: for example, waitTime 3 gives
                        // 10 s and 30 gives 30 s.
                        int delta = resetWaitTime;
                        if (delta < 10)
                            delta = 10;
                        waitTime = DateTime.Now.AddSeconds(delta).ToOADate();
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }

            /// <summary>
            /// The first read waits for the deadline. Resetting waitTime to 0 lets later reads
            /// start on the next poll.
            /// </summary>
            protected override void doCheckReq()
            {
                if (DateTime.Now.ToOADate() > waitTime)
                {
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameter(1, 22, true, IndexBytes(string.Format("{0},{1},{2}", resetIdx, resetBsNr, resetBsSel)));
                    state++;
                    waitTime = 0;
                }
            }

            protected override void doCheckResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)
                    {
                        // Value 0 moves on to ready; a nonzero value schedules another read. A
                        // nonzero parameter status also ends the sequence, without an error.
                        if (comm.GetParameterStatus(1) == 0)
                        {
                            if (comm.GetDataInt(1) == 0)
                                state++;
                            else
                                state = sqStates.checkReq;
                        }
                        else
                            state++;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
        }

        /// <summary>
        /// Asks the user for a distance, writes it to parameter 18 and triggers parameter 19 with
        /// 1. It then polls parameter 19 until it reads 0 within one minute and finishes with a
        /// nested reset using resetIdx. The index fields are protected so sequenceKlingelspeicher
        /// can reuse every step with other indices.
        /// </summary>
        private class sequenceLeerprofil : sequence
        {
            protected int distIdx;
            protected int IdxE19;
            protected double distanz;
            protected double bereitstellenTimeOut;
            protected bool doReset;
            protected int resetIdx;

            protected sequenceReset reset;

            public sequenceLeerprofil(FdtXmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                distIdx = 5;
                IdxE19 = 5;
                resetIdx = 9;
                doReset = false;
                Text = arg.Dictionary.Text("178");
            }

            protected override void doGetInput()
            {
                // ShowDialog is modal, so this doJob call blocks until the dialog closes; its
                // Distance is then written in the next step.
                DistanceInput distInput = new DistanceInput(arg.Context.SystemGuiLabel, arg.Dictionary.Text("stefan_sId_344"), "m");
                distInput.ShowDialog();
                distanz = distInput.Distance;
                state++;
            }

            protected override void doDnDistReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                // With distIdx 5 the index sent is "5,0,45".
                comm.AddParameter(1, 18, true, IndexBytes(string.Format("{0},0,45", distIdx)));
                comm.SetData(1, distanz.ToString());
                state++;
            }

            protected override void doDnDistResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)
                        state++;
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }

            protected override void doDnActionReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, 19, true, IndexBytes(string.Format("{0}", IdxE19)));
                comm.SetData(1, 1);
                state++;
            }

            protected override void doDnActionResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)
                    {
                        state = sqStates.checkReq;
                        // Deadline for the parameter 19 read-back loop below.
                        bereitstellenTimeOut = DateTime.Now.AddMinutes(1).ToOADate();
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }

            /// <summary>
            /// Reads are issued back to back, one per two polls, without a delay.
            /// </summary>
            protected override void doCheckReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 19, true, IndexBytes(string.Format("{0}", IdxE19)));
                state++;
            }

            protected override void doCheckResp()
            {
                // Once the nested reset exists, every call drives it, and its error, if any,
                // becomes this sequence's error.
                if (doReset)
                {
                    reset.DoJob();
                    if (reset.state == sqStates.ready)
                    {
                        state = sqStates.ready;
                        if (reset.errorText != "")
                            setError(reset.errorText);
                    }
                }
                else
                {
                    if (comm.PollAsync())
                    {
                        if (comm.GetCommStatus() == 0)
                        {
                            if (comm.GetDataInt(1) == 0)
                            {
                                // The null node skips the question, and the wait of 1 second is
                                // raised to the 10-second minimum by sequenceReset.
                                reset = new sequenceReset(null, commServer, arg, 1, resetIdx);
                                doReset = true;
                            }
                            else
                            {
                                // A nonzero value before the one-minute deadline triggers another
                                // read; after the deadline the sequence fails.
                                if (DateTime.Now.ToOADate() > bereitstellenTimeOut)
                                    setError(arg.Dictionary.Text("104"));
                                else
                                    state = sqStates.checkReq;
                            }
                        }
                        else
                            setError(arg.Dictionary.Text("104"));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same steps as sequenceLeerprofil with other indices. For example, the distance
        /// goes to parameter 18 at "1,0,45", the trigger to parameter 19 index 2, and the final
        /// reset uses resetIdx 2.
        /// </summary>
        private class sequenceKlingelspeicher : sequenceLeerprofil
        {
            public sequenceKlingelspeicher(FdtXmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                distIdx = 1;
                IdxE19 = 2;
                resetIdx = 2;
                doReset = false;
                Text = arg.Dictionary.Text("178");
            }
        }
    }
}
