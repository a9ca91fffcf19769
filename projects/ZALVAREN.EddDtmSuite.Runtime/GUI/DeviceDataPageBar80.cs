/*
 * Runs one wizard page that shows device name, serial number and measurement-point tag, toggles
 * the SensorSystemConfig_IsSlaveActive variable and, for the pb bus type, shows the device
 * address. initPage sets the localized labels, binds each edit box to a named device variable,
 * reads the lock state, refreshes the controls and, when communication is possible, asks onAction
 * to upload the listed variables. Edits to the tag or address, and clicks on the slave button, set
 * downloadRequired; StartAsynchronousAction checks that flag before requesting a partial download.
 * CallbackMessage handles job results: ident results update the stored lock state, locking results
 * refresh the controls, and a successful download finishes the asynchronous action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    public partial class DeviceDataPageBar80 : AssistentPageBase
    {
        internal static int marginLeft = 30;
        /// <summary>
        /// Set by any edit or slave-button click on this page; StartAsynchronousAction downloads
        /// only when it is true, so without it no change made here is sent.
        /// </summary>
        private bool downloadRequired = false;
        private PictureGenerator pictGen;
        /// <summary>
        /// Taken from the online info in initPage and replaced by each ident job result;
        /// CallbackMessage compares it with Locked after a successful locking job.
        /// </summary>
        private DeviceLockStates LockState;

        /// <summary>
        /// Always lets the page be left and clears any forward block that CallbackMessage set after
        /// a locked-device result.
        /// </summary>
        public override bool ValidatePage()
        {
            navigator.BlockStepForward = false;
            return true;
        }

        protected override bool initPage()
        {
            labelHeader.Text = "Quick Setup VEGABAR 80 (Gerätekonfiguration)";
            panelHeader.Visible = true;
            panelHeader.BackColor = System.Drawing.SystemColors.Control;
            panelEdit.Visible = false;
            panelPicture.Dock = DockStyle.Fill;
            panelPicture.BackColor = System.Drawing.Color.White;
            panelEdit.Height = 0;

            // The navigator is cast to the concrete navigator type to read step count, current
            // step and page info from it; the cast throws if a different navigator type hosts this
            // page.
            InitProgressInfo(((SetupAssiNavigatorBar80)navigator).MaxStep,
                ((SetupAssiNavigatorBar80)navigator).CurrentStep,
                ((SetupAssiNavigatorBar80)navigator).CurrentPageInfo);
            base.showProgressStep();

            // locale labels
            sgLabelHeader.Label = arg.Dictionary.Text("editorA_sId_120104_114144");
            sgTextBoxDevName.Label = arg.Dictionary.Text("28"); // Label.Devicename,
            sgTextBoxSnr.Label = arg.Dictionary.Text("1099"); // Serialnumber
            sgTextBoxTAG.Label = arg.Dictionary.Text("editorB_sId_235"); // Label.MeasPoint,
            sgNoteNameInfo.Label = arg.Dictionary.Text("editorA_sId_120109_082602");
            sgLabelSlaveActivation.Label = arg.Dictionary.Text("editorA_sId_130802_112018");

            // init values
            sgTextBoxDevName.Initialize("DeviceName", this.arg);
            sgTextBoxSnr.Initialize("Serialnumber", arg);
            sgTextBoxTAG.Initialize("DeviceTag", arg);

            // check if it is PA or PB device 
            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes bt = vsdi.BusType;

            if (bt == ZalvarenSubDeviceId.BusTypes.pb)
            {
                sgTextBoxDevAddress.Label = arg.Dictionary.Text("2236");
                sgTextBoxDevAddress.Initialize("PA_PB_DeviceAddress_Data", arg);
                sgTextBoxDevAddress.Visible = true;
                sgAddressConfig.Visible = true;

                // A writability value of 0 disables the address box, while any other value leaves
                // its Enabled state unchanged; sgAddressConfig only displays the writability value
                // and stays disabled.
                if (arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 0)
                    sgTextBoxDevAddress.Enabled = false;

                sgAddressConfig.Initialize("PA_PB_DeviceAddressWritability_Data", this.arg);
                sgAddressConfig.Enabled = false;
                sgAddressConfig.Label = arg.Dictionary.Text("editorA_sId_424");
            }
            else
            {
                sgTextBoxDevAddress.Visible = false;
                sgAddressConfig.Visible = false;
            }

            LockState = arg.Context.OnlineInfo.LockState;

            // Runs after the Initialize calls, because UpdateValue needs the variable bindings
            // made above.
            updateControls();

            // Without communication, the page shows only the values already held in arg.Variables.
            if (arg.Context.CommunicationPossible)
            {
                P3Functions p3Funcs = (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3Functions)
                    DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

                string respData = "";
                // The names are passed to onAction as one comma-separated string; for the pb bus
                // type the list grows from seven names to nine.
                string varIds = "DeviceUnit,DeviceName,Serialnumber,DeviceTag,SensorSystemConfig_IsSlaveActive,Pin,DeviceConfig_AdditionalElectronicsType";
                if (bt == ZalvarenSubDeviceId.BusTypes.pb)
                    varIds += ",PA_PB_DeviceAddress_Data,PA_PB_DeviceAddressWritability_Data";

                onAction("UploadPage", varIds, ref respData);
            }

            return true;
        }

        /// <summary>
        /// Returns "1" for every message; data that is not a CommServiceResult is ignored.
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is CommServiceResult)
            {
                CommServiceResult csr = messageData as CommServiceResult;
                if (csr.JobType == CommJob.JobTypes.ident.ToString())
                {
                    CsrDeviceIdent cdi = csr.SpecificData as CsrDeviceIdent;
                    LockState = (DeviceLockStates)cdi.LockState;
                }

                if (csr.JobType == CommJob.JobTypes.lockingP3.ToString()
                || csr.JobType == CommJob.JobTypes.lockingProTrac.ToString())
                {
                    if (csr.Success == 1)
                    {
                        updateControls();

                        // After a successful locking job on a locked device, the user is informed,
                        // forward navigation is blocked and the page reports changed data.
                        if (LockState == DeviceLockStates.Locked)
                        {
                            arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("editorA_sId_120531_153454"));
                            navigator.BlockStepForward = true;
                            base.onDataChanged();
                        }
                    }
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.
                            Dictionary.Text("editorB_sId_248")); // Lock failed.
                }

                if (csr.JobType == CommJob.JobTypes.downloadGui.ToString())
                {
                    if (csr.Success == 1)
                    {
                        // Only a successful download tells the base class that the asynchronous
                        // action has finished; on failure a message box is shown instead.
                        base.onAsyncActionFinished(true);
                    }
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("editorB_sId_248")); // Download failed.
                }
            }
            return "1";
        }

        /// <summary>
        /// Returns true only when onAction sets respData to "1". With nothing to download, or no
        /// communication, respData stays empty and the result is false.
        /// </summary>
        public override bool StartAsynchronousAction()
        {
            string respData = "";
            if (downloadRequired && arg.Context.CommunicationPossible)
            {
                DownloadRequestInfo req = new DownloadRequestInfo();
                req.InstanceDataXml = arg.Variables.Serialize();
                req.DownloadAll = false;// FullDownload
                req.SynchronizedMode = false;

                onAction("Download", req.Serialize(), ref respData);
            }
            return respData == "1";
        }

        /// <summary>
        /// Refreshes the displayed values from the variables and takes slave-control visibility,
        /// caption and enabled state from the device function object; initPage, successful locking
        /// results and the slave button all call it.
        /// </summary>
        private void updateControls()
        {
            sgTextBoxDevName.UpdateValue();
            sgTextBoxSnr.UpdateValue();
            sgTextBoxTAG.UpdateValue();

            P3BarFunctions p3Funcs = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

            if (p3Funcs.SlaveLabelVisible(arg))
            {
                sgLabelSlaveActivation.Visible = true;
                buttonSlave.Visible = true;
            }
            else
            {
                sgLabelSlaveActivation.Visible = false;
                buttonSlave.Visible = false;
            }

            if (p3Funcs.SlaveActivationVisible(arg))
                buttonSlave.Text = arg.Dictionary.Text("editorA_sId_130724_154756"); // Deactivate
            else
                buttonSlave.Text = arg.Dictionary.Text("6348"); // Activate

            // Both slave controls share one enabled flag, taken from LockEnabled.
            buttonSlave.Enabled = p3Funcs.LockEnabled(arg);
            sgLabelSlaveActivation.Enabled = p3Funcs.LockEnabled(arg);

            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            ZalvarenSubDeviceId.BusTypes bt = vsdi.BusType;

            if (bt == ZalvarenSubDeviceId.BusTypes.pb)
            {
                sgTextBoxDevAddress.UpdateValue();
                sgAddressConfig.UpdateValue();

                // Repeats the rules from initPage, so every refresh leaves the writability box
                // disabled and disables the address box when the writability value is 0.
                sgAddressConfig.Enabled = false;

                if (arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 0)
                    sgTextBoxDevAddress.Enabled = false;
            }
        }

        private void sgTextBoxTAG_ValueChanged(object sender, EventArgs e)
        {
            // The box handles the change first, then the page marks that a download is needed.
            sgTextBoxTAG.OnValueChanged();
            downloadRequired = true;
        }

        private void DeviceDataPageBar80_Resize(object sender, EventArgs e)
        {
            // The progress display is redrawn on every resize of the page.
            showProgressStep();
        }

        private void buttonSlave_Click(object sender, EventArgs e)
        {
            // Works as a toggle: a value of 0 asks to activate and sets 1 on Yes, and any other
            // value asks to deactivate and sets 0 on Yes; for example, a value of 1 answered with
            // No stays 1.
            if (arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueInt == 0)
            {
                DialogResult dr = arg.Context.SpecificFunctionContext.FdtQuestionBox(
                    arg.Dictionary.Text("editorA_sId_130805_082159"),
                    MessageBoxButtons.YesNo);
                if (dr == DialogResult.Yes)
                    arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueInt = 1;
            }
            else
            {
                DialogResult dr = arg.Context.SpecificFunctionContext.FdtQuestionBox(
                    arg.Dictionary.Text("editorA_sId_130805_082234"),
                    MessageBoxButtons.YesNo);

                if (dr == DialogResult.Yes)
                    arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").ValueInt = 0;
            }

            // The variable is marked offline-changed and downloadRequired is set even when the
            // user answered No, so the next StartAsynchronousAction still downloads.
            arg.Variables.GetVariable("SensorSystemConfig_IsSlaveActive").SetOfflineChanged();

            downloadRequired = true;

            updateControls();
        }

        private void sgTextBoxDevAddress_ValueChanged(object sender, EventArgs e)
        {
            sgTextBoxDevAddress.OnValueChanged();
            // Same pattern as the tag box: the address edit marks the page for download at the
            // next StartAsynchronousAction.
            downloadRequired = true;
        }
    }
}
