/*
 * Collects calibration count rates for a weigh scale in one of two modes, chosen by the
 * WeighCalibrationMode variable. In mode 1 (static), the user takes repeated readings that are
 * listed in a table and averaged on validation. In mode 0 (dynamic), one button starts and stops a
 * continuous measurement while a timer shows the elapsed time. Requests go out through onAction as
 * a small DataCollect XML document tagged with a page name, and results come back through
 * CallbackMessage, which filters them by job type and page name. Forward navigation stays blocked
 * until a result arrives, and the results are written onto the CalibrationNavigator.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

using dtmUtils = ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using sgControl = ZALVAREN.EddDtmSuite.sgControls;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class CalibrationGetCounts : AssistentPageBase
	{
		private PictureBox pictureArea;
		private dtmUtils.PictureGenerator pictGen;
		/// <summary>
		/// True while a dynamic measurement runs; it decides whether btnStart starts or stops and
		/// whether the timer updates the elapsed-time label.
		/// </summary>
		private bool measurementOn;
		private ListView listCont;
		/// <summary>
		/// Count of static readings added to listCont; it numbers and tags each row and divides the
		/// sum in ValidatePage.
		/// </summary>
		private int MeasNo;
		/// <summary>
		/// Set one second after the start click; the timer measures elapsed time from this point.
		/// </summary>
		private DateTime measuringStartTime;
		private Button btnStart;
		private System.Windows.Forms.Panel panelCommPage;
		private System.Windows.Forms.Label labelCommPage;
		private ProgressIndictor.ProgressIndicator progressIndicatorCommPage;
		private sgControl.sgNote sgNote1;
		private System.Windows.Forms.Label labelRun;

		private sgControl.sgTextBox sgTextBoxCounts;
		private ProgressIndictor.ProgressIndicator progressIndicator1;
		/// <summary>
		/// Ticks every 1000 ms; SynchronizingObject is this page, so Elapsed runs on the UI thread
		/// and may touch controls.
		/// </summary>
		private System.Timers.Timer timerMeas;
		private System.ComponentModel.Container components = null;

		public CalibrationGetCounts()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer generated code
		private void InitializeComponent()
		{
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.listCont = new System.Windows.Forms.ListView();
			this.btnStart = new System.Windows.Forms.Button();
			this.panelCommPage = new System.Windows.Forms.Panel();
			this.labelCommPage = new System.Windows.Forms.Label();
			this.progressIndicatorCommPage = new ProgressIndictor.ProgressIndicator();
			this.sgTextBoxCounts = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.progressIndicator1 = new ProgressIndictor.ProgressIndicator();
			this.labelRun = new System.Windows.Forms.Label();
			this.timerMeas = new System.Timers.Timer();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.panelCommPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.timerMeas)).BeginInit();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.panelCommPage);
			this.panelPicture.Controls.Add(this.pictureArea);
        
			this.panelPicture.Name = "panelPicture";
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.labelRun);
			this.panelEdit.Controls.Add(this.progressIndicator1);
			this.panelEdit.Controls.Add(this.sgTextBoxCounts);
			this.panelEdit.Controls.Add(this.btnStart);
			this.panelEdit.Controls.Add(this.listCont);
			this.panelEdit.Controls.Add(this.sgNote1);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 192);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// lblHdInfo
			// 
			this.lblHdInfo.Name = "lblHdInfo";
			// 
			// pictureArea
			// 
			this.pictureArea.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pictureArea.Location = new System.Drawing.Point(16, 16);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(570, 174);
			this.pictureArea.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 2;
			this.pictureArea.TabStop = false;
			// 
			// sgNote1
			// 
			this.sgNote1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sgNote1.ErrorTypes = ((ZALVAREN.EddDtmSuite.sgControls.ErrorType)(0));
			this.sgNote1.HelpLink = null;
			this.sgNote1.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgNote1.Label = null;
			this.sgNote1.Location = new System.Drawing.Point(0, 16);
			this.sgNote1.Name = "sgNote1";
			this.sgNote1.Size = new System.Drawing.Size(592, 56);
			this.sgNote1.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgNote1.TabIndex = 4;
			this.sgNote1.ToolTip = null;
			this.sgNote1.ToolTipStatus = null;
			// 
			// listCont
			// 
			this.listCont.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.listCont.FullRowSelect = true;
			this.listCont.GridLines = true;
			this.listCont.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listCont.Location = new System.Drawing.Point(48, 80);
			this.listCont.Name = "listCont";
			this.listCont.Size = new System.Drawing.Size(280, 96);
			this.listCont.TabIndex = 7;
			this.listCont.View = System.Windows.Forms.View.Details;
			// 
			// btnStart
			// 
			this.btnStart.FlatStyle = FlatStyle.System;
			this.btnStart.Location = new System.Drawing.Point(368, 112);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(132, 24);
			this.btnStart.TabIndex = 21;
			this.btnStart.Text = "Get counts";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// panelCommPage
			// 
			this.panelCommPage.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.panelCommPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelCommPage.Controls.Add(this.labelCommPage);
			this.panelCommPage.Controls.Add(this.progressIndicatorCommPage);
			this.panelCommPage.Location = new System.Drawing.Point(128, 58);
			this.panelCommPage.Name = "panelCommPage";
			this.panelCommPage.Size = new System.Drawing.Size(336, 84);
			this.panelCommPage.TabIndex = 12;
			this.panelCommPage.Visible = false;

			// 
			// labelCommPage
			// 
			this.labelCommPage.Location = new System.Drawing.Point(88, 32);
			this.labelCommPage.Name = "labelCommPage";
			this.labelCommPage.Size = new System.Drawing.Size(232, 32);
			this.labelCommPage.TabIndex = 2;
			this.labelCommPage.Text = "---";
			// 
			// progressIndicatorCommPage
			// 
			this.progressIndicatorCommPage.CircleColor = System.Drawing.Color.DarkGreen;
			this.progressIndicatorCommPage.Location = new System.Drawing.Point(17, 17);
			this.progressIndicatorCommPage.Name = "progressIndicatorCommPage";
			this.progressIndicatorCommPage.Size = new System.Drawing.Size(48, 48);
			this.progressIndicatorCommPage.TabIndex = 1;
			this.progressIndicatorCommPage.Text = "progressIndicator1";
			// 
			// sgTextBoxCounts
			// 
			this.sgTextBoxCounts.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sgTextBoxCounts.CurrentUnit = "";
			this.sgTextBoxCounts.CurrentValue = null;
			this.sgTextBoxCounts.EditSize = ((ZALVAREN.EddDtmSuite.sgControls.EditSize)(0));
			this.sgTextBoxCounts.Enabled = false;
			this.sgTextBoxCounts.Format = ((ZALVAREN.EddDtmSuite.sgControls.Format)(1));
			this.sgTextBoxCounts.FormatInfo = 0;
			this.sgTextBoxCounts.HelpLink = null;
			this.sgTextBoxCounts.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(1));
			this.sgTextBoxCounts.Label = "Aktuelle Pulsrate";
			this.sgTextBoxCounts.Location = new System.Drawing.Point(8, 144);
			this.sgTextBoxCounts.Name = "sgTextBoxCounts";
			this.sgTextBoxCounts.Readonly = true;
			this.sgTextBoxCounts.Size = new System.Drawing.Size(376, 24);
			this.sgTextBoxCounts.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgTextBoxCounts.TabIndex = 22;
			this.sgTextBoxCounts.ToolTip = null;
			this.sgTextBoxCounts.ToolTipStatus = null;
			this.sgTextBoxCounts.ValueForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// progressIndicator1
			// 
			this.progressIndicator1.CircleColor = System.Drawing.Color.DarkGreen;
			this.progressIndicator1.Location = new System.Drawing.Point(520, 96);
			this.progressIndicator1.Name = "progressIndicator1";
			this.progressIndicator1.Size = new System.Drawing.Size(48, 48);
			this.progressIndicator1.TabIndex = 23;
			this.progressIndicator1.Text = "progressIndicator1";
			// 
			// labelRun
			// 
			this.labelRun.AutoSize = true;
			this.labelRun.Location = new System.Drawing.Point(16, 176);
			this.labelRun.Name = "labelRun";
			this.labelRun.Size = new System.Drawing.Size(75, 16);
			this.labelRun.TabIndex = 24;
			this.labelRun.Text = "Messung läuft";
			// 
			// timerMeas
			// 
			this.timerMeas.Interval = 1000;
			this.timerMeas.SynchronizingObject = this;
			this.timerMeas.Elapsed += new System.Timers.ElapsedEventHandler(this.timerMeas_Elapsed);
			// 
			// CalibrationGetCounts
			// 
			this.Name = "CalibrationGetCounts";
			this.Size = new System.Drawing.Size(592, 424);
			this.Resize += new System.EventHandler(this.CalibrationGetCounts_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.panelCommPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.timerMeas)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region fdtDTM

		/// <summary>
		/// In static mode, averages the second column of every list row and hands the result, plus
		/// the maximum process speed, to the navigator; in dynamic mode nothing is written here.
		/// Always returns true.
		/// </summary>
		public override bool ValidatePage()
		{
			if (arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == 1)
			{
				double counts = 0.0;
				for (int i = 0; i < listCont.Items.Count; i++)
				{
					counts += DtmMethodsBase.DoubleParse(listCont.Items[i].SubItems[1].Text);
				}
				// Example: rows 120 and 130 with MeasNo 2 give 250 / 2 = 125, stored as "125";
				// with MeasNo 0 or 1 the sum is kept unchanged.
				if (MeasNo > 1) counts = counts / MeasNo;
				(navigator as CalibrationNavigator).CalibrationCounts = counts.ToString("0");

				// Speed comes from ProcessSpeedMax evaluated on the current page arguments.
				ProTracFunctions proTracFunctions = new ProTracFunctions();
				(navigator as CalibrationNavigator).CalibrationSpeed = proTracFunctions.ProcessSpeedMax(this.arg).ToString();
			}
			return true;
		}


		/// <summary>
		/// Lays out the controls for the current mode, hides the running indicators, blocks forward
		/// navigation and, in dynamic mode, asks for counts at once.
		/// </summary>
		protected override bool initPage()
		{

			ZalvarenSubDeviceId ZALVARENCommProp = new ZalvarenSubDeviceId(this.arg.Context.DeviceTypeId);
			DtmMethodsBase BufferDTM = DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
			UnitList unitList = new UnitList(UnitList.Table.Count);

			labelHeader.Text = "Kalibrierung";
			this.labelRun.Text = this.arg.Dictionary.Text("txt_sId_839");

			if (this.arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == 1)    // Статический режим
			{
				sgNote1.Label = this.arg.Dictionary.Text("txt_sId_767");
				btnStart.Text = this.arg.Dictionary.Text("txt_sId_297");
				btnStart.Left = 368;
				btnStart.Top = 104;
				listCont.Visible = true;
				listCont.Columns.Add(this.arg.Dictionary.Text("txt_sId_761"), 100, HorizontalAlignment.Left);
				listCont.Columns.Add(this.arg.Dictionary.Text("txt_sId_717") + " [ct/s]", 176, HorizontalAlignment.Left);
				sgTextBoxCounts.Visible = false;
				// Restarts row numbering for the static readings.
				MeasNo = 0;
			}
			else  
			{
				btnStart.Text = this.arg.Dictionary.Text("txt_sId_720");
				btnStart.Left = 236;
				btnStart.Top = 80;
				labelRun.Top = 84;
				progressIndicator1.Left = btnStart.Left - 100;
				// Centres the indicator vertically on the button: top 80, height 24 and indicator
				// height 48 give 80 + 12 - 24 = 68.
				progressIndicator1.Top = btnStart.Top + btnStart.Height / 2 - progressIndicator1.Height / 2;
				sgNote1.Label = this.arg.Dictionary.Text("txt_sId_721");
				sgTextBoxCounts.Label = this.arg.Dictionary.Text("txt_sId_836");
				sgTextBoxCounts.CurrentUnit = unitList.Unit(240);   // ct/s
				sgTextBoxCounts.Visible = false;
				listCont.Visible = false;
			}


			labelRun.Visible = false;
			progressIndicator1.Visible = false;
			measurementOn = false;
			// Stays blocked until CallbackMessage records counts for this page.
			navigator.BlockStepForward = true;
			
			if (this.arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == 0)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<DataCollect/>");
				XmlElement param = (XmlElement)doc.SelectSingleNode("DataCollect");
				string pageName = "CalibrationGetCountsDynamic";
				string dummy = "";
				param.SetAttribute("PageName", pageName);
				string param_str = doc.InnerXml.ToString();
				// The PageName attribute lets CallbackMessage recognise the reply as belonging to
				// this page.
				onAction("GetCountsDynamic", param_str, ref dummy);
			}

			showInfo();
			return true;
		}

		/// <summary>
		/// Handles live values and data-collection replies; returns "1" on every path.
		/// </summary>
		public override string CallbackMessage(string messageType, object messageData)
		{
			if (messageData is CommServiceResult)
			{
				CommServiceResult comsr = messageData as CommServiceResult;
				if (comsr.JobType == CommJob.JobTypes.dynamicValues.ToString())
				{
					XmlElement res_comm = (comsr.SpecificData as CsrDynValues).GetDynValues();
					// Only the DynVal named CountRate is used; its text value is rounded to a
					// whole number for display.
					XmlElement dynVal = (XmlElement)res_comm.SelectSingleNode("DynVal[@name=\"CountRate\"]");
					if (dynVal != null)
					{
						double counts = DtmMethodsBase.DoubleParse(dynVal.GetAttribute("valueStr"));
						sgTextBoxCounts.CurrentValue = counts.ToString("0");
					}
					return "1";

				}
				else if (comsr.JobType == CommJob.JobTypes.dataCollect.ToString())
				{
					if (comsr.JobType == CommJob.JobTypes.dataCollect.ToString())
					{
						ProTracFunctions proTracFunctions = new ProTracFunctions();
						XmlDocument doc = new XmlDocument();
						doc.LoadXml(comsr.SpecificData.ToString());
						XmlElement param = doc.SelectSingleNode("DataCollect") as XmlElement;
						string pageName = param.GetAttribute("PageName");

						// Data-collection replies for other pages are ignored.
						if (pageName != "CalibrationGetCountsDynamic" && pageName != "CalibrationGetCountsStatic")
						{       // это не моя страница
							return "1";
						}
					 
						// On an error flag a message is shown and the button is freed for
						// another try.
						if (doc.DocumentElement.GetAttribute("MgcError") == "true")
						{
							arg.Context.SpecificFunctionContext.FdtMessageBox(this.arg.Dictionary.Text("txt_sId_120620_112238"), this.arg.Dictionary.Text("txt_sId_283"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
							btnStart.Enabled = true;
							return "1";
						}

						// An empty CollectedCounts records nothing and only frees the button
						// again.
						if (param.GetAttribute("CollectedCounts") != "")
						{
							string counts = param.GetAttribute("CollectedCounts");

							if (pageName == "CalibrationGetCountsStatic")
							{
								// Appends a numbered row with the reading and unblocks the next
								// step, so one reading is enough to continue.
								MeasNo++;
								ListViewItem item = listCont.Items.Add(MeasNo.ToString());
								item.Tag = MeasNo;
								item.SubItems.Add(counts);
								navigator.BlockStepForward = false;
								onDataChanged();
								btnStart.Enabled = true;
							}
							// Dynamic results carry counts, speed and period, copied straight onto
							// the navigator.
							if (pageName == "CalibrationGetCountsDynamic")
							{
								(navigator as CalibrationNavigator).CalibrationCounts = param.GetAttribute("CollectedCounts");
								(navigator as CalibrationNavigator).CalibrationSpeed = param.GetAttribute("Speed");
								(navigator as CalibrationNavigator).CalibrationTime = param.GetAttribute("Period");
								navigator.BlockStepForward = false;
								onDataChanged();
							}

						}
						else
						{
							btnStart.Enabled = true;
						}
					}
				}
			}       // end comsr.JobType
	  
			return "1";
		}

		#endregion



		/// <summary>
		/// Loads the weigh-scale picture from the Bitmaps folder under the DTM path into the
		/// picture area.
		/// </summary>
		private void showInfo()
		{
			pictGen = dtmUtils.PictureGenerator.GetPictureGenerator("");
			pictGen.Initialize(this.arg.Context.DtmPath + "\\Bitmaps\\",  viewSettings, arg.Variables, 0, this.arg.Dictionary, arg.Context);
			pictGen.PictureName = @"Pages\PgPRO_ADJ_WeighScale.png";
			pictureArea.Image = pictGen.GetPicture("");
		}

		/// <summary>
		/// Places the controls on tab stops computed from the embedded width.
		/// </summary>
		private void CalibrationGetCounts_Resize(object sender, EventArgs e)
		{
			int dialogWidth = PageUc.SpecialPage.EmbeddedControlWidth(this.Width);
			int tabPos = sgControl.sgBaseControl.GetTabPositions(dialogWidth, 24)[1] + PageUc.SpecialPage.FieldsMarginLeft;
			int tabPos4 = sgControl.sgBaseControl.GetTabPositions(dialogWidth, 24)[4] + PageUc.SpecialPage.FieldsMarginLeft;
			sgNote1.Left = PageUc.SpecialPage.FieldsMarginLeft;
			sgTextBoxCounts.Left = PageUc.SpecialPage.FieldsMarginLeft;
			listCont.Left = tabPos;
			labelRun.Left = tabPos;

			if (this.arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == 1)
			{
				// Static mode keeps the button 40 px right of the list and centred on its height.
				btnStart.Left = listCont.Left + listCont.Width + 40;
				btnStart.Top = listCont.Top + listCont.Height / 2 - btnStart.Height / 2;
			}
			else
			{
				btnStart.Left = tabPos4 + 5;
			}
			// The spinner sits 100 px left of the button in both modes.
			progressIndicator1.Left = btnStart.Left - 100;
			sgNote1.Width = dialogWidth;
			sgTextBoxCounts.Width = dialogWidth;
		}


		/// <summary>
		/// Disables the button until a reply or timer tick re-enables it. In static mode it
		/// requests one reading; in dynamic mode it toggles between start and stop.
		/// </summary>
		private void btnStart_Click(object sender, EventArgs e)
		{
			string dummy = "";
			string pageName = "";
			string strStartAction = "false";
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<DataCollect/>");
			XmlElement param = (XmlElement)doc.SelectSingleNode("DataCollect");

			if (this.arg.Variables.GetVariable("WeighCalibrationMode").ValueInt == 1)
			{
				// Страница статического режима
				btnStart.Enabled = false;
				pageName = "CalibrationGetCountsStatic";
				param.SetAttribute("PageName", pageName);
				param.SetAttribute("StartAction", strStartAction);
				string param_str = doc.InnerXml.ToString();
				// The reply arrives in CallbackMessage as a dataCollect job for
				// CalibrationGetCountsStatic.
				onAction("GetCounts", param_str, ref dummy);
			}
			else
			{
				pageName = "CalibrationGetCountsDynamic";
				btnStart.Enabled = false;
				if (!measurementOn)
				{
					// Start measuring
					btnStart.Text = this.arg.Dictionary.Text("txt_sId_722");
					showCommPage(this.arg.Dictionary.Text("txt_sId_297"));
					measurementOn = true;
					param.SetAttribute("StartMeasurenment", "1");
					string param_str = doc.InnerXml.ToString();
					onAction("SetCommJobData", param_str, ref dummy);
					measuringStartTime = DateTime.Now;
					// Shifting the start by one second makes the first tick, about a second later,
					// show close to zero.
					measuringStartTime  = measuringStartTime.AddSeconds(1);
					timerMeas.Enabled = true;
					// Re-blocks the next step while a new dynamic measurement runs.
					navigator.BlockStepForward = true;
					onDataChanged();
				}
				else
				{
					btnStart.Text = this.arg.Dictionary.Text("txt_sId_720");
					measurementOn = false;
					strStartAction = "false";
					param.SetAttribute("StopMeasurenment", "1");
					string param_str = doc.InnerXml.ToString();
					onAction("SetCommJobData", param_str, ref dummy);
					hideCommPage();
					timerMeas.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Shows the running label (cleared until the first tick) and starts the green spinner.
		/// </summary>
		protected void showCommPage(string label)
		{
			labelRun.Text = "";
			labelRun.Visible = true;
			progressIndicator1.Visible = true;
			progressIndicator1.CircleColor = Color.Green;
			progressIndicator1.Start();
		}

		protected void hideCommPage()
		{
			labelRun.Visible = false;
			progressIndicator1.Visible = false;
			progressIndicator1.Stop();
		}

		/// <summary>
		/// Builds the elapsed time from non-zero parts only; 3665 s gives "1 h 1 min 5 sec ", and
		/// under one second gives an empty suffix.
		/// </summary>
		private void timerMeas_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Выводим время работы измерения
			if (measurementOn)
			{
				string stime = "";
				TimeSpan elapsedTime = DateTime.Now - measuringStartTime;
				int h = elapsedTime.Hours;
				if (h > 0) stime = stime + h.ToString() + " h ";
				int m = elapsedTime.Minutes;
				if (m > 0) stime = stime + m.ToString() + " min ";
				int s = elapsedTime.Seconds;
				if (s > 0) stime = stime + s.ToString() + " sec ";
				labelRun.Text = this.arg.Dictionary.Text("txt_sId_839") + " " + stime;
				// Freed on each tick, so a running measurement can be stopped once the first
				// second has passed.
				btnStart.Enabled = true;
			}
		}

	}
}
