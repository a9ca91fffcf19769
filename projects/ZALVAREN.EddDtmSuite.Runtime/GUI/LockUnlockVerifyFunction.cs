/*
 * Wizard page that asks whether a lock or unlock result checks out, offering yes, no and not yet
 * finished. StartAsynchronousAction copies the choice onto the shared LockUnlockNavigator as
 * LockedForVerify and, for "no", as a failed-verification SilAction. On cancel it warns and sends
 * a failed-verification lock request unless "not yet finished" was chosen. CallbackMessage then
 * ends the pending action from the result of the lockingP3 communication job.
 */
using System.Drawing;
using System.ComponentModel;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LockUnlockVerifyFunction : AssistentPageBase
	{
		#region Member
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.RadioButton radioNo;
		private System.Windows.Forms.RadioButton radioYes;
		private System.Windows.Forms.Label lblDeviceString;
		private System.Windows.Forms.PictureBox pictureArea;
		private System.Windows.Forms.Label labelRadio;
		private System.Windows.Forms.RadioButton radioLater;
		#endregion

        #region Methoden
		public LockUnlockVerifyFunction()
		{
			
			// Erforderlich für die Unterstützung des Windows-Formular-Designers
			InitializeComponent();
	
		}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Vom Windows Form-Designer generierter Code
		private void InitializeComponent()
		{
            this.lblDeviceString = new System.Windows.Forms.Label();
            this.radioNo = new System.Windows.Forms.RadioButton();
            this.radioYes = new System.Windows.Forms.RadioButton();
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.labelRadio = new System.Windows.Forms.Label();
            this.radioLater = new System.Windows.Forms.RadioButton();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.radioLater);
            this.panelEdit.Controls.Add(this.labelRadio);
            this.panelEdit.Controls.Add(this.radioNo);
            this.panelEdit.Controls.Add(this.radioYes);
            this.panelEdit.Controls.Add(this.lblDeviceString);
            this.panelEdit.Location = new System.Drawing.Point(0, 232);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 230);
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
            // lblDeviceString
            // 
            this.lblDeviceString.Location = new System.Drawing.Point(18, 30);
            this.lblDeviceString.Name = "lblDeviceString";
            this.lblDeviceString.Size = new System.Drawing.Size(528, 60);
            this.lblDeviceString.TabIndex = 6;
            this.lblDeviceString.Text = "Funktionsprüfung";
            this.lblDeviceString.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radioNo
            // 
            this.radioNo.Checked = true;
            this.radioNo.Location = new System.Drawing.Point(24, 162);
            this.radioNo.Name = "radioNo";
            this.radioNo.Size = new System.Drawing.Size(522, 18);
            this.radioNo.TabIndex = 12;
            this.radioNo.Text = "Nein";
            // 
            // radioYes
            // 
            this.radioYes.Location = new System.Drawing.Point(24, 138);
            this.radioYes.Name = "radioYes";
            this.radioYes.Size = new System.Drawing.Size(522, 18);
            this.radioYes.TabIndex = 11;
            this.radioYes.Text = "Ja";
            // 
            // pictureArea
            // 
            this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureArea.Location = new System.Drawing.Point(11, 13);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(570, 174);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 3;
            this.pictureArea.TabStop = false;
            // 
            // labelRadio
            // 
            this.labelRadio.AutoSize = true;
            this.labelRadio.Location = new System.Drawing.Point(18, 114);
            this.labelRadio.Name = "labelRadio";
            this.labelRadio.Size = new System.Drawing.Size(55, 16);
            this.labelRadio.TabIndex = 13;
            this.labelRadio.Text = "Stimmt...?";
            this.labelRadio.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radioLater
            // 
            this.radioLater.Location = new System.Drawing.Point(24, 186);
            this.radioLater.Name = "radioLater";
            this.radioLater.Size = new System.Drawing.Size(522, 18);
            this.radioLater.TabIndex = 14;
            this.radioLater.Text = "Noch nicht beendet";
            // 
            // LockUnlockVerifyFunction
            // 
            this.Name = "LockUnlockVerifyFunction";
            this.Size = new System.Drawing.Size(592, 462);
            this.Resize += new System.EventHandler(this.LockUnlockVerifyString_Resize);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#endregion

        #region Triggerfunktionen
		/// <summary>
		/// Überschreibung der Basisklasse
		/// </summary>
		public override bool ValidatePage()
		{
			return true;
		}

		public override bool StartAsynchronousAction()
		{
            // radioNo is checked by the designer, so leaving the choice untouched records a failed
            // verification.
            if (radioNo.Checked)
            {
                //Einstellen, daß beim Schließen das Lock-Device mit Lock=Unlock.Request gesendet wird
                ((LockUnlockNavigator)navigator).SilAction = SilFunctions.Actions.verificationFailed;
                ((LockUnlockNavigator)navigator).LockedForVerify = false;
            }
            else if (radioLater.Checked)
                ((LockUnlockNavigator)navigator).LockedForVerify = true;
            else
                ((LockUnlockNavigator)navigator).LockedForVerify = false;

			// No busy phase is started, whichever button is checked.
			return false;	//Busy not started
		}

		private void LockUnlockVerifyString_Resize(object sender, System.EventArgs e)
		{
			// x is the usable width of the embedded area. The second of the 24 tab positions, plus
			// the field margin, gives one shared left edge.
			int x = PageUc.SpecialPage.EmbeddedControlWidth(this.Width);
            int tabXlabels = sgControls.sgBaseControl.GetTabPositions(x,24)[1]+PageUc.SpecialPage.FieldsMarginLeft;

            // The label, question and three radio buttons all move to the same x, so they stay
            // aligned when the page is resized.
            this.lblDeviceString.Left = tabXlabels;
            this.labelRadio.Left = tabXlabels;
            this.radioYes.Left=tabXlabels;
            this.radioNo.Left=tabXlabels;
            this.radioLater.Left = tabXlabels;
          

		}

        public override bool StartAsynchronousAction(string info)
        {
            string ret = "";
            // Only "cancel" triggers anything; every call returns false.
            if (info == "cancel")
            {
                // LockedForVerify is true only after "not yet finished" was chosen. In that case
                // cancel sends nothing, otherwise it counts as a failed verification.
                if((navigator as LockUnlockNavigator).LockedForVerify!=true)
                {
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author1_sId_590"));
                    onAction("LockUnlock", SilFunctions.GetLockActionXml(SilFunctions.Actions.verificationFailed, "0"), ref ret);
                }
            }
            
            return false;
        }

        public override string CallbackMessage(string messageType, object messageData)
        {
            Runtime.CommServiceResult commResult;
            if (messageData is Runtime.CommServiceResult)
            {
                commResult = messageData as Runtime.CommServiceResult;

                // Results of other job types, and non-CommServiceResult data, are ignored.
                if (commResult.JobType == Runtime.CommJob.JobTypes.lockingP3.ToString())
                {
                    // Only Success == 1 counts as success; any other value finishes the action as
                    // failed and then shows a warning.
                    if (commResult.Success == 1)
                    {
                        onAsyncActionFinished(true);
                    }
                    else
                    {
                        onAsyncActionFinished(false);
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author2_sId_248"));
                    }
                }
            }

            // Returned whatever the message contained.
            return "1";
        }
		#endregion
    }

}
