/*
 * Shows the live distance after the offset correction so the technician can check it before going
 * on. initPage replaces the designer texts with dictionary texts. CallbackMessage fills the
 * read-only distance field from each dynamic-values reply. A cancel sends a restore request built
 * from the offsets kept on the OffsetCorrection navigator. The page shares no state with the other
 * pages except through that navigator, cast with "as" at each use.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
    /// Zusammenfassung für OffsetCorrectionPage4.
	/// </summary>
    public class OffsetCorrectionPage4 : AssistentPageBase
    {
        internal static int marginLeft = 30;
        
        private System.Windows.Forms.Label label1;
        private sgLabel sgLabel1;
        /// <summary>
        /// Read-only from the designer, and only CallbackMessage writes its value and unit.
        /// </summary>
        private sgTextBox sgTextBoxDist;
        private sgLabel sgLabel2;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
        private System.ComponentModel.Container components = null;

        public OffsetCorrectionPage4()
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
            this.sgTextBoxDist = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgLabel1 = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgLabel2 = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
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
            this.panelEdit.Controls.Add(this.sgLabel1);
            this.panelEdit.Controls.Add(this.sgTextBoxDist);
            this.panelEdit.Controls.Add(this.sgLabel2);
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
            this.label1.Size = new System.Drawing.Size(552, 168);
            this.label1.TabIndex = 0;
            this.label1.Text = "Die Offsetkorrektur wurde durchgeführt. Zur Überprüfung stellen Sie nun eine um mindestens 1m größere Distanz ein und überprüfen Sie den Meßwert anhand der Angaben in der BA.";
            // 
            // sgTextBoxDist
            // 
            this.sgTextBoxDist.CurrentUnit = "";
            this.sgTextBoxDist.CurrentValue = null;
            this.sgTextBoxDist.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxDist.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextBoxDist.FormatInfo = 0;
            this.sgTextBoxDist.HelpLink = null;
            this.sgTextBoxDist.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgTextBoxDist.Label = "Aktuelle Distanz";
            this.sgTextBoxDist.Location = new System.Drawing.Point(32, 24);
            this.sgTextBoxDist.Name = "sgTextBoxDist";
            this.sgTextBoxDist.Readonly = true;
            this.sgTextBoxDist.Size = new System.Drawing.Size(392, 24);
            this.sgTextBoxDist.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxDist.TabIndex = 0;
            this.sgTextBoxDist.ToolTip = null;
            this.sgTextBoxDist.ToolTipStatus = null;
            this.sgTextBoxDist.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // sgLabel1
            // 
            this.sgLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgLabel1.HelpLink = null;
            this.sgLabel1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabel1.Label = "Bei einem korrektem Messwert klicken Sie auf \"Weiter\".";
            this.sgLabel1.Location = new System.Drawing.Point(32, 56);
            this.sgLabel1.Name = "sgLabel1";
            this.sgLabel1.Size = new System.Drawing.Size(544, 24);
            this.sgLabel1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabel1.TabIndex = 1;
            this.sgLabel1.ToolTip = null;
            this.sgLabel1.ToolTipStatus = null;
            // 
            // sgLabel2
            // 
            this.sgLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgLabel2.HelpLink = null;
            this.sgLabel2.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabel2.Label = "Klicken Sie auf \"Zurück\" um die Offsetkorrektur erneut durchzuführen.";
            this.sgLabel2.Location = new System.Drawing.Point(32, 80);
            this.sgLabel2.Name = "sgLabel2";
            this.sgLabel2.Size = new System.Drawing.Size(544, 24);
            this.sgLabel2.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabel2.TabIndex = 1;
            this.sgLabel2.ToolTip = null;
            this.sgLabel2.ToolTipStatus = null;
            // 
            // OffsetCorrectionPage4
            // 
            this.Name = "OffsetCorrectionPage4";
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// No input here; the technician only confirms the displayed reading.
        /// </summary>
        public override bool ValidatePage()
        {
            return true;
        }

        /// <summary>
        /// Each entry reloads the header, the explanation and both hint lines from dictionary ids,
        /// so the designer texts are only placeholders.
        /// </summary>
        protected override bool initPage()
        {
            labelHeader.Text = arg.Dictionary.Text("dev1_sId_292");
            panelHeader.Visible = true;
            label1.Text = arg.Dictionary.Text("dev1_sId_291");
            sgTextBoxDist.Label = arg.Dictionary.Text("dev1_sId_293");

            sgLabel1.Label = arg.Dictionary.Text("dev3_sId_248");
            sgLabel2.Label = arg.Dictionary.Text("dev3_sId_247");

            // Cancel is only allowed on P3; on other platforms the wizard cannot be cancelled from
            // this page.
            if (arg.Context.Plattform == "P3")
                navigator.BlockStepCancel = false;
            else
                navigator.BlockStepCancel = true;

            return true;
        }

        public override bool StartAsynchronousAction(string info)
        {
            // Both branches return false, so this page never reports a started sub-dialog; the
            // cancel branch only sends the restore request through onAction.
            string result = "";
            // Any cancel here sends the restore request, since reaching this page means the offset
            // job has already completed.
            if (info == "cancel")
            {
                System.Xml.XmlDocument resultDoc = new System.Xml.XmlDocument();
                // The request is one empty OffsetCorrection element whose attributes carry the
                // mode and three offset strings, serialized with InnerXml.
                resultDoc.LoadXml("<OffsetCorrection/>");
                resultDoc.DocumentElement.SetAttribute("mode", "cancel");
                // OldOffset and UserOffset hold the values the previous page took from the device
                // reply; UserInputDistance is the entered distance in the base unit, as text.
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
            // Messages that are not CommServiceResult objects are not inspected and fall through
            // to the acknowledgment.
            if (messageData is CommServiceResult)
            {
                CommServiceResult commResult = messageData as CommServiceResult;
                // Unlike the previous page, only the plain Distance value is read, whatever the
                // bus type.
                if (commResult.JobType == CommJob.JobTypes.dynamicValues.ToString())
                {                    
                    if (commResult.Success == (int)Runtime.CommServiceResult.Results.Success)
                    {
                        CsrDynValues csrDynValues = commResult.SpecificData as CsrDynValues;
                        System.Xml.XmlElement dynVals = csrDynValues.GetDynValues();
                        // The XPath picks the first DynVal child whose name attribute is exactly
                        // Distance; SelectSingleNode gives null when none matches.
                        System.Xml.XmlElement xmlI = (System.Xml.XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"Distance\"]");
                        // "---" replaces the reading when the value is missing or the read failed.
                        if (xmlI != null)
                        {
                            // Both attributes are copied as text, and a missing attribute yields
                            // an empty string rather than null.
                            sgTextBoxDist.CurrentValue = xmlI.GetAttribute("valueStrFm");
                            sgTextBoxDist.CurrentUnit = xmlI.GetAttribute("unitStr");
                        }
                        else
                            sgTextBoxDist.CurrentValue = "---";
                    }
                    else
                        sgTextBoxDist.CurrentValue = "---";
                }
            }
            // The reply to the caller is "1" for every message, whatever its job type or outcome.
            return "1";
        }
    }
}
