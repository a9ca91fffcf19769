/*
 * Runs a polled state machine that cyclically reads a device's dynamic values and, on request,
 * writes simulation on/off flags and simulation values, then reports everything as XML. The
 * constructor and updateList build three structures from the parameter list: the value store
 * dynVars, the DynValues description and the DynValuesSimu flag list. Each doJob call advances at
 * most one step, and restart re-enters notStarted once a cycle has reached done. A cycle runs from
 * notStarted through an optional flag write (CommSimulation) and value write (ChangeSimuVal), then
 * a flag read (ChangeSimuMwFlag), an upload of all listed values and, on a HART parent bus, a
 * command 0 request, ending at done. SetJobParameter and NewDevData only store their input, and
 * doJob applies it at the next notStarted. The three simulation helpers share comm and
 * StateInitialized: each builds a packet on its first call and polls it on later calls.
 */
using System;
using System.Collections;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// This job communicates with the device and reads all values defined
    /// as dynamic value. 
    /// Dynamic values are defined as parameter which have the custom
    /// attribute "Dynamic" (set to "1").
    /// </summary>
    public class CommJobDynValuesPlics : CommJob
    {
        /// <summary>
        /// Current step of the state machine. doJob reads and advances it. SetErrorStat, the
        /// release branch and the pause branch force it to done, and restart resets it to
        /// notStarted, but only from done.
        /// </summary>
        private States state;
        // communication packet
        private CommPacket comm;
        /// <summary>
        /// Command 0 request created in the HartCmd0 state and polled in waitingHartCmd0. Each
        /// cycle on a HART parent bus replaces it with a new one.
        /// </summary>
        private HartCommunication commHart;
        /// <summary>
        /// Status of the last exchange that finished, whether upload, HART command 0, flag read,
        /// flag write or value write. 0 and 1 count as success and values above 1 as errors. It
        /// starts at 0, so GetSpecificData takes its success path before any exchange has finished.
        /// </summary>
        private int commStatus;

        /// <summary>
        /// Description of each dynamic parameter that is also enabled: one DynVar element per
        /// parameter, in parameter-list order, with name, transaction, unitCode, unitStr,
        /// formatInfo and label. updateList rebuilds it, and GetSpecificData copies it attribute by
        /// attribute into its answer.
        /// </summary>
        private XmlDocument dynVarList;
        /// <summary>
        /// One DynVar per parameter with Dynamic set, enabled or not. ChangeSimuMwFlag adds a
        /// simulation attribute holding the flag read from the device, and GetSpecificData looks
        /// that attribute up by name.
        /// </summary>
        private XmlDocument dynVarSimuList;
        /// <summary>
        /// Value store filled by the upload. It holds one variable per entry of dynVarList, created
        /// by updateList with the parameter's data type, plus HartDeviceState once a HART command 0
        /// has succeeded.
        /// </summary>
        private InstanceVariables dynVars;
        // communication items
        private ArrayList items;
        // device data
        private InstanceVariables devData, newDevData;
        // parameter and transaction list
        private Parameters parList;
        /// <summary>
        /// Searched by the parameter's TransactionName in getUploadItemList; only VvoTransaction
        /// entries yield upload items.
        /// </summary>
        private Transactions transactionsList;
        // context
        private DtmContext context;
        /// <summary>
        /// True when newSimulationXml differed from oldSimulationXml at the last notStarted, or
        /// when the release branch queues an empty request. The simulation state writes flags only
        /// while it is set.
        /// </summary>
        private bool simulationChanged = false;
        /// <summary>
        /// Set true by the constructor. While true, the simulation and changeSimuVal states go on
        /// to the flag read instead of straight to the upload.
        /// </summary>
        private bool simulationMwFlag = false;
        /// <summary>
        /// Phase flag shared by CommSimulation, ChangeSimuVal and ChangeSimuMwFlag: false makes the
        /// next call build and start a new packet, true makes it poll the current one. It is
        /// cleared on each move out of a helper state, on the helpers' error paths and after a
        /// successful upload. If it stayed true, the next helper would poll the previous helper's
        /// packet instead of building its own.
        /// </summary>
        private bool StateInitialized = false;
        /// <summary>
        /// Latest simulation request accepted by SetJobParameter: a Simulation root whose children
        /// carry id, enabled, value and name attributes. CommSimulation reads id, enabled and
        /// value; ChangeSimuVal reads name, enabled and value.
        /// </summary>
        private string newSimulationXml;
        /// <summary>
        /// Request last written successfully by CommSimulation. checkSimulationChanged compares it
        /// with newSimulationXml by string value, so sending the same text again does not trigger
        /// another write.
        /// </summary>
        private string oldSimulationXml;
        /// <summary>
        /// Set by CommSimulation when slot 2 is enabled on the hart2L2, pb, ff or devTypeFixed24
        /// bus types. While it is set, the Flow flag key is left out of the write. ChangeSimuMwFlag
        /// then reports Flow as '0' and takes the slot-2 flag (LinPercent or FfPrimVal) from the
        /// device rather than reporting '0'.
        /// </summary>
        private bool linProzentSimuFlag = false;
        /// <summary>
        /// True after construction and after new device data was merged. The next notStarted then
        /// goes straight to the flag read, so dynVarSimuList gets its flags before anything else; a
        /// pending simulation write is still seen as changed and runs in a later cycle.
        /// </summary>
        private bool firstStart;
        /// <summary>
        /// Result of the last GetSpecificData call. It is true when a successful answer had at
        /// least one value with simulation '1', and false after an error answer.
        /// </summary>
        private bool simulationActive;
        /// <summary>
        /// Written as element 0 of every structured parameter 113 entry that CommSimulation and
        /// ChangeSimuVal send.
        /// </summary>
        private string paSimuStatus = "72";

        /// <summary>
        /// states of the state machine
        /// </summary>
        private enum States
        {
            /// <summary>job not started yet</summary>
            notStarted,
            /// <summary>
            /// Builds one upload packet for all dynamic values.
            /// </summary>
            standardParameter,
            waitingStandardParameter,
            /// <summary>
            /// Entered after a successful upload. It sends a command 0 request only when the parent
            /// bus type is HART; otherwise the cycle ends.
            /// </summary>
            HartCmd0,
            waitingHartCmd0,
            /// <summary>
            /// Writes the simulation on/off flags when the request changed; otherwise routes on to
            /// the flag read or the upload.
            /// </summary>
            simulation,
            /// <summary>
            /// Writes the simulation values of the enabled request entries.
            /// </summary>
            changeSimuVal,
            /// <summary>
            /// Reads the simulation flags back from the device into dynVarSimuList.
            /// </summary>
            changeSimuMwFlag,
            /// <summary>
            /// End of a cycle. doJob marks the job done here until restart moves it back to
            /// notStarted.
            /// </summary>
            done
        }

        /// <summary>
        /// Constructor for the dyn value communication job
        /// </summary>
        /// <param name="initData">Job initialization data</param>
        /// <param name="commServer">communication object</param>
        /// <param name="devData">device data</param>
        public CommJobDynValuesPlics(JobRequestData initData,
                                    NetCommWrapper commServer,
                                    InstanceVariables devData,
                                    Parameters parList,
                                    Transactions transactionsList,
                                    DtmContext context,
                                    TextProvider dictionary)
                                    : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.dynamicValues;
            state = States.notStarted;
            items = new ArrayList();
            // Merges the given device data into a store owned by this job; later device data
            // reaches the job only through NewDevData.
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            devDataChanged = false;
            simulationMwFlag = true;
            firstStart = true;
            simulationActive = false;
            // Builds dynVars, dynVarList and dynVarSimuList before the first doJob.
            // GetSpecificData and the simulation helpers need these lists to exist.
            updateList();
        }

        /// <summary>
        /// Method which is called when new device data are available.
        /// </summary>
        /// <param name="newDevData">New device data</param>
        public override void NewDevData(ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables newDevData)
        {
            // update device data information
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);
            // Only records the change. The notStarted state merges the data, rebuilds the lists
            // and forces a fresh flag read, so data that arrives mid-cycle does not disturb the
            // exchange in progress.
            devDataChanged = true;
        }

        /// <summary>
        /// Using parameters as simulation on/off switch, the method stores the simulation infos
        /// which are used in the simulation state machine and added to the return values
        /// whether the device is in simulation mode or not.
        /// </summary>
        /// <param name="jobParameterXml">Simulation parameter container</param>
        public override void SetJobParameter(string jobParameterXml)
        {
            // A string that does not start with '<Simulation' is ignored, and a null argument
            // throws NullReferenceException. An accepted request takes effect at the next
            // notStarted, where checkSimulationChanged compares it with the last written one.
            if (jobParameterXml.StartsWith("<Simulation"))
                newSimulationXml = jobParameterXml;
        }

      /// <summary>
      /// Activity state auf DTM is simulation
      /// </summary>
        public bool SimulationActive
            {
            get
                {
                // Reflects the last GetSpecificData answer, not a fresh reading from the device.
                return simulationActive;
                }
            }

        /// <summary>
        /// implementation of the state machine
        /// </summary>
        protected override void doJob()
        {
            int i,t;
            upDownloadItem ud;
            VvoTransaction trans;
            InstanceVariable dynVarElement;

            // immediate exit if no further state is needed
            if (releaseRequest && state != States.simulation)
            {
                // Releases any packet in progress before deciding how to end. While the state is
                // simulation the condition above is false, so a flag write started there can
                // complete first.
                if (comm != null)
                {
                    comm.Release();
                    comm = null;
                }

              // When a release action is required, an empty Simulation request is queued, which
              // makes CommSimulation write every flag it sends as '0' and clear
              // releaseActionRequired. Switching to the simulation state keeps this branch from
              // firing until the state leaves simulation; then it is evaluated again.
              if (ReleaseActionRequired)
                {
                newSimulationXml = "<Simulation/>";
                simulationChanged = true;
                StateInitialized = false;
                state = States.simulation;
                }
              else
                {
                // Plain cancellation: the cycle ends with Success false and the error text
                // 'Canceled'.
                state = States.done;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                }
            }
            // immediate exit if no further state is needed
            else if( pauseRequest )
            {
                if (comm != null)
                {
                    comm.Release();
                    comm = null;
                }

                // A pause ends the cycle as successful with no error. restart moves the job back
                // to notStarted, and the next steps are worked out again from there.
                state = States.done;
                // No error
                lastError = "";
                // Job was successful, just paused...
                Success = true;
                jobDone = true;
            }
            // All other states
            else
            {
                switch (state)
                {
                    // >start: reset data to starting point values
                    //  init the progress status and reset jobDone
                    case States.notStarted:
                        // Clears a pause left over from an earlier cycle, then compares the
                        // simulation request with the last one written.
                        pauseRequest = false;
                        checkSimulationChanged();
                        state = States.simulation;

                        // New device data is merged and the lists rebuilt before any packet of
                        // this cycle is built, so the flag read and the upload use the new
                        // parameter set.
                        if (devDataChanged)
                        {
                            devData.Merge(newDevData);
                            updateList();
                            devDataChanged = false;
                            firstStart = true;
                        }
                        // Routing: after construction or new data, the cycle goes to the flag read
                        // first. Otherwise a changed request goes to the simulation write, and an
                        // unchanged one goes straight to the upload. Example: with the same
                        // request text as last time and no new data, the next state is
                        // standardParameter.
                        if (firstStart)
                        {
                            firstStart = false;
                            state = States.changeSimuMwFlag;
                        }
                        else
                        {
                            if (simulationChanged)
                                state = States.simulation;
                            else
                                state = States.standardParameter;
                        }

                        break;
                    // >send job
                    case States.standardParameter:
                        // Builds one upload packet for all dynamic values. items stays in a field
                        // because the waiting state reads each value back through the same list.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        items = getUploadItemList();
                        for (i=0; i<items.Count; i++)
                        {
                            ud = (upDownloadItem)items[i];
                            trans = (VvoTransaction)ud.LinkedTransaction;
                            // Each item is added under its CommIndex (0, 1, 2, ... in dynVars
                            // order), with the transaction number, the escape flag (Escape equal
                            // to 1) and the resolved index values.
                            comm.AddParameter( ud.CommIndex, trans.Number, trans.Escape == 1, ud.VvoIndex);
                        }

                        state = States.waitingStandardParameter;
                        break;

                    // >wait for response
                    case States.waitingStandardParameter:
                        // PollAsync returns true once the exchange has finished. Until then the
                        // state is unchanged and the next doJob polls again.
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            // On status 0 or 1, each item stores its value from the packet into
                            // dynVars, and the cycle moves on to the HART step.
                            if (commStatus == 0 || commStatus == 1)
                            {
                                for (t=0; t<items.Count; t++)
                                {
                                    ud = (upDownloadItem)items[t];
                                    ud.SetVariables(comm, dynVars, context, dictionary, parList);
                                }

                                Success = true;
                                state = States.HartCmd0;
                                // Cleared so that the simulation helper entered first in the next
                                // cycle starts with its build phase.
                                StateInitialized = false;
                            }
                            else
                            {
                                // Error text is 'E', then the status number, a newline and the
                                // packet's error text.
                                lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                Success = false;
                                state = States.done;
                            }
                        }

                        break;

                    // >send job
                    case States.HartCmd0:
                        // Only a parent bus reported as 'HART' gets the command 0 request; on any
                        // other bus the cycle ends after the upload.
                        if (commServer.GetBusTypeParent() == "HART")
                        {
                            commHart = commServer.NewHartCommunication(0);
                            state = States.waitingHartCmd0;
                            state = States.waitingHartCmd0;
                        }
                        else
                        {
                            state = States.done;
                        }
                        break;

                    // >wait for response
                    case States.waitingHartCmd0:
                        // Polled like the upload. Success stores the device status in
                        // HartDeviceState and ends the cycle; an error sets lastError and ends it
                        // with Success false.
                        if (commHart.PollAsync())
                        {
                            commStatus = commHart.GetCommStatus();
                            if (commStatus == 0 || commStatus == 1)
                            {
                                // The HartDeviceState variable is added on the first successful
                                // command 0 only. Later cycles set the value and status of the
                                // same variable.
                                if (dynVars.GetVariable("HartDeviceState") == null)
                                    dynVars.Variables.Add(new InstanceVariable("HartDeviceState", InstanceVariables.InstanceDataTypes.Int));
                                // updateList recreates dynVars, so after new device data the
                                // variable is added again on the next successful request.
                                // GetSpecificData outputs only names found in dynVarList, so this
                                // value appears in its answer only if a listed dynamic parameter
                                // has this name.
                                dynVarElement = dynVars.GetVariable("HartDeviceState");
                                dynVarElement.ValueStr = commHart.GetDeviceStatus().ToString();
                                dynVarElement.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                state = States.done;
                            }
                            else
                            {
                                lastError = "E" + commHart.GetCommStatus().ToString() + "\n" + commHart.GetErrorText();
                                Success = false;
                                state = States.done;
                            }
                        }
                        break;

                    case States.simulation:
                        // Flags are written only when the request changed. CommSimulation returns
                        // false while it builds and polls, so the state stays here. On a device
                        // error it has already called SetErrorStat, which moved the state to done.
                        if (simulationChanged)
                        {
                        if (CommSimulation())
                            {
                                // Recording the written request here makes the next notStarted see
                                // no change and skip the flag write. A failed write leaves the old
                                // value in place, so the write is tried again in the next cycle.
                                oldSimulationXml = newSimulationXml;
                            state = States.changeSimuVal;
                                StateInitialized = false;
                            }
                        }
                        else if (simulationMwFlag)
                            state = States.changeSimuMwFlag;
                        else
                            state = States.standardParameter;
                        break;

                    case States.changeSimuVal:
                        // Values are written after the flags. On success the flag read follows, so
                        // dynVarSimuList shows the new state; if simulationMwFlag is off, the
                        // upload follows instead.
                        if (ChangeSimuVal())
                        {
                            if (simulationMwFlag)
                                state = States.changeSimuMwFlag;
                            else
                                state = States.standardParameter;
                            StateInitialized = false;
                        }
                        break;

                    case States.changeSimuMwFlag:
                        // Only a completed, successful read moves on to the upload; errors end the
                        // cycle inside ChangeSimuMwFlag.
                        if (ChangeSimuMwFlag())
                        {
                            state = States.standardParameter;
                            StateInitialized = false;
                        }
                        break;

                    // >done
                    case States.done:
                        // Reports 100 percent and marks the job done. Later doJob calls repeat
                        // this until restart resets the state.
                        progress = new ProgressInfo(jobType, "", 100, false);
                        jobDone = true;

                        break;
                }
            }
        }

        /// <summary>
        /// (optional) restart the job after the restart was paused
        /// </summary>
        protected override void restart()
        {
            // Only a finished cycle can be restarted; a call in any other state is ignored.
            // Clearing pauseRequest lets the next doJob reach the switch instead of the pause
            // branch.
            if (state == States.done)
            {
                pauseRequest = false;
                state = States.notStarted;
            }
        }

        /// <summary>
        /// releases the communication objects.
        /// if an asynchronous job is still running, it will be cancelled.
        /// </summary>
        public override void Release()
        {
            // Releases the packet used by the upload and by the simulation helpers, if one exists.
            if(comm != null)
                comm.Release();
        }

        /// <summary>
        /// Builds the DynValues XML answer. The root carries simulation, commError and time
        /// attributes. Each listed value becomes a DynVal element with its description attributes,
        /// valueStr, formatted valueStrFm, status, parameterStatus and simulation flag. The success
        /// or error form is chosen from commStatus, which holds the status of the last finished
        /// exchange; that exchange may be the HART command 0 or a simulation exchange rather than
        /// the upload.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            string s;
            XmlElement xmlElement;

            PlicsMethods plicsMethods = new PlicsMethods();
            // Bundles this job's device data, context and dictionary for the PlicsMethods
            // formatting calls below.
            DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<DynValues simulation=\"0\" commError=\"0\"/>");
            CsrDynValues specificData = new CsrDynValues();
            specificData.Status = "0";

            // Reset first, so an error answer reports no simulation.
            simulationActive = false;

            // The time attribute is DateTime.Now.Ticks (local time, in 100-nanosecond units)
            // written as a decimal string.
            xmlDoc.DocumentElement.SetAttribute("time", DateTime.Now.Ticks.ToString());

            // retrieve the data values from the uploaded data
            if (commStatus <= 1)
            {
                // s collects the overall simulation flag: it becomes '1' as soon as any value
                // reports simulation '1' and is never set back.
                s = "0";
                xmlElement = xmlDoc.DocumentElement;
                foreach (XmlNode dynVar in dynVarList.SelectNodes(@"DynValues/*"))
                {
                    // Each DynVar name has a matching variable in dynVars, because updateList
                    // creates both from the same parameters. Every description attribute is copied
                    // to the DynVal element.
                    InstanceVariable tmp = dynVars.GetVariable(dynVar.Attributes.GetNamedItem("name").Value);
                    XmlElement xmlItem = xmlDoc.CreateElement("DynVal");

                    // copy simple attributes set during initialization
                    foreach (XmlAttribute att in dynVar.Attributes)
                        xmlItem.SetAttribute(att.Name, att.Value);
                    // valueStr is the raw string of the uploaded value; valueStrFm below is the
                    // display form, chosen by name and parameter status.
                    xmlItem.SetAttribute("valueStr", tmp.ValueStr);
                    // read attributes set during job execution or transformed from xml data

                  if (dynVar.Attributes.GetNamedItem("name").Value == "DeviceState")
                    {
                    double dval;
                    dval = dynVars.GetVariable(dynVar.Attributes.GetNamedItem("name").Value).ValueDbl;
                    xmlItem.SetAttribute("valueStrFm", plicsMethods.GetStatusId(argument, dval.ToString(), ""));
                    }
                  else if ((tmp.ParameterStatus == 0 || tmp.ParameterStatus == 29 ||
                        (dynVar.Attributes.GetNamedItem("name").Value == "Current" && tmp.ParameterStatus < 128)) )
			    
			    {
                        // Other values are formatted only for parameter status 0 or 29, or for
                        // Current with a status below 128; all others show '---'. Example: Current
                        // with status 100 is formatted, but Percent with status 100 shows '---'.
                        // Values to be shown in feet, judged from the name and DeviceUnit, go
                        // through FormatFeet. Otherwise a non-empty formatInfo picks the number
                        // format, and an empty one keeps the raw string.
                        if (DtmMethodsBase.DisplayMvFeet(dynVar.Attributes.GetNamedItem("name").Value, context, devData.GetVariable("DeviceUnit").ValueInt))
                        {
                            string str = DtmMethodsBase.FormatFeet(tmp.ValueDbl, false, true);
                            xmlItem.SetAttribute("valueStrFm", str);
                        }
                        else
                        {
                            if (dynVar.Attributes.GetNamedItem("formatInfo").Value != "")
                            {
                                // formatInfo is a non-negative integer string written by
                                // updateList; for example '2' leads to FormattedValue(value, 2).
                                int ii = Int32.Parse(dynVar.Attributes.GetNamedItem("formatInfo").Value);
                                double val = dynVars.GetVariable(dynVar.Attributes.GetNamedItem("name").Value).ValueDbl;
                                xmlItem.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(val, ii));
                            }
                            else
                            {
                                xmlItem.SetAttribute("valueStrFm", tmp.ValueStr);
                            }
                        }
                    }
                    else
                    {
                        xmlItem.SetAttribute("valueStrFm", "---");
                    }
                    // status is the numeric value of the variable's status enum; parameterStatus
                    // is passed through unchanged.
                    xmlItem.SetAttribute("status", ((int)(tmp.Status)).ToString());
                    xmlItem.SetAttribute("parameterStatus", tmp.ParameterStatus.ToString());

                    // Every listed name also has an entry in the flag list, since both lists come
                    // from the Dynamic parameters. The simulation attribute is copied only after
                    // ChangeSimuMwFlag has set it; until then the DynVal element carries none.
                    XmlNode simuVar = dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""" + dynVar.Attributes.GetNamedItem("name").Value + @"""]");
                    if (simuVar != null)
                    {
                        if (simuVar.Attributes.GetNamedItem("simulation") != null)
                        {
                            string sim = simuVar.Attributes.GetNamedItem("simulation").Value;
                            xmlItem.SetAttribute("simulation", sim);
                            if (sim == "1")
                                s = sim;
                        }
                    }
                    else
                    {
                        xmlItem.SetAttribute("simulation", "0");
                    }
                    xmlElement.AppendChild(xmlItem);
                    }

                // Example: if the flags for three values are '0', '1' and not yet read, s ends as
                // '1' and simulationActive becomes true.
                xmlDoc.DocumentElement.SetAttribute("simulation", s);
                simulationActive = (s != "0");

                // While any value is simulated, a DeviceState whose raw value is '0' is reported
                // as '29' in both valueStr and valueStrFm.
                XmlElement statusElement = (XmlElement)(xmlDoc.SelectSingleNode("DynValues//DynVal[@name=\"DeviceState\"]"));
                if ((statusElement != null) && statusElement.GetAttribute("valueStr") == "0" && s != "0")
                {
                    statusElement.SetAttribute("valueStrFm", "29");
                    statusElement.SetAttribute("valueStr", "29");
                }

                // InnerXml of the document is the serialized DynValues element. It is sent as the
                // specific data with Status '0'.
                specificData.XmlData = xmlDoc.InnerXml;
                res.SpecificData = specificData;
            }
            else
            {
                // Error form: the error info carries commStatus and lastError, and commError is
                // '1'. Status is the status number. Every description gets an empty valueStr,
                // '---' as valueStrFm, and 128 in both status fields.
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);

                xmlDoc.DocumentElement.SetAttribute("commError", "1");
                xmlElement = xmlDoc.DocumentElement;
                foreach (XmlNode dynVar in dynVarList.SelectNodes(@"DynValues/*"))
                {
                    XmlElement xmlItem = xmlDoc.CreateElement("DynVal");

                    // copy simple attributes set during initialization
                    foreach (XmlAttribute att in dynVar.Attributes)
                        xmlItem.SetAttribute(att.Name, att.Value);

                    // make default values set
                    xmlItem.SetAttribute("valueStr", "");
                    xmlItem.SetAttribute("valueStrFm", "---");
                    xmlItem.SetAttribute("status", ((int)(128)).ToString());
                    xmlItem.SetAttribute("parameterStatus", ((int)(128)).ToString());

                    xmlElement.AppendChild(xmlItem);
                }

                specificData.XmlData = xmlDoc.InnerXml;
                specificData.Status = commStatus.ToString();

                res.SpecificData = specificData;
            }
        }


        /// <summary>
        /// Update of the dynamic variable list.
        /// The list is containing all parameter with attribute "Dynamic", "1"
        /// </summary>
        private void updateList()
        {
            // Rebuilds everything from the parameter list. dynVars is replaced, so values from the
            // previous upload and the HartDeviceState variable are dropped.
            dynVars = new InstanceVariables(true);

            dynVarList = new XmlDocument();
            dynVarList.LoadXml(@"<DynValues/>");
            // The argument carries the merged device data, so the unit, format and label rules see
            // the current values.
            PlicsMethods plicsMethods = new PlicsMethods();
            DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary);

            // check all parameters
            foreach (Parameter par in parList.Items)
            {
                // check if parameter is an dynamic value
                if ((bool)par.GetPropertyValue("Dynamic", false))
                {
                    // check if parameter exists
                    
                    if ((bool)par.GetPropertyValue("Enabled", context, devData, dictionary, "", 0, true))
                    {
                        // Only parameters whose Dynamic property is true and whose Enabled
                        // property, evaluated against context and device data, is true get a
                        // description here and a value slot below.
                        XmlElement xmlElement = dynVarList.CreateElement("DynVar");

                        // set attributes for identification
                        xmlElement.SetAttribute("name", par.Name);
                        xmlElement.SetAttribute("transaction", par.TransactionName);
                        // check unit settings
                        int unitCode = (int)par.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
                        // A unit code of 0 takes the unit text from the Unit property. Any other
                        // code is turned into text by DtmMethodsBase.UnitString, using the
                        // context's unit table selection.
                        xmlElement.SetAttribute("unitCode", unitCode.ToString());
                        string unit;
                        if (unitCode == 0)
                            unit = (string)par.GetPropertyValue("Unit", context, devData, null, "", 0, "");
                        else
                            unit = DtmMethodsBase.UnitString(unitCode, context.TypeData.UnitTableSelection);

                        xmlElement.SetAttribute("unitStr", unit);

                        // check format settings
                        int formatInfo = (int)par.GetPropertyValue("FormatInfo", context, devData, null, "", 0, -1);
                        // A FormatInfo of -1, which is also the fallback value passed to
                        // GetPropertyValue, asks PlicsMethods.FormatInfo for a format from the
                        // unit code, with 3 as the last argument. A negative result leaves
                        // formatInfo empty, which GetSpecificData treats as 'show the raw string'.
                        if (formatInfo == -1)
                            formatInfo = plicsMethods.FormatInfo(argument, unitCode, 3);

                        if (formatInfo >= 0)
                            xmlElement.SetAttribute("formatInfo", formatInfo.ToString());
                        else
                            xmlElement.SetAttribute("formatInfo", "");

                        // check label for the variable
                        string label = plicsMethods.DynValLabel(argument, par.Name, unitCode);
                        // try a label in the dictionary
                        if (label == "")
                        {
                            // The label comes first from PlicsMethods.DynValLabel. If that is
                            // empty, a LabelId is looked up in the dictionary, and the Label
                            // property is used only when there is no LabelId.
                            string textId = (string)par.GetPropertyValue("LabelId", context, devData, dictionary, "", 0, "");
                            if (textId != "")
                                label = dictionary.Text(textId);
                            else
                                label = (string)par.GetPropertyValue("Label", context, devData, dictionary, "", 0, "");
                        }
                        xmlElement.SetAttribute("label", label);

                        // The description element and the value variable are added together, so
                        // dynVarList and dynVars list the same names in the same order.
                        // getUploadItemList numbers its items in that order.
                        dynVarList.DocumentElement.AppendChild(xmlElement);

                        // create data transfer storage
                        dynVars.Variables.Add(new InstanceVariable(par.Name, par.DtmDataType));
                    }
                }
            }

            // The flag list covers every Dynamic parameter, including disabled ones, so
            // ChangeSimuMwFlag can find its fixed names even when a value is not shown. formatInfo
            // is set to '0' here, and the simulation attribute is added later.
            dynVarSimuList = new XmlDocument();
            dynVarSimuList.LoadXml(@"<DynValuesSimu/>");

            // check all parameters
            foreach (Parameter par in parList.Items)
            {
                // check if parameter is a simulation value
                if ((bool)par.GetPropertyValue("Dynamic", false))
                {
                    XmlElement xmlElement = dynVarSimuList.CreateElement("DynVar");

                    // set attributes for identification
                    xmlElement.SetAttribute("name", par.Name);
                    xmlElement.SetAttribute("formatInfo", "0");

                    dynVarSimuList.DocumentElement.AppendChild(xmlElement);
                }
            }

        }

        /// <summary>
        /// Reads the simulation on/off flags from the device into dynVarSimuList. The first call
        /// builds the read packet and returns false. Later calls poll it and return true once it
        /// has completed without error.
        /// </summary>
        private bool ChangeSimuMwFlag()
        {
            // Bus and measuring type come from the context's device type id here, whereas
            // CommSimulation and ChangeSimuVal derive them from the PowerSupply and SubDeviceType
            // device data.
            ZalvarenSubDeviceId subDevDetails = new ZalvarenSubDeviceId(context.DeviceTypeId);        
            ZalvarenSubDeviceId.BusTypes busType = subDevDetails.BusType;
            ZalvarenSubDeviceId.MeasuringTypes measType = subDevDetails.MeasType;

            // Build phase: the keys added below have to match the keys read back in the poll phase
            // for the same bus and measuring type.
            if (!StateInitialized)              
            {
                switch (busType)     // determine Power Supply and select simulation mode accordingly
                    {           
                    // Keys 1 to 3 read the flags at index triples '0,1,2', '1,1,2' and '2,1,2'.
                    // Key 4 is read only when HartAddress is 0, key 5 only for flex with device
                    // type number '67', and key 6 only for barDif with ApplicationType 2.
                    case ZalvarenSubDeviceId.BusTypes.hart2L2:
                    case ZalvarenSubDeviceId.BusTypes.pb:
                    case ZalvarenSubDeviceId.BusTypes.ff:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter( 1, 75, true, CommJob.IndexBytes("0,1,2"));
                        comm.AddParameter( 2, 75, true, CommJob.IndexBytes("1,1,2"));
                        comm.AddParameter( 3, 75, true, CommJob.IndexBytes("2,1,2"));

                        if (devData.Variables["HartAddress"].ValueInt == 0)
                            comm.AddParameter(4, 75, true, CommJob.IndexBytes("0,2,3"));
                        
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                            (subDevDetails.DeviceTypeNo == "67"))
                            comm.AddParameter(5, 75, true, CommJob.IndexBytes("0,3,2"));
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                            (devData.Variables["ApplicationType"].ValueInt == 2)) // Measurement of height=2
                            comm.AddParameter(6, 75, true, CommJob.IndexBytes("2,1,2"));
                        break;
                    // Keys 3 and 4 read the structured parameter 113 instead, and the poll phase
                    // takes element 2 of each as the flag. Key 4 is read for barRel, and for
                    // barAbs, son and barDif only when the temperature value is visible.
                    case ZalvarenSubDeviceId.BusTypes.devTypeFixed5:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter( 1, 75, true, CommJob.IndexBytes("0,1,2"));
                        comm.AddParameter( 2, 75, true, CommJob.IndexBytes("1,1,2"));
                        comm.AddParameter( 3, 113, true, CommJob.IndexBytes("1"));

                        switch (measType)
                            {
                            case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                            case ZalvarenSubDeviceId.MeasuringTypes.son:
                            case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                if (PlicsMethods.TempValueVisible(devData))
                            comm.AddParameter(4, 113, true, CommJob.IndexBytes("2"));
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                            comm.AddParameter(4, 113, true, CommJob.IndexBytes("2"));
                            break;
                            }

                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                            (subDevDetails.DeviceTypeNo == "67"))
                            comm.AddParameter(5, 75, true, CommJob.IndexBytes("0,3,2"));
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                            (devData.Variables["ApplicationType"].ValueInt == 2)) // Measurement of height=2
                            comm.AddParameter(6, 75, true, CommJob.IndexBytes("2,1,2"));
                        break;
                    // Same as the first group without the HartAddress key, so the flex and barDif
                    // keys move down to 4 and 5.
                    case ZalvarenSubDeviceId.BusTypes.devTypeFixed24:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter( 1, 75, true, CommJob.IndexBytes("0,1,2"));
                        comm.AddParameter( 2, 75, true, CommJob.IndexBytes("1,1,2"));
                        comm.AddParameter( 3, 75, true, CommJob.IndexBytes("2,1,2"));

                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                            (subDevDetails.DeviceTypeNo == "67"))
                            comm.AddParameter(4, 75, true, CommJob.IndexBytes("0,3,2"));
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                            (devData.Variables["ApplicationType"].ValueInt == 2)) // Measurement of height=2
                            comm.AddParameter(5, 75, true, CommJob.IndexBytes("2,1,2"));
                        break;
                    }
                // Returns false after building, so the caller stays in this state and polls on its
                // next call.
                StateInitialized = true;
                return false;
                }
            else
            if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                // Only a successful read returns true. A failed one ends the cycle through
                // SetErrorStat and returns false, so the caller keeps the done state and restart
                // begins the next cycle.
                if (commStatus <= 1)
                {
                    XmlElement xmlElement = null;

                    // Each key's data string becomes the simulation attribute of the DynVar with
                    // the fixed name for that bus and measuring type. SelectSingleNode returns
                    // null when no Dynamic parameter has that name, so each name used here has to
                    // exist in the parameter list.
                    switch (busType)
                        {
                        // Key 1 belongs to SensorValue for barAbs, son, cap and barDif, and to
                        // Distance for every other measuring type.
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:
                        case ZalvarenSubDeviceId.BusTypes.pb:
                        case ZalvarenSubDeviceId.BusTypes.ff:
                            switch (measType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                case ZalvarenSubDeviceId.MeasuringTypes.son:
                                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""SensorValue""]"));
                                    break;
                                default:
                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""Distance""]"));
                                    break;
                            }
                            xmlElement.SetAttribute("simulation", comm.GetDataString(1));

                            xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""Percent""]"));
                            xmlElement.SetAttribute("simulation", comm.GetDataString(2));

                            xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""LinPercent""]"));
                            // LinPercent shows the device flag only when the last flag write
                            // enabled slot 2; otherwise it is reported as '0'. Flow below follows
                            // the opposite rule.
                            if (!linProzentSimuFlag)
                                xmlElement.SetAttribute("simulation", "0");
                            else
                                xmlElement.SetAttribute("simulation", comm.GetDataString(3));

                            if (devData.Variables["HartAddress"].ValueInt == 0)
                            {
                                xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""Current""]"));
                                xmlElement.SetAttribute("simulation", comm.GetDataString(4));
                            }

                            if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                                (subDevDetails.DeviceTypeNo == "67"))
                            {
                                xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""LevelInterface""]"));
                                xmlElement.SetAttribute("simulation", comm.GetDataString(5));
                            }

                            if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                                (devData.Variables["ApplicationType"].ValueInt == 2)) // Measurement of height=2
                            {
                                xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""Flow""]"));
                                if (!linProzentSimuFlag)
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(6));
                                else
                                    xmlElement.SetAttribute("simulation", "0");
                            }
                            
                            break;
                        // Keys 1 and 2 map to PaSecVal1 and PaSecVal2 for barAbs, son and barDif,
                        // and the other way round for puls, barRel, flex and cap. For any other
                        // measuring type neither name is set.
                        case ZalvarenSubDeviceId.BusTypes.devTypeFixed5:
                            switch (measType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                case ZalvarenSubDeviceId.MeasuringTypes.son:
                                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""PaSecVal1""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(1));

                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""PaSecVal2""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(2));
                                    break;
                                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""PaSecVal2""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(1));

                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""PaSecVal1""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(2));
                                    break;
                            }

                            // PaFbChannelVal takes element 2 of the structured key 3, the same
                            // element CommSimulation fills with the slot-2 flag.
                            xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""PaFbChannelVal""]"));
                            xmlElement.SetAttribute("simulation", comm.GetStructDataString(3, 2));

                            switch (measType)
                              {
                              case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                              case ZalvarenSubDeviceId.MeasuringTypes.son:
                              case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                if (PlicsMethods.TempValueVisible(devData))
                                {
                                xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""PaOut2""]"));
                                xmlElement.SetAttribute("simulation", comm.GetStructDataString(4, 2));
                                }
                                break;
                              case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                  xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""PaOut2""]"));
                                  xmlElement.SetAttribute("simulation", comm.GetStructDataString(4, 2));
                                  break;
                              }

                            if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                                (subDevDetails.DeviceTypeNo == "67"))
                              {
                              xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""LevelInterface""]"));
                              xmlElement.SetAttribute("simulation", comm.GetDataString(5));
                              }
                            if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                                (devData.Variables["ApplicationType"].ValueInt == 2)) // Measurement of height=2
                              {
                              xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""Flow""]"));
                              if (!linProzentSimuFlag)
                                  xmlElement.SetAttribute("simulation", comm.GetDataString(6));
                              else
                                  xmlElement.SetAttribute("simulation", "0");
                              }                            
                        
                            break;
                        // devTypeFixed24 uses FfSecVal1 and FfSecVal2 with the same swap as the
                        // devTypeFixed5 group. FfPrimVal takes key 3 under the LinPercent rule,
                        // and keys 4 and 5 feed LevelInterface and Flow.
                        case ZalvarenSubDeviceId.BusTypes.devTypeFixed24:
                            switch (measType)
                            {
                                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                case ZalvarenSubDeviceId.MeasuringTypes.son:
                                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""FfSecVal1""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(1));

                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""FfSecVal2""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(2));
                                    break;
                                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""FfSecVal2""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(1));

                                    xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""FfSecVal1""]"));
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(2));
                                    break;
                            }

                            xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""FfPrimVal""]"));
                            if (!linProzentSimuFlag)
                                xmlElement.SetAttribute("simulation", "0");
                            else
                                xmlElement.SetAttribute("simulation", comm.GetDataString(3));
                            
                            if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                            (subDevDetails.DeviceTypeNo == "67"))
                                {
                                xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""LevelInterface""]"));
                                xmlElement.SetAttribute("simulation", comm.GetDataString(4));
                                }
                            if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                                (devData.Variables["ApplicationType"].ValueInt == 2)) // Measurement of height=2
                                {
                                xmlElement = (XmlElement)(dynVarSimuList.SelectSingleNode(@"DynValuesSimu//DynVar[@name=""Flow""]"));
                                if (!linProzentSimuFlag)
                                    xmlElement.SetAttribute("simulation", comm.GetDataString(5));
                                else
                                    xmlElement.SetAttribute("simulation", "0");
                                }
                            break;
                        }
                }
                else
                {
                    StateInitialized = false;
                    SetErrorStat();
                    return false;
                }

                // Reached only after a successful read; the caller then moves on to the upload.
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds one upload item per dynamic variable that has a parameter with a VvoTransaction.
        /// A variable without one, such as HartDeviceState when no parameter has that name, is
        /// skipped without using up an index, so CommIndex values stay consecutive from 0.
        /// </summary>
        private ArrayList getUploadItemList()
        {
            int index = 0;
            ArrayList retItems = new ArrayList();

            foreach (InstanceVariable dynVar in dynVars.Variables)
            {
                Parameter param = parList.Items.GetItemByName(dynVar.ID);
                if (param != null)
                {
                    Transaction trans = transactionsList.Items.GetItemByName(param.TransactionName);
                    if (trans != null && trans is VvoTransaction)
                    {
                        VvoTransaction vvoTrans = trans as VvoTransaction;
                        // Resolves every index of the transaction now. A reference index reads its
                        // value from the device data, an enum index becomes 0, and any other index
                        // uses its constant. Example: constant 3, a reference to a device variable
                        // holding 7, and an enum give {3, 7, 0}.
                        int[] idx = new int[vvoTrans.IndexList.Length];

                        for (int i = 0; i < idx.Length; i++)
                        {
                            VvoIndex vvoIndex = vvoTrans.IndexList[i];

                            if (vvoIndex is VvoIndexRef)
                                idx[i] = (vvoIndex as VvoIndexRef).GetData(null, devData); 
                            else if (vvoIndex is VvoIndexEnum)
                                idx[i] =  0;
                            else
                                idx[i] = (vvoIndex as VvoIndexConst).IndexValue ; 
                            

                        }
                        // index advances only for items that are added. The item keeps the
                        // transaction, so the upload state can read its number and escape flag.
                        retItems.Add(new upDownloadItem(index, trans, idx));
                        index++;
                    }
                }
            }

            return retItems;
        }

        /// <summary>
        /// Writes the on/off flags of newSimulationXml in two phases, like the other helpers. The
        /// first call builds and starts a download packet and returns false. Later calls return
        /// false while it runs and true once it has completed with status 0 or 1.
        /// </summary>
        private bool CommSimulation()
        {
            bool releaseFlag = false;
            if (!StateInitialized)
            {
                // Six slots, indexed by the id attribute of each Simulation child. An id that is
                // not a number in 0..5 throws, and a slot without a child keeps flag and value
                // '0'. Example: a child with id '2', enabled '1' and value '40' sets simuFlag[2]
                // to '1' and simuValueStr[2] to '40'.
                String[] simuFlag = new String[6];
                String[] simuValueStr = new String[6];
                linProzentSimuFlag = false;
                for (int i = 0; i < 6; i++)
                {
                    simuFlag[i] = "0";
                    simuValueStr[i] = "0";

                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(newSimulationXml);
                foreach (XmlElement simuVal in xmlDoc.SelectNodes(@"Simulation/*"))
                {
                    if (simuVal.GetAttribute("enabled") == "1")
                    {
                        simuFlag[Int32.Parse(simuVal.GetAttribute("id"))] = "1";
                        releaseFlag = true;
                    }
                    simuValueStr[Int32.Parse(simuVal.GetAttribute("id"))] = simuVal.GetAttribute("value");
                }
                // releaseActionRequired records whether any entry was enabled; an empty request
                // clears it.
                releaseActionRequired = releaseFlag;

                // The bus type is the PowerSupply value cast to the bus type enum; the measuring
                // type comes from the SubDeviceType string.
                ZalvarenSubDeviceId.BusTypes busType = (ZalvarenSubDeviceId.BusTypes)devData.GetVariable("PowerSupply").ValueInt;   // determine Power Supply and select simulation mode accordingly
                ZalvarenSubDeviceId subDevDetails = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                ZalvarenSubDeviceId.MeasuringTypes measType = subDevDetails.MeasType;

                // wert is the next slot to use. Conditional keys take slots in order, so the
                // Simulation ids have to follow the same packed numbering. Example in the first
                // group: HartAddress 0 plus flex type '67' gives key 4 slot 3 and key 5 slot 4;
                // with a non-zero HartAddress, key 5 takes slot 3.
                int wert = 0;
                switch (busType)
                {
                    
                    case ZalvarenSubDeviceId.BusTypes.hart2L2:
                    case ZalvarenSubDeviceId.BusTypes.pb:
                    case ZalvarenSubDeviceId.BusTypes.ff:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                        comm.SetData(1, simuFlag[wert]);
                        wert ++;
                        comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                        comm.SetData(2, simuFlag[wert]);
                        wert++;
                        comm.AddParameter(3, 75, true, CommJob.IndexBytes("2,1,2"));
                        comm.SetData(3, simuFlag[wert]);
                        // An enabled slot 2 sets linProzentSimuFlag, which keeps key 6 out of this
                        // write and changes how ChangeSimuMwFlag reports LinPercent and Flow.
                        if (simuFlag[wert] == "1")
                            linProzentSimuFlag = true;
                        if (devData.Variables["HartAddress"].ValueInt == 0)
                        {
                            wert++;
                            comm.AddParameter(4, 75, true, CommJob.IndexBytes("0,2,3"));
                            comm.SetData(4, simuFlag[wert]);
                        }
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                            (subDevDetails.DeviceTypeNo == "67"))
                        {
                            wert++;
                            comm.AddParameter(5, 75, true, CommJob.IndexBytes("0,3,2"));
                            comm.SetData(5, simuFlag[wert]);
                        }
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                            (devData.Variables["ApplicationType"].ValueInt == 2) &&
                            (!linProzentSimuFlag)) // Measurement of height=2
                        {
                            wert++;
                            comm.AddParameter(6, 75, true, CommJob.IndexBytes("2,1,2"));
                            comm.SetData(6, simuFlag[wert]);
                        }
                        break;
                    // For barAbs, son and barDif the first two keys use the index triples in the
                    // other order, so slot 0 goes to '1,1,2' and slot 1 to '0,1,2'.
                    case ZalvarenSubDeviceId.BusTypes.devTypeFixed5:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        
                        switch (measType)
                            {
                            case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                            case ZalvarenSubDeviceId.MeasuringTypes.son:
                            case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                comm.AddParameter(1, 75, true, CommJob.IndexBytes("1,1,2"));
                                comm.AddParameter(2, 75, true, CommJob.IndexBytes("0,1,2"));
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                if (devData.GetVariable("PaSecondaryValue2Unit").ValueInt == 153)
                                    comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                            else
                                    comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                                comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                                break;
                            default:
                                comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                                comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                                break;
                            }
                        comm.SetData(1, simuFlag[0]);
                        comm.SetData(2, simuFlag[1]);
                        // Key 3 is the structured parameter 113: element 0 gets paSimuStatus,
                        // element 1 the slot-2 value and element 2 the slot-2 flag.
                        comm.AddParameter( 3, 113, true, CommJob.IndexBytes("1"));
                        comm.SetStructData(3, 0, paSimuStatus);
                        comm.SetStructData(3, 1, simuValueStr[2]);
                        comm.SetStructData(3, 2, simuFlag[2]);
                        // Slot 2 is used by key 3, so the optional keys start at slot 3.
                        wert = 2;
                        switch (measType)
                            {
                            case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                            case ZalvarenSubDeviceId.MeasuringTypes.son:
                            case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                // Entry 4 is only written when the temperature value is visible,
                                // as the flag read only reads it then. It uses slot 3.
                                if (PlicsMethods.TempValueVisible(devData))
                                {
                                    wert++;
                                    comm.AddParameter(4, 113, true, CommJob.IndexBytes("2"));
                                    comm.SetStructData(4, 0, paSimuStatus);
                                    comm.SetStructData(4, 1, simuValueStr[wert]);
                                    comm.SetStructData(4, 2, simuFlag[wert]);
                                }
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                            wert++;
                            comm.AddParameter(4, 113, true, CommJob.IndexBytes("2"));
                            comm.SetStructData(4, 0, paSimuStatus);
                            comm.SetStructData(4, 1, simuValueStr[wert]);
                            comm.SetStructData(4, 2, simuFlag[wert]);
                            break;
                            }
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                            (subDevDetails.DeviceTypeNo == "67"))
                            {
                                wert++;
                                comm.AddParameter(5, 75, true, CommJob.IndexBytes("0,3,2"));
                                comm.SetData(5, simuFlag[wert]);
                            }
                        // In this group linProzentSimuFlag stays false, so key 6 is written
                        // whenever the type is barDif with ApplicationType 2.
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                            (devData.Variables["ApplicationType"].ValueInt == 2)) // Measurement of height=2
                            {
                               wert++;
                                comm.AddParameter(6, 75, true, CommJob.IndexBytes("2,1,2"));
                                comm.SetData(6, simuFlag[wert]);
                            }
                        break;
                    // Keys 1 and 2 use the same layout as devTypeFixed5. Key 3 is a plain flag at
                    // '2,1,2' that can set linProzentSimuFlag, and the optional keys are 4 and 5.
                    case ZalvarenSubDeviceId.BusTypes.devTypeFixed24:
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        
                        switch (measType)
                            {
                            case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                            case ZalvarenSubDeviceId.MeasuringTypes.son:
                            case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                comm.AddParameter(1, 75, true, CommJob.IndexBytes("1,1,2"));
                                comm.AddParameter(2, 75, true, CommJob.IndexBytes("0,1,2"));
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                if (devData.GetVariable("FfSecondaryValue2Unit").ValueInt == 153)
                                    comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                            else
                                    comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                                comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                                break;
                            default:
                                comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                                comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                                break;
                            }
                        comm.SetData(1, simuFlag[0]);
                        comm.SetData(2, simuFlag[1]);
                        wert = 2;
                        comm.AddParameter(3, 75, true, CommJob.IndexBytes("2,1,2"));
                        comm.SetData(3, simuFlag[wert]);
                        if (simuFlag[wert] == "1")
                            linProzentSimuFlag = true;
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.flex) &&
                            (subDevDetails.DeviceTypeNo == "67"))
                            {
                                wert++;
                                comm.AddParameter(4, 75, true, CommJob.IndexBytes("0,3,2"));
                                comm.SetData(4, simuFlag[wert]);
                            }
                        if ((measType == ZalvarenSubDeviceId.MeasuringTypes.barDif) &&
                            (devData.Variables["ApplicationType"].ValueInt == 2) &&
                            (!linProzentSimuFlag)) // Measurement of height=2
                            {
                                wert++;
                                comm.AddParameter(5, 75, true, CommJob.IndexBytes("2,1,2"));
                                comm.SetData(5, simuFlag[wert]);
                            }
                        break;
                    }
                // Returns false after building; the caller stays in the simulation state and polls
                // on its next call.
                StateInitialized = true;
                return false;
            }
            else
                if (comm.PollAsync())
                {
                    commStatus = comm.GetCommStatus();
                    // An error status ends the cycle through SetErrorStat and returns false, so
                    // the caller neither records the request as written nor leaves the done
                    // state. The next cycle builds the write again.
                    if (commStatus > 1)
                    {
                        StateInitialized = false;
                        SetErrorStat();
                        return false;
                    }
                    // Completed with status 0 or 1.
                    return true;
                }
                else
                    return false;
        }

        /// <summary>
        /// Writes the values of the enabled Simulation entries in one download packet, using the
        /// same build-then-poll phases as CommSimulation. It returns true once the write has
        /// completed with status 0 or 1.
        /// </summary>
        private bool ChangeSimuVal()
        {
            if (!StateInitialized)
            {
                String[] simuValueStr = new String[6];
                ZalvarenSubDeviceId.BusTypes busType = (ZalvarenSubDeviceId.BusTypes)devData.GetVariable("PowerSupply").ValueInt;   // determine Power Supply and select simulation mode accordingly
                ZalvarenSubDeviceId subDevDetails = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                ZalvarenSubDeviceId.MeasuringTypes measType = subDevDetails.MeasType;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(newSimulationXml);
                // One packet carries the values of all enabled entries, each under its own key.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                // key numbers the enabled entries 1, 2, 3, ... in document order and skips
                // disabled ones. An enabled entry whose name has no case for the bus type still
                // uses up a key. With no enabled entry, the packet is started without any
                // parameters.
                int key = 0;
                foreach (XmlElement simuVal in xmlDoc.SelectNodes(@"Simulation/*"))
                {
                    if (simuVal.GetAttribute("enabled") == "1")
                    {
                        key++;
                        // Double.Parse and val.ToString both use the current culture, so the sent
                        // text is the number formatted again. For example '12.50' becomes '12.5'
                        // where '.' is the decimal separator. A non-numeric value throws.
                        double val = Double.Parse(simuVal.GetAttribute("value"));
                        switch (busType)
                              {
                              case ZalvarenSubDeviceId.BusTypes.hart2L2:
                              case ZalvarenSubDeviceId.BusTypes.pb:
                              case ZalvarenSubDeviceId.BusTypes.ff:
                                    {
                                    // In this group every value goes to parameter 27 with a
                                    // four-part index, and the unit-dependent parts come from
                                    // device data. Example: Distance with a DeviceUnit string of
                                    // '12' gives the index '0,12,1,2'.
                                    switch (simuVal.GetAttribute("name"))
                                        {
                                        case "Distance":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["DeviceUnit"].ValueStr + ",1,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        case "SensorValue":
                                        case "Capacitance":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes(devData.Variables["ApplUnitSel"].ValueStr + "," + devData.Variables["DeviceUnit"].ValueStr + ",1,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        case "Percent":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("1,57,1,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        case "LinPercent":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("2,106,1,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        case "Current":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("0,39,2,3"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        case "Level":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("4," + devData.Variables["DeviceUnit"].ValueStr + ",1,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        case "LevelInterface":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["DeviceUnit"].ValueStr + ",3,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        case "Flow":
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("2,106,1,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        }
                                    }
                                break;
                            case ZalvarenSubDeviceId.BusTypes.devTypeFixed5:
                                switch (simuVal.GetAttribute("name"))
                                    {
                                    case "PaSecVal1":
                                        switch (measType)
                                            {
                                            case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                            case ZalvarenSubDeviceId.MeasuringTypes.son:
                                            case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                                // For barAbs, son and barDif, the first part of the
                                                // index is 4 when the level value is visible and 0
                                                // otherwise. Other measuring types write PaSecVal1
                                                // at '1,57,1,2'.
                                                if (PlicsMethods.LevelValueVisible(devData))
                                                    comm.AddParameter(key, 27, true, CommJob.IndexBytes("4," + devData.Variables["PaSecondaryValue1Unit"].ValueStr + ",1,2"));
                                                else
                                                comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["PaSecondaryValue1Unit"].ValueStr + ",1,2"));
                                                comm.SetData(key, val.ToString());
                                                break;
                                            default:
                                                comm.AddParameter(key, 27, true, CommJob.IndexBytes("1,57,1,2"));
                                                comm.SetData(key, val.ToString());
                                                break;
                                            }
                                        break;
                                    case "PaSecVal2":
                                        switch (measType)
                                            {
                                            case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                            case ZalvarenSubDeviceId.MeasuringTypes.son:
                                            case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                                comm.AddParameter(key, 27, true, CommJob.IndexBytes("1,57,1,2"));
                                                comm.SetData(key, val.ToString());
                                                break;
                                            // For cap, a PaSecondaryValue2Unit of 153 selects the
                                            // index '0,153,1,2'; any other unit selects
                                            // '4,<unit>,1,2'.
                                            case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                                if (devData.GetVariable("PaSecondaryValue2Unit").ValueInt == 153)
                                                {
                                                comm.AddParameter(key, 27, true, CommJob.IndexBytes("0,153,1,2"));
                                                comm.SetData(key, val.ToString());
                                                }
                                                else
                                            {
                                                comm.AddParameter(key, 27, true, CommJob.IndexBytes("4," + devData.Variables["PaSecondaryValue2Unit"].ValueStr + ",1,2"));
                                                comm.SetData(key, val.ToString());
                                                }
                                                break;
                                            default:
                                                comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["PaSecondaryValue2Unit"].ValueStr + ",1,2"));
                                                comm.SetData(key, val.ToString());
                                                break;
                                            }
                                        break;
                                    // Channel values use the structured parameter 113, with
                                    // paSimuStatus in element 0, the value in element 1 and '1' as
                                    // the flag in element 2.
                                    case "PaFbChannelVal":
                                        comm.AddParameter(key, 113, true, CommJob.IndexBytes("1"));
                                        comm.SetStructData(key, 0, paSimuStatus);
                                        comm.SetStructData(key, 1, val.ToString());
                                        comm.SetStructData(key, 2, "1");
                                        break;
                                    case "PaOut2":
                                        comm.AddParameter(key, 113, true, CommJob.IndexBytes("2"));
                                        comm.SetStructData(key, 0, paSimuStatus);
                                        comm.SetStructData(key, 1, val.ToString());
                                        comm.SetStructData(key, 2, "1");
                                        break;
                                    case "LevelInterface":
                                        comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["DeviceUnit"].ValueStr + ",3,2"));
                                        comm.SetData(key, val.ToString());
                                        break;
                                    case "Flow":
                                        comm.AddParameter(key, 27, true, CommJob.IndexBytes("2,106,1,2"));
                                        comm.SetData(key, val.ToString());
                                        break;
                                    }
                                break;
                              // devTypeFixed24 mirrors devTypeFixed5 with the Ff names and
                              // FfSecondaryValue units. FfPrimVal goes to '2,57,1,2', and this
                              // group has no structured entry.
                              case ZalvarenSubDeviceId.BusTypes.devTypeFixed24:
                                switch (simuVal.GetAttribute("name"))
                                  {
                                  case "FfSecVal1":
                                      switch (measType)
                                        {
                                        case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                        case ZalvarenSubDeviceId.MeasuringTypes.son:
                                        case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                          if (PlicsMethods.LevelValueVisible(devData))
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("4," + devData.Variables["FfSecondaryValue1Unit"].ValueStr + ",1,2"));
                                          else
                                          comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["FfSecondaryValue1Unit"].ValueStr + ",1,2"));
                                          comm.SetData(key, val.ToString());
                                          break;
                                        default:
                                            comm.AddParameter(key, 27, true, CommJob.IndexBytes("1,57,1,2"));
                                            comm.SetData(key, val.ToString());
                                            break;
                                        }
                                      break;
                                  case "FfSecVal2":
                                    switch (measType)
                                      {
                                      case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                      case ZalvarenSubDeviceId.MeasuringTypes.son:
                                      case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                          comm.AddParameter(key, 27, true, CommJob.IndexBytes("1,57,1,2"));
                                          comm.SetData(key, val.ToString());
                                          break;
                                        case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                          if (devData.GetVariable("FfSecondaryValue2Unit").ValueInt == 153)
                                            {
                                          comm.AddParameter(key, 27, true, CommJob.IndexBytes("0,153,1,2"));
                                          comm.SetData(key, val.ToString());
                                            }
                                          else
                                          {
                                          comm.AddParameter(key, 27, true, CommJob.IndexBytes("4," + devData.Variables["FfSecondaryValue2Unit"].ValueStr + ",1,2"));
                                          comm.SetData(key, val.ToString());
                                          }
                                          break;
                                      default:
                                          comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["FfSecondaryValue2Unit"].ValueStr + ",1,2"));
                                          comm.SetData(key, val.ToString());
                                          break;
                                      }
                                    break;
                                  case "FfPrimVal":
                                    comm.AddParameter(key, 27, true, CommJob.IndexBytes("2,57,1,2"));
                                    comm.SetData(key, val.ToString());
                                    break;
                                  case "LevelInterface":
                                    comm.AddParameter(key, 27, true, CommJob.IndexBytes("0," + devData.Variables["DeviceUnit"].ValueStr + ",3,2"));
                                    comm.SetData(key, val.ToString());
                                    break;
                                  case "Flow":
                                    comm.AddParameter(key, 27, true, CommJob.IndexBytes("2,106,1,2"));
                                    comm.SetData(key, val.ToString());
                                    break;
                                  }
                                break;
                              }
                        }
                    }

                // Returns false after building, so the caller stays in changeSimuVal and polls.
                StateInitialized = true;
                return false;
            }
            else
                if (comm.PollAsync())
                {
                    commStatus = comm.GetCommStatus();
                    // An error status ends the cycle through SetErrorStat, and returning false
                    // stops the caller from routing on. oldSimulationXml was already updated after
                    // the flag write, so the next cycle sees no change and does not write these
                    // values again.
                    if (commStatus > 1)
                    {
                        StateInitialized = false;
                        SetErrorStat();
                        return false;
                    }
                    return true;
                }
                else
                    return false;
        }

        private void checkSimulationChanged()
        {
            // Compares by string value, so only a textually different request counts as a change.
            // Two nulls, as before the first accepted SetJobParameter, count as unchanged.
            if (newSimulationXml != oldSimulationXml)
                simulationChanged = true;
            else simulationChanged = false;
        }

        /// <summary>
        /// Builds a pattern with as many zeros after '0.' as PlicsMethods.FormatInfo returns for
        /// the given arguments. For example 3 gives '0.000', and 0 or a negative count gives '0.'.
        /// </summary>
        public string FmtBar_to_ListIdx(int mehX, int dzpBar)
        {
            string FormatString="0.";
            int i;
            PlicsMethods plicsMethods = new PlicsMethods();
        DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary);

         
            i = plicsMethods.FormatInfo(argument, mehX, dzpBar);
            for (int dzp=0; dzp<i; dzp++)
                FormatString += "0";
            return FormatString;
        }

        /// <summary>
        /// Ends the cycle from inside a helper by setting state done, Success false and jobDone.
        /// The helper then returns false, so its caller does not overwrite the state. lastError is
        /// left unchanged.
        /// </summary>
        private void SetErrorStat()
            {
            state = States.done;
            Success = false;
            jobDone = true;
            }
        }
}
