/*
 * Configures the main view's toolbar and menus from the device type, the DTM context, the FDT
 * application mode and the user role, and drives communication jobs sent to the business object
 * along with the lock state of the view that follows from them. setToolbar sets menu texts and
 * visibility and ends by calling setServiceRecordingToolbar. startCommJob builds a JobRequestData
 * and, when the business object accepts it, keeps a blocking job in pendingCommJob and calls
 * setLockMode. setLockMode reads pendingCommJob to show or hide the animated communication panel,
 * and combines isLocked, isLockedPage, the application mode and the page property
 * DisableOkAndApply to enable OK, Apply, Import and the change-address menu. The two pre-close
 * checks ask about unsaved data and return 0, 1 or 2, starting a download job for 2.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
    /// <summary>
    /// UserControl "MainView" of the UCD_ZccConfigurationView.
    /// Is the interface between the FDT-Frame-Application and the BlackBox.
    /// </summary>
    public partial class MainView : ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlBase, ZALVAREN.EddDtmSuite.Runtime.GUI.IHostInterface
    {
        // Menue Toolbar /////////////////////////////////////////////////////

        private void setToolbar()
        {
            // Parses the device type ID once so the branches below can test the measuring type,
            // platform, bus type and device type number.
            ZalvarenSubDeviceId vsdId = new ZalvarenSubDeviceId(context.DeviceTypeId);

            menuItemViewAdditionalInfos.Text = dictionary.Text("tessa_sId_167");
            menuItemViewIdentification.Text = dictionary.Text("tessa_sId_168");
            // The software service item shows only when the vendor has a non-empty MenuWebLinkDe;
            // its label comes from the vendor's own text ID.
            menuItemSoftwareService.Visible = context.DtmVendor.MenuWebLinkDe != "";
            menuItemSoftwareService.Text = dictionary.Text(context.DtmVendor.MenuWebLinkLabelId);
            menuItemWebDeviceInfo.Visible = context.DtmVendor.WebDeviceDoku;
            menuItemWebDeviceInfo.Text = dictionary.Text("148");
            menuExport.Text = dictionary.Text("3318");
            menuHelpThemes.Text = dictionary.Text("3397");
            menuImport.Text = dictionary.Text("3319");
            menuItemHelpInfo.Text = dictionary.Text("191");
            menuItemServiceLogin.Text = dictionary.Text("3395");
            menuItemServiceLogin.Visible = context.DtmVendor.ShowServiceLogin;
            menuItemViewEcho.Text = dictionary.Text("tessa_sId_5");

            // Measuring types 160 and 170 are compared as raw integers next to proTrac; all three
            // get the alternative parameter print label.
            if ((int)vsdId.MeasType == 160 || (int)vsdId.MeasType == 170 || vsdId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                menuItemPrintParam.Text = dictionary.Text("5156");
            else
                menuItemPrintParam.Text = dictionary.Text("2225");


            menuItemServiceRecord.Text = dictionary.Text("4279");
            menuItemPrintSil.Text = dictionary.Text("oliver_sId_591");

            // dev supplies the per-device-type checks for echo curve, DTM trend and service
            // recording, looked up by the context's function namespace.
            DtmMethodsBase dev = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            // In identify and upload modes the echo item's visibility is not touched, so it keeps
            // its previous value.
            if (fdtAppId != (int)DtmFunctions.FunctionID.fdtIdentify && fdtAppId != (int)DtmFunctions.FunctionID.upload)
                menuItemViewEcho.Visible = dev.EchoCurveAvailable(context.DeviceTypeId);

            if (context.Plattform == "P3" || context.DeviceTypeId == "160820" || vsdId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                menuItemViewDtmTrend.Text = dictionary.Text("mira_sId_132");
            else
                menuItemViewDtmTrend.Text = dictionary.Text("mira_sId_131");
            // Same mode rule as for the echo item: the trend item's visibility changes only
            // outside identify and upload.
            if (fdtAppId != (int)DtmFunctions.FunctionID.fdtIdentify && fdtAppId != (int)DtmFunctions.FunctionID.upload)
                menuItemViewDtmTrend.Visible = dev.DtmTrendAvailable(context.DeviceTypeId);

            menuItemLoadAll.Text = dictionary.Text("tessa_sId_244");

            // The service recording panel is shown only when the device type supports recording,
            // the mode is online parameterize and the DTM is online; otherwise the panel keeps its
            // current visibility.
            if (dev.ServiceRecordingAvailable(context.DeviceTypeId) && fdtAppId == (int)DtmFunctions.FunctionID.fdtOnlineParameterize && context.DtmState == FdtTypes.FdtStates.online)
                panelServiceRecording.Visible = true;
            else
                menuItemSepServiceRec.Visible = false;
            // The service record item follows the panel, but only on platform "P2"; the separator
            // then takes the item's visibility, replacing the value set in the else branch.
            menuItemServiceRecord.Visible = panelServiceRecording.Visible && context.Plattform == "P2";
            menuItemSepServiceRec.Visible = menuItemServiceRecord.Visible;

            if (vsdId.Plattform == "P3")
                menuItemChangeAddress.Text = dictionary.Text("oliver_sId_120223_083119");
            else
                menuItemChangeAddress.Text = dictionary.Text("oliver_sId_239");
            // lockCACMenu starts false and is only set inside the online switch, so the
            // change-address item and its separator stay hidden offline and for any measuring type
            // not listed.
            bool lockCACMenu = false;
            if (context.DtmState == FdtTypes.FdtStates.online)
            {
                // Prad6x, USB, fmcw and proTrac go straight to break and never show the
                // change-address item.
                switch (vsdId.MeasType)
                {
                    case ZalvarenSubDeviceId.MeasuringTypes.Prad6x:
                    case ZalvarenSubDeviceId.MeasuringTypes.USB:
                    case ZalvarenSubDeviceId.MeasuringTypes.fmcw:
                    case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
                        break;

                    case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                    case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    case ZalvarenSubDeviceId.MeasuringTypes.temperature:
                    case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    case ZalvarenSubDeviceId.MeasuringTypes.son:
                        // For HART devices the item depends on the ApprovalSil variable reading
                        // "0", or on platform P3 with barRel; for Profibus devices only the user
                        // role counts; other bus types leave it hidden.
                        if (vsdId.IsHartDevice())
                        {
                            // In each case lockCACMenu becomes true only for PlanningEngineer or
                            // Maintenance users, so other roles keep the item hidden.
                            if (devData.GetVariable("ApprovalSil").ValueStr == "0" || (context.Plattform == "P3" && vsdId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel))
                                lockCACMenu = context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer || context.FdtUser == FdtTypes.FdtUsers.Maintenance;
                        }
                        else if (vsdId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                            lockCACMenu = context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer || context.FdtUser == FdtTypes.FdtUsers.Maintenance;
                        break;

                    case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    case ZalvarenSubDeviceId.MeasuringTypes.puls:
                        if (vsdId.IsHartDevice())
                        {
                            // On platform P3 the ApprovalSil check is skipped and only device
                            // types "50180" and "80180" are excluded.
                            if (context.Plattform == "P3")
                            {
                                if (context.DeviceTypeId != "50180" && context.DeviceTypeId != "80180")
                                    lockCACMenu = context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer || context.FdtUser == FdtTypes.FdtUsers.Maintenance;
                            }
                            else if (devData.GetVariable("ApprovalSil").ValueStr == "0")
                                lockCACMenu = context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer || context.FdtUser == FdtTypes.FdtUsers.Maintenance;
                        }
                        else if (vsdId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
                            lockCACMenu = context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer || context.FdtUser == FdtTypes.FdtUsers.Maintenance;
                        break;

                    case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
                        // For Met6xx only device type number "770" can show the item, again only
                        // for PlanningEngineer and Maintenance.
                        if (vsdId.DeviceTypeNo == "770")
                            lockCACMenu = context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer || context.FdtUser == FdtTypes.FdtUsers.Maintenance;
                        break;
                }
            }
            menuItemSepChangeAddress.Visible = lockCACMenu;
            menuItemChangeAddress.Visible = lockCACMenu;

            // These five menus are enabled only when the context allows private dialogs.
            menuItemSoftwareService.Enabled = context.PrivateDialogEnabled;
            menuItemWebDeviceInfo.Enabled = context.PrivateDialogEnabled;
            menuHelpThemes.Enabled = context.PrivateDialogEnabled;
            menuExport.Enabled = context.PrivateDialogEnabled;
            menuImport.Enabled = context.PrivateDialogEnabled;

            // The comparison relies on the order of FdtUsers values: Operator and every role
            // ordered before it lose Import and the service recording panel, even if enabled
            // above.
            if (context.FdtUser <= FdtTypes.FdtUsers.Operator)
            {
                menuImport.Enabled = false;
                panelServiceRecording.Enabled = false;
            }

            // Load all needs a service or engineering DTM user, a possible connection and online
            // parameterize mode; in every other case both the item and its separator are hidden.
            if (context.DtmUser >= DtmContext.DtmUsers.ServiceAndEngineeringTools &&
                context.CommunicationPossible && fdtAppId == (int)DtmFunctions.FunctionID.fdtOnlineParameterize)
            {
                menuItemLoadAll.Visible = true;
                menuItemSepLoadAll.Visible = true;
            }
            else
            {
                menuItemLoadAll.Visible = false;
                menuItemSepLoadAll.Visible = false;
            }
            // Buttons are found through IndexOf on the toolbar collection; outside the two
            // parameterize modes, or in synchronized mode, the upload buttons keep their previous
            // visibility.
            if (fdtAppId == (int)DtmFunctions.FunctionID.fdtOfflineParameterize && !context.SynchronizedModeActive)
            {
                toolBar1.Buttons[toolBar1.Buttons.IndexOf(toolBarButtonUploadSep)].Visible
                    = context.CommunicationPossible;
                toolBar1.Buttons[toolBar1.Buttons.IndexOf(toolBarButtonUpload)].Visible
                    = context.CommunicationPossible;
            }
            if (fdtAppId == (int)DtmFunctions.FunctionID.fdtOnlineParameterize && !context.SynchronizedModeActive)
            {
                toolBar1.Buttons[toolBar1.Buttons.IndexOf(toolBarButtonUploadSep)].Visible
                    = context.CommunicationPossible;
                toolBar1.Buttons[toolBar1.Buttons.IndexOf(toolBarButtonUpload)].Visible
                    = context.CommunicationPossible;
            }
            // Languages
            for (int i = 0; i < contextMenuLan.MenuItems.Count; i++)
                contextMenuLan.MenuItems[i].Checked = false;

            // All checkmarks were cleared first so at most one item ends up checked; the current
            // language is matched to a menu item by its display name, and the search stops at the
            // first match.
            Language language = dictionary.GetLanguageList().GetLanguageForLocaleId(dictionary.CurrentLanguage.LocaleId);
            if (null != language)
                for (int i = 0; i < contextMenuLan.MenuItems.Count; i++)
                    if (contextMenuLan.MenuItems[i].Text == language.Name)
                    {
                        contextMenuLan.MenuItems[i].Checked = true;
                        // The toolbar image at index 6 is replaced with the language image at the
                        // same index as the matched menu item, so the menu items and
                        // imageListLanguage must stay in the same order.
                        imageListToolbar.Images[6] = imageListLanguage.Images[i];
                        break;
                    }

            // Print
            if (context.DtmLicence != 1)
            {
                // Any licence value other than 1 hides both print buttons; the SIL print item is
                // not touched on this path.
                toolBarButtonPrint.Visible = false;
                toolBarButtonPrintMet.Visible = false;
            }
            else
            {
                // For these five device type IDs, the parameterize modes show the Met print button
                // instead of the normal one.
                if (context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391" ||
                    context.DeviceTypeId == "31181" || context.DeviceTypeId == "51181" ||
                    context.DeviceTypeId == "81181")
                {
                    if (fdtAppId == (int)DtmFunctions.FunctionID.fdtOnlineParameterize || fdtAppId == (int)DtmFunctions.FunctionID.fdtOfflineParameterize)
                    {
                        toolBarButtonPrint.Visible = false;
                        toolBarButtonPrintMet.Visible = true;
                        menuItemPrintSil.Visible = false;
                        // SIL print is offered only for a SIL device with a possible connection
                        // whose lock state is OnlineLocked.
                        if (context.OnlineInfo.SilDevice == 1 && context.CommunicationPossible &&
                            context.OnlineInfo.LockState == DtmContext.DeviceLockStates.OnlineLocked)
                            menuItemPrintSil.Visible = true;
                    }
                    else
                    {
                        toolBarButtonPrint.Visible = true;
                        toolBarButtonPrintMet.Visible = false;
                    }
                }
                else
                {
                    toolBarButtonPrint.Visible = true;
                    toolBarButtonPrintMet.Visible = false;
                }
            }
            //Toolbar
            toolBarButton1.Visible = toolBarButtonPrint.Visible || toolBarButtonPrintMet.Visible;

            // Called last so the service recorder buttons reflect the same context before the
            // toolbar is repainted.
            setServiceRecordingToolbar();

            toolBar1.Refresh();
        }

        private void setServiceRecordingToolbar()
        {
            // Shows the service recorder buttons only when a connection is possible and the
            // platform is not "P2", unless the type is proTrac. The device must also support
            // recording in online parameterize mode while online. context.ServiceRecordState then
            // decides which button is enabled.
            ZalvarenSubDeviceId vsdId = new ZalvarenSubDeviceId(context.DeviceTypeId);

            //Servicerecorder -> Toolbarbuttons
            if (!context.CommunicationPossible ||
                (context.Plattform == "P2" && vsdId.MeasType != ZalvarenSubDeviceId.MeasuringTypes.proTrac))  //optibar
            {
                toolBarButtonSepSvr1.Visible = false;
                toolBarButtonSvrStart.Visible = false;
                toolBarButtonSvrEnd.Visible = false;
                toolBarButtonSvrPause.Visible = false;
                // Pause is also unpushed when hidden, so it cannot come back pushed later.
                toolBarButtonSvrPause.Pushed = false;
            }
            else
            {
                DtmMethodsBase dev = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                // Uses the same three conditions as the service recording panel in setToolbar.
                if (dev.ServiceRecordingAvailable(context.DeviceTypeId) && fdtAppId == (int)DtmFunctions.FunctionID.fdtOnlineParameterize &&
                    context.DtmState == FdtTypes.FdtStates.online)
                {
                    // While recording is active, Start is disabled and End and Pause are enabled;
                    // Pause's pushed state is not changed in this branch.
                    if (context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordActive)
                    {
                        toolBarButtonSvrStart.Visible = true;
                        toolBarButtonSvrEnd.Visible = true;
                        toolBarButtonSvrPause.Visible = true;
                        toolBarButtonSvrStart.Enabled = false;
                        toolBarButtonSvrEnd.Enabled = true;
                        toolBarButtonSvrPause.Enabled = true;
                    }
                    else
                    {
                        // In any other record state only Start is enabled, and Pause is unpushed.
                        toolBarButtonSvrStart.Visible = true;
                        toolBarButtonSvrEnd.Visible = true;
                        toolBarButtonSvrPause.Visible = true;
                        toolBarButtonSvrStart.Enabled = true;
                        toolBarButtonSvrEnd.Enabled = false;
                        toolBarButtonSvrPause.Enabled = false;
                        toolBarButtonSvrPause.Pushed = false;
                    }

                    toolBarButtonSepSvr1.Visible = true;
                }
                else
                {
                    // In this branch Pause's pushed state is left as it was.
                    toolBarButtonSepSvr1.Visible = false;
                    toolBarButtonSvrStart.Visible = false;
                    toolBarButtonSvrEnd.Visible = false;
                    toolBarButtonSvrPause.Visible = false;
                }

            }
        }

        // Communication Job Handling /////////////////////////////////////////////////////

        private bool startCommJob(CommJob.JobTypes job)
        {
            // Builds the request for a job type: GuiId ties it to this view's invoke ID, OwnerId
            // is the FDT application mode as text, and FDT progress messages are switched off.
            JobRequestData rd = new JobRequestData();
            rd.GuiId = fdtInvokeId;
            rd.JobType = job;
            rd.OwnerId = fdtAppId.ToString();
            rd.SendFdtOnProgress = false;
            // A GUI download carries the serialized instance data; in synchronized mode or with no
            // current page the page parameter list is empty, otherwise it lists the parameters of
            // the current page.
            if (job == CommJob.JobTypes.downloadGui)
            {
                DownloadRequestInfo dreqinfo = new DownloadRequestInfo();
                dreqinfo.InstanceDataXml = devData.Serialize();
                dreqinfo.SynchronizedMode = context.SynchronizedModeActive;
                if (dreqinfo.SynchronizedMode || currentPage == null)
                    dreqinfo.PageParameterList = "";
                else
                {
                    // The cast requires the namespace to resolve to a P3Functions instance; any
                    // other DtmMethodsBase type throws InvalidCastException.
                    P3Functions p3Function = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    string paramListForPage = p3Function.ParameterListForPage(currentPage.Name, pgs, devData, paramList, true);
                    dreqinfo.PageParameterList = paramListForPage;  //"" for pages without additional parameters!
                }
                rd.SpecificData = dreqinfo.Serialize();
            }

            // Dynamic value jobs neither block the GUI nor show progress; other job types keep the
            // defaults of JobRequestData.
            if (job == CommJob.JobTypes.dynamicValues)
            {
                rd.BlockingGui = false; rd.HideProgress = true;
            }

            // ZalvarenApply is non-blocking except during an echo upload, where the request keeps
            // its own BlockingGui and HideProgress values.
            if (job == CommJob.JobTypes.deviceCurves && state != GuiStates.echo_upload)
            {
                rd.BlockingGui = false; rd.HideProgress = true;
            }

            // The overload sets GuiId again and sends the request.
            return startCommJob(rd);
        }


        /// <summary>
        /// Sends the serialized request as "NewCommJob" through sendMessageToBoString. Only the
        /// reply "1" counts as accepted; any other reply changes nothing in the view and returns
        /// false.
        /// </summary>
        private bool startCommJob(JobRequestData rd)
        {
            rd.GuiId = fdtInvokeId;
            string ret = sendMessageToBoString("NewCommJob", rd.Serialize());
            if (ret == "1")
            {
                // A download accepted by the business object marks the instance data as modified
                // in the device.
                if (rd.JobType == CommJob.JobTypes.downloadGui)
                    instanceData.ModifiedInDevice = 1;

                // Only blocking jobs are kept in pendingCommJob; while it is set, setLockMode
                // shows the communication panel and isLocked reports the view as locked.
                if (rd.BlockingGui)
                    pendingCommJob = rd;

                // Reset, assistant download and data collect jobs get the cancel button on the
                // communication panel.
                if (rd.JobType == CommJob.JobTypes.reset ||
                    rd.JobType == CommJob.JobTypes.assistantDownload ||
                    rd.JobType == CommJob.JobTypes.dataCollect)
                    buttonCancelCommAction.Visible = true;

                setLockMode();
                return true;
            }
            else
                return false;
        }

        // Uploads a single page, or everything when no page is given
        private bool startUpload(string page)
        {
            // An empty page name uploads everything through DoActions("Upload"); the result is
            // true only when DoActions returns "1".
            if (page == "")
            {
                return(DoActions("Upload", "") == "1");
            }
            else
            {
                P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                // A page whose parameter list is empty is not uploaded, and false is returned
                // without calling DoActions.
                string paramListForPage = p3Functions.ParameterListForPage(page, pgs, devData, paramList, true);
                if (paramListForPage != "")
                {
                    return (DoActions("UploadPage", paramListForPage) == "1");
                }
                else
                    return false;
            }
        }

        private void setLockMode()
        {
            // locked here means the editing commands may stay enabled. It starts true, and any
            // rule below that sets it false disables OK, Apply, Import and change address at the
            // end.
            bool locked = true;

            // The communication panel follows pendingCommJob and is only toggled when its state
            // differs. This runs before the page step below, which then replaces the page
            // control's Enabled value set by showCommPanel.
            if (pendingCommJob != null && !panelCommunicationVisible)
                showCommPanel(true);

            if (pendingCommJob == null && panelCommunicationVisible)
                showCommPanel(false);

            // locked stays true only when isLocked is false and the provisional data set is not
            // invalidModified. Example: online parameterize, FdtLock and DeviceUnLocked set, no
            // pending job, a Maintenance user and valid data keep locked true, so OK and Apply
            // follow DeviceUnLocked below.
            if (!isLocked())
            {
                if (pendingCommJob != null)
                    locked = false;
                if (devData.ProvDataSetState == InstanceVariables.InstanceDataStatusTypes.invalidModified)
                    locked = false;
            }
            else
                locked = false;

            // Observer and Operator users never keep the editing commands, whatever isLocked says.
            if (context.FdtUser == FdtTypes.FdtUsers.Observer ||
                context.FdtUser == FdtTypes.FdtUsers.Operator)
            {
                locked = false;
            }

            switch (fdtAppId)
            {
                // Identify, upload and calibration modes disable the commands once the type check
                // is checkedOk; they enable nothing here.
                case (int)DtmFunctions.FunctionID.fdtIdentify:
                case (int)DtmFunctions.FunctionID.upload:
                case (int)DtmFunctions.FunctionID.fdtCalibration:
                    if (context.OnlineInfo.TypeCheckState == OnlineDeviceTypeInfo.TypeCheckInfo.checkedOk)
                        locked = false;
                    break;

                case (int)DtmFunctions.FunctionID.fdtOnlineParameterize:
                    // Online parameterize enables or disables the four commands from
                    // DeviceUnLocked; a false locked still disables them afterwards.
                    if (context.DeviceUnLocked)
                    {
                        cmdOK.Enabled = true;
                        cmdApply.Enabled = true;
                        menuImport.Enabled = true;
                        menuItemChangeAddress.Enabled = true;
                    }
                    else
                    {
                        cmdOK.Enabled = false;
                        cmdApply.Enabled = false;
                        menuImport.Enabled = false;
                        menuItemChangeAddress.Enabled = false;
                    }
                    break;

                // Offline parameterize and trend enable OK and Apply, subject to the same final
                // check; the compare modes change nothing.
                case (int)DtmFunctions.FunctionID.fdtOfflineParameterize:
                case (int)DtmFunctions.FunctionID.trend:
                    cmdOK.Enabled = true;
                    cmdApply.Enabled = true;
                    break;

                case (int)DtmFunctions.FunctionID.fdtOfflineCompare:
                    break;

                case (int)DtmFunctions.FunctionID.fdtOnlineCompare:
                    break;

                default:
                    // An unknown mode is only logged at level 2; the remaining lock rules still
                    // apply.
                    FdtDebug("FdtApplication", "setLockMode! Application type not found!", 2);
                    break;
            }

            if (!locked)
            {
                cmdOK.Enabled = false;
                cmdApply.Enabled = false;
                menuImport.Enabled = false;
                menuItemChangeAddress.Enabled = false;
            }

            // The page control gets its Lock flag and its Enabled state from isLockedPage for the
            // current page.
            if (pageControl != null)
            {
                IPageInterface pi = (IPageInterface)pageControl;
                pi.Lock = isLockedPage(currentPage);
                pageControl.Enabled = !isLockedPage(currentPage);
            }

            // A page may set DisableOkAndApply to turn off OK and Apply regardless of the lock
            // state; the property value is cast to bool.
            if (currentPage != null && (bool)(currentPage.GetPropertyValue
                ("DisableOkAndApply", context, devData, dictionary, "", 0, false)))
            {
                cmdOK.Enabled = false;
                cmdApply.Enabled = false;
            }

            // The SIL lock picture shows for the OnlineLocked, Opened and Offline lock states;
            // every other state shows the unlocked picture.
            if (context.OnlineInfo.LockState == DtmContext.DeviceLockStates.OnlineLocked ||
                context.OnlineInfo.LockState == DtmContext.DeviceLockStates.Opened ||
                context.OnlineInfo.LockState == DtmContext.DeviceLockStates.Offline)
            {
                pictureSilLock.Visible = true;
                pictureSilUnlocked.Visible = false;
            }
            else
            {
                pictureSilLock.Visible = false;
                pictureSilUnlocked.Visible = true;
            }
        }

        private bool isLocked()
        {
            // The view counts as unlocked only when FdtLock and DeviceUnLocked are set, no
            // blocking job is pending, the user is neither Observer nor Operator, and
            // lockedByDuplicateGui is false. Any single failing condition locks it.
            if (context.FdtLock && context.DeviceUnLocked &&
                pendingCommJob == null && context.FdtUser != FdtTypes.FdtUsers.Observer &&
                context.FdtUser != FdtTypes.FdtUsers.Operator && !lockedByDuplicateGui)
                return false;
            else
                return true;
        }

        private bool isLockedPage(Page pg)
        {
            // A page without a LockException constant uses 0. The value is parsed before the lock
            // check, so a non-numeric constant throws FormatException even when the view is
            // unlocked.
            int lockException = 0;
            ElementPropertyConst pro = pg.PropertyList.GetItemByName("LockException") as ElementPropertyConst;
            if (pro != null)
                lockException = Int32.Parse(pro.ConstValue);

            // An unlocked view never locks a page, whatever LockException says.
            if (!(isLocked()))
                return false;

            // For a locked view: 0 keeps the page locked, 1 always frees it, 2 repeats the
            // isLocked test without the DeviceUnLocked condition, and any other value locks it.
            // Example: with FdtLock set, no pending job, a Maintenance user and a locked device, a
            // page with 2 stays editable while a page with 0 is locked.
            if (lockException == 0)
                return true;
            else if (lockException == 1)
                return false;
            else if (lockException == 2)
            {
                if (context.FdtLock && pendingCommJob == null &&
                    context.FdtUser != FdtTypes.FdtUsers.Observer &&
                    context.FdtUser != FdtTypes.FdtUsers.Operator && !lockedByDuplicateGui)
                    return false;
                else
                    return true;
            }
            else
                return true;
        }

        // Communications Panel ////////////////////////////////////////////////////////

        private void centerCommPanel()
        {
            // Centers the communication panel over panelParameter when that is visible, otherwise
            // over the whole control, by offsetting half the panel size from the center point.
            System.Drawing.Point newPos = new System.Drawing.Point(Width / 2, Height / 2);

            if (panelParameter.Visible)
                newPos = new System.Drawing.Point
                (panelParameter.Left + panelParameter.Width / 2, panelParameter.Top + panelParameter.Height / 2);

            newPos.Offset(-panelCommunication.Width / 2, -panelCommunication.Height / 2);

            // Location is set and the panel repainted only when the position actually changes.
            if (panelCommunication.Location != newPos)
            {
                panelCommunication.Location = newPos;
                panelCommunication.Refresh();
            }
        }

        private void showCommPanel(bool visible)
        {
            if (visible)
            {
                // The panel grows from 10 percent of 400 by 136 pixels in steps of 4 percent,
                // repainting after each step. The loop's last step is 98 percent, so the panel
                // ends at 392 by 133 pixels.
                System.Drawing.Point center = new System.Drawing.Point(Width / 2, Height / 2);

                if (panelParameter.Visible)
                    center = new System.Drawing.Point
                    (panelParameter.Left + panelParameter.Width / 2, panelParameter.Top + panelParameter.Height / 2);

                int from = 10;
                double width = 400;
                double height = 136;

                double sc = (double)from / 100;
                panelCommunication.Size = new System.Drawing.Size((int)(width * sc), (int)(height * sc));
                panelCommunication.Visible = true;
                panelCommunicationVisible = true;
                progressIndicatorCommunication.CircleColor = Color.Green;
                panelCommunication.BackColor = viewSettings.TreeColor;
                panelCommunication.BringToFront();
                panelCommunication.Refresh();

                for (int i = from; i < 100; i += 4)
                {
                    sc = (double)i / 100;
                    {
                        // Each step centers using the size from the previous step, before the new
                        // size is set, so centerCommPanel is called at the end to place the final
                        // size.
                        System.Drawing.Point newPos = center;
                        newPos.Offset(-panelCommunication.Width / 2, -panelCommunication.Height / 2);
                        panelCommunication.Location = newPos;
                    }
                    panelCommunication.Size = new System.Drawing.Size((int)(width * sc), (int)(height * sc));
                    panelCommunication.Refresh();
                }

                // The cancel button is moved to 32 pixels above the bottom of the grown panel,
                // keeping its X position.
                System.Drawing.Point movePOS = new System.Drawing.Point
                (buttonCancelCommAction.Location.X, panelCommunication.Size.Height - 32);
                buttonCancelCommAction.Location = movePOS;
                progressIndicatorCommunication.Start();
                centerCommPanel();
            }
            else
            {
                // Shrinking starts from the panel's current size and steps down by 5 percent to 5
                // percent, repainting the parameter panel behind it each time. It then hides the
                // panel and the cancel button and stops the progress indicator.
                System.Drawing.Point center = new System.Drawing.Point(Width / 2, Height / 2);

                if (panelParameter.Visible)
                    center = new System.Drawing.Point
                    (panelParameter.Left + panelParameter.Width / 2, panelParameter.Top + panelParameter.Height / 2);

                int from = 100;
                double width = panelCommunication.Width;
                double height = panelCommunication.Height;

                double sc = (double)from / 100;
                panelCommunication.Size = new System.Drawing.Size((int)(width * sc), (int)(height * sc));

                for (int i = from; i > 0; i -= 5)
                {
                    sc = (double)i / 100;
                    {
                        System.Drawing.Point newPos = center;
                        newPos.Offset(-panelCommunication.Width / 2, -panelCommunication.Height / 2);
                        panelCommunication.Location = newPos;
                    }
                    panelCommunication.Size = new System.Drawing.Size((int)(width * sc), (int)(height * sc));
                    panelCommunication.Refresh();
                    panelParameter.Refresh();
                }

                panelCommunication.Visible = false;
                panelCommunicationVisible = false;
                buttonCancelCommAction.Visible = false;
                progressIndicatorCommunication.Stop();
            }

            // While the panel is shown, the page, echo and trend controls and the toolbar are
            // disabled; hiding the panel enables them again.
            if (pageControl != null)
                pageControl.Enabled = !visible;
            if (echoPageControl != null)
                echoPageControl.Enabled = !visible;
            if (trendPageControl != null)
                trendPageControl.Enabled = !visible;

            toolBar1.Enabled = !visible;
        }

        /// <summary>
        /// Close handling in online mode.
        /// </summary>
        /// <param name="forceSave">Forces a save without a question.</param>
        /// <returns>0=cancelled, 1=can close, 2=closing after the download has finished.</returns>
        private int onlinePreCloseCheck(bool forceSave)
        {
            // forceSave skips every question and goes straight to the Yes path.
            EnvironmentSpecificContext spFunctions = context.SpecificFunctionContext;
            DialogResult dlgResult = DialogResult.Yes;

            if (forceSave)
                dlgResult = DialogResult.Yes;
            else
            {
                // While a reset job is pending the user is first asked to confirm; No is turned
                // into Cancel, so the close is aborted with 0.
                if (pendingCommJob != null && pendingCommJob.JobType == CommJob.JobTypes.reset)
                {
                    dlgResult = spFunctions.FdtQuestionBox(
                        dictionary.Text("tessa_sId_193"), //"Are you sure to cancel?"
                        MessageBoxButtons.YesNo);
                    if (dlgResult == DialogResult.No)
                        dlgResult = DialogResult.Cancel;
                }

                if (dlgResult == DialogResult.Yes)
                {
                    // The unsaved-data question is asked only for validModified data on an
                    // unlocked view; otherwise the answer counts as No.
                    if (devData.ProvDataSetState == InstanceVariables.InstanceDataStatusTypes.validModified && !(isLocked()))
                    {
                        dlgResult = spFunctions.FdtQuestionBox(dictionary.Text("tessa_sId_1"),//"Unsaved data on measuring device detected!\nDo you want to upload data from device before closing?", 
                            MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1);
                    }
                    else
                        dlgResult = DialogResult.No;
                }
            }

            switch (dlgResult)
            {
                case DialogResult.Yes:
                    // Outside synchronized mode the user is also asked whether to write changes.
                    // Yes only sets synchronizeBeforeClose, and the download job is started either
                    // way.
                    if (!(context.SynchronizedModeActive))
                    {
                        DialogResult answeredYesOrNo = spFunctions.FdtQuestionBox(
                            dictionary.Text("Tessa_sId_120516_082838"), //"Write changes to device now?"
                            MessageBoxButtons.YesNo);
                        if (answeredYesOrNo == DialogResult.Yes)
                            synchronizeBeforeClose = true;
                    }

                    // A started download sets the preparingForRelease_downloading state and
                    // returns 2, so the close waits for it; a refused job shows an exclamation and
                    // returns 1, letting the close go on.
                    if (startCommJob(CommJob.JobTypes.downloadGui))
                    {
                        state = GuiStates.preparingForRelease_downloading;
                        return 2;
                    }
                    else
                    {
                        spFunctions.FdtExclamationBox(dictionary.Text("tessa_sId_2"));
                        return 1;
                    }

                case DialogResult.No:
                    //Close Service recording on close
                    if (context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordActive || context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordpPasuse || context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordEnd)
                    {
                        spFunctions.FdtExclamationBox(dictionary.Text("Tessa_sId_140130_104558"));
                        context.ServiceRecordState = DtmContext.ServiceRecordStates.NoRecord;
                        panelServiceRecording.Checked = false;
                        sendMessageToBo("SetServiceRecord", "False");
                    }

                    return 1;

                case DialogResult.Cancel:
                    return 0;
            }
            // Any other dialog result allows the close.
            return 1;
        }

        /// <summary>
        /// Like onlinePreCloseCheck, but for offline mode only
        /// </summary>
        /// <param name="forceSave">Forces a save without a question.</param>
        /// <returns>0=cancelled, 1=can close, 2=closing after the download has finished.</returns>
        private int offlinePreCloseCheck(bool forceSave)
        {
            // Only validModified data leads to a question; a No answer or unmodified data lets the
            // view close with 1.
            DialogResult dlgResult = DialogResult.Yes;

            if (forceSave)
                dlgResult = DialogResult.Yes;
            else
            {                
                if (devData.ProvDataSetState == InstanceVariables.InstanceDataStatusTypes.validModified)
                {
                    dlgResult = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("tessa_sId_1"),//"Unsaved data on measuring device detected!\nDo you want to upload data from device before closing?", 
                        MessageBoxButtons.YesNo);
                }
                else
                    dlgResult = DialogResult.No;
            }

            switch (dlgResult)
            {
                case DialogResult.Yes:
                    // Yes clears the modified flags and passes the device data to the business
                    // object before a device write is considered.
                    devData.ResetModified();
                    sendDeviceDataToBo(true);
                    // A device write is offered only when communication is possible, the type
                    // check found no wrong type and synchronized mode is off.
                    if (context.CommunicationPossible && context.OnlineInfo.TypeCheckState != OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong &&
                        !(context.SynchronizedModeActive))
                    {


                        // This answer decides on the write. No returns 1 without a job, and a
                        // refused job shows an exclamation and also returns 1.
                        dlgResult = context.SpecificFunctionContext.FdtQuestionBox(
                            dictionary.Text("Tessa_sId_120516_081854"), //"Write changes to device now?"
                            MessageBoxButtons.YesNo);
                        if (dlgResult == DialogResult.Yes)
                        {
                            if (startCommJob(CommJob.JobTypes.downloadGui))
                            {
                                // As in the online check, 2 tells the caller that the close waits
                                // for the download.
                                state = GuiStates.preparingForRelease_downloading;
                                return 2;
                            }
                            else
                            {
                                context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("tessa_sId_2"));
                                return 1;
                            }
                        }
                        return 1;
                    }
                    return 1;

                case DialogResult.No:
                    return 1;

                case DialogResult.Cancel:
                    return 0;
            }
            return 1;
        }
    }
}
