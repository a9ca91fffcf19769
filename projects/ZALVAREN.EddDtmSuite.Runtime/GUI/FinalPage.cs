/*
 * A closing wizard page that shows a summary text built from the navigator's state and the device
 * type, then runs a reset and an upload through the host's actions. initPage puts the text
 * together. StartAsynchronousAction calls "ResetChangeCountersAndParameterStates" and then
 * "Upload", except for three device type ids. CallbackMessage ends the step when an uploadGui
 * result reports success.
 */
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class FinalPage : ZALVAREN.EddDtmSuite.Runtime.GUI.AssistentPageBase
	{
        internal static int marginLeft = 30;
		private System.Windows.Forms.Label label1;

		private System.ComponentModel.Container components;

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
	
		#region Vom Komponenten-Designer generierter Code
		public FinalPage()
		{
			InitializeComponent();
		}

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
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(528, 136);
            this.label1.TabIndex = 2;
            this.label1.Text = "Die Initialisierung wurde erfolgreich durchgeführt";
            // 
            // FinalPage
            // 
            this.Name = "FinalPage";
            this.panelPicture.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Nothing on this page needs input, so it always validates.
		/// </summary>
		public override bool ValidatePage()
		{
            return true;
		}
		/// <summary>
		/// wird nach Anzeigen der Steuerung aufgerufen
		/// </summary>
		protected override bool initPage()
		{
            labelHeader.Text = arg.Dictionary.Text("stefan_sId_297");
            panelHeader.Visible = true;

            // The base text gets one of two follow-up lines chosen by IsDeviceLabelVisible. It
            // gets another line when RestoreMode is not none, and a spaced note in manual mode on
            // a calibration device.
            string text = arg.Dictionary.Text("stefan_sId_422");
            if(((HwExNavigator) navigator).IsDeviceLabelVisible())
                text = text + "\n" + arg.Dictionary.Text("roland_sId_140428_102137");
            else
                text = text + "\n" + arg.Dictionary.Text("stefan_sId_423");
            if (((HwExNavigator)navigator).RestoreMode != HwExNavigator.RestoreModes.none)
                text = text + "\n" + arg.Dictionary.Text("stefan_sId_424");
            if ((((HwExNavigator) navigator).Mode == HwExNavigator.Modes.manual) &&
                ((HwExNavigator)navigator).IsP3CalibrationDevice())
                text = text + "\n\n\n" + arg.Dictionary.Text("stefan_sId_489");

            if(arg.Context.DeviceTypeId == "91000" || arg.Context.DeviceTypeId == "92000" || arg.Context.DeviceTypeId == "94000") //P3 BM07 modbus
                text = text + "\n\n\n" + arg.Dictionary.Text("Stefan_sId_140212_085832"); 

            label1.Text = text;
			return true;
		}

		public override bool StartAsynchronousAction()
		{
            // For these three device type ids nothing is started, and false is returned.
            if (arg.Context.DeviceTypeId == "91000" || arg.Context.DeviceTypeId == "92000" || arg.Context.DeviceTypeId == "94000") //P3 BM07 modbus
                return false;

            string retValue = "";
            base.onAction("ResetChangeCountersAndParameterStates", "", ref retValue);
            // Both calls share retValue, so only the Upload answer decides the return value.
            base.onAction("Upload", "", ref retValue);
            return (retValue == "1");
        }
        /// <summary>
        /// Only CommServiceResult messages of job type uploadGui are handled. Success 1 calls
        /// onAsyncActionFinished, and any other value shows an error box. The answer is "1" in
        /// every case.
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is CommServiceResult)
            {
                CommServiceResult res = messageData as CommServiceResult;
                if ((res.JobType == CommJob.JobTypes.uploadGui.ToString()) ||
                    (res.JobType == CommJob.JobTypes.uploadGui.ToString()))
                {
                    if (res.Success == 1)
                        onAsyncActionFinished(true);
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("stefan_sId_248"));
                }
            }
            return "1";
        }
	}
}
