/*
 * Carries out the host side of the view: plug-in pages and assistants call in with named actions,
 * and the view answers by starting communication jobs, forwarding messages to the backoffice or
 * refreshing its own display. DoActions is the single dispatcher: most action strings become a
 * JobRequestData that is handed to startCommJob, and the outcome is reported as "1" or "0". An
 * assistant is held in the shared assistent field, shown in a panel that slides up over the page
 * area, and wired by events back into DoActions and startCommJob. When the assistant finishes, the
 * layout is restored, returned data is merged into devData, and a download to the device may
 * follow. Only one assistant exists at a time: it is reused while the field is set and cleared
 * when it finishes.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
    public partial class MainView : ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlBase, ZALVAREN.EddDtmSuite.Runtime.GUI.IHostInterface
    {
        /// <summary>
        /// Load handler: the assistant and echo-curve areas start hidden, and both remembered
        /// splitter positions start at half the parameter panel height, so a panel 400 high gives
        /// 200 for each.
        /// </summary>
        private void UserControl1_Load(object sender, System.EventArgs e)
        {
            Debugger.Log(0, "MainView", "MainView Load");
            panelExtra.Visible = false;
            splitterPage.Visible=false;
            // this GUI was opend, but empty. Just restore the splitter to middle position
            iSplitterPositionBottom = panelParameter.Height / 2;
            iSplitterPositionPageBottom = panelParameter.Height / 2;
        }

        /// <summary>
        /// Exposes the FDT application id the view was opened with; the assistant-finish handler
        /// compares the same field to decide whether the view closes.
        /// </summary>
        public int FdtAppId()
        {
            return this.fdtAppId;
        }

        #region IHostInterface
        /// <summary>
        /// Called after parameters change, whether by a page, a pressure offset calculation, an
        /// offline slave (de)activation or a finished assistant. The flag picks between a full tree
        /// rebuild and a lighter marking of changed tree entries; the info, lock-mode and status
        /// bar refreshes always run afterwards.
        /// </summary>
        public void OnParameterChanged(bool treeUpdateRequired)
        {
            // get the current dataset state
            devData.ProvDataSetState = devData.BuildDatasetStatus();

            // The dataset state was recomputed above this check, so the download decision in
            // assistent_OnAssistentFinished, which reads ProvDataSetState, sees the state that
            // includes the change just made.
            if (treeUpdateRequired == true)
                buildTree(true);
            else
                setTreeChangedInfo();
            
            setInfo();
            setLockMode();
            updateStatusBar();
        }

        /// <summary>
        /// Navigation request from a page or plug-in. The page id is looked up as a node tag
        /// anywhere in the tree; a page that has no tree node is still shown, through showPage.
        /// </summary>
        public void ShowPage(string pageId)
        {
            // Assigning the search result also clears the selection when no node carries this tag,
            // so the null check below sees the lookup result.
            treeView1.SelectedNode = getSubTreeNodeByTag(pageId, this.treeView1.Nodes);
            if (treeView1.SelectedNode != null)
                treeView1.SelectedNode.EnsureVisible();
            else
                showPage(pageId);
        }

        /// <summary>
        /// any requests to the backoffice from plug-ins
        /// </summary>
        public string DoActions(string actionType, string actionData)
        {
            // Plug-ins that pass no block number are served as block 0.
            return DoActions(actionType, actionData, 0);
        }

        /// <summary>
        /// The action type string selects the case below. Any string not listed goes to the default
        /// case, which passes it unchanged to the backoffice, so new backoffice messages need no
        /// case here. The return value is "1" or "0" for cases that start a job, the backoffice
        /// reply for forwarded messages, and "" for cases that set no result.
        /// </summary>
        public string DoActions(string actionType, string actionData, int blockNo)
        {
            // Cases that only act locally leave this empty, so callers get "" and not "0" from
            // them.
            string result = "";

            // One request object is built per call and tagged with this view's invoke id. Cases
            // that do not set HideProgress, SendFdtOnProgress or BlockingGui keep whatever
            // defaults JobRequestData gives them.
            ZALVAREN.EddDtmSuite.Runtime.JobRequestData rd = new ZALVAREN.EddDtmSuite.Runtime.JobRequestData();
            rd.GuiId = this.fdtInvokeId;

            switch (actionType)
            {
                // Both actions change what kind of device the data describes, so after the
                // backoffice has handled the message the whole local model is rebuilt: the data
                // sets are replaced, a fresh context is fetched, and the tree, the device data and
                // the current page are reloaded, in that order.
                case "ChangeDeviceType":
                case "ChangeMet391Sil":
                {
                    result = base.sendMessageToBoString(actionType,actionData);

                    // Both data sets are replaced with new instances, so any reference to the
                    // previous devData held elsewhere no longer sees updates made by this view.
                    instanceData = new ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables(true);
                    devData = new ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables(true);
                    // The new context comes from the DTM core as a serialized string, which is
                    // deserialized and then made the current context.
                    string contextSerialized = dtmCore.SendPrivateMessage("GetContext", "");
                    ZALVAREN.EddDtmSuite.Runtime.DtmContext dc = ZALVAREN.EddDtmSuite.Runtime.DtmContext.DeSerialize(contextSerialized);
                    // The FDT container is copied over from the context in use, so the new context
                    // keeps the container this view runs in rather than the one that came out of
                    // deserialization.
                    dc.SpecificFunctionContext.FdtContainer = context.SpecificFunctionContext.FdtContainer;
                    dc.SpecificFunctionContext.FdtContainer = context.SpecificFunctionContext.FdtContainer;
                    context = dc;
                    // The function set is resolved again from the new namespace, because the
                    // device type change can select a different set of device functions.
                    context.FunctionCall = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    
                    // The tree must be loaded after context has been replaced, since it reads the
                    // device type id from the new context.
                    loadTreeData(context.DeviceTypeId);
                    loadDeviceData();

                    // The page on display is re-initialized with the new context and data sets; it
                    // is reached through the page interface, because pageControl is held as a
                    // general control.
                    ZALVAREN.EddDtmSuite.Runtime.GUI.IPageInterface pif = pageControl as ZALVAREN.EddDtmSuite.Runtime.GUI.IPageInterface;
                    pif.InitPage(context, paramList, currentPage, this, devData, viewSettings, blockNo, dictionary);
                    break;
                }
                // Opens an assistant in the sliding panel. No job is started here, so the result
                // stays "".
                case "StartAssistent":
                {
                    startAssistent(actionData, blockNo);
                    break;
                }
                case "Reset":
                {
                    // Cases of this form only pick the job type and pass actionData through as the
                    // job's specific data. The bool from startCommJob becomes "1" for a started
                    // job and "0" for a refused one.
                    rd.JobType = CommJob.JobTypes.reset;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "DeviceDetails":
                {
                    // Same job pattern, but with progress shown, no FDT progress events and the
                    // GUI left usable while device details are read.
                    rd.JobType = CommJob.JobTypes.deviceDetails;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = false;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "ChangeDeviceAddress":
                {
                    rd.JobType = CommJob.JobTypes.changeDeviceAddress;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "FalseSignal":
                {
                    // get echo data
                    rd.JobType = CommJob.JobTypes.falseSignal;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "FalseSignalCurveBlob":
                {
                    // get echo data from blob and write it into runtime database
                    rd.JobType = CommJob.JobTypes.falseSignalCurveBlob;
                    rd.GuiId = this.fdtInvokeId;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "PressureOffsetCalculation":
                {
                    // Runs locally without a job; only when the calculation reports true are the
                    // displays refreshed, and without a tree rebuild.
                    if (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.PlicsMethods.PressureOffsetCalculation(context, instanceData, devData, mvList))
                        this.OnParameterChanged(false);
                    break;
                }
                case "DcMeasurement":
                {
                    rd.JobType = CommJob.JobTypes.dcMeasurement;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "DeviceTrend":
                {
                    rd.JobType = CommJob.JobTypes.deviceTrend;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "EchoCurveStorage":
                {
                    rd.JobType = CommJob.JobTypes.echoCurveStorage;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "LockUnlock":
                {
                    // The job type depends on the device: the listed device type ids are checked
                    // first, and only then the platform, so a device with one of those ids gets
                    // its own locking job whatever its platform is.
                    if (context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391")
                        rd.JobType = CommJob.JobTypes.lockingMET;
                    else if (context.DeviceTypeId == "160820")
                        rd.JobType = CommJob.JobTypes.lockingDis82;
                    else if (context.Plattform == "P3")
                        rd.JobType = CommJob.JobTypes.lockingP3;
                    else if (context.Plattform == "P2")
                        rd.JobType = CommJob.JobTypes.lockingProTrac;

                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "EventList":
                {
                    {
                        rd.JobType = CommJob.JobTypes.eventList;
                        rd.SpecificData = actionData;
                        rd.HideProgress = false;
                        rd.SendFdtOnProgress = false;
                        rd.BlockingGui = true;
                        if (startCommJob(rd) == false)
                            result = "0";
                        else
                            result = "1";
                    }
                    break;
                }
                case "ErrorList":
                {
                    {
                        rd.JobType = CommJob.JobTypes.errorList;
                        rd.SpecificData = actionData;
                        rd.HideProgress = false;
                        rd.SendFdtOnProgress = false;
                        rd.BlockingGui = true;
                        if (startCommJob(rd) == false)
                            result = "0";
                        else
                            result = "1";
                    }
                    
                    break;
                }
                case "EventTestMet":
                case "EventTestMetDelayed":
                {
                    {
                        rd.JobType = CommJob.JobTypes.eventTestMet;
                        rd.SpecificData = actionData;
                        // The delayed variant runs the same job without blocking the GUI; the
                        // plain variant keeps the request's default blocking.
                        if (actionType == "EventTestMetDelayed")
                            rd.BlockingGui = false;
                        if (startCommJob(rd) == false)
                            result = "0";
                        else
                            result = "1";
                    }
                    break;
                }
                case "GetCounts":
                case "GetCountsDynamic":
                {
                    {
                        rd.JobType = CommJob.JobTypes.dataCollect;
                        rd.SpecificData = actionData;
                        // The dynamic variant lets the user keep working and sends no FDT progress
                        // while counts are collected; the plain variant keeps the defaults.
                        if (actionType == "GetCountsDynamic")
                        {
                            rd.BlockingGui = false;
                            rd.SendFdtOnProgress = false;
                        }
                        if (startCommJob(rd) == false)
                            result = "0";
                        else
                            result = "1";
                    }
                    break;
                }
                case "Standardization":
                {
                    rd.JobType = CommJob.JobTypes.standardization;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "VaporCalculate":
                {
                    rd.JobType = CommJob.JobTypes.vaporCalculate;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "ModbusRegister":
                {
                    rd.JobType = CommJob.JobTypes.modbusRegister;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "OffsetCorrection":
                {
                    rd.JobType = CommJob.JobTypes.offsetCorrection;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "CancelOffsetCorrection":
                {
                    // hide the progress and cancel the current communication
                    rd.JobType = CommJob.JobTypes.offsetCorrection;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    // No new job is started here. The request describing an offset correction job
                    // is serialized and sent to the backoffice as "CancelCommJob", and the
                    // backoffice reply becomes the result.
                    result = base.sendMessageToBoString("CancelCommJob", rd.Serialize());
                    break;
                }
                case "OffsetCorrectionBarP3":
                {
                    rd.JobType = CommJob.JobTypes.offsetCorrectionBarP3;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "CancelDataCollect":
                {
                    string collectData = "";

                    // The cancel request is built only when the pending job is a data collection,
                    // so other running jobs are not given the cancel data.
                    if (pendingCommJob != null && pendingCommJob.JobType == CommJob.JobTypes.dataCollect)
                    {
                        XmlDocument x = new XmlDocument();
                        // The data has the form <DataCollect Action="Cancel"/>: an empty root
                        // element that carries only the action attribute.
                        x.LoadXml("<DataCollect/>");
                        XmlElement root = x.SelectSingleNode("DataCollect") as XmlElement;
                        root.SetAttribute("Action", "Cancel");
                        collectData = x.InnerXml.ToString();
                        rd.JobType = CommJob.JobTypes.dataCollect;
                        rd.SpecificData = collectData;
                        rd.HideProgress = false;
                        rd.SendFdtOnProgress = false;
                        rd.BlockingGui = true;
                    }
                    // The cancel is handed to the running job as new job data through
                    // "SetCommJobData", not as a new job, and the backoffice reply is returned.
                    result = base.sendMessageToBoString("SetCommJobData", collectData);
                    break;
                }
                case "CancelVaporCalculate":
                {
                    string vaporData = "";

                    // Same pattern as the data collection cancel, for a pending vapor calculation;
                    // the data sent is <VaporCalc Action="Cancel"/>.
                    if (pendingCommJob != null && pendingCommJob.JobType == CommJob.JobTypes.vaporCalculate)
                    {
                        XmlDocument x = new XmlDocument();
                        x.LoadXml("<VaporCalc/>");
                        XmlElement root = x.SelectSingleNode("VaporCalc") as XmlElement;
                        root.SetAttribute("Action", "Cancel");
                        vaporData = x.InnerXml.ToString();
                        rd.JobType = CommJob.JobTypes.vaporCalculate;
                        rd.SpecificData = vaporData;
                        rd.HideProgress = false;
                        rd.SendFdtOnProgress = false;
                        rd.BlockingGui = true;
                    }
                    result = base.sendMessageToBoString("SetCommJobData", vaporData);
                    break;
                }
                case "SilDocument":
                {
                    rd.JobType = CommJob.JobTypes.silDocument;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "ERCalculate":
                {
                    rd.JobType = CommJob.JobTypes.erCalculate;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "ProbeLenCalculate":
                {
                    rd.JobType = CommJob.JobTypes.probeLenCalculate;
                    rd.SpecificData = actionData;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "StartProofTest":
                {
                    rd.JobType = CommJob.JobTypes.silProofTest;
                    rd.SpecificData = actionData;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "SlaveActivation":
                case "SlaveDeactivation":
                {
                    // The function set for the current namespace is cast to the P3 bar functions,
                    // because SlaveActivation is called on that type.
                    ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3BarFunctions mb = (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3BarFunctions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    // actionData is replaced with what SlaveActivation returns for the requested
                    // action type, and that text becomes the job data below.
                    actionData = mb.SlaveActivation(actionType, new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(devData, context, dictionary, 0, paramList));
                    // Online, the activation is sent to the device as a blocking job. Offline, no
                    // job is started and the tree is rebuilt instead, and the result stays "".
                    if (context.CommunicationPossible == true)
                    {
                        rd.JobType = CommJob.JobTypes.slaveActivation;
                        rd.SpecificData = actionData;
                        rd.BlockingGui = true;
                        if (startCommJob(rd) == false)
                            result = "0";
                        else
                            result = "1";
                    }
                    else
                        this.OnParameterChanged(true);
                    break;
                }
                case "ResetChangeCountersAndParameterStates":
                {
                    // The view's invoke id goes along as the data, and the backoffice reply is not
                    // passed back, so the caller gets "".
                    base.sendMessageToBoString("ResetChangeCountersAndParameterStates", this.fdtInvokeId);
                    break;
                }
                case "Upload":
                {
                    rd.JobType = CommJob.JobTypes.uploadGui;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "UploadPage":
                {
                    // Same settings as "Upload" above; only the job type differs.
                    rd.JobType = CommJob.JobTypes.uploadGuiNonSync;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "Download":
                {
                    rd.JobType = CommJob.JobTypes.downloadGui;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "HwExchange":
                {
                    // The restored data set of the old device goes into the new electronics.
                    rd.JobType = context.Plattform == "P3" ? CommJob.JobTypes.hardwareExchangeP3 : CommJob.JobTypes.hardwareExchangeP2;
                    // The GUI blocking flag is not set for the hardware exchange, so it keeps the
                    // request's default.
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "assistantDownload":
                {
                    rd.JobType = CommJob.JobTypes.assistantDownload;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "UpdateDynamicVariables":
                {
                    // Dynamic values are only requested when synchronized mode is off and both the
                    // dynamic value store and the trend manager exist; otherwise this action does
                    // nothing.
                    if (context.SynchronizedModeActive != true)
                    {
                        if (dynValues != null)
                        {
                            if (dtmTrendManager!= null)
                            {
                                ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase mb = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                                // The function set decides which dynamic variables the current
                                // page needs, given whether simulation is active and whether trend
                                // recording is on.
                                string[] dynVarListForPage = mb.DynVariablesListForPage(currentPage.Name, new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(devData, context, dictionary, 0, paramList), this.dynValues.SimulationActive, dtmTrendManager.RecordOn);
                                this.dynValues.Add(currentPage.Name, dynVarListForPage);
                                // The list is registered under the page name first, and a job is
                                // started only when the combined request XML is non-empty; an
                                // empty request means there is nothing to read. No result is
                                // reported back.
                                if (this.dynValues.GetRequestDataXml() != "")
                                    this.startCommJob(JobRequestData.CreateJobRequestDataDynValues(this.dynValues.GetRequestDataXml()));
                            }
                        }
                    }
                    break;
                }
                case "LinearizationAssiDownload":
                {
                    rd.JobType = CommJob.JobTypes.linearizationAssiDownload;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = false;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "SensorTrim":
                {
                    rd.JobType = CommJob.JobTypes.sensorTrimBarP3;
                    rd.SpecificData = actionData;
                    rd.HideProgress = false;
                    rd.SendFdtOnProgress = false;
                    rd.BlockingGui = true;
                    if (startCommJob(rd) == false)
                        result = "0";
                    else
                        result = "1";
                    break;
                }
                case "updateOnlineData":
                {
                    // this is for the assistent runtime
                    if (assistent != null)
                    {
                        // While an assistant is open it is given the serialized devData; with no
                        // assistant the result stays "".
                        result = devData.Serialize();
                    }
                    break;
                }
                default:
                {
                    // Unlisted action types, including ones plug-ins define for the backoffice,
                    // are forwarded unchanged.
                    result = base.sendMessageToBoString(actionType, actionData);
                    break;
                }
            }

            return result;
        }

        public bool StartCommJob(ZALVAREN.EddDtmSuite.Runtime.JobRequestData rd)
        {
            // Public entry point through which pages start a prepared job with the same handling
            // the view uses itself.
            return this.startCommJob(rd);
        }
        
        /// <summary>
        /// Every DTM should travers its pages to recalculate the current layout
        /// 
        /// </summary>
        public void OnMinimalSizeChanged()
        {
            // The layout is recalculated through the same resize routine the view uses after an
            // assistant closes.
            resizeParameterPanel();
        }

        /// <summary>
        /// This is used by the assistant downloa module
        /// </summary>
        public ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables GetOnlineDeviceData()
        {
            // Returns instanceData, the data set kept apart from devData, which the pages edit and
            // which "updateOnlineData" serializes.
            return instanceData;
        }

        public bool AssistantMode()
        {
            // This view always answers false, so a caller can tell the main view apart from an
            // assistant host.
            return false;
        }
        #endregion

        #region assistent
        /// <summary>
        /// Starten des gewünschten Assistenten
        /// </summary>
        private void startAssistent(string actionData, int blockNo)
        {
            // The action data names the assistant. Each group of names maps to one assistant type,
            // and an existing assistant is reused rather than replaced.
            switch (actionData)
            {
                case "EditLintabAction":
                case "EditLintabTankAction" :
                {
                    
                    // The null checks in every group mean a second start while an assistant is
                    // open reuses that instance, whatever name was requested.
                    if (assistent == null)
                        assistent = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.AssistentTankEdit();
                    break;
                }
                case "StartDeviceTrendAssistent":
                case "StartCurrentCalibrationAssistent":
                case "StartOffsetCorrectionAssistent":
                case "StartEchoCurveStorageAssistent":
                case "StartLockAssistent":
                case "StartSilLockAssistent":
                case "StartLockedForVerifyAssistent":
                case "StartUnlockAssistent":
                case "StartLockP3Assistent":
                case "StartSilLockP3Assistent":
                case "StartUnlockP3Assistent":
                case "StartLockedForVerifyP3Assistent":
                case "StartNullCalibrationAssistent":
                case "StartCalibrationAssistent":
                {
                    if (assistent == null)
                        assistent = new ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentSensorControl();
                    break;
                }
                case "StartImportAssistent":
                case "StartSetupAssistent":
                case "StartSetupAssistentProTrac":
                case "StartDielectricAssistent":
                case "StartChangeAddressAssistent":
                case "StartFalseSignalAssistentP3":
                case "StartHwExchangeAssistent":
                {
                    if (assistent == null)
                        assistent = new ZALVAREN.EddDtmSuite.Runtime.GUI.GenericAssistent();
                    break;
                }
                case "StartLinearizationAssistent":
                case "StartLinearizationBar80Assistent":
                {
                    if (assistent == null)
                    {
                        // Before a linearization assistant is opened, the device functions are
                        // asked how to proceed: "download" starts a download instead of any
                        // assistant, "cancel" does nothing, and any other answer, or null, opens
                        // the generic assistant.
                        string result = (string)context.FunctionCall.InvokeFunction("StartLinearizationAssistentCheck", new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(devData, context, dictionary, 0, paramList), "");
                        if (result != null)
                        {
                            switch (result)
                            {
                                case "download":
                                {
                                    // In synchronized mode the device data is sent to the
                                    // backoffice first, so the download starts from the current
                                    // data; a refused download job shows an exclamation box.
                                    if (context.SynchronizedModeActive == true)
                                        this.sendDeviceDataToBo(true);
                                    if (startCommJob(CommJob.JobTypes.downloadGui) == false)
                                        context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("jdoe_sId_245"));
                                    return;
                                }
                                case "cancel":
                                {
                                    return;
                                }
                            }
                        }
                        // no special handling, so start generic linearization assistent
                        assistent = new GenericAssistent();
                    }
                    break;
                }
            }
            
            // Reached only when the name matched no group and no assistant was already open; the
            // error is reported through the context and nothing is shown.
            if (assistent == null)
            {
                context.SpecificFunctionContext.OnError("Unknown Assistent:" + actionData);
                return;
            }

            (assistent as Control).Dock = DockStyle.Fill;
            (assistent as Control).Name = "Assistent"; 
		    
		    // panelAssistent is assigned to the same z-Order as the history toolbar, so it can cover the complete gui area
            this.panelAssistent.Left = 0;
			// The panel is filled before it is sized and moved, so the docked assistant takes on
			// the panel size set below, which is the whole view minus the header.
			this.panelAssistent.Controls.Add(assistent as Control);
			
			this.panelAssistent.Width = this.Width;
			this.panelAssistent.Height = this.Height - panelHeader.Height;
            // A reused assistant is still hooked from its first start, so its handlers are removed
            // before being added again.
            assistent.OnAssistentFinished -= new Assistent2BaseControl.OnAssistentFinishedEvent(assistent_OnAssistentFinished);
            // Removing a handler that was never added does nothing in C#, so these removals are
            // harmless for a newly created assistant and prevent double calls for a reused one.
            assistent.OnAction -= new Assistent2BaseControl.OnActionEvent(assistent_OnAction);
            assistent.OnStartCommJob -= new Assistent2BaseControl.OnStartCommJobEvent(assistent_OnStartCommJob);
            assistent.OnAssistentFinished += new Assistent2BaseControl.OnAssistentFinishedEvent(
                assistent_OnAssistentFinished);
            assistent.OnAction += new Assistent2BaseControl.OnActionEvent(
                assistent_OnAction);
            assistent.OnStartCommJob += new Assistent2BaseControl.OnStartCommJobEvent(
                assistent_OnStartCommJob);
            // Initialization comes after the handlers are attached, so requests the assistant
            // makes while it initializes already reach DoActions and startCommJob.
            assistent.Initialize(context, paramList, devData, instanceData, viewSettings, blockNo, dictionary, actionData, pgs, fdtAppId);
			this.panelAssistent.Visible = true;

			// The header is refreshed only on the first animation step, because the panel slides
			// up beneath it.
			bool bHeaderRefresh=false;
			int acceleration = 10;
			// accTime is 1+2+...+10 = 55, the distance needed to slow down one pixel per step from
			// a step of 10.
			int accTime = (acceleration * acceleration + acceleration) / 2;
			
			// The panel slides up from the bottom edge to just under the header. Example with
			// Height 600 and header 40: steps of 10 down to i = 90, which is below 40 + 55, so the
			// steps shrink to 9, 8 and so on down to 2, and the last position set is 42.
			for (int i = this.Height; i > this.panelHeader.Height; i-= acceleration)
			{
                this.panelAssistent.Top = i;
				this.panelAssistent.Refresh();
				if (!bHeaderRefresh)
				{
					this.panelHeader.Refresh();
					bHeaderRefresh = true;
				}
				// The step never falls below 2, so the loop always ends.
				if (i < this.panelHeader.Height + accTime && acceleration > 2)
					acceleration--;
			}

			// hide the page control
            this.panelParameter.Dock = DockStyle.None;
            // The page area is hidden and disabled while the assistant is shown, so only the
            // assistant takes input until it finishes.
            this.toolBar1.Visible = false;
            this.splitter1.Visible = false;
            this.splitterPage.Visible = false;
            this.panelAction.Visible = false;
            this.panelLeft.Visible = false;
            this.panelParameter.Enabled = false;
            this.panelParameter.Visible = false;
			
		    // dock assistent to fill the panel
			this.panelAssistent.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Requests an assistant raises are run through the same dispatcher as plug-in requests,
        /// always with block number 0, and the result goes back through the ref argument.
        /// </summary>
        void assistent_OnAction(object sender, string requestId, string requestData, ref string resultData)
        {
            resultData = this.DoActions(requestId, requestData);
        }

        void assistent_OnStartCommJob(object sender, JobRequestData rd, ref string resultData)
        {
            // Job starts requested by an assistant get the same "1" or "0" reply that DoActions
            // gives.
            if (startCommJob(rd) == false)
                resultData = "0";
            else
                resultData = "1";
        }

        /// <summary>
        /// Runs when the assistant closes. In order, it restores the page layout, slides the panel
        /// away, detaches and clears the assistant, merges any returned data, optionally downloads,
        /// restarts dynamic value reading on two P3 status pages, resizes, and may close the view.
        /// </summary>
        void assistent_OnAssistentFinished(object sender, bool dataChanged, object resultData, AssiNavigator.DownloadRequestMode downloadRequest)
        {
            // The panel is undocked first so that its Top can be moved during the closing
            // animation.
            this.panelAssistent.Dock = DockStyle.None;
            
            // restore page instance top
			this.toolBar1.Visible = true;
            this.panelAction.Visible = true;
            // The navigation area comes back only if it is configured to be shown, and the echo
            // curve splitter only if the view settings show the echo curve.
            this.panelLeft.Visible = showNavigationArea;
            this.splitter1.Visible = true;
            
            this.panelParameter.Dock = DockStyle.Fill;
            this.panelParameter.Visible = true;
            this.panelParameter.Enabled = true;
            if (viewSettings.ShowEchoCurve)
            	this.splitterPage.Visible = true;
            
            // Animation for reducing the assistent area
			bool bHeaderRefresh=false;
			int accelaration = 1;
			// The panel slides down from 30 pixels below its current top with a growing step: 1,
			// then 2, 3 and so on up to 30. With Top 40 the positions are 70, 72, 75, 79, 84 and
			// onward until they reach Height.
			for (int i = this.panelAssistent.Top + 30; i < Height; i+= accelaration)
			{
	            this.panelAssistent.Top = i;
				this.toolBar1.Refresh();
				this.splitter1.Refresh();
				this.panelAssistent.Refresh();
				this.panelParameter.Refresh();
				this.panelLeft.Refresh();
				if (!bHeaderRefresh)
				{
					this.panelHeader.Refresh();
					bHeaderRefresh = true;
				}
				if (accelaration < 30)
					accelaration++;
			}
			// Hiding comes before the assistant is removed, so it is never seen as an empty panel.
			this.panelAssistent.Visible = false;
			
			this.panelAssistent.Controls.Remove(assistent as Control);
			
			// The handlers are detached before the field is cleared; otherwise the dropped
			// assistant could still call into this view.
			assistent.OnAssistentFinished -= new Assistent2BaseControl.OnAssistentFinishedEvent(
                assistent_OnAssistentFinished);
            assistent.OnAction -= new Assistent2BaseControl.OnActionEvent(
                assistent_OnAction);
            assistent.OnStartCommJob -= new Assistent2BaseControl.OnStartCommJobEvent(
                assistent_OnStartCommJob);

            // Clearing the field lets the next startAssistent create a fresh assistant of the
            // requested type.
            assistent = null;

            // Returned data is merged only when the assistant reports a change and its result is
            // an InstanceVariables object; in either case a reported change triggers a full tree
            // rebuild.
            if (dataChanged)
            {
                // refresh GUIs by new data
                if (resultData as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables != null)
                {
                    ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables variables = resultData as ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
                    this.devData.Merge(variables);
                }
                // This recomputes ProvDataSetState, which the download check below depends on.
                OnParameterChanged(true);
            }

            
            this.panelParameter.Refresh();

            if (downloadRequest != AssiNavigator.DownloadRequestMode.no )
            {
                // A download is offered only when all three hold: data changed, the device is
                // online and the data set is valid but modified. The question mode asks Yes/No
                // first, and any other mode downloads directly through the Apply handler.
                if (dataChanged && context.ConnectionState == DtmContext.ConnectionStates.Online && devData.ProvDataSetState == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified)
                {
                    if (downloadRequest == AssiNavigator.DownloadRequestMode.withQuestion)
                    {
                        string text = dictionary.Text("Jdoe_sId_120516_081854");
                        System.Windows.Forms.DialogResult ret = this.context.SpecificFunctionContext.FdtQuestionBox(text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        if (ret == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.cmdApply_Click(this, new EventArgs());
                        }
                    }
                    else
                        this.cmdApply_Click(this, new EventArgs());
                }

            }
            // On the two P3 status pages, dynamic value reading resumes after the assistant, the
            // same way "UpdateDynamicVariables" requests it, but only if communication is
            // possible, the view has that application id and it is running.
            if (!context.SynchronizedModeActive)
            {
                if (pageControl is ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics.DeviceTrendStatusP3 || 
                    pageControl is ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics.EchoCurveStorageStatusP3)
                {
                    if (context.CommunicationPossible == true && fdtAppId == 12 && state == MainView.GuiStates.running)
                    {
                        ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions mb = (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        // The list for the current page is registered, and a job starts only when
                        // the request XML is non-empty.
                        string[] dynVarListForPage = mb.DynVariablesListForPage(currentPage.Name, new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(devData, context, dictionary, 0, paramList), this.dynValues.SimulationActive, dtmTrendManager.RecordOn);
                        this.dynValues.Add(currentPage.Name, dynVarListForPage);
                        if (this.dynValues.GetRequestDataXml() != "")
                            this.startCommJob(JobRequestData.CreateJobRequestDataDynValues(this.dynValues.GetRequestDataXml()));
                    }
                }
            }
            // Resized last, after every panel has been made visible again, so the layout is
            // computed with the restored page area.
            this.resizeParameterPanel(); 
            // A view opened for the assistant alone closes with it.
            if (fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.zalvarenCommissioningAssistant || fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.zalvarenHwExchange)
                prepareReadyToClose();
         }
        #endregion
    }
}
