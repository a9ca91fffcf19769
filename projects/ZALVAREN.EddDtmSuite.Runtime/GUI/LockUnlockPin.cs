/*
 * Wizard page that takes a PIN and uses it to lock or unlock the device, following the action
 * chosen in the LockUnlockNavigator. initPage reads that action, sets the header and note texts
 * from the device's current lock state, and draws a picture. After Next, StartAsynchronousAction
 * either hands the PIN back to the navigator or sends a "LockUnlock" request built from the action
 * and the PIN. CallbackMessage then takes the communication result for the locking job and ends
 * the asynchronous action with success or failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;


using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Wizard page for entering the PIN to lock or unlock the device.
	/// </summary>
	public class LockUnlockPin : ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentPageBase
	{
		/// <summary>
		/// Set in initPage from the navigator. StartAsynchronousAction and the LockedByOther note
		/// both read it, so initPage must run first.
		/// </summary>
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SilFunctions.Actions  action;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgPin;
		private System.Windows.Forms.PictureBox pictureArea;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelPin;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote1;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote2;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LockUnlockPin():base()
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.sgPin = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.sgLabelPin = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.sgNote2 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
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
            this.panelEdit.Controls.Add(this.sgNote2);
            this.panelEdit.Controls.Add(this.sgNote1);
            this.panelEdit.Controls.Add(this.sgLabelPin);
            this.panelEdit.Controls.Add(this.sgPin);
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
            // sgPin
            // 
            this.sgPin.CurrentUnit = "";
            this.sgPin.CurrentValue = "0000";
            this.sgPin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgPin.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.sgPin.FormatInfo = 4;
            this.sgPin.HelpLink = null;
            this.sgPin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgPin.Label = "PIN";
            this.sgPin.Location = new System.Drawing.Point(0, 40);
            this.sgPin.Name = "sgPin";
            this.sgPin.Readonly = false;
            this.sgPin.Size = new System.Drawing.Size(592, 24);
            this.sgPin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgPin.TabIndex = 0;
            this.sgPin.ToolTip = null;
            this.sgPin.ToolTipStatus = null;
            this.sgPin.ValueChanged += new System.EventHandler(this.sgPin_ValueChanged);
            // 
            // pictureArea
            // 
            this.pictureArea.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pictureArea.Location = new System.Drawing.Point(16, 16);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(570, 174);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 2;
            this.pictureArea.TabStop = false;
            // 
            // sgLabelPin
            // 
            this.sgLabelPin.HelpLink = null;
            this.sgLabelPin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLabelPin.Label = null;
            this.sgLabelPin.Location = new System.Drawing.Point(0, 8);
            this.sgLabelPin.Name = "sgLabelPin";
            this.sgLabelPin.Size = new System.Drawing.Size(592, 24);
            this.sgLabelPin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelPin.TabIndex = 3;
            this.sgLabelPin.ToolTip = null;
            this.sgLabelPin.ToolTipStatus = null;
            // 
            // sgNote1
            // 
            this.sgNote1.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNote1.HelpLink = null;
            this.sgNote1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgNote1.Label = null;
            this.sgNote1.Location = new System.Drawing.Point(0, 80);
            this.sgNote1.Name = "sgNote1";
            this.sgNote1.Size = new System.Drawing.Size(592, 56);
            this.sgNote1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNote1.TabIndex = 4;
            this.sgNote1.ToolTip = null;
            this.sgNote1.ToolTipStatus = null;
            // 
            // sgNote2
            // 
            this.sgNote2.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNote2.HelpLink = null;
            this.sgNote2.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgNote2.Label = null;
            this.sgNote2.Location = new System.Drawing.Point(0, 144);
            this.sgNote2.Name = "sgNote2";
            this.sgNote2.Size = new System.Drawing.Size(592, 40);
            this.sgNote2.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNote2.TabIndex = 5;
            this.sgNote2.ToolTip = null;
            this.sgNote2.ToolTipStatus = null;
            // 
            // LockUnlockPin
            // 
            this.Name = "LockUnlockPin";
            this.Size = new System.Drawing.Size(592, 424);
            this.Resize += new System.EventHandler(this.LockUnlockPin_Resize);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false); 
		}
        #endregion

		#region AssistentPageBase
		/// <summary>
		/// validates the content of the page and give feedback to the user if something went wrong
		/// </summary>
		/// <returns>false if something goes wrong else true</returns>
		public override bool ValidatePage()
		{
			// On a bad PIN format, this shows the same text that sgPin_ValueChanged puts in the
			// tooltip, then returns false.
			if (sgPin.ValidateInputFormat()) 
				return true;
			arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_29"));
			return false;
		}

		/// <summary>
		/// initialize the page before it is shown to the user
		/// should be overwritten by pages
		/// should return false if something goes wrong so that the wizard can abort
		/// </summary>
		/// <returns></returns>
		protected override bool initPage()
		{
			DtmLibrary.DtmMethodsBase functions = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			// The navigator is cast with "as", so this line and the later navigator accesses
			// assume it is a LockUnlockNavigator.
			action = (navigator as LockUnlockNavigator).SilAction;
			labelHeader.Text = arg.Dictionary.Text(functions.LockHeaderTextIdAction(arg,action));
			sgLabelPin.Label = arg.Dictionary.Text("msmith_sId_621");
			sgPin.Label = arg.Dictionary.Text("4337");
			// Hidden on every call, so a second note shown for TempHmiLocked does not stay visible
			// once the state changes.
			sgNote2.Visible = false;

			// The switch has no default, so any other lock state leaves sgNote1's label as it
			// already was.
			switch (arg.Context.OnlineInfo.LockState)
			{
				case (DtmContext.DeviceLockStates.Unlocked):
					sgNote1.Label = arg.Dictionary.Text("msmith_sId_579");
					break;
				case (DtmContext.DeviceLockStates.HmiLocked):
					sgNote1.Label = arg.Dictionary.Text("jdoe_sId_267");
					break;
				case (DtmContext.DeviceLockStates.TempHmiLocked):
					sgNote1.Label = arg.Dictionary.Text("msmith_sId_582");
					sgNote2.Visible = true;
					sgNote2.Label = arg.Dictionary.Text("msmith_sId_622");
					break;
				case (DtmContext.DeviceLockStates.HwLocked):
					sgNote1.Label = arg.Dictionary.Text("msmith_sId_580");
					break;
				case (DtmContext.DeviceLockStates.LockedByOther):
					// For LockedByOther, UnlockTemporarily reuses the HwLocked text. Every other
					// action reuses the TempHmiLocked text.
					if (action == DtmLibrary.SilFunctions.Actions.UnlockTemporarily)
						sgNote1.Label = arg.Dictionary.Text("msmith_sId_580");
					else
						sgNote1.Label = arg.Dictionary.Text("msmith_sId_582");
					break;
			}
			showInfo();
			return true;
		}

		/// <summary>
		/// Is called after pressing next button.
		/// </summary>
		/// <returns>false if something goes wrong else true</returns>
		public override bool StartAsynchronousAction()
		{
			string result = "";

			// In these two states nothing is sent from this page. The PIN is stored on the
			// navigator and false is returned.
			if (arg.Context.OnlineInfo.LockState == DtmContext.DeviceLockStates.TempHmiLocked ||
				arg.Context.OnlineInfo.LockState == DtmContext.DeviceLockStates.LockedByOther)
			{
				(navigator as LockUnlockNavigator).InputPin = sgPin.CurrentValue;
				return false;
			}
			// onAction writes its answer into result. Only "1" counts as success, so an untouched
			// empty result also takes the error path.
			base.onAction("LockUnlock", DtmLibrary.SilFunctions.GetLockActionXml(action, sgPin.CurrentValue), ref result);
			if (result != "1")
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Is called after progress bar shows up and with help of this function we get a message
		/// for canceling the progress bar.
		/// </summary>
		/// <param name="info">currently the row is "cancel"</param>
		/// <returns>false if shouldn't be canceld else true</returns>
		public override bool StartAsynchronousAction(string info)
		{
			// Returns false only for the exact string "cancel" and true for anything else.
			if (info == "cancel")
				return false;
			return true;
		}


		/// <summary>
		/// Is called after finishing executing of last dd-Method call.
		/// </summary>
		/// <param name="messageType">Type of callback.</param>
		/// <param name="messageData">Data of callback.</param>
		/// <returns>string value: 1 for successful else 0</returns>
		public override string CallbackMessage(string messageType, object messageData)
		{
			// Only CommServiceResults for the three locking job types are handled. Every message,
			// handled or not, gets "1" as its reply.
			if (messageData is ZALVAREN.EddDtmSuite.Runtime.CommServiceResult)
			{
				CommServiceResult csr = messageData as CommServiceResult;
				if (csr.JobType == CommJob.JobTypes.lockingP3.ToString() ||
					csr.JobType == CommJob.JobTypes.lockingProTrac.ToString() ||
					csr.JobType == CommJob.JobTypes.lockingMET.ToString())
					if (csr.Success == 1)
					{
						// For a successful locking job the specific data is expected to be a
						// CsrLocking. The job-level Success is checked first, then the lock-level
						// Success.
						CsrLocking csrlock = csr.SpecificData as CsrLocking;
						if (csrlock.Success)
						{
							// After a temporary unlock, the lock result is kept on the navigator
							// as verifyData and "<SimulationStop/>" is sent through SetCommJobData
							// before success is reported.
							if (csrlock.Action == DtmLibrary.SilFunctions.Actions.UnlockTemporarily)
							{
								(navigator as LockUnlockNavigator).verifyData = csrlock;
								string result = "";
								base.onAction("SetCommJobData", "<SimulationStop/>", ref result);
							}
							base.onAsyncActionFinished(true);
						}
						else
						{	// transaction does not have been executed
							// The action is marked failed before the message box is shown. The
							// same order applies when the job itself fails below.
							base.onAsyncActionFinished(false);
							arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("msmith_sId_270"));
						}
					}
					else
					{
						base.onAsyncActionFinished(false);
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_248"));
					}
			}
			return "1";
		}
		#endregion

		#region callbacks eventHandlers
		/// <summary>
		/// Gives feedback as the value is typed. An invalid format marks the field InvalidModified.
		/// A valid one only resets the state and leaves ToolTipStatus as it was.
		/// </summary>
		private void sgPin_ValueChanged(object sender, System.EventArgs e)
		{
			if (!sgPin.ValidateInputFormat())
			{
				sgPin.State = sgControls.State.InvalidModified;
				sgPin.ToolTipStatus = arg.Dictionary.Text("jdoe_sId_29");
			}
			else
				sgPin.State = sgControls.State.Normal;
		}
		#endregion

		#region help functions
		private void showInfo()
		{
			pictGen = ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator.GetPictureGenerator("PictureGeneratorLockUnlock");
			// Images are read from the Bitmaps folder under the DTM path, and the generator is
			// looked up by name on each call.
			pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
			pictureArea.Image = pictGen.GetPicture("");
		}
		#endregion

		/// <summary>
		/// Keeps all four fields on the shared left margin, with the width that
		/// EmbeddedControlWidth derives from the current page width.
		/// </summary>
		private void LockUnlockPin_Resize(object sender, System.EventArgs e)
		{
			sgLabelPin.Left = PageUc.SpecialPage.FieldsMarginLeft;
			sgPin.Left = PageUc.SpecialPage.FieldsMarginLeft;
			sgNote1.Left = PageUc.SpecialPage.FieldsMarginLeft;
			sgNote2.Left = PageUc.SpecialPage.FieldsMarginLeft;
			int w = PageUc.SpecialPage.EmbeddedControlWidth(this.Width);
			sgLabelPin.Width = w;
			sgPin.Width = w;
			sgNote1.Width = w;
			sgNote2.Width = w;
		}
	}
}
