/*
 * A user control for testing communication on single device parameters. When the host initialises
 * it, it loads a parameter list from an XML file under the DTM path. Picking a parameter records
 * its number and enables as many index boxes as that parameter's nIndex attribute gives. Upload,
 * Download and Ident each send a "NewCommJob" request to the business object and disable the
 * transfer buttons while the job runs. serviceCallback receives the finished result, shows data,
 * status or error, and re-enables the buttons according to the DTM state.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	public class FdtControlCommTest : FdtControlBase
	{
		/// <summary>
		/// Number of the selected parameter, null until a list entry is picked; the Upload and
		/// Download handlers do nothing while it is null.
		/// </summary>
		private string pNr;
		private int nIdx;
		private int[] idx;
		private XmlDocument domParameter;

		private System.Windows.Forms.Button cmdClose;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox lstParameter;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Index boxes are created in the constructor rather than in InitializeComponent, so the
		/// designer does not manage them.
		/// </summary>
		private System.Windows.Forms.TextBox[] txtIdx;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtData;
		private System.Windows.Forms.Button cmdUpload;
		private System.Windows.Forms.Button cmdDownload;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label txtMessage;
		private System.Windows.Forms.Label txtStatus;
		private System.Windows.Forms.Button cmdIdent;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Builds the designer controls first, because the index boxes are positioned relative to
		/// lstParameter.
		/// </summary>
		public FdtControlCommTest()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			idx = new int[5];

			txtIdx = new System.Windows.Forms.TextBox[6];
			txtIdx[0]=new System.Windows.Forms.TextBox();
			txtIdx[1]=new System.Windows.Forms.TextBox();
			txtIdx[2]=new System.Windows.Forms.TextBox();
			txtIdx[3]=new System.Windows.Forms.TextBox();
			txtIdx[4]=new System.Windows.Forms.TextBox();
			txtIdx[5]=new System.Windows.Forms.TextBox();
			for(int i=0;i<txtIdx.Length;i++)
			{
				// Boxes sit in one row at y 80, 44 px apart; with lstParameter.Left at 96, box 2
				// starts at 96+88 = 184.
				txtIdx[i].Location=new System.Drawing.Point(lstParameter.Left+i*44, 80);
				txtIdx[i].Name="txtIdx"+i;
				txtIdx[i].Size=new System.Drawing.Size(40,20);
				txtIdx[i].Text="";
			}
			for(int i=0;i<txtIdx.Length;i++)
				Controls.Add(txtIdx[i]);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
          this.cmdClose = new System.Windows.Forms.Button();
          this.label1 = new System.Windows.Forms.Label();
          this.lstParameter = new System.Windows.Forms.ComboBox();
          this.label2 = new System.Windows.Forms.Label();
          this.label3 = new System.Windows.Forms.Label();
          this.label4 = new System.Windows.Forms.Label();
          this.txtData = new System.Windows.Forms.TextBox();
          this.cmdUpload = new System.Windows.Forms.Button();
          this.cmdDownload = new System.Windows.Forms.Button();
          this.label5 = new System.Windows.Forms.Label();
          this.txtMessage = new System.Windows.Forms.Label();
          this.txtStatus = new System.Windows.Forms.Label();
          this.cmdIdent = new System.Windows.Forms.Button();
          this.SuspendLayout();
          // 
          // cmdClose
          // 
          this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
          this.cmdClose.Location = new System.Drawing.Point(592, 240);
          this.cmdClose.Name = "cmdClose";
          this.cmdClose.Size = new System.Drawing.Size(88, 24);
          this.cmdClose.TabIndex = 0;
          this.cmdClose.Text = "Close";
          this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
          // 
          // label1
          // 
          this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label1.Location = new System.Drawing.Point(8, 8);
          this.label1.Name = "label1";
          this.label1.Size = new System.Drawing.Size(128, 16);
          this.label1.TabIndex = 1;
          this.label1.Text = "CommTest";
          // 
          // lstParameter
          // 
          this.lstParameter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
          this.lstParameter.Location = new System.Drawing.Point(96, 48);
          this.lstParameter.Name = "lstParameter";
          this.lstParameter.Size = new System.Drawing.Size(304, 21);
          this.lstParameter.TabIndex = 2;
          this.lstParameter.SelectedIndexChanged += new System.EventHandler(this.lstParameter_SelectedIndexChanged);
          // 
          // label2
          // 
          this.label2.Location = new System.Drawing.Point(16, 80);
          this.label2.Name = "label2";
          this.label2.Size = new System.Drawing.Size(40, 16);
          this.label2.TabIndex = 3;
          this.label2.Text = "Index:";
          // 
          // label3
          // 
          this.label3.Location = new System.Drawing.Point(16, 48);
          this.label3.Name = "label3";
          this.label3.Size = new System.Drawing.Size(64, 16);
          this.label3.TabIndex = 4;
          this.label3.Text = "Parameter";
          // 
          // label4
          // 
          this.label4.Location = new System.Drawing.Point(16, 112);
          this.label4.Name = "label4";
          this.label4.Size = new System.Drawing.Size(56, 16);
          this.label4.TabIndex = 10;
          this.label4.Text = "Data";
          // 
          // txtData
          // 
          this.txtData.Location = new System.Drawing.Point(96, 112);
          this.txtData.Name = "txtData";
          this.txtData.Size = new System.Drawing.Size(304, 20);
          this.txtData.TabIndex = 11;
          this.txtData.Text = "";
          // 
          // cmdUpload
          // 
          this.cmdUpload.Location = new System.Drawing.Point(96, 240);
          this.cmdUpload.Name = "cmdUpload";
          this.cmdUpload.Size = new System.Drawing.Size(80, 24);
          this.cmdUpload.TabIndex = 12;
          this.cmdUpload.Text = "Upload";
          this.cmdUpload.Click += new System.EventHandler(this.cmdUpload_Click);
          // 
          // cmdDownload
          // 
          this.cmdDownload.Location = new System.Drawing.Point(184, 240);
          this.cmdDownload.Name = "cmdDownload";
          this.cmdDownload.Size = new System.Drawing.Size(80, 24);
          this.cmdDownload.TabIndex = 13;
          this.cmdDownload.Text = "Download";
          this.cmdDownload.Click += new System.EventHandler(this.cmdDownload_Click);
          // 
          // label5
          // 
          this.label5.Location = new System.Drawing.Point(16, 152);
          this.label5.Name = "label5";
          this.label5.Size = new System.Drawing.Size(56, 16);
          this.label5.TabIndex = 14;
          this.label5.Text = "Status";
          // 
          // txtMessage
          // 
          this.txtMessage.Location = new System.Drawing.Point(200, 152);
          this.txtMessage.Name = "txtMessage";
          this.txtMessage.Size = new System.Drawing.Size(248, 48);
          this.txtMessage.TabIndex = 16;
          // 
          // txtStatus
          // 
          this.txtStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          this.txtStatus.Location = new System.Drawing.Point(96, 152);
          this.txtStatus.Name = "txtStatus";
          this.txtStatus.Size = new System.Drawing.Size(88, 16);
          this.txtStatus.TabIndex = 17;
          // 
          // cmdIdent
          // 
          this.cmdIdent.Location = new System.Drawing.Point(560, 48);
          this.cmdIdent.Name = "cmdIdent";
          this.cmdIdent.Size = new System.Drawing.Size(112, 24);
          this.cmdIdent.TabIndex = 18;
          this.cmdIdent.Text = "Ident";
          this.cmdIdent.Click += new System.EventHandler(this.cmdIdent_Click);
          // 
          // FdtControlCommTest
          // 
          this.Controls.Add(this.cmdIdent);
          this.Controls.Add(this.txtStatus);
          this.Controls.Add(this.txtMessage);
          this.Controls.Add(this.label5);
          this.Controls.Add(this.cmdDownload);
          this.Controls.Add(this.cmdUpload);
          this.Controls.Add(this.txtData);
          this.Controls.Add(this.label4);
          this.Controls.Add(this.label3);
          this.Controls.Add(this.label2);
          this.Controls.Add(this.lstParameter);
          this.Controls.Add(this.label1);
          this.Controls.Add(this.cmdClose);
          this.Name = "FdtControlCommTest";
          this.Size = new System.Drawing.Size(696, 272);
          this.ResumeLayout(false);

        }
		#endregion

		#region overrides
		/// <summary>
		/// Fills the parameter list before any selection can occur, since the selection handler
		/// queries domParameter.
		/// </summary>
		protected override bool addFdtAxInit()
		{
			populateParameterList();
			setEnabled();
			return true;
		}

		protected override int addFdtAxPrepareToRelease()
		{
			return 1;
		}
		
		/// <summary>
		/// Re-evaluates the Upload and Download buttons whenever the DTM state may have changed.
		/// </summary>
		protected override void executionContextChanged(DtmContext oldContext)
		{
			setEnabled();
		}

		/// <summary>
		/// Only "ServiceCallback" messages whose result has Finished "1" change the UI; other
		/// results are ignored and the buttons stay disabled.
		/// </summary>
		protected override void serviceCallback(string messageType, String data)
		{
			if(messageType=="ServiceCallback")
			{
				CommServiceResult rslt=CommServiceResult.DeSerialize(data);
				if(rslt!=null)
				{
					if(rslt.Finished=="1")
					{
                        txtMessage.Text = "";
						if(rslt.Success==1)
						{
							// Only an upload result carries CsrSingleParameterUpload data; for
							// other jobs the data box is left unchanged.
							CsrSingleParameterUpload sv=rslt.SpecificData as CsrSingleParameterUpload;
							if(sv!=null)
							{
								txtData.Text=sv.Data;
								txtStatus.Text=sv.Status;
							}
						}
						else
						{
							CsrErrorInfo ei=rslt.ErrInfo;
							if(ei!=null)
							{
								txtStatus.Text=ei.Number;
								txtMessage.Text=ei.Message;
							}
						}
						// Runs after success or failure so the buttons are re-enabled according to
						// the current state.
						commRunning(false);
					}
				}
			}
		}
		#endregion

		#region local functions
		/// <summary>
		/// Upload and Download are enabled only in the online or communication_set states; Ident is
		/// not affected.
		/// </summary>
		private void setEnabled()
		{
			if(context.DtmState==FdtInterface.FdtTypes.FdtStates.online || context.DtmState==FdtInterface.FdtTypes.FdtStates.communication_set)
			{
				cmdUpload.Enabled=true;
				cmdDownload.Enabled=true;
			}
			else
			{
				cmdUpload.Enabled=false;
				cmdDownload.Enabled=false;
			}
		}

		private void populateParameterList()
		{
			lstParameter.Items.Clear();

			String parPath=Path.Combine(context.DtmPath, "xml\\vvoparameterp2v2.xml");
			domParameter=new XmlDocument();
			domParameter.Load(parPath);

			// Loop through the parameter nodes
			if(domParameter.DocumentElement!=null)
			{
				foreach(System.Xml.XmlNode node in domParameter.SelectNodes("VVOMSTE/VVOParameterP2/Prm"))
				{
					System.Xml.XmlElement elParameter=(System.Xml.XmlElement)node;
					// Entries are the Text attribute, nine spaces, then Nr; the selection handler
					// recovers Nr from the last three characters.
					lstParameter.Items.Add(elParameter.GetAttribute("Text")+"         "+elParameter.GetAttribute("Nr"));
				}
			}
		}

        void StartIdent()
        {
            JobRequestData newJob = new JobRequestData();
            newJob.GuiId = fdtInvokeId;
            newJob.JobType = CommJob.JobTypes.ident;
            // A reply of "1" means the job was accepted; any other reply shows an info box and
            // leaves the buttons as they are.
            if (sendMessageToBoString("NewCommJob", newJob.Serialize()) == "1")
                commRunning(true);
            else
                context.SpecificFunctionContext.FdtInfoBox("Aktion kann nicht ausgeführt werden");
        }

		private void StartUpload() 
		{
            XmlDocument req = new XmlDocument();
            req.LoadXml("<VvoUpload/>");
            // ParameterData has the form "Nr;index1;index2…" produced by vvoRequestData.
            req.DocumentElement.SetAttribute("ParameterData", vvoRequestData());

			JobRequestData newJob=new JobRequestData();
			newJob.GuiId = fdtInvokeId;
            newJob.JobType = CommJob.JobTypes.singleVvoParameterUpload;
            newJob.SpecificData = req.InnerXml;
			if(sendMessageToBoString("NewCommJob", newJob.Serialize())=="1")
                commRunning(true);
            else
                context.SpecificFunctionContext.FdtInfoBox("Aktion kann nicht ausgeführt werden");
        }
          
		void StartDownload() 
		{
            XmlDocument req = new XmlDocument();
            req.LoadXml("<VvoDownload/>");
            req.DocumentElement.SetAttribute("ParameterData", vvoRequestData());
            // Besides the parameter address, a download sends the current contents of the data box
            // as the value to write.
            req.DocumentElement.SetAttribute("Content", this.txtData.Text);

            JobRequestData newJob=new JobRequestData();
			newJob.GuiId = fdtInvokeId;
            newJob.JobType = CommJob.JobTypes.singleVvoParameterDownload;
            newJob.SpecificData = req.InnerXml;
			if(sendMessageToBoString("NewCommJob", newJob.Serialize())=="1")
                commRunning(true);
            else
                context.SpecificFunctionContext.FdtInfoBox("Aktion kann nicht ausgeführt werden");
        }
        #endregion

        #region eventhandling
        private void cmdClose_Click(object sender, System.EventArgs e)
		{
			closeUIRequest();
		}

		private void lstParameter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string ss=lstParameter.SelectedItem.ToString();
			// Example: an entry ending "         12" gives the last three characters " 12", which
			// trim to "12"; numbers longer than three characters would be cut.
			pNr=ss.Substring(ss.Length-3).Trim();
			XmlElement el=(XmlElement)domParameter.SelectSingleNode("VVOMSTE/VVOParameterP2/Prm[@Nr=\""+pNr+"\"]");
			nIdx=int.Parse(el.GetAttribute("nIndex"));
			for(int i=0;i<txtIdx.Length;i++)
			{
				// Only the first nIdx boxes accept input, matching the number of indices the
				// parameter takes.
				txtIdx[i].Enabled=(i<nIdx);
			}
		}

		/// <summary>
		/// Example: pNr "12", nIndex 2, boxes "3" and "" give "12;3;0", and the empty box is set to
		/// "0" on screen as well.
		/// </summary>
		private string vvoRequestData()
		{
			String reqString= pNr;
			XmlElement el=(XmlElement)domParameter.SelectSingleNode("VVOMSTE/VVOParameterP2/Prm[@Nr=\""+pNr+"\"]");
			nIdx=int.Parse(el.GetAttribute("nIndex"));
			idx=new int[nIdx];
			for(int i=0;i<nIdx;i++)
			{
				if(txtIdx[i].Text.Trim()=="")
					txtIdx[i].Text="0";
				reqString+=";"+txtIdx[i].Text.Trim();
			}

			return reqString;
		}

		private void commRunning(bool active)
		{
			// Disables Upload and Download while a job runs; on completion setEnabled decides
			// again from the DTM state.
			if(active)
			{
				cmdUpload.Enabled=false;
				cmdDownload.Enabled=false;
			}
			else
			{
				setEnabled();
			}
		}
		#endregion

		private void cmdUpload_Click(object sender, EventArgs e)
		{
            if (pNr == null)
                return;
            StartUpload();
        }

		private void cmdDownload_Click(object sender, EventArgs e)
		{
			if(pNr==null)
				return;
			StartDownload();
		}

		private void cmdIdent_Click(object sender, System.EventArgs e)
		{
			StartIdent();
		}

	}
}
