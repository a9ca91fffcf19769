/*
 * One page class used for both calibration points. CurrentCalibrationNavigator creates a new
 * instance for "stepPt1" and for "stepPt2", and each method reads navigator.CurrentStep.Name to
 * choose its texts and commands. "Next" sends the typed reading as setStep1 or setStep2. "Back"
 * sends cancel on the first point or initStep1 on the second, and "cancel" sends cancel. All of
 * these go as SetCommJobData to the running currentOutputCalibration job. CallbackMessage finishes
 * the pending action on a reply or on the end of the job.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Page used for both calibration points: the user types the ammeter reading and it is sent to
    /// the device.
    /// </summary>
    public class CurrentCalibrationUserInput : AssistentPageBase
    {
        /// <summary>
        /// Instruction text; initPage chooses it by the step name.
        /// </summary>
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Editable field where the user types the ammeter reading; its CurrentValue is put into
        /// the command as it stands.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgCurrent;
        private System.ComponentModel.Container components = null;
        
        #region PUBLIC

        public CurrentCalibrationUserInput()
        {
            InitializeComponent();
        }

        #endregion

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

        #region Vom Komponenten-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.sgCurrent = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.label1);
            this.panelPicture.Name = "panelPicture";
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.sgCurrent);
            this.panelEdit.Name = "panelEdit";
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
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(32, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(544, 168);
            this.label1.TabIndex = 2;
            this.label1.Text = "Tragen Sie die Anzeige des Strommessgeräts in das Eingabefeld ein.";
            // 
            // sgCurrent
            // 
            this.sgCurrent.CurrentUnit = "";
            this.sgCurrent.CurrentValue = null;
            this.sgCurrent.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgCurrent.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgCurrent.FormatInfo = 0;
            this.sgCurrent.HelpLink = null;
            this.sgCurrent.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgCurrent.Label = "Strom";
            this.sgCurrent.Location = new System.Drawing.Point(0, 24);
            this.sgCurrent.Name = "sgCurrent";
            this.sgCurrent.Readonly = false;
            this.sgCurrent.Size = new System.Drawing.Size(592, 24);
            this.sgCurrent.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgCurrent.TabIndex = 0;
            this.sgCurrent.ToolTip = null;
            this.sgCurrent.ToolTipStatus = null;
            this.sgCurrent.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // CurrentCalibrationUserInput
            // 
            this.Name = "CurrentCalibrationUserInput";
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        internal static int marginLeft = 30;

        #region IAssistentPage Members

        public override bool ValidatePage()
        {
            return true;
        }

        /// <summary>
        /// The page must be created after the navigator has set CurrentStep, because every text
        /// depends on its name.
        /// </summary>
        protected override bool initPage()
        {
            // The step name picks the texts and commands; every step other than stepPt1 is treated
            // as the second point.
            if (navigator.CurrentStep.Name == "stepPt1")
            {
                labelHeader.Text = arg.Dictionary.Text("devC_sId_7");
                label1.Text = arg.Dictionary.Text("devC_sId_6");
            }
            else
            {
                labelHeader.Text = arg.Dictionary.Text("devC_sId_8");
                label1.Text = arg.Dictionary.Text("devA_sId_252");
            }

            panelHeader.Visible = true;
            


            // Label and unit are the same for both points; the designer label "Strom" is
            // overwritten.
            sgCurrent.Label = arg.Dictionary.Text("3545");
            sgCurrent.CurrentUnit = "µA";
            
            return true;
        }

        /// <summary>
        /// Example: on "stepPt1" with 4000 typed in, the command is &lt;calibration
        /// action="setStep1" current="4000"/&gt;. A null value gives current="" because
        /// String.Format writes null as empty text.
        /// </summary>
        public override bool StartAsynchronousAction()
        {
            string err = "";
            string jdString = "";


            // The reading is put into the XML as typed, with no check, because ValidatePage always
            // returns true.
            if (navigator.CurrentStep.Name == "stepPt1")
                jdString = String.Format("<calibration action=\"{0}\" current=\"{1}\"/>", "setStep1", sgCurrent.CurrentValue);
            else
                jdString = String.Format("<calibration action=\"{0}\" current=\"{1}\"/>", "setStep2", sgCurrent.CurrentValue);

            // The command is sent first and the indicator is shown afterwards; CallbackMessage
            // hides the indicator when a reply or the end of the job arrives.
            onAction(TypePageCmdExecuteAction.SetCommJobData.ToString(), jdString, ref err);
            showCommunication(arg.Dictionary.Text("devA_sId_69"));

            return true;
        }

        /// <summary>
        /// "back" and "cancel" are handled here, and any other info sends the reading, as "Next"
        /// does.
        /// </summary>
        public override bool StartAsynchronousAction(string info)
        {
            string err = "";

            if (info == "back")
            {
                string jdString;

                // Back from the first point cancels the calibration; back from the second point
                // returns to the first.
                if (navigator.CurrentStep.Name == "stepPt1")
                    jdString = String.Format("<calibration action=\"{0}\"/>", "cancel");
                else
                    jdString = String.Format("<calibration action=\"{0}\"/>", "initStep1");
                // Both back commands show the indicator and return true, so the wizard waits for a
                // reply such as "initStep1Resp" or "cancel".
                onAction(TypePageCmdExecuteAction.SetCommJobData.ToString(), jdString, ref err);
                showCommunication(arg.Dictionary.Text("devA_sId_69"));
                return true;
            }
            else if (info == "cancel")
            {
                string jdString;

                // Unlike back, no indicator is shown, because the page does not wait for the
                // reply.
                jdString = String.Format("<calibration action=\"{0}\"/>", "cancel");
                onAction(TypePageCmdExecuteAction.SetCommJobData.ToString(), jdString, ref err);

                // False on cancel, in contrast to back.
                return false;
            }
            else
                return StartAsynchronousAction();
        }

        /// <summary>
        /// The return value is always "1", and messages of other types or other job types are
        /// ignored.
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is ProgressInfo)
            {
                ProgressInfo pi = messageData as ProgressInfo;
                if (pi.JobType == CommJob.JobTypes.currentOutputCalibration)
                {
                    // Any of these replies ends the pending action, whichever command was sent.
                    if (pi.AdditionalInformation == "initStep1Resp" || pi.AdditionalInformation == "initStep2Resp" || pi.AdditionalInformation == "initStep3Resp" || pi.AdditionalInformation == "cancel")
                    {
                        onAsyncActionFinished(true);
                        hideCommunication();
                    }
                }
            }
            else if (messageData is CommServiceResult)
            {
                CommServiceResult result = messageData as CommServiceResult;

                if (result.JobType == CommJob.JobTypes.currentOutputCalibration.ToString())
                {
                    // The indicator is hidden before finishing, unlike on the intro page, which
                    // finishes first.
                    hideCommunication();
                    // If the job ends while a page is waiting, that action is reported as failed.
                    onAsyncActionFinished(false);
                    // Success 0 marks a failed job and adds an exclamation box with a dictionary
                    // text.
                    if (result.Success == 0)
                    {
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("devB_sId_248"));
                    }
                }
            }
            return "1";
        }
        #endregion

    }
}
