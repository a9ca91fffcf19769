/*
 * Sets up, runs and tears down the main DTM view as the host drives it. initialize loads the
 * device data and the device-type parameter and transaction XML, builds the echo, trend and
 * dynamic-value managers, the tree and the measured-value display, then shapes the UI and sets the
 * GuiStates value according to fdtAppId. addFdtAxPrepareToRelease returns whether and how the view
 * may close, closing the echo managers and, on a release of 1, saving splitter positions.
 * instanceDataChanged and onlineDataChanged take incoming InstanceVariables and, depending on
 * fdtAppId, merge them into devData and refresh the tree, page, info panel and status bar. The
 * later methods use fields that initialize fills, such as devData, pageControl and the managers,
 * and null-check the managers before each use.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.CommJob;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
    public partial class MainView : ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlBase, IHostInterface
    {
    
/// <summary>
/// initialize
/// </summary>
/// <returns></returns>
private bool initialize()
{
    // Runs first because DtmFunctions and every manager created below are handed this.devData.
    loadDeviceData();

    // function handler
    functions = new DtmFunctions(this.context, this.devData);

    // the template functions contains the diagnosis functions(module) codes
    // create instance of the functions of the DTM
    ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase dtmFunctions = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);

    // The device type id selects the XML files, e.g. id "ABC" reads DtmPath\xml\Parameter_ABC.xml
    // and DtmPath\xml\Transaction_ABC.xml.
    string devid = this.context.DeviceTypeId;

    // load parameter description xml file
    try
    {
        // read parameter.xml
        paramList = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters)
                    ZALVAREN.EddDtmSuite.GenericSerialization.ReadObjectFromXml(this.context.DtmPath + "\\xml\\Parameter_" + devid + ".xml",
                                         typeof(ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters));

        // read transaction.xml
        transactionsList = (ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions)
                            ZALVAREN.EddDtmSuite.GenericSerialization.ReadObjectFromXml(this.context.DtmPath + "\\xml\\Transaction_" + devid + ".xml",
                                         typeof(ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions));
    }
    catch (System.Exception e)
    {
        // Any exception from either read ends initialization here, before the tree, managers or
        // display exist; the host gets the message and false is returned.
        context.SpecificFunctionContext.OnError(e.Message);

        // signalize error
        return false;
    }

    // The reply string is parsed as an integer; 2 or more sets lockedByDuplicateGui, 0 or 1 clears
    // it.
    int instances = int.Parse(sendMessageToBoString("CheckForRunningGui", fdtAppId.ToString()));
    lockedByDuplicateGui = instances > 1;

    // True only for this one device type id literal.
    isCommunicationDTM = devid == "260000";

    // create tree
    loadTreeData(context.DeviceTypeId);

    // load the view settigs (name of tabs in tree, tree emty node display)
    viewSettings = ZALVAREN.EddDtmSuite.Runtime.ViewSettings.LoadFromFile(context.DtmPath + "\\xml\\ViewSettings.xml");

    // Both flags are forced off after loading, whatever ViewSettings.xml holds, so the tree below
    // is shown without the image list.
    viewSettings.ShowIconsInTree = false;
    viewSettings.ShowEchoCurve = false;

    // The progress bar colour and the additional-info panel follow the loaded view settings.
    statusBar1.ProgressBarColor = viewSettings.ProgressBarColor;
    
    // panelInfo.Visible (Additional Infos) config for the current user
    panelInfo.Visible = viewSettings.ShowAddInfo;

    // set the imageList depending on the settings
    if (viewSettings.ShowIconsInTree == true)
        treeView1.ImageList = imageListTree;
    else
        treeView1.ImageList = null;

    // The help file is chosen by the string form of the dictionary's current language.
    hp.HelpNamespace = this.context.GetHelpFile(this.dictionary.CurrentLanguage.ToString());

    // The echo manager exists only when the DTM functions report echo curves for this device type;
    // otherwise echoManager is not assigned here.
    if (dtmFunctions.EchoCurveAvailable(this.context.DeviceTypeId) == true)
    {
        // create echo manager for ultrasonic
        echoManager = new EchoManager(devData, context, dictionary, "EchoRecord");
        // Handlers are attached before updateEchoManagerState and InitNew run, so anything those
        // calls raise already reaches this view.
        echoManager.NewEchoData += new EchoManager.NewEchoDataEvent(echoManager_NewEchoData);
        echoManager.EchoUploadRequest += new EchoManager.EchoUploadRequestEvent(echoManager_EchoUploadRequest);
        // EchoUploadRequest and EchoUploadRequestP3 both go to the same handler,
        // echoManager_EchoUploadRequest.
        echoManager.EchoUploadRequestP3 += new EchoManager.EchoUploadRequestP3Event(echoManager_EchoUploadRequest);
        echoManager.EchoUploadCancel += new EchoManager.EchoUploadCancelEvent(echoManager_EchoUploadCancel);
        echoManager.ShowFalseSignal += new EchoManager.ShowFalseSignalEvent(echoManager_ShowFalseSignal);
        echoManager.NewSensorInfo += new EchoManager.NewSensorInfoEvent(echoManager_NewSensorInfo);
        echoManager.ExportRecord += new EchoManager.ExportRecordEvent(echoManager_ExportRecord);
        // The same size-limit handler is also hooked to dtmTrendManager further down.
        echoManager.MaximumFileSizeReached += new EchoManager.MaximumFileSizeReachedEvent(MaximumServiceRecordFileSizeReached);
        
        updateEchoManagerState();

        // InitNew is called last, after the handlers and the state update are in place.
        echoManager.InitNew(context);

    }

    // initialize manager for handling storage values
    if (dtmFunctions is ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions)
    {
        // Storage needs paramList in its argument, so it can only be checked after the XML read
        // succeeded; argument index is 0.
        if ((dtmFunctions as ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions).EchoCurveStorageAvailable(new DtmMethodArgument(this.devData, this.context, this.dictionary, 0, this.paramList)) == true)
        {
            echoManagerStorage = new EchoManager(devData, context, dictionary, "Storage");
            echoManagerStorage.NewEchoData += new EchoManager.NewEchoDataEvent(echoManagerStorage_NewEchoData);
            echoManagerStorage.NewSensorInfo += new EchoManager.NewSensorInfoEvent(echoManagerStorage_NewSensorInfo);
            echoManagerStorage.RequestSavedCurvesFromDevice += new EchoManager.RequestSavedCurvesFromDeviceEvent(echoManagerStorage_RequestSavedCurvesFromDevice);
            // Export from the storage manager reuses the live echo manager's export handler.
            echoManagerStorage.ExportRecord += new EchoManager.ExportRecordEvent(echoManager_ExportRecord);


            updateEchoManagerStorageState();
        }

        
        // The comparison manager is created for every P3Functions device, even when storage is
        // unavailable, with an empty name; only its storage upload request and cancel events are
        // hooked.
        echoManagerComparison = new EchoManager(devData, context, dictionary, "");
        
        echoManagerComparison.EchoStorageUploadRequest += new EchoManager.EchoStorageUploadRequestEvent(echoManagerComparison_EchoStorageUploadRequest);
        echoManagerComparison.EchoStorageUploadCancel += new EchoManager.EchoStorageUploadCancelEvent(echoManagerComparison_EchoStorageUploadCancel);
    }

    // create the trendManager for the device specific trend
    devTrendManager = new ZALVAREN.EddDtmSuite.Runtime.DeviceTrendManager();
    // Both trend managers send new data to the shared TrendManager_NewTrendData handler.
    devTrendManager.NewTrendData += new ZALVAREN.EddDtmSuite.Runtime.TrendManagerBase.NewTrendDataEvent(TrendManager_NewTrendData);
    devTrendManager.CancelTrendUpload += new ZALVAREN.EddDtmSuite.Runtime.DeviceTrendManager.CancelTrendUploadEvent(devTrendManager_CancelTrendUpload);
    devTrendManager.NewDynamicData += new ZALVAREN.EddDtmSuite.Runtime.DeviceTrendManager.NewDynamicDataEvent(devTrendManager_NewDynamicData);
    devTrendManager.ExportRecord += new ZALVAREN.EddDtmSuite.Runtime.DeviceTrendManager.ExportRecordEvent(devTrendManager_ExportRecord);
    
    // SetEnv receives paramList and devData, so it depends on the loading steps above; Context is
    // assigned separately afterwards.
    devTrendManager.SetEnv(devData, paramList, context, dictionary);
    devTrendManager.Context = this.context;

    // create the trendManager for the dtm trend
    dtmTrendManager = new ZALVAREN.EddDtmSuite.Runtime.DtmTrendManager();
    // The view hands itself to the DTM trend manager as its IHostInterface host.
    dtmTrendManager.Host = this;
    dtmTrendManager.NewTrendData += new ZALVAREN.EddDtmSuite.Runtime.TrendManagerBase.NewTrendDataEvent(TrendManager_NewTrendData);
    dtmTrendManager.MaximumFileSizeReached += new TrendManagerBase.MaximumFileSizeReachedEvent(MaximumServiceRecordFileSizeReached);
    dtmTrendManager.SetEnv(devData, paramList, context, dictionary);
    // Autostart turns recording on before updateTrendState and before the dynamic-value list
    // below, which is built with the current RecordOn value.
    if(context.SpecificFunctionContext.StartOptions.TrendAutostart)
        dtmTrendManager.RecordOn = true;
        
    updateTrendState();
    
    // create the dynamic value manager
    this.dynValues = new DynamicValueManager(this.fdtInvokeId);
    // The dynamic-value manager is keyed by fdtInvokeId and gets the "MainView" page list built
    // with index 0, false, and the recording state.
    this.dynValues.Add("MainView", dtmFunctions.DynVariablesListForPage("MainView", new DtmMethodArgument(devData, context, dictionary, 0, paramList), false, this.dtmTrendManager.RecordOn));
    // build the tree
    this.buildTree(false);
     
     // The display type follows the name returned for this context; the two named types get height
     // 82, any other name falls back to the sensor display at height 74.
     switch (dtmFunctions.GetCompactMvDisplayName(context))
     {
         case "compactMsValDisplayMet":
             mvDisplay = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.compactMsValDisplayMet();
             mvDisplay.Height = 82;
             break;
         case "compactMsValDisplayOnline":
             mvDisplay = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.compactMsValDisplayOnline();
             mvDisplay.Height = 82;
             break;
         default:
             mvDisplay = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.compactMsValDisplaySensor();
             mvDisplay.Height = 74;
             break;
     }

    // Captions come from the dictionary by text id.
    mvDisplay.SetTexte(this.dictionary.Text("27118"), this.dictionary.Text("104"));
    mvDisplay.Dock = DockStyle.Bottom;
    mvDisplay.Name = "mvDisplay";
    mvDisplay.TabStop = false;
    // Set now from mvDisplayVisible and again after the application branches, since the offline
    // branch can change mvDisplayVisible.
    mvDisplay.Visible = mvDisplayVisible;
	mvDisplay.BackColor = viewSettings.TreeColor;
    // Docked at the bottom of panelInfo, so it shows only while the additional-info panel is
    // visible.
    panelInfo.Controls.Add(mvDisplay);

    setColors();

    // set the text of additinal infos
    setInfo();
    // The menu check mirrors ShowAddInfo, matching panelInfo.Visible set above.
    menuItemViewAdditionalInfos.Checked = viewSettings.ShowAddInfo;

    this.updateStatusBar();

    // populateMvList runs after mvDisplay exists and the tree is built.
    this.populateMvList();

    // Identify: no tree, the start page for this function, Cancel relabelled and moved into
    // Apply's place as the only button, then an upload is started.
    if (this.fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.fdtIdentify)
    {
        this.panelLeft.Visible = false;
        this.showNavigationArea = false;
        this.showPage(this.GetStartPageName(this.context, DtmFunctions.FunctionID.fdtIdentify));
        this.cmdCancel.Text = dictionary.Text("13");
        this.cmdCancel.Left = this.cmdApply.Left;
        this.cmdApply.Visible = false;
        this.cmdOK.Visible = false;
        // The loading state is set before startUpload; if the upload cannot start, an error is
        // shown and the state falls back to running.
        this.state = GuiStates.init_up_down_loading;

        // load data
        if (this.startUpload("") == false)
        {
            context.SpecificFunctionContext.OnError(dictionary.Text("jdoe_sId_3"));
            this.state = GuiStates.running;
        }

        //Changed for the new tool layout (printButton and MenuItem in settings, not available for identification
        toolBar1.Buttons[toolBar1.Buttons.IndexOf(this.toolBarButtonPrint)].Visible = false;
        // Print buttons and the service, import, export, address and view menu entries are hidden
        // for identification.
        toolBar1.Buttons[toolBar1.Buttons.IndexOf(this.toolBarButtonPrintMet)].Visible = false;

        this.menuItem19.Visible = false;
        this.menuImport.Visible = false;
        this.menuExport.Visible = false;
        this.panelServiceRecording.Visible = false;
        this.menuItemSepLoadAll.Visible = false;
        this.menuItemLoadAll.Visible = false;
        this.menuItemSepChangeAddress.Visible = false;
        this.menuItemChangeAddress.Visible = false;
        this.menuItemViewAdditionalInfos.Visible = false;
        this.menuItemViewEcho.Visible = false;
        this.menuItemViewDtmTrend.Visible = false;

    }

    else if (this.fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.upload)
    {
        // Upload uses the same layout as identify.
        this.panelLeft.Visible = false;
        this.showNavigationArea = false;
        this.showPage(this.GetStartPageName(this.context, DtmFunctions.FunctionID.upload));
        this.cmdCancel.Text = dictionary.Text("13");
        this.cmdCancel.Left = this.cmdApply.Left;
        this.cmdApply.Visible = false;
        this.cmdOK.Visible = false;
        // If startUpload fails here, the error is reported but the state stays
        // init_up_down_loading, unlike the identify branch.
        this.state = GuiStates.init_up_down_loading;

        // load data
        if (this.startUpload("") == false)
            context.SpecificFunctionContext.OnError(dictionary.Text("jdoe_sId_3"));

        this.menuItem19.Visible = false;
        this.menuImport.Visible = false;
        this.menuExport.Visible = false;
        this.panelServiceRecording.Visible = false;
        this.menuItemSepLoadAll.Visible = false;
        this.menuItemLoadAll.Visible = false;
        this.menuItemSepChangeAddress.Visible = false;
        this.menuItemChangeAddress.Visible = false;
        this.menuItemViewAdditionalInfos.Visible = false;
        this.menuItemViewEcho.Visible = false;
        this.menuItemViewDtmTrend.Visible = false;
    }

    else if (this.fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.trend)
    {
        // Trend: no tree and no upload; the view is running at once and keeps its OK, Apply and
        // Cancel buttons.
        this.panelLeft.Visible = false;
        this.showNavigationArea = false;
        this.showPage(this.GetStartPageName(this.context, DtmFunctions.FunctionID.trend));
        this.state = GuiStates.running;

        // Changed for the new tool layout (printButton, settingButton and MenuItem in settings, not available for trend view
        this.toolBar1.Buttons[this.toolBar1.Buttons.IndexOf(this.toolBarButtonView)].Visible = false;
        // The view and print toolbar buttons and the service, import, export and address menus are
        // hidden; the view menu items stay.
        toolBar1.Buttons[toolBar1.Buttons.IndexOf(this.toolBarButtonPrint)].Visible = false;
        toolBar1.Buttons[toolBar1.Buttons.IndexOf(this.toolBarButtonPrintMet)].Visible = false;
        
        this.menuItem19.Visible = false;
        this.menuImport.Visible = false;
        this.menuExport.Visible = false;
        this.panelServiceRecording.Visible = false;
        this.menuItemSepLoadAll.Visible = false;
        this.menuItemLoadAll.Visible = false;
        this.menuItemSepChangeAddress.Visible = false;
        this.menuItemChangeAddress.Visible = false;
    }

    else if (this.fdtAppId == (int)DtmFunctions.FunctionID.zalvarenCommissioningAssistant || this.fdtAppId == (int)DtmFunctions.FunctionID.zalvarenHwExchange)
    {
        // Setup assistant and hardware exchange: the view holds only their assistant.
        this.panelLeft.Visible = false;
        this.showNavigationArea = false;
        this.state = GuiStates.running;
        // The assistant name depends on which of the two application ids started the view; index 0
        // is passed.
        this.startAssistent(this.fdtAppId == (int)DtmFunctions.FunctionID.zalvarenHwExchange ? "StartHwExchangeAssistent" : "StartSetupAssistent", 0);
    }

    else if (this.fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.fdtCalibration)
    {
        // Calibration: no tree, only Cancel, and the whole toolbar hidden; the state becomes
        // identification although no communication job is started here.
        this.panelLeft.Visible = false;
        this.showNavigationArea = false;
        this.showPage(this.GetStartPageName(this.context, DtmFunctions.FunctionID.fdtCalibration));
        this.cmdCancel.Text = dictionary.Text("13");
        this.cmdCancel.Left = this.cmdApply.Left;
        this.cmdApply.Visible = false;
        this.cmdOK.Visible = false;
        this.toolBar1.Visible = false;        
        this.state = GuiStates.identification;
    }

    else if (this.fdtAppId == (int)DtmFunctions.FunctionID.fdtConfiguration || this.fdtAppId == (int)DtmFunctions.FunctionID.fdtDiagnosis || this.fdtAppId == (int)DtmFunctions.FunctionID.fdtObserve)
    {
        // Configuration, diagnosis and measured values: the family's start page without the tree,
        // diagnosis and measured values after identifying the device.
        this.panelLeft.Visible = false;
        this.showNavigationArea = false;
        // The start page is looked up with the application id cast back to FunctionID.
        this.showPage(this.GetStartPageName(this.context, (DtmFunctions.FunctionID)this.fdtAppId));
        this.state = GuiStates.running;
        // Diagnosis and observe mark the display online and start an identification job; the state
        // moves to identification only if the job started, otherwise it stays running with no
        // error shown.
        if (this.fdtAppId != (int)DtmFunctions.FunctionID.fdtConfiguration)
        {
            mvDisplay.Online = true;
            if (startCommJob(CommJob.JobTypes.ident))
                this.state = GuiStates.identification;
        }
    }

    else
    {

        // Only offline and online parameterization are handled in this branch; any other
        // application id leaves state, tree and display as set above.
        if (this.fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.fdtOfflineParameterize)
        {
            showNavigationArea = true;

            // the offline state
            // expand root node
            if (this.treeView1.Nodes.Count > 0)
            {
                TreeNode rootNode = this.treeView1.Nodes[0];
                if (rootNode != null)
                {
                    rootNode.EnsureVisible();
                    this.treeView1.SelectedNode = rootNode;
                }
            }
            this.state = GuiStates.running;
            mvDisplay.Online = false;
            // Offline, the measured-value display is shown only in synchronized mode; the value is
            // applied after the branches.
            this.mvDisplayVisible = this.context.SynchronizedModeActive;
            // In direct mode the host closes the view, so the Cancel and OK buttons are hidden.
            if (this.context.PactwareDirectMode)
            {
                cmdCancel.Visible = false;
                cmdOK.Visible = false;
            }

            // The info box appears when the view starts in synchronized mode and
            // devData.UploadState is 1.
            if (this.context.SpecificFunctionContext.StartOptions.SynchronizedMode && devData.UploadState == 1)
                this.context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("Jdoe_sId_120601_095336"));
        }

        else if (this.fdtAppId == (int)FdtInterface.DtmFunctions.FunctionID.fdtOnlineParameterize)
        {
            // the online state
            this.showNavigationArea = true;

            // expand root node

            if (this.treeView1.Nodes.Count > 0)
            {
                TreeNode rootNode = this.treeView1.Nodes[0];
                if (rootNode != null)
                {
                    rootNode.EnsureVisible();
                    this.treeView1.SelectedNode = rootNode;
                }
            }
            // Online: the display goes online and identification starts; a failed start is
            // reported, yet the state below is still set to identification.
            mvDisplay.Online = true;
            // start the identification
            if (startCommJob(CommJob.JobTypes.ident) == false)
                context.SpecificFunctionContext.OnError(dictionary.Text("jdoe_sId_3"));

            if (this.context.PactwareDirectMode)
            {
                cmdCancel.Visible = false;
                cmdOK.Visible = false;
            }
            this.state = GuiStates.identification;
        }

    }
    
    // set lock mode
    this.setLockMode();

    // set the texts
    setTexte();

    // update toolbar
    setToolbar();
    // Applied after lock mode, texts and toolbar were set from the final state chosen by the
    // branches above.
    mvDisplay.Visible = mvDisplayVisible;

    //Identification area visible?
    if (!context.SpecificFunctionContext.StartOptions.IdentificationArea)
    {
        // Without the identification area the header is hidden and the service recording panel
        // moves up to the top of its container.
        panelHeader.Visible = false;
        menuItemViewIdentification.Checked = false;
        panelServiceRecording.Top = 2;
    }
    
    // Fixed caption for the cancel button of communication actions, set in every mode.
    buttonCancelCommAction.Text = dictionary.Text("12");

    // The settings object is replaced by one freshly loaded from its own file path; stored
    // splitter positions replace the current ones only when greater than zero.
    if(context.SpecificFunctionContext.StartOptions.UserSettings != null)
    {
        context.SpecificFunctionContext.StartOptions.UserSettings = DtmUserSettings.LoadSettings(context.SpecificFunctionContext.StartOptions.UserSettings.FilePath);
        
        if(context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionBottomPx > 0)
            iSplitterPositionBottom = context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionBottomPx;

        if(context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionPageBottomPx > 0)
            iSplitterPositionPageBottom = context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionPageBottomPx;
    }

    // Reached only when both XML files were read; failures in the mode branches are reported to
    // the host, not returned.
    return true;
}


    /// <summary>
    /// Returns 1 by default; 0 and 2 come only from the online pre-close check, and offline and
    /// trend return whatever offlinePreCloseCheck gives.
    /// </summary>
    protected override int addFdtAxPrepareToRelease()
    {
        // return value
        int release = 1;

        // check the application type
        if (this.state == GuiStates.running)
        {
        	// While running, identify, upload, calibration and every id not listed here keep
        	// release 1 without closing the echo managers.
        	switch (this.fdtAppId)
            {
                case (int)DtmFunctions.FunctionID.fdtIdentify:
                    break;

                case (int)DtmFunctions.FunctionID.upload:
                    break;

                case (int)DtmFunctions.FunctionID.fdtOnlineParameterize:
                    // Results 2 and 1 close all existing echo managers and are passed on; 0 keeps
                    // them open and returns 0; any other result leaves release at 1 with the
                    // managers open.
                    switch (this.onlinePreCloseCheck(false))
                    {
                        case 2:
                            if (this.echoManager != null) this.echoManager.Close();
                            if (this.echoManagerStorage != null) this.echoManagerStorage.Close();
                            if (this.echoManagerComparison != null) this.echoManagerComparison.Close();
                            release = 2;
                            break;
                        case 1:
                            if (this.echoManager != null) this.echoManager.Close();
                            if (this.echoManagerStorage != null) this.echoManagerStorage.Close();
                            if (this.echoManagerComparison != null) this.echoManagerComparison.Close();
                            release = 1;
                            break;
                        case 0:
                            release = 0;
                            break;
                    }
                    break;

                case (int)DtmFunctions.FunctionID.fdtOfflineParameterize:
                case (int)DtmFunctions.FunctionID.trend:
                    if (this.echoManager != null) this.echoManager.Close();
                    if (this.echoManagerStorage != null) this.echoManagerStorage.Close();
                    if (this.echoManagerComparison != null) this.echoManagerComparison.Close();
                    // The echo managers are closed before offlinePreCloseCheck runs, whatever it
                    // returns.
                    release = this.offlinePreCloseCheck(false);
                    break;

                case (int)DtmFunctions.FunctionID.fdtCalibration:
                    break;
            }

        }
        else
        {
            // In any state other than running, all echo managers are closed and closing is
            // allowed.
            if (this.echoManager != null) this.echoManager.Close();
            if (this.echoManagerStorage != null) this.echoManagerStorage.Close();
            if (this.echoManagerComparison != null) this.echoManagerComparison.Close();
            release = 1;
        }

        // Full cleanup only when OptimizedRelease is set and release is exactly 1; a release of 2
        // keeps pages and handlers.
        if (context.SpecificFunctionContext.StartOptions.OptimizedRelease
            && release == 1)
        {
            if (oldPageControl != null) oldPageControl.Dispose();
            if (oldEchoPageControl != null) oldEchoPageControl.Dispose();
            if (oldTrendPageControl != null) oldTrendPageControl.Dispose();

            if (pageControl != null)
            {
                // The active page is released through IPageInterface before it is disposed.
                IPageInterface ipageContorl = (IPageInterface)pageControl;
                ipageContorl.Release();
                pageControl.Dispose();
            }

            if (echoPageControl != null)
            {
                echoPageControl.Dispose();
            }

            if (trendPageControl != null)
            {
                trendPageControl.Dispose();
            }


            // A new delegate built from the same target and method removes the handler added in
            // initialize, because delegate removal matches by target and method.
            if (this.echoManager != null)
            {
                this.echoManager.NewEchoData -= new EchoManager.NewEchoDataEvent(echoManager_NewEchoData);
                this.echoManager.EchoUploadRequest -= new EchoManager.EchoUploadRequestEvent(echoManager_EchoUploadRequest);
                this.echoManager.EchoUploadRequestP3 -= new EchoManager.EchoUploadRequestP3Event(echoManager_EchoUploadRequest);
                this.echoManager.EchoUploadCancel -= new EchoManager.EchoUploadCancelEvent(echoManager_EchoUploadCancel);
                this.echoManager.ShowFalseSignal -= new EchoManager.ShowFalseSignalEvent(echoManager_ShowFalseSignal);
                this.echoManager.NewSensorInfo -= new EchoManager.NewSensorInfoEvent(echoManager_NewSensorInfo);
            }

            if (this.echoManagerStorage != null)
            {
                this.echoManagerStorage.NewEchoData -= new EchoManager.NewEchoDataEvent(echoManagerStorage_NewEchoData);
                this.echoManagerStorage.NewSensorInfo -= new EchoManager.NewSensorInfoEvent(echoManagerStorage_NewSensorInfo);
                this.echoManagerStorage.RequestSavedCurvesFromDevice -= new EchoManager.RequestSavedCurvesFromDeviceEvent(echoManagerStorage_RequestSavedCurvesFromDevice);
            }

            if (this.devTrendManager != null)
            {
                this.devTrendManager.NewTrendData -= new ZALVAREN.EddDtmSuite.Runtime.TrendManagerBase.NewTrendDataEvent(TrendManager_NewTrendData);
                this.devTrendManager.CancelTrendUpload -= new ZALVAREN.EddDtmSuite.Runtime.DeviceTrendManager.CancelTrendUploadEvent(devTrendManager_CancelTrendUpload);
                this.devTrendManager.NewDynamicData -= new ZALVAREN.EddDtmSuite.Runtime.DeviceTrendManager.NewDynamicDataEvent(devTrendManager_NewDynamicData);
            }

            if (this.dtmTrendManager != null)
            {
                this.dtmTrendManager.NewTrendData -= new ZALVAREN.EddDtmSuite.Runtime.TrendManagerBase.NewTrendDataEvent(TrendManager_NewTrendData);
                this.dtmTrendManager.NewTrendData -= new ZALVAREN.EddDtmSuite.Runtime.TrendManagerBase.NewTrendDataEvent(TrendManager_NewTrendData);
            }

            // Header pictures are cleaned up as the last step of the optimized cleanup.
            this.panelHeader.CleanupPictures();
        }


        if (release == 1)
        {
            // Refreshes iSplitterPositionBottom and iSplitterPositionPageBottom from the page
            // before the percent is computed.
            getSplitterPositionFromPage();

            // Stored as the share of panelParameter lying below the splitter, e.g. height 400 and
            // splitter at 300 give (400-300)*100/400 = 25. Integer division truncates, and a panel
            // height of zero gives 0 and skips saving.
            int splitterPositionBottomPercent = this.panelParameter.Height != 0 ? ((((this.panelParameter.Height - this.iSplitterPositionBottom) * 100) / this.panelParameter.Height)) : 0;
            // The new percent is compared with the stored pixel value, not the stored percent, so
            // settings are saved whenever the two numbers differ. Without UserSettings nothing
            // is saved, as in initialize.
            if (context.SpecificFunctionContext.StartOptions.UserSettings != null && this.panelParameter.Height != 0
                && context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionBottomPx != splitterPositionBottomPercent)
            {
                // The percent and both pixel positions are written together, then saved to the
                // user settings file.
                context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionPercent = splitterPositionBottomPercent;
                context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionBottomPx = this.iSplitterPositionBottom;
                context.SpecificFunctionContext.StartOptions.UserSettings.SplitterPositionPageBottomPx = this.iSplitterPositionPageBottom;

                context.SpecificFunctionContext.StartOptions.UserSettings.SaveSettings();
            }

            // The status bar is released only when closing goes ahead with release 1.
            this.statusBar1.Release();
        }

        return release;
    }

    /// <summary>
    /// Online-type views store the new instance data and copy over only DeviceTag and EventHistory;
    /// offline and trend views merge the whole set; calibration and other ids ignore it.
    /// </summary>
    protected override void instanceDataChanged(ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables data)
    {
        switch (this.fdtAppId)
        {
            case (int)DtmFunctions.FunctionID.upload:
            case (int)DtmFunctions.FunctionID.fdtIdentify:
            case (int)DtmFunctions.FunctionID.fdtOnlineParameterize:
                this.instanceData = data;

                // The tag is copied only when it differs and the incoming status is validModified,
                // e.g. a tag changed in the host project; it is then marked offline-changed and
                // the dataset becomes validModified.
                if (this.devData.GetVariable("DeviceTag").ValueStr != data.GetVariable("DeviceTag").ValueStr &&
                    data.GetVariable("DeviceTag").Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified)
                {
                    this.devData.GetVariable("DeviceTag").ValueStr = data.GetVariable("DeviceTag").ValueStr;
                    this.devData.GetVariable("DeviceTag").SetOfflineChanged();

                    if (this.devData.ProvDataSetState != ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified)
                        this.devData.ProvDataSetState = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.validModified;

                    // set info
                    this.setInfo();

                    // rebuild the parameter tree due to value changings
                    this.buildTree(true);
                }

                // EventHistory is taken only when present, different and fully loaded; the page is
                // notified directly and the tree is not rebuilt.
                ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable instanceVariable = data.GetVariable("EventHistory");
                if ((instanceVariable != null) && (instanceVariable.ValueStr != this.devData.GetVariable("EventHistory").ValueStr) &&
                    (instanceVariable.Status == ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded))
                {
                    this.devData.GetVariable("EventHistory").ValueStr = instanceVariable.ValueStr;
                    if (this.pageControl != null)
                    {
                        IPageInterface ipageContorl = (IPageInterface)this.pageControl;
                        ipageContorl.OnParameterChanged();
                    }
                }
                break;

            case (int)DtmFunctions.FunctionID.fdtOfflineParameterize:
            case (int)DtmFunctions.FunctionID.trend:

                // Offline and trend views merge all incoming values and mark the dataset as fully
                // loaded.
                this.devData.Merge(data);

                this.devData.ProvDataSetState = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                // set info
                this.setInfo();

                // rebuild the parameter tree due to value changings
                if(!buildTree(true) && pageControl != null)
                {
                    IPageInterface ipageContorl = (IPageInterface)pageControl;
                    ipageContorl.OnParameterChanged();
                }

                // update statusbar
                statusBar1.SetDatasetStateIcon(devData, dictionary);

                break;

            case (int)DtmFunctions.FunctionID.fdtCalibration:
                break;
        }
    }

    /// <summary>
    /// Online-type views merge the device values and refresh the trend and echo managers, tree or
    /// page, info panel, measured-value list and lock mode; offline, trend, calibration and
    /// unlisted ids ignore the data.
    /// </summary>
    protected override void onlineDataChanged(ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables data)
    {
        switch (this.fdtAppId)
        {
            case (int)DtmFunctions.FunctionID.upload:
            case (int)DtmFunctions.FunctionID.fdtIdentify:
            case (int)DtmFunctions.FunctionID.fdtOnlineParameterize:

                // merge the incomming device parameters
                this.devData.Merge(data);

                // The dataset counts as fully loaded after every online merge, whatever parts the
                // data held.
                this.devData.ProvDataSetState = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                if (this.dtmTrendManager != null)
                    this.dtmTrendManager.OnParameterChanged();

                // Exceptions from the live echo manager's update are swallowed, so the tree, info,
                // value list and lock mode below still refresh.
                if (this.echoManager != null)
                {
                    try
                    {
                        this.echoManager.OnParameterChanged();
                    }
                    catch
                    {
                    }
                }
                if (this.echoManagerStorage != null)
                    this.echoManagerStorage.OnParameterChanged();


                // rebuild the parameter tree due to value changings
                if(!buildTree(true) && pageControl != null)
                {
                    IPageInterface ipageContorl = (IPageInterface)pageControl;
                    ipageContorl.OnParameterChanged();
                }

                // set the texts for the additonal infos
                this.setInfo();

                // The measured-value list and lock mode are rebuilt last, after devData holds the
                // merged values.
                this.populateMvList();

                this.setLockMode();

                break;

            case (int)DtmFunctions.FunctionID.fdtOfflineParameterize:
            case (int)DtmFunctions.FunctionID.trend:
                break;

            case (int)DtmFunctions.FunctionID.fdtCalibration:
                break;
        }
    }
}
}
