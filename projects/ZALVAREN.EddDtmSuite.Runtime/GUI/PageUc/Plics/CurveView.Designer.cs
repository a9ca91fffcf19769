using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// User control for displaying and processing of curves
	/// </summary>
	public partial class CurveView : UserControl, ICurveViewBase, IMessageFilter
	{
        /// <summary>
        /// Builds the child controls and wires their events. Controls added first sit on top, so
        /// the note, zoom settings and info panels overlay panelBitmap at the same location.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CurveView));
            this.lblFile = new System.Windows.Forms.Label();
            this.labelY2 = new System.Windows.Forms.Label();
            this.labelX = new System.Windows.Forms.Label();
            this.labelY = new System.Windows.Forms.Label();
            this.panelX = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb();
            this.panelPlayStop = new System.Windows.Forms.Panel();
            this.btStop = new System.Windows.Forms.Button();
            this.btPlay = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btLast = new System.Windows.Forms.Button();
            this.btNext = new System.Windows.Forms.Button();
            this.btPrev = new System.Windows.Forms.Button();
            this.btFirst = new System.Windows.Forms.Button();
            this.tbShotNr = new System.Windows.Forms.TextBox();
            this.panelProgress = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btZoomIn = new System.Windows.Forms.Button();
            this.btZoomOut = new System.Windows.Forms.Button();
            this.bt100Percent = new System.Windows.Forms.Button();
            this.btZoomModus = new System.Windows.Forms.Button();
            this.btShiftModus = new System.Windows.Forms.Button();
            this.panelDist = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb();
            this.panelY2 = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb();
            this.panelBitmap = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb();
            this.panelNote = new System.Windows.Forms.Panel();
            this.richTextBoxNote = new System.Windows.Forms.RichTextBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.lblNote = new System.Windows.Forms.Label();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.lblInfoDevTag = new System.Windows.Forms.Label();
            this.lblInfoDevTagVal = new System.Windows.Forms.Label();
            this.lblInfoDevName = new System.Windows.Forms.Label();
            this.lblInfoDevNameVal = new System.Windows.Forms.Label();
            this.lblInfoDevSnVal = new System.Windows.Forms.Label();
            this.lblInfoDevSn = new System.Windows.Forms.Label();
            this.btInfoOK = new System.Windows.Forms.Button();
            this.labelInfo = new System.Windows.Forms.Label();
            this.lblHerkunft = new System.Windows.Forms.Label();
            this.panelZoomsettings = new System.Windows.Forms.Panel();
            this.gbZoomsettingsAmplitude = new System.Windows.Forms.GroupBox();
            this.lblZoomsettingsAmplitudeToUnit = new System.Windows.Forms.Label();
            this.lblZoomsettingsAmplitudeFromUnit = new System.Windows.Forms.Label();
            this.lblZoomsettingsAmplitudeTo = new System.Windows.Forms.Label();
            this.lblZoomsettingsAmplitudeFrom = new System.Windows.Forms.Label();
            this.tbZoomsettingsAmplitudeFrom = new System.Windows.Forms.TextBox();
            this.tbZoomsettingsAmplitudeTo = new System.Windows.Forms.TextBox();
            this.gbZoomsettingsDistance = new System.Windows.Forms.GroupBox();
            this.lblZoomsettingsDistanceToUnit = new System.Windows.Forms.Label();
            this.lblZoomsettingsDistanceFromUnit = new System.Windows.Forms.Label();
            this.lblZoomsettingsDistanceTo = new System.Windows.Forms.Label();
            this.lblZoomsettingsDistanceFrom = new System.Windows.Forms.Label();
            this.tbZoomsettingsDistanceFrom = new System.Windows.Forms.TextBox();
            this.tbZoomsettingsDistanceTo = new System.Windows.Forms.TextBox();
            this.btZoomsettingsCancel = new System.Windows.Forms.Button();
            this.btZoomsettingsOK = new System.Windows.Forms.Button();
            this.lblZoomsettings = new System.Windows.Forms.Label();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.cbHold = new System.Windows.Forms.CheckBox();
            this.lblDatum = new System.Windows.Forms.Label();
            this.trackBarSelectShotNr = new System.Windows.Forms.TrackBar();
            this.timerShowContextMenu = new System.Windows.Forms.Timer(this.components);
            this.cmPanelBitmap = new System.Windows.Forms.ContextMenu();
            this.menuItemZoomSettings = new System.Windows.Forms.MenuItem();
            this.menuItemZoomIn = new System.Windows.Forms.MenuItem();
            this.menuItemZoomOut = new System.Windows.Forms.MenuItem();
            this.menuItemUnZoom = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miFile = new System.Windows.Forms.MenuItem();
            this.miFileNew = new System.Windows.Forms.MenuItem();
            this.miFileOpen = new System.Windows.Forms.MenuItem();
            this.miFileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.miFileNote = new System.Windows.Forms.MenuItem();
            this.miLoadFromDevice = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.miCurve = new System.Windows.Forms.MenuItem();
            this.miEchoCurveAct = new System.Windows.Forms.MenuItem();
            this.miDetectionCurveAct = new System.Windows.Forms.MenuItem();
            this.miErrorCurveAct = new System.Windows.Forms.MenuItem();
            this.miEchoCurveLog = new System.Windows.Forms.MenuItem();
            this.miRawCurveAct = new System.Windows.Forms.MenuItem();
            this.miOverfill = new System.Windows.Forms.MenuItem();
            this.miRawCurveVolt = new System.Windows.Forms.MenuItem();
            this.miBaselineVolt = new System.Windows.Forms.MenuItem();
            this.miDifferenceBaselineVolt = new System.Windows.Forms.MenuItem();
            this.miDetectionVolt = new System.Windows.Forms.MenuItem();
            this.miSeparatorInit = new System.Windows.Forms.MenuItem();
            this.miEchoCurveComparison = new System.Windows.Forms.MenuItem();
            this.miSpeed = new System.Windows.Forms.MenuItem();
            this.miSpeedSlow = new System.Windows.Forms.MenuItem();
            this.miSpeedMedium = new System.Windows.Forms.MenuItem();
            this.miSpeedFast = new System.Windows.Forms.MenuItem();
            this.miOptions = new System.Windows.Forms.MenuItem();
            this.miOptionsHighres = new System.Windows.Forms.MenuItem();
            this.miOptionsEchodata = new System.Windows.Forms.MenuItem();
            this.miOptionsExtended = new System.Windows.Forms.MenuItem();
            this.miUnit = new System.Windows.Forms.MenuItem();
            this.miUnitM = new System.Windows.Forms.MenuItem();
            this.miUnitFt = new System.Windows.Forms.MenuItem();
            this.miOptionsLegende = new System.Windows.Forms.MenuItem();
            this.miSplitterFocus = new System.Windows.Forms.MenuItem();
            this.miFocusArea = new System.Windows.Forms.MenuItem();
            this.miTimeScroll = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.miFilePrint = new System.Windows.Forms.MenuItem();
            this.miInfo = new System.Windows.Forms.MenuItem();
            this.timerPlay = new System.Windows.Forms.Timer(this.components);
            this.panelPlayRecordStop = new System.Windows.Forms.Panel();
            this.btRecord2 = new System.Windows.Forms.Button();
            this.btStop2 = new System.Windows.Forms.Button();
            this.btPlay2 = new System.Windows.Forms.Button();
            this.timerNoDblClick = new System.Windows.Forms.Timer(this.components);
            this.hp = new System.Windows.Forms.HelpProvider();
            this.panelY = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb();
            this.lblToolTip = new System.Windows.Forms.Label();
            this.timerToolTip = new System.Windows.Forms.Timer(this.components);
            this.buttonKeyControls = new System.Windows.Forms.Button();
            this.panelBtLoad = new System.Windows.Forms.Panel();
            this.btLoadFromDevice = new System.Windows.Forms.Button();
            this.panelPlayStop.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelNote.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.panelZoomsettings.SuspendLayout();
            this.gbZoomsettingsAmplitude.SuspendLayout();
            this.gbZoomsettingsDistance.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSelectShotNr)).BeginInit();
            this.panelPlayRecordStop.SuspendLayout();
            this.panelBtLoad.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblFile
            // 
            this.lblFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFile.BackColor = System.Drawing.Color.White;
            this.lblFile.Location = new System.Drawing.Point(30, 540);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(575, 25);
            this.lblFile.TabIndex = 49;
            this.lblFile.Text = "lblFile";
            this.lblFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelY2
            // 
            this.labelY2.BackColor = System.Drawing.Color.Transparent;
            this.labelY2.Location = new System.Drawing.Point(670, 60);
            this.labelY2.Name = "labelY2";
            this.labelY2.Size = new System.Drawing.Size(30, 15);
            this.labelY2.TabIndex = 47;
            this.labelY2.Text = "dB";
            this.labelY2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.labelY2.Visible = false;
            // 
            // labelX
            // 
            this.labelX.BackColor = System.Drawing.Color.Transparent;
            this.labelX.Location = new System.Drawing.Point(675, 504);
            this.labelX.Name = "labelX";
            this.labelX.Size = new System.Drawing.Size(25, 15);
            this.labelX.TabIndex = 46;
            this.labelX.Text = "m";
            this.labelX.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelY
            // 
            this.labelY.BackColor = System.Drawing.Color.Transparent;
            this.labelY.Location = new System.Drawing.Point(30, 60);
            this.labelY.Name = "labelY";
            this.labelY.Size = new System.Drawing.Size(30, 15);
            this.labelY.TabIndex = 45;
            this.labelY.Text = "dB";
            this.labelY.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // panelX
            // 
            this.panelX.BackColor = System.Drawing.Color.White;
            this.panelX.Location = new System.Drawing.Point(60, 495);
            this.panelX.Name = "panelX";
            this.panelX.Size = new System.Drawing.Size(610, 25);
            this.panelX.TabIndex = 30;
            this.panelX.Paint += new System.Windows.Forms.PaintEventHandler(this.panelX_Paint);
            // 
            // panelPlayStop
            // 
            this.panelPlayStop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelPlayStop.BackgroundImage")));
            this.panelPlayStop.Controls.Add(this.btStop);
            this.panelPlayStop.Controls.Add(this.btPlay);
            this.panelPlayStop.Location = new System.Drawing.Point(470, 5);
            this.panelPlayStop.Name = "panelPlayStop";
            this.panelPlayStop.Size = new System.Drawing.Size(41, 21);
            this.panelPlayStop.TabIndex = 37;
            this.panelPlayStop.Visible = false;
            // 
            // btStop
            // 
            this.btStop.BackColor = System.Drawing.Color.Transparent;
            this.btStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btStop.ForeColor = System.Drawing.Color.Transparent;
            this.btStop.Image = ((System.Drawing.Image)(resources.GetObject("btStop.Image")));
            this.btStop.Location = new System.Drawing.Point(21, 1);
            this.btStop.Name = "btStop";
            this.btStop.Size = new System.Drawing.Size(18, 18);
            this.btStop.TabIndex = 13;
            this.btStop.Click += new System.EventHandler(this.btStop_Click);
            this.btStop.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btStop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btStop.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btPlay
            // 
            this.btPlay.BackColor = System.Drawing.Color.Transparent;
            this.btPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPlay.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btPlay.ForeColor = System.Drawing.Color.Transparent;
            this.btPlay.Image = ((System.Drawing.Image)(resources.GetObject("btPlay.Image")));
            this.btPlay.Location = new System.Drawing.Point(1, 1);
            this.btPlay.Name = "btPlay";
            this.btPlay.Size = new System.Drawing.Size(18, 18);
            this.btPlay.TabIndex = 12;
            this.btPlay.Click += new System.EventHandler(this.btPlay_Click);
            this.btPlay.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btPlay.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btPlay.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // panel2
            // 
            this.panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel2.BackgroundImage")));
            this.panel2.Controls.Add(this.btLast);
            this.panel2.Controls.Add(this.btNext);
            this.panel2.Controls.Add(this.btPrev);
            this.panel2.Controls.Add(this.btFirst);
            this.panel2.Controls.Add(this.tbShotNr);
            this.panel2.Controls.Add(this.panelProgress);
            this.panel2.Location = new System.Drawing.Point(215, 5);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(161, 21);
            this.panel2.TabIndex = 35;
            // 
            // btLast
            // 
            this.btLast.BackColor = System.Drawing.Color.Transparent;
            this.btLast.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btLast.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btLast.ForeColor = System.Drawing.Color.Transparent;
            this.btLast.Image = ((System.Drawing.Image)(resources.GetObject("btLast.Image")));
            this.btLast.Location = new System.Drawing.Point(141, 1);
            this.btLast.Name = "btLast";
            this.btLast.Size = new System.Drawing.Size(18, 18);
            this.btLast.TabIndex = 6;
            this.btLast.Click += new System.EventHandler(this.btLast_Click);
            this.btLast.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btLast.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btLast.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btNext
            // 
            this.btNext.BackColor = System.Drawing.Color.Transparent;
            this.btNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btNext.ForeColor = System.Drawing.Color.Transparent;
            this.btNext.Image = ((System.Drawing.Image)(resources.GetObject("btNext.Image")));
            this.btNext.Location = new System.Drawing.Point(121, 1);
            this.btNext.Name = "btNext";
            this.btNext.Size = new System.Drawing.Size(18, 18);
            this.btNext.TabIndex = 6;
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            this.btNext.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btNext.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btNext.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btPrev
            // 
            this.btPrev.BackColor = System.Drawing.Color.Transparent;
            this.btPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPrev.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btPrev.ForeColor = System.Drawing.Color.Transparent;
            this.btPrev.Image = ((System.Drawing.Image)(resources.GetObject("btPrev.Image")));
            this.btPrev.Location = new System.Drawing.Point(21, 1);
            this.btPrev.Name = "btPrev";
            this.btPrev.Size = new System.Drawing.Size(18, 18);
            this.btPrev.TabIndex = 6;
            this.btPrev.Click += new System.EventHandler(this.btPrev_Click);
            this.btPrev.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btPrev.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btPrev.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btFirst
            // 
            this.btFirst.BackColor = System.Drawing.Color.Transparent;
            this.btFirst.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btFirst.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btFirst.ForeColor = System.Drawing.Color.Transparent;
            this.btFirst.Image = ((System.Drawing.Image)(resources.GetObject("btFirst.Image")));
            this.btFirst.Location = new System.Drawing.Point(1, 1);
            this.btFirst.Name = "btFirst";
            this.btFirst.Size = new System.Drawing.Size(18, 18);
            this.btFirst.TabIndex = 7;
            this.btFirst.Click += new System.EventHandler(this.btFirst_Click);
            this.btFirst.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btFirst.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btFirst.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // tbShotNr
            // 
            this.tbShotNr.AcceptsReturn = true;
            this.tbShotNr.AutoSize = false;
            this.tbShotNr.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.tbShotNr.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbShotNr.HideSelection = false;
            this.tbShotNr.Location = new System.Drawing.Point(44, 4);
            this.tbShotNr.Name = "tbShotNr";
            this.tbShotNr.Size = new System.Drawing.Size(75, 14);
            this.tbShotNr.TabIndex = 27;
            this.tbShotNr.Text = "tbShotNr";
            this.tbShotNr.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tbShotNr.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbShotNr_KeyPress);
            this.tbShotNr.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.tbShotNr.DoubleClick += new System.EventHandler(this.tbShotNr_DoubleClick);
            this.tbShotNr.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.tbShotNr.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // panelProgress
            // 
            this.panelProgress.BackColor = System.Drawing.Color.Transparent;
            this.panelProgress.Location = new System.Drawing.Point(41, 1);
            this.panelProgress.Name = "panelProgress";
            this.panelProgress.Size = new System.Drawing.Size(79, 19);
            this.panelProgress.TabIndex = 52;
            this.panelProgress.Visible = false;
            this.panelProgress.Paint += new System.Windows.Forms.PaintEventHandler(this.panelProgress_Paint);
            this.panelProgress.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.panelProgress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.panelProgress.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.btZoomIn);
            this.panel1.Controls.Add(this.btZoomOut);
            this.panel1.Controls.Add(this.bt100Percent);
            this.panel1.Controls.Add(this.btZoomModus);
            this.panel1.Controls.Add(this.btShiftModus);
            this.panel1.Location = new System.Drawing.Point(95, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(101, 21);
            this.panel1.TabIndex = 34;
            // 
            // btZoomIn
            // 
            this.btZoomIn.BackColor = System.Drawing.Color.Transparent;
            this.btZoomIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btZoomIn.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btZoomIn.ForeColor = System.Drawing.Color.Transparent;
            this.btZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("btZoomIn.Image")));
            this.btZoomIn.Location = new System.Drawing.Point(1, 1);
            this.btZoomIn.Name = "btZoomIn";
            this.btZoomIn.Size = new System.Drawing.Size(18, 18);
            this.btZoomIn.TabIndex = 1;
            this.btZoomIn.Click += new System.EventHandler(this.btZoomIn_Click);
            this.btZoomIn.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btZoomIn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btZoomIn.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btZoomOut
            // 
            this.btZoomOut.BackColor = System.Drawing.Color.Transparent;
            this.btZoomOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btZoomOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btZoomOut.ForeColor = System.Drawing.Color.Transparent;
            this.btZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("btZoomOut.Image")));
            this.btZoomOut.Location = new System.Drawing.Point(21, 1);
            this.btZoomOut.Name = "btZoomOut";
            this.btZoomOut.Size = new System.Drawing.Size(18, 18);
            this.btZoomOut.TabIndex = 2;
            this.btZoomOut.Click += new System.EventHandler(this.btZoomOut_Click);
            this.btZoomOut.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btZoomOut.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btZoomOut.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // bt100Percent
            // 
            this.bt100Percent.BackColor = System.Drawing.Color.Transparent;
            this.bt100Percent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt100Percent.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt100Percent.ForeColor = System.Drawing.Color.Transparent;
            this.bt100Percent.Image = ((System.Drawing.Image)(resources.GetObject("bt100Percent.Image")));
            this.bt100Percent.Location = new System.Drawing.Point(41, 1);
            this.bt100Percent.Name = "bt100Percent";
            this.bt100Percent.Size = new System.Drawing.Size(18, 18);
            this.bt100Percent.TabIndex = 3;
            this.bt100Percent.Click += new System.EventHandler(this.bt100Percent_Click);
            this.bt100Percent.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.bt100Percent.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.bt100Percent.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btZoomModus
            // 
            this.btZoomModus.BackColor = System.Drawing.Color.Transparent;
            this.btZoomModus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btZoomModus.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btZoomModus.ForeColor = System.Drawing.Color.Transparent;
            this.btZoomModus.Image = ((System.Drawing.Image)(resources.GetObject("btZoomModus.Image")));
            this.btZoomModus.Location = new System.Drawing.Point(61, 1);
            this.btZoomModus.Name = "btZoomModus";
            this.btZoomModus.Size = new System.Drawing.Size(18, 18);
            this.btZoomModus.TabIndex = 4;
            this.btZoomModus.Click += new System.EventHandler(this.btZoomModus_Click);
            this.btZoomModus.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btZoomModus.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btZoomModus.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btShiftModus
            // 
            this.btShiftModus.BackColor = System.Drawing.Color.Transparent;
            this.btShiftModus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btShiftModus.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btShiftModus.ForeColor = System.Drawing.Color.Transparent;
            this.btShiftModus.Image = ((System.Drawing.Image)(resources.GetObject("btShiftModus.Image")));
            this.btShiftModus.Location = new System.Drawing.Point(81, 1);
            this.btShiftModus.Name = "btShiftModus";
            this.btShiftModus.Size = new System.Drawing.Size(18, 18);
            this.btShiftModus.TabIndex = 14;
            this.btShiftModus.Click += new System.EventHandler(this.btShiftModus_Click);
            this.btShiftModus.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btShiftModus.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btShiftModus.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // panelDist
            // 
            this.panelDist.BackColor = System.Drawing.Color.White;
            this.panelDist.Location = new System.Drawing.Point(65, 55);
            this.panelDist.Name = "panelDist";
            this.panelDist.Size = new System.Drawing.Size(600, 30);
            this.panelDist.TabIndex = 33;
            this.panelDist.Paint += new System.Windows.Forms.PaintEventHandler(this.panelDist_Paint);
            // 
            // panelY2
            // 
            this.panelY2.BackColor = System.Drawing.Color.White;
            this.panelY2.Location = new System.Drawing.Point(665, 85);
            this.panelY2.Name = "panelY2";
            this.panelY2.Size = new System.Drawing.Size(40, 415);
            this.panelY2.TabIndex = 32;
            this.panelY2.Visible = false;
            this.panelY2.Paint += new System.Windows.Forms.PaintEventHandler(this.panelY2_Paint);
            // 
            // panelBitmap
            // 
            this.panelBitmap.BackColor = System.Drawing.Color.White;
            this.panelBitmap.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelBitmap.Location = new System.Drawing.Point(70, 90);
            this.panelBitmap.Name = "panelBitmap";
            this.panelBitmap.Size = new System.Drawing.Size(590, 405);
            this.panelBitmap.TabIndex = 27;
            this.panelBitmap.Click += new System.EventHandler(this.panelBitmap_Click);
            this.panelBitmap.Resize += new System.EventHandler(this.panelBitmap_Resize);
            this.panelBitmap.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelBitmap_MouseUp);
            this.panelBitmap.Paint += new System.Windows.Forms.PaintEventHandler(this.panelBitmap_Paint);
            this.panelBitmap.DoubleClick += new System.EventHandler(this.panelBitmap_DoubleClick);
            this.panelBitmap.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelBitmap_MouseMove);
            this.panelBitmap.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelBitmap_MouseDown);
            // 
            // panelNote
            // 
            this.panelNote.BackColor = System.Drawing.SystemColors.Control;
            this.panelNote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelNote.Controls.Add(this.richTextBoxNote);
            this.panelNote.Controls.Add(this.btCancel);
            this.panelNote.Controls.Add(this.btOK);
            this.panelNote.Controls.Add(this.lblNote);
            this.panelNote.Location = new System.Drawing.Point(70, 90);
            this.panelNote.Name = "panelNote";
            this.panelNote.Size = new System.Drawing.Size(300, 145);
            this.panelNote.TabIndex = 52;
            this.panelNote.Visible = false;
            // 
            // richTextBoxNote
            // 
            this.richTextBoxNote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.richTextBoxNote.Location = new System.Drawing.Point(5, 20);
            this.richTextBoxNote.MaxLength = 1000;
            this.richTextBoxNote.Name = "richTextBoxNote";
            this.richTextBoxNote.Size = new System.Drawing.Size(290, 95);
            this.richTextBoxNote.TabIndex = 0;
            this.richTextBoxNote.Text = "richTextBoxNote";
            // 
            // btCancel
            // 
            this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btCancel.Location = new System.Drawing.Point(216, 120);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 20);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Abbruch";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOK
            // 
            this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btOK.Location = new System.Drawing.Point(136, 120);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 20);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // lblNote
            // 
            this.lblNote.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblNote.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblNote.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblNote.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblNote.Location = new System.Drawing.Point(0, 0);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(298, 16);
            this.lblNote.TabIndex = 3;
            this.lblNote.Text = "Notiz zur Aufzeichnung";
            this.lblNote.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblNote_MouseUp);
            this.lblNote.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblNote_MouseMove);
            this.lblNote.MouseLeave += new System.EventHandler(this.lblNote_MouseLeave);
            this.lblNote.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblNote_MouseDown);
            // 
            // panelInfo
            // 
            this.panelInfo.BackColor = System.Drawing.SystemColors.Control;
            this.panelInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelInfo.Controls.Add(this.lblInfoDevTag);
            this.panelInfo.Controls.Add(this.lblInfoDevTagVal);
            this.panelInfo.Controls.Add(this.lblInfoDevName);
            this.panelInfo.Controls.Add(this.lblInfoDevNameVal);
            this.panelInfo.Controls.Add(this.lblInfoDevSnVal);
            this.panelInfo.Controls.Add(this.lblInfoDevSn);
            this.panelInfo.Controls.Add(this.btInfoOK);
            this.panelInfo.Controls.Add(this.labelInfo);
            this.panelInfo.Controls.Add(this.lblHerkunft);
            this.panelInfo.Location = new System.Drawing.Point(70, 90);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(336, 110);
            this.panelInfo.TabIndex = 67;
            this.panelInfo.Visible = false;
            // 
            // lblInfoDevTag
            // 
            this.lblInfoDevTag.BackColor = System.Drawing.SystemColors.Control;
            this.lblInfoDevTag.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblInfoDevTag.Location = new System.Drawing.Point(8, 56);
            this.lblInfoDevTag.Name = "lblInfoDevTag";
            this.lblInfoDevTag.Size = new System.Drawing.Size(184, 16);
            this.lblInfoDevTag.TabIndex = 24;
            // 
            // lblInfoDevTagVal
            // 
            this.lblInfoDevTagVal.BackColor = System.Drawing.SystemColors.Control;
            this.lblInfoDevTagVal.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblInfoDevTagVal.Location = new System.Drawing.Point(192, 56);
            this.lblInfoDevTagVal.Name = "lblInfoDevTagVal";
            this.lblInfoDevTagVal.Size = new System.Drawing.Size(144, 16);
            this.lblInfoDevTagVal.TabIndex = 22;
            // 
            // lblInfoDevName
            // 
            this.lblInfoDevName.BackColor = System.Drawing.SystemColors.Control;
            this.lblInfoDevName.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblInfoDevName.Location = new System.Drawing.Point(8, 40);
            this.lblInfoDevName.Name = "lblInfoDevName";
            this.lblInfoDevName.Size = new System.Drawing.Size(184, 16);
            this.lblInfoDevName.TabIndex = 19;
            // 
            // lblInfoDevNameVal
            // 
            this.lblInfoDevNameVal.BackColor = System.Drawing.SystemColors.Control;
            this.lblInfoDevNameVal.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblInfoDevNameVal.Location = new System.Drawing.Point(192, 40);
            this.lblInfoDevNameVal.Name = "lblInfoDevNameVal";
            this.lblInfoDevNameVal.Size = new System.Drawing.Size(144, 16);
            this.lblInfoDevNameVal.TabIndex = 20;
            // 
            // lblInfoDevSnVal
            // 
            this.lblInfoDevSnVal.BackColor = System.Drawing.SystemColors.Control;
            this.lblInfoDevSnVal.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblInfoDevSnVal.Location = new System.Drawing.Point(192, 24);
            this.lblInfoDevSnVal.Name = "lblInfoDevSnVal";
            this.lblInfoDevSnVal.Size = new System.Drawing.Size(144, 16);
            this.lblInfoDevSnVal.TabIndex = 21;
            // 
            // lblInfoDevSn
            // 
            this.lblInfoDevSn.BackColor = System.Drawing.SystemColors.Control;
            this.lblInfoDevSn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblInfoDevSn.Location = new System.Drawing.Point(8, 24);
            this.lblInfoDevSn.Name = "lblInfoDevSn";
            this.lblInfoDevSn.Size = new System.Drawing.Size(184, 16);
            this.lblInfoDevSn.TabIndex = 23;
            // 
            // btInfoOK
            // 
            this.btInfoOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btInfoOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btInfoOK.Location = new System.Drawing.Point(248, 80);
            this.btInfoOK.Name = "btInfoOK";
            this.btInfoOK.Size = new System.Drawing.Size(75, 20);
            this.btInfoOK.TabIndex = 4;
            this.btInfoOK.Text = "OK";
            this.btInfoOK.Click += new System.EventHandler(this.btInfoOK_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelInfo.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelInfo.Location = new System.Drawing.Point(0, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(334, 16);
            this.labelInfo.TabIndex = 3;
            this.labelInfo.Text = "Info";
            // 
            // lblHerkunft
            // 
            this.lblHerkunft.BackColor = System.Drawing.SystemColors.Control;
            this.lblHerkunft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblHerkunft.Location = new System.Drawing.Point(8, 72);
            this.lblHerkunft.Name = "lblHerkunft";
            this.lblHerkunft.Size = new System.Drawing.Size(328, 16);
            this.lblHerkunft.TabIndex = 25;
            this.lblHerkunft.Visible = false;
            // 
            // panelZoomsettings
            // 
            this.panelZoomsettings.BackColor = System.Drawing.SystemColors.Control;
            this.panelZoomsettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelZoomsettings.Controls.Add(this.gbZoomsettingsAmplitude);
            this.panelZoomsettings.Controls.Add(this.gbZoomsettingsDistance);
            this.panelZoomsettings.Controls.Add(this.btZoomsettingsCancel);
            this.panelZoomsettings.Controls.Add(this.btZoomsettingsOK);
            this.panelZoomsettings.Controls.Add(this.lblZoomsettings);
            this.panelZoomsettings.Location = new System.Drawing.Point(70, 90);
            this.panelZoomsettings.Name = "panelZoomsettings";
            this.panelZoomsettings.Size = new System.Drawing.Size(312, 128);
            this.panelZoomsettings.TabIndex = 68;
            this.panelZoomsettings.Visible = false;
            // 
            // gbZoomsettingsAmplitude
            // 
            this.gbZoomsettingsAmplitude.Controls.Add(this.lblZoomsettingsAmplitudeToUnit);
            this.gbZoomsettingsAmplitude.Controls.Add(this.lblZoomsettingsAmplitudeFromUnit);
            this.gbZoomsettingsAmplitude.Controls.Add(this.lblZoomsettingsAmplitudeTo);
            this.gbZoomsettingsAmplitude.Controls.Add(this.lblZoomsettingsAmplitudeFrom);
            this.gbZoomsettingsAmplitude.Controls.Add(this.tbZoomsettingsAmplitudeFrom);
            this.gbZoomsettingsAmplitude.Controls.Add(this.tbZoomsettingsAmplitudeTo);
            this.gbZoomsettingsAmplitude.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbZoomsettingsAmplitude.Location = new System.Drawing.Point(8, 24);
            this.gbZoomsettingsAmplitude.Name = "gbZoomsettingsAmplitude";
            this.gbZoomsettingsAmplitude.Size = new System.Drawing.Size(144, 72);
            this.gbZoomsettingsAmplitude.TabIndex = 0;
            this.gbZoomsettingsAmplitude.TabStop = false;
            this.gbZoomsettingsAmplitude.Text = "Amplitude";
            // 
            // lblZoomsettingsAmplitudeToUnit
            // 
            this.lblZoomsettingsAmplitudeToUnit.BackColor = System.Drawing.SystemColors.Control;
            this.lblZoomsettingsAmplitudeToUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsAmplitudeToUnit.Location = new System.Drawing.Point(112, 38);
            this.lblZoomsettingsAmplitudeToUnit.Name = "lblZoomsettingsAmplitudeToUnit";
            this.lblZoomsettingsAmplitudeToUnit.Size = new System.Drawing.Size(24, 24);
            this.lblZoomsettingsAmplitudeToUnit.TabIndex = 6;
            this.lblZoomsettingsAmplitudeToUnit.Text = "V";
            this.lblZoomsettingsAmplitudeToUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblZoomsettingsAmplitudeFromUnit
            // 
            this.lblZoomsettingsAmplitudeFromUnit.BackColor = System.Drawing.SystemColors.Control;
            this.lblZoomsettingsAmplitudeFromUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsAmplitudeFromUnit.Location = new System.Drawing.Point(112, 14);
            this.lblZoomsettingsAmplitudeFromUnit.Name = "lblZoomsettingsAmplitudeFromUnit";
            this.lblZoomsettingsAmplitudeFromUnit.Size = new System.Drawing.Size(24, 24);
            this.lblZoomsettingsAmplitudeFromUnit.TabIndex = 5;
            this.lblZoomsettingsAmplitudeFromUnit.Text = "V";
            this.lblZoomsettingsAmplitudeFromUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblZoomsettingsAmplitudeTo
            // 
            this.lblZoomsettingsAmplitudeTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsAmplitudeTo.Location = new System.Drawing.Point(8, 38);
            this.lblZoomsettingsAmplitudeTo.Name = "lblZoomsettingsAmplitudeTo";
            this.lblZoomsettingsAmplitudeTo.Size = new System.Drawing.Size(48, 24);
            this.lblZoomsettingsAmplitudeTo.TabIndex = 4;
            this.lblZoomsettingsAmplitudeTo.Text = "To";
            this.lblZoomsettingsAmplitudeTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblZoomsettingsAmplitudeFrom
            // 
            this.lblZoomsettingsAmplitudeFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsAmplitudeFrom.Location = new System.Drawing.Point(8, 14);
            this.lblZoomsettingsAmplitudeFrom.Name = "lblZoomsettingsAmplitudeFrom";
            this.lblZoomsettingsAmplitudeFrom.Size = new System.Drawing.Size(48, 24);
            this.lblZoomsettingsAmplitudeFrom.TabIndex = 3;
            this.lblZoomsettingsAmplitudeFrom.Text = "From";
            this.lblZoomsettingsAmplitudeFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbZoomsettingsAmplitudeFrom
            // 
            this.tbZoomsettingsAmplitudeFrom.Location = new System.Drawing.Point(56, 16);
            this.tbZoomsettingsAmplitudeFrom.Name = "tbZoomsettingsAmplitudeFrom";
            this.tbZoomsettingsAmplitudeFrom.Size = new System.Drawing.Size(56, 20);
            this.tbZoomsettingsAmplitudeFrom.TabIndex = 0;
            this.tbZoomsettingsAmplitudeFrom.Text = "From";
            // 
            // tbZoomsettingsAmplitudeTo
            // 
            this.tbZoomsettingsAmplitudeTo.Location = new System.Drawing.Point(56, 40);
            this.tbZoomsettingsAmplitudeTo.Name = "tbZoomsettingsAmplitudeTo";
            this.tbZoomsettingsAmplitudeTo.Size = new System.Drawing.Size(56, 20);
            this.tbZoomsettingsAmplitudeTo.TabIndex = 1;
            this.tbZoomsettingsAmplitudeTo.Text = "To";
            // 
            // gbZoomsettingsDistance
            // 
            this.gbZoomsettingsDistance.Controls.Add(this.lblZoomsettingsDistanceToUnit);
            this.gbZoomsettingsDistance.Controls.Add(this.lblZoomsettingsDistanceFromUnit);
            this.gbZoomsettingsDistance.Controls.Add(this.lblZoomsettingsDistanceTo);
            this.gbZoomsettingsDistance.Controls.Add(this.lblZoomsettingsDistanceFrom);
            this.gbZoomsettingsDistance.Controls.Add(this.tbZoomsettingsDistanceFrom);
            this.gbZoomsettingsDistance.Controls.Add(this.tbZoomsettingsDistanceTo);
            this.gbZoomsettingsDistance.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbZoomsettingsDistance.Location = new System.Drawing.Point(160, 24);
            this.gbZoomsettingsDistance.Name = "gbZoomsettingsDistance";
            this.gbZoomsettingsDistance.Size = new System.Drawing.Size(144, 72);
            this.gbZoomsettingsDistance.TabIndex = 1;
            this.gbZoomsettingsDistance.TabStop = false;
            this.gbZoomsettingsDistance.Text = "Distance";
            // 
            // lblZoomsettingsDistanceToUnit
            // 
            this.lblZoomsettingsDistanceToUnit.BackColor = System.Drawing.SystemColors.Control;
            this.lblZoomsettingsDistanceToUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsDistanceToUnit.Location = new System.Drawing.Point(112, 38);
            this.lblZoomsettingsDistanceToUnit.Name = "lblZoomsettingsDistanceToUnit";
            this.lblZoomsettingsDistanceToUnit.Size = new System.Drawing.Size(24, 24);
            this.lblZoomsettingsDistanceToUnit.TabIndex = 6;
            this.lblZoomsettingsDistanceToUnit.Text = "m";
            this.lblZoomsettingsDistanceToUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblZoomsettingsDistanceFromUnit
            // 
            this.lblZoomsettingsDistanceFromUnit.BackColor = System.Drawing.SystemColors.Control;
            this.lblZoomsettingsDistanceFromUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsDistanceFromUnit.Location = new System.Drawing.Point(112, 14);
            this.lblZoomsettingsDistanceFromUnit.Name = "lblZoomsettingsDistanceFromUnit";
            this.lblZoomsettingsDistanceFromUnit.Size = new System.Drawing.Size(24, 24);
            this.lblZoomsettingsDistanceFromUnit.TabIndex = 5;
            this.lblZoomsettingsDistanceFromUnit.Text = "m";
            this.lblZoomsettingsDistanceFromUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblZoomsettingsDistanceTo
            // 
            this.lblZoomsettingsDistanceTo.BackColor = System.Drawing.SystemColors.Control;
            this.lblZoomsettingsDistanceTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsDistanceTo.Location = new System.Drawing.Point(8, 38);
            this.lblZoomsettingsDistanceTo.Name = "lblZoomsettingsDistanceTo";
            this.lblZoomsettingsDistanceTo.Size = new System.Drawing.Size(48, 24);
            this.lblZoomsettingsDistanceTo.TabIndex = 2;
            this.lblZoomsettingsDistanceTo.Text = "To";
            this.lblZoomsettingsDistanceTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblZoomsettingsDistanceFrom
            // 
            this.lblZoomsettingsDistanceFrom.BackColor = System.Drawing.SystemColors.Control;
            this.lblZoomsettingsDistanceFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettingsDistanceFrom.Location = new System.Drawing.Point(8, 14);
            this.lblZoomsettingsDistanceFrom.Name = "lblZoomsettingsDistanceFrom";
            this.lblZoomsettingsDistanceFrom.Size = new System.Drawing.Size(48, 24);
            this.lblZoomsettingsDistanceFrom.TabIndex = 1;
            this.lblZoomsettingsDistanceFrom.Text = "From";
            this.lblZoomsettingsDistanceFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbZoomsettingsDistanceFrom
            // 
            this.tbZoomsettingsDistanceFrom.Location = new System.Drawing.Point(56, 16);
            this.tbZoomsettingsDistanceFrom.Name = "tbZoomsettingsDistanceFrom";
            this.tbZoomsettingsDistanceFrom.Size = new System.Drawing.Size(56, 20);
            this.tbZoomsettingsDistanceFrom.TabIndex = 0;
            this.tbZoomsettingsDistanceFrom.Text = "From";
            // 
            // tbZoomsettingsDistanceTo
            // 
            this.tbZoomsettingsDistanceTo.Location = new System.Drawing.Point(56, 40);
            this.tbZoomsettingsDistanceTo.Name = "tbZoomsettingsDistanceTo";
            this.tbZoomsettingsDistanceTo.Size = new System.Drawing.Size(56, 20);
            this.tbZoomsettingsDistanceTo.TabIndex = 1;
            this.tbZoomsettingsDistanceTo.Text = "To";
            // 
            // btZoomsettingsCancel
            // 
            this.btZoomsettingsCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btZoomsettingsCancel.Location = new System.Drawing.Point(232, 104);
            this.btZoomsettingsCancel.Name = "btZoomsettingsCancel";
            this.btZoomsettingsCancel.Size = new System.Drawing.Size(75, 20);
            this.btZoomsettingsCancel.TabIndex = 3;
            this.btZoomsettingsCancel.Text = "Abbruch";
            this.btZoomsettingsCancel.Click += new System.EventHandler(this.btZoomsettingsCancel_Click);
            // 
            // btZoomsettingsOK
            // 
            this.btZoomsettingsOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btZoomsettingsOK.Location = new System.Drawing.Point(144, 104);
            this.btZoomsettingsOK.Name = "btZoomsettingsOK";
            this.btZoomsettingsOK.Size = new System.Drawing.Size(75, 20);
            this.btZoomsettingsOK.TabIndex = 2;
            this.btZoomsettingsOK.Text = "OK";
            this.btZoomsettingsOK.Click += new System.EventHandler(this.btZoomsettingsOK_Click);
            // 
            // lblZoomsettings
            // 
            this.lblZoomsettings.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblZoomsettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblZoomsettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblZoomsettings.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblZoomsettings.Location = new System.Drawing.Point(0, 0);
            this.lblZoomsettings.Name = "lblZoomsettings";
            this.lblZoomsettings.Size = new System.Drawing.Size(310, 16);
            this.lblZoomsettings.TabIndex = 5;
            this.lblZoomsettings.Text = "ZoomSettings";
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Cursor = System.Windows.Forms.Cursors.NoMoveVert;
            this.vScrollBar1.Location = new System.Drawing.Point(10, 75);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(15, 435);
            this.vScrollBar1.TabIndex = 28;
            this.vScrollBar1.VisibleChanged += new System.EventHandler(this.scrollBars_VisibleChanged);
            this.vScrollBar1.MouseEnter += new System.EventHandler(this.scrollBars_MouseEnter);
            this.vScrollBar1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyUp);
            this.vScrollBar1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyDown);
            this.vScrollBar1.MouseLeave += new System.EventHandler(this.scrollBars_MouseLeave);
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Cursor = System.Windows.Forms.Cursors.NoMoveHoriz;
            this.hScrollBar1.Location = new System.Drawing.Point(55, 520);
            this.hScrollBar1.Maximum = 50;
            this.hScrollBar1.Minimum = 1;
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(620, 15);
            this.hScrollBar1.SmallChange = 0;
            this.hScrollBar1.TabIndex = 29;
            this.hScrollBar1.Value = 41;
            this.hScrollBar1.VisibleChanged += new System.EventHandler(this.scrollBars_VisibleChanged);
            this.hScrollBar1.MouseEnter += new System.EventHandler(this.scrollBars_MouseEnter);
            this.hScrollBar1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyUp);
            this.hScrollBar1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyDown);
            this.hScrollBar1.MouseLeave += new System.EventHandler(this.scrollBars_MouseLeave);
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // cbHold
            // 
            this.cbHold.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbHold.BackColor = System.Drawing.Color.White;
            this.cbHold.Location = new System.Drawing.Point(605, 538);
            this.cbHold.Name = "cbHold";
            this.cbHold.Size = new System.Drawing.Size(105, 28);
            this.cbHold.TabIndex = 38;
            this.cbHold.Text = "Kurven halten";
            this.cbHold.Click += new System.EventHandler(this.cbHold_Click);
            this.cbHold.KeyUp += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyUp);
            this.cbHold.KeyDown += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyDown);
            this.cbHold.CheckedChanged += new System.EventHandler(this.cbHold_CheckedChanged);
            // 
            // lblDatum
            // 
            this.lblDatum.BackColor = System.Drawing.Color.White;
            this.lblDatum.Location = new System.Drawing.Point(5, 5);
            this.lblDatum.Name = "lblDatum";
            this.lblDatum.Size = new System.Drawing.Size(85, 25);
            this.lblDatum.TabIndex = 48;
            this.lblDatum.Text = "lblDatum";
            this.lblDatum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // trackBarSelectShotNr
            // 
            this.trackBarSelectShotNr.AutoSize = false;
            this.trackBarSelectShotNr.LargeChange = 10;
            this.trackBarSelectShotNr.Location = new System.Drawing.Point(60, 35);
            this.trackBarSelectShotNr.Minimum = 1;
            this.trackBarSelectShotNr.Name = "trackBarSelectShotNr";
            this.trackBarSelectShotNr.Size = new System.Drawing.Size(610, 20);
            this.trackBarSelectShotNr.TabIndex = 50;
            this.trackBarSelectShotNr.Value = 1;
            this.trackBarSelectShotNr.VisibleChanged += new System.EventHandler(this.scrollBars_VisibleChanged);
            this.trackBarSelectShotNr.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBarSelectShotNr_MouseUp);
            this.trackBarSelectShotNr.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trackBarSelectShotNr_MouseMove);
            this.trackBarSelectShotNr.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackBarSelectShotNr_MouseDown);
            this.trackBarSelectShotNr.Scroll += new System.EventHandler(this.trackBarSelectShotNr_Scroll);
            // 
            // timerShowContextMenu
            // 
            this.timerShowContextMenu.Interval = 250;
            this.timerShowContextMenu.Tick += new System.EventHandler(this.timerShowContextMenu_Tick);
            // 
            // cmPanelBitmap
            // 
            this.cmPanelBitmap.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemZoomSettings,
            this.menuItemZoomIn,
            this.menuItemZoomOut,
            this.menuItemUnZoom,
            this.menuItem1,
            this.miFile,
            this.miLoadFromDevice,
            this.menuItem2,
            this.miCurve,
            this.miSpeed,
            this.miOptions,
            this.miTimeScroll,
            this.menuItem3,
            this.miFilePrint,
            this.miInfo});
            // 
            // menuItemZoomSettings
            // 
            this.menuItemZoomSettings.Index = 0;
            this.menuItemZoomSettings.Text = "Zoomeinstellungen";
            this.menuItemZoomSettings.Click += new System.EventHandler(this.menuItemZoomSettings_Click);
            // 
            // menuItemZoomIn
            // 
            this.menuItemZoomIn.Index = 1;
            this.menuItemZoomIn.Text = "Zoom +";
            this.menuItemZoomIn.Click += new System.EventHandler(this.btZoomIn_Click);
            // 
            // menuItemZoomOut
            // 
            this.menuItemZoomOut.Index = 2;
            this.menuItemZoomOut.Text = "Zoom -";
            this.menuItemZoomOut.Click += new System.EventHandler(this.btZoomOut_Click);
            // 
            // menuItemUnZoom
            // 
            this.menuItemUnZoom.Index = 3;
            this.menuItemUnZoom.Text = "Unzoom";
            this.menuItemUnZoom.Click += new System.EventHandler(this.bt100Percent_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 4;
            this.menuItem1.Text = "-";
            // 
            // miFile
            // 
            this.miFile.Index = 5;
            this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFileNew,
            this.miFileOpen,
            this.miFileSaveAs,
            this.menuItem5,
            this.miFileNote});
            this.miFile.Text = "Datei";
            // 
            // miFileNew
            // 
            this.miFileNew.Index = 0;
            this.miFileNew.Text = "Neu";
            this.miFileNew.Click += new System.EventHandler(this.miFileNew_Click);
            // 
            // miFileOpen
            // 
            this.miFileOpen.Index = 1;
            this.miFileOpen.Text = "Laden";
            this.miFileOpen.Click += new System.EventHandler(this.miFileOpen_Click);
            // 
            // miFileSaveAs
            // 
            this.miFileSaveAs.Index = 2;
            this.miFileSaveAs.Text = "Speichern unter";
            this.miFileSaveAs.Click += new System.EventHandler(this.miFileSaveAs_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 3;
            this.menuItem5.Text = "-";
            // 
            // miFileNote
            // 
            this.miFileNote.Index = 4;
            this.miFileNote.Text = "Notiz zur Aufzeichnung";
            this.miFileNote.Click += new System.EventHandler(this.miFileNote_Click);
            // 
            // miLoadFromDevice
            // 
            this.miLoadFromDevice.Index = 6;
            this.miLoadFromDevice.Text = "Aus dem Gerät laden";
            this.miLoadFromDevice.Visible = false;
            this.miLoadFromDevice.Click += new System.EventHandler(this.miLoadFromDevice_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 7;
            this.menuItem2.Text = "-";
            // 
            // miCurve
            // 
            this.miCurve.Index = 8;
            this.miCurve.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miEchoCurveAct,
            this.miDetectionCurveAct,
            this.miErrorCurveAct,
            this.miEchoCurveLog,
            this.miRawCurveAct,
            this.miOverfill,
            this.miRawCurveVolt,
            this.miBaselineVolt,
            this.miDifferenceBaselineVolt,
            this.miDetectionVolt,
            this.miSeparatorInit,
            this.miEchoCurveComparison});
            this.miCurve.Text = "Kurvenauswahl";
            // 
            // miEchoCurveAct
            // 
            this.miEchoCurveAct.Index = 0;
            this.miEchoCurveAct.Text = "Echokurve";
            this.miEchoCurveAct.Click += new System.EventHandler(this.miEchoCurveAct_Click);
            // 
            // miDetectionCurveAct
            // 
            this.miDetectionCurveAct.Index = 1;
            this.miDetectionCurveAct.Text = "Detektionskurve";
            this.miDetectionCurveAct.Click += new System.EventHandler(this.miDetectionCurveAct_Click);
            // 
            // miErrorCurveAct
            // 
            this.miErrorCurveAct.Index = 2;
            this.miErrorCurveAct.Text = "Störsignalausblendung";
            this.miErrorCurveAct.Click += new System.EventHandler(this.miErrorCurveAct_Click);
            // 
            // miEchoCurveLog
            // 
            this.miEchoCurveLog.Index = 3;
            this.miEchoCurveLog.Text = "Log. Echokurve";
            this.miEchoCurveLog.Click += new System.EventHandler(this.miEchoCurveLog_Click);
            // 
            // miRawCurveAct
            // 
            this.miRawCurveAct.Index = 4;
            this.miRawCurveAct.Text = "Rohwertkurve";
            this.miRawCurveAct.Click += new System.EventHandler(this.miRawCurveAct_Click);
            // 
            // miOverfill
            // 
            this.miOverfill.Index = 5;
            this.miOverfill.Text = "Überfüllsicherheit";
            this.miOverfill.Click += new System.EventHandler(this.miOverfill_Click);
            // 
            // miRawCurveVolt
            // 
            this.miRawCurveVolt.Index = 6;
            this.miRawCurveVolt.Text = "Echokurve";
            this.miRawCurveVolt.Click += new System.EventHandler(this.miRawCurveVolt_Click);
            // 
            // miBaselineVolt
            // 
            this.miBaselineVolt.Index = 7;
            this.miBaselineVolt.Text = "Basislinie";
            this.miBaselineVolt.Click += new System.EventHandler(this.miBaseline_Click);
            // 
            // miDifferenceBaselineVolt
            // 
            this.miDifferenceBaselineVolt.Index = 8;
            this.miDifferenceBaselineVolt.Text = "Basislinie (dif)";
            this.miDifferenceBaselineVolt.Click += new System.EventHandler(this.miDifferenceBaseline_Click);
            // 
            // miDetectionVolt
            // 
            this.miDetectionVolt.Index = 9;
            this.miDetectionVolt.Text = "Detektionskurve";
            this.miDetectionVolt.Click += new System.EventHandler(this.miDetectionVolt_Click);
            // 
            // miSeparatorInit
            // 
            this.miSeparatorInit.Index = 10;
            this.miSeparatorInit.Text = "-";
            this.miSeparatorInit.Visible = false;
            // 
            // miEchoCurveComparison
            // 
            this.miEchoCurveComparison.Index = 11;
            this.miEchoCurveComparison.Text = "Echokurve der Inbetriebnahme";
            this.miEchoCurveComparison.Visible = false;
            this.miEchoCurveComparison.Click += new System.EventHandler(this.miEchoCurveComparison_Click);
            // 
            // miSpeed
            // 
            this.miSpeed.Index = 9;
            this.miSpeed.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miSpeedSlow,
            this.miSpeedMedium,
            this.miSpeedFast});
            this.miSpeed.Text = "Abspielgeschwindigkeit";
            // 
            // miSpeedSlow
            // 
            this.miSpeedSlow.Index = 0;
            this.miSpeedSlow.RadioCheck = true;
            this.miSpeedSlow.Text = "Langsam";
            this.miSpeedSlow.Click += new System.EventHandler(this.miSpeedSlow_Click);
            // 
            // miSpeedMedium
            // 
            this.miSpeedMedium.Index = 1;
            this.miSpeedMedium.RadioCheck = true;
            this.miSpeedMedium.Text = "Mittel";
            this.miSpeedMedium.Click += new System.EventHandler(this.miSpeedMedium_Click);
            // 
            // miSpeedFast
            // 
            this.miSpeedFast.Checked = true;
            this.miSpeedFast.Index = 2;
            this.miSpeedFast.RadioCheck = true;
            this.miSpeedFast.Text = "Schnell";
            this.miSpeedFast.Click += new System.EventHandler(this.miSpeedFast_Click);
            // 
            // miOptions
            // 
            this.miOptions.Index = 10;
            this.miOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miOptionsHighres,
            this.miOptionsEchodata,
            this.miOptionsExtended,
            this.miUnit,
            this.miOptionsLegende,
            this.miSplitterFocus,
            this.miFocusArea});
            this.miOptions.Text = "Darsteloptionen";
            // 
            // miOptionsHighres
            // 
            this.miOptionsHighres.Index = 0;
            this.miOptionsHighres.Text = "Hochauflösend";
            this.miOptionsHighres.Click += new System.EventHandler(this.miOptionsHighres_Click);
            // 
            // miOptionsEchodata
            // 
            this.miOptionsEchodata.Checked = true;
            this.miOptionsEchodata.Index = 1;
            this.miOptionsEchodata.Text = "Echodaten";
            this.miOptionsEchodata.Click += new System.EventHandler(this.miOptionsEchodata_Click);
            // 
            // miOptionsExtended
            // 
            this.miOptionsExtended.Index = 2;
            this.miOptionsExtended.Text = "Erweitertet Darstellungsberiech";
            this.miOptionsExtended.Click += new System.EventHandler(this.miOptionsExtended_Click);
            // 
            // miUnit
            // 
            this.miUnit.Index = 3;
            this.miUnit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miUnitM,
            this.miUnitFt});
            this.miUnit.Text = "Längeneinheit";
            this.miUnit.Visible = false;
            // 
            // miUnitM
            // 
            this.miUnitM.Checked = true;
            this.miUnitM.Index = 0;
            this.miUnitM.RadioCheck = true;
            this.miUnitM.Text = "m";
            this.miUnitM.Click += new System.EventHandler(this.miUnitM_Click);
            // 
            // miUnitFt
            // 
            this.miUnitFt.Index = 1;
            this.miUnitFt.RadioCheck = true;
            this.miUnitFt.Text = "ft";
            this.miUnitFt.Click += new System.EventHandler(this.miUnitFt_Click);
            // 
            // miOptionsLegende
            // 
            this.miOptionsLegende.Checked = true;
            this.miOptionsLegende.Index = 4;
            this.miOptionsLegende.Text = "Legende";
            this.miOptionsLegende.Click += new System.EventHandler(this.miOptionsLegende_Click);
            // 
            // miSplitterFocus
            // 
            this.miSplitterFocus.Index = 5;
            this.miSplitterFocus.Text = "-";
            // 
            // miFocusArea
            // 
            this.miFocusArea.Index = 6;
            this.miFocusArea.Text = "Fokusierbereich";
            this.miFocusArea.Click += new System.EventHandler(this.miFocusArea_Click);
            // 
            // miTimeScroll
            // 
            this.miTimeScroll.Index = 11;
            this.miTimeScroll.Text = "Scrollfunktion";
            this.miTimeScroll.Click += new System.EventHandler(this.miTimeScroll_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 12;
            this.menuItem3.Text = "-";
            // 
            // miFilePrint
            // 
            this.miFilePrint.Index = 13;
            this.miFilePrint.Text = "Ausschnitt Drucken";
            this.miFilePrint.Click += new System.EventHandler(this.miFilePrint_Click);
            // 
            // miInfo
            // 
            this.miInfo.Index = 14;
            this.miInfo.Text = "Info";
            this.miInfo.Click += new System.EventHandler(this.miInfo_Click);
            // 
            // timerPlay
            // 
            this.timerPlay.Tick += new System.EventHandler(this.timerPlay_Tick);
            // 
            // panelPlayRecordStop
            // 
            this.panelPlayRecordStop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelPlayRecordStop.BackgroundImage")));
            this.panelPlayRecordStop.Controls.Add(this.btRecord2);
            this.panelPlayRecordStop.Controls.Add(this.btStop2);
            this.panelPlayRecordStop.Controls.Add(this.btPlay2);
            this.panelPlayRecordStop.Location = new System.Drawing.Point(395, 5);
            this.panelPlayRecordStop.Name = "panelPlayRecordStop";
            this.panelPlayRecordStop.Size = new System.Drawing.Size(61, 21);
            this.panelPlayRecordStop.TabIndex = 51;
            // 
            // btRecord2
            // 
            this.btRecord2.BackColor = System.Drawing.Color.Transparent;
            this.btRecord2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btRecord2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btRecord2.ForeColor = System.Drawing.Color.Transparent;
            this.btRecord2.Image = ((System.Drawing.Image)(resources.GetObject("btRecord2.Image")));
            this.btRecord2.Location = new System.Drawing.Point(21, 1);
            this.btRecord2.Name = "btRecord2";
            this.btRecord2.Size = new System.Drawing.Size(18, 18);
            this.btRecord2.TabIndex = 14;
            this.btRecord2.Click += new System.EventHandler(this.btRecord2_Click);
            this.btRecord2.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btRecord2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btRecord2.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btStop2
            // 
            this.btStop2.BackColor = System.Drawing.Color.Transparent;
            this.btStop2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btStop2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btStop2.ForeColor = System.Drawing.Color.Transparent;
            this.btStop2.Image = ((System.Drawing.Image)(resources.GetObject("btStop2.Image")));
            this.btStop2.Location = new System.Drawing.Point(41, 1);
            this.btStop2.Name = "btStop2";
            this.btStop2.Size = new System.Drawing.Size(18, 18);
            this.btStop2.TabIndex = 13;
            this.btStop2.Click += new System.EventHandler(this.btStop_Click);
            this.btStop2.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btStop2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btStop2.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // btPlay2
            // 
            this.btPlay2.BackColor = System.Drawing.Color.Transparent;
            this.btPlay2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPlay2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btPlay2.ForeColor = System.Drawing.Color.Transparent;
            this.btPlay2.Image = ((System.Drawing.Image)(resources.GetObject("btPlay2.Image")));
            this.btPlay2.Location = new System.Drawing.Point(1, 1);
            this.btPlay2.Name = "btPlay2";
            this.btPlay2.Size = new System.Drawing.Size(18, 18);
            this.btPlay2.TabIndex = 12;
            this.btPlay2.Click += new System.EventHandler(this.btPlay_Click);
            this.btPlay2.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btPlay2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btPlay2.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // timerNoDblClick
            // 
            this.timerNoDblClick.Interval = 250;
            this.timerNoDblClick.Tick += new System.EventHandler(this.timerNoDblClick_Tick);
            // 
            // panelY
            // 
            this.panelY.BackColor = System.Drawing.Color.White;
            this.panelY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelY.Location = new System.Drawing.Point(25, 85);
            this.panelY.Name = "panelY";
            this.panelY.Size = new System.Drawing.Size(40, 415);
            this.panelY.TabIndex = 31;
            this.panelY.Paint += new System.Windows.Forms.PaintEventHandler(this.panelY_Paint);
            // 
            // lblToolTip
            // 
            this.lblToolTip.AutoSize = true;
            this.lblToolTip.BackColor = System.Drawing.SystemColors.Control;
            this.lblToolTip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblToolTip.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblToolTip.Location = new System.Drawing.Point(590, 10);
            this.lblToolTip.Name = "lblToolTip";
            this.lblToolTip.Size = new System.Drawing.Size(56, 19);
            this.lblToolTip.TabIndex = 52;
            this.lblToolTip.Text = "lblToolTip";
            this.lblToolTip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblToolTip.Visible = false;
            // 
            // timerToolTip
            // 
            this.timerToolTip.Tick += new System.EventHandler(this.timerToolTip_Tick);
            // 
            // buttonKeyControls
            // 
            this.buttonKeyControls.BackColor = System.Drawing.SystemColors.Highlight;
            this.buttonKeyControls.Location = new System.Drawing.Point(75, 95);
            this.buttonKeyControls.Name = "buttonKeyControls";
            this.buttonKeyControls.Size = new System.Drawing.Size(35, 10);
            this.buttonKeyControls.TabIndex = 79;
            this.buttonKeyControls.Text = "button1";
            this.buttonKeyControls.KeyUp += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyUp);
            this.buttonKeyControls.KeyDown += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyDown);
            // 
            // panelBtLoad
            // 
            this.panelBtLoad.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelBtLoad.BackgroundImage")));
            this.panelBtLoad.Controls.Add(this.btLoadFromDevice);
            this.panelBtLoad.Location = new System.Drawing.Point(520, 5);
            this.panelBtLoad.Name = "panelBtLoad";
            this.panelBtLoad.Size = new System.Drawing.Size(21, 21);
            this.panelBtLoad.TabIndex = 80;
            this.panelBtLoad.Visible = false;
            // 
            // btLoadFromDevice
            // 
            this.btLoadFromDevice.BackColor = System.Drawing.Color.Transparent;
            this.btLoadFromDevice.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btLoadFromDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btLoadFromDevice.ForeColor = System.Drawing.Color.Transparent;
            this.btLoadFromDevice.Image = ((System.Drawing.Image)(resources.GetObject("btLoadFromDevice.Image")));
            this.btLoadFromDevice.Location = new System.Drawing.Point(1, 1);
            this.btLoadFromDevice.Name = "btLoadFromDevice";
            this.btLoadFromDevice.Size = new System.Drawing.Size(18, 18);
            this.btLoadFromDevice.TabIndex = 80;
            this.btLoadFromDevice.Click += new System.EventHandler(this.miLoadFromDevice_Click);
            this.btLoadFromDevice.MouseHover += new System.EventHandler(this.bt_MouseHover);
            this.btLoadFromDevice.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bt_MouseMove);
            this.btLoadFromDevice.MouseLeave += new System.EventHandler(this.bt_MouseLeave);
            // 
            // CurveView
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelBtLoad);
            this.Controls.Add(this.panelNote);
            this.Controls.Add(this.panelZoomsettings);
            this.Controls.Add(this.panelInfo);
            this.Controls.Add(this.lblToolTip);
            this.Controls.Add(this.cbHold);
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.trackBarSelectShotNr);
            this.Controls.Add(this.labelY2);
            this.Controls.Add(this.labelX);
            this.Controls.Add(this.labelY);
            this.Controls.Add(this.panelX);
            this.Controls.Add(this.panelPlayStop);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelDist);
            this.Controls.Add(this.panelY2);
            this.Controls.Add(this.panelBitmap);
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.lblDatum);
            this.Controls.Add(this.panelPlayRecordStop);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.panelY);
            this.Controls.Add(this.buttonKeyControls);
            this.Name = "CurveView";
            this.Size = new System.Drawing.Size(710, 570);
            this.VisibleChanged += new System.EventHandler(this.CurveView_VisibleChanged);
            this.Resize += new System.EventHandler(this.CurveView_Resize);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.controlsPanelBitmap_KeyDown);
            this.panelPlayStop.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelNote.ResumeLayout(false);
            this.panelInfo.ResumeLayout(false);
            this.panelZoomsettings.ResumeLayout(false);
            this.gbZoomsettingsAmplitude.ResumeLayout(false);
            this.gbZoomsettingsDistance.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSelectShotNr)).EndInit();
            this.panelPlayRecordStop.ResumeLayout(false);
            this.panelBtLoad.ResumeLayout(false);
            this.ResumeLayout(false);
        }
	}
}
