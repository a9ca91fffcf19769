/*
 * Runs one read cycle of a device's dynamic measured values as a step-by-step job. Each doJob call
 * moves a state machine forward: it builds or refreshes an XML list of channels, queues one upload
 * request per enabled value, polls that request, and then writes the returned values back into the
 * list. The XML document dynVarList is the shared state. SetDynParam stamps each requested element
 * with an idx attribute equal to its position in the packet, and GetDynParam reads the value at
 * that position and then clears idx. GetSpecificData returns the filled list, or a fixed error
 * list when communication failed. After the job is done, restart sends it back to the start so the
 * same list is refreshed and read again.
 */
using System;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobDynValuesMetV1 : CommJob
    {
        /// <summary>
        /// Upload packet for the current cycle; it is replaced on each new setup pass and released
        /// on cancel or Release.
        /// </summary>
        private CommPacket comm = null;
        private enum States { notStarted, setDynParam, getDynParam, done };
        private States state = States.notStarted;
        /// <summary>
        /// Last status polled from the packet; statuses at or below VVOErrorCode are treated as
        /// success here and in GetSpecificData.
        /// </summary>
        private int commStatus;
        /// <summary>
        /// Stays empty until the first notStarted pass; its emptiness decides between building a
        /// new list and updating the existing one.
        /// </summary>
        private XmlDocument dynVarList;
        private Parameters parList;
        InstanceVariables devData = null;
        InstanceVariables newDevData = null;
        DtmContext context;
        DynValuesMetList dynValueMetList;
        /// <summary>
        /// Starts at 0, so the first built list gets build="1".
        /// </summary>
        int buildCnt;

        /// <summary>
        /// False means SetDynParam must still queue its requests; true means it only polls the
        /// packet already sent.
        /// </summary>
        bool StateInitialized = false;

        public CommJobDynValuesMetV1(JobRequestData initData, NetCommWrapper commServer, 
            InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = CommJob.JobTypes.dynamicValues;
            state = States.notStarted;
            // Copies the caller's data into a new instance, so later changes go through NewDevData
            // rather than through the caller's object.
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);
            this.parList = parList;
            this.context = context;
            dynVarList = new XmlDocument(); 
        }


        public override void NewDevData(InstanceVariables newDevData)
        {
            // Only stores a copy and sets a flag; the merge into devData happens at the start of
            // the next notStarted pass. A second call before that pass replaces the first.
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);
            devDataChanged = true;
        }

        protected override void doJob()
        {
            // A cancel request wins over every state: it releases any packet in flight and ends
            // the job as failed.
            if (releaseRequest)
            {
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

                    // The first pass builds the list from device data and stamps a build number;
                    // later passes, after restart, keep the number and only pass the current list
                    // to UpdateDynList.
                    if (dynVarList.InnerXml == "")
                    {
                        dynValueMetList = new DynValuesMetList(context, devData, parList, dictionary);
                        string lst = dynValueMetList.DynList();
                        dynVarList.LoadXml(lst);
                        dynVarList.DocumentElement.SetAttribute("build", (++buildCnt).ToString());
                    }
                    else
                    {
                        string lst = dynValueMetList.UpdateDynList(1, dynVarList);
                        dynVarList.LoadXml(lst);
                    }
                    state = States.setDynParam;
                    break;
                case States.setDynParam:
                    // Each state returns false while work is pending, so the job stays in that
                    // state and retries on the next doJob call.
                    if (SetDynParam())
                    {
                        state = States.getDynParam;
                        StateInitialized = false;
                    }
                    break;
                case States.getDynParam:
                    if (GetDynParam())
                    {
                        state = States.done;
                        StateInitialized = false;
                        Success = true;
                    }
                    break;
                case States.done:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;
            }
         }


        private bool SetDynParam()
        { // numbering of dynvalues starts with 1!
            if (StateInitialized == false)
            {
                int cnt = 1;
                int unitCode = 0;
                bool usedChan;
                // A packet left from an earlier pass is released before a new upload packet is
                // created.
                if (comm != null)
                    comm.Release();
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                int[] refIndex;
                foreach (XmlElement elChan in dynVarList.SelectNodes("DynValues/*"))
                {
                    // only "selected" DynValues (DXxxx) are scanned
                    if (elChan.GetAttribute("enabled") != "1")
                    {
                        continue;
                    }
                    // The channel number is the last three characters of the element name, so a
                    // name ending in "012" gives 12; a name without three trailing digits makes
                    // int.Parse throw.
                    int channel = int.Parse(elChan.Name.Substring(elChan.Name.Length - 3));
                    
                    foreach (XmlElement el in elChan.SelectNodes("*"))
                    {
                        switch (el.Name)
                        {
                            case "MW_schalt":
                            case "STATUS":
                            case "MstSTATUS":
                            case "MW_phys":
                            case "MW_proz":
                            case "MW_linproz":
                            case "MW_skal":
                                usedChan = true;
                                break;
                            default:
                                usedChan = false;
                                break;
                        }

                        // only enabled variables are scanned
                        if (!usedChan || el.GetAttribute("enabled") != "1")
                        {
                            continue;
                        }

                        switch (el.Name)
                        {
                            case "MW_schalt":
                            case "STATUS":
                            case "MstSTATUS":
                                break;
                            default:
                                // for this groups there isn't any device variable UnitCode available 
                                unitCode = DtmMethodsBase.IntParse(el.GetAttribute("unitCode"));
                                break;
                        }

                        int pnrBasic = int.Parse(el.GetAttribute("pnr"));
                        XmlNamedNodeMap atts = el.Attributes;
                        // The idx written here equals the parameter number passed to AddParameter
                        // below, and GetDynParam uses it to find this value in the reply.
                        el.SetAttribute("idx", cnt.ToString());
                        
                        // Index slots whose attribute i1..i5 is missing stay 0. For example,
                        // i1="N", i2="MEH", i3="4" on channel 2 with unitCode 32 gives
                        // "2,32,4,0,0".
                        refIndex = new int[5];
                        for (int i = 1; i < 6; i++)
                        {
                            XmlNode n = atts.GetNamedItem("i" + i.ToString("0"));
                            if (n == null)
                            {
                                continue;
                            }
                            
                            switch (n.Value.ToUpper())
                            {
                                case "N":
                                    refIndex[i - 1] = channel;
                                    break;
                                case "MEH":
                                    refIndex[i - 1] = unitCode;
                                    break;
                                default:
                                    refIndex[i - 1] = DtmMethodsBase.IntParse(n.Value);
                                    break;
                            }
                        }
                        
                        comm.AddParameter(cnt, pnrBasic, true, IndexBytes(refIndex[0].ToString() + "," + refIndex[1].ToString() + "," + 
                                                    refIndex[2].ToString() + "," + refIndex[3].ToString() + "," + refIndex[4].ToString()));
                        cnt++;
                    }
                }
                // Requests are queued, so the next call goes to the polling branch; returning
                // false keeps the state at setDynParam.
                StateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();

                if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                {
                    return true;
                }
                else
                {
                    // On failure the flag is reset and SetErrorStat ends the job, so no values are
                    // read.
                    StateInitialized = false;
                    SetErrorStat();
                    return false;
                }
            }
            else
            {
                return false;
            }
        }


        private bool GetDynParam()
        { // numbering of dynvalues starts with 1!
            // Walks the list with the same channel and value filters as SetDynParam, so the
            // elements line up with the requests sent.
            foreach (XmlElement elChan in dynVarList.SelectNodes("DynValues/*"))
            {
                if (elChan.GetAttribute("enabled") != "1")
                {
                    continue;
                }
                int channel = int.Parse(elChan.Name.Substring(elChan.Name.Length - 3)); 

                foreach (XmlElement el in elChan.SelectNodes("*"))
                {
                    bool usedChan;
                    switch(el.Name)
                    {
                        case "MW_schalt":
                        case "STATUS":
                        case "MstSTATUS":
                        case "MW_phys":
                        case "MW_proz":
                        case "MW_linproz":
                        case "MW_skal":
                            usedChan = true;
                            break;
                        default:
                            usedChan = false;
                            break;
                    }
                    
                    // only enabled variables are scanned
                    if (!usedChan || el.GetAttribute("enabled") != "1" || el.GetAttribute("idx") == "")
                    {
                        continue;
                    }   

                    int unitCode = 0;
                    switch (el.Name)
                    {
                        case "MW_schalt":
                        case "STATUS":
                        case "MstSTATUS":
                            break;
                        default:
                            // for this groups there isn't any device variable UnitCode available 
                            unitCode = DtmMethodsBase.IntParse(el.GetAttribute("unitCode"));
                            break;
                    }

                    int pnr = int.Parse(el.GetAttribute("pnr"));
                    int idx = int.Parse(el.GetAttribute("idx"));
                    // idx is cleared once it has been read, so a later cycle cannot read a stale
                    // packet position for an element that is no longer requested.
                    el.SetAttribute("idx", "");

                    // The status is the same for every element; when it fails, the elements keep
                    // their previous values but still lose idx.
                    if (comm.GetCommStatus() <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    {
                        double val = comm.GetDataFloat(idx);
                        el.SetAttribute("valueStr", val.ToString());
                        el.SetAttribute("status", InstanceVariables.InstanceDataStatusTypes.allDataLoaded.ToString());
                        switch (el.Name)
                        {
                            case "MW_schalt":
                                // A switch value shows one dictionary text for any positive value
                                // and another for zero or below.
                                if (val > 0)
                                    el.SetAttribute("valueStrFm", dictionary.Text("31310"));
                                else
                                    el.SetAttribute("valueStrFm", dictionary.Text("31164"));
                                break;
                            case "STATUS":
                            case "MstSTATUS":
                                if (val == 0)
                                {
                                    el.SetAttribute("valueStrFm", "");
                                }
                                else
                                {
                                    // A nonzero status is shown as "E" with three digits, so 7
                                    // gives "E007".
                                    el.SetAttribute("valueStrFm", "E" + val.ToString("000"));
                                }
                                break;
                            default:
                                // Measured values are formatted using the element's formatInfo
                                // attribute, which must hold an integer.
                                el.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(val, int.Parse(el.GetAttribute("formatInfo"))));
                                break;
                        }
                    }
                }
            }
            // update parameter SENSOR_STATUS
            DynValuesMetList.SetDeviceStatus(dynVarList, context, dictionary);

            // Always reports completion; read failures show up only through the per-element status
            // checks above.
            return true;
        }


        public override void GetSpecificData(ref CommServiceResult res)
        {
            CsrDynValues dyn = new CsrDynValues();
            // Status stays "0" on success; on failure it carries the comm status, and the caller
            // gets a minimal list marked commError="1" in place of the partly filled one.
            dyn.Status = "0";
            if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
            {
                dyn.XmlData = dynVarList.InnerXml;
                res.SpecificData = dyn;
            }
            else
            {
                XmlDocument dynVarErr = new XmlDocument();
                dynVarErr.LoadXml("<DynValues simulation=\"0\" commError=\"1\" build=\"0\"/>");
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
                dyn.XmlData = dynVarErr.InnerXml;
                dyn.Status = commStatus.ToString();
                res.SpecificData = dyn;
            }

        }

        /// <summary>
        /// Marks the job finished and failed without setting lastError.
        /// </summary>
        private void SetErrorStat()
        {
            state = States.done;
            Success = false;
            jobDone = true;
        }

        protected override void restart()
        {
            // Only a finished job is reset. The XML list is kept, so the next cycle takes the
            // UpdateDynList branch and keeps its build number.
            if (state == States.done)
                state = States.notStarted;
        }
        public override void Release()
        {
            // Releases the packet but keeps the reference.
            if (comm != null)
                comm.Release();
        }
    }
}
