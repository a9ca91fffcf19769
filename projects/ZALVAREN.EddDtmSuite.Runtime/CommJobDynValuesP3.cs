/*
 * Polls a device through its communication server for the current values of every visible dynamic
 * parameter and keeps them in an XML document: a DynValues root with one DynVal per parameter,
 * plus an SB_001 block for the device clock. GetSpecificData formats that document and returns it.
 * doJob runs a state machine that is re-entered on each call: it applies queued job parameters,
 * may write simulation settings and read their ranges, may send HART command 0 for the device
 * state on HART buses, uploads the active parameters' G3 transactions, then reads and optionally
 * sets the device clock. The comm and commHart fields hold the one outstanding packet, and
 * stateInitialized tells each two-phase helper whether its request was already built. updateList
 * rebuilds the document whenever device data or diagnosis options change, carrying simulation
 * settings over from the previous document.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Job of type dynamicValues; doJob sets the shared job flags jobDone, Success, lastError and
    /// progress that report the outcome of each run.
    /// </summary>
    public class CommJobDynValuesP3:CommJob
    {
        /// <summary>
        /// Written into a DynVal's status attribute once its value has been read successfully,
        /// either by SetVariable or by the HART command 0 step.
        /// </summary>
        private const string statusOnline="3";
        /// <summary>
        /// Initial status of every freshly built element, and the status SetVariable writes after a
        /// read whose parameter status is non-zero.
        /// </summary>
        private const string statusDefault="1";


		#region Vvo3IndexNo 

		/// <summary>
		/// Parameter indices used by setTime and getTime for the device clock: TimeFormat holds the
		/// format selector (value 1 makes both methods use 12-hour hours with a meridiem flag),
		/// Time the date-time struct, and TimeSet the write trigger. The constructor picks one
		/// subclass per device family.
		/// </summary>
		abstract class Vvo3IndexNo 
		{
			public int TimeFormat;
			public int Time;
			public int TimeSet;
		}


		/// <summary>
		/// Index set chosen when P3Functions.IsPuls matches the device type and IsFlex did not.
		/// </summary>
		class Vvo3IndexNoPuls:Vvo3IndexNo 
		{
			public Vvo3IndexNoPuls()
			{ 
				this.Time=234;
				this.TimeFormat=235;
				this.TimeSet=236;
			}
		}


		/// <summary>
		/// Index set chosen first when P3Functions.IsFlex matches; it holds the same numbers as the
		/// Fmcw set.
		/// </summary>
		class Vvo3IndexNoFlex:Vvo3IndexNo 
		{
			public Vvo3IndexNoFlex()
			{ 
				this.Time=148;
				this.TimeFormat=150;
				this.TimeSet=149;
			}
		}

		/// <summary>
		/// Fallback index set for any device type that none of the Flex, Puls or Fmcw checks match.
		/// </summary>
		class Vvo3IndexNoBar:Vvo3IndexNo 
		{
			public Vvo3IndexNoBar()
			{ 
				this.Time=134;
				this.TimeFormat=136;
				this.TimeSet=135;
			}
		}

		/// <summary>
		/// Index set for devices matched by IsFmcw; its values equal those of Vvo3IndexNoFlex.
		/// </summary>
		class Vvo3IndexNoFmcw : Vvo3IndexNo
		{
			public Vvo3IndexNoFmcw()
			{
				this.Time = 148;
				this.TimeFormat = 150;
				this.TimeSet = 149;
			}
		}
		#endregion

        #region State

        /// <summary>
        /// Job steps. doJob keeps looping while a step sets anotherState; a step that is waiting on
        /// a packet returns, and the next doJob call polls it again.
        /// </summary>
        private enum States
        {
            notStarted = 0,
            standardParameter = 1,
            waitingStandardParameter = 2,
            HartCmd0 = 3,
            waitingHartCmd0 =4,
            simulationSet = 5,
            simulationRanges = 6, 
            simulationGet = 7, 
            setTime = 8,
            getTime = 9,
            done = 10,
        };

        /// <summary>
        /// Current step; restart moves it from done back to notStarted.
        /// </summary>
        private States state;
        /// <summary>
        /// False means the current two-phase helper (setTime, getTime, CommSimulationSet,
        /// SimulationRanges, CommSimulationGet) must build and send its packet; true means it is
        /// waiting for that packet. doJob sets it to false on every transition into one of those
        /// steps.
        /// </summary>
        private bool stateInitialized;
        /// <summary>
        /// Last communication status. doJob and GetSpecificData treat 0 and 1 as success, while
        /// getTime and SimulationRanges accept only 0.
        /// </summary>
        private int commStatus;

        #endregion

        // Structure of response data
        private XmlDocument dynVarList;
        /// <summary>
        /// upDownloadItemP3 entries of the pending upload. Their CommIndex values match the slots
        /// added to comm, so waitingStandardParameter can read each answer back.
        /// </summary>
        private ArrayList items;

        // Instance data
        private InstanceVariables devData;
        /// <summary>
        /// Snapshot taken by NewDevData and merged into devData at the next standardParameter step,
        /// so instance changes take effect between uploads.
        /// </summary>
        private InstanceVariables newDevData;
        private Parameters parList;
        private Transactions transactionsList;

        
        /// <summary>
        /// The single outstanding G3 packet; each request step replaces it and the following
        /// waiting step polls it.
        /// </summary>
        private CommPacket comm;
        /// <summary>
        /// HART command 0 request, used only when the device state is not available as a G3
        /// parameter.
        /// </summary>
        private HartCommunication commHart;
        private DtmContext context;
        /// <summary>
        /// Queue of job parameter XML strings, filled by SetJobParameter and drained by
        /// checkNewParameter at the start of each run.
        /// </summary>
        private ArrayList newJobParameterXml;
        private RequestManager requestManager;

        /// <summary>
        /// When false, updateList leaves out parameters whose names start with UserMinMax or
        /// ServiceMinMax.
        /// </summary>
        private bool loadAddDiagnosisInfo;
        /// <summary>
        /// Set by a SetTime job parameter and cleared once the time download has completed.
        /// </summary>
        private bool setTimeRequest;
        /// <summary>
        /// Seconds added to the PC clock when setTime builds the time to write.
        /// </summary>
        private double newTimeDifference;
        /// <summary>
        /// True makes getTime read the device clock. It is set by updateList, after setTime
        /// completes, and by checkNewParameter.
        /// </summary>
        private bool newTimeUploadRequired;
        /// <summary>
        /// Device time minus PC time in seconds, from the last clock read.
        /// </summary>
        private double actualTimeDifference;
        /// <summary>
        /// Incremented on each clock read and reported in the timeUploadCount attribute of
        /// SystemTimeDifference.
        /// </summary>
        private int timeUploadCount;
        /// <summary>
        /// Format value written by setTime, taken from the SetTime job parameter.
        /// </summary>
        private int newTimeFormat;
        /// <summary>
        /// Format last read from the device; getTime uses it to convert a 12-hour reading back to
        /// 24 hours.
        /// </summary>
        private int currentTimeFormat;

        /// <summary>
        /// Raised by setTime with the name TimeFormat and the written value, so listeners can
        /// update their copy.
        /// </summary>
        internal event EditVariableEventDelegate OnEditVariable;

        /// <summary>
        /// Simulatable values returned by funcs.SimulationValuesList. It starts empty and is
        /// refreshed on every updateList.
        /// </summary>
        private SimulationItem[] simulst;

        /// <summary>
        /// Clock parameter indices for the connected device family, chosen in the constructor.
        /// </summary>
        private Vvo3IndexNo vvo3Index;

        // transfer data simulation
        private string newSimulationXml;
        /// <summary>
        /// Set when a simulation document or SimulationOff is pending; it routes notStarted to
        /// simulationSet and is cleared once the write is queued and completed.
        /// </summary>
        private bool simulationChanged;
        /// <summary>
        /// False makes simulationSet continue to simulationRanges, so min/max are read from the
        /// device; CommSimulationSet clears it when an active flag changes.
        /// </summary>
        private bool simulationRangesLoaded;


        #region constructor

        /// <summary>
        /// Stores the lists and context, seeds RequestManager from any RequestParameter XML in
        /// SpecificData, builds the first value list and picks the clock index set from the device
        /// type. updateList must run after context, parList and devData are assigned, since it
        /// reads all three.
        /// </summary>
        public CommJobDynValuesP3(
            JobRequestData initData, 
            NetCommWrapper commServer, 
            InstanceVariables devData, 
            Parameters parList,
            Transactions transactionsList,
            DtmContext context, 
            TextProvider dictionary):base(initData, commServer, dictionary)
        {
            // Must exist before the SpecificData check below hands it a document.
            requestManager = new RequestManager();
            jobType = JobTypes.dynamicValues;
            state = States.notStarted;
            items = new ArrayList();

            // make a copy of the instance variables list
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            devDataChanged = false;
            // The first run reads the device clock; updateList also sets this flag.
            newTimeUploadRequired = true;
            timeUploadCount = 123;
            currentTimeFormat = 0;
            // Empty until updateList fills it, so GetSpecificData's loop over it is safe before
            // the first build.
            simulst = new SimulationItem[0];

            // Non-empty SpecificData must be well-formed XML, because LoadXml throws otherwise;
            // RequestManager.Set ignores documents whose root is not RequestParameter.
            if (initData.SpecificData != null && initData.SpecificData != "")
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(initData.SpecificData);
                requestManager.Set(doc);
            }

            // Builds dynVarList. loadAddDiagnosisInfo is still false here, so diagnosis parameters
            // stay out until an AdditionalDiagnosisInfo parameter enables them.
            updateList();

            newJobParameterXml = new ArrayList();
            
            simulationRangesLoaded = false;

            // Flex is tested first, then Puls, then Fmcw; any other device type falls back to the
            // Bar index set.
            if (P3Functions.IsFlex(context.DeviceTypeId))
                vvo3Index = new Vvo3IndexNoFlex();
            else if (P3Functions.IsPuls(context.DeviceTypeId))
                vvo3Index = new Vvo3IndexNoPuls();
            else if (P3Functions.IsFmcw(context.DeviceTypeId))
                vvo3Index = new Vvo3IndexNoFmcw();
            else vvo3Index = new Vvo3IndexNoBar();
        }

        #endregion

        // changes of the instance data uring the communciation are taken effect here
        public override void NewDevData(InstanceVariables newDevData)
        {
            // Copies the data rather than holding the caller's object. The merge into devData and
            // the list rebuild wait until the next standardParameter step, which checks
            // devDataChanged.
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);
            this.devDataChanged=true;
        }

		public override void SetJobParameter(string jobParameterXml)
		{
			// Only queues the XML; nothing is parsed until checkNewParameter runs in the
			// notStarted state at the start of the next run.
			newJobParameterXml.Add(jobParameterXml);
		}

        #region doJob

        /// <summary>
        /// Advances the state machine as far as it can without blocking. Release and pause requests
        /// are handled first and skip the loop for this call; otherwise states run in sequence
        /// until one leaves anotherState false, usually because a packet has not completed yet.
        /// </summary>
        protected override void doJob()
        {
            bool anotherState=false;

            // A release is held back while simulation is being written, so that packet can finish.
            // If ReleaseActionRequired is set (CommSimulationSet sets it when a written or stored
            // value is still in simulation), a SimulationOff write is queued instead of ending;
            // otherwise the job ends as canceled.
            if (releaseRequest && state != States.simulationSet)
            {
                if (comm != null)
                {
                    comm.Release();
                    comm = null;
                }
                if (base.ReleaseActionRequired)
                {
                    // The root name SimulationOff makes CommSimulationSet write active 0 for every
                    // element whose stored simulationActive is 1.
                    newSimulationXml = "<SimulationOff/>";
                    simulationChanged = true;
                    stateInitialized = false;
                    state = States.simulationSet;
                }
                else
                {
                    state = States.done;
                    lastError = "Canceled";
                    Success = false;
                    jobDone = true;
                }
            }
            else if (pauseRequest)
            {
                // A pause drops the pending packet and ends the job successfully; restart later
                // moves the state from done back to notStarted.
                if (comm != null)
                {
                    comm.Release();
                    comm = null;
                }
                state = States.done;
                lastError = "";
                Success = true;
                jobDone = true;
            }

            else
            do{
                anotherState=false;
                switch (state)
                {
                    case States.notStarted:
                        // Clears the pause flag, then applies queued parameters before choosing
                        // the first communication step. Those parameters may rebuild the list or
                        // set simulationChanged, which sends the run through simulationSet first.
                        pauseRequest = false;

                        checkNewParameter();

                        stateInitialized = false;
                        if (simulationChanged)
                            state=States.simulationSet;
                        else state=States.HartCmd0;
                        anotherState=true;
                        break;

                    case States.HartCmd0:
                        // check if the command should be sent with the HART device variable command 
                        // in this case the device state variable is updated with this communication

                        if (commServer.GetBusTypeParent() == "HART")
                        {
                            // Only on a HART parent bus: if the device exposes its state as a G3
                            // parameter, the normal upload reads it. Otherwise HART command 0 is
                            // sent first, and its result goes into the HartDeviceState element
                            // that updateList adds under the same condition.
                            var funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                            DtmMethodArgument arg = new DtmMethodArgument(devData,context,null,0,parList);
                            if (funcs.HartDeviceStateVvo3ParameterSupported(arg))
                                state = States.standardParameter;
                            else
                            {
                                commHart = commServer.NewHartCommunication(0);
                                state = States.waitingHartCmd0;
                            }
                        }
                        else state = States.standardParameter;
                        anotherState=true;
                        break;
                        
                    case States.waitingHartCmd0:
                        // Stays in this state until the HART request completes. anotherState is
                        // not set, so the loop exits and the next doJob call polls again.
                        if (commHart.PollAsync())
                        {
                            commStatus=commHart.GetCommStatus();

                            // if the command was performed successfully the dynamic variables list is updated
                            if (commStatus == 0 || commStatus==1)
                            {
                                // The element is found because updateList creates HartDeviceState
                                // whenever HartDeviceStateVvo3ParameterSupported is false, which
                                // is the condition that led to this state.
                                XmlElement xml = dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"HartDeviceState\"]") as XmlElement;
                                xml.SetAttribute("valueStr", commHart.GetDeviceStatus().ToString());
                                xml.SetAttribute("status", statusOnline);
                                state = States.standardParameter;
                            }
                            else
                            {
                                // Error text format: E, the status code, a newline, then the error
                                // text; the job then ends unsuccessfully.
                                lastError = "E" + commHart.GetCommStatus().ToString() + "\n" + commHart.GetErrorText();
                                Success = false;
                                state = States.done;
                            }
                        }
                        break;

                    case States.standardParameter:
                        // Pending instance data is merged and the list rebuilt before the request
                        // is built, so the upload reflects the new parameter set.
                        if (devDataChanged)
                        {
                            devData.Merge(newDevData);
                            updateList();
                            devDataChanged = false;
                        }
                        
                        // Activation must be decided before getUploadItemList, which includes only
                        // elements marked active.
                        setActive();
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                        items = getUploadItemList();

                        for (int i = 0; i < items.Count; i++)
                        {
                            upDownloadItemP3 i3 = items[i] as upDownloadItemP3;
                            VvoG3Transaction vvoTr = i3.LinkedTransaction;

                            // SubIndex 0 requests the whole G3 parameter; any other value requests
                            // only that sub-index.
                            if (i3.SubIndex == 0)
                                comm.AddParameterG3(i3.CommIndex, vvoTr.Index);
                            else
                                comm.AddParameterG3(i3.CommIndex, vvoTr.Index, i3.SubIndex);

                        }
                        // anotherState is set so the waiting state polls once in this same call.
                        state=States.waitingStandardParameter;
                        anotherState=true;
                        break;

                    case States.waitingStandardParameter:
                        // When the upload completes, each item's answer is copied into its DynVal.
                        // Next the clock is read if a reread is pending, or set if a SetTime
                        // request is waiting; otherwise the run ends.
                        if (comm.PollAsync())
                        {
                            commStatus=comm.GetCommStatus();
                            if (commStatus == 0 || commStatus==1)
                            {
                                for (int i = 0; i < items.Count; i++)
                                {
                                    upDownloadItemP3 ui = items[i] as upDownloadItemP3;
                                    SetVariable(comm, ui);
                                }

                                if (newTimeUploadRequired)
                                {
                                    stateInitialized = false;
                                    state = States.getTime;
                                }
                                else if (setTimeRequest)
                                {
                                    stateInitialized = false;
                                    state = States.setTime;
                                }
                                else
                                {
                                    Success = true;
                                    state = States.done;
                                }
                            }
                            else
                            {
                                // Same error format as the HART path, but here the communication
                                // failure ends the run without touching the values.
                                lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                Success = false;
                                state = States.done;
                            }
                            // Set in both branches, so the next step (clock or done) runs within
                            // this same call.
                            anotherState = true;
                        }
                        break;

                    case States.setTime:
                        // setTime returns true only after its download finishes, or at once when
                        // no request is pending. The clock is then reread so the new time is
                        // shown.
                        if (setTime())
                        {
                            anotherState = true;
                            state = States.getTime;
                            newTimeUploadRequired = true;
                            stateInitialized = false;
                            Success = true;
                        }
                        break;

                    case States.getTime:
                        // After a successful read, a pending SetTime request is served next.
                        // setTime then leads back here once more, and since setTimeRequest is
                        // false by then, the run ends. On an error getTime sets state to done
                        // itself and returns false.
                        if (getTime())
                        {
                            anotherState = true;
                            if (setTimeRequest)
                                state = States.setTime;
                            else
                                state = States.done;
                            stateInitialized = false;
                            Success = true;
                        }
                        break;

                    case States.simulationSet:
                        // CommSimulationSet returns true when its download completed or there was
                        // nothing to write. Ranges are read once after the first write and again
                        // whenever an active flag changed. anotherState is not set, so the next
                        // step runs on the next doJob call.
                        if (simulationChanged)
                        {
                            if (CommSimulationSet())
                            {
                                stateInitialized = false;
                                simulationChanged = false;
                                if (simulationRangesLoaded)
                                    state = States.standardParameter;
                                else
                                    state = States.simulationRanges;
                            }
                        }
                        else
                            state = States.standardParameter;

                        break;

                    case States.simulationRanges:
                        // Ranges are marked loaded once SimulationRanges reports completion,
                        // whatever the read status was.
                        if (SimulationRanges())
                        {
                            simulationRangesLoaded = true;
                            state = States.standardParameter;
                        }
                        break;

                    case States.done:
                        // Reports 100 percent and sets jobDone to end the run; a later restart
                        // resets state to notStarted.
                        progress = new ProgressInfo(jobType, "", 100, false);
                        jobDone = true;
                        break;
                }
            }
            while(anotherState);
        }

        #endregion

        #region restart

        // the command will be called if  this job has been finished before and a new 
        // run is requested
        protected override void restart()
        {
            // Only a finished job is reset; a restart requested mid-run leaves the current state
            // as it is.
            if (state==States.done)
                state = States.notStarted;
        }

        #endregion

        #region release

        /// <summary>
        /// Releases the outstanding G3 packet if one exists; the field itself stays set.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }
        #endregion

        /// <summary>
        /// return the measured variables list to the caller
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            
            // Builds the result from dynVarList. On success (commStatus 1 or lower) it fills
            // valueStrFm labels, statuses, dynamic units and the simulation flag; otherwise it
            // blanks every DynVal and reports the error. The document is modified in place, so
            // formatted attributes persist into later calls.
            P3Functions funcs = (DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as P3Functions);
            DtmMethodArgument arg = new DtmMethodArgument(devData,context,dictionary);

            int simulationActive = 0;
            CsrDynValues csrDynVals = new CsrDynValues();

            // Stamps the document with the current DateTime ticks so the caller can tell when the
            // values were taken.
            dynVarList.DocumentElement.SetAttribute("time" , DateTime.Now.Ticks.ToString());

            if (commStatus <= 1)
            {
                csrDynVals.Status = "0";

                string namurState = "";
                XmlElement zalvarenState = null;

                dynVarList.DocumentElement.SetAttribute("commError" , "0");

                #region setLabels
                // set labels in the Value uploaded from the instrument;

                foreach(XmlElement xmlElDynVal in dynVarList.SelectNodes("DynValues/DynVal"))
                {
                    // Every DynVal built by updateList has name, format and formatInfo attributes,
                    // so GetNamedItem finds them. Format 9 values show OK unless a bit other than
                    // 0x08 is set: 0 or 8 gives OK, while 9 or 16 gives dictionary text 149.
                    if (xmlElDynVal.Attributes.GetNamedItem("format").Value == "9")
                    {
                        string value = "OK";
                        int intVal = DtmMethodsBase.IntParse(xmlElDynVal.GetAttribute("valueStr"));

                        if ((intVal & ~0x08) != 0)
                            value = dictionary.Text("149");

                        xmlElDynVal.SetAttribute("valueStrFm", value);

                        // The ZalvarenState element is kept so its label can be replaced by a
                        // status message after the loop.
                        if (xmlElDynVal.Attributes.GetNamedItem("name").Value == "ZalvarenState")
                            zalvarenState = xmlElDynVal;
                    }
                    else if (xmlElDynVal.Attributes.GetNamedItem("format").Value == "11")
                    {
                        // Format 11 holds seconds counted from the base DateTime below: 86400
                        // shows one day after it, and 0 or a negative value shows ---.
                        int time = DtmMethodsBase.IntParse(xmlElDynVal.GetAttribute("valueStr"));
                        if (time > 0)
                        {
                            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                            dt = dt.AddSeconds(time);
                            xmlElDynVal.SetAttribute("valueStrFm", dt.ToString());
                        }
                        else
                            xmlElDynVal.SetAttribute("valueStrFm", "---");
                    }
                    else if (xmlElDynVal.Attributes.GetNamedItem("formatInfo").Value != "")
                    {
                        // formatInfo is an integer passed with the parsed double to
                        // DocumentationUtil.FormattedValue; int.Parse throws if the attribute is
                        // not an integer.
                        int fm = int.Parse(xmlElDynVal.Attributes.GetNamedItem("formatInfo").Value);

                        double val = DtmMethodsBase.DoubleParse(xmlElDynVal.GetAttribute("valueStr"));

                        xmlElDynVal.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(val, fm));
                    }
                    else
                        xmlElDynVal.SetAttribute("valueStrFm", xmlElDynVal.GetAttribute("valueStr"));

                    // NamurState's raw value is captured for GetStatusId; if no element has that
                    // name it stays empty.
                    if (xmlElDynVal.Attributes.GetNamedItem("name").Value == "NamurState")
                        namurState = xmlElDynVal.Attributes.GetNamedItem("valueStr").Value;
                }

                // A ZalvarenState of 0 keeps the label from the loop; any other value is replaced
                // by the message GetStatusId builds from it and the NamurState value.
                if (zalvarenState != null && zalvarenState.GetAttribute("valueStr") != "0")
                {
                    string msg=funcs.GetStatusId(arg,zalvarenState.GetAttribute("valueStr"), namurState);
                    zalvarenState.SetAttribute("valueStrFm", msg);
                }

                // Marks elements in simulation. Distance counts as simulated when
                // SimulationPhysical_Enable is 1; other values use their status element, converted
                // from PB or FF coding first, and bit 0x08 decides. Once simulationActive is 1, it
                // also becomes the document's simulation attribute.
                for (int i = 0; i < simulst.Length; i++)
                {
                    XmlElement xml = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + simulst[i].Name + "\"]");
                    if (xml != null)
                        if (xml.GetAttribute("name") == "Distance")
                        {
                            // When Distance is a simulation item, SimulationPhysical_Enable must
                            // be in the list, because the result is used without a null check.
                            XmlElement xmlDistSim = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"SimulationPhysical_Enable\"]");
                            if (xmlDistSim.GetAttribute("valueStr") == "1")
                            {
                                simulationActive = 1;
                                xml.SetAttribute("simulationActive", "1");
                            }
                        }
                        else
                        {
                            string statRef = xml.GetAttribute("statusReference");
                            string busType = xml.GetAttribute("busType");
                            if (statRef != "")
                            {
                                XmlElement xmlStatus = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + statRef + "\"]");
                                if (xmlStatus != null)
                                {

                                    string stat = xmlStatus.GetAttribute("valueStr");
                                    if (busType == "PB")
                                        stat=funcs.PaOutSimulationToVvoStatus(arg,dynVarList, simulst[i].Name, stat);
                                    if (busType == "FF")
                                        stat=funcs.FfOutSimulationToVvoStatus(arg,dynVarList, simulst[i].Name, stat);
                                    
                                    int st = DtmMethodsBase.IntParse(stat);
                                    if ((st & 0x08) == 0)
                                        xml.SetAttribute("simulationActive", "0");
                                    else
                                    {
                                        // The element attribute is written only while the local
                                        // flag is still 0, so this branch sets 1 on the first
                                        // element found in simulation; later ones keep the
                                        // attribute they already had.
                                        if (simulationActive == 0) xml.SetAttribute("simulationActive", "1");
                                        simulationActive = 1;
                                    }

                                }
                            }
                        }
                }

                // Copies each element's status into valueStatus after PB/FF conversion. When bit
                // 0x01 is set and 0x10 is clear, the value is hidden as ---: status 0x01 gives
                // ---, while 0x11 keeps the value.
                foreach (XmlElement xmlVal in dynVarList.SelectNodes("DynValues/DynVal"))
                    if (xmlVal != null)
                    {
                        string statRef = xmlVal.GetAttribute("statusReference");
                        string busType = xmlVal.GetAttribute("busType");
                        if (statRef != "")

                        {
                            XmlElement xmlStatus = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + statRef + "\"]");
                            if (xmlStatus != null)
                            {
                                string stat = xmlStatus.GetAttribute("valueStr");
                                if (busType == "PB")
                                    stat = funcs.PaOutStatusToVvoStatus(stat);
                                if (busType == "FF")
                                    stat = funcs.FfOutStatusToVvoStatus(stat);
                                int st = DtmMethodsBase.IntParse(stat);
                                if ((st & 0x01) == 0x01 /* UNCERTAIN */ && (st & 0x10) == 0x00 /*simulation*/)
                                    xmlVal.SetAttribute("valueStrFm", "---");
                                xmlVal.SetAttribute("valueStatus", stat);
                                
                            }
                        }
                    }

                // An element whose unit comes from another dynamic parameter takes that
                // parameter's uploaded code. For example, a unit element holding code N sets
                // unitCode N and unitStr to units.Unit(N).
                UnitList units = funcs.GetUnitList(arg);
                foreach (XmlElement xmlVal in dynVarList.SelectNodes("DynValues/DynVal"))
                    if (xmlVal.GetAttribute("dynamicUnitReference") != "")
                    {
                        XmlElement xmlUnit=(XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + xmlVal.GetAttribute("dynamicUnitReference") + "\"]");
                        if (xmlUnit != null)
                        {
                            xmlVal.SetAttribute("unitCode", xmlUnit.GetAttribute("valueStr"));
                            int code = DtmMethodsBase.IntParse(xmlUnit.GetAttribute("valueStr"));
                            xmlVal.SetAttribute("unitStr", units.Unit(code));
                        }
                    }

                #endregion setLabels 

                // Simulation is 1 when the Distance check or any status check above found a value
                // in simulation, else 0.
                dynVarList.DocumentElement.SetAttribute("simulation", simulationActive.ToString());
                
                // InnerXml of the document is the DynValues root with all children, including the
                // SB_001 clock entries.
                csrDynVals.XmlData = dynVarList.InnerXml;
                res.SpecificData = csrDynVals;
            }
            else
            {
                // Error info carries the status code and lastError. Every DynVal directly under
                // the root is blanked to --- with status 128, while the SB_001 clock entries keep
                // their last values.
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);

                dynVarList.DocumentElement.SetAttribute("commError" , "1");

                foreach(XmlElement xmlEl in dynVarList.DocumentElement.SelectNodes("DynVal"))
                {
                    xmlEl.SetAttribute("valueStr" , "");
                    xmlEl.SetAttribute("valueStrFm" , "---");
                    xmlEl.SetAttribute("status" , "128");
                    xmlEl.SetAttribute("parameterStatus" , "128");
                }

                csrDynVals.XmlData = dynVarList.InnerXml;
                csrDynVals.Status = commStatus.ToString();
                res.SpecificData = csrDynVals;
            }
        }

        /// <summary>
        /// Rebuilds dynVarList from scratch: one DynVal per dynamic, visible parameter (diagnosis
        /// ones only when enabled), then a HartDeviceState element when needed, then the SB_001
        /// clock block. Simulation active, value, min and max are copied from the previous document
        /// by name so a rebuild keeps the user's simulation settings; everything else starts at
        /// defaults.
        /// </summary>
        private void updateList()
        {
            int simAct = 0;

            // The old document is copied before dynVarList is replaced. On the first call the copy
            // stays empty and the lookups below find nothing.
            XmlDocument prevDynVarList = new XmlDocument();
            if(dynVarList!=null && dynVarList.DocumentElement!=null)
                prevDynVarList.LoadXml(dynVarList.DocumentElement.OuterXml);

            dynVarList = new XmlDocument();
            dynVarList.LoadXml("<DynValues simulation=\"0\" commError=\"0\"/>");

            P3Functions funcs = (DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as P3Functions);
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary);

            // Refreshed here so that the element setup below and GetSpecificData use the same
            // simulation list.
            simulst = funcs.SimulationValuesList(arg);
            // Position among kept parameters only; skipped ones take no number. With three dynamic
            // parameters where the second is hidden, the kept ones get 0 and 1.
            int no = 0;
            for (int i = 0; i < parList.Items.Count; i++)
            {
                Parameter par=parList.Items[i];
                // Dynamic defaults to false, so parameters without that property are never listed.
                if ((bool)par.GetPropertyValue("Dynamic", false))
                {
                    // Visibility is evaluated against the current context and device data,
                    // defaulting to true.
                    if (!(bool)par.GetPropertyValue("Visible", context, devData, dictionary, "", 0, true, parList))
                        continue;
                    if (loadAddDiagnosisInfo == false && addDiagInfo(par.Name) == true)
                        continue;
                    
                    XmlElement xml = dynVarList.CreateElement("DynVal");
                    xml.SetAttribute("name", par.Name);
                    xml.SetAttribute("transaction", par.TransactionName);
                    xml.SetAttribute("no", no.ToString());
                    xml.SetAttribute("status",statusDefault);
                    xml.SetAttribute("active", "0");
                    xml.SetAttribute("valueStr", "");
                    xml.SetAttribute("valueStrFm", "");

                    no++;

                    bool vals = true;
                    // If the UnitCode property references another dynamic parameter, the unit is
                    // resolved at display time from that parameter's uploaded value in
                    // GetSpecificData; otherwise it is evaluated here.
                    ElementPropertyReference unitCodeProp = par.PropertyList.GetItemByName("UnitCode") as ElementPropertyReference;
                    if(unitCodeProp!=null)
                    {
                        Parameter parRef = parList.Items.GetItemByName(unitCodeProp.VariableReference);
                        if(parRef!=null  && (bool)parRef.GetPropertyValue("Dynamic",false))
                        {
                            xml.SetAttribute("dynamicUnitReference", unitCodeProp.VariableReference);
                            vals=false;
                        }
                    }
                    int unit = 0;
                    if(vals)
                    {
                        unit = (int)par.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
                        xml.SetAttribute("unitCode", unit.ToString());
                        // With unit code 0 the text of the Unit property is used; any other code
                        // is looked up in the unit list from funcs.
                        if(unit==0)
                            xml.SetAttribute("unitStr", (string)par.GetPropertyValue("Unit", context, devData, null, "", 0, ""));
                        else
                        {
                            UnitList unitList = funcs.GetUnitList(arg);
                            xml.SetAttribute("unitStr", unitList.Unit(unit));
                        }
                    }
                    else 
                    {
                        xml.SetAttribute("unitStr", "");
                        xml.SetAttribute("unitCode", "0");
                    }

                    // A missing Format or FormatInfo (default -1) is stored as an empty attribute,
                    // which GetSpecificData handles as no special formatting.
                    int format = (int)par.GetPropertyValue("Format", context, devData, null, "", 0, -1); ;
                    if (format >= 0)
                        xml.SetAttribute("format", format.ToString());
                    else
                        xml.SetAttribute("format", "");

                    format = (int)par.GetPropertyValue("FormatInfo", context, devData, null, "", 0, -1); ;
                    if (format >= 0)
                        xml.SetAttribute("formatInfo", format.ToString());
                    else
                        xml.SetAttribute("formatInfo", "");

                    
                    xml.SetAttribute("statusReference", "");
                    ElementPropertyReference eProp = par.PropertyList.GetItemByName("StatusReference") as ElementPropertyReference;
                    if (eProp != null)
                        xml.SetAttribute("statusReference", eProp.VariableReference);

                    xml.SetAttribute("simulationActive", "0");
                    xml.SetAttribute("simulationEnabled", "0");
                    xml.SetAttribute("simulationValue", "0");
                    // Default simulation range until SimulationRanges reads the device's limits.
                    xml.SetAttribute("simulationMin", "-100");
                    xml.SetAttribute("simulationMax", "100000");

                    // The simulation input unit normally equals the display unit; the three PA and
                    // three FF block outputs get their own input unit from funcs.
                    string simulationValueUnitStr = xml.GetAttribute("unitStr");
                    switch(par.Name)
                    {
                        case "PA_FB1_Out_Value":
                        case "PA_FB2_Out_Value":
                        case "PA_FB3_Out_Value":
                            simulationValueUnitStr = funcs.GetPaFbOutInputUnit(arg, xml.GetAttribute("name"));
                            break;
                        case "FF_FB1_Out_Value":
                        case "FF_FB2_Out_Value":
                        case "FF_FB3_Out_Value":
                            simulationValueUnitStr = funcs.GetFfFbOutInputUnit(arg, xml.GetAttribute("name"));
                            break;
                    }
                    xml.SetAttribute("simulationUnitStr", simulationValueUnitStr);

                    SimulationItem measSim = null;
                    // Linear search by name; the first match wins.
                    for (int iSim = 0; iSim < simulst.Length; iSim++)
                        if (simulst[iSim].Name == par.Name)
                        {
                            measSim = simulst[iSim];
                            break;
                        }
                    if (measSim != null)
                    {
                        xml.SetAttribute("simulationEnabled", "1");
                        xml.SetAttribute("simulationLabelId", measSim.TextId);
                        xml.SetAttribute("simulationIndex", measSim.Vvo3Index.ToString());
                        xml.SetAttribute("simulationRangeIndex", measSim.RangeVvo3Index.ToString());

                        if (prevDynVarList != null)
                        {
                            // prevDynVarList is always constructed, so the test is true; the
                            // lookup by name finds nothing when the parameter was not listed
                            // before.
                            XmlElement xmlSim = (XmlElement)prevDynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" +par.Name + "\"]");
                            if (xmlSim != null)
                            {
                                xml.SetAttribute("simulationActive", xmlSim.GetAttribute("simulationActive"));
                                xml.SetAttribute("simulationValue", xmlSim.GetAttribute("simulationValue"));
                                xml.SetAttribute("simulationMin", xmlSim.GetAttribute("simulationMin"));
                                xml.SetAttribute("simulationMax", xmlSim.GetAttribute("simulationMax"));
                                // Any carried-over active simulation marks the rebuilt document as
                                // simulating.
                                if (xmlSim.GetAttribute("simulationActive") == "1")
                                    simAct = 1;
                            }
                        }

                        // Current cannot be simulated while LoopCurrentMode is 0; GetVariable must
                        // find LoopCurrentMode for this device.
                        if (par.Name == "Current" && arg.Variables.GetVariable("LoopCurrentMode").ValueInt == 0)
                            xml.SetAttribute("simulationEnabled", "0");
                    }

                    // The flags are checked in the order PA, FF, HART, so the last true flag
                    // decides: a parameter supporting both PA and HART ends with an empty busType.
                    if ((bool)par.GetPropertyValue("PAdeviceSupport", true))
                        xml.SetAttribute("busType", "PB");
                    if ((bool)par.GetPropertyValue("FFdeviceSupport", true))
                        xml.SetAttribute("busType", "FF");
                    if ((bool)par.GetPropertyValue("HARTdeviceSupport", true))
                        xml.SetAttribute("busType", "");

                    
                    // Label order: funcs.DynValLabel given the unit, then dictionary text for
                    // LabelId, then the Label property.
                    string lbl = funcs.DynValLabel(arg, par.Name, unit);
                    if (lbl == "")
                    {

                        string labelId=(string)par.GetPropertyValue("LabelId", context, devData, dictionary, "",0,"");

                        if (labelId != "")
                            lbl = dictionary.Text(labelId);
                        else
                            lbl=(string)par.GetPropertyValue("Label", context, devData, dictionary, "",0,"");
                    }

                    xml.SetAttribute("label", lbl);

                    dynVarList.DocumentElement.AppendChild(xml);
                }
            }

            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            
            // Added only when the state is not a G3 parameter; the HartCmd0 step writes into it.
            // It has no label or unit string.
            if (funcs.HartDeviceStateVvo3ParameterSupported(arg) == false)
            {
                XmlElement xml = dynVarList.CreateElement("DynVal");
                xml.SetAttribute("name", "HartDeviceState");
                xml.SetAttribute("transaction", "");
                xml.SetAttribute("unitCode", "0");
                xml.SetAttribute("no", "0");
                xml.SetAttribute("format", "");
                xml.SetAttribute("formatInfo", "");
                xml.SetAttribute("status", statusDefault);
                xml.SetAttribute("active", "0");
                dynVarList.DocumentElement.AppendChild(xml);
            }

            // Clock values live under SB_001 rather than as DynVal elements, so the DynVal loops
            // and the error blanking leave them alone; getTime writes them.
            XmlElement xmlSB_1 = dynVarList.CreateElement("SB_001");
            {
                XmlElement xmlParam = dynVarList.CreateElement("SystemTime");
                xmlParam.SetAttribute("name", "SystemTime");
                
                xmlParam.SetAttribute("valueStr", "");
                xmlParam.SetAttribute("valueStrFm", "");
                xmlParam.SetAttribute("status", statusDefault);
                xmlSB_1.AppendChild(xmlParam);

                xmlParam = dynVarList.CreateElement("SystemTimeDifference");
                xmlParam.SetAttribute("name", "SystemTimeDifference");
                xmlParam.SetAttribute("valueStr", "");
                xmlParam.SetAttribute("valueStrFm", "");
                xmlParam.SetAttribute("timeUploadCount", "");
                xmlParam.SetAttribute("timeFormat", "");
                xmlParam.SetAttribute("status", statusDefault);
                xmlSB_1.AppendChild(xmlParam);
            }
            dynVarList.DocumentElement.AppendChild(xmlSB_1);

            // The document flag starts at 1 if any carried-over element was in simulation.
            dynVarList.DocumentElement.SetAttribute("simulation" , simAct.ToString());

            // Every rebuild forces the next run to reread the device clock, since the new SB_001
            // entries start empty.
            newTimeUploadRequired = true;
        }

        /// <summary>
        /// Identifies diagnosis parameters by name prefix; for example, UserMinMax_1 returns true
        /// and Distance returns false.
        /// </summary>
        private bool addDiagInfo(string parName)
        {
            if (parName.StartsWith("UserMinMax") || parName.StartsWith("ServiceMinMax"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Decides which elements are uploaded. In synchronized mode all of them are. Otherwise
        /// only names some UI requested through RequestManager are, plus their status reference
        /// elements and the NamurState and ZalvarenState elements, which must be present in the
        /// list.
        /// </summary>
        private void setActive()
        {
            if (context.SynchronizedModeActive)
            {
                foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal"))
                    xml.SetAttribute("active", "1");
            }
            else
            {
                foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal"))
                    xml.SetAttribute("active", "0");

                foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal"))
                {
                    string act = "0";
                    // A name counts as requested if any registered uiId lists it.
                    if (requestManager.IsActive(xml.GetAttribute("name"))) act = "1";
                    xml.SetAttribute("active", act);
                    if (act == "1")
                    {

                        // if the status parameter was not defined before it is included somewhere else

                        string statName = xml.GetAttribute("statusReference");
                        // The status element named by statusReference is activated too, so
                        // GetSpecificData can evaluate the value's status.
                        if (statName != "")
                        {
                            XmlElement xmlStatus = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + statName + "\"]");
                            if (xmlStatus != null)
                                xmlStatus.SetAttribute("active", "1");
                        }
                        
                    }
                }

                // these params have to be active always
                ((XmlElement)dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"NamurState\"]")).SetAttribute("active", "1");
                ((XmlElement)dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"ZalvarenState\"]")).SetAttribute("active", "1");
            }
        }

        // creates a list of the transactions of all active parameters which should be read
        private ArrayList getUploadItemList()
        {
            // parNo becomes each new item's CommIndex, so the indices run 0, 1, 2 in the order new
            // transactions are found.
            int parNo=0;
            ArrayList items=new ArrayList();

            foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal"))
                if (xml.GetAttribute("active") == "1")
                {
                    Parameter par = parList.Items.GetItemByName(xml.GetAttribute("name"));
                    // Parameters missing from parList or not supported by the connected firmware
                    // version are skipped.
                    if(par!=null && par.CheckVersion(context.OnlineInfo.FirmwareVersion))
                    {
                        Transaction t=transactionsList.Items.GetItemByName(par.TransactionName);

                        // only parameters with a vvo3Transaction can be handled here (no vvo2 transactios)
                        if (t != null && t is VvoG3Transaction)
                        {
                            VvoG3Transaction vvoTr = t as VvoG3Transaction;

                            Debug.Assert(vvoTr != null, "Wrong Transaction for:" + par.Name);

                            // if the transaction list already includes the desired IDs they ar not be inserted 
                            // another time
                            upDownloadItemP3 ui = upDownloadItemP3.FindUiItem(vvoTr, items);
                            // Parameters sharing one transaction produce one item. Two values in
                            // the same transaction give a single request, and SetVariable later
                            // fills both from its struct.
                            if (ui == null)
                            {
                                // The Vvo3 parameter version is stored with the item so
                                // SetVariable can decode the answer with it.
                                ui = new upDownloadItemP3(parNo,vvoTr, null, context.OnlineInfo.Vvo3ParameterVersion);
                                items.Add(ui);
                                parNo++;
                            }
                        }
                    }
                }
            
            return items;
        }

        /// <summary>
        /// Decodes the answer slot at ui.CommIndex into named struct elements and writes each into
        /// the DynVal of the same name; names with no DynVal are ignored. A null decode leaves all
        /// elements untouched.
        /// </summary>
        private void SetVariable(CommPacket comm, upDownloadItemP3 ui)
        {
            Transaction t = ui.LinkedTransaction;
            int commIndex = ui.CommIndex;
            
            CommPacket.VvoStructElement[] elements = comm.GetDataStructG3ForTransaction(
                commIndex, t as VvoG3Transaction, ui.VvoParameterVersion, ui.SubIndex);

            
            if (elements == null)
                return;

            // Parameter status 0 stores the value and marks it online and active; any other status
            // keeps the old value and marks it default. valueStatus is cleared in both cases so
            // GetSpecificData recomputes it.
            int paramStatus = comm.GetParameterStatus(commIndex);
            foreach (CommPacket.VvoStructElement element in elements)
            {
                XmlElement xmlEl = dynVarList.DocumentElement.SelectSingleNode("DynVal[@name=\"" + element.Name + "\"]") as XmlElement;
                if (xmlEl != null)
                {
                    if(paramStatus==0)
                    {

                        string str;
                        // Byte array data is stored as hex text; everything else is stored through
                        // ToString.
                        if (element.Data is byte[])
                            str = ByteArray.BytesToHex((byte[])element.Data);
                        else
                            str = element.Data.ToString();

                        xmlEl.SetAttribute("status" , statusOnline);
                        xmlEl.SetAttribute("valueStr" , str);
                        xmlEl.SetAttribute("active" , "1");
                    }
                    else
                        xmlEl.SetAttribute("status" , statusDefault);
                    xmlEl.SetAttribute("valueStatus", "");

                }
            }
        }

        // command for setting the time
        private bool setTime()
        {
            // Two-phase download. The first call queues TimeFormat, Time and TimeSet and returns
            // false; later calls return true once the packet completes, which ends the request and
            // forces a clock reread. The time written is PC time plus newTimeDifference. With no
            // request pending, it returns true at once.
            if (setTimeRequest == false)
                return true;

            if (stateInitialized == false)
            {
                DateTime dt = DateTime.Now.AddSeconds(newTimeDifference);
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameterG3(1,vvo3Index.TimeFormat);
                CommPacket.VvoStructElement[] elements=new CommPacket.VvoStructElement[]{
                    new CommPacket.VvoStructElement("TimeFormat","UBYTE",newTimeFormat)
                };
                comm.SetDataStructG3(1,ref elements);

                // With format 1 the hour is sent in 12-hour form: 15:20 gives hr 3 with meridiem
                // 1, 12:05 stays 12 with meridiem 1, and 00:30 stays 0 with meridiem 0.
                int meridiem=(dt.Hour<12)?0:1;
                int hr=dt.Hour;
                if(newTimeFormat==1 && hr>12) hr-=12;

                comm.AddParameterG3(2,vvo3Index.Time);
                elements=new CommPacket.VvoStructElement[]{
                    new CommPacket.VvoStructElement("yr","UWORD",dt.Year),
                    new CommPacket.VvoStructElement("mo","UBYTE",dt.Month),
                    new CommPacket.VvoStructElement("dy","UBYTE",dt.Day),
                    new CommPacket.VvoStructElement("hr","UBYTE",hr),
                    new CommPacket.VvoStructElement("mi","UBYTE",dt.Minute),
                    new CommPacket.VvoStructElement("se","UBYTE",dt.Second),
                    new CommPacket.VvoStructElement("meridiem","UBYTE",meridiem)
                };
                comm.SetDataStructG3(2,ref elements);

                // SetTime 1 is queued last in the same packet, after the format and time it
                // applies to.
                comm.AddParameterG3(3,vvo3Index.TimeSet);
                elements=new CommPacket.VvoStructElement[]{
                    new CommPacket.VvoStructElement("SetTime","UBYTE",1)
                };
                comm.SetDataStructG3(3, ref elements);

                // Reports the written format so the listener's copy of TimeFormat matches the
                // device.
                if (OnEditVariable != null)
                    OnEditVariable(this, "TimeFormat", newTimeFormat.ToString(), false);
                stateInitialized = true;
            }
            else if (comm.PollAsync())
            {
                // Completion of the poll is enough here; the request is cleared and the clock
                // reread is forced.
                newTimeUploadRequired = true;
                setTimeRequest = false;
                return true;
            }
            return false;
        }

        // reads the time from the instrument
        private bool getTime()
        {
            // The first call queues an upload of TimeFormat in slot 1 and Time in slot 2 and
            // returns false; the completing call fills SB_001 and returns true. A non-zero status
            // records the error and sets state to done directly, returning false so doJob stops
            // this pass.
            if (!stateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1,vvo3Index.TimeFormat);
                comm.AddParameterG3(2,vvo3Index.Time);
                stateInitialized = true;
                return false;
            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    XmlElement xmlEl=(XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SystemTime");
                    DateTime compTime;
                    if (newTimeUploadRequired)
                    {
                        CommPacket.VvoStructElement[]elements=new CommPacket.VvoStructElement[]{
                            new CommPacket.VvoStructElement("mo","UBYTE")};
                        comm.GetDataStructG3(1, ref elements);
                        // Only the single byte of slot 1 is read, as the current time format.
                        currentTimeFormat = elements[0].GetDataByte;

                        elements = new CommPacket.VvoStructElement[]{
                        new CommPacket.VvoStructElement("yr","UWORD") ,
                        new CommPacket.VvoStructElement("mo","UBYTE"),
                        new CommPacket.VvoStructElement("dy","UBYTE"),
                        new CommPacket.VvoStructElement("hr","UBYTE"),
                        new CommPacket.VvoStructElement("mi","UBYTE"),
                        new CommPacket.VvoStructElement("se","UBYTE"),
                        new CommPacket.VvoStructElement("meridiem","UBYTE")};
                        comm.GetDataStructG3(2, ref elements);

                        int hr=elements[3].GetDataByte;
                        int meridiem = elements[6].GetDataByte;
                        // In 12-hour format an afternoon hour below 12 is shifted: hr 3 with
                        // meridiem 1 becomes 15, while hr 12 stays 12.
                        if (currentTimeFormat == 1 && hr < 12 && meridiem == 1)
                            hr += 12;
                        // An invalid date from the device, such as month 0, makes the DateTime
                        // constructor throw; the PC time is used instead, so the difference comes
                        // out near 0.
                        try
                        {
                            compTime = new DateTime(
                                elements[0].GetDataUInt16,
                                elements[1].GetDataByte,
                                elements[2].GetDataByte,
                                hr,
                                elements[4].GetDataByte,
                                elements[5].GetDataByte);
                        }
                        catch
                        {
                            compTime = DateTime.Now;
                        }
                        // OADate counts days, so the difference times 86400 gives seconds: a
                        // device at 10:00:30 read at PC time 10:00:00 gives 30.
                        actualTimeDifference = (compTime.ToOADate() - DateTime.Now.ToOADate()) * 24.0 * 3600.0;
                        timeUploadCount++;
                    }
                    else
                        compTime = DateTime.Now.AddSeconds(actualTimeDifference);

                    // Without a fresh read, the device time is estimated from the PC clock plus
                    // the last known difference. SystemTime valueStr holds the OADate number and
                    // valueStrFm the display text, and the difference is shown in whole seconds.
                    xmlEl.Attributes.GetNamedItem("valueStr").Value=compTime.ToOADate().ToString();
                    xmlEl.Attributes.GetNamedItem("valueStrFm").Value = compTime.ToString();

                    xmlEl = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SystemTimeDifference");
                    xmlEl.Attributes.GetNamedItem("valueStr").Value=actualTimeDifference.ToString("0");
                    xmlEl.Attributes.GetNamedItem("valueStrFm").Value=actualTimeDifference.ToString("0");
                    xmlEl.Attributes.GetNamedItem("timeUploadCount").Value=timeUploadCount.ToString("0");
                    xmlEl.Attributes.GetNamedItem("timeFormat").Value=currentTimeFormat.ToString();
                    newTimeUploadRequired = false;

                    return true;
                }
                else
                {
                    lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                    Success = false;
                    state = States.done;
                    return false;
                }

            }
            else
                return false;
        }

        private bool CommSimulationSet()
        {
            // Two-phase download of simulation settings. The first call parses newSimulationXml
            // and queues one slot per element to write, numbered from 0; with nothing to send it
            // returns true at once. Later calls return true when the packet completes, storing its
            // status. releaseActionRequired changes only when something was queued.
            bool releaseAction = false;
            int index = 0;

            if (!stateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(newSimulationXml);

                CommPacket.VvoStructElement[] elements;

                // SimulationOff: every simulation-enabled element whose stored simulationActive is
                // 1 gets active 0, sent together with its stored value.
                if (doc.DocumentElement.Name == "SimulationOff")
                {
                    foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal[@simulationEnabled=\"1\"]"))
                        if (xml.GetAttribute("simulationActive") == "1")
                        {
                            // simulationIndex is set by updateList for every element that has a
                            // simulation item, and the XPath keeps only those with
                            // simulationEnabled 1.
                            comm.AddParameterG3(index, int.Parse(xml.GetAttribute("simulationIndex")));
                            switch(xml.GetAttribute("name"))
                            {
                                case "PA_FB1_Out_Value":
                                case "PA_FB2_Out_Value":
                                case "PA_FB3_Out_Value":
                                    // PA block outputs use three fields (status, value, active);
                                    // FF outputs use five fields with two status/value pairs; all
                                    // other elements use active followed by value.
                                    elements = new CommPacket.VvoStructElement[]{
                                        new CommPacket.VvoStructElement("status", "UBYTE","75"),
                                        new CommPacket.VvoStructElement("value", "FLOAT", xml.GetAttribute("simulationValue")),
                                        new CommPacket.VvoStructElement("active", "UBYTE", "0")
                                    };
                                    comm.SetDataStructG3(index, ref elements);
                                    break;
                                case "FF_FB1_Out_Value":
                                case "FF_FB2_Out_Value":
                                case "FF_FB3_Out_Value":
                                    elements = new CommPacket.VvoStructElement[]{
                                        new CommPacket.VvoStructElement("status", "UBYTE","75"),
                                        new CommPacket.VvoStructElement("value", "FLOAT", xml.GetAttribute("simulationValue")),
                                        new CommPacket.VvoStructElement("status", "UBYTE","128"),
                                        new CommPacket.VvoStructElement("value", "FLOAT","0"),
                                        new CommPacket.VvoStructElement("active", "UBYTE", "0")
                                    };
                                    comm.SetDataStructG3(index, ref elements);
                                    break;
                                default:
                                    elements = new CommPacket.VvoStructElement[]{
                                        new CommPacket.VvoStructElement("active", "UBYTE", "0"),
                                        new CommPacket.VvoStructElement("value", "FLOAT", xml.GetAttribute("simulationValue"))
                                };
                                comm.SetDataStructG3(index, ref elements);
                                break;
                            }
                            index++;
                        }
                }
                else
                {
                    // newSimulationXml must be a DynValues document whose DynVal elements carry
                    // name, simulationEnabled, simulationActive, simulationValue and
                    // simulationIndex.
                    foreach (XmlElement xml in doc.SelectNodes("DynValues/DynVal[@simulationEnabled=\"1\"]"))
                    {
                        bool eqv = false;

                        // An element is sent only if its active flag or value differs from the
                        // stored one, or if no stored element has its name. A changed active flag
                        // also forces the ranges to be reread.
                        XmlElement x = (XmlElement)dynVarList.SelectSingleNode("DynValues/DynVal[@name=\"" + xml.GetAttribute("name") + "\"]");
                        if (x != null)
                        {
                            eqv = true;
                            if (xml.GetAttribute("simulationActive") != x.GetAttribute("simulationActive"))
                            {
                                simulationRangesLoaded = false;
                                eqv = false;
                            }
                            if (xml.GetAttribute("simulationValue") != x.GetAttribute("simulationValue"))
                                eqv = false;
                            
                        }
                        if (eqv == false)
                        {
                            comm.AddParameterG3(index, int.Parse(xml.GetAttribute("simulationIndex")));
                            switch(xml.GetAttribute("name"))
                            {
                                case "PA_FB1_Out_Value":
                                case "PA_FB2_Out_Value":
                                case "PA_FB3_Out_Value":
                                    elements = new CommPacket.VvoStructElement[]{
                                        new CommPacket.VvoStructElement("status", "UBYTE","75"),
                                        new CommPacket.VvoStructElement("value", "FLOAT", xml.GetAttribute("simulationValue")),
                                        new CommPacket.VvoStructElement("active", "UBYTE", xml.GetAttribute("simulationActive"))
                                    };
                                    comm.SetDataStructG3(index, ref elements);
                                    break;
                                case "FF_FB1_Out_Value":
                                case "FF_FB2_Out_Value":
                                case "FF_FB3_Out_Value":
                                    // The FF active field is written as 2 for active and 1 for
                                    // inactive, unlike the 1/0 used for PA and the default layout.
                                    elements = new CommPacket.VvoStructElement[]{
                                        new CommPacket.VvoStructElement("status", "UBYTE","75"),
                                        new CommPacket.VvoStructElement("value", "FLOAT", xml.GetAttribute("simulationValue")),
                                        new CommPacket.VvoStructElement("status", "UBYTE","128"),
                                        new CommPacket.VvoStructElement("value", "FLOAT","0"),
                                        (xml.GetAttribute("simulationActive") == "1")?
                                        new CommPacket.VvoStructElement("active", "UBYTE", "2"):
                                        new CommPacket.VvoStructElement("active", "UBYTE", "1")
                                    };
                                    comm.SetDataStructG3(index, ref elements);
                                    break;
                                default:
                                    elements = new CommPacket.VvoStructElement[]{
                                        new CommPacket.VvoStructElement("active", "UBYTE", xml.GetAttribute("simulationActive")),
                                        new CommPacket.VvoStructElement("value", "FLOAT", xml.GetAttribute("simulationValue"))
                                };
                                comm.SetDataStructG3(index, ref elements);
                                break;
                            }

                            // The stored copy is updated at once, so GetSpecificData and later
                            // comparisons see the new settings before the device confirms them.
                            if(x!=null)
                            {
                                x.SetAttribute("simulationActive" , xml.GetAttribute("simulationActive"));
                                x.SetAttribute("simulationValue" , xml.GetAttribute("simulationValue"));
                            }

                            // releaseAction becomes true if a written element is being activated,
                            // or if any stored element is still active afterwards, so a later
                            // release sends SimulationOff.
                            if (xml.GetAttribute("simulationActive") == "1")
                                releaseAction = true;
                            index++;
                        }
                    }
                    if (dynVarList.SelectSingleNode("DynValues/DynVal[@simulationActive=\"1\"]") != null)
                        releaseAction = true;
                }
                // With at least one slot queued, the next calls wait for the packet; otherwise the
                // step is complete.
                if (index > 0)
                {
                    stateInitialized = true;
                    releaseActionRequired = releaseAction;
                    return false;
                }
                return true;

            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                return true;
            }
            return false;
        }

        private bool SimulationRanges()
        {
            // Reads min and max for every simulation-enabled element. index is a local reset to 0
            // on each call, so on the completing call the same XPath visits the elements in the
            // same order and slot i matches the element requested in slot i.
            int index = 0;

            if (!stateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal[@simulationEnabled=\"1\"]"))
                {
                    comm.AddParameterG3(index, int.Parse(xml.GetAttribute("simulationRangeIndex")));
                    index++;
                }
                if (index > 0)
                {
                    stateInitialized = true;
                    return false;
                }
                return true;

            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                // On a non-zero status the elements keep their previous range, and the method
                // still reports completion so the job moves on.
                if (commStatus == 0)
                {
                    foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal[@simulationEnabled=\"1\"]"))
                    {
                        CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[]{
                            new CommPacket.VvoStructElement("min","FLOAT"),
                            new CommPacket.VvoStructElement("max","FLOAT")};

                        comm.GetDataStructG3(index, ref elements);
                        xml.SetAttribute("simulationMin", elements[0].GetDataFloat.ToString());
                        xml.SetAttribute("simulationMax", elements[1].GetDataFloat.ToString());
                        index++;
                    }
                }
                return true;
            }
            return false;
        }

        private bool CommSimulationGet()
        {
            // Reads each simulation-enabled element's active flag and value from the device in the
            // same two-phase way. simulationActive becomes 1 only when the device byte is exactly
            // 1. On a failed read simActive stays false, so releaseActionRequired becomes false.
            int index = 0;
            bool simActive = false;

            if (!stateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal[@simulationEnabled=\"1\"]"))
                {
                    comm.AddParameterG3(index, int.Parse(xml.GetAttribute("simulationIndex")));
                    CommPacket.VvoStructElement[] elements=new CommPacket.VvoStructElement[]{
                        new CommPacket.VvoStructElement("active","UBYTE"),
                        new CommPacket.VvoStructElement("value","FLOAT")};
                    comm.SetDataStructG3(index, ref elements);
                    index++;
                }
                if (index > 0)
                {
                    stateInitialized = true;
                    return false;
                }
                return true;

            }
            else if (comm.PollAsync())
            {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                    foreach (XmlElement xml in dynVarList.SelectNodes("DynValues/DynVal[@simulationEnabled=\"1\"]"))
                    {
                        CommPacket.VvoStructElement[] elements = new CommPacket.VvoStructElement[]{
                            new CommPacket.VvoStructElement("active","UBYTE"),
                            new CommPacket.VvoStructElement("value","FLOAT")};

                        comm.GetDataStructG3(index, ref elements);
                        xml.SetAttribute("simulationActive", (elements[0].GetDataByte == 1) ? "1" : "0");
                        xml.SetAttribute("simulationValue", elements[1].GetDataFloat.ToString());
                        if (xml.GetAttribute("simulationActive") == "1")
                            simActive = true;
                        index++;
                    }
                }
                releaseActionRequired = simActive;
                return true;
            }
            return false;
        }

		private void checkNewParameter() 
		{
			// With an empty queue the current settings stand and nothing is rebuilt.
			if (newJobParameterXml.Count == 0)
				return;
			
            ArrayList parList=new ArrayList();

			// The queue is copied and emptied inside lock(this) and processed outside it, so the
			// lock is held only for the copy.
			lock(this)
			{
				parList=(ArrayList)newJobParameterXml.Clone();
				newJobParameterXml.Clear();
			}
			for(int i=0; i<parList.Count; i++)
			{
                XmlDocument doc = new XmlDocument();
                doc.LoadXml((string)parList[i]);
                if (doc.DocumentElement != null)
                {
                    // Any enabled value other than 1 disables diagnosis values. Both cases rebuild
                    // the list, and updateList ends by setting newTimeUploadRequired, so the clock
                    // is reread either way.
                    if (doc.DocumentElement.Name == "AdditionalDiagnosisInfo")
                        if (doc.DocumentElement.GetAttribute("enabled") == "1")
                        {
                            loadAddDiagnosisInfo = true;
                            newTimeUploadRequired = true;
                            updateList();
                        }
                        else
                        {
                            loadAddDiagnosisInfo = false;
                            newTimeUploadRequired = false;
                            updateList();
                        }

                    // SetTime carries the offset in seconds and the format; difference 3600 makes
                    // the next setTime write PC time plus one hour.
                    if (doc.DocumentElement.Name == "SetTime")
                    {
                        setTimeRequest = true;
                        newTimeDifference = DtmMethodsBase.DoubleParse(doc.DocumentElement.GetAttribute("difference"));
                        newTimeFormat = DtmMethodsBase.IntParse(doc.DocumentElement.GetAttribute("format"));
                    }

                    // A DynValues document is a simulation change; when several arrive in one
                    // batch, only the last one is kept.
                    if (doc.DocumentElement.Name == "DynValues")
                    {
                        simulationChanged = true;
                        newSimulationXml = (string)parList[i];
                    }


                    // A RequestParameter document replaces the requested names of its uiId and
                    // takes effect at the next setActive.
                    if (doc.DocumentElement.Name == "RequestParameter")
                        requestManager.Set(doc);
                }
			}
		}

        #region RequestManager
        /// <summary>
        /// Tracks which parameter names each UI has asked for. A name is active while any UI's list
        /// contains it, and each uiId's list is replaced as a whole.
        /// </summary>
        private class RequestManager
        {
            // uiId -> paramter1, paramter2,...
            private SortedList uiList = new SortedList(10);

            public RequestManager()
            {
            }

            /// <summary>
            /// Documents with another root name are ignored, and the method returns true in every
            /// case. Every child node is cast to XmlElement and its name attribute stored; uiId A
            /// with children x and y replaces A's list with [x, y].
            /// </summary>
            public bool Set(XmlDocument jobData)
            {
                if (jobData.DocumentElement.Name == "RequestParameter")
                {
                    int j = 0;
                    string[] arr = new string[jobData.DocumentElement.ChildNodes.Count];
                    foreach (XmlElement xml in (XmlNode)jobData.DocumentElement)
                        arr[j++] = xml.GetAttribute("name");

                    string id = jobData.DocumentElement.GetAttribute("uiId");

                    if (uiList.ContainsKey(id))
                        uiList[id] = arr;
                    else
                        uiList.Add(id, arr);
                }
                return true;
            }

            /// <summary>
            /// Removing a uiId that was never set does nothing.
            /// </summary>
            public void Remove(string uiId)
            {
                // remove the current entry of this uiId
                if (uiList.ContainsKey(uiId))
                    uiList.Remove(uiId);
            }

            /// <summary>
            /// Scans every list. The inner break stops only the current list, which does not change
            /// the result.
            /// </summary>
            public bool IsActive(string name)
            {
                bool active = false;

                for (int i = 0; i < uiList.Count; i++)
                {
                    string[] arr = (string[])uiList.GetByIndex(i);
                    foreach (string str in arr)
                        if (str == name)
                        {
                            active = true;
                            break;
                        }
                }

                return active;
            }
            /// <summary>
            /// Writes one line per uiId and name, formatted key:name, under the DynValues category.
            /// The nested method named Debug hides System.Diagnostics.Debug, hence the fully
            /// qualified call.
            /// </summary>
            public void Debug()
            {
                for (int i = 0; i < uiList.Count; i++)
                {
                    string[] arr = (string[])uiList.GetByIndex(i);
                    for(int j=0; j<arr.Length; j++)
                        System.Diagnostics.Debug.WriteLine(uiList.GetKey(i) + ":" + arr[j] ,"DynValues");
                }
            }
        }
        #endregion
    }
}
