/*
 * Lets the user set the scaling unit, the number format and the values for 0 % and 100 % of a
 * linearization table. initPage takes the table manager from the navigator and a function helper
 * for the device context. It then fills both dropdowns, writes the table's scale values into the
 * two boxes using the table's decimal count, and shows a picture. Each edit is written back at
 * once: unit and format go to the table manager and to device variables flagged as changed
 * offline, while the value boxes update only the table's scale values. The handlers use ltm and
 * func, which stay null until initPage has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Resources;
using System.ComponentModel;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI 
{
	/// <summary>
	/// Wizard page for the scaling unit, the number format and the values for 0 % and 100 %. Each
	/// edit is written straight into the linearization table manager and, for unit and format, into
	/// the device variables.
	/// </summary>
	public class LinAssiScalingBar80 : AssistentPageBase 
	{
		/// <summary>
		/// Held by the navigator, not created here; this page changes its unit, format and scale
		/// values in place.
		/// </summary>
		private LinTabManagerBar		ltm;
		private PictureGenerator		pictGen;
		
		private Label					labelInfo;
		private sgTextBox				sgTextBoxScaleMax;
		private sgTextBox				sgTextBoxScaleMin;

		private sgDropdownList			sgScalingUnit;
		private sgDropdownList			sgScalingFormat;
		private sgNote					sgNoteInfo;
		private PictureBox	pictureArea;
		
		/// <summary>
		/// Set in initPage and used by the unit and format handlers to look up the device variable
		/// names.
		/// </summary>
		P3BarFunctions			func; 

		private System.ComponentModel.Container components = null;
		
		public LinAssiScalingBar80()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinAssiScalingBar80));
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.sgScalingUnit = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgScalingFormat = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgTextBoxScaleMax = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgTextBoxScaleMin = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgNoteInfo = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(696, 200);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.sgNoteInfo);
			this.panelEdit.Controls.Add(this.sgTextBoxScaleMin);
			this.panelEdit.Controls.Add(this.sgTextBoxScaleMax);
			this.panelEdit.Controls.Add(this.sgScalingFormat);
			this.panelEdit.Controls.Add(this.sgScalingUnit);
			this.panelEdit.Controls.Add(this.labelInfo);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(696, 280);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(696, 32);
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
			this.vvoProgressBar1.Size = new System.Drawing.Size(696, 36);
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureArea.Image = ((System.Drawing.Image)(resources.GetObject("pictureArea.Image")));
			this.pictureArea.Location = new System.Drawing.Point(0, 36);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(696, 164);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 5;
			this.pictureArea.TabStop = false;
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(640, 48);
			this.labelInfo.TabIndex = 50;
			// 
			// sgScalingUnit
			// 
			this.sgScalingUnit.CurrentValue = null;
			this.sgScalingUnit.CurrentValueId = -1;
			this.sgScalingUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgScalingUnit.HelpLink = null;
			this.sgScalingUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgScalingUnit.Label = "Skalierungseinheit";
			this.sgScalingUnit.Location = new System.Drawing.Point(16, 80);
			this.sgScalingUnit.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingUnit.MeasValueStatusSymbolInfo = "";
			this.sgScalingUnit.Name = "sgScalingUnit";
			this.sgScalingUnit.Size = new System.Drawing.Size(600, 24);
			this.sgScalingUnit.Sorted = false;
			this.sgScalingUnit.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgScalingUnit.TabIndex = 51;
			this.sgScalingUnit.ToolTip = null;
			this.sgScalingUnit.ToolTipStatus = null;
			this.sgScalingUnit.ValueChanged += new System.EventHandler(this.sgScalingUnit_ValueChanged);
			// 
			// sgScalingFormat
			// 
			this.sgScalingFormat.CurrentValue = null;
			this.sgScalingFormat.CurrentValueId = -1;
			this.sgScalingFormat.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgScalingFormat.HelpLink = null;
			this.sgScalingFormat.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgScalingFormat.Label = "Skalierungsformat";
			this.sgScalingFormat.Location = new System.Drawing.Point(16, 112);
			this.sgScalingFormat.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgScalingFormat.MeasValueStatusSymbolInfo = "";
			this.sgScalingFormat.Name = "sgScalingFormat";
			this.sgScalingFormat.Size = new System.Drawing.Size(600, 24);
			this.sgScalingFormat.Sorted = false;
			this.sgScalingFormat.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgScalingFormat.TabIndex = 52;
			this.sgScalingFormat.ToolTip = null;
			this.sgScalingFormat.ToolTipStatus = null;
			this.sgScalingFormat.ValueChanged += new System.EventHandler(this.sgScalingFormat_ValueChanged);
			// 
			// sgTextBoxScaleMax
			// 
			this.sgTextBoxScaleMax.CurrentUnit = "";
			this.sgTextBoxScaleMax.CurrentValue = null;
			this.sgTextBoxScaleMax.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxScaleMax.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
			this.sgTextBoxScaleMax.FormatInfo = 0;
			this.sgTextBoxScaleMax.HelpLink = null;
			this.sgTextBoxScaleMax.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxScaleMax.Label = "100 % entspricht";
			this.sgTextBoxScaleMax.Location = new System.Drawing.Point(16, 144);
			this.sgTextBoxScaleMax.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxScaleMax.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxScaleMax.Name = "sgTextBoxScaleMax";
			this.sgTextBoxScaleMax.Readonly = false;
			this.sgTextBoxScaleMax.Size = new System.Drawing.Size(600, 24);
			this.sgTextBoxScaleMax.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxScaleMax.TabIndex = 53;
			this.sgTextBoxScaleMax.ToolTip = null;
			this.sgTextBoxScaleMax.ToolTipStatus = null;
			this.sgTextBoxScaleMax.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxScaleMax.ValueChanged += new System.EventHandler(this.sgTextBoxScaleMax_ValueChanged);
			// 
			// sgTextBoxScaleMin
			// 
			this.sgTextBoxScaleMin.CurrentUnit = "";
			this.sgTextBoxScaleMin.CurrentValue = null;
			this.sgTextBoxScaleMin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxScaleMin.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
			this.sgTextBoxScaleMin.FormatInfo = 0;
			this.sgTextBoxScaleMin.HelpLink = null;
			this.sgTextBoxScaleMin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxScaleMin.Label = "0 % entspricht";
			this.sgTextBoxScaleMin.Location = new System.Drawing.Point(16, 176);
			this.sgTextBoxScaleMin.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxScaleMin.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxScaleMin.Name = "sgTextBoxScaleMin";
			this.sgTextBoxScaleMin.Readonly = false;
			this.sgTextBoxScaleMin.Size = new System.Drawing.Size(600, 24);
			this.sgTextBoxScaleMin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxScaleMin.TabIndex = 54;
			this.sgTextBoxScaleMin.ToolTip = null;
			this.sgTextBoxScaleMin.ToolTipStatus = null;
			this.sgTextBoxScaleMin.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxScaleMin.ValueChanged += new System.EventHandler(this.sgTextBoxScaleMin_ValueChanged);
			// 
			// sgNoteInfo
			// 
			this.sgNoteInfo.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
			this.sgNoteInfo.HelpLink = null;
			this.sgNoteInfo.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgNoteInfo.Label = "Die gewählte Skalierungseinheit...";
			this.sgNoteInfo.Location = new System.Drawing.Point(16, 216);
			this.sgNoteInfo.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgNoteInfo.MeasValueStatusSymbolInfo = "";
			this.sgNoteInfo.Name = "sgNoteInfo";
			this.sgNoteInfo.Size = new System.Drawing.Size(640, 56);
			this.sgNoteInfo.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNoteInfo.TabIndex = 55;
			this.sgNoteInfo.ToolTip = null;
			this.sgNoteInfo.ToolTipStatus = null;
			// 
			// LinAssiScalingBar80
			// 
			this.Name = "LinAssiScalingBar80";
			this.Size = new System.Drawing.Size(696, 512);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the unit (volume units) and format lists and shows the scale of the navigator's table.
		/// </summary>
		protected override bool initPage()
		{
			// The cast throws if the navigator is not a LinearizationNavigatorBar80. Both fields
			// are set before the lists are filled, so any handler reached while filling already
			// has them.
			ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
			func = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			LinAssiTableGrid.FillScaling(func, arg, ltm, sgScalingUnit, sgScalingFormat);
			// Builds the display pattern from the stored decimal count; for example ScalingFormat
			// 2 gives "0.00", so a Scale100 of 100 shows as "100.00".
			string format = "0." + new string('0', ltm.ScalingFormat);
			sgTextBoxScaleMax.CurrentValue = ltm.Scale100.ToString(format);
			sgTextBoxScaleMin.CurrentValue = ltm.Scale0.ToString(format);
			// The unit text is read from the dropdown after FillScaling has set its entry.
			sgTextBoxScaleMax.CurrentUnit = sgScalingUnit.CurrentValue;
			sgTextBoxScaleMin.CurrentUnit = sgScalingUnit.CurrentValue;
			showInfo();
			return true;
		}

		//========================================================================
		//======= ValidatePage ===================================================
		//========================================================================
		public override bool ValidatePage() 
		{
			// Nothing is checked here; the handlers have already written every edit to the table
			// manager, so the wizard can always go on.
			return true;
		}

		//========================================================================
		//======= CallbackMessage ================================================
		//========================================================================
		public override string CallbackMessage(string messageType, object messageData) 
		{
			// Returns "1" whatever message arrives.
			return "1";
		}


		//========================================================================
		//======= showInfo =======================================================
		//========================================================================
		private void showInfo()
		{
			// get supporting func class
			P3BarFunctions func = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

			// The picture generator is created and initialized on every call, so the shown image
			// always reflects the current variables.
			pictGen = PictureGenerator.GetPictureGenerator("");
									
			// wegen der Sondendefaultslinearisierung angepasst imPicture-Dateinamen
			pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
			// The picture name is fixed, and the image is rebuilt only when initPage calls
			// showInfo, not after later edits.
			pictGen.PictureName = "Pages\\PgXX_SKLNG.png";
			pictureArea.Image = pictGen.GetPicture("");
		}

		//========================================================================
		//======= sgScalingUnit_ValueChanged =====================================
		//========================================================================
		private void sgScalingUnit_ValueChanged(object sender, System.EventArgs e)
		{
			// The table manager stores the entry id, not the shown unit text.
			ltm.ScalingUnit = sgScalingUnit.CurrentValueId;

			// The value is written and then flagged as changed offline, so the variable is treated
			// as modified.
			arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).ValueInt = sgScalingUnit.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).SetOfflineChanged();

			// The unit group selection is updated only for HART devices.
			if (func.IsHart(arg))
				func.SetScalingUnitGroupSel(arg);

			// Both value boxes show the chosen unit text so that the 0 % and 100 % fields match
			// the dropdown.
			sgTextBoxScaleMax.CurrentUnit = sgScalingUnit.CurrentValue;
			sgTextBoxScaleMin.CurrentUnit = sgScalingUnit.CurrentValue;
		}
			
		//========================================================================
		//======= sgScalingFormat_ValueChanged ===================================
		//========================================================================
		private void sgScalingFormat_ValueChanged(object sender, System.EventArgs e)
		{
			// Änderungen vornehmen
			//----------------------
			//Skalierung
			ltm.ScalingFormat = sgScalingFormat.CurrentValueId;

			//the value has changed, therefore the flag offline changed has to be set...
			arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).ValueInt = sgScalingFormat.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).SetOfflineChanged();

			// Both values are parsed before either box is rewritten. An empty or non-numeric box
			// leaves both boxes as they are.
			double a100;
			double a0;
			if (!double.TryParse(sgTextBoxScaleMax.CurrentValue, out a100) || !double.TryParse(sgTextBoxScaleMin.CurrentValue, out a0))
				return;
			// The format id is the number of decimal places, for example id 3 gives "0.000", and
			// 12.5 becomes "12.500". Id 0 gives "0." with no digits after the point.
			string sa100 = "0." + new string('0',sgScalingFormat.CurrentValueId);
			// Both boxes take the new pattern, so values are rounded for display; with id 1,
			// 12.345 shows as "12.3".
			sgTextBoxScaleMax.CurrentValue = a100.ToString(sa100);
			sgTextBoxScaleMin.CurrentValue = a0.ToString(sa100);
		}

		private void sgTextBoxScaleMax_ValueChanged(object sender, EventArgs e)
		{
			// Uses float.TryParse with the current culture. DtmMethodsBase.FloatParse is used for the
			// same kind of input on the socket page.
			float f100;
			// Text that does not parse leaves Scale100 unchanged, and the user gets no message.
			if (float.TryParse(sgTextBoxScaleMax.CurrentValue, out f100))
				ltm.Scale100 = f100;
		}

		private void sgTextBoxScaleMin_ValueChanged(object sender, EventArgs e)
		{
			float f0;
			// Works the same way as the 100 % box, and nothing here keeps Scale0 below Scale100.
			if (float.TryParse(sgTextBoxScaleMin.CurrentValue, out f0))
				ltm.Scale0 = f0;
		}
	}
}
