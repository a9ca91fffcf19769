using System;
using System.Collections;
using System.IO;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// job class to generate a cyclic message containing all dynamic values
    /// </summary>
    /// <remarks>This job does a cyclic polling, if it is used the client win reports, that
    /// it is busy for an action from user all the other time. If a new job starts, this job
    /// shuts it down.</remarks>
    public class CommJobDynValuesDis82 : CommJob
    {
        /// <summary>
        /// sub states during job life time
        /// </summary>
        private enum States
        {
            notStarted,
            standardParameter,
            waitingStandardParameter,
            inputSensorState,
            inputSensorTag,
            done
        }
        private States state;

        /// <summary>
        /// comm status from the last polling
        /// </summary>
        private int commStatus;

        /// <summary>
        /// Xml document containing the variables object for each communication
        /// </summary>
        private XmlDocument dynVarList;

        /// <summary>
        /// collection for transaction requests
        /// </summary>
        private ArrayList items;

        /// <summary>
        /// actual data object
        /// </summary>
        private InstanceVariables devData;
        /// <summary>
        /// new data object for loaded data
        /// </summary>
        private InstanceVariables newDevData;

        /// <summary>
        /// parameter list object for dtm functions
        /// </summary>
        private Parameters parList;

        /// <summary>
        /// transaction list
        /// </summary>
        Transactions transactionsList;

        /// <summary>
        /// required for async polling
        /// </summary>
        private CommPacket comm;

        /// <summary>
        /// actual context
        /// </summary>
        private DtmContext context;

        /// <summary>
        /// collected job request data to be set after this request is finished
        /// </summary>
        private ArrayList newJobParameterXml;

        // monitor if instance counter variable is active
        private int buildCnt;
        // monitor if state variable is active
        private Boolean StateInitialized = false;

        private Boolean loadAddDiagnosisInfo = false;

        public CommJobDynValuesDis82(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
        : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.dynamicValues;                                               //set job type to 'dynamic values'
            state = States.notStarted;

            items = new ArrayList();
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);                                                // set empty device description
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            devDataChanged = false;
            dynVarList = new XmlDocument();

            newJobParameterXml = new ArrayList();

            // ensure that default unit exists before job-thread starts
            UnitList unitTemp = new UnitList(2);
        }

        /// <summary>
        /// ensure consistent data, must be called from DTM thread
        /// </summary>
        /// <param name="newDevData"></param>
        public override void NewDevData(InstanceVariables newDevData)
        {
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);
            devDataChanged = true;
        }

        public override void SetJobParameter(string jobParameterXml)
        {
            newJobParameterXml.Add(jobParameterXml);
        }

        /// <summary>
        /// finite state machine for transaction sending
        /// </summary>
        protected override void doJob()
        {
            // ---------------------------------------------------------------------
            // application request
            if (releaseRequest)
            {
                // A release or pause stops any request still running before the job ends, so no
                // packet keeps polling after the job reports done.
                if (comm != null)
                {
                    comm.Release();         // stop request
                    comm = null;
                }

                state = States.done;        // switch FSM to done
                lastError = "Canceled";        // User abort
                Success = false;
                jobDone = true;
                return;
            }

            if (pauseRequest)
            {
                if (comm != null)
                {
                    comm.Release();         // stop request
                    comm = null;
                }

                state = States.done;        // switch FSM to done
                // A pause ends the cycle as a success with no error text, unlike a release, which
                // reports "Canceled". restart() can then start a new cycle from done.
                lastError = "";                    // ready, success
                Success = true;
                jobDone = true;
                return;
            }

            // ---------------------------------------------------------------------

            switch (state)
            {
                case States.notStarted:
                    // The pause flag is cleared at the start of each cycle so that a pause already
                    // handled does not end the next cycle at once.
                    pauseRequest = false;

                    // Parameters queued by SetJobParameter and new device data are applied only
                    // here, at the start of a cycle, so a running read never sees the list or the
                    // diagnosis flag change under it.
                    CheckNewParameter();
                    if (devDataChanged)
                    {
                        devData.Merge(newDevData);
                        // An empty document forces BuildDynVarList below, because the enabled
                        // flags and units depend on the device data that was just merged.
                        dynVarList = new XmlDocument();
                        devDataChanged = false;
                    }

                    // if loaded build variable list
                    //
                    if (dynVarList.InnerXml == "")
                    {
                        // build the dynamic var list, determine variables to be send by commserver
                        BuildDynVarList();

                        // and update build variable
                        dynVarList.DocumentElement.SetAttribute("build", (++buildCnt).ToString());
                        // this supports an internal consistency check
                        // as simulation and loaded device data don't have variable build there is no progress there
                    }

                    state = States.standardParameter;
                    break;

                case States.standardParameter:
                    SetUploadParam();
                    state = States.waitingStandardParameter;
                    break;

                case States.waitingStandardParameter:
                    if (GetDynParam())
                    {
                        // read status byte49.1/2
                        DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 1, parList);
                        DisFunctions disFunc = new DisFunctions();
                        // The sensor diagnosis steps run only for HART devices, only when a job
                        // parameter enabled them, and only when the main read did not fail
                        // (commStatus 0 or 1).
                        if (disFunc.IsDeviceWithHartCommunication(arg) && loadAddDiagnosisInfo && commStatus <= 1)
                        {
                            state = States.inputSensorState;
                        }
                        else
                        {
                            state = States.done;
                            Success = commStatus <= 1;
                        }
                        // The flag is cleared so that the next polling step starts by sending its
                        // own request instead of polling the packet that has just finished.
                        StateInitialized = false;
                    }
                    break;
                case States.inputSensorState:
                    if (loadAddDiagnosisInfo)
                    {
                        if (setInputSensorState())
                        {
                            state = States.inputSensorTag;
                            StateInitialized = false;
                        }
                    }
                    else
                    {
                        state = States.done;
                        Success = true;
                    }
                    break;
                case States.inputSensorTag:
                    if (loadAddDiagnosisInfo)
                    {
                        if (setInputSensorTag())
                        {
                            state = States.done;
                            Success = true;
                        }
                    }
                    else
                    {
                        state = States.done;
                        Success = true;
                    }
                    break;
                case States.done:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;
                default:
                    break;
            }
        }

        protected override void restart()
        {
            // A restart is only accepted after the state machine has reached done, so a cycle
            // still in progress is never reset halfway.
            if (state == States.done)
            {
                pauseRequest = false; state = States.notStarted;
            }
        }

        /// <summary>
        /// release communication channel
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// fill the transaction request
        /// </summary>
        private void SetUploadParam()
        {
            int idx = 0;
            // A new packet is built every cycle from the current list; only entries with enabled
            // "1" are requested, and their indexes are numbered from 1 in document order.
            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

            // all xml variables enabled
            foreach (XmlElement variable in dynVarList.SelectNodes("DynValues/*"))
                if (variable.GetAttribute("enabled") == "1")
                {
                    // SetTransaction disables entries without a transaction, so every enabled entry
                    // carries a transaction number here.
                    int transParameter = int.Parse(variable.GetAttribute("transactionParameter"));
                    // faulty transaction parameter is accepted in this case because response will indicate that error
                    // this is required because this request is created from the dynVarList and all entries have to be incorporated here
                    if (transParameter != 158)
                    {
                        comm.AddParameter(++idx, transParameter, true,
                            IndexBytes(variable.GetAttribute("transactionIndex")));
                        variable.SetAttribute("idx", idx.ToString());
                    }
                }
        }

        /// <summary>
        /// check if request is finished, set the xml variables
        /// </summary>
        /// <returns>true if request is done</returns>
        private Boolean GetDynParam()
        {
            DisFunctions disFunc = new DisFunctions();

            // The packet must exist before this is called, which the standardParameter state
            // ensures; a false result keeps the state machine waiting.
            if (!comm.PollAsync()) return false;   // if not ready return immediately

            commStatus = comm.GetCommStatus();
            if (commStatus > 1)
            {
                // A communication failure ends the job as unsuccessful, but returns true so the
                // caller stops waiting; GetSpecificData then reports every value as invalid.
                SetErrorStat();
                return true;
            }

            InstanceVariable devVar;
            int idx;

            // fill wil results,
            foreach (XmlElement variable in dynVarList.SelectNodes("DynValues/*"))
            {
                // The device variable is looked up for every entry, including disabled ones, so
                // that disabled entries also get marked missing in devData.
                devVar = devData.GetVariable(variable.GetAttribute("name"));        // required to update the data used by functions (only those with rw enabled)
                
                if (variable.GetAttribute("enabled") == "1")
                {
                    if (variable.GetAttribute("transactionParameter") == "158")
                    {
                        // simulate a not supported parameter reply
                        continue;
                    }
                    
                    // Only entries that were enabled and not 158 carry a numeric "idx" from
                    // SetUploadParam, so this parse depends on the list being unchanged between
                    // building the request and reading it. Rebuilding dynVarList in between would
                    // leave "idx" empty and make int.Parse throw.
                    idx = int.Parse(variable.GetAttribute("idx"));
                    int status = comm.GetParameterStatus(idx);
                    string valueString = comm.GetDataString(idx);
                    
                    // this value must be accepted regardless of parameter status, e.g. for name stings HART can readback more chars than written
                    variable.SetAttribute("valueStr", valueString);
                    
                    if (status == 0)
                    {
                        if (variable.GetAttribute("formatInfo") != "")
                            variable.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(DtmMethodsBase.DoubleParse(valueString), 
                                            DtmMethodsBase.IntParse(variable.GetAttribute("formatInfo"))));
                        else
                            variable.SetAttribute("valueStrFm", valueString);
                            
                        // internally update device description (necessary if UpdateDevData is false when reading parameters)
                        if (devVar != null)
                        {
                            devVar.ValueStr = valueString;
                            devVar.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        }
                        
                        // Status values written to the XML are the named constant minus one: valid
                        // 4 becomes 3, invalid 5 becomes 4, not implemented 2 becomes 1. Consumers
                        // read the shifted numbers.
                        variable.SetAttribute("status", (4-1).ToString()); // kMinStatus_Valid = 4;
                        
                    }
                    else
                    {
                        variable.SetAttribute("valueStrFm", "---");

                        if (devVar != null)
                        {
                            // A failed read resets the shared device variable to "0" and marks it
                            // missing, so later functions working on devData do not use a stale
                            // value.
                            devVar.ValueStr = "0";
                            devVar.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                        }

                        variable.SetAttribute("status", (5-1).ToString()); // kMinStatus_Invalid = 5;
                    }
                }
                else
                {
                    if (devVar != null)
                        devVar.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                    variable.SetAttribute("status", (2-1).ToString());  // kMinStatus_NotImplemented = 2;
                }
            }

            // special treatment of device state, this is calculated from status variables
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 0, parList);
            // The device state entry is always created first by BuildDynVarList, so this lookup
            // only finds nothing if the list was not built; it is computed from the freshly
            // updated status variables, which is why it runs after the loop above.
            XmlElement state = (XmlElement)dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"DeviceState\"]");
            state.SetAttribute("valueStrFm", GetDeviceStateText(arg));
            state.SetAttribute("valueStr", disFunc.CalculateDeviceState(arg).ToString());
            state.SetAttribute("status", (4-1).ToString()); // kMinStatus_Valid = 4;

            // use unit list to update unit str
            UnitList unitList = disFunc.GetUnitList(arg);
            // This runs after all values are read so that a referenced unit variable already holds
            // its new unit code. For example, if "PV" refers to "PVUnit" and "PVUnit" read "32",
            // then "PV" gets unitCode "32" and the text that UnitList gives for 32.
            foreach (XmlElement variable in dynVarList.SelectNodes("DynValues/DynVal"))
                if (variable.GetAttribute("dynamicUnitReference") != "")            // variable has a dynamic unit, unit str and unit code must be taken from another list item
                {
                    // The reference name is put straight into the XPath string, so a name
                    // containing a double quote would break the query.
                    XmlElement refVariable = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + variable.GetAttribute("dynamicUnitReference") + "\"]");
                    if (refVariable != null)
                    {
                        variable.SetAttribute("unitCode", refVariable.GetAttribute("valueStr"));
                        
                        int unitCode = DtmMethodsBase.IntParse(refVariable.GetAttribute("valueStr"));
                        variable.SetAttribute("unitStr", unitList.Unit(unitCode));
                        
                    }
                }

            // write output if called from the container
            if (Directory.Exists( @"c:\!" ))
                dynVarList.Save(  @"c:\!\dynvar.xml" );

            return true;
        }

        private Boolean setInputSensorState()
        {
            if (!StateInitialized)
            {
                // polling instance variable 158 
                int idx = 0;
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                // The index bytes select the diagnostic item read for the sensor state;
                // setInputSensorTag sends the same parameter with a different second index.
                comm.AddParameter(idx, 158, true, IndexBytes("9,6,0,0,0,1,1")); // Diagnostic_Service
                StateInitialized = true;
                return false;
            }
            if (comm.PollAsync())
            {
                // Comm status 1 is treated as "retry": the flag is cleared so the next call sends
                // the request again instead of taking a result. This can repeat without limit
                // while the device keeps answering with 1.
                if (comm.GetCommStatus() == 1)
                {
                    StateInitialized = false;
                    return false;
                }

                if (comm.GetCommStatus() == 0)
                {
                    int idx = 0;

                    // The state is taken as an integer and written unformatted to both value
                    // attributes; "status" is left as set by GetDynParam.
                    string valueString = comm.GetDataInt(idx).ToString();

                    XmlElement variable = (XmlElement)dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"SensorState\"]");
                    variable.SetAttribute("valueStrFm", valueString);
                    variable.SetAttribute("valueStr", valueString);

                    return true;
                }
                else
                {
                    // sensor doesn't support instance variable 158
                    //
                    XmlElement variable = (XmlElement)dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"SensorState\"]");
                    variable.SetAttribute("valueStrFm", "---");
                    // Status "1" matches the shifted "not implemented" value used elsewhere, so
                    // the client treats the entry as unsupported rather than as invalid.
                    variable.SetAttribute("status", "1"); // because valueStrem is set to "---" ackept it as not supported parameter

                    return true;
                }
            }

            return false;
        }

        private Boolean setInputSensorTag()
        {
            if (!StateInitialized)
            {
                // polling instance variable 158 
                int idx = 0;
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(idx, 158, true, IndexBytes("9,1,0,0,0,1,1")); // Diagnostic_Service
                StateInitialized = true;
                return false;
            }
            if (comm.PollAsync())
            {
                if (comm.GetCommStatus() == 1)
                {
                    StateInitialized = false;
                    return false;
                }

                if (comm.GetCommStatus() == 0)
                {
                    int idx = 0;

                    byte[] valueString = comm.GetDataArray(idx);
                    // The tag comes back as a byte array and is turned into text as ASCII before
                    // it is stored.
                    string result = ByteArray.ByteArrayToAscii(valueString);

                    XmlElement variable = (XmlElement)dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"SensorTag\"]");
                    variable.SetAttribute("valueStrFm", result);
                    variable.SetAttribute("valueStr", result);

                    return true;
                }
                else
                {
                    // sensor doesn't support instance variable 158
                    //
                    XmlElement variable = (XmlElement)dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"SensorTag\"]");
                    variable.SetAttribute("valueStrFm", "---");
                    variable.SetAttribute("status", "1"); // because valueStrem is set to "---" ackept it as not supported parameter

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// returns the report of this job,, see base class for remarks
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            CsrDynValues sd = new CsrDynValues();
            sd.Status = "0";		// for the moment status values

            // A status of 0 or 1 counts as successful communication, the same limit used in
            // GetDynParam and doJob.
            if (commStatus <= 1)
            {
                // return new variable xml
                sd.XmlData = dynVarList.InnerXml;
                res.SpecificData = sd;
            }
            else
            {
                // error val to xml vars
                XmlDocument dynVarListwithErr = new XmlDocument();
                // The error report is built on a copy so the real list keeps its last values and
                // layout for the next cycle.
                dynVarListwithErr.LoadXml(dynVarList.InnerXml);
                dynVarListwithErr.DocumentElement.SetAttribute("commError", "1");
                foreach (XmlNode variable in dynVarListwithErr.SelectNodes("DynValues/*"))
                {
                    XmlElement item = variable as XmlElement;
                    // Every entry, including the device state, is reported as not implemented
                    // (shifted value 1) with an empty value, and the root is flagged with
                    // commError.
                    item.SetAttribute("status", (1).ToString()); // kMinStatus_NotImplemented = 2;
                    item.SetAttribute("valueStr", "");
                    item.SetAttribute("valueStrFm", "---");
                }
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
 
                // return new variable xml
                sd.XmlData = dynVarListwithErr.InnerXml;
                // The communication status is passed as the report status only on failure; on
                // success it stays "0".
                sd.Status = commStatus.ToString();		// for the moment status values
                res.SpecificData = sd;
            }
        }

        /// <summary>
        /// helper for state machine to set a Last Result "LastVarRd: error text"
        /// </summary>
        private void SetErrorStat()
        {
            state = States.done;
            Success = false;
            jobDone = true;
        }


        /// <summary>
        /// helper to build variable name and values
        /// </summary>
        private void BuildDynVarList()
        {
            dynVarList = new XmlDocument();

            // The root attributes start at 0; commError is set to 1 only in the error copy built
            // by GetSpecificData.
            dynVarList.LoadXml("<DynValues simulation=\"0\" commError=\"0\"></DynValues>");

            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 1, parList);
            DisFunctions disFunc = new DisFunctions();

            // create and append a variable for device state
            XmlElement variable = dynVarList.CreateElement("DynVal");
            dynVarList.DocumentElement.AppendChild(variable);
            variable.SetAttribute("name", "DeviceState");
            variable.SetAttribute("idx", "");
            variable.SetAttribute("valueStr", "");
            variable.SetAttribute("valueStrFm", "---");
            variable.SetAttribute("status", "");

            foreach (Parameter par in parList.Items)
                if ((Boolean)par.GetPropertyValue("Dynamic", false, "", arg))
                {
                    // create and append a variable for all dynamic variables
                    variable = dynVarList.CreateElement("DynVal");
                    dynVarList.DocumentElement.AppendChild(variable);
                    variable.SetAttribute("name", par.Name);
                    variable.SetAttribute("idx", "");
                    variable.SetAttribute("valueStr", "");
                    variable.SetAttribute("valueStrFm", "---");
                    variable.SetAttribute("status", "");
                    variable.SetAttribute("formatInfo", "");

                    SetEnabled(variable);

                    SetTransaction(variable, par);

                    // if the unit is given as reference, another variable delivers the current unit code
                    // this referenced variable is added to the list by itself later
                    ElementPropertyReference pr = par.PropertyList.GetItemByName("UnitCode") as ElementPropertyReference;
                    Boolean getStaticUnit = true;
                    if (pr != null)
                    {
                        Parameter unitPar = parList.Items.GetItemByName(pr.VariableReference);
                        // A unit counts as dynamic only when the referenced parameter is itself
                        // dynamic and so is read in the same cycle; otherwise the static unit
                        // below is used.
                        if (unitPar != null && (Boolean)unitPar.GetPropertyValue("Dynamic", false))
                        {
                            variable.SetAttribute("dynamicUnitReference", pr.VariableReference);
                            getStaticUnit = false;
                        }
                    }

                    int unitCode = 0;
                    if (getStaticUnit)
                    {
                        unitCode = (int)par.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
                        variable.SetAttribute("unitCode", unitCode.ToString());
                        // Unit code 0 means no coded unit, so the plain "Unit" text property is
                        // used instead of the unit list.
                        if (unitCode == 0)
                            variable.SetAttribute("unitStr", (string)par.GetPropertyValue("Unit", context, devData, null, "", 0, ""));
                        else
                        {
                            UnitList unitList = disFunc.GetUnitList(arg);
                            variable.SetAttribute("unitStr", unitList.Unit(unitCode));
                        }
                    }
                    else
                    {
                        variable.SetAttribute("unitStr", "");
                        variable.SetAttribute("unitCode", "0");
                    }
                    
                    int formatInfo = (int)par.GetPropertyValue("FormatInfo", -1, "", arg);
                    // A negative format value, the default -1, leaves "formatInfo" empty, and
                    // GetDynParam then copies the raw string unformatted.
                    if (formatInfo >= 0) variable.SetAttribute("formatInfo", formatInfo.ToString());

                }

        }

        /// <summary>
        /// Set the variable 'enabled' in the variable tag acording to VMAIN-600
        /// </summary>
        /// <param name="variable">xml variable</param>
        private void SetEnabled(XmlElement variable)
        {
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 1, parList);
            DisFunctions disFunc = new DisFunctions();
            
            switch (variable.GetAttribute("name"))
            {
                case "HartPvState":
                case "CommStatistics1":
                    variable.SetAttribute("enabled", disFunc.IsHartVariableUsed(arg, DisFunctions.DisplayValueSelection.PV) ? "1" : "0");
                    break;
                case "HartSvState":
                case "CommStatistics2":
                    variable.SetAttribute("enabled", disFunc.IsHartVariableUsed(arg, DisFunctions.DisplayValueSelection.SV) ? "1" : "0");
                    break;
                case "HartTvState":
                case "CommStatistics3":
                    variable.SetAttribute("enabled", disFunc.IsHartVariableUsed(arg, DisFunctions.DisplayValueSelection.TV) ? "1" : "0");
                    break;
                case "HartQvState":
                case "CommStatistics4":
                    variable.SetAttribute("enabled", disFunc.IsHartVariableUsed(arg, DisFunctions.DisplayValueSelection.QV) ? "1" : "0");
                    break;
                case "DisplayedValue1":
                case "DisplayedValue1Unit":
                    variable.SetAttribute("enabled", "1");
                    break;
                case "DisplayedValue2":
                case "DisplayedValue2Unit":
                    // The page selection value sets how many displayed values are read: 10003 or
                    // above enables the second, 10004 the third and 10005 the fourth; the first is
                    // always enabled.
                    variable.SetAttribute("enabled", arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt >= 10003 ? "1" : "0");
                    break;
                case "DisplayedValue3":
                case "DisplayedValue3Unit":
                    variable.SetAttribute("enabled", arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt >= 10004 ? "1" : "0");
                    break;
                case "DisplayedValue4":
                case "DisplayedValue4Unit":
                    variable.SetAttribute("enabled", arg.Variables.GetVariable("PlicscomPageIdSel").ValueInt >= 10005 ? "1" : "0");
                    break;
                case "SensorSnr":
                case "SensorState":
                case "SensorTag":
                case "SensorType":
                    variable.SetAttribute("enabled", disFunc.IsDeviceWithHartCommunication(arg) ? "1" : "0");
                    break;
                default:
                    variable.SetAttribute("enabled", "1");
                    break;
            }
        }

        /// <summary>
        /// helper to set common transaction values
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="par"></param>
        private void SetTransaction(XmlElement variable, Parameter par)
        {
            VvoTransaction trans = transactionsList.GetItemForContent(par.Name) as VvoTransaction;
            if (trans != null)
            {
                variable.SetAttribute("transactionParameter", trans.Number.ToString());

                if (trans.IndexCount > 0)
                {
                    // The indexes are joined as a comma separated list, for example "9,6,0" for
                    // three entries, the same form passed to IndexBytes.
                    String indexString = ((VvoIndexConst)trans.IndexList[0]).GetData().ToString();
                    for (int i = 1; i < trans.IndexList.Length; i++)
                        indexString = indexString + "," + ((VvoIndexConst)trans.IndexList[i]).GetData().ToString();
                    variable.SetAttribute("transactionIndex", indexString);
                }
                else
                    variable.SetAttribute("transactionIndex", "");

            }
            else
            {
                variable.SetAttribute("transactionParameter", "");
                variable.SetAttribute("enabled", "0");
            }
        }

        /// <summary>
        /// builds the device state text from the calculated device state
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private String GetDeviceStateText(DtmMethodArgument arg)
        {
            DisFunctions disFunc = new DisFunctions();
            Int32 intervalNo = disFunc.CalculateDeviceState(arg);

            String stateText = "";
            // A calculated state of 0 shows "OK"; otherwise the class prefix comes before a three
            // digit number, for example prefix "F" and state 7 give "F007", and with no prefix the
            // text is "E7".
            if (intervalNo == 0)
                stateText = "OK";
            else
            {
                String prefix = disFunc.GetDeviceStateClass(intervalNo);
                if (prefix == "")
                    stateText = String.Format("E{0}", intervalNo);
                else
                    stateText = prefix + intervalNo.ToString("000");
            }
            return stateText;
        }

        /// <summary>
        /// checks if job-request was set like "AdditionalDiagnosisInfo ==  1"
        /// </summary>
        private void CheckNewParameter()
        {
            if (newJobParameterXml.Count == 0)
                return;
			
            ArrayList jobRequests = new ArrayList();
            // The queue is copied and cleared under a lock so parameters added from another thread
            // while it is being handled are kept for the next cycle and not lost.
            lock (this){
                jobRequests = (ArrayList)newJobParameterXml.Clone();
                newJobParameterXml.Clear();
            }

            for (int i = 0; i < jobRequests.Count; i++){
                XmlDocument doc = new XmlDocument();
                doc.LoadXml((string)jobRequests[i]);
                // If several requests are queued, the last AdditionalDiagnosisInfo one wins;
                // documents with another root element are ignored.
                if(doc.DocumentElement != null && doc.DocumentElement.Name == "AdditionalDiagnosisInfo")
                    if(doc.DocumentElement.GetAttribute("enabled") == "1")
                        loadAddDiagnosisInfo = true;
                    else
                        loadAddDiagnosisInfo = false;
            }
        }
    }
}
