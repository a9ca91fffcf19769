/*
 * A wizard page that edits two distances, one for full (100 %) and one for empty (0 %). initPage
 * takes the navigator's table manager, shows both stored heights and loads the page picture.
 * ValidatePage parses both boxes and writes them back. It then derives vessel height and socket
 * offset from them and rescales the tank model. ValidatePage relies on the ltm reference that
 * initPage stores, so initPage must have run first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI 
{
	/// <summary>
	/// Assistant page to adjust the distances for 0% and 100%
	/// </summary>
	public class LinAssiAdjustmentBar80 : AssistentPageBase
	{
		#region Private members

		/// <summary>
		/// Set in initPage; ValidatePage writes the parsed distances into this same object.
		/// </summary>
		private LinTabManagerBar ltm;
		private System.Windows.Forms.Label labelInfo;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistanzA;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistanzB;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelDistanzA;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelDistanzB;
			
		//picture generator
		private PictureGenerator pictGen;
		private System.Windows.Forms.PictureBox pictureArea;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNotePercent;
		
		/// <summary>
		/// Two-decimal format for lengths.
		/// </summary>
		private string lengthFmt = "0.00";
		private System.ComponentModel.Container components = null;

		#endregion
		
		#region Constructor

	
		public LinAssiAdjustmentBar80()
		{
			InitializeComponent();
		}

		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();							

			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinAssiAdjustmentBar80));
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
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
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
			this.sgTextBoxDistanzA.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTextBoxDistanzA.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
			this.sgTextBoxDistanzA.FormatInfo = 3;
			this.sgTextBoxDistanzA.HelpLink = null;
			this.sgTextBoxDistanzA.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxDistanzA.Label = null;
			this.sgTextBoxDistanzA.Location = new System.Drawing.Point(16, 104);
			this.sgTextBoxDistanzA.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxDistanzA.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxDistanzA.Name = "sgTextBoxDistanzA";
			this.sgTextBoxDistanzA.Readonly = false;
			this.sgTextBoxDistanzA.Size = new System.Drawing.Size(408, 24);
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
			this.sgTextBoxDistanzB.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTextBoxDistanzB.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
			this.sgTextBoxDistanzB.FormatInfo = 3;
			this.sgTextBoxDistanzB.HelpLink = null;
			this.sgTextBoxDistanzB.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxDistanzB.Label = null;
			this.sgTextBoxDistanzB.Location = new System.Drawing.Point(16, 136);
			this.sgTextBoxDistanzB.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxDistanzB.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxDistanzB.Name = "sgTextBoxDistanzB";
			this.sgTextBoxDistanzB.Readonly = false;
			this.sgTextBoxDistanzB.Size = new System.Drawing.Size(408, 24);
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
			this.sgLabelDistanzA.Location = new System.Drawing.Point(432, 104);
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
			this.sgLabelDistanzB.Location = new System.Drawing.Point(432, 136);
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
			// LinAssiAdjustmentBar80
			// 
			this.Name = "LinAssiAdjustmentBar80";
			this.Size = new System.Drawing.Size(744, 568);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		
		#region ValidatePage

		/// <summary>
		/// Shows the adjustment heights of the navigator's table: A at 100 %, B at 0 %.
		/// </summary>
		protected override bool initPage()
		{
			// The cast throws InvalidCastException if the navigator is of any other type.
			ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
			// float.ToString and float.TryParse both use the current culture, so the shown text
			// parses back in the same culture.
			sgTextBoxDistanzA.CurrentValue = ltm.AdjHeight100.ToString();
			sgTextBoxDistanzB.CurrentValue = ltm.AdjHeight0.ToString();
			showInfo();
			return true;
		}

		/// <summary>
		/// Confirms the page: box A is the distance at 100% (full), box B at 0% (empty). Example:
		/// A=0.50, B=4.00 gives vessel height -3.50 and socket offset -4.00. float.Parse uses the
		/// current culture; empty or non-numeric text returns false, otherwise the result is true.
		/// </summary>
		public override bool ValidatePage()
		{
			// CurrentValue starts as null in the designer, so this needs a value entered first.
			float min;
			float max;
			// Both boxes are parsed before anything is assigned, so a failure in either leaves ltm
			// unchanged.
			if (!float.TryParse(this.sgTextBoxDistanzB.CurrentValue, out min) || !float.TryParse(this.sgTextBoxDistanzA.CurrentValue, out max))
				return false;

			this.ltm.AdjHeight0 = min;
			this.ltm.AdjHeight100 = max;
			// Height and socket must be set before CalculateToScaledTank, which rescales the tank
			// model from them.
			this.ltm.VesselH = max-min;
			this.ltm.SocketH = -min;

			this.ltm.CalculateToScaledTank();
			
			return true;			
		}
		
		#endregion
				
		#region Eventhandling

		/// <summary>
		/// Edits are not applied here; typed values reach ltm only when ValidatePage succeeds.
		/// </summary>
		private void sgTextBoxDistanzA_ValueChanged(object sender, System.EventArgs e)
		{		
		}


		private void sgTextBoxDistanzB_ValueChanged(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region Methods

		private void showInfo()
		{
			//init picturegenerator
			pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorAdjBar80");

			// The bitmap folder is built from the context's DTM path, and the generator is fetched
			// and initialized again on every initPage call.
			pictGen.Initialize(this.arg.Context.DtmPath + "\\Bitmaps\\", this.viewSettings,
				this.arg.Variables,
				0,
				this.arg.Dictionary,
				this.arg.Context);

			// Empty key asks the generator for its picture for this page.
			this.pictureArea.Image = pictGen.GetPicture("");

		}

		#endregion
		
		
	}
}
