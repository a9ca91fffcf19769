/*
 * Shows a result text, starts an Upload action with an empty payload, and finishes the
 * asynchronous step when an uploadGui job result arrives. On cancel it sends the OffsetCorrection
 * cancel request with the old, new and user offsets kept on the navigator. Unlike the distance
 * page, it does not first check CalibrationChanged.
 */
#region Using directives

using System.Windows.Forms;
using System.Drawing;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;


#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
    /// Zusammenfassung für OffsetCorrectionPage5.
	/// </summary>
    public class OffsetCorrectionPage5 : AssistentPageBase
    {
        internal static int marginLeft = 30;

        private System.Windows.Forms.Label label1;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
        private System.ComponentModel.Container components = null;

        public OffsetCorrectionPage5()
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
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(544, 88);
            this.label1.TabIndex = 0;
            this.label1.Text = "Die Offsetkorrektur wurde erfolgreich durchgeführt.";
            // 
            // OffsetCorrectionPage5
            // 
            this.Name = "OffsetCorrectionPage5";
            this.panelPicture.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public override bool ValidatePage()
        {
            // There is no input to check, so the page always validates.
            return true;
        }

        protected override bool initPage()
        {
            labelHeader.Text = arg.Dictionary.Text("2086");
            panelHeader.Visible = true;
            label1.Text = arg.Dictionary.Text("dev1_sId_295");

            return true;
        }

        public override bool StartAsynchronousAction()
        {
            string result = "";
            // The upload is started with an empty payload; the method returns true only when
            // onAction sets result to "1".
            onAction("Upload", "", ref result);
            return (result == "1") ? true : false;
        }

        public override bool StartAsynchronousAction(string info)
        {
            string result = "";
            // Any other info value sends nothing; both paths return false.
            if (info == "cancel")
            {
                System.Xml.XmlDocument resultDoc = new System.Xml.XmlDocument();
                resultDoc.LoadXml("<OffsetCorrection/>");
                resultDoc.DocumentElement.SetAttribute("mode", "cancel");
                // Sent regardless of CalibrationChanged, so these are whatever offsets the
                // navigator holds at that point.
                resultDoc.DocumentElement.SetAttribute("oldOffset", (navigator as OffsetCorrection).OldOffset);
                resultDoc.DocumentElement.SetAttribute("newOffset", (navigator as OffsetCorrection).UserInputDistance);
                resultDoc.DocumentElement.SetAttribute("userOffset", (navigator as OffsetCorrection).UserOffset);
                onAction("OffsetCorrection", resultDoc.InnerXml, ref result);

                // Sub-Dialoge abbrechen.
                return false;
            }

            // Cancel ohne Initiierung eines Subdialogs.
            return false;
        }

        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is CommServiceResult)
            {
                CommServiceResult commResult = messageData as CommServiceResult;
                // Only the uploadGui job type is matched, and the asynchronous step finishes with
                // true whatever that job's Success value is.
                if ((commResult.JobType == CommJob.JobTypes.uploadGui.ToString() )||( commResult.JobType == CommJob.JobTypes.uploadGui.ToString()))
                {                    
                    onAsyncActionFinished(true);
                }
            }
            // Returns "1" for every message, handled or not.
            return "1";
        }
    }
}
