/*
 * Implements one page of a setup wizard that lets the user create a false-signal masking on the
 * connected sensor. initPage fills the labels and the two choice lists, sets units, calls
 * updateVisibleControls, and, when communication is possible, requests an upload of the distance,
 * status, profile and unit variables. CallbackMessage handles the communication results: a
 * dynamicValues reply fills the measured-distance field, and uploadGuiNonSync or falseSignal
 * results refresh the controls and trigger a new read. The button builds a masking request from
 * the current choices and sends it through onAction. The field distSensorUnitCode is written by
 * CallbackMessage and read by the button handler, so the unit sent depends on whether a distance
 * reply has already arrived.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// The panels, labelHeader, vvoProgressBar1, navigator, arg and onAction are not declared here,
	/// so they come from AssistentPageBase; the page only adds its own controls to panelPicture.
	/// </summary>
	public class FalseSignalPage : AssistentPageBase
	{
		private bool		downloadRequired;
		private sgLabel sgLabelInfo1;
		private sgLabel sgLabelHeader;
		private System.Windows.Forms.Button buttonNewFalseSignal;
		private sgNote sgNoteInfo;
		private sgDropdownList sgDropdownListCovered;
		private sgTextBox sgTextBoxDistSensor;
		private sgDropdownList sgDropdownListDecision;
		private sgTextBox sgTextBoxNewDistance;
		private sgLabel sgLabelButtonInfo;
		private sgTextBox sgTextBoxAktuell;
		private System.Windows.Forms.PictureBox pictInfoAktuell;
		/// <summary>
		/// Stays -1 until a dynamicValues reply carries a distance element. The button uses it only
		/// when it is 0 or more, so before any reply the DeviceUnit code is sent.
		/// </summary>
		private int distSensorUnitCode = -1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		internal static int marginLeft= 30;

		/// <summary>
		/// Releases the designer container, if one was created, before the base class disposes its
		/// own panels.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Only builds the controls with their designer texts. initPage later replaces every
		/// visible text with dictionary entries and adds the list items.
		/// </summary>
		public FalseSignalPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FalseSignalPage));
			this.sgLabelInfo1 = new sgLabel();
			this.sgLabelHeader = new sgLabel();
			this.buttonNewFalseSignal = new System.Windows.Forms.Button();
			this.sgNoteInfo = new sgNote();
			this.sgDropdownListCovered = new sgDropdownList();
			this.sgTextBoxDistSensor = new sgTextBox();
			this.sgDropdownListDecision = new sgDropdownList();
			this.sgTextBoxNewDistance = new sgTextBox();
			this.sgLabelButtonInfo = new sgLabel();
			this.sgTextBoxAktuell = new sgTextBox();
			this.pictInfoAktuell = new System.Windows.Forms.PictureBox();
			this.panelPicture.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictInfoAktuell);
			this.panelPicture.Controls.Add(this.sgTextBoxAktuell);
			this.panelPicture.Controls.Add(this.sgTextBoxNewDistance);
			this.panelPicture.Controls.Add(this.sgDropdownListDecision);
			this.panelPicture.Controls.Add(this.sgTextBoxDistSensor);
			this.panelPicture.Controls.Add(this.sgDropdownListCovered);
			this.panelPicture.Controls.Add(this.sgNoteInfo);
			this.panelPicture.Controls.Add(this.buttonNewFalseSignal);
			this.panelPicture.Controls.Add(this.sgLabelHeader);
			this.panelPicture.Controls.Add(this.sgLabelInfo1);
			this.panelPicture.Controls.Add(this.sgLabelButtonInfo);
			this.panelPicture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(824, 432);
			this.panelPicture.Controls.SetChildIndex(this.sgLabelButtonInfo, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgLabelInfo1, 0);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
			this.panelPicture.Controls.SetChildIndex(this.buttonNewFalseSignal, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgNoteInfo, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgDropdownListCovered, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxDistSensor, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgDropdownListDecision, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxNewDistance, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxAktuell, 0);
			this.panelPicture.Controls.SetChildIndex(this.pictInfoAktuell, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Location = new System.Drawing.Point(0, 464);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(824, 24);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(824, 32);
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
			this.vvoProgressBar1.Size = new System.Drawing.Size(824, 36);
			// 
			// sgLabelInfo1
			// 
			this.sgLabelInfo1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sgLabelInfo1.HelpLink = null;
			this.sgLabelInfo1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelInfo1.Label = "Anpassung an die Messumgebung, Störsignalausblendung durchführen";
			this.sgLabelInfo1.Location = new System.Drawing.Point(8, 120);
			this.sgLabelInfo1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelInfo1.MeasValueStatusSymbolInfo = "";
			this.sgLabelInfo1.Name = "sgLabelInfo1";
			this.sgLabelInfo1.Size = new System.Drawing.Size(744, 24);
			this.sgLabelInfo1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelInfo1.TabIndex = 13;
			this.sgLabelInfo1.ToolTip = null;
			this.sgLabelInfo1.ToolTipStatus = null;
			// 
			// sgLabelHeader
			// 
			this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sgLabelHeader.HelpLink = null;
			this.sgLabelHeader.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelHeader.Label = "Sensoroptimierung";
			this.sgLabelHeader.Location = new System.Drawing.Point(8, 48);
			this.sgLabelHeader.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
			this.sgLabelHeader.Name = "sgLabelHeader";
			this.sgLabelHeader.Size = new System.Drawing.Size(744, 24);
			this.sgLabelHeader.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelHeader.TabIndex = 41;
			this.sgLabelHeader.ToolTip = null;
			this.sgLabelHeader.ToolTipStatus = null;
			// 
			// buttonNewFalseSignal
			// 
			this.buttonNewFalseSignal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonNewFalseSignal.Location = new System.Drawing.Point(360, 368);
			this.buttonNewFalseSignal.Name = "buttonNewFalseSignal";
			this.buttonNewFalseSignal.Size = new System.Drawing.Size(112, 24);
			this.buttonNewFalseSignal.TabIndex = 45;
			this.buttonNewFalseSignal.Text = "Jetzt durchführen";
			this.buttonNewFalseSignal.Click += new System.EventHandler(this.buttonNewFalseSignal_Click);
			// 
			// sgNoteInfo
			// 
			this.sgNoteInfo.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
			this.sgNoteInfo.HelpLink = null;
			this.sgNoteInfo.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgNoteInfo.Label = "Das Anlegen einer Störsignalausblendung bedeutet...";
			this.sgNoteInfo.Location = new System.Drawing.Point(8, 152);
			this.sgNoteInfo.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgNoteInfo.MeasValueStatusSymbolInfo = "";
			this.sgNoteInfo.Name = "sgNoteInfo";
			this.sgNoteInfo.Size = new System.Drawing.Size(744, 64);
			this.sgNoteInfo.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNoteInfo.TabIndex = 55;
			this.sgNoteInfo.ToolTip = null;
			this.sgNoteInfo.ToolTipStatus = null;
			// 
			// sgDropdownListCovered
			// 
			this.sgDropdownListCovered.CurrentValue = null;
			this.sgDropdownListCovered.CurrentValueId = -1;
			this.sgDropdownListCovered.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgDropdownListCovered.HelpLink = null;
			this.sgDropdownListCovered.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgDropdownListCovered.Label = "Sonde in Flüssigkeit eingetaucht (bedeckt)?";
			this.sgDropdownListCovered.Location = new System.Drawing.Point(8, 224);
			this.sgDropdownListCovered.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgDropdownListCovered.MeasValueStatusSymbolInfo = "";
			this.sgDropdownListCovered.Name = "sgDropdownListCovered";
			this.sgDropdownListCovered.Size = new System.Drawing.Size(744, 24);
			this.sgDropdownListCovered.Sorted = false;
			this.sgDropdownListCovered.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgDropdownListCovered.TabIndex = 56;
			this.sgDropdownListCovered.ToolTip = null;
			this.sgDropdownListCovered.ToolTipStatus = null;
			this.sgDropdownListCovered.ValueChanged += new System.EventHandler(this.sgDropdownListCovered_ValueChanged);
			// 
			// sgTextBoxDistSensor
			// 
			this.sgTextBoxDistSensor.CurrentUnit = "";
			this.sgTextBoxDistSensor.CurrentValue = null;
			this.sgTextBoxDistSensor.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxDistSensor.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxDistSensor.FormatInfo = ((System.Byte)(0));
			this.sgTextBoxDistSensor.HelpLink = null;
			this.sgTextBoxDistSensor.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgTextBoxDistSensor.Label = "Gemessene Distanz zum Füllgut";
			this.sgTextBoxDistSensor.Location = new System.Drawing.Point(8, 256);
			this.sgTextBoxDistSensor.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxDistSensor.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxDistSensor.Name = "sgTextBoxDistSensor";
			this.sgTextBoxDistSensor.Readonly = false;
			this.sgTextBoxDistSensor.Size = new System.Drawing.Size(744, 24);
			this.sgTextBoxDistSensor.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxDistSensor.TabIndex = 57;
			this.sgTextBoxDistSensor.ToolTip = null;
			this.sgTextBoxDistSensor.ToolTipStatus = null;
			this.sgTextBoxDistSensor.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxDistSensor.ValueChanged += new System.EventHandler(this.sgTextBoxDistSensor_ValueChanged);
			// 
			// sgDropdownListDecision
			// 
			this.sgDropdownListDecision.CurrentValue = null;
			this.sgDropdownListDecision.CurrentValueId = -1;
			this.sgDropdownListDecision.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgDropdownListDecision.HelpLink = null;
			this.sgDropdownListDecision.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgDropdownListDecision.Label = "Angezeigte Distanz korrekt?";
			this.sgDropdownListDecision.Location = new System.Drawing.Point(8, 288);
			this.sgDropdownListDecision.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgDropdownListDecision.MeasValueStatusSymbolInfo = "";
			this.sgDropdownListDecision.Name = "sgDropdownListDecision";
			this.sgDropdownListDecision.Size = new System.Drawing.Size(744, 24);
			this.sgDropdownListDecision.Sorted = false;
			this.sgDropdownListDecision.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgDropdownListDecision.TabIndex = 58;
			this.sgDropdownListDecision.ToolTip = null;
			this.sgDropdownListDecision.ToolTipStatus = null;
			this.sgDropdownListDecision.ValueChanged += new System.EventHandler(this.sgDropdownListDecision_ValueChanged);
			// 
			// sgTextBoxNewDistance
			// 
			this.sgTextBoxNewDistance.CurrentUnit = "";
			this.sgTextBoxNewDistance.CurrentValue = null;
			this.sgTextBoxNewDistance.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxNewDistance.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxNewDistance.FormatInfo = ((System.Byte)(0));
			this.sgTextBoxNewDistance.HelpLink = null;
			this.sgTextBoxNewDistance.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgTextBoxNewDistance.Label = "Gelotete Distanz zum Füllgut ab Dichtfläche";
			this.sgTextBoxNewDistance.Location = new System.Drawing.Point(8, 320);
			this.sgTextBoxNewDistance.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxNewDistance.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxNewDistance.Name = "sgTextBoxNewDistance";
			this.sgTextBoxNewDistance.Readonly = false;
			this.sgTextBoxNewDistance.Size = new System.Drawing.Size(744, 24);
			this.sgTextBoxNewDistance.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxNewDistance.TabIndex = 59;
			this.sgTextBoxNewDistance.ToolTip = null;
			this.sgTextBoxNewDistance.ToolTipStatus = null;
			this.sgTextBoxNewDistance.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxNewDistance.ValueChanged += new System.EventHandler(this.sgTextBoxNewDistance_ValueChanged);
			// 
			// sgLabelButtonInfo
			// 
			this.sgLabelButtonInfo.HelpLink = null;
			this.sgLabelButtonInfo.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgLabelButtonInfo.Label = "Störsignalausblendung";
			this.sgLabelButtonInfo.Location = new System.Drawing.Point(8, 368);
			this.sgLabelButtonInfo.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelButtonInfo.MeasValueStatusSymbolInfo = "";
			this.sgLabelButtonInfo.Name = "sgLabelButtonInfo";
			this.sgLabelButtonInfo.Size = new System.Drawing.Size(744, 24);
			this.sgLabelButtonInfo.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelButtonInfo.TabIndex = 60;
			this.sgLabelButtonInfo.ToolTip = null;
			this.sgLabelButtonInfo.ToolTipStatus = null;
			// 
			// sgTextBoxAktuell
			// 
			this.sgTextBoxAktuell.CurrentUnit = "";
			this.sgTextBoxAktuell.CurrentValue = null;
			this.sgTextBoxAktuell.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxAktuell.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
			this.sgTextBoxAktuell.FormatInfo = ((System.Byte)(0));
			this.sgTextBoxAktuell.HelpLink = null;
			this.sgTextBoxAktuell.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgTextBoxAktuell.Label = "Störsignalausblendung aktuell wirksam bis:";
			this.sgTextBoxAktuell.Location = new System.Drawing.Point(8, 88);
			this.sgTextBoxAktuell.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxAktuell.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxAktuell.Name = "sgTextBoxAktuell";
			this.sgTextBoxAktuell.Readonly = true;
			this.sgTextBoxAktuell.Size = new System.Drawing.Size(744, 24);
			this.sgTextBoxAktuell.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxAktuell.TabIndex = 62;
			this.sgTextBoxAktuell.ToolTip = null;
			this.sgTextBoxAktuell.ToolTipStatus = null;
			this.sgTextBoxAktuell.ValueForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// pictInfoAktuell
			// 
			this.pictInfoAktuell.Image = ((System.Drawing.Image)(resources.GetObject("pictInfoAktuell.Image")));
			this.pictInfoAktuell.Location = new System.Drawing.Point(45, 88);
			this.pictInfoAktuell.Name = "pictInfoAktuell";
			this.pictInfoAktuell.Size = new System.Drawing.Size(16, 16);
			this.pictInfoAktuell.TabIndex = 63;
			this.pictInfoAktuell.TabStop = false;
			this.pictInfoAktuell.Visible = false;
			// 
			// FalseSignalPage
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Name = "FalseSignalPage";
			this.Size = new System.Drawing.Size(824, 488);
			this.Resize += new System.EventHandler(this.FalseSignalPage_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// This page never blocks moving to the next step.
		/// </summary>
		public override bool ValidatePage()
		{
			// The flag is reset on every validation, so an earlier page setting cannot leave the
			// forward step blocked here.
			this.navigator.BlockStepForward = false;
			return true;
		}

        /// <summary>
        /// Order matters here. The lists must get their items and CurrentValueId before
        /// updateVisibleControls reads those ids, and the upload request comes last, so its reply
        /// overwrites the cached values shown at first.
        /// </summary>
        protected override bool initPage()
		{
			this.labelHeader.Text = "Quick Setup VEGAFLEX 80 (Sensoroptimierung)";
            this.panelHeader.Visible = true;
			this.panelHeader.BackColor = System.Drawing.SystemColors.Control;
			this.panelEdit.Visible = false;
			// panelEdit is hidden and set to height 0, so panelPicture fills the whole area below
			// the header.
			this.panelPicture.Dock = DockStyle.Fill;//fill des aktiven Controls
            this.panelPicture.BackColor = System.Drawing.Color.White;
			this.panelEdit.Height = 0;

            // Fortschrittsbalken richtig darstellen.  Erstmal nur mit Tickzahl und Standardinfo
            this.InitProgressInfo(((SetupAssiNavigator)this.navigator).MaxStep, ((SetupAssiNavigator)this.navigator).CurrentStep, ((SetupAssiNavigator)this.navigator).CurrentPageInfo);
            // Draws the progress display from the navigator's step count, current step and page
            // info set on the line above.
            this.showProgressStep();

            // Each label is taken from the dictionary by key. The designer strings only serve as
            // design-time text.
            this.sgLabelHeader.Label = this.arg.Dictionary.Text("jonas_sId_120105_150729");
            this.sgLabelInfo1.Label = this.arg.Dictionary.Text("jonas_sId_120105_150807");
            this.sgDropdownListCovered.Label = this.arg.Dictionary.Text("jonas_sId_120116_135317");
            this.sgTextBoxDistSensor.Label = this.arg.Dictionary.Text("jonas_sId_120216_170740");
            this.sgDropdownListDecision.Label = this.arg.Dictionary.Text("jonas_sId_120206_100813");
            this.sgTextBoxNewDistance.Label = this.arg.Dictionary.Text("jonas_sId_120105_150940");
            this.sgTextBoxAktuell.Label = this.arg.Dictionary.Text("Mira_sId_120613_082030");
            this.sgTextBoxAktuell.Visible = false;
            this.sgLabelButtonInfo.Label = this.arg.Dictionary.Text("178");
            this.buttonNewFalseSignal.Text = this.arg.Dictionary.Text("jonas_sId_120116_144207");
            this.sgNoteInfo.Label = this.arg.Dictionary.Text("jonas_sId_120105_151056");

            // Both lists use id 1 as the default selection. updateVisibleControls and the button
            // handler compare against ids 0 and 1, so the ids must stay as they are.
            this.sgDropdownListCovered.Add(0, this.arg.Dictionary.Text("2"));
            this.sgDropdownListCovered.Add(1, this.arg.Dictionary.Text("1"));
            this.sgDropdownListCovered.CurrentValueId = 1;

            this.sgDropdownListDecision.Add(0, this.arg.Dictionary.Text("2"));
            this.sgDropdownListDecision.Add(1, this.arg.Dictionary.Text("1"));
            this.sgDropdownListDecision.CurrentValueId = 1;

            // UnitList maps an integer unit code to its display text, using the unit table chosen
            // in the device type data.
            UnitList unitList = new UnitList(this.arg.Context.TypeData.UnitTableSelection);
            // The measured-distance field starts out in the device unit. It is disabled because it
            // only displays a value read from the sensor.
            string deviceUnit = unitList.Unit(this.arg.Variables.GetVariable("DeviceUnit").ValueInt);
            this.sgTextBoxDistSensor.CurrentUnit = deviceUnit;
            this.sgTextBoxDistSensor.Enabled = false;
            this.sgTextBoxNewDistance.CurrentUnit = deviceUnit;

            // PictureBox entsprechend füllen und die anderen Controls visible, not visible setzen
            this.updateVisibleControls();

            // Without a connection no values are requested and the page keeps its cached values.
            if (arg.Context.CommunicationPossible)
            {
                P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
                string assis_msg = "";
                // This is a comma-separated list of variable names handed to onAction. DeviceUnit
                // is included so the unit shown after the reply matches the device.
                string readVariables = "DeviceUnit,Level_PhysicalDistanceAndHeightValues_Value1,Level_PhysicalDistanceAndHeightValues_Status1,ProfileStatus_Length,ProfileStatus_Mode";

                if (readVariables != "") this.onAction("UploadPage", readVariables, ref assis_msg);
            }

			return true;
		}

        /// <summary>
        /// Dispatches on the job type string of the communication result. Results of any other type
        /// are ignored, and the return value is always "1".
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
			// The is-check ensures csr is not null below. Messages carrying any other data type
			// fall straight through to the return.
			if (messageData is CommServiceResult)
			{
				CommServiceResult csr = messageData as CommServiceResult;
				// Job types are compared as strings against the enum member names.
				if (csr.JobType == CommJob.JobTypes.dynamicValues.ToString())
				{
					// The root element holds DynVal children that are picked out by their name
					// attribute.
					XmlElement rootValues = (csr.SpecificData as CsrDynValues).GetDynValues();
					if (rootValues != null)
					{
                        // Selects the DynVal child whose name attribute equals the distance
                        // variable; valueStrFm holds the already formatted value string. The same
                        // field is also written by updateVisibleControls from the variable cache,
                        // so whichever of the two runs last decides the text that the button later
                        // parses.
                        XmlElement dist = (XmlElement)rootValues.SelectSingleNode("DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value1\"]");
                        UnitList unitList = new UnitList(this.arg.Context.TypeData.UnitTableSelection);
                        if (dist != null)
                        {
                            this.sgTextBoxDistSensor.CurrentValue = dist.GetAttribute("valueStrFm");
                            // The unit comes from the value's own unitCode attribute, not from
                            // DeviceUnit, so the number and its unit stay consistent.
                            this.distSensorUnitCode = DtmMethodsBase.IntParse(dist.GetAttribute("unitCode"));
                            string devUnit = unitList.Unit(this.distSensorUnitCode);
                            this.sgTextBoxDistSensor.CurrentUnit = devUnit;
                        }
                        else
                        {
                            // With no distance element in the reply, a placeholder is shown
                            // together with the DeviceUnit unit.
                            this.sgTextBoxDistSensor.CurrentValue = "---";
                            string deviceUnit = unitList.Unit(this.arg.Variables.GetVariable("DeviceUnit").ValueInt);
                            this.sgTextBoxDistSensor.CurrentUnit = deviceUnit;
                        }
					}
				}

					// The else binds to the inner if, so the warning appears only when a
					// WriteDynValues job fails.
					if (csr.JobType == CommJob.JobTypes.falseSignal.ToString())
						if (csr.Success == 1)
							this.updateVisibleControls();

						else
							this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("mira_sId_248"));

				// After the activity log loads, the dynamic distance and profile values are
				// re-read so the next callback can refresh the fields.
				if (csr.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString())
					if (csr.Success == 1)
					{
						// The refresh runs on the cached values first, and the dynamic re-read
						// below then updates the measured distance when its reply arrives.
						this.updateVisibleControls();
                        string assis_msg = "";
                        string readVariables = "Level_PhysicalDistanceAndHeightValues_Value1,Level_PhysicalDistanceAndHeightValues_Status1,ProfileStatus_Length,ProfileStatus_Mode";
                        if (readVariables != "") this.onAction("UploadNonSyncDyn", readVariables, ref assis_msg);
					}

				// On a successful falseSignal result, this block reports the finished action with
				// true, after the block above has already refreshed the controls.
				if (csr.JobType == CommJob.JobTypes.falseSignal.ToString())
					if (csr.Success == 1)
						this.onAsyncActionFinished(true);
					else
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("mira_sId_248"));

                // A successful special command (such as the masking request) changes the masking
                // profile, so distance and profile values are uploaded again.
                if (csr.JobType == CommJob.JobTypes.falseSignal.ToString())
                {
                    // This third falseSignal block re-reads the distance and profile variables
                    // after success, so the "effective up to" field can show the new profile
                    // length. The read is skipped without a connection.
                    if (csr.Success == 1)
                    {
                        // Neu einlesen der Werte
                        if (this.arg.Context.CommunicationPossible)
                        {
                            string assis_msg = "";
                            string readVariables = "Level_PhysicalDistanceAndHeightValues_Value1,Level_PhysicalDistanceAndHeightValues_Status1,ProfileStatus_Length,ProfileStatus_Mode";
                            if (readVariables != "") this.onAction("UploadPage", readVariables, ref assis_msg);
                        }
                    }
                    else
                        this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("mira_sId_248"));
                }
			}
			// The return value does not depend on the message; callers always get "1".
			return "1";
		}


        /// <summary>
        /// Returns false so the page starts no asynchronous action of its own.
        /// </summary>
        public override bool StartAsynchronousAction()
        {
            return false;
        }

        /// <summary>
        /// Recomputes visibility and values from the current variable cache. It runs at page start
        /// and again after each successful write or log load, so it must not assume the device has
        /// been read yet.
        /// </summary>
        private void updateVisibleControls()
        {
            // Messstoff in Flüssigkeit eingetaucht?
            if (this.sgDropdownListCovered.CurrentValueId == 1)
            {
                // Distanz gemessen (sensorseitig)
                this.sgTextBoxDistSensor.Visible = true;

                // Distanz korrekt? 
                this.sgDropdownListDecision.Visible = true;

                // neue Distanz gelotet
                this.sgTextBoxNewDistance.Visible = true;
                // The sounded-distance field is needed only when the shown distance is not
                // confirmed (id 1). Any other id keeps it visible.
                if (this.sgDropdownListDecision.CurrentValueId == 1)
                    this.sgTextBoxNewDistance.Visible = false;
                else
                    this.sgTextBoxNewDistance.Visible = true;
            }
            else
            {
                // When the probe is not covered, no distance input is needed, because the button
                // then sends ProbeFlex_Length.
                this.sgTextBoxDistSensor.Visible = false;
                this.sgDropdownListDecision.Visible = false;
                this.sgTextBoxNewDistance.Visible = false;
            }

            // sgTextBoxDistSensor updaten
            this.sgDropdownListDecision.Enabled = true;
            // Status 0 is the only case treated as a usable measurement; the value is formatted
            // with its parameter item through DocumentationUtil. Any other status, for example 1,
            // takes the else branch.
            if (this.arg.Variables.GetVariable("Level_PhysicalDistanceAndHeightValues_Status1").ValueInt == 0)
                this.sgTextBoxDistSensor.CurrentValue = DocumentationUtil.FormattedVariableValue(this.arg.Variables.GetVariable("Level_PhysicalDistanceAndHeightValues_Value1"),
                                                                                                this.arg.Context,
                                                                                                this.arg.Variables,
                                                                                                this.arg.ParameterList.Items.GetItemByName("Level_PhysicalDistanceAndHeightValues_Value1"),
                                                                                                this.arg.Dictionary, 0, "");
            else
            {
                // A nonzero distance status means the measured value is unusable. Forcing the
                // decision to id 0 and locking it makes the button take the sounded distance
                // whenever the probe is covered.
                this.sgDropdownListDecision.CurrentValueId = 0;
                // Disabling the list stops the user from switching back to the measured value
                // while the status is nonzero. The list is enabled again at the next call whenever
                // the status returns to 0.
                this.sgDropdownListDecision.Enabled = false;
                this.sgTextBoxDistSensor.CurrentValue = "---";
            }

            // sgTextBoxAktuell updaten
            if ((this.arg.Variables.GetVariable("ProfileStatus_Mode").ValueInt != 0) && (this.arg.Variables.GetVariable("ProfileStatus_Length").Status == Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded))
            {
                // Reached only when ProfileStatus_Mode is nonzero and ProfileStatus_Length is
                // fully loaded, so a partly loaded length is never shown. The formatted length is
                // paired with the DeviceUnit unit.
                string digTotal = DocumentationUtil.FormattedVariableValue(this.arg.Variables.GetVariable("ProfileStatus_Length"),
                    this.arg.Context,
                    this.arg.Variables,
                    this.arg.ParameterList.Items.GetItemByName("ProfileStatus_Length"),
                    this.arg.Dictionary, 0, "");

                UnitList unitList = new UnitList(this.arg.Context.TypeData.UnitTableSelection);
                string deviceUnit = unitList.Unit(this.arg.Variables.GetVariable("DeviceUnit").ValueInt);
                this.sgTextBoxAktuell.CurrentValue = digTotal;
                this.sgTextBoxAktuell.CurrentUnit = deviceUnit;
                this.sgTextBoxAktuell.Visible = true;
                // The info picture sits next to the field and is shown and hidden together with
                // it.
                this.pictInfoAktuell.Visible = true;
            }
            else
            {
                // If there is no active mode or the length is not loaded yet, both the field and
                // its picture are hidden.
                this.sgTextBoxAktuell.Visible = false;
                this.pictInfoAktuell.Visible = false;
            }
        }

        private void sgDropdownListRun_ValueChanged(object sender, System.EventArgs e)
        {
            this.updateVisibleControls();
        }

        /// <summary>
        /// The progress display is redrawn on resize so it matches the new page width.
        /// </summary>
        private void FalseSignalPage_Resize(object sender, System.EventArgs e)
        {
            showProgressStep();
        }
        #region Events

        private void sgDropdownListDecision_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.updateVisibleControls();
        }


        #endregion

        /// <summary>
        /// Registered in InitializeComponent; each change of the covered choice recomputes which
        /// distance controls are visible.
        /// </summary>
        private void sgDropdownListCovered_ValueChanged(object sender, System.EventArgs e)
        {
            this.updateVisibleControls();
        }

        private void sgTextBoxDistSensor_ValueChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Registered in InitializeComponent; each change of the decision shows or hides the
        /// sounded-distance field.
        /// </summary>
        private void sgDropdownListDecision_ValueChanged(object sender, System.EventArgs e)
        {
            this.updateVisibleControls();
        }

        private void sgTextBoxNewDistance_ValueChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Picks the distance up to which false signals are masked. Probe covered and the shown
        /// distance marked wrong (id 0): the sounded distance typed by the user is sent. Covered
        /// and any other decision: the measured distance shown on the page is sent. Not covered:
        /// the full ProbeFlex_Length is used instead.
        /// </summary>
        private void buttonNewFalseSignal_Click(object sender, System.EventArgs e)
        {
            // The request object is serialized to XML and passed as the argument of the
            // FalseSignal action at the end of the method.
            RequestEchoCurvesP3 req = new RequestEchoCurvesP3();
            req.FalseSignal = true;
            req.FalseSignalAction = 1;
            
            // Example: covered id 1 and decision id 0, with "1.25" typed into the sounded-distance
            // field, gives a distance of 1.25. With covered id 1 and decision id 1, the text of
            // the measured-distance field is parsed instead.
            if (this.sgDropdownListCovered.CurrentValueId == 1)
                if (this.sgDropdownListDecision.CurrentValueId == 0)
                    req.FalseSignalFunctionDistance = DtmMethodsBase.DoubleParse(this.sgTextBoxNewDistance.CurrentValue);
                else
                    req.FalseSignalFunctionDistance = DtmMethodsBase.DoubleParse(this.sgTextBoxDistSensor.CurrentValue);
            else
                req.FalseSignalFunctionDistance = this.arg.Variables.GetVariable("ProbeFlex_Length").ValueDbl;

            // The unit code sent is the DeviceUnit variable, the same unit initPage sets on the
            // sounded-distance field, or the unit of the measured distance when that value is sent.
            req.UnitCode = this.arg.Variables.GetVariable("DeviceUnit").ValueInt;
            // Example: with distSensorUnitCode still at -1, the DeviceUnit code is sent even for
            // the measured distance. After a reply has set it to 0 or more, that reply's unit code
            // replaces DeviceUnit.
            if (this.sgDropdownListCovered.CurrentValueId == 1 && this.sgDropdownListDecision.CurrentValueId != 0 && this.distSensorUnitCode >= 0)
                req.UnitCode = this.distSensorUnitCode;

            string assis_msg = "";
            // assis_msg is passed by reference but not read afterwards. Within this method the
            // page's controls are not changed.
            this.onAction("FalseSignal", req.SerializeXml(), ref assis_msg);
        }
	}
}
