/*
 * Shows a page where the user picks a simulatable measured value, switches the device's simulation
 * on or off, and changes the simulated value. ServiceCallback receives each dynamic-values XML
 * from communication jobs into dynInfo; the first such callback fills the dropdown, and later ones
 * refresh the shown value while simulation is off. The button handlers edit attributes in dynInfo
 * and send the whole document back, either as a comm job or through DoActions in synchronized
 * mode, then set waitingForResponse. The next callback clears that flag, and setEnabled derives
 * every control's state from the shared flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public class SimulationP3Page : specialPagePict
    {
        /// <summary>
        /// Latest dynamic-values document from the device; the click handlers edit it in place and
        /// send all of it back.
        /// </summary>
        private XmlDocument dynInfo;
        /// <summary>
        /// Stays true until the first dynamic-values callback arrives, and keeps all controls
        /// disabled until then.
        /// </summary>
        private bool startFlag = false;
        /// <summary>
        /// Whether the page treats a simulation as running; the activate button flips it before the
        /// device answers.
        /// </summary>
        private bool simuActive = false;
        /// <summary>
        /// Set when a change has been sent and cleared by the next dynamic-values callback; while
        /// set, both buttons are disabled and the progress indicator runs.
        /// </summary>
        private bool waitingForResponse = false;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgSimuInput1;
        private ZALVAREN.EddDtmSuite.sgControls.sgButton sgCmdActivate;
        private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgMsgSimuList;
        private ZALVAREN.EddDtmSuite.sgControls.sgButton sgCmdChange;
        private System.Windows.Forms.Panel panelAction;
        private ProgressIndictor.ProgressIndicator progressIndicatorCommunication;
        private System.ComponentModel.Container components = null;

        public SimulationP3Page()
        {
            InitializeComponent();

            startFlag = true;
            dynInfo = new XmlDocument();
            // With no resolver, external resources referenced by the incoming XML are not
            // resolved.
            dynInfo.XmlResolver = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.sgSimuInput1 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgCmdActivate = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
            this.sgMsgSimuList = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.sgCmdChange = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
            this.panelAction = new System.Windows.Forms.Panel();
            this.progressIndicatorCommunication = new ProgressIndictor.ProgressIndicator();
            this.panelParameter.SuspendLayout();
            this.pnlHd.SuspendLayout();
            this.panelPict.SuspendLayout();
            this.panelAction.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.panelAction);
            this.panelParameter.Controls.Add(this.sgCmdChange);
            this.panelParameter.Controls.Add(this.sgSimuInput1);
            this.panelParameter.Controls.Add(this.sgCmdActivate);
            this.panelParameter.Controls.Add(this.sgMsgSimuList);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Size = new System.Drawing.Size(528, 232);
            // 
            // pnlHd
            // 
            this.pnlHd.Name = "pnlHd";
            this.pnlHd.Size = new System.Drawing.Size(528, 24);
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // lblHd
            // 
            this.lblHd.Name = "lblHd";
            // 
            // panelPict
            // 
            this.panelPict.Name = "panelPict";
            this.panelPict.Size = new System.Drawing.Size(528, 200);
            // 
            // pictureHeader
            // 
            this.pictureHeader.Name = "pictureHeader";
            this.pictureHeader.Size = new System.Drawing.Size(528, 200);
            // 
            // sgSimuInput1
            // 
            this.sgSimuInput1.CurrentUnit = "";
            this.sgSimuInput1.CurrentValue = null;
            this.sgSimuInput1.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgSimuInput1.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgSimuInput1.FormatInfo = 0;
            this.sgSimuInput1.HelpLink = null;
            this.sgSimuInput1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgSimuInput1.Label = "Simulationswert";
            this.sgSimuInput1.Location = new System.Drawing.Point(0, 96);
            this.sgSimuInput1.Name = "sgSimuInput1";
            this.sgSimuInput1.Readonly = false;
            this.sgSimuInput1.Size = new System.Drawing.Size(526, 24);
            this.sgSimuInput1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgSimuInput1.TabIndex = 10;
            this.sgSimuInput1.ToolTip = null;
            this.sgSimuInput1.ToolTipStatus = null;
            this.sgSimuInput1.ValueChanged += new System.EventHandler(this.sgSimuInput1_ValueChanged);
            // 
            // sgCmdActivate
            // 
            this.sgCmdActivate.ButtonText = "aktivieren";
            this.sgCmdActivate.HelpLink = null;
            this.sgCmdActivate.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgCmdActivate.Label = null;
            this.sgCmdActivate.Location = new System.Drawing.Point(0, 56);
            this.sgCmdActivate.Name = "sgCmdActivate";
            this.sgCmdActivate.Size = new System.Drawing.Size(528, 24);
            this.sgCmdActivate.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgCmdActivate.TabIndex = 9;
            this.sgCmdActivate.ToolTip = null;
            this.sgCmdActivate.ToolTipStatus = null;
            this.sgCmdActivate.Click += new System.EventHandler(this.sgCmdActivate_Click);
            // 
            // sgMsgSimuList
            // 
            this.sgMsgSimuList.CurrentValue = null;
            this.sgMsgSimuList.CurrentValueId = -1;
            this.sgMsgSimuList.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgMsgSimuList.HelpLink = null;
            this.sgMsgSimuList.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgMsgSimuList.Label = "Messgröße";
            this.sgMsgSimuList.Location = new System.Drawing.Point(0, 16);
            this.sgMsgSimuList.Name = "sgMsgSimuList";
            this.sgMsgSimuList.Size = new System.Drawing.Size(528, 24);
            this.sgMsgSimuList.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgMsgSimuList.TabIndex = 8;
            this.sgMsgSimuList.ToolTip = null;
            this.sgMsgSimuList.ToolTipStatus = null;
            this.sgMsgSimuList.ValueChanged += new System.EventHandler(this.sgMsgSimuList_ValueChanged);
            // 
            // sgCmdChange
            // 
            this.sgCmdChange.ButtonText = "ändern";
            this.sgCmdChange.HelpLink = null;
            this.sgCmdChange.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgCmdChange.Label = null;
            this.sgCmdChange.Location = new System.Drawing.Point(0, 136);
            this.sgCmdChange.Name = "sgCmdChange";
            this.sgCmdChange.Size = new System.Drawing.Size(528, 24);
            this.sgCmdChange.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgCmdChange.TabIndex = 11;
            this.sgCmdChange.Tag = "ändern";
            this.sgCmdChange.ToolTip = null;
            this.sgCmdChange.ToolTipStatus = null;
            this.sgCmdChange.Click += new System.EventHandler(this.sgCmdChange_Click);
            // 
            // panelAction
            // 
            this.panelAction.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (255)))), ((int) (((byte) (192)))));
            this.panelAction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAction.Controls.Add(this.progressIndicatorCommunication);
            this.panelAction.Location = new System.Drawing.Point(312, 56);
            this.panelAction.Name = "panelAction";
            this.panelAction.Size = new System.Drawing.Size(56, 56);
            this.panelAction.TabIndex = 12;
            this.panelAction.Visible = false;
            // 
            // progressIndicatorCommunication
            // 
            this.progressIndicatorCommunication.Location = new System.Drawing.Point(3, 3);
            this.progressIndicatorCommunication.Name = "progressIndicatorCommunication";
            this.progressIndicatorCommunication.Size = new System.Drawing.Size(48, 48);
            this.progressIndicatorCommunication.TabIndex = 4;
            this.progressIndicatorCommunication.Text = "progressIndicator1";
            // 
            // SimulationP3Page
            // 
            this.Name = "SimulationP3Page";
            this.Size = new System.Drawing.Size(528, 456);
            this.Resize += new System.EventHandler(this.SimulationP3Page_Resize);
            this.panelParameter.ResumeLayout(false);
            this.pnlHd.ResumeLayout(false);
            this.panelPict.ResumeLayout(false);
            this.panelAction.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Callbacks for any job type other than dynamic values are acknowledged and ignored.
        /// </summary>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            if (messageData.JobType != CommJob.JobTypes.dynamicValues.ToString())
                return ServiceCallbackResult.Ok;

            dynInfo.LoadXml((messageData.SpecificData as CsrDynValues).XmlData);

            XmlElement dynValues = (XmlElement)dynInfo.SelectSingleNode("DynValues");

            // The flag is cleared before CheckSimulation so that setEnabled, called inside it,
            // already sees the page as started; the list is filled only here.
            if (startFlag)
            {
                startFlag = false;
                CheckSimulation(true);
            }
            // Re-reads the state when the device reports a simulation the page does not know
            // about. The waitingForResponse guard keeps a pending deactivation from being undone
            // by a response that still shows simulation on.
            if (!simuActive && dynValues.GetAttribute("simulation") == "1" && !waitingForResponse)
            {
                CheckSimulation(false);
            }
            // While no simulation runs, the input shows the live value of the selected entry.
            if (!simuActive)
                SetNewMeasValue();

            if (waitingForResponse)
            {
                waitingForResponse = false;
                setEnabled();
            }

            return ServiceCallbackResult.Ok;
        }

        /// <summary>
        /// Walks the simulation entries from the device functions and matches each to a DynVal by
        /// name, using only entries marked simulationEnabled. The selection becomes the active
        /// entry's index; if several are active the last one wins. With none active it becomes the
        /// first enabled index, and -1 when no entry is enabled. addListItems is true only on the
        /// first call, so the dropdown does not get duplicates.
        /// </summary>
        private void CheckSimulation(bool addListItems)
        {
            simuActive = false;

            int simuNo = -1;
            int firstSimuNo = -1;

            // Simulation
            P3Functions p3Fct = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
            DtmMethodArgument dtmArg = new DtmMethodArgument(devData, context, dictionary);
            SimulationItem[] simuList = p3Fct.SimulationValuesList(dtmArg);

            for (int i = 0; i < simuList.Length; i++)
            {
                XmlElement dynValue = (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"" + simuList[i].Name + "\"]");
                if (dynValue != null && dynValue.GetAttribute("simulationEnabled") == "1")
                {
                    string labelId = dynValue.GetAttribute("simulationLabelId");
                    labelId = dictionary.Text(labelId);
                    // The simulationIndex attribute is the dropdown item id and the key that later
                    // lookups use; int.Parse throws if it is missing or not numeric.
                    int index = int.Parse(dynValue.GetAttribute("simulationIndex"));

                    if (addListItems)
                        sgMsgSimuList.Add(index, labelId);

                    if (dynValue.GetAttribute("simulationActive") == "1")
                    {
                        simuActive = true;
                        simuNo = index;
                        GetSimuInputValue(simuNo);
                    }

                    if (firstSimuNo < 0)
                        firstSimuNo = index;
                }
            }

            if (simuActive)
                sgMsgSimuList.CurrentValueId = simuNo;
            else
                sgMsgSimuList.CurrentValueId = firstSimuNo;

            this.setEnabled();
        }

        private void SetNewMeasValue()
        {
            GetSimuInputValue(sgMsgSimuList.CurrentValueId);
            this.setEnabled();
        }

        private void sgCmdActivate_Click(object sender, EventArgs e)
        {
            // activate simulation
            int simuNo = sgMsgSimuList.CurrentValueId;

            // The DynVal is found by simulationIndex, not by name. If nothing matches, no flag
            // changes and nothing is sent.
            XmlElement dynValue = (XmlElement)this.dynInfo.SelectSingleNode("DynValues/DynVal[@simulationIndex=\"" + simuNo.ToString() + "\"]");
            if (dynValue != null)
            {
                simuActive = !simuActive;

                dynValue.SetAttribute("simulationActive", simuActive ? "1" : "0");
                // The typed value is sent only when switching on; switching off sends just
                // simulationActive="0".
                if (simuActive)
                    dynValue.SetAttribute("simulationValue", sgSimuInput1.CurrentValue);

                waitingForResponse = true;
                // The whole document is sent, including entries the user did not touch.
                if (!context.SynchronizedModeActive)
                    this.StartCommJob(JobRequestData.CreateJobRequestDataDynValues(this.dynInfo.OuterXml));
                else
                    this.DoActions("SetCommJobData", this.dynInfo.OuterXml);
            }

            this.setEnabled();
        }

        /// <summary>
        /// IsSimulationLocked overrides everything and leaves the progress panel as it was.
        /// Otherwise one branch is chosen by startFlag, then simuActive. A pending response then
        /// disables both buttons again, whatever that branch set.
        /// </summary>
        private void setEnabled()
        {
            if (context.OnlineInfo.IsSimulationLocked)
            {
                sgMsgSimuList.Enabled = false;
                sgCmdActivate.Enabled = false;
                sgCmdChange.Enabled = false;
                sgSimuInput1.Enabled = false;
            }
            else
            {
                if (startFlag)
                {
                    sgMsgSimuList.Enabled = false;
                    sgCmdActivate.Enabled = false;
                    sgCmdChange.Enabled = false;
                    sgSimuInput1.Enabled = false;
                }
                else if (simuActive)
                {
                    sgMsgSimuList.Enabled = false;
                    sgCmdActivate.ButtonText = dictionary.Text("jdoe_sId_121113_161932");
                    sgCmdActivate.Enabled = true;
                    sgSimuInput1.Enabled = true;
                    sgCmdChange.Enabled = true;
                }
                else
                {
                    sgMsgSimuList.Enabled = true;
                    sgCmdActivate.ButtonText = dictionary.Text("jdoe_sId_121112_163323");
                    sgCmdActivate.Enabled = true;
                    sgSimuInput1.Enabled = false;
                    sgCmdChange.Enabled = false;
                    // Clears any range error marked on the input while simulation was on.
                    sgSimuInput1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
                    sgSimuInput1.ToolTipStatus = "";
                }

                if (waitingForResponse)
                {
                    sgCmdActivate.Enabled = false;
                    sgCmdChange.Enabled = false;
                    this.panelAction.Visible = true;
                    this.progressIndicatorCommunication.Start();
                }
                else
                {
                    this.panelAction.Visible = false;
                    this.progressIndicatorCommunication.Stop();
                }
            }
        }

        private void sgCmdChange_Click(object sender, EventArgs e)
        {
            // change simulated value
            int simuNo = sgMsgSimuList.CurrentValueId;

            XmlElement dynValue = (XmlElement)this.dynInfo.SelectSingleNode("DynValues/DynVal[@simulationIndex=\"" + simuNo.ToString() + "\"]");
            if (dynValue != null)
            {
                string errorMessage = "";
                // An out-of-range value shows an info box and sends nothing.
                if (!this.checkRange(ref errorMessage))
                {
                    this.context.SpecificFunctionContext.FdtInfoBox(errorMessage);
                    return;
                }

                double simuValue;
                // A non-numeric input that passes the range check is sent as 0.
                if (DtmMethodsBase.IsNumeric(sgSimuInput1.CurrentValue))
                    simuValue = DtmMethodsBase.DoubleParse(sgSimuInput1.CurrentValue);
                else
                    simuValue = 0;

                // simuActive is written unchanged so the device keeps its current simulation state
                // while taking the new value.
                dynValue.SetAttribute("simulationActive", simuActive ? "1" : "0");
                dynValue.SetAttribute("simulationValue", simuValue.ToString());

                waitingForResponse = true;
                if (!context.SynchronizedModeActive)
                    this.StartCommJob(JobRequestData.CreateJobRequestDataDynValues(this.dynInfo.OuterXml));
                else
                    this.DoActions("SetCommJobData", this.dynInfo.OuterXml);
            }

            this.setEnabled();
        }

        /// <summary>
        /// Compares the typed value with the simulationMin and simulationMax of the selected entry,
        /// inclusive at both ends. Example: min 0, max 100 and input 150 give false, with the
        /// dictionary text followed by "  (0...100)". When no entry matches the selection it
        /// returns true.
        /// </summary>
        private bool checkRange(ref string errorMessage)
        {
            int simuNo = sgMsgSimuList.CurrentValueId;

            double simuValue = DtmMethodsBase.DoubleParse(this.sgSimuInput1.CurrentValue);
            double fMax;
            double fMin;
            XmlElement dynValue = (XmlElement)this.dynInfo.SelectSingleNode("DynValues/DynVal[@simulationIndex=\"" + simuNo.ToString() + "\"]");
            if (dynValue != null)
            {
                fMax = DtmMethodsBase.DoubleParse(dynValue.GetAttribute("simulationMax"));
                fMin = DtmMethodsBase.DoubleParse(dynValue.GetAttribute("simulationMin"));
                if (simuValue > fMax || simuValue < fMin)
                {
                    errorMessage = dictionary.Text("22");
                    errorMessage += "  (" + fMin.ToString() + "..." + fMax.ToString() + ")";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A new selection loads that entry's current value and unit into the input.
        /// </summary>
        private void sgMsgSimuList_ValueChanged(object sender, System.EventArgs e)
        {
            this.SetNewMeasValue();
        }

        /// <summary>
        /// Only marks the input and sets its tooltip; nothing is sent until the change button is
        /// clicked.
        /// </summary>
        private void sgSimuInput1_ValueChanged(object sender, System.EventArgs e)
        {
            string errorMessage = "";
            if (!this.checkRange(ref errorMessage))
            {
                sgSimuInput1.State = ZALVAREN.EddDtmSuite.sgControls.State.InvalidModified;
                sgSimuInput1.ToolTipStatus = errorMessage;
            }
            else
            {
                sgSimuInput1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
                sgSimuInput1.ToolTipStatus = "";
            }

        }

        private void SimulationP3Page_Resize(object sender, System.EventArgs e)
        {
            base.ResizeEmbeddedControl(sgSimuInput1, sgSimuInput1.Parent.Width);
            base.ResizeEmbeddedControl(sgCmdActivate, sgCmdActivate.Parent.Width);
            base.ResizeEmbeddedControl(sgMsgSimuList, sgMsgSimuList.Parent.Width);
            base.ResizeEmbeddedControl(sgCmdChange, sgCmdChange.Parent.Width);

            // The progress panel sits 30 pixels right of the sixth tab position and 20 pixels
            // above the input. For example, an input Top of 96 puts the panel at 76.
            int[] xPos = ZALVAREN.EddDtmSuite.sgControls.sgBaseControl.GetTabPositions(this.Width, 24);
            int left = xPos[5] + 30;

            int verticalSpacing = 20;
            int top = sgSimuInput1.Top - verticalSpacing;
            panelAction.Top = top;
            panelAction.Left = left;
        }

        /// <summary>
        /// When dynamicUnitReference is set, it names a device variable whose integer value selects
        /// the unit from the device unit list; otherwise the simulationUnitStr attribute is shown
        /// as is.
        /// </summary>
        private string GetSimulationUnit(XmlElement xe)
        {
            string simuUnit = "---";
            if (xe.GetAttribute("dynamicUnitReference") != "") // use this reference only when not empty
            {
                string assic = xe.GetAttribute("dynamicUnitReference");

                DtmMethodArgument dtmArg = new DtmMethodArgument(devData, context, dictionary, 0, null);
                P3Functions p3Fct = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                UnitList vvo3BaseUnitList = p3Fct.GetUnitList(dtmArg);
                ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable param = devData.GetVariable(assic);

                simuUnit = vvo3BaseUnitList.Unit(param.ValueInt);
            }
            else
                simuUnit = xe.GetAttribute("simulationUnitStr");
            return simuUnit;
        }

        /// <summary>
        /// Fills the input's value and unit for a simulation index and leaves the input unchanged
        /// when nothing matches.
        /// </summary>
        private void GetSimuInputValue(int simuNo)
        {
            P3Functions p3Fct = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
            DtmMethodArgument dtmArg = new DtmMethodArgument(devData, context, dictionary, 0, null);

            // The three gain indexes depend on the device type. Their values come from
            // GetPaFbChannelValue instead of a DynVal of their own.
            if (simuNo == P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.RcbSimulateProcessPaGain, dtmArg.Context.DeviceTypeId)
                || simuNo == P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.RcbSimulateProcessPbGain, dtmArg.Context.DeviceTypeId)
                || simuNo == P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.RcbSimulateProcessPcGain, dtmArg.Context.DeviceTypeId))
            {
                XmlElement dynValue = p3Fct.GetPaFbChannelValue(dtmArg, simuNo, dynInfo);
                if (dynValue != null)
                {
                    sgSimuInput1.CurrentValue = dynValue.GetAttribute("valueStrFm");
                    sgSimuInput1.CurrentUnit = GetSimulationUnit(dynValue);
                }
            }
            else
            {
                XmlNodeList dynList = dynInfo.SelectNodes("DynValues/DynVal[@simulationEnabled=\"1\"]");
                int dynIndex;
                // Every enabled entry is scanned without stopping, so if indexes repeat, the last
                // match is what stays in the input.
                foreach (XmlElement dynElement in dynList)
                {
                    dynIndex = int.Parse(dynElement.GetAttribute("simulationIndex"));
                    if (simuNo == dynIndex)
                    {
                        sgSimuInput1.CurrentValue = dynElement.GetAttribute("valueStrFm");
                        sgSimuInput1.CurrentUnit = GetSimulationUnit(dynElement);
                    }
                }
            }
        }
    }
}
