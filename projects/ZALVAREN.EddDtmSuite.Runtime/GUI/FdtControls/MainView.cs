/*
 * Builds the main view's designer layout: creates the controls, docks and sizes them, fills the
 * toolbar menus and wires their event handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl;
using ZALVAREN.EddDtmSuite.Runtime.GUI;




namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	public partial class MainView : FdtControlBase, IHostInterface
	{

		/// <summary>
		/// Controls added later dock first, so panelHeader claims the top edge before toolBar1, and
		/// panelParameter fills whatever space remains.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainView));
			this.panelHeader = new ZALVAREN.EddDtmSuite.Runtime.GUI.sgHeader();
			this.statusBar1 = new StatusBarDb();
			this.panelParameter = new System.Windows.Forms.Panel();
			this.splitterPage = new System.Windows.Forms.Splitter();
			this.panelPage = new System.Windows.Forms.Panel();
			this.panelExtra = new System.Windows.Forms.Panel();
			this.panelAction = new System.Windows.Forms.Panel();
			this.cmdApply = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdUnlock = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButtonView = new System.Windows.Forms.ToolBarButton();
			this.contextMenuView = new System.Windows.Forms.ContextMenu();
			this.menuItemViewAdditionalInfos = new System.Windows.Forms.MenuItem();
			this.menuItemViewIdentification = new System.Windows.Forms.MenuItem();
			this.menuItemViewEcho = new System.Windows.Forms.MenuItem();
			this.menuItemViewDtmTrend = new System.Windows.Forms.MenuItem();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUpload = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUploadSep = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPrint = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPrintMet = new System.Windows.Forms.ToolBarButton();
			this.contextMenuPrint = new System.Windows.Forms.ContextMenu();
			this.menuItemPrintParam = new System.Windows.Forms.MenuItem();
			this.menuItemPrintSil = new System.Windows.Forms.MenuItem();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOptions = new System.Windows.Forms.ToolBarButton();
			this.contextMenuOptions = new System.Windows.Forms.ContextMenu();
			this.menuItemServiceLogin = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuExport = new System.Windows.Forms.MenuItem();
			this.menuImport = new System.Windows.Forms.MenuItem();
			this.menuItemSepServiceRec = new System.Windows.Forms.MenuItem();
			this.menuItemServiceRecord = new System.Windows.Forms.MenuItem();
			this.menuItemSepLoadAll = new System.Windows.Forms.MenuItem();
			this.menuItemLoadAll = new System.Windows.Forms.MenuItem();
			this.menuItemSepChangeAddress = new System.Windows.Forms.MenuItem();
			this.menuItemChangeAddress = new System.Windows.Forms.MenuItem();
			this.toolBarButton8 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonLan = new System.Windows.Forms.ToolBarButton();
			this.contextMenuLan = new System.Windows.Forms.ContextMenu();
			this.toolBarButtonSepSvr1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSvrStart = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSvrEnd = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSvrPause = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSepSvr2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonHelp = new System.Windows.Forms.ToolBarButton();
			this.contextMenuHelp = new System.Windows.Forms.ContextMenu();
			this.menuItemHelpInfo = new System.Windows.Forms.MenuItem();
			this.menuHelpThemes = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemWebDeviceInfo = new System.Windows.Forms.MenuItem();
			this.menuItemSoftwareService = new System.Windows.Forms.MenuItem();
			this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panelLeft = new System.Windows.Forms.Panel();
			this.treeView1 = new TreeViewDb();
			this.imageListTree = new System.Windows.Forms.ImageList(this.components);
			this.panelSilLock = new System.Windows.Forms.Panel();
			this.pictureSilLock = new System.Windows.Forms.PictureBox();
			this.pictureSilUnlocked = new System.Windows.Forms.PictureBox();
			this.panelInfo = new System.Windows.Forms.Panel();
			this.disSerNumber = new System.Windows.Forms.Label();
			this.labelSnr = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.disVersion = new System.Windows.Forms.Label();
			this.labelVersion = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.disDeviceStatus = new System.Windows.Forms.Label();
			this.lblDeviceStatus = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.imageListStatus = new System.Windows.Forms.ImageList(this.components);
			this.panelAssistent = new System.Windows.Forms.Panel();
			this.openFile = new System.Windows.Forms.OpenFileDialog();
			this.saveFile = new System.Windows.Forms.SaveFileDialog();
			this.panelCommunication = new System.Windows.Forms.Panel();
			this.labelPanelCommunicationInfo = new System.Windows.Forms.Label();
			this.progressIndicatorCommunication = new ProgressIndictor.ProgressIndicator();
			this.buttonCancelCommAction = new System.Windows.Forms.Button();
			this.panelNoCommunication = new System.Windows.Forms.Panel();
			this.cmdCloseNoCommunication = new System.Windows.Forms.Button();
			this.labelNoCommunication = new System.Windows.Forms.Label();
			this.panelNonSynchronized = new System.Windows.Forms.Panel();
			this.labelNonSynchronized = new System.Windows.Forms.Label();
			this.panelServiceRecording = new ServiceRecordingControl();
			this.imageListLanguage = new System.Windows.Forms.ImageList(this.components);
			this.panelParameter.SuspendLayout();
			this.panelAction.SuspendLayout();
			this.panelLeft.SuspendLayout();
			this.panelSilLock.SuspendLayout();
			this.panelInfo.SuspendLayout();
			this.panelCommunication.SuspendLayout();
			this.panelNoCommunication.SuspendLayout();
			this.panelNonSynchronized.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelHeader
			// 
			this.panelHeader.BackColor = System.Drawing.Color.White;
			this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelHeader.InfoRow1 = "VEGAPULS 61 HART";
			this.panelHeader.InfoRow2 = "Radar-Sensor zur kontinuierlichen Füllstandmessung";
			this.panelHeader.InfoRow3 = "LT 1023";
			this.panelHeader.InfoRow3_1 = "";
			this.panelHeader.Location = new System.Drawing.Point(0, 0);
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(792, 96);
			this.panelHeader.TabIndex = 0;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 594);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Progress = 0;
			this.statusBar1.ProgressBarColor = System.Drawing.Color.Yellow;
			this.statusBar1.ProgressText = "";
			this.statusBar1.ProgressTextColor = System.Drawing.Color.Black;
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 1;
			this.statusBar1.Text = "statusBar1";
			this.statusBar1.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.statusBar1_DrawItem);
			// 
			// panelParameter
			// 
			this.panelParameter.AutoScroll = true;
			this.panelParameter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelParameter.Controls.Add(this.splitterPage);
			this.panelParameter.Controls.Add(this.panelPage);
			this.panelParameter.Controls.Add(this.panelExtra);
			this.panelParameter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelParameter.Location = new System.Drawing.Point(176, 124);
			this.panelParameter.Name = "panelParameter";
			this.panelParameter.Size = new System.Drawing.Size(616, 430);
			this.panelParameter.TabIndex = 7;
			// 
			// splitterPage
			// 
			this.splitterPage.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterPage.Location = new System.Drawing.Point(0, 192);
			this.splitterPage.Name = "splitterPage";
			this.splitterPage.Size = new System.Drawing.Size(612, 5);
			this.splitterPage.TabIndex = 2;
			this.splitterPage.TabStop = false;
			this.splitterPage.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterPage_SplitterMoved);
			this.splitterPage.Paint += new System.Windows.Forms.PaintEventHandler(this.splitterPage_Paint);
			// 
			// panelPage
			// 
			this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPage.Location = new System.Drawing.Point(0, 192);
			this.panelPage.Name = "panelPage";
			this.panelPage.Size = new System.Drawing.Size(612, 234);
			this.panelPage.TabIndex = 0;
			// 
			// panelExtra
			// 
			this.panelExtra.BackColor = System.Drawing.Color.White;
			this.panelExtra.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelExtra.Location = new System.Drawing.Point(0, 0);
			this.panelExtra.Name = "panelExtra";
			this.panelExtra.Size = new System.Drawing.Size(612, 192);
			this.panelExtra.TabIndex = 1;
			// 
			// panelAction
			// 
			this.panelAction.Controls.Add(this.cmdApply);
			this.panelAction.Controls.Add(this.cmdCancel);
			this.panelAction.Controls.Add(this.cmdOK);
			this.panelAction.Controls.Add(this.cmdUnlock);
			this.panelAction.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelAction.Location = new System.Drawing.Point(0, 554);
			this.panelAction.Name = "panelAction";
			this.panelAction.Size = new System.Drawing.Size(792, 40);
			this.panelAction.TabIndex = 8;
			// 
			// cmdApply
			// 
			this.cmdApply.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdApply.Location = new System.Drawing.Point(688, 8);
			this.cmdApply.Name = "cmdApply";
			this.cmdApply.Size = new System.Drawing.Size(88, 24);
			this.cmdApply.TabIndex = 4;
			this.cmdApply.Text = "Übernehmen";
			this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(592, 8);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 24);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "Abbrechen";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOK.Location = new System.Drawing.Point(496, 8);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(88, 24);
			this.cmdOK.TabIndex = 2;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdUnlock
			// 
			this.cmdUnlock.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdUnlock.Location = new System.Drawing.Point(8, 8);
			this.cmdUnlock.Name = "cmdUnlock";
			this.cmdUnlock.Size = new System.Drawing.Size(168, 24);
			this.cmdUnlock.TabIndex = 5;
			this.cmdUnlock.Text = "Unlock";
			this.cmdUnlock.Visible = false;
			this.cmdUnlock.Click += new System.EventHandler(this.cmdUnlock_Click);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(176, 124);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 430);
			this.splitter1.TabIndex = 9;
			this.splitter1.TabStop = false;
			this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					 this.toolBarButtonView,
																					 this.toolBarButton3,
																					 this.toolBarButtonUpload,
																					 this.toolBarButtonUploadSep,
																					 this.toolBarButtonPrint,
																					 this.toolBarButtonPrintMet,
																					 this.toolBarButton1,
																					 this.toolBarButtonOptions,
																					 this.toolBarButton8,
																					 this.toolBarButtonLan,
																					 this.toolBarButtonSepSvr1,
																					 this.toolBarButtonSvrStart,
																					 this.toolBarButtonSvrEnd,
																					 this.toolBarButtonSvrPause,
																					 this.toolBarButtonSepSvr2,
																					 this.toolBarButtonHelp});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageListToolbar;
			this.toolBar1.Location = new System.Drawing.Point(0, 96);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(792, 28);
			this.toolBar1.TabIndex = 10;
			this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButtonView
			// 
			this.toolBarButtonView.DropDownMenu = this.contextMenuView;
			this.toolBarButtonView.ImageIndex = 0;
			this.toolBarButtonView.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonView.ToolTipText = "Ansicht";
			// 
			// contextMenuView
			// 
			this.contextMenuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItemViewAdditionalInfos,
																							this.menuItemViewIdentification,
																							this.menuItemViewEcho,
																							this.menuItemViewDtmTrend});
			// 
			// menuItemViewAdditionalInfos
			// 
			this.menuItemViewAdditionalInfos.Checked = true;
			this.menuItemViewAdditionalInfos.Index = 0;
			this.menuItemViewAdditionalInfos.Text = "Zusätzliche Informationen anzeigen";
			this.menuItemViewAdditionalInfos.Click += new System.EventHandler(this.menuItemView_Click);
			// 
			// menuItemViewIdentification
			// 
			this.menuItemViewIdentification.Checked = true;
			this.menuItemViewIdentification.Index = 1;
			this.menuItemViewIdentification.Text = "Identifikationsbereich anzeigen";
			this.menuItemViewIdentification.Click += new System.EventHandler(this.menuItemView_Click);
			// 
			// menuItemViewEcho
			// 
			this.menuItemViewEcho.Index = 2;
			this.menuItemViewEcho.Text = "Echokurve einblenden";
			this.menuItemViewEcho.Click += new System.EventHandler(this.menuItemView_Click);
			// 
			// menuItemViewDtmTrend
			// 
			this.menuItemViewDtmTrend.Index = 3;
			this.menuItemViewDtmTrend.Text = "DTM-Trend einblenden";
			this.menuItemViewDtmTrend.Click += new System.EventHandler(this.menuItemView_Click);
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonUpload
			// 
			this.toolBarButtonUpload.ImageIndex = 2;
			this.toolBarButtonUpload.Visible = false;
			// 
			// toolBarButtonUploadSep
			// 
			this.toolBarButtonUploadSep.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonUploadSep.Visible = false;
			// 
			// toolBarButtonPrint
			// 
			this.toolBarButtonPrint.ImageIndex = 4;
			this.toolBarButtonPrint.ToolTipText = "Drucken";
			// 
			// toolBarButtonPrintMet
			// 
			this.toolBarButtonPrintMet.DropDownMenu = this.contextMenuPrint;
			this.toolBarButtonPrintMet.ImageIndex = 4;
			this.toolBarButtonPrintMet.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonPrintMet.ToolTipText = "Drucken";
			// 
			// contextMenuPrint
			// 
			this.contextMenuPrint.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.menuItemPrintParam,
																							  this.menuItemPrintSil});
			// 
			// menuItemPrintParam
			// 
			this.menuItemPrintParam.Index = 0;
			this.menuItemPrintParam.Text = "Parametrierung";
			this.menuItemPrintParam.Click += new System.EventHandler(this.menuItemPrintParam_Click);
			// 
			// menuItemPrintSil
			// 
			this.menuItemPrintSil.Index = 1;
			this.menuItemPrintSil.Text = "SIL-Dokument";
			this.menuItemPrintSil.Click += new System.EventHandler(this.menuItemPrintSil_Click);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonOptions
			// 
			this.toolBarButtonOptions.DropDownMenu = this.contextMenuOptions;
			this.toolBarButtonOptions.ImageIndex = 13;
			this.toolBarButtonOptions.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonOptions.ToolTipText = "Extras";
			// 
			// contextMenuOptions
			// 
			this.contextMenuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.menuItemServiceLogin,
																								this.menuItem19,
																								this.menuExport,
																								this.menuImport,
																								this.menuItemSepServiceRec,
																								this.menuItemServiceRecord,
																								this.menuItemSepLoadAll,
																								this.menuItemLoadAll,
																								this.menuItemSepChangeAddress,
																								this.menuItemChangeAddress});
			// 
			// menuItemServiceLogin
			// 
			this.menuItemServiceLogin.Index = 0;
			this.menuItemServiceLogin.Text = "Service Login";
			this.menuItemServiceLogin.Click += new System.EventHandler(this.menuItemServiceLogin_Click);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 1;
			this.menuItem19.Text = "-";
			// 
			// menuExport
			// 
			this.menuExport.Index = 2;
			this.menuExport.Text = "Daten Exportieren";
			this.menuExport.Click += new System.EventHandler(this.menuExport_Click);
			// 
			// menuImport
			// 
			this.menuImport.Index = 3;
			this.menuImport.Text = "Daten Importieren";
			this.menuImport.Click += new System.EventHandler(this.menuImport_Click);
			// 
			// menuItemSepServiceRec
			// 
			this.menuItemSepServiceRec.Index = 4;
			this.menuItemSepServiceRec.Text = "-";
			// 
			// menuItemServiceRecord
			// 
			this.menuItemServiceRecord.Index = 5;
			this.menuItemServiceRecord.Text = "Serviceaufzeichnung";
			this.menuItemServiceRecord.Click += new System.EventHandler(this.menuItemServiceRecord_Click);
			// 
			// menuItemSepLoadAll
			// 
			this.menuItemSepLoadAll.Index = 6;
			this.menuItemSepLoadAll.Text = "-";
			// 
			// menuItemLoadAll
			// 
			this.menuItemLoadAll.Index = 7;
			this.menuItemLoadAll.Text = "Alle Daten laden";
			this.menuItemLoadAll.Click += new System.EventHandler(this.menuItemLoadAll_Click);
			// 
			// menuItemSepChangeAddress
			// 
			this.menuItemSepChangeAddress.Index = 8;
			this.menuItemSepChangeAddress.Text = "-";
			// 
			// menuItemChangeAddress
			// 
			this.menuItemChangeAddress.Index = 9;
			this.menuItemChangeAddress.Text = "Adresse im Gerät ändern";
			this.menuItemChangeAddress.Click += new System.EventHandler(this.menuItemChangeAddress_Click);
			// 
			// toolBarButton8
			// 
			this.toolBarButton8.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonLan
			// 
			this.toolBarButtonLan.DropDownMenu = this.contextMenuLan;
			this.toolBarButtonLan.ImageIndex = 6;
			this.toolBarButtonLan.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonLan.ToolTipText = "Sprache";
			// 
			// toolBarButtonSepSvr1
			// 
			this.toolBarButtonSepSvr1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonSvrStart
			// 
			this.toolBarButtonSvrStart.ImageIndex = 16;
			this.toolBarButtonSvrStart.ToolTipText = "Serviceaufzeichnung starten";
			// 
			// toolBarButtonSvrEnd
			// 
			this.toolBarButtonSvrEnd.ImageIndex = 17;
			this.toolBarButtonSvrEnd.ToolTipText = "Serviceaufzeichnung beenden";
			this.toolBarButtonSvrEnd.Visible = false;
			// 
			// toolBarButtonSvrPause
			// 
			this.toolBarButtonSvrPause.ImageIndex = 18;
			this.toolBarButtonSvrPause.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButtonSvrPause.ToolTipText = "Serviceaufzeichnung anhalten";
			this.toolBarButtonSvrPause.Visible = false;
			// 
			// toolBarButtonSepSvr2
			// 
			this.toolBarButtonSepSvr2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonHelp
			// 
			this.toolBarButtonHelp.DropDownMenu = this.contextMenuHelp;
			this.toolBarButtonHelp.ImageIndex = 5;
			this.toolBarButtonHelp.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarButtonHelp.ToolTipText = "Hilfe";
			// 
			// contextMenuHelp
			// 
			this.contextMenuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemHelpInfo,
																							 this.menuHelpThemes,
																							 this.menuItem1,
																							 this.menuItemWebDeviceInfo,
																							 this.menuItemSoftwareService});
			// 
			// menuItemHelpInfo
			// 
			this.menuItemHelpInfo.Index = 0;
			this.menuItemHelpInfo.Text = "Info über";
			this.menuItemHelpInfo.Click += new System.EventHandler(this.menuItemHelpInfo_Click);
			// 
			// menuHelpThemes
			// 
			this.menuHelpThemes.Index = 1;
			this.menuHelpThemes.Text = "Hilfethemen";
			this.menuHelpThemes.Click += new System.EventHandler(this.menuHelpThemes_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// menuItemWebDeviceInfo
			// 
			this.menuItemWebDeviceInfo.Index = 3;
			this.menuItemWebDeviceInfo.Text = "Gerätedokumentation im Web";
			this.menuItemWebDeviceInfo.Click += new System.EventHandler(this.menuItemWebDeviceInfo_Click);
			// 
			// menuItemSoftwareService
			// 
			this.menuItemSoftwareService.Index = 4;
			this.menuItemSoftwareService.Text = "ZALVAREN Software Service";
			this.menuItemSoftwareService.Click += new System.EventHandler(this.menuItemSoftwareService_Click);
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListToolbar.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolTip1
			// 
			this.toolTip1.ShowAlways = true;
			// 
			// panelLeft
			// 
			this.panelLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelLeft.Controls.Add(this.treeView1);
			this.panelLeft.Controls.Add(this.panelSilLock);
			this.panelLeft.Controls.Add(this.panelInfo);
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeft.Location = new System.Drawing.Point(0, 124);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(176, 430);
			this.panelLeft.TabIndex = 11;
			// 
			// treeView1
			// 
			this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView1.HideSelection = false;
			this.treeView1.ImageList = this.imageListTree;
			this.treeView1.Location = new System.Drawing.Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(172, 222);
			this.treeView1.TabIndex = 7;
			this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterExpand);
			this.treeView1.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCollapse);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			// 
			// imageListTree
			// 
			this.imageListTree.ImageSize = new System.Drawing.Size(15, 15);
			this.imageListTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTree.ImageStream")));
			this.imageListTree.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelSilLock
			// 
			this.panelSilLock.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.panelSilLock.Controls.Add(this.pictureSilLock);
			this.panelSilLock.Controls.Add(this.pictureSilUnlocked);
			this.panelSilLock.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelSilLock.Location = new System.Drawing.Point(0, 222);
			this.panelSilLock.Name = "panelSilLock";
			this.panelSilLock.Size = new System.Drawing.Size(172, 44);
			this.panelSilLock.TabIndex = 9;
			this.panelSilLock.Visible = false;
			// 
			// pictureSilLock
			// 
			this.pictureSilLock.Image = ((System.Drawing.Image)(resources.GetObject("pictureSilLock.Image")));
			this.pictureSilLock.Location = new System.Drawing.Point(56, 0);
			this.pictureSilLock.Name = "pictureSilLock";
			this.pictureSilLock.Size = new System.Drawing.Size(43, 43);
			this.pictureSilLock.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureSilLock.TabIndex = 0;
			this.pictureSilLock.TabStop = false;
			this.pictureSilLock.Visible = false;
			// 
			// pictureSilUnlocked
			// 
			this.pictureSilUnlocked.Image = ((System.Drawing.Image)(resources.GetObject("pictureSilUnlocked.Image")));
			this.pictureSilUnlocked.Location = new System.Drawing.Point(56, 0);
			this.pictureSilUnlocked.Name = "pictureSilUnlocked";
			this.pictureSilUnlocked.Size = new System.Drawing.Size(43, 43);
			this.pictureSilUnlocked.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureSilUnlocked.TabIndex = 1;
			this.pictureSilUnlocked.TabStop = false;
			this.pictureSilUnlocked.Visible = false;
			// 
			// panelInfo
			// 
			this.panelInfo.BackColor = System.Drawing.Color.White;
			this.panelInfo.Controls.Add(this.disSerNumber);
			this.panelInfo.Controls.Add(this.labelSnr);
			this.panelInfo.Controls.Add(this.disVersion);
			this.panelInfo.Controls.Add(this.labelVersion);
			this.panelInfo.Controls.Add(this.disDeviceStatus);
			this.panelInfo.Controls.Add(this.lblDeviceStatus);
			this.panelInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelInfo.DockPadding.All = 5;
			this.panelInfo.Location = new System.Drawing.Point(0, 266);
			this.panelInfo.Name = "panelInfo";
			this.panelInfo.Size = new System.Drawing.Size(172, 160);
			this.panelInfo.TabIndex = 8;
			// 
			// disSerNumber
			// 
			this.disSerNumber.AutoSize = true;
			this.disSerNumber.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.disSerNumber.Location = new System.Drawing.Point(112, 32);
			this.disSerNumber.Name = "disSerNumber";
			this.disSerNumber.Size = new System.Drawing.Size(55, 16);
			this.disSerNumber.TabIndex = 8;
			this.disSerNumber.Text = "88888888";
			// 
			// labelSnr
			// 
			this.labelSnr.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelSnr.Location = new System.Drawing.Point(8, 32);
			this.labelSnr.Name = "labelSnr";
			this.labelSnr.Size = new System.Drawing.Size(104, 16);
			this.labelSnr.TabIndex = 7;
			this.labelSnr.Text = "Seriennummer";
			// 
			// disVersion
			// 
			this.disVersion.AutoSize = true;
			this.disVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.disVersion.Location = new System.Drawing.Point(112, 8);
			this.disVersion.Name = "disVersion";
			this.disVersion.Size = new System.Drawing.Size(42, 16);
			this.disVersion.TabIndex = 5;
			this.disVersion.Text = "1.35.11";
			// 
			// labelVersion
			// 
			this.labelVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelVersion.Location = new System.Drawing.Point(8, 8);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(112, 16);
			this.labelVersion.TabIndex = 0;
			this.labelVersion.Text = "Version";
			this.labelVersion.DoubleClick += new System.EventHandler(this.labelVersion_DoubleClick);
			// 
			// disDeviceStatus
			// 
			this.disDeviceStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.disDeviceStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.disDeviceStatus.Location = new System.Drawing.Point(112, 56);
			this.disDeviceStatus.Name = "disDeviceStatus";
			this.disDeviceStatus.Size = new System.Drawing.Size(56, 16);
			this.disDeviceStatus.TabIndex = 6;
			this.disDeviceStatus.Text = "OK";
			// 
			// lblDeviceStatus
			// 
			this.lblDeviceStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDeviceStatus.Location = new System.Drawing.Point(8, 56);
			this.lblDeviceStatus.Name = "lblDeviceStatus";
			this.lblDeviceStatus.Size = new System.Drawing.Size(112, 16);
			this.lblDeviceStatus.TabIndex = 1;
			this.lblDeviceStatus.Text = "Gerätestatus";
			// 
			// imageListStatus
			// 
			this.imageListStatus.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListStatus.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStatus.ImageStream")));
			this.imageListStatus.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelAssistent
			// 
			this.panelAssistent.Location = new System.Drawing.Point(440, 24);
			this.panelAssistent.Name = "panelAssistent";
			this.panelAssistent.Size = new System.Drawing.Size(136, 48);
			this.panelAssistent.TabIndex = 12;
			this.panelAssistent.Visible = false;
			// 
			// openFile
			// 
			this.openFile.FileOk += new System.ComponentModel.CancelEventHandler(this.openFile_FileOk);
			// 
			// saveFile
			// 
			this.saveFile.OverwritePrompt = false;
			this.saveFile.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFile_FileOk);
			// 
			// panelCommunication
			// 
			this.panelCommunication.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelCommunication.Controls.Add(this.labelPanelCommunicationInfo);
			this.panelCommunication.Controls.Add(this.progressIndicatorCommunication);
			this.panelCommunication.Controls.Add(this.buttonCancelCommAction);
			this.panelCommunication.Location = new System.Drawing.Point(140, 160);
			this.panelCommunication.Name = "panelCommunication";
			this.panelCommunication.Size = new System.Drawing.Size(350, 136);
			this.panelCommunication.TabIndex = 0;
			this.panelCommunication.Visible = false;
			// 
			// labelPanelCommunicationInfo
			// 
			this.labelPanelCommunicationInfo.Location = new System.Drawing.Point(104, 16);
			this.labelPanelCommunicationInfo.Name = "labelPanelCommunicationInfo";
			this.labelPanelCommunicationInfo.Size = new System.Drawing.Size(232, 80);
			this.labelPanelCommunicationInfo.TabIndex = 4;
			this.labelPanelCommunicationInfo.Text = "...";
			this.labelPanelCommunicationInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progressIndicatorCommunication
			// 
			this.progressIndicatorCommunication.Location = new System.Drawing.Point(24, 32);
			this.progressIndicatorCommunication.Name = "progressIndicatorCommunication";
			this.progressIndicatorCommunication.Size = new System.Drawing.Size(48, 48);
			this.progressIndicatorCommunication.TabIndex = 3;
			this.progressIndicatorCommunication.Text = "progressIndicator1";
			// 
			// buttonCancelCommAction
			// 
			this.buttonCancelCommAction.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancelCommAction.Location = new System.Drawing.Point(144, 104);
			this.buttonCancelCommAction.Name = "buttonCancelCommAction";
			this.buttonCancelCommAction.Size = new System.Drawing.Size(104, 24);
			this.buttonCancelCommAction.TabIndex = 0;
			this.buttonCancelCommAction.Text = "Cancel";
			this.buttonCancelCommAction.Visible = false;
			this.buttonCancelCommAction.Click += new System.EventHandler(this.buttonCancelCommAction_Click);
			// 
			// panelNoCommunication
			// 
			this.panelNoCommunication.Controls.Add(this.cmdCloseNoCommunication);
			this.panelNoCommunication.Controls.Add(this.labelNoCommunication);
			this.panelNoCommunication.Location = new System.Drawing.Point(288, 80);
			this.panelNoCommunication.Name = "panelNoCommunication";
			this.panelNoCommunication.Size = new System.Drawing.Size(392, 248);
			this.panelNoCommunication.TabIndex = 6;
			this.panelNoCommunication.Visible = false;
			// 
			// cmdCloseNoCommunication
			// 
			this.cmdCloseNoCommunication.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdCloseNoCommunication.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCloseNoCommunication.Location = new System.Drawing.Point(280, 208);
			this.cmdCloseNoCommunication.Name = "cmdCloseNoCommunication";
			this.cmdCloseNoCommunication.Size = new System.Drawing.Size(88, 24);
			this.cmdCloseNoCommunication.TabIndex = 4;
			this.cmdCloseNoCommunication.Text = "Abbrechen";
			this.cmdCloseNoCommunication.Click += new System.EventHandler(this.cmdCloseNoCommunication_Click);
			// 
			// labelNoCommunication
			// 
			this.labelNoCommunication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelNoCommunication.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelNoCommunication.ForeColor = System.Drawing.Color.Firebrick;
			this.labelNoCommunication.Location = new System.Drawing.Point(16, 56);
			this.labelNoCommunication.Name = "labelNoCommunication";
			this.labelNoCommunication.Size = new System.Drawing.Size(360, 128);
			this.labelNoCommunication.TabIndex = 0;
			this.labelNoCommunication.Text = "Keine Kommunikation möglich";
			this.labelNoCommunication.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panelNonSynchronized
			// 
			this.panelNonSynchronized.BackColor = System.Drawing.SystemColors.Control;
			this.panelNonSynchronized.Controls.Add(this.labelNonSynchronized);
			this.panelNonSynchronized.Location = new System.Drawing.Point(546, 104);
			this.panelNonSynchronized.Name = "panelNonSynchronized";
			this.panelNonSynchronized.Size = new System.Drawing.Size(240, 27);
			this.panelNonSynchronized.TabIndex = 13;
			// 
			// labelNonSynchronized
			// 
			this.labelNonSynchronized.BackColor = System.Drawing.SystemColors.Control;
			this.labelNonSynchronized.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelNonSynchronized.Location = new System.Drawing.Point(0, 0);
			this.labelNonSynchronized.Name = "labelNonSynchronized";
			this.labelNonSynchronized.Size = new System.Drawing.Size(240, 27);
			this.labelNonSynchronized.TabIndex = 0;
			this.labelNonSynchronized.Text = "Betriebsart: Nicht-Synchronisiert";
			this.labelNonSynchronized.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panelServiceRecording
			// 
			this.panelServiceRecording.Checked = false;
			this.panelServiceRecording.Location = new System.Drawing.Point(336, 99);
			this.panelServiceRecording.Name = "panelServiceRecording";
			this.panelServiceRecording.Pause = false;
			this.panelServiceRecording.ServiceInfoLbl = null;
			this.panelServiceRecording.Size = new System.Drawing.Size(224, 24);
			this.panelServiceRecording.TabIndex = 0;
			this.panelServiceRecording.Visible = false;	
			// 
			// imageListLanguage
			// 
			this.imageListLanguage.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListLanguage.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListLanguage.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// MainView
			// 
			this.Controls.Add(this.panelNoCommunication);
			this.Controls.Add(this.panelServiceRecording);
			this.Controls.Add(this.panelCommunication);
			this.Controls.Add(this.panelAssistent);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelParameter);
			this.Controls.Add(this.panelLeft);
			this.Controls.Add(this.panelNonSynchronized);
			this.Controls.Add(this.toolBar1);
			this.Controls.Add(this.panelAction);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.panelHeader);
			this.Name = "MainView";
			this.Size = new System.Drawing.Size(792, 616);
			this.Resize += new System.EventHandler(this.UserControl1_Resize);
			this.Load += new System.EventHandler(this.UserControl1_Load);
			this.panelParameter.ResumeLayout(false);
			this.panelAction.ResumeLayout(false);
			this.panelLeft.ResumeLayout(false);
			this.panelSilLock.ResumeLayout(false);
			this.panelInfo.ResumeLayout(false);
			this.panelCommunication.ResumeLayout(false);
			this.panelNoCommunication.ResumeLayout(false);
			this.panelNonSynchronized.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
