/*
 * A page that lets the user choose a scaling unit and a decimal format and enter the values that 0
 * % and 100 % correspond to. initPage takes the table manager from the navigator, fills both
 * lists, writes the stored scale values into the text boxes and shows a picture for the
 * linearization mode. The ValueChanged handlers then write each edit back into that table manager,
 * and unit and format also into device variables marked as changed offline. The handlers use ltm
 * and func, which only initPage assigns, so they rely on initPage having run first.
 */
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LinAssiScaling : AssistentPageBase
	{
		private System.Windows.Forms.Label labelInfo;
		/// <summary>
		/// The navigator's table manager; assigned in initPage and written by every handler on this
		/// page.
		/// </summary>
		private LinTabManager	ltm;
		private System.Windows.Forms.PictureBox pictureArea;
		/// <summary>
		/// Replaced with a new generator on each showInfo call.
		/// </summary>
		private PictureGenerator pictGen;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxScaleMax;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxScaleMin;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgScalingUnit;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgScalingFormat;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteInfo;
		/// <summary>
		/// Resolved from the context's function namespace; supplies the parameter names and the
		/// HART check used by the handlers.
		/// </summary>
		private P3Functions func;
		private System.ComponentModel.Container components = null;

		#region Code
	   
		#region Constructor / Destructor
		public LinAssiScaling()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
			// True when called through Dispose(); false means only unmanaged cleanup may happen.
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}
        
		#endregion

		#region Events

		private void sgScalingUnit_ValueChanged(object sender, System.EventArgs e)
		{
			// The choice goes to the tank manager and to the device parameter; SetOfflineChanged
			// marks the parameter as edited offline.
			ltm.ScalingUnit=this.sgScalingUnit.CurrentValueId;
			// The parameter name is looked up through func on each call, so the variable written
			// depends on the device context in arg.
			arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).ValueInt=this.sgScalingUnit.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).SetOfflineChanged();
            // The unit group selection is only updated for HART devices.
            if (func.IsHart(arg))
			    func.SetScalingUnitGroupSel_Level(arg);
			
			// Both scale fields show the newly chosen unit text next to their values.
			this.sgTextBoxScaleMax.CurrentUnit=this.sgScalingUnit.CurrentValue;
			this.sgTextBoxScaleMin.CurrentUnit=this.sgScalingUnit.CurrentValue;	
		}

		private void sgScalingFormat_ValueChanged(object sender, System.EventArgs e)
		{
			// The format list's id is the number of decimal places, as the format string below
			// shows.
			ltm.ScalingFormat=this.sgScalingFormat.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).ValueInt=this.sgScalingFormat.CurrentValueId;
			arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).SetOfflineChanged();

			// Both fields are parsed before either is rewritten, because writing CurrentValue can
			// raise the text boxes' own ValueChanged handlers and update the tank manager's scale
			// values.
			// An empty or non-numeric field leaves both fields as they are.
			double Max, Min;
			if (!System.Double.TryParse(this.sgTextBoxScaleMax.CurrentValue, out Max) || !System.Double.TryParse(this.sgTextBoxScaleMin.CurrentValue, out Min))
				return;

			// Builds a .NET custom format with one zero per decimal place, so CurrentValueId is
			// used as the decimal count: 2 gives "0.00" and 12.5 shows as "12.50"; 0 gives "0.",
			// which shows no decimals.
			string format="0."+new string('0',this.sgScalingFormat.CurrentValueId);
			
			this.sgTextBoxScaleMax.CurrentValue=Max.ToString(format);
			this.sgTextBoxScaleMin.CurrentValue=Min.ToString(format);
		}

		/// <summary>
		/// Can also fire when the format handler rewrites the field, in which case Scale100
		/// receives the rounded value; text that does not parse leaves Scale100 unchanged.
		/// </summary>
		private void sgTextBoxScaleMax_ValueChanged(object sender, System.EventArgs e)
		{
			// The 100 % value is parsed as float, while the format handler parses it as double.
			float f100;
			if (float.TryParse(this.sgTextBoxScaleMax.CurrentValue, out f100))
				ltm.Scale100=f100;
		}

		/// <summary>
		/// Same as the 100 % handler: unparseable text leaves Scale0 as it was.
		/// </summary>
		private void sgTextBoxScaleMin_ValueChanged(object sender, System.EventArgs e)
		{
			float f0;
			if (float.TryParse(this.sgTextBoxScaleMin.CurrentValue, out f0))
				ltm.Scale0=f0;
		}
		#endregion

		#region initPage
		/// <summary>
		/// Fills the unit (volume units) and format lists and shows the scale of the navigator's table.
		/// </summary>
		protected override bool initPage()
		{
			// The cast requires a LinearizationNavigator; any other navigator type throws
			// InvalidCastException here.
			ltm = ((LinearizationNavigator)navigator).Ltm;
			func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			LinAssiTableGrid.FillScaling(func, arg, ltm, sgScalingUnit, sgScalingFormat);
			// Same decimal-count format as in the format handler, taken from the stored
			// ScalingFormat; 3 with Scale100 = 250 shows "250.000".
			string format = "0." + new string('0', ltm.ScalingFormat);
			sgTextBoxScaleMax.CurrentValue = ltm.Scale100.ToString(format);
			sgTextBoxScaleMin.CurrentValue = ltm.Scale0.ToString(format);
			sgTextBoxScaleMax.CurrentUnit = sgScalingUnit.CurrentValue;
			sgTextBoxScaleMin.CurrentUnit = sgScalingUnit.CurrentValue;
			showInfo();
			return true;
		}
		#endregion

		#region Handling ValidatePage
		public override bool ValidatePage()
		{
			// This page accepts any input, so navigation is never blocked here.
			return true;
		}
		#endregion

		#region CallbackMessage
		public override string CallbackMessage(string messageType, object messageData)
		{
			// Returns "1" for every message type, whatever the data.
			return "1";
		}
		#endregion
		#region ShowInfo

		private void showInfo()
		{   

			// Initialize gives the generator the Bitmaps folder under the DTM path, the view
			// settings, the variables, the dictionary and the context.
			pictGen=PictureGenerator.GetPictureGenerator("");
			pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", this.viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);

            // Only modes 2 and 3 choose a picture; any other mode leaves the picture name
            // unchanged.
            int lin_mode = ((LinearizationNavigator)navigator).LinearizationMode;
            switch(lin_mode)
            {
                case 2:
                {
				    pictGen.PictureName="Pages\\PgFX_Scaling_3x08x_Lagertank.png";
					break;
                }
                case 3:
                {
				    pictGen.PictureName="Pages\\PgFX_LIN_3x08x_Kugeltank_OhnePfeile.png";
					break;
                }
            }
			pictureArea.Image=pictGen.GetPicture("");
		}


		#endregion
		#endregion

		#region Designer

		#region WindowsFormDesignerGenerated
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinAssiScaling));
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
            this.sgScalingUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgScalingUnit.HelpLink = null;
            this.sgScalingUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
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
            this.sgScalingFormat.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgScalingFormat.HelpLink = null;
            this.sgScalingFormat.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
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
            this.sgTextBoxScaleMax.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxScaleMax.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
            this.sgTextBoxScaleMax.FormatInfo = 0;
            this.sgTextBoxScaleMax.HelpLink = null;
            this.sgTextBoxScaleMax.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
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
            this.sgTextBoxScaleMin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxScaleMin.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
            this.sgTextBoxScaleMin.FormatInfo = 0;
            this.sgTextBoxScaleMin.HelpLink = null;
            this.sgTextBoxScaleMin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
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
            // LinAssiScaling
            //
            this.Name = "LinAssiScaling";
            this.Size = new System.Drawing.Size(696, 512);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion



		#endregion
	}
}
