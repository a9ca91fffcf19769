/*
 * Lets the user start a dielectric constant measurement for an entered level. Both controls stay
 * disabled until the first dynamic-values reply reaches ServiceCallback, which fills in a proposed
 * level and enables them. The click handler checks the input, builds the request and hands it to
 * DoActions. The dcMeasurement reply enables the button again and shows any error. The Enabled
 * state of sgDcLevel also records that the proposal has been made, so later dynamic-values replies
 * never overwrite what the user typed.
 */
using System;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "DcMeasurement" of the plics (P2) sensors: the level for the dielectric constant
	/// measurement is entered (proposed from the distance between Level and LevelInterface) and
	/// sent as &lt;DcMeasurement DcLevel=".." DcI2="0"/&gt; with the dcMeasurement job.
	/// </summary>
	public class DcMeasurementPageSensor : specialPagePict
	{
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgDcLevel;
		private ZALVAREN.EddDtmSuite.sgControls.sgButton sgCmdStart;
		private System.ComponentModel.Container components = null;

		public DcMeasurementPageSensor()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.sgDcLevel = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgCmdStart = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
			this.panelParameter.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelParameter
			// 
			this.panelParameter.Controls.Add(this.sgDcLevel);
			this.panelParameter.Controls.Add(this.sgCmdStart);
			// 
			// sgDcLevel
			// 
			this.sgDcLevel.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgDcLevel.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
			this.sgDcLevel.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgDcLevel.Location = new System.Drawing.Point(0, 16);
			this.sgDcLevel.Name = "sgDcLevel";
			this.sgDcLevel.Size = new System.Drawing.Size(528, 24);
			this.sgDcLevel.TabIndex = 1;
			// 
			// sgCmdStart
			// 
			this.sgCmdStart.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgCmdStart.Location = new System.Drawing.Point(0, 56);
			this.sgCmdStart.Name = "sgCmdStart";
			this.sgCmdStart.Size = new System.Drawing.Size(528, 24);
			this.sgCmdStart.TabIndex = 2;
			this.sgCmdStart.Click += new System.EventHandler(this.sgCmdStart_Click);
			// 
			// DcMeasurementPageSensor
			// 
			this.Name = "DcMeasurementPageSensor";
			this.panelParameter.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override bool AddInitialisation()
		{
			SetHeader(dictionary.Text(pg.HeaderId), dictionary.Text(pg.HeaderInfoId));
			sgDcLevel.Label = dictionary.Text("jdoe_sId_235");
			// The level is shown in the device's unit, found by looking up the DeviceUnit variable
			// in the unit table of the type data.
			sgDcLevel.CurrentUnit = new UnitList(context.TypeData.UnitTableSelection).Unit(devData.GetVariable("DeviceUnit").ValueInt);
			sgCmdStart.ButtonText = dictionary.Text("jdoe_sId_235");
			// The input is enabled by the first measured values, which propose the level.
			sgDcLevel.Enabled = false;
			sgCmdStart.Enabled = false;
			initPicture(pg);
			return true;
		}

		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			// Any other message type, or a missing result, is acknowledged with "1" and otherwise
			// ignored.
			if (messageType != "ServiceCallback" || messageData == null)
				return "1";
			if (messageData.JobType == CommJob.JobTypes.dynamicValues.ToString() && !sgDcLevel.Enabled)
			{
				// Proposal: the distance between level and interface, 1 when it is not positive.
				XmlElement dynValues = (messageData.SpecificData as CsrDynValues).GetDynValues();
				XmlElement level = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"Level\"]");
				XmlElement levelInterface = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"LevelInterface\"]");
				// A missing value counts as -1. With Level 2.5 and LevelInterface 4.0 the proposal
				// is 1.5. Without LevelInterface it is -1 - 2.5 = -3.5, which becomes 1.
				double difference = (levelInterface == null ? -1 : DtmMethodsBase.DoubleParse(levelInterface.GetAttribute("valueStr")))
					- (level == null ? -1 : DtmMethodsBase.DoubleParse(level.GetAttribute("valueStr")));
				sgDcLevel.CurrentValue = (difference <= 0 ? 1.0 : difference).ToString();
				sgDcLevel.Enabled = true;
				sgCmdStart.Enabled = true;
			}
			if (messageData.JobType == CommJob.JobTypes.dcMeasurement.ToString())
			{
				// Every dcMeasurement reply enables the button, whether the measurement succeeded
				// or failed, so it can be started again.
				sgCmdStart.Enabled = true;
				// A failed measurement tells why.
				if (messageData.ErrInfo != null)
					context.SpecificFunctionContext.FdtExclamationBox(messageData.ErrInfo.Message);
			}
			return "1";
		}

		private void sgCmdStart_Click(object sender, EventArgs e)
		{
			// A non-numeric entry only shows a message; nothing is sent and the button stays
			// enabled.
			if (!DtmMethodsBase.IsNumeric(sgDcLevel.CurrentValue))
			{
				context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("jdoe_sId_236"));
				return;
			}
			// A DoActions return of "1" keeps the button disabled until the dcMeasurement reply.
			// Any other return enables it again at once.
			XmlDocument request = new XmlDocument();
			request.LoadXml("<DcMeasurement/>");
			// The input is parsed and formatted again, so the attribute holds the number as
			// double.ToString writes it, not the raw text.
			request.DocumentElement.SetAttribute("DcLevel", DtmMethodsBase.DoubleParse(sgDcLevel.CurrentValue).ToString());
			request.DocumentElement.SetAttribute("DcI2", "0");
			// The button stays disabled until the job answers.
			sgCmdStart.Enabled = DoActions("DcMeasurement", request.InnerXml) != "1";
		}
	}
}
