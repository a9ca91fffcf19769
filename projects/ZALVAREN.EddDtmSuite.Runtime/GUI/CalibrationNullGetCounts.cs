/*
 * A wizard page that measures counts over a period the user enters. Starting the asynchronous
 * action builds a DataCollect XML command carrying the page name and the period, and sends it as
 * "GetCounts". If that request is not accepted, a message is shown and the start fails. When the
 * collection result arrives by callback, a success copies the tara difference and the collected
 * counts into the calibration navigator and releases the back button. A failure shows a message
 * and ends the action as unsuccessful. Editing the period releases the forward button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI {
	/// <summary>
	/// Summary description for CalibrationNullGetCounts.
	/// </summary>
	public class CalibrationNullGetCounts : AssistentPageBase {
		private System.Windows.Forms.PictureBox pictureArea;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote1;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxTime;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CalibrationNullGetCounts() {		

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
			this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.sgTextBoxTime = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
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
			this.panelEdit.Controls.Add(this.sgTextBoxTime);
			this.panelEdit.Controls.Add(this.sgNote1);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 248);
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
			// sgNote1
			// 
			this.sgNote1.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Top;
			this.sgNote1.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.Note;
			this.sgNote1.HelpLink = null;
			this.sgNote1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgNote1.Label = null;
			this.sgNote1.Location = new System.Drawing.Point(0, 16);
			this.sgNote1.Name = "sgNote1";
			this.sgNote1.Size = new System.Drawing.Size(592, 72);
			this.sgNote1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNote1.TabIndex = 4;
			this.sgNote1.ToolTip = null;
			this.sgNote1.ToolTipStatus = null;
			// 
			// sgTextBoxTime
			// 
			this.sgTextBoxTime.CurrentUnit = "s";
			this.sgTextBoxTime.CurrentValue = null;
			this.sgTextBoxTime.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgTextBoxTime.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
			this.sgTextBoxTime.FormatInfo = 0;
			this.sgTextBoxTime.HelpLink = null;
			this.sgTextBoxTime.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxTime.Label = "Dauer der Messung";
			this.sgTextBoxTime.Location = new System.Drawing.Point(0, 96);
			this.sgTextBoxTime.Name = "sgTextBoxTime";
            this.sgTextBoxTime.Readonly = false;
			this.sgTextBoxTime.Size = new System.Drawing.Size(600, 32);
			this.sgTextBoxTime.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxTime.TabIndex = 7;
			this.sgTextBoxTime.ToolTip = null;
			this.sgTextBoxTime.ToolTipStatus = null;
			this.sgTextBoxTime.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxTime.ValueChanged += new System.EventHandler(this.sgTextBoxTime_ValueChanged);
			// 
			// CalibrationNullGetCounts
			//
			this.Name = "CalibrationNullGetCounts";
			this.Size = new System.Drawing.Size(592, 480);
			this.Resize += new System.EventHandler(this.CalibrationNullGetCounts_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// No input check is done here; the period is only used when the asynchronous action
		/// starts.
		/// </summary>
		public override bool ValidatePage() {
			return true;			
		}
		
		public override bool StartAsynchronousAction() {
			string res = "";
			string pageName = "Nullrate";

			XmlDocument docCollect = new XmlDocument();

			// Starts from an empty root element, which receives the command attributes below.
			docCollect.LoadXml("<DataCollect/>");
			XmlElement eleCollect = docCollect.SelectSingleNode("DataCollect") as XmlElement;

			eleCollect.SetAttribute("PageName", pageName);
			// Uses the text box's current value unchanged as the measuring period, in seconds as
			// set by the designer.
			eleCollect.SetAttribute("Period", sgTextBoxTime.CurrentValue);
			
			// Serialises only the root element, for example <DataCollect PageName="Nullrate"
			// Period="30" />.
			string commandAttr = docCollect.InnerXml.ToString();
			base.onAction("GetCounts",commandAttr, ref res);

			// res starts as "" and only "1" counts as accepted, so a request that leaves res
			// untouched is treated as failed.
			if (res != "1") {
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only the exact text "cancel" stops the action; any other info, including null, lets it
		/// continue.
		/// </summary>
		public override bool StartAsynchronousAction(string info) {
			if (info == "cancel")
				return false;

			return true;			
		}

		public override string CallbackMessage(string messageType, object messageData) {
			// Callbacks that are not a CommServiceResult, or that belong to another job type, are
			// ignored. Every callback is answered with "1".
			if (messageData is CommServiceResult) {
				CommServiceResult csr = messageData as CommServiceResult;

				if (csr.JobType == CommJob.JobTypes.dataCollect.ToString ()) {
					if (csr.Success == 1) { // success?
						XmlDocument xmlDoc = new XmlDocument ();
						// Keeps the parser from resolving external resources that are referenced
						// in the returned data.
						xmlDoc.XmlResolver = null;
						xmlDoc.LoadXml (csr.SpecificData as string);

						(navigator as CalibrationNavigator).TaraDifference=xmlDoc.DocumentElement.GetAttribute ("TaraDifference");
						(navigator as CalibrationNavigator).CountAverage=xmlDoc.DocumentElement.GetAttribute ("CollectedCounts");						
						// Stepping back is released only after a successful collection, once the
						// navigator holds the measured values.
						navigator.BlockStepBack = false;

						base.onAsyncActionFinished(true);
					}
					else {
                        // On failure a message is shown and the asynchronous action is finished
                        // as unsuccessful.
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("beta_sId_248"));
                        base.onAsyncActionFinished(false);
					}						
				}
			}
			return "1";
		}
		
	
		private void showInfo() {
			pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorProTracNullRate");
			pictGen.Initialize (arg.Context.DtmPath+@"\Bitmaps\",viewSettings,arg.Variables,0,
				arg.Dictionary,arg.Context);
             pictureArea.Image =pictGen.GetPicture ("");
		}

		/// <summary>
		/// Any change to the period, even clearing it, enables the forward step and reports the
		/// data change to the base page.
		/// </summary>
		private void sgTextBoxTime_ValueChanged(object sender, System.EventArgs e) {
			navigator.BlockStepForward = false;				
			base.onDataChanged();
		}
		
		private void CalibrationNullGetCounts_Resize(object sender, System.EventArgs e)
		{
			int editWidth  = SpecialPage.EmbeddedControlWidth (this.Width);					
			int []positions = sgBaseControl.GetTabPositions (editWidth, 24) ;

			int tabPos = positions[1] + SpecialPage.FieldsMarginLeft;

			sgNote1.Left = SpecialPage.FieldsMarginLeft;
			sgTextBoxTime.Left = SpecialPage.FieldsMarginLeft;						
			sgNote1.Width = editWidth;			
			sgTextBoxTime.Width = editWidth;			
		}
		
	}
}
