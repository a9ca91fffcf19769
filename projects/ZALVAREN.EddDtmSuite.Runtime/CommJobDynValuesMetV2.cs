/*
 * Builds the list of cyclic values once from the device data. On every cycle it then updates the
 * list, reads all enabled entries that carry a parameter number in one upload packet, and writes
 * the answers back as attributes into the same XML. doJob runs notStarted, setDynParam (polling),
 * getDynParam and done. restart returns a finished job to notStarted, so one instance serves
 * repeated cycles. Data passed to NewDevData is merged in at the start of the next cycle.
 * GetSpecificData returns the list, or a fixed list marked commError after a communication
 * failure.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Cyclic measured values of the Met6xx controllers (dynamic value list version 2). Works as
    /// CommJobDynValuesMetV1, but the list is updated as version 2 (output blocks PB_ are shown
    /// when they have a source block) and every enabled entry that names a VVO2 parameter
    /// ("pnr") is read, not only the measured values: also sensor status and network info.
    /// Entries without "pnr" keep their values.
    /// </summary>
    public class CommJobDynValuesMetV2 : CommJob
    {
        private CommPacket comm = null;
        private enum States { notStarted, setDynParam, getDynParam, done };
        private States state = States.notStarted;
        private int commStatus;
        private XmlDocument dynVarList;
        private Parameters parList;
        private InstanceVariables devData;
        /// <summary>
        /// Latest data passed to NewDevData, waiting to be merged into devData at the next cycle
        /// start.
        /// </summary>
        private InstanceVariables newDevData;
        private DtmContext context;
        private DynValuesMetList dynValueMetList;
        /// <summary>
        /// Counts full list builds; its value goes into the build attribute.
        /// </summary>
        private int buildCnt;

        /// <summary>Device data edits the job hands to the DTM (DtmBo subscribes when it creates the job).</summary>
        internal event EditVariableEventDelegate OnEditVariable;

        public CommJobDynValuesMetV2(JobRequestData initData, NetCommWrapper commServer,
            InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = CommJob.JobTypes.dynamicValues;
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);
            this.parList = parList;
            this.context = context;
            dynVarList = new XmlDocument();
        }

        public override void NewDevData(InstanceVariables newDevData)
        {
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);
            devDataChanged = true;
        }

        protected override void doJob()
        {
            if (releaseRequest)
            {
                // The pending packet is freed here, so Release finds comm null.
                if (comm != null)
                {
                    comm.Release();
                    comm = null;
                }
                state = States.done;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            switch (state)
            {
                case States.notStarted:
                    if (devDataChanged)
                    {
                        devData.Merge(newDevData);
                        devDataChanged = false;
                    }
                    // The list is built only while the document is still empty, which is the first
                    // cycle. Later cycles keep the same build number.
                    if (dynVarList.InnerXml == "")
                    {
                        dynValueMetList = new DynValuesMetList(context, devData, parList, dictionary);
                        dynVarList.LoadXml(dynValueMetList.DynList());
                        dynVarList.DocumentElement.SetAttribute("build", (++buildCnt).ToString());
                    }
                    // The version 2 update runs on every cycle, on the list as the previous read
                    // left it.
                    dynVarList.LoadXml(dynValueMetList.UpdateDynList(2, dynVarList));
                    sendRequest();
                    state = States.setDynParam;
                    break;

                case States.setDynParam:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Statuses up to VVOErrorCode count as answered, so a single refused
                        // parameter does not end the cycle. readValues checks each entry on its
                        // own.
                        if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                            state = States.getDynParam;
                        else
                        {
                            state = States.done;
                            Success = false;
                            // commStatus keeps the error for GetSpecificData.
                            jobDone = true;
                        }
                    }
                    break;

                case States.getDynParam:
                    readValues();
                    // Device status is set from the freshly read list.
                    DynValuesMetList.SetDeviceStatus(dynVarList, context, dictionary);
                    Success = true;
                    state = States.done;
                    break;

                case States.done:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;
            }
        }

        /// <summary>
        /// Entries of enabled groups that are enabled and name a parameter; the packet index is
        /// kept in "idx" (from 1).
        /// </summary>
        private XmlNodeList readEntries()
        {
            return dynVarList.SelectNodes("DynValues/*[@enabled='1']/*[@enabled='1' and @pnr]");
        }

        private void sendRequest()
        {
            // Packet keys start at 1 and follow document order. readValues finds each entry's key
            // again through idx.
            int cnt = 1;
            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
            foreach (XmlElement el in readEntries())
            {
                XmlElement group = (XmlElement)el.ParentNode;
                // Groups with a block number end in three digits (EB_001, MST_002 ...).
                int channel = 0;
                // For example, group MST_002 gives channel 2. If the last three characters are not
                // a number, TryParse leaves channel at 0.
                Int32.TryParse(group.Name.Substring(Math.Max(0, group.Name.Length - 3)), out channel);
                int unitCode = DtmMethodsBase.IntParse(el.GetAttribute("unitCode"));
                // Five index slots come from i1 to i5, and a missing one stays 0. For example,
                // i1="N" and i2="3" in group EB_001 give 1,3,0,0,0.
                int[] refIndex = new int[5];
                for (int i = 1; i < 6; i++)
                {
                    string v = el.GetAttribute("i" + i);
                    if (v == "") continue;
                    switch (v.ToUpper())
                    {
                        case "N": refIndex[i - 1] = channel; break;
                        case "MEH": refIndex[i - 1] = unitCode; break;
                        default: refIndex[i - 1] = DtmMethodsBase.IntParse(v); break;
                    }
                }
                el.SetAttribute("idx", cnt.ToString());
                // pnr goes through Int32.Parse, so a non-numeric value throws. The escape flag is
                // always set.
                comm.AddParameter(cnt, Int32.Parse(el.GetAttribute("pnr")), true, IndexBytes(string.Join(",", Array.ConvertAll(refIndex, x => x.ToString()))));
                cnt++;
            }
        }

        private void readValues()
        {
            foreach (XmlElement el in readEntries())
            {
                // Entries without idx were not in this packet. Clearing idx means an entry is read
                // at most once per send.
                if (el.GetAttribute("idx") == "") continue;
                int idx = Int32.Parse(el.GetAttribute("idx"));
                el.SetAttribute("idx", "");
                // A parameter the device refused keeps its previous value.
                if (comm.GetParameterStatus(idx) >= 128) continue;
                el.SetAttribute("status", InstanceVariables.InstanceDataStatusTypes.allDataLoaded.ToString());
                if (el.GetAttribute("type") == "ipAddress")
                {
                    // The raw bytes are shown as an address, the same in both attributes.
                    string ip = new ByteArray(comm.GetDataArray(idx)).IpAddressString;
                    el.SetAttribute("valueStr", ip);
                    el.SetAttribute("valueStrFm", ip);
                    continue;
                }
                if (el.GetAttribute("type") == "time")
                {
                    string text = comm.GetDataString(idx);
                    el.SetAttribute("valueStr", text);
                    el.SetAttribute("valueStrFm", text);
                    continue;
                }
                // Every other type is read as a number.
                double val = comm.GetDataFloat(idx);
                el.SetAttribute("valueStr", val.ToString());
                switch (el.Name)
                {
                    case "MW_schalt":
                        // A positive value shows one text; zero or a negative value shows the
                        // other.
                        el.SetAttribute("valueStrFm", dictionary.Text(val > 0 ? "31310" : "31164"));
                        break;
                    case "STATUS":
                    case "MstSTATUS":
                    case "SensorSTATUS":
                        // 0 shows nothing, and 7 shows E007.
                        el.SetAttribute("valueStrFm", val == 0 ? "" : "E" + val.ToString("000"));
                        break;
                    default:
                        int format = DtmMethodsBase.IntParse(el.GetAttribute("formatInfo"));
                        el.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(val, format));
                        break;
                }
            }
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            CsrDynValues dyn = new CsrDynValues();
            dyn.Status = "0";
            // Same threshold as in setDynParam. Above it, the fixed list carries commError and the
            // status text carries the number.
            if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                dyn.XmlData = dynVarList.InnerXml;
            else
            {
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
                dyn.XmlData = "<DynValues simulation=\"0\" commError=\"1\" build=\"0\"/>";
                dyn.Status = commStatus.ToString();
            }
            res.SpecificData = dyn;
        }

        protected override void restart()
        {
            // Only a finished job restarts; a running cycle keeps its state.
            if (state == States.done)
                state = States.notStarted;
        }

        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }
    }
}
