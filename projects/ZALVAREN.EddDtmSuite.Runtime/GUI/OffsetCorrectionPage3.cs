/*
 * Shows a text page, then on validation locks both stepping back and cancel and runs the
 * OffsetCorrection action. ValidatePage switches the header, clears the text and calls
 * onDataChanged. StartAsynchronousAction passes the navigator's stored distance as the payload.
 * CallbackMessage releases both locks once the offsetCorrection job reports back, showing a
 * message first on failure.
 */
#region Using directives

using System.Windows.Forms;
using System.Drawing;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
    /// Zusammenfassung für OffsetCorrectionPage3.
	/// </summary>
    public class OffsetCorrectionPage3 : AssistentPageBase
    {
        internal static int marginLeft = 30;

        private System.Windows.Forms.Label label1;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
        private System.ComponentModel.Container components = null;

        public OffsetCorrectionPage3()
        {
            //
            // Erforderlich für die Windows Form-Designerunterstützung.
            //
            InitializeComponent();
        }


        /// <summary>
        /// Die verwendete Ressource bereinigen.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }


        #region Vom Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.panelPicture.SuspendLayout();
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
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(552, 168);
            this.label1.TabIndex = 1;
            this.label1.Text = "Bevor die Offsetkorrektur durchgeführt werden kann, müssen zunächst einige Geräteparameter in ihre Grundeinstellung gebracht werden. Hierzu muß ein Parameter-Reset durchgeführt werden.";
            // 
            // OffsetCorrectionPage3
            // 
            this.Name = "OffsetCorrectionPage3";
            this.panelPicture.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public override bool ValidatePage()
        {
            labelHeader.Text = arg.Dictionary.Text("dev1_sId_285");

            label1.Text = "";
            // Both locks stay set until CallbackMessage receives the offsetCorrection result; no
            // other method here releases them.
            navigator.BlockStepBack = true;
            navigator.BlockStepCancel = true;

            onDataChanged();

            return true; 
        }

        protected override bool initPage()
        {
            labelHeader.Text = arg.Dictionary.Text("dev1_sId_287");
            panelHeader.Visible = true;

            label1.Text = arg.Dictionary.Text("dev1_sId_290");
            return true;
        }

        public override bool StartAsynchronousAction()
        {
            string result = "";
            // Unlike the start request on the distance page, the payload is the stored distance
            // string itself, not an XML element.
            onAction("OffsetCorrection", (navigator as OffsetCorrection).UserInputDistance, ref result);
            // True only when onAction sets result to "1".
            return (result == "1") ? true : false;
        }

        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is CommServiceResult)
            {
                CommServiceResult commResult = messageData as CommServiceResult;
                // Results of other job types are ignored and leave both locks in place.
                if (commResult.JobType == CommJob.JobTypes.offsetCorrection.ToString())
                {
                    if (commResult.Success == (int)Runtime.CommServiceResult.Results.Success)
                    {
                        // Both blocks are released once the job ends; on failure a message is
                        // shown first.
                        navigator.BlockStepBack = false;
                        navigator.BlockStepCancel = false;
                        onAsyncActionFinished(true);
                    }
                    else
                    {
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("dev1_sId_248"));
                        navigator.BlockStepBack = false;
                        navigator.BlockStepCancel = false;
                        onAsyncActionFinished(false);
                    }
                }
            }
            // Returns "1" for every message, handled or not.
            return "1";
        }
    }
}
