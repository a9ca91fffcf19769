/*
 * Collects the distance for the offset correction and runs the correction job against the device.
 * initPage reads the device unit and shows any distance already stored on the OffsetCorrection
 * navigator, converted into that unit. It also blocks stepping back. ValidatePage converts the
 * entry into the base unit, range-checks it and stores it on the navigator.
 * StartAsynchronousAction sends that stored value as a start request, and CallbackMessage keeps
 * the device's old and user offsets on the navigator. The cancel overload sends those offsets back
 * once a correction has succeeded, and dynamic-value results fill the read-only actual-distance
 * box.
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
    /// Zusammenfassung für OffsetCorrectionPage2.
	/// </summary>
    public class OffsetCorrectionPage2 : AssistentPageBase
    {
        private sgTextBox sgTextBoxDist;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Read-only box filled by CallbackMessage from dynamic-value results; it shows "---" when
        /// no matching value arrives or that job fails.
        /// </summary>
        private sgTextBox sgTextActualDist;
        internal static int marginLeft = 30;
        /// <summary>
        /// Unit id of the device, read from the DeviceUnit variable in initPage; ValidatePage
        /// converts with it and so relies on initPage having run first.
        /// </summary>
        int unitId;
        /// <summary>
        /// Unit in which the distance is range-checked and stored on the navigator; entries in any
        /// other device unit are converted to and from it.
        /// </summary>
        private const int BaseUnitId = 45;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
        private System.ComponentModel.Container components = null;

        public OffsetCorrectionPage2()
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
            this.sgTextBoxDist = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.sgTextActualDist = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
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
            this.panelEdit.Controls.Add(this.sgTextActualDist);
            this.panelEdit.Controls.Add(this.sgTextBoxDist);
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
            // sgTextBoxDist
            // 
            this.sgTextBoxDist.CurrentUnit = "";
            this.sgTextBoxDist.CurrentValue = null;
            this.sgTextBoxDist.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxDist.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextBoxDist.FormatInfo = 0;
            this.sgTextBoxDist.HelpLink = null;
            this.sgTextBoxDist.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgTextBoxDist.Label = "Distanz";
            this.sgTextBoxDist.Location = new System.Drawing.Point(24, 16);
            this.sgTextBoxDist.Name = "sgTextBoxDist";
            this.sgTextBoxDist.Readonly = false;
            this.sgTextBoxDist.Size = new System.Drawing.Size(448, 24);
            this.sgTextBoxDist.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxDist.TabIndex = 3;
            this.sgTextBoxDist.ToolTip = null;
            this.sgTextBoxDist.ToolTipStatus = null;
            this.sgTextBoxDist.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(552, 176);
            this.label1.TabIndex = 1;
            this.label1.Text = "Tragen Sie die die tatsächliche Distanz in das Eingabefeld ein.";
            // 
            // sgTextActualDist
            // 
            this.sgTextActualDist.CurrentUnit = "";
            this.sgTextActualDist.CurrentValue = null;
            this.sgTextActualDist.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextActualDist.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextActualDist.FormatInfo = 0;
            this.sgTextActualDist.HelpLink = null;
            this.sgTextActualDist.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgTextActualDist.Label = "Distanz";
            this.sgTextActualDist.Location = new System.Drawing.Point(24, 56);
            this.sgTextActualDist.Name = "sgTextActualDist";
            this.sgTextActualDist.Readonly = true;
            this.sgTextActualDist.Size = new System.Drawing.Size(448, 24);
            this.sgTextActualDist.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextActualDist.TabIndex = 4;
            this.sgTextActualDist.ToolTip = null;
            this.sgTextActualDist.ToolTipStatus = null;
            this.sgTextActualDist.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // OffsetCorrectionPage2
            // 
            this.Name = "OffsetCorrectionPage2";
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public override bool ValidatePage()
        {
            // The entry is read as typed, in the device unit shown beside the box.
            Double val = DtmMethodsBase.DoubleParse(sgTextBoxDist.CurrentValue);
            UnitList Unitlist = new UnitList(arg.Context.TypeData.UnitTableSelection);
            // Conversion is skipped when the device already uses the base unit, so the limits
            // below always apply to a base-unit value.
            if (unitId != BaseUnitId)
            {
                val = Unitlist.ConvertUnit(val, unitId, BaseUnitId);
            }
            
            // Bounds are inclusive: 1.4 and 100.0 pass, while 1.39 or 100.01 show the message and
            // keep the user on this page by returning false.
            if ((val < 1.4) || (val > 100.0))
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("dev1_sId_296"));
                return false;
            }

            (navigator as OffsetCorrection).UserInputDistance = val.ToString();

            return true;
        }

        protected override bool initPage()
        {
            labelHeader.Text = arg.Dictionary.Text("dev1_sId_289");
            panelHeader.Visible = true;
            // Must be set before the unit lookups below and before ValidatePage, which converts
            // with the same id.
            unitId = arg.Variables.GetVariable("DeviceUnit").ValueInt;
            UnitList Unitlist = new UnitList(arg.Context.TypeData.UnitTableSelection);

            label1.Text = arg.Dictionary.Text("dev1_sId_288")+"\n\n"+arg.Dictionary.Text("dev2_sId_619");

            sgTextBoxDist.Label = arg.Dictionary.Text("8");
            sgTextBoxDist.CurrentUnit = Unitlist.Unit(unitId);
            // The navigator keeps the distance in the base unit, so returning to this page
            // converts it back into the device unit; an empty value is shown unchanged.
            string storedDistance = (navigator as OffsetCorrection).UserInputDistance;
            if (unitId != BaseUnitId && !String.IsNullOrEmpty(storedDistance))
                storedDistance = Unitlist.ConvertUnit(DtmMethodsBase.DoubleParse(storedDistance), BaseUnitId, unitId).ToString();
            sgTextBoxDist.CurrentValue = storedDistance;

            sgTextActualDist.Label = arg.Dictionary.Text("dev1_sId_293");
            sgTextActualDist.Readonly = true;
            // Starts with the device unit; a dynamic-value result may replace it with the unit
            // string the device reports.
            sgTextActualDist.CurrentUnit = Unitlist.Unit(unitId);

            // Stepping back is blocked until the device answers the offset job; CallbackMessage
            // releases it.
            navigator.BlockStepBack = true;
           
            return true;
        }

        public override bool StartAsynchronousAction()
        {
            // Only the P3 platform sends a start request; on any other platform the method returns
            // false without calling onAction.
            if (arg.Context.Plattform == "P3")
            {
                string result = "";
                System.Xml.XmlDocument resultDoc = new System.Xml.XmlDocument();
                resultDoc.LoadXml("<OffsetCorrection/>");
                resultDoc.DocumentElement.SetAttribute("mode", "start");
                // newOffset carries the base-unit distance stored by ValidatePage.
                resultDoc.DocumentElement.SetAttribute("newOffset", (navigator as OffsetCorrection).UserInputDistance);
                onAction("OffsetCorrection", resultDoc.InnerXml, ref result);
                // True only when onAction sets result to "1".
                return (result == "1") ? true : false;
            }
            else
                return false;
        }

        public override bool StartAsynchronousAction(string info)
        {
            string result = "";
            // A cancel request is sent only after CallbackMessage has recorded a successful
            // correction; both paths return false.
            if (info == "cancel" && (navigator as OffsetCorrection).CalibrationChanged == true)
            {
                System.Xml.XmlDocument resultDoc = new System.Xml.XmlDocument();
                resultDoc.LoadXml("<OffsetCorrection/>");
                resultDoc.DocumentElement.SetAttribute("mode", "cancel");
                // OldOffset and UserOffset are the values CallbackMessage read from the device's
                // success reply.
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
                // Job types are compared by their enum names as strings.
                if (commResult.JobType == CommJob.JobTypes.offsetCorrection.ToString())
                {
                    if (commResult.Success == (int)Runtime.CommServiceResult.Results.Success)
                    {
                        navigator.BlockStepBack = false;
                        onAsyncActionFinished(true);
                        System.Xml.XmlDocument resultDoc = new System.Xml.XmlDocument();
                        // SpecificData is parsed as XML with oldOffset and userOffset attributes
                        // on its root; these values and the CalibrationChanged flag feed the
                        // cancel request.
                        resultDoc.LoadXml(commResult.SpecificData as string);
                        (navigator as OffsetCorrection).OldOffset = resultDoc.DocumentElement.GetAttribute("oldOffset");
                        (navigator as OffsetCorrection).UserOffset = resultDoc.DocumentElement.GetAttribute("userOffset");
                        (navigator as OffsetCorrection).CalibrationChanged = true;
                    }
                    else
                    {
                        // Stepping back is released whether or not the job succeeds.
                        navigator.BlockStepBack = false;
                        onAsyncActionFinished(false);
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("dev1_sId_248"));
                    }
                }
                else if (commResult.JobType == CommJob.JobTypes.dynamicValues.ToString())
                {
                    if (commResult.Success == (int)Runtime.CommServiceResult.Results.Success)
                    {
                        ZalvarenSubDeviceId zalvarenSubDevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
                        ZalvarenSubDeviceId.BusTypes bustype = zalvarenSubDevice.BusType;

                        CsrDynValues csrDynValues = commResult.SpecificData as CsrDynValues;
                        System.Xml.XmlElement dynVals = csrDynValues.GetDynValues();
                        System.Xml.XmlElement xmlI;

                        // The device's bus type selects which dynamic value holds the distance:
                        // PaSecVal2 for pb, FfSecVal2 for ff, and Distance for any other bus type.
                        switch (bustype)
                        {
                            case ZalvarenSubDeviceId.BusTypes.pb: xmlI = (System.Xml.XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"PaSecVal2\"]"); break;
                            case ZalvarenSubDeviceId.BusTypes.ff: xmlI = (System.Xml.XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"FfSecVal2\"]"); break;
                            default: xmlI = (System.Xml.XmlElement)dynVals.SelectSingleNode("DynVal[@name=\"Distance\"]"); break;
                        }

                        if (xmlI != null)
                        {
                            // The formatted value string and the device's unit string are shown as
                            // reported, without unit conversion.
                            sgTextActualDist.CurrentValue = xmlI.GetAttribute("valueStrFm");
                            sgTextActualDist.CurrentUnit = xmlI.GetAttribute("unitStr");
                        }
                        else
                            sgTextActualDist.CurrentValue = "---";
                    }
                    else
                        sgTextActualDist.CurrentValue = "---";
                }
            }
            // Returns "1" for every message, handled or not.
            return "1";
        }
    }
}
