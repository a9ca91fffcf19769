namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ZALVAREN.EddDtmSuite.sgControls;

    /// <summary>
    /// Quick-setup page of the FMCW navigator, built like 027's OutputPAPage: one edit field per
    /// parameter (text boxes first, then lists), read from the device when the page opens and
    /// written back when the wizard moves on.
    /// </summary>
    public class SetupAssiPageFmcw : AssistentPageBase
    {
        private readonly string[] textParameters;
        private readonly string[] listParameters;
        private readonly sgTextBoxAssistent[] boxes;
        private readonly sgDropdownListAssistent[] lists;
        private bool downloadRequired;

        protected SetupAssiPageFmcw(string[] textParameters, string[] listParameters)
        {
            this.textParameters = textParameters;
            this.listParameters = listParameters;
            this.boxes = new sgTextBoxAssistent[textParameters.Length];
            this.lists = new sgDropdownListAssistent[listParameters.Length];
            for (int i = 0; i < boxes.Length; i++)
            {
                this.boxes[i] = new sgTextBoxAssistent();
                this.boxes[i].Location = new Point(30, 40 + i * 32);
                this.boxes[i].ValueChanged += new EventHandler(this.box_ValueChanged);
                base.panelPicture.Controls.Add(this.boxes[i]);
            }
            for (int i = 0; i < lists.Length; i++)
            {
                this.lists[i] = new sgDropdownListAssistent();
                this.lists[i].Location = new Point(30, 40 + (boxes.Length + i) * 32);
                this.lists[i].ValueChanged += new EventHandler(this.list_ValueChanged);
                base.panelPicture.Controls.Add(this.lists[i]);
            }
        }

        public override bool ValidatePage()
        {
            base.navigator.BlockStepForward = false;
            return true;
        }

        protected override bool initPage()
        {
            this.panelHeader.Visible = true;
            this.panelEdit.Visible = false;
            this.panelEdit.Height = 0;
            this.panelPicture.Dock = DockStyle.Fill;
            this.panelPicture.BackColor = Color.White;
            SetupAssiNavigatorFmcw nav = this.navigator as SetupAssiNavigatorFmcw;
            base.InitProgressInfo(nav.MaxStep, nav.CurrentStep, nav.CurrentPageInfo);
            base.showProgressStep();
            this.arg.AssistantMode = true;
            for (int i = 0; i < boxes.Length; i++)
                this.boxes[i].Initialize(textParameters[i], this.arg);
            for (int i = 0; i < lists.Length; i++)
                this.lists[i].Initialize(listParameters[i], this.arg);
            if (this.arg.Context.CommunicationPossible)
            {
                P3Functions functions = (P3Functions) DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
                string result = "";
                string all = string.Join(",", textParameters) + (textParameters.Length > 0 && listParameters.Length > 0 ? "," : "") + string.Join(",", listParameters);
                string paramList = functions.ParameterListForPage(all, this.arg.Variables, this.arg.ParameterList, true);
                if (paramList != "")
                    base.onAction("UploadNonSync", paramList, ref result);
            }
            return true;
        }

        public override string CallbackMessage(string messageType, object messageData)
        {
            CommServiceResult result = messageData as CommServiceResult;
            if (result == null)
                return "1";
            if (result.Success != 1)
                this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("msmith_sId_248"));
            else if ((result.JobType == CommJob.JobTypes.uploadGui.ToString()) || (result.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString()))
            {
                foreach (sgTextBoxAssistent box in this.boxes)
                    box.UpdateValue();
                foreach (sgDropdownListAssistent list in this.lists)
                    list.UpdateValue();
            }
            else if (result.JobType == CommJob.JobTypes.downloadGui.ToString())
                base.onAsyncActionFinished(true);
            return "1";
        }

        public override bool StartAsynchronousAction()
        {
            string result = "";
            if (this.downloadRequired && this.arg.Context.CommunicationPossible)
            {
                DownloadRequestInfo info = new DownloadRequestInfo {
                    InstanceDataXml = this.arg.Variables.Serialize(),
                    DownloadAll = false,
                    SynchronizedMode = false
                };
                base.onAction("Download", info.Serialize(), ref result);
            }
            return (result == "1");
        }

        private void box_ValueChanged(object sender, EventArgs e)
        {
            (sender as sgTextBoxAssistent).OnValueChanged();
            this.downloadRequired = true;
        }

        private void list_ValueChanged(object sender, EventArgs e)
        {
            (sender as sgDropdownListAssistent).OnValueChanged();
            this.downloadRequired = true;
        }
    }

    /// <summary>FMCW device data: name, serial number (read only per the device) and TAG.</summary>
    public class DeviceDataPageFmcw : SetupAssiPageFmcw
    {
        public DeviceDataPageFmcw() : base(new[] { "DeviceName", "Serialnumber", "DeviceTag" }, new string[0]) { }
    }

    /// <summary>FMCW application: medium type, application and medium.</summary>
    public class ApplicationPageFmcw : SetupAssiPageFmcw
    {
        public ApplicationPageFmcw() : base(new string[0], new[] { "MediumType", "ApplicationTypeLiquids", "ApplicationTypeSolids", "MediumLiquids", "MediumSolids" }) { }
    }

    /// <summary>FMCW adjustment: max and min adjustment in percent and distance.</summary>
    public class AdjustmentPageFmcw : SetupAssiPageFmcw
    {
        public AdjustmentPageFmcw() : base(new[] { "Level_AdjustmentData_MaxPercentValue", "Level_AdjustmentData_MaxPhysicalValue", "Level_AdjustmentData_MinPercentValue", "Level_AdjustmentData_MinPhysicalValue" }, new string[0]) { }
    }

    /// <summary>FMCW Profibus PA output: the channel of analog input block 1.</summary>
    public class OutputPAPageFmcw : SetupAssiPageFmcw
    {
        public OutputPAPageFmcw() : base(new string[0], new[] { "PA_FB1_Channel_Data" }) { }
    }
}
