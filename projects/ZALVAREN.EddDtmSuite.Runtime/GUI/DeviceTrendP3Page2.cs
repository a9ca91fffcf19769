/*
 * A wizard page for setting how a device records either its trend memory or its echo curve memory:
 * on a time raster, on a change in the measured value, or between start and stop thresholds.
 * initPage looks up the device variable names through P3Functions, switching to the echo-storage
 * names when the page runs under an EchoCurveStorageNavigator. It then fills the lists and check
 * boxes from those variables. The event handlers keep the controls consistent through setEnabled
 * and updateUnits. ValidatePage writes the control state back into the variables, encodes the
 * record mode, and shows a message box when no recording condition is usable. The name fields and
 * echoStorage are set in initPage, so the handlers and ValidatePage only work after initPage has
 * run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using ZALVAREN.EddDtmSuite.sgControls;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Assistentenseite zur Einstellung der Trend- bzw. Echokurvenspeicher-Aufzeichnung
	/// </summary>
	public class DeviceTrendP3Page2 : AssistentPageBase
	{
        internal static int marginLeft = 30;

        /// <summary>
        /// Speichert, ob der Echo-Speicher oder der Status-/Menüwert-Speicher verwendet wird
        /// </summary>
        private bool echoStorage;
        private CheckBox checkDifference;
        private CheckBox checkRaster;
        private sgTextBox sgDifference;
        private sgDropdownList sgRaster;
        private sgDropdownList sgTrigger;
        private Label unitStop;
        private Label unitStart;
        private TextBox textStop;
        private TextBox textStart;
        private ComboBoxEx comboStop;
        private ComboBoxEx comboStart;
        private CheckBox checkStopFull;
        private CheckBox checkStop;
        private CheckBox checkStart;
        private CheckBox checkTrigger;
        private Label labelInfo;
        /// <summary>
        /// Holds the measured-value trigger controls: the difference check box and value, plus the
        /// start and stop condition, value and unit.
        /// </summary>
        private Panel panelMvTrigger;
        /// <summary>
        /// Holds the failure and maintenance check boxes. It is used only for echo storage when
        /// trigger entry 2 is selected, and initPage moves it onto the position of panelMvTrigger
        /// so that the two panels overlay each other.
        /// </summary>
        private Panel panelEvTrigger;
        private CheckBox checkFailure;
        private CheckBox checkMaintenance;
        private PictureBox pictureArea;

        // Namen der Variablen
        private string _sampleTime = "Trend_SampleTime_ms";
        /// <summary>
        /// These defaults for the variable names, including _sampleTime above, are replaced in
        /// initPage by the names P3Functions returns, and again by the echo-storage names when
        /// echoStorage is true.
        /// </summary>
        private string _valueDifference = "Trend_ValueDifference";
        private string _recordMode = "Trend_RecordMode";
        private string _triggeredValue = "Trend_TriggeredValue";
        private string _startTriggerValue = "Trend_StartTriggerValue";
        private string _stopTriggerValue = "Trend_StopTriggerValue";
        private string _startTriggerCondition = "Trend_StartTriggerCondition";
        private string _stopTriggerCondition = "Trend_StopTriggerCondition";
        private string _stopMemoryFull = "Trend_StopMemoryFull";
        private string _stopTrigger = "Trend_StopTrigger";
        private string _startTrigger = "Trend_StartTrigger";

        /// <summary>
        /// Unlike the other names, this one is not looked up through P3Functions; initPage resets
        /// it to this literal or to "EchoStorage_TriggerUnit".
        /// </summary>
        private string _triggerUnit = "TrendTriggerUnit";
        /// <summary>
        /// Assigned only in the echo-storage branch of initPage, and read or written only in
        /// echo-storage code paths.
        /// </summary>
        private string _eventTrigger = "";

        /// <summary>
        /// Die verwendeten Controls zur GUI-Darstellung
        /// </summary>
		private System.ComponentModel.Container components = null;
		
        /// <summary>
        /// Konstruktor und Erzeugung der zur GUI verwendeten Komponenten
        /// </summary>
		public DeviceTrendP3Page2()
		{
			// Only builds and lays out the controls; their texts, list entries and states are
			// filled in later by initPage.
			InitializeComponent();
		}

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit Dispose, not from a finalizer,
			// before the base class cleans up.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Designer layout. panelPicture, panelEdit, panelHeader, labelHeader, lblHdInfo and
        /// vvoProgressBar1 come from the base page; the measured-value and event trigger panels are
        /// nested inside panelEdit, and layout is suspended until every child is added.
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
            this.comboStop = new ZALVAREN.EddDtmSuite.Runtime.GUI.ComboBoxEx();
            this.comboStart = new ZALVAREN.EddDtmSuite.Runtime.GUI.ComboBoxEx();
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
            this.labelHeader.Name = "labelHeader";
            this.lblHdInfo.Name = "lblHdInfo";
            this.vvoProgressBar1.Name = "vvoProgressBar1";
            // 
            // checkDifference
            // 
            this.checkDifference.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkDifference.Location = new System.Drawing.Point(6, 0);
            this.checkDifference.Name = "checkDifference";
            this.checkDifference.Size = new System.Drawing.Size(234, 24);
            this.checkDifference.TabIndex = 6;
            this.checkDifference.Text = "Bei Messwertdifferenz";
            this.checkDifference.CheckedChanged += new System.EventHandler(this.checkDifference_CheckedChanged);
            // 
            // checkRaster
            // 
            this.checkRaster.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkRaster.Location = new System.Drawing.Point(24, 12);
            this.checkRaster.Name = "checkRaster";
            this.checkRaster.Size = new System.Drawing.Size(252, 24);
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
            this.sgDifference.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
            this.sgDifference.FormatInfo = 0;
            this.sgDifference.HelpLink = null;
            this.sgDifference.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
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
            this.sgRaster.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgRaster.Enabled = false;
            this.sgRaster.HelpLink = null;
            this.sgRaster.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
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
            this.sgTrigger.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTrigger.HelpLink = null;
            this.sgTrigger.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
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
            this.unitStop.Location = new System.Drawing.Point(390, 60);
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
            this.textStop.Location = new System.Drawing.Point(306, 60);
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
            this.comboStop.Location = new System.Drawing.Point(258, 60);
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
            this.checkStopFull.Location = new System.Drawing.Point(24, 162);
            this.checkStopFull.Name = "checkStopFull";
            this.checkStopFull.Size = new System.Drawing.Size(522, 18);
            this.checkStopFull.TabIndex = 20;
            this.checkStopFull.Text = "Aufzeichnung stoppen wenn Speicher voll";
            // 
            // checkStop
            // 
            this.checkStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkStop.Location = new System.Drawing.Point(6, 60);
            this.checkStop.Name = "checkStop";
            this.checkStop.Size = new System.Drawing.Size(234, 24);
            this.checkStop.TabIndex = 19;
            this.checkStop.Text = "Stop";
            this.checkStop.CheckedChanged += new System.EventHandler(this.checkStop_CheckedChanged);
            // 
            // checkStart
            // 
            this.checkStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkStart.Location = new System.Drawing.Point(6, 30);
            this.checkStart.Name = "checkStart";
            this.checkStart.Size = new System.Drawing.Size(234, 24);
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
            this.checkTrigger.Size = new System.Drawing.Size(252, 24);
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
            this.panelMvTrigger.Size = new System.Drawing.Size(462, 84);
            this.panelMvTrigger.TabIndex = 28;
            // 
            // panelEvTrigger
            // 
            this.panelEvTrigger.Controls.Add(this.checkMaintenance);
            this.panelEvTrigger.Controls.Add(this.checkFailure);
            this.panelEvTrigger.Location = new System.Drawing.Point(534, 84);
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

        /// <summary>
        /// Die benötigten Daten, bevor zur nächsten Arbeits-Seite gesprungen wird.
        /// Hier: Alle Startwerte, die für die Parametrierung der Trend-Funktion im HART Filed Device benötigt werden.
        /// </summary>
        /// <returns>true wenn alle Startwerte so angegeben sind, wie sie in den benötigten Funktionen benötigt werden, ansonsten false</returns>
        public override bool ValidatePage()
        {
            // Stays false unless a usable trigger or the time raster is selected; the variables
            // below are written either way.
            bool bvalid = false;
            int iCheckMode = 0;

            // The function set is resolved from the context's namespace and cast to P3Functions,
            // which supplies the unit codes and ChangeVariable.
            P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            // Builds a single-bit mask from the stored triggered value, for example 3 gives 1u <<
            // 3 = 8; it uses the value stored before the next step overwrites it.
            uint value = 1u << arg.Variables.GetVariable(_triggeredValue).ValueInt;
            int decimal_digits = funcs.TrendRecordedValuesFormatInfo(arg, value, arg.Variables.GetVariable(_triggerUnit).ValueInt);

            // The current drop-down selection is stored before the branches below test
            // sgTrigger.CurrentValueId.
            arg.Variables.GetVariable(_triggeredValue).ValueInt = sgTrigger.CurrentValueId;

            if (echoStorage)
            {
                // The unit code is recomputed for the selection just written, so the stored unit
                // matches the triggered value.
                arg.Variables.GetVariable(_triggerUnit).ValueInt = funcs.TrendTriggerUnitCodeForEchoStorage(arg);

                // Outside the event entry 2, a trigger counts only if the value-difference
                // condition is checked.
                if (checkTrigger.Checked == true && checkDifference.Checked == true && sgTrigger.CurrentValueId != 2)
                {
                    iCheckMode = 1;
                    bvalid = true;
                }

                // With event entry 2, at least one of failure or maintenance must be checked for
                // the trigger to count.
                if (checkTrigger.Checked == true && sgTrigger.CurrentValueId == 2)
                {
                    if (checkFailure.Checked == true || checkMaintenance.Checked == true)
                    {
                        iCheckMode = 1;
                        bvalid = true;
                    }
                }

                // Combines raster and trigger: trigger plus raster gives 2, raster alone gives 0,
                // and trigger alone keeps 1.
                if (checkRaster.Checked == true)
                {
                    if (iCheckMode == 1)
                        iCheckMode = 2;
                    else
                        iCheckMode = 0;
                    bvalid = true;
                }

                // When nothing is selected, iCheckMode is still 0 and is written, even though
                // bvalid stays false.
                arg.Variables.GetVariable(_recordMode).ValueInt = iCheckMode;

                // The selected list id is stored, not the list position; initPage uses the same
                // ids when it reads the value back.
                arg.Variables.GetVariable(_sampleTime).ValueInt = sgRaster.CurrentValueId;
                // The difference is stored as the text shown in the control, not as a parsed
                // number.
                arg.Variables.GetVariable(_valueDifference).ValueStr = sgDifference.CurrentValue;
                arg.Variables.GetVariable(_stopMemoryFull).ValueInt = (checkStopFull.Checked == true) ? 1 : 0;

                // Encodes the event check boxes: failure only gives 0, maintenance only gives 1,
                // both give 2; initPage decodes the same values.
                if (sgTrigger.CurrentValueId == 2)
                {
                    iCheckMode = -1;
                    if (checkFailure.Checked == true)
                        iCheckMode = 0;
                    if (checkMaintenance.Checked == true)
                    {
                        if (iCheckMode == 0)
                            iCheckMode = 2;
                        else
                            iCheckMode = 1;
                    }
                    // -1 means neither box is checked, so the stored event trigger keeps its old
                    // value.
                    if (iCheckMode != -1)
                        arg.Variables.GetVariable(_eventTrigger).ValueInt = iCheckMode;
                }
                else
                {
                    // Outside the event entry, the start and stop flags are always written, even
                    // when their check boxes are hidden.
                    arg.Variables.GetVariable(_stopTrigger).ValueInt = (checkStop.Checked == true) ? 1 : 0;
                    arg.Variables.GetVariable(_startTrigger).ValueInt = (checkStart.Checked == true) ? 1 : 0;

                    // A single argument with cause OnlineMenu is shared by the start and stop
                    // ChangeVariable calls.
                    DtmMethodArgument DtmMethodParam = new DtmMethodArgument(
                        arg.Variables, arg.Context, arg.Dictionary, 0, arg.ParameterList);
                    DtmMethodParam.Cause = DtmMethodArgument.MethodCause.OnlineMenu;

                    if (checkStart.Checked == true)
                    {
                        // ListEx returns the number attached to the selected item: 1 for ">" and 0
                        // for "<", as added in initPage.
                        arg.Variables.GetVariable(_startTriggerCondition).ValueInt = comboStart.ListEx();
                        // The typed text is handed to ChangeVariable as it stands, so conversion
                        // to the variable's type happens there.
                        funcs.ChangeVariable(_startTriggerValue, textStart.Text, DtmMethodParam, arg.ParameterList);
                    }
                    if (checkStop.Checked == true)
                    {
                        arg.Variables.GetVariable(_stopTriggerCondition).ValueInt = comboStop.ListEx();
                        funcs.ChangeVariable(_stopTriggerValue, textStop.Text, DtmMethodParam, arg.ParameterList);
                    }

                    // Evt. geänderte Werte der Variablen als 'nicht modifiziert' kennzeichnen
                    arg.Variables.GetVariable(_startTriggerValue).Status = InstanceDataStatusTypes.allDataLoaded;
                    arg.Variables.GetVariable(_startTriggerValue).Modified = 0;
                    // Both trigger values are reset, even when only one of them, or neither, was
                    // changed above.
                    arg.Variables.GetVariable(_stopTriggerValue).Status = InstanceDataStatusTypes.allDataLoaded;
                    arg.Variables.GetVariable(_stopTriggerValue).Modified = 0;
                }

                // The three conditions below exclude each other, so at most one message box
                // appears, naming the part that is missing.
                if (bvalid == false)
                {
                    if (checkRaster.Checked == false)
                    {
                        // Neither raster nor trigger is selected.
                        if (checkTrigger.Checked == false)
                            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("welsalio_sId_421"));
                        // The trigger is on, but the value-difference condition is off.
                        if (checkTrigger.Checked == true && sgTrigger.CurrentValueId != 2 && checkDifference.Checked == false)
                            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("welsalio_sId_422"));
                        // The event trigger is on, but no event check box is set.
                        if (checkTrigger.Checked == true && sgTrigger.CurrentValueId == 2 &&
                            checkFailure.Checked == false && checkMaintenance.Checked == false)
                            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("welsalio_sId_423"));
                    }
                }
            }
            else
            {
                // The trend-memory branch has no event entry, so only the difference condition can
                // make the trigger valid.
                arg.Variables.GetVariable(_triggerUnit).ValueInt = funcs.TrendTriggerUnitCode(arg);

                if (checkTrigger.Checked == true && checkDifference.Checked == true)
                {
                    iCheckMode = 1;
                    bvalid = true;
                }

                // Same encoding as the echo branch: trigger plus raster gives 2, raster alone
                // gives 0, trigger alone gives 1.
                if (checkRaster.Checked == true)
                {
                    if (iCheckMode == 1)
                        iCheckMode = 2;
                    else
                        iCheckMode = 0;
                    bvalid = true;
                }

                arg.Variables.GetVariable(_recordMode).ValueInt = iCheckMode;

                arg.Variables.GetVariable(_sampleTime).ValueInt = sgRaster.CurrentValueId;
                arg.Variables.GetVariable(_valueDifference).ValueStr = sgDifference.CurrentValue;
                arg.Variables.GetVariable(_stopMemoryFull).ValueInt = (checkStopFull.Checked == true) ? 1 : 0;
                // Unlike the echo branch, the start and stop flags and values are written for
                // every trigger selection.
                arg.Variables.GetVariable(_stopTrigger).ValueInt = (checkStop.Checked == true) ? 1 : 0;
                arg.Variables.GetVariable(_startTrigger).ValueInt = (checkStart.Checked == true) ? 1 : 0;

                DtmMethodArgument DtmMethodParam = new DtmMethodArgument(
                    arg.Variables, arg.Context, arg.Dictionary, 0, arg.ParameterList);
                DtmMethodParam.Cause = DtmMethodArgument.MethodCause.OnlineMenu;

                // The start condition and value are written only when their check box is set;
                // otherwise the stored values are left as they are.
                if (checkStart.Checked == true)
                {
                    arg.Variables.GetVariable(_startTriggerCondition).ValueInt = comboStart.ListEx();
                    funcs.ChangeVariable(_startTriggerValue, textStart.Text, DtmMethodParam, arg.ParameterList);
                }
                if (checkStop.Checked == true)
                {
                    arg.Variables.GetVariable(_stopTriggerCondition).ValueInt = comboStop.ListEx();
                    funcs.ChangeVariable(_stopTriggerValue, textStop.Text, DtmMethodParam, arg.ParameterList);
                }

                // Evt. geänderte Werte der Variablen als 'nicht modifiziert' kennzeichnen
                arg.Variables.GetVariable(_startTriggerValue).Status = InstanceDataStatusTypes.allDataLoaded;
                arg.Variables.GetVariable(_startTriggerValue).Modified = 0;
                arg.Variables.GetVariable(_stopTriggerValue).Status = InstanceDataStatusTypes.allDataLoaded;
                arg.Variables.GetVariable(_stopTriggerValue).Modified = 0;

                // Only the two causes below are possible here, because this branch has no event
                // trigger.
                if (bvalid == false)
                {
                    if (checkRaster.Checked == false)
                    {
                        if (checkTrigger.Checked == false)
                            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("welsalio_sId_421"));
                        if (checkTrigger.Checked == true && checkDifference.Checked == false)
                            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("welsalio_sId_422"));
                    }
                }
            }

            // Reports whether raster or a usable trigger was chosen; the variables have already
            // been written whatever the result.
            return bvalid;
        }

        /// <summary>
        /// Initialisierung der Seite anhand der in Pseudovariablen (von Seite 1 & 2) gesicherten Parameter.
        /// </summary>
        protected override bool initPage()
        {
            // Sets the minimum page height to 404 pixels.
            minimumSize.Height = 404;
            // The device type id picks the picture: the flex measuring type gets the grey variant,
            // every other type the default image.
            ZalvarenSubDeviceId devID = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            switch (devID.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    pictureArea.Image = PictureGenerator.LoadPictureFile(arg.Context.DtmPicturePath, @"Pages\PgXX_TrendStartStop_Grau.png");
                    break;
                default:
                    pictureArea.Image = PictureGenerator.LoadPictureFile(arg.Context.DtmPicturePath, @"Pages\PgXX_TrendStartStop.png");
                    break;
            }


            // Each call sets the names again from the function set, so the page can be
            // re-initialised for the other memory type.
            P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

            _sampleTime = funcs.GetParNameTrendSampleTimeMs();
            _valueDifference = funcs.GetParNameTrendValueDifference();
            _recordMode = funcs.GetParNameTrendRecordMode();
            _triggeredValue = funcs.GetParNameTrendTriggeredValue();
            _startTriggerValue = funcs.GetParNameTrendStartTriggerValue();
            _stopTriggerValue = funcs.GetParNameTrendStopTriggerValue();
            _startTriggerCondition = funcs.GetParNameTrendStartTriggerCondition();
            _stopTriggerCondition = funcs.GetParNameTrendStopTriggerCondition();
            _stopMemoryFull = funcs.GetParNameTrendStopMemoryFull();
            _stopTrigger = funcs.GetParNameTrendStopTrigger();
            _startTrigger = funcs.GetParNameTrendStartTrigger();

            _triggerUnit = "TrendTriggerUnit";

            // Every later choice depends on this flag: the variable names, the selection lists,
            // the default raster and the event panel.
            echoStorage = (this.navigator is EchoCurveStorageNavigator);

            // Labels der Controls initialisieren
            if (echoStorage == true)
            {
                // Both branches set the same header and info texts; only the echo branch also
                // changes the variable names.
                labelHeader.Text = arg.Dictionary.Text("torberio_sId_451");
                panelHeader.Visible = true;
                labelInfo.Text = arg.Dictionary.Text("torberio_sId_452");

                // These names replace the trend names assigned above, so all later variable access
                // uses the echo-storage variables.
                _triggeredValue = funcs.GetParNameEchoStorageTriggeredValue();
                _sampleTime = funcs.GetParNameEchoStorageSampleTimes();
                _valueDifference = funcs.GetParNameEchoStorageValueDifference();
                _recordMode = funcs.GetParNameEchoStorageRecordMode();
                _startTriggerValue = funcs.GetParNameEchoStorageStartTriggerValue();
                _stopTriggerValue = funcs.GetParNameEchoStorageStopTriggerValue();
                _startTriggerCondition = funcs.GetParNameEchoStorageStartTriggerCondition();
                _stopTriggerCondition = funcs.GetParNameEchoStorageStopTriggerCondition();
                _stopMemoryFull = funcs.GetParNameEchoStorageStopMemoryFull();
                _stopTrigger = funcs.GetParNameEchoStorageStopTrigger();
                _startTrigger = funcs.GetParNameEchoStorageStartTrigger();

                _triggerUnit = "EchoStorage_TriggerUnit";

                // The event trigger variable exists only for echo storage.
                _eventTrigger = funcs.GetParNameEchoStorageEventTrigger();
            }
            else
            {
                labelHeader.Text = arg.Dictionary.Text("torberio_sId_451");
                panelHeader.Visible = true;
                labelInfo.Text = arg.Dictionary.Text("torberio_sId_452");
            }

            checkRaster.Text = arg.Dictionary.Text("3855");
            checkTrigger.Text = arg.Dictionary.Text("torberio_sId_450");
            checkDifference.Text = arg.Dictionary.Text("3856");

            SelectionList SL;
            if (echoStorage == true)
                SL = funcs.TrendTriggeredValueListForEchoStorage(arg);
            else
                SL = funcs.TrendTriggeredValueList(arg);

            // Each list entry adds its number as the id and its label as the displayed text.
            foreach (SelctionListItem item in SL.Items)
            {
                sgTrigger.Add(item.NumValue, item.Label);
            }
            // -1 means no stored selection; the first list entry is then used and written back.
            // This needs the list to have at least one entry, because SL.Items[0] would fail on an
            // empty list.
            sgTrigger.CurrentValueId = arg.Variables.GetVariable(_triggeredValue).ValueInt;
            if (sgTrigger.CurrentValueId == -1)
            {
                sgTrigger.CurrentValueId = SL.Items[0].NumValue;
                arg.Variables.GetVariable(_triggeredValue).ValueInt = sgTrigger.CurrentValueId;
            }

            // The unit code is derived from the triggered value just fixed above, so it has to
            // follow that step.
            if (echoStorage == true)
                arg.Variables.GetVariable(_triggerUnit).ValueInt = funcs.TrendTriggerUnitCodeForEchoStorage(arg);
            else
                arg.Variables.GetVariable(_triggerUnit).ValueInt = funcs.TrendTriggerUnitCode(arg);

            if (echoStorage == true)
                SL = funcs.TrendSampleTimeListForEchoStorage();
            else
                SL = funcs.TrendSampleTimeList(arg);
            foreach (SelctionListItem item in SL.Items)
            {
                sgRaster.Add(item.NumValue, item.Label);
            }
            sgRaster.CurrentValueId = arg.Variables.GetVariable(_sampleTime).ValueInt;
            // A missing sample time falls back to id 10 for echo storage or 1000 for trend memory;
            // the variable is written only later, by ValidatePage.
            if (sgRaster.CurrentValueId == -1)
            {
                if (echoStorage == true)
                    sgRaster.CurrentValueId = 10;
                else
                    sgRaster.CurrentValueId = 1000;
            }

            // Triggerwert
            UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            // CurUnit is shared by the difference field and both start and stop unit labels below.
            string CurUnit = units.Unit(arg.Variables.GetVariable(_triggerUnit).ValueInt);

            uint recordValue = 1u << arg.Variables.GetVariable(_triggeredValue).ValueInt;
            // The number of decimal places depends on the triggered value bit and its unit, and is
            // reused for the difference and both threshold values.
            int decimal_digits = funcs.TrendRecordedValuesFormatInfo(arg, recordValue, arg.Variables.GetVariable(_triggerUnit).ValueInt);
            string s = funcs.GetFormatedValue(arg.Variables.GetVariable(_valueDifference).ValueDbl, decimal_digits);
            sgDifference.CurrentValue = s;
            sgDifference.CurrentUnit = CurUnit;

            // Check Modus eintragen
            checkTrigger.Checked = false;
            // Decodes the record mode. 0 means raster only, with the trigger box set when a start
            // or stop flag is stored. 1 means trigger with difference. 2 means both. Any other
            // value gives raster only.
            switch (arg.Variables.GetVariable(_recordMode).ValueInt)
            {
                case 0: 
                    checkRaster.Checked = true;
                    if (arg.Variables.GetVariable(_stopTrigger).ValueInt == 1 || arg.Variables.GetVariable(_startTrigger).ValueInt == 1)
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

            // The formatted triggered value is inserted into the start and stop labels;
            // updateUnits repeats this whenever the selection changes.
            string TriggerText = DocumentationUtil.FormattedVariableValue(_triggeredValue, arg);
            checkStart.Text = arg.Dictionary.Text("torberio_sId_261", TriggerText);
            checkStop.Text = arg.Dictionary.Text("torberio_sId_262", TriggerText);
            checkStopFull.Text = arg.Dictionary.Text("3860");

            // The number attached to each item is what ListEx returns and SetListEx matches.
            comboStart.AddItemEx(">", 1);
            comboStart.AddItemEx("<", 0);
            comboStop.AddItemEx(">", 1);
            comboStop.AddItemEx("<", 0);
            unitStart.Text = CurUnit;
            unitStop.Text = CurUnit;


            string startvalue = funcs.GetFormatedValue(arg.Variables.GetVariable(_startTriggerValue).ValueDbl, decimal_digits);
            string stopvalue = funcs.GetFormatedValue(arg.Variables.GetVariable(_stopTriggerValue).ValueDbl, decimal_digits);

            textStart.Text = startvalue;
            textStop.Text = stopvalue;

            // If the stored condition matches no item, index 0, which is ">", is selected.
            comboStart.SetListEx(arg.Variables.GetVariable(_startTriggerCondition).ValueInt);
            if (comboStart.SelectedIndex == -1)
                comboStart.SelectedIndex = 0;

            comboStop.SetListEx(arg.Variables.GetVariable(_stopTriggerCondition).ValueInt);
            if (comboStop.SelectedIndex == -1)
                comboStop.SelectedIndex = 0;

            // The start and stop boxes are set after the record-mode switch, because turning
            // checkTrigger off in that switch clears them through its handler.
            checkStopFull.Checked = (arg.Variables.GetVariable(_stopMemoryFull).ValueInt == 1);
            checkStop.Checked = (arg.Variables.GetVariable(_stopTrigger).ValueInt == 1);
            checkStart.Checked = (arg.Variables.GetVariable(_startTrigger).ValueInt == 1);

            if (echoStorage == true)
            {
                // Putting the event panel where the measured-value panel sits lets setEnabled
                // switch between the two just by visibility.
                panelEvTrigger.Location = panelMvTrigger.Location;

                checkFailure.Text = arg.Dictionary.Text("torberio_sId_467");
                checkMaintenance.Text = arg.Dictionary.Text("torberio_sId_468");
                // Decodes the encoding written by ValidatePage: 0 means failure, 1 means
                // maintenance, 2 means both, anything else means neither.
                switch (arg.Variables.GetVariable(_eventTrigger).ValueInt)
                {
                    case 0:
                        checkFailure.Checked = true;
                        checkMaintenance.Checked = false;
                        break;
                    case 1:
                        checkFailure.Checked = false;
                        checkMaintenance.Checked = true;
                        break;
                    case 2:
                        checkFailure.Checked = true;
                        checkMaintenance.Checked = true;
                        break;

                    default:
                        checkFailure.Checked = false;
                        checkMaintenance.Checked = false;
                        break;
                }
            }

            // Runs last, so visibility reflects the final state of every check box set above.
            setEnabled();

            return true;
        }

        /// <summary>
        /// Steuerung der Aktivierung der Controls anhand des aktuellen Zustands
        /// </summary>
        private void setEnabled()
        {
            // The trigger inputs are shown only while the trigger box is checked; sgRaster is
            // handled separately, in checkRaster_CheckedChanged.
            comboStart.Visible = checkTrigger.Checked;
            textStart.Visible = checkTrigger.Checked;
            unitStart.Visible = checkTrigger.Checked;
            textStop.Visible = checkTrigger.Checked;
            unitStop.Visible = checkTrigger.Checked;
            comboStop.Visible = checkTrigger.Checked;
            checkDifference.Visible = checkTrigger.Checked;
            sgDifference.Visible = checkTrigger.Checked;
            checkStart.Visible = checkTrigger.Checked;
            checkStop.Visible = checkTrigger.Checked;

            sgTrigger.Enabled = checkTrigger.Checked;
            // Start and stop inputs stay visible with the trigger but are enabled only by their
            // own check box.
            comboStart.Enabled = checkStart.Checked;
            textStart.Enabled = checkStart.Checked;
            unitStart.Enabled = checkStart.Checked;
            comboStop.Enabled = checkStop.Checked;
            textStop.Enabled = checkStop.Checked;
            unitStop.Enabled = checkStop.Checked;

            // The measured-value panel is hidden only for echo storage with entry 2, even when the
            // trigger is off. The event panel also needs the trigger to be checked, so in that
            // case neither panel shows.
            panelMvTrigger.Visible = !(echoStorage == true && sgTrigger.CurrentValueId == 2);
            panelEvTrigger.Visible = (echoStorage == true && sgTrigger.CurrentValueId == 2 && checkTrigger.Checked);
        }

        /// <summary>
        /// update über Unit 
        /// </summary>
        private void updateUnits()
        {
            // Reads the unit from the stored unit variable, so callers must update that variable
            // first, as sgTrigger_ValueChanged does.
            P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);

            string s = units.Unit(arg.Variables.GetVariable(_triggerUnit).ValueInt);

            sgDifference.CurrentUnit = s;
            unitStart.Text = s;
            unitStop.Text = s;

            string TriggerText = DocumentationUtil.FormattedVariableValue(_triggeredValue, arg);
            checkStart.Text = arg.Dictionary.Text("torberio_sId_261", TriggerText);
            checkStop.Text = arg.Dictionary.Text("torberio_sId_262", TriggerText);

            uint recordValue = 1u << arg.Variables.GetVariable(_triggeredValue).ValueInt;
            int decimal_digits = funcs.TrendRecordedValuesFormatInfo(arg, recordValue, arg.Variables.GetVariable(_triggerUnit).ValueInt);
            // Re-formats the text currently in the difference field using the decimal places of
            // the new trigger.
            sgDifference.CurrentValue = funcs.GetFormatedValueDbl(sgDifference.CurrentValue, decimal_digits);

            // Start and stop texts are reloaded from the variables, so unsaved text typed in these
            // fields is replaced.
            string startvalue = funcs.GetFormatedValue(arg.Variables.GetVariable(_startTriggerValue).ValueDbl, decimal_digits);
            string stopvalue = funcs.GetFormatedValue(arg.Variables.GetVariable(_stopTriggerValue).ValueDbl, decimal_digits);
            textStart.Text = startvalue;
            textStop.Text = stopvalue;
        }

        /// <summary>
        /// Aktiviert/ deaktiviert die Eingabe des Rasterzeit nach erfolgter Auswahl 
        /// </summary>
        /// <param name="sender">Wird nicht genutzt</param>
        /// <param name="e">Wird nicht genutzt</param>
        private void checkRaster_CheckedChanged(object sender, EventArgs e)
        {
            // Only the raster selection follows this box; the recorded mode is decided in
            // ValidatePage.
            sgRaster.Enabled = checkRaster.Checked;
        }

        /// <summary>
        /// Wird sgDifference.Enabled auf false gesetzt wird Change-Methode nicht ausgelößt, daher über check realisieren
        /// </summary>
        /// <param name="sender">Wird nicht genutzt</param>
        /// <param name="e">Wird nicht genutzt</param>
        private void checkDifference_CheckedChanged(object sender, EventArgs e)
        {
            // Enabling follows the check box directly.
            sgDifference.Enabled = checkDifference.Checked;
        }

        /// <summary>
        /// Bei Messwerterwechslung die Einheit auffuellen
        /// </summary>
        /// <param name="sender">Wird nicht genutzt</param>
        /// <param name="e">Wird nicht genutzt</param>
        private void sgTrigger_ValueChanged(object sender, EventArgs e)
        {
            // The selection is stored at once, because updateUnits reads the triggered value from
            // the variables to build the unit and label texts.
            arg.Variables.GetVariable(_triggeredValue).ValueInt = sgTrigger.CurrentValueId;

            P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            if (echoStorage == true)
                arg.Variables.GetVariable(_triggerUnit).ValueInt = funcs.TrendTriggerUnitCodeForEchoStorage(arg);
            else
                arg.Variables.GetVariable(_triggerUnit).ValueInt = funcs.TrendTriggerUnitCode(arg);
            // updateUnits needs the unit code written just above, and setEnabled then switches
            // panels, for example to the event panel when entry 2 is chosen for echo storage.
            updateUnits();
            setEnabled();
        }

        /// <summary>
        /// Aktiviert/ deaktiviert Eingabe für den Start-Triggerwert
        /// </summary>
        /// <param name="sender">Wird nicht genutzt</param>
        /// <param name="e">Wird nicht genutzt</param>
        private void checkStart_CheckedChanged(object sender, EventArgs e)
        {
            // Re-evaluates all states, because the enabled state of the start inputs depends on
            // this box.
            setEnabled();
        }

        /// <summary>
        /// Aktiviert/ deaktiviert Eingabe für den Stop-Triggerwert
        /// </summary>
        /// <param name="sender">Wird nicht genutzt</param>
        /// <param name="e">Wird nicht genutzt</param>
        private void checkStop_CheckedChanged(object sender, EventArgs e)
        {
            // Same as the start handler, for the stop inputs.
            setEnabled();
        }

        /// <summary>
        /// Keeps the sub-conditions consistent with the trigger box, then refreshes visibility
        /// through setEnabled.
        /// </summary>
        private void checkTrigger_CheckedChanged(object sender, EventArgs e)
        {
            if (checkTrigger.Checked == false)
            {
                // Turning the trigger off clears every sub-condition, so ValidatePage writes no
                // stale start or stop flag.
                checkDifference.Checked = false;
                checkStart.Checked = false;
                checkStop.Checked = false;
            }
            else
            {
                // For echo storage with entry 2, the event check boxes replace the difference
                // condition, so it stays off; in every other case turning the trigger on also
                // checks the difference box.
                if (sgTrigger.CurrentValueId == 2 && echoStorage == true)
                    checkDifference.Checked = false;
                else
                    checkDifference.Checked = true;
            }
            setEnabled();
        }
	}
}
