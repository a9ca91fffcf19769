/*
 * Lets a wizard page edit the trend recording settings held in arg.Variables: the sample time
 * raster, recording on value difference, the value that triggers recording and its unit, start and
 * stop trigger conditions and values, and whether recording stops when memory is full. initPage
 * fills the dropdowns from ProTracFunctions lists, maps the stored record mode onto three
 * checkboxes and loads values formatted to the unit's precision. setEnabled then shows or enables
 * the dependent controls from the checkbox states. The event handlers keep this in step; a new
 * triggered value is written to the variables at once and the shown values are reformatted.
 * ValidatePage writes the controls back, deriving the record mode from the checkboxes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#region nur für RETURN in OK
#endregion
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class DeviceTrendProTracPage2 : AssistentPageBase
	{

		/// <summary>
		/// Names of entries in arg.Variables that the page reads in initPage and writes in
		/// ValidatePage.
		/// </summary>
		private string _sampleTime = "TrendBaseRecordSettings_SampleTime_ms";
		private string _valueDifference = "TrendBaseRecordSettings_ValueDifference";
		private string _recordMode = "TrendBaseRecordSettings_RecordMode";
		private string _triggeredValue = "TrendBaseRecordSettings_TriggeredValue";
		private string _startTriggerValue = "TrendExtendedRecordSettings_StartTriggerValue";
		private string _stopTriggerValue = "TrendExtendedRecordSettings_StopTriggerValue";
		private string _startTriggerCondition = "TrendExtendedRecordSettings_StartTriggerCondition";
		private string _stopTriggerCondition = "TrendExtendedRecordSettings_StopTriggerCondition";
		private string _stopMemoryFull = "TrendBaseRecordSettings_StopMemoryFull";
		private string _stopTrigger  = "TrendExtendedRecordSettings_StopTrigger";
		private string _startTrigger = "TrendExtendedRecordSettings_StartTrigger";
		private string _triggerUnit  = "TrendTriggerUnit";
		private string _eventTrigger = "";

		#region Designercode
		private System.Windows.Forms.CheckBox checkDifference;
		private System.Windows.Forms.CheckBox checkRaster;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgDifference;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgRaster;
        private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgTrigger;
		private System.Windows.Forms.Label unitStop;
		private System.Windows.Forms.Label unitStart;
		private System.Windows.Forms.TextBox textStop;
		private System.Windows.Forms.TextBox textStart;
		private ComboBoxEx comboStop;
		private ComboBoxEx comboStart;
		private System.Windows.Forms.CheckBox checkStopFull;
		private System.Windows.Forms.CheckBox checkStop;
		private System.Windows.Forms.CheckBox checkStart;
	    private System.Windows.Forms.CheckBox checkTrigger;
        internal static int marginLeft = 30;
	    private System.Windows.Forms.Label labelInfo;
	    private System.Windows.Forms.Panel panelMvTrigger;
	    private System.Windows.Forms.Panel panelEvTrigger;
	    private System.Windows.Forms.CheckBox checkFailure;
	    private System.Windows.Forms.CheckBox checkMaintenance;
	    private System.Windows.Forms.PictureBox pictureArea;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		public  DeviceTrendProTracPage2()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Vom Designer generierter Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkDifference = new System.Windows.Forms.CheckBox();
			this.checkRaster = new System.Windows.Forms.CheckBox();
			this.sgDifference = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgRaster = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgTrigger = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.unitStop = new System.Windows.Forms.Label();
			this.unitStart = new System.Windows.Forms.Label();
			this.textStop = new System.Windows.Forms.TextBox();
			this.textStart = new System.Windows.Forms.TextBox();
			this.comboStop = new ComboBoxEx();
			this.comboStart = new ComboBoxEx();
			this.checkStopFull = new System.Windows.Forms.CheckBox();
			this.checkStop = new System.Windows.Forms.CheckBox();
			this.checkStart = new System.Windows.Forms.CheckBox();
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.checkTrigger = new System.Windows.Forms.CheckBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.panelMvTrigger = new System.Windows.Forms.Panel();
			this.panelEvTrigger = new System.Windows.Forms.Panel();
			this.checkMaintenance = new System.Windows.Forms.CheckBox();
			this.checkFailure = new System.Windows.Forms.CheckBox();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.panelMvTrigger.SuspendLayout();
			this.panelEvTrigger.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.labelInfo);
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
			this.panelPicture.Controls.SetChildIndex(this.labelInfo, 0);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.panelEvTrigger);
			this.panelEdit.Controls.Add(this.panelMvTrigger);
			this.panelEdit.Controls.Add(this.checkTrigger);
			this.panelEdit.Controls.Add(this.checkStopFull);
			this.panelEdit.Controls.Add(this.sgTrigger);
			this.panelEdit.Controls.Add(this.checkRaster);
			this.panelEdit.Controls.Add(this.sgRaster);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 182);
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
			// vvoProgressBar1
			// 
			this.vvoProgressBar1.Name = "vvoProgressBar1";
			// 
			// checkDifference
			// 
			this.checkDifference.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkDifference.Location = new System.Drawing.Point(6, 0);
			this.checkDifference.Name = "checkDifference";
			this.checkDifference.Size = new System.Drawing.Size(138, 24);
			this.checkDifference.TabIndex = 6;
			this.checkDifference.Text = "Bei Messwertdifferenz";
			this.checkDifference.CheckedChanged += new System.EventHandler(this.checkDifference_CheckedChanged);
			// 
			// checkRaster
			// 
			this.checkRaster.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkRaster.Location = new System.Drawing.Point(24, 12);
			this.checkRaster.Name = "checkRaster";
			this.checkRaster.Size = new System.Drawing.Size(156, 24);
			this.checkRaster.TabIndex = 5;
			this.checkRaster.Text = "Im Zeitraster";
			this.checkRaster.CheckedChanged += new System.EventHandler(this.checkRaster_CheckedChanged);
			// 
			// sgDifference
			// 
			this.sgDifference.CurrentUnit = "";
			this.sgDifference.CurrentValue = null;
			this.sgDifference.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgDifference.Enabled = false;
			this.sgDifference.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
			this.sgDifference.FormatInfo = 0;
			this.sgDifference.HelpLink = null;
			this.sgDifference.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgDifference.Label = "";
			this.sgDifference.Location = new System.Drawing.Point(90, 0);
			this.sgDifference.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgDifference.MeasValueStatusSymbolInfo = "";
			this.sgDifference.Name = "sgDifference";
			this.sgDifference.Readonly = false;
			this.sgDifference.Size = new System.Drawing.Size(336, 24);
			this.sgDifference.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgDifference.TabIndex = 10;
			this.sgDifference.ToolTip = null;
			this.sgDifference.ToolTipStatus = null;
			this.sgDifference.ValueForeColor = System.Drawing.SystemColors.ControlText;

			
			// 
			// sgRaster
			// 
			this.sgRaster.CurrentValue = null;
			this.sgRaster.CurrentValueId = -1;
			this.sgRaster.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.sgRaster.Enabled = false;
			this.sgRaster.HelpLink = null;
			this.sgRaster.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgRaster.Label = "";
			this.sgRaster.Location = new System.Drawing.Point(168, 12);
			this.sgRaster.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgRaster.MeasValueStatusSymbolInfo = "";
			this.sgRaster.Name = "sgRaster";
			this.sgRaster.Size = new System.Drawing.Size(276, 24);
			this.sgRaster.Sorted = false;
			this.sgRaster.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgRaster.TabIndex = 11;
			this.sgRaster.ToolTip = null;
			this.sgRaster.ToolTipStatus = null;
			

			// 
			// sgTrigger
			// 
			this.sgTrigger.CurrentValue = null;
			this.sgTrigger.CurrentValueId = -1;
			this.sgTrigger.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTrigger.HelpLink = null;
			this.sgTrigger.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTrigger.Label = "";
			this.sgTrigger.Location = new System.Drawing.Point(72, 42);
			this.sgTrigger.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTrigger.MeasValueStatusSymbolInfo = "";
			this.sgTrigger.Name = "sgTrigger";
			this.sgTrigger.Size = new System.Drawing.Size(468, 24);
			this.sgTrigger.Sorted = false;
			this.sgTrigger.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTrigger.TabIndex = 14;
			this.sgTrigger.ToolTip = null;
			this.sgTrigger.ToolTipStatus = null;
			this.sgTrigger.ValueChanged += new System.EventHandler(this.sgTrigger_ValueChanged);
			// 
			// unitStop
			// 
			this.unitStop.Location = new System.Drawing.Point(390, 54);
			this.unitStop.Name = "unitStop";
			this.unitStop.Size = new System.Drawing.Size(48, 18);
			this.unitStop.TabIndex = 26;
			this.unitStop.Text = "m";
			this.unitStop.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// unitStart
			// 
			this.unitStart.Location = new System.Drawing.Point(390, 30);
			this.unitStart.Name = "unitStart";
			this.unitStart.Size = new System.Drawing.Size(48, 18);
			this.unitStart.TabIndex = 25;
			this.unitStart.Text = "m";
			this.unitStart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textStop
			// 
			this.textStop.Location = new System.Drawing.Point(306, 54);
			this.textStop.Name = "textStop";
			this.textStop.Size = new System.Drawing.Size(78, 20);
			this.textStop.TabIndex = 24;
			this.textStop.Text = "textBox1";
			// 
			// textStart
			// 
			this.textStart.Location = new System.Drawing.Point(306, 30);
			this.textStart.Name = "textStart";
			this.textStart.Size = new System.Drawing.Size(78, 20);
			this.textStart.TabIndex = 23;
			this.textStart.Text = "textBox1";
			// 
			// comboStop
			// 
			this.comboStop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboStop.Location = new System.Drawing.Point(258, 54);
			this.comboStop.Name = "comboStop";
			this.comboStop.Size = new System.Drawing.Size(42, 21);
			this.comboStop.TabIndex = 22;
			// 
			// comboStart
			// 
			this.comboStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboStart.Location = new System.Drawing.Point(258, 30);
			this.comboStart.Name = "comboStart";
			this.comboStart.Size = new System.Drawing.Size(42, 21);
			this.comboStart.TabIndex = 21;
			// 
			// checkStopFull
			// 
			this.checkStopFull.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkStopFull.Location = new System.Drawing.Point(24, 150);
			this.checkStopFull.Name = "checkStopFull";
			this.checkStopFull.Size = new System.Drawing.Size(522, 18);
			this.checkStopFull.TabIndex = 20;
			this.checkStopFull.Text = "Aufzeichnung stoppen wenn Speicher voll";
			// 
			// checkStop
			// 
			this.checkStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkStop.Location = new System.Drawing.Point(6, 54);
			this.checkStop.Name = "checkStop";
			this.checkStop.Size = new System.Drawing.Size(234, 18);
			this.checkStop.TabIndex = 19;
			this.checkStop.Text = "Stop";
			this.checkStop.CheckedChanged += new System.EventHandler(this.checkStop_CheckedChanged);
			// 
			// checkStart
			// 
			this.checkStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkStart.Location = new System.Drawing.Point(6, 30);
			this.checkStart.Name = "checkStart";
			this.checkStart.Size = new System.Drawing.Size(234, 18);
			this.checkStart.TabIndex = 18;
			this.checkStart.Text = "Start";
			this.checkStart.CheckedChanged += new System.EventHandler(this.checkStart_CheckedChanged);
			// 
			// pictureArea
			// 
			this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureArea.Location = new System.Drawing.Point(12, 30);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(576, 168);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 0;
			this.pictureArea.TabStop = false;
			// 
			// checkTrigger
			// 
			this.checkTrigger.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkTrigger.Location = new System.Drawing.Point(24, 42);
			this.checkTrigger.Name = "checkTrigger";
			this.checkTrigger.Size = new System.Drawing.Size(156, 24);
			this.checkTrigger.TabIndex = 27;
			this.checkTrigger.Text = "Aufzeichnung basierend auf";
			this.checkTrigger.CheckedChanged += new System.EventHandler(this.checkTrigger_CheckedChanged);
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(18, 6);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(540, 18);
			this.labelInfo.TabIndex = 1;
			this.labelInfo.Text = "label1ggg";
			// 
			// panelMvTrigger
			// 
			this.panelMvTrigger.Controls.Add(this.checkDifference);
			this.panelMvTrigger.Controls.Add(this.sgDifference);
			this.panelMvTrigger.Controls.Add(this.comboStop);
			this.panelMvTrigger.Controls.Add(this.comboStart);
			this.panelMvTrigger.Controls.Add(this.checkStop);
			this.panelMvTrigger.Controls.Add(this.unitStop);
			this.panelMvTrigger.Controls.Add(this.unitStart);
			this.panelMvTrigger.Controls.Add(this.textStop);
			this.panelMvTrigger.Controls.Add(this.checkStart);
			this.panelMvTrigger.Controls.Add(this.textStart);
			this.panelMvTrigger.Location = new System.Drawing.Point(48, 72);
			this.panelMvTrigger.Name = "panelMvTrigger";
			this.panelMvTrigger.Size = new System.Drawing.Size(462, 78);
			this.panelMvTrigger.TabIndex = 28;
			// 
			// panelEvTrigger
			// 
			this.panelEvTrigger.Controls.Add(this.checkMaintenance);
			this.panelEvTrigger.Controls.Add(this.checkFailure);
			this.panelEvTrigger.Location = new System.Drawing.Point(162, 102);
			this.panelEvTrigger.Name = "panelEvTrigger";
			this.panelEvTrigger.Size = new System.Drawing.Size(420, 60);
			this.panelEvTrigger.TabIndex = 29;
			this.panelEvTrigger.Visible = false;
			// 
			// checkMaintenance
			// 
			this.checkMaintenance.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkMaintenance.Location = new System.Drawing.Point(6, 30);
			this.checkMaintenance.Name = "checkMaintenance";
			this.checkMaintenance.Size = new System.Drawing.Size(354, 18);
			this.checkMaintenance.TabIndex = 1;
			this.checkMaintenance.Text = "Wartungsbedarf";
			// 
			// checkFailure
			// 
			this.checkFailure.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkFailure.Location = new System.Drawing.Point(6, 6);
			this.checkFailure.Name = "checkFailure";
			this.checkFailure.Size = new System.Drawing.Size(354, 18);
			this.checkFailure.TabIndex = 0;
			this.checkFailure.Text = "Fehler";
			// 
			// DeviceTrendP3Page2
			// 
			this.Name = "DeviceTrendP3Page2";
			this.Size = new System.Drawing.Size(592, 414);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.panelMvTrigger.ResumeLayout(false);
			this.panelEvTrigger.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region checkPage




		/// <summary>
		/// Writes every control back into arg.Variables and returns true only when time raster or
		/// value-difference recording is selected; otherwise it shows one warning and returns
		/// false.
		/// </summary>
		public override bool ValidatePage()
		{
			bool modified = false;
			int trigger = 0;
			ProTracFunctions ptFu = new ProTracFunctions();
			uint tTriggered = (uint)(1 << arg.Variables.GetVariable(_triggeredValue).ValueInt);
			// The triggered value is stored before the unit code is worked out from arg, in the
			// same order as sgTrigger_ValueChanged.
			arg.Variables.GetVariable(_triggeredValue).ValueInt = sgTrigger.CurrentValueId;
			arg.Variables.GetVariable(_triggerUnit).ValueInt = ptFu.TrendTriggerUnitCode(arg);
			// Record mode comes from the checkboxes: difference only (with trigger on) gives 1,
			// raster plus difference gives 2, raster only gives 0. Neither also leaves 0 but
			// modified stays false.
			if (checkTrigger.Checked && checkDifference.Checked)
			{
				trigger = 1;
				modified = true;
			}
			if (checkRaster.Checked)
			{
				
					if(trigger == 1)
						trigger = 2;
					else
						trigger = 0;
				modified = true;
			}
			arg.Variables.GetVariable(_recordMode).ValueInt = trigger;
			arg.Variables.GetVariable(_sampleTime).ValueInt = sgRaster.CurrentValueId;
			arg.Variables.GetVariable(_valueDifference).ValueStr = sgDifference.CurrentValue;
			arg.Variables.GetVariable(_stopMemoryFull).ValueInt = checkStopFull.Checked ? 1 :0;
			arg.Variables.GetVariable(_stopTrigger).ValueInt = checkStop.Checked ? 1 : 0;
			arg.Variables.GetVariable(_startTrigger).ValueInt = checkStart.Checked ? 1 : 0;
			// Carries the variables, context and dictionary to ChangeVariable, which stores the
			// trigger values typed as text.
			DtmMethodArgument methodArg = new DtmMethodArgument(arg.Variables,arg.Context,arg.Dictionary,0,arg.ParameterList);
			methodArg.Cause = DtmMethodArgument.MethodCause.OTHERS;
			if(checkStart.Checked)
			{
				// The condition code is the one paired with each entry in initPage: 1 for "<", 0
				// for ">".
				arg.Variables.GetVariable(_startTriggerCondition).ValueInt = comboStart.ListEx();
				ptFu.ChangeVariable(_startTriggerValue,textStart.Text,methodArg,arg.ParameterList);
			}
			if(checkStop.Checked)
			{
				arg.Variables.GetVariable(_stopTriggerCondition).ValueInt = comboStop.ListEx();
				ptFu.ChangeVariable(_stopTriggerValue,textStop.Text,methodArg,arg.ParameterList);
			}
			// Both trigger values get this status and a Modified of 0, even when start or stop is
			// unchecked.
			arg.Variables.GetVariable(_startTriggerValue).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			arg.Variables.GetVariable(_startTriggerValue).Modified = 0;
			arg.Variables.GetVariable(_stopTriggerValue).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			arg.Variables.GetVariable(_stopTriggerValue).Modified = 0;
			// Reached only when neither raster nor difference recording is on. An unchecked
			// trigger box gets one message; a checked trigger box without difference gets the
			// other.
			if( !modified && !checkRaster.Checked )
			{
				if( !checkTrigger.Checked )
					arg.Context.SpecificFunctionContext.FdtExclamationBox( arg.Dictionary.Text("anna_sId_421") );
				if( checkTrigger.Checked && !checkDifference.Checked )
					arg.Context.SpecificFunctionContext.FdtExclamationBox( arg.Dictionary.Text("anna_sId_422") );
			}
			return modified;
	
		}

		/// <summary>
		/// Loads the stored settings into the controls. The call order matters because setting
		/// Checked raises the handlers below.
		/// </summary>
		protected override bool initPage( )
		{
			minimumSize.Height = 404;
			
			ZalvarenSubDeviceId subDev = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

			// The grey picture is used for the cap measuring type; every other type gets the
			// coloured one.
			if( subDev.MeasType == ZalvarenSubDeviceId.MeasuringTypes.cap )
				pictureArea.Image = PictureGenerator.LoadPictureFile(arg.Context.DtmPicturePath,  "Pages\\PgXX_TrendStartStop_Grau.png");
			else
				pictureArea.Image = PictureGenerator.LoadPictureFile(arg.Context.DtmPicturePath,  "Pages\\PgXX_TrendStartStop.png");

			
			labelHeader.Text = arg.Dictionary.Text("ben_sId_451");
			panelHeader.Visible = true;
			labelInfo.Text = arg.Dictionary.Text("ben_sId_452");
			checkRaster.Text = arg.Dictionary.Text("3855");
			checkTrigger.Text = arg.Dictionary.Text("ben_sId_450");
			checkDifference.Text = arg.Dictionary.Text("3856");

			ProTracFunctions ptFu = new ProTracFunctions();
			SelectionList selList = ptFu.TrendTriggeredValueList(arg);
			foreach( SelctionListItem item in selList.Items)
				sgTrigger.Add(item.NumValue, item.Label);
			sgTrigger.CurrentValueId = arg.Variables.GetVariable(_triggeredValue).ValueInt;
			// A stored -1 means no triggered value yet. The first list entry is taken and written
			// back so the unit code below matches it.
			if(sgTrigger.CurrentValueId == -1)
			{
				sgTrigger.CurrentValueId = selList.Items[0].NumValue;
				arg.Variables.GetVariable(_triggeredValue).ValueInt = sgTrigger.CurrentValueId;
			}
			arg.Variables.GetVariable(_triggerUnit).ValueInt = ptFu.TrendTriggerUnitCode(arg);
			selList = ptFu.TrendSampleTimeList(arg);
			foreach( SelctionListItem item in selList.Items)
				sgRaster.Add(item.NumValue, item.Label);
			sgRaster.CurrentValueId = arg.Variables.GetVariable(_sampleTime).ValueInt;
			// An unset sample time falls back to the list entry with id 2000.
			if(sgRaster.CurrentValueId == -1)
				sgRaster.CurrentValueId = 2000;
			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			string unit = unitList.Unit(arg.Variables.GetVariable(_triggerUnit).ValueInt);
			uint tTriggered = (uint)(1 << arg.Variables.GetVariable(_triggeredValue).ValueInt);
			int precision = ptFu.FormatInfo(arg.Variables.GetVariable(_triggerUnit).ValueInt);
			// The difference is shown with the decimal places of the trigger unit.
			string diff = ptFu.GetFormatedValue(arg.Variables.GetVariable(_valueDifference).ValueDbl,precision);
			sgDifference.CurrentValue = diff;
			sgDifference.CurrentUnit = unit;
			// Setting checkTrigger raises checkTrigger_CheckedChanged, which checks
			// checkDifference when turned on and clears it, Start and Stop when turned off. So
			// each case sets checkDifference after checkTrigger, or in an order where that handler
			// gives the same result.
			checkTrigger.Checked = false;
			switch(arg.Variables.GetVariable(_recordMode).ValueInt)
			{
				case 0:
					checkRaster.Checked = true;
					// Mode 0 with either start or stop trigger stored still shows the trigger box
					// checked, so those settings stay visible.
					if(arg.Variables.GetVariable(_stopTrigger).ValueInt == 1 || arg.Variables.GetVariable(_startTrigger).ValueInt == 1)
						checkTrigger.Checked = true;
					else
						checkTrigger.Checked = false;
					checkDifference.Checked = false;
					break;
				case 1:
					checkRaster.Checked = false;
					checkTrigger.Checked = true;
					checkDifference.Checked = true;
					break;
				case 2:
					checkRaster.Checked = true;
					checkDifference.Checked = true;
					checkTrigger.Checked = true;
					break;
				default:
					checkRaster.Checked = true;
					checkTrigger.Checked = false;
					checkDifference.Checked = false;
					break;

			}
			string varName = DocumentationUtil.FormattedVariableValue(_triggeredValue,arg);	
			checkStart.Text =  arg.Dictionary.Text("ben_sId_261",varName);
			checkStop.Text = arg.Dictionary.Text("ben_sId_262",varName);
			checkStopFull.Text = arg.Dictionary.Text("3860");
			// Each combo pairs "<" with code 1 and ">" with code 0. SetListEx selects by stored
			// code; an unmatched code leaves index -1 and falls back to the first entry, "<".
			comboStart.AddItemEx("<",1);
			comboStart.AddItemEx(">",0);
			comboStop.AddItemEx("<",1);
			comboStop.AddItemEx(">",0);
			unitStart.Text = unit;
			unitStop.Text = unit;
			string valueStart = ptFu.GetFormatedValue(arg.Variables.GetVariable(_startTriggerValue).ValueDbl, precision);
			string valueStop = ptFu.GetFormatedValue(arg.Variables.GetVariable(_stopTriggerValue).ValueDbl, precision);
			textStart.Text = valueStart;
			textStop.Text = valueStop;
			comboStart.SetListEx(arg.Variables.GetVariable(_startTriggerCondition).ValueInt);
			if(comboStart.SelectedIndex == -1)
				comboStart.SelectedIndex = 0;
			comboStop.SetListEx(arg.Variables.GetVariable(_stopTriggerCondition).ValueInt);
			if(comboStop.SelectedIndex == -1)
				comboStop.SelectedIndex = 0;
			// These come after the mode switch so that the trigger handler clearing Start and Stop
			// cannot overwrite the stored flags.
			checkStopFull.Checked = arg.Variables.GetVariable(_stopMemoryFull).ValueInt ==1 ? true : false;
			checkStop.Checked = arg.Variables.GetVariable(_stopTrigger).ValueInt ==1 ? true : false;
			checkStart.Checked = arg.Variables.GetVariable(_startTrigger).ValueInt ==1 ? true : false;
			// Called directly because the handlers fire only on a real change, and an unchanged
			// checkbox would leave the layout stale.
			setEnabled();
			return true;
		}
		/// <summary>
		/// Visibility of the start, stop and difference controls follows checkTrigger; start and
		/// stop inputs are enabled only by their own checkboxes. sgRaster and sgDifference are
		/// enabled by their own handlers, not here.
		/// </summary>
		private void setEnabled()
		{
			comboStart.Visible     = checkTrigger.Checked;
			textStart.Visible	    = checkTrigger.Checked;
			unitStart.Visible      = checkTrigger.Checked;
			textStop.Visible	    = checkTrigger.Checked;
			unitStop.Visible       = checkTrigger.Checked;
			comboStop.Visible      = checkTrigger.Checked;
			checkDifference.Visible= checkTrigger.Checked;
			sgDifference.Visible   = checkTrigger.Checked;
			checkStart.Visible     = checkTrigger.Checked;
			checkStop.Visible      = checkTrigger.Checked;
			sgTrigger.Enabled = checkTrigger.Checked;
			comboStart.Enabled = checkStart.Checked;
			textStart.Enabled  = checkStart.Checked;
			unitStart.Enabled  = checkStart.Checked;
			comboStop.Enabled  = checkStop.Checked;
			textStop.Enabled   = checkStop.Checked;
			unitStop.Enabled   = checkStop.Checked;
			panelMvTrigger.Visible = true;
			panelEvTrigger.Visible = false;
		}


		/// <summary>
		/// Refreshes unit labels, captions and formatted values after the triggered value and its
		/// unit code have changed in arg.Variables.
		/// </summary>
		private void updateUnits()
		{
			ProTracFunctions ptFu = new ProTracFunctions();
			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			string unit = unitList.Unit(arg.Variables.GetVariable(_triggerUnit).ValueInt);
			sgDifference.CurrentUnit = unit;
			unitStart.Text = unit;
			unitStop.Text  = unit;
			string varName = DocumentationUtil.FormattedVariableValue(_triggeredValue,arg);	
			checkStart.Text =  arg.Dictionary.Text("ben_sId_261",varName);
			checkStop.Text = arg.Dictionary.Text("ben_sId_262",varName);
			uint tTriggered = (uint)(1 << arg.Variables.GetVariable(_triggeredValue).ValueInt);
			int precision = ptFu.FormatInfo(arg.Variables.GetVariable(_triggerUnit).ValueInt);

			// The difference is reformatted from the text shown, so user input is kept. Start and
			// stop texts are reloaded from the stored variables, which replaces any unsaved
			// typing.
			sgDifference.CurrentValue = ptFu.GetFormatedValueDbl( sgDifference.CurrentValue, precision );
			textStart.Text = ptFu.GetFormatedValue(arg.Variables.GetVariable(_startTriggerValue).ValueDbl, precision);
			textStop.Text = ptFu.GetFormatedValue(arg.Variables.GetVariable(_stopTriggerValue).ValueDbl, precision);

		}
		#endregion

		#region Events
		private void checkRaster_CheckedChanged(object sender, System.EventArgs e)
		{
			sgRaster.Enabled = checkRaster.Checked;
		}

		private void checkDifference_CheckedChanged(object sender, System.EventArgs e)
		{
			sgDifference.Enabled = checkDifference.Checked;
		}

        private void sgTrigger_ValueChanged(object sender, EventArgs e)
        {
            // Writes the new selection and its unit code at once, before ValidatePage, because
            // updateUnits reads both from arg.Variables.
            arg.Variables.GetVariable(_triggeredValue).ValueInt = sgTrigger.CurrentValueId;
            ProTracFunctions ptFu = new ProTracFunctions();
            arg.Variables.GetVariable(_triggerUnit).ValueInt = ptFu.TrendTriggerUnitCode(arg);
            updateUnits();
            setEnabled();
        }

		private void checkStart_CheckedChanged(object sender, System.EventArgs e)
		{
			setEnabled();
		}

		private void checkStop_CheckedChanged(object sender, System.EventArgs e)
		{
			setEnabled();
		}

		/// <summary>
		/// Unchecking clears the dependent checkboxes so no hidden setting stays on. Checking turns
		/// on value difference by default. Each change may raise its own handler, and the last
		/// setEnabled covers the final state.
		/// </summary>
		private void checkTrigger_CheckedChanged(object sender, System.EventArgs e)
		{
			if( checkTrigger.Checked == false )
			{
				checkDifference.Checked = false;
				checkStart.Checked = false;
				checkStop.Checked = false;
			}
			else
				checkDifference.Checked = true;
			setEnabled();
		}


		#endregion







	}

}
