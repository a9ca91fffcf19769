/*
 * Runs a state machine, advanced one step per doJob call, that reads a device's dynamic parameter
 * values over a communication server and reports them as XML for a user interface. The step
 * helpers share one pattern: while StateInitialized is false a call builds and sends a packet and
 * sets the flag, and while it is true a call only polls that packet until it completes. A cycle
 * may first write simulation enable flags and values. It then reads the simulation flags back and
 * uploads the dynamic parameters. It can set the device clock, reads the date and time, and on
 * HART buses reads the device status. updateList derives the dynVarList and dynVarSimuList
 * documents and the dynVars store from the parameter definitions, GetSpecificData merges them with
 * the latest values, and queued job parameters take effect only when a cycle starts in notStarted.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using System.Collections;
using System.Runtime.CompilerServices;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{

    /// <summary>
    /// Members not declared here, such as releaseRequest, pauseRequest, jobDone, Success,
    /// lastError, progress and devDataChanged, come from CommJob, and doJob, restart and Release
    /// override its methods.
    /// </summary>
    public class CommJobDynValuesProTrac : CommJob
    {

        /// <summary>
        /// The usual path through a cycle is notStarted, then the optional simulation and
        /// changeSimuVal, then changeSimuMwFlag, standardParameter and waitingStandardParameter.
        /// After that come the optional setTime, setTimeAction and waitingTimeAction, then
        /// dateTimeInfos, HartCmd0, waitingHartCmd0 and done.
        /// </summary>
        private enum States { notStarted, standardParameter , waitingStandardParameter , setTime , 
                              setTimeAction , waitingTimeAction , dateTimeInfos , HartCmd0 , waitingHartCmd0 , simulation,
                              changeSimuVal, changeSimuMwFlag, done       };

        /// <summary>
        /// This is the current step. doJob dispatches on it, and each case moves it on only after
        /// its helper reports completion, so a step that is still waiting repeats on the next call.
        /// </summary>
        private States state;
        /// <summary>
        /// Holds the status of the packet that finished last, whichever step polled it.
        /// GetSpecificData compares it with VVOErrorCode, so a status above that from any step
        /// turns the next report into an error report.
        /// </summary>
        private int commStatus;

        /// <summary>
        /// Holds a DynValues root with an SB_001 block of SystemTime and SystemTimeDifference,
        /// followed by one DynVar per enabled dynamic parameter with its name, transaction, unit
        /// and formatInfo. DateTimeInfos updates the SB_001 entries in place.
        /// </summary>
        private XmlDocument dynVarList;
        /// <summary>
        /// Holds one DynVar per dynamic parameter, whether enabled or not. ChangeSimuMwFlag adds a
        /// simulation attribute from the device flags, and GetSpecificData copies that attribute
        /// into its report.
        /// </summary>
        private XmlDocument dynVarSimuList;

        /// <summary>
        /// A value store with one variable per DynVar of dynVarList, created in the same loop so
        /// that each listed name has a variable. On HART buses it also receives HartDeviceState.
        /// </summary>
        private InstanceVariables dynVars;
        /// <summary>
        /// These are the upload descriptors from the last standardParameter step.
        /// waitingStandardParameter walks the same list in the same order to hand each packet entry
        /// back to its variable.
        /// </summary>
        private ArrayList items;

        /// <summary>
        /// The job's own device data. It resolves index references, units, enable conditions,
        /// PowerSupply, SubDeviceType, DeviceUnit and TimeFormat.
        /// </summary>
        private InstanceVariables devData;
        /// <summary>
        /// A pending set from NewDevData, merged into devData when the next cycle starts.
        /// </summary>
        private InstanceVariables newDevData;
        
        /// <summary>
        /// Set when a Simulation job parameter is parsed or when a release switches simulation off.
        /// It makes the simulation state send newSimulationXml and is cleared once that packet
        /// completes.
        /// </summary>
        private bool simulationChanged = false;
        /// <summary>
        /// Set true in the constructor and not changed in this class, so every path through the
        /// simulation states reads the flags back in changeSimuMwFlag before the standard upload.
        /// </summary>
        private bool simulationMwFlag = false;

        private Parameters parList;
        private Transactions transactionsList;

        /// <summary>
        /// The handlers are stored in ad. Adding and removing them is synchronized on the instance.
        /// </summary>
        internal event EditVariableEventDelegate OnEditVariable
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ad += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ad -= value; }
        }
        
        /// <summary>
        /// A single packet slot that every step reuses. Each helper replaces it in its build phase,
        /// while release and pause release it and set it to null.
        /// </summary>
        private CommPacket comm;
        /// <summary>
        /// The HART command 0 transaction, created in HartCmd0 and polled in waitingHartCmd0.
        /// </summary>
        private HartCommunication commHart;

        /// <summary>
        /// The two-phase flag shared by every step helper. doJob clears it whenever it moves into a
        /// helper step, so that helper starts by building a fresh packet instead of polling the
        /// previous step's one.
        /// </summary>
        private bool StateInitialized = false;

        /// <summary>
        /// The backing delegate of OnEditVariable. SetTime invokes it only when it is not null.
        /// </summary>
        private EditVariableEventDelegate ad;
        private DtmContext context;

        /// <summary>
        /// Holds the latest Simulation request, taken from SetJobParameter or built by
        /// switchOffSimu. Both CommSimulation and ChangeSimuVal parse it again.
        /// </summary>
        private string newSimulationXml;
        /// <summary>
        /// A queue of raw job parameter strings, which checkNewParameter drains under a lock.
        /// </summary>
        private ArrayList newJobParameterXml;

        /// <summary>
        /// When true, DateTimeInfos reads the device clock; when false, it extrapolates from
        /// actualTimeDifference. It is set at construction and after a completed clock write, and
        /// cleared after each successful date-time step.
        /// </summary>
        private bool newTimeUploadRequired;
        /// <summary>
        /// Set by a SetTime job parameter, it routes the cycle through the three clock-setting
        /// states after the upload. WaitingTimeAction clears it once the device reports the action
        /// done.
        /// </summary>
        private bool setTimeRequest;
        /// <summary>
        /// The number of seconds added to the PC time when writing the device clock.
        /// </summary>
        private double newTimeDifference;
        /// <summary>
        /// The device clock minus the PC clock, in seconds, as measured at the last clock read.
        /// </summary>
        private double actualTimeDifference;
        /// <summary>
        /// Counts the clock reads and is reported in the timeUploadCount attribute of
        /// SystemTimeDifference.
        /// </summary>
        private int timeUploadCount;
        private int newTimeFormat;

        /// <summary>
        /// True at construction and after new device data. It sends the next notStarted straight to
        /// reading the simulation flags.
        /// </summary>
        private bool firstStart;

        /// <summary>
        /// Set once a release has queued its simulation switch-off. From then on, GetSpecificData
        /// no longer sets ReleaseActionRequired.
        /// </summary>
        private bool releaseRequestFlag;
        
        /// <summary>
        /// Keeps the parameter definitions, transaction definitions and context by reference. It
        /// builds the lists last, because updateList evaluates enable conditions and units against
        /// devData and context.
        /// </summary>
        public CommJobDynValuesProTrac(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary) : base (initData, commServer, dictionary)
        {
            jobType = JobTypes.dynamicValues;
            state = States.notStarted;
            items = new ArrayList();
            // The argument is merged into a new store created here, so the job's devData is a
            // separate InstanceVariables object from the one passed in.
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);
            this.parList=parList;
            this.transactionsList=transactionsList;
            this.context=context;
            devDataChanged = false;
            // The first DateTimeInfos therefore reads the real device clock instead of
            // extrapolating.
            newTimeUploadRequired = true;
            newJobParameterXml = new ArrayList();
            devDataChanged = false;
            simulationMwFlag = true;
            firstStart = true;
            releaseRequestFlag = false;
            updateList();
        }

        /// <summary>
        /// Nothing changes in the running cycle. The next notStarted merges this set, rebuilds the
        /// lists and re-reads the simulation flags.
        /// </summary>
        public override void NewDevData(InstanceVariables newDevData)
        {
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);
            devDataChanged = true;
        }

        /// <summary>
        /// Every string is queued for checkNewParameter. One starting with "&lt;Simulation" also
        /// replaces newSimulationXml at once, so with several queued simulation requests the last
        /// one is the one written, and it is written only after the queue is parsed at the next
        /// notStarted.
        /// </summary>
        public override void SetJobParameter(String jobParameterXml)
        {
            newJobParameterXml.Add(jobParameterXml);
            if (jobParameterXml.StartsWith("<Simulation")) newSimulationXml = jobParameterXml;
        }

        /// <summary>
        /// Each call performs at most one step. Release and pause are checked before the state
        /// switch on every call.
        /// </summary>
        protected override void doJob()
        {
            // Release handling is skipped while in the simulation state, so a switch-off packet
            // started there keeps being polled even though releaseRequest stays set.
            if (this.releaseRequest && this.state != States.simulation)
            {
                if (this.comm != null)
                {
                    this.comm.Release();
                    this.comm = null;
                }
                
                // When ReleaseActionRequired is set, the device may still be simulating.
                // switchOffSimu builds a request with every flag at 0, and forcing
                // simulationChanged and the simulation state makes the next calls send it. Without
                // that property set, the job ends as canceled.
                if (ReleaseActionRequired)
                {
                    switchOffSimu();
                    simulationChanged = true;
                    this.StateInitialized = false;
                    this.state = States.simulation;
                    releaseRequestFlag = true;
                }
                else
                {
                    this.state = States.done;
                    this.lastError = "Canceled";
                    this.Success = false;
                    this.jobDone = true;
                }
            }
            else if (this.pauseRequest)
            {
                // A pause drops the current packet and ends the job as successful with no error
                // text. restart can then resume from done.
                if (this.comm != null)
                {
                    this.comm.Release();
                    this.comm = null;
                }
                
                this.state = States.done;
                this.lastError = "";
                this.Success = true;
                this.jobDone = true;
            }
            else
            {
                switch (this.state)
                {
                    case States.notStarted:
                        // Queued parameters are parsed first, so a SetTime or Simulation request
                        // that arrives between cycles takes effect in this one.
                        this.pauseRequest = false;
                        this.checkNewParameter();
                        this.state = States.simulation;
                        if (this.devDataChanged)
                        {
                            // updateList replaces dynVars, so values read earlier and
                            // HartDeviceState are discarded and rebuilt from the new data.
                            this.devData.Merge(newDevData);
                            this.updateList();
                            this.devDataChanged = false;
                            firstStart = true; //if a new parameter set is written to the device
                        }
                        // On a first start the flags are read without writing. With a pending
                        // simulation change they are written first, and otherwise the cycle goes
                        // straight to the upload. For example, a Simulation request after the
                        // first cycle goes through simulation, changeSimuVal, changeSimuMwFlag and
                        // then standardParameter.
                        if (firstStart)
                        {
                            firstStart = false;
                            this.StateInitialized = false;
                            this.state = States.changeSimuMwFlag;
                        }
                        else
                        {
                            if (simulationChanged) this.state = States.simulation;
                            else               this.state = States.standardParameter;
                        }
                        break;
                    case States.standardParameter:
                        // The upload list is rebuilt every cycle, so index references are resolved
                        // against the current devData. Each key gets the item's CommIndex, the
                        // transaction number, an escape flag that is true when Escape is 1, and
                        // the resolved VVO index.
                        this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        this.items = this.getUploadItemList();
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            upDownloadItem it = items[i] as upDownloadItem;
                            // The cast holds because getUploadItemList adds only items whose
                            // transaction is a VvoTransaction.
                            VvoTransaction vvoTransaction = it.LinkedTransaction as VvoTransaction;
                            this.comm.AddParameter(it.CommIndex, vvoTransaction.Number, vvoTransaction.Escape == 1, it.VvoIndex);
                        }
                        this.state = States.waitingStandardParameter;
                        break;

                    case States.waitingStandardParameter:
                        // Until PollAsync returns true the state stays the same, and the next
                        // doJob call polls again.
                        if (comm.PollAsync())
                        {
                            this.commStatus = this.comm.GetCommStatus();
                            // A partial result (VVOErrorCode) is accepted. Each item then takes over
                            // whatever the packet returned for it.
                            if ((this.commStatus == (int)NetCommWrapper.VVOCommState.OK) || (this.commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode))
                            {
                                for (int i = 0; i < this.items.Count; i++)
                                {
                                    upDownloadItem it = items[i] as upDownloadItem;

                                    // Each item takes its value out of the packet and writes it
                                    // into the variable of the same name in dynVars.
                                    it.SetVariables(comm, dynVars, context, dictionary, parList);
                                }
                                this.Success = true;
                                this.StateInitialized = false;
                                // setTimeRequest decides whether the clock is written before it is
                                // read back.
                                if (!setTimeRequest) this.state = States.dateTimeInfos;
                                else                 this.state = States.setTime;
                            }
                            else
                            {
                                // A status of 7, for example, gives an error text of "E7", a line
                                // break and the packet's error text. The state becomes done, so
                                // the next call sets jobDone.
                                this.lastError = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
                                this.Success = false;
                                this.state = States.done;
                            }

                        }
                        break;

                    case States.setTime:
                        // Each clock step advances only when its helper returns true. Clearing
                        // StateInitialized makes the following helper build its own packet.
                        if (SetTime())
                        {
                            this.state = States.setTimeAction;
                            this.StateInitialized = false;
                        }
                        break;

                    case States.setTimeAction:
                        if (SetTimeAction())
                        {
                            this.state = States.waitingTimeAction;
                            this.StateInitialized = false;
                        }
                        break;


                    case States.waitingTimeAction:
                        // This returns at once when no clock write was requested.
                        if (WaitingTimeAction())
                        {
                            this.state = States.dateTimeInfos;
                            this.StateInitialized = false;
                        }
                        break;

                    case States.dateTimeInfos:
                        // On success the cycle continues with the HART status. On failure
                        // SetErrorStat has already set done, which this case then leaves as it is.
                        if (DateTimeInfos())
                        {
                            this.state = States.HartCmd0;
                            this.StateInitialized = false;
                        }
                        break;

                    case States.HartCmd0:
                        // Command 0 is sent only when the parent bus type is HART. Other buses end
                        // the cycle after the date and time.
                        if (this.commServer.GetBusTypeParent() == "HART")
                        {
                            this.commHart = this.commServer.NewHartCommunication(0);
                            this.state = States.waitingHartCmd0;
                            // The first cycle adds the HartDeviceState variable to dynVars, later
                            // cycles find it by name. The value is written to the variable that
                            // GetVariable returns.
                            this.state = States.waitingHartCmd0;
                        }
                        else
                        {
                            this.state = States.done;
                        }
                        break;

                    case States.waitingHartCmd0:
                        if (this.commHart.PollAsync())
                        {
                            this.commStatus = this.commHart.GetCommStatus();
                            // Both OK and VVOErrorCode count as an answer here, the same as in the
                            // standard upload.
                            if ((this.commStatus == (int)NetCommWrapper.VVOCommState.OK) || (this.commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode))
                            {
                                if (this.dynVars.GetVariable("HartDeviceState") == null)
                                    this.dynVars.Variables.Add(new InstanceVariable("HartDeviceState", InstanceVariables.InstanceDataTypes.Ascii));
                                InstanceVariable v = this.dynVars.GetVariable("HartDeviceState");
                                v.ValueStr = this.commHart.GetDeviceStatus().ToString();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                this.state = States.done;
                            }
                            else
                            {
                                // This uses the same error text layout as the standard upload, but
                                // read from the HART transaction.
                                this.lastError = "E" + this.commHart.GetCommStatus().ToString() + "\n" + this.commHart.GetErrorText();
                                this.Success = false;
                                this.state = States.done;
                            }
                        }
                        break;

                    case States.simulation:
                        // With a pending change, CommSimulation is called until it finishes, first
                        // building and then polling. The flag is then cleared so that the values
                        // can follow in changeSimuVal.
                        if (simulationChanged)
                        {
                            if (this.CommSimulation())
                            {
                                simulationChanged = false;
                                this.state = States.changeSimuVal;
                                this.StateInitialized = false;
                            }
                        }
                        else
                        {
                        // Without a pending change the write is skipped, but the flags are still
                        // read before the upload.
                        this.StateInitialized = false;
                            if (simulationMwFlag)  this.state = States.changeSimuMwFlag;
                            else this.state = States.standardParameter;
                        }
                        break;

                    case States.changeSimuVal:
                        // After the values are written, the flags are read back before the upload.
                        if (this.ChangeSimuVal())
                        {
                            this.StateInitialized = false;
                            if (simulationMwFlag)  this.state = States.changeSimuMwFlag;
                            else this.state = States.standardParameter;
                        }
                        break;

                    case States.changeSimuMwFlag:
                        // After the flags are read, the cycle continues with the standard upload.
                        if (this.ChangeSimuMwFlag())
                        {
                            this.StateInitialized = false;
                            this.state = States.standardParameter;
                        }
                        break;

                    case States.done:
                        // Reports 100 percent progress and marks the job finished. The state stays
                        // done until restart moves it back.
                        this.progress = new ProgressInfo(this.jobType, "", 100, false);
                        this.jobDone = true;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only a finished job is reset to notStarted, so a job in the middle of a cycle keeps its
        /// step.
        /// </summary>
        protected override void restart()
        {
            if (this.state == States.done)
            {
                this.pauseRequest = false;
                this.state = States.notStarted;
            }
        }

        public override void Release()
        {
            // Releases the current packet without setting the field to null.
            if (this.comm != null) this.comm.Release();
        }

        /// <summary>
        /// Builds the DynValues XML for the UI. With commStatus at or below VVOErrorCode every value is
        /// reported. Otherwise every entry is marked unavailable with status 128 and commError="1".
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // dtmIdp and dtmMethodArgument supply the device state texts and the peak time texts.
            ProTracFunctions dtmIdp = new ProTracFunctions();
            DtmMethodArgument dtmMethodArgument = new DtmMethodArgument(this.devData,this.context,this.dictionary);

            XmlDocument dynVals = new XmlDocument();
            dynVals.LoadXml("<DynValues simulation=\"0\" commError=\"0\"/>");
            CsrDynValues specificData = new CsrDynValues();
            specificData.Status = "0";
            // The time attribute holds DateTime.Now in 100-nanosecond ticks.
            dynVals.DocumentElement.SetAttribute("time", DateTime.Now.Ticks.ToString());

            if (this.commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
            {
                // status becomes the root simulation attribute. It turns to "1" as soon as any
                // DynVar's device flag is "1".
                string status = "0";

                // posUv is the element that new nodes are appended to. It is reset to the root for
                // each DynVar and moved to SB_001 while SB_001's children are copied.
                XmlElement newUv=null;
                XmlElement posUv= dynVals.DocumentElement;

                // namur collects the NamurState value during the loop. It is applied to
                // DeviceState after the loop, because NamurState may come after DeviceState in the
                // list.
                string namur = "";

                // Walks the root children in dynVarList order: SB_001 first, then the DynVars in
                // parameter order.
                foreach (XmlNode n in this.dynVarList.SelectNodes("DynValues/*"))
                {
                    if (n.Name == "DynVar")
                    {
                        posUv = (XmlElement)dynVals.SelectSingleNode("DynValues");
                        InstanceVariable actVariable = this.dynVars.GetVariable(n.Attributes.GetNamedItem("name").Value);
                        XmlElement newVar = dynVals.CreateElement("DynVal");

                        // The list attributes name, transaction, unitCode, unitStr and formatInfo
                        // are copied before the value attributes are added.
                        foreach (XmlAttribute att in n.Attributes) newVar.SetAttribute(att.Name, att.Value);

                        newVar.SetAttribute("valueStr", actVariable.ValueStr);
                         
                        // DeviceState first gets a text built from its numeric value without the
                        // NAMUR state. That text is replaced after the loop.
                        if (n.Attributes.GetNamedItem("name").Value == "DeviceState")
                        {
                            double stateId = this.dynVars.GetVariable(n.Attributes.GetNamedItem("name").Value).ValueDbl;   
                            newVar.SetAttribute("valueStrFm", dtmIdp.GetStatusId(dtmMethodArgument,stateId.ToString(), ""));
                            newUv = newVar;
                        }
                        else
                        if (n.Attributes.GetNamedItem("name").Value == "NamurState")
                        {
                            namur = newVar.Attributes.GetNamedItem("valueStr").Value;
                        }
                        else
                        if (n.Attributes.GetNamedItem("name").Value == "RelayOut")
                        {
                            // RelayOut shows one of two dictionary texts, chosen by whether
                            // ValueStr is "1", but only when ParameterStatus is 0, and "---"
                            // otherwise.
                            if (actVariable.ParameterStatus == 0)
                            {
                                if (actVariable.ValueStr == "1")  newVar.SetAttribute("valueStrFm", dictionary.Text("31310"));
                                else                              newVar.SetAttribute("valueStrFm", dictionary.Text("31164"));
                            }
                            else
                            {
                                newVar.SetAttribute("valueStrFm", "---");
                            }
                        }
                        else
                        if ((n.Attributes.GetNamedItem("name").Value == "PeakTempValMinTime") ||
                            (n.Attributes.GetNamedItem("name").Value == "PeakTempValMaxTime") ||
                            (n.Attributes.GetNamedItem("name").Value == "PeakMeasValMinTime") ||
                            (n.Attributes.GetNamedItem("name").Value == "PeakMeasValMaxTime"))
                        {
                            // The peak time texts come from devData's variable of the same name,
                            // not from dynVars.
                            if (actVariable.ParameterStatus == 0)
                            {
                                newVar.SetAttribute("valueStrFm", dtmIdp.PeakValTimeStr(
                                                this.devData.GetVariable(n.Attributes.GetNamedItem("name").Value).ValueStr));
                            }
                            else
                            {
                                newVar.SetAttribute("valueStrFm", "---");
                            }
                        }
                        else
                        if ((actVariable.ParameterStatus == 0) || (actVariable.ParameterStatus == 29) || 
                            ((n.Attributes.GetNamedItem("name").Value == "Current") && (actVariable.ParameterStatus < 128)))
                        {
                            // This branch is reached for other variables when ParameterStatus is 0
                            // or 29, or for Current when it is below 128. Current with status 64
                            // still gets a value, for example, while any other variable with 64
                            // gets "---".
                            if (n.Attributes.GetNamedItem("formatInfo").Value != "")
                            {
                                // updateList writes formatInfo as a non-negative integer or as an
                                // empty string, and the empty case shows ValueStr unchanged.
                                int formatInfo = Int32.Parse(n.Attributes.GetNamedItem("formatInfo").Value);
                                double phyValue = this.dynVars.GetVariable(n.Attributes.GetNamedItem("name").Value).ValueDbl;
                               
                                newVar.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(phyValue, formatInfo));
                            }
                            else
                            {
                                newVar.SetAttribute("valueStrFm", actVariable.ValueStr);
                            }
                        }
                        else
                        {
                            newVar.SetAttribute("valueStrFm", "---");
                        }

                        // status and parameterStatus are written as their integer values.
                        newVar.SetAttribute("status", ((int)actVariable.Status).ToString());
                        newVar.SetAttribute("parameterStatus", actVariable.ParameterStatus.ToString());

                        // dynVarSimuList is built from the same dynamic parameters, a superset of
                        // the DynVars here, so the lookup finds an entry. The simulation attribute
                        // exists only after ChangeSimuMwFlag has run. Any flag present, even "0",
                        // sets ReleaseActionRequired unless a release has already been queued.
                        XmlNode simuInfo = this.dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"" + n.Attributes.GetNamedItem("name").Value + "\"]");
                        if (simuInfo != null)
                        {
                            if (simuInfo.Attributes.GetNamedItem("simulation") != null)
                            {
                                String simuStatus = simuInfo.Attributes.GetNamedItem("simulation").Value;
                                newVar.SetAttribute("simulation", simuStatus);
                                if (simuStatus == "1") status = simuStatus;
                                if (!releaseRequestFlag) this.ReleaseActionRequired = true;
                            }
                        }
                        else
                        {
                            newVar.SetAttribute("simulation", "0");
                        }

                        posUv.AppendChild(newVar);
                    }
                    else
                    if (n.Name == "SB_001")
                    {
                        // SB_001 is appended empty, and then its children, SystemTime and
                        // SystemTimeDifference, are copied attribute by attribute. posUv points
                        // into SB_001 until the next DynVar resets it.
                        newUv = dynVals.CreateElement(n.Name);
                        posUv.AppendChild(newUv);
                        posUv = (XmlElement)dynVals.SelectSingleNode("DynValues/SB_001");

                        foreach (XmlNode n1 in this.dynVarList.SelectNodes("DynValues/SB_001/*"))
                        {
                            newUv = dynVals.CreateElement(n1.Name);
                            foreach (XmlAttribute att in n1.Attributes) newUv.SetAttribute(att.Name, att.Value);
                            posUv.AppendChild(newUv);
                        }
                    }
                }
                dynVals.DocumentElement.SetAttribute("simulation", status);
                
                // This is the final DeviceState text, now with the NAMUR state collected in the
                // loop.
                XmlElement ds = (XmlElement)dynVals.SelectSingleNode("DynValues//DynVal[@name=\"DeviceState\"]");
                if (ds != null)
                {
                    string deviceStateText = dtmIdp.GetStatusId(dtmMethodArgument, ds.GetAttribute("valueStr") ,namur);
                    ds.SetAttribute("valueStrFm", deviceStateText);
                }

                specificData.XmlData = dynVals.InnerXml;
                res.SpecificData = specificData;
            }
            else
            {
                // In the error report, every root child of dynVarList becomes a DynVal with an
                // empty value, "---" and 128 for both statuses. SB_001 is included and yields a
                // DynVal that carries its enabled attribute, and the report's Status is set to
                // commStatus.
                res.ErrInfo =  new CsrErrorInfo(this.commStatus.ToString(), this.lastError);
                dynVals.DocumentElement.SetAttribute("commError", "1"); 
                
                XmlElement posUv = dynVals.DocumentElement;

                foreach (XmlNode n in this.dynVarList.SelectNodes("DynValues/*"))
                {
                    XmlElement newVar = dynVals.CreateElement("DynVal");
                    foreach (XmlAttribute att in n.Attributes) newVar.SetAttribute(att.Name, att.Value);

                    newVar.SetAttribute("valueStr", "");
                    newVar.SetAttribute("valueStrFm", "---");
                    newVar.SetAttribute("status", "128");
                    newVar.SetAttribute("parameterStatus", "128");

                    posUv.AppendChild(newVar);
                
                }

                specificData.XmlData = dynVals.InnerXml;
                specificData.Status = this.commStatus.ToString();
                res.SpecificData = specificData;
            }
        }

        private void updateList()
        {
            // A new dynVars is created on every rebuild, so all read values start empty again.
            this.dynVars = new InstanceVariables(true);

            this.dynVarList = new XmlDocument();
            this.dynVarList.LoadXml("<DynValues/>");

            // SB_001 is appended first, so GetSpecificData meets it before any DynVar. Its entries
            // hold placeholders until DateTimeInfos fills them.
            XmlElement sb = this.dynVarList.CreateElement("SB_001");
            sb.SetAttribute("enabled", "1");
            this.dynVarList.DocumentElement.AppendChild(sb);

            XmlElement dvList = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001");

            XmlElement newVar = this.dynVarList.CreateElement("SystemTime");
            newVar.SetAttribute("valueStr", "");
            newVar.SetAttribute("valueStrFm", "---");
            newVar.SetAttribute("status", "");
            dvList.AppendChild(newVar);

            newVar = this.dynVarList.CreateElement("SystemTimeDifference");
            newVar.SetAttribute("valueStr", "0");
            newVar.SetAttribute("valueStrFm", "---");
            newVar.SetAttribute("status", "");
            newVar.SetAttribute("timeUploadCount", "123");
            newVar.SetAttribute("timeFormat", "0");
            dvList.AppendChild(newVar);

            foreach (Parameter par in this.parList.Items)
            {
                // A DynVar is listed only when the parameter is Dynamic and its Enabled property,
                // evaluated against devData with a default of true, holds.
                if (((bool)par.GetPropertyValue("Dynamic", false)))
                {
                    if (((bool)par.GetPropertyValue("Enabled", context, this.devData, this.dictionary, "", 0, true)))
                    {
                        newVar = this.dynVarList.CreateElement("DynVar");
                        newVar.SetAttribute("name", par.Name);
                        newVar.SetAttribute("transaction", par.TransactionName);

                        // A unitCode of 0, the default, takes the unit text from the Unit
                        // property. Any other code is looked up in the unit table selected by the
                        // type data and the device type id.
                        int unitCode = (int)par.GetPropertyValue("UnitCode", context, this.devData, null, "", 0, 0);
                        newVar.SetAttribute("unitCode", unitCode.ToString());
                        string unitSt;
                        if (unitCode == 00) unitSt = (string)par.GetPropertyValue("Unit", context, this.devData, null, "", 0, "");
                        else unitSt = DtmLibrary.DtmMethodsBase.UnitString(unitCode, context.TypeData.UnitTableSelection, context.DeviceTypeId.ToString());
                        newVar.SetAttribute("unitStr", unitSt);

                        // A formatInfo of -1, meaning none was given, is derived from the unit
                        // code. If the result is still negative, an empty formatInfo is written,
                        // and GetSpecificData then shows the raw string.
                        int formatInfo = (int)par.GetPropertyValue("FormatInfo", context, this.devData, null, "", 0, -1);

                        ProTracFunctions dpf = new ProTracFunctions();
                        if (formatInfo == -1) formatInfo = dpf.FormatInfo(unitCode);

                        if (formatInfo >= 0) newVar.SetAttribute("formatInfo", formatInfo.ToString());
                        else newVar.SetAttribute("formatInfo", "");

                        this.dynVarList.DocumentElement.AppendChild(newVar);
                        // Adding the variable in the same branch keeps dynVars matched to the
                        // listed DynVars by name.
                        this.dynVars.Variables.Add(new InstanceVariable(par.Name, par.DtmDataType));
                    }
                }
            }

            // The simulation list takes every Dynamic parameter, whether enabled or not.
            this.dynVarSimuList = new XmlDocument();
            this.dynVarSimuList.LoadXml("<DynValuesSimu/>");
            foreach (Parameter par in this.parList.Items)
            {
                if (((bool)par.GetPropertyValue("Dynamic", false)))
                {
                    newVar = this.dynVarSimuList.CreateElement("DynVar");
                    newVar.SetAttribute("name", par.Name);
                    newVar.SetAttribute("formatInfo", "0");
                    this.dynVarSimuList.DocumentElement.AppendChild(newVar);
                }
            }
        }

        /// <summary>
        /// Builds one download packet with seven keys: six clock fields of transaction 68 at
        /// indexes 4,0 to 4,5, and the calendar format in transaction 34. With newTimeDifference at
        /// -3600 and the PC at 12:00:00, for example, 11:00:00 is written. The step returns true
        /// once the poll completes, without checking the status.
        /// </summary>
        private bool SetTime()
        {
            if (!this.StateInitialized)
            {
                DateTime actTime = DateTime.Now.AddSeconds(newTimeDifference);

                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, 68, true, IndexBytes("4,0"));
                comm.SetData(1, actTime.Year.ToString());
                comm.AddParameter(2, 68, true, IndexBytes("4,1"));
                comm.SetData(2, actTime.Month.ToString());
                comm.AddParameter(3, 68, true, IndexBytes("4,2"));
                comm.SetData(3, actTime.Day.ToString());
                comm.AddParameter(4, 68, true, IndexBytes("4,3"));
                comm.SetData(4, actTime.Hour.ToString());
                comm.AddParameter(5, 68, true, IndexBytes("4,4"));
                comm.SetData(5, actTime.Minute.ToString());
                comm.AddParameter(6, 68, true, IndexBytes("4,5"));
                comm.SetData(6, actTime.Second.ToString());
                comm.AddParameter(7, 34, true, IndexBytes("3"));    //Calendar format (0 or 1)
                comm.SetData(7, newTimeFormat.ToString());

                if (ad != null)
                {
                    // Listeners are told the TimeFormat value being written, before the packet
                    // completes.
                    ad(this, "TimeFormat", newTimeFormat.ToString(), false);
                }
                this.StateInitialized = true;
            }
            else
            {
                if (comm.PollAsync()) return true;
            }
            return false;
        }

        /// <summary>
        /// Writes 1 to the action parameter at transaction 20, index 14. The step is complete as
        /// soon as the poll finishes.
        /// </summary>
        private bool SetTimeAction()
        {
            if (!this.StateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, 20, true, IndexBytes("14"));
                //COMM_ActionSet                  _ACSV                           //Action: Set date & time
                comm.SetData(1, 1);

                this.StateInitialized = true;
            }
            else
            {
                if (comm.PollAsync()) return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the same action parameter back. A value of 0 means the device has finished, so
        /// newTimeUploadRequired is set for the next DateTimeInfos to read the new clock. Any other
        /// value clears StateInitialized, so the next call builds and sends a fresh read, and this
        /// repeats until 0 comes back.
        /// </summary>
        private bool WaitingTimeAction()
        {
            if (!this.setTimeRequest) return true;
            if (!this.StateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, 20, true, IndexBytes("14")); //COMM_ActionDone
                this.StateInitialized = true;
            }
            else
            {
                if (comm.PollAsync())
                {
                    this.commStatus = this.comm.GetCommStatus();
                    if ((this.commStatus == (int)NetCommWrapper.VVOCommState.OK))
                    {
                        if (comm.GetDataInt(1) == 0)  //COMM_ActionDone                 _DONE                       0xECA1
                        {
                            newTimeUploadRequired = true;
                            setTimeRequest = false;
                            return true;
                        }
                        else
                        {
                            this.StateInitialized = false; //wait until command is performed
                        }
                        return false;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// When newTimeUploadRequired is false, the packet carries no parameters but is still sent
        /// and polled, and the time is then estimated from the stored difference.
        /// </summary>
        private bool DateTimeInfos()
        {
            if (!this.StateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                if (this.newTimeUploadRequired)
                {
                    //                COMM_DateTime_Hour              _DayTimeCommon_0             0x00 00   4            10
                    comm.AddParameter(1, 68, true, IndexBytes("0,0"));
                    //                COMM_DateTime_Day               _DayTimeCommon_1              0x00 01   4            10
                    comm.AddParameter(2, 68, true, IndexBytes("0,1"));
                    //                COMM_DateTime_Min               _DayTimeCommon_2            0x00 02   4            10
                    comm.AddParameter(3, 68, true, IndexBytes("0,2"));
                    //                COMM_InfoWindow_DateFormat      _DayTimeCommon_3            0x00 03   4            10 
                    comm.AddParameter(4, 68, true, IndexBytes("0,3"));
                    //                COMM_DateTime_Sec               _DayTimeCommon_4      0x00 04   4            10
                    comm.AddParameter(5, 68, true, IndexBytes("0,4"));
                    //                COMM_DateTime_Year              _DayTimeCommon_5         0x00 05   4            10
                    comm.AddParameter(6, 68, true, IndexBytes("0,5"));
                    //COMM_InfoWindow_DateFormat                    _Format                                    0x0E

                    comm.AddParameter(7, 34, true, IndexBytes("3"));
                }
                this.StateInitialized = true;
                return false;           //wait until command is performed
            }
            else
            {
                if (comm.PollAsync())
                {
                    this.commStatus = this.comm.GetCommStatus();
                    if ((this.commStatus == (int)NetCommWrapper.VVOCommState.OK))
                    {

                        XmlElement newVar = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SystemTime");
                        DateTime deviceTime = new DateTime();
                        if (this.newTimeUploadRequired)
                        {
                            try
                            {
                                // The DateTime constructor takes year, month, day, hour, minute
                                // and second, so keys 1 to 6 are read in that order. An invalid
                                // combination, such as month 0, throws and falls back to a fixed
                                // date.
                                deviceTime = new DateTime(comm.GetDataInt(1), comm.GetDataInt(2), comm.GetDataInt(3), comm.GetDataInt(4), comm.GetDataInt(5), comm.GetDataInt(6));
                            }
                            catch
                            {
                                deviceTime = new DateTime(2000, 1, 1, 0, 0, 0);
                            }
                            // The OLE automation dates differ in days, and multiplying by 86400
                            // gives seconds. A device at 10:00:30 and a PC at 10:00:00, for
                            // example, give 30.
                            actualTimeDifference = (deviceTime.ToOADate() - DateTime.Now.ToOADate()) * 24 * 3600;
                            timeUploadCount++;
                        }
                        else
                        {
                            // Without a fresh read, the device time is taken as the PC time plus
                            // the last measured difference.
                            deviceTime = DateTime.Now.AddSeconds(actualTimeDifference);
                        }
                        // valueStr holds the OLE automation date number, and valueStrFm holds the
                        // current culture's text form.
                        newVar.Attributes.GetNamedItem("valueStr").Value = deviceTime.ToOADate().ToString();
                        newVar.Attributes.GetNamedItem("valueStrFm").Value = deviceTime.ToString();

                        newVar = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SystemTimeDifference");
                        // The "0" format rounds to whole seconds, so 29.6 is written as "30".
                        newVar.Attributes.GetNamedItem("valueStr").Value = actualTimeDifference.ToString("0");
                        newVar.Attributes.GetNamedItem("valueStrFm").Value = actualTimeDifference.ToString("0");
                        newVar.Attributes.GetNamedItem("timeUploadCount").Value = timeUploadCount.ToString("0");

                        // A fresh read takes the time format from key 7. Otherwise it uses
                        // devData's TimeFormat.
                        if (this.newTimeUploadRequired)
                            newVar.Attributes.GetNamedItem("timeFormat").Value = comm.GetDataInt(7).ToString();
                        else
                            newVar.Attributes.GetNamedItem("timeFormat").Value = devData.GetVariable("TimeFormat").ValueStr;

                        this.newTimeUploadRequired = false;


                        return true;
                    }
                    else
                    {
                        // Returning false keeps doJob from overwriting the done state that
                        // SetErrorStat has set.
                        SetErrorStat();
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds an upload of five simulation flags from transaction 180 at indexes x,32, plus
        /// keys that depend on the bus. Once the packet completes, the results are written as
        /// simulation attributes into dynVarSimuList. Keys here start at 0.
        /// </summary>
        private bool ChangeSimuMwFlag()
        {
            if (!this.StateInitialized)
            {
                ZalvarenSubDeviceId.BusTypes powerSupply = (ZalvarenSubDeviceId.BusTypes)this.devData.GetVariable("PowerSupply").ValueInt;
                ZalvarenSubDeviceId zalvarenSubDeviceType = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                ZalvarenSubDeviceId.MeasuringTypes measType = zalvarenSubDeviceType.MeasType;

                int i = 0;

                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                comm.AddParameter(i, 180, true, IndexBytes("38,32"));
                //COMM_SimulationInfo_CountRateSimulationActive
                i++;

                comm.AddParameter(i, 180, true, IndexBytes("79,32"));
                //COMM_SimulationInfo_ProcessVariableSimulationActive
                i++;

                comm.AddParameter(i, 180, true, IndexBytes("34,32"));
                //COMM_SimulationInfo_AnalogInSimulationActive       
                i++;

                comm.AddParameter(i, 180, true, IndexBytes("35,32"));
                //COMM_SimulationInfo_DigitalInSimulationActive      
                i++;

                comm.AddParameter(i, 180, true, IndexBytes("32,32"));
                //COMM_SimulationInfo_RelayOutSimulationActive
                i++;

                // hart4L, hart2L2 and btCoaxial add the Current flag, pb adds three channel
                // structs of transaction 113, and btCanOpen adds nothing. On pb, for example, keys
                // 0 to 4 are the flags and keys 5, 6 and 7 are the channels.
                switch (powerSupply)
                {
                    case ZalvarenSubDeviceId.BusTypes.hart4L: //24/230V
                    case ZalvarenSubDeviceId.BusTypes.hart2L2:  //BT_24V
                    case ZalvarenSubDeviceId.BusTypes.btCoaxial:  //BT_24V
                        comm.AddParameter(i, 180, true, IndexBytes("31,32"));
                        //COMM_SimulationInfo_CurrentSimulationActive
                        i++;
                        break;

                    case ZalvarenSubDeviceId.BusTypes.pb:
                        //COMM_DapView_Value_Channel_1    _INT8           _CH1            0x00 71     33                3(4)
                        comm.AddParameter(i, 113, true, IndexBytes("1"));
                        i++;
                        //COMM_DapView_Value_Channel_2    _INT8           _CH2            0x00 72     33                3(4)
                        comm.AddParameter(i, 113, true, IndexBytes("2"));
                        i++;
                        //COMM_DapView_Value_Channel_3    _INT8           _DEVICEARRAY_3   0x00 73     33                3(4)
                        comm.AddParameter(i, 113, true, IndexBytes("3"));
                        break;

                    case ZalvarenSubDeviceId.BusTypes.btCanOpen:
                        break;
                }

                this.StateInitialized = true;
                return false;
            }
            else
            {
                if (comm.PollAsync())
                {
                    this.commStatus = this.comm.GetCommStatus();
                    // Any status up to VVOErrorCode counts as a usable answer.
                    if (this.commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                    {
                        XmlElement newVar = null;
                        ZalvarenSubDeviceId.BusTypes powerSupply = (ZalvarenSubDeviceId.BusTypes)this.devData.GetVariable("PowerSupply").ValueInt;
                        ZalvarenSubDeviceId zalvarenSubDeviceType = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                        ZalvarenSubDeviceId.MeasuringTypes measType = zalvarenSubDeviceType.MeasType;

                        int i = 0;

                        // The read order must match the build order: key 0 CountRate, 1
                        // ProcessValue, 2 AnalogIn, 3 shared by DigitalIn and DigitalInBool, 4
                        // RelayOut, then the bus keys from 5. Each result is used without a null
                        // check, so each of these names has to be a dynamic parameter in
                        // dynVarSimuList.
                        newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"CountRate\"]");
                        newVar.SetAttribute("simulation", comm.GetDataString(i));
                        i++;

                        newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"ProcessValue\"]");
                        newVar.SetAttribute("simulation", comm.GetDataString(i));
                        i++;

                        newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"AnalogIn\"]");
                        newVar.SetAttribute("simulation", comm.GetDataString(i));
                        i++;

                        newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"DigitalIn\"]");
                        newVar.SetAttribute("simulation", comm.GetDataString(i));

                        newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"DigitalInBool\"]");
                        newVar.SetAttribute("simulation", comm.GetDataString(i));
                        i++;

                        newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"RelayOut\"]");
                        newVar.SetAttribute("simulation", comm.GetDataString(i));
                        i++;

                        switch (powerSupply)
                        {
                            case ZalvarenSubDeviceId.BusTypes.hart4L: //24/230V
                            case ZalvarenSubDeviceId.BusTypes.hart2L2:  //BT_24V
                            case ZalvarenSubDeviceId.BusTypes.btCoaxial:  //BT_24V
                                newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"Current\"]");
                                newVar.SetAttribute("simulation", comm.GetDataString(i));
                                break;

                            case ZalvarenSubDeviceId.BusTypes.pb:
                                newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"PaFb1ChannelVal\"]");
                                // Field 2 of a channel struct is the enabled field that
                                // CommSimulation and ChangeSimuVal write.
                                newVar.SetAttribute("simulation", comm.GetStructDataString(i, 2));
                                i++;
                                newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"PaFb2ChannelVal\"]");
                                newVar.SetAttribute("simulation", comm.GetStructDataString(i, 2));
                                i++;
                                newVar = (XmlElement)dynVarSimuList.SelectSingleNode("DynValuesSimu//DynVar[@name=\"PaFb3ChannelVal\"]");
                                newVar.SetAttribute("simulation", comm.GetStructDataString(i, 2));
                                break;

                            case ZalvarenSubDeviceId.BusTypes.btCanOpen:
                                break;
                        }
                    }
                    else
                    {
                        // On an error the job ends. The step still returns true, because the poll
                        // has completed.
                        SetErrorStat();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds one upload item for each dynVars variable that has a parameter whose transaction
        /// is a VvoTransaction. A transaction with the index list const 3, a reference and an enum
        /// yields 3, the value resolved from devData, and 0.
        /// </summary>
        private ArrayList getUploadItemList()
        {
            int i = 0;
            ArrayList tmpItems = new ArrayList();

            foreach (InstanceVariable item in this.dynVars.Variables)
            {
                {
                    Parameter actPar = this.parList.Items.GetItemByName(item.ID);
                    if (actPar != null)
                    {
                        Transaction actTransaction = this.transactionsList.Items.GetItemByName(actPar.TransactionName);
                        if (actTransaction != null)
                        {
                            if (actTransaction is VvoTransaction)
                            {
                                VvoTransaction vvoTransaction = actTransaction as VvoTransaction;
                                int[] vvoRefs = new int[vvoTransaction.IndexList.Length]; //only ref fields --> the sequence list is necessary
                                for (int j = 0; j < vvoRefs.Length; j++)
                                {
                                    VvoIndex index = vvoTransaction.IndexList[j];
                                    // References are resolved against devData. Enum indexes use 0,
                                    // and any other index is taken as a constant.
                                    if (index is VvoIndexRef) vvoRefs[j] = (index as VvoIndexRef).GetData(null, devData);
                                    else
                                    if (index is VvoIndexEnum) vvoRefs[j] = 0;
                                    else vvoRefs[j] = (index as VvoIndexConst).IndexValue;
                                }
                                // The key counter grows only when an item is added, so the keys
                                // stay 0, 1, 2 and so on even when variables are skipped.
                                tmpItems.Add(new upDownloadItem(i, actTransaction, vvoRefs));
                                i++;
                            }
                        }
                    }
                }
            }
            return tmpItems;
        }

        /// <summary>
        /// Builds one Simu entry per listed DynVar, with enabled and value both 0. CommSimulation
        /// then writes every flag as off, and ChangeSimuVal writes nothing, because it takes only
        /// entries with enabled="1".
        /// </summary>
        private void switchOffSimu()
        {
            XmlElement newVar;
            XmlDocument newRequest = new XmlDocument();
            newRequest.LoadXml("<Simulation/>");

            foreach (XmlNode n in this.dynVarList.SelectNodes("DynValues/DynVar"))
            {
                newVar = newRequest.CreateElement("Simu");
                newVar.SetAttribute("enabled", "0");
                newVar.SetAttribute("name", n.Attributes.GetNamedItem("name").Value);
                newVar.SetAttribute("value", "0");
                newRequest.DocumentElement.AppendChild(newVar);
            }

            this.newSimulationXml = newRequest.OuterXml.ToString();
        }

        /// <summary>
        /// Writes the enable flag of each request entry in document order, with keys counted from
        /// 0. Names that match none of the cases add no key, and bus-specific names add one only on
        /// a matching bus.
        /// </summary>
        private bool CommSimulation()
        {
            if (!this.StateInitialized)
            {
                ZalvarenSubDeviceId.BusTypes powerSupply = (ZalvarenSubDeviceId.BusTypes)this.devData.GetVariable("PowerSupply").ValueInt;
                ZalvarenSubDeviceId zalvarenSubDeviceType = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                ZalvarenSubDeviceId.MeasuringTypes measType = zalvarenSubDeviceType.MeasType;

                XmlDocument CF_POC_SET_request = new XmlDocument();
                CF_POC_SET_request.LoadXml(this.newSimulationXml);

                int i = 0;
                bool simuEnabled = false;

                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                foreach (XmlElement simu in CF_POC_SET_request.SelectNodes("Simulation/*"))
                {
                    string enabled = simu.GetAttribute("enabled");
                    string newVal = simu.GetAttribute("value");
                    // simuEnabled becomes true if any entry is enabled. It is stored as
                    // releaseActionRequired at the end.
                    if (enabled == "1") simuEnabled = true;
                    if (simu.GetAttribute("name") == "CountRate")
                    {
                        //COMM_SimulationInfo_CountRateSimulationActive
                        comm.AddParameter(i, 180, true, IndexBytes("38,32"));
                        comm.SetData(i, enabled);
                        i++;
                    }

                    if (simu.GetAttribute("name") == "ProcessValue")
                    {
                        //SetSimulationVariableEnableProcessValue
                        comm.AddParameter(i, 180, true, IndexBytes("79,32"));
                        comm.SetData(i, enabled);
                        i++;
                    }

                    if (simu.GetAttribute("name") == "AnalogIn")
                    {
                        //SetSimulationVariableEnableAnalogIn
                        comm.AddParameter(i, 180, true, IndexBytes("34,32"));
                        comm.SetData(i, enabled);
                        i++;
                    }

                    if (simu.GetAttribute("name") == "DigitalIn")
                    {
                        //COMM_SimulationInfo_DigitalInSimulationActive
                        comm.AddParameter(i, 180, true, IndexBytes("35,32"));
                        comm.SetData(i, enabled);
                        i++;
                    }

                    if (simu.GetAttribute("name") == "RelayOut")
                    {
                        //COMM_SimulationInfo_RelayOutSimulationActive
                        comm.AddParameter(i, 180, true, IndexBytes("32,32"));
                        comm.SetData(i, enabled);
                        i++;
                    }

                    switch (powerSupply)
                    {
                        case ZalvarenSubDeviceId.BusTypes.hart4L: //24/230V
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:  //BT_24V
                        case ZalvarenSubDeviceId.BusTypes.btCoaxial:  //BT_24V

                            if (simu.GetAttribute("name") == "Current")
                            {

                                //COMM_SimulationInfo_CurrentSimulationActive
                                comm.AddParameter(i, 180, true, IndexBytes("31,32"));
                                comm.SetData(i, enabled);
                                i++;
                            }
                            break;

                        case ZalvarenSubDeviceId.BusTypes.pb:
                            // Each channel struct gets the constant formatInfo in field 0, the
                            // value in field 1 and the enabled flag in field 2.
                            string formatInfo = "72";

                            if (simu.GetAttribute("name") == "PaFb1ChannelVal")
                            {

                                //COMM_DapView_Value_Channel_1    _INT8           _CH1            0x00 71     33                3(4)
                                comm.AddParameter(i, 113, true, IndexBytes("1"));
                                comm.SetStructData(i, 0, formatInfo);
                                comm.SetStructData(i, 1, newVal);
                                comm.SetStructData(i, 2, enabled);
                                i++;
                            }

                            if (simu.GetAttribute("name") == "PaFb2ChannelVal")
                            {
                                //COMM_DapView_Value_Channel_2    _INT8           _CH2            0x00 72     33                3(4)
                                comm.AddParameter(i, 113, true, IndexBytes("2"));
                                comm.SetStructData(i, 0, formatInfo);
                                comm.SetStructData(i, 1, newVal);
                                comm.SetStructData(i, 2, enabled);
                                i++;
                            }

                            if (simu.GetAttribute("name") == "PaFb3ChannelVal")
                            {
                                //COMM_DapView_Value_Channel_3    _INT8           _DEVICEARRAY_3   0x00 73     33                3(4)
                                comm.AddParameter(i, 113, true, IndexBytes("3"));
                                comm.SetStructData(i, 0, formatInfo);
                                comm.SetStructData(i, 1, newVal);
                                comm.SetStructData(i, 2, enabled);
                                i++;
                            }
                            break;
                        case ZalvarenSubDeviceId.BusTypes.btCanOpen:
                            break;
                    }

                }
                this.releaseActionRequired = simuEnabled; 

                this.StateInitialized = true;
                return false;
            }
            else
            {
                if (comm.PollAsync())
                {
                    this.commStatus = this.comm.GetCommStatus();
                    // A status above VVOErrorCode ends the job. Any completed poll still returns
                    // true.
                    if (this.commStatus > (int)NetCommWrapper.VVOCommState.VVOErrorCode) SetErrorStat();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes values only for entries with enabled="1", mostly to transaction 27 with four-part
        /// indexes. If no entry is enabled, the packet is sent empty.
        /// </summary>
        private bool ChangeSimuVal()
        {
            if (!this.StateInitialized)
            {
                ZalvarenSubDeviceId.BusTypes powerSupply = (ZalvarenSubDeviceId.BusTypes)this.devData.GetVariable("PowerSupply").ValueInt;
                ZalvarenSubDeviceId zalvarenSubDeviceType = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
                ZalvarenSubDeviceId.MeasuringTypes measType = zalvarenSubDeviceType.MeasType;

                XmlDocument CF_POC_SET_request = new XmlDocument();
                CF_POC_SET_request.LoadXml(this.newSimulationXml);

                int i = 0;

                // One packet carries the values of all enabled entries; i counts their keys.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                foreach (XmlElement simu in CF_POC_SET_request.SelectNodes("Simulation/*"))
                {
                    if (simu.GetAttribute("enabled") == "1")
                    {
                        string enabled = simu.GetAttribute("enabled");
                        string newVal = simu.GetAttribute("value");
                        {
                            if (simu.GetAttribute("name") == "CountRate")
                            {
                                comm.AddParameter(i, 27, true, IndexBytes("0,240,1,2"));
                                comm.SetData(i, newVal);
                                i++;
                            }

                            if (simu.GetAttribute("name") == "ProcessValue")
                            {
                                // The second index part is devData's DeviceUnit, so a DeviceUnit
                                // of "5", for example, gives the index "16,5,1,2".
                                comm.AddParameter(i, 27, true, IndexBytes("16," + this.devData.Variables["DeviceUnit"].ValueStr + ",1,2"));
                                comm.SetData(i, newVal);
                                i++;
                            }

                            if (simu.GetAttribute("name") == "AnalogIn")
                            {
                                comm.AddParameter(i, 27, true, IndexBytes("0,39,2,1"));
                                comm.SetData(i, newVal);
                                i++;
                            }

                            if (simu.GetAttribute("name") == "DigitalIn")
                            {
                                ProTracFunctions dpf = new ProTracFunctions();
                                DtmMethodArgument dma = new DtmMethodArgument(this.devData, this.context, this.dictionary);
                                // The DigitalIn value goes to transaction 180 when digital input
                                // switching is used, and to transaction 178 otherwise.
                                if (dpf.IsDigitalInputSwitchingUsed(dma))
                                {
                                    comm.AddParameter(i, 180, true, IndexBytes("40,32"));
                                }
                                else
                                {
                                    comm.AddParameter(i, 178, true, IndexBytes("22,16"));    //storevalue an DT4
                                }
                                comm.SetData(i, newVal);
                                i++;
                            }

                            if (simu.GetAttribute("name") == "RelayOut")
                            {
                                comm.AddParameter(i, 180, true, IndexBytes("41,32"));
                                comm.SetData(i, newVal);
                                i++;
                            }


                            switch (powerSupply)
                            {
                                case ZalvarenSubDeviceId.BusTypes.hart4L: //24/230V
                                case ZalvarenSubDeviceId.BusTypes.hart2L2:  //BT_24V
                                case ZalvarenSubDeviceId.BusTypes.btCoaxial:  //BT_24V

                                    if (simu.GetAttribute("name") == "Current")
                                    {
                                        //SetSimulationCurrent
                                        comm.AddParameter(i, 27, true, IndexBytes("0,39,2,3"));
                                        comm.SetData(i, newVal);
                                        i++;
                                    }
                                    break;

                                case ZalvarenSubDeviceId.BusTypes.pb:
                                    // On pb the channel structs are written again with the value.
                                    // Their enabled field is "1" here, because only enabled
                                    // entries reach this point.
                                    string formatInfo = "72";

                                    if (simu.GetAttribute("name") == "PaFb1ChannelVal")
                                    {
                                        //COMM_DapView_Value_Channel_1    _INT8           _CH1            0x00 71     33                3(4)
                                        comm.AddParameter(i, 113, true, IndexBytes("1"));
                                        comm.SetStructData(i, 0, formatInfo);
                                        comm.SetStructData(i, 1, newVal);
                                        comm.SetStructData(i, 2, enabled);
                                        i++;
                                    }

                                    if (simu.GetAttribute("name") == "PaFb2ChannelVal")
                                    {
                                        //COMM_DapView_Value_Channel_2    _INT8           _CH2            0x00 72     33                3(4)
                                        comm.AddParameter(i, 113, true, IndexBytes("2"));
                                        comm.SetStructData(i, 0, formatInfo);
                                        comm.SetStructData(i, 1, newVal);
                                        comm.SetStructData(i, 2, enabled);
                                        i++;
                                    }

                                    if (simu.GetAttribute("name") == "PaFb3ChannelVal")
                                    {
                                        //COMM_DapView_Value_Channel_3    _INT8           _DEVICEARRAY_3   0x00 73     33                3(4)
                                        comm.AddParameter(i, 113, true, IndexBytes("3"));
                                        comm.SetStructData(i, 0, formatInfo);
                                        comm.SetStructData(i, 1, newVal);
                                        comm.SetStructData(i, 2, enabled);
                                        i++;
                                    }
                                    break;
                                case ZalvarenSubDeviceId.BusTypes.btCanOpen:
                                    break;
                            }
                        }
                    }
                }
                this.StateInitialized = true;
                return false;
            }
            else
            {
                if (comm.PollAsync())
                {
                    this.commStatus = this.comm.GetCommStatus();
                    if (this.commStatus > (int)NetCommWrapper.VVOCommState.VVOErrorCode) SetErrorStat();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void checkNewParameter()
        {

            // An empty queue returns without taking the lock.
            if (this.newJobParameterXml.Count == 0) return;

            ArrayList tmpNewJobParameterXml = new ArrayList();
            // The queue is copied and cleared under the lock, and the entries are parsed outside
            // it.
            lock (this)
            {
                tmpNewJobParameterXml = (ArrayList)this.newJobParameterXml.Clone();
                this.newJobParameterXml.Clear();
            }
            
            for (int i = 0; i < tmpNewJobParameterXml.Count; i++)
            {
                XmlDocument parameterDocument = new XmlDocument();
                parameterDocument.LoadXml((string)tmpNewJobParameterXml[i]);
                if (parameterDocument.DocumentElement != null)
                {
                    // A SetTime entry stores the difference in seconds and the calendar format;
                    // with several of them, the last one wins. A Simulation entry only raises the
                    // flag, because its content was already stored in newSimulationXml. Other root
                    // names are ignored.
                    if (parameterDocument.DocumentElement.Name == "SetTime")
                    {
                        this.setTimeRequest = true;
                        this.newTimeDifference = DtmMethodsBase.DoubleParse(parameterDocument.DocumentElement.GetAttribute("difference"));
                        this.newTimeFormat = DtmMethodsBase.IntParse(parameterDocument.DocumentElement.GetAttribute("format"));
                    }

                    if (parameterDocument.DocumentElement.Name == "Simulation")
                    {
                        this.simulationChanged = true;
                    }
                }
            }
        }

       
        /// <summary>
        /// Returns "0." followed by as many zeros as the formatInfo derived from mehX. A formatInfo
        /// of 3 gives "0.000", and 0 or a negative value gives "0.".
        /// </summary>
        public string FmtBar_to_ListIdx(int mehX, int dzpBar)
        {
            ProTracFunctions dpf = new ProTracFunctions();
            int formatInfo = dpf.FormatInfo(mehX);

            string idx = "0.";
            for (int i = 0; i < formatInfo; i++) idx += "0";

            return idx;
        }



        /// <summary>
        /// Ends the job as failed and leaves lastError as it was before.
        /// </summary>
        private void SetErrorStat()
        {
            this.state = States.done;
            this.Success = false;
            this.jobDone = true;
        }

    }
}
