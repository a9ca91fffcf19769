/*
 * Shows a read-only page for the wizard's error and postpone steps and, when the wizard acts on
 * it, uses onAction to tell the device to end verification. The step name alone decides whether
 * verificationFailed is sent. Cancel always sends it, while back resets the navigator's action so
 * its verify steps stop branching to error pages. Every action method returns false.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Info page shared by every error step and by stepVerifyFunctionLater; it only shows text and
	/// never moves the device toward a lock.
	/// </summary>
	public class LockUnlockInfo : AssistentPageBase
	{
        private ZALVAREN.EddDtmSuite.Runtime.Controls.RTBox rtBox1;
        private System.Windows.Forms.PictureBox pictureInfoVerString;
        private ZALVAREN.EddDtmSuite.sgControls.sgNote sgLabelFailure;
        private System.Windows.Forms.Label lblNote;
        private System.ComponentModel.Container components = null;

		public LockUnlockInfo()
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
            this.rtBox1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.RTBox();
            this.pictureInfoVerString = new System.Windows.Forms.PictureBox();
            this.sgLabelFailure = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.lblNote = new System.Windows.Forms.Label();
            this.panelPicture.SuspendLayout();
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
            this.panelEdit.Controls.Add(this.lblNote);
            this.panelEdit.Controls.Add(this.sgLabelFailure);
            this.panelEdit.Controls.Add(this.pictureInfoVerString);
            this.panelEdit.Controls.Add(this.rtBox1);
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
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // vvoProgressBar1
            // 
            this.vvoProgressBar1.Name = "vvoProgressBar1";
            // 
            // rtBox1
            // 
            this.rtBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtBox1.Location = new System.Drawing.Point(16, 8);
            this.rtBox1.Name = "rtBox1";
            this.rtBox1.Size = new System.Drawing.Size(560, 384);
            this.rtBox1.TabIndex = 1;
            this.rtBox1.Visible = false;
            // 
            // pictureInfoVerString
            // 
            this.pictureInfoVerString.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureInfoVerString.Location = new System.Drawing.Point(0, 0);
            this.pictureInfoVerString.Name = "pictureInfoVerString";
            this.pictureInfoVerString.Size = new System.Drawing.Size(568, 392);
            this.pictureInfoVerString.TabIndex = 7;
            this.pictureInfoVerString.TabStop = false;
            // 
            // sgLabelFailure
            // 
            this.sgLabelFailure.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.Warning;
            this.sgLabelFailure.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sgLabelFailure.HelpLink = null;
            this.sgLabelFailure.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelFailure.Label = "Failure";
            this.sgLabelFailure.Location = new System.Drawing.Point(64, 16);
            this.sgLabelFailure.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelFailure.MeasValueStatusSymbolInfo = "";
            this.sgLabelFailure.Name = "sgLabelFailure";
            this.sgLabelFailure.Size = new System.Drawing.Size(512, 88);
            this.sgLabelFailure.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelFailure.TabIndex = 14;
            this.sgLabelFailure.ToolTip = null;
            this.sgLabelFailure.ToolTipStatus = null;
            // 
            // lblNote
            // 
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(88, 144);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(496, 80);
            this.lblNote.TabIndex = 15;
            this.lblNote.Text = "label1";
            // 
            // LockUnlockInfo
            // 
            this.Name = "LockUnlockInfo";
            this.Size = new System.Drawing.Size(592, 472);
            this.Resize += new System.EventHandler(this.LockUnlockInfo_Resize);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		
		public override bool ValidatePage()
		{
			return true;
		}

		public override bool StartAsynchronousAction()
		{
			string ret = "";
			// Every step shown here except stepVerifyFunctionLater ends the verification with
			// verificationFailed; stepVerifyFunctionLater leaves the device in its verify state for a later
			// function check.
			if (step.Name != "stepVerifyFunctionLater")
				base.onAction("LockUnlock", SilFunctions.GetLockActionXml(SilFunctions.Actions.verificationFailed, "0"), ref ret);
			// Returns false whatever onAction put in ret, so the result of the command is never
			// checked here.
			return false;

		}

        private void LockUnlockInfo_Resize(object sender, System.EventArgs e)
        {
            int maxWidth = SpecialPage.EmbeddedControlWidth(this.Width);
            // Same layout rule as the final page: lblNote starts at the second tab position of the
            // embedded width plus the left margin.
            int relPos = sgControls.sgBaseControl.GetTabPositions(maxWidth, 24)[1] + SpecialPage.FieldsMarginLeft;
            this.sgLabelFailure.Left = SpecialPage.FieldsMarginLeft;
            this.sgLabelFailure.Width = maxWidth;
            lblNote.Left = relPos;
        }

        public override bool StartAsynchronousAction(string info)
        {
            string ret = "";
            // Back sets the navigator's action to unlock, replacing verificationFailed, so
            // getNextStep no longer sends the verify steps to their error pages.
            if (info == "cancel")
            {
                base.onAction("LockUnlock", SilFunctions.GetLockActionXml(SilFunctions.Actions.verificationFailed, "0"), ref ret);
                return false;
            }
            else if (info == "back")
            {
                (navigator as LockUnlockNavigator).SilAction = SilFunctions.Actions.unlock;
                return false;
            }
            return false;
        }
    }
}
