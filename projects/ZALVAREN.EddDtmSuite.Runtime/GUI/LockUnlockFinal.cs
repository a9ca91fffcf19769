/*
 * Runs the last page of the lock/unlock assistant. When the page starts, it sends a "LockUnlock"
 * action to the device: on the unlock-info step it sends the navigator's current SIL action and
 * PIN, and otherwise it sends a verification. The device's answer for the three locking job types
 * arrives later through CallbackMessage, which shows a message on failure and ends the
 * asynchronous action through onAsyncActionFinished. A cancel during verification tells the device
 * the verification failed, and resizing lines the note and summary labels up with the shared tab
 * positions.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LockUnlockFinal : AssistentPageBase
	{
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelSummery2;
        private System.Windows.Forms.Label labelSummery1;
        private sgNote sgLabelInfo;
        private System.ComponentModel.Container components = null;

		public LockUnlockFinal()
		{
			// This call is required by the Windows Form Designer.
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


		private void InitializeComponent()
		{
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelSummery1 = new System.Windows.Forms.Label();
            this.labelSummery2 = new System.Windows.Forms.Label();
            this.sgLabelInfo = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(592, 32);
            // 
            // panelEdit
            // 
            this.panelEdit.BackColor = System.Drawing.Color.White;
            this.panelEdit.Controls.Add(this.sgLabelInfo);
            this.panelEdit.Controls.Add(this.labelSummery2);
            this.panelEdit.Controls.Add(this.labelSummery1);
            this.panelEdit.Controls.Add(this.pictureBox1);
            this.panelEdit.Location = new System.Drawing.Point(0, 64);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 408);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(0, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(568, 384);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // labelSummery1
            // 
            this.labelSummery1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSummery1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSummery1.Location = new System.Drawing.Point(80, 24);
            this.labelSummery1.Name = "labelSummery1";
            this.labelSummery1.Size = new System.Drawing.Size(468, 40);
            this.labelSummery1.TabIndex = 13;
            this.labelSummery1.Text = "label1";
            // 
            // labelSummery2
            // 
            this.labelSummery2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSummery2.Location = new System.Drawing.Point(80, 80);
            this.labelSummery2.Name = "labelSummery2";
            this.labelSummery2.Size = new System.Drawing.Size(468, 40);
            this.labelSummery2.TabIndex = 15;
            this.labelSummery2.Text = "label1";
            // 
            // sgLabelInfo
            // 
            this.sgLabelInfo.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgLabelInfo.HelpLink = null;
            this.sgLabelInfo.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelInfo.Label = "Label";
            this.sgLabelInfo.Location = new System.Drawing.Point(56, 192);
            this.sgLabelInfo.Name = "sgLabelInfo";
            this.sgLabelInfo.Size = new System.Drawing.Size(468, 64);
            this.sgLabelInfo.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelInfo.TabIndex = 17;
            this.sgLabelInfo.ToolTip = null;
            this.sgLabelInfo.ToolTipStatus = null;
            // 
            // LockUnlockFinal
            // 
            this.Name = "LockUnlockFinal";
            this.Size = new System.Drawing.Size(592, 472);
            this.Resize += new System.EventHandler(this.LockUnlockFinal_Resize);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		
		/// <summary>
		/// The page has no input, so it always accepts.
		/// </summary>
		public override bool ValidatePage()
		{
			return true;
		}

		public override string CallbackMessage(string messageType, object messageData)
		{
            // Only CommServiceResult data is handled here; any other message is ignored but is
            // still answered with "1".
            if (messageData is CommServiceResult)
            {
                CommServiceResult csr = messageData as CommServiceResult;
                // Only the three locking job types end the action; results for other jobs leave
                // the asynchronous action open.
                if (csr.JobType == CommJob.JobTypes.lockingP3.ToString() ||
                    csr.JobType == CommJob.JobTypes.lockingMET.ToString() ||
                    csr.JobType == CommJob.JobTypes.lockingProTrac.ToString())
                {
                    if (csr.Success == (int)CommServiceResult.Results.Success)
                    {
                        // Success needs two things: the communication job must succeed and the
                        // device's own locking result must report success.
                        CsrLocking csrLocking = csr.SpecificData as CsrLocking;
                        if (csrLocking.Success) 
                            onAsyncActionFinished(true);
                        else
                        {
                            // The message depends on the step: the unlock-info step shows one text
                            // and the verify-final step shows another.
                            if (step.Name == "stepUnlockInfo") arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("jdoe_sId_270"));
                            else arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("104"));
                            onAsyncActionFinished(false);
                        }
                     }
                    else
                    {
                        // A failed communication job shows the same message as a refused lock and
                        // also finishes the action as failed.
                        if (step.Name == "stepUnlockInfo") arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("jdoe_sId_270"));
                        else arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("104"));
                        onAsyncActionFinished(false);
                    }

                }
            }

			return "1";
		}

		public override bool StartAsynchronousAction()
		{
			string ret = "";
						
			if (step.Name == "stepUnlockInfo")
			{
				// The action comes from the navigator, which may have changed it since
				// construction; for example it becomes verificationFailed when unlocking from the
				// verify state. The cast assumes this page runs under LockUnlockNavigator.
				base.onAction("LockUnlock",SilFunctions.GetLockActionXml( (navigator as LockUnlockNavigator).SilAction, (navigator as LockUnlockNavigator).InputPin),ref ret);

			    // onAction writes its reply into ret; any reply other than "1" counts as refused,
			    // so the page shows a message and does not start.
			    if (ret != "1")
			    {
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("jdoe_sId_270"));
				    return false;
			    }

			}
			else
			{
				// On the verify-final step this confirms the verification, with "0" sent in place
				// of a PIN.
				base.onAction("LockUnlock",SilFunctions.GetLockActionXml(SilFunctions.Actions.verification,"0"),ref ret);
			    if (ret != "1")
			    {
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("4218"));
				    return false;
			    }
			}
			// True only means the action was started; the outcome comes later through
			// CallbackMessage.
			return true;
		}

        private void LockUnlockFinal_Resize(object sender, System.EventArgs e)
        {
            int maxWidth = SpecialPage.EmbeddedControlWidth(this.Width);
            // The second tab position for the current width, plus the left margin, gives the
            // column where both summary labels start.
            int relPos = sgControls.sgBaseControl.GetTabPositions(maxWidth, 24)[1] + SpecialPage.FieldsMarginLeft;
            this.sgLabelInfo.Left = SpecialPage.FieldsMarginLeft;
            this.sgLabelInfo.Width = maxWidth;
            this.labelSummery1.Left = relPos;
            this.labelSummery2.Left = relPos;
        }

        /// <summary>
        /// Every path returns false, so this overload never reports a started action.
        /// </summary>
        public override bool StartAsynchronousAction(string info)
        {
            string ret = "";
            if (info == "cancel")
            {
                // On the unlock-info step a cancel sends nothing to the device.
                if (step.Name == "stepUnlockInfo") return false;
                // Cancelling during verification sends verificationFailed so the device leaves its verify
                // state.
                base.onAction("LockUnlock", SilFunctions.GetLockActionXml(SilFunctions.Actions.verificationFailed, "0"), ref ret);
                return false;
            }
            return false;
        }
    }
}
