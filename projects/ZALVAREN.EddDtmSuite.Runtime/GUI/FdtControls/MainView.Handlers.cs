using System;
using System.IO;
using System.Windows.Forms;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// The piece of MainView with the handlers InitializeComponent wires (buttons, tree, menus, toolbar)
	/// and the helpers the other pieces call for view state, echo/trend areas and service recording.
	/// </summary>
	public partial class MainView : FdtControlBase, IHostInterface
	{
		#region buttons
		/// <summary>Apply: the page takes over its edits (a refused value stops here); offline the data set
		/// goes to the DTM, online it is written to the device.</summary>
		private void cmdApply_Click(object sender, EventArgs e)
		{
			applyPage();
		}

		private bool applyPage()
		{
			IPageInterface page = pageControl as IPageInterface;
			if (page != null && !page.OnApply())
				return false;
			if (fdtAppId == fdtApplicationId_EXPERT)
			{
				if (!startCommJob(CommJob.JobTypes.downloadGui))
				{
					context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("tessa_sId_2"));
					return false;
				}
				return true;
			}
			devData.ResetModified();
			sendDeviceDataToBo(true);
			setTreeChangedInfo();
			return true;
		}

		/// <summary>OK: apply, then close (online once the download has finished).</summary>
		private void cmdOK_Click(object sender, EventArgs e)
		{
			if (!applyPage())
				return;
			if (fdtAppId == fdtApplicationId_EXPERT)
				state = GuiStates.preparingForRelease_downloading;
			else
				prepareReadyToClose();
		}

		/// <summary>Cancel: the close checks of the function (unsaved data is asked for), then close.</summary>
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			int close = 1;
			if (fdtAppId == fdtApplicationId_EXPERT)
				close = onlinePreCloseCheck(false);
			else if (fdtAppId == (int)DtmFunctions.FunctionID.fdtOfflineParameterize || fdtAppId == (int)DtmFunctions.FunctionID.trend)
				close = offlinePreCloseCheck(false);
			if (close == 1)
				prepareReadyToClose();
		}

		/// <summary>Unlock: the unlock assistant of the platform.</summary>
		private void cmdUnlock_Click(object sender, EventArgs e)
		{
			DoActions("StartAssistent", context.Plattform == "P3" ? "StartUnlockP3Assistent" : "StartUnlockAssistent");
		}

		private void buttonCancelCommAction_Click(object sender, EventArgs e)
		{
			if (pendingCommJob != null)
				sendMessageToBoString("CancelCommJob", pendingCommJob.Serialize());
		}

		private void cmdCloseNoCommunication_Click(object sender, EventArgs e)
		{
			panelNoCommunication.Visible = false;
		}

		/// <summary>Double click on the version label: the About function.</summary>
		private void labelVersion_DoubleClick(object sender, EventArgs e)
		{
			DtmFunctions.ShowFdtUi(DtmFunctions.FunctionID.zalvarenAbout, context);
		}
		#endregion

		#region layout
		private void UserControl1_Resize(object sender, EventArgs e)
		{
			resizeParameterPanel();
			centerCommPanel();
			panelNonSynchronizedPosition();
		}

		private void splitter1_SplitterMoved(object sender, SplitterEventArgs e)
		{
			resizeParameterPanel();
		}

		private void splitterPage_SplitterMoved(object sender, SplitterEventArgs e)
		{
			getSplitterPositionFromPage();
			resizeParameterPanel();
		}

		private void splitterPage_Paint(object sender, PaintEventArgs e)
		{
			ControlPaint.DrawBorder3D(e.Graphics, splitterPage.ClientRectangle, Border3DStyle.Etched, Border3DSide.Top | Border3DSide.Bottom);
		}

		private void statusBar1_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			statusBar1.Draw(sbdevent);
		}

		/// <summary>Keeps the splitter position between page and echo/trend area for the next page.</summary>
		private void getSplitterPositionFromPage()
		{
			if (splitterPage.Visible && panelParameter.Height > 10)
				iSplitterPositionPageBottom = panelParameter.Height - splitterPage.SplitPosition;
			if (panelExtra.Visible && panelExtra.Height > 0)
				iSplitterPositionBottom = panelExtra.Height;
		}

		/// <summary>The "not synchronized" note sits at the right end of the toolbar (as in the designer).</summary>
		private void panelNonSynchronizedPosition()
		{
			panelNonSynchronized.Left = Math.Max(0, Width - panelNonSynchronized.Width - 6);
			panelNonSynchronized.Top = toolBar1.Top + 8;
			panelNonSynchronized.BringToFront();
		}
		#endregion

		#region tree
		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (!treeNodeEventEnabled || e.Node == null || e.Node.Tag == null)
				return;
			showPage((treeNodeInfo)e.Node.Tag);
		}

		/// <summary>A collapsed node shows the changes below it, an expanded one only its own.</summary>
		private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag is treeNodeInfo)
				setTreeNodeChangedIndication(e.Node);
		}

		private void treeView1_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag is treeNodeInfo)
				setTreeNodeChangedIndication(e.Node);
		}
		#endregion

		#region toolbar and menus
		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button == toolBarButtonUpload)
				menuItemLoadAll_Click(sender, e);
			else if (e.Button == toolBarButtonPrint)
				menuItemPrintParam_Click(sender, e);
			else if (e.Button == toolBarButtonSvrStart)
				StartServiceRecord();
			else if (e.Button == toolBarButtonSvrEnd)
				StopServiceRecord();
			else if (e.Button == toolBarButtonSvrPause)
				pauseServiceRecord(toolBarButtonSvrPause.Pushed);
			else if (e.Button == toolBarButtonHelp)
				menuHelpThemes_Click(sender, e);
		}

		/// <summary>View menu: additional infos, identification area, echo curve, DTM trend.</summary>
		private void menuItemView_Click(object sender, EventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			item.Checked = !item.Checked;
			if (item == menuItemViewAdditionalInfos)
			{
				viewSettings.ShowAddInfo = item.Checked;
				panelInfo.Visible = item.Checked;
			}
			else if (item == menuItemViewIdentification)
				panelHeader.Visible = item.Checked;
			else if (item == menuItemViewEcho)
			{
				if (item.Checked) ShowEchoCurve(); else HideEchoCurve();
			}
			else if (item == menuItemViewDtmTrend)
			{
				if (item.Checked) ShowTrendCurve(); else HideTrendCurve();
			}
			resizeParameterPanel();
		}

		/// <summary>Load all: reads the whole data set from the device.</summary>
		private void menuItemLoadAll_Click(object sender, EventArgs e)
		{
			state = GuiStates.init_up_down_loading;
			if (!startUpload(""))
			{
				context.SpecificFunctionContext.OnError(dictionary.Text("jdoe_sId_3"));
				state = GuiStates.running;
			}
		}

		/// <summary>Print: the frame prints the documentation of this function (only with a licence).</summary>
		private void menuItemPrintParam_Click(object sender, EventArgs e)
		{
			if (context.DtmLicence != 1)
				return;
			IDtmEvents events = context.SpecificFunctionContext.FdtContainer as IDtmEvents;
			if (events != null)
				events.OnPrint(context.DtmSystemTag, "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"" + fdtAppId + "\"/></FDT>");
		}

		/// <summary>SIL print: reads the safe parameterisation; the callback starts the SIL printer.</summary>
		private void menuItemPrintSil_Click(object sender, EventArgs e)
		{
			if (context.DtmLicence != 1)
				return;
			if (!startCommJob(CommJob.JobTypes.silDocument))
				context.SpecificFunctionContext.OnError(dictionary.Text("jdoe_sId_3"));
		}

		/// <summary>Export: writes the data set to a data file.</summary>
		private void menuExport_Click(object sender, EventArgs e)
		{
			saveFile.DefaultExt = context.ExportFileExtension;
			saveFile.Filter = "DTM-Datafile|*." + context.ExportFileExtension;
			saveFile.ShowDialog(this);
		}

		/// <summary>Online, the false echo curve is read from the device first, so that the file holds it;
		/// the callback of that job writes the file (exportFile).</summary>
		private void saveFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			exportFileName = saveFile.FileName;
			if (context.CommunicationPossible && devData.GetVariable("FalseEchoCurveBlob") != null)
				DoActions("FalseSignalCurveBlob", "");
			else
				exportFile();
		}

		/// <summary>Import: the import assistant reads a data file into the data set.</summary>
		private void menuImport_Click(object sender, EventArgs e)
		{
			DoActions("StartAssistent", "StartImportAssistent");
		}

		private void openFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = !File.Exists(openFile.FileName);
		}

		/// <summary>Language menu: the item's index is its place in the language list.</summary>
		private void menuItem_Click(object sender, EventArgs e)
		{
			Text.Language language = dictionary.GetLanguageList().GetLanguage(((MenuItem)sender).Index);
			sendMessageToBo("ChangeLanguage", language.LocaleId.ToString());
		}

		/// <summary>Service login: opens the login, or logs the service user out.</summary>
		private void menuItemServiceLogin_Click(object sender, EventArgs e)
		{
			if (menuItemServiceLogin.Checked)
				sendMessageToBo("SetZalvarenService", "1");
			else
				DtmFunctions.ShowFdtUi(DtmFunctions.FunctionID.zalvarenServiceLogin, context);
		}

		private void menuItemServiceRecord_Click(object sender, EventArgs e)
		{
			if (context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordActive)
				StopServiceRecord();
			else
				StartServiceRecord();
		}

		private void menuItemChangeAddress_Click(object sender, EventArgs e)
		{
			DoActions("StartAssistent", "StartChangeAddressAssistent");
		}

		private void menuItemHelpInfo_Click(object sender, EventArgs e)
		{
			DtmFunctions.ShowFdtUi(DtmFunctions.FunctionID.zalvarenAbout, context);
		}

		private void menuHelpThemes_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, hp.HelpNamespace);
		}

		/// <summary>Device information on the vendor's home page.</summary>
		private void menuItemWebDeviceInfo_Click(object sender, EventArgs e)
		{
			openWebLink(context.DtmVendor.Homepage);
		}

		/// <summary>The vendor's software service page (VendorInfo MenuWebLink).</summary>
		private void menuItemSoftwareService_Click(object sender, EventArgs e)
		{
			openWebLink(context.DtmVendor.MenuWebLinkDe);
		}

		private void openWebLink(string link)
		{
			try
			{
				System.Diagnostics.Process.Start(link);
			}
			catch (Exception ex)
			{
				context.SpecificFunctionContext.OnError(link + ": " + ex.Message);
			}
		}
		#endregion

		#region view state
		/// <summary>Back to work after a job: the view runs, online values flow again.</summary>
		private void gotoRunningState(bool refreshPage)
		{
			state = GuiStates.running;
			showCommPanel(false);
			setLockMode();
			setToolbar();
			updateStatusBar();
			if (refreshPage && pageControl != null)
				((IPageInterface)pageControl).OnParameterChanged();
			startCommJob(JobRequestData.CreateJobRequestDataDynValues(dynValues.GetRequestDataXml()));
		}

		/// <summary>The view stops waiting for the device and goes on with the offline data; without
		/// communication it says so.</summary>
		private void switchToOfflineMode()
		{
			state = GuiStates.running;
			pendingCommJob = null;
			mvDisplay.Online = false;
			if (!context.CommunicationPossible)
			{
				panelNoCommunication.Visible = true;
				panelNoCommunication.BringToFront();
			}
			showCommPanel(false);
			setLockMode();
			updateStatusBar();
		}

		/// <summary>The DTM's context changed (language, connection, lock, user): texts, tree, page, toolbar and
		/// status follow it.</summary>
		protected override void executionContextChanged(DtmContext oldContext)
		{
			if (oldContext.LanguageId != context.LanguageId)
			{
				setTexte();
				buildTree(false);
				foreach (Control page in new Control[] { pageControl, echoPageControl, trendPageControl })
					if (page != null)
						((IPageInterface)page).OnLanguageChanged(dictionary);
				if (assistent != null)
					assistent.OnLanguageChanged(dictionary);
			}
			setToolbar();
			setLockMode();
			setInfo();
			updateStatusBar();
			updateEchoManagerState();
			updateEchoManagerStorageState();
		}

		/// <summary>What the DTM asked this view to do when it was opened (e.g. start a service recording).</summary>
		private void readStartInfo()
		{
			guiStartInfo = sendMessageToBoString("OpenUiRequestInfo", "") ?? "";
		}

		private void FdtDebug(string category, string message, int level)
		{
			System.Diagnostics.Debug.WriteLine(message + " (" + level + ")", category);
		}
		#endregion

		#region echo and trend area
		private void ShowEchoCurve()
		{
			if (echoManager == null || echoPageControl != null)
				return;
			echoPage page = new echoPage();
			((IPageInterface)page).InitPage(context, paramList, currentPage, this, devData, viewSettings, 0, dictionary);
			page.InitializeEchoData(echoManager);
			showExtra(page);
			echoPageControl = page;
			viewSettings.ShowEchoCurve = true;
			menuItemViewEcho.Checked = true;
		}

		private void HideEchoCurve()
		{
			viewSettings.ShowEchoCurve = false;
			menuItemViewEcho.Checked = false;
			if (echoPageControl == null)
				return;
			hideExtra(echoPageControl);
			oldEchoPageControl = echoPageControl;
			echoPageControl = null;
		}

		private void ShowTrendCurve()
		{
			if (dtmTrendManager == null || trendPageControl != null)
				return;
			TrendPage page = new TrendPage();
			((IPageInterface)page).InitPage(context, paramList, currentPage, this, devData, viewSettings, 0, dictionary);
			page.InitializeTrendData(dtmTrendManager);
			showExtra(page);
			trendPageControl = page;
			viewSettings.ShowDtmTrend = true;
			menuItemViewDtmTrend.Checked = true;
		}

		private void HideTrendCurve()
		{
			viewSettings.ShowDtmTrend = false;
			menuItemViewDtmTrend.Checked = false;
			if (trendPageControl == null)
				return;
			hideExtra(trendPageControl);
			oldTrendPageControl = trendPageControl;
			trendPageControl = null;
		}

		private void showExtra(UserControl control)
		{
			panelExtra.Controls.Add(control);
			panelExtra.Height = iSplitterPositionBottom > 0 ? iSplitterPositionBottom : panelParameter.Height / 2;
			panelExtra.Visible = true;
			splitterPage.Visible = true;
			resizeParameterPanel();
		}

		private void hideExtra(UserControl control)
		{
			getSplitterPositionFromPage();
			((IPageInterface)control).Release();
			panelExtra.Controls.Remove(control);
			if (panelExtra.Controls.Count == 0)
			{
				panelExtra.Visible = false;
				splitterPage.Visible = false;
			}
			resizeParameterPanel();
		}

		/// <summary>The echo manager follows the connection and the service recording.</summary>
		private void updateEchoManagerState()
		{
			if (echoManager == null)
				return;
			echoManager.State = context.CommunicationPossible ? EchoManager.States.onlineWaitingForRequest : EchoManager.States.offline;
			echoManager.ServiceRecordState = context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordActive ? EchoManager.ServiceRecordStates.record
				: context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordpPasuse ? EchoManager.ServiceRecordStates.pause : EchoManager.ServiceRecordStates.none;
		}

		private void updateEchoManagerStorageState()
		{
			if (echoManagerStorage != null)
				echoManagerStorage.State = context.CommunicationPossible ? EchoManager.States.onlineWaitingForRequest : EchoManager.States.offline;
		}

		/// <summary>The DTM trend records while a service recording runs (or trend autostart asked for it).</summary>
		private void updateTrendState()
		{
			if (context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordActive)
				dtmTrendManager.RecordOn = true;
		}

		private void startEchoJob(CommJob.JobTypes type, string request)
		{
			JobRequestData rd = new JobRequestData();
			rd.JobType = type;
			rd.SpecificData = request;
			rd.BlockingGui = false;
			rd.HideProgress = true;
			startCommJob(rd);
		}

		private void cancelJob(CommJob.JobTypes type)
		{
			JobRequestData rd = new JobRequestData();
			rd.JobType = type;
			rd.OwnerId = fdtInvokeId;
			sendMessageToBoString("CancelCommJob", rd.Serialize());
		}

		private void echoManager_EchoUploadRequest(RequestEchoCurves request)
		{
			startEchoJob(CommJob.JobTypes.deviceCurves, request.SerializeXml());
		}

		private void echoManager_EchoUploadRequest(RequestEchoCurvesP3 request)
		{
			startEchoJob(CommJob.JobTypes.deviceCurves, request.SerializeXml());
		}

		private void echoManager_EchoUploadCancel()
		{
			cancelJob(CommJob.JobTypes.deviceCurves);
			updateEchoManagerState();
		}

		private void echoManager_NewEchoData(EchoShot shot)
		{
			if (state == GuiStates.echo_upload)
				state = GuiStates.running;
		}

		private void echoManager_NewSensorInfo(EchoSensorInfo sensorInfo)
		{
			updateEchoManagerState();
		}

		/// <summary>
		/// showPage of a false signal page raises this event: the echo curve shown beside the page
		/// switches its false signal curve on; the page itself stays.
		/// </summary>
		private void echoManager_ShowFalseSignal()
		{
			if (echoPageControl is echoPage)
				((echoPage)echoPageControl).ShowFalseSignal();
		}

		private void echoManager_ExportRecord(string filename)
		{
			DtmFunctions.ExportRecordToDataViewer(context, dictionary, filename, false);
		}

		private void echoManagerStorage_NewEchoData(EchoShot shot)
		{
			updateEchoManagerStorageState();
		}

		private void echoManagerStorage_NewSensorInfo(EchoSensorInfo sensorInfo)
		{
			updateEchoManagerStorageState();
		}

		private void echoManagerStorage_RequestSavedCurvesFromDevice(string requestXml)
		{
			startEchoJob(CommJob.JobTypes.echoCurveStorage, requestXml);
		}

		private void echoManagerComparison_EchoStorageUploadRequest(string requestXml)
		{
			startEchoJob(CommJob.JobTypes.echoCurveStorage, requestXml);
		}

		private void echoManagerComparison_EchoStorageUploadCancel()
		{
			cancelJob(CommJob.JobTypes.echoCurveStorage);
		}

		/// <summary>A shot picked in the echo data table is shown in the echo curve.</summary>
		private void echoDataPage_SelectedEchoDataIdNo(int idNo)
		{
			if (echoManager != null)
				echoManager.SetCurrentIndex(idNo);
		}

		private void TrendManager_NewTrendData(object sender, TrendData trendData)
		{
			if (trendPageControl != null)
				trendPageControl.Invalidate(true);
		}

		private bool devTrendManager_CancelTrendUpload(object sender)
		{
			cancelJob(CommJob.JobTypes.deviceTrend);
			return true;
		}

		private void devTrendManager_NewDynamicData(object sender)
		{
			updateMv();
		}

		private void devTrendManager_ExportRecord(object sender, string filepath)
		{
			DtmFunctions.ExportRecordToDataViewer(context, dictionary, filepath, false);
		}

		/// <summary>Writes the data set to the data file chosen for the export.</summary>
		private void exportFile()
		{
			File.WriteAllText(exportFileName, devData.Serialize());
		}
		#endregion

		#region service recording
		/// <summary>Starts the service recording: echo curves and DTM trend are written to the record file.</summary>
		private void StartServiceRecord()
		{
			string file = Path.Combine(context.SpecificFunctionContext.StartOptions.ServiceRecordPath, "ServiceRecord_" + context.DeviceTypeId + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
			// the DTM's ContextChanged is refused during these calls, so the view's context follows here
			context.ServiceRecordFileName = file;
			context.ServiceRecordState = DtmContext.ServiceRecordStates.RecordActive;
			sendMessageToBo("SetServiceRecordFile", file);
			sendMessageToBo("SetServiceRecord", "True");
			// echo curves and DTM trend are written as <file>.<extension>, the files ZipServiceRecord collects
			if (echoManager != null)
				echoManager.StartRecord(file);
			dtmTrendManager.ServiceRecordActive = true;
			dtmTrendManager.NewFile(file, true);
			dtmTrendManager.RecordOn = true;
			panelServiceRecording.Checked = true;
			panelServiceRecording.Pause = false;
			updateEchoManagerState();
			setServiceRecordingToolbar();
		}

		/// <summary>Ends the service recording. On P3 devices the record closes with the answer to a last echo
		/// curve request (StopRequest; the callback of that job calls ServiceRecordClosed).</summary>
		private void StopServiceRecord()
		{
			dtmTrendManager.RecordOn = false;
			if (context.Plattform == "P3" && context.CommunicationPossible && echoManager != null)
			{
				context.ServiceRecordState = DtmContext.ServiceRecordStates.StopRequest;
				if (echoManager.RequestEchoCurve())
					return;
			}
			if (echoManager != null)
				echoManager.StopRecord();
			ServiceRecordClosed(null);
		}

		private void pauseServiceRecord(bool pause)
		{
			context.ServiceRecordState = pause ? DtmContext.ServiceRecordStates.RecordpPasuse : DtmContext.ServiceRecordStates.RecordActive;
			panelServiceRecording.Pause = pause;
			updateEchoManagerState();
		}

		/// <summary>The record is closed: it is zipped, the panel goes; a pending close goes on.</summary>
		private void ServiceRecordClosed(CommServiceResult result)
		{
			if (echoManager != null && context.ServiceRecordState == DtmContext.ServiceRecordStates.StopRequest)
				echoManager.StopRecord();
			context.ServiceRecordState = DtmContext.ServiceRecordStates.NoRecord;
			dtmTrendManager.ServiceRecordActive = false;
			sendMessageToBo("SetServiceRecord", "");
			panelServiceRecording.Checked = false;
			ZipServiceRecord();
			updateEchoManagerState();
			setServiceRecordingToolbar();
			if (state == GuiStates.preparingForRelease_stopServiceRecord)
				prepareReadyToClose();
		}

		private void MaximumServiceRecordFileSizeReached()
		{
			StopServiceRecord();
			context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("Tessa_sId_140130_104558"));
		}

		private void MaximumServiceRecordFileSizeReached(object sender)
		{
			MaximumServiceRecordFileSizeReached();
		}
		#endregion
	}
}
