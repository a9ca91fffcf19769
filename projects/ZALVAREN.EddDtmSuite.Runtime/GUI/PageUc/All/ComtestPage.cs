/*
 * Fills a drop-down from a parameter XML file, then starts a single-parameter upload or download
 * job built from the selected entry, the typed indices and, for downloads, the data text. startJob
 * builds the request and disables both buttons while the job runs. ServiceCallback shows the
 * result or error and enables them again. commRunning alone decides button state, from the running
 * flag and the DTM online state. AddInitialisation must load domParameter before any request is
 * built.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All
{
	/// <summary>
	/// Page "Comtest": the communication test of FdtControlCommTest as a page of the main view. A
	/// VVO parameter of xml\vvoparameterp2v2.xml is read or written with its indices
	/// (request "Nr;idx0;idx1...") through the single parameter jobs.
	/// </summary>
	public class ComtestPage : SpecialPage
	{
		/// <summary>
		/// Loaded in AddInitialisation; vvoRequestData looks up nIndex here by the selected Nr.
		/// </summary>
		private XmlDocument domParameter;
		private System.Windows.Forms.ComboBox lstParameter;
		private System.Windows.Forms.TextBox txtIndex;
		private System.Windows.Forms.TextBox txtData;
		private System.Windows.Forms.Label txtStatus;
		private System.Windows.Forms.Label txtMessage;
		private System.Windows.Forms.Button cmdUpload;
		private System.Windows.Forms.Button cmdDownload;
		private System.ComponentModel.Container components = null;

		public ComtestPage()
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
			this.lstParameter = new System.Windows.Forms.ComboBox();
			this.txtIndex = new System.Windows.Forms.TextBox();
			this.txtData = new System.Windows.Forms.TextBox();
			this.txtStatus = new System.Windows.Forms.Label();
			this.txtMessage = new System.Windows.Forms.Label();
			this.cmdUpload = new System.Windows.Forms.Button();
			this.cmdDownload = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lstParameter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstParameter.Location = new System.Drawing.Point(16, 16);
			this.lstParameter.Name = "lstParameter";
			this.lstParameter.Size = new System.Drawing.Size(320, 21);
			this.lstParameter.TabIndex = 1;
			this.txtIndex.Location = new System.Drawing.Point(16, 48);
			this.txtIndex.Name = "txtIndex";
			this.txtIndex.Size = new System.Drawing.Size(160, 20);
			this.txtIndex.TabIndex = 2;
			this.txtData.Location = new System.Drawing.Point(16, 80);
			this.txtData.Name = "txtData";
			this.txtData.Size = new System.Drawing.Size(320, 20);
			this.txtData.TabIndex = 3;
			this.cmdUpload.Location = new System.Drawing.Point(16, 112);
			this.cmdUpload.Name = "cmdUpload";
			this.cmdUpload.Size = new System.Drawing.Size(96, 23);
			this.cmdUpload.TabIndex = 4;
			this.cmdUpload.Text = "Upload";
			this.cmdUpload.Click += new System.EventHandler(this.cmdUpload_Click);
			this.cmdDownload.Location = new System.Drawing.Point(128, 112);
			this.cmdDownload.Name = "cmdDownload";
			this.cmdDownload.Size = new System.Drawing.Size(96, 23);
			this.cmdDownload.TabIndex = 5;
			this.cmdDownload.Text = "Download";
			this.cmdDownload.Click += new System.EventHandler(this.cmdDownload_Click);
			this.txtStatus.Location = new System.Drawing.Point(16, 144);
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.Size = new System.Drawing.Size(320, 16);
			this.txtMessage.Location = new System.Drawing.Point(16, 168);
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.Size = new System.Drawing.Size(320, 48);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lstParameter, this.txtIndex, this.txtData, this.cmdUpload, this.cmdDownload, this.txtStatus, this.txtMessage });
			this.Name = "ComtestPage";
			this.ResumeLayout(false);
		}

		protected override bool AddInitialisation()
		{
			// The parameter list is the one the communication test control reads.
			domParameter = new XmlDocument();
			domParameter.Load(Path.Combine(context.DtmPath, "xml", "vvoparameterp2v2.xml"));
			lstParameter.Items.Clear();
			// Each item starts with Nr and a space; vvoRequestData splits on that first space to
			// recover it.
			foreach (XmlElement prm in domParameter.SelectNodes("VVOMSTE/VVOParameterP2/Prm"))
				lstParameter.Items.Add(prm.GetAttribute("Nr") + " " + prm.GetAttribute("Text"));
			commRunning(false);
			return true;
		}

		public override void OnOnlineStateChanged()
		{
			commRunning(false);
		}

		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			// Only callbacks for the two single-parameter job types are handled; anything else is
			// acknowledged with "1" untouched.
			if (messageType != "ServiceCallback" || messageData == null
				|| (messageData.JobType != CommJob.JobTypes.singleVvoParameterUpload.ToString() && messageData.JobType != CommJob.JobTypes.singleVvoParameterDownload.ToString()))
				return "1";
			txtMessage.Text = "";
			if (messageData.Success == (int)CommServiceResult.Results.Success)
			{
				// Both job types read their result as CsrSingleParameterUpload; if the cast yields
				// null, the fields stay unchanged.
				CsrSingleParameterUpload sv = messageData.SpecificData as CsrSingleParameterUpload;
				if (sv != null)
				{
					txtData.Text = sv.Data;
					txtStatus.Text = sv.Status;
				}
			}
			else if (messageData.ErrInfo != null)
			{
				// On failure without ErrInfo, only the message is cleared.
				txtStatus.Text = messageData.ErrInfo.Number;
				txtMessage.Text = messageData.ErrInfo.Message;
			}
			// Every handled result, success or failure, ends the running state.
			commRunning(false);
			return "1";
		}

		/// <summary>
		/// "Nr;idx0;idx1..." of the selected parameter: as many indices as its nIndex, missing ones 0.
		/// </summary>
		private string vvoRequestData()
		{
			string nr = lstParameter.SelectedItem.ToString().Split(' ')[0];
			XmlElement prm = (XmlElement)domParameter.SelectSingleNode("VVOMSTE/VVOParameterP2/Prm[@Nr=\"" + nr + "\"]");
			// Commas, semicolons and spaces all separate indices, and empty entries are dropped,
			// so "5, 7" gives 5 and 7.
			string[] given = txtIndex.Text.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string request = nr;
			// With nIndex 3 and indices "5, 7", Nr 12 yields "12;5;7;0"; extra typed indices are
			// ignored, and nIndex 0 yields just "12".
			for (int i = 0; i < int.Parse(prm.GetAttribute("nIndex")); i++)
				request += ";" + (i < given.Length ? given[i] : "0");
			return request;
		}

		private void startJob(CommJob.JobTypes jobType, string rootName, bool withContent)
		{
			// Without a selection no job starts and nothing is shown.
			if (lstParameter.SelectedItem == null)
				return;
			XmlDocument req = new XmlDocument();
			req.LoadXml("<" + rootName + "/>");
			req.DocumentElement.SetAttribute("ParameterData", vvoRequestData());
			if (withContent)
				req.DocumentElement.SetAttribute("Content", txtData.Text);
			JobRequestData rd = new JobRequestData();
			rd.JobType = jobType;
			rd.SpecificData = req.InnerXml;
			// If the job cannot start, the buttons keep their state and an info box is shown.
			if (StartCommJob(rd))
				commRunning(true);
			else
				context.SpecificFunctionContext.FdtInfoBox("Aktion kann nicht ausgeführt werden");
		}

		private void commRunning(bool active)
		{
			// Upload and download are offered only while the device is reachable.
			bool online = context.DtmState == FdtInterface.FdtTypes.FdtStates.online || context.DtmState == FdtInterface.FdtTypes.FdtStates.communication_set;
			// Both buttons are enabled only when no job runs and the state is online or
			// communication_set.
			cmdUpload.Enabled = !active && online;
			cmdDownload.Enabled = !active && online;
		}

		private void cmdUpload_Click(object sender, EventArgs e)
		{
			startJob(CommJob.JobTypes.singleVvoParameterUpload, "VvoUpload", false);
		}

		private void cmdDownload_Click(object sender, EventArgs e)
		{
			startJob(CommJob.JobTypes.singleVvoParameterDownload, "VvoDownload", true);
		}
	}
}
