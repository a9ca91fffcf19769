/*
 * Handles the two kinds of message the communication service sends back while device jobs run.
 * Progress messages become a ProgressInfo that sets progress values on the open pages and the
 * trend manager, fills the communication info label and fills a status bar panel whose text is
 * shortened to fit. Result messages become a CommServiceResult. They first set connectionState.
 * Then, depending on fdtAppId, they move the GUI state machine on: identification, equal check,
 * up- or download, running, and the release states. They clear pendingCommJob, recompute the lock
 * mode and pass the result on to the assistant, the page and the echo, trend and storage managers.
 * The shared fields state, pendingCommJob, devData, context and fdtAppId are read and changed here
 * and by the other methods of MainView, and jobs started here report back through this same
 * method.
 */
#region ********** using **********
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml;


using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;
using ZALVAREN.EddDtmSuite.Runtime.GUI;

using System.IO;
#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
    public partial class MainView : FdtControlBase, ZALVAREN.EddDtmSuite.Runtime.GUI.IHostInterface
    {
        /// <summary>
        /// The two message kinds are tested with separate ifs, so any other messageType passes
        /// through with no effect. Within the result branch, a return skips everything after it,
        /// including the later per-job handling.
        /// </summary>
        protected override void serviceCallback(string messageType, string data)
        {
            // Resolved once per call from the current function namespace. The result branch uses
            // it for device capability questions such as IsDefaultDataset, EchoCurveAvailable,
            // FalseSignalCurveAvailable and CheckAutomaticUploadRequired.
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            // A progress message either reports a running job (Show true) or ends the progress
            // display (Show false). The two cases are handled fully separately below.
            if (messageType == "ServiceCallbackProgress")
            {
                System.Drawing.Text.TextRenderingHint textHint;
                //StatusBar Prozentanzeige ein, Strings die mehr Pixels als die Statusleiste haben kürzen
                ProgressInfo progressInfo = ProgressInfo.DeSerialize(data);
                // While progress is shown, the percent goes to the receivers that match the job
                // type. Job types not listed here still update the label and the status bar.
                if (progressInfo.Show)
                {
                    // Set true when an open page or view shows the progress itself. In that case
                    // the status bar progress is blanked further down, so the value is not shown
                    // in two places.
                    bool fullCommunicationPanel = false;
                    // EchoCurve curve =-> echoPageControl
                    if (progressInfo.JobType == CommJob.JobTypes.deviceCurves)
                    {
                        // For device curves the full panel flag is set whatever page is open. The
                        // echo view and the current page are each checked separately, so both can
                        // receive the percent.
                        fullCommunicationPanel = true;
                        if (echoPageControl is echoPage)
                            (echoPageControl as echoPage).Progress = progressInfo.Percent;
                        if (pageControl is echoPage)
                            (pageControl as echoPage).Progress = progressInfo.Percent;
                        if (pageControl is EchoDataPage)
                            (pageControl as EchoDataPage).Progress = progressInfo.Percent;
                    }
                    else if (progressInfo.JobType == CommJob.JobTypes.deviceTrend)
                    {
                        // For trends, only a TrendPage named "GeraeteTrend" or "DeviceTrend"
                        // counts as showing the progress. Any other TrendPage gets nothing, and
                        // the status bar shows the value instead.
                        if (pageControl is TrendPage)
                            if (pageControl.Name == "GeraeteTrend" || pageControl.Name == "DeviceTrend")
                            {
                                fullCommunicationPanel = true;
                                (pageControl as TrendPage).Progress = progressInfo.Percent;
                            }
                        // The device trend manager receives the percent for every deviceTrend
                        // progress, whichever page is open.
                        devTrendManager.Progress = progressInfo.Percent;
                    }
                    else if (progressInfo.JobType == CommJob.JobTypes.echoCurveStorage)
                    {
                        // The storage page gets the percent but leaves the status bar active. Only
                        // the comparison curve page sets the full panel flag and blanks the status
                        // bar.
                        if (pageControl is EchoCurveStoragePageP3)
                            (pageControl as EchoCurveStoragePageP3).Progress = progressInfo.Percent;
                        if (pageControl is ComparisonCurvePageP3)
                        {
                            (pageControl as ComparisonCurvePageP3).Progress = progressInfo.Percent;
                            fullCommunicationPanel = true;
                        }
                    }
                    // An empty message keeps the label's previous text. A non-empty message
                    // reaches the label whether or not the status bar is used.
                    if (progressInfo.Message != "")
                        labelPanelCommunicationInfo.Text = progressInfo.Message;
                    if (!fullCommunicationPanel)
                    {
                        // A Graphics on a small bitmap is used only to measure text in the status
                        // bar font. The bitmap size does not limit the measured width.
                        Size strSize = new System.Drawing.Size(100, 100);
                        OperatingSystem operatingSystem = Environment.OSVersion;
                        // Both branches choose SingleBitPerPixelGridFit, so text is measured with
                        // the same hint on every OS version.
                        if (operatingSystem.Version.Major >= 6)
                            textHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        else
                            textHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        // The 1×1 bitmap is replaced by the 100×100 one on the next line before it
                        // is used for anything.
                        System.Drawing.Bitmap temp1 = new Bitmap(1, 1);
                        temp1 = new Bitmap(strSize.Width, strSize.Height);
                        Graphics g = Graphics.FromImage(temp1);
                        g.TextRenderingHint = textHint;
                        // Panel 8 of the status bar holds the progress text. Its width is the
                        // limit that every measurement below is compared against.
                        SizeF strsize = g.MeasureString(progressInfo.Message, statusBar1.Font);
                        // Length stays 0 until the first prefix that is too wide is found. It then
                        // keeps that value because of the Length == 0 test in the loop.
                        int Length = 0;
                        // Only messages wider than the panel are shortened. Prefixes of growing
                        // length, up to the whole message, are measured, and the first one that
                        // overflows sets Length.
                        if (strsize.Width > statusBar1.Panels[8].Width)
                        {
                            // The upper bound i <= Length of the message is valid because
                            // Substring(0, Message.Length) returns the whole string.
                            for (int i = 0; i <= progressInfo.Message.Length; i++)
                            {
                                strsize = g.MeasureString(progressInfo.Message.Substring(0, i), statusBar1.Font);
                                if (strsize.Width > statusBar1.Panels[8].Width && Length == 0)
                                    Length = i;
                            }
                            // Four characters are dropped before "..." is added, to leave room for
                            // it. For example, if the 30-character prefix first overflows, the
                            // first 26 characters are shown plus "...". If even 1 character
                            // overflows, Math.Max clamps −3 to 0 and only "..." is shown.
                            statusBar1.ProgressText = progressInfo.Message.Substring(0, Math.Max(Length - 4, 0)) + "...";
                            // The full message is kept as the panel's tooltip, so the cut text can
                            // still be read by hovering over it.
                            statusBar1.Panels[8].ToolTipText = progressInfo.Message;
                        }
                        else
                            statusBar1.ProgressText = progressInfo.Message;
                        // Refresh repaints at once, so each percent step becomes visible while the
                        // job is still running.
                        statusBar1.Progress = progressInfo.Percent;
                        statusBar1.Refresh();
                    }
                    else
                    {
                        // When a page shows the progress, the status bar progress is cleared
                        // rather than left at an old value.
                        statusBar1.ProgressText = "";
                        statusBar1.Progress = 0;
                        statusBar1.Refresh();
                    }
                    // Called on every shown progress step, after the label text may have changed.
                    centerCommPanel();

                    // Only current output calibration progress goes to the assistant, and it
                    // receives the ProgressInfo, not a CommServiceResult.
                    if (assistent != null && progressInfo.JobType == CommJob.JobTypes.currentOutputCalibration)
                        assistent.CallbackMessage(messageType, progressInfo);
                }
                else
                {
                    // Show false ends the progress display. Every possible receiver is reset to 0
                    // whatever the job type, since the message does not say which job ended.
                    if (echoPageControl is echoPage)
                        (echoPageControl as echoPage).Progress = 0;
                    if (pageControl is echoPage)
                        (pageControl as echoPage).Progress = 0;
                    if (pageControl is EchoDataPage)
                        (pageControl as EchoDataPage).Progress = 0;
                    if (pageControl is TrendPage)
                        (pageControl as TrendPage).Progress = 0;
                    if (pageControl is EchoCurveStoragePageP3)
                        (pageControl as EchoCurveStoragePageP3).Progress = 0;
                    if (pageControl is ComparisonCurvePageP3)
                        (pageControl as ComparisonCurvePageP3).Progress = 0;
                    if (devTrendManager != null)
                        devTrendManager.Progress = 0;

                    // The label is set back to "..." and the status bar progress is cleared,
                    // matching the reset of the pages above.
                    labelPanelCommunicationInfo.Text = "...";
                    statusBar1.ProgressText = "";
                    statusBar1.Progress = 0;
                    statusBar1.Refresh();
                }


            }



            // A job result message. Its JobType is compared as a string against the names of
            // CommJob.JobTypes values, so each test below uses ToString() of the enum value.
            if (messageType == "ServiceCallback")
            {
                // A message that cannot be deserialized returns at once and leaves
                // connectionState, state and pendingCommJob unchanged.
                CommServiceResult asyncResult = CommServiceResult.DeSerialize(data);
                if (asyncResult == null)
                    return;

                // An Error result sets commError only for the listed GUI and identification jobs.
                // An error on any other job leaves connectionState as it was. Any result value
                // other than Error sets ok.
                if (asyncResult.Success == (byte)CommServiceResult.Results.Error)
                {
                    if (asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.uploadGui.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.dynamicValues.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.dynamicValues.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.ident.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.equalCheck.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.uploadGui.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString()
                       || asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString())
                        connectionState = ConnectionStates.commError;
                }
                else
                    connectionState = ConnectionStates.ok;

                // The rest depends on the application id. Ids 7 and 8 do nothing more. Id 5
                // returns. Any id not listed in a case also does nothing more. Ids 6, 9 and the
                // expert id share the full state machine below.
                switch (fdtAppId)
                {
                    case 7: break;
                    case 8: break;
                    // Steps run in a fixed order within one call. An earlier step can change
                    // state, and later steps test state again. For example, an equalCheck result
                    // that leads to running also reaches the running-state dispatch further down
                    // in the same call.
                    case 6:
                    case 9:
                    case fdtApplicationId_EXPERT:
                        {
                            #region state==identification
                            // Identification only finishes on the TestCommunication result. A
                            // wrong online type or spare electronics goes straight to running
                            // and offline mode. Otherwise synchronized mode starts ConnectOnline
                            // and moves to equalCheck, and non-synchronized mode uploads only the
                            // parameters of the current page.
                            switch (state)
                            {
                                // Identification is the only state handled by this switch. In
                                // every other state, this part ignores the result.
                                case GuiStates.identification:
                                    if (asyncResult.JobType == CommJob.JobTypes.ident.ToString())
                                    {
                                        if (asyncResult.Success != (byte)CommServiceResult.Results.Error)
                                        {
                                            // A wrong device type check or spare electronics both
                                            // skip the equal check and the upload and go straight
                                            // to offline mode.
                                            if (context.OnlineInfo.TypeCheckState == OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong
                                               || context.OnlineInfo.IsSpareElectronics)
                                            {
                                                if (context.OnlineInfo.IsSpareElectronics)
                                                {
                                                    // Spare electronics are treated as a wrong type
                                                    // from here on, and the user is told once through
                                                    // OnError.
                                                    context.OnlineInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong;
                                                    context.SpecificFunctionContext.OnError(dictionary.Text("devA_sId_354"));
                                                }
                                                this.state = GuiStates.running;
                                                this.switchToOfflineMode();
                                            }
                                            else
                                            {
                                                if (context.SynchronizedModeActive)
                                                {
                                                    // If the equalCheck job cannot be started, an error
                                                    // is shown and offline mode follows. state is
                                                    // changed to equalCheck only after the job has been
                                                    // started.
                                                    if (!startCommJob(CommJob.JobTypes.equalCheck))
                                                    {
                                                        context.SpecificFunctionContext.OnError(dictionary.Text("devA_sId_3"));
                                                        this.switchToOfflineMode();
                                                    }
                                                    else
                                                        this.state = GuiStates.equalCheck;
                                                }
                                                else
                                                {
                                                    // With no current page the list stays empty and is
                                                    // passed to DoActions as it is.
                                                    string parameterList = "";
                                                    if (currentPage != null)
                                                    {
                                                        //P3
                                                        P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                                                        parameterList += p3Functions.ParameterListForPage(currentPage.Name, pgs, devData, paramList, false);
                                                    }


                                                    // A return value of "1" means the page upload was
                                                    // started. lastPageUpload records which page it
                                                    // covers.
                                                    if (DoActions("UploadPage", parameterList) == "1")
                                                    {
                                                        this.state = GuiStates.init_up_down_loading;
                                                        lastPageUpload = currentPage.Name;
                                                    }
                                                    else
                                                    {
                                                        // If no upload was started, nothing is pending any
                                                        // more, so the GUI goes straight to running.
                                                        pendingCommJob = null;
                                                        this.gotoRunningState(true);
                                                        this.state = GuiStates.running;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            context.SpecificFunctionContext.OnError(dictionary.Text("devA_sId_3"));
                                            this.switchToOfflineMode();
                                        }
                                        // Runs after every ident result, success or failure, so
                                        // the status bar shows the new connection state.
                                        updateStatusBar();
                                    }
                                    break;
                            }
                            #endregion

                            // The equalCheck result is handled in any state, not only after
                            // identification.
                            if (asyncResult.JobType == CommJob.JobTypes.equalCheck.ToString())
                            {
                                if (asyncResult.Success != (byte)CommServiceResult.Results.Error)
                                {
                                    // isServiceView can only become false when fdtAppId is 9 or 6
                                    // and a screen with id 1 or 12 is running.
                                    // When it is false, the equal check dialog is skipped and the
                                    // else branch below goes to echo upload or to running.
                                    bool isServiceView = true;
                                    // The running GUI list is matched as comma-separated ids. The
                                    // leading "," lets the first id match too, but an id matches
                                    // only when a comma follows it. For example, "3,12," becomes
                                    // ",3,12," and contains ",12,".
                                    string runningJaldetoProcesses = base.sendMessageToBoString("GetRunningGuiList", "");
                                    if (("," + runningJaldetoProcesses).IndexOf(",1,", 0) >= 0 ||
                                        ("," + runningJaldetoProcesses).IndexOf(",12,", 0) >= 0)
                                        if (fdtAppId == 9 || fdtAppId == 6)
                                            isServiceView = false;
                                    // The compare dialog is shown only if EqualData is "0" or the
                                    // stored dataset is valid but modified. Otherwise the else
                                    // branch below goes to echo upload or to running.
                                    if (isServiceView && ((asyncResult.SpecificData as CsrEqualCheck).EqualData == "0" || devData.ProvDataSetState == Variables.InstanceVariables.InstanceDataStatusTypes.validModified))
                                    {
                                        // The default is Yes. Whenever the dialog is skipped
                                        // (default dataset, synchronized start with UploadState 1,
                                        // a service recording start, an Observer or Operator user,
                                        // or a locked device), the Yes path runs and startUpload
                                        // is called.
                                        DialogResult dialogResult = DialogResult.Yes;
                                        bool skipEqualCheck = functions.IsDefaultDataset(devData, context)
                                             || ((context.SpecificFunctionContext.StartOptions.SynchronizedMode && devData.UploadState == 1)
                                                 || guiStartInfo.IndexOf("StartServiceRecording") >= 0);
                                        if (!skipEqualCheck && context.FdtUser != FdtInterface.FdtTypes.FdtUsers.Observer && context.FdtUser != FdtInterface.FdtTypes.FdtUsers.Operator)
                                            if (context.DeviceUnLocked)
                                            {
                                                // The device type id selects the dialog text and
                                                // buttons. Seriennummeridentisch is true when the
                                                // online serial number equals the stored
                                                // "Serialnumber" variable, and it picks between two
                                                // texts in each group.
                                                ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                                                bool Seriennummeridentisch = context.OnlineInfo.SerialNumber == devData.GetVariable("Serialnumber").ValueStr;
                                                // For Met6xx and Prad6x devices, the four listed
                                                // type ids get their own texts. Devices whose lock
                                                // state is AssemblyDismantlingLocked or
                                                // NoAppLockingPossible get only OK/Cancel, so the No
                                                // (download) path cannot be chosen. All others get
                                                // Yes/No/Cancel.
                                                if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx
                                                    || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Prad6x)
                                                    if (context.DeviceTypeId == "160770" || context.DeviceTypeId == "160820" ||
                                                        context.DeviceTypeId == "160762" || context.DeviceTypeId == "160761")
                                                    {
                                                        if (Seriennummeridentisch)
                                                            dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("devB_sId_111028_132029"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                        else
                                                            dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("devB_sId_111107_174240"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                    }
                                                    else if (context.OnlineInfo.LockState == DeviceLockStates.AssemblyDismantlingLocked || context.OnlineInfo.LockState == DeviceLockStates.NoAppLockingPossible)
                                                    {
                                                        if (Seriennummeridentisch)
                                                            dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("devB_sId_605"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                        else
                                                            dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("DevA_sId_111104_115759"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                    }
                                                    else
                                                        if (Seriennummeridentisch)
                                                        dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("153"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                    else
                                                        dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("DevA_sId_111104_115120"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                else
                                                {
                                                    // Devices of any other measuring type always get
                                                    // Yes/No/Cancel. Only the text changes with the
                                                    // serial number comparison.
                                                    if (Seriennummeridentisch)
                                                        dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("152"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                    else
                                                        dialogResult = context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("DevA_sId_111104_115120"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                                }
                                            }
                                        // Yes and OK both start the upload. A failure to start
                                        // shows the communication error and goes offline. On
                                        // success, the upload's own result arrives later in
                                        // init_up_down_loading.
                                        if (dialogResult == DialogResult.Yes || dialogResult == DialogResult.OK)
                                            if (!startUpload(""))
                                            {
                                                context.SpecificFunctionContext.OnError(dictionary.Text("devA_sId_3"));
                                                this.switchToOfflineMode();
                                            }
                                            else
                                            {
                                                this.state = GuiStates.init_up_down_loading;
                                            }
                                        // No starts downloadGui, since both sides of the
                                        // conditional name the same job. Its result is handled
                                        // later in init_up_down_loading.
                                        if (dialogResult == DialogResult.No)
                                            if (!startCommJob(functions is P3Functions ? CommJob.JobTypes.downloadGui : CommJob.JobTypes.downloadGui))
                                            {
                                                context.SpecificFunctionContext.OnError(dictionary.Text("devA_sId_3"));
                                                this.switchToOfflineMode();
                                            }
                                            else
                                            {
                                                this.state = GuiStates.init_up_down_loading;
                                            }
                                        // Cancel sets fdtAppId to 1 before going offline. Later
                                        // results in this session are then handled by the case 1
                                        // branch instead of this one.
                                        if (dialogResult == DialogResult.Cancel)
                                        {
                                            fdtAppId = 1;
                                            switchToOfflineMode();
                                        }
                                    }
                                    else
                                    {
                                        // No dialog needed. If the device has echo curves and auto
                                        // echo upload is on, the echo upload starts at once.
                                        // Otherwise the GUI goes straight to running.
                                        if (functions.EchoCurveAvailable(context.DeviceTypeId))
                                            if (context.SpecificFunctionContext.StartOptions.AutoEchoUpload != 0)
                                            {
                                                // state is set to echo_upload before the echo
                                                // manager is called. If the manager does not start a
                                                // job, state is set back to running.
                                                this.state = GuiStates.echo_upload;
                                                this.echoManager.InitNew(context);
                                                if (!echoManager.ServiceCallback(messageType, asyncResult))
                                                {
                                                    this.state = GuiStates.running;
                                                    this.gotoRunningState(true);
                                                }
                                                pendingCommJob = null;
                                                setLockMode();
                                            }
                                            else
                                            {
                                                // Echo upload is off, but the manager is still
                                                // initialised, so deviceCurves results that come
                                                // later in running state can be handled.
                                                this.echoManager.InitNew(context);
                                                this.state = GuiStates.running;
                                                pendingCommJob = null;
                                                gotoRunningState(true);
                                            }
                                        else
                                        {
                                            this.state = GuiStates.running;
                                            pendingCommJob = null;
                                            gotoRunningState(true);
                                        }
                                    }
                                }
                                else
                                {
                                    // A failed equal check is treated like a failed connection: an
                                    // error is shown and the GUI goes offline.
                                    context.SpecificFunctionContext.OnError(dictionary.Text("devA_sId_3"));
                                    this.switchToOfflineMode();
                                }
                            }


                            // All these jobs finish without any change of state. Clearing the
                            // pending job and recalculating the lock mode re-enables the UI that
                            // was blocked while the job ran. (Not the cyclic dynamic values, which run
                            // beside a blocking job.)
                            if (asyncResult.JobType == CommJob.JobTypes.assistantDownload.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.standardization.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.reset.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.equalCheck.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.lockingP3.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.lockingMET.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.equalCheck.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.silDocument.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.slaveActivation.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.deviceTrend.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.linearizationAssiDownload.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.eventList.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.errorList.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.eventTestMet.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.offsetCorrection.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.linearizationAssiDownload.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.currentOutputCalibration.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.sensorTrimBarP3.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.hardwareExchangeP2.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.echoCurveStorage.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.falseSignalCurveBlob.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.linearizationAssiDownload.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.deviceCurves.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.hardwareExchangeP3.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.vvoPassword.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.falseSignal.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.lockingProTrac.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.dcMeasurement.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.singleVvoParameterUpload.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.singleVvoParameterDownload.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.changeDeviceAddress.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.erCalculate.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.probeLenCalculate.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.silProofTest.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.offsetCorrectionBarP3.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.dataCollect.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.vaporCalculate.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.modbusRegister.ToString() ||
                               asyncResult.JobType == CommJob.JobTypes.lockingDis82.ToString()
                             )

                            {
                                // Unblocks the UI. The lock mode is recomputed from the now empty
                                // pendingCommJob.
                                pendingCommJob = null;
                                setLockMode();
                            }

                            // GUI up- and downloads and device curves finish or move on the state
                            // machine. The first step unblocks the UI, and the switch then acts on
                            // the current state.
                            if (asyncResult.JobType == CommJob.JobTypes.uploadGui.ToString() ||
                             asyncResult.JobType == CommJob.JobTypes.uploadGui.ToString() ||
                             asyncResult.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString() ||
                             asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString() ||
                             asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString() ||
                             asyncResult.JobType == CommJob.JobTypes.deviceCurves.ToString())
                            {
                                // A deviceCurves result in running or
                                // preparingForRelease_downloading skips this step. deviceCurves is
                                // in the list above, so pendingCommJob and the lock mode are
                                // already reset there, and only setToolbar is left out for it.
                                if (asyncResult.JobType == CommJob.JobTypes.deviceCurves.ToString()
                                    && (state == GuiStates.preparingForRelease_downloading || state == GuiStates.running))
                                {
                                }
                                else
                                {
                                    pendingCommJob = null;
                                    setLockMode();
                                    setToolbar();
                                }

                                switch (this.state)
                                {
                                    // The result that arrives in echo_upload ends the echo upload
                                    // and enters running.
                                    case GuiStates.echo_upload:
                                        gotoRunningState(true);
                                        this.state = GuiStates.running;
                                        break;
                                    // state is set to running first. The echo managers below may
                                    // set it back to echo_upload if one of them starts a job.
                                    case GuiStates.init_up_down_loading:
                                        this.state = GuiStates.running;
                                        if (asyncResult.Success == (byte)CommServiceResult.Results.Success)
                                        {
                                            // Auto echo upload after a successful up- or download
                                            // applies only to the expert application id and only
                                            // to devices with echo curves.
                                            if (functions.EchoCurveAvailable(context.DeviceTypeId)
                                               && context.SpecificFunctionContext.StartOptions.AutoEchoUpload != 0
                                               && fdtAppId == fdtApplicationId_EXPERT)
                                            {
                                                echoManager.InitNew(context);
                                                if (echoManager.ServiceCallback(messageType, asyncResult))
                                                    this.state = GuiStates.echo_upload;
                                                else
                                                    this.state = GuiStates.running;

                                                // For P3 devices with echo curve storage, the
                                                // storage manager can also start a job. Either
                                                // manager that starts a job keeps the GUI in
                                                // echo_upload.
                                                if (functions is P3Functions && (functions as P3Functions).EchoCurveStorageAvailable(new DtmMethodArgument(devData, context, dictionary, 0, paramList)))
                                                {
                                                    echoManagerStorage.InitNew(context);
                                                    if (echoManagerStorage.ServiceCallback(messageType, asyncResult))
                                                        this.state = GuiStates.echo_upload;
                                                }
                                                // gotoRunningState runs only if neither manager
                                                // started a job.
                                                if (this.state == GuiStates.running)
                                                    this.gotoRunningState(true);
                                            }
                                            else
                                                this.gotoRunningState(true);
                                        }
                                        else
                                        {
                                            // A failed transfer shows the communication error but
                                            // still enters running, with gotoRunningState(false).
                                            context.SpecificFunctionContext.OnError(dictionary.Text("devA_sId_3"));
                                            this.gotoRunningState(false);
                                        }
                                        break;
                                    // Results in running are handled in the running block further
                                    // down.
                                    case GuiStates.running:
                                        break;
                                    // A download made before closing either leads to an upload
                                    // (when synchronizeBeforeClose is set and synchronized mode is
                                    // off), to stopping an active service recording, or straight
                                    // to prepareReadyToClose.
                                    case GuiStates.preparingForRelease_downloading:
                                        if (asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString() ||
                                           asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString())
                                            if (synchronizeBeforeClose && !context.SynchronizedModeActive)
                                                if (startUpload(""))
                                                    state = GuiStates.preparingForRelease_uploading;
                                                else
                                                {
                                                    // If the upload cannot be started, the user is
                                                    // warned and closing goes on without it.
                                                    context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("devA_sId_2"));
                                                    prepareReadyToClose();
                                                }
                                            else if (context.ServiceRecordState == ServiceRecordStates.RecordActive)
                                            {
                                                // Stops the recording. For P3, or for proTrac
                                                // devices compatible with version "H", a StopRequest
                                                // state means the stop is not finished yet.
                                                StopServiceRecord();
                                                bool ParameterUpload = false;
                                                ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                                                if (deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                                                {
                                                    ProTracFunctions p3Func = new ProTracFunctions();
                                                    if (p3Func.IsCompatibleVersion("H", devData))
                                                        ParameterUpload = true;
                                                }

                                                if (context.Plattform == "P3" || ParameterUpload)
                                                    if (context.ServiceRecordState == ServiceRecordStates.StopRequest)
                                                    {
                                                        // Waits in preparingForRelease_stopServiceRecord for
                                                        // a later deviceCurves result. The return skips the
                                                        // rest of this call.
                                                        state = GuiStates.preparingForRelease_stopServiceRecord;
                                                        return;
                                                    }
                                                // In every other case the recording is taken as
                                                // finished, and closing goes on at once.
                                                prepareReadyToClose();
                                            }
                                            else
                                                prepareReadyToClose();
                                        break;
                                    // The upload made before closing ends the same way as the
                                    // download above: stop an active service recording, then
                                    // close.
                                    case GuiStates.preparingForRelease_uploading:
                                        if (asyncResult.JobType == CommJob.JobTypes.uploadGui.ToString() ||
                                            asyncResult.JobType == CommJob.JobTypes.uploadGui.ToString())
                                            if (context.ServiceRecordState == ServiceRecordStates.RecordActive)
                                            {
                                                StopServiceRecord();
                                                bool ParameterUpload = false;
                                                ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                                                if (deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                                                {
                                                    ProTracFunctions p3Func = new ProTracFunctions();
                                                    if (p3Func.IsCompatibleVersion("H", devData))
                                                        ParameterUpload = true;
                                                }

                                                if (context.Plattform == "P3" || ParameterUpload)
                                                    if (context.ServiceRecordState == ServiceRecordStates.StopRequest)
                                                    {
                                                        state = GuiStates.preparingForRelease_stopServiceRecord;
                                                        return;
                                                    }
                                                prepareReadyToClose();
                                            }
                                            else
                                                prepareReadyToClose();
                                        break;
                                    case GuiStates.sendingCloseRequest:
                                        break;
                                    case GuiStates.released:
                                        break;
                                }
                            }


                            // A deviceCurves result that arrives while waiting for the recording
                            // to stop completes the record and then the close.
                            if (state == GuiStates.preparingForRelease_stopServiceRecord &&
                                asyncResult.JobType == CommJob.JobTypes.deviceCurves.ToString())
                            {
                                ServiceRecordClosed(asyncResult);
                                prepareReadyToClose();
                            }


                            // Runs for every result while running, including a result that moved
                            // the GUI into running earlier in this same call.
                            if (state == GuiStates.running)
                            {

                                // A requested service recording starts only with a good
                                // connection. guiStartInfo is cleared either way, so the request
                                // is acted on at most once. AutoEchoUpload is set to 1 before the
                                // start.
                                if (guiStartInfo.IndexOf("StartServiceRecording") >= 0)
                                {
                                    if (connectionState == ConnectionStates.ok)
                                    {
                                        context.SpecificFunctionContext.StartOptions.AutoEchoUpload = 1;
                                        StartServiceRecord();
                                    }
                                    guiStartInfo = "";
                                }

                                // The assistant receives every result that arrives in running
                                // state.
                                if (assistent != null)
                                    assistent.CallbackMessage(messageType, asyncResult);

                                if (asyncResult.JobType == CommJob.JobTypes.dynamicValues.ToString())
                                {
                                    // The latest dynamic values and the last error message are
                                    // kept. The values XML then updates the measured value display
                                    // and the status bar.
                                    dynValues.LastDynamicValues = asyncResult;
                                    if (asyncResult.ErrInfo != null)
                                        lastCommError = asyncResult.ErrInfo.Message;
                                    mvList = (asyncResult.SpecificData as CsrDynValues).GetDynValues();
                                    updateMv();
                                    updateStatusBar();

                                    DtmMethodsBase func = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                                    ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                                    // For SIL devices outside P3, the lock state is taken from the
                                    // SilState node. Met6xx devices use a different path in the
                                    // XML. A valueStr that is not an integer makes int.Parse
                                    // throw.
                                    if (func.IsSIL(new DtmMethodArgument(devData, context, dictionary)) && deviceId.Plattform != "P3")
                                    {
                                        string silQuery = "DynVal[@name=\"SilState\"]";
                                        if (deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
                                            silQuery = "SIL_CPU/SilState";
                                        XmlNode silStateNode = mvList.SelectSingleNode(silQuery);
                                        if (silStateNode != null)
                                        {
                                            DeviceLockStates deviceLockState = func.MappingDeviceLockStatesToP3(int.Parse(silStateNode.Attributes.GetNamedItem("valueStr").Value), devData.GetVariable("ApprovalSil").ValueInt);
                                            // OnParameterChanged runs only when the mapped lock
                                            // state differs from the current one, so unchanged
                                            // cycles do not trigger a refresh.
                                            if (deviceLockState != context.OnlineInfo.LockState)
                                            {
                                                context.OnlineInfo.LockState = deviceLockState;
                                                this.OnParameterChanged(true);
                                            }

                                        }
                                    }

                                    // Dynamic values are copied into the instance data on every
                                    // dynamicValues result, after the lock state has been checked.
                                    func.CopyDynamicValuesToInstanceData(new DtmMethodArgument(devData, context, dictionary, 0, paramList), mvList);
                                }

                                if (pageControl != null)
                                {
                                    // The current page must implement IPageInterface, or this cast
                                    // throws. Every running-state result is passed to it.
                                    IPageInterface pageIP = (IPageInterface)this.pageControl;
                                    pageIP.ServiceCallback(messageType, asyncResult);
                                }

                                if (echoManager != null)
                                {

                                    if (asyncResult.JobType == CommJob.JobTypes.deviceCurves.ToString())
                                        echoManager.ServiceCallback(messageType, asyncResult);
                                    // After a linearization assistant download, the echo manager
                                    // gets the result. The related variables are then set back to
                                    // defaultData, with a different set for P3 puls devices, P3
                                    // fmcw devices and all others.
                                    if (asyncResult.JobType == CommJob.JobTypes.linearizationAssiDownload.ToString())
                                    {
                                        echoManager.ServiceCallback(messageType, asyncResult);
                                        ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                                        if (context.Plattform == "P3" && deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                                        {
                                            devData.Variables["ProfileManualAction_Action"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            devData.Variables["ProfileManualAction_Distance"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                        }
                                        else if (context.Plattform == "P3" && deviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
                                        {
                                            // FalseSignalFunctionSel is set to the "Default"
                                            // property of its parameter list entry, with "1"
                                            // passed as the second argument.
                                            devData.Variables["FalseSignalFunctionSel"].ValueStr = (string)paramList.Items.GetItemByName("FalseSignalFunctionSel").GetPropertyValue("Default", "1");
                                            devData.Variables["FalseSignalFunctionSel"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            devData.Variables["FalseSignalManualEntriesAction_Ending"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            devData.Variables["FalseSignalManualAction_Distance"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            devData.Variables["FalseSignalManualAction_Distance"].ValueStr = "0";
                                            devData.Variables["FalseSignalManualEntriesAction_Beginning"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                        }
                                        else
                                        {
                                            devData.Variables["FalseSignalFunctionSel"].ValueStr = (string)paramList.Items.GetItemByName("FalseSignalFunctionSel").GetPropertyValue("Default", "1");
                                            devData.Variables["FalseSignalFunctionSel"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            devData.Variables["FalseSignalFunctionRangeTo"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            devData.Variables["FalseSignalFunctionDistance"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            devData.Variables["FalseSignalFunctionDistance"].ValueStr = "0";
                                            devData.Variables["FalseSignalFunctionRangeFrom"].Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                        }

                                        // Announces the reset values, so views showing them
                                        // update.
                                        this.OnParameterChanged(true);
                                    }

                                    if (asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString())
                                    {
                                        // The echo manager gets downloadGui results only for
                                        // devices with a false signal curve.
                                        if (functions.FalseSignalCurveAvailable(context.DeviceTypeId))
                                            echoManager.ServiceCallback(messageType, asyncResult);
                                    }
                                }


                                // The trend managers get the raw data string, not the deserialized
                                // result. The device trend manager takes trend and dynamic value
                                // results, while the DTM trend manager takes only dynamic value
                                // results.
                                if (devTrendManager != null)
                                    if (asyncResult.JobType == CommJob.JobTypes.deviceTrend.ToString() ||
                                       asyncResult.JobType == CommJob.JobTypes.dynamicValues.ToString())
                                        devTrendManager.ServiceCallback(messageType, data);
                                if (dtmTrendManager != null)
                                    if (asyncResult.JobType == CommJob.JobTypes.dynamicValues.ToString())
                                        dtmTrendManager.ServiceCallback(messageType, data);
                                if (echoManagerStorage != null && asyncResult.JobType == CommJob.JobTypes.echoCurveStorage.ToString())
                                {
                                    echoManagerStorage.ServiceCallback(messageType, asyncResult);
                                    // After a stored echo curve arrives, an open comparison page
                                    // is told to load the new curve.
                                    if (pageControl is ComparisonCurvePageP3)
                                        (pageControl as ComparisonCurvePageP3).NewComparisonCurve();
                                }

                                // Checked for any result that carries dynamic values. The
                                // automatic upload starts without a change of state, and its
                                // return value is not checked.
                                if (asyncResult.SpecificData is CsrDynValues && functions.CheckAutomaticUploadRequired(context, devData, (asyncResult.SpecificData as CsrDynValues).GetDynValues()))
                                    startUpload("");

                                if (asyncResult.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString() && fdtAppId == fdtApplicationId_EXPERT
                                    && asyncResult.Success == (byte)CommServiceResult.Results.Success)
                                {
                                    // A non-synchronized page upload is merged into the stored
                                    // dataset. UploadState -1 or 0 becomes 1, the value that lets
                                    // a later synchronized start skip the compare dialog.
                                    CsrPageUpload pageUpload = asyncResult.SpecificData as CsrPageUpload;
                                    Variables.InstanceVariables uploadedData = Variables.InstanceVariables.DeSerialize(pageUpload.ParameterXml);
                                    devData.Merge(uploadedData, true, true, false, true);
                                    if (devData.UploadState == -1 || devData.UploadState == 0)
                                        devData.UploadState = 1;
                                    if (dtmTrendManager != null)
                                        dtmTrendManager.OnParameterChanged();
                                    if (echoManager != null)
                                        echoManager.OnParameterChanged();
                                    if (echoManagerStorage != null)
                                        echoManagerStorage.OnParameterChanged();
                                    // The page is told about the change directly only when
                                    // buildTree(true) returns false.
                                    if (!buildTree(true) && pageControl != null)
                                    {
                                        IPageInterface pageInterface = (IPageInterface)this.pageControl;
                                        pageInterface.OnParameterChanged();
                                    }
                                    setInfo();
                                    populateMvList();
                                    setLockMode();
                                }

                                // In non-synchronized expert mode, a download is followed by
                                // reading back the current page. currentPage must be set at this
                                // point.
                                if (asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString() ||
                                    asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString())
                                    if (!context.SynchronizedModeActive && context.CommunicationPossible && fdtAppId == fdtApplicationId_EXPERT)
                                    {
                                        this.startUpload(currentPage.Name);
                                        lastPageUpload = currentPage.Name;
                                    }

                                if (asyncResult.JobType == CommJob.JobTypes.vvoPassword.ToString())
                                {
                                    // Error info is shown as a warning. SpecificData "1" gives the
                                    // information text. Any other value, including null, gives the
                                    // warning text.
                                    if (asyncResult.ErrInfo != null)
                                        context.SpecificFunctionContext.FdtMessageBox(asyncResult.ErrInfo.Message, dictionary.Text("DevA_sId_121217_085702"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    else if (asyncResult.SpecificData != null)
                                        if (asyncResult.SpecificData.ToString() == "1")
                                            context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("DevA_sId_121218_163852"), dictionary.Text("DevA_sId_121217_085702"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                                        else
                                            context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("DevA_sId_121218_164131"), dictionary.Text("DevA_sId_121217_085702"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    else
                                        context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("DevA_sId_121218_164131"), dictionary.Text("DevA_sId_121217_085702"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                }
                            }

                            // The SIL document result is handled in any state. Its text is kept in
                            // SafeParameterization with status defaultData, written to a temporary
                            // file and passed to an external printer program.
                            if (asyncResult.JobType == CommJob.JobTypes.silDocument.ToString())
                            {
                                if (asyncResult == null) return;
                                if (asyncResult.SpecificData.ToString() != "")
                                {
                                    devData.GetVariable("SafeParameterization").ValueStr = asyncResult.SpecificData.ToString();
                                    devData.GetVariable("SafeParameterization").Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                }
                                else
                                {
                                    // An empty document clears the variable and informs the user.
                                    // break then leaves the fdtAppId switch, and the checks after
                                    // this one only match other job types.
                                    devData.GetVariable("SafeParameterization").ValueStr = "";
                                    devData.GetVariable("SafeParameterization").Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                    context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("devB_sId_111114_115257"));
                                    break;
                                }

                                // The extra information text is skipped when the device is
                                // AssemblyDismantlingLocked.
                                if (context.OnlineInfo.LockState != DeviceLockStates.AssemblyDismantlingLocked)
                                    context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("devB_sId_596"));

                                // GetTempFileName creates an empty file and returns its path.
                                // CreateText then overwrites that file with the document text.
                                string ss = System.IO.Path.GetTempFileName();
                                string camama = devData.GetVariable("SafeParameterization").ValueStr;

                                System.IO.StreamWriter objWriter = System.IO.File.CreateText(ss);
                                objWriter.Write(camama);
                                objWriter.Close();

                                string pulsarDir = context.SilPrinterPath;

                                System.Diagnostics.Process proc1 = new System.Diagnostics.Process();
                                // The path is quoted, so a temporary folder whose name contains
                                // spaces still reaches the program as a single argument.
                                proc1.StartInfo.Arguments = "\"" + ss + "\"";
                                proc1.StartInfo.FileName = "SilPrinter.exe";
                                proc1.StartInfo.WorkingDirectory = pulsarDir;

                                // Any exception from starting the program, such as the program not
                                // being found in SilPrinterPath, is reported in a message box that
                                // names the program.
                                try
                                {
                                    proc1.Start();
                                }
                                catch (Exception)
                                {
                                    //Programmstart hat nicht funktioniert
                                    context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("devC_sId_69", "SilPrinter.exe"), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                }
                            }

                            // This applies only when the equalCheck result carries a non-empty
                            // string. That string is shown to the user as it is.
                            if (asyncResult.JobType == CommJob.JobTypes.equalCheck.ToString() && asyncResult.SpecificData is string && asyncResult.SpecificData.ToString() != "")
                                context.SpecificFunctionContext.FdtInfoBox(asyncResult.SpecificData.ToString());

                            // A deviceCurves result that comes while a recording stop is requested
                            // completes the recording in any state.
                            if (asyncResult.JobType == CommJob.JobTypes.deviceCurves.ToString() && context.ServiceRecordState == ServiceRecordStates.StopRequest)
                                ServiceRecordClosed(asyncResult);

                            // After a proTrac lock change, the info area and the measured value
                            // list are rebuilt.
                            if (asyncResult.JobType == CommJob.JobTypes.lockingProTrac.ToString())
                            {
                                setInfo();
                                populateMvList();
                            }
                            if (asyncResult.JobType == CommJob.JobTypes.falseSignalCurveBlob.ToString())
                            {
                                if (asyncResult == null)
                                    return;
                                if (asyncResult.SpecificData.ToString() != "")
                                {

                                    // XmlResolver is null, so external resources are not resolved
                                    // while the blob XML is loaded. Malformed XML makes LoadXml
                                    // throw.
                                    XmlDocument meinXDocument = new XmlDocument();
                                    meinXDocument.XmlResolver = null;
                                    meinXDocument.LoadXml(asyncResult.SpecificData.ToString());
                                    devData.GetVariable("FalseEchoCurveBlob").ValueStr = meinXDocument.InnerText;
                                    devData.GetVariable("FalseEchoCurveBlob").Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                    // Both change counters come from attributes of the root
                                    // element. GetAttribute returns an empty string when an
                                    // attribute is missing.
                                    devData.GetVariable("ChangeCounterFalseSignalAdministrator").ValueStr = meinXDocument.DocumentElement.GetAttribute("ChangeCounterFalseSignalAdministrator");
                                    devData.GetVariable("FalseEchoBlob_ChangeCounter").ValueStr = meinXDocument.DocumentElement.GetAttribute("FalseEchoBlob_ChangeCounter");

                                    devData.GetVariable("ChangeCounterFalseSignalAdministrator").Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                    devData.GetVariable("FalseEchoBlob_ChangeCounter").Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                }
                                else
                                {
                                    devData.GetVariable("FalseEchoCurveBlob").ValueStr = "";
                                    devData.GetVariable("FalseEchoCurveBlob").Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
                                }

                                // The export runs for both filled and empty blobs.
                                exportFile();

                            }
                            break;
                        }

                    case 1:
                    case 23:  // hardware exchange
                    case 29:  // setup assistant
                        // Here, any result that arrives during the close download ends in
                        // prepareReadyToClose, whatever its job type.
                        if (state == GuiStates.preparingForRelease_downloading)
                            prepareReadyToClose();
                        if (asyncResult.JobType == CommJob.JobTypes.uploadGui.ToString() ||
                         asyncResult.JobType == CommJob.JobTypes.downloadGui.ToString() ||
                         asyncResult.JobType == CommJob.JobTypes.equalCheck.ToString())
                        {
                            // A finished upload, download or equal check puts the GUI in running
                            // and unblocks it. There is no echo handling or dialog in this branch.
                            pendingCommJob = null;
                            this.state = GuiStates.running;
                            setLockMode();
                        }
                        if (assistent != null)
                            assistent.CallbackMessage(messageType, asyncResult);

                        break;


                    // Results for application id 5 are ignored beyond the connectionState update
                    // above.
                    case 5:
                        return;
                }
            }
        }


    }
}
