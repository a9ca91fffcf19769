/*
 * A wizard page of the linearization assistant that edits two adjustment distances held by the
 * navigator's table manager: distance A, labelled as 100 %, and distance B, labelled as 0 %.
 * initPage must run first, because it fetches the table manager, fills both boxes and loads the
 * tank picture. Each edit is clamped to the matching device parameter's range, converted into the
 * device unit, and stored at once. ValidatePage parses both boxes again, derives vessel and socket
 * heights from them and starts the scaled-tank calculation.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LinAssiAdjustment : AssistentPageBase
	{
		/// <summary>
		/// Table manager taken from the navigator; it is null until initPage runs, and both
		/// ValueChanged handlers and ValidatePage write into it.
		/// </summary>
		LinTabManager ltm;
		private System.Windows.Forms.Label labelInfo;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistanzA;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistanzB;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelDistanzA;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelDistanzB;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
		private System.Windows.Forms.PictureBox pictureArea;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNotePercent;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LinAssiAdjustment()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
		}


		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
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

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinAssiAdjustment));
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.sgTextBoxDistanzA = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgTextBoxDistanzB = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgLabelDistanzA = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.sgLabelDistanzB = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.sgNotePercent = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(744, 200);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.sgNotePercent);
			this.panelEdit.Controls.Add(this.sgLabelDistanzB);
			this.panelEdit.Controls.Add(this.sgLabelDistanzA);
			this.panelEdit.Controls.Add(this.sgTextBoxDistanzB);
			this.panelEdit.Controls.Add(this.sgTextBoxDistanzA);
			this.panelEdit.Controls.Add(this.labelInfo);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(744, 336);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(744, 32);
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
			this.vvoProgressBar1.Size = new System.Drawing.Size(744, 36);
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pictureArea.Image = ((System.Drawing.Image)(resources.GetObject("pictureArea.Image")));
			this.pictureArea.Location = new System.Drawing.Point(0, 36);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(744, 164);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 6;
			this.pictureArea.TabStop = false;
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(672, 80);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "label1";
			// 
			// sgTextBoxDistanzA
			// 
			this.sgTextBoxDistanzA.CurrentUnit = "";
			this.sgTextBoxDistanzA.CurrentValue = null;
			this.sgTextBoxDistanzA.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.sgTextBoxDistanzA.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxDistanzA.FormatInfo = ((byte)(0));
			this.sgTextBoxDistanzA.HelpLink = null;
			this.sgTextBoxDistanzA.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxDistanzA.Label = null;
			this.sgTextBoxDistanzA.Location = new System.Drawing.Point(16, 104);
			this.sgTextBoxDistanzA.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxDistanzA.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxDistanzA.Name = "sgTextBoxDistanzA";
			this.sgTextBoxDistanzA.Readonly = false;
			this.sgTextBoxDistanzA.Size = new System.Drawing.Size(336, 24);
			this.sgTextBoxDistanzA.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxDistanzA.TabIndex = 1;
			this.sgTextBoxDistanzA.ToolTip = null;
			this.sgTextBoxDistanzA.ToolTipStatus = null;
			this.sgTextBoxDistanzA.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxDistanzA.ValueChanged += new System.EventHandler(this.sgTextBoxDistanzA_ValueChanged);
			// 
			// sgTextBoxDistanzB
			// 
			this.sgTextBoxDistanzB.CurrentUnit = "";
			this.sgTextBoxDistanzB.CurrentValue = null;
			this.sgTextBoxDistanzB.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.sgTextBoxDistanzB.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxDistanzB.FormatInfo = ((byte)(0));
			this.sgTextBoxDistanzB.HelpLink = null;
			this.sgTextBoxDistanzB.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxDistanzB.Label = null;
			this.sgTextBoxDistanzB.Location = new System.Drawing.Point(16, 136);
			this.sgTextBoxDistanzB.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxDistanzB.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxDistanzB.Name = "sgTextBoxDistanzB";
			this.sgTextBoxDistanzB.Readonly = false;
			this.sgTextBoxDistanzB.Size = new System.Drawing.Size(336, 24);
			this.sgTextBoxDistanzB.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxDistanzB.TabIndex = 2;
			this.sgTextBoxDistanzB.ToolTip = null;
			this.sgTextBoxDistanzB.ToolTipStatus = null;
			this.sgTextBoxDistanzB.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxDistanzB.ValueChanged += new System.EventHandler(this.sgTextBoxDistanzB_ValueChanged);
			// 
			// sgLabelDistanzA
			// 
			this.sgLabelDistanzA.HelpLink = null;
			this.sgLabelDistanzA.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelDistanzA.Label = "(entspricht 100%)";
			this.sgLabelDistanzA.Location = new System.Drawing.Point(360, 104);
			this.sgLabelDistanzA.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelDistanzA.MeasValueStatusSymbolInfo = "";
			this.sgLabelDistanzA.Name = "sgLabelDistanzA";
			this.sgLabelDistanzA.Size = new System.Drawing.Size(176, 24);
			this.sgLabelDistanzA.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelDistanzA.TabIndex = 3;
			this.sgLabelDistanzA.ToolTip = null;
			this.sgLabelDistanzA.ToolTipStatus = null;
			// 
			// sgLabelDistanzB
			// 
			this.sgLabelDistanzB.HelpLink = null;
			this.sgLabelDistanzB.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelDistanzB.Label = "(entspricht 0%)";
			this.sgLabelDistanzB.Location = new System.Drawing.Point(360, 136);
			this.sgLabelDistanzB.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelDistanzB.MeasValueStatusSymbolInfo = "";
			this.sgLabelDistanzB.Name = "sgLabelDistanzB";
			this.sgLabelDistanzB.Size = new System.Drawing.Size(176, 24);
			this.sgLabelDistanzB.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelDistanzB.TabIndex = 4;
			this.sgLabelDistanzB.ToolTip = null;
			this.sgLabelDistanzB.ToolTipStatus = null;
			// 
			// sgNotePercent
			// 
			this.sgNotePercent.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
			this.sgNotePercent.HelpLink = null;
			this.sgNotePercent.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgNotePercent.Label = null;
			this.sgNotePercent.Location = new System.Drawing.Point(16, 176);
			this.sgNotePercent.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgNotePercent.MeasValueStatusSymbolInfo = "";
			this.sgNotePercent.Name = "sgNotePercent";
			this.sgNotePercent.Size = new System.Drawing.Size(672, 40);
			this.sgNotePercent.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNotePercent.TabIndex = 10;
			this.sgNotePercent.ToolTip = null;
			this.sgNotePercent.ToolTipStatus = null;
			// 
			// LinAssiAdjustment
			// 
			this.Name = "LinAssiAdjustment";
			this.Size = new System.Drawing.Size(744, 568);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Shows the adjustment distances of the navigator's table: A at 100 %, B at 0 %.
		/// </summary>
		protected override bool initPage()
		{
			// The manager is assigned before the boxes are filled, so any ValueChanged raised by
			// those assignments already finds it set.
			ltm = ((LinearizationNavigator)navigator).Ltm;
			sgTextBoxDistanzA.CurrentValue = ltm.AdjDist100.ToString();
			sgTextBoxDistanzB.CurrentValue = ltm.AdjDist0.ToString();
			showInfo();
			return true;
		}

		public override bool ValidatePage()
		{
			// The 0% box holds the empty-tank distance and the 100% box the full-tank distance;
			// empty or non-numeric text rejects the page.
			float hDist;
			float lDist;
			// The parsed values are not clamped here, so text typed after the last ValueChanged
			// reaches the manager unchecked.
			if (!float.TryParse(this.sgTextBoxDistanzB.CurrentValue, out hDist) || !float.TryParse(this.sgTextBoxDistanzA.CurrentValue, out lDist))
				return false;

			ltm.AdjDist0 = hDist;
			ltm.AdjDist100 = lDist;
			// The 0 % distance minus the 100 % distance gives the vessel height, and the 100 %
			// distance becomes the socket height; with B = 10 and A = 2, VesselH is 8 and SocketH
			// is 2.
			ltm.VesselH = hDist - lDist;
			ltm.SocketH = lDist;
			ltm.CalculateToScaledTank();

			return true;
		}

		private void sgTextBoxDistanzA_ValueChanged(object sender, System.EventArgs e)
		{
			// The bounds come from the device parameter for the maximum physical value, which is
			// the one tied to the 100 % distance.
			Parameter param = arg.ParameterList.Items.GetItemByName("Level_AdjustmentData_MaxPhysicalValue");
			double min = DtmMethodsBase.DoubleParse((string)param.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
			double max = DtmMethodsBase.DoubleParse((string)param.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "75.0"));
			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			int unitCode = arg.Variables.GetVariable(p3Functions.GetParNameDeviceUnit()).ValueInt;
			// if unit of device does not match with unit of parameter, convert values
			if (unitList.GetHartUnit(unitCode) != HARTUnits.HART_Meter)
			{
				// The range is read in meters and converted into the device unit, so the bounds
				// compare against numbers the user typed in that unit.
				min = unitList.ConvertUnit(min, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), unitCode);
				max = unitList.ConvertUnit(max, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), unitCode);
			}
			float newValue = 0;
			try
			{
				// Unparsable or empty text leaves newValue at 0, which the range check below then
				// raises to min whenever min is above zero.
				newValue = float.Parse(this.sgTextBoxDistanzA.CurrentValue);
			}
			catch {	/* Exception not handled */}
			bool accepted = true;

			// With a range of 0 to 75 and a meter device unit, input 80 becomes 75, and a message
			// quoting 0...75 is shown.
			if (newValue < min)
			{
				newValue = (float)min;
				accepted = false;
			}
			if (newValue > max)
			{
				newValue = (float)max;
				accepted = false;
			}
			if (!accepted)
			{
				string message = arg.Dictionary.Text("22");
				message += arg.Dictionary.Text("editor_sId_31", String.Format("{0:0.###}", min) + "..." + String.Format("{0:0.###}", max));
				arg.Context.SpecificFunctionContext.FdtExclamationBox(message);
			}
			// The clamped value goes into the manager at once and back into the box, so the user
			// sees the corrected number.
			this.ltm.AdjDist100 = newValue;
			this.sgTextBoxDistanzA.CurrentValue = newValue.ToString();
		}

		private void sgTextBoxDistanzB_ValueChanged(object sender, System.EventArgs e)
		{
			// Same steps as the A handler, but with the minimum physical value parameter's range,
			// and the result is stored as AdjDist0.
			Parameter param = arg.ParameterList.Items.GetItemByName("Level_AdjustmentData_MinPhysicalValue");
			double min = DtmMethodsBase.DoubleParse((string)param.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
			double max = DtmMethodsBase.DoubleParse((string)param.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "75.0"));
			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			int unitCode = arg.Variables.GetVariable(p3Functions.GetParNameDeviceUnit()).ValueInt;
			// if unit of device does not match with unit of parameter, convert values
			if (unitList.GetHartUnit(unitCode) != HARTUnits.HART_Meter)
			{
				min = unitList.ConvertUnit(min, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), unitCode);
				max = unitList.ConvertUnit(max, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), unitCode);
			}
			float newValue = 0;
			try
			{
				newValue = float.Parse(this.sgTextBoxDistanzB.CurrentValue);
			}
			catch { /* Exception not handled */ }

			bool accepted = true;
			if (newValue < min)
			{
				newValue = (float)min;
				accepted = false;
			}
			if (newValue > max)
			{
				newValue = (float)max;
				accepted = false;
			}
			if (!accepted)
			{
				string message = arg.Dictionary.Text("22");
				message += arg.Dictionary.Text("editor_sId_31", String.Format("{0:0.###}", min) + "..." + String.Format("{0:0.###}", max));
				arg.Context.SpecificFunctionContext.FdtExclamationBox(message);
			}
			this.ltm.AdjDist0 = newValue;
			this.sgTextBoxDistanzB.CurrentValue = newValue.ToString();
		}

		private void showInfo()
		{
			// A new generator is fetched on each call and initialized with the Bitmaps folder
			// under the DTM path before the storage-tank image is requested.
			pictGen = PictureGenerator.GetPictureGenerator("");

			pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", this.viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
			pictGen.PictureName = "Pages\\PgFX_ADJ_3x08x_Lagertank.png";
			this.pictureArea.Image = pictGen.GetPicture("");
		}
	}
}
