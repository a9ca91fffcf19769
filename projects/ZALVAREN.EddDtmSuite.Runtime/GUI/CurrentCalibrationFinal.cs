/*
 * Last page of the current-output calibration wizard, which CurrentCalibrationNavigator shows for
 * the "final" step. It starts no job of its own. It sends XML commands through onAction as
 * SetCommJobData to the currentOutputCalibration job that the intro page started. Finishing or
 * cancelling sends action "end", and going back sends "initStep2". CallbackMessage then receives
 * that job's progress and its end: the replies "initStep2Resp" or "cancel" finish the pending
 * action, while messages starting with "$" only refresh the shown current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Last calibration page; it shows the current reported by the device while the final step is
    /// active.
    /// </summary>
    public class CurrentCalibrationFinal : AssistentPageBase
    {
        /// <summary>
        /// Static text of the page; initPage replaces the designer text with a dictionary string.
        /// </summary>
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Read-only field for the current reported by the device; only CallbackMessage changes its
        /// value after initPage.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgCurrent;
        /// <summary>
        /// InitializeComponent adds nothing to this container, so it stays null and Dispose skips
        /// it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region PUBLIC

        public CurrentCalibrationFinal()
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
            this.label1.Text = "Der Abgleich des Stromausgangs wurde erfolgreich durchgeführt.";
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
            this.sgCurrent.Label = null;
            this.sgCurrent.Location = new System.Drawing.Point(8, 32);
            this.sgCurrent.Name = "sgCurrent";
            this.sgCurrent.Readonly = true;
            this.sgCurrent.Size = new System.Drawing.Size(584, 24);
            this.sgCurrent.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgCurrent.TabIndex = 0;
            this.sgCurrent.ToolTip = null;
            this.sgCurrent.ToolTipStatus = null;
            this.sgCurrent.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // CurrentCalibrationFinal
            // 
            this.Name = "CurrentCalibrationFinal";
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
        /// Header, text and field label all come from arg.Dictionary, so the German designer
        /// strings are never what the user finally sees.
        /// </summary>
        protected override bool initPage()
        {
            labelHeader.Text = arg.Dictionary.Text("2086");
            panelHeader.Visible = true;
            label1.Text = arg.Dictionary.Text("devC_sId_9");


            sgCurrent.Label = arg.Dictionary.Text("devC_sId_10");
            // The unit is fixed to µA, so readings are shown in that unit whatever the device
            // sends after the "$".
            sgCurrent.CurrentUnit = "µA";
            // A placeholder stays until the first reading of the form "$value" arrives.
            sgCurrent.CurrentValue = "---";


            return true;
        }

        /// <summary>
        /// Finishing the wizard sends "end" to stop the calibration job.
        /// </summary>
        public override bool StartAsynchronousAction()
        {
            string err = "";
            string jdString;


            // The escaped quotes produce the attribute quoting, giving the command <calibration
            // action="end"/>.
            jdString = String.Format("<calibration action=\"{0}\"/>", "end");
            onAction(TypePageCmdExecuteAction.SetCommJobData.ToString(), jdString, ref err);
            return true;
        }

        /// <summary>
        /// The info string picks the command: "back" and "cancel" are handled here, and any other
        /// value, such as a finish request, falls through to the parameterless overload that ends
        /// the calibration.
        /// </summary>
        public override bool StartAsynchronousAction(string info)
        {
            string err = "";

            // Going back re-initialises the second calibration point, which is the page before
            // this one.
            if (info == "back")
            {
                string jdString;

                // This yields <calibration action="initStep2"/>, so the device is back at the
                // second point when the previous page shows again.
                jdString = String.Format("<calibration action=\"{0}\"/>", "initStep2");
                onAction(TypePageCmdExecuteAction.SetCommJobData.ToString(), jdString, ref err);

                return true;
            }
            else if (info == "cancel")
            {
                string jdString;

                jdString = String.Format("<calibration action=\"{0}\"/>", "end");
                onAction(TypePageCmdExecuteAction.SetCommJobData.ToString(), jdString, ref err);

                // Returning false on cancel, unlike back, which returns true.
                return false;
            }
            else
                return StartAsynchronousAction();
        }

        /// <summary>
        /// The return value is always "1", and messages of other types or from other jobs are
        /// ignored.
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is ProgressInfo)
            {
                ProgressInfo pi = messageData as ProgressInfo;
                // ProgressInfo carries the job type as an enum, while CommServiceResult below
                // carries it as a string.
                if (pi.JobType == CommJob.JobTypes.currentOutputCalibration)
                {
                    // "$" marks a live current reading, while the fixed strings are replies that
                    // end the pending action.
                    if (pi.AdditionalInformation == "initStep2Resp")
                        onAsyncActionFinished(true);
                    else if (pi.AdditionalInformation == "cancel")
                        onAsyncActionFinished(true);
                    else if (pi.AdditionalInformation.StartsWith("$"))
                    {
                        // Only the "$" marker is removed; the rest of the text is shown unchanged.
                        sgCurrent.CurrentValue = pi.AdditionalInformation.Replace("$", "");
                    }
                }
            }
            else if (messageData is CommServiceResult)
            {
                CommServiceResult result = messageData as CommServiceResult;

                // The enum is turned into its name with ToString so that it can be compared with
                // the string job type of the result.
                if (result.JobType == CommJob.JobTypes.currentOutputCalibration.ToString())
                {
                    // Job end counts as success here, even when the job failed; the failure is
                    // only reported in a message box.
                    onAsyncActionFinished(true);

                    // Success 0 marks a failed job; the only effect is an exclamation box with a
                    // dictionary text.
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
