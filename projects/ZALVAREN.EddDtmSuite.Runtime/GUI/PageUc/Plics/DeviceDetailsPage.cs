using System;
using System.Windows.Forms;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "DeviceDetails": the name and value texts the sensor holds, read with the deviceDetails
	/// job (&lt;DeviceDetails ColA0=".." ColB0=".." .../&gt;) and listed one row each.
	/// </summary>
	public class DeviceDetailsPage : specialPagePict
	{
		private System.Windows.Forms.ListView listDetails;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnValue;
		private ZALVAREN.EddDtmSuite.sgControls.sgButton sgCmdLoad;
		private System.ComponentModel.Container components = null;

		public DeviceDetailsPage()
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
			this.listDetails = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnValue = new System.Windows.Forms.ColumnHeader();
			this.sgCmdLoad = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
			this.panelParameter.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelParameter
			// 
			this.panelParameter.Controls.Add(this.listDetails);
			this.panelParameter.Controls.Add(this.sgCmdLoad);
			// 
			// sgCmdLoad
			// 
			this.sgCmdLoad.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgCmdLoad.Location = new System.Drawing.Point(0, 16);
			this.sgCmdLoad.Name = "sgCmdLoad";
			this.sgCmdLoad.Size = new System.Drawing.Size(528, 24);
			this.sgCmdLoad.TabIndex = 1;
			this.sgCmdLoad.Click += new System.EventHandler(this.sgCmdLoad_Click);
			// 
			// listDetails
			// 
			this.listDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.listDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnName, this.columnValue });
			this.listDetails.FullRowSelect = true;
			this.listDetails.Location = new System.Drawing.Point(16, 56);
			this.listDetails.Name = "listDetails";
			this.listDetails.Size = new System.Drawing.Size(496, 160);
			this.listDetails.TabIndex = 2;
			this.listDetails.View = System.Windows.Forms.View.Details;
			this.columnName.Width = 200;
			this.columnValue.Width = 280;
			// 
			// DeviceDetailsPage
			// 
			this.Name = "DeviceDetailsPage";
			this.panelParameter.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override bool AddInitialisation()
		{
			SetHeader(dictionary.Text(pg.HeaderId), dictionary.Text(pg.HeaderInfoId));
			columnName.Text = dictionary.Text("4208");
			columnValue.Text = dictionary.Text("5327");
			sgCmdLoad.ButtonText = dictionary.Text("4754");
			initPicture(pg);
			loadDetails();
			return true;
		}

		/// <summary>
		/// Starts reading the details; only a connected device has them. The button stays disabled
		/// until the answer comes in.
		/// </summary>
		private void loadDetails()
		{
			bool connected = context.CommunicationPossible;
			sgCmdLoad.Enabled = false;
			if (!connected || DoActions("DeviceDetails", "") != "1")
				sgCmdLoad.Enabled = connected;
		}

		/// <summary>
		/// The view refreshes the page when it runs again after a job that kept it busy; it hands answers to the page
		/// only while it runs, so an answer that came in meanwhile (during the echo upload after the start-up upload)
		/// is lost: a read still without answer is started again.
		/// </summary>
		public override void OnParameterChanged()
		{
			if (!sgCmdLoad.Enabled)
				loadDetails();
		}

		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			if (messageType == "ServiceCallback" && messageData != null && messageData.JobType == CommJob.JobTypes.deviceDetails.ToString())
			{
				sgCmdLoad.Enabled = true;
				if (messageData.Success != (int)CommServiceResult.Results.Error && messageData.SpecificData is string)
					showDetails((string)messageData.SpecificData);
			}
			return "1";
		}

		private void showDetails(string detailsXml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(detailsXml);
			XmlElement details = doc.DocumentElement;
			listDetails.Items.Clear();
			for (int row = 0; details.HasAttribute("ColA" + row); row++)
				listDetails.Items.Add(new ListViewItem(new string[] { details.GetAttribute("ColA" + row), details.GetAttribute("ColB" + row) }));
		}

		private void sgCmdLoad_Click(object sender, EventArgs e)
		{
			loadDetails();
		}
	}
}
