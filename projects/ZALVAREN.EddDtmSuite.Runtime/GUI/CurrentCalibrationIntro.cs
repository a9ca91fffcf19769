/*
 * First page of the current-output calibration wizard. When the user leaves it,
 * StartAsynchronousAction starts the currentOutputCalibration job, which is non-blocking, has no
 * FDT progress and has empty specific data, and then shows a communication indicator.
 * CallbackMessage waits for that job's "initStep1Resp" to finish the action with success and hide
 * the indicator. If the job ends first, the action finishes with false. The later calibration
 * pages keep sending their commands to this same running job.
 */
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
    /// Intro page; leaving it starts the measurement job that the later calibration pages send
    /// their commands to.
    /// </summary>
    public class CurrentCalibrationIntro : AssistentPageBase
    {
        /// <summary>
        /// Instruction text; initPage replaces the designer text with a dictionary string.
        /// </summary>
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Icon loaded from the resources in InitializeComponent and not changed afterwards.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.ComponentModel.Container components = null;

        #region PUBLIC

        public CurrentCalibrationIntro()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CurrentCalibrationIntro));
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panelPicture.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureBox2);
            this.panelPicture.Controls.Add(this.label1);
            this.panelPicture.Name = "panelPicture";
            // 
            // panelEdit
            // 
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
            this.label1.Location = new System.Drawing.Point(80, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(496, 168);
            this.label1.TabIndex = 2;
            this.label1.Text = "Um den Abgleich des Stromausgangs durchzuführen, ist es erforderlich, dass sich ei" +
                "n Strommessgerät in der Stromschleife befindet. ";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(24, 24);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 4;
            this.pictureBox2.TabStop = false;
            // 
            // CurrentCalibrationIntro
            // 
            this.Name = "CurrentCalibrationIntro";
            this.panelPicture.ResumeLayout(false);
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
        /// Only the header and the instruction text are set; this page has no input to initialise.
        /// </summary>
        protected override bool initPage()
        {
            labelHeader.Text = arg.Dictionary.Text("devC_sId_4");
            panelHeader.Visible = true;
            label1.Text = arg.Dictionary.Text("devC_sId_5");


            return true;
        }

        /// <summary>
        /// Returning true means the page waits for CallbackMessage to report the outcome through
        /// onAsyncActionFinished.
        /// </summary>
        public override bool StartAsynchronousAction()
        {
            string err = "";

            JobRequestData jd = new JobRequestData();
            jd.JobType = CommJob.JobTypes.currentOutputCalibration;
            jd.BlockingGui = false;
            jd.SendFdtOnProgress = false;
            jd.SpecificData = "";

            // err must come back as "1" for the job to count as started; any other value shows an
            // error and stays on the page.
            onStartCommJob(jd, ref err);

            if (err != "1")
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
                return false;
            }else
            {
                // The indicator is shown only after a successful start and stays until
                // CallbackMessage calls hideCommunication.
                showCommunication(arg.Dictionary.Text("devA_sId_69"));
                return true;
            }

            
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
                // Any other AdditionalInformation from this job is ignored here, so only
                // "initStep1Resp" advances the page.
                if (pi.JobType == CommJob.JobTypes.currentOutputCalibration)
                {
                    // The device has entered the first calibration point, so the wizard may move
                    // on.
                    if (pi.AdditionalInformation == "initStep1Resp")
                    {
                        // The action is finished before the indicator is hidden, in the same order
                        // as in the job-end branch below.
                        onAsyncActionFinished(true);
                        hideCommunication();
                    }
                }
            }
            else if (messageData is CommServiceResult)
            {
                CommServiceResult result = messageData as CommServiceResult;

                // The job ending before initStep1Resp arrives means the page could not advance, so
                // finished is reported with false.
                if (result.JobType == CommJob.JobTypes.currentOutputCalibration.ToString())
                {
                    // The indicator is hidden and the action is reported as failed whatever
                    // Success says; Success only decides whether a message box follows.
                    hideCommunication();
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
