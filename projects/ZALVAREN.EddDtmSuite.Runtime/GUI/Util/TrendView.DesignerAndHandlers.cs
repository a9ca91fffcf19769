/*
 * Shows up to two curves of a trend manager's recorded data over a time window that can be zoomed
 * and scrolled. The *Pic fields hold the full recorded range and the *Show fields the visible
 * part. Zoom, scroll and curve selection change the Show fields and then call redraw, which
 * rebuilds the curve bitmap, the three axis bitmaps and the scroll bar position. The curve numbers
 * iCurve1Nr and iCurve2Nr are read from the manager's viewer settings and written back to them.
 * InitializeTrendData must run before any handler that uses trendManager.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;

	/// <summary>
	/// The controls of the trend view, their handlers and the drawing of curves and axes: the
	/// curves of the shown time span (dStartXShow..dEndXShow) go to panelBitmap, the axes to
	/// panelX, panelY and panelY2.
	/// </summary>
	public partial class TrendView
	{
		public TrendView()
		{
			InitializeComponent();
			curveViewer = new TrendCurveViewer();
			// A negative curve number means that no curve is selected: no menu entry is checked
			// and the mouse readout leaves that value empty until the manager's settings arrive.
			iCurve1Nr = iCurve2Nr = -100;
			// The value is in days because the time axis uses OLE automation dates (see ToOADate
			// in panelBitmap_MouseDown); btZoomIn_Click uses it as the smallest span allowed.
			d10Seconds = TimeSpan.FromSeconds(10).TotalDays;
			fnt = new Font(FontFamily.GenericSansSerif, 8f);
			barCol = Color.SteelBlue;
			textCol = Color.Black;
			bNewData = true;
		}

		/// <summary>
		/// Shows the trend of a manager with the DTM's data; the curve selection is taken from the
		/// manager's viewer settings.
		/// </summary>
		public void InitializeTrendData(TrendManagerBase trendManager, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData,
			ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList, DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
		{
			this.trendManager = trendManager;
			this.devData = devData;
			this.parList = parList;
			this.context = context;
			this.dictionary = dictionary;
			func = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			arg = new DtmMethodArgument(devData, context, dictionary, 0, parList);
			// The manager's type picks the mode: a DeviceTrendManager shows the load button, and
			// any other manager shows the record and stop buttons.
			mode = trendManager is DeviceTrendManager ? TrendViewMode.DeviceTrend : TrendViewMode.DtmTrend;
			iCurve1Nr = trendManager.SettingsOfViewer.Curve1Nr;
			iCurve2Nr = trendManager.SettingsOfViewer.Curve2Nr;
			panelRecordStop.Visible = mode == TrendViewMode.DtmTrend;
			panelBtLoad.Visible = mode == TrendViewMode.DeviceTrend;
			bNewData = true;

			TrendData trendData;
			trendManager.GetTrendCurve(out trendData);
			NewTrendData(trendData);
			showRecordState();
		}

		/// <summary> Percent of a running device trend upload; the bar is hidden at 0 and 100 </summary>
		public int Progress
		{
			get { return progress; }
			set
			{
				progress = value;
				panelProgress.Visible = value > 0 && value < 100;
				// Invalidate makes panelProgress_Paint draw the bar again at the new percent.
				panelProgress.Invalidate();
			}
		}

		/// <summary> Name of the shown trend file </summary>
		public string Filename
		{
			get { return lblFile.Text; }
			set { lblFile.Text = value; }
		}

		#region drawing

		private void getBitmap()
		{
			curveViewer.Curve1Nr = iCurve1Nr;
			curveViewer.Curve2Nr = iCurve2Nr;
			// Each call creates a new bitmap, so the previous one is disposed to free its GDI
			// handle.
			if (bmpCurves != null)
				bmpCurves.Dispose();
			bmpCurves = curveViewer.DrawCurves(panelBitmap.ClientSize, dStartXShow, dEndXShow, dStartYShow, dEndYShow, dStartY2Show, dEndY2Show);
			panelBitmap.BackgroundImage = bmpCurves;
			panelBitmap.Invalidate();
		}

		private void getAxies()
		{
			if (bmpX != null)
				bmpX.Dispose();
			if (bmpY != null)
				bmpY.Dispose();
			if (bmpY2 != null)
				bmpY2.Dispose();
			// The time axis takes its width from panelBitmap rather than panelX, so the ticks line
			// up with the curves; the second argument is 0 for the time axis and 1 or 2 for the
			// left or right value axis.
			bmpX = curveViewer.DrawAxis(new Size(panelBitmap.ClientSize.Width, panelX.ClientSize.Height), 0, dStartXShow, dEndXShow);
			bmpY = curveViewer.DrawAxis(panelY.ClientSize, 1, dStartYShow, dEndYShow);
			bmpY2 = curveViewer.DrawAxis(panelY2.ClientSize, 2, dStartY2Show, dEndY2Show);
			panelX.BackgroundImage = bmpX;
			panelY.BackgroundImage = bmpY;
			panelY2.BackgroundImage = bmpY2;
		}

		private void redraw()
		{
			// Nothing is drawn until bTrenWithData is set.
			if (!bTrenWithData)
				return;
			getBitmap();
			getAxies();
			updateScrollBar();
		}

		/// <summary> The scroll bar stands where the shown span lies within the recorded span </summary>
		private void updateScrollBar()
		{
			// Example: a recorded span of 10 days with 2 shown leaves 8 free; with Maximum 100 and
			// the default LargeChange of 10 there are 91 positions, so a start 4 days in puts the
			// bar at 4/8*91 = 45.
			double free = (dEndXPic - dStartXPic) - (dEndXShow - dStartXShow);
			hScrollBar1.Enabled = free > 0;
			if (free > 0)
				hScrollBar1.Value = Math.Max(0, Math.Min(hScrollBar1.Maximum - hScrollBar1.LargeChange + 1,
					(int)((dStartXShow - dStartXPic) / free * (hScrollBar1.Maximum - hScrollBar1.LargeChange + 1))));
		}

		#endregion

		#region menus

		/// <summary> Fills the curve menus with the user-visible curves and marks the selected ones </summary>
		private void rebuildCurveMenu()
		{
			bInitCurveMenu = true;
			miCurve1.MenuItems.Clear();
			miCurve2.MenuItems.Clear();
			TrendData trendData;
			trendManager.GetTrendCurve(out trendData);
			// If trendData is null the menus stay empty. Hidden curves are skipped, but k keeps
			// counting, so a tag always equals the curve number.
			for (int k = 0; trendData != null && k < trendData.GetCurveCount(); k++)
			{
				if (!curveViewer.CurveVisible(k))
					continue;
				string text = dictionary.Text(trendData.GetName(k));
				MenuItem item1 = new MenuItem(text, new EventHandler(miCurveSelect_Click));
				item1.Tag = k;
				item1.Checked = k == iCurve1Nr;
				miCurve1.MenuItems.Add(item1);
				MenuItem item2 = new MenuItem(text, new EventHandler(miCurveSelect_Click));
				// The right axis uses negative tags: curve 0 gets -1 and curve 3 gets -4, and
				// miCurveSelect_Click turns them back with -1-tag.
				item2.Tag = -1 - k;
				item2.Checked = k == iCurve2Nr;
				miCurve2.MenuItems.Add(item2);
				if (k == iCurve1Nr)
					labelY.Text = text + " [" + trendData.GetUnitString(k) + "]";
				if (k == iCurve2Nr)
					labelY2.Text = text + " [" + trendData.GetUnitString(k) + "]";
			}
			// The viewer gets the selection here, so the next DrawCurves uses it.
			curveViewer.Curve1Nr = iCurve1Nr;
			curveViewer.Curve2Nr = iCurve2Nr;
		}

		/// <summary>
		/// File, print and info entries need data; new, save and print are offered only with a licence.
		/// </summary>
		private void ShowContextMenuWithData(bool bWithData)
		{
			bool bLicence = context != null && context.DtmLicence == 1;
			miFileNew.Visible = bWithData && bLicence;
			miFileSave.Visible = bWithData && bLicence;
			miPrint.Visible = bWithData && bLicence;
			miInfo.Visible = bWithData;
			miCurve1.Visible = bWithData;
			// The right-axis menu also needs bCurveOnY2.
			miCurve2.Visible = bWithData && bCurveOnY2;
			miZoomIn.Visible = bWithData;
			miZoomOut.Visible = bWithData;
			miUnzoom.Visible = bWithData;
			miLoadFromDevice.Visible = mode == TrendViewMode.DeviceTrend;
		}

		/// <summary> The curve selection goes to the manager, so a reopened view shows the same curves </summary>
		private void SetSettingsToManager()
		{
			if (trendManager == null)
				return;
			trendManager.SettingsOfViewer.Curve1Nr = iCurve1Nr;
			trendManager.SettingsOfViewer.Curve2Nr = iCurve2Nr;
		}

		private void showRecordState()
		{
			// A device trend manager never records, so in that mode Record stays enabled and Stop
			// disabled.
			bool recording = trendManager is DtmTrendManager && (trendManager as DtmTrendManager).RecordOn;
			btRecord.Enabled = !recording;
			btStop.Enabled = recording;
		}

		#endregion

		#region handlers

		private void TrendView_Resize(object sender, EventArgs e)
		{
			redraw();
		}

		private void btZoomIn_Click(object sender, EventArgs e)
		{
			// Zooming in keeps the centre and halves the span. Example: 40 s becomes 20 s, but a
			// 15 s span would become 7.5 s, which is under 10 s, so the click is ignored.
			double quarter = (dEndXShow - dStartXShow) / 4.0;
			if (quarter * 2.0 < d10Seconds)
				return;
			dStartXShow += quarter;
			dEndXShow -= quarter;
			redraw();
		}

		private void btZoomOut_Click(object sender, EventArgs e)
		{
			// Zooming out doubles the span around the centre, cut to the recorded range. Example:
			// 2 days shown inside 10 recorded becomes 4, unless one edge hits the recorded limit.
			double half = (dEndXShow - dStartXShow) / 2.0;
			dStartXShow = Math.Max(dStartXPic, dStartXShow - half);
			dEndXShow = Math.Min(dEndXPic, dEndXShow + half);
			redraw();
		}

		private void bt100Percent_Click(object sender, EventArgs e)
		{
			dStartXShow = dStartXPic;
			dEndXShow = dEndXPic;
			dStartYShow = dStartYPic;
			dEndYShow = dEndYPic;
			dStartY2Show = dStartY2Pic;
			dEndY2Show = dEndY2Pic;
			redraw();
		}

		private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
		{
			double span = dEndXShow - dStartXShow;
			double free = (dEndXPic - dStartXPic) - span;
			if (free <= 0)
				return;
			// This is the inverse of updateScrollBar: NewValue 45 of 91 positions with 8 days free
			// gives a start about 3.96 days in. The bar is already at that position, so only the
			// bitmaps are redrawn.
			dStartXShow = dStartXPic + free * e.NewValue / (hScrollBar1.Maximum - hScrollBar1.LargeChange + 1);
			dEndXShow = dStartXShow + span;
			getBitmap();
			getAxies();
		}

		private void btRecord_Click(object sender, EventArgs e)
		{
			// The cast only works for a DtmTrendManager; these buttons are visible only in
			// DtmTrend mode.
			bStartRecord = true;
			(trendManager as DtmTrendManager).RecordOn = true;
			showRecordState();
		}

		private void btStop_Click(object sender, EventArgs e)
		{
			(trendManager as DtmTrendManager).RecordOn = false;
			showRecordState();
		}

		private void miFileNew_Click(object sender, EventArgs e)
		{
			// An empty string from the manager means there is nothing new to show; any other
			// result reloads the view.
			if (trendManager.NewFile() != "")
				showFileOfManager();
		}

		private void miFileLoad_Click(object sender, EventArgs e)
		{
			if (trendManager.OpenFile() != "")
				showFileOfManager();
		}

		private void miFileSave_Click(object sender, EventArgs e)
		{
			// The label shows the manager's file name rather than the returned string.
			string file = trendManager.SaveFileAs();
			if (file != "")
				Filename = trendManager.GetFilename();
		}

		private void showFileOfManager()
		{
			// The data is flagged as new before it is handed over, as InitializeTrendData does;
			// subscribers hear about it after the view has been refilled.
			bNewData = true;
			TrendData trendData;
			trendManager.GetTrendCurve(out trendData);
			NewTrendData(trendData);
			if (onNewFileLoaded != null)
				onNewFileLoaded();
		}

		private void miPrint_Click(object sender, EventArgs e)
		{
			// Printing, like loading from the device, is left to the subscribers of the event;
			// without one the click does nothing.
			if (onPrintDocument != null)
				onPrintDocument();
		}

		private void miInfo_Click(object sender, EventArgs e)
		{
			panelNote.Visible = true;
			// BringToFront puts the note on top of the curve panel.
			panelNote.BringToFront();
		}

		private void btInfoOK_Click(object sender, EventArgs e)
		{
			panelNote.Visible = false;
		}

		private void btLoadFromDevice_Click(object sender, EventArgs e)
		{
			if (onGetTrendFromDevice != null)
				onGetTrendFromDevice();
		}

		/// <summary> Tag k selects curve k for the left axis, -1-k for the right one </summary>
		private void miCurveSelect_Click(object sender, EventArgs e)
		{
			int tag = (int)(sender as MenuItem).Tag;
			if (tag >= 0)
			{
				iCurve1Nr = tag;
				// A new curve resets its axis to that curve's full min..max in both Pic and Show,
				// so 1:1 returns to this range.
				dStartYShow = dStartYPic = curveViewer.daMinValue[tag];
				dEndYShow = dEndYPic = curveViewer.daMaxValue[tag];
			}
			else
			{
				iCurve2Nr = -1 - tag;
				dStartY2Show = dStartY2Pic = curveViewer.daMinValue[iCurve2Nr];
				dEndY2Show = dEndY2Pic = curveViewer.daMaxValue[iCurve2Nr];
			}
			// The rebuild moves the check marks and the axis labels to the new curve; the flag it
			// raises is cleared right after.
			rebuildCurveMenu();
			bInitCurveMenu = false;
			SetSettingsToManager();
			redraw();
		}

		/// <summary> Shows time and values of the point under the mouse </summary>
		private void panelBitmap_MouseDown(object sender, MouseEventArgs e)
		{
			TrendData trendData;
			trendManager.GetTrendCurve(out trendData);
			if (trendData == null || trendData.GetLength() == 0)
				return;
			// A pixel maps linearly to a date: with a width of 501, x = 250 is the middle of the
			// shown span. Max(1, ...) avoids dividing by zero when the panel is 0 or 1 pixel wide.
			double date = dStartXShow + (dEndXShow - dStartXShow) * e.X / Math.Max(1, panelBitmap.ClientSize.Width - 1);
			int index = 0;
			// This linear search finds the sample nearest in time; on a tie the earlier index is
			// kept.
			for (int i = 0; i < trendData.GetLength(); i++)
				if (Math.Abs(trendData.GetXVal(i).ToOADate() - date) < Math.Abs(trendData.GetXVal(index).ToOADate() - date))
					index = i;
			DateTime time = trendData.GetXVal(index);
			lblSelDate.Text = time.ToShortDateString();
			lblSelTime.Text = time.ToLongTimeString();
			lblSelYVal.Text = iCurve1Nr >= 0 ? trendData.GetCurveVal(iCurve1Nr, index).ToString() : "";
			lblSelY2Val.Text = iCurve2Nr >= 0 ? trendData.GetCurveVal(iCurve2Nr, index).ToString() : "";
		}

		private void panelProgress_Paint(object sender, PaintEventArgs e)
		{
			Rectangle r = panelProgress.ClientRectangle;
			// The bar's width uses integer math: 37 % of 200 pixels gives 74 pixels.
			using (Brush bar = new SolidBrush(barCol))
				e.Graphics.FillRectangle(bar, 0, 0, r.Width * progress / 100, r.Height);
			using (Brush text = new SolidBrush(textCol))
				e.Graphics.DrawString(progress.ToString() + " %", fnt, text, r.Width / 2 - 10, 2);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Labels are always 16 pixels high and are added to their parent here.
		/// </summary>
		private Label newLabel(Control parent, string name, int x, int y, int width)
		{
			Label label = new Label();
			label.Name = name;
			label.Location = new Point(x, y);
			label.Size = new Size(width, 16);
			parent.Controls.Add(label);
			return label;
		}

		/// <summary>
		/// Buttons are 24 by 24 pixels, sit at y = 2 in their parent and get their click handler
		/// attached.
		/// </summary>
		private Button newButton(Control parent, string name, string text, int x, EventHandler click)
		{
			Button button = new Button();
			button.Name = name;
			button.Text = text;
			button.Location = new Point(x, 2);
			button.Size = new Size(24, 24);
			button.Click += click;
			parent.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// The controls are built in code. The Fill panel is added first, so it gets whatever space
		/// the docked edges leave. panelNote is not docked and is kept in front.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();
			// 
			// curve area, axes and scroll bars
			// 
			this.panelBitmap = new PanelDb();
			this.panelBitmap.Name = "panelBitmap";
			this.panelBitmap.Dock = DockStyle.Fill;
			this.panelBitmap.BackColor = Color.White;
			this.panelBitmap.BackgroundImageLayout = ImageLayout.None;
			this.panelBitmap.MouseDown += new MouseEventHandler(this.panelBitmap_MouseDown);
			this.panelX = new PanelDb();
			this.panelX.Name = "panelX";
			this.panelX.Dock = DockStyle.Bottom;
			this.panelX.Height = 20;
			this.hScrollBar1 = new HScrollBar();
			this.hScrollBar1.Name = "hScrollBar1";
			this.hScrollBar1.Dock = DockStyle.Bottom;
			this.hScrollBar1.Maximum = 100;
			this.hScrollBar1.Scroll += new ScrollEventHandler(this.hScrollBar1_Scroll);
			this.panelY = new PanelDb();
			this.panelY.Name = "panelY";
			this.panelY.Dock = DockStyle.Left;
			this.panelY.Width = 60;
			this.panelY2 = new PanelDb();
			this.panelY2.Name = "panelY2";
			this.panelY2.Dock = DockStyle.Right;
			this.panelY2.Width = 60;
			this.panelY2.Visible = false;
			this.vScrollBar1 = new VScrollBar();
			this.vScrollBar1.Visible = false;
			this.vScrollBar2 = new VScrollBar();
			this.vScrollBar2.Visible = false;
			this.labelY = newLabel(this.panelY, "labelY", 0, 0, 60);
			this.labelY2 = newLabel(this.panelY2, "labelY2", 0, 0, 60);
			this.labelY2.Visible = false;
			// 
			// tool strip: zoom, recording, loading, date and file
			// 
			this.panelStd = new Panel();
			this.panelStd.Name = "panelStd";
			this.panelStd.Dock = DockStyle.Top;
			this.panelStd.Height = 28;
			this.btZoomIn = newButton(this.panelStd, "btZoomIn", "+", 2, new EventHandler(this.btZoomIn_Click));
			this.btZoomOut = newButton(this.panelStd, "btZoomOut", "-", 28, new EventHandler(this.btZoomOut_Click));
			this.bt100Percent = newButton(this.panelStd, "bt100Percent", "1:1", 54, new EventHandler(this.bt100Percent_Click));
			this.panelRecordStop = new Panel();
			this.panelRecordStop.Name = "panelRecordStop";
			this.panelRecordStop.SetBounds(84, 0, 56, 28);
			this.panelStd.Controls.Add(this.panelRecordStop);
			this.btRecord = newButton(this.panelRecordStop, "btRecord", "\u25CF", 2, new EventHandler(this.btRecord_Click));
			this.btStop = newButton(this.panelRecordStop, "btStop", "\u25A0", 28, new EventHandler(this.btStop_Click));
			this.panelBtLoad = new Panel();
			this.panelBtLoad.Name = "panelBtLoad";
			this.panelBtLoad.SetBounds(84, 0, 30, 28);
			this.panelBtLoad.Visible = false;
			this.panelStd.Controls.Add(this.panelBtLoad);
			this.btLoadFromDevice = newButton(this.panelBtLoad, "btLoadFromDevice", "\u21E9", 2, new EventHandler(this.btLoadFromDevice_Click));
			this.lblDatum = newLabel(this.panelStd, "lblDatum", 150, 6, 130);
			this.lblFile = newLabel(this.panelStd, "lblFile", 285, 6, 160);
			this.lblSelDate = newLabel(this.panelStd, "lblSelDate", 450, 6, 70);
			this.lblSelTime = newLabel(this.panelStd, "lblSelTime", 520, 6, 60);
			this.lblSelYVal = newLabel(this.panelStd, "lblSelYVal", 580, 6, 60);
			this.lblSelY2Val = newLabel(this.panelStd, "lblSelY2Val", 640, 6, 60);
			this.panelProgress = new Panel();
			this.panelProgress.Name = "panelProgress";
			this.panelProgress.SetBounds(150, 4, 200, 20);
			this.panelProgress.BorderStyle = BorderStyle.FixedSingle;
			this.panelProgress.Visible = false;
			this.panelProgress.Paint += new PaintEventHandler(this.panelProgress_Paint);
			this.panelStd.Controls.Add(this.panelProgress);
			this.panelProgress.BringToFront();
			// 
			// info panel
			// 
			this.panelNote = new Panel();
			this.panelNote.Name = "panelNote";
			this.panelNote.BorderStyle = BorderStyle.FixedSingle;
			this.panelNote.BackColor = SystemColors.Info;
			this.panelNote.SetBounds(70, 65, 420, 300);
			this.panelNote.Visible = false;
			this.lblInfoDevName = newLabel(this.panelNote, "lblInfoDevName", 8, 8, 150);
			this.lblInfoDevNameVal = newLabel(this.panelNote, "lblInfoDevNameVal", 160, 8, 250);
			this.lblInfoDevSn = newLabel(this.panelNote, "lblInfoDevSn", 8, 24, 150);
			this.lblInfoDevSnVal = newLabel(this.panelNote, "lblInfoDevSnVal", 160, 24, 250);
			this.lblInfoDevTag = newLabel(this.panelNote, "lblInfoDevTag", 8, 40, 150);
			this.lblInfoDevTagVal = newLabel(this.panelNote, "lblInfoDevTagVal", 160, 40, 250);
			this.lblRecordBegin = newLabel(this.panelNote, "lblRecordBegin", 8, 56, 150);
			this.lblRecordBeginVal = newLabel(this.panelNote, "lblRecordBeginVal", 160, 56, 250);
			this.lblRecordEnd = newLabel(this.panelNote, "lblRecordEnd", 8, 72, 150);
			this.lblRecordEndVal = newLabel(this.panelNote, "lblRecordEndVal", 160, 72, 250);
			this.lblInfoName1 = newLabel(this.panelNote, "lblInfoName1", 8, 96, 150);
			this.lblInfoValue1 = newLabel(this.panelNote, "lblInfoValue1", 160, 96, 250);
			this.lblInfoName2 = newLabel(this.panelNote, "lblInfoName2", 8, 112, 150);
			this.lblInfoValue2 = newLabel(this.panelNote, "lblInfoValue2", 160, 112, 250);
			this.lblInfoName3 = newLabel(this.panelNote, "lblInfoName3", 8, 128, 150);
			this.lblInfoValue3 = newLabel(this.panelNote, "lblInfoValue3", 160, 128, 250);
			this.lblInfoName4 = newLabel(this.panelNote, "lblInfoName4", 8, 144, 150);
			this.lblInfoValue4 = newLabel(this.panelNote, "lblInfoValue4", 160, 144, 250);
			this.lblInfoName5 = newLabel(this.panelNote, "lblInfoName5", 8, 160, 150);
			this.lblInfoValue5 = newLabel(this.panelNote, "lblInfoValue5", 160, 160, 250);
			this.lblInfoName6 = newLabel(this.panelNote, "lblInfoName6", 8, 176, 150);
			this.lblInfoValue6 = newLabel(this.panelNote, "lblInfoValue6", 160, 176, 250);
			this.lblInfoName7 = newLabel(this.panelNote, "lblInfoName7", 8, 192, 150);
			this.lblInfoValue7 = newLabel(this.panelNote, "lblInfoValue7", 160, 192, 250);
			this.lblInfoName8 = newLabel(this.panelNote, "lblInfoName8", 8, 208, 150);
			this.lblInfoValue8 = newLabel(this.panelNote, "lblInfoValue8", 160, 208, 250);
			this.lblInfoName9 = newLabel(this.panelNote, "lblInfoName9", 8, 224, 150);
			this.lblInfoValue9 = newLabel(this.panelNote, "lblInfoValue9", 160, 224, 250);
			this.lblInfoName10 = newLabel(this.panelNote, "lblInfoName10", 8, 240, 150);
			this.lblInfoValue10 = newLabel(this.panelNote, "lblInfoValue10", 160, 240, 250);
			this.lblInfoNameAll = newLabel(this.panelNote, "lblInfoNameAll", 8, 8, 150);
			this.lblInfoValueAll = newLabel(this.panelNote, "lblInfoValueAll", 160, 8, 250);
			this.lblInfoNameAll.AutoSize = this.lblInfoValueAll.AutoSize = true;
			this.lblInfoNameAll.Visible = this.lblInfoValueAll.Visible = false;
			this.btInfoOK = new Button();
			this.btInfoOK.Name = "btInfoOK";
			this.btInfoOK.Text = "OK";
			this.btInfoOK.SetBounds(330, 264, 75, 23);
			this.btInfoOK.Click += new EventHandler(this.btInfoOK_Click);
			this.panelNote.Controls.Add(this.btInfoOK);
			// 
			// zoom settings and the anchor of the right axis' curve selection
			// 
			this.panelZoomsettings = new Panel();
			this.panelZoomsettings.Name = "panelZoomsettings";
			this.panelZoomsettings.Visible = false;
			this.dtpZoomsettingsDateTo = new DateTimePicker();
			this.dtpZoomsettingsTimeTo = new DateTimePicker();
			this.panelZoomsettings.Controls.Add(this.dtpZoomsettingsDateTo);
			this.panelZoomsettings.Controls.Add(this.dtpZoomsettingsTimeTo);
			this.dockedDialogCurve2SelectAnchor = new ZALVAREN.EddDtmSuite.Runtime.GUI.DockedDialog();
			this.dockedDialogCurve2SelectAnchor.Visible = false;
			this.timerScrollWoData = new Timer(this.components);
			// 
			// context menu
			// 
			this.miFileNew = new MenuItem("New", new EventHandler(this.miFileNew_Click));
			this.miFileLoad = new MenuItem("Open...", new EventHandler(this.miFileLoad_Click));
			this.miFileSave = new MenuItem("Save as...", new EventHandler(this.miFileSave_Click));
			this.miPrint = new MenuItem("Print", new EventHandler(this.miPrint_Click));
			this.miInfo = new MenuItem("Info", new EventHandler(this.miInfo_Click));
			this.miCurve1 = new MenuItem("Curve 1");
			this.miCurve2 = new MenuItem("Curve 2");
			this.miZoomIn = new MenuItem("Zoom in", new EventHandler(this.btZoomIn_Click));
			this.miZoomOut = new MenuItem("Zoom out", new EventHandler(this.btZoomOut_Click));
			this.miUnzoom = new MenuItem("100 %", new EventHandler(this.bt100Percent_Click));
			this.miLoadFromDevice = new MenuItem("Load from device", new EventHandler(this.btLoadFromDevice_Click));
			this.contextMenu1 = new ContextMenu(new MenuItem[] { this.miFileNew, this.miFileLoad, this.miFileSave, this.miPrint, this.miInfo,
				this.miCurve1, this.miCurve2, this.miZoomIn, this.miZoomOut, this.miUnzoom, this.miLoadFromDevice });
			this.panelBitmap.ContextMenu = this.contextMenu1;
			// 
			// TrendView
			// 
			this.Controls.Add(this.panelBitmap);
			this.Controls.Add(this.panelX);
			this.Controls.Add(this.hScrollBar1);
			this.Controls.Add(this.panelY);
			this.Controls.Add(this.panelY2);
			this.Controls.Add(this.panelStd);
			this.Controls.Add(this.panelNote);
			this.panelNote.BringToFront();
			this.Name = "TrendView";
			this.Size = new Size(600, 400);
			this.Resize += new EventHandler(this.TrendView_Resize);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
