/*
 * Shows the device serial number read-only and asks the user to confirm it with "Ja" or "Nein".
 * StartAsynchronousAction records a "Nein" answer on the shared LockUnlockNavigator as a
 * verificationFailed action and sends nothing to the device. The "cancel" trigger does the
 * sending: unless the navigator is LockedForVerify, it shows a warning and passes a LockUnlock
 * request built by SilFunctions to onAction. CallbackMessage receives the locking results and ends
 * the async action with success or failure. Resize keeps the controls aligned to the embedded page
 * width.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Wizard page asking whether the displayed device serial number matches. The serial number box
    /// is read-only, and answering "Nein" requests an unlock when the wizard closes.
    /// </summary>
    public class LockUnlockVerifySnr : AssistentPageBase
    {

        #region Member
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Checked by default in InitializeComponent, so leaving the page untouched counts as a
        /// serial number mismatch.
        /// </summary>
        private System.Windows.Forms.RadioButton radioNo;
        private System.Windows.Forms.RadioButton radioYes;
        private System.Windows.Forms.PictureBox pictureArea;
        private System.Windows.Forms.Label labelRadio;
        /// <summary>
        /// Read-only; nothing in this class sets CurrentValue, which starts as null.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxSnr;
        #endregion


        #region Methoden
        public LockUnlockVerifySnr()
        {

            // Erforderlich für die Unterstützung des Windows-Formular-Designers
            InitializeComponent();

        }

        /// <summary> 
        /// Die verwendeten Ressourcen bereinigen.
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
        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// The inherited panels are suspended before child controls are added and resumed at the
        /// end, so the layout is applied once. The Left positions set here are replaced by the
        /// Resize handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioNo = new System.Windows.Forms.RadioButton();
            this.radioYes = new System.Windows.Forms.RadioButton();
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.labelRadio = new System.Windows.Forms.Label();
            this.sgTextBoxSnr = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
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
            this.panelEdit.Controls.Add(this.sgTextBoxSnr);
            this.panelEdit.Controls.Add(this.labelRadio);
            this.panelEdit.Controls.Add(this.radioNo);
            this.panelEdit.Controls.Add(this.radioYes);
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
            // radioNo
            // 
            this.radioNo.Checked = true;
            this.radioNo.Location = new System.Drawing.Point(24, 162);
            this.radioNo.Name = "radioNo";
            this.radioNo.Size = new System.Drawing.Size(522, 18);
            this.radioNo.TabIndex = 12;
            this.radioNo.TabStop = true;
            this.radioNo.Text = "Nein";
            // 
            // radioYes
            // 
            this.radioYes.Location = new System.Drawing.Point(24, 138);
            this.radioYes.Name = "radioYes";
            this.radioYes.Size = new System.Drawing.Size(516, 18);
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
            // sgTextBoxSnr
            // 
            this.sgTextBoxSnr.CurrentUnit = "";
            this.sgTextBoxSnr.CurrentValue = null;
            this.sgTextBoxSnr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxSnr.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextBoxSnr.FormatInfo = 0;
            this.sgTextBoxSnr.HelpLink = null;
            this.sgTextBoxSnr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgTextBoxSnr.Label = "Seriennummer des Gerätes";
            this.sgTextBoxSnr.Location = new System.Drawing.Point(-12, 54);
            this.sgTextBoxSnr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxSnr.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxSnr.Name = "sgTextBoxSnr";
            this.sgTextBoxSnr.Readonly = true;
            this.sgTextBoxSnr.Size = new System.Drawing.Size(582, 24);
            this.sgTextBoxSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxSnr.TabIndex = 16;
            this.sgTextBoxSnr.ToolTip = null;
            this.sgTextBoxSnr.ToolTipStatus = null;
            this.sgTextBoxSnr.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // LockUnlockVerifySnr
            // 
            this.Name = "LockUnlockVerifySnr";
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
            // The page is always accepted. The answer is not checked here but is read in
            // StartAsynchronousAction.
            return true;
        }

        

        /// <summary>
        /// Returns "1" for every message, whatever its type or outcome. Data that is not a
        /// CommServiceResult is ignored.
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            Runtime.CommServiceResult commResult;
            if (messageData is Runtime.CommServiceResult)
            {
                commResult = messageData as Runtime.CommServiceResult;

                // LockUnlock, Check and LockingReadStatus replies are handled alike. A transport
                // success still requires the device-side locking result to report success.
                if (commResult.JobType == Runtime.CommJob.JobTypes.lockingP3.ToString() ||
                    commResult.JobType == Runtime.CommJob.JobTypes.lockingProTrac.ToString() ||
                    commResult.JobType == Runtime.CommJob.JobTypes.lockingMET.ToString())
                {
                    // Success 1 is the transport result. Any other value shows text "104" without
                    // calling onAsyncActionFinished.
                    if (commResult.Success == 1)
                    {
                        // SpecificData is expected to be a CsrLocking for these job types. The
                        // as-cast yields null for any other type, and reading Success from it then
                        // throws.
                        Runtime.CsrLocking locking = commResult.SpecificData as Runtime.CsrLocking;
                        if (locking.Success == true)
                            onAsyncActionFinished(true);
                        else
                        {
                            // Here the warning is shown before the action is finished as failed,
                            // the reverse of the order on the function test page.
                            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author2_sId_248"));
                            onAsyncActionFinished(false);
                        }
                    }
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("104"));
                }
            }

            return "1";
        }

        public override bool StartAsynchronousAction()
        {
            // Only "Nein" changes the navigator. "Ja" leaves SilAction and LockedForVerify as they
            // were.
            if (radioNo.Checked)
                //Einstellen, daß beim Schließen das Lock-Device mit Lock=Unlock.Request gesendet wird
                ((LockUnlockNavigator)navigator).SilAction = SilFunctions.Actions.verificationFailed;


            // Only the answer is recorded here; no request goes to the device from this method.
            return false;
        }

        private void LockUnlockVerifyString_Resize(object sender, System.EventArgs e)
        {
            // x is the usable width inside the page. It sets the serial box width and is the base
            // for the tab stops.
            int x = PageUc.SpecialPage.EmbeddedControlWidth(this.Width);
            int tabXlabels = sgControls.sgBaseControl.GetTabPositions(x, 24)[1] + PageUc.SpecialPage.FieldsMarginLeft;

            // The serial number box starts at the field margin and spans the full embedded width.
            // Only the label and radio buttons move to the second tab stop.
            this.sgTextBoxSnr.Left = PageUc.SpecialPage.FieldsMarginLeft;
            
            this.sgTextBoxSnr.Width = x;
            this.labelRadio.Left = tabXlabels;

            this.radioYes.Left = tabXlabels;
            this.radioNo.Left = tabXlabels;
        }
        public override bool StartAsynchronousAction(string info)
        {
            string ret = "";
            // Any info other than "cancel" does nothing and still returns false.
            if (info == "cancel")
            {
                // LockedForVerify can only have been set by the function test page. If it is true,
                // cancelling here also leaves the device locked.
                if ((navigator as LockUnlockNavigator).LockedForVerify != true)
                {
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author1_sId_590"));
                    // The request carries the verificationFailed action with "0", the same action
                    // a "Nein" answer stores on the navigator. Its reply comes back through
                    // CallbackMessage.
                    onAction("LockUnlock", SilFunctions.GetLockActionXml(SilFunctions.Actions.verificationFailed, "0"), ref ret);
                }
            }

            return false;
        }
        #endregion


       
		

		
	}

}
