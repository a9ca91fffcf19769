/*
 * A wizard page where the user picks a weigh calibration mode from a dropdown. The chosen value id
 * is written into the "WeighCalibrationMode" variable and flagged as changed offline, both on
 * every selection change and again when the page is validated. The navigator later reads that
 * variable to decide which weight page follows the count step. On resize, the three edit controls
 * are moved to the common field margin and stretched to the embedded control width.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI {
	/// <summary>
	/// Summary description for CalibrationInfo.
	/// </summary>
	public class CalibrationInfo : AssistentPageBase	{
		/// <summary>
		/// Holds the picture produced by showInfo; it is centred rather than scaled inside its
		/// fixed area.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureArea;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteMode;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgListMode;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelMode;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CalibrationInfo() {		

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.sgNoteMode = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.sgListMode = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgLabelMode = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.sgLabelMode);
			this.panelEdit.Controls.Add(this.sgNoteMode);
			this.panelEdit.Controls.Add(this.sgListMode);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 216);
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
			this.pictureArea.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top)
				| System.Windows.Forms.AnchorStyles.Left;
			this.pictureArea.Location = new System.Drawing.Point(16, 16);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(570, 174);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 2;
			this.pictureArea.TabStop = false;
			// 
			// sgNoteMode
			// 
			this.sgNoteMode.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.Note;
			this.sgNoteMode.HelpLink = null;
			this.sgNoteMode.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgNoteMode.Label = null;
			this.sgNoteMode.Location = new System.Drawing.Point(0, 96);
			this.sgNoteMode.Name = "sgNoteMode";
			this.sgNoteMode.Size = new System.Drawing.Size(594, 112);
			this.sgNoteMode.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNoteMode.TabIndex = 23;
			this.sgNoteMode.ToolTip = null;
			this.sgNoteMode.ToolTipStatus = null;
			// 
			// sgListMode
			// 
			this.sgListMode.CurrentValue = null;
			this.sgListMode.CurrentValueId = -1;
			this.sgListMode.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgListMode.HelpLink = null;
			this.sgListMode.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgListMode.Label = "L";
			this.sgListMode.Location = new System.Drawing.Point(0, 56);
			this.sgListMode.Name = "sgListMode";
			this.sgListMode.Size = new System.Drawing.Size(594, 24);
			this.sgListMode.Sorted = false;
			this.sgListMode.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgListMode.TabIndex = 22;
			this.sgListMode.ToolTip = null;
			this.sgListMode.ToolTipStatus = null;
			this.sgListMode.ValueChanged += new System.EventHandler(this.sgListMode_ValueChanged);
			// 
			// sgLabelMode
			// 
			this.sgLabelMode.HelpLink = null;
			this.sgLabelMode.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelMode.Label = null;
			this.sgLabelMode.Location = new System.Drawing.Point(8, 16);
			this.sgLabelMode.Name = "sgLabelMode";
			this.sgLabelMode.Size = new System.Drawing.Size(594, 24);
			this.sgLabelMode.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelMode.TabIndex = 25;
			this.sgLabelMode.ToolTip = null;
			this.sgLabelMode.ToolTipStatus = null;

			// 
			// CalibrationInfo
			//
			this.Name = "CalibrationInfo";
			this.Size = new System.Drawing.Size(592, 448);
			this.Resize += new System.EventHandler(this.CalibrationInfo_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Writes the selection again on leaving the page, so the variable matches the dropdown
		/// even if no ValueChanged event fired. Always returns true, so the page never blocks
		/// navigation.
		/// </summary>
		public override bool ValidatePage() {
			arg.Variables.GetVariable ("WeighCalibrationMode").ValueInt=sgListMode.CurrentValueId;
			arg.Variables.GetVariable ("WeighCalibrationMode").SetOfflineChanged ();
			return true;
		}

		/// <summary>
		/// Loads a fixed page picture from the DTM's Bitmaps folder through the default picture
		/// generator, which is obtained with an empty name.
		/// </summary>
		private void showInfo() {
			pictGen = PictureGenerator.GetPictureGenerator ("");
			pictGen.Initialize (arg.Context.DtmPath+@"\Bitmaps\",viewSettings,arg.Variables,0,
				arg.Dictionary,arg.Context);
			pictGen.PictureName =  @"Pages\PgPRO_ADJ_WeighScale.png";
			pictureArea.Image =pictGen.GetPicture ("");
		}
				
		private void sgListMode_ValueChanged(object sender, System.EventArgs e) {
			// Compares with the stored value first, so selecting the value already stored does not
			// flag the variable as changed offline.
			if (arg.Variables.GetVariable ("WeighCalibrationMode").ValueInt != sgListMode.CurrentValueId) {
				arg.Variables.GetVariable ("WeighCalibrationMode").ValueInt=sgListMode.CurrentValueId;
				arg.Variables.GetVariable ("WeighCalibrationMode").SetOfflineChanged ();
			}
		}
				
		/// <summary>
		/// Only horizontal placement is adjusted here; the vertical positions set in the designer
		/// stay unchanged.
		/// </summary>
		private void CalibrationInfo_Resize(object sender, System.EventArgs e)
		{
			int editWidth  = SpecialPage.EmbeddedControlWidth (this.Width);					
			int []positions = sgBaseControl.GetTabPositions (editWidth, 24) ;

			int tabPos = positions[1] + SpecialPage.FieldsMarginLeft;

			sgListMode.Left = SpecialPage.FieldsMarginLeft;
			sgNoteMode.Left = SpecialPage.FieldsMarginLeft;						
			sgLabelMode.Left = SpecialPage.FieldsMarginLeft;
			sgListMode.Width = editWidth;			
			sgNoteMode.Width = editWidth;			
			sgLabelMode.Width = editWidth;			
		}	

	}
}
