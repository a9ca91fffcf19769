/*
 * Lets the user choose which measured values a P3 device records in its trend; it is the first
 * page of the P3 device-trend assistant. On validation, each checked checkbox adds its Tag as a
 * bit flag. The combined mask is then written to the device's trend-recorded-values parameter.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    public class DeviceTrendP3Page1 : AssistentPageBase
    {

        private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox[] cbMwSelect;
        
        private System.Windows.Forms.PictureBox pictureArea;

        private System.ComponentModel.Container components = null;

        #region PUBLIC

        public DeviceTrendP3Page1()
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
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.panelPicture.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureArea);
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
            // pictureArea
            // 
            this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureArea.Location = new System.Drawing.Point(12, 30);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(570, 174);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 0;
            this.pictureArea.TabStop = false;
            // 
            // DeviceTrendP3Page1
            // 
            this.Name = "DeviceTrendP3Page1";
            this.panelPicture.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        internal static int marginLeft = 30;

        #region IAssistentPage Members

        public override bool ValidatePage()
        {
            // The functions object for the context's namespace is cast to P3Functions to get the
            // name of the trend parameter.
            P3Functions myDeviceFunctions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            int selTrendRecordedValues = 0;

            // Each checked box ORs its integer Tag into the mask, so checked tags 1 and 4 give 5.
            // Tags must be distinct bits for the selections to stay separable.
            for (int i = 0; i < cbMwSelect.Length; i++)
                if (cbMwSelect[i].CurrentValue)
                    selTrendRecordedValues |= (int)cbMwSelect[i].Tag;

            // The mask is written before the result is decided, so an empty selection still stores
            // 0.
            arg.Variables.GetVariable(myDeviceFunctions.GetParNameTrendRecordedValues()).ValueInt = selTrendRecordedValues;

            // The page passes only when at least one value is selected.
            return selTrendRecordedValues > 0;
        }
        #endregion

    }
}
