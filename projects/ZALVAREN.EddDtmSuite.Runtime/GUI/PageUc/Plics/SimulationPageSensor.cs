/*
 * Starts and stops sensor simulation through the cyclic dynamic-values job. Every dynamicValues
 * reply is loaded into dynInfo: the first one builds the list of values that can be simulated, and
 * every one updates simuActive and the controls. The button toggles the simulation. It sends
 * either a DynVal for the selected entry or an empty Simulation element, then sets
 * waitingForResponse so the controls lock until the next reply. simuNames holds the value names in
 * list order, and its index is both the list entry id and the id sent in the request.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "Simulation" of the plics (P2) sensors, the P2 sibling of SimulationP3Page. The
	/// measured values the sensor can simulate are offered in the order of its simulation slots;
	/// activating sends &lt;Simulation&gt;&lt;DynVal id="slot" name=".." enabled="1"
	/// value=".."/&gt;&lt;/Simulation&gt; to the cyclic job, deactivating an empty &lt;Simulation/&gt;.
	/// </summary>
	public class SimulationPageSensor : specialPagePict
	{
		/// <summary>The simulation slots of the sensor in their order; the first that is present of the primary values.</summary>
		private static readonly string[][] slotNames = new string[][] {
			new string[] { "SensorValue", "Capacitance", "Distance" }, new string[] { "Percent" }, new string[] { "LinPercent" },
			new string[] { "Current" }, new string[] { "LevelInterface" }, new string[] { "Flow" } };

		/// <summary>
		/// Holds the latest dynamic-values reply; selectedValue reads the selected entry from it.
		/// </summary>
		private XmlDocument dynInfo;
		/// <summary>
		/// True until the first dynamic-values reply has built the list; setEnabled keeps every
		/// control disabled while it is set.
		/// </summary>
		private bool startFlag = true;
		private bool simuActive = false;
		/// <summary>
		/// Set by a click and cleared by the next dynamic-values reply.
		/// </summary>
		private bool waitingForResponse = false;
		private List<string> simuNames = new List<string>();
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgMsgSimuList;
		private ZALVAREN.EddDtmSuite.sgControls.sgButton sgCmdActivate;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgSimuInput1;
		private System.ComponentModel.Container components = null;

		public SimulationPageSensor()
		{
			InitializeComponent();
			dynInfo = new XmlDocument();
			// With no resolver, loading a reply never fetches external DTDs or entities.
			dynInfo.XmlResolver = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.sgMsgSimuList = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgCmdActivate = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
			this.sgSimuInput1 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.panelParameter.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelParameter
			// 
			this.panelParameter.Controls.Add(this.sgMsgSimuList);
			this.panelParameter.Controls.Add(this.sgSimuInput1);
			this.panelParameter.Controls.Add(this.sgCmdActivate);
			// 
			// sgMsgSimuList
			// 
			this.sgMsgSimuList.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgMsgSimuList.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgMsgSimuList.Location = new System.Drawing.Point(0, 16);
			this.sgMsgSimuList.Name = "sgMsgSimuList";
			this.sgMsgSimuList.Size = new System.Drawing.Size(528, 24);
			this.sgMsgSimuList.TabIndex = 1;
			// 
			// sgSimuInput1
			// 
			this.sgSimuInput1.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgSimuInput1.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
			this.sgSimuInput1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgSimuInput1.Location = new System.Drawing.Point(0, 56);
			this.sgSimuInput1.Name = "sgSimuInput1";
			this.sgSimuInput1.Size = new System.Drawing.Size(528, 24);
			this.sgSimuInput1.TabIndex = 2;
			// 
			// sgCmdActivate
			// 
			this.sgCmdActivate.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgCmdActivate.Location = new System.Drawing.Point(0, 96);
			this.sgCmdActivate.Name = "sgCmdActivate";
			this.sgCmdActivate.Size = new System.Drawing.Size(528, 24);
			this.sgCmdActivate.TabIndex = 3;
			this.sgCmdActivate.Click += new System.EventHandler(this.sgCmdActivate_Click);
			// 
			// SimulationPageSensor
			// 
			this.Name = "SimulationPageSensor";
			this.panelParameter.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override bool AddInitialisation()
		{
			SetHeader(dictionary.Text(pg.HeaderId), dictionary.Text(pg.HeaderInfoId));
			initPicture(pg);
			setEnabled();
			return true;
		}

		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			// Only dynamic-values replies are used; every other message is acknowledged with "1".
			if (messageData == null || messageData.JobType != CommJob.JobTypes.dynamicValues.ToString())
				return "1";

			dynInfo.LoadXml((messageData.SpecificData as CsrDynValues).XmlData);
			XmlElement dynValues = dynInfo.DocumentElement;

			// The first data reply fills the list once with the values the sensor reports.
			if (startFlag)
			{
				startFlag = false;
				DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 0, paramList);
				// The current output has a slot only at HART address 0, as the cyclic job counts them.
				Variables.InstanceVariable hartAddress = devData.GetVariable("HartAddress");
				// For each slot, only the first name present in the reply is taken. For example, a
				// reply with Capacitance and Distance but no SensorValue adds Capacitance only. A
				// slot with no name present adds nothing, so ids run consecutively over the added
				// entries. A missing HartAddress variable lets Current through.
				foreach (string[] slot in slotNames)
					foreach (string name in slot)
						if (dynValues.SelectSingleNode("DynVal[@name=\"" + name + "\"]") != null
							&& (name != "Current" || hartAddress == null || hartAddress.ValueInt == 0))
						{
							// The entry id is simuNames.Count before the Add, so list ids and
							// simuNames positions stay aligned.
							sgMsgSimuList.Add(simuNames.Count, new MvItemInfo(name, arg).Label);
							simuNames.Add(name);
							break;
						}
				// The first entry is preselected; -1 means the sensor reported none of the names.
				sgMsgSimuList.CurrentValueId = simuNames.Count > 0 ? 0 : -1;
			}
			// simuActive follows the state the sensor reports, not the last click.
			simuActive = dynValues.GetAttribute("simulation") == "1";
			// While simulation is off the input follows the measured value of the selection.
			XmlElement selected = selectedValue();
			if (!simuActive && selected != null)
				sgSimuInput1.CurrentValue = selected.GetAttribute("valueStrFm");
			// Any dynamic-values reply ends the wait, even one that does not yet reflect the
			// request.
			waitingForResponse = false;
			setEnabled();
			return "1";
		}

		/// <summary>
		/// Returns the reply's DynVal for the selected entry, looked up under a DynValues root
		/// element. Returns null when nothing valid is selected or the reply lacks that value.
		/// </summary>
		private XmlElement selectedValue()
		{
			int simuNo = sgMsgSimuList.CurrentValueId;
			if (simuNo < 0 || simuNo >= simuNames.Count)
				return null;
			return (XmlElement)dynInfo.SelectSingleNode("DynValues/DynVal[@name=\"" + simuNames[simuNo] + "\"]");
		}

		private void setEnabled()
		{
			// Everything is disabled until the list is built, while a request awaits its reply,
			// while the simulation lock is set, or when nothing can be simulated. During a
			// simulation only the button stays usable, so the simulation can be stopped.
			bool ready = !startFlag && !waitingForResponse && !context.OnlineInfo.IsSimulationLocked && simuNames.Count > 0;
			sgMsgSimuList.Enabled = ready && !simuActive;
			sgSimuInput1.Enabled = ready && !simuActive;
			sgCmdActivate.Enabled = ready;
			sgCmdActivate.ButtonText = dictionary.Text(simuActive ? "jdoe_sId_121113_161932" : "jdoe_sId_121112_163323");
		}

		private void sgCmdActivate_Click(object sender, EventArgs e)
		{
			XmlDocument request = new XmlDocument();
			request.LoadXml("<Simulation/>");
			if (!simuActive)
			{
				// A non-numeric value shows a message and sends nothing, so waitingForResponse
				// stays false.
				if (!DtmMethodsBase.IsNumeric(sgSimuInput1.CurrentValue))
				{
					context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("22"));
					return;
				}
				XmlElement value = request.CreateElement("DynVal");
				value.SetAttribute("id", sgMsgSimuList.CurrentValueId.ToString());
				value.SetAttribute("name", simuNames[sgMsgSimuList.CurrentValueId]);
				value.SetAttribute("enabled", "1");
				value.SetAttribute("value", DtmMethodsBase.DoubleParse(sgSimuInput1.CurrentValue).ToString());
				request.DocumentElement.AppendChild(value);
			}
			// The next data reply tells whether the sensor simulates.
			waitingForResponse = true;
			// Outside synchronized mode the request starts a dynamic-values job directly; in
			// synchronized mode it goes to DoActions as SetCommJobData.
			if (!context.SynchronizedModeActive)
				StartCommJob(JobRequestData.CreateJobRequestDataDynValues(request.OuterXml));
			else
				DoActions("SetCommJobData", request.OuterXml);
			setEnabled();
		}
	}
}
