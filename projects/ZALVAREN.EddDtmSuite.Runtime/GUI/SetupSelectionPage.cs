/*
 * A quick-setup wizard page with one text box per name in textParameters and one dropdown per name
 * in parameters, stacked 32 pixels apart. initPage binds each control to its parameter and, when
 * communication is possible, requests an upload of those parameters; the upload reply refreshes
 * all controls. Any edit sets downloadRequired. StartAsynchronousAction then sends the variables
 * as a download, and the downloadGui reply finishes the asynchronous action.
 */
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
    /// Quick-setup wizard page that edits the parameters it is given, one edit field each (text boxes
    /// first, then lists). Values are read from the device when the page opens and written back when
    /// the wizard moves on.
    /// </summary>
    public class SetupSelectionPage : AssistentPageBase
    {
        private readonly string[] textParameters;
        private readonly string[] parameters;
        private readonly sgTextBoxAssistent[] boxes;
        private sgDropdownListAssistent[] lists;
        /// <summary>
        /// Set by the first edit of any control and never cleared here, so every later forward step
        /// downloads again.
        /// </summary>
        private bool downloadRequired;

        /// <summary>
        /// This public form has no text boxes; every name becomes a dropdown.
        /// </summary>
        public SetupSelectionPage(params string[] parameters) : this(new string[0], parameters)
        {
        }

        protected SetupSelectionPage(string[] textParameters, string[] parameters)
        {
            this.textParameters = textParameters;
            this.parameters = parameters;
            this.boxes = new sgTextBoxAssistent[textParameters.Length];
            this.lists = new sgDropdownListAssistent[parameters.Length];
            for (int i = 0; i < boxes.Length; i++)
            {
                this.boxes[i] = new sgTextBoxAssistent();
                // With two text boxes and one list, the boxes sit at y 40 and 72 and the list at
                // 40 + 2 * 32 = 104.
                this.boxes[i].Location = new Point(30, 40 + i * 32);
                this.boxes[i].ValueChanged += new EventHandler(this.box_ValueChanged);
                base.panelPicture.Controls.Add(this.boxes[i]);
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                this.lists[i] = new sgDropdownListAssistent();
                this.lists[i].Location = new Point(30, 40 + (boxes.Length + i) * 32);
                this.lists[i].ValueChanged += new EventHandler(this.list_ValueChanged);
                base.panelPicture.Controls.Add(this.lists[i]);
            }
        }

        /// <summary>The wizard's progress line, from the navigator of this page.</summary>
        protected virtual void initProgress()
        {
            // Needs the navigator to be a SetupAssiNavigator.
            SetupAssiNavigator nav = this.navigator as SetupAssiNavigator;
            base.InitProgressInfo(nav.MaxStep, nav.CurrentStep, nav.CurrentPageInfo);
        }

        public override bool ValidatePage()
        {
            // The forward step is never blocked, and the page always validates.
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
            initProgress();
            base.showProgressStep();
            this.arg.AssistantMode = true;
            for (int i = 0; i < boxes.Length; i++)
                this.boxes[i].Initialize(textParameters[i], this.arg);
            for (int i = 0; i < parameters.Length; i++)
            {
                this.lists[i].Initialize(parameters[i], this.arg);
                // Lists show their value at once; text boxes are refreshed only when the upload
                // reply arrives.
                this.lists[i].UpdateValue();
            }
            if (this.arg.Context.CommunicationPossible)
            {
                P3Functions functions = (P3Functions) DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
                string result = "";
                // The names form one comma list, with a comma between the two groups only when
                // both are non-empty. For example, text names A,B and list name C give "A,B,C". An
                // empty result from ParameterListForPage means nothing is uploaded.
                string paramList = functions.ParameterListForPage(string.Join(",", textParameters) + (textParameters.Length > 0 && parameters.Length > 0 ? "," : "") + string.Join(",", parameters), this.arg.Variables, this.arg.ParameterList, true);
                if (paramList != "")
                    base.onAction("UploadPage", paramList, ref result);
            }
            return true;
        }

        public override string CallbackMessage(string messageType, object messageData)
        {
            CommServiceResult result = messageData as CommServiceResult;
            if (result == null)
                return "1";
            // A failed job of any type shows the error message and nothing more; a successful one
            // is handled by its job type.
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
            // Without changes or without communication, result stays empty and the method returns
            // false.
            if (this.downloadRequired && this.arg.Context.CommunicationPossible)
            {
                // The whole serialized variable set goes as InstanceDataXml, with DownloadAll and
                // SynchronizedMode both false.
                DownloadRequestInfo info = new DownloadRequestInfo {
                    InstanceDataXml = this.arg.Variables.Serialize(),
                    DownloadAll = false,
                    SynchronizedMode = false
                };
                base.onAction("Download", info.Serialize(), ref result);
            }
            // True only when onAction reported "1"; the action then completes when the downloadGui
            // reply reaches CallbackMessage.
            return (result == "1");
        }

        private void box_ValueChanged(object sender, EventArgs e)
        {
            (sender as sgTextBoxAssistent).OnValueChanged();
            // The control's own OnValueChanged runs first, then the page records that a download
            // is due.
            this.downloadRequired = true;
        }

        private void list_ValueChanged(object sender, EventArgs e)
        {
            (sender as sgDropdownListAssistent).OnValueChanged();
            this.downloadRequired = true;
        }
    }
}
