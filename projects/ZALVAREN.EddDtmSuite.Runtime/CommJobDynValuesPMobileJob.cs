/*
 * Runs a cyclic job that reads live values from a device through packets from commServer and keeps
 * them in an XML list of dynamic values, which GetSpecificData hands out. Each doJob call performs
 * one step of a state machine: apply pending device data and job parameters, build or refresh the
 * list, send an upload packet, fill the list from the reply, optionally collect extra statistics,
 * optionally write the device clock, and finally read or extrapolate the clock values. The stage
 * methods share the current packet in comm and the StateInitialized flag. A stage that returns
 * false is called again on the next doJob until it finishes. SetDynParam and GetDynParam must
 * agree on parameter order, because the reply is read by position only.
 */
using System;
using System.Xml;
using System.Collections;
using System.Runtime.CompilerServices;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Dynamic-values job whose stage methods hand control back to doJob after every step, so one
    /// job object is driven by repeated doJob calls and can be restarted from done.
    /// </summary>
    public class CommJobDynValuesPMobileJob : CommJob
    {
        #region Private member ================================================

        /// <summary>
        /// Backing delegate for OnEditVariable; SetTime calls it with a variable name and value
        /// (TimeFormat, ChangeCounterSb) so subscribers can store what was written to or read from
        /// the device.
        /// </summary>
        private EditVariableEventDelegate editVariable = null;

        /// <summary>
        /// Stages in the order doJob walks through them; done is the only stage that sets jobDone
        /// without a cancel, pause or error.
        /// </summary>
        private enum States
        {
            notStarted,
            setDynParam,
            getDynParam,
            commStatisics,
            setTime,
            timeInfos,
            done
        }

        /// <summary>
        /// Packet of the running stage; each stage replaces it with a new one, and doJob releases
        /// and clears it on cancel or pause.
        /// </summary>
        private CommPacket comm = null;
        /// <summary>
        /// Reset to 0 on every successful read and written to the list's "simulation" attribute.
        /// </summary>
        private int onlineSimuInfo;
        /// <summary>
        /// Sub-state of SetTime: false while the clock write is pending, true while the follow-up
        /// change counter read is pending.
        /// </summary>
        private bool timeSubStateLoadCC = false;
        private States state = States.notStarted;
        /// <summary>
        /// Last communication status; GetDynParam and TimeInfos set it, and GetSpecificData treats
        /// 0 and 1 as usable and anything above 1 as a communication error.
        /// </summary>
        private int commStatus = 0;
        /// <summary>
        /// An empty InnerXml means the list must be built from scratch in the next notStarted step.
        /// </summary>
        private System.Xml.XmlDocument dynVarList;         // stored dynamic variables for GUI
        private DeviceDescription.Parameters parList;
        private InstanceVariables devData;                 // stored data flash variables
        /// <summary>
        /// Pending device data from NewDevData, merged into devData at the start of the next cycle
        /// rather than while a stage is running.
        /// </summary>
        private InstanceVariables newDevData;              // new transactions after merge
        private DtmContext context;
        private DynValuesPMobileList dynValuesPMobileList;
        /// <summary>
        /// Incremented once per fresh build, so the first list carries build="1" and a rebuild
        /// after new device data carries build="2".
        /// </summary>
        private int buildCnt;                               // number of builds of dyn variable list
        /// <summary>
        /// Set or cleared by an AdditionalDiagnosisInfo job parameter; CommStatistics only starts a
        /// statistics run when this is true.
        /// </summary>
        private bool loadAddDiagnosisInfo = false;
        /// <summary>
        /// Queue of raw job parameter XML strings; SetJobParameter appends and checkNewParameter
        /// drains it at the start of each cycle.
        /// </summary>
        private ArrayList newJobParameterXml;
        /// <summary>
        /// Non-null only while a statistics run is in progress across several CommStatistics calls.
        /// </summary>
        private SbStatisticsPM sbStat;
        /// <summary>
        /// Set by a SetTime job parameter and cleared once SetTime has written the clock and read
        /// back the change counter.
        /// </summary>
        private bool setTimeRequest;
        /// <summary>
        /// Seconds added to the PC's current time to form the value written to the device clock.
        /// </summary>
        private double newTimeDifference;
        /// <summary>
        /// Device clock minus PC clock in seconds, measured on each full clock read and used
        /// between reads to extrapolate the device time.
        /// </summary>
        private double actualTimeDifference;
        /// <summary>
        /// Local time at which the device's online runtime began, derived from the runtime value
        /// read in TimeInfos.
        /// </summary>
        private DateTime metStartTime;
        private string newTimeFormat;
        private string currentTimeFormat;
        /// <summary>
        /// True forces TimeInfos to read the device clock and runtime; set initially and after each
        /// clock write, cleared after each successful TimeInfos.
        /// </summary>
        private bool newTimeUploadRequired = true;
        /// <summary>
        /// Counts full clock reads and is published in the SystemTimeDifference element's
        /// timeUploadCount attribute.
        /// </summary>
        private int timeUploadCount = 123;
        private ZalvarenSubDeviceId id;

        #endregion

        #region Public methods ================================================
		/// <summary>
		/// False means the current stage has not yet built its packet; doJob resets it on every
		/// stage change so the next stage starts with its setup step.
		/// </summary>
		bool StateInitialized = false;

        /// <summary>
        /// Merges the given variables into a fresh InstanceVariables(true) instead of keeping the
        /// caller's instance, so later merges in doJob change only this job's own set.
        /// </summary>
        public CommJobDynValuesPMobileJob(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, 
            DeviceDescription.Parameters parList, DeviceDescription.Transactions transactionsList,
            DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.dynamicValues;
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);
            this.parList = parList;
            this.context = context;
            dynVarList = new XmlDocument();
            id = new ZalvarenSubDeviceId(context.DeviceTypeId);
            onlineSimuInfo = 0;      
            loadAddDiagnosisInfo = false;
			timeUploadCount	= 123;
			newTimeUploadRequired = true;
            newJobParameterXml = new ArrayList();
            devDataChanged = false; 
            // Reported as the time format until a clock read supplies the device's value.
            currentTimeFormat = "0";
        }

        /// <summary>
        /// Only stores the new data and raises devDataChanged; the merge and the discarding of the
        /// current list happen at the next notStarted step, so the next cycle rebuilds the list.
        /// </summary>
        public override void NewDevData(InstanceVariables newDevData)
        {
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);

            devDataChanged = true;
        }

        /// <summary>
        /// Only queues the string; it is parsed by checkNewParameter when the next cycle starts.
        /// </summary>
        public override void SetJobParameter(string jobParameterXml)
        {
            newJobParameterXml.Add(jobParameterXml);
        }

		/// <summary>
		/// Both accessors are synchronized on the instance, so concurrent subscribe and unsubscribe
		/// calls do not interleave on the delegate field.
		/// </summary>
		internal event EditVariableEventDelegate OnEditVariable
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {editVariable += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {editVariable -= value;}
		}

		/// <summary>
		/// Performs one step per call; a cancel request takes precedence over a pause, and both
		/// release the packet and end the job, cancel as a failure with "Canceled" and pause as a
		/// success with an empty error.
		/// </summary>
		protected override void doJob()
        {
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
            }
            else
                if (pauseRequest)
                {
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
                { 
                    switch (state)
                    {

                        // Start of a cycle: apply pending device data and parameters, then either
                        // build a new list or refresh the existing one.
                        case States.notStarted:
                            pauseRequest = false;
                            if (devDataChanged)
                            {
                                devData.Merge(newDevData);
                                dynVarList = new XmlDocument();
                                devDataChanged = false;
                            }

                            checkNewParameter();

                            string xml;
                            // A fresh XmlDocument (from the constructor or after new device data)
                            // has empty InnerXml, which selects a full build.
                            if (dynVarList.InnerXml == "")       // if no dyn Variable list in memory 
                            {
                                dynValuesPMobileList = new DynValuesPMobileList(context,
                                                                    devData, parList, dictionary);
                                xml = dynValuesPMobileList.DynList(); // create list
                                dynVarList.LoadXml(xml);
                                // Marks the freshly built list with its build count so consumers
                                // can tell a rebuilt list from a refreshed one.
                                dynVarList.DocumentElement.SetAttribute("build", (++buildCnt).ToString()); // mark this builded list
                            }
                            else                                // if dyn Variable list in memory 
                            {
                                // Refreshes through the DynValuesPMobileList created when the list
                                // was last built; that object is only created in the branch above,
                                // so this path depends on an earlier build.
                                xml = dynValuesPMobileList.UpdateDynList(1);
                                dynVarList.LoadXml(xml);
                            }

                            state = States.setDynParam;
                            break;

                        // Takes a single call: only the upload packet is built here, and polling
                        // starts in getDynParam.
                        case States.setDynParam:
                            SetDynParam();
                            state = States.getDynParam;
                            StateInitialized = false;
                            break;

                        // GetDynParam returns true both on success and on a communication error;
                        // the extra check keeps the done state that setCommError set instead of
                        // moving on.
                        case States.getDynParam:
                            if (GetDynParam())
                                if (state != States.done)
                                {
                                    state = States.commStatisics;
                                    StateInitialized = false;
                                }
                            break;

                        // May take several calls while a statistics run is active; returns true at
                        // once when none is requested.
                        case States.commStatisics:
                            if (CommStatistics())
                            {
                                state = States.setTime;
                                StateInitialized = false;
                            }
                            break;

                        case States.setTime:
                            if (SetTime())
                            {
                                state = States.timeInfos;
                                StateInitialized = false;
                            }
                            break;

                        // The only place a normal cycle sets Success to true.
                        case States.timeInfos:
                            if (TimeInfos())
                            {
                                state = States.done;
                                StateInitialized = false;
                                Success = true;
                            }
                            break;

                        // Reports full progress and ends the job; restart moves a done job back to
                        // notStarted for the next cycle.
                        case States.done:
                            progress = new ProgressInfo(jobType, "", 100, false);
                            jobDone = true;
                            break;
                    }
                }
        }
        
        /// <summary>
        /// With status 0 or 1 the live list is returned; otherwise a copy is returned in which
        /// every value is blanked, along with error info carrying the status and lastError.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
		{
			CsrDynValues scd = new CsrDynValues();
			scd.Status = "0";
			if (commStatus <= 1)
			{
				scd.XmlData = dynVarList.InnerXml;
				res.SpecificData = scd;
			}
			else
			{
				// load dynValue List
				XmlDocument dynAbort = new XmlDocument();
				// Works on a copy so the stored list keeps its last good values for the next
				// cycle.
				dynAbort.LoadXml(dynVarList.InnerXml);
				// set device variables in dynAbort to status comm error
				dynAbort.DocumentElement.SetAttribute("commError", "1");
				XmlElement block;
				// The XPath selects only the direct children of each block under the root, so
				// NET_STATISTIK is reached but not the elements nested inside it.
				foreach (XmlNode node in dynAbort.SelectNodes("DynValues/*/*"))
				{
					block = node as XmlElement;
					// Only the first SetAttribute belongs to the if/else; valueStrFm is set to
					// "---" for every selected node, whatever its name.
					if (node.Name == "STATUS" || node.Name == "MstSTATUS")
					block.SetAttribute("valueStr", "140");
				else
					block.SetAttribute("valueStr", "");
					block.SetAttribute("valueStrFm", "---");
				}
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
				scd.XmlData = dynAbort.InnerXml;
				scd.Status = commStatus.ToString();
				res.SpecificData = scd;
			}
        }

        #endregion

        #region Private methods ===============================================

        /// <summary>
        /// Ends the job as failed without touching lastError.
        /// </summary>
        private void SetErrorStat() 
        {
            state = States.done;
            Success = false;
            jobDone = true;
        }

        /// <summary>
        /// Only a finished job is reset; the list, buildCnt and devData are kept, so the next cycle
        /// refreshes the existing list unless new device data arrived.
        /// </summary>
        protected override void restart()
        {
            if (state == States.done)
            {
                pauseRequest = false;
                state = States.notStarted;
            }
        }
        
        /// <summary>
        /// Releases the current packet but keeps the reference in comm.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// Builds the upload request whose reply GetDynParam reads by position: 21 parameters by
        /// default, one more for version "S" and two more for version "T", 24 at most. Each of the
        /// four measurement values is followed by the parameter that setValues reads as its unit
        /// code, so the pairs must stay adjacent.
        /// </summary>
        private void SetDynParam()
        {
            PlicsmobileFunctions PlicsmobileFunctions = new PlicsmobileFunctions();

            int i = 0;
			comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
			comm.AddParameter(++i, 8, true, IndexBytes("7,1,0"));	// CHANGECOUNTER_EB
			comm.AddParameter(++i, 72, true, IndexBytes("1,1"));	// STATUS
			comm.AddParameter(++i, 151, true, IndexBytes("11, 0"));	// SIGNAL
			comm.AddParameter(++i, 27, true, IndexBytes("0, 251, 2, 2"));// MstMW_proz
			comm.AddParameter(++i, 118, true, IndexBytes("0, 2, 1"));
			comm.AddParameter(++i, 27, true, IndexBytes("0, 251, 1, 2"));// MstMW_linproz
			comm.AddParameter(++i, 118, true, IndexBytes("0, 1, 1"));
			comm.AddParameter(++i, 27, true, IndexBytes("0, 251, 3, 2"));// MstMW_phys
			comm.AddParameter(++i, 118, true, IndexBytes("0, 3, 1"));
			comm.AddParameter(++i, 27, true, IndexBytes("0, 251, 4, 2"));// MstMW_skal	
			comm.AddParameter(++i, 118, true, IndexBytes("0, 4, 1"));
			comm.AddParameter(++i, 48, true, IndexBytes("15, 0, 1, 0"));// NET_PROVIDER			
			comm.AddParameter(++i, 42, true, IndexBytes("12, 0, 10"));// NET_STATE_REGISTRATION		
			comm.AddParameter(++i, 151, true, IndexBytes("3, 0"));// INTERNAL VOLTAGE
            if (PlicsmobileFunctions.IsCompatibleVersion("S", devData))
			    comm.AddParameter(++i, 48, true, IndexBytes("0, 0, 1, 0"));// Battery Load
			comm.AddParameter(++i, 48, true, IndexBytes("19, 0, 1, 0"));// SmsStat
			comm.AddParameter(++i, 48, true, IndexBytes("18, 0, 1, 0"));// MailStat
			comm.AddParameter(++i, 48, true, IndexBytes("16, 0, 1, 0"));// WebVvStat
			comm.AddParameter(++i, 48, true, IndexBytes("17, 0, 1, 0"));// WebVvEncodedStat
			comm.AddParameter(++i, 48, true, IndexBytes("3, 0, 1, 1"));// eB_Sensor_Type
			comm.AddParameter(++i, 48, true, IndexBytes("2, 0, 1, 1"));// eB_Sensor_Tag
			comm.AddParameter(++i, 48, true, IndexBytes("14, 0, 1, 1"));// eB_Sensor_Serialnumber
			if (PlicsmobileFunctions.IsCompatibleVersion("T", devData))
			{
				comm.AddParameter(++i, 48, true, IndexBytes("21, 0, 1, 0"));// SimcardID
				comm.AddParameter(++i, 48, true, IndexBytes("22, 0, 1, 0"));// SimcardId Stationarydata
			}
        }

        /// <summary>
        /// Returns false while the reply is pending and true once it is handled, either by filling
        /// the list or by ending the job on a communication error. Positions advance in exactly the
        /// order SetDynParam added the parameters.
        /// </summary>
        private bool GetDynParam()
        {
            int index = 1;
            PlicsmobileFunctions PlicsmobileFunctions = new PlicsmobileFunctions();

            if (comm.PollAsync() == false)
                return false;
            else
            {
                onlineSimuInfo = 0;             // 0-Info-bit 24-Simu-bit
                commStatus = comm.GetCommStatus();
                // Status 0 and 1 are both treated as a usable reply.
                if (commStatus > 1)
                {
                    setCommError();
                    return true;
                }
                else
                {
                    // Each XPath must match an element of the list; a missing node gives null
                    // here, and the SetAttribute call then throws a NullReferenceException.
                    XmlElement val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/CHANGECOUNTER_EB");
                    val.SetAttribute("valueStr", comm.GetDataString(index));
                    val.SetAttribute("status", "0");
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/STATUS");
					int perf = comm.GetDataInt(index);
                    val.SetAttribute("valueStr", perf.ToString());
                    val.SetAttribute("status", "0");
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SIGNAL");
                    val.SetAttribute("valueStr", comm.GetDataString(index));
                    // The same position is read as a string for valueStr and as a number for the
                    // formatted text, which has no decimals and a percent sign.
                    val.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(comm.GetDataFloat(index), 0) + "%");
                    val.SetAttribute("status", comm.GetParameterStatus(index).ToString());
                    val.SetAttribute("unitCode", "57");
                    val.SetAttribute("unitStr", "%");
                    index++;
                    // Holds the status of the last failing measurement value, so a failure of only
                    // MW_phys with status 3 gives MstSTATUS valueStr "3" and "E003".
                    int loopStat = 0;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001/MW_proz");
                    setValues(val, ref index, ref loopStat);
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001/MW_linproz");
                    setValues(val, ref index, ref loopStat);
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001/MW_phys");
                    setValues(val, ref index, ref loopStat);
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001/MW_skal");
                    setValues(val, ref index, ref loopStat);
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001/MstSTATUS");
                    if (loopStat == 0)
                    {
                        val.SetAttribute("valueStr", "0");
                        val.SetAttribute("valueStrFm", "OK");
                    }
                    else
                    {
                        val.SetAttribute("valueStr", loopStat.ToString());
                        val.SetAttribute("valueStrFm", "E" + loopStat.ToString("000"));
                    }
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/PROVIDER_NAME");
                    string providername = comm.GetDataString(index);
                    val.SetAttribute("valueStr", providername);
                    val.SetAttribute("valueStrFm", providername);  
                    index++;
                    // Bit flags: bit 0 selects the registration text, bit 1 attached, bit 2
                    // active, bit 3 GPRS versus CSD, bit 4 card available. For 0x1B, bits 0, 1, 3
                    // and 4 are set, giving the first text, attached "1", active "0", GPRS and
                    // card "1".
                    int regbits = comm.GetDataInt(index);
                    string net_state_regist = (regbits & 0x01) == 1 ? dictionary.Text("31310") : dictionary.Text("31164");
                    string net_state_attached = (regbits & 0x02) == 0x02 ? "1" : "0";
                    string net_state_active = (regbits & 0x04) == 0x04 ? "1" : "0";
                    string net_state_connectiontype = (regbits & 0x08) == 0x08 ? "GPRS" : "CSD";
                    string cardstate_available = (regbits & 0x10) == 0x10 ? "1" : "0";
                    index++; 
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/ROAMING_ACTIVE");
                    val.SetAttribute("valueStr", net_state_regist);
                    val.SetAttribute("valueStrFm", net_state_regist);

                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/NET_CONNECTION_TYPE");
                    val.SetAttribute("valueStr", net_state_connectiontype);
                    val.SetAttribute("valueStrFm", net_state_connectiontype);

                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/NET_ATTACHED");
                    val.SetAttribute("valueStr", net_state_attached);
                    val.SetAttribute("valueStrFm", net_state_attached);

                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/CARD_AVAILABLE");
                    val.SetAttribute("valueStr", cardstate_available);
                    val.SetAttribute("valueStrFm", cardstate_available);

                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/CARD_ACTIVATED");
                    val.SetAttribute("valueStr", net_state_active);
                    val.SetAttribute("valueStrFm", net_state_active);

                    // Conditions are checked in priority order: missing card first, then an
                    // inactive card, then not attached, else the last text. Only a missing card
                    // changes the foreground colour value used for NET_STATE and IMEI_NUMBER.
                    string net_state = "---";
                    string imei_foreColor = "0";
                    if (cardstate_available == "0")
                    {
                        net_state = dictionary.Text("dana_sId_501");
                        imei_foreColor = (0xFF0000).ToString();
                    }
                    else if (net_state_active == "0")
                        net_state = dictionary.Text("Dana_sId_2x");
                    else if (net_state_attached == "0")
                        net_state = dictionary.Text("Dana_sId_1x");
                    else
                        net_state = dictionary.Text("Dana_sId_3x");

                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/NET_STATE");
                    val.SetAttribute("valueStr", net_state);
                    val.SetAttribute("valueStrFm", net_state);
                    val.SetAttribute("foreColor", imei_foreColor);

                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/IMEI_NUMBER");
                    // The IMEI comes from the stored device data, not from this reply.
                    val.SetAttribute("valueStr", devData.GetVariable("ImeiNumber").ValueStr);
                    val.SetAttribute("valueStrFm", devData.GetVariable("ImeiNumber").ValueStr);
                    val.SetAttribute("foreColor", imei_foreColor);

                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/INTERNAL_VOLTAGE");
                    // The raw value is divided by 1000, so 3600 becomes 3.6, shown with three
                    // decimals. No increment follows here because each later block increments
                    // before reading.
                    double voltage = comm.GetDataFloat(index) / 1000.0;
                    val.SetAttribute("valueStr", voltage.ToString());
                    val.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(voltage, 3));

                    // GSM Battery is used from firmware 
                    if (PlicsmobileFunctions.IsCompatibleVersion("S", devData))
                    {
                        // With version "S" the battery value takes the position after the voltage,
                        // shifting every later read by one.
                        index++;
                        val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/Battery_Load");
                        string batteryLoad = comm.GetDataString(index);
                        val.SetAttribute("valueStr", batteryLoad);
                        val.SetAttribute("valueStrFm", batteryLoad);
                    }
                    // net statistik
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/NET_STATISTIK/SMS");
                    string netStat = comm.GetDataString(index);
                    val.SetAttribute("valueStr", netStat);
                    val.SetAttribute("valueStrFm", netStat);
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/NET_STATISTIK/MAIL");
                    netStat = comm.GetDataString(index);
                    val.SetAttribute("valueStr", netStat);
                    val.SetAttribute("valueStrFm", netStat);
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/NET_STATISTIK/WEB_VV");
                    netStat = comm.GetDataString(index);
                    val.SetAttribute("valueStr", netStat);
                    val.SetAttribute("valueStrFm", netStat);
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/NET_STATISTIK/WEB_VV_ENCODED");
                    netStat = comm.GetDataString(index);
                    val.SetAttribute("valueStr", netStat);
                    val.SetAttribute("valueStrFm", netStat);
                    // eB sensor data
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/EB_001/EbSensorTypeText");
                    val.SetAttribute("valueStr", comm.GetDataString(index));
                    val.SetAttribute("valueStrFm", comm.GetDataString(index));
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/EB_001/EbSensorTag");
                    val.SetAttribute("valueStr", comm.GetDataString(index));
                    val.SetAttribute("valueStrFm", comm.GetDataString(index));
                    index++;
                    val = (XmlElement)dynVarList.SelectSingleNode("DynValues/EB_001/EbSensorSerialnumberText");
                    val.SetAttribute("valueStr", comm.GetDataString(index));
                    val.SetAttribute("valueStrFm", comm.GetDataString(index));

                    if (PlicsmobileFunctions.IsCompatibleVersion("T", devData))
                    {
                        index++;
                        val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SIMCARD_ID");
                        string simCardId = comm.GetDataString(index);
                        val.SetAttribute("valueStr", simCardId);
                        val.SetAttribute("valueStrFm", simCardId);
                        index++;
                        val = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SIMCARD_STATIONARYDATA");
                        string simCardIdStationarydata = comm.GetDataString(index);
                        val.SetAttribute("valueStr", simCardIdStationarydata);
                        val.SetAttribute("valueStrFm", simCardIdStationarydata);
                        // Keeps index one past the last read; nothing further is read from this
                        // reply.
                        index++;
                    }
                    
                    // Lets DynValuesPMobileList update the list's device status from the values
                    // just written before the simulation flag is set.
                    DynValuesPMobileList.SetDeviceStatus(dynVarList, context, dictionary);
                    dynVarList.DocumentElement.SetAttribute("simulation", onlineSimuInfo.ToString());
                    return true;
                }
            }
        }

        /// <summary>
        /// Consumes two reply positions, a value and its unit, and advances idx by two either way.
        /// A non-zero value status marks the element with "---" and records the status in loopStat,
        /// leaving dval at 0.0. A readable unit sets unitCode and unitStr and rewrites valueStrFm
        /// with the scale that FormatInfo returns for that unit, replacing the text based on
        /// formatInfo.
        /// </summary>
        private void setValues(XmlElement block, ref int idx, ref int loopStat)
        {
            double dval = 0.0;
            int l_stat = comm.GetParameterStatus(idx);
            if (l_stat == 0)
            {
                dval = comm.GetDataFloat(idx);
				int fi = DtmMethodsBase.IntParse(block.GetAttribute("formatInfo"));
                block.SetAttribute("valueStr", dval.ToString());
                block.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(dval, fi));
            }
            else
            {
                loopStat = l_stat;
                block.SetAttribute("status", l_stat.ToString());
                block.SetAttribute("valueStrFm", "---");
            }
            idx++;
            l_stat = comm.GetParameterStatus(idx);
            if (l_stat == 0)
            {
                int unit = comm.GetDataInt(idx);
                UnitList unitList = new UnitList(UnitList.Table.System);
                block.SetAttribute("unitCode", unit.ToString());
                block.SetAttribute("unitStr", unitList.Unit(unit));
				MetScanPrMethods scanMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
				DtmMethodArgument arguments = new DtmMethodArgument(devData, context, dictionary);
				int scale = scanMethods.FormatInfo(arguments, unit,3);
                block.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(dval, scale));  // format is also set in setValue Method
            }
            idx++;
        }

	    /// <summary>
	    /// Returns true when this stage is finished. With diagnosis enabled, the first call only
	    /// creates the statistics object and returns false. Later calls forward to it until it
	    /// reports completion, then drop it so the next cycle starts a new run. A non-zero status
	    /// from the statistics run marks the job as failed and done.
	    /// </summary>
	    private bool CommStatistics()
        {
			bool successful = true;
            if (sbStat == null)
            {
                if (loadAddDiagnosisInfo)
                {
                    sbStat = new SbStatisticsPM(commServer, context, devData);
                    successful = false;
                }
            }
            else
            {
                successful = sbStat.CommStatistics(dynVarList);
                if (successful)
                {
                    if (sbStat.CommStatus > 0)
                        SetErrorStat();
                    sbStat = null;
                    successful = true;
                }
            }
            return successful;
        }

        /// <summary>
        /// Runs in three phases over several calls: build and send the clock write, then wait for
        /// the write and request the change counter, then wait for the counter, report it and clear
        /// the request. Returns true at once when no clock write was requested.
        /// </summary>
        private bool SetTime()
        {
            if (!setTimeRequest)
                return true;	// set time file not requested

            if (!StateInitialized)
            {
                timeSubStateLoadCC = false;
                // The written time is the PC time shifted by the requested difference; with a
                // difference of -3600 the device is set one hour behind the PC.
                DateTime time = DateTime.Now.AddSeconds(newTimeDifference);
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, 68, true, IndexBytes("0,0,1,0"));	// YEAR
                comm.SetData(1, time.Year.ToString());
                comm.AddParameter(2, 68, true, IndexBytes("0,1,1,0"));	// MONTH
                comm.SetData(2, time.Month.ToString());
                comm.AddParameter(3, 68, true, IndexBytes("0,2,1,0"));	// DAY
                comm.SetData(3, time.Day.ToString());
                comm.AddParameter(4, 68, true, IndexBytes("0,3,1,0"));// HOUR                       
                comm.SetData(4, time.Hour.ToString());
                comm.AddParameter(5, 68, true, IndexBytes("0,4,1,0"));// MINUTE   
                comm.SetData(5, time.Minute.ToString());
                comm.AddParameter(6, 68, true, IndexBytes("0,5,1,0"));// SECOND   
                comm.SetData(6, time.Second.ToString());

				MetScanPrMethods scanMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
				DtmMethodArgument arguments = new DtmMethodArgument(devData, context, dictionary);
                if (scanMethods.TimeFormatAvailable(arguments))
                {
                    comm.AddParameter(7, 34, true, IndexBytes("3"));	// Time Format
                    comm.SetData(7, newTimeFormat);
                    // The new format is reported to subscribers when the write is built, before
                    // the device has answered.
                    if (editVariable != null) editVariable(this, "TimeFormat", newTimeFormat, false); // store in device data
                }
                StateInitialized = true;
                return false;
            }
            else if (timeSubStateLoadCC)		// request new change counter of eB
            {
                if (comm.PollAsync())			// wait for EBVV-response
                {
                    if (editVariable != null) editVariable(this, "ChangeCounterSb", comm.GetDataString(1), false); // store in device data
                    // Forces TimeInfos to read the clock back after the change counter arrives.
                    newTimeUploadRequired = true;
                    setTimeRequest = false;
                    timeSubStateLoadCC = false;
                    return true;
                }
            }
            else
            {
                if (comm.PollAsync())				// wait for write response
                {
                    // Set here as well, so TimeInfos rereads the clock even if the later counter
                    // read is not finished within this cycle.
                    newTimeUploadRequired = true;
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);    // read now
                    comm.AddParameter(1, 8, true, IndexBytes("6,1,0"));// CC_EB
                    timeSubStateLoadCC = true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first call builds the upload packet, which has no parameters when no full read is
        /// needed. The second and later calls wait for the reply. On status 0 the time elements are
        /// filled and true is returned; any other status ends the job as failed.
        /// </summary>
        private bool TimeInfos()
        {
            if (!StateInitialized)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                if (newTimeUploadRequired)	// read write adjusted time values including LS setting
                {
                    comm.AddParameter(1, 68, true, IndexBytes("0,0,1,0"));	// YEAR
                    comm.AddParameter(2, 68, true, IndexBytes("0,1,1,0"));	// MONTH
                    comm.AddParameter(3, 68, true, IndexBytes("0,2,1,0"));	// DAY
                    comm.AddParameter(4, 68, true, IndexBytes("0,3,1,0"));	// HOUR
                    comm.AddParameter(5, 68, true, IndexBytes("0,4,1,0"));	// MINUTE
                    comm.AddParameter(6, 68, true, IndexBytes("0,5,1,0"));	// SECOND
                    comm.AddParameter(7, 69, true, IndexBytes("1"));		// online runtime
					MetScanPrMethods scanMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
					DtmMethodArgument arguments = new DtmMethodArgument(devData, context, dictionary);
                    if (scanMethods.TimeFormatAvailable(arguments))
                        comm.AddParameter(8, 34, true, IndexBytes("3"));	// Time Format

                }
                StateInitialized = true;
                return false;
            }
            else
            {
                if (comm.PollAsync())
                {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0)
                    {
                        System.Xml.XmlElement val = (System.Xml.XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SystemTime");
                        DateTime time;
                        if (newTimeUploadRequired)
                        {
                            time = new DateTime(comm.GetDataInt(1), comm.GetDataInt(2), comm.GetDataInt(3),
                                                comm.GetDataInt(4), comm.GetDataInt(5), comm.GetDataInt(6));
                            // Converts the OLE date difference in days to seconds; a device at
                            // 10:00:30 against a PC at 10:00:00 gives 30, published as "30".
                            actualTimeDifference = (time.ToOADate() - DateTime.Now.ToOADate()) * 24.0 * 3600.0;
							MetScanPrMethods scanMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
							DtmMethodArgument arguments = new DtmMethodArgument(devData, context, dictionary);
                            if (scanMethods.TimeFormatAvailable(arguments))
                                currentTimeFormat = comm.GetDataString(8);
                            timeUploadCount++;
                        }
                        else
                            time = DateTime.Now.AddSeconds(actualTimeDifference);
                        // GetNamedItem only finds attributes that already exist, so the list must
                        // define valueStr, valueStrFm, timeUploadCount and timeFormat on these
                        // elements.
                        val.Attributes.GetNamedItem("valueStr").Value = time.ToOADate().ToString();
                        val.Attributes.GetNamedItem("valueStrFm").Value = time.ToString();
                        val = (System.Xml.XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SystemTimeDifference");
                        val.Attributes.GetNamedItem("valueStr").Value = actualTimeDifference.ToString("0");
                        val.Attributes.GetNamedItem("valueStrFm").Value = actualTimeDifference.ToString("0");
                        val.Attributes.GetNamedItem("timeUploadCount").Value = timeUploadCount.ToString("0");
                        val.Attributes.GetNamedItem("timeFormat").Value = currentTimeFormat;
                        val = (System.Xml.XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/OnTime");
                        //metStartTime ist die aktuelle Zeit minus der Zeitdifferenz, die vom Gerät geliefert wird
                        //Ich mache das nur bei neuer Uhrzeit da MetStartTime durch mehrere LoopDurchläufe gehen kann
                        if (newTimeUploadRequired)
                        {
							// Position 7 is the online runtime in seconds; a runtime of 7200
							// places metStartTime two hours before now.
							double comdatafloat = comm.GetDataFloat(7);
							metStartTime = DateTime.Now.AddSeconds(- comdatafloat);
                        }
                        //TimeSpan ist die absolute Zeit zwischen dem Jetzt und dem Zeitpunkt, an dem das Gerät gestartet wurde
                        //Sie wird sekündlich neu errechnet
						TimeSpan timeSpan = DateTime.Now.Subtract(metStartTime);
                        // TimeSpan.Seconds is only the seconds component (0 to 59), so a span of 2
                        // h 0 min 5 s gives "5"; the formatted text uses the whole span.
                        val.Attributes.GetNamedItem("valueStr").Value = timeSpan.Seconds.ToString();
                        val.Attributes.GetNamedItem("valueStrFm").Value = DocumentationUtil.FormatTimeSpan(timeSpan, dictionary);
                        // reset time upload status
                        newTimeUploadRequired = false;
                        return true;
                    }
                    else
                    {
                        SetErrorStat();
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns at once on an empty queue; otherwise copies and clears the queue inside
        /// lock(this) and parses the copy outside the lock. Entries are applied in order, so a
        /// later SetTime in the same batch overrides an earlier one.
        /// </summary>
        private void checkNewParameter()
        {
            if (newJobParameterXml.Count == 0)
                return;

            ArrayList myNewJobParameterXml = new ArrayList();
            lock (this)
            {
                myNewJobParameterXml = (ArrayList)newJobParameterXml.Clone();
                newJobParameterXml.Clear();
            }

            for (int i = 0; i < myNewJobParameterXml.Count; i++)
            {
                XmlDocument doc = new XmlDocument();
                // Malformed XML makes LoadXml throw, and this exception is not caught here.
                doc.LoadXml((string)myNewJobParameterXml[i]);
                if (doc.DocumentElement != null)
                {
                    // The else binds to the inner if, so any enabled value other than "1" disables
                    // the diagnosis info, while other element names leave the flag unchanged.
                    if (doc.DocumentElement.Name == "AdditionalDiagnosisInfo")
                        if (doc.DocumentElement.GetAttribute("enabled") == "1")
                            loadAddDiagnosisInfo = true;
                        else
                            loadAddDiagnosisInfo = false;
                    if (doc.DocumentElement.Name == "SetTime")
                    {
                        setTimeRequest = true;
                        // Parsed with the current culture; a missing difference attribute gives an
                        // empty string, and Double.Parse throws a FormatException on it.
                        newTimeDifference = Double.Parse(doc.DocumentElement.GetAttribute("difference"));
                        newTimeFormat = doc.DocumentElement.GetAttribute("format");
                    }
                }
            }
        }

        /// <summary>
        /// Ends the job as failed after a communication error; GetSpecificData then reports
        /// commStatus and lastError.
        /// </summary>
        private void setCommError()
        {
            state = States.done;
            Success = false;
            jobDone = true;
        }

        #endregion
    }
}
